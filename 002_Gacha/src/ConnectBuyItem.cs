/*
 * Buys a free item. The constructor sends the item id and quantity to buy/item, and ProcResult
 * refreshes the user status and held items when the success data is a JSON value that carries
 * those sections.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 無料アイテム購入
/// </summary>
public class ConnectBuyItem : ConnectBase
{
	/// <summary>
	/// 無料アイテム購入
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="item_id"></param>
	/// <param name="buy_num"></param>
	/// <param name="proc"></param>
	public ConnectBuyItem(MonoBehaviour scene, string item_id, int buy_num, ConnectBase.Callback proc)
	{
		// リクエストデータ
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("uuid", PlayerPrefs.GetString("uuid"));
		param.Add("session_id", SessionDataManager.ID());
		param.Add("session_key", SessionDataManager.Key());
		param.Add("item_id", item_id);
		// The quantity is sent as decimal text; for example, 3 becomes "3".
		param.Add("item_quantity", buy_num.ToString());

		// 通信接続
		base.Connect(scene, "buy/item", param, proc);
	}

	~ConnectBuyItem()
	{
		Debug.Log("~ConnectBuyItem()");
	}

	/// <summary>
	/// ダミー接続。
	/// </summary>
	protected override void DummyConnect()
	{
		base.DummyConnect();
	}

	/// <summary>
	/// 接続完了
	/// </summary>
	/// <param name="response"></param>
	protected override void ProcResult(ResponseData response)
	{
		base.ProcResult(response);

		if(response.result)
		{
			JsonData json = response.data.ToObject();
			// Data of type None skips both sections, leaving status and items unchanged.
			if(json != null && json.GetJsonType() != JsonType.None)
			{
				JsonData userData = json.GetField("UserStatusData");
				if(userData != null)
				{
					UserStatusManager.ParseJson(userData, true);
				}
				JsonData itemData = json.GetField("ItemData");
				if(itemData != null)
				{
					UserHasItemManager.ParseJson(itemData);
				}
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
