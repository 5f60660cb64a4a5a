/*
 * Runs the robot combine screen as a menu state. The user picks a base robot, picks up to ten
 * material robots, previews the result, confirms, sends the combine request to the server, and
 * then watches an animation and a result view. The outer Update walks its own Phase enum. For each
 * of SelectBaseRobo, CombineMain and SelectSozaiRobo it creates one nested PhaseBase object, calls
 * Init once, runs Update every frame and destroys the object when IsFinish turns true, then enters
 * whatever m_NextPhase was left behind. The nested phases read and write the outer fields
 * directly: the chosen base robot, the material slots with their SelectData list, and the exp,
 * money and next-exp totals kept current by CalcExpAndMoney and CreateBaseRoboData. A phase leaves
 * by calling PhaseOut, waiting out its slide and reporting finished, so m_NextPhase must be set
 * before or during that window.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

// [機体育成画面] 親ステート
internal class MenuStateTrail_Combine : MenuStateBase
{
	// 素材最大数
	private const int SOZAI_ROBO_MAX = 10;

	//-----------------
	// フェーズ.
	private enum Phase
	{
		/// <summary>
		/// The numeric order is relied on: In is 0, SelectBaseRobo 1, CombineMain 2 and
		/// SelectSozaiRobo 3. Update's inner switch matches these as case 1 to 3, and ProcReturnBtn
		/// steps back with phase - 1, so SelectSozaiRobo returns to CombineMain and CombineMain
		/// returns to SelectBaseRobo. Inserting or reordering members breaks both.
		/// </summary>
		In,
		SelectBaseRobo,
		CombineMain,
		SelectSozaiRobo,
		Out,
		ReturnPhase,
		End,
		None
	}

	//-----------------
	// メンバ変数.
	private GameObject						m_Root;
	/// <summary>
	/// State requested for when the screen closes. The End phase calls ReqChangeState only when
	/// this is not None; otherwise the state just finishes.
	/// </summary>
	private MenuSceneMain.MenuState			m_NextState;
	/// <summary>
	/// Target phase that a nested phase object leaves for the outer Update. It is reset to None
	/// right after each phase object is created. The objects' END sub-phases fill in CombineMain
	/// only when nothing else, such as a button or ProcReturnBtn, has already set it.
	/// </summary>
	private Phase							m_NextPhase;
	/// <summary>
	/// The single live nested phase. It is null between destroying a finished object and creating
	/// the next one in the following phase's first Update.
	/// </summary>
	private PhaseBase						m_PhaseObj;

	// 素材選択番号.
	private int								m_SozaiSelectId;
	// 基準機体データ.
	private T_user_has_robot				m_BaseRoboData = new T_user_has_robot();
	// 素材機体データ.
	private T_user_has_robot[]				m_SozaiRoboData = new T_user_has_robot[SOZAI_ROBO_MAX];
	// 素材機体取得経験値.
	private int[]							m_SozaiRoboGetExp = new int[SOZAI_ROBO_MAX];
	// 素材機体ソートリスト
	private List<SelectData>				m_SozaiSelectIdxList = new List<SelectData>();

	// 取得経験値.
	private int								m_GetExp;
	// 消費資金.
	private int								m_UseMoney;
	// 次へ必要経験値.
	private int								m_NextExp;

	// 初回ソートを取得経験値順にするフラグ.
	public	static bool						m_FastSort = true;

	// ショートヘルプ
	private ShortHelp						m_Help;

	// 画面出力前か.
	private bool							m_PrevIsStatus;

	// 次へ移動時間.
	private float							m_OutSec;

	
	//-----------------
	// 素材機体データ
	public struct SelectData
	{
		/// <summary>
		/// Key of the selected material; IsSelectableProc and SelectListItem compare it with
		/// item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID].
		/// </summary>
		public int userHasId;
		/// <summary>
		/// Draw index passed in from item.data[(int)DrawItem.DATA.DRAW_INDEX] when the material is picked.
		/// </summary>
		public int drawId;
		/// <summary>
		/// Pairs the numeric user robot id with the list draw index. userHasId is compared with
		/// user_trail_id as text in CalcExpAndMoney and as an int everywhere else.
		/// </summary>
		public SelectData( int id, int drawid ){ userHasId = id; drawId = drawid; }
	}
	
	//-----------------
	// コンストラクタ.
	public MenuStateTrail_Combine(MenuSceneMain parent) : base(parent) {}
	
	//-----------------
	// 初期化.
	public override void Init()
	{
		// 次へ移動時間.
		m_OutSec				= StateChangeSec;

		// 各メンバ変数初期化.
		m_SozaiSelectId			= 0;

		// サークルメニューの設定.
		CircleMenu.Instance.SetCategory(CircleMenu.Category.UNIT);
		m_ParentScene.SetReturnObjRenderEnable(true);

		// ルートオブジェクト作成.
		m_Root = new GameObject( "State_RoboCombine" );

		// ショートヘルプ
		m_Help	= ShortHelp.Create( m_Root );
		// The short help strip lives under m_Root, so Destroy removes it along with everything
		// else. It starts hidden, and each phase's first Update decides whether to show it and
		// with which text.
		m_Help.SetYPos( 312.0f );
		m_Help.SetText( StringTable.Instance.GetText( "menu_shorthelp_004" ));
		m_Help.SetVisible(false);

		// 出力優先のチェック
		m_PrevIsStatus = false;
		// When another state handed over a selectID, the screen opens with that robot as base and
		// goes straight to CombineMain. m_PrevIsStatus then makes the back button return to the
		// box instead of to base selection. An unknown id leaves m_BaseRoboData null, and the flow
		// starts from In.
		if( m_ParentScene.ContainsTakeStateParam("selectID") ){
			string selectId			= m_ParentScene.GetTakeStateParam("selectID");
			m_BaseRoboData		= UserHasTrailKriegerManager.Get( selectId );
			if( m_BaseRoboData != null ){ m_PrevIsStatus = true; }
		}

		// 次フェーズにセット.
		if(m_PrevIsStatus) {
			// ステータスから飛んできた.
			SetPhase((int)Phase.CombineMain);
		}
		else{
			// 基準機体選択から始まる.
			SetPhase((int)Phase.In);
		}


		// 各種ステート初期化.
		m_NextState = MenuSceneMain.MenuState.None;
		
		// ブリンクタイマー初期化
		TextBlinkTimer.Init( true );
		
		// アイテム表示開始
		ListItemIn(m_Root,1,DIR.LEFT, 0);
		
		// フェードイン.
		m_ParentScene.MenuFadeIn(0.2f);
	}
	
	//-----------------
	// 戻るボタンの処理.
	public override void ProcReturnBtn()
	{
		// Back handling depends on the current phase. In In, Out, ReturnPhase and End no case
		// matches, so presses during a transition are ignored.
		int phase = GetPhase();
		switch((Phase)phase){
		// From base selection the whole state leaves: StateOut slides the items out, and Out then
		// End hand control to the unit menu.
		case Phase.SelectBaseRobo:	StateOut(); m_NextState = MenuSceneMain.MenuState.Unit; break;
		case Phase.CombineMain:
		case Phase.SelectSozaiRobo:
			// 対象機体ステータスから来ていて、前の画面がない時.
			if( (int)Phase.CombineMain == GetPhase() && m_PrevIsStatus ){
				// モデル演出消してからの方が余計なドローコールが発生しないが体感動作に問題があるので、先に対象機体会へ処理
				m_ParentScene.SetGiveStateParam( "returnID", m_BaseRoboData.user_trail_id );
				m_NextState = MenuSceneMain.MenuState.Trail_Box;
				m_OutSec = 0.15f;
				m_ParentScene.MenuFadeOut( m_OutSec );
				SetPhase((int)Phase.Out);
				return;
			}
			// 基本.
			m_NextPhase = (Phase)(phase - 1);
			// The phase object slides out and finishes on its own, while ReturnPhase only pumps
			// it. Because m_NextPhase is already set, the object's END step keeps this target
			// instead of its default.
			m_PhaseObj.PhaseOut();
			SetPhase((int)Phase.ReturnPhase);
			break;
		}
	}
	
	//-----------------
	// 更新.
	public override void Update()
	{
		// ブリンクタイマー更新
		TextBlinkTimer.UpdateTimer();
		
		// The outer phase machine. In moves straight on, and the three screen phases each own a
		// PhaseBase object. ReturnPhase drains the current object after a back press, Out waits
		// for the slide-out time, and End hands over to the next state.
		switch((Phase)GetPhase()){
		case Phase.In:
			// 次へ.
			SetPhase((int)Phase.SelectBaseRobo);
			break;
			
			// 次フェーズへ行く時のモードを変更したフェーズの更新
		case Phase.SelectBaseRobo:
		case Phase.CombineMain:
		case Phase.SelectSozaiRobo:
			// The IsInitPhase branch builds the object for the phase just set. GetPhase is
			// compared with the raw numbers 1 to 3, which must stay aligned with the Phase enum
			// order.
			if(IsInitPhase()) {
				switch(GetPhase()) {
				case 1:
					// Each case sets the title, creates the matching nested phase and shows or
					// hides the short help. CombineMain keeps the help hidden.
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.TRAIL_COMBINE );
					m_PhaseObj = new MenuStateTrail_Combine.Phase_SelectBaseRobo();
					m_Help.SetVisible(true);
					m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_006") );
					break;
				case 2:
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.TRAIL_COMBINE );
					m_PhaseObj = new MenuStateTrail_Combine.Phase_CombineMain();
					m_Help.SetVisible(false);
					break;
				case 3:
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.TRAIL_COMBINE_SELECT_SOZAI );
					m_PhaseObj = new MenuStateTrail_Combine.Phase_SelectSozaiRobo();
					m_Help.SetVisible(true);
					m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_007") );
					break;
				}
				// Init runs after the title and help setup. m_NextPhase is then cleared, so a
				// stale target from the previous phase cannot carry into this one.
				m_PhaseObj.Init(this);
				m_NextPhase				= Phase.None;
				
				// ブリンクをリセット
				TextBlinkTimer.Init( true );
			}
			else{
				// On later frames the object runs. Once it reports finished, it is destroyed here
				// and the outer machine moves to the target that the object or a button stored in
				// m_NextPhase.
				m_PhaseObj.Update();
				if(m_PhaseObj.IsFinish() == true) {
					m_PhaseObj.Destroy();
					m_PhaseObj = null;
					SetPhase((int)m_NextPhase);
					m_NextPhase = Phase.None;
				}
			}
			break;
			
			// フェードアウトして戻る
		case Phase.ReturnPhase:
			// Same drain as above. This is reached only through ProcReturnBtn, after PhaseOut was
			// called on the current object.
			m_PhaseObj.Update();
			if(m_PhaseObj.IsFinish() == true) {
				m_PhaseObj.Destroy();
				m_PhaseObj = null;
				SetPhase((int)m_NextPhase);
				m_NextPhase = Phase.None;
			}
			break;
			
			// 画面外へ移動中
		case Phase.Out:
			// アニメーションが終わるまでの時間で終了
			if(GetPhaseSec() > m_OutSec){
				// m_OutSec is StateChangeSec after StateOut, or 0.15 s on the status return path,
				// so End waits for whichever slide or fade was started.
				SetPhase((int)Phase.End);
			}
			break;
			
			// 終了
		case Phase.End:
			// The last sort list is cleared and the state change requested only when a next state
			// was set.
			if(m_NextState != MenuSceneMain.MenuState.None) {
				// 一覧系統へ戻るのに最後のソートリストをクリアする
				GameData.ClearLastSortList();
				// 次のステートセット.
				ReqChangeState(m_NextState);
			}
			// ステート終了セット.
			SetFinishState(true);
			// Setting None leaves every case unmatched, so Update does nothing more once the
			// finish flag is raised.
			SetPhase( (int)Phase.None );
			break;
		}
	}
	
	//-----------------
	// ステート移動.
	public override void StateOut()
	{
		// Leaving the whole state: the items slide out, the help hides, and the Out phase waits
		// StateChangeSec before End.
		m_OutSec = StateChangeSec;
		ListItemOut(m_Root,1,DIR.LEFT,0);
		m_Help.SetVisible(false);
		SetPhase((int)Phase.Out);
	}
	
	//-----------------
	// 破棄.
	public override void Destroy()
	{
		// フェーズオブジェクトの削除.
		if(m_PhaseObj != null) {
			// The phase object owns its own GameObjects and dialogs, so it is destroyed before
			// m_Root. The two selection phases also save their sort settings in their Destroy.
			m_PhaseObj.Destroy();
			m_PhaseObj = null;
		}
		// ゲームオブジェクト削除
		Object.Destroy(m_Root);
		m_Root = null;
	}
	
	//-----------------
	// ボタン無効化処理.
	public void SetButtonEnable(bool flg)
	{
		// One switch for input outside the phase's own sprites: the circle menu, the scene buttons
		// and the help ticker scroll, which pauses while input is disabled.
		CircleMenu.Instance.SetEnable( flg );
		m_ParentScene.SetButtonEnable( flg );
		m_Help.SetScrollPause( ! flg );
	}

	//-----------------
	// 素材クリア
	public void ClearSozaiRoboData()
	{
		// Empties every slot and the selection list together, so both views of the material choice
		// stay in step, and zeroes the totals. m_SozaiRoboGetExp keeps its old values until the
		// next CalcExpAndMoney.
		for(int i = 0; i < SOZAI_ROBO_MAX; i++){
			m_SozaiRoboData[i] = null;
		}
		m_SozaiSelectIdxList.Clear();
		m_UseMoney = m_GetExp = 0;
	}

	//-----------------
	// 経験値と消費資金の計算.
	public void CalcExpAndMoney()
	{
		// Recomputes m_GetExp and m_UseMoney from scratch on every call, so callers can invoke it
		// after any change to the base or the materials.
		int money	= 0;
		m_GetExp	= 0;
		m_UseMoney	= 0;
		for(int i = 0;i < SOZAI_ROBO_MAX; i++){
			// A material that is the current base is taken out. Later slots move down by one and
			// the last slot becomes null, which keeps filled slots packed at the front; for
			// example, slots [A, Base, C] become [A, C, null]. The matching SelectData entry is
			// removed too, comparing the int id as text with user_trail_id.
			if( m_SozaiRoboData[i] != null && m_BaseRoboData != null && m_SozaiRoboData[i].user_trail_id == m_BaseRoboData.user_trail_id){
				// 順番を最後尾にするようずらす
				for(int f = i+1; f<SOZAI_ROBO_MAX; f++){
					m_SozaiRoboData[f-1] = m_SozaiRoboData[f];
				}
				m_SozaiRoboData[SOZAI_ROBO_MAX-1] = null;
				// 素材に追加しているオブジェクトを一括でクリアしている所にもやっておく.
				int selectNum = m_SozaiSelectIdxList.Count;
				// Only the first matching entry is removed. SelectListItem toggles a repeated pick
				// off, so the list holds each id at most once.
				for(int f=0;f<selectNum;f++){
					SelectData d = m_SozaiSelectIdxList[f];
					if( d.userHasId.ToString() == m_BaseRoboData.user_trail_id ){
						m_SozaiSelectIdxList.RemoveAt(f);
						break;
					}
				}
			}
		}
		// Second pass. Each filled slot gets its exp and money from GetConbineParam against the
		// base's master data, rounded with Mathf.RoundToInt: 12.4 gives 12, and a .5 value goes to
		// the even neighbour, so 12.5 gives 12 and 13.5 gives 14. Empty slots keep 0 exp.
		for(int i = 0;i < SOZAI_ROBO_MAX;i++){
			money	= 0;
			m_SozaiRoboGetExp[i]	= 0;
			if(m_SozaiRoboData[i] != null){
				// The base master row is looked up once per filled slot, so m_BaseRoboData must be
				// non-null whenever any slot is filled.
				M_robot baseTrailData		= RobotTable.Get( m_BaseRoboData.trail_id );
                UserHasTrailKriegerManager.CombineParam combineParam = UserHasTrailKriegerManager.GetConbineParam( baseTrailData, m_SozaiRoboData[i] );
				m_SozaiRoboGetExp[i]		= Mathf.RoundToInt( combineParam.exp );
				money						= Mathf.RoundToInt( combineParam.money );
				m_GetExp					+= m_SozaiRoboGetExp[i];
				m_UseMoney					+= money;
			}
		}
	}

	//---------------------------------------------------------------------------
	//---------------------------------------------------------------------------
	// フェーズベースクラス
	public abstract class PhaseBase
	{
		/// <summary>
		/// Shared by all three nested phases. Each Init parents m_Root under the outer state's
		/// m_Root, and m_Parent gives direct access to the outer fields.
		/// </summary>
		public GameObject					m_Root = null;
		public MenuStateTrail_Combine		m_Parent = null;
		/// <summary>
		/// Set true by a phase's END sub-phase. The outer Update then destroys the object in the
		/// same frame it sees the flag.
		/// </summary>
		public bool							m_IsFinish = false;
		public abstract void Init(MenuStateTrail_Combine parent);
		public abstract void Update();
		public abstract void Destroy();
		/// <summary>
		/// Starts the slide-out. The object finishes by itself after its OUT wait, so callers only
		/// set m_NextPhase and call this once.
		/// </summary>
		public abstract void PhaseOut();
		public bool	IsFinish()	{ return m_IsFinish; }
		public GameObject GetObj(){ return m_Root; }
	}

	//---------- フェーズ.
	public class Phase_SelectBaseRobo : PhaseBase
	{
		private const int					TYPE_NUM = 4;
		private GameObject					m_Main;

		/// <summary>
		/// Sub-phase flow: IN waits 0.3 s, SELECT drives the list, SORT runs the sort dialog, OUT
		/// waits 0.3 s after PhaseOut, and END reports finished.
		/// </summary>
		private enum SubPhase
		{
			IN,
			SELECT,
			SORT,
			OUT,
			END,
			NONE
		}
		private SubPhase					m_PhaseSub;
		/// <summary>
		/// realtimeSinceStartup stamp for the IN and OUT waits. It is -1 until Init completes.
		/// </summary>
		private float						m_StartTime;
		
		// リストビュー.
		private MenuListTrailKrieger		m_MenuListRobo;
		// ソート
		private SortDialog					m_SortDialog;
		// ボタン
		private MenuListButton				m_MenuListBtn;
		
		//-----------------
		// 初期化.
		public override void Init(MenuStateTrail_Combine parent)
		{
			// 親のセット.
			m_StartTime			= -1.0f;
			m_Parent			= parent;
			m_Root				= new GameObject( "Phase_SelectBaseRobo" );
			m_Root.transform.parent	= parent.m_Root.transform;
			m_Root.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);
			
			m_Main				= new GameObject("_Main");
			m_Main.transform.parent	= m_Root.transform;
			m_Main.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);

			// フェーズ.
			m_PhaseSub			= SubPhase.IN;

			// 強ソートのタイプセット
			GameDefine.SORT_RULE sortRule 	= GameData.GetLastSort();
			// A saved sort that is not valid for this list falls back to the view's default rule.
			if( ! SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL, sortRule )){
				sortRule		= SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.TRAIL );
			}

			// ソートリストから読み出し
			List<GameDefine.SORT_RULE> sortList	= GameData.GetLastSortList();
			// ソートリストに最後のソートが登録されていたたらそれを代入
			if( sortList.Count > 0 && SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL, sortList[ sortList.Count - 1 ] ) ){
				// The last entry of the saved sort list wins over the single last sort when it is
				// valid. Otherwise the chosen rule is inserted into the list.
				sortRule= sortList[ sortList.Count - 1 ];
			}
			// それ以外なら登録
			else{
				GameData.InsertLastSortList( sortRule );
			}

			// アイコン表示かテキスト表示かの設定.
			bool isIconView		= GameData.GetLastIsIconList();
		
			// ロボットリスト表示の作成.
			m_MenuListRobo		= new MenuListTrailKrieger( m_Parent.m_ParentScene );
			// These hooks decide, per item, whether it can be picked, whether it is hidden, and
			// its sort priority. They are set before Init, which receives the select callback and
			// the initial rule.
			m_MenuListRobo.m_IsSelectableProc		= new MenuListBase.IsSelectableProc( IsSelectableProc );
			m_MenuListRobo.m_IsInvisibleProc		= new MenuListBase.IsInvisibleProc( IsInvisibleProc );
			m_MenuListRobo.SetSortPriorityProc( SortPriorityProc );
			m_MenuListRobo.Init(0.0f, new Vector2( 60.0f, 0.0f ), new Vector2(0.0f, -100.0f),
								new Vector2( 640.0f, 750.0f ), SelectItemCallback, 
								sortRule, false, false, isIconView, 0 );
		
			// アイテム数表示の設定.
			m_MenuListRobo.SetItemNumEnable( true );
			// 機体リスト選択フェーズセット.
			m_MenuListRobo.SetListPhase( MenuListBase.PHASE.SELECT );
			
			// 各ソートをかけてやる
			if( sortList.Count > 1 ){
				// Replays the saved sorts from the last index down to index 0, so sortList[0] is
				// applied last and becomes the rule shown on the sort button. Rules invalid for
				// this view are skipped; if none is valid, sortRule ends as NONE.
				int cnt				= sortList.Count - 1;
				GameDefine.SORT_RULE setData		= GameDefine.SORT_RULE.NONE;
				for(int idx = cnt; 0 <= idx; idx--){
					if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL, sortList[ idx ] ) ){
						m_MenuListRobo.DataListSort( sortList[ idx ] );
						setData		= sortList[ idx ];
					}
				}
				m_MenuListRobo.UpdateDrawItemList(true);
				sortRule		= setData;
			}

			// 過去に候補選択していた場合にその機体を中央に持ってくる.
			if( m_Parent.m_BaseRoboData != null ){
				// データが無かったらソートしてあって一番最初の機体の位置をとってくる.
				int dataIdx		= m_MenuListRobo.GetDataIdx( int.Parse(m_Parent.m_BaseRoboData.trail_id), false );
				// A base no longer in the list falls back to the first item. The scroll offset is
				// then clamped as -position into the range from the scroll end offset to 0. With
				// an end offset of -200, an item at 300 gives -200 and an item at -50 gives 0.
				if( dataIdx == -1 ){ dataIdx	= 0; }
				// アイテムビューの右上位置取得.
				float scrollPos		= m_MenuListRobo.GetListItemManager().GetItemViewScrollPos(dataIdx);
				// スクロールエンドのポジションを超えない様引っ張ってくる.
				scrollPos			= Mathf.Min(0.0f,Mathf.Max(m_MenuListRobo.GetMenuScroll().GetScrollEndOffset(),-scrollPos));
				// リストの大きさから引いた時に、リストアイテムの上に真っ黒が広がらない様にする.
				m_MenuListRobo.GetMenuScroll().SetScrollOffset( scrollPos );
				// アイテム一覧再取得.
				m_MenuListRobo.UpdateDrawItemList(true);
			}

			// The list items go under _Main, so sliding m_Root in or out moves the list too.
			m_MenuListRobo.GetItemRoot().transform.parent	= m_Main.transform;
			m_Parent.ListItemIn( m_Root,1, DIR.LEFT, 0.014f);
			
			// ソート関連の初期化
			m_SortDialog			= new SortDialog();
			// The dialog starts on the rule the list ended with, so its selection and the button
			// text agree.
			m_SortDialog.Init( SortDialog.SORT_VIEW.TRAIL, sortRule, false );

			// ボタン系
			m_MenuListBtn			= new MenuListButton();
			// Switch and sort buttons each get a began handler that plays frames 10 to 15. Each
			// also gets an ended handler that plays frames 0 to 5 and acts only on a completed tap
			// in SELECT.
			m_MenuListBtn.Init( m_Root, m_Parent.m_ParentScene, false, true, isIconView, true );
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SWITCH, ListSwitchBeganProc );
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SWITCH, ListSwitchEndedProc );
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SORT, ListSortBeganProc );
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SORT, ListSortEndedProc );
			m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sortRule));
			// IN's 0.3 s wait counts from here, after all the setup work.
			m_StartTime				= Time.realtimeSinceStartup;
		}
		
		//-----------------
		// 更新.
		public override void Update()
		{
			switch(m_PhaseSub) {
			case SubPhase.IN:
				if((Time.realtimeSinceStartup - m_StartTime) > 0.3f)	m_PhaseSub = SubPhase.SELECT;
				break;
				
				// 機体選択	
			case SubPhase.SELECT:
				m_MenuListRobo.ListUpdate();
				// The help ticker pauses while an item's detail view is open.
				m_Parent.m_Help.SetScrollPause( m_MenuListRobo.IsViewDetail() );
				break;
				
				// ソートダイアログ
			case SubPhase.SORT:
				// A picked rule is applied once and then reset to NONE, so later frames do not
				// sort again; each choice is also added to the saved sort list. Closing with OK
				// re-enables outer input and returns to SELECT.
				GameDefine.SORT_RULE sortRule = m_SortDialog.GetSelectSort();
				if(sortRule != GameDefine.SORT_RULE.NONE) {
					// ソートをして、現在選択している機体
					m_MenuListRobo.DataListSort( sortRule );
					m_MenuListRobo.UpdateDrawItemList(true);
					m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sortRule));
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
					GameData.InsertLastSortList(sortRule);
				}
				else if(m_SortDialog.GetOK() == true) {
					m_Parent.SetButtonEnable(true);
					m_SortDialog.SetOut();
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
				
				// フェードアウト行って次に
			case SubPhase.OUT:
				// Waits 0.3 s from the time PhaseOut stamped.
				if((Time.realtimeSinceStartup - m_StartTime) > 0.3f)	m_PhaseSub = SubPhase.END;
				break;
				
				// 進行
			case SubPhase.END:
				// 進行状態にしていなかったら.
				if( m_Parent.m_NextPhase == Phase.None ){
					// 経験値関連の更新.
					m_Parent.CalcExpAndMoney();
					// A base pick leaves m_NextPhase None, so the default CombineMain is used,
					// with totals recomputed for the new base. A back press that already set a
					// target keeps it and skips the recompute.
					m_Parent.m_NextPhase	= Phase.CombineMain;
				}
				// ラストソートの登録.
				GameData.SetLastSort( m_MenuListRobo.GetLastSort() );
				// Sort and icon/text view are saved so the next list opens the same way. Destroy
				// saves them again.
				GameData.SetLastIsIconList( m_MenuListRobo.GetIsIconList() );
				m_IsFinish				= true;
				break;
			}
		}
		
		//-----------------
		// フェーズアウト開始処理.
		public override void PhaseOut()
		{
			// Slides out to the right, while Init slid in from the left. The timer restarts for
			// OUT.
			m_Parent.ListItemOut( m_Root, 1, DIR.RIGHT, 0.013f );
			m_StartTime					= Time.realtimeSinceStartup;
			m_PhaseSub					= SubPhase.OUT;
		}
		
		//-----------------
		// 破棄.
		public override void Destroy()
		{
			// ラストソートの登録.
			GameData.SetLastSort( m_MenuListRobo.GetLastSort() );
			// Saved here as well as in END, so the choice is also kept when the outer Destroy
			// tears this phase down.
			GameData.SetLastIsIconList( m_MenuListRobo.GetIsIconList() );

			// ロボットリストの破棄.
			m_MenuListRobo.Destroy();
			
			// 自分自身の削除.
			Object.Destroy( m_Root );
			m_Root						= null;
			
			// ソートの破棄.
			m_SortDialog.Destroy();
			
			// メニューリストボタンの破棄.
			m_MenuListBtn.Destroy();
		}
		
		//-----------------
		// 表示切替ボタン.
		void ListSwitchBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play( 10, 15, false );
		}
		//-----------------
		void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play( 0, 5, false );
			
			// The button animation resets on any end state. The list switches view only on a
			// completed tap while in SELECT, not during IN, SORT or OUT.
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended ){
				m_MenuListBtn.SetSwitchAnim();
				m_MenuListRobo.ListSwitch();
			}
		}
		//-----------------
		void ListSortBeganProc( MenuSpriteBase sprite )
		{			
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play( 10, 15, false );
		}
		//-----------------
		void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{			
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play( 0, 5, false );
			
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended ){
				// Opening the sort dialog disables outer input until the dialog's OK, handled in
				// the SORT sub-phase, re-enables it.
				m_Parent.SetButtonEnable(false);
				m_SortDialog.SetIn(true);
				m_PhaseSub = SubPhase.SORT;
			}
		}

		
		//-----------------
		// リストアイテムの選択可能関数.
		private DrawItem.SELECTABLE	IsSelectableProc( DrawItem item )
		{
			// The index of the id key inside item.data depends on the data type stored in
			// item.data[(int)DrawItem.DATA.DATA_TYPE].
			int	setIdKeyValue	= DrawItem.GetDataTypeEachIdKey( (DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], true );
			// キー情報取得.
			int key				= item.data[ setIdKeyValue ];
			// 選択済みなら不許可.
			int idx				= PartyUnitManager.data.IsInPartyTrailKrieger( key );			
			// Robots already in a party still count as selectable here, just marked ALREADY_PARTY.
			// SelectItemCallback accepts both CAN and ALREADY_PARTY.
			if( 0 <= idx ){
				return DrawItem.SELECTABLE.ALREADY_PARTY;
			}

			return DrawItem.SELECTABLE.CAN;
		}

		//-----------------
		// リストアイテムの非表示判定関数.
		private bool	IsInvisibleProc( DrawItem item )
		{
			int	setIdKeyValue	= DrawItem.GetDataTypeEachIdKey( (DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], true );
			// キー情報取得.
			int key				= item.data[ setIdKeyValue ];
			// Hidden only when both values are maxed: skill level at least
			// TRAIL_SKILL_VIEW_SKILL_LEVEL_MAX and robot level at least GetMaxLevel. A robot the
			// manager does not return stays visible.
			T_user_has_robot uhr	= UserHasTrailKriegerManager.Get( key );

			// スキル最高レベルで訓練済みの機体は除外
			if( uhr != null && int.Parse(uhr.skill_level) >= GameDefine.TRAIL_SKILL_VIEW_SKILL_LEVEL_MAX &&
				int.Parse(uhr.trail_level) >= UserHasTrailKriegerManager.GetMaxLevel( uhr )
				){
				return true;
			}

			return false;
		}

		//-----------------
		// リストアイテムの選択優先度を上にセットする関数.
		private int	SortPriorityProc( DrawItem item )
		{
			// Party members get priority 1 and every other item gets 2.
			int key				= item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID];
			
			// 選択済みならここで数を増やす.
			int idx				= PartyUnitManager.data.IsInPartyTrailKrieger( key );
			if( 0 <= idx ){
				return 1;
			}
			
			// 優先度を増やしたい物は全て終了したので通常優先度を増やす.
			return 2;
		}

		//-----------------
		// リスト選択された時の.
		void SelectItemCallback( DrawItem item ){
			// 選択可能な時だけ選択肢に入れる
			switch((DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE]){
			// Only CAN and ALREADY_PARTY items respond; gray-out states fall through and do
			// nothing.
			case DrawItem.SELECTABLE.CAN:
			case DrawItem.SELECTABLE.ALREADY_PARTY:
				// オブジェクトのキー
				// 機体チェック.
				string baseId		= "-1";
				// baseId holds the previous base so a change can be detected. It is -1 when there
				// was none.
				if( m_Parent.m_BaseRoboData != null ){
					baseId			= m_Parent.m_BaseRoboData.user_trail_id;
				}
			
				// 機体データを設定.
				T_user_has_robot buff	= new T_user_has_robot();
				DrawItem.ConvertDrawItemToArg( item, ref buff );
				// The draw item yields only the id, and the full record is fetched from the
				// manager. m_BaseRoboData therefore becomes null if that id is unknown there.
				m_Parent.m_BaseRoboData	= UserHasTrailKriegerManager.Get(buff.user_trail_id);
				// 選択した機体を排除
				m_MenuListRobo.UpdateDrawItemList(false);

				// ペアの為、このままステータスには戻れない
				if( m_Parent.m_PrevIsStatus && baseId != buff.user_trail_id ){
					// Picking a different base after entering from the status screen drops
					// m_PrevIsStatus. Back from CombineMain then goes to base selection rather
					// than to the box.
					m_Parent.m_PrevIsStatus = false;
				}
				// 次のフェーズへ移動.
				PhaseOut();
				// Logged once per base pick, after PhaseOut has started the move to CombineMain.
				LogManager.AddLog(LogFormat.ResultsPointId( "74" ));
				break;
			}
		}
	}

	//==================
	// 素材ロボット選択画面
	//==================
	public class Phase_SelectSozaiRobo : PhaseBase
	{
		/// <summary>
		/// TYPE_NUM is the number of footer texts. COL_OK and COL_CLEAR are the collision names
		/// TouchBeganProc and TouchEndedProc use to tell the two buttons apart.
		/// </summary>
		private const int TYPE_NUM = 4;
		private const string COL_OK = "col_selectsozai_ok";
		private const string COL_CLEAR = "col_selectsozai_clear";
		
		/// <summary>
		/// Sub-phase flow: IN waits 0.3 s. SELECT and DETAIL drive the list, with DETAIL active
		/// while an item's detail view is open and outer input off. SORT runs the sort dialog,
		/// DIALOG blocks while the base-tap message is shown, OUT waits 0.3 s and END reports
		/// finished.
		/// </summary>
		private enum SubPhase
		{
			IN,
			SELECT,
			DETAIL,
			SORT,
			OUT,
			DIALOG,
			END,
			NONE
		}
		private SubPhase					m_PhaseSub;
		private float						m_StartTime;
		private GameObject					m_Main;
		
		// リストビュー.
		private MenuListTrailKrieger		m_MenuListRobo;
		// ソート
		private SortDialog					m_SortDialog;
		// ボタン
		private MenuListButton				m_MenuListBtn;
		
		private MenuText					m_TxtSelectNum;
		private MenuText					m_TxtGetExpTotal;
		private MenuText					m_TxtNextExp;
		private MenuText					m_TxtUseMoney;
		
		private MenuSprite					m_ClearBtn;
		
		/// <summary>
		/// Index order is shared with textStrLabel, textParam and the array built in UpdateText:
		/// next exp, selected count, gained exp, money. Reordering any one of them mislabels the
		/// footer.
		/// </summary>
		private enum Text
		{
			NEXT_EXP,
			SEL_NUM,
			GET_EXP,
			MONEY,
		}
		
		/// <summary>
		/// String table keys for the four labels, in Text order. UpdateText appends the matching
		/// textParam value to each label.
		/// </summary>
		private string[] textStrLabel =
		{
			"menu_gousei_word_level", "menu_gousei_word_sentaku",
			"menu_gousei_word_kakutoku", "menu_gousei_word_money"
		};
		private string[] textParam =
		{
			string.Empty, 
			string.Empty, 
			string.Empty,
			string.Empty
		};
		
		//-----------------
		// 初期化.
		public override void Init(MenuStateTrail_Combine parent)
		{
			// 親のセット.
			m_StartTime					= -1.0f;
			m_Parent					= parent;
			m_Root						= new GameObject( "Phase_SelectSozaiRobo" );
			m_Root.transform.parent		= parent.m_Root.transform;
			m_Root.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);

			m_Main						= new GameObject("_Main");
			m_Main.transform.parent		= m_Root.transform;
			m_Main.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);
			
			// 下フレーム.
			MenuSprite botFrame			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			botFrame.transform.parent	= m_Main.transform;
			botFrame.transform.localPosition	= GameDefine.SCREEN_ORIGIN_POS;
			botFrame.SetPlayAtStart( false );
			botFrame.ChangeAnime("ssa/Menu/List/assets/bottom_waku_anime_1_ssa", 1);
			
			// クリアボタン.
			m_ClearBtn					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_ClearBtn.transform.parent	= m_Main.transform;
			// Clear sits left of OK on the footer row. Both buttons share the touch handlers
			// below, which tell them apart by collision name.
			m_ClearBtn.transform.localPosition = new Vector3( 85.0f, -430.0f, -5.0f );
			m_ClearBtn.SetPlayAtStart( false );
			m_ClearBtn.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_claer_ssa", 1 );
			m_ClearBtn.Stop( 0 );
			m_ClearBtn.CreateCollision( COL_CLEAR );
			m_ClearBtn.m_TouchBeganProc	= TouchBeganProc;
			m_ClearBtn.m_TouchEndedProc	= TouchEndedProc;
			
			// 決定ボタン.
			MenuSprite okBtn			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			okBtn.transform.parent		= m_Main.transform;
			okBtn.transform.localPosition = new Vector3( 230.0f, -430.0f, -5.0f );
			okBtn.SetPlayAtStart(false);
			okBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_s_kettei_ssa", 1);
			okBtn.Stop(0);
			okBtn.CreateCollision(COL_OK);
			okBtn.m_TouchBeganProc		= TouchBeganProc;
			okBtn.m_TouchEndedProc		= TouchEndedProc;
			
			// テキスト.
			for(int i = 0; i < TYPE_NUM; ++i) {
				MenuText text			= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				text.name				= "TextObj_" + i;
				text.transform.parent	= m_Main.transform;
				// Four rows 25 units apart: i = 0 at y -410, 1 at -435, 2 at -460 and 3 at -485.
				// Each row is mapped to its field by the Text value equal to i.
				text.transform.localPosition = new Vector3( -275.0f, -410.0f - (i * 25), -10.0f );
				text.SetCharacterSize( 9 );
				text.SetAnchor( TextAnchor.MiddleLeft );
				text.SetText( string.Empty );
				
				switch(i) {
				case (int)Text.SEL_NUM:		m_TxtSelectNum	= text; break;
				case (int)Text.GET_EXP:		m_TxtGetExpTotal= text; break;
				case (int)Text.NEXT_EXP:	m_TxtNextExp	= text; break;
				case (int)Text.MONEY:		m_TxtUseMoney	= text; break;
				}
			}
			
			// Filled once before the list exists, so the footer shows the current selection and
			// totals at once. UpdateClearBtn picks the clear button's frame from the selection
			// count.
			UpdateText();
			UpdateClearBtn();
			
			// フェーズ.
			m_PhaseSub					= SubPhase.IN;
			
			// アイコン表示かテキスト表示かの設定.
			bool isIconView				= GameData.GetLastIsIconList();
			
			// 強ソートのタイプセット
			GameDefine.SORT_RULE sortRule 	= GameData.GetLastSort();
			// While m_FastSort is still true, the list opens sorted by gained exp instead of the
			// saved rule. Otherwise an invalid saved rule falls back to this view's default.
			if( MenuStateTrail_Combine.m_FastSort ){
				sortRule				= GameDefine.SORT_RULE.GET_EXP;
			}
			else if (  ! SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL_CONBINE, sortRule )){
				sortRule				= SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.TRAIL_CONBINE );
			}
			
			// ソートリストから読み出し
			List<GameDefine.SORT_RULE> sortList	= GameData.GetLastSortList();
			// ソートリストに最後のソートが登録されていたたらそれを代入
			if( sortList.Count > 0 && !MenuStateTrail_Combine.m_FastSort && SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL_CONBINE, sortList[ sortList.Count - 1 ] ) ){
				// With m_FastSort false, a valid last entry of the saved list overrides. Otherwise
				// sortRule is inserted into the list, and a valid last list entry can still
				// replace it after that.
				sortRule		= sortList[ sortList.Count - 1 ];
			}
			// それ以外なら登録
			else{
				GameData.InsertLastSortList( sortRule );
				if (  sortList.Count > 0 && SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL_CONBINE, sortList[ sortList.Count - 1 ] ) ){
					sortRule	= sortList[ sortList.Count - 1 ];
				}
			}

			// ロボットリスト表示の作成.
			m_MenuListRobo				= new MenuListTrailKrieger( m_Parent.m_ParentScene );
			// Unlike base selection, no invisible hook is set here. SetSortBase gives the list the
			// current base robot data.
			m_MenuListRobo.m_IsSelectableProc	= IsSelectableProc;
			m_MenuListRobo.SetSortPriorityProc( SortPriorityProc );
			m_MenuListRobo.SetSortBase( m_Parent.m_BaseRoboData );
			m_MenuListRobo.Init( 0.0f, new Vector2( 60.0f, 0.0f ), new Vector2( 0.0f, -46.0f ),
								new Vector2( 640.0f, 650.0f ), SelectItemCallback, 
								sortRule, false, false, isIconView, 0 );
			
			// アイテム数表示の設定.
			m_MenuListRobo.SetItemNumEnable( true );
			// 機体リスト選択フェーズセット.
			m_MenuListRobo.SetListPhase( MenuListBase.PHASE.SELECT );
			m_MenuListRobo.SetStatusProtectBtnEnable( false );
			// The list's own touch sound is off. SelectItemCallback and SelectListItem play the
			// decide and cancel sounds themselves.
			m_MenuListRobo.SetTouchEndedSE( false );
			
			// 各ソートをかけてやる
			if( sortList.Count > 1 ){
				// Same reverse replay as in base selection: sortList[0] is applied last and
				// becomes sortRule, or NONE if no entry is valid for this view.
				int cnt				= sortList.Count - 1;
				GameDefine.SORT_RULE setData		= GameDefine.SORT_RULE.NONE;
				for(int idx = cnt; 0 <= idx; idx--){
					if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.TRAIL_CONBINE, sortList[idx] ) ){
						m_MenuListRobo.DataListSort( sortList[ idx ] );
						setData		= sortList[ idx ];
					}
				}
				m_MenuListRobo.UpdateDrawItemList(true);
				sortRule		= setData;
			}

			// Cleared after the first build, so only that first opening forces the exp sort. This
			// assignment is the only one in the class, and it only clears the flag.
			if( MenuStateTrail_Combine.m_FastSort ){
				MenuStateTrail_Combine.m_FastSort	= false;
			}

			// The footer slides in from the right while the list comes from the left; PhaseOut
			// reverses both directions.
			m_Parent.ListItemIn( m_Main, 1, DIR.RIGHT);
			m_Parent.ListItemIn( m_MenuListRobo.GetItemRoot(), 1, DIR.LEFT);

			// ソート関連の初期化.
			m_SortDialog			= new SortDialog();
			m_SortDialog.Init( SortDialog.SORT_VIEW.TRAIL_CONBINE, sortRule, false );

			// ボタン系
			m_MenuListBtn			= new MenuListButton();
			m_MenuListBtn.Init( m_Root, m_Parent.m_ParentScene, false, true, isIconView, true );
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SWITCH, ListSwitchBeganProc );
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SWITCH, ListSwitchEndedProc );
			m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SORT, ListSortBeganProc );
			m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SORT, ListSortEndedProc );
			m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sortRule));
			
			m_StartTime				= Time.realtimeSinceStartup;
		}
		
		//-----------------
		// 更新.
		public override void Update()
		{
			switch(m_PhaseSub) {
				// 表示.
			case SubPhase.IN:
				if((Time.realtimeSinceStartup - m_StartTime) > 0.3f) {
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
				
				// 機体選択.
			case SubPhase.SELECT:
			case SubPhase.DETAIL:
				m_MenuListRobo.ListUpdate();
				
				// 詳細の状態の変化でボタンを押せなくする
				if( m_MenuListRobo.IsViewDetail() && m_PhaseSub == SubPhase.SELECT ){
					// Opening the detail view disables outer input and closing it restores input.
					// The SELECT/DETAIL pair makes each toggle happen once per change instead of
					// every frame.
					m_Parent.SetButtonEnable( false );
					m_PhaseSub	= SubPhase.DETAIL;
				}
				else if( ! m_MenuListRobo.IsViewDetail() && m_PhaseSub == SubPhase.DETAIL ){
					m_Parent.SetButtonEnable( true );					
					m_PhaseSub	= SubPhase.SELECT;
				}
				break;
				
				//-----------------
				// ソート.
			case SubPhase.SORT:
				// Same sort handling as in base selection: apply once, reset to NONE, record the
				// rule, and return to SELECT on OK.
				GameDefine.SORT_RULE sortRule = m_SortDialog.GetSelectSort();
				if(sortRule != GameDefine.SORT_RULE.NONE) {
					// ソートをして、現在選択している機体
					m_MenuListRobo.DataListSort( sortRule );
					m_MenuListRobo.UpdateDrawItemList(true);
					m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sortRule));
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
					GameData.InsertLastSortList(sortRule);
				}
				else if(m_SortDialog.GetOK() == true) {
					m_Parent.SetButtonEnable(true);
					m_SortDialog.SetOut();
					m_PhaseSub = SubPhase.SELECT;
				}
				break;
				
			case SubPhase.OUT:
				if((Time.realtimeSinceStartup - m_StartTime) > 0.3f) {
					m_PhaseSub = SubPhase.END;
				}
				break;
				
				// 進行
			case SubPhase.END:
				// 進行状態にしていなかったら.
				if( m_Parent.m_NextPhase == Phase.None ){
					// OK and a back press both end here. OK leaves m_NextPhase None, so
					// CombineMain is used; a back press already set CombineMain through phase - 1.
					m_Parent.m_NextPhase	= Phase.CombineMain;
				}
				// ラストソートの登録.
				GameData.SetLastSort( m_MenuListRobo.GetLastSort() );
				GameData.SetLastIsIconList( m_MenuListRobo.GetIsIconList() );
				m_IsFinish = true;
				break;
			}
		}
		
		//-----------------
		// フェーズアウト開始処理.
		public override void PhaseOut()
		{
			// Directions mirror Init, so the footer leaves to the left and the list to the right.
			m_Parent.ListItemOut( m_Main, 1, DIR.LEFT);
			m_Parent.ListItemOut( m_MenuListRobo.GetItemRoot(), 1, DIR.RIGHT );
			m_StartTime				= Time.realtimeSinceStartup;
			m_PhaseSub				= SubPhase.OUT;
		}
		
		//-----------------
		// 破棄.
		public override void Destroy()
		{
			// ラストソートの登録.
			GameData.SetLastSort( m_MenuListRobo.GetLastSort() );
			GameData.SetLastIsIconList( m_MenuListRobo.GetIsIconList() );
			
			// ロボットリストの破棄.
			m_MenuListRobo.Destroy();
			
			// 自分自身の削除.
			Object.Destroy(m_Root);
			m_Root	= null;
			
			// ソートの破棄.
			m_SortDialog.Destroy();
			
			// メニューリストボタンの破棄.
			m_MenuListBtn.Destroy();
		}
		
		//-----------------
		// 表示切替ボタン.
		void ListSwitchBeganProc( MenuSpriteBase sprite )
		{
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play( 10, 15, false );
		}
		//-----------------
		void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Unlike base selection, taps outside SELECT leave the button animation untouched as
			// well.
			if( m_PhaseSub != SubPhase.SELECT ){	return; }

			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play( 0, 5, false );
			
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended ){
				m_MenuListBtn.SetSwitchAnim();
				m_MenuListRobo.ListSwitch();
			}
		}
		//-----------------
		void ListSortBeganProc( MenuSpriteBase sprite )
		{			
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play( 10, 15, false );
		}
		//-----------------
		void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{			
			m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play( 0, 5, false );
			
			if( m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended ){
				m_Parent.SetButtonEnable(false);
				m_SortDialog.SetIn(true);
				m_PhaseSub = SubPhase.SORT;
			}
		}

		//==================
		// テキストを更新する
		//==================
		public void UpdateText()
		{
			// The selected count shows as count/10; for example, 3 picks give 3/10.
			int setNum			= m_Parent.m_SozaiSelectIdxList.Count;
			textParam[(int)Text.SEL_NUM] = setNum.ToString() + "/" + SOZAI_ROBO_MAX;

			// Recalculated first so gained exp and money match the current selection. Next exp is
			// the value CreateBaseRoboData last stored on the parent.
			m_Parent.CalcExpAndMoney();
			textParam[(int)Text.GET_EXP] = m_Parent.m_GetExp.ToString();
			textParam[(int)Text.NEXT_EXP] = m_Parent.m_NextExp.ToString();
			textParam[(int)Text.MONEY] = UtilityFunc.ToStringSeparate(m_Parent.m_UseMoney);
			
			// Built in Text order so it matches textStrLabel and textParam by index.
			MenuText[] textStateText = new MenuText[] { m_TxtNextExp, m_TxtSelectNum, m_TxtGetExpTotal, m_TxtUseMoney };
			
			for(int i = 0; i < TYPE_NUM; ++i) {
				textStateText[i].SetText(StringTable.Instance.GetText(textStrLabel[i]) + textParam[i]);
			}
		}
		
		//==================
		// クリアボタンの色を全解除にするか無くす
		//==================
		private void UpdateClearBtn()
		{
			// Frame 9 when there is something to clear, frame 20 when the selection is empty.
			// Frame 20 is the frame the combine screen also uses for its disabled buttons.
			if( m_Parent.m_SozaiSelectIdxList.Count != 0 ){
				m_ClearBtn.Stop( 9 );
			}
			else {
				m_ClearBtn.Stop( 20 );
			}
		}
		
		//==================
		// タッチアニメ開始時
		//==================
		private void TouchBeganProc( MenuSpriteBase sprite )
		{
			// Ignored outside SELECT. The clear button only animates when there is a selection;
			// the OK button always animates.
			if( m_PhaseSub != SubPhase.SELECT ){	return; }

			MenuSprite msprite				= sprite.GetComponent<MenuSprite>();
			if( msprite.GetCollisionName() == COL_CLEAR ){
				if( m_Parent.m_SozaiSelectIdxList.Count > 0 ){
					msprite.Play( 10, 15, false );
				}
			}
			else{
				msprite.Play( 10, 15, false );
			}
		}
		
		//==================
		// タッチアニメ終了時
		//==================
		private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{	
			// Either button plays back to frame 19, and only a completed tap then acts.
			if( m_PhaseSub != SubPhase.SELECT ){	return; }

			MenuSprite msprite				= sprite.GetComponent<MenuSprite>();
			
			if( msprite.GetCollisionName() == COL_CLEAR ){
				if( m_Parent.m_SozaiSelectIdxList.Count > 0 ){
					msprite.Play( -1,
								19, false );
				}
			}
			else{
				msprite.Play( -1,
							19, false );
			}

			// アニメを見せて物が判明してからの処理をするのでアニメ中断されないところまで来たら back する
			if(state != TouchScreen.TouchState.Ended) {
				return;
			}
			
			string colName = sprite.GetCollisionName();
			// OK has no selection check. An empty selection reaches CombineMain, whose ErrorCheck
			// disables its start button.
			if(colName == COL_OK) {
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				PhaseOut();
			}
			else {
				// 対象がいる時だけ消せるようにする
				if( m_Parent.m_SozaiSelectIdxList.Count > 0 ){
					SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
					// クリア.
					m_Parent.ClearSozaiRoboData();
					UpdateText();
					msprite.Stop( 20 );
					m_MenuListRobo.UpdateDrawItemList(false);
				}
			}
		}

		//-----------------
		// リストアイテムの選択可能関数.
		private DrawItem.SELECTABLE	IsSelectableProc( DrawItem item )
		{
			// Check order matters: base robot, party member, already picked, protected, then full.
			// Already-picked items return their number before the full check, so with 10 picks
			// they can still be tapped to deselect.
			int key			= item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID];
			int selectNum			= m_Parent.m_SozaiSelectIdxList.Count;

			if( key == int.Parse( m_Parent.m_BaseRoboData.user_trail_id ) ){
				return DrawItem.SELECTABLE.ALREADY_SELECT_BASE_GRAY_OUT;
			}

			// Party members are grayed out here, whereas base selection accepts them.
			int partyIdx		= PartyUnitManager.data.IsInPartyTrailKrieger( key );
			if( 0 <= partyIdx ){
				return DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT;
			}
			
			for(int idx = 0; idx < selectNum; idx++) {
				// 選択済みならグレーアウト
				if( key == m_Parent.m_SozaiSelectIdxList[ idx ].userHasId ){
					// Picked items return ALREADY_SELECT_NUMBER + their order. This relies on
					// ALREADY_SELECT_NUMBER to ALREADY_SELECT_NUMBER_END being consecutive enum
					// values; for example, the third pick gives ALREADY_SELECT_NUMBER + 2.
					return (DrawItem.SELECTABLE)( (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER + idx );
				}
			}

			T_user_has_robot uhr	= UserHasTrailKriegerManager.Get( key );

			// Protected robots gray out. is_protected is read with bool.Parse, which takes true or
			// false text in any letter case.
			if( bool.Parse(uhr.is_protected) ){
				return DrawItem.SELECTABLE.GRAY_OUT;
			}

			// Once 10 materials are picked, every other item grays out.
			if( m_Parent.m_SozaiSelectIdxList.Count >= SOZAI_ROBO_MAX ){
				return DrawItem.SELECTABLE.GRAY_OUT;
			}

			// それ以外は編成候補可能.
			return DrawItem.SELECTABLE.CAN;
		}

		//-----------------
		// リストアイテムの選択優先度を上にセットする関数.
		private int	SortPriorityProc( DrawItem item )
		{
			// Grayed-out and party gray-out items get 3; all others get 2.
			DrawItem.SELECTABLE				sel	= (DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE];
			int key				= item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID];
			
			// 上フレームに行きたい物.
			switch( sel ){
			case DrawItem.SELECTABLE.GRAY_OUT:
			case DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT:
				return 3;
			}

			// 優先度を増やしたい物は全て終了したので、選択肢のキーを下に見せるための追加値.
			return 2;
		}

		//-----------------
		// リスト選択された時の.
		void SelectItemCallback( DrawItem item )
		{
			// Taps count only in SELECT, so nothing is picked while the detail view, sort dialog,
			// base message or slide-out is active.
			if( m_PhaseSub != SubPhase.SELECT ){
				return;
			}
			
			// 機体データを設定.
			T_user_has_robot itemData	= new T_user_has_robot();
			DrawItem.ConvertDrawItemToArg( item, ref itemData );
			// Replaced with the manager's full record for the id, so SelectListItem stores the
			// complete robot data.
			itemData					= UserHasTrailKriegerManager.Get( itemData.user_trail_id );

			// 基準機体を押した時の挙動.
			if( itemData.user_trail_id == m_Parent.m_BaseRoboData.user_trail_id ){
				// Tapping the base shows an OK-only message. DIALOG blocks further taps until its
				// callback re-enables input and returns to SELECT.
				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
				m_PhaseSub		= SubPhase.DIALOG;
				m_Parent.SetButtonEnable( false );
				m_Parent.m_ParentScene.MessageDialogUseBG();
				m_Parent.m_ParentScene.DispMessageDialog(
					StringTable.Instance.GetText("menu_combine_select_base"), MenuMessageDialog.Type.Ok,
						(bool isYes) => {
							m_Parent.SetButtonEnable(true);
							m_PhaseSub = SubPhase.SELECT;
						}, 0
				);
				return;
			}

			// Here key is the SELECTABLE value, not an id. CAN picks, numbered values deselect
			// through SelectListItem's toggle, and every gray-out value is ignored.
			int key			= item.data[(int)DrawItem.DATA.SELECTABLE];
			// 選択可能な時だけ選択肢に入れる
			if( key == (int)DrawItem.SELECTABLE.CAN || ( (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER <= key && key <= (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_END ) ){
				// 素材機選択.
				SelectListItem( itemData, item.data[(int)DrawItem.DATA.DRAW_INDEX] );
				
				// 素材機選択状態の表示を更新して、経験値が来る場所と消費する場所を更新
				m_MenuListRobo.UpdateDrawItemList(false);
				// Order: the list marks refresh first, then the footer recalculates the totals,
				// then the clear button frame follows the new count.
				UpdateText();
				UpdateClearBtn();
			}
		}
		
		//==================
		// リストアイテムの処理.
		//==================
		private void SelectListItem(T_user_has_robot itemData, int drawId)
		{
			// キーが存在しているか探す
			int chkNo					= -1;
			// The selection list and m_SozaiRoboData are kept in the same order. Entry n of the
			// list describes slot n, and slots at or past the list count are null.
			int chkKey					= int.Parse(itemData.user_trail_id);
			int selectNum						= m_Parent.m_SozaiSelectIdxList.Count;
			
			// 選択済みの物から選択されたロボが有るか探索.
			for(int idx = 0; idx < selectNum; idx++) {
				if( m_Parent.m_SozaiSelectIdxList[ idx ].userHasId == chkKey ){
					chkNo			= idx;
					break;
				}
			}
			
			// 既に選択してあった.
			if(chkNo != -1) {
				// 既に選択済みのアイテムは、削除してあげる.
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				// Removing entry chkNo shifts the later slots down to match. With three picks and
				// chkNo 1, the list drops to 2 entries, slot 1 takes slot 2, and slot 2 is nulled.
				m_Parent.m_SozaiSelectIdxList.RemoveAt(chkNo);
				
				selectNum							= m_Parent.m_SozaiSelectIdxList.Count;
				for(int idx = chkNo; idx < selectNum; idx++) {
					m_Parent.m_SozaiRoboData[idx]	= m_Parent.m_SozaiRoboData[idx + 1];
				}
				m_Parent.m_SozaiRoboData[selectNum]	= null;
			}
			else {
				// 選択が取れる数以上は無視
				if(selectNum >= SOZAI_ROBO_MAX) {
					// An eleventh pick is dropped without a sound. IsSelectableProc grays out
					// unpicked items at this count as well.
					return;
				}

				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				
				// 新しく配列に追加.
				m_Parent.m_SozaiRoboData[selectNum]		= itemData;
				// Added to slot count, the first free slot, which keeps slot n and list entry n
				// together.
				m_Parent.m_SozaiSelectIdxList.Add( new MenuStateTrail_Combine.SelectData( chkKey, drawId ) );
			}
		}
	}
	
	//==================
	// 合成プレビュー画面
	//==================
	public class Phase_CombineMain : PhaseBase
	{
		private const int					DOGTAG_MAX = 5;
		
		/// <summary>
		/// Collision names route all taps: the base icon, material slots (COL_SOZAIROBO plus slot
		/// number 0 to 9), start, clear, and the three result buttons.
		/// </summary>
		private	const string				COL_BASEROBO		= "col_combine_baserobo";
		private	const string				COL_SOZAIROBO		= "col_combine_sozairobo";
		private	const string				COL_START			= "col_combine_start";
		private	const string				COL_CLEAR			= "col_combine_clear";
		private	const string				COL_END				= "col_combine_end";
		private	const string				COL_BASECHANGE		= "col_combine_basechange";
		private	const string				COL_CONTINUE		= "col_combine_continue";
		
		/// <summary>
		/// Sub-phase flow: IN and MAIN (browsing and buttons), CONFIRM and CONFIRM_ONCE
		/// (confirmation dialogs), LOAD_MODEL, CONNECT, EXEC (animation), RESULT, WAIT (result
		/// buttons), then OUT and END. STATUS_INIT and STATUS show a robot's status after a long
		/// press, and CONNECT_ERROR idles while an error dialog is open.
		/// </summary>
		public enum SubPhase
		{
			IN,
			MAIN,
			CONFIRM,
			CONFIRM_ONCE,
			LOAD_MODEL,
			CONNECT,
			CONNECT_ERROR,
			EXEC,
			RESULT,
			WAIT,
			OUT,

			STATUS_INIT,
			STATUS,
			// フェード.
			END,
			NONE
		}
		
		/// <summary>
		/// EVOLANIM_CARDSIZE is the base card size that the animation part's scale multiplies.
		/// FADE_SEC is the OUT wait.
		/// </summary>
		private	const float					EVOLANIM_CARDSIZE	= 640.0f;
		private	const float					FADE_SEC			= 0.25f;
		/// <summary>
		/// Parsed from the server's success field, where 0, 1 and 2 map to NORMAL, BONUS and
		/// BIG_BONUS. The value chooses the animation set.
		/// </summary>
		private enum ExpBonusType
		{
			NORMAL = 0,
			BONUS,
			BIG_BONUS,
		}
		
		/// <summary>
		/// Three groups slide separately: the base block, the material block, and the rest
		/// (message, start and clear). The status view and the animation hide and show them as
		/// whole groups.
		/// </summary>
		private GameObject					m_BaseRobo;
		private GameObject					m_SozaiRobo;
		private GameObject					m_OtherObj;
		private GameObject					m_Result;
		private GameObject					m_SozaiData;
		private GameObject					m_StatusObj;
		
		
		// ボタンの定義.
		private MenuSprite					m_BtnStart = null;
		private MenuSprite					m_BtnClear = null;
		
		private SubPhase					m_PhaseSub;
		/// <summary>
		/// Compared with m_PhaseSub at the top of each Update to raise the inited flag on the first
		/// frame after any sub-phase change. It starts at its default IN, which matches the initial
		/// sub-phase, so IN never sees inited.
		/// </summary>
		private SubPhase					m_PhaseSubOld;
		private ColorPlate					m_BlackPlate;
		private CardRobo					m_RoboCard;
		private float						m_StartTime;
		
		/// <summary>
		/// True blocks the start button; set by ErrorCheck.
		/// </summary>
		private bool						m_Error;
		/// <summary>
		/// Footer message set by ErrorCheck; it blinks red for the money error.
		/// </summary>
		private MenuTextFade				m_Message;
		
		/// <summary>
		/// Confirmation reasons queued by ErrorCheck in the order LevelMax, HighRarity, CustomChip.
		/// CONFIRM shows them one dialog at a time.
		/// </summary>
		private enum ExecCheck
		{
			LevelMax = 0,
			HighRarity,
			CustomChip
		}
		private List<ExecCheck>				m_ConfirmDialog = new List<ExecCheck>();
		
		// 強化結果時に必要なデータ.
		private ExpBonusType				m_ExpBonusType;
		/// <summary>
		/// m_AddExp starts as the local estimate from CalcExpAndMoney and is replaced by the
		/// server's add_exp when that parses. It drives both the preview and the result gauge.
		/// </summary>
		private int 						m_AddExp;
		private int 						m_AddSkillLv;
		private int							m_UseMoney;
		
		// 素材数（強化結果用）.
		private int							m_SozaiNum;

		// 基準ロボ情報（暫定対応）.
		private int							m_BaseTrailId;
		/// <summary>
		/// Base robot values captured by CreateBaseRoboData before the combine; the result view
		/// animates from these.
		/// </summary>
		private int							m_BaseLevel;
		private int							m_BaseHp;
		private int							m_BaseAtk;
		private int							m_BaseSpd;
		private int							m_BaseSkillLv;
		private int							m_BaseSkillTimer;
		private int							m_BaseMaxLevel;
		/// <summary>
		/// True when the base is already at GetMaxLevel. It queues the LevelMax confirmation and
		/// hides the preview gauge.
		/// </summary>
		private bool						m_BaseIsLevelMax;

		// チップ
		private ParamCalc.Param				m_ChipParam;

		// タッチ時間.
		private float						m_TouchStartTime;
		/// <summary>
		/// Created on the first long press and reused after that.
		/// </summary>
		private StatusViewRobo				m_RoboData;
		
		// 編成ロボ情報．
		private string						m_TouchColName;

		// 基本ロボのレベル表示.
		private MenuText[]					m_ResultText = new MenuText[6];

		// 合成結果の経験値ゲージ.
		private MenuSprite					m_ExpGauge;

		// 合成結果のレベルアップ達.
		private MenuSprite					m_LevelUpEff;
		private MenuSprite					m_SkillUpEff;

		// スキップ.
		private MenuSprite					m_SkipBtn;

		private M_robot						m_BaseTrailData;
		
		// 強化モーション用のアレコレ.
		private int							m_AnmState;
		/// <summary>
		/// m_AnmState steps from 0 to 5 through ExecAnimation. m_AnmSound counts the one-shot
		/// sounds already started.
		/// </summary>
		private int							m_AnmSound;
		private GameObject					m_AnimObj;
		private MenuSprite					m_AnimBG;
		private MenuSprite					m_AnimCardBack;
		private MenuSprite					m_AnimCard;
		private MenuSprite					m_AnimCardFront;
		private MenuSprite					m_AnimCardFrontEff;
		private CardRobo					m_AnimCardObj;
		/// <summary>
		/// Read every frame in ExecAnimation to place and size m_AnimCardObj.
		/// </summary>
		private SsPartRes					m_AnimCardParts;	// 使うパーツの指定がカードの向きのみなので全パターン共通.
		
		/// <summary>
		/// One entry per material in slot order, filled by CreateExecAnimation and indexed 0 to
		/// m_SozaiNum - 1.
		/// </summary>
		private List<MenuSprite>			m_AnimSozaiCard			= new List<MenuSprite>();
		private List<GameObject>			m_AnimSozaiCardIcon		= new List<GameObject>();
		private List<MenuSprite>			m_AnimSozaiCardEff		= new List<MenuSprite>();
		
		/// <summary>
		/// Sound objects started by the animation. They are stopped and destroyed at its end or on
		/// skip; the list is then set to null and recreated on the next run.
		/// </summary>
		private List<GameObject>			m_AnmSoundList;
				
		// 強化結果ステート.
		enum ResultState
		{
			/// <summary>
			/// Result flow: START sets up, GAUGE_MOVE fills the gauge, LEVEL_UP and LEVEL_UP_WAIT
			/// handle each level gained, SKILL_CHECK and SKILL_UP show a skill gain, and FINISH
			/// moves to WAIT. The order matters because the skip button compares against
			/// SKILL_CHECK.
			/// </summary>
			START,
			GAUGE_MOVE,
			LEVEL_UP,
			LEVEL_UP_WAIT,
			SKILL_CHECK,
			SKILL_UP,
			FINISH
		};
		private ResultState					m_ResultState;
		
		// 強化前ロボ表示の時にどれを表示してるか判定する奴.
		private string[] touchColNameTable =
			{
				COL_BASEROBO,
				COL_SOZAIROBO + "0",
				COL_SOZAIROBO + "1",
				COL_SOZAIROBO + "2",
				COL_SOZAIROBO + "3",
				COL_SOZAIROBO + "4",
				COL_SOZAIROBO + "5",
				COL_SOZAIROBO + "6",
				COL_SOZAIROBO + "7",
				COL_SOZAIROBO + "8",
				COL_SOZAIROBO + "9"
			};
		
		// 結果蓄積用.
		private int 						m_LevelUpMax;
		/// <summary>
		/// m_LevelUpCnt counts level-ups shown so far, against m_LevelUpMax from SetupResultLevel.
		/// m_ViewGauge is the gauge frame from 0 to 100, and m_GaugeTrans is its per-frame speed.
		/// </summary>
		private int							m_LevelUpCnt;
		private int							m_ViewGaugeMax;
		private int							m_ViewGauge;
		private float						m_GaugeTrans;
		
		/// <summary>
		/// Displayed stats ramp toward the matching *Max targets by m_ParamTrans per frame.
		/// </summary>
		private float						m_ViewHp;
		private float						m_ViewAtk;
		private float						m_ViewSpd;
		
		private int							m_ViewHpMax;
		private int							m_ViewAtkMax;
		private int							m_ViewSpdMax;
		
		private float						m_ParamTrans;
		
		/// <summary>
		/// Gauge frame of the base's current exp within its level, set by CreateBaseRoboData. The
		/// result gauge starts from it.
		/// </summary>
		private int							m_NowExpGaugeFrame;
		
		//-----------------
		//
		public override void Init(MenuStateTrail_Combine parent)
		{
			// 親のセット.
			m_StartTime					= -1.0f;
			m_AddExp					= 0;
			m_UseMoney					= 0;
			m_Error						= false;
			m_TouchStartTime			= -1.0f;
			m_Parent					= parent;
			m_Root						= new GameObject( "Phase_CombineMain" );
			m_Root.transform.parent		= parent.m_Root.transform;
			m_Root.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);

			// 基準機体のマスターデータ.
			m_BaseTrailData				= RobotTable.Get( int.Parse(m_Parent.m_BaseRoboData.trail_id).ToString() );

			// マックスレベルチェック.
			m_BaseMaxLevel				= UserHasTrailKriegerManager.GetMaxLevel( m_Parent.m_BaseRoboData );
			// Checked against the stored level before any combine.
			m_BaseIsLevelMax			= false;
			if( int.Parse(m_Parent.m_BaseRoboData.trail_level) >= m_BaseMaxLevel ){
				m_BaseIsLevelMax		= true;
			}

			// チップアップ値取得.
			m_ChipParam					= new ParamCalc.Param();
			// Chip bonuses are added to every stat shown, both before and after.
			m_ChipParam.life			= UserHasTrailKriegerManager.GetChipUpValue(
													m_Parent.m_BaseRoboData, UserHasChipManager.ChipUpValue.LIFE );
			m_ChipParam.attack			= UserHasTrailKriegerManager.GetChipUpValue(
													m_Parent.m_BaseRoboData, UserHasChipManager.ChipUpValue.ATTACK );
			m_ChipParam.speed			= UserHasTrailKriegerManager.GetChipUpValue(
													m_Parent.m_BaseRoboData, UserHasChipManager.ChipUpValue.SPEED );

			// 強化結果時に必要なデータ.
			m_UseMoney					= m_Parent.m_UseMoney;
			// These totals must be copied before CreateBaseRoboData below, which feeds m_AddExp
			// into SetupResultLevel for the preview.
			m_AddExp					= m_Parent.m_GetExp;


			// カード表示.
			m_RoboCard					= CardRobo.Create( m_Root, "_CardRobo", 0.0f, 200.0f, 500.0f );
			// ブラックプレート表示.
			m_BlackPlate				= ColorPlate.Create( m_Root, "ColorPlate" );
			// The black plate sits in front at z -900 and dims everything behind the result view.
			// It stays hidden until RESULT.
			m_BlackPlate.SetPosition( new Vector3( 0.0f, 0.0f, -900.0f ) );
			m_BlackPlate.SetSize( 649.0f, 1146.0f );
			m_BlackPlate.SetColor( new Color( 0, 0, 0, 0.8f ) );
			m_BlackPlate.SetVisible(false);
			
			
			// 基準ロボ表示.
			m_BaseRobo					= new GameObject("_BaseRobo");
			m_BaseRobo.transform.parent	= m_Root.transform;
			m_BaseRobo.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);
			
			// 下フレームとかBGとか要素が多くてゴチャゴチャしそうだったので……
			MenuSprite bace				= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			bace.name					= "Base";
			bace.transform.parent		= m_BaseRobo.transform;
			bace.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			bace.ChangeAnime("ssa/Menu/Trail/assets/bace_TK_anime_1_ssa", 1);
			
			m_StatusObj					= new GameObject("_Status");
			m_StatusObj.transform.parent	= m_BaseRobo.transform;
			// The base status block is built under _Status, so the clear and continue paths can
			// delete and rebuild it alone.
			CreateBaseRoboData(m_StatusObj, COL_BASEROBO);
			m_StatusObj.transform.localPosition	= new Vector3(-320.0f, 0.0f, 0.0f);
			
			// 素材ロボ表示.
			m_SozaiRobo					= new GameObject("_SozaiRobo");
			m_SozaiRobo.transform.parent	= m_Root.transform;
			m_SozaiRobo.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);
			
			// 下フレームとかBGとか要素が多くてゴチャゴチャしそうだったので……
			MenuSprite sozaiFrame		= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sozaiFrame.name				= "SozaiFrame";
			sozaiFrame.transform.parent	= m_SozaiRobo.transform;
			sozaiFrame.transform.localPosition	= GameDefine.SCREEN_ORIGIN_POS;
			sozaiFrame.ChangeAnime("ssa/Menu/Trail/assets/sozai_waku_anime_1_ssa", 1);
			
			// Builds the ten-slot grid, counts m_SozaiNum and shows the gained exp and money.
			CreateSozaiRoboData();
			
			// 残りのオブジェクト.
			m_OtherObj					= new GameObject("_Other");
			m_OtherObj.transform.parent	= m_Root.transform;
			m_OtherObj.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f);
			
			// メッセージフレーム.
			MenuSprite messageFlame		= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			messageFlame.name			= "MessageFrame";
			messageFlame.transform.parent	= m_OtherObj.transform;
			messageFlame.transform.localPosition = new Vector3(0.0f, -355.0f, -5.0f );
			messageFlame.SetPlayAtStart( false );
			messageFlame.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);
			messageFlame.Stop(0);
			
			// 開始ボタン.
			m_BtnStart					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnStart.name				= "Start";
			m_BtnStart.transform.parent	= m_OtherObj.transform;
			m_BtnStart.transform.localPosition = new Vector3(120.0f, -425.0f, -5.0f );
			m_BtnStart.SetPlayAtStart( false );
			m_BtnStart.ChangeAnime("ssa/Dialog/assets/cmn_button_gousei_ssa", 1);
			m_BtnStart.CreateCollision(COL_START);
			m_BtnStart.m_TouchBeganProc	= TouchBeganProc_Main;
			m_BtnStart.m_TouchEndedProc	= TouchEndedProc_Main;
			
			// クリアボタン.
			m_BtnClear					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnClear.name				= "Sozai";
			m_BtnClear.transform.parent	= m_OtherObj.transform;
			m_BtnClear.transform.localPosition = new Vector3(-120.0f, -425.0f, -5.0f );
			m_BtnClear.SetPlayAtStart( false );
			m_BtnClear.ChangeAnime("ssa/Dialog/assets/cmn_button_sozai_clear_ssa", 1);
			m_BtnClear.CreateCollision(COL_CLEAR);
			m_BtnClear.m_TouchBeganProc	= TouchBeganProc_Main;
			m_BtnClear.m_TouchEndedProc	= TouchEndedProc_Main;
			
			// メッセージ.
			m_Message					= MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
			m_Message.transform.parent	= m_OtherObj.transform;
			m_Message.transform.localPosition = new Vector3(0.0f, -355.0f, -10.0f );
			m_Message.SetAnchor(TextAnchor.MiddleCenter);
			m_Message.SetAlignment(TextAlignment.Center);
			m_Message.SetCharacterSize(11);
			m_Message.SetInterval(0.5f);
			m_Message.SetLoopType(MenuTextFade.Loop.Loop);
			
			// ErrorCheck needs m_SozaiNum from CreateSozaiRoboData and must set m_Error before
			// UpdateBtnState reads it. It also fills the confirmation queue.
			ErrorCheck();
			UpdateBtnState();
			
			// スキップ
			m_SkipBtn					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_SkipBtn.transform.parent	= m_Root.transform;
			// The skip button sits at z -915, in front of the black plate, and stays hidden until
			// the animation or the result view shows it.
			m_SkipBtn.transform.localPosition = new Vector3(220.0f, 516.0f, -915.0f );
			m_SkipBtn.SetPlayAtStart( false );
			m_SkipBtn.ChangeAnime("ssa/Menu/Common/assets/button_skip_ssa", 1);
			m_SkipBtn.Stop(0);
			m_SkipBtn.CreateCollision( "col_trailcombine_skip" );
			m_SkipBtn.m_TouchBeganProc	= TouchBeganProc_Skip;
			m_SkipBtn.m_TouchEndedProc	= TouchEndedProc_Skip;
			m_SkipBtn.gameObject.SetActive( false );
			
			// アイテム表示開始
			m_Parent.ListItemIn(m_BaseRobo,1,DIR.LEFT, 0);
			m_Parent.ListItemIn(m_SozaiRobo,1,DIR.RIGHT, 0);
			m_Parent.ListItemIn(m_OtherObj,1,DIR.LEFT, 0);
			
			// IN waits 0.3 s from this stamp before moving to MAIN.
			m_StartTime					= Time.realtimeSinceStartup;
			m_PhaseSub					= SubPhase.IN;
		}
		
		//-----------------
		// 更新.
		public override void Update()
		{
			// inited is true only on the first Update after m_PhaseSub changed, which is how each
			// sub-phase runs its one-time setup. Assigning the same value again does not retrigger
			// it.
			bool inited = false;
			if(m_PhaseSub != m_PhaseSubOld) {
				inited = true;
			}
			m_PhaseSubOld = m_PhaseSub;
			switch(m_PhaseSub) {
			case SubPhase.IN:
				if((Time.realtimeSinceStartup - m_StartTime) > 0.3f) {
					m_PhaseSub = SubPhase.MAIN;
				}
				break;
				
				//
			case SubPhase.MAIN:
				// 戻ってきた時の処理とか入れたいのでここに拾える様に変更.
				if( inited ){
					// On entering MAIN, input is re-enabled and the error state and buttons are
					// recomputed. MAIN can be entered from IN, back from the status view, after a
					// declined confirmation, after an error dialog, or via Continue.
					m_Parent.SetButtonEnable(true);
					ErrorCheck();
					UpdateBtnState();
				}
				// Long press: TouchBeganProc_Main stamps m_TouchStartTime on icon or slot taps,
				// and TouchEndedProc_Main resets it to -1. After more than 1 s of Time.time, the
				// status view opens.
				if(m_TouchStartTime != -1.0f) {
					// 長押し時間が１秒を経過したかチェック.
					if((Time.time - m_TouchStartTime) > 1.0f) {
						// ブランクは詳細見ない.
						if( m_TouchColName.IndexOf(COL_SOZAIROBO) != -1 ){
							// The slot number is parsed from the collision name; for example,
							// COL_SOZAIROBO followed by 3 gives 3. A blank slot (3 >= m_SozaiNum)
							// breaks out without resetting the timer, so it keeps being checked
							// until release.
							int setId		= int.Parse( m_TouchColName.Replace(COL_SOZAIROBO, string.Empty) );
							// 追加されていないアイテムは見ない.
							if( m_SozaiNum <= setId ){
								break;
							}
						}
						SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						m_TouchStartTime	= -1.0f;
						
						// The fade to black runs first, and STATUS_INIT waits for it before
						// building the view.
						m_PhaseSub			= SubPhase.STATUS_INIT;
						m_Parent.m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
						m_Parent.m_ParentScene.FullFadeOut( 0.1f );
						m_Parent.SetButtonEnable(false);
					}
				}
				break;
				
				//
			case SubPhase.CONFIRM_ONCE:
				// Passing through CONFIRM_ONCE changes m_PhaseSub, so CONFIRM's inited block runs
				// again for the next queued dialog.
				m_PhaseSub			= SubPhase.CONFIRM;
				break;
				
				// 確認ダイアログ
			case SubPhase.CONFIRM:
				if(inited) {
					// 確認ダイアログを使用するかどうかチェック（一回表示するごとに一回処理を戻す）
					string strText	= StringTable.Instance.GetText("menu_gousei_exec_confirm");
					// With no queued reason, the plain confirmation text is used. For a queue
					// [LevelMax, HighRarity], Yes on the first removes it and shows the second;
					// Yes there (Count 1) logs and goes to LOAD_MODEL. No at any point returns to
					// MAIN.
					if( 0 < m_ConfirmDialog.Count ){
						switch( m_ConfirmDialog[0] ){
						case ExecCheck.LevelMax:	strText		= StringTable.Instance.GetText( "menu_gousei_base_levelmax" );		break;
						case ExecCheck.HighRarity:	strText		= StringTable.Instance.GetText( "dialog_text_include_high_rarity" );break;
						case ExecCheck.CustomChip:	strText		= StringTable.Instance.GetText( "dialog_text_include_custum_chip" );break;
						}
					}
					// An empty text skips the dialog and starts loading directly.
					if( strText != string.Empty ){
						m_Parent.m_ParentScene.MessageDialogUseBG();
						m_Parent.m_ParentScene.DispMessageDialog(strText, MenuMessageDialog.Type.YesNo,
							 	(bool isYes) => {
								if(isYes) {
									if( 1 < m_ConfirmDialog.Count ){
										m_ConfirmDialog.RemoveAt(0);
										m_PhaseSub = SubPhase.CONFIRM_ONCE;
									}
									else {
										LogManager.AddLog(LogFormat.ResultsPointId( "75" ));
										m_PhaseSub		= SubPhase.LOAD_MODEL;
									}
								}
								else {
									m_PhaseSub		= SubPhase.MAIN;
								}
							}, 0
						);
					}
					else {
						m_PhaseSub		= SubPhase.LOAD_MODEL;
					}
				}
				break;
				
				// モデル読み込みチェック.
			case SubPhase.LOAD_MODEL:
				if(inited) {
					// Input stays off from here through the animation. SetID starts loading the
					// base robot's card.
					m_Parent.SetButtonEnable(false);
					// ローダー起動.
					m_Parent.m_ParentScene.SetActiveLoading(true);
					m_RoboCard.SetID( int.Parse(m_Parent.m_BaseRoboData.trail_id) );
				}
				else {
					// Polled every frame until loaded. A resource error shows a retry dialog whose
					// callback reloads and sets LOAD_MODEL; because that follows CONNECT_ERROR,
					// inited is true again and SetID runs again.
					if(m_RoboCard.IsLoaded() == true) {
						m_Parent.m_ParentScene.SetActiveLoading(false);
						// リソースダウンロードエラー.
						if(m_RoboCard.IsResourceError()) {
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							
							m_Parent.m_ParentScene.MessageDialogUseBG();
							m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText( "dialog_text_resource_error" ), MenuMessageDialog.Type.Retry,
								(bool isYes) => {
									m_RoboCard.Reload();
									m_PhaseSub = SubPhase.LOAD_MODEL;
								}, 0
							);
						}
						else {
							m_RoboCard.SetupLayer();
							m_PhaseSub = SubPhase.CONNECT;
						}
					}
				}
				break;
				
				//
			case SubPhase.CONNECT:
				if(inited) {
					// サーバへ通信
					m_Parent.m_ParentScene.SetActiveConnecting(true);
	
					// パラメータの準備.
					Dictionary<string, string> parameters	= new Dictionary<string, string>();

					// 素材ゆにっとの入力.
					string sozaiLst		= string.Empty;
					// Materials are sent as a comma list of user ids in slot order, for example
					// 12,34,56 for three filled slots.
					for(int idx = 0; idx < SOZAI_ROBO_MAX; idx++){
						if( m_Parent.m_SozaiRoboData[idx] != null ){
							if(sozaiLst == string.Empty) {
								sozaiLst			= m_Parent.m_SozaiRoboData[idx].user_trail_id;
							}
							else {
								sozaiLst			= sozaiLst + "," + m_Parent.m_SozaiRoboData[idx].user_trail_id;
							}
						}
					}

					parameters.Add("user_has_robot_id", m_Parent.m_BaseRoboData.user_trail_id );
					parameters.Add("material_user_has_robot_id", sozaiLst);

					// 送信.
					new ConnectRobotFusion( m_Parent.m_ParentScene, parameters, ( ConnectBase connect, ResponseData response ) => {
						m_Parent.m_ParentScene.SetActiveConnecting(false);
						if( response.result ){
							
							Debug.Log("ConnectRobotFusion Complete !");
							
							// 通信成功時に強化結果表示用のパラメータを作る
							m_ExpBonusType	= ExpBonusType.NORMAL;
							m_AddSkillLv		= 0;
							// jsonメッセージ.
							JsonData json	= JsonDataExtensions.ToObject( response.data );
							JsonData fusionResult	= json.GetField( "RobotFusionResultData" );
							if( fusionResult != null ){
								JsonData resultValue	= fusionResult.GetField( "success" );
								if( resultValue != null ){
									Debug.Log("--------setbonustype");
									// Any success value other than 0, 1 or 2 leaves NORMAL.
									switch( resultValue.ToString() ){
									case "0":	m_ExpBonusType = ExpBonusType.NORMAL; break;
									case "1":	m_ExpBonusType = ExpBonusType.BONUS; break;
									case "2":	m_ExpBonusType = ExpBonusType.BIG_BONUS; break;
									}
								}
								resultValue	= fusionResult.GetField( "add_exp" );
								if( resultValue != null ){
									Debug.Log("--------setexp");
									int setExp	= 0;
									// add_exp replaces the local estimate only when it parses as
									// an int. Otherwise m_AddExp keeps the value copied in Init or
									// after Clear.
									if( int.TryParse( resultValue.ToString(), out setExp )){
										m_AddExp	= setExp;
									}
								}
								resultValue	= fusionResult.GetField( "add_skill_level" );
								if( resultValue != null ){
									Debug.Log("--------setskilllv");
									int setValue	= 0;
									if( int.TryParse( resultValue.ToString(), out setValue )){
										m_AddSkillLv= setValue;
									}
								}
							}

							m_PhaseSub		= SubPhase.EXEC;
						}
						else {
							// On failure the server error text is shown. OK returns to MAIN, whose
							// inited block re-enables input.
							m_PhaseSub		= SubPhase.CONNECT_ERROR;
							m_Parent.m_ParentScene.MessageDialogUseBG();
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_Parent.m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok, (bool isYes) => {
								m_PhaseSub		= SubPhase.MAIN;
							}, 0 );
						}
					});
				}
				break;
				
				// 通信エラー着たら処理させない相当と思われ.
			case SubPhase.CONNECT_ERROR:
				// Nothing runs while the error or retry dialog is open; its callback leaves this
				// sub-phase.
				break;
				
				// 演出処理.
			case SubPhase.EXEC:
				if(inited) {
					Debug.Log("--------State_EXEC");
					m_Parent.SetButtonEnable(false);
					// CreateExecAnimation builds everything hidden and fades out. ExecAnimation
					// drives it on later frames and ends by moving to RESULT.
					CreateExecAnimation();				
				}
				else{
					ExecAnimation();
				}
				break;
				
				// 結果表示開始.
			case SubPhase.RESULT:
				if(inited) {
					// The result view is built once at z -910, in front of the black plate. It
					// lives under m_Result so Continue can destroy it as a whole.
					m_BlackPlate.SetVisible(true);
					
					// 結果画面用の親.
					m_Result					= new GameObject("_Result");
					m_Result.transform.parent	= m_Root.transform;
					m_Result.transform.localPosition		= new Vector3(0.0f, 0.0f, -910.0f);
					
					// ベースロボ.
					m_RoboCard.SetID( int.Parse( m_Parent.m_BaseRoboData.trail_id ) );
					m_RoboCard.SetVisible(true);
					
					MenuSprite bace				= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					bace.name					= "Base";
					bace.transform.parent		= m_Result.transform;
					bace.transform.localPosition	= GameDefine.SCREEN_ORIGIN_POS;
					// レベルとスキルバー.
					bace.ChangeAnime("ssa/Menu/Trail/assets/result_yuugou_anime_1_ssa", 1);

					for( int tIdx=0; tIdx<m_ResultText.Length; tIdx++ ){
						m_ResultText[tIdx] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						m_ResultText[tIdx].transform.parent = bace.transform;
						// Six rows 34 units apart starting at y -721, for level, HP, attack,
						// speed, skill and skill timer. UpdateResultText fills them.
						m_ResultText[tIdx].transform.localPosition = new Vector3( 155.0f, - 721.0f - (tIdx*34), -1.0f );
						m_ResultText[tIdx].SetAnchor(TextAnchor.MiddleLeft);
					}
					
					// 経験値ゲージ.
					m_ExpGauge = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					m_ExpGauge.transform.parent = m_Result.transform;
					m_ExpGauge.transform.localPosition = new Vector3(-319.0f, 568.0f, -2.0f );
					m_ExpGauge.ChangeAnime("ssa/Menu/Trail/assets/gauge_EXP_ssa", 1);
					
					// レベルアップ.
					m_LevelUpEff = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					m_LevelUpEff.transform.parent = m_Result.transform;
					m_LevelUpEff.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
					m_LevelUpEff.SetPlayAtStart(false);
					m_LevelUpEff.ChangeAnime("ssa/Menu/Trail/assets/txt_lv_up_anime_1_ssa", 1);
					m_LevelUpEff.gameObject.SetActive(false);
					UtilityFunc.SetLayerRecursively( m_LevelUpEff.gameObject, LayerMask.NameToLayer("Top") );
					
					// スキルレベルアップ.
					m_SkillUpEff = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					m_SkillUpEff.transform.parent = m_Result.transform;
					m_SkillUpEff.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
					m_SkillUpEff.SetPlayAtStart(false);
					m_SkillUpEff.ChangeAnime("ssa/Menu/Trail/assets/txt_skill_lv_up_anime_1_ssa", 1);
					m_SkillUpEff.gameObject.SetActive(false);
					UtilityFunc.SetLayerRecursively( m_SkillUpEff.gameObject, LayerMask.NameToLayer("Top") );
					
					// Fades back in from the black left by the animation's final fade-out.
					m_Parent.m_ParentScene.FullFadeIn( 0.2f );
					
					// スキップ
					m_SkipBtn.gameObject.SetActive( true );
					
					// ResultState restarts at START on every RESULT entry, so Continue followed by
					// another combine replays the whole sequence.
					m_ResultState		= ResultState.START;
					LogManager.AddLog(LogFormat.ResultsPointId( "76" ));
				}
				// ゲージ考慮
				UpdateResult();
				break;
				
				// 次へ行く時に
			case SubPhase.WAIT:
				// Builds the continue frame and the three result buttons once. Only
				// TouchEndedProc_Result leaves WAIT.
				if(inited) {
					// 継続するフレーム.
					MenuSprite messageFlame		= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					messageFlame.name			= "Frame";
					messageFlame.transform.parent	= m_Result.transform;
					messageFlame.transform.localPosition = new Vector3( 0.0f, -390.0f, 0.0f );
					messageFlame.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);
					
					MenuText text				= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					text.transform.parent		= messageFlame.transform;
					text.transform.localPosition = new Vector3( 0.0f, 0.0f, -5.0f );
					text.SetAnchor(TextAnchor.MiddleCenter);
					text.SetText(StringTable.Instance.GetText("menu_gousei_continue"));
					
					MenuSprite exitBtn			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					exitBtn.transform.parent	= m_Result.transform;
					exitBtn.transform.localPosition = new Vector3( -190.0f, -458.0f, 0.0f );
					exitBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
					exitBtn.SetPlayAtStart(false);
					exitBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_exit_ssa", 1);
					exitBtn.Stop(0);
					exitBtn.CreateCollision(COL_END, "cmn_button");
					exitBtn.m_TouchBeganProc = TouchBeganProc_Result;
					exitBtn.m_TouchEndedProc = TouchEndedProc_Result;
					
					MenuSprite selBtn			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					selBtn.transform.parent		= m_Result.transform;
					selBtn.transform.localPosition = new Vector3(0.0f, -458.0f, 0.0f );
					selBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
					selBtn.SetPlayAtStart( false );
					selBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_change_ssa", 1);
					selBtn.Stop(0);
					selBtn.CreateCollision( COL_BASECHANGE, "cmn_button" );
					selBtn.m_TouchBeganProc = TouchBeganProc_Result;
					selBtn.m_TouchEndedProc = TouchEndedProc_Result;
					
					MenuSprite contBtn			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					contBtn.transform.parent	= m_Result.transform;
					contBtn.transform.localPosition = new Vector3( 190.0f, -458.0f, 0.0f );
					contBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
					contBtn.SetPlayAtStart( false );
					contBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_continue_ssa", 1);
					contBtn.Stop(0);
					contBtn.CreateCollision( COL_CONTINUE, "cmn_button" );
					contBtn.m_TouchBeganProc = TouchBeganProc_Result;
					contBtn.m_TouchEndedProc = TouchEndedProc_Result;
					
					// Collision sizes are set by name, 180 by 70 for all three buttons.
					TouchCollisionManager.Instance.SetSize( COL_END, new Vector2( 180.0f, 70.0f ) );
					TouchCollisionManager.Instance.SetSize( COL_BASECHANGE, new Vector2( 180.0f, 70.0f ) );
					TouchCollisionManager.Instance.SetSize( COL_CONTINUE, new Vector2( 180.0f, 70.0f ) );
				}
				break;
				
				//-----------------
				// ステータス表示に移る.
			case SubPhase.STATUS_INIT:
				// Waits for the fade to black started in MAIN before swapping views.
				if( m_Parent.m_ParentScene.IsMenuFade() ){
					break;
				}

				if( m_RoboData == null ){
					m_RoboData = StatusViewRobo.Create( m_Parent.m_ParentScene, m_Root, "RoboStatus", true );
				}

				string trailId ="1";
				string trailLv ="1";
				string userTrailId = "1";

				// The base shows with the left button enabled and a material without it. A
				// material is looked up by the slot number in its collision name.
				if( m_TouchColName == COL_BASEROBO ){
					trailId	= int.Parse( m_Parent.m_BaseRoboData.trail_id ).ToString();
					trailLv	= int.Parse( m_Parent.m_BaseRoboData.trail_level ).ToString();
					userTrailId	= m_Parent.m_BaseRoboData.user_trail_id;
					m_RoboData.SetLeftBtnEnable( true );
				}
				else{
					int setNo	= int.Parse( m_TouchColName.Replace(COL_SOZAIROBO,string.Empty) );
					trailId	= int.Parse( m_Parent.m_SozaiRoboData[ setNo ].trail_id ).ToString();
					trailLv	= int.Parse( m_Parent.m_SozaiRoboData[ setNo ].trail_level ).ToString();
					userTrailId	= m_Parent.m_SozaiRoboData[ setNo ].user_trail_id;
					m_RoboData.SetLeftBtnEnable( false );
				}
				m_RoboData.SetView( trailId, trailLv, userTrailId );
				m_RoboData.In();

				// The menu groups stay hidden while the status view is up. STATUS shows them again
				// once the view reports finished.
				m_BaseRobo.SetActive( false );
				m_SozaiRobo.SetActive( false );
				m_SozaiData.SetActive( false );
				m_OtherObj.SetActive( false );
				m_Parent.SetButtonEnable( false );

				m_PhaseSub				= SubPhase.STATUS;
				break;

				// ステータス.
			case SubPhase.STATUS:
				// Returning to MAIN triggers its inited block, which re-enables input.
				if( m_RoboData.IsFinished() ){
					m_PhaseSub				= SubPhase.MAIN;
					m_Parent.m_ParentScene.FullFadeIn( 0.1f );
					m_BaseRobo.SetActive( true );
					m_SozaiRobo.SetActive( true );
					m_SozaiData.SetActive( true );
					m_OtherObj.SetActive( true );
				}
				break;

				// フェード.
			case SubPhase.OUT:
				// Ends FADE_SEC (0.25 s) after PhaseOut's stamp.
				if((Time.realtimeSinceStartup - m_StartTime) > FADE_SEC) {
					m_PhaseSub = SubPhase.END;
				}
				break;
				
			case SubPhase.END:
				// 進行状態にしていなかったら.
				if( m_Parent.m_NextPhase == Phase.None ){
					// The default target is CombineMain itself. The result buttons and the icon
					// taps set their own targets around PhaseOut.
					m_Parent.m_NextPhase	= Phase.CombineMain;
				}
				m_IsFinish				= true;
				break;
			}
		}
		
		//-----------------
		// フェーズアウト開始処理.
		public override void PhaseOut()
		{
			// Hides the plate and any result view and slides the three groups out; OUT then waits
			// FADE_SEC.
			m_BlackPlate.SetVisible(false);
			m_Parent.ListItemOut( m_BaseRobo, 1, DIR.LEFT );
			m_Parent.ListItemOut( m_SozaiRobo, 1, DIR.RIGHT );
			m_Parent.ListItemOut( m_OtherObj, 1, DIR.LEFT );
			
			if( m_Result != null ){
				m_Result.SetActive(false);
			}
			
			m_StartTime				= Time.realtimeSinceStartup;
			m_PhaseSub				= SubPhase.OUT;
		}
		
		//-----------------
		// 破棄.
		public override void Destroy()
		{
			// The groups, the result view and the animation objects are all parented under m_Root,
			// so one destroy removes them.
			Object.Destroy(m_Root);
			m_Root	= null;
		}
		
		//-------結果表示---------
		private void UpdateResult()
		{
			// Runs once per frame in RESULT. After the switch, the gauge frame and the texts are
			// refreshed every time.
			switch(m_ResultState) {
			case ResultState.START:
				m_LevelUpCnt = 0;
				// Starts from the base's current gauge frame at speed 2.
				m_ViewGauge = m_NowExpGaugeFrame;
				m_GaugeTrans = 2.0f;
				
				SetupResultLevel();
				
				m_ViewHp = m_BaseHp;
				m_ViewAtk = m_BaseAtk;
				m_ViewSpd = m_BaseSpd;
				
				m_ViewHpMax = (int)m_ViewHp;
				m_ViewAtkMax = (int)m_ViewAtk;
				m_ViewSpdMax = (int)m_ViewSpd;
				
				// When the gained levels reach the max level, the count is capped at the remaining
				// levels and the final gauge target becomes 0.
				if( (m_BaseLevel+m_LevelUpMax) >= m_BaseMaxLevel ){
					m_LevelUpMax	= m_BaseMaxLevel - m_BaseLevel;
					m_ViewGaugeMax	= 0;
				}
				
				m_ResultState = ResultState.GAUGE_MOVE;
				break;
				
			case ResultState.GAUGE_MOVE:
				// The speed grows by 5% per frame and is truncated. It adds 2 per frame for nine
				// frames (2.0 up to 2.955), then 3. While level-ups remain, the gauge runs to 100
				// and triggers LEVEL_UP; after the last one it stops at m_ViewGaugeMax and goes to
				// SKILL_CHECK.
				m_ViewGauge += (int)m_GaugeTrans;
				if(m_LevelUpCnt < m_LevelUpMax) {
					if(m_ViewGauge >= 100) {
						m_ViewGauge = 100;
						m_ResultState = ResultState.LEVEL_UP;
					}
				}
				else {
					if( m_ViewGauge >= m_ViewGaugeMax ){
						m_ViewGauge = m_ViewGaugeMax;
						m_ResultState = ResultState.SKILL_CHECK;
					}
				}
				m_GaugeTrans *= 1.05f;
				break;
				
			case ResultState.LEVEL_UP:
				// Each level-up recomputes the stat targets for the new level and shows the effect
				// and sound. It then waits 0.1 s before the gauge restarts from 0 at speed 2.
				m_LevelUpCnt++;
				UpdateResultParam();
				
				m_StartTime = Time.realtimeSinceStartup;
				m_ResultState = ResultState.LEVEL_UP_WAIT;
				m_LevelUpEff.gameObject.SetActive(true);
				m_LevelUpEff.Play(0, 49, false);
				SoundPlayer.PlaySE( Sound.SE.SE040_RSLT_LEVELUP1 );
				break;
				
			case ResultState.LEVEL_UP_WAIT:
				if(Time.realtimeSinceStartup - m_StartTime < 0.1f) {
					break;
				}
				
				m_ViewGauge = 0;
				m_GaugeTrans = 2.0f;
				m_ResultState = ResultState.GAUGE_MOVE;
				break;
				
				
			case ResultState.SKILL_CHECK:
				// Skip is no longer offered from here on.
				m_SkipBtn.gameObject.SetActive( false );
				
				if(m_LevelUpEff.gameObject.activeSelf) {
					// The level-up effect plays over frames 0 to 49 and is hidden once it reaches
					// frame 48. Only then is the skill gain checked.
					if(m_LevelUpEff.GetFrame() >= 48) {
						m_LevelUpEff.gameObject.SetActive(false);
					}
				}
				else {
					// No skill gain finishes directly. Otherwise the skill effect plays, and
					// SKILL_UP waits until its frame 40.
					if(m_AddSkillLv < 1) {
						m_ResultState = ResultState.FINISH;
					}
					else {
						m_SkillUpEff.gameObject.SetActive(true);
						m_SkillUpEff.Play(0, 49, false);
						m_ResultState = ResultState.SKILL_UP;
					}
				}
				break;
				
			case ResultState.SKILL_UP:
				if(m_SkillUpEff.GetFrame() >= 40) {
					m_ResultState = ResultState.FINISH;
				}
				break;
				
			case ResultState.FINISH:
				// FINISH moves to WAIT. The texts below still refresh once with FINISH, which is
				// when the new skill level and timer appear.
				m_PhaseSub = SubPhase.WAIT;
				break;
			}
			
			// ゲージ表示の設定
			m_ExpGauge.Stop( m_ViewGauge );
			
			// 状態表示系
			UpdateResultText();
		}
		
		/// <summary>
		/// Targets for the level reached so far: the parameter table row for base level plus
		/// level-ups, plus the chip bonuses.
		/// </summary>
		private void UpdateResultParam()
		{
			// レベル.
			int viewLevel	= m_BaseLevel + m_LevelUpCnt;
			string setStr	= int.Parse( m_Parent.m_BaseRoboData.trail_id ).ToString();
			M_robot_param baseParam = RobotParamTable.Get( setStr, viewLevel.ToString() );

			// ランクごとの最大値をセット.
			int maxHpold	= m_ViewHpMax;
			int maxAtkold	= m_ViewAtkMax;
			int maxSpdold	= m_ViewSpdMax;
			
			m_ViewHpMax = (int)( float.Parse(baseParam.vitality) + m_ChipParam.life );
			m_ViewAtkMax = (int)( float.Parse(baseParam.attack) + m_ChipParam.attack );
			m_ViewSpdMax = (int)( float.Parse(baseParam.mobility) + m_ChipParam.speed );
			
			// パラメータの平均化.
			m_ParamTrans = m_ViewHpMax - maxHpold;
			if((m_ViewAtkMax - maxAtkold) > m_ParamTrans) m_ParamTrans = m_ViewAtkMax - maxAtkold;
			if((m_ViewSpdMax - maxSpdold) > m_ParamTrans) m_ParamTrans = m_ViewSpdMax - maxSpdold;
			
			// The step is the largest of the three gains divided by 25, so the largest-gaining
			// stat reaches its target in 25 frames and the others clamp sooner. For gains of 100
			// HP, 30 attack and 2 speed the step is 4: HP takes 25 frames, attack 8 and speed 1.
			m_ParamTrans /= 25.0f;
		}
		
		//-----------------
		private void UpdateResultText()
		{
			// パラメータの数値.
			// レンジ値の計算
			if(m_ViewHp < m_ViewHpMax) {
				// Each stat moves up by the shared step and is clamped at its target. A stat
				// already at or above its target is left alone.
				m_ViewHp				+= m_ParamTrans;
				if( m_ViewHp >= m_ViewHpMax ){
					m_ViewHp			= m_ViewHpMax;
				}
			}
			if(m_ViewAtk < m_ViewAtkMax) {
				m_ViewAtk				+= m_ParamTrans;
				if( m_ViewAtk >= m_ViewAtkMax ){
					m_ViewAtk			= m_ViewAtkMax;
				}
			}
			if(m_ViewSpd < m_ViewSpdMax) {
				m_ViewSpd				+= m_ParamTrans;
				if( m_ViewSpd >= m_ViewSpdMax ){
					m_ViewSpd			= m_ViewSpdMax;
				}
			}
			
			string[] setText	= new string[6];

			// The level row reads MAX once base level plus level-ups reaches the max level, for
			// example 48 → MAX.
			if( m_BaseMaxLevel <= m_BaseLevel + m_LevelUpCnt ){
				setText[0]	= CreateResultText( m_BaseLevel.ToString(), "MAX" );
			}
			else{
			 	setText[0]	= CreateResultText( m_BaseLevel.ToString(), (m_BaseLevel + m_LevelUpCnt).ToString() );
			}
			setText[1] = CreateResultText( m_BaseHp.ToString(), ((int)m_ViewHp).ToString() );
			setText[2] = CreateResultText( m_BaseAtk.ToString(), ((int)m_ViewAtk).ToString() );
			setText[3] = CreateResultText( m_BaseSpd.ToString(), ((int)m_ViewSpd).ToString() );
			
			// Skill level and timer show their new values only when ResultState is FINISH.
			int setSkillLv = m_BaseSkillLv;
			if( m_ResultState == ResultState.FINISH ) {
				setSkillLv	+= m_AddSkillLv;
			}
			
			M_skill skill	= TrailSkillTable.Get( m_BaseTrailData.skill_id );
			// The skill row is the skill name followed by Lv.old → Lv.new.
			setText[4]		= CreateResultText("Lv." + m_BaseSkillLv, "Lv." + setSkillLv );
			setText[4]		= StringTable.Instance.GetText( skill.name_text_id ) + setText[4];
			int setTimer	= m_BaseSkillTimer;
			if( m_ResultState == ResultState.FINISH ){
				setTimer	= UserHasTrailKriegerManager.GetSkillTimerWithChip( m_Parent.m_BaseRoboData );
			}
			setText[5]		= CreateResultText(TrailSkillTable.GetSkillTimerName( m_BaseSkillTimer.ToString() ) , TrailSkillTable.GetSkillTimerName( setTimer.ToString() ) );
			

			
			for( int tIdx=0; tIdx<m_ResultText.Length; tIdx++){
				m_ResultText[tIdx].SetText(setText[tIdx]);
			}
		}
		
		//-----------------
		void SetupResultLevel()
		{
			// Works out how many levels m_AddExp gains and where the gauge ends, leaving the
			// results in m_LevelUpMax and m_ViewGaugeMax. It reads m_BaseLevel, m_BaseMaxLevel and
			// the base's total_exp.
			float getExp		= m_AddExp;
			m_LevelUpMax		= 0;
			float totalMax		= 1.0f;
			float next			= 0.0f;
			
			float nowExp		= float.Parse(m_Parent.m_BaseRoboData.total_exp);
			
			// A base already at max shows a full gauge and gains no levels.
			if( m_BaseLevel >= m_BaseMaxLevel ){
				getExp			= 1.0f;
				totalMax		= 1.0f;
				next			= 1.0f;
				
				m_ViewGaugeMax	= 100;
			}
			else{
				// 現在のレアリティを取得.
				string rarity		= RobotTable.Get( m_Parent.m_BaseRoboData.trail_id ).rarity;
				
				// 次のレベルの開始経験値.
				float nextExp		= float.Parse(RobotLevelTable.Get( rarity, (m_BaseLevel + 1).ToString() ).total_exp_start );
				
				// 今のレベルの開始経験値.
				float nowStartExp	= float.Parse(RobotLevelTable.Get( rarity, (m_BaseLevel).ToString() ).total_exp_start );
				
				// この変数で経験値ゲージをレベルアップ点まで伸ばしていく.
				totalMax			= nextExp - nowExp;
				// totalMax is the exp still needed for the next level; next is the full width of
				// the current level.
				next				= nextExp - nowStartExp;
				
				// Worked example: total exp 150, level 3 starting at 100, level 4 at 200, level 5
				// at 350, and 120 exp gained. totalMax is 50, so one level is gained and 70
				// remains. nowExp becomes 200 and the next totalMax is 150, so 70 < 150 ends the
				// loop.
				while(getExp - totalMax >= 0) {
					m_LevelUpMax++;
					
					// もしレベルが最大に達していたら.
					if( (m_BaseLevel + m_LevelUpMax) >= m_BaseMaxLevel ){
						getExp			= 1.0f;
						totalMax		= 1.0f;
						next			= 1.0f;
						
						m_ViewGaugeMax	= 100;
						return;
					}
					
					getExp				-= totalMax;
					nowExp				+= (int)totalMax;
					
					// レベルアップしたら、次の値を入れる.
					nextExp				= float.Parse(RobotLevelTable.Get( rarity, (m_BaseLevel + (m_LevelUpMax + 1)).ToString() ).total_exp_start );
					nowStartExp			= float.Parse(RobotLevelTable.Get( rarity, (m_BaseLevel + m_LevelUpMax).ToString() ).total_exp_start );
					totalMax			= nextExp - nowExp;
					next				= nextExp - float.Parse( RobotLevelTable.Get( rarity, (m_BaseLevel + m_LevelUpMax).ToString() ).total_exp_start );
				}
				
				// ゲージの最終値を合成経験値から計算する
				nowExp					= float.Parse(m_Parent.m_BaseRoboData.total_exp);
				// The final gauge is the position within the last level reached, as a truncated
				// percentage. In the example, (120 + 150 - 200) / 150 * 100 = 46.6, which gives
				// 46.
				m_ViewGaugeMax			= (int)(((m_AddExp + nowExp) - nowStartExp) / next * 100);
			}
		}
		
		//-----------------
		void TouchBeganProc_Main( MenuSpriteBase sprite )
		{
			// Handles input only in MAIN.
			if( m_PhaseSub != SubPhase.MAIN ){
				return;
			}
			
			string colName		= sprite.GetCollisionName();
			switch(colName) {
			case COL_START:
			case COL_CLEAR:
				// 開始ボタンとか
				MenuSprite msprite	= sprite.GetComponent<MenuSprite>();
				msprite.Play( 10, 13, false );
				break;
				
			// Any other collision is a robot icon or a slot. It starts the long-press timer and
			// enlarges the icon's parent to 1.2 while held.
			default:
				// 基準機、被験機を見せる.
				m_TouchStartTime	= Time.time;
				m_TouchColName		= colName;
				
				// 見づらいので拡張.
				sprite.transform.parent.localScale		= new Vector3(1.2f, 1.2f, 1);
				break;
			}
		}
		
		//-----------------
		void TouchEndedProc_Main( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// The long-press timer is cleared on every release, before the phase check, so a short
			// tap never opens the status view.
			m_TouchStartTime		= -1.0f;
			
			// When a long press has already moved to STATUS_INIT, this returns early, so the
			// release does not also open a selection screen.
			if( m_PhaseSub != SubPhase.MAIN ){
				return;
			}
			
			string colName		= sprite.GetCollisionName();
			switch(colName) {
			case COL_START:
			case COL_CLEAR:
				// 見えるやつらは見えるなりの動作ありで.
				MenuSprite msprite	= sprite.GetComponent<MenuSprite>();
				msprite.Play( 14, 19, false );
				break;
				
			default:
				// 基準機、被験機を見せる系の拡大は戻す.
				sprite.transform.parent.localScale		= new Vector3(1, 1, 1);
				break;
			}
			
			// アニメを見せて物が判明してからの処理をするのでアニメ中断されないところまで来たら back する
			if(state != TouchScreen.TouchState.Ended) {
				return;
			}
			
			// 押されたボタンをチェック.
			switch(colName) {
				//-----------------
				// ベースロボ画面へ.
			case COL_BASEROBO:
				// Base icon leads to base selection. PhaseOut only starts the slide, so a target
				// set right after it still reaches END.
				PhaseOut();
				m_Parent.m_NextPhase	= Phase.SelectBaseRobo;
				break;
				//--------------------
			case COL_START:
				// Start goes to confirmation. UpdateBtnState has already turned the start
				// collision off while m_Error is set.
				m_PhaseSub				= SubPhase.CONFIRM;
				break;
				
				//-----------------
			case COL_CLEAR:
				// 素材機リストクリア.
				m_Parent.ClearSozaiRoboData();
				// After the parent clears the slots and totals, the local copies follow. Both
				// blocks are then rebuilt, so the preview drops back to the current level.
				m_UseMoney				= m_Parent.m_UseMoney;
				m_AddExp				= m_Parent.m_GetExp;
				// 作り直し
				DeleteObj( m_StatusObj );
				// 基準表示制作.
				m_StatusObj					= new GameObject("_Status");
				m_StatusObj.transform.parent	= m_BaseRobo.transform;
				CreateBaseRoboData(m_StatusObj, COL_BASEROBO);
				m_StatusObj.transform.localPosition	= new Vector3(-320.0f, 0.0f, 0.0f);
				// いじりついでなのでこっちも作成
				CreateSozaiRoboData();
				// 空になった為ボタンを無効化.
				UpdateBtnState();
				// ErrorCheck recomputes m_Error for the now empty selection, and the second
				// UpdateBtnState applies it to the start button.
				ErrorCheck();
				UpdateBtnState();
				break;
				
				//-----------------
				// 素材編集へ.
			default:
				PhaseOut();
				// Any other collision is a material slot, filled or blank. Its number is stored
				// before moving to material selection.
				m_Parent.m_SozaiSelectId	= int.Parse(colName.Replace(COL_SOZAIROBO, string.Empty));
				m_Parent.m_NextPhase	= Phase.SelectSozaiRobo;
				break;
			}
			// Plays for every completed tap that reached the action switch.
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
		
		private void TouchBeganProc_Result( MenuSpriteBase sprite )
		{
			// Result buttons respond only in WAIT.
			if( m_PhaseSub != SubPhase.WAIT ){
				return;
			}
			
			MenuSprite msprite	= sprite.GetComponent<MenuSprite>();
			msprite.Play( 10, 13, false );
		}
		
		private void TouchEndedProc_Result( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if( m_PhaseSub != SubPhase.WAIT ){
				return;
			}
			
			MenuSprite msprite	= sprite.GetComponent<MenuSprite>();
			msprite.Play( 14, 19, false );
			
			if(state != TouchScreen.TouchState.Ended) {
				return;
			}			
			string colName = sprite.GetCollisionName();
			
			if(colName == COL_END) {
				// The outer End phase then changes to the unit menu, because m_NextState is set.
				m_Parent.m_NextState	= MenuSceneMain.MenuState.Unit;
				m_Parent.m_NextPhase	= Phase.End;
				PhaseOut();
				LogManager.AddLog(LogFormat.ResultsPointId( "77" ));
			}
			else if(colName == COL_BASECHANGE) {
				PhaseOut();
				m_Parent.m_NextPhase	= Phase.SelectBaseRobo;
				LogManager.AddLog(LogFormat.ResultsPointId( "78" ));
			}
			else if(colName == COL_CONTINUE) {
				// Continue stays in this phase object: the result view is destroyed and MAIN is
				// entered directly.
				Object.Destroy(m_Result);
				m_Result				= null;
				m_PhaseSub				= SubPhase.MAIN;
				LogManager.AddLog(LogFormat.ResultsPointId( "79" ));
			}
			
			// ロボカード非表示.
			m_RoboCard.SetVisible(false);
			m_BlackPlate.SetVisible(false);
			m_Parent.SetButtonEnable(true);
			m_Parent.ClearSozaiRoboData();
			// 全部リセットする準備は出来た
			if(colName == COL_CONTINUE) {
				// 強化素材残留の為の0セット.
				m_Parent.m_GetExp			= 0;
				// Only Continue rebuilds the screen. The totals go to 0 and the slots are rebuilt
				// empty. The base is also refetched from the manager, so its new level and exp
				// show.
				m_AddExp					= 0;
				m_Parent.m_UseMoney			= 0;
				m_UseMoney					= 0;
				CreateSozaiRoboData();
				// 作り直し
				DeleteObj( m_StatusObj );
				// レベルに反映させる為に基準を再取得する.
				m_Parent.m_BaseRoboData	= UserHasTrailKriegerManager.Get( m_Parent.m_BaseRoboData.user_trail_id );
				// 基準表示制作.
				m_StatusObj					= new GameObject("_Status");
				m_StatusObj.transform.parent	= m_BaseRobo.transform;
				CreateBaseRoboData(m_StatusObj, COL_BASEROBO);
				m_StatusObj.transform.localPosition	= new Vector3(-320.0f, 0.0f, 0.0f);
			}
			// 効果音を鳴らす.
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}
		
		//-----------------
		//-----------------
		// 基準機体ロボ表示
		private void CreateBaseRoboData(GameObject parent, string colname)
		{
			// 基準機体が無ければ処理終了
			if(m_Parent.m_BaseRoboData == null) return;
			
			// Builds the base block and stores the before values used by the result view. Calling
			// SetupResultLevel here makes the level, stats and gauge preview the state after
			// m_AddExp.
			T_user_has_robot userRoboData = m_Parent.m_BaseRoboData;
			
			// 基準ロボ系のデータを取ってくる.
			int level				= int.Parse(userRoboData.trail_level);
			int trailId				= int.Parse(userRoboData.trail_id);

			m_BaseTrailId = trailId;
			m_BaseLevel = level;
			
			// 強化処理反映（ローカルでやるのはしんどい、サーバに計算してもらうわけにはいかないものか）.
			SetupResultLevel();
			// Preview level; for example, level 3 with one level gained previews 4.
			int newLevel			= level + m_LevelUpMax;
			
			M_robot baseTrailData	= m_BaseTrailData;
			M_robot_param baseTrailBeforeParam	= RobotParamTable.Get( trailId.ToString(), level.ToString() );
			M_robot_param baseTrailAfterParam	= RobotParamTable.Get( trailId.ToString(), newLevel.ToString() );
			// Stats are the parameter row plus the chip bonuses, truncated to int.
			m_BaseHp				= (int)(float.Parse(baseTrailBeforeParam.vitality) + m_ChipParam.life);
			m_BaseAtk				= (int)(float.Parse(baseTrailBeforeParam.attack) + m_ChipParam.attack);
			m_BaseSpd				= (int)(float.Parse(baseTrailBeforeParam.mobility) + m_ChipParam.speed);
			m_BaseSkillLv			= int.Parse(userRoboData.skill_level);
			m_BaseSkillTimer		= UserHasTrailKriegerManager.GetSkillTimerWithChip( userRoboData );
			
			// icon_baseロボ画像作成.
			GameObject icon			= new GameObject("trail_base_icon");
			icon.transform.parent	= parent.transform;
			icon.transform.localPosition = new Vector3(85.0f, 215.0f, -10.0f );
			SetupCardIcon( icon, trailId, colname );
			
			M_robot_level currentLevel = RobotLevelTable.Get(m_BaseTrailData.rarity, m_Parent.m_BaseRoboData.trail_level);
			
			// 経験値.
			float maxExpNum			= float.Parse(currentLevel.total_exp_end) + 1 - float.Parse(currentLevel.total_exp_start);
			// The level width counts both ends: start 100 and end 199 give 100. With total exp
			// 150, the current gauge is 50 and Next shows 50.
			float nowExpNum			= float.Parse(userRoboData.total_exp) - float.Parse(currentLevel.total_exp_start);
			
			// ゲージ更新用最大値.
			float maxGauge			= m_LevelUpMax == 0 ? m_ViewGaugeMax : 100;
			// The preview bar is full (100) when any level is gained, otherwise the final gauge
			// from SetupResultLevel, and 0 when no exp is added. It is drawn as an x scale of
			// maxGauge / 100.
			maxGauge				= m_AddExp == 0 ? 0 : maxGauge;
			
			// 経験値ゲージ(合成の時だけ出るゲージ).
			if( ! m_BaseIsLevelMax ){
				// Only drawn for a base below the max level.
				MenuSprite expGauge_acc	= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				expGauge_acc.name		= "ExpGauge_Up";
				expGauge_acc.transform.parent = parent.transform;
				expGauge_acc.transform.localPosition = new Vector3(140.0f, 218.0f, -5.0f );
				expGauge_acc.ChangeAnime("ssa/Menu/Trail/assets/gauge_LV_up_ssa", 0);
				expGauge_acc.transform.localScale = new Vector3(maxGauge/100, 1, 1);
			}
			
			// 経験値ゲージ.
			MenuSprite expGauge_base	= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			expGauge_base.name		= "ExpGauge";
			expGauge_base.transform.parent = parent.transform;
			expGauge_base.transform.localPosition = new Vector3(0.0f, 567.0f, -10.0f );
			expGauge_base.SetPlayAtStart( false );
			expGauge_base.ChangeAnime("ssa/Menu/Trail/assets/gauge_LV_ssa", 1);			
			if( m_BaseIsLevelMax ){
				// A maxed base shows a full bar.
				m_NowExpGaugeFrame	= 100;
				expGauge_base.Stop( 100 );
			}
			else{
				m_NowExpGaugeFrame	= (int)(nowExpNum / maxExpNum * 100);
				expGauge_base.Stop( m_NowExpGaugeFrame );
			}
			
			// 次の経験値表示.
			MenuText nextExpText		= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			nextExpText.transform.parent	= parent.transform;
			nextExpText.transform.localPosition	= new Vector3(350.0f, 195.0f, -10.0f);
			nextExpText.SetAnchor(TextAnchor.MiddleRight);
			nextExpText.SetColor(Color.white);
			nextExpText.SetCharacterSize(8);
			
			// Rechecked against the current record, so a base that reached max and was refetched
			// through Continue is marked. The flag is only ever set true here.
			if( int.Parse(userRoboData.trail_level) >= m_BaseMaxLevel ){
				m_BaseIsLevelMax		= true;
			}

			if( m_BaseIsLevelMax ){
				nextExpText.SetText("Next:0");
				// m_NextExp on the parent feeds the material phase's footer.
				m_Parent.m_NextExp	= 0;
			}
			else{
				nextExpText.SetText("Next:" + (int)(maxExpNum - nowExpNum));
				m_Parent.m_NextExp	= (int)(maxExpNum - nowExpNum);
			}
			
			// 名前.
			MenuText nameText		= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			nameText.transform.parent	= parent.transform;
			nameText.transform.localPosition	= new Vector3(150.0f, 288.0f, -10.0f);
			nameText.SetAnchor(TextAnchor.MiddleLeft);
			nameText.SetText( StringTable.Instance.GetText( baseTrailData.name_text_id ) );
			nameText.SetColor(Color.white);
			nameText.SetCharacterSize(10);
			
			// レベル.
			MenuTextBlink levelText	= MenuSceneBase.InstantiateMenuTextBlink().GetComponent<MenuTextBlink>();
			levelText.transform.parent	= parent.transform;
			levelText.transform.localPosition	= new Vector3(290.0f, 250.0f, -10.0f);
			levelText.SetAnchor(TextAnchor.MiddleCenter);
			levelText.SetAlignment(TextAlignment.Center);
			levelText.SetText(level + "/" + m_BaseMaxLevel);
			// Blinks between the current and preview level when they differ; yellow marks a maxed
			// base.
			levelText.SetTextBlink(newLevel + "/" + m_BaseMaxLevel, true);
			levelText.SetColor(m_BaseIsLevelMax ? Color.yellow : Color.white);
			levelText.SetCharacterSize(10);
			
			levelText.SetBlinkEnable(!(level == newLevel));
			
			// スキル.
			MenuText skillText		= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			skillText.transform.parent	= parent.transform;
			skillText.transform.localPosition	= new Vector3(240.0f, 166.0f, -10.0f);
			skillText.SetColor(Color.white);
			skillText.SetCharacterSize(10);
			
			// スキルタイマー.
			MenuText skillTimerText	= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			skillTimerText.transform.parent	= parent.transform;
			skillTimerText.transform.localPosition	= new Vector3(300.0f, 116.0f, -10.0f);
			skillTimerText.SetAnchor(TextAnchor.MiddleCenter);
			skillTimerText.SetAlignment(TextAlignment.Center);
			skillTimerText.SetColor(Color.white);
			skillTimerText.SetCharacterSize(10);
			
			
			// スキル表示の切り替え.
			if( int.Parse(baseTrailData.skill_id) < 0 ){
				// A negative skill id means no skill, and the timer text is left empty.
				skillText.SetText("スキルなし");
				skillTimerText.SetText(string.Empty);
			}
			else{
				M_skill skill		= TrailSkillTable.Get( baseTrailData.skill_id );
				skillText.SetText( TrailSkillTable.GetSkillName( skill, int.Parse( userRoboData.skill_level ) ) );
				skillTimerText.SetText( TrailSkillTable.GetSkillTimerName( m_BaseSkillTimer.ToString() ) );
			}
			
			//-----------------
			// パラメータは合成前合成後数値の更新あるから下にドンドン出てくるやつは下に行かされる的な.
			string[] sozaiTrailParam	= new string[]
			{
				( float.Parse(baseTrailBeforeParam.vitality) + m_ChipParam.life ).ToString(),
				( float.Parse(baseTrailBeforeParam.attack) + m_ChipParam.attack ).ToString(),
				( float.Parse(baseTrailBeforeParam.mobility) + m_ChipParam.speed ).ToString()
			};
			string[] sozaiTrailParamAfter	= new string[]
			{
				( float.Parse(baseTrailAfterParam.vitality) + m_ChipParam.life ).ToString(),
				( float.Parse(baseTrailAfterParam.attack) + m_ChipParam.attack ).ToString(),
				( float.Parse(baseTrailAfterParam.mobility) + m_ChipParam.speed ).ToString()
			};
			
			// パラメータ.
			for(int idx = 0;idx < 3;idx++){
				MenuTextBlink hp	= MenuSceneBase.InstantiateMenuTextBlink().GetComponent<MenuTextBlink>();
				hp.transform.parent	= parent.transform;
				hp.transform.localPosition	= new Vector3(520.0f, 252.0f - (34 * idx), -10.0f);
				hp.SetAnchor(TextAnchor.MiddleCenter);
				hp.SetAlignment(TextAlignment.Center);
				hp.SetText(sozaiTrailParam[idx].ToString());
				hp.SetTextBlink(sozaiTrailParamAfter[idx].ToString(), true);
				hp.SetColor(Color.white);
				hp.SetCharacterSize(10);
				
				// Each stat blinks only when its before and after texts differ.
				hp.SetBlinkEnable( sozaiTrailParam[idx] != sozaiTrailParamAfter[idx] );
			}
		}
		
		//--------------------
		// 素材機表示の切り替え.
		private void CreateSozaiRoboData()
		{
			// 表示されていたら消す.
			if(m_SozaiData != null) {
				// Collisions are removed before Object.Destroy, which only takes effect at the end
				// of the frame. The new slots below create collisions with the same names right
				// away.
				int									idx;
				MenuSprite[]						spr	= m_SozaiData.GetComponentsInChildren<MenuSprite>();
				for( idx = 0; idx < spr.Length; idx++ ){
					spr[idx].RemoveCollision();
				}
				Object.Destroy(m_SozaiData);
				m_SozaiData = null;
			}
			
			m_SozaiData					= new GameObject("_SozaiData");
			m_SozaiData.transform.parent	= m_SozaiRobo.transform;
			m_SozaiData.transform.localPosition	= new Vector3(0.0f, -100.0f, 0.0f);
			
			// m_SozaiNum counts the filled slots. The rest of the phase indexes slots 0 to
			// m_SozaiNum - 1, which relies on filled slots being packed at the front.
			m_SozaiNum					= 0;
			
			for(int i = 0;i < SOZAI_ROBO_MAX;i++){			
				bool isBlank					= true;
				if( m_Parent.m_SozaiRoboData[i] != null ){ isBlank = false; m_SozaiNum++;}
				
				GameObject sozaiObj				= new GameObject("SozaiRobo_" + i);
				sozaiObj.transform.parent		= m_SozaiData.transform;
				// Two rows of five, 109 apart: slot 0 at (-218, 75), 4 at (218, 75), 5 at (-218,
				// -85) and 9 at (218, -85).
				sozaiObj.transform.localPosition = new Vector3((i % 5 - 2) * 109, 75 - i / 5 * 160, -5f);
				if(!isBlank) {
					SetupCardIcon( sozaiObj, int.Parse(m_Parent.m_SozaiRoboData[i].trail_id), COL_SOZAIROBO + i );
				}
				else {
					// Blank slots still get a collision, so tapping one opens material selection.
					MenuSprite frame			= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					frame.transform.parent		= sozaiObj.transform;
					frame.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
					frame.ChangeAnime("ssa/Menu/List/assets/icon_blank_anime_1_ssa", 1);
					frame.CreateCollision(COL_SOZAIROBO + i);
					frame.m_TouchBeganProc	= TouchBeganProc_Main;
					frame.m_TouchEndedProc	= TouchEndedProc_Main;
				}
				
				if(!isBlank) {
					MenuText message		= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					message.name			= "SozaiRobo_txt_" + i;
					message.transform.parent = sozaiObj.transform;
					message.transform.localPosition = new Vector3( 0.0f, -75.0f, -1.0f );
					message.SetAnchor(TextAnchor.MiddleCenter);
					message.SetCharacterSize(10);
					message.SetText("Lv." + m_Parent.m_SozaiRoboData[i].trail_level);
				}
			}
			
			// 経験値表示.
			MenuText exp			= MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			exp.name				= "GetExp";
			exp.transform.parent	= m_SozaiData.transform;
			exp.transform.localPosition = new Vector3(-95.0f, -194.0f, -1.0f);
			exp.SetAnchor(TextAnchor.MiddleCenter);
			exp.SetText(m_AddExp.ToString());
			
			// 消費資金表示.
			MenuTextFade money		= MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
			money.name				= "Money";
			money.transform.parent	= m_SozaiData.transform;
			money.transform.localPosition	= new Vector3(185.0f, -194.0f, -1.0f);
			money.SetLoopType(MenuTextFade.Loop.Loop);
			money.SetAnchor(TextAnchor.MiddleCenter);
			money.SetText(UtilityFunc.ToStringSeparate(m_UseMoney));
			money.SetInterval(0.5f);
			money.SetCharacterSize(11);
			money.SetLoopType(MenuTextFade.Loop.Loop);
			
			// 足りない時はお金の色を明確に変える(±0の時は何もしない).
			if( m_UseMoney > int.Parse(UserStatusManager.Get().money) ){
				// Money turns to a blinking red fade when the cost exceeds the user's money; an
				// equal amount is not flagged.
				money.SetFadeColor(0, Color.red);
				money.SetFadeColor(1, GameDefine.COLOR_DARK_RED );
				money.SetFadeEnable(true);
			}else{
				money.SetFadeEnable(false);
			}
		}
		
		//-----------------
		//-----------------
		// ボタン状態の更新.
		private void UpdateBtnState()
		{
			// エラー.
			if( m_Error ){
				// Start shows frame 20 with its collision off while m_Error is set. Clear does the
				// same when there are no materials.
				m_BtnStart.Stop( 20 );
				m_BtnStart.SetCollisionOff(true);
			}
			else{
				m_BtnStart.Stop( 0 );
				m_BtnStart.SetCollisionOff(false);
			}
			
			// クリアボタン.
			if( m_SozaiNum < 1 ){
				m_BtnClear.Stop( 20 );
				m_BtnClear.SetCollisionOff(true);
			}else{
				m_BtnClear.Stop( 0 );
				m_BtnClear.SetCollisionOff(false);
			}
		}
		
		private void ErrorCheck()
		{
			// Starts from the ok message. The money check runs after the material check, so with
			// both problems the money message shows.
			m_Error	= false;
			
			m_Message.SetText(StringTable.Instance.GetText("menu_combine_ok"));
			m_Message.SetColor(Color.white);
			m_Message.SetFadeEnable(false);
			
			if(m_SozaiNum < 1) {
				m_Message.SetText(StringTable.Instance.GetText("menu_combine_sozai_error"));
				m_Error	= true;
			}
			if( int.Parse( UserStatusManager.Get().money ) < m_UseMoney ){
				m_Error	= true;
				m_Message.SetText(StringTable.Instance.GetText("menu_combine_money_error"));
				m_Message.SetFadeColor(0, Color.red);
				m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED );
				m_Message.SetFadeEnable(true);
			}
			
			// 結果表示系の準備
			m_ConfirmDialog.Clear();
			// ベース機レベルMAX確認.
			if( m_BaseIsLevelMax ){
				// The confirmation queue is rebuilt on every call in a fixed order, with each
				// reason added at most once.
				m_ConfirmDialog.Add( ExecCheck.LevelMax );
			}
			
			// 一つずつ確認して後で一気に確認できるようにする
			bool highRarityConfirm	= false;
			bool customTipConfirm	= false;
			for(int idx = 0; idx < m_SozaiNum; idx++) {
				M_robot m_robot = RobotTable.Get( int.Parse(m_Parent.m_SozaiRoboData[ idx ].trail_id).ToString() );
				// A rarity above 3 asks for the high rarity confirmation. Any material with a
				// custom chip id above 0 among its first custom_tip_slot entries asks for the chip
				// confirmation.
				if(int.Parse(m_robot.rarity) > 3 && !highRarityConfirm) {
					highRarityConfirm	= true;
				}
				for(int i = 0; i < int.Parse(m_Parent.m_SozaiRoboData[idx].custom_tip_slot); i++) {
					if(int.Parse(m_Parent.m_SozaiRoboData[idx].custom_tip_id[i]) > 0 && !customTipConfirm) {
						customTipConfirm	= true;
					}
				}
			}
			
			if(highRarityConfirm) {
				m_ConfirmDialog.Add(ExecCheck.HighRarity);
			}
			if(customTipConfirm) {
				m_ConfirmDialog.Add(ExecCheck.CustomChip);
			}
		}
		
		private string CreateResultText(string baseText, string upText)
		{
			string message						= baseText;
			message 							+= " → ";
			// Unchanged values print plainly, and changed ones get a rich text color tag: 5 and 5
			// give 5 → 5, while 5 and 6 give 5 → <color=yellow>6</color>.
			if(baseText == upText) {
				message							+= upText;
			}
			else {
				message							= message + "<color=yellow>" + upText  + "</color>";
			}
			return message;
		}
		
		//-----------------
		// カードアイコン組み込み.
		private void SetupCardIcon(GameObject baseObj, int trailId, string colName )
		{
			// Layers the background, the robot icon, the grade frame from rarity and attribute,
			// and a raid badge when the robot has a main raid. Only the icon gets the collision
			// and the main touch handlers.
			DrawIcon.CreateIconTrailBG( baseObj );
			// ロボアイコン.
			MenuSprite icon			= DrawIcon.CreateIconTrail(baseObj, trailId);
			
			// グレードアイコン
			M_robot m_robot			= RobotTable.Get( trailId );
			DrawIcon.CreateIconFrameSmallGrade( baseObj, int.Parse(m_robot.rarity), int.Parse(m_robot.attr_id) );
			
			// レイドアタッカーチェック.
			T_raid_killer raidKiller	= RaidAttackerManager.GetMainRaid( trailId );
			if( raidKiller != null ){
				DrawIcon.CreateIconRaidAttacker( baseObj, false, int.Parse(raidKiller.boss_category_id) );
			}

			// 当たり判定.
			icon.CreateCollision( colName );
			icon.m_TouchBeganProc			= TouchBeganProc_Main;
			icon.m_TouchEndedProc			= TouchEndedProc_Main;
		}
		
		//-----------------
		// 強化モーション.
		private void CreateExecAnimation()
		{
			// The animation root sits at (-319, 568), and moveObj sits at (319, -568) inside it,
			// cancelling that offset in x and y for the material icons.
			m_AnimObj						= new GameObject("EvolAnimObj");
			m_AnimObj.transform.parent		= m_Root.transform;
			m_AnimObj.transform.localPosition	= new Vector3(-319.0f, 568.0f, -200.0f );
			
			m_AnimBG						= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimBG.transform.parent		= m_AnimObj.transform;
			m_AnimBG.transform.localPosition	= new Vector3(0.0f, 0.0f, 20.0f );
			m_AnimBG.SetPlayAtStart( false );
			m_AnimBG.ChangeAnime("ssa/Menu/Gousei/assets/bg_anime_1_ssa", 1);
			m_AnimBG.Stop( 0 );
			
			m_AnimCardBack					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardBack.name				= "back";
			m_AnimCardBack.transform.parent	= m_AnimObj.transform;
			m_AnimCardBack.transform.localPosition	= new Vector3(0.0f, 0.0f, 10.0f );
			m_AnimCardBack.SetPlayAtStart( false );
			
			m_AnimCard						= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCard.name					= "card_anm";
			m_AnimCard.transform.parent		= m_AnimObj.transform;
			m_AnimCard.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f );
			m_AnimCard.SetPlayAtStart( false );
			
			m_AnimCardFront					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardFront.name			= "front_text";
			m_AnimCardFront.transform.parent		= m_AnimObj.transform;
			m_AnimCardFront.transform.localPosition	= new Vector3(0.0f, 0.0f, -10.0f );
			m_AnimCardFront.SetPlayAtStart( false );
			
			m_AnimCardFrontEff				= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_AnimCardFrontEff.name			= "front_eff";
			m_AnimCardFrontEff.transform.parent		= m_AnimObj.transform;
			m_AnimCardFrontEff.transform.localPosition	= new Vector3(0.0f, 0.0f, -10.0f );
			m_AnimCardFrontEff.SetPlayAtStart( false );
			UtilityFunc.SetLayerRecursively( m_AnimCardFrontEff.gameObject, LayerMask.NameToLayer("Top") );
			

			// 取得ボーナスによって使うアニメを変える.
			switch(m_ExpBonusType) {
			// The bonus type selects the background, dummy card, front text and effect animations,
			// and the card part that the card object follows.
			case ExpBonusType.NORMAL:						// 赤背景.
				m_AnimCardBack.ChangeAnime(	"ssa/Menu/Gousei/assets/success_eff_anime_1_ssa", 1);
				m_AnimCard.ChangeAnime(		"ssa/Menu/Gousei/assets/dummy_anime_1_ssa", 1);
				m_AnimCardFront.ChangeAnime("ssa/Menu/Gousei/assets/success1_anime_1_ssa", 1);
				m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Gousei/assets/kouka_1_anime_1_ssa", 1);
				
				m_AnimCardParts				= m_AnimCard.GetPartsRes( "card_10" );
				break;
				
			case ExpBonusType.BONUS:						// 青背景.
				m_AnimCardBack.ChangeAnime(	"ssa/Menu/Gousei/assets/success_eff_anime_2_ssa", 1);
				m_AnimCard.ChangeAnime(		"ssa/Menu/Gousei/assets/dummy2_anime_1_ssa", 1);
				m_AnimCardFront.ChangeAnime("ssa/Menu/Gousei/assets/success2_anime_1_ssa", 1);
				m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Gousei/assets/kouka_2_anime_1_ssa", 1);
				
				m_AnimCardParts				= m_AnimCard.GetPartsRes( "card" );
				break;
				
			case ExpBonusType.BIG_BONUS:					// 金背景.
				m_AnimCardBack.ChangeAnime(	"ssa/Menu/Gousei/assets/success_eff_anime_3_ssa", 1);
				m_AnimCard.ChangeAnime(		"ssa/Menu/Gousei/assets/dummy3_anime_1_ssa", 1);
				m_AnimCardFront.ChangeAnime("ssa/Menu/Gousei/assets/success3_anime_1_ssa", 1);
				m_AnimCardFrontEff.ChangeAnime("ssa/Menu/Gousei/assets/kouka_3_anime_1_ssa", 1);
				
				m_AnimCardParts				= m_AnimCard.GetPartsRes( "card_10_1_1" );
				break;
			}
			
			// 手動演出を制御するためのフレーム.
			m_AnimCardObj					= CardRobo.Create( m_AnimObj, "Card", 0.0f, 0.0f, EVOLANIM_CARDSIZE );
			
			// 素材ロボ
			GameObject moveObj				= new GameObject("MoveObj");
			moveObj.transform.parent		= m_AnimObj.transform;
			moveObj.transform.localPosition	= new Vector3(319.0f, -568.0f, 0.0f );
			// Each material gets its own numbered card and effect animation, from card_anime_1 for
			// slot 0 up to card_anime_10 for slot 9, plus an icon under moveObj. All three lists
			// stay index-aligned with the slots.
			for( int idx = 0; idx < m_SozaiNum; idx++ ){
				MenuSprite card					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				card.transform.parent			= m_AnimObj.transform;
				card.transform.localPosition	= new Vector3(0.0f, 0.0f, -10.0f );
				card.SetPlayAtStart(false);
				card.ChangeAnime("ssa/Menu/Gousei/assets/card_anime_" + (idx+1) + "_ssa", 1);
				card.Stop(0);
				m_AnimSozaiCard.Add( card );
				
				GameObject icon					= new GameObject("icon_" + (idx+1) );
				icon.transform.parent			= moveObj.transform;
				icon.transform.localPosition	= new Vector3(0.0f, 0.0f, -10.0f );
				
				int trailId		= int.Parse( m_Parent.m_SozaiRoboData[ idx ].trail_id );
				
				DrawIcon.CreateIconTrailBG( icon );
				MenuSprite iconSpr	= DrawIcon.CreateIconTrail( icon, trailId );
				
				// グレードアイコン
				M_robot m_robot			= RobotTable.Get( trailId );
				DrawIcon.CreateIconFrameSmallGrade( icon, int.Parse(m_robot.rarity), int.Parse(m_robot.attr_id) );
				// レイドバッジ
				T_raid_killer raidKiller	= RaidAttackerManager.GetMainRaid( trailId );
				if( raidKiller != null ){
					DrawIcon.CreateIconRaidAttacker( icon, false, int.Parse(raidKiller.boss_category_id) );
				}

				m_AnimSozaiCardIcon.Add( icon );
				
				MenuSprite eff					= MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				eff.transform.parent			= m_AnimObj.transform;
				eff.transform.localPosition		= new Vector3(0.0f, 0.0f, -10.0f );
				eff.SetPlayAtStart(false);
				eff.ChangeAnime("ssa/Menu/Gousei/assets/card_eff_anime_" + (idx+1) + "_ssa", 1);
				eff.Stop(0);
				m_AnimSozaiCardEff.Add( eff );
			}
			
			// 元ロボ機体ID設定.
			m_AnimCardObj.SetID( m_BaseTrailId );
			m_AnimCardObj.SetVisible(true);
			
			// Kept hidden until the fade-out started below finishes. ExecAnimation state 0 then
			// swaps the views.
			m_AnimObj.SetActive(false);
			
			m_Parent.m_ParentScene.FullFadeOut( 0.2f );
			
			m_AnmState			= 0;
			m_AnmSound			= 0;
			// The sound list is null after a previous run's cleanup, so it is recreated here.
			if( m_AnmSoundList == null ){
				m_AnmSoundList	= new List<GameObject>();
			}
		}
		
		//-----------------
		//
		private void ExecAnimation()
		{
			switch(m_AnmState) {
				// 画面演出初期化.
			case 0:
				// State 0 waits for the fade to black, hides the menu groups, starts every
				// animation over frames 0 to 90, shows skip and fades back in.
				if( m_Parent.m_ParentScene.IsMenuFade() ){
					break;
				}
				CircleMenu.Instance.SetVisible( false );
				m_BaseRobo.SetActive(false);
				m_SozaiRobo.SetActive(false);
				m_SozaiData.SetActive(false);
				m_OtherObj.SetActive(false);
				// 演出用のオブジェクトを出す.
				m_AnimObj.SetActive(true);
				m_AnimBG.Play(0, 90, false);
				m_AnimCardBack.Play(0, 90, false);
				m_AnimCard.Play(0, 90, false);
				m_AnimCardFront.Play(0, 90, false);
				m_AnimCardFrontEff.Play(0, 90, false);
				
				for(int i = 0;i < m_SozaiNum;i++){
					m_AnimSozaiCard[i].Play(0, 90, false);
					m_AnimSozaiCardEff[i].Play(0, 90, false);
				}
				
				// スキップ
				m_SkipBtn.gameObject.SetActive( true );
				m_Parent.m_ParentScene.FullFadeIn( 0.2f );
				m_AnmState++;				
				break;
				
				// 前に立ちはだかるカードが消えるまで待つ
			case 1:
				float							nFrame = m_AnimCardFront.GetFrame();
				// When the front text reaches frame 90, every animation continues over frames 90
				// to 209 and the material cards disappear.
				if(nFrame >= 90) {
					m_AnimBG.Play(90, 209, false);
					m_AnimCardBack.Play(90, 209, false);
					m_AnimCard.Play(90, 209, false);
					m_AnimCardFront.Play(90, 209, false);
					m_AnimCardFrontEff.Play(90, 209, false);
					
					for(int i = 0;i < m_SozaiNum;i++){
						m_AnimSozaiCard[i].gameObject.SetActive(false);
						m_AnimSozaiCardEff[i].gameObject.SetActive(false);
					}
					m_AnmState++;
				}

				// The first sound starts once, at frame 15.
				if(m_AnmSound == 0 && nFrame >= 15.0f) {
					GameObject									se = SoundPlayer.InstantinateSoundObject(Sound.SE.SE044_MN_DEV1);
					se.GetComponent<SoundSource>().Play();
					m_AnmSoundList.Add(se);
					m_AnmSound++;
				}
				
				// 素材側の表示をする.
				for(int i = 0;i < m_SozaiNum;i++){
					// Icons appear one by one, each 3 frames after the previous: slot 0 after
					// frame 3 and slot 9 after frame 30.
					if(nFrame > (i+1)*3) {
						m_AnimSozaiCardIcon[i].SetActive( true );
					}
					else {
						m_AnimSozaiCardIcon[i].SetActive(false);
						continue;
					}
					
					SsSprite		 	ssprite = m_AnimSozaiCard[i].GetSsSprite();
					int				 	x, y, w, h;
					ssprite.GetPartBounds("card", out x, out y, out w, out h);
					
					// Icons follow the card part's bounds, scaled against 99 by 122, so bounds of
					// 198 by 244 give scale 2 and z -4. Cards below full height go to the Default
					// layer, the others to Top.
					float		 		scale_x = w / 99.0f;
					float		 		scale_y = h / 122.0f;
					float		 		order_z = -scale_y * 2;
					
					if(scale_y < 1.0f) {
						UtilityFunc.SetLayerRecursively(m_AnimSozaiCardIcon[i], LayerMask.NameToLayer("Default") );
						UtilityFunc.SetLayerRecursively(m_AnimSozaiCardEff[i].gameObject, LayerMask.NameToLayer("Default") );
					}
					else {
						UtilityFunc.SetLayerRecursively(m_AnimSozaiCardIcon[i], LayerMask.NameToLayer("Top") );
						UtilityFunc.SetLayerRecursively(m_AnimSozaiCardEff[i].gameObject, LayerMask.NameToLayer("Top") );
					}
					
					m_AnimSozaiCardIcon[i].transform.localPosition	= new Vector3(x, y, order_z );
					m_AnimSozaiCardIcon[i].transform.localScale	= new Vector3(scale_x, scale_y, 1.0f);
					m_AnimSozaiCardEff[i].transform.localPosition		= new Vector3( 0.0f, 0.0f, order_z - 5.0f );
				}
				break;
				
				// カードが奥から手前にやってきて止まるまで.
			case 2:
				// At back frame 110 skip is withdrawn and the second sound starts.
				if(m_AnimCardBack.GetFrame() >= 110) {
					// スキップ
					m_SkipBtn.gameObject.SetActive( false );

					// サウンド.
					GameObject se = SoundPlayer.InstantinateSoundObject(Sound.SE.SE045_MN_DEV2);
					se.GetComponent<SoundSource>().Play();
					m_AnmSoundList.Add(se);
					m_AnmState++;
				}
				break;
				
				// メイン画面以外をフェードアウトさせて消す.
			case 3:
				// At frame 200 the final fade-out starts.
				if(m_AnimCardBack.GetFrame() >= 200) {
					// 次にステートのクローズセット.
					m_Parent.m_ParentScene.FullFadeOut( 0.2f );
					m_AnmState++;
				}
				break;
				
				// 次のステートへ.
			case 4:
				// After the fade, the sounds are stopped and destroyed, the menu is restored, the
				// animation is removed and RESULT starts. m_AnmState becomes 5, which matches no
				// case.
				if( m_Parent.m_ParentScene.IsMenuFade() ){
					break;
				}
				foreach( GameObject soundObj in m_AnmSoundList ){
					if( soundObj == null ){ continue; }
					soundObj.GetComponent<SoundSource>().Stop();
					Object.Destroy( soundObj );
				}
				
				m_AnmSoundList.Clear();
				m_AnmSoundList				= null;

				CircleMenu.Instance.SetVisible( true );
				// 結果待ち状態へ.
				m_BaseRobo.SetActive(true);
				m_SozaiRobo.SetActive(true);
				m_SozaiData.SetActive(true);
				m_OtherObj.SetActive(true);
				Object.Destroy(m_AnimObj);
				
				m_PhaseSub				= SubPhase.RESULT;
				m_AnmState++;
				break;
			}
			
			// In states 1 to 3 the card object tracks the animation part every frame. Its y is
			// negated and offset by 72, and its size is 640 times the part's x scale.
			if( 1 <= m_AnmState && m_AnmState <= 3 ){
				int	frame				= (int)m_AnimCard.GetFrame();
				float setX				= m_AnimCardParts.PosX( frame );
				float setY				= m_AnimCardParts.PosY( frame );
				float setSx				= m_AnimCardParts.ScaleX( frame );
				float setSy				= m_AnimCardParts.ScaleY( frame );
				setY					+= 72.0f;
				m_AnimCardObj.SetPosition( setX, -setY );
				m_AnimCardObj.SetSize( EVOLANIM_CARDSIZE * setSx );
			}
		}
		
		//-----------------
		// スキップボタンの挙動表記.
		private void TouchBeganProc_Skip( MenuSpriteBase sprite )
		{
			// The button animates only when skipping would do something: before state 3 of the
			// animation, or before SKILL_CHECK in the result.
			bool need	= false;
			
			switch( m_PhaseSub ){
			// 合成状態.
			case SubPhase.EXEC:
				if( m_AnmState < 3 ){
					need	= true;
				}
				break;
			
			// 合成結果表示.
			case SubPhase.RESULT:
				if( m_ResultState < ResultState.SKILL_CHECK ){
					need	= true;
				}
				break;
				
			default:
				return;
			}
			
			if( need ){
				MenuSprite msprite		= sprite.GetComponent<MenuSprite>();
				msprite.Play( 10, 15, false );
			}
		}
		
		//-----------------
		// スキップボタンの処理.
		private void TouchEndedProc_Skip( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			switch( m_PhaseSub ){
				// 合成状態.
			case SubPhase.EXEC:
				if( m_AnmState < 3 ){
					MenuSprite msprite		= sprite.GetComponent<MenuSprite>();
					msprite.Play( -1, 19, false );
					
					if(state != TouchScreen.TouchState.Ended) {
						return;
					}
					
					// Jumps to state 2 and plays from frame 115, past the 110 check, so state 2
					// fires on the next frame and the normal ending follows. The material visuals
					// and running sounds are removed.
					m_AnmState				= 2;
					
					m_AnimBG.Play(115, 209, false);
					m_AnimCardBack.Play(115, 209, false);
					m_AnimCard.Play(115, 209, false);
					m_AnimCardFront.Play(115, 209, false);
					m_AnimCardFrontEff.Play(115, 209, false);
					
					for(int i = 0;i < m_SozaiNum;i++){
						m_AnimSozaiCard[i].gameObject.SetActive(false);
						m_AnimSozaiCardEff[i].gameObject.SetActive(false);
						m_AnimSozaiCardIcon[i].SetActive(false);
					}
					
					foreach(GameObject soundObj in m_AnmSoundList){
						if( soundObj == null ){ continue; }
						soundObj.GetComponent<SoundSource>().Stop();
						Object.Destroy( soundObj );
					}
					m_AnmSoundList.Clear();
				}
				break;
				
				// 合成結果表示.
			case SubPhase.RESULT:
				if( m_ResultState < ResultState.SKILL_CHECK ){
					MenuSprite msprite		= sprite.GetComponent<MenuSprite>();
					msprite.Play( -1, 19, false );
					if(state != TouchScreen.TouchState.Ended) {
						return;
					}
					
					// Completes the result at once: all levels counted, targets set for the final
					// level, and stats and gauge at their end values. SKILL_CHECK then handles the
					// skill gain as usual.
					m_LevelUpCnt		= m_LevelUpMax;
					UpdateResultParam();
					m_ViewHp			= m_ViewHpMax;
					m_ViewAtk			= m_ViewAtkMax;
					m_ViewSpd			= m_ViewSpdMax;
					m_ViewGauge		= m_ViewGaugeMax;
					m_LevelUpEff.gameObject.SetActive(false);
					
					m_ResultState		= ResultState.SKILL_CHECK;

					// スキップ
					m_SkipBtn.gameObject.SetActive( false );
				}
				break;
				
			default:
				return;
			}
		}
		
		private void DeleteObj(GameObject obj)
		{
			// Same collision removal as CreateSozaiRoboData before the deferred destroy. Callers
			// assign a new object to their field right after.
			if( obj != null ){
				int									idx;
				MenuSprite[]						spr	= obj.GetComponentsInChildren<MenuSprite>();
				for( idx = 0; idx < spr.Length; idx++ ){
					spr[idx].RemoveCollision();
				}
			}

			Object.Destroy(obj);
			obj		= null;
		}
	}
}
