/*
 * Indexes rarity sprite slots from zero; NUM 9 equals ANIM_SPRITE.NUM.
 */
namespace Gacha
{
	public enum RARITY_SPRITE{

		BACK = 0,
		NUMBER_START = 1,
		NUMBER_END = 2,
		ENTER = 3,
		GAUGE = 4,
		LOAD = 5,
		NULL_ANIM = 6,
		OVER_ANIM = 7,
		UNDER_ANIM = 8,

		NUM = 9
	}
}
