/*
 * Requests raid assist data from "get/raid/assist" for one room. On success it updates user status
 * and then passes RaidItemListData to RaidStatusManager. DummyConnect builds a reply with the
 * current time and an empty RaidAssistData array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LitJson;

//	イベント詳細取得
//
//		送信		void get/raid/assist()
//		返信		Json
//
public class ConnectRaidHelpGet : ConnectBase
{
	public ConnectRaidHelpGet(MonoBehaviour scene, int raid_id, Callback proc)
	{
		Dictionary<string, string>	parameter	= new Dictionary<string, string>();
		parameter.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameter.Add("session_id",		SessionDataManager.ID());
		parameter.Add("session_key",	SessionDataManager.Key());
		// A raid_id of zero or below sends an empty room_id instead of the number.
		parameter.Add("room_id",		(raid_id > 0) ? raid_id.ToString() : string.Empty);
		base.Connect(scene, "get/raid/assist", parameter, proc);
	}


	//	dtor
	~ConnectRaidHelpGet()
	{Debug.Log("~" + GetType().Name + "()");}

	//	ダミー返信
	protected override void DummyConnect()
	{
		//	返却値
		m_response	= @"{""server_time"":" + UtilityFunc.ConvertDateTimeToUnix(DateTime.Now) + @",""result"":""true"",""data"":{";
		// The dummy reply's data holds only an empty RaidAssistData array, so in dummy mode
		// neither field that ProcResult reads is present.
		m_response	+=		@"""RaidAssistData"":[";
		m_response	+=		@"]}}";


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
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				//	戻り値
				JsonData jWork	= json.GetField("UserStatusData");
				if(jWork != null)
				{
					UserStatusManager.ParseJson(jWork, true);
				}

				//	アイテム検索データ
				JsonData jraid_item	= json.GetField("RaidItemListData");
				// Unlike UserStatusData, this field's GetField result goes to the manager without
				// a null check, so the manager receives whatever GetField returns when the field
				// is missing.
				RaidStatusManager.ParseJsonRaidItemList(jraid_item);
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
