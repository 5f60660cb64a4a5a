// The start's scene builders: the objects each Unity scene of the game held, made in code (no scene files).
// Only the objects the code finds (FindObjectOfType, GameObject.Find, FindGameObjectWithTag, Camera.main,
// CCameraControl's camera names) or that the scene wired into inspector fields; everything else the game
// creates itself. EngineHost.LevelLoader calls Build with the level name after the old scene is gone.
using System;
using UnityEngine;

namespace GameHostApp
{
	public static class Scenes
	{
		/// <summary>Where a stage's data ships in the resources folder (StageDataIO.xmlPath).</summary>
		public const string StageDataFolder = "stagedata/";

		public static void Build(string level)
		{
			if (level == "MenuScene")
			{
				BuildMenuScene();
			}
			else if (level == "BattleCommon")
			{
				BattleScenes.BuildBattleCommon();
			}
			else if (level != null && (level.StartsWith("Stage_") || level.StartsWith("PvpStage_")))
			{
				BattleScenes.BuildStage(level);
			}
			else
			{
				Debug.LogError("host: no scene named " + level);
			}
		}

		// ---- helpers ----

		/// <summary>A root object; inactive until Activate so that inspector fields are set before Awake.</summary>
		internal static GameObject NewObject(string name, string tag = null, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (tag != null)
			{
				go.tag = tag;
			}
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			return go;
		}

		/// <summary>Adds a component to an inactive object, lets init set its inspector fields, then wakes the object.</summary>
		internal static T AddWired<T>(GameObject go, Action<T> init) where T : Component
		{
			bool wasActive = go.activeSelf;
			go.SetActive(false);
			T c = go.AddComponent<T>();
			if (init != null)
			{
				init(c);
			}
			go.SetActive(wasActive);
			return c;
		}

		internal static Camera NewCamera(string name, string tag, float depth, int cullingMask, Vector3 position, bool ortho, Transform parent = null)
		{
			GameObject go = NewObject(name, tag, parent);
			go.transform.position = position;
			Camera cam = go.AddComponent<Camera>();
			cam.depth = depth;
			cam.cullingMask = cullingMask;
			cam.orthographic = ortho;
			cam.orthographicSize = 568f;
			cam.nearClipPlane = 0.3f;
			cam.farClipPlane = 3000f;
			cam.clearFlags = depth <= 0f ? CameraClearFlags.SolidColor : CameraClearFlags.Depth;
			cam.backgroundColor = Color.black;
			return cam;
		}

		static int Layers(params string[] names)
		{
			return LayerMask.GetMask(names);
		}

		// ---- MenuScene ----

		/// <summary>
		/// MenuScene: the three menu cameras that MenuSceneMain.Awake sets up by name through CCameraControl,
		/// the camera controller, the touch input objects, the fade, the status bar, the ring menu (tagged
		/// CircleMenu, found by tag) and MenuSceneMain, whose Awake builds the rest of the menu. Created in an
		/// order in which every Awake finds what it looks for.
		/// </summary>
		public static void BuildMenuScene()
		{
			int top = Layers("Top");
			int frame = Layers("Frame");
			NewCamera("Main Camera", "MainCamera", 0f, ~(top | frame), new Vector3(0f, 0f, -1000f), true);
			NewCamera("Top Camera", null, 1f, top, new Vector3(0f, 0f, -1000f), true);
			NewCamera("Frame Camera", null, 2f, frame, new Vector3(0f, 0f, -1000f), true);

			NewObject("CameraControl").AddComponent<CCameraControl>();
			NewObject("TouchScreen").AddComponent<TouchScreen>();
			NewObject("TouchCollisionManager").AddComponent<TouchCollisionManager>();
			NewObject("FadeControl").AddComponent<FadeControl>();
			NewObject("StatusMenu").AddComponent<StatusMenu>();
			NewObject("MenuSceneMain").AddComponent<MenuSceneMain>();
			// after MenuSceneMain: its Awake clears the touch collisions left from the last scene, the ring menu's among them
			NewObject("CircleMenu", "CircleMenu").AddComponent<CircleMenu>();
			BuildPvpNetworkManager();
		}

		/// <summary>The NetworkView id the menu scene gives the PvP manager's view (the same in every start).</summary>
		public const int PvpManagerSceneViewID = 999;

		/// <summary>
		/// The PvP network manager the menu scene holds (unless one is still alive from before): its NetworkView has
		/// the scene's fixed view id, the channel both players' managers share before they swap allocated ids.
		/// </summary>
		static void BuildPvpNetworkManager()
		{
			if (UnityEngine.Object.FindObjectOfType(typeof(PVPNetworkManager)) != null)
			{
				return;
			}
			GameObject go = NewObject("PVPNetworkManager");
			go.SetActive(false);
			go.AddComponent<NetworkView>().viewID = new NetworkViewID(PvpManagerSceneViewID);
			go.AddComponent<PVPNetworkManager>();
			go.SetActive(true);
		}
	}
}
