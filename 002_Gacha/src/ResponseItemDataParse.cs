/*
 * Turns reward JSON from server responses into ItemInfo records. ParseItemData walks a JSON list
 * and passes each entry to ParseItem. ParseItem checks a fixed set of id keys and appends one
 * ItemInfo per key with a positive value, marking whether the user has never owned it.
 * ParseFieldItem instead fills a single ItemInfo in place and looks up rarity in master tables.
 * ParseJsonParam reads every field as a non-negative int, and GetItemTypeList filters a parsed
 * list by type and optional id.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ResponseItemDataParse
{
    public class ItemInfo
    {
        /// <summary>
        /// type holds a GameDefine ITEM_* code; in a new ItemInfo, fields that the type doesn't use
        /// stay 0.
        /// </summary>
        public int		type  = 0;
        public int		id    = 0;
        public int		rarity= 0;
        public int		level = 0;
        public int		slot  = 0;
        public int		num   = 0;
        public bool		new_get = false;

        public ItemInfo()
        {
            Clear();
        }

        public void Clear()
        {
            type   = 0;
            id     = 0;
            rarity = 0;
            level  = 0;
            slot   = 0;
            num    = 0;
            new_get= false;
        }

    }

    public static void ParseItemData(
        JsonData item_data,
        ref List<ItemInfo> list,
        bool enable_money = false,
        bool enable_score = false)
    {
        // Null or empty JSON leaves the list untouched, and null or empty entries inside it are
        // skipped.
        if(item_data != null && item_data.GetJsonType() != JsonType.None)
        {
            int size = item_data.Count;
            for (int i = 0; i < size; ++i)
            {
                JsonData json_item = item_data[i];
                if(json_item != null && json_item.GetJsonType() != JsonType.None)
                {
                    ParseItem(json_item, ref list, enable_money, enable_score);
                }
            }
        }
    }

    /// <summary>
    /// Keys are checked independently, so one entry holding both jewel and robot_id adds two
    /// records, always in this order: jewel, pilot, robot, plan, parts, chip, dog tag, item, score,
    /// money. The list must already exist; entries are only appended.
    /// </summary>
    public static void ParseItem(
        JsonData json_item, 
        ref List<ItemInfo> list,
        bool enable_money = false,
        bool enable_score = false)
    {
        int temp = 0;
        temp = ParseJsonParam(json_item.GetField("jewel"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type = GameDefine.ITEM_JEWAL;
            // Jewels carry only a count; id stays 0.
            item_info.num  = temp;
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("pilot_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_PILOT;
            item_info.id    = temp;
            item_info.rarity= ParseJsonParam(json_item.GetField("pilot_rarity"));
            item_info.level = ParseJsonParam(json_item.GetField("pilot_level"));
            // A pilot always counts as one, whatever the JSON holds.
            item_info.num   = 1;

            // new_get reflects each ownership record at the moment this runs. The managers answer
            // in opposite senses, so some results are negated below and some are not.
            item_info.new_get = UserHasPilotDictionaryManager.CheckHaveNever(item_info.id);
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("robot_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_TRAIL;
            item_info.id    = temp;
            item_info.level = ParseJsonParam(json_item.GetField("robot_level"));
            item_info.slot  = ParseJsonParam(json_item.GetField("robot_custom_tip_slot"));
            // Robots, parts, chips, dog tags and other items take num from their quantity keys, so
            // a missing quantity gives num 0 even when the id is positive.
            item_info.num   = ParseJsonParam(json_item.GetField("robot_quantity"));
            item_info.new_get = UserHasTrailDictionaryManager.CheckHaveNever(item_info.id);
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("design_robot_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_PLAN;
            item_info.id    = temp;
            item_info.num   = 1;
            // Plans check registration instead of ownership, and IsRegistered takes the id as a
            // string.
            item_info.new_get = !UserHasTrailPlanManager.IsRegistered(item_info.id.ToString());
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("robot_parts_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_TRAIL_PARTS;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("robot_parts_quantity"));
            item_info.new_get = !UserHasPartsDictionaryManager.Instance.IsExist(item_info.id);
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("custom_tip_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_CHIP;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("custom_tip_quantity"));
            item_info.new_get = !UserHasChipDictionaryManager.Instance.IsExist(item_info.id);
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("dog_tag_id"));
        if(temp > 0)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_EVOL;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("dog_tag_quantity"));
            item_info.new_get = UserHasDogtagManager.Get(item_info.id.ToString())==null;
            list.Add(item_info);
        }
        temp = ParseJsonParam(json_item.GetField("item_id"));

        // item_id values 1 and 2 add nothing here, while ParseFieldItem maps those ids to
        // ITEM_CAMP_RECOVERY and ITEM_CAMP_HEAL. Every other id becomes ITEM_OTHERS.
        if(temp > 0 && temp != 2 && temp != 1)
        {
            ItemInfo item_info = new ItemInfo();
            item_info.type  = GameDefine.ITEM_OTHERS;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("item_quantity"));
            item_info.new_get = UserHasItemManager.Get(item_info.id.ToString())==null;
            list.Add(item_info);
        }
        // Score and money are read only when the caller opts in. For both, id and num hold the
        // same amount, so money 500 gives id 500 and num 500.
        if(enable_score)
        {
            temp = ParseJsonParam(json_item.GetField("score"));
            if(temp > 0)
            {
                ItemInfo item_info = new ItemInfo();
                item_info.type  = GameDefine.ITEM_RAID_SCORE;
                item_info.id    = temp;
                item_info.num   = temp;
                item_info.new_get = false;
                list.Add(item_info);
            }
        }
        if(enable_money)
        {
            temp = ParseJsonParam(json_item.GetField("money"));
            if(temp > 0)
            {
                ItemInfo item_info = new ItemInfo();
                item_info.type  = GameDefine.ITEM_MONEY;
                item_info.id    = temp;
                item_info.num   = temp;
                item_info.new_get = false;
                list.Add(item_info);
            }
        }
    }


    /// <summary>
    /// Fills one existing ItemInfo instead of adding to a list. Every present key overwrites type
    /// and id, so with several keys the last one checked wins. Fields the winning key doesn't set,
    /// such as rarity or level, keep earlier values, and new_get is not touched.
    /// </summary>
    public static void ParseFieldItem(
        JsonData json_item, 
        ref ItemInfo item_info)
    {
        int temp = 0;
        temp = ParseJsonParam(json_item.GetField("jewel"));
        if(temp > 0)
        {
            item_info.type = GameDefine.ITEM_JEWAL;
            item_info.num  = temp;
        }
        temp = ParseJsonParam(json_item.GetField("pilot_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_PILOT;
            item_info.id    = temp;
            item_info.rarity= ParseJsonParam(json_item.GetField("pilot_rarity"));
            item_info.level = ParseJsonParam(json_item.GetField("pilot_level"));
            item_info.num   = 1;
        }
        temp = ParseJsonParam(json_item.GetField("robot_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_TRAIL;
            item_info.id    = temp;
            item_info.level = ParseJsonParam(json_item.GetField("robot_level"));
            item_info.num   = ParseJsonParam(json_item.GetField("robot_quantity"));
            // Rarity comes from the master table row and is parsed from its string field.
            item_info.rarity = int.Parse(RobotTable.Get(item_info.id).rarity);
        }
        temp = ParseJsonParam(json_item.GetField("design_robot_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_PLAN;
            item_info.id    = temp;
            item_info.num   = 1;
            item_info.rarity = int.Parse(RobotTable.Get(item_info.id).rarity);
        }
        temp = ParseJsonParam(json_item.GetField("robot_parts_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_TRAIL_PARTS;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("robot_parts_quantity"));
            item_info.rarity = int.Parse(RobotPartsTable.Get(item_info.id).rarity);
        }
        temp = ParseJsonParam(json_item.GetField("custom_tip_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_CHIP;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("custom_tip_quantity"));
            item_info.rarity = int.Parse(ChipTable.Get(item_info.id).rarity);
        }
        temp = ParseJsonParam(json_item.GetField("dog_tag_id"));
        if(temp > 0)
        {
            item_info.type  = GameDefine.ITEM_EVOL;
            item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("dog_tag_quantity"));
            item_info.rarity = int.Parse(DogtagTable.Get(item_info.id.ToString()).rarity);
        }        
        temp = ParseJsonParam(json_item.GetField("item_id"));
        if (temp > 0) 
        {
            // Ids 1 and 2 are fixed to the camp types; other ids go through ItemTable.ItemID. An
            // id with no case there leaves type as set by an earlier key or by the caller.
            if (temp == 1) {
                item_info.type = GameDefine.ITEM_CAMP_RECOVERY;
            }
            else if (temp == 2) {
                item_info.type = GameDefine.ITEM_CAMP_HEAL;
            }
            else{
                switch ((ItemTable.ItemID)temp) {
                    case ItemTable.ItemID.ENERGY:
                        item_info.type = GameDefine.ITEM_RECOVERY;
                        break;
                    case ItemTable.ItemID.CHIP_REMOVE:
                        item_info.type = GameDefine.ITEM_CHIP_TOOL;
                        break;
                    case ItemTable.ItemID.STORAGE_TICKET:
                        item_info.type = GameDefine.ITEM_STORAGE_TICKET;
                        break;
                    case ItemTable.ItemID.GACHA_TICKET:
                        item_info.type  = GameDefine.ITEM_GACHA_TICKET;
                        break;
                }
            }
			// id and quantity are stored for every positive item_id, mapped or not.
			item_info.id    = temp;
            item_info.num   = ParseJsonParam(json_item.GetField("item_quantity"));
        }        
    }

    /// <summary>
    /// Returns the field as an int when it is above 0, and 0 otherwise, so null, zero and negative
    /// values all read as 0 (-3 gives 0). int.Parse throws FormatException for text that isn't a
    /// whole number, such as "1.5".
    /// </summary>
    public static int ParseJsonParam(JsonData field)
    {
        if(field != null && field.ToString() != null)
        {
            int temp = int.Parse(field.ToString());
            if(temp > 0){return temp;}
        }
        return 0;
    }

    /// <summary>
    /// Keeps entries of the given type in their original order. The default id "-1" matches every
    /// id; otherwise ids are compared as decimal strings, so "7" matches id 7 but "007" does not.
    /// </summary>
    public static List<ItemInfo> GetItemTypeList(List<ItemInfo> itemList, int type, string id="-1")
    {
        List<ItemInfo> resList = new List<ItemInfo>();

        for(int i = 0; i <  itemList.Count; i++)
        {
            if(itemList[i].type == type)
            {
                if(id == "-1" || id == itemList[i].id.ToString())
                {
                    resList.Add(itemList[i]);
                }
            }
        }
        return resList;
    }

}
