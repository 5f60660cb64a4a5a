/*
 * Asks "robot/produce" to build the robot named by make_robot_id. It then applies user status,
 * owned robots, owned parts and the robot dictionary from the reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectRobotProduce : ConnectBase
{
	public ConnectRobotProduce(MonoBehaviour scene, string make_robot_id, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string>();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add("robot_id", make_robot_id);
		
		Connect(scene, "robot/produce", request, proc);
	}
	
	~ConnectRobotProduce()
	{
		Debug.Log("~ConnectRobotProduce()");
	}
	
	protected override void DummyConnect()
	{
		// The fixed reply holds only server_time and result.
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
			// RobotData gets true, true here, the flags ConnectReceivePresent uses. PartsData
			// keeps the false, true that convert and sell use.
			if(node != null)
				UserHasTrailKriegerManager.ParseJson(node, true, true);
			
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
