/*
 * Indexes the three null, over and under animation sprites, starting at 57 (RARE_SPRITE.NEXT_NUM);
 * NUM counts these nine.
 */
namespace Gacha
{
	public enum ANIM_SPRITE{

		NULL_ANIM_1 = 57,
		OVER_ANIM_1 = 58,
		UNDER_ANIM_1 = 59,

		NULL_ANIM_2 = 60,
		OVER_ANIM_2 = 61,
		UNDER_ANIM_2 = 62,

		NULL_ANIM_3 = 63,
		OVER_ANIM_3 = 64,
		UNDER_ANIM_3 = 65,

		NEXT_NUM = 66,

		NUM = 9	//	レアリティ演出に使用する分の数
	}
}
