/*
 * Checks an invite code with check/invited. Unlike most requests it sends no uuid or session, only
 * invite_user_id plus the common parameters that ConnectBase adds, and on success it only logs the
 * returned data.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


/// <summary>
/// 招待チェック
/// </summary>
public class ConnectCheckInvited : ConnectBase
{
	/// <summary>
	/// 招待チェック
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="invite_code"></param>
	/// <param name="proc"></param>
    public ConnectCheckInvited(MonoBehaviour scene, string invite_code, ConnectBase.Callback proc)
    {
        // リクエストデータ
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("invite_user_id", invite_code);

        // 通信接続
        base.Connect(scene, "check/invited", param, proc);
    }

    ~ConnectCheckInvited()
    {
        Debug.Log("~ConnectCheckInvited()");
    }

	/// <summary>
	/// ダミー接続。
	/// </summary>
    protected override void DummyConnect()
    {
		// ダミーデータ
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";

        // When IS_CONNECT is false, base.DummyConnect parses this JSON with result true, so the
        // callback sees a successful response.
        base.DummyConnect();
    }

	/// <summary>
	/// レスポンス解析
	/// </summary>
	/// <param name="response"></param>
    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if (response.result == true)
        {
            // Nothing is stored here, so the caller reads the result from the callback's response.
            Debug.Log(response.data);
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
