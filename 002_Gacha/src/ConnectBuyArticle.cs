/*
 * Buys a paid article. The constructor posts the session credentials and the article_id to
 * buy/article. After the base handling, ProcResult refreshes the user status and each
 * owned-content and collection manager whose section appears in the success data. Because one
 * purchase can grant several kinds of content, each section is checked separately and skipped when
 * the field is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 有料アイテム購入
/// </summary>
public class ConnectBuyArticle : ConnectBase
{
	/// <summary>
	/// 有料アイテム購入
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="article_id"></param>
	/// <param name="proc"></param>
	public ConnectBuyArticle(MonoBehaviour scene, string article_id, ConnectBase.Callback proc)
	{
		// リクエストデータ
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", PlayerPrefs.GetString("uuid"));
		param.Add("session_id", SessionDataManager.ID());
		param.Add("session_key", SessionDataManager.Key());
		param.Add("article_id", article_id);

		// 通信接続
		base.Connect(scene, "buy/article", param, proc);
	}

	~ConnectBuyArticle()
	{
		Debug.Log("~ConnectBuyArticle()");
	}

	/// <summary>
	/// ダミー接続。
	/// </summary>
	protected override void DummyConnect()
	{
		// ダミーデータ
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";

		base.DummyConnect();
	}

	/// <summary>
	/// 接続完了
	/// </summary>
	/// <param name="response"></param>
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);

		// On success, the sections are applied after base.ProcResult has already set the server
		// time and the common flags.
		if(response.result)
		{
			JsonData json = response.data.ToObject();

			JsonData userData = json.GetField("UserStatusData");
			if(userData != null)
			{
				UserStatusManager.ParseJson(userData, true);
			}
			JsonData pilotData = json.GetField("PilotData");
			if(pilotData != null)
			{
				// The owned-content managers get (true, true) here, whereas the chip requests pass
				// false as the first flag; what the flags mean is decided inside the managers.
				UserHasPilotManager.ParseJson(pilotData, true, true);
			}
			JsonData dogtagData = json.GetField("TagData");
			if(dogtagData != null)
			{
				UserHasDogtagManager.ParseJson(dogtagData, true, true);
			}
			JsonData planData = json.GetField("RobotDesignData");
			if(planData != null)
			{
				UserHasTrailPlanManager.ParseJson(planData, true, true);
			}
			JsonData krieger = json.GetField("RobotData");
			if(krieger != null)
			{
				UserHasTrailKriegerManager.ParseJson(krieger, true, true);
			}
			JsonData parts = json.GetField("PartsData");
			if(parts != null)
			{
				UserHasPartsManager.ParseJson(parts, true, true);
			}
			JsonData chip = json.GetField("TipData");
			if(chip != null)
			{
				UserHasChipManager.ParseJson(chip, true, true);
			}

			// Items and the collections below receive only their section, with no flags.
			JsonData itemData = json.GetField("ItemData");
			if(itemData != null)
			{
				UserHasItemManager.ParseJson(itemData);
			}

			JsonData pilotDicData = json.GetField("PilotDictionary");
			if(pilotDicData != null)
			{
				UserHasPilotDictionaryManager.ParseJson(pilotDicData);
			}
			JsonData trailDicData = json.GetField("RobotDictionary");
			if(trailDicData != null)
			{
				UserHasTrailDictionaryManager.ParseJson(trailDicData);
			}
			JsonData partsDicData = json.GetField("RobotPartsDictionary");
			if(partsDicData != null)
			{
				// The parts and chip collections are reached through an Instance singleton, while
				// the pilot and trail collections use a static ParseJson.
				UserHasPartsDictionaryManager.Instance.ParseJson(partsDicData);
			}
			JsonData chipDicData = json.GetField("CustomTipDictionary");
			if(chipDicData != null)
			{
				UserHasChipDictionaryManager.Instance.ParseJson(chipDicData);
			}
		}
		else
		{
			if(response.error != null)
			{
				Debug.Log("error:" + response.error);
			}
		}
	}
}
