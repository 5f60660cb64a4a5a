/*
 * Runs the screen for searching a friend by ID and sending a friend request. Init builds the
 * search dialog under one root object and starts the PHASE machine that Update advances one step
 * per frame: IN, UPDATE, CONNECT_SEARCH_FRIEND, REQUEST_CONFIRM, then CONNECT_SEND_FRIEND_REQUEST
 * and RESULT. The touch handlers move between phases: the OK button starts the search, and the yes
 * and no buttons on the confirm dialog either send the request or go back to UPDATE. m_FoundUser
 * is the shared state: the search phase fills it and InitFriendRequestConfirm reads it. A
 * half-black plate fades in over the screen while a step is pending. StateOut leads to OUT and
 * EXIT, which hands control back to the FriendTop state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// フレンド検索相手を選択
internal class MenuStateFriendSearch : MenuStateBase
{
    // ChangeAnime loop count.
    public static class ANIMATION
    {
        public const int ONCE = 1;
    }

    /// <summary>
    /// Phases in the order a successful request passes through them. RESULT does nothing by itself;
    /// it waits for the dialog callback that sets UPDATE again.
    /// </summary>
    private enum PHASE
    {
        IN,
        UPDATE,
        CONNECT_SEARCH_FRIEND,  // 送信相手を検索
        REQUEST_CONFIRM,    // 相手を確認
        CONNECT_SEND_FRIEND_REQUEST,    // 申請送信
        RESULT,             // 送信結果
        OUT,
        EXIT,
    }

    /// <summary>
    /// Passed to the text box as its input limit. When the box is reset after a request, the limit
    /// 16 - 5 = 11 is used.
    /// </summary>
    private const int INPUT_MAX = 16;   // 入力文字列の最大

    /// <summary>
    /// Keys for the text fields on the confirm dialog. NUM is only a count: the loops run over the
    /// five values before it, and NUM gets no text.
    /// </summary>
    private enum STATUS_TEXT
    {
        LEVEL,
        NAME,
        VS_LEVEL,
        VS_POINT,
        VS_SCORE,
        NUM,
    }

    private GameObject m_Root;
    /// <summary>
    /// Starts fully transparent. SetBlackPlate tweens it to half-transparent black when a step is
    /// pending and back to clear afterwards.
    /// </summary>
    private ColorPlate m_BlackPlate;

    // SearchView関連
    private MenuText m_InfoText;                    // 自分のIDなどの表示
    private MenuSprite m_SearchDialog;
    private MenuInputTextBox m_TextBox;             // 検索ID入力
    private MenuSprite m_SearchStart;               // 検索開始ボタン

    // Confirm関連
    private MenuText m_RequestText;
    private MenuSprite m_RequestDialog;
    private MenuCharacter m_RequestIcon;
    private MenuSprite m_RequestStatusBase;
    /// <summary>
    /// Built on the first confirm and reused after that. Each confirm only rewrites the text in it.
    /// </summary>
    private Dictionary<STATUS_TEXT, MenuText> m_RequestStatus;
    private MenuSprite m_RequestDecideBtn;
    private MenuSprite m_RequestCancelBtn;
    /// <summary>
    /// Set to null when a search starts and filled by CONNECT_SEARCH_FRIEND.
    /// InitFriendRequestConfirm reads it, so that method must run after the fill.
    /// </summary>
    private T_other_user_status m_FoundUser;        // 検索されたユーザー情報

    public MenuStateFriendSearch(MenuSceneMain parent) :
        base(parent)
    {
    }

    public override void Init()
    {
        m_ParentScene.SetReturnObjRenderEnable(true);

        // ヘッダー・フッター更新
        SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.FRIEND_SEARCH);
        SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);

        // Every sprite this state creates is parented, directly or indirectly, to this root, so
        // the single Destroy call in Destroy removes them all.
        m_Root = new GameObject(GetType().Name + "_Root");

        InitSprite();

        CircleMenu.Instance.SetVisible(true);

        // Update then shows the dialog sliding in during the IN phase.
        SetPhase((int)PHASE.IN);
    }

    public override void Destroy()
    {
        if (m_Root != null)
        {
            UnityEngine.Object.Destroy(m_Root);
            m_Root = null;
        }
    }

    /// <summary>
    /// Builds the search dialog: the ID info text, the ID text box and the OK button. It also
    /// builds the black plate, which starts invisible because its alpha is 0.
    /// </summary>
    private void InitSprite()
    {
        m_SearchDialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_SearchDialog.name = "SearchBg";
        m_SearchDialog.transform.parent = m_Root.transform;
        m_SearchDialog.transform.localPosition = new Vector3(0.0f, 150.0f, 0.0f);
        m_SearchDialog.SetPlayAtStart(false);
        // SetPlayAtStart(false) followed by ChangeAnime loads the dialog art without playing the
        // touch frames. The touch handlers play those frames later.
        m_SearchDialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa", ANIMATION.ONCE);

        m_InfoText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        m_InfoText.name = "InfoText";
        m_InfoText.transform.parent = m_SearchDialog.transform;
        m_InfoText.transform.localPosition = new Vector3(0.0f, 80.0f, -5.0f);
        m_InfoText.SetAnchor(TextAnchor.MiddleCenter);
        m_InfoText.SetText("あなたのID " + UserStatusManager.Get().disp_user_id + "\nIDで友達を検索して、フレンド申請ができます。");

        m_TextBox = new MenuInputTextBox();
        m_TextBox.Init(m_SearchDialog.gameObject, "search_friend_id", INPUT_MAX, false, 11);
        m_TextBox.SetPos(new Vector3(0.0f, 0.0f, -5.0f));
        m_TextBox.SetVisible(true);

        m_SearchStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_SearchStart.name = "SearchStartBtn";
        m_SearchStart.transform.parent = m_SearchDialog.transform;
        m_SearchStart.transform.localPosition = new Vector3(0.0f, -100.0f, -10.0f);
        m_SearchStart.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        m_SearchStart.SetPlayAtStart(false);
        m_SearchStart.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa", ANIMATION.ONCE);
        // The collision name "SearchStart" is also the key used right below to look up the
        // collision's size and change it.
        m_SearchStart.CreateCollision("SearchStart");
        m_SearchStart.m_TouchBeganProc = this.TouchSearchStartBeganProc;
        m_SearchStart.m_TouchEndedProc = this.TouchSearchStartEndedProc;
        Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo("SearchStart").size;
        // Shrinks the touch area by 0.8 so it matches the button's 0.8 local scale.
        TouchCollisionManager.Instance.SetSize("SearchStart", size * 0.8f);

        m_BlackPlate = ColorPlate.Create(m_Root, "BlackPlate");
        // z is -600 relative to the root. The confirm dialog is placed at -650, further along the
        // same axis, so it is kept separate from the plate.
        m_BlackPlate.gameObject.transform.localPosition = m_Root.transform.localPosition + new Vector3(0, 0, -600);
        m_BlackPlate.SetSize(649.0f, 1146.0f);
        m_BlackPlate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
        m_BlackPlate.SetVisible(true);
    }

    public override void Update()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.IN:
                // IsInitPhase lets the slide-in start only once, while the time check runs on
                // every frame of the phase.
                if (IsInitPhase())
                {
                    ListItemIn(m_Root, 0, DIR.LEFT, 0.0f, false);
                }
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.UPDATE);
                }
                break;

            case PHASE.UPDATE:
                // This runs on every return to UPDATE, whether after a cancelled confirm or after
                // the "sent" dialog. Each return gives back button input and clears the plate.
                if (IsInitPhase())
                {
                    this.SetBtnEnable(true);
                    this.SetBlackPlate(false);
                }
                // 更新処理
                m_TextBox.Update();
                break;

            case PHASE.CONNECT_SEARCH_FRIEND:
                if (IsInitPhase())
                {
                    // Locks the buttons and darkens the screen before filling m_FoundUser, so no
                    // second search can start.
                    SetBtnEnable(false);
                    SetBlackPlate(true);

                    // 検索人物情報を取得して保存
                    m_FoundUser = new T_other_user_status();
                    // The user record is filled with fixed field values, and the phase then moves
                    // straight on to the confirm step within this same frame.
                    m_FoundUser.m_Name = string.Empty;
                    m_FoundUser.m_IsProtected = "false";
                    m_FoundUser.m_RoboId = "5";
                    m_FoundUser.m_Name = "user_name";
                    m_FoundUser.m_Level = "10";
                    m_FoundUser.m_VsLevel = "3";
                    m_FoundUser.m_VsPoint = "100";
                    m_FoundUser.m_Win = "5";
                    m_FoundUser.m_Lose = "4";

                    // The switch to REQUEST_CONFIRM happens inside IsInitPhase, so this phase runs
                    // exactly once per search.
                    SetPhase((int)PHASE.REQUEST_CONFIRM);
                }
                break;

            case PHASE.REQUEST_CONFIRM:

                if (IsInitPhase())
                {
                    // Builds or refreshes the confirm dialog and starts its open animation. After
                    // that the phase only waits for the yes or no touch handler.
                    InitFriendRequestConfirm();
                }

                break;

            case PHASE.CONNECT_SEND_FRIEND_REQUEST:
                if (IsInitPhase())
                {
                    // The callback ignores isYes. Closing the OK dialog always clears the ID box
                    // and returns to UPDATE.
                    m_ParentScene.DispMessageDialog("申請しました。", MenuMessageDialog.Type.Ok,
                                    delegate(bool isYes)
                                    {
                                        m_TextBox.SetInputText(string.Empty, INPUT_MAX - 5);    // INPUT_MAXから全角文字数を引く
                                        SetPhase((int)PHASE.UPDATE);
                                    }, MenuMessageDialog.DialogPriority.Default);
                    // Moves on at once so that this branch does not show the dialog again on the
                    // next frame. RESULT then waits for the callback.
                    SetPhase((int)PHASE.RESULT);
                }
                break;

            case PHASE.RESULT:
                break;

            case PHASE.OUT:
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.EXIT);
                }
                break;

            case PHASE.EXIT:
                if (IsInitPhase())
                {
                    // The next state is requested once and this one is marked finished; the scene
                    // presumably swaps states after that.
                    ReqChangeState(MenuSceneMain.MenuState.FriendTop);
                    SetFinishState(true);
                }
                break;
        }
    }

    public override void StateOut()
    {
        // Setting OUT resets the phase timer that OUT compares with StateChangeSec, while
        // ListItemOut slides the root out to the left at the same time.
        this.SetPhase((int)PHASE.OUT);
        ListItemOut(this.m_Root, 0, DIR.LEFT, 0.0f, false);
    }

    public override void ProcReturnBtn()
    {
        StateOut();
    }

    /// <summary>
    /// Turns both the scene's buttons and the circle menu on or off together.
    /// </summary>
    private void SetBtnEnable(bool enable)
    {
        this.m_ParentScene.SetButtonEnable(enable);
        CircleMenu.Instance.SetEnable(enable);
    }

    /// <summary>
    /// Both cases tween over 0.2 s: to alpha 0.5 to darken the screen, or to alpha 0 to clear it.
    /// </summary>
    private void SetBlackPlate(bool visible)
    {
        if (visible)
        {
            iTween.ColorTo(m_BlackPlate.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.5f), 0.2f);
        }
        else
        {
            iTween.ColorTo(m_BlackPlate.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.2f);
        }
    }

    /// <summary>
    /// Each object is created only when its field is still null, so the second and later confirms
    /// reuse the same dialog. The user icon and the status texts are refreshed on every call from
    /// m_FoundUser. The dialog's scale is set to zero first and then tweened to 1 over 0.2 s.
    /// </summary>
    private void InitFriendRequestConfirm()
    {
        if (m_RequestDialog == null)
        {
            m_RequestDialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_RequestDialog.name = "RequestConfirmDialog";
            m_RequestDialog.transform.parent = this.m_Root.transform;
            m_RequestDialog.transform.localPosition = new Vector3(0.0f, 0.0f, -650.0f);
            m_RequestDialog.SetPlayAtStart(false);
            m_RequestDialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa", ANIMATION.ONCE);
        }
        // This is reset outside the creation branch because closing the confirm dialog tweens it
        // to zero. Starting from zero gives every confirm the same pop-up animation.
        m_RequestDialog.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        if (m_RequestText == null)
        {
            m_RequestText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_RequestText.name = "RequestText";
            m_RequestText.transform.parent = m_RequestDialog.transform;
            m_RequestText.transform.localPosition = new Vector3(0.0f, -50.0f, -5.0f);
            m_RequestText.transform.localScale = Vector3.one;
            m_RequestText.SetAnchor(TextAnchor.MiddleCenter);
            m_RequestText.SetText("フレンド申請しますか？");

        }

        if (m_RequestStatusBase == null)
        {
            m_RequestStatusBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_RequestStatusBase.transform.parent = m_RequestDialog.transform;
            m_RequestStatusBase.transform.localPosition = new Vector3(32.0f, 40.0f, -5.0f);
            m_RequestStatusBase.transform.localScale = Vector3.one;
            m_RequestStatusBase.SetPlayAtStart(false);
            m_RequestStatusBase.ChangeAnime("ssa/Menu/PVP/assets/ranking_ste_anime_1_ssa", ANIMATION.ONCE);
        }
        if (m_RequestIcon == null)
        {
            m_RequestIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
            m_RequestIcon.name = "RequestIcon";
            m_RequestIcon.transform.parent = m_RequestStatusBase.transform;
            m_RequestIcon.transform.localPosition = new Vector3(-264.0f, 16.0f, -5.0f);
            m_RequestIcon.transform.localScale = Vector3.one;
        }
        // Called on every confirm, so the icon always shows the user most recently found.
        m_RequestIcon.InitUser(m_FoundUser, true);
        m_RequestIcon.SetDetail(m_ParentScene, m_RequestStatusBase.gameObject, false);
        // Set to false again in TouchFriendRequestConfirmEnded when the dialog closes.
        m_RequestIcon.Detail = true;

        if (m_RequestStatus == null)
        {
            m_RequestStatus = new Dictionary<STATUS_TEXT, MenuText>();
            for (int i = 0; i < (int)STATUS_TEXT.NUM; i++)
            {
                STATUS_TEXT status = (STATUS_TEXT)i;
                MenuText status_text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                status_text.name = status.ToString();
                status_text.transform.parent = m_RequestStatusBase.transform;
                status_text.transform.localScale = Vector3.one;
                // MiddleCenter is the default anchor. Only LEVEL and NAME switch to MiddleLeft, so
                // their text grows to the right from a fixed left edge.
                TextAnchor anchor = TextAnchor.MiddleCenter;
                Vector3 pos = Vector3.zero;
                switch (status)
                {
                    case STATUS_TEXT.LEVEL:
                        pos = new Vector3(-180.0f, 78.0f, -5.0f);
                        anchor = TextAnchor.MiddleLeft;
                        break;
                    case STATUS_TEXT.NAME:
                        pos = new Vector3(-184.0f, 40.0f, -5.0f);
                        anchor = TextAnchor.MiddleLeft;
                        break;
                    case STATUS_TEXT.VS_LEVEL:
                        pos = new Vector3(-46.0f, -2.0f, -5.0f);
                        break;
                    case STATUS_TEXT.VS_POINT:
                        pos = new Vector3(180.0f, -2.0f, -5.0f);
                        break;
                    case STATUS_TEXT.VS_SCORE:
                        pos = new Vector3(70.0f, -42.0f, -5.0f);
                        break;
                }
                status_text.SetAnchor(anchor);
                status_text.transform.localPosition = pos;
                m_RequestStatus[status] = status_text;
            }
        }

        // テキスト更新
        for (int i = 0; i < (int)STATUS_TEXT.NUM; i++)
        {
            STATUS_TEXT status = (STATUS_TEXT)i;
            MenuText status_text = m_RequestStatus[status];
            switch (status)
            {
                case STATUS_TEXT.LEVEL:
                    status_text.SetText("Lv." + m_FoundUser.m_Level);
                    break;
                case STATUS_TEXT.NAME:
                    status_text.SetText(m_FoundUser.m_Name);
                    break;
                case STATUS_TEXT.VS_LEVEL:
                    status_text.SetText(m_FoundUser.m_VsLevel);
                    break;
                case STATUS_TEXT.VS_POINT:
                    status_text.SetText(m_FoundUser.m_VsPoint);
                    break;
                case STATUS_TEXT.VS_SCORE:
                    // The score is built from two fields. For example, m_Win "5" and m_Lose "4"
                    // give "5勝 4敗".
                    status_text.SetText(m_FoundUser.m_Win + "勝 " + m_FoundUser.m_Lose + "敗");
                    break;
            }
        }
        if (m_RequestDecideBtn == null)
        {
            m_RequestDecideBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_RequestDecideBtn.name = "RequestConfirm_Decide";
            m_RequestDecideBtn.transform.parent = m_RequestDialog.transform;
            m_RequestDecideBtn.transform.localPosition = new Vector3(-140.0f, -140.0f, -5.0f);
            m_RequestDecideBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            m_RequestDecideBtn.SetPlayAtStart(false);
            m_RequestDecideBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_yes_ssa", ANIMATION.ONCE);
            // The collision name is the only thing that later tells the two buttons apart, because
            // both share the same touch handlers.
            m_RequestDecideBtn.CreateCollision(COL_SEND_REQUEST);
            m_RequestDecideBtn.m_TouchBeganProc = this.TouchFriendRequestConfirmBegan;
            m_RequestDecideBtn.m_TouchEndedProc = this.TouchFriendRequestConfirmEnded;
            {
                Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(COL_SEND_REQUEST).size;
                TouchCollisionManager.Instance.SetSize(COL_SEND_REQUEST, size * 0.8f);
            }
        }
        if (m_RequestCancelBtn == null)
        {
            m_RequestCancelBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_RequestCancelBtn.name = "RequestConfirm_Cancel";
            m_RequestCancelBtn.transform.parent = m_RequestDialog.transform;
            m_RequestCancelBtn.transform.localPosition = new Vector3(140.0f, -140.0f, -5.0f);
            m_RequestCancelBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            m_RequestCancelBtn.SetPlayAtStart(false);
            m_RequestCancelBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_no_ssa", ANIMATION.ONCE);
            m_RequestCancelBtn.CreateCollision(COL_NOT_SEND_REQUEST);
            m_RequestCancelBtn.m_TouchBeganProc = this.TouchFriendRequestConfirmBegan;
            m_RequestCancelBtn.m_TouchEndedProc = this.TouchFriendRequestConfirmEnded;
            {
                Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(COL_NOT_SEND_REQUEST).size;
                TouchCollisionManager.Instance.SetSize(COL_NOT_SEND_REQUEST, size * 0.8f);
            }
        }

        // Opens the dialog from the zero scale set above. The z scale stays 1 throughout.
        iTween.ScaleTo(m_RequestDialog.gameObject, iTween.Hash(
            "x", 1.0f, "y", 1.0f,
            "easeType", "easeOutCubic", "time", 0.2f));
    }
    #region Touch

    /// <summary>
    /// The press frames 10 to 13 play only while in UPDATE. A press in any other phase leaves the
    /// frame outside the range that the Ended handler checks for.
    /// </summary>
    private void TouchSearchStartBeganProc(MenuSpriteBase sprite)
    {
        if (GetPhase() != (int)PHASE.UPDATE) return;    // 通常モード

        MenuSprite s = (MenuSprite)sprite;
        s.Play(10, 13, false);
    }

    private void TouchSearchStartEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        MenuSprite s = (MenuSprite)sprite;
        float frame = s.GetFrame();
        // The frame must be between 10 and 14, which means a valid press started this touch.
        // Otherwise the release is ignored entirely.
        if (frame < 10.0f || frame > 14.0f) return;
        s.Play(14, 19, false);

        // The release frames 14 to 19 play on any release, but the search starts only if the touch
        // really ended in UPDATE.
        if (state == TouchScreen.TouchState.Ended && GetPhase() == (int)PHASE.UPDATE)
        {
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);  // 決定、次に進む時
            // フレンド検索
            m_FoundUser = null;
            SetPhase((int)PHASE.CONNECT_SEARCH_FRIEND);
        }
    }

    private void TouchFriendRequestConfirmBegan(MenuSpriteBase sprite)
    {
        if (GetPhase() != (int)PHASE.REQUEST_CONFIRM) return;

        MenuSprite s = (MenuSprite)sprite;
        s.Play(10, 13, false);
    }
    /// <summary>
    /// Shared by the yes and no buttons. It uses the same frame-range check as the search button,
    /// closes the dialog, and then branches on the collision name.
    /// </summary>
    private void TouchFriendRequestConfirmEnded(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        MenuSprite s = (MenuSprite)sprite;
        float frame = s.GetFrame();
        if (frame < 10.0f || frame > 14.0f) return;
        s.Play(14, 19, false);

        if (state == TouchScreen.TouchState.Ended && GetPhase() == (int)PHASE.REQUEST_CONFIRM)
        {
            iTween.ScaleTo(m_RequestDialog.gameObject, iTween.Hash(
            "x", 0.0f, "y", 0.0f,
            "easeType", "easeOutCubic", "time", 0.2f));
            // Clears the icon's detail view before the branch, so it is cleared for both yes and
            // no.
            m_RequestIcon.Detail = false;

            string col_name = sprite.GetCollisionName();
            if (col_name == COL_SEND_REQUEST)
            {
                // 申請する
                SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);  // 決定、次に進む時
                SetPhase((int)PHASE.CONNECT_SEND_FRIEND_REQUEST);
            }
            else if (col_name == COL_NOT_SEND_REQUEST)
            {
                // 申請しない
                SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
                SetPhase((int)PHASE.UPDATE);
            }
        }
    }

    #endregion

    /// <summary>
    /// These are the collision names for the confirm buttons. They are both registered and compared
    /// against, so each value must stay unique.
    /// </summary>
    private const string COL_SEND_REQUEST = "SndRqst";
    private const string COL_NOT_SEND_REQUEST = "NotSndRqst";
}
