/*
 * Sells owned robots, parts and custom tips through "sell", sending one id string for each kind
 * together with the session values. A successful reply refreshes user status and the owned robot,
 * parts and tip lists.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectSell : ConnectBase
{
	public ConnectSell(MonoBehaviour scene, string user_has_robot_id, string user_has_robot_parts_id, string user_has_custom_tip_id, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// All three ids are always added, so a caller selling one kind still has to pass values
		// for the other two.
		request.Add("user_has_robot_id", user_has_robot_id);
		request.Add("user_has_robot_parts_id", user_has_robot_parts_id);
		request.Add("user_has_custom_tip_id", user_has_custom_tip_id);
		
		Connect(scene, "sell", request, proc);
	}
	
	~ConnectSell()
	{
		Debug.Log("~ConnectSell()");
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
			// Field handling runs only when the data parses to a value whose JsonType is not None.
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData node = json.GetField("UserStatusData");
				if(node != null)
					UserStatusManager.ParseJson(node);
				
				node = json.GetField("RobotData");
				if(node != null)
					UserHasTrailKriegerManager.ParseJson(node, false, true);
				
				node = json.GetField("PartsData");
				if(node != null)
					UserHasPartsManager.ParseJson(node, false, true);
				
				node = json.GetField("TipData");
				if(node != null)
					UserHasChipManager.ParseJson(node, false, true);
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error + " error_code:" + response.error_code);
		}
	}
}
