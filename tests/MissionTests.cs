using GameHostApp;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// A mission from the menus: home, the ring menu, chapter 1, Mission 1, the party's sortie; the stage loads,
	// the opening demo (skipped with a tap, as a player may) ends and the battle manager reaches play, the
	// stage timer counting down; the robots shoot the enemies down by themselves (the attack clips' events), the
	// battle ends, the server's mission/finish pays the mission's rewards and the result screen shows them. On the way
	// a robot's skill is used from its cockpit icon's skill button and the skill dialog.
	// (A tap lock-on is not tested here: the robots take some frames to settle and by then the only other enemy
	// left stands off the screen.)
	[Fact]
	public void MissionFromTheMenusIsWonAndPaid()
	{
		GameHost host = MissionPath.StartAs("Mission");
		GameServer.Player p = MissionPath.Player();
		// one experience point short of the top level (50): the mission's experience lifts the player to it
		lock (GameServer.State.Lock)
		{
			p.TotalExp = GameServer.GameData.Int(GameServer.GameData.Row("M_user_level", "level", 50)["total_exp_start"]) - 1;
			p.Level = 49;
		}
		int money = p.Money;
		int exp = p.TotalExp;
		try
		{
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Sortie(host);
			Assert.Equal(3, BattleManager.Instance.PlayerRoboList.Count);
			Assert.Equal(3, BattleManager.Instance.EnemyRoboList.Count);
			string clock = host.ScreenTexts().Find(t => t.Contains("："));
			Assert.NotNull(clock);
			host.Step(120);
			Assert.False(host.ScreenShows(clock));
			// A robot's skill from the screen: its timer run out, the skill button shows on its cockpit icon; tapped, the
			// skill dialog names the skill, and "Use" tapped, the strike hits the target and the skill timer starts again.
			BattlePlayerRobo robo = BattleManager.Instance.PlayerRoboList[0].GetComponent<BattlePlayerRobo>();
			BattleRoboSkillManager skills = BattleManager.Instance.RoboSkillManager;
			Assert.False(robo.CockPit.SkillButtonFlash.gameObject.activeSelf);
			robo.ForceSkillChargeMax();
			host.Step(10);
			TapButton(host, robo.CockPit.SkillButtonFlash);
			Assert.True(host.RunUntil(() => skills.IsOnPlayingSkill() && skills.GetCurSkill().GetTargetList().Count > 0, 120));
			Assert.True(host.ScreenShows("Power Up Lv.1"));
			BattleChara target = skills.GetCurSkill().GetTargetList()[0].GetComponent<BattleChara>();
			int hp = target.HP;
			TapButton(host, PopUpManager.Instance.skillDialog[0].GetComponent<YesNoSkillDialog>().ButtonYes);
			Assert.True(host.RunUntil(() => !skills.IsOnSkill(), 600));
			Assert.True(target.HP < hp);
			Assert.True(robo.SkillChargeRate < 0.5f);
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
			// the level-up to the top level refills the energy, as the result tells
			Assert.Equal(50, p.Level);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_result_player_en_full")));
		}
		finally
		{
			host.Stop();
		}
	}

	// A chapter whose prologue id is 0, which the mission list reads as no prologue: its first visit opens its missions
	// and plays no story.
	[Fact]
	public void ChapterWithoutPrologueOpensItsMissions()
	{
		GameHost host = MissionPath.StartAs("NoPrologue");
		System.Text.Json.Nodes.JsonObject chapter = GameServer.GameData.Row("M_chapter", "id", 1);
		string prologue = chapter["prologue_story_file_id"].ToString();
		lock (GameServer.State.Lock)
		{
			chapter["prologue_story_file_id"] = "0";
		}
		try
		{
			MissionPath.LogIn(host);
			MissionPath.HomeToMissions(host);
			Assert.True(host.TapCollision("main_node1"));
			Assert.True(host.RunUntil(() => host.CurrentState != "Mission" || host.CollisionScreenPos("sub_node0") != null, 600));
			Assert.Equal("Mission", host.CurrentState);
		}
		finally
		{
			lock (GameServer.State.Lock)
			{
				chapter["prologue_story_file_id"] = prologue;
			}
			host.Stop();
		}
	}

	// A lost battle: the party's robots left with 1 HP and the enemies made too strong to fall (through the battle's
	// own objects), the robots fall and the continue offer shows its price; taken, mission/continue spends the
	// crystals and the battle goes on with the robots back. Lost again, given up and retired: mission/finish ends
	// the mission uncleared and the mission list shows the loss's message.
	[Fact]
	public void LostBattleIsContinuedThenRetired()
	{
		GameHost host = MissionPath.StartAs("Loser");
		GameServer.Player p = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Sortie(host);
			int jewel = p.Jewel;
			ContinueDialog offer = Lose(host);
			Assert.True(host.ScreenShows("Continue the battle for 50 crystals?"));
			TapButton(host, offer.ButtonYes);
			Assert.True(host.RunUntil(() => BattleManager.Instance.IsInGame() && BattleManager.Instance.PlayerRoboList.TrueForAll(r => r.GetComponent<BattleChara>().HP > 1), 900));
			Assert.Equal(jewel - 50, p.Jewel);
			Assert.Equal(3, BattleManager.Instance.PlayerRoboList.Count);
			// lost again: the offer shows the balance the server answered; given up, then retired
			offer = Lose(host);
			Assert.True(host.ScreenShows("You have " + p.Jewel + " crystals"));
			TapButton(host, offer.ButtonNo);
			Assert.True(host.RunUntil(() => host.ScreenShows("Retire from the mission?"), 300));
			host.Step(30);
			TapButton(host, ((YesNoDialog)Object.FindObjectOfType(typeof(YesNoDialog))).ButtonYes);
			Assert.True(host.RunUntilState("Mission", 1500));
			Assert.True(host.RunUntil(() => host.ScreenShows("You lost"), 600));
			Assert.Equal(0, p.PlayingMission);
			Assert.Equal(jewel - 50, p.Jewel);
			Assert.NotEqual("clear", p.MissionStatus[10001]);
		}
		finally
		{
			host.Stop();
		}
	}

	// Chapter 1 to its end, then chapter 2: Missions 1 and 2 cleared, Mission 3 (the chapter's last) is won and its result
	// plays the chapter's closing story for the player's attribute, which leads back to the mission list. Chapter 2's
	// prologue, then Mission 4, whose enemies start out of every robot's range: they walk in by themselves (the robot
	// controller's Run transition and the run clip's landing events let the battle code move them) and fall.
	// (The enemies are left 1 HP through the battle's objects: a new player's party is no match for their strength.)
	[Fact]
	public void ChapterOneEndsWithItsStoryAndMissionFourIsFoughtByMovement()
	{
		GameHost host = MissionPath.StartAs("Closer");
		GameServer.Player p = MissionPath.Player();
		try
		{
			lock (GameServer.State.Lock)
			{
				p.MissionStatus[10001] = "clear";
				p.MissionStatus[10002] = "clear";
				GameServer.State.OpenMissions(p);
			}
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Sortie(host, "sub_node2", "Stage_1");
			Win(host);
			// the first clear bonus's message closed, the result goes on to the chapter's closing story
			Assert.True(host.TapCollision("NextSelect"));
			Assert.True(host.RunUntil(() => host.ScreenShows("First clear reward"), 600));
			for (int i = 0; i < 30 && host.ScreenShows("First clear reward"); i++)
			{
				host.Step(30);
				host.TapCollision("FirstClearSelect");
			}
			Assert.True(host.TapUntilCollision("NextSelect", "MessageTouch", 900));
			Assert.Equal("Story", host.CurrentState);
			Assert.True(host.RunUntil(() => host.ScreenShows("The enemy has withdrawn from the area."), 600));
			Assert.True(host.TapUntilCollision("MessageTouch", "main_node2", 1200));
			Assert.Equal("Mission", host.CurrentState);

			host.Step(60);
			MissionPath.TapChapter(host, "main_node2");
			Sortie(host, "sub_node0", "Stage_2");
			foreach (GameObject e in BattleManager.Instance.EnemyRoboList)
			{
				Assert.True(BattleManager.Instance.PlayerRoboList.TrueForAll(r => Vector3.Distance(r.transform.position, e.transform.position) > r.GetComponent<BattleRobo>().ShotRange));
			}
			Win(host);
			Assert.Equal("clear", p.MissionStatus[10004]);
		}
		finally
		{
			host.Stop();
		}
	}

	// A robot sent across its own camp: its path runs into the camp, so it walks round by the camp's corners and then
	// goes on to the point it was sent to. (Both sides are made too strong to fall, so the battle lasts the walk.)
	[Fact]
	public void RobotSentAcrossTheCampWalksRoundItToItsGoal()
	{
		GameHost host = MissionPath.StartAs("Walker");
		try
		{
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Sortie(host);
			BattleManager.Instance.PlayerRoboList.ForEach(r => r.GetComponent<BattleChara>().HP = 100000);
			BattleManager.Instance.EnemyRoboList.ForEach(e => e.GetComponent<BattleChara>().HP = 100000);
			// the first robot stands in front of the camp; sent behind it, as a drag of its face icon to the floor sends it
			BattlePlayerRobo robo = BattleManager.Instance.PlayerRoboList[0].GetComponent<BattlePlayerRobo>();
			Vector3 camp = BattleManager.Instance.PlayerCamp.transform.position;
			Vector3 goal = camp + new Vector3(0f, 0f, -30f);
			Assert.True(robo.transform.position.z > camp.z + 20f && Mathf.Abs(robo.transform.position.x - camp.x) < 1f);
			robo.SetMoveDestination(goal);
			float aside = 0f;
			Assert.True(host.RunUntil(() =>
			{
				aside = Mathf.Max(aside, Mathf.Abs(robo.transform.position.x - camp.x));
				return Vector3.Distance(robo.transform.position, goal) < 5f;
			}, 4000));
			Assert.True(aside > 20f);
		}
		finally
		{
			host.Stop();
		}
	}

	/// <summary>The battle in play won: the enemies left 1 HP fall to the robots, and the result shows (its first-clear message closed).</summary>
	static void Win(GameHost host)
	{
		BattleManager.Instance.EnemyRoboList.ForEach(e => e.GetComponent<BattleChara>().HP = 1);
		Assert.True(host.RunUntil(() => AllDown(), 3000));
		Assert.True(host.RunUntilState("Result", 1500));
		Assert.True(host.RunUntil(() => host.ScreenShows("First clear"), 600));
		for (int i = 0; i < 30 && host.ScreenShows("First clear"); i++)
		{
			host.Step(30);
			host.TapCollision("result_message_dialog_ok");
		}
	}

	/// <summary>A mission's sortie from its party setting, to the battle in play on its stage (the opening demo skipped).</summary>
	static void Sortie(GameHost host, string node = "sub_node0", string level = "Stage_1")
	{
		Assert.True(host.TapCollision(node));
		Assert.True(host.RunUntilState("PartySetting", 600));
		host.Step(60);
		Assert.True(host.TapCollision("party_setting_sortie"));
		Assert.True(host.RunUntil(() => host.LoadedLevel == level && Object.FindObjectOfType(typeof(CameraAnimPlayer)) != null, 1500));
		host.Step(120);
		host.Tap(480f, 320f);
		Assert.True(host.RunUntil(() => BattleManager.Instance != null && BattleManager.Instance.IsInGame(), 600));
	}

	/// <summary>The party's robots at 1 HP against enemies too strong to fall, until the continue offer shows.</summary>
	internal static ContinueDialog Lose(GameHost host)
	{
		BattleManager.Instance.PlayerRoboList.ForEach(r => r.GetComponent<BattleChara>().HP = 1);
		BattleManager.Instance.EnemyRoboList.ForEach(e => e.GetComponent<BattleChara>().HP = 100000);
		Assert.True(host.RunUntil(() => Object.FindObjectOfType(typeof(ContinueDialog)) != null, 3000));
		host.Step(30);
		return (ContinueDialog)Object.FindObjectOfType(typeof(ContinueDialog));
	}

	/// <summary>A tap on a battle button: the centre of its sprite's button part.</summary>
	internal static void TapButton(GameHost host, BattleButtonAnim button)
	{
		int x, y, w, h;
		Assert.True(button.GetComponent<SsSprite>().GetPartBounds("cmn_button", out x, out y, out w, out h));
		Vector2 at = TouchScreen.MenuPosToScreenPos(new Vector2(x, y));
		host.Tap(at.x, at.y);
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
