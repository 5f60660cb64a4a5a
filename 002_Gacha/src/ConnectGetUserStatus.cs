/*
 * Sends only the stored uuid to "get/user/status", with no session values. On success it stores
 * the returned session id and key through SessionDataManager.Set, then applies UserStatusData. The
 * other requests in these files send the values from this same manager through ID() and Key().
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetUserStatus : ConnectBase
{
	public ConnectGetUserStatus( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		Connect( scene, "get/user/status", param, proc );
	}

	~ConnectGetUserStatus()
	{
		Debug.Log( "~ConnectGetUserStatus()" );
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
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData session_data = data.GetField( "SessionData" );
				if( session_data != null )
				{
					JsonData session_id  = session_data.GetField( "session_id" );
					JsonData session_key = session_data.GetField( "session_key" );
					// Both values are converted with ToString and set in one call, so the stored
					// id and key come from the same response.
					SessionDataManager.Set(session_id.ToString(), session_key.ToString());
				}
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
