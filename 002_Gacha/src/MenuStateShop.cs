/*
 * Runs the shop menu as a phase machine that Update drives once per frame. The flow is CONNECT,
 * which fetches product data; LOAD, which builds and sets up the shop object; IN; CHECK_PARENTAL,
 * which may show a password dialog; then MAIN and NO_CONTROL alternate; OUT hands over to the next
 * menu state or to the battle scene. Init runs first and may skip the shop entirely, sending the
 * player to birthday input. The root object built in Load owns every created display object, so
 * Destroy removes them all through it. m_NextState carries the chosen destination from the back
 * button, the link and dialog handlers into the OUT phase.
 */
using UnityEngine;

/// <summary>
/// ショップ.
/// </summary>
public class MenuStateShop : MenuStateBase
{
	/// <summary>
	/// フェーズ.
	/// </summary>
	private enum Phase
	{
		/// <summary>
		/// CONNECT is value 0; CONNECT_ERROR and CHECK_PARENTAL_ERROR have no case in Update, so
		/// nothing runs while their dialogs are open.
		/// </summary>
		CONNECT = 0,	//!< 接続.
		CONNECT_ERROR,	//!< 接続エラー.
		LOAD,			//!< 初期設定.
		IN,				//!< イン.
		CHECK_PARENTAL,	//!< ペアレンタルチェック.
		CHECK_PARENTAL_ERROR,	//!< ペアレンタルチェックエラー.
		OUT,			//!< アウト.
		MAIN,			//!< メイン.
		/// <summary>
		/// Entered while the shop object reports it is not waiting; buttons and the circle menu
		/// stay disabled until it waits again or asks to finish.
		/// </summary>
		NO_CONTROL,		//!< 何も無い時間.
		NONE,			//!< ヌル.
	};

	//! 安心と安全URL用.
	private const string COLNAME_ANSIN					= "shop_col_ansin";

	//! ペアレンタル.
	private const string COLNAME_PARENTAL_OK			= "shop_col_parental_ok";
	private const string COLNAME_PARENTAL_CANCEL		= "shop_col_parental_cancel";

	/// <summary>
	/// Parent of every object this state creates, so destroying it in Destroy cleans up the items,
	/// the scroll, the help text and the parental dialog.
	/// </summary>
	private GameObject m_Root				= null;	//!< ルートオブジェクト.
	private GameObject m_ItemRoot			= null;	//!< アイテムを束ねるルートオブジェクト.
	private MenuScroll m_MenuScroll			= null;

	private ShopObject m_ShopObject			= null;
	private GameObject m_Other				= null;
	private MenuText m_TxtAnsinMes			= null;
	private MenuText m_TxtAnsinLink			= null;

	private int m_SelectIdx					= 0;	//!< 購入するアイテムの種類.
	/// <summary>
	/// -1 means no destination chosen; OUT only requests a state change when this holds a MenuState
	/// value.
	/// </summary>
	private int m_NextState					= -1;
	private string m_StrError				= null;
	private string m_StrErrorCode			= null;
	private int m_ErrorCount				= 0;

	/// <summary>
	/// Set from whether battle save data exists; it hides the circle menu, shrinks the scroll
	/// margin, omits the safety block and makes leaving go back to battle.
	/// </summary>
	private bool m_isInBattleShop			= false;	//!< true:戦闘中行動でショップに入った.
	private bool m_IsAutoBattle				= false;	//!< オート戦闘中かどうか戦闘中のショップか.

	private string m_BillingItemName		= "";

	private GameObject m_ParentalCheck		= null;
	private MenuInputTextBox m_ParentalTextBox	= null;

	private ShortHelp m_ShortHelp			= null;
	private string m_ShortHelpStr			= "";

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public MenuStateShop(MenuSceneMain parent) : base(parent)
	{
	}

	/// <summary>
	/// アイテムがタッチで押された時の処理
	/// </summary>
	private void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		MenuSprite item = sprite.GetComponent<MenuSprite>();
		// Plays frames 10 to 15 once on press; the release handler below continues with frames 16
		// to 19.
		item.Play(10, 15, false);
	}

	/// <summary>
	/// アイテムがタッチで押された後の処理
	/// </summary>
	private void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite item = sprite.GetComponent<MenuSprite>();
		item.Play(16, 19, false);
	}

	/// <summary>
	/// デストラクタ.
	/// </summary>
	~MenuStateShop()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Init()
	{
		m_isInBattleShop = BattleSave.IsEnableBattleSaveData();
		if (m_isInBattleShop)
		{
			m_IsAutoBattle = BattleSetting.instance.m_IsAutoBattle;
		}
		else
		{
			m_IsAutoBattle = false;
		}

		CircleMenu.Instance.SetCategory(CircleMenu.Category.SHOP);
		if (m_isInBattleShop)
		{
			CircleMenu.Instance.SetVisible(false);
			CircleMenu.Instance.SetEnable(false);
		}

		// The flag is compared as the string "true"; any other value, including null, sends the
		// player to birthday input before the shop opens, and the isBattle parameter passes the
		// battle origin on.
		if (UserStatusManager.Get().is_register_birth_date != "true")
		{
			if (m_isInBattleShop)
			{
				m_ParentScene.SetGiveStateParam("isBattle", "true");
			}
			ReqChangeState(MenuSceneMain.MenuState.BirthdayInput);
			SetPhase((int)Phase.NONE);
			// Finishing here means none of the setup below runs and Update sees only the NONE
			// phase.
			SetFinishState(true);
			return;
		}

		m_NextState		= -1;

		//ステータスウィンドウを表示
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);

		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.SHOP);

		m_ParentScene.SetReturnObjRenderEnable(true);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Load()
	{
		// Called only from the successful product-data callback, so m_ShopObject and m_ItemRoot
		// exist before the LOAD phase calls LoadStart on them.
		m_BillingItemName = StringTable.Instance.GetText("billing_item");
		//生成
		{
			//ルート生成
			{
				m_Root = new GameObject("State_Shop");
				m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

				m_ItemRoot = new GameObject("ItemRoot");
				m_ItemRoot.transform.parent = m_Root.transform;
				// The item list starts 220 units above the root; CreateObj positions the rest
				// relative to this root.
				m_ItemRoot.transform.localPosition = new Vector3(0.0f, 220.0f);

				m_ShortHelpStr = "";
				m_ShortHelp = ShortHelp.Create(m_Root);
				m_ShortHelp.SetYPos(340);
				m_ShortHelp.SetVisible(true);
			}
			//Buy生成
			{
				m_ShopObject = ShopObject.Create(m_ItemRoot);
			}
		}
	}

	/// <summary>
	/// 戻り処理
	/// </summary>
	public override void ProcReturnBtn()
	{
		// Inside a battle the back button leaves at once in any phase; outside it only works in
		// MAIN, so it cannot interrupt loading or the parental check.
		if (m_isInBattleShop)
		{
			//backstateに移行
			m_ParentScene.MenuFadeOut(0.2f, 0.0f);
			SetPhase((int)Phase.OUT);
		}
		else
		{
			if (GetPhase() != (int)Phase.MAIN)
				return;

			m_NextState = (int)m_ParentScene.GetBackState();
			// Returning to Home only fades the menu; other back states slide the item list out
			// through StateOut.
			if (m_NextState == (int)MenuSceneMain.MenuState.Home)
			{
				m_ParentScene.MenuFadeOut(0.2f, 0.0f);
				SetPhase((int)Phase.OUT);
			}
			else
			{
				StateOut();
			}
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update()
	{
		switch (GetPhase())
		{
		//接続
		case (int)Phase.CONNECT:
			{
				if (IsInitPhase())
				{
					m_ParentScene.SetActiveConnecting(true);
					// The connecting indicator stays on until the response arrives; only on
					// success is the billing list filled and Load run before moving to LOAD.
					new ConnectGetProductData(m_ParentScene, (connect, response) => {
						m_ParentScene.SetActiveConnecting(false);

						//UIで描画物を設定
						if (response.result)
						{
							BillingManager.SetItemList(BillingItemData.BillingDataTable);

							Load();	//ロード開始

							//次へ行く前に前準備
							SetPhase((int)Phase.LOAD);
						}
						else
						{
							SetPhase((int)Phase.CONNECT_ERROR);

							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.MessageDialogUseBG();

							m_ParentScene.DispMessageDialog(
								response.error,
								MenuMessageDialog.Type.Retry,
								(bool isYes) =>
								{
									// Any answer on the retry dialog puts the state back to
									// CONNECT, the phase whose init step sends the product
									// request.
									SetPhase((int)Phase.CONNECT);
								},
								0
							);
						}
					});
				}
			}
			break;

		//素材ロード
		case (int)Phase.LOAD:
			{
				if (IsInitPhase())
				{
					m_ShopObject.LoadStart();
				}
				// Polled every frame until the shop object is ready; then the list slides in from
				// the left with one entry per billing item and the menu fades in.
				if (m_ShopObject.IsStandBy())
				{
					m_ShopObject.Setup();
					m_ShortHelpStr = ShortMessageManager.GetMessage("nano_shop");
					m_ShortHelp.SetText(m_ShortHelpStr);

					CreateObj();

					SetPhase((int)Phase.IN);
					ListItemIn(m_ItemRoot, BillingItemData.GetListLength(), DIR.LEFT, 0.0f, false, false);
					m_ParentScene.MenuFadeIn(0.2f, 0.0f);
				}
			}
			break;

		//ステートイン
		case (int)Phase.IN:
			{
				if (IsInitPhase())
				{
					m_ParentScene.SetActiveConnecting(false);
				}

				// IN lasts a single frame: it hides the connecting indicator and moves straight on
				// to the parental check.
				SetPhase((int)Phase.CHECK_PARENTAL);
			}
			break;

		case (int)Phase.CHECK_PARENTAL:
			{
				if (IsInitPhase())
				{
					if (!LogManager.GetOptionData().Parental)
					{
						SetPhase((int)Phase.MAIN);
						// This break leaves the whole switch, so the text box Update below is
						// skipped; m_ParentalTextBox is only created when the parental option is
						// on.
						break;
					}

					m_ShopObject.SetEnable(false);

					// The dialog is built once; the OK and cancel buttons both route to
					// TouchEndedProc_Parental, which tells them apart by collision name.
					if (m_ParentalCheck == null)
					{
						m_ParentalCheck = new GameObject("shop_ParentalCheck");
						m_ParentalCheck.transform.parent = m_Root.transform;
						m_ParentalCheck.transform.localPosition = new Vector3(0, 0, -100);

						//背景生成
						{
							ColorPlate colPlate = ColorPlate.Create(m_ParentalCheck,"ColorPlate");
							colPlate.SetSize(639, 1136);
							colPlate.SetPosition(new Vector3(0, 0, 10));
							colPlate.SetColor(new Color(0,0,0,0.5f));
							colPlate.SetVisible(true);
						}

						//メニューSS生成
						MenuSprite menuSs = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						menuSs.transform.parent = m_ParentalCheck.transform;
						menuSs.transform.localPosition = new Vector3(0,0,0);
						menuSs.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa" ,1);


						//ボタン生成
						{
							MenuDialogBtn btn = new MenuDialogBtn("shop_parental_btn1", menuSs.gameObject, true, false);
							btn.SetDecideCallbackFunc(TouchEndedProc_Parental);
							btn.SetPosition(new Vector3(-120, -100, -5));
							btn.CreateCollision(COLNAME_PARENTAL_OK,"");
							btn.SetText("OK");

							btn = new MenuDialogBtn("shop_parental_btn2", menuSs.gameObject, true, false);
							btn.SetDecideCallbackFunc(TouchEndedProc_Parental);
							btn.SetPosition(new Vector3(120, -100, -5));
							btn.CreateCollision(COLNAME_PARENTAL_CANCEL,"");
							btn.SetText("キャンセル");
						}

						//入力枠生成
						{
							m_ParentalTextBox = new MenuInputTextBox();
							// The input box is created with a limit of 11 characters and cleared
							// to empty.
							m_ParentalTextBox.Init(m_ParentalCheck, "txt_frame", 10, false, 11);
							m_ParentalTextBox.SetPos(new Vector3(0, 0, -5));
							m_ParentalTextBox.SetVisible(true);
							m_ParentalTextBox.SetInputText("", 11);
						}

						//テキスト
						MenuText txt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						txt.transform.parent = m_ParentalCheck.transform;
						txt.transform.localPosition = new Vector3(0, 100, -5);
						txt.SetAlignment(TextAlignment.Center);
						txt.SetAnchor(TextAnchor.MiddleCenter);
						txt.SetText(StringTable.Instance.GetText("menu_shop_parental_mes"));
					}
				}

				//更新
				m_ParentalTextBox.Update();
			}
			break;

		case (int)Phase.MAIN:
			{
				if (IsInitPhase())
				{
					StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
					m_ParentScene.SetButtonEnable(true);
					CircleMenu.Instance.SetEnable(true);
					m_ShopObject.SetEnable(true);
				}

				// 安心と安全
				if(TouchCollisionManager.Instance.GetCollisionState(COLNAME_ANSIN) == TouchScreen.TouchState.Began)
				{
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
					m_NextState = (int)MenuSceneMain.MenuState.Option;
					StateOut();
				}
				else
				{
					m_MenuScroll.UpdateScroll(true);

					m_ShopObject.UpdateScrollOffset(m_MenuScroll.GetScrollOffset());

					// When the shop object stops waiting, the scroll is reset and control moves to
					// NO_CONTROL.
					if (m_ShopObject.IsWait() == false)
					{
						m_MenuScroll.ResetScroll(false);
						SetPhase((int)Phase.NO_CONTROL);
					}
				}
			}
			break;
		case (int)Phase.OUT:
			{
				// Waits for StateChangeSec so the fade or slide-out can finish before changing
				// state.
				if (GetPhaseSec() > StateChangeSec)
				{
					if (m_isInBattleShop)
					{
						// Auto battle continues through the AutoBattle menu state; manual battle
						// loads the BattleCommon scene directly and skips SetFinishState.
						if (m_IsAutoBattle)
						{
							m_NextState = (int)MenuSceneMain.MenuState.AutoBattle;
						}
						else
						{
							BattleManager.IsDebug = false;
							SetPhase((int)Phase.NONE);
							Application.LoadLevel("BattleCommon");
							break;
						}
					}
					if (m_NextState != -1)
					{
						ReqChangeState((MenuSceneMain.MenuState)m_NextState);
					}

					SetPhase((int)Phase.NONE);
					SetFinishState(true);
				}
			}
			break;
		//制御しない期間
		case (int)Phase.NO_CONTROL:
			if (IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(false);
				CircleMenu.Instance.SetEnable(false);
			}

			// A finish request from the shop object sends the player Home; otherwise MAIN resumes
			// once the shop object is waiting again.
			if (m_ShopObject.IsFinishRequest())
			{
				m_NextState = (int)MenuSceneMain.MenuState.Home;
				StateOut();
			}
			else
			{
				if (m_ShopObject.IsWait())
				{
					SetPhase((int)Phase.MAIN);
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// ステート出る時の処理
	/// </summary>
	public override void StateOut()
	{
		if(m_ItemRoot != null)
		{
			// The guard matters when StateOut runs before Load has built the item root.
			ListItemOut(m_ItemRoot, 5, DIR.RIGHT, 0.0f, false, false);
		}

		SetPhase((int)Phase.OUT);
	}

	/// <summary>
	/// ステートが完全に破棄する時の処理
	/// </summary>
	public override void Destroy()
	{
		GameObject.Destroy(m_Root);
		m_Root = null;
	}

	//ペアレンタルチェック結果ダイアログ
	private void TouchEndedProc_Parental(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// Taps are ignored outside CHECK_PARENTAL, so the buttons do nothing while the error
		// dialog has the phase at CHECK_PARENTAL_ERROR.
		if (GetPhase() != (int)Phase.CHECK_PARENTAL)
			return;

		string colName = sprite.GetCollisionName();
		//OK
		if(colName == COLNAME_PARENTAL_OK)
		{
			//データ送信
			new ConnectParentalPassCheck(m_ParentScene, m_ParentalTextBox.GetInputText(), (connect, response) => 
				{
					if(response.result)
					{
						GameObject.Destroy(m_ParentalCheck);
						SetPhase((int)Phase.MAIN);
					}
					else
					{
						SetPhase((int)Phase.CHECK_PARENTAL_ERROR);
						
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.MessageDialogUseBG();

						m_ParentScene.DispMessageDialog(
							StringTable.Instance.GetText("menu_shop_parental_error"),
							MenuMessageDialog.Type.Ok,
							(bool isYes) =>
							{
								SetPhase((int)Phase.CHECK_PARENTAL);
							},
							0
						);
					}
				}
			);
		}
		//キャンセル
		else
		{
			// Cancel closes the dialog and leaves for Home through the normal slide-out.
			GameObject.Destroy(m_ParentalCheck);
			
			m_NextState = (int)MenuSceneMain.MenuState.Home;
			StateOut();
		}
	}

	/// <summary>
	/// オブジェクト生成.
	/// </summary>
	private void CreateObj()
	{
		//タッチコリジョンマネージャー
		TouchCollisionManager touchManager = TouchCollisionManager.Instance;

		// スクロールメニュー生成
		{
			int sortingOrder = MenuSceneBase.GetLayerScrollMenu();
			// スクロールメニュー
			GameObject obj = MenuSceneBase.InstantiateMenuScroll();
			obj.transform.parent = m_Root.transform;
			m_MenuScroll = obj.GetComponent<MenuScroll>();
			m_MenuScroll.Create(sortingOrder
						, 0.0f
						, new Vector2(0, -115)
						, new Vector2(640, 830)
						, false
						, ""
						, 0.0f
						);
			m_MenuScroll.SetCameraDepth(10);
		}

		// Needs m_ShopObject to have been set up in LOAD, because its height sizes the scroll
		// below.
		m_ShopObject.SetClipPos(300, -530);
		
		MenuSceneBase.SetLayer(m_ItemRoot, MenuSceneBase.GetLayerScrollMenu(), true);

		float bottomY = 550f;
		// The bottom margin is 550 to make room for the safety block and 200 in battle, where that
		// block is not built; an object height of 1000 gives a scroll height of 1550 or 1200.
		if(m_isInBattleShop)
		{
			bottomY = 200.0f;
		}
		m_MenuScroll.SetScrollHeight(m_ItemRoot, m_ShopObject.GetObjectHeight() + bottomY);

		string[] colList = m_ShopObject.GetBuyCollisionList();
		for(int idx=0; idx<colList.Length; ++idx)
		{
			// Each buy button's collision is registered with the scroll together with its current
			// position.
			m_MenuScroll.AddCollisionList(colList[idx], touchManager.GetPosition(colList[idx]));
		}

		m_Other = new GameObject("_Other");
		m_Other.transform.parent = m_ItemRoot.transform;
		// Places the trailing block just under the items: a height of 1000 puts it at y = -860
		// inside the item root.
		m_Other.transform.localPosition = new Vector3(0, -m_ShopObject.GetObjectHeight() + 140, 0);

		if (!m_isInBattleShop)
		{
			// 安心と安全枠生成
			MenuSprite ssObj = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			ssObj.transform.parent = m_Other.transform;
			ssObj.transform.localPosition = new Vector3(0.0f, -280.0f, 0.0f);
			ssObj.ChangeAnime("ssa/Menu/Other/assets/txt_box_M_ssa", 1);

			// 安心と安全見出し
			MenuSprite ssMidashi = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			ssMidashi.transform.parent = m_Other.transform;
			ssMidashi.transform.localPosition = new Vector3(0.0f, -195.0f, -2.0f);
			ssMidashi.ChangeAnime("ssa/Menu/Other/assets/midashi_anshin_anime_1_ssa", 1);

			// 安心と安全本文
			m_TxtAnsinMes = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_TxtAnsinMes.transform.parent = ssObj.transform;
			m_TxtAnsinMes.transform.localPosition = new Vector3(0.0f, -10.0f, -5.0f);
			m_TxtAnsinMes.SetAlignment(TextAlignment.Left);
			m_TxtAnsinMes.SetAnchor(TextAnchor.MiddleCenter);
			m_TxtAnsinMes.SetText(StringTable.Instance.GetText("menu_shop_anshin_mes"));

			// 安心と安全リンク文
			m_TxtAnsinLink = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_TxtAnsinLink.transform.parent = ssObj.transform;
			m_TxtAnsinLink.transform.localPosition = new Vector3(135, -90, -5.0f);
			m_TxtAnsinLink.SetAlignment(TextAlignment.Center);
			m_TxtAnsinLink.SetAnchor(TextAnchor.MiddleCenter);
			m_TxtAnsinLink.SetColor(Color.cyan);
			m_TxtAnsinLink.SetText(StringTable.Instance.GetText("menu_shop_go_option"));
			// A 150 by 40 touch rectangle on the link text produces the collision that the MAIN
			// phase checks for the Option jump, and it is registered with the scroll like the buy
			// buttons.
			TouchCollisionManager.Instance.CreateCollisionRect(m_TxtAnsinLink.gameObject, COLNAME_ANSIN, new Vector2(0, 0), new Vector2(150, 40));

			m_MenuScroll.AddCollisionList(COLNAME_ANSIN, touchManager.GetPosition(COLNAME_ANSIN));
		}

		MenuSceneBase.SetLayer(m_Other, MenuSceneBase.GetLayerScrollMenu(), true);
	}
}
