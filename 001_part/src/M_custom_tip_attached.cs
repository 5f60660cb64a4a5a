/*
 * Holds a count and a sell_money_add_ratio as strings, filled from arguments, by copying, or from
 * a JSON row whose cell positions come from keyDic by column name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_custom_tip_attached : ParamBase
{
    public string count;
    public string sell_money_add_ratio;
    
    public M_custom_tip_attached(
        string count
        , string sell_money_add_ratio
    )
    {
        this.count = count;
        this.sell_money_add_ratio = sell_money_add_ratio;
    }
    
    public M_custom_tip_attached(M_custom_tip_attached obj)
    {
        this.count = obj.count;
        this.sell_money_add_ratio = obj.sell_money_add_ratio;
    }
    
    public M_custom_tip_attached(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.count = keyDic.TryGetValue("count", out index) ? json[index].ToString() : "0";
        // The ratio is kept as raw text, so a fractional value keeps whatever formatting the JSON
        // gave it. A missing column gives "0".
        this.sell_money_add_ratio = keyDic.TryGetValue("sell_money_add_ratio", out index) ? json[index].ToString() : "0";
    }
    
}
