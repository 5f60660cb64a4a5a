/*
 * Holds one pilot parameter row, keyed by pilot_id, rarity and level, as text fields. It is filled
 * from explicit values, a copy, or a positional JSON row that ParseJson reads through keyDic, with
 * absent columns set to "0".
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_pilot_param : ParamBase
{
	public	string	pilot_id;
	public	string	rarity;
	public	string	level;
	/// <summary>
	/// The three ratio fields and technique stay text; the caller parses them before any
	/// multiplication.
	/// </summary>
	public	string	vitality_multiple_ratio;
	public	string	attack_multiple_ratio;
	public	string	mobility_multiple_ratio;
	public	string	technique;

	public	M_pilot_param(
	string	pilot_id,
	string	rarity,
	string	level,
	string	vitality_multiple_ratio,
	string	attack_multiple_ratio,
	string	mobility_multiple_ratio,
	string	technique)
 : base()
	{
		this.pilot_id = pilot_id;
		this.rarity = rarity;
		this.level = level;
		this.vitality_multiple_ratio = vitality_multiple_ratio;
		this.attack_multiple_ratio = attack_multiple_ratio;
		this.mobility_multiple_ratio = mobility_multiple_ratio;
		this.technique = technique;
	}

	/// <summary>
	/// Copies all seven fields; since strings are immutable, reassigning one here never changes
	/// obj.
	/// </summary>
	public M_pilot_param (M_pilot_param obj)
	{
		pilot_id = obj.pilot_id;
		rarity = obj.rarity;
		level = obj.level;
		vitality_multiple_ratio = obj.vitality_multiple_ratio;
		attack_multiple_ratio = obj.attack_multiple_ratio;
		mobility_multiple_ratio = obj.mobility_multiple_ratio;
		technique = obj.technique;
	}

	public M_pilot_param (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// Example: keyDic {pilot_id:0, level:1} with row [5, 20] gives pilot_id "5", level "20", and
 	/// the other five fields "0". An index outside the row fails in the JsonData indexer.
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		pilot_id = keyDic.TryGetValue("pilot_id", out index) ? json[index].ToString() : "0";
		rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
		level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
		vitality_multiple_ratio = keyDic.TryGetValue("vitality_multiple_ratio", out index) ? json[index].ToString() : "0";
		attack_multiple_ratio = keyDic.TryGetValue("attack_multiple_ratio", out index) ? json[index].ToString() : "0";
		mobility_multiple_ratio = keyDic.TryGetValue("mobility_multiple_ratio", out index) ? json[index].ToString() : "0";
		technique = keyDic.TryGetValue("technique", out index) ? json[index].ToString() : "0";
      }
}
