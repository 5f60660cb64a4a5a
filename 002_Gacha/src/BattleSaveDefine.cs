/// <summary>
/// obwf[^SЃNX
/// </summary>
public class BattleSaveDefine
{
	/// <summary>
	/// The codes in each group below are plain ints starting at 0 for none; BattleSave derives from
	/// this class, so they are reachable there unqualified.
	/// </summary>
	public const int QUEST_TYPE_NONE = (0);	//!< クエスト種類なし.
	public const int QUEST_TYPE_NORMAL = (1);	//!< 通常クエスト.
	public const int QUEST_TYPE_BATTLE = (2);	//!< バトルクエスト.

	public const int QUEST_STATE_NONE = (0);
	public const int QUEST_STATE_MAIN = (1);
	public const int QUEST_STATE_BATTLE = (2);
	public const int QUEST_STATE_BONUS_INSIDE = (3);
	public const int QUEST_STATE_BONUS = (4);
	public const int QUEST_STATE_BONUS_0G = (5);

	/// <summary>
	/// Reward type codes run from 0 to 8 and reward group codes from 0 to 3; stored values outside
	/// these ranges match no constant here.
	/// </summary>
	public const int QUEST_REWARD_TYPE_NONE	= (0);
	public const int QUEST_REWARD_TYPE_MONSTER	= (1);
	public const int QUEST_REWARD_TYPE_ITEM	= (2);
	public const int QUEST_REWARD_TYPE_GOLD	= (3);
	public const int QUEST_REWARD_TYPE_GACHA_PT		= (4);
	public const int QUEST_REWARD_TYPE_RARE_GACHA_TICKET	= (5);
	public const int QUEST_REWARD_TYPE_MEDAL	= (6);
	public const int QUEST_REWARD_TYPE_EVENT_PT	= (7);
	public const int QUEST_REWARD_TYPE_ORB	= (8);

	public const int QUEST_REWARD_GROUP_NONE = (0);
	public const int QUEST_REWARD_GROUP_FIELD = (1);
	public const int QUEST_REWARD_GROUP_BATTLE = (2);
	public const int QUEST_REWARD_GROUP_BONUS = (3);

}
