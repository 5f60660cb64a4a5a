/*
 * Starts a mission on "mission/start" with the chosen mission and team, plus the uuid and session
 * pair. On success it reads only the user status block. It passes false as the second argument to
 * UserStatusManager.ParseJson, where every other connection here passes true. The canned dummy
 * reply carries a FieldItemData list, which this handler does not read.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ミッションスタート接続
/// </summary>
public class ConnectMissionStart : ConnectBase {

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectMissionStart(MonoBehaviour scene, int mission_id, int select_team, Callback proc)
    {
        // The session id and key are whatever SessionDataManager holds at construction time, as
        // last set by ConnectLogin.
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        request.Add("mission_id", mission_id.ToString());
        // select_team is sent plus one; for example, 0 becomes "1" and 2 becomes "3".
        request.Add("team_index", (select_team + 1).ToString());

        Connect(scene, "mission/start", request, proc);
    }
    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectMissionStart() {
        Debug.Log("~ConnectMissionStart()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"data\":{\"FieldItemData\":[{\"enemy_index\":\"1\",\"item_box_rank_id\":\"2\",\"exp\":\"0\",\"money\":\"0\",\"jewel\":\"0\",\"pilot_id\":\"-1\",\"pilot_rarity\":\"0\",\"pilot_level\":\"0\",\"pilot_exp\":\"0\",\"robot_id\":\"2\",\"robot_level\":\"1\",\"robot_quantity\":\"1\",\"design_robot_id\":\"-1\",\"robot_parts_id\":\"-1\",\"robot_parts_quantity\":\"0\",\"custom_tip_id\":\"-1\",\"custom_tip_quantity\":\"0\",\"dog_tag_id\":\"-1\",\"dog_tag_quantity\":\"0\",\"item_id\":\"-1\",\"item_quantity\":\"0\"},{\"enemy_index\":\"1\",\"item_box_rank_id\":\"2\",\"exp\":\"0\",\"money\":\"0\",\"jewel\":\"0\",\"pilot_id\":\"-1\",\"pilot_rarity\":\"0\",\"pilot_level\":\"0\",\"pilot_exp\":\"0\",\"robot_id\":\"2\",\"robot_level\":\"1\",\"robot_quantity\":\"1\",\"design_robot_id\":\"-1\",\"robot_parts_id\":\"-1\",\"robot_parts_quantity\":\"0\",\"custom_tip_id\":\"-1\",\"custom_tip_quantity\":\"0\",\"dog_tag_id\":\"-1\",\"dog_tag_quantity\":\"0\",\"item_id\":\"-1\",\"item_quantity\":\"0\"}]},\"server_time\":1381236630,\"result\":\"true\"}";
        // m_response is set before the base dummy step, so that step finds the canned reply.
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
        if (response.result == true) {

            //通信成功の場合の処理
            LitJson.JsonData json = response.data.ToObject();
            // Both a null result and a value with JSON type None are skipped, so an empty data
            // block leaves the user state alone.
            if (json != null && json.GetJsonType() != LitJson.JsonType.None) {
                
                LitJson.JsonData json_user_data = json.GetField("UserStatusData");
                if (json_user_data != null) {
                    UserStatusManager.ParseJson(json_user_data, false);
                }
            }
        }
        else {
            //通信失敗の場合の処理
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }


}
