/*
 * Holds one raid boss row as nine text fields, filled from explicit values, by copying another
 * instance, or from a positional JSON row. ParseJson looks up each column's position in keyDic,
 * reads that element of json as text, and sets any absent column to "0". Per-level values are held
 * elsewhere, keyed back to this row's id.
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_raid_boss : ParamBase
{
	public	string	id;
	/// <summary>
	/// A missing name column yields the text "0", not an empty string or null.
	/// </summary>
	public	string	name;
	public	string	rarity;
	public	string	raid_boss_category_id;
	public	string	attr_id;
	public	string	disp_3d_image_id;
	public	string	name_text_id;
	public	string	weapon_sub_id;
	public	string	max_level;

	public	M_raid_boss(
	string	id,
	string	name,
	string	rarity,
	string	raid_boss_category_id,
	string	attr_id,
	string	disp_3d_image_id,
	string	name_text_id,
	string	weapon_sub_id,
	string	max_level)
 : base()
	{
		this.id = id;
		this.name = name;
		this.rarity = rarity;
		this.raid_boss_category_id = raid_boss_category_id;
		this.attr_id = attr_id;
		this.disp_3d_image_id = disp_3d_image_id;
		this.name_text_id = name_text_id;
		this.weapon_sub_id = weapon_sub_id;
		this.max_level = max_level;
	}

	/// <summary>
	/// Copies all nine fields from obj; a null obj throws at the first read, before any field is
	/// set.
	/// </summary>
	public M_raid_boss (M_raid_boss obj)
	{
		id = obj.id;
		name = obj.name;
		rarity = obj.rarity;
		raid_boss_category_id = obj.raid_boss_category_id;
		attr_id = obj.attr_id;
		disp_3d_image_id = obj.disp_3d_image_id;
		name_text_id = obj.name_text_id;
		weapon_sub_id = obj.weapon_sub_id;
		max_level = obj.max_level;
	}

	public M_raid_boss (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		// Example: keyDic {id:0, max_level:1} with row [9, 50] gives id "9", max_level "50", and
		// the other seven fields "0".
		id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
		name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
		rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
		raid_boss_category_id = keyDic.TryGetValue("raid_boss_category_id", out index) ? json[index].ToString() : "0";
		attr_id = keyDic.TryGetValue("attr_id", out index) ? json[index].ToString() : "0";
		disp_3d_image_id = keyDic.TryGetValue("disp_3d_image_id", out index) ? json[index].ToString() : "0";
		name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
		weapon_sub_id = keyDic.TryGetValue("weapon_sub_id", out index) ? json[index].ToString() : "0";
		max_level = keyDic.TryGetValue("max_level", out index) ? json[index].ToString() : "0";
      }
}
