/// <summary>
/// Values match SsAlphaBlendOperation one to one, from Non through Num.
/// </summary>
public enum SsColorBlendOperation
{
	Non	= 0,	//	カラーの演算しない
	Mix ,		//	混ぜる	
	Mul ,		//	乗算
	Add ,		//	加算	
	Sub ,		//	減算
	Num ,
}
