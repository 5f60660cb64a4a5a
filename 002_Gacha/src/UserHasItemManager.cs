/*
 * Keeps the player's items as a static list of item id and quantity pairs, both held as strings.
 * The static constructor seeds items "1" to "4" with quantity "30". ParseJson replaces the list
 * from server JSON, and Add and Remove adjust quantities in place. Unlike the other holdings
 * managers here, Get returns the stored list itself; StringifyJson writes the list back out as a
 * JSON fragment.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserHasItemManager
{
    // ==============================
    // 変数
    // ==============================

    private static List<T_user_has_item> data;

	// ==============================
	// public functionn
	// ==============================

    // ---------- [ Getter / Setter ] ----------

    static UserHasItemManager()
    {
        List<T_user_has_item> _data = new List<T_user_has_item>();
        _data.Add(new T_user_has_item("1", "30"));
        _data.Add(new T_user_has_item("2", "30"));
        _data.Add(new T_user_has_item("3", "30"));
        _data.Add(new T_user_has_item("4", "30"));
        data = _data;
    }

    public static List<T_user_has_item> Get()
    {
        // Returns the live list, so changes made by the caller alter the stored data.
        return data;
    }

    /// <summary>
    /// 指定のユーザー_has_アイテムテーブルデータの取得
    /// </summary>
    /// <param name="idx">インデックス</param>
    /// <returns></returns>
    public static T_user_has_item Get(int idx)
    {
        // An out-of-range index gives null instead of throwing.
        if (0 <= idx && idx < Length())
        {
            return data[idx];
        }
        return null;
    }

    /// <summary>
    /// 指定したアイテムデータの取得
    /// </summary>
    /// <param name="item_id">アイテムID</param>
    /// <returns></returns>
    public static T_user_has_item Get(string item_id)
    {
        int _len = Length();
        for (int i = 0; i < _len; i++)
        {
            if (data[i].item_id == item_id)
            {
                return data[i];
            }
        }
        return null;
    }

    // ---------- [ functions except Getter / Setter ] ----------

    /// <summary>
	/// 解析するデータベースを空にして生成
	/// </summary>
	public static void Clear()
	{
		data.Clear();
	}

	/// <summary>
	/// アイテムのデータベースに要素追加
	/// </summary>
	/// <param name="has_data">追加するデータ</param>
	public static void Add(T_user_has_item has_data)
	{
		data.Add(has_data);
	}

	/// <summary>
	/// データの個数を返す
	/// </summary>
	/// <returns>返す個数</returns>
	public static int Length()
	{
		return data.Count;
	}

    /// <summary>
    /// アイテム使用したら数量を-1する
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static bool Remove(T_user_has_item item)
    {
        // Only the argument's item_id is used. The first matching entry whose quantity is not "0"
        // drops by one, so "3" becomes "2". Returns false, with no change, when no such entry
        // exists.
        int _len = Length();
        for (int i = 0; i < _len; i++)
        {
            if (data[i].item_id == item.item_id && data[i].quantity != "0")
            {
                int _num = int.Parse(data[i].quantity) - 1;
                data[i].quantity = _num.ToString();
                return true;
            }
        }
        return false;
    }

    public static void Add(string item_id)
    {
        // Increments the first entry with this id, or appends a new entry with quantity "1" when
        // none exists.
        bool _exist_flag = false;
        int _len = Length();
        for (int i = 0; i < _len; i++)
        {
            if (data[i].item_id == item_id)
            {
                _exist_flag = true;
                int _num = int.Parse(data[i].quantity) + 1;
                data[i].quantity = _num.ToString();
                break;
            }
        }

        if (!_exist_flag)
        {
            data.Add(new T_user_has_item(item_id, "1"));
        }
    }

    public static string StringifyJson()
    {
        // Builds a property rather than a full object, such as
        // "ItemData":[{"item_id":"1","quantity":"30"}], so the caller must place it inside braces;
        // an empty list gives "ItemData":[].
        string _result = string.Empty;

        _result += "\"ItemData\":[";

        int _data_num = Get().Count;
        for (int i = 0; i < _data_num; i++)
        {

            _result += "{";

            _result += "\"item_id\":\"" + Get()[i].item_id + "\",";
            _result += "\"quantity\":\"" + Get()[i].quantity + "\"";

            _result += "}";

            // Adds a comma only between entries, so none follows the last one.
            if (i != (_data_num - 1))
            {
                _result += ",";
            }
        }

        _result += "]";

        return _result;
    }

    /// <summary>
    /// Jsonの形式の解析
    /// </summary>
    /// <param name="json">パースするJson</param>
    public static void ParseJson(LitJson.JsonData json)
    {

        List<T_user_has_item> _has_item = new List<T_user_has_item>();

        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData _json = json[i];

            // Entries of JsonType.None are skipped; every other entry must carry item_id and
            // quantity, since those fields are read without null checks.
            if (_json.GetJsonType() == LitJson.JsonType.None)
            {
                continue;
            }

            _has_item.Add(new T_user_has_item(_json.GetField("item_id").ToString(), _json.GetField("quantity").ToString()));

        }
        data = _has_item;

    }

    /// <summary>
    /// 指定したアイテムのIDから数を取得する
    /// </summary>
    /// <param name="id"></param>
    public static int GetItemNum(ItemTable.ItemID id)
    {
        // Turns the enum into its integer text, so a member with value 2 looks up item "2".
        return GetItemNum(((int)id).ToString());
    }

    /// <summary>
    /// 指定したアイテムのIDから数を取得する
    /// </summary>
    /// <param name="id"></param>
    public static int GetItemNum(string id)
    {
        // A missing item gives 0; a non-numeric quantity makes int.Parse throw.
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].item_id == id)
            {
                return int.Parse(data[i].quantity);
            }
        }
        return 0;
    }
}
