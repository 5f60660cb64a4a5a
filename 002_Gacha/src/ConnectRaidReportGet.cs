/*
 * Requests one raid report plus the report list from "get/raid/report/list". DummyConnect fakes a
 * reply: it reads report_id back from the stored request, builds a numbered body and a dated
 * subject from it, and appends a fixed list of 36 reports. ProcResult, on success, reads only
 * UserStatusData from the reply and logs errors otherwise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LitJson;

//	イベント詳細取得
//
//		送信		void get/raid/report/list()
//		返信		Json
//
public class ConnectRaidReportGet : ConnectBase
{
	//	msg指定あり
	//
	public ConnectRaidReportGet(MonoBehaviour scene, int report_id, Callback proc)
	{
		Dictionary<string, string>	parameter	= new Dictionary<string, string>();
		parameter.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameter.Add("session_id",		SessionDataManager.ID());
		parameter.Add("session_key",	SessionDataManager.Key());
		// A report_id of zero or below is sent empty, which makes the dummy reply below fall back
		// to 20.
		parameter.Add("report_id",		(report_id > 0) ? report_id.ToString() : string.Empty);
		base.Connect(scene, "get/raid/report/list", parameter, proc);
	}

	//	dtor
	~ConnectRaidReportGet()
	{Debug.Log("~" + GetType().Name + "()");}

	//	ダミー返信
	protected override void DummyConnect()
	{
		//	ファイルから読み込んだとき用の暫定処理
		int	msgID;
		// This reads back the report_id stored with the request. An empty value fails TryParse, so
		// msgID becomes 20; report_id 5 gives msgID 5.
		if(!int.TryParse(m_request["report_id"], out msgID))
		{
			msgID	= 20;
		}

		//	ボディ生成
		string	body	= string.Empty;
		// The body is one numbered line per index from 0 to msgID−1, so msgID 3 gives "0\n1\n2\n".
		// A msgID of zero or below leaves the body empty.
		for(int i = 0, num = msgID; i < num; i++)
		{
			body	+= (i + "\n");
		}

		//	返却値
		//	raid_report一覧はダミーで設定
		string	msg_list	=	@"""RaidReportListData"": [";
		// There are 36 fixed entries with report_id 121 to 156, and expiration_at rises by 10000
		// per entry. Every entry but the last ends with a comma, so the array closes cleanly.
		msg_list			+=		@"{""report_id"": ""121"", ""expiration_at"": ""1409560000"", ""is_new"": ""false"", ""subject"": ""タイトル1""},";
		msg_list			+=		@"{""report_id"": ""122"", ""expiration_at"": ""1409570000"", ""is_new"": ""true"", ""subject"": ""タイトル2""},";
		msg_list			+=		@"{""report_id"": ""123"", ""expiration_at"": ""1409580000"", ""is_new"": ""false"", ""subject"": ""タイトル3""},";
		msg_list			+=		@"{""report_id"": ""124"", ""expiration_at"": ""1409590000"", ""is_new"": ""false"", ""subject"": ""タイトル4""},";
		msg_list			+=		@"{""report_id"": ""125"", ""expiration_at"": ""1409600000"", ""is_new"": ""true"", ""subject"": ""タイトル5""},";
		msg_list			+=		@"{""report_id"": ""126"", ""expiration_at"": ""1409610000"", ""is_new"": ""true"", ""subject"": ""タイトル6""},";
		msg_list			+=		@"{""report_id"": ""127"", ""expiration_at"": ""1409620000"", ""is_new"": ""false"", ""subject"": ""タイトル7""},";
		msg_list			+=		@"{""report_id"": ""128"", ""expiration_at"": ""1409630000"", ""is_new"": ""true"", ""subject"": ""タイトル8""},";
		msg_list			+=		@"{""report_id"": ""129"", ""expiration_at"": ""1409640000"", ""is_new"": ""false"", ""subject"": ""タイトル9""},";
		msg_list			+=		@"{""report_id"": ""130"", ""expiration_at"": ""1409650000"", ""is_new"": ""false"", ""subject"": ""タイトル10""},";
		msg_list			+=		@"{""report_id"": ""131"", ""expiration_at"": ""1409660000"", ""is_new"": ""true"", ""subject"": ""タイトル11""},";
		msg_list			+=		@"{""report_id"": ""132"", ""expiration_at"": ""1409670000"", ""is_new"": ""true"", ""subject"": ""タイトル12""},";
		msg_list			+=		@"{""report_id"": ""133"", ""expiration_at"": ""1409680000"", ""is_new"": ""false"", ""subject"": ""タイトル13""},";
		msg_list			+=		@"{""report_id"": ""134"", ""expiration_at"": ""1409690000"", ""is_new"": ""true"", ""subject"": ""タイトル14""},";
		msg_list			+=		@"{""report_id"": ""135"", ""expiration_at"": ""1409700000"", ""is_new"": ""false"", ""subject"": ""タイトル15""},";
		msg_list			+=		@"{""report_id"": ""136"", ""expiration_at"": ""1409710000"", ""is_new"": ""false"", ""subject"": ""タイトル16""},";
		msg_list			+=		@"{""report_id"": ""137"", ""expiration_at"": ""1409720000"", ""is_new"": ""true"", ""subject"": ""タイトル17""},";
		msg_list			+=		@"{""report_id"": ""138"", ""expiration_at"": ""1409730000"", ""is_new"": ""true"", ""subject"": ""タイトル18""},";
		msg_list			+=		@"{""report_id"": ""139"", ""expiration_at"": ""1409740000"", ""is_new"": ""false"", ""subject"": ""タイトル19""},";
		msg_list			+=		@"{""report_id"": ""140"", ""expiration_at"": ""1409750000"", ""is_new"": ""true"", ""subject"": ""タイトル20""},";
		msg_list			+=		@"{""report_id"": ""141"", ""expiration_at"": ""1409760000"", ""is_new"": ""false"", ""subject"": ""タイトル21""},";
		msg_list			+=		@"{""report_id"": ""142"", ""expiration_at"": ""1409770000"", ""is_new"": ""false"", ""subject"": ""タイトル22""},";
		msg_list			+=		@"{""report_id"": ""143"", ""expiration_at"": ""1409780000"", ""is_new"": ""true"", ""subject"": ""タイトル23""},";
		msg_list			+=		@"{""report_id"": ""144"", ""expiration_at"": ""1409790000"", ""is_new"": ""true"", ""subject"": ""タイトル24""},";
		msg_list			+=		@"{""report_id"": ""145"", ""expiration_at"": ""1409800000"", ""is_new"": ""false"", ""subject"": ""タイトル25""},";
		msg_list			+=		@"{""report_id"": ""146"", ""expiration_at"": ""1409810000"", ""is_new"": ""true"", ""subject"": ""タイトル26""},";
		msg_list			+=		@"{""report_id"": ""147"", ""expiration_at"": ""1409820000"", ""is_new"": ""false"", ""subject"": ""タイトル27""},";
		msg_list			+=		@"{""report_id"": ""148"", ""expiration_at"": ""1409830000"", ""is_new"": ""false"", ""subject"": ""タイトル28""},";
		msg_list			+=		@"{""report_id"": ""149"", ""expiration_at"": ""1409840000"", ""is_new"": ""true"", ""subject"": ""タイトル29""},";
		msg_list			+=		@"{""report_id"": ""150"", ""expiration_at"": ""1409850000"", ""is_new"": ""true"", ""subject"": ""タイトル30""},";
		msg_list			+=		@"{""report_id"": ""151"", ""expiration_at"": ""1409860000"", ""is_new"": ""false"", ""subject"": ""タイトル31""},";
		msg_list			+=		@"{""report_id"": ""152"", ""expiration_at"": ""1409870000"", ""is_new"": ""true"", ""subject"": ""タイトル32""},";
		msg_list			+=		@"{""report_id"": ""153"", ""expiration_at"": ""1409880000"", ""is_new"": ""false"", ""subject"": ""タイトル33""},";
		msg_list			+=		@"{""report_id"": ""154"", ""expiration_at"": ""1409890000"", ""is_new"": ""false"", ""subject"": ""タイトル34""},";
		msg_list			+=		@"{""report_id"": ""155"", ""expiration_at"": ""1409900000"", ""is_new"": ""true"", ""subject"": ""タイトル35""},";
		msg_list			+=		@"{""report_id"": ""156"", ""expiration_at"": ""1409910000"", ""is_new"": ""true"", ""subject"": ""タイトル36""}";
		msg_list			+=	@"]";
		// server_time is the current Unix time, computed once here and computed again for
		// report_at below.
		m_response	=	@"{""server_time"":" + UtilityFunc.ConvertDateTimeToUnix(DateTime.Now) + @",""result"":""true"",""data"":{";
		m_response	+=		@"""RaidReportData"": {";
		// report_at is the current time minus msgID×10000 seconds, written as a quoted string;
		// msgID 20 gives a time 200000 seconds earlier. The subject is "タイトル" followed by msgID.
		m_response	+=			@"""report_at"": """ + (UtilityFunc.ConvertDateTimeToUnix(DateTime.Now) - (msgID*10000)) + @""", ""subject"": ""タイトル" + msgID + @""", ""body"": """ + body + @"""";
		m_response	+=		@"},";
		// The list follows the "}," that closes RaidReportData, so both objects sit side by side
		// under data.
		m_response	+=		msg_list;
		// The first brace closes data and the second closes the outer object.
		m_response	+=	@"}}";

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
			// The guard skips field reads when data converted to null or to an untyped JsonData.
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				//	戻り値
				JsonData jWork	= json.GetField("UserStatusData");
				if(jWork != null)
				{
					// Of this reply, only UserStatusData is read in this method; RaidReportData
					// and RaidReportListData are not touched here.
					UserStatusManager.ParseJson(jWork, true);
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
