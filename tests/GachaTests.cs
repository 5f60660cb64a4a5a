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
		GameServer.Player player = JobSteps.RegisteredPlayer("Gambler");
		System.Text.Json.Nodes.JsonNode gacha = GameServer.GameData.Game["gacha"][2];
		Assert.Equal("2", gacha["gasha_id"].ToString());
		int cost = GameServer.GameData.Int(gacha["consume_jewel"]);
		int count = GameServer.GameData.Int(gacha["normal_gasha_count"]) + GameServer.GameData.Int(gacha["special_gasha_count"]);
		GameHost host = TestEnv.StartGame(null, false);
		try
		{
			JobSteps.LogIn(host);
			lock (GameServer.State.Lock)
			{
				player.Jewel += cost;
			}
			int jewel = player.Jewel;
			int units = player.Robots.Count;
			JobSteps.RingMenu(host, CircleMenu.Category.GASHA);
			Assert.True(host.RunUntilState("GachaTop", 300));
			Assert.True(host.RunUntilCollision("GachaBtn1", 300));
			host.Step(40);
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
			for (int frame = 0; frame < 6000 && host.CurrentState == "Gacha"; frame++)
			{
				host.Step(1);
				GachaInfoManager.Prize prize = GachaInfoManager.instance.GetCurrentShowPrize();
				if (prize == null || !host.ScreenShows(RobotTable.Get(prize.id).name))
				{
					continue;
				}
				int index = 0;
				while (GachaInfoManager.instance.GetPrize(index) != prize) index++;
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
}
