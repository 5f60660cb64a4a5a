using System.IO;
using GameHostApp;
using UnityEngine;
using Xunit;

public class UnitPartyTests
{
	static GameHost Start(bool fresh)
	{
		TestEnv.Start(fresh);
		GameHost host = new GameHost();
		StreamWriter w = new StreamWriter("/tmp/j15/explore.log", true) { AutoFlush = true };
		host.Start(new GameHostOptions { ServerUrl = TestEnv.ServerUrl, DataDir = TestEnv.Root, ResourcesDir = Path.Combine(TestEnv.Repo, "002_Gacha", "Resources"), Output = l => w.WriteLine(l) });
		return host;
	}

	static void Log(string s) { System.IO.File.AppendAllText("/tmp/j15/explore.log", s + "\n"); }

	[Fact]
	public void Explore()
	{
		GameServer.Player p = JobSteps.RegisteredPlayer("Kai");
		lock (GameServer.State.Lock)
		{
			GameServer.State.AddPilot(p, 3);
			GameServer.State.AddRobot(p, 2);
		}
		GameHost host = Start(false);
		try
		{
			JobSteps.LogIn(host);
			JobSteps.RingMenu(host, CircleMenu.Category.UNIT);
			Assert.True(host.RunUntilState("Unit", 300));
			host.Step(60);
			host.PrintScreenTexts();
			host.TapCollision("UnitItem0");
			Assert.True(host.RunUntilState("Unit_Party", 300));
			host.Step(60);
			host.PrintScreenTexts();
			Log("COLS " + string.Join(" ", host.CollisionNames()));
			Assert.True(host.TapCollision("PilotIcon3"));
			Assert.True(host.RunUntilState("Unit_PartySelect", 300));
			host.Step(60);
			host.PrintScreenTexts();
			Log("COLS " + string.Join(" ", host.CollisionNames()));
		}
		finally
		{
			host.Stop();
		}
	}
}
