/*
 * Sends a skipped raid battle to "get/raid/battle/skip/damage". The request carries the room,
 * attack type, team and consumed item along with uuid and session credentials. On success it
 * refreshes only user status from the reply. The canned dummy reply holds a FieldItemData list of
 * drops, but ProcResult reads only UserStatusData, so those drop entries are not parsed here. An
 * error result is only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetRaidAutoBattleDamage : ConnectBase
{
	/// <summary>
	/// mission_id is sent under the room_id key, and select_team is expected zero-based from the
	/// caller.
	/// </summary>
	public ConnectGetRaidAutoBattleDamage( MonoBehaviour scene, int mission_id, string atkType, int select_team, string itemId, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "uuid", PlayerPrefs.GetString( "uuid" ));
		param.Add( "session_id", SessionDataManager.ID() );
		param.Add( "session_key", SessionDataManager.Key() );
		param.Add( "room_id", mission_id.ToString() );
		param.Add( "attack_type", atkType );
		// Example: select_team 2 goes out as team_index "3".
		param.Add( "team_index", (select_team+1).ToString() );					// 0スタートになっているので、プラスして１スタートにする
		// itemId is added exactly as given, with no conversion or check before sending.
		param.Add( "consume_item_id", itemId );
		Connect( scene, "get/raid/battle/skip/damage", param, proc );
	}

	~ConnectGetRaidAutoBattleDamage()
	{
		Debug.Log( "~ConnectGetRaidAutoBattleDamage()" );
	}

	protected override void DummyConnect()
	{
		// 通常ドロップ
		m_response = "{\"data\":{\"FieldItemData\":[{\"enemy_index\":\"1\",\"item_box_rank_id\":\"2\",\"exp\":\"0\",\"money\":\"0\",\"jewel\":\"0\",\"pilot_id\":\"-1\",\"pilot_rarity\":\"0\",\"pilot_level\":\"0\",\"pilot_exp\":\"0\",\"robot_id\":\"2\",\"robot_level\":\"1\",\"robot_quantity\":\"1\",\"design_robot_id\":\"-1\",\"robot_parts_id\":\"-1\",\"robot_parts_quantity\":\"0\",\"custom_tip_id\":\"-1\",\"custom_tip_quantity\":\"0\",\"dog_tag_id\":\"-1\",\"dog_tag_quantity\":\"0\",\"item_id\":\"-1\",\"item_quantity\":\"0\"},{\"enemy_index\":\"1\",\"item_box_rank_id\":\"2\",\"exp\":\"0\",\"money\":\"0\",\"jewel\":\"0\",\"pilot_id\":\"-1\",\"pilot_rarity\":\"0\",\"pilot_level\":\"0\",\"pilot_exp\":\"0\",\"robot_id\":\"2\",\"robot_level\":\"1\",\"robot_quantity\":\"1\",\"design_robot_id\":\"-1\",\"robot_parts_id\":\"-1\",\"robot_parts_quantity\":\"0\",\"custom_tip_id\":\"-1\",\"custom_tip_quantity\":\"0\",\"dog_tag_id\":\"-1\",\"dog_tag_quantity\":\"0\",\"item_id\":\"-1\",\"item_quantity\":\"0\"}]},\"server_time\":1381236630,\"result\":\"true\"}";
		// The canned reply set above holds two FieldItemData entries with identical fields. It is
		// handed to the base only after m_response has been set.
		base.DummyConnect();
	}

	// response is an http json.
	protected override void ProcResult( ResponseData response )
	{
		base.ProcResult(response);
		if(response.result)
		{
		 	var data = response.data.ToObject();
			// User status is read only when the converted data exists and has a JSON type.
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData user_status = data.GetField( "UserStatusData" );
				if( user_status != null )
				{
					UserStatusManager.ParseJson(user_status,true);
				}
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:" + response.error);
		}
	}
}
