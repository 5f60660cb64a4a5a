/*
 * Requests one gacha play for a given gacha id and applies whatever user status, owned robot and
 * item data the server returns. The constructor assembles the session fields, the payment type and
 * an optional play count. It hands them, with the "play/gasha" path and the callback, to Connect.
 * ProcResult runs base handling first and then updates three managers in a fixed order.
 * DummyConnect supplies a canned reply in place of a server call.
 */
using System.Collections.Generic;
using LitJson;

using UnityEngine;


public class ConnectGacha : ConnectBase
{
    public ConnectGacha(MonoBehaviour scene, int gacha_id, bool is_item, int playcount, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
            { "gasha_id",  gacha_id.ToString() },
        };
        // is_item picks "item", otherwise "jewel"; only these two strings are ever sent.
        l_send_data.Add("payment_type", is_item ? "item" : "jewel");
        // -1 means leave gasha_count out entirely, so the server sees no count field. Any other
        // value, zero or negative included, is sent as its decimal text; for example, playcount 10
        // gives gasha_count "10".
        if ( playcount != -1 ) {
            l_send_data.Add("gasha_count", playcount.ToString());
        }

        Connect(scene, "play/gasha", l_send_data, proc);
    }

    /// <summary>
    /// The finalizer only logs when the garbage collector reclaims the object, so its timing is not
    /// tied to the request finishing.
    /// </summary>
    ~ConnectGacha()
    {
        Debug.Log("~ConnectGacha()");
    }
    

    protected override void DummyConnect()
    {
        // The canned reply lists eleven RobotRewardData entries plus ReceiveGashaDirectData.
        // ProcResult looks for none of those keys, so in this mode no manager is updated.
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
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // A null or None-typed body skips all updates and leaves the managers untouched, even
            // though result was true.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                {
                    // Status comes first, then robots, then items; each block runs only when
                    // GetField returns a non-null node.
                    JsonData l_tgt = l_json.GetField("UserStatusData");
                    if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
                }
                {
                    JsonData l_tgt = l_json.GetField("RobotData");
                    if ( l_tgt != null )    UserHasTrailKriegerManager.ParseJson(l_tgt, true, true);
                }
                {
                    JsonData l_tgt = l_json.GetField("ItemData");
                    if (l_tgt != null)  UserHasItemManager.ParseJson(l_tgt);
                }
            }


        } else {
            // Failures are only logged, and no manager state changes.
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
