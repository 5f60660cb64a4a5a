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
		GameHost host = MissionPath.StartAs("Sora");
		GameServer.Player player = MissionPath.Player();
		int jewel = player.Jewel;
		int bonus = GameServer.GameData.Int(GameServer.GameData.Game["login_bonus"][0]["jewel"]);
		try
		{
			MissionPath.LogIn(host);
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

		// the second start's text check answered without text update data: the download goes on to the login
		GameServer.Handler text = GameServer.Program.Routes["get/text/update"];
		GameServer.Program.Routes["get/text/update"] = req => new System.Text.Json.Nodes.JsonObject();
		host = MissionPath.Restart();
		try
		{
			MissionPath.LogIn(host);
			Assert.Equal(jewel + bonus, player.Jewel);
			Assert.True(host.ScreenShows((jewel + bonus).ToString("#,0")));
		}
		finally
		{
			GameServer.Program.Routes["get/text/update"] = text;
			host.Stop();
		}
	}
}
