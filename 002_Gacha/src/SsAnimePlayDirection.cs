/// <summary>
/// 再生方向制御
/// </summary>
public enum SsAnimePlayDirection
{
	/// <summary>
	/// 順再生
	/// </summary>
	Forward	 = 0 ,
	/// <summary>
	/// 逆再生
	/// </summary>
	Reverse ,
	/// <summary>
	/// 順逆往復再生
	/// </summary>
	RoundTrip ,
	/// <summary>
	/// 逆順往復再生
	/// </summary>
	ReverseRoundTrip ,
}
