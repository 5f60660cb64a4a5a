/*
 * Holds the player's owned chips in one static list and answers queries over it. Init seeds 30
 * placeholder records only while the list is null. ParseJson replaces the list wholesale from
 * server JSON and decides each record's new flag by comparing against the list it replaces.
 * Readers such as Get return copies built with the copy constructor, while Remove, SetProtectState
 * and SetNewFlag edit the stored records directly. CheckChipType and GetChipValue read a chip's
 * master row from ChipTable, match its type_id and pick which value field holds the requested
 * stat.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユーザーの持っているチップの管理クラス
/// </summary>
class UserHasChipManager
{
    // CheckChipType の chip_type に渡すチップタイプ (ChipTable.ChipType の値)
    public static class ChipType
    {
        public const int ALL_UP      = (int)ChipTable.ChipType.ALL;
        public const int SKILL_UP    = (int)ChipTable.ChipType.LIFE_UP;
        public const int TIMER_DOWN  = (int)ChipTable.ChipType.LIFE_BACK;
        public const int WEAK_GUARD  = (int)ChipTable.ChipType.DAMAGE_DOWN;
        public const int LIMIT_BREAK = (int)ChipTable.ChipType.PROTECT_LIMIT_BREAK;
        public const int MONEY_UP    = (int)ChipTable.ChipType.GET_MONEY;
        public const int EXP_UP      = (int)ChipTable.ChipType.GET_EXP;
    }

    // チップから数値を指定する場合に使用する
    public enum ChipUpValue
    {
        LIFE = 0,
        ATTACK,
        SPEED,
        SKILL_LEVEL,
        SKILL_TIMER,
        DAMAGE_DOWN,
        LIMIT_BREAK,
        MONEY,
        EXP
    }

    /// <summary>
    /// Null until Init or ParseJson runs; Get and the other readers loop over it without a null
    /// check, so they throw if called before either.
    /// </summary>
    private static List<T_user_has_custom_tip> data = null;

    /// <summary>
    /// Fills the list only while it is null, so data already loaded by ParseJson is never
    /// overwritten.
    /// </summary>
    public static void Init()
    {
        if (data == null)
        {
            int _num = 30;
            data = new List<T_user_has_custom_tip>(_num);
            // The loop runs i = 1 to 30, so ids are "1" to "30". Each record takes i for its first
            // three string arguments, with is_protected "false" and the new flag false.
            for (int i = 1; i < _num + 1; i++)
            {
                data.Add(new T_user_has_custom_tip(i.ToString(), i.ToString(), i.ToString(), "false", false));
            }
        }
    }

    /// <summary>
    /// Builds a fresh list of elements made by the copy constructor; adding to or removing from the
    /// result leaves the stored list unchanged.
    /// </summary>
    public static List<T_user_has_custom_tip> Get()
    {
        List<T_user_has_custom_tip> _result = new List<T_user_has_custom_tip>();
        foreach (T_user_has_custom_tip _tip_data in data)
        {
            _result.Add(new T_user_has_custom_tip(_tip_data));
        }
        return _result;
    }

    public static T_user_has_custom_tip Get(int user_chip_id)
    {
        return Get(user_chip_id.ToString());
    }

    public static T_user_has_custom_tip Get(string user_chip_id)
    {
        // Searches the copied list, so a found record is a copy; returns null when no record has
        // that id.
        return Get().Find((_data) => _data.user_has_custom_tip_id == user_chip_id);
    }

    /// <summary>
    /// Counts owned records whose custom_tip_id equals chip_id, so three records of chip 5 give 3;
    /// a non-numeric custom_tip_id makes int.Parse throw.
    /// </summary>
    public static int GetHasNum(int chip_id)
    {
        int _result = 0;

        // Goes through Get, so the whole list is copied on every call.
        List<T_user_has_custom_tip> _chip_list = Get();
        foreach (T_user_has_custom_tip _chip in _chip_list)
        {
            if (int.Parse(_chip.custom_tip_id) == chip_id)
            {
                ++_result;
            }
        }
        return _result;
    }

    /// <summary>
    /// Works on the stored list and removes only the first record with the id; an unknown id does
    /// nothing.
    /// </summary>
    public static void Remove(string user_chip_id)
    {

        T_user_has_custom_tip _target = data.Find(p => p.user_has_custom_tip_id == user_chip_id);
        if (_target != null)
        {
            data.Remove(_target);
        }
    }

    public static int Length()
    {
        int _result = 0;
        // A first record with custom_tip_id "-1", the value ParseJson stores when custom_tip_id is
        // missing, counts as no data and gives 0.
        if (data != null && 0 < data.Count && data[0].custom_tip_id != "-1")
        {
            _result = data.Count;
        }
        return _result;
    }

    /// <summary>
    /// Resolves the owned chip to its master row through ChipTable.Get before comparing types.
    /// </summary>
    public static bool CheckChipType(T_user_has_custom_tip user_chip, int chip_type)
    {
        return CheckChipType(ChipTable.Get(user_chip.custom_tip_id), chip_type);
    }

    public static bool CheckChipType(M_custom_tip chip, int chip_type)
    {
        int _type_value = 0;
        // A type_id that does not parse as an integer never matches any type.
        if (int.TryParse(chip.type_id, out _type_value))
        {
            return _type_value == chip_type;
        }
        return false;
    }

    /// <summary>
    /// The cast truncates toward zero, so a value of 1.5 becomes 1.
    /// </summary>
    public static int GetChipValueInt(M_custom_tip chip, ChipUpValue up_value)
    {
        return (int)GetChipValue(chip, up_value);
    }

    /// <summary>
    /// Returns 0 when the chip's type does not supply the requested stat. An ALL chip keeps life,
    /// attack and speed in value1, value2 and value3, while a single-stat chip keeps its number in
    /// value1. Only DAMAGE_DOWN, MONEY and EXP parse value1 as float; the rest use int.Parse, which
    /// throws on a decimal string.
    /// </summary>
    public static float GetChipValue(M_custom_tip chip, ChipUpValue up_value)
    {
        switch (up_value)
        {
            case ChipUpValue.LIFE:
                if (CheckChipType(chip, (int)ChipTable.ChipType.HP))
                {
                    return int.Parse(chip.value1);
                }
                else if (CheckChipType(chip, (int)ChipTable.ChipType.ALL))
                {
                    return int.Parse(chip.value1);
                }
                break;
            // For ATTACK, a POWER chip with value1 "12" returns 12, while an ALL chip with value2
            // "8" returns 8.
            case ChipUpValue.ATTACK:
                if (CheckChipType(chip, (int)ChipTable.ChipType.POWER))
                {
                    return int.Parse(chip.value1);
                }
                else if (CheckChipType(chip, (int)ChipTable.ChipType.ALL))
                {
                    return int.Parse(chip.value2);
                }
                break;
            case ChipUpValue.SPEED:
                if (CheckChipType(chip, (int)ChipTable.ChipType.SPEED))
                {
                    return int.Parse(chip.value1);
                }
                else if (CheckChipType(chip, (int)ChipTable.ChipType.ALL))
                {
                    return int.Parse(chip.value3);
                }
                break;
            case ChipUpValue.SKILL_LEVEL:
                if (CheckChipType(chip, (int)ChipTable.ChipType.LIFE_UP))
                {
                    return int.Parse(chip.value1);
                }
                break;
            case ChipUpValue.SKILL_TIMER:
                if (CheckChipType(chip, (int)ChipTable.ChipType.LIFE_BACK))
                {
                    return int.Parse(chip.value1);
                }
                break;
            case ChipUpValue.DAMAGE_DOWN:
                if (CheckChipType(chip, (int)ChipTable.ChipType.DAMAGE_DOWN))
                {
                    return float.Parse(chip.value1);
                }
                break;
            case ChipUpValue.LIMIT_BREAK:
                if (CheckChipType(chip, (int)ChipTable.ChipType.PROTECT_LIMIT_BREAK))
                {
                    return int.Parse(chip.value1);
                }
                break;
            case ChipUpValue.MONEY:
                if (CheckChipType(chip, (int)ChipTable.ChipType.GET_MONEY))
                {
                    return float.Parse(chip.value1);
                }
                break;
            case ChipUpValue.EXP:
                if (CheckChipType(chip, (int)ChipTable.ChipType.GET_EXP))
                {
                    return float.Parse(chip.value1);
                }
                break;

        }
        return 0f;
    }

    /// <summary>
    /// 保護のログを残す
    /// </summary>
    /// <param name="user_chip_id"></param>
    public static void ProtectLog(string user_chip_id)
    {
        // Adds the protect log entry and saves it before setting is_protected in the stored list,
        // so the local flag changes only after Save returns.
        string _log_message = LogFormat.ChipProtect(user_chip_id);

        LogManager.AddLog(_log_message);
        LogManager.Save(true, true, true);

        SetProtectState(user_chip_id, true);
    }

    /// <summary>
    /// 保護を解除するログを残す
    /// </summary>
    /// <param name="user_chip_id"></param>
    public static void ProtectResetLog(string user_chip_id)
    {
        // Same order as ProtectLog, using LogFormat.ChipResetProtect and clearing the flag.
        string _log_message = LogFormat.ChipResetProtect(user_chip_id);

        LogManager.AddLog(_log_message);
        LogManager.Save(true, true, true);

        SetProtectState(user_chip_id, false);
    }

    /// <summary>
    /// レベル機能使っていない場合はこっちで指定の項目の書き換え
    /// </summary>
    /// <param name="user_chip_id"></param>
    /// <param name="protect"></param>
    public static void SetProtectState(string user_chip_id, bool protect)
    {
        // Stores the flag as the string "true" or "false" on the first matching record only; an
        // unknown id changes nothing.
        foreach (T_user_has_custom_tip _chip in data)
        {
            if (_chip.user_has_custom_tip_id == user_chip_id)
            {
                _chip.is_protected = protect == true ? "true" : "false";
                break;
            }
        }
    }

    /// <summary>
    /// 新規獲得フラグを書き換える用メゾット
    /// </summary>
    /// <param name="user_chip_id">ユーザー所有ID</param>
    /// <param name="flag">設定するフラグの値</param>
    public static void SetNewFlag(int user_chip_id, bool flag)
    {
        string _target_id = user_chip_id.ToString();
        // Edits the stored record directly, not a copy; an unknown id is ignored.
        T_user_has_custom_tip _target = data.Find((_data) => { return _data.user_has_custom_tip_id == _target_id; });
        if (_target != null)
        {
            _target.is_new = flag;
        }

    }

    public static void ParseJson(LitJson.JsonData json, bool create_new_flag, bool keep_new_flag = true)
    {
        // Replaces the whole list with the JSON array, and the two flags set each record's new
        // flag against the list being replaced. With both flags, an id is new if it was new before
        // or was not held before. With only create_new_flag, new means not held before; with only
        // keep_new_flag, earlier new flags are kept; with neither, all are false. Example: old ids
        // 1 and 2, with 2 new, and JSON ids 1, 2, 3 with both flags give false, true, true.
        List<T_user_has_custom_tip> _result = new List<T_user_has_custom_tip>();

        CheckNewFunc _check_new = null;
        List<int> _new_chip = null;
        List<int> _exist_chip = null;

        // In these branches _new_chip gathers every previously held id and _exist_chip the
        // previously new ones. Get throws if the list is still null, so Init or an earlier parse
        // must come first.
        if (create_new_flag && keep_new_flag)
        {
            _new_chip = new List<int>();
            _exist_chip = new List<int>();
            _check_new = CreateKeepOldNew;
            foreach (T_user_has_custom_tip _has_chip in Get())
            {
                int _id = int.Parse(_has_chip.user_has_custom_tip_id);
                _new_chip.Add(_id);
                if (_has_chip.is_new)
                {
                    _exist_chip.Add(_id);
                }
            }
        }
        else if (create_new_flag)
        {
            _new_chip = new List<int>();
            _check_new = CreateNew;
            foreach (T_user_has_custom_tip _has_chip in Get())
            {
                _new_chip.Add(int.Parse(_has_chip.user_has_custom_tip_id));
            }
        }
        else if (keep_new_flag)
        {
            _exist_chip = new List<int>();
            _check_new = KeepOldNew;
            foreach (T_user_has_custom_tip _has_chip in Get())
            {
                if (_has_chip.is_new)
                {
                    _exist_chip.Add(int.Parse(_has_chip.user_has_custom_tip_id));
                }
            }
        }
        if (_check_new != null)
        {
            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];

                // Missing fields stay "-1"; a missing user_has_custom_tip_id is passed to the
                // check as -1.
                string _user_chip_id = "-1";
                string _chip_id = "-1";
                string _create_at = "-1";
                string _is_protected = "-1";

                LitJson.JsonData _json_user_chip_id = _json.GetField("user_has_custom_tip_id");
                if (_json_user_chip_id != null)
                {
                    _user_chip_id = _json_user_chip_id.ToString();
                }

                LitJson.JsonData _json_chip_id = _json.GetField("custom_tip_id");
                if (_json_chip_id != null)
                {
                    _chip_id = _json_chip_id.ToString();
                }

                LitJson.JsonData _json_create_at = _json.GetField("create_at");
                if (_json_create_at != null)
                {
                    _create_at = _json_create_at.ToString();
                }

                LitJson.JsonData _json_protect = _json.GetField("is_protected");
                if (_json_protect != null)
                {
                    _is_protected = _json_protect.ToString();
                }

                _result.Add(new T_user_has_custom_tip(_user_chip_id, _chip_id, _create_at, _is_protected, _check_new.Invoke(int.Parse(_user_chip_id), _exist_chip, _new_chip)));
            }
        }
        else
        {
            // With both flags false no earlier data is read, so this path works even before Init.
            for (int i = 0; i < json.Count; i++)
            {
                LitJson.JsonData _json = json[i];

                string _user_chip_id = "-1";
                string _chip_id = "-1";
                string _create_at = "-1";
                string _is_protected = "-1";

                LitJson.JsonData _json_user_chip_id = _json.GetField("user_has_custom_tip_id");
                if (_json_user_chip_id != null)
                {
                    _user_chip_id = _json_user_chip_id.ToString();
                }

                LitJson.JsonData _json_chip_id = _json.GetField("custom_tip_id");
                if (_json_chip_id != null)
                {
                    _chip_id = _json_chip_id.ToString();
                }

                LitJson.JsonData _json_create_at = _json.GetField("create_at");
                if (_json_create_at != null)
                {
                    _create_at = _json_create_at.ToString();
                }

                LitJson.JsonData _json_protect = _json.GetField("is_protected");
                if (_json_protect != null)
                {
                    _is_protected = _json_protect.ToString();
                }

                _result.Add(new T_user_has_custom_tip(_user_chip_id, _chip_id, _create_at, _is_protected, false));
            }
        }
        // The new list is assigned only after the loop, so an exception while parsing leaves the
        // previous list in place.
        data = _result;
    }

    /// <summary>
    /// The first list holds previously new ids and the second all previously held ids; whichever
    /// list a mode does not use arrives as null.
    /// </summary>
    private delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);

    private static bool CreateKeepOldNew(int id, List<int> exist_check, List<int> not_exist_check)
    {
        // An id absent from both lists gives false || true, which is true: a newly acquired chip.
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
