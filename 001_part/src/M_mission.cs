/*
 * Holds one mission record of eleven string fields, including chapter_id, list_order, energy cost,
 * time limit, an epilogue flag and a map_set value. It is built from arguments, copied from
 * another M_mission, or parsed from a JSON row. During parsing, keyDic maps each column name to a
 * cell index, and any name it lacks leaves that field as "0".
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_mission : ParamBase
{
    public string id;
    public string name;
    public string chapter_id;
    public string list_order;
    public string consume_energy;
    public string time_limit;
    public string epilogue_flag;
    public string name_text_id;
    public string condition_text_id;
    public string condition_item_id;
    public string map_set;
    
    public M_mission(
        string id
        , string name
        , string chapter_id
        , string list_order
        , string consume_energy
        , string time_limit
        , string epilogue_flag
        , string name_text_id
        , string condition_text_id
        , string condition_item_id
        , string map_set
    )
    {
        this.id = id;
        this.name = name;
        this.chapter_id = chapter_id;
        this.list_order = list_order;
        this.consume_energy = consume_energy;
        this.time_limit = time_limit;
        this.epilogue_flag = epilogue_flag;
        this.name_text_id = name_text_id;
        this.condition_text_id = condition_text_id;
        this.condition_item_id = condition_item_id;
        this.map_set = map_set;
    }
    
    /// <summary>
    /// Copies all eleven fields. A null obj throws NullReferenceException.
    /// </summary>
    public M_mission(M_mission obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.chapter_id = obj.chapter_id;
        this.list_order = obj.list_order;
        this.consume_energy = obj.consume_energy;
        this.time_limit = obj.time_limit;
        this.epilogue_flag = obj.epilogue_flag;
        this.name_text_id = obj.name_text_id;
        this.condition_text_id = obj.condition_text_id;
        this.condition_item_id = obj.condition_item_id;
        this.map_set = obj.map_set;
    }
    
    public M_mission(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Example: keyDic {"id":0,"chapter_id":1,"consume_energy":2} with the row ["101","5","8"]
    /// gives id "101", chapter_id "5" and consume_energy "8". Every other field becomes "0".
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.chapter_id = keyDic.TryGetValue("chapter_id", out index) ? json[index].ToString() : "0";
        this.list_order = keyDic.TryGetValue("list_order", out index) ? json[index].ToString() : "0";
        this.consume_energy = keyDic.TryGetValue("consume_energy", out index) ? json[index].ToString() : "0";
        // time_limit is stored as raw text and is not converted here.
        this.time_limit = keyDic.TryGetValue("time_limit", out index) ? json[index].ToString() : "0";
        // epilogue_flag is text. A missing column gives "0", so any flag test must work on the
        // string.
        this.epilogue_flag = keyDic.TryGetValue("epilogue_flag", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.condition_text_id = keyDic.TryGetValue("condition_text_id", out index) ? json[index].ToString() : "0";
        this.condition_item_id = keyDic.TryGetValue("condition_item_id", out index) ? json[index].ToString() : "0";
        this.map_set = keyDic.TryGetValue("map_set", out index) ? json[index].ToString() : "0";
    }
    
}
