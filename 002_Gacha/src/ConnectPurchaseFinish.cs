/*
 * Reports a finished purchase to "purchase/finish/android". A static flag shared by all instances
 * tracks whether such a report is in flight. The caller supplies the request dictionary, and the
 * constructor adds the uuid and session pair to that same object before connecting.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// 購入完了接続
/// </summary>
public class ConnectPurchaseFinish : ConnectBase
{
	/// <summary>
	/// True from the end of the constructor until ProcResult starts; IsConnect lets other code read
	/// it.
	/// </summary>
	static bool s_IsConnect = false;
	public static bool IsConnect()
	{
		return s_IsConnect;
	}
    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
	public ConnectPurchaseFinish(MonoBehaviour scene, Dictionary<string, string> request, Callback proc) {
        // Dictionary.Add throws if the caller's dictionary already holds uuid, session_id or
        // session_key, so those keys must not be passed in.
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());

        Connect(scene, "purchase/finish/android", request, proc);
		// The flag is raised only after Connect has returned.
		s_IsConnect = true;
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectPurchaseFinish()
    {
        Debug.Log("~ConnectPurchaseFinish()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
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
		s_IsConnect = false;
        // The flag has already been cleared at this point, whether the reply succeeds or fails.
        base.ProcResult(response);
        // 成否
        if (response.result == true)
        {
            //通信成功の場合の処理
            LitJson.JsonData json = response.data.ToObject();
			LitJson.JsonData json_user_data = json.GetField("UserStatusData");
			if (json_user_data != null) {
				Debug.Log ("ConnectFinish result userData" + json_user_data.ToJson ());
				UserStatusManager.ParseJson (json_user_data, true);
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
