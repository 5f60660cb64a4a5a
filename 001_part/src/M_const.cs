/*
 * Holds one key and value pair as strings, built directly, copied, or read by ParseJson from a
 * JSON row whose cells are found by column name through keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_const : ParamBase
{
    public string key;
    public string value;
    
    public M_const(
        string key
        , string value
    )
    {
        this.key = key;
        this.value = value;
    }
    
    public M_const(M_const obj)
    {
        this.key = obj.key;
        this.value = obj.value;
    }
    
    public M_const(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.key = keyDic.TryGetValue("key", out index) ? json[index].ToString() : "0";
        // value is kept as text in every case. Callers convert it to the type they need. A missing
        // column yields "0".
        this.value = keyDic.TryGetValue("value", out index) ? json[index].ToString() : "0";
    }
    
}
