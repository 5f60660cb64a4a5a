/*
 * Asks "get/asset/update" with an empty parameter set. On success it logs the raw data, and on
 * failure it logs the error. Only then does it call base.ProcResult, so these log lines come
 * before the base handling.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetResourceUpdate : ConnectBase
{
    public ConnectGetResourceUpdate( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        Connect( scene, "get/asset/update", param, proc );
    }

    ~ConnectGetResourceUpdate()
    {
        Debug.Log( "~ConnectGetResourceUpdate()" );
    }

    protected override void DummyConnect()
    {
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        if(response.result)
        {
            Debug.Log(response.data);
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
        base.ProcResult(response);
    }
}
