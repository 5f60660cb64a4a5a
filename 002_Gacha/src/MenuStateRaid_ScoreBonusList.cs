/*
 * Shows a scrollable list of raid score thresholds, each with up to three reward icons and a mark
 * for thresholds the player's raid score already meets. Init sets up the scene and the score
 * window, and then Update runs a phase machine. Rows are read from RaidScoreBonusManager and
 * grouped by required score, then the list and its per-row views are built. Touch collisions
 * follow the scroll, and the buttons stay locked while a reward detail is open. The list manager
 * calls ScoreBonusSet and ScoreBonusClear for each row, and m_ScoreBonusData and m_ViewScoreBonus
 * share the same row index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static RaidInfomation;

/// <summary>
/// Menu state for the raid score bonus list. Its exit path is StateOut, then OUT, then EXIT, which
/// reports the state as finished.
/// </summary>
public class MenuStateRaid_ScoreBonusList : MenuStateBase
{
	private enum PHASE
	{
		CONNECT_GET_LIST = 0,
		CONNECT_GET_LIST_WAIT = 1,
		IN = 2,
		UPDATE = 3,
		DETAIL = 4,
		OUT = 5,
		EXIT = 6,
	}

	/// <summary>
	/// Prefix joined with a row's data index to name the touch collision that ScoreBonusClear
	/// removes.
	/// </summary>
	private const string COL_BONUS_VIEW = "BnsView_Col_";

	// ボーナス項目の大きさ
	private const float SCORE_BONUS_HEIGHT = 158.0f;
	/// <summary>
	/// Extra height added by CalcHeightSum for each earlier row whose reward rank is not 1. The row
	/// itself adds half of this (11).
	/// </summary>
	private const float SCORE_BONUS_HEIGHT_LARGE = 22.0f;

	/// <summary>
	/// Number of icon slots per row. Rewards past the third are not shown, and the detail loops
	/// always walk exactly this many slots.
	/// </summary>
	private const int SCORE_BONUS_NUM_MAX = 3;

	private GameObject m_RootObj;   
	
	/// <summary>
	/// SCROLL_OFFSET and SCROLL_VIEW_SIZE are passed to the list manager and are also used to place
	/// rows and the text after the last row.
	/// </summary>
	private readonly Vector2 SCROLL_OFFSET = new Vector2(0, -85.0f);
	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2(639.0f, 770.0f);
	
	/// <summary>
	/// Created on the first CreateRaidScoreBonus. It stays null when no table data was loaded, and
	/// the UPDATE phase and StateOut check for that.
	/// </summary>
	private MenuListItemManager m_ListItemManager;
	
	/// <summary>
	/// One entry per distinct required score, in the order those scores first appear in the table.
	/// Null if RaidScoreBonusManager.Get returned null.
	/// </summary>
	private List<ScoreBonusData> m_ScoreBonusData;
	
	/// <summary>
	/// Display objects for each row. One is created per ScoreBonusData entry and reached through
	/// GetChangeDataIdxToObjIdx.
	/// </summary>
	private List<ViewScoreBonus> m_ViewScoreBonus;

	private GameObject m_ScorePointObj;
	
	private MenuText m_BonusEndressText;

	private PHASE m_NextPhase;

	public MenuStateRaid_ScoreBonusList(MenuSceneMain parent) : base(parent)
	{
		
	}
	
	public override void Init()
	{
		// Parent for the score window and m_BonusEndressText, so Destroy can remove both by
		// destroying this one object.
		m_RootObj = new GameObject(GetType().Name + "_Root");

		m_ParentScene.SetReturnObjRenderEnable( true );
		m_ParentScene.SetButtonEnable(false);

		SoundPlayer.PlayBGM(Sound.BGM.BGM_013, true);

		CircleMenu.Instance.SetVisible( true );
		CircleMenu.Instance.SetEnable ( false );

		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.RAID_SCORE_BONUS_LIST );
		
		// The score window starts hidden and is shown and slid in during the IN phase.
		m_ScorePointObj = RaidScoreWindow.Create(m_RootObj, ScoreView.Default_mini).gameObject;
		m_ScorePointObj.SetActive (false);
		
		m_NextPhase = PHASE.IN;
		
		// Loading starts in CONNECT_GET_LIST. That phase moves to IN on the same frame it starts.
		SetPhase((int)PHASE.CONNECT_GET_LIST);
	}

	public override void Update()
	{
		switch((PHASE)GetPhase())
		{
		case PHASE.CONNECT_GET_LIST:
			if(IsInitPhase() == true)
			{
				// Rows come back from the manager as strings. The int.Parse calls below throw if a
				// field is not numeric.
				List<T_raid_score_bonus> data = RaidScoreBonusManager.Get();

				if(data != null)
				{
					m_ScoreBonusData = new List<ScoreBonusData>();
					
					// Required scores already handled. Only the first row with each score is
					// processed, and its reward_rank_id is used for the whole group. For example,
					// rows with scores 100, 100, 200 give two entries, and the first entry holds
					// both rewards for 100.
					List<int> tmpList = new List<int>();
					for(int i=0, dataMax = data.Count; i<dataMax; ++i)
					{
						T_raid_score_bonus tmpData = data[i];

						int needPoint = int.Parse(tmpData.raid_score);
						int rewardRank = int.Parse(tmpData.reward_rank_id);

						if(tmpList.Contains(needPoint) == false) {
							tmpList.Add(needPoint);
						}
						else {
							continue;
						}
						
						// Fetches every row for this score, including the ones the outer loop
						// skips as duplicates.
						List<T_raid_score_bonus> scoreTable = RaidScoreBonusManager.Get(needPoint.ToString());

						if(scoreTable != null && scoreTable.Count > 0) {
							if(scoreTable.Count > 1) {
								// Puts rewards in order by their numeric index, so "10" comes
								// after "2".
								scoreTable = scoreTable.OrderBy (p => int.Parse (p.index)).ToList ();
							}
							
							ScoreBonusData addData = new ScoreBonusData();
							
							addData.m_NeedPoint = needPoint;
							// The clear state is fixed when the list is loaded, by comparing the
							// player's current raid score against the threshold.
							addData.m_IsClear   = (RaidStatusManager.Player.m_RaidScore >= addData.m_NeedPoint);

							addData.m_RewardRank = rewardRank;
							
							addData.m_RewardList = new List<Bonus>();
							for(int shopIdx=0, shopMax = scoreTable.Count; shopIdx<shopMax; ++shopIdx)
							{
								Bonus addList = new Bonus();
								addList.SetData(scoreTable[shopIdx]);
								addData.m_RewardList.Add(addList);
							}
							m_ScoreBonusData.Add(addData);
						}
					}
				}
				
				// Moves to IN even when there is no data. In that case the list is never built.
				SetPhase((int)PHASE.IN);
			}
			
			break;
		case PHASE.IN:
			if(IsInitPhase() == true)
			{
				m_ScorePointObj.SetActive( true );
			
				// Slides in the score window. The arguments after the direction match the ones
				// StateOut uses to slide it back out.
				ListItemIn(m_ScorePointObj, 4, DIR.LEFT, 0.0035f, false, false, -1.0f);
				
				// データが取得できた
				if(m_ScoreBonusData != null)
				{
					CreateRaidScoreBonus(true);
				
					// The delay per item is 0.014 divided by the visible count, so the whole
					// staggered slide-in lasts about the same time however many rows are shown.
					ListItemIn(m_ListItemManager.GetItemRoot(), GetViewNum(), DIR.LEFT, 0.014f / GetViewNum(), false, false, -1.0f);
				}
			}
			
			// Buttons are enabled only once the intro time (StateChangeSec) has passed.
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)PHASE.UPDATE);
			}
			break;
		case PHASE.UPDATE:
			
			if( IsInitPhase() )
			{
				SetBtnEnable (true);
			}
			
			// With no data there is no list to scroll. Only the button state is set.
			if(m_ListItemManager == null) {
				break;
			}
			
			m_ListItemManager.UpdateScroll();
			
			Vector2 scrollPos = new Vector2(0, -m_ListItemManager.GetMenuScroll().GetScrollOffset());
			
			TouchCollisionManager touchManager = TouchCollisionManager.Instance;
			foreach(ViewScoreBonus viewData in m_ViewScoreBonus)
			{
				if(viewData.m_BonusIcon == null || viewData.m_BonusIcon.Count <= 0) {
					continue;
				}
				
				foreach(ViewScoreBonus.Icon icon in viewData.m_BonusIcon)
				{
					string colName = icon.m_MenuChar.GetCollisionName();
			 
					if(colName == null) {
						continue;
					}
					
					// Divides the scroll offset by the icon's y scale so its collision moves with
					// the scrolled icon. For example, an offset of 100 with scale 0.5 sets y to
					// -200.
					float calcScrollposY = scrollPos.y * (1.0f / icon.m_MenuChar.transform.localScale.y);
					touchManager.SetPosition(colName, 
						new Vector2(scrollPos.x, calcScrollposY));
				}
			}
			
			// 詳細ダイアログ非表示へ
			if(GetDetailNow(true) == true) 
			{
				/* ボタン無効にするからそのままでも大丈夫 */
				SetBtnEnable(false);
				
				// Turns off detail on every icon except the one that is open, so a second dialog
				// can't open while the buttons are locked.
				SetDetailEnable(false);
				
				SetPhase((int)PHASE.DETAIL);
			}
			
			break;
		    
		case PHASE.DETAIL:
			// 詳細変更へ
			if(GetDetailNow(true) == false) 
			{
				SetBtnEnable(true);
				SetDetailEnable(true);
				
				// Once no icon reports an open detail or dialog, both buttons and detail tapping
				// come back.
				SetPhase((int)PHASE.UPDATE);
			}
			break;
			
		case PHASE.OUT:
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)PHASE.EXIT);
			}
			break;
			
		case PHASE.EXIT:
			if(IsInitPhase() == true)
			{
				// Reports the finish once, on the first frame of EXIT.
				SetFinishState(true);
			}
			break;
		}
	}

	/* 状態の終了 */
	public override void StateOut()
	{
		// Mirrors the slide-in from the IN phase. The list is only animated out if it was created.
		ListItemOut (m_ScorePointObj, 4, DIR.LEFT, 0.0035f, false, false, false, -1.0f);
		
		if(m_ListItemManager != null)
		{
			ListItemOut (m_ListItemManager.GetItemRoot (), GetViewNum (), DIR.LEFT, 0.014f / GetViewNum(), false, false, false, -1.0f);
		}

		SetPhase((int)PHASE.OUT);
	}

	/* 戻るボタンが押された時のハンドラ */
	public override void ProcReturnBtn()
	{
		// Requests the next state first, then starts the exit animation. Update finishes the state
		// after the OUT phase.
		ReqChangeState(MenuSceneMain.MenuState.Raid_Top);
		StateOut();
	}

	/* 状態終了時のインスタンス破棄など */
	public override void Destroy()
	{
		if(m_RootObj != null) {
			// Destroying the root also destroys the score window and m_BonusEndressText, which are
			// its children.
			Object.Destroy (m_RootObj);
			m_RootObj = null;
		}
	
		if(m_ListItemManager != null) {
			m_ListItemManager.Destroy();
		}
		
		if(m_ViewScoreBonus != null) {
			foreach(ViewScoreBonus data in m_ViewScoreBonus) {
				// Each view's Destroy frees its base sprite and drops its shared sprite and text
				// maps.
				data.Destroy();
			}
			m_ViewScoreBonus.Clear();
			m_ViewScoreBonus = null;
		}
	}
	
	/* ボタン有効無効切替 */
	public void SetBtnEnable(bool enable)
	{
		// Locks or unlocks the parent scene's buttons and the circle menu together.
		m_ParentScene.SetButtonEnable(enable);
	    CircleMenu.Instance.SetEnable (enable);
	}
	
	/* 表示数取得 */	
	public int GetViewNum()
	{
		// Returns the smaller of the row count and the manager's window item count. Both
		// m_ScoreBonusData and m_ListItemManager must already exist.
		return ((m_ScoreBonusData.Count < m_ListItemManager.GetItemNumWindow()) ? m_ScoreBonusData.Count : m_ListItemManager.GetItemNumWindow());
	}
	
	/* ゲットアイテムのデータのindexをオブジェクトの配列のindexへ変換 */
	private int GetChangeDataIdxToObjIdx(int data_idx)
	{
		// Maps a data index to a view slot by taking it modulo the window item count. For example,
		// with a window of 5, index 7 maps to slot 2.
		int retObjIdex = (data_idx % m_ListItemManager.GetItemNumWindow());

		return retObjIdex;
	}
	
	/* 詳細表示中かどうか */
	private bool GetDetailNow(bool fade_is_detail)
	{
		// Returns false when no views exist yet.
		if(m_ViewScoreBonus == null || m_ViewScoreBonus.Count <= 0) {
			return false;
		}
		
		for(int viewDataIdx=0; viewDataIdx<m_ViewScoreBonus.Count; ++viewDataIdx)
		{
			for(int iconIdx=0; iconIdx<SCORE_BONUS_NUM_MAX; ++iconIdx)
			{
				// Rows whose icons were never created by ScoreBonusSet are skipped.
				if(m_ViewScoreBonus[viewDataIdx].m_BonusIcon == null || m_ViewScoreBonus[viewDataIdx].m_BonusIcon.Count <= 0) {
					continue;
				}

				// Only slots holding a reward are checked. The fade_is_detail argument is passed
				// straight to IsDetailView.
				if(m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_Active == true) {				
					if(m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_MenuChar.IsDetailView(fade_is_detail) == true ||
					   m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_MenuChar.IsDetailDialogView() == true) 
					{
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/* 詳細表示切替の可不可 */
	private void SetDetailEnable(bool enable)
	{
		// Does nothing before the views exist.
		if(m_ViewScoreBonus == null || m_ViewScoreBonus.Count <= 0) {
			return;
		}
		
		for(int viewDataIdx=0; viewDataIdx<m_ViewScoreBonus.Count; ++viewDataIdx)
		{
			for(int iconIdx=0; iconIdx<SCORE_BONUS_NUM_MAX; ++iconIdx)
			{
				if(m_ViewScoreBonus[viewDataIdx].m_BonusIcon == null || m_ViewScoreBonus[viewDataIdx].m_BonusIcon.Count <= 0) {
					continue;
				}
				
				// Icons that are currently showing a detail or dialog keep their Detail flag.
				// Unlike GetDetailNow, this does not check m_Active.
				if(m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_MenuChar.IsDetailView(true) == false &&
				   m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_MenuChar.IsDetailDialogView()  == false) 
				{
					m_ViewScoreBonus[viewDataIdx].m_BonusIcon[iconIdx].m_MenuChar.Detail = enable;
				}
			}
		}
	}
	
	/* ランキングボーナス作成 */
	private void CreateRaidScoreBonus(bool reset_scroll = false)
	{
		// With reset_scroll true the list starts at offset 0. Otherwise the previous scroll
		// position is kept in proportion to the new content height.
		float scrollOffset = 0.0f;
		int dataMax = m_ScoreBonusData.Count;
		
		if(reset_scroll == false) 
		{
		    scrollOffset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
		    float scrollUpper = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
		    float scrollLower = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
		    float scrollCamH  = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
		    float scrollNowH  = m_ListItemManager.GetCalcScrollHeight(dataMax, 1, SCORE_BONUS_HEIGHT, 1) - scrollCamH;
		    
		    // Takes the share of scrolling above the view and applies it to the new scrollable
		    // height. For example, with upper 100, lower 300 and a height of 800 over the camera,
		    // the offset is 0.25 × -800 = -200.
		    scrollOffset = scrollUpper / (scrollUpper + scrollLower) * - scrollNowH;
		} 

		if(m_ViewScoreBonus == null)
		{
			// Creates one view per data row. The list contents are filled in later by the
			// ScoreBonusSet callback.
			m_ViewScoreBonus = new List<ViewScoreBonus>();
			for(int i=0, viewMax=m_ScoreBonusData.Count; i<viewMax; ++i) {
				m_ViewScoreBonus.Add(new ViewScoreBonus());
			}
		}
		else 
		{
			// On a rebuild, each view's base sprite and shared items are freed. Its root, icons
			// and clear sprite are kept and reused.
			foreach(ViewScoreBonus data in m_ViewScoreBonus) {
				data.Destroy();
			}
		}
		
		if(m_ListItemManager == null)
		{
			m_ListItemManager = new MenuListItemManager();
		
			m_ListItemManager.SetNotUseDrawObj(true);
			m_ListItemManager.SetNotRecycle(true);

			// Adds the extra height of rows whose reward rank isn't 1 to the scroll size. For an
			// empty list, CalcHeightSum(-1) returns 0.
			m_ListItemManager.SetScrollSizeOfs( CalcHeightSum(m_ScoreBonusData.Count - 1) );

			m_ListItemManager.SetTouchSEEnable (false);

			// One column, rows SCORE_BONUS_HEIGHT tall, dataMax items. ScoreBonusSet and
			// ScoreBonusClear are given as the callbacks that fill and empty rows.
			m_ListItemManager.Init
				("ScoreBonus", 1, new Vector2(0, SCORE_BONUS_HEIGHT), dataMax, scrollOffset,
				SCROLL_OFFSET, SCROLL_VIEW_SIZE, null, ScoreBonusSet, ScoreBonusClear, false);
		}
		else
		{
			m_ListItemManager.SetScrollSizeOfs( CalcHeightSum(m_ScoreBonusData.Count - 1) );

			// If the manager already exists, it is resized instead of being created again.
			m_ListItemManager.ItemResize(1, new Vector2(0, SCORE_BONUS_HEIGHT), dataMax, scrollOffset, 
                    SCROLL_OFFSET, SCROLL_VIEW_SIZE);
		}

		if(m_BonusEndressText == null) 
		{
			// Created only once, under m_RootObj, and on the same layer as the rows.
			m_BonusEndressText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_BonusEndressText.transform.parent = m_RootObj.transform;
			m_BonusEndressText.SetLayer(MenuSceneBase.GetLayerScrollMenu2());
			
			m_BonusEndressText.SetText(StringTable.Instance.GetText ("raid_score_bonus_endress"));
		}
		
		// Places the text one row below the scroll end. The 11 subtracted for a last row whose
		// rank isn't 1 matches the 11 that CalcHeightSum adds for that row.
		float m_BonusEndressPosY = m_ListItemManager.GetMenuScroll().GetScrollEndOffset() + 
			SCORE_BONUS_HEIGHT - SCROLL_VIEW_SIZE.y / 2.0f - ((m_ScoreBonusData.Count > 0 && m_ScoreBonusData[m_ScoreBonusData.Count - 1].m_RewardRank != 1) ? 11.0f : 0.0f);
		m_BonusEndressText.transform.localPosition = new Vector3(-300.0f, m_BonusEndressPosY, -20.0f);
	}
	
	/* 項目がセットされる時の呼ばれるコールバック */
	private void ScoreBonusSet
		(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		// Called by the list manager with the data index to show. The view slot comes from
		// GetChangeDataIdxToObjIdx.
		ScoreBonusData setData = m_ScoreBonusData[request_data_index];

		int viewDataIdx = GetChangeDataIdxToObjIdx(request_data_index);
		ViewScoreBonus viewData = m_ViewScoreBonus [viewDataIdx];
		
		/* 描画データ初期化 */
		if(viewData.m_RootObj == null)
		{
			// The row root is a sprite object. Its own MenuSprite is later used as the clear icon.
			viewData.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			viewData.m_RootObj.transform.parent = m_ListItemManager.GetItemRoot().transform;
		}
		
		viewData.m_RootObj.name = "ViewBonus_" + request_data_index.ToString ();
		// The vertical position comes from GetHeightOffset, which allows for taller rows whose
		// rank isn't 1.
		viewData.m_RootObj.transform.localPosition = new Vector3(-14, GetHeightOffset(request_data_index), 0.0f);
			
		if(viewData.m_BaseSprite == null)
		{
			MenuSprite comp = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			comp.transform.parent = viewData.m_RootObj.transform;
			comp.transform.localPosition = Vector3.zero;
			
			viewData.m_BaseSprite = comp;
		}
	    
	    if(viewData.m_BonusIcon == null)
	    {
	    	// Always creates SCORE_BONUS_NUM_MAX slots spaced 110 apart (x = -20, 90, 200), each
	    	// with a count text child that starts hidden.
	    	viewData.m_BonusIcon = new List<ViewScoreBonus.Icon>();
	    	for(int i=0; i<SCORE_BONUS_NUM_MAX; ++i)
	    	{
	    		ViewScoreBonus.Icon info = new ViewScoreBonus.Icon();
	    		info.m_MenuChar = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				info.m_MenuChar.transform.parent = viewData.m_RootObj.transform;
				info.m_MenuChar.transform.localPosition = new Vector3(i * 110 - 20, 0.0f, -5.0f);
				
				info.m_MenuText = MenuSceneBase.InstantiateMenuText (info.m_MenuChar.gameObject).GetComponent<MenuText>();
				info.m_MenuText.name = "Text" + request_data_index.ToString () + "_" + i.ToString();
				info.m_MenuText.SetRenderEnable(false, false);
				
				viewData.m_BonusIcon.Add(info);
	    	}
	    }
		
		// 共用画像
		if(viewData.m_CmnSprite == null)
		{
			// One sprite per SPRITE value before NUM, created under the base sprite so the view's
			// Destroy frees them with it.
			viewData.m_CmnSprite = new Dictionary<ViewScoreBonus.SPRITE, MenuSprite>();
			
			for(int i=(int)ViewScoreBonus.SPRITE.POINT_BASE; i<(int)ViewScoreBonus.SPRITE.NUM; ++i)
			{
				MenuSprite comp = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				comp.transform.parent = viewData.m_BaseSprite.transform;
				comp.transform.localPosition = Vector3.zero;
				
				comp.SetRenderEnable(false);
				
				viewData.m_CmnSprite[(ViewScoreBonus.SPRITE)i] = comp;
			}
		}
		
		// 共用文字
		if(viewData.m_CmnText == null)
		{
			// One text per TEXT value before NUM, also created under the base sprite.
			viewData.m_CmnText = new Dictionary<ViewScoreBonus.TEXT, MenuText>();
			
			for(int i=(int)ViewScoreBonus.TEXT.SCORE_POINT; i<(int)ViewScoreBonus.TEXT.NUM; ++i)
			{
				MenuText comp = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				comp.transform.parent = viewData.m_BaseSprite.transform;
				comp.transform.localPosition = Vector3.zero;
				
				comp.SetRenderEnable(false, false);
				
				viewData.m_CmnText[(ViewScoreBonus.TEXT)i] = comp;
			}
		}
		
		{
			MenuSprite baseSS = viewData.m_BaseSprite;
			
			baseSS.SetPlayAtStart(false);
			baseSS.transform.localPosition = new Vector3(0, 0, 0);
			
			// The frame animation is chosen as rank × 2, plus 1 when the threshold is cleared. For
			// example, rank 1 cleared uses animation 3.
			int animIndex = (setData.m_RewardRank * 2);
			if(setData.m_IsClear == true) {
				animIndex++;
			}

			baseSS.ChangeAnime("ssa/Menu/Raid/assets/list_menu_anime_" + animIndex.ToString() + "_ssa", 1);
			baseSS.SetRenderEnable(true);
			
			if(setData.m_RewardList != null && setData.m_RewardList.Count > 0)
			{
				for(int i=0; i<setData.m_RewardList.Count && i<SCORE_BONUS_NUM_MAX; ++i)
				{
					string detailTitle = StringTable.Instance.GetText("menu_raid_score_bonus_dialog_title");
					string detailBody  = string.Empty;
					string iconText = string.Empty;
				
					bool NoInit = false;
					bool visibleName = true;
					
					// Gives each icon a unique serial id per row and slot. For example, row 4,
					// slot 2 gets 402.
					viewData.m_BonusIcon[i].m_MenuChar.SetSerialId(request_data_index * 100 + i);

					// Sets up the icon according to the reward type code set by Bonus.SetData. A
					// type with no matching case leaves the icon as it was.
					switch(setData.m_RewardList[i].m_Type)
					{
					case 1:
						viewData.m_BonusIcon[i].m_MenuChar.InitPilot(
							setData.m_RewardList[i].m_Id, 
							setData.m_RewardList[i].m_Rarity, 100 + i, true, false);
						break;
					case 2:
						viewData.m_BonusIcon[i].m_MenuChar.InitTrailPlan(
							setData.m_RewardList[i].m_Id, 100 + i, true);
						break;
					case 3:
						viewData.m_BonusIcon[i].m_MenuChar.InitTrailKrieger(
							setData.m_RewardList[i].m_Id, 100 + i, true, false, false, false, true);
						break;
					case 4:
						viewData.m_BonusIcon[i].m_MenuChar.InitTrailKriegerParts(
							setData.m_RewardList[i].m_Id, 100 + i, true);
						break;
					case 5:
						viewData.m_BonusIcon[i].m_MenuChar.InitCustomChip(
							setData.m_RewardList[i].m_Id, 100 + i, true);
						break;
					case 6:
						detailBody = string.Format(StringTable.Instance.GetText("item_quantity"), setData.m_RewardList[i].m_Num);
						viewData.m_BonusIcon[i].m_MenuChar.InitDogTag(
							setData.m_RewardList[i].m_Id, 100 + i, true);
						break;
					case 9:
						NoInit = true;
						visibleName = false;
						detailBody = string.Format(StringTable.Instance.GetText("item_quantity"), setData.m_RewardList[i].m_Num);
						// For type 9, the quantity is passed where the other types pass an id, and
						// the name is hidden in the detail.
						viewData.m_BonusIcon[i].m_MenuChar.InitResultItem(setData.m_RewardList[i].m_Type, 
							setData.m_RewardList[i].m_Num, setData.m_RewardList[i].m_Rarity, "GetItemCol" + i.ToString());
						viewData.m_BonusIcon[i].m_Num = setData.m_RewardList[i].m_Num;
						break;
					case 10:
						NoInit = true;
						detailBody = setData.m_RewardList[i].m_Num.ToString();
						viewData.m_BonusIcon[i].m_MenuChar.InitResultItem(setData.m_RewardList[i].m_Type, 
							setData.m_RewardList[i].m_Id, setData.m_RewardList[i].m_Rarity, "GetItemCol" + i.ToString());
						viewData.m_BonusIcon[i].m_Num = setData.m_RewardList[i].m_Num;
						break;
					case 7:
					case 8:
					case 13:
					case 14:
					case 999:
						detailBody = string.Format(StringTable.Instance.GetText("item_quantity"), setData.m_RewardList[i].m_Num);
						viewData.m_BonusIcon[i].m_MenuChar.InitResultItem(setData.m_RewardList[i].m_Type, 
							setData.m_RewardList[i].m_Id, setData.m_RewardList[i].m_Rarity, "GetItemCol" + i.ToString());
						break;
					}
					
					// テキスト表示
					{
						MenuText text = viewData.m_BonusIcon[i].m_MenuText;

						text.SetAnchor(TextAnchor.MiddleLeft);
						text.SetNumber(setData.m_RewardList[i].m_Num, false);
						
						Vector3 textPos = new Vector3(-43, -40, -5);
						text.transform.localPosition = textPos;
						text.transform.localScale = Vector3.one;
					
						text.ChangeFont("font/Custom/font_typeC");
						
						
						text.SetCharacterSize(8.0f);
						
						// Types 9 and 10 show the bare number. Other types show "×n" only when n >
						// 1, so a single reward shows no count text.
						switch(setData.m_RewardList[i].m_Type)
						{
						case 9:
							iconText = setData.m_RewardList[i].m_Num.ToString ();
							break;
						case 10:
							iconText = setData.m_RewardList[i].m_Num.ToString ();
							
							Vector3 scale = Vector3.one;
							// Counts the digits of the number. From 4 digits up, the text is
							// narrowed. For example, 100000 has 6 digits, giving x = 1 − 6/8 ×
							// 0.45 = 0.6625 and y = 0.894. With 4 digits, y works out to 1.046 and
							// is clamped to 1.
							int logNum = (int)System.Math.Log10(setData.m_RewardList[i].m_Num) + 1;
							if(logNum > 3) {
								scale.x = (1.0f - (float)(logNum / 8.0f * 0.45f));
								scale.y = scale.x * 1.35f;
								if(scale.y >= 1.0f) {
									scale.y = 1.0f;
								}
							}
							text.transform.localScale = scale;
							break;
						default:
							if(setData.m_RewardList[i].m_Num > 1) {
								iconText = "×" + setData.m_RewardList[i].m_Num.ToString ();
							}
							break;
						}
					
						text.SetText(iconText);
					}
					
					viewData.m_BonusIcon[i].m_MenuChar.SetDetailTitleText(detailTitle);
					viewData.m_BonusIcon[i].m_MenuChar.SetDetailBodyText (detailBody);
					viewData.m_BonusIcon[i].m_MenuChar.SetVisibleDetailName(NoInit);
					viewData.m_BonusIcon[i].m_MenuChar.SetVisibleDetailText(visibleName);
					
					viewData.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString () + "MenuChar_" + i.ToString();
					// The level passed here is at least 1, because rewards without a level (level
					// 0) are shown as 1.
					viewData.m_BonusIcon[i].m_MenuChar.SetDetail(m_ParentScene, viewData.m_RootObj, true, -1, 
					                                             setData.m_RewardList[i].m_Level > 0 ? setData.m_RewardList[i].m_Level : 1, 
					                                             setData.m_RewardList[i].m_Slot);
					viewData.m_BonusIcon[i].m_MenuChar.Detail = true;
					viewData.m_BonusIcon[i].m_NewFlag = false ;

					viewData.m_BonusIcon[i].m_MenuChar.SetRenderEnable(true);
					// The count text is shown only when there is something to display.
					viewData.m_BonusIcon[i].m_MenuText.SetRenderEnable(iconText != string.Empty, false);
					
					viewData.m_BonusIcon[i].m_Active = true;
				}
				
				// Hides and deactivates the unused slots, so GetDetailNow ignores them. This loop
				// does nothing when there are three or more rewards.
				for(int i=setData.m_RewardList.Count; i<SCORE_BONUS_NUM_MAX; ++i)
				{
					viewData.m_BonusIcon[i].m_Active  = false;
					viewData.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString () + "MenuChar_" + i.ToString();
					viewData.m_BonusIcon[i].m_MenuChar.SetRenderEnable(false);
					viewData.m_BonusIcon[i].m_MenuText.SetRenderEnable(false, false);
				}
			}
			else
			{
				// A row with no rewards hides all its slots.
				for(int i=0; i<SCORE_BONUS_NUM_MAX; ++i)
				{
					viewData.m_BonusIcon[i].m_Active  = false;
					viewData.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString () + "MenuChar_" + i.ToString();
					viewData.m_BonusIcon[i].m_MenuChar.SetRenderEnable(false);
					viewData.m_BonusIcon[i].m_MenuText.SetRenderEnable(false, false);
				}
			}
		}
		
		/* クリアアイコン */
		if(init == true) {
			// The clear icon is the row root's own sprite. Its animation is set once and played
			// again each time the row is initialised.
			if(viewData.m_ClearSprite == null) {
				viewData.m_ClearSprite = viewData.m_RootObj.GetComponent<MenuSprite>();
				viewData.m_ClearSprite.ChangeAnime("ssa/Menu/Raid/assets/icon_tassei_anime_1_ssa", 0);
			}
			viewData.m_ClearSprite.Play(0, -1, true);
			
			viewData.m_ClearSprite.SetLocalPos(new Vector3(-190, -38, -10));
		}
		// Shown only for cleared thresholds. It relies on m_ClearSprite having been set on an
		// earlier call with init true.
		viewData.m_ClearSprite.SetRenderEnable(setData.m_IsClear);
			
		MenuSprite pointBase = viewData.m_CmnSprite[ViewScoreBonus.SPRITE.POINT_BASE];
		// A missing animation name marks a newly created frame sprite, so its animation and
		// position are set only once.
		if(pointBase.GetAnimName() == null) {
			pointBase.SetPlayAtStart(false);
			pointBase.ChangeAnime("ssa/Menu/Raid/assets/score_reward_anime_1_ssa", 1);
			pointBase.transform.localPosition = new Vector3(-190, 20, -5);
		}
		pointBase.SetRenderEnable(true);
		pointBase.name = "ScoreFrame" + request_data_index.ToString ();
		
		string pointNum = string.Empty;

		pointNum = setData.m_NeedPoint.ToString();

		// Shows the required score in the frame using the row's shared SCORE_POINT text.
		MenuText point = SetText(request_data_index, ViewScoreBonus.TEXT.SCORE_POINT, pointNum, new Vector3(-190, 10, -5), 9.0f);
		point.ChangeFont("font/Custom/font_typeA");
		
		// レイヤー変更
		MenuSceneBase.SetLayer(viewData.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true);
	}
	
	/* 消すときの呼ばれるコールバック */
	private void ScoreBonusClear 
		(MenuListItemManager.DrawObj item, int request_data_index)
	{
		// Removes the collision named with the row index, then frees the view's base sprite and
		// shared items.
		TouchCollisionManager.Instance.Remove (COL_BONUS_VIEW + request_data_index.ToString());
		
		m_ViewScoreBonus[GetChangeDataIdxToObjIdx(request_data_index)].Destroy();
	}
	
	/* テキスト設定 */
	private MenuText SetText
		(int request_data_index, ViewScoreBonus.TEXT text_type, string set_text, Vector3 pos, float char_size=10.0f, TextAnchor anchor=TextAnchor.MiddleCenter)
	{
		// Reuses the row's shared text for the given type, names it after the type and index, then
		// shows it. It returns the text so the caller can change it further, such as its font.
		MenuText text = m_ViewScoreBonus[GetChangeDataIdxToObjIdx(request_data_index)].m_CmnText[text_type];
		text.name   = text_type.ToString() + request_data_index.ToString();
		text.SetText(set_text);
		text.transform.localPosition = pos;
		text.SetCharacterSize(char_size);
		text.SetAnchor(anchor);
		text.SetRenderEnable(true, false);
		
		return text;
	}
	
	private float GetHeightOffset(int request_data_index)
	{
		float ret = 0.0f;
		
		// Computes y = −index × 158 − CalcHeightSum(index) + (−85 + 385) − 79. Row 0 with rank 1
		// is at 221, or at 210 if its rank isn't 1.
		ret = - (request_data_index * SCORE_BONUS_HEIGHT);
		ret -= CalcHeightSum(request_data_index);
		ret += SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y/2;
		ret -= 79.0f;
		
		return ret;
	}
	
	private float CalcHeightSum(int request_data_index)
	{
		float sum = 0.0f;
		// Adds 22 for each earlier row whose rank isn't 1, and 11 for the row itself if its rank
		// isn't 1. For example, if rows 0 and 1 are rank 2 and row 2 is rank 1, CalcHeightSum(2)
		// is 44. The index must be below the row count.
		for(int i=0, max=request_data_index; i<=max; ++i) 
		{
			if(m_ScoreBonusData[i].m_RewardRank != 1) {
				if(i != max) {
					sum += SCORE_BONUS_HEIGHT_LARGE;
				} else {
					sum += 11.0f;
				}
			}
		}
		return sum;
	}

	/// <summary>
	/// Display objects for one list row. The root and icons persist across Destroy, and the base
	/// sprite and shared items are rebuilt when the row is set again.
	/// </summary>
	private class ViewScoreBonus
    {
    	public class Icon
    	{
    		/// <summary>
    		/// True when this slot holds a reward. Only active slots are checked for an open
    		/// detail.
    		/// </summary>
    		public bool          m_Active;
    		public MenuSprite    m_NewSprite;
    		public MenuCharacter m_MenuChar; 
    		public MenuText      m_MenuText; 
    		public bool          m_NewFlag;
			public int			 m_Num;
    	}

    	public enum SPRITE
    	{
    		POINT_BASE = 0,
    		NUM,
    	}
		
		public enum TEXT	
		{
			SCORE_POINT = 0,
			NUM,
		}
		
		public const string COL_NAME = "ScrBnsCol";
    
    	public GameObject m_RootObj;
    
		public MenuSprite m_ClearSprite;
		
		public MenuSprite m_BaseSprite;
		
		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;
		public Dictionary<TEXT  , MenuText  > m_CmnText;
	
		public List<Icon> m_BonusIcon;
    
    	public void Clear()
    	{

	    }
    
	    public void Destroy()
	    {
	    	if(m_BaseSprite != null) {
	    		// Destroying the base sprite also destroys the shared sprites and texts that are
	    		// its children. The maps are cleared and nulled so ScoreBonusSet creates them
	    		// again.
	    		Object.Destroy(m_BaseSprite.gameObject);
	    		m_BaseSprite = null;
	    	}
	    
	    	if(m_CmnSprite != null) {
	    		m_CmnSprite.Clear();
	    		m_CmnSprite = null;
	    	}
	    	
	    	if(m_CmnText != null) {
	    		m_CmnText.Clear();
	    		m_CmnText = null;
	    	}
	    }
    }

    /// <summary>
    /// One required-score threshold, with its clear state, its reward rank (which sets the frame
    /// animation and extra height) and its rewards in index order.
    /// </summary>
    public class ScoreBonusData
    {
    	public int m_NeedPoint;
		public bool m_IsClear;
		public List<Bonus> m_RewardList;
		public int m_RewardRank;
    }
    
    public class Bonus
    {
    	/// <summary>
    	/// The type code chosen by SetData decides how ScoreBonusSet sets up the icon and its count
    	/// text.
    	/// </summary>
    	public int m_Type;
    	public int m_Id;
    	public int m_Rarity;
    	public int m_Level;
    	public int m_Slot;
    	public int m_Num;

    	/// <summary>
    	/// Takes the first reward column that is present, in this order: jewel, money, pilot,
    	/// robot, parts, design robot, custom chip, dog tag, item. "0" means jewel or money is
    	/// absent, and "-1" means an id column is empty. If nothing matches, every field stays 0.
    	/// </summary>
    	public void SetData(T_raid_score_bonus bonus)
    	{
    		if(bonus.jewel != "0")
    		{
    			// ジュエル
    			m_Type 	 = 9;
    			m_Num = int.Parse(bonus.jewel);
    		}
    		else if(bonus.money != "0")
    		{
    			// お金
    			m_Type 	 = 10;
    			m_Num = int.Parse(bonus.money);
    		}
    		else if(bonus.pilot_id != "-1")
    		{
    			// Pilots and design robots always count as a single reward.
    			m_Type 	 = 1;
    			m_Id 	 = int.Parse(bonus.pilot_id);
    			m_Rarity = int.Parse(bonus.pilot_rarity);
    			m_Level  = int.Parse(bonus.pilot_level);
    			m_Num    = 1;
    		}
			else if(bonus.robot_id != "-1")
			{
				m_Type 	 = 3;
				m_Id 	 = int.Parse(bonus.robot_id);
				m_Level  = int.Parse(bonus.robot_level);
    			m_Num    = int.Parse (bonus.robot_quantity);
			}
			else if(bonus.robot_parts_id != "-1")
			{
				m_Type 	= 4;
				m_Id 	= int.Parse(bonus.robot_parts_id);
    			m_Num   = int.Parse (bonus.robot_parts_quantity);
			}
    		else if(bonus.design_robot_id != "-1")
			{
				m_Type 	= 2;
				m_Id 	= int.Parse(bonus.design_robot_id);
    			m_Num    = 1;
			}
			else if(bonus.custom_tip_id != "-1")
			{
				m_Type 	= 5;
				m_Id 	= int.Parse(bonus.custom_tip_id);
    			m_Num   = int.Parse (bonus.custom_tip_quantity);
			}
			else if(bonus.dog_tag_id != "-1")
			{
				m_Type 	= 6;
				m_Id 	= int.Parse(bonus.dog_tag_id);
    			m_Num   = int.Parse (bonus.dog_tag_quantity);
			}
			else if(bonus.item_id != "-1")
			{
				// アイテム
				m_Type 	= 999;
				m_Id 	= int.Parse(bonus.item_id);
    			m_Num   = int.Parse (bonus.item_quantity);
			}
    	}
    }
}
