/*
 * Holds one chapter record with every field as a string. It can be built from ten arguments,
 * copied field by field from another M_chapter, or read from one JSON row. When reading a row,
 * keyDic maps each column name to its position in that row, so the order of the columns can change
 * without breaking the parse as long as the names stay the same.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_chapter : ParamBase
{
    public string id;
    public string name;
    public string type;
    public string single_start_at;
    public string single_end_at;
    public string list_order;
    public string prologue_story_file_id;
    public string epilogue_story_file_id;
    public string banner_image_id;
    public string name_text_id;
    
    public M_chapter(
        string id
        , string name
        , string type
        , string single_start_at
        , string single_end_at
        , string list_order
        , string prologue_story_file_id
        , string epilogue_story_file_id
        , string banner_image_id
        , string name_text_id
    )
    {
        this.id = id;
        this.name = name;
        this.type = type;
        this.single_start_at = single_start_at;
        this.single_end_at = single_end_at;
        this.list_order = list_order;
        this.prologue_story_file_id = prologue_story_file_id;
        this.epilogue_story_file_id = epilogue_story_file_id;
        this.banner_image_id = banner_image_id;
        this.name_text_id = name_text_id;
    }
    
    /// <summary>
    /// Copies all ten fields. Strings are immutable, so later reassigning a field on either object
    /// does not affect the other. A null obj throws NullReferenceException.
    /// </summary>
    public M_chapter(M_chapter obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.type = obj.type;
        this.single_start_at = obj.single_start_at;
        this.single_end_at = obj.single_end_at;
        this.list_order = obj.list_order;
        this.prologue_story_file_id = obj.prologue_story_file_id;
        this.epilogue_story_file_id = obj.epilogue_story_file_id;
        this.banner_image_id = obj.banner_image_id;
        this.name_text_id = obj.name_text_id;
    }
    
    public M_chapter(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        // Delegates to the override below, so every field is set from the row before the
        // constructor returns.
        ParseJson(json, keyDic);
    }
    
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        // Each line finds the column's position in keyDic and reads that cell as text. Example:
        // with keyDic {"id":0,"list_order":5} and a row whose sixth cell is 3, list_order becomes
        // "3". A name missing from keyDic gives "0".
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.type = keyDic.TryGetValue("type", out index) ? json[index].ToString() : "0";
        // The start and end values stay as raw text and are not checked or converted to dates
        // here, so any parsing happens in the code that reads them.
        this.single_start_at = keyDic.TryGetValue("single_start_at", out index) ? json[index].ToString() : "0";
        this.single_end_at = keyDic.TryGetValue("single_end_at", out index) ? json[index].ToString() : "0";
        this.list_order = keyDic.TryGetValue("list_order", out index) ? json[index].ToString() : "0";
        this.prologue_story_file_id = keyDic.TryGetValue("prologue_story_file_id", out index) ? json[index].ToString() : "0";
        this.epilogue_story_file_id = keyDic.TryGetValue("epilogue_story_file_id", out index) ? json[index].ToString() : "0";
        this.banner_image_id = keyDic.TryGetValue("banner_image_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
    }
    
}
