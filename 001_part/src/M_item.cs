/*
 * Holds one item record of eight strings: ids for name, detail text and images, a purchase flag
 * and a jewel cost. It is built from arguments, copied from another M_item, or parsed from one
 * JSON row. In that row, keyDic gives each named column's cell index, and unknown names fall back
 * to "0".
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_item : ParamBase
{
    public string id;
    public string name;
    public string name_text_id;
    public string detail_text_id;
    public string thumb_image_id;
    public string detail_image_id;
    /// <summary>
    /// is_buy is text, not a bool. Any flag test must compare the string or parse it, and a missing
    /// column reads as "0".
    /// </summary>
    public string is_buy;
    public string consume_jewel;
    
    public M_item(
        string id
        , string name
        , string name_text_id
        , string detail_text_id
        , string thumb_image_id
        , string detail_image_id
        , string is_buy
        , string consume_jewel
    )
    {
        this.id = id;
        this.name = name;
        this.name_text_id = name_text_id;
        this.detail_text_id = detail_text_id;
        this.thumb_image_id = thumb_image_id;
        this.detail_image_id = detail_image_id;
        this.is_buy = is_buy;
        this.consume_jewel = consume_jewel;
    }
    
    /// <summary>
    /// Copies all eight fields. Null obj throws NullReferenceException.
    /// </summary>
    public M_item(M_item obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.name_text_id = obj.name_text_id;
        this.detail_text_id = obj.detail_text_id;
        this.thumb_image_id = obj.thumb_image_id;
        this.detail_image_id = obj.detail_image_id;
        this.is_buy = obj.is_buy;
        this.consume_jewel = obj.consume_jewel;
    }
    
    public M_item(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.detail_text_id = keyDic.TryGetValue("detail_text_id", out index) ? json[index].ToString() : "0";
        this.thumb_image_id = keyDic.TryGetValue("thumb_image_id", out index) ? json[index].ToString() : "0";
        this.detail_image_id = keyDic.TryGetValue("detail_image_id", out index) ? json[index].ToString() : "0";
        this.is_buy = keyDic.TryGetValue("is_buy", out index) ? json[index].ToString() : "0";
        // consume_jewel is kept as text. A cost column missing from keyDic becomes "0", which
        // looks the same as a real zero cost.
        this.consume_jewel = keyDic.TryGetValue("consume_jewel", out index) ? json[index].ToString() : "0";
    }
    
}
