// The start's battle scene builders: BattleCommon and the stage scenes (Stage_N, PvpStage_N).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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
		/// The managers' scene objects (HUD texts and icons, pop-up animations and dialogs) are made by
		/// WireSceneFields. Not wired (prefab-valued inspector fields whose prefabs are not in the resources
		/// folder): PopUpManager's other dialog and cut-in prefabs (the skill cut-in is), HudLayoutManager's child
		/// prefabs, StageCreater's PvP CPU unit prefabs, BattleRoboSkillManager's skill navigation markers (the skills
		/// do without them).
		/// </summary>
		public static void BuildBattleCommon()
		{
			GameObject rootGo = Scenes.NewObject("BattleRoot");
			rootGo.SetActive(false);
			Transform root = rootGo.transform;
			BattleRoot battleRoot = rootGo.AddComponent<BattleRoot>();

			Camera cam3d = Scenes.NewCamera("Main Camera", "MainCamera", 0f, ~LayerMask.GetMask("Battle2D", "Top"), new Vector3(0f, 200f, -200f), false, root);
			cam3d.fieldOfView = 30f;
			// tilted down onto the floor: BattleCamera.Init takes its offset from where its view meets the floor
			cam3d.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
			BattleCamera battleCamera = cam3d.gameObject.AddComponent<BattleCamera>();
			// the battle camera moves over the map (drag, flick, zoom); nothing sets a player for ChaseMainPlayer
			battleCamera.Type = BattleCamera.CameraType.FreeOnMap;
			// its start position is its offset from the spot it looks at (the maps are some 1200 units across, robots shoot
			// some 150 far); zoom limits along the view line: ZoomMax nearer, ZoomMin farther (both 0 pin the camera's
			// height and push it off the map); a flick carries on at the drag's speed
			battleCamera.ZoomMax = 150f;
			battleCamera.ZoomMin = -150f;
			battleCamera.FlickValue = 1f;

			Camera cam2d = Scenes.NewCamera("2D Camera", "2dCamera", 1f, LayerMask.GetMask("Battle2D"), new Vector3(0f, 0f, -1000f), true, root);

			GameObject managerGo = Scenes.NewObject("BattleManager", null, root);
			BattleFieldEffect fieldEffect = Scenes.NewObject("BattleFieldEffect", null, root).AddComponent<BattleFieldEffect>();
			fieldEffect.BattleCamera = battleCamera;
			BattleRoboSkillManager skillManager = Scenes.NewObject("BattleRoboSkillManager", null, root).AddComponent<BattleRoboSkillManager>();
			skillManager.BattleRoot = battleRoot;
			// the skill's filter cameras, switched on while a skill is chosen (BattleRoboSkillManager turns them on and off): the
			// darkening filter over the field and, above it, the robots raised onto the BattleOnFilter layer; both ride on the 3D camera
			skillManager.FilterCamera = Scenes.NewCamera("FilterCamera", null, 0.2f, 0, cam3d.transform.position, true, cam3d.transform);
			skillManager.OnFilterCamera = Scenes.NewCamera("OnFilterCamera", null, 0.5f, LayerMask.GetMask("BattleOnFilter"), cam3d.transform.position, false, cam3d.transform);
			skillManager.OnFilterCamera.fieldOfView = cam3d.fieldOfView;
			skillManager.FilterCamera.gameObject.SetActive(false);
			skillManager.OnFilterCamera.gameObject.SetActive(false);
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
			PopUpManager popUp = Scenes.NewObject("PopUpManager", null, hud.transform).AddComponent<PopUpManager>();
			Scenes.NewObject("TouchMenu", null, hud.transform);
			Scenes.NewObject("Spawner", null, root).AddComponent<Spawner>();
			Scenes.NewObject("ObjectPool", "ObjectPool", root);
			Scenes.NewObject("CameraControl", null, root).AddComponent<CCameraControl>();
			stageCreater.BattleRootObj = rootGo;
			stageCreater.BattleManager = manager;
			// The unit, raid boss, camp and event prefabs the scene's StageCreater held (prefab/Battle/Chara in the resources folder).
			stageCreater.PlayerSetPrefab = BattlePrefab("PlayerSet");
			stageCreater.EnemySetPrefab = BattlePrefab("EnemySet");
			stageCreater.NpcSetPrefab = BattlePrefab("NpcSet");
			stageCreater.RaidBossSetPrefab = BattlePrefab("RaidBossSet");
			stageCreater.CampCirclePrefab = BattlePrefab("CampCircle");
			stageCreater.CampDestroyPrefab = BattlePrefab("CampDestroy");
			// the versus battle's units of both sides and the enemy camp's HP gauge
			stageCreater.PVPPlayerSetPrefab = BattlePrefab("PVPPlayerSet");
			stageCreater.PVPEnemySetPrefab = BattlePrefab("PVPEnemySet");
			stageCreater.CampHPGaugePrefab = Resources.Load("prefab/Battle/InScene/HUD/CampHPGauge") as GameObject;
			// The bullets each ranged weapon fires, for one target and for an area (StageCreater.BulletsList, prefab/Battle/Bullet).
			stageCreater.BulletsList = new List<StageCreater.WeaponBullets>();
			foreach (KeyValuePair<BattleWeaponModel.WeaponType, string> b in WeaponBullets)
			{
				stageCreater.BulletsList.Add(new StageCreater.WeaponBullets { Type = b.Key, Target = StageCreater.WeaponBullets.TargetType.Single, Bullets = Resources.Load("prefab/Battle/Bullet/" + b.Value) as GameObject });
				stageCreater.BulletsList.Add(new StageCreater.WeaponBullets { Type = b.Key, Target = StageCreater.WeaponBullets.TargetType.Area, Bullets = Resources.Load("prefab/Battle/Bullet/" + b.Value) as GameObject });
			}
			// The lock-on markers (one main, four sub) the scene held on the HUD, and the mini-map the icons are placed on.
			stageCreater.MainRockon = NewRockon("MainRockon", true, hud.transform, cam2d);
			stageCreater.SubRockonList = new List<BattleRockon>();
			for (int i = 0; i < 4; i++)
			{
				stageCreater.SubRockonList.Add(NewRockon("SubRockon" + i, false, hud.transform, cam2d));
			}
			Scenes.NewObject("MiniMap", null, hud.transform).AddComponent<MiniMap>();
			// moves the robots' floating cockpit icons (and the skill buttons on them) next to the robots on the screen
			Scenes.NewObject("BattleCockpitManager", null, root).AddComponent<BattleCockpitManager>();
			// The effects the battle plays by name (BattleEffects, prefab/Battle/InScene) and the opening camera demo.
			GameObject effects = UnityEngine.Object.Instantiate(Resources.Load("prefab/Battle/InScene/BattleEffects")) as GameObject;
			effects.transform.parent = root;
			manager.StartDemoCameraPrefab = (Resources.Load("prefab/Battle/InScene/StartDemoCamera") as GameObject).GetComponent<CameraAnimPlayer>();
			// PopUpManager's continue and retire dialogs (a lost battle), prefab/Battle/InScene/Menu.
			popUp.ContinueDialogPrefab = Resources.Load("prefab/Battle/InScene/Menu/ContinueDialog") as GameObject;
			popUp.RetireDialogPrefab = Resources.Load("prefab/Battle/InScene/Menu/RetireDialog") as GameObject;
			// PopUpManager's two skill dialogs (a skill's, a chain burst member's) stood in the scene under it; the skill cut-in is a prefab.
			popUp.skillDialog = new GameObject[2];
			for (int i = 0; i < 2; i++)
			{
				popUp.skillDialog[i] = UnityEngine.Object.Instantiate(Resources.Load("prefab/Battle/InScene/Menu/SkillDialog")) as GameObject;
				popUp.skillDialog[i].transform.parent = popUp.transform;
				popUp.skillDialog[i].transform.localPosition = new Vector3(0f, 0f, -100f);
			}
			popUp.skillCutinPrefab[0] = Resources.Load("prefab/Battle/InScene/SkillCutin") as GameObject;
			// the pilot and robot icons the entry pop-ups and the skill dialog show (MenuCharacter prefab instances in the scene)
			popUp.charaIcon = new MenuCharacter[5];
			popUp.roboIcon = new MenuCharacter[5];
			for (int i = 0; i < 5; i++)
			{
				popUp.charaIcon[i] = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				popUp.charaIcon[i].transform.parent = popUp.transform;
				popUp.roboIcon[i] = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				popUp.roboIcon[i].transform.parent = popUp.transform;
			}
			// caches the leader skill tables on Awake for StageCreater's SetLeaderSkill
			Scenes.NewObject("BattleLeaderSkillManager", null, root).AddComponent<BattleLeaderSkillManager>();

			// The pop-up animations PopUpManager finds by name under itself.
			// the pop-up animations play once (a looping one would keep PopUpManager.isPlayAny true for ever)
			foreach (string child in PopUpChildren)
			{
				Scenes.NewObject(child, null, popUp.transform).AddComponent<SsSprite>().PlayCount = 1;
			}
			foreach (Component c in rootGo.GetComponentsInChildren<Component>(true))
			{
				WireSceneFields(c, 0);
			}
			// the message dialog of MessageDialogType.MB_OK has its OK button only
			UnityEngine.Object.DestroyImmediate(popUp.m_MessageDialog[0].ButtonNo.gameObject);
			popUp.m_MessageDialog[0].ButtonNo = null;
			// PopUpManager's message window for the raid boss's first encounter (KokonoeWindow) stood active in the scene, its
			// window sprite opening over frames 0..10 (open from 5, the text from 5), with its text and name.
			FaceMessageWindow kokonoe = popUp.KokonoeWindow;
			kokonoe.ObjWindow = Scenes.NewObject("Window", null, kokonoe.transform).AddComponent<SsSprite>();
			kokonoe.ObjText = Scenes.NewObject("Text", null, kokonoe.transform).AddComponent<TextMesh>();
			kokonoe.ObjName = Scenes.NewObject("Name", null, kokonoe.transform).AddComponent<TextMesh>();
			kokonoe.WndAnimEndFrame = 10;
			kokonoe.WndAnimOpenFrame = 5;
			kokonoe.WndAnimBackFrame = 5;
			kokonoe.gameObject.SetActive(true);

			rootGo.SetActive(true);
		}

		/// <summary>A lock-on marker: the sprite on the HUD and the ring on the floor that BattleRockon moves onto its target.</summary>
		static BattleRockon NewRockon(string name, bool main, Transform hud, Camera cam2d)
		{
			GameObject go = Scenes.NewObject(name, null, hud);
			go.layer = hud.gameObject.layer;
			GameObject sprite = Scenes.NewObject("Sprite", null, go.transform);
			sprite.layer = go.layer;
			GameObject ring = Scenes.NewObject("Ring", null, go.transform);
			BattleRockon rockon = go.AddComponent<BattleRockon>();
			rockon.SpriteRenderer = sprite.AddComponent<MeshRenderer>();
			// the lock-on animation BattleRockon.Attach replays on the main marker's sprite
			sprite.AddComponent<SsSprite>();
			rockon.MeshRenderer = ring.AddComponent<MeshRenderer>();
			rockon.Camera2D = cam2d;
			rockon.IsMainRockon = main;
			return rockon;
		}

		static GameObject BattlePrefab(string name)
		{
			return Resources.Load("prefab/Battle/Chara/" + name) as GameObject;
		}

		/// <summary>The bullets prefab of each ranged weapon type: guns a round that hits when fired, the rifle a beam, launchers a shell, the pod missiles.</summary>
		static readonly Dictionary<BattleWeaponModel.WeaponType, string> WeaponBullets = new Dictionary<BattleWeaponModel.WeaponType, string>
		{
			{ BattleWeaponModel.WeaponType.HandGun, "GunBullets" }, { BattleWeaponModel.WeaponType.MachineGun, "GunBullets" },
			{ BattleWeaponModel.WeaponType.Gatling, "GunBullets" }, { BattleWeaponModel.WeaponType.Rifle, "BeamBullets" },
			{ BattleWeaponModel.WeaponType.Grenade, "LauncherBullets" }, { BattleWeaponModel.WeaponType.Cannon, "LauncherBullets" },
			{ BattleWeaponModel.WeaponType.Rocket, "LauncherBullets" }, { BattleWeaponModel.WeaponType.Missile, "MissileBullets" },
		};

		/// <summary>PopUpManager's pop-up animations (its ChildList), each an SsSprite child found by name.</summary>
		static readonly string[] PopUpChildren =
		{
			"btl_main_entry_unit_ssa", "btl_main_entry_boss_ssa", "btl_main_entry_enemy_ssa", "btl_main_entry2_enemy_zako_ssa",
			"btl_main_entry_raidboss_ssa", "btl_main_entry_boss_warning_ssa", "btl_main_entry_boss_warning_raid_ssa",
			"btl_start_p_pilot0_ssa", "btl_start_p_pilot1_ssa", "btl_start_p_pilot2_ssa", "btl_start_p_pilot3_ssa", "btl_start_p_pilot4_ssa",
			"btl_start_logo_win_ssa", "anm_outcome_win_anime_1_ssa", "anm_outcome_lose_anime_1_ssa", "anm_outcome_withdrawal_anime_1_ssa",
			"anm_outcome_win_pvp_ssa", "anm_outcome_lose_pvp_ssa", "anm_outcome_withdrawal_pvp_ssa", "anm_outcome_win_raid_ssa",
			"btl_main_del_unit_ssa", "btl_main_del_enemy_ssa", "btl_main_del_raid_enemy_ssa",
			"btl_main_contena_copper_ssa", "btl_main_contena_silver_ssa", "btl_main_contena_gold_ssa",
		};

		/// <summary>Sizes of scene-object arrays the code indexes (Type.field), where the scene held that many objects.</summary>
		static readonly Dictionary<string, int> SceneArraySizes = new Dictionary<string, int>
		{
			{ "PopUpManager.m_MessageDialog", 2 },
		};

		/// <summary>
		/// Does for the scene's managers (BattleManager, HudLayoutManager, PopUpManager and its dialogs) what loading the scene
		/// did for them: serialized lists and arrays are never null, and each scene object an inspector field
		/// held (a GameObject, a TextMesh, an SsSprite or a game component) is a child named after the field.
		/// Game components other than sprites and texts start inactive: the managers hide them at start and show
		/// them when needed. Fields named ...Prefab(s) held prefabs from the project, not scene objects, and fields
		/// of battle entities (robots, camps) are set by the code at run time: both are left empty.
		/// </summary>
		static void WireSceneFields(Component c, int depth)
		{
			if (!(c is BattleManager || c is HudLayoutManager || c is PopUpManager || c is YesNoDialog))
			{
				return;
			}
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.GetValue(c) != null)
					{
						continue;
					}
					Type ft = f.FieldType;
					bool prefab = f.Name.EndsWith("Prefab") || f.Name.EndsWith("Prefabs");
					if (ft.IsArray)
					{
						Type e = ft.GetElementType();
						int n;
						if (prefab || !SceneArraySizes.TryGetValue(t.Name + "." + f.Name, out n))
						{
							n = 0;
						}
						Array a = Array.CreateInstance(e, n);
						for (int i = 0; i < n; i++)
						{
							a.SetValue(NewSceneObject(c, f.Name + i, e), i);
						}
						f.SetValue(c, a);
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(c, Activator.CreateInstance(ft));
					}
					else if (!prefab)
					{
						object made = NewSceneObject(c, f.Name, ft);
						if (made != null)
						{
							f.SetValue(c, made);
						}
					}
				}
			}
		}

		static object NewSceneObject(Component owner, string name, Type type)
		{
			bool plain = type == typeof(GameObject) || type == typeof(TextMesh) || type == typeof(SsSprite);
			if (!plain && (!typeof(MonoBehaviour).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(BattleManager).Assembly
				|| typeof(BattleChara).IsAssignableFrom(type) || typeof(BattleManager).IsAssignableFrom(type)))
			{
				return null;
			}
			GameObject go = Scenes.NewObject(name, null, owner.transform);
			go.layer = owner.gameObject.layer;
			if (type == typeof(GameObject))
			{
				go.AddComponent<MeshRenderer>();
				return go;
			}
			if (!plain && !(owner is YesNoDialog))
			{
				go.SetActive(false);
			}
			if (typeof(BattleButton).IsAssignableFrom(type))
			{
				// a battle button animates the sprite (and its renderer) on its own object (BattleButton.Awake); a dialog's
				// yes and no buttons play the battle buttons' animations, whose part gives the touch area
				go.AddComponent<MeshRenderer>();
				SsSprite sprite = go.AddComponent<SsSprite>();
				if (owner is YesNoDialog && name != "ButtonOther")
				{
					sprite.Animation = Resources.Load("ssa/Battle/Ss2D/BTL_BUTTON/assets/btl_button_" + (name == "ButtonNo" ? "no" : "yes") + "_ssa") as SsAnimation;
				}
			}
			Component made = go.AddComponent(type);
			WireSceneFields(made, 0);
			return made;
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
			// the whole map (1200 by 1500 once the scale is doubled), so a touch anywhere on it finds the floor
			box.size = new Vector3(6f, 0.01f, 7.5f);
			// The floor's mesh, whose bounds BattleCamera takes as the area the camera may move over (the stage data's
			// StageMinX..StageMaxX and StageMinZ..StageMaxZ of the stages here: 1200 by 1500).
			Mesh floorMesh = new Mesh();
			floorMesh.bounds = new Bounds(Vector3.zero, new Vector3(1200f, 0f, 1500f));
			floor.AddComponent<MeshFilter>().sharedMesh = floorMesh;
			Scenes.NewObject("PlayerCamp", "MapPlayerCamp", root.transform);
		}
	}
}
