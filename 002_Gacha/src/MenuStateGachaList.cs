
/// <summary>
/// Menu内のガチャ一覧
/// </summary>
public class MenuStateGachaList : MenuStateBase
{
	/// <summary>
	/// When fewer than MAX_PRIZE prizes exist, each index above CORRECT_PRIZE (8 onward, the third
	/// row) starts 65 units further right; see InitSprite.
	/// </summary>
	const int CORRECT_PRIZE = 7;	// 補正が必要なガチャの数
	const int MAX_PRIZE = 12;		// 最大のガチャの数

	private enum PHASE
	{
		IN = 0,
		OUT,

		CONNECT_GET_COST,
		CONNECT_GET_COST_WAIT,
		SEND_GIFT,
		WAIT,
		DETAIL,
		RETURN,
		ONE_MORE_START,
		ONE_MORE,

		END = 99
	};

	UnityEngine.GameObject	m_Root = null;
	MenuCharacter []		m_CharaList;
	MenuText				m_Title;
	MenuSprite				m_Return;
	MenuSprite				m_Gacha;
	MenuSprite				m_Back;

	// 交換ガチャ使用確認
	GachaSendGift m_GachaSendGift;

	GachaPlayCheckFlow			m_GachaPlayCheckFlow;

	/// <summary>
	/// Phase entered after IN; InitSprite picks CONNECT_GET_COST when any prize has to_gift,
	/// otherwise WAIT.
	/// </summary>
	int m_NextPhase = 0;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuStateGachaList(MenuSceneMain parent) : base(parent)
	{
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(true);
	}
	/// <summary>
	/// デストラクタ
	/// </summary>
	~MenuStateGachaList()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		m_Root = new UnityEngine.GameObject("State_GachaList");
		m_Root.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);

		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.GACHA);

		m_ParentScene.SetReturnObjRenderEnable(false);

		InitSprite();

		SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(1.0f, 0.5f);

		m_ParentScene.MenuFadeIn(0.2f, 0.0f);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		//フェーズで分岐
		switch ((PHASE)GetPhase())
		{
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// IN
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.IN:
				// After the fade-in time the phase becomes the one InitSprite chose.
				if (GetPhaseSec() > StateChangeSec)
				{
					SetPhase(m_NextPhase);
				}
				break;

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// 送付チケット取得APIの通信
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.CONNECT_GET_COST:
				// The phase moves on before the request is made, so this case sends it only once;
				// the callback sets the next phase.
				SetPhase((int)PHASE.CONNECT_GET_COST_WAIT);
				m_ParentScene.SetActiveConnecting(true);
				new ConnectGetConsumeData(m_ParentScene, (ConnectBase connect, ResponseData response) =>
				{
					m_ParentScene.SetActiveConnecting(false);
					if (response.result == true)
					{
						// On success the jewel cost of the STORAGE_ROBOT consume entry goes into
						// the send-gift dialog; int.Parse throws if consume_jewel is not an
						// integer string.
						T_consume consume = ConsumeData.Get(ConsumeData.ID.STORAGE_ROBOT);

						m_GachaSendGift = MissionDialogBase.InstantiateDialogObject<GachaSendGift>().GetComponent<GachaSendGift>();
						m_GachaSendGift.Init(m_Root, StringTable.Instance.GetText("robo_generic"),
											 int.Parse(consume.consume_jewel),
											 1);

						SetPhase((int)PHASE.SEND_GIFT);
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry,
						(bool isYes) =>
						{
							// The retry callback ignores isYes and always sends the request again.
							SetPhase((int)PHASE.CONNECT_GET_COST);
						}, 0);
					}
				});
				break;

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// ガチャ交換回避ガチャ使用確認
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.SEND_GIFT:
				// Acts once the dialog leaves its NONE state; only DECIDE unlocks the grid, and
				// any other choice leaves the phase in SEND_GIFT.
				if (m_GachaSendGift != null && m_GachaSendGift.select != GachaDialogBase.SELECT.NONE)
				{
					m_GachaSendGift.Close();

					if (m_GachaSendGift.select == GachaDialogBase.SELECT.DECIDE)
					{
						// Turns back on the character detail taps and circle menu that InitSprite
						// left off when a to_gift prize was found.
						SetEnableDetail(true);
						CircleMenu.Instance.SetEnable(true);
						SetPhase((int)PHASE.WAIT);
					}
				}
				break;

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// 選択中
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.WAIT:
				
				// IsDetail also hides every character except the one in detail view, or shows all
				// of them when none is.
				if (IsDetail())
				{
					CircleMenu.Instance.SetEnable(false);
					m_Return.SetRenderEnable(false);
					// m_Gacha is null when the one-more button was not made.
					if(m_Gacha != null) m_Gacha.SetRenderEnable(false);
					SetPhase((int)PHASE.DETAIL);
				}
				break;

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// 詳細
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.DETAIL:
				if (IsDetail() == false)
				{
					CircleMenu.Instance.SetEnable(true);
					m_Return.SetRenderEnable(true);
					if (m_Gacha != null) m_Gacha.SetRenderEnable(true);
					SetPhase((int)PHASE.WAIT);
				}
				break;

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// 戻る
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.RETURN:
			{
				// Runs once, since StateOut moves the phase to OUT. A gacha flagged is_detail
				// returns to its sub-page, whose id is stored in the static m_ViewGachaID before
				// the state change is requested.
				GachaInfoManager.Info currentInfo = GachaInfoManager.instance.GetCurrentInfo();

				if(currentInfo.is_detail)
				{
					MenuStateGachaSubPage.m_ViewGachaID = currentInfo.id;
					ReqChangeState(MenuSceneMain.MenuState.GachaSubPage);
				}
				else
				{
					ReqChangeState(MenuSceneMain.MenuState.GachaTop);
				}
				StateOut();
				break;
			}

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// もう一度ガチャを回すボタン
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.ONE_MORE_START:
			{
				GachaInfoManager.Info selectedGacha = GachaInfoManager.instance.GetCurrentInfo();
				int play = GachaInfoManager.instance.GetCurrentPlayCount();

				CircleMenu.Instance.SetEnable(false);
				SetEnableDetail(false);
				
				// Unused assets are unloaded and a collection forced before the new flow is built;
				// any earlier flow is destroyed first.
				UnityEngine.Resources.UnloadUnusedAssets();
				System.GC.Collect();

				if(m_GachaPlayCheckFlow != null)
				{
					m_GachaPlayCheckFlow.Destroy();
					m_GachaPlayCheckFlow = null;
				}
				
				// The flow gets the current gacha and its current play count; ONE_MORE polls its
				// Update.
				m_GachaPlayCheckFlow = new GachaPlayCheckFlow(
						m_ParentScene,
						m_Root,
						selectedGacha,
						false,
						false,
						play);

				SetPhase((int)PHASE.ONE_MORE);
				break;
			}

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// もう一度ガチャ回すがでるとこの更新
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.ONE_MORE:
			{
				// When the flow finishes, its outcome is checked in this order: shop, cancel, back
				// to top, otherwise start the gacha. Shop sets GachaTop as the back state; cancel
				// restores the list in WAIT.
				bool ret = m_GachaPlayCheckFlow.Update();
				if(ret)
				{
					if (m_GachaPlayCheckFlow.IsShop())
					{
						m_ParentScene.SetBackState(MenuSceneMain.MenuState.GachaTop);
						ReqChangeState(MenuSceneMain.MenuState.Shop);
						StateOut();
					}
					else if(m_GachaPlayCheckFlow.IsCancel())
					{
						CircleMenu.Instance.SetEnable(true);
						SetEnableDetail(true);
						SetPhase((int)PHASE.WAIT);
					}
					else if(m_GachaPlayCheckFlow.IsGoTop())
					{
						ReqChangeState(MenuSceneMain.MenuState.GachaTop);
						StateOut();
					}
					else
					{
						ReqChangeState(MenuSceneMain.MenuState.Gacha);
						StateOut();
					}
			
				}
				break;
			}

			///////////////////////////////////////////////////////////////////////////////////////////////////////
			// OUT
			///////////////////////////////////////////////////////////////////////////////////////////////////////
			case PHASE.OUT:
				// Waits out the fade StateOut started before reporting the state finished.
				if (GetPhaseSec() > StateChangeSec)
				{
					SetFinishState(true);
					SetPhase((int)PHASE.END);
				}
				break;
		}
	}

	/// <summary>
	/// ステートアウト
	/// </summary>
	public override void StateOut()
	{
		m_ParentScene.MenuFadeOut(0.2f, 0.0f);
		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(m_Root);
		m_Root = null;
	}

	/// <summary>
	/// スプライト初期化
	/// </summary>
	private void InitSprite()
	{
		// Becomes true if any prize has to_gift, which routes the first phase through the cost
		// request.
		bool changeGetPhase = false;
		m_GachaSendGift = null;
		m_GachaPlayCheckFlow = null;

		int size = GachaInfoManager.instance.PrizeLength();

		m_CharaList = new MenuCharacter[size];
		for (int i = 0; i < size; ++i)
		{
			GachaInfoManager.Prize prize = GachaInfoManager.instance.GetPrize(i);
			m_CharaList[i] = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			// Only type 3 gets extra setup here; types 1, 4, 5 and any other type go on to the
			// shared setup below.
			switch (prize.type)
			{
				case 3:
					m_CharaList[i].InitTrailKrieger(
						prize.id,
						i,
						true,
						false,
						false,
						false,
						true);
					break;
				case 1:
				case 4:
				case 5:
					break;
			}
			if(prize.is_new)
			{
				m_CharaList[i].SetNew();
			}
			m_CharaList[i].SetDetail(m_ParentScene, m_Root, false, -1, prize.level,prize.custom_chip_slot);
			// Detail starts off for each character; SetEnableDetail turns it on once the list is
			// ready.
			m_CharaList[i].Detail = false;
			m_CharaList[i].transform.parent = m_Root.transform;
			// Four per row, columns 130 apart and rows 140 apart. With 10 prizes, index 8 (row 2,
			// column 0) gets x = -130 instead of -195 and y = 135 - 280 = -145; with 12 or more
			// prizes every index uses the -195 base.
			if (size < MAX_PRIZE && i > CORRECT_PRIZE)
			{
				m_CharaList[i].transform.localPosition = new UnityEngine.Vector3(-130 + i % 4 * 130, 135 - i / 4 * 140, -1);
			}
			else
			{
				m_CharaList[i].transform.localPosition = new UnityEngine.Vector3(-195 + i % 4 * 130, 135 - i / 4 * 140, -1);
			}
			if (prize.to_gift) changeGetPhase = true;
		}

		//タイトル
		m_Title = MenuSceneBase.InstantiateMenuText(m_Root).GetComponent<MenuText>();
		m_Title.SetAnchor(UnityEngine.TextAnchor.UpperCenter);
		m_Title.gameObject.transform.localPosition = new UnityEngine.Vector3(0.0f, 231.0f, -1);
		m_Title.SetText(StringTable.Instance.GetText("menu_gacha_list_title"));
		m_Title.ChangeFont("font/Custom/font_typeA");

		//戻るボタン
		m_Return = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_Return.transform.parent = m_Root.transform;
		m_Return.ChangeAnime("ssa/Dialog/assets/cmn_button_back_ssa", 0);
		m_Return.transform.localPosition = new UnityEngine.Vector3(140.0f, -330.0f, -1);
		m_Return.CreateCollision("SelectReturn", new UnityEngine.Vector2(0.0f, 0.0f));
		m_Return.m_TouchBeganProc = ItemTouchBeganProc;
		m_Return.m_TouchEndedProc = ReturnTouchEndedProc;
		m_Return.Play(0, 9, false);

		//もう一度ガチャ回すボタン
		GachaInfoManager.Info currentInfo = GachaInfoManager.instance.GetCurrentInfo();
		// The one-more button is made only when the current gacha allows another play at the
		// current play count; m_Gacha stays null otherwise.
		bool bEnableOneMore = currentInfo.GetGachaOneMoreEnable(GachaInfoManager.instance.GetCurrentPlayCount());

		if (bEnableOneMore)
		{
			m_Gacha = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Gacha.transform.parent = m_Root.transform;
			m_Gacha.ChangeAnime("ssa/Dialog/assets/cmn_button_oncemore_ssa", 0);
			m_Gacha.transform.localPosition = new UnityEngine.Vector3(-140.0f, -330.0f, -1);
			m_Gacha.CreateCollision("SelectGacha", new UnityEngine.Vector2(0.0f, 0.0f));
			m_Gacha.m_TouchBeganProc = ItemTouchBeganProc;
			m_Gacha.m_TouchEndedProc = GachaTouchEndedProc;
			m_Gacha.Play(0, 9, false);
		}

		m_Back = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_Back.transform.parent = m_Root.transform;
		m_Back.ChangeAnime("ssa/Menu/Gacha/assets/gasha_result_waku_ssa", 0);
		m_Back.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);

		// With a to_gift prize, input stays off until SEND_GIFT is decided; otherwise details are
		// enabled at once.
		if (changeGetPhase)
		{
			CircleMenu.Instance.SetEnable(false);
			m_NextPhase = (int)PHASE.CONNECT_GET_COST;
		}
		else
		{
			SetEnableDetail(true);
			m_NextPhase = (int)PHASE.WAIT;
		}
	}

	private void SetEnableDetail(bool enable)
	{
		// Applies the same Detail flag to every character.
		for (int i = 0; i < m_CharaList.Length; ++i)
		{
			m_CharaList[i].Detail = enable;
		}
	}

	private bool IsDetail()
	{
		// Index of the first character found in detail view, or -1 when none is.
		int detailIndex = -1;

		for (int i = 0; i < m_CharaList.Length; ++i)
		{
			if (m_CharaList[i].IsDetailView(false))
			{
				detailIndex = i;
				break;
			}
		}

		// E.g. if index 2 is in detail view, all others are hidden; once none is, all are shown
		// again.
		if (detailIndex != -1)
		{
			for (int i = 0; i < m_CharaList.Length; ++i)
			{
				if (detailIndex != i)
				{
					m_CharaList[i].SetRenderEnable(false);
				}
			}
		}
		else
		{
			for (int i = 0; i < m_CharaList.Length; ++i)
			{
				m_CharaList[i].SetRenderEnable(true);
			}
		}
		return (detailIndex != -1);
	}

	/// <summary>
	/// 項目タッチ開始
	/// </summary>
	private void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		// Press frames 10 to 13 play only while the list is waiting for input.
		if ((PHASE)GetPhase() == PHASE.WAIT)
		{
			MenuSprite sp = (MenuSprite)sprite;
			sp.Play(10, 13, false);
		}
	}
	/// <summary>
	/// 戻るボタンタッチ終了
	/// </summary>
	private void ReturnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if ((PHASE)GetPhase() == PHASE.WAIT)
		{
			MenuSprite sp = (MenuSprite)sprite;
			// Release frames 13 to 19 play for any touch end, but only a touch that ends with
			// state Ended triggers the return.
			sp.Play(13, 19, false);

			if (state == TouchScreen.TouchState.Ended)
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				SetPhase((int)PHASE.RETURN);
			}
		}
	}
	/// <summary>
	/// もう一度ガチャ回すボタンタッチ終了
	/// </summary>
	private void GachaTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if((PHASE)GetPhase() == PHASE.WAIT)
		{
			MenuSprite sp = (MenuSprite)sprite;
			sp.Play(13, 19, false);

			// Only an Ended touch starts the one-more flow; after the phase change, both touch
			// handlers stop acting because they check for WAIT.
			if (state == TouchScreen.TouchState.Ended)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				SetPhase((int)PHASE.ONE_MORE_START);
			}
		}
	}
}
