/*
 * Checks a parental password on "check/anshin/password", sending it with the uuid and session
 * pair. A successful reply may carry user status, which is applied. Whether the password matched
 * is not stored by this class, so the caller's callback handles that outcome.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// パレンタルパスチェック接続
/// </summary>
public class ConnectParentalPassCheck : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectParentalPassCheck(MonoBehaviour scene, string password, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        // The password is sent as given under anshin_password.
        request.Add("anshin_password", password);

        Connect(scene, "check/anshin/password", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectParentalPassCheck()
    {
        Debug.Log("~ConnectParentalPassCheck()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply is set before the base dummy step.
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
            // Only UserStatusData is read from the reply; other fields are ignored.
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
