using GameHostApp;
using Xunit;

public class HangarTests
{
	// From the unit menu: a combine raises the base robot's level and consumes the two materials picked
	// (robot/fusion), for the fusion money; then a sale of the one free robot left pays its price (sell). The
	// party robots and the protected robot can be picked neither as material nor for sale.
	[Fact]
	public void CombineRaisesTheBaseAndConsumesTheMaterialsThenASalePays()
	{
		GameHost host = MissionPath.StartAs("Hangar");
		GameServer.Player player = MissionPath.Player();
		GameServer.Robot guarded;
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddRobot(player, 2);
			guarded = GameServer.State.AddRobot(player, 1);
			guarded.Protected = true;
		}
		// three in the party, three free, one protected
		int robots = player.Robots.Count;
		try
		{
			MissionPath.LogIn(host);
			int money = player.Money;
			OpenFromUnitMenu(host, "UnitItem2", "trailkrieger_thumb0");
			Assert.True(host.TapCollision("trailkrieger_thumb0"));
			Assert.True(host.RunUntilCollision("col_combine_sozairobo0", 300));
			host.Step(30);
			Assert.True(host.TapCollision("col_combine_sozairobo0"));
			Assert.True(host.RunUntilCollision("col_selectsozai_ok", 300));
			host.Step(30);
			// picks materials in list order until two are taken; the base answers with a dialog, the
			// party and protected robots are greyed out
			string baseDialog = StringTable.Instance.GetText("menu_combine_select_base");
			for (int i = 0; i < robots && !host.ScreenShows("2/10"); i++)
			{
				Assert.True(host.TapCollision("trailkrieger_thumb" + i));
				host.Step(20);
				if (host.ScreenShows(baseDialog))
				{
					Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
					host.Step(20);
				}
			}
			Assert.True(host.ScreenShows("2/10"));
			Assert.True(host.TapCollision("col_selectsozai_ok"));
			Assert.True(host.RunUntilCollision("col_combine_start", 300));
			host.Step(30);
			Assert.True(host.TapCollision("col_combine_start"));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilCollision("col_combine_end", 1500));

			GameServer.Robot raised = null;
			lock (GameServer.State.Lock)
			{
				Assert.Equal(robots - 2, player.Robots.Count);
				foreach (GameServer.Robot r in player.Robots)
				{
					if (r.Level > 1) raised = r;
				}
				Assert.Contains(guarded, player.Robots);
			}
			Assert.NotNull(raised);
			Assert.True(raised.TotalExp > 0);
			Assert.True(player.Money < money);
			Assert.True(host.ScreenShows("<color=yellow>" + raised.Level + "</color>"));
			Assert.True(host.ScreenShows(player.Money.ToString("#,0")));
			host.Step(30);
			Assert.True(host.TapCollision("col_combine_end"));
			Assert.True(host.RunUntilState("Unit", 300));

			money = player.Money;
			System.Collections.Generic.List<GameServer.Robot> before = new System.Collections.Generic.List<GameServer.Robot>(player.Robots);
			OpenFromUnitMenu(host, "UnitItem6", "SellItemFinish");
			for (int i = 0; i < robots - 2; i++)
			{
				Assert.True(host.TapCollision("trailkrieger_thumb" + i));
				host.Step(20);
			}
			Assert.True(host.ScreenShows("1/10"));
			Assert.True(host.TapCollision("SellItemFinish"));
			host.Step(40);
			Assert.True(host.TapCollision("DialogRoot_Dialog_BtnCol_1"));
			Assert.True(host.RunUntil(() => player.Money != money, 300));
			host.Step(60);
			lock (GameServer.State.Lock)
			{
				Assert.Equal(robots - 3, player.Robots.Count);
				Assert.Contains(guarded, player.Robots);
				before.RemoveAll(r => player.Robots.Contains(r));
			}
			GameServer.Robot sold = Assert.Single(before);
			int price = GameServer.GameData.Int(GameServer.GameData.Row("M_robot_param", "robot_id", sold.RobotId, "level", sold.Level)["sell_money"]);
			Assert.Equal(money + price, player.Money);
			Assert.True(host.ScreenShows(player.Money.ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}

	// From the unit menu: a parts change (robot/convert) of a starter robot into its plan's robot uses the attached
	// part and the recipe's money; the part taken off is sold, and the result's dialog tells its price, as paid.
	[Fact]
	public void ChangePartsSellsTheDetachedPart()
	{
		GameHost host = MissionPath.StartAs("Changer");
		GameServer.Player player = MissionPath.Player();
		System.Text.Json.Nodes.JsonObject conv = GameServer.GameData.Table("M_robot_convert")[0];
		int price = GameServer.GameData.Int(GameServer.GameData.Row("M_robot_parts", "id", GameServer.GameData.Int(conv["detach_robot_parts_id"]))["sell_money"]);
		try
		{
			MissionPath.LogIn(host);
			int money = player.Money;
			OpenFromUnitMenu(host, "UnitItem4", "trailkrieger_thumb0");
			Assert.True(host.TapCollision("trailkrieger_thumb0"));
			Assert.True(host.RunUntilCollision("trailplan_btn0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("trailplan_btn0"));
			Assert.True(host.RunUntilCollision("col_change_start", 300));
			host.Step(60);
			Assert.True(host.TapCollision("col_change_start"));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilCollision("col_change_devend", 900));
			host.Step(60);
			Assert.Equal(money - GameServer.GameData.Int(conv["money"]) + price, player.Money);
			Assert.Contains(player.Robots, r => r.RobotId == GameServer.GameData.Int(conv["robot_id"]));
			Assert.True(host.ScreenShows("sold for " + price));
			Assert.True(host.ScreenShows(player.Money.ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}

	// The chip screen, as a player with too many chips reaches it (the missions' full-storage dialog, "to the
	// chips"): two chips equipped into a robot's free slots (robot/attach/tip, for their attach money), its limit
	// break chip swapped for a stronger one (robot/exchange/tip), one chip taken off again for a chip remover
	// (robot/unattach/tip, back into the storage): the robot's chips as the server keeps them and as the chip
	// screen's status shows them.
	[Fact]
	public void EquipTwoChipsSwapOneRemoveOne()
	{
		GameHost host = MissionPath.StartAs("Chipper");
		GameServer.Player player = MissionPath.Player();
		GameServer.Robot robot;
		GameServer.Owned vitality, attack, limit2;
		lock (GameServer.State.Lock)
		{
			// level 33: the cap its limit break chip (+3) gives, so that chip may be swapped
			robot = GameServer.State.AddRobot(player, 3, 33, 3);
			robot.Chips[2] = 5;
			vitality = player.Chips.Find(c => c.MasterId == 1);
			attack = player.Chips.Find(c => c.MasterId == 2);
			limit2 = GameServer.State.AddChip(player, 6);
			GameServer.State.AddItem(player, 4, 1);
			player.ChipStorage = player.Chips.Count - 1;
		}
		System.Text.Json.Nodes.JsonObject prm = GameServer.GameData.Row("M_robot_param", "robot_id", 3, "level", 33);
		int life = GameServer.GameData.Int(prm["vitality"]), atk = GameServer.GameData.Int(prm["attack"]);
		try
		{
			MissionPath.LogIn(host);
			int money = player.Money;
			MissionPath.OpenChapter(host);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilCollision("SelectChipChip", 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectChipChip"));
			Assert.True(host.RunUntilState("Trail_EquipChip", 300));
			host.Step(150);
			TapListItem(host, "m_MenuListRobo", DrawItem.DATA.USER_TRAILKRIEGER_ID, robot.Id, "trailkrieger_thumb");
			Assert.True(host.RunUntilCollision("col_equipchip_sozaichip0", 300));
			host.Step(60);

			// two chips into the free slots
			Assert.True(host.TapCollision("col_equipchip_sozaichip0"));
			Assert.True(host.RunUntilCollision("col_selectsozai_ok", 300));
			host.Step(60);
			TapListItem(host, "m_MenuListChip", DrawItem.DATA.USER_CHIP_ID, vitality.Id, "chip_thumb");
			host.Step(30);
			TapListItem(host, "m_MenuListChip", DrawItem.DATA.USER_CHIP_ID, attack.Id, "chip_thumb");
			host.Step(30);
			Assert.True(host.TapCollision("col_selectsozai_ok"));
			Assert.True(host.RunUntilCollision("col_equipchip_start", 300));
			host.Step(60);
			Assert.True(host.TapCollision("col_equipchip_start"));
			DecideUntil(host, () => host.CollisionScreenPos("col_equipchip_continue") != null);
			Assert.Equal(new[] { 1, 2, 5 }, robot.Chips);
			Assert.DoesNotContain(vitality, player.Chips);
			Assert.DoesNotContain(attack, player.Chips);
			Assert.Equal(money - 400, player.Money);
			Assert.True(host.ScreenShows(life + " → <color=#1a66ff>" + (life + 50) + "</color>"));
			Assert.True(host.ScreenShows(atk + " → <color=#1a66ff>" + (atk + 10) + "</color>"));
			Assert.True(host.TapCollision("col_equipchip_continue"));
			host.Step(60);

			// the limit break chip (+3) swapped for the stronger one (+5)
			Assert.True(host.TapCollision("col_equipchip_sozaichip2"));
			DecideUntil(host, () => host.CollisionScreenPos("col_selectsozai_ok") != null);
			// the chip list as icons (it opens as a list the first time), as the other lists show
			Assert.True(host.TapCollision("SwitchButton"));
			host.Step(60);
			TapListItem(host, "m_MenuListChip", DrawItem.DATA.USER_CHIP_ID, limit2.Id, "chip_thumb");
			DecideUntil(host, () => PhaseSub() == "SELECT");
			Assert.True(host.TapCollision("col_selectsozai_ok"));
			Assert.True(host.RunUntilCollision("col_equipchip_start", 300));
			host.Step(60);
			Assert.True(host.TapCollision("col_equipchip_start"));
			DecideUntil(host, () => host.CollisionScreenPos("col_equipchip_continue") != null);
			Assert.Equal(new[] { 1, 2, 6 }, robot.Chips);
			Assert.DoesNotContain(limit2, player.Chips);
			Assert.True(host.ScreenShows("33 → <color=#1a66ff>35</color>"));
			Assert.True(host.TapCollision("col_equipchip_continue"));
			host.Step(60);

			// the attack chip taken off for the chip remover: back into the storage
			Assert.True(host.TapCollision("col_equipchip_sozaichip1"));
			DecideUntil(host, () => robot.Chips[1] < 0 && !DialogOpen() && PhaseSub() == "MAIN");
			Assert.Equal(new[] { 1, -1, 6 }, robot.Chips);
			Assert.Contains(player.Chips, c => c.MasterId == 2);
			Assert.Equal(0, GameServer.State.ItemCount(player, 4));
			Assert.Equal(money - 1200, player.Money);
			Assert.True(host.ScreenShows((life + 50).ToString()));
			Assert.True(host.ScreenShows(atk.ToString()));
			Assert.True(host.ScreenShows("33/35"));
		}
		finally
		{
			host.Stop();
		}
	}

	static object Field(object o, string name)
	{
		for (System.Type t = o.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (f != null) return f.GetValue(o);
		}
		return null;
	}

	/// <summary>The chip screen's phase: its sub-phase's name.</summary>
	static string PhaseSub()
	{
		return Field(Field(Field(GameHost.Menu, "m_MenuState"), "m_PhaseObj"), "m_PhaseSub").ToString();
	}

	/// <summary>Taps the thumbnail of the item of the chip screen phase's list (field) whose data key holds value.</summary>
	static void TapListItem(GameHost host, string list, DrawItem.DATA key, int value, string collisionPrefix)
	{
		System.Collections.IList items = (System.Collections.IList)Field(Field(Field(Field(GameHost.Menu, "m_MenuState"), "m_PhaseObj"), list), "m_ItemDataList");
		int idx = -1;
		for (int i = 0; i < items.Count; i++)
		{
			if (((DrawItem)items[i]).data[(int)key] == value) idx = i;
		}
		Assert.True(idx >= 0);
		Assert.True(host.TapCollision(collisionPrefix + idx));
	}

	/// <summary>True while a chip screen dialog is open (its yes / OK button; closed ones stay, shrunk to nothing).</summary>
	static bool DialogOpen()
	{
		TouchCollisionManager.CollisionInfo info = TouchCollisionManager.Instance.GetCollisionInfo("SelectDecide");
		return info != null && info.primitive != null && info.primitive.activeInHierarchy && info.primitive.transform.lossyScale.x > 0.5f;
	}

	/// <summary>Answers yes to the chip screen's dialogs until done.</summary>
	static void DecideUntil(GameHost host, System.Func<bool> done)
	{
		for (int n = 0; n < 8 && !done(); n++)
		{
			Assert.True(host.RunUntil(() => done() || DialogOpen(), 900));
			if (done()) break;
			host.Step(20);
			Assert.True(host.TapCollision("SelectDecide"));
			host.Step(20);
		}
		Assert.True(done());
		host.Step(30);
	}

	/// <summary>Ring menu to the unit menu, one of its items, past the screen's first-visit help, until the collision shows.</summary>
	static void OpenFromUnitMenu(GameHost host, string item, string collision)
	{
		if (host.CurrentState != "Unit")
		{
			RingMenuSteps.RingMenu(host, CircleMenu.Category.UNIT);
			Assert.True(host.RunUntilState("Unit", 300));
		}
		Assert.True(host.RunUntilCollision(item, 300));
		host.Step(40);
		Assert.True(host.TapCollision(item));
		Assert.True(host.RunUntil(() => host.CollisionScreenPos(collision) != null || host.CollisionScreenPos("statetutorial_okbtn") != null, 600));
		if (host.CollisionScreenPos("statetutorial_okbtn") != null)
		{
			host.Step(60);
			Assert.True(host.TapCollision("statetutorial_okbtn"));
			Assert.True(host.RunUntilCollision(collision, 600));
		}
		host.Step(60);
	}
}
