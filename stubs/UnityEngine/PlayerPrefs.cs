// Stand-in for the Unity engine: PlayerPrefs, kept in the file "PlayerPrefs.txt" under the persistent data path
// (read when first used after EngineHost.Init, written by Save() and by EngineHost.Quit()).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		internal const string kFileName = "PlayerPrefs.txt";
		static Dictionary<string, object> s_Values;
		static readonly object s_Lock = new object();

		internal static void ClearCache()
		{
			lock (s_Lock)
			{
				s_Values = null;
			}
		}

		internal static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, kFileName); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				// Unity keeps prefs in its own native store. This stub reads its text file once,
				// on first use, so edits to the file after that read are not seen until ClearCache
				// drops the cache.
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					ReadFile(s_Values);
				}
				return s_Values;
			}
		}

		// One entry a line: type letter (i, f, s), tab, base64 key, tab, value (base64 for strings).
		static void ReadFile(Dictionary<string, object> values)
		{
			string path = FilePath;
			if (!File.Exists(path))
			{
				return;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				try
				{
					string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
					switch (parts[0])
					{
						case "i":
							values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
							break;
						case "f":
							values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
							break;
						case "s":
							values[key] = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2]));
							break;
					}
				}
				catch (FormatException)
				{
				}
			}
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				if (s_Values == null)
				{
					return;
				}
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, object> kv in s_Values)
				{
					string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key));
					if (kv.Value is int)
					{
						sb.Append("i\t").Append(key).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture)).Append('\n');
					}
					else if (kv.Value is float)
					{
						sb.Append("f\t").Append(key).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)).Append('\n');
					}
					else
					{
						sb.Append("s\t").Append(key).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)kv.Value))).Append('\n');
					}
				}
				string path = FilePath;
				string dir = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
				{
					Directory.CreateDirectory(dir);
				}
				File.WriteAllText(path, sb.ToString());
			}
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				Values[key] = value;
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_Lock)
			{
				Values[key] = value;
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				Values[key] = value ?? "";
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
			}
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
			}
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				return Values.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				Values.Remove(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Values.Clear();
			}
		}
	}
}
