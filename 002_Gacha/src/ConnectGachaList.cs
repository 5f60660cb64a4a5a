/*
 * Fetches the gacha list, with a flag for whether the tutorial is in progress, and applies any
 * user status and item data in the reply. The list entries themselves are not read by this class;
 * ProcResult only passes UserStatusData to UserStatusManager and ItemData to UserHasItemManager.
 */
using System.Collections.Generic;
using LitJson;

using UnityEngine;


public class ConnectGachaList : ConnectBase
{
    public ConnectGachaList(MonoBehaviour scene, bool isTutorial, Callback proc)
    {
        // is_tutorial is encoded as the text "True" or "False", alongside the saved uuid and the
        // session id and key.
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
            { "is_tutorial", isTutorial ? "True" : "False" },
        };

        Connect(scene, "get/gasha/list/data", l_send_data, proc);
    }

    ~ConnectGachaList()
    {
        Debug.Log("~ConnectGachaList()");
    }
    

    protected override void DummyConnect()
    {
        // The canned GashaDataList holds three entries whose numbers are all strings. For example,
        // gasha 2 has normal_gasha_count "10", special_gasha_count "1" and consume_jewel "3000".
        // banner_image_id is an array of one or more names, and only gasha 3 has play_flg "true".
        m_response = @"
{
    ""data"":
    {
        ""GashaDataList"":
        [
            {
                ""gasha_id"":""1"",
                ""type"":""event"",
                ""normal_gasha_count"":""1"",
                ""special_gasha_count"":""0"",
                ""consume_jewel"":""300"",
                ""consume_item_id"":""0"",
                ""consume_item_quantity"":""0"",
                ""banner_image_id"":[""gacha_banner_200""],
                ""play_flg"":""false"",
                ""payment_type"":""jewel""
            },
            {
                ""gasha_id"":""2"",
                ""type"":""normal"",
                ""normal_gasha_count"":""10"",
                ""special_gasha_count"":""1"",
                ""consume_jewel"":""3000"",
                ""consume_item_id"":""0"",
                ""consume_item_quantity"":""0"",
                ""banner_image_id"":[""gacha_banner_100"",""gacha_banner_101"",""gacha_banner_102""],
                ""play_flg"":""false"",
                ""payment_type"":""jewel""
            },
            {
                ""gasha_id"":""3"",
                ""type"":""normal"",
                ""normal_gasha_count"":""1"",
                ""special_gasha_count"":""0"",
                ""consume_jewel"":""300"",
                ""consume_item_id"":""0"",
                ""consume_item_quantity"":""0"",
                ""banner_image_id"":[""gacha_banner_000"",""gacha_banner_001"",""gacha_banner_002""],
                ""play_flg"":""true"",
                ""payment_type"":""jewel""
            }
        ]
    },
    ""server_time"":1381236630,
    ""result"":""true""
}";
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        // Base handling runs before this class reads the body.
        base.ProcResult(response);

        if ( response.result ) {
            JsonData l_json = response.data.ToObject();

            // Every update is skipped when the body is null or of type None.
            if (l_json != null && l_json.GetJsonType() != JsonType.None) {
                {
                    JsonData l_tgt = l_json.GetField("UserStatusData");
                    if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
                }
                {
                    // Items are applied after status, and each only when present.
                    JsonData l_tgt = l_json.GetField("ItemData");
                    if (l_tgt != null)  UserHasItemManager.ParseJson(l_tgt);
                }
            }

        } else {
            // On failure only a log line is written, and only when error text exists.
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
