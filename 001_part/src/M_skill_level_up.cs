/*
 * Holds an id, a skill_level and a ratio as strings; ParseJson fills them from a JSON row at the
 * positions in keyDic and uses "0" for any column keyDic lacks.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_skill_level_up : ParamBase
{
    public string id;
    public string skill_level;
    public string ratio;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_skill_level_up(string id, string skill_level, string ratio)
    {
        this.id = id;
        this.skill_level = skill_level;
        this.ratio = ratio;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_skill_level_up(M_skill_level_up obj)
    {
        this.id = obj.id;
        this.skill_level = obj.skill_level;
        this.ratio = obj.ratio;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_skill_level_up(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.skill_level = keyDic.TryGetValue("skill_level", out index) ? json[index].ToString() : "0";
        // ratio is not parsed; a caller converting it must handle the "0" default and whatever
        // text the data holds.
        this.ratio = keyDic.TryGetValue("ratio", out index) ? json[index].ToString() : "0";

    }
}
