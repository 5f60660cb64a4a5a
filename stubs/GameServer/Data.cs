// Stands in for the game's server: the small data set (gacha, shop, rewards) read from data/, and the game's own master
// tables (002_Gacha/Resources/parameter) and text tables (002_Gacha/Resources/text) as its tables and texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class GameData
	{
		/// <summary>Master tables by name (M_xxx): rows as objects, column name to value.</summary>
		public static readonly Dictionary<string, List<JsonObject>> Tables = new Dictionary<string, List<JsonObject>>();
		/// <summary>Language (en, jp) to its text table as the XML StringTable reads: the game's text/LANG/strings.</summary>
		public static readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
		/// <summary>data/game.json: gacha, shop, banners, bonuses, starting units, rewards.</summary>
		public static JsonObject Game;

		public static string TableVersion = "1";
		public static string TextVersion = "1";

		public static void Load(string dir)
		{
			string resources = ResourcesDir(dir);
			foreach (string file in Directory.GetFiles(Path.Combine(resources, "parameter"), "ParameterM_*.asset"))
			{
				// {"type":"ParameterM_xxx","fields":{"Table":[rows...]}}, served as M_xxx
				string name = Path.GetFileNameWithoutExtension(file).Substring("Parameter".Length);
				JsonArray rows = JsonNode.Parse(File.ReadAllText(file))["fields"]["Table"].AsArray();
				List<JsonObject> list = new List<JsonObject>();
				foreach (JsonNode r in rows) list.Add(r.AsObject());
				Tables[name] = list;
			}
			foreach (string lang in Directory.GetDirectories(Path.Combine(resources, "text"))) Texts[Path.GetFileName(lang)] = File.ReadAllText(Path.Combine(lang, "strings.xml"));
			Game = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "game.json"))).AsObject();
			TableVersion = Str(Game["table_version"], "1");
			TextVersion = Str(Game["text_version"], "1");
		}

		/// <summary>The game's 002_Gacha/Resources, looked for above the data folder (the source one or the build's copy).</summary>
		static string ResourcesDir(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string t = Path.Combine(d.FullName, "002_Gacha", "Resources");
				if (Directory.Exists(t)) return t;
			}
			throw new DirectoryNotFoundException("002_Gacha/Resources not found above " + dir);
		}

		public static List<JsonObject> Table(string name)
		{
			List<JsonObject> t;
			return Tables.TryGetValue(name, out t) ? t : new List<JsonObject>();
		}

		/// <summary>First row of a table whose column equals value (compared as text); null when none.</summary>
		public static JsonObject Row(string table, string column, object value)
		{
			string v = value.ToString();
			foreach (JsonObject r in Table(table))
			{
				if (r[column] != null && r[column].ToString() == v) return r;
			}
			return null;
		}

		public static JsonObject Row(string table, string c1, object v1, string c2, object v2)
		{
			foreach (JsonObject r in Table(table))
			{
				if (r[c1] != null && r[c1].ToString() == v1.ToString() && r[c2] != null && r[c2].ToString() == v2.ToString()) return r;
			}
			return null;
		}

		public static int Int(JsonNode n, int def = 0)
		{
			int v;
			return n != null && int.TryParse(n.ToString(), out v) ? v : def;
		}

		public static string Str(JsonNode n, string def = "")
		{
			return n == null ? def : n.ToString();
		}

		/// <summary>
		/// One page of a table as ConnectGetTableData's reader wants it: {"M_xxx":[...]} where the page at
		/// offset 0 starts with the header row (column names) and every other element is a row of values in
		/// column order; an offset past the end gives an empty array, which ends the download.
		/// </summary>
		public static string TablePage(string name, int offset, int count)
		{
			List<JsonObject> rows = Table(name);
			List<string> columns = new List<string>();
			foreach (JsonObject r in rows)
			{
				foreach (var kv in r)
				{
					if (!columns.Contains(kv.Key)) columns.Add(kv.Key);
				}
			}
			JsonArray page = new JsonArray();
			if (offset < rows.Count)
			{
				if (offset == 0)
				{
					JsonArray header = new JsonArray();
					foreach (string c in columns) header.Add(c);
					page.Add(header);
				}
				for (int i = offset; i < rows.Count && i < offset + count; i++)
				{
					JsonArray row = new JsonArray();
					foreach (string c in columns)
					{
						JsonNode v = rows[i][c];
						// cells are strings, never null; a column a row lacks reads "0" like the row classes' default
						row.Add(v == null ? "0" : v.ToString());
					}
					page.Add(row);
				}
			}
			JsonObject o = new JsonObject();
			o[name] = page;
			return Program.ToJson(o);
		}

		/// <summary>A deep copy of a node from game.json, so answers never share nodes with the data set.</summary>
		public static JsonNode Copy(JsonNode n)
		{
			return n == null ? null : JsonNode.Parse(n.ToJsonString());
		}
	}
}
