/*
 * Keeps the raid score bonus table as one static list, which ParseJson replaces as a whole from a
 * JSON array. Get returns the full list or the rows whose raid_score string matches. GetNext finds
 * every row at the lowest threshold above a given score. ParseJson must run before Get(string) or
 * GetNext, because the list starts as null and both methods loop over it without a null check.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaidScoreBonusManager
{
	/// <summary>
	/// Null until the first ParseJson call. Get() returns it as it stands, so callers can receive
	/// null.
	/// </summary>
	static List<T_raid_score_bonus> data = null;

	public static List<T_raid_score_bonus> Get()
	{
		return data;
	}

	/// <summary>
	/// Matches the string exactly, so "100" and "0100" are different keys. When nothing matches it
	/// logs the score and returns null, not an empty list.
	/// </summary>
	public static List<T_raid_score_bonus> Get( string raid_score )
	{
		List<T_raid_score_bonus> list = new List<T_raid_score_bonus>();

		foreach( var work in data )
		{
			if( work.raid_score == raid_score )
			{
				list.Add( work );
			}
		}

		if( 0 < list.Count )
		{
			return list;
		}
		else
		{
			Debug.Log( "RaidScoreBonusNotFound !!!!! raid_score" + raid_score );
		}

		return null;
	}

	public static void ParseJson( LitJson.JsonData json )
	{
		List<T_raid_score_bonus> result = new List<T_raid_score_bonus>();

		for( int i=0; i<json.Count; ++i )
		{
			LitJson.JsonData obj = json[i];
			T_raid_score_bonus item = ParseJsonItem( obj );
			result.Add( item );
		}

		// The list is assigned only after every item has parsed. If ParseJsonItem throws partway,
		// the previous table stays in place.
		data = result;
	}

	public static T_raid_score_bonus ParseJsonItem( LitJson.JsonData obj )
	{
		// Any key missing from the row keeps "-1", except reward_rank_id, which defaults to "0".
		// reserved is never read from JSON, so it is always "-1".
		string raid_score = "-1";
		string reserved = "-1";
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

		LitJson.JsonData field;

		field = obj.GetField("raid_score");
		if( field != null )
		{
			raid_score = field.ToString();
		}

		field = obj.GetField("money");
		if( field != null )
		{
			money = field.ToString();
		}

		field = obj.GetField("jewel");
		if( field != null )
		{
			jewel = field.ToString();
		}

		field = obj.GetField("pilot_id");
		if( field != null )
		{
			pilot_id = field.ToString();
		}

		field = obj.GetField("pilot_rarity");
		if( field != null )
		{
			pilot_rarity = field.ToString();
		}

		field = obj.GetField("pilot_level");
		if( field != null )
		{
			pilot_level = field.ToString();
		}

		field = obj.GetField("robot_id");
		if( field != null )
		{
			robot_id = field.ToString();
		}

		field = obj.GetField("robot_level");
		if( field != null )
		{
			robot_level = field.ToString();
		}

		field = obj.GetField("robot_custom_tip_slot");
		if( field != null )
		{
			robot_custom_tip_slot = field.ToString();
		}

		field = obj.GetField("robot_quantity");
		if( field != null )
		{
			robot_quantity = field.ToString();
		}

		field = obj.GetField("design_robot_id");
		if( field != null )
		{
			design_robot_id = field.ToString();
		}

		field = obj.GetField("robot_parts_id");
		if( field != null )
		{
			robot_parts_id = field.ToString();
		}

		field = obj.GetField("robot_parts_quantity");
		if( field != null )
		{
			robot_parts_quantity = field.ToString();
		}

		field = obj.GetField("custom_tip_id");
		if( field != null )
		{
			custom_tip_id = field.ToString();
		}

		field = obj.GetField("custom_tip_quantity");
		if( field != null )
		{
			custom_tip_quantity = field.ToString();
		}

		field = obj.GetField("dog_tag_id");
		if( field != null )
		{
			dog_tag_id = field.ToString();
		}

		field = obj.GetField("dog_tag_quantity");
		if( field != null )
		{
			dog_tag_quantity = field.ToString();
		}

		field = obj.GetField("item_id");
		if( field != null )
		{
			item_id = field.ToString();
		}

		field = obj.GetField("item_quantity");
		if( field != null )
		{
			item_quantity = field.ToString();
		}

		field = obj.GetField("reward_rank_id");
		if( field != null )
		{
			reward_rank_id = field.ToString();
		}

		return new T_raid_score_bonus( raid_score, reserved, money, jewel,
			pilot_id, pilot_rarity, pilot_level,
			robot_id, robot_level, robot_custom_tip_slot, robot_quantity,
			design_robot_id,
			robot_parts_id, robot_parts_quantity,
			custom_tip_id, custom_tip_quantity,
			dog_tag_id, dog_tag_quantity,
			item_id, item_quantity,
			reward_rank_id );
	}

	public static List<T_raid_score_bonus> GetNext( int nowScore )
	{
		// -1 means no threshold above nowScore has been found yet. The first qualifying score
		// replaces it, and later, lower scores replace it again.
		int min = -1;
		List<T_raid_score_bonus> list = new List<T_raid_score_bonus>();
		List<T_raid_score_bonus> ary = RaidScoreBonusManager.Get();
		int len = ary.Count;

		for( int i = 0; i < len; i ++ )
		{
			// int.Parse throws a FormatException if any row's raid_score is not numeric.
			int score = int.Parse(ary[i].raid_score);

			if( nowScore < score )
			{
				if( min == -1 )
				{
					min = score;
				}

				if( min > score )
				{
					min = score;
				}
			}
		}

		// The second pass collects every row that shares the lowest threshold. Example: thresholds
		// 100, 200 and 200 with nowScore 150 give min 200 and return both 200 rows. A score equal
		// to nowScore is excluded. If no threshold is higher, the result is an empty list.
		if( min != -1 )
		{
			for( int i = 0; i < len; i ++ )
			{
				int score = int.Parse(ary[i].raid_score);

				if( min == score )
				{
					list.Add( ary[i] );
				}
			}
		}

		return list;
	}
}
