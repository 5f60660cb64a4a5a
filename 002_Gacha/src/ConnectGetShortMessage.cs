/*
 * Fetches short messages from "get/short/message" with uuid and session credentials. On a
 * successful result the data is converted to JSON and checked for null and for a missing type.
 * UserStatusData then goes to UserStatusManager and ShortMessageData goes to ShortMessageManager,
 * each only when present. A failed result logs the error.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetShortMessage : ConnectBase
{
    public ConnectGetShortMessage( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
        param.Add( "session_id", SessionDataManager.ID() );
        param.Add( "session_key", SessionDataManager.Key() );
        Connect( scene, "get/short/message", param, proc );
    }

    ~ConnectGetShortMessage()
    {
        Debug.Log( "~ConnectGetShortMessage()" );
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
            // Both sections are skipped when the converted data is null or has JsonType.None.
            if( data != null && data.GetJsonType() != JsonType.None )
            {
                JsonData user_status = data.GetField( "UserStatusData" );
                if( user_status != null )
                {
                    UserStatusManager.ParseJson( user_status, true );
                }

                // Short messages are applied after user status has been refreshed.
                JsonData short_message = data.GetField( "ShortMessageData" );
                if( short_message != null )
                {
                    ShortMessageManager.ParseJson( short_message );
                }
            }
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
    }
}
