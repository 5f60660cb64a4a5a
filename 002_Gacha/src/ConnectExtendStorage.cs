/*
 * Sends a storage-extension request for either robots or chips, then folds any returned user
 * status and item data into the local managers. The constructor builds the form from the saved
 * uuid and the current session id and key, adds the item flag and the jewel cost, picks the
 * endpoint from the storage type, and then calls Connect. ProcResult handles the reply once the
 * inherited flow calls it.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectExtendStorage : ConnectBase
{
    public enum StorageType
    {
        ROBOT, 
        CHIP
    }

    public ConnectExtendStorage(MonoBehaviour	scene, StorageType type, bool useItem, string consume_num, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "uuid", PlayerPrefs.GetString("uuid") },
            { "session_id",  SessionDataManager.ID() },
            { "session_key", SessionDataManager.Key() },
        };

        // use_item is sent as the literal text "True" or "False", not as a bool.
        if (useItem)
        {
            l_send_data.Add("use_item", "True");
        }
        else
        {
            l_send_data.Add("use_item", "False");
        }
        l_send_data.Add("consume_jewel", consume_num);           // ストレージ拡張に必要なジュエル数

        // ROBOT goes to the robot endpoint; every other value, CHIP included, goes to the second
        // path.
        if (type == StorageType.ROBOT) {
            Connect(scene,  "extend/storage/robot", l_send_data, proc);
        } else {
            Connect(scene,  "extend/storage/tip", l_send_data, proc);
        }
    }

    ~ConnectExtendStorage()
    {
        Debug.Log("~ConnectExtendStorage()");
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

        // Status is applied before items, and each one only when GetField returns a non-null node.
        if (response.result)
        {
            Debug.Log(response.data);
            JsonData l_json = response.data.ToObject();
            {
                JsonData l_tgt = l_json.GetField("UserStatusData");
                if (l_tgt != null)  UserStatusManager.ParseJson(l_tgt, true);
            }
            {
                // アイテムを使った場合に持っているアイテムを減らす
                JsonData l_tgt = l_json.GetField("ItemData");
                if (l_tgt != null)  UserHasItemManager.ParseJson(l_tgt);
            }
        }
        else
        {
            if (response.error != null)
            {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
