/*
 * Holds one record linking robot_id to base_robot_id, with the parts ids to attach and detach and
 * a money amount, all kept as strings. Instances come from positional arguments, from a copy, or
 * from a JSON row that ParseJson reads column by column through keyDic, giving "0" to any absent
 * column. Nothing here checks that the ids point at existing records or that money is numeric.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_robot_convert : ParamBase
{
    public string robot_id;
    public string base_robot_id;
    public string attach_robot_parts_id;
    public string detach_robot_parts_id;
    public string money;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot_convert(string robot_id, string base_robot_id, string attach_robot_parts_id, string detach_robot_parts_id, string money)
    {
        // Parameter order matches declaration order; since all five parameters are strings,
        // swapped attach and detach ids compile without complaint.
        this.robot_id = robot_id;
        this.base_robot_id = base_robot_id;
        this.attach_robot_parts_id = attach_robot_parts_id;
        this.detach_robot_parts_id = detach_robot_parts_id;
        this.money = money;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot_convert(M_robot_convert obj)
    {
        this.robot_id = obj.robot_id;
        this.base_robot_id = obj.base_robot_id;
        this.attach_robot_parts_id = obj.attach_robot_parts_id;
        this.detach_robot_parts_id = obj.detach_robot_parts_id;
        this.money = obj.money;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot_convert(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        this.robot_id = keyDic.TryGetValue("robot_id", out index) ? json[index].ToString() : "0";
        this.base_robot_id = keyDic.TryGetValue("base_robot_id", out index) ? json[index].ToString() : "0";
        this.attach_robot_parts_id = keyDic.TryGetValue("attach_robot_parts_id", out index) ? json[index].ToString() : "0";
        this.detach_robot_parts_id = keyDic.TryGetValue("detach_robot_parts_id", out index) ? json[index].ToString() : "0";
        // money stays text; a missing column reads "0", which a caller converting to a number
        // would treat as zero.
        this.money = keyDic.TryGetValue("money", out index) ? json[index].ToString() : "0";

    }
}
