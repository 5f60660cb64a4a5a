using GameHostApp;
using UnityEngine;
using Xunit;

public class RaidTests
{
	// A raid battle from the raid top: the party's sortie starts it (raid/battle/start), the stage with the raid boss loads
	// and its first-encounter message is tapped on; the robots shoot the boss until the raid's time runs out, the
	// damage dealt goes to raid/battle/finish and the server's boss keeps that much less HP; the result screen shows it.
	[Fact]
	public void RaidBattleLowersTheServersBossHpAndShowsTheResult()
	{
		GameHost host = MissionPath.StartAs("Striker");
		GameServer.Player player = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			BattleRaidRobo boss = SortieToRaidBoss(host);
			int maxHp = boss.MAXHP;
			int damage = 0;
			Assert.True(host.RunUntil(() => { if (boss != null) damage = boss.MAXHP - boss.HP; return host.CurrentState == "Raid_Result"; }, 6000));
			Assert.True(damage > 0 && damage < maxHp);
			Assert.True(host.RunUntil(() => player.RaidBossDamage == damage, 600));
			Assert.True(host.RunUntil(() => host.ScreenShows((maxHp - damage).ToString()), 900));

			// on through the result to the raid top with the boss (its name and lowered HP); a call for help, then avoiding the boss
			ResultToRaidTop(host);
			Assert.True(host.RunUntil(() => host.ScreenShows("HP: " + (maxHp - damage) + " / " + maxHp), 300));
			Assert.True(host.ScreenShows(GameServer.GameData.Table("M_raid_boss")[0]["name"].ToString()));
			int room = player.RaidRoomId;
			Assert.True(host.RunUntilCollision("raid_top_button_3", 300));
			host.Step(40);
			Assert.True(host.TapCollision("raid_top_button_3"));
			ConfirmDialog(host);
			Assert.True(host.RunUntil(() => player.RaidHelpRequested, 300));
			ConfirmDialog(host);
			host.Step(120);
			Assert.True(host.TapCollision("raid_top_button_4"));
			ConfirmDialog(host);
			Assert.True(host.RunUntil(() => player.RaidRoomId != room, 300));
			ConfirmDialog(host);
			Assert.True(host.RunUntil(() => host.ScreenShows("HP: " + maxHp + " / " + maxHp), 300));
		}
		finally
		{
			host.Stop();
		}
	}

	// Home shows the server's banners (get/home); the second, the raid's, opens the raid top. Another player's call
	// for help (raid/assist/request) shows in the help list (get/raid/assist); its attack is a free assist battle on
	// that player's boss, whose HP the damage lowers on the server.
	[Fact]
	public void HelpListShowsAnotherPlayersCallAndAnAssistLowersItsBoss()
	{
		GameHost host = MissionPath.StartAs("Caller");
		GameServer.Player helped = MissionPath.Player();
		host.Stop();
		helped.RaidRoomId = 4321;
		helped.RaidHelpRequested = true;
		host = MissionPath.StartAs("Helper");
		GameServer.Player helper = MissionPath.Player();
		int energy = GameServer.State.Energy(helper);
		lock (GameServer.State.Lock) GameServer.State.AddItem(helper, 2, 1);
		try
		{
			MissionPath.LogIn(host);
			Assert.True(host.ScreenShows(GameServer.GameData.Game["event_banner"][0]["text"].ToString()));
			Assert.True(host.TapCollision("home_col_right_btn"));
			host.Step(60);
			Assert.True(host.TapCollision("home_col_banner"));
			Assert.True(host.RunUntilState("Raid_Top", 600));
			Assert.True(host.RunUntilCollision("raid_top_icon_1", 600));
			host.Step(40);
			Assert.True(host.TapCollision("raid_top_icon_1"));
			Assert.True(host.RunUntil(() => host.ScreenShows("Caller"), 900));
			HelpAttack(host, "raid_help_btn_atk_normal");
			Assert.True(host.RunUntilState("PartySetting", 600));
			BattleRaidRobo boss = Sortie(host);
			int damage = 0;
			Assert.True(host.RunUntil(() => { if (boss != null) damage = boss.MAXHP - boss.HP; return host.CurrentState == "Raid_Result"; }, 6000));
			Assert.True(damage > 0);
			Assert.True(host.RunUntil(() => helped.RaidBossDamage == damage, 600));
			Assert.Equal(energy, GameServer.State.Energy(helper));

			// a full attack left at the party setting by the back key, then the item attack's auto battle: it takes
			// the item and no energy
			ResultToRaidTop(host);
			int stamina = UserStatusManager.GetUserStamina();
			HelpAttack(host, "raid_help_btn_atk_full");
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			host.Back();
			Assert.True(host.RunUntilState("Raid_HelpList", 600));
			HelpAttack(host, "raid_help_btn_atk_item");
			Assert.True(host.RunUntilCollision("raid_top_dialog_btn_l_ItemAttackDialog", 300));
			host.Step(60);
			Assert.True(host.TapCollision("raid_top_dialog_btn_l_ItemAttackDialog"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_auto"));
			Assert.True(host.RunUntilState("Raid_Result", 1200));
			Assert.Equal(0, GameServer.State.ItemCount(helper, 2));
			Assert.Equal(stamina, UserStatusManager.GetUserStamina());
		}
		finally
		{
			helped.RaidRoomId = 0;
			host.Stop();
		}
	}

	// From home's raid icon: the raid top's score bonus list shows the server's milestones (sent at the login's
	// data init), and the report list shows a report, whose reward the receive button takes (receive/raid/report).
	[Fact]
	public void ScoreBonusListAndAReportReceivedFromTheRaidTop()
	{
		GameHost host = MissionPath.StartAs("Reported");
		GameServer.Player player = MissionPath.Player();
		player.RaidReports.Add(new System.Text.Json.Nodes.JsonObject { ["report_id"] = "1", ["subject"] = "Raid boss defeated",
			["body"] = "You defeated the raid boss.", ["report_at"] = "1700000000", ["is_receive"] = "false",
			["reward"] = new System.Text.Json.Nodes.JsonObject { ["money"] = "500" } });
		int money = player.Money;
		try
		{
			MissionPath.LogIn(host);
			Assert.True(host.TapUntilCollision("raid_homeicon_col", "raid_top_icon_0", 900));
			host.Step(40);
			Assert.True(host.TapCollision("raid_top_icon_0"));
			Assert.True(host.RunUntilState("Raid_ScoreBonusList", 600));
			Assert.True(host.RunUntil(() => host.ScreenShows("5000"), 300));
			Assert.True(host.ScreenShows("2000"));
			host.Step(60);
			host.Back();
			Assert.True(host.RunUntilCollision("raid_top_icon_2", 600));
			host.Step(40);
			Assert.True(host.TapCollision("raid_top_icon_2"));
			Assert.True(host.RunUntilState("Raid_ReportList", 600));
			Assert.True(host.RunUntil(() => host.ScreenShows("Raid boss defeated"), 300));
			host.Step(30);
			Assert.True(host.TapCollision("GetBtn"));
			Assert.True(host.RunUntil(() => player.Money == money + 500, 600));
			Assert.Equal("true", player.RaidReports[0]["is_receive"].ToString());
		}
		finally
		{
			host.Stop();
		}
	}

	// A boss a few hundred HP from its end, the player's score past the last bonus tier: the raid battle kills
	// it (raid/battle/finish with is_kill), the room closes with a report and the kill reward, and the result's
	// score count-up goes on to the next tier (the last one again) and back to the raid top.
	[Fact]
	public void RaidBattleKillsTheBossAndAddsAReport()
	{
		GameHost host = MissionPath.StartAs("Slayer");
		GameServer.Player player = MissionPath.Player();
		int maxHp = GameServer.GameData.Int(GameServer.GameData.Row("M_raid_boss_param", "raid_boss_id", 1, "level", 1)["vitality"]);
		player.RaidRoomId = 2468;
		player.RaidBossDamage = maxHp - 300;
		player.RaidScore = 6000;
		int jewel = player.Jewel, energy = GameServer.State.Energy(player);
		try
		{
			MissionPath.LogIn(host);
			// the full attack, for the boss table's strong_consume_energy
			BattleRaidRobo boss = SortieToRaidBoss(host, "raid_top_button_1");
			Assert.Equal(300, boss.HP);
			Assert.Equal(energy - GameServer.GameData.Int(GameServer.GameData.Row("M_raid_boss_param", "raid_boss_id", 1, "level", 1)["strong_consume_energy"]), GameServer.State.Energy(player));
			Assert.True(host.RunUntilState("Raid_Result", 6000));
			Assert.True(host.RunUntil(() => player.RaidReports.Count == 1, 600));
			Assert.True(player.Jewel > jewel);
			ResultToRaidTop(host);
			Assert.True(host.RunUntil(() => host.ScreenShows("HP: " + maxHp + " / " + maxHp), 300));
			Assert.NotEqual(2468, player.RaidRoomId);
		}
		finally
		{
			host.Stop();
		}
	}

	/// <summary>The raid result's pages (the score bonus dialogs' OK, then next) on to the raid top.</summary>
	static void ResultToRaidTop(GameHost host)
	{
		Assert.True(host.RunUntil(() =>
		{
			host.Step(40);
			if (host.CollisionScreenPos("raid_result_dialog_ok") != null) host.TapCollision("raid_result_dialog_ok");
			else if (host.CollisionScreenPos("NextSelect") != null) host.TapCollision("NextSelect");
			return host.CurrentState == "Raid_Top";
		}, 100));
	}

	/// <summary>The raid top's help list, its first call's attack dialog, the attack button given.</summary>
	static void HelpAttack(GameHost host, string attack)
	{
		if (host.CurrentState == "Raid_Top")
		{
			Assert.True(host.RunUntilCollision("raid_top_icon_1", 600));
			host.Step(40);
			Assert.True(host.TapCollision("raid_top_icon_1"));
		}
		Assert.True(host.RunUntil(() => host.CollisionNames().Exists(n => n.StartsWith("RaidView_Col_")), 900));
		host.Step(60);
		Assert.True(host.TapCollision(host.CollisionNames().Find(n => n.StartsWith("RaidView_Col_"))));
		Assert.True(host.RunUntilCollision(attack, 300));
		host.Step(60);
		Assert.True(host.TapCollision(attack));
	}

	/// <summary>Yes (or OK) on the message dialog the raid top opens.</summary>
	static void ConfirmDialog(GameHost host)
	{
		host.Step(60);
		Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
	}

	/// <summary>
	/// Home to a raid battle under way: the raid icon, the raid top's attack (normal, or the button given), the
	/// party's sortie (Sortie); the raid boss of the stage.
	/// </summary>
	internal static BattleRaidRobo SortieToRaidBoss(GameHost host, string attack = "raid_top_button_0")
	{
		Assert.True(host.TapUntilCollision("raid_homeicon_col", attack, 900));
		host.Step(40);
		Assert.True(host.TapCollision(attack));
		Assert.True(host.RunUntilState("PartySetting", 600));
		return Sortie(host);
	}

	/// <summary>The party setting's sortie, the boss's first-encounter message (on a first battle) tapped on; the raid boss of the stage.</summary>
	static BattleRaidRobo Sortie(GameHost host)
	{
		host.Step(60);
		Assert.True(host.TapCollision("party_setting_sortie"));
		Assert.True(host.RunUntil(() => host.ScreenShows("the Colossus is here") || (BattleManager.Instance != null && BattleManager.Instance.IsInGame()), 2400));
		for (int i = 0; i < 10 && host.ScreenShows("the Colossus is here"); i++)
		{
			host.Step(30);
			host.Tap(320f, 500f);
		}
		Assert.True(host.RunUntil(() => BattleManager.Instance != null && BattleManager.Instance.IsInGame(), 900));
		Assert.Equal("Stage_3", host.LoadedLevel);
		return BattleManager.Instance.EnemyRoboList[0].GetComponent<BattleRaidRobo>();
	}

}
