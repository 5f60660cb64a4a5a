/*
 * Loads the raid battle menu from "get/raid/battle/menu" with uuid and session credentials. On
 * success it refreshes user status when present. It then always runs the boss encounter parse on
 * the whole data object and passes the RaidItemListData field to RaidStatusManager. An error
 * result is only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetRaidMenu : ConnectBase
{
    public ConnectGetRaidMenu( MonoBehaviour scene, Callback proc )
    {
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
        param.Add( "session_id", SessionDataManager.ID() );
        param.Add( "session_key", SessionDataManager.Key() );
        Connect( scene, "get/raid/battle/menu", param, proc );
    }

    ~ConnectGetRaidMenu()
    {
        Debug.Log( "~ConnectGetRaidMenu()" );
    }

    protected override void DummyConnect()
    {
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }

    // response is an http json.
    protected override void ProcResult( ResponseData response )
    {
        // The base handles the response first, before anything below runs.
        base.ProcResult(response);

        if(response.result)
        {
         	var data = response.data.ToObject();
            if( data != null && data.GetJsonType() != JsonType.None )
            {
                JsonData user_status = data.GetField( "UserStatusData" );
                if( user_status != null )
                {
                    UserStatusManager.ParseJson(user_status,true);
                }

                // レイドボス遭遇状況をパースする
                RaidStatusManager.ParseJsonDiscoverBoss(data);

                // レイドアイテム取得
                JsonData data_raid = data.GetField( "RaidItemListData" );
                // This field is passed on without a null check, so ParseJsonRaidItemList receives
                // whatever GetField returns for it, including when the field is missing.
                RaidStatusManager.ParseJsonRaidItemList(data_raid);

            }
        }
        else if (response.error != null)
        {
            Debug.Log("error:"+response.error);
        }
    }
}
