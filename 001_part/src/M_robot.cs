/*
 * Holds one robot definition as plain strings and offers three ways to fill it: positional
 * arguments, a copy of another instance, or a JSON row read through LitJson. The JSON path goes
 * through ParseJson, which looks each column name up in keyDic to get a position in json and falls
 * back to the string "0" when the column is absent. No value is parsed or checked here, so flags,
 * levels, stats, coordinates and ids all reach callers as text. Nothing in the class resolves its
 * ids, such as skill_id or the parts ids, against other records.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The attribute lets serializers that honour it persist the public string fields listed below.
/// </summary>
[System.Serializable]
public class M_robot : ParamBase
{
    /// <summary>
    /// Every field is a string, even those that hold counts, ratios, flags or coordinates, so
    /// callers must convert them and must handle text such as the "0" default from ParseJson.
    /// </summary>
    public string id;
    public string name;
    public string category_id;
    public string dictionary_number;
    public string rarity;
    public string attr_id;
    /// <summary>
    /// The three is_locked_ fields keep whatever text the data holds; nothing here turns them into
    /// booleans, and a missing column reads as "0".
    /// </summary>
    public string is_locked_gasha;
    public string is_locked_reward;
    public string is_locked_rare_drop;
    public string range;
    public string is_through_wall;
    public string attack_per_second;
    /// <summary>
    /// max_level_default and max_level_limit are stored side by side with no check that one is not
    /// above the other.
    /// </summary>
    public string max_level_default;
    public string max_level_limit;
    public string vitality_default;
    public string attack_default;
    public string mobility_default;
    public string skill_id;
    public string custom_tip_slot_lot_id;
    public string produce_money;
    /// <summary>
    /// The four parts ids are stored exactly as given; this class never looks them up.
    /// </summary>
    public string parts_head_id;
    public string parts_body_id;
    public string parts_arm_id;
    public string parts_leg_id;
    /// <summary>
    /// ParseJson looks this value up under the same spelling, veiw_scale, so a data column spelled
    /// any other way leaves the field as "0".
    /// </summary>
    public string veiw_scale;
    public string disp_3d_image_id;
    public string name_text_id;
    public string yomi_kana;
    public string list_order_yomi_kana;
    public string weapon_main_id;
    public string weapon_sub_id;
    public string shield_main_id;
    public string color_main_id;
    public string material_main_id;
    /// <summary>
    /// menu_pos_x and menu_pos_y sit here, but menu_pos_z and the three rotations are declared
    /// further down, after detail_frame_count.
    /// </summary>
    public string menu_pos_x;
    public string menu_pos_y;
    public string weapon_main_name_id;
    public string detail_motion_name;
    public string detail_frame_count;
    /// <summary>
    /// Declaration order is also the positional constructor's parameter order, so callers pass
    /// menu_pos_z after detail_frame_count rather than beside menu_pos_y; a mix-up still compiles
    /// because every parameter is a string.
    /// </summary>
    public string menu_pos_z;
    public string menu_rotate_x;
    public string menu_rotate_y;
    public string menu_rotate_z;
    /// <summary>
    /// fusion_default_exp is the last field and also the last parameter of the positional
    /// constructor.
    /// </summary>
    public string fusion_default_exp;

    /// <summary>
    /// コンストラクタ：初期化
    /// </summary>
    public M_robot(string id, string name, string category_id, string dictionary_number, string rarity, string attr_id, string is_locked_gasha, string is_locked_reward, string is_locked_rare_drop, string range, string is_through_wall, string attack_per_second, string max_level_default, string max_level_limit, string vitality_default, string attack_default, string mobility_default, string skill_id, string custom_tip_slot_lot_id, string produce_money, string parts_head_id, string parts_body_id, string parts_arm_id, string parts_leg_id, string veiw_scale, string disp_3d_image_id, string name_text_id, string yomi_kana, string list_order_yomi_kana, string weapon_main_id, string weapon_sub_id, string shield_main_id, string color_main_id, string material_main_id, string menu_pos_x, string menu_pos_y, string weapon_main_name_id, string detail_motion_name, string detail_frame_count, string menu_pos_z, string menu_rotate_x, string menu_rotate_y, string menu_rotate_z, string fusion_default_exp)
    {
        // Copies each argument into the field of the same name, in declaration order; no argument
        // is validated, so null or empty strings are stored as they are.
        this.id = id;
        this.name = name;
        this.category_id = category_id;
        this.dictionary_number = dictionary_number;
        this.rarity = rarity;
        this.attr_id = attr_id;
        this.is_locked_gasha = is_locked_gasha;
        this.is_locked_reward = is_locked_reward;
        this.is_locked_rare_drop = is_locked_rare_drop;
        this.range = range;
        this.is_through_wall = is_through_wall;
        this.attack_per_second = attack_per_second;
        this.max_level_default = max_level_default;
        this.max_level_limit = max_level_limit;
        this.vitality_default = vitality_default;
        this.attack_default = attack_default;
        this.mobility_default = mobility_default;
        this.skill_id = skill_id;
        this.custom_tip_slot_lot_id = custom_tip_slot_lot_id;
        this.produce_money = produce_money;
        this.parts_head_id = parts_head_id;
        this.parts_body_id = parts_body_id;
        this.parts_arm_id = parts_arm_id;
        this.parts_leg_id = parts_leg_id;
        this.veiw_scale = veiw_scale;
        this.disp_3d_image_id = disp_3d_image_id;
        this.name_text_id = name_text_id;
        this.yomi_kana = yomi_kana;
        this.list_order_yomi_kana = list_order_yomi_kana;
        this.weapon_main_id = weapon_main_id;
        this.weapon_sub_id = weapon_sub_id;
        this.shield_main_id = shield_main_id;
        this.color_main_id = color_main_id;
        this.material_main_id = material_main_id;
        this.menu_pos_x = menu_pos_x;
        this.menu_pos_y = menu_pos_y;
        this.weapon_main_name_id = weapon_main_name_id;
        this.detail_motion_name = detail_motion_name;
        this.detail_frame_count = detail_frame_count;
        this.menu_pos_z = menu_pos_z;
        this.menu_rotate_x = menu_rotate_x;
        this.menu_rotate_y = menu_rotate_y;
        this.menu_rotate_z = menu_rotate_z;
        this.fusion_default_exp = fusion_default_exp;
    }

    /// <summary>
    /// コンストラクタ：値コピー
    /// </summary>
    public M_robot(M_robot obj)
    {
        // Copies each field reference from obj; because strings are immutable, later reassigning a
        // field on either instance does not change the other. A null obj throws
        // NullReferenceException on the first read.
        this.id = obj.id;
        this.name = obj.name;
        this.category_id = obj.category_id;
        this.dictionary_number = obj.dictionary_number;
        this.rarity = obj.rarity;
        this.attr_id = obj.attr_id;
        this.is_locked_gasha = obj.is_locked_gasha;
        this.is_locked_reward = obj.is_locked_reward;
        this.is_locked_rare_drop = obj.is_locked_rare_drop;
        this.range = obj.range;
        this.is_through_wall = obj.is_through_wall;
        this.attack_per_second = obj.attack_per_second;
        this.max_level_default = obj.max_level_default;
        this.max_level_limit = obj.max_level_limit;
        this.vitality_default = obj.vitality_default;
        this.attack_default = obj.attack_default;
        this.mobility_default = obj.mobility_default;
        this.skill_id = obj.skill_id;
        this.custom_tip_slot_lot_id = obj.custom_tip_slot_lot_id;
        this.produce_money = obj.produce_money;
        this.parts_head_id = obj.parts_head_id;
        this.parts_body_id = obj.parts_body_id;
        this.parts_arm_id = obj.parts_arm_id;
        this.parts_leg_id = obj.parts_leg_id;
        this.veiw_scale = obj.veiw_scale;
        this.disp_3d_image_id = obj.disp_3d_image_id;
        this.name_text_id = obj.name_text_id;
        this.yomi_kana = obj.yomi_kana;
        this.list_order_yomi_kana = obj.list_order_yomi_kana;
        this.weapon_main_id = obj.weapon_main_id;
        this.weapon_sub_id = obj.weapon_sub_id;
        this.shield_main_id = obj.shield_main_id;
        this.color_main_id = obj.color_main_id;
        this.material_main_id = obj.material_main_id;
        this.menu_pos_x = obj.menu_pos_x;
        this.menu_pos_y = obj.menu_pos_y;
        this.weapon_main_name_id = obj.weapon_main_name_id;
        this.detail_motion_name = obj.detail_motion_name;
        this.detail_frame_count = obj.detail_frame_count;
        this.menu_pos_z = obj.menu_pos_z;
        this.menu_rotate_x = obj.menu_rotate_x;
        this.menu_rotate_y = obj.menu_rotate_y;
        this.menu_rotate_z = obj.menu_rotate_z;
        this.fusion_default_exp = obj.fusion_default_exp;
    }

    /// <summary>
    /// コンストラクタ：jsonから値を入れる
    /// </summary>
    public M_robot(JsonData json, Dictionary<string, int> keyDic)
    {
        // Delegates to ParseJson, so building from JSON and re-parsing an existing instance fill
        // the fields the same way.
        ParseJson(json, keyDic);
    }


    /// <summary>
    /// Fills every field from one JSON value: keyDic maps a column name to a position in json, and
    /// each field reads json at that position and calls ToString on it. For example, with keyDic
    /// {"id":0, "rarity":1} and json ["101", "3"], id becomes "101", rarity becomes "3", and name
    /// and every other field become "0".
    /// </summary>
    public override void ParseJson(JsonData json, Dictionary<string, int> keyDic)
    {
        // index only holds TryGetValue's out value; each successful lookup overwrites it before it
        // is read, and after a miss it is not read at all.
        int index = 0;

        // A key missing from keyDic gives "0"; a key that is present is read without checking that
        // the position exists in json. A null keyDic throws on this first lookup.
        this.id = keyDic.TryGetValue("id", out index) ? json[index].ToString() : "0";
        this.name = keyDic.TryGetValue("name", out index) ? json[index].ToString() : "0";
        this.category_id = keyDic.TryGetValue("category_id", out index) ? json[index].ToString() : "0";
        this.dictionary_number = keyDic.TryGetValue("dictionary_number", out index) ? json[index].ToString() : "0";
        this.rarity = keyDic.TryGetValue("rarity", out index) ? json[index].ToString() : "0";
        this.attr_id = keyDic.TryGetValue("attr_id", out index) ? json[index].ToString() : "0";
        this.is_locked_gasha = keyDic.TryGetValue("is_locked_gasha", out index) ? json[index].ToString() : "0";
        this.is_locked_reward = keyDic.TryGetValue("is_locked_reward", out index) ? json[index].ToString() : "0";
        this.is_locked_rare_drop = keyDic.TryGetValue("is_locked_rare_drop", out index) ? json[index].ToString() : "0";
        this.range = keyDic.TryGetValue("range", out index) ? json[index].ToString() : "0";
        this.is_through_wall = keyDic.TryGetValue("is_through_wall", out index) ? json[index].ToString() : "0";
        this.attack_per_second = keyDic.TryGetValue("attack_per_second", out index) ? json[index].ToString() : "0";
        this.max_level_default = keyDic.TryGetValue("max_level_default", out index) ? json[index].ToString() : "0";
        this.max_level_limit = keyDic.TryGetValue("max_level_limit", out index) ? json[index].ToString() : "0";
        this.vitality_default = keyDic.TryGetValue("vitality_default", out index) ? json[index].ToString() : "0";
        this.attack_default = keyDic.TryGetValue("attack_default", out index) ? json[index].ToString() : "0";
        this.mobility_default = keyDic.TryGetValue("mobility_default", out index) ? json[index].ToString() : "0";
        this.skill_id = keyDic.TryGetValue("skill_id", out index) ? json[index].ToString() : "0";
        this.custom_tip_slot_lot_id = keyDic.TryGetValue("custom_tip_slot_lot_id", out index) ? json[index].ToString() : "0";
        this.produce_money = keyDic.TryGetValue("produce_money", out index) ? json[index].ToString() : "0";
        this.parts_head_id = keyDic.TryGetValue("parts_head_id", out index) ? json[index].ToString() : "0";
        this.parts_body_id = keyDic.TryGetValue("parts_body_id", out index) ? json[index].ToString() : "0";
        this.parts_arm_id = keyDic.TryGetValue("parts_arm_id", out index) ? json[index].ToString() : "0";
        this.parts_leg_id = keyDic.TryGetValue("parts_leg_id", out index) ? json[index].ToString() : "0";
        this.veiw_scale = keyDic.TryGetValue("veiw_scale", out index) ? json[index].ToString() : "0";
        this.disp_3d_image_id = keyDic.TryGetValue("disp_3d_image_id", out index) ? json[index].ToString() : "0";
        this.name_text_id = keyDic.TryGetValue("name_text_id", out index) ? json[index].ToString() : "0";
        this.yomi_kana = keyDic.TryGetValue("yomi_kana", out index) ? json[index].ToString() : "0";
        this.list_order_yomi_kana = keyDic.TryGetValue("list_order_yomi_kana", out index) ? json[index].ToString() : "0";
        this.weapon_main_id = keyDic.TryGetValue("weapon_main_id", out index) ? json[index].ToString() : "0";
        this.weapon_sub_id = keyDic.TryGetValue("weapon_sub_id", out index) ? json[index].ToString() : "0";
        this.shield_main_id = keyDic.TryGetValue("shield_main_id", out index) ? json[index].ToString() : "0";
        this.color_main_id = keyDic.TryGetValue("color_main_id", out index) ? json[index].ToString() : "0";
        this.material_main_id = keyDic.TryGetValue("material_main_id", out index) ? json[index].ToString() : "0";
        this.menu_pos_x = keyDic.TryGetValue("menu_pos_x", out index) ? json[index].ToString() : "0";
        this.menu_pos_y = keyDic.TryGetValue("menu_pos_y", out index) ? json[index].ToString() : "0";
        this.weapon_main_name_id = keyDic.TryGetValue("weapon_main_name_id", out index) ? json[index].ToString() : "0";
        this.detail_motion_name = keyDic.TryGetValue("detail_motion_name", out index) ? json[index].ToString() : "0";
        this.detail_frame_count = keyDic.TryGetValue("detail_frame_count", out index) ? json[index].ToString() : "0";
        this.menu_pos_z = keyDic.TryGetValue("menu_pos_z", out index) ? json[index].ToString() : "0";
        this.menu_rotate_x = keyDic.TryGetValue("menu_rotate_x", out index) ? json[index].ToString() : "0";
        this.menu_rotate_y = keyDic.TryGetValue("menu_rotate_y", out index) ? json[index].ToString() : "0";
        this.menu_rotate_z = keyDic.TryGetValue("menu_rotate_z", out index) ? json[index].ToString() : "0";
        // Each assignment is independent of the others, so their order does not matter; adding a
        // column means adding a field, a constructor parameter, a copy line and a line here.
        this.fusion_default_exp = keyDic.TryGetValue("fusion_default_exp", out index) ? json[index].ToString() : "0";

    }
}
