/*
 * Stores one id, name and name_text_id triple as strings; ParseJson reads them from a JSON row at
 * the positions given in keyDic and puts "0" in any column keyDic lacks.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_category : ParamBase
{
    public string id;
    public string name;
    public string name_text_id;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_category(string id, string name, string name_text_id)
    {
        this.id = id;
        this.name = name;
        this.name_text_id = name_text_id;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_category(M_robot_category obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.name_text_id = obj.name_text_id;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_category(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // A missing name column yields the text "0" rather than an empty string or null, so
        // callers cannot tell a missing name from one that really reads "0".
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";

    }
}
