// Stand-in for the Unity engine: EngineHost, the part of Unity that runs the game (not a Unity API).
//
// Host API (the host program and the tests call these):
//   EngineHost.Init(string dataPath, string persistentDataPath, string resourcesPath)
//       Sets Application.dataPath / persistentDataPath and the folder Resources.Load reads (creates them),
//       resets the clock, reloads PlayerPrefs from <persistentDataPath>/PlayerPrefs.txt when next used.
//   EngineHost.Step() / Step(int frames)
//       One frame of a fixed 1/60 s (Time.deltaTime = 1/60 * Time.timeScale): Start for new components,
//       FixedUpdate, Update, coroutines, Invoke timers, Animator clip events, LateUpdate, OnGUI, WaitForEndOfFrame coroutines, then the
//       destroys due this frame and a pending Application.LoadLevel; then input edges advance.
//       While a WWW is in flight, Step first waits up to WwwWaitMilliseconds (real time) for it, so game
//       time never runs ahead of real time while the game waits for the network.
//   EngineHost.Reset()          Destroys everything at once (no messages) and clears all engine state.
//   EngineHost.Quit()           Sends OnApplicationQuit and saves PlayerPrefs (what Unity does on quit).
//   EngineHost.Pause(bool)      Sends OnApplicationPause(bool).
//   EngineHost.LoadLevelNow(string name)   Does a level load at once (as LoadLevel does at the frame's end).
//   Action<string> EngineHost.LevelLoader  Called with the level name after the old scene is destroyed;
//                                          the host builds that scene's objects in it.
//   Action<string> EngineHost.LogSink      Gets every Debug.Log/LogWarning/LogError/LogException line
//                                          ("Warning: ", "Error: ", "Exception: " prefixes; Log has none).
//   Action<LogType, string> EngineHost.LogHandler   The same, with the type and the bare message.
//   List<string> EngineHost.LogLines       The last MaxLogLines lines.
//   Input: SetTouch(Vector2 pos, TouchPhase phase), SetTouch(int fingerId, Vector2 pos, TouchPhase phase),
//       ClearTouches(), SetKey(KeyCode key, bool down), PressKey(KeyCode key) (down for one frame).
//       A touch set Began/Moved turns Stationary after the next Step; Ended/Canceled ones are removed after it.
//       The mouse is touch 0 (Input.mousePosition, GetMouseButton(Down/Up)(0)).
//   Keyboard: KeyboardType(string text) sets the open TouchScreenKeyboard's text, KeyboardDone() closes it
//       (done), KeyboardCancel() closes it (wasCanceled). KeyboardOpen tells whether one is open.
//   OpenedUrls (Application.OpenURL calls), QuitRequested (Application.Quit was called),
//   SetInternetReachability(NetworkReachability), RegisterArtType(Type) (typed Resources.Load of that type
//   gives a blank placeholder when the file is missing), GetRootObjects(), GetAllGameObjects(),
//   AddAssetBundleAsset(AssetBundle, string, Object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static Action<string> LevelLoader;
		public static Action<string> LogSink;
		public static Action<LogType, string> LogHandler;
		public static readonly List<string> LogLines = new List<string>();
		public static int MaxLogLines = 10000;
		public static int WwwWaitMilliseconds = 17;

		static string s_ResourcesPath = "";
		static bool s_InEndOfFrame;
		static readonly object s_LogLock = new object();

		public static string ResourcesPath
		{
			get { return s_ResourcesPath; }
		}

		public static IList<string> OpenedUrls
		{
			get { return Application.s_OpenedUrls; }
		}

		public static bool QuitRequested
		{
			get { return Application.s_QuitRequested; }
		}

		public static void Init(string dataPath, string persistentDataPath, string resourcesPath)
		{
			Application.s_DataPath = FullPath(dataPath);
			Application.s_PersistentDataPath = FullPath(persistentDataPath);
			s_ResourcesPath = FullPath(resourcesPath);
			foreach (string dir in new string[] { Application.s_DataPath, Application.s_PersistentDataPath, s_ResourcesPath })
			{
				if (dir.Length > 0)
				{
					Directory.CreateDirectory(dir);
				}
			}
			Time.ResetClock();
			PlayerPrefs.ClearCache();
			Resources.ClearCache(false);
		}

		static string FullPath(string path)
		{
			return string.IsNullOrEmpty(path) ? "" : Path.GetFullPath(path);
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			Network.Pump();
			WaitForPendingWww();
			Time.Advance();

			RunStarts();
			RunUpdateMessage(2);
			RunUpdateMessage(0);
			RunCoroutines(false);
			RunInvokes();
			Animator.SendAllEvents();
			RunUpdateMessage(1);
			RunUpdateMessage(3);
			s_InEndOfFrame = true;
			try
			{
				RunCoroutines(true);
			}
			finally
			{
				s_InEndOfFrame = false;
			}
			RunDestroys();
			if (Application.s_PendingLevel != null)
			{
				string level = Application.s_PendingLevel;
				Application.s_PendingLevel = null;
				LoadLevelNow(level);
			}
			Compact();
			Input.EndFrame();
		}

		public static void LoadLevelNow(string name)
		{
			Application.s_PendingLevel = null;
			foreach (GameObject go in GetRootObjects())
			{
				if (!go.m_DontDestroyOnLoad)
				{
					DestroyNow(go);
				}
			}
			Application.s_LoadedLevelName = name ?? "";
			Application.s_LoadedLevel++;
			Time.s_LevelLoadTime = Time.s_Time;
			if (LevelLoader != null)
			{
				try
				{
					LevelLoader(name);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects)
			{
				MarkDestroyed(go);
			}
			s_GameObjects.Clear();
			s_Scripts.Clear();
			s_StartQueue.Clear();
			foreach (Coroutine co in s_Coroutines)
			{
				co.m_Done = true;
			}
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			lock (s_PendingWww)
			{
				s_PendingWww.Clear();
			}
			Resources.ClearCache(true);
			PlayerPrefs.ClearCache();
			Input.ResetState();
			Time.ResetClock();
			Random.ResetGenerator();
			Application.s_PendingLevel = null;
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = 0;
			Application.s_OpenedUrls.Clear();
			Application.s_QuitRequested = false;
			Application.ClearLogHandlers();
			Application.s_Reachability = (NetworkReachability)2;
			TouchScreenKeyboard.s_Current = null;
			Screen.s_SleepTimeout = SleepTimeout.SystemSetting;
			lock (s_LogLock)
			{
				LogLines.Clear();
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
			}
		}

		public static void Quit()
		{
			BroadcastToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void Pause(bool paused)
		{
			BroadcastToAll("OnApplicationPause", paused);
		}

		static void BroadcastToAll(string message, object arg)
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (!go.m_Destroyed && go.activeInHierarchy)
				{
					SendMessageTo(go, message, arg);
				}
			}
		}

		// ---- input feed ----

		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			SetTouch(0, position, phase);
		}

		public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			for (int i = 0; i < Input.s_Touches.Count; i++)
			{
				if (Input.s_Touches[i].fingerId == fingerId)
				{
					Touch t = Input.s_Touches[i];
					t.deltaPosition = position - t.position;
					t.position = position;
					t.phase = phase;
					t.deltaTime = Time.kFrameSeconds;
					Input.s_Touches[i] = t;
					return;
				}
			}
			Touch n = new Touch();
			n.fingerId = fingerId;
			n.position = position;
			n.rawPosition = position;
			n.phase = phase;
			n.tapCount = 1;
			n.deltaTime = Time.kFrameSeconds;
			Input.s_Touches.Add(n);
			Input.s_MousePosition = new Vector3(position.x, position.y, 0f);
		}

		public static void ClearTouches()
		{
			Input.s_Touches.Clear();
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (Input.s_KeysHeld.Add(key))
				{
					Input.s_KeysDown.Add(key);
				}
			}
			else if (Input.s_KeysHeld.Remove(key))
			{
				Input.s_KeysUp.Add(key);
			}
		}

		public static void PressKey(KeyCode key)
		{
			SetKey(key, true);
			Input.s_ReleaseAfterFrame.Add(key);
		}

		public static bool KeyboardOpen
		{
			get { return TouchScreenKeyboard.visible; }
		}

		public static void KeyboardType(string text)
		{
			if (TouchScreenKeyboard.s_Current != null)
			{
				TouchScreenKeyboard.s_Current.text = text;
			}
		}

		public static void KeyboardDone()
		{
			TouchScreenKeyboard kb = TouchScreenKeyboard.s_Current;
			if (kb != null)
			{
				kb.m_Done = true;
				kb.m_Active = false;
			}
		}

		public static void KeyboardCancel()
		{
			TouchScreenKeyboard kb = TouchScreenKeyboard.s_Current;
			if (kb != null)
			{
				kb.m_WasCanceled = true;
				kb.m_Done = true;
				kb.m_Active = false;
			}
		}

		public static void SetInternetReachability(NetworkReachability reachability)
		{
			Application.s_Reachability = reachability;
		}

		public static void AddAssetBundleAsset(AssetBundle bundle, string name, Object asset)
		{
			bundle.m_Assets[name] = asset;
			if ((object)bundle.m_MainAsset == null)
			{
				bundle.m_MainAsset = asset;
			}
		}

		// ---- log ----

		static int s_LogDepth;

		internal static void WriteException(Exception exception, Object context)
		{
			if (exception == null)
			{
				WriteLog(LogType.Exception, "null", context);
				return;
			}
			WriteLog(LogType.Exception, exception.ToString(), context, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		internal static void WriteLog(LogType type, string message, Object context)
		{
			WriteLog(type, message, context, message, "");
		}

		static void WriteLog(LogType type, string message, Object context, string condition, string stackTrace)
		{
			string line;
			switch (type)
			{
				case LogType.Log:
					line = message;
					break;
				case LogType.Warning:
					line = "Warning: " + message;
					break;
				case LogType.Error:
				case LogType.Assert:
					line = "Error: " + message;
					break;
				default:
					line = "Exception: " + message;
					break;
			}
			lock (s_LogLock)
			{
				LogLines.Add(line);
				if (LogLines.Count > MaxLogLines && MaxLogLines > 0)
				{
					LogLines.RemoveRange(0, LogLines.Count - MaxLogLines);
				}
			}
			try
			{
				if (LogHandler != null)
				{
					LogHandler(type, message);
				}
				if (LogSink != null)
				{
					LogSink(line);
				}
			}
			catch (Exception)
			{
			}
			if (s_LogDepth < 4)
			{
				s_LogDepth++;
				try
				{
					Application.RaiseLogMessage(condition, stackTrace, type);
				}
				catch (Exception e)
				{
					WriteLog(LogType.Exception, e.ToString(), null, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
				}
				finally
				{
					s_LogDepth--;
				}
			}
		}

		// ---- network pacing ----

		static readonly List<WWW> s_PendingWww = new List<WWW>();

		internal static void RegisterWww(WWW www)
		{
			lock (s_PendingWww)
			{
				s_PendingWww.Add(www);
			}
		}

		static void WaitForPendingWww()
		{
			List<Task> tasks = new List<Task>();
			lock (s_PendingWww)
			{
				s_PendingWww.RemoveAll(w => w.isDone || w.m_Task == null);
				foreach (WWW w in s_PendingWww)
				{
					tasks.Add(w.m_Task);
				}
			}
			if (tasks.Count == 0 || WwwWaitMilliseconds <= 0)
			{
				return;
			}
			try
			{
				Task.WaitAll(tasks.ToArray(), WwwWaitMilliseconds);
			}
			catch (Exception)
			{
			}
		}

		// ---- types ----

		static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();
		static int s_TypeCacheAssemblies;

		internal static Type FindTypeByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			lock (s_TypeCache)
			{
				if (assemblies.Length != s_TypeCacheAssemblies)
				{
					s_TypeCache.Clear();
					s_TypeCacheAssemblies = assemblies.Length;
				}
				Type found;
				if (s_TypeCache.TryGetValue(name, out found))
				{
					return found;
				}
				found = SearchType(assemblies, name);
				s_TypeCache[name] = found;
				return found;
			}
		}

		static Type SearchType(Assembly[] assemblies, string name)
		{
			string engineName = typeof(Object).Assembly.GetName().Name;
			List<Assembly> candidates = new List<Assembly>();
			foreach (Assembly a in assemblies)
			{
				if (a.IsDynamic)
				{
					continue;
				}
				if (a == typeof(Object).Assembly)
				{
					candidates.Insert(0, a);
					continue;
				}
				foreach (AssemblyName r in a.GetReferencedAssemblies())
				{
					if (r.Name == engineName)
					{
						candidates.Add(a);
						break;
					}
				}
			}
			foreach (Assembly a in candidates)
			{
				Type t = a.GetType(name, false);
				if (t != null)
				{
					return t;
				}
				t = a.GetType("UnityEngine." + name, false);
				if (t != null && a == typeof(Object).Assembly)
				{
					return t;
				}
			}
			string dotted = name.Replace('+', '.');
			foreach (Assembly a in candidates)
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null)
					{
						continue;
					}
					if (t.Name == name || (t.FullName != null && t.FullName.Replace('+', '.') == dotted))
					{
						return t;
					}
				}
			}
			return null;
		}

		// A new object of the type, made with its parameterless constructor when it has one.
		internal static object CreateBlank(Type type)
		{
			if (type == typeof(Texture) || (type.IsAbstract && type.IsAssignableFrom(typeof(Texture2D))))
			{
				type = typeof(Texture2D);
			}
			object o = null;
			ConstructorInfo ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ci != null && !type.IsAbstract)
			{
				o = ci.Invoke(null);
			}
			else if (!type.IsAbstract)
			{
				ConstructorInfo best = null;
				foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					bool plain = true;
					foreach (ParameterInfo p in c.GetParameters())
					{
						Type pt = p.ParameterType;
						if (!(pt.IsPrimitive || pt.IsEnum || pt == typeof(string)))
						{
							plain = false;
						}
					}
					if (plain && (best == null || c.GetParameters().Length < best.GetParameters().Length))
					{
						best = c;
					}
				}
				if (best != null)
				{
					ParameterInfo[] ps = best.GetParameters();
					object[] args = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
					{
						Type pt = ps[i].ParameterType;
						if (pt == typeof(string))
						{
							args[i] = "";
						}
						else if (pt == typeof(int))
						{
							args[i] = 2;
						}
						else
						{
							args[i] = Activator.CreateInstance(pt);
						}
					}
					o = best.Invoke(args);
				}
				else
				{
					o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				}
			}
			Object uo = o as Object;
			if ((object)uo != null)
			{
				uo.EnsureInstanceID();
			}
			return o;
		}
	}
}
