/*
 * Sends a robot fusion to "robot/fusion" with the caller's request plus the uuid and session pair.
 * A successful reply refreshes only user status and the owned robot list.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectRobotFusion : ConnectBase
{
	public ConnectRobotFusion(MonoBehaviour scene, Dictionary<string,string> request, Callback proc)
	{
		// These Add calls change the caller's dictionary and throw if any of the three keys is
		// already present.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect(scene, "robot/fusion", request, proc);
	}
	
	~ConnectRobotFusion()
	{
		Debug.Log("~ConnectRobotFusion()");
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
			
			JsonData node = json.GetField("UserStatusData");
			if(node != null)
				UserStatusManager.ParseJson(node);
			
			node = json.GetField("RobotData");
			// false, true matches the flags that convert and sell use for RobotData.
			if(node != null)
				UserHasTrailKriegerManager.ParseJson(node, false, true);
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
