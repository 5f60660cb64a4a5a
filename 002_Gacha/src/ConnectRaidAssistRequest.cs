/*
 * Sends a raid assist request on "raid/assist/request" with only the uuid and session pair. On
 * success it applies the user status block if the reply carries one. ProcResult runs the base
 * handling first and reads fields only when the data is a non-null JSON value. Failures are only
 * logged.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// 協力要請接続
/// </summary>
public class ConnectRaidAssistRequest : ConnectBase
{
	//===========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ConnectRaidAssistRequest(MonoBehaviour scene, ConnectBase.Callback proc)
	{
		// No raid-specific field is sent; the request carries just the uuid and the session id and
		// key.
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		
		Connect(scene, "raid/assist/request", request, proc);
	}
	
	//===========================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~ConnectRaidAssistRequest()
	{
		Debug.Log("~ConnectRaidAssistRequest()");
	}
	
	//===========================================================================
	/// <summary>
	/// ダミー送信が必要であれば個々で設定
	/// </summary>
	protected override void DummyConnect()
	{
		// The canned reply is set before the base dummy step runs.
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}
	
	//===========================================================================
	/// <summary>
	/// 成否及び通信結果取得
	/// </summary>
	protected override void ProcResult(ResponseData response)
	{
		// 共通処理
		base.ProcResult(response);
		// 成否
		if (response.result == true)
		{
			//通信成功の場合の処理
			LitJson.JsonData json = response.data.ToObject();
			if (json != null && json.GetJsonType() != LitJson.JsonType.None)
			{
				LitJson.JsonData json_user_data = json.GetField("UserStatusData");
				if (json_user_data != null)
				{
					UserStatusManager.ParseJson(json_user_data, true);
				}
			}
		}
		else
		{
			//通信失敗の場合の処理
			if (response.error != null)
			{
				Debug.Log("error:" + response.error);
			}
		}
	}
}
