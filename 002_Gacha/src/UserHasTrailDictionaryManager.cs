/*
 * Keeps the robot dictionary entries, each a robot id with a "full" or "half" status, in one
 * static list that starts with seven sample entries and is replaced by ParseJson; Get() returns
 * that list itself, so callers' changes reach it.
 */
using System.Collections.Generic;
using LitJson;


class UserHasTrailDictionaryManager
{
	// 保持データ ローカルには保持しないで、manager経由でアクセスする
	private static List<T_user_has_robot_dictionary> data;

	static UserHasTrailDictionaryManager()
	{
		List<T_user_has_robot_dictionary> tmp = new List<T_user_has_robot_dictionary>();
		tmp.Add(new T_user_has_robot_dictionary("10","full"));
		tmp.Add(new T_user_has_robot_dictionary("8","half"));
		tmp.Add(new T_user_has_robot_dictionary("7","full"));
		tmp.Add(new T_user_has_robot_dictionary("5","half"));
		tmp.Add(new T_user_has_robot_dictionary("4","full"));
		tmp.Add(new T_user_has_robot_dictionary("2","half"));
		tmp.Add(new T_user_has_robot_dictionary("1","full"));
		data = tmp;
	}

	/// <summary>
	/// ロボット図鑑データを取得する
	/// </summary>
	/// <returns>保持データをそのまま渡す</returns>
	public static List<T_user_has_robot_dictionary> Get() {
		return data;
	}

	public static T_user_has_robot_dictionary Get(string robot_id) {
		return Get().Find(data=>data.robot_id==robot_id);
	}

	public static void Clear() {
		data.Clear();
	}

	public static void Add(T_user_has_robot_dictionary has_data) {
		data.Add(has_data);
	}

	/// <summary>
	/// Returns false only when the robot has an entry whose status is exactly "full"; no entry or
	/// any other status gives true.
	/// </summary>
	public static bool CheckHaveNever(int robot_id)
	{
		var data = Get(robot_id.ToString());
		if (data != null && data.status == "full")
		{
			return false;
		}
		return true;
	}

	public static void ParseJson(JsonData json)
	{
		List<T_user_has_robot_dictionary> tmp = new List<T_user_has_robot_dictionary>();

		for( int i = 0; i < json.Count ; i++)
		{
			// 上に階層使わないものはnullが入っていることを想定する
			JsonData data 	= json[i];
			// Missing fields default to id "-1" and status "half", so such an entry never counts
			// as full.
			string _id 		= "-1";
			string _status 	= "half";

			JsonData val = data.GetField("robot_id");
			if(val != null) _id 				= val.ToString();
			val = data.GetField("status");
			if(val != null) _status				= val.ToString();

			
			tmp.Add(new T_user_has_robot_dictionary(_id, _status));
		}
		
		data = tmp;
	}
}
