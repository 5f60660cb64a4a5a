// The start's battle scene builders: BattleCommon and the stage scenes (Stage_N, PvpStage_N).
using UnityEngine;

namespace GameHostApp
{
	public static class BattleScenes
	{
		/// <summary>
		/// BattleCommon: everything sits under "BattleRoot" (found by name and type), because BattleRoot.Start keeps
		/// its children over the stage load that follows. Under it: the 3D camera (tagged MainCamera, with
		/// BattleCamera), the 2D camera (tagged 2dCamera), BattleManager with the scene objects wired into its
		/// inspector fields, the field effect, the skill manager, the stage creator, the touch object (tagged
		/// BattleTouch), the HUD root (tagged HudRoot, with HudLayoutManager), the pop-up manager, the spawner, the
		/// object pool (tagged ObjectPool), "TouchMenu" and the camera controller. The tree is built inactive and
		/// woken at once, so every Awake finds the others as in a loaded scene.
		/// Not wired (prefab-valued inspector fields whose prefabs are not in the resources folder): BattleManager.
		/// StartDemoCameraPrefab / BattleOnlineIcon, PopUpManager's dialog and cut-in prefabs, HudLayoutManager's
		/// layout arrays and child prefabs, BattleRoboSkillManager's skill navigation prefabs.
		/// </summary>
		public static void BuildBattleCommon()
		{
			GameObject rootGo = Scenes.NewObject("BattleRoot");
			rootGo.SetActive(false);
			Transform root = rootGo.transform;
			BattleRoot battleRoot = rootGo.AddComponent<BattleRoot>();

			Camera cam3d = Scenes.NewCamera("Main Camera", "MainCamera", 0f, ~LayerMask.GetMask("Battle2D", "Top"), new Vector3(0f, 30f, -30f), false, root);
			cam3d.fieldOfView = 30f;
			BattleCamera battleCamera = cam3d.gameObject.AddComponent<BattleCamera>();

			Camera cam2d = Scenes.NewCamera("2D Camera", "2dCamera", 1f, LayerMask.GetMask("Battle2D"), new Vector3(0f, 0f, -1000f), true, root);

			GameObject managerGo = Scenes.NewObject("BattleManager", null, root);
			BattleFieldEffect fieldEffect = Scenes.NewObject("BattleFieldEffect", null, root).AddComponent<BattleFieldEffect>();
			fieldEffect.BattleCamera = battleCamera;
			BattleRoboSkillManager skillManager = Scenes.NewObject("BattleRoboSkillManager", null, root).AddComponent<BattleRoboSkillManager>();
			skillManager.BattleRoot = battleRoot;
			skillManager.OnFilterCamera = cam3d;
			skillManager.FilterCamera = cam2d;
			StageCreater stageCreater = Scenes.NewObject("StageCreater", null, root).AddComponent<StageCreater>();

			BattleManager manager = managerGo.AddComponent<BattleManager>();
			manager.BattleRoot = battleRoot;
			manager.BattleFieldEffect = fieldEffect;
			manager.RoboSkillManager = skillManager;
			manager.BattleCamera = battleCamera;
			manager.Camera2D = cam2d;
			manager.StageCreater = stageCreater;
			skillManager.BattleManager = manager;

			Scenes.NewObject("BattleTouch", "BattleTouch", root).AddComponent<BattleTouch>();
			GameObject hud = Scenes.NewObject("HudRoot", "HudRoot", cam2d.transform);
			hud.layer = LayerMask.NameToLayer("Battle2D");
			hud.AddComponent<HudLayoutManager>();
			Scenes.NewObject("PopUpManager", null, hud.transform).AddComponent<PopUpManager>();
			Scenes.NewObject("TouchMenu", null, hud.transform);
			Scenes.NewObject("Spawner", null, root).AddComponent<Spawner>();
			Scenes.NewObject("ObjectPool", "ObjectPool", root);
			Scenes.NewObject("CameraControl", null, root).AddComponent<CCameraControl>();

			rootGo.SetActive(true);
		}

		/// <summary>A stage scene: the object tagged MapRoot with its StageDataXml (whose XML ships as stagedata/NAME in the
		/// resources folder), the floor tagged MapFloorAtari and the player camp tagged MapPlayerCamp.</summary>
		public static void BuildStage(string name)
		{
			GameObject root = Scenes.NewObject("MapRoot", "MapRoot");
			Scenes.AddWired<StageDataXml>(root, x =>
			{
				x.Xml = Resources.Load(Scenes.StageDataFolder + name, typeof(TextAsset)) as TextAsset;
				if (x.Xml == null)
				{
					Debug.LogError("host: no stage data " + Scenes.StageDataFolder + name + " in the resources folder");
				}
			});
			// The floor the battle code finds by tag (it doubles their scale) and casts rays on, and the player's camp
			// that the start camera demo looks at.
			GameObject floor = Scenes.NewObject("Floor", "MapFloorAtari", root.transform);
			floor.layer = LayerMask.NameToLayer("BattleFloor");
			floor.transform.localScale = new Vector3(100f, 1f, 100f);
			BoxCollider box = floor.AddComponent<BoxCollider>();
			box.size = new Vector3(1f, 0.01f, 1f);
			Scenes.NewObject("PlayerCamp", "MapPlayerCamp", root.transform);
		}
	}
}
