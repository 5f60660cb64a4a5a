/*
 * Deletes one raid report through "delete/raid/report". On success the reply's UserStatusData, if
 * present, updates user status. Unlike the sibling raid calls, a failed reply is not logged.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

//	ログ削除
//
//		送信	BOOL delete/raid/report()
//		返信	Json
//
public class ConnectRaidReportDelete : ConnectBase
{
	//	ctor
	public ConnectRaidReportDelete(MonoBehaviour scene, int report_id, Callback proc)
	{
		//	通信パラメータ生成
		Dictionary<string, string> parameters = new Dictionary<string, string> ();

		parameters.Add ("uuid",			PlayerPrefs.GetString ("uuid"));
		parameters.Add ("session_id",		SessionDataManager.ID ());
		parameters.Add ("session_key",		SessionDataManager.Key ());
		// A report_id of zero or below is sent as an empty string.
		parameters.Add ("report_id",		(report_id > 0) ? report_id.ToString() : string.Empty);

		//	設定->送信データ保存
		base.Connect (scene, "delete/raid/report", parameters, proc);
	}

	//	dtor
	~ConnectRaidReportDelete()
	{Debug.Log("~" + GetType().Name + "()");}

	//	ダミー返信
	protected override void DummyConnect()
	{
		// The dummy reply carries only TextUpdateData, so in dummy mode ProcResult finds no
		// UserStatusData and changes nothing.
		m_response	= @"{""data"":{""TextUpdateData"":{""version"":""9aca5a32cfa351b926379a3ac9b517411b1cf78d"",""is_update"":""false""}},""server_time"":1412848705,""result"":""true""}";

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
					// Only user status is read from this reply; nothing about the deleted report
					// is processed here.
					UserStatusManager.ParseJson(jWork, true);
				}
			}
		}
	}
}
