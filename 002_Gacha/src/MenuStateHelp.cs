/*
 * Builds and runs the help menu state: a scrollable list of main category banners that expand
 * inline to child entries, each child opening its own help text box. Some main entries open
 * something else instead: a web view, a sliding message window with cube counts or owned items, or
 * the tutorial. Init builds everything through Load and slides the list in. Update then steps
 * through the Phase values every frame, and the touch state, scroll offset and open flags are
 * shared between Update, UpdateCategoryListView and IsTouchCategory. StateOut slides the list out,
 * and the OUT phase then requests the next menu state held in m_NextState.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuStateHelp : MenuStateBase {
	
	/// <summary>
	/// Sub-phases of this state, driven through SetPhase/GetPhase in Update. WINDOW_CLOSE exists so
	/// the message window can finish sliding out before it is hidden, and NONE is the idle phase
	/// after the state has finished.
	/// </summary>
	enum Phase
	{
		IN,
		MAIN,
		OUT,
		WEBVIEW,
		WINDOW,
		WINDOW_CLOSE,
		NONE,
	}
	
	public MenuStateHelp(MenuSceneMain parent) : base(parent)
	{
	}

	~MenuStateHelp()
	{
	}

	/// <summary>
	/// Load has to run before ListItemIn, because it creates m_ItemRoot, which the slide-in
	/// animates.
	/// </summary>
	public override void Init()
	{
		// Clearing the next state means the OUT phase requests no menu change unless ProcReturnBtn
		// has set one.
		m_NextState = (int)MenuSceneMain.MenuState.None;
		m_IsTouch = false;
		m_ScrollOffsetY = 0.0f;

		// 循環ボタンメニュー.
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetCategory(CircleMenu.Category.OTHER);
		
		// ステータスメニュー.
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		
		m_ParentScene.SetReturnObjRenderEnable(true);
		Load();
		
		ListItemIn(m_ItemRoot, 0, MenuStateBase.DIR.LEFT, 0.014f, false, false);
		
		m_ParentScene.MenuFadeIn(0.2f, 0.0f);
	}

	GameObject m_Root = null;
	GameObject m_ItemRoot = null;
	MenuScroll m_MenuScroll = null;
	MenuWebViewWindow m_WebView = null;

	MenuSprite m_MessageWindow = null;
	MenuSprite m_MessageLine = null;
	MenuSprite m_MessageCloseBtn = null;
	MenuText m_MessageText = null;
	MenuText m_MessageTitle = null;

	GameObject m_MessageWindowObj = null;
	MenuScroll m_MessageWindowScroll = null;

	/// <summary>
	/// Whatever value this field starts with, Init overwrites it with None.
	/// </summary>
	int m_NextState = (int)MenuSceneMain.MenuState.Home;

	MenuSprite m_BgWindow = null;
	ColorPlate m_BG = null;

	// 画面遷移時に値を読み込む
	void Load()
	{
		// Builds the whole help screen under one root object so Destroy can remove it in one call.
		// The list root sits 280 units up, and the background window starts one BG_SIZE below it.
		m_Root = new GameObject("State_Help");
		m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_Root.transform;
		m_ItemRoot.transform.localPosition = new Vector3(0.0f, 280.0f, 0.0f);

		m_BgWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BgWindow.transform.parent = m_ItemRoot.transform;
		m_BgWindow.transform.localPosition = new Vector3(0.0f, -BG_SIZE, 10.0f);
		m_BgWindow.ChangeAnime("ssa/Menu/Other/assets/bg_help_ssa", 1);
		
		int layer = MenuSceneBase.GetLayerScrollMenu();
		GameObject scroll = MenuSceneBase.InstantiateMenuScroll();
		scroll.transform.parent = m_Root.transform;
		m_MenuScroll = scroll.GetComponent<MenuScroll>();
		// The scroll must exist before the category loop, because UpdateCategoryListView calls
		// SetScrollHeight and SetScrollOffset on m_MenuScroll.
		m_MenuScroll.Create(layer, 0.0f, new Vector2(0.0f, -70.0f), new Vector2(640.0f, 1000.0f), true, "HelpScroll", 830.0f);
		
		int posY = 0;
		int oneUnitSize = LIST_ITEM_H;
		for(int i = 0; i < MainCategory.Length; i++)
		{
			posY += oneUnitSize;
			MainCategoryButton mainCategory = new MainCategoryButton(m_ItemRoot, MainCategory[i]);
			// Children are attached to a main entry by matching ChildCategory ParentIndex to
			// MainCategory Index, not by array position. A main entry with no matching children,
			// such as one with a DataPath, gets an empty child list.
			for(int j = 0; j < ChildCategory.Length; j++)
			{
				if(ChildCategory[j].ParentIndex == MainCategory[i].Index)
				{
					ChildCategoryButton child = new ChildCategoryButton(ChildCategory[j]);
					mainCategory.AddChild(child);
				}
			}
			m_MainCategoryBtn.Add(mainCategory);
		}
		UpdateCategoryListView();
		
		// The scroll layer is applied after all buttons are built, so every banner and child under
		// m_ItemRoot gets it recursively.
		MenuSceneBase.SetLayer(m_ItemRoot, layer, true);

		m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);

		m_BG = ColorPlate.Create(m_Root, "_BG");
		m_BG.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
		m_BG.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
		m_BG.SetSize(639.0f, 1236.0f);
		// The half-transparent black plate dims the list behind the message window and stays
		// hidden until OpenMessageWindow fades it in.
		m_BG.SetVisible(false);

		// INFOを読む.
		m_MessageWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_MessageWindow.name = "info_window";
		m_MessageWindow.transform.parent = m_Root.transform;

		m_MessageLine = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_MessageLine.transform.parent = m_MessageWindow.transform;
		m_MessageLine.ChangeAnime("ssa/Dialog/assets/title_line_anime_1_ssa", 1);

		m_MessageCloseBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_MessageCloseBtn.transform.parent = m_MessageWindow.transform;
		m_MessageCloseBtn.SetPlayAtStart(false);
		m_MessageCloseBtn.ChangeAnime("ssa/Dialog/assets/button_close_ssa", 1);
		m_MessageCloseBtn.CreateCollision("help_close_btn");
		// The close button handlers check the phase themselves, so taps on the hidden or
		// still-moving window do nothing.
		m_MessageCloseBtn.m_TouchBeganProc = this.TouchBeganProc_Close;
		m_MessageCloseBtn.m_TouchEndedProc = this.TouchEndedProc_Close;
		TouchCollisionManager.Instance.SetSize("help_close_btn", new Vector2(60.0f, 60.0f));

		m_MessageTitle = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_MessageTitle.transform.parent = m_MessageWindow.transform;
		m_MessageTitle.SetAlignment(TextAlignment.Left);
		m_MessageTitle.SetAnchor(TextAnchor.MiddleLeft);

		m_MessageText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_MessageText.transform.parent = m_MessageWindow.transform;

		// The message window is built once here and reused. OpenMessageWindow only re-skins and
		// repositions its parts.
		m_MessageWindow.gameObject.SetActive(false);
	}
	
	public override void ProcReturnBtn()
	{
		// The return button leads back to the Etc menu state through the normal slide-out path.
		m_NextState = (int)MenuSceneMain.MenuState.Etc;
		StateOut();
	}
	
	public override void Update()
	{
		switch(GetPhase())
		{
		case (int)Phase.IN:
		{
			// The list slide-in started by Init takes StateChangeSec, and touch input is handled
			// only once the phase reaches MAIN.
			if(GetPhaseSec() > StateChangeSec) SetPhase((int)Phase.MAIN);
			break;
		}
		case (int)Phase.MAIN:
		{
			// The MAIN init also runs on each return from WEBVIEW or WINDOW_CLOSE, which
			// re-enables the buttons those phases disabled.
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(true);
				CircleMenu.Instance.SetEnable(true);
			}

			TouchScreen l_touch = TouchScreen.Instance;

			if(m_IsTouch == false)
			{
				// タッチ判定（押され状態）
				if(l_touch.GetTouchState(0) == TouchScreen.TouchState.Began)
				{
					Debug.Log("ScrollOffset=" + m_ScrollOffsetY + " ListHeight=" + m_ScrollListHeight);
					Vector2 pos = l_touch.GetTouchPos(0);
					
					if(CircleMenu.Instance.IsPosTouchMenu(pos))
					{
						// This break leaves the whole switch, so the scroll update and background
						// placement below are skipped for that frame.
						break;
					}
					
					// A press only arms the button and remembers where it started. The action
					// itself happens on release, so a drag can still cancel it.
					CategoryButtonBase category = IsTouchCategory(pos);
					if(category != null)
					{
						Debug.Log("cate" + category + " Press");
						category.Press();
						
						m_TouchCategory = category;
						m_TouchStartPos = pos;
						
						m_IsTouch = true;
					}
				}
			}
			else
			{
				// 押されている場合の処理.
				Vector2 pos = l_touch.GetTouchPos(0);
				bool isCancel = false;
				// タッチされた場所が"ボタンの矩形から外れていないか"判定してる
				if(l_touch.GetTouchState(0) == TouchScreen.TouchState.Moved)
				{
					// The press is cancelled when the finger drifts more than 10 units vertically
					// while the list can scroll (it is treated as a scroll), or when it leaves the
					// pressed button's hit box. Any touch state other than Moved falls to the
					// release branch below.
					if(m_MenuScroll.IsScrollEnable() && Mathf.Abs(pos.y - m_TouchStartPos.y) > 10.0f)
					{
						isCancel = true;
					}
					if(IsTouchCategory(pos) != m_TouchCategory)
					{
						isCancel = true;
					}
					
					if(isCancel)
					{
						m_TouchCategory.Release();
						m_IsTouch = false;
						m_TouchCategory = null;
					}
					
				}
				// タッチ判定（リリース状態）
				// "ドラッグ中のボタンから指を離した"
				else
				{
					// ボタンが離された時の処理.
					if(m_TouchCategory != null)
					{
						// Only main category taps are logged. The switch maps a main Index to a
						// log id, and indices without a case, such as 19, leave signal empty and
						// log nothing.
						if (m_TouchCategory.m_CategoryType == Category.MAIN)
						{
							string signal = string.Empty;
							switch (m_TouchCategory.m_Index)
							{
							case 0: signal = "162"; break;
							case 1: signal = "163"; break;
							case 2: signal = "164"; break;
							case 3: signal = "165"; break;
							case 4: signal = "166"; break;
							case 17: signal = "167"; break;
							case 5: signal = "168"; break;
							case 6: signal = "169"; break;
							case 9: signal = "170"; break;
							case 10: signal = "171"; break;
							case 12: signal = "172"; break;
							case 13: signal = "173"; break;
							case 14: signal = "174"; break;
							case 15: signal = "175"; break;
							case 16: signal = "176"; break;
							}
							if (signal != string.Empty)
							{
								LogManager.AddLog(LogFormat.ResultsPointId(signal));
								LogManager.Save(true, true, true);
							}
						}
						// The release animation plays before the action, whether the entry opens a
						// window, web view or tutorial, or toggles open.
						m_TouchCategory.Release();

						// ウィンドウ表示タイプならウィンドウをいじる
						if (m_TouchCategory.m_IsWindow)
						{
							// For entries with a DataPath, the path string picks the action. Two
							// paths open the local message window, several open fixed web view
							// URLs, and any unlisted path is passed to GetURLWebView as a page
							// name.
							SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

							string fileName = m_TouchCategory.m_FileName;
							if (fileName == "item_data")
							{
								OpenMessageWindow(WindowType.CubeKind);
							}
							else if (fileName == "own_item_list")
							{
								OpenMessageWindow(WindowType.OwnItem);
							}
							else if (fileName == "infomation")
							{
								SetPhase((int)Phase.WEBVIEW);
								m_WebView.SetUrl(ConnectDefine.GetURLSupport());
								m_WebView.Open();
							}
							else if (fileName == "tradelaw")
							{
								SetPhase((int)Phase.WEBVIEW);
								m_WebView.SetUrl(ConnectDefine.GetURLTradeLaw());
								m_WebView.Open();
							}
							else if (fileName == "fundsettlement")
							{
								SetPhase((int)Phase.WEBVIEW);
								m_WebView.SetUrl(ConnectDefine.GetURLFundSet());
								m_WebView.Open();
							}
							else if(fileName == "purchase/history/index")
							{
								SetPhase((int)Phase.WEBVIEW);
								
								// The purchase history page URL gets the stored uuid and the
								// current session id and key appended as query parameters.
								string uuid = PlayerPrefs.GetString("uuid");
								string sessionID = SessionDataManager.ID();
								string sessionKey = SessionDataManager.Key();
								string url = ConnectDefine.GetURLWebView(fileName) + "&uuid=" + uuid + "&session_id=" + sessionID + "&session_key=" + sessionKey;
								m_WebView.SetUrl(url);
								m_WebView.Open();
							}
							else if(fileName == "tutorial")
							{
								// The tutorial starts as a coroutine on the parent scene without
								// any phase change in this state.
								m_ParentScene.StartCoroutine(MenuTutorialManager.StartBattle0());
							}
							else
							{
								SetPhase((int)Phase.WEBVIEW);
								m_WebView.SetUrl(ConnectDefine.GetURLWebView(fileName));
								m_WebView.Open();
							}
						}
						// 開くタイプならスクロールする
						else
						{
							// Entries without a DataPath toggle inline. A main banner shows or
							// hides its children, and a child shows or hides its text box.
							m_TouchCategory.ChangeOpen();
						}

						// After any release the scroll is reset, and UpdateCategoryListView then
						// re-lays out the list, because an entry's open state and so its height
						// may have changed.
						m_MenuScroll.ResetScroll();
					}

					m_IsTouch = false;
					m_TouchCategory = null;
					UpdateCategoryListView();
				}
			}

			m_MenuScroll.UpdateScroll(true);
			if(m_IsTouch)
			{
				// While a button is held, the scroll offset is pinned back to the value stored
				// last frame, so the list does not move under the pressed button.
				m_MenuScroll.SetScrollOffset(m_ScrollOffsetY);
			}
			m_ScrollOffsetY = m_MenuScroll.GetScrollOffset();

			// The background window follows the list in three bands: pinned at the top when fewer
			// than 200 units remain above, pinned to the list bottom when fewer than 200 remain
			// below, and otherwise trailing the scroll offset by 200.
			if(m_MenuScroll.GetScrollUpperOffset() < 200.0f)
			{
				m_BgWindow.transform.localPosition = new Vector3(0.0f, -BG_SIZE, 10.0f);
			}
			else if(m_MenuScroll.GetScrollLowerOffset() < 200.0f)
			{
				// Example: with m_ScrollListHeight 1750 this gives -1750 + 638 + 280 - 50 = -882.
				float pos = -m_ScrollListHeight + BG_SIZE + m_ItemRoot.transform.localPosition.y;
				pos -= CHILDLIST_OFFSET_X;
				m_BgWindow.transform.localPosition = new Vector3(0.0f, pos, 10.0f);
			}
			else
			{
				m_BgWindow.transform.localPosition = new Vector3(0.0f, m_ScrollOffsetY - 200.0f, 10.0f);
			}

			break;
		}
		case (int)Phase.WEBVIEW:
		{
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(false);
				CircleMenu.Instance.SetEnable(false);
			}

			// Buttons stay disabled while the web view is open. Closing it returns to MAIN, whose
			// init step enables them again.
			if(m_WebView.IsClose())
			{
				SetPhase((int)Phase.MAIN);
			}
			
			break;
		}
		case (int)Phase.WINDOW:
		{
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(false);
				CircleMenu.Instance.SetEnable(false);
			}

			// スクロール更新.
			if(m_MessageWindowScroll != null)
			{
				// The item list scroll exists only for the OwnItem window. The cube window has
				// none, so the null check skips it.
				m_MessageWindowScroll.UpdateScroll(true);
			}
			
			// 「BACK」ボタンが押された場合;
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// ウィンドウを閉じる.
				CloseMessageWindow();
			}

			break;
		}
		case (int)Phase.WINDOW_CLOSE:
		{
			// This waits StateChangeSec so the slide-out and fade started by CloseMessageWindow
			// can finish before the window and dim plate are hidden.
			if(GetPhaseSec() < StateChangeSec) break;

			m_MessageWindow.gameObject.SetActive(false);
			m_BG.SetVisible(false);
			SetPhase((int)Phase.MAIN);
			break;
		}

		case (int)Phase.OUT:
		{
			if(GetPhaseSec() > StateChangeSec)
			{
				// NONE means no state change was requested. Init sets it, and ProcReturnBtn
				// replaces it with Etc.
				if(m_NextState != (int)MenuSceneMain.MenuState.None)
				{
					Debug.Log("nextState = " + (MenuSceneMain.MenuState)m_NextState);
					ReqChangeState((MenuSceneMain.MenuState)m_NextState);
				}
				
				SetPhase((int)Phase.NONE);
				SetFinishState(true);
				
			}
		
			break;
		}
		case (int)Phase.NONE:
		{

			break;
		}
		}
	}
	
	public override void StateOut()
	{
		// The list slides out, and the OUT phase waits StateChangeSec before requesting the next
		// state and marking this one finished.
		ListItemOut(m_ItemRoot, 0, MenuStateBase.DIR.LEFT, 0.013f, false, false);
		SetPhase((int)Phase.OUT);
	}
	
	public override void Destroy()
	{
		if(m_MessageWindowScroll != null)
		{
			// The item window scroll is parented to m_Root, and the root's destruction removes
			// every object built in Load or OpenMessageWindow under it.
			Object.Destroy(m_MessageWindowScroll);
			m_MessageWindowScroll = null;
		}

		Object.Destroy(m_Root);
		m_Root = null;
	}
	
	private void UpdateCategoryListView()
	{
		// Stacks the main banners top-down using each one's current height, then positions their
		// children and resizes the scroll. Example: 16 closed banners at 100 each end at posY
		// -1600, so m_ScrollListHeight is 1750 and the scroll height is 1900. Opening one banner
		// with two closed children adds 100.
		float posY = 0.0f;
		foreach(MainCategoryButton button in m_MainCategoryBtn)
		{
			button.m_Base.transform.localPosition = new Vector3(0.0f, posY);
			posY -= button.GetSize();
			button.UpdateChildCategoryView();
		}
		// The list height includes 150 units of padding, and the scroll area adds another 150. The
		// bottom band of the background placement in Update depends on this value.
		m_ScrollListHeight = -posY + 150.0f;
		m_MenuScroll.SetScrollHeight(m_ItemRoot, m_ScrollListHeight + 150.0f);
		m_MenuScroll.SetScrollOffset(m_ScrollOffsetY);
	}
	
	private CategoryButtonBase IsTouchCategory(Vector2 touchPos)
	{
		foreach(MainCategoryButton button in m_MainCategoryBtn)
		{
			// Hit boxes are centred on the button's world position shifted by the current scroll
			// offset: 100 by 480 for main banners and 50 by 400 for children. The first match
			// wins, and a banner is tested before its children.
			float height = 50.0f;
			float width = 240.0f;
			Vector2 pos = button.m_Base.transform.position;
			pos.y -= m_ScrollOffsetY;
			if(((pos.y - height) < touchPos.y) && ((pos.y + height) > touchPos.y) &&
			   ((pos.x - width) < touchPos.x) && ((pos.x + width) > touchPos.x))
			{
				return button;
			}
			
			// Children of a closed banner are inactive, so they are only hit-tested when the
			// parent is open.
			if(button.m_IsOpen)
			{
				height = 25.0f;
				width = 200.0f;
				foreach(ChildCategoryButton child in button.m_Child)
				{
					pos = child.m_Base.transform.position;
					pos.y -= m_ScrollOffsetY;
					if(((pos.y - height) < touchPos.y) && ((pos.y + height) > touchPos.y) &&
					   ((pos.x - width) < touchPos.x) && ((pos.x + width) > touchPos.x))
					{
						return child;
					}
				}
			}
		}
		return null;
	}

	void OpenMessageWindow(WindowType type)
	{
		// メッセージ用ウィンドウを開く.
		if(m_MessageWindowObj != null)
		{
			// Earlier item rows and their scroll are destroyed first, so reopening the window does
			// not stack a second list or scrollbar.
			Object.Destroy(m_MessageWindowObj);
			m_MessageWindowObj = null;
		}
		// スクロールバーが残っているようなのであるなら削除しておく.
		if(m_MessageWindowScroll != null)
		{
			m_MessageWindowScroll.Destroy();
			m_MessageWindowScroll = null;
		}
		m_MessageWindow.gameObject.SetActive(true);

		switch(type)
		{
		case WindowType.CubeKind:
			{
				m_MessageWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa", 1);
				m_MessageLine.transform.localPosition = new Vector3(-284.0f, 185.0f, -5.0f);
				m_MessageCloseBtn.transform.localPosition = new Vector3(245.0f, 205.0f, -5.0f);
				m_MessageTitle.transform.localPosition = new Vector3(-270.0f, 200.0f, -5.0f);
				m_MessageText.transform.localPosition = new Vector3(-270.0f, -20.0f, -5.0f);
				m_MessageText.SetAlignment(TextAlignment.Left);
				m_MessageText.SetAnchor(TextAnchor.MiddleLeft);

				int buyCube = UserStatusManager.GetBuyCube();
				int freeCube = UserStatusManager.GetFreeCube();

				// The string table template receives the paid cube count as the first format
				// argument and the free count as the second.
				string text = StringTable.Instance.GetText("menu_own_cube_kind_text");
				text = string.Format(text, buyCube, freeCube);
				
				m_MessageText.SetText(text);
				m_MessageTitle.SetText(StringTable.Instance.GetText("menu_own_cube_kind_title"));
				
				break;
			}
		case WindowType.OwnItem:
			{
				m_MessageWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa", 1);
				m_MessageLine.transform.localPosition = new Vector3(-290.0f, 380.0f, -5.0f);
				m_MessageCloseBtn.transform.localPosition = new Vector3(255.0f, 400.0f, -5.0f);
				m_MessageTitle.transform.localPosition = new Vector3(-280.0f, 400.0f, -5.0f);
				m_MessageText.transform.localPosition = new Vector3(-260.0f, -20.0f, -5.0f);
				m_MessageText.SetAlignment(TextAlignment.Left);
				m_MessageText.SetAnchor(TextAnchor.UpperLeft);

				// Item rows are built under their own object, so one Destroy clears them all and
				// the window scroll can move them as a unit.
				m_MessageWindowObj = new GameObject("_windowItem");
				m_MessageWindowObj.transform.parent = m_MessageWindow.transform;
				m_MessageWindowObj.transform.localPosition = new Vector3(20.0f, 280.0f, -10.0f);

				bool first = true;
				float posY = 0.0f;
				List<T_user_has_item> items = UserHasItemManager.Get();
				int itemCount = items.Count;
				int imgNo = -1;
				if(itemCount > 0)
				{
					for(int i = 0; i < itemCount; i++)
					{
						string itemID = items[i].item_id;
						imgNo = ItemTable.GetItemImgFrame(itemID);
						M_item item = ItemTable.Get(itemID);
						int itemNum = UserHasItemManager.GetItemNum(itemID);

						// A separator line goes above every row except the first.
						if(!first)
						{
							MenuSprite line = MenuSceneBase.InstantiateMenuSsSprite(m_MessageWindowObj).GetComponent<MenuSprite>();
							line.transform.localPosition = new Vector3(-10.0f, posY, -10.0f);
							line.ChangeAnime("ssa/Dialog/assets/BTL_result_1st_line_ssa", 1);
							line.transform.localScale = new Vector3(1.2f, 1.0f, 1.0f);
						}
						first = false;

						// A frame of -1 from GetItemImgFrame means no icon, and the row then shows
						// only its name and description.
						if(imgNo != -1)
						{
							MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
							icon.transform.parent = m_MessageWindowObj.transform;
							icon.transform.localPosition = new Vector3(-230.0f, posY, 0.0f);
							icon.SetPlayAtStart(false);
							icon.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
							icon.Stop(imgNo);
						}

						MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						text.transform.parent = m_MessageWindowObj.transform;
						text.transform.localPosition = new Vector3(-170.0f, posY + 30.0f, 0.0f);
						text.SetAnchor(TextAnchor.MiddleLeft);
						text.SetCharacterSize(12.0f);
						text.SetText(ItemTable.GetItemName(item) + "  × " + itemNum + "個");

						MenuText desc = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						desc.transform.parent = m_MessageWindowObj.transform;
						desc.transform.localPosition = new Vector3(-160.0f, posY, 0.0f);
						desc.SetAnchor(TextAnchor.UpperLeft);
						desc.SetCharacterSize(10.0f);
						desc.SetLineSpacing(0.8f);
						desc.SetText(ItemTable.GetItemText(item));

						// Each row takes 160 units. With three items posY ends at -480, giving a
						// scroll height of 480 + 100 = 580 below.
						posY -= 160.0f;
					}
				}
				else
				{
					// With no owned items, a single message line is shown, posY stays 0 and the
					// scroll height becomes 100.
					MenuText none = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					none.transform.parent = m_MessageWindowObj.transform;
					none.transform.localPosition = new Vector3(-170.0f, posY + 30.0f, 0.0f);
					none.SetAnchor(TextAnchor.MiddleLeft);
					none.SetCharacterSize(12.0f);
					none.SetText("アイテムを所持していません");
				}

				m_MessageText.SetText(string.Empty);
				m_MessageTitle.SetText(StringTable.Instance.GetText("menu_own_item_list"));
				
				// ウィンドウ中身のスクロール用インスタンスを作ります.
				int depth = MenuSceneBase.GetLayerScrollMenu2();
				GameObject scrollObj = MenuSceneBase.InstantiateMenuScroll();
				m_MessageWindowScroll = scrollObj.GetComponent<MenuScroll>();
				m_MessageWindowScroll.transform.parent = m_Root.transform;
				// スクロール子要素作成.ｙサイズは要素数によって変わるのでこの時点では0、あとで入れておく.
				m_MessageWindowScroll.Create(depth, 0.0f, new Vector2(-20.0f, -10.0f), new Vector2(540.0f, 720.0f), true, "HelpWindowScroll", 0.0f);
				// スクロールの高さ指定.
				m_MessageWindowScroll.SetScrollHeight(m_MessageWindowObj, Mathf.Abs(posY) + 100.0f);
				// デプス.
				m_MessageWindowScroll.SetCameraDepth(25);
				// スクロールバー用の親オブジェクト登録.
				m_MessageWindowScroll.SetScrollBarParent(m_MessageWindow.gameObject);
				// バーの位置指定.
				m_MessageWindowScroll.SetScrollBarPos(new Vector3(270, 0, -20));
				// バーのサイズを指定.(x,y一緒に指定したければ第二引数だけで可)
				m_MessageWindowScroll.SetScrollBarOfsSize(new Vector2(0,0), new Vector3(1.3f,1.0f));
				
				// The rows are moved onto the second scroll layer after all of them are built, so
				// every row, icon and text gets it.
				UtilityFunc.SetLayerRecursively(m_MessageWindowObj, depth);

				break;
			}
		}

		SetPhase((int)Phase.WINDOW);

		// The window starts one screen width (640) to the right and eases to x 0 over
		// StateChangeSec while the dim plate fades from clear to half black. WINDOW_Z keeps both
		// in front of the list, with the plate one unit behind the window.
		m_MessageWindow.transform.localPosition = new Vector3(640.0f, 0.0f, WINDOW_Z);
		m_BG.transform.localPosition = new Vector3(0.0f, 0.0f, WINDOW_Z + 1.0f);
		m_BG.SetVisible(true);
		m_BG.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
		iTween.ColorTo(m_BG.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.5f), StateChangeSec);

		iTween.MoveTo(m_MessageWindow.gameObject,
		              iTween.Hash("x", 0,
		              "islocal", true,
		              "easeType", "easeOutExpo",
		              "loopType", "none",
		              "time", StateChangeSec));
	}

	void CloseMessageWindow()
	{
		// ウィンドウ閉じる.
		SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
		// This reverses the opening animation. The WINDOW_CLOSE phase hides the objects only after
		// the same StateChangeSec has passed.
		SetPhase((int)Phase.WINDOW_CLOSE);

		iTween.ColorTo(m_BG.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.0f), StateChangeSec);
		
		iTween.MoveTo(m_MessageWindow.gameObject,
		              iTween.Hash("x", 640,
		              "islocal", true,
		              "easeType", "easeOutExpo",
		              "loopType", "none",
		              "time", StateChangeSec));
	}
	
	void TouchBeganProc_Close(MenuSpriteBase sprite)
	{
		// Touches count only once the window has been in WINDOW for StateChangeSec, which is when
		// its slide-in has finished.
		if(GetPhase() != (int)Phase.WINDOW) return;
		if(GetPhaseSec() < StateChangeSec) return;

		MenuSprite closeBtn = sprite.GetComponent<MenuSprite>();
		closeBtn.Play(10, 13, false);
	}

	void TouchEndedProc_Close(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if(GetPhase() != (int)Phase.WINDOW) return;
		if(GetPhaseSec() < StateChangeSec) return;

		MenuSprite closeBtn = sprite.GetComponent<MenuSprite>();
		closeBtn.Play(14, 19, false);
		// The release frames play for any end of touch, but the window closes only on a real
		// Ended, not on other end states.
		if(state == TouchScreen.TouchState.Ended)
		{
			CloseMessageWindow();
		}
	}

	// ----------------------------------------------------------------
	
	private float m_ScrollOffsetY = 0.0f;
	private float m_ScrollListHeight = 0.0f;
	private List<MainCategoryButton> m_MainCategoryBtn = new List<MainCategoryButton>();
	/// <summary>
	/// BG_SIZE is the background window's offset below the list root and is used in all three
	/// placement bands in Update.
	/// </summary>
	private const int BG_SIZE = 638;
	private const int CHILDLIST_OFFSET_X = 50;
	private const int LIST_ITEM_H = 100;
	private const int LIST_ITEM_H_CHILD = 50;
	private const int LIST_ITEM_W = 480;
	private const int LIST_ITEM_W_CHILD = 400;
	private const int TEXTBOX_HEIGHT_S = 150;
	private const int TEXTBOX_HEIGHT_M = 260;
	private const int TEXTBOX_HEIGHT_L = 370;
	private const int TEXTBOX_HEIGHT_LL = 630;
	private const float WINDOW_Z = -800.0f;
	
	private Vector2 m_TouchStartPos = new Vector2(0.0f, 0.0f);
	private bool m_IsTouch = false;
	private CategoryButtonBase m_TouchCategory = null;
	
	/// <summary>
	/// A help entry. An empty DataPath (the default) makes the entry expand inline, and a non-empty
	/// one makes its button a window entry whose path selects the action on release. Index and
	/// ParentIndex build the string table keys.
	/// </summary>
	private struct CategoryData
	{
		public string Name;
		public int Index;
		public int ParentIndex;
		public string DataPath;
		public CategoryData(int idx, int pIdx, string nm, string web = "")
		{
			Name = nm;
			Index = idx;
			ParentIndex = pIdx;
			DataPath = web;
		}
	}
	
	/// <summary>
	/// Order in this array is display order, so Index values need not be sequential. Only entries
	/// with a DataPath set m_IsWindow.
	/// </summary>
	private CategoryData[] MainCategory = 
	{
		new CategoryData(0, -1,	"はじめに"),
		new CategoryData(1, -1,	"メインメニュー"),
		new CategoryData(2, -1,	"ミッション"),
		new CategoryData(19, -1,	"オートバトル"),
		new CategoryData(3, -1,	"部隊"),
		new CategoryData(4, -1,	"ガチャ"),
		new CategoryData(17, -1,	"ショップ"),
		new CategoryData(5, -1,	"その他"),
		
		new CategoryData(6, -1,	"利用規約", "static/kiyaku"),
		new CategoryData(9, -1,	"特定商取引法に基づく表記", "tradelaw"),
		new CategoryData(10, -1,	"資金決済法第13号に基づく表記", "fundsettlement"),
		new CategoryData(12, -1,	"課金通貨未使用残高内訳", "item_data"),
		new CategoryData(13, -1,	"購入履歴", "purchase/history/index"),
		new CategoryData(14, -1,	"所持アイテム", "own_item_list"),
		new CategoryData(15, -1,	"お問い合わせ", "infomation"),
		new CategoryData(16, -1,	"チュートリアル", "tutorial"),
	};
	
	/// <summary>
	/// Children are grouped under a main entry by ParentIndex, and their Index values only need to
	/// be unique within that group, because they form keys like help_text_2_5. Every child here has
	/// no DataPath, so all of them expand inline.
	/// </summary>
	private CategoryData[] ChildCategory = 
	{
		new CategoryData(0, 0,	"境界の黒翼アサルトレイヴンとは"),
		new CategoryData(1, 0,	"隊長として"),
		
		new CategoryData(0, 1,	"プレイヤーレベル"),
		new CategoryData(1, 1,	"エネルギー"),
		new CategoryData(2, 1,	"ゲーム内通貨"),
		new CategoryData(3, 1,	"ナノキューブ"),
		
		new CategoryData(0, 2,	"ミッション"),
		new CategoryData(1, 2,	"ストーリー"),
		new CategoryData(2, 2,	"イベント"),
		new CategoryData(3, 2,	"クリア率"),
		new CategoryData(5, 2,	"勝利条件"),
		new CategoryData(6, 2,	"敗北条件"),
		new CategoryData(7, 2,	"戦闘の操作方法"),
		new CategoryData(8, 2,	"回避"),
		new CategoryData(9, 2,	"背面攻撃"),
		new CategoryData(10, 2,	"スキル"),
		new CategoryData(11, 2,	"スキルタイマー"),
		new CategoryData(12, 2,	"コンボスキル"),
		new CategoryData(13, 2,	"陣地"),
		new CategoryData(14, 2,	"陣地回復"),
		new CategoryData(15, 2,	"ミッションメニュー"),
		new CategoryData(16, 2,	"フィールドアイテム"),
		new CategoryData(17, 2,	"ドロップアイテム"),
		new CategoryData(18, 2,	"コンティニュー"),
		
		new CategoryData(0, 19,	"オートバトル"),
		new CategoryData(1, 19,	"勝率"),
		new CategoryData(2, 19,	"コンティニュー"),
		new CategoryData(3, 19,	"クリア報酬"),
		
		new CategoryData(0, 3,	"部隊編成"),
		new CategoryData(1, 3,	"トレイルクリーガー"),
		new CategoryData(2, 3,	"パイロット"),
		new CategoryData(3, 3,	"耐久力"),
		new CategoryData(4, 3,	"攻撃力"),
		new CategoryData(5, 3,	"機動力"),
		new CategoryData(6, 3,	"隊長スキル"),
		new CategoryData(7, 3,	"兵装・機体"),
		new CategoryData(8, 3,	"兵装・パイロット"),
		new CategoryData(9, 3,	"耐久補正"),
		new CategoryData(10, 3,	"攻撃補正"),
		new CategoryData(11, 3,	"機動補正"),
		new CategoryData(12, 3,	"操作技術"),
		new CategoryData(14, 3,	"最適パイロット"),
		new CategoryData(15, 3,	"保護設定"),
		new CategoryData(16, 3,	"昇格"),
		new CategoryData(17, 3,	"ドッグタグ"),
		new CategoryData(18, 3,	"合成"),
		new CategoryData(19, 3,	"同兵装ボーナス"),
		new CategoryData(20, 3,	"合成ボーナス"),
		new CategoryData(21, 3,	"設計"),
		new CategoryData(22, 3,	"兵装開発"),
		new CategoryData(26, 3,	"格納庫"),
		new CategoryData(27, 3,	"売却"),
		
		new CategoryData(0, 4,	"レアガチャ"),
		new CategoryData(1, 4,	"10連+1レアガチャ"),
		
		new CategoryData(0, 17,	"ショップ"),
		new CategoryData(1, 17,	"お知らせ"),
		new CategoryData(2, 17,	"プレゼント"),
		
		new CategoryData(1, 5,	"お知らせ"),
		new CategoryData(2, 5,	"プレゼント"),
		new CategoryData(5, 5,	"設定"),
		new CategoryData(6, 5,	"アカウントの設定"),
		new CategoryData(7, 5,	"ご家族あんしん設定"),
	};
	
	private enum Category
	{
		MAIN,
		SUB,
	}
	
	/// <summary>
	/// State shared by both button kinds. IsTouchCategory returns it and Update drives it through
	/// Press, Release and ChangeOpen. m_Index is the entry's CategoryData Index.
	/// </summary>
	private abstract class CategoryButtonBase
	{
		public MenuSprite m_Base;
		public bool m_IsOpen;
		public int m_Index;
		public Category m_CategoryType;
		protected int m_FrameOffset;
		public bool m_IsWindow = false;
		public string m_FileName;
		
		public abstract void ChangeOpen();
		
		public void Press()
		{
			// An open child button uses the frame range 30 to 39 for press and release so it keeps
			// its open look. Every other button uses 10 to 19.
			if(m_CategoryType == Category.SUB && m_IsOpen)
			{
				m_Base.Play(30, 35, false);
			}
			else
			{
				m_Base.Play(10, 13, false);
			}
		}
		public void Release()
		{
			if(m_CategoryType == Category.SUB && m_IsOpen)
			{
				m_Base.Play(36, 39, false);
			}
			else
			{
				m_Base.Play(14, 19, false);
			}
		}
	}
	
	private class MainCategoryButton : CategoryButtonBase
	{
		private GameObject m_ChildBase;
		public List<ChildCategoryButton> m_Child = new List<ChildCategoryButton>();
		
		/// <summary>
		/// The banner title comes from the string table key help_title_main_ plus Index, not from
		/// the Name field.
		/// </summary>
		public MainCategoryButton(GameObject root, CategoryData data)
		{
			m_CategoryType = Category.MAIN;
			
			m_IsOpen = false;
			m_Index = data.Index;
			
			m_FrameOffset = 0;
			m_IsWindow = (data.DataPath != string.Empty);
			m_FileName = data.DataPath;
			
			m_Base = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Base.name = "MainCategory_" + data.Index;
			m_Base.transform.parent = root.transform;
			// This Index-based position is provisional, because UpdateCategoryListView repositions
			// every banner by stacked height.
			m_Base.transform.localPosition = new Vector3(0.0f, (data.Index * -100));
			
			m_Base.SetPlayAtStart(false);
			m_Base.ChangeAnime("ssa/Menu/Other/assets/banner_normal_ssa", 1);
			m_Base.Stop(0);
			Transform textParent = m_Base.GetSsSprite().GetPart(1).CreateTransform();
			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.transform.parent = textParent;
			text.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
			text.ChangeFont("font/Custom/font_typeD");
			text.SetAnchor(TextAnchor.MiddleCenter);
			text.SetAlignment(TextAlignment.Center);
			text.SetCharacterSize(9.5f);
			text.SetText(StringTable.Instance.GetText("help_title_main_" + data.Index));
			
			// Children hang 70 units below the banner under one holder, so opening or closing
			// toggles them all with a single SetActive.
			m_ChildBase = new GameObject("_ChildBase");
			m_ChildBase.transform.parent = m_Base.transform;
			m_ChildBase.transform.localPosition = new Vector3(0.0f, -70.0f, 0.0f);
			m_ChildBase.SetActive(false);
		}
		
		public void AddChild(ChildCategoryButton child)
		{
			child.m_Base.transform.parent = m_ChildBase.transform;
			// The 50-unit spacing is temporary. UpdateChildCategoryView replaces it with positions
			// based on each child's current size.
			child.m_Base.transform.localPosition = new Vector3(CHILDLIST_OFFSET_X, (m_Child.Count * -LIST_ITEM_H_CHILD), 0.0f);
			m_Child.Add(child);
		}
		
		/// <summary>
		/// A closed banner is 100 tall, and an open one adds every child's size, which includes the
		/// text box height for children that are open.
		/// </summary>
		public int GetSize()
		{
			int size = LIST_ITEM_H;
			if(m_IsOpen)
			{
				foreach(ChildCategoryButton button in m_Child)
				{
					size += button.GetSize();
				}
			}
			return size;
		}
		
		/// <summary>
		/// Toggling swaps the banner skin between open and normal and plays the decide or cancel
		/// sound to match.
		/// </summary>
		public override void ChangeOpen()
		{
			m_IsOpen = !m_IsOpen;
			m_ChildBase.SetActive(m_IsOpen);
			if(m_IsOpen)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_Base.ChangeAnime("ssa/Menu/Other/assets/banner_open_ssa", 1);
			}
			else
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				m_Base.ChangeAnime("ssa/Menu/Other/assets/banner_normal_ssa", 1);
			}
			m_Base.Stop(0);
		}
		
		public void UpdateChildCategoryView()
		{
			// Children are stacked by size, so an open child pushes its later siblings down by its
			// text box height.
			float posY = 0.0f;
			foreach(ChildCategoryButton button in m_Child)
			{
				button.m_Base.transform.localPosition = new Vector3(CHILDLIST_OFFSET_X, posY, 0.0f);
				posY -= button.GetSize();
			}
		}
	}
	
	private class ChildCategoryButton : CategoryButtonBase
	{
		private int m_TextHeight;
		
		private MenuSprite m_TextWindow;
		private MenuText m_Text;
		
		/// <summary>
		/// The text box size is chosen from the help text's line count, which is the number of
		/// parts after splitting on newlines: more than 13 lines is LL (630), more than 8 is L
		/// (370), more than 4 is M (260), otherwise S (150). Example: 5 lines pick M.
		/// </summary>
		public ChildCategoryButton(CategoryData data)
		{
			m_CategoryType = Category.SUB;
			
			m_IsOpen = false;
			m_Index = data.Index;
			
			m_FrameOffset = 0;
			m_IsWindow = (data.DataPath != string.Empty);
			m_FileName = data.DataPath;
			
			m_Base = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Base.SetPlayAtStart(false);
			m_Base.ChangeAnime("ssa/Menu/Other/assets/sub_banner_anime_1_ssa", 1);
			m_Base.Stop(0);
			Transform textParent = m_Base.GetSsSprite().GetPart(1).CreateTransform();
			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.transform.parent = textParent;
			text.transform.localPosition = new Vector3(180.0f, 0.0f, -5.0f);
			text.SetAnchor(TextAnchor.MiddleRight);
			text.SetAlignment(TextAlignment.Right);
			text.SetText(StringTable.Instance.GetText("help_title_sub_" + data.ParentIndex + "_" + data.Index));
			
			string info = StringTable.Instance.GetText("help_text_" + data.ParentIndex + "_" + data.Index);
			string[] lineCnt = info.Split('\n');
			string bg = string.Empty;
			if(lineCnt.Length > 13)
			{
				m_TextHeight = TEXTBOX_HEIGHT_LL;
				bg = "txt_box_LL_ssa";
			}
			else if(lineCnt.Length > 8)
			{
				m_TextHeight = TEXTBOX_HEIGHT_L;
				bg = "txt_box_L_ssa";
			}
			else if(lineCnt.Length > 4)
			{
				m_TextHeight = TEXTBOX_HEIGHT_M;
				bg = "txt_box_M_ssa";
			}
			else
			{
				m_TextHeight = TEXTBOX_HEIGHT_S;
				bg = "txt_box_S_ssa";
			}
			
			m_TextWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_TextWindow.transform.parent = m_Base.transform;
			// The box is centred half its height below the button and shifted back by the child
			// indent. For M this is -130 with integer division, and the text sits at 130 - 30 =
			// 100, near the box top.
			m_TextWindow.transform.localPosition = new Vector3(-CHILDLIST_OFFSET_X, -m_TextHeight / 2, 5.0f);
			m_TextWindow.ChangeAnime("ssa/Menu/Other/assets/" + bg, 1);
			m_TextWindow.gameObject.SetActive(false);
			
			m_Text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text.transform.parent = m_TextWindow.transform;
			m_Text.transform.localPosition = new Vector3(-225.0f, m_TextHeight / 2 - 30, -5.0f);
			m_Text.SetAnchor(TextAnchor.UpperLeft);
			m_Text.SetAlignment(TextAlignment.Left);
			m_Text.SetLineSpacing(0.8f);
			m_Text.SetCharacterSize(10.5f);
			m_Text.SetText(info);
		}
		
		/// <summary>
		/// A child is 50 tall when closed. Open, it also counts its text box, for example 50 + 150
		/// = 200 for an S box.
		/// </summary>
		public int GetSize()
		{
			int size = LIST_ITEM_H_CHILD;
			if(m_IsOpen)
			{
				size += m_TextHeight;
			}
			return size;
		}
		
		public override void ChangeOpen()
		{
			// Frame 20 shows the open look and frame 0 the closed one, consistent with the
			// open-only frame ranges in Press and Release.
			m_IsOpen = !m_IsOpen;
			m_TextWindow.gameObject.SetActive(m_IsOpen);
			if(m_IsOpen)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_Base.Stop(20);
			}
			else
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				m_Base.Stop(0);
			}
		}
	}

	/// <summary>
	/// The two local window layouts that OpenMessageWindow can build.
	/// </summary>
	private enum WindowType
	{
		CubeKind,
		OwnItem,
	}
}
