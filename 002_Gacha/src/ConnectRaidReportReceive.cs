/*
 * Fetches a raid report from "receive/raid/report" and applies the rewards in the reply to the
 * player's local data. The constructor sends the session values plus the report id. DummyConnect
 * builds a response string from the stored request, a fixed report list and reward entries from
 * CreateDbgStrJson. ProcResult sends each known field of the data object to the manager that owns
 * it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ConnectRaidReportReceive : ConnectBase
{
	public ConnectRaidReportReceive(MonoBehaviour scene, int report_id, Callback proc)
	{
		Dictionary<string,string> request = new Dictionary<string, string> ();
		request.Add("uuid", PlayerPrefs.GetString("uuid"));
		request.Add("session_id", SessionDataManager.ID());
		request.Add("session_key", SessionDataManager.Key());
		// Only a positive id is sent as digits. Zero or a negative id is sent as an empty string,
		// which DummyConnect later reads back through m_request.
		request.Add ("report_id", ((report_id > 0) ? report_id.ToString() : String.Empty));
		Connect(scene, "receive/raid/report", request, proc);
	}
	
	~ConnectRaidReportReceive()
	{
		Debug.Log("~" + GetType().Name + "()");
	}
	
	protected override void DummyConnect()
	{
		// n ends up 0 whenever report_id was sent empty, because int.TryParse fails and sets its
		// out value to 0; str1 then keeps its default.
		int n;
		string str1 = "{},";
		if( int.TryParse (m_request["report_id"], out n) )
		{
			string temp = string.Empty;
			// The body gets n*3 lines holding the numbers 0 up to n*3-1, each followed by a
			// newline. For report id 2 that is six lines, 0 to 5.
			for( int idx = 0, num = n*3; idx < num; idx++)
				temp += (idx.ToString() + "\n");
			// report_at is UtilityFunc.ConvertDateTimeToUnix of now minus n*10000, so for n = 2 it
			// is 20000 lower than the current value. The subject appends n to a fixed prefix.
			str1 = "\"RaidReportData\": {\"report_at\": \"" + (UtilityFunc.ConvertDateTimeToUnix(DateTime.Now)-n*10000) + "\", \"subject\": \"タイトル" + n + "\", \"body\": \"" + temp + "\"}";
		}
		// A fixed list of 36 entries with report ids 121 to 156, whose expiration_at rises by
		// 10000 per entry from 1409560000.
		string str2 = "\"RaidReportListData\": [{\"report_id\": \"121\", \"expiration_at\": \"1409560000\", \"is_new\": \"false\", \"subject\": \"タイトル1\"},{\"report_id\": \"122\", \"expiration_at\": \"1409570000\", \"is_new\": \"true\", \"subject\": \"タイトル2\"},{\"report_id\": \"123\", \"expiration_at\": \"1409580000\", \"is_new\": \"false\", \"subject\": \"タイトル3\"},{\"report_id\": \"124\", \"expiration_at\": \"1409590000\", \"is_new\": \"false\", \"subject\": \"タイトル4\"},{\"report_id\": \"125\", \"expiration_at\": \"1409600000\", \"is_new\": \"true\", \"subject\": \"タイトル5\"},{\"report_id\": \"126\", \"expiration_at\": \"1409610000\", \"is_new\": \"true\", \"subject\": \"タイトル6\"},{\"report_id\": \"127\", \"expiration_at\": \"1409620000\", \"is_new\": \"false\", \"subject\": \"タイトル7\"},{\"report_id\": \"128\", \"expiration_at\": \"1409630000\", \"is_new\": \"true\", \"subject\": \"タイトル8\"},{\"report_id\": \"129\", \"expiration_at\": \"1409640000\", \"is_new\": \"false\", \"subject\": \"タイトル9\"},{\"report_id\": \"130\", \"expiration_at\": \"1409650000\", \"is_new\": \"false\", \"subject\": \"タイトル10\"},{\"report_id\": \"131\", \"expiration_at\": \"1409660000\", \"is_new\": \"true\", \"subject\": \"タイトル11\"},{\"report_id\": \"132\", \"expiration_at\": \"1409670000\", \"is_new\": \"true\", \"subject\": \"タイトル12\"},{\"report_id\": \"133\", \"expiration_at\": \"1409680000\", \"is_new\": \"false\", \"subject\": \"タイトル13\"},{\"report_id\": \"134\", \"expiration_at\": \"1409690000\", \"is_new\": \"true\", \"subject\": \"タイトル14\"},{\"report_id\": \"135\", \"expiration_at\": \"1409700000\", \"is_new\": \"false\", \"subject\": \"タイトル15\"},{\"report_id\": \"136\", \"expiration_at\": \"1409710000\", \"is_new\": \"false\", \"subject\": \"タイトル16\"},{\"report_id\": \"137\", \"expiration_at\": \"1409720000\", \"is_new\": \"true\", \"subject\": \"タイトル17\"},{\"report_id\": \"138\", \"expiration_at\": \"1409730000\", \"is_new\": \"true\", \"subject\": \"タイトル18\"},{\"report_id\": \"139\", \"expiration_at\": \"1409740000\", \"is_new\": \"false\", \"subject\": \"タイトル19\"},{\"report_id\": \"140\", \"expiration_at\": \"1409750000\", \"is_new\": \"true\", \"subject\": \"タイトル20\"},{\"report_id\": \"141\", \"expiration_at\": \"1409760000\", \"is_new\": \"false\", \"subject\": \"タイトル21\"},{\"report_id\": \"142\", \"expiration_at\": \"1409770000\", \"is_new\": \"false\", \"subject\": \"タイトル22\"},{\"report_id\": \"143\", \"expiration_at\": \"1409780000\", \"is_new\": \"true\", \"subject\": \"タイトル23\"},{\"report_id\": \"144\", \"expiration_at\": \"1409790000\", \"is_new\": \"true\", \"subject\": \"タイトル24\"},{\"report_id\": \"145\", \"expiration_at\": \"1409800000\", \"is_new\": \"false\", \"subject\": \"タイトル25\"},{\"report_id\": \"146\", \"expiration_at\": \"1409810000\", \"is_new\": \"true\", \"subject\": \"タイトル26\"},{\"report_id\": \"147\", \"expiration_at\": \"1409820000\", \"is_new\": \"false\", \"subject\": \"タイトル27\"},{\"report_id\": \"148\", \"expiration_at\": \"1409830000\", \"is_new\": \"false\", \"subject\": \"タイトル28\"},{\"report_id\": \"149\", \"expiration_at\": \"1409840000\", \"is_new\": \"true\", \"subject\": \"タイトル29\"},{\"report_id\": \"150\", \"expiration_at\": \"1409850000\", \"is_new\": \"true\", \"subject\": \"タイトル30\"},{\"report_id\": \"151\", \"expiration_at\": \"1409860000\", \"is_new\": \"false\", \"subject\": \"タイトル31\"},{\"report_id\": \"152\", \"expiration_at\": \"1409870000\", \"is_new\": \"true\", \"subject\": \"タイトル32\"},{\"report_id\": \"153\", \"expiration_at\": \"1409880000\", \"is_new\": \"false\", \"subject\": \"タイトル33\"},{\"report_id\": \"154\", \"expiration_at\": \"1409890000\", \"is_new\": \"false\", \"subject\": \"タイトル34\"},{\"report_id\": \"155\", \"expiration_at\": \"1409900000\", \"is_new\": \"true\", \"subject\": \"タイトル35\"},{\"report_id\": \"156\", \"expiration_at\": \"1409910000\", \"is_new\": \"true\", \"subject\": \"タイトル36\"}]";
		// The reward entries come from the same n, so an empty report_id yields the rewards for id
		// 0.
		string str3 = CreateDbgStrJson(n);
		// The three fragments are joined with commas inside the data object, next to server_time
		// and a result of "true", before the base class is called.
		m_response = "{\"server_time\":" + UtilityFunc.ConvertDateTimeToUnix(DateTime.Now) + ",\"result\":\"true\",\"data\":{" + str1 + "," + str2 + "," + str3 + "}}}";
		base.DummyConnect();
	}
	
	protected override void ProcResult(ResponseData response)
	{
		// The base call runs first. The field handling below only happens when the response
		// reports success.
		base.ProcResult(response);
		
		if (response.result)
		{
			JsonData json = JsonDataExtensions.ToObject(response.data);
			// Field handling is skipped when ToObject gives null or a value whose JsonType is
			// None.
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData node = json.GetField("UserStatusData");
				if(node != null)
					UserStatusManager.ParseJson(node);
				
				// Each collection manager gets false, false here, while ConnectReceivePresent
				// passes true, true for the same fields. A field absent from the reply leaves its
				// manager untouched.
				node = json.GetField("PilotData");
				if(node != null)
					UserHasPilotManager.ParseJson(node, false, false);
				
				node = json.GetField("TagData");
				if(node != null)
					UserHasDogtagManager.ParseJson(node, false, false);
				
				node = json.GetField("RobotDesignData");
				if(node != null)
					UserHasTrailPlanManager.ParseJson(node, false, false);
				
				node = json.GetField("RobotData");
				if(node != null)
					UserHasTrailKriegerManager.ParseJson(node, false, false);
				
				node = json.GetField("PartsData");
				if(node != null)
					UserHasPartsManager.ParseJson(node, false, false);
				
				node = json.GetField("TipData");
				if(node != null)
					UserHasChipManager.ParseJson(node, false, false);
				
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
		}
		else
		{
			if(response.error != null)
				Debug.Log("error:" + response.error);
		}
	}
	
	/// <summary>
	/// Builds the "ReceiveRaidRewardData" array text for report_id over three slots. Each slot
	/// picks a reward kind from (report_id + slot) % 17 + 1 and is written as one JSON object. For
	/// report_id 0 the kinds are 1, 2 and 3: a pilot (id 1, rarity 1, level 1), a design_robot_id
	/// of 1 and a robot (id 1, level 1, quantity 1).
	/// </summary>
	public static string CreateDbgStrJson(int report_id)
	{
		string str = "\"ReceiveRaidRewardData\":[";
		for (int ii = 0, num = 3; ii < num; ii++) {
			List<string> list = new List<string>();
			// For a non-negative report_id, val lies in 1 to 17 because the modulo is taken before
			// adding one.
			var val = (report_id + ii) % 17 + 1;
			switch (val) {
				case 9: {
						list.Add("\"jewel\":\"" + report_id.ToString() + "\"");
						break;
					}
				case 1: {
						list.Add("\"pilot_id\":\"" + ((report_id % 50) + 1).ToString() + "\"");
						list.Add("\"pilot_rarity\":\"" + ((report_id % 6) + 1).ToString() + "\"");
						// The level is report_id*6 modulo ten times the rarity, plus one. For
						// report_id 7 the rarity is 2 and the level is 42 % 20 + 1 = 3.
						list.Add("\"pilot_level\":\"" + (((report_id * 6) % ((report_id % 6 + 1) * 10)) + 1).ToString() + "\"");
						
						break;
					}
				case 3: {
						list.Add("\"robot_id\":\"" + ((report_id % 50) + 1).ToString() + "\"");
						list.Add("\"robot_level\":\"" + (((report_id * 6) % 20) + 1).ToString() + "\"");
						list.Add("\"robot_quantity\":\"" + ((1)).ToString() + "\"");
						
						break;
					}
				case 2: {
						list.Add("\"design_robot_id\":\"" + ((report_id % 50) + 1).ToString() + "\"");
						break;
					}
				case 4: {
						// The parts id adds (report_id % 4 + 1) * 10000 to the base id. report_id
						// 3 lands on kind 4 in the first slot and gives id 40004 with quantity 4.
						list.Add("\"robot_parts_id\":\"" + ((report_id % 50) + 1 + (report_id % 4 + 1) * 10000).ToString() + "\"");
						list.Add("\"robot_parts_quantity\":\"" + ((report_id % 20 + 1)).ToString() + "\"");
						break;
					}
				case 5: {
						list.Add("\"custom_tip_id\":\"" + ((report_id % 15) + 1) + "\"");
						list.Add("\"custom_tip_quantity\":\"" + ((report_id)).ToString() + "\"");
						break;
					}
				case 6: {
						list.Add("\"dog_tag_id\":\"" + ((report_id % 15) + 1) + "\"");
						list.Add("\"dog_tag_quantity\":\"" + ((report_id)).ToString() + "\"");
						break;
					}
				// Four kind values share the item entry, so items come up more often than any
				// other single kind.
				case 7:
				case 8:
				case 13:
				case 14: {
						list.Add("\"item_id\":\"" + ((report_id % 17) + 1) + "\"");
						list.Add("\"item_quantity\":\"" + ((report_id)).ToString() + "\"");
						break;
					}
				case 10: {
						list.Add("\"money\":\"" + ((report_id % 17) + 1) + "\"");
						list.Add("\"item_quantity\":\"" + ((report_id)).ToString() + "\"");
						break;
					}
				case 15: {
						list.Add("\"score\":\"" + ((report_id % 17) + 1) + "\"");
						list.Add("\"item_quantity\":\"" + (((report_id + 1) * 1000)).ToString() + "\"");
						break;
					}
				// Kinds 11, 12, 16 and 17 have no case. continue skips the slot entirely, writing
				// neither an object nor the comma that would have followed it.
				default:
					continue;
			}
			
			str += "{";
			for (int jj = 0, num2 = list.Count; jj < num2; jj++) {
				str += list[jj];
				if (jj + 1 != num2) {
					str += ",";
				}
			}
			str += "}";
			// A comma follows every written slot except the third.
			if (ii + 1 != num) {
				str += ",";
			}
		}
		str += "]";
		return str;
	}
}
