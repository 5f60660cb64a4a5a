/*
 * Holds one raid boss parameter row of fifteen text fields, keyed by raid_boss_id and level. It
 * holds combat stats, stun ratios, stage, time values and energy costs. It is filled from explicit
 * values, by copying another instance, or from a positional JSON row. ParseJson finds each
 * column's position in keyDic, reads that element as text, and sets absent columns to "0". The
 * caller parses every value before use.
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_raid_boss_param : ParamBase
{
	public	string	raid_boss_id;
	public	string	level;
	public	string	vitality;
	public	string	attack;
	public	string	mobility;
	public	string	defense;
	public	string	attack_per_second;
	/// <summary>
	/// Both stun ratios are text; the caller parses them before any multiplication.
	/// </summary>
	public	string	stun_ratio;
	public	string	add_stun_ratio;
	public	string	range;
	public	string	stage_id;
	/// <summary>
	/// time_limit and escape_time are text. A missing column gives "0", which parses to zero.
	/// </summary>
	public	string	time_limit;
	public	string	escape_time;
	/// <summary>
	/// Both energy costs stay text, so comparing them with a held amount needs parsing first; as
	/// strings, "10" orders before "9".
	/// </summary>
	public	string	consume_energy;
	public	string	strong_consume_energy;

	public	M_raid_boss_param(
	string	raid_boss_id,
	string	level,
	string	vitality,
	string	attack,
	string	mobility,
	string	defense,
	string	attack_per_second,
	string	stun_ratio,
	string	add_stun_ratio,
	string	range,
	string	stage_id,
	string	time_limit,
	string	escape_time,
	string	consume_energy,
	string	strong_consume_energy)
 : base()
	{
		// Assigns the fifteen arguments to the same-named fields in order, with no validation.
		this.raid_boss_id = raid_boss_id;
		this.level = level;
		this.vitality = vitality;
		this.attack = attack;
		this.mobility = mobility;
		this.defense = defense;
		this.attack_per_second = attack_per_second;
		this.stun_ratio = stun_ratio;
		this.add_stun_ratio = add_stun_ratio;
		this.range = range;
		this.stage_id = stage_id;
		this.time_limit = time_limit;
		this.escape_time = escape_time;
		this.consume_energy = consume_energy;
		this.strong_consume_energy = strong_consume_energy;
	}

	/// <summary>
	/// Copies every field from obj. Strings are immutable, so the copy stays independent once a
	/// field is reassigned.
	/// </summary>
	public M_raid_boss_param (M_raid_boss_param obj)
	{
		raid_boss_id = obj.raid_boss_id;
		level = obj.level;
		vitality = obj.vitality;
		attack = obj.attack;
		mobility = obj.mobility;
		defense = obj.defense;
		attack_per_second = obj.attack_per_second;
		stun_ratio = obj.stun_ratio;
		add_stun_ratio = obj.add_stun_ratio;
		range = obj.range;
		stage_id = obj.stage_id;
		time_limit = obj.time_limit;
		escape_time = obj.escape_time;
		consume_energy = obj.consume_energy;
		strong_consume_energy = obj.strong_consume_energy;
	}

	public M_raid_boss_param (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// Example: keyDic {raid_boss_id:0, level:1, consume_energy:2} with row [3, 5, 20] gives
 	/// raid_boss_id "3", level "5", consume_energy "20", and the other twelve fields "0".
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		// Reused by each lookup. A failed TryGetValue sets it to 0, but the "0" branch then skips
		// reading json.
		int	index;
		raid_boss_id = keyDic.TryGetValue("raid_boss_id", out index) ? json[index].ToString() : "0";
		level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
		vitality = keyDic.TryGetValue("vitality", out index) ? json[index].ToString() : "0";
		attack = keyDic.TryGetValue("attack", out index) ? json[index].ToString() : "0";
		mobility = keyDic.TryGetValue("mobility", out index) ? json[index].ToString() : "0";
		defense = keyDic.TryGetValue("defense", out index) ? json[index].ToString() : "0";
		attack_per_second = keyDic.TryGetValue("attack_per_second", out index) ? json[index].ToString() : "0";
		stun_ratio = keyDic.TryGetValue("stun_ratio", out index) ? json[index].ToString() : "0";
		add_stun_ratio = keyDic.TryGetValue("add_stun_ratio", out index) ? json[index].ToString() : "0";
		range = keyDic.TryGetValue("range", out index) ? json[index].ToString() : "0";
		stage_id = keyDic.TryGetValue("stage_id", out index) ? json[index].ToString() : "0";
		time_limit = keyDic.TryGetValue("time_limit", out index) ? json[index].ToString() : "0";
		escape_time = keyDic.TryGetValue("escape_time", out index) ? json[index].ToString() : "0";
		consume_energy = keyDic.TryGetValue("consume_energy", out index) ? json[index].ToString() : "0";
		strong_consume_energy = keyDic.TryGetValue("strong_consume_energy", out index) ? json[index].ToString() : "0";
      }
}
