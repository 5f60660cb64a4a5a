/*
 * Keeps one static list of robot plan entries, each holding a robot id, a creation value and a NEW
 * flag. The list is built either from robot table ids or from server JSON. Lookups use the list to
 * tell whether a robot is listed, which listed robots the owned parts can build, and whether parts
 * suffice to build or convert one. ParseJson replaces the whole list and sets each NEW flag by
 * comparing against the previous list. Every member reads the shared static list, so Init or
 * ParseJson must run first; until then the list is null and most calls throw.
 */
using System.Collections.Generic;
using LitJson;

// トレイル初期ロボット
internal class UserHasTrailPlanManager
{
	/// <summary>
	/// Null until Init or ParseJson assigns it.
	/// </summary>
	private static List<T_user_has_robot_plan> data = null;

	/// <summary>
	/// Runs only while the list is null, so a second call does nothing. It probes ids 1 to 29 and
	/// adds each id that has a robot row, using the id text as the creation value and NEW set to
	/// false.
	/// </summary>
	public static void Init()
	{
		int TRAIL_ID_UPPER = 30;
		if (null == data) {
			data = new List<T_user_has_robot_plan>();
			for (int i = 1; i < TRAIL_ID_UPPER; ++i) {
				M_robot m = RobotTable.Get(i);
				if (null != m) {
					data.Add(new T_user_has_robot_plan(m.id, i.ToString(), false));
				}
			}
		}
	}
	// トレイル初期ロボットを取得
	public static List<T_user_has_robot_plan> Get()
	{
		// Returns a new list that holds the same entry objects. Adding to or removing from it
		// leaves the stored list alone, but changing an entry changes the stored one.
		List<T_user_has_robot_plan> robot_list = new List<T_user_has_robot_plan>();

		foreach (T_user_has_robot_plan item in data) {
			robot_list.Add(item);
		}

		return robot_list;
	}

	public static void Clear()
	{
		data.Clear();
	}

	public static void Add(T_user_has_robot_plan has_data)
	{
		data.Add(has_data);
	}

	public static bool IsRegistered (string trail_id)
	{
		// A miss goes through Get(string), so a negative answer also logs a warning.
		if (null != Get(trail_id)) {
			return true;
		}
		return false;
	}

	// トレイルトレイルの初期ロボットを取得
	public static T_user_has_robot_plan Get(int trail_id)
	{
		return Get (trail_id.ToString ());
	}

	// トレイルトレイルの初期ロボットを取得
	public static T_user_has_robot_plan Get(string trail_id)
	{
		// Compares ids as strings, so "07" does not match "7". The int overloads produce text with
		// no leading zeros.
		foreach (T_user_has_robot_plan item in data) {
			if (item.robot_id == trail_id) {
				return item;
			}
		}
		Debug.LogWarning("UserHasTrailPlanManager: GetRobot() Not found trailid =" + trail_id);

		return null;
	}

	public static M_robot GetRobot(int trail_id)
	{
		return GetRobot (trail_id.ToString());
	}

	public static M_robot GetRobot(string trail_id)
	{
		// Returns the robot table row, not the plan entry. It does so only when that row's id is
		// also in the list; otherwise it logs and returns null.
		M_robot robot_table = RobotTable.Get (trail_id);
		if(null != robot_table)
		{
			foreach (T_user_has_robot_plan item in data) 
			{
		    	if (robot_table.id == item.robot_id) {
					return robot_table;
				}
			}
		}

		Debug.LogWarning("UserHasTrailPlanManager: Get() Not found trailid =" + trail_id);

		return null;
	}

	/// <summary>
	/// Returns nothing when no parts are owned. A robot qualifies when every part id above zero is
	/// owned, and ids of zero or below mean no part is needed. For example, head 12, body -1, leg
	/// 30 and arm 0 with owned parts {12, 30} qualify. Non-numeric part ids make int.Parse throw.
	/// </summary>
	public static List<int> GetEnableDevelopPlanList()
	{
		List<int> list = new List<int>();

		List<int> has_parts = UserHasPartsManager.GetHasPartsList ();
		if (has_parts.Count <= 0)
			return list;

		foreach (T_user_has_robot_plan plan_data in data) {
			M_robot m = RobotTable.Get(plan_data.robot_id);
			if(null == m)
				continue;
			int p = int.Parse(m.parts_head_id);
		    if ( p > 0 && !has_parts.Contains(p)) {
				continue;
			}
			p = int.Parse(m.parts_body_id);
		    if (p > 0 && !has_parts.Contains(p)) {
				continue;
			}
			p = int.Parse(m.parts_leg_id);
		    if (p > 0 && !has_parts.Contains(p)) {
				continue;
			}
			p = int.Parse(m.parts_arm_id);
		    if (p > 0 && !has_parts.Contains(p)) {
				continue;
			}

			list.Add (int.Parse (plan_data.robot_id));
		}

		return list;
	}

	// 作れるか？
	public static bool IsDevelopPartsEnough(string trail_id)
	{
		// A slot counts as missing when it has no parts row or an owned count of zero or less.
		// Here only the exact text "-1" exempts a slot, so a "0" id counts as required. trail_id
		// must name an existing robot row.
		bool are_all_parts = true;

		M_robot m = RobotTable.Get(trail_id);

		M_robot_parts robotPartsTable = RobotPartsTable.Get(m.parts_head_id);
		if (null == robotPartsTable || UserHasPartsManager.GetPartsOwnNum(robotPartsTable.id) <= 0)
		{
			if(m.parts_head_id != "-1")
				are_all_parts = false;
		}
		robotPartsTable = RobotPartsTable.Get(m.parts_body_id);
		if (null == robotPartsTable || UserHasPartsManager.GetPartsOwnNum(robotPartsTable.id) <= 0)
		{
			if(m.parts_body_id != "-1")
				are_all_parts = false;
		}
		robotPartsTable = RobotPartsTable.Get(m.parts_arm_id);
		if (null == robotPartsTable || UserHasPartsManager.GetPartsOwnNum(robotPartsTable.id) <= 0)
		{
			if(m.parts_arm_id != "-1")
				are_all_parts = false;
		}
		robotPartsTable = RobotPartsTable.Get(m.parts_leg_id);
		if (null == robotPartsTable || UserHasPartsManager.GetPartsOwnNum(robotPartsTable.id) <= 0)
		{
			if(m.parts_leg_id != "-1")
				are_all_parts = false;
		}

		return are_all_parts;
	}

	// 変形できるか？
	public static bool IsChangePartsEnough(string trail_id,string base_trail_id)
	{
		M_robot robot = RobotTable.Get (trail_id);

		// True only when a conversion row exists for this robot and base pair and at least one of
		// its attach part is owned.
		M_robot_convert robot_convert = RobotConvertTable.Get (trail_id, base_trail_id);
		if (null == robot_convert || UserHasPartsManager.GetPartsOwnNum(robot_convert.attach_robot_parts_id) <= 0)
		{
			return false;
		}
		else
			return true;
	}

	//ロボットに NEW flag をセットする
	public static void SetNewFlag (int trail_id, bool flag)
	{
		string user_id = trail_id.ToString ();
		// Only the first matching entry is changed. With no match, nothing happens.
		T_user_has_robot_plan plan = data.Find ((T_user_has_robot_plan _data) => _data.robot_id == user_id);

		if (null != plan) {
			plan.is_new = flag;
		}
	}

	// 破棄
	public static void Remove(int user_trailplan_id)
	{
		string find = user_trailplan_id.ToString ();
		// Removes every entry with that id, not just the first.
		data.RemoveAll((T_user_has_robot_plan p) => p.robot_id == find);
	}

	public static int Length()
	{
		int count = 0;
		// Reports zero when the list is null or empty, or when its first entry has the creation
		// value "0", which ParseJson uses when create_at is absent.
		if(null != data && data.Count > 0 && data[0].create_at != "0")
		{
			count = data.Count;
		}
		return count;
	}

	//要素数のみパース
	public static void ParseJson (JsonData json, bool create_new_flag, bool keep_new_flag = true) {

		List<T_user_has_robot_plan> plans_list = new List<T_user_has_robot_plan> ();
		List<int> exist_check = null;
		List<int> not_exist_check = null;
		CheckNewFunc new_func = null;
		
		//前回のNEW情報を維持し、前回存在しないものを追加する（マップの報酬は1トレイル機体を得る関係上この設定とする）
		if (create_new_flag && keep_new_flag) {
			exist_check = new List<int> ();
			not_exist_check = new List<int> ();
			new_func = CreateKeepOldNew;
			
			//前回プ所持リスト取得
			foreach(T_user_has_robot_plan data in Get()){
				int id = int.Parse(data.robot_id);
				not_exist_check.Add(id);
				if(data.is_new) exist_check.Add(id);
			}
		}
		//すべてのリスト情報を新規で作成する
		else if (create_new_flag) {
			not_exist_check = new List<int> ();
			new_func = CreateNew;
			//前回プ所持リスト取得
			foreach(T_user_has_robot_plan data in Get()){
				not_exist_check.Add(int.Parse(data.robot_id));
			}
		}
		//前回のNEW情報を維持し、既存しているものから削除する(プレゼントボックスの取得はこの設定とする)
		else if (keep_new_flag) {
			exist_check = new List<int> ();
			new_func = KeepOldNew;
			//前回プ所持リスト取得
			foreach(T_user_has_robot_plan data in Get()){
				if(data.is_new) exist_check.Add(int.Parse(data.robot_id));
			}
		}
		
		//NEW情報も含めてリスト情報を作成する
		if (new_func != null)
		{
			for(int i=0;i<json.Count;i++)
			{
				JsonData user_robot_plan = json[i];
				// A missing robot_id or create_at becomes "0".
				string id = "0";
				string create = "0";
				JsonData getfield = user_robot_plan.GetField("robot_id");
				if(getfield!=null){ id = getfield.ToString(); }
				getfield = user_robot_plan.GetField("create_at");
				if(getfield!=null) { create = getfield.ToString(); }
				// A non-numeric robot_id makes int.Parse throw. Because the list is assigned only
				// after the loop, the old list then survives unchanged.
				plans_list.Add(new T_user_has_robot_plan(id, create, new_func(int.Parse(id), exist_check, not_exist_check)));
			}
		}
		else
		{
			for(int i=0;i<json.Count;i++)
			{
				JsonData user_robot_plan = json[i];
				string id = "0";
				string create = "0";
				JsonData getfield = user_robot_plan.GetField("robot_id");
				if(getfield!=null){ id = getfield.ToString(); }
				getfield = user_robot_plan.GetField("create_at");
				if(getfield!=null) { create = getfield.ToString(); }
				plans_list.Add(new T_user_has_robot_plan(id, create, false));
			}
		}
		data = plans_list;
	}
	
	/// <summary>
	/// All three strategies share this signature. Each ignores the list its mode leaves null, so a
	/// new strategy must not touch a list its mode does not create.
	/// </summary>
	private delegate bool CheckNewFunc(int id, List<int> exist_check, List<int> not_exist_check);
	//NewFLAGを維持し、存在しないものだたら新規作成する
	private static bool CreateKeepOldNew(int id, List<int> exist_check, List<int> not_exist_check) 
	{
		return (exist_check.Contains(id) || !not_exist_check.Contains(id));
	}
	//NewFLAGを新規作成する
	private static bool CreateNew(int id, List<int> dummy, List<int> not_exist_check)
	{
		return !not_exist_check.Contains(id);
	}
	//NewFLAGを維持する
	private static bool KeepOldNew(int id, List<int> exist_check, List<int> dummy)
	{
		return exist_check.Contains(id);
	}

}
