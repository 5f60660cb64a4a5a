using System.IO;
using GameHostApp;
using UnityEngine;
using Xunit;

public class PilotEvolutionTests
{
	static void Log(string s) { File.AppendAllText("/tmp/j15/explore2.log", s + "\n"); }

	static GameHost Start(bool fresh)
	{
		TestEnv.Start(fresh);
		GameHost host = new GameHost();
		host.Start(new GameHostOptions { ServerUrl = TestEnv.ServerUrl, DataDir = TestEnv.Root, ResourcesDir = Path.Combine(TestEnv.Repo, "002_Gacha", "Resources"), Output = l => Log(l) });
		return host;
	}

	[Fact]
	public void Explore()
	{
		GameServer.Player p = JobSteps.RegisteredPlayer("Mio");
		lock (GameServer.State.Lock)
		{
			p.Pilots[1].Level = 20;
			p.DogTags[1] = 4;
			p.Pilots[2].Level = 20;
		}
		GameHost host = Start(false);
		try
		{
			JobSteps.LogIn(host);
			SsAnimation a = Resources.Load("ssa/Menu/Shoukaku/assets/card_anime_1_ssa") as SsAnimation;
			Log("ANIM " + (a == null ? "null" : a.EndFrame + " parts " + a.PartList.Length + " " + (a.PartList.Length > 1 ? a.PartList[1].Name : "")));
			JobSteps.RingMenu(host, CircleMenu.Category.UNIT);
			Assert.True(host.RunUntilState("Unit", 300));
			host.Step(60);
			host.TapCollision("UnitItem1");
			Assert.True(host.RunUntilCollision("statetutorial_okbtn", 300));
			host.Step(30);
			Assert.True(host.TapCollision("statetutorial_okbtn"));
			Assert.True(host.RunUntilState("Pilot_Evolution", 300));
			host.Step(60);
			host.PrintScreenTexts();
			Log("COLS " + string.Join(" ", host.CollisionNames()));
			Assert.True(host.TapCollision("col_pilot_evol"));
			host.Step(90);
			host.PrintScreenTexts();
			Log("COLS " + string.Join(" ", host.CollisionNames()));
			for (int i = 0; i < 4; i++) Log("ITEM " + i + " " + host.CollisionScreenPos("pilot_thumb" + i));
			Assert.True(host.TapCollision("pilot_thumb0"));
			host.Step(90);
			host.PrintScreenTexts();
			Log("COLS " + string.Join(" ", host.CollisionNames()));
			Assert.True(host.TapCollision("col_pilotevol_start"));
			host.Step(40);
			host.PrintScreenTexts();
			Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
			for (int i = 0; i < 20; i++) { host.Step(30); Log("F " + host.Frame + " " + string.Join("|", host.ScreenTexts())); }
			Log("COLS " + string.Join(" ", host.CollisionNames()));
			Log("SERVER rarity " + p.Pilots[1].Rarity + " tags " + (p.DogTags.ContainsKey(1) ? p.DogTags[1] : 0) + " money " + p.Money);
		}
		finally
		{
			host.Stop();
		}
	}
}
