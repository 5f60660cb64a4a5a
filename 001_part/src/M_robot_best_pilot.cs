/*
 * Stores one robot_id, pilot_id and ratio triple as strings, built from arguments, from another
 * instance, or from a JSON row through ParseJson, where any column absent from keyDic becomes "0".
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_best_pilot : ParamBase
{
    public string robot_id;
    public string pilot_id;
    public string ratio;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_best_pilot(string robot_id, string pilot_id, string ratio)
    {
        this.robot_id = robot_id;
        this.pilot_id = pilot_id;
        this.ratio = ratio;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_best_pilot(M_robot_best_pilot obj)
    {
        // Copies the three string references; a null obj throws NullReferenceException.
        this.robot_id = obj.robot_id;
        this.pilot_id = obj.pilot_id;
        this.ratio = obj.ratio;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_best_pilot(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // ratio is kept as text, so any arithmetic on it needs a conversion by the caller, and a
        // missing column reads as "0".
        this.robot_id = keyDic.TryGetValue("robot_id", out index) ? json[index].ToString() : "0";
        this.pilot_id = keyDic.TryGetValue("pilot_id", out index) ? json[index].ToString() : "0";
        this.ratio = keyDic.TryGetValue("ratio", out index) ? json[index].ToString() : "0";

    }
}
