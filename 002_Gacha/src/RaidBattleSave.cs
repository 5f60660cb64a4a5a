/*
 * Keeps one raid battle record in a static field and stores it in PlayerPrefs as a serialized
 * string encoded by a shared Security.AesCrypt, with a separate integer key holding the format
 * version. Save, Load and Delete pass the fixed keys and version 1 to the generic SaveProc,
 * LoadProc and DeleteProc, which do the work. Load and Delete replace the static record through an
 * out parameter, so a reference taken earlier from GetRaidBattleSaveData keeps pointing at the old
 * object.
 */
using System;
using UnityEngine;

public class RaidBattleSave
{
	/// <summary>
	/// SaveProc writes m_saveVersion on every save, and IsEnableRaidBattleSaveData reads it.
	/// </summary>
	public class SaveDataBase
	{
		public int m_saveVersion;
		public int m_saveType;
	}
	public class RaidBattleSaveData : RaidBattleSave.SaveDataBase
	{
		public BattleSetting.SaveData BattleSettingSaveData;
		public RaidStatusManager.BattleData RaidBattleData;
		public int Damage;
		public int[] GetItemGroupIdList;
		public int[] BeatEnemyIdList;

		public RaidBattleSaveData()
		{
		}
	}

	/// <summary>
	/// Save, Load and IsEnableRaidBattleSaveData each use the literal 1, and all three must match
	/// for a saved record to load and count as enabled.
	/// </summary>
	public const int RESULT_DATA_VERSION = 1;

	public const string PREFS_KEY_BATTLE_VERSION = "raid_battle_save_version";

	public const string PREFS_KEY_BATTLE_DATA = "raid_battle_save_data";

	public static bool DEBUG_PRINT = false;

	public static RaidBattleSave.RaidBattleSaveData s_RaidBattleSaveData = new RaidBattleSave.RaidBattleSaveData();

	/// <summary>
	/// Built once from SERIALIZE_PASS when the type initializes; Encode in SaveProc and Decode in
	/// LoadProc use this same instance, so the key must stay the same for stored data to decode
	/// back to the same text.
	/// </summary>
	public static Security.AesCrypt s_Crypter = new Security.AesCrypt(RaidBattleSave.SERIALIZE_PASS);

	public static string SERIALIZE_PASS
	{
		get
		{
			return "SERIALIZE_PASS_PLACEHOLDER";
		}
	}

	public static void Init()
	{
		RaidBattleSave.s_RaidBattleSaveData = new RaidBattleSave.RaidBattleSaveData();
	}

	public static bool Save()
	{
		bool result = true;
		if (result)
		{
			result = RaidBattleSave.SaveProc<RaidBattleSave.RaidBattleSaveData>("raid_battle_save_version", 1, "raid_battle_save_data", RaidBattleSave.s_RaidBattleSaveData);
		}
		if (RaidBattleSave.DEBUG_PRINT)
		{
			Debug.Log("RaidBattleSave.Save(): " + result);
		}
		return result;
	}

	public static bool Load()
	{
		bool result = true;
		result = RaidBattleSave.LoadProc<RaidBattleSave.RaidBattleSaveData>("raid_battle_save_version", 1, "raid_battle_save_data", out RaidBattleSave.s_RaidBattleSaveData);
		if (RaidBattleSave.DEBUG_PRINT)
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
			result = RaidBattleSave.DeleteProc<RaidBattleSave.RaidBattleSaveData>("raid_battle_save_version", "raid_battle_save_data", out RaidBattleSave.s_RaidBattleSaveData);
		}
		return result;
	}

	/// <summary>
	/// Stamps the version on the caller's own object, serializes and encodes it, writes the data
	/// key and then the version key, and then flushes with PlayerPrefs.Save. Any exception is
	/// logged and returns false, but keys written before the throw stay written.
	/// </summary>
	public static bool SaveProc<T>(string version_key, int version, string data_key, T data) where T : RaidBattleSave.SaveDataBase, new()
	{
		bool result = true;
		try
		{
			data.m_saveVersion = version;
			string text = UtilityFunc.SerializeObject<T>(data);
			string value = RaidBattleSave.s_Crypter.Encode(text);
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
	/// data starts as a fresh T, so the out value is never null. Missing keys or a version mismatch
	/// still return true with that fresh object (m_saveVersion 0). A true result therefore does not
	/// mean data was read, so check IsEnableRaidBattleSaveData. A throw while decoding or
	/// deserializing returns false and leaves the fresh object.
	/// </summary>
	public static bool LoadProc<T>(string version_key, int version, string data_key, out T data) where T : RaidBattleSave.SaveDataBase, new()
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
					string encrypt = RaidBattleSave.s_Crypter.Decode(value);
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
	/// Resets the out target to a fresh T before removing the keys, so the in-memory record is
	/// cleared even if a deletion throws. This method does not call PlayerPrefs.Save itself.
	/// </summary>
	public static bool DeleteProc<T>(string version_key, string data_key, out T data) where T : RaidBattleSave.SaveDataBase, new()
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

	public static RaidBattleSave.RaidBattleSaveData GetRaidBattleSaveData()
	{
		return RaidBattleSave.s_RaidBattleSaveData;
	}

	/// <summary>
	/// Serializes the current in-memory record without passing it through s_Crypter.
	/// </summary>
	public static string GetRaidBattleSaveDataString()
	{
		return UtilityFunc.SerializeObject<RaidBattleSave.RaidBattleSaveData>(RaidBattleSave.s_RaidBattleSaveData);
	}

	/// <summary>
	/// True only after Save has stamped 1 on the current record or Load has read back a version-1
	/// record. A fresh instance has 0 and returns false.
	/// </summary>
	public static bool IsEnableRaidBattleSaveData()
	{
		return RaidBattleSave.s_RaidBattleSaveData.m_saveVersion == 1;
	}

	public static double GetLastSaveTime()
	{
		return 0.0;
	}
}
