/*
 * Keeps the table of bonus rewards granted at PvP score milestones in a static list of
 * T_pvp_score_bonus rows. The static constructor fills a built-in table before any member is first
 * used, and ParseJson can later replace it wholesale with rows read from JSON. Get() hands out
 * that list itself, while Get(string) picks the rows whose pvp_score text equals the given score,
 * one per step. Every value, including scores and quantities, is kept as a string, so matching is
 * by exact text rather than by number.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// PvpRankデータ管理クラス
/// </summary>
public class PvpScoreBonusManager
{
	/// <summary>
	/// Never null once the class is touched, because the static constructor assigns it before any
	/// other static member runs; ParseJson replaces it with a new list rather than editing it.
	/// </summary>
	private static List<T_pvp_score_bonus> data;
	
	/// <summary>
	/// 静的コンストラクタ
	/// </summary>
	static PvpScoreBonusManager()
	{
		// Holds 40 rows in rising pvp_score order. Arguments follow the same positional order as
		// the ParseJson constructor call: score, step, money, jewel, then the pilot, robot, design
		// robot, parts, custom tip, dog tag and item fields, and reward_rank_id last. Money is "0"
		// in every row.
		List<T_pvp_score_bonus> dataList = new List<T_pvp_score_bonus>();

		// Each row gives values to one reward kind and leaves the others as "-1" ids with empty
		// quantities. Here it is the fourth argument, jewel, set to "100" at score 100, step 1,
		// with reward_rank_id "1".
		dataList.Add( new T_pvp_score_bonus( "100", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		// The 500 milestone has three steps, each granting one dog tag: dog_tag_id is the 17th
		// argument ("1", "6", "11") and dog_tag_quantity the 18th ("1").
		dataList.Add( new T_pvp_score_bonus( "500", "1", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "1", "1", "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "500", "2", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "6", "1", "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "500", "3", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "11", "1", "-1", string.Empty, "2") );
		// Robot rows set robot_id, the 8th argument, with robot_level, robot_custom_tip_slot and
		// robot_quantity all "1", so 1000 grants robot "95" once.
		dataList.Add( new T_pvp_score_bonus( "1000", "1", "0", "0", "-1", string.Empty, string.Empty, "95", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		// 1500 uses the three-step robot pattern with ids "259", "260", "261"; the same triple
		// appears again at 4000, 15000, 40000 and 70000.
		dataList.Add( new T_pvp_score_bonus( "1500", "1", "0", "0", "-1", string.Empty, string.Empty, "259", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "1500", "2", "0", "0", "-1", string.Empty, string.Empty, "260", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "1500", "3", "0", "0", "-1", string.Empty, string.Empty, "261", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		// From here the milestones cycle through the same reward kinds. Jewel rows sit at 2000,
		// 5000, 20000, 50000, 80000 and 100000. Dog tag triples sit at 3000, 7500, 30000 and
		// 90000. Single robot rows sit at 10000 and 60000.
		dataList.Add( new T_pvp_score_bonus( "2000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "3000", "1", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "2", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "3000", "2", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "7", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "3000", "3", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "12", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "4000", "1", "0", "0", "-1", string.Empty, string.Empty, "259", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "4000", "2", "0", "0", "-1", string.Empty, string.Empty, "260", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "4000", "3", "0", "0", "-1", string.Empty, string.Empty, "261", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "5000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "7500", "1", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "2", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "7500", "2", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "7", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "7500", "3", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "12", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "10000", "1", "0", "0", "-1", string.Empty, string.Empty, "183", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "15000", "1", "0", "0", "-1", string.Empty, string.Empty, "259", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "15000", "2", "0", "0", "-1", string.Empty, string.Empty, "260", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "15000", "3", "0", "0", "-1", string.Empty, string.Empty, "261", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "20000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "30000", "1", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "3", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "30000", "2", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "8", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "30000", "3", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "13", "1", "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "40000", "1", "0", "0", "-1", string.Empty, string.Empty, "259", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "40000", "2", "0", "0", "-1", string.Empty, string.Empty, "260", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "40000", "3", "0", "0", "-1", string.Empty, string.Empty, "261", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "50000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "60000", "1", "0", "0", "-1", string.Empty, string.Empty, "240", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "70000", "1", "0", "0", "-1", string.Empty, string.Empty, "259", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "70000", "2", "0", "0", "-1", string.Empty, string.Empty, "260", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "70000", "3", "0", "0", "-1", string.Empty, string.Empty, "261", "1", "1", "1", "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "1") );
		dataList.Add( new T_pvp_score_bonus( "80000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "90000", "1", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "3", "1", "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "90000", "2", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "8", "1", "-1", string.Empty, "2") );
		dataList.Add( new T_pvp_score_bonus( "90000", "3", "0", "0", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "13", "1", "-1", string.Empty, "2") );
		// 100000 is the highest score in the built-in table; Get(string) with any score text not
		// listed in these rows returns null.
		dataList.Add( new T_pvp_score_bonus( "100000", "1", "0", "100", "-1", string.Empty, string.Empty, "-1", string.Empty, string.Empty, string.Empty, "-1", "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "-1", string.Empty, "2") );

		// Assigned only after every row is added, so the list is complete by the time any caller
		// can read it.
		data = dataList;
		
	}
	
	/// <summary>
	/// ランクリストを返す
	/// </summary>
	/// <returns>ランクリスト</returns>
	public static List<T_pvp_score_bonus> Get()
	{
		// Returns the shared list itself, not a copy, so a caller that adds or removes rows
		// changes what every later Get call sees, until ParseJson replaces it.
		return data;
	}
	
	/// <summary>
	/// 指定の点数のランクリストを作成し返す
	/// </summary>
	/// <param name="raid_score">点数</param>
	/// <returns>ランクリスト</returns>
	public static List<T_pvp_score_bonus> Get(string raid_score)
	{
		// A new list is built on each call, so callers may add or remove entries without touching
		// the table, though the rows inside are the same objects.
		List<T_pvp_score_bonus> tempList = new List<T_pvp_score_bonus>();
		
		foreach(T_pvp_score_bonus temp in data)
		{
			// Comparison is exact ordinal text. "1500" matches three rows, steps 1, 2, 3 in table
			// order, and "1000" matches one. "01500" or "1500.0" match none.
			if (temp.pvp_score == raid_score)
			{
				tempList.Add(temp);
			}
		}
		
		// No match is reported as null, not as an empty list, so callers must check for null; the
		// message is logged to the Unity console first.
		if (tempList.Count > 0)
		{
			return tempList;
		}
		else 
		{
			Debug.Log("RaidScoreBonusNotFound !!!!! raid_score" + raid_score );
			return null;
		}
	}

	/// <summary>
	///  jsonに記載されているデータを格納。
	/// </summary>
	/// <param name="json">読み込み元のjson</param>
	public static void ParseJson(JsonData json)
	{
		// Rows are collected into a new list and installed only at the end, so a parse that throws
		// keeps the previous table.
		List<T_pvp_score_bonus> dataList = new List<T_pvp_score_bonus>();
		
		for (int i = 0; i < json.Count; i++) {
			
			// Every entry in json becomes one row and none is skipped, so a completed parse leaves
			// exactly json.Count rows.
			JsonData tempData = json[i];

			// Missing fields default to "-1", and reward_rank_id to "0". The built-in table
			// instead uses empty strings for unused quantities and levels, so an unused quantity
			// reads "-1" after a parse but empty in the built-in rows.
			string pvp_score = "-1";
			// step keeps "-1" only when the JSON lacks it; milestone groups rely on it for the
			// 1, 2, 3 steps of the built-in table.
			string step = "-1";
			string money = "-1";
			string jewel = "-1";
			string pilot_id = "-1";
			string pilot_rarity = "-1";
			string pilot_level = "-1";
			string robot_id = "-1";
			string robot_level = "-1";
			string robot_custom_tip_slot = "-1";
			string robot_quantity = "-1";
			string design_robot_id = "-1";
			string robot_parts_id = "-1";
			string robot_parts_quantity = "-1";
			string custom_tip_id = "-1";
			string custom_tip_quantity = "-1";
			string dog_tag_id = "-1";
			string dog_tag_quantity = "-1";
			string item_id = "-1";
			string item_quantity = "-1";
			string reward_rank_id = "0";
			
			JsonData field;
			
			// A GetField result of null leaves the default in place. A found value is stored as
			// its ToString text, and that text must equal the score string later passed to
			// Get(string) for the row to match.
			field = tempData.GetField ("pvp_score");
			if (field != null) {pvp_score = field.ToString();}
			field = tempData.GetField ("step");
			if (field != null) {step = field.ToString();}
			field = tempData.GetField ("money");
			if (field != null) {money = field.ToString();}
			field = tempData.GetField ("jewel");
			if (field != null) {jewel = field.ToString();}
			field = tempData.GetField ("pilot_id");
			if (field != null) {pilot_id = field.ToString();}
			field = tempData.GetField ("pilot_rarity");
			if (field != null) {pilot_rarity = field.ToString();}
			field = tempData.GetField ("pilot_level");
			if (field != null) {pilot_level = field.ToString();}
			field = tempData.GetField ("robot_id");
			if (field != null) {robot_id = field.ToString();}
			field = tempData.GetField ("robot_level");
			if (field != null) {robot_level = field.ToString();}
			field = tempData.GetField ("robot_custom_tip_slot");
			if (field != null) {robot_custom_tip_slot = field.ToString();}
			field = tempData.GetField ("robot_quantity");
			if (field != null) {robot_quantity = field.ToString();}
			field = tempData.GetField ("design_robot_id");
			if (field != null) {design_robot_id = field.ToString();}
			field = tempData.GetField ("robot_parts_id");
			if (field != null) {robot_parts_id = field.ToString();}
			field = tempData.GetField ("robot_parts_quantity");
			if (field != null) {robot_parts_quantity = field.ToString();}
			field = tempData.GetField ("custom_tip_id");
			if (field != null) {custom_tip_id = field.ToString();}
			field = tempData.GetField ("custom_tip_quantity");
			if (field != null) {custom_tip_quantity = field.ToString();}
			field = tempData.GetField ("dog_tag_id");
			if (field != null) {dog_tag_id = field.ToString();}
			field = tempData.GetField ("dog_tag_quantity");
			if (field != null) {dog_tag_quantity = field.ToString();}
			field = tempData.GetField ("item_id");
			if (field != null) {item_id = field.ToString();}
			field = tempData.GetField ("item_quantity");
			if (field != null) {item_quantity = field.ToString();}
			field = tempData.GetField ("reward_rank_id");
			if (field != null) {reward_rank_id = field.ToString();}

			// Arguments are positional and follow the same order as the built-in rows, so a
			// swapped pair here would silently put values in the wrong fields.
			dataList.Add( new T_pvp_score_bonus( pvp_score, step, money, jewel, pilot_id, pilot_rarity, pilot_level, robot_id, robot_level, robot_custom_tip_slot,
			                                    robot_quantity, design_robot_id, robot_parts_id, robot_parts_quantity, custom_tip_id, custom_tip_quantity, dog_tag_id, dog_tag_quantity, item_id, item_quantity, reward_rank_id ));
			
		}
		
		// The parsed rows replace the built-in table entirely and no built-in row is kept or
		// merged, so a JSON array without a 1500 entry makes Get("1500") return null.
		data = dataList;
		
	}
}
