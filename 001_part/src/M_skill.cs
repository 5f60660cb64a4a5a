/*
 * Describes one skill: its type, target, cut-in colour and text, field effect, level-up id and
 * three text ids, all stored as strings. An instance is filled from positional arguments, copied
 * from another, or read from a JSON row by ParseJson, which finds each column's position through
 * keyDic and writes "0" for columns keyDic lacks. The ids are not resolved here;
 * skill_level_up_id, for example, stays plain text.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class M_skill : ParamBase
{
    /// <summary>
    /// Eleven string fields, declared in the same order as the positional constructor's parameters.
    /// </summary>
    public string id;
    public string name;
    public string type_id;
    public string target_id;
    public string cut_in_color_id;
    public string field_effect_id;
    public string cut_in_text_id;
    public string skill_level_up_id;
    public string menu_name_text_id;
    public string detail_text_id;
    public string name_text_id;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_skill(string id, string name, string type_id, string target_id, string cut_in_color_id, string field_effect_id, string cut_in_text_id, string skill_level_up_id, string menu_name_text_id, string detail_text_id, string name_text_id)
    {
        // Nothing is validated; null or empty arguments are stored as they are, whereas ParseJson
        // uses "0" for absent columns.
        this.id = id;
        this.name = name;
        this.type_id = type_id;
        this.target_id = target_id;
        this.cut_in_color_id = cut_in_color_id;
        this.field_effect_id = field_effect_id;
        this.cut_in_text_id = cut_in_text_id;
        this.skill_level_up_id = skill_level_up_id;
        this.menu_name_text_id = menu_name_text_id;
        this.detail_text_id = detail_text_id;
        this.name_text_id = name_text_id;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_skill(M_skill obj)
    {
        // Copies each string reference; a null obj throws NullReferenceException.
        this.id = obj.id;
        this.name = obj.name;
        this.type_id = obj.type_id;
        this.target_id = obj.target_id;
        this.cut_in_color_id = obj.cut_in_color_id;
        this.field_effect_id = obj.field_effect_id;
        this.cut_in_text_id = obj.cut_in_text_id;
        this.skill_level_up_id = obj.skill_level_up_id;
        this.menu_name_text_id = obj.menu_name_text_id;
        this.detail_text_id = obj.detail_text_id;
        this.name_text_id = obj.name_text_id;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_skill(JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }


    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        int index = 0;

        // With keyDic {"id":0, "type_id":2} and json ["7", "x", "1"], id becomes "7" and type_id
        // becomes "1", but name becomes "0" because keyDic has no "name" entry, even though json
        // holds a value at position 1.
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.type_id = keyDic.TryGetValue("type_id", out index) ? json[index].ToString() : "0";
        this.target_id = keyDic.TryGetValue("target_id", out index) ? json[index].ToString() : "0";
        this.cut_in_color_id = keyDic.TryGetValue("cut_in_color_id", out index) ? json[index].ToString() : "0";
        this.field_effect_id = keyDic.TryGetValue("field_effect_id", out index) ? json[index].ToString() : "0";
        this.cut_in_text_id = keyDic.TryGetValue("cut_in_text_id", out index) ? json[index].ToString() : "0";
        this.skill_level_up_id = keyDic.TryGetValue("skill_level_up_id", out index) ? json[index].ToString() : "0";
        this.menu_name_text_id = keyDic.TryGetValue("menu_name_text_id", out index) ? json[index].ToString() : "0";
        this.detail_text_id = keyDic.TryGetValue("detail_text_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";

    }
}
