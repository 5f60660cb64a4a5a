/*
 * Holds an id, name, time and name_text_id as strings, built from arguments, from a copy of
 * another instance, or from a JSON row through ParseJson. An absent time column gives "0", so a
 * caller converting it to a number reads zero.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_skill_timer : ParamBase
{
    public string id;
    public string name;
    public string time;
    public string name_text_id;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_skill_timer(string id, string name, string time, string name_text_id)
    {
        this.id = id;
        this.name = name;
        this.time = time;
        this.name_text_id = name_text_id;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_skill_timer(M_skill_timer obj)
    {
        // Copies each string reference; a null obj throws NullReferenceException.
        this.id = obj.id;
        this.name = obj.name;
        this.time = obj.time;
        this.name_text_id = obj.name_text_id;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_skill_timer(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        // time is kept as the text read from json; no conversion or range check happens here.
        this.time = keyDic.TryGetValue("time", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";

    }
}
