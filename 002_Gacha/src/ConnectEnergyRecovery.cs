/*
 * Requests an energy refresh from "refresh/energy", sending the stored uuid, the current session
 * pair, whether an item is used and a jewel amount. On success, the reply's user status and item
 * data go to their managers.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectEnergyRecovery : ConnectBase
{
	public ConnectEnergyRecovery(MonoBehaviour scene, bool use_item, string consume_num, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// The flag is sent as the literal text "True" or "False". consume_num is sent unchanged
		// under the key consume_jewel.
		request.Add ("use_item", (use_item) ? "True" : "False");
		request.Add ("consume_jewel", consume_num);
		
		Connect(scene, "refresh/energy", request, proc);
	}
	
	~ConnectEnergyRecovery()
	{
		Debug.Log("~ConnectEnergyRecovery()");
	}
	
	protected override void DummyConnect()
	{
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
				
				node = json.GetField("ItemData");
				if(node != null)
					UserHasItemManager.ParseJson(node);
			}
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
