/*
 * Fetches the present list from "get/present/list" with uuid and session credentials. On success
 * the UserStatusData section goes to UserStatusManager and the PresentListData section goes to
 * PresentDataManager. Each section is skipped when its field is absent, and an error result is
 * only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetPresentList : ConnectBase
{
    public ConnectGetPresentList( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
        param.Add( "session_id", SessionDataManager.ID() );
        param.Add( "session_key", SessionDataManager.Key() );
        Connect( scene, "get/present/list", param, proc );
    }

    ~ConnectGetPresentList()
    {
        Debug.Log( "~ConnectGetPresentList()" );
    }

    protected override void DummyConnect()
    {
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        base.ProcResult(response);
        if (response.result)
        {
            JsonData data = response.data.ToObject();
            JsonData user_status = data.GetField( "UserStatusData" );
            if( user_status != null )
            {
                UserStatusManager.ParseJson( user_status, true );
            }
            // The whole PresentListData section is passed as one JsonData value, after user status
            // has been applied.
            JsonData present_list = data.GetField( "PresentListData" );
            if( present_list != null )
            {
                PresentDataManager.ParseJson( present_list );
            }
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
    }
}
