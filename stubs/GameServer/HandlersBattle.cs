// Stands in for the game's server: missions (list, start, finish, continue, auto battle) and the raid.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HandlersBattle
	{
		public static void Register(Dictionary<string, Handler> r)
		{
			r["get/mission/list"] = MissionList;
			r["mission/start"] = MissionStart;
			r["mission/finish"] = MissionFinish;
			r["mission/continue"] = MissionContinue;
			r["get/mission/battle/skip/success/rate"] = SkipRate;
			r["mission/battle/skip"] = Skip;
			r["get/raid/battle/menu"] = RaidMenu;
			r["get/raid/boss/status"] = RaidBossStatus;
			r["raid/battle/start"] = RaidStart;
			r["set/raid/battle"] = req => { JsonObject d = HandlersAccount.Status(req.Need()); AddDiscoveredBoss(d, req.Player); return d; };
			r["raid/battle/finish"] = RaidFinish;
			r["raid/battle/avoid"] = RaidAvoid;
			r["raid/assist/request"] = req => { req.Need().RaidHelpRequested = true; return HandlersAccount.Status(req.Player); };
			r["get/raid/assist"] = RaidHelpList;
			r["get/raid/battle/skip/damage"] = RaidSkipDamage;
			r["raid/battle/skip"] = RaidSkip;
			r["get/raid/report/list"] = RaidReports;
			r["receive/raid/report"] = RaidReceive;
			r["delete/raid/report"] = RaidDelete;
		}

		// ------------------------------------------------------------------ missions

		static JsonObject MissionList(Request req)
		{
			Player p = req.Need();
			State.OpenMissions(p);
			JsonObject d = HandlersAccount.Status(p);
			d["ShortMessageData"] = HandlersAccount.ShortMessages();
			d["ChapterData"] = State.ChapterData(p);
			d["MissionData"] = State.MissionData(p);
			d["EventMissionTabData"] = new JsonArray();
			return d;
		}

		static JsonObject MissionRow(Player p, int id)
		{
			JsonObject m = GameData.Row("M_mission", "id", id);
			if (m == null) throw new ServerError("ERR_SEVER");
			if (!p.MissionStatus.ContainsKey(id)) throw new ServerError("ERR_SEVER");
			return m;
		}

		/// <summary>The mission's drop table (game.json missions[id]): per enemy exp/money/pilot exp and a reward, and field items.</summary>
		static JsonObject Drops(int missionId)
		{
			JsonObject all = GameData.Game["missions"] as JsonObject;
			JsonObject m = all?[missionId.ToString()] as JsonObject ?? all?["default"] as JsonObject;
			return m ?? new JsonObject();
		}

		static JsonObject MissionStart(Request req)
		{
			Player p = req.Need();
			int id = req.GetInt("mission_id", -1);
			JsonObject m = MissionRow(p, id);
			if (!State.UseEnergy(p, GameData.Int(m["consume_energy"]))) throw new ServerError("ERR_SEVER");
			p.PlayingMission = id;
			p.Continued = false;
			JsonObject drops = Drops(id);
			JsonArray enemy = new JsonArray();
			JsonArray enemies = drops["enemy"] as JsonArray ?? new JsonArray();
			foreach (JsonNode e in enemies)
			{
				JsonObject o = HandlersShop.Reward(e.AsObject());
				o["enemy_index"] = GameData.Str(e["enemy_index"], "1");
				o["exp"] = GameData.Str(e["exp"], "0");
				o["money"] = GameData.Str(e["money"], "0");
				o["pilot_exp"] = GameData.Str(e["pilot_exp"], "0");
				enemy.Add(o);
			}
			JsonArray field = new JsonArray();
			JsonArray items = drops["field"] as JsonArray ?? new JsonArray();
			foreach (JsonNode f in items)
			{
				JsonObject o = HandlersShop.Reward(f.AsObject());
				o["group_index"] = GameData.Str(f["group_index"], "0");
				o["item_box_rank_id"] = GameData.Str(f["item_box_rank_id"], "1");
				field.Add(o);
			}
			JsonObject d = HandlersAccount.Status(p);
			d["EnemyDropData"] = enemy;
			d["FieldItemData"] = field;
			return d;
		}

		/// <summary>
		/// Ends the mission: on a clear, pays the clear reward plus the drops of the enemies beaten
		/// (enemy_index) and field items taken (group_index) that mission/start promised; opens what follows.
		/// </summary>
		static JsonObject MissionFinish(Request req)
		{
			Player p = req.Need();
			int id = req.GetInt("mission_id", -1);
			MissionRow(p, id);
			if (p.PlayingMission != id) throw new ServerError("ERR_SEVER");
			p.PlayingMission = 0;
			bool clear = req.Get("is_clear").ToLowerInvariant() == "true";
			JsonObject drops = Drops(id);
			JsonArray reward = new JsonArray();
			JsonArray chapterReward = new JsonArray();
			JsonArray dialog = new JsonArray();
			if (clear)
			{
				List<string> beaten = new List<string>(req.Get("enemy_index").Split(','));
				List<string> taken = new List<string>(req.Get("group_index").Split(','));
				int exp = GameData.Int(drops["clear_exp"], 10), money = GameData.Int(drops["clear_money"], 100), pexp = GameData.Int(drops["clear_pilot_exp"], 10);
				foreach (JsonNode e in drops["enemy"] as JsonArray ?? new JsonArray())
				{
					if (!beaten.Contains(GameData.Str(e["enemy_index"]))) continue;
					exp += GameData.Int(e["exp"]); money += GameData.Int(e["money"]); pexp += GameData.Int(e["pilot_exp"]);
					JsonObject r = HandlersShop.Reward(e.AsObject());
					r["money"] = "0";
					if (HandlersShop.HasThing(r)) { State.Grant(p, r); reward.Add(r); }
				}
				foreach (JsonNode f in drops["field"] as JsonArray ?? new JsonArray())
				{
					if (!taken.Contains(GameData.Str(f["group_index"]))) continue;
					JsonObject r = HandlersShop.Reward(f.AsObject());
					money += GameData.Int(r["money"]);
					r["money"] = "0";
					if (HandlersShop.HasThing(r)) { State.Grant(p, r); reward.Add(r); }
				}
				// the beaten enemies' pilots (M_mission_enemy.dictionary_pilot_id) are met: seen in the pilot book
				foreach (string idx in beaten) State.SeePilot(p, GameData.Int(GameData.Row("M_mission_enemy", "mission_id", id, "enemy_index", idx)?["dictionary_pilot_id"]));
				bool firstClear = p.MissionStatus[id] != "clear";
				p.MissionStatus[id] = "clear";
				p.Money += money;
				State.AddUserExp(p, exp);
				foreach (Pilot pl in PartyPilots(p)) State.AddPilotExp(pl, pexp);
				foreach (Robot rb in PartyRobots(p)) State.AddRobotExp(rb, exp);
				JsonObject total = HandlersShop.Reward(new JsonObject());
				total["exp"] = exp.ToString();
				total["money"] = money.ToString();
				total["pilot_exp"] = pexp.ToString();
				total["score"] = "0";
				reward.Insert(0, total);
				if (firstClear && drops["first_clear"] is JsonObject fc)
				{
					JsonObject r = HandlersShop.Reward(fc);
					State.Grant(p, r);
					reward.Add(r);
					dialog.Add(new JsonObject { ["text"] = GameData.Str(fc["text"], "First clear bonus!") });
				}
				int chapter = GameData.Int(GameData.Row("M_mission", "id", id)?["chapter_id"]);
				string before = p.ChapterStatus.ContainsKey(chapter) ? p.ChapterStatus[chapter] : "new";
				State.OpenMissions(p);
				// the chapter's clear reward (game.json chapter_clear[chapter_id], else its "default")
				JsonObject chapterClear = GameData.Game["chapter_clear"] as JsonObject;
				JsonObject crow = chapterClear?[chapter.ToString()] as JsonObject ?? chapterClear?["default"] as JsonObject;
				if (crow != null && before != "clear" && p.ChapterStatus.ContainsKey(chapter) && p.ChapterStatus[chapter] == "clear")
				{
					JsonObject cr = HandlersShop.Reward(crow);
					State.Grant(p, cr);
					chapterReward.Add(cr);
				}
			}
			JsonObject d = new JsonObject();
			State.AddHoldings(d, p);
			d["ChapterData"] = State.ChapterData(p);
			d["MissionData"] = State.MissionData(p);
			d["MissionFinishRewardData"] = reward;
			d["ChapterFinishRewardData"] = chapterReward;
			d["MissionFinishDialogData"] = dialog;
			return d;
		}

		static List<Pilot> PartyPilots(Player p)
		{
			List<Pilot> list = new List<Pilot>();
			foreach (TeamSlot s in p.Team)
			{
				Pilot pl;
				if (s.Team == p.ActiveTeam && p.Pilots.TryGetValue(s.PilotId, out pl) && !list.Contains(pl)) list.Add(pl);
			}
			return list;
		}

		static List<Robot> PartyRobots(Player p)
		{
			List<Robot> list = new List<Robot>();
			foreach (TeamSlot s in p.Team)
			{
				Robot rb = p.Robots.Find(x => x.Id == s.RobotUserId);
				if (s.Team == p.ActiveTeam && rb != null && !list.Contains(rb)) list.Add(rb);
			}
			return list;
		}

		static JsonObject MissionContinue(Request req)
		{
			Player p = req.Need();
			int cost = HandlersShop.ConsumeJewel(4);
			if (req.Has("consume_jewel") && req.GetInt("consume_jewel", -1) != cost) throw new ServerError("147_CONSUME_JEWEL_IS_DIFFERENT");
			if (p.PlayingMission != req.GetInt("mission_id", -1)) throw new ServerError("ERR_SEVER");
			if (!State.SpendJewel(p, cost)) throw new ServerError("162_SHORT_OF_JEWEL");
			p.Continued = true;
			return HandlersAccount.Status(p);
		}

		static int SkipRatePercent(Player p, int missionId)
		{
			int power = 0;
			foreach (Robot rb in PartyRobots(p)) power += rb.Level * State.RobotRarity(rb.RobotId);
			int need = GameData.Int(Drops(missionId)["skip_power"], 10);
			return Math.Clamp(power * 100 / Math.Max(1, need), 10, 100);
		}

		/// <summary>The success rate as the client reads it: a 0-1 fraction in a string (it shows "0.35" as 35%).</summary>
		static string RateText(int percent)
		{
			return (percent / 100.0).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
		}

		static JsonObject SkipRate(Request req)
		{
			Player p = req.Need();
			int id = req.GetInt("mission_id", -1);
			MissionRow(p, id);
			if (req.Has("team_index")) p.ActiveTeam = Math.Max(1, req.GetInt("team_index", 1));
			int rate = SkipRatePercent(p, id);
			JsonObject d = HandlersAccount.Status(p);
			d["MissionBattleSkipSuccessRateData"] = new JsonObject { ["rate"] = RateText(rate), ["is_success"] = "true" };
			return d;
		}

		/// <summary>Auto battle: spends the energy, rolls the success rate, and on success pays like a clear with every drop.</summary>
		static JsonObject Skip(Request req)
		{
			Player p = req.Need();
			int id = req.GetInt("mission_id", -1);
			JsonObject m = MissionRow(p, id);
			// auto battle is only for a mission already cleared
			if (p.MissionStatus[id] != "clear") throw new ServerError("ERR_SEVER");
			bool cont = req.Get("is_continue").ToLowerInvariant() == "true";
			if (cont)
			{
				if (!State.SpendJewel(p, HandlersShop.ConsumeJewel(4))) throw new ServerError("162_SHORT_OF_JEWEL");
			}
			else if (!State.UseEnergy(p, GameData.Int(m["consume_energy"]))) throw new ServerError("ERR_SEVER");
			int rate = SkipRatePercent(p, id);
			bool win = State.Rng.Next(100) < rate;
			JsonObject d;
			if (win)
			{
				p.PlayingMission = id;
				JsonObject drops = Drops(id);
				List<string> all = new List<string>();
				foreach (JsonNode e in drops["enemy"] as JsonArray ?? new JsonArray()) all.Add(GameData.Str(e["enemy_index"]));
				List<string> groups = new List<string>();
				foreach (JsonNode f in drops["field"] as JsonArray ?? new JsonArray()) groups.Add(GameData.Str(f["group_index"]));
				Request fin = new Request { Controller = "mission/finish", Player = p };
				fin.Params["mission_id"] = id.ToString();
				fin.Params["is_clear"] = "True";
				fin.Params["enemy_index"] = string.Join(",", all);
				fin.Params["group_index"] = string.Join(",", groups);
				d = MissionFinish(fin);
			}
			else
			{
				d = new JsonObject();
				State.AddHoldings(d, p);
				d["MissionFinishRewardData"] = new JsonArray();
			}
			d["MissionBattleSkipSuccessRateData"] = new JsonObject { ["rate"] = RateText(rate), ["is_success"] = win ? "true" : "false" };
			return d;
		}

		// ------------------------------------------------------------------ raid

		static JsonObject Raid() { return GameData.Game["raid"] as JsonObject ?? new JsonObject(); }

		public static JsonArray RaidOpenData()
		{
			JsonArray a = new JsonArray();
			a.Add(new JsonObject { ["raid_id"] = GameData.Str(Raid()["raid_id"], "1"), ["start_at"] = (State.Now() - 86400).ToString(), ["end_at"] = (State.Now() + 86400 * 30).ToString() });
			return a;
		}

		public static JsonArray RaidScoreBonusList()
		{
			JsonArray a = new JsonArray();
			foreach (JsonNode b in Raid()["score_bonus"] as JsonArray ?? new JsonArray())
			{
				JsonObject o = HandlersShop.Reward(b.AsObject());
				o["raid_score"] = GameData.Str(b["raid_score"]);
				o["reward_rank_id"] = GameData.Str(b["reward_rank_id"], "1");
				a.Add(o);
			}
			return a;
		}

		public static JsonArray RaidItemList(Player p)
		{
			return GameData.Copy(Raid()["items"]) as JsonArray ?? new JsonArray();
		}

		static int BossId() { return GameData.Int(Raid()["boss_id"], 1); }
		static int BossLevel() { return GameData.Int(Raid()["boss_level"], 1); }

		static int BossMaxHp()
		{
			return GameData.Int(GameData.Row("M_raid_boss_param", "raid_boss_id", BossId(), "level", BossLevel())?["vitality"], 10000);
		}

		static JsonObject BossStatus(Player p)
		{
			return new JsonObject
			{
				["room_id"] = p.RaidRoomId.ToString(),
				["boss_id"] = BossId().ToString(),
				["boss_level"] = BossLevel().ToString(),
				["boss_rarity"] = GameData.Str(GameData.Row("M_raid_boss", "id", BossId())?["rarity"], "1"),
				["vitality"] = Math.Max(0, BossMaxHp() - p.RaidBossDamage).ToString(),
				["attack_count"] = "0",
				["escape_at"] = (State.Now() + 3600).ToString(),
			};
		}

		/// <summary>A boss the player has found and not beaten (RaidStatusManager.ParseJsonDiscoverBoss).</summary>
		public static void AddDiscoveredBoss(JsonObject d, Player p)
		{
			if (p.RaidRoomId != 0) d["DiscoveryRaidBossStatusData"] = BossStatus(p);
		}

		static JsonObject RaidMenu(Request req)
		{
			Player p = req.Need();
			// a boss is found on the first visit of the raid menu
			if (p.RaidRoomId == 0) { p.RaidRoomId = 1000 + State.Rng.Next(9000); p.RaidBossDamage = 0; p.RaidHelpRequested = false; }
			JsonObject d = HandlersAccount.Status(p);
			d["RaidItemListData"] = RaidItemList(p);
			d["RaidOpenData"] = RaidOpenData();
			AddDiscoveredBoss(d, p);
			return d;
		}

		static void CheckRoom(Player p, Request req)
		{
			if (p.RaidRoomId == 0 || req.GetInt("room_id", -1) != p.RaidRoomId) throw new ServerError("152_RAID_ROOM_DATA_NOT_FOUND");
		}

		static JsonObject RaidBossStatus(Request req)
		{
			Player p = req.Need();
			JsonObject d = HandlersAccount.Status(p);
			d["RaidBossStatusData"] = BossStatus(RoomOwner(p, req));
			return d;
		}

		/// <summary>
		/// Whose raid room the request's room_id is: the player's own, or another player's who asked for help
		/// (the help list's attack dialog and the assist battle).
		/// </summary>
		static Player RoomOwner(Player p, Request req)
		{
			Player owner = AssistRoom(p, req.GetInt("room_id", -1));
			if (owner == null) CheckRoom(p, req);
			return owner ?? p;
		}

		/// <summary>Another player whose raid room this is and who asked for help, or null.</summary>
		static Player AssistRoom(Player p, int roomId)
		{
			foreach (Player o in State.Players.Values)
				if (o != p && roomId != 0 && o.RaidRoomId == roomId && o.RaidHelpRequested) return o;
			return null;
		}

		/// <summary>Pays for an attack_type (RaidStatusManager.GetAtkTypeStr): "special" an item, "assist" nothing, "normal" and "strong" energy.</summary>
		static void PayAttack(Player p, Request req)
		{
			string type = req.Get("attack_type");
			int itemId = req.GetInt("consume_item_id", -1);
			JsonObject prm = GameData.Row("M_raid_boss_param", "raid_boss_id", BossId(), "level", BossLevel());
			if (type == "special" && itemId > 0)
			{
				if (State.ItemCount(p, itemId) < 1) throw new ServerError("ERR_SEVER");
				State.AddItem(p, itemId, -1);
			}
			else if (type != "assist")
			{
				int energy = GameData.Int(prm?[type == "strong" ? "strong_consume_energy" : "consume_energy"], type == "strong" ? 20 : 5);
				if (!State.UseEnergy(p, energy)) throw new ServerError("ERR_SEVER");
			}
		}

		static JsonObject RaidStart(Request req)
		{
			Player p = req.Need();
			Player owner = RoomOwner(p, req);
			PayAttack(p, req);
			JsonObject d = HandlersAccount.Status(p);
			d["RaidBossStatusData"] = BossStatus(owner);
			d["RaidBattleFlagData"] = new JsonObject { ["is_first_battle"] = owner.RaidBossDamage == 0 ? "true" : "false" };
			d["RaidAssistRankingData"] = new JsonArray { new JsonObject { ["user_name"] = owner.Name, ["damage"] = owner.RaidBossDamage.ToString(), ["is_me"] = owner == p ? "true" : "false" } };
			d["EnemyDropData"] = new JsonArray();
			d["FieldItemData"] = new JsonArray();
			return d;
		}

		/// <summary>Applies the damage to the room's boss; a kill pays the attacker the boss reward and closes the room; each attack scores.</summary>
		static JsonObject RaidFinish(Request req)
		{
			Player p = req.Need();
			Player owner = RoomOwner(p, req);
			int damage = Math.Max(0, req.GetInt("damage", 0));
			return RaidHit(p, owner, damage, req.Get("is_kill").ToLowerInvariant() == "true");
		}

		static JsonObject RaidHit(Player p, Player owner, int damage, bool kill)
		{
			owner.RaidBossDamage += damage;
			if (owner.RaidBossDamage >= BossMaxHp()) kill = true;
			int score = damage / 10 + (kill ? 1000 : 100);
			int before = p.RaidScore;
			p.RaidScore += score;
			// the tiers this attack's score passed (paid to the present box) and the next one to reach (the result
			// screen counts the score up through them to a next tier above the score; past the last tier it
			// comes again every as many points)
			JsonArray bonus = new JsonArray();
			JsonArray next = new JsonArray();
			JsonArray tiers = RaidScoreBonusList();
			for (int step = tiers.Count > 0 ? GameData.Int(tiers[tiers.Count - 1]["raid_score"]) : 0, at = step; step > 0 && at <= p.RaidScore; )
			{
				at += step;
				JsonNode again = GameData.Copy(tiers[tiers.Count - 1]);
				again["raid_score"] = at.ToString();
				tiers.Add(again);
			}
			foreach (JsonNode b in tiers)
			{
				int need = GameData.Int(b["raid_score"]);
				if (before < need && p.RaidScore >= need)
				{
					State.GiftPresent(p, HandlersShop.Reward(b.AsObject()), "Raid score bonus");
					bonus.Add(GameData.Copy(b));
				}
				else if (need > p.RaidScore && next.Count == 0)
				{
					next.Add(GameData.Copy(b));
				}
			}
			JsonArray reward = new JsonArray();
			JsonObject boss = BossStatus(owner);
			int totalDamage = owner.RaidBossDamage;
			if (kill)
			{
				JsonObject r = HandlersShop.Reward(Raid()["kill_reward"] as JsonObject ?? new JsonObject { ["money"] = "1000" });
				State.Grant(p, r);
				reward.Add(r);
				p.RaidReports.Add(new JsonObject
				{
					["report_id"] = (p.RaidReports.Count + 1).ToString(),
					["subject"] = "Raid boss defeated",
					["body"] = "You defeated the raid boss.",
					["report_at"] = State.Now().ToString(),
					["is_receive"] = "false",
					// received from the report list (receive/raid/report)
					["reward"] = GameData.Copy(Raid()["report_reward"]) as JsonObject ?? new JsonObject { ["money"] = "500" },
				});
				owner.RaidRoomId = 0;
				owner.RaidBossDamage = 0;
				owner.RaidHelpRequested = false;
			}
			JsonObject d = new JsonObject();
			State.AddHoldings(d, p);
			d["RaidBossStatusData"] = boss;
			d["RaidBattleFinishData"] = new JsonObject { ["damage"] = damage.ToString(), ["is_kill"] = kill ? "true" : "false", ["score"] = score.ToString(), ["total_damage"] = totalDamage.ToString() };
			d["RaidBattleRewardData"] = reward;
			d["RaidBattleDamageRewardData"] = new JsonArray { HandlersShop.Reward(new JsonObject { ["score"] = score.ToString() }) };
			d["RaidBossFinalAttackRewardData"] = new JsonArray();
			d["ReceiveRaidScoreBonusListData"] = bonus;
			d["NextRaidScoreBonusListData"] = next;
			d["MissionFinishDialogData"] = new JsonArray();
			return d;
		}

		static JsonObject RaidAvoid(Request req)
		{
			Player p = req.Need();
			p.RaidRoomId = 0;
			p.RaidBossDamage = 0;
			return HandlersAccount.Status(p);
		}

		static JsonObject RaidHelpList(Request req)
		{
			Player p = req.Need();
			JsonObject d = HandlersAccount.Status(p);
			d["RaidItemListData"] = RaidItemList(p);
			// the bosses other players asked for help with (raid/assist/request)
			JsonArray list = new JsonArray();
			foreach (Player o in State.Players.Values)
			{
				if (o == p || o.RaidRoomId == 0 || !o.RaidHelpRequested) continue;
				JsonObject a = BossStatus(o);
				a["assist_user_name"] = o.Name;
				a["assist_flg"] = "false";
				a["assist_attack_flg"] = "true";
				list.Add(a);
			}
			d["RaidAssistData"] = list;
			return d;
		}

		static int SkipDamage(Player p, string type)
		{
			int power = 0;
			foreach (Robot rb in PartyRobots(p)) power += 50 * rb.Level * State.RobotRarity(rb.RobotId);
			return Math.Max(100, power) * (type == "strong" ? 4 : 1);
		}

		static JsonObject RaidSkipDamage(Request req)
		{
			Player p = req.Need();
			RoomOwner(p, req);
			int dmg = SkipDamage(p, req.Get("attack_type"));
			JsonObject d = HandlersAccount.Status(p);
			d["RaidBattleSkipDamageData"] = new JsonObject { ["min_damage"] = (dmg * 8 / 10).ToString(), ["max_damage"] = (dmg * 12 / 10).ToString() };
			return d;
		}

		static JsonObject RaidSkip(Request req)
		{
			Player p = req.Need();
			Player owner = RoomOwner(p, req);
			PayAttack(p, req);
			int dmg = SkipDamage(p, req.Get("attack_type"));
			dmg = dmg * (80 + State.Rng.Next(41)) / 100;
			JsonObject d = RaidHit(p, owner, dmg, false);
			d["RaidBattleSkipDamageData"] = new JsonObject { ["damage"] = dmg.ToString() };
			d["RaidAssistRankingData"] = new JsonArray();
			return d;
		}

		static JsonObject RaidReports(Request req)
		{
			Player p = req.Need();
			JsonObject d = HandlersAccount.Status(p);
			AddReports(d, p, req.Get("report_id"));
			return d;
		}

		/// <summary>The report list and, for a report_id, that report's text (RaidReportData).</summary>
		static void AddReports(JsonObject d, Player p, string id)
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject r in p.RaidReports)
			{
				JsonObject c = new JsonObject { ["report_id"] = GameData.Str(r["report_id"]), ["subject"] = GameData.Str(r["subject"]), ["report_at"] = GameData.Str(r["report_at"]), ["is_receive"] = GameData.Str(r["is_receive"]) };
				list.Add(c);
				if (GameData.Str(r["report_id"]) == id) d["RaidReportData"] = new JsonObject { ["report_at"] = GameData.Str(r["report_at"]), ["subject"] = GameData.Str(r["subject"]), ["body"] = GameData.Str(r["body"]) };
			}
			d["RaidReportListData"] = list;
		}

		/// <summary>Receives one report's reward (report_id) or every unreceived one (empty report_id).</summary>
		static JsonObject RaidReceive(Request req)
		{
			Player p = req.Need();
			string id = req.Get("report_id");
			JsonArray rewards = new JsonArray();
			foreach (JsonObject r in p.RaidReports)
			{
				if ((id != "" && GameData.Str(r["report_id"]) != id) || GameData.Str(r["is_receive"]) != "false") continue;
				r["is_receive"] = "true";
				if (r["reward"] is JsonObject reward)
				{
					JsonObject got = HandlersShop.Reward(reward);
					State.Grant(p, got);
					rewards.Add(got);
				}
			}
			JsonObject d = HandlersAccount.Status(p);
			State.AddHoldings(d, p);
			AddReports(d, p, id);
			d["ReceiveRaidRewardData"] = rewards;
			return d;
		}

		/// <summary>Deletes one report (report_id) or every received one (empty report_id: the list's delete button).</summary>
		static JsonObject RaidDelete(Request req)
		{
			Player p = req.Need();
			string id = req.Get("report_id");
			p.RaidReports.RemoveAll(r => id != "" ? GameData.Str(r["report_id"]) == id : GameData.Str(r["is_receive"]) != "false");
			JsonObject d = HandlersAccount.Status(p);
			AddReports(d, p, "");
			return d;
		}
	}
}
