/*
 * Sends the raid battle start request to "raid/battle/start" with the room, attack type, team and
 * consumed item. On a successful reply it updates user status from UserStatusData and does nothing
 * else with the reply. On failure it only logs. DummyConnect supplies a fixed FieldItemData reply
 * with two entries.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class ConnectRaidBattleStart : ConnectBase
{
	//	戦闘開始
	//
	public ConnectRaidBattleStart(MonoBehaviour scene, int mission_id, string atkType, int select_team, string itemId, Callback proc)
	{
		Dictionary<string, string>	parameters	= new Dictionary<string, string>();
		parameters.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameters.Add("session_id",	SessionDataManager.ID());
		parameters.Add("session_key",	SessionDataManager.Key());
		parameters.Add("room_id",		mission_id.ToString());
		parameters.Add("attack_type",	atkType);
		// select_team is counted from zero on this side and sent counted from one, so select_team
		// 0 goes out as "1".
		parameters.Add("team_index",	(select_team+1).ToString());
		// itemId is passed through exactly as given, with no conversion.
		parameters.Add("consume_item_id", itemId);
		base.Connect(scene, "raid/battle/start", parameters, proc);
	}

	//	dtor
	~ConnectRaidBattleStart()
	{Debug.Log("~ConnectRaidBattleStart()");}

	//	ダミー返信
	protected override void DummyConnect()
	{
		//	返却値
		m_response = @"{""data"":{""FieldItemData"":[{""enemy_index"":""1"",""item_box_rank_id"":""2"",""exp"":""0"",""money"":""0"",""jewel"":""0"",""pilot_id"":""-1"",""pilot_rarity"":""0"",""pilot_level"":""0"",""pilot_exp"":""0"",""robot_id"":""2"",""robot_level"":""1"",""robot_quantity"":""1"",""design_robot_id"":""-1"",""robot_parts_id"":""-1"",""robot_parts_quantity"":""0"",""custom_tip_id"":""-1"",""custom_tip_quantity"":""0"",""dog_tag_id"":""-1"",""dog_tag_quantity"":""0"",""item_id"":""-1"",""item_quantity"":""0""},{""enemy_index"":""1"",""item_box_rank_id"":""2"",""exp"":""0"",""money"":""0"",""jewel"":""0"",""pilot_id"":""-1"",""pilot_rarity"":""0"",""pilot_level"":""0"",""pilot_exp"":""0"",""robot_id"":""2"",""robot_level"":""1"",""robot_quantity"":""1"",""design_robot_id"":""-1"",""robot_parts_id"":""-1"",""robot_parts_quantity"":""0"",""custom_tip_id"":""-1"",""custom_tip_quantity"":""0"",""dog_tag_id"":""-1"",""dog_tag_quantity"":""0"",""item_id"":""-1"",""item_quantity"":""0""}]},""server_time"":1381236630,""result"":""true""}";

		//	ここに来るということは
		//	已に受領済みと言う事と判断して
		//	通信は行わず成功として処理する
		base.DummyConnect();
	}

	//	通信終了後の処理
	protected override void ProcResult(ResponseData response)
	{
		//	呼び出しもとの終了時処理を呼び出しておく
		base.ProcResult(response);

		//	返答解析
		if(response.result == true)
		{
			//	返信解析
			JsonData	json	= response.data.ToObject();
			// The guard skips field reads when data converted to null or to an untyped JsonData
			// (JsonType.None).
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				//	戻り値
				JsonData jWork	= json.GetField("UserStatusData");
				if(jWork != null)
				{
					// The second argument is false here, unlike the other raid calls, which pass
					// true.
					UserStatusManager.ParseJson(jWork, false);
				}
			}
		}
		else
		{
			//	エラー詳細表示
			if(response.error != null)
			{Debug.Log("error:" + response.error);}
		}
	}
}
