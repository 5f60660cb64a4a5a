/// <summary>
/// Only Non and Mul, matching the single material colour bit in SsShaderType.
/// </summary>
public enum SsMaterialColorBlendOperation
{
	Non	= 0,	//	カラーの演算しない
	Mul ,		//	乗算
	Num ,
}
