public enum SsColorBlendTarget
{
	None = 0,	//	カラーの演算しない
	Overall,	//	カラー演算を頂点ごとにしない
	Vertex,		//	カラー演算を頂点ごとにする
	/// <summary>
	/// Num is three, the count of targets, and must stay last.
	/// </summary>
	Num ,
}
