/*
 * Keeps a static table of jewel-cost entries parsed from JSON and answers lookups by enum ID. Get
 * scans the list for the entry whose string id equals the enum's decimal value. GetConsumeNum and
 * GetDiscount turn the string costs into ints, and CheckEnable tests the current game time against
 * the entry's start and end. ParseJson swaps in a whole new list, so before the first parse Get
 * returns null and the cost helpers return 0.
 */
using UnityEngine;

using System.Collections.Generic;

using LitJson;

public class ConsumeData
{
	public ConsumeData()
	{

	}

	public enum ID
	{
		REFRESH_ENERGY = 0x01,
		STORAGE_ROBOT = 0x02,
		STORAGE_CHIP = 0x03,
		MISSION_CONTINUE = 0x04,
		STORAGE_PARTS = 0x05,

		MAX
	}

	private static List<T_consume> consumeList = new List<T_consume>();

	public static T_consume Get(ID i)
	{
		// The enum is compared as its decimal text, so STORAGE_CHIP (0x03) matches the id "3" but
		// not "03".
		string str = ((int)i).ToString();

		foreach(T_consume data in consumeList)
		{
			if(data.id == str) return data;
		}

		return null;
	}
	public static int GetConsumeNum(ID i)
	{
		return GetConsumeNum(Get(i));
	}
	public static int GetConsumeNum(T_consume dat)
	{
		if(dat == null)
		{
			return 0;
		}

		// consume_jewel must hold numeric text; Convert.ToInt32 throws a FormatException on an
		// empty or non-numeric string.
		return System.Convert.ToInt32(dat.consume_jewel);
	}

	public static int GetDiscount(T_consume dat)
	{
		if(dat == null)
		{
			return 0;
		}

		int consume_jewel = System.Convert.ToInt32(dat.consume_jewel);
		int default_consume_jewel = System.Convert.ToInt32(dat.default_consume_jewel);

		// Example: a default of 100 and a current cost of 80 give 20. If the current cost is above
		// the default, the result is negative.
		return default_consume_jewel - consume_jewel;
	}

	public static bool CheckEnable(T_consume dat)
	{
		return CheckEnable(dat, UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTime()));
	}
	public static bool CheckEnable(T_consume dat, System.DateTime now)
	{
		// Unlike the other helpers, this overload does not check dat for null. Both bounds go
		// through Convert.ToInt32 before widening, so a value outside the int range throws.
		long start = System.Convert.ToInt32(dat.start_at);
		long end = System.Convert.ToInt32(dat.end_at);

		return UtilityFunc.InTime(now, start, end);
	}

	public static void ParseJson(JsonData json)
	{
		List<T_consume> data = new List<T_consume>();

		for(int i = 0; i < json.Count; ++i)
		{
			JsonData child = json[i];

			// Null or None elements are skipped; any field absent from an element stays as an
			// empty string.
			if(child == null || child.GetJsonType() == JsonType.None) continue;

			string id = string.Empty;
			string name = string.Empty;
			string default_consume_jewel = string.Empty;
			string consume_jewel = string.Empty;
			string start_at = string.Empty;
			string end_at = string.Empty;
			
			JsonData val;

			val = child.GetField("id");					if(val != null) id = val.ToString();
			val = child.GetField("name");				if(val != null) name = val.ToString();
			val = child.GetField("default_consume_jewel");		if(val != null) default_consume_jewel = val.ToString();
			val = child.GetField("consume_jewel");		if(val != null) consume_jewel = val.ToString();
			val = child.GetField("start_at");			if(val != null) start_at = val.ToString();
			val = child.GetField("end_at");				if(val != null) end_at = val.ToString();

			data.Add(new T_consume(id, name, default_consume_jewel, consume_jewel, start_at, end_at));
		}

		// The new list replaces the old one in a single assignment, so entries from an earlier
		// parse are not merged in.
		consumeList = data;
	}


}
