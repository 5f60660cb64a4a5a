/*
 * Runs a menu state where the player picks a plan from a sortable list and then runs that plan to
 * produce a robot. The outer class owns a root object, a short help strip and an integer phase.
 * Its Update builds a PhaseBase subclass on the first frame of SelectPlan or DevelopMain, updates
 * it every frame, and destroys it once IsFinish turns true, then moves to m_NextPhase. Phase
 * objects pass data back by writing the parent's m_NextPhase, m_NextState and m_SelectPlanData;
 * the list phase stores the picked plan there and the develop phase reads it in Init. Leaving the
 * state goes through StateOut, a timed Out phase, and then End, which requests m_NextState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

// 開発
internal class MenuStateTrail_Develop : MenuStateBase
{
	/// <summary>
	/// Parent of everything this state creates; each phase parents its own root under it, so
	/// destroying it here removes the whole hierarchy.
	/// </summary>
	private GameObject m_Root = null; // ステート全体のルート

	/// <summary>
	/// State requested in End. None means End only marks this state finished and does not request a
	/// change.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState = MenuSceneMain.MenuState.None;
	/// <summary>
	/// Phase to enter after the current phase object finishes. Phase handlers set it; the outer
	/// Update resets it to None after each switch. Each phase's END step fills in DevelopMain when
	/// it is still None.
	/// </summary>
	private Phase m_NextPhase = Phase.None; // 次のフェイズ
	
	/// <summary>
	/// Current phase object; null between a phase finishing and the next one being built on its
	/// first frame.
	/// </summary>
	private PhaseBase m_PhaseObj = null; // フェイズ制御用

	private int m_SozaiSelectId = 0;

	/// <summary>
	/// Created in Init under m_Root. SetButtonEnable pauses its scroll whenever input is locked.
	/// </summary>
	private ShortHelp m_Help = null; // ショートヘルプ

	/// <summary>
	/// Plan picked in the list. The list callback writes it, Phase_DevelopMain.Init reads its
	/// robot_id, and list rebuilds scroll back to it. It lives on the outer object, so the last
	/// pick survives switches between phases.
	/// </summary>
	private T_user_has_robot_plan m_SelectPlanData = new T_user_has_robot_plan(); // 選択中の計画

	// 状態遷移
	private enum Phase
	{
		/// <summary>
		/// Phases are stored as int through SetPhase/GetPhase. ProcReturnBtn computes the previous
		/// phase as phase-1, so DevelopMain must stay directly after SelectPlan.
		/// </summary>
		In = 0,
		SelectPlan,
		DevelopMain,
		Out,
		/// <summary>
		/// Back-button phase: it only updates the existing phase object until that object finishes
		/// and never builds a new one.
		/// </summary>
		ReturnPhase,
		End,
		/// <summary>
		/// Idle value set after End, so Update does nothing more.
		/// </summary>
		None,
	}

	/* ファクトリーメソッド、コンストラクタ、デストラクタ、初期化 */
	
	// コンストラクタ
	public MenuStateTrail_Develop(MenuSceneMain parent) : base(parent)
	{}

	// 初期化
	public override void Init()
	{
		m_SozaiSelectId = 0;
		
		// 明示的に戻るボタンを有効にする
		m_ParentScene.SetReturnObjRenderEnable(true);
		
		// ルートオブジェクトを生成
		m_Root = new GameObject("State_RoboDevelop");

		// ShortHelp生成
		m_Help = ShortHelp.Create(m_Root);
		// Positions the help strip and hides it until the list phase shows it with its text.
		m_Help.SetYPos(312.0f);
		m_Help.SetVisible(false);

		// フェイズ設定
		SetPhase((int)Phase.In);
		// No target state yet. ProcReturnBtn or the develop handlers set one before End reads it.
		m_NextState = MenuSceneMain.MenuState.None;

		// The shared blink timer is restarted here and again whenever a phase object is
		// initialised, so it restarts with each new screen.
		TextBlinkTimer.Init(true);

		// 開始モーション
		ListItemIn(m_Root, 1, DIR.LEFT);
		
		// 画面をフェードイン
		m_ParentScene.MenuFadeIn(0.2f);
	}

	/* 通常メソッド */
	
	// 戻るボタン処理
	public override void ProcReturnBtn()
	{
		// On the plan list, back leaves the whole state toward Unit. On the develop screen it
		// slides that screen out and returns to the list. Other phases ignore it, including Out,
		// End and ReturnPhase, so repeated presses during a transition do nothing.
		int phase = GetPhase();
		switch( phase )
		{
			case (int)Phase.SelectPlan:	// ロボ選択
				// ユニット選択へ
				StateOut();
				// Set after StateOut. Both only write fields; End reads this value frames later,
				// once Out has timed out.
				m_NextState = MenuSceneMain.MenuState.Unit;
				break;

			case (int)Phase.DevelopMain:	// 開発画面
				// 計画に戻る
				m_NextPhase = (Phase)(phase-1);
				// Starts the develop screen's exit motion and switches its sub-phase to OUT, with
				// its timer reset.
				m_PhaseObj.PhaseOut();
				// ReturnPhase only updates the existing object. The list object is built later,
				// when Update enters SelectPlan.
				SetPhase((int)Phase.ReturnPhase);
				break;

			default:
				break;
		}
	}

	// 毎フレーム呼び出される
	public override void Update()
	{
		// Ticked every frame, whatever the phase.
		TextBlinkTimer.UpdateTimer();
		
		switch( (Phase)GetPhase() )
		{
			case Phase.In:		// 開始モーション
				// In lasts one frame. The slide-in started in Init keeps running on its own while
				// the list phase is built on the next frame.
				SetPhase((int)Phase.SelectPlan);
				break;
			
			// 選択中
			case Phase.SelectPlan:	// ロボ選択
			// Both interactive phases share this path. On the phase's first frame (IsInitPhase)
			// the matching object is built; on later frames it is updated, and once finished it is
			// destroyed and Update moves to m_NextPhase.
			case Phase.DevelopMain:	// 開発画面
				// フェイズ内処理
				if( IsInitPhase() )
				{
					// 初期化
					switch( GetPhase() )
					{
						case (int)Phase.SelectPlan:
							// ShortHelp
							StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_DEVELOP);
							// The list phase sets the menu title and the help text; the help strip
							// stays hidden during DevelopMain.
							m_PhaseObj = new Phase_SelectPlan();
							m_Help.SetVisible(true);
							m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_008"));
							break;

						case (int)Phase.DevelopMain:	// 開発画面
							// Its Init dereferences m_SelectPlanData, which the list callback has
							// just replaced with the picked plan.
							m_PhaseObj = new Phase_DevelopMain();
							m_Help.SetVisible(false);
							break;

					}
					// Each case above assigns m_PhaseObj, so Init always has an object here. Init
					// receives this state so phases can reach m_Root, m_Help and the shared
					// fields.
					m_PhaseObj.Init(this);
					
					// Cleared after Init, so the next phase comes only from what this phase object
					// decides.
					m_NextPhase = Phase.None;

					TextBlinkTimer.Init(true);
				}
				else
				{
					// 更新
					m_PhaseObj.Update();

					// 終了判定
					if( m_PhaseObj.IsFinish() )
					{
						// 終了
						m_PhaseObj.Destroy();
						// Nulled so the outer Destroy does not destroy a finished phase a second
						// time.
						m_PhaseObj = null;

						// 次のフェイズへ
						SetPhase((int)m_NextPhase);
						m_NextPhase = Phase.None;
					}
				}

				break;

			// 戻りフェイズ
			case Phase.ReturnPhase:
					// 更新
					m_PhaseObj.Update();

					// 終了判定
					if( m_PhaseObj.IsFinish() )
					{
						// 終了
						m_PhaseObj.Destroy();
						// Same teardown as the interactive path. The phase chosen by ProcReturnBtn
						// (SelectPlan) is entered next and its object is built on its first frame.
						m_PhaseObj = null;

						// 次のフェイズへ
						SetPhase((int)m_NextPhase);
						m_NextPhase = Phase.None;
					}
				break;

			case Phase.Out:		// 終了モーション
				// StateChangeSec comes from the base class and gives the slide-out started in
				// StateOut time to finish.
				if( GetPhaseSec() > StateChangeSec )
				{
					SetPhase((int)Phase.End);
				}
				break;
				
			case Phase.End:		// 終了
				// Stateを遷移する場合
				if( m_NextState != MenuSceneMain.MenuState.None )
				{
					// Stateを遷移する
					GameData.ClearLastSortList();
					// The sort history is cleared only when requesting another state. Going from
					// DevelopMain back to SelectPlan inside this state keeps it.
					ReqChangeState(m_NextState);
				}
				
				// Scene遷移を行う場合はISceneの破棄に任せる
				SetFinishState(true);
				
				// The finish flag is set whether or not a state was requested. Scene changes are
				// left to the scene's own teardown. Moving to None stops any repeat.
				SetPhase((int)Phase.None);
				break;

			default:
				break;
		}
	}

	// Stateアウト
	public override void StateOut()
	{
		// Hides the help strip, slides the root out and enters Out. It does not touch m_PhaseObj;
		// a live phase object stays until Destroy.
		m_Help.SetVisible(false);

		// 終了モーション
		ListItemOut(m_Root, 1, DIR.LEFT);

		SetPhase((int)Phase.Out);
	}

	// 破棄
	public override void Destroy()
	{
		// フェイズ
		if( m_PhaseObj != null )
		{
			// The phase is destroyed first because its Destroy also tears down objects it created
			// outside its root, such as the list, sort dialog and buttons of the list phase.
			m_PhaseObj.Destroy();
			m_PhaseObj = null;
		}

		// ShortHelpは親で破棄しているので不要

		// 削除
		UnityEngine.Object.Destroy(m_Root);
		// Removes the root and every child, including phase roots.
		m_Root = null;
	}

	/* ヘルパーメソッド */

	// ボタン操作の有効/無効を切り替える
	public void SetButtonEnable(bool flg)
	{
		// Locks or unlocks all input at once: the circle menu, the parent scene's buttons and the
		// help scroll. Callers pair false and true calls around dialogs, loading, sorting and
		// animations.
		CircleMenu.Instance.SetEnable(flg);
		m_ParentScene.SetButtonEnable(flg);
		m_Help.SetScrollPause(!flg);
	}

	// -----------------------------------------------

	// 各Phaseの基礎クラス
	public abstract class PhaseBase
	{
		// プロパティ

		// 各フェイズで使う
		public GameObject		m_Root;				// 画面のルートオブジェクト
		/// <summary>
		/// Set by each subclass's Init before anything else uses it.
		/// </summary>
		public	MenuStateTrail_Develop		m_Parent;
		/// <summary>
		/// Goes from false to true once; a finished object is destroyed and never reused.
		/// </summary>
		public bool		m_IsFinish = false; // フェイズ完了判定

		// コンストラクタ
		protected PhaseBase()
		{}

		// 初期化
		public abstract void Init(MenuStateTrail_Develop parent);

		// 毎フレーム呼び出される
		public abstract void Update();

		// 破棄
		public abstract void Destroy();

		// フェイズ外にアウト
		public abstract void PhaseOut();

		// 完了判定
		public bool	IsFinish()
		{
			// Polled by the outer Update every frame.
			return m_IsFinish;
		}

		// ルートオブジェクト
		public GameObject GetObj()
		{
			// The phase's own root, which each subclass parents under the state's root.
			return m_Root;
		}

	} // public abstract class PhaseBase

	// -----------------------------------------------

	// 計画選択クラス
	public class Phase_SelectPlan : PhaseBase
	{
		// 表示するリストは4種類(武器が重複する現時点では違いはなし)
		private const int TYPE_NUM = 4;
		
		/// <summary>
		/// Holds the list's item root, which is reparented here at the end of Init.
		/// </summary>
		private GameObject					m_Main;		// メインのグループ

		/// <summary>
		/// Advanced only by Update and the button handlers; button actions check for SELECT.
		/// </summary>
		private SubPhase					m_PhaseSub;	// サブフェイズ

		/// <summary>
		/// IN waits 0.3 s, then goes to SELECT, or to LIST_ZERO with a dialog when there are no
		/// plans. SELECT runs the list. SORT stays while the sort dialog is open. OUT waits 0.3 s
		/// after PhaseOut. END sets the next phase and finishes.
		/// </summary>
		private enum SubPhase
		{
			IN = 0,
			LIST_ZERO,
			SELECT,
			SORT,
			OUT,
			END,
			NONE,
		}

	// リスト部分
		private float m_StartTime;							// 状態開始時間

		/// <summary>
		/// The plan list. Its item root ends up under m_Main, and its contents drive the empty
		/// check and sort saving.
		/// </summary>
		private MenuListTrailPlan m_MenuListPlan = null; // 有効視覚素材リスト
		
		private SortDialog m_SortDialog = null; // ソートダイアログ
		private MenuListButton m_MenuListBtn = null; // リストボタン


		// 初期化
		public override void Init(MenuStateTrail_Develop parent)
		{
			// -1 means not started. The real start time is taken at the end of Init, after
			// everything is built.
			m_StartTime = -1.0f;
			
			m_Parent = parent;
			
			// フェイズ用オブジェクト生成
			m_Root = new GameObject("Phase_SelectPlan");
			
			// ルートオブジェクトを親オブジェクトとリンク
			m_Root.transform.parent = parent.m_Root.transform;
			
			// ルートオブジェクトの座標をnullで初期化
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			// メインのグループ
			m_Main = new GameObject("_Main");
			m_Main.transform.parent = m_Root.transform;
			m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			// Every new list phase starts in IN, so input waits 0.3 s after the build.
			m_PhaseSub = SubPhase.IN;
			
			// ListItemManager作成

			// 表示するロボの種類
			SortDialog.SORT_VIEW	viewType = SortDialog.SORT_VIEW.TRAIL_PLAN;	// 人型ロボのみ

			// 最後のソートルールを取得
			GameDefine.SORT_RULE		sortRule = GameData.GetLastSort();

			// 最後のソートが該当のViewで無理な場合
			if( SortDialog.CheckEnableSort(viewType, sortRule) == false )
			{
				// デフォルトのソートにする
				sortRule = SortDialog.GetSortRuleDefault( viewType );
			}

			// ソートリストの最後を取得
			List<GameDefine.SORT_RULE>	sro = GameData.GetLastSortList();

			// リストが存在する
			// かつ、ソートリストの最後が該当のViewで使えるソートの場合
			if( sro.Count > 0 &&
			    SortDialog.CheckEnableSort(viewType, sro[sro.Count-1]) )
			{
				// ソートリストの最後をソートへ
				sortRule = sro[sro.Count-1];
			}
			else
			{
				// 該当のViewで使えないソートの場合
				// リストに追加する
				GameData.InsertLastSortList(sortRule);
			}

			// リストで登録されてる情報をアイコン化にしておく
			bool iconList = GameData.GetLastIsIconList();

			// 台数ランキングから直接推移してきた場合
			// 強制的にリスト表示にしておく
			if( m_FastList == true )
			{
				// m_FastList is static and starts true. The first list built while it is true uses
				// list layout whatever was stored; after that it is false, and the stored
				// icon/list choice applies.
				iconList = false;
				m_FastList = false;
			}

			// リスト生成
			m_MenuListPlan = new MenuListTrailPlan( m_Parent.m_ParentScene );
			// sortRule is already resolved here. It starts as the stored last sort, is replaced by
			// the view's default if TRAIL_PLAN can't use it, and is then overridden by the newest
			// sort-history entry when that entry is usable. Otherwise the resolved rule is
			// appended to the history, so the history ends with the rule the list is built with.
			m_MenuListPlan.Init
			(
				0.0f,
				new Vector2
				(
				 	64.0f,
					0.0f
				),
				new Vector2( 0.0f, -100.0f ),
				new Vector2
				(
					640.0f,
					750.0f
				),
				SelectItemCallback,
				sortRule,
				false,
				false,
				iconList,
				0
			);
			
			// 「回」表示はある
			m_MenuListPlan.SetItemNumEnable(true);
			
			// リスト部分を最初にスクロールのみさせる
			m_MenuListPlan.SetListPhase( MenuListBase.Phase.SCROLL_ONLY );
			
			// ちょっとずつソートリストにそってソート
			if( sro .Count > 1 )
			{
				// Replays the history from newest to oldest, applying each rule the view allows.
				// Example: history [A, B, C], all usable, sorts by C, then B, then A, and sortRule
				// ends as A, which the dialog and button text then show. With one entry or none
				// the list was already built with the right rule, so the replay is skipped.
				int sortNum = sro.Count-1;
				GameDefine.SORT_RULE lastSortType = GameDefine.SORT_RULE.NONE;

				for( int idx=sortNum; idx>=0; --idx )
				{
					// ソートルールの表示判定
					if(SortDialog.CheckEnableSort(viewType, sro[idx]) == true)
					{
						// Each usable rule is applied to the data in turn. One redraw follows
						// after the loop.
						m_MenuListPlan.DataListSort(sro[idx]);
						lastSortType = sro[idx];
					}
				}
				
				// ソートした状態で更新
				m_MenuListPlan.UpdateDrawItemList(true, false);
				
				// ここも差し替え
				sortRule = lastSortType;
			}

			
			// 前回位置復帰
			if( m_Parent.m_SelectPlanData != null )
			{
				// 前回選択の対象のデータIDが存在しない場合は最初の
				int dataIdx = m_MenuListPlan.GetDataIdx(int.Parse(m_Parent.m_SelectPlanData.robot_id), false);

				// GetDataIdx gives -1 when the previous robot_id is not in the list; the view then
				// falls back to the first item.
				if( dataIdx == -1 )
				{
					dataIdx = 0;
				}
				
				// ソートスクロールをセット
				float pos = m_MenuListPlan.GetListItemManager().GetItemViewScrollPos( dataIdx );
				
				// Scroll offsets run from 0 at the top down to a negative end offset, so the item
				// position is negated and clamped into that range. Example: end offset -1200, item
				// at 300 gives -300; an item at 1500 gives -1500, clamped to -1200.
				pos = Mathf.Min( 0.0f, Mathf.Max( m_MenuListPlan.GetMenuScroll().GetScrollEndOffset(), -pos ) );
				m_MenuListPlan.GetMenuScroll().SetScrollOffset(pos);
				
				// Redraws after moving the scroll so the visible items match the new offset.
				m_MenuListPlan.UpdateDrawItemList(true, false);
			}
			
			// ルートの親をメイングループにセットする
			m_MenuListPlan.GetItemRoot().transform.parent = m_Main.transform;
			
			// 開始モーション
			m_Parent.ListItemIn(m_Root, 1, DIR.LEFT, 0.014f);
			
			// 以下ソートばたばた
			
			// ソートダイアログ生成
			m_SortDialog = new SortDialog();
			// Built with the final sortRule, so the dialog's current choice matches what the list
			// shows.
			m_SortDialog.Init(viewType, sortRule, false);
			
			// リスト切り替え、ソートボタン生成
			m_MenuListBtn = new MenuListButton();
			// The button set is built with the same iconList value as the list, so the switch
			// button starts in the matching state.
			m_MenuListBtn.Init( m_Root, m_Parent.m_ParentScene, false, true, iconList, true);
			
			// 生成したボタンにイベントをセット
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SWITCH, ListSwitchBeganProc );
			// Began handlers only play the press look. Ended handlers act only on a real release
			// while in SELECT.
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SWITCH, ListSwitchEndedProc );
		
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SORT, ListSortBeganProc );
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SORT, ListSortEndedProc );

			// The sort button shows the name of the rule in effect after any replay.
			m_MenuListBtn.SetSortText( m_SortDialog.GetSortText(sortRule) );
			
			// Taken last, so IN's 0.3 s counts from the end of the build.
			m_StartTime = Time.realtimeSinceStartup;


		} // public override void Init(MenuStateTrail_Develop parent)

		// 更新
		public override void Update()
		{
			// サブフェイズ
			switch( m_PhaseSub )
			{
				
			case SubPhase.IN:
				// After 0.3 s the slide-in is treated as done and the item count decides the next
				// step.
				if( Time.realtimeSinceStartup-m_StartTime > 0.3f )
				{
					// Only a non-empty list can be browsed.
					if( m_MenuListPlan.GetDataNum() > 0 )
					{
						m_PhaseSub = SubPhase.SELECT;
					}
					else
					{
						// 計画が全くない
						m_PhaseSub = SubPhase.LIST_ZERO;
						
						// Empty list: input is locked and an OK dialog is shown. Its callback
						// unlocks input and calls ProcReturnBtn, which in SelectPlan leaves the
						// state toward Unit. LIST_ZERO itself does nothing while waiting.
						m_Parent.m_Help.SetScrollPause(true);

						// 操作不能にする
						m_Parent.SetButtonEnable( false );
						
						m_Parent.m_ParentScene.MessageDialogUseBG();
						m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_develop_nothave"), MenuMessageDialog.Type.Ok, ( bool isYes ) =>
						{
							// ヘルプのスクロールを再開する
							m_Parent.m_Help.SetScrollPause(false);
							
							// 操作可能にする
							m_Parent.SetButtonEnable( true );
							
							// ユニット選択へ戻る
							m_Parent.ProcReturnBtn();
						});
					}
				}
				break;
			
			// 項目が0のポップアップ中
			case SubPhase.LIST_ZERO:
				// Nothing to do; the dialog callback handles the exit.
				break;
				
			// 項目選んでる
			case SubPhase.SELECT:
				// The list handles its own touches. The help scroll is paused while an item's
				// detail view is open.
				m_MenuListPlan.ListUpdate();
				
				// ついで
				m_Parent.m_Help.SetScrollPause(m_MenuListPlan.IsViewDetail());
				break;
				
			// ソートダイアログが起動しているとき
			case SubPhase.SORT:

				// ソートされたとき
				GameDefine.SORT_RULE sortRule = m_SortDialog.GetSelectSort();
				
				// A rule picked in the dialog is applied at once and then reset to NONE, so each
				// pick is applied once, and it is added to the sort history. The dialog stays
				// open; only its OK closes it, re-enables input and returns to SELECT.
				if( sortRule != GameDefine.SORT_RULE.NONE )
				{
					m_MenuListPlan.DataListSort(sortRule);
					m_MenuListPlan.UpdateDrawItemList(true, false);
					m_MenuListBtn.SetSortText( m_SortDialog.GetSortText(sortRule) );
					
					// 可能な限り次のフレームに
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
					
					// ソート値をリストに保持しておく
					GameData.InsertLastSortList( sortRule );
				}
				else if( m_SortDialog.GetOK() )
				{
					// ボタン操作有効化
					m_Parent.SetButtonEnable(true);
					
					// Closes the sort dialog before input goes back to the list.
					m_SortDialog.SetOut();
					m_PhaseSub = SubPhase.SELECT;
				}
				
				break;
				
			// 終了
			case SubPhase.OUT:
				// Waits 0.3 s for the slide-out started by PhaseOut.
				if( Time.realtimeSinceStartup-m_StartTime > 0.3f )
				{
					m_PhaseSub = SubPhase.END;
				}
				break;
				
			// のこり
			case SubPhase.END:
				// A next phase chosen elsewhere wins. Otherwise finishing this list, after a plan
				// was picked, leads to DevelopMain.
				if( m_Parent.m_NextPhase == Phase.None )
				{
					m_Parent.m_NextPhase = Phase.DevelopMain;
				}
				// Sort rule and layout are saved only when the list has items. Destroy repeats the
				// same save.
				if( m_MenuListPlan.GetDataNum() > 0 )
				{
					GameData.SetLastSort(m_MenuListPlan.GetLastSort());
					GameData.SetLastIsIconList(m_MenuListPlan.GetIsIconList());
				}
				// The outer Update sees this on the same frame and destroys this object.
				m_IsFinish = true;
				break;

			} // switch( m_PhaseSub )

		} // public override void Update()
		
		// フェイズ終了
		public override void PhaseOut()
		{
			// 終了モーション
			m_Parent.ListItemOut(m_Root, 1, DIR.RIGHT, 0.013f);
			
			// Restarts the timer that OUT measures against. The list slides out to the right,
			// after sliding in from the left.
			m_StartTime = Time.realtimeSinceStartup;
			m_PhaseSub = SubPhase.OUT;
			
		} // public override void PhaseOut()

		// 破棄
		public override void Destroy()
		{
			// ソートしていたら保存
			if( m_MenuListPlan.GetDataNum() > 0 )
			{
				// Saves the current sort and layout before the list is destroyed, so the next
				// build restores them.
				GameData.SetLastSort(m_MenuListPlan.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListPlan.GetIsIconList());
			}

			// 各要素を破棄
			m_MenuListPlan.Destroy();
			
			// ルートを削除
			UnityEngine.Object.Destroy(m_Root);
			// The list's item root was reparented under this root, so it goes with it.
			m_Root = null;

			// The sort dialog and button set are destroyed separately from the root.
			m_SortDialog.Destroy();
			m_MenuListBtn.Destroy();
		}
		
		/* リストヘルパーメソッド */

		// リスト切り替えボタンタッチ開始
		private void ListSwitchBeganProc(MenuSpriteBase sprite)
		{
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(
				10, 15 );
		}

		// リスト切り替えボタンタッチ終了
		private void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// Restores the button look on every release, even a cancelled one. The layout switch
			// below needs a real Ended touch in SELECT.
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(
				0, 5 );

			// リスト選択
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended )
			{
				// Toggles between icon and list layout. The button plays its own switch animation.
				m_MenuListBtn.SetSwitchAnim();
				m_MenuListPlan.ListSwitch(false);
			}
		}

		// リストソートボタンタッチ開始
		private void ListSortBeganProc(MenuSpriteBase sprite)
		{
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(
				10, 15 );
		}
		
		// リストソートボタンタッチ終了
		private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// Restores the sort button look whatever the touch outcome.
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(
				0, 5 );
		
			// ソートダイアログを表示してリスト状態を変える
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended )
			{
				// ボタン操作無効化
				m_Parent.SetButtonEnable(false);

				// Input is locked while the dialog is open. SORT then polls the dialog every
				// frame.
				m_SortDialog.SetIn(true);
				m_PhaseSub = SubPhase.SORT;
			}
		}
		
		/// <summary>
		/// Static, so it is shared by every list phase and outlives this object. See its use in
		/// Init.
		/// </summary>
		public static bool m_FastList = true;
	
		/* コールバックメソッド */
		
		// リストボタンタップ
		private void SelectItemCallback(DrawItem item)
		{
			// Only items whose SELECTABLE field is CAN can be selected; any other value ignores the
			// tap.
			if( item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.CAN )
			{
			// 新規計画生成
				// リスト情報をロボ情報として扱うためにロボ情報として保持する
				T_user_has_robot_plan infoData = new T_user_has_robot_plan();
				// Copies the drawn item's data into a plan record. Only its robot_id is read later
				// in this file.
				DrawItem.ConvertDrawItemToArg(item, ref infoData);
			
				// データを選択中のリストデータIDとして保持（現在表示には使ってない）
				m_Parent.m_SelectPlanData = infoData;

				// カードの選択状態を解除(見栄え向上のため)
				m_MenuListPlan.UpdateDrawItemList(false, false);

				// 次のフェイズへ移行
				PhaseOut();
				
				// Logged after the exit has started. The outer Update builds the develop screen
				// once OUT and END have run.
				LogManager.AddLog(LogFormat.ResultsPointId("81", string.Empty) );

			}

		} // private void SelectItemCallback(DrawItem item)

	} // public class Phase_SelectPlan : PhaseBase

	// -----------------------------------------------

	// 計画実行クラス
	public class Phase_DevelopMain : PhaseBase
	{
		// ここで使用するパーツ数
		private const int PARTS_MAX = 4;
		
		/// <summary>
		/// Used only to name created objects by index.
		/// </summary>
		private enum Parts
		{
			HEAD = 0,
			BODY,
			LEG,
			ARM,
		}
		
		// サブフェイズ
		public enum SubPhase
		{
			/// <summary>
			/// LOAD_MODEL until the card loads, then IN (0.35 s slide), then MAIN. The start button
			/// goes to CONFIRM, then to CONNECT or STORAGE_OVER. A successful CONNECT leads to
			/// DEVELOP (animation), then RESULT. Tapping or holding the card goes to STATUS_INIT,
			/// then STATUS, then back to MAIN. PhaseOut leads to OUT, then END.
			/// </summary>
			LOAD_MODEL, // 最初
			IN,
			MAIN,
			CONFIRM,
			STORAGE_OVER,
			CONNECT,
			CONNECT_ERROR,
			DEVELOP,
			RESULT,
			OUT,
			END,
			STATUS_INIT,
			STATUS,
			
			/// <summary>
			/// Not set anywhere in this file.
			/// </summary>
			NONE,
		}
		
		// コリジョン名
		private const string COL_DEV_TRAIL = "col_develop_dev_trail";
		/// <summary>
		/// Collision names registered with the touch system and compared in the touch handlers to
		/// tell buttons apart.
		/// </summary>
		private const string COL_START = "col_develop_start";
		private const string COL_DEVELOP_END = "col_develop_devend";
		private const string COL_DEVELOP_NEXT = "col_develop_devnext";
		private const string COL_DIALOG_COMBINE = "col_develop_combine";
		private const string COL_DIALOG_SELL = "col_develop_sell";
		private const string COL_DIALOG_ADD = "col_develop_add";
		
		// 設定値
		private const float FADE_SEC = 0.25f; // フェイドアウト待ち
		
		/// <summary>
		/// Card layout. CARD_XPOS is also used below as a z offset and as a frame number in the
		/// animation code.
		/// </summary>
		private const float CARD_SIZE = 310.0f;
		private const float CARD_XPOS = 10.0f;
		private const float CARD_YPOS = 150.0f;

		private GameObject	m_TrailIcon;	// ロボのアイコン
		private GameObject	m_TrailParam;	// ロボのパラメータ
		private GameObject	m_Result;	// 開発完了

		private GameObject m_OtherObj; // 開発ボタン、メッセージ枠
		
		private GameObject m_EmptyObj;	// アイコンカードを切り替えするための位置情報用

		/// <summary>
		/// Update compares this with m_PhaseSubOld to detect the first frame of a sub-phase.
		/// </summary>
		private SubPhase 	m_PhaseSub;		// サブフェイズ
		/// <summary>
		/// Copied from m_PhaseSub at the start of each Update, so a sub-phase counts as new only on
		/// the frame it first differs.
		/// </summary>
		private SubPhase 	m_PhaseSubOld;		// サブフェイズ
		
		private MenuSprite m_BtnStart; // 開発開始

		private M_robot	   m_TrailRecipe;	// 開発するロボ
		private ColorPlate m_BlackPlate;

		/// <summary>
		/// Shows the robot to develop and, in RESULT, the produced robot. Its load state gates
		/// LOAD_MODEL.
		/// </summary>
		private CardRobo 	m_TrailCard;		// ロボのアイコン

		private float		m_StartTime;		// 状態開始時間

		private MenuText m_Message;

		/// <summary>
		/// Set by ErrorCheck when money or parts are short; UpdateBtnState turns it into a disabled
		/// start button.
		/// </summary>
		private bool	m_Error;
		private bool	m_SozaiMissing;	// 素材不足

		/// <summary>
		/// The recipe's robot id. The string "-1" skips building the card and parameter objects.
		/// </summary>
		private string	m_DevTrailId;	// 開発するロボのID
		/// <summary>
		/// Filled from the produce reply and used to look up the owned robot in RESULT.
		/// </summary>
		private string m_DevTrailUserId;	// 結果表示用

    /// <summary>
    /// -1 means no timing is running. It is shared by the card long-press and the storage window's
    /// close delay.
    /// </summary>
    private float m_TouchStartTime; // タッチを始めた時間

    /// <summary>
    /// Created on the first status view and reused for later ones.
    /// </summary>
    private StatusViewRobo		m_RoboData;	// ロボステータス確認画面

    private MenuSprite m_Window; // ダイアログ
	
		// 実行用
		private int m_AnmState; // 0 ボタン待ち ~ 射出完了
		/// <summary>
		/// 0 until the start sound plays, then 1, so the sound plays once per run.
		/// </summary>
		private int m_AnmSound;
		private GameObject m_AnimObj;
		private MenuSprite m_AnimBG;
		private MenuSprite m_AnimCardBack, m_AnimCardFront, m_AnimCardFrontEff;
		/// <summary>
		/// These three lists are filled together in CreateExecAnimation, one entry per part, so the
		/// same index refers to the same part.
		/// </summary>
		private List<MenuSprite> m_AnimSozaiCard = new List<MenuSprite>();
		private List<GameObject> m_AnimSozaiCardIcon = new List<GameObject>();
		private List<MenuSprite> m_AnimSozaiCardEff = new List<MenuSprite>();
		private SsPartRes m_AnimCardParts;
		private MenuRoboModel m_RoboModel;
		/// <summary>
		/// Sound objects started by the animation. The list is created when needed and set to null
		/// after stage 3 stops and destroys them.
		/// </summary>
		private List<GameObject> m_AnmSoundList = null;
		
		/// <summary>
		/// Set by CreateTrailData when the robot's arm part is "-1". It selects the three-card
		/// animation set.
		/// </summary>
		private bool m_IsArmLess;

		// 初期化
		public override void Init(MenuStateTrail_Develop parent)
		{
			// Must be set first; later steps use the parent's root and shared fields.
			m_Parent = parent;

			m_StartTime = -1.0f;

      m_TouchStartTime = -1.0f;
			
			m_IsArmLess = false;

			// Looks up the recipe from the plan picked in the list phase.
			m_TrailRecipe = UserHasTrailPlanManager.GetRobot(m_Parent.m_SelectPlanData.robot_id);
			m_DevTrailId = m_TrailRecipe.id;
			
			// 素材一覧のグループ
			m_Root = new GameObject("Phase_DevelopMain");
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			

			// 背景
			m_BlackPlate = ColorPlate.Create(m_Root, "ColorPlate");
			
			// 位置とサイズを指定する
			m_BlackPlate.SetPosition( new Vector3(0.0f, 0.0f, -980.0f));
			// A dark full-screen overlay kept hidden until RESULT.
			m_BlackPlate.SetSize(649.0f, 1146.0f);
			m_BlackPlate.SetColor( new Color(0.0f, 0.0f, 0.0f, 0.8f) );
			m_BlackPlate.SetVisible(false);

			// 開発したためゼロならやめる
			if( m_DevTrailId != "-1" )
			{
				// ロボアイコン
				m_TrailIcon = new GameObject("_TrailIcon");
				m_TrailIcon.transform.parent = m_Root.transform;
				m_TrailIcon.transform.localPosition = new Vector3(0, 0, 0);
				
				// ロボパラメータ
				m_TrailParam = new GameObject("_TrailParam");
				m_TrailParam.transform.parent = m_Root.transform;
				m_TrailParam.transform.localPosition = new Vector3(0, 0, 0);

				// 空のオブジェクト
				m_EmptyObj = new GameObject("_Empty");
				m_EmptyObj.transform.parent = m_TrailIcon.transform;
				// An empty marker under the icon group. It moves with that group's slide, and IN
				// copies its world x onto the card every frame.
				m_EmptyObj.transform.localPosition = new Vector3(0, 0, 0);

				// Card
				m_TrailCard = CardRobo.Create(m_Root, "_CardTrail", CARD_XPOS, CARD_YPOS, CARD_SIZE );
				// Pushed to z 600 while hidden. IN and MAIN place it with SetPosition.
				m_TrailCard.transform.localPosition = new Vector3(0.0f, 0.0f, 600.0f);
				
				// コリジョン追加
				TouchCollisionManager.Instance.CreateCollisionRect(
					m_Root,
					COL_DEV_TRAIL,
					new Vector2(CARD_XPOS, CARD_YPOS),
					new Vector2( CARD_SIZE, CARD_SIZE )
				);
				
				// ベース背景
				MenuSprite baseObj = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				baseObj.name = "Base";
				baseObj.transform.parent = m_TrailIcon.transform;
				baseObj.transform.localPosition = new Vector3(-319, 568, 0);
				baseObj.ChangeAnime("ssa/Menu/Trail/assets/bace_kaihatu_anime_1_ssa",1);
				
				// 詳細ロボ情報
				m_TrailCard.SetID(int.Parse(m_DevTrailId));
				// Hidden until the IN sub-phase shows it.
				m_TrailCard.SetVisible(false);
				
				// ロボのパラメータ表示
				string	produceMoney = m_TrailRecipe.produce_money;
				
				// Passing the real cost selects the plan layout with the cost line. RESULT passes
				// -1, which selects the result layout.
				CreateTrailData( m_TrailParam, m_DevTrailId, "1", COL_DEV_TRAIL, int.Parse(produceMoney) );
			}
			
			// レシピが存在する場合素材アイコンを配置
			if( m_TrailRecipe != null )
			{
				// 素材チェック
				m_SozaiMissing = false;
			
				// 素材アイコンポジション
				Vector3[] partsPosition = new Vector3[PARTS_MAX]{
					new Vector3(-216,242,-2),
					new Vector3(234,242,-2),
					new Vector3(-216,72,-2),
					new Vector3(234,72,-2)};
			
				// Ids and positions pair by index: 0 head at (-216,242), 1 arm at (234,242), 2
				// body at (-216,72), 3 leg at (234,72).
				string[]	partsId = new string[PARTS_MAX] {
					m_TrailRecipe.parts_head_id,
					m_TrailRecipe.parts_arm_id,
					m_TrailRecipe.parts_body_id,
					m_TrailRecipe.parts_leg_id };
			
				// パーツの数ループする
				for( int i=0; i<4; i++ )
				{
					// An id of -1 means that slot has no part.
					int partsId2 = int.Parse(partsId[i]);
					
					// 所持数取得
					int ownNum = UserHasPartsManager.GetPartsOwnNum( partsId2 );
					
					// ベース
					GameObject icon = new GameObject(string.Format("icon_{0}",(Parts)i));
					// The name set by the constructor is replaced here.
					icon.name = "Parts"+i+"_tex";
					icon.transform.parent = m_TrailIcon.transform;
					icon.transform.localPosition = partsPosition[i];
					
					// 後ろ地
					ColorPlate colorPlate = ColorPlate.Create(icon, "ColorPlate");
			
					// 位置とサイズを指定する
					colorPlate.SetColor( new Color(0.0f, 0.0f, 0.0f, 0.7f) );
					// A dark strip under the icon behind the owned count.
					colorPlate.SetPosition( new Vector3(0.0f, -68.0f, 0.0f));
					colorPlate.SetSize(90.0f, 40.0f);
					colorPlate.SetVisible(true);
				
					// 所持文字
					MenuText txtHaveStr = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					txtHaveStr.name = "Parts_txtHaveStr";
					txtHaveStr.transform.parent = icon.transform;
					txtHaveStr.SetAnchor( TextAnchor.MiddleRight );
					txtHaveStr.SetCharacterSize( 9 );
					txtHaveStr.SetText("所持:");
				
					// 所持数
					MenuTextFade txtHaveNum = MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
					txtHaveNum.name = "Parts_txtHaveNum";
					txtHaveNum.transform.parent = icon.transform;
					txtHaveNum.SetAnchor( TextAnchor.MiddleLeft );
					txtHaveNum.SetCharacterSize( 9 );
					// The count text can fade in a loop; it is enabled only for parts the player
					// owns none of.
					txtHaveNum.SetInterval( 0.5f );
					txtHaveNum.SetLoopType( MenuTextFade.Loop.Loop );
					
					// 武器が無いとき
					if( partsId2 == -1 )
					{
						MenuText txtNone = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						txtNone.transform.parent = icon.transform;
						txtNone.transform.localPosition = new Vector3( 0, 0, -10.0f );
						txtNone.SetAnchor( TextAnchor.MiddleCenter );
						txtNone.SetCharacterSize( 11 );
						txtNone.SetText( "なし" );
						
						MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						sprite.transform.parent = icon.transform;
						sprite.transform.localPosition = new Vector3( 0, 0, -5.0f );
						sprite.ChangeAnime("ssa/Menu/List/assets/icon_blank_anime_1_ssa",1);
						
						// Empty slot: "なし" over a blank icon, and a dash instead of a count.
						txtHaveNum.SetText("-");
					}
					else
					{
						// 種類(歩行脚部等)
						SetupCardIcon( icon, partsId2, ownNum==0, null );
						
						// 文字を設定する
						txtHaveNum.SetText(ownNum.ToString());
						// Owned parts show a steady white count. A count of 0 fades between red
						// and dark red, and SetupCardIcon greys the icon.
						if( ownNum > 0 )
						{
							txtHaveNum.SetFadeEnable(false);
							txtHaveNum.SetFadeColor(0,Color.white);
						}
						else
						{
							txtHaveNum.SetFadeEnable(true);
							txtHaveNum.SetFadeColor(0,Color.red);
							txtHaveNum.SetFadeColor(1,GameDefine.COLOR_DARK_RED);
						}
					}
					
					// 文字位置を数字の桁数が変わるたびに調整する
					if( ownNum < 10 )
					{
						// The label and count shift left 3 units per extra digit: under 10 gives x
						// 19/21, under 100 gives 16/18, otherwise 13/15.
						txtHaveStr.transform.localPosition = new Vector3( 19, -75.0f, -5.0f );
						txtHaveNum.transform.localPosition = new Vector3( 21, -75.0f, -5.0f );
					}
				else if( ownNum < 100 )
				{
					txtHaveStr.transform.localPosition = new Vector3( 16, -75.0f, -5.0f );
					txtHaveNum.transform.localPosition = new Vector3( 18, -75.0f, -5.0f );
				}
				else
				{
					txtHaveStr.transform.localPosition = new Vector3( 13, -75.0f, -5.0f );
					txtHaveNum.transform.localPosition = new Vector3( 15.0f, -75.0f, -5.0f );
					}
					
					// 足りない素材がある
					if( ownNum < 1 && partsId2 != -1 )
					{
						// Any non-empty slot with none owned sets the flag, and ErrorCheck turns
						// it into the parts error.
						m_SozaiMissing = true;
					}
				}
			}
			
			// その他
			m_OtherObj = new GameObject("_Other");
			// Holds the start button and message frame so they can slide in and out together.
			m_OtherObj.transform.parent = m_Root.transform;
			m_OtherObj.transform.localPosition = new Vector3(0, 0, 0);
			
			// 開始ボタン
			m_BtnStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnStart.transform.parent = m_OtherObj.transform;
			// Its touches go to TouchBeganProc_Main and TouchEndedProc_Main, which act only in
			// MAIN.
			m_BtnStart.transform.localPosition = new Vector3(0, -425, 0);
			m_BtnStart.SetPlayAtStart(false);
			m_BtnStart.ChangeAnime("ssa/Dialog/assets/cmn_button_kaihatu_ssa",1);
			m_BtnStart.CreateCollision( COL_START, "cmn_button" );
			m_BtnStart.m_TouchBeganProc = TouchBeganProc_Main;
			m_BtnStart.m_TouchEndedProc = TouchEndedProc_Main;
			// Held on frame 0. UpdateBtnState may switch it to frame 20.
			m_BtnStart.Stop(0);
			
			// メッセージ枠
			{
				MenuSprite obj = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				obj.name = "MessageFrame";
				obj.transform.parent = m_OtherObj.transform;
				// The message frame; m_Message sits in front of it.
				obj.transform.localPosition = new Vector3(0, -355, -5);
				obj.SetPlayAtStart(false);
				obj.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa",1);
				obj.Stop(0);
				
				// メッセージテキスト
				m_Message = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				m_Message.transform.parent = m_OtherObj.transform;
				m_Message.transform.localPosition = new Vector3(0, -355, -10);
				m_Message.SetAnchor( TextAnchor.MiddleCenter );
				// ErrorCheck fills this text; it needs m_Message and m_SozaiMissing, both set by
				// this point.
				m_Message.SetAlignment(TextAlignment.Center);
			}
			
			// エラー状態を認識
			ErrorCheck();

			// ボタンの状態を更新
			UpdateBtnState();

			// カード外ウィンドウ
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The storage-full window. It stays inactive until STORAGE_OVER opens it.
			m_Window.transform.parent = m_Root.transform;
			m_Window.transform.localPosition = new Vector3(0, 0, -300);
			m_Window.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa",1);
			
			// メッセージ
			MenuText txt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			txt.transform.parent = m_Window.transform;
			txt.transform.localPosition = new Vector3( 0, 50, -5 );
			txt.SetAlignment(TextAlignment.Center);
			txt.SetAnchor( TextAnchor.MiddleCenter );
			txt.SetCharacterSize(12.0f);
			txt.SetText( StringTable.Instance.GetText("dialog_text_trail_over") );
			
			// 合成ボタンへ
			{
				// Each of the three buttons sends TouchEndedProc_Dialog a different collision
				// name, which picks the state to go to.
				MenuDialogBtn obj = new MenuDialogBtn("combine_btn",m_Window.gameObject,true,false);
				obj.SetPosition( new Vector3(-175,-110,-20) );
				obj.CreateCollision( COL_DIALOG_COMBINE, "" );
				obj.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				obj.SetText( "強化へ" );
			}
			// 売却へ
			{
				MenuDialogBtn obj = new MenuDialogBtn("sell_btn",m_Window.gameObject,true,false);
				obj.SetPosition( new Vector3(  0,-110,-20) );
				obj.CreateCollision( COL_DIALOG_SELL, "" );
				obj.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				obj.SetText( "売却へ" );
			}
			// 容量追加へ
			{
				MenuDialogBtn obj = new MenuDialogBtn("add_btn",m_Window.gameObject,true,false);
				obj.SetPosition( new Vector3( 175,-110,-20) );
				obj.CreateCollision( COL_DIALOG_ADD, "" );
				obj.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				obj.SetText( "格納庫拡張へ" );
			}
			
			// レイヤー
			MenuSceneBase.SetLayer(m_Window.gameObject, LayerMask.NameToLayer("Top"), true);
			// Hidden after setup. STORAGE_OVER re-enables it and scales it open.
			m_Window.gameObject.SetActive(false);
			
			// ロボデータ表示
			m_TrailCard.SetVisible(false);

			// アイコンを非表示にしておく
			m_TrailIcon.gameObject.SetActive(false);
			// Everything stays hidden until the card finishes loading in LOAD_MODEL.
			m_TrailParam.gameObject.SetActive(false);
			m_OtherObj.gameObject.SetActive(false);
			
			// The first Update polls the card's load state.
			m_PhaseSub = SubPhase.LOAD_MODEL;

		} // public override void Init(MenuStateTrail_Develop parent)

		// 更新
		public override void Update()
		{
			// サブフェイズの初期更新検出
			bool init = false;
			
			// True only on the first frame after m_PhaseSub changes; each case uses it for
			// one-time setup.
			if( m_PhaseSub != m_PhaseSubOld )
			{
				init = true;
			}
			
			// 前回のフェイズとして記録する
			m_PhaseSubOld = m_PhaseSub;
			
			switch( m_PhaseSub )
			{
			case SubPhase.LOAD_MODEL:
				if( init == true )
				{
					// Input is locked and the loading indicator shown while waiting.
					m_Parent.SetButtonEnable(false);
					m_Parent.m_ParentScene.SetActiveLoading(true);
				}
				// Polled each frame until the card's resources are ready.
				if( m_TrailCard.IsLoaded() )
				{
					// ロードしきった
					m_Parent.m_ParentScene.SetActiveLoading(false);
					
					// リソース取得エラー
					if( m_TrailCard.IsResourceError() )
					{
						// Load failure: a Retry dialog appears. Its callback reloads and returns
						// to LOAD_MODEL, whose first-frame setup runs again because the sub-phase
						// changed.
						m_PhaseSub = SubPhase.CONNECT_ERROR;
						
						// ダイアログを表示し、選択結果で処理を行う
						m_Parent.m_ParentScene.MessageDialogUseBG();
						m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText( "dialog_text_resource_error"), MenuMessageDialog.Type.Retry, ( bool isYes ) =>
						{
							// リトライ
							m_TrailCard.Reload();
							m_PhaseSub = SubPhase.LOAD_MODEL;
						});
					}
					else
					{
						// フェイズを進行
						m_PhaseSub = SubPhase.IN;
						
						// アイコンを表示
		  				m_TrailIcon.gameObject.SetActive(true);
		  				// The three groups are activated and slid in, icons from the left,
		  				// parameters from the right.
		  				m_TrailParam.gameObject.SetActive(true);
		  				m_OtherObj.gameObject.SetActive(true);
					
						m_Parent.ListItemIn(m_TrailIcon, 1, DIR.LEFT);
						m_Parent.ListItemIn(m_TrailParam, 1, DIR.RIGHT);
						// The time taken here is what IN measures its 0.35 s against.
						m_Parent.ListItemIn(m_OtherObj, 1, DIR.LEFT);
						
						// 開始時間記録
						m_StartTime = Time.realtimeSinceStartup;
					}
				}
				break;
			
			case SubPhase.IN:
				if( init == true )
				{
					// ロボ表示
					m_TrailCard.SetVisible(true);
				}

				// For 0.35 s the card follows the sliding marker. Example: with the marker at
				// world x 0 the card is placed at x 10 (CARD_XPOS).
				if( Time.realtimeSinceStartup - m_StartTime > 0.35f )
				{
					m_PhaseSub = SubPhase.MAIN;
				}
				else
				{
					// ロボの座標を計算してセット
					Vector3 pos = m_EmptyObj.transform.position;
					m_TrailCard.SetPosition(pos.x + CARD_XPOS, CARD_YPOS);				
				}

				
				break;
				
			case SubPhase.DEVELOP:	// 開発(イベント的なもの)
				// The first frame builds the animation objects and starts a fade-out. Later frames
				// step ExecAnimation, which sets RESULT at its last stage.
				if( init == true )
				{
					m_Parent.SetButtonEnable(false);
					m_TrailCard.SetVisible(true);
					m_TrailCard.SetPosition(CARD_XPOS, CARD_YPOS);
					
					// 誕生演出ひとまず射出
					CreateExecAnimation();
				}
				else
				{
					ExecAnimation();

				}

				break;
				
			case SubPhase.RESULT:	// 開発成功
				// Builds the result view once. Further progress comes only from its exit and
				// continue buttons.
				if( init == true )
				{
					// 背景
					m_BlackPlate.SetVisible(true);
					
					m_Result = new GameObject("_Result");
					m_Result.transform.parent = m_Root.transform;
					m_Result.transform.localPosition = new Vector3(0, 0, -990);
					
					// Card(成功したロボカード)
					m_TrailCard.SetID(int.Parse(m_DevTrailId));
					// Enlarged to 400 for the result. MAIN restores CARD_SIZE.
					m_TrailCard.SetSize(400.0f,false);
					m_TrailCard.SetVisible(true);

					// プレイヤーの持っているロボ情報を入れる
					T_user_has_robot infoData = UserHasTrailKriegerManager.Get( m_DevTrailUserId );

					// Parameters are drawn only when the produced robot is found; otherwise only
					// the card and buttons appear.
					if(infoData != null)
					{
						// ロボのパラメータ表示
						CreateTrailData( m_Result, infoData.trail_id, infoData.trail_level, null, -1 );
					}
					
					// 閉じるまでの枠
					MenuSprite baseObj = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					baseObj.name = "Frame";
					baseObj.transform.parent = m_Result.transform;
					baseObj.transform.localPosition = new Vector3(0, -390, 0);
					baseObj.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa",1);

					// 閉じるまでのメッセージ
					MenuText message = MenuSceneBase.InstantiateMenuText(baseObj.gameObject).GetComponent<MenuText>();
					message.transform.localPosition = new Vector3(0, 0, -5);
					message.SetAnchor( TextAnchor.MiddleCenter );
					message.SetAlignment(TextAlignment.Center);
					message.SetText( StringTable.Instance.GetText("menu_develop_continue") );
					
					// 中止ボタン
					MenuSprite exitBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					exitBtn.transform.parent = m_Result.transform;
					exitBtn.transform.localPosition = new Vector3(-200, -465, -0);
					exitBtn.SetPlayAtStart(false);
					exitBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_exit_ssa",1);
					exitBtn.Stop(0);
					exitBtn.CreateCollision( COL_DEVELOP_END, "cmn_button" );
					// Both buttons share the same handlers, which tell them apart by collision
					// name.
					exitBtn.m_TouchBeganProc = TouchBeganProc_Result;
					exitBtn.m_TouchEndedProc = TouchEndedProc_Result;
					
					// 次へボタン
					MenuSprite continueBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					continueBtn.transform.parent = m_Result.transform;
					continueBtn.transform.localPosition = new Vector3(200,-465,-0);
					continueBtn.SetPlayAtStart(false);
					continueBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_continue_ssa",1);
					continueBtn.Stop(0);
					continueBtn.CreateCollision( COL_DEVELOP_NEXT, "cmn_button" );
					continueBtn.m_TouchBeganProc = TouchBeganProc_Result;
					continueBtn.m_TouchEndedProc = TouchEndedProc_Result;
					
					// 画面をフェードイン
					m_Parent.m_ParentScene.FullFadeIn(0.2f);
					
					LogManager.AddLog(LogFormat.ResultsPointId("83", string.Empty) );
				}
				break;
			
			case SubPhase.MAIN:
				if( init == true )
				{
					// Entering MAIN unlocks input and puts the card back to its normal size and
					// position.
					m_Parent.SetButtonEnable(true);
					
					m_TrailCard.SetSize(CARD_SIZE, false);
					m_TrailCard.SetPosition(CARD_XPOS, CARD_YPOS);

					// ウィンドウを消して入れ替わる
					if( m_Window.gameObject.activeSelf == true )
					{
						// If the storage window is still shown, it shrinks to zero height over 0.1
						// s; the timer below deactivates it once that time has passed.
						iTween.ScaleTo( m_Window.gameObject, iTween.Hash(
							"y",0.0f,
							"easeType","linear",
							"loopType","none",
							"time",0.1f
						));
                        m_TouchStartTime = Time.realtimeSinceStartup;
					}
				}
				
				if( m_Window.gameObject.activeSelf == true )
				{
                    if (Time.realtimeSinceStartup - m_TouchStartTime > 0.1f)
					{
                        m_TouchStartTime = -1.0f;
						m_Window.gameObject.SetActive(false);
					}
				}
				else
				{
					bool doStatus = false;

					// Card touch: Began starts a timer and enlarges the card by 10%. A Moved touch
					// held past 1.0 s opens the status view, as does an Ended touch. Any other
					// state restores the size. Example: pressed at 5.0 s, still moving at 6.1 s,
					// the status view opens.
					TouchCollisionManager Col = TouchCollisionManager.Instance;

					// ドラッグされているか
					if( Col.GetCollisionState(COL_DEV_TRAIL) == TouchScreen.TouchState.Began )
					{
                        m_TouchStartTime = Time.realtimeSinceStartup;
												m_TrailCard.SetSize(CARD_SIZE * 1.1f,false);
					}
					else if( Col.GetCollisionState(COL_DEV_TRAIL) == TouchScreen.TouchState.Moved )
					{
                        // The -1 check ignores Moved touches whose Began was never seen.
                        if (m_TouchStartTime != -1.0f && (Time.realtimeSinceStartup - m_TouchStartTime) > 1.0f)
						{
							doStatus = true;
						}
					}
					else
					{
						// Runs only while a press is being timed, so size and status are not
						// touched when nobody is pressing.
						if( m_TouchStartTime != -1.0f )
						{
							// 破棄
    	                    m_TrailCard.SetSize(CARD_SIZE,false);
							
							if( Col.GetCollisionState(COL_DEV_TRAIL) == TouchScreen.TouchState.Ended )
							{
								doStatus = true;
							}
						}
					}
					
					// Opening status plays the decide sound, stops the timer, and fades to black;
					// STATUS_INIT waits for that fade to end.
					if( doStatus == true )
					{
                    	SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						
						m_TouchStartTime = -1.0f;
						
						// ロボの基本イメージを表示する
						m_PhaseSub = SubPhase.STATUS_INIT;

						// ステータス画面時は暗転
						m_Parent.m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
						m_Parent.m_ParentScene.FullFadeOut( 0.1f );
						
						// ついでに切替カルーセルを無効化して即座に消す
						CircleMenu.Instance.SetEnable(false);
					}
				}
				break;
				
			case SubPhase.STORAGE_OVER:	// 容量オーバー
				if( init == true )
				{
					// Starts with zero height and grows to full height over 0.2 s. Its buttons are
					// handled by TouchEndedProc_Dialog, which acts only in this sub-phase.
					m_Window.gameObject.SetActive(true);
					m_Window.transform.localScale = new Vector3(1,0,1);
					
					iTween.ScaleTo( m_Window.gameObject, iTween.Hash(
						"y",1.0f,
						"easeType","easeOutCubic",
						"loopType","none",
						"time",0.2f
						));
				}
				break;
				
			case SubPhase.CONNECT:	// 通信
				if( init == true )
				{
					// The produce request is sent once, on the first frame. The reply callback
					// then sets the next sub-phase.
					m_Parent.SetButtonEnable(false);
					m_Parent.m_ParentScene.SetActiveConnecting(true);

					new ConnectRobotProduce(m_Parent.m_ParentScene, m_DevTrailId, ( ConnectBase connect, ResponseData response ) =>
					{
						m_Parent.m_ParentScene.SetActiveConnecting(false);

						// On success the new robot's id is read from
						// ProduceRobotData.user_has_robot_id in the reply. If either field is
						// missing, m_DevTrailUserId keeps its old value.
						if( response.result == true )
						{
							Debug.Log("ConnectRobotProduce Complete !");
							
							// 変更するロボIDを保持する
							JsonData j = JsonDataExtensions.ToObject( response.data );
							
							JsonData robo_data = JsonDataExtensions.GetField( j, "ProduceRobotData" );
							if( robo_data != null )
							{
								JsonData id_data = JsonDataExtensions.GetField( robo_data, "user_has_robot_id" );
								
								if( id_data != null )
								{
									m_DevTrailUserId = id_data.ToString();
								}
							}
							
							// フェイズを進める
							m_PhaseSub = SubPhase.DEVELOP;
						}
						else
						{
							// エラーだった
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							
							// ダイアログを表示し、選択結果で処理を行う
							m_Parent.m_ParentScene.MessageDialogUseBG();
							
							// サウンド付き
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							// The error dialog plays its sound, and closing it returns to MAIN.
							m_Parent.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, ( bool isYes ) =>
							{
								// エラーを検知したら素材表示に戻る
								m_PhaseSub = SubPhase.MAIN;
							});
						}
					});
				}
				break;
				
        // ステータス確認
        case SubPhase.STATUS_INIT:
          {
            // Waits until the fade to black set in MAIN has finished.
            if (m_Parent.m_ParentScene.IsMenuFade() == true)
						{
							break;
						}

						// Created once and reused when the player opens status again.
						if( m_RoboData == null )
						{
            	m_RoboData = StatusViewRobo.Create( m_Parent.m_ParentScene, m_Root, "RoboStatus", true );
						}
            // Shows the recipe robot at level "1".
            m_RoboData.SetView(m_DevTrailId, "1", "-1");
            m_RoboData.In();
            
            // ボタン操作無効化
            m_Parent.SetButtonEnable(false);
            
						// 非表示にしておく
						if(m_TrailIcon != null)
						{
		  				m_TrailIcon.SetActive(false);
						}
						if(m_OtherObj != null)
						{
		  				m_OtherObj.SetActive(false);
						}
						m_TrailCard.SetVisible(false);
						
            m_PhaseSub = SubPhase.STATUS;
          }
          break;
        case SubPhase.STATUS:
          // When the status view finishes, input, card size, fade and the hidden groups are
          // restored, and MAIN resumes.
          if (m_RoboData.IsFinished())
          {
            m_Parent.SetButtonEnable(true);

						m_TrailCard.SetSize(CARD_SIZE,false);
						
            m_PhaseSub = SubPhase.MAIN;

						// 暗転を戻しておく
						m_Parent.m_ParentScene.FullFadeIn( 0.1f );
						
						// 表示を戻す
						if(m_TrailIcon != null)
						{
		  				m_TrailIcon.SetActive(true);
						}
						if(m_OtherObj != null)
						{
		  				m_OtherObj.SetActive(true);
						}
						m_TrailCard.SetVisible(true);
          }
          break;
				case SubPhase.OUT:
					// Waits FADE_SEC (0.25 s) after PhaseOut before finishing.
					if( Time.realtimeSinceStartup - m_StartTime > FADE_SEC )
					{
						m_PhaseSub = SubPhase.END;
					}
					break;
					
				case SubPhase.END:
					// Handlers that set m_NextPhase before PhaseOut win. Otherwise the default
					// leads back to a new develop screen.
					if( m_Parent.m_NextPhase == Phase.None )
					{
						m_Parent.m_NextPhase = Phase.DevelopMain;
					}
					m_IsFinish = true;
					break;
			}
		}
		
		// フェイズ終了
		public override void PhaseOut()
		{
			// 終了モーション
			m_TrailCard.SetVisible(false);
			// Hides the card and overlay at once and slides the groups out in the opposite
			// directions to their slide-in.
			m_BlackPlate.SetVisible(false);
			m_Parent.ListItemOut(m_TrailIcon, 1, DIR.RIGHT);
			m_Parent.ListItemOut(m_TrailParam, 1, DIR.LEFT);
			m_Parent.ListItemOut(m_OtherObj, 1, DIR.RIGHT);
			if(m_Result != null)
			{
				m_Result.SetActive(false);
			}
			
			m_StartTime = Time.realtimeSinceStartup;
			// Restarts the timer that OUT measures against.
			m_PhaseSub = SubPhase.OUT;
		}

		// 破棄
		public override void Destroy()
		{
			// ルートを削除
			UnityEngine.Object.Destroy(m_Root);
			// One call removes every object built by this phase, including the result and
			// animation objects parented under the root.
			m_Root = null;
		}
		

		/* メニュー系ヘルパーメソッド */


		/* コールバックメソッド */
		
		// メインのタッチ
		private void TouchBeganProc_Main(MenuSpriteBase sprite)
		{
			// Presses are ignored outside MAIN, so confirm dialogs and animations block the
			// button.
			if( m_PhaseSub != SubPhase.MAIN ){ return; }
			
			string colname = sprite.GetCollisionName();
			switch(colname)
			{
				case COL_START:
					{
						MenuSprite obj = sprite.GetComponent<MenuSprite>();
						obj.Play(10,14);
					}
					break;
			}
		}

		// アイコンのタッチ
		private void TouchEndedProc_Main(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
            // Reset first, before the sub-phase check, so any start-button release also stops a
            // running card-press timer.
            m_TouchStartTime = -1.0f;

			if( m_PhaseSub != SubPhase.MAIN ){ return; }
			
			string colname = sprite.GetCollisionName();
			switch(colname)
			{
				case COL_START:
					{		
						MenuSprite obj = sprite.GetComponent<MenuSprite>();
						obj.Play(-1, 19);
					}
					break;
			}

			// 以下はタッチ終了の場合のみ
			if( state != TouchScreen.TouchState.Ended ){ return; }
			
			if( colname == COL_START )
			{
				// CONFIRM blocks further touches, since the handlers require MAIN. The YesNo
				// callback picks the next sub-phase.
				m_PhaseSub = SubPhase.CONFIRM;
				
				// ダイアログを表示し、選択結果で処理を行う
				m_Parent.m_ParentScene.MessageDialogUseBG();
				m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_kaihatu_confirm"), MenuMessageDialog.Type.YesNo, ( bool isYes ) =>
				{
					if( isYes )
					{
						// クエストにより追加した台数分の容量も加味する
						int ownNum = UserHasTrailKriegerManager.Length() ;

						// 容量下回ってるか
						if(int.Parse(UserStatusManager.Get().robot_storage_count) > ownNum)
						{
							// Production goes ahead only while storage exceeds owned robots.
							// Example: storage 50 with 49 owned goes to CONNECT; 50 owned goes to
							// STORAGE_OVER.
							LogManager.AddLog(LogFormat.ResultsPointId("82", string.Empty) );
							m_PhaseSub = SubPhase.CONNECT;
						}
						else
						{
							// 容量オーバー
							m_PhaseSub = SubPhase.STORAGE_OVER;
						}
					}
					else
					{
						// キャンセル
						m_PhaseSub = SubPhase.MAIN;
					}
				}, 0 );
			}
		
			// Reached only by an Ended touch in MAIN; earlier returns skip the sound.
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}

		private void TouchBeganProc_Result(MenuSpriteBase sprite)
		{
			// Result buttons respond only in RESULT.
			if( m_PhaseSub != SubPhase.RESULT ){ return; }
			
			MenuSprite obj = sprite.GetComponent<MenuSprite>();
			obj.Play(10,15);
		}

		// 開発完了画面のタッチ
		private void TouchEndedProc_Result(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if( m_PhaseSub != SubPhase.RESULT ){ return; }
			
			MenuSprite obj = sprite.GetComponent<MenuSprite>();
			obj.Play(-1, 19);

			// 以下はタッチ終了の場合のみ
			if( state != TouchScreen.TouchState.Ended ){ return; }

			string colname = sprite.GetCollisionName();
			if( colname == COL_DEVELOP_END )
			{
				// Exit: End with Unit as the target state. Continue: back to SelectPlan. Both set
				// m_NextPhase before PhaseOut, so END keeps their choice.
				m_Parent.m_NextState = MenuSceneMain.MenuState.Unit;
				m_Parent.m_NextPhase = Phase.End;
				PhaseOut();
				LogManager.AddLog(LogFormat.ResultsPointId("84", string.Empty) );
			}
			else if( colname == COL_DEVELOP_NEXT )
			{
				m_Parent.m_NextPhase = Phase.SelectPlan;
				PhaseOut();
				LogManager.AddLog(LogFormat.ResultsPointId("85", string.Empty) );
			}
			// Any Ended touch in RESULT hides the card and unlocks input, whichever button was
			// hit.
			m_TrailCard.SetVisible(false);
			m_Parent.SetButtonEnable(true);
			
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}

		// ダイヤログのタッチ
		private void TouchEndedProc_Dialog(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// Only acts in STORAGE_OVER, and only on a real release.
			if( m_PhaseSub != SubPhase.STORAGE_OVER ){ return; }
			
			// 以下はタッチ終了の場合のみ
			if( state != TouchScreen.TouchState.Ended ){ return; }
			
			string colname = sprite.GetCollisionName();
			if( colname == COL_DIALOG_COMBINE )
			{
				m_Parent.m_NextState = MenuSceneMain.MenuState.Trail_Combine;
			}
			else if( colname == COL_DIALOG_SELL )
			{
				m_Parent.m_NextState = MenuSceneMain.MenuState.Trail_Sell;
			}
			else if( colname == COL_DIALOG_ADD )
			{
				m_Parent.m_NextState = MenuSceneMain.MenuState.ShopMenu;
			}
			// Every dialog button ends the state, with the target chosen above, and slides this
			// screen out.
			m_Parent.m_NextPhase = Phase.End;
			PhaseOut();
			
			// The window shrinks to zero height over 0.1 s while the exit runs.
			iTween.ScaleTo( m_Window.gameObject, iTween.Hash(
				"y",0.0f,
				"easeType","linear",
				"loopType","none",
				"time",0.1f
				));
			m_TrailCard.SetVisible(false);
			m_Parent.SetButtonEnable(true);
			
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}

		// パラメータ	created
		private	void	CreateTrailData( GameObject root, string trailId, string level, string colname, int money = -1 ){
		
			// Loads the robot and its parameters for the given level. A robot whose arm id is "-1"
			// sets m_IsArmLess, which the animation reads later.
			M_robot robo = RobotTable.Get( trailId );
			M_robot_param param = RobotParamTable.Get( trailId, level );

			// 右腕がないロボ
			if( robo.parts_arm_id == "-1" )
			{
				m_IsArmLess = true;
			}
			
			// 読み込まれていた
			GameObject obj = new GameObject("_Status");
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3(0,0,-5);
			
			// 金額が0の場合はでぎいってことで両方共表示位置を少し下にずらす
			float offset = 0.0f;
			
			// 上側
			MenuSprite baseObj = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			baseObj.name = "StatusBase";
			baseObj.transform.parent = obj.transform;
			baseObj.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			if( money != -1 )
			{
				baseObj.ChangeAnime("ssa/Menu/Trail/assets/kaihatu_status_anime_1_ssa",1);
			}
			else
			{
				// money == -1 selects the result layout, held on frame 1, and shifts every text
				// down by 34.
				offset = 34.0f;
				baseObj.SetPlayAtStart(false);
				baseObj.ChangeAnime("ssa/Menu/Trail/assets/result_kaihatu_anime_1_ssa",1);
				baseObj.Stop(1);
			}
			
			// スキル名
			MenuText txtSkill = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			txtSkill.transform.parent = obj.transform;
			txtSkill.transform.localPosition = new Vector3( -115, -190-offset, -10);
			txtSkill.SetColor( Color.white );
			txtSkill.SetCharacterSize( 10.0f );
			
			// スキルレベル
			MenuText txtSkillLv = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			txtSkillLv.transform.parent = obj.transform;
			txtSkillLv.transform.localPosition = new Vector3( -54, -244-offset, -10);
			txtSkillLv.SetAnchor( TextAnchor.MiddleCenter );
			txtSkillLv.SetAlignment(TextAlignment.Center);
			txtSkillLv.SetColor( Color.white );
			txtSkillLv.SetCharacterSize( 10.0f );

			// An empty or "-1" skill id shows "スキルなし" with no level text.
			if( robo.skill_id == string.Empty || robo.skill_id == "-1" )
			{
				txtSkill.SetText( "スキルなし" );
				txtSkillLv.SetText( string.Empty );
			}
			else
			{
				M_skill skill = TrailSkillTable.Get(robo.skill_id);
				txtSkill.SetText( StringTable.Instance.GetText(skill.name_text_id) );

				txtSkillLv.SetText( TrailSkillTable.GetSkillTimerName(robo.skill_id, "1" ) );
			}

			// パラメータ
			string[] paramValue = {
				level + "/" + robo.max_level_default,
				param.vitality,
				param.attack,
				param.mobility
			};
			
			for( int i = 0 ; i < 4; i++ )
			{
				// パラメータ値
				MenuText leveltxt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				leveltxt.transform.parent = obj.transform;
				// Places the four values in a 2x2 grid: x = -66 + 220*(i%2), y = -133 - 37*(i/2) -
				// offset. Example: i=3 in the result layout gives x 154 and y -133-37-34 = -204.
				leveltxt.transform.localPosition = new Vector3( -66 + 220 * ( i % 2 ), -133 - 37 * (i/2) -offset, -10 );
				leveltxt.SetAnchor( TextAnchor.MiddleCenter );
				leveltxt.SetAlignment(TextAlignment.Center);
				leveltxt.SetText(paramValue[i]);
				leveltxt.SetColor( Color.white );
				leveltxt.SetCharacterSize( 10.0f );
			}
			
			// 金額
			if( money != -1 )
			{
				MenuText txt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				txt.transform.parent = obj.transform;
				// The cost line appears only in the plan layout, formatted by
				// UtilityFunc.ToStringSeparate.
				txt.transform.localPosition = new Vector3( 190, -295-offset, -10);
				txt.SetAnchor( TextAnchor.MiddleCenter );
				txt.SetAlignment(TextAlignment.Center);
				txt.SetText( UtilityFunc.ToStringSeparate(money) );
				txt.SetColor( Color.white );
				txt.SetCharacterSize( 10.0f );
			}

		} // private	void	CreateTrailData( GameObject root, string trailId, string level, string colname, int money = -1 )

		// ボタンの状態を更新
		private void UpdateBtnState()
		{
			// On error the start button shows frame 20 and stops taking touches; otherwise it
			// shows frame 0 and takes touches.
			if( m_Error == true )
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

		// エラーチェック
		private void ErrorCheck()
		{	
			// The money check runs before the parts check. When both fail, the parts message
			// replaces the money message and only it is shown.
			m_Error = false;

			// 成功か失敗か？
			m_Message.SetText(StringTable.Instance.GetText("menu_develop_ok"));
			m_Message.SetColor(Color.white);
			
			// お金がない
			if( m_TrailRecipe != null )
			{
				if(int.Parse(UserStatusManager.Get().money) < int.Parse(m_TrailRecipe.produce_money))
				{
					m_Error = true;
					m_Message.SetText(StringTable.Instance.GetText("menu_develop_money_error"));
					m_Message.SetColor(Color.red);
				}
			}
			
			// 素材がない
			if( m_SozaiMissing == true )
			{
				m_Error = true;
				m_Message.SetText(StringTable.Instance.GetText("menu_develop_parts_error"));
				m_Message.SetColor(Color.red);
			}
		}

		// カードのアイコンを生成
		private void SetupCardIcon(GameObject baseObj, int partsId, bool grayout = false, string colName = null)
		{
			// Builds a part icon from layered sprites: background, part image, type icon and grade
			// frame.
			M_robot_parts partsData = RobotPartsTable.Get(partsId);
			
			// 枠
			DrawIcon.CreateIconTrailBG(baseObj, true);
			
			// アイコン
			MenuSprite icon = DrawIcon.CreateIconParts(baseObj, partsId);
			
			// 種類アイコン
			MenuSprite icon2 = DrawIcon.CreateIconPartsType( baseObj, RobotPartsTable.GetPartsType(partsData), RobotPartsTable.GetArmyType(partsData), false );
			
			// 枠
			MenuSprite icon3 = DrawIcon.CreateIconFrameSmallGrade(baseObj, int.Parse(partsData.rarity), int.Parse(partsData.attr_id), false, false);

			// グレイアウト反映		
			if(grayout == true)
			{
				// Greyed state is shown by moving the frame sprite 36 frames and the type sprite
				// 16 frames past their normal frames.
				icon3.Stop((int)icon3.GetFrame()+36);
				icon2.Stop((int)icon2.GetFrame()+16);
			}
			
			// コリジョン系処理
			if( colName != null )
			{
				// A collision and the main touch handlers are attached only when a collision name
				// is given.
				icon.CreateCollision(colName);
				icon.m_TouchBeganProc = TouchBeganProc_Main;
				icon.m_TouchEndedProc = TouchEndedProc_Main;
			}
		}
		
		// 実行系処理
		private void CreateExecAnimation()
		{
			// Builds every animation object while hidden and starts a fade-out. ExecAnimation
			// stage 0 shows them after the fade ends.
			m_AnimObj = new GameObject("DevelopAnimObj");
			m_AnimObj.transform.parent = m_Root.transform;
			// z here is -(10+115) = -125.
			m_AnimObj.transform.localPosition = new Vector3(-319, 568, -(CARD_XPOS+115));
			
			// バックカード背景
			m_AnimBG = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimBG.transform.parent = m_AnimObj.transform;
			m_AnimBG.transform.localPosition = new Vector3( 0.0f, 0.0f, 20.0f );
			m_AnimBG.SetPlayAtStart(false);
			m_AnimBG.ChangeAnime("ssa/Menu/Kaihatu/assets/bg_anime_1_ssa",1);
			m_AnimBG.Stop(0);
			
			// バックカードアニメ
			m_AnimCardBack = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardBack.name = "back";
			m_AnimCardBack.transform.parent = m_AnimObj.transform;
			m_AnimCardBack.transform.localPosition = new Vector3( 0.0f, 0.0f, CARD_XPOS );
			m_AnimCardBack.SetPlayAtStart(false);
			if( m_IsArmLess )
			{
				m_AnimCardBack.ChangeAnime("ssa/Menu/Kaihatu/assets/thu_eff2_anime_1_ssa",1);
			}
			else
			{
				m_AnimCardBack.ChangeAnime("ssa/Menu/Kaihatu/assets/thu_eff1_anime_1_ssa",1);
			}
			m_AnimCardBack.Stop(0);
			
			// フロンカードベースアニメ
			m_AnimCardFront = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardFront.name = "front_text";
			m_AnimCardFront.transform.parent = m_AnimObj.transform;
			m_AnimCardFront.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );
			m_AnimCardFront.SetPlayAtStart(false);
			m_AnimCardFront.ChangeAnime("ssa/Menu/Kaihatu/assets/card_energy_eff_anime_1_ssa",1);
			m_AnimCardFront.Stop(0);
			// The front layers are moved to the Top layer.
			UtilityFunc.SetLayerRecursively( m_AnimCardFront.gameObject, LayerMask.NameToLayer("Top"));
			
			// フロンカードエフェクトアニメ
			m_AnimCardFrontEff = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardFrontEff.name = "front_eff";
			m_AnimCardFrontEff.transform.parent = m_AnimObj.transform;
			m_AnimCardFrontEff.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );
			m_AnimCardFrontEff.SetPlayAtStart(false);
			if( m_IsArmLess )
			{
				m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Kaihatu/assets/over_card2_anime_1_ssa",1);
			}
			else
			{
				m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Kaihatu/assets/over_card1_eff_ssa",1);
			}
			m_AnimCardFrontEff.Stop(0);
			UtilityFunc.SetLayerRecursively( m_AnimCardFrontEff.gameObject, LayerMask.NameToLayer("Top"));

			GameObject animSozaiCardsObj = new GameObject("MoveObj");
			animSozaiCardsObj.transform.parent = m_AnimObj.transform;
			// This offset cancels m_AnimObj's offset, so the part icons sit at (0,0,-125) relative
			// to the phase root.
			animSozaiCardsObj.transform.localPosition = new Vector3(319, -568, 0);
			
			List<string> spriteIds = new List<string>();
			List<string> partsIds = new List<string>();
			
			// 4パーツの表示素材準備
			if( m_IsArmLess )
			{
				// Arm-less robots use three card sprites and ids; others use four, with arm last.
				spriteIds.Add("card1_head");
				spriteIds.Add("card2_body");
				spriteIds.Add("card2_leg");
				
				partsIds.Add(m_TrailRecipe.parts_head_id);
				partsIds.Add(m_TrailRecipe.parts_body_id);
				partsIds.Add(m_TrailRecipe.parts_leg_id);
			}
			else
			{
				spriteIds.Add("card1_head");
				spriteIds.Add("card1_body");
				spriteIds.Add("card1_leg");
				spriteIds.Add("card1_arm");
				
				partsIds.Add(m_TrailRecipe.parts_head_id);
				partsIds.Add(m_TrailRecipe.parts_body_id);
				partsIds.Add(m_TrailRecipe.parts_leg_id);
				partsIds.Add(m_TrailRecipe.parts_arm_id);
			}
			
			// The loop count matches the lists just filled: 3 or 4.
			int maxNum = m_IsArmLess ? 3 : 4;
			for( int i = 0 ; i < maxNum ; i++ )
			{
				// スプライトの素材
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				sprite.name = "dummy_anm_"+(Parts)i;
				sprite.transform.parent = m_AnimObj.transform;
				sprite.transform.localPosition = new Vector3( 0.0f, 0.0f, -10.0f );
				sprite.SetPlayAtStart(false);
				// Each asset path is built from the part's sprite id.
				sprite.ChangeAnime("ssa/Menu/Kaihatu/assets/"+spriteIds[i]+"_anime_1_ssa",1);
				sprite.Stop(0);
				m_AnimSozaiCard.Add(sprite);

				GameObject icon = new GameObject(string.Format("icon_{0}",(Parts)i));
				icon.transform.parent = animSozaiCardsObj.transform;
				icon.transform.localPosition = new Vector3(0,0,-10);
				// Icons are built at their base position here; ExecAnimation moves them each frame
				// to the card's "dummy_card" bounds.
				SetupCardIcon(icon, int.Parse(partsIds[i]));
				m_AnimSozaiCardIcon.Add(icon);
				
				// スプライトのエフェクト
				MenuSprite spriteEff = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				spriteEff.name = "eff_"+(Parts)i;
				spriteEff.transform.parent = m_AnimObj.transform;
				spriteEff.transform.localPosition = new Vector3( 0.0f, 0.0f, -5.0f );
				spriteEff.SetPlayAtStart(false);
				spriteEff.ChangeAnime("ssa/Menu/Kaihatu/assets/under_"+spriteIds[i]+"_eff_ssa",1);
				spriteEff.Stop(0);
				m_AnimSozaiCardEff.Add(spriteEff);
			}
		
			// ロボ
			m_RoboModel = MenuRoboModel.Create( m_AnimObj );
			// The robot model stays hidden until stage 1 shows it.
			m_RoboModel.SetID( m_DevTrailId );
			m_RoboModel.SetVisible(false);
			m_RoboModel.SetLayerName( "ScrollMenu2" );
			m_RoboModel.SetIsWaitMotion(true);

			// カメラ
			Camera cam = new GameObject("Camera3D").AddComponent<Camera>();
			cam.transform.parent = m_AnimObj.transform;
			cam.transform.localPosition = new Vector3(0+320, 0-568, -2000);
			cam.clearFlags = CameraClearFlags.SolidColor;
			// This camera draws only the ScrollMenu2 layer, which the robot model is set to above.
			cam.cullingMask = 1 << LayerMask.NameToLayer("ScrollMenu2");
			cam.useOcclusionCulling = false ;
			// 128 - 99 gives a depth of 29.
			cam.depth = 128.0f - 99.0f; // 描画順と同一にする
			cam.fieldOfView = 45.0f;
			cam.nearClipPlane = 500.0f;
			cam.farClipPlane  = 2500.0f;

			// スキップボタン
			MenuSprite btnSkip = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			btnSkip.transform.parent = m_AnimObj.transform;
			btnSkip.transform.localPosition = new Vector3(0 + 560, 0 - 50, -50);
			btnSkip.SetPlayAtStart(false);
			btnSkip.ChangeAnime("ssa/Menu/Common/assets/button_skip_ssa",1);
			btnSkip.Stop(0);
			// Its handlers act only in stages 1 and 2.
			btnSkip.CreateCollision( "col_evolanim_skip" );
			btnSkip.m_TouchBeganProc = TouchBeganProc_Skip;
			btnSkip.m_TouchEndedProc = TouchEndedProc_Skip;
			
			// Kept hidden until stage 0, after the fade-out.
			m_AnimObj.SetActive(false);
			
			// 画面をフェードアウト
			m_Parent.m_ParentScene.FullFadeOut(0.2f);
			
			m_AnmState = 0;
			// Resets both counters for a new run.
			m_AnmSound = 0;

			// Created again per run, because stage 3 sets it to null.
			if( m_AnmSoundList == null )
			{
				m_AnmSoundList = new List<GameObject>();
			}
		}

		// 実行中処理
		private void ExecAnimation()
		{
			switch( m_AnmState )
			{
				case 0:
					// Stage 0 waits for the fade-out, then swaps the screen for the animation and
					// plays frames 0 to 129 on every layer.
					if(m_Parent.m_ParentScene.IsMenuFade()==true){ break; }

					CircleMenu.Instance.SetVisible(false);
					
					// 非表示にしておく
	  				m_TrailParam.SetActive(false);
	  				m_TrailIcon.SetActive(false);
	  				m_OtherObj.SetActive(false);
	  				m_TrailCard.SetVisible(false);
					
					m_AnimObj.SetActive(true);
					
					// 最初のアニメ(次のアニメでも途中でアニメ切り替えしなくちゃなので上書き)
					m_AnimBG.Play(0,129,false);
					m_AnimCardBack.Play(0,129,false);
					m_AnimCardFront.Play(0,129,false);
					m_AnimCardFrontEff.Play(0,129,false);
					for( int i = 0 ; i < m_AnimSozaiCard.Count ; i++ )
					{
						m_AnimSozaiCard[i].Play(0,129,false);
						m_AnimSozaiCardEff[i].Play(0,129,false);
					}
					
					// 画面をフェードイン
					m_Parent.m_ParentScene.FullFadeIn( 0.2f );
					
					// Stage 1 starts next frame.
					m_AnmState ++;
					break;
				
				case 1:
					// フレームを取得する
					float frame = m_AnimCardFront.GetFrame();
					
					// 一定のフレームで切り替え
					if( frame >= 129.0f )
					{
						// At frame 129 every layer switches to its result animation. The robot is
						// shown and the part cards are hidden. The result sound starts.
						m_AnimBG.ChangeAnime("ssa/Menu/Kaihatu/assets/bg2_anime_1_ssa",1);
						m_AnimCardBack.ChangeAnime("ssa/Menu/Kaihatu/assets/result_under_eff_ssa",1);
						m_AnimCardFront.ChangeAnime("ssa/Menu/Kaihatu/assets/result_over_eff_ssa",1);
						m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Kaihatu/assets/dummy_TK_anime_1_ssa",1);
					
						m_AnimBG.Play(0,119,false);
						m_AnimCardBack.Play(0,109,false);
						m_AnimCardFront.Play(0,109,false);
						m_AnimCardFrontEff.Play(0,109,false);
						
						// xの次の座標位置を取得
						m_AnimCardParts = m_AnimCardFrontEff.GetPartsRes("dummy_TK");
						
						// ロボ表示
						m_RoboModel.SetVisible(true);
						// Placed at z -390. In stage 2 it follows the "dummy_TK" part of the front
						// effect.
						m_RoboModel.SetPosition(new Vector3(0,0,-390));
						m_RoboModel.SetWaitMotion();
						
						
						// 素材の非表示化
						for( int i = 0 ; i < m_AnimSozaiCard.Count ; i++ )
						{
							m_AnimSozaiCard[i].gameObject.SetActive(false);
							m_AnimSozaiCardEff[i].gameObject.SetActive(false);
							m_AnimSozaiCardIcon[i].SetActive(false);
						}
						
						// 結果音を鳴らす
						GameObject obj = SoundPlayer.InstantinateSoundObject(Sound.SE.SE045_MN_DEV2);
						obj.GetComponent<SoundSource>().Play();
						m_AnmSoundList.Add( obj );
						
						// Stage 2 starts next frame.
						m_AnmState ++;
					}
					
					// 開発開始サウンドを鳴らす
					if( m_AnmSound == 0 && frame >= CARD_XPOS )
					{
						GameObject obj = SoundPlayer.InstantinateSoundObject(Sound.SE.SE044_MN_DEV1);
						obj.GetComponent<SoundSource>().Play();
						m_AnmSoundList.Add( obj );
						
						m_AnmSound ++;
					}
					
					break;

				case 2:
					// Stage 2 lasts until the background reaches frame 100, then fades out.
					// Meanwhile the robot takes position and scale from the "dummy_TK" part for
					// the current frame, with y negated.
					if( m_AnimBG.GetFrame() >= 100.0f )
					{
						m_Parent.m_ParentScene.FullFadeOut( 0.2f );
						
						// 射出演出確定
						m_AnmState ++;		
					}
						
					// だみーあにめのフレームを取得して
					int tkyFrame = (int)m_AnimCardFrontEff.GetFrame();
					// Reads the part position and scale for the effect layer's current frame.
					float x = m_AnimCardParts.PosX(tkyFrame);
					float y = m_AnimCardParts.PosY(tkyFrame);
					float scaleX = m_AnimCardParts.ScaleX(tkyFrame);
					float scaleY = m_AnimCardParts.ScaleY(tkyFrame);
					
					// ロボの座標を更新
					m_RoboModel.transform.localPosition = new Vector3(x,-y,-390);
					// The robot's local position and scale are set from those values each frame.
					m_RoboModel.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
					break;
									
				case 3:
					// Stage 3 waits for the fade, stops and destroys the sounds, restores the
					// screen, destroys m_AnimObj and moves to RESULT. m_AnmState becomes 4, which
					// has no case, so nothing more runs.
					if(m_Parent.m_ParentScene.IsMenuFade()==true){ break; }

					foreach( GameObject s in m_AnmSoundList )
					{
						// Entries already destroyed are skipped.
						if( s == null )
						{
							continue;
						}
						
						SoundSource source = s.GetComponent<SoundSource>();
						source.Stop();
						UnityEngine.Object.Destroy(s);
					}
					m_AnmSoundList.Clear();
					// Set to null so the next run creates a new list.
					m_AnmSoundList = null;
					
					CircleMenu.Instance.SetVisible(true);
					
					// 表示を戻す
	  				m_TrailParam.SetActive(true);
	  				m_TrailIcon.SetActive(true);
	  				m_OtherObj.SetActive(true);
	  				m_TrailCard.SetVisible(true);
					
					UnityEngine.Object.Destroy(m_AnimObj);
					
					// 終了
					m_PhaseSub = SubPhase.RESULT;
					m_AnmState ++;
					break;
			}
				
			// アニメ状態で速度異常になりちゃので処理
			if( m_AnmState == 1 || m_AnmState == 3 )
			{
				// In stages 1 and 3 each visible part icon follows its card's "dummy_card" bounds.
				// Scale is width/99 and height/122; bounds of 198x122 give (2,1). Before frame 30,
				// the part's transparency is also copied to the icon's MenuSprite children.
				float frame = m_AnimCardFront.GetFrame();

				for( int i = 0 ; i < m_AnimSozaiCard.Count ; i ++ )
				{
					// Hidden icons are skipped; once stage 1 hides them at frame 129, none are
					// updated.
					if( m_AnimSozaiCardIcon[i].activeSelf == false )
					{
						continue;
					}

					SsSprite sprite = m_AnimSozaiCard[i].GetSsSprite();

					int x;
					int y;
					int width;
					int height;

					sprite.GetPartBounds("dummy_card",out x, out y, out width, out height);

					float scaleX = width/99.0f;
					float scaleY = height/122.0f;
					float z = -10;

					m_AnimSozaiCardIcon[i].transform.localPosition = new Vector3(x,y,z);
					m_AnimSozaiCardIcon[i].transform.localScale = new Vector3(scaleX,scaleY,1);

					if( frame < 30.0f )
					{
						SsPartRes res = m_AnimSozaiCard[i].GetPartsRes("dummy_card");
						// Opacity comes from the card part for the current frame.
						float alpha = res.Trans((int)frame);

						foreach( Transform children in m_AnimSozaiCardIcon[i].transform )
						{
							if( children == null )
							{
								continue;
							}
							
							MenuSprite menuSprite = children.gameObject.GetComponent<MenuSprite>();
							
							if( menuSprite == null )
							{
								continue;
							}
							
							menuSprite.SetAlpha(alpha);
						}
					}
				}

			}
		}
		
		// スキップボタンのタッチ
		private void TouchBeganProc_Skip(MenuSpriteBase sprite)
		{
			// 演出完了まで操作可能
			if( m_AnmState == 1 || m_AnmState == 2 )
			{
				// Skip responds only in stages 1 and 2, while the animation is playing.
				MenuSprite obj = sprite.GetComponent<MenuSprite>();
				obj.Play(10,15);
			}
		}
		
		// スキップボタンのタッチ終了
		private void TouchEndedProc_Skip(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// 演出完了まで操作可能
			if( m_AnmState == 1 || m_AnmState == 2 )
			{
				MenuSprite obj = sprite.GetComponent<MenuSprite>();
				obj.Play(-1, 19);
				
				// 以下はタッチ終了の場合のみ
				if( state != TouchScreen.TouchState.Ended ){ return; }
				
				// スキップ
				m_Parent.m_ParentScene.FullFadeOut( 0.2f );
				// Skips to the final stage. Stage 3 waits for this fade-out, then stops the sounds
				// and tears the animation down.
				m_AnmState = 3;
			}
		}

	} // public class Phase_DevelopMain : PhaseBase
	
} // internal class MenuStateTrail_Develop : MenuStateBase
