/*
 * Runs the tutorial gacha top menu as a phase-driven state. Init registers one hard-coded gacha
 * info, flattens its banner and button image names into BannerTex lists and loads them with
 * Resources.Load. Update then moves through LOAD, INIT (building the scroll, banners and buttons),
 * and WAIT, where touches are handled. Releasing a playable button opens a GachaPlayCheckFlow in
 * PLAYCHECK, which leads to the shop, the gacha state, or back to WAIT. OUT waits for the
 * state-change time before finishing. The nested GachaMenu builds a type-specific window with cost
 * digits and press animations.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MenuStateTutorialGachaTop : MenuStateBase
{
	/// <summary>
	/// Refreshed from the scroll offset on every WAIT frame; InitSprite passes the current value
	/// into the scroll camera setting.
	/// </summary>
	private float m_ScrollY = 0f;
	private GameObject m_Root = null;
	private GameObject m_ListRoot = null;

	private int m_NextPhase;

	//-----------------------------------------------------------
	private const float LOADING_WAIT_SEC = 0.2f;

	//-----------------------------------------------------------
	private MenuScroll m_MenuScroll = null;
	private int m_SelectIndex = 0;
	/// <summary>
	/// Created when a playable gacha button is released during WAIT and polled each frame in
	/// PLAYCHECK; any earlier flow is destroyed before a new one replaces it.
	/// </summary>
	private GachaPlayCheckFlow m_GachaPlayCheckFlow = null;

	private List<GachaBannerScroll> m_GachaBannerScroll = new List<GachaBannerScroll>();
	private List<GachaButton> m_GachaButton = new List<GachaButton>();

	/// <summary>
	/// One entry per banner name per info, tagged with that info's index; LoadStart fills each
	/// entry's tex.
	/// </summary>
	private List<BannerTex> m_BannerTexList = null;		// Gチャ画像リスト
	private List<BannerTex> m_ButtonTexList = null;		// ボタン画像リスト
	/// <summary>
	/// Incremented once per texture LoadStart loads, banners and buttons alike; LoadCheck compares
	/// it against the banner list count.
	/// </summary>
	private int m_LoadedNum = 0;
	private bool m_IsResourceError = false;
	/// <summary>
	/// Seconds spent waiting in LOAD; -1 marks that the loading indicator has already been switched
	/// on, so the timer stops.
	/// </summary>
	private float m_LoadingTime = 0;

	/// <summary>
	/// Normal flow is LOAD, INIT, WAIT, PLAYCHECK, OUT, END; ERROR holds until the retry dialog
	/// callback sets LOAD again, and PLAYCHECK can also return to WAIT.
	/// </summary>
	private enum PHASE
	{
		LOAD = 0,
		ERROR,
		INIT,
		OUT,
		WAIT,
		PLAYCHECK,

		END = 99,
	};

	//--------------------------------------------------------------
	// Public Function
	//--------------------------------------------------------------

	/**
	 * コンストラクタ
	 */
	public MenuStateTutorialGachaTop(MenuSceneMain parent) : base(parent)
	{
		// The constructor shows and enables the circle menu, and Init hides and disables it again,
		// so while this state is active the circle menu stays off.
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(true);
	}

	/**
	 * デストラクタ
	 */
	~MenuStateTutorialGachaTop()
	{
	}

	/**
	 * メニューを初期化
	 */
	public override void Init()
	{
		// Every object this state creates is parented under this root, so destroying it in Destroy
		// removes the list, scroll and sprites together.
		m_Root = new GameObject("State_TutorialGachaTop");
		m_Root.transform.localPosition = new Vector3(0, 0, 0);

		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.GACHA);
		m_ParentScene.SetReturnObjRenderEnable(false);
		CircleMenu.Instance.SetEnable(false);
		CircleMenu.Instance.SetVisible(false);

		m_ParentScene.MenuFadeIn(LOADING_WAIT_SEC);

		//--------------------------------------------------------------
		// Info追加情報
		GachaInfoManager.instance.Clear();

		// After the manager is cleared, this is the only info registered here, so the loops below
		// run over a single entry, index 0.
		GachaInfoManager.Info info = new GachaInfoManager.Info();
		info.is_ticket = false;
		info.is_play = true;
		info.cost = 300;

		// Gacha AssetBundle ID
		info.id = 0;

		// Gacha表示演出AssetBundle名
		info.banner_id.Add("image/TutorialGacha/000_GACHABANNER_3000");

		// Gachaボタン画像AssetBundle名
		info.button_id = "image/TutorialGacha/000_GACHABUTTON_3000";

		// Gachaupdateの時間(時刻指定、甘い[MAX<=>MINLong])
		info.start = -1;
		info.end = -1;

		// Gachaの種類（例：レア確率UPGacha）
		info.type = GachaInfoManager.TYPE.RARE;

		// Gacha表示画像の高さ (アスペクト比属性に使います。)
		info.image_height = 450;

		// Gachaボタン画像サイズ
		info.button_size.x = 400;
		info.button_size.y = 120;
		
		GachaInfoManager.instance.AddInfo(info);
		
		//--------------------------------------------------------------
		m_GachaBannerScroll = new List<GachaBannerScroll>();
		m_GachaButton = new List<GachaButton>();
		
		m_BannerTexList = new List<BannerTex>();
		m_ButtonTexList = new List<BannerTex>();

		// Flattens every info into the two texture lists; e.g. one info with one banner name gives
		// one banner entry and one button entry, both with info_id 0.
		for(int i = 0, num = GachaInfoManager.instance.InfoLength(); i < num; ++i)
		{
			GachaInfoManager.Info info_data = GachaInfoManager.instance.GetInfo(i);

			for(int j = 0, j_max = info_data.banner_id.Count; j < j_max; ++j)
			{
				BannerTex banner_tex = new BannerTex();
				banner_tex.info_id = i;
				banner_tex.imageName = info_data.banner_id[j];
				
				m_BannerTexList.Add(banner_tex);
			}
			
			BannerTex button_tex = new BannerTex();
			button_tex.info_id = i;
			button_tex.imageName = info_data.button_id;
			
			m_ButtonTexList.Add(button_tex);
		}

		// Resources.Load is synchronous, so textures and m_LoadedNum are already set when the LOAD
		// phase first calls LoadCheck.
		LoadStart();

		SetPhase((int)PHASE.LOAD);
	}
	
	/**
	 * メニュー別の戻るボタン処理
	 */
	public override void ProcReturnBtn()
	{
		// The back button is ignored in this state.
		return;
	}

	/**
	 * 更新
	 */
	public override void Update()
	{
		switch(GetPhase())
		{
		case (int)PHASE.LOAD:
		{
			// LoadCheck also handles the loading indicator and the error dialog; only a successful
			// load advances the phase.
			if(LoadCheck() == true)
			{
				SetPhase((int)PHASE.INIT);
			}
		}
		break;

		// Stays idle; the retry callback set up in LoadCheck is what leaves this phase.
		case (int)PHASE.ERROR:
		{}
		break;

		case (int)PHASE.INIT:
		{
			if(IsInitPhase() == true)
			{
				// Builds the list once, then the phase changes at once so the sprites are not
				// rebuilt on the next frame.
				InitSprite();

				SetPhase((int)PHASE.WAIT);
			}
		}
		break;

		case (int)PHASE.WAIT:
		{
			// Only in WAIT does the scroll track input and do the banners animate; the touch
			// handlers likewise act only in this phase.
			m_ScrollY = m_MenuScroll.GetScrollOffset();

			m_MenuScroll.UpdateScroll();

			foreach(GachaBannerScroll booster_scroll in m_GachaBannerScroll)
			{
				booster_scroll.ScrollUpdate();
			}
		}
		break;

		case (int)PHASE.PLAYCHECK:
		{
			if(IsInitPhase() == true)
			{
				m_MenuScroll.UpdateScroll();
			}

			// Update returns true once the check flow finishes; the flow then reports shop,
			// cancel, or neither, and neither means play.
			if(m_GachaPlayCheckFlow.Update() == true)
			{
				if(m_GachaPlayCheckFlow.IsShop() == true)
				{
					// Setting the back state to GachaTop lets the shop return to the gacha top
					// afterwards.
					m_ParentScene.SetBackState(MenuSceneMain.MenuState.GachaTop);
					
					ReqChangeState(MenuSceneMain.MenuState.Shop);

					m_ParentScene.MenuFadeOut(LOADING_WAIT_SEC);

					SetPhase((int)PHASE.OUT);
				}
				else if(m_GachaPlayCheckFlow.IsCancel() == true)
				{
					SetPhase((int)PHASE.WAIT);
				}
				else
				{
					// Marks the chosen info as current and passes the Tutorial flag to the gacha
					// state before logging and switching.
					GachaInfoManager.instance.SetCurrentInfo(m_GachaPlayCheckFlow.m_Info.id);
					
					m_ParentScene.SetGiveStateParam("Tutorial", "true");

					// Log ID 9 : Gacha
					string log_params = LogFormat.ResultsPointId(9.ToString(), string.Empty);
					LogManager.AddLog (log_params);
					// The play log is written and saved before the request to change state and the
					// fade-out.
					LogManager.Save (true, true, true);
					ReqChangeState(MenuSceneMain.MenuState.Gacha);

					m_ParentScene.MenuFadeOut(LOADING_WAIT_SEC);

					SetPhase((int)PHASE.OUT);
				}
			}
		}
		break;

		case (int)PHASE.OUT:
		{
			// Finishes only after the phase has lasted longer than StateChangeSec, giving the
			// fade-out started before this phase time to play.
			if(GetPhaseSec() > StateChangeSec)
			{
				SetFinishState(true);
				SetPhase((int)PHASE.END);
			}
		}
		break;

		default:
		{}
		break;
		}
	}

	/**
	 * ステート移行開始
	 */
	public override void StateOut()
	{
		// Starts the list slide-out before entering OUT, whose timer then ends the state.
		OutSprite();
		
		SetPhase((int)PHASE.OUT);
	}

	/**
	 * メニューを破棄
	 */
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(m_Root);
		// Clearing the reference keeps later code from touching the destroyed object.
		m_Root = null;
	}

	/// <summary>
	/// Creates the scroll and one banner scroll plus one gacha button per info under m_ListRoot,
	/// all wired to this state's touch handlers.
	/// </summary>
	private void InitSprite()
	{
		int info_length = GachaInfoManager.instance.InfoLength();

		m_ListRoot = new GameObject("ListRoot");
		m_ListRoot.transform.parent = m_Root.transform;
		
		GameObject obj_scroll = MenuSceneBase.InstantiateMenuScroll();
		obj_scroll.transform.parent = m_Root.transform;
		
		MenuScroll scroll = obj_scroll.GetComponent<MenuScroll>();
		scroll.Create(MenuSceneBase.GetLayerScrollMenu(), 0.0f, new Vector2(0.0f, 00.0f), new Vector2(0.0f, 0.0f), false);
		
		m_MenuScroll = m_Root.GetComponentInChildren<MenuScroll>();
		
		m_MenuScroll.ResetScroll();
		m_MenuScroll.SetCameraSetting(m_ScrollY, new Vector2(0.0f, -30f), new Vector2(639f, 836f));
		m_MenuScroll.SetScrollEnable(true);
		// Scroll height is 300 per info, so the single tutorial info gives 300.
		m_MenuScroll.SetScrollHeight(m_ListRoot, info_length * 300);

		int laeyr_ui_scroll = MenuSceneBase.GetLayerScrollMenu();

		int btn_margin = 180;
		float offset_pos = 0;
		
		for(int i = 0; i < info_length; ++i)
		{
			GachaInfoManager.Info info_data = GachaInfoManager.instance.GetInfo(i);

			GachaBannerScroll booster_scroll = new GachaBannerScroll();
			
			// offset_pos advances by half the image height before and after each banner; e.g. for
			// i = 0 it drops to -180, the banner gets 180, then it returns to 0 and rises to 225
			// for a 450-high image.
			if(i != 0)
			{
				offset_pos += (info_data.image_height / 2);
			}
			offset_pos -= btn_margin;

			booster_scroll.Init(m_MenuScroll, m_ListRoot, m_BannerTexList, -offset_pos, i,
				new MenuSpriteBase.TouchBeganProc(TouchArrowBeganProc), new MenuSpriteBase.TouchEndedProc(TouchArrowEndedProc));
			
			offset_pos += btn_margin;
			offset_pos += (info_data.image_height / 2);
			
			m_GachaBannerScroll.Add(booster_scroll);
			
			
			
			// offset_pos also advances by the button height here, yet the button's own position
			// comes from its height on the line that sets localPosition, not from offset_pos.
			GachaButton booster_button = GachaButton.Create(m_ListRoot);
			
			offset_pos += (int)booster_button.GetHeight() / 2;
			offset_pos -= btn_margin;
			
			booster_button.Init(m_MenuScroll, GachaInfoManager.instance.GetInfo(i), m_ButtonTexList, i, info_data.is_play, new MenuSpriteBase.TouchBeganProc(TouchGachaBtnBeganProc), new MenuSpriteBase.TouchEndedProc(TouchGachaBtnEndedProc));
			
			offset_pos += btn_margin;
			offset_pos += (int)booster_button.GetHeight() / 2;
			
			// Places the button at -0.8 times its height; a 120-high button sits at y = -96.
			booster_button.transform.localPosition = new Vector3(0, (int)booster_button.GetHeight() * -0.8f, 0);
			
			m_GachaButton.Add(booster_button);
		}

		// No check flow exists until a button release creates one.
		m_GachaPlayCheckFlow = null;

		// Slides the list items in from the left; OutSprite slides the same count out the same
		// way.
		ListItemIn(m_ListRoot, info_length, DIR.LEFT, 0.014f, false, true);
	}

	private void OutSprite()
	{
		int info_length = GachaInfoManager.instance.InfoLength();
		
		ListItemOut(m_ListRoot, info_length, DIR.LEFT, 0.013f, false, true);
	}



	/**
	 * 画像のロード開始
	 */
	private void LoadStart()
	{
		//--------------------------------------------------------------
		// 大サイズ画像をロード
		List<string> pre_name_list = new List<string>();

		// Loads each banner image by its resource path; if nothing loads, the `as` cast leaves tex
		// null, and the count still goes up.
		foreach(BannerTex banner_tex in m_BannerTexList)
		{
			if(pre_name_list.Contains(banner_tex.imageName) == true) return;
			pre_name_list.Add(banner_tex.imageName);

			banner_tex.tex = Resources.Load(banner_tex.imageName) as Texture;
			
			m_LoadedNum++;
		}

		//--------------------------------------------------------------
		// ボタン画像をロード
		List<string> button_param_list = new List<string>();
		
		// Button images are loaded the same way and add to the same counter.
		foreach(BannerTex button_tex in m_ButtonTexList)
		{
			if(button_param_list.Contains(button_tex.imageName) == true) return;
			button_param_list.Add(button_tex.imageName);
			
			button_tex.tex = Resources.Load(button_tex.imageName) as Texture;
			
			m_LoadedNum++;
		}
	}
	
	/**
	 * 画像のロードチェック
	 */
	private bool LoadCheck()
	{
		//--------------------------------------------------------------
		if(m_LoadingTime != -1)
		{
			m_LoadingTime += Time.deltaTime;
			
			if(m_LoadingTime > LOADING_WAIT_SEC)
			{
				m_LoadingTime = -1;
				
				m_ParentScene.SetActiveLoading(true);
			}
		}

		//--------------------------------------------------------------
		if(m_LoadedNum < m_BannerTexList.Count) return false;
		
		m_ParentScene.SetActiveLoading(false);
		
		//--------------------------------------------------------------
		if(m_IsResourceError == true)
		{
			Debug.Log("MenuStateTutorialGachaTop ResourceLoadError...");
			SetPhase((int)PHASE.ERROR);
			
			m_ParentScene.DispMessageDialog(
				"リソースエラー\n再度通信を行ってください",
				MenuMessageDialog.Type.Retry,
				(bool isYes)=>
				{
					LoadStart ();
					SetPhase((int)PHASE.LOAD);
				});
		}
		else
		{
			Debug.Log("MenuStateTutorialGachaTop LoadComplete!");
			
			return true;
		}
		
		return false;
	}

	private void TouchGachaBtnBeganProc(MenuSpriteBase sprite)
	{
		// Presses count only in WAIT, so the buttons do not react while the check flow or a
		// transition runs.
		if(GetPhase() != (int)PHASE.WAIT) return;
		
		string str_name = sprite.GetCollisionName();
		
		int info_id = -1;

		// Collision names look like "GachaBtn0"; stripping the prefix leaves the info index, so
		// "GachaBtn0" gives 0, and names that do not parse are ignored.
		if(int.TryParse(str_name.Replace("GachaBtn", string.Empty), out info_id) == true)
		{
			TouchGachaBtnBegan(info_id);
		}
	}

	/// <summary>
	/// Plays the press animation only on buttons whose info is playable; always returns true.
	/// </summary>
	private bool TouchGachaBtnBegan(int info_id)
	{
		// 販売中ならボタン壁の表面に飾り
		if(GachaInfoManager.instance.GetInfo(info_id).is_play == true)
		{
			foreach(GachaButton booster_Button in m_GachaButton)
			{
				if(booster_Button.m_InfoIdx == info_id)
				{
					booster_Button.TouchBeganCall();
				}
			}
		}
		
		return true;
	}


	private void TouchGachaBtnEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		string str_name = sprite.GetCollisionName();
		
		int info_id = -1;

		if(int.TryParse(str_name.Replace("GachaBtn", string.Empty), out info_id) == true)
		{
			// Stops here unless TouchGachaBtnEnded accepts the release; names that do not parse
			// stop in the else branch.
			if(TouchGachaBtnEnded(info_id, state) == false) return;
		}
		else
		{
			return;
		}
		
		// Parent buttons and the circle menu are disabled while the check flow is open.
		m_ParentScene.SetButtonEnable(false);
		CircleMenu.Instance.SetEnable(false);
		if(m_GachaPlayCheckFlow != null)
		{
			m_GachaPlayCheckFlow.Destroy();
			m_GachaPlayCheckFlow = null;
		}
		m_SelectIndex = info_id;
		// The flow gets the selected info and the root to build under, and the phase switches to
		// PLAYCHECK so Update starts polling it.
		m_GachaPlayCheckFlow = new GachaPlayCheckFlow(m_ParentScene, m_Root, GachaInfoManager.instance.GetInfo(info_id), true, false);

		SetPhase((int)PHASE.PLAYCHECK);
	}

	private bool TouchGachaBtnEnded(int info_id, TouchScreen.TouchState state)
	{
		// The release animation plays before the checks, so a pressed button is always let go even
		// when the release is then rejected.
		foreach(GachaButton booster_Button in m_GachaButton)
		{
			if(booster_Button.m_InfoIdx == info_id)
			{
				booster_Button.TouchEndedCall();
			}
		}
		
		if(GetPhase() != (int)PHASE.WAIT) return false;
		
		// Only a finished touch counts, and only during WAIT on a playable info.
		if(state != TouchScreen.TouchState.Ended) return false;
		
		// 販売中かどうか
		if(GachaInfoManager.instance.GetInfo(info_id).is_play == false) return false;

		return true;
	}




	
	/**
	 * バナーの矢印を押した時
	 */
	private void TouchArrowBeganProc(MenuSpriteBase sprite)
	{
		if(GetPhase() != (int)PHASE.WAIT) return;
		
		MenuSprite btn = sprite as MenuSprite;
		// Plays press frames 10 to 14 without looping.
		btn.Play(10, 14, false);
	}

	
	/**
	 * バナーの矢印を離した時
	 */
	private void TouchArrowEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		string str_name = sprite.GetCollisionName();

		int info_id = -1;
		
		// 右ボタン?
		bool is_right_btn = int.TryParse(str_name.Replace("ArwR", string.Empty), out info_id);
		
		if(is_right_btn == false)
		{
			// 左ボタン!?
			int.TryParse(str_name.Replace("ArwL", string.Empty), out info_id);
		}
		
		MenuSprite btn = sprite as MenuSprite;
		
		// The release frames 15 to 19 play only if the sprite has not already reached them.
		if(btn.GetFrame() < 15)
		{
			btn.Play(15, 19, false);
		}

		if(GetPhase() != (int)PHASE.WAIT) return;
		
		if(state != TouchScreen.TouchState.Ended) return;
		
		if(info_id == -1) return;

		// Every banner scroll with the matching info index moves, rightward when a right arrow was
		// released.
		foreach(GachaBannerScroll booster_scroll in m_GachaBannerScroll)
		{
			if(booster_scroll.m_InfoId == info_id)
			{
				booster_scroll.SetBannerMove(is_right_btn);
			}
		}
	}

	//--------------------------------------------------
	private void ResetTimerProc()
	{
		// Resets the view timer of every banner scroll.
		foreach(GachaBannerScroll booster_scroll in m_GachaBannerScroll)
		{
			booster_scroll.ResetViewTimer();
		}
	}


	//--------------------------------------------------
	// 概要説明ウインドウ子クラス
	public class GachaMenu
	{
		public enum SELECT
		{
			NONE,
			GACHA,
		}
	
		private enum DESCRIPTION
		{
			SHOUHI = 0,
			NAME,
			NUMERIC,
			DE,
			KAI,
			NUM,
		}

		private MenuStateTutorialGachaTop parent;
		private MenuSprite window;
		/// <summary>
		/// Indexed by DESCRIPTION, whose NUM entry equals the five slots here.
		/// </summary>
		private MenuSprite[] description = new MenuSprite[5];
		private Vector3[] description_pos = new Vector3[5];
		/// <summary>
		/// Stays null when no description text is built; Update and the touch handlers check it to
		/// skip the text.
		/// </summary>
		private NumberSprite[] description_num;
		private Vector3[] description_num_pos;
		private NumberSprite[] draw_num;
		private Vector3[] draw_num_pos;
		/// <summary>
		/// Becomes GACHA when a complete touch ends on the window during WAIT.
		/// </summary>
		public SELECT select;

		/**
		 * コンストラクタ
		 */
		public GachaMenu(MenuStateTutorialGachaTop parent, GameObject root, GachaInfoManager.TYPE type, int cost, int draw, string coll_name,
			int layer, Vector3 pos, float scroll_y, bool scroll = true)
		{
			string banner_name = string.Empty;
			string description_name = string.Empty;
			// The type picks the window animation and the cost label; for a type outside these
			// four cases both names stay unset and no text is built.
			switch(type)
			{
			case GachaInfoManager.TYPE.RARE:
			{
				banner_name = "ssa/Menu/Gacha/assets/menu_gacha_button_rare_ssa";
				description_name = "menu_gacha_cost_name";
			}
			break;
			case GachaInfoManager.TYPE.CONTINUOUS:
			{
				banner_name = "ssa/Menu/Gacha/assets/menu_gacha_button_renzoku_ssa";
				description_name = "menu_gacha_cost_name";
			}
			break;
			case GachaInfoManager.TYPE.EVENT:
			{
				banner_name = "ssa/Menu/Gacha/assets/menu_gacha_button_event_ssa";
				description_name = "menu_gacha_cost_name";
			}
			break;
			case GachaInfoManager.TYPE.TICKET:
			{
				banner_name = "ssa/Menu/Gacha/assets/menu_gacha_button_ticket_ssa";
				description_name = "menu_gacha_cost_ticket_name";
			}
			break;
			}

			this.parent = parent;

			// ウインドウ
			window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			window.ChangeAnime(banner_name, 1);
			window.Play(0, 0);
			// The window height is read after the animation is set, and the window is offset on y
			// by minus half of it.
			int window_size = GetWindowSize();
			window.transform.parent = root.transform;
			window.transform.localPosition = new Vector3(pos.x, pos.y + -(window_size / 2), pos.z);
			window.CreateCollision(coll_name);
			// Moves the collision by minus the scroll offset, so the hit area stays under the
			// drawn window while scrolling.
			window.SetCollisionPosOffset(new Vector2(0.0f, -scroll_y));
			window.m_TouchBeganProc = GachaTouchBeganProc;
			window.m_TouchEndedProc = GachaTouchEndedProc;

			// ウインドウ上に表示する説明文
			description_num = null;
			if(description_name != string.Empty)
			{
				// ウインドウからテキストの原点を取得
				Vector3 text_pos = new Vector3(0, 0, -1);
				// The window's "text" position, with z set to -1, is the origin for the whole text
				// line.
				window.GetNullPos("text", ref text_pos.x, ref text_pos.y);

				// All five label sprites are created, but only those given an animation below are
				// later shifted, played and scaled.
				for(int i = 0; i < 5; ++i)
				{
					description[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					description[i].transform.parent = window.transform;
				}

				description[(int)DESCRIPTION.SHOUHI].ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_txt_shouhi_ssa", 1);
				description[(int)DESCRIPTION.SHOUHI].transform.localPosition = new Vector3(text_pos.x, text_pos.y, text_pos.z);
				description[(int)DESCRIPTION.NAME].ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_txt_nano_ssa", 1);
				description[(int)DESCRIPTION.NUMERIC].ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_txt_ko_ssa", 1);

				// コスト名
				description[(int)DESCRIPTION.NAME].transform.localPosition = new Vector3(text_pos.x, text_pos.y, text_pos.z);
				Vector3 name_pos = description[(int)DESCRIPTION.NAME].transform.localPosition;

				// コスト数値
				int number_length = (int)Math.Log10(cost > 0 ? cost : 1) + 1;
				string numeric_str = cost.ToString();
				description_num = new NumberSprite[number_length];
				description_num_pos = new Vector3[number_length];
				for(int i = 0; i < number_length; i++)
				{
					string number = numeric_str.Substring(i, 1);
					// Digits start 147 units right of the label and sit 20 apart, e.g. 147, 167,
					// 187 when the text origin is at x = 0.
					Vector3 numer_pos = new Vector3(name_pos.x + 147 + i * 20, name_pos.y, name_pos.z);
					description_num[i] = new NumberSprite(window.gameObject, numer_pos, int.Parse(number));
					description_num_pos[i] = numer_pos;
				}

				// 個
				Vector3 ko_pos = new Vector3(description_num_pos[0].x + 5 + (number_length) * 21, description_num_pos[0].y, description_num_pos[0].z);
				description[(int)DESCRIPTION.NUMERIC].transform.localPosition = ko_pos;

				float center = 0;
				// 連続で回すガチャ
				if(type == GachaInfoManager.TYPE.EVENT)
				{
					// で
					Vector3 de_pos = new Vector3(ko_pos.x + 30, ko_pos.y, ko_pos.z);
					description[(int)DESCRIPTION.DE].ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_txt_de_ssa", 1);
					description[(int)DESCRIPTION.DE].transform.localPosition = de_pos;

					// 回数
					int draw_length = (int)Math.Log10(draw > 0 ? draw : 1) + 1;
					string draw_str = draw.ToString();
					draw_num = new NumberSprite[draw_length];
					draw_num_pos = new Vector3[draw_length];
					for(int i = 0; i < draw_length; i++)
					{
						string number = draw_str.Substring(i, 1);
						Vector3 draw_pos = new Vector3(de_pos.x + 25 + i * 20, de_pos.y, de_pos.z);
						draw_num[i] = new NumberSprite(window.gameObject, draw_pos, int.Parse(number));
						draw_num_pos[i] = draw_pos;
					}

					// 回
					Vector3 kai_pos = new Vector3(draw_num_pos[0].x + 5 + (draw_length) * 21, draw_num_pos[0].y, draw_num_pos[0].z);
					description[(int)DESCRIPTION.KAI].ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_txt_kai_ssa", 1);
					description[(int)DESCRIPTION.KAI].transform.localPosition = kai_pos;

					// 中央寄せ調整
					center = (kai_pos.x + 30) / 2;
				}

				// Every used label and digit is shifted left by center, and the shifted positions
				// are stored as bases for Update's scaling.
				for(int i = 0; i < (int)DESCRIPTION.NUM; i++)
				{
					if(description[i].GetAnimName() != null)
					{
						Vector3 p = description[i].transform.localPosition;
						description[i].transform.localPosition = new Vector3(p.x - center, p.y, p.z);
						description_pos[i] = description[i].transform.localPosition;
						description[i].Play(0, 0);
					}
				}
				for(int i = 0; i < description_num.Length; i++)
				{
					Vector3 p = new Vector3(description_num_pos[i].x - center, description_num_pos[i].y, description_num_pos[i].z);
					description_num[i].SetPos(p);
					description_num_pos[i] = p;
				}
				if(type == GachaInfoManager.TYPE.EVENT)
				{
					// 連続ガチャの回数
					for(int i = 0; i < draw_num.Length; i++)
					{
						Vector3 p = new Vector3(draw_num_pos[i].x - center, draw_num_pos[i].y, draw_num_pos[i].z);
						draw_num[i].SetPos(p);
						draw_num_pos[i] = p;
					}
				}
			}

			if(scroll == true)
			{
				// Scroll layer is applied to the window and its children only when scroll is true.
				MenuSceneBase.SetLayer(window.gameObject, layer, true);
			}

			select = SELECT.NONE;
		}

		/**
		 * ガチャ宝箱の枠の縦幅を求める
		 */
		public int GetWindowSize()
		{
			// Height of the window's title part taken from its picture area; 0 when the window or
			// part is missing.
			int window_size = 0;

			if(window != null)
			{
				SsPartRes box_res_data = window.GetPartsRes("MENU_GACHA_title0");
				if(box_res_data != null)
				{
					window_size = box_res_data.PicArea.Bottom - box_res_data.PicArea.Top;
				}
			}
			return window_size;
		}

		/**
		 * 更新
		 */
		public void Update()
		{
			if(description_num != null)
			{
				// Scales the stored text positions and sizes by the title part's scale at the
				// window's current frame, so the text follows the window's animation.
				SsAnimation ss_anime = window.GetSsAnimation();
				SsPartRes part_res = window.GetPartsRes("MENU_GACHA_title0");
				int over_frame = (int)window.GetFrame();
				Vector3 scale = new Vector3(part_res.ScaleX(over_frame), part_res.ScaleY(over_frame), 1.0f);
				for(int i = 0; i < (int)DESCRIPTION.NUM; i++)
				{
					if(description[i].GetAnimName() != null)
					{
						description[i].transform.localPosition = new Vector3(description_pos[i].x*scale.x, description_pos[i].y*scale.y, description_pos[i].z);
						description[i].transform.localScale = scale;
					}
				}
				for(int i = 0; i < description_num.Length; i++)
				{
					description_num[i].SetPos(new Vector3(description_num_pos[i].x*scale.x, description_num_pos[i].y*scale.y, description_num_pos[i].z));
					// Digit x scale keeps the 0.1 base that NumberSprite sets at creation.
					description_num[i].SetScale(new Vector3(0.1f*scale.x, 1.0f*scale.y, 1.0f));
				}
			}
		}
	
		/**
		 * ガチャの宝箱を押した時
		 */
		private void GachaTouchBeganProc(MenuSpriteBase sprite)
		{
			// Presses play frames 0 to 3 on the window, labels and digits together, only while the
			// parent is in WAIT.
			if(parent.GetPhase() == (int)PHASE.WAIT)
			{
				MenuSprite box_btn = sprite as MenuSprite;
				box_btn.Play(0, 3);
				if(description_num != null)
				{
					for(int i = 0; i < (int)DESCRIPTION.NUM; i++)
					{
						if(description[i].GetAnimName() != null)
						{
							description[i].Play(0, 3);
						}
					}
					for(int i = 0; i < description_num.Length; i++)
					{
						description_num[i].Play(0, 3, false);
					}
				}
			}
		}
	
		/**
		 * ガチャの宝箱を離した時
		 */
		private void GachaTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if(parent.GetPhase() == (int)PHASE.WAIT)
			{
				MenuSprite box_btn = sprite as MenuSprite;
				// Release plays frames 3 to 10; only a touch that ended normally sets the
				// selection.
				box_btn.Play(3, 10);
				if(description_num != null)
				{
					for(int i = 0; i < (int)DESCRIPTION.NUM; i++)
					{
						if(description[i].GetAnimName() != null)
						{
							description[i].Play(3, 10);
						}
					}
					for(int i = 0; i < description_num.Length; i++)
					{
						description_num[i].Play(3, 10, false);
					}
				}

				if(state == TouchScreen.TouchState.Ended)
				{
					select = SELECT.GACHA;
				}
			}
		}

		//--------------------------------------------------
		// 数字表示クラス
		private class NumberSprite
		{
			private MenuSprite number_sprite;

			public NumberSprite(GameObject root, Vector3 pos, int number)
			{
				number_sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				number_sprite.transform.parent = root.transform;

				SsAnimation ss_anime = (Resources.Load("ssa/Menu/Gacha/assets/menu_gacha_txt_no_ssa") as SsAnimation);
				for(int i = 0; i < ss_anime.PartList.Length; i++)
				{
					if(ss_anime.PartList[i] == null) continue;

					if(ss_anime.PartList[i].Name == "MENU_GACHA_txt3")
					{
						// Each digit is a 30 by 30 cell in the 1024 by 1024 texture at row y 658,
						// so digit n starts at x = n * 30, e.g. 3 starts at 90.
						ss_anime.PartList[i].SetUVs(0 + number * 30, 658, 30, 30, 1024, 1024);
						break;
					}
				}

				number_sprite.ChangeAnime(ss_anime, 1);
				number_sprite.Play(0, 0);
				number_sprite.transform.localPosition = pos;
				// The x scale of 0.1 here is the base that GachaMenu.Update multiplies by the
				// window scale.
				number_sprite.transform.localScale = new Vector3(0.1f, 1.0f, 1.0f);
			}

			public Vector3 GetPos()
			{
				return number_sprite.transform.localPosition;
			}

			public void SetPos(Vector3 pos)
			{
				number_sprite.transform.localPosition = pos;
			}

			public void SetScale(Vector3 scale)
			{
				number_sprite.transform.localScale = scale;
			}

			public void Play(int start, int end, bool loop)
			{
				number_sprite.Play(start, end, loop);
			}
		}
	}
}
