using System.IO;
using GameHostApp;
using Xunit;

// temporary exploration (j16b), removed before finishing
public class ZzDebugJ16b
{
	static StreamWriter log;
	static void P(string s) { log.WriteLine(s); log.Flush(); }
	static void Dump(GameHost host, string tag)
	{
		P("##### " + tag + " state=" + host.CurrentState + " frame=" + host.Frame);
		foreach (string t in host.ScreenTexts()) P("  | " + t.Replace("\n", "\\n"));
		System.Collections.Generic.List<string> named = new System.Collections.Generic.List<string>();
		foreach (string n in host.CollisionNames()) { var at = host.CollisionScreenPos(n); named.Add(at == null ? n : n + "@" + (int)at.Value.x + "," + (int)at.Value.y); }
		P("  cols: " + string.Join(" ", named));
	}

	static object F(object o, string name)
	{
		for (System.Type t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (f != null) return f.GetValue(o);
		}
		return null;
	}
	static void Probe(GameHost host)
	{
		object st = F(GameHost.Menu, "m_MenuState");
		P("## probe state " + st);
		if (st == null) return;
		object ph = F(st, "m_PhaseObj");
		P("  phase obj " + ph + " sub=" + (ph == null ? null : F(ph, "m_PhaseSub")) + " dlg=" + (ph == null ? null : F(ph, "m_SelectDialogState")));
		object lst = ph == null ? null : F(ph, "m_MenuListChip");
		if (lst != null)
		{
			System.Collections.IList items = (System.Collections.IList)F(lst, "m_ItemDataList");
			if (items != null) foreach (object it in items) { var dd = (System.Collections.Generic.Dictionary<int, int>)F(it, "data"); P("   item uc=" + (dd.ContainsKey(9) ? dd[9] : -9) + " sel=" + (dd.ContainsKey(43) ? dd[43] : -9)); }
			object mgr = F(lst, "m_ListItemManager");
			P("   listphase=" + F(lst, "m_Phase") + " touchname=" + (mgr == null ? null : ((MenuScroll)mgr.GetType().GetMethod("GetMenuScroll").Invoke(mgr, null)).GetTouchItemName()));
		}
		object slot = F(st, "m_TrailSlot");
		if (slot != null)
		{
			int[] sel = (int[])F(slot, "selectUserId");
			P("  select " + (sel == null ? "null" : string.Join(",", sel)) + " limit=" + F(slot, "slotLimit"));
			System.Array data = (System.Array)F(slot, "data");
			if (data != null) foreach (object d in data) P("   slot " + F(d, "attachChipId") + "/" + F(d, "userChipId") + " " + F(d, "slotState"));
		}
	}

	/// <summary>Taps the thumbnail of a list item of the state's phase (the list field named), picked by a DrawItem data value.</summary>
	static void TapListItem(GameHost host, string list, DrawItem.DATA key, int value, string colPrefix)
	{
		object phase = F(F(GameHost.Menu, "m_MenuState"), "m_PhaseObj");
		System.Collections.IList items = (System.Collections.IList)F(F(phase, list), "m_ItemDataList");
		int idx = -1;
		for (int i = 0; i < items.Count; i++) if (((DrawItem)items[i]).data[(int)key] == value) idx = i;
		Assert.True(idx >= 0);
		Assert.True(host.TapCollision(colPrefix + idx));
	}

	/// <summary>Answers yes to the chip screen's dialogs until the collision shows.</summary>
	static void DecideUntil(GameHost host, string collision)
	{
		Assert.True(host.RunUntil(() => host.CollisionScreenPos(collision) != null || host.CollisionScreenPos("SelectDecide") != null, 600));
		while (host.CollisionScreenPos(collision) == null)
		{
			host.Step(30);
			if (host.CollisionScreenPos("SelectDecide") != null) { P("decide: " + string.Join(" | ", host.ScreenTexts())); host.TapCollision("SelectDecide"); }
			Assert.True(host.RunUntil(() => host.CollisionScreenPos(collision) != null || host.CollisionScreenPos("SelectDecide") != null, 600));
		}
		host.Step(30);
	}

	[Fact]
	public void Chips()
	{
		log = new StreamWriter("/tmp/j16b/chips.txt");
		GameServer.Player player = JobSteps.RegisteredPlayer("Chips");
		GameServer.Robot robot;
		GameServer.Owned vitality, attack, limit2;
		lock (GameServer.State.Lock)
		{
			robot = GameServer.State.AddRobot(player, 3, 33, 3);
			robot.Chips[2] = 5;
			vitality = player.Chips.Find(c => c.MasterId == 1);
			attack = player.Chips.Find(c => c.MasterId == 2);
			limit2 = GameServer.State.AddChip(player, 6);
			GameServer.State.AddItem(player, 4, 1);
			player.ChipStorage = player.Chips.Count - 1;
		}
		TestEnv.Start(false);
		GameHost host = new GameHost();
		host.Start(new GameHostOptions { ServerUrl = TestEnv.ServerUrl, DataDir = TestEnv.Root, ResourcesDir = Path.Combine(TestEnv.Repo, "002_Gacha", "Resources"), Output = line => P(line) });
		try
		{
			JobSteps.LogIn(host);
			int money = player.Money;
			JobSteps.RingMenu(host, CircleMenu.Category.MISSION);
			Assert.True(host.RunUntilState("Mission", 300));
			host.Step(100);
			Assert.True(host.TapCollision("main_node1"));
			Assert.True(host.RunUntil(() => host.CurrentState == "Story" || host.CollisionScreenPos("sub_node0") != null, 600));
			if (host.CurrentState == "Story") { host.Step(60); Assert.True(host.TapUntilCollision("MessageTouch", "sub_node0", 1200)); }
			host.Step(60);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilCollision("SelectChipChip", 300));
			host.Step(30);
			Assert.True(host.TapCollision("SelectChipChip"));
			Assert.True(host.RunUntilState("Trail_EquipChip", 300));
			host.Step(150);
			TapListItem(host, "m_MenuListRobo", DrawItem.DATA.USER_TRAILKRIEGER_ID, robot.Id, "trailkrieger_thumb");
			Assert.True(host.RunUntilCollision("col_equipchip_sozaichip0", 300));
			host.Step(60);
			Dump(host, "main");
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
			Dump(host, "two picked");
			Assert.True(host.TapCollision("col_equipchip_start"));
			DecideUntil(host, "col_equipchip_continue");
			Dump(host, "equipped");
			P("server chips " + string.Join(",", robot.Chips) + " money " + (money - player.Money));
			Assert.True(host.TapCollision("col_equipchip_continue"));
			host.Step(60);
			// swap
			Assert.True(host.TapCollision("col_equipchip_sozaichip2"));
			DecideUntil(host, "col_selectsozai_ok");
			host.Step(30);
			Dump(host, "limit list");
			TapListItem(host, "m_MenuListChip", DrawItem.DATA.USER_CHIP_ID, limit2.Id, "chip_thumb");
			host.Step(30);
			Assert.True(host.TapCollision("col_selectsozai_ok"));
			Assert.True(host.RunUntilCollision("col_equipchip_start", 300));
			host.Step(60);
			Dump(host, "swap picked");
			Assert.True(host.TapCollision("col_equipchip_start"));
			DecideUntil(host, "col_equipchip_continue");
			Dump(host, "swapped");
			P("server chips " + string.Join(",", robot.Chips) + " money " + (money - player.Money));
			Assert.True(host.TapCollision("col_equipchip_continue"));
			host.Step(60);
			// remove
			Assert.True(host.TapCollision("col_equipchip_sozaichip1"));
			host.Step(60);
			for (int k = 0; k < 4; k++) { if (host.CollisionScreenPos("SelectDecide") != null) { P("decide: " + string.Join(" | ", host.ScreenTexts())); host.TapCollision("SelectDecide"); } host.Step(60); }
			Dump(host, "removed");
			P("server chips " + string.Join(",", robot.Chips) + " items4 " + GameServer.State.ItemCount(player, 4) + " storage " + player.Chips.Count);
			Assert.True(host.TapCollision("col_equipchip_baserobo", 90));
			host.Step(120);
			Dump(host, "status");
		}
		finally
		{
			host.Stop();
			log.Close();
		}
	}

	[Fact]
	public void Explore()
	{
		log = new StreamWriter("/tmp/j16b/explore.txt");
		GameServer.Player player = JobSteps.RegisteredPlayer("ChipX");
		lock (GameServer.State.Lock)
		{
			GameServer.Robot rb = GameServer.State.AddRobot(player, 3, 33, 3);
			rb.Chips[2] = 5;
			GameServer.State.AddChip(player, 6);
			GameServer.State.AddItem(player, 4, 1);
			player.ChipStorage = player.Chips.Count - 1;
		}
		TestEnv.Start(false);
		GameHost host = new GameHost();
		host.Start(new GameHostOptions { ServerUrl = TestEnv.ServerUrl, DataDir = TestEnv.Root, ResourcesDir = Path.Combine(TestEnv.Repo, "002_Gacha", "Resources"), Output = line => { P(line); } });
		try
		{
			JobSteps.LogIn(host);
			JobSteps.RingMenu(host, CircleMenu.Category.MISSION);
			Assert.True(host.RunUntilState("Mission", 300));
			host.Step(100);
			host.TapCollision("main_node1");
			host.RunUntil(() => host.CurrentState == "Story" || host.CollisionScreenPos("sub_node0") != null, 600);
			if (host.CurrentState == "Story") { host.Step(60); host.TapUntilCollision("MessageTouch", "sub_node0", 1200); }
			host.Step(60);
			host.TapCollision("sub_node0");
			host.Step(100);
			Dump(host, "sub");
			System.Collections.Generic.List<string> chunk = new System.Collections.Generic.List<string>();
			foreach (string line in File.ReadAllLines("/tmp/j16b/script.txt"))
			{
				if (line.StartsWith("#probe")) { host.RunScript(chunk, host.Frame + 20000); chunk.Clear(); Probe(host); }
				else chunk.Add(line);
			}
			host.RunScript(chunk, host.Frame + 20000);
			Dump(host, "end");
		}
		finally
		{
			host.Stop();
			log.Close();
		}
	}
}
