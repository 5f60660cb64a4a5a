/*
 * Wraps one server reply. A JSON reply is split into a result flag, an error code, localized error
 * text, a data payload and the server time. A non-JSON reply is kept as raw text, and an
 * asset-bundle download keeps the bundle, its bytes and the downloaded byte count. Static helpers
 * turn error codes into StringTable text and sort them into fatal, maintenance and NG-word groups.
 */
using System;
using LitJson;

#region ResponseData
/*******************************************************************/
// レスポンスデータクラス:
public class ResponseData {
	public bool result;
	public string error;
	public string error_code;
	public string data;
	public string server_time;
	public UnityEngine.AssetBundle assetBundle;
	public byte[] bytes;
	public int bytesDownloaded;
	public string response;
	
	/// <summary>
	/// With is_json set, all fields come from Parse. If Parse finds no JSON object, result stays
	/// false and error stays null. Otherwise, success means only that the text is non-null, and
	/// that text is kept in response.
	/// </summary>
	public ResponseData(string response, bool is_json = true, bool is_table_param = false) {
		if (is_json) {
			this.Parse (response, is_table_param);
		} else {
			if (response == null) {
				this.result = false;
				this.error = string.Empty;
			} else {
				this.response = response;
				this.result = true;
				this.error = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Success depends only on bytesDownloaded being nonzero. On zero, the bundle and bytes are
	/// dropped and error is left null, not empty.
	/// </summary>
	public ResponseData(UnityEngine.AssetBundle assetBundle, byte[] bytes, int bytesDownloaded) {
		if (0 == bytesDownloaded) {
			this.result = false;
		} else {
			this.result = true;
			this.error = string.Empty;
			this.assetBundle = assetBundle;
			this.bytes = bytes;
			this.bytesDownloaded = bytesDownloaded;
		}
	}
	
	public void Parse (string response, bool is_table_param) {
		// If the text does not parse to an object, nothing below runs, so result, error_code and
		// error all keep their defaults.
		JsonData json = JsonDataExtensions.ToObject(response);
		if(null!=json)
		{
			JsonData red;
			red = json.GetField("result");
			JsonData red2;
			red2 = json.GetField("error");
			JsonData red3;
			red3 = json.GetField("data");
			JsonData red4;
			red4 = json.GetField("server_time");
			// The default path rebuilds data with ToJson, so callers get normalized JSON text
			// rather than the original characters. The server time is also written with ToJson, so
			// a string value keeps its JSON quotes.
			if (is_table_param == false) {
				if (red != null) {
					// bool.Parse accepts only true or false text, in any case, and throws on
					// anything else.
					this.result = bool.Parse(red.ToString());
				}
				if (red2 != null) {
					this.error_code = red2.ToString();
				}
				if (red3 != null) {
					this.data = red3.ToJson();
				}
				if (red4 != null) {
					this.server_time = red4.ToJson ();
				}
			} else {
				//JsonDataには、エスケープされていない文字列が含まれている可能性があるため、
				//エスケープされた文字列を直接参照する方向に切り替える
				//※デバッグ用接続ではエスケープされた文字列を、ネットワークからの要求ではエスケープされていない文字列を出力する
				if (red != null) {
					this.result = bool.Parse(red.ToString());
				}
				if (red2 != null) {
					this.error_code = red2.ToString();
				}
				if (red4 != null) {
					this.server_time = red4.ToJson ();
				}
				if (red3 != null) {
					// The slice runs from just after the 7-character "data": key to the end of the
					// last "]}" in the raw text, so the payload keeps its original escaping. If
					// either marker is placed unexpectedly, the range can be invalid; Substring
					// then throws, the reply is logged and data stays null.
					int start = response.IndexOf("\"data\":")+7;
					int len = response.LastIndexOf("]}") + 2 - start;
					try{
						string temp = response.Substring(start,len);
						this.data = temp;
					} catch {
						Debug.LogError ("response : "+response);
					}
				}
			}
			// Error text is filled even when result is true. A missing code yields the common
			// error text.
			this.error = GetErrorText(this.error_code);
		}
	}

	/// <summary>
	/// Compares the code by exact string against a fixed set of server codes, each mapped to a
	/// StringTable key. A null or unlisted code falls through to the shared common message, so a
	/// new server code needs both a branch here and a string table entry.
	/// </summary>
	public static string GetErrorText(string str_error_code)
	{
		if (str_error_code != null)
		{
			if (str_error_code == "7_APPLICATION_ID_IS_INVALID") { return StringTable.Instance.GetText("connect_error_code_7");}
			else if (str_error_code == "11_SESSION_EXPIRE") { return StringTable.Instance.GetText("connect_error_code_11");}
			else if (str_error_code == "71_INVITE_USER_ID_INVALID") { return StringTable.Instance.GetText("connect_error_code_71");}
			else if (str_error_code == "102_PASSWORD_IS_INVALID") { return StringTable.Instance.GetText("connect_error_code_102");}
			else if (str_error_code == "106_CAMPAIGN_CODE_INVALID") { return StringTable.Instance.GetText("connect_error_code_106");}
			else if (str_error_code == "108_ALREADY_INVITED") { return StringTable.Instance.GetText("connect_error_code_108");}
			else if (str_error_code == "109_CONTAINS_NG_WORD") { return StringTable.Instance.GetText("connect_error_code_109");}
			else if (str_error_code == "111_MAINTENANCE_EMERGENCY") { return StringTable.Instance.GetText("connect_error_code_111");}
			else if (str_error_code == "112_MAINTENANCE_PERIODIC") { return StringTable.Instance.GetText("connect_error_code_112");}
			else if (str_error_code == "113_MAINTENANCE_SOON") { return StringTable.Instance.GetText("connect_error_code_113");}
			else if (str_error_code == "114_CAMPAIGN_CODE_ALREADY_USED") { return StringTable.Instance.GetText("connect_error_code_114");}
			else if (str_error_code == "115_USER_ID_IS_MINE") { return StringTable.Instance.GetText("connect_error_code_115");}
			else if (str_error_code == "116_NO_SUCH_USER") { return StringTable.Instance.GetText("connect_error_code_116");}
			else if (str_error_code == "LOG_ERROR") { return StringTable.Instance.GetText("connect_error_code_logerror");}
			else if (str_error_code == "119_APP_REVISION_ERROR") { return StringTable.Instance.GetText("connect_error_code_119");}
			else if (str_error_code == "145_PURCHASE_STOP_BY_AGE_LIMIT_15") { return StringTable.Instance.GetText("connect_error_code_145");}
			else if (str_error_code == "146_PURCHASE_STOP_BY_AGE_LIMIT_19") { return StringTable.Instance.GetText("connect_error_code_146");}
			else if (str_error_code == "147_CONSUME_JEWEL_IS_DIFFERENT") { return StringTable.Instance.GetText("connect_error_code_147");}
			else if (str_error_code == "150_RAID_BOSS_CRUSH") { return StringTable.Instance.GetText("connect_error_code_150");}
			else if (str_error_code == "151_RAID_BOSS_ESCAPE") { return StringTable.Instance.GetText("connect_error_code_151");}
			else if (str_error_code == "152_RAID_ROOM_DATA_NOT_FOUND") { return StringTable.Instance.GetText("connect_error_code_152");}
			else if (str_error_code == "153_RAID_END") { return StringTable.Instance.GetText("connect_error_code_153");}
			else if (str_error_code == "162_SHORT_OF_JEWEL") { return StringTable.Instance.GetText("connect_error_code_162");}
			else if (str_error_code == "163_SHORT_OF_MONEY") { return StringTable.Instance.GetText("connect_error_code_163");}
			else if (str_error_code == "164_ARTICLE_ID_INVALID") { return StringTable.Instance.GetText("connect_error_code_164");}
			else if (str_error_code == "165_USER_HAS_OVER") { return StringTable.Instance.GetText("connect_error_code_165");}
		}
		
		return StringTable.Instance.GetText("connect_error_common");
	}

	/// <summary>
	/// Matches exactly two codes by exact string. A null code returns false.
	/// </summary>
	public static bool IsFatalError(string error_code)
	{
		if(error_code == "ERR_SEVER"
		|| error_code == "LOG_ERROR")
			return true;
		return false;
	}

	/// <summary>
	/// Covers emergency, periodic and upcoming maintenance. Each of these codes also has its own
	/// text in GetErrorText.
	/// </summary>
	public static bool IsMaintenanceError(string error_code)
	{
		if(error_code == "111_MAINTENANCE_EMERGENCY"
		|| error_code == "112_MAINTENANCE_PERIODIC"
		|| error_code == "113_MAINTENANCE_SOON")
		return true;

		return false;
	}

	/// <summary>
	/// Only the single NG-word code returns true; anything else, null included, is false.
	/// </summary>
	public static bool IsNGWordError(string error_code)
	{
		if(error_code == "109_CONTAINS_NG_WORD")
			return true;
		return false;
	}
}
#endregion
