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
		GameServer.Player player = JobSteps.RegisteredPlayer("Hangar");
		GameServer.Robot guarded;
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddRobot(player, 2);
			guarded = GameServer.State.AddRobot(player, 1);
			guarded.Protected = true;
		}
		// three in the party, three free, one protected
		int robots = player.Robots.Count;
		GameHost host = TestEnv.StartGame(null, false);
		try
		{
			JobSteps.LogIn(host);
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

	/// <summary>Ring menu to the unit menu, one of its items, past the screen's first-visit help, until the collision shows.</summary>
	static void OpenFromUnitMenu(GameHost host, string item, string collision)
	{
		if (host.CurrentState != "Unit")
		{
			JobSteps.RingMenu(host, CircleMenu.Category.UNIT);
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
