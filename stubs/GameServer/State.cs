// Stands in for the game's server: every player's state, kept in memory while the program runs.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Robot
	{
		public int Id;            // user_has_robot_id
		public int RobotId;
		public int Level = 1;
		public int TotalExp;
		public int SkillLevel = 1;
		public int Slot = 2;
		public List<int> Chips = new List<int>();   // custom_tip_id per slot (the chip leaves the storage), -1 empty
		public bool Protected;
		public long CreateAt;
	}

	public class Pilot
	{
		public int PilotId;
		public int Rarity = 1;
		public int Level = 1;
		public int TotalExp;
		public long CreateAt;
	}

	public class Owned
	{
		public int Id;            // user_has_*_id
		public int MasterId;      // robot_parts_id / custom_tip_id / robot_id (plan)
		public bool Protected;
		public long CreateAt;
	}

	public class Present
	{
		public int Id;
		public JsonObject Reward;  // the reward fields (money, jewel, item_id/item_quantity, robot_id...)
		public string Message;
		public long CreateAt;
		public bool Received;
	}

	public class TeamSlot
	{
		public int Team, Unit, PilotId, RobotUserId;
		public string X = "0", Y = "0";
	}

	public class Player
	{
		public string Uuid, Password, ApplicationId, PrivateUserId, DispUserId;
		public string SessionId, SessionKey;
		public string Name = "";
		public int AttrId = 1;
		public string BirthDate = "";
		public int Level = 1, TotalExp;
		public long EnergyRefreshAt;
		public int Money = 10000, Jewel = 500, FreeJewel = 500;
		public int RobotStorage = 50, ChipStorage = 50;
		public int InviteCount;
		public bool IsInvited;
		public string InvitedBy = "";
		public int TutorialProgress;
		public string ParentalPassword = "";
		public string TransferPassword = "";

		public List<Robot> Robots = new List<Robot>();
		public Dictionary<int, Pilot> Pilots = new Dictionary<int, Pilot>();
		public List<Owned> Plans = new List<Owned>();
		public List<Owned> Parts = new List<Owned>();
		public List<Owned> Chips = new List<Owned>();
		public SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
		public SortedDictionary<int, int> DogTags = new SortedDictionary<int, int>();
		public SortedDictionary<int, string> RobotDict = new SortedDictionary<int, string>();
		public SortedDictionary<int, int> PilotDict = new SortedDictionary<int, int>();   // pilot_id -> highest rarity
		public SortedSet<int> PilotSeen = new SortedSet<int>();   // pilots met (a beaten enemy's dictionary_pilot_id), not owned
		public SortedSet<int> PartsDict = new SortedSet<int>();
		public SortedSet<int> ChipDict = new SortedSet<int>();
		public int ActiveTeam = 1;
		public List<TeamSlot> Team = new List<TeamSlot>();
		public Dictionary<string, string> Options = new Dictionary<string, string>();
		public SortedDictionary<int, string> MissionStatus = new SortedDictionary<int, string>();
		public SortedDictionary<int, string> ChapterStatus = new SortedDictionary<int, string>();
		public List<Present> Presents = new List<Present>();
		public List<string> Friends = new List<string>();
		public List<string> RequestsIn = new List<string>();
		public List<string> RequestsOut = new List<string>();
		public Dictionary<int, List<int>> BoxDrawn = new Dictionary<int, List<int>>();  // gasha_id -> prize indexes drawn
		public HashSet<string> UsedCampaignCodes = new HashSet<string>();
		public int LoginBonusDay;
		public string LastLoginDate = "";
		public int PlayingMission;
		public bool Continued;
		public List<string> PendingPurchases = new List<string>();
		// raid
		public int RaidScore;
		public int RaidRoomId;
		public int RaidBossDamage;
		public bool RaidHelpRequested;
		public List<JsonObject> RaidReports = new List<JsonObject>();
		public long LastSeen;
		public int NextUserId = 1;
	}

	public static class State
	{
		public static readonly object Lock = new object();
		public static readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
		static Player s_Last;
		static int s_NextDisp = 100000001;
		static readonly Random s_Random = new Random();

		public static Random Rng { get { return s_Random; } }

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// The player a request belongs to: by uuid (the client sends it with almost every controller), else by
		/// session_id, else (controllers that send no identity, like get/shop/list) the last player seen.
		/// </summary>
		public static Player Find(Request req)
		{
			Player p = null;
			string uuid = req.Get("uuid");
			if (uuid != "") Players.TryGetValue(uuid, out p);
			// a session the player has logged in past (e.g. from another device) has expired
			if (p != null && req.Get("session_id") != "" && req.Get("session_id") != p.SessionId) throw new ServerError("11_SESSION_EXPIRE");
			if (p == null && req.Get("session_id") != "")
			{
				foreach (Player q in Players.Values)
				{
					if (q.SessionId == req.Get("session_id")) { p = q; break; }
				}
			}
			if (p == null && uuid == "" && !req.Has("session_id") && req.Controller != "register" && req.Controller != "continue") p = s_Last;
			if (p != null)
			{
				s_Last = p;
				p.LastSeen = Now();
			}
			return p;
		}

		public static Player Create()
		{
			Player p = new Player();
			p.Uuid = Guid.NewGuid().ToString();
			p.Password = Guid.NewGuid().ToString();
			p.ApplicationId = Guid.NewGuid().ToString();
			p.DispUserId = (s_NextDisp++).ToString();
			p.PrivateUserId = p.DispUserId;
			p.EnergyRefreshAt = Now();
			Players[p.Uuid] = p;
			s_Last = p;
			return p;
		}

		public static Player ByDispId(string disp)
		{
			foreach (Player q in Players.Values)
			{
				if (q.DispUserId == disp) return q;
			}
			return null;
		}

		// ---------------------------------------------------------------- energy and levels

		public static int MaxEnergy(Player p)
		{
			JsonObject row = UserLevelRow(p.TotalExp);
			return row == null ? 50 : GameData.Int(row["energy_max"], 50);
		}

		public static JsonObject UserLevelRow(int totalExp)
		{
			JsonObject best = null;
			foreach (JsonObject r in GameData.Table("M_user_level"))
			{
				if (GameData.Int(r["total_exp_start"]) <= totalExp) best = r;
			}
			return best;
		}

		/// <summary>Energy now: full when energy_refresh_at is past; one point per 480 s (as the client counts).</summary>
		public static int Energy(Player p)
		{
			int max = MaxEnergy(p);
			long remain = Math.Max(0, p.EnergyRefreshAt - Now());
			return (int)(max - (remain + 479) / 480);
		}

		public static bool UseEnergy(Player p, int use)
		{
			if (use <= 0) return true;
			if (Energy(p) < use) return false;
			long start = Math.Max(p.EnergyRefreshAt, Now());
			p.EnergyRefreshAt = start + use * 480L;
			return true;
		}

		public static void RefillEnergy(Player p)
		{
			p.EnergyRefreshAt = Now();
		}

		public static bool AddUserExp(Player p, int exp)
		{
			int old = p.Level;
			p.TotalExp += exp;
			JsonObject row = UserLevelRow(p.TotalExp);
			if (row != null) p.Level = GameData.Int(row["level"], p.Level);
			if (p.Level > old) RefillEnergy(p);
			return p.Level > old;
		}

		public static bool SpendJewel(Player p, int jewel)
		{
			if (jewel < 0 || p.Jewel < jewel) return false;
			p.Jewel -= jewel;
			if (p.FreeJewel > p.Jewel) p.FreeJewel = p.Jewel;
			return true;
		}

		// ---------------------------------------------------------------- gains

		public static Robot AddRobot(Player p, int robotId, int level = 1, int slot = -1)
		{
			JsonObject m = GameData.Row("M_robot", "id", robotId);
			Robot r = new Robot();
			r.Id = p.NextUserId++;
			r.RobotId = robotId;
			r.Level = Math.Max(1, level);
			r.TotalExp = RobotExpForLevel(robotId, r.Level);
			r.Slot = slot >= 0 ? slot : (m == null ? 2 : Math.Max(1, GameData.Int(m["rarity"], 1)));
			if (r.Slot > 5) r.Slot = 5;
			for (int i = 0; i < r.Slot; i++) r.Chips.Add(-1);
			r.CreateAt = Now() + r.Id;
			p.Robots.Add(r);
			p.RobotDict[robotId] = "full";
			return r;
		}

		public static int RobotRarity(int robotId)
		{
			return GameData.Int(GameData.Row("M_robot", "id", robotId)?["rarity"], 1);
		}

		public static int RobotExpForLevel(int robotId, int level)
		{
			JsonObject row = GameData.Row("M_robot_level", "rarity", RobotRarity(robotId), "level", level);
			return row == null ? 0 : GameData.Int(row["total_exp_start"]);
		}

		public static int RobotMaxLevel(int robotId)
		{
			return GameData.Int(GameData.Row("M_robot", "id", robotId)?["max_level_default"], 20);
		}

		/// <summary>Adds exp to a robot and raises its level by M_robot_level, up to its max level.</summary>
		public static void AddRobotExp(Robot r, int exp)
		{
			int rarity = RobotRarity(r.RobotId);
			int max = RobotMaxLevel(r.RobotId);
			r.TotalExp += exp;
			int cap = RobotExpForLevel(r.RobotId, max);
			if (r.TotalExp > cap && cap > 0) r.TotalExp = cap;
			foreach (JsonObject row in GameData.Table("M_robot_level"))
			{
				if (GameData.Int(row["rarity"]) != rarity) continue;
				int lv = GameData.Int(row["level"]);
				if (lv <= max && GameData.Int(row["total_exp_start"]) <= r.TotalExp && lv > r.Level) r.Level = lv;
			}
		}

		public static void AddPilot(Player p, int pilotId, int rarity = 1, int level = 1)
		{
			Pilot pl;
			if (!p.Pilots.TryGetValue(pilotId, out pl))
			{
				pl = new Pilot();
				pl.PilotId = pilotId;
				pl.Rarity = rarity;
				pl.Level = level;
				pl.CreateAt = Now() + p.Pilots.Count;
				p.Pilots[pilotId] = pl;
			}
			else if (rarity > pl.Rarity)
			{
				pl.Rarity = rarity;
			}
			int known;
			if (!p.PilotDict.TryGetValue(pilotId, out known) || known < pl.Rarity) p.PilotDict[pilotId] = pl.Rarity;
		}

		/// <summary>A pilot met but not owned: the pilot book's "half" entry (drawn greyed, no detail) until owned.</summary>
		public static void SeePilot(Player p, int pilotId)
		{
			if (pilotId > 0 && GameData.Row("M_pilot", "id", pilotId) != null) p.PilotSeen.Add(pilotId);
		}

		public static void AddPilotExp(Pilot pl, int exp)
		{
			pl.TotalExp += exp;
			int max = GameData.Int(GameData.Row("M_pilot_rarity", "pilot_id", pl.PilotId, "rarity", pl.Rarity)?["max_level"], 20);
			foreach (JsonObject row in GameData.Table("M_pilot_level"))
			{
				if (GameData.Int(row["rarity"]) != pl.Rarity) continue;
				int lv = GameData.Int(row["level"]);
				if (lv <= max && GameData.Int(row["total_exp_start"]) <= pl.TotalExp && lv > pl.Level) pl.Level = lv;
			}
		}

		public static Owned AddPart(Player p, int partsId)
		{
			Owned o = new Owned { Id = p.NextUserId++, MasterId = partsId, CreateAt = Now() };
			p.Parts.Add(o);
			p.PartsDict.Add(partsId);
			return o;
		}

		public static Owned AddChip(Player p, int chipId)
		{
			Owned o = new Owned { Id = p.NextUserId++, MasterId = chipId, CreateAt = Now() };
			p.Chips.Add(o);
			p.ChipDict.Add(chipId);
			return o;
		}

		public static void AddPlan(Player p, int robotId)
		{
			foreach (Owned o in p.Plans) if (o.MasterId == robotId) return;
			p.Plans.Add(new Owned { Id = robotId, MasterId = robotId, CreateAt = Now() });
			if (!p.RobotDict.ContainsKey(robotId)) p.RobotDict[robotId] = "half";
		}

		public static void AddItem(Player p, int itemId, int n)
		{
			int have;
			p.Items.TryGetValue(itemId, out have);
			have += n;
			if (have <= 0) p.Items.Remove(itemId); else p.Items[itemId] = have;
		}

		public static int ItemCount(Player p, int itemId)
		{
			int have;
			return p.Items.TryGetValue(itemId, out have) ? have : 0;
		}

		/// <summary>
		/// Gives a reward in the shape RewardData / ResponseItemDataParse read (money, jewel, item_id +
		/// item_quantity, robot_id + robot_level + robot_custom_tip_slot, pilot_id + pilot_rarity + pilot_level,
		/// robot_parts_id, custom_tip_id, dog_tag_id, design_robot_id).
		/// </summary>
		public static void Grant(Player p, JsonObject r)
		{
			if (r == null) return;
			p.Money += GameData.Int(r["money"]);
			int jewel = GameData.Int(r["jewel"]);
			p.Jewel += jewel;
			p.FreeJewel += jewel;
			if (GameData.Int(r["item_id"], -1) > 0) AddItem(p, GameData.Int(r["item_id"]), Math.Max(1, GameData.Int(r["item_quantity"], 1)));
			if (GameData.Int(r["robot_id"], -1) > 0)
			{
				for (int i = 0; i < Math.Max(1, GameData.Int(r["robot_quantity"], 1)); i++)
					AddRobot(p, GameData.Int(r["robot_id"]), GameData.Int(r["robot_level"], 1), GameData.Int(r["robot_custom_tip_slot"], -1));
			}
			if (GameData.Int(r["pilot_id"], -1) > 0) AddPilot(p, GameData.Int(r["pilot_id"]), GameData.Int(r["pilot_rarity"], 1), GameData.Int(r["pilot_level"], 1));
			if (GameData.Int(r["robot_parts_id"], -1) > 0)
			{
				for (int i = 0; i < Math.Max(1, GameData.Int(r["robot_parts_quantity"], 1)); i++) AddPart(p, GameData.Int(r["robot_parts_id"]));
			}
			if (GameData.Int(r["custom_tip_id"], -1) > 0)
			{
				for (int i = 0; i < Math.Max(1, GameData.Int(r["custom_tip_quantity"], 1)); i++) AddChip(p, GameData.Int(r["custom_tip_id"]));
			}
			if (GameData.Int(r["dog_tag_id"], -1) > 0)
			{
				int have;
				p.DogTags.TryGetValue(GameData.Int(r["dog_tag_id"]), out have);
				p.DogTags[GameData.Int(r["dog_tag_id"])] = have + Math.Max(1, GameData.Int(r["dog_tag_quantity"], 1));
			}
			if (GameData.Int(r["design_robot_id"], -1) > 0) AddPlan(p, GameData.Int(r["design_robot_id"]));
		}

		public static void GiftPresent(Player p, JsonObject reward, string message)
		{
			Present pr = new Present();
			pr.Id = p.NextUserId++;
			pr.Reward = reward;
			pr.Message = message;
			pr.CreateAt = Now();
			p.Presents.Add(pr);
		}

		public static int UnreceivedPresents(Player p)
		{
			int n = 0;
			foreach (Present pr in p.Presents) if (!pr.Received) n++;
			return n;
		}

		// ---------------------------------------------------------------- the client's log (log_data)

		/// <summary>
		/// Applies the client's log entries (LogFormat): 18 party, 9/19 robot protect on/off, 20/21 chip
		/// protect on/off, 22 options. Other actions only count.
		/// </summary>
		public static void ApplyLog(Player p, string logData)
		{
			if (string.IsNullOrEmpty(logData) || logData == "[]") return;
			JsonArray logs;
			try { logs = JsonNode.Parse(logData).AsArray(); }
			catch (Exception) { return; }
			foreach (JsonNode n in logs)
			{
				JsonObject log = n as JsonObject;
				if (log == null) continue;
				switch (GameData.Str(log["action"]))
				{
				case "18":
					p.ActiveTeam = GameData.Int(log["active_team_index"], 1);
					JsonArray units = log["team_unit_data"] as JsonArray;
					if (units != null)
					{
						p.Team.Clear();
						foreach (JsonNode u in units)
						{
							TeamSlot s = new TeamSlot();
							s.Team = GameData.Int(u["team_index"]);
							s.Unit = GameData.Int(u["unit_index"]);
							s.PilotId = GameData.Int(u["pilot_id"], -1);
							s.RobotUserId = GameData.Int(u["user_has_robot_id"], -1);
							s.X = GameData.Str(u["pos_x"], "0").Replace(',', '.');
							s.Y = GameData.Str(u["pos_y"], "0").Replace(',', '.');
							p.Team.Add(s);
						}
					}
					break;
				case "9":
				case "19":
					foreach (Robot r in p.Robots)
						if (r.Id == GameData.Int(log["user_has_robot_id"])) r.Protected = GameData.Str(log["action"]) == "9";
					break;
				case "20":
				case "21":
					foreach (Owned c in p.Chips)
						if (c.Id == GameData.Int(log["user_has_custom_tip_id"])) c.Protected = GameData.Str(log["action"]) == "20";
					break;
				case "22":
					foreach (string k in new[] { "bgm", "se", "voice", "push_notice", "direct", "mini_map", "attr", "purchase_stop" })
					{
						if (log[k] != null) p.Options[k] = GameData.Str(log[k]).ToLowerInvariant();
					}
					break;
				}
			}
		}

		// ---------------------------------------------------------------- JSON blocks the client's managers read

		public static JsonObject CommonData(Player p, Request req)
		{
			JsonObject c = new JsonObject();
			// only a client that says which versions it holds is told to update them
			c["is_update_table"] = req.Has("table_version") && req.Get("table_version") != "" && req.Get("table_version") != GameData.TableVersion;
			c["is_update_asset"] = false;
			c["is_update_text"] = req.Has("text_version") && req.Get("text_version") != "" && req.Get("text_version") != GameData.TextVersion;
			c["is_not_receive_present_count"] = UnreceivedPresents(p);
			c["is_new_present"] = UnreceivedPresents(p) > 0;
			c["is_new_notice"] = false;
			c["enable_campaign_code"] = true;
			c["enable_invite_code"] = true;
			return c;
		}

		public static JsonObject RaidCommonData(Player p)
		{
			JsonObject c = new JsonObject();
			c["score"] = p.RaidScore.ToString();
			c["next_bonus_score"] = NextRaidBonus(p).ToString();
			c["is_assist_request"] = p.RaidRoomId != 0 && !p.RaidHelpRequested;
			c["is_avoid"] = p.RaidRoomId != 0;
			c["is_new_assist"] = false;
			c["is_assist_dialog"] = false;
			c["is_assist_count"] = "0";
			int newReports = 0;
			foreach (JsonObject r in p.RaidReports) if (GameData.Str(r["is_receive"]) == "false") newReports++;
			c["new_report_count"] = newReports.ToString();
			return c;
		}

		public static int NextRaidBonus(Player p)
		{
			JsonArray bonus = GameData.Game["raid"]?["score_bonus"] as JsonArray;
			int last = 0;
			if (bonus != null)
			{
				foreach (JsonNode b in bonus)
				{
					last = GameData.Int(b["raid_score"]);
					if (last > p.RaidScore) return last;
				}
			}
			// past the last tier it comes again every as many points (HandlersBattle.RaidHit)
			return last > 0 ? (p.RaidScore / last + 1) * last : 0;
		}

		public static JsonObject UserStatus(Player p)
		{
			JsonObject s = new JsonObject();
			s["disp_user_id"] = p.DispUserId;
			s["name"] = p.Name;
			s["level"] = p.Level.ToString();
			s["energy_refresh_at"] = p.EnergyRefreshAt.ToString();
			s["max_energy"] = MaxEnergy(p).ToString();
			s["robot_storage_count"] = p.RobotStorage.ToString();
			s["custom_tip_storage_count"] = p.ChipStorage.ToString();
			s["total_exp"] = p.TotalExp.ToString();
			s["money"] = p.Money.ToString();
			s["jewel"] = p.Jewel.ToString();
			s["free_jewel"] = p.FreeJewel.ToString();
			s["invite_count"] = p.InviteCount.ToString();
			s["is_invited"] = p.IsInvited ? "true" : "false";
			s["default_attr_id"] = p.AttrId.ToString();
			s["is_register_birth_date"] = p.BirthDate != "" ? "true" : "false";
			s["tutorial_progress"] = p.TutorialProgress.ToString();
			return s;
		}

		public static JsonArray RobotData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (Robot r in p.Robots) a.Add(RobotJson(r));
			return a;
		}

		public static JsonObject RobotJson(Robot r)
		{
			JsonObject o = new JsonObject();
			o["user_has_robot_id"] = r.Id.ToString();
			o["robot_id"] = r.RobotId.ToString();
			o["level"] = r.Level.ToString();
			o["total_exp"] = r.TotalExp.ToString();
			o["skill_level"] = r.SkillLevel.ToString();
			o["custom_tip_slot"] = r.Slot.ToString();
			JsonArray chips = new JsonArray();
			foreach (int c in r.Chips) chips.Add(c.ToString());
			o["custom_tip_id"] = chips;
			o["is_protected"] = r.Protected ? "true" : "false";
			o["create_at"] = r.CreateAt.ToString();
			return o;
		}

		public static JsonArray PilotData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (Pilot pl in p.Pilots.Values)
			{
				JsonObject o = new JsonObject();
				o["pilot_id"] = pl.PilotId.ToString();
				o["rarity"] = pl.Rarity.ToString();
				o["level"] = pl.Level.ToString();
				o["total_exp"] = pl.TotalExp.ToString();
				o["create_at"] = pl.CreateAt.ToString();
				a.Add(o);
			}
			return a;
		}

		public static JsonArray PlanData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (Owned o in p.Plans) a.Add(new JsonObject { ["robot_id"] = o.MasterId.ToString(), ["create_at"] = o.CreateAt.ToString() });
			return a;
		}

		public static JsonArray PartsData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (Owned o in p.Parts)
				a.Add(new JsonObject { ["user_has_robot_parts_id"] = o.Id.ToString(), ["robot_parts_id"] = o.MasterId.ToString(), ["create_at"] = o.CreateAt.ToString() });
			return a;
		}

		public static JsonArray TipData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (Owned o in p.Chips)
				a.Add(new JsonObject { ["user_has_custom_tip_id"] = o.Id.ToString(), ["custom_tip_id"] = o.MasterId.ToString(), ["create_at"] = o.CreateAt.ToString(), ["is_protected"] = o.Protected ? "true" : "false" });
			return a;
		}

		public static JsonArray ItemData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.Items) a.Add(new JsonObject { ["item_id"] = kv.Key.ToString(), ["quantity"] = kv.Value.ToString() });
			return a;
		}

		public static JsonArray TagData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.DogTags) a.Add(new JsonObject { ["dog_tag_id"] = kv.Key.ToString(), ["quantity"] = kv.Value.ToString() });
			return a;
		}

		public static JsonArray PilotDictionary(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.PilotDict) a.Add(new JsonObject { ["pilot_id"] = kv.Key.ToString(), ["rarity"] = kv.Value.ToString(), ["status"] = "full" });
			foreach (int id in p.PilotSeen) if (!p.PilotDict.ContainsKey(id)) a.Add(new JsonObject { ["pilot_id"] = id.ToString(), ["rarity"] = "1", ["status"] = "half" });
			return a;
		}

		public static JsonArray RobotDictionary(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.RobotDict) a.Add(new JsonObject { ["robot_id"] = kv.Key.ToString(), ["status"] = kv.Value });
			return a;
		}

		public static JsonArray PartsDictionary(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (int id in p.PartsDict) a.Add(new JsonObject { ["robot_parts_id"] = id.ToString() });
			return a;
		}

		public static JsonArray ChipDictionary(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (int id in p.ChipDict) a.Add(new JsonObject { ["custom_tip_id"] = id.ToString() });
			return a;
		}

		public static JsonObject TeamData(Player p)
		{
			JsonObject t = new JsonObject();
			t["active_team_index"] = p.ActiveTeam.ToString();
			JsonArray units = new JsonArray();
			foreach (TeamSlot s in p.Team)
			{
				units.Add(new JsonObject
				{
					["team_index"] = s.Team.ToString(),
					["unit_index"] = s.Unit.ToString(),
					["pilot_id"] = s.PilotId.ToString(),
					["user_has_robot_id"] = s.RobotUserId.ToString(),
					["pos_x"] = s.X,
					["pos_y"] = s.Y,
				});
			}
			t["team_unit_data"] = units;
			return t;
		}

		public static JsonObject OptionData(Player p)
		{
			JsonObject o = new JsonObject();
			foreach (string k in new[] { "bgm", "se", "voice", "push_notice", "direct", "mini_map", "attr" })
			{
				string v;
				o[k] = p.Options.TryGetValue(k, out v) ? v : "true";
			}
			string stop;
			o["purchase_stop"] = p.Options.TryGetValue("purchase_stop", out stop) ? stop : "false";
			o["anshin"] = p.ParentalPassword != "" ? "true" : "false";
			return o;
		}

		public static JsonArray ChapterData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.ChapterStatus) a.Add(new JsonObject { ["chapter_id"] = kv.Key.ToString(), ["status"] = kv.Value });
			return a;
		}

		public static JsonArray MissionData(Player p)
		{
			JsonArray a = new JsonArray();
			foreach (var kv in p.MissionStatus) a.Add(new JsonObject { ["mission_id"] = kv.Key.ToString(), ["status"] = kv.Value });
			return a;
		}

		/// <summary>Everything a player holds, in the blocks ConnectInit (and the result screens) hand to the managers.</summary>
		public static void AddHoldings(JsonObject data, Player p)
		{
			data["UserStatusData"] = UserStatus(p);
			data["PilotData"] = PilotData(p);
			data["TagData"] = TagData(p);
			data["RobotDesignData"] = PlanData(p);
			data["RobotData"] = RobotData(p);
			data["PartsData"] = PartsData(p);
			data["TipData"] = TipData(p);
			data["ItemData"] = ItemData(p);
			data["PilotDictionary"] = PilotDictionary(p);
			data["RobotDictionary"] = RobotDictionary(p);
			data["RobotPartsDictionary"] = PartsDictionary(p);
			data["CustomTipDictionary"] = ChipDictionary(p);
		}

		/// <summary>Opens the chapters and missions that follow the cleared ones (a mission opens after the one before it in its chapter).</summary>
		public static void OpenMissions(Player p)
		{
			List<JsonObject> chapters = GameData.Table("M_chapter");
			bool prevChapterClear = true;
			foreach (JsonObject ch in chapters)
			{
				int cid = GameData.Int(ch["id"]);
				if (!prevChapterClear) break;
				if (!p.ChapterStatus.ContainsKey(cid)) p.ChapterStatus[cid] = "new";
				bool prevClear = true;
				bool all = true;
				foreach (JsonObject m in GameData.Table("M_mission"))
				{
					if (GameData.Int(m["chapter_id"]) != cid) continue;
					int mid = GameData.Int(m["id"]);
					if (prevClear && !p.MissionStatus.ContainsKey(mid)) p.MissionStatus[mid] = "new";
					string st;
					prevClear = p.MissionStatus.TryGetValue(mid, out st) && st == "clear";
					if (!prevClear) all = false;
				}
				if (all) p.ChapterStatus[cid] = "clear";
				else if (p.ChapterStatus[cid] == "new")
				{
					foreach (var kv in p.MissionStatus)
					{
						JsonObject m = GameData.Row("M_mission", "id", kv.Key);
						if (m != null && GameData.Int(m["chapter_id"]) == cid && kv.Value == "clear") { p.ChapterStatus[cid] = "halfway"; break; }
					}
				}
				prevChapterClear = all;
			}
		}
	}
}
