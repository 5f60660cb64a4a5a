// Stand-in for the Unity engine: Application. Paths come from EngineHost.Init; LoadLevel hands the scene
// name to EngineHost.LevelLoader at the end of the frame; OpenURL and Quit are recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// Every Debug.Log* message, as Unity 5 reports them.
		public static event LogCallback logMessageReceived;

		internal static void ClearLogHandlers()
		{
			logMessageReceived = null;
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}

		internal static string s_DataPath = "";
		internal static string s_PersistentDataPath = "";
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel;
		internal static string s_PendingLevel;
		internal static NetworkReachability s_Reachability = (NetworkReachability)2;
		internal static readonly List<string> s_OpenedUrls = new List<string>();
		internal static bool s_QuitRequested;

		public static string dataPath
		{
			get { return s_DataPath; }
		}

		public static string persistentDataPath
		{
			get { return s_PersistentDataPath; }
		}

		/// <summary>
		/// Gives the persistent data path, where Unity gives a separate cache folder.
		/// </summary>
		public static string temporaryCachePath
		{
			get { return s_PersistentDataPath; }
		}

		public static string streamingAssetsPath
		{
			get { return System.IO.Path.Combine(s_DataPath, "StreamingAssets"); }
		}

		public static string loadedLevelName
		{
			get { return s_LoadedLevelName; }
		}

		public static int loadedLevel
		{
			get { return s_LoadedLevel; }
		}

		public static bool isLoadingLevel
		{
			get { return s_PendingLevel != null; }
		}

		public static void LoadLevel(string name)
		{
			s_PendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			s_PendingLevel = name;
			return new AsyncOperation();
		}

		/// <summary>
		/// No browser opens, unlike Unity: the URL is only recorded and logged.
		/// </summary>
		public static void OpenURL(string url)
		{
			s_OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Only raises a flag, unlike Unity, which quits the player.
		/// </summary>
		public static void Quit()
		{
			s_QuitRequested = true;
		}

		/// <summary>
		/// A fixed value, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isMobilePlatform
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static string version
		{
			get { return "1.0"; }
		}

		public static string unityVersion
		{
			get { return "5.1.0f3"; }
		}

		public static string bundleIdentifier
		{
			get { return "standin.game"; }
		}

		public static NetworkReachability internetReachability
		{
			get { return s_Reachability; }
		}
	}
}
