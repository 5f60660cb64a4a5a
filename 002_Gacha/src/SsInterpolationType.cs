public enum SsInterpolationType
{
	None = 0 ,	//	補間なし
	Linear ,	//	直線補間
	Hermite ,	//	エルミート曲線補間
	Bezier ,	//	ベジェ曲線補間
	/// <summary>
	/// Num is four, the count of interpolation kinds, and must stay last.
	/// </summary>
	Num ,
}
