/*
 * Holds user-related records as plain string fields: per-level user stats, friend list entries and
 * invite bonus rewards. Only the level record derives from ParamBase and can fill itself from a
 * JSON row, looking up each field's position by name in a key dictionary. The other two records
 * are filled only through their constructors. Every value, including ones named as counts, levels
 * or amounts, stays a string, so callers must parse it themselves.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// One row of per-level user stats; the experience bounds are kept as text and are never parsed or
/// compared here.
/// </summary>
[System.Serializable()]
public class M_user_level : ParamBase
{
	public string	level;
	public string	total_exp_start;
	public string	total_exp_end;
	public string	energy_max;
	public string	camp_vitality;
	public string	camp_recovery;

	public M_user_level (
		string level, 
		string total_exp_start, 
		string total_exp_end, 
		string energy_max, 
		string camp_vitality, 
		string camp_recovery )
	{
		this.level = level;
		this.total_exp_start = total_exp_start;
		this.total_exp_end = total_exp_end;
		this.energy_max = energy_max;
		this.camp_vitality = camp_vitality;
		this.camp_recovery = camp_recovery;
	}

	/// <summary>
	/// Copies each field reference; since strings are immutable, later reassigning a field on
	/// either object leaves the other unchanged.
	/// </summary>
	public M_user_level (M_user_level obj)
	{
		level = obj.level;
		total_exp_start = obj.total_exp_start;
		total_exp_end = obj.total_exp_end;
		energy_max = obj.energy_max;
		camp_vitality = obj.camp_vitality;
		camp_recovery = obj.camp_recovery;
	}	
	
	/// <summary>
	/// Delegates to the ParseJson override, so a row built from JSON gets the same missing-key
	/// defaults as one re-parsed later.
	/// </summary>
	public M_user_level( JsonData json, Dictionary<string,int> keyDic)
	{
		this.ParseJson(json,keyDic);		
	}
	
	/// <summary>
	/// keyDic maps a field name to its index in json, so json is read as a positional row laid out
	/// as keyDic describes. For example, with keyDic {"level":0,"energy_max":3} and json
	/// ["5","100","200","30"], level becomes "5", energy_max becomes "30", and every other field
	/// becomes "0".
	/// </summary>
	public override void ParseJson (JsonData json, Dictionary<string,int> keyDic) 
	{
		
		// Reused for every lookup and read only when that lookup succeeds, so an index from one
		// field never leaks into the next.
		int key;
		level 		=  	( keyDic.TryGetValue("level",out key) ) ?	json[key].ToString() : "0";
		total_exp_start 		=  	( keyDic.TryGetValue("total_exp_start",out key) ) ?	json[key].ToString() : "0";
		total_exp_end 		=  	( keyDic.TryGetValue("total_exp_end",out key) ) ?	json[key].ToString() : "0";
		energy_max 		=  	( keyDic.TryGetValue("energy_max",out key) ) ?	json[key].ToString() : "0";
		camp_vitality 		=  	( keyDic.TryGetValue("camp_vitality",out key) ) ?	json[key].ToString() : "0";
		camp_recovery 		=  	( keyDic.TryGetValue("camp_recovery",out key) ) ?	json[key].ToString() : "0";
	}	
			
}

/// <summary>
/// A friend list entry with no JSON parsing or copy constructor; it is filled only through this
/// eight-argument constructor, which assigns each parameter to the field of the same name.
/// </summary>
public class T_friend_list
{
	public string	disp_user_id;
	public string	user_name;
	public string	user_level;
	public string	friend_count;
	public string	language_id;
	public string	leader_monster_id;
	public string	leader_monster_level;
	public string	last_login_datetime;

	public T_friend_list (
		string  disp_user_id,                                  
		string  user_name,                                     
		string  user_level,                                    
		string  friend_count,                                  
		string  language_id,                                   
		string  leader_monster_id,                             
		string  leader_monster_level,                          
		string  last_login_datetime )
	{
		this.disp_user_id = disp_user_id;
		this.user_name = user_name;
		this.user_level = user_level;
		this.friend_count = friend_count;
		this.language_id = language_id;
		this.leader_monster_id = leader_monster_id;
		this.leader_monster_level = leader_monster_level;
		this.last_login_datetime = last_login_datetime;
	}
}

/// <summary>
/// A reward bundle tied to an invite count, covering money, jewels, a pilot, a robot, parts, custom
/// tips, dog tags and items, each id paired with its own quantity or level string.
/// </summary>
public class T_invite_bonus
{
	public string	invite_count;
	public string	money;
	public string	jewel;
	public string	pilot_id;
	public string	pilot_rarity;
	public string	pilot_level;
	public string	robot_id;
	public string	robot_level;
	public string	robot_custom_tip_slot;
	public string	robot_quantity;
	public string	design_robot_id;
	public string	robot_parts_id;
	public string	robot_parts_quantity;
	public string	custom_tip_id;
	public string	custom_tip_quantity;
	public string	dog_tag_id;
	public string	dog_tag_quantity;
	public string	item_id;
	public string	item_quantity;
	
	public T_invite_bonus (
		string invite_count, 
		string money, 
		string jewel, 
		string pilot_id, 
		string pilot_rarity, 
		string pilot_level, 
		string robot_id, 
		string robot_level, 
		string robot_custom_tip_slot, 
		string robot_quantity, 
		string design_robot_id, 
		string robot_parts_id, 
		string robot_parts_quantity, 
		string custom_tip_id, 
		string custom_tip_quantity, 
		string dog_tag_id, 
		string dog_tag_quantity, 
		string item_id, 
		string item_quantity )
	{
		this.invite_count = invite_count;
		this.money = money;
		this.jewel = jewel;
		this.pilot_id = pilot_id;
		this.pilot_rarity = pilot_rarity;
		this.pilot_level = pilot_level;
		this.robot_id = robot_id;
		this.robot_level = robot_level;
		this.robot_custom_tip_slot = robot_custom_tip_slot;
		this.robot_quantity = robot_quantity;
		this.design_robot_id = design_robot_id;
		this.robot_parts_id = robot_parts_id;
		this.robot_parts_quantity = robot_parts_quantity;
		this.custom_tip_id = custom_tip_id;
		this.custom_tip_quantity = custom_tip_quantity;
		this.dog_tag_id = dog_tag_id;
		this.dog_tag_quantity = dog_tag_quantity;
		this.item_id = item_id;
		this.item_quantity = item_quantity;
	}
	
	/// <summary>
	/// A field-for-field copy like the one on M_user_level; any field added to the class must also
	/// be added here and to the main constructor, or copies will silently leave it null.
	/// </summary>
	public T_invite_bonus (T_invite_bonus obj)
	{
		invite_count = obj.invite_count;
		money = obj.money;
		jewel = obj.jewel;
		pilot_id = obj.pilot_id;
		pilot_rarity = obj.pilot_rarity;
		pilot_level = obj.pilot_level;
		robot_id = obj.robot_id;
		robot_level = obj.robot_level;
		robot_custom_tip_slot = obj.robot_custom_tip_slot;
		robot_quantity = obj.robot_quantity;
		design_robot_id = obj.design_robot_id;
		robot_parts_id = obj.robot_parts_id;
		robot_parts_quantity = obj.robot_parts_quantity;
		custom_tip_id = obj.custom_tip_id;
		custom_tip_quantity = obj.custom_tip_quantity;
		dog_tag_id = obj.dog_tag_id;
		dog_tag_quantity = obj.dog_tag_quantity;
		item_id = obj.item_id;
		item_quantity = obj.item_quantity;
	}	
			
}
