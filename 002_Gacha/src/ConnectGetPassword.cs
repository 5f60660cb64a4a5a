/*
 * Asks "get/password" for a password and sends no parameters of its own. On success it stores
 * PasswordData.password under the "uuid_password" key in ExternalDataHolder and then saves. Other
 * results only log their error.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetPassword : ConnectBase
{
	public ConnectGetPassword( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		// The dictionary stays empty: no uuid or session values are added, unlike the
		// session-bound requests.
		Connect( scene, "get/password", param, proc );
	}

	~ConnectGetPassword()
	{
		Debug.Log( "~ConnectGetPassword()" );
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
			// レスポンスをjson化
		 	var data = response.data.ToObject();
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData password_data = data.GetField( "PasswordData" );
				if( password_data != null )
				{
					JsonData password = password_data.GetField( "password" );
					// SetParam comes first and Save second, so the saved state includes the new
					// value.
					ExternalDataHolder.SetParam("uuid_password",password.ToString());
					ExternalDataHolder.Save();
				}
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
