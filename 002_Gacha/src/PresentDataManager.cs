/*
 * Holds the player's present list in a static list that ParseJson fills from a JSON array and
 * StringifyJson writes back out as a JSON fragment. Each entry is a T_present whose fields all
 * stay strings, so numbers such as robot_quantity are parsed only when read through
 * IsRecieveRobot. Get, Length and the lookups all read whatever list the last ParseJson call
 * installed. Until ParseJson runs, the list is empty, Length returns 0 and any Get throws. All
 * members are static, so every caller shares this one list.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
///  プレゼントに関するデータ扱うクラス
/// </summary>
public class PresentDataManager
{
	/// <summary>
	///  データ
	/// </summary>
	private static List<T_present> data = new List<T_present>();
	
	// データ
	/// <summary>
	///  データ取得
	/// </summary>
	/// <returns>データ</returns>
	public static T_present Get(int idx)
	{
		// Plain list indexing: an idx below 0 or at least Length() throws
		// ArgumentOutOfRangeException.
		return data[idx];
	}
	
	/// <summary>
	///  データ長を取得
	/// </summary>
	/// <returns>データ長</returns>
	public static int Length()
	{
		return data.Count;
	}
	
	/// <summary>
	/// presentで届くロボットの数を取得
	/// </summary>
	/// <param name="idx">インデックス</param>
	/// <returns>prsentで届くロボット数</returns>
	public static int IsRecieveRobot(int idx)
	{
		// A robot_id of "-1" marks a present without a robot, so the count is 0. Otherwise
		// robot_quantity is parsed, so "3" gives 3. int.Parse throws FormatException when the text
		// is not an integer, such as the empty string ParseJson stores for a missing field.
		if (data[idx].robot_id != "-1"){
			return int.Parse(data[idx].robot_quantity);
		}
		
		return 0;
	}
	
	/// <summary>
	/// 指定のpresent_idのプレゼントが存在しているか
	/// </summary>
	/// <param name="present_id">present_id</param>
	/// <returns>指定のpresent_idのプレゼントが存在しているか</returns>
	public static bool IsPresentExist(string present_id)
	{
		// Linear scan comparing present_id with ordinal string equality, so "7" and "07" are
		// different ids; an empty list returns false.
		int length = Length();
		
		if (length > 0)
		{
			for(var i = 0; i < length; i ++)
			{
				if (data[i].present_id == present_id)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// 書き出し用Json取得
	/// </summary>
	/// <returns>JSON</returns>
	public static string StringifyJson()
	{
		string json = string.Empty;
		
		// The result is a key and an array only, with no enclosing braces, so the caller must
		// place it inside a JSON object.
		json += "\"PresentData\":[";
		
		int len = Length();
		
		for (int i = 0; i < len; i++) {
			
			json += "{";
			
			// Every value, numeric or not, is written between quotes, so whatever reads this back
			// gets strings, matching how ParseJson stores them.
			json += "\"present_id\":\"" + PresentDataManager.Get(i).present_id + "\",";
			json += "\"present_at\":\"" + PresentDataManager.Get(i).present_at + "\",";
			json += "\"is_new\":\"" + PresentDataManager.Get(i).is_new + "\",";
			json += "\"subject\":\"" + PresentDataManager.Get(i).subject + "\",";
			json += "\"money\":\"" + PresentDataManager.Get(i).money + "\",";
			json += "\"jewel\":\"" + PresentDataManager.Get(i).jewel + "\",";
			json += "\"pilot_id\":\"" + PresentDataManager.Get(i).pilot_id + "\",";
			json += "\"pilot_rarity\":\"" + PresentDataManager.Get(i).pilot_rarity + "\",";
			json += "\"pilot_level\":\"" + PresentDataManager.Get(i).pilot_level + "\",";
			json += "\"robot_id\":\"" + PresentDataManager.Get(i).robot_id + "\",";
			json += "\"robot_level\":\"" + PresentDataManager.Get(i).robot_level + "\",";
			json += "\"robot_custom_tip_slot\":\"" + PresentDataManager.Get(i).robot_custom_tip_slot + "\",";
			json += "\"robot_quantity\":\"" + PresentDataManager.Get(i).robot_quantity + "\",";
			json += "\"robot_parts_id\":\"" + PresentDataManager.Get(i).robot_parts_id + "\",";
			json += "\"robot_parts_quantity\":\"" + PresentDataManager.Get(i).robot_parts_quantity + "\",";
			json += "\"custom_tip_id\":\"" + PresentDataManager.Get(i).custom_tip_id + "\",";
			json += "\"custom_tip_quantity\":\"" + PresentDataManager.Get(i).custom_tip_quantity + "\",";
			json += "\"dog_tag_id\":\"" + PresentDataManager.Get(i).dog_tag_id + "\",";
			json += "\"dog_tag_quantity\":\"" + PresentDataManager.Get(i).dog_tag_quantity + "\",";
			json += "\"item_id\":\"" + PresentDataManager.Get(i).item_id + "\",";
			json += "\"item_quantity\":\"" + PresentDataManager.Get(i).item_quantity + "\"";
			
			json += "}";
			
			// The comma goes after every object but the last. With len 3, commas follow i 0 and 1
			// only. With len 0 the output is "PresentData":[].
			if (i != len - 1){
				json += ",";
			}
			
		}
		
		json += "]";	
		
		return json;
	}
	
	/// <summary>
	///  jsonに記載されているプレゼント情報を格納。
	/// </summary>
	/// <param name="json">読み込み元のjson</param>
	public static void ParseJson(JsonData json)
	{
		// Building into a fresh list and assigning it at the end means Get and Length keep seeing
		// the previous presents until parsing finishes. An exception midway leaves the old list in
		// place.
		List<T_present> dataList = new List<T_present>();
		
		for (int i = 0; i < json.Count; i++) {
			
			JsonData tempData = json[i];
			
			// Null entries and entries of JsonType.None are dropped, so the new list can be
			// shorter than json.Count and its indices need not match the source array.
			if (tempData == null) {
				
				continue;
				
			} else if (tempData.GetJsonType () == JsonType.None) {
				
				continue;
			}
			// A key for which GetField returns null leaves its value as string.Empty.
			string present_id = string.Empty;
			string present_at = string.Empty;
			string is_new = string.Empty;
			string subject = string.Empty;
			string money = string.Empty;
			string jewel = string.Empty;
			string pilot_id = string.Empty;
			string pilot_rarity = string.Empty;
			string pilot_level = string.Empty;
			string robot_id = string.Empty;
			string robot_level = string.Empty;
			string robot_custom_tip_slot = string.Empty;
			string robot_quantity = string.Empty;
			string design_robot_id = string.Empty;
			string robot_parts_id = string.Empty;
			string robot_parts_quantity = string.Empty;
			string custom_tip_id = string.Empty;
			string custom_tip_quantity = string.Empty;
			string dog_tag_id = string.Empty;
			string dog_tag_quantity = string.Empty;
			string item_id = string.Empty;
			string item_quantity = string.Empty;

			
			JsonData field;
			field = tempData.GetField ("present_id");
			if (field != null) {present_id = field.ToString();}
			field = tempData.GetField ("present_at");
			if (field != null) {present_at = field.ToString();}
			field = tempData.GetField ("is_new");
			if (field != null) {is_new = field.ToString();}
			field = tempData.GetField ("subject");
			if (field != null) {subject = field.ToString();}
			field = tempData.GetField ("money");
			if (field != null) {money = field.ToString();}
			field = tempData.GetField ("jewel");
			if (field != null) {jewel = field.ToString();}
			field = tempData.GetField ("pilot_id");
			if (field != null) {pilot_id = field.ToString();}
			field = tempData.GetField ("pilot_rarity");
			if (field != null) {pilot_rarity = field.ToString();}
			field = tempData.GetField ("pilot_id");
			if (field != null) {pilot_id = field.ToString();}
			field = tempData.GetField ("pilot_level");
			if (field != null) {pilot_level = field.ToString();}
			field = tempData.GetField ("robot_id");
			if (field != null) {robot_id = field.ToString();}
			field = tempData.GetField ("robot_level");
			if (field != null) {robot_level = field.ToString();}
			field = tempData.GetField ("robot_custom_tip_slot");
			if (field != null) {robot_custom_tip_slot = field.ToString();}
			field = tempData.GetField ("robot_quantity");
			if (field != null) {robot_quantity = field.ToString();}
			field = tempData.GetField ("design_robot_id");
			if (field != null) {design_robot_id = field.ToString();}
			field = tempData.GetField ("robot_parts_id");
			if (field != null) {robot_parts_id = field.ToString();}
			field = tempData.GetField ("robot_parts_quantity");
			if (field != null) {robot_parts_quantity = field.ToString();}
			field = tempData.GetField ("custom_tip_id");
			if (field != null) {custom_tip_id = field.ToString();}
			field = tempData.GetField ("custom_tip_quantity");
			if (field != null) {custom_tip_quantity = field.ToString();}
			field = tempData.GetField ("dog_tag_id");
			if (field != null) {dog_tag_id = field.ToString();}
			field = tempData.GetField ("dog_tag_quantity");
			if (field != null) {dog_tag_quantity = field.ToString();}
			field = tempData.GetField ("item_id");
			if (field != null) {item_id = field.ToString();}
			field = tempData.GetField ("item_quantity");
			if (field != null) {item_quantity = field.ToString();}


			// Arguments are positional and must follow the T_present constructor order;
			// design_robot_id sits between robot_quantity and robot_parts_id.
			dataList.Add(new T_present( present_id, present_at, is_new, subject, money, jewel, pilot_id,
							pilot_rarity, pilot_level, robot_id, robot_level, robot_custom_tip_slot,
							robot_quantity, design_robot_id, robot_parts_id, robot_parts_quantity, custom_tip_id,
							custom_tip_quantity, dog_tag_id, dog_tag_quantity, item_id,
							item_quantity ));
			
		}
		
		// Replaces the whole list, so presents from an earlier parse that are absent from this
		// json are gone.
		data = dataList;
	}
}
