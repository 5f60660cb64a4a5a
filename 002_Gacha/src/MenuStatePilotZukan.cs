/*
 * Runs a menu screen that shows a pilot list with a sort dialog, a sort button and a short help
 * line, moving through the Phase steps each frame. Init builds the object roots, help text, list,
 * dialog and button. Update then advances the phase by elapsed time or by what the list and dialog
 * report. The list and button callbacks feed back into the phase: selecting an item whose
 * ZUKAN_STATE is FULL opens its detail view, and releasing the sort button during Update opens the
 * dialog. StateOut or the return button starts Out, and Exit requests the next state, if one was
 * set, before marking this state finished.
 */
using UnityEngine;
using System;

internal class MenuStatePilotZukan : MenuStateBase
{
    /// <summary>
    /// Stored as int through SetPhase and GetPhase; Wait has no work in Update, so the state sits
    /// idle there.
    /// </summary>
    private enum Phase
    {
        In,
        Update,
        Detail,
        Sort,
        Out,
        Exit,
        Wait,
    }

    private GameObject m_ObjRoot;									// オブジェクトルート.
    private GameObject m_ItemRoot;								// パイロットアイテムルート.
    /// <summary>
    /// Stays None unless ProcReturnBtn sets it, and Exit only requests a state change when it
    /// differs from None.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState;				        // 次のシーン.
    private MenuListPilot m_MenuListPilot;						    // パイロットリスト管理.
    private SortDialog m_SortDialog;						        // ソートダイアログ.
    private MenuListButton m_MenuListBtn;                           // リストボタン.
    private ShortHelp m_Help;                                       // ヘルプ.

    public MenuStatePilotZukan(MenuSceneMain parent) : base(parent)
    {

    }
    public override void Init()
    {
        // 戻りボタンを描画に設定.
        m_ParentScene.SetReturnObjRenderEnable(true);

        // オブジェクトルート作成.
        m_ObjRoot = new GameObject("PilotZukanObjRoot");
        m_ItemRoot = new GameObject("PilotZukanItemRoot");
        // Parented under the object root, so destroying m_ObjRoot in Destroy also removes this
        // child.
        m_ItemRoot.transform.parent = m_ObjRoot.transform;
        
        m_Help = ShortHelp.Create(m_ObjRoot);
        m_Help.SetYPos(312.0f);
        m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_017"));
        // Kept hidden until the In phase has lasted longer than StateChangeSec.
        m_Help.SetVisible(false);

        // 状態を初期化.
        SetPhase((int)Phase.In);
        m_NextState = MenuSceneMain.MenuState.None;

        // パイロットリスト管理の初期化.
        m_MenuListPilot = new MenuListPilot(m_ParentScene);
        // Assigned before Init; SelectableProc grays out items whose ZUKAN_STATE is HALF.
        m_MenuListPilot.m_IsSelectableProc = SelectableProc;
        m_MenuListPilot.Init(m_ParentScene,
                                0.0f,
                                new Vector2(60.0f, 0.0f),
                                new Vector2(0.0f, -125.0f),
                                new Vector2(639.0f, 800.0f),
                                SelectItemCallback,
                                GameDefine.SORT_RULE.LIBRARY,
                                false,
                                true,
                                true,
                                1);
        m_MenuListPilot.SetListPhase(MenuListPilot.Phase.UPDATE);
        // The 0.014 total delay is spread across the items, e.g. 7 items gives 0.002 per item.
        ListItemIn(m_MenuListPilot.GetItemRoot(),
                    m_MenuListPilot.GetItemNum(),
                    MenuStateBase.DIR.LEFT,
                    0.014f / m_MenuListPilot.GetItemNum(),
                    false, false);

        // ソートダイアログの初期化.
        m_SortDialog = new SortDialog();
        m_SortDialog.Init(
                SortDialog.SORT_VIEW.PILOT_ZUKAN,
                GameDefine.SORT_RULE.LIBRARY,
                false);

        // リストボタン初期化.
        m_MenuListBtn = new MenuListButton();
        m_MenuListBtn.Init(m_ItemRoot, m_ParentScene, false, false, true);
        m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
        m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
        // The label starts at LIBRARY, the same rule the list and dialog were initialised with.
        m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(GameDefine.SORT_RULE.LIBRARY));

        // テキスト点滅カウント初期化.
        TextBlinkTimer.Init();
    }

    public override void Update()
    {
        TextBlinkTimer.UpdateTimer();

        switch ((Phase)GetPhase())
        {
            case Phase.In:
                // The help only becomes visible once the entry animation time has passed.
                if (GetPhaseSec() > StateChangeSec)
                {
                    m_Help.SetVisible(true);
                    SetPhase((int)Phase.Update);
                }
                break;
            case Phase.Update:
                m_MenuListPilot.ListUpdate();
                // Detail opens through SetDetailIn in SelectItemCallback; this phase only mirrors
                // the list's detail flag and pauses help scrolling meanwhile.
                if (m_MenuListPilot.IsViewDetail())
                {
                    m_Help.SetScrollPause(true);
                    SetPhase((int)Phase.Detail);
                    break;
                }
                break;
            case Phase.Detail:
                m_MenuListPilot.ListUpdate();
                if (!m_MenuListPilot.IsViewDetail())
                {
                    m_Help.SetScrollPause(false);
                    SetPhase((int)Phase.Update);
                    break;
                }
                break;
            case Phase.Sort:
                // On the first frame of Sort, the scene buttons and circle menu are disabled so
                // nothing else reacts while the dialog is open.
                if (IsInitPhase())
                {
                    m_ParentScene.SetButtonEnable(false);
                    CircleMenu.Instance.SetEnable(false);
                }
                GameDefine.SORT_RULE newSort = m_SortDialog.GetSelectSort();
                if (newSort != GameDefine.SORT_RULE.NONE)
                {
                    m_MenuListPilot.DataListSort(newSort);
                    m_MenuListPilot.UpdateDrawItemList(true, false);
                    m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(newSort));
                    // Resetting the selection to NONE makes each chosen rule re-sort and redraw
                    // only once, not every frame.
                    m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
                }
                else if (m_SortDialog.GetOK())
                {
                    m_ParentScene.SetButtonEnable(true);
                    CircleMenu.Instance.SetEnable(true);
                    m_SortDialog.SetOut();
                    SetPhase((int)Phase.Update);
                }
                break;
            case Phase.Out:
                if (IsInitPhase())
                {
                    m_Help.SetVisible(false);
                    // The exit animation spreads 0.013 across the items, e.g. 13 items gives 0.001
                    // per item.
                    ListItemOut(m_MenuListPilot.GetItemRoot(),
                                m_MenuListPilot.GetItemNum(),
                                MenuStateBase.DIR.LEFT,
                                0.013f / m_MenuListPilot.GetItemNum(),
                                false, false, false);
                }

                // GetPhaseSec counts from the start of Out, so Exit follows after StateChangeSec.
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)Phase.Exit);
                }
                break;
            case Phase.Exit:
                // When leaving through StateOut, m_NextState stays None, so no change is
                // requested, but the state is still marked finished.
                if (m_NextState != MenuSceneMain.MenuState.None)
                {
                    ReqChangeState(m_NextState);
                }

                SetFinishState(true);
                break;
            case Phase.Wait:
                break;
        }
    }

    public override void StateOut()
    {
        SetPhase((int)Phase.Out);
    }

    public override void Destroy()
    {
        GameObject.Destroy(m_ObjRoot);
        m_ObjRoot = null;

        if (m_MenuListPilot != null)
        {
            m_MenuListPilot.Destroy();
        }

        if (m_SortDialog != null)
        {
            m_SortDialog.Destroy();
        }

        if (m_MenuListBtn != null)
        {
            m_MenuListBtn.Destroy();
        }

    }

    // リストアイテム選択.
    private void SelectItemCallback(DrawItem item)
    {
        // Items without a ZUKAN_STATE entry are ignored, and HALF items do nothing when selected.
        if (item.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE))
        {
            DrawItem.ZUKAN_STATE state = (DrawItem.ZUKAN_STATE)item.data[(int)DrawItem.DATA.ZUKAN_STATE];
            switch (state)
            {
                case DrawItem.ZUKAN_STATE.HALF:
                    break;
                case DrawItem.ZUKAN_STATE.FULL:
                    m_MenuListPilot.SetDetailIn(item.data[(int)DrawItem.DATA.PILOT_ID], 0.1f);
                    // A results log with id "136" is added each time a detail view is opened.
                    LogManager.AddLog(LogFormat.ResultsPointId(
                        "136",
                        string.Empty));
                    break;
            }
        }
    }
    private void ListSortBeganProc(MenuSpriteBase sprite)
    {
        // Plays frames 10 to 15 on the button at index 1 while it is pressed.
        m_MenuListBtn.m_Btn[1].Play(10, 15, false);
    }
    private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        m_MenuListBtn.m_Btn[1].Play(0, 5, false);
        // The release animation always plays, but the dialog opens only in the Update phase and
        // only for the Ended touch state.
        if (GetPhase() == (int)Phase.Update)
        {
            if (state == TouchScreen.TouchState.Ended)
            {
                m_SortDialog.SetIn(true);
                SetPhase((int)Phase.Sort);
            }
        }
    }

    private DrawItem.SELECTABLE SelectableProc(DrawItem item)
    {
        if (item.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE))
        {
            DrawItem.ZUKAN_STATE state = (DrawItem.ZUKAN_STATE)item.data[(int)DrawItem.DATA.ZUKAN_STATE];
            switch (state)
            {
                case DrawItem.ZUKAN_STATE.HALF:
                    return DrawItem.SELECTABLE.GRAY_OUT;
                case DrawItem.ZUKAN_STATE.FULL:
                    return DrawItem.SELECTABLE.CAN;
            }
        }
        // Items without a ZUKAN_STATE entry, or with any state other than HALF, stay selectable.
        return DrawItem.SELECTABLE.CAN;
    }

    public override void OnGUI()
    {
    }

    public override void ProcReturnBtn()
    {
        SetPhase((int)Phase.Out);
        // Set after entering Out, so Exit will request the Etc state once the exit animation time
        // has passed.
        m_NextState = MenuSceneMain.MenuState.Etc;
    }
}
