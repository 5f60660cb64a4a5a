/*
 * Posts the mission id, team index and a continue flag, together with the session fields, to the
 * battle-skip success-rate endpoint, then applies any returned user status.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectGetAutoBattleSuccessRate : ConnectBase
{
    public ConnectGetAutoBattleSuccessRate(MonoBehaviour scene, int mission_id, int party_id, bool is_continue, Callback proc ) {
        // party_id is sent under the key team_index, and is_continue becomes "True" or "False".
        // Neither id is range-checked here.
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
            { "mission_id", mission_id.ToString() }, // ミッションID
            { "team_index", party_id.ToString() },      // パーティ番号(0~3)
            { "is_continue", is_continue ? "True" : "False" },
        };

        Connect(scene,  "get/mission/battle/skip/success/rate", l_send_data, proc);
    }

    ~ConnectGetAutoBattleSuccessRate()
    {
        Debug.Log("~ConnectGetAutoBattleSuccessRate()");
    }


    protected override void DummyConnect()
    {
        m_response = @"
{
    ""server_time"":1381237069,
    ""result"":""true""
}";
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // Only UserStatusData is read; a null or None-typed body, or a missing field, leaves
            // the status untouched. Any other value in the reply is not parsed by this class.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                JsonData l_tgt = l_json.GetField("UserStatusData");
                if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
            }
        } else {
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
