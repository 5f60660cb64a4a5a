/*
 * Holds one pilot row as text fields, built from explicit values, a copy, or a positional JSON row
 * that ParseJson reads through keyDic's column positions, with absent columns set to "0".
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_pilot : ParamBase
{
	public	string	id;
	public	string	name;
	public	string	dictionary_number;
	public	string	list_order_yomi_kana;

	public	M_pilot(
	string	id,
	string	name,
	string	dictionary_number,
	string	list_order_yomi_kana)
 : base()
	{
		this.id = id;
		this.name = name;
		this.dictionary_number = dictionary_number;
		this.list_order_yomi_kana = list_order_yomi_kana;
	}

	public M_pilot (M_pilot obj)
	{
		id = obj.id;
		name = obj.name;
		dictionary_number = obj.dictionary_number;
		list_order_yomi_kana = obj.list_order_yomi_kana;
	}

	public M_pilot (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
		// A missing name column yields the text "0", not an empty string or null, the same default
		// every other field gets.
		name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
		dictionary_number = keyDic.TryGetValue("dictionary_number", out index) ? json[index].ToString() : "0";
		list_order_yomi_kana = keyDic.TryGetValue("list_order_yomi_kana", out index) ? json[index].ToString() : "0";
      }
}
