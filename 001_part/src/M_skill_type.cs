using System;
using System.Collections.Generic;

/// <summary>
/// One row of M_skill_type (M_skill.type_id points at id). No code reads its columns; id and
/// name are the columns its sibling tables (M_attr, M_skill_timer) share.
/// </summary>
[Serializable]
public class M_skill_type : ParamBase
{
    public string id;
    public string name;
    
    public M_skill_type(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Columns are read by name; a column absent from the header yields "0".
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
    }
    
}
