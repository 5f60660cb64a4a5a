/*
 * Changes the parental password on "change/anshin/password", sending the current and new passwords
 * with the uuid and session pair. On success it refreshes the user status and, when present, the
 * option data through OptionDataManager; on failure it only logs the error. The constructor starts
 * the request at once, so both passwords must be ready when the object is created.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// パレンタル接続
/// </summary>
public class ConnectParental : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectParental(MonoBehaviour scene, string curr_password, string new_password, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        // Both passwords go into the request as given, with no check here that they are non-empty
        // or that they differ.
        request.Add("curr_anshin_password", curr_password);
        request.Add("new_anshin_password", new_password);

        Connect(scene, "change/anshin/password", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectParental()
    {
        Debug.Log("~ConnectParental()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply is assigned first so the base dummy step can use it.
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
            LitJson.JsonData json_user_data = json.GetField("UserStatusData");
            if (json_user_data != null) {
                UserStatusManager.ParseJson(json_user_data, true);
            }
            // The option block is read independently of the user block, so either may be missing
            // without affecting the other.
            LitJson.JsonData json_option_data = json.GetField("UserOptionData");
            if (json_option_data != null) {
                OptionDataManager.ParseJson(json_option_data);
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
