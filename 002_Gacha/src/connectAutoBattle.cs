/*
 * Sends one server request that settles a battle in the given mission without playing it, using
 * the chosen party, a continue flag and a jewel cost. The constructor gathers the saved uuid and
 * session credentials and sends right away through Connect. ProcResult runs the base handling and
 * only logs the error text when the server reports failure.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 指定したクエストの指定したパーティを使用して自動戦闘を行うRPC
/// </summary>
public class ConnectAutoBattle : ConnectBase
{
	/// <summary>
	/// コンストラクタ、即実行される
	/// </summary>
	/// <param name="mission_id">Mission_id.</param>
	public ConnectAutoBattle(MonoBehaviour scene, int mission_id, int party_id, bool is_continue, string cost, Callback proc)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameters.Add("session_id",	SessionDataManager.ID());
		parameters.Add("session_key",	SessionDataManager.Key());
		parameters.Add("mission_id", mission_id.ToString());
		parameters.Add("team_index", party_id.ToString());
		// The flag is sent as the strings "True" or "False".
		parameters.Add("is_continue", is_continue ? "True" : "False");
		// The cost is passed through unchanged as the caller's string.
		parameters.Add("consume_jewel", cost);

		Connect(scene, "mission/battle/skip", parameters, proc);
	}

	~ConnectAutoBattle()
	{
		Debug.Log("~ConnectAutoBattle()");
	}

	//--------------------

	/// <summary>
	/// ダミー接続
	/// </summary>
	protected override void DummyConnect()
	{
		//戻り値仮
		m_response = "{"+
			"\"server_time\":1381237069,"+
			"\"result\":\"true\""+
			"}";

		base.DummyConnect();
	}

	/// <summary>
	/// 結果記録掃出し
	/// </summary>
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);
		if(response.result)
		{
			//成功
		}
		else
		{
			//通信自体は成功したがデータ内容は失敗している場合
			if(response.error != null)
			{
				Debug.Log("error:" + response.error);
			}
		}
	}
}
