/*
 * Indexes rare sprites 41–56 after NORMAL_SPRITE; NUM 16 is 57 minus 41.
 */
namespace Gacha
{
	public enum RARE_SPRITE{

		BG = 41,
		BACK = 42,
		FREEZE = 43,
		NUMBER_START = 44,
		NUMBER_END = 52,
		ENTER = 53,
		GAUGE = 54,
		WINDOW = 55,
		PARTICLE = 56,

		NEXT_NUM = 57,	//次の番号
		NUM = 16		//数
	}
}
