using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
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
	static bool s_Started;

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

	/// <summary>Clears the engine, the game's statics of an earlier start and, when fresh, the saved data of earlier starts.</summary>
	public static void Start(bool fresh = true)
	{
		EngineHost.Reset();
		if (fresh && Directory.Exists(Root + "/persistent"))
		{
			Directory.Delete(Root + "/persistent", true);
		}
		EngineHost.Init(Root + "/data", Root + "/persistent", Resources);
		// Every start on a device is a new process: a later start in this process first gives the game's statics back
		// the values a new process has.
		if (s_Started)
		{
			ResetGameStatics();
		}
		s_Started = true;
	}

	/// <summary>
	/// Gives every static field of the game assembly's types (and of the generic game types they derive from) the value
	/// a new process has: default first, then the type's static initializer run again. Readonly fields keep their values
	/// (the initializer gives them the same ones).
	/// </summary>
	static void ResetGameStatics()
	{
		const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		Assembly game = typeof(MenuSceneMain).Assembly;
		HashSet<System.Type> types = new HashSet<System.Type>();
		foreach (System.Type t in game.GetTypes())
		{
			for (System.Type b = t; b != null && b.Assembly == game && !b.ContainsGenericParameters; b = b.BaseType)
			{
				types.Add(b);
			}
		}
		foreach (System.Type t in types)
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(Statics))
			{
				if (!f.IsLiteral && !f.IsInitOnly)
				{
					f.SetValue(null, f.FieldType.IsValueType ? System.Activator.CreateInstance(f.FieldType) : null);
				}
			}
			if (t.TypeInitializer != null)
			{
				// Reflection's Invoke does not run a type initializer a second time: call its code through its address.
				DynamicMethod call = new DynamicMethod("cctor", typeof(void), System.Type.EmptyTypes, typeof(TestEnv).Module, true);
				ILGenerator il = call.GetILGenerator();
				il.Emit(OpCodes.Ldc_I8, (long)t.TypeInitializer.MethodHandle.GetFunctionPointer());
				il.Emit(OpCodes.Conv_I);
				il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, typeof(void), System.Type.EmptyTypes, null);
				il.Emit(OpCodes.Ret);
				((System.Action)call.CreateDelegate(typeof(System.Action)))();
			}
		}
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
