/*
 * Builds JSON object strings for log records. Each record starts with an action code, a log id, a
 * revision number and the current Unix time, followed by fields specific to the event. Every
 * builder calls LogID, which reads a counter kept in PlayerPrefs under "log_id", returns it, and
 * stores it plus one. Each record built therefore uses up one id, even if the caller never adds it
 * to the log.
 */
using UnityEngine;


public class LogFormat
{
	public LogFormat()
	{
		Debug.Log("public LogFormat()");
	}
	static LogFormat()
	{
		Debug.Log("static LogFormat()");
	}

	private static string GetDateTime()
	{
		string datetiem = UtilityFunc.GetNowTimeUnix().ToString();
		return datetiem;
	}

	private static string BuidRevison()
	{
		// The string is returned with its value quote left open, and every caller appends "\"," to
		// close it. LogID works the same way: a counter of 5 gives "log_id":"5, which the caller
		// completes to "log_id":"5",.
		string str = "\"revision\":\"" + 18751.ToString();
		return str;
	}

	public static void InitLogID(string id)
	{
		Debug.Log("InitLogID:" + id);
		// The next record built gets this id, and the counter moves on from there.
		PlayerPrefs.SetString("log_id", id);
	}

	private static long IncLogID()
	{
		Debug.Log("log_id:" + PlayerPrefs.GetString("log_id", "1"));
		// An unset key defaults to "1", so the first record gets id 1 and "2" is stored. Text that
		// is not numeric makes Convert.ToInt64 throw.
		long id = System.Convert.ToInt64(PlayerPrefs.GetString("log_id", "1"));
		PlayerPrefs.SetString("log_id", (id + 1).ToString());
		return id;
	}
	private static string LogID()
	{
		return "\"log_id\":\"" + (IncLogID()).ToString();
	}

	public static string Party()
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\": \"18\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\": \"" + GetDateTime() + "\",";
		// The stored index is zero-based and the log writes it one-based: "0" becomes "1".
		// Int32.Parse throws on text that is not numeric.
		str += "\"active_team_index\": \"" + (System.Int32.Parse(PartyUnitManager.active_team_index) + 1).ToString() + "\",";
		str += PartyUnitManager.StringifyJsonArray();
		str += "}";

		return str;
	}

	public static string RobotProtect(string user_robot_id)
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"9\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"user_has_robot_id\":\"" + user_robot_id + "\"";
		str += "}";

		return str;
	}

	public static string RobotResetProtect(string user_robot_id)
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"19\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"user_has_robot_id\":\"" + user_robot_id + "\"";
		str += "}";

		return str;
	}

	public static string ChipProtect(string user_chip_id)
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"20\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"user_has_custom_tip_id\":\"" + user_chip_id + "\"";
		str += "}";

		return str;
	}

	public static string ChipResetProtect(string user_chip_id)
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"21\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"user_has_custom_tip_id\":\"" + user_chip_id + "\"";
		str += "}";

		return str;
	}

	public static string Option()
	{
		LogManager.OptionData data = LogManager.GetOptionData();

		string str = string.Empty;

		str += "{";
		str += "\"action\":\"22\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"bgm\":\"" + data.Bgm.ToString() + "\",";
		str += "\"se\":\"" + data.Se.ToString() + "\",";
		str += "\"voice\":\"" + data.Voice.ToString() + "\",";
		str += "\"push_notice\":\"" + data.EnergyPush.ToString() + "\",";
		// The JSON names differ from the property names: direct is Spec, mini_map is
		// BattleMapDisp, attr is BattleIconDisp, push_notice is EnergyPush, and purchase_stop is
		// Stopper. bool.ToString writes "True" or "False".
		str += "\"direct\":\"" + data.Spec.ToString() + "\",";
		str += "\"mini_map\":\"" + data.BattleMapDisp.ToString() + "\",";
		str += "\"attr\":\"" + data.BattleIconDisp.ToString() + "\",";
		str += "\"purchase_stop\":\"" + data.Stopper.ToString() + "\"";
		str += "}";

		return str;
	}

	public static string ResultsPointId(string results_point_id, string param = "")
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"36\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\",";
		str += "\"results_point_id\":\"" + results_point_id + "\",";
		// When param is left at its default, the record carries "param1":"".
		str += "\"param1\":\"" + param + "\"";
		str += "}";

		return str;
	}

	public static string RaidNewHelpDialog()
	{
		string str = string.Empty;

		str += "{";
		str += "\"action\":\"45\",";
		str += LogID() + "\",";
		str += BuidRevison() + "\",";
		str += "\"datetime\":\"" + GetDateTime() + "\"";
		str += "}";

		return str;
	}
}
