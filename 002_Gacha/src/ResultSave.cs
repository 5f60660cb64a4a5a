/*
 * Keeps the player's mission result snapshot (status, owned pilots, items, dictionaries and the
 * mission end response) in a static field and stores it in PlayerPrefs, encoded by a
 * Security.AesCrypt, under "result_data" beside an integer "result_version". Save, Load and Delete
 * pass those keys and version 2 to the generic SaveProc, LoadProc and DeleteProc. Load and Delete
 * replace s_ResultSaveData through an out parameter rather than filling it in place.
 * IsEnableResultSaveData is how a caller tells a real loaded snapshot from the blank record that
 * LoadProc returns when nothing matching is stored.
 */
using System;
using UnityEngine;

public class ResultSave
{
	public class SaveDataBase
	{
		/// <summary>
		/// SaveProc sets this to the version passed in before serializing.
		/// </summary>
		public int m_saveVersion;
		public int m_saveType;
	}
	public class ResultSaveData : ResultSave.SaveDataBase
	{
		public BattleSetting.SaveData BattleSettingSaveData;
		public T_user_status user_status;
		public T_user_has_pilot[] user_has_pilot;
		public UserHasDogtagData[] user_has_dogtag_data;
		public T_user_has_robot_plan[] user_has_robot_plan;
		public T_user_has_item[] user_has_item;
		public T_user_has_pilot_dictionary[] user_has_pilot_dictionary;
		public T_user_has_robot_dictionary[] user_has_robot_dictionary;
		public int[] user_has_parts_dictionary_manager;
		public int[] user_has_chip_dictionary_manager;
		/// <summary>
		/// Held as a string and serialized with the rest of the record.
		/// </summary>
		public string mission_end_response;

		public ResultSaveData()
		{
		}
	}

	/// <summary>
	/// Values 1 and 2 use separate bits, and SECTION_ALL (65535, 0xFFFF) sets all low 16 bits,
	/// including both.
	/// </summary>
	public const int SECTION_NONE = 0;

	public const int SECTION_SUSPEND = 1;

	public const int SECTION_BATTLE = 2;

	public const int SECTION_ALL = 65535;

	/// <summary>
	/// Save, Load and IsEnableResultSaveData each use the literal 2 and must agree, so a record
	/// saved at another version loads as blank.
	/// </summary>
	public const int RESULT_DATA_VERSION = 2;

	public const string PREFS_KEY_BATTLE_VERSION = "result_version";

	public const string PREFS_KEY_BATTLE_DATA = "result_data";

	public static bool DEBUG_PRINT = false;

	public static ResultSave.ResultSaveData s_ResultSaveData = new ResultSave.ResultSaveData();

	/// <summary>
	/// Created once at type initialization; the same instance encodes in SaveProc and decodes in
	/// LoadProc.
	/// </summary>
	public static Security.AesCrypt s_Crypter = new Security.AesCrypt(ResultSave.SERIALIZE_PASS);

	public static string SERIALIZE_PASS
	{
		get
		{
			return "SERIALIZE_PASS_PLACEHOLDER";
		}
	}

	public static void Init()
	{
		ResultSave.s_ResultSaveData = new ResultSave.ResultSaveData();
	}

	public static bool Save()
	{
		bool result = true;
		if (result)
		{
			result = ResultSave.SaveProc<ResultSave.ResultSaveData>("result_version", 2, "result_data", ResultSave.s_ResultSaveData);
		}
		if (ResultSave.DEBUG_PRINT)
		{
			Debug.Log("ResultSave.Save(): " + result);
		}
		return result;
	}

	public static bool Load()
	{
		bool result = true;
		result = ResultSave.LoadProc<ResultSave.ResultSaveData>("result_version", 2, "result_data", out ResultSave.s_ResultSaveData);
		if (ResultSave.DEBUG_PRINT)
		{
			Debug.Log("BattleSave.Load(): " + result);
		}
		return result;
	}

	public static bool Delete()
	{
		bool result = true;
		if (result)
		{
			result = ResultSave.DeleteProc<ResultSave.ResultSaveData>("result_version", "result_data", out ResultSave.s_ResultSaveData);
		}
		return result;
	}

	/// <summary>
	/// Writes the version into data before serializing, so the stored text carries the same number
	/// as the "result_version" key. Data is written before the version key, then both are flushed.
	/// On any exception the method logs it and returns false, and keys already set stay set.
	/// </summary>
	public static bool SaveProc<T>(string version_key, int version, string data_key, T data) where T : ResultSave.SaveDataBase, new()
	{
		bool result = true;
		try
		{
			data.m_saveVersion = version;
			string text = UtilityFunc.SerializeObject<T>(data);
			string value = ResultSave.s_Crypter.Encode(text);
			PlayerPrefs.SetString(data_key, value);
			PlayerPrefs.SetInt(version_key, version);
			PlayerPrefs.Save();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Always yields a non-null object: a fresh T when a key is absent or the stored version
	/// differs, and the deserialized record otherwise. For example, stored version 1 against
	/// expected 2 returns true with m_saveVersion 0, so IsEnableResultSaveData is false. Exceptions
	/// return false and keep the fresh T.
	/// </summary>
	public static bool LoadProc<T>(string version_key, int version, string data_key, out T data) where T : ResultSave.SaveDataBase, new()
	{
		bool result = true;
		data = Activator.CreateInstance<T>();
		try
		{
			if (PlayerPrefs.HasKey(version_key) && PlayerPrefs.HasKey(data_key))
			{
				int @int = PlayerPrefs.GetInt(version_key);
				if (@int == version)
				{
					string value = PlayerPrefs.GetString(data_key);
					string encrypt = ResultSave.s_Crypter.Decode(value);
					data = UtilityFunc.DeserializeObject<T>(encrypt);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The out target is replaced with a fresh T before either key is removed, so memory is cleared
	/// whatever happens next. PlayerPrefs.Save is not called here.
	/// </summary>
	public static bool DeleteProc<T>(string version_key, string data_key, out T data) where T : ResultSave.SaveDataBase, new()
	{
		bool result = true;
		data = Activator.CreateInstance<T>();
		try
		{
			PlayerPrefs.DeleteKey(version_key);
			PlayerPrefs.DeleteKey(data_key);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			result = false;
		}
		return result;
	}

	public static ResultSave.ResultSaveData GetResultSaveData()
	{
		return ResultSave.s_ResultSaveData;
	}

	/// <summary>
	/// Serialized text of the current record, not encoded by s_Crypter.
	/// </summary>
	public static string GetResultSaveDataString()
	{
		return UtilityFunc.SerializeObject<ResultSave.ResultSaveData>(ResultSave.s_ResultSaveData);
	}

	/// <summary>
	/// Compares against 2, so a blank record (0) or one from another version reads as not enabled.
	/// </summary>
	public static bool IsEnableResultSaveData()
	{
		return ResultSave.s_ResultSaveData.m_saveVersion == 2;
	}

	public static double GetLastSaveTime()
	{
		return 0.0;
	}
}
