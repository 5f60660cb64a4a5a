/*
 * Fetches the player's raid help requests from the server, shows each as a row in a scrolling
 * list, and opens an attack dialog when a row is tapped. Update runs a phase machine:
 * CONNECT_GET_LIST sends ConnectRaidHelpGet, parses the reply into m_HelperData and moves to
 * m_NextPhase, which is IN on entry and INIT_LIST after a refresh. Rows come from a small pool of
 * ViewRaid slots, reached by data index modulo the list window, and MenuListItemManager fills and
 * empties them through HelperRaidSet and HelperRaidClear. A tapped row's data index is read back
 * from its collision name, and HelpAtkDialog then runs its own state machine and reports a
 * CloseEvent that the DIALOG phase turns into a menu change.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

internal class MenuStateRaid_HelpList : MenuStateBase
{
	/// <summary>
	/// Prefix of every row's collision name; GetTouchBtnIdx reads the five digits right after it as
	/// the data index, so this prefix and the "00000" format in HelperRaidSet must stay in step.
	/// </summary>
	private const string COL_RAID_VIEW = "RaidView_Col_";
	/// <summary>
	/// Vertical pitch of one row, used for row positions, for the scroll height when restoring the
	/// scroll position and for sizing the ViewRaid pool.
	/// </summary>
	private const float RAID_VIEW_HEIGHT = 190.0f;

	private GameObject m_RootObj;
	private MenuListItemManager m_ListItemManager;
	/// <summary>
	/// Filled by ParseHelperDataList through ref inside the connect callback; the IN, INIT_LIST and
	/// UPDATE phases read its Count, so they depend on a successful parse having set it.
	/// </summary>
	private List<RaidStatusManager.HelperData> m_HelperData;
	/// <summary>
	/// Pool of row views, built once in CreateRaidBattle; a row's slot is its data index modulo the
	/// list window, so one slot is reused by many data rows as the list scrolls.
	/// </summary>
	private List<ViewRaid> m_ViewRaid;
	/// <summary>
	/// Phase entered after a successful list fetch: IN after Init, so the rows slide in with a
	/// fresh scroll, and INIT_LIST after the dialog asks for a refresh, so the scroll position is
	/// kept.
	/// </summary>
	private PHASE m_NextPhase;
	private RaidInfomation.RaidScoreWindow m_ScoreInfo;
	/// <summary>
	/// Created on the first row tap in TouchViewRaidEnded and reused for later taps, so its Awake
	/// setup runs once per state.
	/// </summary>
	private HelpAtkDialog m_HelpAtkDialog;

	/// <summary>
	/// Both vectors go to the list manager and to GetHeightOffset; for index 0 that gives -0 - 95 +
	/// 750 / 2 - 95 = 185, and each later row sits 190 lower.
	/// </summary>
	private readonly Vector2 SCROLL_OFFSET = new Vector2( 0.0f, -95.0f );
	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2( 639.0f, 750.0f );

	public MenuStateRaid_HelpList(MenuSceneMain parent) : base(parent) {}
    public override void Init()
    {
		// Parent for the score window and the attack dialog, so destroying it in Destroy removes
		// both.
		m_RootObj				= new GameObject( GetType().Name + "_Root" );
		m_ParentScene.SetReturnObjRenderEnable(true);
		// Scene buttons stay off until the list is ready; UPDATE turns them on through
		// SetBtnEnable.
		m_ParentScene.SetButtonEnable(false);
		SoundPlayer.PlayBGM(Sound.BGM.BGM_013, true);
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(false);
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.RAID_HELP_LIST);
		m_ScoreInfo				= RaidInfomation.RaidScoreWindow.Create( m_RootObj, RaidInfomation.ScoreView.Default_mini );

		// Must be set before the fetch phase starts, because the fetch callback reads it to choose
		// the next phase.
		m_NextPhase 			= PHASE.IN;
		SetPhase( (int)PHASE.CONNECT_GET_LIST );
	}

	public override void Update()
	{
		// Each case keeps its entry work, such as sending a request or building the list, inside
		// an IsInitPhase check, with per-frame work after it.
		switch( (PHASE)GetPhase() )
		{
			//-------------------------------------------
			// リストの更新処理
			//-------------------------------------------
			case PHASE.CONNECT_GET_LIST:
				if( IsInitPhase() )
				{
					// Buttons stay off while the request is in flight; a failed fetch leaves them
					// off until a retry succeeds.
					SetBtnEnable( false );

					// The connecting indicator is shown here and hidden first thing in the
					// response callback, on success and failure alike.
					m_ParentScene.SetActiveConnecting( true );

					// サーバにデータを問い合わせ
					new ConnectRaidHelpGet( m_ParentScene, 0,
						delegate( ConnectBase connect, ResponseData response )
						{
							m_ParentScene.SetActiveConnecting( false );

							if( response.result )
							{
								// A null body or one with JsonType.None skips parsing and leaves
								// m_HelperData as it was, yet the phase still advances.
								JsonData	jsonData	= response.data.ToObject();

								if( jsonData != null && jsonData.GetJsonType() != JsonType.None )
								{
									RaidStatusManager.HelperData.ParseHelperDataList( jsonData, ref m_HelperData );
								}

								// IN or INIT_LIST, both of which switch to ZERO_HELP if the parsed
								// list is empty.
								SetPhase( (int)m_NextPhase );
							}
							else
							{
								// ERROR has no case in Update, so the state idles there until the
								// message dialog's callback moves it on.
								SetPhase( (int)PHASE.ERROR );

								// A raid-end error sends the player Home; any other error shows
								// the server's text and retries by re-entering CONNECT_GET_LIST
								// with m_NextPhase unchanged.
								if( response.error_code == "153_RAID_END" )
								{
									string	msg	= StringTable.Instance.GetText( "dialog_event_finish_gohome" );
									m_ParentScene.MessageDialogUseBG();
									m_ParentScene.DispMessageDialog( msg, MenuMessageDialog.Type.Ok,
																	 delegate( bool isYes ){
																		ReqChangeState( MenuSceneMain.MenuState.Home );
																		
																		StateOut();
																	} );
								}
								else
								{
									m_ParentScene.GetMenuMessageDialog().PlaySE();
									m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
																	 delegate( bool isYes ){
																		// Re-entering the phase runs its entry block again,
																		// which resends the request.
																		SetPhase( (int)PHASE.CONNECT_GET_LIST );
																	} );
								}
							}
						} );
				}
				break;

			//-------------------------------------------
			// リクエストが空だった場合
			//-------------------------------------------
			case PHASE.ZERO_HELP:
				// Reached when the fetched list is empty; the player can only confirm and is sent
				// back to Raid_Top.
				if( IsInitPhase() )
				{
					SetBtnEnable( false );

					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("menu_raid_help_zero_list"), MenuMessageDialog.Type.Ok,
													 delegate( bool isYes ){
															ReqChangeState( MenuSceneMain.MenuState.Raid_Top );

															StateOut();
													 } );
				}
				break;

			//-------------------------------------------
			// 初期化と表示
			//-------------------------------------------
			case PHASE.IN:
				if( IsInitPhase() )
				{
					// Checked before building, because CreateRaidBattle and the slide-in both size
					// themselves from the list count.
					if( m_HelperData.Count <= 0 )
					{
						SetPhase( (int)PHASE.ZERO_HELP );
					}
					else
					{
						// reset_scroll true starts the list at the top; the slide-in then spaces
						// its items by 0.014 divided by the visible count, e.g. about 0.0047 each
						// for three rows.
						CreateRaidBattle( true );

						ListItemIn( m_ListItemManager.GetItemRoot(), GetViewNum(),
									DIR.LEFT, 0.014f / GetViewNum() );
					}
				}

				// Once StateChangeSec has passed, the list moves to UPDATE, whose entry turns the
				// buttons on.
				if( GetPhaseSec() > StateChangeSec )
				{
					SetPhase( (int)PHASE.UPDATE );
				}
				break;

			//-------------------------------------------
			// リストの作成
			//-------------------------------------------
			case PHASE.INIT_LIST:
				// Rebuilds after a refresh without the slide-in, restoring the previous scroll
				// position in proportion to the new list length.
				if( IsInitPhase() )
				{
					if( m_HelperData.Count <= 0 )
					{
						SetPhase( (int)PHASE.ZERO_HELP );
					}
					else
					{
						CreateRaidBattle();
					
						SetPhase( (int)PHASE.UPDATE );
					}
				}
				break;

			//-------------------------------------------
			// 更新
			//-------------------------------------------
			case PHASE.UPDATE:
				if( IsInitPhase() )
				{
					// The count is checked again on entry, so a list that became empty during a
					// refresh ends in ZERO_HELP.
					if( m_HelperData.Count <= 0 )
					{
						SetPhase( (int)PHASE.ZERO_HELP );
					}
					else
					{
						SetBtnEnable( true );
					}
				}
		
				// Runs every frame in UPDATE; HelperRaidSet and HelperRaidClear are the callbacks
				// registered with this manager for filling and emptying rows.
				m_ListItemManager.UpdateScroll();
				break;

			//-------------------------------------------
			// ダイアログ
			//-------------------------------------------
			case PHASE.DIALOG:
				// Scene buttons are turned off while the dialog is open; the dialog's state is
				// polled every frame until IsClose reports it back in None.
				if( IsInitPhase() )
				{
					SetBtnEnable( false );
				}

				if( m_HelpAtkDialog.IsClose() )
				{
					switch( m_HelpAtkDialog.GetCloseEvent() )
					{
						case HelpAtkDialog.CloseEvent.GoBattle:
						case HelpAtkDialog.CloseEvent.GoBattleFull:
							// Both attack events mark the battle as an assist raid with a time
							// limit, then hand over to party setup.
							RaidStatusManager.SetBattleType( RaidStatusManager.BTL_TYPE.ASSIST );

							BattleSetting.instance.m_BattleType		= BattleSetting.BATTLE_TYPE.RAID;
							BattleSetting.instance.m_MissionClear	= 2;
							BattleSetting.instance.m_IsMissionTimeLimit	= true;
							MenuStatePartySetting.m_AutoBtlEnable	= true;				// パーティー編成画面で自動戦闘が使えるように

							ReqChangeState( MenuSceneMain.MenuState.PartySetting );
							StateOut();
				break;

						// The dialog asked for the shop, reached when stamina ran short and the
						// recover dialog chose the shop.
						case HelpAtkDialog.CloseEvent.GoShop:
							ReqChangeState( MenuSceneMain.MenuState.Shop );
							StateOut();
							break;

						case HelpAtkDialog.CloseEvent.UpdateList:
							// The boss in the chosen row was beaten or escaped, so the list is
							// fetched again and rebuilt in INIT_LIST.
							m_NextPhase				= PHASE.INIT_LIST;
							SetPhase( (int)PHASE.CONNECT_GET_LIST );
							break;

						case HelpAtkDialog.CloseEvent.GoHome:
							ReqChangeState( MenuSceneMain.MenuState.Home );
							StateOut();
							break;

						default:
							// Any other event, None included, returns to UPDATE, whose entry turns
							// the buttons back on.
							SetPhase( (int)PHASE.UPDATE );
							break;
					}
				}
				break;

			//-------------------------------------------
			// 終了処理
			//-------------------------------------------
			case PHASE.OUT:
				// OUT waits StateChangeSec for the slide-out before EXIT.
				if( GetPhaseSec() > StateChangeSec )
				{
					SetPhase( (int)PHASE.EXIT );
				}
				break;

			//-------------------------------------------
			// 終了
			//-------------------------------------------
			case PHASE.EXIT:
				if( IsInitPhase() )
				{
					// Marks the state finished; this only happens after the OUT wait.
					SetFinishState(true);
				}
				break;
		}
    }

	/// <summary>
	/// Callers call ReqChangeState first and this second. The slide-out is skipped when the list
	/// was never built, e.g. on the ZERO_HELP path or after a failed first fetch.
	/// </summary>
	public override void StateOut()
	{
		if( m_ListItemManager != null )
		{
			ListItemOut( m_ListItemManager.GetItemRoot(), GetViewNum(), DIR.LEFT, 0.014f / GetViewNum() );
		}

		SetPhase( (int)PHASE.OUT );
	}

	public override void ProcReturnBtn()
	{
		// The back button always returns to the raid top menu, whatever the phase.
		ReqChangeState( MenuSceneMain.MenuState.Raid_Top );
		
		StateOut();
	}

	public override void Destroy()
	{
		// Destroying the root also removes the score window and the attack dialog, which were
		// created under it.
		if( m_RootObj != null )
		{
			Object.Destroy( m_RootObj );
			m_RootObj				= null;
		}

		if( m_ListItemManager != null )
		{
			m_ListItemManager.Destroy();
		}

		if( m_ViewRaid != null )
		{
			// Each pooled view destroys its own row objects; the pool is then dropped so a new
			// state would rebuild it.
			foreach( ViewRaid data in m_ViewRaid )
			{
				data.Destroy();
			}
			m_ViewRaid.Clear();
			m_ViewRaid			= null;
		}
	}

	//----------------------------------------------------
	// ボタンの有効無効
	//----------------------------------------------------
	public void SetBtnEnable( bool enable )
	{
		// Scene buttons and the circle menu are always switched together.
		m_ParentScene.SetButtonEnable( enable );
		CircleMenu.Instance.SetEnable( enable );
	}

	//----------------------------------------------------
	// リストが表示できる個数を計算。タッチアイテムマネージャーに渡す用
	//----------------------------------------------------
	public int GetViewNum()
	{
		// The smaller of the list count and the manager's window size, e.g. 2 helpers with a
		// window of 5 gives 2, 12 helpers gives 5; it sizes the slide-in and slide-out.
		return ( m_HelperData.Count < m_ListItemManager.GetItemNumWindow() ) ? m_HelperData.Count : m_ListItemManager.GetItemNumWindow() ;
	}

	//----------------------------------------------------
	// リスト座標計算用リクエスト番号からタッチアイテムマネージャー用の番号に変換
	//----------------------------------------------------
	private int GetChangeDataIdxToObjIdx( int data_idx )
	{
		// E.g. with a window of 5, data index 7 maps to slot 2; indexing m_ViewRaid with the
		// result assumes the pool built in CreateRaidBattle has at least that many entries.
		return data_idx % m_ListItemManager.GetItemNumWindow();
	}

	//----------------------------------------------------
	// リストの作成
	//----------------------------------------------------
	private void CreateRaidBattle( bool reset_scroll = false )
	{
		// スクロールの％を記録しておいて最後に再現
		float scroll_offset			= 0.0f;

		// Total rows in the list; rows outside the visible window are shown by the manager through
		// the callbacks as the list scrolls.
		int item_num				= m_HelperData.Count;

		if( !reset_scroll )
		{
			scroll_offset			= m_ListItemManager.GetMenuScroll().GetScrollOffset();

			// 上限、下限、表示サイズから％を計算
			float upper				= m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float lower				= m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float size				= m_ListItemManager.GetMenuScroll().GetListCameraSizeH();

			float scroll_height		= m_ListItemManager.GetCalcScrollHeight( item_num, 1, RAID_VIEW_HEIGHT, 1 ) - size;
			
			// E.g. upper 200 and lower 600 give 0.25; with a new scroll_height of 1150 the
			// restored offset is -287.5.
			scroll_offset			= ( upper / (upper + lower) ) * -scroll_height;
		}

		if( m_ViewRaid == null )
		{
			m_ViewRaid				= new List<ViewRaid>();
			// The pool holds only as many views as GetCalcViewItemNum gives for this row height
			// and view height, not one per helper.
			for( int i = 0; i < MenuListItemManager.GetCalcViewItemNum(1, RAID_VIEW_HEIGHT, SCROLL_VIEW_SIZE.y); i++ )
			{
				m_ViewRaid.Add( new ViewRaid() );
			}
		}
		else
		{
			// On a rebuild the existing views are destroyed, so HelperRaidSet recreates all of
			// their objects.
			foreach( ViewRaid data in m_ViewRaid )
			{
				data.Destroy();
			}
		}

		// 一箇所だけリスト描画
		if( m_ListItemManager == null )
		{
			// First build: the row callbacks are registered here, and they build rows from
			// m_ViewRaid rather than from the DrawObj passed in.
			m_ListItemManager		= new MenuListItemManager();
			m_ListItemManager.SetNotUseDrawObj(true);
			m_ListItemManager.SetTouchSEEnable(false);
			m_ListItemManager.Init( "HelperRaid", 1, new Vector2( 0.0f, RAID_VIEW_HEIGHT ), item_num, scroll_offset,
									SCROLL_OFFSET, SCROLL_VIEW_SIZE, null,
									HelperRaidSet, HelperRaidClear,
									false, 1 );
		}
		else
		{
			// タッチマネージャーの方にアイテムの情報とかの削除をする処理を追加
			for( int i = 0; i < MenuListItemManager.GetCalcViewItemNum(1, RAID_VIEW_HEIGHT, SCROLL_VIEW_SIZE.y); i++ )
			{
				// Clears each pool slot, removing its touch collision and destroying its objects,
				// before the manager is resized; passing i works because i modulo the window is i
				// itself.
				HelperRaidClear( null, i );
			}
			
			// Resizes the manager to the new count with the scroll offset computed above.
			m_ListItemManager.ItemResize( 1, new Vector2( 0.0f, RAID_VIEW_HEIGHT ), item_num, scroll_offset, SCROLL_OFFSET, SCROLL_VIEW_SIZE, 1 );
		}
	}

	//----------------------------------------------------
	// リストアイテムの作成
	//----------------------------------------------------
	private void HelperRaidSet( MenuListItemManager.DrawObj item, int request_data_index, bool init )
	{
		// Callback for one row: picks the helper entry and the pool slot, creates any missing
		// objects in the slot, then fills them from that entry.
		RaidStatusManager.HelperData	helper		= m_HelperData[ request_data_index ];

		int obj_idx									= GetChangeDataIdxToObjIdx( request_data_index );
		ViewRaid					view			= m_ViewRaid[ obj_idx ];

		// オブジェクトが無い場合はスプライト作成
		if( view.m_RootObj == null )
		{
			// The slot's root is created only when missing, e.g. after HelperRaidClear destroyed
			// it, and it is parented under the manager's item root.
			view.m_RootObj			= MenuSceneBase.InstantiateMenuSsSprite();
			view.m_RootObj.transform.parent		= m_ListItemManager.GetItemRoot().transform;
		}
		// Name and position are set on every call because the same slot is reused for different
		// data indexes.
		view.m_RootObj.name									= "ViewRaid_" + request_data_index;
		view.m_RootObj.transform.localPosition				= new Vector3( 0.0f, GetHeightOffset( request_data_index ), 0.0f );

		// The base sprite holds the row's background, and the icon sprites, texts and timer are
		// all parented to it.
		if( view.m_BaseSprite == null )
		{
			MenuSprite			ms		= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			ms.transform.parent			= view.m_RootObj.transform;
			ms.transform.localPosition	= Vector3.zero;
			view.m_BaseSprite			= ms;
		}
			
		if( view.m_CmnSprite == null )
		{
			// One sprite per SPRITE value below NUM, each hidden until a later step turns it on.
			view.m_CmnSprite			= new Dictionary<ViewRaid.SPRITE, MenuSprite>();
			int sprite_num				= (int)ViewRaid.SPRITE.NUM;

			for( int i = 0; i < sprite_num; ++i )
			{
				MenuSprite			ms				= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();	
				ms.transform.parent					= view.m_BaseSprite.transform;
				ms.transform.localPosition			= Vector3.zero;
				ms.SetRenderEnable( false );
				view.m_CmnSprite[ (ViewRaid.SPRITE)i ] = ms;
			}
		}

		if( view.m_CmnText == null )
		{
			// One text per TEXT value below NUM, hidden until SetText shows it.
			view.m_CmnText				= new Dictionary<ViewRaid.TEXT, MenuText>();
			int text_num				= (int)ViewRaid.TEXT.NUM;
			
			for( int i = 0; i < text_num; ++i )
			{
				MenuText			mt				= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				mt.transform.parent					= view.m_BaseSprite.transform;
				mt.transform.localPosition			= Vector3.zero;
				mt.SetRenderEnable( false );
				view.m_CmnText[ (ViewRaid.TEXT)i ]	= mt;
			}
		}

		MenuSprite		baseSprite		= view.m_BaseSprite;
		// A null animation name marks a freshly made sprite, so the animation and the rare or
		// normal frame (1 or 0) are set once per created sprite.
		if( baseSprite.GetAnimName() == null )
		{
			baseSprite.SetPlayAtStart( false );
			baseSprite.ChangeAnime( "ssa/Menu/Raid/assets/boss_list_anime_1_ssa", 1 );
			baseSprite.transform.localPosition		= new Vector3( -14.5f, 0.0f, 0.0f );

			if( helper.m_BossData.m_IsRare )
			{
				baseSprite.Stop( 1 );
			}
			else
			{
				baseSprite.Stop( 0 );
			}
		}

		// The name is the prefix, the zero-padded five-digit index, "_", and the time to the
		// millisecond, e.g. index 7 gives "RaidView_Col_00007_" followed by the time.
		baseSprite.CreateCollision( COL_RAID_VIEW + request_data_index.ToString("00000") + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") );
		// Row taps reach TouchViewRaidBegan and TouchViewRaidEnded through these handlers.
		baseSprite.m_TouchBeganProc		= TouchViewRaidBegan;
		baseSprite.m_TouchEndedProc		= TouchViewRaidEnded;
		baseSprite.SetRenderEnable( true );

		MenuSprite		joinIcon		= view.m_CmnSprite[ ViewRaid.SPRITE.JOIN ];
		if( joinIcon.GetAnimName() == null )
		{
			joinIcon.SetPlayAtStart( false );
			joinIcon.ChangeAnime( "ssa/Menu/Raid/assets/icon_join_anime_1_ssa", 1 );
			joinIcon.transform.localPosition		= new Vector3( 0.0f, 0.0f, -5.0f );
			joinIcon.transform.localScale			= new Vector3( 1.0f, 1.0f, 1.0f );
		}
		joinIcon.name					= ViewRaid.SPRITE.JOIN.ToString() + request_data_index;
		joinIcon.SetRenderEnable(true);

		// Joined requests show frame 10 of the join icon, others frame 20.
		if( helper.m_IsJoin )
		{
			joinIcon.Stop( 10 );
		}
		else
		{
			joinIcon.Stop( 20 );
		}

		MenuSprite		iconSprite		= view.m_CmnSprite[ ViewRaid.SPRITE.ICON ];
		if( iconSprite.GetAnimName() == null )
		{
			iconSprite.SetPlayAtStart( false );
			iconSprite.ChangeAnime( "ssa/Menu/Raid/assets/list_boss_img_anime_1_ssa", 1 );
			iconSprite.transform.localPosition		= new Vector3( -235.0f, -22.0f, -5.0f );
		}
		// The boss ID string picks the icon frame; an ID that is not a number makes int.Parse
		// throw.
		iconSprite.Stop( int.Parse( helper.m_BossData.m_BossID ) );
		iconSprite.name					= ViewRaid.SPRITE.ICON.ToString() + request_data_index;
		iconSprite.SetRenderEnable(true);

		MenuSprite		hpIcon			= view.m_CmnSprite[ ViewRaid.SPRITE.HP_BAR ];
		if( hpIcon.GetAnimName() == null )
		{
			hpIcon.SetPlayAtStart( false );
			hpIcon.ChangeAnime( "ssa/Menu/Raid/assets/boss_HP_anime_1_ssa", 1 );
			hpIcon.transform.localPosition			= new Vector3( 55.0f, -2.0f, -5.0f );
			hpIcon.transform.localScale				= new Vector3( 1.25f, 1.0f, 1.0f );
		}
		hpIcon.name						= ViewRaid.SPRITE.HP_BAR.ToString() + request_data_index;
		hpIcon.SetRenderEnable(true);

		// HP ratio times 300, truncated, picks the bar frame, e.g. 250 of 1000 gives frame 75.
		int				barIdx			= (int)( (float)helper.m_BossData.m_Hp / helper.m_BossData.m_MaxHp * 300.0f );
		// A living boss with very low HP would truncate to frame 0, so it is raised to 1 so the
		// bar never looks empty while HP remains.
		if( barIdx <= 0 && helper.m_BossData.m_Hp > 0 )
		{
			barIdx							= 1;
		}

		hpIcon.Stop( barIdx );

		string			disp_text		= string.Empty;

		// ユーザー名
		disp_text						= helper.m_UserName + StringTable.Instance.GetText( "menu_raid_help_from_user" );
		// The sender's name is followed by a suffix from the string table.
		SetText( request_data_index, ViewRaid.TEXT.FROM_USER, disp_text, new Vector3( -170.0f, 64.0f, -5.0f ), 11.0f, TextAnchor.MiddleLeft );

		// ボスの名前
		disp_text						= helper.m_BossData.m_Name;
		SetText( request_data_index, ViewRaid.TEXT.BOSS_NAME, disp_text, new Vector3( -165.0f, 25.0f, -5.0f ), 11.0f, TextAnchor.MiddleLeft );

		// ボスのレベル
		disp_text						= StringTable.Instance.GetText( "icon_thumb_level" );
		disp_text					   += helper.m_BossData.m_Lv;
		MenuText		bossLv			= SetText( request_data_index, ViewRaid.TEXT.BOSS_LEVEL, disp_text, new Vector3( 265.0f, 25.0f, -5.0f ), 11.0f, TextAnchor.MiddleRight );
		// 最大レベルに到達してたら色変え
		if( helper.m_BossData.m_Lv >= int.Parse( RaidTable.Get( helper.m_BossData.m_BossID ).max_level ) )
		{
			bossLv.SetColor( Color.yellow );
		}
		else
		{
			bossLv.SetColor( Color.white );
		}

		// ボスのHP
		disp_text						= StringTable.Instance.GetText( "menu_raid_boss_hp_header" );
		// Computed from the raw HP before the text is chosen, so the colour below still follows HP
		// even when the maximum label replaces the numbers.
		float			percen			= (float)helper.m_BossData.m_Hp / helper.m_BossData.m_MaxHp;
		disp_text						= disp_text + " " + helper.m_BossData.m_Hp + " / " + helper.m_BossData.m_MaxHp;
		// HP above 99999999 shows a fixed label instead of the "hp / max" numbers.
		if( helper.m_BossData.m_Hp > 99999999 )
		{
			disp_text						= StringTable.Instance.GetText( "menu_raid_boss_hp_maximum" );
		}
		MenuText		bossHp			= SetText( request_data_index, ViewRaid.TEXT.BOSS_HP, disp_text, new Vector3( 270.0f, -28.0f, -5.0f ), 11.0f, TextAnchor.MiddleRight );
		// 2つの確率で判定
		if( percen <= 0.25f )
		{
			bossHp.SetColor( Color.red );
		}
		else if( percen <= 0.50f )
		{
			bossHp.SetColor( Color.yellow );
		}
		else
		{
			bossHp.SetColor( Color.white );
		}

		// 残り時間
		if( view.m_RemainingTimer == null )
		{
			// The timer object is created once per slot and re-initialised with each row's end
			// time.
			GameObject		viewTimer		= RemainingTimer.InstantiateRemainingTimer();
			viewTimer.transform.parent		= view.m_BaseSprite.transform;
			viewTimer.transform.localPosition = new Vector3( 45.0f, -62.0f, -5.0f );
			view.m_RemainingTimer			= viewTimer.GetComponent<RemainingTimer>();
		}
		view.m_RemainingTimer.Init( helper.m_BossData.m_EndTime );
		view.m_RemainingTimer.gameObject.name			= view.m_RemainingTimer.GetType().Name + request_data_index;

		// Applied to the whole row after all children exist, so every part draws on the scroll
		// menu layer.
		MenuSceneBase.SetLayer( view.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true );
	}

	//----------------------------------------------------
	// リストアイテムのクリア
	//----------------------------------------------------
	private void HelperRaidClear( MenuListItemManager.DrawObj item, int request_data_index )
	{
		// The manager passes the row's DrawObj, which is not used; CreateRaidBattle calls this
		// with null and a slot number.
		ViewRaid			view		= m_ViewRaid[ GetChangeDataIdxToObjIdx( request_data_index ) ];

		// This removes the row's touch collision, by the padded and timestamped name its base sprite
		// was given, before its view is destroyed.
		if( view.m_BaseSprite != null )
		{
			TouchCollisionManager.Instance.Remove( view.m_BaseSprite.GetCollisionName() );
		}

		// ViewRaid.Destroy nulls every field, so the next HelperRaidSet for this slot rebuilds
		// everything.
		view.Destroy();
	}

	//----------------------------------------------------
	// テキストをセットして表示
	//----------------------------------------------------
	private MenuText SetText( int request_data_index, ViewRaid.TEXT text_type, string set_text, Vector3 pos, float char_size = 10.0f, TextAnchor anchor = TextAnchor.MiddleCenter )
	{
		// Needs the slot's text dictionary, so it may only be called after HelperRaidSet has
		// created it; the returned text lets callers set its colour.
		MenuText			mt		= m_ViewRaid[ GetChangeDataIdxToObjIdx( request_data_index ) ].m_CmnText[ text_type ];
		mt.name						= text_type.ToString() + request_data_index;
			mt.SetText( set_text );
			mt.transform.localPosition				= pos;
			mt.SetCharacterSize( char_size );
		mt.SetAnchor( anchor );
		mt.SetRenderEnable( true );

		return mt;
	}

	//----------------------------------------------------
	// 座標オフセットをリクエストデータ番号より計算
	//----------------------------------------------------
	private float GetHeightOffset( int request_data_index )
	{
		float		offset		= 0.0f;
		// Each row sits RAID_VIEW_HEIGHT below the previous one, starting from the top of the
		// scroll view, e.g. index 0 gives 185 and index 2 gives -195.
		offset					= -( request_data_index * RAID_VIEW_HEIGHT );
		offset					+= SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y / 2.0f;
		offset					-= 95.0f;		// メニューバー＋戻るボタンの分

		return offset;
	}

	//----------------------------------------------------
	// タッチイベント
	//----------------------------------------------------
	private void TouchViewRaidBegan( MenuSpriteBase sprite )
	{
		// スクロールアイテムマネージャが待受中か
		if( m_ListItemManager.GetMenuScroll().GetTouchState() != TouchScreen.TouchState.Began )
		{
			// Ignored unless the scroll manager is in the Began touch state, so drags do not
			// highlight rows.
			return;
		}

		// Taps count only in UPDATE, so a row cannot react while the dialog is open or the list is
		// loading.
		if( GetPhase() != (int)PHASE.UPDATE )
		{
			return;
		}

		// The row's parent is enlarged by 5% while pressed.
		sprite.transform.parent.transform.localScale		= new Vector3( 1.05f, 1.05f, 1.0f );

		// 当たり判定の場所を少し上に調整する
		string						colname		= sprite.GetCollisionName();
		TouchCollisionManager.CollisionInfo		info		= TouchCollisionManager.Instance.GetCollisionInfo( colname );
		Vector3									pos			= info.primitive.transform.localPosition;
		// The collision's y is scaled by a factor just under 1, moving it a little toward the
		// origin.
		pos.y					   *= 0.952381f;
		info.primitive.transform.localPosition	= pos;

		// 押したオブジェクトを前に持ってくる
		Vector3			spritePos		= sprite.transform.parent.transform.localPosition;
		// Pulling the row to z -50 draws it in front of its neighbours while pressed.
		spritePos.z						= -50.0f;
		sprite.transform.parent.transform.localPosition	= spritePos;
	}

	private void TouchViewRaidEnded( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		// 原版に戻す
		sprite.transform.parent.transform.localScale		= Vector3.one;
		// Refreshes the scroll's collisions after the press moved this row's collision.
		m_ListItemManager.GetMenuScroll().UpdateCollision();

		// 押したオブジェクトを後に戻す
		Vector3			spritePos		= sprite.transform.parent.transform.localPosition;
		spritePos.z						= 0.0f;
		sprite.transform.parent.transform.localPosition	= spritePos;

		if( GetPhase() != (int)PHASE.UPDATE )
		{
			return;
		}

		// Only a completed tap opens the dialog; other end states only undo the press.
		if( state == TouchScreen.TouchState.Ended )
		{
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

			if( m_HelpAtkDialog == null )
			{
				m_HelpAtkDialog		= HelpAtkDialog.Create( m_RootObj );
			}

			// The index comes from the collision name and is checked against the list, so a
			// missing or stale name opens nothing.
			int						btnIdx	= GetTouchBtnIdx();
			if( btnIdx >= 0 && btnIdx < m_HelperData.Count )
			{
				// Open puts the dialog in its Open state, so the DIALOG phase does not see it as
				// closed on its first frame.
				m_HelpAtkDialog.Open( m_HelperData[ btnIdx ] );

				SetPhase( (int)PHASE.DIALOG );
			}

		}
	}

	/**
	 * @brief	タッチしたアイテムのインデックスを取得
	 */
	private int GetTouchBtnIdx()
	{
		// Name of the item under the touch, as given by the scroll manager; the empty string means
		// nothing was touched.
		string			colName		= m_ListItemManager.GetMenuScroll().GetTouchItemName();
		int				idx			= -1;
		
		if( colName != string.Empty )
		{
			int			index		= colName.IndexOf( COL_RAID_VIEW );
			if( index != -1 )
			{
				// ファイルの名前の先頭から欲しいCOL_RAID_VIEWの位置がわかる。＋ちょうど5桁の数字
				idx						= int.Parse( colName.Substring( COL_RAID_VIEW.Length, 5 ) );
			}
		}
		
		return idx;
	}

	//--------------------------------------------------------------------------------------------------------------
	// ViewRaid構造体
	//--------------------------------------------------------------------------------------------------------------
	private class ViewRaid
	{
		public enum SPRITE
		{
			ICON = 0,
			JOIN,
			RARE,
			HP_BAR,

			NUM
		}

		public enum TEXT
		{
			FROM_USER = 0,
			BOSS_NAME,
			BOSS_LEVEL,
			BOSS_HP,

			NUM
		}

		public const string			COL_NAME	= "RaidCol";

		public GameObject 			m_RootObj;
		public MenuSprite 			m_BaseSprite;
		public Dictionary<SPRITE, MenuSprite>			m_CmnSprite;
		public Dictionary<TEXT, MenuText>				m_CmnText;
		public RemainingTimer		m_RemainingTimer;
		public int					m_RaidId;

		public ViewRaid() {}

		public void Clear(){}

		public void Destroy()
		{
			// Destroying the root also removes the sprites, texts and timer parented beneath it;
			// the later steps null the references so HelperRaidSet treats every part as missing.
			if( m_RootObj != null )
			{
				Object.Destroy( m_RootObj );
				m_RootObj			= null;
			}

			if( m_BaseSprite != null )
			{
				Object.Destroy( m_BaseSprite );
				m_BaseSprite		= null;
			}

			if( m_CmnSprite != null )
			{
				m_CmnSprite.Clear();
				m_CmnSprite			= null;
			}

			if( m_CmnText != null )
			{
				m_CmnText.Clear();
				m_CmnText			= null;
			}

			if( m_RemainingTimer != null )
			{
				Object.Destroy( m_RemainingTimer );
				m_RemainingTimer	= null;
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	// 残り時間表示用
	//--------------------------------------------------------------------------------------------------------------
	class RemainingTimer : MonoBehaviour
	{
		public MenuText				m_TimeText;
		private long				m_EndTime;
		private bool				m_IsNearEnd;

		public static GameObject InstantiateRemainingTimer( bool visible = true )
		{
			// Builds a bare object with this component and a right-anchored text child; the caller
			// parents and positions it.
			GameObject				obj		= new GameObject();

			RemainingTimer			viewTimer	= obj.AddComponent<RemainingTimer>();
			viewTimer.m_TimeText			= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			viewTimer.m_TimeText.transform.parent	= obj.transform;
			viewTimer.m_TimeText.SetCharacterSize( 10.0f );
			viewTimer.m_TimeText.SetAnchor( TextAnchor.MiddleRight );
			viewTimer.m_TimeText.transform.localPosition	= new Vector3( 78.0f, 0.0f, 0.0f );

			return obj;
		}

		/// <summary>
		/// Stores the end time, colours the text by whether little time is left, then calls Update
		/// once so the text is right at once.
		/// </summary>
		public void Init( long end_time )
		{
			m_EndTime		= end_time;

			if( m_TimeText != null )
			{
				m_IsNearEnd		= RaidInfomation.GetBossEscapeTimeIsFew( m_EndTime - GameTimer.GetNowTime() );
				m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor( m_IsNearEnd ) );
			}

			Update();
		}

		public void SetRenderEnable( bool enable )
		{
			if( m_TimeText != null )
			{
				m_TimeText.SetRenderEnable( enable );
			}
		}

		private void Update()
		{
			// Time left until the end, as GameTimer reports it; the colour changes only when the
			// near-end flag flips, while the text is rewritten every frame.
			long	now_time	= m_EndTime - GameTimer.GetNowTime();

			if( m_TimeText != null )
			{
				if( m_IsNearEnd == false && RaidInfomation.GetBossEscapeTimeIsFew( now_time ) )
				{
					m_IsNearEnd		= true;
					m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor( m_IsNearEnd ) );
				}
				else if( m_IsNearEnd == true && RaidInfomation.GetBossEscapeTimeIsFew( now_time ) == false )
				{
					m_IsNearEnd		= false;
					m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor( m_IsNearEnd ) );
				}

				m_TimeText.SetText( RaidInfomation.GetBossEscapeTimeStr( m_EndTime ) );
			}
		}
	}

	//--------------------------------------------------------------------------------------------------------------
	// 攻撃ダイアログ
	//--------------------------------------------------------------------------------------------------------------
	public class HelpAtkDialog : MonoBehaviour
	{
		public enum CloseEvent
		{
			None = 0,
			GoShop,
			GoBattle,
			GoBattleFull,
			UpdateList,
			GoHome,
		}
		
		/// <summary>
		/// Open and Close wait for the scale tween, Wait takes input, and the others run the
		/// checks; the list treats only None as closed.
		/// </summary>
		enum State
		{
			None = 0,
			Open,
			Wait,
			ConnectBossStatus,
			ConnectWait,
			CheckBattle,
			Error,
			RecoverConfirm,
			OwnItemCheck,
			DialogWait,
			BossEscape,
			BossDead,
			Close,
		}

		private const string		COLNAME_DIALOG_BTN_NORMAL	= "raid_help_btn_atk_normal";
		private const string		COLNAME_DIALOG_BTN_FULL		= "raid_help_btn_atk_full";
		private const string		COLNAME_DIALOG_BTN_ITEMATK	= "raid_help_btn_atk_item";
		private const string		COLNAME_DIALOG_BTN_CLOSE	= "raid_help_btn_atk_close";

		private const string		BTN_ATK						= "通常攻撃";
		private const string		BTN_ATK4					= "一斉攻撃";
		private const string		BTN_ATK8					= "８倍攻撃";
		/// <summary>
		/// Appended to a button label when the player cannot afford that attack.
		/// </summary>
		private const string		BTN_COSTOVER				= "_不足";

		private State				m_State;
		private CloseEvent			m_CloseEvent;
		private MenuSprite			m_Dialog;
		private MenuDialogBtn		m_AtkBtn;
		private MenuDialogBtn		m_AtkFullBtn;
		private MenuDialogBtn		m_AtkItemBtn;
		private MenuDialogBtn		m_CloseBtn;
		/// <summary>
		/// Created only when an attack item was found in Awake.
		/// </summary>
		private GameObject			m_AtkItemOwnNum;	// 使用するアイテムの所持数

		/// <summary>
		/// m_Timer counts up in the Open and Close states until it passes m_ChangeSec, which is
		/// also the length of the scale tweens.
		/// </summary>
		private float				m_Timer;
		private float				m_ChangeSec;

		/// <summary>
		/// Set by the buttons: 0 for help or item attacks, 1 for a normal attack, 3 for a full
		/// attack; CheckBattle compares it with stamina, and 3 yields GoBattleFull.
		/// </summary>
		private int					m_Cost;
		private RaidStatusManager.HelperData	m_HelperData;

		private MenuMessageDialog m_SubDialog;

		private RaidInfomation.BossInfoWindow		m_BossInfo;

		private RaidInfomation.BPRecoverDialog		m_BPRecoverDialog;

		private RaidInfomation.RaidScoreWindow		m_ScoreInfo;
		private RaidInfomation.EnergyWindow			m_EnergyInfo;
		private RaidInfomation.EnergyRecoverTimeWindow	m_RecoverInfo;

		private RaidInfomation.ConnectIcon			m_Connecting;

		private RaidInfomation.ItemAttackDialog		m_ItemAtkDialog;
		private RaidStatusManager.ItemData			m_AtkItemData;

		private MenuText			m_HelpName;
		private MenuSprite			m_JoinIcon;

		public static HelpAtkDialog Create( GameObject root )
		{
			// Parented under the given root; Unity calls Awake during AddComponent on an active
			// object, so the dialog is fully built when this returns.
			GameObject				obj		= new GameObject( "HelpAtkDialog" );
				obj.transform.parent		= root.transform;
				obj.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f );
		
			HelpAtkDialog			dialog	= obj.AddComponent< HelpAtkDialog >();

			return dialog;
		}

		/// <summary>
		/// Builds every part of the dialog once and ends with it hidden; Open shows it and fills it
		/// for one help request.
		/// </summary>
		void Awake()
		{
			m_State					= State.None;

			m_Timer					= 0.0f;
			m_ChangeSec				= 0.15f;

			// ここではワンタップ攻撃を使う
			m_AtkItemData			= RaidStatusManager.GetRaidItemFromType( "attack" );

			m_SubDialog					= MenuSceneBase.InstantiateMessageDialog(gameObject, "HelpSubDialog").GetComponent<MenuMessageDialog>();
			m_SubDialog.transform.Translate( 0.0f, 0.0f, 100.0f );

			// 通信アイコン
			m_Connecting				= RaidInfomation.ConnectIcon.Create( gameObject );
			m_Connecting.transform.localPosition	= new Vector3( 0.0f, 0.0f, -995.0f );
			m_Connecting.SetActive( false );

			m_Dialog				= MenuSceneBase.InstantiateMenuSsSprite( gameObject ).GetComponent<MenuSprite>();
			m_Dialog.transform.localPosition	= new Vector3( 0.0f, 0.0f, -300.0f );
			m_Dialog.ChangeAnime( "ssa/Dialog/assets/dialog_win_L_ssa", 1 );

			// ラインを引く
			MenuSprite			line	= MenuSceneBase.InstantiateMenuSsSprite( m_Dialog.gameObject ).GetComponent<MenuSprite>();
			line.transform.localPosition		= new Vector3( 0.0f, 315.0f, -10.0f );
			line.ChangeAnime( "ssa/Dialog/assets/index_line_anime_1_ssa", 1 );

			// ヘルプの名前
			m_HelpName				= MenuSceneBase.InstantiateMenuText( line.gameObject ).GetComponent<MenuText>();
			m_HelpName.transform.localPosition	= new Vector3( 0.0f, 0.0f, -10.0f );
			m_HelpName.SetAlignment( TextAlignment.Center );
			m_HelpName.SetAnchor( TextAnchor.MiddleCenter );
			m_HelpName.SetCharacterSize( 13.0f );
			m_HelpName.SetText( string.Empty );

			// ヘルプ参加中アイコン
			m_JoinIcon				= MenuSceneBase.InstantiateMenuSsSprite( m_Dialog.gameObject ).GetComponent<MenuSprite>();
			m_JoinIcon.transform.localPosition			= new Vector3( 25.0f, 25.0f, -10.0f );
			m_JoinIcon.SetPlayAtStart( false );
			m_JoinIcon.ChangeAnime( "ssa/Menu/Raid/assets/icon_join_anime_1_ssa", 1 );

			// 通常攻撃
			m_AtkBtn				= new MenuDialogBtn( "DialogBtnL", m_Dialog.gameObject, true, false );
			m_AtkBtn.CreateCollision( COLNAME_DIALOG_BTN_NORMAL );
			m_AtkBtn.SetBeganCallbackFunc( TouchBeganProc_Dialog );
			m_AtkBtn.SetDecideCallbackFunc( TouchEndedProc_Dialog );
			m_AtkBtn.SetPosition( new Vector3( -180.0f, -300.0f, -10.0f ) );
			m_AtkBtn.SetText( StringTable.Instance.GetText( "menu_raid_help_atk_normal" ) );
			m_AtkBtn.Obj.transform.localScale	= new Vector3( 0.9f, 0.9f, 1.0f );

			// 全力攻撃
			m_AtkFullBtn				= new MenuDialogBtn( "DialogBtnR", m_Dialog.gameObject, true, false );
			m_AtkFullBtn.CreateCollision( COLNAME_DIALOG_BTN_FULL );
			m_AtkFullBtn.SetBeganCallbackFunc( TouchBeganProc_Dialog );
			m_AtkFullBtn.SetDecideCallbackFunc( TouchEndedProc_Dialog );
			m_AtkFullBtn.SetPosition( new Vector3( 0.0f, -300.0f, -10.0f ) );
			m_AtkFullBtn.SetText( StringTable.Instance.GetText( "menu_raid_help_atk_full" ) );
			m_AtkFullBtn.Obj.transform.localScale	= new Vector3( 0.9f, 0.9f, 1.0f );

			// 指定数攻撃
			m_AtkItemBtn				= new MenuDialogBtn( "DialogBtnItem", m_Dialog.gameObject, true, false );
			m_AtkItemBtn.CreateCollision( COLNAME_DIALOG_BTN_ITEMATK );
			m_AtkItemBtn.SetBeganCallbackFunc( TouchBeganProc_Dialog );
			m_AtkItemBtn.SetDecideCallbackFunc( TouchEndedProc_Dialog );
			m_AtkItemBtn.SetPosition( new Vector3( 180.0f, -300.0f, -10.0f ) );
			m_AtkItemBtn.SetText( BTN_ATK8 );
			m_AtkItemBtn.Obj.transform.localScale	= new Vector3( 0.9f, 0.9f, 1.0f );

			if( m_AtkItemData != null )
			{
				// アイテムの所持数
				m_AtkItemOwnNum				= new GameObject("AtkItemOwnNum");
				m_AtkItemOwnNum.transform.parent		= m_Dialog.transform;
				m_AtkItemOwnNum.transform.localPosition	= new Vector3( 180.0f, -358.0f, -5.0f );

				string		ownItemStr		= "のこり{0}個";
				// The count is clamped to 9999, e.g. 12000 shows as 9999; it is read only here, so
				// it is not refreshed later.
				int			ownItemNum		= UserHasItemManager.GetItemNum( m_AtkItemData.m_ItemID );
				// 最大9999
				if( ownItemNum > 9999 )
				{
					ownItemNum						= 9999;
				}
				MenuText	ownItem			= MenuSceneBase.InstantiateMenuText( m_AtkItemOwnNum ).GetComponent<MenuText>();
				ownItem.transform.localPosition		= new Vector3( 0.0f, 0.0f, 0.0f );
				ownItem.SetAlignment( TextAlignment.Center );
				ownItem.SetAnchor( TextAnchor.MiddleCenter );
				ownItem.SetCharacterSize( 10.0f );
				ownItem.SetText( string.Format( ownItemStr, ownItemNum ) );
				
				MenuSprite	ownItemCount	= MenuSceneBase.InstantiateMenuSsSprite( m_AtkItemOwnNum ).GetComponent<MenuSprite>();
				ownItemCount.transform.localPosition	= new Vector3( 0.0f, 0.0f, 2.0f );
				ownItemCount.ChangeAnime( "ssa/Menu/Raid/assets/boss_mess_count_ssa", 1 );

				m_AtkItemOwnNum.transform.localScale	= new Vector3( 0.9f, 0.9f, 1.0f );
			}

			// The three attack button collisions are shrunk to 80% of their size.
			string[]				atkCols		= { COLNAME_DIALOG_BTN_FULL, COLNAME_DIALOG_BTN_NORMAL, COLNAME_DIALOG_BTN_ITEMATK };
			for( int i = 0; i < 3; i++ )
			{
				Vector2				size		= TouchCollisionManager.Instance.GetSize( atkCols[i] );
				TouchCollisionManager.Instance.SetSize( atkCols[i], size * 0.8f );
			}

			// 閉じるボタン
			m_CloseBtn				= new MenuDialogBtn( "CloseBtn", m_Dialog.gameObject, true, false );
			m_CloseBtn.CreateCollision( COLNAME_DIALOG_BTN_CLOSE );
			m_CloseBtn.SetDecideCallbackFunc( TouchEndedProc_Dialog );
			m_CloseBtn.SetPosition( new Vector3( 250.0f, 400.0f, -10.0f ) );
			m_CloseBtn.SetText( "×" );

			m_ScoreInfo				= RaidInfomation.RaidScoreWindow.Create( m_Dialog.gameObject, RaidInfomation.ScoreView.Dialog );
			m_ScoreInfo.transform.localPosition				= new Vector3( 0.0f, -30.0f, -10.0f );

			m_EnergyInfo			= RaidInfomation.EnergyWindow.Create( m_Dialog.gameObject );
			m_EnergyInfo.transform.localPosition			= new Vector3( 0.0f, -90.0f, -10.0f );

			m_RecoverInfo			= RaidInfomation.EnergyRecoverTimeWindow.Create( m_Dialog.gameObject );
			m_RecoverInfo.transform.localPosition			= new Vector3( 0.0f, -150.0f, -10.0f );


			m_Dialog.gameObject.SetActive( false );

		}

		/// <summary>
		/// Runs every frame; states without a case, such as ConnectWait, Error, BossEscape and
		/// BossDead, wait for a callback to change them.
		/// </summary>
		void Update()
		{
			switch( m_State )
			{
				case State.Open:
					m_Timer			+= Time.deltaTime;

					// Waiting for the open tween before Wait keeps the buttons off until the
					// dialog is fully scaled in.
					if( m_Timer > m_ChangeSec )
					{
						SetState( State.Wait );
					}
					break;

				case State.Wait:
					// Labels are refreshed every frame, so the shortage suffix follows changes in
					// stamina and item count.
					UpdateButton();
					break;

				case State.Close:
					m_Timer			+= Time.deltaTime;

					if( m_Timer > m_ChangeSec )
					{
						// Hidden only after the close tween; None is what IsClose reports.
						m_Dialog.gameObject.SetActive( false );

						SetState( State.None );
					}
					break;

				// ボスのステータスの確認
				case State.ConnectBossStatus:
					// Switching to ConnectWait first makes this case send one request only; the
					// boss is looked up by its room ID.
					SetState( State.ConnectWait );
					m_Connecting.SetActive( true );

					new ConnectGetRaidBossStatus( this, m_HelperData.m_BossData.m_RoomID,
						delegate( ConnectBase connect, ResponseData response ){

							m_Connecting.SetActive( false );

							// 成功したか失敗したか
							if( response.result )
							{
								SetState( State.CheckBattle );
							}
							else
							{
								SetState( State.Error );
								m_SubDialog.PlaySE();
								m_SubDialog.UseBG();

								// エラーメッセージに応じて処理を行う
								if( response.error_code == "153_RAID_END" )	// レイド終了時
								{
									// 終了メッセージが引っかかったら強制送還
									m_SubDialog.Disp( string.Empty, StringTable.Instance.GetText("dialog_event_finish_gohome"), MenuMessageDialog.Type.Ok,
													 delegate( bool isYes ){
														m_CloseEvent		= CloseEvent.GoHome;
														Close();
													});
								} 
								else if( response.error_code == "150_RAID_BOSS_CRUSH" )	// 倒された
								{
									m_SubDialog.Disp( string.Empty, StringTable.Instance.GetText("menu_raid_boss_already_dead"), MenuMessageDialog.Type.Ok,
													 delegate( bool isYes ){
														m_CloseEvent		= CloseEvent.UpdateList;
														Close();
													});
								}
								else if( response.error_code == "151_RAID_BOSS_ESCAPE" )	// 逃げられた
								{
									m_SubDialog.Disp( string.Empty, ResponseData.GetErrorText( "151_RAID_BOSS_ESCAPE" ), MenuMessageDialog.Type.Ok,
													 delegate( bool isYes ){
														m_CloseEvent		= CloseEvent.UpdateList;
														Close();
													});
								}
								else
								{
									m_SubDialog.Disp( string.Empty, response.error, MenuMessageDialog.Type.Ok,
													 delegate( bool isYes ){
														SetState( State.Wait );
													});
								}
							}
						} );
					break;

				// 攻撃できるかの確認
				case State.CheckBattle:
					// コストのぶんのスタミナがあるかどうか。
					if( m_Cost <= UserStatusManager.GetUserStamina() )
					{
						Close();

						if( m_Cost == 3 )
						{
							m_CloseEvent		= CloseEvent.GoBattleFull;
						}
						else
						{
							m_CloseEvent		= CloseEvent.GoBattle;
						}

						// The raid parameters for this boss and level give the stage ID, and the
						// room ID becomes the mission ID.
						M_raid_boss_param			raidParam		= RaidParamTable.Get( m_HelperData.m_BossData.m_BossID, m_HelperData.m_BossData.m_Lv.ToString() );
						
						RaidStatusManager.Battle.m_RaidBossLv							= m_HelperData.m_BossData.m_Lv;

						BattleSetting.instance.m_StageId		= int.Parse( raidParam.stage_id );
						BattleSetting.instance.m_MissionId		= int.Parse( m_HelperData.m_BossData.m_RoomID );
					}
					else
					{
						// リカバリーダイアログを表示
						if( m_BPRecoverDialog == null )
						{
							m_BPRecoverDialog		= RaidInfomation.BPRecoverDialog.Create( gameObject );
						}
						
						m_BPRecoverDialog.SetBossData( m_HelperData.m_BossData );
						// The recover dialog offers the item variant when the player owns energy
						// items, otherwise the cube variant.
						if(UserHasItemManager.GetItemNum(ItemTable.ItemID.ENERGY) > 0 ){
							m_BPRecoverDialog.OpenDialogWindow( RaidInfomation.BPRecoverDialog.Dialog.RecoverItem, 0.2f );
						} else {
							m_BPRecoverDialog.OpenDialogWindow( RaidInfomation.BPRecoverDialog.Dialog.RecoverCube, 0.2f );
						}
						
						SetState( State.RecoverConfirm );
					}
					break;

				case State.RecoverConfirm:
					if( m_BPRecoverDialog.IsClose() )
					{
						// The shop choice closes with GoShop, a boss that escaped or was beaten in
						// the meantime ends in UpdateList, and anything else returns to Wait.
						switch( m_BPRecoverDialog.GetCloseEvent() )
						{
							// ショップ開く
							case RaidInfomation.BPRecoverDialog.CloseEvent.GoShop:
								m_CloseEvent		= CloseEvent.GoShop;
								Close();
								break;

							// ボスに逃げられた
							case RaidInfomation.BPRecoverDialog.CloseEvent.BossEscape:
								SetState( State.BossEscape );

								m_SubDialog.UseBG();
								m_SubDialog.Disp( string.Empty, ResponseData.GetErrorText("151_RAID_BOSS_ESCAPE"), MenuMessageDialog.Type.Ok,
												 delegate( bool isYes ){
													m_CloseEvent		= CloseEvent.UpdateList;
													Close();
												} );
								break;

							// ボスに倒された
							case RaidInfomation.BPRecoverDialog.CloseEvent.BossDead:
								SetState( State.BossDead );

								m_SubDialog.UseBG();
								m_SubDialog.Disp( string.Empty, StringTable.Instance.GetText("menu_raid_boss_already_dead"), MenuMessageDialog.Type.Ok,
												 delegate( bool isYes ){
													m_CloseEvent		= CloseEvent.UpdateList;
													Close();
												} );
								break;

							default:
								SetState( State.Wait );
								break;
						}
					}
					break;

				case State.OwnItemCheck:
					// Switching to DialogWait first keeps this case from opening the item dialog
					// twice.
					SetState( State.DialogWait );

					if( m_ItemAtkDialog == null )
					{
						m_ItemAtkDialog		= RaidInfomation.ItemAttackDialog.Create( gameObject );
					}

					RaidStatusManager.ItemData		item	= RaidStatusManager.Battle.m_UseItem;

					// The item dialog is opened for the item stored in m_UseItem by the item
					// button handler.
					m_ItemAtkDialog.OpenDialogWindow( item.m_ItemID, 0.2f );
					break;

				case State.DialogWait:
					
					if( m_ItemAtkDialog != null && m_ItemAtkDialog.IsClose() )
					{
						RaidInfomation.ItemAttackDialog.CloseEvent		ret		= m_ItemAtkDialog.GetCloseEvent();
						switch( ret )
						{
							case RaidInfomation.ItemAttackDialog.CloseEvent.GoBattle:
								// Confirming goes on to the boss check with cost 0, so the stamina
								// check passes for any non-negative stamina.
								SetState( State.ConnectBossStatus );
								break;

							default:
								SetState( State.Wait );
								break;
						}
					}
					break;
			}
		}

		//----------------------------------------------------------------------------
		// 表示する前の処理
		//----------------------------------------------------------------------------
		public void Open( RaidStatusManager.HelperData helper )
		{
			m_Dialog.gameObject.SetActive( true );
			m_Dialog.transform.localScale		= new Vector3( 1.0f, 1.0f, 1.0f );

			if( m_BossInfo != null )
			{
				// The boss info window is replaced on every Open so it shows the newly chosen
				// boss.
				Destroy( m_BossInfo.gameObject );
				m_BossInfo		= null;
			}

			m_HelperData		= helper;
			m_BossInfo			= RaidInfomation.BossInfoWindow.Create( m_Dialog.gameObject, helper.m_BossData, RaidInfomation.BossInfoWindow.Type.DIALOG_ICON );
			m_BossInfo.transform.localPosition		= new Vector3( 0.0f, 159.0f, -10.0f );

			// ヘルプ攻撃が可能ならヘルプ攻撃ボタンに
			if( m_HelperData.m_IsEnableHelpAtk == false )
			{
				m_AtkBtn.SetText( StringTable.Instance.GetText( "menu_raid_help_atk_normal" ) );
			}
			else
			{
				m_AtkBtn.SetText( StringTable.Instance.GetText( "menu_raid_help_atk_help" ) );
			}

			if( m_HelperData.m_IsJoin )
			{
				// The dialog's join icon uses frames 1 and 0, unlike the list row's 10 and 20.
				m_JoinIcon.Stop( 1 );
			}
			else
			{
				m_JoinIcon.Stop( 0 );
			}

			// ヘルプ様の名前
			m_HelpName.SetText( m_HelperData.m_UserName + StringTable.Instance.GetText( "menu_raid_help_from_user" ) );

			// Labels are set before the dialog becomes visible, so it opens with correct shortage
			// suffixes.
			UpdateButton();

			// Scale is reset to zero and tweened back to full over m_ChangeSec, matching the Open
			// state's wait.
			m_Dialog.transform.localScale		= new Vector3( 0.0f, 0.0f, 1.0f );
			iTween.ScaleTo( m_Dialog.gameObject, iTween.Hash( 
					"x", 1.0f,
					"y", 1.0f,
					"easeType", iTween.EaseType.easeOutCubic, 
					"loopType", "none", 
					"time", m_ChangeSec ) );

			m_Timer					= 0.0f;
			SetState( State.Open );
		}

		//----------------------------------------------------------------------------
		// 閉じる セット
		//----------------------------------------------------------------------------
		public void Close()
		{
			// Only starts the shrink; the Close case in Update hides the object and reports the
			// dialog closed.
			iTween.ScaleTo( m_Dialog.gameObject, iTween.Hash( "x",		0f,
		                                                  "y",		0.0f,
		                                                  "easeType", iTween.EaseType.easeOutCubic, 
		                                                  "loopType", "none", 
		                                                  "time", m_ChangeSec ) );

			m_Timer					= 0.0f;
			SetState( State.Close );
		}

		//----------------------------------------------------------------------------
		// タッチイベント
		//----------------------------------------------------------------------------
		private void TouchBeganProc_Dialog( MenuSpriteBase sprite )
		{
			// Presses count only in Wait, matching SetState, which enables the buttons only there.
			if( m_State != State.Wait )
			{
				return;
			}

			MenuDialogBtn[]		dialogBtn	= { m_AtkBtn, m_AtkFullBtn, m_AtkItemBtn };
			// 他を奥に
			for( int i = 0; i < dialogBtn.Length; ++i )
			{
				// Every attack button is reset to depth 0 before the pressed one is moved 5 units
				// forward, so one button is raised at a time.
				Vector3			spritePos		= dialogBtn[i].Obj.transform.localPosition;
				spritePos.z						= 0.0f;
				dialogBtn[i].Obj.transform.localPosition	= spritePos;
			}

			// 手前に
			sprite.transform.parent.Translate( 0.0f, 0.0f, -5.0f );
		}

		//----------------------------------------------------------------------------
		// 攻撃モード
		//----------------------------------------------------------------------------
		private void TouchEndedProc_Dialog( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Only completed taps act; other end states do nothing.
			if( state != TouchScreen.TouchState.Ended )
			{
				return;
			}

			string			name		= sprite.GetCollisionName();

			switch( name )
			{
				case COLNAME_DIALOG_BTN_CLOSE:
					Close();
					break;
				
				case COLNAME_DIALOG_BTN_ITEMATK:
					// An item attack costs no stamina and needs an attack item; without one an
					// error message is shown and the dialog returns to Wait.
					m_Cost					= 0;
					BattleSetting.instance.m_MissionCost		= m_Cost;
					RaidStatusManager.SetAttackType( RaidStatusManager.ATK_TYPE.ITEM_ATK );

					// 攻撃アイテムを取得
					RaidStatusManager.Battle.m_UseItem	= RaidStatusManager.GetRaidItemFromType( "attack" );
					if( RaidStatusManager.Battle.m_UseItem == null )
					{
						SetState( State.Error );

						m_SubDialog.UseBG();
						m_SubDialog.Disp( string.Empty, "アイテムが存在しません", MenuMessageDialog.Type.Ok,
										 delegate( bool isYes ){
											SetState( State.Wait );
										} );
					}
					else
					{
						SetState( State.OwnItemCheck );
					}
					break;

				default:
					// A normal attack costs 1, or 0 as an assist when the request allows help
					// attacks; any other name here is the full attack, which costs 3.
					if( name == COLNAME_DIALOG_BTN_NORMAL )
					{
						if( m_HelperData.m_IsEnableHelpAtk == false )
						{
							m_Cost				= 1;
							RaidStatusManager.SetAttackType( RaidStatusManager.ATK_TYPE.NORMAL );
						}
						else
						{
							m_Cost				= 0;
							RaidStatusManager.SetAttackType( RaidStatusManager.ATK_TYPE.ASSIST );
						}
					}
					else
					{
						m_Cost				= 3;
						RaidStatusManager.SetAttackType( RaidStatusManager.ATK_TYPE.FULL );

					}
					// The cost is passed to BattleSetting before the boss check, so the battle
					// sees the same cost that CheckBattle tests.
					BattleSetting.instance.m_MissionCost		= m_Cost;
					
					SetState( State.ConnectBossStatus );
					break;
			}
		}

		//----------------------------------------------------------------------------
		// ステート変更
		//----------------------------------------------------------------------------
		private void SetState( State st )
		{
			// Buttons are enabled only in Wait, so input is blocked during tweens, requests and
			// sub-dialogs.
			m_State					= st;

			switch( m_State )
			{
				case State.Wait:
					m_AtkBtn.SetEnable( true );
					m_AtkFullBtn.SetEnable( true );
					m_AtkItemBtn.SetEnable( true );
					m_CloseBtn.SetEnable( true );
					break;

				default:
					m_AtkBtn.SetEnable( false );
					m_AtkFullBtn.SetEnable( false );
					m_AtkItemBtn.SetEnable( false );
					m_CloseBtn.SetEnable( false );
					break;
			}
		}

		//----------------------------------------------------------------------------
		/*!
			@brief		閉じた時のイベントを取得
			@retval		閉じた時のイベント
		*/
		//----------------------------------------------------------------------------
		public CloseEvent GetCloseEvent()
		{
			return m_CloseEvent;
		}

		//----------------------------------------------------------------------------
		// 終了状態になっているかどうか
		//----------------------------------------------------------------------------
		public bool IsClose()
		{
			// Also true before the first Open, since Awake starts in None.
			return ( m_State == State.None );
		}

		//----------------------------------------------------------------------------
		// ボタンの表示
		//----------------------------------------------------------------------------
		private void UpdateButton()
		{
			string			str			= string.Empty;
			// Read once and used for both the normal and the full button labels.
			int				stamina		= UserStatusManager.GetUserStamina();
			
			// ヘルプならば必要BPは0
			// ヘルプ要請されている場合は通常攻撃をヘルプ攻撃に
			if( m_HelperData != null )
			{
				// A normal attack costs 1, so stamina below 1 adds the shortage suffix; with help
				// attacks enabled the label set in Open is kept.
				if( m_HelperData.m_IsEnableHelpAtk == false )
				{
					if( stamina < 1 )
					{
						str						= BTN_ATK + BTN_COSTOVER;
					}
					else
					{
						str						= BTN_ATK;
					}
					
					if( str != m_AtkBtn.GetBtnName() )
					{
						m_AtkBtn.SetText( str );
					}
				}
			}
			
			// The full attack costs 3, so stamina below 3 adds the shortage suffix.
			if( stamina < 3 )
			{
				str						= BTN_ATK4 + BTN_COSTOVER;
			}
			else
			{
				str						= BTN_ATK4;
			}
			
			// SetText runs only when the label differs, which avoids rewriting the buttons every
			// frame.
			if( str != m_AtkFullBtn.GetBtnName() )
			{
				m_AtkFullBtn.SetText( str );
			}
			
			// 所持数表示
			if( m_AtkItemData != null )
			{
				// An item count of zero or less marks the item button as short.
				if( UserHasItemManager.GetItemNum( m_AtkItemData.m_ItemID ) <= 0 )
				{
					str						= BTN_ATK8 + BTN_COSTOVER;
				}
				else
				{
					str						= BTN_ATK8;
				}
				
				if( str != m_AtkItemBtn.GetBtnName() )
				{
					m_AtkItemBtn.SetText( str );
				}
			}
		}	
	}

	//--------------------------------------------------------------------------------------------------------------
	// フェーズ
	//--------------------------------------------------------------------------------------------------------------
	private enum PHASE
	{
		/// <summary>
		/// Values are cast to int for SetPhase and GetPhase; the Update switch handles only some of
		/// them, and phases without a case, such as ERROR, idle until a callback moves on.
		/// </summary>
		CONNECT_GET_LIST = 0,
		CONNECT_GET_LIST_WAIT,
		ZERO_HELP,
		IN,
		INIT_LIST,
		UPDATE,
		ERROR,
		OUT,
		DIALOG,
		EXIT,
	}
}
