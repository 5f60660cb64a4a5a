/*
 * Sends the raid battle finish request to "raid/battle/finish" through ConnectBase, with the
 * session credentials read at construction time. There are two constructors: one always sends
 * empty group_index and enemy_index values, and the other adds those keys only when the given
 * lists have entries. DummyConnect loads a fixed reward reply before handing over to the base.
 * ProcResult runs the base handling first and only logs on failure. The static ParseJson stands
 * apart: it sends each field it finds in a reply object to its own manager and skips fields that
 * are absent.
 */
using UnityEngine;
using System.Collections.Generic;

using LitJson;

public class ConnectRaidBattleFinish : ConnectBase
{
	//	Normal通信
	//
	public ConnectRaidBattleFinish(MonoBehaviour scene, int mission_id, int damage, bool is_kill, Callback proc)
	{
		// All values are sent as strings, and mission_id goes out under the key room_id, not
		// mission_id.
		Dictionary<string, string>	parameters	= new Dictionary<string, string>();
		parameters.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameters.Add("session_id",	SessionDataManager.ID());
		parameters.Add("session_key",	SessionDataManager.Key());
		parameters.Add("room_id",		mission_id.ToString());
		parameters.Add("damage",		damage.ToString());
		// is_kill is written as the capitalised literals "True" or "False", the same text
		// bool.ToString gives.
		parameters.Add("is_kill",		is_kill ? "True" : "False");
		// In this constructor both index keys are always present, with empty values.
		parameters.Add("group_index",	string.Empty);
		parameters.Add("enemy_index",	string.Empty);

		//	設定->送信データ保存
		base.Connect(scene, "raid/battle/finish", parameters, proc);
	}

	//	ドロップアイテム指定通信
	//
	public ConnectRaidBattleFinish(MonoBehaviour scene, int mission_id, int damage, bool is_kill, List<int> item_group, List<int> enemy_index, Callback proc)
	{
		// The same base fields as the first constructor; the two index keys are handled below.
		Dictionary<string, string>	parameters	= new Dictionary<string, string>();
		parameters.Add("uuid",			PlayerPrefs.GetString("uuid"));
		parameters.Add("session_id",	SessionDataManager.ID());
		parameters.Add("session_key",	SessionDataManager.Key());
		parameters.Add("room_id",		mission_id.ToString());
		parameters.Add("damage",		damage.ToString());
		parameters.Add("is_kill",		is_kill ? "True" : "False");

		//	ドロップアイテム設定
		if(item_group.Count > 0)
		{
			// An empty list leaves the key out of the request entirely, where the other
			// constructor sends it empty. Both lists must be non-null, because Count is read
			// without a check.
			string parameter	= ReplaceListString(item_group);
			parameters.Add("group_index", parameter);
		}

		//	撃破済みの敵設定
		if(enemy_index.Count > 0)
		{
			string parameter	= ReplaceListString(enemy_index);
			parameters.Add("enemy_index", parameter);
		}

		//	設定->送信データ保存
		base.Connect(scene, "raid/battle/finish", parameters, proc);
	}

	//	dtor
	~ConnectRaidBattleFinish()
	{Debug.Log("~ConnectRaidBattleFinish()");}



	//	ダミー返信
	protected override void DummyConnect()
	{
		//	返却値
		m_response = @"{""data"":{""MissionFinishRewardData"":[{""exp"":""20"",""money"":""50"",""pilot_id"":""1"",""pilot_rarity"":""1"",""pilot_level"":""1"",""pilot_exp"":""10""},],""ChapterFinishRewardData"":[{""jewel"":""1""},{""pilot_id"":""1"",""pilot_rarity"":""1"",""pilot_level"":""1""},{""pilot_id"":""2"",""pilot_rarity"":""1"",""pilot_level"":""1""},{""pilot_id"":""3"",""pilot_rarity"":""1"",""pilot_level"":""1""},{""pilot_id"":""4"",""pilot_rarity"":""1"",""pilot_level"":""1""},{""robot_parts_id"":""10001"",""robot_parts_quantity"":""1""},{""robot_parts_id"":""10002"",""robot_parts_quantity"":""1""},{""robot_parts_id"":""10003"",""robot_parts_quantity"":""1""},{""design_robot_id"":""2""},{""robot_id"":""2"",""robot_level"":""1"",""robot_quantity"":""1""},{""custom_tip_id"":""2"",""custom_tip_quantity"":""1""},{""dog_tag_id"":""2"",""dog_tag_quantity"":""1""},{""dog_tag_id"":""2"",""dog_tag_quantity"":""1""},{""item_id"":""4"",""item_quantity"":""1""},{""item_id"":""5"",""item_quantity"":""1""},]},""server_time"":1381236630,""result"":""true""}";

		//	ここに来るということは
		//	已に受領済みと言う事と判断して
		//	通信は行わず成功として処理する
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
		}
		else
		{
			//	エラー詳細表示
			if(response.error != null)
			{Debug.Log("error:" + response.error);}
		}
	}

	// -------------------------------------------------
	//	解析
	// -------------------------------------------------
	public static void ParseJson(JsonData json)
	{
		// Every field is optional: GetField's null result skips that manager. The order runs user
		// status, then owned holdings, then chapter and mission clears, then the dictionaries. For
		// example, a reply holding only PilotData and MissionData touches only those two handlers.
		JsonData jGetData	= json.GetField("UserStatusData");
		if(jGetData != null)
		{
			// User status is parsed with true here, whereas ConnectRaidBattleStart passes false
			// for the same field.
			UserStatusManager.ParseJson(jGetData, true);
		}

		jGetData	= json.GetField("PilotData");
		if(jGetData != null)
		{
			UserHasPilotManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("TagData");
		if(jGetData != null)
		{
			UserHasDogtagManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("RobotData");
		if(jGetData != null)
		{
			UserHasTrailKriegerManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("RobotDesignData");
		if(jGetData != null)
		{
			UserHasTrailPlanManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("PartsData");
		if(jGetData != null)
		{
			UserHasPartsManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("TipData");
		if(jGetData != null)
		{
			UserHasChipManager.ParseJson(jGetData, true, false);
		}

		jGetData = json.GetField("ItemData");
		if(jGetData != null)
		{
			// ItemData takes only the JSON node, while the other holdings managers above also get
			// the two flags (true, false).
			UserHasItemManager.ParseJson(jGetData);
		}

		jGetData = json.GetField("ChapterData");
		if(jGetData != null)
		{
			// Chapter clears are applied before mission clears.
			MissionTableBase.ParseChapterClear(jGetData);
		}

		jGetData = json.GetField("MissionData");
		if(jGetData != null)
		{
			MissionTableBase.ParseMissionClear(jGetData);
		}


		//	ディクショナリ
		jGetData	= json.GetField("PilotDictionary");
		if(jGetData != null)
		{
			UserHasPilotDictionaryManager.ParseJson(jGetData);
		}
		//	ロボディク
		jGetData = json.GetField("RobotDictionary");
		if(jGetData != null)
		{
			UserHasTrailDictionaryManager.ParseJson(jGetData);
		}
		//	パーツディク
		jGetData = json.GetField("RobotPartsDictionary");
		if(jGetData != null)
		{
			// The parts and chip dictionary managers are reached through Instance, while the pilot
			// and robot dictionary managers are called statically.
			UserHasPartsDictionaryManager.Instance.ParseJson(jGetData);
		}
		//	チップディク
		jGetData = json.GetField("CustomTipDictionary");
		if(jGetData != null)
		{
			UserHasChipDictionaryManager.Instance.ParseJson(jGetData);
		}
	}
}
