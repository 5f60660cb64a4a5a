/*
 * Builds the raid menu screen's UI and the small windows, dialogs and animations around it.
 * RaidInfomation owns a top panel (boss status window, score window, helper log) and a boss image;
 * In and Out slide them on and off with iTween, while Update steps a NONE/IN/WAIT/OUT timer.
 * LoadStart must run before UpdateView can build the boss image. The nested dialogs share one
 * pattern: Create then Init builds hidden objects, OpenDialogWindow shows them, Update advances a
 * state machine that ends in Close and then None, and the caller polls IsClose and GetCloseEvent.
 * Static escape-time helpers are shared by the boss windows and the home icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidInfomation : MonoBehaviour
{
    static readonly string COLNAME_HELPBTN	    = "raid_top_helpbtn";
	private  const    string COLNAME_ESCAPEBTN	= "raid_top_escapebtn";
    private const string COLNAME_ICON           = "raid_top_icon_";
    private const string COLNAME_BUTTON         = "raid_top_button_";

    /// <summary>
    /// Collision-name prefixes for dialog buttons. Each dialog appends its own type name, for
    /// example "raid_top_dialog_btn_l_" + "BPRecoverDialog", so the left buttons of BPRecoverDialog
    /// and EncountDialog get different names and each TouchEndedProc_Dialog can match its own
    /// buttons by string.
    /// </summary>
    static readonly string COLNAME_DIALOG_BTN_L = "raid_top_dialog_btn_l_";
    static readonly string COLNAME_DIALOG_BTN_C = "raid_top_dialog_btn_c_";
    static readonly string COLNAME_DIALOG_BTN_R = "raid_top_dialog_btn_r_";

    /// <summary>
    /// Off-screen offsets. OBJ_TOP_POSY_OUT is the y at which the top panel rests while hidden: In
    /// tweens it to 0 and Out back to 400. OBJ_R_POSX_OUT is also used as a y by RaidScoreWindow,
    /// and OBJ_L_POSX_OUT as the damage sprite's x.
    /// </summary>
    static readonly float OBJ_R_POSX_OUT =  320f;
    static readonly float OBJ_L_POSX_OUT = -320f;
    static readonly float OBJ_TOP_POSY_OUT = 400f;

    /// <summary>
    /// The boss image settles at y -70 after In. BOSS_IMG_POSZ (50) is its z depth, and is also
    /// used as the y target in Out and as an x shift in BossInfoWindow. Out runs the boss-image
    /// tweens for sec * 0.6, so a 0.2 s exit spends 0.12 s on them.
    /// </summary>
    static readonly float BOSS_IMG_POSY = -70f;
    static readonly float BOSS_IMG_POSZ = 50f;
    static readonly float BOSS_IMG_OUT_SPEED = 0.6f;
    /// <summary>
    /// Fixed time that ItemAttackDialog.OpenDialogWindow passes to Open. It becomes the scale-in
    /// length and the wait before the buttons are enabled.
    /// </summary>
    static readonly float LOADING_WAIT_SEC = 0.2f;

    /// <summary>
    /// Parent of the boss status window, score window and helper log, so one tween on it moves all
    /// three. The boss image, no-boss sprite and red plate hang off this object instead and are
    /// tweened on their own.
    /// </summary>
    private GameObject m_ObjTop              = null;
    private MenuPlane  m_BossImg             = null;
    private MenuSprite m_BossNoAppear        = null;
    private Texture    m_BossTex             = null;
    private Texture    m_BossTexMask         = null;
    private string     m_BossImgName         = null;
    private bool       m_IsResourceError     = false;
    /// <summary>
    /// m_IsLoaded and m_LoadTexNum are the two counters IsLoaded compares; LoadStart zeroes both.
    /// </summary>
    private int        m_IsLoaded            = 0;
    private int        m_LoadTexNum          = 0;
    /// <summary>
    /// Drives Update: IN waits m_ChangeSec and then shows the red plate, WAIT pulses it, OUT hides
    /// the image and fades the plate, and then the state returns to NONE. m_Timer counts seconds
    /// since the last SetState.
    /// </summary>
    private State      m_State               = State.NONE;
    private float      m_ChangeSec           = 0.0f;
    private float      m_Timer               = 0.0f;

    private ColorPlate m_BossWeakEff         = null;
    private MenuSprite m_BossDmgEff          = null;
    /// <summary>
    /// Current alpha of the red weak plate and the per-frame step added to it. The step flips sign
    /// at 0 and at WEAK_EFF_MAX, so the alpha bounces between them.
    /// </summary>
    private float      m_WeakEffAlpha        = 0f;
    private float      m_WeakEffAlphaAdd     = 0f;
    /// <summary>
    /// Raised by LoadStart when the boss has 25% HP or less, and cleared whenever
    /// CreateBossDataWindow rebuilds. CreateBossImg reads it to decide whether to add the damage
    /// sprite and the red plate.
    /// </summary>
    private bool       m_UseWeakEff          = false;
    /// <summary>
    /// Per-frame alpha step and ceiling. Going from 0 to 0.35 at 0.007 takes 50 frames, and coming
    /// back takes another 50. The step is per frame, not per second, so the pulse speed follows the
    /// frame rate.
    /// </summary>
    static readonly float WEAK_EFF     = 0.007f;
    static readonly float WEAK_EFF_MAX = 0.35f;

    private BossInfoWindow     m_BossInfoWindow  = null;
    private RaidScoreWindow    m_RaidScoreWindow = null;
    private HelperLogView      m_HelperLogView   = null;

    /// <summary>
    /// Layout choice for RaidScoreWindow. Default adds the points-to-next-reward line; Default_mini
    /// and Dialog show only the score, each with its own frame and position.
    /// </summary>
    public enum ScoreView
    {
        Default,
        Default_mini,
        Dialog,
    }

    private enum State
    {
        NONE,
        IN,
        WAIT,
        OUT,
    }

    /// <summary>
    /// AddComponent runs Awake, and so Load, at once, before the parent is set. The children Load
    /// builds are parented to this object, so they follow it when it is then moved under parent at
    /// the local origin.
    /// </summary>
    public static RaidInfomation Create( GameObject parent )
    {
        RaidInfomation obj = new GameObject("RaidInfomation").AddComponent<RaidInfomation>();
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
        return obj;
    }

    void Awake()
    {
        m_State = State.NONE;
        Load();
    }

    /// <summary>
    /// Builds the hidden top panel. The forced CreateBossDataWindow builds the status window
    /// whether or not one exists; any no-boss sprite it creates stays hidden until In. The panel is
    /// parked at y 400 only after its children exist, and UpdateView runs last to refresh the boss
    /// and log state.
    /// </summary>
    private void Load()
    {
        m_ObjTop = new GameObject("Obj_Top");
        m_ObjTop.transform.parent = transform;
        m_ObjTop.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

        CreateBossDataWindow( true );
        if( m_BossImg != null )
        {
            m_BossImg.SetRenderEnable( false );
        }
        if( m_BossNoAppear != null )
        {
            m_BossNoAppear.SetRenderEnable( false );
        }
        if( m_BossWeakEff != null )
        {
            m_BossWeakEff.SetVisible( false );
        }

        m_RaidScoreWindow = RaidScoreWindow.Create( m_ObjTop, ScoreView.Default );

        m_HelperLogView = HelperLogView.Create( m_ObjTop );
        m_HelperLogView.SetPosition( new Vector3( -305f, 213f, 0f ) );
        m_HelperLogView.SetText( string.Empty );

        // Parks the panel above the screen; In tweens its local y back to 0.
        m_ObjTop.transform.localPosition = new Vector3( 0.0f, OBJ_TOP_POSY_OUT, 0.0f );

        // The red pulse starts at alpha 0 and rises first.
        m_WeakEffAlphaAdd = WEAK_EFF;
        m_WeakEffAlpha    = 0f;

        UpdateView();
    }

    /// <summary>
    /// Ignores calls made before Load has created the log view. Otherwise the text goes to
    /// HelperLogView.SetText, which turns newlines into spaces so it scrolls on one line.
    /// </summary>
    public void SetHelperText( string str )
    {
        if( m_HelperLogView == null )
        {
            return;
        }
        m_HelperLogView.SetText( str );
    }

    /// <summary>
    /// Every state change restarts m_Timer, so IN and OUT each measure their own m_ChangeSec from
    /// the moment they began.
    /// </summary>
    private void SetState( State st )
    {
        m_State = st;
        m_Timer = 0.0f;
    }

    /// <summary>
    /// Slides everything on over sec seconds. UpdateView runs first, so a boss image that LoadStart
    /// has made possible since the last call exists before its tweens start. The image grows from
    /// its created scale (0, 1.3) at y 30 to (1, 1) at y -70. The no-boss sprite slides from x -839
    /// to -319. The red plate stays hidden until Update leaves IN.
    /// </summary>
    public void In( float sec = 0.2f )
    {
        m_ChangeSec = sec;
        UpdateView();
        iTween.MoveTo( m_ObjTop, iTween.Hash( "y",0 ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
        if( m_BossImg != null )
        {
            m_BossImg.SetRenderEnable( true );
            if( m_BossDmgEff != null )
            {
                m_BossDmgEff.transform.localScale = new Vector3( 1f, 1f, 1f );
            }
            iTween.MoveTo( m_BossImg.gameObject, iTween.Hash( "y",BOSS_IMG_POSY ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
            iTween.ScaleTo( m_BossImg.gameObject, iTween.Hash( "x",1f ,"y",1f ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
        }
        if( m_BossNoAppear != null )
        {
            m_BossNoAppear.SetRenderEnable( true );
            m_BossNoAppear.transform.localScale = new Vector3( 1f, 1f, 1f );
            iTween.MoveTo( m_BossNoAppear.gameObject, iTween.Hash( "x",-319 ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
        }
        SetState( State.IN );
        // Switches the helper log's text area to moving while the panel is shown.
        m_HelperLogView.SetMovingFlg( true );
    }

    /// <summary>
    /// Clears the helper text and slides everything off over sec seconds. The boss image moves to y
    /// 50 and squeezes to width 0 and height 1.1 in sec * BOSS_IMG_OUT_SPEED. Update hides it once
    /// that shorter time has passed. The no-boss sprite returns to x -839 over the full sec.
    /// </summary>
    public void Out( float sec = 0.2f )
    {
        m_HelperLogView.SetText( string.Empty );
        m_ChangeSec = sec;
        iTween.MoveTo( m_ObjTop, iTween.Hash( "y",OBJ_TOP_POSY_OUT ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
        if( m_BossImg != null )
        {
            iTween.MoveTo( m_BossImg.gameObject, iTween.Hash( "y",BOSS_IMG_POSZ ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec * BOSS_IMG_OUT_SPEED ) );
            iTween.ScaleTo( m_BossImg.gameObject, iTween.Hash( "x",0f ,"y",1.1f ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec * BOSS_IMG_OUT_SPEED ) );
        }
        if( m_BossNoAppear != null )
        {
            iTween.MoveTo( m_BossNoAppear.gameObject, iTween.Hash( "x",-839 ,"islocal",true ,"easeType","easeOutExpo", "loopType","none" , "time",sec ) );
        }
        SetState( State.OUT );
    }

    /// <summary>
    /// Frame-driven state machine fed by In and Out. m_Timer grows every frame, even in NONE, and
    /// SetState resets it.
    /// </summary>
    void Update()
    {
        m_Timer += Time.deltaTime;
        switch( m_State )
        {
        case State.IN:
            // The red plate is made visible only after the In tween time has passed, at the alpha
            // the pulse last reached, so it does not appear while the image is still growing.
            if( m_Timer > m_ChangeSec )
            {
                if( m_BossWeakEff != null )
                {
                    m_BossWeakEff.SetVisible( true );
                    m_BossWeakEff.SetAlpha( m_WeakEffAlpha );
                }
                SetState( State.WAIT );
            }
            break;
        case State.WAIT:
            // The plate is set to the old alpha before the step is added, so it lags one step
            // behind. Example: at 0.343 the plate shows 0.343 and the alpha becomes 0.35, reaching
            // the ceiling, so the step turns to -0.007. The next frames show 0.35, 0.343, 0.336
            // and so on down to 0, where the step turns upward again. The clamps keep float
            // rounding inside 0 to 0.35.
            if( m_UseWeakEff && m_BossWeakEff != null )
            {
                m_BossWeakEff.SetAlpha( m_WeakEffAlpha );
                m_WeakEffAlpha += m_WeakEffAlphaAdd;
                if( m_WeakEffAlpha <= 0f )
                {
                    m_WeakEffAlpha    = 0f;
                    m_WeakEffAlphaAdd = WEAK_EFF;
                }
                if( m_WeakEffAlpha >= WEAK_EFF_MAX )
                {
                    m_WeakEffAlpha    = WEAK_EFF_MAX;
                    m_WeakEffAlphaAdd = -WEAK_EFF;
                }
            }
            break;
        case State.OUT:
            // The image is hidden as soon as its shorter exit tween is done. The IsRenderEnable
            // check keeps it from being switched off again every frame.
            if( m_BossImg != null && m_BossImg.IsRenderEnable() && m_Timer >= m_ChangeSec * BOSS_IMG_OUT_SPEED )
            {
                m_BossImg.SetRenderEnable( false );
            }
            // The red plate fades by 0.02 per frame, clamped at 0; from the 0.35 peak that takes
            // 18 frames. The fade runs only while the state is OUT.
            if( m_BossWeakEff != null && m_WeakEffAlpha > 0f )
            {
                m_WeakEffAlpha -= 0.02f;
                if( m_WeakEffAlpha < 0f )
                {
                    m_WeakEffAlpha = 0f;
                }
                m_BossWeakEff.SetAlpha( m_WeakEffAlpha );
            }
            // After the full sec the machine returns to NONE, where Update only advances m_Timer.
            if( m_Timer >= m_ChangeSec )
            {
                SetState( State.NONE );
            }
            break;
        }
    }

    /// <summary>
    /// Refreshes the boss status window, rebuilding it if a boss appeared or left. It then builds
    /// the boss image only when LoadStart has loaded a texture, no image exists yet and a boss is
    /// current. A rebuild destroys the old image, so the next call that has a texture makes a new
    /// one.
    /// </summary>
    public void UpdateView()
    {
        CreateBossDataWindow( false );
        if( m_BossImg == null && m_BossTex != null && RaidStatusManager.GetBossData() != null )
        {
            CreateBossImg();
        }
        m_HelperLogView.UpdateView();
    }

    /// <summary>
    /// Same remaining-time text that EnergyRecoverTimeWindow shows, taken from MissionDialogBase.
    /// </summary>
    public string GetStrTimeRecoverFull()
    {
        return MissionDialogBase.GetUserStaminaRemainTime();
    }

    /// <summary>
    /// Keeps or rebuilds the boss visuals. Unless forced, an existing window whose IsBossAppearView
    /// matches RaidStatusManager.IsBossAppear is kept and, if a boss is up, refreshed. Otherwise
    /// the status window, boss image, no-boss sprite and red plate are destroyed, and a new status
    /// window is made from the current BossData. With no boss, a no-boss sprite is added off-screen
    /// at x -839.
    /// </summary>
    private void CreateBossDataWindow( bool force = false )
    {
        RaidStatusManager.BossData bossData = RaidStatusManager.GetBossData();
        // Example: the window was built while no boss existed, so IsBossAppearView is false; once
        // a boss appears, IsBossAppear is true and the mismatch forces a full rebuild with the new
        // data.
        if( !force && m_BossInfoWindow != null && RaidStatusManager.IsBossAppear() == m_BossInfoWindow.IsBossAppearView() )
        {
            if( RaidStatusManager.IsBossAppear() )
            {
                m_BossInfoWindow.UpdateView();
            }
            return;
        }

        if( m_BossInfoWindow != null )
        {
            Destroy( m_BossInfoWindow.gameObject );
            m_BossInfoWindow = null;
        }
        if( m_BossImg != null )
        {
            // Destroying the boss image also removes the damage sprite, which CreateBossImg
            // parents to it.
            Destroy( m_BossImg.gameObject );
            m_BossImg = null;
        }
        if( m_BossNoAppear != null )
        {
            Destroy( m_BossNoAppear.gameObject );
            m_BossNoAppear = null;
        }
        if( m_BossWeakEff != null )
        {
            Destroy( m_BossWeakEff.gameObject );
            m_BossWeakEff = null;
        }
        // A rebuild drops the weak flag. LoadStart must therefore run after the last rebuild for
        // CreateBossImg to add the weak effects.
        m_UseWeakEff = false;

        m_BossInfoWindow = BossInfoWindow.Create( m_ObjTop, bossData, BossInfoWindow.Type.MENU );
        if( bossData == null )
        {
            // Parented to this object rather than m_ObjTop, so In and Out slide it along x on its
            // own.
            m_BossNoAppear = MenuSceneBase.InstantiateMenuSsSprite( gameObject ).GetComponent<MenuSprite>();
            m_BossNoAppear.name = "NoBossImg";
            m_BossNoAppear.transform.localPosition = new Vector3( -839f, 568f, BOSS_IMG_POSZ );
            m_BossNoAppear.ChangeAnime( "ssa/Menu/Raid/assets/boss_undiscovered_anime_1_ssa" , 1 );
        }
    }

    /// <summary>
    /// Builds the 640x640 boss plane from the texture LoadStart loaded, parented to this object. It
    /// starts at y 30 with scale (0, 1.3), so In's tweens unfold it to full width and drop it to y
    /// -70. The name built from the boss ID, for example ID "12" becoming "raidboss012", selects
    /// the damage animation.
    /// </summary>
    private void CreateBossImg()
    {
        RaidStatusManager.BossData bossData = RaidStatusManager.GetBossData();
        if( bossData == null )
        {
            return;
        }

        string imgName = "raidboss" + int.Parse(bossData.m_BossID).ToString("D3");
        m_BossImg = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
        m_BossImg.transform.parent = transform;
        m_BossImg.transform.localPosition = new Vector3( 0.0f, BOSS_IMG_POSY, BOSS_IMG_POSZ );
        m_BossImg.SetTexture( m_BossTex, m_BossTexMask, false );
        m_BossImg.SetSize( 640.0f , 640.0f );
        m_BossImg.transform.localScale = new Vector3( 0f, 1.3f, 1f );
        m_BossImg.transform.localPosition = new Vector3( 0.0f, 30f, BOSS_IMG_POSZ );

        // The damage sprite and the red pulse plate only exist when LoadStart flagged the boss as
        // weak.
        if( m_UseWeakEff )
        {
            // Child of the boss image, so it moves and scales with it. It sits at x OBJ_L_POSX_OUT
            // (-320) and y 568 in the image's local space.
            m_BossDmgEff = MenuSceneBase.InstantiateMenuSsSprite( m_BossImg.gameObject ).GetComponent<MenuSprite>();
            m_BossDmgEff.transform.localPosition = new Vector3( OBJ_L_POSX_OUT, 568f, -2f );
            m_BossDmgEff.transform.localScale    = new Vector3( 1f, 1f, 1f );
            m_BossDmgEff.ChangeAnime( "ssa/Menu/Raid/assets/damage_" + imgName + "_anime_1_ssa" , 0 );

            // The 739x1236 red plate sits at z 40, hidden and at alpha 0 until Update leaves IN.
            // The pulse restarts from 0.
            m_BossWeakEff = ColorPlate.Create( gameObject , "ColorPlate" );
            m_BossWeakEff.SetVisible( false );
            m_BossWeakEff.SetPosition( new Vector3( 0f, 0f, 40f ) );
            m_BossWeakEff.SetSize( 739.0f , 1236.0f );
            m_BossWeakEff.SetColor( Color.red );
            m_BossWeakEff.SetAlpha( 0f );
            m_WeakEffAlpha = 0f;
        }
    }

    /// <summary>
    /// Clears the previous texture and load state, then, if a boss exists, loads its image
    /// synchronously with Resources.Load. The HP ratio picks the variant: 200 of 1000 HP is 0.2, at
    /// or under 0.25, so suffix "c" is used and m_UseWeakEff is raised; 600 of 1000 uses "b". Boss
    /// ID "7" with suffix "c" gives "raidboss007c". The ID must parse as an integer. The flag is
    /// only raised here; CreateBossDataWindow's rebuild clears it.
    /// </summary>
    public void LoadStart()
    {
        m_BossTex         = null;
        m_BossTexMask     = null;
        m_IsLoaded        = 0;
        m_IsResourceError = false;
        m_LoadTexNum      = 0;

        RaidStatusManager.BossData bossData = RaidStatusManager.GetBossData();
        if( bossData == null )
        {
            return;
        }

        float per = (float)bossData.m_Hp / bossData.m_MaxHp;
        string imgName = "raidboss" + int.Parse(bossData.m_BossID).ToString("D3");
        string suffix  = "b";
        if( per <= 0.25f )
        {
            m_UseWeakEff = true;
            suffix = "c";
        }
        m_BossImgName = imgName + suffix;
        m_BossTex = Resources.Load( "image/RaidBoss/" + m_BossImgName ) as Texture;
    }

    /// <summary>
    /// Reports true once m_IsLoaded has reached m_LoadTexNum. LoadStart sets both to 0, so it
    /// reports true right after that call.
    /// </summary>
    public bool IsLoaded()
    {
        if( m_IsLoaded < m_LoadTexNum )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the error flag that LoadStart resets.
    /// </summary>
    public bool IsLoadError()
    {
        return m_IsResourceError;
    }

    /// <summary>
    /// Null data gives an empty string rather than a time, so HomeIcon shows nothing when no boss
    /// is current.
    /// </summary>
    public static string GetBossEscapeTimeStr( RaidStatusManager.BossData bossData )
    {
        if( bossData == null )
        {
            return string.Empty;
        }
        return GetBossEscapeTimeStr( bossData.m_EndTime );
    }

    /// <summary>
    /// Treats the difference from now as seconds and formats it as minutes and zero-padded seconds
    /// after the "あと " prefix. Minutes are not capped at 59: 3725 seconds left gives "あと 62:05".
    /// Zero or less gives "あと 0:00", which also covers an endTime of -1.
    /// </summary>
    public static string GetBossEscapeTimeStr( long endTime )
    {
        long timeSpan = endTime - GameTimer.GetNowTime();
        if( timeSpan > 0 )
        {
            long min = timeSpan / 60;
            long sec = timeSpan % 60;
            return "あと " + min + ":" + sec.ToString("00");
        }
        return "あと 0:00";
    }

    /// <summary>
    /// No boss, or a negative end time, counts as little time left. UpdateTimer writes -1 once a
    /// boss has escaped.
    /// </summary>
    public static bool GetBossEscapeTimeIsFew( RaidStatusManager.BossData bossData )
    {
        if( bossData == null || bossData.m_EndTime < 0 )
        {
            return true;
        }
        return GetBossEscapeTimeIsFew( bossData.m_EndTime - GameTimer.GetNowTime() );
    }

    /// <summary>
    /// Little time means 1800 or fewer seconds, that is 30:00 or under in the text above; 1801 does
    /// not count.
    /// </summary>
    public static bool GetBossEscapeTimeIsFew( long span )
    {
        return ( span <= 1800 );
    }

    /// <summary>
    /// Red for little time, green otherwise. BossInfoWindow.UpdateTimer uses white when the time
    /// stops counting as little.
    /// </summary>
    public static Color GetBossEscapeTimeStrColor( bool time_few )
    {
        if( time_few )
        {
            return Color.red;
        }
        return Color.green;
    }

    /// <summary>
    /// Boss status panel made of a frame, name, level, HP text and gauge, escape timer and weapon
    /// icon, laid out per Type. Init builds everything once from the BossData it is given.
    /// UpdateView refreshes the HP and level parts, and Update refreshes the timer every frame.
    /// </summary>
    public class BossInfoWindow : MonoBehaviour
    {
        /// <summary>
        /// MENU places the frame for the raid top screen. DIALOG_ICON and DIALOG_ONLY use the
        /// dialog frame, and DIALOG_ICON also adds a boss thumbnail and shifts the frame right.
        /// </summary>
        public enum Type
        {
            MENU,
            DIALOG_ICON,
            DIALOG_ONLY,
        };

        private RaidStatusManager.BossData  m_BossData = null;
        private MenuSprite m_BossDataWindow  = null;
        private MenuSprite m_HpGauge         = null;
        private MenuText   m_TextTimeEscape  = null;
        private MenuText   m_TextName        = null;
        private MenuText   m_TextLv          = null;
        private MenuText   m_TextHp          = null;
        /// <summary>
        /// m_BossWindowView is true when Init had BossData; RaidInfomation compares it with
        /// IsBossAppear to decide on a rebuild. m_ChangeEscapeTimeCol records whether the timer
        /// text is in its little-time colour, so the colour changes only when that state flips.
        /// </summary>
        private bool       m_BossWindowView  = false;
        private bool       m_ChangeEscapeTimeCol = false;
        private Type       m_DialogType      = Type.DIALOG_ICON;

        public static BossInfoWindow Create( GameObject root , RaidStatusManager.BossData bossData, Type dialogType = Type.DIALOG_ICON )
        {
            BossInfoWindow obj = new GameObject("BossInfoWindow").AddComponent<BossInfoWindow>();
            obj.transform.parent = root.transform;
            obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

            obj.Init( bossData, dialogType );
            return obj;
        }

        /// <summary>
        /// Builds the panel. The frame animation depends on dialog type and rarity, and null
        /// BossData uses the normal frame; it is stopped with Stop(0). A "Status" child, offset per
        /// type, holds the texts, gauge and icon. With data, the texts are created and then filled
        /// by UpdateView and UpdateTimer at the end. Without data, only the not-encountered message
        /// is added and the data fields stay null, which UpdateView guards through m_BossData.
        /// </summary>
        private void Init( RaidStatusManager.BossData bossData, Type dialogType )
        {
            m_DialogType = dialogType;

            m_BossData = bossData;
            m_BossDataWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_BossDataWindow.transform.parent = transform;
            m_BossDataWindow.SetPlayAtStart( false );
            if( m_DialogType != Type.MENU )
            {
                m_BossDataWindow.transform.localPosition = new Vector3( 0.0f, 0.0f, 0f );
                if( m_BossData != null )
                {
                    if( m_BossData.m_IsRare )
                    {
                        m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste2_rare_ssa" , 1 );
                    }
                    else
                    {
                        m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste2_anime_1_ssa" , 1 );
                    }
                }
                else
                {
                    m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste2_anime_1_ssa" , 1 );
                }
            }
            else
            {
                m_BossDataWindow.transform.localPosition = new Vector3( -350.0f, 568.0f, 0f );
                if( m_BossData != null )
                {
                    if( m_BossData.m_IsRare )
                    {
                        m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste_rare_ssa" , 1 );
                    }
                    else
                    {
                        m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste_anime_1_ssa" , 1 );
                    }
                }
                else
                {
                    m_BossDataWindow.ChangeAnime( "ssa/Menu/Raid/assets/boss_ste_anime_1_ssa" , 1 );
                }
            }
            m_BossDataWindow.Stop( 0 );
            GameObject obj = new GameObject("Status");
            obj.transform.parent = m_BossDataWindow.transform;
            switch( m_DialogType )
            {
                case Type.MENU:        obj.transform.localPosition = new Vector3(  32.0f, 0.0f, 0.0f ); break;
                case Type.DIALOG_ICON: obj.transform.localPosition = new Vector3(-418.0f, 282f, 0f ); break;
                case Type.DIALOG_ONLY: obj.transform.localPosition = new Vector3(-418.0f, 282f, 0f ); break;
            }
            if( m_BossData != null )
            {
                m_BossWindowView = true;

                // raidBoss decides the weapon icon further down.
                M_raid_boss raidBoss = RaidTable.Get( m_BossData.m_BossID );

                m_TextName = MenuSceneBase.InstantiateMenuText( obj ).GetComponent<MenuText>();
                m_TextName.transform.localPosition = new Vector3( 245f, -248f, -5f );
                m_TextName.SetCharacterSize( 10f );
                m_TextName.SetAlignment( TextAlignment.Left );
                m_TextName.SetAnchor( TextAnchor.MiddleLeft );

                m_TextLv = MenuSceneBase.InstantiateMenuText( obj ).GetComponent<MenuText>();
                m_TextLv  .transform.localPosition = new Vector3( 610f, -248f, -5f );
                m_TextLv  .SetAlignment( TextAlignment.Right );
                m_TextLv  .SetAnchor( TextAnchor.MiddleRight );
                m_TextLv  .SetCharacterSize( 10f );
                // The level turns yellow at or above the table's max_level, which must parse as an
                // integer.
                if( m_BossData.m_Lv >= int.Parse(RaidTable.Get(m_BossData.m_BossID).max_level) )
                {
                    m_TextLv.SetColor( Color.yellow );
                }

                float per = (float)m_BossData.m_Hp / m_BossData.m_MaxHp;
                m_TextHp = MenuSceneBase.InstantiateMenuText( obj ).GetComponent<MenuText>();
                m_TextHp  .transform.localPosition = new Vector3( 600f, -307f, -5f );
                m_TextHp  .SetAlignment( TextAlignment.Right );
                m_TextHp  .SetAnchor( TextAnchor.MiddleRight );
                m_TextHp  .SetColor( Color.white );
                m_TextHp  .SetCharacterSize( 10f );
                m_HpGauge = MenuSceneBase.InstantiateMenuSsSprite( obj ).GetComponent<MenuSprite>();
                m_HpGauge .transform.localPosition = new Vector3( 425f, -280f, -5f );
                m_HpGauge .SetPlayAtStart( false );
                m_HpGauge .ChangeAnime( "ssa/Menu/Raid/assets/boss_HP_anime_1_ssa" , 1 );

                m_TextTimeEscape = MenuSceneBase.InstantiateMenuText( obj ).GetComponent<MenuText>();
                if( m_DialogType != Type.MENU )
                {
                    m_TextTimeEscape.transform.localPosition = new Vector3( 425f, -355f, -5f );
                }
                else
                {
                    m_TextTimeEscape.transform.localPosition = new Vector3( 480f, -356f, -5f );
                }
                m_TextTimeEscape.SetAlignment( TextAlignment.Center );
                m_TextTimeEscape.SetAnchor( TextAnchor.MiddleCenter );
                m_TextTimeEscape.SetText( string.Empty );
                // The starting colour comes from the shared helpers (red or green). After that,
                // UpdateTimer recolours only when the little-time state changes.
                m_ChangeEscapeTimeCol = GetBossEscapeTimeIsFew( bossData );
                m_TextTimeEscape.SetColor( GetBossEscapeTimeStrColor(m_ChangeEscapeTimeCol) );

                // 兵装アイコン
                if(raidBoss != null && raidBoss.attr_id != "-1")
                {
                    int attr = -1;
                    if(Int32.TryParse(raidBoss.attr_id, out attr))
                    {
                        MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite(obj).GetComponent<MenuSprite>();
                        if(m_DialogType != Type.MENU)
                        {
                            icon.transform.localPosition = new Vector3(0f, 2f, -5f);
                        }
                        else
                        {
                            icon.transform.localPosition = new Vector3(0f, 0f, -5f);
                        }
                        icon.SetPlayAtStart( false );
                        icon.ChangeAnime("ssa/Menu/Raid/assets/icon_boss_heisou_anime_1_ssa", 1);
                        icon.Stop(attr - 1);
                    }
                }

                // Only DIALOG_ICON shifts the frame right by BOSS_IMG_POSZ (50) and adds a
                // thumbnail at x -215. The thumbnail's Stop argument is the numeric boss ID.
                if( m_DialogType == Type.DIALOG_ICON )
                {
                    m_BossDataWindow.transform.Translate( BOSS_IMG_POSZ, 0.0f, 0.0f );
                    MenuSprite img = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                    img.transform.parent = transform;
                    img.transform.localPosition = new Vector3( -215f, 0f, 0f );
                    img.SetPlayAtStart( false );
                    img.ChangeAnime( "ssa/Menu/Raid/assets/list_boss_img_anime_1_ssa" , 1 );
                    img.Stop( int.Parse(m_BossData.m_BossID) );
                }

                // 表示更新
                UpdateView();
                UpdateTimer();
            }
            else
            {
                m_BossWindowView = false;

                MenuText nbi = MenuSceneBase.InstantiateMenuText( obj ).GetComponent<MenuText>();
                nbi.transform.localPosition = new Vector3( 420f, -280f, -5f );
                nbi.SetAlignment( TextAlignment.Center );
                nbi.SetAnchor( TextAnchor.MiddleCenter );
                nbi.SetText( StringTable.Instance.GetText("menu_raid_boss_not_encount") );
            } 
        }
        /// <summary>
        /// Runs every frame so the escape countdown text keeps ticking.
        /// </summary>
        void Update()
        {
            UpdateTimer();
        }
        /// <summary>
        /// Does nothing without data or once the end time is -1. While time remains, it recolours
        /// at the 1800-second boundary and rewrites the text. When the time runs out, it writes -1
        /// into the BossData it holds and shows "あと 0:00" once; after that it stops updating. Other
        /// code holding that same instance also sees -1, and GetBossEscapeTimeIsFew then treats the
        /// boss as escaped.
        /// </summary>
        private void UpdateTimer()
        {
            if(m_BossData != null &&
               m_BossData.m_EndTime != -1)
            {
                // 現在の残り時間計算
                long timeSpan = m_BossData.m_EndTime - GameTimer.GetNowTime();
                // 残り時間あり
                if(timeSpan > 0)
                {
                    // Example: with 1801 seconds left the time is not little. One second later, at
                    // 1800, the colour turns red once. If the end time is later moved beyond 1800
                    // seconds away, the colour turns white.
                    if(!m_ChangeEscapeTimeCol &&
                       GetBossEscapeTimeIsFew(timeSpan))
                    {
                        m_ChangeEscapeTimeCol = true;
                        if(m_TextTimeEscape)
                        {
                            m_TextTimeEscape.SetColor(Color.red);
                        }
                    }
                    else if(m_ChangeEscapeTimeCol &&
                            !GetBossEscapeTimeIsFew(timeSpan))
                    {
                        m_ChangeEscapeTimeCol = false;
                        if(m_TextTimeEscape)
                        {
                            m_TextTimeEscape.SetColor(Color.white);
                        }
                    }
                    if(m_TextTimeEscape)
                    {
                        m_TextTimeEscape.SetText(GetBossEscapeTimeStr(m_BossData));
                    }
                }
                else
                {
                    // すでに逃げている
                    m_BossData.m_EndTime = -1;
                    if(m_TextTimeEscape)
                    {
                        m_TextTimeEscape.SetText(GetBossEscapeTimeStr(m_BossData));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes name, level and HP from m_BossData, and returns early for a no-boss panel. The
        /// level colour is reset to white before the max-level check so it can turn back. HP above
        /// 99999999 is shown as question marks with no warning colour. Otherwise HP at 25% or less
        /// is red and calls m_BossDataWindow.Play(10, 39, true), and 50% or less is yellow.
        /// </summary>
        public void UpdateView()
        {
            if( m_BossData == null )
            {
                return;
            }
            if( m_BossDataWindow == null )
            {
                return;
            }

            // 表示更新
            float per = (float)m_BossData.m_Hp / m_BossData.m_MaxHp;
            m_TextName.SetText( m_BossData.m_Name );
            m_TextLv.SetText( "Lv." + m_BossData.m_Lv );
            m_TextLv.SetColor( Color.white );
            if( m_BossData.m_Lv >= int.Parse(RaidTable.Get(m_BossData.m_BossID).max_level) )
            {
                m_TextLv.SetColor( Color.yellow );
            }
            m_TextHp.SetColor( Color.white );
            if (m_BossData.m_Hp > 99999999)
            {
                m_TextHp.SetText("HP: ???????? / ????????");
            }
            else
            {
                m_TextHp.SetText("HP: " + m_BossData.m_Hp + " / " + m_BossData.m_MaxHp);
                if (per <= 0.25f)
                {
                    m_BossDataWindow.Play(10, 39, true);
                    m_TextHp.SetColor(Color.red);
                }
                else if (per <= 0.5f)
                {
                    m_TextHp.SetColor(Color.yellow);
                }
            }
            // Gauge value is the HP ratio times 300, truncated: 500 of 1000 HP gives 150, and full
            // HP gives 300. A living boss at tiny HP, such as 1 of 1000 (0.3 truncates to 0), is
            // raised to 1, so 0 is passed only when HP is 0.
            int type = (int)(per * 300.0f);
            if( type <= 0 && m_BossData.m_Hp > 0 ) type = 1;
            m_HpGauge.Stop( type );
        }
        public bool IsBossAppearView()
        {
            return m_BossWindowView;
        }
    }
    /// <summary>
    /// Shows the player's raid score in one of three ScoreView layouts. The score is read once in
    /// Init and not refreshed afterward.
    /// </summary>
    public class RaidScoreWindow : MonoBehaviour
    {
        public static RaidScoreWindow Create( GameObject root , ScoreView type )
        {
            RaidScoreWindow obj = new GameObject("RaidScoreWindow").AddComponent<RaidScoreWindow>();
            obj.transform.parent = root.transform;
            obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
            obj.Init( type );
            return obj;
        }
        private void Init( ScoreView type )
        {
            MenuSprite score_window = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
            // Placed at y OBJ_R_POSX_OUT first; each case below then sets the final position,
            // animation and text offset.
            score_window.transform.localPosition = new Vector3( -215f, OBJ_R_POSX_OUT, 0f );
            MenuText score = MenuSceneBase.InstantiateMenuText(score_window.gameObject).GetComponent<MenuText>();
            score.SetAlignment(TextAlignment.Center);
            score.SetAnchor(TextAnchor.MiddleCenter);
            score.SetText(RaidStatusManager.Player.m_RaidScore.ToString());
            switch( type )
            {
            case ScoreView.Default:
                score_window.transform.localPosition = new Vector3( -215f, OBJ_R_POSX_OUT, 0f );
                score_window.ChangeAnime("ssa/Menu/Raid/assets/raid_point_waku_anime_1_ssa", 1);
                score.transform.localPosition = new Vector3(0f, 20f, -5f);

                MenuText limit = MenuSceneBase.InstantiateMenuText(score_window.gameObject).GetComponent<MenuText>();
                limit.transform.localPosition = new Vector3(0f, -55f, -5f);
                limit.SetAnchor(TextAnchor.MiddleCenter);
                limit.SetAlignment(TextAlignment.Center);

                // Points left to the next reward: a next reward of 5000 and a score of 3200 show
                // 1800.
                int nextReward = RaidStatusManager.Player.m_NextRewardScore;
                int nowScore   = RaidStatusManager.Player.m_RaidScore;
                limit.SetNumber(nextReward - nowScore, false);
                break;
            case ScoreView.Default_mini:
                score_window.transform.localPosition = new Vector3( -215f, 350f, 0f );
                score_window.ChangeAnime("ssa/Menu/Raid/assets/raid_score_anime_1_ssa", 1);
                score.transform.localPosition = new Vector3(0f, -15f, -5f);
                break;
            case ScoreView.Dialog:
                score_window.transform.localPosition = new Vector3( 0f, 0, 0f );
                score_window.ChangeAnime("ssa/Dialog/assets/status_raid_score_ssa", 1);
                score.transform.localPosition = new Vector3(72f, 0f, -5f);
                break;
            }
        }
    }
    /// <summary>
    /// Stamina readout. Awake builds the frame and text, and Update rewrites it every frame as
    /// current/max, for example "12/30".
    /// </summary>
    public class EnergyWindow : MonoBehaviour
    {
        private MenuText  m_Energy = null;

        public static EnergyWindow Create( GameObject root )
        {
            EnergyWindow obj = new GameObject("EnergyWindow").AddComponent<EnergyWindow>();
            obj.transform.parent = root.transform;
            obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
            return obj;
        }

        // Use this for initialization
        void Awake()
        {
            MenuSprite energy_window = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
            energy_window.transform.localPosition = new Vector3( 0f, 0f, 0f );
            energy_window.ChangeAnime("ssa/Dialog/assets/status_energy_ssa", 1);
            m_Energy = MenuSceneBase.InstantiateMenuText(energy_window.gameObject).GetComponent<MenuText>();
            m_Energy.SetAlignment(TextAlignment.Center);
            m_Energy.SetAnchor(TextAnchor.MiddleCenter);
            m_Energy.transform.localPosition = new Vector3(72f, 0f, -5f);
            m_Energy.SetText(string.Empty);
        }

        // Update is called once per frame
        void Update()
        {
            m_Energy.SetText(UserStatusManager.GetUserStamina() + "/" + UserStatusManager.GetUserStaminaMax());
        }

    }
	
	/// <summary>
	/// Row with a fixed label on the left and the time until stamina is full on the right,
	/// refreshed every frame from MissionDialogBase.
	/// </summary>
	public class EnergyRecoverTimeWindow : MonoBehaviour
	{
		private MenuText  m_Energy = null;

		public static EnergyRecoverTimeWindow Create( GameObject root )
		{
			EnergyRecoverTimeWindow obj = new GameObject("EnergyRecoverTimeWindow").AddComponent<EnergyRecoverTimeWindow>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			return obj;
		}
		
		// Use this for initialization
		void Awake()
		{
			MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			icon.transform.localPosition = new Vector3( 0f, 0f, 0f );
			icon.ChangeAnime("ssa/Dialog/assets/status2_anime_1_ssa", 0);
			
			MenuText timeText = MenuSceneBase.InstantiateMenuText(icon.gameObject).GetComponent<MenuText>();
			
			timeText.SetAnchor(TextAnchor.MiddleLeft);
			timeText.gameObject.transform.localPosition = new Vector3(-240f, 0f, -2f);
			timeText.SetText(StringTable.Instance.GetText("menu_mission_en_full"));
			
			m_Energy = MenuSceneBase.InstantiateMenuText(icon.gameObject).GetComponent<MenuText>();
			m_Energy.SetAnchor(TextAnchor.MiddleRight);
			m_Energy.gameObject.transform.localPosition = new Vector3(240f, 0f, -2f);
		}
		
		// Update is called once per frame
		void Update()
		{
			m_Energy.SetText(MissionDialogBase.GetUserStaminaRemainTime());
		}
	}
	
	/// <summary>
	/// Raid button for the home screen: a tappable icon plus a small window stacked from sprites
	/// that reflect boss presence, rarity, help requests and new reports. A touch sets a flag that
	/// the caller polls with IsTouch and clears with ResetTouch. SetTouchEnable gates both touch
	/// handlers.
	/// </summary>
	public class HomeIcon : MonoBehaviour
	{
		static readonly string COLNAME_TOUCHICON = "raid_homeicon_col";
        private const float TOUCH_SCALE = 1.15f;

		private MenuSprite m_Icon      = null;
		private GameObject m_DataObj   = null;
		private MenuText   m_TimeText  = null;
		private bool m_TouchEnable     = true;  // タッチ受付
		private bool m_IsTouch         = false; // タッチされた
		/// <summary>
		/// Last little-time result, so Update recolours only when it changes.
		/// </summary>
		private bool m_FewTime         = false;
		
		public static HomeIcon Create( GameObject root )
		{
			HomeIcon icon = new GameObject("RaidHomeIcon").AddComponent<HomeIcon>();
			icon.transform.parent = root.transform;
			icon.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			icon.Init();
			return icon;
		}
		/// <summary>
		/// Builds the window once, so apart from the escape timer it shows the raid state at
		/// creation. Each layer is placed 2 further along negative z than the one before (anchorZ
		/// 0, -2, -4 and so on), so the layers stack in creation order.
		/// </summary>
		private void Init()
		{
			m_TouchEnable = true;
			m_IsTouch     = false;
			m_FewTime     = false;

			int anchorX = 0;
			int anchorY = 0;
			int anchorZ = 0;

            transform.localPosition = new Vector3(215.0f, 55f, 0);
			m_Icon = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			m_Icon.transform.localPosition = new Vector3(25.0f, 0f, -20f);
			m_Icon.SetPlayAtStart(false);
			m_Icon.ChangeAnime( "ssa/Menu/Home/assets/icon_raid_ssa" , 1 );
			m_Icon.Stop( 0 );
			
			// 当たり判定作成
			m_Icon.CreateCollision( COLNAME_TOUCHICON );
            // The icon's collision calls back into this component on press and release.
            m_Icon.m_TouchBeganProc = this.TouchBeganProc;
            m_Icon.m_TouchEndedProc = this.TouchEndedProc;
			
			// ボスウインドウ
            m_TimeText = null;
			m_DataObj = new GameObject("Obj");
			m_DataObj.transform.parent = transform;
			m_DataObj.transform.localPosition = new Vector3( -40f, 95f, 20f );
			GameObject parent = m_DataObj;

			MenuSprite data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
			data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
			data.ChangeAnime( "ssa/Menu/Home/assets/raid_win_bace_anime_1_ssa" , 0);
            anchorZ -= 2;

			// ボス画像
			if( RaidStatusManager.IsBossAppear() )
            {
				data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
				data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
				data.SetPlayAtStart(false);
				data.ChangeAnime( "ssa/Menu/Home/assets/raid_boss_img_anime_1_ssa" , 1);
				data.Stop( int.Parse(RaidStatusManager.GetBossData().m_BossID) );
				anchorZ -= 2;
			}
			
			data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
			data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
			data.SetPlayAtStart(false);
			data.ChangeAnime( "ssa/Menu/Home/assets/raid_win_waku_anime_1_ssa" , 1);
			// The frame sprite gets Stop(0) while a boss is up and Stop(1) when none is.
			if( RaidStatusManager.IsBossAppear() )
			{
				// ボスアイコン
				data.Stop( 0 );
            }
			else
			{
				data.Stop( 1 );
			}
			anchorZ -= 2;
			
			data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
			data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
			data.ChangeAnime("ssa/Menu/Home/assets/raid_icon_boss_anime_1_ssa", 0);
			// The boss icon calls Play(60, 109, true) for a rare boss and Play(10, 59, true)
			// otherwise; with no boss it calls Play(0, 9, false). The timer text is created only
			// when a boss is up, and its presence is what makes Update do any work.
			if ( RaidStatusManager.IsBossAppear() )
			{
				if (RaidStatusManager.IsBossRare())
				{
					data.Play(60, 109, true);
				}
				else
				{
					data.Play(10, 59, true);
				}
				anchorZ -= 2;
				
				m_TimeText = MenuSceneBase.InstantiateMenuText( parent ).GetComponent<MenuText>();
				m_TimeText.transform.localPosition = new Vector3( 15f, 54f, anchorZ );
				m_TimeText.SetAlignment( TextAlignment.Center );
				m_TimeText.SetAnchor( TextAnchor.MiddleCenter );
				m_TimeText.SetCharacterSize( 10f );

				m_FewTime = RaidInfomation.GetBossEscapeTimeIsFew( RaidStatusManager.GetBossData() );
				m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor(m_FewTime) );
			}
			else
			{
				// ボスアイコンなし
				data.Play( 0 , 9, false);
			}
			anchorZ -= 2;
			
			// ヘルプお知らせ
			data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
			data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
			data.SetPlayAtStart(false);
			data.ChangeAnime("ssa/Menu/Home/assets/raid_icon_help_anime_1_ssa", 1);
			// Help and report badges get Stop(10) when their count is above zero, and Stop(0)
			// otherwise.
			if( RaidStatusManager.Player.m_TotalHelpCount > 0 )
			{
				data.Stop( 10 );
			}
			else
			{
				data.Stop( 0 );
			}
			anchorZ -= 2;
			
			// 報酬お知らせ
			data = MenuSceneBase.InstantiateMenuSsSprite(parent).GetComponent<MenuSprite>();
			data.transform.localPosition = new Vector3(anchorX, anchorY, anchorZ);
			data.SetPlayAtStart(false);
			data.ChangeAnime("ssa/Menu/Home/assets/raid_icon_report_anime_1_ssa", 1);
			if( RaidStatusManager.Player.m_NewReportCount > 0 )
			{
				data.Stop( 10 );
			}
			else
			{
				data.Stop( 0 );
			}
			anchorZ -= 2;
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Runs only when Init made the timer text. It recolours when the little-time test
			// flips and rewrites the countdown every frame. If the boss data becomes null, both
			// helpers still work, giving red and an empty string.
			if( m_TimeText != null ) 
			{
				if( !m_FewTime && RaidInfomation.GetBossEscapeTimeIsFew( RaidStatusManager.GetBossData() ) )
				{
					m_FewTime = true; 
					m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor(m_FewTime) );
				}
				else if( m_FewTime && !RaidInfomation.GetBossEscapeTimeIsFew( RaidStatusManager.GetBossData() ) )
				{
					m_FewTime = false;
					m_TimeText.SetColor( RaidInfomation.GetBossEscapeTimeStrColor(m_FewTime) );
				}
				m_TimeText.SetText( RaidInfomation.GetBossEscapeTimeStr( RaidStatusManager.GetBossData() ) );
			}
		}

        /// <summary>
        /// While touch is enabled, calls Play(10, 13, false) on the touched sprite.
        /// </summary>
        private void TouchBeganProc( MenuSpriteBase sprite )
        {
            if (!m_TouchEnable)
            {
                return;
            }
            
            MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
            menuSprite.Play( 10 ,13 ,false);
        }

        //***********************************************************************************
        //関数名		: TouchEndedProc
        //関数概要	: タッチされた時のコールバック
        //戻り値		:なし
        //引数		: sprite	: タッチされたコライダーを持っているオブジェクト
        //引数		: state		: タッチの状態
        //***********************************************************************************
        private void TouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
        {
            if (!m_TouchEnable)
            {
                return;
            }

            // Play(14, 19, false) runs for any end state, including a cancelled touch; only a real
            // Ended marks the icon as touched.
            MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
            menuSprite.Play( 14, 19 ,false);

            if (state != TouchScreen.TouchState.Ended)
            {
                return;
            }
            
            // The decide sound plays only for the first touch until ResetTouch clears the flag, so
            // repeated taps before the caller reacts stay silent.
            if ( !m_IsTouch )
            {
                SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            }
            m_IsTouch = true;
		}

		public void SetTouchEnable( bool flg )
		{
			m_TouchEnable = flg;
		}

		public bool IsTouch()
		{
			return m_IsTouch;
		}
		public void ResetTouch()
		{
			m_IsTouch = false;
		}
	}
	

	/// <summary>
	/// Confirm-and-recover dialog for energy, paid with an item or with jewels from
	/// UserStatusManager.GetJewal (RecoverCube). OpenDialogWindow starts at ConnectGetConsume, and
	/// the consume-data reply opens the window. The left button runs checks and a confirm, then
	/// ConnectGetBossStatus, ConnectRecover and CompleteRecover talk to the server before Close.
	/// Failures show m_SubDialog with a retry or a close.
	/// </summary>
	public class BPRecoverDialog : MonoBehaviour
	{
        private MenuMessageDialog m_SubDialog  = null;
		
		/// <summary>
		/// ConnectWait is entered before every request, so Update sends each request only once and
		/// the callbacks move the state on. SubDialog and ConnectError idle while a message is
		/// shown.
		/// </summary>
		private enum State
		{
			None = 0,
			Open,
			Wait,
            SubDialog,
            ConnectGetConsume,
            ConnectGetBossStatus,
            ConnectRecover,
			ConnectWait,
			ConnectError,
			CompleteRecover,
			Close,
		}
		private State m_State = State.None;

		/// <summary>
		/// None builds no content. RecoverItem and RecoverCube share one layout that differs in
		/// currency, cost and extra boxes.
		/// </summary>
		public enum Dialog
		{
			None = 0,
			RecoverItem,
            RecoverCube,
		}
        private Dialog m_DialogType = Dialog.None;
		
		private MenuSprite  m_ConfirmWnd = null;
		private GameObject  m_ConfirmWndObj = null;
		private MenuDialogBtn	m_ConfirmBtnL	= null;
		private MenuDialogBtn	m_ConfirmBtnR	= null;
		private ColorPlate  m_BgPlate;
		
		/// <summary>
		/// Why the dialog closed, read by the caller after IsClose. GoShop means the player chose
		/// the shop; BossEscape and BossDead come from boss checks. None covers a plain close or a
		/// finished recovery.
		/// </summary>
		public enum CloseEvent
		{
			None = 0,
			GoShop,
			BossEscape,
			BossDead,
		};
		private CloseEvent m_CloseEvent = CloseEvent.None;
		
        private EnergyRecoverTimeWindow m_EnRecover = null;
        private RaidStatusManager.BossData    m_BossData = null;

		private ConnectIcon m_Connecting;
        /// <summary>
        /// Consume data fetched on open. Its consume_jewel is the cube cost shown, and ConsumeData
        /// checks it before recovery.
        /// </summary>
        private T_consume m_RecoveryCostData = null;
        /// <summary>
        /// Name and cost shown in the confirm and completion texts: the item name with cost 1, or
        /// the jewel name with the parsed cube cost.
        /// </summary>
        private string m_UseItemName = string.Empty;
        private int    m_RecoverCost = 0;
		
		private float m_ChangeSec = 0.0f;
		private float m_Timer     = 0.0f;
		
		
		public static BPRecoverDialog Create( GameObject root )
		{
			BPRecoverDialog dialog = new GameObject("BPRecoverDialog").AddComponent<BPRecoverDialog>();
			dialog.transform.parent = root.transform;
			dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// Builds the sub dialog, a 70% black backdrop, a hidden connecting icon at z -995, and the
		/// window with its two buttons but no content (Dialog.None).
		/// </summary>
		private void Init()
		{
            m_SubDialog  = MenuSceneBase.InstantiateMessageDialog(gameObject, "RaidSubDialog").GetComponent<MenuMessageDialog>();
			
			// 背景カラープレーン(MenuPlane.Removeで背景まで消えちゃうのでColerPlateで)
			m_BgPlate = ColorPlate.Create( gameObject , "Plate_Bg" );
			m_BgPlate.SetColor( new Color(0,0,0,0.7f) );
			m_BgPlate.SetSize( 649.0f , 1146.0f );
			m_BgPlate.SetVisible(false);
			
			m_Connecting = ConnectIcon.Create( this.gameObject );
			m_Connecting.transform.localPosition = new Vector3( 0.0f , 0.0f , -995.0f );
			m_Connecting.SetActive(false);
			
			CreateDialogWindow( Dialog.None );
		}
		/// <summary>
		/// Creates the window frame and the yes/no buttons on the first call only. The content
		/// object is destroyed and rebuilt on every call, laid out for m_DialogType. Both recover
		/// types show the message, owned count and item art. The cube version adds the
		/// required-jewel box and parses its cost from m_RecoveryCostData, which must already be
		/// loaded. The window is left inactive for Open to show.
		/// </summary>
		private void CreateDialogWindow( Dialog type )
		{
	        if( m_ConfirmWnd == null ) 
            {
				m_ConfirmWnd = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_ConfirmWnd.name = "_Dialog";
				m_ConfirmWnd.transform.parent = gameObject.transform;
				m_ConfirmWnd.transform.localPosition = new Vector3( 0.0f, 0.0f, -560.0f );
				m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_M2_ssa" , 1 );
				m_ConfirmBtnL = new MenuDialogBtn( "DialogBtnL" , m_ConfirmWnd.gameObject , true , false );
				m_ConfirmBtnL.CreateCollision( COLNAME_DIALOG_BTN_L + this.GetType().Name , string.Empty );
				m_ConfirmBtnL.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnL.SetText( "はい" );
				m_ConfirmBtnR = new MenuDialogBtn( "DialogBtnR" , m_ConfirmWnd.gameObject , true , false );
				m_ConfirmBtnR.CreateCollision( COLNAME_DIALOG_BTN_R + this.GetType().Name , string.Empty );
				m_ConfirmBtnR.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnR.SetText( "いいえ" );
			}
			m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);
			
	        if( m_ConfirmWndObj != null ) 
            {
				GameObject.Destroy( m_ConfirmWndObj );
				m_ConfirmWndObj = null;
			}
			m_ConfirmWndObj = new GameObject("ConfirmWindowObj");
			m_ConfirmWndObj.transform.parent = m_ConfirmWnd.transform;
			m_ConfirmWndObj.transform.localPosition = new Vector3(0f, 0f, -10f);
			m_ConfirmWndObj.transform.localScale    = new Vector3(1f, 1f, 1f);

            switch( m_DialogType )
			{
            case Dialog.RecoverItem:
            case Dialog.RecoverCube:
                int curHas = UserHasItemManager.GetItemNum(ItemTable.ItemID.ENERGY);
                m_UseItemName = StringTable.Instance.GetText("item_name_003");
                m_RecoverCost = 1;
                if( m_DialogType == Dialog.RecoverCube )
                {
                    curHas        = UserStatusManager.GetJewal();
                    m_UseItemName = StringTable.Instance.GetText("billing_item");
                    m_RecoverCost = int.Parse(m_RecoveryCostData.consume_jewel);
                }

                m_ConfirmBtnL.SetPosition( new Vector3( -130f ,-175f,-5f ) );
                m_ConfirmBtnR.SetPosition( new Vector3(  130f ,-175f,-5f ) );

                MenuText menu_text = MenuSceneBase.InstantiateMenuText(m_ConfirmWndObj).GetComponent<MenuText>();
                menu_text.transform.localPosition = new Vector3(0f, 105f, -5f);
                menu_text.SetAnchor(TextAnchor.UpperCenter);
                menu_text.SetAlignment(TextAlignment.Center);
                menu_text.SetText(StringTable.Instance.GetFormat("menu_mission_en_lack" , m_UseItemName , m_RecoverCost));
            	MenuSprite info = MenuSceneBase.InstantiateMenuSsSprite(m_ConfirmWndObj).GetComponent<MenuSprite>();
                info.ChangeAnime("ssa/Dialog/assets/status_shoji_item2_ssa", 0);
                menu_text = MenuSceneBase.InstantiateMenuText(info.gameObject).GetComponent<MenuText>();
				menu_text.SetAnchor(TextAnchor.MiddleRight);
				menu_text.gameObject.transform.localPosition = new Vector3(163f, 0f, -2f);
				menu_text.SetNumber(curHas, true);
                if( m_DialogType == Dialog.RecoverCube )
                {
    				info.transform.localPosition = new Vector3(-135f, -45f, -10f);
                    MenuCharacter character = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
                    character.InitItem(9, 1, 1);
                    character.transform.parent = m_ConfirmWndObj.transform;
                    character.transform.localPosition = new Vector3(0f, 170f, -10f);	// フレームの座標補正

                    MenuSprite need = MenuSceneBase.InstantiateMenuSsSprite(m_ConfirmWndObj).GetComponent<MenuSprite>();
                    need.ChangeAnime("ssa/Dialog/assets/status_shouhi_item_ssa", 0);
                    need.transform.localPosition = new Vector3(150f, -45f, -10f);
	                menu_text = MenuSceneBase.InstantiateMenuText(need.gameObject).GetComponent<MenuText>();
				    menu_text.SetAnchor(TextAnchor.MiddleRight);
				    menu_text.gameObject.transform.localPosition = new Vector3(100f, 0f, -2f);
				    menu_text.SetText(m_RecoverCost.ToString());
                }
                else
                {
      			    info.transform.localPosition = new Vector3(0f, -45f, -10f);
                    MenuCharacter character = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
                    character.InitItem(8, 3, 1);
                    character.transform.parent = m_ConfirmWndObj.transform;
                    character.transform.localPosition = new Vector3(0f, 170f, -10f);	// フレームの座標補正
                }

                // The time-to-full row sits under the content and is rebuilt with it.
                m_EnRecover = EnergyRecoverTimeWindow.Create( m_ConfirmWndObj );
                m_EnRecover.transform.localPosition = new Vector3(0f, -100f, -10f);
				break;
			}
            m_ConfirmWnd.gameObject.SetActive( false );
		}
		
		
		/// <summary>
		/// Open and Close wait out their tween time. Each connection state sends one request and
		/// switches to ConnectWait in the same frame, so the request is not sent again.
		/// </summary>
		void Update()
		{	
			switch( m_State )
			{
			case State.Open:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					SetState( State.Wait );
				}
				break;
			case State.Close:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					m_ConfirmWnd.gameObject.SetActive( false );
					SetState( State.None );
				}
				break;
            case State.ConnectGetConsume:
                SetState( State.ConnectWait );
                m_Connecting.SetActive( true );
                // On success the cost data is stored, and Open builds and shows the window with
                // the time given to OpenDialogWindow. On failure, Retry sets ConnectGetConsume
                // again so the request is resent.
                new ConnectGetConsumeData( this , (connect,response)=>
                {
                    m_Connecting.SetActive(false);
                    if( response.result )
                    {
                        m_RecoveryCostData = ConsumeData.Get( ConsumeData.ID.REFRESH_ENERGY );
                        Open( m_ChangeSec );
                    }
                    else
                    {
                        SetState( State.ConnectError );
                        m_SubDialog.PlaySE();
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , response.error , MenuMessageDialog.Type.Retry , (isYes)=>{SetState(State.ConnectGetConsume);} , 0 );
                    }
                });
                break;
            case State.ConnectGetBossStatus:
                // With no BossData set through SetBossData, the boss check is skipped and recovery
                // starts on the next frame.
                if( m_BossData == null )
                {
                    SetState( State.ConnectRecover );
                }
                else
                {
                    SetState( State.ConnectWait );
				    m_Connecting.SetActive( true );
                    new ConnectGetRaidBossStatus( this , m_BossData.m_RoomID , (connect,response)=>
                    {
                        m_Connecting.SetActive(false);
                        if( response.result )
                        {
                            SetState( State.ConnectRecover );
                        }
                        else
                        {
                            SetState( State.ConnectError );
                            // A crushed or escaped boss closes the dialog with BossDead or
                            // BossEscape instead of offering a retry.
                            if (response.error_code == "150_RAID_BOSS_CRUSH")
                            {
                                m_CloseEvent = CloseEvent.BossDead;
                                CloseDialogWindow(0.15f);
                            }
                            else if (response.error_code == "151_RAID_BOSS_ESCAPE")
                            {
                                m_CloseEvent = CloseEvent.BossEscape;
                                CloseDialogWindow(0.15f);
                            }
                            else
                            {
                                m_SubDialog.PlaySE();
                                m_SubDialog.UseBG();
                                m_SubDialog.Disp(string.Empty, response.error, MenuMessageDialog.Type.Retry, (isYes) => { SetState(State.ConnectGetBossStatus); }, 0);
                            }
                        }
                    });
                }
                break;
            case State.ConnectRecover:
                // Item recovery sends 100 as the jewel count. Cube recovery sends the amount from
                // the consume data and first checks it with ConsumeData.CheckEnable; if that
                // fails, it shows the error-147 text and closes.
                bool isItem = ( m_DialogType == Dialog.RecoverItem );
                int jewelNum = 100;
                if( !isItem )
                {
                    jewelNum = ConsumeData.GetConsumeNum(m_RecoveryCostData);
                    if( !ConsumeData.CheckEnable(m_RecoveryCostData) )
                    {
                		SetState( State.SubDialog );
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText("connect_error_code_147") , MenuMessageDialog.Type.Ok , 
                            (bool isYes)=>{ CloseDialogWindow(0.15f); });
                        break;
                    }
                }
                SetState( State.ConnectWait );
			    m_Connecting.SetActive( true );
                new ConnectEnergyRecovery( this , isItem , jewelNum.ToString() , (connect,response)=>
                {
                    m_Connecting.SetActive(false);
                    if( response.result )
                    {
                        SetState( State.CompleteRecover );
                    }
                    else
                    {
                        SetState( State.ConnectError );
						m_SubDialog.PlaySE();
                        m_SubDialog.UseBG();
                        // A mismatched jewel cost ends the dialog after OK; any other error
                        // retries ConnectRecover.
                        if (response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT")
                        {
                            m_SubDialog.Disp(string.Empty, response.error, MenuMessageDialog.Type.Ok, (isYes) => { CloseDialogWindow(0.15f); });
                        }
                        else
                        {
                            m_SubDialog.Disp(string.Empty, response.error, MenuMessageDialog.Type.Retry, (isYes) => { SetState(State.ConnectRecover); });
                        }
                    }
                });
                break;
            case State.ConnectError:
                break;
			// Shows the completion text built from m_UseItemName and m_RecoverCost, then closes
			// after OK.
			case State.CompleteRecover:
				SetState( State.SubDialog );
                m_SubDialog.UseBG();
                m_SubDialog.Disp( string.Empty , StringTable.Instance.GetFormat("menu_mission_en_recovery" , m_UseItemName , m_RecoverCost) , 
                    MenuMessageDialog.Type.Ok , (isYes)=>{ CloseDialogWindow(0.15f); });
				break;
				
			}
		}
		
		
		/// <summary>
		/// Does nothing if Init has not built the window. Otherwise it hides everything, records
		/// the type and time, and starts at ConnectGetConsume; the window appears only after the
		/// consume data arrives. SetBossData must be called first for the boss check to run.
		/// </summary>
		public void OpenDialogWindow( Dialog type , float time = 0.2f )
		{
			if( m_ConfirmWnd == null ) return;

            m_DialogType = type;
                                            
			m_ConfirmWnd.gameObject.SetActive(false);
			m_BgPlate.SetVisible( false );
			m_ConfirmBtnL.SetActive(false);
			m_ConfirmBtnR.SetActive(false);
            
            m_ChangeSec = time;
            SetState( State.ConnectGetConsume );
		}
		/// <summary>
		/// Builds the content, scales the window in from 0 over time (or shows it at once when time
		/// is 0), and shows the backdrop and buttons. It moves the whole dialog to the Top layer
		/// after the content exists. It sets m_State directly, bypassing SetState, so the buttons
		/// stay disabled from ConnectWait until Update reaches Wait.
		/// </summary>
		private void Open( float time = 0.2f )
		{
			CreateDialogWindow( m_DialogType );
			m_ConfirmWnd.gameObject.SetActive(true);
            if( time > 0.0f )
            {
			    m_ConfirmWnd.transform.localScale = new Vector3(0f,0f,1);
			    iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",1 ,"y",1 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );
            }
            else
            {
			    m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);
            }
			
   			m_BgPlate.SetPosition( new Vector3(0, 0, -550f) );
			m_BgPlate.SetVisible(true);
			m_ConfirmBtnL.SetActive(true);
			m_ConfirmBtnR.SetActive(true);
			
			UtilityFunc.SetLayerRecursively( gameObject , LayerMask.NameToLayer("Top") );
			
			// Each opening clears the previous close event.
			m_CloseEvent = CloseEvent.None;
			m_ChangeSec = time;
			m_Timer = 0.0f;
			m_State = State.Open;
		}
		/// <summary>
		/// Hides the backdrop, scales the window to 0 over time and enters Close. Update
		/// deactivates the window after that time and goes to None, at which point IsClose turns
		/// true. The close event is left untouched here, so callers may set it before or after this
		/// call.
		/// </summary>
		private void CloseDialogWindow( float time = 0.15f )
		{
			if( m_ConfirmWnd == null ) return;
			
            m_DialogType = Dialog.None;

			m_BgPlate.SetVisible( false );
			
			m_ConfirmWnd.gameObject.SetActive(true);
			iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",0 ,"y",0 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );
			
			m_ChangeSec = time;
			m_Timer = 0.0f;
			m_State = State.Close;
		}
		public bool IsClose()
		{
			return ( m_State == State.None );
		}
		public CloseEvent GetCloseEvent()
		{
			return m_CloseEvent;
		}
        public void SetBossData( RaidStatusManager.BossData boss )
        {
            m_BossData = boss;
        }
		
		/// <summary>
		/// The right button closes. Any other button, for a recover type, checks in order: boss
		/// time over (close with BossEscape), stamina already full (message, then close), cube with
		/// fewer than 100 jewels (offer the shop), and otherwise a confirmation. Yes goes to
		/// ConnectGetBossStatus and No returns to Wait.
		/// </summary>
		private void TouchEndedProc_Dialog( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			
			string name = sprite.GetCollisionName();
            if( name == COLNAME_DIALOG_BTN_R + this.GetType().Name )
			{
				CloseDialogWindow(0.15f);
			}
			else
			{
                switch( m_DialogType )
                {
                case Dialog.RecoverItem:
                case Dialog.RecoverCube:
                    if( m_BossData != null && RaidStatusManager.IsTimeOver(m_BossData.m_EndTime) )
                    {
						SetState( State.SubDialog );
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , ResponseData.GetErrorText("151_RAID_BOSS_ESCAPE") , MenuMessageDialog.Type.Ok , 
                            (isYes)=>
                            {
                                CloseDialogWindow(0.15f);
                                m_CloseEvent = CloseEvent.BossEscape;
                            } , 0 );
                        break;
                    }

                    if( UserStatusManager.GetUserStamina() >= UserStatusManager.GetUserStaminaMax() )
                    {
						SetState( State.SubDialog );
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText("dialog_text_energy_already_max") , MenuMessageDialog.Type.Ok , 
                                           (isYes)=>{CloseDialogWindow(0.15f);});
                    }
                    else if( m_DialogType == Dialog.RecoverCube && UserStatusManager.GetJewal() < 100 )
                    {
						SetState( State.SubDialog );
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText("dialog_text_billing_item_empty") , MenuMessageDialog.Type.YesNo , 
                            (bool isYes)=>
                            {
                                if( isYes )
                                {
                                    CloseDialogWindow(0.15f);
									m_CloseEvent = CloseEvent.GoShop;
								}
								else
								{
									SetState( State.Wait );
								}
                            } , 0 );
                    }
                    else
                    {
						SetState( State.SubDialog );
                        m_SubDialog.UseBG();
                        m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText("menu_mission_en_confirm") , MenuMessageDialog.Type.YesNo , 
                            (bool isYes)=>
                            {
                                if( isYes )
                                {
									SetState( State.ConnectGetBossStatus);
								}
								else
								{
									SetState( State.Wait );
								}
                            } , 0 );
                    }
                    break;
                }
			}
		}

		/// <summary>
		/// Buttons accept input only in Wait. Every other state disables both, which blocks taps
		/// while messages or requests are pending.
		/// </summary>
		private void SetState( State st )
		{
			m_State = st;
			switch( m_State )
			{
			case State.Wait:
				m_ConfirmBtnL.SetEnable( true );
                m_ConfirmBtnR.SetEnable( true );
				break;
			default:
				m_ConfirmBtnL.SetEnable( false );
                m_ConfirmBtnR.SetEnable( false );
				break;
			}
		}
		
	}

	/// <summary>
	/// Online indicator sprite shown while a request is pending. Awake builds it, and SetActive
	/// toggles the whole object.
	/// </summary>
	public class ConnectIcon : MonoBehaviour
	{
		public static ConnectIcon Create( GameObject root )
		{
			ConnectIcon obj = new GameObject("ConnectIcon").AddComponent<ConnectIcon>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			return obj;
		}
		
		// Use this for initialization
		void Awake()
		{
			MenuSprite online = MenuSceneBase.InstantiateMenuSsSprite(this.gameObject).GetComponent<MenuSprite>();
			online.ChangeAnime("ssa/Fade/assets/ANM_ONLINE_ONLINE_ssa", 0);
			online.transform.localPosition = new Vector3(0,0,0);
		}
		
		public void SetActive( bool flg )
		{
			this.gameObject.SetActive( flg );
		}
	}
	
	/// <summary>
	/// Shown when a raid boss is encountered. The left button prepares to fight, the centre one
	/// lets the boss go through a server request, and the right one continues the mission. The
	/// result reaches the caller as GoRaidTop, GoMission or CloseDialog through GetCloseEvent after
	/// IsClose.
	/// </summary>
	public class EncountDialog : MonoBehaviour
	{
		private MenuMessageDialog m_SubDialog  = null;
        private MenuSprite        m_ConfirmWnd = null;
		
		private enum State
		{
			None = 0,
			Open,
			Wait,
			SubDialog,
			ConnectEscape,
			ConnectWait,
			ConnectError,
			CompleteEscape,
			BossEscape,
			BossEscapeWait,
			Close,
		}
		private State             m_State     = State.None;
		private MenuDialogBtn	  m_ConfirmBtnL	= null;
		private MenuDialogBtn	  m_ConfirmBtnC	= null;
		private MenuDialogBtn	  m_ConfirmBtnR	= null;
		private ColorPlate        m_BgPlate;
		
		public enum CloseEvent
		{
			None = 0,
			GoMission,
			GoRaidTop,
			CloseDialog,
		};
		private CloseEvent m_CloseEvent = CloseEvent.None;

        private RaidStatusManager.BossData m_BossData = null;
        private BossInfoWindow  m_BossInfo    = null;
		
		private ConnectIcon m_Connecting;
		
		private float m_ChangeSec = 0.0f;
		private float m_Timer     = 0.0f;
		
		public static EncountDialog Create( GameObject root )
		{
			EncountDialog dialog = new GameObject("EncountDialog").AddComponent<EncountDialog>();
			dialog.transform.parent = root.transform;
			dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			dialog.Init();
			return dialog;
		}
		
		/// <summary>
		/// The sub dialog at z -600 and the connecting icon at -610 sit further along negative z
		/// than the window at -560.
		/// </summary>
		private void Init()
		{
            m_SubDialog = MenuSceneBase.InstantiateMessageDialog(gameObject, "RaidSubDialog").GetComponent<MenuMessageDialog>();
			m_SubDialog.transform.localPosition = new Vector3(0f,0f,-600f);
			
			// 背景カラープレーン(MenuPlane.Removeで背景まで消えちゃうのでColerPlateで)
			m_BgPlate = ColorPlate.Create( gameObject , "Plate_Bg" );
			m_BgPlate.SetColor( new Color(0,0,0,0.7f) );
			m_BgPlate.SetSize( 649.0f , 1146.0f );
			m_BgPlate.SetVisible(false);
			
			m_Connecting = ConnectIcon.Create( this.gameObject );
			m_Connecting.transform.localPosition = new Vector3( 0.0f , 0.0f , -610.0f );
			m_Connecting.SetActive(false);
			
			CreateDialogWindow();
		}

        /// <summary>
        /// Builds the whole window once from the boss current in RaidStatusManager: title, three
        /// buttons, a DIALOG_ONLY boss panel and the boss name image (texture suffix "a"). A boss
        /// must exist, because its ID is parsed for the image name.
        /// </summary>
        private void CreateDialogWindow()
		{
	        if( m_ConfirmWnd == null ) 
            {
				m_ConfirmWnd = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_ConfirmWnd.name = "_Dialog";
				m_ConfirmWnd.transform.parent = gameObject.transform;
				m_ConfirmWnd.transform.localPosition = new Vector3( 0.0f, 0.0f, -560.0f );
				m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_L_ssa" , 1 );
                GameObject tag = m_ConfirmWnd.gameObject;
				m_ConfirmBtnL = new MenuDialogBtn( "DialogBtnL" , tag , true , false );
				m_ConfirmBtnL.CreateCollision( COLNAME_DIALOG_BTN_L + this.GetType().Name , string.Empty );
				m_ConfirmBtnL.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnL.SetText( "出撃準備" );
				m_ConfirmBtnC = new MenuDialogBtn( "DialogBtnC" , tag , true , false );
				m_ConfirmBtnC.CreateCollision( COLNAME_DIALOG_BTN_C + this.GetType().Name , string.Empty );
				m_ConfirmBtnC.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnC.SetText( "見逃す" );
				m_ConfirmBtnR = new MenuDialogBtn( "DialogBtnR" , tag , true , false );
				m_ConfirmBtnR.CreateCollision( COLNAME_DIALOG_BTN_R + this.GetType().Name , string.Empty );
				m_ConfirmBtnR.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnR.SetText( "今は出撃しない" );
            	
				m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);

                // 見出し
                MenuSprite title = MenuSceneBase.InstantiateMenuSsSprite(tag).GetComponent<MenuSprite>();
                title.transform.localPosition = new Vector3( 0f, 365f, -10f );
                title.ChangeAnime("ssa/Dialog/assets/index_line_anime_1_ssa", 1);
                MenuText menu_text = MenuSceneBase.InstantiateMenuText(title.gameObject).GetComponent<MenuText>();
                menu_text.transform.localPosition = new Vector3(0f, 0f, -10f);
                menu_text.SetAlignment(TextAlignment.Center);
                menu_text.SetAnchor(TextAnchor.MiddleCenter);
                menu_text.SetCharacterSize( 12 );
                menu_text.SetText( StringTable.Instance.GetText( "menu_raid_boss_encount" ) );

                // ボタン
                m_ConfirmBtnL.SetPosition( new Vector3( -140f , -210f , -5f ) );
                m_ConfirmBtnC.SetPosition( new Vector3(    0f , -310f , -5f ) );
                m_ConfirmBtnR.SetPosition( new Vector3(  140f , -210f , -5f ) );

                // ボスの情報
                SetBossData( RaidStatusManager.GetBossData() );
                m_BossInfo = BossInfoWindow.Create( tag , RaidStatusManager.GetBossData() , BossInfoWindow.Type.DIALOG_ONLY );
                m_BossInfo.transform.localPosition = new Vector3(0f,-28f,-10f);
                m_BossInfo.transform.localScale    = new Vector3(1.1f,1.1f,1f);

                // ボスの名前
                string imgName = "raidboss" + int.Parse(m_BossData.m_BossID).ToString("D3") + "a";
                MenuPlane img  = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
                img.transform.parent = tag.transform;
                img.transform.localPosition = new Vector3(-2f, 160f, -5f);
                img.SetTexture( Resources.Load("image/RaidBoss/" + imgName) as Texture , null );
                img.SetSize( 518.0f , 188.0f );
                img.transform.localScale = new Vector3( 1.13f , 1.13f , 1.0f );

				m_ConfirmWnd.gameObject.SetActive( false );
			}
		}
		
		
		/// <summary>
		/// ConnectEscape sends the avoid request once. After an error message, an already-escaped
		/// boss (code 151) counts as done and anything else returns to Wait. CompleteEscape closes
		/// with GoMission. BossEscape shows its Yes/No message once by moving to BossEscapeWait.
		/// </summary>
		void Update()
		{	
			switch( m_State )
			{
			case State.Open:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					SetState( State.Wait );
				}
				break;
			case State.Close:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					m_ConfirmWnd.gameObject.SetActive( false );
					SetState( State.None );
				}
				break;
			case State.ConnectEscape:
                SetState( State.ConnectWait );
				m_Connecting.SetActive( true );
                new ConnectRaidBattleAvoid( this , (connect,response)=>
                {
                    m_Connecting.SetActive(false);
                    if( response.result )
                    {
                        SetState( State.CompleteEscape );
                    }
                    else
                    {
                        SetState( State.ConnectError );
                        m_SubDialog.UseBG();
						m_SubDialog.Disp( string.Empty , response.error , MenuMessageDialog.Type.Ok , 
                                         (bool isYes)=>
                                         { 
                                            if( response.error_code == "151_RAID_BOSS_ESCAPE" )
                                            {
                                                SetState( State.CompleteEscape );
                                            }
                                            else
                                            {
                                                SetState( State.Wait );
                                            }
                                         } , 0 );
                    }
                });
				break; 
			case State.CompleteEscape:
				CloseDialogWindow( 0.15f );
				m_CloseEvent = CloseEvent.GoMission;
				break;
			case State.ConnectError:
				break;
			case State.BossEscape:
				SetState( State.BossEscapeWait );
                m_SubDialog.UseBG();
                m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText( "connect_error_code_151" ) + "\n\n選択中のミッションに\n出撃しますか？" ,
                                  MenuMessageDialog.Type.YesNo , 
                    (bool isYes)=>
                    {
                        CloseDialogWindow( 0.15f );
                        if( isYes )
					    {
                            m_CloseEvent = CloseEvent.GoMission;
                        }
                        else
                        {
                            m_CloseEvent = CloseEvent.CloseDialog;
                        }
                    } , 0 );
				break;
			}
		}
		
		
		/// <summary>
		/// Shows the prebuilt window scaling in from 0 over time; Update enables the buttons once
		/// that time has passed.
		/// </summary>
		public void OpenDialogWindow( float time = 0.2f )
		{
			if( m_ConfirmWnd == null ) return;

			m_ConfirmWnd.gameObject.SetActive(true);
			m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);


			m_BgPlate.SetPosition( new Vector3(0, 0, -550f) );
			m_BgPlate.SetVisible(true);
			m_ConfirmBtnL.SetActive(true);
			m_ConfirmBtnR.SetActive(true);
			
			m_ConfirmWnd.transform.localScale = new Vector3(0f,0f,1);
			iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",1 ,"y",1 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );

			m_CloseEvent = CloseEvent.None;
			m_ChangeSec = time;
			m_Timer = 0.0f;
			SetState( State.Open );
		}
		private void CloseDialogWindow( float time = 0.15f )
		{
			if( m_ConfirmWnd == null ) return;
			
			m_BgPlate.SetVisible( false );
			
			m_ConfirmWnd.gameObject.SetActive(true);
			iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",0 ,"y",0 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );
			
			m_ChangeSec = time;
			m_Timer = 0.0f;
			SetState( State.Close );
		}
		public bool IsClose()
		{
			return ( m_State == State.None );
		}
		public CloseEvent GetCloseEvent()
		{
			return m_CloseEvent;
		}
        public void SetBossData( RaidStatusManager.BossData boss )
        {
            m_BossData = boss;
        }
		
		/// <summary>
		/// The left and right buttons first check whether the boss's time is over and, if so,
		/// switch to BossEscape. Otherwise each button asks for confirmation: Yes closes with
		/// GoRaidTop (left) or GoMission (right), and Yes on the centre button starts
		/// ConnectEscape. No returns to Wait.
		/// </summary>
		private void TouchEndedProc_Dialog( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			
			string name = sprite.GetCollisionName();
            if( name == COLNAME_DIALOG_BTN_L + this.GetType().Name )
			{
                if( IsBossEscape() )
                {
                    SetState( State.BossEscape );
                }
                else
                {
						SetState( State.SubDialog );
					m_SubDialog.UseBG();
					m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText( "menu_raid_encount_go_raid" ) , MenuMessageDialog.Type.YesNo , 
						(bool isYes)=>
						{
							if( isYes )
							{
								CloseDialogWindow( 0.15f );
								m_CloseEvent = CloseEvent.GoRaidTop;
							}
							else
							{
								SetState( State.Wait );
							}
						} , 0 );
                }
			}
			else if( name == COLNAME_DIALOG_BTN_C + this.GetType().Name )
			{
					SetState( State.SubDialog );
                m_SubDialog.UseBG();
                m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText("menu_raid_encount_boss_leave") , MenuMessageDialog.Type.YesNo , 
                              (bool isYes)=>
                              {
                                    if( isYes )
					                {
									   SetState( State.ConnectEscape );
								    }
								    else
								    {
									   SetState( State.Wait );
								    }
                              } , 0 );
			}
			else
			{
                if( IsBossEscape() )
                {
                    SetState( State.BossEscape );
                }
                else
                {
						SetState( State.SubDialog );
					m_SubDialog.UseBG();
					m_SubDialog.Disp( string.Empty , StringTable.Instance.GetText( "menu_raid_encount_go_mission" ) , MenuMessageDialog.Type.YesNo , 
						(bool isYes)=>
						{
							if( isYes )
							{
								CloseDialogWindow( 0.15f );
								m_CloseEvent = CloseEvent.GoMission;
							}
							else
							{
								SetState( State.Wait );
							}
						} , 0 );
					}
			}
		}

		private void SetState( State st )
		{
			m_State = st;
			switch( m_State )
			{
			case State.Wait:
				m_ConfirmBtnL.SetEnable( true );
                m_ConfirmBtnC.SetEnable( true );
                m_ConfirmBtnR.SetEnable( true );
				break;
			default:
				m_ConfirmBtnL.SetEnable( false );
                m_ConfirmBtnC.SetEnable( false );
                m_ConfirmBtnR.SetEnable( false );
				break;
			}
		}

        /// <summary>
        /// No boss data counts as not escaped; otherwise RaidStatusManager.IsTimeOver decides from
        /// the end time.
        /// </summary>
        private bool IsBossEscape()
        {
            if( m_BossData == null )
            {
                return false;
            }

            return RaidStatusManager.IsTimeOver( m_BossData.m_EndTime );
        }
	}


    /// <summary>
    /// Yes/No prompt about a new help request. Yes closes with GoHelpList, and No closes with the
    /// event left at None.
    /// </summary>
    public class NewHelpRequestDialog : MonoBehaviour
    {
        private MenuSprite m_ConfirmWnd = null;
        private enum State
        {
            None = 0,
            Open,
            Wait,
            SubDialog,
            Close,
        }
        private State m_State = State.None;
        private MenuDialogBtn m_ConfirmBtnL	= null;
        private MenuDialogBtn m_ConfirmBtnR	= null;
        private ColorPlate    m_BgPlate;

        public enum CloseEvent
        {
            None = 0,
            GoHelpList,
        };
        private CloseEvent m_CloseEvent = CloseEvent.None;

        private float m_ChangeSec = 0.0f;
        private float m_Timer     = 0.0f;

        public static NewHelpRequestDialog Create( GameObject root )
        {
            NewHelpRequestDialog dialog = new GameObject("NewHelpRequestDialog").AddComponent<NewHelpRequestDialog>();
            dialog.transform.parent = root.transform;
            dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
            dialog.Init();
            return dialog;
        }

        private void Init()
        {
            // 背景カラープレーン(MenuPlane.Removeで背景まで消えちゃうのでColerPlateで)
            m_BgPlate = ColorPlate.Create( gameObject , "Plate_Bg" );
            m_BgPlate.SetColor( new Color(0,0,0,0.7f) );
            m_BgPlate.SetSize( 649.0f , 1146.0f );
            m_BgPlate.SetVisible(false);

            CreateDialogWindow();
        }

        private void CreateDialogWindow()
        {
            if( m_ConfirmWnd == null ) 
            {
                m_ConfirmWnd = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_ConfirmWnd.name = "_Dialog";
                m_ConfirmWnd.transform.parent = gameObject.transform;
                m_ConfirmWnd.transform.localPosition = new Vector3( 0.0f, 0.0f, -560.0f );
                m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_S_ssa" , 1 );
                GameObject tag = m_ConfirmWnd.gameObject;
                m_ConfirmBtnL = new MenuDialogBtn( "DialogBtnL" , tag , true , false );
                m_ConfirmBtnL.CreateCollision( COLNAME_DIALOG_BTN_L + this.GetType().Name , string.Empty );
                m_ConfirmBtnL.SetDecideCallbackFunc( TouchEndedProc_Dialog );
                m_ConfirmBtnL.SetText( "はい" );
                m_ConfirmBtnR = new MenuDialogBtn( "DialogBtnR" , tag , true , false );
                m_ConfirmBtnR.CreateCollision( COLNAME_DIALOG_BTN_R + this.GetType().Name , string.Empty );
                m_ConfirmBtnR.SetDecideCallbackFunc( TouchEndedProc_Dialog );
                m_ConfirmBtnR.SetText( "いいえ" );

                m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);

                // メッセージ
                MenuText menu_text = MenuSceneBase.InstantiateMenuText(tag).GetComponent<MenuText>();
                menu_text.transform.localPosition = new Vector3(0f, 45f, -10f);
                menu_text.SetAlignment(TextAlignment.Center);
                menu_text.SetAnchor(TextAnchor.MiddleCenter);
                menu_text.SetText( StringTable.Instance.GetText("raid_new_help_request") );

                // ボタン
                m_ConfirmBtnL.SetPosition( new Vector3( -110f ,-55f,-5f ) );
                m_ConfirmBtnR.SetPosition( new Vector3(  110f ,-55f,-5f ) );

                m_ConfirmWnd.gameObject.SetActive( false );
            }
        }


        void Update()
        {	
            switch( m_State )
            {
            case State.Open:
                m_Timer += Time.deltaTime;               
                if( m_Timer > m_ChangeSec )
                {
                    SetState( State.Wait );
                }
                break;
            case State.Close:
                m_Timer += Time.deltaTime;               
                if( m_Timer > m_ChangeSec )
                {
                    m_ConfirmWnd.gameObject.SetActive( false );
                    SetState( State.None );
                }
                break;
            }
        }


        public void OpenDialogWindow( float time = 0.2f )
        {
            if( m_ConfirmWnd == null ) return;

            m_ConfirmWnd.gameObject.SetActive(true);
            m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);

            m_BgPlate.SetPosition( new Vector3(0, 0, -550f) );
            m_BgPlate.SetVisible(true);
            m_ConfirmBtnL.SetActive(true);
            m_ConfirmBtnR.SetActive(true);

            m_ConfirmWnd.transform.localScale = new Vector3(0f,0f,1);
            iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",1 ,"y",1 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );

            UtilityFunc.SetLayerRecursively( gameObject , LayerMask.NameToLayer("Top") );

            m_CloseEvent = CloseEvent.None;
            m_ChangeSec = time;
            m_Timer = 0.0f;
            SetState( State.Open );
        }
        private void CloseDialogWindow( float time = 0.15f )
        {
            if( m_ConfirmWnd == null ) return;

            m_BgPlate.SetVisible( false );

            m_ConfirmWnd.gameObject.SetActive(true);
            iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",0 ,"y",0 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );

            m_ChangeSec = time;
            m_Timer = 0.0f;
            SetState( State.Close );
        }
        public bool IsClose()
        {
            return ( m_State == State.None );
        }
        public CloseEvent GetCloseEvent()
        {
            return m_CloseEvent;
        }

        /// <summary>
        /// Matches the pressed button by its collision name; a touch that has not ended is ignored.
        /// </summary>
        private void TouchEndedProc_Dialog( MenuSpriteBase sprite, TouchScreen.TouchState state )
        {
            if (state != TouchScreen.TouchState.Ended)
            {
                return;
            }

            string name = sprite.GetCollisionName();
            if( name == COLNAME_DIALOG_BTN_L + this.GetType().Name )
            {
                CloseDialogWindow( 0.15f );
                m_CloseEvent = CloseEvent.GoHelpList;
            }
            else if( name == COLNAME_DIALOG_BTN_R + this.GetType().Name )
            {
                CloseDialogWindow( 0.15f );
            }
        }

        private void SetState( State st )
        {
            m_State = st;
            switch( m_State )
            {
            case State.Wait:
                m_ConfirmBtnL.SetEnable( true );
                m_ConfirmBtnR.SetEnable( true );
                break;
            default:
                m_ConfirmBtnL.SetEnable( false );
                m_ConfirmBtnR.SetEnable( false );
                break;
            }
        }
    }
	
	/// <summary>
	/// Asks whether to use an attack item, or reports that none is owned. Yes on the left button
	/// sets GoBattle before closing. The right button ("いいえ" or "OK") closes with the event left at
	/// None.
	/// </summary>
	public class ItemAttackDialog : MonoBehaviour
	{
        private MenuMessageDialog m_SubDialog  = null;
		
		private enum State
		{
			None = 0,
			Open,
			Wait,
            SubDialog,
			Close,
		}
		private State m_State = State.None;

		/// <summary>
		/// UseCheck shows a yes/no use prompt; NoItem shows only a notice with one button.
		/// </summary>
		public enum Dialog
		{
			None = 0,
			NoItem,
            UseCheck,
		}
        private Dialog m_DialogType = Dialog.None;
		
		private MenuSprite  m_ConfirmWnd = null;
		private GameObject  m_ConfirmWndObj = null;
		private MenuDialogBtn	m_ConfirmBtnL	= null;
		private MenuDialogBtn	m_ConfirmBtnR	= null;
		private ColorPlate  m_BgPlate;
		
		public enum CloseEvent
		{
			None = 0,
            GoBattle,
            Cancel,
		};
		private CloseEvent m_CloseEvent = CloseEvent.None;
		
        private string m_UseItemID    = string.Empty;
        private string m_UseItemName  = string.Empty;
        private int    m_RecoverCost = 0;
		
		private float m_ChangeSec = 0.0f;
		private float m_Timer     = 0.0f;
		
		
		public static ItemAttackDialog Create( GameObject root )
		{
			ItemAttackDialog dialog = new GameObject("ItemAttackDialog").AddComponent<ItemAttackDialog>();
			dialog.transform.parent = root.transform;
			dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			dialog.Init();
			return dialog;
		}
		
		private void Init()
		{
            m_SubDialog  = MenuSceneBase.InstantiateMessageDialog(gameObject, "RaidSubDialog").GetComponent<MenuMessageDialog>();
			
			// 背景カラープレーン(MenuPlane.Removeで背景まで消えちゃうのでColerPlateで)
			m_BgPlate = ColorPlate.Create( gameObject , "Plate_Bg" );
			m_BgPlate.SetColor( new Color(0,0,0,0.7f) );
			m_BgPlate.SetSize( 649.0f , 1146.0f );
			m_BgPlate.SetVisible(false);
			
			CreateDialogWindow( Dialog.None );
		}
		/// <summary>
		/// Same pattern as BPRecoverDialog: the frame is built once and the content on every call.
		/// The item icon is added when ItemTable has a frame for the item, placed higher for the
		/// use check. UseCheck shows the question, owned count and a caution on the M2 frame.
		/// NoItem switches to the M frame and centres the right button as OK.
		/// </summary>
		private void CreateDialogWindow( Dialog type )
		{
	        if( m_ConfirmWnd == null ) 
            {
				m_ConfirmWnd = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_ConfirmWnd.name = "_Dialog";
				m_ConfirmWnd.transform.parent = gameObject.transform;
				m_ConfirmWnd.transform.localPosition = new Vector3( 0.0f, 0.0f, -560.0f );
				m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_M2_ssa" , 1 );
				m_ConfirmBtnL = new MenuDialogBtn( "DialogBtnL" , m_ConfirmWnd.gameObject , true , false );
				m_ConfirmBtnL.CreateCollision( COLNAME_DIALOG_BTN_L + this.GetType().Name , string.Empty );
				m_ConfirmBtnL.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnL.SetText( "はい" );
				m_ConfirmBtnR = new MenuDialogBtn( "DialogBtnR" , m_ConfirmWnd.gameObject , true , false );
				m_ConfirmBtnR.CreateCollision( COLNAME_DIALOG_BTN_R + this.GetType().Name , string.Empty );
				m_ConfirmBtnR.SetDecideCallbackFunc( TouchEndedProc_Dialog );
				m_ConfirmBtnR.SetText( "いいえ" );
			}
			m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);
			
	        if( m_ConfirmWndObj != null ) 
            {
				GameObject.Destroy( m_ConfirmWndObj );
				m_ConfirmWndObj = null;
			}
			m_ConfirmWndObj = new GameObject("ConfirmWindowObj");
			m_ConfirmWndObj.transform.parent = m_ConfirmWnd.transform;
			m_ConfirmWndObj.transform.localPosition = new Vector3(0f, 0f, -10f);
			m_ConfirmWndObj.transform.localScale    = new Vector3(1f, 1f, 1f);

			MenuText menu_text;
			MenuSprite info;

// アイテム画像表示
			int imgFrame = ItemTable.GetItemImgFrame(m_UseItemID);
			if(imgFrame != -1)
			{
				MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				icon.transform.parent = m_ConfirmWndObj.transform;
				if(m_DialogType == Dialog.UseCheck)
				{
					icon.transform.localPosition = new Vector3(0f, 170f, -10f);	// フレームの座標補正
				}
				else
				{
					icon.transform.localPosition = new Vector3(0f, 100f, -10f);	// フレームの座標補正
				}
				icon.SetPlayAtStart( false );
				icon.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
				icon.Stop(imgFrame);
			}
// 現在のアイテム所持数表示
			switch( m_DialogType )
			{
				case Dialog.UseCheck:
                    m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_M2_ssa" , 1 );

                    int curHas = UserHasItemManager.GetItemNum(m_UseItemID);
					m_RecoverCost = 1;
	
					m_ConfirmBtnL.SetPosition( new Vector3( -130f ,-175f,-5f ) );
					m_ConfirmBtnL.SetText( "はい" );
					m_ConfirmBtnR.SetPosition( new Vector3(  130f ,-175f,-5f ) );
					m_ConfirmBtnR.SetText( "いいえ" );
					
					menu_text = MenuSceneBase.InstantiateMenuText(m_ConfirmWndObj).GetComponent<MenuText>();
					menu_text.transform.localPosition = new Vector3(0f, 105f, -5f);
					menu_text.SetAnchor(TextAnchor.UpperCenter);
					menu_text.SetAlignment(TextAlignment.Center);
					menu_text.SetText(StringTable.Instance.GetFormat("raid_atkitem_use_confirm" , m_UseItemName));
					info = MenuSceneBase.InstantiateMenuSsSprite(m_ConfirmWndObj).GetComponent<MenuSprite>();

					info.ChangeAnime("ssa/Dialog/assets/status_shoji_item2_ssa", 0);
					info.transform.localPosition = new Vector3(-30f, -5f, -10f);
					menu_text = MenuSceneBase.InstantiateMenuText(info.gameObject).GetComponent<MenuText>();
					menu_text.SetAnchor(TextAnchor.MiddleRight);
					menu_text.gameObject.transform.localPosition = new Vector3(163f, 0f, -2f);
					menu_text.SetNumber(curHas, true);

                    // 注釈
                    menu_text = MenuSceneBase.InstantiateMenuText(m_ConfirmWndObj).GetComponent<MenuText>();
					menu_text.SetAnchor(TextAnchor.UpperCenter);
					menu_text.SetAlignment(TextAlignment.Center);
					menu_text.gameObject.transform.localPosition = new Vector3(0f, -50f, -2f);
					menu_text.SetText(StringTable.Instance.GetText("raid_atkitem_consume_caution"));
					
					break;
                case Dialog.NoItem:
                    m_ConfirmWnd.ChangeAnime( "ssa/Dialog/assets/dialog_win_M_ssa" , 1 );

                    m_ConfirmBtnR.SetPosition( new Vector3( 0f ,-140f,-5f ) );
					m_ConfirmBtnR.SetText( "OK" );
				
					menu_text = MenuSceneBase.InstantiateMenuText(m_ConfirmWndObj).GetComponent<MenuText>();
					menu_text.transform.localPosition = new Vector3(0f, 10f, -5f);
					menu_text.SetAnchor(TextAnchor.UpperCenter);
					menu_text.SetAlignment(TextAlignment.Center);
					menu_text.SetText(StringTable.Instance.GetFormat("dialog_not_own_item" , m_UseItemName ));

					break;
			}

            m_ConfirmWnd.gameObject.SetActive( false );
		}

		void OnDestroy()
		{
		}
		
		void Update()
		{	
			switch( m_State )
			{
			case State.Open:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					SetState( State.Wait );
				}
				break;
			case State.Close:
				m_Timer += Time.deltaTime;               
				if( m_Timer > m_ChangeSec )
				{
					m_ConfirmWnd.gameObject.SetActive( false );
					SetState( State.None );
				}
				break;
			}
		}
		
		
		/// <summary>
		/// Hides everything, then picks UseCheck when the player owns at least one of the item and
		/// NoItem otherwise, and opens right away. Open runs with LOADING_WAIT_SEC, which then sets
		/// the tween and wait length. The layer is set after Open so the new content is included.
		/// </summary>
		public void OpenDialogWindow( string useItemID , float time = 0.2f )
		{
			if( m_ConfirmWnd == null ) return;
            
			m_ConfirmWnd.gameObject.SetActive(false);
			m_BgPlate.SetVisible( false );
			m_ConfirmBtnL.SetActive(false);
			m_ConfirmBtnR.SetActive(false);


			m_ChangeSec = time;
            SetState( State.Open );

            m_UseItemID = useItemID;
            m_UseItemName = ItemTable.GetItemName( m_UseItemID );
            if( UserHasItemManager.GetItemNum(m_UseItemID) > 0 )
            {
                m_DialogType = Dialog.UseCheck;
            }
            else
            {
                m_DialogType = Dialog.NoItem;
            }
            Open( LOADING_WAIT_SEC );
            UtilityFunc.SetLayerRecursively( gameObject , LayerMask.NameToLayer("Top") );
		}
		private void Open( float time = 0.2f )
		{
			CreateDialogWindow( m_DialogType );
			m_ConfirmWnd.gameObject.SetActive(true);
            if( time > 0.0f )
            {
			    m_ConfirmWnd.transform.localScale = new Vector3(0f,0f,1);
			    iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",1 ,"y",1 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );
            }
            else
            {
			    m_ConfirmWnd.transform.localScale = new Vector3(1,1,1);
            }
			
   			m_BgPlate.SetPosition( new Vector3(0, 0, -550f) );
			m_BgPlate.SetVisible(true);
			// Both buttons are activated, but the left one is made visible only for UseCheck.
			m_ConfirmBtnR.SetActive(true);
			m_ConfirmBtnL.SetActive(true);
			if( m_DialogType == Dialog.UseCheck )
			{
				m_ConfirmBtnL.SetVisible( true );
			}
			else
			{
				m_ConfirmBtnL.SetVisible( false );
			}
			m_CloseEvent = CloseEvent.None;
			m_ChangeSec = time;
			m_Timer = 0.0f;
			m_State = State.Open;
		}
		private void CloseDialogWindow( float time = 0.15f )
		{
			if( m_ConfirmWnd == null ) return;
			
            m_DialogType = Dialog.None;

			m_BgPlate.SetVisible( false );
			
			m_ConfirmWnd.gameObject.SetActive(true);
			iTween.ScaleTo( m_ConfirmWnd.gameObject, iTween.Hash( "x",0 ,"y",0 ,"easeType","easeOutCubic", "loopType", "none" , "time",time, "delay",0) );
			
			m_ChangeSec = time;
			m_Timer = 0.0f;
			m_State = State.Close;
		}
		public bool IsClose()
		{
			return ( m_State == State.None );
		}
		public CloseEvent GetCloseEvent()
		{
			return m_CloseEvent;
		}
		
		/// <summary>
		/// The right button closes with no event. Any other button, which here is the visible left
		/// Yes, sets GoBattle first.
		/// </summary>
		private void TouchEndedProc_Dialog( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			
			string name = sprite.GetCollisionName();
            if( name == COLNAME_DIALOG_BTN_R + this.GetType().Name )
			{
				CloseDialogWindow(0.15f);
			}
			else
			{
				m_CloseEvent = CloseEvent.GoBattle;
				CloseDialogWindow(0.15f);
			}
		}

		private void SetState( State st )
		{
			m_State = st;
			switch( m_State )
			{
			case State.Wait:
				m_ConfirmBtnL.SetEnable( true );
                m_ConfirmBtnR.SetEnable( true );
				break;
			default:
				m_ConfirmBtnL.SetEnable( false );
                m_ConfirmBtnR.SetEnable( false );
				break;
			}
		}
		
	}
	
	
	/// <summary>
	/// One-line scrolling message strip used by RaidInfomation. Each new text is kept on a single
	/// line and the scroll restarts from its start position.
	/// </summary>
	public class HelperLogView : MonoBehaviour
	{
		private ScrollText m_Text   = null;
		private string     m_LogStr = null;
		
		public static HelperLogView Create( GameObject root )
		{
			HelperLogView obj = new GameObject("HelperLogView").AddComponent<HelperLogView>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
			obj.Init();
			return obj;
		}
		private void Init()
		{
			MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			icon.transform.localPosition = new Vector3( 0f, 0f, 0f );
			icon.ChangeAnime("ssa/Menu/Raid/assets/boss_mess_anime_1_ssa", 1);
			
			// スクロールメッセージ
			m_Text = MenuSceneBase.InstantiateScrollText().GetComponent<ScrollText>();
			m_Text.transform.parent = gameObject.transform;
			m_Text.transform.localPosition = new Vector3( 0, 0, -5f );
			m_Text.SetPosition( new Vector3(5,0,0) );
            
			SetTextPos();
		}
		public void SetMovingFlg( bool flg )
		{
			m_Text.SetTextAreaMoving( flg );
		}
		
		/// <summary>
		/// Each newline becomes four spaces so the whole message scrolls on one line; for example
		/// "A\nB" becomes "A    B". InitPosition restarts the scroll. str must not be null.
		/// </summary>
		public void SetText( string str )
		{
			str = str.Replace( "\n" , "    " );
			m_LogStr = str;
			m_Text.SetText( str );
			m_Text.InitPosition();
		}
		
		/// <summary>
		/// Moves the strip, then refreshes the scroll text and reapplies the 330x30 view.
		/// </summary>
		public void SetPosition( Vector3 pos )
		{
			transform.localPosition = pos;
			m_Text.UpdateView();
			SetTextPos();
		}
		/// <summary>
		/// The view area is 330 wide and 30 high, positioned at x 165, half its width.
		/// </summary>
		public void SetTextPos()
		{
			m_Text.SetViewWidth( 330.0f );
			m_Text.SetViewHeight( 30.0f );
			m_Text.SetViewPos( new Vector2( 165 , 0) );
		}
		public void UpdateView()
		{
			m_Text.UpdateView();
		}
	}
	
	/// <summary>
	/// Plays the boss-appearance cut-in: a start animation, background, foreground and a null-rep
	/// animation whose "boss" part drives the boss plane every frame. Update waits one frame,
	/// starts everything with its sound, then runs the rarity-specific cue steps. IsFinished tells
	/// the caller when the start animation has stopped. Sound objects are parented here and
	/// destroyed in OnDestroy.
	/// </summary>
	public class RaidEncountAnim : MonoBehaviour
	{
		private string            m_BossID  = null;
		private bool              m_IsRare  = false;
		
		private MenuSprite        m_Anim        = null;
		private MenuSprite        m_AnimNull    = null;
		private MenuSprite        m_AnimFront   = null;
		private MenuSprite        m_AnimBack    = null;
		private SsPartRes         m_ImgNull     = null;
		private MenuPlane         m_BossImg     = null;
        private List<GameObject>  m_EffSE       = new List<GameObject>();
		
		private int               m_State       = 0;
		private int               m_AnimState   = 0;
        private float             m_BossImgZ    = 0.0f;
		
		public static RaidEncountAnim Create( GameObject root , string bossId )
		{
			RaidEncountAnim obj = new GameObject("RaidEncountAnim").AddComponent<RaidEncountAnim>();
			obj.transform.parent = root.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, 0f);
			obj.Init( bossId );
			return obj;
		}
		/// <summary>
		/// A table rarity of "2" selects the rare assets. All four sprites are made inactive with
		/// Stop(0) and the boss plane is hidden, so nothing shows until Update starts them. The
		/// boss texture uses suffix "b", so ID "3" loads raidboss003b. The ID must exist in
		/// RaidTable and parse as an integer.
		/// </summary>
		private void Init( string bossId )
		{
			m_BossID  = bossId;
            M_raid_boss raidBoss = RaidTable.Get(bossId);
			m_IsRare  = (raidBoss.rarity == "2");
			
			//0: starting animation
			m_Anim = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();

            m_Anim.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_Anim.SetPlayAtStart(false);
			if( m_IsRare )
			{
                m_Anim.ChangeAnime("ssa/Menu/RaidEncount/assets/appears_2_rare_ssa", 1);
			}
			else
			{
                m_Anim.ChangeAnime("ssa/Menu/RaidEncount/assets/appears_normal_ssa", 1);
			}
            m_Anim.Stop(0);
            m_Anim.gameObject.SetActive(false);

			//1: BossImg null rep
            m_AnimNull = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
            m_AnimNull.transform.localPosition = new Vector3(0f, 0f, 0f);
            m_AnimNull.SetPlayAtStart(false);
            if (m_IsRare)
            {
                m_AnimNull.ChangeAnime("ssa/Menu/RaidEncount/assets/N_boss_rare_anime_1_ssa", 1);
            }
            else
            {
                m_AnimNull.ChangeAnime("ssa/Menu/RaidEncount/assets/N_boss_normal_anime_1_ssa", 1);
            }
            m_AnimNull.Stop(0);
            m_AnimNull.gameObject.SetActive(false);
			// The "boss" part of the null-rep animation supplies the position, scale and alpha of
			// the boss plane for each frame.
			m_ImgNull = m_AnimNull.GetPartsRes("boss");
			
			//2: BackGround
            m_AnimBack = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			m_AnimBack.transform.localPosition = new Vector3(0f, 0f, 5f);
            m_AnimBack.SetPlayAtStart(false);
            if (m_IsRare)
            {
                m_AnimBack.ChangeAnime("ssa/Menu/RaidEncount/assets/BG_rare_anime_1_ssa", 1);
            }
            else
            {
                m_AnimBack.ChangeAnime("ssa/Menu/RaidEncount/assets/BG_normal_anime_1_ssa", 1);
            }
            m_AnimBack.Stop(0);
            m_AnimBack.gameObject.SetActive(false);
			
			//3: ForeGround
            m_AnimFront = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			m_AnimFront.transform.localPosition = new Vector3(0f, 0f, -5f);
            m_AnimFront.SetPlayAtStart(false);
            if (m_IsRare)
            {
                m_AnimFront.ChangeAnime("ssa/Menu/RaidEncount/assets/black_rare_anime_1_ssa", 1);
            }
            else
            {
                m_AnimFront.ChangeAnime("ssa/Menu/RaidEncount/assets/black_normal_anime_1_ssa", 1);
            }
            m_AnimFront.Stop(0);
            m_AnimFront.gameObject.SetActive(false);
			
			// The boss plane starts at z -2, between the foreground at -5 and the start animation
			// at 0. The rarity steps later move it to 2, between that animation and the background
			// at 5.
			m_BossImgZ = -2f;
			m_BossImg = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			m_BossImg.transform.parent = transform;
			m_BossImg.transform.localPosition = new Vector3(0.0f, 0f, m_BossImgZ);
			m_BossImg.SetTexture( Resources.Load("image/RaidBoss/raidboss" + int.Parse(m_BossID).ToString("D3") + "b") as Texture , null );
			m_BossImg.SetSize( 512.0f , 512.0f );
			m_BossImg.SetRenderEnable(false);
			
			m_State      = 0;
			m_AnimState  = 0;
		}

		/// <summary>
		/// Destroys every sound object PlaySE made, then drops the list.
		/// </summary>
		void OnDestroy()
		{
            if( m_EffSE != null )
            {
	            for( int i = 0 ; i < m_EffSE.Count ; ++i )
                {
		            Destroy( m_EffSE[i] );
		            m_EffSE[i] = null;
                }
                m_EffSE.Clear();
	            m_EffSE = null;
            }
        }
		
		/// <summary>
		/// State 0 only waits one frame. State 1 activates all four animations, calls Play(0, -1,
		/// false) on each, shows the plane and plays the alert sound. Later frames run the rarity
		/// steps.
		/// </summary>
		void Update()
		{
			switch( m_State )
			{
			case 0:
				m_State++;
				return;
			case 1:
				//1:Animation
				m_Anim.gameObject.SetActive(true);
				m_AnimFront.gameObject.SetActive(true);
				m_AnimBack .gameObject.SetActive(true);
				m_AnimNull .gameObject.SetActive(true);
				m_Anim     .Play( 0 , -1 , false );
				m_AnimFront.Play( 0 , -1 , false );
				m_AnimBack .Play( 0 , -1 , false );
				m_AnimNull .Play( 0 , -1 , false );
				
				m_BossImg.SetRenderEnable(true);
				if( m_IsRare )
				{
					PlaySE( Sound.SE.SE059_MN_GACHA10 );
				}
				else
				{
					PlaySE( Sound.SE.SE082_RAID_ALERT );
				}
                m_State++;
				break;
				
			default:
				if( m_IsRare )
				{
					UpdateRare();
				}
				else
				{
					UpdateNormal();
				}
				break;
			}
			
			// All four animations were started together in state 1, so the start animation's frame
			// is used to sample the null part. The part's y is negated for local space: a part at
			// (10, 40) puts the plane at (10, -40).
			int frame = (int)m_Anim.GetFrame();
			float posX = m_ImgNull.PosX( frame );
			float posY = m_ImgNull.PosY( frame );
			float scaleX = m_ImgNull.ScaleX( frame );
			float scaleY = m_ImgNull.ScaleY( frame );
			
			float alpha = m_ImgNull.Trans( frame );
            
		    m_BossImg.transform.localPosition = new Vector3( posX , -posY , m_BossImgZ );
            m_BossImg.transform.localScale    = new Vector3( scaleX , scaleY , 1.0f );
            m_BossImg.SetAlpha( alpha );
		}

		/// <summary>
		/// From frame 10 of the start animation, the boss plane moves to z 2.
		/// </summary>
		private void UpdateNormal()
		{
			switch( m_AnimState )
			{
			case 0:
				if( m_Anim.GetFrame() >= 10.0f )
				{
                    m_BossImgZ = 2.0f;
					m_AnimState = 1;
				}
				break;
			}
		}
		/// <summary>
		/// Rare timeline: rare alert sound at frame 20, normal alert at 120, plane moved to z 2 at
		/// 136. Each step waits for the previous one, so if frames are skipped the cues still fire
		/// in order, one per update.
		/// </summary>
		private void UpdateRare()
		{
			switch( m_AnimState )
			{
			case 0:
				if( m_Anim.GetFrame() >= 20.0f )
				{
					PlaySE( Sound.SE.SE083_RAID_ALERT_RARE );
					m_AnimState = 1;
				}
				break;
			case 1:
				if( m_Anim.GetFrame() >= 120.0f )
				{
					PlaySE( Sound.SE.SE082_RAID_ALERT );
					m_AnimState = 2;
				}
				break;
			case 2:
				if( m_Anim.GetFrame() >= 136.0f )
				{
                    m_BossImgZ = 2.0f;
					m_AnimState = 3;
				}
				break;
			}
		}

		/// <summary>
		/// False until Update has started the animations (state 2 or more), then true once the
		/// start animation stops playing.
		/// </summary>
		public bool IsFinished()
		{
			if( m_State < 2 )
			{
				return false;
			}

            return ( !m_Anim.IsAnimPlaying() );
		}

        /// <summary>
        /// Plays each sound on its own object parented here and keeps it in m_EffSE so OnDestroy
        /// can remove it.
        /// </summary>
        private void PlaySE( Sound.SE se)
        {
	        GameObject obj = SoundPlayer.InstantinateSoundObject( se );
            obj.transform.parent = this.transform;
            obj.GetComponent<SoundSource>().Play();
            m_EffSE.Add(obj);
        }
	}
}
