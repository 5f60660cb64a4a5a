/*
 * Posts to "send/log" with only the stored uuid and no session values, then applies user status
 * from a successful reply.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectSendLog : ConnectBase
{
	/// <summary>
	/// proc defaults to null, so callers may leave out the completion callback.
	/// </summary>
	public ConnectSendLog(MonoBehaviour scene, Callback proc = null)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		
		Connect(scene, "send/log", request, proc);
	}
	
	~ConnectSendLog()
	{
		Debug.Log("~ConnectSendLog()");
	}
	
	protected override void DummyConnect()
	{
		// No canned response is set here; DummyConnect just calls the base class.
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
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
