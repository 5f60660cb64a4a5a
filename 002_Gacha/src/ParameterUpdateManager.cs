using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

/// <summary>
/// Keeps the master tables downloaded by MenuStateResourceDownload and hands them to the
/// ParameterM_* loaders, which fall back to their bundled asset for a table kept here.
///
/// Files under Application.persistentDataPath:
///   table/M_xxx.json        one table, as saved by SaveLocalTable and committed by SaveAll:
///                           {"M_xxx":[["col1","col2",...],["v1","v2",...],...]}
///                           (first row: the column names; each later row: one record, its
///                           values in column order).
///   table/table_list.json   JSON array of the names of the committed tables.
///   table/tmp/M_xxx.json    a table saved during the current download, not yet committed.
/// </summary>
public class ParameterUpdateManager : BaseSaveFileManager
{
	private static readonly string UPDATE_DIR = "table";
	private static readonly string TEMP_DIR = "table/tmp";
	private static readonly string LIST_FILE = "table/table_list.json";
	private static readonly string EXT = ".json";

	private ParameterUpdateManager()
	{
	}

	/// <summary>
	/// Makes the table folders and empties the folder of uncommitted tables left by a download
	/// that did not finish.
	/// </summary>
	public static void CreateUpdateDirectory()
	{
		try
		{
			Directory.CreateDirectory(PATH + "/" + UPDATE_DIR);
			string temp = PATH + "/" + TEMP_DIR;
			if (Directory.Exists(temp))
			{
				foreach (string file in Directory.GetFiles(temp))
				{
					File.Delete(file);
				}
			}
			Directory.CreateDirectory(temp);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("ParameterUpdateManager.CreateUpdateDirectory: " + e.Message);
		}
	}

	/// <summary>
	/// True when tables have been committed and every committed table file is still there.
	/// </summary>
	public static bool IsExistsAllUpdateTable()
	{
		List<string> names = LoadTableList();
		if (names.Count == 0)
		{
			return false;
		}
		foreach (string name in names)
		{
			if (!isExist(UPDATE_DIR + "/" + name + EXT))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Saves one downloaded table ({"name":[[columns],[row],...]}) as uncommitted. False when the
	/// name or the JSON is not a table, or the file cannot be written.
	/// </summary>
	public static bool SaveLocalTable(string table_name, string json)
	{
		if (!IsValidName(table_name))
		{
			return false;
		}
		JsonData table = ReadTable(table_name, json);
		if (table == null)
		{
			Debug.LogWarning("ParameterUpdateManager.SaveLocalTable: not a table: " + table_name);
			return false;
		}
		if (!Directory.Exists(PATH + "/" + TEMP_DIR))
		{
			CreateUpdateDirectory();
		}
		return _Write(TEMP_DIR + "/" + table_name + EXT, json);
	}

	/// <summary>
	/// Commits every table saved since the last commit, adds their names to the table list and
	/// makes the loaders read them again. False on a file error.
	/// </summary>
	public static bool SaveAll()
	{
		try
		{
			List<string> names = LoadTableList();
			string temp = PATH + "/" + TEMP_DIR;
			if (Directory.Exists(temp))
			{
				foreach (string file in Directory.GetFiles(temp, "*" + EXT))
				{
					string name = Path.GetFileNameWithoutExtension(file);
					string dest = PATH + "/" + UPDATE_DIR + "/" + name + EXT;
					if (File.Exists(dest))
					{
						File.Delete(dest);
					}
					File.Move(file, dest);
					if (!names.Contains(name))
					{
						names.Add(name);
					}
				}
			}

			JsonData list = new JsonData();
			list.SetJsonType(JsonType.Array);
			foreach (string name in names)
			{
				list.Add(name);
			}
			if (!_Write(LIST_FILE, list.ToJson()))
			{
				return false;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("ParameterUpdateManager.SaveAll: " + e.Message);
			return false;
		}

		ReleaseAllUpdateTable();
		return true;
	}

	/// <summary>
	/// The committed table table_name as the loaders read it: a JSON array whose element 0 lists
	/// the column names and whose later elements are the rows. Null when there is none.
	/// </summary>
	public static JsonData GetJsonObj(string table_name)
	{
		if (!IsValidName(table_name))
		{
			return null;
		}
		string file = UPDATE_DIR + "/" + table_name + EXT;
		if (!isExist(file))
		{
			return null;
		}
		return ReadTable(table_name, _Read(file));
	}

	/// <summary>
	/// Drops the tables the loaders hold, so the next Get of each reads the files again.
	/// </summary>
	public static void ReleaseAllUpdateTable()
	{
		ParameterM_attr.ReleaseUpdateTable();
		ParameterM_chapter.ReleaseUpdateTable();
		ParameterM_condition.ReleaseUpdateTable();
		ParameterM_const.ReleaseUpdateTable();
		ParameterM_custom_tip.ReleaseUpdateTable();
		ParameterM_custom_tip_attached.ReleaseUpdateTable();
		ParameterM_custom_tip_attached_condition.ReleaseUpdateTable();
		ParameterM_cut_in.ReleaseUpdateTable();
		ParameterM_dog_tag.ReleaseUpdateTable();
		ParameterM_item.ReleaseUpdateTable();
		ParameterM_leader_skill.ReleaseUpdateTable();
		ParameterM_leader_skill_level.ReleaseUpdateTable();
		ParameterM_mission.ReleaseUpdateTable();
		ParameterM_mission_enemy.ReleaseUpdateTable();
		ParameterM_mission_enemy_camp.ReleaseUpdateTable();
		ParameterM_pilot.ReleaseUpdateTable();
		ParameterM_pilot_level.ReleaseUpdateTable();
		ParameterM_pilot_param.ReleaseUpdateTable();
		ParameterM_pilot_promote.ReleaseUpdateTable();
		ParameterM_pilot_rarity.ReleaseUpdateTable();
		ParameterM_product.ReleaseUpdateTable();
		ParameterM_raid_boss.ReleaseUpdateTable();
		ParameterM_raid_boss_param.ReleaseUpdateTable();
		ParameterM_robot.ReleaseUpdateTable();
		ParameterM_robot_best_pilot.ReleaseUpdateTable();
		ParameterM_robot_category.ReleaseUpdateTable();
		ParameterM_robot_convert.ReleaseUpdateTable();
		ParameterM_robot_level.ReleaseUpdateTable();
		ParameterM_robot_param.ReleaseUpdateTable();
		ParameterM_robot_parts.ReleaseUpdateTable();
		ParameterM_robot_weapon.ReleaseUpdateTable();
		ParameterM_skill.ReleaseUpdateTable();
		ParameterM_skill_level.ReleaseUpdateTable();
		ParameterM_skill_timer.ReleaseUpdateTable();
		ParameterM_skill_type.ReleaseUpdateTable();
		ParameterM_user_level.ReleaseUpdateTable();
	}

	/// <summary>
	/// The array under table_name in text, when it holds the header row and at least one row (a
	/// table without rows counts as none: the loaders index row 0 of what they build).
	/// </summary>
	private static JsonData ReadTable(string table_name, string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		JsonData json = JsonDataExtensions.ToObject(text);
		if (json == null || !json.IsObject || !json.ContainsKey(table_name))
		{
			return null;
		}
		JsonData table = json[table_name];
		if (table == null || !table.IsArray || table.Count < 2 || !table[0].IsArray)
		{
			return null;
		}
		return table;
	}

	private static List<string> LoadTableList()
	{
		List<string> names = new List<string>();
		string text = _Read(LIST_FILE);
		JsonData list = JsonDataExtensions.ToObject(text);
		if (list != null && list.IsArray)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null && IsValidName(list[i].ToString()))
				{
					names.Add(list[i].ToString());
				}
			}
		}
		return names;
	}

	/// <summary>
	/// Table names become file names: letters, digits and '_' only.
	/// </summary>
	private static bool IsValidName(string table_name)
	{
		if (string.IsNullOrEmpty(table_name))
		{
			return false;
		}
		foreach (char c in table_name)
		{
			if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_'))
			{
				return false;
			}
		}
		return true;
	}
}
