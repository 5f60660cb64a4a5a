using System.Diagnostics;
using System.IO;
using System.Text;
using GameHostApp;
using Xunit;

public class PvpTests
{
	// PvP top (its caution and team dialogs), join, matching over the engine's legacy networking: with nobody
	// at the other end the search opens a session and waits, and after the matching time the code's
	// "no opponent found" dialog comes up.
	[Fact]
	public void MatchingWithNobodyThereTimesOutWithTheDialog()
	{
		GameHost host = TestEnv.StartGame("Pvp_Top");
		PVPNetworkManager.ListenPort = FreePort();
		try
		{
			CloseTopDialogs(host);
			Assert.True(host.RunUntilCollision("pvp_top_btl_join", 600));
			host.Step(30);
			Assert.True(host.TapCollision("pvp_top_btl_join"));
			Assert.True(host.RunUntilState("Pvp_Matching", 600));
			Assert.True(host.RunUntil(() => UnityEngine.Network.isServer, 1200));
			Assert.True(host.RunUntil(() => host.ScreenShows("対戦相手が見つかりませんでした"), 4000));
			Assert.Equal("Pvp_Matching", host.CurrentState);
		}
		finally
		{
			host.Stop();
		}
	}

	// Two players matched and their battle: each logs in (the party comes with the login's data) and opens the PvP
	// top as the start's state option does; this process joins first and opens the session; the second player, the
	// start (Host) in its own process, joins it as the client. Both go on to the party screen and sortie;
	// the versus stage loads on both sides with the other's party as enemies, the two wait for each other at the
	// start and play until the time is up, and both come to the PvP result.
	[Fact]
	public void TwoPlayersAreMatchedOverLoopback()
	{
		string input = Path.Combine(TestEnv.Root, "pvp-second.txt");
		Directory.CreateDirectory(TestEnv.Root);
		File.WriteAllLines(input, new string[] {
			"0 wait-state Title", "+200 tapname col_gamestart_btn", "+0 wait-collision EventYes", "+30 tapname EventYes",
			"+0 wait-collision WebViewWindow_CloseBtn", "+60 tapname WebViewWindow_CloseBtn", "+0 wait-state Home", "+40 state Pvp_Top",
			"+0 wait-collision MenuMassageDialog_Dialog_BtnCol_1", "+60 tapname MenuMassageDialog_Dialog_BtnCol_1",
			"+60 tapname MenuMassageDialog_Dialog_BtnCol_1", "+0 wait-collision pvp_top_btl_join",
			"+30 tapname pvp_top_btl_join", "+0 wait-state PartySetting", "+60 tapname party_setting_sortie", "+0 wait-state Pvp_Result" });
		int port = FreePort();
		string hostDll = Path.Combine(Path.GetDirectoryName(typeof(PvpTests).Assembly.Location), "Host.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		foreach (string a in new string[] { hostDll, "--server", TestEnv.ServerUrl, "--data", Path.Combine(TestEnv.Root, "pvp-second"),
			"--resources", Path.Combine(TestEnv.Repo, "002_Gacha", "Resources"), "--player", "Second", "--pvp-port", port.ToString(), "--input", input, "--frames", "40000" })
		{
			info.ArgumentList.Add(a);
		}
		StringBuilder output = new StringBuilder();
		Process other = new Process { StartInfo = info };
		other.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
		GameHost host = MissionPath.StartAs("First");
		PVPNetworkManager.ListenPort = port;
		try
		{
			MissionPath.LogIn(host);
			host.OpenState("Pvp_Top");
			CloseTopDialogs(host);
			Assert.True(host.RunUntilCollision("pvp_top_btl_join", 600));
			host.Step(30);
			// this player searches first (its frames run at about real speed, so its matching time lasts while the other
			// starts; the other runs its frames as fast as it can, and its own matching time is over in a moment)
			Assert.True(host.TapCollision("pvp_top_btl_join"));
			Assert.True(host.RunUntil(() => UnityEngine.Network.isServer, 1200));
			other.Start();
			other.BeginOutputReadLine();
			Assert.True(RunRealTime(host, "PartySetting", 60000), output.ToString());
			Assert.True(PVPNetworkManager.Instance.isConnected());
			Assert.True(UnityEngine.Network.isServer);
			Assert.Equal(BattleSetting.BATTLE_TYPE.PVP, BattleSetting.instance.m_BattleType);
			Assert.True(WaitFor(output, "=== state PartySetting", 60000), output.ToString());
			host.Step(60);
			Assert.True(host.TapCollision("party_setting_sortie"));
			Assert.True(RunRealTime(host, "Pvp_Result", 180000), output.ToString());
			Assert.NotEqual(BattleManager.PVPResultType.None, BattleManager.PVPResult);
			Assert.True(host.RunUntil(() => host.ScreenShows("ナノキューブを10個ゲット"), 3000));
			Assert.True(WaitFor(output, "=== state Pvp_Result", 120000), output.ToString());
		}
		finally
		{
			try { other.Kill(true); } catch (System.InvalidOperationException) { }
			other.Dispose();
			host.Stop();
		}
	}

	/// <summary>Steps this side at about real speed (the other process answers in its own time) until the menu is in the state.</summary>
	static bool RunRealTime(GameHost host, string state, int ms)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (host.CurrentState != state && clock.ElapsedMilliseconds < ms)
		{
			host.Step(1);
			System.Threading.Thread.Sleep(5);
		}
		return host.CurrentState == state;
	}

	/// <summary>The PvP top's caution and team dialogs, each closed with its first button.</summary>
	static void CloseTopDialogs(GameHost host)
	{
		Assert.True(host.RunUntilCollision("MenuMassageDialog_Dialog_BtnCol_1", 600));
		host.Step(60);
		Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
		host.Step(60);
		Assert.True(host.TapCollision("MenuMassageDialog_Dialog_BtnCol_1"));
	}

	/// <summary>A loopback port of the test's own to match on, so that no other PvP game on this machine joins in.</summary>
	static int FreePort()
	{
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	static bool WaitFor(StringBuilder output, string line, int ms)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.ElapsedMilliseconds < ms)
		{
			lock (output)
			{
				if (output.ToString().Contains(line)) return true;
			}
			System.Threading.Thread.Sleep(50);
		}
		return false;
	}

	// The score bonus list (from the PvP top's reward button) lists the code's own milestones with their
	// rewards: the dog tags among them must be in the master data.
	[Fact]
	public void ScoreBonusListShowsTheMilestonesAndTheirRewards()
	{
		GameHost host = TestEnv.StartGame("Pvp_Top");
		try
		{
			CloseTopDialogs(host);
			Assert.True(host.RunUntilCollision("pvp_top_reward", 600));
			host.Step(30);
			Assert.True(host.TapCollision("pvp_top_reward"));
			Assert.True(host.RunUntilState("Pvp_ScoreBonusList", 600));
			Assert.True(host.RunUntil(() => host.ScreenShows("100000"), 300));
			Assert.Contains("ColDogTag11102_102", host.CollisionNames());
		}
		finally
		{
			host.Stop();
		}
	}
}
