/*
 * Drives the PVP matchmaking screen as a per-frame phase machine. Init clears the pending state
 * and builds a wait animation with a countdown text under m_Root. Update then moves from IN to
 * MATCHING_START, which starts PVPNetworkManager matching, and on to WAIT, which polls the
 * connection each frame while counting down m_Timer. A connection leads to GO_BATTLE and the party
 * setting state. A timeout opens a Yes/No dialog that either returns to the PVP top state or
 * restarts matching. Every exit goes through StateOut into OUT, which waits StateChangeSec before
 * applying m_NextState and finishing.
 */
using UnityEngine;

public class MenuStatePvp_Matching : MenuStateBase
{
    const float MATCHING_TIMEUP = 60f; // マッチング成立時間

    enum Phase
    {
        IN = 0,
        MATCHING_START,         // マッチング開始
        WAIT,                   // 待機
        GO_BATTLE,              // 戦闘へ

        TIMEUP,                 // リトライ選択
        CANCEL,                 // キャンセル

        OUT,                    // しまい
        ERROR,

        END,
    }

    GameObject m_Root = null;   // 全親

    GameObject m_WaitIcon;      // 待機硬直
    MenuText m_RemainTime;      // マッチングタイマー

    /// <summary>
    /// -1 means no state was requested. Only the return button and the Yes answer of the timeout
    /// dialog set it, so the battle path, which calls ReqChangeState itself, leaves OUT with
    /// nothing more to request.
    /// </summary>
    int m_NextState = 0;        // 次のステートを決定していれば格納しておく

    /// <summary>
    /// Seconds left, counted down by Time.deltaTime in WAIT and reset to MATCHING_TIMEUP on each
    /// matching start, retries included.
    /// </summary>
    float m_Timer = 0;          // マッチング成立時間

    /// <summary>
    /// Set from isConnected in WAIT and read by StateOut to decide whether the cancel step runs.
    /// </summary>
    bool m_MatchingOk = false;  //成立フラグ



    public MenuStatePvp_Matching( MenuSceneMain parent ) : base( parent )
    {
    }


    ~MenuStatePvp_Matching()
    {
    }


    /** 初期化 */
    public override void Init()
    {
        // Cleared here so that a pending state or match flag from an earlier visit does not carry
        // into OUT or StateOut.
        m_NextState = -1;
        m_MatchingOk = false;

        m_ParentScene.SetReturnObjRenderEnable( true );

        Load();
    }



    /** ロード開始 */
    private void Load()
    {
        /** 全親 */
        m_Root = new GameObject( "State_PVPTop" );
        m_Root.transform.localPosition = new Vector3( 0, 0, 0 );


        /** ネットワーク中アニメ */
        MenuSprite waitAnime = MenuSceneBase.InstantiateMenuSsSprite( m_Root ).GetComponent<MenuSprite>();
        waitAnime.transform.localPosition = new Vector3( 0, 200, 0 );
        waitAnime.ChangeAnime( "ssa/Menu/PVP/assets/matching_base_anime_1_ssa", 0 );
        m_WaitIcon = waitAnime.gameObject;
        m_WaitIcon.SetActive( false );

        /** マッチング時間 */
        m_RemainTime = MenuSceneBase.InstantiateMenuText( m_WaitIcon ).GetComponent<MenuText>();
        m_RemainTime.transform.localPosition = new Vector3( 0, -22, -5 );
        m_RemainTime.SetAlignment( TextAlignment.Center );
        m_RemainTime.SetAnchor( TextAnchor.LowerCenter );
        m_RemainTime.ChangeFont( "font/Custom/font_typeC" );
        m_RemainTime.SetCharacterSize( 10 );
        m_RemainTime.SetText( string.Empty );



        CircleMenu.Instance.SetVisible( false );

        /** ステータスメニュー表示設定 */
        StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
        StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.PVP_MATCHING );


        SetPhase( (int)Phase.IN );
    }


    /** 戻るボタン */
    public override void ProcReturnBtn()
    {
        /** 次ステートへ */
        m_NextState = (int)MenuSceneMain.MenuState.Pvp_Top;

        // The network manager is destroyed before leaving, as the Yes answer of the timeout dialog
        // also does.
        PVPNetworkManager.DestroyInstance();

        this.StateOut();
    }


    public override void Update()
    {
        switch( GetPhase() )
        {
            case (int)Phase.IN:
                /** INからマッチング開始に飛ばす */
                if( this.IsInitPhase() == true )
                {
                    SetPhase( (int)Phase.MATCHING_START );
                }
                break;

            case (int)Phase.MATCHING_START:
                /** マッチング設定 */
                m_Timer = MATCHING_TIMEUP;
                m_MatchingOk = false;
                m_WaitIcon.SetActive( true );
                m_ParentScene.SetActiveConnecting( true );

                /** マッチング開始 */
                PVPNetworkManager instance = PVPNetworkManager.Instance;
                instance.DebugGUI = false;
                instance.StartMatching( false ); //goDirectBattle:false

                SetPhase( (int)Phase.WAIT );
                break;

            case (int)Phase.WAIT:
                /** 待機出来る */
                PVPNetworkManager pvpInstance = PVPNetworkManager.Instance;
                // Polled every frame; the wait ends as soon as isConnected returns true.
                m_MatchingOk = pvpInstance.isConnected();

                /** 成立したら表示 */
                if( m_MatchingOk )
                {
                    m_WaitIcon.SetActive( false );
                    m_ParentScene.SetActiveConnecting( false );

                    SetPhase( (int)Phase.GO_BATTLE );

                }
                else //成立していなければ時間を測る
                {
                    m_Timer -= Time.deltaTime;
                    if( m_Timer <= 0 )
                    {
                        /** マイナス値入っちゃうと分＆秒切り替わりがわずらわしいので。 */
                        m_Timer = -1;
                        m_WaitIcon.SetActive( false );
                        m_ParentScene.SetActiveConnecting( false );

                        SetPhase( (int)Phase.TIMEUP );
                    }

                    /** UI更新 */
                    int min = ( (int)m_Timer + 1 ) / 60;
                    int sec = ( (int)m_Timer + 1 ) % 60;
                    string str = string.Format( "{0:00}:{1:00}", min, sec );
                    m_RemainTime.SetText( str );
                }
                break;

            case (int)Phase.TIMEUP:
                if( this.IsInitPhase() == true )
                {
                    /** メッセージダイアログを出す */
                    m_ParentScene.SetButtonEnable( false );

                    //仮SE
                    m_ParentScene.GetMenuMessageDialog().PlaySE();
                    m_ParentScene.MessageDialogUseBG();
                    m_ParentScene.DispMessageDialog( "仮:対戦相手が見つかりませんでした。\n対戦メニューに戻りますか？",
                        MenuMessageDialog.Type.YesNo,
                        (isYes) => {
                            m_ParentScene.SetButtonEnable( true );

                            if( isYes == true )
                            {
                                /** 次ステートへ */
                                m_NextState = (int)MenuSceneMain.MenuState.Pvp_Top;
                                PVPNetworkManager.DestroyInstance();
                                this.StateOut();
                            }
                            else
                            {
                                //リトライ
                                SetPhase( (int)Phase.MATCHING_START );
                            }
                        } );
                }
                break;

            case (int)Phase.OUT:
                // Stays in OUT for StateChangeSec before requesting the next state and marking
                // this state finished. END has no case, so Update does nothing afterwards.
                if( GetPhaseSec() >= StateChangeSec )
                {
                    if( m_NextState != -1 )
                    {
                        ReqChangeState( (MenuSceneMain.MenuState)m_NextState );
                    }
                    SetFinishState( true );
                    SetPhase( (int)Phase.END );
                }
                break;

            case (int)Phase.GO_BATTLE:
                // The PVP battle type and ids are stored in BattleSetting before the party setting
                // state is requested. StateOut then runs the OUT wait, where m_NextState is still
                // -1.
                BattleSetting.instance.m_BattleType = BattleSetting.BATTLE_TYPE.PVP;
                BattleSetting.instance.m_StageId = 1;
                BattleSetting.instance.m_MissionId = 1;
                this.ReqChangeState( MenuSceneMain.MenuState.PartySetting );
                this.StateOut();
                break;

        }


        return;
    }


    /** しまう時 */
    public override void StateOut()
    {
        // Hides the wait UI on every exit path, including the return button pressed during WAIT.
        m_WaitIcon.SetActive( false );
        m_ParentScene.SetActiveConnecting( false );

        if( !m_MatchingOk ) //連打していると成立状態で戻る可能性アリ。それ回避
        {
            MatchingCancel();
        }

        SetPhase( (int)Phase.OUT );
    }


    public void MatchingCancel()
    {
    }


    /** 破棄 */
    public override void Destroy()
    {
        // Destroying the root also removes the wait animation and the countdown text, which are
        // its descendants.
        GameObject.Destroy( m_Root );
        m_Root = null;
    }



    /** ボタンの制御 */
    private void SetButtonEnable( bool flg )
    {
        m_ParentScene.SetButtonEnable( flg );
        CircleMenu.Instance.SetEnable( flg );
    }


    /** onGUI */
    public override void OnGUI()
    {

    }
}
