public enum SsAlphaBlendOperation
{
	Non	= 0,	//	αの演算しない
	Mix ,		//	混ぜる	
	Mul ,		//	乗算
	Add ,		//	加算	
	Sub ,		//	減算
	/// <summary>
	/// Num is five, the count of operations above, and must stay last.
	/// </summary>
	Num ,
}
