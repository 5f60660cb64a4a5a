/// <summary>
/// Distinguishes Anim, Root and Null source objects; Num counts them.
/// </summary>
public enum SsSourceObjectType
{
	Anim = 0 ,
	Root ,
	Null ,
	Num ,
}
