/*
 * Runs the menu scene as a state machine in which exactly one MenuStateBase object is live at a
 * time. Start picks the first state from a static start value. In the Main phase, each Update
 * checks the back button, the circle menu, tutorial requests, connection errors and date or
 * data-update flags. It then runs the live state and replaces it, through ChangeState and
 * CreateState, once that state has requested a change and finished. Dialog callbacks recover from
 * errors by queuing a new state in m_ChangeState and m_ReqChangeState and returning the scene to
 * Main. The class also owns the shared back button, loading icon, message dialog, background and
 * fade helpers that states call.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MenuSceneMain : MenuSceneBase
{
	private const float BACKBTN_POSZ = -100.0f;
	/// <summary>
	/// Cached scene object behind Instance; filled on first access by searching the loaded scene.
	/// </summary>
	private static MenuSceneMain instance;
	/// <summary>
	/// Target of the next ChangeState call; it is only applied when m_ReqChangeState is true, which
	/// Start and Update check.
	/// </summary>
	private MenuSceneMain.MenuState m_ChangeState = MenuSceneMain.MenuState.None;
	/// <summary>
	/// State currently shown. After a tutorial redirect it holds StateTutorial, not the state that
	/// was requested.
	/// </summary>
	private MenuSceneMain.MenuState m_State = MenuSceneMain.MenuState.None;
	/// <summary>
	/// State left by the last ChangeState, set before any tutorial redirect; SetReturnState can
	/// overwrite it until the next change.
	/// </summary>
	private MenuSceneMain.MenuState m_PrevState = MenuSceneMain.MenuState.None;
	/// <summary>
	/// Set when the circle menu chooses a destination, and readable by states through GetBackState.
	/// </summary>
	private MenuSceneMain.MenuState m_BackState = MenuSceneMain.MenuState.None;
	/// <summary>
	/// Gates the back button: when false, the press animation and IsReqRetrunState are both
	/// suppressed.
	/// </summary>
	private bool m_IsButtonEnable = true;
	private MenuSceneMain.BgType m_BgType;
	/// <summary>
	/// Has no initializer, so it is 0.
	/// </summary>
	public static readonly int RENDER_PRIO_MENU_CONTENT;
	public static readonly int RENDER_PRIO_TOP_UI = -950;
	public static readonly int RENDER_PRIO_MENU_FADE = -900;
	public static readonly int RENDER_PRIO_BTM_UI = -850;
	public static readonly int RENDER_PRIO_MENU_TITLE = -900;
	/// <summary>
	/// Used as the z position of the background sprite in Awake, placing it behind the other menu
	/// objects.
	/// </summary>
	public static readonly int RENDER_PRIO_MENU_BG = 1000;
	/// <summary>
	/// Priority passed to FadeControl by MenuFadeIn and MenuFadeOut. FullFadeOut and
	/// MenuFadeOutNotUI overwrite it and nothing here resets it, so later fades keep the last
	/// value.
	/// </summary>
	public float m_FadePriority = MenuSceneMain.RENDER_PRIO_MENU_FADE;
	public static readonly int DISP_USER_LEVEL_MAX = 999;
	public static readonly int DISP_USER_MONEY_MAX = 0x98967F;
	public static readonly int DISP_USER_CRYSTAL_MAX = 0x98967F;
	/// <summary>
	/// Static, so it outlives the scene and can be set through SetStartState before the scene
	/// loads. Its default is 0, which is Logo.
	/// </summary>
	private static MenuSceneMain.MenuState m_StartState;
	private MenuStateBase m_MenuState;
	/// <summary>
	/// Set when a state change is queued, then cleared and consumed by Start or by Update after
	/// input and error handling.
	/// </summary>
	private bool m_ReqChangeState;
	private bool m_ReqChangeScene;
	/// <summary>
	/// Read only in the Exit phase to choose which scene to load.
	/// </summary>
	private MenuSceneMain.ChangeScene m_ChangeScene;
	/// <summary>
	/// Parameters captured from the outgoing state's give list; ChangeState copies them into the
	/// new state's take list and then drops them.
	/// </summary>
	private MenuSceneBase.StateParam m_TempStateParam;
	/// <summary>
	/// Current scene phase; only Init, Main and Exit do work in Update, and the others wait for a
	/// dialog callback to return to Main.
	/// </summary>
	private MenuSceneMain.MenuSceneProc m_SceneProc;
	private int m_SceneProcPhase;
	private GameObject m_Root;
	private GameObject m_SsRoot;
	private GameObject m_Loading;
	private MenuSprite m_BackBtn;
	private bool m_TouchStartBackBtn;
	private MenuSprite m_MenuBg;
	/// <summary>
	/// Set by CheckDateUpdate. While true, ChangeState creates no state object and Update shows the
	/// date-change dialog that leads back to Title.
	/// </summary>
	private bool m_IsDateChange;
	/// <summary>
	/// Mirrors SessionDataManager.IsExistUpdateFile at the last check; outside the tutorial it
	/// makes Update send the user to ResourceDownload.
	/// </summary>
	private bool m_IsDataDownload;
	/// <summary>
	/// Recomputed on every ChangeState; when false, Update ignores connection error codes for that
	/// state.
	/// </summary>
	private bool m_IsConnectErrorCheck;
	private AssetBundleManager m_AssetBundleManager;
	private MenuMessageDialog m_MessageDialog;
	private MenuTutorialManager m_MenuTutorialManager;
	/// <summary>
	/// Guards InitBillingManager so BillingManager.Init runs at most once per instance.
	/// </summary>
	private bool m_IsInitBillingManager;
	/// <summary>
	/// Returns the cached scene object or finds it with FindObjectOfType; when none exists it logs
	/// an error and returns null.
	/// </summary>
	public static MenuSceneMain Instance
	{
		get
		{
			if (MenuSceneMain.instance == null)
			{
				MenuSceneMain.instance = (MenuSceneMain)UnityEngine.Object.FindObjectOfType(typeof(MenuSceneMain));
				if (MenuSceneMain.instance == null)
				{
					Debug.LogError("Instance Error");
				}
			}
			return MenuSceneMain.instance;
		}
	}
	/// <summary>
	/// Builds a fresh state object for each change, passing this scene as owner. InfoNotice and
	/// OptionNotice share MenuStateNotice. None, Max and values past Max return null, which
	/// ChangeState only logs.
	/// </summary>
	private MenuStateBase CreateState(MenuSceneMain.MenuState state)
	{
		Debug.Log("CreateState: " + state);
		switch (state)
		{
		case MenuSceneMain.MenuState.Logo:
			return new MenuStateLogo(this);
		case MenuSceneMain.MenuState.Title:
			return new MenuStateTitle(this);
		case MenuSceneMain.MenuState.Home:
			return new MenuStateHome(this);
		case MenuSceneMain.MenuState.Unit:
			return new MenuStateUnit(this);
		case MenuSceneMain.MenuState.Unit_Party:
			return new MenuStateUnit_Party(this);
		case MenuSceneMain.MenuState.Unit_PartySelect:
			return new MenuStateUnit_PartySelect(this);
		case MenuSceneMain.MenuState.Pilot_Evolution:
			return new MenuStatePilot_Evolution(this);
		case MenuSceneMain.MenuState.Trail_Combine:
			return new MenuStateTrail_Combine(this);
		case MenuSceneMain.MenuState.Trail_Develop:
			return new MenuStateTrail_Develop(this);
		case MenuSceneMain.MenuState.Trail_ChangeParts:
			return new MenuStateTrail_ChangeParts(this);
		case MenuSceneMain.MenuState.Trail_EquipChip:
			return new MenuStateTrail_EquipChip(this);
		case MenuSceneMain.MenuState.Trail_Box:
			return new MenuStateTrail_Box(this);
		case MenuSceneMain.MenuState.Trail_Sell:
			return new MenuStateTrail_Sell(this);
		case MenuSceneMain.MenuState.Mission:
			return new MenuStateMission(this);
		case MenuSceneMain.MenuState.Etc:
			return new MenuStateEtc(this);
		case MenuSceneMain.MenuState.Shop:
			return new MenuStateShop(this);
		case MenuSceneMain.MenuState.ShopMenu:
			return new MenuStateShopMenu(this);
		case MenuSceneMain.MenuState.Option:
			return new MenuStateOption(this);
		case MenuSceneMain.MenuState.SerialCodeInput:
			return new MenuStateSerialCodeInput(this);
		case MenuSceneMain.MenuState.PresentBox:
			return new MenuStatePresentBox(this);
		case MenuSceneMain.MenuState.NameEdit:
			return new MenuStateNameEdit(this);
		case MenuSceneMain.MenuState.Parental:
			return new MenuStateParental(this);
		case MenuSceneMain.MenuState.ModelChange:
			return new MenuStateModelChange(this);
		case MenuSceneMain.MenuState.InfoNotice:
			return new MenuStateNotice(this);
		case MenuSceneMain.MenuState.OptionNotice:
			return new MenuStateNotice(this);
		case MenuSceneMain.MenuState.Help:
			return new MenuStateHelp(this);
		case MenuSceneMain.MenuState.Register:
			return new MenuStateRegister(this);
		case MenuSceneMain.MenuState.InviteCodeInput:
			return new MenuStateInviteCodeInput(this);
		case MenuSceneMain.MenuState.InviteBonus:
			return new MenuStateInviteBonus(this);
		case MenuSceneMain.MenuState.PilotZukan:
			return new MenuStatePilotZukan(this);
		case MenuSceneMain.MenuState.RoboZukan:
			return new MenuStateRoboZukan(this);
		case MenuSceneMain.MenuState.MyStatus:
			return new MenuStateMyStatus(this);
		case MenuSceneMain.MenuState.Story:
			return new MenuStateStory(this);
		case MenuSceneMain.MenuState.PartySetting:
			return new MenuStatePartySetting(this);
		case MenuSceneMain.MenuState.BattleSetting:
			return new MenuStateBattleSetting(this);
		case MenuSceneMain.MenuState.Result:
			return new MenuStateResult(this);
		case MenuSceneMain.MenuState.Copyright:
			return new MenuStateCopyright(this);
		case MenuSceneMain.MenuState.LoginBonus:
			return new MenuStateLoginBonus(this);
		case MenuSceneMain.MenuState.GachaTop:
			return new MenuStateGachaTop(this);
		case MenuSceneMain.MenuState.Gacha:
			return new MenuStateGacha(this);
		case MenuSceneMain.MenuState.GachaDetail:
			return new MenuStateGachaDetail(this);
		case MenuSceneMain.MenuState.GachaList:
			return new MenuStateGachaList(this);
		case MenuSceneMain.MenuState.ResourceDownload:
			return new MenuStateResourceDownload(this);
		case MenuSceneMain.MenuState.DataInit:
			return new MenuStateDataInit(this);
		case MenuSceneMain.MenuState.TutorialGachaTop:
			return new MenuStateTutorialGachaTop(this);
		case MenuSceneMain.MenuState.BirthdayInput:
			return new MenuStateBirthdayInput(this);
		case MenuSceneMain.MenuState.Opening:
			return new MenuStateOpening(this);
		case MenuSceneMain.MenuState.StateTutorial:
			return new MenuStateStateTutorial(this);
		case MenuSceneMain.MenuState.RegisterAgreement:
			return new MenuStateRegisterAgreement(this);
		case MenuSceneMain.MenuState.Raid_Top:
			return new MenuStateRaid_Top(this);
		case MenuSceneMain.MenuState.Raid_HelpList:
			return new MenuStateRaid_HelpList(this);
		case MenuSceneMain.MenuState.Raid_ReportList:
			return new MenuStateRaid_ReportList(this);
		case MenuSceneMain.MenuState.Raid_ScoreBonusList:
			return new MenuStateRaid_ScoreBonusList(this);
		case MenuSceneMain.MenuState.Raid_Encount:
			return new MenuStateRaid_Encount(this);
		case MenuSceneMain.MenuState.Raid_Result:
			return new MenuStateRaid_Result(this);
		case MenuSceneMain.MenuState.Pvp_Ranking:
			return new MenuStatePvp_Ranking(this);
		case MenuSceneMain.MenuState.Pvp_ScoreBonusList:
			return new MenuStatePvp_ScoreBonusList(this);
		case MenuSceneMain.MenuState.Pvp_Result:
			return new MenuStatePvp_Result(this);
		case MenuSceneMain.MenuState.Pvp_Top:
			return new MenuStatePvp_Top(this);
		case MenuSceneMain.MenuState.Pvp_Chat:
			return new MenuStatePvp_Chat(this);
		case MenuSceneMain.MenuState.Pvp_Matching:
			return new MenuStatePvp_Matching(this);
		case MenuSceneMain.MenuState.AutoBattle:
			return new MenuStateAutoBattle(this);
		case MenuSceneMain.MenuState.UseItem:
			return new MenuStateUseItem(this);
		case MenuSceneMain.MenuState.ItemShop:
			return new MenuStateItemShop(this);
		case MenuSceneMain.MenuState.FriendTop:
			return new MenuStateFriendTop(this);
		case MenuSceneMain.MenuState.FriendList:
			return new MenuStateFriendList(this);
		case MenuSceneMain.MenuState.FriendRequestList:
			return new MenuStateFriendRequestList(this);
		case MenuSceneMain.MenuState.FriendSearch:
			return new MenuStateFriendSearch(this);
		case MenuSceneMain.MenuState.GachaSubPage:
			return new MenuStateGachaSubPage(this);
		default:
			return null;
		}
	}
	/// <summary>
	/// The order of steps matters: previous state, tutorial redirect, update checks,
	/// connection-check flag, then creation of the state object. The update checks and the
	/// connection flag use the state after the redirect.
	/// </summary>
	private void ChangeState(MenuSceneMain.MenuState state)
	{
		this.m_PrevState = this.m_State;
		this.m_State = state;
		// Starts from the tutorial mapped for the state, but the four trail/evolution cases below
		// override it.
		StateTutorialManager.State tutorialState = StateTutorialManager.GetTutorialState(this.m_State);
		switch (state)
		{
		case MenuSceneMain.MenuState.Trail_Combine:
			tutorialState = StateTutorialManager.State.Combine;
			break;
		case MenuSceneMain.MenuState.Trail_Develop:
			tutorialState = StateTutorialManager.State.Develop;
			break;
		case MenuSceneMain.MenuState.Trail_ChangeParts:
			tutorialState = StateTutorialManager.State.Change;
			break;
		case MenuSceneMain.MenuState.Pilot_Evolution:
			tutorialState = StateTutorialManager.State.Evol;
			break;
		}
		// Example: requesting Trail_Combine while the Combine tutorial is incomplete stores
		// Trail_Combine in MenuStateStateTutorial.NextState and switches m_State to StateTutorial,
		// which is not in the update-check list below.
		if (tutorialState != StateTutorialManager.State.None && !StateTutorialManager.IsComplete(tutorialState))
		{
			MenuStateStateTutorial.NextState = this.m_State;
			this.m_State = MenuSceneMain.MenuState.StateTutorial;
		}
		// Date and update-file checks run only outside the tutorial and only for the listed
		// states. Their flags are consumed by Update, not here.
		if (!base.IsTutorialNow())
		{
			bool needsUpdateCheck = false;
			switch (this.m_State)
			{
			case MenuSceneMain.MenuState.Home:
			case MenuSceneMain.MenuState.Unit:
			case MenuSceneMain.MenuState.Pilot_Evolution:
			case MenuSceneMain.MenuState.Trail_Combine:
			case MenuSceneMain.MenuState.Trail_Develop:
			case MenuSceneMain.MenuState.Trail_ChangeParts:
			case MenuSceneMain.MenuState.Trail_EquipChip:
			case MenuSceneMain.MenuState.Trail_Sell:
			case MenuSceneMain.MenuState.Etc:
			case MenuSceneMain.MenuState.Shop:
			case MenuSceneMain.MenuState.ShopMenu:
			case MenuSceneMain.MenuState.PresentBox:
			case MenuSceneMain.MenuState.PartySetting:
			case MenuSceneMain.MenuState.BattleSetting:
			case MenuSceneMain.MenuState.GachaTop:
			case MenuSceneMain.MenuState.GachaDetail:
			case MenuSceneMain.MenuState.OptionNotice:
			case MenuSceneMain.MenuState.DataInit:
			case MenuSceneMain.MenuState.Raid_Top:
			case MenuSceneMain.MenuState.Pvp_Top:
				needsUpdateCheck = true;
				break;
			}
			if (needsUpdateCheck)
			{
				this.CheckDateUpdate();
				this.CheckDataDownload();
			}
		}
		// Connection errors are checked by default; the listed states turn the check off.
		this.m_IsConnectErrorCheck = true;
		switch (this.m_State)
		{
		case MenuSceneMain.MenuState.ResourceDownload:
		case MenuSceneMain.MenuState.InfoNotice:
		case MenuSceneMain.MenuState.OptionNotice:
		case MenuSceneMain.MenuState.Help:
		case MenuSceneMain.MenuState.Copyright:
		case MenuSceneMain.MenuState.Opening:
		case MenuSceneMain.MenuState.StateTutorial:
		case MenuSceneMain.MenuState.Logo:
		case MenuSceneMain.MenuState.Unit:
		case MenuSceneMain.MenuState.Unit_Party:
		case MenuSceneMain.MenuState.Unit_PartySelect:
		case MenuSceneMain.MenuState.Option:
		case MenuSceneMain.MenuState.PilotZukan:
		case MenuSceneMain.MenuState.RoboZukan:
		case MenuSceneMain.MenuState.Trail_Box:
		case MenuSceneMain.MenuState.Etc:
		case MenuSceneMain.MenuState.Story:
		case MenuSceneMain.MenuState.PartySetting:
			this.m_IsConnectErrorCheck = false;
			break;
		}
		// A detected date change skips creating the state, so m_MenuState stays null on the paths
		// shown. Update then shows the date dialog, whose callback queues Title.
		if (!this.m_IsDateChange)
		{
			this.m_MenuState = this.CreateState(this.m_State);
			if (this.m_MenuState != null)
			{
				MenuSceneBase.PrintLog("state:" + this.m_State.ToString());
				// Queued parameters move only when a state object is built. The take list is
				// cleared and refilled first, and the give list is then cleared, so the new state
				// starts with nothing to give.
				if (this.m_TempStateParam != null)
				{
					this.ClearTakeStateParam();
					foreach (KeyValuePair<string, string> entry in this.m_TempStateParam.Param)
					{
						this.SetTakeStateParam(entry.Key, entry.Value);
					}
					this.ClearGiveStateParam();
					this.m_TempStateParam = null;
				}
				// Reset before Init, so a title number set by the new state's Init is kept.
				SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleNumber(0);
				this.m_MenuState.Init();
				// Only Raid_Top gets the raid background; the other raid states and all non-PvP
				// states fall to NORMAL.
				switch (this.m_State)
				{
				case MenuSceneMain.MenuState.Raid_Top:
					this.SetBgType(MenuSceneMain.BgType.RAID);
					break;
				case MenuSceneMain.MenuState.Pvp_Ranking:
				case MenuSceneMain.MenuState.Pvp_ScoreBonusList:
				case MenuSceneMain.MenuState.Pvp_Top:
				case MenuSceneMain.MenuState.Pvp_Result:
				case MenuSceneMain.MenuState.Pvp_Chat:
				case MenuSceneMain.MenuState.Pvp_Matching:
					this.SetBgType(MenuSceneMain.BgType.PVP);
					break;
				default:
					this.SetBgType(MenuSceneMain.BgType.NORMAL);
					break;
				}
				if (!base.IsTutorialNow())
				{
					this.SetChangeStateLog();
				}
			}
			else
			{
				MenuSceneBase.PrintLog("MenuState == null");
			}
		}
		MenuSceneBase.PrintLog("m_State " + this.m_State);
	}
	/// <summary>
	/// Records an entry for a set of states, then saves and calls LogOverCheck. States without an
	/// id return early without saving. Both notice states share one id.
	/// </summary>
	private void SetChangeStateLog()
	{
		string parameter = string.Empty;
		switch (this.m_State)
		{
		case MenuSceneMain.MenuState.Title:
			parameter = LogFormat.ResultsPointId("30", string.Empty);
			break;
		case MenuSceneMain.MenuState.InfoNotice:
			parameter = LogFormat.ResultsPointId("33", string.Empty);
			break;
		case MenuSceneMain.MenuState.OptionNotice:
			parameter = LogFormat.ResultsPointId("33", string.Empty);
			break;
		case MenuSceneMain.MenuState.Home:
			parameter = LogFormat.ResultsPointId("34", string.Empty);
			break;
		case MenuSceneMain.MenuState.PresentBox:
			parameter = LogFormat.ResultsPointId("46", string.Empty);
			break;
		case MenuSceneMain.MenuState.Unit:
			parameter = LogFormat.ResultsPointId("53", string.Empty);
			break;
		case MenuSceneMain.MenuState.Unit_Party:
			parameter = LogFormat.ResultsPointId("62", string.Empty);
			break;
		case MenuSceneMain.MenuState.Pilot_Evolution:
			parameter = LogFormat.ResultsPointId("69", string.Empty);
			break;
		case MenuSceneMain.MenuState.Trail_Combine:
			parameter = LogFormat.ResultsPointId("73", string.Empty);
			break;
		case MenuSceneMain.MenuState.Trail_Develop:
			parameter = LogFormat.ResultsPointId("80", string.Empty);
			break;
		case MenuSceneMain.MenuState.Trail_ChangeParts:
			parameter = LogFormat.ResultsPointId("87", string.Empty);
			break;
		case MenuSceneMain.MenuState.Trail_Box:
			parameter = LogFormat.ResultsPointId("92", string.Empty);
			break;
		case MenuSceneMain.MenuState.Trail_Sell:
			parameter = LogFormat.ResultsPointId("96", string.Empty);
			break;
		case MenuSceneMain.MenuState.GachaTop:
			parameter = LogFormat.ResultsPointId("102", string.Empty);
			break;
		case MenuSceneMain.MenuState.ShopMenu:
			parameter = LogFormat.ResultsPointId("108", string.Empty);
			break;
		case MenuSceneMain.MenuState.Etc:
			parameter = LogFormat.ResultsPointId("116", string.Empty);
			break;
		case MenuSceneMain.MenuState.SerialCodeInput:
			parameter = LogFormat.ResultsPointId("127", string.Empty);
			break;
		case MenuSceneMain.MenuState.InviteCodeInput:
			parameter = LogFormat.ResultsPointId("130", string.Empty);
			break;
		case MenuSceneMain.MenuState.InviteBonus:
			parameter = LogFormat.ResultsPointId("133", string.Empty);
			break;
		case MenuSceneMain.MenuState.PilotZukan:
			parameter = LogFormat.ResultsPointId("135", string.Empty);
			break;
		case MenuSceneMain.MenuState.RoboZukan:
			parameter = LogFormat.ResultsPointId("137", string.Empty);
			break;
		case MenuSceneMain.MenuState.Option:
			parameter = LogFormat.ResultsPointId("139", string.Empty);
			break;
		case MenuSceneMain.MenuState.ModelChange:
			parameter = LogFormat.ResultsPointId("149", string.Empty);
			break;
		case MenuSceneMain.MenuState.Parental:
			parameter = LogFormat.ResultsPointId("152", string.Empty);
			break;
		case MenuSceneMain.MenuState.NameEdit:
			parameter = LogFormat.ResultsPointId("157", string.Empty);
			break;
		case MenuSceneMain.MenuState.Copyright:
			parameter = LogFormat.ResultsPointId("160", string.Empty);
			break;
		case MenuSceneMain.MenuState.Help:
			parameter = LogFormat.ResultsPointId("161", string.Empty);
			break;
		default:
			return;
		}
		LogManager.AddLog(parameter);
		LogManager.Save(true, false, false);
		LogManager.LogOverCheck(this);
	}
	/// <summary>
	/// Flags a daily rollover at 04:00 local time since the stored login time. Examples: login
	/// 23:00, now 03:00 the next day gives different days, 4 hours and hour 3, so no flag; at 04:10
	/// it flags. On the same day, login 03:50 and now 04:05 crosses 04:00 and flags.
	/// </summary>
	public void CheckDateUpdate()
	{
		this.m_IsDateChange = false;
		// A missing key yields an empty string, which leaves the flag false. A non-numeric value
		// makes long.Parse throw.
		string loginTime = PlayerPrefs.GetString("login_time");
		if (loginTime != null && loginTime != string.Empty)
		{
			// The stored value is Unix seconds; the UTC offset is added so it can be compared with
			// GameTimer's local time.
			DateTime loginDateTime = UtilityFunc.ConvertUnixTimeToDateTime(long.Parse(loginTime)).AddSeconds(UtilityFunc.GetUtcOffset());
			DateTime nowDateTime = UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTimeLocal());
			// Days are compared as formatted strings, so only the calendar day matters here.
			string loginDay = loginDateTime.ToString("yyyy/MM/dd");
			string nowDay = nowDateTime.ToString("yyyy/MM/dd");
			if (loginDay != nowDay)
			{
				TimeSpan timeSpan = nowDateTime - loginDateTime;
				// Across different days, a gap of a full day or more always flags; a shorter gap
				// flags only once the current hour reaches 4.
				if (timeSpan.TotalHours >= 24 || nowDateTime.Hour >= 4)
				{
					this.m_IsDateChange = true;
				}
			}
			else
			{
				DateTime t = new DateTime(nowDateTime.Year, nowDateTime.Month, nowDateTime.Day, 4, 0, 0);
				if (nowDateTime >= t && loginDateTime < t)
				{
					this.m_IsDateChange = true;
				}
				Debug.Log("now " + nowDateTime);
				Debug.Log("login" + loginDateTime);
			}
		}
	}
	/// <summary>
	/// Resets the flag each time, so it only reflects the most recent check.
	/// </summary>
	public void CheckDataDownload()
	{
		this.m_IsDataDownload = false;
		if (SessionDataManager.IsExistUpdateFile())
		{
			this.m_IsDataDownload = true;
		}
	}
	/// <summary>
	/// Logs the managed heap size, then unloads unreferenced assets and forces a collection.
	/// </summary>
	public static void CheckMemAndReleaseMem()
	{
		MenuSceneBase.PrintLog("CheckMemAndReleaseMem() System.GC.GetTotalMemory(false)" + GC.GetTotalMemory(false).ToString());
		MenuSceneBase.PrintLog("Resources.UnloadUnusedAssets()");
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	/// <summary>
	/// ChangeScene.None and any other value load nothing.
	/// </summary>
	private void ProcChangeScene(MenuSceneMain.ChangeScene scene)
	{
		switch (scene)
		{
		case MenuSceneMain.ChangeScene.Quest:
			Application.LoadLevel("QuestScene");
			break;
		case MenuSceneMain.ChangeScene.Debug:
			Application.LoadLevel("DebugScene");
			break;
		}
	}
	/// <summary>
	/// Must be called before the scene starts; Start reads the value once.
	/// </summary>
	public static void SetStartState(MenuSceneMain.MenuState state)
	{
		MenuSceneMain.m_StartState = state;
	}
	public MenuSceneMain.MenuState GetState()
	{
		return this.m_State;
	}
	/// <summary>
	/// False while no state object exists, for example between Destroy and the next ChangeState.
	/// </summary>
	public bool IsStateTouchReady()
	{
		return !(this.m_MenuState == null) && this.m_MenuState.IsTouchReady();
	}
	/// <summary>
	/// Builds the command through the live state and executes it there. It returns false when no
	/// state exists.
	/// </summary>
	public bool SendStateCommand(string commandStr, int param, bool touchBegin)
	{
		return !(this.m_MenuState == null) && this.m_MenuState.ExecCommand(this.m_MenuState.CreateCommand(commandStr, touchBegin, param));
	}
	/// <summary>
	/// Resets the phase counter whenever the scene phase changes.
	/// </summary>
	private void ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc proc)
	{
		this.m_SceneProc = proc;
		this.m_SceneProcPhase = 0;
	}
	public void SetButtonEnable(bool enable)
	{
		this.m_IsButtonEnable = enable;
	}
	public bool GetButtonEnable()
	{
		return this.m_IsButtonEnable;
	}
	public override void UpdateUITop(bool isGaugeAnim = true)
	{
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible();
	}
	/// <summary>
	/// During the tutorial the button is always hidden, whatever is requested. When shown, it is
	/// parked on frame 19, the last frame of the release animation.
	/// </summary>
	public void SetReturnObjRenderEnable(bool flag)
	{
		if (base.IsTutorialNow())
		{
			flag = false;
		}
		this.m_BackBtn.SetRenderEnable(flag);
		if (flag)
		{
			this.m_BackBtn.Stop(19);
		}
	}
	public void SetReturnObjPos(Vector3 local_pos)
	{
		this.m_BackBtn.transform.localPosition = local_pos;
	}
	/// <summary>
	/// Header placement raises the button to y 110 at z -100; otherwise it returns to the parent
	/// origin with z 0.
	/// </summary>
	public void SetReturnObjPos(bool is_header)
	{
		if (is_header)
		{
			this.SetReturnObjPos(new Vector3(0.0f, 110.0f, -100f));
		}
		else
		{
			this.SetReturnObjPos(Vector3.zero);
		}
	}
	/// <summary>
	/// Overwrites the value that ChangeState stores, so it only lasts until the next state change.
	/// </summary>
	public void SetReturnState(MenuSceneMain.MenuState state)
	{
		this.m_PrevState = state;
	}
	public MenuSceneMain.MenuState GetPrevState()
	{
		return this.m_PrevState;
	}
	public void SetBackState(MenuSceneMain.MenuState state)
	{
		this.m_BackState = state;
	}
	public MenuSceneMain.MenuState GetBackState()
	{
		return this.m_BackState;
	}
	/// <summary>
	/// Only the two enum values are handled; any other value changes nothing.
	/// </summary>
	public void SetMenuFadeColor(MenuSceneMain.MenuFadeColor color)
	{
		if (color == MenuSceneMain.MenuFadeColor.Black)
		{
			FadeControl.Instance.SetFadeColor(Color.black, false);
			return;
		}
		if (color == MenuSceneMain.MenuFadeColor.White)
		{
			FadeControl.Instance.SetFadeColor(Color.white, false);
			return;
		}
	}
	/// <summary>
	/// Fades in only when the screen is faded out or fading out, so calling it on a visible screen
	/// does nothing.
	/// </summary>
	public void MenuFadeIn(float sec = 0.2f, float delay = 0f)
	{
		if (this.IsMenuFadeOut() || this.IsFadeOutNow())
		{
			FadeControl.Instance.SetPriority(this.m_FadePriority);
			FadeControl.Instance.FadeIn(sec);
		}
	}
	public void MenuFadeOut(float sec = 0.2f, float delay = 0f)
	{
		FadeControl.Instance.SetPriority(this.m_FadePriority);
		FadeControl.Instance.FadeOut(sec);
	}
	public void FullFadeIn(float sec = 0.2f, float delay = 0f)
	{
		this.MenuFadeIn(sec, delay);
	}
	/// <summary>
	/// Raises the fade priority to the top-UI value and keeps it for later fades, including
	/// fade-ins.
	/// </summary>
	public void FullFadeOut(float sec = 0.2f, float delay = 0f)
	{
		this.m_FadePriority = MenuSceneMain.RENDER_PRIO_TOP_UI;
		this.MenuFadeOut(sec, delay);
	}
	public void MenuFadeInNotUI(float sec = 0.2f, float delay = 0f)
	{
		this.MenuFadeIn(sec, delay);
	}
	/// <summary>
	/// Uses one step above the bottom-UI priority, -850 + 1 = -849, and keeps it for later fades.
	/// </summary>
	public void MenuFadeOutNotUI(float sec = 0.2f, float delay = 0f)
	{
		this.m_FadePriority = MenuSceneMain.RENDER_PRIO_BTM_UI + 1;
		this.MenuFadeOut(sec, delay);
	}
	public bool IsMenuFade()
	{
		return FadeControl.Instance.IsFade();
	}
	public bool IsMenuFadeOut()
	{
		return FadeControl.Instance.IsFadeOut();
	}
	public bool IsFadeOutNow()
	{
		return FadeControl.Instance.IsFadeOutNow();
	}
	public override bool IsTutorialNow()
	{
		return MenuTutorialManager.IsTutorialNow();
	}
	public MenuTutorialManager GetMenuTutorialManager()
	{
		return this.m_MenuTutorialManager;
	}
	public void StartTutorial()
	{
		this.CreateTutorialObj();
		this.m_MenuTutorialManager.StartTutorial();
	}
	public void ReStartTutorial()
	{
		this.CreateTutorialObj();
		this.m_MenuTutorialManager.RestartTutorial();
	}
	public void ResumeTutorial(int clearedMission)
	{
		this.CreateTutorialObj();
		this.m_MenuTutorialManager.ResumeTutorialAtBattleEnd(clearedMission);
	}
	/// <summary>
	/// Instantiates the tutorial prefab only once; StartTutorial, ReStartTutorial and
	/// ResumeTutorial all call this first, so a manager exists before it is used.
	/// </summary>
	public void CreateTutorialObj()
	{
		if (this.m_MenuTutorialManager == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefab/menu/MenuTutorialManager"));
			this.m_MenuTutorialManager = gameObject.GetComponent<MenuTutorialManager>();
		}
	}
	/// <summary>
	/// Needs an existing manager; it destroys its GameObject and clears the reference so
	/// CreateTutorialObj can build a new one.
	/// </summary>
	public void FinishTutorial()
	{
		UnityEngine.Object.Destroy(this.m_MenuTutorialManager.gameObject);
		this.m_MenuTutorialManager = null;
	}
	/// <summary>
	/// Sets up the scene before Start. It clears memory, locks the rate at 60 fps and disables
	/// screen sleep. It loads saved game, battle, result, raid and external data, seeds the random
	/// numbers and initializes billing. It then builds the cameras and the shared objects that
	/// later methods assume exist.
	/// </summary>
	private void Awake()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = -1;
		GameData.Init();
		this.LogLoad();
		LogManager.UpdateSoundOption();
		BattleSave.Load(65535);
		ResultSave.Load();
		RaidBattleSave.Load();
		ExternalDataHolder.Load();
		base.InitRand();
		this.InitBillingManager();
		int designWidth = 639;
		int designHeight = 1136;
		// Ratio of height to width: a 640x1136 screen gives 1.775 and keeps design width 640,
		// while a taller screen such as 1125x2436 (about 2.165) keeps 639.
		float aspect = (float)Screen.height / Screen.width;
		Debug.Log("aspect = " + aspect);
		if (aspect <= 1.775f)
		{
			designWidth = 640;
		}
		CCameraControl.Instance.SearchCamera();
		CCameraControl.Instance.SetCameraAspect("Main Camera", designWidth, designHeight);
		CCameraControl.Instance.SetCameraAspect("Top Camera", designWidth, designHeight);
		CCameraControl.Instance.SetCameraAspect("Frame Camera", designWidth, designHeight);
		CCameraControl.Instance.SetCameraViewport("Frame Camera", 0f, 0f, 1f, 1f);
		CCameraControl.Instance.SetCameraViewport("Top Camera", 0f, 0f, 1f, 1f);
		TouchCollisionManager instance = TouchCollisionManager.Instance;
		// Clears touch collisions left from a previous scene before new sprites register theirs.
		instance.RemoveAll();
		this.m_Root = new GameObject("Common");
		GameObject ssRoot = new GameObject("SsData");
		ssRoot.transform.parent = this.m_Root.transform;
		ssRoot.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
		this.m_SsRoot = ssRoot;
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);
		Material mat = new Material(Shader.Find("Unlit/Texture"));
		Texture tex = CResourceManager.Load("image/other/LB") as Texture;
		CScreenFrame cScreenFrame = CScreenFrame.CreateSquareTile("ScreenFrame", 4f, 6f, mat, tex);
		cScreenFrame.transform.localPosition = new Vector3(0f, 0f, -960f);
		UtilityFunc.SetLayerRecursively(cScreenFrame.gameObject, LayerMask.NameToLayer("Top"));
		MenuSprite bgSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		bgSprite.name = "_BG";
		bgSprite.transform.parent = this.m_Root.transform;
		// The background uses the normal home animation, matching m_BgType below, so SetBgType
		// only reloads when the type really changes.
		bgSprite.transform.localPosition = new Vector3(-319f, 568f, MenuSceneMain.RENDER_PRIO_MENU_BG);
		bgSprite.ChangeAnime("ssa/Menu/Home/assets/bg_anime_1_ssa", 0);
		UtilityFunc.SetLayerRecursively(bgSprite.gameObject, LayerMask.NameToLayer("BG"));
		this.m_MenuBg = bgSprite;
		this.m_BgType = MenuSceneMain.BgType.NORMAL;
		// The loading indicator starts hidden and is shown by SetActiveConnectingPos.
		this.m_Loading = MenuSceneBase.InstantiateLoadingObj(ssRoot);
		this.m_Loading.SetActive(false);
		MenuSceneBase.SetLayer(this.m_Loading, LayerMask.NameToLayer("Top"), true);
		GameObject dialogObj = MenuSceneBase.InstantiateMessageDialog(null, "MenuMassageDialog");
		this.m_MessageDialog = dialogObj.GetComponent<MenuMessageDialog>();
		MenuSceneBase.SetLayer(dialogObj, LayerMask.NameToLayer("Top"), true);
		// The back button is parented to the SsData root at z -100 and starts parked on frame 19.
		// Its touch callbacks play the press and release animations.
		GameObject backBtnObj = MenuSceneBase.InstantiateMenuSsSprite();
		backBtnObj.transform.parent = ssRoot.transform;
		backBtnObj.transform.localPosition = new Vector3(0f, 0f, -100f);
		this.m_BackBtn = backBtnObj.GetComponent<MenuSprite>();
		this.m_BackBtn.SetPlayAtStart(false);
		this.m_BackBtn.ChangeAnime("ssa/Menu/Common/assets/button_back_ssa", 1);
		this.m_BackBtn.CreateCollision("return");
		this.m_BackBtn.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(this.MenuReturnTouchBeganProc);
		this.m_BackBtn.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(this.MenuReturnTouchEndedProc);
		this.m_BackBtn.Stop(19);
		this.m_TouchStartBackBtn = false;
		QualitySettings.masterTextureLimit = 0;
		QualitySettings.blendWeights = BlendWeights.FourBones;
	}
	/// <summary>
	/// Plays the press frames 10 to 13 only while buttons are enabled.
	/// </summary>
	private void MenuReturnTouchBeganProc(MenuSpriteBase sprite)
	{
		if (!this.m_IsButtonEnable)
		{
			return;
		}
		sprite.gameObject.GetComponent<MenuSprite>().Play(10, 13, false);
	}
	/// <summary>
	/// Plays the release frames 14 to 19, except when buttons are disabled and the animation is
	/// already past frame 14.
	/// </summary>
	private void MenuReturnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite backBtn = sprite.gameObject.GetComponent<MenuSprite>();
		if (!this.m_IsButtonEnable && backBtn.GetFrame() > 14f)
		{
			return;
		}
		backBtn.Play(14, 19, false);
	}
	/// <summary>
	/// A release counts only if the touch began on the button: Began sets the latch, None clears
	/// it, and Ended then reports a push. The Escape key, the Android back key in Unity, always
	/// counts.
	/// </summary>
	public bool IsPushReturnBtn()
	{
		TouchScreen.TouchState collisionState = this.m_BackBtn.GetCollisionState();
		if (collisionState == TouchScreen.TouchState.Began)
		{
			this.m_TouchStartBackBtn = true;
		}
		else if (collisionState == TouchScreen.TouchState.None)
		{
			this.m_TouchStartBackBtn = false;
		}
		return (collisionState == TouchScreen.TouchState.Ended && this.m_TouchStartBackBtn) || Input.GetKeyDown(KeyCode.Escape);
	}
	/// <summary>
	/// Buttons must be enabled. Then either the visible back button is pushed with no fade and no
	/// dialog showing, or the live state asks for a return on its own.
	/// </summary>
	public bool IsReqRetrunState()
	{
		return this.m_IsButtonEnable && ((this.GetReturnObjRenderEnable() && !this.IsMenuFade() && !this.IsMenuFadeOut() && !this.m_MessageDialog.IsDisp() && this.IsPushReturnBtn()) || (this.m_MenuState != null && this.m_MenuState.IsReqReturnState()));
	}
	public bool GetReturnObjRenderEnable()
	{
		return this.m_BackBtn.IsRenderEnable();
	}
	public void SetRenderEnableBG(bool enable)
	{
		this.m_MenuBg.SetRenderEnable(enable);
	}
	/// <summary>
	/// Reloads the background animation only on a real change of type, while still storing the
	/// type.
	/// </summary>
	private void SetBgType(MenuSceneMain.BgType type)
	{
		if (this.m_BgType != type)
		{
			switch (type)
			{
			case MenuSceneMain.BgType.NORMAL:
				this.m_MenuBg.ChangeAnime("ssa/Menu/Home/assets/bg_anime_1_ssa", 0);
				break;
			case MenuSceneMain.BgType.RAID:
				this.m_MenuBg.ChangeAnime("ssa/Menu/Raid/assets/bg_anime_1_ssa", 0);
				break;
			case MenuSceneMain.BgType.PVP:
				this.m_MenuBg.ChangeAnime("ssa/Menu/PVP/assets/pvp_bg_anime_1_ssa", 0);
				break;
			}
		}
		this.m_BgType = type;
	}
	/// <summary>
	/// The animation is picked only when showing, loading or online. The position is applied either
	/// way at z -980, in front of the menu content.
	/// </summary>
	public void SetActiveConnectingPos(bool flag, Vector2 pos, bool loading = false)
	{
		if (flag)
		{
			MenuSprite loadingSprite = this.m_Loading.GetComponent<MenuSprite>();
			if (loading)
			{
				loadingSprite.ChangeAnime("ssa/Fade/assets/ANM_LOAD_LOADING_ssa", 0);
			}
			else
			{
				loadingSprite.ChangeAnime("ssa/Fade/assets/ANM_ONLINE_ONLINE_ssa", 0);
			}
		}
		this.m_Loading.transform.localPosition = new Vector3(pos.x, pos.y, -980f);
		this.m_Loading.SetActive(flag);
	}
	public void SetActiveConnecting(bool active)
	{
		this.SetActiveConnectingPos(active, new Vector2(319f, -568f), false);
	}
	public void SetActiveLoading(bool flag)
	{
		this.SetActiveConnectingPos(flag, new Vector2(319f, -568f), true);
	}
	public bool IsDispMessageDialog()
	{
		return this.m_MessageDialog.IsDisp();
	}
	public MenuMessageDialog GetMenuMessageDialog()
	{
		return this.m_MessageDialog;
	}
	public void MessageDialogUseBG()
	{
		this.m_MessageDialog.UseBG();
	}
	/// <summary>
	/// Overloads without a title pass an empty one, and every variant re-centers the dialog at the
	/// origin after showing it.
	/// </summary>
	public void DispMessageDialog(string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.DispMessageDialog(string.Empty, message, type, proc, prio);
	}
	public void DispMessageDialog(string title, string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.m_MessageDialog.Disp(title, message, type, proc, prio);
		this.m_MessageDialog.SetPosition(new Vector3(0f, 0f, 0f));
	}
	public void DispMessageDialogMideum(string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.DispMessageDialogMideum(string.Empty, message, type, proc, prio);
	}
	public void DispMessageDialogMideum(string title, string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.m_MessageDialog.DispMideum(title, message, type, proc, prio);
		this.m_MessageDialog.SetPosition(new Vector3(0f, 0f, 0f));
	}
	public void DispMessageDialogLarge(string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.DispMessageDialogLarge(string.Empty, message, type, proc, prio);
	}
	public void DispMessageDialogLarge(string title, string message, MenuMessageDialog.Type type, MenuMessageDialog.BtnCallback proc, int prio = 0)
	{
		this.m_MessageDialog.DispLarge(title, message, type, proc, prio);
		this.m_MessageDialog.SetPosition(new Vector3(0f, 0f, 0f));
	}
	/// <summary>
	/// Returns an empty string when no dialog exists.
	/// </summary>
	public string GetStringMessageDialog()
	{
		if (this.m_MessageDialog != null)
		{
			return this.m_MessageDialog.GetText();
		}
		return string.Empty;
	}
	public void HideMessageDialog()
	{
		if (this.m_MessageDialog != null)
		{
			this.m_MessageDialog.HideWindow(true);
		}
	}
	public void InitBillingManager()
	{
		if (!this.m_IsInitBillingManager)
		{
			BillingManager.Init(ConnectDefine.LISENCE_KEY + MenuSceneBase.LISENCE_KEY + "YOUR_BILLING_LICENSE_KEY_PART", null);
			this.m_IsInitBillingManager = true;
		}
	}
	/// <summary>
	/// Starts from an opaque black fade and fades in. The first state is then created at once
	/// rather than waiting for Update.
	/// </summary>
	private void Start()
	{
		FadeControl.Instance.Fade(0f, new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f));
		this.FullFadeIn(0.2f, 0f);
		this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Init);
		this.m_ReqChangeState = true;
		int startState = (int)MenuSceneMain.m_StartState;
		// Only 0 to 68, the values below Max, are accepted; None, Max and values past Max such as
		// 81 fall back to Logo.
		if (-1 < startState && startState < 69)
		{
			this.m_ChangeState = (MenuSceneMain.MenuState)startState;
		}
		else
		{
			this.m_ChangeState = MenuSceneMain.MenuState.Logo;
		}
		if (this.m_ReqChangeState)
		{
			this.m_ReqChangeState = false;
			this.ChangeState(this.m_ChangeState);
		}
		// Result screens get one BGM track. Logo, Register and RegisterAgreement start no BGM
		// here, and every other start state gets the other track.
		if (this.m_ChangeState == MenuSceneMain.MenuState.Result || this.m_ChangeState == MenuSceneMain.MenuState.Raid_Result || this.m_ChangeState == MenuSceneMain.MenuState.Pvp_Result)
		{
			SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_014, true);
		}
		else if (this.m_ChangeState != MenuSceneMain.MenuState.Logo && this.m_ChangeState != MenuSceneMain.MenuState.Register && this.m_ChangeState != MenuSceneMain.MenuState.RegisterAgreement)
		{
			SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_013, true);
		}
	}
	/// <summary>
	/// Init waits for the opening fade, and Exit waits for a fade-out before loading a scene. In
	/// Main, at most one input or recovery branch runs per frame, in this priority: back button,
	/// circle menu, tutorial request, then error, date and download checks. Any queued change is
	/// applied and the live state is updated.
	/// </summary>
	private void Update()
	{
		switch (this.m_SceneProc)
		{
		case MenuSceneMain.MenuSceneProc.Init:
			if (!this.IsMenuFade())
			{
				this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
			}
			return;
		case MenuSceneMain.MenuSceneProc.Main:
			if (this.IsReqRetrunState())
			{
				Debug.Log("Press BackBtn");
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				if (this.m_MenuState != null)
				{
					this.m_MenuState.ProcReturnBtn();
				}
			}
			else if (CircleMenu.Instance.IsDecide())
			{
				// A circle-menu choice is applied only when no dialog or fade is showing and the
				// state has no change pending. Otherwise it is dropped, because ResetDicide runs
				// either way.
				if (!this.m_MessageDialog.IsDisp() && !this.IsMenuFade() && !this.IsMenuFadeOut() && this.m_MenuState != null && !this.m_MenuState.IsReqChangeState())
				{
					MenuSceneMain.MenuState dicideMenuState = CircleMenu.Instance.GetDicideMenuState();
					this.m_BackState = dicideMenuState;
					// The change is only requested here; the switch happens once the state reports
					// IsFinishState, further down.
					this.m_MenuState.ReqChangeState(dicideMenuState);
					this.m_MenuState.StateOut();
					CircleMenu.Instance.ChangeActive(CircleMenu.Active.NON_ACTIVE, true);
					// Log parameter is the numeric value of the state being left, for example Home
					// gives "2", so renumbering MenuState changes these logs.
					string param = ((int)this.m_State).ToString();
					switch (dicideMenuState)
					{
					case MenuSceneMain.MenuState.Home:
						LogManager.AddLog(LogFormat.ResultsPointId("39", param));
						break;
					case MenuSceneMain.MenuState.Mission:
						LogManager.AddLog(LogFormat.ResultsPointId("40", param));
						break;
					case MenuSceneMain.MenuState.Unit:
						LogManager.AddLog(LogFormat.ResultsPointId("41", param));
						break;
					case MenuSceneMain.MenuState.GachaTop:
						LogManager.AddLog(LogFormat.ResultsPointId("42", param));
						break;
					case MenuSceneMain.MenuState.ShopMenu:
						LogManager.AddLog(LogFormat.ResultsPointId("43", param));
						break;
					case MenuSceneMain.MenuState.Etc:
						LogManager.AddLog(LogFormat.ResultsPointId("44", param));
						break;
					}
				}
				CircleMenu.Instance.ResetDicide();
			}
			else if (MenuTutorialManager.Instance != null && MenuTutorialManager.Instance.HasChageStateReq() && this.m_MenuState != null)
			{
				// A pending tutorial request is kept, not reset, while the state still has its own
				// change pending, so it is retried on a later frame.
				if (!this.m_MenuState.IsReqChangeState())
				{
					MenuSceneMain.MenuState chageStateReq = MenuTutorialManager.Instance.GetChageStateReq();
					this.m_MenuState.ReqChangeState(chageStateReq);
					this.m_MenuState.StateOut();
					if (chageStateReq == MenuSceneMain.MenuState.ResourceDownload)
					{
						FadeControl.Instance.FadeOutAnm();
					}
					MenuTutorialManager.Instance.ResetChageStateReq();
				}
			}
			else
			{
				// Each error switches the scene to a waiting phase and shows a dialog with
				// priority 5. The state object is no longer updated until the OK callback destroys
				// it, queues Title and returns to Main.
				if (this.m_IsConnectErrorCheck)
				{
					string errorCode = ConnectBase.GetErrorCode();
					if (errorCode == "7_APPLICATION_ID_IS_INVALID" || errorCode == "11_SESSION_EXPIRE")
					{
						this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.ConnectError);
						this.DispMessageDialog(ResponseData.GetErrorText(ConnectBase.GetErrorCode()), MenuMessageDialog.Type.Ok, delegate(bool _isYes)
						{
							this.m_ReqChangeState = true;
							this.m_ChangeState = MenuSceneMain.MenuState.Title;
							if (this.m_MenuState != null)
							{
								this.m_MenuState.Destroy();
								this.m_MenuState = null;
							}
							ConnectBase.ResetErrorCode();
							this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
						}, 5);
					}
					else if (ResponseData.IsMaintenanceError(errorCode))
					{
						// On the Title state a maintenance error is neither shown nor reset here.
						if (this.m_State != MenuSceneMain.MenuState.Title)
						{
							this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Maintenance);
							this.DispMessageDialog(StringTable.Instance.GetText("dialog_text_exec_maintenance"), MenuMessageDialog.Type.Ok, delegate(bool _isYes)
							{
								if (this.m_State != MenuSceneMain.MenuState.Title)
								{
									// Passes the maintenance flag to Title through the give list.
									// m_TempStateParam carries it over because ChangeState copies
									// it into Title's take list.
									this.SetGiveStateParam("Maintenance", "true");
									this.m_TempStateParam = this.GetGiveStateParam();
									this.m_ReqChangeState = true;
									this.m_ChangeState = MenuSceneMain.MenuState.Title;
									if (this.m_MenuState != null)
									{
										this.m_MenuState.Destroy();
										this.m_MenuState = null;
									}
									ConnectBase.ResetErrorCode();
								}
								this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
							}, 5);
						}
					}
					else if (ConnectBase.GetErrorCode() == "119_APP_REVISION_ERROR")
					{
						this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.ConnectError);
						this.DispMessageDialog(ResponseData.GetErrorText(ConnectBase.GetErrorCode()), MenuMessageDialog.Type.Ok, delegate(bool isYes)
						{
							this.m_ReqChangeState = true;
							this.m_ChangeState = MenuSceneMain.MenuState.Title;
							if (this.m_MenuState != null)
							{
								this.m_MenuState.Destroy();
								this.m_MenuState = null;
							}
							ConnectBase.ResetErrorCode();
							this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
							// Also opens the store page after queuing Title.
							Application.OpenURL(ConnectDefine.STORE_URL);
						}, 5);
					}
				}
				// Runs only if no error dialog changed the phase this frame. A date change takes
				// priority over a data update.
				if (this.m_SceneProc == MenuSceneMain.MenuSceneProc.Main)
				{
					if (this.m_IsDateChange)
					{
						this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.ChangeDate);
						this.DispMessageDialog(StringTable.Instance.GetText("dialog_alert_date_update"), MenuMessageDialog.Type.Ok, delegate(bool _isYes)
						{
							this.m_IsDateChange = false;
							this.m_ReqChangeState = true;
							this.m_ChangeState = MenuSceneMain.MenuState.Title;
							if (this.m_MenuState != null)
							{
								this.m_MenuState.Destroy();
								this.m_MenuState = null;
							}
							this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
						}, 5);
					}
					else if (this.m_IsDataDownload && !base.IsTutorialNow())
					{
						this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.ConnectError);
						this.DispMessageDialog("データが更新されました。\nダウンロードを行います。", MenuMessageDialog.Type.Ok, delegate(bool isYes)
						{
							this.m_IsDataDownload = false;
							this.m_ReqChangeState = true;
							this.m_ChangeState = MenuSceneMain.MenuState.ResourceDownload;
							if (this.m_MenuState != null)
							{
								this.m_MenuState.Destroy();
								this.m_MenuState = null;
							}
							// Fades out and calls SessionDataManager.SetCommonData before queuing
							// ResourceDownload.
							this.FullFadeOut(0.1f, 0f);
							SessionDataManager.SetCommonData(false, false, false);
							this.ChangeMenuSceneProc(MenuSceneMain.MenuSceneProc.Main);
						}, 5);
					}
				}
			}
			// A queued change is applied in the same frame, so the new state also gets its first
			// PrevUpdate and Update right away.
			if (this.m_ReqChangeState)
			{
				this.m_ReqChangeState = false;
				this.ChangeState(this.m_ChangeState);
			}
			if (this.m_MenuState != null)
			{
				this.m_MenuState.PrevUpdate();
				this.m_MenuState.Update();
				this.m_MenuState.UpdatePhaseSec();
				// The target state and give parameters are read before Destroy; the actual switch
				// happens at the top of this block on the next frame.
				if (this.m_MenuState.IsReqChangeState() && this.m_MenuState.IsFinishState())
				{
					this.m_ChangeState = this.m_MenuState.GetChangeState();
					this.m_TempStateParam = this.GetGiveStateParam();
					this.m_ReqChangeState = true;
					this.m_MenuState.Destroy();
					this.m_MenuState = null;
				}
			}
			return;
		case MenuSceneMain.MenuSceneProc.Return:
			return;
		case MenuSceneMain.MenuSceneProc.ChangeDate:
			return;
		case MenuSceneMain.MenuSceneProc.ConnectError:
			return;
		case MenuSceneMain.MenuSceneProc.RestoreSuccess:
			return;
		case MenuSceneMain.MenuSceneProc.RestoreFailed:
			return;
		// Once the fade-out has completed, loads the scene chosen in m_ChangeScene.
		case MenuSceneMain.MenuSceneProc.Exit:
			if (this.IsMenuFadeOut())
			{
				this.ProcChangeScene(this.m_ChangeScene);
			}
			return;
		default:
			return;
		}
	}
	/// <summary>
	/// Maps a web-view parameter to a menu state. Unknown strings give None. "event" and "mission"
	/// both open Mission, but "event" also gives starting_page=event to the parent when one is
	/// passed.
	/// </summary>
	public static MenuSceneMain.MenuState GetWebviewNextState(string param, MenuSceneMain parent = null)
	{
		MenuSceneMain.MenuState result = MenuSceneMain.MenuState.None;
		switch (param)
		{
		case "event":
			if (parent != null)
			{
				parent.SetGiveStateParam("starting_page", "event");
			}
			result = MenuSceneMain.MenuState.Mission;
			break;
		case "mission":
			result = MenuSceneMain.MenuState.Mission;
			break;
		case "gasha":
			result = MenuSceneMain.MenuState.GachaTop;
			break;
		case "fusion":
			result = MenuSceneMain.MenuState.Trail_Combine;
			break;
		case "pilot":
			result = MenuSceneMain.MenuState.Pilot_Evolution;
			break;
		case "shop":
			result = MenuSceneMain.MenuState.ShopMenu;
			break;
		case "nanocube":
			result = MenuSceneMain.MenuState.Shop;
			break;
		case "serial":
			result = MenuSceneMain.MenuState.SerialCodeInput;
			break;
		case "friend_invite":
			result = MenuSceneMain.MenuState.InviteBonus;
			break;
		case "invite_code_input":
			result = MenuSceneMain.MenuState.InviteCodeInput;
			break;
		case "help":
			result = MenuSceneMain.MenuState.Help;
			break;
		case "produce":
			result = MenuSceneMain.MenuState.Trail_Develop;
			break;
		case "convert":
			result = MenuSceneMain.MenuState.Trail_ChangeParts;
			break;
		case "chip":
			result = MenuSceneMain.MenuState.Trail_EquipChip;
			break;
		case "raid_menutop":
			result = MenuSceneMain.MenuState.Raid_Top;
			break;
		case "raid_scorebonus":
			result = MenuSceneMain.MenuState.Raid_ScoreBonusList;
			break;
		case "raid_assistlist":
			result = MenuSceneMain.MenuState.Raid_HelpList;
			break;
		case "raid_report":
			result = MenuSceneMain.MenuState.Raid_ReportList;
			break;
		case "item_shop":
			result = MenuSceneMain.MenuState.ItemShop;
			break;
		}
		return result;
	}
	private void LogLoad()
	{
		LogManager.Load(false);
	}
	/// <summary>
	/// Saves logs with all flags set so nothing pending is lost at exit.
	/// </summary>
	private void OnApplicationQuit()
	{
		MenuSceneBase.PrintLog("OnApplicationQuit()");
		LogManager.Save(true, true, true);
	}
	/// <summary>
	/// Pausing suspends the game timer and saves logs. Resuming restarts the timer and reloads
	/// logs, in the same order as Awake's LogLoad.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			MenuSceneBase.PrintLog("OnApplicationPause() Close");
			GameTimer.OnSuspend();
			LogManager.Save(true, true, true);
		}
		else
		{
			MenuSceneBase.PrintLog("OnApplicationPause() ReStart");
			GameTimer.OnResume();
			this.LogLoad();
		}
	}
	private void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		Debug.Log("MenuSceneMain:OnDestroy()");
	}
	private enum BgType
	{
		NORMAL = 0,
		RAID = 1,
		PVP = 2
	}
	public enum ChangeScene
	{
		None = -1,
		Quest = 0,
		Debug = 1
	}
	public enum MenuFadeColor
	{
		Black = 0,
		White = 1
	}
	private enum MenuSceneProc
	{
		Init = 0,
		Main = 1,
		Return = 2,
		ChangeDate = 3,
		ConnectError = 4,
		Maintenance = 5,
		RestoreSuccess = 6,
		RestoreFailed = 7,
		Exit = 8
	}
	/// <summary>
	/// Numeric values matter: Start accepts only values below Max (69), and Update logs the numeric
	/// value of the current state.
	/// </summary>
	public enum MenuState
	{
		None = -1,
		Logo = 0,
		Title = 1,
		Home = 2,
		Unit = 3,
		Unit_Party = 4,
		Unit_PartySelect = 5,
		Pilot_Evolution = 6,
		Trail_Combine = 7,
		Trail_Develop = 8,
		Trail_ChangeParts = 9,
		Trail_EquipChip = 10,
		Trail_Box = 11,
		Trail_Sell = 12,
		Mission = 13,
		Etc = 14,
		Shop = 15,
		ShopMenu = 16,
		Option = 17,
		SerialCodeInput = 18,
		PresentBox = 19,
		InviteCodeInput = 20,
		PilotZukan = 21,
		RoboZukan = 22,
		NameEdit = 23,
		MyStatus = 24,
		Parental = 25,
		ModelChange = 26,
		Story = 27,
		PartySetting = 28,
		BattleSetting = 29,
		Result = 30,
		LoginBonus = 31,
		GachaTop = 32,
		Gacha = 33,
		GachaDetail = 34,
		GachaList = 35,
		TutorialGachaTop = 36,
		ResourceDownload = 37,
		InfoNotice = 38,
		OptionNotice = 39,
		Help = 40,
		Register = 41,
		Copyright = 42,
		DataInit = 43,
		BirthdayInput = 44,
		Opening = 45,
		StateTutorial = 46,
		InviteBonus = 47,
		RegisterAgreement = 48,
		Raid_Top = 49,
		Raid_HelpList = 50,
		Raid_ReportList = 51,
		Raid_ScoreBonusList = 52,
		Raid_Encount = 53,
		Raid_Result = 54,
		Pvp_Ranking = 55,
		Pvp_ScoreBonusList = 56,
		Pvp_Top = 57,
		Pvp_Result = 58,
		Pvp_Chat = 59,
		Pvp_Matching = 60,
		AutoBattle = 61,
		UseItem = 62,
		ItemShop = 63,
		FriendTop = 64,
		FriendList = 65,
		FriendRequestList = 66,
		FriendSearch = 67,
		GachaSubPage = 68,
		Max = 69,

		// Names some states request that no state class here handles; they sit after Max.
		Pvp_Matching_Start = 81,
		ShopLimited = 89,
	}
}
