using GameHostApp;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// A mission from the menus: home, the ring menu, chapter 1, Mission 1, the party's sortie; the stage loads,
	// the opening demo (skipped with a tap, as a player may) ends and the battle manager reaches play, the
	// stage timer counting down. (Winning and the result screen: see the report of issue 18.)
	[Fact]
	public void MissionFromTheMenusReachesPlay()
	{
		GameHost host = MissionPath.StartAs("Mission");
		try
		{
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_sortie"));
			Assert.True(host.RunUntil(() => host.LoadedLevel == "Stage_1" && Object.FindObjectOfType(typeof(CameraAnimPlayer)) != null, 1500));
			host.Step(120);
			host.Tap(480f, 320f);
			Assert.True(host.RunUntil(() => BattleManager.Instance != null && BattleManager.Instance.IsInGame(), 600));
			Assert.Equal(3, BattleManager.Instance.PlayerRoboList.Count);
			Assert.Equal(3, BattleManager.Instance.EnemyRoboList.Count);
			string clock = host.ScreenTexts().Find(t => t.Contains("："));
			Assert.NotNull(clock);
			host.Step(120);
			Assert.False(host.ScreenShows(clock));
		}
		finally
		{
			host.Stop();
		}
	}
}
