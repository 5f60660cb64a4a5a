using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 初回チュートリアルの進行管理 (component of "prefab/menu/MenuTutorialManager", created by
/// MenuSceneMain.CreateTutorialObj and destroyed by FinishTutorial).
/// The tutorial runs: battle 0 before registration (StartBattle0), then after registration the
/// tutorial gacha (TutorialGachaTop, Gacha, Home), the chapter 1 missions 10001 and 10002 (Mission,
/// PartySetting, battle, Result), the chapter epilogue and the tutorial-end gacha at GachaTop, and
/// ends on the way Home. The step is saved in PlayerPrefs, so IsTutorialNow holds across restarts
/// and RestartTutorial takes up the saved step. State changes the tutorial needs are handed to
/// MenuSceneMain as requests (HasChageStateReq / GetChageStateReq); the cursor shows where to tap.
/// </summary>
public class MenuTutorialManager : MonoBehaviour {
	public enum STEP {
		NONE = 0,		// チュートリアル外 (終了済み)
		GACHA,			// チュートリアルガチャ
		MISSION_1,		// ミッション10001
		MISSION_2,		// ミッション10002
		END_GACHA,		// チュートリアル終了ガチャ
	}

	private const string KEY_STEP = "MENU_TUTORIAL_STEP";

	public const int MISSION_ID_BATTLE0 = 10000;
	public const int MISSION_ID_1 = 10001;
	public const int MISSION_ID_2 = 10002;

	// カーソルを出さない時の位置 (画面外)
	private static readonly Vector2 CURSOR_HIDE_POS = new Vector2(0.0f, -10000.0f);

	private static MenuTutorialManager instance = null;

	private bool		m_HasChangeStateReq = false;
	private MenuSceneMain.MenuState m_ChangeStateReq = MenuSceneMain.MenuState.None;
	private Vector2		m_CursorPos = CURSOR_HIDE_POS;

	public static MenuTutorialManager Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// The menu tutorial is running (a step between GACHA and END_GACHA is saved).
	/// </summary>
	public static bool IsTutorialNow() {
		return GetStep() != STEP.NONE;
	}

	public static STEP GetStep() {
		int step = PlayerPrefs.GetInt(KEY_STEP, (int)STEP.NONE);
		if (step < (int)STEP.NONE || step > (int)STEP.END_GACHA) {
			return STEP.NONE;
		}
		return (STEP)step;
	}

	private static void SetStep(STEP step) {
		PlayerPrefs.SetInt(KEY_STEP, (int)step);
		PlayerPrefs.Save();
	}

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Starts the tutorial after registration; the caller goes on to TutorialGachaTop itself.
	/// Battle 0's settings are left behind here (its won result would make the mission screen
	/// report a battle end).
	/// </summary>
	public void StartTutorial() {
		BattleSetting.instance.Clear();
		SetStep(STEP.GACHA);
		ResetChageStateReq();
	}

	/// <summary>
	/// After a restart (data init): takes up the saved step and asks for its screen.
	/// </summary>
	public void RestartTutorial() {
		switch (GetStep()) {
		case STEP.GACHA:
			MenuSceneMain.Instance.SetGiveStateParam("Tutorial", "true");
			RequestState(MenuSceneMain.MenuState.TutorialGachaTop);
			break;
		case STEP.MISSION_1:
		case STEP.MISSION_2:
			RequestState(MenuSceneMain.MenuState.Mission);
			break;
		case STEP.END_GACHA:
			// 終了ガチャの手前で止まっていた場合はガチャを省いて終える
			SkipTutorialEndGacha();
			RequestState(MenuSceneMain.MenuState.Home);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Called by the result screen after a tutorial mission was cleared.
	/// </summary>
	public void ResumeTutorialAtBattleEnd(int cleared_mission) {
		switch (cleared_mission) {
		case MISSION_ID_1:
			SetStep(STEP.MISSION_2);
			break;
		case MISSION_ID_2:
			SetStep(STEP.END_GACHA);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// The tutorial-end gacha cannot be shown (list error) or is left out: the tutorial ends here.
	/// </summary>
	public void SkipTutorialEndGacha() {
		SetStep(STEP.NONE);
		m_CursorPos = CURSOR_HIDE_POS;
	}

	public bool HasChageStateReq() {
		return m_HasChangeStateReq;
	}

	public MenuSceneMain.MenuState GetChageStateReq() {
		return m_ChangeStateReq;
	}

	public void ResetChageStateReq() {
		m_HasChangeStateReq = false;
		m_ChangeStateReq = MenuSceneMain.MenuState.None;
	}

	private void RequestState(MenuSceneMain.MenuState state) {
		m_ChangeStateReq = state;
		m_HasChangeStateReq = true;
	}

	public Vector2 GetCursorPos() {
		return m_CursorPos;
	}

	/// <summary>
	/// Moves the tutorial on when the player reaches the screen that ends a step, and places the
	/// cursor on the button to tap.
	/// </summary>
	void Update() {
		MenuSceneMain scene = MenuSceneMain.Instance;
		if (scene == null) {
			return;
		}
		MenuSceneMain.MenuState state = scene.GetState();
		m_CursorPos = CURSOR_HIDE_POS;

		switch (GetStep()) {
		case STEP.GACHA:
			// チュートリアルガチャを引いてホームに戻ったらミッションへ (once the home screen has
			// settled: a request made while it still loads or slides in is overridden by it)
			if (state == MenuSceneMain.MenuState.Home && !m_HasChangeStateReq && scene.IsStateTouchReady()) {
				SetStep(STEP.MISSION_1);
				RequestState(MenuSceneMain.MenuState.Mission);
			}
			break;
		case STEP.MISSION_1:
		case STEP.MISSION_2:
			if (state == MenuSceneMain.MenuState.Home && !m_HasChangeStateReq && scene.IsStateTouchReady()) {
				RequestState(MenuSceneMain.MenuState.Mission);
			}
			break;
		case STEP.END_GACHA:
			if (state == MenuSceneMain.MenuState.GachaTop) {
				m_CursorPos = MenuStateGachaTop.m_TutorialGachaBtnPos;
			} else if (state == MenuSceneMain.MenuState.Home) {
				// 終了ガチャを引いてホームに戻ったら終了
				SetStep(STEP.NONE);
				ResetChageStateReq();
				scene.FinishTutorial();
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Battle 0, played before registration (and again from Help): mission 10000 on stage 0,
	/// entered through the battle fade.
	/// </summary>
	public static IEnumerator StartBattle0() {
		BattleSetting.instance.Clear();
		BattleSetting.instance.m_BattleType = BattleSetting.BATTLE_TYPE.STORY;
		BattleSetting.instance.m_MissionId = MISSION_ID_BATTLE0;
		BattleSetting.instance.m_StageId = 0;
		BattleManager.StageId = 0;
		BattleManager.IsDebug = false;
		// 戦闘0は所持ユニットが無いので決まった部隊で出撃 (its formation screen is skipped)
		SetBattle0Party();

		FadeControl.Instance.ChagenToBattleFade();
		FadeControl.Instance.FadeOut(0.5f);
		while (FadeControl.Instance.IsFade()) {
			yield return null;
		}
		Application.LoadLevel("BattleCommon");
	}

	/// <summary>
	/// The party of battle 0: robot i with pilot i + 1 at level 1 (the first pilot leads), from the
	/// master tables as MenuStateBattleSetting builds a party, and the camp of user level 1.
	/// </summary>
	private static void SetBattle0Party() {
		List<StageCreater.PlayerRoboInfo> list = new List<StageCreater.PlayerRoboInfo>();
		M_leader_skill leader = PilotSkillTable.Get(PilotTable.Get("1", "1").leader_skill_id);
		for (int i = 0; i < BATTLE0_ROBOTS.Length; i++) {
			M_robot robot = RobotTable.Get(BATTLE0_ROBOTS[i]);
			string pilot = (i + 1).ToString();
			StageCreater.PlayerRoboInfo info = new StageCreater.PlayerRoboInfo();
			info.roboId = BATTLE0_ROBOTS[i];
			info.hp = int.Parse(robot.vitality_default);
			info.attackDamage = int.Parse(robot.attack_default);
			info.speed = int.Parse(robot.mobility_default);
			info.pilotId = i + 1;
			info.pilotRarity = 1;
			info.pilotTechnic = float.Parse(PilotParamTable.Get(pilot, "1", "1").technique);
			info.leaderSkillId = int.Parse(leader.id);
			info.leaderSkillLevel = int.Parse(PilotSkillTable.GetSkillLevel(leader, "1").level);
			info.roboType = StageCreater.GetValidRoboType((BattleRoboModel.RoboModelType)int.Parse(robot.category_id));
			info.attackType = (BattleRobo.RoboAttackType)(int.Parse(robot.attr_id) - 1);
			info.weaponType = StageCreater.GetValidWeaponType(StageCreater.GetBaseRoboType(info.roboType, robot.material_main_id), info.attackType, BattleWeaponModel.GetWeaponTypeFromID(int.Parse(robot.weapon_main_id)));
			info.weaponSubId = int.Parse(robot.weapon_sub_id);
			info.roboSkillId = StageCreater.GetValidSkillId(int.Parse(robot.skill_id), info.attackType);
			info.roboSkillLevel = 1;
			info.roboSkillTime = int.Parse(TrailSkillTable.GetSkillTimer(info.roboSkillId.ToString(), "1").time);
			info.attackInterval = float.Parse(robot.attack_per_second);
			info.attackRange = float.Parse(robot.range);
			list.Add(info);
		}
		StageCreater.CampInfo camp = new StageCreater.CampInfo();
		camp.hp = int.Parse(UserLevelTable.GetParamToLevel(1).camp_vitality);
		camp.healStock = int.Parse(UserLevelTable.GetParamToLevel(1).camp_recovery);
		StageCreater.SetPlayerInfo(ref list, ref camp);
	}

	// 戦闘0の機体 (each pilot's best robot, M_robot_best_pilot: Guardian, Striker and the Sniper)
	private static readonly int[] BATTLE0_ROBOTS = { 1, 3, 5 };
}
