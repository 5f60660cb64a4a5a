/*
 * Holds the player's owned robot parts in a static list, one record per owned copy. Init seeds 200
 * records from the master table while the list is null. ParseJson replaces the list from server
 * JSON and sets new flags against the list it replaces. Get, Get(id) and GetFromPartsId hand out
 * copies, GetPartsOwnNum and GetHasPartsList read the stored list directly, and SetNewFlag and
 * Remove edit it in place.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザーが保持しているロボットパーツのデータベース
/// </summary>
class UserHasPartsManager
{
    /// <summary>ユーザーが持っているパーツのデータ</summary>
    private static List<T_user_has_robot_parts> data = null;

	/// <summary>
    /// 初期化メゾッド
	/// </summary>
    public static void Init()
    {
        // Runs only while data is null, so loaded data is never overwritten.
        if (data == null)
        {
            M_robot_parts[] _robot_parts_table = ParameterM_robot_parts.Get();
            // Record i takes i as its user id and create_at and uses the master id at index i, so
            // ParameterM_robot_parts needs at least 200 rows or the indexing throws.
            int _num = 200;
            data = new List<T_user_has_robot_parts>(_num);
            for (int i = 0; i < _num; i++)
            {
                data.Add(new T_user_has_robot_parts(i.ToString(), _robot_parts_table[i].id, i.ToString(), false));
            }
        }
    }


    /// <summary>
    /// ユーザーが持っているパーツのレコードを全てコピーして取得
    /// かならずこれを使う
    /// </summary>
    /// <returns>ユーザーが持っているパーツのレコードを全てコピーして取得</returns>
    public static List<T_user_has_robot_parts> Get()
    {
        // Each element is made by the copy constructor; adding to or removing from the result
        // leaves the stored list unchanged. Throws if data is still null.
        List<T_user_has_robot_parts> _result = new List<T_user_has_robot_parts>();
        foreach (T_user_has_robot_parts has_parts in data)
        {
            _result.Add(new T_user_has_robot_parts(has_parts));
        }
        return _result;
    }

    /// <summary>
    /// ユーザーが持っているパーツを必ずCloneして取得するからこれを使う
    /// </summary>
    /// <param name="user_parts_id">取得したい要素のユーザー所有ID</param>
    /// <returns>指定したIDのユーザーが所有しているパーツのデータ</returns>
    public static T_user_has_robot_parts Get(int user_parts_id)
    {
        return Get(user_parts_id.ToString());
    }

    /// <summary>
    /// ユーザーが持っているパーツを必ずCloneして取得するからこれを使う
    /// </summary>
    /// <param name="user_parts_id">取得したい要素のID</param>
    /// <returns>指定したIDのユーザーが所有しているパーツのデータ</returns>
    public static T_user_has_robot_parts Get(string user_parts_id)
    {
        // Returns a copy of the first match, or null; to change the stored record, use SetNewFlag
        // or Remove.
        foreach (T_user_has_robot_parts has_parts in data)
        {
            if (has_parts.user_has_robot_parts_id == user_parts_id)
            {
                return new T_user_has_robot_parts(has_parts);
            }
        }
        return null;
    }

    /// <summary>
    /// 指定したパーツID用に登録されている情報を返す
    /// </summary>
    /// <param name="parts_id"></param>
    /// <returns></returns>
    public static T_user_has_robot_parts GetFromPartsId(int parts_id)
    {
        return GetFromPartsId(parts_id.ToString());
    }

    /// <summary>
    /// 指定したパーツID用に登録されている情報を返す
    /// </summary>
    /// <param name="parts_id"></param>
    /// <returns></returns>
    public static T_user_has_robot_parts GetFromPartsId(string parts_id)
    {
        // Matches the master parts id, not the owned-copy id, and returns a copy of the first
        // owned copy only.
        foreach (T_user_has_robot_parts has_parts in data)
        {
            if (has_parts.robot_parts_id == parts_id)
            {
                return new T_user_has_robot_parts(has_parts);
            }
        }
        return null;
    }

    /// <summary>
    /// ユーザーが所有しいているパーツの数を数える
    /// </summary>
    /// <param name="parts_id"></param>
    /// <returns></returns>
    public static int GetPartsOwnNum(int parts_id)
    {
        return GetPartsOwnNum(parts_id.ToString());
    }

    /// <summary>
    /// ユーザーが所有しいているパーツの数を数える
    /// </summary>
    /// <param name="parts_id"></param>
    /// <returns></returns>
    public static int GetPartsOwnNum(string parts_id)
    {
        int _result = 0;
        // Reads the stored list directly, so three owned copies of parts 12 give 3; an unowned id
        // gives 0.
        foreach (T_user_has_robot_parts has_parts in data)
        {
            if (has_parts.robot_parts_id == parts_id)
            {
                ++_result;
            }
        }
        return _result;
    }

    /// <summary>
    /// ユーザーが所持しているロボットパーツの被りなしの一覧を返す
    /// </summary>
    /// <returns></returns>
    public static List<int> GetHasPartsList()
    {
        // Keeps first-seen order, so held ids 5, 3, 5 give [5, 3]; the Contains check makes this
        // quadratic in the number of records.
        List<int> _result = new List<int>();
        foreach (T_user_has_robot_parts has_parts in data)
        {
            int _result_empty = int.Parse(has_parts.robot_parts_id);
            if (!_result.Contains(_result_empty))
            {
                _result.Add(_result_empty);
            }
        }

        return _result;
    }

    /// <summary>
    /// ユーザーハスパーツIDから条件のデータを探して新規獲得フラグを書き換える用メゾット
    /// </summary>
    /// <param name="user_parts_id">ユーザー所有ID</param>
    /// <param name="flag">設定するフラグの値</param>
    public static void SetNewFlag(int user_parts_id, bool flag)
    {
        string _target_id = user_parts_id.ToString();
        // Edits the stored record directly; an unknown id is ignored.
        T_user_has_robot_parts _target = data.Find((_data) => { return _data.user_has_robot_parts_id == _target_id; });
        if (_target != null)
        {
            _target.is_new = flag;
        }
    }

    /// <summary>
    /// 指定したKeyのデータを削除する
    /// </summary>
    /// <param name="user_parts_id"></param>
    public static void Remove(string user_parts_id)
    {
        // Removes only the first record with that id from the stored list; an unknown id does
        // nothing.
        T_user_has_robot_parts _target = data.Find((p) => p.user_has_robot_parts_id == user_parts_id);
        if (_target != null)
        {
            data.Remove(_target);
        }
    }


	/// <summary>
	/// 解析したデータの長さを求める
	/// </summary>
	/// <returns>解析したデータの長さ</returns>
	public static int Length()
	{
        int _result = 0;
        // A first record with robot_parts_id "-1", the value ParseJson stores when that field is
        // missing, makes the count 0.
        if (data != null && 0 < data.Count && data[0].robot_parts_id != "-1")
        {
            _result = data.Count;
        }
        return _result;
    }

	/// <summary>
	/// ユーザーが所有しているロボットのパーツのデータをJson形式から解析する
	/// </summary>
	/// <param name="json">解析する構文</param>
	/// <param name="create_new_flag">解析したパーツにnewフラグを追加するかどうか</param>
    public static void ParseJson(LitJson.JsonData json, bool create_new_flag, bool keep_new_flag = true)
    {
        // Replaces the whole list, comparing each incoming user_has_robot_parts_id with the list
        // being replaced. With both flags, an id is new if it was new before or was not held
        // before. With only create_new_flag, new means not held before; with only keep_new_flag,
        // earlier new flags are kept; with neither, all are false. Example: held ids 10 and 11,
        // with 11 new, and JSON ids 11 and 12 with only keep_new_flag give true for 11 and false
        // for 12.
        List<T_user_has_robot_parts> _result = new List<T_user_has_robot_parts>();

        CheckNewFunc _check_new = null;
        List<int> _new_parts = null;
        List<int> _exist_parts = null;

        // These branches read the current list through Get, so data must already be set by Init or
        // an earlier parse.
        if (create_new_flag && keep_new_flag)
        {
            _new_parts = new List<int>();
            _exist_parts = new List<int>();
            _check_new = CreateKeepOldNew;
            foreach (T_user_has_robot_parts _has_partse in Get())
            {
                int _id = int.Parse(_has_partse.user_has_robot_parts_id);
                _new_parts.Add(_id);
                if (_has_partse.is_new)
                {
                    _exist_parts.Add(_id);
                }
            }
        }
        else if (create_new_flag)
        {
            _new_parts = new List<int>();
            _check_new = CreateNew;
            foreach (T_user_has_robot_parts _has_partse in Get())
            {
                _new_parts.Add(int.Parse(_has_partse.user_has_robot_parts_id));
            }
        }
        else if (keep_new_flag)
        {
            _exist_parts = new List<int>();
            _check_new = KeepOldNew;
            foreach (T_user_has_robot_parts _has_partse in Get())
            {
                if (_has_partse.is_new)
                {
                    _exist_parts.Add(int.Parse(_has_partse.user_has_robot_parts_id));
                }
            }
        }
        if (_check_new != null)
        {

            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];

                // Missing fields default to "-1"; a missing user_has_robot_parts_id reaches the
                // check as -1.
                string _user_parts_id = "-1";
                string _parts_id = "-1";
                string _create_at = "-1";

                LitJson.JsonData _json_user_parts_id = _json.GetField("user_has_robot_parts_id");
                if (_json_user_parts_id != null)
                {
                    _user_parts_id = _json_user_parts_id.ToString();
                }

                LitJson.JsonData _json_parts_id = _json.GetField("robot_parts_id");
                if (_json_parts_id != null)
                {
                    _parts_id = _json_parts_id.ToString();
                }

                LitJson.JsonData _json_create_at = _json.GetField("create_at");
                if (_json_create_at != null)
                {
                    _create_at = _json_create_at.ToString();
                }

                _result.Add(new T_user_has_robot_parts(_user_parts_id, _parts_id, _create_at, _check_new.Invoke(int.Parse(_user_parts_id), _exist_parts, _new_parts)));
            }
        }
        else
        {
            // With both flags false, no earlier data is read and every record starts as not new.
            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];

                string _user_parts_id = "-1";
                string _parts_id = "-1";
                string _create_at = "-1";

                LitJson.JsonData _json_user_parts_id = _json.GetField("user_has_robot_parts_id");
                if (_json_user_parts_id != null)
                {
                    _user_parts_id = _json_user_parts_id.ToString();
                }

                LitJson.JsonData _json_parts_id = _json.GetField("robot_parts_id");
                if (_json_parts_id != null)
                {
                    _parts_id = _json_parts_id.ToString();
                }

                LitJson.JsonData _json_create_at = _json.GetField("create_at");
                if (_json_create_at != null)
                {
                    _create_at = _json_create_at.ToString();
                }

                _result.Add(new T_user_has_robot_parts(_user_parts_id, _parts_id, _create_at, false));
            }
        }
        // Assigned only after parsing succeeds, so an exception leaves the old list.
        data = _result;
    }

    /// <summary>
    /// exist_check carries previously new ids and not_exist_check all previously held ids; the list
    /// a mode ignores is null.
    /// </summary>
    private delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);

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
