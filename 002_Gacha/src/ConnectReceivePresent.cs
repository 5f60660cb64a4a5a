/*
 * Claims a present through "receive/present" by present_id. On success it applies everything the
 * reply carries: user status, the present list, each owned-collection field and the dictionary
 * fields.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectReceivePresent : ConnectBase
{
	public ConnectReceivePresent(MonoBehaviour scene, string present_id, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		request.Add ("present_id", present_id);
		Connect(scene, "receive/present", request, proc);
	}
	
	~ConnectReceivePresent()
	{
		Debug.Log("~ConnectReceivePresent()");
	}
	
	protected override void DummyConnect()
	{
		// The fixed reply carries only server_time and result, with no data object.
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		
		base.DummyConnect();
	}
	
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);
		
		if (response.result)
		{
			JsonData json = JsonDataExtensions.ToObject(response.data);
			
			JsonData node = json.GetField("UserStatusData");
			if(node != null)
				UserStatusManager.ParseJson(node);
			
			// Of the requests in this document, only this one handles PresentListData, passing the
			// reply's list to PresentDataManager.
			node = json.GetField("PresentListData");
			if(node != null)
				PresentDataManager.ParseJson(node);
			
			// Every owned-collection manager gets true, true here. The raid report handler uses
			// false, false, and sell, convert and fusion use false, true.
			node = json.GetField("PilotData");
			if(node != null)
				UserHasPilotManager.ParseJson(node, true, true);
			
			node = json.GetField("TagData");
			if(node != null)
				UserHasDogtagManager.ParseJson(node, true, true);
			
			node = json.GetField("RobotDesignData");
			if(node != null)
				UserHasTrailPlanManager.ParseJson(node, true, true);
			
			node = json.GetField("RobotData");
			if(node != null)
				UserHasTrailKriegerManager.ParseJson(node, true, true);
			
			node = json.GetField("PartsData");
			if(node != null)
				UserHasPartsManager.ParseJson(node, true, true);
			
			node = json.GetField("TipData");
			if(node != null)
				UserHasChipManager.ParseJson(node, true, true);
			
			// ItemData and the dictionary fields take no flags. The last two dictionaries are
			// reached through an Instance member.
			node = json.GetField("ItemData");
			if(node != null)
				UserHasItemManager.ParseJson(node);
			
			node = json.GetField("PilotDictionary");
			if(node != null)
				UserHasPilotDictionaryManager.ParseJson(node);
			
			node = json.GetField("RobotDictionary");
			if(node != null)
				UserHasTrailDictionaryManager.ParseJson(node);
			
			node = json.GetField("RobotPartsDictionary");
			if(node != null)
				UserHasPartsDictionaryManager.Instance.ParseJson(node);
			
			node = json.GetField("CustomTipDictionary");
			if(node != null)
				UserHasChipDictionaryManager.Instance.ParseJson(node);
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
}
