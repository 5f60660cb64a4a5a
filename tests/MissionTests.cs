using GameHostApp;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// A mission from the menus: home, the ring menu, chapter 1, Mission 1, the party's sortie; the stage loads,
	// the opening demo (skipped with a tap, as a player may) ends and the battle manager reaches play, the
	// stage timer counting down; a tap on a robot and then on an enemy in its range locks it on that enemy.
	// (Winning and the result screen: see the report of issue 18.)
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
			// The enemies stand within the robots' range: the robots take aim by themselves. A tap on a robot
			// makes it the active one, a tap on another enemy in its range locks it on that enemy.
			host.Step(300);
			BattlePlayerRobo robo = BattleManager.Instance.PlayerRoboList[0].GetComponent<BattlePlayerRobo>();
			Assert.NotNull(robo.GetShotTarget());
			Assert.True(TapOn(host, robo));
			host.Step(30);
			Assert.True(robo.IsActivePlayer());
			BattleChara enemy = null;
			foreach (GameObject e in BattleManager.Instance.EnemyRoboList)
			{
				if (e != robo.GetShotTarget())
				{
					enemy = e.GetComponent<BattleChara>();
					break;
				}
			}
			Assert.True(TapOn(host, enemy));
			host.Step(30);
			Assert.True(robo.IsActivePlayer());
			Assert.Same(enemy.gameObject, robo.GetShotTarget());
		}
		finally
		{
			host.Stop();
		}
	}

	// A tap where the robot's touch sphere shows on screen.
	static bool TapOn(GameHost host, BattleChara chara)
	{
		if (chara == null)
		{
			return false;
		}
		Vector3 at = Camera.main.WorldToScreenPoint(chara.TouchCol.transform.position);
		host.Tap(at.x, at.y);
		return true;
	}
}
