/*
 * Holds one enemy row of mission data as text fields, built from explicit values, by copying
 * another instance, or from a positional JSON row. The JSON path goes through ParseJson, which
 * looks up each column's position in keyDic and reads that element of the row. Any column absent
 * from keyDic is set to "0". Every value stays a string, so columns such as vitality or attack
 * must be parsed by the caller before any arithmetic.
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_mission_enemy : ParamBase
{
	/// <summary>
	/// Each field holds its column's text exactly as read; nothing here converts it or checks its
	/// range.
	/// </summary>
	public	string	mission_id;
	public	string	enemy_index;
	public	string	tk_model_id;
	public	string	tk_weapon_main_id;
	public	string	tk_weapon_sub_id;
	public	string	is_boss;
	public	string	reinforce_phase;
	public	string	vitality;
	public	string	attack;
	public	string	mobility;
	public	string	defense;
	public	string	attack_per_second;
	public	string	range;
	public	string	skill_id;
	public	string	skill_level;
	public	string	dictionary_pilot_id;
	public	string	dictionary_robot_id;
	public	string	cut_in_id;

	/// <summary>
	/// Assigns each argument to the same-named field with no validation, so null or non-numeric
	/// text is stored as given.
	/// </summary>
	public	M_mission_enemy(
	string	mission_id,
	string	enemy_index,
	string	tk_model_id,
	string	tk_weapon_main_id,
	string	tk_weapon_sub_id,
	string	is_boss,
	string	reinforce_phase,
	string	vitality,
	string	attack,
	string	mobility,
	string	defense,
	string	attack_per_second,
	string	range,
	string	skill_id,
	string	skill_level,
	string	dictionary_pilot_id,
	string	dictionary_robot_id,
	string	cut_in_id)
 : base()
	{
		this.mission_id = mission_id;
		this.enemy_index = enemy_index;
		this.tk_model_id = tk_model_id;
		this.tk_weapon_main_id = tk_weapon_main_id;
		this.tk_weapon_sub_id = tk_weapon_sub_id;
		this.is_boss = is_boss;
		this.reinforce_phase = reinforce_phase;
		this.vitality = vitality;
		this.attack = attack;
		this.mobility = mobility;
		this.defense = defense;
		this.attack_per_second = attack_per_second;
		this.range = range;
		this.skill_id = skill_id;
		this.skill_level = skill_level;
		this.dictionary_pilot_id = dictionary_pilot_id;
		this.dictionary_robot_id = dictionary_robot_id;
		this.cut_in_id = cut_in_id;
	}

	/// <summary>
	/// Copies every field from obj. Strings are immutable, so sharing the references still leaves
	/// the two instances independent when a field is later reassigned. A null obj throws before any
	/// field is set.
	/// </summary>
	public M_mission_enemy (M_mission_enemy obj)
	{
		mission_id = obj.mission_id;
		enemy_index = obj.enemy_index;
		tk_model_id = obj.tk_model_id;
		tk_weapon_main_id = obj.tk_weapon_main_id;
		tk_weapon_sub_id = obj.tk_weapon_sub_id;
		is_boss = obj.is_boss;
		reinforce_phase = obj.reinforce_phase;
		vitality = obj.vitality;
		attack = obj.attack;
		mobility = obj.mobility;
		defense = obj.defense;
		attack_per_second = obj.attack_per_second;
		range = obj.range;
		skill_id = obj.skill_id;
		skill_level = obj.skill_level;
		dictionary_pilot_id = obj.dictionary_pilot_id;
		dictionary_robot_id = obj.dictionary_robot_id;
		cut_in_id = obj.cut_in_id;
	}

	/// <summary>
	/// Delegates to ParseJson, so this constructor and a later ParseJson call on an existing
	/// instance yield the same values.
	/// </summary>
	public M_mission_enemy (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// json is read by position, so its element order must match keyDic. Example: keyDic
 	/// {mission_id:0, enemy_index:1} with row [10, 3] gives mission_id "10", enemy_index "3", and
 	/// the other sixteen fields "0".
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		// Reused by every lookup below. When a key is missing, TryGetValue sets it to 0, but the
		// conditional then takes the "0" branch and never indexes json with it.
		int	index;
		mission_id = keyDic.TryGetValue("mission_id", out index) ? json[index].ToString() : "0";
		enemy_index = keyDic.TryGetValue("enemy_index", out index) ? json[index].ToString() : "0";
		tk_model_id = keyDic.TryGetValue("tk_model_id", out index) ? json[index].ToString() : "0";
		tk_weapon_main_id = keyDic.TryGetValue("tk_weapon_main_id", out index) ? json[index].ToString() : "0";
		tk_weapon_sub_id = keyDic.TryGetValue("tk_weapon_sub_id", out index) ? json[index].ToString() : "0";
		is_boss = keyDic.TryGetValue("is_boss", out index) ? json[index].ToString() : "0";
		reinforce_phase = keyDic.TryGetValue("reinforce_phase", out index) ? json[index].ToString() : "0";
		vitality = keyDic.TryGetValue("vitality", out index) ? json[index].ToString() : "0";
		attack = keyDic.TryGetValue("attack", out index) ? json[index].ToString() : "0";
		mobility = keyDic.TryGetValue("mobility", out index) ? json[index].ToString() : "0";
		defense = keyDic.TryGetValue("defense", out index) ? json[index].ToString() : "0";
		attack_per_second = keyDic.TryGetValue("attack_per_second", out index) ? json[index].ToString() : "0";
		range = keyDic.TryGetValue("range", out index) ? json[index].ToString() : "0";
		skill_id = keyDic.TryGetValue("skill_id", out index) ? json[index].ToString() : "0";
		skill_level = keyDic.TryGetValue("skill_level", out index) ? json[index].ToString() : "0";
		dictionary_pilot_id = keyDic.TryGetValue("dictionary_pilot_id", out index) ? json[index].ToString() : "0";
		dictionary_robot_id = keyDic.TryGetValue("dictionary_robot_id", out index) ? json[index].ToString() : "0";
		cut_in_id = keyDic.TryGetValue("cut_in_id", out index) ? json[index].ToString() : "0";
      }
}
