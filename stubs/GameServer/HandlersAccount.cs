// Stands in for the game's server: first start, login, tables, texts, home, options and account controllers.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HandlersAccount
	{
		public static void Register(Dictionary<string, Handler> r)
		{
			r["get/connection"] = GetConnection;
			r["get/asset/connection"] = req => new JsonObject { ["AssetConnectionData"] = new JsonObject { ["url"] = req.BaseUrl + AssetBundlePath } };
			r["get/asset/update"] = req => new JsonObject();
			r["get/asset"] = req => new JsonObject();
			r["get/text/update"] = req => new JsonObject { ["TextUpdateData"] = new JsonObject { ["version"] = GameData.TextVersion, ["is_update"] = req.Get("text_version") != GameData.TextVersion ? "true" : "false" } };
			r["get/text"] = GetText;
			r["get/table/data/update"] = GetTableUpdate;
			r["get/table/data"] = GetTableData;
			r["get/password"] = GetPassword;
			r["register"] = RegisterPlayer;
			r["get/user/status"] = GetUserStatus;
			r["init"] = Init;
			r["login"] = Login;
			r["set/birth/date"] = SetBirthDate;
			r["get/time"] = req => Status(req.Need());
			// logs are sent from the first screens on, before there is a player (LogManager on registration)
			r["send/log"] = req => req.Player == null ? new JsonObject() : Status(req.Player);
			r["get/home"] = GetHome;
			r["get/home/banner/list"] = req => Banners(new JsonObject());
			r["get/short/message"] = req => { JsonObject d = Status(req.Need()); d["ShortMessageData"] = ShortMessages(); return d; };
			r["check/name"] = CheckName;
			r["change/name"] = ChangeName;
			r["change/anshin/password"] = ChangeParental;
			r["check/anshin/password"] = CheckParental;
			r["continue/register"] = ContinueRegister;
			r["continue"] = ContinueAccount;
			r["campaign"] = Campaign;
			r["invited"] = Invited;
			r["check/invited"] = CheckInvited;
		}

		/// <summary>Asset bundles are served under this path: AssetBundleManager asks for ".../Android/NAME.unity3d".</summary>
		public const string AssetBundlePath = "assetbundle/";

		/// <summary>
		/// A stand-in bundle file (the engine stand-in's format): the signature line, then the resource path of the
		/// main asset, then the type of the blank placeholder for assets the client's resources lack. The bundle list
		/// ("list") has the client's bundled list as its main asset; the sound bundles hold audio clips. Other
		/// bundles hold what the client's resources hold under the bundle's name (see the engine's AssetBundle).
		/// </summary>
		public static string AssetBundleFile(string controller)
		{
			string name = System.IO.Path.GetFileNameWithoutExtension(controller);
			return "UnityFS\n" + (name == "list" ? "assetbundle/list" : "") + "\n" + (name == "SE" || name == "BGM" ? "AudioClip" : "") + "\n";
		}

		public static JsonObject Status(Player p)
		{
			return new JsonObject { ["UserStatusData"] = State.UserStatus(p) };
		}

		public static JsonArray ShortMessages()
		{
			JsonArray list = new JsonArray();
			JsonArray src = GameData.Game["short_message"] as JsonArray;
			if (src == null) return list;
			foreach (JsonNode m in src)
			{
				JsonObject o = GameData.Copy(m).AsObject();
				o["start_at"] = (State.Now() - 86400).ToString();
				o["end_at"] = (State.Now() + 86400 * 365).ToString();
				list.Add(o);
			}
			return list;
		}

		static JsonObject GetConnection(Request req)
		{
			// an empty url keeps the address the host gave the client
			return new JsonObject { ["ConnectionData"] = new JsonObject { ["url"] = "" } };
		}

		static JsonObject GetText(Request req)
		{
			Program.RawBody = GameData.Texts[req.Get("language", "jp")];
			return null;
		}

		static JsonObject GetTableUpdate(Request req)
		{
			JsonArray names = new JsonArray();
			if (req.Get("table_version") != GameData.TableVersion)
			{
				foreach (string n in GameData.Tables.Keys) names.Add(n);
			}
			return new JsonObject { ["TableUpdateData"] = new JsonObject { ["version"] = GameData.TableVersion, ["table_name"] = names } };
		}

		static JsonObject GetTableData(Request req)
		{
			string name = req.Get("table_name");
			if (!GameData.Tables.ContainsKey(name)) throw new ServerError("ERR_SEVER");
			int offset = Math.Max(0, req.GetInt("offset", 0));
			int count = req.GetInt("row_count", 1000);
			if (count <= 0) count = 1000;
			// the page text is what the client cuts out of the answer: it must end the answer with "]}}"
			Program.RawBody = "{\"result\":true,\"error\":\"\",\"server_time\":" + State.Now() + ",\"data\":" + GameData.TablePage(name, offset, count) + "}";
			return null;
		}

		static JsonObject GetPassword(Request req)
		{
			// the password the client sends back with register (kept by ExternalDataHolder)
			return new JsonObject { ["PasswordData"] = new JsonObject { ["password"] = Guid.NewGuid().ToString("N") } };
		}

		static JsonObject RegisterPlayer(Request req)
		{
			string name = req.Get("name").Trim();
			if (name == "") throw new ServerError("ERR_SEVER");
			if (NgWord(name)) throw new ServerError("109_CONTAINS_NG_WORD");
			Player p = State.Create();
			p.Name = name;
			p.AttrId = Math.Clamp(req.GetInt("attr_id", 1), 1, 3);
			if (req.Get("password") != "") p.Password = req.Get("password");
			Starter(p);
			string invite = req.Get("invite_user_id");
			if (invite != "")
			{
				Player inviter = State.ByDispId(invite);
				if (inviter != null && inviter != p)
				{
					p.IsInvited = true;
					p.InvitedBy = inviter.Uuid;
					inviter.InviteCount++;
				}
			}
			req.Player = p;
			JsonObject reg = new JsonObject
			{
				["uuid"] = p.Uuid,
				["password"] = p.Password,
				["application_id"] = p.ApplicationId,
				["private_user_id"] = p.PrivateUserId,
			};
			return new JsonObject { ["RegisterData"] = reg };
		}

		/// <summary>The starting units for the chosen attribute (game.json "starter"), in party 1.</summary>
		static void Starter(Player p)
		{
			JsonObject st = GameData.Game["starter"]?[p.AttrId.ToString()] as JsonObject;
			if (st == null) return;
			int unit = 1;
			JsonArray robots = st["robots"] as JsonArray;
			JsonArray pilots = st["pilots"] as JsonArray;
			for (int i = 0; robots != null && i < robots.Count; i++)
			{
				Robot rb = State.AddRobot(p, GameData.Int(robots[i]));
				if (pilots != null && i < pilots.Count)
				{
					int pid = GameData.Int(pilots[i]);
					State.AddPilot(p, pid);
					if (unit <= 5)
					{
						p.Team.Add(new TeamSlot { Team = 1, Unit = unit, PilotId = pid, RobotUserId = rb.Id, X = ((unit - 3) * 100).ToString(), Y = "-200" });
						unit++;
					}
				}
			}
			p.Team.Add(new TeamSlot { Team = 1, Unit = 6, PilotId = -1, RobotUserId = -1, X = "0", Y = "-300" });
			JsonArray items = st["items"] as JsonArray;
			if (items != null) foreach (JsonNode it in items) State.AddItem(p, GameData.Int(it["item_id"]), GameData.Int(it["quantity"]));
			JsonArray parts = st["parts"] as JsonArray;
			if (parts != null) foreach (JsonNode pt in parts) State.AddPart(p, GameData.Int(pt));
			JsonArray chips = st["chips"] as JsonArray;
			if (chips != null) foreach (JsonNode c in chips) State.AddChip(p, GameData.Int(c));
			JsonArray plans = st["plans"] as JsonArray;
			if (plans != null) foreach (JsonNode pl in plans) State.AddPlan(p, GameData.Int(pl));
			JsonArray presents = GameData.Game["welcome_presents"] as JsonArray;
			if (presents != null)
			{
				foreach (JsonNode pr in presents) State.GiftPresent(p, HandlersShop.Reward(pr.AsObject()), GameData.Str(pr["subject"], "Welcome"));
			}
			State.OpenMissions(p);
		}

		static void NewSession(Player p)
		{
			p.SessionId = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
			p.SessionKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Substring(0, 12);
		}

		static JsonObject Session(Player p)
		{
			return new JsonObject { ["session_id"] = p.SessionId, ["session_key"] = p.SessionKey };
		}

		static JsonObject GetUserStatus(Request req)
		{
			Player p = req.Need();
			NewSession(p);
			JsonObject d = Status(p);
			d["SessionData"] = Session(p);
			return d;
		}

		static JsonObject Init(Request req)
		{
			Player p = req.Need();
			State.OpenMissions(p);
			JsonObject d = new JsonObject();
			State.AddHoldings(d, p);
			d["ChapterData"] = State.ChapterData(p);
			d["MissionData"] = State.MissionData(p);
			d["TeamData"] = State.TeamData(p);
			d["UserOptionData"] = State.OptionData(p);
			d["TodayWeeklyChapterData"] = new JsonArray();
			d["InviteBonusListData"] = GameData.Copy(GameData.Game["invite_bonus"]) ?? new JsonArray();
			d["RaidScoreBonusListData"] = HandlersBattle.RaidScoreBonusList();
			d["RaidKillerRobotData"] = new JsonArray();
			d["RaidOpenData"] = HandlersBattle.RaidOpenData();
			d["RaidItemListData"] = HandlersBattle.RaidItemList(p);
			HandlersBattle.AddDiscoveredBoss(d, p);
			d["LogIdData"] = new JsonObject { ["log_id"] = "1" };
			return d;
		}

		static JsonObject Login(Request req)
		{
			Player p = req.Need();
			if (req.Get("application_id") != "" && req.Get("application_id") != p.ApplicationId) throw new ServerError("7_APPLICATION_ID_IS_INVALID");
			NewSession(p);
			JsonObject d = new JsonObject();
			d["SessionData"] = Session(p);
			// the status goes out before the bonus: the client adds the bonus jewel itself
			d["UserStatusData"] = State.UserStatus(p);
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			JsonArray bonus = GameData.Game["login_bonus"] as JsonArray;
			if (p.LastLoginDate != today && bonus != null && bonus.Count > 0)
			{
				p.LastLoginDate = today;
				JsonNode b = bonus[p.LoginBonusDay % bonus.Count];
				p.LoginBonusDay++;
				int jewel = GameData.Int(b["jewel"]);
				p.Jewel += jewel;
				p.FreeJewel += jewel;
				d["LoginBonusData"] = new JsonArray { new JsonObject { ["jewel"] = jewel.ToString(), ["banner_image_id"] = GameData.Str(b["banner_image_id"], "login_daily"), ["day"] = p.LoginBonusDay.ToString() } };
			}
			d["ImportantNoticeData"] = GameData.Copy(GameData.Game["notice"]) ?? new JsonArray();
			return d;
		}

		static JsonObject SetBirthDate(Request req)
		{
			Player p = req.Need();
			string date = req.Get("birth_date");
			if (date == "") throw new ServerError("ERR_SEVER");
			p.BirthDate = date;
			return Status(p);
		}

		static JsonObject GetHome(Request req)
		{
			Player p = req.Need();
			JsonObject d = Status(p);
			d["RaidOpenData"] = HandlersBattle.RaidOpenData();
			HandlersBattle.AddDiscoveredBoss(d, p);
			d["ShortMessageData"] = ShortMessages();
			return Banners(d);
		}

		/// <summary>The home and event banners (data set), added to an answer.</summary>
		static JsonObject Banners(JsonObject d)
		{
			d["HomeBannerListData"] = GameData.Copy(GameData.Game["home_banner"]);
			d["EventBannerListData"] = GameData.Copy(GameData.Game["event_banner"]);
			return d;
		}

		static bool NgWord(string name)
		{
			JsonArray ng = GameData.Game["ng_words"] as JsonArray;
			if (ng == null) return false;
			foreach (JsonNode w in ng)
			{
				if (name.IndexOf(w.ToString(), StringComparison.OrdinalIgnoreCase) >= 0) return true;
			}
			return false;
		}

		static JsonObject CheckName(Request req)
		{
			string name = req.Get("name").Trim();
			if (name == "" || name.Length > 10) throw new ServerError("ERR_SEVER");
			if (NgWord(name)) throw new ServerError("109_CONTAINS_NG_WORD");
			return new JsonObject();
		}

		static JsonObject ChangeName(Request req)
		{
			Player p = req.Need();
			CheckName(req);
			p.Name = req.Get("name").Trim();
			return Status(p);
		}

		static JsonObject ChangeParental(Request req)
		{
			Player p = req.Need();
			if (p.ParentalPassword != "" && req.Get("curr_anshin_password") != p.ParentalPassword) throw new ServerError("102_PASSWORD_IS_INVALID");
			p.ParentalPassword = req.Get("new_anshin_password");
			JsonObject d = Status(p);
			d["UserOptionData"] = new JsonObject { ["anshin"] = p.ParentalPassword != "" ? "true" : "false" };
			return d;
		}

		static JsonObject CheckParental(Request req)
		{
			Player p = req.Need();
			if (req.Get("anshin_password") != p.ParentalPassword) throw new ServerError("102_PASSWORD_IS_INVALID");
			return Status(p);
		}

		/// <summary>Sets the data-transfer password (model change): the other device gives private_user_id and it.</summary>
		static JsonObject ContinueRegister(Request req)
		{
			Player p = req.Need();
			if (req.Get("password") == "") throw new ServerError("102_PASSWORD_IS_INVALID");
			p.TransferPassword = req.Get("password");
			return Status(p);
		}

		static JsonObject ContinueAccount(Request req)
		{
			foreach (Player p in State.Players.Values)
			{
				if (p.PrivateUserId == req.Get("private_user_id") && p.TransferPassword != "" && p.TransferPassword == req.Get("password"))
				{
					p.ApplicationId = Guid.NewGuid().ToString();
					p.TransferPassword = "";
					req.Player = p;
					return new JsonObject { ["RegisterData"] = new JsonObject { ["uuid"] = p.Uuid, ["password"] = p.Password, ["application_id"] = p.ApplicationId, ["private_user_id"] = p.PrivateUserId } };
				}
			}
			throw new ServerError("102_PASSWORD_IS_INVALID");
		}

		static JsonObject Campaign(Request req)
		{
			Player p = req.Need();
			string code = req.Get("campaign_code").Trim();
			JsonObject codes = GameData.Game["campaign_codes"] as JsonObject;
			if (codes == null || !codes.ContainsKey(code)) throw new ServerError("106_CAMPAIGN_CODE_INVALID");
			if (p.UsedCampaignCodes.Contains(code)) throw new ServerError("114_CAMPAIGN_CODE_ALREADY_USED");
			p.UsedCampaignCodes.Add(code);
			State.GiftPresent(p, HandlersShop.Reward(codes[code].AsObject()), "Serial code");
			return Status(p);
		}

		static JsonObject Invited(Request req)
		{
			Player p = req.Need();
			Player inviter = State.ByDispId(req.Get("invite_user_id"));
			if (inviter == null) throw new ServerError("71_INVITE_USER_ID_INVALID");
			if (inviter == p) throw new ServerError("115_USER_ID_IS_MINE");
			if (p.IsInvited) throw new ServerError("108_ALREADY_INVITED");
			p.IsInvited = true;
			p.InvitedBy = inviter.Uuid;
			inviter.InviteCount++;
			JsonArray bonus = GameData.Game["invite_bonus"] as JsonArray;
			if (bonus != null)
			{
				foreach (JsonNode b in bonus)
				{
					if (GameData.Int(b["invite_count"]) == inviter.InviteCount) State.GiftPresent(inviter, HandlersShop.Reward(b.AsObject()), "Invite bonus");
				}
			}
			return Status(p);
		}

		static JsonObject CheckInvited(Request req)
		{
			Player inviter = State.ByDispId(req.Get("invite_user_id"));
			if (inviter == null) throw new ServerError("71_INVITE_USER_ID_INVALID");
			if (req.Player != null && inviter == req.Player) throw new ServerError("115_USER_ID_IS_MINE");
			return new JsonObject();
		}
	}
}
