public enum SsUseMaskOperation
{
	/// <summary>
	/// Matches the UseMask bit in SsShaderType: Non is 0, Use is 1.
	/// </summary>
	Non	= 0,	//	マスクを使用しない
	Use ,		//	マスクを使用する
	Num ,
}
