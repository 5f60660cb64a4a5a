/*
 * Attaches an owned chip to a slot of an owned robot through robot/attach/tip and then logs the
 * request parameters. After the base handling, ProcResult refreshes the user status, robot and
 * chip managers from whichever sections the success data carries.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// チップ着脱
/// </summary>
public class ConnectChipAttach : ConnectBase
{
	/// <summary>
	/// チップ着脱
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="user_has_robot_id"></param>
	/// <param name="user_has_chip_id"></param>
	/// <param name="chip_slot"></param>
	/// <param name="proc"></param>
	public ConnectChipAttach(MonoBehaviour scene, string user_has_robot_id, string user_has_chip_id, string chip_slot, ConnectBase.Callback proc)
	{
		// リクエストデータ
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", PlayerPrefs.GetString("uuid"));
		param.Add("session_id", SessionDataManager.ID());
		param.Add("session_key", SessionDataManager.Key());
		param.Add("user_has_robot_id", user_has_robot_id);
		param.Add("user_has_custom_tip_id", user_has_chip_id);
		param.Add("slot_index", chip_slot);

		// 通信接続
		base.Connect(scene, "robot/attach/tip", param, proc);

		// This runs after Connect has added the common parameters to the same dictionary, so they
		// are logged too, with the session key masked as "***". In offline mode the callback has
		// already run by this point.
		foreach(KeyValuePair<string, string> ret in param)
		{
			Debug.Log(ret.Key + "  :  " + (ret.Key == "session_key" ? "***" : ret.Value));
		}
	}

	~ConnectChipAttach()
	{
		Debug.Log("~ConnectChipAttach()");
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
	/// 接続完了
	/// </summary>
	/// <param name="response"></param>
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);

		if(response.result)
		{
			JsonData json = response.data.ToObject();
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData userData = json.GetField("UserStatusData");
				if(userData != null)
				{
					UserStatusManager.ParseJson(userData, true);
				}
				JsonData robotData = json.GetField("RobotData");
				if(robotData != null)
				{
					// The robot and chip sections use (false, true), unlike the (true, true) that
					// a purchase passes.
					UserHasTrailKriegerManager.ParseJson(robotData, false, true);
				}
				JsonData tipData = json.GetField("TipData");
				if(tipData != null)
				{
					UserHasChipManager.ParseJson(tipData, false, true);
				}
			}
		}
		else
		{
			if(response.error != null)
			{
				// The error code is logged as well; ConnectBase has already copied it into
				// s_error_code before ProcResult runs.
				Debug.Log("error:" + response.error + " error_code:" + response.error_code);
			}
		}
	}
}
