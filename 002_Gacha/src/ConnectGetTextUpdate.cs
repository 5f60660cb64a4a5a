/*
 * Checks "get/text/update" with no parameters. On success it sets GameTimer's server time from the
 * response's server_time string. The canned dummy reply carries a TextUpdateData section, but this
 * class does not read it, and errors are only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetTextUpdate : ConnectBase
{
    public ConnectGetTextUpdate( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        Connect( scene, "get/text/update", param, proc );
    }

    ~ConnectGetTextUpdate()
    {
        Debug.Log( "~ConnectGetTextUpdate()" );
    }

    protected override void DummyConnect()
    {
        m_response = "{\"data\":{\"TextUpdateData\":{\"version\":\"9aca5a32cfa351b926379a3ac9b517411b1cf78d\",\"is_update\":\"false\"}},\"server_time\":1412848705,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        base.ProcResult(response);
        if(response.result)
        {
            if( response.server_time != null )
            {
                // server_time arrives as a string and is converted with long.Parse before being
                // handed to GameTimer.
                GameTimer.SetServerTime( long.Parse( response.server_time ) );
            }
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
    }
}
