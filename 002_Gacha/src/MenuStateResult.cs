/*
 * Runs the result screen shown after a mission, as a per-frame phase machine. Init picks
 * RESUME_RESULT when a saved result exists, otherwise CONNECT_MISSION, which sends the mission-end
 * request. Either path calls SetResult, which parses the reward JSON into totals, the item list,
 * the chapter bonus list and the message queue, then builds the base sprites and the nested views.
 * Update then walks the phases in order: fade in, queued messages, first-clear bonus dialogs, the
 * player money/exp count-up, revealed items, pilot exp, an optional evolution notice, and NEXT,
 * which picks the next menu state. The Next button's touch callbacks move between the waiting
 * phases or skip animations. The nested views read the parent's lists and fields, and hang their
 * objects under m_Root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using LitJson;

/// <summary>
/// Overrides Init, Update, StateOut and Destroy of MenuStateBase. Everything it creates is parented
/// under m_Root, so destroying that root also removes the nested views' objects with it.
/// </summary>
public class MenuStateResult : MenuStateBase
{
	// -------------------------------------------------
	// define
	
	protected enum TEXT_BASE {
		TITLE = 0,
		MISSION_NAME,
		NUM,

		// PvP result names of the same slots
		DECIDE = TITLE,
		PLAYER = MISSION_NAME,
	}
	
	/// <summary>
	/// Indexes both m_SpriteBaseArray and BASE_RES_PATH, so sprite i loads path i. NEXT is index 2,
	/// which is why other code refers to the Next button as m_SpriteBaseArray[2].
	/// </summary>
	protected enum SPRITE_BASE {
		TITLE 		= 0,
		MISSION,
		NEXT,
		
		NUM,

		// PvP result names of the same slots
		RESULT_WIN = TITLE,
		BASE_WIN = MISSION,
		BTN_YES = NEXT,
	}
	
	protected enum PARAM {
		PLAYER_EXP = 0,
		PILOT_EXP,
		MONEY,
		
		NUM,
	}
	
	protected enum DIALOG
	{
		BASE = 0,
		LINE,
		DECIDE,
		NUM,
	}
	
	private const int RESULT_ITEM_MAX = 11;
	
	/// <summary>
	/// Touch handlers compare GetPhase() numerically. PLAYER_UP_WAIT is 10 and NEXT is 17, so
	/// presses are ignored in phases 0–9, which include the item detail phases (6, 7) and the
	/// evolution phases (8, 9). From 17 up, which includes MESSAGE_VIEW_SETUP (19) and MESSAGE_VIEW
	/// (20), a press is only visually released. Reordering members changes which phases accept
	/// input.
	/// </summary>
	protected enum PHASE {
		CONNECT_MISSION = 0,
		RESUME_RESULT,
		
		IN_START,
		IN,
		
		FIRST_CLEAR_WAIT,
		FIRST_CLEAR_NEXT,
		
		PLAYER_ITEM_DETAIL,
		PLAYER_ITEM_DETAIL_DIALOG,
		
		EVOLUTION_NOTICE_OPEN,
		EVOLUTION_NOTICE,
		
		PLAYER_UP_WAIT,
		
		PLAYER_WAIT,
		
		PLAYER_ITEM_GET_WAIT,
		PLAYER_ITEM_WAIT,
		
		PLAYER_CHANGE,
		EXP_UP_WAIT,
		EXP_WAIT,
		
		NEXT,
		OUT,
		
		MESSAGE_VIEW_SETUP,
		MESSAGE_VIEW,
		
		END = 99,
	}
	
	// -------------------------------------------------
	// val
	
	protected GameObject m_Root;
	
	/// <summary>
	/// Animation paths in SPRITE_BASE order; InitSprite loads entry i into sprite i with
	/// ChangeAnime.
	/// </summary>
	protected readonly ReadOnlyCollection<string> BASE_RES_PATH 
		= new ReadOnlyCollection<string>(new string[] 
	{
		"ssa/Menu/Common/assets/alert_waku_anime_1_ssa",
		"ssa/Menu/Mission/assets/mission_waku_bace_ssa",
		"ssa/Dialog/assets/cmn_button_next_ssa",
	});
	/// <summary>
	/// Created only in InitSprite, which SetResult calls, so this stays null until a response or
	/// saved result has been applied.
	/// </summary>
	protected MenuSprite[] m_SpriteBaseArray;
	protected MenuText[] m_TextBaseArray;
	
	/// <summary>
	/// Money, player exp, pilot exp and score summed from MissionFinishRewardData by ParseItemData;
	/// InitData resets it to zeros.
	/// </summary>
	protected ResultInfo m_ResultInfo;
	/// <summary>
	/// Items from the mission rewards. PlayerResult builds one revealed icon per entry, and a
	/// non-empty list routes the PLAYER_WAIT press into the item reveal.
	/// </summary>
	protected List<ResponseItemDataParse.ItemInfo> m_ItemList = new List<ResponseItemDataParse.ItemInfo>();
	/// <summary>
	/// Items from ChapterFinishRewardData, shown as first-clear bonus dialogs; these entries are
	/// not added to m_ResultInfo because ParseItemData gets a null target for them.
	/// </summary>
	protected List<ResponseItemDataParse.ItemInfo> m_BonusList = new List<ResponseItemDataParse.ItemInfo>();
	
	// チュートリアル時のシーンスタック情報用
	protected M_chapter m_ChapterParam;
	/// <summary>
	/// Master row whose id string equals the current mission id; its chapter_id selects
	/// m_ChapterParam in InitData.
	/// </summary>
	protected M_mission m_MissionParam;
	
	// 初回クリックBonus表示用
	private readonly ReadOnlyCollection<int> BONUS_ORDER 
		= new ReadOnlyCollection<int>(new int[]
	{
		9,
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		8,
		14,
		13,
	});
	/// <summary>
	/// Cursor into BONUS_ORDER. FIRST_CLEAR_NEXT moves it past types absent from m_BonusList, and
	/// CreateFirstClearBonus consumes one type per dialog.
	/// </summary>
	protected int m_BonusTypeIndex;
	/// <summary>
	/// Cursor into ItemTable.Get(), used only after m_BonusTypeIndex reaches BONUS_ORDER.Count
	/// (11). It selects type-999 bonus entries one item id at a time.
	/// </summary>
	protected int m_BonusItemIDIndex;
	
	// ミッション成功レスポンスの保管
	protected LitJson.JsonData m_MissionEndResponse = null;

	// 次シーン向け
	protected MenuSceneMain.MenuState m_EndState;

	// レベルアップしたかどうか
	protected bool m_IsLvMax = false;

	// ゲームクリアメッセージ用
	protected int m_ResultMessageListIdx = 0;
	/// <summary>
	/// Texts from MissionFinishDialogData, shown one at a time before m_StartPhase;
	/// m_ResultMessageListIdx is the next one to show.
	/// </summary>
	protected List<string> m_ResultMessageList = new List<string>();
	/// <summary>
	/// Created in InitSprite and destroyed in MESSAGE_VIEW_SETUP once the queue is empty, so it is
	/// null afterwards.
	/// </summary>
	protected MessageView m_MessageView = null;

	/// <summary>
	/// Phase entered after the last message. InitSprite sets FIRST_CLEAR_NEXT when chapter bonuses
	/// exist and PLAYER_UP_WAIT otherwise.
	/// </summary>
	PHASE m_StartPhase;

	FirstClearBonus	m_FirstClearBonus = null;
	/// <summary>
	/// Pilot exp view. It is built hidden in InitSprite, activated by the Next press that leaves
	/// the player view, and destroyed in this class's Destroy.
	/// </summary>
	protected UnitResult m_UnitResult = null;
	EvolutionNotice	m_EvolutionNotice = null;
	/// <summary>
	/// Player money/exp and item view; PLAYER_CHANGE destroys it and sets this to null, which the
	/// touch handlers test.
	/// </summary>
	protected PlayerResult m_PlayerResult = null;

	// -------------------------------------------------
	// func

	public MenuStateResult( MenuSceneMain parent ) : base(parent)
	{
		// The circle menu stays hidden and disabled for the whole result; OUT enables it again
		// just before the state finishes.
		CircleMenu.Instance.SetVisible(false);
		CircleMenu.Instance.SetEnable(false);
	}

	~MenuStateResult()
	{
	}
	
	// 初期化
	public override void Init(){
		// Parent of every object this state and its nested views create; Destroy removes it
		// together with all its children.
		m_Root = new GameObject("State_Result");
		m_Root.transform.localPosition = new Vector3(0,0,0);
		
		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.RESULT);

		m_ParentScene.SetReturnObjRenderEnable( false );
		
		// Resolves the mission and chapter master rows from BattleSetting's mission id. Later
		// steps read m_MissionParam.chapter_id and m_ChapterParam.id.
		InitData();

		// チュートリアルミッションのセットアップ
		if( m_ParentScene.IsTutorialNow() && MissionTableBase.GetMissionStatus(BattleSetting.instance.m_MissionId)!=MissionTableBase.STATUS.CLEAR )
		{
			// Runs only while the mission is not yet CLEAR, so replaying an already-cleared
			// tutorial mission does not resume the tutorial again.
			m_ParentScene.ResumeTutorial(BattleSetting.instance.m_MissionId);
			
			// Sends a tracking event named after the tutorial step for the three listed mission
			// ids; any other id sends nothing.
			switch(BattleSetting.instance.m_MissionId)
			{
			case 10001:
				AdXTracking.SendAdXEvent("YOUR_ADX_CLIENT_ID","tutorial1-1","","");
				break;
			case 10002:
				AdXTracking.SendAdXEvent("YOUR_ADX_CLIENT_ID","tutorial1-2","","");
				break;
			case 10003:
				AdXTracking.SendAdXEvent("YOUR_ADX_CLIENT_ID","tutorial1-3","","");
				break;
			}
		}
		
		BattleSetting.instance.m_ResultVia = true;

		m_MissionEndResponse = null;
		m_IsLvMax = false;

		// Fades out with zero duration, so nothing shows until IN_START fades back in after
		// SetResult.
		m_ParentScene.MenuFadeOut( 0, 0 );

		m_ResultMessageListIdx = 0;
		
		// A stored result means the mission-end response was already received once, so it is
		// replayed from ResultSave instead of sending the request again.
		if( ResultSave.IsEnableResultSaveData() ){
			Debug.Log("ResumeResultData");
			SetPhase( (int)PHASE.RESUME_RESULT );
		}
		else{
			SetPhase( (int)PHASE.CONNECT_MISSION );
		}

		
		//-----------------------------
		// BGMはこの段階で再生する
		SoundPlayer.GetInstance().playBGM(Sound.BGM.BGM_014, true);
	}
	
	// 毎フレーム処理
	public override void Update(){
		switch( GetPhase() ){
			//-----------
		case (int)PHASE.CONNECT_MISSION:
			// Sends the request only when IsInitPhase reports true for this phase. On success the
			// callback calls SetResult, and the retry dialog sets CONNECT_MISSION again to resend.
			if( IsInitPhase() ){
				ConnectingMissionEnd();
			}
			break;
		case (int)PHASE.RESUME_RESULT:
			// Restores the saved user data first, then reparses the stored response text with save
			// set to false, since the data is already stored. SetResult sets IN_START, so this
			// phase does its work on a single pass.
			LoadResultSaveData();
			
			LitJson.JsonData json = JsonDataExtensions.ToObject( ResultSave.s_ResultSaveData.mission_end_response );
			SetResult( json, ResultSave.s_ResultSaveData.mission_end_response, false );
			break;
			
		case (int)PHASE.IN_START:
			// The 0.2 s fade-in undoes the zero-length fade-out from Init.
			m_ParentScene.MenuFadeIn( 0.2f, 0 );
			SetPhase( (int)PHASE.IN );
			break;
		case (int)PHASE.IN:
			// Holds for StateChangeSec after the fade-in starts before processing the message
			// queue.
			if( GetPhaseSec() > StateChangeSec ){
				SetPhase( (int)PHASE.MESSAGE_VIEW_SETUP );
			}
			break;
			
			//-----------
		case (int)PHASE.MESSAGE_VIEW_SETUP:
			// Each message is a round trip through MESSAGE_VIEW. For example, with two messages:
			// index 0 is shown, the index becomes 1 and returns here, index 1 is shown, the index
			// becomes 2, and with 2 not below Count 2 the view is destroyed and m_StartPhase
			// begins.
			if( IsInitPhase() ){
				// ゲームクリアメッセージがあれば表示
				if(m_ResultMessageListIdx < m_ResultMessageList.Count){
					SetPhase( (int)PHASE.MESSAGE_VIEW );
				}else{
					// The message view is only torn down once every queued message has been shown.
					if(m_MessageView != null){
						m_MessageView.Destroy();
						m_MessageView = null;
					}
					
					SetPhase( (int)m_StartPhase );

					if(m_StartPhase == PHASE.FIRST_CLEAR_WAIT){
						// Increment が内包されている
						m_FirstClearBonus = CreateFirstClearBonus();
					}
				}
			}
			break;
			//-----------
		case (int)PHASE.MESSAGE_VIEW:
			if( IsInitPhase() ){
				// In() is called once per message, on the first pass of this phase; later passes
				// only poll Update.
				m_MessageView.In( m_ResultMessageList[m_ResultMessageListIdx] );
			}
			
			// クリック待ち
			if(m_MessageView.Update()){
				// MessageView.Update returns true after OK was pressed and its slide-out finished.
				m_ResultMessageListIdx++;
				SetPhase( (int)PHASE.MESSAGE_VIEW_SETUP ); // 再び表示処理を実行（残りのメッセージがあるかもしれないので）
			}
			break;
			//-----------
		case (int)PHASE.FIRST_CLEAR_WAIT:
			// Each bonus dialog runs until its OK press and slide-out complete. It is then
			// destroyed, and FIRST_CLEAR_NEXT looks for the next group.
			if( m_FirstClearBonus.Update() ) {
				m_FirstClearBonus.Destroy();
				m_FirstClearBonus = null;
				SetPhase( (int)PHASE.FIRST_CLEAR_NEXT );
			}
			break;
		// Finds the next bonus group that exists. For example, if m_BonusList holds type 1 and one
		// type-999 item: index 0 (type 9) is absent, index 1 (type 1) matches, and a dialog is
		// created, which moves the index to 2. Next time, indexes 2–10 all miss and the index
		// reaches 11. The id scan then walks the item table until that item's id matches.
		case (int)PHASE.FIRST_CLEAR_NEXT:
			// 生成リストが存在すれば発生させる
			// type
			while( m_BonusTypeIndex < BONUS_ORDER.Count )
			{
				if( IsExistBonusType( BONUS_ORDER[m_BonusTypeIndex] ) )
				{
					break;
				}
				m_BonusTypeIndex++;
			}

			// The item table is fetched on every pass through this phase, because both the id scan
			// and the exhaustion check need its length.
			M_item[] items = ItemTable.Get();
			// 生成リストが存在すれば発生させる
			// ID指定
			if( m_BonusTypeIndex >= BONUS_ORDER.Count ){
				// The id scan starts only after every type in BONUS_ORDER has been handled, so
				// type-999 dialogs always come last.
				while( m_BonusItemIDIndex < items.Length )
				{
					if( IsExistBonusType( 999, items[m_BonusItemIDIndex].id ) )
					{
						break;
					}
					m_BonusItemIDIndex++;
				}
			}
			
			// すべての生成が終わっていれば結果画面に移行
			if( m_BonusTypeIndex >= BONUS_ORDER.Count && m_BonusItemIDIndex >= items.Length ){
				// Both cursors are exhausted, so the first-clear sequence ends and the player
				// count-up starts.
				SetPhase( (int)PHASE.PLAYER_UP_WAIT );
			}else{
				// CreateFirstClearBonus advances whichever cursor it used, so the next visit to
				// FIRST_CLEAR_NEXT resumes after this group.
				m_FirstClearBonus = CreateFirstClearBonus();
				SetPhase( (int)PHASE.FIRST_CLEAR_WAIT );
				break;
			}
			break;
		case (int)PHASE.PLAYER_UP_WAIT:
			// LevelUpUpdate counts money and exp up each frame. It returns true once both counters
			// stop and any level-up animation is past its intro.
			if( m_PlayerResult.LevelUpUpdate() ) {
				// Moves on to PLAYER_WAIT; the touch handler
				// then waits here for the player to press next.
				SetPhase( (int)PHASE.PLAYER_WAIT );
			}
			break;
		case (int)PHASE.PLAYER_ITEM_GET_WAIT:
			// Entered only from the PLAYER_WAIT press when m_ItemList is not empty; GetItemUpdate
			// returns true once every item has been revealed.
			if( m_PlayerResult.GetItemUpdate() ) {
				SetPhase( (int)PHASE.PLAYER_ITEM_WAIT );
			}
			break;
		case (int)PHASE.PLAYER_ITEM_WAIT:
			// IsDetail returns PLAYER_ITEM_WAIT while no item detail is open, otherwise
			// PLAYER_ITEM_DETAIL or PLAYER_ITEM_DETAIL_DIALOG. The phase simply follows that
			// value.
			PHASE step = m_PlayerResult.IsDetail();
			if(step!=PHASE.PLAYER_ITEM_WAIT)
			{
				// アイテム詳細拡大時は倍率ボタンを押せない
				if(step == PHASE.PLAYER_ITEM_DETAIL){
					// Index 2 is the Next button; it stays hidden while a full item detail covers
					// the screen.
					m_SpriteBaseArray[2].SetRenderEnable(false);
				}
				
				SetPhase((int)step);
			}
			break;
		case (int)PHASE.PLAYER_ITEM_DETAIL:
			// Returns to PLAYER_ITEM_WAIT once no detail is open, showing the Next button hidden
			// on entry again.
			PHASE skip_phase = m_PlayerResult.IsDetail();
			if(skip_phase==PHASE.PLAYER_ITEM_WAIT){
				// 倍率ボタン解除
				m_SpriteBaseArray[2].SetRenderEnable(true);
				SetPhase((int)PHASE.PLAYER_ITEM_WAIT);
			}
			break;
		case (int)PHASE.PLAYER_ITEM_DETAIL_DIALOG:
			// The dialog variant never hid the Next button, so there is nothing to restore here.
			PHASE skip_phase_dialog = m_PlayerResult.IsDetail();
			if(skip_phase_dialog==PHASE.PLAYER_ITEM_WAIT){
				SetPhase((int)PHASE.PLAYER_ITEM_WAIT);
			}
			break;
		case (int)PHASE.PLAYER_CHANGE:
			// Destroys the player view only once IsFade is false; the touch handler has already
			// activated the unit view and started sliding it in.
			if( !IsFade() ) {
				m_PlayerResult.Destroy();
				m_PlayerResult = null;
				SetPhase( (int)PHASE.EXP_UP_WAIT );
			}
			break;
		case (int)PHASE.EXP_UP_WAIT:
			// UnitResult.Update returns true once its exp counter step is 0 and no pilot's
			// level-up intro is running.
			if( m_UnitResult.Update() ) {
				SetPhase( (int)PHASE.EXP_WAIT );
			}
			break;
			//-----------
		case (int)PHASE.EVOLUTION_NOTICE_OPEN:
			// Waits for the unit view's slide-out, started in the EXP_WAIT press, before building
			// the notice under m_Root.
			if( !IsFade() )
			{
				m_EvolutionNotice = new EvolutionNotice(this, m_Root);
				SetPhase( (int)PHASE.EVOLUTION_NOTICE );
			}
			break;
		case (int)PHASE.EVOLUTION_NOTICE:
			if( m_EvolutionNotice.Update() )
			{
				// Both routes into NEXT, this one and the EXP_WAIT press, set m_EndState to
				// Mission first.
				m_EndState = MenuSceneMain.MenuState.Mission;
				SetPhase( (int)PHASE.NEXT );
			}
			break;
		// Runs once, because StateOut moves to OUT. Deleting the saved result here means a later
		// Init starts with CONNECT_MISSION instead of replaying this result.
		case (int)PHASE.NEXT:
			// リザルトセーブデータの削除
			ResultSave.Delete();
			
			// エピソードのセットアップ
			MissionTableBase.STORY_STATE state = MissionTableBase.GetStoryState(int.Parse(m_ChapterParam.id));
			// The epilogue is played only when the mission carries epilogue_flag "1" and the
			// chapter's story state is still FINISH_PROLOGUE; setting FINISH_EPILOGUE prevents it
			// from playing twice.
			if(m_MissionParam!=null && m_MissionParam.epilogue_flag=="1" && state == MissionTableBase.STORY_STATE.FINISH_PROLOGUE)
			{
				MissionTableBase.SetStoryState(int.Parse(m_ChapterParam.id),MissionTableBase.STORY_STATE.FINISH_EPILOGUE);
				BattleSetting.instance.StoryClear();
				// Chapter "1" plays the tutorial epilogue id; every other chapter parses its own
				// epilogue_story_file_id.
				m_ParentScene.SetGiveStateParam<int>("PlayStoryId", m_ChapterParam.id=="1" ? StoryMissionTable.GetTutorialEpilogue() : int.Parse(m_ChapterParam.epilogue_story_file_id));
				
				// チュートリアル用にStackをクリアして新たにシーン情報を構築する
				// シーンの終了前に情報構築をしてしまっているのでフレーム後にすると消されるため即時
				if(m_ChapterParam.id=="1" && MenuTutorialManager.IsTutorialNow())
				{
					m_ParentScene.SetBackState(MenuSceneMain.MenuState.GachaTop);
					LogManager.AddLogAndSaveAndSend(LogFormat.ResultsPointId("29", string.Empty), m_ParentScene);
				}
				else{
					m_ParentScene.SetBackState(MenuSceneMain.MenuState.Mission);
				}
				// The back state was set just above so the Story state knows where to return.
				ReqChangeState( MenuSceneMain.MenuState.Story );
				StateOut();
			}
			else{
				// Without an epilogue the state goes straight to m_EndState.
				ReqChangeState( m_EndState );
				StateOut();
			}
			break;
		case (int)PHASE.OUT:
			// After StateChangeSec has passed since StateOut, the state reports finished and moves
			// to END, so this block runs once.
			if( GetPhaseSec() > StateChangeSec ){
				SetFinishState( true );
				SetPhase( (int)PHASE.END );
				// The stored response goes to ConnectMissionEnd.ParseJson only here, after every
				// result view has finished reading user status.
				ParseMissionEndResponse();
				BattleSetting.instance.Clear();
				// Re-enables the circle menu disabled by the constructor and InitSprite.
				CircleMenu.Instance.SetEnable(true);
			}
			break;
		default:
			break;
		}
	}
	
	// 凍結
	public override void StateOut(){
		// Starts the BGM fade over 0.5 s and the menu fade over 0.2 s, then OUT waits
		// StateChangeSec before finishing.
		SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(0.0f, 0.5f);
		m_ParentScene.MenuFadeOut( 0.2f, 0 );
		SetPhase( (int)PHASE.OUT );
	}
	public override void Destroy(){
		// UnitResult registers a skip collision with TouchCollisionManager outside m_Root, so it
		// is destroyed explicitly to remove that registration.
		if(m_UnitResult != null) {
			m_UnitResult.Destroy();
			m_UnitResult = null;
		}
		UnityEngine.Object.Destroy( m_Root );
		m_Root = null;
	}
	
	// -------------------------------------------------
	// private func
	private void InitData() {
		// Mission ids in the master table are strings, so the numeric id from BattleSetting is
		// converted before comparing.
		string current_id = BattleSetting.instance.m_MissionId.ToString();

		M_mission[] missions = ParameterM_mission.Get();
		for( int i = 0, max = missions.Length; i < max; i++) {
			// Linear search; the first row with a matching id wins.
			if( missions[i].id == current_id ) {
				m_MissionParam = missions[i];
				break;
			}
		}

		M_chapter[] chapters = ParameterM_chapter.Get();
		for( int i = 0, max = chapters.Length; i < max; i++) {
			// Matches the chapter by the mission row's chapter_id, which needs m_MissionParam
			// found above.
			if( chapters[i].id == m_MissionParam.chapter_id ) {
				m_ChapterParam = chapters[i];
				break;
			}
		}

		// A fresh ResultInfo starts every total at zero before ParseItemData adds to it.
		m_ResultInfo = new ResultInfo();
	}
	
	private void InitSprite(){
		// Runs from SetResult after parsing, because the PlayerResult and UnitResult constructors
		// read m_ItemList, m_ResultInfo totals and m_BonusList.Count.
		m_SpriteBaseArray = new MenuSprite[(int)SPRITE_BASE.NUM];
		for( int i=0;i<(int)SPRITE_BASE.NUM;i++ ){
			m_SpriteBaseArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// Passing 1 here, and not the 0 used in nested views, is part of the base sprites'
			// setup; loop order ties each sprite to its BASE_RES_PATH entry.
			m_SpriteBaseArray[i].ChangeAnime( BASE_RES_PATH[i], 1 );	
			m_SpriteBaseArray[i].transform.parent = m_Root.transform;
		}
		m_SpriteBaseArray[(int)SPRITE_BASE.TITLE].transform.localPosition = new Vector3( 0,370, 0 );
		m_SpriteBaseArray[(int)SPRITE_BASE.MISSION].transform.localPosition = new Vector3( 20,280, 0 );
		m_SpriteBaseArray[(int)SPRITE_BASE.MISSION].transform.localScale = new Vector3( 0.95f,0.95f, 1 );
		// The mission frame is held stopped on frame 0 and not auto-played.
		m_SpriteBaseArray[(int)SPRITE_BASE.MISSION].SetPlayAtStart(false);
		m_SpriteBaseArray[(int)SPRITE_BASE.MISSION].Stop(0);
		{
			// Only the Next button gets a collision; its two callbacks drive every
			// player-controlled phase change.
			m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].CreateCollision("NextSelect");
			m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].m_TouchBeganProc = StartTouchBeganProc;
			m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].m_TouchEndedProc = DecideStartTouchEndedProc;
		}
		m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].transform.localPosition = new Vector3( 0,-330, 0 );
		// Frame ranges used for this button: 0–9 idle, 10–13 on press, 13–19 or 14–19 on release,
		// and 20–29 while presses are blocked.
		m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].Play( 0,9, false );
		
		m_TextBaseArray = new MenuText[(int)TEXT_BASE.NUM];
		for( int i=0;i<(int)TEXT_BASE.NUM;i++ ){
			m_TextBaseArray[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
			m_TextBaseArray[i].SetAnchor( TextAnchor.UpperCenter );
		}
		m_TextBaseArray[(int)TEXT_BASE.TITLE].SetText( StringTable.Instance.GetText( "menu_result_confirm" ) );
		// The key uses the mission id padded to at least four digits: id 12 gives
		// "mission_name_0012", while id 10001 stays "mission_name_10001".
		m_TextBaseArray[(int)TEXT_BASE.MISSION_NAME].SetText( StringTable.Instance.GetText( "mission_name_"+string.Format("{0:0000}",BattleSetting.instance.m_MissionId) ) );
		m_TextBaseArray[(int)TEXT_BASE.MISSION_NAME].SetAnchor( TextAnchor.MiddleLeft );
		m_TextBaseArray[(int)TEXT_BASE.MISSION_NAME].ChangeFont( "font/Custom/font_typeB" );
		m_TextBaseArray[(int)TEXT_BASE.MISSION_NAME].SetCharacterSize(11.0f);
		m_TextBaseArray[(int)TEXT_BASE.TITLE].transform.localPosition = new Vector3( 0,385, -1 );
		m_TextBaseArray[(int)TEXT_BASE.MISSION_NAME].transform.localPosition = new Vector3( -210,295, -1 );
		
		// Player money and exp totals go to PlayerResult, and the pilot exp total goes to
		// UnitResult.
		m_PlayerResult = new PlayerResult( this, m_Root, m_ResultInfo.player_money, m_ResultInfo.player_exp );
		m_UnitResult = new UnitResult(this, m_Root, new Vector3(0,0,0), m_ResultInfo.pilot_exp);
		// The unit view stays inactive until the Next press that slides the player view out.
		m_UnitResult.GetRoot().SetActive(false);
		// Built hidden; In() shows it for each queued message.
		m_MessageView = new MessageView(this, m_Root);
 
		// Chapter bonuses start the sequence at FIRST_CLEAR_NEXT with both cursors at 0.
		if( m_BonusList.Count > 0 ){
			m_BonusTypeIndex = 0;
			m_BonusItemIDIndex = 0;
			m_StartPhase = PHASE.FIRST_CLEAR_NEXT;

			// Stores a local flag when this particular mission yields chapter rewards;
			// PlayerPrefs.Save writes it at once.
			if(m_MissionParam != null && m_MissionParam.id == "10007"){
				PlayerPrefs.SetInt("mision_10007_clear", 1);
				PlayerPrefs.Save();
			}
		}else{
			m_StartPhase = PHASE.PLAYER_UP_WAIT;
		}

		CircleMenu.Instance.SetEnable( false );
	}
	
	protected void SetNotSelect( bool enable ) {
		// true shows the blocked frames 20–29, false returns to idle 0–9. PlayerResult calls this
		// around the item reveal.
		if( enable ) {
			m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].Play( 20,29, false );
		}else{
			m_SpriteBaseArray[(int)SPRITE_BASE.NEXT].Play( 0,9, false );
		}
	}
	
	private void StartTouchBeganProc( MenuSpriteBase sprite ){
		MenuSprite temp_sprite = (MenuSprite)sprite;
		
		// Gives press feedback only when the matching release would act. Each early return below
		// mirrors an is_back case in DecideStartTouchEndedProc.
		if(GetPhase() < (int)PHASE.PLAYER_UP_WAIT) { return; }

		// 押せない状態にする
		if(m_PlayerResult != null)
		{
			PlayerResult.TYPE type = m_PlayerResult.GetResultType();
			if(type == PlayerResult.TYPE.LEVEL_UP)
			{
				// Once the level-up skip has completed, further presses in PLAYER_UP_WAIT wait for
				// LevelUpUpdate to move the phase on.
				if(GetPhase() == (int)PHASE.PLAYER_UP_WAIT && m_PlayerResult.GetComplete()) {
					return;
				}
			}
			else
			{
				PlayerResult.ITEM_STEP step = m_PlayerResult.GetItemStep();
				// Any item step other than NONE or END means the reveal is running, so the blocked
				// frames play instead.
				if(step != PlayerResult.ITEM_STEP.NONE && step != PlayerResult.ITEM_STEP.END) {
					temp_sprite.Play( 20,29, false );
					return;
				}
				
				if(m_PlayerResult.GetIsDetailNow()) {
					return;
				}
			}
		}

		if(GetPhase() == (int)PHASE.PLAYER_CHANGE)          { return; }
		if(m_UnitResult != null && m_UnitResult.GetComplete() && GetPhase() == (int)PHASE.EXP_UP_WAIT) { return; }
		// Phases from NEXT (17) upward, message phases included, get no press animation.
		if(GetPhase() >= (int)PHASE.NEXT)	{ return; }

		// Press animation; the release handler checks for frames 10–13 to tell whether it was
		// started.
		temp_sprite.Play( 10,13, false );
	}
	
	private void DecideStartTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ){
		MenuSprite temp_sprite = (MenuSprite)sprite;
		
		// Same gating as StartTouchBeganProc, but blocked cases set is_back so a started press
		// animation can be released.
		if(GetPhase() < (int)PHASE.PLAYER_UP_WAIT) { return; }

		bool is_back = false;
		
		// 押せない状態にする
		if(m_PlayerResult != null)
		{
			PlayerResult.TYPE type = m_PlayerResult.GetResultType();
			if(type == PlayerResult.TYPE.LEVEL_UP)
			{
				if(GetPhase() == (int)PHASE.PLAYER_UP_WAIT && m_PlayerResult.GetComplete()) {
					is_back = true;
				}
			}
			else
			{
				PlayerResult.ITEM_STEP step = m_PlayerResult.GetItemStep();
				if(step != PlayerResult.ITEM_STEP.NONE && step != PlayerResult.ITEM_STEP.END) {
					temp_sprite.Play( 20,29, false );
					return;
				}

				if(m_PlayerResult.GetIsDetailNow()) {
					is_back = true;
				}
			}
		}

		// PLAYER_CHANGE is mid-slide, so a press then only releases the button.
		if(GetPhase() == (int)PHASE.PLAYER_CHANGE) { is_back = true; }
		if(m_UnitResult != null && m_UnitResult.GetComplete() && GetPhase() == (int)PHASE.EXP_UP_WAIT) { is_back = true; }
		if(GetPhase() >= (int)PHASE.NEXT) { is_back = true; }
		
		// 戻らせる
		if(is_back) {
			// Releases with 14–19 only if the press animation is still inside 10–13; otherwise
			// nothing is played.
			float frame = temp_sprite.GetFrame();
			if(temp_sprite.IsAnimPlaying() && frame >= 10 && frame <= 13) {
				temp_sprite.Play( 14,19, false );
			}
			return;
		}
		
		// Reached only when the current phase accepts the press.
		temp_sprite.Play( 13,19, false );
		// Only Ended acts; other end states just replay the release frames.
		if( state == TouchScreen.TouchState.Ended ){
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			switch((PHASE)GetPhase())
			{
			// The first press skips the count-up; LevelUpUpdate then returns true once the
			// level-up animation allows it.
			case PHASE.PLAYER_UP_WAIT:		m_PlayerResult.SetUpdateLevelComplete(); break; // 進行不可
			// With items, the item reveal starts inside the same player view. Without items, the
			// player view slides left, the unit view slides in from the right, and PLAYER_CHANGE
			// waits for the slide.
			case PHASE.PLAYER_WAIT:
				// item有無でルートを決める
				if(m_ItemList.Count > 0){
					m_PlayerResult.ChangeGetItem();
					SetPhase((int)PHASE.PLAYER_ITEM_GET_WAIT);
				}else{
					// The player view slides out over 0.013 s steps and the unit view slides in
					// over 0.014 s steps.
					ListItemOut( m_PlayerResult.GetRoot(), 0, DIR.LEFT, 0.013f, false, false, false, -1 );
					m_UnitResult.GetRoot().SetActive(true);
					ListItemIn( m_UnitResult.GetRoot(), 0, DIR.RIGHT, 0.014f, false, false, -1 );
					SetPhase((int)PHASE.PLAYER_CHANGE);
				}
				break;
			case PHASE.PLAYER_ITEM_GET_WAIT:m_PlayerResult.SetUpdateItemComplete(); break; // 進行不可
			case PHASE.PLAYER_ITEM_WAIT:
				// Gem counts are added to the user's jewels just before the player view leaves.
				m_PlayerResult.GetItemReflection();
				ListItemOut( m_PlayerResult.GetRoot(), 0, DIR.LEFT, 0.013f, false, false, false, -1 );
				m_UnitResult.GetRoot().SetActive(true);
				ListItemIn( m_UnitResult.GetRoot(), 0, DIR.RIGHT, 0.014f, false, false, -1 );
				SetPhase((int)PHASE.PLAYER_CHANGE);
				break;
			case PHASE.EXP_UP_WAIT:
				// Skips the exp count-up; the next UnitResult.Update then returns a 0 step and the
				// phase moves to EXP_WAIT.
				m_UnitResult.SetUpdateComplete(); // 進行不可
				break;
			// The evolution notice appears only when some pilot reached max level in this result
			// and the Evol tutorial step is not yet complete.
			case PHASE.EXP_WAIT:
				if(m_IsLvMax && !StateTutorialManager.IsComplete(StateTutorialManager.State.Evol))
				{
					// Marked complete before showing, so the notice appears at most once.
					StateTutorialManager.SetComplete(StateTutorialManager.State.Evol);
					ListItemOut( m_UnitResult.GetRoot(), 0, DIR.LEFT, 0.013f, false, false, false, -1 );
					// Indexes 0–2 are TITLE, MISSION and NEXT, and the texts are TITLE and
					// MISSION_NAME; hiding them leaves the notice alone on screen.
					m_SpriteBaseArray[0].SetRenderEnable(false);
					m_SpriteBaseArray[1].SetRenderEnable(false);
					m_SpriteBaseArray[2].SetRenderEnable(false);
					m_TextBaseArray[0].SetRenderEnable(false, false);
					m_TextBaseArray[1].SetRenderEnable(false, false);
					SetPhase((int)PHASE.EVOLUTION_NOTICE_OPEN);
				}
				else {
					m_EndState = MenuSceneMain.MenuState.Mission;
					SetPhase( (int)PHASE.NEXT );
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Places num blank characters in one row under m_Root, each move_x to the right of the
	/// previous one. For example, start x -120, move_x 120 and num 3 give -120, 0 and 120.
	/// </summary>
	private void CreateCharacterList( ref List<MenuCharacter> list, int num, Vector3 start, float move_x ) {
		for( int i = 0; i < num; i++ ) {
			MenuCharacter chara = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			//左から右、上から下に描画されるよう座標計算する。
			chara.transform.localPosition = new Vector3( start.x + (move_x * i), start.y, start.z );
			chara.transform.parent = m_Root.transform;
			chara.InitBlank( );
			list.Add( chara );
		}
	}
	
	private void ConnectingMissionEnd() {
		// Sends the mission id, obtained item group ids and defeated enemy ids. The callback
		// always hides the connecting indicator first.
		m_ParentScene.SetActiveConnecting(true);
		new ConnectMissionEnd(m_ParentScene, BattleSetting.instance.m_MissionId, true, 
			BattleManager.GetItemGroupIdList,
			BattleManager.BeatEnemyIdList, 
			delegate( ConnectBase connect, ResponseData response) {
			m_ParentScene.SetActiveConnecting(false);
			if (response.result)
			{	
				// A response marked successful can still carry empty JSON, which is handled like a
				// failure.
				LitJson.JsonData json = JsonDataExtensions.ToObject( response.data );
				
				// 終了時のチェック戻り値jsonData空チェック
				if(json == null || json.GetJsonType()==JsonType.None)
				{
					m_ParentScene.GetMenuMessageDialog().PlaySE();
					// The retry callback ignores isYes and always re-enters CONNECT_MISSION, which
					// sends the request again.
					m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry, delegate( bool isYes) { 
						SetPhase( (int)PHASE.CONNECT_MISSION );
						}, 0);
				}
				else
				{// 正常時
					// save is true here, so the response and user data are stored for a later
					// resume.
					SetResult( json, response.data, true );
				}
			}	
			else
			{
				m_ParentScene.GetMenuMessageDialog().PlaySE();
				m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry, delegate( bool isYes) { 
					SetPhase( (int)PHASE.CONNECT_MISSION );
				}, 0);
			}
		});
	}
	
	// リザルト情報のセットとデータ保管
	private void SetResult( LitJson.JsonData json, string response_data, bool save ) {
		// Keeps the parsed JSON so OUT can pass it to ConnectMissionEnd.ParseJson at the very end.
		m_MissionEndResponse = json;
	
		// MissionFinishRewardDataアイテム性取得
		LitJson.JsonData mission_reward_data = JsonDataExtensions.GetField( json, "MissionFinishRewardData" );
		// Mission rewards add to m_ResultInfo totals and append items to m_ItemList.
		ParseItemData( mission_reward_data, m_ResultInfo, m_ItemList );
		
		// ChapterFinishRewardDataアイテム性取得
		LitJson.JsonData chapter_reward_data = JsonDataExtensions.GetField( json, "ChapterFinishRewardData" );
		// The null ResultInfo means chapter rewards only fill m_BonusList and do not raise the
		// player's money or exp totals.
		ParseItemData( chapter_reward_data, null, m_BonusList );

		// MissionFinishDialogData
		LitJson.JsonData mission_result_data = JsonDataExtensions.GetField( json, "MissionFinishDialogData" );
		// Resets the message cursor and fills the queue shown before m_StartPhase.
		ParseJsonMessage(mission_result_data);

		// バトルデータの削除
		BattleSave.Delete( 0 );
		
		// リザルトデータの保管
		if( save ) {
			// Stores a result save right after deleting the battle save, so a later Init finds the
			// result save and replays this response.
			CreateResultSaveData( response_data );
		}
		
		// Must come after parsing, because InitSprite builds views from the lists and totals
		// filled above.
		InitSprite();
		SetPhase((int)PHASE.IN_START);
	}
	
	/////////////
	// 再開データ用
	/////////////
	
	// リザルトデータの記録
	public static void CreateResultSaveData( string data )
	{
		// Copies BattleSetting's save data, each user-data manager's entries and the raw response
		// text into ResultSave.s_ResultSaveData, then calls Save. LoadResultSaveData restores the
		// managers in the same order, so adding a manager here needs a matching restore there.
		Debug.Log("Result_CreateResultSaveData()");

		// Setting
		BattleSetting.instance.UpdateSaveData();
		// UpdateSaveData runs first so saveData reflects BattleSetting's current values.
		ResultSave.s_ResultSaveData.BattleSettingSaveData = BattleSetting.instance.saveData;
		
		// 取得したパラメータ
		ResultSave.s_ResultSaveData.user_status = UserStatusManager.Get();
		List<T_user_has_pilot> user_has_pilot = UserHasPilotManager.Get();
		ResultSave.s_ResultSaveData.user_has_pilot = new T_user_has_pilot[user_has_pilot.Count];
		for( int i = 0; i < user_has_pilot.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_pilot[i] = user_has_pilot[i];
		}
		List<UserHasDogtagData> user_has_dogtag = UserHasDogtagManager.Get();
		ResultSave.s_ResultSaveData.user_has_dogtag_data = new UserHasDogtagData[user_has_dogtag.Count];
		for( int i = 0; i < user_has_dogtag.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_dogtag_data[i] = user_has_dogtag[i];
		}
		List<T_user_has_robot_plan> user_has_robot_plan = UserHasTrailPlanManager.Get();
		ResultSave.s_ResultSaveData.user_has_robot_plan 
			= new T_user_has_robot_plan[user_has_robot_plan.Count];
		for( int i = 0; i < user_has_robot_plan.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_robot_plan[i] = user_has_robot_plan[i];
		}
		// Items are read through Length and Get(i), not through a list.
		ResultSave.s_ResultSaveData.user_has_item = new T_user_has_item[UserHasItemManager.Length()];
		for( int i = 0; i < UserHasItemManager.Length(); i++ ) {
			ResultSave.s_ResultSaveData.user_has_item[i] = UserHasItemManager.Get(i);
		}
		List<T_user_has_pilot_dictionary> user_has_pilot_dictionary = UserHasPilotDictionaryManager.Get();
		ResultSave.s_ResultSaveData.user_has_pilot_dictionary = new T_user_has_pilot_dictionary[user_has_pilot_dictionary.Count];
		for( int i = 0; i < user_has_pilot_dictionary.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_pilot_dictionary[i] = user_has_pilot_dictionary[i];
		}
		List<T_user_has_robot_dictionary> user_has_trail_dictionary = UserHasTrailDictionaryManager.Get();
		ResultSave.s_ResultSaveData.user_has_robot_dictionary 
			= new T_user_has_robot_dictionary[user_has_trail_dictionary.Count];
		for( int i = 0; i < user_has_trail_dictionary.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_robot_dictionary[i] 
				= user_has_trail_dictionary[i];
		}
		List<int> user_has_parts_dictionary_manager = UserHasPartsDictionaryManager.Instance.Get();
		ResultSave.s_ResultSaveData.user_has_parts_dictionary_manager = new int[user_has_parts_dictionary_manager.Count];
		for( int i = 0; i < user_has_parts_dictionary_manager.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_parts_dictionary_manager[i] = user_has_parts_dictionary_manager[i];
		}
		List<int> user_has_chip_dictionary_manager = UserHasChipDictionaryManager.Instance.Get();
		ResultSave.s_ResultSaveData.user_has_chip_dictionary_manager = new int[user_has_chip_dictionary_manager.Count];
		for( int i = 0; i < user_has_chip_dictionary_manager.Count; i++ ) {
			ResultSave.s_ResultSaveData.user_has_chip_dictionary_manager[i] = user_has_chip_dictionary_manager[i];
		}
		
		// 戦闘結果
		ResultSave.s_ResultSaveData.mission_end_response = data;
		
		// 保存
		ResultSave.Save();
	}
	
	// リザルトデータの再設定
	private void LoadResultSaveData()
	{
		// 取得したパラメータ
		UserStatusManager.Set( ResultSave.s_ResultSaveData.user_status );
		// Each manager is cleared before re-adding, so the restored contents match the snapshot
		// exactly and nothing loaded since is kept.
		UserHasPilotManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_pilot.Length; i++ ) {
			UserHasPilotManager.Add( ResultSave.s_ResultSaveData.user_has_pilot[i] );
		}
		UserHasDogtagManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_dogtag_data.Length ; i++ ) {
			UserHasDogtagManager.Add( ResultSave.s_ResultSaveData.user_has_dogtag_data[i] );
		}
		UserHasTrailPlanManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_robot_plan.Length; i++ ) {
			UserHasTrailPlanManager.Add( ResultSave.s_ResultSaveData.user_has_robot_plan[i] );
		}
		UserHasItemManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_item.Length; i++ ) {
			UserHasItemManager.Add( ResultSave.s_ResultSaveData.user_has_item[i] );
		}
		UserHasPilotDictionaryManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_pilot_dictionary.Length; i++ ) {
			UserHasPilotDictionaryManager.Add( ResultSave.s_ResultSaveData.user_has_pilot_dictionary[i] );
		}
		UserHasTrailDictionaryManager.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_robot_dictionary.Length; i++ ) {
			UserHasTrailDictionaryManager.Add( ResultSave.s_ResultSaveData.user_has_robot_dictionary[i] );
		}
		UserHasPartsDictionaryManager.Instance.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_parts_dictionary_manager.Length; i++ ) {
			UserHasPartsDictionaryManager.Instance.Add( ResultSave.s_ResultSaveData.user_has_parts_dictionary_manager[i] );
		}
		UserHasChipDictionaryManager.Instance.Clear();
		for( int i = 0; i < ResultSave.s_ResultSaveData.user_has_chip_dictionary_manager.Length; i++ ) {
			UserHasChipDictionaryManager.Instance.Add( ResultSave.s_ResultSaveData.user_has_chip_dictionary_manager[i] );
		}
	}
	
	// 結果のパラメータを合算して、itemの配列に追加していく。
	public static void ParseItemData( LitJson.JsonData item_data, ResultInfo player_result, List<ResponseItemDataParse.ItemInfo> list = null ) {
		// Sums exp, money, pilot_exp and score across every non-empty entry. For example, entries
		// {exp 100, money 50} and {exp 20, money -5} add 120 exp and 50 money, because
		// non-positive values count as 0. With a null player_result nothing is summed.
		if( player_result != null && item_data != null && item_data.GetJsonType() != JsonType.None ) {
			for( int i = 0, max = item_data.Count; i < max; i++ ) {
				LitJson.JsonData temp = item_data[ i ];
				//temp is empty
				if( temp == null || temp.GetJsonType() == JsonType.None ) { continue; }

				// Each field goes through ParseJsonParam, so a null field adds 0.
				player_result.player_exp += ParseJsonParam(JsonDataExtensions.GetField(temp, "exp"));
				player_result.player_money += ParseJsonParam(JsonDataExtensions.GetField(temp, "money"));
				player_result.pilot_exp += ParseJsonParam(JsonDataExtensions.GetField(temp, "pilot_exp"));
				player_result.score += ParseJsonParam(JsonDataExtensions.GetField(temp, "score"));
			}
		}
		
		// アイテム性取得
		if(list != null) {
			// Item entries are parsed into the list whether or not totals were summed.
			ResponseItemDataParse.ParseItemData( item_data, ref list, false, false);
		}
	}

	// MissionFinishRewardDataよりパラメータを抜く
	static int ParseJsonParam( LitJson.JsonData field )
	{
		// Text that is not an integer makes int.Parse throw.
		if(field != null && field.ToString() != null)
		{
			int val = int.Parse(field.ToString());
			// Zero and negative values both return 0, so totals only increase.
			if(val > 0) { return val; }
		}
		return 0;
	}
	
	protected void ParseJsonMessage( LitJson.JsonData data )
	{
		// Clears earlier messages so a reparse never appends to an old queue.
		m_ResultMessageListIdx = 0;
		m_ResultMessageList.Clear();
		
		if(data != null && data.GetJsonType() != LitJson.JsonType.None )
		{
			for( int i = 0, max = data.Count; i < max; i++ ) 
			{
				LitJson.JsonData temp = data[ i ];
				// Each entry must have a "text" field, because ToString is called on the lookup
				// result directly.
				m_ResultMessageList.Add( JsonDataExtensions.GetField(temp, "text").ToString() );
			}
		}
	}
	
	// 指定した入手物の数をカウント
	private int GetIteTypemNum( int type, List<ResponseItemDataParse.ItemInfo> list ) {
		// Counts entries of the given type; for example, three type-1 entries and one type-2 entry
		// give 3 for type 1.
		int itemNum = 0;
		for( int i = 0; i < list.Count; i++ ) {
			if( list[i].type == type ) {
				itemNum++;
			}
		}
		return itemNum;
	}

	// 初回入手演出作成
	private FirstClearBonus CreateFirstClearBonus() {
		// FirstClearBonus reads info[0], so this must only be called after FIRST_CLEAR_NEXT has
		// found a matching entry for the current cursor.
		List<ResponseItemDataParse.ItemInfo> o_list = new List<ResponseItemDataParse.ItemInfo>();
		
		if( m_BonusTypeIndex < BONUS_ORDER.Count )
		{
			// type単位で発生させる
			o_list = ResponseItemDataParse.GetItemTypeList(m_BonusList, BONUS_ORDER[m_BonusTypeIndex], "-1");
			
			// Advancing here, not in the caller, lets the next FIRST_CLEAR_NEXT pass continue with
			// the following type.
			m_BonusTypeIndex++;
		}else{
			// ID指定で発生させる
			
			M_item[] items = ItemTable.Get();
			// Past the type list, groups are type-999 entries matching one item id from the item
			// table.
			o_list = ResponseItemDataParse.GetItemTypeList(m_BonusList, 999, items[m_BonusItemIDIndex].id);
			
			m_BonusItemIDIndex++;
		}
		
		// The dialog is parented under m_Root, so it is also removed if the state is destroyed
		// mid-sequence.
		return new FirstClearBonus( this, m_Root, o_list );
	}

	// 初回入手演出の対象が存在するか
	private bool IsExistBonusType( int type, string id = "-1")
	{
		// Returns true on the first entry that matches.
		for(int i = 0; i < m_BonusList.Count; i++ )
		{
			if(m_BonusList[i].type == type)
			{
				// "-1" accepts any id of the type. Otherwise the entry's id is compared as a
				// string, so id "45" matches only entries of that type whose id prints as 45.
				if(id == "-1" || id == m_BonusList[i].id.ToString()) { return true; }
			}
		}
		return false;
	}

	// 自動で詳細を開く種別か
	private bool IsAutoDetail( int type )
	{
		// True only for types 1 through 6.
		switch(type)
		{
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			return true;
		}
		
		return false;
	}

	// missionEndレスポンスのパース処理
	void ParseMissionEndResponse()
	{
		// Does nothing when no response was stored.
		if(m_MissionEndResponse != null) { ConnectMissionEnd.ParseJson(m_MissionEndResponse); }
	}

	// ゲージのフレーム取得
	static public int GetGaugeFrame( int total_param, int next_total_param, int before_total_param )
	{
		// Maps progress inside the current level to a gauge frame from 0 to 100. If next equals
		// before, the level is maxed and 99 (full) is returned without dividing.
		if( next_total_param == before_total_param ) { return 99; }
		
		float range = next_total_param - before_total_param;
		// Example: before 100, next 300, total 150 gives range 200, 0.5 per point, and (int)(0.5 ×
		// 50) = 25. A total below before gives a negative frame, and a total past next gives more
		// than 100.
		float parcent = 100 / range;
		return (int)(parcent * (total_param - before_total_param));
	}
	
	/////////////////
	// リザルト情報
	/////////////////
	public class ResultInfo {
		/// <summary>
		/// Plain totals filled by ParseItemData; each starts at 0.
		/// </summary>
		public int pilot_exp;
		public int player_money;
		public int player_exp;
		public int score;
		
		public ResultInfo() {
			pilot_exp = 0;
			player_money = 0;
			player_exp = 0;
			score = 0;
		}
	};

	/////////////////
	// 増加物情報
	/////////////////
	protected class AcquisitionAnim
	{
		/// <summary>
		/// Steps m_Cnt toward m_Acquisition by m_Speed per Update and returns how much was added.
		/// Callers add that return to real totals, so the returns sum exactly to m_Acquisition, and
		/// the counter starts at 0.
		/// </summary>
		public int m_Acquisition;
		public int m_Cnt;
		public int m_Speed;
		
		public AcquisitionAnim(int acq,int cnt,int speed){ m_Acquisition=acq; m_Cnt=0; m_Speed=speed; }
		public int Update() 
		{
			// Example: acquisition 25 with speed 10 returns 10, 10, then 5 (30 overshoots by 5).
			// The next call overshoots by a full 10 and returns 0, which callers treat as
			// finished.
			int deff = m_Speed;
			m_Cnt+=deff;
			if(m_Cnt>=m_Acquisition)
			{
				// With acquisition 0 and speed 0 the first call already returns 0.
				int pindeff = Math.Abs(m_Acquisition-m_Cnt);
				deff = m_Speed - pindeff;
				m_Cnt=m_Acquisition;
			}
			return deff;
		}
		/// <summary>
		/// After this, the next Update overshoots by exactly m_Speed and returns 0, so a skip never
		/// adds anything twice.
		/// </summary>
		public void Complete() { m_Cnt=m_Acquisition; }
	}

	/////////////////
	// 初回ボーナス
	/////////////////
	private class FirstClearBonus {
		/// <summary>
		/// Modal dialog for one group of first-clear rewards. IN slides it in and plays the title
		/// animation, icons scale in at frame 26 and the text appears at frame 40. After a short
		/// pause, detail views are enabled and OK starts OUT; Update returns true at END so the
		/// parent can destroy it. MOVE_X is the 120-unit icon spacing.
		/// </summary>
		private const int MOVE_X = 120;
		
		// -------------------------------------------------
		// define
		
		private enum SPRITE {
			WINDOW = 0,
			FONT,
			LINE,
			OK,
			NUM,
		};
		
		private enum STEP {
			/// <summary>
			/// Steps run in declaration order except DETAIL and DETAIL_DIALOG, which go back to
			/// WAIT through DETAIL_CLOSE and NEW_CHECK.
			/// </summary>
			IN,
			NEW_CHECK,
			WAIT,
			DETAIL,
			DETAIL_DIALOG,
			DETAIL_CLOSE,
			OUT,
			END,
		}
		
		// 自動でもたせるポールタイム
		private const int CLOSE_FRAME = 20;

		// -------------------------------------------------
		// val
		
		private MenuStateResult m_Parent;
		private GameObject m_Root;
		
		private readonly ReadOnlyCollection<string> RES_PATH = new ReadOnlyCollection<string>(new string[] {
			"ssa/Dialog/assets/dialog_win_M_ssa",
			"ssa/Menu/Result/assets/btl_result_1st_font_ssa",
			"ssa/Dialog/assets/BTL_result_1st_line_ssa",
			"ssa/Dialog/assets/cmn_button_ok_ssa",
		});
		private MenuSprite[]	m_Sprite;
		
		private List<MenuCharacter> m_IconList;
		private List<bool> m_NewList;
		
		private MenuText	m_Text;
		
		private MenuText	m_PartsText;
		
		private MenuText	m_Num;
		
		/// <summary>
		/// Only the OK callbacks move WAIT to OUT; Update drives every other transition.
		/// </summary>
		private STEP m_State;
		
		private ColorPlate	m_Back;
		
		private STEP m_DetailState;
		
		private int m_Frame;
		
		private int m_NewIndex;
		private bool m_NewViewMode;
		
		/// <summary>
		/// Makes the icon scale-in start only once, even though the title frame stays at 26 or
		/// above for several updates.
		/// </summary>
		bool m_IconIn;
		
		/// <summary>
		/// Type of the first entry; only gem type 9 triggers the jewel addition at frame 40.
		/// </summary>
		int m_IconType;
		/// <summary>
		/// Sum of num over the group for types 8, 9, 13 and 999; for type 9 it is added to the
		/// user's jewels.
		/// </summary>
		int m_ItemNum;

		// -------------------------------------------------
		// private func

		public FirstClearBonus( MenuStateResult parent, GameObject root, List<ResponseItemDataParse.ItemInfo> info ) {
			// The constructor builds everything hidden or scaled to zero and starts the slide-in;
			// Update reveals the parts as the title animation plays.
			m_Parent = parent;
			
			m_Frame = 0;
			
			// Root
			m_Root = new GameObject( "FirstClearBonus" );
			m_Root.transform.parent = root.transform;
			// The root sits at z -600 and the dim plate at -599 under the same parent, keeping the
			// two one unit apart in depth.
			m_Root.transform.localPosition = new Vector3( 0, 0, -600 );

			m_Sprite = new MenuSprite[(int)SPRITE.NUM];
			for( int i = 0; i < (int)SPRITE.NUM; i++ ) {
				m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite[i].ChangeAnime( RES_PATH[i], 0 );
				m_Sprite[i].transform.parent = m_Root.transform;
			}
			
			m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0, 0, 0 );
			m_Sprite[(int)SPRITE.FONT].transform.localPosition = new Vector3( 0, 0, -1 );
			// Holding frame 0 lets Update's IN step detect frame 0 and start the full 0–40 run.
			m_Sprite[(int)SPRITE.FONT].Play( 0, 0, false );
			m_Sprite[(int)SPRITE.LINE].transform.localPosition = new Vector3( 0, 0, -1 );
			
			// OK 
			{
				m_Sprite[(int)SPRITE.OK].CreateCollision("FirstClearSelect");
				m_Sprite[(int)SPRITE.OK].m_TouchBeganProc = StartTouchBeganProc;
				m_Sprite[(int)SPRITE.OK].m_TouchEndedProc = DecideStartTouchEndedProc;
			}
			m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0,-150, 0 );
			m_Sprite[(int)SPRITE.OK].transform.localScale = new Vector3( 0.8f,0.8f, 1.0f );
			m_Sprite[(int)SPRITE.OK].Play( 0,9, false );
			
			// 表示物作成
			int parent_offset = 0;
			if(info.Count%2 == 0) {
				// Centres the icons 120 apart. Odd count 3: -120, so -120, 0, 120. Even count 4:
				// 2*-120+60 = -180, so -180, -60, 60, 180; count 2 gives -60, 60.
				parent_offset = ((int)Math.Floor((double)(info.Count/2))) * -MOVE_X + (MOVE_X / 2);
			}else{
				parent_offset = ((int)Math.Floor((double)(info.Count/2))) * -MOVE_X;
			}
			Vector3 text_offset = new Vector3(0,0,0);
			
			m_NewIndex = 0;
			m_NewList = new List<bool>();
			
			m_IconList = new List<MenuCharacter>();
			for( int i = 0; i < info.Count; i++ ) {
				MenuCharacter icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				// Each type uses its own icon initialiser; types not listed get a blank icon that
				// is still positioned and counted.
				switch( info[i].type ) {
				case 1: 
					icon.InitPilot( info[i].id, info[i].rarity, i, true, false ); 
					break;
				case 2: 
					icon.InitTrailPlan_DetailTrail( info[i].id, i, true ); 
					// text_offset is not reset per icon, so once a type 2 or 4 entry sets it, that
					// icon and every later one are placed 10 units higher.
					text_offset = new Vector3(0,10,0);
					break;
				case 3: 
					icon.InitTrailKrieger( info[i].id, i, true, false, false, false, true );//イベントのトレールの場合がありえるため、allow_check_trail_invalidとallow_show_tutorial_iconをtrueにする。
					break;
				case 4: 
					icon.InitTrailKriegerParts( info[i].id, i, true ); 
					text_offset = new Vector3(0,10,0);
					break;
				case 5: 
					icon.InitCustomChip( info[i].id, i, true ); 
					break;
				case 6: 
					icon.InitDogTag( info[i].id, i, true ); 
					break;
				case 9:  
					icon.InitResultItem( info[i].type, info[i].id, info[i].rarity, null );
					// Type 9 icons get a count label; m_Num keeps only the most recently created
					// label.
					m_Num = MenuSceneBase.InstantiateMenuText(icon.gameObject).GetComponent<MenuText>();
					m_Num.transform.localPosition = new Vector3(-43,-40,-2);
					m_Num.SetAnchor( TextAnchor.MiddleLeft );
					m_Num.ChangeFont("font/Custom/font_typeC");
					m_Num.SetCharacterSize( 9 );
					m_Num.SetNumber(info[i].num, false);
					break;
				case 7:
				case 8:
				case 10:
				case 13:
				case 14:
				case 999:
					// 表示物を作成
					icon.InitResultItem( info[i].type, info[i].id, info[i].rarity, "GetItemCol"+i.ToString() );
					break;
				default:
					// エラーのため表示なし
					break;
				}
				// 下準備
				icon.transform.parent = m_Root.transform;
				// x is parent_offset + 120 × i, which centres the row as described above.
				icon.transform.localPosition = new Vector3( parent_offset+MOVE_X*i+text_offset.x, text_offset.y, -1 );
				// Icons start at zero scale and are scaled to 1 when the title animation reaches
				// frame 26.
				icon.transform.localScale = new Vector3(0,0,1);
				// A level of 0 or less is shown as 1.
				icon.SetDetail( m_Parent.m_ParentScene, root, true, -1, ((info[i].level>0)?info[i].level:1), info[i].slot );
				icon.Detail = false;
				// m_NewList is parallel to m_IconList; entry i decides whether icon i gets the NEW
				// mark at frame 40.
				m_NewList.Add(info[i].new_get);
				
				m_IconList.Add(icon);
			}
			
			// Text
			m_Text = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
			m_Text.transform.localPosition = new Vector3(0,-85,-1);
			
			// Partsはカテゴリ名を小さくだして報酬数も表示したいため文字列調整
			int _all_num = 0;
			// The total count across the group picks singular or generic wording below.
			for( int i = 0; i < info.Count; i++ ) {
				_all_num += info[i].num;
			}
			
			// The name comes from the first entry, so a group of several is named after its first
			// item unless a generic name replaces it.
			string item_name = GameData.GetItemName( info[0].type, info[0].id );
			string num_str = string.Empty;
			string unit_str = string.Empty;
			
			// 全数
			m_IconType = info[0].type;
			// Example: two type-9 entries with num 5 and 10 give _all_num 15, so m_ItemNum is 15
			// and the text shows 15 with its unit.
			switch(info[0].type)
			{
			case 1: 			// パイロット
				if(_all_num > 1){ item_name = StringTable.Instance.GetText("pilot_generic"); }
				break;
			case 3: 			// トレール
				if(_all_num > 1){ item_name = StringTable.Instance.GetText("robo_generic"); }
				break;
			case 2:
				if(_all_num > 1){
					item_name = StringTable.Instance.GetText("menu_detail_plan");
				}
				else{ 
					// A single type 2 or 4 reward moves the main text down to -97 and adds a
					// category label at -70. That label stays hidden until frame 40, like the main
					// text.
					m_Text.transform.localPosition = new Vector3(0,-97,-1);
					m_PartsText = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
					m_PartsText.SetText(StringTable.Instance.GetText("menu_detail_plan"));
					m_PartsText.transform.localPosition = new Vector3( 0,-70,  -1 );
					m_PartsText.SetAnchor(TextAnchor.MiddleCenter);
					m_PartsText.SetRenderEnable(false, false );
				}
				break;
			case 4: 	// トレールパーツ
				if(_all_num > 1){ 
					item_name = StringTable.Instance.GetText("parts_generic"); 
				}
				else{ 
					// Partsはカテゴリ名を小さくだす
					m_Text.transform.localPosition = new Vector3(0,-97,-1);
					M_robot_parts param = RobotPartsTable.Get(info[0].id);
					m_PartsText = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
					m_PartsText.SetText(RobotPartsTable.GetPartsCategoryName(param));
					m_PartsText.transform.localPosition = new Vector3( 0,-70,  -1 );
					m_PartsText.SetAnchor(TextAnchor.MiddleCenter);
					m_PartsText.SetRenderEnable(false, false );
				}
				break;
			case 5: // チップ
				if(_all_num > 1){ item_name = StringTable.Instance.GetText("chip_generic"); }
				break;
			case 7:
			case 14:
				num_str = _all_num.ToString(); 
				unit_str = "枚"; 
				break;
			case 6:
				if(_all_num > 1){ 
					item_name = StringTable.Instance.GetText("evol_generic"); 
					num_str = _all_num.ToString(); 
					unit_str = "個"; 
				}
				break;
			case 8:
			case 9: // ジェム
			case 13:
			case 999: // アイテム
				// Stored for the frame-40 jewel addition, which only happens for type 9.
				m_ItemNum = _all_num;
				num_str = _all_num.ToString(); 
				unit_str = "個"; 
				break;
			}
			
			// num_str and unit_str stay empty for types that do not set them, so the format gets
			// empty arguments.
			m_Text.SetText ( StringTable.Instance.GetFormat( "menu_result_first_mess", item_name, num_str, unit_str ));
			m_Text.SetAlignment( TextAlignment.Center );
			m_Text.SetAnchor( TextAnchor.MiddleCenter );
			m_Text.SetRenderEnable( false, false );

			// 背景
			Rect rect = new Rect(0,0,639,1136);
			
			// A full-screen 639×1136 plate at 70% black, parented to the caller's root rather than
			// this dialog's root, so Destroy removes it separately.
			m_Back = ColorPlate.Create( root, "ColorPlate" );
			m_Back.SetPosition( new Vector3(rect.x,rect.y,-599) );
			m_Back.SetSize( rect.width, rect.height );
			m_Back.SetColor( new Color(0.0f,0.0f,0.0f,0.7f) );
			m_Back.SetVisible( true );
			
			// 表示・演出
			m_Parent.ListItemIn( m_Root, 0, DIR.RIGHT, 0.014f, false, false, -1 );
			m_State = STEP.IN;
		}

		/// <summary>
		/// The plate is deactivated first because GameObject.Destroy takes effect only at the end
		/// of the frame, and hiding it makes it vanish at once.
		/// </summary>
		public void Destroy() {
			// 隠しつつ削除
			m_Back.gameObject.SetActive(false);
			GameObject.Destroy( m_Back.gameObject );
			m_Back = null;
			
			GameObject.Destroy( m_Root );
			m_Root = null;
		}
		
		/// <summary>
		/// Returns true only in END, after OK was pressed and the slide-out finished.
		/// </summary>
		public bool Update() {
			bool result = false;
			
			switch(m_State) {
			case( STEP.IN ):{
				if( !m_Parent.IsFade() ){
					// The title frame drives the sequence: 0 starts it, 26 scales icons in, and 40
					// shows the text and NEW marks.
					float frame = m_Sprite[(int)SPRITE.FONT].GetFrame();
					// 円等で音声が被るためここで開始時の音を鳴らす
					if( frame == 0 ){
						// Playing 0–40 moves the frame past 0, so this start runs once.
						m_Sprite[(int)SPRITE.FONT].Play(0,40,false);
					}
					else if( frame >= 26 && !m_IconIn )
					{
						// 下線が表示される前に表示物を準備させとく
						m_IconIn = true;

						// アイテム出現時の音
						SoundPlayer.PlaySE(Sound.SE.SE010_BTL_ITEM);

						for( int i = 0; i < m_IconList.Count; i++ ) {
							iTween.ScaleTo( m_IconList[i].gameObject, iTween.Hash( "x", 1.0f, "y", 1.0f, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f, "delay", 0.1f ) );
						}
					}
					else if( frame >= 40.0f ){
						// Jewels are added here, when the text appears. The branch moves to
						// NEW_CHECK, so this runs once per dialog.
						if(m_IconType == 9)
						{
							UserStatusManager.AddJewal(m_ItemNum);
							StatusMenu.Instance.SetUpdateVisible();
						}
						
						// テキスト表示
						m_Text.SetRenderEnable( true, false );
						if(m_PartsText != null){
							m_PartsText.SetRenderEnable( true, false );
						}
						
						for( int i = 0; i < m_IconList.Count; i++ ) {
							if(m_NewList[i]){
								m_IconList[i].SetNew();
							}
						}
						
						m_Frame = 0;
						m_State = STEP.NEW_CHECK;
					}
				}
				break;
			}
			case( STEP.NEW_CHECK ):
				// Waits 21 updates (m_Frame must exceed 20) before enabling detail views.
				m_Frame+=1;
				if(m_Frame > CLOSE_FRAME) {
					m_Frame = 0;
					m_NewViewMode = false;
					
					for( int i = m_NewIndex; i < m_IconList.Count; i++) {
						m_NewIndex = i;
					}
					
					// 新規キャラクターの詳細を表示
					if(m_NewViewMode && m_NewIndex < m_IconList.Count)
					{
						// OKボタン復活（※サウンドはここでは鳴らさない）
						m_Sprite[(int)SPRITE.OK].Play( CLOSE_FRAME,29, false );
						
						// 新規物表示
						m_IconList[m_NewIndex].StartDetailView();
						
						m_NewIndex++;
					}
					else{
						// 特に詳細を出す必要がなければタッチ可能に
						// OKボタンアニメが重複しないように
						m_Sprite[(int)SPRITE.OK].Play( 0,9, false );
						
						// Detail is enabled only now, so icons cannot be opened during the intro.
						for( int i = 0; i < m_IconList.Count; i++ ) {
							m_IconList[i].Detail = true;
						}
					}
					
					// WAIT now polls the icons for an opened detail and accepts OK.
					m_State = STEP.WAIT;
				}
				break;
			case( STEP.WAIT ):{
				// 詳細を閉じる時には押せる
				STEP state = IsDetailView();
				// IsDetailView reports WAIT while no icon shows a detail.
				if( state != STEP.WAIT ){
					// A full detail hides the window, text, OK button and plate; the dialog
					// variant leaves them visible.
					if( state == STEP.DETAIL ){
						for(int i = 0; i < (int)SPRITE.NUM; i++ )
						{
							m_Sprite[i].SetRenderEnable(false);
						}
						if(m_PartsText != null){
							m_PartsText.SetRenderEnable( false, false );
						}
						m_Text.SetRenderEnable( false, false );
						m_Back.SetVisible(false);
					}
					else if( state == STEP.DETAIL_DIALOG ){
					}
					m_State = state;
				}
				break;
			}
			case( STEP.DETAIL ):{
				// 詳細を閉じる時には押せる
				STEP state = IsDetailView();
				// Restores everything hidden on entry, then waits in DETAIL_CLOSE.
				if( state == STEP.WAIT ){
					for(int i = 0; i < (int)SPRITE.NUM; i++ )
					{
						m_Sprite[i].SetRenderEnable(true);
					}
					if(m_PartsText != null){
						m_PartsText.SetRenderEnable( true, false );
					}
					m_Text.SetRenderEnable( true, false );
					m_Back.SetVisible(true);
					// DETAIL_CLOSE pauses 21 frames, then goes through NEW_CHECK back to WAIT.
					m_State = STEP.DETAIL_CLOSE;
				}
				break;
			}
			case( STEP.DETAIL_DIALOG ):{
    			STEP state = IsDetailView();
				if( state == STEP.WAIT ){
					m_State = STEP.DETAIL_CLOSE;
				}
				break;
			}
			case( STEP.DETAIL_CLOSE ):{
				// Same 21-frame pause as NEW_CHECK, counted from 0 because NEW_CHECK reset
				// m_Frame.
				m_Frame+=1;
				if(m_Frame > CLOSE_FRAME) {
					m_Frame = 0;
					m_State = STEP.NEW_CHECK;
				}
				break;
			}
			case( STEP.OUT ):
				// OK starts the title's 50–59 outro, and the plate fades over 0.2 s only once that
				// outro stops.
				if( !m_Sprite[(int)SPRITE.FONT].IsAnimPlaying() ){
					iTween.FadeTo( m_Back.gameObject, iTween.Hash( "alpha", 0, "time", 0.2f ) );
					
					m_Parent.ListItemOut( m_Root, 0, DIR.LEFT, 0.013f, false, false, false, -1 );
					m_State = STEP.END;
				}
				break;
			case( STEP.END ):
				// END reports done only after the slide-out has finished.
				if( !m_Parent.IsFade() ) {
					result = true;
				}
				break;
			}
			
			return result;
		}
		
		private STEP IsDetailView() {
			// The first icon with an open detail decides the result, and the full detail is
			// checked before the dialog for each icon.
			STEP result = STEP.WAIT;
			
			for( int i = 0; i < m_IconList.Count; i++ ) {
				if( m_IconList[i].IsDetailView(false) ) {
					result = STEP.DETAIL;
					break;
				}
				if( m_IconList[i].IsDetailDialogView() ){
					result = STEP.DETAIL_DIALOG;
					break;
				}
			}
			
			// While any detail is open, every icon not showing one is hidden; otherwise all icons
			// are shown again.
			if( result != STEP.WAIT ){
				for( int i = 0; i < m_IconList.Count; i++ ) {
					if( !m_IconList[i].IsDetailView(false) && !m_IconList[i].IsDetailDialogView() ){
						m_IconList[i].SetRenderEnable(false);
					}
				}
			}else {
				for( int i = 0; i < m_IconList.Count; i++ ) {
					m_IconList[i].SetRenderEnable(true);
				}
			}
			
			return result;
		}
		
		private void StartTouchBeganProc( MenuSpriteBase sprite ){
			// OK responds only in WAIT, so presses during the intro, the detail views or the outro
			// do nothing.
			if( !m_NewViewMode ){
				if( m_State == STEP.WAIT ){
					MenuSprite temp_sprite = (MenuSprite)sprite;
					temp_sprite.Play( 10,13, false );
				}
			}
		}
		
		private void DecideStartTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ){
			if( !m_NewViewMode ){
				if( m_State == STEP.WAIT ){
					MenuSprite temp_sprite = (MenuSprite)sprite;
					temp_sprite.Play( 13,19, false );
					
					if( state == TouchScreen.TouchState.Ended ){
						// Rechecks WAIT before moving to OUT, so the outro starts only once.
						if( m_State == STEP.WAIT ){
							SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
							m_Sprite[(int)SPRITE.FONT].Play(50,59,false);
							m_State = STEP.OUT;
						}
					}
				}
			}
		}
	}
	
	/////////////////
	// キャラ増加表示
	/////////////////
	protected class UnitResult
	{
		/// <summary>
		/// Stat slots for each pilot's four ratio rows. Rows are laid out 52 units apart, and NUM
		/// (4) sizes the per-unit arrays.
		/// </summary>
		private enum PARAM {
			DEF = 0,
			ATK,
			SPD,
			ARM,
			
			NUM,
		}
		
		private class Unit {
			/// <summary>
			/// UnitResult shows one column per party pilot with level, exp gauge and four ratios.
			/// One shared counter adds the same exp step to every pilot each frame and levels them
			/// up as thresholds are crossed, and a tap in the skip rectangle finishes everything at
			/// once.
			/// </summary>
			public MenuCharacter 	chara;
			public MenuSprite 		exp;
			public MenuSprite 		level;
			public MenuText 		exp_text;
			public MenuText 		level_text;
			public MenuText[] 		param_name  = new MenuText[(int)PARAM.NUM];
			public MenuText[] 		param_text  = new MenuText[(int)PARAM.NUM];

			/// <summary>
			/// up_level counts levels gained in this result. up_exp is the running total exp,
			/// starting at the pilot's current exp. now_level_exp and next_level_exp bound the
			/// gauge for the current level.
			/// </summary>
			public int 				up_level;
			public int 	   			up_exp;
			public int 	   			now_level_exp;
			public int 	   			next_level_exp;
			public int 	   			up_cnt;
			public float[] 			up_param = new float[(int)PARAM.NUM];
			/// <summary>
			/// Set when LevelUp refuses because the pilot is already at max level.
			/// </summary>
			public bool	   			is_max;

			public Unit()
			{
				up_level = 0;
				up_cnt = 0;
				is_max = false;
			}
		}
		
		/// <summary>
		/// Collision name registered with TouchCollisionManager; Destroy removes it by this name.
		/// </summary>
		private const string 	SKIP_TOUCH_NAME = "SKIP_TOUCH_UNIT";
		private const int 	MOVE_X = 120;
		
		private enum UNIT_SPRITE	
		{
			BASE 	= 0,
			NUM 	= 1,
		}
		
		private MenuStateResult m_Parent;
		private GameObject m_Root;
		private readonly ReadOnlyCollection<string> UNIT_RES_PATH = new ReadOnlyCollection<string > (new string[] {
			"ssa/Menu/Mission/assets/btl_result_flame_base2_ssa",
		});
		private const string UNIT_EXP_NAME = "ssa/Menu/Result/assets/btl_result_p_exp_ssa";
		private const string UNIT_LV_NAME = "ssa/Menu/Result/assets/btl_result_p_lv_base_ssa";
		private MenuSprite[] m_SpriteArray;
		
		private Unit[] m_Unit;
		
		private AcquisitionAnim	m_ExpAnim;
		
		private bool	m_Complete;
		
		private GameObject[] m_LevelUpSe;
		/// <summary>
		/// Two level-up sound sources are used alternately, so consecutive level-ups play on
		/// different sources.
		/// </summary>
		private const int  MAX_LEVEL_UP_SE = 2;
		private int	m_LevelUpSeIndex;
		
		public UnitResult( MenuStateResult parent, GameObject root, Vector3 pos, int up_exp ) {
			m_Parent = parent;
			
			// The step is the exp total's digit count: 250 gives floor(log10 250) + 1 = 3 per
			// frame. A total of 0 gives step 0, so the first Update already reports finished.
			m_ExpAnim = new AcquisitionAnim(up_exp, 0, (up_exp==0)? 0 : ((int)Math.Log10(up_exp))+1);
			
			m_Complete = false;
			
			
			m_Root = new GameObject( "UnitResult" );
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = pos;
			
			m_SpriteArray = new MenuSprite[(int)UNIT_SPRITE.NUM];
			for( int i = 0; i < (int)UNIT_SPRITE.NUM; i++ ) {
				m_SpriteArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_SpriteArray[i].ChangeAnime( UNIT_RES_PATH[i], 0 );
				m_SpriteArray[i].transform.parent = m_Root.transform;
				m_SpriteArray[i].SetPlayAtStart(false);
			}
			m_SpriteArray[(int)UNIT_SPRITE.BASE].transform.localPosition = new Vector3( 0,0,0 );

			// The party is looked up again in LevelUp by the same index, so both rely on the same
			// party list and order.
			List<PartyUnitData> party = PartyUnitManager.data.Get(BattleSetting.instance.m_PartyIdx);
			int parent_offset = 0;
			// Odd counts start at floor(n/2) × -120: 3 gives -120, 0 and 120. Even counts use
			// floor(n/4) × -120 - 60: 2 gives -60 and 60, and 4 gives -180, -60, 60 and 180.
			if(party.Count%2 == 0) {
				parent_offset = ((int)Math.Floor((double)(party.Count/4))) * -MOVE_X + ((MOVE_X / 2) * -1);
			}else{
				parent_offset = ((int)Math.Floor((double)(party.Count/2))) * -MOVE_X;
			}
			
			m_Unit = new Unit[party.Count];
			for( int i = 0; i < party.Count; i++ ) {
				m_Unit[i] = new Unit();
				// Character
				m_Unit[i].chara = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				m_Unit[i].chara.InitPilot( party[i].GetPilotId(), party[i].GetPilotRarity(), i, false, false );
				m_Unit[i].chara.transform.parent = m_Root.transform;
				// 経験値ゲージ
				m_Unit[i].exp = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Unit[i].exp.ChangeAnime( UNIT_EXP_NAME, 0 );
				m_Unit[i].exp.transform.parent = m_Unit[i].chara.transform;
				m_Unit[i].exp.Play(0,0,false);
				// レベル
				m_Unit[i].level = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Unit[i].level.ChangeAnime( UNIT_LV_NAME,0 );
				m_Unit[i].level.transform.parent = m_Unit[i].chara.transform;
				m_Unit[i].level.transform.localPosition = new Vector3(0,0,-15);
				m_Unit[i].level.Play(0,0,false);
				
				// 経験値獲得数
				Vector2 offset = new Vector2(0,0);
				// Reads the gauge animation's named anchor point to place the gained-exp text.
				m_Unit[i].exp.GetNullPos( "exp_no_RC", ref offset.x, ref offset.y );
				
				m_Unit[i].exp_text = MenuSceneBase.InstantiateMenuText( m_Unit[i].chara.gameObject ).GetComponent<MenuText>();
				m_Unit[i].exp_text.SetAnchor( TextAnchor.MiddleRight );
				m_Unit[i].exp_text.ChangeFont( "font/ResultExpNumber");
				m_Unit[i].exp_text.transform.localPosition = new Vector3( offset.x, offset.y, -20 );
				m_Unit[i].exp_text.SetText("+0");
				
				// Lv
				m_Unit[i].level_text = MenuSceneBase.InstantiateMenuText( m_Unit[i].chara.gameObject ).GetComponent<MenuText>();
				m_Unit[i].level_text.SetAnchor( TextAnchor.UpperCenter );
				m_Unit[i].level_text.SetCharacterSize(8);
				m_Unit[i].level_text.transform.localPosition = new Vector3( 0, -66, -20);
				m_Unit[i].level_text.SetText("Lv." + party[i].GetPilotLevel().ToString());
				
				M_pilot_param pilot_param = PilotParamTable.Get( party[i].GetPilotId().ToString(), party[i].GetPilotRarity().ToString(), party[i].GetPilotLevel().ToString() );
				// Ratios are parsed with the invariant culture, so the decimal point is read the
				// same on any device locale.
				m_Unit[i].up_param[(int)PARAM.DEF] = float.Parse(pilot_param.vitality_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
				m_Unit[i].up_param[(int)PARAM.ATK] = float.Parse(pilot_param.attack_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
				m_Unit[i].up_param[(int)PARAM.SPD] = float.Parse(pilot_param.mobility_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
				m_Unit[i].up_param[(int)PARAM.ARM] = float.Parse(pilot_param.technique, System.Globalization.CultureInfo.InvariantCulture);
				
				// Param
				// Param_name
				for( int j = 0; j < (int)PARAM.NUM; j++ ){
					m_Unit[i].param_name[j] = MenuSceneBase.InstantiateMenuText( m_Unit[i].chara.gameObject ).GetComponent<MenuText>();
					m_Unit[i].param_name[j].SetAnchor( TextAnchor.UpperCenter );
					m_Unit[i].param_name[j].SetCharacterSize(8);
					// Names sit at y -104, -156, -208 and -260, with each value 13 units below its
					// name.
					m_Unit[i].param_name[j].transform.localPosition = new Vector3( 0, -104 - (52 * j), -20 );
					m_Unit[i].param_name[j].transform.localScale = new Vector3( 0.6f,0.6f,1 );
					m_Unit[i].param_name[j].ChangeFont( "font/Custom/font_typeB");
				}
				// Param_text
				for( int j = 0; j < (int)PARAM.NUM; j++ ){
					m_Unit[i].param_text[j] = MenuSceneBase.InstantiateMenuText( m_Unit[i].chara.gameObject ).GetComponent<MenuText>();
					m_Unit[i].param_text[j].SetAnchor( TextAnchor.UpperCenter );
					m_Unit[i].param_text[j].SetCharacterSize(8);
					m_Unit[i].param_text[j].transform.localPosition = new Vector3( 0, -117 - (52 * j), -20 );
					m_Unit[i].param_text[j].SetRenderEnable(true, false);
					m_Unit[i].param_text[j].SetText(PilotTable.GetParcentTxt(m_Unit[i].up_param[j]));
				}
				
				m_Unit[i].param_name[(int)PARAM.DEF].SetText(StringTable.Instance.GetText( "menu_result_param_def" ));
				m_Unit[i].param_name[(int)PARAM.ATK].SetText(StringTable.Instance.GetText( "menu_result_param_atk" ));
				m_Unit[i].param_name[(int)PARAM.SPD].SetText(StringTable.Instance.GetText( "menu_result_param_spd" ));
				m_Unit[i].param_name[(int)PARAM.ARM].SetText(StringTable.Instance.GetText( "menu_result_param_arm" ));
				
				m_Unit[i].chara.transform.localPosition = new Vector3( parent_offset + (MOVE_X * i), 70, -10 );
				
				// 必要経験値計算
				m_Unit[i].up_exp = party[i].GetPilotExp();
				
				// The pilot's max level decides whether a next threshold exists.
				M_pilot_rarity chara_param = PilotTable.Get( party[i].GetPilotId(), party[i].GetPilotRarity());
				int level = party[i].GetPilotLevel();
				M_pilot_level level_param = PilotLevelTable.Get(party[i].GetPilotRarity().ToString(), level.ToString() );
				// Thresholds are cumulative exp values from the level table, matching the pilot's
				// total exp in up_exp.
				m_Unit[i].now_level_exp = int.Parse(level_param.total_exp_start);
				// 最大レベルを超えたら表示を打ち切るようにして、ゲージも最大まで行ったらあげないようにする
				if( level < int.Parse(chara_param.max_level) ) {
					// Below max, the next threshold is the start of the following level.
					level++;
					M_pilot_level next_level_param = PilotLevelTable.Get(party[i].GetPilotRarity().ToString(), level.ToString() );
					m_Unit[i].next_level_exp = int.Parse(next_level_param.total_exp_start);
				}else{
					// At max, next equals now, so GetGaugeFrame returns 99 (full) and the level
					// and ratios are shown yellow from the start.
					m_Unit[i].next_level_exp = int.Parse(level_param.total_exp_start);
					
					// Levelに色を付けるならここで
					m_Unit[i].level_text.SetColor( new Color(1,1,0,1) );
					// 黄色にする
					for( int j = 0; j < m_Unit[i].param_name.Length; j++ ){
						m_Unit[i].param_text[j].SetColor( new Color(1,1,0,1) );
					}
				}
				
				// ゲージフレーム計算
				int exp_gange = MenuStateResult.GetGaugeFrame(m_Unit[i].up_exp, m_Unit[i].next_level_exp, m_Unit[i].now_level_exp);
				// The gauge is held on one frame; Update later moves it with Stop.
				m_Unit[i].exp.Play( exp_gange, exp_gange ,false ); // 経験値ゲージ
			}
			
			// スキップ用当たり判定
			TouchCollisionManager.Instance.CreateCollisionRect( SKIP_TOUCH_NAME, 
				new Vector2(0.0f,0.0f), new Vector2(639,568) );
				
			// Sound sources are created once here and destroyed in Destroy.
			m_LevelUpSe = new GameObject[MAX_LEVEL_UP_SE];
			for(int level_up_se_no = 0; level_up_se_no < MAX_LEVEL_UP_SE; level_up_se_no++){
				m_LevelUpSe[level_up_se_no] = SingletonMonoBehaviour<SoundPlayer>.Instance.InstantinateSoundSource(Sound.SE.SE041_RSLT_LEVELUP2);
			}
			m_LevelUpSeIndex = 0;
		}
		
		public GameObject GetRoot() { return m_Root; }
		
		public bool GetComplete() { return m_Complete; }
		
		/// <summary>
		/// Removes the skip collision when the manager still exists, then the sound objects and the
		/// root.
		/// </summary>
		public void Destroy() {
			// Colision消去
			if(TouchCollisionManager.Instance != null) {
				TouchCollisionManager.Instance.Remove( SKIP_TOUCH_NAME );
			}
			
			for(int level_up_se_no = 0; level_up_se_no < MAX_LEVEL_UP_SE; level_up_se_no++){
				GameObject.Destroy(m_LevelUpSe[level_up_se_no]);
				m_LevelUpSe[level_up_se_no] = null;
			}
			
			GameObject.Destroy( m_Root );
			m_Root = null;
		}
		
		public bool Update() {
			// Returns true once the shared counter's step is 0 and no pilot's level-up intro is
			// running.
			bool result = false;
			
			// スキップ用のタッチ
			if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended ){
				SetUpdateComplete();
			}
			
			// The step is added to every pilot, so all pilots gain the same exp.
			int index = m_ExpAnim.Update();
			if(index == 0 ){ result = true; }
			
			for( int i = 0; i < m_Unit.Length; i++ ) {
				// GetGaugeFrame is recomputed after each step, so the gauge follows the running
				// total within the current level.
				m_Unit[i].up_exp+=index;
				
				int exp_gange = MenuStateResult.GetGaugeFrame( m_Unit[i].up_exp, m_Unit[i].next_level_exp, m_Unit[i].now_level_exp );
				m_Unit[i].exp.Stop(exp_gange);
				
				// レベルアップ
				if( m_Unit[i].up_exp >= m_Unit[i].next_level_exp ){
					// LevelUp returns false at max level, which marks is_max and turns the texts
					// yellow.
					if(!LevelUp(i)){
						m_Unit[i].is_max = true;
					}
				}
				
				// The gained-exp text shows the shared counter, so every pilot shows the same "+"
				// amount.
				m_Unit[i].up_cnt = m_ExpAnim.m_Cnt;
				m_Unit[i].exp_text.SetText("+" + m_Unit[i].up_cnt.ToString());
				
				// レベルアップして初回アニメ時か
				float frame = m_Unit[i].level.GetFrame();
				// Frames 1–25 mean a level-up intro (10–25) is running. The result is held false,
				// and when the intro stops the looping 25–44 motion starts.
				if(frame > 0 && frame < 26){ 
					result = false;
					if(!m_Unit[i].level.IsAnimPlaying()){
						m_Unit[i].level.Play( 25,44, true );
					};
				}
				
			}
			return result;
		}
		
		public void SetUpdateComplete() {
			// Adds the remaining exp one point at a time, so each threshold crossing calls LevelUp
			// in order; with 5 points left each pilot gets 5 increments. Complete then makes the
			// next counter step 0.
			if( !m_Complete ) {
				for( int i = m_ExpAnim.m_Cnt; i < m_ExpAnim.m_Acquisition; i++ ) {
					for( int j = 0; j < m_Unit.Length; j++ ) {
						m_Unit[j].up_exp+=1;
						if( m_Unit[j].up_exp >= m_Unit[j].next_level_exp ){
							LevelUp(j);
						}
					}
				}
				// Update calls this before stepping the counter, so the skip frame adds no extra
				// step.
				m_ExpAnim.Complete();
				
				m_Complete = true;
			}
		}
		
		// UnitのレベルUP
		private bool LevelUp( int index ) {
			// The pilot's current level is the party level plus up_level. Below max it advances
			// one level, reloads that level's ratios, updates the texts and moves the gauge
			// thresholds up.
			if( index >= 0 && index < m_Unit.Length ){
				List<PartyUnitData> party = PartyUnitManager.data.Get(BattleSetting.instance.m_PartyIdx);
				M_pilot_rarity chara_param = PilotTable.Get( party[index].GetPilotId() , party[index].GetPilotRarity());
				
				int max_level = int.Parse(chara_param.max_level);
				int level = party[index].GetPilotLevel();

				if( level + m_Unit[index].up_level < max_level )
				{
					// up_level is raised before reading the new level's tables.
					m_Unit[index].up_level++;
					level += m_Unit[index].up_level;
					M_pilot_level level_param = PilotLevelTable.Get( party[index].GetPilotRarity().ToString(), level.ToString() );
					M_pilot_param pilot_param = PilotParamTable.Get( party[index].GetPilotId().ToString(), party[index].GetPilotRarity().ToString(), level.ToString() );
					m_Unit[index].up_param[(int)PARAM.DEF] = float.Parse(pilot_param.vitality_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
					m_Unit[index].up_param[(int)PARAM.ATK] = float.Parse(pilot_param.attack_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
					m_Unit[index].up_param[(int)PARAM.SPD] = float.Parse(pilot_param.mobility_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture);
					m_Unit[index].up_param[(int)PARAM.ARM] = float.Parse(pilot_param.technique, System.Globalization.CultureInfo.InvariantCulture);
					
					// textを生成
					if(m_Unit[index].param_text[0] == null)
					{
						for( int j = 0; j < (int)PARAM.NUM; j++ ){
							m_Unit[index].param_text[j] = MenuSceneBase.InstantiateMenuText( m_Unit[index].chara.gameObject ).GetComponent<MenuText>();
							m_Unit[index].param_text[j].SetAnchor( TextAnchor.UpperCenter );
							m_Unit[index].param_text[j].SetCharacterSize(8);
							m_Unit[index].param_text[j].transform.localPosition = 
								new Vector3( 0, -117 - (52 * j), -20 );
						}
					}
					
					// Lv
					int lv = party[index].GetPilotLevel()+m_Unit[index].up_level;
					m_Unit[index].level_text.SetText("Lv." + lv.ToString());
					// Param
					for( int j = 0; j < (int)PARAM.NUM; j++ ){
						m_Unit[index].param_text[j].SetText(PilotTable.GetParcentTxt(m_Unit[index].up_param[j]));
					}
					
					// ゲージ
					m_Unit[index].now_level_exp = m_Unit[index].next_level_exp;
					// Reaching max leaves next_level_exp unchanged, so now equals next and the
					// gauge reads full. The next crossing check then calls LevelUp again, which
					// returns false and turns the texts yellow.
					if( level < max_level ) {
						M_pilot_level next_level_param = PilotLevelTable.Get( party[index].GetPilotRarity().ToString(), (level+1).ToString() );
						m_Unit[index].next_level_exp = int.Parse(next_level_param.total_exp_start);
					}else{
						// 最大レベルになったら
						m_Parent.m_IsLvMax = true;
					}
					
					// 再生成しても画像が消えない不具合対応
					m_Unit[index].chara.transform.localPosition = m_Unit[index].chara.transform.localPosition;
					
					// LvUPアニメ
					if(m_Unit[index].level.GetFrame() == 0 ){
						// The intro starts only from an idle level sprite, so a second level-up
						// during the intro does not restart it.
						m_Unit[index].level.Play( 10,25, false );
					}
					// Plays on the current source, then alternates to the other.
					m_LevelUpSe[m_LevelUpSeIndex].GetComponent<SoundSource>().Play();
					++m_LevelUpSeIndex;
					if(m_LevelUpSeIndex >= MAX_LEVEL_UP_SE){
						m_LevelUpSeIndex = 0;
					}
					
					return true;
				}else{
					// Levelに色を付けるならここで
					m_Unit[index].level_text.SetColor( new Color(1,1,0,1) );
					// 黄色にする
					for( int j = 0; j < m_Unit[index].param_name.Length; j++ ){
						m_Unit[index].param_text[j].SetColor( new Color(1,1,0,1) );
					}
				}
			}
			return false;
		}
	}
	
	/////////////////
	// ユーザー増加表示
	/////////////////
	
	protected class PlayerResult
	{
		// -------------------------------------------------
		// type define
		
		public enum TYPE {
			/// <summary>
			/// LEVEL_UP while money and exp count up; ChangeGetItem switches to GET_ITEM. The
			/// parent's touch handlers branch on this value.
			/// </summary>
			LEVEL_UP,
			GET_ITEM
		};
		
		private enum PARAM {
			MONEY = 0,
			EXP,
			NEXT,
			
			NUM,
		}
		
		private enum SPRITE {
			BASE = 0,
			LINE,
			EXP,
			ITEM,
			LEVEL_UP,
			
			NUM
		}
		
		private enum TEXT {
			MONEY = 0,
			EXP,
			MESSAGE,
			NUM,
		}
		
		public enum ITEM_STEP {
			/// <summary>
			/// NONE before the reveal; IN pops item frames open one by one, ANIM reveals each icon,
			/// and END means every item has been shown.
			/// </summary>
			NONE,
			IN,
			ANIM,
			DETAIL_IN,
			DETAIL,
			END,
		}
		
		private class CompDetail {
			public int type;
			public int id;
		}

		// -------------------------------------------------
		// define
		
		const string SKIP_TOUCH_NAME = "SKIP_TOUCH_PLAYER";
		
		// -------------------------------------------------
		// val
		
		private TYPE m_Type;
		
		MenuStateResult m_Parent;
		
		private GameObject m_Root;
		
		private readonly ReadOnlyCollection<string> RES_PATH = new ReadOnlyCollection<string>(new string[] {
			"ssa/Menu/Mission/assets/btl_result_flame_base_ssa",
			"ssa/Dialog/assets/BTL_result_1st_line_player_ssa",
			"ssa/Menu/Result/assets/btl_result_player_exp_ssa",
			"ssa/Menu/Result/assets/btl_result_subtitle_get_item_ssa",
			"ssa/Menu/Result/assets/btl_result_player_lv_up_ssa",
		});
		private readonly string ITEM_ANIM_PATH = "ssa/Menu/Result/assets/btl_result_item_icon_ssa";
		private readonly string ITEM_NEW_ANIM_PATH = "ssa/Dialog/assets/icon_new_anime_1_ssa";
		protected MenuSprite[] m_Sprite;
		
		protected MenuText[] m_Text;
		
		protected MenuText[] m_Param;
		
		bool m_Complete;
		int m_Level;
		/// <summary>
		/// Running total exp during the count-up, compared with m_NextLevelExp to trigger LevelUp.
		/// </summary>
		int m_TotalExp;
		int m_NowLevelExp;
		int m_NextLevelExp;
		int m_NowEn;
		int m_MaxEn;
		/// <summary>
		/// Max stamina before any level-up, used to report the increase in the message.
		/// </summary>
		int m_BeforeMaxEn;
		
		/// <summary>
		/// Captured before any step is applied, so the skip can write exact final values as before
		/// plus totals.
		/// </summary>
		int m_BeforeExp;
		int m_BeforeMoney;
		
		AcquisitionAnim	m_ExpAnim;
		AcquisitionAnim	m_MoneyAnim;
		
		class Item {
			public MenuSprite		anim;
			public MenuCharacter	icon;
			public MenuText			text;
			public bool				new_flag;
			
			public int num;
		}
		
		Item[] m_Item;
		ITEM_STEP m_item_step;
		int m_item_index;
		bool m_item_visible;
		
		private List<CompDetail> m_CompDetailList = new List<CompDetail>();
		
		int m_Frame;
		int m_NewIndex;
		bool m_NewViewMode;
		
		//////////
		// 処理
		//////////
		
		public PlayerResult( MenuStateResult parent, GameObject root, int up_money, int up_exp ) {
			// PlayerResult shows the player's money and exp count-up with level-ups, then, after
			// ChangeGetItem, a grid of the mission's items revealed one at a time. It reads the
			// parent's m_ItemList when built. Money and exp steps are applied to UserStatusManager
			// as they count.
			m_Type = TYPE.LEVEL_UP; // レベルアップから始める
			
			m_Parent = parent;
			
			// Root
			m_Root = new GameObject( "PlayerResult" );
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,0);
			
			m_item_step = ITEM_STEP.NONE;
			m_Complete = false;
			
			// User exp and money are read before any step is added.
			m_BeforeExp = UserStatusManager.GetExp();
			m_BeforeMoney = UserStatusManager.GetUserMoney();
			// Money steps by its digit count (1234 gives 4 per frame), while exp steps by 1, so
			// 300 exp takes about 300 frames unless skipped.
			m_MoneyAnim = new AcquisitionAnim( up_money, 0, (up_money==0)? 0 : ((int)Math.Log10(up_money))+1 );
			m_ExpAnim = new AcquisitionAnim( up_exp, 0, 1 );
			
			m_TotalExp = int.Parse(UserStatusManager.Get().total_exp);
			m_Level = UserStatusManager.GetUserLevel();
			
			
			M_user_level iMax = UserLevelTable.GetParamMaxLevel();
			m_NowLevelExp = int.Parse(UserLevelTable.GetParamToLevel(m_Level).total_exp_start);
			// At max level both thresholds are the same, so the gauge reads full and the
			// remaining-exp text shows 0.
			if(int.Parse(iMax.level) == m_Level) {
				m_NextLevelExp = int.Parse(UserLevelTable.GetParamToLevel(m_Level).total_exp_start);
			}
			else{
				m_NextLevelExp = int.Parse(UserLevelTable.GetParamToLevel(m_Level+1).total_exp_start);
			}
			
			
			m_NowEn = UserStatusManager.GetUserStamina();
			m_MaxEn = UserStatusManager.GetUserStaminaMax();
			m_BeforeMaxEn = m_MaxEn;
			
			m_Sprite = new MenuSprite[(int)SPRITE.NUM];
			for( int i = 0; i < (int)SPRITE.NUM; i++ ) {
				m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite[i].ChangeAnime( RES_PATH[i], 0 );
				m_Sprite[i].transform.parent = m_Root.transform;
				m_Sprite[i].SetPlayAtStart(false);
			}
			m_Sprite[(int)SPRITE.BASE].transform.localPosition = new Vector3( 0,0,0 );
			m_Sprite[(int)SPRITE.LINE].transform.localPosition = new Vector3( 0,0,-1 );
			// Initial gauge frame, from the user's total exp within the current level.
			int exp_gange = GetGaugeFrame( m_TotalExp, m_NextLevelExp, m_NowLevelExp );
			m_Sprite[(int)SPRITE.EXP].Play( exp_gange, exp_gange ,false );
			m_Sprite[(int)SPRITE.EXP].transform.localPosition = new Vector3( 0,0,-1 );
			m_Sprite[(int)SPRITE.LEVEL_UP].transform.localPosition = new Vector3( 0,0,-2 );
			m_Sprite[(int)SPRITE.LEVEL_UP].Play( 0,0 ,false );
			m_Sprite[(int)SPRITE.ITEM].transform.localPosition = new Vector3( 0,0,-3 );
			m_Sprite[(int)SPRITE.ITEM].SetRenderEnable(false);
			
			m_Text = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; i++ ) {
				m_Text[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
				m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
				
				if(i != (int)TEXT.MESSAGE)
				{
					m_Text[i].ChangeFont( "font/Custom/font_typeA");
				}
			}
			Vector2 offset = new Vector2(0,0);
			m_Sprite[(int)SPRITE.EXP].GetNullPos( "money_name_LC", ref offset.x, ref offset.y );
			// Labels sit 28 units left of their anchors, and the values 28 units right of theirs.
			m_Text[(int)TEXT.MONEY].transform.localPosition = new Vector3( offset.x + -28, offset.y, -1 );
			m_Text[(int)TEXT.MONEY].SetText(StringTable.Instance.GetText("menu_result_player_money"));
			m_Text[(int)TEXT.MONEY].SetCharacterSize(12);
			m_Sprite[(int)SPRITE.EXP].GetNullPos( "exp_name_LC", ref offset.x, ref offset.y );
			m_Text[(int)TEXT.EXP].transform.localPosition = new Vector3( offset.x + -28, offset.y, -1 );
			m_Text[(int)TEXT.EXP].SetText(StringTable.Instance.GetText("menu_result_player_exp"));
			m_Text[(int)TEXT.EXP].SetCharacterSize(12);
			m_Text[(int)TEXT.MESSAGE].transform.localPosition = new Vector3( 0,-150, -2);
			m_Text[(int)TEXT.MESSAGE].SetAnchor( TextAnchor.MiddleCenter );
			m_Text[(int)TEXT.MESSAGE].SetAlignment( TextAlignment.Center );
			m_Text[(int)TEXT.MESSAGE].SetRenderEnable(false, false);
			
			
			m_Param = new MenuText[(int)PARAM.NUM];
			for( int i = 0; i < (int)PARAM.NUM; i++ ) {
				m_Param[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
				m_Param[i].SetAnchor( TextAnchor.MiddleRight );
			}
			m_Sprite[(int)SPRITE.EXP].GetNullPos( "money_no_RC", ref offset.x, ref offset.y );
			m_Param[(int)PARAM.MONEY].transform.localPosition = new Vector3( offset.x + 28, offset.y, -1 );
			m_Param[(int)PARAM.MONEY].ChangeFont( "font/Custom/font_typeA");
			m_Param[(int)PARAM.MONEY].SetNumber( 0, false );
			m_Param[(int)PARAM.MONEY].SetCharacterSize(12);
			m_Sprite[(int)SPRITE.EXP].GetNullPos( "exp_no_RC", ref offset.x, ref offset.y );
			m_Param[(int)PARAM.EXP].transform.localPosition = new Vector3( offset.x + 28, offset.y, -1 );
			m_Param[(int)PARAM.EXP].ChangeFont( "font/Custom/font_typeA");
			m_Param[(int)PARAM.EXP].SetNumber( 0, false );
			m_Param[(int)PARAM.EXP].SetCharacterSize(12);
			m_Sprite[(int)SPRITE.EXP].GetNullPos( "nextlv_no_RC", ref offset.x, ref offset.y );
			m_Param[(int)PARAM.NEXT].transform.localPosition = new Vector3( offset.x, offset.y, -1 );
			m_Param[(int)PARAM.NEXT].ChangeFont( "font/ResultLvNumber");
			
			int next = m_NextLevelExp-m_TotalExp;
			// Remaining exp to the next level, clamped at 0.
			m_Param[(int)PARAM.NEXT].SetNumber( (next<=0)? 0 : next, false );
			
			
			// 表示物
			m_Item = new Item[m_Parent.m_ItemList.Count];
			for( int i = 0; i < m_Parent.m_ItemList.Count; i++ ) {
				m_Item[i] = new Item();
				// アニメはベース
				ResponseItemDataParse.ItemInfo info = m_Parent.m_ItemList[i];
				m_Item[i].anim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// The loaded animation's "icon_item0" part gets its UVs rewritten to the chosen
				// tile before ChangeAnime applies the animation.
				SsAnimation item_anime = Resources.Load( ITEM_ANIM_PATH ) as SsAnimation;
				for( int j = 0; j < item_anime.PartList.Length; j++ ) {
					// Only the part named "icon_item0" is changed; the loop stops after the first
					// match.
					if( item_anime.PartList[j] == null || item_anime.PartList[j].Name != "icon_item0" ) { continue; }
					
					// 種別ごとのアイコン番号
					int icon_no = 0;
					string rank = "a";
					switch( info.type ) {
					case 1:
						icon_no = 0;
						break;
					case 2: {
						icon_no = 3;
						M_robot robot = RobotTable.Get( info.id );
						info.rarity = int.Parse( robot.rarity );
						break;
					}
					case 3: {
						icon_no = 1;
						M_robot robot = RobotTable.Get( info.id );
						info.rarity = int.Parse( robot.rarity );
						break;
					}
					case 4: {
						icon_no = 2;
						M_robot_parts parts = RobotPartsTable.Get( info.id );
						info.rarity = int.Parse( parts.rarity );
						break;
					}
					case 5: {
						icon_no = 5;
						M_custom_tip chip = ChipTable.Get( info.id );
						info.rarity = int.Parse( chip.rarity );
						break;
					}
					case 6: {
						icon_no = 4;
						M_dog_tag dogtag = DogtagTable.Get( info.id.ToString() );
						info.rarity = int.Parse( dogtag.rarity );
						break;
					}
					default:
						icon_no = -1;
						break;
					}
					
					// レアリティごとの背景
					switch( info.type ) {
					// Type 1 uses rank a up to rarity 4, b for 5–8 and c above. Types 2–5 use a up
					// to 3, b for 4–5 and c above.
					case 1:
						if( info.rarity <= 4 ) { rank = "a"; }
						else if( info.rarity > 4 && info.rarity <= 8 ) { rank = "b"; }
						else { rank = "c"; }
						break;
					case 2:
					case 3:
					case 4:
					case 5:
						if( info.rarity <= 3 ) { rank = "a"; }
						else if( info.rarity > 3 && info.rarity <= 5 ) { rank = "b"; }
						else { rank = "c"; }
						break;
					// Type 6 has no c branch, so rarity above 5 keeps the default "a".
					case 6:
						if( info.rarity <= 3 ) { rank = "a"; }
						else if( info.rarity > 3 && info.rarity <= 5 ) { rank = "b"; }
						break;
					}
					
					Ssce ssce = SsceManager.Instance.GetSsce( "ssa/Menu/Result/BTL_RESULT.ssce");
					Vector2 ssce_size = ssce.GetTexSize();
					// For example, type 3 with rarity 4 looks up "icon_1b". Types outside 1–6 get
					// icon_no -1 and use "icon_item0".
					Ssce.TexData tex_data = ssce.GetTexData( (icon_no != -1) ? "icon_" + icon_no + rank : "icon_item0" );
					item_anime.PartList[j].SetUVs( (int)tex_data.pos.x, (int)tex_data.pos.y, (int)tex_data.size.x, (int)tex_data.size.y, (int)ssce_size.x, (int)ssce_size.y );
					break;
				}
				m_Item[i].anim.ChangeAnime( item_anime, 0 );
				m_Item[i].anim.transform.parent = m_Root.transform;
				m_Item[i].anim.SetPlayAtStart(false);
				// Five per row: frame x is 103 × (i % 5) and y is -112 × floor(i / 5), so i = 7
				// gives (206, -112).
				m_Item[i].anim.transform.localPosition = new Vector3((103*(i%5)), -(int)(Math.Floor((double)i/5)*112), -10 );
				m_Item[i].anim.Play( 0,0 ,false );
				m_Item[i].anim.SetRenderEnable(false);
				
				// キャラ
				m_Item[i].icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();	
				
				switch( info.type ) {
				case 1: 
					m_Item[i].icon.InitPilot( info.id, info.rarity, 100+i, true, false ); 
					break;
				case 2: 
					m_Item[i].icon.InitTrailPlan( info.id, 100+i, true ); 
					break;
				case 3: 
					m_Item[i].icon.InitTrailKrieger( info.id, 100+i, true, false, false, false, true ); 
					break;
				case 4: 
					m_Item[i].icon.InitTrailKriegerParts( info.id, 100+i, true ); 
					break;
				case 5: 
					m_Item[i].icon.InitCustomChip( info.id, 100+i, true ); 
					break;
				case 6: 
					m_Item[i].icon.InitDogTag( info.id, 100+i, true ); 
					break;
				case 9:  
					m_Item[i].icon.InitResultItem( info.type, info.num, info.rarity, "GetItemCol"+i.ToString() );
					m_Item[i].text = MenuSceneBase.InstantiateMenuText( m_Item[i].icon.gameObject ).GetComponent<MenuText>();
					m_Item[i].text.SetAnchor( TextAnchor.MiddleLeft );
					m_Item[i].text.ChangeFont("font/Custom/font_typeC");
					m_Item[i].text.SetNumber(info.num, false);
					
					m_Item[i].text.transform.localPosition = new Vector3(-43,-40,-2);
					m_Item[i].text.SetCharacterSize( 9 );
					m_Item[i].text.SetRenderEnable(false, false);
					m_Item[i].num = info.num;
					break;
				case 7:
				case 8:
				case 10:
				case 13:
				case 14:
				case 999:
					// 表示物を作成
					m_Item[i].icon.InitResultItem( info.type, info.id, info.rarity, "GetItemCol"+i.ToString() );
					break;
				}
							
				m_Item[i].icon.transform.parent = m_Root.transform;
				// Icons use the same grid shifted by -206 in x and -96 in y, so i = 7 gives (0,
				// -208).
				m_Item[i].icon.transform.localPosition = new Vector3((-(206)+(103*(i%5))),-96-((int)(Math.Floor((double)i/5))*112),-2);
				m_Item[i].icon.transform.localScale = new Vector3(0.8f,0.8f,1);
				m_Item[i].icon.SetDefaultScale( 0.8f );
				m_Item[i].icon.SetDetail( m_Parent.m_ParentScene, root, true, -1, ((info.level>0)?info.level:1), info.slot );
				m_Item[i].icon.Detail = false;
				
				// 新規
				m_Item[i].new_flag = info.new_get;
				// Icons stay hidden until the ANIM step reaches them.
				m_Item[i].icon.SetRenderEnable(false);
			}
			
			// スキップ用当たり判定
			TouchCollisionManager.Instance.CreateCollisionRect( SKIP_TOUCH_NAME, 
				new Vector2(0,0), new Vector2(639,568) );//下のメニューボタンを押せないようにするため、縦方向のサイズを小さくする。
		}
		
		public GameObject GetRoot() { return m_Root; }
		
		public TYPE GetResultType() { return m_Type; }
		
		public bool GetComplete() { return m_Complete; }
		
		public ITEM_STEP GetItemStep() { return m_item_step; }

		/// <summary>
		/// Removes the skip collision by name; everything else is under m_Root.
		/// </summary>
		public void Destroy() {
			// コライダー削除
			if(TouchCollisionManager.Instance != null){
				TouchCollisionManager.Instance.Remove( SKIP_TOUCH_NAME );
			}
			GameObject.Destroy( m_Root );
			m_Root = null;
		}
		
		public bool LevelUpUpdate() {
			// Runs each frame in PLAYER_UP_WAIT: applies the money and exp steps to the user,
			// moves the gauge, levels up on crossing, and updates the numbers.
			bool result = false;
			
			// スキップ用のタッチ
			if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended ){
				SetUpdateLevelComplete();
			}
			
			int m_index = m_MoneyAnim.Update();
			int e_index = m_ExpAnim.Update();
			
			// Done only when both counters stopped and the level-up sprite is either idle at frame
			// 0 or playing at frame 40 or later.
			if(m_index == 0 && e_index == 0)
			{
				// レベルアップアニメ後の始動で使うので
				if(m_Sprite[(int)SPRITE.LEVEL_UP].IsAnimPlaying()){
					if(m_Sprite[(int)SPRITE.LEVEL_UP].GetFrame()>=40){
						result = true;
					}
				}
				else if(m_Sprite[(int)SPRITE.LEVEL_UP].GetFrame()==0){ result = true; }
			}
			
			// ユーザー
			UserStatusManager.AddMoney( m_index );
			// The exp step goes to both the local total and the user status, keeping the gauge and
			// the status menu in step.
			m_TotalExp+=e_index;
			UserStatusManager.AddExp( e_index );
			
			// ゲージ
			int exp_gange = GetGaugeFrame( m_TotalExp, m_NextLevelExp, m_NowLevelExp );
			m_Sprite[(int)SPRITE.EXP].Stop(exp_gange);
			StatusMenu.Instance.UpdateGauge( m_Level, m_TotalExp, m_NowEn, m_MaxEn );
			
			// 含む場合はレベルUP
			if(m_TotalExp >= m_NextLevelExp){
				// One LevelUp per frame; a step crossing two thresholds levels again on a later
				// call, since the check repeats each frame.
				LevelUp();
			}
			
			// 文字数字
			m_Param[(int)PARAM.EXP].SetNumber(m_ExpAnim.m_Cnt, false);
			m_Param[(int)PARAM.MONEY].SetNumber(m_MoneyAnim.m_Cnt, true);
			int next = m_NextLevelExp-m_TotalExp;
			m_Param[(int)PARAM.NEXT].SetNumber((next<=0)? 0 : next, false);
			
			// レベルアップ演出中などか
			float frame = m_Sprite[(int)SPRITE.LEVEL_UP].GetFrame();
			// 演出中は抜けてはいけない
			if(frame > 0 && frame < 40){ 
				// Frames 1–39 are the level-up intro, so the result is held false; when it stops,
				// the looping 40–99 motion starts.
				result = false;
				// レベルアップ演出後の待機モーション継続中
				if(!m_Sprite[(int)SPRITE.LEVEL_UP].IsAnimPlaying()){
					m_Sprite[(int)SPRITE.LEVEL_UP].Play( 40,99, true );
				}
			}
			
			// レベルアップ演出による体プレが更新されたときのみ画面上に（フラットな状態で）表示
			if(frame > 0 && e_index == 0)
			{
				// After a level-up, once exp has finished, the message shows the max-stamina
				// increase when there is one, followed by the full-recovery line.
				int en_offset = m_MaxEn-m_BeforeMaxEn;
				string message = string.Empty;
				if(en_offset > 0) { message = StringTable.Instance.GetFormat("menu_result_player_mes", en_offset.ToString(), m_MaxEn.ToString())+"\n"; }
				message += StringTable.Instance.GetText("menu_result_player_en_full");
				m_Text[(int)TEXT.MESSAGE].SetText( message );
				m_Text[(int)TEXT.MESSAGE].SetRenderEnable(true, false);
			}
			
			return result;
		}
		
		public void SetUpdateLevelComplete() {
			// Walks the remaining exp point by point through LevelUp, then writes money and exp as
			// before plus totals, so the final values are exact even after partial steps.
			if(!m_Complete) {
				for( int i = m_ExpAnim.m_Cnt; i < m_ExpAnim.m_Acquisition; i++ ) {
					m_TotalExp+=1;
					if(m_TotalExp >= m_NextLevelExp){
						LevelUp();
					}
				}
				m_MoneyAnim.Complete();
				m_ExpAnim.Complete();

				m_Complete = true;
				
				// Final values are set absolutely, replacing whatever the per-frame steps had
				// already added.
				int user_money = m_BeforeMoney+m_MoneyAnim.m_Acquisition;
				int exp = m_BeforeExp+m_ExpAnim.m_Acquisition;
				UserStatusManager.SetUserMoney( user_money );
				UserStatusManager.SetExp( exp );
				StatusMenu.Instance.SetUpdateVisible();
			}
		}
		
		// PlayerのレベルUP
		private void LevelUp() {
			// 最大レベルを超えたら像レベル表示を打ち切るようにして、最大Expでゲージも打ち切るようにする
			M_user_level iMax = UserLevelTable.GetParamMaxLevel();
			// At max level nothing happens, so repeated crossing checks do nothing and the gauge
			// stays full.
			if(m_Level < int.Parse(iMax.level)) {
				m_Level++;
				m_NowLevelExp = int.Parse(UserLevelTable.GetParamToLevel(m_Level).total_exp_start);
				m_NextLevelExp = int.Parse(UserLevelTable.GetParamToLevel((m_Level < int.Parse(iMax.level)) ? m_Level+1 : m_Level).total_exp_start);
				// Both current and max stamina become the new level's energy_max, and the user's
				// stamina is refilled.
				m_NowEn = m_MaxEn = int.Parse(UserLevelTable.GetParamToLevel(m_Level).energy_max);
				UserStatusManager.MaxRecoveryStamina();
				
				
				// The intro starts only from an idle sprite, so a level-up during the intro does
				// not restart it.
				if(m_Sprite[(int)SPRITE.LEVEL_UP].GetFrame() == 0){
					m_Sprite[(int)SPRITE.LEVEL_UP].Play( 0,39, false );
				}
				// SE鳴らす
				SoundPlayer.PlaySE(Sound.SE.SE040_RSLT_LEVELUP1);
			}
		}
		
		///////////
		// item処理
		///////////
		
		// スタートさせる
		public void ChangeGetItem() {
			// Switches to item mode: hides the level-up art and message, shows the item frames,
			// and shows the Next button as blocked.
			m_Sprite[(int)SPRITE.LEVEL_UP].SetRenderEnable(false);
			m_Text[(int)TEXT.MESSAGE].SetRenderEnable(false, false);
			
			m_Sprite[(int)SPRITE.ITEM].SetRenderEnable(true);
			for( int i = 0; i < m_Item.Length; i++ ) {
				m_Item[i].anim.SetRenderEnable(true);
			}
			
			m_Parent.SetNotSelect(true);
			
			m_Type = TYPE.GET_ITEM;
			// Reset so the level-up skip flag does not block the item skip.
			m_Complete = false;
			
			m_item_index = 0;
			m_item_visible = false;
			m_item_step = ITEM_STEP.IN;
			
			m_NewIndex = 0;
			m_Frame = 0;
			m_NewViewMode = false;
		}
		
		public bool GetItemUpdate() {
			// スキップ用のタッチ
			if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended ){
				SetUpdateItemComplete();
			}
			
			// Needs at least one item; the parent enters this phase only when m_ItemList is not
			// empty.
			if( m_item_index < m_Item.Length ) {
				float frame = m_Item[m_item_index].anim.GetFrame();
				switch( m_item_step ) {
					// アイテム出現
				case ITEM_STEP.IN:
					// Equality tests rely on the animation stopping exactly at frame 10 (pop) and
					// frame 30 (open).
					if( frame == 0 ) {
						SoundPlayer.PlaySE(Sound.SE.SE038_RSLT_ITEM);
						m_Item[m_item_index].anim.Play( 0,10, false );
					}else if( frame == 10 ) {
						// After the last pop the index goes back to 0 and ANIM opens the items in
						// the same order.
						m_item_index++;
						if( m_item_index == m_Item.Length ) {
							m_item_index = 0;
							m_item_visible = false;
							m_item_step = ITEM_STEP.ANIM;
						}
					}
					break;
					// 選択演出
				case ITEM_STEP.ANIM:
					// Frame 10 starts the 10–30 open. The icon appears at frame 15, or is forced
					// visible at 30 if 15 was never seen.
					if( frame == 10 ) {
						m_Item[m_item_index].anim.Play( 10,30, false );
						SoundPlayer.PlaySE(Sound.SE.SE039_RSLT_OPEN);
					}
					else if( frame >= 15 && !m_item_visible ){
						m_item_visible = true;
						m_Item[m_item_index].icon.SetRenderEnable(true);
						if(m_Item[m_item_index].text){
							m_Item[m_item_index].text.SetRenderEnable(true, false);
						}
					}
					else if( frame == 30 ){
						if(!m_item_visible) {
							// 無理ぐり始動
							m_item_visible = true;
							m_Item[m_item_index].icon.SetRenderEnable(true);
							if(m_Item[m_item_index].text){
								m_Item[m_item_index].text.SetRenderEnable(true, false);
							}
						}
						
						// The NEW mark is skipped when the icon's type and id are in
						// m_CompDetailList.
						if(m_Item[m_item_index].new_flag) {
							// 既に詳細をみていれば「NEW!」は出さない
							int char_type 	= m_Item[m_item_index].icon.GetCharacterType();
							int char_id 	= m_Item[m_item_index].icon.ID;
							bool is_comp 	= false;
							for(int i = 0; i < m_CompDetailList.Count; i++)
							{
								if( m_CompDetailList[i].type == char_type && 
									m_CompDetailList[i].id 	 == char_id) 
								{ 
									is_comp = true; break; 
								} 
							}
							if(!is_comp) { m_Item[m_item_index].icon.SetNew(); }
						}
						
						m_item_index++;
						m_item_visible = false;
						// After the last item, detail is enabled on every icon, the Next button is
						// unblocked and the step becomes END.
						if( m_item_index == m_Item.Length ) {
							// 詳細スタート
							for( int i = 0; i < m_Item.Length; i++ ) {
								m_Item[i].icon.Detail = true;
							}

							m_Parent.SetNotSelect( false );
							
							m_item_step = ITEM_STEP.END;
						}
					}
					break;
				case ITEM_STEP.DETAIL_IN:{
					PHASE state = IsDetail( true );
					if(state != PHASE.PLAYER_ITEM_WAIT)
					{
						m_item_step = ITEM_STEP.DETAIL;
					}
					break;
				}
				case ITEM_STEP.DETAIL:{
					PHASE state = IsDetail( true );
					if(state == PHASE.PLAYER_ITEM_WAIT){
						m_item_step = ITEM_STEP.ANIM;
					}
					break;
				}
				}
			}
			
			// The parent moves to PLAYER_ITEM_WAIT once this returns true.
			return m_item_step == ITEM_STEP.END;
		}
		
		public MenuStateResult.PHASE IsDetail( bool is_auto_detail = false ) {
			// The first item with an open detail decides the phase. A full detail hides the other
			// icons, and a dialog disables Detail on the others unless is_auto_detail.
			MenuStateResult.PHASE result = MenuStateResult.PHASE.PLAYER_ITEM_WAIT;
			
			for( int i = 0; i < m_Item.Length; i++ ) {
				if( m_Item[i].icon.IsDetailView(false) ) {
					//詳細表示終了の通信が走るためフェードしている最中はIsDetailをfalseにしない不具合対応
					result = MenuStateResult.PHASE.PLAYER_ITEM_DETAIL;
					break;
				}
				if( m_Item[i].icon.IsDetailDialogView() ){
					result = MenuStateResult.PHASE.PLAYER_ITEM_DETAIL_DIALOG;
					break;
				}
			}
			
			// Non-WAIT results only change the items not showing the detail.
			if( result != MenuStateResult.PHASE.PLAYER_ITEM_WAIT ){
				for( int i = 0; i < m_Item.Length; i++ ) {
					if( result == MenuStateResult.PHASE.PLAYER_ITEM_DETAIL ){
						if( !m_Item[i].icon.IsDetailView(false) && !m_Item[i].icon.IsDetailDialogView() ){
							m_Item[i].icon.SetRenderEnable(false);
						}
					}
					else if( result == MenuStateResult.PHASE.PLAYER_ITEM_DETAIL_DIALOG ){
						// 表示中以外は消さない
						if( !m_Item[i].icon.IsDetailView(false) && !m_Item[i].icon.IsDetailDialogView() && !is_auto_detail ){
							m_Item[i].icon.Detail = false;
						}
					}
				}
			}else {
				// A detail that is still fading, as counted by IsDetailView(true), keeps the
				// others from being re-enabled until it is gone.
				bool is_fade = false;
				for( int i = 0; i < m_Item.Length; i++ ) {
					if( m_Item[i].icon.IsDetailView(true) ) {
						//詳細表示中はフェードしていてもIsDetailを判定する。
						is_fade = true;
						break;
					}
				}
				if( is_fade ){
					for( int i = 0; i < m_Item.Length; i++ ) {
						// 戻ってくる時はない
						if( !m_Item[i].icon.IsDetailView(true) && !m_Item[i].icon.IsDetailDialogView() && !is_auto_detail ){
							m_Item[i].icon.Detail = false;
						}
					}
				}else {
					for( int i = 0; i < m_Item.Length; i++ ) {
						// Only items up to the reveal cursor are shown; after END the cursor
						// equals the item count, so all are shown.
						if( i <= m_item_index ) {
							m_Item[i].icon.SetRenderEnable(true);
						}
						
						if( !is_auto_detail ) {
							m_Item[i].icon.Detail = true;
						}
					}
				}
			}
			return result;
		}
		
		// 詳細中か
		public bool GetIsDetailNow( bool fade_is_detail = true ) {
			// True if any item shows a detail or dialog; by default a fading detail counts too.
			for( int i = 0; i < m_Item.Length; i++ ) {
				// 中身がDetail中ならTrue
				if( m_Item[i].icon.IsDetailView( fade_is_detail ) || m_Item[i].icon.IsDetailDialogView() ) {
					return true;
				}
			}
			return false;
		}
		
		// ゲームに状態を反映
		public void GetItemReflection() {
			// Only type 9 items store num, so only they add jewels here; this runs from the
			// PLAYER_ITEM_WAIT press.
			for( int i = 0; i < m_Item.Length; i++ ) {
				if( m_Item[i].icon.GetCharacterType() == 9) { // ジェム
					UserStatusManager.AddJewal(m_Item[i].num);
					StatusMenu.Instance.SetUpdateVisible();
				}
			}
		}
		
		// !!!スキップの処理
		public void SetUpdateItemComplete() {
			// Only the IN step is fast-forwarded; taps in ANIM just set the flag.
			if(!m_Complete) {
				switch( m_item_step ) {
				case ITEM_STEP.IN:
					CompleteItemIn();
					break;
				}
				
				// Set once, so later taps do nothing until ChangeGetItem resets it.
				m_Complete = true;
			}
		}
		
		// 獲得を進める
		private void CompleteItemIn(){
			// Starts the pop on every item after the current one; the IN loop then advances
			// through them as each reaches frame 10.
			if( m_item_index < m_Item.Length ) {
				for( int i = m_item_index+1; i < m_Item.Length; i++ ) {
					m_Item[i].anim.Play( 0,10, false );
				}
			}
		}
	}

	/////////////////
	// エボリューションの通知
	/////////////////
	private class EvolutionNotice
	{
		/// <summary>
		/// Modal notice with an OK button, built under the parent's root; Update reports done a few
		/// frames after the press.
		/// </summary>
		private MenuStateResult m_Parent;
		private GameObject m_Root;
		
		private bool m_IsSelect = false;
		
		private int m_Frame = 0;
		
		private MenuSprite 	m_Base;
		private MenuSprite 	m_Window;
		private MenuSprite 	m_Decide;
		
		private MenuText	m_Title;
		private MenuText	m_Confirm;
		
		public EvolutionNotice(MenuStateResult parent, GameObject root)
		{
			m_Parent = parent;
			m_Root = root;
			
			m_Root = new GameObject( "EvolutionNotice" );
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0,0,-90);
			
			m_Base = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Base.ChangeAnime( "ssa/Menu/StateTutorial/assets/menu_tut_btl_base_ssa",1 );
			m_Base.transform.parent = m_Root.transform;
			m_Base.transform.localPosition = new Vector3(0,0,0);

			m_Base.Play(0,5,false);
			
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Window.ChangeAnime( "ssa/Menu/StateTutorial/assets/menu_tut_syokaku_base_ssa",1 );
			m_Window.transform.parent = m_Root.transform;
			m_Window.transform.localPosition = new Vector3(0,0,-1);
		
			m_Decide = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Decide.ChangeAnime( "ssa/Dialog/assets/cmn_button_ok_ssa",1 );
			m_Decide.transform.parent = m_Root.transform;
			m_Decide.transform.localPosition = new Vector3(0,-410,-1);

			m_Decide.CreateCollision("EvolutionNoticeSelect");
			m_Decide.m_TouchBeganProc = StartTouchBeganProc;
			m_Decide.m_TouchEndedProc = DecideStartTouchEndedProc;
			
			m_Decide.Play( 0,9,false );
			
			m_Title = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
			m_Title.SetAnchor( TextAnchor.MiddleCenter );
			m_Title.ChangeFont( "font/Custom/font_typeA" );
			m_Title.SetText(StringTable.Instance.GetText("menu_tut_shoukaku_title"));
			m_Title.transform.localPosition = new Vector3( 0, 313, -1 );
			
			m_Confirm = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
			m_Confirm.SetAnchor( TextAnchor.MiddleCenter );
			m_Confirm.SetAlignment( TextAlignment.Center );
			m_Confirm.SetText(StringTable.Instance.GetText("menu_tut_shoukaku_text"));
			m_Confirm.transform.localPosition = new Vector3( 0, 235, -1 );
			
			m_IsSelect = false;
			
			m_Frame = 0;
		}
		
		// 更新
		public bool Update()
		{
			// Frames are counted only after OK, so the notice waits for the player.
			if(m_IsSelect)
			{
				m_Frame++;
			}
			
			// True from the sixth update after the press, which leaves time for the 13–19 release
			// frames.
			return (m_Frame > 5);
		}

		public void Destroy()
		{			
			if(m_Root != null){
				m_Root.gameObject.SetActive(false);
				GameObject.Destroy( m_Root );
				m_Root = null;
			}
		}
		
		// -------------------------------------------------
		// callback
		
		private void StartTouchBeganProc( MenuSpriteBase sprite )
		{
			MenuSprite temp_sprite = (MenuSprite)sprite;
			temp_sprite.Play( 10,13, false );
		}
		
		private void DecideStartTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			// Every release plays the release frames; only Ended counts as a choice.
			MenuSprite temp_sprite = (MenuSprite)sprite;
			temp_sprite.Play( 13,19, false );
			
			if( state == TouchScreen.TouchState.Ended )
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_IsSelect = true;
			}
		}
	}
	
	/// <summary>
	/// Reusable dialog for the result messages. Each In() sizes the window to the text's line count
	/// and slides it in. Update shows the text once the slide ends, waits for OK, slides out, and
	/// then returns true with the root deactivated.
	/// </summary>
	protected class MessageView
	{
		// -------------------------------------------------
		// define
		private const float MOVE_SEC = 0.015f;
		
		private enum SPRITE
		{
			WINDOW = 0,
			OK,
			
			NUM,
		}
		
		private enum STEP
		{
			NONE,
			IN,
			WAIT,
			OUT,
			END,
		}
		
		// -------------------------------------------------
		// val
		
		MenuStateResult m_Parent;
		
		private GameObject m_Root;

		private readonly ReadOnlyCollection<string> RES_PATH = new ReadOnlyCollection<string>(new string[] {
			"ssa/Dialog/assets/dialog_win_M_ssa",
			"ssa/Dialog/assets/cmn_button_ok_ssa",
		});
		private MenuSprite[]	m_Sprite;
		
		private MenuText	m_Text;
		
		private STEP m_State;
		
		private ColorPlate	m_Back;
		
		// -------------------------------------------------
		// private func
		
		public MessageView( MenuStateResult parent, GameObject root ) {
			m_Parent = parent;
			
			// Root
			m_Root = new GameObject( "MessageView" );
			m_Root.transform.parent = root.transform;
			// The root sits at z -600 and the dim plate at -599, like the bonus dialog.
			m_Root.transform.localPosition = new Vector3( 0, 0, -600 );
			
			
			// GameObject生成
			m_Sprite = new MenuSprite[(int)SPRITE.NUM];
			for( int i = 0; i < (int)SPRITE.NUM; i++ ) {
				m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite[i].ChangeAnime( RES_PATH[i], 0 );
				m_Sprite[i].transform.parent = m_Root.transform;
			}
		
			m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0,0, 0 );
			
			{
				m_Sprite[(int)SPRITE.OK].CreateCollision("result_message_dialog_ok");
				m_Sprite[(int)SPRITE.OK].m_TouchBeganProc = StartTouchBeganProc;
				m_Sprite[(int)SPRITE.OK].m_TouchEndedProc = DecideStartTouchEndedProc;
			}
			m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0,-150, 0 );
			m_Sprite[(int)SPRITE.OK].transform.localScale = new Vector3( 0.8f,0.8f, 1.0f );
			m_Sprite[(int)SPRITE.OK].Play( 0,9, false );
			
			Vector3 text_offset = new Vector3(0,0,0);
			
			m_Text = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
			m_Text.transform.localPosition = new Vector3(0,30,-1);
			m_Text.SetText(string.Empty );
			m_Text.SetAlignment( TextAlignment.Center );
			m_Text.SetAnchor( TextAnchor.MiddleCenter );
			m_Text.SetCharacterSize( 10.5f );
			m_Text.SetLineSpacing( 0.9f );
			m_Text.SetRenderEnable( false, false );

			// 背景
			Rect rect = new Rect(0,0,639,1136);
			
			m_Back = ColorPlate.Create( root, "ColorPlate" );
			m_Back.SetPosition( new Vector3(rect.x,rect.y,-599) );
			m_Back.SetSize( rect.width, rect.height );
			m_Back.SetColor( new Color(0.0f,0.0f,0.0f,0.7f) );
			m_Back.SetVisible( true );
			
			// Starts inactive; In() activates it for each message.
			m_Root.SetActive(false);
			
			m_State = STEP.NONE;
		}

		public void Destroy() {
			// 隠しつつ削除
			m_Back.gameObject.SetActive(false);
			GameObject.Destroy( m_Back.gameObject );
			m_Back = null;
			
			GameObject.Destroy( m_Root );
			m_Root = null;
		}
		
		public bool Update() {
			// Returns true only in END, once the slide-out finished and the root was deactivated.
			bool result = false;
			
			switch(m_State) {
			case( STEP.IN ):
			{
				// The text stays hidden until the slide-in has finished.
				if( m_Parent.IsFade() ) { break; }

				m_Text.SetRenderEnable( true, false );

				m_State = STEP.WAIT;
				break;
			}
			case( STEP.WAIT ):
				// 決定待ち
				break;
			case( STEP.OUT ):
				// 隠しつつ削除
				m_Back.SetVisible(false);
				
				// OUT hides the plate and slides the window left, and END waits for that slide.
				m_Parent.ListItemOut( m_Root, 0, DIR.LEFT, MOVE_SEC, false, false, false, -1 );
				m_State = STEP.END;
				break;
			case( STEP.END ):
				// Deactivating the root lets the next In() reuse the same objects.
				if( !m_Parent.IsFade() ) {
					m_Root.SetActive( false );
					result = true;
				}
				break;
			}
			
			return result;
		}
		
		// 開始
		public void In( string str )
		{
			// Splitting on '\n' counts lines: "a\nb\nc" gives 3 and the small window, 4–5 lines
			// use the S2 window, and 6 or more the M window. A trailing newline counts as one more
			// line.
			int line = str.Split(new char[] { '\n' }).Length;
			if(line < 4)
			{
				m_Sprite[(int)SPRITE.WINDOW].ChangeAnime( "ssa/Dialog/assets/dialog_win_S_ssa", 1 );
				m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0, -70, 0 );
				m_Text.transform.localPosition = new Vector3( 0, 40, -10 );
			}
			else if(line < 6)
			{
				m_Sprite[(int)SPRITE.WINDOW].ChangeAnime( "ssa/Dialog/assets/dialog_win_S2_ssa", 1 );
				m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0, -100, 0 );
				m_Text.transform.localPosition = new Vector3( 0, 45, -10 );
			}
			else
			{
				m_Sprite[(int)SPRITE.WINDOW].ChangeAnime( "ssa/Dialog/assets/dialog_win_M_ssa", 1 );
				m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0, -150, 0 );
				m_Text.transform.localPosition = new Vector3( 0, 35, -10 );
			}
			
			m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0, 0, 0 );
			
			// OUT hid the plate, so each In() shows it again.
			m_Root.SetActive( true );
			m_Back.SetVisible(true);
			
			m_Text.SetText(str);
			// Set hidden again so a reused view never shows the new text before the slide-in ends.
			m_Text.SetRenderEnable( false, false );

			m_Parent.ListItemIn( m_Root, 0, DIR.RIGHT, MOVE_SEC, false, false, -1 );
			m_State = STEP.IN;
		}
		
		private void StartTouchBeganProc( MenuSpriteBase sprite ){
			// Button feedback and the OK choice work only in WAIT.
			if( m_State == STEP.WAIT ){
				MenuSprite temp_sprite = (MenuSprite)sprite;
				temp_sprite.Play( 10,13, false );
			}
		}
		
		private void DecideStartTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ){
				if( m_State == STEP.WAIT ){
				MenuSprite temp_sprite = (MenuSprite)sprite;
				temp_sprite.Play( 13,19, false );

				if( state == TouchScreen.TouchState.Ended ) {
					if( m_State == STEP.WAIT ) {
						SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						m_State = STEP.OUT;
					}
				}
			}
		}
	}
}
