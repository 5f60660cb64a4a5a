/// <summary>
/// パーツタイプ
/// </summary>
public enum SsPartType
{
	/// <summary>
	/// 通常パーツ
	/// </summary>
	Normal = 0 ,
	/// <summary>
	/// ルートパーツ
	/// </summary>
	Root ,
	/// <summary>
	/// 空パーツ
	/// </summary>
	Null ,
	/// <summary>
	/// バウンディングボックス
	/// </summary>
	Bound ,
	/// <summary>
	/// サウンド
	/// </summary>
	Sound ,
	/// <summary>
	/// 数
	/// </summary>
	Num ,
}
