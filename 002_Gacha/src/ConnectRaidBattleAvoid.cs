/*
 * Sends a raid battle avoid request on "raid/battle/avoid" with the uuid and session pair. On
 * success it applies the user status and then hands the whole data object to
 * RaidStatusManager.ParseJsonDiscoverBoss. Both steps run only when the data is a non-null JSON
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// 戦闘回避接続
/// </summary>
public class ConnectRaidBattleAvoid : ConnectBase
{
	//===========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ConnectRaidBattleAvoid(MonoBehaviour scene, ConnectBase.Callback proc)
	{
		// Like the assist request, this carries only the uuid and session pair.
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		
		Connect(scene, "raid/battle/avoid", request, proc);
	}
	
	//===========================================================================
	/// <summary>
	/// デストラクタ
	/// </summary>
	~ConnectRaidBattleAvoid()
	{
		Debug.Log("~ConnectRaidBattleAvoid()");
	}
	
	//===========================================================================
	/// <summary>
	/// ダミー送信が必要であれば個々で設定
	/// </summary>
	protected override void DummyConnect()
	{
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
				// The whole data object is passed rather than a sub-field, and this runs whether
				// or not UserStatusData was present.
				RaidStatusManager.ParseJsonDiscoverBoss(json);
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
