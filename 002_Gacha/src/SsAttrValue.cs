/// <summary>
/// Contract for an attribute value that reports presence, tracks a key index and accepts an untyped
/// value.
/// </summary>
public interface SsAttrValue
{
	bool HasValue { get; }	//	いずれかの値を持つ?
	int RefKeyIndex { get; set; }	//	使用キー位置

	void SetValue(object v);
}
