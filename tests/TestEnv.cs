using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GameHostApp;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The test run's folders, the game server stand-in (in this process, on a free loopback port) and the start.
// The game fixes its save path on first use, so every test uses the same folder and a fresh start empties it.
static class TestEnv
{
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);
	public static readonly string Repo = RepoDir();
	static readonly string Resources = Path.Combine(Repo, "002_Gacha", "Resources");
	static string s_ServerUrl;

	static string RepoDir([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}

	public static string ServerUrl
	{
		get
		{
			if (s_ServerUrl == null)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				HttpListener listener = GameServer.Program.Start(port, Path.Combine(Repo, "stubs", "GameServer", "data"));
				new Thread(() => GameServer.Program.Serve(listener)) { IsBackground = true }.Start();
				s_ServerUrl = "http://127.0.0.1:" + port + "/";
			}
			return s_ServerUrl;
		}
	}

	/// <summary>Clears the engine and, when fresh, the saved data of earlier starts.</summary>
	public static void Start(bool fresh = true)
	{
		EngineHost.Reset();
		if (fresh && Directory.Exists(Root + "/persistent"))
		{
			Directory.Delete(Root + "/persistent", true);
		}
		EngineHost.Init(Root + "/data", Root + "/persistent", Resources);
	}

	/// <summary>Starts the game from the start (Host), pointed at the server stand-in, at the given menu state; with a
	/// player's name and no player saved, the start registers that player (GameHostOptions.Player).</summary>
	public static GameHost StartGame(string state = null, bool fresh = true, string player = null)
	{
		Start(fresh);
		GameHost host = new GameHost();
		host.Start(new GameHostOptions { ServerUrl = ServerUrl, StartState = state, DataDir = Root, ResourcesDir = Resources, Player = player, Output = line => { } });
		return host;
	}
}
