/*
 * Holds one dog tag record, with id, name, rarity, attr_id, text id and thumbnail id all as
 * strings. It is built from arguments, copied, or parsed from one JSON row by looking up each
 * column's position in keyDic.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_dog_tag : ParamBase
{
    public string id;
    public string name;
    public string rarity;
    public string attr_id;
    public string name_text_id;
    public string thumb_image_id;
    
    public M_dog_tag(
        string id
        , string name
        , string rarity
        , string attr_id
        , string name_text_id
        , string thumb_image_id
    )
    {
        this.id = id;
        this.name = name;
        this.rarity = rarity;
        this.attr_id = attr_id;
        this.name_text_id = name_text_id;
        this.thumb_image_id = thumb_image_id;
    }
    
    /// <summary>
    /// Copies all six fields. Null obj throws NullReferenceException.
    /// </summary>
    public M_dog_tag(M_dog_tag obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.rarity = obj.rarity;
        this.attr_id = obj.attr_id;
        this.name_text_id = obj.name_text_id;
        this.thumb_image_id = obj.thumb_image_id;
    }
    
    public M_dog_tag(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Any column missing from keyDic, attr_id included, is stored as "0". Present cells are stored
    /// through ToString without being checked, so numeric ids stay as text.
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
        this.attr_id = keyDic.TryGetValue("attr_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.thumb_image_id = keyDic.TryGetValue("thumb_image_id", out index) ? json[index].ToString() : "0";
    }
    
}
