/// <summary>
/// 継承タイプ
/// </summary>
public enum SsInheritanceType
{
	/// <summary>
	/// 親を継承
	/// </summary>
	Parent = 0 ,
	/// <summary>
	/// 自分を継承
	/// </summary>
	Self ,
	/// <summary>
	/// 最大数
	/// </summary>
	Num ,
}
