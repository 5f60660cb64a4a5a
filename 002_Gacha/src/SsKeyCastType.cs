/// <summary>
/// Names the kinds a key value can be cast to; Num counts them.
/// </summary>
public enum SsKeyCastType
{
	Int = 0 ,
	Float,
	Bool,
	Hex,
	Degree,
	Other,
	Num ,
}
