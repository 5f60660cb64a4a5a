/*
 * Asks "check/name" about a user name, sending only the name with no uuid or session, so it does
 * not depend on a stored session. ProcResult only logs and changes no local state. Any reaction to
 * the outcome is left to the callback given to the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ユーザー名確認接続
/// </summary>
public class ConnectNameCheck : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectNameCheck(MonoBehaviour scene, string user_name, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        // The name is the request's only field.
        request.Add("name", user_name);

        Connect(scene, "check/name", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectNameCheck()
    {
        Debug.Log("~ConnectNameCheck()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply is placed before the base dummy step runs.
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
        }
        else {
            //通信失敗の場合の処理
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
