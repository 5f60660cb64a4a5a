using GameHostApp;
using UnityEngine;
using Xunit;

public class LoginTests
{
	// A registered player's saved data: the start logs in, the notice is shown, the day's login bonus is added
	// to the crystals, and the home screen shows the player's status; the master tables were downloaded on the
	// way and read back through their loaders. A second login on the same day adds no second bonus.
	[Fact]
	public void ReturningPlayerGetsTodaysBonusOnceAndReachesHome()
	{
		GameServer.Player player = JobSteps.RegisteredPlayer("Sora");
		int jewel = player.Jewel;
		int bonus = GameServer.GameData.Int(GameServer.GameData.Game["login_bonus"][0]["jewel"]);

		GameHost host = TestEnv.StartGame(null, false);
		try
		{
			LogIn(host);
			Assert.True(host.ScreenShows("Sora"));
			Assert.True(host.ScreenShows("Lv." + player.Level));
			Assert.True(host.ScreenShows(player.Money.ToString("#,0")));
			Assert.True(host.ScreenShows((jewel + bonus).ToString("#,0")));
			Assert.Equal(jewel + bonus, player.Jewel);

			Assert.NotNull(ParameterUpdateManager.GetJsonObj("M_robot"));
			M_robot[] robots = ParameterM_robot.Get();
			Assert.Equal(GameServer.GameData.Table("M_robot").Count, robots.Length);
			Assert.Equal(GameServer.GameData.Table("M_robot")[0]["name"].ToString(), robots[0].name);
		}
		finally
		{
			host.Stop();
		}

		host = TestEnv.StartGame(null, false);
		try
		{
			LogIn(host);
			Assert.Equal(jewel + bonus, player.Jewel);
			Assert.True(host.ScreenShows((jewel + bonus).ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}


	/// <summary>Title, start, the login's notice, data init, the notices page, home.</summary>
	static void LogIn(GameHost host)
	{
		Assert.True(host.RunUntilState("Title", 1500));
		host.Step(200);
		Assert.True(host.TapCollision("col_gamestart_btn"));
		Assert.True(host.RunUntilState("LoginBonus", 1500));
		Assert.True(host.RunUntilCollision("EventYes", 600));
		Assert.True(host.ScreenShows(GameServer.GameData.Game["notice"][0]["text"].ToString()));
		host.Step(30);
		Assert.True(host.TapCollision("EventYes"));
		Assert.True(host.RunUntilState("InfoNotice", 600));
		Assert.True(host.RunUntilCollision("WebViewWindow_CloseBtn", 600));
		host.Step(60);
		Assert.True(host.TapCollision("WebViewWindow_CloseBtn"));
		Assert.True(host.RunUntilState("Home", 600));
		host.Step(40);
	}
}
