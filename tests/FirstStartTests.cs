using System.Collections.Generic;
using GameHostApp;
using UnityEngine;
using Xunit;

public class FirstStartTests
{
	// A new player agrees to the terms, starts, names himself on the registration screen (an empty name is
	// not taken), picks an attribute and is registered; the menu after registration shows his name, level,
	// money and crystals; the tutorial gacha's robot becomes his and, back home, the tutorial goes on to its first
	// mission. Before registration the download screen starts battle 0 (stage 0 with the battle tutorial), which is
	// won and leads on to registration.
	[Fact]
	public void NewPlayerRegistersAndSeesHisNameLevelMoneyAndCrystals()
	{
		GameHost host = TestEnv.StartGame();
		try
		{
			Assert.True(host.RunUntilState("RegisterAgreement", 1200));
			host.Step(30);
			Assert.True(host.TapCollision("register_terms_checkbox"));
			host.Step(30);
			Assert.True(host.TapCollision("doui_btn"));
			Assert.True(host.RunUntilState("Title", 1800));
			host.Step(200);
			Assert.True(host.TapCollision("col_gamestart_btn"));
			Assert.True(host.RunUntil(() => Application.loadedLevelName == "Stage_0" && BattleTutorialManager.isInTutorial(), 600));
			// battle 0's Sniper fires cannon shells (BattleBulletLauncher) that fly onto an enemy and hit it: with the
			// near-range robots held back for a while, an enemy's HP falls
			Assert.True(host.RunUntil(() => BattleManager.Instance != null && BattleManager.Instance.IsInGame(), 1200));
			List<BattleNormalRobo> party = BattleManager.Instance.PlayerRoboList.ConvertAll(r => r.GetComponent<BattleNormalRobo>());
			BattleNormalRobo sniper = party.Find(r => r.WeaponType == BattleWeaponModel.WeaponType.Cannon);
			Assert.IsType<BattleBulletLauncher>(sniper.BattleShot.Bullets.BulletsList[0]);
			List<float> ranges = party.ConvertAll(r => r.ShotRange);
			party.ForEach(r => r.ShotRange = r == sniper ? r.ShotRange : 0f);
			Assert.True(host.RunUntil(() => BattleManager.Instance.EnemyRoboList.Exists(e => e.GetComponent<BattleChara>().HP < e.GetComponent<BattleChara>().BaseHP), 600));
			party.ForEach(r => r.ShotRange = ranges[party.IndexOf(r)]);
			Assert.True(host.RunUntilState("Register", 2400));
			Assert.Equal(BattleSetting.MISSION_RESULT.WIN, BattleSetting.instance.m_MissionResult);

			Assert.True(host.TapUntilCollision("MessageTouch", "name_entry_kettei", 3000));
			host.Step(30);
			host.TapCollision("name_entry_kettei");
			host.Step(30);
			Assert.False(host.ScreenShows("Register as"));
			Assert.True(host.TapCollision("textbox_name"));
			host.Step(10);
			Assert.True(host.Type("Mirai"));
			host.Step(10);
			Assert.True(host.TapCollision("name_entry_kettei"));
			host.Step(30);
			Assert.True(host.ScreenShows("Register as Mirai?"));
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));

			Assert.True(host.TapUntilCollision("MessageTouch", "TypeSelect_Btn0", 3000));
			host.Step(30);
			Assert.True(host.TapCollision("col_typeselect_enter"));
			host.Step(30);
			Assert.True(host.TapCollision("TypeSelect_Btn1"));
			host.Step(30);
			Assert.True(host.TapCollision("col_typeselect_select"));
			host.Step(30);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			Assert.True(host.TapUntilCollision("MessageTouch", "GachaBtn0", 3000));
			Assert.Equal("TutorialGachaTop", host.CurrentState);
			host.Step(30);

			GameServer.Player player = GameServer.State.Players[PlayerPrefs.GetString("uuid")];
			Assert.Equal("Mirai", player.Name);
			Assert.True(host.ScreenShows("Mirai"));
			Assert.True(host.ScreenShows("Lv." + player.Level));
			Assert.True(host.ScreenShows(player.Money.ToString("#,0")));
			Assert.True(host.ScreenShows(player.Jewel.ToString("#,0")));

			// the tutorial gacha: its one robot is shown and is his; home, and the tutorial moves on from the gacha
			int units = player.Robots.Count;
			Assert.True(host.TapCollision("GachaBtn0"));
			Assert.True(host.RunUntilState("Gacha", 300));
			Assert.Equal(units + 1, player.Robots.Count);
			Assert.True(host.RunUntil(() => host.ScreenShows(RobotTable.Get(player.Robots[units].RobotId).name) && host.CollisionScreenPos("col_status_right_RoboStatus") != null, 600));
			host.Step(100);
			Assert.True(host.TapCollision("col_status_right_RoboStatus"));
			Assert.True(host.RunUntilState("Home", 300));
			Assert.True(host.RunUntil(() => MenuTutorialManager.GetStep() == MenuTutorialManager.STEP.MISSION_1, 300));
			// to the mission list (battle 0's result left behind: no battle end to report), chapter 1, Mission 1's sortie
			Assert.True(host.RunUntilState("Mission", 300));
			Assert.True(host.RunUntilCollision("main_node1", 600));
			host.Step(100);
			Assert.True(host.TapCollision("main_node1"));
			Assert.True(host.RunUntilCollision("sub_node0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("sub_node0"));
			Assert.True(host.RunUntilState("PartySetting", 300));
		}
		finally
		{
			host.Stop();
		}
	}

	// A player without a birth date who opens the crystal shop is sent to the birthday input first: the OK button
	// stays off while a box is empty, month 13 is refused with the code's own dialog, 1990/3 is sent as 1990-03-01,
	// kept by the server, and the shop follows.
	[Fact]
	public void ShopAsksForTheBirthDateFirstAndTheServerKeepsIt()
	{
		GameHost host = MissionPath.StartAs("Born");
		GameServer.Player player = MissionPath.Player();
		try
		{
			MissionPath.LogIn(host);
			RingMenuSteps.RingMenu(host, CircleMenu.Category.SHOP);
			Assert.True(host.RunUntilCollision("banner0", 300));
			host.Step(60);
			Assert.True(host.TapCollision("banner0"));
			Assert.True(host.RunUntilState("BirthdayInput", 300));
			Assert.True(host.RunUntilCollision("col_birthday_input_decide", 300));
			host.Step(60);
			Assert.True(host.TapCollision("input_frame_year"));
			host.Step(10);
			Assert.True(host.Type("1990"));
			host.Step(10);
			host.TapCollision("col_birthday_input_decide");
			host.Step(30);
			Assert.Equal("BirthdayInput", host.CurrentState);
			Assert.True(host.TapCollision("input_frame_month"));
			host.Step(10);
			Assert.True(host.Type("13"));
			host.Step(10);
			Assert.True(host.TapCollision("col_birthday_input_decide"));
			host.Step(30);
			Assert.True(host.ScreenShows(StringTable.Instance.GetText("menu_birthdayinput_error")));
			Assert.Equal("", player.BirthDate);
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			host.Step(30);
			Assert.True(host.TapCollision("input_frame_month"));
			host.Step(10);
			Assert.True(host.Type("3"));
			host.Step(10);
			Assert.True(host.TapCollision("col_birthday_input_decide"));
			Assert.True(host.RunUntilState("Shop", 300));
			Assert.Equal("1990-03-01", player.BirthDate);
		}
		finally
		{
			host.Stop();
		}
	}
}
