/*
 * Promotes one pilot through "pilot/promote", sending the pilot id with the uuid and session pair.
 * On success it updates the user status, owned pilots, owned tags and the pilot dictionary, each
 * only when its field is in the reply. The flags differ from ConnectMissionEnd.ParseJson: pilots
 * get true, true and tags get false, true. Changing them changes how those managers apply this
 * reply.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// エード覚醒接続
/// </summary>
public class ConnectPilotPromote : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
	public ConnectPilotPromote(MonoBehaviour scene, string pilot_id, Callback proc)
    {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        // pilot_id arrives already as a string and is sent unchanged.
        request.Add("pilot_id", pilot_id);

		Connect(scene, "pilot/promote", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
	~ConnectPilotPromote() {
        Debug.Log("~ConnectPilotPromote()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        // The canned reply is in place before the base dummy step runs.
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
            LitJson.JsonData json_pilot_data = json.GetField("PilotData");
            if (json_pilot_data != null) {
                UserHasPilotManager.ParseJson(json_pilot_data, true, true);
            }
            LitJson.JsonData json_dogtag_data = json.GetField("TagData");
            if (json_dogtag_data != null) {
                UserHasDogtagManager.ParseJson(json_dogtag_data, false, true);
            }
            // The pilot dictionary is refreshed last, after the owned pilots and tags.
            LitJson.JsonData UserHasPilotDictionary = json.GetField("PilotDictionary");
            if (UserHasPilotDictionary != null)
            {
                UserHasPilotDictionaryManager.ParseJson(UserHasPilotDictionary);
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
