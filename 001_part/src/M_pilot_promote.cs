/*
 * Holds one pilot promote row, linking pilot_id and rarity to a dog_tag_id and quantity, as text.
 * It is filled from explicit values, a copy, or a positional JSON row, where absent columns become
 * "0".
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_pilot_promote : ParamBase
{
	public	string	pilot_id;
	public	string	rarity;
	public	string	dog_tag_id;
	public	string	dog_tag_quantity;

	public	M_pilot_promote(
	string	pilot_id,
	string	rarity,
	string	dog_tag_id,
	string	dog_tag_quantity)
 : base()
	{
		this.pilot_id = pilot_id;
		this.rarity = rarity;
		this.dog_tag_id = dog_tag_id;
		this.dog_tag_quantity = dog_tag_quantity;
	}

	public M_pilot_promote (M_pilot_promote obj)
	{
		pilot_id = obj.pilot_id;
		rarity = obj.rarity;
		dog_tag_id = obj.dog_tag_id;
		dog_tag_quantity = obj.dog_tag_quantity;
	}

	public M_pilot_promote (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		pilot_id = keyDic.TryGetValue("pilot_id", out index) ? json[index].ToString() : "0";
		rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
		dog_tag_id = keyDic.TryGetValue("dog_tag_id", out index) ? json[index].ToString() : "0";
		// Kept as text; a missing column reads as "0", so it must be parsed before being compared
		// with a held count.
		dog_tag_quantity = keyDic.TryGetValue("dog_tag_quantity", out index) ? json[index].ToString() : "0";
      }
}
