// Stands in for the game's server: hangar (fusion, develop, convert, chips, sale, storage) and pilot promotion.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HandlersUnits
	{
		public static void Register(Dictionary<string, Handler> r)
		{
			r["robot/fusion"] = Fusion;
			r["robot/produce"] = Produce;
			r["robot/convert"] = Convert;
			r["robot/attach/tip"] = req => Chips(req, "attach");
			r["robot/exchange/tip"] = req => Chips(req, "exchange");
			r["robot/unattach/tip"] = req => Chips(req, "unattach");
			r["sell"] = Sell;
			r["extend/storage/robot"] = req => Extend(req, true);
			r["extend/storage/tip"] = req => Extend(req, false);
			r["pilot/promote"] = Promote;
		}

		static List<int> Ids(string list)
		{
			List<int> ids = new List<int>();
			foreach (string s in list.Split(','))
			{
				int v;
				if (int.TryParse(s.Trim(), out v) && v >= 0) ids.Add(v);
			}
			return ids;
		}

		static Robot RobotOf(Player p, int id)
		{
			foreach (Robot r in p.Robots) if (r.Id == id) return r;
			throw new ServerError("ERR_SEVER");
		}

		static bool InParty(Player p, int robotUserId)
		{
			foreach (TeamSlot s in p.Team) if (s.RobotUserId == robotUserId) return true;
			return false;
		}

		/// <summary>
		/// Fuses material robots into the base: pays the fusion money, adds exp (fusion_default_exp of the
		/// material's rarity and level, doubled for the same robot), maybe a skill level; the materials go.
		/// </summary>
		static JsonObject Fusion(Request req)
		{
			Player p = req.Need();
			Robot b = RobotOf(p, req.GetInt("user_has_robot_id", -1));
			List<int> mats = Ids(req.Get("material_user_has_robot_id"));
			if (mats.Count == 0) throw new ServerError("ERR_SEVER");
			int exp = 0, money = 0, skill = 0;
			List<Robot> gone = new List<Robot>();
			foreach (int id in mats)
			{
				Robot m = RobotOf(p, id);
				if (m == b || m.Protected || InParty(p, m.Id)) throw new ServerError("ERR_SEVER");
				// as the client's preview (UserHasTrailKriegerManager.GetConbineParam): the material's exp at the
				// M_const ratio, plus its level's (or robot's) fusion exp, x1.2 for the same attribute, x the
				// same-robot ratio; the money is the material level's fusion money
				JsonObject lv = GameData.Row("M_robot_level", "rarity", State.RobotRarity(m.RobotId), "level", m.Level);
				JsonObject mr = GameData.Row("M_robot", "id", m.RobotId), br = GameData.Row("M_robot", "id", b.RobotId);
				double e = m.TotalExp * Ratio(State.RobotRarity(m.RobotId) < State.RobotRarity(b.RobotId)
					? "robot_fusion_add_ratio_material_rarity_less_than_base_rarity"
					: "robot_fusion_add_ratio_material_rarity_grater_than_or_equal_to_base_rarity", 1);
				int own = GameData.Int(mr?["fusion_default_exp"], -1);
				e += own > 0 ? own : GameData.Int(lv?["fusion_default_exp"], 100);
				if (GameData.Int(mr?["attr_id"]) == GameData.Int(br?["attr_id"])) e *= 1.2;
				if (m.RobotId == b.RobotId) { e *= Ratio("robot_fusion_multiple_ratio_same_robot_id", 2); skill++; }
				exp += (int)Math.Round(e);
				money += GameData.Int(lv?["fusion_default_money"], 100);
				gone.Add(m);
			}
			if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
			p.Money -= money;
			int success = State.Rng.Next(10) == 0 ? 2 : (State.Rng.Next(5) == 0 ? 1 : 0);
			if (success == 1) exp = exp * 3 / 2;
			if (success == 2) exp *= 2;
			foreach (Robot m in gone)
			{
				foreach (int c in m.Chips) if (c >= 0) p.Chips.RemoveAll(o => o.Id == c);
				p.Robots.Remove(m);
			}
			State.AddRobotExp(b, exp);
			int oldSkill = b.SkillLevel;
			b.SkillLevel = Math.Min(10, b.SkillLevel + skill);
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["RobotData"] = State.RobotData(p);
			d["RobotFusionResultData"] = new JsonObject { ["success"] = success.ToString(), ["add_exp"] = exp.ToString(), ["add_skill_level"] = (b.SkillLevel - oldSkill).ToString() };
			return d;
		}

		static double Ratio(string key, double def)
		{
			double v;
			return double.TryParse(GameData.Str(GameData.Row("M_const", "key", key)?["value"]), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : def;
		}

		/// <summary>Develops a robot from its plan and its four parts (M_robot parts_*_id), paying produce_money.</summary>
		static JsonObject Produce(Request req)
		{
			Player p = req.Need();
			int robotId = req.GetInt("robot_id", -1);
			JsonObject m = GameData.Row("M_robot", "id", robotId);
			if (m == null) throw new ServerError("ERR_SEVER");
			bool hasPlan = false;
			foreach (Owned o in p.Plans) if (o.MasterId == robotId) hasPlan = true;
			if (!hasPlan) throw new ServerError("ERR_SEVER");
			List<Owned> use = new List<Owned>();
			foreach (string col in new[] { "parts_head_id", "parts_body_id", "parts_arm_id", "parts_leg_id" })
			{
				int pid = GameData.Int(m[col], -1);
				if (pid <= 0) continue;
				Owned found = null;
				foreach (Owned o in p.Parts) if (o.MasterId == pid && !use.Contains(o)) { found = o; break; }
				if (found == null) throw new ServerError("ERR_SEVER");
				use.Add(found);
			}
			int money = GameData.Int(m["produce_money"]);
			if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
			if (p.Robots.Count + 1 > p.RobotStorage) throw new ServerError("165_USER_HAS_OVER");
			p.Money -= money;
			foreach (Owned o in use) p.Parts.Remove(o);
			State.AddRobot(p, robotId);
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["RobotData"] = State.RobotData(p);
			d["PartsData"] = State.PartsData(p);
			d["RobotDictionary"] = State.RobotDictionary(p);
			return d;
		}

		/// <summary>Changes parts (M_robot_convert): the robot becomes robot_id, the attached part is used, the detached one is sold (its sell_money).</summary>
		static JsonObject Convert(Request req)
		{
			Player p = req.Need();
			Robot rb = RobotOf(p, req.GetInt("user_has_robot_id", -1));
			int to = req.GetInt("robot_id", -1);
			JsonObject conv = GameData.Row("M_robot_convert", "robot_id", to, "base_robot_id", rb.RobotId);
			if (conv == null) throw new ServerError("ERR_SEVER");
			Owned part = null;
			int partUserId = req.GetInt("user_has_robot_parts_id", -1);
			foreach (Owned o in p.Parts) if (o.Id == partUserId) part = o;
			if (part == null || part.MasterId != GameData.Int(conv["attach_robot_parts_id"])) throw new ServerError("ERR_SEVER");
			int money = GameData.Int(conv["money"]);
			if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
			p.Money -= money;
			p.Parts.Remove(part);
			int detach = GameData.Int(conv["detach_robot_parts_id"], -1);
			if (detach > 0) p.Money += GameData.Int(GameData.Row("M_robot_parts", "id", detach)?["sell_money"]);
			rb.RobotId = to;
			p.RobotDict[to] = "full";
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["RobotData"] = State.RobotData(p);
			d["PartsData"] = State.PartsData(p);
			d["RobotDictionary"] = State.RobotDictionary(p);
			return d;
		}

		/// <summary>
		/// Chip slots: user_has_custom_tip_id and slot_index are comma lists (slots counted from 1); attaching pays
		/// attach_money. The robot keeps the chip's custom_tip_id per slot (as the client reads RobotData), so an
		/// attached chip leaves the chip storage; an exchange overwrites the slot's chip; a removal takes one chip
		/// remover (ItemTable.ItemID.CHIP_REMOVE) and puts the chip back into the storage.
		/// </summary>
		static JsonObject Chips(Request req, string mode)
		{
			Player p = req.Need();
			Robot rb = RobotOf(p, req.GetInt("user_has_robot_id", -1));
			List<int> slots = Ids(req.Get("slot_index"));
			List<int> chips = Ids(req.Get("user_has_custom_tip_id"));
			if (slots.Count == 0) throw new ServerError("ERR_SEVER");
			for (int i = 0; i < slots.Count; i++)
			{
				int s = slots[i] - 1;
				if (s < 0 || s >= rb.Slot) throw new ServerError("ERR_SEVER");
				if (mode == "unattach")
				{
					int old = rb.Chips[s];
					if (old < 0 || State.ItemCount(p, ChipRemoverItem) < 1) throw new ServerError("ERR_SEVER");
					State.AddItem(p, ChipRemoverItem, -1);
					State.AddChip(p, old);
					rb.Chips[s] = -1;
					continue;
				}
				if (i >= chips.Count) throw new ServerError("ERR_SEVER");
				if ((mode == "attach") != (rb.Chips[s] < 0)) throw new ServerError("ERR_SEVER");
				Owned chip = p.Chips.Find(o => o.Id == chips[i]);
				if (chip == null || chip.Protected) throw new ServerError("ERR_SEVER");
				int money = GameData.Int(GameData.Row("M_custom_tip", "id", chip.MasterId)?["attach_money"]);
				if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
				p.Money -= money;
				p.Chips.Remove(chip);
				rb.Chips[s] = chip.MasterId;
			}
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["RobotData"] = State.RobotData(p);
			d["TipData"] = State.TipData(p);
			d["ItemData"] = State.ItemData(p);
			return d;
		}

		/// <summary>The chip remover's item id (the client's ItemTable.ItemID.CHIP_REMOVE).</summary>
		const int ChipRemoverItem = 4;

		/// <summary>Sells robots, parts and chips (comma lists) for their sell money; protected or party robots are refused.</summary>
		static JsonObject Sell(Request req)
		{
			Player p = req.Need();
			int money = 0;
			List<Robot> robots = new List<Robot>();
			foreach (int id in Ids(req.Get("user_has_robot_id")))
			{
				Robot rb = RobotOf(p, id);
				if (rb.Protected || InParty(p, rb.Id)) throw new ServerError("ERR_SEVER");
				JsonObject prm = GameData.Row("M_robot_param", "robot_id", rb.RobotId, "level", rb.Level);
				// as the client's price (UserHasTrailKriegerManager.GetSellMoney): plus the ratio for the chips attached
				int attached = 0;
				foreach (int c in rb.Chips) if (c >= 0) attached++;
				double add;
				double.TryParse(GameData.Str(GameData.Row("M_custom_tip_attached", "count", attached)?["sell_money_add_ratio"]), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out add);
				money += (int)(GameData.Int(prm?["sell_money"], 100) * (1 + add));
				robots.Add(rb);
			}
			List<Owned> parts = new List<Owned>();
			foreach (int id in Ids(req.Get("user_has_robot_parts_id")))
			{
				Owned o = p.Parts.Find(x => x.Id == id);
				if (o == null) throw new ServerError("ERR_SEVER");
				money += GameData.Int(GameData.Row("M_robot_parts", "id", o.MasterId)?["sell_money"], 50);
				parts.Add(o);
			}
			List<Owned> chips = new List<Owned>();
			foreach (int id in Ids(req.Get("user_has_custom_tip_id")))
			{
				Owned o = p.Chips.Find(x => x.Id == id);
				if (o == null || o.Protected) throw new ServerError("ERR_SEVER");
				money += GameData.Int(GameData.Row("M_custom_tip", "id", o.MasterId)?["sell_money"], 50);
				chips.Add(o);
			}
			if (robots.Count + parts.Count + chips.Count == 0) throw new ServerError("ERR_SEVER");
			foreach (Robot rb in robots) p.Robots.Remove(rb);
			foreach (Owned o in parts) p.Parts.Remove(o);
			foreach (Owned o in chips) p.Chips.Remove(o);
			p.Money += money;
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["RobotData"] = State.RobotData(p);
			d["PartsData"] = State.PartsData(p);
			d["TipData"] = State.TipData(p);
			return d;
		}

		/// <summary>Storage +5 for the crystals the client was shown (consume data id 2 / 3), or for a storage item.</summary>
		static JsonObject Extend(Request req, bool robot)
		{
			Player p = req.Need();
			bool useItem = req.Get("use_item").ToLowerInvariant() == "true";
			int cost = HandlersShop.ConsumeJewel(robot ? 2 : 3);
			if (useItem)
			{
				int itemId = GameData.Int(GameData.Game["storage_item_id"], 5);
				if (State.ItemCount(p, itemId) < 1) throw new ServerError("ERR_SEVER");
				State.AddItem(p, itemId, -1);
			}
			else
			{
				if (req.Has("consume_jewel") && req.GetInt("consume_jewel", -1) != cost) throw new ServerError("147_CONSUME_JEWEL_IS_DIFFERENT");
				if (!State.SpendJewel(p, cost)) throw new ServerError("162_SHORT_OF_JEWEL");
			}
			if (robot) p.RobotStorage += 5; else p.ChipStorage += 5;
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["ItemData"] = State.ItemData(p);
			return d;
		}

		/// <summary>Raises a pilot to its next rarity (M_pilot_rarity.next_rarity) for dog tags (M_pilot_promote) and money.</summary>
		static JsonObject Promote(Request req)
		{
			Player p = req.Need();
			Pilot pl;
			if (!p.Pilots.TryGetValue(req.GetInt("pilot_id", -1), out pl)) throw new ServerError("ERR_SEVER");
			JsonObject rar = GameData.Row("M_pilot_rarity", "pilot_id", pl.PilotId, "rarity", pl.Rarity);
			int next = GameData.Int(rar?["next_rarity"], -1);
			if (rar == null || next <= pl.Rarity) throw new ServerError("ERR_SEVER");
			if (pl.Level < GameData.Int(rar["max_level"], 1)) throw new ServerError("ERR_SEVER");
			int money = GameData.Int(rar["promote_money"]);
			if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
			List<JsonObject> need = new List<JsonObject>();
			foreach (JsonObject row in GameData.Table("M_pilot_promote"))
			{
				if (GameData.Int(row["pilot_id"]) == pl.PilotId && GameData.Int(row["rarity"]) == pl.Rarity) need.Add(row);
			}
			foreach (JsonObject row in need)
			{
				int have;
				p.DogTags.TryGetValue(GameData.Int(row["dog_tag_id"]), out have);
				if (have < GameData.Int(row["dog_tag_quantity"])) throw new ServerError("ERR_SEVER");
			}
			foreach (JsonObject row in need)
			{
				int id = GameData.Int(row["dog_tag_id"]);
				p.DogTags[id] -= GameData.Int(row["dog_tag_quantity"]);
				if (p.DogTags[id] <= 0) p.DogTags.Remove(id);
			}
			p.Money -= money;
			pl.Rarity = next;
			pl.Level = 1;
			pl.TotalExp = 0;
			State.AddPilot(p, pl.PilotId, next);
			JsonObject d = new JsonObject();
			d["UserStatusData"] = State.UserStatus(p);
			d["PilotData"] = State.PilotData(p);
			d["PilotDictionary"] = State.PilotDictionary(p);
			d["TagData"] = State.TagData(p);
			return d;
		}
	}
}
