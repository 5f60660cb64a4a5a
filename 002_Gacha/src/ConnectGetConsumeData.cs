/*
 * Fetches jewel consumption data with an empty form and, on success, passes the JewelConsumeData
 * node to ConsumeData.ParseJson.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectGetConsumeData : ConnectBase
{
    public ConnectGetConsumeData(MonoBehaviour	scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
        };

        Connect(scene,  "get/jewel/consume/data", l_send_data, proc);
    }

    ~ConnectGetConsumeData()
    {
        Debug.Log("~ConnectGetConsumeData()");
    }


    protected override void DummyConnect()
    {
        // The canned reply holds no JewelConsumeData field.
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
            // The raw body is logged first; a null or None-typed parse result skips the update.
            Debug.Log(response.data);
            JsonData l_json = response.data.ToObject();
            if (l_json != null && l_json.GetJsonType() != JsonType.None)
            {
                {
                    JsonData l_tgt = l_json.GetField("JewelConsumeData");
                    if (l_tgt != null)  ConsumeData.ParseJson(l_tgt);
                }
            }
        }
        else
        {
            // On failure only the error text, if any, is logged.
            if (response.error != null)
            {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
