/*
 * Holds invite-reward entries parsed from a JSON array. Callers can fetch all of them, or the one
 * whose invite_count string matches. ParseJson reads each element's fields into strings, with "-1"
 * for any field that is absent, then swaps in a new list. data starts null, so both Get overloads
 * need ParseJson to have run first.
 */
using System.Collections.Generic;

using LitJson;

public class InviteBonusDataManager
{
	/// <summary>
	/// This stays null until ParseJson assigns a list.
	/// </summary>
	private static List<T_invite_bonus> data = null;

	public enum INVITE_BONUS
	{
		CUBE_MANY = 0,
		CUBE_FEW = 1
	}

	public static T_invite_bonus[] Get()
	{
		// Each call returns a new array; the entry objects inside it are shared with the list.
		return data.ToArray();
	}

	public static T_invite_bonus Get(string invite_count)
	{
		foreach(T_invite_bonus dat in data)
		{
			// The match is an exact string comparison on invite_count, returning the first hit.
			if(dat.invite_count == invite_count) return dat;
		}

		Debug.Log("InviteBonusNotFound !!!!! invite_count:" + invite_count);

		return null;
	}

	public static void ParseJson(JsonData json)
	{
		List<T_invite_bonus> tmp = new List<T_invite_bonus>();

		for(int i = 0; i < json.Count; ++i)
		{
			// Unlike ConsumeData.ParseJson, this loop does not skip null or None elements.
			JsonData child = json[i];

			// Every field defaults to "-1", so a reward kind missing from an element is stored as
			// "-1" rather than as an empty string.
			string invite_count = "-1";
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

			JsonData val;
			
			val = child.GetField("invite_count");			if(val != null) invite_count = val.ToString();
			val = child.GetField("money");					if(val != null) money = val.ToString();
			val = child.GetField("jewel");					if(val != null) jewel = val.ToString();
			val = child.GetField("pilot_id");				if(val != null) pilot_id = val.ToString();
			val = child.GetField("pilot_rarity");			if(val != null) pilot_rarity = val.ToString();
			val = child.GetField("pilot_level");			if(val != null) pilot_level = val.ToString();
			val = child.GetField("robot_id");				if(val != null) robot_id = val.ToString();
			val = child.GetField("robot_level");			if(val != null) robot_level = val.ToString();
			val = child.GetField("robot_custom_tip_slot");	if(val != null) robot_custom_tip_slot = val.ToString();
			val = child.GetField("robot_quantity");			if(val != null) robot_quantity = val.ToString();
			val = child.GetField("design_robot_id");		if(val != null) design_robot_id = val.ToString();
			val = child.GetField("robot_parts_id");			if(val != null) robot_parts_id = val.ToString();
			val = child.GetField("robot_parts_quantity");	if(val != null) robot_parts_quantity = val.ToString();
			val = child.GetField("custom_tip_id");			if(val != null) custom_tip_id = val.ToString();
			val = child.GetField("custom_tip_quantity");	if(val != null) custom_tip_quantity = val.ToString();
			val = child.GetField("dog_tag_id");				if(val != null) dog_tag_id = val.ToString();
			val = child.GetField("dog_tag_quantity");		if(val != null) dog_tag_quantity = val.ToString();
			val = child.GetField("item_id");				if(val != null) item_id = val.ToString();
			val = child.GetField("item_quantity");			if(val != null) item_quantity = val.ToString();

			tmp.Add(new T_invite_bonus(
				invite_count,
				money,
				jewel,
				pilot_id,
				pilot_rarity,
				pilot_level,
				robot_id,
				robot_level,
				robot_custom_tip_slot,
				robot_quantity,
				design_robot_id,
				robot_parts_id,
				robot_parts_quantity,
				custom_tip_id,
				custom_tip_quantity,
				dog_tag_id,
				dog_tag_quantity,
				item_id,
				item_quantity
			));
		}

		// The whole list is replaced at once; entries from an earlier parse do not remain.
		data = tmp;
	}
}
