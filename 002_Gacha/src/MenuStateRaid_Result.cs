/*
 * Runs the raid battle result screen as a phase machine that advances one step per frame. Init
 * picks how to get the finish response: the stored auto-battle reply, a resumed result save, or a
 * new request to the server. Update then walks PHASE_RAID from the fade-in through the result
 * messages, the boss HP gauge, the score bonuses, the player rank and items, and the unit
 * experience, and finally leaves the state. SetResult parses the response into reward fields,
 * score-bonus tiers and boss data before InitSprite builds the result views, because those views
 * read these parent fields while they are built. A single next button moves the current step on or
 * skips it, and TouchEnableCheck decides when it is allowed. When the finish request fails with a
 * maintenance, session or revision error code, the battle inputs go to RaidBattleSave and Init
 * restores them on a later visit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using LitJson;

/// <summary>
/// Fills and drives base-class members such as m_ResultInfo, m_ItemList, m_PlayerResult,
/// m_UnitResult and m_ResultMessageList from the parsed response. The nested views read the private
/// fields below through m_Parent.
/// </summary>
public class MenuStateRaid_Result : MenuStateResult {
    // Sprites and texts of the result frame, in the slots of MenuStateResult.SPRITE_BASE/TEXT_BASE.
    private enum SPRITEBASE {
        WINDOW = 0,
        FONTBASE,
        NEXT,
        NUM,
    }
    /// <summary>
    /// NUM sizes m_TextBaseArray and bounds its creation loop, so any new text index must go before
    /// NUM.
    /// </summary>
    private enum TEXTBASE {
        MESSAGE = 0,
        BOSSNAME,
        NUM,
    }
    // Frames of the next button: idle 0-9, pressed 10-13, released 13-19.
    private enum BUTTON_ANIM {
        /// <summary>
        /// DOWN_E and UP_S share frame 13, so a release starts exactly where the press ends. The
        /// three bonus popup classes below reuse these frame numbers for their OK buttons.
        /// </summary>
        NONE = 9,
        DOWN_S = 10,
        DOWN_E = 13,
        UP_S = 13,
        UP_E = 19,
    }

    /// <summary>
    /// Holds the phase that IN moves to once its wait ends; InitSprite sets it, so IN must not run
    /// before SetResult has called InitSprite.
    /// </summary>
    private PHASE_RAID m_StartPhaseRaid;
    /// <summary>
    /// Created in InitSprite and set to null after Destroy, so later phases and TouchEnableCheck
    /// can test which view is still alive.
    /// </summary>
    private BossDamageView m_BossDamageView;
    /// <summary>
    /// Created hidden in InitSprite and activated when the boss view finishes; later phases null it
    /// after destroying it.
    /// </summary>
    private ScoreGetView m_ScoreGetView;
    /// <summary>
    /// Defeat flag sent with the finish request; only the non-auto branch of Init sets it, because
    /// only CONNECT_MISSION sends it.
    /// </summary>
    private bool m_IsBossDead;
    /// <summary>
    /// Set by SetResult whenever the response carries a final-attack reward block, whatever that
    /// block contains.
    /// </summary>
    private bool m_WinBonusFlg;
    /// <summary>
    /// SetResult clears this flag when there is no exp, money or item to show, and PLAYER_UP_CHECK
    /// then skips the player step.
    /// </summary>
    private bool m_PlayerExpFlg;
    /// <summary>
    /// SetResult clears this when pilot exp is zero or less, and EXP_UP_CHECK then goes straight to
    /// NEXT.
    /// </summary>
    private bool m_PilotExpFlg;
    /// <summary>
    /// Comes from is_update_assist_ranking and defaults to true. It gates the ranking merge in
    /// BossDamageView and the extra report text in WinBonus.
    /// </summary>
    private bool m_IsReportUpdate;

    /// <summary>
    /// Per-entry copy of BattleManager.DamageToRaidList and its sum; LoadBattleData may later
    /// replace the sum with a saved value.
    /// </summary>
    private int[] m_DamageList;
    private int m_TotalDamage;
    /// <summary>
    /// Boss status parsed from RaidBossStatusData. The boss name text and BossDamageView read it,
    /// so it must be set before InitSprite runs.
    /// </summary>
    private RaidStatusManager.BossData m_RaidBossData;

    /// <summary>
    /// Raw reward blocks kept after parsing so ScoreGetView.GetRewardScoreInfo can parse each again
    /// for its score part. Any of them is null when the response lacks it.
    /// </summary>
    private JsonData m_BtlRewardJson;
    private JsonData m_DmgRewardJson;
    private JsonData m_WinRewardJson;
    private JsonData m_BtlFinishDataJson;
    /// <summary>
    /// Score-bonus tiers, one for each distinct need point, sorted by need point from lowest. Both
    /// views index into it when they are built, so it must hold at least one tier by then.
    /// </summary>
    private List<MenuStateRaid_ScoreBonusList.ScoreBonusData> m_ScoreBonusList = new List<MenuStateRaid_ScoreBonusList.ScoreBonusData>();

    /// <summary>
    /// The numeric order matters. TouchEnableCheck blocks every value from NEXT (21) upward, and
    /// AUTO_BATTLE (20) lies below NEXT.
    /// </summary>
    private enum PHASE_RAID {
        CONNECT_MISSION = 0 ,
        RESUME_RESULT ,
        IN_START ,
        IN ,
        MESSAGE_VIEW_SETUP ,
        MESSAGE_VIEW ,
        BOSS_DAMAGE ,
        SCORE_GET_SETUP ,
        SCORE_GET ,
        PLAYER_UP_CHECK ,
        PLAYER_UP_WAIT ,
        PLAYER_WAIT ,
        PLAYER_ITEM_GET_CHECK ,
        PLAYER_ITEM_GET_WAIT ,
        PLAYER_ITEM_WAIT ,
        PLAYER_ITEM_DETAIL ,
        PLAYER_ITEM_DETAIL_DIALOG ,
        EXP_UP_CHECK ,
        EXP_UP_WAIT ,
        EXP_WAIT ,
        AUTO_BATTLE ,
        NEXT ,
        OUT ,
        END = 99
    };

    /// <summary>
    /// Hides and disables the circle menu for the whole result screen; the OUT phase enables it
    /// again when the state ends.
    /// </summary>
    public MenuStateRaid_Result( MenuSceneMain parent ) : base( parent ) {
        CircleMenu.Instance.SetVisible( false );
        CircleMenu.Instance.SetEnable( false );
    }
    ~MenuStateRaid_Result() {
    }
    public override void Init() {
        // Root object that owns every sprite and view of this state; Destroy removes it.
        m_Root = new GameObject( "State_Result" );
        m_Root.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

        // ステータス表示更新
        SingletonMonoBehaviour< StatusMenu >.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
        SingletonMonoBehaviour< StatusMenu >.Instance.SetTitleID( StatusMenu.TITLE_ID.RESULT );

        // メニュー戻るボタン表示設定
        m_ParentScene.SetReturnObjRenderEnable( false );

        // InitData must run before LoadBattleData, which overwrites m_TotalDamage with the saved
        // sum; in the other order the saved damage would be replaced by the live list.
        InitData();

        if ( RaidBattleSave.IsEnableRaidBattleSaveData() ) {
            LoadBattleData();
        }

        // 自動/手動/バトル終了データ有りから通信を開始するか
        BattleSetting.instance.m_ResultVia = true;
        // Cleared so that ParseMissionEndResponse in OUT does nothing unless SetResult stores a
        // response during this visit.
        m_MissionEndResponse = null;
        m_IsLvMax = false;
        m_ParentScene.MenuFadeOut( 0.0f, 0.0f );
        // ユニットのメッセージ番号を最初に０に戻す
        m_ResultMessageListIdx = 0;

        // Auto battle parses its stored reply and never sends the finish request. Otherwise a
        // saved result is resumed before any new request is tried.
        if ( BattleSetting.instance.m_IsAutoBattle ) {
            // スキップAUTO
            SetPhase( (int)PHASE_RAID.AUTO_BATTLE );
        }
        else {
            // 前回終了データ有り？
            if ( ResultSave.IsEnableResultSaveData() ) {
                SetPhase( (int)PHASE_RAID.RESUME_RESULT );
            }
            else {
                SetPhase( (int)PHASE_RAID.CONNECT_MISSION );
            }
            m_IsBossDead = BattleSetting.instance.m_MissionResult == BattleSetting.MISSION_RESULT.WIN;
        }

        // Defaults only; SetResult sets all three again once a response is parsed.
        m_WinBonusFlg = false;
        m_PlayerExpFlg = true;
        m_PilotExpFlg = true;

        SoundPlayer.GetInstance().playBGM( Sound.BGM.BGM_014, true );
    }
    /// <summary>
    /// Called once per frame. Each case either waits on a view, a fade or a timer, or moves on with
    /// SetPhase. Work under IsInitPhase is the setup done on entering a phase.
    /// </summary>
    public override void Update() {
        switch ( (PHASE_RAID)GetPhase() ) {
        // 最新のミッションデータのリクエストと解析
        case PHASE_RAID.CONNECT_MISSION:
            // Sends the request only on entering the phase. The callback then either reaches
            // SetResult, which moves on to IN_START, or sets CONNECT_MISSION again after a retry
            // dialog.
            if ( IsInitPhase() ) {
                ConnectingRaidBattleEnd();
            }
            break;

        // サーバーから最新のミッションデータを取ってこれなかったのでセーブデータから復帰
        case PHASE_RAID.RESUME_RESULT:
            // SetResult ends by setting IN_START, so this case and AUTO_BATTLE parse their
            // response only once.
            LoadResultSaveData();
            // Rebuilds the JSON from the saved response text and treats it like a fresh server
            // reply, passing save as false so nothing is written back.
            LitJson.JsonData resumeJson = JsonDataExtensions.ToObject( ResultSave.s_ResultSaveData.mission_end_response );
            SetResult( resumeJson, ResultSave.s_ResultSaveData.mission_end_response, false );
            break;

        // 自動戦闘の結果解析
        case PHASE_RAID.AUTO_BATTLE:
            // Auto battle already holds the finish response in
            // RaidStatusManager.Battle.m_AutoBtlResponse, so no request is sent.
            LitJson.JsonData autoJson = JsonDataExtensions.ToObject( RaidStatusManager.Battle.m_AutoBtlResponse );
            SetResult( autoJson, RaidStatusManager.Battle.m_AutoBtlResponse, false );
            break;

        case PHASE_RAID.IN_START:
            m_ParentScene.MenuFadeIn( 0.2f, 0.0f );
            SetPhase( (int)PHASE_RAID.IN );
            break;

        case PHASE_RAID.IN:
            // Waits StateChangeSec after the fade-in starts, then enters the phase that InitSprite
            // chose.
            if ( GetPhaseSec() > StateChangeSec ) {
                SetPhase( (int)m_StartPhaseRaid );
            }
            break;

        case PHASE_RAID.MESSAGE_VIEW_SETUP:
            if ( IsInitPhase() ) {
                // Shows each parsed result message in turn, starting from the index that Init
                // reset to 0. With an empty list no MessageView is created and the flow goes
                // straight to BOSS_DAMAGE.
                if ( m_ResultMessageListIdx < m_ResultMessageList.Count ) {
                    if ( m_MessageView == null ) {
                        // メッセージ
                        m_MessageView = new MessageView( this , m_Root );
                    }
                    SetPhase( (int)PHASE_RAID.MESSAGE_VIEW );
                }
                else {
                    if ( m_MessageView != null ) {
                        m_MessageView.Destroy();
                        m_MessageView = null;
                    }
                    SetPhase( (int)PHASE_RAID.BOSS_DAMAGE );
                }
            }
            break;

        case PHASE_RAID.MESSAGE_VIEW:
            if ( IsInitPhase() ) {
                // Starts the current message once on entry. When MessageView.Update returns true,
                // the index moves on and MESSAGE_VIEW_SETUP picks the next message or ends the
                // loop.
                m_MessageView.In( m_ResultMessageList[ m_ResultMessageListIdx ] );
            }
            if ( m_MessageView.Update() ) {
                m_ResultMessageListIdx++;
                SetPhase( (int)PHASE_RAID.MESSAGE_VIEW_SETUP );
            }
            break;

        case PHASE_RAID.BOSS_DAMAGE:
            // When the gauge view finishes, it slides out to the left while the score view, hidden
            // since InitSprite, is activated and slides in from the right.
            if ( m_BossDamageView.Update() ) {
                SetPhase( (int)PHASE_RAID.SCORE_GET_SETUP );
                ListItemOut( m_BossDamageView.GetRoot() , 0 , DIR.LEFT , 0.013f );
                m_ScoreGetView.GetRoot().SetActive( true );
                ListItemIn( m_ScoreGetView.GetRoot() , 0 , DIR.RIGHT , 0.014f );
            }
            break;
        case PHASE_RAID.SCORE_GET_SETUP:
            {
                // Waits for the slides started in BOSS_DAMAGE to end before destroying the boss
                // view and its skip rect.
                if ( IsFade() ) {
                    break;
                }
                m_BossDamageView.Destroy();
                m_BossDamageView = null;
                SetPhase( (int)PHASE_RAID.SCORE_GET );
            }
            break;

        case PHASE_RAID.SCORE_GET:
            // ScoreGetView.Update returns true only after its Wait state receives the next button.
            if ( m_ScoreGetView.Update() ) {
                SetPhase( (int)PHASE_RAID.PLAYER_UP_CHECK );
            }
            break;

        // ユーザーランク
        case PHASE_RAID.PLAYER_UP_CHECK:
            // With nothing to show (no player exp, money or items), goes straight to the unit
            // step. Otherwise it slides out whichever earlier view still exists and activates the
            // player result, sliding it in.
            if ( IsInitPhase() ) {
                if ( m_PlayerExpFlg == false ) {
                    SetPhase( (int)PHASE_RAID.EXP_UP_CHECK );
                }
                else {
                    if ( m_BossDamageView != null ) {
                        ListItemOut( m_BossDamageView.GetRoot() , 0 , DIR.LEFT , 0.013f );
                    }
                    else if ( m_ScoreGetView != null ) {
                        ListItemOut( m_ScoreGetView.GetRoot() , 0 , DIR.LEFT , 0.013f );
                    }

                    m_PlayerResult.GetRoot().SetActive( true );
                    ListItemIn( m_PlayerResult.GetRoot() , 0 , DIR.RIGHT , 0.014f );
                }
            }
            else {
                // On later frames, waits for the slides to end, then frees every earlier view so
                // only the player result remains.
                if ( IsFade() ) {
                    break;
                }
                if ( m_BossDamageView != null ) {
                    m_BossDamageView.Destroy();
                    m_BossDamageView = null;
                }
                if ( m_ScoreGetView != null ) {
                    m_ScoreGetView.Destroy();
                    m_ScoreGetView = null;
                }

                SetPhase( (int)PHASE_RAID.PLAYER_UP_WAIT );
            }
            break;
        case PHASE_RAID.PLAYER_UP_WAIT:
            // LevelUpUpdate returns true when its animation ends; the next button can hurry it
            // through SetUpdateLevelComplete.
            if ( m_PlayerResult.LevelUpUpdate() ) {
                SetPhase( (int)PHASE_RAID.PLAYER_WAIT );
            }
            break;
        case PHASE_RAID.PLAYER_ITEM_GET_CHECK:
            if ( IsInitPhase() ) {
                // Received items get their own reveal. With an empty m_ItemList the item step is
                // skipped and the unit step starts.
                if ( m_ItemList.Count > 0 ) {
                    // プレイヤー所持品取得于定表示開始
                    m_PlayerResult.ChangeGetItem();
                    SetPhase( (int)PHASE_RAID.PLAYER_ITEM_GET_WAIT );
                }
                else {
                    SetPhase( (int)PHASE_RAID.EXP_UP_CHECK );
                }
            }
            break;
        case PHASE_RAID.PLAYER_ITEM_GET_WAIT:
            if ( m_PlayerResult.GetItemUpdate() ) {
                SetPhase( (int)PHASE_RAID.PLAYER_ITEM_WAIT );
            }
            break;
        case PHASE_RAID.PLAYER_ITEM_WAIT:
            {
                // IsDetail reports whether an item detail or its dialog was opened. The next
                // button is hidden while the detail view is open so it cannot change the phase,
                // and shown again when the view returns to PLAYER_ITEM_WAIT.
                PHASE state = m_PlayerResult.IsDetail( false );
                if ( state == PHASE.PLAYER_ITEM_DETAIL ) {
                    m_SpriteBaseArray[(int)SPRITEBASE.NEXT].SetRenderEnable( false );
                    SetPhase( (int)PHASE_RAID.PLAYER_ITEM_DETAIL );
                }
                else if ( state == PHASE.PLAYER_ITEM_DETAIL_DIALOG ) {
                    SetPhase( (int)PHASE_RAID.PLAYER_ITEM_DETAIL_DIALOG );
                }
            }
            break;
        case PHASE_RAID.PLAYER_ITEM_DETAIL:
            {
                PHASE state = m_PlayerResult.IsDetail( false );
                if ( state == PHASE.PLAYER_ITEM_WAIT ) {
                    m_SpriteBaseArray[(int)SPRITEBASE.NEXT].SetRenderEnable( true );
                    SetPhase( (int)PHASE_RAID.PLAYER_ITEM_WAIT );
                }
            }
            break;
        case PHASE_RAID.PLAYER_ITEM_DETAIL_DIALOG:
            {
                // The dialog case leaves the next button as it is and only waits for the return to
                // PLAYER_ITEM_WAIT.
                PHASE state = m_PlayerResult.IsDetail( false );
                if ( state == PHASE.PLAYER_ITEM_WAIT ) {
                    SetPhase( (int)PHASE_RAID.PLAYER_ITEM_WAIT );
                }
            }
            break;

        // ユニット
        case PHASE_RAID.EXP_UP_CHECK:
            if ( IsInitPhase() ) {
                // Without pilot exp the unit step is skipped. Otherwise only the first view still
                // alive, checked in the order boss, score, player, slides out, and the unit result
                // slides in.
                if ( m_PilotExpFlg == false ) {
                    SetPhase( (int)PHASE_RAID.NEXT );
                }
                else {
                    if ( m_BossDamageView != null ) {
                        ListItemOut( m_BossDamageView.GetRoot() , 0 , DIR.LEFT , 0.013f );
                    }
                    else if ( m_ScoreGetView != null ) {
                        ListItemOut( m_ScoreGetView.GetRoot() , 0 , DIR.LEFT , 0.013f );
                    }
                    else if (m_PlayerResult != null ) {
                        ListItemOut( m_PlayerResult.GetRoot() , 0 , DIR.LEFT , 0.013f );
                    }
                    m_UnitResult.GetRoot().SetActive( true );
                    ListItemIn( m_UnitResult.GetRoot() , 0 , DIR.RIGHT , 0.014f );
                }
            }
            else {
                // After the slides end, every earlier view is destroyed, so the unit result is the
                // only child view left.
                if ( IsFade() ) {
                    break;
                }
                if ( m_BossDamageView != null ) {
                    m_BossDamageView.Destroy();
                    m_BossDamageView = null;
                }
                if ( m_ScoreGetView != null ) {
                    m_ScoreGetView.Destroy();
                    m_ScoreGetView = null;
                }
                if ( m_PlayerResult != null ) {
                    m_PlayerResult.Destroy();
                    m_PlayerResult = null;
                }

                SetPhase( (int)PHASE_RAID.EXP_UP_WAIT );
            }
            break;

        // 『ユニット経験値取得』更新
        case PHASE_RAID.EXP_UP_WAIT:
            // Both branches drive m_UnitResult.Update until it reports done; the entry branch
            // checks the pilot flag again first.
            if ( IsInitPhase() ) {
                if ( m_PilotExpFlg == false ) {
                    SetPhase( (int)PHASE_RAID.NEXT );
                }
                else {
                    if ( m_UnitResult.Update() ) {
                        SetPhase( (int)PHASE_RAID.EXP_WAIT );
                    }
                }
            }
            else {
                if ( m_UnitResult.Update() ) {
                    SetPhase( (int)PHASE_RAID.EXP_WAIT );
                }
            }
            break;

        case PHASE_RAID.NEXT:
            // Deletes the resume save because the result has been shown in full. StateOut switches
            // to OUT at once, so this case runs for one frame only.
            ResultSave.Delete();
            ReqChangeState( MenuSceneMain.MenuState.Raid_Top );
            StateOut();
            break;

        case PHASE_RAID.OUT:
            // After StateChangeSec of fade-out, marks the state finished and sets END so this runs
            // only once. Only now is the stored response passed to
            // ConnectRaidBattleFinish.ParseJson; then the battle settings are cleared and the
            // circle menu is enabled again.
            if ( GetPhaseSec() > StateChangeSec ) {
                SetFinishState( true );
                SetPhase( (int)PHASE_RAID.END );
                ParseMissionEndResponse();
                BattleSetting.instance.Clear();
                CircleMenu.Instance.SetEnable( true );
            }
            break;
        default:
            break;
        }
    }
    /// <summary>
    /// Fades the BGM and the menu out together and moves to OUT, whose wait lets the fade finish.
    /// Callers set the target state with ReqChangeState before calling this.
    /// </summary>
    public override void StateOut() {
        SingletonMonoBehaviour< SoundPlayer >.Instance.SetBGMFade( 0.0f , 0.5f );
        m_ParentScene.MenuFadeOut( 0.2f , 0.0f );
        SetPhase( (int)PHASE_RAID.OUT );
    }
    /// <summary>
    /// Frees each child view that is still alive, then the root. The boss and score views also
    /// remove their skip rects from TouchCollisionManager, which destroying the root alone would
    /// not do.
    /// </summary>
    public override void Destroy() {
        if ( m_BossDamageView != null ) {
            m_BossDamageView.Destroy();
            m_BossDamageView = null;
        }

        if ( m_ScoreGetView != null ) {
            m_ScoreGetView.Destroy();
            m_ScoreGetView = null;
        }

        if ( m_PlayerResult != null ) {
            m_PlayerResult.Destroy();
            m_PlayerResult = null;
        }
        if ( m_UnitResult != null ) {
            m_UnitResult.Destroy();
            m_UnitResult = null;
        }

        GameObject.Destroy( m_Root );
        m_Root = null;
    }

    // 変数をデータに入れる
    private void InitData() {
        int size = BattleManager.DamageToRaidList.Length;
        m_TotalDamage = 0;
        m_DamageList = new int[size];
        for ( int i = 0 ; i < size ; i++ ) {
            m_DamageList[i] = BattleManager.DamageToRaidList[i];
            m_TotalDamage += m_DamageList[i];
        }
        
        m_ResultInfo = new ResultInfo();
    }
    
    // 画面作成
    private void InitSprite() {
        // Creates one sprite per SPRITEBASE index from BASE_RES_PATH, each parented to m_Root.
        m_SpriteBaseArray = new MenuSprite[ (int)SPRITEBASE.NUM ];
        for ( int i = 0 ; i < (int)SPRITEBASE.NUM ; ++i ) {
            m_SpriteBaseArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_SpriteBaseArray[i].ChangeAnime( BASE_RES_PATH[i] , 1 );
            m_SpriteBaseArray[i].transform.parent = m_Root.transform;
        }
        m_SpriteBaseArray[(int)SPRITEBASE.WINDOW].transform.localPosition = new Vector3( 0.0f , 370.0f , 0.0f );
        m_SpriteBaseArray[(int)SPRITEBASE.FONTBASE].transform.localPosition = new Vector3( 20.0f , 280.0f , 0.0f );
        m_SpriteBaseArray[(int)SPRITEBASE.FONTBASE].transform.localScale = new Vector3( 0.95f , 0.95f , 1.0f );
        // Keeps the font base on frame 0 instead of playing it when created.
        m_SpriteBaseArray[(int)SPRITEBASE.FONTBASE].SetPlayAtStart( false );
        m_SpriteBaseArray[(int)SPRITEBASE.FONTBASE].Stop( 0 );
        // The next button gets a named collision and both touch handlers, and starts on the idle
        // frames 0 to NONE.
        m_SpriteBaseArray[(int)SPRITEBASE.NEXT].CreateCollision( "NextSelect" );
        m_SpriteBaseArray[(int)SPRITEBASE.NEXT].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.StartTouchBeganProc );
        m_SpriteBaseArray[(int)SPRITEBASE.NEXT].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.DecideStartTouchEndedProc );
        m_SpriteBaseArray[(int)SPRITEBASE.NEXT].transform.localPosition = new Vector3( 0.0f , -330.0f , 0.0f );
        m_SpriteBaseArray[(int)SPRITEBASE.NEXT].Play( 0 , ( int )BUTTON_ANIM.NONE , false );

        m_TextBaseArray = new MenuText[ (int)TEXTBASE.NUM ];
        for ( int i = 0 ; i < (int)TEXTBASE.NUM ; ++i ) {
            m_TextBaseArray[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            m_TextBaseArray[i].SetAnchor( TextAnchor.UpperCenter );
        }
        m_TextBaseArray[(int)TEXTBASE.MESSAGE].SetText( StringTable.Instance.GetText( "raid_result_title_text" ) );
        // The boss name and level come from m_RaidBossData, so RaidBossStatusData must be parsed
        // before this runs.
        m_TextBaseArray[(int)TEXTBASE.BOSSNAME].SetText( m_RaidBossData.m_Name + " Lv." + m_RaidBossData.m_Lv );
        m_TextBaseArray[(int)TEXTBASE.BOSSNAME].SetAnchor( TextAnchor.MiddleLeft );
        m_TextBaseArray[(int)TEXTBASE.BOSSNAME].ChangeFont("font/Custom/font_typeB");
        m_TextBaseArray[(int)TEXTBASE.BOSSNAME].SetCharacterSize( 9.0f );
        m_TextBaseArray[(int)TEXTBASE.MESSAGE].transform.localPosition = new Vector3( 0.0f , 385.0f , -1.0f );
        m_TextBaseArray[(int)TEXTBASE.BOSSNAME].transform.localPosition = new Vector3( -210.0f , 295.0f , -1.0f);

        // ユーザーランク
        m_PlayerResult = new PlayerResult( this , m_Root , m_ResultInfo.player_money , m_ResultInfo.player_exp);
        m_PlayerResult.GetRoot().SetActive( false );

        // ユニット
        m_UnitResult = new UnitResult( this , m_Root , new Vector3( 0.0f , 0.0f , 0.0f ) , m_ResultInfo.pilot_exp );
        m_UnitResult.GetRoot().SetActive( false );

        // The boss view stays active and runs first. The score view stays hidden until BOSS_DAMAGE
        // ends.
        m_BossDamageView = new BossDamageView(this , m_Root , m_TotalDamage);
        m_ScoreGetView = new ScoreGetView( this , m_Root , m_TotalDamage );
        m_ScoreGetView.GetRoot().SetActive( false );

        // The IN phase reads this value, so the message loop comes first after the fade-in.
        m_StartPhaseRaid = PHASE_RAID.MESSAGE_VIEW_SETUP;

        // ミッション終了したら更新してくれる
        CircleMenu.Instance.SetEnable( false );
    }
    // 「次へ」ボタンタッチ開始
    private void StartTouchBeganProc( MenuSpriteBase sprite ) {
        MenuSprite thisSprite = (MenuSprite)sprite;
        if ( TouchEnableCheck() == true ) {
            // ボタンのアニメーションものまね
            thisSprite.Play( (int)BUTTON_ANIM.DOWN_S , (int)BUTTON_ANIM.DOWN_E , false );
        }
    }
    // 「次へ」ボタンタッチ終了
    private void DecideStartTouchEndedProc( MenuSpriteBase sprite , TouchScreen.TouchState state ) {
        MenuSprite thisSprite = (MenuSprite)sprite;
        if ( TouchEnableCheck() == false) {
            float nowFrame = thisSprite.GetFrame();
            // A press counts as still animating while the sprite plays and its frame lies between
            // DOWN_S and DOWN_E, 10 to 13.
            if ( thisSprite.IsAnimPlaying() == true && nowFrame >= (int)BUTTON_ANIM.DOWN_S && nowFrame <= (int)BUTTON_ANIM.DOWN_E ) {
                thisSprite.Play( (int)BUTTON_ANIM.UP_S , (int)BUTTON_ANIM.UP_E , false );
            }
            return;
        }
        else {
            thisSprite.Play( (int)BUTTON_ANIM.DOWN_E , (int)BUTTON_ANIM.UP_E , false );
        }

        if ( state == TouchScreen.TouchState.Ended ) {
            SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
            // In the waiting phases a tap moves the phase on. In the animated phases it asks the
            // running view to finish, and that view's own Update then moves the phase on.
            switch ( (PHASE_RAID)GetPhase() ) {
            case PHASE_RAID.PLAYER_UP_WAIT:
                m_PlayerResult.SetUpdateLevelComplete();
                break;
            case PHASE_RAID.PLAYER_WAIT:
                SetPhase( (int)PHASE_RAID.PLAYER_ITEM_GET_CHECK );
                break;
            case PHASE_RAID.PLAYER_ITEM_GET_WAIT:
                m_PlayerResult.SetUpdateItemComplete();
                break;
            case PHASE_RAID.PLAYER_ITEM_WAIT:
                SetPhase( (int)PHASE_RAID.EXP_UP_CHECK );
                break;
            case PHASE_RAID.EXP_UP_WAIT:
                m_UnitResult.SetUpdateComplete();
                break;
            case PHASE_RAID.EXP_WAIT:
                SetPhase( (int)PHASE_RAID.NEXT );
                break;
            // SkipState on the boss view finishes the gauge while it runs, and queues GoNext once
            // the view waits.
            case PHASE_RAID.BOSS_DAMAGE:
                if ( m_BossDamageView != null ) {
                    m_BossDamageView.SkipState();
                }
                break;
            case PHASE_RAID.SCORE_GET:
                if ( m_ScoreGetView != null ) {
                    m_ScoreGetView.SkipState();
                }
                break;
            }
        }
    }
    // タッチ出来るか
    private bool TouchEnableCheck() {
        // Starts as allowed, and each check below can only clear it. The setup and check phases
        // block input because views are swapped in those frames.
        bool bRet = true;
        PHASE_RAID thisPhase = (PHASE_RAID)GetPhase();
        if ( thisPhase == PHASE_RAID.PLAYER_UP_CHECK || thisPhase == PHASE_RAID.EXP_UP_CHECK ||
                thisPhase == PHASE_RAID.SCORE_GET_SETUP ||
                thisPhase == PHASE_RAID.MESSAGE_VIEW_SETUP) {
            bRet = false;
        }
        // 『ユーザー経験値取得』更新中に「次へ」を押させるか
        if ( m_PlayerResult != null && m_PlayerResult.GetRoot().activeSelf == true ) {
            PlayerResult.TYPE resultType = m_PlayerResult.GetResultType();
            if ( resultType == PlayerResult.TYPE.LEVEL_UP ) {
                if ( thisPhase == PHASE_RAID.PLAYER_UP_WAIT && m_PlayerResult.GetComplete() == true ) {
                    bRet = false;
                }
            }
            else {
                PlayerResult.ITEM_STEP step = m_PlayerResult.GetItemStep();
                if ( step != PlayerResult.ITEM_STEP.NONE && step != PlayerResult.ITEM_STEP.END ) {
                    bRet = false;
                }
                else if ( m_PlayerResult.GetIsDetailNow( true ) == true ) {
                    bRet = false;
                }
            }
        }
        if ( m_UnitResult != null ) {
            // A finished unit animation in EXP_UP_WAIT also closes input until Update moves on to
            // EXP_WAIT.
            if ( m_UnitResult.GetComplete() == true && thisPhase == PHASE_RAID.EXP_UP_WAIT) {
                bRet = false;
            }
        }
        // Compares the raw phase number, so NEXT, OUT and END (99) all block.
        if ( GetPhase() >= (int)( PHASE_RAID.NEXT ) ) {
            bRet = false;
        }
        // The boss and score views accept the button only in their Wait state, which
        // IsNextBtnEnable reports.
        if ( thisPhase == PHASE_RAID.BOSS_DAMAGE ) {
            if ( m_BossDamageView != null && m_BossDamageView.GetRoot().activeSelf == true && m_BossDamageView.IsNextBtnEnable() == false ) {
                bRet = false;
            }
        }
        if ( thisPhase == PHASE_RAID.SCORE_GET ) {
            if ( m_ScoreGetView != null && m_ScoreGetView.GetRoot().activeSelf == true && m_ScoreGetView.IsNextBtnEnable() == false ) {
                bRet = false;
            }
        }

        return bRet;
    }

    // サーバーから結果取得
    // ミッション終了リクエスト送信
    private void ConnectingRaidBattleEnd() {
        // Sends the mission id, total damage, defeat flag, item group ids and beaten enemy ids,
        // and shows the connecting indicator until the callback runs. The callback picks the next
        // step from the result flag and the error code.
        int dmg = m_TotalDamage;
        m_ParentScene.SetActiveConnecting( true );
        new ConnectRaidBattleFinish( m_ParentScene , BattleSetting.instance.m_MissionId ,
                                     dmg , m_IsBossDead , BattleManager.GetItemGroupIdList , BattleManager.BeatEnemyIdList ,
            ( ConnectBase connect , ResponseData response ) => {
                m_ParentScene.SetActiveConnecting( false );

                // On success the raid save is no longer needed. A reply whose data does not parse
                // into JSON gets a retry dialog that returns to CONNECT_MISSION.
                if ( response.result == true ) {
                    // ミッション中のセーブデータを消去
                    RaidBattleSave.Delete();

                    LitJson.JsonData showJson = JsonDataExtensions.ToObject( response.data );
                    if ( showJson != null && showJson.GetJsonType() != LitJson.JsonType.None ) {
                        SetResult( showJson , response.data , false );
                    }
                    else {
                        // エラー
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Retry , ( bool isYes ) => {
                            // リトライ
                            SetPhase( (int)PHASE_RAID.CONNECT_MISSION );
                        } , 0 );
                    }
                }
                else {
                    // For the room-not-found error code, both saves are deleted and the OK dialog
                    // sends the player to Home, leaving through StateOut.
                    if ( response.error_code == "152_RAID_ROOM_DATA_NOT_FOUND" ) {
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.DispMessageDialog( response.error + "\n" + StringTable.Instance.GetText( "return_menu" ) , MenuMessageDialog.Type.Ok , ( bool isYes ) => {
                            // OK
                            RaidBattleSave.Delete();
                            ResultSave.Delete();
                            ReqChangeState( MenuSceneMain.MenuState.Home );
                            StateOut();
                        } , 0 );

                    }
                    else {
                        //ネット接続はできたが、サーバーとの通信について何かしらの問題が発生した
                        if ( ResponseData.IsMaintenanceError( response.error_code ) ||
                             response.error_code == "7_APPLICATION_ID_IS_INVALID" ||
                             response.error_code == "11_SESSION_EXPIRE" ||
                             response.error_code == "119_APP_REVISION_ERROR" ) {
                            // メンテナンス かセッションエラー
                            SaveBattleData();
                            // SaveBattleData just above keeps the battle inputs so that Init can
                            // restore them through LoadBattleData on a later visit; this callback
                            // changes no phase for these error codes.
                            BattleSave.Delete();
                        }
                        else {
                            // Any other error offers a retry that goes back to CONNECT_MISSION and
                            // sends the same request again.
                            m_ParentScene.GetMenuMessageDialog().PlaySE();
                            m_ParentScene.DispMessageDialog( response.error , MenuMessageDialog.Type.Retry , ( bool isYes ) => {
                                // リトライ
                                SetPhase( (int)PHASE_RAID.CONNECT_MISSION );
                            } , 0 );
                        }
                    }
                }
            }
        );
    }

    // 結果解析
    private void SetResult( JsonData json , string response_data , bool save ) {
        // Parses one finish response, builds the result views and starts the fade-in. Every call
        // in this class passes save as false.
        m_MissionEndResponse = json;
        JsonData missionData = null;

        // Defaults to true and turns false only when RaidBattleFinishData carries
        // is_update_assist_ranking with a false value. bool.Parse accepts True or False in any
        // letter case and throws FormatException on any other text.
        m_IsReportUpdate = true;
        JsonData btlFinData = JsonDataExtensions.GetField( json , "RaidBattleFinishData" );
        if ( btlFinData != null ) {
            missionData = JsonDataExtensions.GetField( btlFinData , "is_update_assist_ranking" );
            if ( missionData != null ) {
                m_IsReportUpdate = bool.Parse( missionData.ToString() );
            }
        }

        // The battle, damage and final-attack reward blocks go to ParseItemData in that order,
        // with the same m_ResultInfo and m_ItemList, so their items end up in one list.
        m_BtlRewardJson = JsonDataExtensions.GetField( json , "RaidBattleRewardData" );
        ParseItemData( m_BtlRewardJson , m_ResultInfo , m_ItemList );
        m_DmgRewardJson = JsonDataExtensions.GetField( json , "RaidBattleDamageRewardData" );
        ParseItemData( m_DmgRewardJson , m_ResultInfo , m_ItemList );

        m_WinBonusFlg = false;
        // The win bonus flag depends only on whether the final-attack block exists, not on what it
        // contains.
        m_WinRewardJson = JsonDataExtensions.GetField( json , "RaidBossFinalAttackRewardData" );
        if ( m_WinRewardJson != null ) {
            m_WinBonusFlg = true;
        }
        ParseItemData( m_WinRewardJson , m_ResultInfo , m_ItemList );

        // The received and the next score-bonus lists are merged into one tier list, grouped by
        // need point and sorted by need point from lowest.
        m_ScoreBonusList.Clear();
        JsonData scoreBonusData = JsonDataExtensions.GetField( json , "ReceiveRaidScoreBonusListData" );
        ParseScoreBonus( scoreBonusData );
        scoreBonusData = JsonDataExtensions.GetField( json , "NextRaidScoreBonusListData" );
        ParseScoreBonus( scoreBonusData );
        m_ScoreBonusList.Sort( ( MenuStateRaid_ScoreBonusList.ScoreBonusData a , MenuStateRaid_ScoreBonusList.ScoreBonusData b ) => { return a.m_NeedPoint - b.m_NeedPoint; } );

        m_BonusList.Clear();

        m_BtlFinishDataJson = JsonDataExtensions.GetField( json , "RaidBattleFinishData" );
        missionData = JsonDataExtensions.GetField( json , "RaidBossStatusData" );
        // The boss status is parsed here so that InitSprite below can read the name, level and HP.
        m_RaidBossData = RaidStatusManager.BossData.ParseJson( missionData );

        // ミッション終了ダイアログ
        missionData = JsonDataExtensions.GetField( json , "MissionFinishDialogData" );
        // Fills m_ResultMessageList, which MESSAGE_VIEW_SETUP shows before the boss gauge.
        ParseJsonMessage( missionData );         // メッセージ解析

        // バトルセーブデータ削除
        BattleSave.Delete();

        // 結果画面用セーブデータ保存
        if ( save == true ) {
            CreateResultSaveData( response_data );
        }

        // Runs after all parsing, since it reads the boss data, the reward info and the bonus
        // tiers.
        InitSprite();

        m_PlayerExpFlg = true;
        // The player step is skipped only when exp and money are both zero or less and no item was
        // received; exp 0, money 0 and one item still show the step.
        if ( m_ResultInfo.player_exp <= 0 && m_ResultInfo.player_money <= 0 && m_ItemList.Count <= 0 ) {
            m_PlayerExpFlg = false;
        }

        m_PilotExpFlg = true;
        // The unit step is shown only for positive pilot exp.
        if ( m_ResultInfo.pilot_exp <= 0 ) {
            m_PilotExpFlg = false;
        }

        // IN_START begins the fade-in. It also ends the RESUME_RESULT and AUTO_BATTLE cases, which
        // would otherwise parse again on the next frame.
        SetPhase( (int)PHASE_RAID.IN_START );
    }
    public static void CreateResultSaveData( string data ) {
        Debug.Log( "RaidResult_CreateResultSaveData()" );
    }
    private void LoadResultSaveData() {
    }
    
    /// <summary>
    /// Applies the stored response on leaving. It does nothing when no response was parsed, for
    /// example after the room-not-found error.
    /// </summary>
    private void ParseMissionEndResponse() {
        if ( m_MissionEndResponse != null ) {
            ConnectRaidBattleFinish.ParseJson( m_MissionEndResponse );
        }
    }

    // ボーナス条件を解析
    private void ParseScoreBonus( JsonData json ) {
        if ( json != null && json.GetJsonType() != LitJson.JsonType.None ) {
            int cnt = json.Count;
            for ( int i = 0 ; i < cnt ; ++i ) {
                JsonData itemJson = json[i];
                if ( itemJson == null || itemJson.GetJsonType() == LitJson.JsonType.None ) {
                    continue;
                }

                T_raid_score_bonus itemData = RaidScoreBonusManager.ParseJsonItem( itemJson );
                if ( itemData.raid_score == "-1" ) {
                    continue;
                }

                MenuStateRaid_ScoreBonusList.ScoreBonusData scoreBonus = null;
                int needPoint = int.Parse( itemData.raid_score );

                bool isAdd = true;
                // Linear search for a tier with the same need point. A found tier gets the reward,
                // and no new tier is added.
                for ( int dataIdx = 0 ; dataIdx < m_ScoreBonusList.Count ; dataIdx++ ) {
                    if ( m_ScoreBonusList[dataIdx].m_NeedPoint == needPoint ) {
                        scoreBonus = m_ScoreBonusList[dataIdx];
                        isAdd = false;
                        break;
                    }
                }

                if ( isAdd == true ) {
                    scoreBonus = new MenuStateRaid_ScoreBonusList.ScoreBonusData();
                    scoreBonus.m_RewardList = new List<MenuStateRaid_ScoreBonusList.Bonus>();
                    scoreBonus.m_NeedPoint = needPoint;
                    m_ScoreBonusList.Add( scoreBonus );
                }

                if ( scoreBonus != null ) {
                    MenuStateRaid_ScoreBonusList.Bonus btmp = new MenuStateRaid_ScoreBonusList.Bonus();
                    btmp.SetData( itemData );
                    scoreBonus.m_RewardList.Add( btmp );
                }
            }
        }
        // Keeps the tiers sorted by need point from lowest after each list is merged. The
        // comparator returns a.m_NeedPoint minus b.m_NeedPoint.
        if ( m_ScoreBonusList.Count > 1 ) {
            m_ScoreBonusList.Sort( ( MenuStateRaid_ScoreBonusList.ScoreBonusData a , MenuStateRaid_ScoreBonusList.ScoreBonusData b ) => { return a.m_NeedPoint - b.m_NeedPoint; } );
        }
    }
    // このステートに来た時のデータを作成してセーブデータに入れる
    private void SaveBattleData() {
        // Writes the battle settings, total damage, raid battle data and both BattleManager id
        // lists into RaidBattleSave and saves it; LoadBattleData reads back exactly these fields.
        // The id lists are copied into new int arrays, so later changes to the live lists do not
        // alter the saved arrays. UpdateSaveData refreshes saveData before it is copied.
        BattleSetting.instance.UpdateSaveData();
        RaidBattleSave.s_RaidBattleSaveData.BattleSettingSaveData = BattleSetting.instance.saveData;
        RaidBattleSave.s_RaidBattleSaveData.Damage                = m_TotalDamage;
        RaidBattleSave.s_RaidBattleSaveData.RaidBattleData        = RaidStatusManager.Battle;

        List<int> itemTmpList                                 = BattleManager.GetItemGroupIdList;
        RaidBattleSave.s_RaidBattleSaveData.GetItemGroupIdList = new int[itemTmpList.Count];
        for ( int i = 0 ; i < itemTmpList.Count ; i++ ) {
            RaidBattleSave.s_RaidBattleSaveData.GetItemGroupIdList[i] = itemTmpList[i];
        }

        List<int> beatEnemyTmpList                                 = BattleManager.BeatEnemyIdList;
        RaidBattleSave.s_RaidBattleSaveData.BeatEnemyIdList        = new int[beatEnemyTmpList.Count];
        for ( int i = 0 ; i < beatEnemyTmpList.Count ; i++ ) {
            RaidBattleSave.s_RaidBattleSaveData.BeatEnemyIdList[i] = beatEnemyTmpList[i];
        }
        
        RaidBattleSave.Save();
    }
    // 現在のセーブデータを復元
    private void LoadBattleData() {
        // Restores what SaveBattleData stored. The BattleManager lists are cleared and refilled in
        // place, so every holder of those list objects sees the restored ids. Init runs this
        // before any request, so a finish request on this visit sends the saved damage and lists.
        BattleSetting.instance.RestoreSaveData( RaidBattleSave.s_RaidBattleSaveData.BattleSettingSaveData );
        RaidStatusManager.Battle = RaidBattleSave.s_RaidBattleSaveData.RaidBattleData;
        m_TotalDamage                                         = RaidBattleSave.s_RaidBattleSaveData.Damage;

        int itemcnt   = RaidBattleSave.s_RaidBattleSaveData.GetItemGroupIdList.Length;
        List<int> itemTmpList = BattleManager.GetItemGroupIdList;
        itemTmpList.Clear();
        for ( int i = 0 ; i < itemcnt ; i++ ) {
            itemTmpList.Add( RaidBattleSave.s_RaidBattleSaveData.GetItemGroupIdList[i] );
        }

        itemcnt = RaidBattleSave.s_RaidBattleSaveData.BeatEnemyIdList.Length;
        List<int> beatEnemyTmpList = BattleManager.BeatEnemyIdList;
        beatEnemyTmpList.Clear();
        for ( int i = 0 ; i < itemcnt ; i++ ) {
            beatEnemyTmpList.Add( RaidBattleSave.s_RaidBattleSaveData.BeatEnemyIdList[i] );
        }
    }



    /// <summary>
    /// Shows the boss HP gauge falling by this battle's damage, followed by the next score-bonus
    /// tier and its rewards. SetState only queues a state in m_NextState, and Update applies it at
    /// its start, so a SkipState from a touch callback takes effect on the next frame. A large skip
    /// rect named SKIP_TOUCH_NAME lets a tap finish the gauge or the win animation.
    /// </summary>
    protected class BossDamageView {
        private State m_State;
        private State m_NextState;

        private MenuStateRaid_Result m_Parent;
        private GameObject m_Root;
        private MenuSprite[] m_Sprite;
        private MenuText[] m_Text;
        private MenuText[] m_Param;
        /// <summary>
        /// Guards SetGaugeComplete so that the count is forced to its end only once.
        /// </summary>
        private bool m_Complete;
        private const string SKIP_TOUCH_NAME = "SKIP_TOUCH_BOSSDAMAGE";

        /// <summary>
        /// Maximum HP, HP as it counts down, HP before the battle, and the damage taken in this
        /// battle.
        /// </summary>
        private int m_MaxHp;
        private int m_NowHp;
        private int m_BeforeHp;
        private int m_Damage;
        /// <summary>
        /// Counts the damage down. Its Update returns the amount to take off this frame, and 0 once
        /// the count is done.
        /// </summary>
        private AcquisitionAnim m_HpAnim;

        private GameObject m_NextBonusIcon;
        private MenuStateRaid_ScoreBonusList.ScoreBonusData m_NextBonusData;

        /// <summary>
        /// Paths for the SPRITE indices in order: the base frame, the gauge and the win banner.
        /// </summary>
        private readonly ReadOnlyCollection< string > RES_PATH
            = Array.AsReadOnly( new [] {
                    "ssa/Menu/Mission/assets/btl_result_flame_base_ssa" ,
                    "ssa/Menu/Result/assets/btl_result_player_exp_raid_ssa" ,
                    "ssa/Menu/Result/assets/btl_result_congratulations_base_ssa" } );

        private enum SPRITE {
            BASE = 0 ,
            GAUGE ,
            WIN ,
            NUM
        };
        private enum PARAM {
            DAMAGE = 0 ,
            HP ,
            NUM
        };
        private enum TEXT {
            DAMAGE = 0 ,
            STR ,
            NUM
        };

        /// <summary>
        /// Setup leads to GaugeUp and then to Wait, or through Win_Start when HP reaches zero. Wait
        /// becomes GoNext only through SkipState.
        /// </summary>
        private enum State {
            Setup ,
            GaugeUp ,
            Win_Start ,
            Wait ,
            GoNext ,
            Finish
        };

        /// <summary>
        /// Builds the view for one battle's damage. It reads the parent's m_RaidBossData,
        /// m_ScoreBonusList and m_IsReportUpdate, so the parent must parse the response first.
        /// </summary>
        public BossDamageView( MenuStateRaid_Result parent , GameObject root , int damage ) {
            m_Parent = parent;
            m_Root = new GameObject( "PlayerResult" );
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
            m_Complete = false;

            m_Damage = damage;
            // Battle boss data holds the HP from before this battle. Without it, the HP in the
            // server's boss status is the value after the battle, so the damage is added back:
            // server HP 3000 and damage 2000 give a starting HP of 5000.
            if (RaidStatusManager.Battle.m_BtlBossData != null) {
                m_MaxHp = RaidStatusManager.Battle.m_BtlBossData.m_MaxHp;
                m_BeforeHp = RaidStatusManager.Battle.m_BtlBossData.m_Hp;
                m_NowHp = m_BeforeHp;
            }
            else {
                m_MaxHp = m_Parent.m_RaidBossData.m_MaxHp;
                m_BeforeHp = m_Parent.m_RaidBossData.m_Hp + m_Damage;
                m_NowHp = m_BeforeHp;
            }
            // Third argument for AcquisitionAnim: the damage divided by 750, at least 1, and
            // raised by one when it is a multiple of 10. Damage 7500 gives 10 and then 11; damage
            // 300 gives 1.
            int cnt = m_Damage / 750;
            if ( cnt < 1 ) {
                cnt = 1;
            }
            if ( cnt % 10 == 0 ) {
                cnt++;
            }
            m_HpAnim = new AcquisitionAnim( m_Damage , 0 , cnt );

            m_Sprite = new MenuSprite[ (int)SPRITE.NUM ];
            for ( int i = 0; i < (int)SPRITE.NUM; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_Sprite[i].ChangeAnime( RES_PATH[i] , 0 );
                m_Sprite[i].transform.parent = m_Root.transform;
                m_Sprite[i].transform.localPosition = new Vector3( 0.0f , 0.0f , i * -2 );
                m_Sprite[i].SetPlayAtStart( false );
            }

            // The gauge frame is the HP fraction times 300, so 4500 of 9000 HP shows frame 150 and
            // full HP shows frame 300.
            int gaugeGetFrame = (int)( ((float)m_NowHp / m_MaxHp) * 300 );
            m_Sprite[(int)SPRITE.GAUGE].Play( gaugeGetFrame , gaugeGetFrame , false );

            m_Sprite[(int)SPRITE.WIN].transform.localPosition = new Vector3( 0.0f , 0.0f , -20.0f );
            m_Sprite[(int)SPRITE.WIN].gameObject.SetActive( false );

            m_Text = new MenuText[(int)TEXT.NUM];
            for ( int i = 0; i < (int)TEXT.NUM; i++ ) {
                m_Text[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
                m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
                if ( i == (int)TEXT.DAMAGE ) {
                    m_Text[i].ChangeFont( "font/Custom/font_typeA" );
                }
            }
            Vector2 tmpPos = new Vector2( 0.0f , 0.0f );
            // Text positions come from named anchor points in the gauge animation.
            m_Sprite[(int)SPRITE.GAUGE].GetNullPos( "money_name_LC" , ref tmpPos.x , ref tmpPos.y );
            m_Text[(int)TEXT.DAMAGE].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -5.0f );
            m_Text[(int)TEXT.DAMAGE].SetText( StringTable.Instance.GetText( "menu_raid_result_totaldamage" ) );
            m_Text[(int)TEXT.DAMAGE].SetAlignment( TextAlignment.Left );
            m_Text[(int)TEXT.DAMAGE].SetAnchor( TextAnchor.MiddleLeft );
            m_Text[(int)TEXT.DAMAGE].SetCharacterSize( 10.0f );


            m_Param = new MenuText[(int)PARAM.NUM];
            for ( int i = 0; i < (int)PARAM.NUM; i++ ) {
                m_Param[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
                m_Param[i].SetAnchor( TextAnchor.MiddleRight );
            }
            m_Sprite[(int)SPRITE.GAUGE].GetNullPos( "exp_no_RC" , ref tmpPos.x , ref tmpPos.y );
            m_Param[(int)PARAM.DAMAGE].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -5.0f );
            m_Param[(int)PARAM.DAMAGE].ChangeFont( "font/Custom/font_typeA" );
            m_Param[(int)PARAM.DAMAGE].SetNumber( 0 , false );
            m_Param[(int)PARAM.DAMAGE].SetCharacterSize( 14.0f );
            m_Sprite[(int)SPRITE.GAUGE].GetNullPos( "nextlv_no_RC" , ref tmpPos.x , ref tmpPos.y );
            m_Param[(int)PARAM.HP].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -5.0f );
            m_Param[(int)PARAM.HP].ChangeFont( "font/ResultLvNumber" );
            SetNowHP();

            // ボスランキング
            bool isNoHeropAdd = false;
            List<RaidStatusManager.RankingData> rankingList = RaidStatusManager.Battle.m_RankingList;
            if ( rankingList == null ) {
                rankingList = new List<RaidStatusManager.RankingData>();
            }
            // Only when IsHelpBattle is true and the ranking is reported: this run's damage is
            // added to the player's own entry, or a new own entry is appended. When
            // RaidStatusManager.Battle.m_RankingList exists, these changes are made to its entries
            // and to that list itself.
            if ( RaidStatusManager.IsHelpBattle() == true ){
                if ( m_Parent.m_IsReportUpdate == true ) {
                    int rankidx = rankingList.Count;
                    for ( int i = 0 ; i < rankidx ; i++ ) {
                        if ( rankingList[i].m_IsMine == true ) {
                            rankingList[i].m_Damage += m_Damage;
                            isNoHeropAdd = true;
                            break;
                        }
                    }

                    if ( isNoHeropAdd == false ) {
                        RaidStatusManager.RankingData addData = new RaidStatusManager.RankingData();
                        addData.m_Name = UserStatusManager.GetUserName();
                        addData.m_Damage = m_Damage;
                        addData.m_IsMine = true;
                        rankingList.Add( addData );
                    }

                    rankidx = rankingList.Count;
                    // Insertion sort by damage, highest first. An entry is placed before the first
                    // entry with strictly less damage, so equal damages keep their list order:
                    // 300, 800, 800 sort to 800, 800, 300.
                    List<RaidStatusManager.RankingData> sortList = new List<RaidStatusManager.RankingData>();
                    sortList.Clear();
                    for ( int i = 0 ; i < rankidx ; i++ ) {
                        bool isAdd = false;
                        for ( int j = 0 ; j < sortList.Count ; j++ ) {
                            if ( sortList[j].m_Damage < rankingList[i].m_Damage ) {
                                isAdd = true;
                                sortList.Insert( j , rankingList[i] );
                                break;
                            }
                        }

                        if ( isAdd == false ) {
                            sortList.Add( rankingList[i] );
                        }
                    }
                    rankingList = sortList;
                }
            }
            int rankingCnt = 0;
            // At most three entries are used.
            rankingCnt = rankingList.Count > 3 ? 3 : rankingList.Count;

            string helperRankingFormat = StringTable.Instance.GetText( "raid_helper_ranking_rank" );
            string ddd                 = StringTable.Instance.GetText( "raid_helper_ranking_damage" );
            string helpStr             = string.Empty;
            if ( rankingCnt == 0 ) {
                helpStr += StringTable.Instance.GetText( "raid_no_helper" );
            }
            else {
                for ( int i = 0 ; i < rankingCnt ; i++ ) {
                    int rankingNum = i + 1;
                    // rankingNum starts at i+1 and drops by one for each equal pair of neighbours
                    // from index i back to 1. Damages 500, 500, 300 give 1, 1, 2.
                    for ( int j = i ; j > 0 ; j-- ) {
                        if ( rankingList[j].m_Damage == rankingList[j-1].m_Damage ) {
                            rankingNum--;
                        }
                    }

                    if ( rankingList[i].m_IsMine == true ) {
                        helpStr += string.Format( "<color=#00FF00>" + helperRankingFormat + "</color>" , rankingNum , "あなた" );
                    }
                    else {
                        helpStr += string.Format( "<color=#FFFF00>" + helperRankingFormat + "</color>" , rankingNum , rankingList[i].m_Name + "さん" );
                    }
                    helpStr += "\n";
                    helpStr += string.Format( ddd , rankingList[i].m_Damage );
                    helpStr += "\n";
                }
            }

            m_Text[(int)TEXT.STR].transform.localPosition = new Vector3( -240f , -40.0f , -5.0f );
            m_Text[(int)TEXT.STR].SetAnchor( TextAnchor.UpperLeft );
            m_Text[(int)TEXT.STR].SetAlignment( TextAlignment.Left );
            m_Text[(int)TEXT.STR].SetLineSpacing( 0.85f );
            m_Text[(int)TEXT.STR].SetText( string.Empty );

            // Builds the tier icons and the remaining-point texts, then registers the skip rect.
            // SetNotSelect(true) stays on until the gauge or win animation ends, when Update
            // passes false.
            CreateNextBonusObj();
            TouchCollisionManager.Instance.CreateCollisionRect( SKIP_TOUCH_NAME , new Vector2( 0f , -70f ) , new Vector2( 639f , 600f ) );
            SetState( State.Setup );
            m_Parent.SetNotSelect( true );
        }
        public GameObject GetRoot() {
            return m_Root;
        }
        public bool GetComplete() {
            return m_Complete;
        }
        /// <summary>
        /// The skip rect is registered with TouchCollisionManager by name and removed by that name
        /// here, before the root is destroyed. The null check covers a manager that no longer
        /// exists.
        /// </summary>
        public void Destroy() {
            if ( TouchCollisionManager.Instance != null )
            {
                TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
            }
            GameObject.Destroy( m_Root );
            m_Root = null;
        }
        /// <summary>
        /// Applies the queued state, then runs it. It returns true only in GoNext, which the
        /// parent's BOSS_DAMAGE case waits for. Wait has no case and idles until SkipState queues
        /// GoNext.
        /// </summary>
        public bool Update() {
            m_State = m_NextState;

            switch ( m_State ) {
            case State.Setup:
                m_Parent.SetNotSelect( true );
                SetState( State.GaugeUp );
                break;

            case State.GaugeUp:
                if ( GaugeUpdate() ) {
                    m_Text[(int)TEXT.STR].SetRenderEnable( true , false );
                    SetState( State.Wait );
                    m_Parent.SetNotSelect( false );
                }
                break;
            case State.Win_Start:
                bool isCheck = false;
                // The banner first plays frames 0-49. When that ends, or the skip rect is tapped,
                // it replays frames 50-109 with its third argument true, shows the text and opens
                // the next button.
                if ( m_Sprite[(int)SPRITE.WIN].IsAnimPlaying() == false ) {
                    isCheck = true;
                }
                if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended ) {
                    isCheck = true;
                }
                if ( isCheck) {
                    m_Sprite[(int)SPRITE.WIN].Play( 50 , 109 , true );
                    m_Text[(int)TEXT.STR].SetRenderEnable( true , false );
                    SetState( State.Wait );
                    m_Parent.SetNotSelect( false );
                }
                break;
            case State.GoNext:
                return true;
            }

            return false;
        }
        /// <summary>
        /// Moves the HP count on each frame and returns true when the count ends with HP left. A
        /// tap on the skip rect forces the count to its end. If HP ends at zero or below, it
        /// returns false and queues Win_Start instead.
        /// </summary>
        public bool GaugeUpdate() {
            bool isComplete = false;
            if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended ) {
                SetGaugeComplete();
            }

            int cnt = m_HpAnim.Update();
            if ( cnt == 0 ) {
                isComplete = true;
                // At the end HP is set to the starting HP minus the damage, so the shown value
                // matches that difference whatever steps the animation took.
                m_NowHp = m_BeforeHp - m_Damage;
                if ( m_NowHp <= 0 ) {
                    isComplete = false;
                    m_Sprite[(int)SPRITE.WIN].gameObject.SetActive( true );
                    m_Sprite[(int)SPRITE.WIN].Play( 0 , 49 , false );
                    SetState( State.Win_Start );
                }
            }
            // Clamped so HP never shows below zero.
            m_NowHp -= cnt;
            if ( m_NowHp <= 0 ) {
                m_NowHp = 0;
            }

            int gaugeGetFrame = (int)( ((float)m_NowHp / m_MaxHp) * 300 );
            // A tiny remaining HP would round down to frame 0 and look empty: 2000 of 1,000,000
            // gives 0.6, cut to 0, so it is raised to frame 1 while HP is above zero.
            if ( gaugeGetFrame <= 0 && m_NowHp > 0 ) {
                gaugeGetFrame = 1;
            }
            m_Sprite[(int)SPRITE.GAUGE].Stop( gaugeGetFrame );

            // The damage number shows the animation's m_Cnt value.
            m_Param[(int)PARAM.DAMAGE].SetNumber( m_HpAnim.m_Cnt , false );
            SetNowHP();

            return isComplete;
        }
        /// <summary>
        /// Values above 99,999,999, such as 100,000,000, show eight question marks instead of the
        /// number.
        /// </summary>
        private void SetNowHP() {
            //桁数が多いとシステム上エラーになるため
            if (m_NowHp > 99999999) {
                m_Param[(int)PARAM.HP].SetText("????????");
            }
            else {
                m_Param[(int)PARAM.HP].SetNumber(m_NowHp, false);
            }
        }
        public void SetGaugeComplete() {
            if ( m_Complete == false ) {
                m_HpAnim.Complete();
                m_Complete = true;
            }
        }
        /// <summary>
        /// Called from the parent's next button. In GaugeUp it forces the count to its end; in Wait
        /// it queues GoNext. Other states ignore it.
        /// </summary>
        public void SkipState() {
            switch ( m_State ) {
                case State.GaugeUp:
                    SetGaugeComplete();
                    break;
                case State.Wait:
                    SetState( State.GoNext );
                    break;
            }
        }
        /// <summary>
        /// Only queues the state; Update applies it on its next call, and the last SetState before
        /// then wins.
        /// </summary>
        private void SetState( State st ) {
            m_NextState = st;
        }
        /// <summary>
        /// Reads m_State, the state applied at the last Update, not one still queued.
        /// </summary>
        public bool IsNextBtnEnable() {
            switch ( m_State ) {
            case State.Wait:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lays out the rewards of the lowest tier, m_ScoreBonusList[0], in a row 120 units apart
        /// and centred on zero, then adds the remaining-point texts. A tier with no rewards returns
        /// before any text is made.
        /// </summary>
        private void CreateNextBonusObj() {
            if ( m_NextBonusIcon != null ) {
                GameObject.Destroy( m_NextBonusIcon );
                m_NextBonusIcon = null;
            }

            m_NextBonusIcon = new GameObject( "NextObj" );
            m_NextBonusIcon.transform.parent = m_Root.transform;
            m_NextBonusIcon.transform.localPosition = new Vector3( 0f , -90f , -20f );

            m_NextBonusData = m_Parent.m_ScoreBonusList[0];
            int cnt         = m_NextBonusData.m_RewardList.Count;
            if ( cnt <= 0 ) {
                return;
            }
            // The start position centres the row: one icon sits at 0, three at -120, 0 and 120,
            // four at -180, -60, 60 and 180.
            int space         = 120;
            int startPosition = 0;
            if ( cnt == 1 ) {
                startPosition = 0;
            }
            else if ( cnt % 2 == 1 ) {
                startPosition = -space * ( cnt / 2 );
            }
            else {
                startPosition = -space * ( cnt / 2 ) + space / 2;
            }
            for ( int i = 0 ; i < cnt ; i++ ) {
                MenuCharacter icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
                MenuStateRaid_ScoreBonusList.Bonus bonus = m_NextBonusData.m_RewardList[i];

                // The reward type picks the icon initialiser. Types 9 and 10 always print their
                // count, types 7, 8, 13, 14 and 999 print a multiplied count only from 2 upward,
                // and other types get no initialiser.
                switch ( bonus.m_Type ) {
                    // ユニット
                    case 1: {
                            icon.InitPilot( bonus.m_Id , bonus.m_Rarity , i , true , false );
                            break;
                        }
                    // 指揮プランアイテム
                    case 2: {
                            icon.InitTrailPlan_DetailTrail( bonus.m_Id , i , true );
                            break;
                        }
                    // 機体
                    case 3: {
                            icon.InitTrailKrieger( bonus.m_Id , i , true , false , false , false , true );
                            break;
                        }
                    // 機体パーツ
                    case 4: {
                            icon.InitTrailKriegerParts( bonus.m_Id , i , true );
                            break;
                        }
                    // カスタムチップ
                    case 5: {
                            icon.InitCustomChip( bonus.m_Id , i , true );
                            break;
                        }
                    // ドッグタグ
                    case 6: {
                            icon.InitDogTag( bonus.m_Id , i , true );
                            break;
                        }
                        // その他
                    case 9:
                    case 10: {
                            icon.InitResultItem( bonus.m_Type , bonus.m_Id , bonus.m_Rarity , null );
                            MenuText text = MenuSceneBase.InstantiateMenuText( icon.gameObject ).GetComponent<MenuText>();
                            text.transform.localPosition = new Vector3( 0.0f , -40.0f , -2.0f );
                            text.SetAnchor( TextAnchor.MiddleCenter);
                            text.ChangeFont( "font/Custom/font_typeC" );
                            text.SetCharacterSize( 8.5f );
                            text.SetNumber( bonus.m_Num , false );
                            break;
                        }
                    case 7:
                    case 8:
                    case 13:
                    case 14:
                    case 999: {
                            icon.InitResultItem( bonus.m_Type , bonus.m_Id , bonus.m_Rarity , "GetItemCol" + i.ToString() );
                            if ( bonus.m_Num >= 2 ) {
                                MenuText text = MenuSceneBase.InstantiateMenuText( icon.gameObject ).GetComponent<MenuText>();
                                text.transform.localPosition = new Vector3( 0.0f , -40.0f , -2.0f );
                                text.SetAnchor( TextAnchor.MiddleCenter );
                                text.ChangeFont( "font/Custom/font_typeC" );
                                text.SetCharacterSize( 8.5f );
                                text.SetText( "×" + bonus.m_Num );
                            }
                            break;
                        }
                    default: {
                            break;
                        }
                }

                icon.transform.parent = m_NextBonusIcon.transform;
                icon.transform.localPosition = new Vector3( startPosition , 0f , -5f );
                startPosition += space;
            }

            // The score before this battle is the current raid score minus this result's reward
            // score. A score of 12000, rewards of 2000 and a tier at 15000 leave 5000 to go.
            int getScore    = ScoreGetView.GetRewardScoreInfo( m_Parent );
            int beforeScore = RaidStatusManager.Player.m_RaidScore - getScore;
            int restScore   = m_NextBonusData.m_NeedPoint - beforeScore;

            MenuText nextRewardText = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            nextRewardText.transform.localPosition = new Vector3( 0f , -200.0f , -10.0f );
            nextRewardText.SetAnchor( TextAnchor.MiddleCenter );
            nextRewardText.SetAlignment( TextAlignment.Center );
            nextRewardText.SetText( ScoreGetView.GetNextScorePointStr( restScore ) );

            MenuText nextRestText = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            nextRestText.transform.localPosition = new Vector3( 0f , -170.0f , -10.0f );
            nextRestText.SetAnchor( TextAnchor.MiddleCenter );
            nextRestText.SetAlignment( TextAlignment.Center );
            nextRestText.SetText( StringTable.Instance.GetText( "menu_next_reward_remain" ) );

            MenuText reward_caution = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            reward_caution.transform.localPosition = new Vector3( 0f , -250.0f , -10.0f );
            reward_caution.SetAnchor( TextAnchor.MiddleCenter );
            reward_caution.SetAlignment( TextAlignment.Center );
            reward_caution.SetCharacterSize( 10 );
            reward_caution.SetText( StringTable.Instance.GetText( "raid_result_reward_receive_help" ) );

            // The icon row is scaled to 80 percent.
            m_NextBonusIcon.transform.localScale = new Vector3( .8f , .8f , 1f );

        }
    }

    /// <summary>
    /// Shows the earned raid score. Popups for the final-attack, battle and damage bonuses come
    /// first, in that order, and each adds its score to the earned total when its OK is tapped.
    /// Then the player's total counts up, and a get-item animation plays each time a tier's need
    /// point is passed. States are queued with SetState and applied at the next Update.
    /// </summary>
    protected class ScoreGetView {
        private State m_State;
        private State m_NextState;

        private MenuStateRaid_Result m_Parent;
        private GameObject m_Root;
        private GameObject m_NextBonusIcon;
        private MenuSprite[] m_Sprite;
        private MenuText[] m_Text;
        /// <summary>
        /// Set by the first skip of a count-up and cleared after each get-item animation, so one
        /// skip is honoured for each stretch between tiers.
        /// </summary>
        private bool m_Complete;
        private const string SKIP_TOUCH_NAME = "SKIP_TOUCH_SCOREGET";

        /// <summary>
        /// Displayed total score, counting up from m_BeforeScore. m_TotalGetScore is the earned
        /// score built up from the popup scores.
        /// </summary>
        private int m_NowScore;
        private int m_BeforeScore;
        private int m_TotalGetScore;
        /// <summary>
        /// Counts the earned score up. Its Update returns the step to add, and 0 when done.
        /// </summary>
        private AcquisitionAnim m_HpAnim;
        private MenuStateRaid_ScoreBonusList.ScoreBonusData m_NextBonusData;
        /// <summary>
        /// Index of the tier shown as next; it moves on each time the count passes a need point.
        /// </summary>
        private int m_BonusIdx = 0;
        private MenuStateRaid_Result.BattleBonus m_BtlBonus = null;
        private int m_BtlBonusScore;
        private MenuStateRaid_Result.DamageBonus m_DmgBonus = null;
        private int m_DmgBonusScore;
        private MenuStateRaid_Result.WinBonus m_WinBonus = null;
        private int m_WinBonusScore;

        private readonly ReadOnlyCollection< string > RES_PATH
            = Array.AsReadOnly( new [] {
                    "ssa/Menu/Mission/assets/btl_result_flame_base_ssa" ,     // 背景
                    "ssa/Menu/Result/assets/btl_result_player_exp_raid2_ssa" ,// 背景枠
                    "ssa/Menu/Result/assets/btl_result_subtitle_score_bonus_ssa",
                    "ssa/Dialog/assets/BTL_result_1st_line_raid_ssa" ,// 線
                    "ssa/Menu/Result/assets/btl_result_raid_get_base_ssa" } ); //アイテム表示

        private enum SPRITE {
            BASE = 0 ,
            WINDOW,
            TITLE ,
            LINE ,
            GETITEM,
            NUM
        };
        private enum TEXT {
            GET_SCORE = 0 ,
            GET_SCORE_NUM ,
            TOTAL_SCORE ,
            TOTAL_SCORE_NUM ,
            NEXT_REWARD,
            NEXT_PT,
            REWARD_CAUTION,

            NUM
        };

        private enum State {
            BtlBonusSetup,
            BtlBonus,
            DmgBonusSetup,
            DmgBonus,
            WinBonusSetup,
            WinBonus,
            CountUp,
            ItemGetSetup,
            ItemGet,
            Wait ,
            GoNext ,
            Finish
        };

        public ScoreGetView( MenuStateRaid_Result parent , GameObject root , int score ) {
            m_Parent = parent;
            m_Root = new GameObject( "ScoreGetBonus" );
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
            m_Complete = false;

            m_TotalGetScore = 0;
            // Gets the earned score and its three parts from the parent's reward blocks, so the
            // parent must have parsed them. The score before is the current raid score minus the
            // earned total.
            int getscore = GetRewardScoreInfo( m_Parent , out m_BtlBonusScore , out m_WinBonusScore , out m_DmgBonusScore );
            m_BeforeScore = RaidStatusManager.Player.m_RaidScore - getscore;
            m_NowScore = m_BeforeScore;

            // Same step rule as the boss gauge, with 500 per step: earned 5000 gives 10, raised to
            // 11, and earned 300 gives 1.
            int cnt = getscore / 500;
            if ( cnt < 1 ) {
                cnt = 1;
            }
            if ( cnt % 10 == 0 ) {
                cnt++;
            }
            m_HpAnim = new AcquisitionAnim( getscore , 0 , cnt );

            m_Sprite = new MenuSprite[ (int)SPRITE.NUM ];
            for ( int i = 0; i < (int)SPRITE.NUM; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite( m_Root ).GetComponent<MenuSprite>();
                // Sprites stack toward the camera by index. The get-item sprite is pulled far
                // forward and stays hidden until a tier is reached.
                m_Sprite[i].transform.localPosition = new Vector3( 0.0f , 0.0f , -i );
                m_Sprite[i].ChangeAnime( RES_PATH[i] , 1 );
                m_Sprite[i].SetPlayAtStart( false );
            }
            m_Sprite[(int)SPRITE.GETITEM].transform.localPosition = new Vector3( 0.0f , 0.0f ,-50.0f );
            m_Sprite[(int)SPRITE.GETITEM].gameObject.SetActive( false );

            m_Text = new MenuText[(int)TEXT.NUM];
            for ( int i = 0; i < (int)TEXT.NUM; i++ ) {
                m_Text[i] = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
                m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
                m_Text[i].SetAlignment( TextAlignment.Left );
                // The next-reward, next-points and caution texts keep the default font; the others
                // use font_typeA at size 9.
                if ( i != (int)TEXT.NEXT_REWARD && i != (int)TEXT.NEXT_PT && i != (int)TEXT.REWARD_CAUTION ) {
                    m_Text[i].ChangeFont( "font/Custom/font_typeA" );
                    m_Text[i].SetCharacterSize( 9.0f);
                }
            }
            Vector2 tmpPos = new Vector2( 0.0f , 0.0f );
            m_Sprite[(int)SPRITE.WINDOW].GetNullPos( "money_name_LC" , ref tmpPos.x , ref tmpPos.y );
            m_Text[(int)TEXT.GET_SCORE].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -2.0f );
            m_Text[(int)TEXT.GET_SCORE].SetText(StringTable.Instance.GetText("raid_get_raidscore_title"));
            m_Sprite[(int)SPRITE.WINDOW].GetNullPos( "money_no_RC" , ref tmpPos.x , ref tmpPos.y );
            m_Text[(int)TEXT.GET_SCORE_NUM].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -2.0f );
            m_Text[(int)TEXT.GET_SCORE_NUM].SetAnchor( TextAnchor.MiddleRight );
            m_Text[(int)TEXT.GET_SCORE_NUM].SetAlignment( TextAlignment.Right );

            m_Sprite[(int)SPRITE.WINDOW].GetNullPos( "exp_name_LC" , ref tmpPos.x , ref tmpPos.y );
            m_Text[(int)TEXT.TOTAL_SCORE].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -2.0f );
            m_Text[(int)TEXT.TOTAL_SCORE].SetText(StringTable.Instance.GetText("raid_own_raidscore_title"));
            m_Sprite[(int)SPRITE.WINDOW].GetNullPos( "exp_no_RC" , ref tmpPos.x , ref tmpPos.y );
            m_Text[(int)TEXT.TOTAL_SCORE_NUM].transform.localPosition = new Vector3( tmpPos.x , tmpPos.y , -2.0f );
            m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetAnchor( TextAnchor.MiddleRight );
            m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetAlignment( TextAlignment.Right );

            m_Text[(int)TEXT.NEXT_REWARD].transform.localPosition = new Vector3( 0f , -170f , -2.0f );
            m_Text[(int)TEXT.NEXT_REWARD].SetAnchor( TextAnchor.MiddleCenter );
            m_Text[(int)TEXT.NEXT_REWARD].SetAlignment( TextAlignment.Center );
            m_Text[(int)TEXT.NEXT_REWARD].SetText( StringTable.Instance.GetText( "menu_next_reward_remain" ) );
            m_Text[(int)TEXT.NEXT_PT].transform.localPosition = new Vector3( 0f , -200f , -2.0f );
            m_Text[(int)TEXT.NEXT_PT].SetAnchor( TextAnchor.MiddleCenter );
            m_Text[(int)TEXT.NEXT_PT].SetAlignment( TextAlignment.Center );

            m_Text[(int)TEXT.REWARD_CAUTION].transform.localPosition = new Vector3( 0f , -250f , -2.0f );
            m_Text[(int)TEXT.REWARD_CAUTION].SetAnchor( TextAnchor.MiddleCenter );
            m_Text[(int)TEXT.REWARD_CAUTION].SetAlignment( TextAlignment.Center );
            m_Text[(int)TEXT.REWARD_CAUTION].SetCharacterSize( 10 );
            m_Text[(int)TEXT.REWARD_CAUTION].SetText( StringTable.Instance.GetText( "raid_result_reward_receive_help" ) );

            m_Text[(int)TEXT.GET_SCORE_NUM].SetText( m_TotalGetScore + " pt" );
            m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetText( m_NowScore + " pt" );

            CreateNextBonusObj();
            TouchCollisionManager.Instance.CreateCollisionRect( SKIP_TOUCH_NAME , new Vector2( 0f , -70f ) , new Vector2( 639f , 600f ) );
            // Starts with the win bonus. Each setup state skips its popup when that score is zero
            // or less.
            SetState( State.WinBonusSetup );
        }
        public GameObject GetRoot() {
            return m_Root;
        }
        public bool GetComplete() {
            return m_Complete;
        }
        public void Destroy() {
            if ( TouchCollisionManager.Instance != null )
            {
                TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
            }
            GameObject.Destroy( m_Root );
            m_Root = null;
        }
        /// <summary>
        /// Earned score without its parts, as BossDamageView needs it.
        /// </summary>
        public static int GetRewardScoreInfo( MenuStateRaid_Result parent ) {
            int dmy;
            return GetRewardScoreInfo(parent , out dmy, out dmy, out dmy );
        }
        /// <summary>
        /// Parses the battle, final-attack and damage reward blocks again into a scratch ResultInfo
        /// and returns the sum of their scores. The score field is reset to 0 before each parse, so
        /// each out value holds only its own block's part, and null is passed for the item list.
        /// Battle 300, final attack 1000 and damage 200 return 1500.
        /// </summary>
        public static int GetRewardScoreInfo( MenuStateRaid_Result parent , out int btlBonus , out int winBonus, out int dmgBonus ) {
            int retval = 0;
            ResultInfo tmpRes = new ResultInfo();
            tmpRes.score = 0;

            ParseItemData( parent.m_BtlRewardJson , tmpRes , null );
            btlBonus = tmpRes.score;
            retval += btlBonus;
            tmpRes.score = 0;

            ParseItemData( parent.m_WinRewardJson , tmpRes , null );
            winBonus = tmpRes.score;
            retval += winBonus;
            tmpRes.score = 0;

            ParseItemData( parent.m_DmgRewardJson , tmpRes , null );
            dmgBonus = tmpRes.score;
            retval += dmgBonus;

            return retval;
        }
        public static string GetNextScorePointStr( int param ) {
            return param + " pt"; 
        }

        /// <summary>
        /// Same layout as the BossDamageView version, but for m_ScoreBonusList[m_BonusIdx], with
        /// the remaining points taken from m_NowScore. It destroys the previous row first, so it
        /// can run again each time the tier changes, and m_BonusIdx must lie inside the list when
        /// it runs.
        /// </summary>
        private void CreateNextBonusObj() {
            if ( m_NextBonusIcon != null ) {
                GameObject.Destroy( m_NextBonusIcon );
                m_NextBonusIcon = null;
            }

            m_NextBonusIcon = new GameObject( "NextObj" );
            m_NextBonusIcon.transform.parent = m_Root.transform;
            m_NextBonusIcon.transform.localPosition = new Vector3( 0f , -90f , -20f );

            m_NextBonusData = m_Parent.m_ScoreBonusList[m_BonusIdx];
            int cnt= m_NextBonusData.m_RewardList.Count;
            if ( cnt <= 0 ) {
                return;
            }
            int space         = 120;
            int startPosition = 0;
            if ( cnt == 1 ) {
                startPosition = 0;
            }
            else if ( cnt % 2 == 1 ) {
                startPosition = -space * ( cnt / 2 );
            }
            else {
                startPosition = -space * ( cnt / 2 ) + space / 2;
            }
            for ( int i = 0 ; i < cnt ; i++ ) {
                MenuCharacter icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
                MenuStateRaid_ScoreBonusList.Bonus bonus = m_NextBonusData.m_RewardList[i];

                switch ( bonus.m_Type ) {
                // ユニット
                case 1: {
                        icon.InitPilot( bonus.m_Id , bonus.m_Rarity , i , true , false );
                        break;
                    }
                // 指揮プランアイテム
                case 2: {
                        icon.InitTrailPlan_DetailTrail( bonus.m_Id , i , true );
                        break;
                    }
                // 機体
                case 3: {
                        icon.InitTrailKrieger( bonus.m_Id , i , true , false , false , false , true );
                        break;
                    }
                // 機体パーツ
                case 4: {
                        icon.InitTrailKriegerParts( bonus.m_Id , i , true );
                        break;
                    }
                // カスタムチップ
                case 5: {
                        icon.InitCustomChip( bonus.m_Id , i , true );
                        break;
                    }
                // ドッグタグ
                case 6: {
                        icon.InitDogTag( bonus.m_Id , i , true );
                        break;
                    }
                // その他
                case 9:
                case 10: {
                        icon.InitResultItem( bonus.m_Type , bonus.m_Id , bonus.m_Rarity , null);
                        MenuText text = MenuSceneBase.InstantiateMenuText( icon.gameObject ).GetComponent<MenuText>();
                        text.transform.localPosition = new Vector3( 0.0f , -40.0f , -2.0f );
                        text.SetAnchor( TextAnchor.MiddleCenter);
                        text.ChangeFont( "font/Custom/font_typeC" );
                        text.SetCharacterSize( 8.5f);
                        text.SetNumber( bonus.m_Num, false );
                        break;
                }
                case 7:
                case 8:
                case 13:
                case 14:
                case 999: {
                        icon.InitResultItem( bonus.m_Type , bonus.m_Id , bonus.m_Rarity , "GetItemCol" + i.ToString());
                        if ( bonus.m_Num >= 2 ) {
                            MenuText text = MenuSceneBase.InstantiateMenuText( icon.gameObject ).GetComponent<MenuText>();
                            text.transform.localPosition = new Vector3( 0.0f , -40.0f , -2.0f );
                            text.SetAnchor( TextAnchor.MiddleCenter);
                            text.ChangeFont( "font/Custom/font_typeC" );
                            text.SetCharacterSize( 8.5f );
                            text.SetText( "×" + bonus.m_Num );
                        }
                        break;
                    }
                default: {
                        break;
                    }
                }

                icon.transform.parent = m_NextBonusIcon.transform;
                icon.transform.localPosition = new Vector3( startPosition , 0f , -5f );
                startPosition += space;
            }

            // Remaining points for the tier, based on the displayed score; the result is zero or
            // negative once the score has passed the tier.
            int restpoint = m_NextBonusData.m_NeedPoint - m_NowScore;
            m_Text[(int)TEXT.NEXT_PT].SetText( GetNextScorePointStr( restpoint ) );

            m_NextBonusIcon.transform.localScale = new Vector3( .8f , .8f , 1f );
        }
        /// <summary>
        /// Returns true only in GoNext. The order is WinBonusSetup, WinBonus, BtlBonusSetup,
        /// BtlBonus, DmgBonusSetup, DmgBonus and CountUp. Then ItemGetSetup and ItemGet run for
        /// each tier passed before returning to CountUp, and the flow ends in Wait.
        /// </summary>
        public bool Update() {
            m_State = m_NextState;
            switch ( m_State ) {
            case State.BtlBonusSetup:
                m_Parent.SetNotSelect( true );
                if ( m_BtlBonusScore > 0 ) {
                    SetState( State.BtlBonus );
                    m_BtlBonus = new MenuStateRaid_Result.BattleBonus( m_Parent , m_Root , m_BtlBonusScore );
                }
                else {
                    SetState( State.DmgBonusSetup );
                }
                break;
            case State.BtlBonus:
                // IsOkTouch fires once, so the battle score is added to the earned total exactly
                // once. The popup then plays its exit and is destroyed.
                if ( m_BtlBonus.IsOkTouch() == true ) {
                    m_TotalGetScore += m_BtlBonusScore;
                    m_Text[(int)TEXT.GET_SCORE_NUM].SetText( m_TotalGetScore + " pt" );
                }
                if ( m_BtlBonus.Update() ) {
                    m_BtlBonus.Destroy();
                    m_BtlBonus = null;
                    SetState( State.DmgBonusSetup );
                }
                break;

            case State.DmgBonusSetup:
                m_Parent.SetNotSelect( true );
                if ( m_DmgBonusScore > 0 ) {
                    SetState( State.DmgBonus );
                    m_DmgBonus = new MenuStateRaid_Result.DamageBonus( m_Parent , m_Root , m_DmgBonusScore );
                }
                else {
                    SetState( State.CountUp );
                }
                break;
            case State.DmgBonus:
                if ( m_DmgBonus.IsOkTouch() == true ) {
                    m_TotalGetScore += m_DmgBonusScore;
                    m_Text[(int)TEXT.GET_SCORE_NUM].SetText( m_TotalGetScore + " pt" );
                }
                if ( m_DmgBonus.Update() ) {
                    m_DmgBonus.Destroy();
                    m_DmgBonus = null;
                    SetState( State.CountUp );
                }
                break;

            case State.WinBonusSetup:
                m_Parent.SetNotSelect( true );
                if ( m_WinBonusScore > 0 ) {
                    SetState( State.WinBonus );
                    m_WinBonus = new MenuStateRaid_Result.WinBonus( m_Parent , m_Root , m_WinBonusScore );
                }
                else {
                    SetState( State.BtlBonusSetup );
                }
                break;
            case State.WinBonus:
                if ( m_WinBonus.IsOkTouch() == true ) {
                    m_TotalGetScore += m_WinBonusScore;
                    m_Text[(int)TEXT.GET_SCORE_NUM].SetText( m_TotalGetScore + " pt" );
                }
                if ( m_WinBonus.Update() ) {
                    m_WinBonus.Destroy();
                    m_WinBonus = null;
                    SetState( State.BtlBonusSetup );
                }
                break;

            // When CounterUpdate reports the end, Wait is queued. Because SetState only stores
            // m_NextState, this replaces an ItemGetSetup queued during the same call.
            case State.CountUp:
                if ( CounterUpdate() ) {
                    SetState( State.Wait );
                    m_Parent.SetNotSelect( false );
                }
                break;
            case State.ItemGetSetup:
                // Waits until the get-item animation reaches frame 30, then plays the sound and
                // rebuilds the icons for the new tier.
                if ( m_Sprite[(int)SPRITE.GETITEM].GetFrame() >= 30 ) {
                    SoundPlayer.PlaySE( Sound.SE.SE010_BTL_ITEM );
                    CreateNextBonusObj();
                    SetState( State.ItemGet );
                }
                break;
            case State.ItemGet:
                if ( m_Sprite[(int)SPRITE.GETITEM].IsAnimPlaying() == false ) {
                    // Clears the skip guard so the next stretch of the count can be skipped again.
                    m_Complete = false;
                    SetState( State.CountUp );
                }
                break;

            case State.GoNext:
                return true;
            }

            return false;
        }
        /// <summary>
        /// Adds one animation step to the displayed score and returns true when the count has
        /// ended. When the score passes the current tier's need point, it shows that need point,
        /// moves m_BonusIdx on, starts the get-item animation and queues ItemGetSetup. A skip that
        /// jumps to a tier makes it return false at once for that frame.
        /// </summary>
        public bool CounterUpdate() {
            bool isComplete = false;

            if ( TouchCollisionManager.Instance.GetCollisionState( SKIP_TOUCH_NAME ) == TouchScreen.TouchState.Ended && CountUpSkip() == true ) {
                return false;
            }

            int sabun = m_HpAnim.Update();
            // At the end the score is set to the player's actual raid score. If the tier index is
            // not the last tier, it jumps there and rebuilds the icons.
            if ( sabun == 0 ) {
                isComplete = true;
                m_NowScore = RaidStatusManager.Player.m_RaidScore;
                if ( m_BonusIdx != m_Parent.m_ScoreBonusList.Count - 1 ) {
                    m_BonusIdx = m_Parent.m_ScoreBonusList.Count - 1;
                    CreateNextBonusObj();
                }
            }
            m_NowScore += sabun;

            m_Text[(int)TEXT.GET_SCORE_NUM].SetText( m_TotalGetScore + " pt" );
            m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetText( m_NowScore + " pt" );

            // A tier need of 15000 against a score of 15200 gives -200, so the total shows 15000
            // and the next tier becomes current.
            int nextNeedPoint = m_NextBonusData.m_NeedPoint - m_NowScore;
            if ( nextNeedPoint <= 0 ) {
                m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetText( m_NextBonusData.m_NeedPoint + " pt" );
                nextNeedPoint = 0;
                m_BonusIdx++;

                m_Sprite[(int)SPRITE.GETITEM].gameObject.SetActive( true );
                m_Sprite[(int)SPRITE.GETITEM].Play( 0 , 60 , false );

                SetState( State.ItemGetSetup );
            }
            m_Text[(int)TEXT.NEXT_PT].SetText( nextNeedPoint + " pt" );



            return isComplete;
        }
        /// <summary>
        /// Honoured once per stretch through m_Complete. At the last tier or beyond, it completes
        /// the whole count, hides the get-item sprite and returns false, so CounterUpdate goes on
        /// this frame. Otherwise it runs the animation step by step until the current tier is
        /// reached, handles that tier as CounterUpdate would, and returns true; if the animation
        /// ends first, it returns false.
        /// </summary>
        private bool CountUpSkip() {
            if ( m_Complete == false ) {
                m_Complete = true;

                if ( m_BonusIdx >= m_Parent.m_ScoreBonusList.Count - 1 ) {
                    m_HpAnim.Complete();
                    m_Sprite[(int)SPRITE.GETITEM].gameObject.SetActive( false );
                }
                else {
                    int nextNeedPoint = m_NextBonusData.m_NeedPoint - m_NowScore;
                    int retsabun = -1;
                    // retsabun starts at -1 so the loop runs at least once while points remain.
                    while ( nextNeedPoint > 0 && retsabun != 0 ) {
                        retsabun = m_HpAnim.Update();
                        m_NowScore += retsabun;
                        nextNeedPoint = m_NextBonusData.m_NeedPoint - m_NowScore;
                        if ( nextNeedPoint <= 0 ) {
                            m_Text[(int)TEXT.TOTAL_SCORE_NUM].SetText( m_NextBonusData.m_NeedPoint + " pt" );
                            nextNeedPoint = 0;
                            m_BonusIdx++;

                            m_Sprite[(int)SPRITE.GETITEM].gameObject.SetActive( true );
                            m_Sprite[(int)SPRITE.GETITEM].Play( 0 , 60 , false );

                            m_Text[(int)TEXT.NEXT_PT].SetText( nextNeedPoint + " pt" );
                            SetState( State.ItemGetSetup );
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Only Wait reacts to the next button; the count-up is skipped through the skip rect
        /// instead.
        /// </summary>
        public void SkipState() {
            switch ( m_State ) {
            case State.Wait:
                SetState( State.GoNext );
                break;
            }
        }
        /// <summary>
        /// Queues the state for the next Update, where the last value set wins.
        /// </summary>
        private void SetState( State st ) {
            m_NextState = st;
        }
        public bool IsNextBtnEnable() {
            switch ( m_State ) {
                case State.Wait:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Modal popup for the battle bonus score, drawn at z -600 above a 70 percent black plate that
    /// covers 639 by 1136. The plate is created under the given root rather than m_Root, so Destroy
    /// removes both. Steps run IN, SE, WAIT, OUT and END, and Update returns true once the exit
    /// slide is over.
    /// </summary>
    private class BattleBonus {
        private enum SPRITE {
            WINDOW = 0,
            FONT,
            LINE,
            OK,
            NUM
        };
        private readonly ReadOnlyCollection< string > RES_PATH
            = Array.AsReadOnly( new [] {
                    "ssa/Dialog/assets/dialog_win_M_ssa" ,
                    "ssa/Menu/Result/assets/btl_result_1st_font_raid_ssa" ,
                    "ssa/Dialog/assets/BTL_result_1st_line_ssa",
                    "ssa/Dialog/assets/cmn_button_ok_ssa"} ); 
        /// <summary>
        /// Value passed to the parent's ListItemIn and ListItemOut for this popup's slides.
        /// </summary>
        private const float MOVE_SEC = 0.015f;
        private MenuStateRaid_Result m_Parent;
        private GameObject m_Root;
        private MenuSprite[] m_Sprite;
        private MenuText m_Text;
        private enum STEP {
            IN,
            SE,
            WAIT ,
            OUT ,
            END
        };
        /// <summary>
        /// Changed directly, without queuing, by both Update and the OK handler.
        /// </summary>
        private STEP m_State;

        private ColorPlate m_Back;
        /// <summary>
        /// Set by the OK handler and consumed by IsOkTouch.
        /// </summary>
        private bool m_OKTouchFlg = false;

        public BattleBonus( MenuStateRaid_Result parent , GameObject root , int score ) {
            m_Parent = parent;
            m_Root = new GameObject( "RaidBattleBonus" );
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3( 0.0f , 0.0f , -600.0f );

            m_Sprite = new MenuSprite[ (int)SPRITE.NUM ];
            for ( int i = 0 ; i < (int)SPRITE.NUM ; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_Sprite[i].ChangeAnime( RES_PATH[i] , 0 );
                m_Sprite[i].transform.parent = m_Root.transform;
            }
            m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
            m_Sprite[(int)SPRITE.FONT].transform.localPosition = new Vector3( 0.0f , 0.0f , -1.0f );
            m_Sprite[(int)SPRITE.FONT].Play( 0 , 0 , false );
            m_Sprite[(int)SPRITE.LINE].transform.localPosition = new Vector3( 0.0f , 0.0f , -1.0f );
            m_Sprite[(int)SPRITE.OK].CreateCollision( "raid_result_dialog_ok" );
            m_Sprite[(int)SPRITE.OK].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.StartTouchBeganProc );
            m_Sprite[( int )SPRITE.OK].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.DecideStartTouchEndedProc );
            m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0f , -150.0f , 0.0f );
            m_Sprite[(int)SPRITE.OK].transform.localScale = new Vector3( 0.8f , 0.8f , 1f );
            m_Sprite[(int)SPRITE.OK].Play( 0 , ( int )BUTTON_ANIM.NONE , false );

            m_Text = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            m_Text.transform.localPosition = new Vector3( 0.0f , -25.0f , -1.0f );
            m_Text.SetText( StringTable.Instance.GetFormat("raid_get_raidscore", score) );
            m_Text.SetAlignment( TextAlignment.Center );
            m_Text.SetAnchor( TextAnchor.MiddleCenter );
            // The score text stays hidden until the slide-in ends.
            m_Text.SetRenderEnable( false , false );

            Rect screenRect = new Rect
              (0.0f , 0.0f , 639.0f , 1136.0f);
            m_Back = ColorPlate.Create( root , "ColorPlate" );
            m_Back.SetPosition( new Vector3( screenRect.x , screenRect.y , -599.0f ) );
            m_Back.SetSize( screenRect.width , screenRect.height );
            m_Back.SetColor( new Color( 0f , 0f , 0f , 0.7f ) );
            m_Back.SetVisible( true );

            // Slides in from the right; IN waits on the parent's IsFade for the slide to end.
            m_Parent.ListItemIn( m_Root , 0 , DIR.RIGHT , MOVE_SEC );

            m_State = STEP.IN;
        }
        public void Destroy() {
            m_Back.gameObject.SetActive( false );
            GameObject.Destroy( m_Back.gameObject );
            m_Back = null;

            GameObject.Destroy( m_Root );
            m_Root = null;
        }
        public bool Update() {
            bool complete = false;
            switch ( m_State ) {
            // Once the slide ends, it shows the text and plays font frames 0-40. Frame 26 plays
            // the item sound and opens WAIT.
            case STEP.IN:
                if ( m_Parent.IsFade() ) {
                    break;
                }
                m_Text.SetRenderEnable( true , false );
                m_Sprite[(int)SPRITE.FONT].Play( 0 , 40 , false );
                m_State = STEP.SE;
                break;
            case STEP.SE:
                if ( m_Sprite[(int)SPRITE.FONT].GetFrame() >= 26 ) {
                    SoundPlayer.PlaySE( Sound.SE.SE010_BTL_ITEM );
                    m_State = STEP.WAIT;
                }
                break;
            // Idles until the OK button is tapped.
            case STEP.WAIT:
                break;
            case STEP.OUT:
                // After exit frames 50-59 end, fades the plate to alpha 0 over 0.2 seconds and
                // slides the popup left. END reports done when that slide has finished.
                if ( m_Sprite[(int)SPRITE.FONT].IsAnimPlaying() == false ) {
                    iTween.FadeTo( m_Back.gameObject , iTween.Hash( "alpha" , 0.0f , "time" , 0.2f ) );
                    m_Parent.ListItemOut( m_Root , 0 , DIR.LEFT , MOVE_SEC );
                    m_State = STEP.END;
                }
                break;
            case STEP.END:
                if ( m_Parent.IsFade() == false ) {
                    complete = true;
                }
                break;
            }

            return complete;
        }
        /// <summary>
        /// Shows the press only while waiting for OK.
        /// </summary>
        private void StartTouchBeganProc( MenuSpriteBase sprite ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }
            {
                MenuSprite thisSprite = (MenuSprite)sprite;
                thisSprite.Play( (int)BUTTON_ANIM.DOWN_S , (int)BUTTON_ANIM.DOWN_E , false );
            }
        }
        /// <summary>
        /// Ignores touches outside WAIT. A touch whose state is Ended plays the decide sound and
        /// the exit frames, moves to OUT and sets the one-shot flag, so later taps are ignored.
        /// </summary>
        private void DecideStartTouchEndedProc( MenuSpriteBase sprite , TouchScreen.TouchState state ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }

            MenuSprite thisSprite = ( MenuSprite )sprite;
            thisSprite.Play( (int)BUTTON_ANIM.DOWN_E , (int)BUTTON_ANIM.UP_E , false );
            if ( state == TouchScreen.TouchState.Ended ) {
                if ( m_State != STEP.WAIT ) {
                    return;
                }
                SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
                m_Sprite[(int)SPRITE.FONT].Play( 50 , 59 , false );
                m_State = STEP.OUT;
                m_OKTouchFlg = true;
            }
        }
        /// <summary>
        /// Returns true once per tap and clears the flag, so ScoreGetView adds the score a single
        /// time.
        /// </summary>
        public bool IsOkTouch() {
            if ( m_OKTouchFlg ) {
                m_OKTouchFlg = false;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Same popup as BattleBonus with another title animation, used for the damage bonus; its
    /// steps, touch handling and one-shot OK flag work the same way.
    /// </summary>
    private class DamageBonus {
        private enum SPRITE {
            WINDOW = 0,
            FONT,
            LINE,
            OK,
            NUM
        };
        private readonly ReadOnlyCollection< string > RES_PATH
            = Array.AsReadOnly( new [] {
                    "ssa/Dialog/assets/dialog_win_M_ssa" ,
                    "ssa/Menu/Result/assets/btl_result_1st_font_raid3_ssa" ,
                    "ssa/Dialog/assets/BTL_result_1st_line_ssa",
                    "ssa/Dialog/assets/cmn_button_ok_ssa"} ); 
        private const float MOVE_SEC = 0.015f;
        private MenuStateRaid_Result m_Parent;
        private GameObject m_Root;
        private MenuSprite[] m_Sprite;
        private MenuText m_Text;
        private enum STEP {
            IN,
            SE,
            WAIT ,
            OUT ,
            END
        };
        private STEP m_State;

        private ColorPlate m_Back;
        private bool m_OKTouchFlg = false;

        /// <summary>
        /// Built by ScoreGetView only when the damage bonus score is above zero.
        /// </summary>
        public DamageBonus( MenuStateRaid_Result parent , GameObject root , int score ) {
            m_Parent = parent;
            m_Root = new GameObject( "RaidDamageBonus" );
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3( 0.0f , 0.0f , -600.0f );

            m_Sprite = new MenuSprite[ (int)SPRITE.NUM ];
            for ( int i = 0 ; i < (int)SPRITE.NUM ; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_Sprite[i].ChangeAnime( RES_PATH[i] , 0 );
                m_Sprite[i].transform.parent = m_Root.transform;
            }
            m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
            m_Sprite[(int)SPRITE.FONT].transform.localPosition = new Vector3( 0.0f , 0.0f , -1.0f );
            m_Sprite[(int)SPRITE.FONT].Play( 0 , 0 , false );
            m_Sprite[(int)SPRITE.LINE].transform.localPosition = new Vector3( 0.0f , 0.0f , -1.0f );
            m_Sprite[(int)SPRITE.OK].CreateCollision( "raid_result_dialog_ok" );
            m_Sprite[(int)SPRITE.OK].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.StartTouchBeganProc );
            m_Sprite[( int )SPRITE.OK].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.DecideStartTouchEndedProc );
            m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0f , -150.0f , 0.0f );
            m_Sprite[(int)SPRITE.OK].transform.localScale = new Vector3( 0.8f , 0.8f , 1f );
            m_Sprite[(int)SPRITE.OK].Play( 0 , ( int )BUTTON_ANIM.NONE , false );

            m_Text = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            m_Text.transform.localPosition = new Vector3( 0.0f , -25.0f , -1.0f );
            m_Text.SetText( StringTable.Instance.GetFormat("raid_get_raidscore", score) );
            m_Text.SetAlignment( TextAlignment.Center );
            m_Text.SetAnchor( TextAnchor.MiddleCenter );
            m_Text.SetRenderEnable( false , false );

            Rect screenRect = new Rect
              (0.0f , 0.0f , 639.0f , 1136.0f);
            m_Back = ColorPlate.Create( root , "ColorPlate" );
            m_Back.SetPosition( new Vector3( screenRect.x , screenRect.y , -599.0f ) );
            m_Back.SetSize( screenRect.width , screenRect.height );
            m_Back.SetColor( new Color( 0f , 0f , 0f , 0.7f ) );
            m_Back.SetVisible( true );

            m_Parent.ListItemIn( m_Root , 0 , DIR.RIGHT , MOVE_SEC );

            m_State = STEP.IN;
        }
        public void Destroy() {
            m_Back.gameObject.SetActive( false );
            GameObject.Destroy( m_Back.gameObject );
            m_Back = null;

            GameObject.Destroy( m_Root );
            m_Root = null;
        }
        /// <summary>
        /// Same steps as BattleBonus.Update; returns true only after the exit slide and fade have
        /// started and the parent reports no fade.
        /// </summary>
        public bool Update() {
            bool complete = false;
            switch ( m_State ) {
            case STEP.IN:
                if ( m_Parent.IsFade() ) {
                    break;
                }
                m_Text.SetRenderEnable( true , false );
                m_Sprite[(int)SPRITE.FONT].Play( 0 , 40 , false );
                m_State = STEP.SE;
                break;
            case STEP.SE:
                if ( m_Sprite[(int)SPRITE.FONT].GetFrame() >= 26 ) {
                    SoundPlayer.PlaySE( Sound.SE.SE010_BTL_ITEM );
                    m_State = STEP.WAIT;
                }
                break;
            case STEP.WAIT:
                break;
            case STEP.OUT:
                if ( m_Sprite[(int)SPRITE.FONT].IsAnimPlaying() == false ) {
                    iTween.FadeTo( m_Back.gameObject , iTween.Hash( "alpha" , 0.0f , "time" , 0.2f ) );
                    m_Parent.ListItemOut( m_Root , 0 , DIR.LEFT , MOVE_SEC );
                    m_State = STEP.END;
                }
                break;
            case STEP.END:
                if ( m_Parent.IsFade() == false ) {
                    complete = true;
                }
                break;
            }

            return complete;
        }
        private void StartTouchBeganProc( MenuSpriteBase sprite ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }
            {
                MenuSprite thisSprite = (MenuSprite)sprite;
                thisSprite.Play( (int)BUTTON_ANIM.DOWN_S , (int)BUTTON_ANIM.DOWN_E , false );
            }
        }
        /// <summary>
        /// Accepts OK only in WAIT, then moves to OUT and sets the flag that IsOkTouch hands out
        /// once.
        /// </summary>
        private void DecideStartTouchEndedProc( MenuSpriteBase sprite , TouchScreen.TouchState state ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }

            MenuSprite thisSprite = ( MenuSprite )sprite;
            thisSprite.Play( (int)BUTTON_ANIM.DOWN_E , (int)BUTTON_ANIM.UP_E , false );
            if ( state == TouchScreen.TouchState.Ended ) {
                if ( m_State != STEP.WAIT ) {
                    return;
                }
                SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
                m_Sprite[(int)SPRITE.FONT].Play( 50 , 59 , false );
                m_State = STEP.OUT;
                m_OKTouchFlg = true;
            }
        }
        /// <summary>
        /// One-shot read used by ScoreGetView to add the damage bonus to the earned total.
        /// </summary>
        public bool IsOkTouch() {
            if ( m_OKTouchFlg ) {
                m_OKTouchFlg = false;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Same popup flow as BattleBonus for the final-attack bonus, with a taller window, a raised
    /// title and line, and the OK button lower, at -190.
    /// </summary>
    private class WinBonus {
        private enum SPRITE {
            WINDOW = 0,
            FONT,
            LINE,
            OK,
            NUM
        };
        private readonly ReadOnlyCollection< string > RES_PATH
            = Array.AsReadOnly( new [] {
                    "ssa/Dialog/assets/dialog_win_M2_ssa" ,
                    "ssa/Menu/Result/assets/btl_result_raid_clear_ssa" ,
                    "ssa/Dialog/assets/BTL_result_1st_line_ssa",
                    "ssa/Dialog/assets/cmn_button_ok_ssa"} ); 
        private const float MOVE_SEC = 0.015f;
        private MenuStateRaid_Result m_Parent;
        private GameObject m_Root;
        private MenuSprite[] m_Sprite;
        private MenuText m_Text;
        private enum STEP {
            IN,
            SE,
            WAIT ,
            OUT ,
            END
        };
        private STEP m_State;

        private ColorPlate m_Back;
        private bool m_OKTouchFlg = false;

        /// <summary>
        /// Built by ScoreGetView first of the three popups, when the final-attack score is above
        /// zero.
        /// </summary>
        public WinBonus( MenuStateRaid_Result parent , GameObject root , int score ) {
            m_Parent = parent;
            m_Root = new GameObject( "RaidBattleBonus" );
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3( 0.0f , 0.0f , -600.0f );

            m_Sprite = new MenuSprite[ (int)SPRITE.NUM ];
            for ( int i = 0 ; i < (int)SPRITE.NUM ; i++ ) {
                m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_Sprite[i].ChangeAnime( RES_PATH[i] , 0 );
                m_Sprite[i].transform.parent = m_Root.transform;
            }
            m_Sprite[(int)SPRITE.WINDOW].transform.localPosition = new Vector3( 0.0f , 0.0f , 0.0f );
            m_Sprite[(int)SPRITE.FONT].transform.localPosition = new Vector3( 0.0f , 30.0f , -1.0f );
            m_Sprite[(int)SPRITE.FONT].Play( 0 , 0 , false );
            m_Sprite[(int)SPRITE.LINE].transform.localPosition = new Vector3( 0.0f , 45.0f , -1.0f );
            m_Sprite[(int)SPRITE.OK].CreateCollision( "raid_result_dialog_ok" );
            m_Sprite[(int)SPRITE.OK].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.StartTouchBeganProc );
            m_Sprite[( int )SPRITE.OK].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.DecideStartTouchEndedProc );
            m_Sprite[(int)SPRITE.OK].transform.localPosition = new Vector3( 0f , -190.0f , 0.0f );
            m_Sprite[(int)SPRITE.OK].transform.localScale = new Vector3( 0.8f , 0.8f , 1f );
            m_Sprite[(int)SPRITE.OK].Play( 0 , ( int )BUTTON_ANIM.NONE , false );

            // When the ranking is reported, a blank line and the report text follow the score
            // line; the text size and line spacing are set for this longer message.
            string bonusMessage = StringTable.Instance.GetFormat("raid_get_raidscore", score);
            if (m_Parent.m_IsReportUpdate == true)
            {
                bonusMessage += "\n\n";
                bonusMessage += StringTable.Instance.GetText("menu_raid_result_win_report");
            }
            m_Text = MenuSceneBase.InstantiateMenuText( m_Root ).GetComponent<MenuText>();
            m_Text.transform.localPosition = new Vector3( 0.0f , -10.0f , -1.0f );
            m_Text.SetText(bonusMessage);
            m_Text.SetAlignment( TextAlignment.Center );
            m_Text.SetAnchor( TextAnchor.MiddleCenter );
            m_Text.SetCharacterSize(10.5f);
            m_Text.SetLineSpacing(0.9f);            
            m_Text.SetRenderEnable( false , false );

            Rect screenRect = new Rect
              (0.0f , 0.0f , 639.0f , 1136.0f);
            m_Back = ColorPlate.Create( root , "ColorPlate" );
            m_Back.SetPosition( new Vector3( screenRect.x , screenRect.y , -599.0f ) );
            m_Back.SetSize( screenRect.width , screenRect.height );
            m_Back.SetColor( new Color( 0f , 0f , 0f , 0.7f ) );
            m_Back.SetVisible( true );

            m_Parent.ListItemIn( m_Root , 0 , DIR.RIGHT , MOVE_SEC );

            m_State = STEP.IN;
        }
        public void Destroy() {
            m_Back.gameObject.SetActive( false );
            GameObject.Destroy( m_Back.gameObject );
            m_Back = null;

            GameObject.Destroy( m_Root );
            m_Root = null;
        }
        /// <summary>
        /// Same steps as BattleBonus.Update, driven by ScoreGetView's WinBonus state until it
        /// returns true.
        /// </summary>
        public bool Update() {
            bool complete = false;
            switch ( m_State ) {
            case STEP.IN:
                if ( m_Parent.IsFade() ) {
                    break;
                }
                m_Text.SetRenderEnable( true , false );
                m_Sprite[(int)SPRITE.FONT].Play( 0 , 40 , false );
                m_State = STEP.SE;
                break;
            case STEP.SE:
                if ( m_Sprite[(int)SPRITE.FONT].GetFrame() >= 26 ) {
                    SoundPlayer.PlaySE( Sound.SE.SE010_BTL_ITEM );
                    m_State = STEP.WAIT;
                }
                break;
            case STEP.WAIT:
                break;
            case STEP.OUT:
                if ( m_Sprite[(int)SPRITE.FONT].IsAnimPlaying() == false ) {
                    iTween.FadeTo( m_Back.gameObject , iTween.Hash( "alpha" , 0.0f , "time" , 0.2f ) );
                    m_Parent.ListItemOut( m_Root , 0 , DIR.LEFT , MOVE_SEC );
                    m_State = STEP.END;
                }
                break;
            case STEP.END:
                if ( m_Parent.IsFade() == false ) {
                    complete = true;
                }
                break;
            }

            return complete;
        }
        private void StartTouchBeganProc( MenuSpriteBase sprite ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }
            {
                MenuSprite thisSprite = (MenuSprite)sprite;
                thisSprite.Play( (int)BUTTON_ANIM.DOWN_S , (int)BUTTON_ANIM.DOWN_E , false );
            }
        }
        /// <summary>
        /// Accepts OK only in WAIT; the exit frames 50-59 then play before OUT fades the plate and
        /// slides the popup away.
        /// </summary>
        private void DecideStartTouchEndedProc( MenuSpriteBase sprite , TouchScreen.TouchState state ) {
            if ( m_State != STEP.WAIT ) {
                return;
            }

            MenuSprite thisSprite = ( MenuSprite )sprite;
            thisSprite.Play( (int)BUTTON_ANIM.DOWN_E , (int)BUTTON_ANIM.UP_E , false );
            if ( state == TouchScreen.TouchState.Ended ) {
                if ( m_State != STEP.WAIT ) {
                    return;
                }
                SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
                m_Sprite[(int)SPRITE.FONT].Play( 50 , 59 , false );
                m_State = STEP.OUT;
                m_OKTouchFlg = true;
            }
        }
        /// <summary>
        /// One-shot read used by ScoreGetView to add the final-attack score to the earned total.
        /// </summary>
        public bool IsOkTouch() {
            if ( m_OKTouchFlg ) {
                m_OKTouchFlg = false;
                return true;
            }
            return false;
        }
    }
}
