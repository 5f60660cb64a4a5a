/*
 * Indexes common sprites 0–5; NEXT_NUM 6 is where NORMAL_SPRITE.BG begins.
 */
namespace Gacha
{
	public enum COMMON_SPRITE{

		BG_BLACK = 0,
		FLAME = 1,
		LINE = 2,
		CARD = 3,
		BLACK_BACK = 4,
		CONTINUITY_FRAME = 5,

		NEXT_NUM = 6,	//次の番号
		NUM = 6	//数
	}
}
