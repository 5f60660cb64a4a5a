using GameHostApp;
using UnityEngine;
using Xunit;

public class SavedDataTests
{
	// A battle cut off: the sortie's mission/start is answered and the battle saved (BattleSave, encrypted
	// through Security.AesCrypt into the saved data), then the game stops. The next start's data init finds
	// the save and goes back into that battle (BattleCommon and its stage, the battle manager restoring),
	// without a second mission/start: the energy is spent once. Lost there, continued and cut off again, it resumes at
	// the start after from the save taken on leaving the game, and plays to its result.
	[Fact]
	public void BattleCutOffIsResumedAtTheNextStart()
	{
		GameHost host = MissionPath.StartAs("Resume");
		GameServer.Player p = MissionPath.Player();
		int energy;
		try
		{
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_sortie"));
			Assert.True(host.RunUntil(() => PlayerPrefs.HasKey(BattleSave.PREFS_KEY_BATTLE_DATA), 1200));
			Assert.Equal(10001, p.PlayingMission);
			energy = GameServer.State.Energy(p);
			// encrypted: no readable trace of the battle settings in the saved text
			Assert.DoesNotContain("m_MissionId", PlayerPrefs.GetString(BattleSave.PREFS_KEY_BATTLE_DATA));
		}
		finally
		{
			host.Stop();
		}

		host = MissionPath.Restart();
		try
		{
			MissionPath.TitleToDataInit(host);
			Assert.True(host.RunUntil(() => host.LoadedLevel == "Stage_1", 900));
			Assert.Equal(10001, BattleSetting.instance.m_MissionId);
			BattleManager manager = (BattleManager)Object.FindObjectOfType(typeof(BattleManager));
			Assert.True(manager.m_isRestore);
			host.Step(30);
			Assert.Equal(energy, GameServer.State.Energy(p));
			Assert.Equal(10001, p.PlayingMission);
			// the battle goes on, is lost and continued, then cut off (the enemies weakened just before): the save taken
			// on leaving the game (OnApplicationPause) is the one the next start resumes
			host.Step(120);
			host.Tap(480f, 320f);
			Assert.True(host.RunUntil(() => BattleManager.Instance.IsInGame(), 600));
			MissionTests.TapButton(host, MissionTests.Lose(host).ButtonYes);
			Assert.True(host.RunUntil(() => BattleManager.Instance.IsInGame(), 900));
			BattleManager.Instance.EnemyRoboList.ForEach(e => e.GetComponent<BattleChara>().HP = 1);
		}
		finally
		{
			host.Stop();
		}

		// resumed: the message dialog closed with its button, the battle plays to its result
		host = MissionPath.Restart();
		try
		{
			MissionPath.TitleToDataInit(host);
			Assert.True(host.RunUntil(() => host.ScreenShows(StringTable.Instance.GetText("resume_savedata")), 900));
			Assert.True(BattleManager.Instance.EnemyRoboList.TrueForAll(e => e.GetComponent<BattleChara>().HP == 1));
			host.Step(30);
			MissionTests.TapButton(host, PopUpManager.Instance.m_MessageDialog[0].ButtonYes);
			Assert.True(host.RunUntilState("Result", 1500));
			// past the first clear's message and on the next page, a drop's details open from its icon and close with their button
			Assert.True(host.RunUntil(() => host.ScreenShows("First clear"), 600));
			for (int i = 0; i < 30 && host.ScreenShows("First clear"); i++)
			{
				host.Step(30);
				host.TapCollision("result_message_dialog_ok");
			}
			host.Step(300);
			Assert.True(host.TapCollision("NextSelect"));
			Assert.True(host.TapUntilCollision("GetItemCol1", "CloseBtn", 900));
			host.Step(30);
			Assert.True(host.TapCollision("CloseBtn"));
			Assert.True(host.RunUntil(() => host.CollisionScreenPos("CloseBtn") == null, 120));
		}
		finally
		{
			host.Stop();
		}
	}

	// A battle save that does not decode (not the cipher's text) is dropped as BattleSave.LoadProc drops it: the
	// start goes on to the notices and home as if there were none.
	[Fact]
	public void BattleSaveThatDoesNotDecodeIsIgnored()
	{
		GameHost host = MissionPath.StartAs("Broken");
		host.Stop();
		TestEnv.Start(false);
		PlayerPrefs.SetInt(BattleSave.PREFS_KEY_BATTLE_VERSION, BattleSave.BATTLE_DATA_VERSION);
		PlayerPrefs.SetString(BattleSave.PREFS_KEY_BATTLE_DATA, "this is not a saved battle");
		PlayerPrefs.Save();

		host = MissionPath.Restart();
		try
		{
			MissionPath.LogIn(host);
			Assert.Equal("Home", host.CurrentState);
			Assert.Equal("MenuScene", host.LoadedLevel);
			Assert.False(BattleSave.IsEnableBattleSaveData());
		}
		finally
		{
			host.Stop();
		}
	}

	// A result cut off: the auto battle's answer is saved as the result (ResultSave, encrypted through
	// Security.AesCrypt) and the game stops on the result screen. The next start's data init finds it and goes
	// back to the result screen, which shows the saved rewards without asking the server again; leaving the
	// result deletes the save.
	[Fact]
	public void ResultCutOffIsShownAgainAtTheNextStart()
	{
		GameHost host = MissionPath.StartAs("Result");
		GameServer.Player p = MissionPath.Player();
		int gotMoney;
		try
		{
			lock (GameServer.State.Lock)
			{
				p.MissionStatus[10001] = "clear";
				GameServer.State.OpenMissions(p);
			}
			int money = p.Money;
			MissionPath.LogIn(host);
			MissionPath.OpenChapter(host);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_auto"));
			Assert.True(host.RunUntilState("Result", 1200));
			host.Step(60);
			gotMoney = p.Money - money;
			Assert.True(gotMoney > 0);
			Assert.True(PlayerPrefs.HasKey(ResultSave.PREFS_KEY_BATTLE_DATA));
			Assert.DoesNotContain("mission_end_response", PlayerPrefs.GetString(ResultSave.PREFS_KEY_BATTLE_DATA));
		}
		finally
		{
			host.Stop();
		}

		int moneyAfter = p.Money;
		host = MissionPath.Restart();
		try
		{
			MissionPath.TitleToDataInit(host);
			Assert.True(host.RunUntilState("Result", 600));
			host.Step(400);
			Assert.True(host.ScreenShows(gotMoney.ToString()));
			Assert.Equal(moneyAfter, p.Money);
			Assert.True(host.TapUntilCollision("NextSelect", "sub_node0", 900));
			Assert.Equal("Mission", host.CurrentState);
			Assert.False(PlayerPrefs.HasKey(ResultSave.PREFS_KEY_BATTLE_DATA));
		}
		finally
		{
			host.Stop();
		}
	}

	// A raid battle whose finish is refused because the player logged in again elsewhere meanwhile (11_SESSION_EXPIRE):
	// the result saves the damage (RaidBattleSave, encrypted) and the session dialog takes the game back to the title.
	// The next start's data init finds the save and goes to the raid result, which sends the saved damage again.
	[Fact]
	public void RaidFinishRefusedBySessionExpiryIsSentAgainAtTheNextStart()
	{
		GameHost host = MissionPath.StartAs("Relogged");
		GameServer.Player p = MissionPath.Player();
		int damage = 0, maxHp;
		try
		{
			MissionPath.LogIn(host);
			BattleRaidRobo boss = RaidTests.SortieToRaidBoss(host);
			maxHp = boss.MAXHP;
			MissionPath.Answer(p, "login", "application_id", p.ApplicationId);
			Assert.True(host.RunUntil(() => { if (boss != null) damage = boss.MAXHP - boss.HP; return host.CurrentState == "Raid_Result"; }, 6000));
			Assert.True(host.RunUntil(() => host.ScreenShows("Your session expired"), 600));
			Assert.True(damage > 0);
			Assert.Equal(0, p.RaidBossDamage);
			Assert.True(RaidBattleSave.IsEnableRaidBattleSaveData());
			Assert.DoesNotContain("Damage", PlayerPrefs.GetString(RaidBattleSave.PREFS_KEY_BATTLE_DATA));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.RunUntilState("Title", 600));
		}
		finally
		{
			host.Stop();
		}

		host = MissionPath.Restart();
		try
		{
			MissionPath.TitleToDataInit(host);
			Assert.True(host.RunUntilState("Raid_Result", 600));
			Assert.True(host.RunUntil(() => p.RaidBossDamage == damage, 600));
			Assert.True(host.RunUntil(() => host.ScreenShows((maxHp - damage).ToString()), 1500));
			Assert.False(PlayerPrefs.HasKey(RaidBattleSave.PREFS_KEY_BATTLE_DATA));
		}
		finally
		{
			host.Stop();
		}
	}
}
