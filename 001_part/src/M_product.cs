/*
 * Holds one purchasable product row, pairing an id with a platform product id, name, platform,
 * type, price and jewel amount, all as text. It is filled from explicit values, a copy, or a
 * positional JSON row that ParseJson reads through keyDic, setting absent columns to "0".
 */
using System;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_product : ParamBase
{
	public	string	id;
	/// <summary>
	/// Kept as the exact text of its column. A missing column reads as "0", which will not match a
	/// real platform product id.
	/// </summary>
	public	string	platform_product_id;
	public	string	product_name;
	public	string	platform;
	public	string	type;
	/// <summary>
	/// price and jewel are text and must be parsed before any sum or comparison; as strings, "1000"
	/// orders before "120".
	/// </summary>
	public	string	price;
	public	string	jewel;

	public	M_product(
	string	id,
	string	platform_product_id,
	string	product_name,
	string	platform,
	string	type,
	string	price,
	string	jewel)
 : base()
	{
		this.id = id;
		this.platform_product_id = platform_product_id;
		this.product_name = product_name;
		this.platform = platform;
		this.type = type;
		this.price = price;
		this.jewel = jewel;
	}

	public M_product (M_product obj)
	{
		id = obj.id;
		platform_product_id = obj.platform_product_id;
		product_name = obj.product_name;
		platform = obj.platform;
		type = obj.type;
		price = obj.price;
		jewel = obj.jewel;
	}

	public M_product (JsonData json, Dictionary<string,int> keyDic)
	{
		ParseJson (json, keyDic);
	}

 	/// <summary>
 	/// Example: keyDic {id:0, price:1} with row [4, 120] gives id "4", price "120", and the other
 	/// five fields, product_name included, "0".
 	/// </summary>
 	public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
		int	index;
		id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
		platform_product_id = keyDic.TryGetValue("platform_product_id", out index) ? json[index].ToString() : "0";
		product_name = keyDic.TryGetValue("product_name", out index) ? json[index].ToString() : "0";
		platform = keyDic.TryGetValue("platform", out index) ? json[index].ToString() : "0";
		type = keyDic.TryGetValue("type", out index) ? json[index].ToString() : "0";
		price = keyDic.TryGetValue("price", out index) ? json[index].ToString() : "0";
		jewel = keyDic.TryGetValue("jewel", out index) ? json[index].ToString() : "0";
      }
}
