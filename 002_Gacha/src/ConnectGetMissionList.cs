/*
 * Posts to "get/mission/list" with the stored uuid and session credentials. On success it applies
 * only the UserStatusData and ShortMessageData sections, each when present. Unlike most of these
 * requests, it leaves early on missing data instead of nesting the parsing in a block. An error
 * result is only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetMissionList : ConnectBase
{
    public ConnectGetMissionList( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
        param.Add( "session_id", SessionDataManager.ID() );
        param.Add( "session_key", SessionDataManager.Key() );
        Connect( scene, "get/mission/list", param, proc );
    }

    ~ConnectGetMissionList()
    {
        Debug.Log( "~ConnectGetMissionList()" );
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
            // The early return leaves every manager untouched when the payload is null or
            // typeless.
            if( data == null || data.GetJsonType() == JsonType.None )
            {
                return;
            }
            JsonData user_status = data.GetField( "UserStatusData" );
            if( user_status != null )
            {
                // The second argument is true in every UserStatusManager.ParseJson call in these
                // requests.
                UserStatusManager.ParseJson( user_status, true );
            }
            // Short messages are applied after user status, in the same order used by the home and
            // short message requests.
            JsonData short_message = data.GetField( "ShortMessageData" );
            if( short_message != null )
            {
                ShortMessageManager.ParseJson( short_message );
            }
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
    }
}
