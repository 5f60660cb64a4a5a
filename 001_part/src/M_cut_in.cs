/*
 * Holds one cut-in record of eleven string fields: pilot and rarity ids, text ids, and voice file
 * names and positions for appearing and retreating. It is filled from arguments, copied from
 * another M_cut_in, or parsed from one JSON row in which keyDic maps each column name to a cell
 * index. This record has no "id" field; its key column is named cut_in_id.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_cut_in : ParamBase
{
    /// <summary>
    /// ParseJson looks up "cut_in_id", so a JSON header that names this column "id" would leave the
    /// field as "0".
    /// </summary>
    public string cut_in_id;
    public string pilot_id;
    public string enemy_name_text_id;
    public string enemy_unit_serif_text_id;
    public string robot_rarity;
    public string pilot_rarity;
    public string retreat_serif_text_id;
    public string appear_voice_file;
    public string retreat_voice_file;
    public string appear_voice_pos;
    public string retreat_voice_pos;
    
    public M_cut_in(
        string cut_in_id
        , string pilot_id
        , string enemy_name_text_id
        , string enemy_unit_serif_text_id
        , string robot_rarity
        , string pilot_rarity
        , string retreat_serif_text_id
        , string appear_voice_file
        , string retreat_voice_file
        , string appear_voice_pos
        , string retreat_voice_pos
    )
    {
        this.cut_in_id = cut_in_id;
        this.pilot_id = pilot_id;
        this.enemy_name_text_id = enemy_name_text_id;
        this.enemy_unit_serif_text_id = enemy_unit_serif_text_id;
        this.robot_rarity = robot_rarity;
        this.pilot_rarity = pilot_rarity;
        this.retreat_serif_text_id = retreat_serif_text_id;
        this.appear_voice_file = appear_voice_file;
        this.retreat_voice_file = retreat_voice_file;
        this.appear_voice_pos = appear_voice_pos;
        this.retreat_voice_pos = retreat_voice_pos;
    }
    
    /// <summary>
    /// Copies all eleven fields. The voice and text references are strings, so the two objects do
    /// not share anything that can be changed. A null obj throws NullReferenceException.
    /// </summary>
    public M_cut_in(M_cut_in obj)
    {
        this.cut_in_id = obj.cut_in_id;
        this.pilot_id = obj.pilot_id;
        this.enemy_name_text_id = obj.enemy_name_text_id;
        this.enemy_unit_serif_text_id = obj.enemy_unit_serif_text_id;
        this.robot_rarity = obj.robot_rarity;
        this.pilot_rarity = obj.pilot_rarity;
        this.retreat_serif_text_id = obj.retreat_serif_text_id;
        this.appear_voice_file = obj.appear_voice_file;
        this.retreat_voice_file = obj.retreat_voice_file;
        this.appear_voice_pos = obj.appear_voice_pos;
        this.retreat_voice_pos = obj.retreat_voice_pos;
    }
    
    public M_cut_in(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Each field takes the cell at the index keyDic gives for its column name. Example: keyDic
    /// {"cut_in_id":0,"pilot_id":1} with the row ["4","9"] gives cut_in_id "4" and pilot_id "9",
    /// and every other field becomes "0".
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.cut_in_id = keyDic.TryGetValue("cut_in_id", out index) ? json[index].ToString() : "0";
        this.pilot_id = keyDic.TryGetValue("pilot_id", out index) ? json[index].ToString() : "0";
        this.enemy_name_text_id = keyDic.TryGetValue("enemy_name_text_id", out index) ? json[index].ToString() : "0";
        this.enemy_unit_serif_text_id = keyDic.TryGetValue("enemy_unit_serif_text_id", out index) ? json[index].ToString() : "0";
        this.robot_rarity = keyDic.TryGetValue("robot_rarity", out index) ? json[index].ToString() : "0";
        this.pilot_rarity = keyDic.TryGetValue("pilot_rarity", out index) ? json[index].ToString() : "0";
        this.retreat_serif_text_id = keyDic.TryGetValue("retreat_serif_text_id", out index) ? json[index].ToString() : "0";
        // A missing voice column yields "0", not an empty string, so a check for an empty file
        // name will not treat that column as absent.
        this.appear_voice_file = keyDic.TryGetValue("appear_voice_file", out index) ? json[index].ToString() : "0";
        this.retreat_voice_file = keyDic.TryGetValue("retreat_voice_file", out index) ? json[index].ToString() : "0";
        this.appear_voice_pos = keyDic.TryGetValue("appear_voice_pos", out index) ? json[index].ToString() : "0";
        this.retreat_voice_pos = keyDic.TryGetValue("retreat_voice_pos", out index) ? json[index].ToString() : "0";
    }
    
}
