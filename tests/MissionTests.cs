using GameHostApp;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// A mission from the menus: home, the ring menu, chapter 1, Mission 1, the party's sortie; the stage loads,
	// the opening demo (skipped with a tap, as a player may) ends and the battle manager reaches play, the
	// stage timer counting down; the robots shoot the enemies down by themselves (the attack clips' events), the
	// battle ends, the server's mission/finish pays the mission's rewards and the result screen shows them.
	// (A tap lock-on is not tested here: the robots take some frames to settle and by then the only other enemy
	// left stands off the screen.)
	[Fact]
	public void MissionFromTheMenusIsWonAndPaid()
	{
		GameHost host = MissionPath.StartAs("Mission");
		GameServer.Player p = MissionPath.Player();
		int money = p.Money;
		int exp = p.TotalExp;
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
			// The attack clips' events fire the shots and hits: the enemies fall and the battle ends; mission/finish
			// pays the rewards and the result screen, its first-clear message closed, shows them.
			Assert.True(host.RunUntil(() => AllDown(), 1200));
			Assert.True(host.RunUntilState("Result", 1500));
			Assert.True(host.RunUntil(() => host.ScreenShows("First clear"), 600));
			for (int i = 0; i < 30 && host.ScreenShows("First clear"); i++)
			{
				host.Step(30);
				host.TapCollision("result_message_dialog_ok");
			}
			Assert.False(host.ScreenShows("First clear"));
			host.Step(400);
			int gotMoney = p.Money - money;
			int gotExp = p.TotalExp - exp;
			Assert.True(gotMoney > 0 && gotExp > 0);
			Assert.True(host.ScreenShows(gotMoney.ToString()));
			Assert.True(host.ScreenShows(gotExp.ToString()));
			Assert.True(host.ScreenShows(p.Money.ToString("#,0")));
		}
		finally
		{
			host.Stop();
		}
	}

	static bool AllDown()
	{
		if (BattleManager.Instance == null)
		{
			return true;
		}
		foreach (GameObject e in BattleManager.Instance.EnemyRoboList)
		{
			if (e != null && !e.GetComponent<BattleChara>().IsDead())
			{
				return false;
			}
		}
		return true;
	}
}
