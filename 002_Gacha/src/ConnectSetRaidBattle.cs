/*
 * Calls "set/raid/battle" with the uuid and session pair. On success it updates user status and
 * passes the reply's data to RaidStatusManager.ParseJsonDiscoverBoss.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectSetRaidBattle : ConnectBase
{
	public ConnectSetRaidBattle(MonoBehaviour scene, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		
		Connect(scene, "set/raid/battle", request, proc);
	}
	~ConnectSetRaidBattle()
	{
		Debug.Log("~ConnectSetRaidBattle()");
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
			JsonData json = JsonDataExtensions.ToObject(response.data);
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData node = json.GetField("UserStatusData");
				if(node != null)
					UserStatusManager.ParseJson(node);
				
				// This call gets the whole data object rather than one field. It runs even when
				// UserStatusData is absent, as long as the data parsed to a value whose JsonType
				// is not None.
				RaidStatusManager.ParseJsonDiscoverBoss(json);
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
