/*
 * Static game-wide state and helpers built on the GameDefine constants it inherits. It gives
 * display names for reward items by item type, text from DefineString and party unit arrays from
 * PartyUnitManager. It also keeps the last chosen sort rule, the list-or-icon view flag and a
 * newest-first history of up to five sort rules. This state lives only in static fields, so every
 * caller shares it for as long as the process runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : GameDefine
{
	/// <summary>
	/// Key-to-text table read by GetString; it starts empty, so GetString returns "xxx" until
	/// entries are added.
	/// </summary>
	public static Dictionary<string,string> DefineString = new Dictionary<string,string>();

	public const int USER_LEVEL_MAX		= 999;
	public const int USER_MONEY_MAX		= 999999999;
	public const int USER_JEWEL_MAX		= 999999999;
	public const int USER_BOX_MAX		= 999;
	public const int USER_CAMP_HP_MAX	= 99999;
	public const int USER_CAMP_HEAL_MAX	= 99999;
	public const int USER_EXP_MAX		= 999999999;
	public const int USER_ENERGY_ITEM_MAX = 9999;
	public const int PARTS_NUM_ALL = 400;
	public const int USER_HAS_PARTS_NUM	= 26;
	public const int DOGTAG_RARITY_MAX = 10;
	public const int CHIP_NUM_ALL = 300;
	public const int USER_HAS_CHIP_NUM	= 46;

    public static SORT_RULE m_LastSort = SORT_RULE.LEVEL;

    public static List<SORT_RULE> m_LastSortList = new List<SORT_RULE>();
    public static bool m_LastListIcon = true;

	public static void Init()
    {
    	PartyUnitManager.data.Init();
    }

    // return : アイテム名
	// item_type : アイテム種別
	public static string GetItemName(int item_type, int id)
	{
		string temp = string.Empty;
		switch(item_type)
		{
		case ITEM_PILOT:
			temp = PilotTable.GetPilotName(id.ToString());
			break;
		case ITEM_PLAN:
			// {0:000} pads the id to at least three digits, so id 7 becomes "robot_name_007" and
			// id 1234 stays "robot_name_1234"; plans and owned robots share these keys.
			temp = StringTable.Instance.GetText("robot_name_"+string.Format("{0:000}",id));
			break;
		case ITEM_TRAIL:
			temp = StringTable.Instance.GetText("robot_name_"+string.Format("{0:000}",id));
			break;

		case ITEM_TRAIL_PARTS:
			M_robot_parts m_parts = RobotPartsTable.Get(id);
			temp = RobotPartsTable.GetPartsName(m_parts);
			break;

		case ITEM_CHIP:
            temp = StringTable.Instance.GetText("chip_name_"+string.Format("{0:000}",id));
			break;

		case ITEM_EVOL:
            temp = StringTable.Instance.GetText("dogtag_name_"+string.Format("{0:000}",id));
			break;
		case ITEM_JEWAL:
			temp = StringTable.Instance.GetText("billing_item");
			break;
		case ITEM_RAID_SCORE:
			temp = "レイドスコア";
			break;
		case ITEM_MONEY:
			temp = StringTable.Instance.GetText("money");
			break;

		case ITEM_RECOVERY:
		case ITEM_GACHA_TICKET:
		case ITEM_CHIP_TOOL:
		case ITEM_STORAGE_TICKET:
		case ITEM_OTHERS:
			temp = ItemTable.GetItemName(id.ToString());
			break;

		default:
			// Types with no case here, such as ITEM_CAMP_RECOVERY or ITEM_USER, get this fixed
			// text instead of a name.
			temp = "non_item_type";
			break;
		}
		return temp;
	}


    public static SORT_RULE GetLastSort()
    {
        return m_LastSort;
    }

    public static void SetLastSort(SORT_RULE set)
    {
        m_LastSort = set;
    }


    public static bool GetLastIsIconList()
    {
        return m_LastListIcon;
    }

    public static void SetLastIsIconList(bool set)
    {
        m_LastListIcon = set;
    }

    public static List<SORT_RULE> GetLastSortList()
    {
        return m_LastSortList;
    }

    public static void InsertLastSortList(SORT_RULE rule)
    {
        // The newest rule goes to the front. With five entries already stored, a sixth insert
        // drops the entry at index 5, the oldest. The same rule inserted twice is kept twice.
        m_LastSortList.Insert(0, rule);

        if(m_LastSortList.Count > 5)
        {
           m_LastSortList.RemoveRange(5, m_LastSortList.Count - 5); 
        }
    }

    public static void ClearLastSortList()
    {
        m_LastSortList.Clear();
    }

    public static void SetLastSortList(List<SORT_RULE> set)
    {
        // Stores the caller's list itself, so later inserts and clears also change that list.
        m_LastSortList = set;
    }



    //	=================================================================
    // return : PartyUnitDataの配列
    // party_id : party情報を取得したいParty id
    public  static PartyUnitData[] GetPartyUnitArray(int party_id)
    {
        // Copies the manager's sequence into a new array, so callers can resize or reorder the
        // result without touching the manager's collection.
        List<PartyUnitData> temp = new List<PartyUnitData>(PartyUnitManager.data.Get(party_id));
        return temp.ToArray();
    }

	public static string  GetString(string key)
	{
		string msg = "xxx";
		if(DefineString != null && DefineString.ContainsKey(key))
		{
			msg = DefineString[key];
		}
		return msg;
	}
}
