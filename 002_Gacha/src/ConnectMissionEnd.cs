/*
 * Reports the end of a mission to "mission/finish", including whether it was cleared; the second
 * constructor also sends which item groups and enemies were involved. Both constructors store the
 * clear flag in m_IsClear, which ProcResult checks: the reply's data is applied only when the
 * mission was not cleared. The public static ParseJson spreads one data object over the user
 * status, owned-item managers, mission table and dictionary managers. It needs no instance.
 */
using System.Collections.Generic;
using UnityEngine;

//===========================================================================
/// <summary>
/// ミッション終了接続
/// </summary>
public class ConnectMissionEnd : ConnectBase {

    /// <summary>
    /// Set in both constructors from is_clear and read in ProcResult to decide whether the reply's
    /// data is applied.
    /// </summary>
    bool m_IsClear;
    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectMissionEnd(MonoBehaviour scene, int mission_id, bool is_clear, Callback proc)
    {
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        request.Add("mission_id", mission_id.ToString());
        // is_clear is sent as the literal text "True" or "False".
        request.Add("is_clear", is_clear ? "True" : "False");

        
        // This overload always sends group_index and enemy_index, each as an empty string. The
        // list overload instead leaves a key out when its list is empty.
        request.Add("group_index", string.Empty);
        request.Add("enemy_index", string.Empty);
        // Stored before Connect, so the value is in place for ProcResult.
        m_IsClear = is_clear;

        Connect(scene, "mission/finish", request, proc);
    }

    //===========================================================================
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ConnectMissionEnd(MonoBehaviour scene, int mission_id, bool is_clear,
                        List<int> item_group, List<int> enemy_index,
                        Callback proc)
    {
        // Both lists must be non-null, because Count is read on each without a check.
        Dictionary<string, string> request = new Dictionary<string, string>();
        request.Add("uuid", PlayerPrefs.GetString("uuid"));
        request.Add("session_id", SessionDataManager.ID());
        request.Add("session_key", SessionDataManager.Key());
        request.Add("mission_id", mission_id.ToString());
        request.Add("is_clear", is_clear ? "True" : "False");

        // A key is added only for a non-empty list, so two empty lists give a request with neither
        // group_index nor enemy_index. Each list is turned into one string by ReplaceListString.
        if (item_group.Count > 0)
        {
            string TempString = ReplaceListString(item_group);
            request.Add("group_index", TempString);
        }
        if (enemy_index.Count > 0)
        {
            string TempString = ReplaceListString(enemy_index);
            request.Add("enemy_index", TempString);
        }

        // As in the other constructor, the flag is kept before Connect.
        m_IsClear = is_clear;

        Connect(scene, "mission/finish", request, proc);
    }

    //===========================================================================
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ConnectMissionEnd() {
        Debug.Log("~ConnectMissionEnd()");
    }

    //===========================================================================
    /// <summary>
    /// ダミー送信が必要であれば個々で設定
    /// </summary>
    protected override void DummyConnect()
    {
        // ダミーデータを用意
        m_response = "{\"data\":{\"MissionFinishRewardData\":[{\"exp\":\"20\",\"money\":\"50\",\"pilot_id\":\"1\",\"pilot_rarity\":\"1\",\"pilot_level\":\"1\",\"pilot_exp\":\"10\"},],\"ChapterFinishRewardData\":[{\"jewel\":\"1\"},{\"pilot_id\":\"1\",\"pilot_rarity\":\"1\",\"pilot_level\":\"1\"},{\"pilot_id\":\"2\",\"pilot_rarity\":\"1\",\"pilot_level\":\"1\"},{\"pilot_id\":\"3\",\"pilot_rarity\":\"1\",\"pilot_level\":\"1\"},{\"pilot_id\":\"4\",\"pilot_rarity\":\"1\",\"pilot_level\":\"1\"},{\"robot_parts_id\":\"10001\",\"robot_parts_quantity\":\"1\"},{\"robot_parts_id\":\"10002\",\"robot_parts_quantity\":\"1\"},{\"robot_parts_id\":\"10003\",\"robot_parts_quantity\":\"1\"},{\"design_robot_id\":\"2\"},{\"robot_id\":\"2\",\"robot_level\":\"1\",\"robot_quantity\":\"1\"},{\"custom_tip_id\":\"2\",\"custom_tip_quantity\":\"1\"},{\"dog_tag_id\":\"2\",\"dog_tag_quantity\":\"1\"},{\"dog_tag_id\":\"2\",\"dog_tag_quantity\":\"1\"},{\"item_id\":\"4\",\"item_quantity\":\"1\"},{\"item_id\":\"5\",\"item_quantity\":\"1\"},]},\"server_time\":1381236630,\"result\":\"true\"}";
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
            // Data is parsed only when it is a real JSON value and m_IsClear is false. For a
            // cleared mission this handler applies nothing beyond the base handling.
            if (json != null && json.GetJsonType() != LitJson.JsonType.None && m_IsClear == false) {
                ParseJson(json);
            }
        }
        else {
            //通信失敗の場合の処理
            if (response.error != null) {
                Debug.Log("error:" + response.error);
            }
        }
    }

    /// <summary>
    /// Each field is looked up by name and handed to its manager only when present, so a missing
    /// field leaves that state untouched. The owned pilot, tag, robot, design, parts and chip
    /// managers all receive the flags true, false.
    /// </summary>
    public static void ParseJson(LitJson.JsonData json)
    {

        LitJson.JsonData json_user_data = json.GetField("UserStatusData");
        if (json_user_data != null) {
            UserStatusManager.ParseJson(json_user_data, true);
        }
        LitJson.JsonData json_pilot_data = json.GetField("PilotData");
        if (json_pilot_data != null) {
            UserHasPilotManager.ParseJson(json_pilot_data, true, false);
        }
        LitJson.JsonData json_dogtag_data = json.GetField("TagData");
        if (json_dogtag_data != null) {
            UserHasDogtagManager.ParseJson(json_dogtag_data, true, false);
        }
        LitJson.JsonData json_robot_data = json.GetField("RobotData");
        if (json_robot_data != null) {
            UserHasTrailKriegerManager.ParseJson(json_robot_data, true, false);
        }
        LitJson.JsonData json_plan_data = json.GetField("RobotDesignData");
        if (json_plan_data != null) {
            UserHasTrailPlanManager.ParseJson(json_plan_data, true, false);
        }
        LitJson.JsonData json_parts_data = json.GetField("PartsData");
        if (json_parts_data != null) {
            UserHasPartsManager.ParseJson(json_parts_data, true, false);
        }
        LitJson.JsonData json_chip_data = json.GetField("TipData");
        if (json_chip_data != null) {
            UserHasChipManager.ParseJson(json_chip_data, true, false);
        }
        // Unlike the managers above, items, chapters and missions receive the field alone, with no
        // flags.
        LitJson.JsonData json_item_data = json.GetField("ItemData");
        if (json_item_data != null) {
            UserHasItemManager.ParseJson(json_item_data);
        }
        LitJson.JsonData json_chapter_data = json.GetField("ChapterData");
        if (json_chapter_data != null) {
            MissionTableBase.ParseChapterClear(json_chapter_data);
        }
        LitJson.JsonData json_mission_data = json.GetField("MissionData");
        if (json_mission_data != null) {
            MissionTableBase.ParseMissionClear(json_mission_data);
        }

        // The four dictionary blocks follow. The parts and chip dictionaries are reached through
        // Instance, while the pilot and robot ones are called statically.
        LitJson.JsonData UserHasPilotDictionary = json.GetField("PilotDictionary");
        if (UserHasPilotDictionary != null)
        {
            UserHasPilotDictionaryManager.ParseJson(UserHasPilotDictionary);
        }
        LitJson.JsonData RobotDictionary = json.GetField("RobotDictionary");
        if (RobotDictionary != null)
        {
            UserHasTrailDictionaryManager.ParseJson(RobotDictionary);
        }
        LitJson.JsonData RobotPartsDictionary = json.GetField("RobotPartsDictionary");
        if (RobotPartsDictionary != null)
        {
            UserHasPartsDictionaryManager.Instance.ParseJson(RobotPartsDictionary);
        }
        LitJson.JsonData CustomTipDictionary = json.GetField("CustomTipDictionary");
        if (CustomTipDictionary != null)
        {
            UserHasChipDictionaryManager.Instance.ParseJson(CustomTipDictionary);
        }
    }

}
