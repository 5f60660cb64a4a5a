/*
 * Sends a raid auto-battle skip request. The constructor puts the session credentials and the
 * battle choices into a parameter dictionary and passes it to ConnectBase.Connect, which adds the
 * common parameters, sends the request, and later calls ProcResult and then the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 討伐レイド。
/// 自動周回。
/// </summary>
public class ConnectAutoBattleRaid : ConnectBase
{
	/// <summary>
	/// 討伐レイド。
	/// 自動周回。
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="mission_id"></param>
	/// <param name="atkType"></param>
	/// <param name="select_team"></param>
	/// <param name="itemId"></param>
	/// <param name="proc"></param>
    public ConnectAutoBattleRaid(MonoBehaviour scene, int mission_id, string atkType, int select_team, string itemId, ConnectBase.Callback proc)
    {
        // リクエストデータ
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uuid", PlayerPrefs.GetString("uuid"));
		param.Add("session_id", SessionDataManager.ID());
		param.Add("session_key", SessionDataManager.Key());
		param.Add("room_id", mission_id.ToString());
		param.Add("attack_type", atkType);
		// The server takes a 1-based team number, so a 0-based selection of 0 is sent as "1".
		param.Add("team_index", (select_team + 1).ToString());
		param.Add("consume_item_id", itemId);

        // 通信接続
		base.Connect(scene, "raid/battle/skip", param, proc);
    }

    ~ConnectAutoBattleRaid()
    {
        Debug.Log("~ConnectAutoBattleRaid()");
    }

	/// <summary>
	/// ダミー接続。
	/// </summary>
    protected override void DummyConnect()
    {
		// ダミーデータ
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";

        base.DummyConnect();
    }

	/// <summary>
	/// レスポンスを解析する。
	/// </summary>
	/// <param name="response"></param>
    protected override void ProcResult(ResponseData response)
    {
		base.ProcResult(response);

        // A successful response needs no extra handling here, because base.ProcResult has already
        // applied shared data such as server time.
        if (response.result == true)
        {
        }
        else
        {
            if (response.error != null)
            {
				Debug.Log("error:" + response.error);
            }
        }
    }
}
