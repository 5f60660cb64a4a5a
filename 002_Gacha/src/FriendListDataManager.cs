/*
 * Keeps a static list of friend entries and supports access by index, lookup by disp_user_id,
 * removal, adding from an others entry, and JSON output. The list starts with fixed seed entries
 * until ParseJson replaces it. ParseJson sends each array element through ParseJsonObj and swaps
 * in the result. StringifyJson writes the current list back as a named array fragment in which
 * every value is quoted. Positions taken from Length shift after Remove, Add or a reparse.
 */
using System.Collections.Generic;

using LitJson;

public class FriendListDataManager
{
	/// <summary>
	/// Arguments follow the order Add passes: disp_user_id, user_name, user_level, friend_count,
	/// language_id, leader_monster_id, leader_monster_level, last_login_datetime.
	/// </summary>
	private static List<T_friend_list> data = new List<T_friend_list>
	{
		new T_friend_list("1", "ゴーレム7　光", "1", "1", "1", "215", "1", "1379074580"),
		new T_friend_list("2", "ゴーレム7", "1", "1", "1", "215", "20", "1379074580"),
		new T_friend_list("3", "ゴーレム7", "1", "1", "1", "215", "40", "1379074580"),

		new T_friend_list("4", "ゴーレム9　闇", "1", "1", "1", "217", "1", "1379074580"),
		new T_friend_list("5", "ゴーレム9", "1", "1", "1", "217", "20", "1379074580"),
		new T_friend_list("6", "ゴーレム9", "1", "1", "1", "217", "40", "1379074580"),

		new T_friend_list("7", "ヴァルキリー2　光", "1", "1", "1", "232", "20", "1379074580"),
		new T_friend_list("8", "ヴァルキリー2", "1", "1", "1", "232", "40", "1379074580"),
		new T_friend_list("9", "ヴァルキリー2", "1", "1", "1", "232", "60", "1379074580"),

		new T_friend_list("10", "ヴァンパイア1　闇", "1", "1", "1", "235", "20", "1379074580"),
		new T_friend_list("11", "ヴァンパイア1", "1", "1", "1", "235", "40", "1379074580"),
		new T_friend_list("12", "ヴァンパイア1", "1", "1", "1", "235", "60", "1379074580"),

		new T_friend_list("13", "アマテラス　光", "1", "1", "1", "56", "30", "1379074580"),
		new T_friend_list("14", "オロチ　闇", "1", "1", "1", "57", "30", "1379074580")
	};

	public static T_friend_list Get(int idx)
	{
		// There is no range check; an idx outside 0 to Length()-1 throws from the List indexer.
		return data[idx];
	}

	public static T_friend_list GetToDispUserID(string disp_user_id)
	{
		int len = Length();
		for(int i = 0; i < len; ++i)
		{
			// This is a linear scan that returns the first entry with an exact string match, or
			// null if none matches.
			if(disp_user_id == data[i].disp_user_id)
			{
				return data[i];
			}
		}

		return null;
	}

	public static void Remove(int idx)
	{
		data.Remove(data[idx]);
	}

	public static int Length()
	{
		return data.Count;
	}

	public static bool Add(T_others_list others)
	{
		// Null input, an id already in the list, or is_friend parsing as true all return false
		// without adding. bool.Parse accepts "True" or "true" and throws on other text such as
		// "1".
		if(others == null || GetToDispUserID(others.disp_user_id) != null || bool.Parse(others.is_friend)) return false;

		T_friend_list add = new T_friend_list(
			others.disp_user_id,
			others.user_name,
			others.user_level,
			others.friend_count,
			others.language_id,
			others.leader_monster_id,
			others.leader_monster_level,
			others.last_login_datetime
			);

		data.Add(add);

		return true;
	}

	public static string StringifyJson()
	{
		string str = string.Empty;

		// The output is a named member with no enclosing braces, so the caller must place it
		// inside a JSON object.
		str += "\"FriendListData\":[";

		int len = Length();
		for(int i = 0; i < len; ++i)
		{
			str += "{";
			str += "\"disp_user_id\":\"" + Get(i).disp_user_id + "\",";
			str += "\"user_name\":\"" + Get(i).user_name + "\",";
			str += "\"user_level\":\"" + Get(i).user_level + "\",";
			str += "\"friend_count\":\"" + Get(i).friend_count + "\",";
			str += "\"language_id\":\"" + Get(i).language_id + "\",";
			str += "\"leader_monster_id\":\"" + Get(i).leader_monster_id + "\",";
			str += "\"leader_monster_level\":\"" + Get(i).leader_monster_level + "\",";
			str += "\"last_login_datetime\":\"" + Get(i).last_login_datetime + "\"";
			str += "}";

			// A comma goes between entries but not after the last one. An empty list gives
			// "FriendListData":[].
			if(i != len - 1) str += ",";
		}

		str += "]";

		return str;
	}

	public static void ParseJson(JsonData json)
	{
		List<T_friend_list> tmpList = new List<T_friend_list>();

		for(int i = 0; i < json.Count; ++i)
		{
			JsonData child = json[i];
			T_friend_list friend = ParseJsonObj(child);
			// Null results from ParseJsonObj (None elements) are dropped, so indices count only
			// the kept entries.
			if(friend != null) tmpList.Add(friend);
		}

		data = tmpList;
	}

	public static T_friend_list ParseJsonObj(JsonData obj)
	{
		if(obj.GetJsonType() != JsonType.None)
		{
			// Only user_name is passed through ConnectBase.ReplaceUTF16 before storage; the other
			// fields are kept as their raw ToString text.
			string user_name = ConnectBase.ReplaceUTF16(obj.GetField("user_name").ToString());

			return new T_friend_list(
				obj.GetField("disp_user_id").ToString(),
				user_name,
				obj.GetField("user_level").ToString(),
				obj.GetField("friend_count").ToString(),
				obj.GetField("language_id").ToString(),
				obj.GetField("leader_monster_id").ToString(),
				obj.GetField("leader_monster_level").ToString(),
				obj.GetField("last_login_datetime").ToString()
			);
		}

		return null;
	}
}
