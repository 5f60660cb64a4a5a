/*
 * Logs in with the device uuid and application id, then applies what the server returns: the
 * server time, a fresh session id and key, user status, and jewel bonuses. The session pair stored
 * here through SessionDataManager.Set is what the other connections read back through ID() and
 * Key() when they build their requests. ProcResult calls the base handling first. It then works
 * only when the data block is non-null and has a JSON type.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ログイン接続
/// </summary>
public class ConnectLogin : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectLogin(MonoBehaviour scene, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
		// Unlike the session-bound connections, login sends no session id or key, only the two
		// values kept in PlayerPrefs.
		request.Add("application_id", PlayerPrefs.GetString("application_id"));

        Connect(scene, "login", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectLogin()
    {
        Debug.Log("~ConnectLogin()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"data\":{\"SessionData\":{\"session_id\":\"8hwJDT0v6JhbQ1KD4FWu5VS0hJnMowYspVoxh-maut0=\",\"session_key\":\"AUKDuTqpqps=\"},\"LoginBonusData\":[{\"jewel\":\"60\",\"banner_image_id\":\"login_daily\"}],\"LoginBonusTimeData\":[{\"jewel\":\"20\",\"index\":\"2\",\"banner_image_id\":\"login_time1\"}],\"LoginBonusEventData\":[{\"jewel\":\"15\",\"banner_image_id\":\"login_event\"}],\"ReceiveGachaPtData\":[{\"gacha_pt\":\"20\",\"used_count\":\"2\"}],\"ReceiveGachaPtData\":[null]},\"server_time\":1381236630,\"result\":\"true\"}";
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
            // Both tests are needed, because a null object and an object whose JSON type is None
            // each mean there is nothing to read.
            if (json != null && json.GetJsonType() != LitJson.JsonType.None) {

                // サーバータイム
                if (response.server_time != null) {
                    // server_time is kept as the raw string under "login_time" in PlayerPrefs, and
                    // it is parsed separately for GameTimer below.
                    PlayerPrefs.SetString("login_time", response.server_time);
                }
                // サーバータイム
                if (response.server_time != null) {
                    // long.Parse throws if server_time is not a plain integer string, which would
                    // stop the rest of this handler, including the session update.
                    GameTimer.SetServerTime(long.Parse(response.server_time));
                }

                // セッションデータ
                LitJson.JsonData json_session_data = json.GetField("SessionData");
                if (json_session_data != null) {
                    Debug.Log("SessionData received");
                    LitJson.JsonData json_session_id = json_session_data.GetField("session_id");
                    LitJson.JsonData json_session_key = json_session_data.GetField("session_key");
                    // Both fields are read before Set, so the id and key are replaced together as
                    // one pair.
                    SessionDataManager.Set(json_session_id.ToString(), json_session_key.ToString());
                }


                // ユーザーデータ
                // １回のみ
                LitJson.JsonData json_user_data = json.GetField("UserStatusData");
                if (json_user_data != null) {
                    // This is where the user status is first loaded.
                    UserStatusManager.ParseJson(json_user_data, true);
                }

                // データをパースする
                LitJson.JsonData json_login = json.GetField("LoginBonusData");
                // The daily, time and event bonus blocks go through the same helper. Each one
                // found adds its jewels on top of the others.
                ParseBonusData(json_login);
                LitJson.JsonData json_login_time = json.GetField("LoginBonusTimeData");
                ParseBonusData(json_login_time);
                LitJson.JsonData json_login_event = json.GetField("LoginBonusEventData");
                ParseBonusData(json_login_event);
            }
        } else {
            //通信失敗の場合の処理
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }

    /// <summary>
    /// Adds the "jewel" value of one bonus block to the user's jewels. A null block returns at
    /// once, and a missing or None-typed field adds nothing. For example, "60" adds 60; int.Parse
    /// throws on a non-integer string.
    /// </summary>
    void ParseBonusData(LitJson.JsonData JsonBonus)
    {
        if (JsonBonus == null)
        {
            return;
        }
        LitJson.JsonData temp = JsonBonus.GetField("jewel");
        if (temp != null && temp.GetJsonType() != LitJson.JsonType.None)
        {
            UserStatusManager.AddJewal(int.Parse(temp.ToString()));
        }
    }
}
