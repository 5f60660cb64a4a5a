/*
 * Holds an id, a detail and a warning_text_id as strings for one attached-condition record, filled
 * from arguments, copied from another instance, or parsed from a JSON row with cell positions
 * looked up by column name in keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_custom_tip_attached_condition : ParamBase
{
    public string id;
    public string detail;
    public string warning_text_id;
    
    public M_custom_tip_attached_condition(
        string id
        , string detail
        , string warning_text_id
    )
    {
        this.id = id;
        this.detail = detail;
        this.warning_text_id = warning_text_id;
    }
    
    public M_custom_tip_attached_condition(M_custom_tip_attached_condition obj)
    {
        this.id = obj.id;
        this.detail = obj.detail;
        this.warning_text_id = obj.warning_text_id;
    }
    
    public M_custom_tip_attached_condition(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.detail = keyDic.TryGetValue("detail", out index) ? json[index].ToString() : "0";
        // warning_text_id is read like every other field. If the column is absent from keyDic, it
        // becomes "0" rather than null.
        this.warning_text_id = keyDic.TryGetValue("warning_text_id", out index) ? json[index].ToString() : "0";
    }
    
}
