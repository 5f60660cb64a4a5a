/*
 * Holds one record of an id and a name as strings, set from arguments, copied from another M_attr,
 * or filled by ParseJson from one JSON row whose columns are located by name through keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_attr : ParamBase
{
    public string id;
    public string name;
    
    public M_attr(
        string id
        , string name
    )
    {
        this.id = id;
        this.name = name;
    }
    
    public M_attr(M_attr obj)
    {
        this.id = obj.id;
        this.name = obj.name;
    }
    
    public M_attr(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        // A column missing from keyDic leaves the field as the text "0".
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
    }
    
}
