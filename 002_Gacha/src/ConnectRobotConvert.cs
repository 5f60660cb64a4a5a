/*
 * Sends a robot conversion to "robot/convert", using a request built by the caller plus the uuid
 * and session pair. It then updates user status, owned robots, owned parts and the robot
 * dictionary from the reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectRobotConvert : ConnectBase
{
	public ConnectRobotConvert(MonoBehaviour scene, Dictionary<string,string> request, Callback proc)
	{
		// The caller's dictionary is changed in place, and Dictionary.Add throws if it already
		// holds uuid, session_id or session_key, so callers must leave those keys out.
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		Connect(scene, "robot/convert", request, proc);
	}
	
	~ConnectRobotConvert()
	{
		Debug.Log("~ConnectRobotConvert()");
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
			if(node != null)
				UserHasTrailKriegerManager.ParseJson(node, false, true);
			
			node = json.GetField("PartsData");
			if(node != null)
				UserHasPartsManager.ParseJson(node, false, true);
			
			node = json.GetField("RobotDictionary");
			if(node != null)
				UserHasTrailDictionaryManager.ParseJson(node);
			
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
