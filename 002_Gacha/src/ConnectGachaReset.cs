/*
 * Asks the server to reset one gacha by id and applies only the user status that comes back. The
 * constructor sends the saved uuid, the session id and key, and gasha_id to "reset/gasha".
 * ProcResult runs base handling and then, on success with a usable body, hands UserStatusData to
 * UserStatusManager. DummyConnect stands in for the server with a fixed reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class ConnectGachaReset : ConnectBase
{
    public ConnectGachaReset(MonoBehaviour scene, int gacha_id, Callback proc)
    {
        // gacha_id is sent as its decimal text, so 7 becomes "7". No range check happens here, so
        // a negative id is sent as well.
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
            { "gasha_id",  gacha_id.ToString() },
        };

        Connect(scene, "reset/gasha", l_send_data, proc);
    }

    /// <summary>
    /// This finalizer logs only when the garbage collector reclaims the object, which may be long
    /// after the reply.
    /// </summary>
    ~ConnectGachaReset()
    {
        Debug.Log("~ConnectGachaReset()");
    }
    

    protected override void DummyConnect()
    {
        // The canned reply has the same shape as the play reply: eleven RobotRewardData entries
        // and a ReceiveGashaDirectData block. It has no UserStatusData, so in this mode ProcResult
        // changes nothing.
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
        // Assigning m_response first means the base call happens with the canned text already in
        // place.
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        // Only UserStatusData is read here; robot and item fields in a reply are ignored by this
        // class.
        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // A null or None-typed body means no status update.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                JsonData l_tgt = l_json.GetField("UserStatusData");
                if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
            }
        } else {
            // Errors are logged only when response.error is non-null, so a failed response with no
            // error text produces no output.
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
