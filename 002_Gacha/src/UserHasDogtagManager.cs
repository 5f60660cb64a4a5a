/*
 * Stores the player's dog tag holdings as a static list of UserHasDogtagData, one record per dog
 * tag id with a count and a new flag. Init seeds one record per ParameterM_dog_tag entry while the
 * list is null. ParseJson replaces the list from server JSON and sets new flags against the list
 * it replaces. Get and Get(id) hand out clones, while Clear, Add and SetNewFlag change the stored
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
/// <summary>
/// 所持ドッグタグデータ
/// </summary>
public class UserHasDogtagData : System.ICloneable
{
    /// <summary>ドッグタグマスターのID</summary>
    public string m_ID;
    /// <summary>ドッグタグの個数</summary>
    public int m_Value;
    /// <summary>新規獲得フラグ</summary>
    public bool is_new;

    public UserHasDogtagData()
    {
    }

    public UserHasDogtagData(string name, int value, bool is_new)
    {
        m_ID = name;
        m_Value = value;
        this.is_new = is_new;
    }

    object System.ICloneable.Clone()
    {
        return Clone();
    }

    //!< shallowCopy
    public UserHasDogtagData Clone()
    {
        // MemberwiseClone copies the string, int and bool fields, so changing a clone's fields
        // never alters the stored record.
        return (UserHasDogtagData)this.MemberwiseClone();
    }
}

/// <summary>
/// ユーザーがもっているドッグタグのデータベース
/// </summary>
class UserHasDogtagManager
{
    /// <summary>ユーザーが持っているドッグタグのデータ</summary>
    private static List<UserHasDogtagData> data = null;

	/// <summary>
	/// 初期化メソッド
	/// </summary>
	public static void Init()
	{
        if (data == null)
        {
            int _num = ParameterM_dog_tag.Get().Length;
            data = new List<UserHasDogtagData>(ParameterM_dog_tag.Get().Length);
            for (int i = 0; i < _num; i++)
            {
                // Record i gets id i + 1 and count 50 - 2i, so the first has 50 and the fourth 44.
                data.Add(new UserHasDogtagData((i + 1).ToString(), 50 - i * 2, false));
            }
        }
	}

    /// <summary>
    /// ユーザーが持っているドッグタグのレコードを全てコピーして取得
    /// かならずこれを使う
    /// </summary>
    /// <returns>ユーザーが持っているドッグタグのレコードを全てコピーして取得</returns>
    public static List<UserHasDogtagData> Get()
    {
        List<UserHasDogtagData> _result = new List<UserHasDogtagData>();
        // Throws if called before Init or ParseJson, since data starts null.
        foreach (UserHasDogtagData _data in data)
        {
            _result.Add(_data.Clone());
        }
        return _result;
    }

    /// <summary>
    /// ユーザーが持っているドッグタグを必ずCloneして取得するからこれを使う
    /// </summary>
    /// <param name="id">取得したい要素のID</param>
    /// <returns>指定したIDのドッグタグデータ</returns>
    public static UserHasDogtagData Get(string id)
    {
        // Returns a clone of the first match, or null; changes to the clone do not reach the
        // stored list.
        foreach (UserHasDogtagData _data in data)
        {
            if (_data.m_ID == id)
            {
                return _data.Clone();
            }
        }
        return null;
    }

    /// <summary>ドッグタグデータベースを空の状態に</summary>
    public static void Clear()
    {
        data.Clear();
    }

    /// <summary>ドッグタグデータベースにデータ要素追加</summary>
    public static void Add(UserHasDogtagData has_data)
    {
        // Stores the given object itself, not a clone, so later changes by the caller show up in
        // the list.
        data.Add(has_data);
    }

    /// <summary>指定名のレアリティを取得する</summary>
    public static int GetRarity(string name)
    {
        // Looks up the master table row, not the player's holdings; -1 means no such dog tag, and
        // a non-numeric rarity throws.
        M_dog_tag _data = DogtagTable.Get(name);
        if (_data != null)
        {
            return int.Parse(_data.rarity);
        }
        return -1;
    }

    /// <summary>
    /// ドックタグIDからドックタグのデータを検索して新規獲得フラグを書き換える用メゾット
    /// </summary>
    /// <param name="dogtag_id">ドッグタグID</param>
    /// <param name="flag">設定するフラグの値</param>
    public static void SetNewFlag(int dogtag_id, bool flag)
    {
        string _target_id = dogtag_id.ToString();
        // Edits the stored record directly; an unknown id is ignored.
        UserHasDogtagData _target = data.Find((_data) => { return _data.m_ID == _target_id; });
        if (_target != null)
        {
            _target.is_new = flag;
        }
    }
    /// <summary>
    /// 解析したデータの長さを求める
    /// </summary>
    /// <returns>解析したデータの長さ</returns>
    public static int Length()
    {
        int _result = 0;

        // A first record with m_ID "-1", the default ParseJson stores for a missing dog_tag_id,
        // counts as empty.
        if (data != null && 0 < data.Count && data[0].m_ID != "-1")
        {
            _result = data.Count;
        }
        return _result;
    }

	/// <summary>
	/// ユーザーが所有しているドッグタグのデータをJson形式から解析する
	/// </summary>
	/// <param name="json">解析する構文</param>
	/// <param name="create_new_flag">解析したドッグタグにnewフラグを追加するかどうか</param>
    public static void ParseJson(LitJson.JsonData json, bool create_new_flag, bool keep_new_flag = true)
	{
        // Flags work as in the chip and parts parsers, but the ids compared are dog tag ids, so
        // "new" follows whether a dog tag type was held or flagged before. Example: held ids 1 and
        // 2, with 2 new, and JSON ids 2 and 5 with only create_new_flag give false for 2 and true
        // for 5.
        List<UserHasDogtagData> _result = new List<UserHasDogtagData>();
        List<int> _new_parts = null;
        List<int> _exist_parts = null;
        CheckNewFunc _check_new = null;

        if (create_new_flag && keep_new_flag)
        {
            _check_new = CreateKeepOldNew;
            _new_parts = new List<int>();
            _exist_parts = new List<int>();
            foreach (UserHasDogtagData _has_dogtag in Get())
            {
                int _id = int.Parse(_has_dogtag.m_ID);
                _new_parts.Add(_id);
                if (_has_dogtag.is_new)
                {
                    _exist_parts.Add(_id);
                }
            }
        }
        else if (create_new_flag)
        {
            _check_new = CreateNew;
            _new_parts = new List<int>();
            foreach (UserHasDogtagData _has_dogtag in Get())
            {
                _new_parts.Add(int.Parse(_has_dogtag.m_ID));
            }
        }
        else if (keep_new_flag)
        {
            _check_new = KeepOldNew;
            _exist_parts = new List<int>();
            foreach (UserHasDogtagData _has_dogtag in Get())
            {
                if (_has_dogtag.is_new)
                {
                    _exist_parts.Add(int.Parse(_has_dogtag.m_ID));
                }
            }
        }
        if (_check_new != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];
                string _dog_tag_id = "-1";
                // A missing quantity defaults to "0"; a missing dog_tag_id becomes "-1" and is
                // passed to the check as -1.
                string _num = "0";

                LitJson.JsonData _json_user_dog_tag_id = _json.GetField("dog_tag_id");
                if (_json_user_dog_tag_id != null)
                {
                    _dog_tag_id = _json_user_dog_tag_id.ToString();
                }

                LitJson.JsonData _json_quantity = _json.GetField("quantity");
                if (_json_quantity != null)
                {
                    _num = _json_quantity.ToString();
                }
                _result.Add(new UserHasDogtagData(_dog_tag_id, int.Parse(_num), _check_new.Invoke(int.Parse(_dog_tag_id), _exist_parts, _new_parts)));
            }
        }
        else
        {
            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];
                string _dog_tag_id = "-1";
                string _num = "0";

                LitJson.JsonData _json_user_dog_tag_id = _json.GetField("dog_tag_id");
                if (_json_user_dog_tag_id != null)
                {
                    _dog_tag_id = _json_user_dog_tag_id.ToString();
                }

                LitJson.JsonData _json_quantity = _json.GetField("quantity");
                if (_json_quantity != null)
                {
                    _num = _json_quantity.ToString();
                }
                _result.Add(new UserHasDogtagData(_dog_tag_id, int.Parse(_num), false));
            }
        }

        // Assigned only after the loop, so a parse failure keeps the old list.
        data = _result;
    }


    private delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);

    /// <summary>
    /// exist_check holds previously new ids and not_exist_check all previously held ids, so a held
    /// id that was not new gives false || false, which is false.
    /// </summary>
    private static bool CreateKeepOldNew(int id, List<int> exist_check, List<int> not_exist_check)
    {
        return exist_check.Contains(id) || !not_exist_check.Contains(id);
    }

    private static bool CreateNew(int id, List<int> dummy, List<int> not_exist_check)
    {
        return !not_exist_check.Contains(id);
    }

    private static bool KeepOldNew(int id, List<int> exist_check, List<int> dummy)
    {
        return exist_check.Contains(id);
    }
}
