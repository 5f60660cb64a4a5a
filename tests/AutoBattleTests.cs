using GameHostApp;
using Xunit;

public class AutoBattleTests
{
	// Auto battle on a cleared mission: from home through the mission list and the party setting's auto
	// button, the server's mission/battle/skip pays the mission's rewards and the result screen shows them.
	// The uncleared mission next to it offers no auto battle (MenuStatePartySetting.m_AutoBtlEnable), and the
	// server refuses one asked for anyway.
	[Fact]
	public void AutoBattleOnClearedMissionShowsItsRewards()
	{
		GameHost host = MissionPath.StartAs("Auto");
		GameServer.Player p = MissionPath.Player();
		try
		{
			lock (GameServer.State.Lock)
			{
				p.MissionStatus[10001] = "clear";
				GameServer.State.OpenMissions(p);
			}
			int money = p.Money;
			int exp = p.TotalExp;

			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			// sub_node0 is Mission 1 (cleared), sub_node1 Mission 2 (new)
			Assert.True(host.ScreenShows("Mission 2"));
			Assert.True(host.TapCollision("sub_node1"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.Contains("party_setting_sortie", host.CollisionNames());
			Assert.DoesNotContain("party_setting_auto", host.CollisionNames());
			host.Back();
			Assert.True(host.RunUntilCollision("sub_node0", 600));
			host.Step(60);

			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_auto"));
			Assert.True(host.RunUntilState("AutoBattle", 600));
			Assert.True(host.RunUntilState("Result", 1200));
			host.Step(400);

			int gotMoney = p.Money - money;
			int gotExp = p.TotalExp - exp;
			Assert.True(gotMoney > 0 && gotExp > 0);
			Assert.True(host.ScreenShows(gotMoney.ToString()));
			Assert.True(host.ScreenShows(gotExp.ToString()));
			Assert.True(host.ScreenShows(p.Money.ToString("#,0")));

			Assert.True(host.TapUntilCollision("NextSelect", "sub_node0", 900));
			Assert.Equal("Mission", host.CurrentState);
		}
		finally
		{
			host.Stop();
		}

		int moneyAfter = p.Money;
		Assert.Contains("\"result\":false", MissionPath.Answer(p, "mission/battle/skip", "mission_id", "10002", "team_index", "1"));
		Assert.Equal(moneyAfter, p.Money);
	}
}
