/*
 * Takes over an account with an id and password through continue, sending no uuid or session. On a
 * success that carries RegisterData, local state is wiped and each RegisterData key is stored as a
 * PlayerPrefs string, so PlayerPrefs ends up holding those keys in place of its earlier contents.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// データ継承
/// </summary>
public class ConnectContinue : ConnectBase
{
	/// <summary>
	/// データ継承
	/// </summary>
	/// <param name="scene"></param>
	/// <param name="id"></param>
	/// <param name="pass"></param>
	/// <param name="proc"></param>
    public ConnectContinue(MonoBehaviour scene, string id, string pass, ConnectBase.Callback proc)
    {
        // リクエストデータ
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("private_user_id", id);
        param.Add("password", pass);

        // 通信接続
        base.Connect(scene, "continue", param, proc);
    }

    ~ConnectContinue()
    {
        Debug.Log("~ConnectContinue()");
    }

	/// <summary>
	/// ダミー通信
	/// </summary>
    protected override void DummyConnect()
    {
        //モックデータ
        m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";

        base.DummyConnect();
    }

	/// <summary>
	/// レスポンス
	/// </summary>
	/// <param name="response"></param>
    protected override void ProcResult(ResponseData response)
    {
        if (response.result)
        {
            //ここでのデータは整形済み
            JsonData json_response = response.data.ToObject();
            JsonData data = json_response.GetField("RegisterData");
            if (data != null)
            {
				Debug.Log("RegisterData:" + data.ToJson());

				// ログイン情報全部クリア
				LogManager.AllClear();

				// Battle slot 0 and the result save are removed along with the logs, so nothing
				// from the previous account remains.
				BattleSave.Delete(0);
				ResultSave.Delete();

                // The wipe comes before the writes below so the new keys survive. It also runs
                // before base.ProcResult, which is reached only when RegisterData exists.
                PlayerPrefs.DeleteAll();

                base.ProcResult(response);

                int len = data.Count;
                foreach(string key in data.Keys)
                {
                    JsonData val = data[key];

                    Debug.Log("key:" + key + " val:" + val.ToString());

                    // Each value is stored as its ToString text; for example, a number 12 becomes
                    // "12".
                    PlayerPrefs.SetString(key, val.ToString());
                }

                PlayerPrefs.Save();
            }
        }
        else
        {
            if (response.error != null)
            {
				Debug.Log("error:" + response.error);
            }
        }
    }
}
