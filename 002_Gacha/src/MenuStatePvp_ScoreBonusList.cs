/*
 * Shows a scrolling list of PVP score bonus rewards, one row per distinct required score with up
 * to three reward icons. Update runs a phase machine: it loads rows from PvpScoreBonusManager,
 * slides the score window and list in, then keeps icon touch areas in step with the scroll while
 * watching for detail popups. CreatePvpScoreBonus sizes the list, and MenuListItemManager calls
 * back into ScoreBonusSet and ScoreBonusClear to build and tear down each row's view.
 * m_ScoreBonusData and m_ViewScoreBonus share indices, and row heights come from CalcHeightSum, so
 * both placement and scroll size depend on each row's reward rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// pvpスコアボーナス
/// </summary>
internal class MenuStatePvp_ScoreBonusList : MenuStateBase
{
	/// <summary>
	/// Update switches on these values through SetPhase and GetPhase, and IsInitPhase runs the
	/// one-time setup of a phase on its first frame.
	/// </summary>
	private enum PHASE
	{
		CONNECT_GET_LIST = 0,
		CONNECT_GET_LIST_WAIT,
		IN,
		UPDATE,
		DETAIL,
		OUT,
		EXIT,
	}

	/// <summary>
	/// Holds the display objects of one list row. The reward icons survive Destroy and are reused,
	/// while the base sprite and its child sprites and texts are rebuilt on the next ScoreBonusSet.
	/// </summary>
	private class ViewScoreBonus
	{
		public const string COL_NAME = "ScrBnsCol";
		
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

		/// <summary>
		/// m_Active marks whether the slot holds a reward for the current row; GetDetailNow checks
		/// only active slots.
		/// </summary>
		public class Icon
		{
			public bool m_Active;
			public MenuSprite m_NewSprite;
			public MenuCharacter m_MenuChar;
			public MenuText m_MenuText;
			public bool m_NewFlag;

			public int m_Num;
		}

		public GameObject m_RootObj;

		public MenuSprite m_ClearSprite;
		public MenuSprite m_BaseSprite;
		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;
		public Dictionary<TEXT, MenuText> m_CmnText;

		public List<Icon> m_BonusIcon;

		public ViewScoreBonus()
		{
		}

		public void Clear()
		{

		}

		/// <summary>
		/// Destroying the base sprite's GameObject also removes the common sprites and texts,
		/// because ScoreBonusSet parents them under it. Nulling the dictionaries makes
		/// ScoreBonusSet create them again.
		/// </summary>
		public void Destroy()
		{
			if(m_BaseSprite != null)
			{
				GameObject.Destroy( m_BaseSprite.gameObject );
				m_BaseSprite = null;
			}
			
			if(m_CmnSprite != null)
			{
				m_CmnSprite.Clear();
				m_CmnSprite = null;
			}
			
			if(m_CmnText != null)
			{
				m_CmnText.Clear();
				m_CmnText = null;
			}
		}

	};

	/// <summary>
	/// One list row: m_IsClear is true when the player's raid score has reached m_NeedPoint, and
	/// m_RewardRank picks the row background and extra height.
	/// </summary>
	private class ScoreBonusData
	{
		public int m_NeedPoint;
		public bool m_IsClear;
		public List<Bonus> m_RewardList;
		public int m_RewardRank;
	};

	/// <summary>
	/// One reward. m_Type is a numeric code that ScoreBonusSet switches on to choose how the icon
	/// is initialized.
	/// </summary>
	private class Bonus
	{
		public int m_Type;
		public int m_Id;
		public int m_Rarity;
		public int m_Level;
		public int m_Slot;
		public int m_Num;

		public Bonus()
		{

		}

		/// <summary>
		/// Fields are checked in a fixed order and the first one that is set wins: jewel or money
		/// when not "0", otherwise the first id that is not "-1". If none is set, m_Type stays 0,
		/// which no case in ScoreBonusSet handles. int.Parse throws on text that is not a number.
		/// </summary>
		public void SetData( T_pvp_score_bonus bonus )
		{
			if(bonus.jewel != "0"){
				m_Type = 9;
				m_Num = int.Parse( bonus.jewel);
			}
			else if(bonus.money != "0"){
				m_Type = 10;
				m_Num = int.Parse( bonus.money );
			}
			else if (bonus.pilot_id != "-1")
			{
				m_Type = 1;
				m_Id = int.Parse( bonus.pilot_id );
				m_Rarity = int.Parse( bonus.pilot_rarity );
				m_Level = int.Parse( bonus.pilot_level );
				
				m_Num = 1;
			}
			else if (bonus.robot_id != "-1")
			{
				m_Type = 3;
				m_Id = int.Parse( bonus.robot_id );
				m_Level = int.Parse( bonus.robot_level );
				m_Num = int.Parse( bonus.robot_quantity );
			}
			else if (bonus.robot_parts_id != "-1")
			{
				m_Type = 4;
				m_Id = int.Parse( bonus.robot_parts_id );
				m_Num = int.Parse( bonus.robot_parts_quantity );
			}
			else if (bonus.custom_tip_id != "-1")
			{
				m_Type = 5;
				m_Id = int.Parse( bonus.custom_tip_id );
				m_Num = int.Parse( bonus.custom_tip_quantity );
			}
			else if (bonus.dog_tag_id != "-1")
			{
				m_Type = 6;
				m_Id = int.Parse( bonus.dog_tag_id );
				m_Num = int.Parse( bonus.dog_tag_quantity );
			}
			else if (bonus.item_id != "-1")
			{
				// Only item ids "3" to "6" are mapped to a type. Any other item id leaves m_Type
				// at 0 but still stores its id and quantity.
				switch(bonus.item_id)
				{
					case "3":
						m_Type = 8;
						break;
					case "4":
						m_Type = 13;
						break;
					case "5":
						m_Type = 14;
						break;
					case "6":
						m_Type = 7;
						break;
				}
				
				m_Id = int.Parse( bonus.item_id );
				m_Num = int.Parse( bonus.item_quantity );
			}
		}
	};

	private const string COL_BONUS_VIEW = "BnsView_Col_";

	private readonly Vector2 SCROLL_OFFSET = new Vector2(0.0f, -85.0f);
	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2(639, 770f);

	/// <summary>
	/// SCORE_BONUS_HEIGHT is the base row pitch. SCORE_BONUS_HEIGHT_LARGE is the extra height
	/// CalcHeightSum adds for each earlier row whose reward rank is not 1.
	/// </summary>
	private const float SCORE_BONUS_HEIGHT = 158.0f;
	private const float SCORE_BONUS_HEIGHT_LARGE = 22.0f;
	/// <summary>
	/// Each row has exactly this many icon slots, and the loops in GetDetailNow, SetDetailEnable
	/// and ScoreBonusSet run up to it.
	/// </summary>
	private const int SCORE_BONUS_NUM_MAX = 3;

	private GameObject m_RootObj;

	private MenuListItemManager m_ListItemManager;

	/// <summary>
	/// Filled by the CONNECT_GET_LIST phase. It stays null when the manager returns no list, and
	/// the IN phase then skips building the list.
	/// </summary>
	private List<ScoreBonusData> m_ScoreBonusData;

	/// <summary>
	/// One view per data row, created by CreatePvpScoreBonus and looked up through
	/// GetChangeDataIdxToObjIdx.
	/// </summary>
	private List<ViewScoreBonus> m_ViewScoreBonus;

	private GameObject m_ScorePointObj;

	private MenuText m_BonusEndressText;

	//Phase制御
	private PHASE m_NextPhase;

	public MenuStatePvp_ScoreBonusList(MenuSceneMain parent)
	: base( parent )
	{

	}

	/// <summary>
	/// Creates the root object every view hangs from, locks buttons until the UPDATE phase and
	/// prepares the hidden score window that the IN phase slides in.
	/// </summary>
	public override void Init()
	{
		m_RootObj = new GameObject(this.GetType().Name+"_Root");

		m_ParentScene.SetReturnObjRenderEnable( true );

		//ボタン操作不可
		m_ParentScene.SetButtonEnable( false );

		SoundPlayer.PlayBGM( Sound.BGM.BGM_013, true );
		
		//CircleMenu
		CircleMenu.Instance.SetVisible ( true );
		CircleMenu.Instance.SetEnable( false );

		//status update
		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PVP_SCORE_BONUS_LIST );

		{
			RaidInfomation.RaidScoreWindow score = RaidInfomation.RaidScoreWindow.Create ( m_RootObj, RaidInfomation.ScoreView.Default_mini );
			m_ScorePointObj = score.gameObject;
			m_ScorePointObj.SetActive( false );
		}

		// The first phase is CONNECT_GET_LIST, which reads the reward table before anything is
		// shown.
		m_NextPhase = PHASE.IN;
		SetPhase ( (int)PHASE.CONNECT_GET_LIST );
	}

	/// <summary>
	/// Phases run CONNECT_GET_LIST -&gt; IN -&gt; UPDATE, with UPDATE and DETAIL switching back and
	/// forth. StateOut moves to OUT, and OUT then moves to EXIT.
	/// </summary>
	public override void Update()
	{
		switch( (PHASE)GetPhase() )
		{
		case PHASE.CONNECT_GET_LIST:
		{
				if(IsInitPhase()){
					List<T_pvp_score_bonus> scoreBonusList = PvpScoreBonusManager.Get ();

					if(scoreBonusList != null)
					{
						m_ScoreBonusData = new List<ScoreBonusData>();

						// Several table rows can share one pvp_score. Each score is handled once,
						// so it becomes one list row holding all of its rewards.
						List<int> checkListForTemp = new List<int>();
						for(int i = 0; i < scoreBonusList.Count; ++i){

							T_pvp_score_bonus tempData = scoreBonusList[i];
							int needPoint = int.Parse(tempData.pvp_score);
							// The reward rank comes from the first row seen for that score.
							int rewardRank = int.Parse(tempData.reward_rank_id);
							if(checkListForTemp.Contains(needPoint)){
								continue;
							}
							checkListForTemp.Add(needPoint);

							// Fetches every row for this score, keyed by the score as a string. A
							// score with no rows adds no list entry.
							List<T_pvp_score_bonus> innerList = PvpScoreBonusManager.Get( needPoint.ToString() );
							if(innerList == null || innerList.Count <= 0){
								continue;
							}

							// Rewards are ordered by their numeric index field. For example,
							// indexes "2","1","10" become 1,2,10, which fixes the left-to-right
							// icon order.
							if(innerList.Count > 1){
								innerList = innerList.OrderBy( p => int.Parse(p.index) ).ToList();
							}

							ScoreBonusData addData = new ScoreBonusData();
							addData.m_NeedPoint = needPoint;
							addData.m_IsClear = RaidStatusManager.Player.m_RaidScore >= addData.m_NeedPoint;
							addData.m_RewardRank = rewardRank;

							addData.m_RewardList = new List<Bonus>();
							for(int j = 0; j < innerList.Count; ++j)
							{
								Bonus addBonus = new Bonus();
								addBonus.SetData(innerList[j]);
								addData.m_RewardList.Add( addBonus );
							}

							m_ScoreBonusData.Add( addData );
						}
					}

					// Runs even when the list is null, so the screen still opens with only the
					// score window.
					SetPhase ( (int)PHASE.IN );
				}
				break;
		}
		case PHASE.IN:
			if( IsInitPhase() )
			{
				m_ScorePointObj.SetActive( true );
				ListItemIn( m_ScorePointObj, 4, DIR.LEFT, 0.0035f, false, false, -1f );

				if(m_ScoreBonusData != null)
				{
					CreatePvpScoreBonus(true);
					// The total slide-in time is split over the visible rows. With 4 rows each
					// step is 0.0140/4 = 0.0035, the same step the score window uses.
					ListItemIn( m_ListItemManager.GetItemRoot(), GetViewNum(), DIR.LEFT, 0.0140f / GetViewNum(), false, false, -1f );
				}
			}
			
			// The phase moves on only after the slide-in time StateChangeSec has passed.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase( (int)PHASE.UPDATE );
			}
				
			break;
		case PHASE.UPDATE:
			if(IsInitPhase())
			{
				SetBtnEnable( true );
			}

			if(m_ListItemManager != null)
			{
				m_ListItemManager.UpdateScroll();
				// The scroll offset is negated so that touch areas move with the rows.
				Vector2 scrollOffset = new Vector2( 0.0f, -m_ListItemManager.GetMenuScroll().GetScrollOffset() );

				//当たり判定位置更新
				TouchCollisionManager touchColMgr = TouchCollisionManager.Instance;
				foreach( ViewScoreBonus viewScBns in m_ViewScoreBonus )
				{
					if(viewScBns.m_BonusIcon == null || viewScBns.m_BonusIcon.Count <= 0){
						continue;
					}

					foreach( ViewScoreBonus.Icon bnsIcon in viewScBns.m_BonusIcon )
					{
						string iconTemp = bnsIcon.m_MenuChar.GetCollisionName();
						if(iconTemp != null)
						{
							// The y offset is divided by the icon's own scale. For example, a
							// scroll of 200 with localScale.y 2 gives -100, so the touch area
							// keeps up with the icon on screen.
							touchColMgr.SetPosition( iconTemp,
							                        new Vector2( scrollOffset.x,
							            scrollOffset.y * ( 1.0f / bnsIcon.m_MenuChar.transform.localScale.y ) ) );
						}
					}
				}
			}

			// Passing true treats a fading detail as open. Buttons and the other icons' detail
			// taps stay off until DETAIL sees it closed.
			if(GetDetailNow(true)){
				SetBtnEnable( false );
				SetDetailEnable(false);
				SetPhase( (int)PHASE.DETAIL );
			}

			break;
		case PHASE.DETAIL:
			if(!GetDetailNow(true)){
				SetBtnEnable( true );
				SetDetailEnable(true);

				SetPhase( (int)PHASE.UPDATE );
			}
			break;
		case PHASE.OUT:

			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase( (int)PHASE.EXIT );
			}
			break;
		case PHASE.EXIT:
			if( IsInitPhase() )
			{
				SetFinishState( true );
			}
			break;
		}
	}

	/// <summary>
	/// Slides the score window and list out. The OUT phase then waits StateChangeSec before EXIT
	/// reports the state finished.
	/// </summary>
	public override void StateOut()
	{
		ListItemOut( m_ScorePointObj, 4, DIR.LEFT, 0.0035f, false, false, false, -1f );

		if(m_ListItemManager != null)
		{
			ListItemOut( m_ListItemManager.GetItemRoot(), GetViewNum(), DIR.LEFT, 0.0140f / GetViewNum(), false, false, false, -1f );
		}

		SetPhase( (int)PHASE.OUT );
	}


	//戻るボタンが押されたら
	public override void ProcReturnBtn()
	{
		ReqChangeState( MenuSceneMain.MenuState.Pvp_Top );
		StateOut();
	}

	//終了。子は親を消さないと孫が消えないよ！(はず)
	public override void Destroy()
	{
		//Root
		if(m_RootObj != null)
		{
			Object.Destroy( m_RootObj );
			m_RootObj = null;
		}

		if(m_ListItemManager != null)
		{
			m_ListItemManager.Destroy();
		}

		if(m_ViewScoreBonus != null)
		{
			foreach( ViewScoreBonus viewBns in m_ViewScoreBonus )
			{
				viewBns.Destroy();
			}
			m_ViewScoreBonus.Clear();
			m_ViewScoreBonus = null;
		}
	}

	/// <summary>
	/// Parent scene buttons and the circle menu are always switched together.
	/// </summary>
	public void SetBtnEnable( bool enable )
	{
		m_ParentScene.SetButtonEnable( enable );
		CircleMenu.Instance.SetEnable( enable );
	}

	/// <summary>
	/// Number of rows to animate: the smaller of the data count and the manager's window count. For
	/// example, 2 rows with a window of 5 gives 2.
	/// </summary>
	public int GetViewNum()
	{
		return (m_ScoreBonusData.Count < m_ListItemManager.GetItemNumWindow()) ? m_ScoreBonusData.Count : m_ListItemManager.GetItemNumWindow();
	}

	/// <summary>
	/// Maps a data index to its view slot by modulo. For example, with a window of 5, index 7 uses
	/// slot 2.
	/// </summary>
	private int GetChangeDataIdxToObjIdx( int data_idx )
	{
		return data_idx % m_ListItemManager.GetItemNumWindow();
	}

	/// <summary>
	/// Returns true as soon as any active icon shows its detail view or detail dialog. It returns
	/// false when no views exist.
	/// </summary>
	private bool GetDetailNow( bool fade_is_detail ){//フェード中を詳細と認識するか
		if( m_ViewScoreBonus == null || m_ViewScoreBonus.Count <= 0 ){
			return false;
		}

		for(int i = 0; i < m_ViewScoreBonus.Count; ++i){
			for(int j = 0; j < SCORE_BONUS_NUM_MAX; ++j){
				if(m_ViewScoreBonus[i].m_BonusIcon == null || m_ViewScoreBonus[i].m_BonusIcon.Count <= 0){
					continue;
				}

				if(m_ViewScoreBonus[i].m_BonusIcon[j].m_Active){
					if( m_ViewScoreBonus[i].m_BonusIcon[j].m_MenuChar.IsDetailView( fade_is_detail ) ||
					    m_ViewScoreBonus[i].m_BonusIcon[j].m_MenuChar.IsDetailDialogView() )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Sets Detail on icons that are not currently showing a detail, so the open popup itself is
	/// left alone.
	/// </summary>
	private void SetDetailEnable( bool enable ){
		if( m_ViewScoreBonus == null || m_ViewScoreBonus.Count <= 0 ){
			return;
		}

		for(int i = 0; i < m_ViewScoreBonus.Count; ++i){
			for(int j = 0; j < SCORE_BONUS_NUM_MAX; ++j){
				if(m_ViewScoreBonus[i].m_BonusIcon == null || m_ViewScoreBonus[i].m_BonusIcon.Count <= 0){
					continue;
				}

				if(	!m_ViewScoreBonus[i].m_BonusIcon[j].m_MenuChar.IsDetailView( true ) &&
				   !m_ViewScoreBonus[i].m_BonusIcon[j].m_MenuChar.IsDetailDialogView() )
				{
					m_ViewScoreBonus[i].m_BonusIcon[j].m_MenuChar.Detail = enable;
				}
			}
		}
	}

	/// <summary>
	/// On the first call, with reset_scroll true, the list is built with scroll 0. On later calls
	/// the scroll position is kept by ratio rather than by raw offset, because the list height can
	/// change.
	/// </summary>
	private void CreatePvpScoreBonus( bool reset_scroll = false )
	{
		float save_scro = 0.0f;
		int listNumForSub = m_ScoreBonusData.Count;
		if( !reset_scroll )
		{
			save_scro = m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float ofsUp = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float ofsDown = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float sizeH = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			// Example: list height 1000 and camera height 770 give 230 of scroll. With upper 50
			// and lower 150, save_scro = 0.25 * -230 = -57.5.
			float scrollNum = m_ListItemManager.GetCalcScrollHeight(listNumForSub, 1, SCORE_BONUS_HEIGHT, 1) - sizeH;
			save_scro = ((ofsUp / (ofsUp + ofsDown)) * -scrollNum);
		}

		// Views are created once, one per data row. Later calls destroy their sprites so
		// ScoreBonusSet rebuilds them.
		if(m_ViewScoreBonus == null)
		{
			m_ViewScoreBonus = new List<ViewScoreBonus>();
			for( int i = 0, max = m_ScoreBonusData.Count; i < max; ++i )
			{
				m_ViewScoreBonus.Add( new ViewScoreBonus() );
			}
		}
		else
		{
			foreach( ViewScoreBonus viewScBns in m_ViewScoreBonus )
			{
				viewScBns.Destroy();
			}
		}
		
		if(m_ListItemManager == null)
		{
			m_ListItemManager = new MenuListItemManager();
			m_ListItemManager.SetNotUseDrawObj (true);
			m_ListItemManager.SetNotRecycle (true);

			//リスト表示
			m_ListItemManager.SetScrollSizeOfs( CalcHeightSum( m_ScoreBonusData.Count - 1 ) );
			m_ListItemManager.SetTouchSEEnable( false );
			// ScoreBonusSet and ScoreBonusClear are the callbacks that fill and empty each row.
			m_ListItemManager.Init
			(
				"ScoreBonus", 
				1,//視認リスト用の数
				new Vector2(0.0f, SCORE_BONUS_HEIGHT),
				listNumForSub,
				save_scro,
				SCROLL_OFFSET, 
				SCROLL_VIEW_SIZE,
				null,
				ScoreBonusSet,
				ScoreBonusClear,
				false,
				1
			);
		}
		else
		{
			m_ListItemManager.SetScrollSizeOfs( CalcHeightSum( m_ScoreBonusData.Count - 1 ) );
			m_ListItemManager.ItemResize( 1,//視認リスト用の数
			                              new Vector2(0.0f, SCORE_BONUS_HEIGHT),
			                              listNumForSub,
			                              save_scro,
			                              SCROLL_OFFSET, 
			                              SCROLL_VIEW_SIZE, 1);
		}

		// The end-of-list text is created only once, and its position below is recomputed on every
		// call.
		if(m_BonusEndressText == null){
			m_BonusEndressText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_BonusEndressText.transform.parent = m_RootObj.transform;
			m_BonusEndressText.SetLayer( MenuSceneBase.GetLayerScrollMenu2() );

			m_BonusEndressText.SetText( StringTable.Instance.GetText( "raid_score_bonus_endress" ) );
		}
		// The text sits one row pitch past the scroll end offset, measured from the top of the
		// view (770/2 = 385). It moves up 11 more when the last row's rank is not 1, matching the
		// 11 that CalcHeightSum adds for the last row.
		m_BonusEndressText.transform.localPosition = new Vector3( -300, 
		                                                        (m_ListItemManager.GetMenuScroll().GetScrollEndOffset()) + SCORE_BONUS_HEIGHT - SCROLL_VIEW_SIZE.y/2.0f - ((m_ScoreBonusData.Count > 0 && m_ScoreBonusData[m_ScoreBonusData.Count - 1].m_RewardRank != 1) ? (11) : 0), 
		                                                        -20 );
	
	}

	/// <summary>
	/// Builds any row objects that are missing, then fills them from
	/// m_ScoreBonusData[request_data_index]. The init flag limits clear-mark animation setup to the
	/// first fill.
	/// </summary>
	private void ScoreBonusSet( MenuListItemManager.DrawObj item, int request_data_index,  bool init )
	{
		ScoreBonusData scoreBonusData = m_ScoreBonusData[request_data_index];

		int pooled_idx = GetChangeDataIdxToObjIdx ( request_data_index );
		ViewScoreBonus viewBonus = m_ViewScoreBonus[pooled_idx];
		
		if(viewBonus.m_RootObj == null)
		{
			viewBonus.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			viewBonus.m_RootObj.transform.parent = m_ListItemManager.GetItemRoot().transform;
		}

		viewBonus.m_RootObj.name = "ViewBonus_"+request_data_index.ToString();
		// GetHeightOffset stacks rows downward, including the extra height for rows whose rank is
		// not 1.
		viewBonus.m_RootObj.transform.localPosition = new Vector3( -14, GetHeightOffset( request_data_index ), 0 );
		
		if(viewBonus.m_BaseSprite == null)
		{
			MenuSprite baseSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			baseSprite.transform.parent = viewBonus.m_RootObj.transform;
			baseSprite.transform.localPosition = Vector3.zero;

			viewBonus.m_BaseSprite = baseSprite;
		}

		//Icon
		if(viewBonus.m_BonusIcon == null)
		{
			viewBonus.m_BonusIcon = new List<ViewScoreBonus.Icon>();

			for(int i = 0; i < SCORE_BONUS_NUM_MAX; ++i)
			{
				ViewScoreBonus.Icon addIcon = new ViewScoreBonus.Icon();
				addIcon.m_MenuChar = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				addIcon.m_MenuChar.transform.parent = viewBonus.m_RootObj.transform;
				// The three icon slots sit at x = -20, 90 and 200.
				addIcon.m_MenuChar.transform.localPosition = new Vector3((i * 110) - 20, 0, -5 );
				addIcon.m_MenuText = MenuSceneBase.InstantiateMenuText(addIcon.m_MenuChar.gameObject).GetComponent<MenuText>();
				addIcon.m_MenuText.name = "Text"+ request_data_index.ToString() + "_" + i.ToString();
				addIcon.m_MenuText.SetRenderEnable( false );
				viewBonus.m_BonusIcon.Add( addIcon );
			}
		}

		//CmnSprite
		if(viewBonus.m_CmnSprite == null)
		{
			viewBonus.m_CmnSprite = new Dictionary<ViewScoreBonus.SPRITE, MenuSprite>();
			for(int i = 0; i < (int)(ViewScoreBonus.SPRITE.NUM); ++i)
			{
				MenuSprite cmnSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// Common sprites and texts hang under the base sprite, so ViewScoreBonus.Destroy
				// removes them with it.
				cmnSprite.transform.parent = viewBonus.m_BaseSprite.transform;
				cmnSprite.transform.localPosition = Vector3.zero;
				cmnSprite.SetRenderEnable( false );
				viewBonus.m_CmnSprite.Add( (ViewScoreBonus.SPRITE)i, cmnSprite );
			}
		}

		//CmnText
		if(viewBonus.m_CmnText == null)
		{
			viewBonus.m_CmnText = new Dictionary<ViewScoreBonus.TEXT, MenuText>();
			for(int i = 0; i < (int)(ViewScoreBonus.TEXT.NUM); ++i)
			{
				MenuText cmnText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				cmnText.transform.parent = viewBonus.m_BaseSprite.transform;
				cmnText.transform.localPosition = Vector3.zero;
				cmnText.SetRenderEnable( false );
				viewBonus.m_CmnText.Add( (ViewScoreBonus.TEXT)i, cmnText );
			}
		}

		{
			MenuSprite baseSprite = viewBonus.m_BaseSprite;
			baseSprite.SetPlayAtStart( false );
			
			string animName = "";
			baseSprite.transform.localPosition = new Vector3( 0, 0, 0 );

			// The background animation is rank*2, plus 1 when cleared. For example, rank 2 and
			// cleared gives list_menu_anime_5.
			int rewardAnimNum = (scoreBonusData.m_RewardRank * 2);
			if(scoreBonusData.m_IsClear){
				++rewardAnimNum;
			}

			animName = "ssa/Menu/Raid/assets/list_menu_anime_"+rewardAnimNum.ToString()+"_ssa";
			baseSprite.ChangeAnime( animName, 1 );
			
			baseSprite.SetRenderEnable( true );

			if(scoreBonusData.m_RewardList != null && scoreBonusData.m_RewardList.Count > 0){

				int bonusNum = scoreBonusData.m_RewardList.Count;
				for ( int i = 0; i < bonusNum; ++i ) 
				{
					string titleText = "バトルスコア報酬詳細";
					string detailText = string.Empty;
					bool dispName = false;
					bool detailRangeNameDisp = false;
					bool detailRangeTextDisp = true;

					// The serial is row*100 + slot, so row 3 slot 1 gets 301.
					viewBonus.m_BonusIcon[i].m_MenuChar.SetSerialId( ( request_data_index * 100 ) + i );

					switch( scoreBonusData.m_RewardList[i].m_Type )
					{
					case 1:
						viewBonus.m_BonusIcon[i].m_MenuChar.InitPilot( scoreBonusData.m_RewardList[i].m_Id, scoreBonusData.m_RewardList[i].m_Rarity, 100+i, true);
						break; 
					case 2:
						viewBonus.m_BonusIcon[i].m_MenuChar.InitTrailPlan(scoreBonusData.m_RewardList[i].m_Id, 100+i, true );
						break; 
					case 3:
						viewBonus.m_BonusIcon[i].m_MenuChar.InitTrailKrieger(scoreBonusData.m_RewardList[i].m_Id, 100+i, true, false, false, false, true );
						break;
					case 4:
						viewBonus.m_BonusIcon[i].m_MenuChar.InitTrailKriegerParts(scoreBonusData.m_RewardList[i].m_Id, 100+i, true );
						break;
					case 5:
						viewBonus.m_BonusIcon[i].m_MenuChar.InitCustomChip(scoreBonusData.m_RewardList[i].m_Id, 100+i, true );
						break;
					case 6:
						detailText = string.Format( StringTable.Instance.GetText("item_quantity"), scoreBonusData.m_RewardList[i].m_Num );
						viewBonus.m_BonusIcon[i].m_MenuChar.InitDogTag( scoreBonusData.m_RewardList[i].m_Id, 100+i, true );
						break;
					case 9:
						{
							dispName = true;
							detailRangeNameDisp = true;
							detailRangeTextDisp = false;
							detailText = string.Format( StringTable.Instance.GetText("item_quantity"), scoreBonusData.m_RewardList[i].m_Num );

							// For this type SetData stores only the amount, so the amount is
							// passed where other cases pass m_Id. The amount is also shown as a
							// number label.
							viewBonus.m_BonusIcon[i].m_MenuChar.InitResultItem( scoreBonusData.m_RewardList[i].m_Type, 
							                                                   scoreBonusData.m_RewardList[i].m_Num, 
							                                                   scoreBonusData.m_RewardList[i].m_Rarity,
							                                                   "GetItemCol"+i.ToString());
							viewBonus.m_BonusIcon[i].m_MenuText.SetAnchor( TextAnchor.MiddleLeft );
							viewBonus.m_BonusIcon[i].m_MenuText.ChangeFont ("font/Custom/font_typeC");

							viewBonus.m_BonusIcon[i].m_MenuText.SetNumber ( scoreBonusData.m_RewardList[i].m_Num, false);
							viewBonus.m_BonusIcon[i].m_MenuText.transform.localPosition = new Vector3( -43, -40, -5 );
							viewBonus.m_BonusIcon[i].m_MenuText.transform.localScale = Vector3.one;
							viewBonus.m_BonusIcon[i].m_MenuText.SetCharacterSize( 9f );
							viewBonus.m_BonusIcon[i].m_Num = scoreBonusData.m_RewardList[i].m_Num;
							
						}
						break;
					case 10:
						{
							dispName = true;
							detailRangeNameDisp = true;
							detailText = scoreBonusData.m_RewardList[i].m_Num.ToString ();
							
							viewBonus.m_BonusIcon[i].m_MenuChar.InitResultItem( scoreBonusData.m_RewardList[i].m_Type, 
							                                                   scoreBonusData.m_RewardList[i].m_Id, 
							                                                   scoreBonusData.m_RewardList[i].m_Rarity,
							                                                   "GetItemCol"+i.ToString());
							viewBonus.m_BonusIcon[i].m_MenuText.SetAnchor( TextAnchor.MiddleLeft );
							viewBonus.m_BonusIcon[i].m_MenuText.ChangeFont ("font/Custom/font_typeC");
							viewBonus.m_BonusIcon[i].m_MenuText.SetNumber ( scoreBonusData.m_RewardList[i].m_Num, false);
							viewBonus.m_BonusIcon[i].m_MenuText.transform.localPosition = new Vector3( -43, -40, -5 );
							
							Vector3 text_scale = Vector3.one;
							{
								// Counts decimal digits. Values with more than 3 digits are
								// narrowed: 12345 has 5 digits, so x = 1 - 5/8*0.55 = 0.65625.
								int bins = (int)System.Math.Log10(scoreBonusData.m_RewardList[i].m_Num) + 1;
								if(bins > 3){
									text_scale.x = (1.0f - bins / 8f * 0.55f);
								}
							}
							viewBonus.m_BonusIcon[i].m_MenuText.transform.localScale = text_scale;
							viewBonus.m_BonusIcon[i].m_MenuText.SetCharacterSize( 9f );
							viewBonus.m_BonusIcon[i].m_Num = scoreBonusData.m_RewardList[i].m_Num;
						}
						break;
					case 7:
					case 8:
					case 13:
					case 14:
						{
							detailText = string.Format( StringTable.Instance.GetText("item_quantity"), scoreBonusData.m_RewardList[i].m_Num );
							viewBonus.m_BonusIcon[i].m_MenuChar.InitResultItem( scoreBonusData.m_RewardList[i].m_Type, 
							                                                   scoreBonusData.m_RewardList[i].m_Id, 
							                                                   scoreBonusData.m_RewardList[i].m_Rarity,
							                                                   "GetItemCol"+i.ToString());
						}
						break;
					}

					viewBonus.m_BonusIcon[i].m_MenuChar.SetDetailTitleText( titleText );
					viewBonus.m_BonusIcon[i].m_MenuChar.SetDetailBodyText( detailText );
					viewBonus.m_BonusIcon[i].m_MenuChar.SetVisibleDetailName( detailRangeNameDisp );
					viewBonus.m_BonusIcon[i].m_MenuChar.SetVisibleDetailText( detailRangeTextDisp );
					
					viewBonus.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString() + "MenuChar_" + i.ToString();
					// A level of 0 or less is shown as level 1.
					viewBonus.m_BonusIcon[i].m_MenuChar.SetDetail( m_ParentScene, viewBonus.m_RootObj, true, -1, (scoreBonusData.m_RewardList[i].m_Level > 0) ? scoreBonusData.m_RewardList[i].m_Level : 1, scoreBonusData.m_RewardList[i].m_Slot);
					viewBonus.m_BonusIcon[i].m_MenuChar.Detail = true;
					viewBonus.m_BonusIcon[i].m_NewFlag = false;
					
					viewBonus.m_BonusIcon[i].m_MenuChar.SetRenderEnable( true );
					viewBonus.m_BonusIcon[i].m_MenuText.SetRenderEnable( dispName );

					viewBonus.m_BonusIcon[i].m_Active = true;
				}
				
				// Any slots left after the rewards are hidden and marked inactive, so detail
				// checks skip them.
				bonusNum = SCORE_BONUS_NUM_MAX;
				for(int i = scoreBonusData.m_RewardList.Count; i < bonusNum; ++i)
				{
					viewBonus.m_BonusIcon[i].m_Active = false;
					viewBonus.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString() + "MenuChar_" + i.ToString();
					viewBonus.m_BonusIcon[i].m_MenuChar.SetRenderEnable( false );
					viewBonus.m_BonusIcon[i].m_MenuText.SetRenderEnable( false );
				}

			} else {
				for(int i = 0; i < SCORE_BONUS_NUM_MAX; ++i)
				{
					viewBonus.m_BonusIcon[i].m_Active = false;
					viewBonus.m_BonusIcon[i].m_MenuChar.name = request_data_index.ToString() + "MenuChar_" + i.ToString();
					viewBonus.m_BonusIcon[i].m_MenuChar.SetRenderEnable( false );
					viewBonus.m_BonusIcon[i].m_MenuText.SetRenderEnable( false );
				}
			}

			// The clear mark is the root object's own MenuSprite. Its animation is loaded only
			// once.
			if(init){
				if(viewBonus.m_ClearSprite == null){
					viewBonus.m_ClearSprite = viewBonus.m_RootObj.GetComponent<MenuSprite>();
					viewBonus.m_ClearSprite.ChangeAnime("ssa/Menu/Raid/assets/icon_tassei_anime_1_ssa", 0);
				}
				viewBonus.m_ClearSprite.Play(0, -1, true);
				viewBonus.m_ClearSprite.SetLocalPos( new Vector3( -190, -38, -10 ) );
			}

			// The clear mark is shown only for rows whose score has been reached.
			viewBonus.m_ClearSprite.SetRenderEnable( scoreBonusData.m_IsClear );

			//進行中ベース
			MenuSprite pointBase = viewBonus.m_CmnSprite[ViewScoreBonus.SPRITE.POINT_BASE];
			// A null animation name means this base has not been set up since the sprites were
			// last rebuilt, so it is loaded only once.
			if( pointBase.GetAnimName() == null )
			{
				pointBase.SetPlayAtStart( false );
				pointBase.ChangeAnime("ssa/Menu/Raid/assets/score_reward_anime_1_ssa", 1 );
				pointBase.transform.localPosition = new Vector3( -190, 20, -5 );
			}

			pointBase.SetRenderEnable( true );
			
			pointBase.name = "ScoreFrame" + request_data_index.ToString();
			
			string pointText = string.Empty;
			pointText = scoreBonusData.m_NeedPoint.ToString();
			MenuText text2 = SetText( request_data_index, ViewScoreBonus.TEXT.SCORE_POINT, pointText, new Vector3( -190, 10, -5 ), 9, TextAnchor.MiddleCenter );
			text2.ChangeFont ("font/Custom/font_typeA");
		}
		// Applied last and recursively, so every object created above gets the scroll layer.
		MenuSceneBase.SetLayer( viewBonus.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true );
	}
	
	/// <summary>
	/// Removes the row's touch area, then destroys the sprites of the view slot it used.
	/// </summary>
	private void ScoreBonusClear( MenuListItemManager.DrawObj item, int request_data_index )
	{
		TouchCollisionManager.Instance.Remove( COL_BONUS_VIEW + request_data_index.ToString() );
		m_ViewScoreBonus[GetChangeDataIdxToObjIdx(request_data_index)].Destroy();
	}

	/// <summary>
	/// Writes one common text of the row's view slot and names it type plus index, such as
	/// "SCORE_POINT3".
	/// </summary>
	private MenuText SetText( int request_data_index, ViewScoreBonus.TEXT text_type, string set_text, Vector3 pos, float char_size = 10, TextAnchor anchor = TextAnchor.MiddleCenter )
	{
		MenuText text = m_ViewScoreBonus[GetChangeDataIdxToObjIdx(request_data_index)].m_CmnText[text_type];
		text.name = text_type.ToString() + request_data_index.ToString();
		text.SetText( set_text );
		text.transform.localPosition = pos;
		text.SetCharacterSize( char_size );
		text.SetAnchor( anchor );
		text.SetRenderEnable( true );
		return text;
	}

	/// <summary>
	/// Example: row 0 with rank 1 gives 0 - 0 + (-85 + 385) - 79 = 221. Row 2 after two rank-2 rows
	/// gives -316 - 33 + 221 = -128.
	/// </summary>
	private float GetHeightOffset(int request_data_index){
		float setHeight = 0.0f;
		setHeight = -( request_data_index * SCORE_BONUS_HEIGHT );
		
		setHeight -= CalcHeightSum( request_data_index );

		//移動度考慮
		setHeight += SCROLL_OFFSET.y + (SCROLL_VIEW_SIZE.y/2);
		setHeight -= 79;

		return setHeight;
	}

	/// <summary>
	/// Counts extra height through the given index: 22 for each earlier row whose rank is not 1,
	/// and 11 if the row itself is not rank 1. For ranks [1,2,2] and index 2 this gives 22 + 11 =
	/// 33.
	/// </summary>
	private float CalcHeightSum( int request_data_index ){
		float retHeight = 0.0f;
		for(int i = 0, max = request_data_index; i <= max; ++i)
		{
			if(m_ScoreBonusData[i].m_RewardRank != 1){
				if(i != max){
					retHeight += SCORE_BONUS_HEIGHT_LARGE;
				} else {
					retHeight += 11f;
				}
			}
		}
		return retHeight;
	}
}
