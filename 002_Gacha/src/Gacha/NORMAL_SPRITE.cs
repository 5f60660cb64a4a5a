/*
 * Indexes normal sprites 6–40, following COMMON_SPRITE; NUM 35 is NEXT_NUM 41 minus the first
 * index 6, and each NUMBER range spans nine indices inclusive, e.g. 9 through 17.
 */
namespace Gacha
{
	public enum NORMAL_SPRITE{

		BG = 6,
		BACK = 7,
		BACK_2 = 8,
		NUMBER_START = 9,
		NUMBER_END = 17,
		NUMBER_2_START = 18,
		NUMBER_2_END = 26,


		ENTER = 27,
		ENTER_2 = 28,
		ENTER_3 = 29,

		GAUGE = 30,
		WINDOW = 31,
		LOAD = 32,
		LOAD_2 = 33,
		LOAD_3 = 34,
		LOAD_BLUE = 35,
		LOAD_RED = 36,
		ATTENTION = 37,
		LOAD_WIN = 38,
		LOAD_WIN_2 = 39,
		LOAD_WIN_3 = 40,

		NEXT_NUM = 41,	//次の番号
		NUM = 35	//数
	}
}
