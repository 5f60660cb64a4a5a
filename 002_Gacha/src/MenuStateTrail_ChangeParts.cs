/*
 * Runs the menu screen that turns an owned trail into another trail type by attaching a part. It
 * works as three sub-screens in a row: pick an owned base trail, pick a plan, then confirm, send
 * the conversion request and show the result. The outer state steps through its Phase values with
 * the base class's SetPhase and GetPhase. For each phase it creates one PhaseBase object, ticks it
 * every Update until IsFinish reports true, then destroys it and switches to m_NextPhase. The
 * phase objects reach back into the owner: they read and write m_SelectTrailData and
 * m_SelectPlanData, share the help bar and button locking, and set m_NextPhase and m_NextState to
 * steer what happens next. A phase object fills in its default successor only while m_NextPhase is
 * still None, so a value preset by Back or by a result button wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==============================================================================
/**
 * メニューシーン-D合成ステート
 */
//==============================================================================
class MenuStateTrail_ChangeParts : MenuStateBase
{
    //==============================================================================
    // 定数
    //==============================================================================
    private enum Phase
    {
        /// <summary>
        /// The numeric order matters, because ProcReturnBtn steps back with GetPhase() - 1.
        /// ChangeMain (3) goes back to SelectPlan (2), and SelectPlan goes back to SelectTrail (1).
        /// Reordering these entries changes where Back leads.
        /// </summary>
        In = 0,
        SelectTrail,
        SelectPlan,
        ChangeMain,
        Out,
        /// <summary>
        /// Entered after Back while the current phase object plays its exit. Update keeps ticking
        /// that object, then switches to the preset m_NextPhase.
        /// </summary>
        ReturnPhase,
        End,
        /// <summary>
        /// Serves as "no successor chosen yet" for m_NextPhase, and as the idle phase the state
        /// parks in after End.
        /// </summary>
        None,
    }

    /// <summary>
    /// Parent object for the help bar and for every phase object's root. Destroy removes the whole
    /// screen by destroying this one object.
    /// </summary>
    private GameObject m_Root;
    /// <summary>
    /// Menu state requested when End is reached. While it is None, End only marks the state
    /// finished and asks for no change.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState;
    /// <summary>
    /// Phase entered once the current phase object reports IsFinish. It is reset to None whenever a
    /// phase object is created. After that, ProcReturnBtn or a result button can preset it, or the
    /// phase object's END step fills in a default.
    /// </summary>
    private Phase m_NextPhase;
    /// <summary>
    /// The one live sub-screen object. It is created on the initial update of SelectTrail,
    /// SelectPlan or ChangeMain, and destroyed once it finishes or the state is destroyed.
    /// </summary>
    private PhaseBase m_PhaseObj;

    //==============================================================================
    // 変数
    //==============================================================================
    private int m_SozaiSelectId;

    /// <summary>
    /// Help bar under the title. Its text is set per phase, and SetButtonEnable pauses its
    /// scrolling whenever buttons are locked.
    /// </summary>
    private ShortHelp m_Help;
    /// <summary>
    /// Owned trail chosen as the conversion base. Init may replace it with the record named by the
    /// selectID parameter, which is null when that lookup fails. Phase_SelectBaseRobo overwrites it
    /// on selection, and later phases read its trail_id, trail_level and user_trail_id.
    /// </summary>
    private T_user_has_robot m_SelectTrailData = new T_user_has_robot();
    /// <summary>
    /// Plan chosen in Phase_SelectPlan. Phase_ChangeMain pairs its robot_id with the base trail's
    /// trail_id to look up the conversion recipe.
    /// </summary>
    private T_user_has_robot_plan m_SelectPlanData = new T_user_has_robot_plan();

    private bool m_PrevIsStatus;    // ステータスから飛んできたかどうか
    private float m_OutSec;         // 退場秒

    //==============================================================================
    // 関数
    //==============================================================================
    /**
     * コンストラクタ
     */
    public MenuStateTrail_ChangeParts(MenuSceneMain parent) : base(parent)
    {
    }

    /**
     * 初期化
     */
    public override void Init()
    {
        // Starts with the normal exit duration. StateOut sets the same value again each time it
        // runs.
        m_OutSec = StateChangeSec;

        m_SozaiSelectId = 0;

        // Shows the parent scene's return object while this state is active, so the Back control
        // routed to ProcReturnBtn is on screen.
        m_ParentScene.SetReturnObjRenderEnable(true);

        // The help bar is created hidden at y 312. It only becomes visible when the SelectTrail or
        // SelectPlan phase initialises.
        m_Root = new GameObject("State_RoboChangeParts");
        m_Help = ShortHelp.Create(m_Root);
        m_Help.SetYPos(312f);
        m_Help.SetVisible(false);

        // 前の画面がステータスかどうか
        m_PrevIsStatus = false;

        // 合成所:トレーラー一覧からステータス
        bool resumed = false;
        // A selectID handed over by the previous screen means the user came from a trail's status
        // view. The base trail is then already known, and the trail list is skipped.
        if (m_ParentScene.ContainsTakeStateParam("selectID"))
        {
            string selectID = m_ParentScene.GetTakeStateParam("selectID");
            // When no owned record matches, m_SelectTrailData becomes null and resumed stays
            // false, so the screen starts from the trail list.
            m_SelectTrailData = UserHasTrailKriegerManager.Get(selectID);
            if (m_SelectTrailData != null)
            {
                m_PrevIsStatus = true;
                resumed = true;
            }
        }

        // 最初のフェーズ
        if (resumed)
        {
            // Resuming goes straight to the plan list. m_PrevIsStatus makes Back from there return
            // to the trail box instead of the trail list.
            this.SetPhase((int)Phase.SelectPlan);
        }
        else
        {
            // In moves on to SelectTrail on the very first Update.
            this.SetPhase((int)Phase.In);
        }

        // 次遷移
        m_NextState = MenuSceneMain.MenuState.None;

        // 点滅の初期化
        TextBlinkTimer.Init(true);

        // エフェクト
        ListItemIn(m_Root, 1, DIR.LEFT);
    }

    /**
     * 戻るボタン操作
     */
    public override void ProcReturnBtn()
    {
        // Only SelectTrail, SelectPlan and ChangeMain react to Back. Presses during In, Out,
        // ReturnPhase and End are ignored, so repeated taps during a transition do nothing.
        switch ((Phase)this.GetPhase())
        {
            // From the trail list, Back leaves the whole state. StateOut plays the exit, and End
            // then requests the Unit menu.
            case Phase.SelectTrail:
                this.StateOut();
                m_NextState = MenuSceneMain.MenuState.Unit;
                break;

            // From the plan list or the conversion screen, Back either leaves for the trail box
            // that opened this screen, or steps back one sub-screen.
            case Phase.SelectPlan:
            case Phase.ChangeMain:
                // ステータスから戻ってきた時
                if (this.GetPhase() == (int)Phase.SelectPlan && m_PrevIsStatus)
                {
                    // This path runs only from SelectPlan after arriving from status. It hands the
                    // base trail's user id to the next state under returnID and targets Trail_Box.
                    m_ParentScene.SetGiveStateParam("returnID", m_SelectTrailData.user_trail_id);
                    m_NextState = MenuSceneMain.MenuState.Trail_Box;
                    // The menu fade runs over 0.15 s. StateOut afterwards sets m_OutSec back to
                    // StateChangeSec, starts the list exit and sets Out, so End follows after that
                    // wait.
                    m_OutSec = 0.15f;
                    m_ParentScene.MenuFadeOut(m_OutSec, 0.0f);
                    this.SetPhase((int)Phase.Out);
                    this.StateOut();
                }
                // ステータス以外
                else
                {
                    // Example: from ChangeMain (3) the target is SelectPlan (2), and from
                    // SelectPlan without the status flag it is SelectTrail (1). The phase object's
                    // END step sees that m_NextPhase is no longer None and keeps this value.
                    m_NextPhase = (Phase)(this.GetPhase() - 1);
                    // Starts the current object's exit animation. ReturnPhase keeps updating the
                    // object until it reports finished, then applies m_NextPhase.
                    m_PhaseObj.PhaseOut();
                    this.SetPhase((int)Phase.ReturnPhase);
                }
                break;
        }
    }

    /**
     * 更新
     */
    public override void Update()
    {
        // Advances the blink timer that Init and every phase start reset. Blinking status texts
        // read it.
        TextBlinkTimer.UpdateTimer();

        switch ((Phase)this.GetPhase())
        {
            // Pass-through phase: the state is entered here unless Init resumed into SelectPlan.
            case Phase.In:
                this.SetPhase((int)Phase.SelectTrail);
                break;

            case Phase.SelectTrail:
            case Phase.SelectPlan:
            case Phase.ChangeMain:
                // On a phase's initial update the matching phase object is built and initialised.
                // On every later frame it is ticked and polled for completion.
                if (this.IsInitPhase())
                {
                    // 初期化
                    switch (this.GetPhase())
                    {
                        case (int)Phase.SelectTrail:
                            // Both list phases show the same title and visible help text. Only the
                            // help string differs between them.
                            StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_CHANGE_PARTS);
                            m_PhaseObj = new Phase_SelectBaseRobo();
                            m_Help.SetVisible(true);
                            m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_009"));
                            break;

                        case (int)Phase.SelectPlan:
                            StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_CHANGE_PARTS);
                            m_PhaseObj = new Phase_SelectPlan();
                            m_Help.SetVisible(true);
                            m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_010"));
                            break;

                        case (int)Phase.ChangeMain:
                            // The conversion screen has its own start button and message frame, so
                            // the help bar is hidden here.
                            m_PhaseObj = new Phase_ChangeMain();
                            m_Help.SetVisible(false);
                            break;
                    }
                    // The phase object is stored before Init runs, and m_NextPhase is cleared
                    // afterwards. From this point only Back, a result button or the object's own
                    // END default chooses the successor.
                    m_PhaseObj.Init(this);
                    m_NextPhase = Phase.None;
                    // 点滅の初期化
                    TextBlinkTimer.Init(true);
                }
                else
                {
                    // A finished object is destroyed before the next phase starts. Its list,
                    // dialog and button objects are therefore gone before the next phase's Init
                    // builds replacements on the following frame.
                    m_PhaseObj.Update();
                    if (m_PhaseObj.IsFinish())
                    {
                        m_PhaseObj.Destroy();
                        m_PhaseObj = null;
                        // m_NextPhase is never None here. Each phase object's END step fills it
                        // before setting m_IsFinish, and END is the only place m_IsFinish is set.
                        this.SetPhase((int)m_NextPhase);
                        m_NextPhase = Phase.None;
                    }
                }
                break;

            // Same completion handling as above, but without an init step: the target phase then
            // creates its own object on its initial update.
            case Phase.ReturnPhase:
                m_PhaseObj.Update();
                if (m_PhaseObj.IsFinish())
                {
                    m_PhaseObj.Destroy();
                    m_PhaseObj = null;
                    this.SetPhase((int)m_NextPhase);
                    m_NextPhase = Phase.None;
                }
                break;

            // Waits m_OutSec seconds of phase time so that StateOut's list exit can play before
            // End.
            case Phase.Out:
                if (this.GetPhaseSec() > m_OutSec)
                {
                    this.SetPhase((int)Phase.End);
                }
                break;

            // End runs once. It requests the next state if one was chosen, marks the state
            // finished and parks it in None.
            case Phase.End:
                if (m_NextState != MenuSceneMain.MenuState.None)
                {
                    // The remembered sort history is cleared only when moving to another menu
                    // state. Staying inside this screen keeps it for the next list.
                    GameData.ClearLastSortList();
                    ReqChangeState(m_NextState);
                }
                this.SetFinishState(true);
                this.SetPhase((int)Phase.None);
                break;
        }
    }

    /**
     * ステートアウト
     */
    public override void StateOut()
    {
        // Shared exit for Back from the trail list and the status return path. It hides the help
        // bar, slides the root's items out to the left and waits in Out.
        m_OutSec = StateChangeSec;
        m_Help.SetVisible(false);
        ListItemOut(m_Root, 1, DIR.LEFT);
        this.SetPhase((int)Phase.Out);
    }

    /**
     * 破棄
     */
    public override void Destroy()
    {
        // A phase object may still be live if the state is destroyed mid-phase. The list phases'
        // Destroy also saves the sort and icon/list mode before freeing.
        if (m_PhaseObj != null)
        {
            m_PhaseObj.Destroy();
            m_PhaseObj = null;
        }

        // Destroying the root also removes the help bar and any phase roots that are still
        // parented under it.
        GameObject.Destroy(m_Root);
        m_Root = null;
    }

    /**
     * ボタン使用可能か
     */
    public void SetButtonEnable(bool flg)
    {
        // Locks or unlocks the circle menu and the parent scene's buttons together. Help scrolling
        // is paused exactly while they are locked, so SetButtonEnable(true) also resumes
        // scrolling.
        CircleMenu.Instance.SetEnable(flg);
        m_ParentScene.SetButtonEnable(flg);

        m_Help.SetScrollPause(!flg);
    }

    //==============================================================================
    /**
     * フェーズ基底
     */
    //==============================================================================
    public abstract class PhaseBase
    {
        /// <summary>
        /// Root of the phase's own objects. Each Init creates it under the owner's m_Root, and
        /// Destroy removes it.
        /// </summary>
        public GameObject m_Root;
        /// <summary>
        /// Owner state. Phases use it for the scene, the help bar, button locking, the selected
        /// data and the m_NextPhase/m_NextState hand-off.
        /// </summary>
        public MenuStateTrail_ChangeParts m_Parent;
        /// <summary>
        /// Set only by the phase's END sub-phase. The owner polls it through IsFinish, then
        /// destroys the phase and moves on.
        /// </summary>
        public bool m_IsFinish;

        /// <summary>
        /// Lifecycle: Init builds the objects, Update runs once per owner Update, PhaseOut starts
        /// the exit that ends with m_IsFinish, and Destroy frees what Init made.
        /// </summary>
        public abstract void Init(MenuStateTrail_ChangeParts parent);
        public abstract void Update();
        public abstract void Destroy();
        public abstract void PhaseOut();

        /**
         * 終了したか
         */
        public bool IsFinish()
        {
            return m_IsFinish;
        }

        /**
         * ルートオブジェクト取得
         */
        public GameObject GetObj()
        {
            return m_Root;
        }
    }

    //==============================================================================
    /**
     * ドール 第2のコンストラクタでパーツ変換させる基準ドールを選択
     */
    //==============================================================================
    public class Phase_SelectBaseRobo : PhaseBase
    {
        //==============================================================================
        // 定数
        //==============================================================================
        private const int TYPE_NUM = 4;              // 強化生産の種類数

        //==============================================================================
        // 変数
        //==============================================================================
        private GameObject m_Main;
        /// <summary>
        /// Current step of this list screen. Touch callbacks check it, so buttons act only in
        /// SELECT.
        /// </summary>
        private SubPhase m_PhaseSub;
        /// <summary>
        /// Realtime stamp for the 0.3 s waits in IN and OUT. Init sets it last, so the wait counts
        /// from when the list is fully built.
        /// </summary>
        private float m_StartTime;

        /// <summary>
        /// Owned-trail list. Its selectable, priority and invisible callbacks are this class's
        /// methods.
        /// </summary>
        private MenuListTrailKrieger m_MenuListRobo;
        private SortDialog m_SortDialog;
        private MenuListButton m_MenuListBtn;

        /// <summary>
        /// Trail type ids that some owned plan can be converted from. List rows whose trail id is
        /// not in here are hidden.
        /// </summary>
        private List<int> m_ChangeRoboId;

        //==============================================================================
        /**
         * サブフェーズ
         * 必ず定義順に実行されます。追加するときは順序に気をつけてください。
         */
        //==============================================================================
        private enum SubPhase
        {
            IN = 0,         // アイテム表示演出　開始
            SELECT,         // アイテム表示演出　終了・通常状態 選択可能
            SORT,           // ソートダイアログ表示
            OUT,            // フェーズアウト開始
            END,            // フェーズアウト演出終了
            LIST_ZERO,      // リスト0件
            NONE,           // なし 次のフェーズに遷移
        }

        //==============================================================================
        /**
         * 初期化
         */
        //==============================================================================
        public override void Init(MenuStateTrail_ChangeParts parent)
        {
            // Builds this list screen. Order of work: collect convertible base ids, choose the
            // sort, create the list, replay the sort history, scroll to the last pick, then add
            // the sort dialog and buttons.
            m_StartTime = -1.0f;
            m_Parent = parent;
            // The list's item root is later moved under _Main, while ListItemIn animates m_Root.
            m_Root = new GameObject("Phase_SelectBaseRobo");
            m_Root.transform.parent = parent.m_Root.transform;
            m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_Main = new GameObject("_Main");
            m_Main.transform.parent = m_Root.transform;
            m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            // サブフェーズ
            m_PhaseSub = SubPhase.IN;

            // 変換できるドールIDリストを作成
            m_ChangeRoboId = new List<int>();
            // For each owned plan, collects base_robot_id from every conversion row returned for
            // the plan's robot_id, skipping duplicates. Example: one plan with rows naming bases
            // 12 and 30 and another naming 12 gives [12, 30]. int.Parse throws FormatException for
            // a non-numeric id.
            List<T_user_has_robot_plan> listRoboPlan = UserHasTrailPlanManager.Get();
            for (int i = 0; i < listRoboPlan.Count; i++)
            {
                List<M_robot_convert> baseList = RobotConvertTable.GetBaseList(listRoboPlan[i].robot_id);
                if (null != baseList && 0 < baseList.Count)
                {
                    foreach (M_robot_convert data in baseList)
                    {
                        // Converted to int so it can be compared with the TRAILKRIEGER_ID slot of
                        // a list row in IsInvisibleProc.
                        int baseRoboId = int.Parse(data.base_robot_id);
                        if (!m_ChangeRoboId.Contains(baseRoboId))
                        {
                            m_ChangeRoboId.Add(baseRoboId);
                        }
                    }
                }
            }

            // ダイアログのソート初期値
            GameDefine.SORT_RULE sort = GameData.GetLastSort();
            // The stored last sort is checked against the trail view, because the same stored
            // value is shared with the plan list.
            if (!SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL, sort))
            {
                // ソートがおかしかったらデフォルトに
                sort = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.TRAIL);
            }

            // 最後に選択したソートがあれば
            List<GameDefine.SORT_RULE> listSortList = GameData.GetLastSortList();
            // The newest entry of the sort history wins when it is valid for this view.
            if (0 < listSortList.Count && SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL, listSortList[listSortList.Count - 1]))
            {
                sort = listSortList[listSortList.Count - 1];
            }
            else
            {
                // Otherwise the fallback sort is recorded into the history, so it is the entry
                // used next time.
                GameData.InsertLastSortList(sort);
            }

            // 前回表示時と同じ表示を適用
            bool lastIsIconList = GameData.GetLastIsIconList();

            // The three callbacks are assigned before Init, so they are in place when the list is
            // created.
            m_MenuListRobo = new MenuListTrailKrieger(m_Parent.m_ParentScene);
            m_MenuListRobo.m_IsSelectableProc = IsSelectableProc;
            m_MenuListRobo.SetSortPriorityProc(SortPriorityProc);
            m_MenuListRobo.m_IsInvisibleProc = IsInvisibleProc;
            m_MenuListRobo.Init(0.0f, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -100.0f), new Vector2(640.0f, 750.0f), SelectItemCallback, sort, false, false, lastIsIconList, 0);
            // Turns off the per-row status protect button on this list.
            m_MenuListRobo.SetStatusProtectBtnEnable( false );
            m_MenuListRobo.SetListPhase(1);

            // ソートを表示前回状態にもどす
            if (1 < listSortList.Count)
            {
                // Reapplies each stored sort that is valid for this view, walking from the highest
                // index down to 0, then redraws once. lastDispSort ends as the valid entry with
                // the lowest index. Example: history [A, X, B] with X invalid applies B, then A,
                // and leaves A. If no entry is valid, sort becomes NONE.
                int idx = listSortList.Count - 1;
                GameDefine.SORT_RULE lastDispSort = GameDefine.SORT_RULE.NONE;
                for (int i = idx; 0 <= i; --i)
                {
                    if (SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL, listSortList[i]))
                    {
                        m_MenuListRobo.DataListSort(listSortList[i]);
                        lastDispSort = listSortList[i];
                    }
                }
                m_MenuListRobo.UpdateDrawItemList(true);
                sort = lastDispSort;
            }
            // 前回選択トレーラー
            if (null != m_Parent.m_SelectTrailData)
            {
                // Scrolls to the previously chosen trail. A user id that is not in the list (-1)
                // falls back to the first row.
                int selectidx = m_MenuListRobo.GetDataIdx(int.Parse(m_Parent.m_SelectTrailData.user_trail_id), true);
                if (-1 == selectidx)
                {
                    selectidx = 0;
                }

                float scrollPos = m_MenuListRobo.GetListItemManager().GetItemViewScrollPos(selectidx);
                // Keeps the offset inside [end offset, 0]. Example with an end offset of -1200: an
                // item at 300 gives -300, and an item at 1500 gives -1200.
                scrollPos = Mathf.Min(0, Mathf.Max(m_MenuListRobo.GetMenuScroll().GetScrollEndOffset(), -scrollPos));
                m_MenuListRobo.GetMenuScroll().SetScrollOffset(scrollPos);
                m_MenuListRobo.UpdateDrawItemList(true);
            }

            // Moves the list items under _Main so they belong to this phase's root hierarchy.
            m_MenuListRobo.GetItemRoot().transform.parent = m_Main.transform;

            // Slides the phase's items in from the left, using 0.014 as the stagger value.
            m_Parent.ListItemIn(m_Root, 1, DIR.LEFT, 0.014f);

            m_SortDialog = new SortDialog();
            // The dialog opens preset to the sort reached above. Its button label is taken from
            // the same value.
            m_SortDialog.Init(SortDialog.SORT_VIEW.TRAIL, sort, false);

            m_MenuListBtn = new MenuListButton();
            // Switch toggles icon/list mode and Sort opens the dialog. Both only act on a
            // completed touch in SELECT.
            m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, lastIsIconList, true);
            m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
            m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
            m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
            m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
            m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort));

            // Set last, so the IN wait does not include the time spent building the list.
            m_StartTime = Time.realtimeSinceStartup;
        }

        //==============================================================================
        /**
         * 更新
         */
        //==============================================================================
        public override void Update()
        {
            switch (m_PhaseSub)
            {
                //==============================================================================
                // リスト表示
                //==============================================================================
                case SubPhase.IN:
                    // After 0.3 s the list is checked. An empty list means no owned trail can
                    // serve as a base for any owned plan.
                    if ((Time.realtimeSinceStartup - m_StartTime) > 0.3f)
                    {
                        if (0 < m_MenuListRobo.GetDataNum())
                        {
                            // 通常状態にいく
                            m_PhaseSub = SubPhase.SELECT;
                        }
                        else
                        {
                            // そもそもドールがない
                            SoundPlayer.PlaySE(Sound.SE.SE035_BTL_LOCKON);
                            // LIST_ZERO does nothing itself; it only waits for the notice dialog's
                            // callback.
                            m_PhaseSub = SubPhase.LIST_ZERO;

                            // Locks the buttons so nothing else can be touched behind the notice.
                            m_Parent.SetButtonEnable(false);
                            m_Parent.m_ParentScene.MessageDialogUseBG();
                            m_Parent.m_ParentScene.DispMessageDialog(
                                StringTable.Instance.GetText("dialog_text_change_parts_nothave"),
                                MenuMessageDialog.Type.Ok,
                                delegate(bool isYes)
                                {
                                    // Closing the notice restores input and runs the owner's Back
                                    // handling. From SelectTrail that leaves to the Unit menu.
                                    m_Parent.m_Help.SetScrollPause(false);
                                    m_Parent.SetButtonEnable(true);
                                    m_Parent.ProcReturnBtn();
                                }
                            );
                        }
                    }
                    break;

                //==============================================================================
                // リスト0件
                //==============================================================================
                case SubPhase.LIST_ZERO:
                    // ダイアログを表示しているだけ
                    break;

                //==============================================================================
                // 通常状態 選択可能
                //==============================================================================
                case SubPhase.SELECT:
                    m_MenuListRobo.ListUpdate();
                    // The help bar stops scrolling while a row's detail view is open, and resumes
                    // when it closes.
                    m_Parent.m_Help.SetScrollPause( m_MenuListRobo.IsViewDetail() );
                    break;

                //==============================================================================
                // ソートダイアログ表示
                //==============================================================================
                case SubPhase.SORT:
                    // ダイアログからソートを行うか、キャンセルかを取得
                    GameDefine.SORT_RULE sort = m_SortDialog.GetSelectSort();
                    // -1か0はないはずなので...
                    if (GameDefine.SORT_RULE.NONE != sort)
                    {
                        // ソートをかける
                        m_MenuListRobo.DataListSort(sort);
                        // ソートをかけたあとは必ずMenuListの更新をするようにしないと動作がおかしくなる
                        m_MenuListRobo.UpdateDrawItemList(true);

                        // ボタンのテキストも差し替える
                        m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort));

                        // 初期化しておく
                        m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);

                        // 選択したソートを記憶
                        GameData.InsertLastSortList(sort);
                    }
                    // OKを押した
                    else if (m_SortDialog.GetOK())
                    {
                        // ソートをどうするかの情報を更新した値をMenuListに返す
                        m_Parent.SetButtonEnable(true);

                        // Only OK closes the dialog. Each sort picked while it is open is applied
                        // at once; OK then unlocks the buttons and returns to SELECT.
                        m_SortDialog.SetOut();
                        m_PhaseSub = SubPhase.SELECT;
                    }
                    break;

                //==============================================================================
                // リスト消し
                //==============================================================================
                case SubPhase.OUT:
                    // OUT waits 0.3 s after PhaseOut so the slide-out can finish before END.
                    if ((Time.realtimeSinceStartup - m_StartTime) > 0.3f)
                    {
                        m_PhaseSub = SubPhase.END;
                    }
                    break;

                //==============================================================================
                // 終了
                //==============================================================================
                case SubPhase.END:
                    // The default successor is the plan list, unless something already preset
                    // m_NextPhase.
                    if (m_Parent.m_NextPhase == Phase.None)
                    {
                        m_Parent.m_NextPhase = Phase.SelectPlan;
                    }
                    // 0件表示以外なら
                    if ( 0 < m_MenuListRobo.GetDataNum() )
                    {
                        // 最後に使ったソートを記憶しておく
                        GameData.SetLastSort(m_MenuListRobo.GetLastSort());

                        // ドール一覧のアイコン/リストの状態を記憶
                        GameData.SetLastIsIconList(m_MenuListRobo.GetIsIconList());
                    }
                    // Tells the owner this phase is done. The owner destroys it and enters
                    // m_NextPhase.
                    m_IsFinish = true;
                    break;
            }
        }

        //==============================================================================
        /**
         * フェーズアウト
         */
        //==============================================================================
        public override void PhaseOut()
        {
            // The exit slides the items to the right with a 0.013 stagger. It is started by a row
            // selection here, or by the owner during Back.
            m_Parent.ListItemOut(m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f);
            m_StartTime = Time.realtimeSinceStartup;
            m_PhaseSub = SubPhase.OUT;
        }

        //==============================================================================
        /**
         * 破棄
         */
        //==============================================================================
        public override void Destroy()
        {
            // 最後に使ったソートを記憶しておく
            if ( 0 < m_MenuListRobo.GetDataNum() )
            {
                // Saves again on destroy, so the sort and mode are kept even when the phase is
                // torn down without reaching END. An empty list leaves the stored values
                // untouched.
                GameData.SetLastSort(m_MenuListRobo.GetLastSort());

                // ドール一覧のアイコン/リストの状態を記憶
                GameData.SetLastIsIconList(m_MenuListRobo.GetIsIconList());
            }

            m_MenuListRobo.Destroy();

            GameObject.Destroy(m_Root);
            m_Root = null;

            m_SortDialog.Destroy();
            m_MenuListBtn.Destroy();
        }

        //==============================================================================
        /**
         * リストスイッチボタン.タッチ
         */
        //==============================================================================
        private void ListSwitchBeganProc(MenuSpriteBase sprite)
        {
            // A touch plays button frames 10–15; its end plays 0–5.
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(1 * 10 + 0, 1 * 10 + 5);
        }

        //==============================================================================
        /**
         * リストスイッチボタン.タッチ終了（タッチキャンセル含む）
         */
        //==============================================================================
        private void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            // The release animation always plays, even for cancelled touches.
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(0 * 10 + 0, 0 * 10 + 5);

            // Only a completed touch in SELECT switches icon/list mode. A cancelled touch, or one
            // made during sort or a transition, only resets the button.
            if (m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended)
            {
                m_MenuListBtn.SetSwitchAnim();
                m_MenuListRobo.ListSwitch(false);
            }
        }

        //==============================================================================
        /**
         * ソートボタン.タッチ
         */
        //==============================================================================
        private void ListSortBeganProc(MenuSpriteBase sprite)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(1 * 10 + 0, 1 * 10 + 5);
        }

        //==============================================================================
        /**
         * ソートボタン.タッチ終了（タッチキャンセル含む）
         */
        //==============================================================================
        private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(0 * 10 + 0, 0 * 10 + 5);

            if (m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended)
            {
                // Buttons are locked while the dialog is up. The SORT sub-phase unlocks them after
                // OK.
                m_Parent.SetButtonEnable(false);
                m_SortDialog.SetIn(true);
                m_PhaseSub = SubPhase.SORT;
            }
        }

        //==============================================================================
        /**
         * トレーラー一覧.使用可能かチェックするコールバック
         */
        //==============================================================================
        private DrawItem.SELECTABLE IsSelectableProc(DrawItem item)
        {
            // Which data slot holds the owned trail id depends on the row's data type. That id
            // drives the lock and party lookups below.
            int idKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], true);
            int trailOwnId = item.data[idKey];

            // ロックチェック
            bool isProtected = false;
            T_user_has_robot target = UserHasTrailKriegerManager.Get(trailOwnId);
            // The lock flag is stored as text, so only the exact string "true" counts as locked.
            if (target != null && "true" == target.is_protected)
            {
                isProtected = true;
            }

            // 既にパーティに入っているかチェック
            int checkValue = PartyUnitManager.data.IsInPartyTrailKrieger(trailOwnId, -1);
            // A result of 0 or more means the trail is in a party. Party membership is checked
            // first, so a locked party member gets ALREADY_PARTY_GRAY_OUT rather than GRAY_OUT.
            if (0 <= checkValue)
            {
                if (isProtected)
                {
                    return DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT;
                }
                else
                {
                    return DrawItem.SELECTABLE.ALREADY_PARTY;
                }
            }

            // ロック状態
            if (isProtected)
            {
                return DrawItem.SELECTABLE.GRAY_OUT;
            }

            // チェックをクリアしている
            return DrawItem.SELECTABLE.CAN;
        }

        //==============================================================================
        /**
         * トレーラー一覧.ソートのときの優先順位変更コールバック
         */
        //==============================================================================
        private int SortPriorityProc(DrawItem item)
        {
            // Gives rows a priority group: 1 for party members, 2 for free rows, 3 for locked
            // rows, locked party members included.
            DrawItem.SELECTABLE selectable = (DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE];
            switch (selectable)
            {
                case DrawItem.SELECTABLE.ALREADY_PARTY:                                             // パーティ入り済み
                    return 1;
                case DrawItem.SELECTABLE.GRAY_OUT:                                                  // ロック
                case DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT:                                    // パーティ入り済み&ロック
                    return 3;
                default:                                                                            // 選択可能
                    return 2;
            }
        }

        //==============================================================================
        /**
         * トレーラー一覧.データを表示するか
         */
        //==============================================================================
        private bool IsInvisibleProc(DrawItem item)
        {
            // Returns true, meaning hidden, for every row whose trail id is not in m_ChangeRoboId.
            // It also returns true for every row if that list is null.
            if (null != m_ChangeRoboId && 
                ( m_ChangeRoboId.Contains(item.data[(int)DrawItem.DATA.TRAILKRIEGER_ID]) ))
            {
                return false;
            }
            return true;
        }

        //==============================================================================
        /**
         * 選択項目
         */
        //==============================================================================
        private void SelectItemCallback(DrawItem item)
        {
            // Taps on locked rows (GRAY_OUT or ALREADY_PARTY_GRAY_OUT) are ignored. Free trails
            // and trails in a party can both become the base.
            if ((DrawItem.SELECTABLE)item.data[(int)(DrawItem.DATA.SELECTABLE)] == DrawItem.SELECTABLE.CAN || 
                (DrawItem.SELECTABLE)item.data[(int)(DrawItem.DATA.SELECTABLE)] == DrawItem.SELECTABLE.ALREADY_PARTY )
            {
                // "-1" stands for "nothing chosen before" in the change check below.
                string lastSelect = "-1";
                if ( null != m_Parent.m_SelectTrailData )
                {
                    lastSelect = m_Parent.m_SelectTrailData.user_trail_id;
                }

                // 選択したドールの情報を記憶
                T_user_has_robot trailInfo = new T_user_has_robot();
                DrawItem.ConvertDrawItemToArg(item, ref trailInfo);
                // Stores the manager's owned record for the tapped id rather than the converted
                // row, so later phases see the full owned data.
                m_Parent.m_SelectTrailData = UserHasTrailKriegerManager.Get(trailInfo.user_trail_id);
                // Redraws the list so the new selection is shown before the exit starts.
                m_MenuListRobo.UpdateDrawItemList(false);
                // Picking a different trail after arriving from status clears the flag, so Back
                // from the plan list now returns to this list instead of the trail box. Picking
                // the same trail keeps the flag.
                if ( m_Parent.m_PrevIsStatus &&
                     lastSelect != trailInfo.user_trail_id )
                {
                    // ステータスから戻ってきて選択変更をしたので反映
                    m_Parent.m_PrevIsStatus = false;
                }

                // Starts the exit. OUT and END follow, and END hands over to SelectPlan.
                this.PhaseOut();

                // D-合成：トレーラー選択
                LogManager.AddLog( LogFormat.ResultsPointId( "188", string.Empty ) );
            }
        }
    }

    //==============================================================================
    /**
     * ドール 第2のコンストラクタで合成するトレーラートレードを選択
     */
    //==============================================================================
    public class Phase_SelectPlan : PhaseBase
    {
        //==============================================================================
        // 定数
        //==============================================================================
        private const int TYPE_NUM = 4;              // 強化生産の種類数

        //==============================================================================
        // 変数
        //==============================================================================
        private GameObject m_Main;
        private SubPhase m_PhaseSub;
        private float m_StartTime;

        private MenuListTrailPlan m_MenuListPlan;
        private SortDialog m_SortDialog;
        private MenuListButton m_MenuListBtn;

        /// <summary>
        /// Static, so it outlives instances. The first plan list in the running app forces list
        /// mode and clears the flag; later plan lists use the remembered icon/list mode.
        /// </summary>
        public static bool m_FastList = true;

        //==============================================================================
        /**
         * サブフェーズ
         * 必ず定義順に実行されます。追加するときは順序に気をつけてください。
         */
        //==============================================================================
        private enum SubPhase
        {
            IN = 0,         // アイテム表示演出　開始
            SELECT,         // アイテム表示演出　終了・通常状態 選択可能
            SORT,           // ソートダイアログ表示
            OUT,            // フェーズアウト開始
            END,            // フェーズアウト演出終了
            LIST_ZERO,      // リスト0件
            NONE,           // なし 次のフェーズに遷移
        }

        //==============================================================================
        /**
         * 初期化
         */
        //==============================================================================
        public override void Init(MenuStateTrail_ChangeParts parent)
        {
            m_StartTime = -1.0f;
            m_Parent = parent;
            m_Root = new GameObject("Phase_SelectPlan");
            m_Root.transform.parent = parent.m_Root.transform;
            m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_Main = new GameObject("_Main");
            m_Main.transform.parent = m_Root.transform;
            m_Main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            // サブフェーズ
            m_PhaseSub = SubPhase.IN;

            // ダイアログのソート初期値
            GameDefine.SORT_RULE sort = GameData.GetLastSort();
            // Same sort setup as the trail list, but validated against the plan view. A sort that
            // only suits the trail view falls back to this view's default.
            if (!SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL_PLAN, sort))
            {
                // ソートがおかしかったらデフォルトに
                sort = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.TRAIL_PLAN);
            }

            // 最後に選択したソートがあれば
            List<GameDefine.SORT_RULE> listSortList = GameData.GetLastSortList();
            // The newest history entry is used when valid for plans. Otherwise the fallback sort
            // is recorded.
            if (0 < listSortList.Count && SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL_PLAN, listSortList[listSortList.Count - 1]))
            {
                sort = listSortList[listSortList.Count - 1];
            }
            else
            {
                GameData.InsertLastSortList(sort);
            }

            // 前回表示時と同じ表示を適用
            bool lastIsIconList = GameData.GetLastIsIconList();

            // リストのみ初回しか適用しないように
            if (m_FastList)
            {
                // Overrides the remembered icon mode on the first showing only.
                lastIsIconList = false;
                m_FastList = false;
            }

            m_MenuListPlan = new MenuListTrailPlan(m_Parent.m_ParentScene);
            // Needs m_SelectTrailData to be set, because its trail_id is parsed and passed as the
            // list's last argument. Both entry paths set it: selection in the trail list, or a
            // successful selectID lookup in the owner's Init.
            m_MenuListPlan.Init(0.0f, new Vector2(64.0f, 0.0f), new Vector2(0.0f, -110.0f), new Vector2(640.0f, 750.0f), SelectItemCallback, sort, false, false, lastIsIconList, int.Parse( m_Parent.m_SelectTrailData.trail_id ) );
            m_MenuListPlan.SetListPhase(1);

            // ソートを表示前回状態にもどす
            if (1 < listSortList.Count)
            {
                // Same history replay as the trail list, for the plan view. The valid entry with
                // the lowest index becomes the shown sort, or NONE if none is valid.
                int idx = listSortList.Count - 1;
                GameDefine.SORT_RULE lastDispSort = GameDefine.SORT_RULE.NONE;
                for (int i = idx; 0 <= i; --i)
                {
                    if (SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL_PLAN, listSortList[i]))
                    {
                        m_MenuListPlan.DataListSort(listSortList[i]);
                        lastDispSort = listSortList[i];
                    }
                }
                m_MenuListPlan.UpdateDrawItemList(true);
                sort = lastDispSort;
            }
            // 前回選択ドール
            if (null != m_Parent.m_SelectPlanData)
            {
                // Scrolls to the last chosen plan by its robot_id. A plan missing from the list
                // (-1) falls back to the first row.
                int selectidx = m_MenuListPlan.GetDataIdx(int.Parse(m_Parent.m_SelectPlanData.robot_id), false);
                if (-1 == selectidx)
                {
                    selectidx = 0;
                }

                float scrollPos = m_MenuListPlan.GetListItemManager().GetItemViewScrollPos(selectidx);
                // Clamped into [end offset, 0] exactly as in the trail list.
                scrollPos = Mathf.Min(0, Mathf.Max(m_MenuListPlan.GetMenuScroll().GetScrollEndOffset(), -scrollPos));
                m_MenuListPlan.GetMenuScroll().SetScrollOffset(scrollPos);
                m_MenuListPlan.UpdateDrawItemList(true);
            }

            m_MenuListPlan.GetItemRoot().transform.parent = m_Main.transform;

            m_Parent.ListItemIn(m_Root, 1, DIR.LEFT, 0.014f);

            m_SortDialog = new SortDialog();
            m_SortDialog.Init(SortDialog.SORT_VIEW.TRAIL_PLAN, sort, false);

            m_MenuListBtn = new MenuListButton();
            m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, lastIsIconList, true);
            m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
            m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
            m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
            m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
            m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort));

            m_StartTime = Time.realtimeSinceStartup;
        }

        //==============================================================================
        /**
         * 更新
         */
        //==============================================================================
        public override void Update()
        {
            switch (m_PhaseSub)
            {
                //==============================================================================
                // リスト表示
                //==============================================================================
                case SubPhase.IN:
                    if ((Time.realtimeSinceStartup - m_StartTime) > 0.3f)
                    {
                        // After 0.3 s, an empty plan list leads to a notice instead of SELECT.
                        if (0 < m_MenuListPlan.GetDataNum() )
                        {
                            // 通常状態にいく
                            m_PhaseSub = SubPhase.SELECT;
                        }
                        else
                        {
                            // そもそもドールがない
                            SoundPlayer.PlaySE(Sound.SE.SE035_BTL_LOCKON);
                            // The notice's OK runs Back. That returns to the trail box when the
                            // screen was opened from status, and otherwise steps back to the trail
                            // list.
                            m_PhaseSub = SubPhase.LIST_ZERO;

                            m_Parent.SetButtonEnable(false);
                            m_Parent.m_ParentScene.MessageDialogUseBG();
                            m_Parent.m_ParentScene.DispMessageDialog(
                                StringTable.Instance.GetText("dialog_text_develop_nothave"),
                                MenuMessageDialog.Type.Ok,
                                delegate(bool isYes)
                                {
                                    // SetButtonEnable(true) also resumes help scrolling before
                                    // Back is handled.
                                    m_Parent.SetButtonEnable(true);
                                    m_Parent.ProcReturnBtn();
                                }
                            );
                        }
                    }
                    break;

                //==============================================================================
                // リスト0件
                //==============================================================================
                case SubPhase.LIST_ZERO:
                    // ダイアログを表示しているだけ
                    break;

                //==============================================================================
                // 通常状態 選択可能
                //==============================================================================
                case SubPhase.SELECT:
                    m_MenuListPlan.ListUpdate();
                    m_Parent.m_Help.SetScrollPause( m_MenuListPlan.IsViewDetail() );
                    break;

                //==============================================================================
                // ソートダイアログ表示
                //==============================================================================
                case SubPhase.SORT:
                    // ダイアログからソートを行うか、キャンセルかを取得
                    GameDefine.SORT_RULE sort = m_SortDialog.GetSelectSort();
                    // -1か0はないはずなので...
                    if (GameDefine.SORT_RULE.NONE != sort)
                    {
                        // ソートをかける
                        m_MenuListPlan.DataListSort(sort);
                        // ソートをかけたあとは必ずMenuListの更新をするようにしないと動作がおかしくなる
                        m_MenuListPlan.UpdateDrawItemList(true);

                        // ボタンのテキストも差し替える
                        m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort));

                        // 初期化しておく
                        m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);

                        // 選択したソートを記憶
                        GameData.InsertLastSortList(sort);
                    }
                    // OKを押した
                    else if (m_SortDialog.GetOK())
                    {
                        // ソートをどうするかの情報を更新した値をMenuListに返す
                        m_Parent.SetButtonEnable(true);

                        m_SortDialog.SetOut();
                        m_PhaseSub = SubPhase.SELECT;
                    }
                    break;

                //==============================================================================
                // リスト消し
                //==============================================================================
                case SubPhase.OUT:
                    if ((Time.realtimeSinceStartup - m_StartTime) > 0.3f)
                    {
                        m_PhaseSub = SubPhase.END;
                    }
                    break;

                //==============================================================================
                // 終了
                //==============================================================================
                case SubPhase.END:
                    // The default successor is the conversion screen, unless Back already preset
                    // m_NextPhase.
                    if (m_Parent.m_NextPhase == Phase.None)
                    {
                        m_Parent.m_NextPhase = Phase.ChangeMain;
                    }
                    // 0件表示以外なら
                    if ( 0 < m_MenuListPlan.GetDataNum() )
                    {
                        // 最後に使ったソートを記憶しておく
                        GameData.SetLastSort(m_MenuListPlan.GetLastSort());

                        // ドール一覧のアイコン/リストの状態を記憶
                        GameData.SetLastIsIconList(m_MenuListPlan.GetIsIconList());
                    }
                    m_IsFinish = true;
                    break;
            }
        }

        //==============================================================================
        /**
         * フェーズアウト
         */
        //==============================================================================
        public override void PhaseOut()
        {
            m_Parent.ListItemOut(m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f);
            m_StartTime = Time.realtimeSinceStartup;
            m_PhaseSub = SubPhase.OUT;
        }

        //==============================================================================
        /**
         * 破棄
         */
        //==============================================================================
        public override void Destroy()
        {
            // 最後に使ったソートを記憶しておく
            if ( 0 < m_MenuListPlan.GetDataNum() )
            {
                GameData.SetLastSort(m_MenuListPlan.GetLastSort());

                // ドール一覧のアイコン/リストの状態を記憶
                GameData.SetLastIsIconList(m_MenuListPlan.GetIsIconList());
            }

            m_MenuListPlan.Destroy();

            GameObject.Destroy(m_Root);
            m_Root = null;

            m_SortDialog.Destroy();
            m_MenuListBtn.Destroy();
        }

        //==============================================================================
        /**
         * リストスイッチボタン.タッチ
         */
        //==============================================================================
        private void ListSwitchBeganProc(MenuSpriteBase sprite)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(1 * 10 + 0, 1 * 10 + 5);
        }

        //==============================================================================
        /**
         * リストスイッチボタン.タッチ終了（タッチキャンセル含む）
         */
        //==============================================================================
        private void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(0 * 10 + 0, 0 * 10 + 5);

            if (m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended)
            {
                m_MenuListBtn.SetSwitchAnim();
                m_MenuListPlan.ListSwitch(false);
            }
        }

        //==============================================================================
        /**
         * ソートボタン.タッチ
         */
        //==============================================================================
        private void ListSortBeganProc(MenuSpriteBase sprite)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(1 * 10 + 0, 1 * 10 + 5);
        }

        //==============================================================================
        /**
         * ソートボタン.タッチ終了（タッチキャンセル含む）
         */
        //==============================================================================
        private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(0 * 10 + 0, 0 * 10 + 5);

            if (m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended)
            {
                m_Parent.SetButtonEnable(false);
                m_SortDialog.SetIn(true);
                m_PhaseSub = SubPhase.SORT;
            }
        }

        //==============================================================================
        /**
         * ドール一覧.選択項目
         */
        //==============================================================================
        private void SelectItemCallback(DrawItem item)
        {
            // SELECTABLE is compared against CAN directly here, unlike the enum check used in the
            // unit list.
            if (item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.CAN)
            {
                // 選択したドールの情報を記憶
                T_user_has_robot_plan planInfo = new T_user_has_robot_plan();
                DrawItem.ConvertDrawItemToArg(item, ref planInfo);
                // Unlike the trail list, the converted row itself is kept as the plan selection,
                // with no manager lookup.
                m_Parent.m_SelectPlanData = planInfo;
                m_MenuListPlan.UpdateDrawItemList(false);

                this.PhaseOut();
            }
        }
    }

    //==============================================================================
    /**
     * 勧誘/強化/覚醒で選択可能かチェックしているトレーラー画面
     */
    //==============================================================================
    public class Phase_ChangeMain : PhaseBase
    {
        //==============================================================================
        // 定数
        //==============================================================================
        private const int PARTS_MAX = 4;
        /// <summary>
        /// Collision names tell which sprite a touch hit: the base icon, the result card, the start
        /// button, and the two result buttons. Update and the touch callbacks compare against
        /// these.
        /// </summary>
        private const string COL_BASE_TRAIL = "col_change_base_trail";   // 当たり判定
        private const string COL_DEV_TRAIL = "col_change_dev_trail";   // 当たり判定
        private const string COL_START = "col_change_start";         // 当たり判定
        private const string COL_DEVELOP_END = "col_change_devend";       // 当たり判定
        private const string COL_DEVELOP_NEXT = "col_change_devnext";      // 当たり判定
        /// <summary>
        /// Also used as the OUT wait after PhaseOut.
        /// </summary>
        private const float FADE_SEC = 0.25f;                               // マスク演出秒数
        /// <summary>
        /// Card edge in the normal view. It grows to 1.1× while pressed, and to RESULT_CARD_SIZE on
        /// the result view.
        /// </summary>
        private const float CARD_SIZE = 310.0f;
        private const float RESULT_CARD_SIZE = 400.0f;
        private const float CARD_XPOS = 0.0f;
        private const float CARD_YPOS = 150.0f;

        //==============================================================================
        // 変数
        //==============================================================================
        public enum SubPhase
        {
            /// <summary>
            /// Update compares m_PhaseSub with m_PhaseSubOld, so a case's init block runs on its
            /// first frame after a switch. CONFIRM, CONNECT_ERROR and NONE have no case: they just
            /// wait for a dialog callback to change m_PhaseSub.
            /// </summary>
            LOAD_MODEL=0,
            IN,
            MAIN,
            CONFIRM,
            DEVELOP,
            RESULT,
            CONNECT,
            CONNECT_ERROR,
            OUT,
            END,
            STATUS_INIT,
            STATUS,
            NONE,
        }

        /// <summary>
        /// Base trail icon. Pressing it scales it to 1.2, and a long press or release opens its
        /// status.
        /// </summary>
        private GameObject m_BaseTrailIcon;
        /// <summary>
        /// Container for the icons and frame that slide in from the left. It also holds _Empty,
        /// which the card follows.
        /// </summary>
        private GameObject m_TrailIcon;
        /// <summary>
        /// Icon of the part to attach. DEVELOP moves it along the effect's card path.
        /// </summary>
        private GameObject m_RoboPartsIcon;
        /// <summary>
        /// Stats preview container that slides in from the right.
        /// </summary>
        private GameObject m_TrailParam;
        /// <summary>
        /// Result panel and buttons, created in RESULT at z -990.
        /// </summary>
        private GameObject m_Result;
        /// <summary>
        /// Start button and message frame.
        /// </summary>
        private GameObject m_OtherObj;
        /// <summary>
        /// Position marker inside m_TrailIcon whose x the card copies during IN.
        /// </summary>
        private GameObject m_EmptyObj;
        private SubPhase m_PhaseSub;
        /// <summary>
        /// Sub-phase seen on the previous Update, used to detect the first frame of a new
        /// sub-phase.
        /// </summary>
        private SubPhase m_PhaseSubOld;

        private MenuSprite m_BtnStart;
        /// <summary>
        /// Conversion recipe for the chosen plan and base trail. It gives the result type, the
        /// cost, and the attach and detach part ids.
        /// </summary>
        private M_robot_convert m_TrailRecipe = null;
        private ColorPlate m_BlackPlate;
        private CardRobo m_TrailCard;
        private float m_StartTime;
        private MenuText m_Message;
        private bool m_Error;

        /// <summary>
        /// Set when none of the part to attach is owned. ErrorCheck then disables the start button.
        /// </summary>
        private bool m_SozaiMissing;
        private string m_BaseTrailId;
        private string m_DevTrailId;
        private string m_DevTrailUserId;
        /// <summary>
        /// Realtime of a pending press on the base icon or result card, or -1 when there is none.
        /// MAIN uses it for long-press and release detection.
        /// </summary>
        private float m_TouchStartTime;
        /// <summary>
        /// Status view, created on the first status request and reused afterwards.
        /// </summary>
        private StatusViewRobo m_RoboData;
        /// <summary>
        /// Which collision started the pending press. It decides whether status shows the base
        /// trail or the result type.
        /// </summary>
        private string m_TouchColName;
        /// <summary>
        /// 0 until the develop sound has played, then 1, so the sound plays once.
        /// </summary>
        private int m_AnimState;
        private GameObject m_AnimObj;
        private MenuSprite m_AnimEff;
        private MenuSprite m_AnimCard;
        /// <summary>
        /// Current card edge while the result card grows.
        /// </summary>
        private float m_AnimCardSize;
        /// <summary>
        /// Sell message built when the start button is confirmed, and shown on top of the result.
        /// </summary>
        private string m_SellStr;

        //==============================================================================
        /**
         * 初期化
         */
        //==============================================================================
        public override void Init(MenuStateTrail_ChangeParts parent)
        {
            m_Parent = parent;
            m_StartTime = -1.0f;
            m_TouchStartTime = -1.0f;

            // The base type is kept as the comparison side of the stats preview.
            m_BaseTrailId = m_Parent.m_SelectTrailData.trail_id;
            // Recipe keyed by the plan's robot_id and the base trail's type id.
            m_TrailRecipe = RobotConvertTable.Get(m_Parent.m_SelectPlanData.robot_id, m_Parent.m_SelectTrailData.trail_id);
            // The recipe's robot_id is the resulting trail type. It is shown on the card and sent
            // with the request.
            m_DevTrailId = m_TrailRecipe.robot_id;
            m_DevTrailUserId = m_Parent.m_SelectTrailData.user_trail_id;

            m_Root = new GameObject("Phase_ChangeMain");
            m_Root.transform.parent = parent.m_Root.transform;
            m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Dimming plate at z -980, hidden until the result. The result container sits at z
            // -990, in front of it.
            m_BlackPlate = ColorPlate.Create(m_Root, "ColorPlate");
            m_BlackPlate.SetPosition(new Vector3(0.0f, 0.0f, -980.0f));
            m_BlackPlate.SetSize(649.0f, 1146.0f);
            m_BlackPlate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.8f));
            m_BlackPlate.SetVisible(false);
            // ドールのアイコン
            if( m_DevTrailId != "-1" )
            {
                //ドール情報
                m_TrailIcon = new GameObject("_TrailIcon");
                // The preview objects in this block exist only when the recipe's result id is not
                // "-1". Later steps use m_TrailIcon, m_TrailParam, m_EmptyObj and m_TrailCard
                // directly, so they depend on this block having run.
                m_TrailIcon.transform.parent = m_Root.transform;
                m_TrailIcon.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                m_TrailParam = new GameObject("_TrailParam");
                m_TrailParam.transform.parent = m_Root.transform;
                m_TrailParam.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                m_EmptyObj = new GameObject("_Empty");
                m_EmptyObj.transform.parent = m_TrailIcon.transform;
                m_EmptyObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                // The card is hidden after being set to the result id. LOAD_MODEL waits for its
                // model to finish loading before anything is shown.
                m_TrailCard = CardRobo.Create(m_Root, "_CardTrail", 10.0f, CARD_YPOS, CARD_SIZE);
                m_TrailCard.transform.localPosition = new Vector3(0.0f, 0.0f, 600.0f);
                // Touch area matching the card's position and size. MAIN polls it as
                // COL_DEV_TRAIL.
                TouchCollisionManager.Instance.CreateCollisionRect( m_Root, COL_DEV_TRAIL, new Vector2( 10.0f, CARD_YPOS ), new Vector2( CARD_SIZE, CARD_SIZE ) );

                MenuSprite devWk = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                devWk.name = "Base";
                devWk.transform.parent = m_TrailIcon.transform;
                // Frame sprite at (-319, 568). DEVELOP subtracts the same offset when mapping
                // animation coordinates.
                devWk.transform.localPosition = new Vector3(-319.0f, 568.0f, 0.0f);
                devWk.ChangeAnime("ssa/Menu/Trail/assets/heika_dev_waku_anime_1_ssa", 1);

                m_TrailCard.SetID(int.Parse(m_DevTrailId));
                m_TrailCard.SetVisible(false);

                string money = m_TrailRecipe.money;
                // Passing the recipe's money selects the preview layout and price. The base type
                // on the comparison side makes every changed stat blink.
                CreateTrailData(m_TrailParam, m_DevTrailId, m_Parent.m_SelectTrailData.user_trail_id, COL_DEV_TRAIL, m_BaseTrailId, int.Parse(money));
            }

            if( null != m_Parent.m_SelectTrailData )
            {
                // ドールのアイコン
                m_BaseTrailIcon = new GameObject("TrailIcon");
                // Parented under m_TrailIcon, so it slides in and hides together with that
                // container.
                m_BaseTrailIcon.transform.parent = m_TrailIcon.transform;
                m_BaseTrailIcon.transform.localPosition = new Vector3( -230.0f, 156.0f, -15.0f );

                DrawIcon.CreateIconTrailBG(m_BaseTrailIcon, false);
                MenuSprite icon = DrawIcon.CreateIconTrail(m_BaseTrailIcon, int.Parse(m_Parent.m_SelectTrailData.trail_id));
                M_robot m = RobotTable.Get(m_Parent.m_SelectTrailData.trail_id);
                DrawIcon.CreateIconFrameSmallGrade(m_BaseTrailIcon, int.Parse(m.rarity), int.Parse(m.attr_id), false, false);

                // A raid attacker marker is drawn only when a main raid entry exists for this
                // trail type.
                T_raid_killer killer = RaidAttackerManager.GetMainRaid(int.Parse(m_Parent.m_SelectTrailData.trail_id), null);
                if (null != killer)
                {
                    DrawIcon.CreateIconRaidAttacker(m_BaseTrailIcon, false, int.Parse(killer.boss_category_id));
                }

                // The base icon shares the start button's touch handlers. The callbacks tell them
                // apart by collision name.
                icon.CreateCollision(COL_BASE_TRAIL);
                icon.m_TouchBeganProc = this.TouchBeganProc_Main;
                icon.m_TouchEndedProc = this.TouchEndedProc_Main;

                ColorPlate plate = ColorPlate.Create(m_BaseTrailIcon, "ColorPlate");
                plate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.8f));
                plate.SetPosition(new Vector3(0.0f, -68.0f, 10.0f));
                plate.SetSize(90.0f, 40.0f);
                plate.SetVisible(true);

                // Number of owned trails of this type (m.id), shown under the icon.
                int ownNum = UserHasTrailKriegerManager.GetTrailOwnNum(m.id);
                MenuText oldTxtNumber = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                oldTxtNumber.name = "Parts_txtHaveStr";
                oldTxtNumber.transform.parent = m_BaseTrailIcon.transform;
                oldTxtNumber.transform.localPosition = new Vector3(0.0f, -75.0f, 5.0f);
                oldTxtNumber.SetAnchor(TextAnchor.MiddleCenter);
                oldTxtNumber.SetCharacterSize(9.0f);
                oldTxtNumber.SetText("所持:" + ownNum);
            }

            // パーツのアイコン
            if (null != m_TrailRecipe)
            {
                m_SozaiMissing = false;
                int partsId = int.Parse(m_TrailRecipe.attach_robot_parts_id);
                // -1 means the recipe attaches no part, so no parts icon is drawn and
                // m_SozaiMissing stays false.
                if (partsId != -1)
                {
                    m_RoboPartsIcon = new GameObject("RoboPartsIcon");
                    m_RoboPartsIcon.transform.parent = m_TrailIcon.transform;
                    m_RoboPartsIcon.transform.localPosition = new Vector3(230.0f, 156.0f, -50.0f);

                    // パーツテーブルから対象のパーツデータを取得
                    M_robot_parts m = RobotPartsTable.Get(partsId);

                    // The true argument picks the parts variant of the icon background.
                    DrawIcon.CreateIconTrailBG(m_RoboPartsIcon, true);
                    DrawIcon.CreateIconParts(m_RoboPartsIcon, partsId);

                    ColorPlate plate = ColorPlate.Create(m_RoboPartsIcon, "ColorPlate");
                    plate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.8f));
                    plate.SetPosition(new Vector3(0.0f, -68.0f, 10.0f));
                    plate.SetSize(90.0f, 40.0f);
                    plate.SetVisible(true);

                    MenuSprite typeIcon = DrawIcon.CreateIconPartsType(m_RoboPartsIcon, RobotPartsTable.GetPartsType(m), RobotPartsTable.GetArmyType(m), false);

                    MenuSprite frameIcon = DrawIcon.CreateIconFrameSmallGrade( m_RoboPartsIcon, int.Parse( m.rarity ), int.Parse( m.attr_id ), false, false );

                    MenuText oldTxtStr = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                    oldTxtStr.name = "Parts_txtHaveStr";
                    oldTxtStr.transform.parent = m_RoboPartsIcon.transform;
                    oldTxtStr.SetAnchor( TextAnchor.MiddleRight );
                    oldTxtStr.SetCharacterSize(9.0f);
                    oldTxtStr.SetText("所持:");

                    MenuTextFade oldTxtNum = MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
                    oldTxtNum.name = "Parts_txtHaveNum";
                    oldTxtNum.transform.parent = m_RoboPartsIcon.transform;
                    oldTxtNum.SetAnchor(TextAnchor.MiddleLeft);
                    oldTxtNum.SetCharacterSize(9);
                    oldTxtNum.SetInterval(0.5f);
                    oldTxtNum.SetLoopType( MenuTextFade.Loop.Loop );
                    int ownNum = UserHasPartsManager.GetPartsOwnNum(partsId);
                    oldTxtNum.SetText( ownNum.ToString() );
                    // 足りない場合は赤く表示
                    if (ownNum == 0)
                    {
                        // With none owned, the count fades between red and dark red, and both
                        // icons stop on frames offset by 36 and 16 from their current ones.
                        // m_SozaiMissing then makes ErrorCheck disable the start button.
                        oldTxtNum.SetFadeEnable( true );
                        oldTxtNum.SetFadeColor( 0, Color.red );
                        oldTxtNum.SetFadeColor( 1, GameDefine.COLOR_DARK_RED );
                        frameIcon.Stop((int)frameIcon.GetFrame() + 36);
                        typeIcon.Stop((int)typeIcon.GetFrame() + 16);

                        m_SozaiMissing = true;
                    }
                    else
                    {
                        oldTxtNum.SetFadeEnable(false);
                        oldTxtNum.SetFadeColor( 0, Color.white );
                    }

                    // Label and number move left by 3 for each extra digit: under 10 at 19/21,
                    // under 100 at 16/18, otherwise 13/15.
                    if( ownNum < 10 )
                    {
                        oldTxtStr.transform.localPosition = new Vector3(19.0f, -75.0f, -5.0f);
                        oldTxtNum.transform.localPosition = new Vector3(21.0f, -75.0f, -5.0f);
                    }
                    else if( ownNum < 100 )
                    {
                        oldTxtStr.transform.localPosition = new Vector3(16.0f, -75.0f, -5.0f);
                        oldTxtNum.transform.localPosition = new Vector3(18.0f, -75.0f, -5.0f);
                    }
                    else
                    {
                        oldTxtStr.transform.localPosition = new Vector3(13.0f, -75.0f, -5.0f);
                        oldTxtNum.transform.localPosition = new Vector3(15.0f, -75.0f, -5.0f);
                    }
                }
            }

            // 他のUI
            m_OtherObj = new GameObject("_Other");
            m_OtherObj.transform.parent = m_Root.transform;
            m_OtherObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

            // Start button at y -425. Its touches arrive as COL_START in TouchBeganProc_Main and
            // TouchEndedProc_Main.
            m_BtnStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            m_BtnStart.transform.parent = m_OtherObj.transform;
            m_BtnStart.transform.localPosition = new Vector3(0.0f, -425.0f, 0.0f);
            m_BtnStart.SetPlayAtStart(false);
            m_BtnStart.ChangeAnime("ssa/Dialog/assets/cmn_button_kaizou_ssa", 1); //強化ボタン
            m_BtnStart.CreateCollision(COL_START, "cmn_button");
            m_BtnStart.m_TouchBeganProc = this.TouchBeganProc_Main;
            m_BtnStart.m_TouchEndedProc = this.TouchEndedProc_Main;
            m_BtnStart.Stop(0);

            MenuSprite ms = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            ms.name = "MessageFrame";
            ms.transform.parent = m_OtherObj.transform;
            ms.transform.localPosition = new Vector3(0.0f, -355.0f, -5.0f);
            ms.SetPlayAtStart(false);
            ms.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);
            ms.Stop(0);

            m_Message = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_Message.transform.parent = m_OtherObj.transform;
            m_Message.transform.localPosition = new Vector3(0.0f, -355.0f, -10.0f);
            m_Message.SetAnchor(TextAnchor.MiddleCenter);
            m_Message.SetAlignment(TextAlignment.Center);

            // ErrorCheck must run before UpdateBtnState, because UpdateBtnState reads m_Error to
            // set the start button's frame and collision.
            ErrorCheck();
            UpdateBtnState();

            // Everything stays hidden until LOAD_MODEL sees the card loaded.
            m_TrailCard.SetVisible(false);
            m_TrailIcon.gameObject.SetActive(false);
            m_TrailParam.gameObject.SetActive(false);
            m_OtherObj.gameObject.SetActive(false);
            m_PhaseSub = SubPhase.LOAD_MODEL;
        }

        //==============================================================================
        /**
         * 更新
         */
        //==============================================================================
        public override void Update()
        {
            // init is true on the first Update after m_PhaseSub takes a new value, whether Update
            // itself, a dialog callback or PhaseOut changed it.
            bool init = false;
            if (m_PhaseSub != m_PhaseSubOld)
            {
                init = true;
            }
            m_PhaseSubOld = m_PhaseSub;

            switch (m_PhaseSub)
            {
                case SubPhase.LOAD_MODEL:
                    // On entry, buttons are locked and the loading indicator is shown while the
                    // card model loads.
                    if( init )
                    {
                        m_Parent.SetButtonEnable(false);
                        m_Parent.m_ParentScene.SetActiveLoading( true );
                    }
                    else
                    {
                        // Polls each frame. Nothing is shown until the card reports loaded.
                        if( m_TrailCard.IsLoaded() )
                        {
                            m_Parent.m_ParentScene.SetActiveLoading( false );
                            // A failed load offers Retry instead of continuing.
                            if( m_TrailCard.IsResourceError() )
                            {
                                m_PhaseSub = SubPhase.CONNECT_ERROR;
                                m_Parent.m_ParentScene.MessageDialogUseBG();
                                m_Parent.m_ParentScene.DispMessageDialog(
                                    StringTable.Instance.GetText("dialog_text_resource_error"),
                                    MenuMessageDialog.Type.Retry,
                                    delegate(bool isYes) {
                                        // Retry reloads the card and returns to LOAD_MODEL.
                                        // Because the previous sub-phase was CONNECT_ERROR, the
                                        // lock and loading indicator run again.
                                        m_TrailCard.Reload();
                                        m_PhaseSub = SubPhase.LOAD_MODEL;
                                    }
                                );
                            }
                            else
                            {
                                // The icons slide in from the left, the stats from the right and
                                // the other UI from the left. IN measures its 0.35 s from here.
                                m_PhaseSub = SubPhase.IN;
                                m_TrailIcon.gameObject.SetActive(true);
                                m_TrailParam.gameObject.SetActive(true);
                                m_OtherObj.gameObject.SetActive( true );
                                m_Parent.ListItemIn(m_TrailIcon, 1, MenuStateBase.DIR.LEFT, 0.00f);
                                m_Parent.ListItemIn(m_TrailParam, 1, MenuStateBase.DIR.RIGHT, 0.00f);
                                m_Parent.ListItemIn(m_OtherObj, 1, MenuStateBase.DIR.LEFT, 0.00f);
                                m_StartTime = Time.realtimeSinceStartup;
                            }
                        }
                    }
                    break;

                case SubPhase.IN:
                    if( init )
                    {
                        // The card becomes visible at the start of IN and tracks _Empty's world x
                        // until the slide ends.
                        m_TrailCard.SetVisible(true);
                    }
                    // After 0.35 s the card is snapped into place by MAIN's init.
                    if (((Time.realtimeSinceStartup - m_StartTime) > 0.35f))
                    {
                        m_PhaseSub = SubPhase.MAIN;
                    }
                    else
                    {
                        // ドールの位置に１フレ遅らせて合わせる
                        Vector3 pos = m_EmptyObj.transform.position;
                        m_TrailCard.SetPosition( pos.x, CARD_YPOS );
                    }
                    break;

                case SubPhase.MAIN:
                    // Runs on every entry to MAIN: from IN, from STATUS, after a No at the confirm
                    // dialog, and after a failed request. It restores the card's size and position
                    // and unlocks the buttons.
                    if( init )
                    {
                        m_TrailCard.SetSize(CARD_SIZE);
                        m_TrailCard.SetPosition(0, CARD_YPOS);
                        m_Parent.SetButtonEnable(true);
                    }

                    bool isTouch = false;

                    TouchCollisionManager colMan = TouchCollisionManager.Instance;
                    // A pending press whose two collisions both report state 0 has been dropped.
                    // The highlights are reset and the press is cancelled.
                    if (m_TouchStartTime != -1.0f &&
                        colMan.GetCollisionState(COL_BASE_TRAIL) == 0 &&
                        colMan.GetCollisionState(COL_DEV_TRAIL) == 0
                    )
                    {
                        m_BaseTrailIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        m_TrailCard.SetSize(CARD_SIZE);
                        m_TouchStartTime = -1.0f;
                    }

                    // Pressing the card records the touch and enlarges it by 10%, from 310 to 341.
                    if (colMan.GetCollisionState(COL_DEV_TRAIL) == TouchScreen.TouchState.Began)
                    {
                        m_TouchColName = COL_DEV_TRAIL;
                        m_TouchStartTime = Time.realtimeSinceStartup;
                        m_TrailCard.SetSize(CARD_SIZE*1.1f);
                    }

                    // 長押し時間
                    if( m_TouchStartTime != -1.0f && (Time.realtimeSinceStartup - m_TouchStartTime) > 1.0f )
                    {
                        // Holding longer than 1 s opens status before release. Otherwise, a
                        // release on the card or the base icon while a press is pending opens it.
                        m_BaseTrailIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        m_TrailCard.SetSize(CARD_SIZE);
                        isTouch = true;
                    }
                    else if (m_TouchStartTime != -1.0f &&
                        ( colMan.GetCollisionState(COL_DEV_TRAIL) == TouchScreen.TouchState.Ended || colMan.GetCollisionState( COL_BASE_TRAIL ) == TouchScreen.TouchState.Ended )
                    )
                    {
                        if (m_TouchStartTime != -1.0f)
                        {
                            m_BaseTrailIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                            m_TrailCard.SetSize(CARD_SIZE);
                            isTouch = true;
                        }
                    }

                    // Opening status plays the decide sound, cancels the press, fades to black
                    // over 0.1 s and disables the circle menu. STATUS_INIT then waits for the
                    // fade.
                    if (isTouch)
                    {
                        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
                        m_TouchStartTime = -1.0f;
                        m_PhaseSub = SubPhase.STATUS_INIT;
                        m_Parent.m_ParentScene.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
                        m_Parent.m_ParentScene.FullFadeOut(0.1f);
                        CircleMenu.Instance.SetEnable(false);
                    }
                    break;

                // The request is sent once on entry. The sub-phase stays CONNECT until the
                // response callback moves it.
                case SubPhase.CONNECT:
                    if( init )
                    {
                        m_Parent.SetButtonEnable(false);
                        m_Parent.m_ParentScene.SetActiveConnecting(true);

                        // Finds an owned parts record for the recipe's attach part. Its
                        // user_has_robot_parts_id is sent together with the result type and the
                        // base trail's user id.
                        T_user_has_robot_parts partsInfo = UserHasPartsManager.GetFromPartsId(int.Parse(m_TrailRecipe.attach_robot_parts_id));

                        Dictionary<string, string> arg = new Dictionary<string, string>();
                        arg.Add("robot_id", m_DevTrailId);
                        arg.Add("user_has_robot_id", m_Parent.m_SelectTrailData.user_trail_id);
                        arg.Add("user_has_robot_parts_id", partsInfo.user_has_robot_parts_id);
                        new ConnectRobotConvert(m_Parent.m_ParentScene, arg, delegate(ConnectBase connect, ResponseData response)
                        {
                            m_Parent.m_ParentScene.SetActiveConnecting(false);
                            // Success starts the develop animation.
                            if (response.result)
                            {
                                Debug.Log("ConnectRobotConvert Complete !");
                                m_PhaseSub = SubPhase.DEVELOP;
                            }
                            else
                            {
                                // Failure shows the server's error text. Closing it returns to
                                // MAIN, whose init unlocks the buttons again.
                                m_PhaseSub = SubPhase.CONNECT_ERROR;
                                m_Parent.m_ParentScene.MessageDialogUseBG();
                                m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
                                m_Parent.m_ParentScene.DispMessageDialog(
                                    response.error,
                                    MenuMessageDialog.Type.Ok,
                                    delegate(bool isYes)
                                    {
                                        // エラー時にはメイン状態に戻す
                                        m_PhaseSub = SubPhase.MAIN;
                                    }
                                );
                            }
                        });
                    }
                    break;

                case SubPhase.DEVELOP:
                    if( init )
                    {
                        // Buttons stay locked through the animation and into RESULT, until a
                        // result button is pressed.
                        m_Parent.SetButtonEnable(false);

                        m_AnimState = 0;

                        m_AnimObj = new GameObject("Anim");
                        m_AnimObj.transform.parent = m_Root.transform;
                        m_AnimObj.transform.localPosition = new Vector3( 0.0f, 0.0f, -60.0f );
                        m_AnimEff = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        m_AnimEff.transform.parent = m_AnimObj.transform;
                        m_AnimEff.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
                        m_AnimEff.ChangeAnime("ssa/Menu/Trail/assets/kaizou_eff_anime_1_ssa", 1);
                        m_AnimCard = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        m_AnimCard.transform.parent = m_AnimObj.transform;
                        m_AnimCard.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
                        m_AnimCard.ChangeAnime("ssa/Menu/Trail/assets/kaizou_parts_card_anime_1_ssa", 1);

                        // The effect and the parts icon both move to the layer named Top.
                        MenuSceneBase.SetLayer(m_AnimObj, LayerMask.NameToLayer("Top"), true);
                        MenuSceneBase.SetLayer(m_RoboPartsIcon, LayerMask.NameToLayer("Top"), true);
                    }

                    // When the effect animation stops, its objects are destroyed and the dimming
                    // plate fades from alpha 0 to 0.8 over 0.2 s. The card growth starts from
                    // CARD_SIZE.
                    if( !m_AnimEff.IsAnimPlaying() )
                    {
                        m_PhaseSub = SubPhase.RESULT;
                        // 展開済みのエフェクトは消す
                        GameObject.Destroy(m_AnimObj);
                        m_AnimObj = null;
                        m_BlackPlate.SetVisible(true);
                        m_BlackPlate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                        iTween.ColorTo(m_BlackPlate.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.8f), 0.2f );
                        m_AnimCardSize = CARD_SIZE;
                    }
                    else
                    {
                        if( m_AnimState == 0 )
                        {
                            // The develop sound plays once, when the effect reaches frame 50.
                            if( 50.0f <= m_AnimEff.GetFrame() )
                            {
                                SoundPlayer.PlaySE(Sound.SE.SE045_MN_DEV2);
                                m_AnimState++;
                            }
                        }

                        // The parts icon follows the "dummy_card" part of the card animation frame
                        // by frame.
                        SsPartRes res = m_AnimCard.GetPartsRes("dummy_card");
                        int frame = (int)m_AnimCard.GetFrame();
                        float x = res.PosX(frame);
                        float y = res.PosY(frame);
                        bool hide = res.Hide(frame);

                        // Maps animation coordinates (y pointing down) to root-local ones using
                        // the (-319, 568) offset. Example: animation point (319, 568) lands at (0,
                        // 0), and (419, 468) lands at (100, 100).
                        x -= 319.0f;
                        y = -y + 568.0f;
                        // The icon is hidden on frames where the animation hides that part.
                        m_RoboPartsIcon.SetActive(!hide);
                        m_RoboPartsIcon.transform.localPosition = new Vector3(x, y, -600.0f);
                    }
                    break;

                // The result panel is built once on entry. After that, each frame only grows the
                // card.
                case SubPhase.RESULT:
                    // 一度だけ生成
                    if( init )
                    {
                        m_BlackPlate.SetVisible(true);

                        // リザルトパーツ生成
                        m_Result = new GameObject("_Result");
                        m_Result.transform.parent = m_Root.transform;
                        m_Result.transform.localPosition = new Vector3( 0.0f, 0.0f, -990.0f );
                        // The card shows the result type while the dimming plate stays visible
                        // behind the result container.
                        m_TrailCard.SetID(int.Parse(m_DevTrailId));
                        m_TrailCard.SetVisible(true);
                        // Without a money argument the result layout is used, shifted down 34.
                        // Passing the result id as both ids makes the two rows equal, so nothing
                        // blinks.
                        CreateTrailData(m_Result, m_DevTrailId, m_Parent.m_SelectTrailData.user_trail_id, null, m_DevTrailId);

                        MenuSprite ms = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        ms.name = "Frame";
                        ms.transform.parent = m_Result.transform;
                        ms.transform.localPosition = new Vector3(0.0f, -390.0f, 0.0f);
                        ms.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);

                        MenuText mt = MenuSceneBase.InstantiateMenuText(ms.gameObject).GetComponent<MenuText>();
                        mt.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
                        mt.SetAnchor(TextAnchor.MiddleCenter);
                        mt.SetAlignment(TextAlignment.Center);
                        mt.SetText(StringTable.Instance.GetText("menu_changeparts_continue"));

                        MenuSprite btn;
                        btn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        btn.transform.parent = m_Result.transform;
                        btn.transform.localPosition = new Vector3(-200.0f, -465.0f, 0.0f);
                        btn.SetPlayAtStart(false);
                        btn.ChangeAnime("ssa/Dialog/assets/cmn_button_exit_ssa", 1); //終了ボタン
                        btn.Stop(0);
                        btn.CreateCollision(COL_DEVELOP_END, "cmn_button");
                        btn.m_TouchBeganProc = this.TouchBeganProc_Result;
                        btn.m_TouchEndedProc = this.TouchEndedProc_Result;

                        btn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                        btn.transform.parent = m_Result.transform;
                        btn.transform.localPosition = new Vector3(200.0f, -465.0f, 0.0f);
                        btn.SetPlayAtStart(false);
                        btn.ChangeAnime("ssa/Dialog/assets/cmn_button_continue_ssa", 1); //続けるボタン
                        btn.Stop(0);
                        btn.CreateCollision(COL_DEVELOP_NEXT, "cmn_button");
                        btn.m_TouchBeganProc = this.TouchBeganProc_Result;
                        btn.m_TouchEndedProc = this.TouchEndedProc_Result;

                        // The sell message built at confirm time is shown over the result. The
                        // result buttons ignore touches until it is closed.
                        m_Parent.m_ParentScene.MessageDialogUseBG();
                        m_Parent.m_ParentScene.DispMessageDialog(
                            m_SellStr,
                            MenuMessageDialog.Type.Ok,
                            delegate(bool isYes)
                            {
                                // 特になし
                            }
                        );

                        // D-合成：開発
                        LogManager.AddLog( LogFormat.ResultsPointId( "89", string.Empty ) );
                    }

                    // The card grows by 20 each frame from 310 and is clamped at 400: 330, 350,
                    // 370, 390, then 410 clamped to 400.
                    if( m_AnimCardSize < RESULT_CARD_SIZE )
                    {
                        m_AnimCardSize += 20.0f;
                        if( m_AnimCardSize >= RESULT_CARD_SIZE )
                        {
                            m_AnimCardSize = RESULT_CARD_SIZE;
                        }
                        m_TrailCard.SetSize( m_AnimCardSize );
                    }
                    break;

                // Waits for the black fade to finish before building the status view behind it.
                case SubPhase.STATUS_INIT:
                    // フェードが完了するのを待っている
                    if (m_Parent.m_ParentScene.IsMenuFade())
                    {
                        break;
                    }

                    // The view is created on the first request and reused by later long presses.
                    if (null == m_RoboData)
                    {
                        // ステータスを表示
                        m_RoboData = StatusViewRobo.Create(m_Parent.m_ParentScene, m_Root, "RoboStatus", true);
                    }
                    string id = string.Empty;
                    string level = "1";
                    string ownid = "-1";
                    // The base icon shows the owned trail with its level and owned id. The card
                    // shows the result type at the base trail's level, with owned id "-1".
                    if( m_TouchColName == COL_BASE_TRAIL )
                    {
                        // Parsing and reformatting normalises the text, for example "007" becomes
                        // "7".
                        id = int.Parse(m_Parent.m_SelectTrailData.trail_id).ToString();
                        level = int.Parse(m_Parent.m_SelectTrailData.trail_level).ToString();
                        ownid = m_Parent.m_SelectTrailData.user_trail_id;
                    }
                    else
                    {
                        id = m_DevTrailId;
                        level = m_Parent.m_SelectTrailData.trail_level;
                    }
                    m_RoboData.SetView( id, level, ownid );

                    m_RoboData.In();

                    // The preview UI is hidden while status is shown, and buttons stay locked.
                    if( null != m_TrailIcon )
                    {
                        m_TrailIcon.SetActive(false);
                    }
                    if( null != m_OtherObj )
                    {
                        m_OtherObj.SetActive(false);
                    }

                    m_TrailCard.SetVisible(false);
                    m_Parent.SetButtonEnable(false);
                    m_PhaseSub = SubPhase.STATUS;
                    break;

                case SubPhase.STATUS:
                    // When the status view closes, the preview is restored, the screen fades back
                    // in and MAIN's init unlocks the buttons.
                    if (m_RoboData.IsFinished())
                    {
                        m_TrailCard.SetSize(CARD_SIZE);
                        m_PhaseSub = SubPhase.MAIN;
                        m_Parent.m_ParentScene.FullFadeIn(0.1f);
                        if( null != m_TrailIcon )
                        {
                            m_TrailIcon.SetActive(true);
                        }
                        if( null != m_OtherObj )
                        {
                            m_OtherObj.SetActive(true);
                        }
                        m_TrailCard.SetVisible(true);
                    }
                    break;

                case SubPhase.OUT:
                    // Waits FADE_SEC (0.25 s) after PhaseOut, then moves to END.
                    if ((Time.realtimeSinceStartup - m_StartTime) > FADE_SEC)
                    {
                        m_PhaseSub = SubPhase.END;
                    }
                    break;

                case SubPhase.END:
                    // The default successor is this same screen. Back and both result buttons
                    // preset m_NextPhase before PhaseOut, so the preset value normally wins.
                    if (m_Parent.m_NextPhase == Phase.None)
                    {
                        m_Parent.m_NextPhase = Phase.ChangeMain;
                    }
                    m_IsFinish = true;
                    break;
            }
        }

        //==============================================================================
        /**
         * フェーズアウト
         */
        //==============================================================================
        public override void PhaseOut()
        {
            // The card and dimming plate are hidden at once. The three containers slide out in the
            // opposite directions to their entry, and the result panel is hidden.
            m_TrailCard.SetVisible(false);
            m_BlackPlate.SetVisible(false);
            m_Parent.ListItemOut(m_TrailIcon, 1, MenuStateBase.DIR.RIGHT, 0.00f);
            m_Parent.ListItemOut(m_TrailParam, 1, MenuStateBase.DIR.LEFT, 0.00f);
            m_Parent.ListItemOut(m_OtherObj, 1, MenuStateBase.DIR.RIGHT, 0.00f);
            if (null != m_Result)
            {
                // リザルトパーツがあれば一緒に消す
                m_Result.SetActive(false);
            }
            m_StartTime = Time.realtimeSinceStartup;
            m_PhaseSub = SubPhase.OUT;
        }

        //==============================================================================
        /**
         * 破棄
         */
        //==============================================================================
        public override void Destroy()
        {
            // Destroying m_Root also removes the result panel, the status view and any animation
            // objects, since all of them were created under it.
            GameObject.Destroy(m_Root);
            m_Root = null;
        }

        /// <summary>
        /// Handles touches on the start button and the base icon. It acts only in MAIN, so touches
        /// during loading, dialogs or animations are ignored.
        /// </summary>
        private void TouchBeganProc_Main(MenuSpriteBase sprite)
        {
            if (m_PhaseSub != SubPhase.MAIN)
            {
                return;
            }

            string col = sprite.GetCollisionName();

            switch (col)
            {
                // Start button pressed: plays frames 10–14.
                case (COL_START):           // 強化開始ボタン
                    MenuSprite button = sprite.GetComponent<MenuSprite>();
                    button.Play(10, 14);
                    break;

                // Pressing the base icon starts the long-press timer that MAIN's Update watches,
                // and enlarges the icon to 1.2.
                case (COL_BASE_TRAIL):      // 素材ドールアイコン
                    m_TouchColName = COL_BASE_TRAIL;
                    m_TouchStartTime = Time.realtimeSinceStartup;
                    m_BaseTrailIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                    break;
            }
        }

        private void TouchEndedProc_Main(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            // Clears the pending press before the phase check, so every release on these sprites
            // cancels the long-press timer.
            m_TouchStartTime = -1.0f;

            if (m_PhaseSub != SubPhase.MAIN)
            {
                return;
            }

            string col = sprite.GetCollisionName();

            switch (col)
            {
                case (COL_START):           // 開発開始ボタン
                    MenuSprite button = sprite.GetComponent<MenuSprite>();
                    // Release animation for the start button.
                    button.Play(-1, 19);
                    break;

                case (COL_BASE_TRAIL):      // 素材ドールアイコン
                    m_BaseTrailIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    break;
            }
            // Cancelled touches stop here, after the visuals have been reset.
            if (state != TouchScreen.TouchState.Ended)
            {
                return;
            }

            if (col == COL_START)           // 開発開始ボタン
            {
                // The confirm text is formatted with the detach part's name and its sell_money,
                // written with digit separators.
                string confirmText = StringTable.Instance.GetText("dialog_text_develop_confirm");
                string sellparts = string.Empty;
                M_robot_parts m = RobotPartsTable.Get(m_TrailRecipe.detach_robot_parts_id);
                sellparts = StringTable.Instance.GetText(m.name_text_id);
                confirmText = string.Format(confirmText, sellparts, UtilityFunc.ToStringSeparate( m.sell_money ));

                // The same part name and amount fill the message shown later on the result view.
                m_SellStr = StringTable.Instance.GetText("menu_changeparts_sell_parts");
                m_SellStr = string.Format(m_SellStr, sellparts, UtilityFunc.ToStringSeparate(m.sell_money));

                // CONFIRM has no Update case. The dialog's callback moves on to CONNECT, or back
                // to MAIN.
                m_PhaseSub = SubPhase.CONFIRM;
                m_Parent.m_ParentScene.MessageDialogUseBG();
                m_Parent.m_ParentScene.DispMessageDialogMideum(
                    confirmText,
                    MenuMessageDialog.Type.YesNo,
                    delegate(bool isYes)
                    {
                        // Yes starts the server request on the next Update. No returns to MAIN.
                        if (isYes)
                        {
                            m_PhaseSub = SubPhase.CONNECT;

                            // D-合成：開発
                            LogManager.AddLog( LogFormat.ResultsPointId( "88", string.Empty ) );
                        }
                        else
                        {
                            m_PhaseSub = SubPhase.MAIN;
                        }
                    }
                );
            }
            // Every completed touch on the start button or the base icon in MAIN plays the decide
            // sound.
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
        }

        /// <summary>
        /// Handles the two result buttons. It acts only in RESULT and only after the sell message
        /// dialog has been closed.
        /// </summary>
        private void TouchBeganProc_Result(MenuSpriteBase sprite)
        {
            if (m_PhaseSub != SubPhase.RESULT)
            {
                return;
            }

            // Touches are ignored while any message dialog is shown.
            if (m_Parent.m_ParentScene.IsDispMessageDialog())
            {
                return;
            }

            MenuSprite button = sprite.GetComponent<MenuSprite>();
            button.Play(10, 15);
        }

        /// <summary>
        /// Same guards as the touch start, so a release during the sell dialog neither animates nor
        /// acts.
        /// </summary>
        private void TouchEndedProc_Result(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            if (m_PhaseSub != SubPhase.RESULT)
            {
                return;
            }

            if (m_Parent.m_ParentScene.IsDispMessageDialog())
            {
                return;
            }

            MenuSprite button = sprite.GetComponent<MenuSprite>();
            button.Play(-1, 19);

            // A cancelled touch only plays the release animation.
            if (state != TouchScreen.TouchState.Ended)
            {
                return;
            }

            string col = sprite.GetCollisionName();

            // End: Phase.End as the next phase makes the owner skip Out after this exit and go
            // straight to End. End then requests the Unit state.
            if( col == COL_DEVELOP_END )            // 開発を終了ボタン
            {
                m_Parent.m_NextState = MenuSceneMain.MenuState.Unit;
                m_Parent.m_NextPhase = Phase.End;
                this.PhaseOut();
                // D-合成：終了
                LogManager.AddLog( LogFormat.ResultsPointId( "90", string.Empty ) );
            }
            else if( col == COL_DEVELOP_NEXT )      // 開発を続けるボタン
            {
                // Continue: returns to the trail list, which scrolls to the same base trail
                // because m_SelectTrailData is still set.
                m_Parent.m_NextPhase = Phase.SelectTrail;
                this.PhaseOut();
                // D-合成：継続
                LogManager.AddLog( LogFormat.ResultsPointId( "91", string.Empty ) );
            }
            // Any completed touch here hides the card and unlocks the buttons, while PhaseOut runs
            // the exit.
            m_TrailCard.SetVisible(false);
            m_Parent.SetButtonEnable(true);
            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
        }

        /// <summary>
        /// Builds the stats panel for trail type trailId, using the level, skill and chips of the
        /// owned record ownId. Each value is compared with type trailIdBase at the same level. With
        /// money set, the preview layout and price are used; otherwise the result layout is used.
        /// </summary>
        private void CreateTrailData(GameObject root, string trailId, string ownId, string colname, string trailIdBase, int money=-1)
        {
            T_user_has_robot userData = UserHasTrailKriegerManager.Get(ownId);
            // With no owned record for ownId, no panel is built at all.
            if (null == userData)
            {
                return;
            }
            string level = userData.trail_level;
            M_robot robotData = RobotTable.Get(trailId);
            M_robot_param robotParam = RobotParamTable.Get(trailId, level);
            // Both parameter rows use the owned trail's level, so only the type differs between
            // them.
            M_robot_param robotParamBase = RobotParamTable.Get(trailIdBase, level);

            GameObject status = new GameObject("_Status");
            status.transform.parent = root.transform;
            status.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

            float yAdd = 0.0f;

            MenuSprite ss = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            ss.name = "StatusBase";
            ss.transform.parent = status.transform;
            ss.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;

            // A money value of -1 marks the result view. It shifts every text down by yAdd and
            // shows a stopped frame of the result background.
            if (money != -1)
            {
                ss.ChangeAnime("ssa/Menu/Trail/assets/kaihatu_status_anime_1_ssa", 1);
            }
            else
            {
                // リザルトの変更が出るまではいったん入れ替え
                yAdd = 34.0f;
                ss.SetPlayAtStart(false);
                ss.ChangeAnime("ssa/Menu/Trail/assets/result_kaihatu_anime_1_ssa", 1);
                ss.Stop(1);
            }

            /*ステータス*/
            MenuText txt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            txt.transform.parent = status.transform;
            txt.transform.localPosition = new Vector3(-115.0f, -190.0f - yAdd, -10.0f);      // スキル名
            txt.SetColor(Color.white);
            txt.SetCharacterSize(10);
            MenuText txtC = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            txtC.transform.parent = status.transform;
            txtC.transform.localPosition = new Vector3(-54.0f, -244.0f - yAdd, -10.0f);     // スキルクールタイム
            txtC.SetAnchor(TextAnchor.MiddleCenter);
            txtC.SetAlignment(TextAlignment.Center);
            txtC.SetColor(Color.white);
            txtC.SetCharacterSize(10);

            // An empty or "-1" skill id shows "no skill" and an empty cooldown.
            if (robotData.skill_id == string.Empty || robotData.skill_id == "-1")
            {
                txt.SetText("スキルなし");
                txtC.SetText( string.Empty );
            }
            else
            {
                M_skill skillData = TrailSkillTable.Get(robotData.skill_id);
                // The skill name depends on the owned skill level. The cooldown comes from the
                // owned record with its chips applied.
                txt.SetText( TrailSkillTable.GetSkillName(skillData, int.Parse(userData.skill_level)) );
                txtC.SetText(TrailSkillTable.GetSkillTimerName(UserHasTrailKriegerManager.GetSkillTimerWithChip(userData).ToString()));
            }
            string maxLevel = UserHasTrailKriegerManager.GetMaxLevel( userData ).ToString();            // Lv最大値

            // Chip bonuses come from the owned record and are added to both rows, so any
            // difference comes only from the type tables.
            float chipLifeVal = UserHasTrailKriegerManager.GetChipUpValue(userData, UserHasChipManager.ChipUpValue.LIFE);
            float chipAttackVal = UserHasTrailKriegerManager.GetChipUpValue(userData, UserHasChipManager.ChipUpValue.ATTACK);
            float chipSpeedVal = UserHasTrailKriegerManager.GetChipUpValue(userData, UserHasChipManager.ChipUpValue.SPEED );

            float vital = float.Parse(robotParam.vitality) + chipLifeVal;
            float attack = float.Parse(robotParam.attack) + chipAttackVal;
            float mobility = float.Parse(robotParam.mobility) + chipSpeedVal;

            string[] statusText = new string[] {
                    level + "/" + maxLevel,         // Lv
                    vital.ToString(),               // 体力
                    attack.ToString(),              // 攻撃力
                    mobility.ToString(),            // 機動力
                };

            vital = float.Parse(robotParamBase.vitality) + chipLifeVal;
            attack = float.Parse(robotParamBase.attack) + chipAttackVal;
            mobility = float.Parse(robotParamBase.mobility) + chipSpeedVal;

            string[] statusTextBase = new string[] {
                    level + "/" + maxLevel,         // Lv
                    vital.ToString(),               // 体力
                    attack.ToString(),              // 攻撃力
                    mobility.ToString(),            // 機動力
                };
            for (int i = 0; i < 4; ++i)
            {
                MenuTextBlink bk = MenuSceneBase.InstantiateMenuTextBlink().GetComponent<MenuTextBlink>();
                bk.transform.parent = status.transform;
                // Two-column grid: x = -66 + 220 × (i % 2) and y = -133 - 37 × (i / 2). Level sits
                // at (-66, -133), vitality at (154, -133), attack at (-66, -170) and mobility at
                // (154, -170), all shifted down by yAdd.
                bk.transform.localPosition = new Vector3(-66 + (220 * (i % 2)), -133 - (37 * (i / 2)) - yAdd, -10.0f);       // Lv表示、体力、攻撃力、機動力
                bk.SetAnchor(TextAnchor.MiddleCenter);
                bk.SetAlignment(TextAlignment.Center);
                bk.SetText(statusTextBase[i]);
                // Shows the base value and alternates with the new value. Blinking is enabled only
                // when the two texts differ, so the level entry, which is identical in both rows,
                // never blinks.
                bk.SetTextBlink(statusText[i], true);
                bk.SetColor(Color.white);
                bk.SetCharacterSize(10);
                bk.SetBlinkEnable(statusText[i] != statusTextBase[i]);

                // Stat entries get a blink colour: blue when the new value is higher, red when
                // lower, none when equal. Example: base attack 120 and new 150 blink blue.
                if (i > 0)
                {
                    int baseParam = int.Parse(statusTextBase[i]);
                    int newParam = int.Parse(statusText[i]);
                    if (baseParam < newParam)
                    {
                        bk.SetColorBlink(new Color(0.1f, 0.4f, 1.0f), true);
                    }
                    else if (baseParam > newParam)
                    {
                        bk.SetColorBlink(Color.red, true);
                    }
                }
            }

            // 販売価格
            if (money != -1)
            {
                // The price row appears only in the preview, showing the recipe's money with digit
                // separators.
                MenuText priceTxt = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                priceTxt.transform.parent = status.transform;
                priceTxt.transform.localPosition = new Vector3(190.0f, -295.0f - yAdd, -10.0f);
                priceTxt.SetAnchor(TextAnchor.MiddleCenter);
                priceTxt.SetAlignment(TextAlignment.Center);
                priceTxt.SetText(UtilityFunc.ToStringSeparate(money));
                priceTxt.SetColor(Color.white);
                priceTxt.SetCharacterSize(10);
            }
        }

        //==============================================================================
        /**
         * ボタンの再生状態を更新
         */
        //==============================================================================
        private void UpdateBtnState()
        {
            // When an error is set, the start button stops on frame 20 and its collision is turned
            // off, so it cannot be pressed. Otherwise it shows frame 0 and accepts touches.
            if (m_Error)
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

        /// <summary>
        /// Sets m_Error and the message under the start button. The default is the OK text in
        /// white; insufficient money or a missing part switches to a red error.
        /// </summary>
        private void ErrorCheck()
        {
            m_Error = false;
            m_Message.SetText(StringTable.Instance.GetText("menu_changeparts_ok"));
            m_Message.SetColor(Color.white);
            // 所持金が合成費用に満たない場合は合成不可
            if (m_TrailRecipe != null && int.Parse(UserStatusManager.Get().money) < int.Parse(m_TrailRecipe.money))
            {
                // Example: money 500 against a recipe cost of 1000 sets the money error.
                m_Error = true;
                m_Message.SetText(StringTable.Instance.GetText("menu_parts_money_error"));
                m_Message.SetColor(Color.red);
            }

            // The missing-part check runs after the money check, so its message replaces the money
            // message when both apply.
            if (m_SozaiMissing)
            {
                m_Error = true;
                m_Message.SetText(StringTable.Instance.GetText("menu_parts_parts_error"));
                m_Message.SetColor(Color.red);
            }
        }
    }
}
