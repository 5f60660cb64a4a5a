/*
 * Holds one pilot level row as nine text fields, keyed by rarity and level. It is filled from
 * explicit values, from a copy, or from a positional JSON row, which ParseJson reads through the
 * column positions in keyDic, setting absent columns to "0". No value is parsed or checked, so the
 * caller converts the exp bounds and ratios before using them.
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_pilot_level : ParamBase
{
	public	string	rarity;
	public	string	level;
	/// <summary>
	/// The exp bounds are text, so they must be parsed before comparing: as strings, "100" orders
	/// before "20".
	/// </summary>
	public	string	total_exp_start;
	public	string	total_exp_end;
	public	string	vitality_add_ratio;
	public	string	attack_add_ratio;
	public	string	mobility_add_ratio;
	public	string	technique_add_ratio;
	public	string	leader_skill_level;

	public	M_pilot_level(
	string	rarity,
	string	level,
	string	total_exp_start,
	string	total_exp_end,
	string	vitality_add_ratio,
	string	attack_add_ratio,
	string	mobility_add_ratio,
	string	technique_add_ratio,
	string	leader_skill_level)
 : base()
	{
		this.rarity = rarity;
		this.level = level;
		this.total_exp_start = total_exp_start;
		this.total_exp_end = total_exp_end;
		this.vitality_add_ratio = vitality_add_ratio;
		this.attack_add_ratio = attack_add_ratio;
		this.mobility_add_ratio = mobility_add_ratio;
		this.technique_add_ratio = technique_add_ratio;
		this.leader_skill_level = leader_skill_level;
	}

	/// <summary>
	/// Copies all nine fields from obj; a null obj throws at the first read.
	/// </summary>
	public M_pilot_level (M_pilot_level obj)
	{
		rarity = obj.rarity;
		level = obj.level;
		total_exp_start = obj.total_exp_start;
		total_exp_end = obj.total_exp_end;
		vitality_add_ratio = obj.vitality_add_ratio;
		attack_add_ratio = obj.attack_add_ratio;
		mobility_add_ratio = obj.mobility_add_ratio;
		technique_add_ratio = obj.technique_add_ratio;
		leader_skill_level = obj.leader_skill_level;
	}

	public M_pilot_level (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// Example: keyDic {rarity:0, level:1} with row [3, 10] gives rarity "3", level "10", and the
 	/// other seven fields "0". Class field order plays no part; only keyDic's positions do.
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
		level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
		total_exp_start = keyDic.TryGetValue("total_exp_start", out index) ? json[index].ToString() : "0";
		total_exp_end = keyDic.TryGetValue("total_exp_end", out index) ? json[index].ToString() : "0";
		vitality_add_ratio = keyDic.TryGetValue("vitality_add_ratio", out index) ? json[index].ToString() : "0";
		attack_add_ratio = keyDic.TryGetValue("attack_add_ratio", out index) ? json[index].ToString() : "0";
		mobility_add_ratio = keyDic.TryGetValue("mobility_add_ratio", out index) ? json[index].ToString() : "0";
		technique_add_ratio = keyDic.TryGetValue("technique_add_ratio", out index) ? json[index].ToString() : "0";
		leader_skill_level = keyDic.TryGetValue("leader_skill_level", out index) ? json[index].ToString() : "0";
      }
}
