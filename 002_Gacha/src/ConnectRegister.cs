/*
 * Registers the player through "register" with a request built by the caller. On success it copies
 * every field of the reply's RegisterData object into PlayerPrefs.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectRegister : ConnectBase
{
	public ConnectRegister(MonoBehaviour scene,Dictionary<string,string> request, Callback proc)
	{
		// Unlike the other requests here, no uuid or session values are added; the caller's
		// dictionary is sent as given.
		Connect(scene, "register", request, proc);
	}
	
	~ConnectRegister()
	{
		Debug.Log("~ConnectRegister()");
	}
	
	protected override void DummyConnect()
	{
		m_response = "{\"data\":{\"RegisterData\":{\"uuid\":\"00000000-0000-0000-0000-000000000001\",\"password\":\"00000000-0000-0000-0000-000000000002\",\"application_id\":\"00000000-0000-0000-0000-000000000003\"}},\"server_time\":1381231817,\"result\":\"true\"}\"data\":{\"RegisterData\":{\"uuid\":\"00000000-0000-0000-0000-000000000001\",\"password\":\"00000000-0000-0000-0000-000000000002\",\"application_id\":\"00000000-0000-0000-0000-000000000003\"}},\"server_time\":1381231817,\"result\":\"true\"}";
		
		base.DummyConnect();
	}
	
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);
		
		if (response.result)
		{
			JsonData json = JsonDataExtensions.ToObject(response.data);
			JsonData registerData = json.GetField("RegisterData");
			if(registerData != null)
			{
				Debug.Log("RegisterData:" + registerData.ToJson());
				
				int nRegisterSize = registerData.Count;
				
				foreach(var key in registerData.Keys)
				{
					JsonData val = registerData[key];
					
					Debug.Log("key:" + key + " val:" + val.ToString());
					// Each value is stored in its JsonData string form under the reply's own key.
					// A "uuid" key written here is what the other requests read back with
					// PlayerPrefs.GetString("uuid").
					PlayerPrefs.SetString(key, val.ToString());
				}
				// Save writes all the stored keys to disk in one call, after the loop.
				PlayerPrefs.Save();
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
