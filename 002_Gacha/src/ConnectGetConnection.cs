/*
 * Asks the server for a connection URL and, when the reply carries a non-empty ConnectionData.url,
 * stores it in the static ConnectDefine.URL. No session fields are sent.
 */
using System;
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectGetConnection : ConnectBase
{
    public ConnectGetConnection(MonoBehaviour	scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
        };

        Connect(scene,  "get/connection", l_send_data, proc);
    }

    ~ConnectGetConnection()
    {
        Debug.Log("~ConnectGetConnection()");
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

        if (response.result)
        {
            Debug.Log(response.data);
            JsonData l_json = response.data.ToObject();
            if (l_json != null && l_json.GetJsonType() != JsonType.None)
            {
                JsonData l_tgt = l_json.GetField("ConnectionData");
                // Each level is checked for null and None before the code descends, so a reply
                // lacking ConnectionData or url leaves ConnectDefine.URL as it was.
                if (l_tgt != null && l_tgt.GetJsonType() != JsonType.None)
                {
                    JsonData l_tgt2 = l_tgt.GetField("url");
                    // The string must also be non-null and non-empty; an empty url is ignored
                    // rather than stored.
                    if (l_tgt2 != null && l_tgt2.ToString() != null && l_tgt2.GetJsonType() != JsonType.None && l_tgt2.ToString() != string.Empty)
                    {
                        string l_url = l_tgt2.ToString();
                        // Escaped slashes are turned back into plain ones before the value is
                        // stored; for example, the text a\/b becomes a/b.
                        l_url = l_url.Replace(@"\/", "/");
                        ConnectDefine.URL = l_url;
                        Debug.Log("Connection -> " + ConnectDefine.GetURL());
                    }
                }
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
