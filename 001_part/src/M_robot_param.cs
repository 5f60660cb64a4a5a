/*
 * Holds the stats for one robot_id at one level, namely vitality, attack, mobility and sell_money,
 * all as strings. It is filled from arguments, from a copy, or from a JSON row via ParseJson,
 * where each column's position comes from keyDic and any absent column becomes "0".
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_param : ParamBase
{
    public string robot_id;
    public string level;
    public string vitality;
    public string attack;
    public string mobility;
    public string sell_money;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_param(string robot_id, string level, string vitality, string attack, string mobility, string sell_money)
    {
        // No argument is validated; a level passed as text is stored exactly as given.
        this.robot_id = robot_id;
        this.level = level;
        this.vitality = vitality;
        this.attack = attack;
        this.mobility = mobility;
        this.sell_money = sell_money;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_param(M_robot_param obj)
    {
        this.robot_id = obj.robot_id;
        this.level = obj.level;
        this.vitality = obj.vitality;
        this.attack = obj.attack;
        this.mobility = obj.mobility;
        this.sell_money = obj.sell_money;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_param(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // With keyDic {"robot_id":0, "level":1} and json ["5", "10"], robot_id becomes "5", level
        // becomes "10", and the four stats become "0".
        this.robot_id = keyDic.TryGetValue("robot_id", out index) ? json[index].ToString() : "0";
        this.level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
        this.vitality = keyDic.TryGetValue("vitality", out index) ? json[index].ToString() : "0";
        this.attack = keyDic.TryGetValue("attack", out index) ? json[index].ToString() : "0";
        this.mobility = keyDic.TryGetValue("mobility", out index) ? json[index].ToString() : "0";
        this.sell_money = keyDic.TryGetValue("sell_money", out index) ? json[index].ToString() : "0";

    }
}
