/*
 * Keeps a pending log buffer and the player's option settings in static state and persists them
 * through three files using the base class's _Write and _Read. AddLog appends JSON records
 * separated by commas, and GetLogData wraps them in brackets for sending. Save writes the buffer,
 * an empty status object and the option data. Load restores the buffer and options once per Save,
 * unless forced, and any failed write latches IsLogSaveError.
 */
using UnityEngine;
using System.Text;

using LitJson;


public class LogManager : BaseSaveFileManager
{
	private static readonly string LOG_NAME = "log.txt";
	private static readonly string STATUS_NAME = "status.txt";
	private static readonly string SAVE_NAME = "save.txt";

	/// <summary>
	/// Records are stored comma-joined without the outer brackets; GetLogData adds those.
	/// </summary>
	private static string m_LogData = string.Empty;

	public static bool DEBUG_PRINT = false;

	/// <summary>
	/// This is set to true on any failed write in _Save and is never reset in this class.
	/// </summary>
	private static bool m_LogSaveError = false;
	private static OptionData	m_OptionData = new OptionData();
	/// <summary>
	/// Load sets this to true and _Save clears it, so the next Load after a save reads the files
	/// again.
	/// </summary>
	private static bool s_Load = false;

	public class OptionData
	{
		/// <summary>
		/// All options default to on except Stopper and Parental.
		/// </summary>
		public OptionData()
		{
			Bgm             = true;
			Se              = true;
			Voice           = true;
			Spec            = true;
			Stopper         = false;
			Parental        = false;
			EnergyPush      = true;
			BattleIconDisp  = true;
			BattleMapDisp   = true;
		}

		public bool Bgm{get;set;}
		public bool Se{get;set;}
		public bool Voice{get;set;}
		public bool Spec{get;set;}
		public bool Stopper{get;set;}
		public bool Parental{get;set;}
		public bool EnergyPush{get;set;}
		public bool BattleIconDisp{get;set;}
		public bool BattleMapDisp{get;set;}
	}

	public LogManager()
	{
		if(DEBUG_PRINT)
		{
			Debug.Log("public LogManager()");
		}
	}

	static LogManager()
	{
		if(DEBUG_PRINT)
		{
			Debug.Log("static LogManager()");
		}
	}

	public static bool IsLogSaveError()
	{
		return m_LogSaveError;
	}

	public static OptionData GetOptionData()
	{
		return m_OptionData;
	}

	public static void UpdateSoundOption()
	{
		OptionData data = GetOptionData();

		// Each mute takes the negated flag, so Bgm set to true leaves BGM unmuted.
		SoundPlayer.MuteBGM(!data.Bgm);
		SoundPlayer.MuteSE(!data.Se);
		SoundPlayer.MuteVoice(!data.Voice);
	}

	public static bool Save(bool log_save = true, bool status_save = true, bool userdata_save = true)
	{
		bool result = true;

		result = _Save(log_save, status_save, userdata_save);

		return result;
	}

	public static bool TutorialSave(bool log_save = true, bool status_save = true, bool userdata_save = true)
	{
		bool result = true;

		// チュートリアルスキップ対策
		PlayerPrefs.SetInt("tutorial_get_money", 0);

		result = _Save(log_save, status_save, userdata_save);

		return result;
	}

	private static bool _Save(bool log_save, bool status_save, bool userdata_save)
	{
		bool log_result = true;
		bool status_result = true;
		bool userdata_result = true;

		// Each file is written separately; one failure does not stop the other writes, and all
		// three results are combined at the end.
		if(log_save) log_result = _Write(LOG_NAME, m_LogData);

		if(status_save)
		{
			// ログ用のステータスを保持していないので、空で送る

			string str = string.Empty;

			str += "{";
			str += "}";

			status_result = _Write(STATUS_NAME, str);

			if(DEBUG_PRINT)
			{
				Debug.Log("LogManager.Save(status):" + str);
			}
		}

		if(userdata_save)
		{
			string str = string.Empty;

			str = "{";
			// Only seven options are saved here; Stopper and Parental are left out, and Load
			// restores the same seven.
			str += "\"OptionData\":{";
			str += "\"bgm\":\"" + m_OptionData.Bgm.ToString() + "\",";
			str += "\"se\":\"" + m_OptionData.Se.ToString() + "\",";
			str += "\"voice\":\"" + m_OptionData.Voice.ToString() + "\",";
			str += "\"direct\":\"" + m_OptionData.Spec.ToString() + "\",";
			str += "\"mini_map\":\"" + m_OptionData.BattleMapDisp.ToString() + "\",";
			str += "\"attr\":\"" + m_OptionData.BattleIconDisp.ToString() + "\",";
			str += "\"push_notice\":\"" + m_OptionData.EnergyPush.ToString() + "\"";
			str += "}";
			str += "}";

			userdata_result = _Write(SAVE_NAME, str);

			if(DEBUG_PRINT)
			{
				Debug.Log("LogManager.Save(save):" + str);
			}
		}

		s_Load = false;

		// Example: if the log write fails but the other two succeed, the method returns false and
		// the error flag stays set.
		if((!userdata_result) || (!log_result) || (!status_result))
		{
			m_LogSaveError = true;
			return false;
		}

		return true;
	}

	public static void Load(bool is_forcing = false)
	{
		if(!s_Load || is_forcing)
		{
			s_Load = true;


			string log = _Read(LOG_NAME);

			// 改行があるだけでまともなログがない時は無視

			if(log == "\n") log = string.Empty;

			// A file with content replaces the in-memory buffer, which drops any records added
			// since the last save. An empty or null read leaves the buffer as it is.
			if(log != null && log != string.Empty)
			{
				m_LogData = log;
			}

			// 使わないステータス情報は、保存しておいて使わない

			string statusdatastring = _Read(STATUS_NAME);
			if(DEBUG_PRINT)
			{
				Debug.Log("LogManager.Load(status):" + statusdatastring);
			}
			if(statusdatastring != string.Empty)
			{
				JsonData statusdatajson = JsonDataExtensions.ToObject(statusdatastring);

				if(statusdatajson != null)
				{
					JsonData data = statusdatajson.GetField("UserStatusData");

					if(data != null)
					{
					}
				}
			}

			string userdatastring = _Read(SAVE_NAME);
			if(DEBUG_PRINT)
			{
				Debug.Log("LogManager.Load(save):" + userdatastring);
			}
			if(userdatastring != string.Empty)
			{
				JsonData json = JsonDataExtensions.ToObject(userdatastring);

				if(json != null)
				{
					JsonData optiondatajson = json.GetField("OptionData");

					if(optiondatajson != null && optiondatajson.GetJsonType() != JsonType.None)
					{
						// When a field is missing, the defaults are false except push_notice,
						// which is true; these differ from the OptionData constructor. bool.Parse
						// reads back the "True" or "False" that Save wrote.
						bool bgm = false;
						bool se = false;
						bool voice = false;
						bool direct = false;
						bool mini_map = false;
						bool attr = false;
						bool push_notice = true;

						JsonData val;

						val = optiondatajson.GetField("bgm");		if(val != null) bgm = bool.Parse(val.ToString());
						val = optiondatajson.GetField("se");		if(val != null) se = bool.Parse(val.ToString());
						val = optiondatajson.GetField("voice");		if(val != null) voice = bool.Parse(val.ToString());
						val = optiondatajson.GetField("direct");	if(val != null) direct = bool.Parse(val.ToString());
						val = optiondatajson.GetField("mini_map");	if(val != null) mini_map = bool.Parse(val.ToString());
						val = optiondatajson.GetField("attr");		if(val != null) attr = bool.Parse(val.ToString());
						val = optiondatajson.GetField("push_notice");	if(val != null) push_notice = bool.Parse(val.ToString());


						m_OptionData.Bgm = bgm;
						m_OptionData.Se = se;
						m_OptionData.Voice = voice;
						m_OptionData.Spec = direct;
						m_OptionData.BattleMapDisp = mini_map;
						m_OptionData.BattleIconDisp = attr;
						m_OptionData.EnergyPush = push_notice;
					}
				}
			}
		}
	}

	public static bool IsLogSizeMax()
	{
		// The limit is 65536 bytes of UTF-16, or 32768 characters when each takes two bytes.
		// GetByteCount does not count a byte-order mark.
		if(GetLogByte() >= 1024 * 64)
		{
			return true;
		}

		return false;
	}

	public static int GetLogByte()
	{
		if((m_LogData != null) && (m_LogData != string.Empty))
		{
			return Encoding.GetEncoding("utf-16").GetByteCount(m_LogData);
		}

		return 0;
	}

	/// <summary>
	/// Only the log file and buffer are cleared; the option settings and the status and save files
	/// are kept.
	/// </summary>
	public static void Clear()
	{
		// 端末からのログ削除 
		_Write(LOG_NAME, string.Empty);

		// メモリ上のログ削除 
		m_LogData = string.Empty;
	}

	public static void AllClear()
	{
		// 端末からの削除
		_Write(LOG_NAME, string.Empty);
		_Write(STATUS_NAME, string.Empty);
		_Write(SAVE_NAME, string.Empty);

		// メモリ上のログ削除 
		m_LogData = string.Empty;
	}

	public static void AddLogAndSaveAndSend(string log, MonoBehaviour mb)
	{
		AddLog(log);
		// Only the log file is written before sending, so the new record is on disk before the
		// send starts.
		Save(true, false, false);
		SendLog(mb);
	}

	public static void AddLog(string log)
	{
		// A buffer holding only a newline counts as empty, so the first record gets no leading
		// comma.
		if(m_LogData == "\n") m_LogData = string.Empty;

		if(m_LogData != string.Empty)
		{
			// 複数のログが追加される場合はカンマを挿入

			m_LogData += ",";
		}

		m_LogData += log;

		if(DEBUG_PRINT)
		{
			Debug.Log("AddLog:" + log);
		}
	}

	public static string GetLogData()
	{
		// Example: records {a} and {b} give [{a},{b}], and an empty buffer gives [].
		string json = "[" + m_LogData + "]";
		return json;
	}

	public static void LogOverCheck(MonoBehaviour scene)
	{
		// This check counts characters against 10000, not bytes against the IsLogSizeMax limit.
		if(m_LogData.Length > 10000)
		{
			new ConnectSendLog(scene);
		}
	}

	public static void SendLog(MonoBehaviour scene)
	{
		// The send is started by constructing ConnectSendLog with the scene; the buffer is not
		// cleared here.
		new ConnectSendLog(scene);
	}
}
