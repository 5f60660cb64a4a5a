/*
 * Queries "get/raid/boss/status" for one room with uuid and session credentials. On success it
 * applies only the UserStatusData section. On failure it logs any error. No boss-specific section
 * is parsed in this class.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetRaidBossStatus : ConnectBase
{
	public ConnectGetRaidBossStatus( MonoBehaviour scene, string room_id, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		param.Add( "session_id", SessionDataManager.ID() );
		param.Add( "session_key", SessionDataManager.Key() );
		// room_id is taken as a string and sent unchanged, whereas the skip-damage request
		// converts an int id.
		param.Add( "room_id", room_id );
		Connect( scene, "get/raid/boss/status", param, proc );
	}

	~ConnectGetRaidBossStatus()
	{
		Debug.Log( "~ConnectGetRaidBossStatus()" );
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
		if(response.result)
		{
		 	var data = response.data.ToObject();
			// Both the null check and the JsonType.None check must pass before any field is read.
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData user_status = data.GetField( "UserStatusData" );
				if( user_status != null )
				{
					UserStatusManager.ParseJson(user_status,true);
				}
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
