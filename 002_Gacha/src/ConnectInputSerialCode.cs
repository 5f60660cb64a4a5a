/*
 * Sends a serial code to the "campaign" endpoint along with the stored uuid and the current
 * session pair. On success it refreshes the user status from the reply. The constructor builds the
 * request and starts the connection at once. DummyConnect supplies a canned success reply, and
 * ProcResult runs the shared base handling before reading the data block.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// シリアルコード入力接続
/// </summary>
public class ConnectInputSerialCode : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectInputSerialCode(MonoBehaviour scene, string code, Callback proc) {
        // The uuid comes from PlayerPrefs, and the session id and key come from
        // SessionDataManager, so they must already have been stored. The code string is sent
        // unchanged as campaign_code.
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        request.Add("campaign_code", code);

        Connect(scene, "campaign", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectInputSerialCode() {
        Debug.Log("~ConnectInputCampaign()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect() {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // m_response is assigned first, so the canned reply is in place when the base dummy step
        // runs.
        base.DummyConnect();
    }
    //===========================================================================
    /// <summary>
    /// 成否及び通信結果取得
    /// </summary>
    protected override void ProcResult(ResponseData response) {
        // 共通処理
        base.ProcResult(response);
        // 成否
        if (response.result == true) {
            //通信成功の場合の処理
            Debug.Log(response.data);
            LitJson.JsonData json = response.data.ToObject();
            // UserStatusData is optional; when it is absent, the user state is left as it was.
            LitJson.JsonData json_user_data = json.GetField("UserStatusData");
            if (json_user_data != null) {
                UserStatusManager.ParseJson(json_user_data, true);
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
