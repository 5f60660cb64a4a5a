/*
 * Sends a new user name to "change/name" with the uuid and session pair, and on success refreshes
 * the user status from the reply. The constructor starts the connection immediately. ProcResult
 * runs the base handling and logs the data, then reads UserStatusData only when the data is a real
 * JSON value.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ユーザー名変更接続
/// </summary>
public class ConnectNameChange : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectNameChange(MonoBehaviour scene, string user_name, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        // The name is passed as given; no trimming or length check happens in this class.
        request.Add("name", user_name);

        Connect(scene, "change/name", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectNameChange()
    {
        Debug.Log("~ConnectNameChange()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply must be assigned before the base dummy step.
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
        if (response.result == true) {

            //通信成功の場合の処理
            Debug.Log(response.data);
            LitJson.JsonData json = response.data.ToObject();
            // A null or None-typed data object is skipped, so the user state stays as it was.
            if (json != null && json.GetJsonType() != LitJson.JsonType.None) {
                LitJson.JsonData json_user_data = json.GetField("UserStatusData");
                if (json_user_data != null) {
                    UserStatusManager.ParseJson(json_user_data, true);
                }
            }
        }
        else {
            //通信失敗の場合の処理
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }


}
