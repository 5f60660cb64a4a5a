/*
 * Runs a menu screen as a phase state machine that shows the player's owned items in three lists
 * (trail, parts, chip), of which one is visible at a time. Init builds every widget under one root
 * object, restores the last saved sort and icon-list choice, and may reopen a detail view from a
 * "returnID" parameter. Update is called each frame and moves through In, Update/Detail,
 * SortDialog, ListOut/ListIn and Out/Exit. Touch callbacks only record requests or set phases;
 * Update does the work. Destroy and the Exit phase both write the current list's sort and
 * icon-list choice back to GameData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

internal class MenuStateTrail_Box : MenuStateBase
{
	/// <summary>
	/// Screen phases, stepped by Update. The normal path is In → Update, with side trips Update ↔
	/// Detail, Update → SortDialog → Update and Update → ListOut → ListIn → Update. Closing goes
	/// Out → Exit → Wait, where Wait does nothing.
	/// </summary>
	private enum Phase
	{
		In,
		Update,
		Detail,
		SortDialog,
		ListOut,
		ListIn,
		Out,
		Exit,
		Wait
	}

	/// <summary>
	/// Which list is shown. The integer values are also used as indexes into m_ViewTab, so TRAIL is
	/// 0 and PARTS is 1. MAX is an alias of CHIP, not an extra member.
	/// </summary>
	public enum VIEW_MODE
	{
		TRAIL,
		PARTS,
		CHIP,
		MAX = CHIP
	}
	
	// メニュー表示位置のオフセット
	private const float OFFSET_SELECT_PARTS_H = 350f;

	private GameObject	m_ObjRoot		= null; // ゲームオブジェクトのルート.
	private GameObject	m_ItemRoot		= null;
	
	private MenuListTrailKrieger	m_MenuListTrailKrieger = null;
	private MenuListParts			m_MenuListParts	 = null;
	private MenuListChip			m_MenuListChip	 = null;
	private MenuListButton			m_MenuListBtn	 = null; // リスト用ボタンのクラス.
	
	private SortDialog				m_SortDialog	= null;

	/// <summary>
	/// m_ViewMode is the list on screen now, and m_ViewModeNext is the one a tab press asked for.
	/// ListOut copies Next into ViewMode once the old list has slid away.
	/// </summary>
	private VIEW_MODE				m_ViewMode		= VIEW_MODE.TRAIL;
	private VIEW_MODE				m_ViewModeNext	= VIEW_MODE.TRAIL;
	
	private GameObject				m_SelectUnitRoot		= null;
	private GameObject				m_SelectBGObj			= null; // 選択時の背景オブジェクト
	private ViewTab[]				m_ViewTab				= null;
	private MenuSprite				m_ViewTabBG				= null;

	private ColorPlate				m_BlackPlate			= null; // 暗転用の板

	/// <summary>
	/// Target state handed to ReqChangeState in the Exit phase. None means no change is requested.
	/// </summary>
	private	MenuSceneMain.MenuState	m_NextState				= MenuSceneMain.MenuState.None;

	private ShortHelp				m_Help					= null;

	/// <summary>
	/// True while any of the three lists is showing its detail view. Recomputed every frame in
	/// Update/Detail.
	/// </summary>
	private bool					m_IsViewStatus			= false;
	/// <summary>
	/// Item id to reopen in detail on entry, kept as a string. "-1" is the sentinel for "none", and
	/// other values are passed to int.Parse.
	/// </summary>
	private string					m_ReturnID				= "-1";

	public MenuStateTrail_Box(MenuSceneMain parent) : base(parent)
	{

	}

	// 初期化.
	public override void Init()
	{
		// Reset every piece of per-entry state, because the same instance can be entered again
		// after an earlier exit.
		m_IsViewStatus = false;

		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_BOX);
		m_ParentScene.SetReturnObjRenderEnable(true);
		
		m_NextState					= MenuSceneMain.MenuState.None;

		m_ViewMode					= VIEW_MODE.TRAIL;
		m_ViewModeNext				= VIEW_MODE.TRAIL;

		m_ReturnID					= "-1";
		// A caller can pass "returnID" to come back straight into the detail view of a given trail
		// item.
		if (m_ParentScene.ContainsTakeStateParam("returnID"))
		{
			m_ReturnID = m_ParentScene.GetTakeStateParam("returnID");
		}
		//===============================
		// 作成.
		//===============================
		m_ObjRoot = new GameObject ("State_StorageMain");
		// Every widget below is parented under m_ObjRoot, so Destroy can remove the whole tree
		// with one call. ViewTab's constructor also reads m_ObjRoot, so the root must exist before
		// the tabs are built.
		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_ObjRoot.transform;
		
		// 表示方法取得.
		GameDefine.SORT_RULE lastTkSort		= GameData.GetLastSort();
		// Each list reads the same saved sort value. It is then checked per category and replaced
		// by that category's default when the category does not accept it.
		GameDefine.SORT_RULE lastPartSort	= GameData.GetLastSort();
		GameDefine.SORT_RULE lastChipSort	= GameData.GetLastSort();
		
		// 有効なソートでなければデフォルトに.
		if ( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL, lastTkSort) == false)
		{
			lastTkSort = SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.TRAIL);
		}
		if (SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PARTS, lastPartSort) == false)
		{
			lastPartSort = SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.PARTS);
		}
		if ( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.CHIP, lastChipSort) == false)
		{
			lastChipSort = SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.CHIP);
		}

		// リスト切り替えアイコンかどうか.
		bool isIconList = GameData.GetLastIsIconList();

		// ボタンを作成.
		m_MenuListBtn = new MenuListButton();
		// The icon-list flag is shared: the button and all three lists get the same isIconList, so
		// a switch toggles them together.
		m_MenuListBtn.Init( m_ObjRoot, m_ParentScene, false, true, isIconList, true);

		// タッチ処理登録.
		m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SWITCH, new MenuSpriteBase.TouchBeganProc( ListSwitchBeganProc));
		m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SWITCH, new MenuSpriteBase.TouchEndedProc( ListSwitchEndedProc));
		m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SORT, new MenuSpriteBase.TouchBeganProc( ListSortBeganProc));
		m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SORT, new MenuSpriteBase.TouchEndedProc( ListSortEndedProc));

		// 表示方法ダイアログを作成.
		m_SortDialog = new SortDialog();
		// m_ViewMode was just set to TRAIL, so the TRAIL branch runs here. The switch picks the
		// dialog category and the button label for whichever mode starts.
		switch( m_ViewMode)
		{
			case VIEW_MODE.TRAIL: m_SortDialog.Init( SortDialog.SORT_VIEW.TRAIL, lastTkSort, false);m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( lastTkSort)); break;
			case VIEW_MODE.PARTS: m_SortDialog.Init( SortDialog.SORT_VIEW.PARTS, lastPartSort, false);m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( lastPartSort)); break;
			case VIEW_MODE.CHIP	: m_SortDialog.Init( SortDialog.SORT_VIEW.CHIP, lastChipSort, false);m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( lastChipSort)); break;
		}
	
		Vector3 firstPos = new Vector3( 0.0f, 240f, -100f);

		// 表示切り替えボタンを作成.
		const int TAB_NUM = 2;
		// TAB_NUM is 2, so only TRAIL and PARTS tabs are built. Tab i sits at x = i*200 − 100, so
		// TRAIL is at (−100, 240) and PARTS at (100, 240), both at z −100.
		m_ViewTab = new ViewTab[ TAB_NUM];
		for( int i = 0; i < TAB_NUM; ++i)
		{
			// The tab for the starting mode is created already active, which holds its sprite on
			// the selected frame.
			m_ViewTab[ i] = new ViewTab( this, ( VIEW_MODE)i, ( i == ( int)m_ViewMode));
			m_ViewTab[ i].SetTabPos( firstPos + new Vector3( i * 200.0f - 100.0f, 0, 0));
			m_ViewTab[ i].m_TabSprite.m_TouchBeganProc = TabTouchBeganProc;
			m_ViewTab[ i].m_TabSprite.m_TouchEndedProc = TabTouchEndedProc;
		}
		
		GameObject tabBgObj = MenuSceneBase.InstantiateMenuSsSprite();
		tabBgObj.transform.parent = m_ObjRoot.transform;
		m_ViewTabBG = tabBgObj.GetComponent<MenuSprite>();
		m_ViewTabBG.transform.localPosition = firstPos + new Vector3( GameDefine.SCREEN_ORIGIN_POS.x, 0, 10);
		m_ViewTabBG.SetPlayAtStart( false);
		m_ViewTabBG.ChangeAnime( "ssa/Menu/List/assets/button_bg_anime_1_ssa", 1);
 
		//===============================
		// リスト関係作成.
		//===============================
		const float ENABLE_DRAG_LENGTH = 138f;

		// Every list shares the same scroll geometry. The view is shifted down by
		// ENABLE_DRAG_LENGTH (138), leaving room for the tabs and buttons above it.
		Vector2 scroll_pos_offset	= new Vector2( 0.0f, -ENABLE_DRAG_LENGTH);
		Vector2 scroll_size			= new Vector2( 639f, 675f);

		m_MenuListTrailKrieger	= new MenuListTrailKrieger( m_ParentScene);
		m_MenuListTrailKrieger.m_IsSelectableProc	= IsSelectableProc;
		m_MenuListTrailKrieger.SetSortPriorityProc( SortPriorityProc);
		m_MenuListTrailKrieger.Init( 0f, new Vector2( 60f, 0f), scroll_pos_offset, scroll_size, 
										 new MenuListBase.SelectCallback( SelectItemCallback), lastTkSort, false, false, isIconList);
		// Only the starting list gets its item count and the IN phase. The other branches park
		// their list off-screen to the left and hide its scroll bar until ListOut brings it in.
		if( m_ViewMode == VIEW_MODE.TRAIL)
		{
			m_MenuListTrailKrieger.SetItemNumEnable( true);
			m_MenuListTrailKrieger.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.IN);
			
			if (m_ReturnID != "-1")
			{
				// Scroll so the returned item is in view. The offset is clamped to the range
				// [scrollEnd, 0]. For example, an item at 500 with an end offset of −1200 gives
				// −500, and an item at 1500 gives −1200. A missing id (−1) falls back to the first
				// item.
				int idx = m_MenuListTrailKrieger.GetDataIdx(int.Parse(m_ReturnID), true);
				if (idx == -1) { idx = 0; }
				float scrollOffset = m_MenuListTrailKrieger.GetListItemManager().GetItemViewScrollPos(idx);
				scrollOffset = Mathf.Min( 0.0f, Mathf.Max( m_MenuListTrailKrieger.GetMenuScroll().GetScrollEndOffset(), -scrollOffset));
				m_MenuListTrailKrieger.GetMenuScroll().SetScrollOffset(scrollOffset);
				m_MenuListTrailKrieger.UpdateDrawItemList(true, false);
			}
		}
		else
		{
			m_MenuListTrailKrieger.SetItemNumEnable( false);
			m_MenuListTrailKrieger.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.END);
			Vector3 set_pos = m_MenuListTrailKrieger.GetItemRoot().transform.localPosition;
			// Parked lists sit one list width (639) to the left of the screen origin, so they are
			// off-screen.
			set_pos.x 									= GameDefine.SCREEN_ORIGIN_POS.x - 639f;
			m_MenuListTrailKrieger.GetItemRoot().transform.localPosition 	= set_pos;
			m_MenuListTrailKrieger.GetMenuScroll().gameObject.SetActive( false);
		}
		// パーソナルモード用表示ボタンを登録.
		m_MenuListTrailKrieger.SetStatusPersonalBtnEnable( true);
		
		m_MenuListParts			= new MenuListParts( m_ParentScene);
		m_MenuListParts.m_IsSelectableProc			= IsSelectableProc;
		m_MenuListParts.SetShortTouchDetailEnable( true);
		m_MenuListParts.SetSortPriorityProc( SortPriorityProc);
		m_MenuListParts.Init( m_ParentScene, 0f, new Vector2( 60f, 0f), scroll_pos_offset, scroll_size,
									new MenuListBase.SelectCallback( SelectItemCallback), lastPartSort, false, isIconList);
		if( m_ViewMode == VIEW_MODE.PARTS)
		{
			m_MenuListParts.SetItemNumEnable( true);
			m_MenuListParts.SetListPhase( ( int)MenuListParts.LIST_PHASE.IN);
		}
		else
		{
			m_MenuListParts.SetItemNumEnable( false);
			m_MenuListParts.SetListPhase( ( int)MenuListParts.LIST_PHASE.END);
			Vector3 set_pos = m_MenuListParts.GetItemRoot().transform.localPosition;
			set_pos.x 									= GameDefine.SCREEN_ORIGIN_POS.x - 639f;
			m_MenuListParts.GetItemRoot().transform.localPosition 	= set_pos;
			m_MenuListParts.GetMenuScroll().gameObject.SetActive( false);
		}
		
		m_MenuListChip			= new MenuListChip( m_ParentScene);
		m_MenuListChip.m_IsSelectableProc			= IsSelectableProc;
		m_MenuListChip.SetShortTouchDetailEnable( true);
		m_MenuListChip.SetSortPriorityProc( SortPriorityProc);
		m_MenuListChip.Init( 0f, new Vector2( 60f, 0f), scroll_pos_offset, scroll_size,
									new MenuListBase.SelectCallback( SelectItemCallback), lastChipSort, false, isIconList);
		if( m_ViewMode == VIEW_MODE.CHIP)
		{
			m_MenuListChip.SetItemNumEnable( true);
			m_MenuListChip.SetListPhase( ( int)MenuListChip.LIST_PHASE.IN);
		}
		else
		{
			m_MenuListChip.SetItemNumEnable( false);
			m_MenuListChip.SetListPhase( ( int)MenuListChip.LIST_PHASE.END);
			Vector3 set_pos = m_MenuListChip.GetItemRoot().transform.localPosition;
			set_pos.x 									= GameDefine.SCREEN_ORIGIN_POS.x - 639f;
			m_MenuListChip.GetItemRoot().transform.localPosition 	= set_pos;
			m_MenuListChip.GetMenuScroll().gameObject.SetActive( false);
		}
		
		// 暗転用の板を作る.
		m_BlackPlate = ColorPlate.Create( m_ObjRoot, "ColorPlate");
		m_BlackPlate.SetPosition( new Vector3( 0f, 0f, -980f));
		m_BlackPlate.SetSize(649f, 1146f);
		m_BlackPlate.SetColor(new Color(0, 0, 0, 0.8f));
		m_BlackPlate.SetVisible( false);
		
		// ヘルプのショートヘルプ.
		m_Help = ShortHelp.Create(m_ObjRoot);
		m_Help.SetYPos(312.0f);
		m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_013"));
		m_Help.SetVisible( false);
		
		// 点滅アニメ用のタイマーを初期化.
		TextBlinkTimer.Init( true);
		
		// When returning into a detail view, the fade-in and slide-in are skipped and the phase
		// goes straight to Update. The detail that was just opened then makes the next Update step
		// into Detail.
		if (m_ReturnID != "-1")
		{
			m_Help.SetVisible(true);
			m_MenuListTrailKrieger.SetDetailIn(int.Parse(m_ReturnID), 0f, true);
			SetPhase((int)Phase.Update);
		}
		else
		{
			m_ParentScene.MenuFadeIn(0.2f, 0);
			SetPhase((int)Phase.In);
		}
	}
	
	// ボタン表示のビヘイビア用エネイブルを制御.
	private void SetButtonEnable( bool enable)
	{
		// メニューのボタンのエネイブルを制御.
		m_ParentScene.SetButtonEnable( enable);
		// サークルメニューは別なので、別のビヘイビア用のエネイブルを制御.
		CircleMenu.Instance.SetEnable( enable);
		// ショートヘルプは別なので、別のビヘイビア用のエネイブルを制御.
		m_Help.SetScrollPause( !enable);
	}
	
	/// <summary>
	/// Every item in every list counts as selectable on this screen.
	/// </summary>
	private DrawItem.SELECTABLE IsSelectableProc( DrawItem item)
	{
		return DrawItem.SELECTABLE.CAN;
	}
	
	// ソート優先度のコールバック.
	private int SortPriorityProc( DrawItem item){
		// Every item gets the same LOW priority, so this callback adds no ordering between items
		// when sorting.
		return (int)MenuListBase.ENABLE_TO_BATTLE_PRIORITY.LOW;
	}
	
	// パーティに組み込まれているかどうか.
	private bool IsItemPartySelected(DrawItem item)
	{
		// マシンだったら.
		if (item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)GameDefine.UNIT_TYPE.MACHINE)
		{
			List<PartyUnitData> list = PartyUnitManager.data.Get();
			foreach (PartyUnitData puData in list)
			{
				// 選択中.
				if (puData.m_UserTrailKriegerId == item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID])
				{
					return true;
				}
			}
		}

		return false;
	}
	
	// -------------------------------------------------------
	// コールバック.
	// -------------------------------------------------------
	// タブタッチ始まる.
	private void TabTouchBeganProc( MenuSpriteBase sprite)
	{
		// 入力エネイブルで無ければ処理しない.
		if( !GetButtonEnable()) { return; }
		
		// このUpdateのモードと、押してるボタンから更新すべきモードを選ぶ.
		const int TAB_NUM = 2;
		// Look for the first tab that is not the current mode and is being pressed, then play its
		// "becoming selected" animation as touch feedback only. The actual switch happens on touch
		// end.
		int u_mode = -1;
		for( int i = 0; i < TAB_NUM && u_mode == -1; ++i)
		{
			// みているモードじゃなくて押されている.
			if( ( int)m_ViewMode != i && m_ViewTab[ i].GetTouchState() == TouchScreen.TouchState.Began)
			{
				u_mode = i;
			}
		}
		// モード終了.
		if( u_mode != -1)
		{
			SetSelectTabBtnAnim( ( VIEW_MODE)u_mode, true);
		}
	}
	// タブタッチ終わる.
	private void TabTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// 入力エネイブルで無ければ処理しない.
		if( !GetButtonEnable()) { return; }
		
		// このUpdateのモードと、押してるボタンから更新すべきモードを選ぶ.
		const int TAB_NUM = 2;
		int u_mode = -1;
		// The touched tab is found by collision name, which ViewTab builds as "ViewTab_" plus the
		// mode name.
		string collision_name = sprite.GetCollisionName();
		for( int i = 0; i < TAB_NUM && u_mode == -1; ++i)
		{
			if( collision_name == m_ViewTab[ i].GetCollisionName())
			{
				u_mode = i;
			}
		}
		// モード終了.
		if( u_mode != -1 && u_mode != ( int)m_ViewMode)
		{
			// 押された以外は全部待機モード.
			if( state == TouchScreen.TouchState.Ended && m_ViewTab[ u_mode].m_IsActive)
			{
				// サウンド.
				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE);
				
				// 切り替える.
				m_ViewModeNext = ( VIEW_MODE)u_mode;
				// Request the change and start sliding out. The tabs are updated now so only the
				// chosen one shows as selected during the transition.
				SetPhase( ( int)Phase.ListOut);
				for( int i = 0; i < TAB_NUM; ++i)
				{
					SetSelectTabBtnAnim( ( VIEW_MODE)i, ( u_mode == i));
				}
			}
			// 押されたのが元に戻ってるか,状態がおかしかった時は、元に戻す.
			else
			{
				for( int i = 0; i < TAB_NUM; ++i)
				{
					SetSelectTabBtnAnim( ( VIEW_MODE)i, ( ( int)m_ViewMode == i));
				}
			}
			
			// The log entry follows m_ViewModeNext. In the revert branch that still holds the last
			// completed switch, which equals m_ViewMode. CHIP is not logged.
			switch (m_ViewModeNext) {
				case VIEW_MODE.TRAIL:
					LogManager.AddLog(LogFormat.ResultsPointId("94",string.Empty));
					break;
				case VIEW_MODE.PARTS:
					LogManager.AddLog(LogFormat.ResultsPointId("95",string.Empty));
					break;
			}
		}
	}
	// 表示切り替えボタンのアニメ遷移.
	private void SetSelectTabBtnAnim( VIEW_MODE tab, bool active)
	{
		// Frame ranges are chosen from the old and new state. Activating animates only from
		// inactive. Deactivating plays the "selected to normal" range if the tab was active, or
		// the plain normal range otherwise.
		int u_tab = ( int)tab;
		
		MenuSprite btn_ms = m_ViewTab[ u_tab].m_TabSprite;
		bool old_active = m_ViewTab[ u_tab].m_IsActive;
		// m_IsActive is written before any animation, and TabTouchEndedProc later relies on it to
		// confirm the press.
		m_ViewTab[ u_tab].m_IsActive = active;
		if( active)
		{
			// 元が非表示の時だけ反応.
			if( !old_active)
			{
				// 通常から選択中へのアニメに変える.
				btn_ms.Play( 10, 13, false);
			}
		}
		else
		{
			// 元が選択中の時.
			if( old_active)
			{
				// 選択中から通常へのアニメに変える.
				btn_ms.Play( 13, 19, false);
			}
			else
			{
				// 通常へのアニメに変える.
				btn_ms.Play( 0, 9, false);
			}
		}
	}

	private void ListSwitchBeganProc( MenuSpriteBase sprite)
	{
		// Button feedback plays on every touch, whatever the phase. The action below only runs in
		// Update.
		m_MenuListBtn.m_Btn[ ( int)MenuListButton.BTN.SWITCH].Play( 10, 15, false);
	}
	private void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		m_MenuListBtn.m_Btn[ ( int)MenuListButton.BTN.SWITCH].Play( 0, 5, false);
		if( state == TouchScreen.TouchState.Ended
			&& GetPhase() == ( int)Phase.Update)
		{
			// アイコン切り替え.
			m_MenuListBtn.SetSwitchAnim();
			// All three lists switch together, so hidden lists stay in step with the visible one
			// when a tab brings them in.
			m_MenuListTrailKrieger.ListSwitch( false);
			m_MenuListParts.ListSwitch( false);
			m_MenuListChip.ListSwitch( false);
		}
	}
	private void ListSortBeganProc( MenuSpriteBase sprite)
	{
		m_MenuListBtn.m_Btn[ ( int)MenuListButton.BTN.SORT].Play( 10, 15, false);
	}
	private void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		m_MenuListBtn.m_Btn[ ( int)MenuListButton.BTN.SORT].Play( 0, 5, false);
		if( state == TouchScreen.TouchState.Ended
			&& GetPhase() == ( int)Phase.Update)
		{
			// Only the phase changes here. Update opens the dialog on the first SortDialog frame
			// and polls it afterwards.
			SetPhase( ( int)Phase.SortDialog);
		}
	}

	// アイテム選択コールバック.
	private void SelectItemCallback( DrawItem item)
	{
		// Only the trail list reacts to selection here, by opening the detail view for the chosen
		// item's user trail id. In other modes the callback does nothing.
		switch( m_ViewMode)
		{
			// トレットの装備.
			case VIEW_MODE.TRAIL:
			{
				T_user_has_robot data = new T_user_has_robot();
				DrawItem.ConvertDrawItemToArg( item, ref data);
				// The 0.1 passed here is the same parameter that Init's returnID path passes as 0.
				m_MenuListTrailKrieger.SetDetailIn( int.Parse( data.user_trail_id), 0.1f);
				// ログ.
				LogManager.AddLog(LogFormat.ResultsPointId("93",string.Empty));
			} break;
		}
	}
	
	// リスト切り替え共通処理.
	private bool ListSwitchProc()
	{
		// Same list-wide toggle as ListSwitchEndedProc, without the button animation. It returns
		// whether the switch happened, which is only in Update.
		if( GetPhase() == ( int)Phase.Update)
		{
			m_MenuListTrailKrieger.ListSwitch(false);
			m_MenuListParts.ListSwitch( false);
			m_MenuListChip.ListSwitch( false);
			return true;
		}
		return false;
	}

	// アップデート.
	public override void Update()
	{
		// 点滅タイマーの更新.
		TextBlinkTimer.UpdateTimer();

		// IsInitPhase is true on the first frame after a SetPhase, so one-time setup goes in that
		// branch and timed checks run every frame.
		switch( ( Phase)GetPhase())
		{
		case Phase.Wait:
			{			
			}
			break;

		// IN.
		case Phase.In:
		{
			if (IsInitPhase())
			{
				switch( m_ViewMode)
				{
					case VIEW_MODE.TRAIL: 	ListItemIn( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT);break;
					case VIEW_MODE.PARTS: 	ListItemIn( m_MenuListParts.GetItemRoot(), m_MenuListParts.GetItemNum(), DIR.LEFT);break;
					case VIEW_MODE.CHIP	: 	ListItemIn( m_MenuListChip.GetItemRoot(), m_MenuListChip.GetItemNum(), DIR.LEFT);break;
				}

				m_Help.SetVisible(true);
			}
			
			// Leave In only after the parent's fade has ended and StateChangeSec has passed in
			// this phase.
			if(!m_ParentScene.IsMenuFade() && GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)Phase.Update);
			}
		} break;
		
		// UPDATE.
		case Phase.Update:
		// Update and Detail share one body. All three lists are updated every frame, including
		// hidden ones, and the phase follows whether any detail view is open.
		case Phase.Detail:
		{
			m_MenuListTrailKrieger.ListUpdate();
			m_MenuListParts.ListUpdate();
			m_MenuListChip.ListUpdate();
			
			if( m_MenuListTrailKrieger.IsViewDetail()
				|| m_MenuListParts.IsViewDetail()
				|| m_MenuListChip.IsViewDetail())
			{
				m_IsViewStatus = true;
				m_Help.SetScrollPause( true);
			}
			else
			{
				m_IsViewStatus = false;
				m_Help.SetScrollPause( false);
			}
			if( m_IsViewStatus && GetPhase() == ( int)Phase.Update)
			{
				// Opening a detail view turns off the parent menu's buttons. Closing it turns them
				// back on in the branch below.
				m_ParentScene.SetButtonEnable( false);
				SetPhase( ( int)Phase.Detail);
			}
			else if( !m_IsViewStatus && GetPhase() == ( int)Phase.Detail)
			{
				m_ParentScene.SetButtonEnable( true);
				SetPhase( ( int)Phase.Update);

				switch (m_ViewMode)
				{
				// Only in trail mode can closing the detail view hand off to another screen. If
				// the status view names one of the three listed next states, its own id is passed
				// as "selectID" and the state goes straight to Exit, skipping the Out slide.
				case VIEW_MODE.TRAIL:
					{
						StatusViewBase statusView = m_MenuListTrailKrieger.GetStatusView();
						if (statusView != null)
						{
							switch (statusView.GetNextState())
							{
								case MenuSceneMain.MenuState.Trail_Combine:
								case MenuSceneMain.MenuState.Trail_ChangeParts:
								case MenuSceneMain.MenuState.Trail_EquipChip:
									m_ParentScene.SetGiveStateParam("selectID", statusView.GetOwnID());
									m_NextState = statusView.GetNextState();
									SetPhase((int)Phase.Exit);
									break;
							}
						}
					}
					break;
				}
			}
		} break;
		
		// ソートダイアログ.
		case Phase.SortDialog:
		{
			// The first frame disables the parent menu, circle menu and help scroll, then opens
			// the dialog.
			if( IsInitPhase())
			{
				SetButtonEnable( false);
				m_SortDialog.SetIn( true);
			}
			
			// Each frame, a picked rule is applied to every list whose category accepts it. The
			// choice is then cleared back to NONE so it is applied only once, and the dialog stays
			// open until it reports OK.
			GameDefine.SORT_RULE selectSort = m_SortDialog.GetSelectSort();
			if( selectSort != GameDefine.SORT_RULE.NONE)
			{
				if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL, selectSort))
				{
					m_MenuListTrailKrieger.DataListSort( selectSort);
				}
				if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.PARTS, selectSort))
				{
					m_MenuListParts.DataListSort( selectSort);
				}
				if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.CHIP, selectSort))
				{
					m_MenuListChip.DataListSort( selectSort);
				}

				m_MenuListTrailKrieger.UpdateDrawItemList( true, false);
				m_MenuListParts.UpdateDrawItemList( true, false);
				m_MenuListChip.UpdateDrawItemList( true, false);

				// GET is only a placeholder in case m_ViewMode matches no case. The label shows
				// the visible list's own last sort, which may differ from selectSort if that list
				// rejected it.
				GameDefine.SORT_RULE now_sort = GameDefine.SORT_RULE.GET;
				switch( m_ViewMode)
				{
					case VIEW_MODE.TRAIL:	now_sort = m_MenuListTrailKrieger.GetLastSort();break;
					case VIEW_MODE.PARTS:	now_sort = m_MenuListParts.GetLastSort();		break;
					case VIEW_MODE.CHIP:	now_sort = m_MenuListChip.GetLastSort();		break;
				}
				m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( now_sort));
				m_SortDialog.SetSelectSort( GameDefine.SORT_RULE.NONE);
			}
			// ソートが終わってたら.
			else if( m_SortDialog.GetOK())
			{
				SetButtonEnable( true);
				m_SortDialog.SetOut();
				SetPhase( ( int)Phase.Update);
			}
		} break;
		
		// リストアウト.
		case Phase.ListOut:
		{
			// On the first frame the current list starts sliding out, every list is put into its
			// END phase, and the sort dialog is cleared.
			if( IsInitPhase())
			{
				switch( m_ViewMode)
				{
					case VIEW_MODE.TRAIL:	ListItemOut( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(),	DIR.LEFT);break;
					case VIEW_MODE.PARTS:	ListItemOut( m_MenuListParts.GetItemRoot(), m_MenuListParts.GetItemNum(),	DIR.LEFT);break;
					case VIEW_MODE.CHIP :	ListItemOut( m_MenuListChip.GetItemRoot(), m_MenuListChip.GetItemNum(),		DIR.LEFT);break;
				}
				
				m_MenuListTrailKrieger.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.END);
				m_MenuListParts.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.END);
				m_MenuListChip.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.END);
				
				m_SortDialog.Clear();
			}
			
			// After StateChangeSec the lists swap roles. The next list is refreshed, placed at the
			// origin and has its scroll reset. The old list is moved 640 to the left and hidden.
			if( GetPhaseSec() > StateChangeSec)
			{
				Vector3 set_pos = Vector3.zero;
				MenuScroll menu_scroll = null;
				
				// リスト中身更新.
				switch( m_ViewModeNext)
				{
					case VIEW_MODE.TRAIL:	m_MenuListTrailKrieger.UpdateDrawItemList( true, false);
											ListItemIn( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT);
											m_MenuListTrailKrieger.GetItemRoot().transform.localPosition 	= set_pos;
											menu_scroll												= m_MenuListTrailKrieger.GetMenuScroll();
											break;
					case VIEW_MODE.PARTS:	m_MenuListParts.UpdateDrawItemList( true, false);
											ListItemIn( m_MenuListParts.GetItemRoot(), m_MenuListParts.GetItemNum(), DIR.LEFT);
											m_MenuListParts.GetItemRoot().transform.localPosition 	= set_pos;
											menu_scroll												= m_MenuListParts.GetMenuScroll();
											break;
					case VIEW_MODE.CHIP:	m_MenuListChip.UpdateDrawItemList( true, false);
											ListItemIn( m_MenuListChip.GetItemRoot(), m_MenuListChip.GetItemNum(), DIR.LEFT);
											m_MenuListChip.GetItemRoot().transform.localPosition 	= set_pos;
											menu_scroll												= m_MenuListChip.GetMenuScroll();
											break;
				}
				
				menu_scroll.gameObject.SetActive( true);
				menu_scroll.ClearScrollSpeed();
				menu_scroll.UpdateScroll( false);
				
				// 横方向見えなくする.
				set_pos.x -= 640f;
				switch( m_ViewMode)
				{
					case VIEW_MODE.TRAIL:	m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = set_pos;
											m_MenuListTrailKrieger.GetItemRoot().gameObject.SetActive( false);
											m_MenuListTrailKrieger.GetMenuScroll().gameObject.SetActive( false);
											m_MenuListTrailKrieger.SetItemNumTextEnable( false);
											break;
					case VIEW_MODE.PARTS:	m_MenuListParts.GetItemRoot().transform.localPosition = set_pos;
											m_MenuListParts.GetItemRoot().gameObject.SetActive( false);
											m_MenuListParts.GetMenuScroll().gameObject.SetActive( false);
											m_MenuListParts.SetItemNumTextEnable( false);
											break;
					case VIEW_MODE.CHIP:	m_MenuListChip.GetItemRoot().transform.localPosition = set_pos;
											m_MenuListChip.GetItemRoot().gameObject.SetActive( false);
											m_MenuListChip.GetMenuScroll().gameObject.SetActive( false);
											m_MenuListChip.SetItemNumTextEnable( false);
											break;
				}

				// The sort dialog and button label are reset to the incoming list's category
				// before m_ViewMode changes.
				UpdateNowSort( m_ViewModeNext);
				m_ViewMode = m_ViewModeNext;
				SetPhase( ( int)Phase.ListIn);
			}
		} break;
		
		// リストイン.
		case Phase.ListIn:
		{
			// The incoming list enters its IN phase, and the help text changes to match the mode.
			if( IsInitPhase())
			{
				m_Help.SetVisible( true);
				
				switch( m_ViewMode)
				{
					case VIEW_MODE.TRAIL:	m_MenuListTrailKrieger.SetListPhase( ( int)MenuListTrailKrieger.LIST_PHASE.IN);
											m_MenuListTrailKrieger.GetItemRoot().gameObject.SetActive( true);
											m_MenuListTrailKrieger.SetItemNumTextEnable( true);

											m_Help.SetText( StringTable.Instance.GetText("menu_shorthelp_013"));
											break;
					case VIEW_MODE.PARTS:	m_MenuListParts.SetListPhase( ( int)MenuListParts.LIST_PHASE.IN);
											m_MenuListParts.GetItemRoot().gameObject.SetActive( true);
											m_MenuListParts.SetItemNumTextEnable( true);

											m_Help.SetText( StringTable.Instance.GetText("menu_shorthelp_014"));
											break;
					case VIEW_MODE.CHIP:	m_MenuListChip.SetListPhase( ( int)MenuListChip.LIST_PHASE.IN);
											m_MenuListChip.GetItemRoot().gameObject.SetActive( true);
											m_MenuListChip.SetItemNumTextEnable( true);

											m_Help.SetText( StringTable.Instance.GetText("menu_shorthelp_015"));
											break;
				}
			}
			
			if( GetPhaseSec() > StateChangeSec)
			{
				SetPhase( ( int)Phase.Update);
			}
		} break;
		
		// OUT.
		case Phase.Out:
		{
			if (IsInitPhase())
			{
				switch (m_ViewMode)
				{
				// The per-item delay is 0.013 divided by the item count, so the whole list slides
				// out over about the same time whatever its length.
				case VIEW_MODE.TRAIL: 	ListItemOut(m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT,
												    0.013f / m_MenuListTrailKrieger.GetItemNum(), false, false);break;
				case VIEW_MODE.PARTS: 	ListItemOut(m_MenuListParts.GetItemRoot(), m_MenuListParts.GetItemNum(), DIR.LEFT,
												    0.013f / m_MenuListParts.GetItemNum(), false, false);break;
				case VIEW_MODE.CHIP	: 	ListItemOut(m_MenuListChip.GetItemRoot(), m_MenuListChip.GetItemNum(), DIR.LEFT,
												    0.013f / m_MenuListChip.GetItemNum(), false, false);break;
				}
			}
			
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)Phase.Exit);
			}
		} break;
		
		// 終わり.
		case Phase.Exit:
		{
			// 次のステートがあったので変更要求がかかっている.
			if( m_NextState != MenuSceneMain.MenuState.None)
			{
				ReqChangeState( m_NextState);
			}

			SetPhase( ( int)Phase.Wait);
			
			switch( m_ViewMode)
			{
				case VIEW_MODE.TRAIL:	GameData.SetLastSort( m_MenuListTrailKrieger.GetLastSort());
										GameData.SetLastIsIconList( m_MenuListTrailKrieger.GetIsIconList());
										break;
				case VIEW_MODE.PARTS:	GameData.SetLastSort( m_MenuListParts.GetLastSort());
										GameData.SetLastIsIconList( m_MenuListParts.GetIsIconList());
										break;
				case VIEW_MODE.CHIP:	GameData.SetLastSort( m_MenuListChip.GetLastSort());
										GameData.SetLastIsIconList( m_MenuListChip.GetIsIconList());
										break;
			}
			SetFinishState( true);
		} break;
		}
	}

	// ステート終了シリアス.
	public override void StateOut()
    {
		// ヘルプを消す.
		m_Help.SetVisible(false);
		// Leaving from outside hides the help and starts the Out slide. m_NextState is left
		// unchanged.
		SetPhase( ( int)Phase.Out);
	}

	// 終了処理.
	public override void Destroy()
	{
		// 表示方法を覚えておく.
		switch( m_ViewMode)
		{
			case VIEW_MODE.TRAIL:	GameData.SetLastSort( m_MenuListTrailKrieger.GetLastSort());
									GameData.SetLastIsIconList( m_MenuListTrailKrieger.GetIsIconList());
									break;
			case VIEW_MODE.PARTS:	GameData.SetLastSort( m_MenuListParts.GetLastSort());
									GameData.SetLastIsIconList( m_MenuListParts.GetIsIconList());
									break;
			case VIEW_MODE.CHIP:	GameData.SetLastSort( m_MenuListChip.GetLastSort());
									GameData.SetLastIsIconList( m_MenuListChip.GetIsIconList());
									break;
		}

		// ゲームオブジェクト.
		UnityEngine.Object.Destroy( m_ObjRoot);
		m_ObjRoot = null;
		
		if( m_MenuListTrailKrieger != null)
		{
			m_MenuListTrailKrieger.Destroy();
		}
		if( m_MenuListParts != null)
		{
			m_MenuListParts.Destroy();
		}
		if( m_MenuListChip != null)
		{
			m_MenuListChip.Destroy();
		}
		if( m_SortDialog != null)
		{
			m_SortDialog.Destroy();
		}
		if( m_MenuListBtn != null)
		{
			m_MenuListBtn.Destroy();
		}
	}
	
	// UIとか.
	public override void OnGUI()
    {
	}

	// 戻るボタンを押したときの処理.
	public override void ProcReturnBtn()
	{
		// The back button always targets the Unit state, by way of the Out slide and Exit.
		SetPhase( ( int)Phase.Out);
		m_NextState = MenuSceneMain.MenuState.Unit;
	}
	
	// ボタン入力エネイブルかどうか.
	private bool GetButtonEnable()
	{
		// アップデートモード.
		// ステータス無し.
		return GetPhase() == ( int)Phase.Update &&
			!m_MenuListChip.IsViewDetail( ) && !m_MenuListParts.IsViewDetail( ) &&
			!m_MenuListTrailKrieger.IsViewDetail( );
	}

	// 今の情報を更新する.
	private void UpdateNowSort( VIEW_MODE view)
	{
		// The defaults are kept only when view matches no case. The dialog then shows the view's
		// category and its current sort, and the button label follows it.
		GameDefine.SORT_RULE now_sort = GameDefine.SORT_RULE.GET;
		SortDialog.SORT_VIEW now_view = SortDialog.SORT_VIEW.TRAIL;
		switch( view)
		{
			case VIEW_MODE.TRAIL:	now_view = SortDialog.SORT_VIEW.TRAIL;	now_sort = m_MenuListTrailKrieger.GetLastSort();	break;
			case VIEW_MODE.PARTS:	now_view = SortDialog.SORT_VIEW.PARTS;	now_sort = m_MenuListParts.GetLastSort();		break;
			case VIEW_MODE.CHIP:	now_view = SortDialog.SORT_VIEW.CHIP;	now_sort = m_MenuListChip.GetLastSort();		break;
		}
		m_SortDialog.ResetSortWindow( now_view, now_sort);
		m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( now_sort));
	}


	// ビュータブのボタンクラス.
	private class ViewTab
	{
		/// <summary>
		/// Prefix for each tab's touch collision. Adding the enum name gives strings such as
		/// "ViewTab_TRAIL", and those strings must match between CreateCollision, GetTouchState and
		/// GetCollisionName.
		/// </summary>
		private const string COL_NAME_HEAD = "ViewTab_";

		private MenuStateTrail_Box m_Parent;
		private VIEW_MODE m_Mode; // どのモードのボタンか.
		private GameObject m_TabRoot; // ボタンのルート.
		public MenuSprite	m_TabSprite; // ボタン
		/// <summary>
		/// Whether the tab is drawn as selected. SetSelectTabBtnAnim sets it, and TabTouchEndedProc
		/// reads it to confirm a press.
		/// </summary>
		public bool m_IsActive;
		private MenuSprite	m_NumFrame;
		private MenuText	m_NumText;

		// コンストラクタ.
		public ViewTab( MenuStateTrail_Box parent, VIEW_MODE mode, bool active = false)
		{
			m_Parent	= parent;
			m_Mode		= mode;
			// Each tab gets its own root, named after the mode and parented under the screen root,
			// so it is destroyed with the screen.
			m_TabRoot = new GameObject( mode.ToString());
			m_TabRoot.transform.parent = m_Parent.m_ObjRoot.transform;
			
			// テクスチャと当たり判定.
			string res_path = GetTabResource(mode);
			GameObject tab_ms_obj = MenuSceneBase.InstantiateMenuSsSprite();
			tab_ms_obj.transform.parent = m_TabRoot.transform;
			tab_ms_obj.transform.localPosition = new Vector3( 0, 0, 0);
			m_TabSprite = tab_ms_obj.GetComponent< MenuSprite>();
			m_TabSprite.SetPlayAtStart( false);
			m_TabSprite.ChangeAnime( res_path, 1);
			m_TabSprite.CreateCollision( COL_NAME_HEAD + m_Mode);
			m_IsActive = active;
			if( active)
			{
				// A tab that starts active is held on frame 13, the last frame of the "normal to
				// selected" range played by SetSelectTabBtnAnim.
				m_TabSprite.Stop( 13);
			}
			
			// The count badge sits at the tab's upper right. The frame is drawn 5 units behind the
			// text.
			Vector3 num_offset = new Vector3( 65.0f, 25.0f, -10.0f);

			// 選択数のフレーム.
			GameObject frame_ms_obj = MenuSceneBase.InstantiateMenuSsSprite();
			frame_ms_obj.transform.parent = m_TabRoot.transform;
			m_NumFrame							= frame_ms_obj.GetComponent< MenuSprite>();
			m_NumFrame.transform.localPosition	= num_offset + new Vector3( 0.0f, 0.0f, 5f);
			m_NumFrame.SetPlayAtStart( false);
			m_NumFrame.ChangeAnime( "ssa/Dialog/assets/icon_num_bace_anime_2_ssa", 1);
			
			// 選択数.
			GameObject num_text_obj = MenuSceneBase.InstantiateMenuText();
			num_text_obj.transform.parent = m_TabRoot.transform;
			m_NumText = num_text_obj.GetComponent< MenuText>();
			m_NumText.transform.localPosition	= num_offset ;
			m_NumText.SetAnchor( TextAnchor.MiddleCenter);
			// Starts at 0, which hides the badge until a non-zero count is set.
			SetSelectNumText( 0);
		}

		// タッチの状態を返す.
		public TouchScreen.TouchState GetTouchState()
		{
			return TouchCollisionManager.Instance.GetCollisionState( COL_NAME_HEAD + m_Mode);
		}

		public void SetSelectNumText( int num)
		{
			// A count of 0 hides both the text and its frame. Any other value shows them with the
			// number.
			if( num == 0)
			{
				m_NumText.SetText( "0");
				m_NumText.SetRenderEnable( false);
				m_NumFrame.SetRenderEnable( false);
			}
			else
			{
				m_NumText.SetText( num.ToString());
				m_NumText.SetRenderEnable( true);
				m_NumFrame.SetRenderEnable( true);
			}
		}

		// タブのリソースパス取得.
		private string GetTabResource( VIEW_MODE mode)
		{
			switch( mode)
			{
				case VIEW_MODE.TRAIL:	return "ssa/Dialog/assets/cmn_button_s_TK_ssa";
				case VIEW_MODE.PARTS:	return "ssa/Dialog/assets/cmn_button_s_parts_ssa";
				case VIEW_MODE.CHIP:	return "ssa/Dialog/assets/cmn_button_s_chip_ssa";
			}
			// Modes outside the three cases fall back to the trail tab art.
			return	"ssa/Dialog/assets/cmn_button_s_TK_ssa";
		}

		public void SetTabPos( Vector3 set_pos)
		{
			m_TabRoot.transform.localPosition = set_pos;
		}

		public string GetCollisionName()
		{
			return COL_NAME_HEAD + m_Mode;
		}
	}
}
