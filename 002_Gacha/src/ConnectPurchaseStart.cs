/*
 * Starts a purchase of one product on "purchase/start/android", sending the product id with the
 * uuid and session pair. On success it refreshes the user status. It also stores the
 * PurchaseStartData value in PlayerPrefs under "purchase_developer_payload" and saves the
 * preferences. Failures are only logged, and no payload is written on a failed reply.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// 購入開始接続
/// </summary>
public class ConnectPurchaseStart : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectPurchaseStart(MonoBehaviour scene, string productId, Callback proc) {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
		// productId is sent unchanged as product_id.
		request.Add ("product_id", productId);

        Connect(scene, "purchase/start/android", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectPurchaseStart()
    {
        Debug.Log("~ConnectPurchaseStart()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
        base.DummyConnect();
    }
    //===========================================================================
    /// <summary>
    /// 成否及び通信結果取得
    /// </summary>
    protected override void ProcResult(ResponseData response)
    {
        // 共通処理
        base.ProcResult(response);
        // 成否
        if (response.result == true)
        {

            //通信成功の場合の処理
            LitJson.JsonData json = response.data.ToObject();
            LitJson.JsonData json_user_data = json.GetField("UserStatusData");
            if (json_user_data != null)
            {
                UserStatusManager.ParseJson(json_user_data, true);
            }
            LitJson.JsonData purchaseJson = json.GetField("PurchaseStartData");
			if (purchaseJson != null) {
				Debug.Log("PurchaseStartData:" + purchaseJson.ToJson());
				int c = purchaseJson.Count;
				// Every key in PurchaseStartData is written to the same PlayerPrefs key. With
				// several entries, only the last one iterated remains; with one entry, that
				// entry's value is stored.
				foreach (string key in purchaseJson.Keys) {
					LitJson.JsonData val = purchaseJson[key];
					Debug.Log ("key:" + key + " val:" + val.ToString ());
					PlayerPrefs.SetString ("purchase_developer_payload", val.ToString ());
				}
				// PlayerPrefs.Save writes the preferences to storage now rather than at
				// application quit, so the stored value survives a crash after this point.
				PlayerPrefs.Save();
			}
        }
        else
        {
            //通信失敗の場合の処理
            if (response.error != null)
            {
                Debug.Log("error:" + response.error);
            }
        }
    }


}
