
/// <summary>
/// Item type ids of MenuCharacter icons. They are the GameDefine.ITEM_* ids that the reward
/// parser (ResponseItemDataParse) puts in ItemInfo.type and that callers pass to InitItem /
/// InitResultItem (MissionDialog: 9 = jewel, 8 with item id 3 = an item icon).
/// </summary>
public static class GameCommon
{
	/// <summary>No id (ItemTable.GetItemImgFrame also answers -1 for "no frame").</summary>
	public const int ERROR_ID = -1;

	public const int ITEM_TYPE_ID_NONE = GameDefine.ITEM_NONE;
	public const int ITEM_TYPE_ID_PILOT = GameDefine.ITEM_PILOT;
	public const int ITEM_TYPE_ID_PLAN = GameDefine.ITEM_PLAN;
	public const int ITEM_TYPE_ID_TRAIL = GameDefine.ITEM_TRAIL;
	public const int ITEM_TYPE_ID_TRAIL_PARTS = GameDefine.ITEM_TRAIL_PARTS;
	public const int ITEM_TYPE_ID_CHIP = GameDefine.ITEM_CHIP;
	// Rewards with a dog_tag_id are typed ITEM_EVOL (dog tags are the promotion material).
	public const int ITEM_TYPE_ID_DOG_TAG = GameDefine.ITEM_EVOL;
	public const int ITEM_TYPE_ID_JEWEL = GameDefine.ITEM_JEWAL;
	public const int ITEM_TYPE_ID_MONEY = GameDefine.ITEM_MONEY;
	// Rewards with an item_id are typed ITEM_OTHERS.
	public const int ITEM_TYPE_ID_ITEM = GameDefine.ITEM_OTHERS;
	public const int ITEM_TYPE_ID_SIZE_EXTEND = GameDefine.ITEM_STORAGE_TICKET;
	// No code shows which item kinds these three names stand for. They take the remaining item-like
	// ids the game uses (the recovery item MissionDialog shows, and the two battle field items
	// ResponseItemDataParse.ParseFieldItem types), so that every such id gets its item icon.
	public const int ITEM_TYPE_ID_BATTLE_ITEM = GameDefine.ITEM_RECOVERY;
	public const int ITEM_TYPE_ID_BTL_MODEL_CHANGE = GameDefine.ITEM_CAMP_RECOVERY;
	public const int ITEM_TYPE_ID_BTL_MODEL_CHANGE_CD_RESET = GameDefine.ITEM_CAMP_HEAL;
}
