/*
 * Requests the home screen data from "get/home" with the stored uuid and the current session id
 * and key. On a successful result it converts the data to JSON and hands each section to its
 * manager: user status, raid open data and short messages, each only when present. The raid boss
 * encounter parse always gets the whole data object. A failed result with an error is only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetHomeInfo : ConnectBase
{
    public ConnectGetHomeInfo( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
        param.Add( "session_id", SessionDataManager.ID() );
        param.Add( "session_key", SessionDataManager.Key() );
        Connect( scene, "get/home", param, proc );
    }

    /// <summary>
    /// The finalizer only writes a log line, so the collection of finished request objects can be
    /// traced.
    /// </summary>
    ~ConnectGetHomeInfo()
    {
        Debug.Log( "~ConnectGetHomeInfo()" );
    }

    protected override void DummyConnect()
    {
        // This canned reply holds only a server time and a true result, with no data section, so
        // in dummy mode there are no sections to parse.
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        // Base handling runs first, before any manager is updated from the payload.
        base.ProcResult(response);
        if (response.result)
        {
            JsonData data = response.data.ToObject();
            // No GetField call below is reached when the converted data is null or has no JSON
            // type.
            if( data != null && data.GetJsonType() != JsonType.None )
            {
                JsonData user_status = data.GetField( "UserStatusData" );
                if( user_status != null )
                {
                    UserStatusManager.ParseJson( user_status, true );
                }

                // ConnectInit applies this same RaidOpenData section too, but after its encounter
                // parse rather than before it.
                JsonData register_raid = data.GetField( "RaidOpenData" );
                if( register_raid != null )
                {
                    RaidStatusManager.ParseJsonOpenData( register_raid );
                }

                // レイドボス遭遇状況をパースする
                RaidStatusManager.ParseJsonDiscoverBoss(data);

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
