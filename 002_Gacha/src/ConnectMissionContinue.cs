/*
 * Asks the server to continue a mission by spending jewels, sending the mission id and jewel count
 * with the uuid and session pair to "mission/continue". On success only the user status block is
 * read back. No jewels are subtracted locally here, so any change comes from the server's reply.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ミッションコンティニュー接続
/// </summary>
public class ConnectMissionContinue : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectMissionContinue(MonoBehaviour scene, int mission_id, int consume_num, Callback proc)
    {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        // Both integers are sent as decimal strings; for example, mission_id 12 and consume_num 3
        // become "12" and "3".
        request.Add("mission_id", mission_id.ToString());
        request.Add("consume_jewel", consume_num.ToString());


        Connect(scene, "mission/continue", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectMissionContinue() {
        Debug.Log("~ConnectMissionContinue()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply is set before the base dummy step runs.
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
            LitJson.JsonData json = response.data.ToObject();
            // Only UserStatusData is read; any other fields in the data block are ignored.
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
