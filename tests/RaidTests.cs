using GameHostApp;
using UnityEngine;
using Xunit;

public class RaidTests
{
	// The raid top shows the boss the server keeps for the player (name, HP as the server counts it), and an
	// attack checks the boss's status and goes on to the raid's party setting with the boss's stage.
	[Fact]
	public void RaidTopShowsTheServersBossAndAnAttackSetsUpTheRaidBattle()
	{
		GameServer.Player player = RegisteredPlayer("Raider");
		GameHost host = TestEnv.StartGame("Raid_Top", false);
		try
		{
			Assert.True(host.RunUntilCollision("raid_top_button_0", 600));
			host.Step(40);
			Assert.NotEqual(0, player.RaidRoomId);
			int hp = GameServer.GameData.Int(GameServer.GameData.Row("M_raid_boss_param", "raid_boss_id", 1, "level", 1)["vitality"]);
			Assert.True(host.ScreenShows("HP: " + (hp - player.RaidBossDamage) + " / " + hp));
			Assert.True(host.ScreenShows(GameServer.GameData.Table("M_raid_boss")[0]["name"].ToString()));

			Assert.True(host.TapCollision("raid_top_button_0"));
			Assert.True(host.RunUntilState("PartySetting", 600));
			Assert.Equal(BattleSetting.BATTLE_TYPE.RAID, BattleSetting.instance.m_BattleType);
			Assert.Equal(player.RaidRoomId, BattleSetting.instance.m_MissionId);
			Assert.Equal(1, BattleSetting.instance.m_StageId);
		}
		finally
		{
			host.Stop();
		}
	}

	// Another player's call for help (raid/assist/request) shows in the help list (get/raid/assist).
	[Fact]
	public void HelpListShowsAnotherPlayersCall()
	{
		GameServer.Player helped = RegisteredPlayer("Caller");
		helped.RaidRoomId = 4321;
		helped.RaidHelpRequested = true;
		RegisteredPlayer("Helper");
		GameHost host = TestEnv.StartGame("Raid_HelpList", false);
		try
		{
			Assert.True(host.RunUntil(() => host.ScreenShows("Caller"), 900));
		}
		finally
		{
			helped.RaidRoomId = 0;
			host.Stop();
		}
	}

	/// <summary>A player registered on the server and the saved data a registration leaves (fresh otherwise).</summary>
	static GameServer.Player RegisteredPlayer(string name)
	{
		GameServer.Request req = new GameServer.Request { Controller = "register" };
		req.Params["name"] = name;
		req.Params["attr_id"] = "1";
		string contentType = null;
		_ = TestEnv.ServerUrl;
		lock (GameServer.State.Lock)
		{
			GameServer.Program.Answer(req, ref contentType);
		}
		GameServer.Player p = req.Player;
		TestEnv.Start();
		PlayerPrefs.SetString("uuid", p.Uuid);
		PlayerPrefs.SetString("password", p.Password);
		PlayerPrefs.SetString("application_id", p.ApplicationId);
		PlayerPrefs.SetString("private_user_id", p.PrivateUserId);
		PlayerPrefs.Save();
		return p;
	}
}
