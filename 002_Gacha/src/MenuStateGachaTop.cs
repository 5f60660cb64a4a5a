/*
 * Runs the gacha top menu: it fetches the gacha list from the server, using a separate tutorial
 * list when a tutorial-end gacha id is present in the scene's state parameters. It then queues
 * texture and mask loads for every distinct banner and button image. Once they arrive, it builds a
 * vertical scroll list holding an optional rotating top banner, one GachaObject row per gacha
 * entry and two legal-notice rows. Update drives a phase machine from CONNECT_LIST or
 * CONNECT_TUTORIAL_LIST through LOAD to WAIT, and from WAIT a touch leads to PLAYCHECK,
 * OPEN_WEBVIEW or OUT. Touch handlers in the nested classes share the phase and m_SelectIndex and
 * act only while the phase is WAIT, and ExecCommand feeds scripted tutorial input into the same
 * button logic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class MenuStateGachaTop : MenuStateBase
{
	/// <summary>
	/// Serves both as the fade-in and fade-out duration and as the delay before LoadCheck shows the
	/// loading indicator, so a load that finishes within 0.2 s shows no indicator.
	/// </summary>
	private const float LOADING_WAIT_SEC = 0.2f;

	/// <summary>
	/// CreateCommand turns command names into these values with Enum.Parse, which is case-sensitive
	/// and throws ArgumentException on a name not listed here.
	/// </summary>
	public enum CMD_TYPE
	{
		ENTER_GACHA,		// ガチャに進行
		JEWEL_DECIDE,		// 最終決定ボタン

		MAX,
	};

	/// <summary>
	/// Phases are compared by value as well as by name: IsTouchReady treats everything below WAIT
	/// (0 to 4) as not ready, so PLAYCHECK, OPEN_WEBVIEW and END count as ready.
	/// </summary>
	private enum PHASE
	{
		CONNECT_LIST = 0,
		CONNECT_TUTORIAL_LIST,
		LOAD,
		ERROR,
		OUT,
		WAIT,
		BANNER_MOVE,
		PLAYCHECK,
		OPEN_WEBVIEW,
		END = 99,
	};

	private int m_NextPhase;

	/// <summary>
	/// The list root and the scroll object are parented under this object, so destroying it in
	/// Destroy removes them as well.
	/// </summary>
	private GameObject m_Root;
	private GameObject m_ListRoot;

	/// <summary>
	/// World position of the tutorial gacha's play button, shifted by the scroll offset once the
	/// list has jumped to it. It is static, so other code can read it after InitSprite has run.
	/// </summary>
	public static Vector2 m_TutorialGachaBtnPos;

	/// <summary>
	/// Base class for the tappable legal-notice rows at the bottom of the list. Subclasses must set
	/// parent before calling Create, because Create registers its collision name through
	/// parent.m_MenuScroll.
	/// </summary>
	private abstract class ShopBannerBase
	{
		public MenuStateGachaTop parent;
		
		public MenuSprite window;
		public MenuText name;

		protected ShopBannerBase(){}

		/// <summary>
		/// Builds the row sprite under root at pos, with a 400 by 45 touch rect named col_name that
		/// is added to the scroll's collision list. It puts a right-anchored label, looked up in
		/// the string table by key text, on the sprite.
		/// </summary>
		protected void Create(GameObject root, Vector3 pos, float scroll_y, string col_name, string text)
		{
			window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			window.ChangeAnime("ssa/Menu/Other/assets/sub_banner2_anime_1_ssa", 1);
			window.Play(0, 0, false);
			window.transform.parent = root.transform;
			window.transform.localPosition = pos;
			
			window.CreateCollisionRect(col_name, new Rect(0f, -0.5f, 400f, 45f));
			window.m_TouchBeganProc = TouchBeganProc;
			window.m_TouchEndedProc = TouchEndedProc;
			
			// The label is parented to the transform generated for sprite part 1, so it follows
			// that part of the animation.
			Transform base_parts = window.GetSsSprite().GetPart(1).CreateTransform();
			
			parent.m_MenuScroll.AddCollisionList(col_name);
			
			name = MenuSceneBase.InstantiateMenuText(base_parts.gameObject).GetComponent<MenuText>();
			name.SetAnchor(TextAnchor.MiddleRight);
			name.gameObject.transform.localPosition = new Vector3(175f, 0f, -1f);
			name.ChangeFont("font/Custom/font_typeC");
			name.SetText(StringTable.Instance.GetText(text));
			name.SetCharacterSize(7f);
		}

		/// <summary>
		/// Plays the pressed frames 10 to 13 only while the owning state is in WAIT, so touches
		/// during loading, play check or fade-out leave the sprite alone.
		/// </summary>
		protected void TouchBeganProc(MenuSpriteBase sprite)
		{
			if(parent.GetPhase() != (int)PHASE.WAIT)
			{
				return;
			}

			MenuSprite ms = (MenuSprite)sprite;
			ms.Play(10, 13, false);
		}
	
		protected abstract void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state);
	}

	// 利用規約
	private class TermsOfUse : ShopBannerBase
	{
		/// <summary>
		/// The window is moved to layer only when scroll is true; with false it keeps the layer the
		/// instantiated sprite already had.
		/// </summary>
		public TermsOfUse(MenuStateGachaTop parent, GameObject root, int layer, Vector3 pos, float scroll_y, bool scroll = true)
		{
			this.parent = parent;
			Create(root, pos, scroll_y, "TermsOfUseCol", "rule_kiyaku");
			if(scroll)
			{
				MenuSceneBase.SetLayer(window.gameObject, layer, true);
			}
		}

		/// <summary>
		/// The release frames 14 to 19 play for any end state, but the purchase terms page opens
		/// only for a completed touch (Ended), so a cancelled touch just restores the sprite.
		/// </summary>
		protected override void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if(parent.GetPhase() != (int)PHASE.WAIT) { return; }

			MenuSprite ms = (MenuSprite)sprite;
			ms.Play(14, 19, false);

			if(state != TouchScreen.TouchState.Ended) { return; }

			parent.SetWebView(ConnectDefine.GetURLWebView("static/purchasekiyaku"));
		}
	}

	// 特定商取引法に基づく表記
	private class CommercialTransaction : ShopBannerBase
	{
		public CommercialTransaction(MenuStateGachaTop parent, GameObject root, int layer, Vector3 pos, float scroll_y, bool scroll = true)
		{
			this.parent = parent;
			Create(root, pos, scroll_y, "CommercialTransactionCol", "rule_tokutei");
			if(scroll)
			{
				MenuSceneBase.SetLayer(window.gameObject, layer, true);
			}
		}

		/// <summary>
		/// Follows the same flow as the terms row, but opens the trade-law URL and then logs
		/// results point 104.
		/// </summary>
		protected override void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if(parent.GetPhase() != (int)PHASE.WAIT) { return; }

			MenuSprite ms = (MenuSprite)sprite;
			ms.Play(14, 19, false);

			if(state != TouchScreen.TouchState.Ended) { return; }

			parent.SetWebView(ConnectDefine.GetURLTradeLaw());
			LogManager.AddLog(LogFormat.ResultsPointId("104", string.Empty));
		}
	}

	// 資金決済法に基づく表記
	private class FundsSettlement : ShopBannerBase
	{
		public FundsSettlement(MenuStateGachaTop parent, GameObject root, int layer, Vector3 pos, float scroll_y, bool scroll = true)
		{
			this.parent = parent;
			Create(root, pos, scroll_y, "FundsSettlementCol", "rule_kessai");
			if(scroll)
			{
				MenuSceneBase.SetLayer(window.gameObject, layer, true);
			}
		}

		/// <summary>
		/// Follows the same flow as the terms row, but opens the funds-settlement URL and logs
		/// results point 105.
		/// </summary>
		protected override void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if(parent.GetPhase() != (int)PHASE.WAIT) { return; }

			MenuSprite ms = (MenuSprite)sprite;
			ms.Play(14, 19, false);

			if(state != TouchScreen.TouchState.Ended) { return; }

			parent.SetWebView(ConnectDefine.GetURLFundSet());
			LogManager.AddLog(LogFormat.ResultsPointId("105", string.Empty));
		}
	}
	
	/// <summary>
	/// Holds the optional top banner data read from GashaTopBannerData: the image ids, the display
	/// height and the gap below it. Banner is set only when InitSprite builds the scroll, so
	/// UpdateScroll and ResetTimer do nothing before that.
	/// </summary>
	private class TopBannerInfo
	{
		public List<string> image;
		public float height;
		public float margin;
		
		public GachaBannerScroll Banner = null;
		
		public TopBannerInfo()
		{
			image = new List<string>();
			height = 0f;
			margin = 0f;
		}

		/// <summary>
		/// True only when at least one image is listed and none of them is empty or "-1". A single
		/// placeholder disables the whole top banner: ["10","-1"] gives false.
		/// </summary>
		public bool IsImageUse()
		{
			if(image == null) { return false; }
			if(image.Count < 1) { return false; }

			for(int i = 0; i < image.Count; i++)
			{
				if(image[i] == "" || image[i] == "-1") { return false; }
			}
			
			return true;
		}
		
		public void SetScrollBanner(GachaBannerScroll scroll)
		{
			Banner = scroll;
		}
		
		public void UpdateScroll(bool flg)
		{
			if(Banner == null) { return; }
			Banner.ScrollUpdate(flg);
		}
		
		public void ResetTimer()
		{
			if(Banner == null) { return; }
			Banner.ResetViewTimer();
		}
	}

	/// <summary>
	/// Static, so the offset outlives this state instance: WAIT stores it every frame and the next
	/// InitSprite passes it to SetCameraSetting as the starting scroll.
	/// </summary>
	public static float m_ScrollY {
		get;
		set;
	}
	private List<ShopBannerBase> m_ShopBanner = new List<ShopBannerBase>();

	/// <summary>
	/// One row of the gacha list: a MonoBehaviour on its own GameObject that owns the row's banner
	/// scroll, play button and optional fixed overlay image. It is made through CreateObj, since a
	/// MonoBehaviour has to be added with AddComponent.
	/// </summary>
	private class GachaObject : MonoBehaviour
	{
		/// <summary>
		/// Horizontal room kept free at the right edge for the scroll bar when the play button is
		/// placed.
		/// </summary>
		private const float SCROLL_BAR_W = 25f;

		private MenuStateGachaTop m_ParentState;
		private GachaBannerScroll m_GachaBannerScroll;
		private GachaButton m_GachaButton;
		private MenuPlane m_FixImage;

		private int m_Index;
		private GachaInfoManager.Info m_Info;

		private MenuScroll m_MenuScroll;

		public GachaObject(){}

		/// <summary>
		/// Init must follow, because until then the row has no button or banner scroll and
		/// GetButtonPos returns the zero vector.
		/// </summary>
		public static GachaObject CreateObj(MenuStateGachaTop scene, GameObject parent, int index, GachaInfoManager.Info info)
		{
			GachaObject obj = (new GameObject("GachaObject_" + index)).AddComponent<GachaObject>();
			obj.gameObject.transform.parent = parent.transform;
			obj.m_ParentState = scene;
			obj.m_Index = index;
			obj.m_Info = info;

			return obj;
		}

		/// <summary>
		/// Creates the row's banner scroll from the shared banner list, places the play button and
		/// adds a 640 by 640 fixed image plane when the row has one. All positions are local to
		/// this row's GameObject, which InitSprite centres on the row.
		/// </summary>
		public void Init(MenuScroll scroll, List<BannerTex> banner, List<BannerTex> btn)
		{
			m_MenuScroll = scroll;

			m_GachaBannerScroll = new GachaBannerScroll();
			m_GachaBannerScroll.Init(m_MenuScroll, gameObject, banner, 0f, m_Index, TouchArrowBeganProc, TouchArrowEndedProc, null, 0f);
			// Timer-reset requests are forwarded to the parent, which on its next WAIT update
			// resets the timers of every row and of the top banner together.
			m_GachaBannerScroll.SetResetTimerProc(m_ParentState.ResetTimerProc);

			// 座標計算
			float y = 0f;
			float x = 0f;

			//ガチャボタンとフィックスバナー描画
			m_GachaButton = GachaButton.Create(gameObject);
			// Puts the button at the lower right of the row. With image_height 400 and button_size
			// (200, 80): y = -200 + 40 = -160 and x = 320 - (100 + 25) = 195, where 320 is half of
			// the 640 width used for the fixed image.
			y -= m_Info.image_height / 2f;
			y += m_Info.button_size.y / 2f;
			x += 320f - (m_Info.button_size.x / 2f + (SCROLL_BAR_W));
			m_GachaButton.Init(m_MenuScroll, m_Info, btn, m_Index, m_Info.is_play, TouchGachaBtnBeganProc, TouchGachaBtnEndedProc);
			m_GachaButton.transform.localPosition = new Vector3(x, y, -10.0f);

			//固定イメージ有の場合は描画
			for(int i = 0; i < banner.Count; ++i)
			{
				if(m_Info.fix_image == banner[i].imageName)
				{
					m_FixImage = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
					m_FixImage.transform.parent = gameObject.transform;
					m_FixImage.transform.localPosition = new Vector3(0f, 0f, -20.0f);
					m_FixImage.SetTexture(banner[i].tex, banner[i].mask_tex, false);
					m_FixImage.SetSize(640, 640);
					m_FixImage.SetLayer(MenuSceneBase.GetLayerScrollMenu());
				}
			}
		}

		//オブジェクトごとの当たり判定と、レイヤーの調整
		public void AddCollisionList()
		{
			m_GachaButton.AddCollisionList();
			m_GachaBannerScroll.AddCollisionList();
		}

		//一枚絵アニメ更新
		public void UpdateObject()
		{
			// Passes true only while no gacha button is held, that is while m_SelectIndex is -1.
			m_GachaBannerScroll.ScrollUpdate(m_ParentState.m_SelectIndex == -1);
		}

		//バナースクロールクラスを返す
		public GachaBannerScroll GetScrollBanner()
		{
			return m_GachaBannerScroll;
		}

		//ボタンを押せ次への処理
		private void TouchGachaBtnBeganProc(MenuSpriteBase sprite)
		{
			// A press counts only when the first touch point passes IsPosInScrollArea. Storing
			// this row's index in m_SelectIndex marks it as the pending selection that the release
			// handler checks.
			if(m_ParentState.GetPhase () != (int)PHASE.WAIT) { return; }
			
			Vector2 pos = TouchScreen.Instance.GetTouchPos(0);
			if(m_ParentState.m_MenuScroll.IsPosInScrollArea(pos))
			{
				m_ParentState.m_SelectIndex = m_Index;
				m_GachaButton.TouchBeganCall();
			}
		}

		//ボタンを離して次への処理
		private void TouchGachaBtnEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// An early return outside WAIT leaves m_SelectIndex and the button animation
			// untouched.
			if(m_ParentState.GetPhase () != (int)PHASE.WAIT) {
				return; 
			}

			Vector2 pos = TouchScreen.Instance.GetTouchPos(0);
			// The parent handler fires only for a release inside the scroll area after a recorded
			// press. The selection is cleared and the release animation plays whether or not it
			// fired.
			if(m_ParentState.m_MenuScroll.IsPosInScrollArea(pos) 
			   && m_ParentState.m_SelectIndex != -1)
			{
				m_ParentState.TouchGachaBtnEnded(m_Index, state);
			}
			m_ParentState.m_SelectIndex = -1;
			m_GachaButton.TouchEndedCall();
		}

		private void TouchArrowBeganProc(MenuSpriteBase sprite)
		{
			if(m_ParentState.GetPhase() != (int)PHASE.WAIT) { return; }
			
			MenuSprite ms = (MenuSprite)sprite;
			ms.Play(10, 14, false);
		}
		
		/// <summary>
		/// The release frames 15 to 19 play before the phase check, so an arrow still returns to
		/// idle if the phase changed while it was held. A frame of 15 or later means the release is
		/// already playing.
		/// </summary>
		private void TouchArrowEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			string col_name = sprite.GetCollisionName();
			MenuSprite ms = (MenuSprite)sprite;
			if(ms.GetFrame() < 15)
			{
				ms.Play(15, 19, false);
			}
			
			if(m_ParentState.GetPhase() != (int)PHASE.WAIT) { return; }
			
			if(state != TouchScreen.TouchState.Ended) { return; }

			// バナー移動
			bool right_flg = (col_name.IndexOf("ArwR") != -1);
			m_GachaBannerScroll.SetBannerMove(right_flg);
		}
		
		/// <summary>
		/// Returns the button's world position, not its local one; InitSprite relies on this for
		/// the tutorial highlight.
		/// </summary>
		public Vector3 GetButtonPos()
		{
			if(m_GachaButton == null) { return new Vector3(0f, 0f, 0f); }

			return m_GachaButton.transform.position;
		}
	};
	private List<GachaObject> m_GachaObj = new List<GachaObject>();

	private MenuScroll m_MenuScroll;

	/// <summary>
	/// Index of the gacha whose button is held, or -1. Rows and the top banner read it to decide
	/// whether their banners auto-scroll.
	/// </summary>
	private int m_SelectIndex;
	/// <summary>
	/// Only one play-check flow exists at a time: TouchGachaBtnEnded destroys the previous flow
	/// before creating a new one.
	/// </summary>
	private GachaPlayCheckFlow m_GachaPlayCheckFlow;

	/// <summary>
	/// Set by ResetTimerProc and consumed in WAIT, so all banner timers restart on the same frame.
	/// </summary>
	private bool m_ScrollTimerReset;
	private TopBannerInfo m_TopBannerInfo = new TopBannerInfo();

	// 画像読み込み用のデータ
	private List<BannerTex> m_BannerTexList;
	private List<BannerTex> m_ButtonTexList;
	/// <summary>
	/// Counts distinct image names. Each name issues two loads (the texture and its mask), so
	/// LoadCheck waits for m_LoadedNum to reach twice this value.
	/// </summary>
	private int m_LoadNum = 0;
	private int m_LoadedNum = 0;
	/// <summary>
	/// Set by any load callback that returns null; LoadStart clears it before a retry.
	/// </summary>
	private bool m_IsResourceError = false;
	
	/// <summary>
	/// Seconds spent loading, or -1 once the loading indicator has been shown. It is never reset,
	/// so it stays -1 for later retries in the same state.
	/// </summary>
	private float m_LoadingTime = 0f;

	/// <summary>
	/// Server id of the tutorial-end gacha, or -1 outside the tutorial.
	/// </summary>
	private int m_TutorialGachaId;
	/// <summary>
	/// List index of that gacha, found in InitSprite, or -1 when it is absent from the list.
	/// </summary>
	private int m_TutorialGachaInfoId;

	private MenuWebViewWindow m_WebView = null;
	
	public MenuStateGachaTop(MenuSceneMain parent) : base(parent)
	{
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(true);
	}

	/// <summary>
	/// Enum.Parse throws for a type string that is not a CMD_TYPE name, so callers must pass exact
	/// names.
	/// </summary>
	public override Command CreateCommand(string type, bool press, int val = 0)
	{
		CMD_TYPE e_type = (CMD_TYPE)Enum.Parse(typeof(CMD_TYPE), type);
		return new Command(press, (int)e_type, val);  
	}

	/// <summary>
	/// Scripted tutorial input. ENTER_GACHA presses and releases the tutorial gacha's button by its
	/// list index, and the decide sound plays only when the release actually moved on. JEWEL_DECIDE
	/// forwards to the jewel confirmation inside the current play-check flow and returns false
	/// while none is open.
	/// </summary>
	public override bool ExecCommand(Command command)
	{
		switch((CMD_TYPE)command.type)
		{
		case CMD_TYPE.ENTER_GACHA:
			if(command.press)
			{
				// TouchGachaBtnBegan returns true for any index, so a scripted press always
				// reports success.
				return TouchGachaBtnBegan(m_TutorialGachaInfoId);
			}

			bool entered = TouchGachaBtnEnded(m_TutorialGachaInfoId, TouchScreen.TouchState.Ended);
			if(entered)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			}
			return entered;

		case CMD_TYPE.JEWEL_DECIDE:
			if(command.press)
			{
				if(m_GachaPlayCheckFlow != null && m_GachaPlayCheckFlow.m_GachaJewalConfirm != null)
				{
					return m_GachaPlayCheckFlow.m_GachaJewalConfirm.DecideTouchBegan();
				}
				return false;
			}

			bool decided = false;
			if(m_GachaPlayCheckFlow != null && m_GachaPlayCheckFlow.m_GachaJewalConfirm != null)
			{
				decided = m_GachaPlayCheckFlow.m_GachaJewalConfirm.DecideTouchEnded();
			}
			if(decided)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			}
			return decided;
		}

		return false;
	}
	
	~MenuStateGachaTop()
	{
	}
	
	/// <summary>
	/// The phase chosen here decides which list request Update sends on its first frame, so Init
	/// must run before the first Update.
	/// </summary>
	public override void Init()
	{
		m_SelectIndex = -1;

		m_Root = new GameObject("State_GachaTop");
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

		CircleMenu.Instance.SetCategory(CircleMenu.Category.GASHA);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.GACHA);
		m_ParentScene.SetReturnObjRenderEnable(true);

		// サーバーに取りに行っている最中は通信中アイコンを出しておく
		m_ParentScene.SetActiveConnecting(true);
		
		// ガチャリソースは量が多いのでリソース削除　
		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		m_ParentScene.MenuFadeIn(MenuStateGachaTop.LOADING_WAIT_SEC);

		// If the parent scene holds TutorialEndGachaId, this state loads the tutorial list and
		// sets TutorialEndGacha for the next state to read.
		if(m_ParentScene.ContainsTakeStateParam("TutorialEndGachaId"))
		{
			m_TutorialGachaId = m_ParentScene.GetTakeIntStateParam("TutorialEndGachaId");
			// チュートリアル終了後に出すチュートリアルの最後のガチャなら、リストを専用のものにしています
			m_ParentScene.SetGiveStateParam("TutorialEndGacha", "true");
			SetPhase((int)PHASE.CONNECT_TUTORIAL_LIST);
		}
		else
		{
			m_TutorialGachaId = -1;
			SetPhase((int)PHASE.CONNECT_LIST);
		}

		// Web Veiw 準備
		m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);
		
		SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_013, true);
	}

	/// <summary>
	/// ReqChangeState must come before StateOut so that the OUT phase finds Home as the next state
	/// and switches the circle menu category.
	/// </summary>
	public override void ProcReturnBtn()
	{
		ReqChangeState(MenuSceneMain.MenuState.Home);
		StateOut();
	}

	public override bool IsTouchReady()
	{
		if(GetPhase() < (int)PHASE.WAIT) { return false; }
		
		return true;
	}

	/// <summary>
	/// Each case drives one phase. Network and dialog callbacks move the machine forward by calling
	/// SetPhase, so a phase can change between frames.
	/// </summary>
	public override void Update()
	{
		switch(GetPhase())
		{
		case (int)PHASE.CONNECT_LIST :
			// The request is sent only inside the IsInitPhase block, and the circle menu stays
			// disabled until WAIT's entry step turns it back on.
			if(IsInitPhase())
			{
				CircleMenu.Instance.SetEnable(false);
				ConnectGachaList list = new ConnectGachaList(m_ParentScene, false, delegate(ConnectBase connect, ResponseData response)
				     {	
					// The connecting icon turned on in Init is cleared on every response,
					// successful or not.
					m_ParentScene.SetActiveConnecting(false);
					if(response.result)
					{
						JsonData raw = response.data.ToObject();
						if(raw != null && raw.GetJsonType() != JsonType.None)
						{
							if(GachaInfoManager.instance.ParseGachaList(raw))
							{
								GachaInfoManager.instance.CurrentReset();

								// GashaTopBannerData is optional. image_id is read as a list of
								// ids, image_size as the banner height and padding_size as the gap
								// below it; the last two go through float.Parse, which throws on
								// non-numeric text.
								JsonData app = raw.GetField("GashaTopBannerData");
								if(app != null)
								{
									JsonData image_id = app.GetField("image_id");
									if(image_id != null)
									{
										for(int i = 0, length = image_id.Count; i < length; ++i)
										{
											JsonData img = null;
											img = image_id[i];
											// Null entries are skipped rather than added as empty
											// names.
											if(img == null || img.ToString() == null) { continue; }
											m_TopBannerInfo.image.Add(img.ToString());
										}
									}

									image_id = app.GetField("image_size");
									if(image_id != null)
									{
										m_TopBannerInfo.height = float.Parse(image_id.ToString());
									}
				   
									image_id = app.GetField("padding_size");
									if(image_id != null)
									{
										m_TopBannerInfo.margin = float.Parse(image_id.ToString());
									}
								}

								// ReplaceGachaData must run before LoadStart, because it builds
								// the texture lists and m_LoadNum that LoadStart and LoadCheck
								// depend on.
								ReplaceGachaData();
								LoadStart();
								
								SetPhase((int)PHASE.LOAD);
							}
							else
							{
								// A list that fails to parse shows the server's error and returns
								// to Home when the dialog is dismissed.
								m_ParentScene.GetMenuMessageDialog().PlaySE();
								m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,
								(bool isYesOrOk)=>
								{
									ReqChangeState(MenuSceneMain.MenuState.Home);
									StateOut();
								}
								);
							}
						}
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,	
						(bool isYesOrOk)=>
						{
							ReqChangeState(MenuSceneMain.MenuState.Home);
							StateOut();
						}
						);
					}
				});
			}
			break;
			
		// The tutorial list skips top banner parsing. If it fails to parse, the tutorial gacha
		// step is skipped and the state returns home without a dialog.
		case (int)PHASE.CONNECT_TUTORIAL_LIST:
			if( IsInitPhase() )
			{
				CircleMenu.Instance.SetEnable(false);
				ConnectGachaList list = new ConnectGachaList(m_ParentScene, true, delegate(ConnectBase connect, ResponseData response)
				    {	
					m_ParentScene.SetActiveConnecting(false);
					if(response.result)
					{
						JsonData raw = response.data.ToObject();
						if(raw != null && raw.GetJsonType() != JsonType.None)
						{
							if(GachaInfoManager.instance.ParseGachaList(raw))
							{
								ReplaceGachaData();
								LoadStart();
								
								SetPhase((int)PHASE.LOAD);
							}
							else
							{
								MenuTutorialManager.Instance.SkipTutorialEndGacha();
								
								ReqChangeState(MenuSceneMain.MenuState.Home);
								StateOut();
							}
						}
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,	
						(bool isYesOrOk)=>
						{
							// A failed request re-enters this phase, so the request is sent again.
							SetPhase((int)PHASE.CONNECT_TUTORIAL_LIST);
						});
					}
				});
			}
			break;
		case (int)PHASE.LOAD :
			// InitSprite runs once, after every texture and mask callback has arrived without
			// error.
			if(LoadCheck())
			{
				InitSprite();
				SetPhase((int)PHASE.WAIT);
			}
			break;
		// Waits for the retry dialog that LoadCheck opened; its callback restarts the loads and
		// returns to LOAD.
		case (int)PHASE.ERROR :
			break;
		case (int)PHASE.WAIT :
			// The entry step re-enables the buttons and circle menu that SetWebView, the list
			// request and the play-check flow disabled, and clears any leftover selection.
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(true);
				CircleMenu.Instance.SetEnable(true);
				m_SelectIndex = -1;
			}
			
			m_MenuScroll.UpdateScroll(true);
			m_ScrollY = m_MenuScroll.GetScrollOffset();
			
			foreach(GachaObject obj in m_GachaObj)
			{
				obj.UpdateObject();
			}
			
			m_TopBannerInfo.UpdateScroll(m_SelectIndex == -1);
			
			// The pending reset is applied after the banner updates, so every row and the top
			// banner restart their timers on the same frame.
			if(m_ScrollTimerReset)
			{
				m_ScrollTimerReset = false;
				foreach(GachaObject obj in m_GachaObj)
				{
					obj.GetScrollBanner().ResetViewTimer();
				}
				m_TopBannerInfo.ResetTimer();
			}
			break;
		case (int)PHASE.OPEN_WEBVIEW :
			// Updates the scroll once on entry, then waits for the web view to close before
			// returning to WAIT.
			if(IsInitPhase()){ m_MenuScroll.UpdateScroll(true); }
			
			if(m_WebView.IsClose())
			{
				SetPhase((int)PHASE.WAIT);
			}
			break;
		case (int)PHASE.PLAYCHECK :
			if( IsInitPhase() )
			{
				m_MenuScroll.UpdateScroll(true);
			}
			
			// Update returns true when the flow has finished. The result then leads to the shop
			// (with this state set as the back state), back to WAIT on cancel, or to the gacha
			// state with the chosen gacha id made current.
			if( m_GachaPlayCheckFlow.Update() )
			{
				if ( m_GachaPlayCheckFlow.IsShop() ) 
				{
					m_ParentScene.SetBackState(MenuSceneMain.MenuState.GachaTop);
					ReqChangeState(MenuSceneMain.MenuState.Shop);
					m_ParentScene.MenuFadeOut(MenuStateGachaTop.LOADING_WAIT_SEC);
					SetPhase((int)PHASE.OUT);
				}
				else if(m_GachaPlayCheckFlow.IsCancel())
				{
					SetPhase((int)PHASE.WAIT);
				}
				else
				{
					GachaInfoManager.instance.SetCurrentInfo(m_GachaPlayCheckFlow.m_Info.id);
					ReqChangeState(MenuSceneMain.MenuState.Gacha);
					m_ParentScene.MenuFadeOut(MenuStateGachaTop.LOADING_WAIT_SEC);
					SetPhase((int)PHASE.OUT);
				}
			}
			break;
		case (int)PHASE.OUT :
			if( IsInitPhase() )
			{
				// m_MenuScroll is still null when StateOut runs before InitSprite, for example
				// after a list error sends the user home.
				if(m_MenuScroll != null)
				{
					m_MenuScroll.UpdateScroll(true);
				}
			}
			// After StateChangeSec in OUT the inputs are re-enabled, and the category switches to
			// HOME only when the next state is Home.
			if( GetPhaseSec() > StateChangeSec )
			{
				m_ParentScene.SetButtonEnable(true);
				CircleMenu.Instance.SetEnable(true);

				if(GetChangeState() == MenuSceneMain.MenuState.Home)
				{
					CircleMenu.Instance.SetCategory(CircleMenu.Category.HOME);
				}
				
				SetFinishState(true);
				SetPhase((int)PHASE.END);
			}
			break;
		}
	}
	
	/// <summary>
	/// Starts the slide-out of the list rows, then enters OUT, which finishes the state after
	/// StateChangeSec.
	/// </summary>
	public override void StateOut()
	{
		OutSprite();
		SetPhase((int)PHASE.OUT);
	}
	
	public override void Destroy()
	{
		// コリジョンを登録してある場合は必ず先にクリアする。
		if(m_MenuScroll != null)
		{
			m_MenuScroll.ClearCollisionList();
		}
		
		// Destroying the root also removes the list root and the scroll object parented under it.
		UnityEngine.Object.Destroy(m_Root);
		m_Root = null;
	}
	
	/// <summary>
	/// Builds the list from top to bottom: y_offset starts at 360 and drops by each item's height
	/// and margin, while max_h adds the same amounts and ends as the total scroll height. With a
	/// 200-high top banner, a 20 margin and a first row of image_height 400, that row is centred at
	/// 360 - 200 - 20 - 200 = -60.
	/// </summary>
	private void InitSprite()
	{
		int count = GachaInfoManager.instance.InfoLength();

		// チュートリアルのガチャIDがあれば、そのインデックスを最初に取得しておく(処理を軽くするため)
		m_TutorialGachaInfoId = -1;
		if(m_TutorialGachaId >= 0)
		{
			for(int idx = 0; idx < count; idx++)
			{
				GachaInfoManager.Info info = GachaInfoManager.instance.GetInfo(idx);
				if(info.id != m_TutorialGachaId) { continue; }
				
				m_TutorialGachaInfoId = idx;
				break;
			}
		}
		
		m_ListRoot = new GameObject("ListRoot");
		m_ListRoot.transform.parent = m_Root.transform;
		m_ListRoot.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		//////////////////////////////////////////////////////
		// GameObjectにMenuScrollをアタッチして返す

		GameObject obj = MenuSceneBase.InstantiateMenuScroll();
		obj.transform.parent = m_Root.transform;

		MenuScroll ms = obj.GetComponent<MenuScroll>();
		ms.Create(MenuSceneBase.GetLayerScrollMenu(),
		          0f,	
		          new Vector2(0f, 0f),	
		          new Vector2(0f, 0f),				
		          false,							
		          string.Empty);
		// m_MenuScroll is looked up again among m_Root's children; the later code uses it rather
		// than ms.
		m_MenuScroll = m_Root.GetComponentInChildren<MenuScroll>();
		m_MenuScroll.ResetScroll(false);
		// The starting offset is restored from the static m_ScrollY, so returning here can reopen
		// the list where it was left.
		m_MenuScroll.SetCameraSetting(m_ScrollY, new Vector2(0, -80f),		// 表示領域
		                                         new Vector2(639, 906f));
		m_MenuScroll.SetScrollEnable(true);
		// Clears any earlier registrations before the top banner, rows and legal-notice rows add
		// their collision names.
		m_MenuScroll.ClearCollisionList();
		
		int layer = MenuSceneBase.GetLayerScrollMenu();
		float max_h = 0f;
		float y_offset = 360f;
		float margin = 50f;
		float touchY = -1;

		// トップバナー
		if(m_TopBannerInfo.IsImageUse())
		{
			GachaBannerScroll scroll_banner = new GachaBannerScroll();
			scroll_banner.SetResetTimerProc(ResetTimerProc);
			
			// The top banner is centred at y_offset minus half its height, so its top edge sits at
			// 360. It is given index 999, where gacha rows pass their list index.
			scroll_banner.Init(m_MenuScroll, m_ListRoot, m_BannerTexList, y_offset - (m_TopBannerInfo.height / 2), 999,
			                   TouchArrowBeganProc, TouchArrowEndedProc, m_TopBannerInfo.image, m_TopBannerInfo.height);
			scroll_banner.AddCollisionList();

			m_TopBannerInfo.SetScrollBanner(scroll_banner);
			
			y_offset -= m_TopBannerInfo.height;
			max_h += m_TopBannerInfo.height;
			y_offset -= m_TopBannerInfo.margin;
			max_h += m_TopBannerInfo.margin;
		}
		
		// ガチャ情報の描画
		for(int i = 0; i < count; i++)
		{
			bool focusTutorialBtn = false;
			GachaInfoManager.Info info = GachaInfoManager.instance.GetInfo(i);

			// touchY takes max_h before the tutorial row is added, which is the distance from the
			// list top to that row's top edge.
			if(touchY < 0 && m_TutorialGachaId >= 0 && m_TutorialGachaInfoId >= 0 && i == m_TutorialGachaInfoId)
			{	// ガチャボタンタッチまでメニューをスクロールするよう指示
				touchY = max_h;
				focusTutorialBtn = true;
			}

			GachaObject obj1 = GachaObject.CreateObj(this, m_ListRoot, i, info);
			obj1.Init(m_MenuScroll, m_BannerTexList, m_ButtonTexList);
			obj1.transform.localPosition = new Vector3(0f, y_offset - info.image_height / 2, 0);
			obj1.AddCollisionList();
			m_GachaObj.Add(obj1);

			y_offset -= info.image_height;
			max_h += info.image_height;

			// イメージ演出用の座標を黒板に書いておく
			if(focusTutorialBtn)
			{
				m_TutorialGachaBtnPos = (Vector2)obj1.GetButtonPos();
				Debug.Log("BtnPos x="+m_TutorialGachaBtnPos.x+" y="+m_TutorialGachaBtnPos.y);
			}

			y_offset -= info.margin;
			max_h += info.margin;
		}
		
		// スクロールバーの調整
		Vector3 pos = m_MenuScroll.GetScrollBarPos();
		// Moves the scroll bar 5 units right and sets its width to 1.35.
		pos.x += 5;
		m_MenuScroll.SetScrollBarPos(pos);
		m_MenuScroll.GetScollBar().SetBarW(1.35f);
		
		// 規約描画
		m_ShopBanner.Clear();
		// The commercial transaction row sits 50 below the last row's margin and the
		// funds-settlement row 50 below that. 130 is then added to the height so the last row can
		// scroll fully into view.
		y_offset -= margin;
		max_h += margin;

		m_ShopBanner.Add(new CommercialTransaction(this, m_ListRoot, layer, new Vector3(0f, y_offset, 0f), m_ScrollY));
		y_offset -= margin;
		max_h += margin;

		m_ShopBanner.Add(new FundsSettlement(this, m_ListRoot, layer, new Vector3(0f, y_offset, 0f), m_ScrollY));
		max_h += 130f;

		// No play-check flow exists when the list is first shown.
		m_GachaPlayCheckFlow = null;

		m_MenuScroll.SetScrollHeight(m_ListRoot, max_h);

		// 最後にスクロールをガチャボタンまで移動させる
		if(touchY >= 0)
		{
			// The offset read back after UpdateScroll is used instead of touchY, so the stored
			// button y matches where the list actually came to rest.
			m_MenuScroll.SetScrollOffset(-touchY);
			m_MenuScroll.UpdateScroll(true);

			// 強制的に横スクロールも移動させた先の座標に合わせる
			float m_TutorialGachaBtnPosOffset = m_MenuScroll.GetScrollOffset();
			m_TutorialGachaBtnPos.y -= m_TutorialGachaBtnPosOffset;
			Debug.Log("m_TutorialGachaBtnPos x="+m_TutorialGachaBtnPos.x+" y="+m_TutorialGachaBtnPos.y);
		}

		// Slides the rows in from the left with a 0.014 s step.
		ListItemIn(m_ListRoot, count, MenuStateBase.DIR.LEFT, 0.014f);
	}
	
	private void OutSprite()
	{
		// Slides the rows out using the same count and direction as ListItemIn, with a 0.013 s
		// step.
		ListItemOut(m_ListRoot, GachaInfoManager.instance.InfoLength(), MenuStateBase.DIR.LEFT, 0.013f);
		
		foreach(GachaObject obj in m_GachaObj)
		{
			obj.GetScrollBanner().SetBannerIdx();
		}
	}
	
	/// <summary>
	/// Disables the buttons and circle menu while the page is open. OPEN_WEBVIEW returns to WAIT
	/// when it closes, and WAIT's entry step re-enables them.
	/// </summary>
	private void SetWebView(string url)
	{
		m_ParentScene.SetButtonEnable(false);
		CircleMenu.Instance.SetEnable(false);
		m_WebView.gameObject.name = "Gacha_Webview";
		m_WebView.SetUrl(url);
		m_WebView.Open();
		SetPhase((int)PHASE.OPEN_WEBVIEW);
	}
	
	/// <summary>
	/// Builds one BannerTex per use of an image, with info_id set to the gacha index, and counts
	/// distinct names for m_LoadNum. Banner and button names are deduplicated separately. Example:
	/// two gachas sharing button "b1", with banners ["x","y"] and ["y"] and no fixed image, give 3
	/// banner entries (2 distinct) and 2 button entries (1 distinct), so m_LoadNum = 3.
	/// </summary>
	private void ReplaceGachaData()
	{
		m_LoadNum = 0;
		m_BannerTexList = new List<BannerTex>();
		m_ButtonTexList = new List<BannerTex>();

		int info_length = GachaInfoManager.instance.InfoLength();
		List<string> banner_load_list = new List<string>();
		List<string> button_load_list = new List<string>();

		// トップバナー
		if(m_TopBannerInfo.IsImageUse())
		{
			for(int i = 0, length = m_TopBannerInfo.image.Count; i < length; ++i)
			{
				BannerTex bt = new BannerTex();
				bt.info_id = 0;
				bt.imageName = m_TopBannerInfo.image[i];
				m_BannerTexList.Add(bt);
				
				if(!banner_load_list.Contains(bt.imageName))
				{
					m_LoadNum++;
					banner_load_list.Add(bt.imageName);
				}
			}
		}
		
		for(int i = 0; i < info_length; i++ )
		{
			GachaInfoManager.Info info = GachaInfoManager.instance.GetInfo( i );
			
			//バナー群
			for(int j = 0, length = info.banner_id.Count; j < length; ++j)
			{
				BannerTex bt = new BannerTex();
				bt.info_id = i;
				bt.imageName = info.banner_id[j];
				m_BannerTexList.Add(bt);
				
				if(!banner_load_list.Contains(info.banner_id[j]))
				{
					m_LoadNum++;
					banner_load_list.Add(info.banner_id[j]);
				}
			}
			
			//固定絵、各ガチャ毎に固定で表示する絵があるか、無いなら"-1"、あるならIDが格納されている
			BannerTex bt_f = new BannerTex();
			if(info.fix_image != "-1")
			{
				bt_f.info_id = i;
				bt_f.imageName = info.fix_image;
				m_BannerTexList.Add(bt_f);
				
				if(!banner_load_list.Contains(info.fix_image))
				{
					m_LoadNum++;
					banner_load_list.Add(info.fix_image);
				}
			}
			
			//プレイボタン
			BannerTex bt_b = new BannerTex();
			bt_b.info_id = i;
			bt_b.imageName = info.button_id;
			m_ButtonTexList.Add(bt_b);
			
			if(!button_load_list.Contains(info.button_id))
			{
				m_LoadNum++;
				button_load_list.Add(info.button_id);
			}
		}
	}
	
	/// <summary>
	/// For each distinct name in each list, issues two AD_HOC loads: the image and its mask name
	/// from GetMaskFileName. The lists are deduplicated exactly as ReplaceGachaData counted them,
	/// so exactly 2 × m_LoadNum callbacks arrive. It also runs again on retry, so it resets the
	/// counter and error flag first.
	/// </summary>
	private void LoadStart()
	{
		m_IsResourceError = false;
		m_LoadedNum = 0;

		List<string> load_list = new List<string>();
		
		foreach(BannerTex texBtn in m_ButtonTexList)
		{
			if(load_list.Contains(texBtn.imageName)) { continue; }

			load_list.Add(texBtn.imageName);
			AssetBundleManager.LoadResource(texBtn.imageName, delegate(UnityEngine.Object res){
				// The counter goes up on failure too, so LoadCheck can finish and report the error
				// instead of waiting forever.
				m_LoadedNum++;
				if(res == null)
				{
					m_IsResourceError = true;
				}
				else
				{
					// The result is matched by res.name against every entry with the requested
					// name, so duplicate entries share one texture; this depends on the loaded
					// object's name equalling the requested image name.
					string imageName = res.name;
					foreach(BannerTex texBtn_ in m_ButtonTexList)
					{
						if(texBtn_.imageName == imageName)
						{
							texBtn_.tex = res as Texture2D;
						}	
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
			AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName(texBtn.imageName), delegate(UnityEngine.Object res){
				m_LoadedNum++;
				if(res == null)
				{
					m_IsResourceError = true;
				}
				else
				{
					string imageName = res.name;
					foreach(BannerTex texBtn_ in m_ButtonTexList)
					{
						// Mask results are matched by comparing each entry's mask name, not its
						// image name.
						if(TextureImportDatabase.GetMaskFileName(texBtn_.imageName) == imageName)
						{
							texBtn_.mask_tex = res as Texture2D;
						}	
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}
		
		load_list = new List<string>();
		foreach(BannerTex texBanner in m_BannerTexList)
		{
			if(load_list.Contains(texBanner.imageName)) { continue; }

			load_list.Add(texBanner.imageName);
			AssetBundleManager.LoadResource(texBanner.imageName, delegate(UnityEngine.Object res){
				m_LoadedNum++;
				if(res == null)
				{
					m_IsResourceError = true;
				}
				else
				{
					string imageName = res.name;
					foreach(BannerTex texBanner_ in m_BannerTexList)
					{
						if(texBanner_.imageName == imageName)
						{
							texBanner_.tex = res as Texture2D;
						}	
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
			AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName(texBanner.imageName), delegate(UnityEngine.Object res){
				m_LoadedNum++;
				if(res == null)
				{
					m_IsResourceError = true;
				}
				else
				{
					string imageName = res.name;
					foreach(BannerTex texBanner_ in m_BannerTexList)
					{
						if(TextureImportDatabase.GetMaskFileName(texBanner_.imageName) == imageName)
						{
							texBanner_.mask_tex = res as Texture2D;
						}	
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}
		
	}
	
	/// <summary>
	/// Returns true only after all 2 × m_LoadNum callbacks have run and none failed. The loading
	/// indicator appears once the time spent here passes 0.2 s. On error it switches to ERROR and
	/// shows a Retry dialog whose callback reloads everything, and it returns false.
	/// </summary>
	private bool LoadCheck()
	{
		if( m_LoadingTime != -1 )
		{
			m_LoadingTime += Time.deltaTime;
			if( m_LoadingTime > MenuStateGachaTop.LOADING_WAIT_SEC )
			{
				m_LoadingTime = -1;
				m_ParentScene.SetActiveLoading( true );
			}
		}
		if ( m_LoadedNum < m_LoadNum * 2 )
		{
			return false;
		}
		m_ParentScene.SetActiveLoading( false );
		if ( m_IsResourceError )
		{
			Debug.Log("MenuStateGachaTop ResourceLoadError...");
			SetPhase((int)PHASE.ERROR);
			m_ParentScene.DispMessageDialog( "リソースエラー\n再度通信を行ってください", MenuMessageDialog.Type.Retry,
			(bool isYes)=>
			{
				LoadStart();
				SetPhase((int)PHASE.LOAD);
			});
		}
		else
		{
			Debug.Log("MenuStateGachaTop LoadComplete!");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Expects a collision name of GachaBtn followed by a list index: "GachaBtn3" gives 3, and a
	/// name with no number after removing "GachaBtn" is ignored.
	/// </summary>
	private void TouchGachaBtnBeganProc(MenuSpriteBase sprite)
	{
		if(GetPhase() != (int)PHASE.WAIT) { return; }
		

		string col_name = sprite.GetCollisionName();
		int id = -1;
		if(!int.TryParse(col_name.Replace("GachaBtn", string.Empty), out id))
		{
			return;
		}
		m_SelectIndex = id;
		
		// プレイ出来る状態だったら、開始演出
		if(GachaInfoManager.instance.GetInfo(id).is_play)
		{
			TouchGachaBtnBegan(id);
		}
	}

	/// <summary>
	/// Accepts the press for any index.
	/// </summary>
	private bool TouchGachaBtnBegan(int info_idx)
	{
		return true;
	}
	
	private void TouchGachaBtnEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		string col_name = sprite.GetCollisionName();
		// The selection is cleared before parsing, so a held state ends even when the name cannot
		// be parsed.
		m_SelectIndex = -1;

		int id = -1;
		if(!int.TryParse(col_name.Replace("GachaBtn", string.Empty), out id))
		{
			return;
		}
		TouchGachaBtnEnded(id, state);
	}
	
	/// <summary>
	/// Accepts only a completed touch, in WAIT, on a gacha flagged is_play. Entries flagged
	/// is_detail open the sub page for that gacha id; the others start a play-check flow. Both
	/// paths log results point 103 with the gacha id and return true.
	/// </summary>
	private bool TouchGachaBtnEnded(int info_idx, TouchScreen.TouchState state)
	{	
		if(GetPhase() != (int)PHASE.WAIT)
		{
			return false;
		}
		
		if(state != TouchScreen.TouchState.Ended)
		{
			return false;
		}
		
		//プレイ出来る状態かチェック
		if ( !GachaInfoManager.instance.GetInfo(info_idx).is_play )
		{
			return false;
		}

		if(GachaInfoManager.instance.GetInfo(info_idx).is_detail)
		{
			MenuStateGachaSubPage.m_ViewGachaID = GachaInfoManager.instance.GetInfo(info_idx).id;
			ReqChangeState(MenuSceneMain.MenuState.GachaSubPage);
			// This goes straight to OUT without StateOut, so the row slide-out is not started on
			// this path.
			SetPhase((int)PHASE.OUT);
		}
		else
		{
			m_ParentScene.SetButtonEnable(false);
			CircleMenu.Instance.SetEnable(false);

			if(m_GachaPlayCheckFlow != null)
			{
				m_GachaPlayCheckFlow.Destroy();
				m_GachaPlayCheckFlow = null;
			}

			// The selection stays set through PLAYCHECK, which keeps banner auto-scroll paused
			// until WAIT's entry step clears it.
			m_SelectIndex = info_idx;
			m_GachaPlayCheckFlow = new GachaPlayCheckFlow(m_ParentScene, 
														  m_Root,
														  GachaInfoManager.instance.GetInfo(info_idx),
														  false,
														  (m_TutorialGachaInfoId >= 0),
														  -1);
			SetPhase((int)PHASE.PLAYCHECK);
		}
		
		LogManager.AddLog( LogFormat.ResultsPointId( "103", GachaInfoManager.instance.GetInfo(info_idx).id.ToString() ) );
		return true;
	}

	//引く前後のウィンドウ矢印
	private void TouchArrowBeganProc(MenuSpriteBase sprite)
	{
		if(GetPhase() != (int)PHASE.WAIT) { return; }
		
		MenuSprite ms = (MenuSprite)sprite;
		ms.Play(10, 14, false);
	}
	
	/// <summary>
	/// Reads the row index from a collision name of the form ArwR followed by a number or ArwL
	/// followed by a number; right_flg is true only for the ArwR form. The release frames play
	/// before the phase check, as in the row's own arrow handler.
	/// </summary>
	private void TouchArrowEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		string col_name = sprite.GetCollisionName();
		int info_idx = -1;
		bool right_flg = int.TryParse(col_name.Replace("ArwR", string.Empty), out info_idx);
		if(!right_flg) { int.TryParse(col_name.Replace("ArwL", string.Empty), out info_idx); }
		
		MenuSprite ms = (MenuSprite)sprite;
		if(ms.GetFrame() < 15)
		{
			ms.Play(15, 19, false);
		}
		
		if(GetPhase() != (int)PHASE.WAIT) { return; }
		
		if(state != TouchScreen.TouchState.Ended) { return; }

		if(info_idx == -1) { return; }
	}

	/// <summary>
	/// Only raises a flag; WAIT resets every banner timer on its next update.
	/// </summary>
	private void ResetTimerProc()
	{
		m_ScrollTimerReset = true;
	}
}
