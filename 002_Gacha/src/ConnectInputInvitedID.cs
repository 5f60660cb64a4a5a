/*
 * Submits an inviter's user id to "invited" with uuid and session credentials. On success it logs
 * the raw data and applies UserStatusData from the converted JSON when that section is present. A
 * failed result logs its error.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectInputInvitedID : ConnectBase
{
	public ConnectInputInvitedID( MonoBehaviour scene, string invite_user_id, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		param.Add( "session_id", SessionDataManager.ID() );
		param.Add( "session_key", SessionDataManager.Key() );
		// invite_user_id is added as given, with no format check before sending.
		param.Add( "invite_user_id", invite_user_id );
		Connect( scene, "invited", param, proc );
	}

	~ConnectInputInvitedID()
	{
		Debug.Log( "~ConnectInputInvitedID()" );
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
			// The raw data is logged before conversion, so the reply is visible even without a
			// UserStatusData section.
			Debug.Log(response.data);
		 	var data = response.data.ToObject();
		 	JsonData user_status = data.GetField( "UserStatusData" );
			if( user_status != null )
			{
				UserStatusManager.ParseJson( user_status, true );
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
