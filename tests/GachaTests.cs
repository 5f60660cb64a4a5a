using System.Collections.Generic;
using GameHostApp;
using Xunit;

public class GachaTests
{
	// From home through the ring menu to the gacha top, the 10+1 draw (the second gacha of the list, below the
	// first: the list is scrolled), its crystal confirm, play/gasha, then the draw show: each prize the server drew
	// comes on screen in turn (its robot's name), the show ends on the list of the draw, and every prize is one
	// more unit of the player on the server and in the game's own unit list.
	[Fact]
	public void EachPrizeOfADrawIsShownInTurnAndAddedToThePlayersUnits()
	{
		GameHost host = MissionPath.StartAs("Gambler");
		GameServer.Player player = MissionPath.Player();
		System.Text.Json.Nodes.JsonNode gacha = GameServer.GameData.Game["gacha"][2];
		Assert.Equal("2", gacha["gasha_id"].ToString());
		int cost = GameServer.GameData.Int(gacha["consume_jewel"]);
		int count = GameServer.GameData.Int(gacha["normal_gasha_count"]) + GameServer.GameData.Int(gacha["special_gasha_count"]);
		try
		{
			MissionPath.LogIn(host);
			lock (GameServer.State.Lock)
			{
				player.Jewel += cost;
			}
			int jewel = player.Jewel;
			int units = player.Robots.Count;
			OpenTop(host);
			host.Drag(320, 300, 320, 750, 20);
			host.Step(60);
			Assert.True(host.TapCollision("GachaBtn1"));
			host.Step(40);
			Assert.True(host.ScreenShows(cost.ToString("#,0")));
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntilState("Gacha", 300));

			Assert.Equal(jewel - cost, player.Jewel);
			Assert.Equal(units + count, player.Robots.Count);
			List<int> drawn = new List<int>();
			for (int i = units; i < player.Robots.Count; i++)
			{
				drawn.Add(player.Robots[i].RobotId);
			}
			Assert.Equal(count, GachaInfoManager.instance.PrizeLength());
			for (int i = 0; i < count; i++)
			{
				Assert.Equal(drawn[i], GachaInfoManager.instance.GetPrize(i).id);
			}

			// the show: record which prize is on screen (its robot's name) frame by frame
			List<int> shown = new List<int>();
			for (int frame = 0; frame < 1500 && host.CurrentState == "Gacha"; frame++)
			{
				host.Step(1);
				GachaInfoManager.Prize prize = GachaInfoManager.instance.GetCurrentShowPrize();
				if (prize == null || !host.ScreenShows(RobotTable.Get(prize.id).name))
				{
					continue;
				}
				int index = 0;
				while (index < count && GachaInfoManager.instance.GetPrize(index) != prize) index++;
				if (shown.Count == 0 || shown[shown.Count - 1] != index)
				{
					shown.Add(index);
				}
			}
			List<int> expected = new List<int>();
			for (int i = 0; i < count; i++)
			{
				expected.Add(i);
			}
			Assert.Equal(expected, shown);
			Assert.True(host.RunUntilState("GachaList", 300));
			host.Step(60);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_gacha_list_title")));

			List<T_user_has_robot> mine = UserHasTrailKriegerManager.Get();
			foreach (int robotId in drawn)
			{
				int have = 0, had = 0;
				foreach (T_user_has_robot r in mine) if (r.trail_id == robotId.ToString()) have++;
				foreach (int d in drawn) if (d == robotId) had++;
				Assert.True(have >= had);
			}
			Assert.Equal(player.Robots.Count, mine.Count);
		}
		finally
		{
			host.Stop();
		}
	}

	// The same 10+1 draw with too few crystals: the play check refuses it with the game's own shortfall dialog,
	// nothing is asked of the server, and its cancel leads back to the gacha top with the crystals and units as
	// they were.
	[Fact]
	public void ADrawWithTooFewCrystalsIsRefusedWithTheShortfallDialog()
	{
		GameHost host = MissionPath.StartAs("Saver");
		GameServer.Player player = MissionPath.Player();
		int cost = GameServer.GameData.Int(GameServer.GameData.Game["gacha"][2]["consume_jewel"]);
		try
		{
			MissionPath.LogIn(host);
			int jewel = player.Jewel;
			int units = player.Robots.Count;
			Assert.True(jewel < cost);
			OpenTop(host);
			host.Drag(320, 300, 320, 750, 20);
			host.Step(60);
			Assert.True(host.TapCollision("GachaBtn1"));
			host.Step(40);
			Assert.True(host.TapCollision("SelectDecide"));
			host.Step(80);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(GachaJewalLack)));
			Assert.True(host.ScreenShows(StringTable.Instance.GetFormat("menu_jewel_lack", (cost - jewel).ToString())));
			Assert.True(host.TapCollision("SelectCancel"));
			host.Step(60);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(GachaJewalLack)));
			Assert.Equal("GachaTop", host.CurrentState);
			Assert.Equal(jewel, player.Jewel);
			Assert.Equal(units, player.Robots.Count);
			Assert.True(host.ScreenShows(jewel.ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}

	// The box gacha opens its page (get/gasha/package/detail) with every prize in the box; a single draw from it
	// takes one prize out (the count drops, the robot is the player's) and the show returns to the page; the
	// reset (reset/gasha) puts every prize back.
	[Fact]
	public void ABoxDrawTakesAPrizeOutOfTheBoxAndTheResetPutsItBack()
	{
		GameHost host = MissionPath.StartAs("Boxer");
		GameServer.Player player = MissionPath.Player();
		System.Text.Json.Nodes.JsonNode box = GameServer.GameData.Game["gacha"][4];
		int size = box["prizes"].AsArray().Count;
		int cost = GameServer.GameData.Int(box["consume_jewel"]);
		try
		{
			MissionPath.LogIn(host);
			int jewel = player.Jewel;
			int units = player.Robots.Count;
			OpenTop(host);
			host.Drag(320, 120, 320, 1000, 20);
			host.Step(60);
			Assert.True(host.TapCollision("GachaBtn3"));
			Assert.True(host.RunUntilState("GachaSubPage", 300));
			Assert.True(host.RunUntilCollision("col_gacha_subpage_gacha_btn", 300));
			host.Step(60);
			Assert.True(host.ScreenShows(size + "/" + size));
			Assert.True(host.TapCollision("col_gacha_subpage_gacha_btn"));
			host.Step(40);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntilState("Gacha", 300));
			Assert.Equal(jewel - cost, player.Jewel);
			Assert.Equal(units + 1, player.Robots.Count);
			Assert.Equal(player.Robots[units].RobotId, GachaInfoManager.instance.GetPrize(0).id);
			Assert.True(host.RunUntil(() => host.ScreenShows(RobotTable.Get(player.Robots[units].RobotId).name) && host.CollisionScreenPos("col_status_right_RoboStatus") != null, 600));
			host.Step(100);
			Assert.True(host.TapCollision("col_status_right_RoboStatus"));
			Assert.True(host.RunUntilState("GachaSubPage", 300));
			Assert.True(host.RunUntilCollision("col_gacha_subpage_reset_btn", 300));
			host.Step(60);
			Assert.True(host.ScreenShows((size - 1) + "/" + size));
			Assert.True(host.TapCollision("col_gacha_subpage_reset_btn"));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_gacha_reset_confirm")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(60);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_gacha_reset_complete")));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(100);
			Assert.True(host.ScreenShows(size + "/" + size));
			Assert.Empty(player.BoxDrawn[GameServer.GameData.Int(box["gasha_id"])]);
			Assert.Equal(units + 1, player.Robots.Count);
		}
		finally
		{
			host.Stop();
		}
	}

	// A robot of the rarity the show treats as rare (6): drawn (the draw's prize list narrowed to it), the show takes
	// the rare card show when its roll comes to 95..99 (set so here), and the card shows the robot's name.
	[Fact]
	public void ARarePrizePlaysTheRareCardShow()
	{
		GameHost host = MissionPath.StartAs("Lucky");
		GameServer.Player player = MissionPath.Player();
		System.Text.Json.Nodes.JsonObject gacha = GameServer.GameData.Game["gacha"][1].AsObject();
		System.Text.Json.Nodes.JsonNode prizes = gacha["prizes"];
		System.Text.Json.Nodes.JsonNode rare = null;
		foreach (System.Text.Json.Nodes.JsonNode pr in prizes.AsArray())
			if (pr["prize_rarity"].ToString() == "6") rare = pr;
		Assert.NotNull(rare);
		try
		{
			MissionPath.LogIn(host);
			lock (GameServer.State.Lock)
			{
				player.Jewel += GameServer.GameData.Int(gacha["consume_jewel"]);
				gacha["prizes"] = new System.Text.Json.Nodes.JsonArray(rare.DeepClone());
			}
			Assert.Equal("6", RobotTable.Get(GameServer.GameData.Int(rare["robot_id"])).rarity);
			OpenTop(host);
			Assert.True(host.TapCollision("GachaBtn0"));
			host.Step(40);
			Assert.True(host.TapCollision("SelectDecide"));
			Assert.True(host.RunUntilState("Gacha", 300));
			System.Reflection.BindingFlags f = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			object show = typeof(MenuStateGacha).GetField("m_ShowWork", f).GetValue(GameHost.Menu.GetType().GetField("m_MenuState", f).GetValue(GameHost.Menu));
			show.GetType().GetField("m_Rand", f).SetValue(show, 99);
			System.Reflection.FieldInfo rareShow = show.GetType().GetField("m_RareCardGetShow", f);
			Assert.True(host.RunUntil(() => rareShow.GetValue(show) != null, 600));
			Assert.True(host.RunUntil(() => host.ScreenShows(RobotTable.Get(GameServer.GameData.Int(rare["robot_id"])).name), 600));
			Assert.Equal(GameServer.GameData.Int(rare["robot_id"]), player.Robots[player.Robots.Count - 1].RobotId);
		}
		finally
		{
			lock (GameServer.State.Lock)
			{
				gacha["prizes"] = prizes;
			}
			host.Stop();
		}
	}

	/// <summary>Home, the ring menu's gacha, the gacha top with its buttons.</summary>
	static void OpenTop(GameHost host)
	{
		RingMenuSteps.RingMenu(host, CircleMenu.Category.GASHA);
		Assert.True(host.RunUntilState("GachaTop", 300));
		Assert.True(host.RunUntilCollision("GachaBtn1", 300));
		host.Step(40);
	}
}
