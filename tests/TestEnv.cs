using System.IO;
using UnityEngine;

// The engine's folders for the whole test run: the game fixes its save path on first use.
static class TestEnv
{
	public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Environment.ProcessId);

	public static void Start()
	{
		EngineHost.Reset();
		if (Directory.Exists(Root + "/persistent"))
		{
			Directory.Delete(Root + "/persistent", true);
		}
		EngineHost.Init(Root + "/data", Root + "/persistent", Root + "/res");
	}
}
