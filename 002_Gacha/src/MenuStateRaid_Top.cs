/*
 * Runs the raid top menu as a phase machine that Update advances once per frame. Init and Load
 * build a root object holding a web view, a right and a left panel parked off screen, and five
 * buttons, all kept disabled. Update then goes CONNECT (fetch raid menu data, start RaidInfomation
 * loading), LOAD (wait for it), IN (slide the panels in) and WAIT, the only phase in which touch
 * callbacks act. Server calls run in their own phases, and known error codes are routed to dialog
 * phases that return to CONNECT or WAIT. An attack passes through CONNECT_GET_BOSSSTATUS and
 * CHECK_BATTLE, then GO_SETTING writes BattleSetting, or RECOVER_CONFIRM opens when stamina is
 * short; leaving goes through StateOut, OUT_START and OUT, which request m_NextState.
 */
using UnityEngine;

using System;

using LitJson;

/// <summary>
/// Menu state for the raid top screen; the base class supplies the phase timer, state change
/// requests and m_ParentScene, which is used for dialogs, the connecting indicator and global
/// button enabling.
/// </summary>
public class MenuStateRaid_Top : MenuStateBase {
    #region CONST DEFINE
    private const string	COLNAME_HELPBTN		= "raid_top_helpbtn";	//  助けを求めるボタンの当たり判定の名前
    private const string	COLNAME_ESCAPEBTN	= "raid_top_escapebtn";	//  逃げるボタンの当たり判定の名前
    /// <summary>
    /// Prefix joined with the icon index when collisions are created, so "raid_top_icon_1" is
    /// parsed back to 1 (Icon.HelpList) in TouchEndedProc.
    /// </summary>
    private const string	COLNAME_ICON		= "raid_top_icon_";		//  アイコンの当たり判定の名前
    /// <summary>
    /// Prefix joined with the Button enum index, so the full-attack button's collision is
    /// "raid_top_button_1", which TouchEndedProc_Btn strips and parses back to Button.AtkFull.
    /// </summary>
    private const string	COLNAME_BUTTON		= "raid_top_button_";	//  戦闘ボタンの当たり判定の名前
    private const string	BTN_ATK				= "通常攻撃";           //	通常攻撃ボタンのアニメ名
    private const string	BTN_ATK4			= "一斉攻撃";           //	一斉攻撃ボタンのアニメ名
    private const string	BTN_ATK8			= "８倍攻撃";           //	８倍攻撃ボタンのアニメ名
    /// <summary>
    /// Appended to a button's animation name to select its cost-over look, as in BTN_ATK +
    /// BTN_COSTOVER when stamina is below 1.
    /// </summary>
    private const string	BTN_COSTOVER		= "_不足";              //	スタミナ不足しているボタンのアニメ名
    /// <summary>
    /// Load parks the right panel at this x and the left panel at OBJ_L_POSX_OUT; the IN phase
    /// tweens both to x 0, and OUT_START tweens them back out to these values.
    /// </summary>
    private const float		OBJ_R_POSX_OUT		= 640.0f;				//	一番右にあるオブジェクトの退場位置
    private const float		OBJ_L_POSX_OUT		= -640.0f;				//	一番左にあるオブジェクトの退場位置
    private const float		OBJ_TOP_POSY_OUT	= 400.0f;				//	一番上にあるオブジェクトの退場位置
    private const int		LOAD_OBJ_NUM		= 2;					//	非同期読み込みするRootオブジェクトの数
    /// <summary>
    /// Used both as the menu fade-in time in the IN phase and as the open time passed to the
    /// recover and item attack dialogs.
    /// </summary>
    private const float		LOADING_WAIT_SEC	= 0.2f;                 //	ローディングのあとにWAITするまで
    #endregion CONST DEFINE
    #region ENUM
    /// <summary>
    /// Values are cast to int for SetPhase and GetPhase. ERROR and DIALOG have no case in Update,
    /// so while either is set the machine idles until a dialog callback sets another phase.
    /// </summary>
    enum Phase {                        //  フェーズ
        CONNECT = 0,                    //  API通信
        LOAD,                           //  読み込み
        IN,                             //  表示
        WAIT,                           //  待ち
        OUT_START,                      //  退場準備
        OUT,                            //  退場
        ERROR,                          //  エラー発生
        DIALOG,                         //  ダイアログ表示
        CONNECT_GET_BOSSSTATUS,         //  ボスステータス取得
        CHECK_BATTLE,                   //  スタミナ確認
        ESCAPE_REQUEST,                 //  戦闘回避の確認
        CONNECT_ESCAPE,                 //  戦闘回避通信
        HELP_REQUEST,                   //  協力要請の確認
        CONNECT_HELP,                   //  協力要請通信
        BOSS_ESCAPE,                    //  ボス逃亡ダイアログ
        BOSS_ENCOUNT,                   //  ボス発見ダイアログ
        BOSS_DEAD,                      //  ボス撃破済みダイアログ
        EVENT_END,                      //  イベント終了ダイアログ
        BATTLE_AVOID,                   //  戦闘回避完了ダイアログ
        RECOVER_CONFIRM,                //  回復ダイアログ
        OWN_ITEM_CHECK,                 //  所持アイテム確認
        GO_SETTING,                     //  部隊編成直行
        WEBVIEW,
        END,
    }
    
    private enum Dialog {
        None,
        RecoverItem,
        RecoverCube,
    }
    
    /// <summary>
    /// Order must match icon_name in CreateIcon, because the loop index becomes both the collision
    /// suffix and this enum value.
    /// </summary>
    private enum Icon {
        Reward,
        HelpList,
        Report,
        PlayManual,
    }
    
    /// <summary>
    /// Order must match btn_names in Load, because the loop index is cast to Button to choose the
    /// placement and the collision suffix.
    /// </summary>
    private enum Button {
        AtkNormal,
        AtkFull,
        AtkItemUse,
        Help,
        Escape,
    }
    #endregion ENUM
    
    #region VARIABLE
    private GameObject      m_Root;					//	オブジェクトルート
    private GameObject		m_ObjRight;				//	右部分のルートオブジェクト
    private GameObject		m_ObjLeft;				//	左部分のルートオブジェクト
    private GameObject		m_ObjIcon;				//	アイコンオブジェクト
    
    //  テキスト
    private MenuText	    m_TextTimeRecoverFull;  //  全回復までの残り時間
    
    private MenuDialogBtn	m_HelpBtn;				//	助け求めるボタン
    private MenuDialogBtn	m_EscapeBtn;			//	ボスから逃げるボタン
    private MenuDialogBtn	m_AtkBtn;				//	通常攻撃ボタン
    private MenuDialogBtn	m_AtkFullBtn;			//	一斉攻撃ボタン
    private MenuDialogBtn	m_AtkItemUseBtn;		//	道具使用攻撃ボタン
    /// <summary>
    /// Parent of the remaining-count text and its frame under the item attack button; it stays null
    /// when no attack item exists, which UpdateView checks.
    /// </summary>
    private GameObject      m_AtkItemOwnNum;        //  所持数表示
    
    private RaidInfomation	m_RaidInfo;				//	レイド情報	
    private RaidInfomation.BPRecoverDialog  m_BPRecoverDialog;  //  バトルポイント回復のためのダイアログ
    private RaidInfomation.ItemAttackDialog m_ItemAtkDialog;    //  アイテムを使うためのダイアログ
    private RaidStatusManager.ItemData      m_AtkItemData;      //  レイドボスアタックアイテムデータ
    private MenuWebViewWindow               m_Webview;          //  イベント小窓
	
	/// <summary>
	/// If true when WAIT is entered, it is cleared and the boss encounter dialog is shown once
	/// before the buttons are enabled.
	/// </summary>
	private bool			m_IsEncount;			//	遭遇して攻撃をしているかどうか
    /// <summary>
    /// Menu state to request when the OUT phase ends; -1 means none. It is set by the return
    /// button, the icons, the event end dialog, the shop route and the web view callback.
    /// </summary>
    private int             m_NextState;            //  次に行きたいステート
    private bool            m_IsResourceError;      //  rootの非同期読み込みが失敗したら立つフラグ
    private int             m_IsLoaded;             //  ロード完成しているかどうか
    private float           m_LoadingTime;          //  ローディングかかった時間
    /// <summary>
    /// Stamina cost of the chosen attack: 1 for normal, 3 for full, 0 for the item attack.
    /// CHECK_BATTLE compares it with stamina, and GO_SETTING copies it into the mission cost.
    /// </summary>
    private int             m_BtlCost;              //  今回の攻撃にかかるコスト
    
    /// <summary>
    /// Filled from the RaidAssistBattleLogData text in the raid menu response, and empty when that
    /// field is absent.
    /// </summary>
    private string          m_HelperTextStr;        //  ヘルパーになっているとき表示されるテキスト
    #endregion VARAIABLE
    
    // コンストラクタ
    public MenuStateRaid_Top(MenuSceneMain parent) : base(parent) {
    }
    
    // デストラクタ
    ~MenuStateRaid_Top() {
    }
    
    /*===========================================================================*/
    //****************************************************************************
    //public関数
    //****************************************************************************
    /*===========================================================================*/
    public override void Init() {
        //  BGM再生
        SoundPlayer.PlayBGM(Sound.BGM.BGM_013);
        
        // Reset to -1 so that a return from an earlier visit cannot leave a stale target for the
        // OUT phase.
        m_NextState = -1;
        m_EscapeBtn = null;
        m_HelpBtn = null;
        // Starts at the normal attack cost; each attack button overwrites it before the boss
        // status check.
        m_BtlCost = 1;
        
        m_IsEncount = false;
        m_ParentScene.SetReturnObjRenderEnable(true);
        // Read before Load, because Load only builds the item count display when this is non-null.
        m_AtkItemData = RaidStatusManager.GetRaidItemFromType("attack");
        
        // Load leaves every button disabled; they are enabled only when the machine reaches WAIT.
        Load();
    }

    // 読み込み
    void Load() {
        
        RaidStatusManager.BossData data = RaidStatusManager.GetBossData();
        
        //  ルートオブジェクトの作成
        m_Root = new GameObject("State_RaidTop");
        m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        
        //  webview背景
        m_Webview = MenuWebViewWindow.CreateObject(
            m_Root,
            WebViewCallBack,
            MenuWebViewWindow.TYPE.FULLMENU
        );
        // Moves the web view and all its children onto the "Top" layer so it draws on that layer's
        // camera.
        UtilityFunc.SetLayerRecursively(m_Webview.gameObject, LayerMask.NameToLayer("Top"));
        
        //  右部分
        m_ObjRight = new GameObject("Obj_Right");
        m_ObjRight.transform.parent = m_Root.transform;
        // Starts off screen to the right; the IN phase slides it to x 0.
        m_ObjRight.transform.localPosition = new Vector3(OBJ_R_POSX_OUT, 0.0f, 0.0f);
        
        //  左部分
        m_ObjLeft = new GameObject("Obj_Left");
        m_ObjLeft.transform.parent = m_Root.transform;
        // Starts off screen to the left, mirroring the right panel.
        m_ObjLeft.transform.localPosition = new Vector3(OBJ_L_POSX_OUT, 0.0f, 0.0f);
        
        //--ボタン用意
        string[] btn_names = {BTN_ATK, BTN_ATK4, BTN_ATK8, "協力を要請", "戦闘を回避"};
        for(int i = 0; i < btn_names.Length; i++) {
            MenuDialogBtn btn = null;
            switch((Button)i) {
            case Button.AtkNormal:
                // The collision name ends with the loop index, so this one is "raid_top_button_0".
                btn = new MenuDialogBtn(COLNAME_BUTTON + i, m_ObjRight);
                btn.SetPosition(new Vector3(-205, -320, 0.0f));
                m_AtkBtn = btn;
                // Only the three attack buttons get a began callback, which brings the touched one
                // forward in z.
                btn.SetBeganCallbackFunc(TouchBeganProc_Btn);
                
                break;
            case Button.AtkFull:
                btn = new MenuDialogBtn(COLNAME_BUTTON + i, m_ObjRight);
                btn.SetPosition(new Vector3(0, -320, 0.0f));
                m_AtkFullBtn = btn;
                btn.SetBeganCallbackFunc(TouchBeganProc_Btn);
                
                break;
            case Button.AtkItemUse:
                btn = new MenuDialogBtn(COLNAME_BUTTON + i, m_ObjRight);
                btn.SetPosition(new Vector3(205, -320, 0.0f));
                m_AtkItemUseBtn = btn;
                btn.SetBeganCallbackFunc(TouchBeganProc_Btn);
                
                // With no attack item defined there is no count display, and m_AtkItemOwnNum stays
                // null.
                if(m_AtkItemData != null) {
                    m_AtkItemOwnNum = new GameObject("AtkItemOwnNum");
                    m_AtkItemOwnNum.transform.parent = m_ObjRight.transform;
                    m_AtkItemOwnNum.transform.localPosition = new Vector3(205, -383, 2.0f);
                    
                    string item_ownnum_text = "のこり{0}個";
                    int item_num = UserHasItemManager.GetItemNum(m_AtkItemData.m_ItemID);
                    // Caps the shown count at four digits, so 12000 owned items displays as 9999.
                    if(item_num > 9999) {
                        item_num = 9999;
                    }
                    
                    MenuText item_ownnum = MenuSceneBase.InstantiateMenuText(m_AtkItemOwnNum).GetComponent<MenuText>();
                    item_ownnum.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                    
                    item_ownnum.SetAlignment(TextAlignment.Center);
                    item_ownnum.SetAnchor(TextAnchor.MiddleCenter);
                    item_ownnum.SetCharacterSize(10.0f);
                    item_ownnum.SetText(string.Format(item_ownnum_text, item_num));
                    
                    
                    MenuSprite frame = MenuSceneBase.InstantiateMenuSsSprite(m_AtkItemOwnNum).GetComponent<MenuSprite>();
                    frame.transform.localPosition = new Vector3(0.0f, 0.0f, 2.0f);
                    // The frame sits 2 units further back in z than the text, so the count draws
                    // on top of it.
                    frame.ChangeAnime("ssa/Menu/Raid/assets/boss_mess_count_ssa", 1);
                }
                
                break;
            case Button.Help:
                // Help and escape sit on the left panel and get only the decide callback, not the
                // z-raising began callback.
                btn = new MenuDialogBtn(COLNAME_BUTTON + i, m_ObjLeft);
                btn.SetPosition(new Vector3(-210, -470, 0.0f));
                m_HelpBtn = btn;
                break;
            case Button.Escape:
                btn = new MenuDialogBtn(COLNAME_BUTTON + i, m_ObjLeft);
                btn.SetPosition(new Vector3(210, -470, 0.0f));
                m_EscapeBtn = btn;
                
                break;
            }
            
            // The text doubles as the animation name; UpdateButton compares against GetBtnName to
            // decide whether to change it.
            btn.SetText(btn_names[i]);
            btn.SetDecideCallbackFunc(TouchEndedProc_Btn);
        }
        
        // Switches the attack buttons to their cost-over variants from the current stamina before
        // anything is shown.
        UpdateButton();
        
        //  時間更新
        UpdateTimer();
        UpdateView();
        
        CircleMenu.Instance.SetVisible(true);
        SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);       //  開く処理が終わっています
        SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.RAID_TOP);
        
        // Input stays off through CONNECT, LOAD and IN; WAIT turns it back on.
        SetButtonEnable(false);
    }
    
    //  アイコン作成
    void CreateIcon() {
        // Animation names in Icon enum order; the index decides the position, the collision suffix
        // and which badges are added.
        string[] icon_name = {"icon_score_ssa", "icon_list_ssa", "icon_report_ssa", "icon_howto_ssa"};
        
        // CONNECT rebuilds the icons each time it succeeds. DestroyImmediate removes the old set
        // in the same frame, so badges from earlier counts do not pile up under m_ObjRight.
        if(m_ObjIcon != null) {
            GameObject.DestroyImmediate(m_ObjIcon);
            m_ObjIcon = null;
        }
        
        //  オブジェクト新規作成
        m_ObjIcon = new GameObject("Obj_Icon");
        m_ObjIcon.transform.parent = m_ObjRight.transform;
        m_ObjIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        
        Debug.Log("CreateIcon()");
        for(int i = 0; i < icon_name.Length; i++) {
            MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            sprite.name = "Icon_" + icon_name[i];
            sprite.transform.parent = m_ObjIcon.transform;
            // Icons stack 100 units apart from the top, so indices 0 to 3 sit at y 100, 0, -100
            // and -200.
            sprite.transform.localPosition = new Vector3(250.0f, 100 - i * 100, 0.0f);
            // The icon does not animate by itself; the touch callbacks play frames 10 to 13 on
            // press and 14 to 19 on release.
            sprite.SetPlayAtStart(false);
            sprite.ChangeAnime("ssa/Menu/Raid/assets/" + icon_name[i], 1);
            
            // The collision gets the icon index suffix, so the Report icon becomes
            // "raid_top_icon_2".
            sprite.CreateCollision(COLNAME_ICON + i);
            sprite.m_TouchBeganProc = TouchBeganProc;
            sprite.m_TouchEndedProc = TouchEndedProc;
            
            if(i == (int)Icon.HelpList) {
                Debug.Log("---------------------");
                Debug.Log("HelpList num=" + RaidStatusManager.Player.m_TotalHelpCount);
                Debug.Log("---------------------");
                //  数
                if(RaidStatusManager.Player.m_TotalHelpCount > 0) {
                    MenuSprite num_bace = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();;
                    num_bace.gameObject.transform.parent = sprite.transform;
                    num_bace.gameObject.transform.localPosition = new Vector3(30, 30, -10);
                    num_bace.ChangeAnime("ssa/Dialog/assets/icon_num_bace_anime_1_ssa", 0);
                    
                    MenuText num_text = MenuSceneBase.InstantiateMenuText(num_bace.gameObject).GetComponent<MenuText>();
                    num_text.gameObject.transform.localPosition = new Vector3(0, 0, -10);
                    num_text.SetAlignment(TextAlignment.Center);
                    num_text.SetAnchor(TextAnchor.MiddleCenter);
                    num_text.SetCharacterSize(9.0f);
                    num_text.SetText(RaidStatusManager.Player.m_TotalHelpCount.ToString());
                }
                
                //  NEWマーク
                if(RaidStatusManager.Player.m_IsNewHelpRequest) {
                    MenuSprite num_new = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                    num_new.transform.parent = sprite.transform;
                    num_new.transform.localPosition = new Vector3(-20, 40, -10);
                    num_new.ChangeAnime("ssa/Dialog/assets/icon_new_anime_1_ssa", 0);
                }
            } else if(i == (int)Icon.Report) {
                Debug.Log("---------------------");
                Debug.Log("RaidReport num=" + RaidStatusManager.Player.m_NewReportCount);
                Debug.Log("---------------------");
                // Same badge layout as the help list, driven by the count of new reports.
                if(RaidStatusManager.Player.m_NewReportCount > 0) {
                    MenuSprite num_bace = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                    num_bace.gameObject.transform.parent = sprite.transform;
                    num_bace.gameObject.transform.localPosition = new Vector3(30, 30, -10);
                    num_bace.ChangeAnime("ssa/Dialog/assets/icon_num_bace_anime_1_ssa", 0);
                    
                    MenuText num_text = MenuSceneBase.InstantiateMenuText(num_bace.gameObject).GetComponent<MenuText>();
                    num_text.gameObject.transform.localPosition = new Vector3(0, 0, -10);
                    num_text.SetAlignment(TextAlignment.Center);
                    num_text.SetAnchor(TextAnchor.MiddleCenter);
                    num_text.SetCharacterSize(9.0f);
                    num_text.SetText(RaidStatusManager.Player.m_NewReportCount.ToString());
                }
            }
        }
    }
    
    //  戻るボタン処理
    public override void ProcReturnBtn() {
        // Home is requested only after the OUT phase finishes its slide-out.
        m_NextState = (int)MenuSceneMain.MenuState.Home;
        StateOut();
    }

    // フレーム更新
    public override void Update() {

        // Each case keys on the phase number. UpdateTimer at the end runs every frame, except when
        // WAIT returns early to jump to a dialog phase.
        switch(GetPhase()) {
		//---------------------------------------------------
		//		ステート切替
		//---------------------------------------------------
        case (int)Phase.CONNECT:
            // The request is made inside the IsInitPhase block. Only the response callback moves
            // the phase on, so the frames in between do nothing.
            if(IsInitPhase()) {
                //	一回目の戦闘終わってたら消す
                if(BattleSetting.instance.m_MissionResult != 0) {
                    BattleSave.Delete();
                }
                // The connecting indicator stays on until the callback turns it off, on success
                // and on failure alike.
                m_ParentScene.SetActiveConnecting(true);
                new ConnectGetRaidMenu(m_ParentScene, (connect, response) => {
                    Debug.Log("HelpList num=" + RaidStatusManager.Player.m_TotalHelpCount);
                    m_ParentScene.SetActiveConnecting(false);
                    
                    if(response.result) {
                        // Re-read after the refresh so that UpdateButton and the item attack path
                        // see the server's current attack item.
                        m_AtkItemData = RaidStatusManager.GetRaidItemFromType("attack");
                        m_HelperTextStr = string.Empty;
                        
                        JsonData root = response.data.ToObject();
                        // Each level is checked for null and for JsonType.None, so a missing root,
                        // RaidAssistBattleLogData or text field leaves the helper text empty.
                        if(root != null && root.GetJsonType() != JsonType.None) {
                            JsonData helper_data = root.GetField("RaidAssistBattleLogData");
                            if(helper_data != null && helper_data.GetJsonType() != JsonType.None) {
                                JsonData str = helper_data.GetField("text");
                                if(str != null && str.GetJsonType() != JsonType.None) {
                                    m_HelperTextStr = str.ToString();
                                }
                            }
                        }

                        // RaidInfomation is created once and reused on later refreshes; LoadStart
                        // is called on every successful connect, and LOAD then waits for it.
                        if(m_RaidInfo == null) {
                            m_RaidInfo = RaidInfomation.Create(m_Root);
                        }
                        
                        m_RaidInfo.LoadStart();
                        m_RaidInfo.SetHelperText(m_HelperTextStr);
                        // Rebuilt on each refresh so the help and report badges follow the new
                        // counts.
                        CreateIcon();
                        SetPhase((int)Phase.LOAD);
                    } else {
                        // ERROR is set first so nothing runs while the dialog is up; the raid-end
                        // code replaces it with EVENT_END and skips the retry dialog.
                        SetPhase((int)Phase.ERROR);
                        
                        if(response.error_code == "153_RAID_END") {
                            SetPhase((int)Phase.EVENT_END);
                            return;
                        }
                        
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.MessageDialogUseBG();
                        
                        // Retry dialog: its callback goes back to CONNECT without checking isYes,
                        // so the request is sent again.
                        m_ParentScene.DispMessageDialog(
                            response.error, 
                            MenuMessageDialog.Type.Retry, 
                            (isYes) => {
                                SetPhase((int)Phase.CONNECT);
                            }, 0);
                    }
                });
            }
            break;
            
        case (int)Phase.LOAD:
            // Polled each frame until RaidInfomation reports that loading has finished.
            if(m_RaidInfo.IsLoaded()) {
                // Pushes the info display back to z 50, behind the panels, which stay at z 0.
                m_RaidInfo.transform.localPosition = new Vector3(0.0f, 0.0f, 50.0f);
                
                // A failed load sets ERROR, which has no case here, so the screen stays in that
                // phase.
                if(m_RaidInfo.IsLoadError()) {
                    SetPhase((int)Phase.ERROR);
                } else {
                    SetPhase((int)Phase.IN);
                }
            }
            
            break;
        case (int)Phase.IN:
            // On entry the view is refreshed, both panels tween from their off-screen x to 0 over
            // StateChangeSec, the info display slides in, and the menu fades in.
            if(IsInitPhase()) {
                UpdateView();
                iTween.MoveTo(m_ObjRight, iTween.Hash("x", 0, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
                iTween.MoveTo(m_ObjLeft, iTween.Hash("x", 0, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
                
                m_RaidInfo.In(StateChangeSec);
                
                m_ParentScene.MenuFadeIn(LOADING_WAIT_SEC);
            } else {
                // WAIT begins on the first frame after the phase time passes StateChangeSec, when
                // the tweens are done.
                if(GetPhaseSec() > StateChangeSec) {
                    SetPhase((int)Phase.WAIT);
                } else {
                    break;
                }
            }
            
            break;
        //-------------------------------------------------------------------
        //		決定を受けつける、とか
        //-------------------------------------------------------------------
        case (int)Phase.WAIT:
            if(IsInitPhase()) {
                // Checked on entry before input is enabled, so an escaped boss shows its dialog
                // instead; the early return also skips UpdateTimer for that frame.
                if(RaidStatusManager.IsBossEscape()) {
                    SetPhase((int)Phase.BOSS_ESCAPE);
                    return;
                }
                // Cleared before the jump so that BOSS_ENCOUNT, which returns to WAIT, does not
                // show the dialog again.
                if(m_IsEncount) {
                    //	遭遇状態が維持されているかどうか
                    m_IsEncount = false;
                    SetPhase((int)Phase.BOSS_ENCOUNT);
                    return;
                }
                
                // The only place buttons are enabled; each phase that leaves WAIT for a dialog or
                // a request disables them again.
                SetButtonEnable(true);
                UpdateView();
            }
            // Runs every WAIT frame so the attack labels follow stamina and item count changes.
            UpdateButton();
            break;
        //-------------------------------------------------------------------
        //		退場
        //-------------------------------------------------------------------
        case (int)Phase.OUT_START:
            // Null checks let StateOut run even if the panels or info display were never built.
            if(m_ObjRight != null) {
                iTween.MoveTo(m_ObjRight, iTween.Hash("x", OBJ_R_POSX_OUT, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
            }
            
            if(m_ObjLeft != null) {
                iTween.MoveTo(m_ObjLeft, iTween.Hash("x", OBJ_L_POSX_OUT, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", StateChangeSec));
            }
            
            if(m_RaidInfo != null) {
                m_RaidInfo.Out(StateChangeSec);
            }
            
            // OUT_START lasts a single frame; OUT then waits for the tweens to finish.
            SetPhase((int)Phase.OUT);
            break;
        case (int)Phase.OUT:
            // After StateChangeSec the stored state, if any, is requested and this state is marked
            // finished. GO_SETTING requests its own state directly and leaves m_NextState
            // unchanged.
            if(GetPhaseSec() >= StateChangeSec) {
                if(m_NextState != -1) {
                    ReqChangeState((MenuSceneMain.MenuState)m_NextState);
                }
                SetFinishState(true);
                SetPhase((int)Phase.END);
            }
            break;
            
        case (int)Phase.CHECK_BATTLE:
            // GO_SETTING is the default and is overridden when the cost exceeds stamina. A full
            // attack costing 3 with stamina 2 goes to RECOVER_CONFIRM; the item attack's cost of 0
            // passes at any stamina of 0 or more.
            SetPhase((int)Phase.GO_SETTING);
            if(m_BtlCost > UserStatusManager.GetUserStamina()) {
                SetPhase((int)Phase.RECOVER_CONFIRM);
            }
            break;
        case (int)Phase.CONNECT_GET_BOSSSTATUS:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.SetActiveConnecting(true);
                // Checks the boss of the current room right before the battle, so a boss that was
                // beaten or escaped since the last refresh is caught here.
                new ConnectGetRaidBossStatus(m_ParentScene, RaidStatusManager.GetBossData().m_RoomID, (connect, response) => {
                    m_ParentScene.SetActiveConnecting(false);
                    if(response.result) {
                        SetPhase((int)Phase.CHECK_BATTLE);
                    } else {
                        SetPhase((int)Phase.ERROR);
                        
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.MessageDialogUseBG();
                        
                        // Codes 150, 151 and 153 go to the boss dead, boss escape and event end
                        // dialogs; any other error shows the server message, and OK returns to
                        // WAIT.
                        if(response.error_code == "150_RAID_BOSS_CRUSH") {
                            SetPhase((int)Phase.BOSS_DEAD);
                        } else if(response.error_code == "151_RAID_BOSS_ESCAPE") {
                            SetPhase((int)Phase.BOSS_ESCAPE);
                        } else if(response.error_code == "153_RAID_END") {
                            SetPhase((int)Phase.EVENT_END);
                        } else {
                            m_ParentScene.DispMessageDialog(
                                response.error, 
                                MenuMessageDialog.Type.Ok, 
                                (isYes) => {
                                    SetPhase((int)Phase.WAIT);
                                }, 
                                0
                            );
                        }
                    }
                });
            }
            break;
        case (int)Phase.ESCAPE_REQUEST:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.MessageDialogUseBG();
                // Yes re-checks the boss locally before sending the avoid request; No returns to
                // WAIT with the buttons enabled again.
                m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_confirm_boss_leave"),
                    MenuMessageDialog.Type.YesNo,
                    (isYes) => {
                        if(isYes) {
                            //  エスケープ前にBossステータスをチェック
                            if(IsBossEscape()) {
                                SetPhase((int)Phase.BOSS_ESCAPE);
                            } else {
                                SetPhase((int)Phase.CONNECT_ESCAPE);
                            }
                        } else {
                            SetPhase((int)Phase.WAIT);
                        }
                }, 0);
            }
            break;
            
        case (int)Phase.CONNECT_ESCAPE:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.SetActiveConnecting(true);
                new ConnectRaidBattleAvoid(m_ParentScene, (connect, response) => {
                    m_ParentScene.SetActiveConnecting(false);
                    
                    if(response.result) {
                        SetPhase((int)Phase.BATTLE_AVOID);
                        // The phase is set before UpdateView, so the view refresh happens while
                        // the avoid dialog phase is already queued.
                        UpdateView();
                    } else {
                        SetPhase((int)Phase.ERROR);
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        
                        m_ParentScene.MessageDialogUseBG();
                        // Same error routing as the boss status request.
                        if(response.error_code == "150_RAID_BOSS_CRUSH") {
                            SetPhase((int)Phase.BOSS_DEAD);
                        } else if(response.error_code == "151_RAID_BOSS_ESCAPE") {
                            SetPhase((int)Phase.BOSS_ESCAPE);
                        } else if(response.error_code == "153_RAID_END") {
                            SetPhase((int)Phase.EVENT_END);
                        } else {
                            m_ParentScene.DispMessageDialog(
                                response.error, 
                                MenuMessageDialog.Type.Ok, 
                                (isYes) => {
                                    SetPhase((int)Phase.WAIT);
                                }, 
                                0
                            );
                        }
                    }
                });
            }
            break;
            
        case (int)Phase.HELP_REQUEST:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.MessageDialogUseBG();
                // Yes checks for an escaped boss before sending the help request; No returns to
                // WAIT.
                m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_confirm_help_request"),
                    MenuMessageDialog.Type.YesNo,
                    (isYes) => {
                        if(isYes) {
                            //  応援要請前にBossステータスをチェック
                            if(IsBossEscape()) {
                                SetPhase((int)Phase.BOSS_ESCAPE);
                            } else {
                                SetPhase((int)Phase.CONNECT_HELP);
                            }
                        } else {
                            SetPhase((int)Phase.WAIT);
                        }
                    }, 0);
            }
            
            break;
        case (int)Phase.CONNECT_HELP:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.SetActiveConnecting(true);
                new ConnectRaidAssistRequest(m_ParentScene, (connect, response) => {
                    m_ParentScene.SetActiveConnecting(false);
                    
                    if(response.result) {
                        UpdateView();
                        m_ParentScene.MessageDialogUseBG();
                        // After the success dialog the screen goes back to CONNECT, which reloads
                        // the raid data and rebuilds the icons and buttons.
                        m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_help_request"), MenuMessageDialog.Type.Ok, (isYes) => {
                            SetPhase((int)Phase.CONNECT);
                        }, 0);
                    } else {
                        SetPhase((int)Phase.ERROR);
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        
                        m_ParentScene.MessageDialogUseBG();
                        // Same error routing as the boss status request.
                        if(response.error_code == "150_RAID_BOSS_CRUSH") {
                            SetPhase((int)Phase.BOSS_DEAD);
                        } else if(response.error_code == "151_RAID_BOSS_ESCAPE") {
                            SetPhase((int)Phase.BOSS_ESCAPE);
                        } else if(response.error_code == "153_RAID_END") {
                            SetPhase((int)Phase.EVENT_END);
                        } else {
                            m_ParentScene.DispMessageDialog(
                                response.error, 
                                MenuMessageDialog.Type.Ok, 
                                (isYes) => {
                                    SetPhase((int)Phase.WAIT);
                                }, 
                                0
                            );
                        }
                    }
                });
            }
            
            break;
        case (int)Phase.BOSS_ESCAPE:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                // The player's escaped flag is cleared before the dialog; OK then reloads through
                // CONNECT.
                RaidStatusManager.Player.m_BossEscaped = false;
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(
                    ResponseData.GetErrorText("151_RAID_BOSS_ESCAPE"),
                    MenuMessageDialog.Type.Ok,
                    (isYes) => {
                        SetPhase((int)Phase.CONNECT);
                    },
                0);
            }
            break;
            
        case (int)Phase.BATTLE_AVOID:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                // Clears the same escaped flag as BOSS_ESCAPE before confirming the avoid; OK
                // reloads through CONNECT.
                RaidStatusManager.Player.m_BossEscaped = false;
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(
                    StringTable.Instance.GetText("menu_raid_boss_escaped"),
                    MenuMessageDialog.Type.Ok,
                    (isYes) => {
                        SetPhase((int)Phase.CONNECT);
                    },
                0);
            }
            break;
            
        case (int)Phase.BOSS_DEAD:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(
                    StringTable.Instance.GetText("menu_raid_boss_already_dead"),
                    MenuMessageDialog.Type.Ok,
                    (isYes) => {
                        // OK reloads through CONNECT to fetch the next raid situation.
                        SetPhase((int)Phase.CONNECT);
                    },
                0);
            }
            break;
            
        case (int)Phase.BOSS_ENCOUNT:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(
                    "仮:レイドボスを発見！\n\n逃亡するまでに\n撃破してください！",
                    MenuMessageDialog.Type.Ok,
                    (isYes) => {
                        // Goes back to WAIT; m_IsEncount was already cleared, so this dialog does
                        // not repeat.
                        SetPhase((int)Phase.WAIT);
                    },
                0);
            }
            break;
            
        case (int)Phase.EVENT_END:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(
                    text,
                    MenuMessageDialog.Type.Ok,
                    (isYes) => {
                        // The event is over, so the only way out is Home, through the normal
                        // slide-out.
                        m_NextState = (int)MenuSceneMain.MenuState.Home;
                        StateOut();
                    },
                0);
            }
            break;
            
        case (int)Phase.RECOVER_CONFIRM:
            if(IsInitPhase()) {
                //  操作禁止
                SetButtonEnable(false);
                
                //  レイドボス回復ダイアログ起動
                if(m_BPRecoverDialog == null) {
                    // Created once under m_Root and reused by later recover prompts; the boss data
                    // is set on every opening.
                    m_BPRecoverDialog = RaidInfomation.BPRecoverDialog.Create(m_Root);
                }
                m_BPRecoverDialog.SetBossData(RaidStatusManager.GetBossData());
                // Offers the item recovery dialog when at least one ENERGY item is owned, and the
                // cube version otherwise.
                if(UserHasItemManager.GetItemNum(ItemTable.ItemID.ENERGY) > 0) {
                    //  元気タブレットがあれば優先
                    m_BPRecoverDialog.OpenDialogWindow(RaidInfomation.BPRecoverDialog.Dialog.RecoverItem, LOADING_WAIT_SEC);
                } else {
                    //  キューブショップ行き
                    m_BPRecoverDialog.OpenDialogWindow(RaidInfomation.BPRecoverDialog.Dialog.RecoverCube, LOADING_WAIT_SEC);
                }
            }
            
            // Polled every frame of this phase, including the opening frame, until the dialog
            // reports that it is closed.
            if(m_BPRecoverDialog.IsClose()) {
                switch(m_BPRecoverDialog.GetCloseEvent()) {
                case RaidInfomation.BPRecoverDialog.CloseEvent.GoShop:
                    // Sets the back state to Raid_Top before leaving for the limited shop.
                    m_ParentScene.SetBackState(MenuSceneMain.MenuState.Raid_Top);
                    m_NextState = (int)MenuSceneMain.MenuState.ShopLimited;
                    StateOut();
                    break;
                // Boss escape and boss dead close events reuse the dialog phases; any other event
                // returns to WAIT.
                case RaidInfomation.BPRecoverDialog.CloseEvent.BossEscape:
                    SetPhase((int)Phase.BOSS_ESCAPE);
                    break;
                case RaidInfomation.BPRecoverDialog.CloseEvent.BossDead:
                    SetPhase((int)Phase.BOSS_DEAD);
                    break;
                default:
                    SetPhase((int)Phase.WAIT);
                    break;
                }
            }
            break;
            
        case (int)Phase.GO_SETTING:
            // No IsInitPhase guard is needed: StateOut at the end changes the phase, so this runs
            // for one frame.
            RaidStatusManager.BossData now_data = RaidStatusManager.GetBossData();
            M_raid_boss_param param = RaidParamTable.Get(now_data.m_BossID, now_data.m_Lv.ToString());
            // Marks the battle as the player's own raid fight and sets the stage to raid mode
            // before the battle parameters are written.
            RaidStatusManager.SetBattleType(RaidStatusManager.BTL_TYPE.MINE);
            
            //  ステージにレイドボス指定
            BattleSetting.instance.m_BattleType = BattleSetting.BATTLE_TYPE.RAID;
            
            //	バトルにかかるパラメータ設定
            RaidStatusManager.Battle.m_RaidBossLv = now_data.m_Lv;
            // stage_id and the room ID are strings; int.Parse throws a FormatException if either
            // one is not a plain integer.
            BattleSetting.instance.m_StageId = int.Parse(param.stage_id);
            BattleSetting.instance.m_MissionId = int.Parse(now_data.m_RoomID);
            BattleSetting.instance.m_MissionClear = 2;
            BattleSetting.instance.m_IsMissionTimeLimit = true;
            
            // 1, 3 or 0 depending on the attack button pressed.
            BattleSetting.instance.m_MissionCost = m_BtlCost;
            MenuStatePartySetting.m_AutoBtlEnable = true;
            
            // PartySetting is requested directly, and StateOut then runs the slide-out.
            ReqChangeState(MenuSceneMain.MenuState.PartySetting);
            StateOut();
            break;
            
        case (int)Phase.WEBVIEW:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                // The web view is opened on entry; afterwards each frame checks whether it has
                // closed and then returns to WAIT.
                m_Webview.Open();
            } else {
                if(m_Webview.IsClose()) {
                    SetPhase((int)Phase.WAIT);
                }
            }
            break;

        case (int)Phase.OWN_ITEM_CHECK:
            if(IsInitPhase()) {
                SetButtonEnable(false);
                if(m_ItemAtkDialog == null) {
                    m_ItemAtkDialog = RaidInfomation.ItemAttackDialog.Create(m_Root);
                }

                // m_UseItem was set by the item attack button, which only routes here when it is
                // non-null.
                RaidStatusManager.ItemData atk_item_data = RaidStatusManager.Battle.m_UseItem;
                m_ItemAtkDialog.OpenDialogWindow(atk_item_data.m_ItemID, LOADING_WAIT_SEC);
            }
            
            if(m_ItemAtkDialog.IsClose()) {
                switch(m_ItemAtkDialog.GetCloseEvent()) {
                // Only GoBattle continues, through the boss status check with the cost of 0 set by
                // the button; any other close event returns to WAIT.
                case RaidInfomation.ItemAttackDialog.CloseEvent.GoBattle:
                    SetPhase((int)Phase.CONNECT_GET_BOSSSTATUS);
                    break;
                default:
                    SetPhase((int)Phase.WAIT);
                    break;
                }
            }

            break;
        }
        
        //  時間更新
        UpdateTimer();
    }

    // ステートを出る
    public override void StateOut() {
        // Only starts the exit; the slide-out and the state change request happen in the OUT_START
        // and OUT phases.
        SetPhase((int)Phase.OUT_START);
    }

    // 削除処理
    public override void Destroy() {
        // Destroying the root also destroys everything parented under it, including the panels,
        // buttons, icons and web view.
        GameObject.Destroy(m_Root);
        m_Root = null;
    }
    
    //  レイドタイマーの表示更新
    void UpdateTimer() {
        //  回復までの時間
        if(m_TextTimeRecoverFull) {
            m_TextTimeRecoverFull.SetText(m_RaidInfo.GetStrTimeRecoverFull());
        }
    }
    
    //  ボタンの表示更新
    void UpdateButton() {
        //--通常攻撃
        string btnname = string.Empty;
        int current_sp = UserStatusManager.GetUserStamina();
        // The normal attack switches to its cost-over animation below 1 stamina and the full
        // attack below 3; at stamina 2 only the full attack shows the cost-over variant.
        if(current_sp < 1) {
            btnname = BTN_ATK + BTN_COSTOVER;
        } else {
            btnname = BTN_ATK;
        }
        // Compared first so the animation is only changed when the name differs, not restarted
        // every WAIT frame.
        if(btnname != m_AtkBtn.GetBtnName()) {
            m_AtkBtn.SetText(btnname);
        }
        
        if(current_sp < 3) {
            btnname = BTN_ATK4 + BTN_COSTOVER;
        } else {
            btnname = BTN_ATK4;
        }
        if(btnname != m_AtkFullBtn.GetBtnName()) {
            m_AtkFullBtn.SetText(btnname);
        }
        
        RaidStatusManager.ItemData item_data = RaidStatusManager.GetRaidItemFromType("attack");
        // Only checked when an attack item exists; at zero or fewer owned the eight-times button
        // shows its cost-over variant.
        if(m_AtkItemData != null) {
            if(UserHasItemManager.GetItemNum(m_AtkItemData.m_ItemID) <= 0) {
                btnname = BTN_ATK8 + BTN_COSTOVER;
            } else {
                btnname = BTN_ATK8;
            }
            if(btnname != m_AtkItemUseBtn.GetBtnName()) {
                m_AtkItemUseBtn.SetText(btnname);
            }
        }
    }
    
    //  ボタンの有効無効
    void SetButtonEnable(bool flg) {
        // Switches the parent scene's buttons and the circle menu together with this screen's
        // buttons; each button is null-checked because some may not be built.
        m_ParentScene.SetButtonEnable(flg);
        CircleMenu.Instance.SetEnable(flg);
        
        if(m_HelpBtn != null) {
            m_HelpBtn.SetEnable(flg);
        }
        
        if(m_AtkBtn != null) {
            m_AtkBtn.SetEnable(flg);
        }
        
        if(m_AtkFullBtn != null) {
            m_AtkFullBtn.SetEnable(flg);
        }
        
        if(m_AtkItemUseBtn != null) {
            m_AtkItemUseBtn.SetEnable(flg);
        }
        
        if(m_EscapeBtn != null) {
            m_EscapeBtn.SetEnable(flg);
        }
    }
    
    //  ボスが逃げているかのチェック
    bool IsBossEscape() {
        // Delegates to RaidStatusManager; the escape and help confirmations call this just before
        // their requests.
        return RaidStatusManager.IsBossEscape();
    }
    
    //  コールバック関数===================================================
    void TouchBeganProc(MenuSpriteBase sprite) {
        // Touches outside WAIT are ignored, which also covers icon taps while a dialog or request
        // is in progress.
        if(GetPhase() != (int)Phase.WAIT) {
            return;
        }
        
        MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
        // Frames 10 to 13 are the press animation; TouchEndedProc plays 14 to 19 on release.
        menu_sprite.Play(10, 13, false);
    }
    
    void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
        if(GetPhase() != (int)Phase.WAIT) {
            return;
        }
        
        MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
        // The release animation plays on any end state, but only a touch that ended normally
        // reaches the icon action.
        menu_sprite.Play(14, 19, false);
        
        if(state != TouchScreen.TouchState.Ended) {
            return;
        }
        
        string name = sprite.GetCollisionName();
        
        if(name.IndexOf(COLNAME_ICON) != -1) {
            // Strips the prefix and parses the index, so "raid_top_icon_3" gives 3,
            // Icon.PlayManual.
            int n = int.Parse(name.Replace(COLNAME_ICON, string.Empty));
            switch((Icon)n) {
            case Icon.Reward:
                m_NextState = (int)MenuSceneMain.MenuState.Raid_ScoreBonusList;
                break;
            case Icon.HelpList:
                m_NextState = (int)MenuSceneMain.MenuState.Raid_HelpList;
                break;
            case Icon.Report:
                m_NextState = (int)MenuSceneMain.MenuState.Raid_ReportList;
                break;
            case Icon.PlayManual:
                // The help page URL gets the stored "uuid" player preference appended, and the web
                // view opens in place without leaving this state.
                m_Webview.SetUrl(ConnectDefine.GetURLWebView("get/raid/event/help") + "&uuid=" + PlayerPrefs.GetString("uuid"));
                SetPhase((int)Phase.WEBVIEW);
                break;
            }
            
            // Only the three list icons set m_NextState; the manual icon leaves it at -1 and
            // stays.
            if(m_NextState != -1) {
                StateOut();
            }
        }
        
        // The decide sound plays for every normal touch end in WAIT.
        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
    }
    
    void TouchBeganProc_Btn(MenuSpriteBase sprite) {
        if(GetPhase() != (int)Phase.WAIT) {
            return;
        }
        
        // Resets the three attack buttons to z 0, then moves the touched button's parent 5 units
        // toward the camera so it draws in front of its neighbours.
        MenuDialogBtn[] btns = {m_AtkBtn, m_AtkFullBtn, m_AtkItemUseBtn};
        
        for(int i = 0; i < btns.Length; i++) {
            Vector3 pos = btns[i].Obj.transform.localPosition;
            pos.z = 0.0f;
            btns[i].Obj.transform.localPosition = pos;
        }
        
        sprite.transform.parent.Translate(0.0f, 0.0f, -5.0f);
    }
    
    void TouchEndedProc_Btn(MenuSpriteBase sprite, TouchScreen.TouchState state) {
        if(GetPhase() != (int)Phase.WAIT) {
            return;
        }
        
        if(state != TouchScreen.TouchState.Ended) {
            return;
        }
        
        string name = sprite.GetCollisionName();
        
        if(name.IndexOf(COLNAME_BUTTON) != -1) {
            // Strips the prefix and parses the index, so "raid_top_button_2" gives
            // Button.AtkItemUse.
            int n = int.Parse(name.Replace(COLNAME_BUTTON, string.Empty));
            switch((Button)n) {
            case Button.AtkNormal:
                // The cost and attack type are set before the boss status check, and CHECK_BATTLE
                // and GO_SETTING read them later.
                m_BtlCost = 1;
                RaidStatusManager.SetAttackType(RaidStatusManager.ATK_TYPE.NORMAL);
                SetPhase((int)Phase.CONNECT_GET_BOSSSTATUS);
                break;
            case Button.AtkFull:
                m_BtlCost = 3;
                RaidStatusManager.SetAttackType(RaidStatusManager.ATK_TYPE.FULL);
                SetPhase((int)Phase.CONNECT_GET_BOSSSTATUS);
                break;
            case Button.AtkItemUse:
                m_BtlCost = 0;
                RaidStatusManager.SetAttackType(RaidStatusManager.ATK_TYPE.ITEM_ATK);
                // Refreshed at press time so the battle uses the current attack item definition.
                RaidStatusManager.Battle.m_UseItem = RaidStatusManager.GetRaidItemFromType("attack");
                if(RaidStatusManager.Battle.m_UseItem == null) {
                    //  アイテムがないケース
                    SetPhase((int)Phase.DIALOG);
                    m_ParentScene.MessageDialogUseBG();
                    m_ParentScene.DispMessageDialog("アイテムが存在しません",
                        MenuMessageDialog.Type.Ok,
                        (isYes) => {
                            SetPhase((int)Phase.WAIT);
                        }, 0);
                } else {
                    SetPhase((int)Phase.OWN_ITEM_CHECK);
                }
                break;
            case Button.Escape:
                SetPhase((int)Phase.ESCAPE_REQUEST);
                break;
            case Button.Help:
                SetPhase((int)Phase.HELP_REQUEST);
                break;
            }
        }
    }
    
    void UpdateView()
    {
        RaidStatusManager.BossData data = RaidStatusManager.GetBossData();
        
        // All buttons and the item count are hidden first and shown again only when boss data
        // exists.
        if(m_AtkBtn != null) 		m_AtkBtn.SetVisible(false);
        if(m_AtkFullBtn != null) 	m_AtkFullBtn.SetVisible(false);
        if(m_AtkItemUseBtn != null) 	m_AtkItemUseBtn.SetVisible(false);
        if(m_AtkItemOwnNum != null)		m_AtkItemOwnNum.SetActive(false);
        if(m_HelpBtn != null) 		m_HelpBtn.SetVisible(false);
        if(m_EscapeBtn != null) 		m_EscapeBtn.SetVisible(false);
        if(data != null) {
            if(m_AtkBtn != null) 		m_AtkBtn.SetVisible(true);
            if(m_AtkFullBtn != null) 	m_AtkFullBtn.SetVisible(true);
            if(m_AtkItemUseBtn != null) 	m_AtkItemUseBtn.SetVisible(true);
            if(m_AtkItemOwnNum != null) 	m_AtkItemOwnNum.SetActive(true);
            if(m_HelpBtn != null) 		{
                m_HelpBtn.SetVisible(true);
                // The help button stays visible but is set inactive when help requests are not
                // allowed.
                if(!RaidStatusManager.Player.m_EnableHelpRequest) {
                    m_HelpBtn.SetActive(false);
                } else {
                    m_HelpBtn.SetActive(true);
                }
            }
            // The escape button is shown only when escaping is allowed; otherwise it stays hidden
            // from the reset above.
            if(m_EscapeBtn != null && RaidStatusManager.Player.m_EnableEscape) 	m_EscapeBtn.SetVisible(true);
        }
        // Refreshes the info display if it has been created, which happens on the first successful
        // CONNECT.
        if(m_RaidInfo) 	m_RaidInfo.UpdateView();
    }
    
    public void WebViewCallBack(string str)
    {
        Debug.Log("get " + str);
        // MenuSceneMain maps the string the web view sends to a menu state; None means no state
        // change and leaves the web view open.
        MenuSceneMain.MenuState next_state = MenuSceneMain.GetWebviewNextState(str, m_ParentScene);
        
        if(next_state == MenuSceneMain.MenuState.None) {
            return;
        }
        
        m_NextState = (int)next_state;
        // The web view is closed and the state left in one step, so the WEBVIEW phase's close
        // check no longer applies.
        m_Webview.Close();
        StateOut();
    }
}
