/*
 * Requests the tutorial gacha using only the saved uuid and the session id and key. It then
 * applies status, robots, the robot dictionary and items from the reply, in that order.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class ConnectGachaTutorial : ConnectBase
{
    public ConnectGachaTutorial(MonoBehaviour scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
        };

        // No gacha id, payment type or count is sent, unlike the regular play request.
        Connect(scene, "get/gasha/tutorial", l_send_data, proc);
    }

    ~ConnectGachaTutorial()
    {
        Debug.Log("~ConnectGachaTutorial()");
    }
    

    protected override void DummyConnect()
    {
        // The canned reply holds a single RobotRewardData entry and none of the four keys
        // ProcResult reads, so dummy mode leaves every manager unchanged.
        m_response = @"
{
    ""data"":
    {
        ""RobotRewardData"":
        [
            {
                ""robot_id"":""1"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            }
        ],
        ""ReceiveGashaDirectData"":
        {
            ""storage_receive_count"":""1"",
            ""present_receive_count"":""0""
        }
    },
    ""server_time"":1381236630,
    ""result"":""true""
}";
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        // Base ProcResult runs before any of these updates.
        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // A null or None-typed body skips all four updates.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                {
                    JsonData l_tgt = l_json.GetField("UserStatusData");
                    if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
                }
                {
                    JsonData l_tgt = l_json.GetField("RobotData");
                    if ( l_tgt != null )    UserHasTrailKriegerManager.ParseJson(l_tgt, true, true);
                }
                {
                    // Unlike the play and detail requests, this one also reads RobotDictionary and
                    // passes it to UserHasTrailDictionaryManager.
                    JsonData l_tgt = l_json.GetField("RobotDictionary");
                    if ( l_tgt != null )    UserHasTrailDictionaryManager.ParseJson(l_tgt);
                }
                {
                    JsonData l_tgt = l_json.GetField("ItemData");
                    if (l_tgt != null)  UserHasItemManager.ParseJson(l_tgt);
                }
            }

        } else {
            // On failure there is only a log line.
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
