/// <summary>
/// Lets an attribute value produce a copy of itself through Clone.
/// </summary>
public interface SsAttrValueInterface
{
	SsAttrValueInterface Clone();
}
