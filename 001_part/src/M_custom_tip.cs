/*
 * Holds one custom tip record of fifteen string fields, plus a nested class of type_id constants.
 * Records are built from arguments, copied from another M_custom_tip, or parsed from one JSON row.
 * During parsing, keyDic turns each column name into a cell index, and any column it lacks becomes
 * "0". No field is converted to a number here, so comparing type_id with CHIP_TYPE_FLAG or doing
 * arithmetic on the money fields needs parsing by the caller.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class M_custom_tip : ParamBase
{
    /// <summary>
    /// type_id values by effect. CONSTANT_ON, the always-active type whose stats the chip list
    /// starts on its second row, is taken to be the all-status chip (ChipTable.ChipType.ALL).
    /// </summary>
    public static class CHIP_TYPE_FLAG
    {
        /// <summary>
        /// The enum value is cast to int so it can be compared with a parsed type_id. The constant
        /// follows the enum, so changing ChipTable.ChipType.ALL changes which type_id counts as
        /// CONSTANT_ON.
        /// </summary>
        public const int CONSTANT_ON = (int)ChipTable.ChipType.ALL;
    }

    public string id;
    public string name;
    public string rarity;
    public string type_id;
    public string value1;
    public string value2;
    public string value3;
    public string attached_condition_id1;
    public string attached_condition_id2;
    public string attached_condition_id3;
    public string attach_money;
    public string sell_money;
    public string name_text_id;
    public string detail_text_id;
    public string thumb_image_id;
    
    public M_custom_tip(
        string id
        , string name
        , string rarity
        , string type_id
        , string value1
        , string value2
        , string value3
        , string attached_condition_id1
        , string attached_condition_id2
        , string attached_condition_id3
        , string attach_money
        , string sell_money
        , string name_text_id
        , string detail_text_id
        , string thumb_image_id
    )
    {
        this.id = id;
        this.name = name;
        this.rarity = rarity;
        this.type_id = type_id;
        this.value1 = value1;
        this.value2 = value2;
        this.value3 = value3;
        this.attached_condition_id1 = attached_condition_id1;
        this.attached_condition_id2 = attached_condition_id2;
        this.attached_condition_id3 = attached_condition_id3;
        this.attach_money = attach_money;
        this.sell_money = sell_money;
        this.name_text_id = name_text_id;
        this.detail_text_id = detail_text_id;
        this.thumb_image_id = thumb_image_id;
    }
    
    /// <summary>
    /// Copies all fifteen fields, including the three attached condition ids and both money values.
    /// Passing null throws NullReferenceException.
    /// </summary>
    public M_custom_tip(M_custom_tip obj)
    {
        this.id = obj.id;
        this.name = obj.name;
        this.rarity = obj.rarity;
        this.type_id = obj.type_id;
        this.value1 = obj.value1;
        this.value2 = obj.value2;
        this.value3 = obj.value3;
        this.attached_condition_id1 = obj.attached_condition_id1;
        this.attached_condition_id2 = obj.attached_condition_id2;
        this.attached_condition_id3 = obj.attached_condition_id3;
        this.attach_money = obj.attach_money;
        this.sell_money = obj.sell_money;
        this.name_text_id = obj.name_text_id;
        this.detail_text_id = obj.detail_text_id;
        this.thumb_image_id = obj.thumb_image_id;
    }
    
    public M_custom_tip(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        ParseJson(json, keyDic);
    }
    
    /// <summary>
    /// Each field is read independently. With keyDic {"id":0,"type_id":3} and a row
    /// ["12","x","2","7"], id becomes "12", type_id becomes "7", and fields such as rarity that are
    /// absent from keyDic become "0".
    /// </summary>
    public override void ParseJson(LitJson.JsonData json, Dictionary<string, int> keyDic)
    {
        int index;
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
        // type_id stays as text, so a check against CHIP_TYPE_FLAG.CONSTANT_ON must parse it
        // first.
        this.type_id = keyDic.TryGetValue("type_id", out index) ? json[index].ToString() : "0";
        this.value1 = keyDic.TryGetValue("value1", out index) ? json[index].ToString() : "0";
        this.value2 = keyDic.TryGetValue("value2", out index) ? json[index].ToString() : "0";
        this.value3 = keyDic.TryGetValue("value3", out index) ? json[index].ToString() : "0";
        this.attached_condition_id1 = keyDic.TryGetValue("attached_condition_id1", out index) ? json[index].ToString() : "0";
        this.attached_condition_id2 = keyDic.TryGetValue("attached_condition_id2", out index) ? json[index].ToString() : "0";
        this.attached_condition_id3 = keyDic.TryGetValue("attached_condition_id3", out index) ? json[index].ToString() : "0";
        // attach_money and sell_money are text, so the caller must parse them before doing any
        // arithmetic.
        this.attach_money = keyDic.TryGetValue("attach_money", out index) ? json[index].ToString() : "0";
        this.sell_money = keyDic.TryGetValue("sell_money", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.detail_text_id = keyDic.TryGetValue("detail_text_id", out index) ? json[index].ToString() : "0";
        this.thumb_image_id = keyDic.TryGetValue("thumb_image_id", out index) ? json[index].ToString() : "0";
    }
    
}
