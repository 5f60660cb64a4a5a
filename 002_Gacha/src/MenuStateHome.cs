/*
 * Runs the home menu screen as one phase-driven state of the parent menu scene. Init builds the
 * fixed scene graph (pilot window, robot model, status views, web view) and fades in, then Update
 * drives the Phase enum: it fetches the home and event banner lists from the server, counts
 * asynchronous texture loads until all have reported, builds the banners and corner icons, and
 * tweens everything in. In WAIT it reads input for robot rotation, the swipeable top banner
 * carousel and the rotating event panel. Sprite touch callbacks and banner selection set
 * m_NextState and call StateOut, which tweens everything out and then asks the parent for the next
 * state. Banner swipes and robot drags share one set of touch-position fields.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class MenuStateHome : MenuStateBase
{
	/// <summary>
	/// One banner entry parsed from the server response. imageName is both the asset requested in
	/// LoadStart and the key used to match the loaded texture back to the entry.
	/// </summary>
	private class BannerList
	{
		/// <summary>
		/// Stays empty when the response has no banner_id; it is only passed to the selection log.
		/// </summary>
		public string bannerId = string.Empty;

		public string imageName = string.Empty;

		/// <summary>
		/// Destination string read from jump_to; SelectBanner parses it as an openurl: or webview:
		/// address or as a slash-separated menu path.
		/// </summary>
		public string nextState = string.Empty;

		/// <summary>
		/// Filled by a LoadStart callback; stays null for entries whose load failed.
		/// </summary>
		public Texture tex;

		/// <summary>
		/// Caption for event panels only; empty or "-1" hides the text.
		/// </summary>
		public string viewText = string.Empty;
	}

	/// <summary>
	/// The image plate and caption that together make up one slot in the event panel.
	/// </summary>
	private class OpenEventBanner
	{
		public MenuPlane bannerImg;

		public MenuText text;
	}

	/// <summary>
	/// Phases of the home state machine. SetPhase and GetPhase store them as ints, so the order of
	/// the members sets the stored values.
	/// </summary>
	private enum Phase
	{
		CONNECT,
		LOAD,
		IN,
		WAIT,
		STATUS_INIT,
		STATUS,
		BANNER_MOVE,
		OUT_START,
		OUT,
		ERROR,
		DIALOG,
		WEBVIEW,
		RETURN_TITLE,
        RAID_HELP_REQUEST,
		END
	}

	/// <summary>
	/// Collision names registered with TouchCollisionManager. The touch handlers tell sprites apart
	/// by these names, so a name changed here must also change at every literal comparison.
	/// </summary>
	private const string COL_NAME_PRESENT = "home_col_presentbox";

	private const string COL_NAME_NOTICE = "home_col_notice";

	private const string COL_NAME_BANNER = "home_col_banner";

	private const string COL_NAME_ROBOANGLE = "home_col_roboangle";

	private const string COL_NAME_RIGHTBTN = "home_col_right_btn";

	private const string COL_NAME_LEFTBTN = "home_col_left_btn";

	private const string COL_NAME_STATUS_PILOT = "home_col_status_pilot";

	private const string COL_NAME_STATUS_ROBO = "home_col_status_robo";

	private const string COL_NAME_EVENT_AREA = "home_col_event_area";

	private const int YPOS_ADJUST = -50;

	private const int TOPICON_YPOS = 45;

	private const int ROBO_XPOS = -40;

	private const int ROBO_YPOS = -115;

	private const int ROBO_ZPOS = 700;

	private const int BANNER_XPOS = 0;

	private const int BANNER_YPOS = 270;

	private const int BANNER_ZPOS = 0;

	private const int BANNER_SIZE_W = 512;

	private const int BANNER_SIZE_H = 128;

	/// <summary>
	/// Horizontal gap between neighbouring banner plates; the carousel code writes the value 600
	/// directly wherever it places or slides plates.
	/// </summary>
	private const int BANNER_OFFSET_W = 600;

	private const float BANNER_SLIDE_SPEED = 0.3f;

	private const int BANNER_OBJ_MAX = 3;

	/// <summary>
	/// Number of past touch positions kept for flick detection, the length of m_TouchOldPos.
	/// </summary>
	private const int TOUCH_OLD_NUM = 3;

	private const int EVENT_XPOS = -160;

	private const int EVENT_YPOS = -355;

	private const int EVENT_SIZE_W = 256;

	private const int EVENT_SIZE_H = 256;

	private const int EVENT_OBJ_MAX = 1;

	private const float EVENT_CHANGE_SEC = 10f;

	private const int TOPICON_CLOSE_XPOS = 300;

	private const int BANNER_CLOSE_YPOS = 550;

	private const int EVENT_CLOSE_XPOS = -500;

	/// <summary>
	/// Seconds a top banner is shown before WAIT slides to the next one; the WAIT case compares
	/// against 4 directly.
	/// </summary>
	private const float BANNER_CHANGE_SEC = 4f;

	/// <summary>
	/// Pilot texture plus its mask, the fixed part of the load count that LoadCheck waits for.
	/// </summary>
	private const int LOAD_OBJ_NUM = 2;

	/// <summary>
	/// Seconds LoadCheck waits before it shows the loading indicator.
	/// </summary>
	private const float LOADING_WAIT_SEC = 0.2f;

	/// <summary>
	/// Parent of every object this state creates; Destroy removes it and, with it, all of its
	/// children.
	/// </summary>
	private GameObject m_Root;

	private GameObject m_Main;

	/// <summary>
	/// Holder for the corner icons. It starts at x = 300 so the IN tween can slide it to 0, and
	/// OUT_START slides it back.
	/// </summary>
	private GameObject m_TopIcon;

	private GameObject m_BannerArea;

	/// <summary>
	/// Moves the three banner plates as one piece while a drag, slide or tween is running;
	/// SetBannerIdx puts it back at the origin.
	/// </summary>
	private GameObject m_BannerObj;

	/// <summary>
	/// Exactly three plates once built: index 0 shows the previous banner, 1 the current one and 2
	/// the next, at x = -600, 0 and 600.
	/// </summary>
	private List<MenuPlane> m_BannerPlateList = new List<MenuPlane>();

	private List<BannerList> m_BannerList = new List<BannerList>();

	private MenuRoboModel m_RoboObj;

	private Vector2 m_TouchStartPos;

	private Vector2 m_TouchLastPos;

	/// <summary>
	/// Touch history with index 0 the newest. The difference between the last position and entry 2
	/// gives the movement over the last three frames, used as the flick distance.
	/// </summary>
	private Vector2[] m_TouchOldPos = new Vector2[3];

	/// <summary>
	/// True while a finger that started on the banner collision is down.
	/// </summary>
	private bool m_BannerTouchFlg;

	/// <summary>
	/// Stays true while the finger has moved no more than 10 px from where it started; a release
	/// with it set counts as a tap on the banner.
	/// </summary>
	private bool m_BannerClickFlg;

	private int m_BannerIdx;

	/// <summary>
	/// Copied from m_BannerList.Count in CreateBannerObject. At 0 the carousel code does nothing,
	/// and at 1 it never slides.
	/// </summary>
	private int m_BannerMax;

	/// <summary>
	/// Seconds the current banner has been shown; every touch, slide or index change resets it.
	/// </summary>
	private float m_BannerViewTimer;

	private List<MenuSprite> m_BannerIdxMark = new List<MenuSprite>();

	private MenuPlane m_PilotImage;

	private MenuSprite m_PilotAnim;

	private MenuSprite m_PilotWaku;

	private MenuSprite m_RoboBG;

	/// <summary>
	/// Pilot in the first slot of the active team; null when none is found, and then the pilot
	/// status view cannot open.
	/// </summary>
	private T_user_has_pilot m_ViewPilotData;

	private T_user_has_robot m_ViewRoboData;

	private Texture m_PilotTex;

	private Texture m_PilotTexMask;

	private string m_PilotTexName;

	private MenuSprite m_BtnPresentBox;

	private MenuSprite m_BtnNotice;

	private MenuSprite m_RightBtn;

	private MenuSprite m_LeftBtn;

    private RaidInfomation.HomeIcon m_RaidHomeIcon;

    private RaidInfomation.NewHelpRequestDialog m_RaidNewHelpRequest;

	/// <summary>
	/// Target menu state, read as a MenuSceneMain.MenuState in OUT; -1 means finish without asking
	/// for a change.
	/// </summary>
	private int m_NextState;

	/// <summary>
	/// Robot yaw in degrees, kept in [0, 360) by adding 360 before each modulo.
	/// </summary>
	private float m_Angle;

	private bool m_RoboTouchFlg;

	/// <summary>
	/// Degrees per frame the robot keeps turning after release; it shrinks by 4% per frame.
	/// </summary>
	private float m_AngleTrans;

	/// <summary>
	/// Pixels per frame of the banner slide after release; 0 means no slide is running.
	/// </summary>
	private float m_MoveTrans;

	/// <summary>
	/// True when the running slide returns the banner to x = 0 instead of moving to the next page.
	/// </summary>
	private bool m_MoveTransReturn;

	/// <summary>
	/// Chooses which status view STATUS_INIT opens and which one STATUS waits on.
	/// </summary>
	private bool m_ViewStatusIsPilot;

	private StatusViewPilot m_StatusPilot;

	private StatusViewRobo m_StatusRobo;

	/// <summary>
	/// Set when a touch begins on the robot window and cleared once the finger moves, so only a tap
	/// without a drag opens the robot status.
	/// </summary>
	private bool m_PressRobo;

	private bool m_IsResourceError;



	/// <summary>
	/// Count of load callbacks that have fired, successful or not; LoadCheck compares it with the
	/// number of requests.
	/// </summary>
	private int m_IsLoaded;

	/// <summary>
	/// Seconds spent in LOAD; -1 marks that the loading indicator has already been shown.
	/// </summary>
	private float m_LoadingTime;

	private MenuWebViewWindow m_Webview;

	private ShortHelp m_ShortHelp;

	private string m_ShortHelpStr;

	private GameObject m_EventObj;

	private MenuSprite m_OpenEventAnim;

	/// <summary>
	/// Index into m_EventList currently shown; -1 until UpdateEventArea first runs with events
	/// present.
	/// </summary>
	private int m_EventIdx;

	/// <summary>
	/// Seconds the current event has been shown; it stops advancing while the panel is pressed.
	/// </summary>
	private float m_EventAreaViewTime;

	private bool m_EventAreaTouchFlg;

	private List<OpenEventBanner> m_EventPlateList = new List<OpenEventBanner>();

	private List<BannerList> m_EventList = new List<BannerList>();

	public MenuStateHome(MenuSceneMain parent)
		: base(parent)
	{
	}

	~MenuStateHome()
	{
	}

	/// <summary>
	/// Resets every flag and index, because the same instance can be entered again, then builds the
	/// scene before starting the fade and BGM.
	/// </summary>
	public override void Init()
	{
		this.m_NextState = -1;
		this.m_BannerIdx = 0;
		this.m_BannerTouchFlg = false;
		this.m_BannerClickFlg = false;
		this.m_Angle = 0f;
		this.m_RoboTouchFlg = false;
		this.m_AngleTrans = 0f;
		this.m_MoveTrans = 0f;
		this.m_MoveTransReturn = false;
		this.m_ViewPilotData = null;
		this.m_ViewRoboData = null;
		this.m_ViewStatusIsPilot = false;
		this.m_PressRobo = false;
		// -1 makes the first UpdateEventArea call show event 0 right away.
		this.m_EventIdx = -1;
		this.m_EventAreaViewTime = 0f;
		this.m_EventAreaTouchFlg = false;
		this.m_ParentScene.SetReturnObjRenderEnable(false);
		this.m_ShortHelpStr = string.Empty;
		this.Load();
		this.m_ParentScene.MenuFadeIn(0.2f, 0f);
		SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_013, true);
	}

	/// <summary>
	/// Builds the objects that do not depend on the server response: the web view, the pilot and
	/// robot windows, the robot model and both status views. Banners and icons are built later, in
	/// CreateBannerObject and CreateIconObj, once the response and textures are in.
	/// </summary>
	private void Load()
	{
		this.m_Root = new GameObject("State_Home");
		this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
		// The web view lives under m_Root and is moved to the Top layer so it draws over the rest
		// of the menu.
		this.m_Webview = MenuWebViewWindow.CreateObject(this.m_Root, WebViewCallBack, MenuWebViewWindow.TYPE.FULLMENU);
		UtilityFunc.SetLayerRecursively(this.m_Webview.gameObject, LayerMask.NameToLayer("Top"));
		this.m_Main = new GameObject("Main");
		this.m_Main.transform.parent = this.m_Root.transform;
		this.m_Main.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_TopIcon = new GameObject("_TopIcon");
		this.m_TopIcon.transform.parent = this.m_Main.transform;
		this.m_TopIcon.transform.localPosition = new Vector3(300f, 0f, 0f);
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetCategory(CircleMenu.Category.HOME);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.HOME);
		// Holder for the 2D window sprites. The pilot image, animation and frame sort by z:
		// animation at -800, image at -810, frame at -820.
		GameObject gameObject = new GameObject("_2D");
		gameObject.transform.parent = this.m_Main.transform;
		gameObject.transform.localPosition = new Vector3(-319f, 568f, 750f);
		this.m_RoboBG = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_RoboBG.transform.parent = gameObject.transform;
		this.m_RoboBG.transform.localPosition = new Vector3(0f, 0f, 700f);
		this.m_RoboBG.SetPlayAtStart(false);
		this.m_RoboBG.ChangeAnime("ssa/Menu/Home/assets/window_anime_1_ssa", 1);
		// Both window sprites share the status touch handlers; the handlers tell them apart by
		// collision name.
		this.m_RoboBG.CreateCollision("home_col_status_robo", new Vector2(-70f, 0f));
		this.m_RoboBG.m_TouchBeganProc = TouchBeganProc_Status;
		this.m_RoboBG.m_TouchEndedProc = TouchEndedProc_Status;
		TouchCollisionManager.Instance.SetSize("home_col_status_robo", new Vector2(350f, 350f));
		this.m_PilotAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_PilotAnim.transform.parent = gameObject.transform;
		this.m_PilotAnim.transform.localPosition = new Vector3(0f, 0f, -800f);
		this.m_PilotAnim.SetPlayAtStart(false);
		this.m_PilotAnim.ChangeAnime("ssa/Menu/Home/assets/window_chr_anime_1_ssa", 1);
		this.m_PilotAnim.CreateCollision("home_col_status_pilot", new Vector2(-200f, 0f));
		this.m_PilotAnim.m_TouchBeganProc = TouchBeganProc_Status;
		this.m_PilotAnim.m_TouchEndedProc = TouchEndedProc_Status;
		this.m_PilotWaku = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_PilotWaku.transform.parent = gameObject.transform;
		this.m_PilotWaku.transform.localPosition = new Vector3(0f, 0f, -820f);
		this.m_PilotWaku.SetPlayAtStart(false);
		this.m_PilotWaku.ChangeAnime("ssa/Menu/Home/assets/window_chr_waku_anime_1_ssa", 1);
		this.m_PilotTexName = string.Empty;
		// Uses slot 0 of the active team, whose index is stored as a string and parsed here.
		int userPilotId = PartyUnitManager.data.GetUserPilotId(int.Parse(PartyUnitManager.active_team_index), 0);
		T_user_has_pilot t_user_has_pilot = UserHasPilotManager.Get(userPilotId);
		// With no pilot, m_PilotTexName stays empty and m_ViewPilotData stays null, so taps on the
		// pilot window are ignored later.
		if (t_user_has_pilot != null)
		{
			this.m_ViewPilotData = t_user_has_pilot;
			M_pilot_rarity pilot = PilotTable.Get(t_user_has_pilot.pilot_id, t_user_has_pilot.rarity);
			this.m_PilotTexName = pilot.thumb_image_id;
		}
		this.m_PilotImage = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
		this.m_PilotImage.transform.parent = gameObject.transform;
		this.m_PilotImage.transform.localPosition = new Vector3(800f, -750f, 0f);
		this.m_PilotImage.SetRenderEnable(false);
        this.m_RaidHomeIcon = null;
		// -1 is passed to the robot model when the active team has no robot.
		int id = -1;
		int userTrailKriegerId = PartyUnitManager.data.GetUserTrailKriegerId(int.Parse(PartyUnitManager.active_team_index), 0);
		T_user_has_robot t_user_has_robot = UserHasTrailKriegerManager.Get(userTrailKriegerId);
		if (t_user_has_robot != null)
		{
			this.m_ViewRoboData = t_user_has_robot;
			id = int.Parse(t_user_has_robot.trail_id);
		}
		this.m_RoboObj = MenuRoboModel.Create(this.m_Main);
		this.m_RoboObj.SetPosition(new Vector3(-40f, -115f, 700f));
		this.m_RoboObj.SetID(id);
		this.m_RoboObj.SetSize(120f);
		this.m_RoboObj.SetAngle(this.m_Angle);
		this.m_RoboObj.SetIsWaitMotion(true);
		// A 640 × 450 rectangle around the model takes the horizontal drags that
		// UpdateRoboModelRotate turns into rotation.
		TouchCollisionManager.Instance.CreateCollisionRect(this.m_RoboObj.gameObject, "home_col_roboangle", new Vector2(0f, 50f), new Vector2(640f, 450f));
		// Hidden until the IN phase plays the pop-in tween.
		this.m_RoboObj.SetVisible(false);
		this.m_StatusPilot = StatusViewPilot.Create(this.m_ParentScene, this.m_Root, "StatusPilot");
		this.m_StatusRobo = StatusViewRobo.Create(this.m_ParentScene, this.m_Root, "StatusRobo", true);
		// The circle menu stays disabled until WAIT starts, so no navigation happens while data is
		// loading.
		CircleMenu.Instance.SetEnable(false);
	}

	/// <summary>
	/// Builds the corner icons and the short help bar after loading. m_ShortHelpStr must already be
	/// set by the LOAD phase, or the help bar is skipped.
	/// </summary>
	private void CreateIconObj()
	{
		float iconOffsetY = 0f;
        // When the raid is open, its icon takes the top slot and the notice and present icons move
        // down 150 units; for example, the notice icon goes from y = 45 to -105.
        if (RaidStatusManager.IsRaidOpen())
        {
            iconOffsetY = -150f;
            this.m_RaidHomeIcon = RaidInfomation.HomeIcon.Create(this.m_TopIcon);
            this.m_RaidHomeIcon.transform.localPosition = new Vector3(215f, -5f, 0f);
        }
		this.m_BtnNotice = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_BtnNotice.name = "Icon_Notice";
		this.m_BtnNotice.transform.parent = this.m_TopIcon.transform;
		this.m_BtnNotice.transform.localPosition = new Vector3(240f, 45f + iconOffsetY, 0f);
		this.m_BtnNotice.SetPlayAtStart(false);
		this.m_BtnNotice.ChangeAnime("ssa/Menu/Home/assets/icon_info_ssa", 1);
		this.m_BtnNotice.Stop(0);
		this.m_BtnNotice.CreateCollision("home_col_notice");
		this.m_BtnNotice.m_TouchBeganProc = TouchBeganProc;
		this.m_BtnNotice.m_TouchEndedProc = TouchEndedProc;
		// The new-mark badge is only added when the user status reports unread notices.
		if (UserStatusManager.Get().notice_new)
		{
			MenuSprite noticeNewIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			noticeNewIcon.transform.parent = this.m_BtnNotice.transform;
			noticeNewIcon.transform.localPosition = new Vector3(-20f, 40f, -10f);
			noticeNewIcon.ChangeAnime("ssa/Dialog/assets/icon_new_anime_1_ssa", 0);
		}
		this.m_BtnPresentBox = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_BtnPresentBox.name = "Icon_PresentBox";
		this.m_BtnPresentBox.transform.parent = this.m_TopIcon.transform;
		this.m_BtnPresentBox.transform.localPosition = new Vector3(240f, -55f + iconOffsetY, 0f);
		this.m_BtnPresentBox.SetPlayAtStart(false);
		this.m_BtnPresentBox.ChangeAnime("ssa/Menu/Home/assets/icon_present_ssa", 1);
		this.m_BtnPresentBox.Stop(0);
		this.m_BtnPresentBox.CreateCollision("home_col_presentbox");
		this.m_BtnPresentBox.m_TouchBeganProc = TouchBeganProc;
		this.m_BtnPresentBox.m_TouchEndedProc = TouchEndedProc;
		// The count badge shows the present_num value as it is, with no upper cap.
		if (UserStatusManager.Get().present_num > 0)
		{
			MenuSprite presentCountBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			presentCountBase.gameObject.transform.parent = this.m_BtnPresentBox.transform;
			presentCountBase.gameObject.transform.localPosition = new Vector3(30f, 35f, -10f);
			presentCountBase.ChangeAnime("ssa/Dialog/assets/icon_num_bace_anime_1_ssa", 0);
			MenuText presentCountText = MenuSceneBase.InstantiateMenuText(presentCountBase.gameObject).GetComponent<MenuText>();
			presentCountText.gameObject.transform.localPosition = new Vector3(0f, 0f, -10f);
			presentCountText.SetAlignment(TextAlignment.Center);
			presentCountText.SetAnchor(TextAnchor.MiddleCenter);
			presentCountText.SetCharacterSize(9f);
			presentCountText.SetText(UserStatusManager.Get().present_num.ToString());
		}
		if (UserStatusManager.Get().present_new)
		{
			MenuSprite presentNewIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			presentNewIcon.transform.parent = this.m_BtnPresentBox.transform;
			presentNewIcon.transform.localPosition = new Vector3(-25f, 40f, -10f);
			presentNewIcon.ChangeAnime("ssa/Dialog/assets/icon_new_anime_1_ssa", 0);
		}
		// No help bar is created for an empty message, so the IN and OUT code checks m_ShortHelp
		// for null.
		if (this.m_ShortHelpStr != string.Empty)
		{
			this.m_ShortHelp = ShortHelp.Create(this.m_Root);
			this.m_ShortHelp.SetText(this.m_ShortHelpStr);
			this.m_ShortHelp.SetYPos(370f);
			this.m_ShortHelp.SetVisible(false);
			this.m_ShortHelp.SetMovingFlg(true);
		}
	}

	public override void ProcReturnBtn()
	{
	}

	/// <summary>
	/// Runs the phase machine once per frame. After the switch it places the pilot image for every
	/// phase, so the image follows the window animation even while the state is leaving.
	/// </summary>
	public override void Update()
	{
		switch ((Phase)GetPhase())
		{
		case Phase.CONNECT:
			// The request is only sent under IsInitPhase; the phase then stays CONNECT until the
			// callback moves it to LOAD or ERROR.
			if (!IsInitPhase())
			{
				break;
			}
			this.m_ParentScene.SetActiveConnecting(true);
			new ConnectGetHomeInfo(this.m_ParentScene, delegate(ConnectBase connect, ResponseData response)
			{
				this.m_ParentScene.SetActiveConnecting(false);
				if (response.result)
				{
					JsonData jsonData = JsonDataExtensions.ToObject(response.data);
					// A missing or empty body still leads to LoadStart with empty lists; the
					// screen then has no banners and no event panel.
					if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
					{
						JsonData homeBanners = jsonData.GetField("HomeBannerListData");
						if (homeBanners != null && homeBanners.GetJsonType() == JsonType.Array)
						{
							for (int i = 0; i < homeBanners.Count; i++)
							{
								JsonData homeBannerJson = homeBanners[i];
								if (homeBannerJson.GetJsonType() != JsonType.None)
								{
									JsonData bannerIdJson = homeBannerJson.GetField("banner_id");
									BannerList homeBanner = new BannerList();
									if (bannerIdJson != null)
									{
										homeBanner.bannerId = bannerIdJson.ToString();
									}
									JsonData imageIdJson = homeBannerJson.GetField("banner_image_id");
									if (imageIdJson != null)
									{
										homeBanner.imageName = imageIdJson.ToString();
									}
									JsonData jumpToJson = homeBannerJson.GetField("jump_to");
									if (jumpToJson != null)
									{
										homeBanner.nextState = jumpToJson.ToString();
									}
									// Entries with no image or with image "-1" are dropped, so
									// every kept entry has an asset to load.
									if (homeBanner.imageName != string.Empty && homeBanner.imageName != "-1")
									{
										this.m_BannerList.Add(homeBanner);
									}
								}
							}
						}
						JsonData eventBanners = jsonData.GetField("EventBannerListData");
						if (eventBanners != null && eventBanners.GetJsonType() == JsonType.Array)
						{
							for (int j = 0; j < eventBanners.Count; j++)
							{
								JsonData eventBannerJson = eventBanners[j];
								if (eventBannerJson.GetJsonType() != JsonType.None)
								{
									JsonData bannerIdJson = eventBannerJson.GetField("banner_id");
									BannerList eventBanner = new BannerList();
									if (bannerIdJson != null)
									{
										eventBanner.bannerId = bannerIdJson.ToString();
									}
									JsonData imageIdJson = eventBannerJson.GetField("banner_image_id");
									if (imageIdJson != null)
									{
										eventBanner.imageName = imageIdJson.ToString();
									}
									JsonData jumpToJson = eventBannerJson.GetField("jump_to");
									if (jumpToJson != null)
									{
										eventBanner.nextState = jumpToJson.ToString();
									}
									JsonData textJson = eventBannerJson.GetField("text");
									if (textJson != null)
									{
										eventBanner.viewText = textJson.ToString();
									}
									if (eventBanner.imageName != string.Empty && eventBanner.imageName != "-1")
									{
										this.m_EventList.Add(eventBanner);
									}
								}
							}
						}
					}
					this.LoadStart();
					this.SetPhase((int)Phase.LOAD);
				}
				else
				{
					// On failure, the retry button sets CONNECT again, which sends a fresh
					// request.
					this.SetPhase((int)Phase.ERROR);
					this.m_ParentScene.GetMenuMessageDialog().PlaySE();
					this.m_ParentScene.MessageDialogUseBG();
					this.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, delegate
					{
						this.SetPhase((int)Phase.CONNECT);
					});
				}
			});
			break;
		case Phase.LOAD:
			// LoadCheck returns true only once, when every texture and the robot model are ready;
			// on a load error it switches to ERROR itself.
			if (this.LoadCheck())
			{
				// The message has to be stored before CreateIconObj, which decides from it whether
				// to build the help bar.
				string message = ShortMessageManager.GetMessage("home");
				this.m_ShortHelpStr = message;
				this.CreateBannerObject();
				this.CreateIconObj();
				this.SetPhase((int)Phase.IN);
			}
			break;
		case Phase.IN:
			if (this.IsInitPhase())
			{
				// All of the slides share StateChangeSec as their length, and the phase waits that
				// long before WAIT.
				iTween.MoveTo(this.m_TopIcon, iTween.Hash("x", 0, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
				if (this.m_BannerArea)
				{
					iTween.MoveTo(this.m_BannerArea, iTween.Hash("y", 270, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
				}
				if (this.m_EventObj)
				{
					iTween.MoveTo(this.m_EventObj, iTween.Hash("x", -160, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
				}
				this.m_RoboObj.SetVisible(true);
				this.m_RoboObj.SetWaitMotion();
				// The robot pops in: it starts at y = -15 with x-scale 0, then after a 0.1 s delay
				// it grows to full width and drops to y = -115 over 0.2 s.
				this.m_RoboObj.SetPosition(new Vector3(-40f, -15f, 700f));
				this.m_RoboObj.transform.localScale = new Vector3(0f, 1.3f, 1f);
				iTween.MoveTo(this.m_RoboObj.gameObject, iTween.Hash("y", -115, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f, "delay", 0.1f));
				iTween.ScaleTo(this.m_RoboObj.gameObject, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f, "delay", 0.1f));
				this.m_PilotImage.SetRenderEnable(true);
				this.m_RoboBG.Play(0, -1, false);
				this.m_PilotAnim.Play(0, -1, false);
				this.m_PilotWaku.Play(0, -1, false);
				if (this.m_ShortHelp != null)
				{
					this.m_ShortHelp.SetMovingFlg(true);
					this.m_ShortHelp.SetVisible(true);
					this.ListItemIn(this.m_ShortHelp.gameObject, 1, DIR.LEFT, StateChangeSec);
					this.m_ShortHelp.UpdateView();
				}
			}
			else if (this.GetPhaseSec() > StateChangeSec)
			{
				// WAIT is set first; if a new raid help request is pending, the phase is replaced
				// at once by RAID_HELP_REQUEST.
				this.SetPhase((int)Phase.WAIT);

                // レイドの新規救援依頼ダイアログチェック
                if (RaidStatusManager.IsRaidOpen())
                {
                    if (RaidStatusManager.Player.m_IsNewHelpDialog)
                    {
                        // The flag is cleared before the dialog opens, so the dialog shows once
                        // per pending request.
                        RaidStatusManager.Player.m_IsNewHelpDialog = false;
                        LogManager.AddLog(LogFormat.RaidNewHelpDialog());
                        this.SetPhase((int)Phase.RAID_HELP_REQUEST);
                        this.m_RaidNewHelpRequest = RaidInfomation.NewHelpRequestDialog.Create(this.m_Root);
                        this.m_RaidNewHelpRequest.OpenDialogWindow(0.2f);
                        this.m_ParentScene.SetButtonEnable(false);
                        CircleMenu.Instance.SetEnable(false);
                    }
                }
			}
			break;
        case Phase.RAID_HELP_REQUEST:
            // Buttons and the circle menu stay disabled until the dialog closes. Only the
            // GoHelpList choice leaves the home state; any other close returns to WAIT.
            if (this.m_RaidNewHelpRequest.IsClose())
            {
                if (this.m_RaidNewHelpRequest.GetCloseEvent() == RaidInfomation.NewHelpRequestDialog.CloseEvent.GoHelpList)
                {
                    this.m_NextState = 50;
                    this.StateOut();
                }
                else
                {
                    this.SetPhase((int)Phase.WAIT);
                    this.m_ParentScene.SetButtonEnable(true);
                    CircleMenu.Instance.SetEnable(true);
                }
            }
            break;
		case Phase.WAIT:
			if (this.IsInitPhase())
			{
				// Buttons are turned back on when WAIT is entered, so the phases that disabled
				// them (raid dialog, web view) do not need to.
				this.m_ParentScene.SetButtonEnable(true);
				CircleMenu.Instance.SetEnable(true);
                if (m_RaidHomeIcon)
                {
                    this.m_RaidHomeIcon.ResetTouch();
                }
			}
            // A tap on the raid icon leaves for a fixed numeric target and skips the rest of the
            // frame.
            if (this.m_RaidHomeIcon && this.m_RaidHomeIcon.IsTouch())
            {
                this.m_NextState = 49;
                this.StateOut();
                return;
            }
            // Escape is ignored during the tutorial. Otherwise it opens a yes/no dialog: yes fades
            // out and goes to RETURN_TITLE, no returns to WAIT.
            if (Input.GetKeyDown(KeyCode.Escape) && !this.m_ParentScene.IsTutorialNow())
			{
				this.SetPhase((int)Phase.DIALOG);
				this.m_ParentScene.MessageDialogUseBG();
				this.m_ParentScene.DispMessageDialog("タイトルにもどりますか？", MenuMessageDialog.Type.YesNo, delegate(bool isYes)
				{
					if (isYes)
					{
						this.SetPhase((int)Phase.RETURN_TITLE);
						this.m_ParentScene.FullFadeOut(0.2f, 0f);
					}
					else
					{
						this.SetPhase((int)Phase.WAIT);
					}
				});
			}
			else
			{
				this.UpdateRoboModelRotate();
				// Auto-advance only runs with two or more banners. When the timer passes 4 s it
				// starts a rightward slide, and the break skips the banner and event updates for
				// that frame.
				if (this.m_BannerMax > 1)
				{
					if (this.m_BannerViewTimer > 4f)
					{
						this.SetPhase((int)Phase.BANNER_MOVE);
						this.SetBannerMove(true);
						break;
					}
					this.m_BannerViewTimer += Time.deltaTime;
				}
				this.UpdateTopBanner();
				this.UpdateEventArea();
			}
			break;
		case Phase.STATUS_INIT:
			// Waits for the fade-out started in TouchEndedProc_Status to finish, so the status
			// view appears behind a black screen.
			if (this.m_ParentScene.IsMenuFade())
			{
				break;
			}
			if (this.m_ViewStatusIsPilot)
			{
				this.ViewStatusPilot();
			}
			else
			{
				this.ViewStatusRobo();
			}
			// The home layout is hidden while the status view is up and shown again in STATUS once
			// the view reports it is finished.
			this.m_Main.SetActive(false);
			CircleMenu.Instance.SetEnable(false);
			this.SetPhase((int)Phase.STATUS);
			break;
		case Phase.STATUS:
			if ((this.m_ViewStatusIsPilot && !this.m_StatusPilot.IsFinished()) || (!this.m_ViewStatusIsPilot && !this.m_StatusRobo.IsFinished()))
			{
				break;
			}
			this.SetPhase((int)Phase.WAIT);
			this.m_ParentScene.FullFadeIn(0.1f, 0f);
			this.m_Main.SetActive(true);
			this.m_RoboObj.SetWaitMotion();
			this.m_ParentScene.SetButtonEnable(true);
			CircleMenu.Instance.SetEnable(true);
			break;
		case Phase.WEBVIEW:
			if (this.IsInitPhase())
			{
				this.m_ParentScene.SetButtonEnable(false);
				CircleMenu.Instance.SetEnable(false);
				// The URL was set by SelectBanner before the phase changed. The phase then waits
				// for the view to close, either by the user or through WebViewCallBack.
				this.m_Webview.Open();
			}
			if (!this.m_Webview.IsClose())
			{
				break;
			}
			this.SetPhase((int)Phase.WAIT);
			break;
		case Phase.BANNER_MOVE:
			// The robot can still be spun while the banner tween runs.
			this.UpdateRoboModelRotate();
			// 0.3 s matches the length of the MoveAdd tween in SetBannerMove. SetBannerIdx then
			// snaps the plates back to the origin with the already updated index showing in the
			// middle.
			if (this.GetPhaseSec() > 0.3f)
			{
				this.SetBannerIdx(this.m_BannerIdx);
				this.SetPhase((int)Phase.WAIT);
			}
			break;
		// Runs for a single frame: it starts the exit tweens, which mirror the IN positions, and
		// moves on to OUT.
		case Phase.OUT_START:
			iTween.MoveTo(this.m_TopIcon, iTween.Hash("x", 300, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
			if (this.m_BannerArea)
			{
				iTween.MoveTo(this.m_BannerArea, iTween.Hash("y", 550, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
			}
			if (this.m_EventObj)
			{
				iTween.MoveTo(this.m_EventObj, iTween.Hash("x", -500, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
			}
			iTween.MoveTo(this.m_RoboObj.gameObject, iTween.Hash("y", -15, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f));
			iTween.ScaleTo(this.m_RoboObj.gameObject, iTween.Hash("x", 0, "y", 1.3f, "z", 0, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f));
			this.m_RoboBG.Play(4, 0, false);
			this.m_PilotAnim.Play(4, 0, false);
			this.m_PilotWaku.Play(4, 0, false);
			if (this.m_ShortHelp != null)
			{
				this.m_ShortHelp.SetText(string.Empty);
				this.ListItemOut(this.m_ShortHelp.gameObject, 1, DIR.LEFT, StateChangeSec, false, true);
			}
			this.SetPhase((int)Phase.OUT);
			break;
		case Phase.OUT:
			// Waits for the exit tweens. A -1 target finishes the state without requesting another
			// one.
			if (this.GetPhaseSec() > StateChangeSec)
			{
				if (this.m_NextState != -1)
				{
					this.ReqChangeState((MenuSceneMain.MenuState)this.m_NextState);
				}
				this.SetFinishState(true);
				this.SetPhase((int)Phase.END);
			}
			break;
		case Phase.RETURN_TITLE:
			if (this.m_ParentScene.IsMenuFade())
			{
				break;
			}
			this.ReqChangeState(MenuSceneMain.MenuState.Title);
			this.SetFinishState(true);
			this.SetPhase((int)Phase.END);
			break;
		}
		// Copies the position and scale of the animation part "Chara_null" at the current frame
		// onto the pilot image. The y value is negated, and z = -810 keeps the image between the
		// animation and its frame.
		SsPartRes partsRes = this.m_PilotAnim.GetPartsRes("Chara_null");
		int frame = (int)this.m_PilotAnim.GetFrame();
		float x = partsRes.PosX(frame);
		float y = partsRes.PosY(frame);
		float x2 = partsRes.ScaleX(frame);
		float y2 = partsRes.ScaleY(frame);
		this.m_PilotImage.transform.localPosition = new Vector3(x, 0f - y, -810f);
		this.m_PilotImage.transform.localScale = new Vector3(x2, y2, 1f);
	}

	/// <summary>
	/// Every exit path goes through here; the target state must be in m_NextState before the call.
	/// </summary>
	public override void StateOut()
	{
		this.SetPhase((int)Phase.OUT_START);
	}

	/// <summary>
	/// Destroying the root also removes the banners, icons, web view, robot model and status views,
	/// because they are all parented under it.
	/// </summary>
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(this.m_Root);
		this.m_Root = null;
	}

	/// <summary>
	/// Only the robot window records a press; the pilot window opens on release alone.
	/// </summary>
	private void TouchBeganProc_Status(MenuSpriteBase sprite)
	{
		if (this.GetPhase() == (int)Phase.WAIT && sprite.GetCollisionName() == "home_col_status_robo")
		{
			this.m_PressRobo = true;
		}
	}

	/// <summary>
	/// Opens a status view on a completed tap in WAIT. For the robot window, the press must have
	/// begun there and must not have turned into a drag; for either window, a view opens only when
	/// the matching pilot or robot data was found in Load.
	/// </summary>
	private void TouchEndedProc_Status(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetPhase() != (int)Phase.WAIT || state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		string collisionName = sprite.GetCollisionName();
		// This is set before the early returns below; it is only read after the phase changes,
		// which happens only if all checks pass.
		this.m_ViewStatusIsPilot = (collisionName == "home_col_status_pilot");
		if (collisionName == "home_col_status_robo" && !this.m_PressRobo)
		{
			return;
		}
		this.m_PressRobo = false;
		if ((this.m_ViewStatusIsPilot && this.m_ViewPilotData == null) || (!this.m_ViewStatusIsPilot && this.m_ViewRoboData == null))
		{
			return;
		}
		SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		this.m_ParentScene.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
		this.m_ParentScene.FullFadeOut(0.1f, 0f);
		// STATUS_INIT then waits for this fade to end before it shows the view.
		this.SetPhase((int)Phase.STATUS_INIT);
		if (this.m_ViewStatusIsPilot)
		{
			LogManager.AddLog(LogFormat.ResultsPointId("38", string.Empty));
		}
		else
		{
			LogManager.AddLog(LogFormat.ResultsPointId("37", string.Empty));
		}
	}

	/// <summary>
	/// Press feedback for the icons and arrows in WAIT: arrows play frames 10 to 14, icons 10 to
	/// 13, and any other sprite is scaled to 1.1.
	/// </summary>
	private void TouchBeganProc(MenuSpriteBase sprite)
	{
		if (this.GetPhase() != (int)Phase.WAIT)
		{
			return;
		}
		string collisionName = sprite.GetCollisionName();
		switch (collisionName)
		{
		default:
			sprite.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			break;
		case "home_col_right_btn":
		case "home_col_left_btn":
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(10, 14, false);
			break;
		}
		case "home_col_presentbox":
		case "home_col_notice":
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(10, 13, false);
			break;
		}
		}
	}

	/// <summary>
	/// Undoes the press feedback for any end state, but acts only on TouchState.Ended. The present
	/// and notice icons store a numeric target and leave; the arrows start a banner slide and stay
	/// in the home state.
	/// </summary>
	private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetPhase() != (int)Phase.WAIT)
		{
			return;
		}
		string collisionName = sprite.GetCollisionName();
		switch (collisionName)
		{
		default:
			sprite.transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		case "home_col_right_btn":
		case "home_col_left_btn":
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(15, 19, false);
			break;
		}
		case "home_col_presentbox":
		case "home_col_notice":
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(14, 19, false);
			break;
		}
		}
		// Any other end state, for example a touch that left the collision, just restores the
		// look.
		if (state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		switch (collisionName)
		{
		case "home_col_presentbox":
			this.m_NextState = 19;
			LogManager.AddLog(LogFormat.ResultsPointId("36", string.Empty));
			break;
		case "home_col_notice":
			this.m_NextState = 39;
			LogManager.AddLog(LogFormat.ResultsPointId("35", string.Empty));
			break;
		case "home_col_right_btn":
		case "home_col_left_btn":
			this.SetPhase((int)Phase.BANNER_MOVE);
			this.SetBannerMove(collisionName == "home_col_right_btn");
			return;
		default:
			return;
		}
		this.StateOut();
	}

	/// <summary>
	/// Shows the event banners one at a time on the single event plate, moving on every 10 s and
	/// wrapping around. For example, with 3 events the index goes 0, 1, 2, 0. The timer does not
	/// run while the panel is held down.
	/// </summary>
	private void UpdateEventArea()
	{
		if (this.m_EventList.Count <= 0)
		{
			return;
		}
		// The first call after loading pushes the timer to the threshold, so event 0 shows
		// immediately instead of after 10 s.
		if (this.m_EventIdx == -1)
		{
			this.m_EventAreaViewTime = 10f;
		}
		if (!this.m_EventAreaTouchFlg)
		{
			this.m_EventAreaViewTime += Time.deltaTime;
		}
		if (this.m_EventAreaViewTime >= 10f)
		{
			this.m_EventAreaViewTime = 0f;
			if (this.m_EventIdx < 0)
			{
				this.m_EventIdx = 0;
			}
			else
			{
				this.m_EventIdx = (this.m_EventIdx + 1) % this.m_EventList.Count;
			}
			this.m_EventPlateList[0].bannerImg.SetTexture(this.m_EventList[this.m_EventIdx].tex);
			this.m_EventPlateList[0].bannerImg.SetSize(256f, 256f);
			this.m_EventPlateList[0].bannerImg.SetRenderEnable(true);
			string viewText = this.m_EventList[this.m_EventIdx].viewText;
			// The same "-1" value the server uses for no image also means no caption here.
			if (viewText != string.Empty && viewText != "-1")
			{
				this.m_EventPlateList[0].text.SetText(viewText);
				this.m_EventPlateList[0].text.SetRenderEnable(true, false);
			}
			else
			{
				this.m_EventPlateList[0].text.SetText(string.Empty);
				this.m_EventPlateList[0].text.SetRenderEnable(false, false);
			}
		}
	}

	/// <summary>
	/// Starts a 0.3 s slide of the three plates by one page. isRight moves the plates left by 600
	/// and shows the next banner; otherwise it shows the previous one. The index is updated at
	/// once, and the BANNER_MOVE phase later calls SetBannerIdx to snap back.
	/// </summary>
	private void SetBannerMove(bool isRight)
	{
		if (this.m_BannerMax <= 1)
		{
			return;
		}
		int nextIdx = this.m_BannerIdx;
		int moveX = 600;
		// Fills the side plates with the neighbours of the current banner before they slide into
		// view.
		this.UpdateBannerTex();
		this.m_BannerPlateList[0].gameObject.SetActive(true);
		this.m_BannerPlateList[2].gameObject.SetActive(true);
		if (isRight)
		{
			nextIdx = (this.m_BannerIdx + 1) % this.m_BannerMax;
			moveX = -600;
		}
		else
		{
			// Adding m_BannerMax keeps the modulo non-negative. For example, with 3 banners, going
			// left from index 0 gives (0 - 1 + 3) % 3 = 2.
			nextIdx = (this.m_BannerIdx - 1 + this.m_BannerMax) % this.m_BannerMax;
			moveX = 600;
		}
		iTween.MoveAdd(this.m_BannerObj, iTween.Hash("x", moveX, "islocal", true, "easeType", "easeOutSine", "loopType", "none", "time", 0.3f));
		this.m_BannerIdx = nextIdx;
	}

	/// <summary>
	/// Makes idx the visible banner at rest: it wraps idx, resets the plate holder to x = 0, hides
	/// the side plates, updates the page marks and restarts the auto-advance timer. The wrap covers
	/// idx from -m_BannerMax upward; for example, with 3 banners, -1 gives 2 and 3 gives 0.
	/// </summary>
	private void SetBannerIdx(int idx)
	{
		if (this.m_BannerMax <= 0)
		{
			return;
		}
		this.m_BannerIdx = (idx + this.m_BannerMax) % this.m_BannerMax;
		this.m_BannerObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_BannerPlateList[0].gameObject.SetActive(false);
		this.m_BannerPlateList[2].gameObject.SetActive(false);
		this.m_BannerPlateList[1].SetTexture(this.m_BannerList[this.m_BannerIdx].tex);
		this.m_BannerPlateList[1].SetSize(512f, 128f);
		// Page marks exist only for two or more banners, matching CreateBannerObject.
		if (this.m_BannerMax > 1)
		{
			for (int i = 0; i < this.m_BannerMax; i++)
			{
				if (i == this.m_BannerIdx)
				{
					this.m_BannerIdxMark[i].ChangeAnime("ssa/Dialog/assets/page_icon_on_ssa", 1);
				}
				else
				{
					this.m_BannerIdxMark[i].ChangeAnime("ssa/Dialog/assets/page_icon_off_ssa", 1);
				}
			}
		}
		this.m_BannerViewTimer = 0f;
	}

	/// <summary>
	/// Handles the banner swipe in two modes. While the finger is down, the plates follow it; after
	/// release, m_MoveTrans drives a per-frame slide either to the next page (±600) or back to 0,
	/// and SetBannerIdx runs when the target is reached.
	/// </summary>
	private void UpdateTopBanner()
	{
		TouchCollisionManager instance = TouchCollisionManager.Instance;
		if (this.m_BannerMax <= 0)
		{
			return;
		}
		if (!this.m_BannerTouchFlg)
		{
			if (instance.GetCollisionState("home_col_banner") == TouchScreen.TouchState.Began)
			{
				// The neighbours are loaded and all history entries start at the touch point, so
				// the first flick reading after a touch is 0.
				this.UpdateBannerTex();
				this.m_TouchStartPos = TouchScreen.Instance.GetTouchPos(0);
				this.m_TouchLastPos = this.m_TouchStartPos;
				for (int i = 0; i < this.m_TouchOldPos.Length; i++)
				{
					this.m_TouchOldPos[i] = this.m_TouchStartPos;
				}
				this.m_BannerTouchFlg = true;
				this.m_BannerClickFlg = true;
				this.m_MoveTrans = 0f;
			}
			if (this.m_MoveTrans == 0f)
			{
				return;
			}
			this.m_BannerViewTimer = 0f;
			bool reachedTarget = false;
			// The slide shrinks by 10% each frame while it is above 5 px per frame, then keeps a
			// constant speed until it passes the target. A negative slide has reached the page
			// when x ≤ -600, or the rest position when x ≤ 0.
			this.m_BannerObj.transform.Translate(this.m_MoveTrans, 0f, 0f);
			Vector3 localPosition = this.m_BannerObj.transform.localPosition;
			float targetX = 600f;
			if (this.m_MoveTransReturn)
			{
				targetX = 0f;
			}
			if (Mathf.Abs(this.m_MoveTrans) > 5f)
			{
				this.m_MoveTrans *= 0.9f;
			}
			if (this.m_MoveTrans < 0f)
			{
				if (localPosition.x <= 0f - targetX)
				{
					reachedTarget = true;
				}
			}
			else if (localPosition.x >= targetX)
			{
				reachedTarget = true;
			}
			if (!reachedTarget)
			{
				return;
			}
			if (this.m_MoveTransReturn)
			{
				this.SetBannerIdx(this.m_BannerIdx);
			}
			else if (this.m_MoveTrans < 0f)
			{
				this.SetBannerIdx(this.m_BannerIdx + 1);
			}
			else
			{
				this.SetBannerIdx(this.m_BannerIdx - 1);
			}
			this.m_MoveTrans = 0f;
		}
		else
		{
			this.m_BannerViewTimer = 0f;
			if (instance.GetCollisionState("home_col_banner") == TouchScreen.TouchState.Moved)
			{
				// Shifts the history back one slot, then records the last frame's position as the
				// newest entry.
				for (int i = 2; i > 0; i--)
				{
					this.m_TouchOldPos[i] = this.m_TouchOldPos[i - 1];
				}
				this.m_TouchOldPos[0] = this.m_TouchLastPos;
				Vector2 touchPos = TouchScreen.Instance.GetTouchPos(0);
				float moveX = touchPos.x - this.m_TouchLastPos.x;
				this.m_TouchLastPos = touchPos;
				// A single banner never moves, though a drag can still cancel the tap.
				if (this.m_BannerMax > 1)
				{
					this.m_BannerObj.transform.Translate(moveX, 0f, 0f);
				}
				if (this.m_BannerClickFlg)
				{
					// The tap is cancelled once the finger is more than 10 px from where it
					// started, measured on the total distance and not per frame.
					moveX = this.m_TouchLastPos.x - this.m_TouchStartPos.x;
					if (moveX > 10f || moveX < -10f)
					{
						Debug.Log("ClickReset");
						this.m_BannerClickFlg = false;
					}
				}
				return;
			}
			// The first non-Moved state after a touch is treated as the release. flickX is the
			// horizontal travel over the last three frames.
			float flickX = this.m_TouchLastPos.x - this.m_TouchOldPos[2].x;
			Vector3 localPosition = this.m_BannerObj.transform.localPosition;
			this.m_MoveTransReturn = false;
			this.m_BannerTouchFlg = false;
			if (this.m_BannerClickFlg)
			{
				this.SelectTopBanner();
			}
			else if (this.m_BannerMax > 1)
			{
				// A slow release below 60 px of flick settles by position. Less than 10 px of
				// total travel snaps back; past ±256 the slide goes to that side at 60 px per
				// frame; otherwise it returns to 0 at one fifth of the offset per frame. For
				// example, x = 100 gives a return speed of -20.
				if (Mathf.Abs(flickX) < 60f)
				{
					if (Mathf.Abs(this.m_TouchLastPos.x - this.m_TouchStartPos.x) < 10f)
					{
						this.SetBannerIdx(this.m_BannerIdx);
					}
					else if (localPosition.x >= 256f)
					{
						this.m_MoveTrans = 60f;
					}
					else if (localPosition.x <= -256f)
					{
						this.m_MoveTrans = -60f;
					}
					else
					{
						this.m_MoveTransReturn = true;
						this.m_MoveTrans = localPosition.x * -0.2f;
					}
				}
				else
				{
					// A fast flick slides at 80% of its flick distance. A speed with magnitude
					// below 60 is then raised to 60; for example, a flick of -70 gives -56, which
					// becomes -60.
					this.m_MoveTrans = flickX * 0.8f;
				}
				if (!this.m_MoveTransReturn)
				{
					if (this.m_MoveTrans < 0f && this.m_MoveTrans > -60f)
					{
						this.m_MoveTrans = -60f;
					}
					if (this.m_MoveTrans > 0f && this.m_MoveTrans < 60f)
					{
						this.m_MoveTrans = 60f;
					}
				}
			}
			else
			{
				this.SetBannerIdx(this.m_BannerIdx);
			}
		}
	}

	/// <summary>
	/// Places the three plates at -600, 0 and 600 and fills them with the banners before, at and
	/// after m_BannerIdx. For example, with 4 banners at index 0 they show 3, 0 and 1; with 2
	/// banners both sides show the other one.
	/// </summary>
	private void UpdateBannerTex()
	{
		if (this.m_BannerMax <= 0)
		{
			return;
		}
		for (int i = 0; i < 3; i++)
		{
			int bannerIdx = (this.m_BannerIdx + (i - 1) + this.m_BannerMax) % this.m_BannerMax;
			this.m_BannerPlateList[i].gameObject.SetActive(true);
			this.m_BannerPlateList[i].transform.localPosition = new Vector3(0 + (i - 1) * 600, 0f, 0f);
			this.m_BannerPlateList[i].SetTexture(this.m_BannerList[bannerIdx].tex);
			this.m_BannerPlateList[i].SetSize(512f, 128f);
		}
	}

	/// <summary>
	/// Opens the current top banner's destination if the index is within the list.
	/// </summary>
	private void SelectTopBanner()
	{
		string id = string.Empty;
		if (this.m_BannerIdx >= 0 && this.m_BannerIdx < this.m_BannerMax)
		{
			string nextState = string.Empty;
			id = this.m_BannerList[this.m_BannerIdx].bannerId;
			nextState = this.m_BannerList[this.m_BannerIdx].nextState;
			this.SelectBanner(id, nextState);
		}
	}

	/// <summary>
	/// Opens the event currently on the panel; nothing happens while m_EventIdx is still -1.
	/// </summary>
	private void SelectEventArea()
	{
		string id = string.Empty;
		if (this.m_EventIdx >= 0 && this.m_EventIdx < this.m_EventList.Count)
		{
			string nextState = string.Empty;
			id = this.m_EventList[this.m_EventIdx].bannerId;
			nextState = this.m_EventList[this.m_EventIdx].nextState;
			this.SelectBanner(id, nextState);
		}
	}

	/// <summary>
	/// Acts on a banner destination. The text is searched for "openurl:" (open in the system
	/// browser) and then "webview:" (in-app view with device parameters filled in); otherwise the
	/// part before the first slash picks a menu state. An unknown path leaves the state as None, so
	/// the tap only writes the log.
	/// </summary>
	private void SelectBanner(string id, string param)
	{
		MenuSceneMain.MenuState menuState = MenuSceneMain.MenuState.None;
		// Each backslash-slash pair becomes a plain slash before parsing, so escaped paths such as
		// "shop\/nanocube" still split on '/'.
		param = param.Replace("\\/", "/");
		LogManager.AddLog(LogFormat.ResultsPointId("45", id));
		// IndexOf finds the prefix anywhere in the text, and Replace removes every copy of it.
		if (param.IndexOf("openurl:") != -1)
		{
			string url = param.Replace("openurl:", string.Empty);
			Application.OpenURL(url);
			return;
		}
		if (param.IndexOf("webview:") != -1)
		{
			string url = param.Replace("webview:", string.Empty);
			// Each value is added only when the URL already has a "name=" placeholder for it; see
			// ReplaceURLParam.
			url = this.ReplaceURLParam(url, "platform", ConnectDefine.PLATFORM);
			url = this.ReplaceURLParam(url, "uuid", PlayerPrefs.GetString("uuid"));
			url = this.ReplaceURLParam(url, "os_info", SystemInfo.operatingSystem);
			url = this.ReplaceURLParam(url, "model", SystemInfo.deviceModel);
			url = this.ReplaceURLParam(url, "revision", 18751.ToString());
			url = this.ReplaceURLParam(url, "timestamp", GameTimer.GetNowTimeLocal().ToString());
			this.m_Webview.SetUrl(url);
			this.SetPhase((int)Phase.WEBVIEW);
			return;
		}
		string[] pathParts = param.Split('/');
		if (pathParts.Length > 0)
		{
			switch (pathParts[0])
			{
			case "mission":
				menuState = MenuSceneMain.MenuState.Mission;
				if (pathParts.Length > 1)
				{
					if (pathParts[1] == "event")
					{
						this.m_ParentScene.SetGiveStateParam("starting_page", "event");
					}
				}
				break;
			case "event":
				this.m_ParentScene.SetGiveStateParam("starting_page", "event");
				menuState = MenuSceneMain.MenuState.Mission;
				break;
			case "gacha":
			case "gasha":
				menuState = MenuSceneMain.MenuState.GachaTop;
				break;
			case "shop":
				menuState = MenuSceneMain.MenuState.ShopMenu;
				// "shop/nanocube" and "nanocube" both open the Shop state, with ShopMenu set as
				// the state to go back to.
				if (pathParts.Length > 1)
				{
					if (pathParts[1] == "nanocube")
					{
						menuState = MenuSceneMain.MenuState.Shop;
						this.m_ParentScene.SetBackState(MenuSceneMain.MenuState.ShopMenu);
					}
				}
				break;
			case "nanocube":
				menuState = MenuSceneMain.MenuState.Shop;
				this.m_ParentScene.SetBackState(MenuSceneMain.MenuState.ShopMenu);
				break;
			case "fusion":
				menuState = MenuSceneMain.MenuState.Trail_Combine;
				break;
			case "pilot":
				menuState = MenuSceneMain.MenuState.Pilot_Evolution;
				break;
			case "serial":
				menuState = MenuSceneMain.MenuState.SerialCodeInput;
				break;
			case "friend_invite":
				menuState = MenuSceneMain.MenuState.InviteBonus;
				break;
			case "invite_code_input":
				menuState = MenuSceneMain.MenuState.InviteCodeInput;
				break;
			case "help":
				menuState = MenuSceneMain.MenuState.Help;
				break;
			case "produce":
				menuState = MenuSceneMain.MenuState.Trail_Develop;
				break;
			case "convert":
				menuState = MenuSceneMain.MenuState.Trail_ChangeParts;
				break;
			case "chip":
				menuState = MenuSceneMain.MenuState.Trail_EquipChip;
				break;
            case "raid_menutop":
                menuState = MenuSceneMain.MenuState.Raid_Top;
                break;
            case "raid_scorebonus":
                menuState = MenuSceneMain.MenuState.Raid_ScoreBonusList;
                break;
            case "raid_assistlist":
                menuState = MenuSceneMain.MenuState.Raid_HelpList;
                break;
            case "raid_report":
                menuState = MenuSceneMain.MenuState.Raid_ReportList;
                break;
            case "item_shop":
                menuState = MenuSceneMain.MenuState.ItemShop;
                break;
			}
		}
		if (menuState != MenuSceneMain.MenuState.None)
		{
			this.m_NextState = (int)menuState;
			this.StateOut();
		}
	}

	/// <summary>
	/// Puts the URL-escaped value right after every "param=" in the URL and returns the URL
	/// unchanged if there is none. For example, "a?uuid=&amp;x=1" with "ab c" becomes
	/// "a?uuid=ab%20c&amp;x=1". Text already after the "=" stays in place, after the inserted
	/// value.
	/// </summary>
	private string ReplaceURLParam(string url, string param, string str)
	{
		string key = param + "=";
		if (url.IndexOf(key) != -1)
		{
			url = url.Replace(key, key + Uri.EscapeDataString(str));
		}
		return url;
	}

	/// <summary>
	/// Turns horizontal drags on the robot area into yaw and keeps the model spinning after
	/// release. It uses the same touch-history fields as the banner swipe.
	/// </summary>
	private void UpdateRoboModelRotate()
	{
		TouchCollisionManager instance = TouchCollisionManager.Instance;
		if (!this.m_RoboTouchFlg)
		{
			if (instance.GetCollisionState("home_col_roboangle") == TouchScreen.TouchState.Began)
			{
				this.m_TouchStartPos = TouchScreen.Instance.GetTouchPos(0);
				this.m_TouchLastPos = this.m_TouchStartPos;
				for (int i = 0; i < this.m_TouchOldPos.Length; i++)
				{
					this.m_TouchOldPos[i] = this.m_TouchStartPos;
				}
				this.m_RoboTouchFlg = true;
				this.m_AngleTrans = 0f;
			}
			if (this.m_AngleTrans != 0f)
			{
				// Adding 360 before the modulo keeps the angle in [0, 360) for any step larger
				// than -360.
				this.m_Angle = (this.m_Angle + this.m_AngleTrans + 360f) % 360f;
				this.m_RoboObj.SetAngle(this.m_Angle);
				// The spin decays by 4% per frame and stops below 0.1 degrees per frame.
				this.m_AngleTrans *= 0.96f;
				if (Mathf.Abs(this.m_AngleTrans) < 0.1f)
				{
					this.m_AngleTrans = 0f;
				}
			}
		}
		else
		{
			// Any movement larger than √5 px in the previous frame turns the press into a drag, so
			// its release will not open the robot status.
			if (this.m_PressRobo && (this.m_TouchLastPos - this.m_TouchOldPos[0]).sqrMagnitude > 5f)
			{
				this.m_PressRobo = false;
			}
			if (TouchScreen.Instance.GetTouchState(0) != TouchScreen.TouchState.Moved)
			{
				// The release spin is -0.05 degrees per pixel of three-frame flick; for example, a
				// 200 px flick to the right starts at -10 degrees per frame. Flicks below 5 px
				// stop the model at once.
				float flickX = this.m_TouchLastPos.x - this.m_TouchOldPos[2].x;
				if (Mathf.Abs(flickX) < 5f)
				{
					this.m_AngleTrans = 0f;
				}
				else
				{
					this.m_AngleTrans = flickX * -0.05f;
				}
				this.m_RoboTouchFlg = false;
			}
			else
			{
				for (int i = 2; i > 0; i--)
				{
					this.m_TouchOldPos[i] = this.m_TouchOldPos[i - 1];
				}
				this.m_TouchOldPos[0] = this.m_TouchLastPos;
				Vector2 touchPos = TouchScreen.Instance.GetTouchPos(0);
				float moveX = touchPos.x - this.m_TouchLastPos.x;
				// While dragging, each pixel to the right turns the model by -0.2 degrees; for
				// example, 50 px gives -10 degrees.
				moveX *= -0.2f;
				this.m_Angle = (this.m_Angle + moveX + 360f) % 360f;
				this.m_RoboObj.SetAngle(this.m_Angle);
				this.m_TouchLastPos = touchPos;
			}
		}
	}

	/// <summary>
	/// Needs m_ViewPilotData to be non-null; TouchEndedProc_Status checks this before choosing
	/// STATUS_INIT.
	/// </summary>
	private void ViewStatusPilot()
	{
		this.m_StatusPilot.SetView(this.m_ViewPilotData.pilot_id, this.m_ViewPilotData.rarity, this.m_ViewPilotData.level, this.m_ViewPilotData.pilot_id);
		this.m_StatusPilot.In();
	}

	/// <summary>
	/// Needs m_ViewRoboData to be non-null, which TouchEndedProc_Status checks.
	/// </summary>
	private void ViewStatusRobo()
	{
		this.m_StatusRobo.SetView(this.m_ViewRoboData.trail_id, this.m_ViewRoboData.trail_level, this.m_ViewRoboData.user_trail_id);
		this.m_StatusRobo.In();
	}

	/// <summary>
	/// Applies the loaded pilot texture and its mask, then sets the plane's UV with the two fixed
	/// vectors.
	/// </summary>
	private void UpdatePilotTexure()
	{
		this.m_PilotImage.SetTexture(this.m_PilotTex, this.m_PilotTexMask);
		this.m_PilotImage.SetUV(new Vector2(96f, 71f), new Vector2(322f, 206f));
	}

	/// <summary>
	/// Sends every texture request for this screen and resets the counters that LoadCheck reads. It
	/// also runs again from the retry dialog, so it clears the textures first and reloads the robot
	/// if its model is already loaded.
	/// </summary>
	private void LoadStart()
	{
		this.m_PilotTex = null;
		this.m_PilotTexMask = null;
		this.m_IsLoaded = 0;
		this.m_IsResourceError = false;
		this.m_LoadingTime = 0f;
		if (this.m_RoboObj.IsLoaded())
		{
			this.m_RoboObj.Reload();
		}
		AssetBundleManager.LoadResource("image/CardChr/" + this.m_PilotTexName, delegate(UnityEngine.Object res)
		{
			// The counter goes up on failure too, so LoadCheck can finish and report the error
			// instead of waiting forever.
			this.m_IsLoaded++;
			if (res == null)
			{
				this.m_IsResourceError = true;
			}
			else
			{
				this.m_PilotTex = (res as Texture2D);
			}
		}, AssetBundleManager.TYPE.AD_HOC);
		AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + this.m_PilotTexName), delegate(UnityEngine.Object res)
		{
			this.m_IsLoaded++;
			if (res == null)
			{
				this.m_IsResourceError = true;
			}
			else
			{
				this.m_PilotTexMask = (res as Texture2D);
			}
		}, AssetBundleManager.TYPE.AD_HOC);
		foreach (BannerList bannerInfo in this.m_BannerList)
		{
			AssetBundleManager.LoadResource(bannerInfo.imageName, delegate(UnityEngine.Object res)
			{
				this.m_IsLoaded++;
				if (res == null)
				{
					this.m_IsResourceError = true;
				}
				else
				{
					// The loaded object is matched back by name, so every entry whose imageName
					// equals res.name gets the texture, including duplicates that share one image.
					string name = res.name;
					foreach (BannerList item in this.m_BannerList)
					{
						if (item.imageName == name)
						{
							item.tex = (res as Texture2D);
						}
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}
		foreach (BannerList item in this.m_EventList)
		{
			AssetBundleManager.LoadResource(item.imageName, delegate(UnityEngine.Object res)
			{
				this.m_IsLoaded++;
				if (res == null)
				{
					this.m_IsResourceError = true;
				}
				else
				{
					string name = res.name;
					foreach (BannerList item2 in this.m_EventList)
					{
						if (item2.imageName == name)
						{
							item2.tex = (res as Texture2D);
						}
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}
	}

	/// <summary>
	/// Polled each frame in LOAD. It shows the loading indicator once after 0.2 s, waits until the
	/// callback count reaches 2 plus the banner and event counts (for example 6 with 3 banners and
	/// 1 event) and the robot model has loaded, then returns true on success or opens a retry
	/// dialog on error.
	/// </summary>
	private bool LoadCheck()
	{
		if (this.m_LoadingTime != -1f)
		{
			this.m_LoadingTime += Time.deltaTime;
			if (this.m_LoadingTime > 0.2f)
			{
				this.m_LoadingTime = -1f;
				this.m_ParentScene.SetActiveLoading(true);
			}
		}
		if (this.m_IsLoaded < 2 + this.m_BannerList.Count + this.m_EventList.Count)
		{
			return false;
		}
		if (!this.m_RoboObj.IsLoaded())
		{
			return false;
		}
		this.m_ParentScene.SetActiveLoading(false);
		if (this.m_IsResourceError || this.m_RoboObj.IsResourceError())
		{
			// The retry dialog restarts all loads; until then the phase is ERROR and LoadCheck is
			// not called.
			Debug.Log("MenuStateHome ResourceLoadError...");
			this.SetPhase((int)Phase.ERROR);
			this.m_ParentScene.DispMessageDialog("リソースエラー\n再度通信を行ってください", MenuMessageDialog.Type.Retry, delegate
			{
				this.LoadStart();
				this.SetPhase((int)Phase.LOAD);
			});
		}
		else
		{
			Debug.Log("MenuStateHome LoadComplete!");
			this.UpdatePilotTexure();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the banner carousel and the event panel from the parsed lists, first destroying any
	/// earlier copies. Both start off screen (the banner area at y = 550, the event panel at x =
	/// -500) so the IN tweens can slide them into place.
	/// </summary>
	private void CreateBannerObject()
	{
		if (this.m_BannerObj != null)
		{
			UnityEngine.Object.Destroy(this.m_BannerObj);
			this.m_BannerObj = null;
		}
		if (this.m_BannerArea != null)
		{
			UnityEngine.Object.Destroy(this.m_BannerArea);
			this.m_BannerArea = null;
		}
		if (this.m_EventObj != null)
		{
			UnityEngine.Object.Destroy(this.m_EventObj);
			this.m_EventObj = null;
		}
		this.m_BannerMax = this.m_BannerList.Count;
		if (this.m_BannerMax > 0)
		{
			this.m_BannerArea = new GameObject("_BannerArea");
			this.m_BannerArea.transform.parent = this.m_Main.transform;
			this.m_BannerArea.transform.localPosition = new Vector3(0f, 550f, 0f);
			this.m_BannerObj = new GameObject("_BannerObj");
			this.m_BannerObj.transform.parent = this.m_BannerArea.transform;
			this.m_BannerObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			// Three plates are enough for any banner count, because UpdateBannerTex refills them
			// around the current index.
			for (int i = 0; i < 3; i++)
			{
				MenuPlane bannerPlate = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
				bannerPlate.transform.parent = this.m_BannerObj.transform;
				bannerPlate.transform.localPosition = new Vector3(0 + (i - 1) * 600, 0f, 0f);
				bannerPlate.SetSize(512f, 128f);
				this.m_BannerPlateList.Add(bannerPlate);
			}
			if (this.m_BannerMax > 1)
			{
				this.m_RightBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				this.m_RightBtn.transform.parent = this.m_BannerArea.transform;
				this.m_RightBtn.transform.localPosition = new Vector3(290f, 0f, 0f);
				this.m_RightBtn.SetPlayAtStart(false);
				this.m_RightBtn.ChangeAnime("ssa/Dialog/assets/arrow_R_ssa", 1);
				this.m_RightBtn.Stop(0);
				this.m_RightBtn.CreateCollision("home_col_right_btn");
				this.m_RightBtn.m_TouchBeganProc = TouchBeganProc;
				this.m_RightBtn.m_TouchEndedProc = TouchEndedProc;
				this.m_LeftBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				this.m_LeftBtn.transform.parent = this.m_BannerArea.transform;
				this.m_LeftBtn.transform.localPosition = new Vector3(-290f, 0f, 0f);
				this.m_LeftBtn.SetPlayAtStart(false);
				this.m_LeftBtn.ChangeAnime("ssa/Dialog/assets/arrow_L_ssa", 1);
				this.m_LeftBtn.Stop(0);
				this.m_LeftBtn.CreateCollision("home_col_left_btn");
				this.m_LeftBtn.m_TouchBeganProc = TouchBeganProc;
				this.m_LeftBtn.m_TouchEndedProc = TouchEndedProc;
				TouchCollisionManager instance = TouchCollisionManager.Instance;
				instance.SetSize("home_col_right_btn", new Vector2(65f, 100f));
				instance.SetSize("home_col_left_btn", new Vector2(65f, 100f));
				// Centres the row of 26-unit-wide marks. For 3 banners (j - 1) × 26 gives -26, 0,
				// 26; for 4 banners (j - 2) × 26 + 13 gives -39, -13, 13, 39.
				int markOffsetX = (this.m_BannerMax % 2 == 1) ? 0 : 13;
				GameObject markRoot = new GameObject("Banner_Mark");
				markRoot.transform.parent = this.m_BannerArea.transform;
				markRoot.transform.localPosition = new Vector3(0f, -80f, 0f);
				for (int j = 0; j < this.m_BannerMax; j++)
				{
					MenuSprite mark = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					mark.transform.parent = markRoot.transform;
					mark.transform.localPosition = new Vector3((j - this.m_BannerMax / 2) * 26 + markOffsetX, 0f, 0f);
					mark.ChangeAnime("ssa/Dialog/assets/page_icon_off_ssa", 1);
					this.m_BannerIdxMark.Add(mark);
				}
			}
			// The drag area is 512 × 148, slightly taller than a 128-high plate.
			TouchCollisionManager.Instance.CreateCollisionRect(this.m_BannerArea, "home_col_banner", new Vector2(0f, 0f), new Vector2(512f, 148f));
			this.SetBannerIdx(0);
		}
		int count = this.m_EventList.Count;
		if (count <= 0)
		{
			return;
		}
		this.m_EventObj = new GameObject("_EventObj");
		// The event panel hangs from m_Root, not m_Main, so it stays visible while STATUS has
		// m_Main hidden.
		this.m_EventObj.transform.parent = this.m_Root.transform;
		this.m_EventObj.transform.localPosition = new Vector3(-500f, -355f, -50f);
		this.m_OpenEventAnim = MenuSceneBase.InstantiateMenuSsSprite(this.m_EventObj).GetComponent<MenuSprite>();
		this.m_OpenEventAnim.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_OpenEventAnim.SetPlayAtStart(false);
		this.m_OpenEventAnim.ChangeAnime("ssa/Menu/Home/assets/banner_NULL_anime_1_ssa", 1);
		this.m_OpenEventAnim.CreateCollisionRect("home_col_event_area", new Rect(0f, 0f, 256f, 128f));
		this.m_OpenEventAnim.m_TouchBeganProc = TouchBeganProc_OpenEvent;
		this.m_OpenEventAnim.m_TouchEndedProc = TouchEndedProc_OpenEvent;
		// The plate and caption are parented to a transform built for part 1 of the panel
		// animation, so they move with that part.
		Transform transform = this.m_OpenEventAnim.GetSsSprite().GetPart(1).CreateTransform();
		for (int k = 0; k < 1; k++)
		{
			MenuPlane eventPlate = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			eventPlate.transform.parent = transform;
			eventPlate.transform.localPosition = new Vector3(0f, 0f, 0f);
			eventPlate.SetSize(256f, 256f);
			eventPlate.SetRenderEnable(false);
			MenuText eventText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			eventText.transform.parent = transform;
			eventText.transform.localPosition = new Vector3(0f, 90f, -5f);
			eventText.SetAlignment(TextAlignment.Center);
			eventText.SetAnchor(TextAnchor.MiddleCenter);
			eventText.SetColor(Color.black);
			eventText.SetText(string.Empty);
			eventText.SetRenderEnable(false, false);
			OpenEventBanner openEventBanner = new OpenEventBanner();
			openEventBanner.bannerImg = eventPlate;
			openEventBanner.text = eventText;
			this.m_EventPlateList.Add(openEventBanner);
		}
		// Fills the plate right away; with m_EventIdx at -1 this shows event 0.
		this.UpdateEventArea();
	}

	/// <summary>
	/// Holding the panel pauses its 10 s rotation until the touch ends.
	/// </summary>
	private void TouchBeganProc_OpenEvent(MenuSpriteBase sprite)
	{
		if (this.GetPhase() == (int)Phase.WAIT)
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(10, 13, false);
			this.m_EventAreaTouchFlg = true;
		}
	}

	/// <summary>
	/// Any end state resumes the rotation, but only TouchState.Ended opens the event shown at that
	/// moment.
	/// </summary>
	private void TouchEndedProc_OpenEvent(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetPhase() == (int)Phase.WAIT)
		{
			MenuSprite component = sprite.GetComponent<MenuSprite>();
			component.Play(14, 19, false);
			this.m_EventAreaTouchFlg = false;
			if (state == TouchScreen.TouchState.Ended)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				this.SelectEventArea();
			}
		}
	}

	/// <summary>
	/// Receives strings from the web view. When MenuSceneMain maps the string to a menu state, the
	/// view closes and the home state leaves for that state; other strings only go to the debug
	/// log.
	/// </summary>
	public void WebViewCallBack(string str)
	{
		Debug.Log("get " + str);
		MenuSceneMain.MenuState webviewNextState = MenuSceneMain.GetWebviewNextState(str, this.m_ParentScene);
		if (webviewNextState != MenuSceneMain.MenuState.None)
		{
			this.m_NextState = (int)webviewNextState;
			this.m_Webview.Close();
			this.StateOut();
		}
	}

	/// <summary>
	/// The parent scene treats touches as ready only in WAIT, the same phase every handler here
	/// checks.
	/// </summary>
	public override bool IsTouchReady()
	{
		return this.GetPhase() == (int)Phase.WAIT;
	}
}
