/*
 * Drives the PvP ranking screen as a phase machine: Init builds a background sprite and a fixed
 * panel for the player's own row, then the first Update phase fills m_RankingData with 30 entries
 * whose values are computed from their index and moves to the phase stored in m_NextPhase. The IN
 * phase creates a MenuListItemManager scroll list and slides the background, the list and the
 * player's panel in from the left. The list calls ScoreBonusSet and ScoreBonusClear for each data
 * index, and these reuse a small pool of ViewRanking slots chosen by index modulo the window size.
 * StateOut (also reached through ProcReturnBtn) slides everything out, and after StateChangeSec
 * the EXIT phase reports the state as finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// メニュー：ステートPVP：ランキング
/// </summary>
internal class MenuStatePvp_Ranking : MenuStateBase
{
	// ===========================================================================================
	// 定数・定義
	// ===========================================================================================
	private const string COL_BONUS_VIEW = "BnsView_Col_";

	// スクロールアイテムの大きさ
	private const float RANK_HEIGHT = 202.0f;
	/// <summary>
	/// Shifts the list 47 units upward; GetHeightOffset and the scroll bar position both add this
	/// y.
	/// </summary>
	private readonly Vector2 SCROLL_OFFSET		= new Vector2(0.0f, 47.0f);
	/// <summary>
	/// The 590 height sets how many rows fit on screen, so it decides how many ViewRanking slots
	/// are pooled, and it also places the first row.
	/// </summary>
	private readonly Vector2 SCROLL_VIEW_SIZE	= new Vector2(639, 590.0f);

	/// <summary>
	/// フェーズ
	/// </summary>
	private enum PHASE : int
	{
		/// <summary>
		/// CONNECT_GET_LIST is entered first from Init and then jumps to m_NextPhase, not to the
		/// next value in the enum.
		/// </summary>
		CONNECT_GET_LIST = 0,
		IN,
		UPDATE,
		DETAIL,
		OUT,
		EXIT,
	}

	// ===========================================================================================
	// クラス
	// ===========================================================================================

	/// <summary>
	/// 表示ランキング
	/// </summary>
	private class ViewRanking
	{
		public const string COL_NAME = "ScrBnsCol";

		/// <summary>
		/// 文字
		/// </summary>
		public enum TEXT
		{
			RANK = 0,
			USER_NAME,
			VS_LEVEL,
			VS_POINT,
			WIN_NUM,
			LOSE_NUM,

			NUM
		};
		/// <summary>
		/// スプライト
		/// </summary>
		public enum SPRITE
		{
			BG = 0,
			TEAM_ICON,
			LINE,

			NUM
		};

		public GameObject m_RootObj;
		public MenuSprite m_BaseSprite;
		public MenuCharacter m_TrailIcon;
		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;
		public Dictionary<TEXT, MenuText> m_CmnText;

		// アイコンの位置
		public static readonly ReadOnlyCollection<Vector3> TEXT_POS = Array.AsReadOnly(new Vector3[]
		{
			new Vector3(-180.0f,	74.0f,	-5.0f),		// RANK
			new Vector3(-184.0f,	30.0f,	-5.0f),		// USER_NAME
			new Vector3(-46.0f,		-12.0f,	-5.0f),		// VS_LEVEL
			new Vector3(180.0f,		-12.0f,	-5.0f),		// VS_POINT
			new Vector3(0.0f,		-52.0f,	-5.0f),		// WIN_NUM
			new Vector3(140.0f,		-52.0f,	-5.0f),		// LOSE_NUM
		});
		/// <summary>
		/// TEXT_POS, TEXT_SIZE and TEXT_ANCHOR are indexed with (int)TEXT, so their entries must
		/// keep the same order as the TEXT enum.
		/// </summary>
		public static readonly ReadOnlyCollection<float> TEXT_SIZE = Array.AsReadOnly(new float[]
		{
			12.0f,		// RANK
			10.0f,		// USER_NAME
			10.0f,		// VS_LEVEL
			10.0f,		// VS_POINT
			10.0f,		// WIN_NUM
			10.0f,		// LOSE_NUM
		});
		public static readonly ReadOnlyCollection<TextAnchor> TEXT_ANCHOR = Array.AsReadOnly(new TextAnchor[]
		{
			TextAnchor.MiddleLeft,		// RANK
			TextAnchor.MiddleLeft,		// USER_NAME
			TextAnchor.MiddleCenter,	// VS_LEVEL
			TextAnchor.MiddleCenter,	// VS_POINT
			TextAnchor.MiddleCenter,	// WIN_NUM
			TextAnchor.MiddleCenter,	// LOSE_NUM
		});

		public void Clear()
		{
		}
		/// <summary>
		/// Destroys only the base sprite's GameObject. In list slots the common sprites and texts
		/// are its children, so they go with it, while m_RootObj and m_TrailIcon are kept. Nulling
		/// the dictionaries makes the next ScoreBonusSet rebuild them under the kept root.
		/// </summary>
		public void Destroy()
		{
			if( m_BaseSprite != null )
			{
				GameObject.Destroy(m_BaseSprite.gameObject);
				m_BaseSprite = null;
			}

			if( m_CmnSprite != null )
			{
				m_CmnSprite.Clear();
				m_CmnSprite = null;
			}
			if( m_CmnText != null )
			{
				m_CmnText.Clear();
				m_CmnText = null;
			}
		}
	};

	// ===========================================================================================
	// 変数
	// ===========================================================================================

	// ルート
	private GameObject m_RootObj;

	// スクロールのリスト管理
	private MenuListItemManager m_ListItemManager;
	/// <summary>
	/// Rows in rank order; the list's data index is the index into this list.
	/// </summary>
	private List<PvpStatusManager.RankingData> m_RankingData;
	/// <summary>
	/// Pool of reusable row slots. Data index i uses slot i % GetItemNumWindow().
	/// </summary>
	private List<ViewRanking> m_ViewRanking;
	private MenuSprite m_RankingBg;
	/// <summary>
	/// The player's own row sits directly under m_RootObj rather than in the scroll list, so it
	/// stays fixed while the list scrolls.
	/// </summary>
	private ViewRanking m_MyRank;

	/// <summary>
	/// Target phase for CONNECT_GET_LIST once the data is ready.
	/// </summary>
	private PHASE m_NextPhase;

	// ===========================================================================================
	// 関数
	// ===========================================================================================

	//---------------------------------------------------------------------------------
	// 初期化系
	//---------------------------------------------------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuStatePvp_Ranking(MenuSceneMain parent):base(parent)
	{
	}
	/// <summary>
	/// 初期化
	/// </summary>
	override public void Init()
	{
		// Every object of this state hangs under this root, so Destroy can remove the background
		// and the player's panel with a single call.
		m_RootObj = new GameObject(this.GetType().Name + "_Root");

		m_ParentScene.SetReturnObjRenderEnable(true);

		// Buttons stay off through loading and the slide-in, and the UPDATE phase turns them back
		// on.
		m_ParentScene.SetButtonEnable(false);

		SoundPlayer.PlayBGM(Sound.BGM.BGM_013, true);
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(false);
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.PVP_RANKING);

		m_RankingBg = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_RankingBg.name = "RankingBg";
		m_RankingBg.transform.parent = m_RootObj.transform;
		m_RankingBg.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y);
		m_RankingBg.ChangeAnime("ssa/Menu/PVP/assets/ranking_bace_anime_1_ssa", 1);
		m_RankingBg.SetLayer(LayerMask.NameToLayer("BG"));
		// Kept hidden until the IN phase has data to show.
		m_RankingBg.SetRenderEnable(false);

		CreateMyRank();
		SetMyRankVisible(false);

		// Set before SetPhase so that CONNECT_GET_LIST knows where to go next.
		m_NextPhase = PHASE.IN;
		SetPhase((int)PHASE.CONNECT_GET_LIST);
	}
	/// <summary>
	/// 更新
	/// </summary>
	override public void Update()
	{
		switch( (PHASE)GetPhase() )
		{
		// .リスト取得
		case PHASE.CONNECT_GET_LIST:
			if( IsInitPhase() )
			{
				// Builds 30 rows with values taken from the index, for example i=0 gives rank 1,
				// level 7, points 2001, 101 wins and 71 losses.
				m_RankingData = new List<PvpStatusManager.RankingData>();
				for( int i = 0; i < 30; i++ )
				{
					PvpStatusManager.RankingData data = new PvpStatusManager.RankingData();
					data.m_Rank = i + 1;
					data.m_Name = "アイウエオカキクケコ " + i.ToString();
					// Keeps the trail id in 1..230; i=0 gives 12, and i=20 gives 231 % 230 + 1 =
					// 2.
					data.m_TrailId = ((i + 1) * 11) % 230 + 1;
					// Alternates between team values 1 and 2 by index parity.
					data.m_Team = (PvpStatusManager.TEAM)(i % 2 + 1);
					data.m_VsLevel = (i + 1) * 7;
					data.m_VsPoint = (i + 1) * 2001; 
					data.m_Win = (i + 1) * 101;
					data.m_Lose = (i + 1) * 71;
					m_RankingData.Add(data);
				}
				SetPhase((int)m_NextPhase);
			}
			break;

		// .入場
		case PHASE.IN:
			// If the data is null or empty, no list is built. The timer below still moves on to
			// UPDATE, where the null list check makes the phase do nothing.
			if( IsInitPhase() && (m_RankingData != null) && (m_RankingData.Count > 0) )
			{
				CreatePvpRanking(true);

				m_RankingBg.SetRenderEnable(true);
				// The background, the list root and the player's panel all get the same slide-in
				// parameters so they move as one.
				ListItemIn(m_RankingBg.gameObject, 0, DIR.LEFT, 0.014f, false);
				ListItemIn(m_ListItemManager.GetItemRoot(), 0, DIR.LEFT, 0.014f, false);

				SetMyRankVisible(true);
				ListItemIn(m_MyRank.m_RootObj, 0, DIR.LEFT, 0.014f, false);
			}
			// Runs every frame of IN, not only on its first frame, so the phase ends after
			// StateChangeSec whether or not the list was built.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase((int)PHASE.UPDATE);
			}
			break;

		// .リスト更新
		case PHASE.UPDATE:
			if( IsInitPhase() )
			{
				// Turns on the buttons that Init disabled, once per entry into UPDATE, including
				// each return from DETAIL.
				SetBtnEnable(true);
			}
			if( m_ListItemManager == null )
			{
				break;
			}
			// Advances scrolling in the manager, which was given ScoreBonusSet and ScoreBonusClear
			// as its item callbacks in CreatePvpRanking.
			m_ListItemManager.UpdateScroll();
			if( GetDetailNow() )
			{
				SetBtnEnable(false);
				SetPhase((int)PHASE.DETAIL);
			}
			break;

		// .詳細演出
		case PHASE.DETAIL:
			// Stays in DETAIL until GetDetailNow reports false, then goes back to UPDATE.
			if( GetDetailNow() == false )
			{
				SetBtnEnable(true);	// 演出呼ぶ前に入れる
				SetPhase((int)PHASE.UPDATE);
			}
			break;

		// .退場
		case PHASE.OUT:
			// Waits for the slide-out started in StateOut before finishing.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase((int)PHASE.EXIT);
			}
			break;

		// .終了
		case PHASE.EXIT:
			if( IsInitPhase() )
			{
				// Reported only on the first frame of EXIT.
				SetFinishState(true);
			}
			break;
		}

	}



	/// <summary>
	/// ステートアウトリクエスト
	/// </summary>
	override public void StateOut()
	{
		// Each part is checked for null because StateOut can arrive before IN has built the list,
		// for example when the data is empty.
		if( m_RankingBg != null )
		{
			ListItemOut(m_RankingBg.gameObject, 0, DIR.LEFT, 0.013f, false);
		}
		if( m_ListItemManager != null )
		{
			ListItemOut(m_ListItemManager.GetItemRoot(), 0, DIR.LEFT, 0.013f, false);
		}
		if( m_MyRank != null )
		{
			ListItemOut(m_MyRank.m_RootObj, 0, DIR.LEFT, 0.013f, false);
		}

		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// すべての戻る指示が有効な際に押される
	/// </summary>
	override public void ProcReturnBtn()
	{
		// The next state is requested before the slide-out starts, and the actual switch waits for
		// EXIT to set the finish flag.
		ReqChangeState(MenuSceneMain.MenuState.Pvp_Top);
		StateOut();
	}

	/// <summary>
	/// 破棄
	/// </summary>
	override public void Destroy()
	{
		if( m_RootObj != null )
		{
			// Also removes the background and the player's panel, which are its children.
			GameObject.Destroy(m_RootObj);
			m_RootObj = null;
		}

		if( m_ListItemManager != null )
		{
			m_ListItemManager.Destroy();
		}
		if( m_ViewRanking != null )
		{
			// Each slot's base sprite is destroyed here, and the slot roots stay under the list
			// manager's item root.
			foreach( ViewRanking item in m_ViewRanking )
			{
				item.Destroy();
			}
			m_ViewRanking.Clear();
			m_ViewRanking = null;
		}
	}

	/// <summary>
	/// The scene buttons and the circle menu are always switched together.
	/// </summary>
	public void SetBtnEnable(bool enable)
	{
		m_ParentScene.SetButtonEnable(enable);
		CircleMenu.Instance.SetEnable(enable);
	}

	// 大量に生成するリストを何個生成するか
	public int GetViewNum()
	{
		// Returns the smaller of the row count and the window size; with 30 rows and a window of 4
		// it returns 4.
		return (m_RankingData.Count < m_ListItemManager.GetItemNumWindow()) ? m_RankingData.Count : m_ListItemManager.GetItemNumWindow();
	}
	private int GetChangeDataIdxToObjIdx(int data_idx)
	{
		// Maps a data index to a pooled slot; with a window of 4, data index 5 uses slot 1.
		return (data_idx % m_ListItemManager.GetItemNumWindow());
	}

	private bool GetDetailNow()
	{
		return false;
	}

	// 自身のランキング
	private void CreateMyRank()
	{
		// Built once in Init and placed at y -380 under the state root, below the scroll area.
		m_MyRank = new ViewRanking();

		//--------------------------------------------間----------------------------

		// ルート
		m_MyRank.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
		// m_BaseSprite stays null for this panel, so its sprites and texts are parented straight
		// to its root.
		m_MyRank.m_RootObj.transform.parent = m_RootObj.transform;
		m_MyRank.m_RootObj.transform.localPosition = new Vector3(0.0f, -380.0f, -5.0f);
		m_MyRank.m_RootObj.name = "MyRank";

		// アイコン
		m_MyRank.m_TrailIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
		m_MyRank.m_TrailIcon.transform.parent = m_MyRank.m_RootObj.transform;
		m_MyRank.m_TrailIcon.transform.localPosition = new Vector3(-250.0f, 0.0f, -5.0f);
		m_MyRank.m_TrailIcon.name = "MyTraiIcon";

		T_user_has_robot robot_data = new T_user_has_robot(string.Empty, "10", string.Empty, string.Empty, string.Empty, string.Empty, new List<string>(), string.Empty, string.Empty, false);
		if (robot_data != null)
		{
			// The icon takes its trail id by parsing the trail_id string of the record built
			// above.
			m_MyRank.m_TrailIcon.InitTrailKrieger(int.Parse(robot_data.trail_id), false);
		}

		// スプライト
		m_MyRank.m_CmnSprite = new Dictionary<ViewRanking.SPRITE, MenuSprite>();
		for( int i = 0; i < (int)ViewRanking.SPRITE.NUM; i++ )
		{
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = "My" + ((ViewRanking.SPRITE)i).ToString();
			sprite.transform.parent = m_MyRank.m_RootObj.transform;
			sprite.transform.localPosition = ViewRanking.TEXT_POS[i];
			sprite.SetRenderEnable(false);
			m_MyRank.m_CmnSprite[(ViewRanking.SPRITE)i] = sprite;
		}
		MenuSprite team_icon = m_MyRank.m_CmnSprite[ViewRanking.SPRITE.TEAM_ICON];
		team_icon.transform.localPosition = new Vector3(220.0f, 40.0f, -5.0f);
		team_icon.SetPlayAtStart(false);
		// Picks a red or blue flag from the player's team, and a NONE team hides the flag.
		if (PvpStatusManager.Player.m_MyTeam != PvpStatusManager.TEAM.NONE)
		{
			if (PvpStatusManager.Player.m_MyTeam == PvpStatusManager.TEAM.RED)
			{
				team_icon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_r_S_ssa");
			}
			else if (PvpStatusManager.Player.m_MyTeam == PvpStatusManager.TEAM.BLUE)
			{
				team_icon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_b_S_ssa");
			}
			team_icon.SetRenderEnable(true);
		}
		else
		{
			team_icon.SetRenderEnable(false);
		}
		// Init's following SetMyRankVisible(false) and the IN phase's SetMyRankVisible(true) later
		// set every sprite's visibility again.
		team_icon.SetRenderEnable(true);

		// 文字
		m_MyRank.m_CmnText = new Dictionary<ViewRanking.TEXT, MenuText>();
		for( int i = 0; i < (int)ViewRanking.TEXT.NUM; i++ )
		{
			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.name = "My" + ((ViewRanking.TEXT)i).ToString();
			text.transform.parent = m_MyRank.m_RootObj.transform;
			text.SetRenderEnable(false);
			Vector3 ofs = Vector3.zero;
			string set_text = string.Empty;
			switch((ViewRanking.TEXT)i)
			{
			case ViewRanking.TEXT.RANK:
				set_text = ("12345678") + StringTable.Instance.GetText("menu_pvp_rank_unit");
				break;
			case ViewRanking.TEXT.USER_NAME:
				set_text = (UserStatusManager.GetUserName());
				break;
			case ViewRanking.TEXT.VS_LEVEL:
				// The numeric fields are moved 8 units right of their shared TEXT_POS entry.
				ofs = new Vector3(8.0f, 0.0f, 0.0f);
				set_text = ("123");
				break;
			case ViewRanking.TEXT.VS_POINT:
				ofs = new Vector3(8.0f, 0.0f, 0.0f);
				set_text = ("12345678");
				break;
			case ViewRanking.TEXT.WIN_NUM:
				ofs = new Vector3(8.0f, 0.0f, 0.0f);
				set_text = ("12345勝");
				break;
			case ViewRanking.TEXT.LOSE_NUM:
				ofs = new Vector3(8.0f, 0.0f, 0.0f);
				set_text = ("12345敗");
				break;
			}
			// The shared SetText sets position, size and anchor from the tables and renders the
			// text, so the render flag set above lasts only until this call.
			text = SetText(text, 0, (ViewRanking.TEXT)i, set_text, ofs);
			
			// ランキング順は、とにかく太字でないと迫力が出ないので設定
			if( i == 0 )
			{
				text.ChangeFont("font/Custom/font_typeA");
			}

			m_MyRank.m_CmnText[(ViewRanking.TEXT)i] = text;
		}
	}
	/// <summary>
	/// Expects CreateMyRank to have filled both dictionaries, which Init does before the first
	/// call.
	/// </summary>
	private void SetMyRankVisible(bool visible)
	{
		for( int i = 0; i < (int)ViewRanking.SPRITE.NUM; i++ )
		{
			m_MyRank.m_CmnSprite[(ViewRanking.SPRITE)i].SetRenderEnable(visible);
		}
		for( int i = 0; i < (int)ViewRanking.TEXT.NUM; i++ )
		{
			m_MyRank.m_CmnText[(ViewRanking.TEXT)i].SetRenderEnable(visible);
		}
	}

	
	// ランキングリスト
	private void CreatePvpRanking(bool reset_scroll = false)
	{
		// With reset_scroll true (the IN call) the list starts at offset 0.
		float scroll_offset = 0.0f;
		int data_num = m_RankingData.Count;

		if( !reset_scroll )
		{
			scroll_offset = m_ListItemManager.GetMenuScroll().GetScrollOffset();

			float scroll_upper_offset	= m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float scroll_lower_offset	= m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float scroll_camera_size	= m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			float scroll_height			= m_ListItemManager.GetCalcScrollHeight(data_num, 1, RANK_HEIGHT) - scroll_camera_size;
			// Keeps the scroll position in proportion to the new content height; with upper 100,
			// lower 300 and scroll_height 1000 the result is 100/400 × -1000 = -250.
			scroll_offset = scroll_upper_offset / (scroll_upper_offset + scroll_lower_offset) * ( - scroll_height );
		}

		if( (m_ViewRanking == null) )
		{
			// 一個目はなんかしらのデータを入れないとバグるのでここで生成しない
			m_ViewRanking = new List<ViewRanking>();
			// The slots are empty shells, and ScoreBonusSet creates their objects the first time
			// each slot is used.
			int view_num = MenuListItemManager.GetCalcViewItemNum(1, RANK_HEIGHT, SCROLL_VIEW_SIZE.y);
			for( int i = 0; i < view_num; i++ )
			{
				m_ViewRanking.Add( new ViewRanking() );
			}
		}
		else
		{
			// On a rebuild the existing slots are emptied but kept, and ScoreBonusSet fills them
			// again.
			foreach( ViewRanking item in m_ViewRanking )
			{
				item.Destroy();
			}
		}

		if( m_ListItemManager == null )
		{
			m_ListItemManager = new MenuListItemManager();
			m_ListItemManager.SetNotUseDrawObj(true);
			m_ListItemManager.SetTouchSEEnable(false);
			// The list is named "ScoreBonus", with 1 per row, 202-unit rows, one item per data
			// entry, and ScoreBonusSet and ScoreBonusClear as the fill and clear callbacks.
			m_ListItemManager.Init(
				"ScoreBonus",
				1,
				new Vector2(0.0f, RANK_HEIGHT),
				data_num,
				scroll_offset,
				SCROLL_OFFSET,
				SCROLL_VIEW_SIZE,
				null,
				ScoreBonusSet,
				ScoreBonusClear
			);
			m_ListItemManager.GetMenuScroll().SetCameraDepth(15);
			// Because the bar's parent is the background sprite, which sits at SCREEN_ORIGIN_POS,
			// that origin is subtracted below so the bar ends up at x 288 and y 47 relative to the
			// state root.
			m_ListItemManager.GetMenuScroll().SetScrollBarParent(m_RankingBg.gameObject);
			m_ListItemManager.GetMenuScroll().SetScrollBarOfsSize(Vector2.zero, new Vector2(1.7f, 0.95f));
			m_ListItemManager.GetMenuScroll().SetScrollBarPos(new Vector3(288.0f - GameDefine.SCREEN_ORIGIN_POS.x, SCROLL_OFFSET.y - GameDefine.SCREEN_ORIGIN_POS.y, -5.0f));
		}
		else
		{
			// A second call keeps the same manager and only resizes it for the new row count and
			// scroll offset.
			m_ListItemManager.ItemResize(1, new Vector2(0.0f, RANK_HEIGHT), data_num, scroll_offset, SCROLL_OFFSET, SCROLL_VIEW_SIZE);
		}
	}
	/// <summary>
	/// リスト項目作成
	/// </summary>
	private void ScoreBonusSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		// The data index comes from the list manager and must be within m_RankingData.
		PvpStatusManager.RankingData data = m_RankingData[request_data_index];

		int view_idx = GetChangeDataIdxToObjIdx(request_data_index);
		ViewRanking view_rank = m_ViewRanking[view_idx];;
		// The slot root is created once and placed under the list's item root so that it moves
		// with scrolling. Later calls only rename and move it.
		if( view_rank.m_RootObj == null )
		{
			view_rank.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			view_rank.m_RootObj.transform.parent = m_ListItemManager.GetItemRoot().transform;
		}
		view_rank.m_RootObj.name = "ViewBonus_" + request_data_index.ToString();
		// Moves the reused slot to the row position for this data index.
		view_rank.m_RootObj.transform.localPosition = new Vector3(0.0f, GetHeightOffset(request_data_index), -5.0f);

		// ベース
		if( view_rank.m_BaseSprite == null )
		{
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = "Base";
			sprite.transform.parent = view_rank.m_RootObj.transform;
			sprite.transform.localPosition = Vector3.zero;
			view_rank.m_BaseSprite = sprite;
		}
		if( view_rank.m_TrailIcon == null )
		{
			view_rank.m_TrailIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			view_rank.m_TrailIcon.transform.parent = view_rank.m_RootObj.transform;
			view_rank.m_TrailIcon.transform.localPosition = new Vector3(-250.0f, 10.0f, -5.0f);
		}
		view_rank.m_TrailIcon.name = "TraiIcon" + request_data_index.ToString();

		// 細かい画像
		if( view_rank.m_CmnSprite == null )
		{
			view_rank.m_CmnSprite = new Dictionary<ViewRanking.SPRITE, MenuSprite>();
			int sprite_num = (int)ViewRanking.SPRITE.NUM;
			for( int i = 0; i < sprite_num ; i++ )
			{
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				sprite.name = ((ViewRanking.SPRITE)i).ToString() + request_data_index.ToString();
				// Parented to the base sprite so that ViewRanking.Destroy removes them with it.
				sprite.transform.parent = view_rank.m_BaseSprite.transform;
				sprite.transform.localPosition = Vector3.zero;
				sprite.SetRenderEnable(false);
				view_rank.m_CmnSprite[(ViewRanking.SPRITE)i] = sprite;
			}
		}
		// 細かいテキスト
		if( view_rank.m_CmnText == null )
		{
			view_rank.m_CmnText = new Dictionary<ViewRanking.TEXT, MenuText>();
			int text_num = (int)ViewRanking.TEXT.NUM;
			for( int i = 0; i < text_num ; i++ )
			{
				MenuText cmn_text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				cmn_text.transform.parent = view_rank.m_BaseSprite.transform;
				cmn_text.transform.localPosition = Vector3.zero;
				cmn_text.SetRenderEnable(false);
				// 可読性向上のため、順位は強調する
				if( i == 0 )
				{
					cmn_text.ChangeFont("font/Custom/font_typeA");
				}
				view_rank.m_CmnText[(ViewRanking.TEXT)i] = cmn_text;
			}
		}

		//---------------------------------------------　間　-----------------------------------------

		// ベース
		MenuSprite baseSpr = view_rank.m_CmnSprite[ViewRanking.SPRITE.BG];
		baseSpr.SetPlayAtStart(false);
		baseSpr.transform.localPosition = new Vector3(16f, -10f, 0.0f);
		// Each fill resets the row background's animation and shows it.
		baseSpr.ChangeAnime("ssa/Menu/PVP/assets/ranking_ste_anime_1_ssa", 1);
		baseSpr.SetRenderEnable(true);

		// アイコン
		view_rank.m_TrailIcon.InitTrailKrieger(data.m_TrailId, false);

		//============================間=================================================
		// チームアイコン
		MenuSprite team_icon = view_rank.m_CmnSprite[ViewRanking.SPRITE.TEAM_ICON];
		team_icon.transform.localPosition = new Vector3(190.0f, 54.0f, -5.0f);
		team_icon.SetPlayAtStart(false);
		// The flag is hidden for TEAM.NONE; a team value other than NONE, RED or BLUE is shown
		// with whatever animation the sprite already holds.
		if (data.m_Team != PvpStatusManager.TEAM.NONE)
		{
			if (data.m_Team == PvpStatusManager.TEAM.RED)
			{
				team_icon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_r_S_ssa");
			}
			else if (data.m_Team == PvpStatusManager.TEAM.BLUE)
			{
				team_icon.ChangeAnime("ssa/Menu/PVP/assets/icon_flag_b_S_ssa");
			}
			team_icon.SetRenderEnable(true);
		}
		else
		{
			team_icon.SetRenderEnable(false);
		}

		// ランキング：ボーダーライン
		MenuSprite line = view_rank.m_CmnSprite[ViewRanking.SPRITE.LINE];
		// The divider's position and animation are set only while it has no animation name yet, so
		// a reused line keeps its setup.
		if (line.GetAnimName() == null)
		{
			line.transform.localPosition = new Vector3(0.0f, -93.0f, -5.0f);
			line.SetPlayAtStart(false);
			line.ChangeAnime("ssa/Menu/PVP/assets/ranking_line_anime_1_ssa", 0);
		}
		// Hides the divider under the last row; with 30 rows, index 29 shows none.
		line.SetRenderEnable(request_data_index < (m_RankingData.Count - 1));

		// 順位
		string text = string.Empty;
		// Adds the localized unit string to the rank number, for example rank 3 becomes "3"
		// followed by that unit.
		text += data.m_Rank.ToString() + StringTable.Instance.GetText("menu_pvp_rank_unit");
		MenuText new_text = SetText(request_data_index, ViewRanking.TEXT.RANK, text);
		// ランキング順は、とにかく太字でないと迫力が出ないので設定
		new_text.ChangeFont("font/Custom/font_typeA");
		// ユーザー名
		text = data.m_Name;
		MenuText new_text01 = SetText(request_data_index, ViewRanking.TEXT.USER_NAME, text);
		// レベル
		text = data.m_VsLevel.ToString();
		MenuText new_text02 = SetText(request_data_index, ViewRanking.TEXT.VS_LEVEL, text);
		// スコア
		text = data.m_VsPoint.ToString();
		MenuText new_text03 = SetText(request_data_index, ViewRanking.TEXT.VS_POINT, text);
		// 勝ち星
		text = data.m_Win.ToString() + "勝";
		MenuText new_text04 = SetText(request_data_index, ViewRanking.TEXT.WIN_NUM, text);
		// 負け星
		text = data.m_Lose.ToString() + "敗";
		MenuText new_text05 = SetText(request_data_index, ViewRanking.TEXT.LOSE_NUM, text);

		//-----------------------------------------------　間　-----------------------------------------
		MenuSceneBase.SetLayer(view_rank.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true);
	}

	private void ScoreBonusClear(MenuListItemManager.DrawObj item, int request_data_index)
	{
		// Removes the touch collision registered under this data index's key before the slot is
		// emptied.
		TouchCollisionManager.Instance.Remove(COL_BONUS_VIEW + request_data_index.ToString());

		ViewRanking view_rank = m_ViewRanking[GetChangeDataIdxToObjIdx(request_data_index)];
		// The same pooled slot may be filled again for another index that maps to it, and
		// ScoreBonusSet then rebuilds its base sprite, sprites and texts.
		view_rank.Destroy();
	}

	/// <summary>
	/// Looks up the text object of the slot that currently holds this data index.
	/// </summary>
	private MenuText SetText(int request_data_index, ViewRanking.TEXT text_type, string set_text)
	{
		return	SetText(m_ViewRanking[GetChangeDataIdxToObjIdx(request_data_index)].m_CmnText[text_type], request_data_index, text_type, set_text, Vector3.zero);
	}
	private MenuText SetText(MenuText text, int request_data_index, ViewRanking.TEXT text_type, string set_text, Vector3 ofs)
	{
		// The object is renamed to the field name plus the data index, so this call also renames
		// the player's panel texts.
		text.name = text_type.ToString() + request_data_index.ToString();
		text.SetText(set_text);
		text.transform.localPosition = ViewRanking.TEXT_POS[(int)text_type] + ofs;
		text.SetCharacterSize(ViewRanking.TEXT_SIZE[(int)text_type]);
		text.SetAnchor(ViewRanking.TEXT_ANCHOR[(int)text_type]);
		text.SetRenderEnable(true);

		return text;
	}
	/// <summary>
	/// Places row 0 at 47 + 295 - 101 = 241 and each later row 202 units lower, so row 1 is at 39.
	/// </summary>
	private float GetHeightOffset(int request_data_index)
	{
		float new_y = 0.0f;
		new_y = -( request_data_index * RANK_HEIGHT );
		new_y += SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y / 2.0f;
		new_y -= RANK_HEIGHT / 2.0f;
		return new_y;
	}
}
