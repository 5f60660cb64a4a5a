// Stands in for the game's server: gacha list, detail, draw, box reset and the tutorial draw.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HandlersGacha
	{
		public static void Register(Dictionary<string, Handler> r)
		{
			r["get/gasha/list/data"] = List;
			r["get/gasha/package/detail"] = Detail;
			r["play/gasha"] = Play;
			r["reset/gasha"] = Reset;
			r["get/gasha/tutorial"] = Tutorial;
		}

		static JsonArray All()
		{
			return GameData.Game["gacha"] as JsonArray ?? new JsonArray();
		}

		static JsonObject Find(int id)
		{
			foreach (JsonNode g in All()) if (GameData.Int(g["gasha_id"]) == id) return g.AsObject();
			return null;
		}

		static bool IsBox(JsonObject g) { return GameData.Str(g["box"]) == "true"; }

		/// <summary>One gacha as GachaInfoManager.ParseInfo reads it.</summary>
		static JsonObject Info(Player p, JsonObject g)
		{
			JsonObject o = new JsonObject();
			foreach (string k in new[] { "gasha_id", "type", "normal_gasha_count", "special_gasha_count", "consume_jewel", "consume_item_id", "consume_item_quantity", "payment_type", "fix_image_id", "button_image_id", "image_size", "padding_size" })
			{
				if (g[k] != null) o[k] = g[k].ToString();
			}
			o["banner_image_id"] = GameData.Copy(g["banner_image_id"]) ?? new JsonArray();
			o["play_flg"] = CanPlay(p, g) ? "true" : "false";
			o["is_detail"] = IsBox(g) ? "true" : "false";
			o["start_time"] = "-1";
			o["end_time"] = "-1";
			return o;
		}

		/// <summary>
		/// On sale (play_flg): false only for an emptied box. Too few crystals or tickets is not the server's
		/// flag: the client's play check refuses that with its own lack dialog (GachaJewalLack / GachaTicketLack),
		/// and a false flag would make the button dead (top) or open the storage-full dialog (detail page).
		/// </summary>
		static bool CanPlay(Player p, JsonObject g)
		{
			return !(IsBox(g) && Remaining(p, g).Count == 0);
		}

		static List<int> Drawn(Player p, JsonObject g)
		{
			List<int> d;
			int id = GameData.Int(g["gasha_id"]);
			if (!p.BoxDrawn.TryGetValue(id, out d)) { d = new List<int>(); p.BoxDrawn[id] = d; }
			return d;
		}

		static List<int> Remaining(Player p, JsonObject g)
		{
			List<int> left = new List<int>();
			JsonArray prizes = g["prizes"] as JsonArray;
			List<int> drawn = Drawn(p, g);
			for (int i = 0; prizes != null && i < prizes.Count; i++) if (!drawn.Contains(i)) left.Add(i);
			return left;
		}

		static JsonObject List(Request req)
		{
			Player p = req.Need();
			bool tutorial = req.Get("is_tutorial").ToLowerInvariant() == "true";
			JsonArray list = new JsonArray();
			foreach (JsonNode n in All())
			{
				JsonObject g = n.AsObject();
				bool isTut = GameData.Str(g["tutorial"]) == "true";
				if (isTut != tutorial) continue;
				list.Add(Info(p, g));
			}
			JsonObject d = AccountStatus(p);
			d["GashaDataList"] = list;
			d["GashaTopBannerData"] = GameData.Copy(GameData.Game["gacha_top_banner"]) ?? new JsonObject();
			if (tutorial && list.Count > 0) d["TutorialGashaData"] = new JsonObject { ["gasha_id"] = list[0]["gasha_id"].ToString() };
			return d;
		}

		static JsonObject AccountStatus(Player p)
		{
			return new JsonObject { ["UserStatusData"] = State.UserStatus(p), ["ItemData"] = State.ItemData(p) };
		}

		/// <summary>The box contents (GashaRobotListData), the page buttons (GashaDetailData) as MenuStateGachaSubPage reads them.</summary>
		static JsonObject Detail(Request req)
		{
			Player p = req.Need();
			JsonObject g = Find(req.GetInt("gasha_id", -1));
			if (g == null) throw new ServerError("ERR_SEVER");
			JsonObject d = AccountStatus(p);
			d["RobotData"] = State.RobotData(p);
			AddDetail(d, p, g);
			return d;
		}

		static void AddDetail(JsonObject d, Player p, JsonObject g)
		{
			JsonArray robots = new JsonArray();
			JsonArray prizes = g["prizes"] as JsonArray ?? new JsonArray();
			List<int> drawn = Drawn(p, g);
			for (int i = 0; i < prizes.Count; i++)
			{
				JsonNode pr = prizes[i];
				robots.Add(new JsonObject
				{
					["robot_id"] = GameData.Str(pr["robot_id"]),
					["robot_level"] = GameData.Str(pr["level"], "1"),
					["robot_custom_tip_slot"] = GameData.Str(pr["slot"], "1"),
					["prize_rarity"] = GameData.Str(pr["prize_rarity"], "1"),
					["is_prize"] = drawn.Contains(i) ? "true" : "false",
					["image_id"] = GameData.Str(pr["image_id"], "-1"),
				});
			}
			d["GashaRobotListData"] = robots;
			d["GashaSpecialRewardListData"] = new JsonArray();
			int left = Remaining(p, g).Count;
			// by place, as MenuStateGachaSubPage reads them: the single draw, the multiple draw, the box reset
			int price = GameData.Int(g["consume_jewel"]);
			JsonArray buttons = new JsonArray
			{
				DetailButton(GameData.Str(g["button_image_id"], "-1"), price, 1, left >= 1),
				DetailButton("-1", price * BoxMultiCount, BoxMultiCount, left >= BoxMultiCount),
				DetailButton("-1", 0, -1, drawn.Count > 0),
			};
			d["GashaDetailData"] = new JsonObject
			{
				["gasha_count"] = left.ToString(),
				["gasha_count_text"] = left + "/" + prizes.Count,
				["list_icon_layout"] = new JsonArray { "4" },
				["ButtonData"] = buttons,
			};
		}

		/// <summary>The box page's multiple draw: this many at once, each at the single price.</summary>
		const int BoxMultiCount = 3;

		/// <summary>One detail-page button (GachaInfoManager.ButtonInfo); a button not to play is hidden.</summary>
		static JsonObject DetailButton(string image, int consume, int count, bool play)
		{
			return new JsonObject
			{
				["image_id"] = image,
				["width"] = "280",
				["height"] = "110",
				["consume_jewel"] = consume.ToString(),
				["gasha_count"] = count.ToString(),
				["play_flg"] = play ? "true" : "false",
			};
		}

		/// <summary>Draws by weight (or from what is left in a box), charges crystals or tickets, adds the robots.</summary>
		static JsonObject Play(Request req)
		{
			Player p = req.Need();
			JsonObject g = Find(req.GetInt("gasha_id", -1));
			// the tutorial gacha too: the tutorial list offers it as the tutorial-end draw, which the client plays here
			if (g == null) throw new ServerError("ERR_SEVER");
			int count = GameData.Int(g["normal_gasha_count"], 1) + GameData.Int(g["special_gasha_count"], 0);
			int times = 1;
			if (req.Has("gasha_count") && req.GetInt("gasha_count", 1) > 0)
			{
				// a box button asks for a number of draws; each costs one price
				times = req.GetInt("gasha_count", 1);
				count = times * Math.Max(1, GameData.Int(g["normal_gasha_count"], 1));
			}
			bool byItem = req.Get("payment_type") == "item" || GameData.Str(g["payment_type"]) == "item";
			if (IsBox(g) && Remaining(p, g).Count < count) throw new ServerError("ERR_SEVER");
			if (p.Robots.Count + count > p.RobotStorage) throw new ServerError("165_USER_HAS_OVER");
			if (byItem)
			{
				int itemId = GameData.Int(g["consume_item_id"]);
				int need = GameData.Int(g["consume_item_quantity"], 1) * times;
				if (State.ItemCount(p, itemId) < need) throw new ServerError("ERR_SEVER");
				State.AddItem(p, itemId, -need);
			}
			else
			{
				if (!State.SpendJewel(p, GameData.Int(g["consume_jewel"]) * times)) throw new ServerError("162_SHORT_OF_JEWEL");
			}
			JsonArray reward = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				JsonNode prize = Draw(p, g, i >= GameData.Int(g["normal_gasha_count"], 1) && !req.Has("gasha_count"));
				reward.Add(GiveRobot(p, prize));
			}
			JsonObject d = AccountStatus(p);
			d["RobotRewardData"] = reward;
			d["ReceiveGashaDirectData"] = new JsonObject { ["storage_receive_count"] = count.ToString(), ["present_receive_count"] = "0" };
			d["RobotData"] = State.RobotData(p);
			d["RobotDictionary"] = State.RobotDictionary(p);
			if (IsBox(g)) AddDetail(d, p, g);
			return d;
		}

		static JsonNode Draw(Player p, JsonObject g, bool special)
		{
			JsonArray prizes = g["prizes"] as JsonArray;
			if (IsBox(g))
			{
				List<int> left = Remaining(p, g);
				int pick = left[State.Rng.Next(left.Count)];
				Drawn(p, g).Add(pick);
				return prizes[pick];
			}
			int total = 0;
			foreach (JsonNode pr in prizes)
			{
				if (special && GameData.Int(pr["prize_rarity"], 1) < 3) continue;
				total += GameData.Int(pr["weight"], 1);
			}
			int roll = State.Rng.Next(Math.Max(1, total));
			foreach (JsonNode pr in prizes)
			{
				if (special && GameData.Int(pr["prize_rarity"], 1) < 3) continue;
				roll -= GameData.Int(pr["weight"], 1);
				if (roll < 0) return pr;
			}
			return prizes[prizes.Count - 1];
		}

		/// <summary>Adds the drawn robot and answers it as GachaInfoManager.ParseGachaData reads one prize.</summary>
		static JsonObject GiveRobot(Player p, JsonNode prize)
		{
			int robotId = GameData.Int(prize["robot_id"]);
			bool isNew = !p.RobotDict.ContainsKey(robotId) || p.RobotDict[robotId] != "full";
			Robot rb = State.AddRobot(p, robotId, GameData.Int(prize["level"], 1), GameData.Int(prize["slot"], -1));
			return new JsonObject
			{
				["robot_id"] = robotId.ToString(),
				["level"] = rb.Level.ToString(),
				["total_exp"] = rb.TotalExp.ToString(),
				["skill_level"] = rb.SkillLevel.ToString(),
				["custom_tip_slot"] = rb.Slot.ToString(),
				["is_new"] = isNew ? "true" : "false",
				["to_gift"] = "false",
			};
		}

		static JsonObject Reset(Request req)
		{
			Player p = req.Need();
			JsonObject g = Find(req.GetInt("gasha_id", -1));
			if (g == null || !IsBox(g)) throw new ServerError("ERR_SEVER");
			Drawn(p, g).Clear();
			JsonObject d = AccountStatus(p);
			AddDetail(d, p, g);
			return d;
		}

		/// <summary>The free tutorial draw: one robot from the tutorial gacha, once per player.</summary>
		static JsonObject Tutorial(Request req)
		{
			Player p = req.Need();
			JsonObject g = null;
			foreach (JsonNode n in All()) if (GameData.Str(n["tutorial"]) == "true") g = n.AsObject();
			if (g == null) throw new ServerError("ERR_SEVER");
			List<int> drawn = Drawn(p, g);
			if (drawn.Count > 0) throw new ServerError("ERR_SEVER");
			drawn.Add(0);
			JsonNode prize = Draw(p, new JsonObject { ["prizes"] = GameData.Copy(g["prizes"]) }, false);
			JsonArray reward = new JsonArray { GiveRobot(p, prize) };
			JsonObject d = AccountStatus(p);
			d["RobotRewardData"] = reward;
			d["ReceiveGashaDirectData"] = new JsonObject { ["storage_receive_count"] = "1", ["present_receive_count"] = "0" };
			d["RobotData"] = State.RobotData(p);
			d["RobotDictionary"] = State.RobotDictionary(p);
			return d;
		}
	}
}
