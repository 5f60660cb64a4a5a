/*
 * Holds a main_id, sub_id and model_path as strings, filled from arguments, from another instance,
 * or from a JSON row through ParseJson. A missing model_path column gives the text "0", not an
 * empty path, so a caller using it as a path gets "0".
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_weapon : ParamBase
{
    public string main_id;
    public string sub_id;
    public string model_path;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_weapon(string main_id, string sub_id, string model_path)
    {
        this.main_id = main_id;
        this.sub_id = sub_id;
        this.model_path = model_path;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_weapon(M_robot_weapon obj)
    {
        this.main_id = obj.main_id;
        this.sub_id = obj.sub_id;
        this.model_path = obj.model_path;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_weapon(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // Each lookup is independent of the others; a missing key yields "0".
        this.main_id = keyDic.TryGetValue("main_id", out index) ? json[index].ToString() : "0";
        this.sub_id = keyDic.TryGetValue("sub_id", out index) ? json[index].ToString() : "0";
        this.model_path = keyDic.TryGetValue("model_path", out index) ? json[index].ToString() : "0";

    }
}
