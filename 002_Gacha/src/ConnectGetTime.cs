/*
 * Fetches the server time from "get/time" with uuid and session credentials. proc defaults to
 * null, so the request can be made without a callback. On success it sets GameTimer's server time
 * when present, then applies UserStatusData if the data and that section exist. Errors are only
 * logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetTime : ConnectBase
{
	public ConnectGetTime( MonoBehaviour scene, Callback proc = null )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		param.Add( "session_id", SessionDataManager.ID() );
		param.Add( "session_key", SessionDataManager.Key() );
		Connect( scene, "get/time", param, proc );
	}

	~ConnectGetTime()
	{
		Debug.Log( "~ConnectGetTime()" );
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
			// The time is set before the data check, so it updates even when the response has no
			// data section.
			if( response.server_time != null )
			{
				GameTimer.SetServerTime( long.Parse( response.server_time ) );
			}

			var data = response.data.ToObject();
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData user_status = data.GetField( "UserStatusData" );
				if( user_status != null )
				{
					UserStatusManager.ParseJson( user_status, true );
				}
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
