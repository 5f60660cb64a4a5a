/*
 * Keeps the player's pilot dictionary as a static list of pilot id, rarity and status strings. The
 * static constructor seeds seven records, and ParseJson replaces them from server JSON.
 * CheckHaveNever reports whether a pilot lacks a "full" record.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザーのパイロット図鑑データ
/// </summary>
class UserHasPilotDictionaryManager
{
    private static List<T_user_has_pilot_dictionary> data;

	/// <summary>
    /// デバッグ用初期メソッド
	/// </summary>
	static UserHasPilotDictionaryManager()
	{
        List<T_user_has_pilot_dictionary> _result = new List<T_user_has_pilot_dictionary>();
        // Arguments follow the order ParseJson uses: pilot_id, rarity, status.
        _result.Add(new T_user_has_pilot_dictionary("10", "5", "full"));

        _result.Add(new T_user_has_pilot_dictionary("8", "4", "half"));

        _result.Add(new T_user_has_pilot_dictionary("7", "3", "full"));

        _result.Add(new T_user_has_pilot_dictionary("5", "2", "half"));

        _result.Add(new T_user_has_pilot_dictionary("4", "1", "full"));

        _result.Add(new T_user_has_pilot_dictionary("2", "5", "half"));

        _result.Add(new T_user_has_pilot_dictionary("1", "4", "full"));

        data = _result;
	}

	/// <summary>
    /// データ全てのレコードを取得
	/// </summary>
	/// <returns>全てのパイロット図鑑データ</returns>
    public static List<T_user_has_pilot_dictionary> Get()
	{
        // Returns the live list, so changes made by callers alter it.
        return data;
	}

    /// <summary>
    /// データから任意指定のデータを取得
    /// </summary>
    /// <param name="pilot_id"></param>
    /// <returns></returns>
    public static T_user_has_pilot_dictionary Get(string pilot_id)
    {
        // Returns the first record with the id, or null.
        return Get().Find((data) => { return data.pilot_id == pilot_id; });
    }

	/// <summary>
	/// 解析するデータベースを空にして生成
	/// </summary>
	public static void Clear()
	{
		data.Clear();
	}

	/// <summary>
	/// 図鑑のデータベースに要素追加
	/// </summary>
	/// <param name="has_data">追加するデータ</param>
    public static void Add(T_user_has_pilot_dictionary has_data)
	{
		data.Add(has_data);
	}

	/// <summary>
	/// 指定したパイロットが完全に所持されたことがないかどうか
	/// </summary>
	/// <param name="pilot_id">パイロットID</param>
    public static bool CheckHaveNever(int pilot_id)
    {
        // True for a missing pilot or any status other than "full": seeded pilot 10 gives false,
        // pilot 8 ("half") true and pilot 3 (absent) true.
        T_user_has_pilot_dictionary _target = Get(pilot_id.ToString());
        if (_target != null)
        {
            if (_target.status == "full")
            {
                return false;
            }
        }
        return true;
    }
    public static void ParseJson(LitJson.JsonData json)
	{
        List<T_user_has_pilot_dictionary> _result = new List<T_user_has_pilot_dictionary>();

        for (int i = 0; i < json.Count; i++)
        {
            LitJson.JsonData _json = json[i];

            string _pilot_id = "-1";
            string _rarity = "-1";
            // A missing status defaults to "half", which CheckHaveNever treats as never fully
            // held; a missing id or rarity becomes "-1".
            string _status = "half";

            LitJson.JsonData _json_pilot_id = _json.GetField("pilot_id");
            if (_json_pilot_id != null)
            {
                _pilot_id = _json_pilot_id.ToString();
            }

            LitJson.JsonData _json_rarity = _json.GetField("rarity");
            if (_json_rarity != null)
            {
                _rarity = _json_rarity.ToString();
            }

            LitJson.JsonData _json_status = _json.GetField("status");
            if (_json_status != null)
            {
                _status = _json_status.ToString();
            }

            _result.Add(new T_user_has_pilot_dictionary(_pilot_id, _rarity, _status));
        }

        // Replaces the whole list, so the seeded records are dropped.
        data = _result;
	}
}
