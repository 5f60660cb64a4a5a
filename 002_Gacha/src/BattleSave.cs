/*
 * Persists the battle state so a battle can be resumed. s_BattleSaveData gathers the save blocks
 * of StageCreater, BattleManager, BattleTime and BattleSetting. SaveProc serializes that object,
 * encrypts it with s_Crypter and writes it to PlayerPrefs beside a version number. LoadProc
 * reverses this only when the stored version equals BATTLE_DATA_VERSION, and DeleteProc removes
 * both keys and resets the in-memory object. Each Proc catches exceptions, logs them and reports
 * failure as false.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// &tL
/// </summary>
public class BattleSave: BattleSaveDefine
{
	/// <summary>
	/// These are bit flags for the section argument; SECTION_ALL sets all low 16 bits and so
	/// includes both flags. Load reads only when the SECTION_SUSPEND bit is set, and Delete ignores
	/// the argument.
	/// </summary>
	public const int	SECTION_NONE	= 0;
	public const int	SECTION_SUSPEND	= 1 <<0;
	public const int	SECTION_BATTLE	= 1 <<1;
	public const int	SECTION_ALL		= 0xffff;

    /// <summary>
    /// This version is written with each save and checked on load; raising it makes older stored
    /// data be skipped rather than deserialized.
    /// </summary>
    public const int BATTLE_DATA_VERSION = 2;

    public const string PREFS_KEY_BATTLE_VERSION = "battle_version";
    public const string PREFS_KEY_BATTLE_DATA = "battle_data";

    public class SaveDataBase
    {
        public int m_saveVersion = 0;

        public int m_saveType = 0;
    }

    public class BattleSaveData : SaveDataBase
    {
        public StageCreater.SaveData StageCreaterSaveData;
        public BattleManager.SaveData BattleManagerSaveData;
        public BattleTime.SaveData BattleTimeSaveData;
        public BattleSetting.SaveData BattleSettingSaveData;
    }
    public static bool DEBUG_PRINT = false;//!< ھqR

	public static BattleSaveData s_BattleSaveData = new BattleSaveData();						//!< obNXL[
	/// <summary>
	/// Built once in the static initializer from SERIALIZE_PASS. The same instance encodes in
	/// SaveProc and decodes in LoadProc.
	/// </summary>
	public static Security.AesCrypt s_Crypter = new Security.AesCrypt(SERIALIZE_PASS);	//!< CBeBC^[

    public static string SERIALIZE_PASS
    {
        get
        {
            return "SERIALIZE_PASS_PLACEHOLDER";
        }
    }

	public static void Init()
	{
		s_BattleSaveData = new BattleSaveData();
	}

	/// <summary>
	/// sf[^Zu.
	/// </summary>
	/// <returns>
	/// true:Zu
	/// false:ߒZug
	/// </returns>
	public static bool Save(BattleSetting.RESUME_TYPE type)
	{
		bool result = true;

		// PVP battles are never saved; false comes back without touching PlayerPrefs.
		if(BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP){
			return false;		
		}

		// The resume type is swapped in only so that UpdateSaveData snapshots it, then restored at
		// the end, leaving the live setting unchanged. Only the BattleSetting block is refreshed
		// here; the other three blocks are written as they stand on s_BattleSaveData.
		var inTempType = BattleSetting.instance.m_resumeType;
		BattleSetting.instance.m_resumeType = type;
		BattleSetting.instance.UpdateSaveData();
		s_BattleSaveData.BattleSettingSaveData = BattleSetting.instance.saveData;

		//! ijoutputqR
		if (result == true) {
			result = SaveProc<BattleSaveData>(PREFS_KEY_BATTLE_VERSION, BATTLE_DATA_VERSION, PREFS_KEY_BATTLE_DATA, s_BattleSaveData);
		}

		if (DEBUG_PRINT)
		{
			Debug.Log("BattleSave.Save(): " + result);
		}

		BattleSetting.instance.m_resumeType = inTempType;
		return result;
	}

	/// <summary>
	/// [hւ̃s
	/// </summary>
	public static bool Load(int section = SECTION_ALL)
	{
		bool result = true;

		//! f[^[h
		if (result == true && (section & SECTION_SUSPEND) != 0) {
			// LoadProc replaces s_BattleSaveData even when nothing is stored, leaving a fresh
			// default object.
			result = LoadProc<BattleSaveData>(PREFS_KEY_BATTLE_VERSION, BATTLE_DATA_VERSION, PREFS_KEY_BATTLE_DATA, out s_BattleSaveData);
		}

		if (DEBUG_PRINT)
		{
			Debug.Log("BattleSave.Load(): " + result);
		}

		return result;
	}

	/// <summary>
	/// f[^|
	/// </summary>
	public static bool Delete(int section = SECTION_ALL)
	{
		bool result = true;

		//! f[^폜
		if (result == true) {
			// s_BattleSaveData is reset to a new default object, so IsEnableBattleSaveData returns
			// false afterwards.
			result = DeleteProc<BattleSaveData>(PREFS_KEY_BATTLE_VERSION, PREFS_KEY_BATTLE_DATA, out s_BattleSaveData);
		}
		return result;
	}
		
	/// <summary>
	/// BattleSaveDatẵffXXgIuW FgpA[h.
	/// </summary>
	/// <returns>
	/// true: .
	/// false: s.
	/// </returns>
	public static bool SaveProc<T>(string version_key, int version, string data_key, T data) where T : SaveDataBase, new()
	{
		bool result = true;

		try
		{
			// The version is set on the caller's object before serializing, so it stays set even
			// if a later step throws.
			data.m_saveVersion = version;
	
			//! Vو
			string serializedString = UtilityFunc.SerializeObject<T>(data);

			//! ÍiŔÝj
			string encryptedString = s_Crypter.Encode(serializedString);

			//! Zu
			PlayerPrefs.SetString(data_key, encryptedString);
			PlayerPrefs.SetInt(version_key, version);

			// PlayerPrefs.Save writes both keys to storage now rather than at application quit.
			PlayerPrefs.Save();
			
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);

			result = false;
		}

		return result;
	}

	/// <summary>
	/// BattleSaveDatẵffXXgIuW FgAh.
	/// </summary>
	/// <returns>
	/// true: ǂݍ߂.
	/// false: s. ܂͑Ώۂ̃f[^Ȃ.
	/// </returns>
	public static bool LoadProc<T>(string version_key, int version, string data_key, out T data) where T : SaveDataBase, new()
	{
		bool result = true;

		// data starts as a new object, so the out value is usable when the keys are missing, the
		// version differs or decoding throws.
		data = new T();

		try
		{
			//! o[W`FbN
			if (PlayerPrefs.HasKey(version_key) && PlayerPrefs.HasKey(data_key) && (PlayerPrefs.GetInt(version_key) == version))
			{	
				// A missing key or a different version skips this block and still returns true.
				// Callers can tell that nothing was loaded through IsEnableBattleSaveData, since
				// the default object has version 0.
				string encryptedString = PlayerPrefs.GetString(data_key);
				
				string serializedString = s_Crypter.Decode(encryptedString);
				
				data = UtilityFunc.DeserializeObject<T>(serializedString);
            }
        }
		catch(System.Exception e)
		{
			Debug.LogException(e);

			result = false;
		}

		return result;
	}

	public static bool DeleteProc<T>(string version_key, string data_key, out T data) where T : SaveDataBase, new()
	{
		bool result = true;
		
		data = new T();

		try
		{
			{
				PlayerPrefs.DeleteKey(version_key);
				PlayerPrefs.DeleteKey(data_key);
			}
		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
			
			result = false;
		}
		
		return result;
	}

	//---------------------------------------------------------------------------------------
	public static BattleSaveData GetBattleSaveData()
	{
		return s_BattleSaveData;
	}
	public static string GetBattleSaveDataString()
	{
        // Returns the serialized text of the in-memory data, without the encryption step that
        // SaveProc applies.
        return UtilityFunc.SerializeObject<BattleSaveData>(s_BattleSaveData);
	}

    //! obwf[^SЂǂ
    public static bool IsEnableBattleSaveData()
    {
        //! o[VFbN
        return (s_BattleSaveData.m_saveVersion == BATTLE_DATA_VERSION);
    }

    public static double GetLastSaveTime()
    {
        return 0d;
    }
}
