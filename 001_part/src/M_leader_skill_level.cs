/*
 * Holds one leader skill level record: leader_skill_id, level and three value strings. It is
 * filled from arguments, copied, or parsed from a JSON row using keyDic's column-name-to-index
 * map. It has no id column of its own, so leader_skill_id and level are its only identifying
 * fields.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_leader_skill_level : ParamBase
{
    public string leader_skill_id;
    public string level;
    public string value1;
    public string value2;
    public string value3;
    
    public M_leader_skill_level(
        string leader_skill_id
        , string level
        , string value1
        , string value2
        , string value3
    )
    {
        this.leader_skill_id = leader_skill_id;
        this.level = level;
        this.value1 = value1;
        this.value2 = value2;
        this.value3 = value3;
    }
    
    public M_leader_skill_level(M_leader_skill_level obj)
    {
        this.leader_skill_id = obj.leader_skill_id;
        this.level = obj.level;
        this.value1 = obj.value1;
        this.value2 = obj.value2;
        this.value3 = obj.value3;
    }
    
    public M_leader_skill_level(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        // Every field is text. A missing level or value column becomes "0", and a present numeric
        // cell is stored through ToString, so callers must parse the values before comparing or
        // computing with them.
        this.leader_skill_id = keyDic.TryGetValue("leader_skill_id", out index) ? json[index].ToString() : "0";
        this.level = keyDic.TryGetValue("level", out index) ? json[index].ToString() : "0";
        this.value1 = keyDic.TryGetValue("value1", out index) ? json[index].ToString() : "0";
        this.value2 = keyDic.TryGetValue("value2", out index) ? json[index].ToString() : "0";
        this.value3 = keyDic.TryGetValue("value3", out index) ? json[index].ToString() : "0";
    }
    
}
