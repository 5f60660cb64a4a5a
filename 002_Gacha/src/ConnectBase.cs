/*
 * Shared machinery for every server request. A subclass constructor builds a parameter dictionary
 * and calls Connect. Connect appends the common version and log parameters, records the callback
 * and the URL, and then either starts the Connect coroutine on the given MonoBehaviour or runs
 * DummyConnect at once when ConnectDefine.IS_CONNECT is false. The coroutine sends the request by
 * GET or POST through WWWLoadWithTimeout and sorts the outcome into a text, asset bundle, archive
 * or general-error ResponseData. It passes that response first to the virtual ProcResult and then
 * to the callback.
 */
using UnityEngine;
using System;
using System.Text;//Encoding用
using System.IO;//MemoryStream用
using System.Text.RegularExpressions;//Regex用
using System.Collections;
using System.Collections.Generic;
using LitJson;

public abstract class ConnectBase
{
	public delegate void Callback(ConnectBase connect, ResponseData response);

	public const float DEFAULT_TIME_OUT_SEC = (15.0f);

	protected float m_time_out_sec = DEFAULT_TIME_OUT_SEC;

	protected string m_url = string.Empty;
	protected Dictionary<string, string> m_request;
	protected bool m_is_table_param = false;//テーブル取得時かどうか
	protected bool m_is_archive = false;//圧縮ファイル取得時かどうか
	protected string m_response = string.Empty;
	protected string m_error = string.Empty;
	protected bool m_is_response_json = true;
	protected Callback m_CallbackProc;
	/// <summary>
	/// Set to true to choose GET, with the parameters in the query string, instead of the default
	/// POST form; set it before Connect, because the coroutine reads it.
	/// </summary>
	protected bool m_isGetConnect = false;
	/// <summary>
	/// Set to true in a subclass constructor, before calling Connect, to skip SetCommonParam.
	/// </summary>
	protected bool m_isNoUseCommonParam = false;

    /// <summary>
    /// Holds the error_code of the latest text response from any request and is cleared when a
    /// response has none; general errors leave it untouched.
    /// </summary>
    public static string s_error_code = string.Empty;

    public ConnectBase()
    {
    }

    public static string GetErrorCode()
    {
        return(s_error_code);
    }

    public static void ResetErrorCode()
    {
        s_error_code = string.Empty;
    }

    ~ConnectBase()
    {
    }

	/// <summary>
	/// Call this once, from the subclass constructor, after the request is filled. The dictionary
	/// is kept by reference and SetCommonParam adds to it, so it must not already hold those keys.
	/// In the offline branch the callback fires before the subclass constructor returns.
	/// </summary>
	protected virtual void Connect(MonoBehaviour scene, string controller, Dictionary<string, string> request, Callback proc)
	{
		if(m_isNoUseCommonParam == false)
		{
			SetCommonParam(request);
		}
		m_CallbackProc = proc;

		m_url = ConnectDefine.GetURL() + controller + "?";
		m_request = request;

		if (ConnectDefine.IS_CONNECT == true)
		{
			scene.StartCoroutine(Connect(scene));
		}
		else
		{
			DummyConnect();
		}
	}

	/// <summary>
	/// Waits until the WWW finishes or until timeout seconds of total time have passed since the
	/// first call, then yields one more frame; it does not report which of the two ended the wait.
	/// </summary>
	private IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout) {
		float requestTime = Time.time;
		while (false == www.isDone)
		{
			if ((Time.time - requestTime) < timeout) {
				yield return null;
			}
			else {//Time Out
				break;
			}
		}
		yield return null;
	}

	private IEnumerator WWWLoadWithTimeout(string _url, WWWForm form, System.Action<WWW> callback, float timeoutSec = 3f, int retry = 1, float timeoutAdd = 3f)
	{
		WWW www = null;
		if(form != null)
		{
			www = new WWW(_url,form);
		}
		else
		{
			www = new WWW(_url);
		}

		float prevProgress = 0;
		float silenceTime = 0;
		while (!www.isDone)
		{
			if (prevProgress != www.progress) // 前フレームから進行している？
			{
				prevProgress = www.progress;
				silenceTime = 0; // 変化があったのでリセット
			}else{
				silenceTime += Time.deltaTime; // 無進行時間をプラス
				// タイムアウト発行 or リトライ
				if (silenceTime > timeoutSec){

					Debug.LogWarning("Timeout : " + new System.Uri(_url).LocalPath);

					if(retry-- > 0){
						Debug.LogWarning(string.Format("Retry ({0}sec -> {1}sec)", timeoutSec, timeoutSec + timeoutAdd));

						//リトライする前に destroyしとく
						WWWDisposer.Instance.AddWWWToDispose(www);

						if(form != null)
						{
							www = new WWW(_url,form);
						}
						else
						{
							www = new WWW(_url);
						}
						prevProgress = silenceTime = 0;
						timeoutSec += timeoutAdd;
					}else{
						break;
					}
				}
			}
			
			yield return null;
		}

		callback (www);
	}

	protected virtual IEnumerator Connect(MonoBehaviour scene)
	{
		WWWForm form = null;
		string url;

		if(m_isGetConnect)
		{
			// GET送信
			string param = string.Empty;
			// Only values are escaped and keys go in as they are; {a:"x y", b:"1"} becomes
			// "a=x%20y&b=1", in the dictionary's enumeration order.
			foreach(KeyValuePair<string, string> kvp in m_request)
			{
				if(param != string.Empty)
				{
					param += "&";
				}
				param += kvp.Key + "=" + Uri.EscapeDataString(kvp.Value);
			}
			url = m_url + param;
		}
		else
		{
			// POST送信
			WWWForm wwwForm = new WWWForm();

	        foreach(KeyValuePair<string, string> kvp in m_request)
	        {
	            wwwForm.AddField(kvp.Key, kvp.Value);
	        }

	        url = m_url;
			form = wwwForm;
		}

		WWW www = null;
		/*↓↓↓（通信タイムアウトを減らす対応）↓↓↓*/
		yield return scene.StartCoroutine (
			WWWLoadWithTimeout(
				url,
				form,
				( response ) => {
					www = response;
				},
				timeoutSec:3f,
				retry:1,
				timeoutAdd:3f
			)
		);

		bool is_general_error = false;
		if (www == null)
		{
			is_general_error = true;
		}
		else
		{
			if (www.isDone == false)
			{
				// タイムアウト
				is_general_error = true;
			}
			else
			{
				// On a transport error or an empty body, m_error records the error but m_response
				// keeps its earlier value. A text ResponseData is therefore still built below, and
				// it takes m_error when it has no error of its own.
				if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
				{
					m_error = www.error;
				}
				else if (www.assetBundle != null)
				{
					m_response = null;
				}
				else if (m_is_archive == true && www.bytes != null)
				{
					m_response = null;
				}
				else
				{
					m_response = www.text;
				}

				// Exactly one of the three shapes is handled; a null m_response with neither a
				// bundle nor archive bytes falls through to the general error.
				if (m_response != null)
				{
					ResponseData response = new ResponseData(m_response, m_is_response_json, m_is_table_param);
					if (response.error == null && m_error != string.Empty)
					{
						response.error = m_error;
					}
					if (response.error_code != null && response.error_code != string.Empty)
					{
						s_error_code = response.error_code;
					}
					else
					{
						s_error_code = string.Empty;
					}

					ProcResult(response);
					if (m_CallbackProc != null) m_CallbackProc(this, response);
				}
				else if (www.assetBundle != null)
				{
					ResponseData response = new ResponseData(www.assetBundle, www.bytes, www.bytesDownloaded);
					ProcResult(response);
					if (m_CallbackProc != null) m_CallbackProc(this, response);
					// The bundle is unloaded as soon as the callback returns, so callers must take
					// what they need from it synchronously.
					response.assetBundle.Unload(false);
					response.assetBundle = null;
					response.bytes = null;
				}
				else if (m_is_archive == true && www.bytes != null)
				{
					ResponseData response = new ResponseData(null, www.bytes, www.bytesDownloaded);
					ProcResult(response);
					if (m_CallbackProc != null) m_CallbackProc(this, response);
					response.bytes = null;
				}
				else
				{
					is_general_error = true;
				}
			}
		}

		if (is_general_error == true)
		{
			// Null and timed-out requests end here with a localized common error and still pass
			// through ProcResult and the callback.
			ResponseData response = new ResponseData(null, true, false);
			response.error = StringTable.Instance.GetText("connect_error_common");
			ProcResult(response);
			if (m_CallbackProc != null) m_CallbackProc(this, response);
		}

		if (www != null)
		{
			WWWDisposer.Instance.AddWWWToDispose(www);
		}
	}

	/// <summary>
	/// ダミー接続。
	/// </summary>
	protected virtual void DummyConnect()
	{
		//サーバー応答をpropに入れる
		ResponseData response = new ResponseData(m_response, true, false);
		ProcResult(response);
		if (m_CallbackProc != null) m_CallbackProc(this, response);
	}

	private void ErrorConnect()
	{
		ResponseData response = new ResponseData(null, true, false);
		ProcResult(response);
		if (m_CallbackProc != null) m_CallbackProc(this, response);
	}

	/// <summary>
	/// Only responses with result true and data whose JSON type is not None are applied. Update
	/// flags default to false when missing. Campaign and invite switches are reset to false first,
	/// so a missing field disables them, while missing present and notice flags keep their old
	/// values. bool.Parse throws on any text other than true or false.
	/// </summary>
	protected virtual void ProcResult(ResponseData response)
	{
		if (response.result == true)
		{
			JsonData json = response.data.ToObject();
			if (json != null && json.GetJsonType() != JsonType.None)
			{
				if (response.server_time != null)
				{
					GameTimer.SetServerTime(long.Parse(response.server_time));
				}

				JsonData commonData = json.GetField("CommonData");
				if (commonData != null)
				{
					Debug.Log("CommonData:" + commonData.ToJson());

					JsonData updateTable = commonData.GetField("is_update_table");
					JsonData updateAsset = commonData.GetField("is_update_asset");
					JsonData updateText = commonData.GetField("is_update_text");
					bool is_update_table = false;
					bool is_update_asset = false;
					bool is_update_text = false;
					if (updateTable != null && updateTable.GetJsonType() != JsonType.None)
					{
						is_update_table = bool.Parse(updateTable.ToString());
					}
					if (updateAsset != null && updateAsset.GetJsonType() != JsonType.None)
					{
						is_update_asset = bool.Parse(updateAsset.ToString());
					}
					if (updateText != null && updateText.GetJsonType() != JsonType.None)
					{
						is_update_text = bool.Parse(updateText.ToString());
					}
					SessionDataManager.SetCommonData(is_update_table, is_update_asset, is_update_text);

					JsonData presentCount = commonData.GetField("is_not_receive_present_count");
					if (presentCount != null)
					{
						string countStr = GetJsonParam(presentCount);
						if (countStr != null)
						{
							int count = Convert.ToInt32(countStr);
							UserStatusManager.Get().present_num = count;
						}
					}

					JsonData newPresent = commonData.GetField("is_new_present");
					if (newPresent != null && newPresent.ToString() != string.Empty && newPresent.ToString() != null)
					{
						UserStatusManager.Get().present_new = bool.Parse(newPresent.ToString());
					}

					JsonData newNotice = commonData.GetField("is_new_notice");
					if (newNotice != null && newNotice.ToString() != string.Empty && newNotice.ToString() != null)
					{
						UserStatusManager.Get().notice_new = bool.Parse(newNotice.ToString());
					}

					JsonData campaignCode = commonData.GetField("enable_campaign_code");
					OptionDataManager.IsSerialCodeEnable = false;
					if (campaignCode != null && campaignCode.ToString() != string.Empty && campaignCode.ToString() != null)
					{
						OptionDataManager.IsSerialCodeEnable = bool.Parse(campaignCode.ToString());
					}

					JsonData inviteCode = commonData.GetField("enable_invite_code");
					OptionDataManager.IsInviteCodeEnable = false;
					if (inviteCode != null && inviteCode.ToString() != string.Empty && inviteCode.ToString() != null)
					{
						OptionDataManager.IsInviteCodeEnable = bool.Parse(inviteCode.ToString());
					}
				}

				JsonData logIdData = json.GetField("LogIdData");
				if (logIdData != null)
				{
					JsonData logId = logIdData.GetField("log_id");
					if (logId != null && logId.GetJsonType() != JsonType.None)
					{
						LogFormat.InitLogID(logId.ToString());
					}
					LogManager.Clear();
				}

				JsonData raidCommonData = json.GetField("RaidCommonData");
				if (raidCommonData != null)
				{
					RaidStatusManager.ParseJsonCommonData(raidCommonData);
				}
			}
		}
		else
		{
			if (response.error != null)
			{
				Debug.Log(GetType().FullName + "   error:" + response.error);
			}
		}
	}

	static string Replace(Match m)
	{
		// The four hex digits become one UTF-16 code unit; for example, "u0041" gives 'A'.
		int x = System.Convert.ToInt32(m.Groups["code"].Value, 16);
		char c = (char)x;
		return c.ToString();
	}

	public static string ReplaceUTF16(string text)
	{
		string escapedStr = text.Replace ("\\", string.Empty); //デフォルトのエンコードだとバックスラッシュが付加されてしまう時があるので取り除いておく。
		// Every "u" followed by four hex digits is converted, whether or not it came from an
		// escape, after all backslashes have been removed.
		return Regex.Replace(escapedStr, @"u(?<code>[0-9a-fA-F]{4})", new MatchEvaluator(Replace));
	}

	/// <summary>
	/// Uses Dictionary.Add, so a key already in param throws ArgumentException; request_id is left
	/// out when the manager returns "-1".
	/// </summary>
	public void SetCommonParam(Dictionary<string, string> param)
	{
		param.Add("log_data", LogManager.GetLogData());
		param.Add("table_version", SessionDataManager.GetTableVersion());
		param.Add("asset_version", SessionDataManager.GetResourceVersion());
		param.Add("text_version", SessionDataManager.GetTextVersion());
		param.Add("platform", ConnectDefine.PLATFORM);
		param.Add("revision", ConnectDefine.REVISION.ToString());

		string request_id = UserStatusManager.GetConnectRequestID();
		if(request_id != "-1")
		{
			param.Add("request_id", request_id);
		}
	}



	/// <summary>
	/// Joins each element's ToString with commas; for example, [3, 5, 8] gives "3,5,8", and an
	/// empty list gives String.Empty.
	/// </summary>
	protected string ReplaceListString<T>(List<T> list)
	{
		string idString = String.Empty;
		if(list.Count > 0)
		{
			for(int i = 0; i < list.Count; i++)
			{
				idString += list[i].ToString();
				if(i + 1 < list.Count)
				{
					idString += ",";
				}
			}
		}
		return(idString);
	}

	/// <summary>
	/// Returns null for a JSON value of type None and its text otherwise; obj itself must not be
	/// null.
	/// </summary>
	public static string GetJsonParam(JsonData obj)
	{
		if (obj.GetJsonType() != JsonType.None)
		{
			return(obj.ToString());
		}
		return(null);
	}
}
