/*
 * Holds an id and a detail string for one condition record, filled from arguments, by copying
 * another M_condition, or from a JSON row through the column-name-to-index map in keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_condition : ParamBase
{
    public string id;
    public string detail;
    
    public M_condition(
        string id
        , string detail
    )
    {
        this.id = id;
        this.detail = detail;
    }
    
    public M_condition(M_condition obj)
    {
        this.id = obj.id;
        this.detail = obj.detail;
    }
    
    public M_condition(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        // detail is read as text. If keyDic lacks the column, the result is "0", not an empty
        // string.
        this.detail = keyDic.TryGetValue("detail", out index) ? json[index].ToString() : "0";
    }
    
}
