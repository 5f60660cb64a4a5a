/*
 * Requests package detail for one gacha id and applies any user status, robot and item data the
 * reply holds. The constructor sends the saved uuid, the session id and key, and gasha_id to the
 * package-detail path. After base handling, ProcResult updates the managers in the order status,
 * robots, items, each only when its field is present. DummyConnect replaces the server with a
 * fixed reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class ConnectGetGachaDetail : ConnectBase
{
    public ConnectGetGachaDetail(MonoBehaviour scene, int gacha_id, Callback proc)
    {
        // gasha_id is the decimal text of gacha_id, so 2 becomes "2".
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
            { "gasha_id",  gacha_id.ToString() },
        };

        Connect(scene, "get/gasha/package/detail", l_send_data, proc);
    }

    /// <summary>
    /// The finalizer logs only when the garbage collector reclaims the object, not when the request
    /// completes.
    /// </summary>
    ~ConnectGetGachaDetail()
    {
        Debug.Log("~ConnectGetGachaDetail()");
    }
    

    protected override void DummyConnect()
    {
        // The canned reply repeats the play response shape: eleven RobotRewardData entries, each
        // with level "1", total_exp "0", skill_level "1" and custom_tip_slot "4", plus
        // ReceiveGashaDirectData with storage_receive_count "1". ProcResult reads none of these
        // keys, so dummy mode changes no manager.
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
            },
            {
                ""robot_id"":""13"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""21"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""145"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""149"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""153"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""174"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""195"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""213"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""233"",
                ""level"":""1"",
                ""total_exp"":""0"",
                ""skill_level"":""1"",
                ""custom_tip_slot"":""4""
            },
            {
                ""robot_id"":""255"",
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
        // m_response is filled first so it is in place when the base call happens.
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // A null or None-typed body skips all three updates, even though result is true.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                {
                    JsonData l_tgt = l_json.GetField("UserStatusData");
                    if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
                }
                {
                    // Robot data goes to UserHasTrailKriegerManager with both flags true, the same
                    // as in the play request.
                    JsonData l_tgt = l_json.GetField("RobotData");
                    if ( l_tgt != null )    UserHasTrailKriegerManager.ParseJson(l_tgt, true, true);
                }
                {
                    JsonData l_tgt = l_json.GetField("ItemData");
                    if (l_tgt != null)  UserHasItemManager.ParseJson(l_tgt);
                }
            }


        } else {
            // On failure nothing is updated, and only a non-null error is logged.
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
