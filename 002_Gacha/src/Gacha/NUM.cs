namespace Gacha
{
	public enum NUM{
		//	排出ガチャ１件分完了
		RANDOM = 9,

		//	タッチコーナー指定数
		TOUCH = 4,
	}
}
