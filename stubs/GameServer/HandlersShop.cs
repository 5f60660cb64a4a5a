// Stands in for the game's server: shop, crystal purchase (never granted without a verified receipt), items, energy, presents, friends.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class HandlersShop
	{
		/// <summary>Key a store receipt would be signed with; it never leaves this process, so nothing outside can sign one.</summary>
		static readonly byte[] s_ReceiptKey = RandomNumberGenerator.GetBytes(32);

		public static void Register(Dictionary<string, Handler> r)
		{
			r["get/shop/list"] = req => new JsonObject { ["ShopListData"] = GameData.Copy(GameData.Game["shop_list"]) ?? new JsonArray() };
			r["get/article/list"] = ArticleList;
			r["buy/article"] = BuyArticle;
			r["buy/item"] = BuyItem;
			r["get/product/data"] = ProductData;
			r["get/jewel/consume/data"] = ConsumeList;
			r["purchase/start/android"] = PurchaseStart;
			r["purchase/finish/android"] = PurchaseFinish;
			r["refresh/energy"] = RefreshEnergy;
			r["get/present/list"] = PresentList;
			r["receive/present"] = ReceivePresent;
			r["get/friend/list"] = FriendList;
		}

		static readonly string[] RewardFields =
		{
			"money", "0", "jewel", "0", "pilot_id", "-1", "pilot_rarity", "1", "pilot_level", "1",
			"robot_id", "-1", "robot_quantity", "0", "robot_level", "1", "robot_custom_tip_slot", "1",
			"design_robot_id", "-1", "robot_parts_id", "-1", "robot_parts_quantity", "0",
			"custom_tip_id", "-1", "custom_tip_quantity", "0", "dog_tag_id", "-1", "dog_tag_quantity", "0",
			"item_id", "-1", "item_quantity", "0",
		};

		/// <summary>A reward with every field RewardData / PresentDataManager / ResponseItemDataParse read (absent ones -1 or 0), all strings.</summary>
		public static JsonObject Reward(JsonObject partial)
		{
			JsonObject r = new JsonObject();
			for (int i = 0; i < RewardFields.Length; i += 2)
			{
				JsonNode v = partial?[RewardFields[i]];
				r[RewardFields[i]] = v == null ? RewardFields[i + 1] : v.ToString();
			}
			if (GameData.Int(r["robot_id"], -1) > 0 && r["robot_quantity"].ToString() == "0") r["robot_quantity"] = "1";
			if (GameData.Int(r["robot_parts_id"], -1) > 0 && r["robot_parts_quantity"].ToString() == "0") r["robot_parts_quantity"] = "1";
			if (GameData.Int(r["custom_tip_id"], -1) > 0 && r["custom_tip_quantity"].ToString() == "0") r["custom_tip_quantity"] = "1";
			if (GameData.Int(r["dog_tag_id"], -1) > 0 && r["dog_tag_quantity"].ToString() == "0") r["dog_tag_quantity"] = "1";
			if (GameData.Int(r["item_id"], -1) > 0 && r["item_quantity"].ToString() == "0") r["item_quantity"] = "1";
			if (partial?["score"] != null) r["score"] = partial["score"].ToString();
			return r;
		}

		public static bool HasThing(JsonObject r)
		{
			foreach (string k in new[] { "pilot_id", "robot_id", "design_robot_id", "robot_parts_id", "custom_tip_id", "dog_tag_id", "item_id" })
				if (GameData.Int(r[k], -1) > 0) return true;
			return GameData.Int(r["money"]) > 0 || GameData.Int(r["jewel"]) > 0;
		}

		/// <summary>Crystal price of a consume id (1 energy, 2 robot storage, 3 chip storage, 4 continue, 5 parts storage).</summary>
		public static int ConsumeJewel(int id)
		{
			foreach (JsonNode c in GameData.Game["consume"] as JsonArray ?? new JsonArray())
				if (GameData.Int(c["id"]) == id) return GameData.Int(c["consume_jewel"]);
			return 50;
		}

		/// <summary>The crystal packs on sale; each carries its sale period (BillingItemData refuses a pack outside it).</summary>
		static JsonObject ProductData(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonNode pr in GameData.Game["products"] as JsonArray ?? new JsonArray())
			{
				JsonObject o = GameData.Copy(pr).AsObject();
				if (o["start_at"] == null) o["start_at"] = "0";
				if (o["end_at"] == null) o["end_at"] = "2000000000";
				list.Add(o);
			}
			return new JsonObject { ["ProductData"] = list, ["ShortMessageData"] = HandlersAccount.ShortMessages() };
		}

		static JsonObject ConsumeList(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonNode c in GameData.Game["consume"] as JsonArray ?? new JsonArray())
			{
				JsonObject o = GameData.Copy(c).AsObject();
				o["start_at"] = "0";
				o["end_at"] = "2000000000";
				list.Add(o);
			}
			return new JsonObject { ["JewelConsumeData"] = list };
		}

		static JsonArray Articles()
		{
			return GameData.Game["articles"] as JsonArray ?? new JsonArray();
		}

		static JsonObject ArticleList(Request req)
		{
			JsonArray list = new JsonArray();
			foreach (JsonNode a in Articles())
			{
				JsonObject o = new JsonObject();
				foreach (string k in new[] { "article_id", "consume_jewel", "consume_money", "banner_image_id", "article_name", "list_order" })
					o[k] = GameData.Str(a[k], "0");
				JsonArray rewards = new JsonArray();
				foreach (JsonNode r in a["reward_data"] as JsonArray ?? new JsonArray()) rewards.Add(Reward(r.AsObject()));
				o["reward_data"] = rewards;
				o["bonus_data"] = new JsonArray();
				list.Add(o);
			}
			return new JsonObject { ["ArticleListData"] = list, ["ShortMessageData"] = HandlersAccount.ShortMessages() };
		}

		static JsonObject BuyArticle(Request req)
		{
			Player p = req.Need();
			JsonNode art = null;
			foreach (JsonNode a in Articles()) if (GameData.Str(a["article_id"]) == req.Get("article_id")) art = a;
			if (art == null) throw new ServerError("164_ARTICLE_ID_INVALID");
			int jewel = GameData.Int(art["consume_jewel"]), money = GameData.Int(art["consume_money"]);
			if (p.Money < money) throw new ServerError("163_SHORT_OF_MONEY");
			if (!State.SpendJewel(p, jewel)) throw new ServerError("162_SHORT_OF_JEWEL");
			p.Money -= money;
			foreach (JsonNode r in art["reward_data"] as JsonArray ?? new JsonArray()) State.Grant(p, Reward(r.AsObject()));
			JsonObject d = new JsonObject();
			State.AddHoldings(d, p);
			return d;
		}

		static JsonObject BuyItem(Request req)
		{
			Player p = req.Need();
			JsonObject item = GameData.Row("M_item", "id", req.GetInt("item_id", -1));
			int n = Math.Max(1, req.GetInt("item_quantity", 1));
			if (item == null || GameData.Str(item["is_buy"]) != "1") throw new ServerError("ERR_SEVER");
			if (State.ItemCount(p, GameData.Int(item["id"])) + n > 9999) throw new ServerError("165_USER_HAS_OVER");
			if (!State.SpendJewel(p, GameData.Int(item["consume_jewel"]) * n)) throw new ServerError("162_SHORT_OF_JEWEL");
			State.AddItem(p, GameData.Int(item["id"]), n);
			return new JsonObject { ["UserStatusData"] = State.UserStatus(p), ["ItemData"] = State.ItemData(p) };
		}

		/// <summary>
		/// Opens a purchase: the answer carries the payload the store would have to sign. No crystals move here.
		/// </summary>
		static JsonObject PurchaseStart(Request req)
		{
			Player p = req.Need();
			string payload = Guid.NewGuid().ToString("N");
			p.PendingPurchases.Add(payload);
			JsonObject d = HandlersAccount.Status(p);
			d["PurchaseStartData"] = new JsonObject { ["developer_payload"] = payload };
			return d;
		}

		/// <summary>
		/// Finishes a purchase only for a receipt (signed_data) naming a payload this server handed out, whose
		/// signature verifies. The billing stand-in never completes a purchase, so it has no such receipt:
		/// every finish without one is refused and no crystals are granted.
		/// </summary>
		static JsonObject PurchaseFinish(Request req)
		{
			Player p = req.Need();
			string signed = req.Get("signed_data");
			string signature = req.Get("signature");
			if (signed == "" || signature == "") throw new ServerError("PURCHASE_NOT_VERIFIED");
			string expect = Convert.ToBase64String(HMACSHA256.HashData(s_ReceiptKey, Encoding.UTF8.GetBytes(signed)));
			if (!CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expect), Encoding.UTF8.GetBytes(signature))) throw new ServerError("PURCHASE_NOT_VERIFIED");
			JsonObject receipt;
			try { receipt = JsonNode.Parse(signed).AsObject(); }
			catch (Exception) { throw new ServerError("PURCHASE_NOT_VERIFIED"); }
			string payload = GameData.Str(receipt["developerPayload"]);
			if (!p.PendingPurchases.Remove(payload)) throw new ServerError("PURCHASE_NOT_VERIFIED");
			foreach (JsonNode pr in GameData.Game["products"] as JsonArray ?? new JsonArray())
			{
				if (GameData.Str(pr["platform_product_id"]) == GameData.Str(receipt["productId"]))
				{
					p.Jewel += GameData.Int(pr["jewel"]);
					return HandlersAccount.Status(p);
				}
			}
			throw new ServerError("PURCHASE_NOT_VERIFIED");
		}

		/// <summary>Refills energy for an energy item (item id from game.json) or the crystals shown (consume id 1).</summary>
		static JsonObject RefreshEnergy(Request req)
		{
			Player p = req.Need();
			if (State.Energy(p) >= State.MaxEnergy(p)) throw new ServerError("ERR_SEVER");
			if (req.Get("use_item").ToLowerInvariant() == "true")
			{
				int itemId = GameData.Int(GameData.Game["energy_item_id"], 3);
				if (State.ItemCount(p, itemId) < 1) throw new ServerError("ERR_SEVER");
				State.AddItem(p, itemId, -1);
			}
			else
			{
				int cost = ConsumeJewel(1);
				if (req.Has("consume_jewel") && req.GetInt("consume_jewel", -1) != cost) throw new ServerError("147_CONSUME_JEWEL_IS_DIFFERENT");
				if (!State.SpendJewel(p, cost)) throw new ServerError("162_SHORT_OF_JEWEL");
			}
			State.RefillEnergy(p);
			return new JsonObject { ["UserStatusData"] = State.UserStatus(p), ["ItemData"] = State.ItemData(p) };
		}

		static JsonArray Presents(Player p)
		{
			JsonArray list = new JsonArray();
			foreach (Present pr in p.Presents)
			{
				if (pr.Received) continue;
				JsonObject o = Reward(pr.Reward);
				o["present_id"] = pr.Id.ToString();
				o["present_at"] = pr.CreateAt.ToString();
				o["is_new"] = "true";
				o["subject"] = pr.Message;
				list.Add(o);
			}
			return list;
		}

		static JsonObject PresentList(Request req)
		{
			Player p = req.Need();
			JsonObject d = HandlersAccount.Status(p);
			d["PresentListData"] = Presents(p);
			return d;
		}

		/// <summary>
		/// Receives one present (present_id) or, with an empty id, all; each only once. A robot present that does not
		/// fit the robot storage stays in the box and the answer still succeeds: the client counts a present still
		/// listed after the answer as not received and says so. An id that names no unreceived present is refused.
		/// </summary>
		static JsonObject ReceivePresent(Request req)
		{
			Player p = req.Need();
			string id = req.Get("present_id");
			bool found = false;
			foreach (Present pr in p.Presents)
			{
				if (pr.Received || (id != "" && pr.Id.ToString() != id)) continue;
				found = true;
				if (GameData.Int(pr.Reward["robot_id"], -1) > 0 && p.Robots.Count + 1 > p.RobotStorage) continue;
				State.Grant(p, pr.Reward);
				pr.Received = true;
			}
			if (id != "" && !found) throw new ServerError("ERR_SEVER");
			JsonObject d = new JsonObject();
			State.AddHoldings(d, p);
			d["PresentListData"] = Presents(p);
			return d;
		}

		static JsonObject Friend(Player f, Player me)
		{
			Robot leader = f.Robots.Count > 0 ? f.Robots[0] : null;
			return new JsonObject
			{
				["disp_user_id"] = f.DispUserId,
				["name"] = f.Name,
				["level"] = f.Level.ToString(),
				["vs_level"] = "1",
				["vs_point"] = "0",
				["win"] = "0",
				["lose"] = "0",
				["robo_id"] = leader == null ? "1" : leader.RobotId.ToString(),
				["fav"] = "false",
				["login"] = f.LastSeen.ToString(),
				["friend_at"] = f.LastSeen.ToString(),
			};
		}

		/// <summary>Friends of the player: the other players registered on this server, and the data set's stand-in friends.</summary>
		static JsonObject FriendList(Request req)
		{
			Player p = req.Need();
			JsonArray list = new JsonArray();
			foreach (Player q in State.Players.Values)
			{
				if (q != p && q.Name != "") list.Add(Friend(q, p));
			}
			foreach (JsonNode f in GameData.Game["friends"] as JsonArray ?? new JsonArray()) list.Add(GameData.Copy(f));
			JsonObject d = HandlersAccount.Status(p);
			d["FriendListData"] = list;
			return d;
		}
	}
}
