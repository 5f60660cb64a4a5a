/*
 * Holds one skill_id and level pair with a skill_timer_id and two generic values, value1 and
 * value2, all as strings. It is filled from arguments, from a copy, or from a JSON row read
 * through keyDic positions, with "0" for any absent column.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_skill_level : ParamBase
{
    public string skill_id;
    public string level;
    public string skill_timer_id;
    public string value1;
    public string value2;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_skill_level(string skill_id, string level, string skill_timer_id, string value1, string value2)
    {
        // value1 and value2 are stored as given; nothing here gives them a meaning or a numeric
        // type.
        this.skill_id = skill_id;
        this.level = level;
        this.skill_timer_id = skill_timer_id;
        this.value1 = value1;
        this.value2 = value2;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_skill_level(M_skill_level obj)
    {
        this.skill_id = obj.skill_id;
        this.level = obj.level;
        this.skill_timer_id = obj.skill_timer_id;
        this.value1 = obj.value1;
        this.value2 = obj.value2;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_skill_level(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // A key found in keyDic is read from json without a bounds check; a missing key yields
        // "0".
        this.skill_id = keyDic.TryGetValue("skill_id", out index) ? json[index].ToString() : "0";
        this.level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
        this.skill_timer_id = keyDic.TryGetValue("skill_timer_id", out index) ? json[index].ToString() : "0";
        this.value1 = keyDic.TryGetValue("value1", out index) ? json[index].ToString() : "0";
        this.value2 = keyDic.TryGetValue("value2", out index) ? json[index].ToString() : "0";

    }
}
