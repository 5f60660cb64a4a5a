/*
 * Requests one asset by file_name from "get/asset" without session parameters. ProcResult parses
 * nothing itself. It logs the error on failure, then calls base.ProcResult last, unlike most of
 * these requests, which call it first.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetResourceData : ConnectBase
{
    public ConnectGetResourceData( MonoBehaviour scene, string file_name, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "file_name", file_name );
        Connect( scene, "get/asset", param, proc );
    }

    ~ConnectGetResourceData()
    {
        Debug.Log( "~ConnectGetResourceData()" );
    }

    protected override void DummyConnect()
    {
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        // The success branch is empty, so no asset content is read in this class.
        if(response.result)
        {
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
        base.ProcResult(response);
    }
}
