using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;

/// <summary>
/// Small key/value store meant to outlive a reinstall (it keeps the uuid password). It is held in
/// memory and written as one JSON object of strings to external_data.json under
/// Application.persistentDataPath.
/// </summary>
public static class ExternalDataHolder
{
	private static readonly string FILE_NAME = "external_data.json";

	private static Dictionary<string, string> s_Params = new Dictionary<string, string>();

	private static string GetFilePath()
	{
		return Application.persistentDataPath + "/" + FILE_NAME;
	}

	/// <summary>
	/// Reads the file into memory; a missing or broken file gives an empty store.
	/// </summary>
	public static void Load()
	{
		s_Params = new Dictionary<string, string>();
		try
		{
			string path = GetFilePath();
			if (!File.Exists(path))
			{
				return;
			}
			JsonData json = JsonDataExtensions.ToObject(File.ReadAllText(path));
			if (json == null || !json.IsObject)
			{
				return;
			}
			foreach (string key in json.Keys)
			{
				JsonData val = json[key];
				s_Params[key] = (val == null) ? string.Empty : val.ToString();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("ExternalDataHolder.Load: " + e.Message);
		}
	}

	/// <summary>
	/// Writes the whole store to the file; false when it could not be written.
	/// </summary>
	public static bool Save()
	{
		try
		{
			JsonData json = new JsonData();
			json.SetJsonType(JsonType.Object);
			foreach (KeyValuePair<string, string> pair in s_Params)
			{
				json[pair.Key] = pair.Value;
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(GetFilePath(), json.ToJson());
			return true;
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("ExternalDataHolder.Save: " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// The value of key, or an empty string when it is not set.
	/// </summary>
	public static string GetParam(string key)
	{
		string val;
		if (key != null && s_Params.TryGetValue(key, out val))
		{
			return val;
		}
		return string.Empty;
	}

	/// <summary>
	/// Sets key in memory; Save writes it out.
	/// </summary>
	public static void SetParam(string key, string val)
	{
		s_Params[key] = (val == null) ? string.Empty : val;
	}

	public static bool ContainsKey(string key)
	{
		return key != null && s_Params.ContainsKey(key);
	}
}
