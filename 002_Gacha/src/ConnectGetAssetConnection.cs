/*
 * Posts a fixed resource_version to the asset connection endpoint; beyond the base handling, this
 * class reads nothing from the reply.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;


public class ConnectGetAssetConnection : ConnectBase
{
    public ConnectGetAssetConnection(MonoBehaviour	scene, Callback proc)
    {
        // The value is the constant 17000 written as the text "17000", and callers cannot change
        // it.
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
            { "resource_version", 17000.ToString() },
        };

        Connect(scene,  "get/asset/connection", l_send_data, proc);
    }

    ~ConnectGetAssetConnection()
    {
        Debug.Log("~ConnectGetAssetConnection()");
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

        // Success does nothing in this class; only a failure that carries error text produces a
        // log line.
        if (response.result)
        {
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
