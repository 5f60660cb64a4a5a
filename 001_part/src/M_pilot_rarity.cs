/*
 * Holds one pilot rarity row of twenty-two text fields, covering lock flags, level cap, leader
 * skill, next rarity, promote cost, default ratios, image and text ids, and menu layout values. It
 * is filled from explicit values, by copying another instance, or from a positional JSON row.
 * ParseJson finds each column's position in keyDic and reads that element, setting any absent
 * column to "0". Nothing is parsed or range-checked, so the caller converts each value before use.
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_pilot_rarity : ParamBase
{
	public	string	pilot_id;
	public	string	rarity;
	public	string	attr_id;
	/// <summary>
	/// The two is_locked fields are text, so a check must parse them or compare exact text. A
	/// missing column reads as "0".
	/// </summary>
	public	string	is_locked_reward;
	public	string	is_locked_rare_drop;
	public	string	max_level;
	public	string	leader_skill_id;
	/// <summary>
	/// Stored as read. A missing column gives "0", so a caller following rarities should not treat
	/// "0" as a valid next step without checking.
	/// </summary>
	public	string	next_rarity;
	public	string	promote_money;
	/// <summary>
	/// The default ratio fields and technique_default stay text and are parsed by the caller before
	/// any arithmetic.
	/// </summary>
	public	string	vitality_multiple_ratio_default;
	public	string	attack_multiple_ratio_default;
	public	string	mobility_multiple_ratio_default;
	public	string	technique_default;
	public	string	detail_image_id;
	public	string	thumb_image_id;
	public	string	name_text_id;
	public	string	body_id;
	/// <summary>
	/// The five menu values are text as well. A missing column gives "0", which parses to zero size
	/// or position.
	/// </summary>
	public	string	menu_uv_size;
	public	string	menu_uv_pos_x;
	public	string	menu_uv_pos_y;
	public	string	menu_pos_x;
	public	string	menu_pos_y;

	public	M_pilot_rarity(
	string	pilot_id,
	string	rarity,
	string	attr_id,
	string	is_locked_reward,
	string	is_locked_rare_drop,
	string	max_level,
	string	leader_skill_id,
	string	next_rarity,
	string	promote_money,
	string	vitality_multiple_ratio_default,
	string	attack_multiple_ratio_default,
	string	mobility_multiple_ratio_default,
	string	technique_default,
	string	detail_image_id,
	string	thumb_image_id,
	string	name_text_id,
	string	body_id,
	string	menu_uv_size,
	string	menu_uv_pos_x,
	string	menu_uv_pos_y,
	string	menu_pos_x,
	string	menu_pos_y)
 : base()
	{
		// Assigns the twenty-two arguments to the same-named fields in order, with no validation;
		// swapping two string arguments compiles silently.
		this.pilot_id = pilot_id;
		this.rarity = rarity;
		this.attr_id = attr_id;
		this.is_locked_reward = is_locked_reward;
		this.is_locked_rare_drop = is_locked_rare_drop;
		this.max_level = max_level;
		this.leader_skill_id = leader_skill_id;
		this.next_rarity = next_rarity;
		this.promote_money = promote_money;
		this.vitality_multiple_ratio_default = vitality_multiple_ratio_default;
		this.attack_multiple_ratio_default = attack_multiple_ratio_default;
		this.mobility_multiple_ratio_default = mobility_multiple_ratio_default;
		this.technique_default = technique_default;
		this.detail_image_id = detail_image_id;
		this.thumb_image_id = thumb_image_id;
		this.name_text_id = name_text_id;
		this.body_id = body_id;
		this.menu_uv_size = menu_uv_size;
		this.menu_uv_pos_x = menu_uv_pos_x;
		this.menu_uv_pos_y = menu_uv_pos_y;
		this.menu_pos_x = menu_pos_x;
		this.menu_pos_y = menu_pos_y;
	}

	/// <summary>
	/// Copies every field from obj. Strings are immutable, so the copy stays independent once a
	/// field is reassigned. A null obj throws before any field is set.
	/// </summary>
	public M_pilot_rarity (M_pilot_rarity obj)
	{
		pilot_id = obj.pilot_id;
		rarity = obj.rarity;
		attr_id = obj.attr_id;
		is_locked_reward = obj.is_locked_reward;
		is_locked_rare_drop = obj.is_locked_rare_drop;
		max_level = obj.max_level;
		leader_skill_id = obj.leader_skill_id;
		next_rarity = obj.next_rarity;
		promote_money = obj.promote_money;
		vitality_multiple_ratio_default = obj.vitality_multiple_ratio_default;
		attack_multiple_ratio_default = obj.attack_multiple_ratio_default;
		mobility_multiple_ratio_default = obj.mobility_multiple_ratio_default;
		technique_default = obj.technique_default;
		detail_image_id = obj.detail_image_id;
		thumb_image_id = obj.thumb_image_id;
		name_text_id = obj.name_text_id;
		body_id = obj.body_id;
		menu_uv_size = obj.menu_uv_size;
		menu_uv_pos_x = obj.menu_uv_pos_x;
		menu_uv_pos_y = obj.menu_uv_pos_y;
		menu_pos_x = obj.menu_pos_x;
		menu_pos_y = obj.menu_pos_y;
	}

	/// <summary>
	/// Delegates to ParseJson, which sets all twenty-two fields, so no field keeps a default null.
	/// </summary>
	public M_pilot_rarity (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// Example: keyDic {pilot_id:0, rarity:1, max_level:2} with row [7, 2, 40] gives pilot_id "7",
 	/// rarity "2", max_level "40", and the other nineteen fields "0". keyDic may list columns in
 	/// any order, since only its positions are used.
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		// Reused by each lookup. A failed TryGetValue leaves it at 0, but the "0" branch is taken,
		// so json is not read then.
		int	index;
		pilot_id = keyDic.TryGetValue("pilot_id", out index) ? json[index].ToString() : "0";
		rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
		attr_id = keyDic.TryGetValue("attr_id", out index) ? json[index].ToString() : "0";
		is_locked_reward = keyDic.TryGetValue("is_locked_reward", out index) ? json[index].ToString() : "0";
		is_locked_rare_drop = keyDic.TryGetValue("is_locked_rare_drop", out index) ? json[index].ToString() : "0";
		max_level = keyDic.TryGetValue("max_level", out index) ? json[index].ToString() : "0";
		leader_skill_id = keyDic.TryGetValue("leader_skill_id", out index) ? json[index].ToString() : "0";
		next_rarity = keyDic.TryGetValue("next_rarity", out index) ? json[index].ToString() : "0";
		promote_money = keyDic.TryGetValue("promote_money", out index) ? json[index].ToString() : "0";
		vitality_multiple_ratio_default = keyDic.TryGetValue("vitality_multiple_ratio_default", out index) ? json[index].ToString() : "0";
		attack_multiple_ratio_default = keyDic.TryGetValue("attack_multiple_ratio_default", out index) ? json[index].ToString() : "0";
		mobility_multiple_ratio_default = keyDic.TryGetValue("mobility_multiple_ratio_default", out index) ? json[index].ToString() : "0";
		technique_default = keyDic.TryGetValue("technique_default", out index) ? json[index].ToString() : "0";
		detail_image_id = keyDic.TryGetValue("detail_image_id", out index) ? json[index].ToString() : "0";
		thumb_image_id = keyDic.TryGetValue("thumb_image_id", out index) ? json[index].ToString() : "0";
		name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
		body_id = keyDic.TryGetValue("body_id", out index) ? json[index].ToString() : "0";
		menu_uv_size = keyDic.TryGetValue("menu_uv_size", out index) ? json[index].ToString() : "0";
		menu_uv_pos_x = keyDic.TryGetValue("menu_uv_pos_x", out index) ? json[index].ToString() : "0";
		menu_uv_pos_y = keyDic.TryGetValue("menu_uv_pos_y", out index) ? json[index].ToString() : "0";
		menu_pos_x = keyDic.TryGetValue("menu_pos_x", out index) ? json[index].ToString() : "0";
		menu_pos_y = keyDic.TryGetValue("menu_pos_y", out index) ? json[index].ToString() : "0";
      }
}
