/*
 * Holds one leader skill record of id, name, type_id and two text ids, all as strings. It is
 * filled from arguments, by copying another M_leader_skill, or from a JSON row whose cells are
 * found by column name through keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_leader_skill : ParamBase
{
    public string id;
    public string name;
    public string type_id;
    public string name_text_id;
    public string detail_text_id;
    
    public M_leader_skill(
        string id
        , string name
        , string type_id
        , string name_text_id
        , string detail_text_id
    )
    {
        this.id = id;
        this.name = name;
        this.type_id = type_id;
        this.name_text_id = name_text_id;
        this.detail_text_id = detail_text_id;
    }
    
    public M_leader_skill(M_leader_skill obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.type_id = obj.type_id;
        this.name_text_id = obj.name_text_id;
        this.detail_text_id = obj.detail_text_id;
    }
    
    public M_leader_skill(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Example: keyDic {"id":0,"type_id":2} with the row ["3","a","1"] gives id "3" and type_id
    /// "1", while name and both text ids become "0" because keyDic has no entry for them.
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.type_id = keyDic.TryGetValue("type_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.detail_text_id = keyDic.TryGetValue("detail_text_id", out index) ? json[index].ToString() : "0";
    }
    
}
