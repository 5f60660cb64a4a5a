/*
 * Runs the pilot menu state that moves between four screens: the pilot list, a list for choosing
 * the pilot to promote, the promotion screen and the dog tag list. Each screen is a nested
 * PhaseBase object, and Update builds, drives and destroys them one at a time. When a phase object
 * reports finished, the state moves to whatever m_NextPhase holds. The phase objects write back
 * into the state's shared fields: the selected pilot, the per-list scroll offsets, the status-view
 * flags and the next phase or menu state. The promotion screen checks level, money and dog tags,
 * asks for confirmation and loads textures and voice. It then sends the promote request, plays the
 * rarity-up animation and offers to continue or exit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パイロット-進化.
/// </summary>
internal class MenuStatePilot_Evolution : MenuStateBase
{
	/// <summary>
	/// Collision names given to the two tab sprites; the touch handlers compare GetCollisionName
	/// against them to tell the tabs apart.
	/// </summary>
	private const string COL_BTN_LIST = "col_pilot_list";	// 一覧タブボタン.
	private const string COL_BTN_EVOL = "col_pilot_evol";	// 進化タブボタン.

	// フェーズ.
	private enum Phase
	{
		/// <summary>
		/// The order matters: ProcReturnBtn finds the previous phase by subtracting one, so
		/// EvolMain-1 is SelectEvolPilot and DogtagList-1 is EvolMain. Reordering these members
		/// changes where the return button leads.
		/// </summary>
		In,
		PilotList,		// パイロット一覧.
		SelectEvolPilot,// 進化するパイロット選択.
		EvolMain,		// 進化.
		DogtagList,		// ドッグタグ一覧.
		Out,
		ReturnPhase,
		Fade,
		End,
		None,
	};

	private GameObject m_Root;
	/// <summary>
	/// Menu state to switch to once the End phase runs. It stays None unless the return button or
	/// the promotion result's exit button sets it.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;
	/// <summary>
	/// Set by whatever starts a phase exit. A phase's END step fills in EvolMain if it is still
	/// None, and Update resets it to None after every switch.
	/// </summary>
	private Phase m_NextPhase;

	private MenuSprite m_TabBase;
	private MenuSprite m_TabList;
	private MenuSprite m_TabEvol;
	/// <summary>
	/// Set true by the list phases 0.3 seconds after they slide in. Cleared as soon as a tab switch
	/// starts, so a second tap cannot start another switch while the current phase slides out.
	/// </summary>
	private bool m_TabEnable;
	private bool m_TabListActive;	// 一覧タブ選択状態.
	private bool m_TabEvolActive;	// 進化タブ選択状態.

	/// <summary>
	/// Pilot shared between phases. Phase_EvolMain.Init reads its pilot_id, rarity and level
	/// without a null check, so it must be set before EvolMain starts. A tab switch sets it to
	/// null.
	/// </summary>
	private T_user_has_pilot		m_SelectPilotData = new T_user_has_pilot();	// 進化対象パイロットデータ.

	/// <summary>
	/// The single live phase object; Update creates a new one on each phase's first frame and
	/// destroys it when it finishes.
	/// </summary>
	private PhaseBase m_PhaseObj;

	// ショートヘルプ用.
	private ShortHelp m_Help;
	/// <summary>
	/// Mirrors whether a list's detail or status view is open; both tab touch handlers return early
	/// while it is true.
	/// </summary>
	private bool m_IsViewStatus;

	/// <summary>
	/// True when EvolMain was entered from the list's status view. ProcReturnBtn then fades back to
	/// PilotList, and Phase_PilotList.Init reopens the detail view and clears the flag.
	/// </summary>
	private bool m_PrevIsStatus;

	/// <summary>
	/// Wait length for the Fade phase. Init starts it at StateChangeSec, and ProcReturnBtn sets it
	/// to 0.15 before fading.
	/// </summary>
	private float m_OutSec;

	/// <summary>
	/// Scroll offsets remembered per list. The SELECT steps record them each frame and Init passes
	/// them back, so switching tabs returns each list to where it was. The In phase zeroes both.
	/// </summary>
	private float m_PilotListScrollY = 0f;
	private float m_SelectPilotScrollY = 0f;

	public MenuStatePilot_Evolution( MenuSceneMain parent ) : base( parent )
	{
	}

	/// <summary>
	/// Builds the state's root, the tab bar and the short help. It then enters the In phase, and
	/// Update takes over from the next frame.
	/// </summary>
	public override void Init()
	{
		m_OutSec = StateChangeSec;
		m_IsViewStatus = false;

		// Enables rendering of the parent scene's return object, so the return button that leads
		// to ProcReturnBtn is drawn.
		m_ParentScene.SetReturnObjRenderEnable(true);

		m_Root = new GameObject( "State_PilotEvolution" );
		
		// タブはここで作る.
		
		m_TabBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_TabBase.transform.parent = m_Root.transform;
		m_TabBase.transform.localPosition = new Vector3(-320,225,-50);
		m_TabBase.ChangeAnime("ssa/Menu/List/assets/button_bg_anime_1_ssa",1);
		
		m_TabList = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_TabList.transform.parent = m_TabBase.transform;
		m_TabList.transform.localPosition = new Vector3(220,0,-5);
		m_TabList.ChangeAnime("ssa/Dialog/assets/cmn_button_s_list_ssa",1);
		m_TabList.SetPlayAtStart(false);
		m_TabList.CreateCollision(COL_BTN_LIST);
		// Starting poses match what the PilotList phase sets on its first frame: list tab held at
		// frame 13, promotion tab at frame 19.
		m_TabList.Stop(13);
		// Both tabs share one pair of handlers, which use the collision name to tell which tab was
		// touched.
		m_TabList.m_TouchBeganProc = this.TouchBeganProc;
		m_TabList.m_TouchEndedProc = this.TouchEndedProc;

		m_TabEvol = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_TabEvol.transform.parent = m_TabBase.transform;
		m_TabEvol.transform.localPosition = new Vector3(420,0,-5);
		m_TabEvol.SetPlayAtStart(false);
		m_TabEvol.ChangeAnime("ssa/Dialog/assets/cmn_button_s_shoukaku_ssa",1);
		m_TabEvol.CreateCollision(COL_BTN_EVOL);
		m_TabEvol.Stop(19);
		m_TabEvol.m_TouchBeganProc = this.TouchBeganProc;
		m_TabEvol.m_TouchEndedProc = this.TouchEndedProc;

		// ショートヘルプ.
		m_Help = ShortHelp.Create(m_Root);
		m_Help.SetYPos(300);
		m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_004"));
		m_Help.SetVisible(false);

		// Only marks the phase; the In case in Update then moves straight on to PilotList.
		this.SetPhase( (int)Phase.In );
		m_NextState = MenuSceneMain.MenuState.None;

		TextBlinkTimer.Init(true);
		
		// Slides the whole root in from the left.
		this.ListItemIn(m_Root, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, -1f);
	}

	/// <summary>
	/// Handles the scene's return button according to the current phase; In, Out, Fade,
	/// ReturnPhase, End and None ignore it.
	/// </summary>
	public override void ProcReturnBtn()
	{
		switch( (Phase)this.GetPhase() )
		{
		case Phase.PilotList:
		case Phase.SelectEvolPilot:
			// From either list the state itself leaves, heading for the scene's back state once
			// the Out phase ends.
			this.StateOut();
			m_NextState = m_ParentScene.GetBackState();
			break;
		case Phase.EvolMain:
		case Phase.DogtagList:
			// ステータスビュー開いてから進化タブに戻った場合は一覧タブへ誘導する.
			if( this.GetPhase() == (int)Phase.EvolMain && m_PrevIsStatus )
			{
				// ページフェード.
				m_NextPhase = Phase.PilotList;
				// Path taken after the list's status view opened EvolMain: a short 0.15 second
				// menu fade, after which the Fade phase destroys EvolMain and opens PilotList.
				m_OutSec = 0.15f;
				m_ParentScene.MenuFadeOut(m_OutSec,0);
				this.SetPhase((int)Phase.Fade);
			}
			else
			{
				// Otherwise the previous enum member is the target. Example: from DogtagList (5)
				// the target is EvolMain (4). The current phase slides out, and ReturnPhase waits
				// for it to finish.
				m_NextPhase = (Phase)(this.GetPhase()-1);
				m_PhaseObj.PhaseOut();
				this.SetPhase( (int)Phase.ReturnPhase );
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Per-frame driver. It advances the shared text blink timer and then runs the current phase.
	/// </summary>
	public override void Update()
	{
		TextBlinkTimer.UpdateTimer();
		
		
		switch( (Phase)this.GetPhase() )
		{
		// Entering PilotList with both scroll offsets at zero means every visit to this state
		// starts both lists at the top.
		case Phase.In:
			this.SetPhase( (int)Phase.PilotList );
			m_PilotListScrollY = 0;
			m_SelectPilotScrollY = 0;
			break;
		// For the four screen phases, the first frame sets the tab poses, title and help text and
		// creates the matching phase object. Later frames update that object until it reports
		// finished, then switch to m_NextPhase.
		case Phase.PilotList:
		case Phase.SelectEvolPilot:
		case Phase.EvolMain:
		case Phase.DogtagList:
			{
				// 初期化.
				if( this.IsInitPhase() )
				{
					// タブの表示を設定する.
					switch( (Phase)this.GetPhase() )
					{
					case Phase.PilotList:
						{
							m_TabEvol.Stop(19);
							m_TabList.Stop(13);
							
							StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PILOT );
							
							// ショートヘルプ　進化タブ
							m_Help.SetVisible(true);
							m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_004"));
							
							// フェーズ遷移
							m_PhaseObj = new Phase_PilotList();
						}
						break;
					case Phase.SelectEvolPilot:
						{
							m_TabEvol.Stop(13);
							m_TabList.Stop(19);
							
							StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PILOT_EVOLUTION );

							// ショートヘルプ　一覧タブ
							m_Help.SetVisible(true);
							m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_005"));
							
							// フェーズ遷移
							m_PhaseObj = new Phase_SelectPilot();
						}
						break;
					case Phase.EvolMain:
						StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PILOT_EVOLUTION );
						
						m_Help.SetVisible(false);
						
						// フェーズ遷移
						m_PhaseObj = new Phase_EvolMain();
						break;
					case Phase.DogtagList:
						StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.DOGTAG );

						m_Help.SetVisible(false);
						
						// フェーズ遷移
						m_PhaseObj = new Phase_DogtagList();
						break;
					default:
						break;
					}

					// The tab bar is shown only on the two list screens; the promotion and dog tag
					// screens hide it.
					if( this.GetPhase()==(int)Phase.PilotList ||this.GetPhase()==(int)Phase.SelectEvolPilot )
					{
						m_TabBase.gameObject.SetActive(true);
					}
					else
					{
						m_TabBase.gameObject.SetActive(false);
					}
					
					// m_NextPhase is reset after Init, so only choices made while the phase runs
					// decide where it goes next.
					m_PhaseObj.Init(this);
					m_NextPhase = Phase.None;
				}
				else
				{
					// The phase object keeps running through its own OUT sub-phase after PhaseOut.
					// It reports finished only from END, so the switch happens after the
					// slide-out.
					m_PhaseObj.Update();
					
					// フェーズが終了次の更新でフェーズ移行.
					if( m_PhaseObj.IsFinish() )
					{
						m_PhaseObj.Destroy();
						m_PhaseObj = null;
						
						SetPhase( (int)m_NextPhase );
						m_NextPhase = Phase.None;
					}
				}
			}
			break;
		// Entered after ProcReturnBtn has already called PhaseOut. It keeps updating the exiting
		// phase until it finishes, without the first-frame setup of the screen phases.
		case Phase.ReturnPhase:
			m_PhaseObj.Update();
			
			// フェーズが終了次の更新でフェーズ移行.
			if( m_PhaseObj.IsFinish() )
			{
				m_PhaseObj.Destroy();
				m_PhaseObj = null;
				
				SetPhase( (int)m_NextPhase );
				m_NextPhase = Phase.None;
			}
			break;
		// Waits for the menu fade started in ProcReturnBtn. It then discards the phase object
		// without calling PhaseOut, since the screen is already faded.
		case Phase.Fade:
			if( this.GetPhaseSec() > m_OutSec )
			{
				m_PhaseObj.Destroy();
				m_PhaseObj = null;

				SetPhase( (int)m_NextPhase );
				m_NextPhase = Phase.None;
			}
			break;
		// Waits for the slide-out that StateOut started before ending the state.
		case Phase.Out:
			if( this.GetPhaseSec() > StateChangeSec )
			{
				this.SetPhase( (int)Phase.End );
			}
			break;
		case Phase.End:
			{
				// 次のステートに遷移.
				if( m_NextState != MenuSceneMain.MenuState.None )
				{
					// The remembered sort history is cleared only when actually moving to another
					// menu state.
					GameData.ClearLastSortList();
					this.ReqChangeState( m_NextState );
				}

				// ステート終了.
				this.SetFinishState(true);
				// None has no case in the switch, so Update does nothing more after the state
				// finishes.
				this.SetPhase( (int)Phase.None );
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Starts leaving the whole state: hides help, slides the root out to the left and waits in the
	/// Out phase.
	/// </summary>
	public override void StateOut()
	{
		m_Help.SetVisible(false);
		this.ListItemOut(m_Root, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, false, -1f);
		this.SetPhase( (int)Phase.Out );
	}

	/// <summary>
	/// Destroys any live phase object first, so it can save its list settings, and then the root.
	/// The tabs and the help bar are children of the root.
	/// </summary>
	public override void Destroy()
	{
		if( m_PhaseObj != null )
		{
			m_PhaseObj.Destroy();
			m_PhaseObj = null;
		}
		
		GameObject.Destroy(m_Root);
		m_Root = null;
	}

	/// <summary>
	/// ボタン有効化制御.
	/// </summary>
	/// <param name="flg"></param>
	public void SetButtonEnable( bool flg )
	{
		// Turns on or off the circle menu and the parent scene's buttons together. While they are
		// disabled, the help text's scrolling is paused.
		CircleMenu.Instance.SetEnable( flg );
		m_ParentScene.SetButtonEnable( flg );
		m_Help.SetScrollPause( !flg );
	}

	/// <summary>
	/// Press feedback for the tabs, ignored while a status view is open or tabs are disabled. Only
	/// the tab that leads to the other screen animates: the list tab in SelectEvolPilot and the
	/// promotion tab in PilotList.
	/// </summary>
	private void TouchBeganProc( MenuSpriteBase sprite )
	{
		if( m_IsViewStatus )
		{
			return;
		}

		if( !m_TabEnable )
		{
			return;
		}

		string col_name = sprite.GetCollisionName();
		switch( col_name )
		{
		case COL_BTN_LIST:
			{
				if( this.GetPhase() == (int)Phase.SelectEvolPilot )
				{
					SetSelectTabBtnAnim(true, true);
				}
			}
			break;
		case COL_BTN_EVOL:
			{
				if( this.GetPhase() == (int)Phase.PilotList )
				{
					SetSelectTabBtnAnim(false, true);
				}
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Completes a tab switch only when the touch ended normally on a tab that was pressed in this
	/// phase. Any other release plays the tab's release animation instead.
	/// </summary>
	private void TouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if( m_IsViewStatus )
		{
			return;
		}

		if( !m_TabEnable )
		{
			return;
		}

		string col_name = sprite.GetCollisionName();
		switch( col_name )
		{
		case COL_BTN_LIST:	// 一覧タブ.
			{
				if( this.GetPhase() == (int)Phase.SelectEvolPilot )
				{
					if( state == TouchScreen.TouchState.Ended &&
					    m_TabListActive )
					{
						SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

						// Example: with m_TabEvolActive false, this call plays the promotion tab's
						// frames 0 to 9 and leaves its flag false.
						SetSelectTabBtnAnim(false, false);

						// Starts the slide-out. The next phase is preset, so the exiting phase's
						// END keeps it, and the selected pilot is cleared.
						m_NextPhase = Phase.PilotList;
						m_PhaseObj.PhaseOut();
						m_SelectPilotData = null;

						// Blocks further tab taps until the next list phase has finished sliding
						// in.
						m_TabEnable = false;
						LogManager.AddLog(LogFormat.ResultsPointId("71", string.Empty));
					}
					else
					{
						SetSelectTabBtnAnim(true, false);
					}
				}
			}
			break;
		case COL_BTN_EVOL:	// 進化タブ.
			{
				if( this.GetPhase() == (int)Phase.PilotList )
				{
					if( state == TouchScreen.TouchState.Ended &&
					    m_TabEvolActive )
					{
						SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

						SetSelectTabBtnAnim(true, false);

						m_NextPhase = Phase.SelectEvolPilot;
						m_PhaseObj.PhaseOut();
						m_SelectPilotData = null;

						m_TabEnable = false;
						LogManager.AddLog(LogFormat.ResultsPointId("72", string.Empty));
					}
					else
					{
						SetSelectTabBtnAnim(false, false);
					}
				}
			}
			break;
		default:
			break;
		}
	}



	//-----------------------------------
	// タブボタン.

	/// <summary>
	/// タブボタンのアニメさせる
	/// </summary>
	/// <param name="is_list_tab">True if is_list_tab.</param>
	/// <param name="active">アクティブにするか.</param>
	private void SetSelectTabBtnAnim(bool is_list_tab, bool active)
	{
		// Animates one tab and records its pressed flag. The previous flag decides which frames
		// play. Example: pressing when inactive plays 10 to 13. Releasing after a press plays 13
		// to 19. Releasing when never pressed plays 0 to 9.
		MenuSprite mtab = is_list_tab? m_TabList : m_TabEvol;
		bool is_kickanim = is_list_tab? m_TabListActive : m_TabEvolActive;
		
		if( is_list_tab )
		{
			m_TabListActive = active;
		}
		else
		{
			m_TabEvolActive = active;
		}
		
		if( active )
		{
			if( !is_kickanim )
			{
				mtab.Play(10, 13);
			}
		}
		else
		{
			if( is_kickanim )
			{
				mtab.Play(13, 19);
			}
			else
			{
				mtab.Play(0, 9);
			}
		}
	}
	
	

	/// <summary>
	/// Called by both list phases whenever a pilot icon is chosen, to record that press in the log.
	/// </summary>
	public void AddLogPressPilotIcon()
	{
		LogManager.AddLog(LogFormat.ResultsPointId("70", string.Empty));
	}
	
	
	////////////////////////////////////////////////
	// フェーズ基底クラス.
	public abstract class PhaseBase
	{
		/// <summary>
		/// Root of the phase's objects, parented under the state's root, and the owning state. Each
		/// phase reads and writes the owning state's private fields directly.
		/// </summary>
		public GameObject m_Root;
		public MenuStatePilot_Evolution m_Parent;
		public bool m_IsFinish = false;
		
		/// <summary>
		/// The owning state calls Init once, then Update each frame until IsFinish is true, then
		/// Destroy. PhaseOut starts the exit animation that leads to finishing.
		/// </summary>
		public abstract void Init ( MenuStatePilot_Evolution parent );
		public abstract void Update ();
		public abstract void Destroy();
		public abstract void PhaseOut();
		
		public bool IsFinish()
		{
			return m_IsFinish;
		}
		
		public GameObject GetObj()
		{
			return m_Root;
		}
	}

	
	////////////////////////////////////////////////
	// 表示フェーズ.
	public class Phase_PilotList : PhaseBase
	{
		// 一覧対象初期化用.
		const int TYPE_NUM = 4;
	
		// 画面構成.
		GameObject			m_Main;
		
		/// <summary>
		/// IN_STATUS is used only when returning from the promotion screen that was opened from the
		/// status view; it reopens that pilot's detail view.
		/// </summary>
		enum SubPhase
		{
			IN = 0,
			SELECT,		// 選択.
			SORT,		// ソート.
			OUT,
			IN_STATUS,
			END,
			NONE,
		};
		
		SubPhase			m_PhaseSub;
		
		// フェーズ開始時間.
		float m_StartTime = -1.0f;
		MenuListPilot m_MenuListPilot;
		SortDialog			m_SortDialog;

		// ボタン群.
		MenuListButton			m_MenuListBtn;


		/// <summary>
		/// Builds the owned-pilot list with the remembered sort, display mode and scroll offset,
		/// plus the sort dialog and list buttons. It then starts the 0.3 second IN wait.
		/// </summary>
		public override void Init ( MenuStatePilot_Evolution parent )
		{
			m_StartTime = -1.0f;
			m_Parent = parent;
			
			m_Root = new GameObject( "Phase_PilotList" );
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// リストを作る.
			m_Main = new GameObject( "_Main" );
			m_Main.transform.parent = m_Root.transform;
			m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			//*************************************************************.
			
			// パイロット一覧を作成.
			
			// ソートタイプ.
			if( m_Parent.m_PrevIsStatus )
			{
				// Consumes the flag here so that only one return to this list reopens the detail
				// view.
				m_PhaseSub = SubPhase.IN_STATUS;
				m_Parent.m_PrevIsStatus = false;
			}
			else
			{
				m_PhaseSub = SubPhase.IN;
			}
			
			// An invalid saved sort falls back to the default for the pilot view.
			GameDefine.SORT_RULE last_sort = GameData.GetLastSort();
			if( !SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, last_sort) )
			{
				// ソートが不正な値なら初期化.
				last_sort = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.PILOT);
			}
			// 最終ソートルールの設定
			List < GameDefine.SORT_RULE > sortList = GameData.GetLastSortList();
			// The last entry of the sort history wins when valid. Otherwise the fallback sort is
			// added to the history, so the history is never left without a usable rule.
			if(sortList.Count > 0 && SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, sortList[sortList.Count-1]))
			{
				last_sort = sortList[sortList.Count-1];
			}
			else
			{
				GameData.InsertLastSortList(last_sort);
			}
			
			bool last_is_icon_list = GameData.GetLastIsIconList();
			
			// Every pilot is selectable here; the list's own detail view handles taps through
			// SelectItemCallback.
			m_MenuListPilot = new MenuListPilot( m_Parent.m_ParentScene );
			m_MenuListPilot.m_IsSelectableProc = this.IsSelectableProc;
			m_MenuListPilot.Init(m_Parent.m_ParentScene, m_Parent.m_PilotListScrollY, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -140.0f), new Vector2(640.0f, 650.0f), SelectItemCallback, last_sort, false, false, last_is_icon_list, 0);	
			m_MenuListPilot.SetItemNumEnable(true);
			m_MenuListPilot.SetListPhase(MenuListItem.PHASE.PILOT);
			// ボタンの設定
			m_MenuListPilot.SetStatusPersonalBtnEnable(true);
			
			// 他の画面から遷移して来た場合ステートにデータを保持しているのでリストに適用
			if(sortList.Count > 1)
			{
				// Replays the sort history from the newest entry down to index 0, skipping rules
				// invalid for pilots. Example: history [A, B, C] sorts by C, then B, then A, and
				// last_sort ends as A. If no entry is valid it stays NONE.
				int max = sortList.Count - 1;
				//最初は表示されているので詰める
				GameDefine.SORT_RULE lastRules = GameDefine.SORT_RULE.NONE;
				for(int i = max; i >= 0; --i)
				{
					if(SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, sortList[i]))
					{
						m_MenuListPilot.DataListSort(sortList[i]);
						lastRules = sortList[i];
					}
				}
				
				m_MenuListPilot.UpdateDrawItemList(true);
				last_sort = lastRules;
			}
			
			// 既にステータスを確認しているユニットのIDがある場合はそのステータス終了地点へ移動を反映
			if(m_Parent.m_SelectPilotData != null)
			{
				// ステータス終了地点へ移動とする場合はスクロール位置のみを変更
				int id = m_MenuListPilot.GetDataIdx(int.Parse(m_Parent.m_SelectPilotData.pilot_id));
				
				// リスト内にデータが無いので先頭地点へ移動
				if(id == -1)id = 0;
				
				// Scrolls to the previously chosen pilot, or to index 0 if it is not in the list.
				// The value is the item position negated and clamped between the scroll end and 0.
				// Example: position 300 with end -1200 gives -300; position 2000 gives -1200.
				float energy = m_MenuListPilot.GetListItemManager().GetItemViewScrollPos(id);
				energy = Mathf.Min(0.0f, Mathf.Max(m_MenuListPilot.GetMenuScroll().GetScrollEndOffset(), -energy));
				m_MenuListPilot.GetMenuScroll().SetScrollOffset(energy);
				
				// 再描画
				m_MenuListPilot.UpdateDrawItemList(true);
			}
			
			// The list items are moved under _Main, so the root's slide-in and slide-out carry
			// them along.
			m_MenuListPilot.GetItemRoot().transform.parent = m_Main.transform;
			m_Parent.ListItemIn(m_Root, 1, MenuStateBase.DIR.LEFT, 0.014f, false, false, -1f);
			
			//ソートダイアログ
			m_SortDialog = new SortDialog();
			m_SortDialog.Init(SortDialog.SORT_VIEW.PILOT, last_sort);
			
			// ボタンを作る
			m_MenuListBtn = new MenuListButton();
			m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, last_is_icon_list);
			m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
			m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
			m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
			m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
			
			//ボタン表示
			m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(last_sort));
			
			// Start of the IN wait, measured in real time since startup.
			m_StartTime = Time.realtimeSinceStartup;
		}
		
		public override void Update ()
		{
			// ステータス表示中か.
			m_Parent.m_IsViewStatus = m_MenuListPilot.IsViewDetail();

			// Sub-phase step. Only SELECT lets the list take input; SORT hands input to the sort
			// dialog until OK is pressed.
			switch( m_PhaseSub )
			{
			case SubPhase.IN:
				// After 0.3 seconds the tabs accept touches and the list starts taking input.
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					// タブ有効.
					m_Parent.m_TabEnable = true;

					m_PhaseSub = SubPhase.SELECT;
				}
				break;
			// Opens the detail view for the pilot kept from the promotion screen at once, with
			// zero delay, and skips the 0.3 second IN wait.
			case SubPhase.IN_STATUS:
				// ステータスイン.
				m_MenuListPilot.SetDetailIn(int.Parse(m_Parent.m_SelectPilotData.pilot_id), 0.0f);
				m_PhaseSub = SubPhase.SELECT;
				break;
			case SubPhase.SELECT:
				// ソートや選択処理をここでさせる.
				m_MenuListPilot.ListUpdate();
				// Records the scroll offset each frame so Init can restore it the next time this
				// list is built.
				m_Parent.m_PilotListScrollY = m_MenuListPilot.GetMenuScroll().GetScrollOffset();
				break;
			// Each rule picked in the dialog re-sorts the list, updates the button text and is
			// added to the sort history. The dialog's pick is reset to NONE so the same rule is
			// not applied twice.
			case SubPhase.SORT:
				// ソート中.
				GameDefine.SORT_RULE rule = m_SortDialog.GetSelectSort();
				if(rule != GameDefine.SORT_RULE.NONE)
				{
					// ソートを行う
					m_MenuListPilot.DataListSort(rule);
					
					// 描画リストを更新
					m_MenuListPilot.UpdateDrawItemList(true);
					
					//ボタン更新
					m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(rule));
					
					// ソートリセット
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
					
					// ソートの足跡を残す
					GameData.InsertLastSortList(rule);
				}
				else if(m_SortDialog.GetOK())
				{
					m_Parent.SetButtonEnable(true);
					m_SortDialog.SetOut();
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
			// Waits out the 0.3 second slide-out started by PhaseOut.
			case SubPhase.OUT:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					m_PhaseSub = SubPhase.END;
				}
				break;
			// Defaults to the promotion screen when nothing else was chosen. Saves the sort and
			// display mode before reporting finished.
			case SubPhase.END:
				// 次のフェーズへ遷移.
				if( m_Parent.m_NextPhase == Phase.None )
				{
					// NOTE:一覧で見ていたキャラが進化タブに表示されるようにしたい為ここで設定.
					m_Parent.m_NextPhase = Phase.EvolMain;
				}

				// 表示リストを残す
				GameData.SetLastSort(m_MenuListPilot.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListPilot.GetIsIconList());

				m_IsFinish = true;
				break;
			default:
				break;
			}
			
			
			
			// ステータス更新.
			{
				// m_IsViewStatus was set from IsViewDetail at the top of this Update, so a
				// difference here means the detail view opened or closed during this frame's list
				// update. Buttons are disabled while it is open and re-enabled when it closes.
				bool is_view_status = m_MenuListPilot.IsViewDetail();
				if( m_Parent.m_IsViewStatus != is_view_status )
				{
					if( is_view_status )
					{
						m_Parent.SetButtonEnable(false);
					}
					else
					{
						m_Parent.SetButtonEnable(true);
						
						StatusViewBase status_view = m_MenuListPilot.GetStatusView();
						if(status_view != null)
						{
							// If the closed status view asked for the promotion state, that pilot
							// becomes the selection. The phase then goes straight to END with
							// EvolMain as the next phase, without a slide-out.
							if( status_view.GetNextState() == MenuSceneMain.MenuState.Pilot_Evolution )
							{
								m_Parent.m_SelectPilotData = UserHasPilotManager.Get( status_view.GetID() );
								
								if( m_Parent.m_SelectPilotData != null )
								{
									// ステータス画面から遷移したときの処理.
									// キャラ一覧を表示するときは進化タブ.
									m_Parent.m_PrevIsStatus = true;

									// ステータス画面で所持パイロットの変更がなかった場合でもタイミングによっては何故か切り替わる状態で表示されるため
									// ここで強制的に正しい状態にする（VisualTest：F015
									// 進化のタブに遷移する前の元々の状態（２番目のタブ）に戻さないと、所持パイロット一覧画面から「進化する」を行った場合に
									// 進化タブを１度タップしないと進化タブとならない
									m_Parent.m_TabEvol.Stop(13);
									m_Parent.m_TabList.Stop(19);
									m_Parent.m_NextPhase = MenuStatePilot_Evolution.Phase.EvolMain;
									m_PhaseSub = SubPhase.END;
								}
							}
						}
					}
				}
				
				m_Parent.m_IsViewStatus = is_view_status;
			}
		}
		
		/// <summary>
		/// Slides the list out to the right and restarts the timer for the OUT wait.
		/// </summary>
		public override void PhaseOut()
		{
			m_Parent.ListItemOut(m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f, false, false, false, -1f);
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.OUT;
		}
		
		/// <summary>
		/// Saves the sort and display mode again before tearing down the list, the sort dialog and
		/// the buttons.
		/// </summary>
		public override void Destroy()
		{
			// NOTE:選択状態保存.
			GameData.SetLastSort(m_MenuListPilot.GetLastSort());
			GameData.SetLastIsIconList(m_MenuListPilot.GetIsIconList());
			
			m_MenuListPilot.Destroy();
			GameObject.Destroy( m_Root );
			m_Root = null;

			m_SortDialog.Destroy();
			m_MenuListBtn.Destroy();
		}

		/// <summary>
		/// Converts the tapped item into a pilot record only to get its id, then opens that pilot's
		/// detail view after 0.1 seconds.
		/// </summary>
		private void SelectItemCallback(DrawItem item)
		{
			// 一覧から選択　情報を送る
			T_user_has_pilot user_unit = new T_user_has_pilot();
			DrawItem.ConvertDrawItemToArg(item, ref user_unit);
			
			// 詳細フェードイン.
			m_MenuListPilot.SetDetailIn(int.Parse(user_unit.pilot_id), 0.1f);

			m_Parent.AddLogPressPilotIcon();
		}
		
		/// <summary>
		/// 選択可能か.
		/// </summary>
		/// <returns>The selectable proc.</returns>
		/// <param name="pilot">Pilot.</param>
		private DrawItem.SELECTABLE IsSelectableProc( DrawItem pilot )
		{
			// Always CAN, so every owned pilot can be tapped in this list.
			return DrawItem.SELECTABLE.CAN;
		}
		
	
		//---------------------------
		// タブボタン群.
		
		// リタブリートタブ
		private void ListSwitchBeganProc( MenuSpriteBase sprite )
		{
			// Button index 2 is the one bound to SWITCH in Init; it plays its press frames.
			m_MenuListBtn.m_Btn[2].Play(10, 15);
		}
		private void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_MenuListBtn.m_Btn[2].Play(0, 5);
			
			// 詳細表示中.
			if( m_MenuListPilot.IsViewDetail() )
			{
				return;
			}
			
			// The display-mode switch takes effect only while the list is in SELECT and the touch
			// ended normally, never during sorting or the slide animations.
			if( m_PhaseSub == SubPhase.SELECT &&
			    state == TouchScreen.TouchState.Ended )
			{
				m_MenuListBtn.SetSwitchAnim();

				m_MenuListPilot.ListSwitch();
			}
		}
	
		// ソートタブ
		private void ListSortBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[1].Play(10, 15);
		}
		private void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_MenuListBtn.m_Btn[1].Play(0, 5);
			
			// 詳細表示中.
			if( m_MenuListPilot.IsViewDetail() )
			{
				return;
			}
			
			// Opening the sort dialog disables the shared buttons. The SORT step re-enables them
			// when the dialog reports OK.
			if( m_PhaseSub == SubPhase.SELECT &&
			    state == TouchScreen.TouchState.Ended )
			{
				m_Parent.SetButtonEnable(false);
				m_SortDialog.SetIn(true);
				m_PhaseSub = SubPhase.SORT;
			}
		}
	}
	
	////////////////////////////////////////////////
	// 表示フェーズ.
	public class Phase_SelectPilot : PhaseBase
	{
		// 一覧対象初期化用.
		const int TYPE_NUM = 4;
		
		// 画面構成.
		GameObject			m_Main;
		
		enum SubPhase
		{
			IN = 0,
			SELECT,		// 選択.
			SORT,		// ソート.
			OUT,
			END,
			NONE,
		};
		
		SubPhase			m_PhaseSub;
		
		// フェーズ開始時間.
		float m_StartTime = -1.0f;
		MenuListPilot m_MenuListPilot;
		SortDialog			m_SortDialog;
		
		// ボタン群.
		MenuListButton			m_MenuListBtn;

		/// <summary>
		/// Same construction as the pilot list, but the list hides some pilots (IsInvisibleProc),
		/// marks those already in a party and orders them by SortPriorityProc. A chosen pilot
		/// becomes the promotion target.
		/// </summary>
		public override void Init ( MenuStatePilot_Evolution parent )
		{
			m_StartTime = -1.0f;
			m_Parent = parent;
			
			m_Root = new GameObject( "Phase_SelectPilot" );
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// リストを作る.
			m_Main = new GameObject( "_Main" );
			m_Main.transform.parent = m_Root.transform;
			m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			//*************************************************************.
			// パイロット一覧を作成.

			m_PhaseSub = SubPhase.IN;
			
			GameDefine.SORT_RULE last_sort = GameData.GetLastSort();
			if( !SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, last_sort) )
			{
				// ソートが不正な値なら初期化.
				last_sort = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.PILOT);
			}
			
			// 最終ソートルールの設定
			List < GameDefine.SORT_RULE > sortList = GameData.GetLastSortList();
			if(sortList.Count > 0 && SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, sortList[sortList.Count-1]))
			{
				last_sort = sortList[sortList.Count-1];
			}
			else
			{
				GameData.InsertLastSortList(last_sort);
			}
			
			bool last_is_icon_list = GameData.GetLastIsIconList();
			
			m_MenuListPilot = new MenuListPilot( m_Parent.m_ParentScene );
			m_MenuListPilot.m_IsSelectableProc = this.IsSelectableProc;
			// Both hooks are set before Init, so they apply when the list is first built.
			m_MenuListPilot.m_IsInvisibleProc = this.IsInvisibleProc;
			m_MenuListPilot.SetSortPriorityProc(this.SortPriorityProc);
			m_MenuListPilot.Init(m_Parent.m_ParentScene, m_Parent.m_SelectPilotScrollY, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -140.0f), new Vector2(640.0f, 650.0f), SelectItemCallback, last_sort, false, false, last_is_icon_list, 0);	
			m_MenuListPilot.SetListPhase(MenuListItem.PHASE.PILOT);
			
			
			// 他の画面から遷移して来た場合ステートにデータを保持しているのでリストに適用
			if(sortList.Count > 1)
			{
				int max = sortList.Count - 1;
				//最初は表示されているので詰める
				GameDefine.SORT_RULE lastRules = GameDefine.SORT_RULE.NONE;
				for(int i = max; i >= 0; --i)
				{
					if(SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PILOT, sortList[i]))
					{
						m_MenuListPilot.DataListSort(sortList[i]);
						lastRules = sortList[i];
					}
				}
				
				m_MenuListPilot.UpdateDrawItemList(true);
				last_sort = lastRules;
			}
			
			// 既にステータスを確認しているユニットのIDがある場合はそのステータス終了地点へ移動を反映
			if(m_Parent.m_SelectPilotData != null)
			{
				// ステータス終了地点へ移動とする場合はスクロール位置のみを変更
				int id = m_MenuListPilot.GetDataIdx(int.Parse(m_Parent.m_SelectPilotData.pilot_id));
				
				// リスト内にデータが無いので先頭地点へ移動
				if(id == -1)id = 0;
				
				float energy = m_MenuListPilot.GetListItemManager().GetItemViewScrollPos(id);
				energy = Mathf.Min(0.0f, Mathf.Max(m_MenuListPilot.GetMenuScroll().GetScrollEndOffset(), -energy));
				m_MenuListPilot.GetMenuScroll().SetScrollOffset(energy);
				
				// 再描画
				m_MenuListPilot.UpdateDrawItemList(true);
			}
			
			m_MenuListPilot.GetItemRoot().transform.parent = m_Main.transform;
			m_Parent.ListItemIn(m_Root, 1, MenuStateBase.DIR.LEFT, 0.014f, false, false, -1f);
			
			//ソートダイアログ
			m_SortDialog = new SortDialog();
			m_SortDialog.Init(SortDialog.SORT_VIEW.PILOT, last_sort);
			
			// ボタンを作る
			m_MenuListBtn = new MenuListButton();
			m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, last_is_icon_list);
			m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
			m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
			m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
			m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
			
			//ボタン表示
			m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(last_sort));
			
			m_StartTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// Sub-phases work as in the pilot list. After the switch, the shared buttons are
		/// re-evaluated every frame.
		/// </summary>
		public override void Update ()
		{
			switch( m_PhaseSub )
			{
			case SubPhase.IN:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					// タブ有効.
					m_Parent.m_TabEnable = true;

					m_PhaseSub = SubPhase.SELECT;
				}
				break;
			case SubPhase.SELECT:
				// ソートや選択処理をここでさせる.
				m_MenuListPilot.ListUpdate();
				m_Parent.m_SelectPilotScrollY = m_MenuListPilot.GetMenuScroll().GetScrollOffset();
				break;
			case SubPhase.SORT:
				// ソート中.
				GameDefine.SORT_RULE rule = m_SortDialog.GetSelectSort();
				if(rule != GameDefine.SORT_RULE.NONE)
				{
					// ソートを行う
					m_MenuListPilot.DataListSort(rule);
					
					// 描画リストを更新
					m_MenuListPilot.UpdateDrawItemList(true);
					
					//ボタン更新
					m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(rule));
					
					// ソートリセット
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
					
					// ソートの足跡を残す
					GameData.InsertLastSortList(rule);
				}
				else if(m_SortDialog.GetOK())
				{
					m_Parent.SetButtonEnable(true);
					m_SortDialog.SetOut();
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
			case SubPhase.OUT:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					m_PhaseSub = SubPhase.END;
				}
				break;
			case SubPhase.END:
				// 次のフェーズへ遷移.
				if( m_Parent.m_NextPhase == Phase.None )
				{
					// A pilot picked in this list leaves m_NextPhase None, so this default sends
					// it to the promotion screen.
					m_Parent.m_NextPhase = Phase.EvolMain;
				}
				// 所持なしなら保存しない
				if( m_MenuListPilot.GetDataNum() > 0 )
				{
					GameData.SetLastSort(m_MenuListPilot.GetLastSort());
					GameData.SetLastIsIconList(m_MenuListPilot.GetIsIconList());
				}
				m_IsFinish = true;
				break;
			default:
				break;
			}
			
			// Every frame: buttons are off while a detail view is open, and back on otherwise
			// unless the sort dialog is up.
			m_Parent.m_IsViewStatus = m_MenuListPilot.IsViewDetail();
			if( m_Parent.m_IsViewStatus )
			{
				// 詳細出てるときはボタン操作不可.
				m_Parent.SetButtonEnable(false);
			}
			else if( m_PhaseSub != SubPhase.SORT )
			{
				// ソートダイアログ表示中でなければ.
				m_Parent.SetButtonEnable(true);
			}
		}
		
		public override void PhaseOut()
		{
			m_Parent.ListItemOut(m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f, false, false, false, -1f);
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.OUT;
		}
		
		/// <summary>
		/// Saves the list settings and destroys the list, the root, the sort dialog and the
		/// buttons.
		/// </summary>
		public override void Destroy()
		{
			// 所持なしなら保存しない
			if( m_MenuListPilot.GetDataNum() > 0 )
			{
				// NOTE:選択状態保存.
				GameData.SetLastSort(m_MenuListPilot.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListPilot.GetIsIconList());
			}
			
			// NOTE:選択状態保存.
			GameData.SetLastSort(m_MenuListPilot.GetLastSort());
			GameData.SetLastIsIconList(m_MenuListPilot.GetIsIconList());
			
			m_MenuListPilot.Destroy();
			GameObject.Destroy( m_Root );
			m_Root = null;
			
			m_SortDialog.Destroy();
			m_MenuListBtn.Destroy();
		}
		
		/// <summary>
		/// Only CAN and ALREADY_PARTY items proceed; any other selectable value ignores the tap.
		/// </summary>
		private void SelectItemCallback(DrawItem item)
		{
			// 一覧から選択　情報を送る
			switch( (DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE] )
			{
			case DrawItem.SELECTABLE.CAN:
			case DrawItem.SELECTABLE.ALREADY_PARTY:
				{
					// 選択中のキャラID
					string id = "-1";
					// The previous selection's id is kept ("-1" when there was none) so it can be
					// compared with the new pick.
					if(m_Parent.m_SelectPilotData != null)
					{
						id = m_Parent.m_SelectPilotData.pilot_id;
					}
					
					T_user_has_pilot user_unit = new T_user_has_pilot();
					DrawItem.ConvertDrawItemToArg(item, ref user_unit);
					m_Parent.m_SelectPilotData = user_unit;

					// 一覧描画を更新(編成済みキャラ達を再度赤くしたり非表示にしたりしていないものへ)
					m_MenuListPilot.UpdateDrawItemList(false);
					
					// 以前に選択したプレイヤーと違う場合はステータスから遷移したフラグを解除する
					if(m_Parent.m_PrevIsStatus && id != user_unit.pilot_id)
					{
						// Picking a different pilot drops the link to the status view, so the
						// return button from the promotion screen then uses the normal path back
						// to this list.
						m_Parent.m_PrevIsStatus = false;
					}

					// 一覧をフェードアウト.
					PhaseOut();
					m_Parent.AddLogPressPilotIcon();
				}
				break;
			
			default:
				break;
			}
		}

		/// <summary>
		/// 選択可能か.
		/// </summary>
		/// <returns>The selectable proc.</returns>
		/// <param name="pilot">Pilot.</param>
		private DrawItem.SELECTABLE IsSelectableProc( DrawItem pilot )
		{
			// Marks pilots in any party. IsInPartyPilot returns a non-negative party id for them
			// and a negative value otherwise.
			T_user_has_pilot user_unit = new T_user_has_pilot();
			DrawItem.ConvertDrawItemToArg(pilot, ref user_unit);
			// ソート用IDに変換する.
			int id = int.Parse(user_unit.pilot_id);
			
			// 編成済み
			int party_id = PartyUnitManager.data.IsInPartyPilot(id,-1);
			if( party_id >= 0 )
			{
				return DrawItem.SELECTABLE.ALREADY_PARTY;
			}
			
			return DrawItem.SELECTABLE.CAN;
		}
		
		/// <summary>
		/// Priority for the list's sort: party members get 1 and all other items 2.
		/// </summary>
		private int SortPriorityProc(DrawItem item)
		{
			DrawItem.SELECTABLE data = (DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE];
			
			switch(data)
			{
			case DrawItem.SELECTABLE.ALREADY_PARTY:
				return 1;
			}
			
			return 2;
		}
		

		//---------------------------
		// タブボタン群.
		
		// リタブリートタブ
		private void ListSwitchBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[2].Play(10, 15);
		}
		private void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_MenuListBtn.m_Btn[2].Play(0, 5);
			
			// 詳細表示中.
			if( m_MenuListPilot.IsViewDetail() )
			{
				return;
			}
			
			if( m_PhaseSub == SubPhase.SELECT &&
			    state == TouchScreen.TouchState.Ended )
			{
				m_MenuListBtn.SetSwitchAnim();
				
				m_MenuListPilot.ListSwitch();
			}
		}
		
		// ソートタブ
		private void ListSortBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[1].Play(10, 15);
		}
		private void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_MenuListBtn.m_Btn[1].Play(0, 5);
			
			// 詳細表示中.
			if( m_MenuListPilot.IsViewDetail() )
			{
				return;
			}
			
			if( m_PhaseSub == SubPhase.SELECT &&
			    state == TouchScreen.TouchState.Ended )
			{
				m_Parent.SetButtonEnable(false);
				m_SortDialog.SetIn(true);
				m_PhaseSub = SubPhase.SORT;
			}
		}
		
		/// <summary>
		/// 表示用フィルター
		/// </summary>
		/// <returns>true=非表示 false=表示</returns>
		/// <param name="item">Item.</param>
		bool IsInvisibleProc(DrawItem item)
		{
			// Hides pilots whose next rarity would pass 10. Example: rarity "9" gives 10 and is
			// shown; rarity "10" gives 11 and is hidden. int.Parse throws if the rarity is not a
			// number.
			T_user_has_pilot user_unit = new T_user_has_pilot();
			DrawItem.ConvertDrawItemToArg(item, ref user_unit);
			
			// マスターデータ
			int rarity = int.Parse(user_unit.rarity) + 1;
			
			// 次のレアリティが10以下なら表示
			if(rarity <= 10)
			{
				return false;
			}
			
			return true;
		}
	}

	////////////////////////////////////////////////
	// 表示フェーズ.
	public class Phase_DogtagList : PhaseBase
	{
		// 画面構成.
		GameObject			m_Main;
		
		enum SubPhase
		{
			IN = 0,
			SELECT,		// 選択.
			OUT,
			END,
			NONE,
		};
		
		SubPhase			m_PhaseSub;
		
		// フェーズ開始時間.
		float m_StartTime = -1.0f;
		MenuListDogtag m_MenuListDogtag;
		
		// ボタン群.
		MenuListButton			m_MenuListBtn;

		/// <summary>
		/// Builds a dog tag list with a fixed LIBRARY sort and only a display-mode switch button.
		/// Its scroll always starts at 0 and nothing is selected from it.
		/// </summary>
		public override void Init ( MenuStatePilot_Evolution parent )
		{
			m_StartTime = -1.0f;
			m_Parent = parent;
			
			m_Root = new GameObject( "Phase_DogtagList" );
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// リストを作る.
			m_Main = new GameObject( "_Main" );
			m_Main.transform.parent = m_Root.transform;
			m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			//*************************************************************.
			// ドッグタグ一覧を作成.

			m_PhaseSub = SubPhase.IN;
			
			bool last_is_icon_list = GameData.GetLastIsIconList();

			m_MenuListDogtag = new MenuListDogtag( m_Parent.m_ParentScene );
			m_MenuListDogtag.SetShortTouchDetailEnable(true);
			// The null callback means tapping an item selects nothing;
			// SetShortTouchDetailEnable(true) is set just before.
			m_MenuListDogtag.Init(0.0f, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -100.0f), new Vector2(640.0f, 750.0f), null, GameDefine.SORT_RULE.LIBRARY, false, last_is_icon_list);
			m_MenuListDogtag.SetListPhase(MenuListItem.PHASE.PILOT);
			m_MenuListDogtag.SetTouchEndedSE(false);
			
			// ボタンを作る
			m_MenuListBtn = new MenuListButton();
			// The list items are then moved under _Main so they move with the root's slide
			// animations.
			m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, last_is_icon_list, false);
			m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
			m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);

			m_MenuListDogtag.GetItemRoot().transform.parent = m_Main.transform;
			m_Parent.ListItemIn(m_Root, 1, MenuStateBase.DIR.LEFT, 0.014f, false, false, -1f);
			
			m_StartTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// IN and OUT are 0.3 second waits. SELECT only updates the list, and END reports finished.
		/// </summary>
		public override void Update ()
		{
			switch( m_PhaseSub )
			{
			case SubPhase.IN:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
			case SubPhase.SELECT:
				// ソートや選択処理をここでさせる.
				m_MenuListDogtag.ListUpdate();
				break;
			case SubPhase.OUT:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					m_PhaseSub = SubPhase.END;
				}
				break;
			// The return button normally sets EvolMain already; the default here gives the same
			// result.
			case SubPhase.END:
				// 次のフェーズへ遷移.
				if( m_Parent.m_NextPhase == Phase.None )
				{
					m_Parent.m_NextPhase = Phase.EvolMain;
				}
				// Only the display mode is shared with the pilot lists; the dog tag sort is not
				// saved.
				GameData.SetLastIsIconList(m_MenuListDogtag.GetIsIconList());
				m_IsFinish = true;
				break;
			default:
				break;
			}
		}

		private void ListSwitchBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[2].Play(10, 15);
		}
		private void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_MenuListBtn.m_Btn[2].Play(0, 5);
			
			// 詳細表示中.
			if( m_MenuListDogtag.IsViewDetail() )
			{
				return;
			}
			
			if( m_PhaseSub == SubPhase.SELECT &&
			   	state == TouchScreen.TouchState.Ended )
			{
				m_MenuListBtn.SetSwitchAnim();
				
				m_MenuListDogtag.ListSwitch();
			}
		}
		
		public override void PhaseOut()
		{
			m_Parent.ListItemOut(m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f, false, false, false, -1f);
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.OUT;
		}
		
		/// <summary>
		/// Saves the display mode once more before destroying the list and the root.
		/// </summary>
		public override void Destroy()
		{
			GameData.SetLastIsIconList(m_MenuListDogtag.GetIsIconList());
			
			m_MenuListDogtag.Destroy();
			GameObject.Destroy( m_Root );
			m_Root = null;
		}
	}

	////////////////////////////////////////////////
	// 表示フェーズ.
	public class Phase_EvolMain : PhaseBase
	{
		/// <summary>
		/// Collision names for the promotion screen's touchable parts. The material icon names are
		/// COL_SOZAI_DOGTAG plus the recipe index.
		/// </summary>
		const int DOGTAG_MAX = 5;
		
		const string COL_NOWPILOT  = "col_pilotevol_nowpilot";
		const string COL_EVOLPILOT = "col_pilotevol_evolpilot";
		const string COL_START     = "col_pilotevol_start";
		const string COL_EVOLEND = "col_pilotevol_evolend";
		const string COL_EVOLNEXT  = "col_pilotevol_evolnext";
		const string COL_DOGTAG    = "col_pilotevol_dogtag";
		/// <summary>
		/// Prefix for material icon names. Example: the third icon is "col_pilotevol_sozai2", and
		/// DOGTAG_STATUS parses 2 back out of it.
		/// </summary>
		const string COL_SOZAI_DOGTAG = "col_pilotevol_sozai";
		
		const float EVOLANIM_CARDSIZE = 450f;
		/// <summary>
		/// Slide-out wait for this phase, shorter than the 0.3 seconds the list phases use.
		/// </summary>
		const float FADE_SEC = 0.25f;
		
		// 処理前に確認するかどうか
		enum ExecCheck
		{
			/// <summary>
			/// Reasons for showing an extra dialog before promoting. ErrorCheck fills
			/// m_ConfirmDialog with them.
			/// </summary>
			HighRarity,			// 高ランクのドッグタグが必要（ガチャで入手できない）
		}
		
		// 画面構成.
		GameObject          m_NowPilot;
		GameObject          m_EvolPilot;
		GameObject          m_DogTag;
		GameObject          m_Result;
		GameObject          m_OtherObj;
		
		/// <summary>
		/// Normal flow: IN, MAIN, CONFIRM, LOAD_TEXTURE, LOAD_VOICE, CONNECT, EVOL, RESULT, OUT,
		/// END. Load or connect failures wait in CONNECT_ERROR until a dialog callback picks the
		/// next step.
		/// </summary>
		public enum SubPhase
		{
			IN = 0,
			MAIN,
			CONFIRM_ONCE,	// 一回だけ処理実行時に確認を行うフラグ
			CONFIRM,        // 処理実行時の確認
			EVOL,
			RESULT,
			OUT,
			END,
			LOAD_TEXTURE,
			LOAD_VOICE,
			CONNECT,
			CONNECT_ERROR,

			DOGTAG_STATUS,
			STATUS_INIT,	// ステータス画面表示.
			STATUS,
			
			NONE,
		};
		
		SubPhase			m_PhaseSub;
		
		/// <summary>
		/// Sub-phase seen in the previous Update. A difference gives is_init, which runs each
		/// step's one-time setup.
		/// </summary>
		SubPhase			m_PhaseSubOld;
		
		MenuSprite          m_BtnStart;                                                 // 進化開始
		
		// 進化アニメ
		int m_EvolState = -1;
		/// <summary>
		/// Counts the timed upgrade sounds already started, so the second sound plays only once.
		/// m_EvolState, declared just before, steps the animation through 0 to 4, and 999 means a
		/// resource error.
		/// </summary>
		int m_EvolSound;
		GameObject  m_EvolAnimObj;
		MenuSprite  m_EvolAnimBG;
		MenuSprite  m_EvolAnimCardBack;
		MenuSprite  m_EvolAnimCard;
		MenuSprite  m_EvolAnimCardFront;
		CardPilot   m_EvolAnimCardObjBefore;
		CardPilot   m_EvolAnimCardObjAfter;
		
		/// <summary>
		/// Per-frame position and scale track of the card part "card1". The pilot card objects copy
		/// it while the animation plays.
		/// </summary>
		SsPartRes m_EvolAnimCardParts;
		
		List<GameObject> m_EvolSoundList = null;
		
		/// <summary>
		/// Materials needed for the next rarity; null means this pilot cannot be promoted any
		/// further.
		/// </summary>
		M_pilot_promote[] m_EvolRecipe;
		
		ColorPlate m_BlackPlate;
		CardPilot m_PilotCard;
		
		// フェーズ開始時間.
		float m_StartTime = -1.0f;
		
		MenuTextFade m_Message;
		
		bool m_Error;
		/// <summary>
		/// Promotion cost as a string from the rarity table. ErrorCheck parses it and compares it
		/// with the user's money.
		/// </summary>
		string m_useMoney;
		bool m_LevelMax;
		bool m_NoEvol;
		bool m_SozaiMissing;
		
		string m_SelectPilotId;
		string m_BaseRarity;
		string m_NextRarity;
		
		/// <summary>
		/// Time.time when an icon touch began, or -1 when no long press is pending.
		/// </summary>
		float m_TouchStartTime = -1.0f;
		StatusViewPilot m_PilotData = null;
		string m_TouchColName;

		MenuDetailDialog m_DogtagDetailDialog = null;

		/// <summary>
		/// Extra confirmations to show before promoting, in order; CONFIRM shows entry 0.
		/// </summary>
		private List<ExecCheck> m_ConfirmDialog = new List<ExecCheck>();	// 処理直前に出すダイアログ
		/// <summary>
		/// Expected and completed counts for the asynchronous texture loads, plus a flag for any
		/// failed load.
		/// </summary>
		int m_TexLoadNum;
		int m_TexLoadCnt;
		bool m_TexLoadFailed;
		/// <summary>
		/// Reads the selected pilot's current rarity, level and recipe, then builds the
		/// current-pilot panel. If a recipe exists it also builds the next-rarity panel, the dog
		/// tag materials and the cost. It finishes with the start button and message, checks for
		/// errors and slides the pieces in.
		/// </summary>
		public override void Init ( MenuStatePilot_Evolution parent )
		{
			m_Parent = parent;
			m_StartTime = -1.0f;
			m_NoEvol = false;
			m_LevelMax = false;
			m_TouchStartTime = -1.0f;

			// ユーザー所持のレアリティを取得
			m_BaseRarity  = m_Parent.m_SelectPilotData.rarity;
			m_SelectPilotId = m_Parent.m_SelectPilotData.pilot_id;
			M_pilot_rarity rarityData = PilotTable.Get(m_SelectPilotId, m_BaseRarity);
			// ステータス表示
			if( int.Parse(m_Parent.m_SelectPilotData.level) >= int.Parse(rarityData.max_level) )
			{
				// The level must have reached the current rarity's max_level; ErrorCheck blocks
				// promotion otherwise.
				m_LevelMax = true;
			}
			
			// The next rarity is the current one plus one. Example: "3" becomes "4".
			m_NextRarity  = (int.Parse(m_BaseRarity)+1).ToString();
			m_EvolRecipe = PilotRecipeTable.Get(m_SelectPilotId, m_BaseRarity);
			
			m_Root = new GameObject( "Phase_EvolMain" );
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// A large card kept for the RESULT display. Its visibility is set in RESULT and in the
			// result button handler.
			m_PilotCard = CardPilot.Create(m_Root, "_CardPilot");
			m_PilotCard.SetPosition(0f, 246f, -995);
			m_PilotCard.SetSize(640f);
			
			// A 0.8 alpha black overlay shown behind the result; PhaseOut hides it again.
			m_BlackPlate = ColorPlate.Create(m_Root, "ColorPlate");
			m_BlackPlate.SetPosition(new Vector3(0, 0, -980));
			m_BlackPlate.SetSize(649, 1146);
			m_BlackPlate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.8f));
			m_BlackPlate.SetVisible(false);
			
			// 左側の進化前のパイロット
			m_NowPilot = new GameObject( "_NowPilot" );
			m_NowPilot.transform.parent = m_Root.transform;
			m_NowPilot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			{
				MenuSprite menuAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				menuAnim.name = "Base";
				menuAnim.transform.parent = m_NowPilot.transform;
				menuAnim.transform.localPosition = new Vector3(-319f, 568f, 0f);
				menuAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/bace_pilot_anime_1_ssa",1);
				
				GameObject statusObj = new GameObject("_Status");
				statusObj.transform.parent = m_NowPilot.transform;
				// The current pilot's panel gets COL_NOWPILOT on its icon. Tapping it goes back to
				// the selection list, and holding it opens the status view.
				CreatePilotData(statusObj, m_SelectPilotId, m_BaseRarity, m_Parent.m_SelectPilotData.level, COL_NOWPILOT, true,m_LevelMax);
				statusObj.transform.localPosition = new Vector3(-320, 0, 0);
			}
			
			// Without a recipe, m_EvolPilot and m_DogTag are not created and stay null. Later code
			// checks them for null, except the promotion animation, which only runs when the start
			// button was enabled.
			if( m_EvolRecipe != null )
			{
				// 右側の進化後のパイロット
				m_EvolPilot = new GameObject( "_EvolPilot" );
				m_EvolPilot.transform.parent = m_Root.transform;
				m_EvolPilot.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				{
					MenuSprite menuAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					menuAnim.name = "Base";
					menuAnim.transform.parent = m_EvolPilot.transform;
					menuAnim.transform.localPosition = new Vector3(-319f, 568f, 0f);
					menuAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/shoukaku_pilot_anime_1_ssa",1);

					MenuSprite effAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					effAnim.name = "Base";
					effAnim.transform.parent = m_EvolPilot.transform;
					effAnim.transform.localPosition = new Vector3(-319f, 568f, 0f);
					effAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/shoukaku_pilot_eff_anime_1_ssa",0);

					MenuSprite arrowAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					arrowAnim.name = "Base";
					arrowAnim.transform.parent = m_EvolPilot.transform;
					arrowAnim.transform.localPosition = new Vector3(-319f, 568f, -5f);
					arrowAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/arrow_anime_1_ssa",0);
					
					GameObject statusObj = new GameObject("_Status");
					statusObj.transform.parent = m_EvolPilot.transform;
					// The next-rarity panel is shown at level "1".
					CreatePilotData(statusObj, m_SelectPilotId, m_NextRarity,"1",COL_EVOLPILOT);
					statusObj.transform.localPosition = new Vector3(-320, -475, 0);
				}
			}
			else
			{
				// 進化できない
				m_NoEvol = true;
			}
			
			// Cost, dog tag list button and material icons exist only when a recipe was found.
			if( m_EvolRecipe != null )
			{
				m_useMoney = rarityData.promote_money;
				
				// ドッグタグ群
				m_DogTag = new GameObject( "_DogTag" );
				m_DogTag.transform.parent = m_Root.transform;
				m_DogTag.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				{
					MenuSprite menuAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					menuAnim.name = "Base";
					menuAnim.transform.parent = m_DogTag.transform;
					menuAnim.transform.localPosition = new Vector3(-319f, 568f, 0f);
					menuAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/sozai_anime_1_ssa",1);

					// ここから下がレシピ部分
					MenuSprite moveDogtagListBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					moveDogtagListBtn.name = "Button";
					moveDogtagListBtn.transform.parent = m_DogTag.transform;
					moveDogtagListBtn.transform.localPosition = new Vector3(-319f, 568f, -1f);
					moveDogtagListBtn.SetPlayAtStart(false);
					moveDogtagListBtn.ChangeAnime("ssa/Menu/PilotEvol/assets/button_dogtag_list_anime_1_ssa", 1);
					moveDogtagListBtn.Stop(0);
					moveDogtagListBtn.CreateCollision(COL_DOGTAG);
					moveDogtagListBtn.m_TouchBeganProc = this.TouchBeganProc_Main;
					moveDogtagListBtn.m_TouchEndedProc = this.TouchEndedProc_Main;
					
					MenuText money = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					money.name = "Money";
					money.transform.parent = m_DogTag.transform;
					money.transform.localPosition = new Vector3(200f, -82f, -1f);
					money.SetAnchor(TextAnchor.MiddleCenter);
					money.SetText(UtilityFunc.ToStringSeparate(m_useMoney));

					// ドッグタグ
					m_SozaiMissing = false;
					// One icon per recipe entry. m_SozaiMissing becomes true if any entry has no
					// owned dog tags or too few.
					for( int i=0;m_EvolRecipe.Length>i;++i )
					{
						bool noSozai = false;
						string id = m_EvolRecipe[i].dog_tag_id;
						string quantity = m_EvolRecipe[i].dog_tag_quantity;
						
						M_dog_tag dogtag = DogtagTable.Get(id.ToString());
						UserHasDogtagData has = UserHasDogtagManager.Get(id.ToString());

						GameObject iconObj = new GameObject("DogTag"+i+"_icon");
						iconObj.transform.parent = m_DogTag.transform;
						// Icons are spaced 110 apart around the centre: index 0 sits at -220,
						// index 2 at 0 and index 4 at 220.
						iconObj.transform.localPosition = new Vector3((i-2)*110,25, -2);
						
						MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						icon.name = "DogTag"+i+"_tex";
						icon.transform.parent = iconObj.transform;
						icon.transform.localPosition = Vector3.zero;
						DrawIcon.SetIconDogtag(icon, int.Parse(dogtag.id));
						// Each icon's collision name carries its recipe index, so a long press can
						// find the right dog tag.
						icon.CreateCollision(COL_SOZAI_DOGTAG+i.ToString());
						icon.m_TouchBeganProc = this.TouchBeganProc_Main;
						icon.m_TouchEndedProc = this.TouchEndedProc_Main;

						// アイコンの枠
						MenuSprite frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						DrawIcon.SetIconFrameSmallGrade(frame, int.Parse(dogtag.rarity), int.Parse(dogtag.attr_id), false);
						frame.transform.parent = icon.transform;
						frame.transform.localPosition = new Vector3(0, 0, -1);

						MenuText textFeatherNum = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						textFeatherNum.name = "DogTag"+i+"_txtUseNum";
						textFeatherNum.transform.parent = icon.transform;
						textFeatherNum.transform.localPosition = new Vector3(38f, 30f, -5f);
						textFeatherNum.SetShadow(true);
						textFeatherNum.SetShadowPos(new Vector3(1.5f, -1.5f, 2f));
						textFeatherNum.SetAnchor(TextAnchor.MiddleRight);
						textFeatherNum.SetText("x"+quantity);
						textFeatherNum.SetCharacterSize(14);

						MenuTextBlink textNum = MenuSceneBase.InstantiateMenuTextBlink().GetComponent<MenuTextBlink>();
						textNum.name = "DogTag"+i+"_txtHaveNum";
						textNum.transform.parent = icon.transform;
						// アイコンの枠画像サイズより大きいイメージになっているのでテキストの幅を調整
						textNum.transform.localPosition = new Vector3(0f, -75f, -5f);
						textNum.transform.localScale = new Vector3(0.9f, 1f, 1f);
						textNum.SetAnchor(TextAnchor.MiddleCenter);
						
						textNum.SetCharacterSize(9);
						
						textNum.SetBlinkEnable(false);
						textNum.SetBlinkType(MenuTextBlink.BlinkType.FADE);

						string text = string.Empty;
						// Nothing owned shows zero against the required quantity and counts as
						// missing.
						if(has == null)
						{
							text = "所持:0/"+quantity;
							m_SozaiMissing = true;
							noSozai = true;
						}
						else
						{
							// The owned count shown is capped at 999, but the check below compares
							// the real count. Example: quantity "3" with 1 owned shows 1/3 and
							// marks it missing.
							text = "所持:"+Mathf.Min(999,has.m_Value)+"/"+quantity;
							// 素材がたりない
							if( int.Parse(quantity) > has.m_Value )
							{
								m_SozaiMissing = true;
								noSozai = true;
							}
						}
						
						textNum.SetText(text);
						textNum.SetTextBlink(string.Empty);
						// A missing material shows its count in dark red, blinking red.
						if(noSozai)
						{
							textNum.SetTextBlink(text);
							textNum.SetColorBlink(Color.red);
							textNum.SetColor(new Color(0.7f,0.0f,0.0f,0.8f));
							textNum.SetBlinkEnable(true);
							
							// 枠の画像が３画像ある
							// エラーの時はアニメの最後を再生しているので（Updateで遷移しているから）
							// 一度ぱっと見で保っているように見えてしまうため
							// そこで直前まで再生しておいてから処理を止めるようにしておく
							// アニメの時間が変わるとここの処理も変えないといけないのが弱点
							frame.Stop((int)frame.GetFrame() + 36);
						}
					}
				}
			}
			
			// 下のボタン部
			m_OtherObj = new GameObject( "_Other" );
			m_OtherObj.transform.parent = m_Root.transform;
			m_OtherObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			// 開始ボタン
			m_BtnStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnStart.transform.parent = m_OtherObj.transform;
			m_BtnStart.transform.localPosition = new Vector3(0.0f, -432f, 0.0f);
			m_BtnStart.SetPlayAtStart(false);
			m_BtnStart.ChangeAnime("ssa/Dialog/assets/cmn_button_shoukaku_ssa",1);
			m_BtnStart.CreateCollision(COL_START,"cmn_button");
			m_BtnStart.m_TouchBeganProc = this.TouchBeganProc_Main;
			m_BtnStart.m_TouchEndedProc = this.TouchEndedProc_Main;
			m_BtnStart.Stop(0);

			// 枠
			MenuSprite bg = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			bg.name = "MessageFrame";
			bg.transform.parent = m_OtherObj.transform;
			bg.transform.localPosition = new Vector3(0.0f,-365,-5.0f);
			bg.SetPlayAtStart(false);
			bg.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa",1);
			bg.Stop(0);

			// メッセージ
			m_Message = MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
			m_Message.transform.parent = m_OtherObj.transform;
			m_Message.transform.localPosition = new Vector3(0.0f, -365, -10f);
			m_Message.SetAnchor(TextAnchor.MiddleCenter);
			m_Message.SetAlignment(TextAlignment.Center);
			m_Message.SetCharacterSize(11);
			m_Message.SetInterval(0.5f);
			m_Message.SetLoopType(MenuTextFade.Loop.Loop);
			
			// ErrorCheck sets m_Error and fills the confirm list, so it must run before
			// UpdateBtnState reads m_Error.
			ErrorCheck();
			UpdateBtnState();

			// 子オブジェクトがメンバー変数で直接持っている場合は個別にイン/アウトする.
			m_Parent.ListItemIn(m_NowPilot, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, -1f);
			// Each group slides in separately; the current pilot and next-rarity panels come from
			// the left, the materials and buttons from the right.
			m_Parent.ListItemIn(m_DogTag, 1, MenuStateBase.DIR.RIGHT, 0.0f, false, false, -1f);
			m_Parent.ListItemIn(m_EvolPilot, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, -1f);
			m_Parent.ListItemIn(m_OtherObj, 1, MenuStateBase.DIR.RIGHT, 0.0f, false, false, -1f);
			
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.IN;
		}
		
		/// <summary>
		/// Per-frame step for the promotion screen. is_init is true on the first frame after
		/// m_PhaseSub changes; setting a sub-phase to its current value does not trigger it again.
		/// </summary>
		public override void Update ()
		{
			bool is_init = false;
			if( m_PhaseSub != m_PhaseSubOld )
			{
				is_init = true;
			}
			m_PhaseSubOld = m_PhaseSub;
			
			switch( m_PhaseSub )
			{
			case SubPhase.IN:
				if( (Time.realtimeSinceStartup - m_StartTime) > 0.3f )
				{
					m_PhaseSub = SubPhase.MAIN;
				}
				break;
				
			// The first frame builds the animation and locks the buttons; later frames advance it
			// until it switches to RESULT.
			case SubPhase.EVOL:
				// 処理実行中もダイアログ出すかもしれないし.
				if( is_init )
				{
					m_Parent.SetButtonEnable(false);

					CreateEvolAnimation();
				}
				else
				{
					EvolAnimation();
				}
				break;

			// Built once on entry: darkened background, the promoted card and stats, and exit and
			// continue buttons. The buttons are handled by the _Result handlers.
			case SubPhase.RESULT:
				// 完了
				if( is_init )
				{
					// 背景を暗くする
					m_BlackPlate.SetVisible(true);
					
					m_Result = new GameObject( "_Result" );
					m_Result.transform.parent = m_Root.transform;
					m_Result.transform.localPosition = new Vector3(0.0f, 0.0f, -990f);
					
					// 進化したパイロットのマスターデータ
					M_pilot_rarity evol_rarityData  = PilotTable.Get(m_SelectPilotId, m_NextRarity);

					m_PilotCard.SetID(int.Parse(m_SelectPilotId), int.Parse(m_NextRarity));
					m_PilotCard.SetVisible(true);

					{
						MenuSprite menuAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						menuAnim.name = "Base";
						menuAnim.transform.parent = m_Result.transform;
						menuAnim.transform.localPosition = new Vector3(-319f, 605f, 0f);
						menuAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/shoukaku_pilot_anime_1_ssa",1);
						
						GameObject statusObj = new GameObject("_Status");
						statusObj.transform.parent = m_Result.transform;
						CreatePilotData(statusObj, m_SelectPilotId, m_NextRarity,"1", null, false);
						statusObj.transform.localPosition = new Vector3(-375, -425, 0);

						// 枠
						MenuSprite bg = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						bg.name = "Frame";
						bg.transform.parent = m_Result.transform;
						bg.transform.localPosition = new Vector3(0.0f,-330,0);
						bg.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa",1);
						
						MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						text.transform.parent = bg.transform;
						text.transform.localPosition = new Vector3(0.0f,0.0f,-5.0f);
						text.SetAnchor(TextAnchor.MiddleCenter);
						text.SetText(StringTable.Instance.GetText("menu_evol_continue"));
					}
					
					// no
					{
						MenuSprite btnNo = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						btnNo.transform.parent = m_Result.transform;
						btnNo.transform.localPosition = new Vector3(-200f, -400.0f, 0.0f);
						btnNo.SetPlayAtStart(false);
						btnNo.ChangeAnime("ssa/Dialog/assets/cmn_button_exit_ssa",1);
						btnNo.Stop(0);
						btnNo.CreateCollision(COL_EVOLEND,"cmn_button");
						btnNo.m_TouchBeganProc = this.TouchBeganProc_Result;
						btnNo.m_TouchEndedProc = this.TouchEndedProc_Result;
					}

					// yes
					{
						MenuSprite btnYes = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						btnYes.transform.parent = m_Result.transform;
						btnYes.transform.localPosition = new Vector3(200f, -400.0f, 0.0f);
						btnYes.SetPlayAtStart(false);
						btnYes.ChangeAnime("ssa/Dialog/assets/cmn_button_continue_ssa",1);
						btnYes.Stop(0);
						btnYes.CreateCollision(COL_EVOLNEXT,"cmn_button");
						btnYes.m_TouchBeganProc = this.TouchBeganProc_Result;
						btnYes.m_TouchEndedProc = this.TouchEndedProc_Result;
					}
					
					m_Parent.m_ParentScene.FullFadeIn(0.2f, 0);
					
					// 昇格のボイスを再生
					int intPilotId = int.Parse(m_SelectPilotId);
					// Rarity "10" plays the UP2 voice and every other rarity plays UP. The voice
					// downloaded in LOAD_VOICE is released right after it starts.
					if( m_NextRarity == "10" )
					{
						SoundPlayer.PlayVoice( intPilotId, Sound.VOICE.UP2);
					}
					else
					{
						SoundPlayer.PlayVoice( intPilotId, Sound.VOICE.UP);
					}
					
					SingletonMonoBehaviour<SoundPlayer>.Instance.ReleaseDownloadedVoice();
				}

				break;
			// Returning to MAIN re-enables the buttons, after a dialog, the dog tag detail or the
			// status view. A pending touch held over 1.0 second opens a detail view.
			case SubPhase.MAIN:
				// フェーズ移行初回.
				if( is_init )
				{
					m_Parent.SetButtonEnable(true);
				}
				
				// タッチ.
				if( m_TouchStartTime != -1.0f )
				{
					// Uses Time.time, while the IN and OUT waits use real time since startup.
					float pass_time = Time.time - m_TouchStartTime;
					
					// 1.0秒タッチすれば概要に進む.
					const float STATUS_TIME = 1.0f;
					if( pass_time > STATUS_TIME )
					{
						m_TouchStartTime = -1.0f;
						m_Parent.SetButtonEnable(false);
						
						// タッチ先が素材ならドッグタグの詳細へ
						if(m_TouchColName.IndexOf(COL_SOZAI_DOGTAG) != -1)
						{
							m_PhaseSub = SubPhase.DOGTAG_STATUS;
						}
						// そうでなければパイロットのステータスへ
						else
						{
							SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
							
							m_PhaseSub = SubPhase.STATUS_INIT;
							m_Parent.m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
							m_Parent.m_ParentScene.FullFadeOut(0.1f, 0);
						}
					}
				}
				
				break;
			
			// Loads the card image and its mask for the current rarity, and for the next rarity
			// too when its image id differs: 2 or 4 requests. It waits until every callback has
			// counted in.
			case SubPhase.LOAD_TEXTURE:
				if( is_init )
				{
					m_TexLoadCnt = 0;
					m_TexLoadFailed = false;
					m_TexLoadNum = 2;
					
					// ユーザー所持のレアリティを取得
					M_pilot_rarity baseRarityData  = PilotTable.Get(m_SelectPilotId, m_BaseRarity);
					M_pilot_rarity nextRarityData  = PilotTable.Get(m_SelectPilotId, m_NextRarity);
					
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					AssetBundleManager.LoadResource("image/CardChr/"+baseRarityData.detail_image_id, (res) =>
					{
						m_TexLoadCnt ++;
						if(res == null)
						{
							m_TexLoadFailed = true;
						}
					}, AssetBundleManager.TYPE.AD_HOC);
					AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + baseRarityData.detail_image_id), (res) =>
					{
						m_TexLoadCnt ++;
						if(res == null)
						{
							m_TexLoadFailed = true;
						}
					}, AssetBundleManager.TYPE.AD_HOC);

					// Example: the same detail_image_id for both rarities gives m_TexLoadNum 2;
					// different ids give 4.
					if(nextRarityData.detail_image_id != baseRarityData.detail_image_id)
					{
						m_TexLoadNum = 4;
						AssetBundleManager.LoadResource("image/CardChr/"+nextRarityData.detail_image_id, (res) =>
						{
							m_TexLoadCnt ++;
							if(res == null)
							{
								m_TexLoadFailed = true;
							}
						}, AssetBundleManager.TYPE.AD_HOC);
						AssetBundleManager.LoadResource(TextureImportDatabase.GetMaskFileName("image/CardChr/" + nextRarityData.detail_image_id), (res) =>
						{
							m_TexLoadCnt ++;
							if(res == null)
							{
								m_TexLoadFailed = true;
							}
						}, AssetBundleManager.TYPE.AD_HOC);
					}
				}
				
				// Any failed load leads to a retry dialog. Its callback goes back to LOAD_TEXTURE,
				// whose setup resets the counters and requests everything again.
				if(m_TexLoadCnt >= m_TexLoadNum)
				{
					m_Parent.m_ParentScene.SetActiveConnecting(false);
					if( m_TexLoadFailed )
					{
						m_PhaseSub = SubPhase.CONNECT_ERROR;
						
						m_Parent.m_ParentScene.MessageDialogUseBG();
						m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), 
						                                         MenuMessageDialog.Type.Retry, (isYes) => 
						{
							m_PhaseSub = SubPhase.LOAD_TEXTURE;	// リトライ
						});
					}
					else
					{
						m_PhaseSub = SubPhase.LOAD_VOICE;
					}
				}
				break;
				
			// Downloads the pilot's voice and polls until the download stops. On error, the retry
			// releases the partial download before starting again.
			case SubPhase.LOAD_VOICE:
				if( is_init )
				{
					int intPilotId = int.Parse(m_SelectPilotId);
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					SingletonMonoBehaviour<SoundPlayer>.Instance.DownloadVoice(intPilotId);
				}
				else
				{
					// 受け取り中
					bool isdownload = SingletonMonoBehaviour<SoundPlayer>.Instance.isVoiceDownloading();
					if( !isdownload )
					{
						m_Parent.m_ParentScene.SetActiveConnecting(false);
						if( SoundPlayer.isVoiceDownloadError )
						{
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							
							m_Parent.m_ParentScene.MessageDialogUseBG();
							m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), 
							                                         MenuMessageDialog.Type.Retry, (isYes) => 
							{
								SingletonMonoBehaviour<SoundPlayer>.Instance.ReleaseDownloadedVoice();
								m_PhaseSub = SubPhase.LOAD_VOICE;	// リトライ
							});
						}
						else
						{
							m_PhaseSub = SubPhase.CONNECT;
						}
					}
				}
				break;
			// Passes through for one frame so the next CONFIRM counts as a new sub-phase, and its
			// dialog setup runs again.
			case SubPhase.CONFIRM_ONCE:
				
				m_PhaseSub = SubPhase.CONFIRM;
				break;
			// Shows the first queued extra check's text, or the general confirmation when the
			// queue is empty. Yes moves to the next queued check or on to loading; No returns to
			// MAIN.
			case SubPhase.CONFIRM:
				if( is_init )
				{
					string dialog = StringTable.Instance.GetText("menu_syoukaku_confirm");
					if(m_ConfirmDialog.Count > 0)
					{
						switch(m_ConfirmDialog[0])
						{
						case ExecCheck.HighRarity:
							dialog = StringTable.Instance.GetText("dialog_text_evol_high_rarity");
							break;
						}
					}
					
					if(dialog != string.Empty)
					{
						m_Parent.m_ParentScene.MessageDialogUseBG();
						m_Parent.m_ParentScene.DispMessageDialog(dialog, 
						                                         MenuMessageDialog.Type.YesNo, (isYes) => 
						{
							if( isYes )
							{
								// リストからOKが押されたものを消す
								if(m_ConfirmDialog.Count-1 > 0)
								{
									// Example: with two queued checks, Yes on the first removes it
									// and goes through CONFIRM_ONCE to show the second. With one,
									// Yes goes straight to LOAD_TEXTURE.
									m_ConfirmDialog.RemoveAt(0);
									m_PhaseSub = SubPhase.CONFIRM_ONCE;	// まだ確認ダイアログを出すので戻る
								}
								else
								{
									m_PhaseSub = SubPhase.LOAD_TEXTURE;
								}
							}
							else
							{
								m_PhaseSub = SubPhase.MAIN;
							}
						});
					}
					else
					{
						// An empty dialog text skips confirmation and goes straight to loading.
						m_PhaseSub = SubPhase.LOAD_TEXTURE;
					}
				}
				break;
			
			// Sends the promote request for the selected pilot with the connecting indicator
			// shown. Success starts the animation; failure shows the server's error text and
			// returns to MAIN.
			case SubPhase.CONNECT:
				if( is_init )
				{
					// 画面の進化イベントをはじくのでコネクト発行。裏で進化を実行。
					m_Parent.m_ParentScene.SetActiveConnecting(true);
					
					new ConnectPilotPromote(m_Parent.m_ParentScene, m_SelectPilotId, (connect, response) => {
						m_Parent.m_ParentScene.SetActiveConnecting(false);
						if (response.result)
						{
							Debug.Log("ConnectPilotPromote Complete !");
							
							m_PhaseSub = SubPhase.EVOL;
						}
						else
						{
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							
							m_Parent.m_ParentScene.MessageDialogUseBG();
							
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();	// 強制で音を変更
							
							m_Parent.m_ParentScene.DispMessageDialog(response.error, 
							                                         MenuMessageDialog.Type.Ok, (isYes) => 
							{
								m_PhaseSub = SubPhase.MAIN;	// OKは基本戻る
							});
						}
					});
				}
				break;
				
			// Creates the detail dialog once and reuses it. It opens the recipe entry whose index
			// is the number after the prefix in the touched collision name, and closing it returns
			// to MAIN.
			case SubPhase.DOGTAG_STATUS:
				if(is_init)
				{
					if(m_DogtagDetailDialog == null)
					{
						m_DogtagDetailDialog = MenuDetailDialog.CreateDetailDialog(m_Root);
					}
					
					// 何番目のドッグタグか取得
					int index = int.Parse(m_TouchColName.Replace(COL_SOZAI_DOGTAG,string.Empty));
					m_DogtagDetailDialog.SetDialogFinishProc(() => { m_PhaseSub = SubPhase.MAIN; });
					m_DogtagDetailDialog.SetIn(MenuDetailDialog.DetailItem.Dogtag, int.Parse(m_EvolRecipe[index].dog_tag_id));
				}
				
				break;

			// Waits for the fade-out before creating the status view once and filling it. The
			// panels stay hidden while it is shown.
			case SubPhase.STATUS_INIT:
				if( m_Parent.m_ParentScene.IsMenuFade() )
				{
					break;
				}
				if( m_PilotData == null )
				{
					m_PilotData = StatusViewPilot.Create(m_Parent.m_ParentScene, m_Root, "PilotStatus");
				}

				// The next-rarity icon shows the next rarity at level "1"; any other held pilot
				// icon shows the current rarity and real level.
				if( m_TouchColName == COL_EVOLPILOT )
				{
					m_PilotData.SetView(m_SelectPilotId, m_NextRarity, "1", "-1");
				}
				else
				{
					m_PilotData.SetView(m_SelectPilotId, m_BaseRarity, m_Parent.m_SelectPilotData.level, m_SelectPilotId);
				}
				m_PilotData.In();

				m_NowPilot.SetActive(false);
				if(m_EvolPilot != null)
				{
					m_EvolPilot.SetActive(false);
				}
				if(m_DogTag  != null)
				{
					m_DogTag.SetActive(false);
				}
				if(m_OtherObj != null)
				{
					m_OtherObj.SetActive(false);
				}
				m_PhaseSub = SubPhase.STATUS;
				break;
			// Once the status view finishes, buttons come back, the screen fades in and the hidden
			// panels are shown again.
			case SubPhase.STATUS:
				if( m_PilotData.IsFinished() )
				{
					m_Parent.SetButtonEnable(true);
					m_PhaseSub = SubPhase.MAIN;
					
					m_Parent.m_ParentScene.FullFadeIn(0.1f, 0);

					m_NowPilot.SetActive(true);
					if(m_EvolPilot != null)
					{
						m_EvolPilot.SetActive(true);
					}
					if(m_DogTag  != null)
					{
						m_DogTag.SetActive(true);
					}
					if(m_OtherObj != null)
					{
						m_OtherObj.SetActive(true);
					}
				}
				break;
			
			// Uses FADE_SEC rather than the 0.3 seconds of the list phases.
			case SubPhase.OUT:
				if( (Time.realtimeSinceStartup - m_StartTime) > FADE_SEC )
				{
					m_PhaseSub = SubPhase.END;
				}
				break;
			// EvolMain is the default; the touch handlers normally set SelectEvolPilot, DogtagList
			// or End before calling PhaseOut.
			case SubPhase.END:
				// 次のフェーズへ遷移.
				if( m_Parent.m_NextPhase == Phase.None )
				{
					m_Parent.m_NextPhase = Phase.EvolMain;
				}
				
				m_IsFinish = true;
				break;
			}
		}
		
		/// <summary>
		/// Slides every group out and hides the result view and the dark overlay, then waits in
		/// OUT.
		/// </summary>
		public override void PhaseOut()
		{
			m_BlackPlate.SetVisible(false);
			m_Parent.ListItemOut(m_NowPilot, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, false, -1f);
			m_Parent.ListItemOut(m_DogTag, 1, MenuStateBase.DIR.RIGHT, 0.0f, false, false, false, -1f);
			m_Parent.ListItemOut(m_EvolPilot, 1, MenuStateBase.DIR.LEFT, 0.0f, false, false, false, -1f);
			m_Parent.ListItemOut(m_OtherObj, 1, MenuStateBase.DIR.RIGHT, 0.0f, false, false, false, -1f);
			if( m_Result != null )
			{
				m_Result.SetActive(false);
			}
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.OUT;
		}
		
		/// <summary>
		/// Only the root is destroyed; every object this phase created sits under it.
		/// </summary>
		public override void Destroy()
		{
			GameObject.Destroy(m_Root);
			m_Root = null;
		}
		
		// ボタンタッチ開始.
		private void TouchBeganProc_Main( MenuSpriteBase sprite )
		{
			// Presses are ignored outside MAIN. The start and dog tag list buttons animate; any
			// other icon starts the long-press timer and is enlarged.
			if( m_PhaseSub != SubPhase.MAIN )
			{
				return;
			}
			string col_name = sprite.GetCollisionName();
			switch( col_name )
			{
			case COL_START:	
			case COL_DOGTAG:
				MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
				menu_sprite.Play(10, 14);
				break;
				
			// タッチ開始時間取得.
			default:
				m_TouchStartTime = Time.time;
				m_TouchColName = col_name;
				
				// 3D空間の処理のためParentを0.1にしている影響でそのままでは子のタッチ判定も1/10になってしまうので
				// 親のScaleを調整して大きさを元に戻す
				sprite.transform.parent.localScale = new Vector3(1.2f,1.2f,1);
				break;
			}
		}
		
		private void TouchEndedProc_Main( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// タッチ終了で概要キャンセル.
			m_TouchStartTime = -1.0f;
			
			// Any release cancels a pending long press and undoes the button or icon press effect,
			// even outside MAIN.
			string col_name = sprite.GetCollisionName();
			switch( col_name )
			{
			case COL_START:	
			case COL_DOGTAG:	
				MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
				menu_sprite.Play(-1, 19);
				break;
			
			default:
				// 3D空間の処理のためParentを0.1にしている影響でそのままでは子のタッチ判定も1/10になってしまうので
				// 親のScaleを調整して大きさを元に戻す
				sprite.transform.parent.localScale = new Vector3(1.0f,1.0f,1);
				break;
			}
			
			// Actions happen only in MAIN and only when the touch ended normally, not when it was
			// cancelled.
			if( m_PhaseSub != SubPhase.MAIN )
			{
				return;
			}
			if( state != TouchScreen.TouchState.Ended )
			{
				return;
			}
			
			// 進化前へ戻る.
			if(col_name == COL_NOWPILOT)
			{
				// A tap on the current pilot returns to the selection list; a tap on the dog tag
				// button opens the dog tag list.
				PhaseOut();
				m_Parent.m_NextPhase = Phase.SelectEvolPilot;
			}
			else if(col_name == COL_DOGTAG)
			{
				PhaseOut();
				m_Parent.m_NextPhase = Phase.DogtagList;
			}
			// 進化開始.
			else if(col_name == COL_START)
			{
				// 確認ダイアログ
				m_PhaseSub = SubPhase.CONFIRM;
			}
			else if(m_TouchColName.IndexOf(COL_SOZAI_DOGTAG) != -1)
			{
				// This branch tests m_TouchColName, the name recorded when the touch began, rather
				// than col_name.
				m_Parent.SetButtonEnable(false);
				m_PhaseSub = SubPhase.DOGTAG_STATUS;
			}
			// The decide sound plays for every release that gets this far, whichever branch ran.
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
		}

		// ボタンタッチ開始.
		private void TouchBeganProc_Result( MenuSpriteBase sprite )
		{
			// Result buttons respond only while the result view is up.
			if( m_PhaseSub != SubPhase.RESULT )
			{
				return;
			}
			MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
			menu_sprite.Play(10, 15);
		}
		private void TouchEndedProc_Result( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if( m_PhaseSub != SubPhase.RESULT )
			{
				return;
			}
			MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
			menu_sprite.Play(-1, 19);
			
			if( state != TouchScreen.TouchState.Ended )
			{
				return;
			}
			string col_name = sprite.GetCollisionName();
			// Exit goes to the Unit menu state through the parent's End phase. Continue goes back
			// to the selection list for another promotion.
			if(col_name == COL_EVOLEND)
			{
				m_Parent.m_NextState = MenuSceneMain.MenuState.Unit;
				m_Parent.m_NextPhase = Phase.End;
				PhaseOut();
			}
			else if(col_name == COL_EVOLNEXT)
			{
				m_Parent.m_NextPhase = Phase.SelectEvolPilot;
				PhaseOut();
			}

			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			
			// メニュー上で手前に表示しているので消す
			m_PilotCard.SetVisible(false);
			// The large result card is hidden and buttons are restored whichever button was
			// released with Ended.
			m_Parent.SetButtonEnable(true);
		}
		
		private void CreatePilotData(GameObject parent, string pilotId, string rarity, string level, string colname, bool useFace = true, bool levelMax = false)
		{
			// Builds one status panel under parent: base frame, optionally the name line, icon and
			// name, then level, leader skill and four stats. levelMax colours the level text
			// yellow.
			M_pilot_rarity rarityData  = PilotTable.Get(pilotId, rarity);
			M_pilot_param param = PilotParamTable.Get(pilotId, rarity, level);

			MenuSprite menuAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			menuAnim.name = "StatusBase";
			menuAnim.transform.parent = parent.transform;
			// The y offset is measured against parent's local y at the time of the call.
			menuAnim.transform.localPosition = new Vector3(0f, 568f - parent.transform.localPosition.y, -5f);
			menuAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/pilot_status_anime_1_ssa",1);

			if( useFace )
			{
				MenuSprite nameLineAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				nameLineAnim.name = "NameLine";
				nameLineAnim.transform.parent = parent.transform;
				nameLineAnim.transform.localPosition = new Vector3(0f, 568f - parent.transform.localPosition.y, -5f);
				nameLineAnim.ChangeAnime("ssa/Menu/PilotEvol/assets/name_line_anime_1_ssa",1);
				
				GameObject bace_icon = new GameObject("pilot_base_icon");
				bace_icon.transform.parent = parent.transform;
				bace_icon.transform.localPosition = new Vector3(76f, 235, -10);
				SetupCardIcon( bace_icon, int.Parse(pilotId), int.Parse(rarity),colname);
			}
			
			if( useFace )
			{
				MenuText name = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				name.transform.parent = parent.transform;
				name.transform.localPosition = new Vector3(145f, 290, -10);
				name.SetAnchor(TextAnchor.MiddleLeft);
				name.SetText(StringTable.Instance.GetText(rarityData.name_text_id));
				name.SetColor(Color.white);
				name.SetCharacterSize(10);
			}
			
			MenuText lv_status = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			lv_status.transform.parent = parent.transform;
			lv_status.transform.localPosition = new Vector3(215f, 250, -10);
			lv_status.SetAnchor(TextAnchor.MiddleCenter);
			lv_status.SetAlignment(TextAlignment.Center);
			lv_status.SetText(level+"/"+rarityData.max_level);
			lv_status.SetColor( levelMax? Color.yellow : Color.white);
			lv_status.SetCharacterSize(10);
			
			MenuText skill = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			skill.transform.parent = parent.transform;
			skill.transform.localPosition = new Vector3(220f, 195, -10);
			skill.SetColor(Color.white);
			skill.SetCharacterSize(10);
			// An empty or "-1" leader skill id shows the no-skill text; otherwise the skill table
			// gives the name.
			if(rarityData.leader_skill_id == string.Empty || rarityData.leader_skill_id == "-1")
			{
				skill.SetText("スキルなし");
			}
			else
			{
				M_leader_skill leaderskill = PilotSkillTable.Get(rarityData.leader_skill_id);
				skill.SetText(PilotSkillTable.GetSkillName(leaderskill, rarityData.leader_skill_id, rarityData.rarity));
			}
			
			string[] txt_param = {param.technique,param.vitality_multiple_ratio,param.attack_multiple_ratio,param.mobility_multiple_ratio};
			for(int i=0;i<4;++i)
			{
				MenuText status = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				status.transform.parent = parent.transform;
				// Two-by-two grid: i%2 picks the column and i/2 the row. Example: i=0 at
				// (382,250), i=1 at (553,250), i=2 at (382,215), i=3 at (553,215).
				status.transform.localPosition = new Vector3(382f + (171*(i%2)), 250f - (35*(i/2)),-10);
				status.transform.localScale = new Vector3(0.9f,1,1);
				status.SetAnchor(TextAnchor.MiddleCenter);
				status.SetAlignment(TextAlignment.Center);
				status.SetText(PilotTable.GetParcentTxt(txt_param[i]));
				status.SetColor(Color.white);
				status.SetCharacterSize(10);
			}
		}

		private void UpdateBtnState()
		{
			// Frame 20 and no collision while m_Error is set; otherwise frame 0 with touches
			// enabled.
			if(m_Error)
			{
				m_BtnStart.Stop(20);
				m_BtnStart.SetCollisionOff(true);
			}
			else
			{
				m_BtnStart.Stop(0);
				m_BtnStart.SetCollisionOff(false);
			}
		}
		
		private void ErrorCheck()
		{
			// Checks in order: money, materials, level, then no recipe. Each failure sets m_Error
			// and overwrites the message, so the last failing check is the one shown. It also
			// rebuilds the queue of extra confirmations.
			string msg = StringTable.Instance.GetText("menu_evol_ok");
			
			m_Error = false;
			m_Message.SetText(msg);
			m_Message.SetColor(Color.white);
			m_Message.SetFadeEnable(false);
			
			if(m_EvolRecipe != null)
			{
				if(int.Parse(UserStatusManager.Get().money) < int.Parse(m_useMoney))
				{
					m_Error = true;
					msg = StringTable.Instance.GetText("menu_evol_money_error");
					m_Message.SetText(msg);
					m_Message.SetFadeColor(0, Color.red);
					m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED);
					m_Message.SetFadeEnable(true);
				}
			}

			if( m_SozaiMissing ) 
			{
				m_Error = true;
				msg = StringTable.Instance.GetText("menu_evol_item_error");
				m_Message.SetText(msg);
				m_Message.SetFadeColor(0, Color.red);
				m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED);
				m_Message.SetFadeEnable(true);
			}

			if(!m_LevelMax)
			{
				m_Error = true;
				msg = StringTable.Instance.GetText("menu_evol_level_error");
				m_Message.SetText(msg);
				m_Message.SetColor(Color.red);
				m_Message.SetFadeColor(0, Color.red);
				m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED);
				m_Message.SetFadeEnable(true);
			}

			if(m_NoEvol)
			{
				m_Error = true;
				m_Message.SetText("このキャラはこれ以上昇格出来ません");
				m_Message.SetFadeColor(0, Color.red);
				m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED);
				m_Message.SetFadeEnable(true);
			}
			
			// One HighRarity entry is queued if any recipe dog tag has rarity 4 or more; the loop
			// stops at the first such tag.
			m_ConfirmDialog.Clear();
			
			// 確認ダイアログを出さないといけないかチェックをする
			if(m_EvolRecipe != null)
			{
				for( int i=0;m_EvolRecipe.Length>i;++i )
				{
					string id = m_EvolRecipe[i].dog_tag_id;
					
					M_dog_tag dogtag = DogtagTable.Get(id);
					if(int.Parse(dogtag.rarity) >= 4)
					{
						m_ConfirmDialog.Add(ExecCheck.HighRarity);
						break;
					}
				}
			}
		}

		void SetupCardIcon( GameObject base_obj, int pilotId, int rarity, string colName ) 
		{
			// Builds a pilot icon with background and frame. The icon gets colName as its
			// collision, so touches reach the main handlers.
			DrawIcon.CreateIconPilotBG(base_obj, false);

			MenuSprite icon = DrawIcon.CreateIconPilot(base_obj, pilotId, rarity);
			M_pilot_rarity rarityData  = PilotTable.Get(pilotId, rarity);
			DrawIcon.CreateIconFrameLargeGrade(base_obj, rarity, int.Parse(rarityData.attr_id), false);

			icon.CreateCollision( colName );
			icon.m_TouchBeganProc = this.TouchBeganProc_Main;
			icon.m_TouchEndedProc = this.TouchEndedProc_Main;
		}

		void CreateEvolAnimation()
		{
			// Builds the inactive animation layers, the before and after cards and a skip button,
			// then fades out. EvolAnimation waits for that fade before showing anything.
			m_EvolAnimObj = new GameObject( "EvolAnimObj" );
			m_EvolAnimObj.transform.parent = m_Root.transform;
			m_EvolAnimObj.transform.localPosition = new Vector3(-319f, 568, -200);
			{
				m_EvolAnimBG = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_EvolAnimBG.transform.parent = m_EvolAnimObj.transform;
				m_EvolAnimBG.transform.localPosition = new Vector3( 0, 0, 20 );
				m_EvolAnimBG.SetPlayAtStart( false );
				m_EvolAnimBG.ChangeAnime("ssa/Menu/Shoukaku/assets/bg_anime_1_ssa", 1 );
				m_EvolAnimBG.Stop(0);
				
				m_EvolAnimCardBack = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_EvolAnimCardBack.transform.parent = m_EvolAnimObj.transform;
				m_EvolAnimCardBack.transform.localPosition = new Vector3( 0, 0, 10 );
				m_EvolAnimCardBack.SetPlayAtStart( false );
				m_EvolAnimCardBack.ChangeAnime("ssa/Menu/Shoukaku/assets/back_anime_1_ssa", 1 );
				m_EvolAnimCardBack.Stop(0);
				
				m_EvolAnimCard = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_EvolAnimCard.transform.parent = m_EvolAnimObj.transform;
				m_EvolAnimCard.transform.localPosition = new Vector3( 0, 0, 0 );
				m_EvolAnimCard.SetPlayAtStart( false );
				m_EvolAnimCard.ChangeAnime("ssa/Menu/Shoukaku/assets/card_anime_1_ssa", 1 );
				m_EvolAnimCard.Stop(0);
				
				m_EvolAnimCardFront = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_EvolAnimCardFront.transform.parent = m_EvolAnimObj.transform;
				m_EvolAnimCardFront.transform.localPosition = new Vector3( 0, 0, -10 );
				m_EvolAnimCardFront.SetPlayAtStart( false );
				m_EvolAnimCardFront.ChangeAnime("ssa/Menu/Shoukaku/assets/front_anime_1_ssa", 1 );
				m_EvolAnimCardFront.Stop(0);
				// Moves the front layer to the "Top" layer so it is drawn above the cards.
				UtilityFunc.SetLayerRecursively( m_EvolAnimCardFront.gameObject, LayerMask.NameToLayer( "Top" ) );
				
				m_EvolAnimCardObjBefore = CardPilot.Create(m_EvolAnimObj, "EvolCard_Before");
				m_EvolAnimCardObjBefore.SetSize( EVOLANIM_CARDSIZE );
				
				m_EvolAnimCardObjAfter = CardPilot.Create(m_EvolAnimObj, "EvolCard_After");
				m_EvolAnimCardObjAfter.SetSize( EVOLANIM_CARDSIZE );
				
				MenuSprite skip_btn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				skip_btn.transform.parent = m_EvolAnimObj.transform;
				skip_btn.transform.localPosition = new Vector3( 560f, -50f, -50f );
				skip_btn.SetPlayAtStart( false );
				skip_btn.ChangeAnime("ssa/Menu/Common/assets/button_skip_ssa", 1 );
				skip_btn.Stop(0);
				skip_btn.CreateCollision("col_evolanim_skip");
				skip_btn.m_TouchBeganProc = this.TouchBeganProc_Skip;
				skip_btn.m_TouchEndedProc = this.TouchEndedProc_Skip;
				
				// Both cards are assigned and made visible here so their textures load; state 0
				// waits until both report loaded.
				m_EvolAnimCardObjBefore.SetID(int.Parse(m_SelectPilotId),int.Parse(m_BaseRarity));
				m_EvolAnimCardObjBefore.SetVisible(true);
				
				m_EvolAnimCardObjAfter.SetID(int.Parse(m_SelectPilotId),int.Parse(m_NextRarity));
				m_EvolAnimCardObjAfter.SetVisible(true);
				
				m_EvolAnimObj.SetActive( false );
			}
			
			m_Parent.m_ParentScene.FullFadeOut(0.2f, 0);
			
			// Resets the animation and sound counters. The sound list is created here if missing,
			// because state 3 sets it to null.
			m_EvolState = 0;
			m_EvolSound = 0;
			if( m_EvolSoundList == null )
			{
				m_EvolSoundList = new List<GameObject>();
			}
		}
		
		void EvolAnimation()
		{
			// Steps: 0 waits for the fade and card loads; 1 plays frames 0 to 138; 2 plays 138 to
			// 212; 3 tears down after the fade and goes to RESULT; 999 shows a retry dialog.
			switch( m_EvolState )
			{
			case 0:
				if( m_Parent.m_ParentScene.IsMenuFade() )
				{
					break;
				}
				// 進化画像未取得の場合は進化しない
				if( m_EvolAnimCardObjBefore.IsLoaded() == false )
				{
					break;
				}
				if( m_EvolAnimCardObjAfter.IsLoaded() == false )
				{
					break;
				}
				// A load error on either card leads to 999, where the retry reloads both textures
				// and restarts from 0.
				if(m_EvolAnimCardObjBefore.IsResourceError())
				{
					m_EvolState = 999;
				}
				else if(m_EvolAnimCardObjAfter.IsResourceError())
				{
					m_EvolState = 999;
				}
				else
				{					
					// Hides the circle menu and every panel and plays all four layers from 0 to
					// 138 with the before card showing.
					CircleMenu.Instance.SetVisible( false );
					
					// 進化後のキャラを隠す
					m_NowPilot.SetActive(false);
					m_EvolPilot.SetActive(false);
					m_DogTag.SetActive(false);
					m_OtherObj.SetActive(false);
					m_EvolAnimCardObjAfter.SetVisible(false);
					m_EvolAnimObj.SetActive(true);
					
					m_EvolAnimBG.Play(0,138, false);
					m_EvolAnimCardBack.Play(0,138, false);
					m_EvolAnimCard.Play(0,138, false);
					m_EvolAnimCardFront.Play(0,138, false);
					m_EvolAnimCardParts = m_EvolAnimCard.GetPartsRes( "card1" );
					
					m_Parent.m_ParentScene.FullFadeIn(0.2f, 0);
					
					++m_EvolState;
				}
				break;
			case 1:
				// At frame 138 the after card replaces the before card in the same place and size.
				// The layers continue to 212 and the first upgrade sound starts.
				if( m_EvolAnimCardFront.GetFrame() >= 138f)
				{
					m_EvolAnimCardObjBefore.SetVisible(false);
					m_EvolAnimCardObjAfter.SetVisible(true);
					
					m_EvolAnimCardObjAfter.transform.localPosition = m_EvolAnimCardObjBefore.transform.localPosition;
					m_EvolAnimCardObjAfter.transform.localScale = m_EvolAnimCardObjBefore.transform.localScale;
					
					m_EvolAnimBG.Play(138,212, false);
					m_EvolAnimCardBack.Play(138,212, false);
					m_EvolAnimCard.Play(138,212, false);
					m_EvolAnimCardFront.Play(138,212, false);

					++m_EvolState;

					GameObject soundObj = SoundPlayer.InstantinateSoundObject(Sound.SE.SE042_MN_UPGRADE1);
					soundObj.GetComponent<SoundSource>().Play();
					m_EvolSoundList.Add(soundObj);
				}
				
				// The second upgrade sound starts once, when the front layer reaches frame 12.
				if( m_EvolSound == 0 )
				{
					if( m_EvolAnimCardFront.GetFrame() >= 12f )
					{
						++m_EvolSound;
						GameObject soundObj = SoundPlayer.InstantinateSoundObject(Sound.SE.SE043_MN_UPGRADE2);
						soundObj.GetComponent<SoundSource>().Play();
						m_EvolSoundList.Add(soundObj);
					}
				}
				break;
			case 2:
				// At frame 205 a fade-out starts, shortly before the 212 end frame.
				if( m_EvolAnimCardFront.GetFrame() >= 205f)
				{
					m_Parent.m_ParentScene.FullFadeOut(0.2f, 0);
					++m_EvolState;
				}
				break;
			case 3:
				// After the fade, stops and destroys the sounds, restores the menu and panels and
				// deletes the animation. It then moves to RESULT and to state 4, which no case
				// handles.
				if( m_Parent.m_ParentScene.IsMenuFade() )
				{
					break;
				}
			
				foreach( GameObject soundObj in m_EvolSoundList)
				{
					if( soundObj == null )
					{
						continue;
					}
					soundObj.GetComponent<SoundSource>().Stop();
					GameObject.Destroy(soundObj);
				}
				m_EvolSoundList.Clear();
				m_EvolSoundList = null;
			
				CircleMenu.Instance.SetVisible( true );
				
				// 進化後のキャラを表示
				m_NowPilot.SetActive(true);
				m_EvolPilot.SetActive(true);
				m_DogTag.SetActive(true);
				m_OtherObj.SetActive(true);
				
				GameObject.Destroy( m_EvolAnimObj );
			
				// 進化結果
				m_PhaseSub = SubPhase.RESULT;

				++m_EvolState;
				break;
			
			
			// リソース読み込み失敗
			case 999:
				// The dialog is opened only when none is already shown, so it is not stacked each
				// frame.
				if(!m_Parent.m_ParentScene.IsDispMessageDialog())
				{
					m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), 
					                                         MenuMessageDialog.Type.Retry, (isYes) => 
					{
						m_EvolState = 0;
						m_EvolAnimCardObjBefore.TextureReload();
						m_EvolAnimCardObjAfter.TextureReload();
					});
				}
				break;
			}
			
			// While the card moves, both card objects follow "card1" for the current frame of
			// m_EvolAnimCard. y is negated and size is EVOLANIM_CARDSIZE times the part's scale.
			if( m_EvolState == 1 ||
			    m_EvolState == 2 )
			{
				int idx = (int)(m_EvolAnimCard.GetFrame());
				
				float pos_x = m_EvolAnimCardParts.PosX( idx );
				float pos_y = m_EvolAnimCardParts.PosY( idx );
				
				float scale_x = m_EvolAnimCardParts.ScaleX( idx );
				float scale_y = m_EvolAnimCardParts.ScaleY( idx );
				
				if( m_EvolAnimCardObjBefore.IsVisible() )
				{
					m_EvolAnimCardObjBefore.SetPosition(pos_x, -pos_y, 0);
					m_EvolAnimCardObjBefore.SetSize(EVOLANIM_CARDSIZE * scale_x, EVOLANIM_CARDSIZE * scale_y);
				}
				
				if( m_EvolAnimCardObjAfter.IsVisible() )
				{
					m_EvolAnimCardObjAfter.SetPosition(pos_x, -pos_y, 0);
					m_EvolAnimCardObjAfter.SetSize(EVOLANIM_CARDSIZE * scale_x, EVOLANIM_CARDSIZE * scale_y);
				}
			}
		}
		
		// ボタンタッチ開始.
		private void TouchBeganProc_Skip( MenuSpriteBase sprite )
		{
			// Skip only responds while the animation is in state 1 or 2.
			if( m_EvolState == 1 ||
			   	m_EvolState == 2 )
			{
				MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
				menu_sprite.Play(10, 15);
			}
		}
		
		private void TouchEndedProc_Skip( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Skipping fades out and jumps to state 3, which waits for the fade and then does the
			// same teardown as a full playback.
			if( m_EvolState == 1 ||
			    m_EvolState == 2 )
			{
				MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
				menu_sprite.Play(-1, 19);
				
				if( state != TouchScreen.TouchState.Ended )
				{
					return;
				}
				
				m_Parent.m_ParentScene.FullFadeOut(0.2f, 0);
				m_EvolState = 3;
			}
		}
	}
}
