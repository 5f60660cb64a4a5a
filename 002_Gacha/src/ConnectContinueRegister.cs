/*
 * Sends the device's stored uuid and application_id with a password to continue/register. On
 * success, base handling runs and the user status is refreshed from UserStatusData when it is
 * present.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// 端末情報書き換え
/// </summary>
public class ConnectContinueRegister : ConnectBase
{
	/// <summary>
	/// 端末情報書き換え
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="pass"></param>
	/// <param name="proc"></param>
	public ConnectContinueRegister(MonoBehaviour scene, string pass, ConnectBase.Callback proc)
    {
		// リクエストデータ
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", PlayerPrefs.GetString("uuid"));
		// Both ids come from PlayerPrefs, where ConnectContinue writes the RegisterData keys;
		// PlayerPrefs.GetString sends a missing key as an empty string.
		param.Add("application_id", PlayerPrefs.GetString("application_id"));
		param.Add("password", pass);

		// 通信接続
        base.Connect(scene, "continue/register", param, proc);
	}

    ~ConnectContinueRegister()
    {
        Debug.Log("~ConnectContinueRegister()");
    }

	/// <summary>
	/// ダミー接続。
	/// </summary>
	protected override void DummyConnect()
    {
        //モックデータ
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";

        base.DummyConnect();
    }

	/// <summary>
	/// 接続完了時の処理
	/// </summary>
	/// <param name="response"></param>
	protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if (response.result)
        {
            JsonData json_response = response.data.ToObject();
            JsonData userData = json_response.GetField("UserStatusData");
            if (userData != null)
            {
                // Only the status section is read; any other sections in the response are ignored
                // here.
                UserStatusManager.ParseJson(userData, true);
            }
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
