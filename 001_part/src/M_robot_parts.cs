/*
 * Describes one part with its type, rarity, sell price, two lock flags, attribute, thumbnail image
 * id and text id, every value stored as a string. Instances come from positional arguments, from a
 * copy of another instance, or from a JSON row that ParseJson reads by looking up each column's
 * position in keyDic. A column missing from keyDic becomes "0", name and type included, and
 * nothing here turns flags or prices into other types.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_parts : ParamBase
{
    public string id;
    /// <summary>
    /// type is a string field, not a C# type; it holds whatever text the data provides.
    /// </summary>
    public string type;
    public string name;
    public string rarity;
    public string sell_money;
    public string is_locked_reward;
    public string is_locked_rare_drop;
    public string attr_id;
    public string thumb_image_id;
    public string name_text_id;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_parts(string id, string type, string name, string rarity, string sell_money, string is_locked_reward, string is_locked_rare_drop, string attr_id, string thumb_image_id, string name_text_id)
    {
        // Arguments are stored in declaration order with no checks; is_locked_reward comes before
        // is_locked_rare_drop, the same order as in M_robot.
        this.id = id;
        this.type = type;
        this.name = name;
        this.rarity = rarity;
        this.sell_money = sell_money;
        this.is_locked_reward = is_locked_reward;
        this.is_locked_rare_drop = is_locked_rare_drop;
        this.attr_id = attr_id;
        this.thumb_image_id = thumb_image_id;
        this.name_text_id = name_text_id;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_parts(M_robot_parts obj)
    {
        // Copies each string reference; a null obj throws NullReferenceException before any field
        // is set.
        this.id = obj.id;
        this.type = obj.type;
        this.name = obj.name;
        this.rarity = obj.rarity;
        this.sell_money = obj.sell_money;
        this.is_locked_reward = obj.is_locked_reward;
        this.is_locked_rare_drop = obj.is_locked_rare_drop;
        this.attr_id = obj.attr_id;
        this.thumb_image_id = obj.thumb_image_id;
        this.name_text_id = obj.name_text_id;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_parts(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // A present key is read without checking that its position exists in json; a missing key
        // yields "0".
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.type = keyDic.TryGetValue("type", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
        this.sell_money = keyDic.TryGetValue("sell_money", out index) ? json[index].ToString() : "0";
        this.is_locked_reward = keyDic.TryGetValue("is_locked_reward", out index) ? json[index].ToString() : "0";
        this.is_locked_rare_drop = keyDic.TryGetValue("is_locked_rare_drop", out index) ? json[index].ToString() : "0";
        this.attr_id = keyDic.TryGetValue("attr_id", out index) ? json[index].ToString() : "0";
        this.thumb_image_id = keyDic.TryGetValue("thumb_image_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";

    }
}
