// The start: the driver that does Unity's part for the game (folders, scenes, frame loop, input, screen texts).
// Program.cs and the tests call it; it runs the game in this process through the engine stand-in's EngineHost.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace GameHostApp
{
	public class GameHostOptions
	{
		/// <summary>Base URL of the game server; ends with '/' (added when missing).</summary>
		public string ServerUrl = "http://127.0.0.1:8765/";
		/// <summary>MenuSceneMain start state by name (e.g. "Title"); null or empty: Logo, as the code does.</summary>
		public string StartState;
		/// <summary>Folder for the engine's data and persistent data (PlayerPrefs, saves); null: the default.</summary>
		public string DataDir;
		/// <summary>The resources folder (002_Gacha/Resources); null: found from the executable or the current directory.</summary>
		public string ResourcesDir;
		/// <summary>Where the log and the screen reports go (null: nowhere).</summary>
		public Action<string> Output;
		/// <summary>
		/// When set and no player is saved: registers a player of this name on the server and saves what a
		/// registration saves (ConnectRegister: the RegisterData keys), so the start is a returning player's.
		/// </summary>
		public string Player;
	}

	public class GameHost
	{
		/// <summary>The default folder for --data: game-host-data under the system temp folder.</summary>
		public static string DefaultDataDir
		{
			get { return Path.Combine(Path.GetTempPath(), "game-host-data"); }
		}

		GameHostOptions m_Options;
		string m_LastState = "";
		int m_StateChangedFrame = -1;
		bool m_TextsPrinted = true;

		/// <summary>Frames stepped since Start.</summary>
		public int Frame { get; private set; }

		/// <summary>Application.Quit was called.</summary>
		public bool QuitRequested { get { return EngineHost.QuitRequested; } }

		public string ResourcesPath { get; private set; }
		public string DataDir { get; private set; }

		// ---- start ----

		public void Start(GameHostOptions options)
		{
			m_Options = options ?? new GameHostOptions();
			Frame = 0;
			m_LastState = "";
			m_StateChangedFrame = -1;
			m_TextsPrinted = true;

			ResourcesPath = m_Options.ResourcesDir ?? FindResourcesPath();
			if (ResourcesPath == null)
			{
				throw new DirectoryNotFoundException("002_Gacha/Resources not found from " + AppContext.BaseDirectory + " or " + Directory.GetCurrentDirectory());
			}
			DataDir = Path.GetFullPath(m_Options.DataDir ?? DefaultDataDir);

			EngineHost.Reset();
			EngineHost.Init(Path.Combine(DataDir, "data"), Path.Combine(DataDir, "persistent"), ResourcesPath);
			EngineHost.LogSink = OnGameLog;
			EngineHost.LevelLoader = Scenes.Build;
			// The project's script execution order: the menu's state machine after the sprites whose touch handlers it reads.
			EngineHost.SetExecutionOrder(typeof(MenuSceneMain), 100);

			string url = m_Options.ServerUrl ?? "";
			if (url.Length > 0 && !url.EndsWith("/"))
			{
				url += "/";
			}
			ConnectDefine.URL = url;
			if (!string.IsNullOrEmpty(m_Options.Player) && PlayerPrefs.GetString("uuid") == "")
			{
				SaveRegisteredPlayer(url, m_Options.Player);
			}

			MenuSceneMain.SetStartState(ParseState(m_Options.StartState));

			Print("host: resources " + ResourcesPath);
			Print("host: data " + DataDir);
			Print("host: server " + url);
			EngineHost.LoadLevelNow("MenuScene");
		}

		/// <summary>Sends OnApplicationPause(true) (the player leaving the game) and OnApplicationQuit, saves PlayerPrefs and clears the engine.</summary>
		public void Stop()
		{
			try
			{
				EngineHost.Pause(true);
				EngineHost.Quit();
			}
			finally
			{
				EngineHost.LogSink = null;
				EngineHost.LevelLoader = null;
				EngineHost.Reset();
			}
		}

		/// <summary>Registers a player on the server (controller "register") and saves its RegisterData keys.</summary>
		void SaveRegisteredPlayer(string url, string name)
		{
			using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
			{
				System.Net.Http.FormUrlEncodedContent form = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { { "name", name }, { "attr_id", "1" } });
				string answer = client.PostAsync(url + "register", form).Result.Content.ReadAsStringAsync().Result;
				LitJson.JsonData reg = LitJson.JsonMapper.ToObject(answer)["data"]["RegisterData"];
				foreach (string key in reg.Keys)
				{
					PlayerPrefs.SetString(key, reg[key].ToString());
				}
			}
			PlayerPrefs.Save();
			Print("host: registered player " + name + " (uuid " + PlayerPrefs.GetString("uuid") + ")");
		}

		public static MenuSceneMain.MenuState ParseState(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return MenuSceneMain.MenuState.Logo;
			}
			MenuSceneMain.MenuState state;
			if (Enum.TryParse(name, true, out state))
			{
				return state;
			}
			throw new ArgumentException("unknown menu state: " + name);
		}

		/// <summary>The folder 002_Gacha/Resources, looked for above the executable and above the current directory.</summary>
		public static string FindResourcesPath()
		{
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				DirectoryInfo dir = new DirectoryInfo(start);
				while (dir != null)
				{
					string candidate = Path.Combine(dir.FullName, "002_Gacha", "Resources");
					if (Directory.Exists(candidate))
					{
						return candidate;
					}
					dir = dir.Parent;
				}
			}
			return null;
		}

		// ---- frames ----

		public void Step()
		{
			Step(1);
		}

		public void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				if (EngineHost.QuitRequested)
				{
					return;
				}
				try
				{
					EngineHost.Step();
				}
				catch (Exception e)
				{
					Print("host: exception in frame " + Frame + ": " + e);
				}
				Frame++;
				WatchState();
			}
		}

		/// <summary>Steps until the condition holds (checked before each frame); false when maxFrames ran out or the game quit.</summary>
		public bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				if (EngineHost.QuitRequested)
				{
					return false;
				}
				Step(1);
			}
			return condition();
		}

		/// <summary>Opens the menu scene again in the given state, as the battle's end does (MenuSceneMain.SetStartState); the
		/// data loaded so far stays (a way to the screens no menu leads to, such as PvP, after a login).</summary>
		public void OpenState(string state)
		{
			MenuSceneMain.SetStartState(ParseState(state));
			Application.LoadLevel("MenuScene");
		}

		public bool RunUntilState(string state, int maxFrames)
		{
			return RunUntil(() => string.Equals(CurrentState, state, StringComparison.OrdinalIgnoreCase), maxFrames);
		}

		// ---- what the game shows ----

		/// <summary>The menu scene's object, or null outside the menu scene.</summary>
		public static MenuSceneMain Menu
		{
			get { return (MenuSceneMain)UnityEngine.Object.FindObjectOfType(typeof(MenuSceneMain)); }
		}

		/// <summary>The menu state's name, or "" outside the menu scene (then LoadedLevel tells the scene).</summary>
		public string CurrentState
		{
			get
			{
				MenuSceneMain menu = Menu;
				if (menu == null)
				{
					return "";
				}
				MenuSceneMain.MenuState s = menu.GetState();
				return s == MenuSceneMain.MenuState.None ? "" : s.ToString();
			}
		}

		public string LoadedLevel
		{
			get { return Application.loadedLevelName; }
		}

		/// <summary>
		/// The texts on screen: the TextMesh texts (MenuText keeps its text there) of active objects whose
		/// renderer is on, from the top of the screen down, left to right.
		/// </summary>
		public List<string> ScreenTexts()
		{
			List<KeyValuePair<Vector3, string>> found = new List<KeyValuePair<Vector3, string>>();
			foreach (GameObject go in EngineHost.GetAllGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				TextMesh mesh = go.GetComponent<TextMesh>();
				if (mesh == null || string.IsNullOrEmpty(mesh.text))
				{
					continue;
				}
				Renderer r = go.GetComponent<Renderer>();
				if (r != null && !r.enabled)
				{
					continue;
				}
				found.Add(new KeyValuePair<Vector3, string>(go.transform.position, mesh.text));
			}
			found.Sort((a, b) =>
			{
				int c = b.Key.y.CompareTo(a.Key.y);
				return c != 0 ? c : a.Key.x.CompareTo(b.Key.x);
			});
			List<string> texts = new List<string>();
			foreach (KeyValuePair<Vector3, string> kv in found)
			{
				texts.Add(kv.Value);
			}
			return texts;
		}

		/// <summary>True when some text on screen contains the given part.</summary>
		public bool ScreenShows(string part)
		{
			foreach (string t in ScreenTexts())
			{
				if (t.Contains(part))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Names of the touch collisions that exist now.</summary>
		public List<string> CollisionNames()
		{
			TouchCollisionManager mgr = (TouchCollisionManager)UnityEngine.Object.FindObjectOfType(typeof(TouchCollisionManager));
			return mgr == null ? new List<string>() : mgr.GetCollisionNameList();
		}

		public void PrintScreenTexts()
		{
			string state = CurrentState;
			Print("--- texts (" + (state.Length > 0 ? state : Application.loadedLevelName) + ", frame " + Frame + ")");
			foreach (string t in ScreenTexts())
			{
				Print("  | " + t.Replace("\n", "\n  | "));
			}
		}

		// ---- input ----

		/// <summary>A tap at a screen point (pixels, origin bottom left): pressed for holdFrames frames, then released.</summary>
		public void Tap(float x, float y, int holdFrames = 1)
		{
			Vector2 pos = new Vector2(x, y);
			EngineHost.SetTouch(pos, TouchPhase.Began);
			Step(Math.Max(1, holdFrames));
			EngineHost.SetTouch(pos, TouchPhase.Ended);
			Step(1);
		}

		/// <summary>A drag from one screen point to another (pixels, origin bottom left) over the given frames, then a release.</summary>
		public void Drag(float x1, float y1, float x2, float y2, int frames = 10)
		{
			frames = Math.Max(1, frames);
			EngineHost.SetTouch(new Vector2(x1, y1), TouchPhase.Began);
			Step(1);
			for (int i = 1; i <= frames; i++)
			{
				float t = (float)i / frames;
				EngineHost.SetTouch(new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t), TouchPhase.Moved);
				Step(1);
			}
			EngineHost.SetTouch(new Vector2(x2, y2), TouchPhase.Ended);
			Step(1);
		}

		/// <summary>Screen point of the centre of a named touch collision, or null when it does not exist.</summary>
		public Vector2? CollisionScreenPos(string name)
		{
			TouchCollisionManager mgr = (TouchCollisionManager)UnityEngine.Object.FindObjectOfType(typeof(TouchCollisionManager));
			if (mgr == null)
			{
				return null;
			}
			TouchCollisionManager.CollisionInfo info = mgr.GetCollisionInfo(name);
			if (info == null || info.primitive == null)
			{
				return null;
			}
			return TouchScreen.MenuPosToScreenPos(info.GetPosition());
		}

		/// <summary>Steps until the named touch collision exists; false when maxFrames ran out.</summary>
		public bool RunUntilCollision(string name, int maxFrames)
		{
			return RunUntil(() => CollisionScreenPos(name) != null, maxFrames);
		}

		/// <summary>
		/// Taps the named touch collision every interval frames (e.g. to page through a talk) until the
		/// collision untilName exists; false when maxFrames ran out.
		/// </summary>
		public bool TapUntilCollision(string name, string untilName, int maxFrames, int interval = 20)
		{
			int end = Frame + maxFrames;
			while (CollisionScreenPos(untilName) == null)
			{
				if (Frame >= end || QuitRequested)
				{
					return false;
				}
				Vector2? pos = CollisionScreenPos(name);
				if (pos != null)
				{
					Tap(pos.Value.x, pos.Value.y);
				}
				Step(interval);
			}
			return true;
		}

		/// <summary>Taps the centre of the named touch collision; false (and no tap) when it does not exist.</summary>
		public bool TapCollision(string name, int holdFrames = 1)
		{
			Vector2? pos = CollisionScreenPos(name);
			if (pos == null)
			{
				Print("host: no touch collision named " + name + " (have: " + string.Join(", ", CollisionNames()) + ")");
				return false;
			}
			Tap(pos.Value.x, pos.Value.y, holdFrames);
			return true;
		}

		/// <summary>
		/// Taps where a text on screen that contains part is drawn (its position taken as a menu position, as on
		/// the menu cameras), e.g. an item of a scrolled list that has no touch collision of its own; false (and
		/// no tap) when no such text shows.
		/// </summary>
		public bool TapText(string part, int holdFrames = 1)
		{
			foreach (GameObject go in EngineHost.GetAllGameObjects())
			{
				TextMesh mesh = go.activeInHierarchy ? go.GetComponent<TextMesh>() : null;
				Renderer r = mesh != null ? go.GetComponent<Renderer>() : null;
				if (mesh != null && mesh.text != null && mesh.text.Contains(part) && (r == null || r.enabled))
				{
					Vector2 pos = TouchScreen.MenuPosToScreenPos(new Vector2(go.transform.position.x, go.transform.position.y));
					Tap(pos.x, pos.y, holdFrames);
					return true;
				}
			}
			Print("host: no text on screen with " + part);
			return false;
		}

		/// <summary>Types into the open TouchScreenKeyboard and closes it (done); false when none is open.</summary>
		public bool Type(string text)
		{
			if (!EngineHost.KeyboardOpen)
			{
				Print("host: no keyboard open for: " + text);
				return false;
			}
			EngineHost.KeyboardType(text);
			EngineHost.KeyboardDone();
			Step(1);
			return true;
		}

		/// <summary>The back key (KeyCode.Escape), down for one frame.</summary>
		public void Back()
		{
			EngineHost.PressKey(KeyCode.Escape);
			Step(1);
		}

		// ---- input file ----

		/// <summary>
		/// Plays input lines ("FRAME action args", or "+N action args" for N frames after the previous line):
		/// each action runs once the frame count reaches FRAME
		/// (actions: tap X Y, tapname NAME, taptext TEXT, type TEXT, back, texts, wait-state NAME, wait-collision NAME,
		/// tap-until NAME UNTIL_NAME, drag X1 Y1 X2 Y2 [FRAMES], collisions, state NAME);
		/// blank lines and lines starting with '#' are skipped. Returns false on a line it cannot read.
		/// </summary>
		public bool RunScript(IEnumerable<string> lines, int maxFrames)
		{
			int lineNo = 0;
			foreach (string raw in lines)
			{
				lineNo++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] parts = line.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
				int frame;
				// "+N": N frames after the previous line's action
				bool relative = parts[0].StartsWith("+");
				if (parts.Length < 2 || !int.TryParse(relative ? parts[0].Substring(1) : parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out frame))
				{
					Print("host: input line " + lineNo + " not understood: " + raw);
					return false;
				}
				if (relative)
				{
					frame += Frame;
				}
				while (Frame < frame && Frame < maxFrames && !QuitRequested)
				{
					Step(1);
				}
				if (Frame >= maxFrames || QuitRequested)
				{
					return true;
				}
				string action = parts[1].ToLowerInvariant();
				string arg = parts.Length > 2 ? parts[2].Trim() : "";
				Print("host: input @" + Frame + ": " + action + (arg.Length > 0 ? " " + arg : ""));
				switch (action)
				{
				case "tap":
					{
						string[] xy = arg.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
						float x, y;
						if (xy.Length < 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
						{
							Print("host: input line " + lineNo + ": tap needs X Y");
							return false;
						}
						Tap(x, y);
						break;
					}
				case "tapname":
					TapCollision(arg);
					break;
				case "drag":
					{
						string[] d = arg.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
						float[] v = new float[5];
						v[4] = 10;
						bool ok = d.Length >= 4;
						for (int k = 0; ok && k < d.Length && k < 5; k++)
						{
							ok = float.TryParse(d[k], NumberStyles.Float, CultureInfo.InvariantCulture, out v[k]);
						}
						if (!ok)
						{
							Print("host: input line " + lineNo + ": drag needs X1 Y1 X2 Y2 [FRAMES]");
							return false;
						}
						Drag(v[0], v[1], v[2], v[3], (int)v[4]);
						break;
					}
				case "taptext":
					TapText(arg);
					break;
				case "type":
					Type(arg);
					break;
				case "back":
					Back();
					break;
				case "texts":
					PrintScreenTexts();
					break;
				case "collisions":
					{
						List<string> named = new List<string>();
						foreach (string n in CollisionNames())
						{
							Vector2? at = CollisionScreenPos(n);
							named.Add(at == null ? n : n + "@" + (int)at.Value.x + "," + (int)at.Value.y);
						}
						Print("host: collisions " + string.Join(" ", named));
					}
					break;
				case "tap-until":
					{
						string[] a = arg.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						if (a.Length < 2)
						{
							Print("host: input line " + lineNo + ": tap-until needs NAME UNTIL_NAME");
							return false;
						}
						if (!TapUntilCollision(a[0], a[1], Math.Max(0, maxFrames - Frame)))
						{
							Print("host: touch collision " + a[1] + " not there by frame " + Frame);
						}
						break;
					}
				case "wait-collision":
					if (!RunUntilCollision(arg, Math.Max(0, maxFrames - Frame)))
					{
						Print("host: touch collision " + arg + " not there by frame " + Frame);
					}
					break;
				case "state":
					OpenState(arg);
					break;
				case "wait-state":
					{
						string[] a = arg.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						if (a.Length == 0)
						{
							Print("host: input line " + lineNo + ": wait-state needs a state name");
							return false;
						}
						if (!RunUntilState(a[0], Math.Max(0, maxFrames - Frame)))
						{
							Print("host: state " + a[0] + " not reached by frame " + Frame);
						}
						break;
					}
				default:
					Print("host: input line " + lineNo + ": unknown action " + parts[1]);
					return false;
				}
			}
			return true;
		}

		// ---- output ----

		void WatchState()
		{
			string state = CurrentState;
			if (state != m_LastState)
			{
				m_LastState = state;
				if (state.Length > 0)
				{
					Print("=== state " + state + " (frame " + Frame + ")");
					m_StateChangedFrame = Frame;
					m_TextsPrinted = false;
				}
			}
			if (!m_TextsPrinted && Frame - m_StateChangedFrame >= 30)
			{
				m_TextsPrinted = true;
				PrintScreenTexts();
			}
		}

		void OnGameLog(string line)
		{
			Print("[" + Frame + "] " + line);
		}

		void Print(string line)
		{
			if (m_Options != null && m_Options.Output != null)
			{
				m_Options.Output(line);
			}
		}
	}
}
