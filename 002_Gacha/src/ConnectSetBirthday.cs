/*
 * Sends the player's birth date to "set/birth/date" with the uuid and session pair. On success it
 * updates user status from the reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectSetBirthday : ConnectBase
{
	public ConnectSetBirthday(MonoBehaviour scene, string date, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// date is sent as the caller formatted it; nothing here checks its form.
		request.Add("birth_date",date);
		
		Connect(scene, "set/birth/date", request, proc);
	}
	
	~ConnectSetBirthday()
	{
		Debug.Log("~ConnectSetBirthday()");
	}
	
	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		
		base.DummyConnect();
	}
	
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);
		
		if (response.result)
		{
			Debug.Log (response.data);
			JsonData json = JsonDataExtensions.ToObject(response.data);
			
			// User status is applied only when the data parses to a value whose JsonType is not
			// None.
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData node = json.GetField("UserStatusData");
				if(node != null)
					UserStatusManager.ParseJson(node);
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
