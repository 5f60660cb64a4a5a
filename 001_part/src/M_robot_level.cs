/*
 * Describes one level step for a rarity: a total experience span from total_exp_start to
 * total_exp_end, three stat add ratios, fusion defaults and a sell money ratio. Every value is a
 * string, filled from arguments, from another instance, or from a JSON row where ParseJson looks
 * up each column's position in keyDic. Columns missing from keyDic become "0", so a row with no
 * total_exp_end column reads as a span ending at zero. Nothing here checks that start is below end
 * or that consecutive levels join up.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_level : ParamBase
{
    /// <summary>
    /// rarity and level are plain strings; the class keeps no index on them and does not check that
    /// a pair appears only once.
    /// </summary>
    public string rarity;
    public string level;
    public string total_exp_start;
    public string total_exp_end;
    public string vitality_add_ratio;
    public string attack_add_ratio;
    public string mobility_add_ratio;
    /// <summary>
    /// M_robot has a field with this same name; each class reads it from its own JSON row, and
    /// neither refers to the other.
    /// </summary>
    public string fusion_default_exp;
    public string fusion_default_money;
    public string sell_money_add_ratio;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_level(string rarity, string level, string total_exp_start, string total_exp_end, string vitality_add_ratio, string attack_add_ratio, string mobility_add_ratio, string fusion_default_exp, string fusion_default_money, string sell_money_add_ratio)
    {
        this.rarity = rarity;
        this.level = level;
        this.total_exp_start = total_exp_start;
        this.total_exp_end = total_exp_end;
        this.vitality_add_ratio = vitality_add_ratio;
        this.attack_add_ratio = attack_add_ratio;
        this.mobility_add_ratio = mobility_add_ratio;
        this.fusion_default_exp = fusion_default_exp;
        this.fusion_default_money = fusion_default_money;
        this.sell_money_add_ratio = sell_money_add_ratio;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_level(M_robot_level obj)
    {
        this.rarity = obj.rarity;
        this.level = obj.level;
        this.total_exp_start = obj.total_exp_start;
        this.total_exp_end = obj.total_exp_end;
        this.vitality_add_ratio = obj.vitality_add_ratio;
        this.attack_add_ratio = obj.attack_add_ratio;
        this.mobility_add_ratio = obj.mobility_add_ratio;
        this.fusion_default_exp = obj.fusion_default_exp;
        this.fusion_default_money = obj.fusion_default_money;
        this.sell_money_add_ratio = obj.sell_money_add_ratio;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_level(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // Each line reads one column at the position keyDic gives, or falls back to "0"; the
        // ToString result is stored without parsing it as a number.
        this.rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
        this.level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
        this.total_exp_start = keyDic.TryGetValue("total_exp_start", out index) ? json[index].ToString() : "0";
        this.total_exp_end = keyDic.TryGetValue("total_exp_end", out index) ? json[index].ToString() : "0";
        this.vitality_add_ratio = keyDic.TryGetValue("vitality_add_ratio", out index) ? json[index].ToString() : "0";
        this.attack_add_ratio = keyDic.TryGetValue("attack_add_ratio", out index) ? json[index].ToString() : "0";
        this.mobility_add_ratio = keyDic.TryGetValue("mobility_add_ratio", out index) ? json[index].ToString() : "0";
        this.fusion_default_exp = keyDic.TryGetValue("fusion_default_exp", out index) ? json[index].ToString() : "0";
        this.fusion_default_money = keyDic.TryGetValue("fusion_default_money", out index) ? json[index].ToString() : "0";
        this.sell_money_add_ratio = keyDic.TryGetValue("sell_money_add_ratio", out index) ? json[index].ToString() : "0";

    }
}
