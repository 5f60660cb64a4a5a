/*
 * Asks for the player's birth year and month, checks them, and sends them to the server before
 * letting the player into the shop. The phases run in this order: IN slides the window in; WAIT
 * reads both text boxes and keeps the OK button active only while InputCheckChar passes. Tapping
 * OK runs the range check and goes to CONNECT, or to ERROR with a dialog that returns to WAIT. A
 * successful ConnectSetBirthday sets the next state to Shop and calls StateOut. OUT waits for the
 * slide-out, requests the next state and ends in END. When the state is entered with the
 * "isBattle" param, the return button and the final transition both lead back toward battle.
 */
using UnityEngine;
using System;
using System.IO;

public class MenuStateBirthdayInput : MenuStateBase {
    /// <summary>
    /// Stored as ints through the base SetPhase and GetPhase. END is only set after the finish has
    /// been requested.
    /// </summary>
    enum PHASE{
        IN,
        OUT,
        WAIT,
        CONNECT,
        ERROR,
        END = 99,
    }
    /// <summary>
    /// The same name is given to the button's collision in InitSprite and checked in
    /// TouchEndedProc; both must match for OK to work.
    /// </summary>
    private const string COL_DECIDE = "col_birthday_input_decide";

    private GameObject m_Root;

    //ゲーム内ウィンドウ
    private MenuSprite  m_Window;
    //誕生日入力欄
    private MenuInputTextBox m_InputYear;
    private MenuInputTextBox m_InputMonth;
    //ボタン
    private MenuDialogBtn m_Btn;
    //背景
    protected ColorPlate  m_Back;


    //誕生日入力確認
    private bool                m_InputOk;
    //入力確認後のステート遷移
    private MenuSceneMain.MenuState  m_NextState;
    //誕生日入力画面からバトルに飛んだかどうか
    private bool                m_IsBattle;
    /// <summary>
    /// Copied from BattleSetting only when entered from battle; otherwise it is false.
    /// </summary>
    private bool                m_IsAutoBattle;



    public MenuStateBirthdayInput(MenuSceneMain parent) : base(parent)
    {
    }
    ~MenuStateBirthdayInput()
    {
    }
    public override void Init()
    {
        m_NextState = MenuSceneMain.MenuState.None;
        m_InputOk = false;
        m_IsBattle = false;
        // Only the presence of the "isBattle" param matters; its value is never read.
        if (m_ParentScene.ContainsTakeStateParam("isBattle") == true)
        {
            m_IsBattle = true;
            m_IsAutoBattle = BattleSetting.instance.m_IsAutoBattle;
        }
        else
        {
            m_IsAutoBattle = false;
        }

        m_Root = new GameObject("State_BirthdayInput");
        m_Root.transform.localPosition = new Vector3(0, 0, 0);

        // If the header is already fully open it stays that way; otherwise the opening view is
        // requested.
        if (SingletonMonoBehaviour<StatusMenu>.Instance.GetView() == StatusMenu.VIEW.OPEN_DONE){
            SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
        }else{
            SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN);
        }
        SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.SHOP);
        //バトルからきた場合はメニューを無効化
        if (m_IsBattle == true)
        {
            CircleMenu.Instance.SetVisible(false);
            CircleMenu.Instance.SetEnable(false);
        }
        //戻るボタンを有効化
        m_ParentScene.SetReturnObjRenderEnable(true);
        InitSprite();
    }
    public override void ProcReturnBtn()
    {
        //バトルから呼びだされた場合はバトルに戻る
        if (m_IsBattle == true && m_IsAutoBattle == false)
        {
            BattleManager.IsDebug = false;
            Application.LoadLevel("BattleCommon");
            return;
        }
        if (GetPhase() == (int)PHASE.WAIT)
        {
            m_NextState = MenuSceneMain.MenuState.ShopMenu;
            StateOut();
        }
    }
    private void InitSprite()
    {
        //--------------------------------------------
        //ウィンドウ
        m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_Window.transform.parent = m_Root.transform;
        m_Window.transform.localPosition = new Vector3(0, 0, 0);
        m_Window.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa", 1);
        GameObject window = m_Window.gameObject;

        //ボタン
        m_Btn = new MenuDialogBtn("birthday_input_btn", window, false, false);
        // The button, texts and input boxes are all parented to the window, so the slide animation
        // on m_Root moves them together.
        m_Btn.SetPosition(new Vector3(0, -130, -5));
        m_Btn.CreateCollision(COL_DECIDE, string.Empty);
        m_Btn.SetDecideCallbackFunc(TouchEndedProc);
        m_Btn.SetText("OK");

        MenuText birthdayInputTextObj = MenuSceneBase.InstantiateMenuText(window).GetComponent<MenuText>();
        birthdayInputTextObj.transform.localPosition = new Vector3(0, 140, -10);;
        birthdayInputTextObj.SetCharacterSize(11f);
        //テキストのアンカーを設定
        birthdayInputTextObj.SetAnchor(TextAnchor.MiddleCenter);
        birthdayInputTextObj.SetAlignment(TextAlignment.Center);
        birthdayInputTextObj.SetText(StringTable.Instance.GetText("menu_birthdayinput_text"));

        MenuText birthdayInputCautionTextObj = MenuSceneBase.InstantiateMenuText(window).GetComponent<MenuText>();
        birthdayInputCautionTextObj.transform.localPosition = new Vector3(0, -30, -10);
        birthdayInputCautionTextObj.SetCharacterSize(11f);
        //テキストのアンカーを設定
        birthdayInputCautionTextObj.SetAnchor(TextAnchor.MiddleCenter);
        birthdayInputCautionTextObj.SetAlignment(TextAlignment.Center);
        birthdayInputCautionTextObj.SetText(StringTable.Instance.GetText("menu_birthdayinput_caution"));

        MenuInputTextBox inputTextBox;

        inputTextBox = new MenuInputTextBox();
        inputTextBox.Init(window,"input_frame_year", 4, true, 11);
        inputTextBox.SetVisible(true);
        inputTextBox.SetPos(new Vector3(-78, 60, -5));
        inputTextBox.SetInputText(string.Empty, 11);
        inputTextBox.SetKeyboardType(TouchScreenKeyboardType.NumberPad);
        m_InputYear = inputTextBox;

        inputTextBox = new MenuInputTextBox();
        inputTextBox.Init(window,"input_frame_month", 2, true, 11);
        inputTextBox.SetVisible(true);
        inputTextBox.SetPos(new Vector3(112, 60, -5));
        // Only the month box frame is narrowed, to 70% of its width.
        inputTextBox.SetWakuScale(new Vector3(0.7f, 1f, 1f));
        inputTextBox.SetInputText(string.Empty, 11);
        inputTextBox.SetKeyboardType(TouchScreenKeyboardType.NumberPad);
        m_InputMonth = inputTextBox;

        // The label keys and x positions are paired by index, so the loop count of 3 must match
        // both arrays.
        string[] textArray = {"word_ad", "word_year", "word_month"};
        float[] posArray = { -180, 8, 180 };

        for (int i = 0; i < 3; i++)
        {
            MenuText birthdayLabelText = MenuSceneBase.InstantiateMenuText(window).GetComponent<MenuText>();
            birthdayLabelText.transform.localPosition = new Vector3(posArray[i], 60, -10);
            birthdayLabelText.SetCharacterSize(12f);
            //テキストのアンカーを設定
            birthdayLabelText.SetAnchor(TextAnchor.MiddleCenter);
            birthdayLabelText.SetAlignment(TextAlignment.Center);
            birthdayLabelText.SetText(StringTable.Instance.GetText(textArray[i]));
        }
        // A hidden full-screen plate, 639 by 1136, centred at the origin at z -799 and placed on
        // the "Top" layer.
        Rect backRect = new Rect()
        {
            x = 0.0f,
            y = 0.0f,
            width = 639f,
            height = 1136f
        };

        //背景
        m_Back = ColorPlate.Create(m_Root, "ColorPlate");
        m_Back.SetPosition( new Vector3( backRect.x, backRect.y, -799f ));
        m_Back.SetSize( backRect.width, backRect.height );
        m_Back.SetVisible( false );
        MenuSceneBase.SetLayer( m_Back.gameObject, LayerMask.NameToLayer("Top"), true );
        //インアニメ 
        ListItemIn(m_Root, 0, DIR.RIGHT, 0.014f, false, true);
        m_ParentScene.MenuFadeIn(0.2f, 0.0f);
    }
    public override void Update()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.IN:
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.WAIT);
                }
                break;
            case PHASE.WAIT:
                // Inputs are re-enabled on each entry to WAIT, including after an error dialog.
                // TouchEndedProc disables them before validating.
                if (IsInitPhase() == true)
                {
                    SetButtonEnable(true);
                }
                //キーボード入力処理
                m_InputYear.Update();
                m_InputMonth.Update();
                // SetActive is only called when the result changes, not on every frame.
                if (m_Btn.IsActive() != InputCheckChar(m_InputYear.GetInputText(), m_InputMonth.GetInputText()))
                {
                    //現在の状態と異なる場合にフラグを変える
                    m_Btn.SetActive(InputCheckChar(m_InputYear.GetInputText(), m_InputMonth.GetInputText()));
                }
                break;
            case PHASE.CONNECT:
                if (IsInitPhase() == true)
                {
                    m_ParentScene.SetActiveConnecting(true);
                    // The month goes through an int so the format can pad it: year "1990" and
                    // month "3" give "1990-03-01". The day is always 01.
                    string birthdayText = string.Format("{0}-{1:00}-01", m_InputYear.GetInputText(), System.Convert.ToInt32(m_InputMonth.GetInputText()));

                    new ConnectSetBirthday(
                        m_ParentScene, 
                        birthdayText, 
                        (connect, response)=>
                        {
                            m_ParentScene.SetActiveConnecting(false);
                            // On failure the server's error is shown, and closing the dialog
                            // returns to WAIT. Taps are ignored while in CONNECT or ERROR.
                            if (response.result == true)
                            {
                                m_NextState = MenuSceneMain.MenuState.Shop;
                                m_InputOk = true;
                                //アニメーションフェイズに移行
                                StateOut();
                            }
                            else
                            {
                                SetPhase((int)PHASE.ERROR);
                                m_ParentScene.GetMenuMessageDialog().PlaySE();
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, (bool isYes)=>
                                {
                                    SetPhase((int)PHASE.WAIT);
                                });
                            }
                        }
                    );
                }
                break;
            case PHASE.OUT:
                if (GetPhaseSec() > StateChangeSec)
                {
                    // An auto-battle origin overrides m_NextState. If neither applies and
                    // m_NextState is still None, the state finishes without requesting a change.
                    if ((m_IsBattle == true)&&(m_IsAutoBattle == true))
                    {
                        ReqChangeState(MenuSceneMain.MenuState.AutoBattle);                    
                    }
                    else
                    if (m_NextState != MenuSceneMain.MenuState.None)
                    {
                        ReqChangeState(m_NextState);                    
                    }
                    SetFinishState(true);
                    SetPhase((int)PHASE.END);
                }
                break;
            default:
                break;

        }

    }

    public override void StateOut()
    {
        // Starts the slide-out to the right; the OUT phase waits StateChangeSec before changing
        // state.
        ListItemOut(m_Root, 0, DIR.RIGHT, 0.013f, false, true);
        SetPhase((int)PHASE.OUT);
    }
    public override void Destroy()
    {
        GameObject.Destroy(m_Root);
        m_Root = null;
        return;
    }
    private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        // Only a finished touch in WAIT is handled, so repeated taps during CONNECT or ERROR do
        // nothing.
        if ( GetPhase() != (int)PHASE.WAIT )
        {
            return;
        }
        if( state != TouchScreen.TouchState.Ended )
        {
            return;
        }
        string col_name = sprite.GetCollisionName();
        if (col_name == COL_DECIDE)
        {
            // Inputs stay disabled until the phase returns to WAIT.
            SetButtonEnable(false);
            string year = m_InputYear.GetInputText();
            string month = m_InputMonth.GetInputText();
            if (InputCheckParam(year, month) == true)
            {
                SetPhase((int)PHASE.CONNECT);
            }
            else
            {
                SetPhase((int)PHASE.ERROR);
                m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_birthdayinput_error"), MenuMessageDialog.Type.Ok, (bool isYes)=>
                {
                    SetPhase((int)PHASE.WAIT);
                });
            }
        }
    }
    //入力チェック
    private bool InputCheckChar(string year, string month)
    {
        if (year == null || year == string.Empty)
        {
            return false;
        }
        else if (month == null || month == string.Empty)
        {
            return false;
        }
        else if (System.Text.RegularExpressions.Regex.IsMatch(year, "^[0-9]+$")==false)
        {
            return false;
        }
        else if (System.Text.RegularExpressions.Regex.IsMatch(month, "^[0-9]+$") == false)
        {
            return false;
        }
        else if (year.Length != 4)
        {
            return false;
        }
        return true;
    }
    //入力チェック
    private bool InputCheckParam(string year, string month)
    {
        // Convert.ToInt32 would throw on non-digit text. The OK button is only made active while
        // InputCheckChar passes.
        int intYear = System.Convert.ToInt32(year);
        int intMonth = System.Convert.ToInt32(month);
        if (intYear <= 0)
        {
            return false;
        }
        else if (intMonth <= 0 || intMonth>12)
        {
            return false;
        }
        //過去150年以外
        System.DateTime nowDate = UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTimeLocal());
        System.DateTime limitDate = nowDate.Date.AddYears(-150);
        System.DateTime inputDate = new System.DateTime(intYear, intMonth, 1);
        if (nowDate < inputDate || limitDate > inputDate)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scene buttons, the circle menu and both input boxes are always switched together.
    /// </summary>
    private void SetButtonEnable(bool flg)
    {
        m_ParentScene.SetButtonEnable(flg);
        CircleMenu.Instance.SetEnable(flg);
        m_InputMonth.SetInputEnable(flg);
        m_InputYear.SetInputEnable(flg);
    }
}
