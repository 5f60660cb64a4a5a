/*
 * Fetches the article list with no form fields and, on success, passes ShortMessageData to
 * ShortMessageManager.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectGetArticleList : ConnectBase
{
    public ConnectGetArticleList(MonoBehaviour	scene, Callback proc)
    {
        // The form is empty, so no uuid or session fields are sent for this request.
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
        };

        Connect(scene,  "get/article/list", l_send_data, proc);
    }

    ~ConnectGetArticleList()
    {
        Debug.Log("~ConnectGetArticleList()");
    }

    protected override void DummyConnect()
    {
        // The canned reply carries only server_time and result, with no ShortMessageData.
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

        if (response.result)
        {
            // The raw body is logged before parsing; a null or None-typed parse result skips the
            // update.
            Debug.Log(response.data);

            JsonData l_json = response.data.ToObject();
            if (l_json != null && l_json.GetJsonType() != JsonType.None)
            {
                JsonData l_tgt = l_json.GetField("ShortMessageData");
                if (l_tgt != null) ShortMessageManager.ParseJson(l_tgt);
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
