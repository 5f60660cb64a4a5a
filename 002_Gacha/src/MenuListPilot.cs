/*
 * Builds and drives a scrollable pilot list in two layouts: an icon grid five cells wide, or one
 * info card per row. Init creates materials shared by every row, one per text color and one fading
 * pair per FadeMat. It then fills m_ItemDataList through InitDataList and hands
 * MenuListItemManager the three draw callbacks, each of which reads that list by data index. In
 * library mode the list holds one entry per distinct pilot id from the master table, tagged with
 * its dictionary state. Otherwise it holds the user's owned pilots that the invisibility callback
 * lets through. ListUpdate is called repeatedly: in SCROLL a tap goes to the select callback, and
 * a long press opens StatusViewPilot through DETAIL_INIT, which waits for the parent menu fade;
 * DETAIL returns to SCROLL once the view reports finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// パイロット一覧
internal class MenuListPilot : MenuListBase
{
    // SetListPhase value: the list scrolls and takes touches.
    public static class Phase
    {
        /// <summary>
        /// Mirrors LIST_PHASE.SCROLL so code outside the class can start the list scrolling with a
        /// plain int, which is what SetListPhase takes.
        /// </summary>
        public const int UPDATE = (int)LIST_PHASE.SCROLL;
    }

    /// <summary>
    /// Keys of m_FontMaterial. Init walks every value and colors each material in its switch, so a
    /// new entry without a matching case keeps the color of the text prefab it was cloned from.
    /// </summary>
    private enum FontColor : int
    {
        White = 0,
        Black,
        Yellow,
        Red,
        Cyan,
        Green,
        LightGreen,
    }

    /// <summary>
    /// States stepped through by ListUpdate. SORT_SETTING and SORT have empty cases there, so while
    /// the list is in them it neither scrolls nor reacts to touches.
    /// </summary>
    public enum LIST_PHASE : int
    {
        NONE = 0,
        SCROLL,
        SORT_SETTING,
        SORT,
        DETAIL_INIT,
        DETAIL,
    }

    /// <summary>
    /// An icon cell is 120 wide by 160 tall; in info mode GetItemHeight switches to the 190 card
    /// height while the width stays 120.
    /// </summary>
    public const float PILOT_ICON_HEIGHT = 160f;
    public const float PILOT_ICON_WIDTH = 120f;
    public const float PILOT_ICON_PARAM_HEIGHT = (PILOT_ICON_HEIGHT / 2);
    public const float PILOT_INFO_HEIGHT = 190f;
    public const int PILOT_INFO_LINE_NUM = 7;
    /// <summary>
    /// Columns per row in icon mode. DrawItemSet uses it directly for grid positions, so index 12
    /// lands in column 12 % 5 = 2 of row 12 / 5 = 2.
    /// </summary>
    private const int PILOT_NUM_ONE_LINE = 5;

    /// <summary>
    /// Indices into each slot's m_InfoParams texts for the info layout. Labels and values are
    /// separate texts, and MAX is the count, so each slot gets eleven MenuText objects.
    /// </summary>
    private enum PARAM : int
    {
        LEVEL = 0,
        NAME,
        LIFE_LABEL,
        LIFE,
        ATTACK_LABEL,
        ATTACK,
        SPEED_LABEL,
        SPEED,
        TECH_LABEL,
        TECH,
        SKILL,

        MAX,
    }

    /// <summary>
    /// Set by Init. When true, the list is built from the master pilot table instead of owned
    /// pilots, the detail view is filled from master data, and the item count text takes a total.
    /// </summary>
    private bool m_IsLibrary;

    /// <summary>
    /// Black at alpha 0.6, so the plate behind thumbnail texts dims the icon under it without
    /// hiding it; one material is shared by every slot.
    /// </summary>
    private Material m_PlateMat;
    /// <summary>
    /// One material per FontColor, shared by all rows. Rows swap between these materials instead of
    /// recoloring their own, so changing an entry's color here changes every text that uses it.
    /// </summary>
    private Dictionary<FontColor, Material> m_FontMaterial;

    /// <summary>
    /// Init gives each entry a start and an end color, one opaque and one with zero alpha. Paired
    /// entries such as WHITE_INVISIBLE and INVISIBLE_WHITE run in opposite directions, which
    /// UpdateDrawItemThumbText uses for its two texts drawn at the same position.
    /// </summary>
    private enum FadeMat
    {
        WHITE_INVISIBLE,
        INVISIBLE_WHITE,
        YELLOW_INVISIBLE,
        INVISIBLE_YELLOW,
        RED_INVISIBLE,
        CYAN_INVISIBLE,
        GREEN_INVISIBLE,
    }
    /// <summary>
    /// All of these components sit on one GameObject that Init creates under m_ObjRoot.
    /// </summary>
    private Dictionary<FadeMat, FadeMaterial> m_FadeMaterial;

    public MenuListPilot(MenuSceneMain parent) : base(parent)
    {
    }

    /// <summary>
    /// Tells the base class which kind of list this is.
    /// </summary>
    protected override MenuListBase.ListItem GetListItem()
    {
        return MenuListBase.ListItem.Pilot;
    }

    /// <summary>
    /// Row height depends on layout, 160 for the icon grid and 190 for info cards. Item placement
    /// in DrawItemSet and the scroll height in Resize both read it, so m_IsIconList must be set
    /// before either runs.
    /// </summary>
    protected override float GetItemHeight()
    {
        return this.m_IsIconList ? PILOT_ICON_HEIGHT : PILOT_INFO_HEIGHT;
    }

    protected override float GetItemWidth()
    {
        return PILOT_ICON_WIDTH;
    }

    /// <summary>
    /// Must run before ListUpdate or any draw callback. It sets the layout flags first because
    /// m_ItemNumOneLine and GetItemHeight, both passed to the item manager at the end, depend on
    /// m_IsIconList. blank_line is passed through to the item manager. A null proc leaves
    /// m_CallbackProc as it was instead of clearing it.
    /// </summary>
    public void Init(MenuSceneMain parent, float scroll_y, Vector2 ofs_list,Vector2 ofs, Vector2 size, SelectCallback proc=null, GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.GET, bool enable_takeoff = false, bool isLibrary = false,bool icon_list = true, int blank_line = 0)
    {
        m_IsIconList = icon_list;
        m_EnableTakeoff = enable_takeoff;
        m_IsLibrary = isLibrary;

        if ( m_IsIconList ) {
            m_ItemNumOneLine = PILOT_NUM_ONE_LINE;
        } else {
            m_ItemNumOneLine = 1;
        }

        m_ViewOfs = ofs;
        m_ViewSize = size;

        m_ListOfs = ofs_list;
        UpdateListOffset ( );

        m_BlankLine = blank_line;

        // 半透明板
        m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
        // Created with Unity's built-in GUI/Text Shader and tinted black at alpha 0.6.
        m_PlateMat.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);

        // テキストカラーマテリアル作成
        m_FontMaterial = new Dictionary<FontColor, Material>();
        // Each color clones the material of a freshly instantiated menu text prefab, so every
        // color gets its own instance with the prefab's shader and font texture. The temporary
        // prefab object is destroyed right after.
        foreach (FontColor key in Enum.GetValues(typeof(FontColor))) {
            GameObject text = MenuSceneBase.InstantiateMenuText();
            m_FontMaterial[key] = new Material(text.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
            GameObject.Destroy(text);

            switch ( key ) {
                case FontColor.White:
                    m_FontMaterial[key].color = new Color(1.0f, 1.0f, 1.0f);
                    break;
                case FontColor.Black:
                    m_FontMaterial[key].color = new Color(0.0f, 0.0f, 0.0f);
                    break;
                case FontColor.Yellow:
                    m_FontMaterial[key].color = new Color(1.0f, 1.0f, 0.1f);
                    break;
                case FontColor.Red:
                    m_FontMaterial[key].color = new Color(1.0f, 0.0f, 0.1f);
                    break;
                case FontColor.Cyan:
                    m_FontMaterial[key].color = new Color(0.1f, 0.95f, 1.0f);
                    break;
                case FontColor.Green:
                    m_FontMaterial[key].color = new Color(0.0f, 1.0f, 0.3f);
                    break;
                case FontColor.LightGreen:
                    m_FontMaterial[key].color = new Color(0.2f, 1.0f, 0.4f);
                    break;
            }
        }

        // フェードマテリアル作成
        GameObject parent_object = new GameObject();
        // A single holder object under the list root carries every FadeMaterial component, one
        // added per FadeMat value in the loop below.
        parent_object.transform.parent = m_ObjRoot.transform;

        m_FadeMaterial = new Dictionary<FadeMat, FadeMaterial>();
        foreach ( FadeMat key in Enum.GetValues(typeof(FadeMat)) ) {
            m_FadeMaterial[key] = parent_object.AddComponent<FadeMaterial>();

            switch ( key ) {
                case FadeMat.WHITE_INVISIBLE:
                    m_FadeMaterial[key].Init(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f));
                    break;
                case FadeMat.INVISIBLE_WHITE:
                    m_FadeMaterial[key].Init(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f));
                    break;
                case FadeMat.YELLOW_INVISIBLE:
                    m_FadeMaterial[key].Init(new Color(1.0f, 1.0f, 0.1f, 1.0f), new Color(1.0f, 1.0f, 0.1f, 0.0f));
                    break;
                case FadeMat.INVISIBLE_YELLOW:
                    m_FadeMaterial[key].Init(new Color(1.0f, 1.0f, 0.1f, 0.0f), new Color(1.0f, 1.0f, 0.1f, 1.0f));
                    break;
                case FadeMat.RED_INVISIBLE:
                    m_FadeMaterial[key].Init(new Color(1.0f, 0.0f, 0.1f, 1.0f), new Color(1.0f, 0.0f, 0.1f, 0.0f));
                    break;
                case FadeMat.CYAN_INVISIBLE:
                    m_FadeMaterial[key].Init(new Color(0.1f, 0.95f, 1.0f, 1.0f), new Color(0.1f, 0.95f, 1.0f, 0.0f));
                    break;
                case FadeMat.GREEN_INVISIBLE:
                    m_FadeMaterial[key].Init(new Color(0.0f, 1.0f, 0.3f, 1.0f), new Color(0.0f, 1.0f, 0.3f, 0.0f));
                    break;
            }
        }

        // パイロットデータリストをゲットする
        m_ItemDataList = new List<DrawItem>();
        // The data list is filled before the item manager is created because m_ItemMax, set at the
        // end of InitDataList, is passed to it as the item count.
        InitDataList(rule);

        // リスト作成
        m_ListItemManager = new MenuListItemManager();
        // The three callbacks passed here each receive a DrawObj and an index into m_ItemDataList.
        // That list and m_ItemMax must therefore stay in step, or the callbacks index past its
        // end.
        m_ListItemManager.Init(m_ItemName, m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y, ofs, size, DrawItemUpdate, DrawItemSet, DrawItemClear, false, m_BlankLine);

        if (proc != null)
        {
            m_CallbackProc = proc;
        }
    }


    void Update()
    {

    }

    /// <summary>
    /// Advances the phase held in m_Phase by one step per call. NONE, SORT_SETTING and SORT do
    /// nothing here.
    /// </summary>
    public void ListUpdate()
    {
        switch ( (LIST_PHASE)m_Phase ) {
            case LIST_PHASE.NONE:
                break;


            case LIST_PHASE.SCROLL:

                // A true result from UpdateScroll is handled as a tap. The touched index, or -1
                // when nothing was hit, selects the DrawItem handed to the select callback if one
                // is set.
                if( m_ListItemManager.UpdateScroll()==true) {
                    int idx = GetTouchItemIdx();
                    if (idx != -1 && m_CallbackProc!=null) {
                        m_CallbackProc(m_ItemDataList[idx]);
                    }

                } else if(m_ListItemManager.GetMenuScroll().IsLongPress() ) {

                    int idx = GetTouchItemIdx();
                    // A long press opens the detail only for real pilot entries, never the takeoff
                    // cell and never blank cells. An entry with no IS_BLANK key is skipped too,
                    // because the condition requires the key to exist and equal 0.
                    if( idx != -1 && m_ItemDataList[idx].data[(int)DrawItem.DATA.GENERAL] != (int)DrawIcon.TYPE.TAKEOFF
                        && m_ItemDataList[idx].data.ContainsKey((int)DrawItem.DATA.IS_BLANK) && m_ItemDataList[idx].data[(int)DrawItem.DATA.IS_BLANK] == 0) {
                        // Only the two pilot material types qualify. In library mode the entry
                        // must also have its dictionary state at CLEAR, so pilots in PROGRESS or
                        // LOCK ignore the long press.
                        if ( (m_ItemDataList[idx].data[(int)DrawItem.DATA.GENERAL] == (int)DrawItem.TYPE.MATERIAL_PILOT_CHALLENGE
                        || m_ItemDataList[idx].data[(int)DrawItem.DATA.GENERAL] == (int)DrawItem.TYPE.MATERIAL_PILOT_NORMAL)
                            && ( !m_IsLibrary || ( m_IsLibrary
                                                        && m_ItemDataList[idx].data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE)
                                                        && m_ItemDataList[idx].data[(int)DrawItem.DATA.ZUKAN_STATE] == (int)DrawIcon.STATUS.CLEAR)) ) {
                            // Any earlier status view is destroyed first, so at most one detail
                            // view hangs under the list root.
                            if (m_StatusViewBase != null) {
                                GameObject.Destroy(m_StatusViewBase.gameObject);
                                m_StatusViewBase = null;
                            }
                            SetDetailIn(m_ItemDataList[idx], true, 0.1f, true);
                            // The view itself is built on a later call, in DETAIL_INIT, from
                            // m_StatusViewItem.
                            SetListPhase((int)LIST_PHASE.DETAIL_INIT);
                        }
                    }
                }
                break;

            case LIST_PHASE.SORT_SETTING:
                break;

            case LIST_PHASE.SORT:
                break;

            case LIST_PHASE.DETAIL_INIT:

                // While the parent menu is fading, the phase stays DETAIL_INIT and the same check
                // runs again on the next call.
                if (m_Parent.IsMenuFade()) {
                    break;
                }
                StatusViewPilot view = StatusViewPilot.Create(m_Parent, m_ObjRoot, "PilotStatus");
                // Owned mode reads the user's record, which supplies the level. Library mode reads
                // the master rarity row, so the level stays "1" and the user id stays "-1".
                bool is_owe = ! m_IsLibrary;

                // dtype is the data key that holds the lookup id for this item type, chosen
                // separately for owned and master lookups.
                int dtype = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)m_StatusViewItem.data[(int)DrawItem.DATA.GENERAL], is_owe);
                string pilot_id = "1";
                string rarity = "1";
                string level = "1";
                string user_has_pilot_id = "-1";
                if( is_owe ) {
                    T_user_has_pilot d = UserHasPilotManager.Get(m_StatusViewItem.data[dtype]);
                    pilot_id = d.pilot_id;
                    rarity = d.rarity;
                    level = d.level;
                    user_has_pilot_id = d.pilot_id;
                } else {
                    M_pilot_rarity d = PilotTable.Get(m_StatusViewItem.data[dtype], m_StatusViewItem.data[(int)DrawItem.DATA.RARITY]);
                    pilot_id = d.pilot_id;
                    rarity = d.rarity;
                }

                view.SetBtnPersonalEnable(m_EnableStatusPersonalBtn);
                view.SetLeftBtnEnable(false, false);
                view.SetView(pilot_id, rarity, level, user_has_pilot_id);
                // Frame-out is enabled only in library mode.
                view.SetFrameOutEnable(m_IsLibrary);
                view.In();
                m_StatusViewBase = view;

                // From here on DETAIL polls the view on each call.
                SetListPhase((int)LIST_PHASE.DETAIL);
                break;

            case LIST_PHASE.DETAIL:
                // Once the view reports finished, the detail is closed, the visible rows are
                // redrawn through UpdateDrawItem, and scrolling and touches resume.
                if( m_StatusViewBase.IsFinished() == true ) {
                    SetDetailOut(true);
                    m_ListItemManager.UpdateDrawItem();
                    SetListPhase((int)LIST_PHASE.SCROLL);
                }
                break;
        }
    }
    /// <summary>
    /// Only stores the phase. No entry work runs here, so each phase's setup happens inside
    /// ListUpdate on its next call.
    /// </summary>
    public override void SetListPhase(int phase)
    {
        m_Phase = phase;
    }

    // パイロット用のリスト初期化
    protected override void InitDataList(GameDefine.SORT_RULE sort)
    {
        // Rebuilds the list from scratch, sorts it by the given rule and then resets m_ItemMax. It
        // does not touch the item manager; Init and Resize pass the new count on.
        m_ItemDataList.Clear();
        var pilot = PilotTable.Get();

        // The master table has a row per pilot and rarity, so seenPilotIds keeps the first row of
        // each pilot id and skips later rarities. For example, rows (5,1), (5,2) and (7,1) yield
        // entries for pilots 5 and 7 only.
        if ( m_IsLibrary == true ) {
            int zukan_id = 0;
            List<int> seenPilotIds = new List<int>();
            foreach (M_pilot_rarity prp in pilot) {
                if (!seenPilotIds.Contains(int.Parse(prp.pilot_id))) {
                    zukan_id = int.Parse(prp.pilot_id);
                    seenPilotIds.Add(zukan_id);

                } else {    // データ表示済み
                    continue;
                }

                M_pilot dat = PilotTable.GetPilot(prp.pilot_id);
                // Pilots with no pilot row, or with dictionary number -1, are left out of the
                // dictionary list.
                if (dat == null || int.Parse(dat.dictionary_number) == -1) { // 図鑑未登録
                    continue;
                }

                T_user_has_pilot_dictionary p = UserHasPilotDictionaryManager.Get(prp.pilot_id);
                DrawItem d = new DrawItem();
                // With a dictionary record, the entry is built from the rarity that record names,
                // and its status "full", "half" or anything else maps to CLEAR, PROGRESS or LOCK.
                // Without a record, the first rarity row is used and the entry is marked blank and
                // locked.
                if (p != null) {
                    DrawItem.ConvertArgToDrawItem(PilotTable.Get(p.pilot_id, p.rarity), ref d, 1);
                    d.data[(int)DrawItem.DATA.IS_BLANK] = 0;
                    if (p.status == "full") {
                        d.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawIcon.STATUS.CLEAR;
                    } else if (p.status == "half") {
                        d.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawIcon.STATUS.PROGRESS;
                    } else {
                        d.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawIcon.STATUS.LOCK;
                    }
                } else {
                    DrawItem.ConvertArgToDrawItem(prp, ref d, 1);
                    d.data[(int)DrawItem.DATA.IS_BLANK] = 1;
                    d.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawIcon.STATUS.LOCK;
                }

                // SELECTABLE is written only when a selectable callback is set; otherwise the
                // entry keeps whatever ConvertArgToDrawItem left.
                if (m_IsSelectableProc != null) {
                    d.data[(int)DrawItem.DATA.SELECTABLE] = (int)m_IsSelectableProc(d);
                }

                m_ItemDataList.Add(d);
            }

        } else {
            CreatePilotDataList();
        }

        // 並び替えをおこなう。
        DataListSort(sort);

        // m_ItemMax follows the sorted count. The count label is refreshed only when
        // m_ListNumEnable is on.
        m_ItemMax = m_ItemDataList.Count;
        if ( m_ListNumEnable ) {
            UpdateListItemNumText();
        }
    }

    // ユーザ所有リスト作成
    private void CreatePilotDataList(bool enbale_box_space = true)
    {
        // Length() bounds the loop below, so it must not exceed the count of the returned list.
        List<T_user_has_pilot> user_has_pilot_list = UserHasPilotManager.Get();
        int size = UserHasPilotManager.Length();

        m_ItemDataList.Clear();

        if ( enbale_box_space ) {
            for ( var i = 0; i < size; ++i ) {
                DrawItem thumb = new DrawItem();
                DrawItem.ConvertArgToDrawItem(user_has_pilot_list[i], ref thumb);

                // A pilot the invisibility callback rejects is flagged blank but never added, so
                // it drops out of the list. Pilots that pass get selectable and sort-priority
                // values from the optional callbacks.
                if (m_IsInvisibleProc != null && m_IsInvisibleProc(thumb)) {
                    thumb.data[(int)DrawItem.DATA.IS_BLANK] = 1; // box 外スペース
                } else {

                    if (m_IsSelectableProc != null) {
                        thumb.data[(int)DrawItem.DATA.SELECTABLE] = (int)m_IsSelectableProc(thumb);
                    }
                    if(m_SortPriorityProc!=null) {
                        thumb.data[(int)DrawItem.DATA.SORT_PRIORITY] = m_SortPriorityProc(thumb);
                    }

                    m_ItemDataList.Add(thumb);
                }
            }

        } else {
            // Only this branch filters out records whose pilot_id is "0", and it runs no
            // callbacks. InitDataList calls with the default true, so it takes the other branch.
            foreach ( var pilot in user_has_pilot_list ) {
                if (pilot.pilot_id != "0") {
                    DrawItem thumb = new DrawItem();
                    DrawItem.ConvertArgToDrawItem(pilot, ref thumb);

                    m_ItemDataList.Add(thumb);
                }
            }
        }
    }

    protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
    {
        // Icon-mode thumbnail texts are refreshed first, then the base class applies the row's
        // selectable state.
        UpdateDrawItemThumbText(item, request_data_index);
        base.UpdateItemSelectable(item, m_ItemDataList[request_data_index]);
    }
    // 初期化座標処理
    protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
    {
        // Binds a pooled DrawObj to the data at request_data_index. The root, sprite object, card
        // frame and eleven info texts are created on first use and reused afterwards. new_layer
        // and new_material record whether fresh objects need the list layer and touch handlers, so
        // reused slots skip that work.
        Vector3 pos = Vector3.zero;
        bool new_material = false;
        bool new_layer = false;
        DrawItem data = m_ItemDataList[request_data_index];

        M_pilot_rarity prd = null;
        M_pilot_param prp = null;
        bool takeoff = false;
        // The takeoff cell is the entry whose GENERAL value is TAKEOFF. It gets the takeoff icon
        // and no texts.
        if ((int)DrawIcon.TYPE.TAKEOFF == data.data[(int)DrawItem.DATA.GENERAL]) {   // 出撃
            takeoff = true;
        }
        bool blank = false; // アイテム配置用ブランク
        if (data.data.ContainsKey((int)DrawItem.DATA.IS_BLANK) && data.data[(int)DrawItem.DATA.IS_BLANK] == 1) {
            blank = true;
        }

        // A missing root means the slot is brand new, so both the layer and the touch handlers are
        // applied further down.
        if (item.m_Root == null) {
            new_layer = true;
            new_material = true;

            item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
            item.m_Root.transform.parent = m_ListItemManager.GetItemRoot().transform;
            item.m_Root.transform.localPosition = Vector3.zero;
        }
        if (item.m_Obj == null) {
            item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
            item.m_Obj.transform.parent = item.m_Root.transform;
            item.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
        } else {
            item.m_Obj.SetActive(true);
        }

        // 情報仕様時背景
        if ( item.m_InfoBG == null ) {
            // The card frame for info mode is created hidden, with no autoplay. The layout check
            // further down shows or hides it on every bind.
            GameObject bg = MenuSceneBase.InstantiateMenuSsSprite();
            bg.transform.parent = item.m_Obj.transform;
            item.m_InfoBG = bg.GetComponent<MenuSprite>();

            item.m_InfoBG.SetPlayAtStart(false);
            item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/list_waku_card_ssa", 1);
            item.m_InfoBG.transform.localPosition = new Vector3(-58f, 99f, 20f);
            item.m_InfoBG.SetRenderEnable(false);
        }

        // 情報表示用のテキスト
        if ( item.m_InfoParams == null ) {
            item.m_InfoParams = new Dictionary<int, MenuText>();
            int param_num = (int)PARAM.MAX;

            for (int i = 0; i < param_num; ++i) {
                GameObject pr = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(pr, m_Layer, true);
                pr.transform.parent = item.m_Obj.transform;

                item.m_InfoParams[i] = pr.GetComponent<MenuText>();

                // 各位置はパラメータによって変化させる
                if (i == (int)PARAM.LIFE || i == (int)PARAM.ATTACK || i == (int)PARAM.SPEED || i == (int)PARAM.TECH) { // 座標指定が右の時
                    item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleRight);
                } else {
                    item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleLeft);
                }
                item.m_InfoParams[i].SetAlignment(TextAlignment.Center);
                item.m_InfoParams[i].SetShadow(false); // shadowを使うときれいに表示されない
                // Created inactive. Info mode activates them on each bind, and icon mode keeps
                // them inactive.
                item.m_InfoParams[i].gameObject.SetActive(false);
            }
        }

        // For a new item, init restarts the root sprite animation and moves it to
        // DrawIcon.LOCAL_POS_NEW.
        if (init == true) {
            item.SetSpriteNew();
            item.m_RootSprite.Play(0, -1, true);
            item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
        }

        if (m_IsIconList) {
            item.m_InfoBG.SetRenderEnable(false);
        } else {
            item.m_InfoBG.SetRenderEnable(true);
        }

        // Icon mode and the takeoff cell hide every info text. In info mode the takeoff cell still
        // shows the card frame, since that is decided by layout alone.
        if (m_IsIconList==true || takeoff == true ) { // 出撃
            // アイコンなので
            int param_num = (int)PARAM.MAX;

            for (int i = 0; i < param_num; ++i ) {
                item.m_InfoParams[i].transform.gameObject.SetActive(false);
            }

        } else if (!m_IsIconList) {   // 情報なので
            // Info mode looks up the master rarity row, which supplies the name, max level and
            // leader skill, and the parameter row for this pilot, rarity and level.
            prd = PilotTable.Get(data.data[(int)DrawIcon.DATA.PILOT], data.data[(int)DrawItem.DATA.RARITY]);
            prp = PilotParamTable.Get(data.data[(int)DrawIcon.DATA.PILOT].ToString(), data.data[(int)DrawItem.DATA.RARITY].ToString(), data.data[(int)DrawItem.DATA.LEVEL].ToString());

            // Only owned mode fetches the user's record; in library mode use stays null.
            T_user_has_pilot use = null;
            if (!m_IsLibrary)
            {
                use = UserHasPilotManager.Get(data.data[(int)DrawIcon.DATA.PILOT]);
            }

            int param_num = (int)PARAM.MAX;

            for (int i = 0; i < param_num; ++i) {
                Vector3 pr_pos = Vector3.zero;

                item.m_InfoParams[i].transform.gameObject.SetActive(true);

                FontColor fcol = FontColor.White;
                bool shadow = false;

                switch ((PARAM)i) {
                    case PARAM.LEVEL:
                        int level = data.data[(int)DrawItem.DATA.LEVEL];
                        // Reads, for example, "Lv.12 / 50", using the master row's max level. The
                        // text turns yellow with a shadow once the level reaches the max level of
                        // the rarity in the user's record; otherwise it is black.
                        item.m_InfoParams[i].SetText("Lv." + level.ToString() + " / " + prd.max_level);
                        pr_pos.x = 56.0f;
                        pr_pos.y = 43.0f;
                        pr_pos.z = -20;

                        M_pilot_rarity max = PilotTable.Get(use.pilot_id, use.rarity);
                        if (level >= int.Parse(max.max_level))
                        {
                            fcol = FontColor.Yellow;
                            shadow = true;
                        }
                        else
                        {
                            fcol = FontColor.Black;
                        }
                        break;

                    case PARAM.NAME:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText(prd.name_text_id));
                        pr_pos.x = -44.0f;
                        pr_pos.y = 73.0f;
                        pr_pos.z = -20;
                        break;

                    case PARAM.LIFE_LABEL:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_life_mul"));
                        pr_pos.x = 56.0f;
                        pr_pos.y = 15.0f;
                        pr_pos.z = -20;
                        break;
                    case PARAM.LIFE:
                        // Parameter strings are parsed with the invariant culture, so a decimal
                        // point reads the same on any device locale. The parsed value goes to
                        // PilotTable.GetParcentTxt for the shown text.
                        item.m_InfoParams[i].SetText(PilotTable.GetParcentTxt(double.Parse(prp.vitality_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture)));
                        pr_pos.x = 268.0f;
                        pr_pos.y = 15.0f;
                        pr_pos.z = -20;
                        fcol = FontColor.LightGreen;
                        break;
                    case PARAM.ATTACK_LABEL:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_atk_mul"));
                        pr_pos.x = 276.0f;
                        pr_pos.y = 15.0f;
                        pr_pos.z = -20;
                        break;
                    case PARAM.ATTACK:
                        item.m_InfoParams[i].SetText(PilotTable.GetParcentTxt(double.Parse(prp.attack_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture)));
                        pr_pos.x = 488.0f;
                        pr_pos.y = 15.0f;
                        pr_pos.z = -20;
                        fcol = FontColor.LightGreen;
                        break;
                    case PARAM.SPEED_LABEL:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_spd_mul"));
                        pr_pos.x = 56.0f;
                        pr_pos.y = -25.0f;
                        pr_pos.z = -20;
                        break;
                    case PARAM.SPEED:
                        item.m_InfoParams[i].SetText(PilotTable.GetParcentTxt(double.Parse(prp.mobility_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture)));
                        pr_pos.x = 268.0f;
                        pr_pos.y = -25.0f;
                        pr_pos.z = -20;
                        fcol = FontColor.LightGreen;
                        break;
                    case PARAM.TECH_LABEL:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_tch_mul"));
                        pr_pos.x = 276.0f;
                        pr_pos.y = -25.0f;
                        pr_pos.z = -20;
                        break;
                    case PARAM.TECH:
                        item.m_InfoParams[i].SetText(PilotTable.GetParcentTxt(double.Parse(prp.technique, System.Globalization.CultureInfo.InvariantCulture)));
                        pr_pos.x = 488.0f;
                        pr_pos.y = -25.0f;
                        pr_pos.z = -20;
                        fcol = FontColor.LightGreen;
                        break;
                    case PARAM.SKILL:
                        M_leader_skill skill_dat = PilotSkillTable.Get(prd.leader_skill_id);
                        // A pilot with no leader skill row gets empty text, so a reused slot
                        // doesn't keep the previous pilot's skill name.
                        if (skill_dat != null)
                        {
                            item.m_InfoParams[i].SetText(PilotSkillTable.GetSkillName(skill_dat, prd.leader_skill_id, prd.rarity));
                        }
                        else
                        {
                            item.m_InfoParams[i].SetText(string.Empty);
                        }
                        pr_pos.x = 56.0f;
                        pr_pos.y = -65.0f;
                        pr_pos.z = -20;
                        fcol = FontColor.Yellow;
                        break;
                }

                // Shadow, shadow offset, material and position are set again on every bind because
                // slots are reused across items. Only the level text can switch the shadow on.
                item.m_InfoParams[i].SetShadow(shadow);
                item.m_InfoParams[i].SetShadowPos(new Vector3(1.5f, -1.0f, 0.5f));
                item.m_InfoParams[i].SetMaterial(m_FontMaterial[fcol]);
                item.m_InfoParams[i].transform.localPosition = pr_pos;
            }
        }

        // アイテム配置
        if ( m_IsIconList ) {
            // Icon mode places cells on a grid. With five per row and 120x160 cells, index 7 gives
            // x = 2 * 120 = 240 and y = -1 * 160 = -160, then m_Ofs is added.
            pos.x = (request_data_index % PILOT_NUM_ONE_LINE) * GetItemWidth();
            pos.y = -(request_data_index / PILOT_NUM_ONE_LINE) * GetItemHeight();
            pos.x += m_Ofs.x;
            pos.y += m_Ofs.y;
            item.m_Obj.transform.localPosition = Vector3.zero;
        } else {
            pos.x = 0.0f;
            // Info mode stacks the cards. Index 3 sits at y = -3 * 190 = -570 plus m_Ofs, and the
            // inner object drops 5 units inside its root.
            pos.y = -request_data_index * GetItemHeight();
            pos.x += m_Ofs.x;
            pos.y += m_Ofs.y;
            item.m_Obj.transform.localPosition = new Vector3(0.0f, -5.0f, 0.0f);
        }

        item.m_Root.transform.localPosition = pos;

        // アイコン設定
        if ( takeoff ) {
            // A true result from any of these Set calls marks that the root needs SetLayer again
            // below.
            if (item.SetIconTakeoff()) {
                new_layer = true;
            }
        } else if ( blank ) {
            if (item.SetIconBlank() ) {
                new_layer = true;
            }
        } else if (item.SetIconPilot(data.data[(int)DrawIcon.DATA.PILOT],data.data[(int)DrawItem.DATA.RARITY])) {
            new_layer = true;
        }

        // タッチ用コリジョン
        string col_name =  GetItemColName() + request_data_index.ToString();
        Vector3 ofs = Vector3.zero;
        if ( !m_IsIconList ) {
            ofs.x = INFO_COL_OFFSET_X;
        }
        item.m_IconRoot.CreateCollision(col_name, ofs);
        if (!m_IsIconList) {
            TouchCollisionManager.Instance.SetSize(col_name, new Vector2(INFO_COL_WIDTH, GetItemHeight() + INFO_COL_HEIGHT_SHORT));
        }
        // Texts are refreshed only after the icon is set, so the thumbnail labels match this
        // item's data.
        DrawItemUpdate(item, request_data_index);

        if ( new_layer ) {
            // SetLayer runs after every child exists, so all newly created children end up on
            // m_Layer.
            MenuSceneBase.SetLayer(item.m_Root, m_Layer, true);
        }
        if (new_material) {
            // Touch handlers are hooked only when the slot is brand new; reused slots keep the
            // handlers they already have.
            item.m_IconRoot.m_TouchBeganProc = ItemTouchBeganProc;
            item.m_IconRoot.m_TouchMovedProc = ItemTouchMovedProc;
            item.m_IconRoot.m_TouchEndedProc = ItemTouchEndedProc;
        }
    }

    private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index) {
        // Two thumbnail texts are created once per slot, at the same spot under the icon, and
        // start hidden. One parameter uses only the first; two parameters use both, with opposite
        // fades.
        if ( item.m_IconParams == null ) {
            item.m_IconParams = new Dictionary<int, MenuText>();

            for( int i = 0; i < 2; ++i ) {
                var textObj = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(textObj, m_Layer, true);
                textObj.transform.parent = item.m_Obj.transform;
                textObj.transform.localPosition = new Vector3(0.0f, -80.0f, -50f);

                item.m_IconParams[i] = textObj.GetComponent<MenuText>();

                item.m_IconParams[i].SetCharacterSize(10.0f);
                item.m_IconParams[i].SetAnchor(TextAnchor.MiddleCenter);
                item.m_IconParams[i].SetAlignment(TextAlignment.Center);
                item.m_IconParams[i].SetShadow(false); // shadowを使うときれいに表示されない
                item.m_IconParams[i].SetRenderEnable(false, false);
            }
        }

        DrawItem data = m_ItemDataList[request_data_index];
        int thumb_data = data.data[(int)DrawItem.DATA.GENERAL];
        // Takeoff cells and the info layout show no thumbnail texts and hide the backing plate.
        if (thumb_data == (int)DrawIcon.TYPE.TAKEOFF || !m_IsIconList) {
            item.m_IconParams[0].SetRenderEnable(false, false);
            item.m_IconParams[1].SetRenderEnable(false, false);
            if ( item.m_IconParamBG != null ) {
                item.m_IconParamBG.SetVisible(false);
            }
            return;
        }

        bool blank = false; // blank か
        if (m_ItemDataList[request_data_index].data.ContainsKey((int)DrawItem.DATA.IS_BLANK) && m_ItemDataList[request_data_index].data[(int)DrawItem.DATA.IS_BLANK] == 1) {
            blank = true;
        }

        int thumb_param_key = 0, thumb_param_key2 = 0;
        // Library mode requests the PARAM key and owned mode the LEVEL key.
        // GetDrawItemThumbParamKey fills in a first key and a second one, where -1 means there is
        // only one.
        DrawItem.DATA item_request_key = m_IsLibrary ? DrawItem.DATA.PARAM : DrawItem.DATA.LEVEL;
        GetDrawItemThumbParamKey((DrawItem.DATA_TYPE)thumb_data, out thumb_param_key, out thumb_param_key2, item_request_key, m_IsLibrary);
        bool multi_param = (thumb_param_key2 != -1) ? true : false;

        // パラメータフォント設定
        // 文字色設定, BG設定

        if (blank || (m_IsLibrary && data.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE) && data.data[(int)DrawItem.DATA.ZUKAN_STATE] != (int)DrawIcon.STATUS.CLEAR)) {
            // Blank entries, and library entries whose dictionary state is present but not CLEAR,
            // show only their dictionary id in white on the plate and skip the parameter coloring
            // below.
            item.m_IconParams[0].SetRenderEnable(true, false);
            item.m_IconParams[1].SetRenderEnable(false, false);
            item.m_IconParams[0].SetMaterial(m_FontMaterial[FontColor.White]);
            item.m_IconParams[0].SetText(GetThumbParamText(data, DrawItem.DATA.ZUKAN_ID));
            item.SetIconParamBG(95f, 30f, new Vector3(0, -80f, 0), m_PlateMat);
            return;
        }

        if (multi_param == false)   // パラメータが一つのアイテム
        {
            // With one parameter the text is white by default. A level at or above the max of the
            // user's rarity turns yellow, and battle type values 1, 3 and 2 map to red, green and
            // cyan; any other value stays white.
            FontColor cfont =FontColor.White;

            switch ((DrawItem.DATA)thumb_param_key)
            {
                case DrawItem.DATA.LEVEL:
                    T_user_has_pilot use = UserHasPilotManager.Get(data.data[(int)DrawIcon.DATA.PILOT]);
                    M_pilot_rarity max = PilotTable.Get(use.pilot_id, use.rarity);
                    if (data.data[thumb_param_key] >= int.Parse(max.max_level))
                    {
                        cfont = FontColor.Yellow;
                    }
                    break;
                case DrawItem.DATA.BATTLE_TYPE:
                    if (data.data[thumb_param_key] == 1) {
                        cfont = FontColor.Red;
                    } else if (data.data[thumb_param_key] == 3) {
                        cfont = FontColor.Green;
                    } else if (data.data[thumb_param_key] == 2) {
                        cfont = FontColor.Cyan;
                    }
                    break;
            }

            item.m_IconParams[0].SetRenderEnable(true, false);
            item.m_IconParams[0].SetMaterial(m_FontMaterial[cfont]);
            item.m_IconParams[0].SetText(GetThumbParamText(data, (DrawItem.DATA)thumb_param_key));
            item.m_IconParams[1].SetRenderEnable(false, false);

        } else {    // パラメータが二つのアイテム

            // With two parameters, the first text fades from its color to transparent and the
            // second from transparent to white or yellow, so the two alternate at the shared
            // position.
            FadeMat mat1 = FadeMat.WHITE_INVISIBLE;
            FadeMat mat2 = FadeMat.INVISIBLE_WHITE;

            switch ( (DrawItem.DATA)thumb_param_key ) {
                case DrawItem.DATA.LEVEL:
                    T_user_has_pilot use = UserHasPilotManager.Get(data.data[(int)DrawIcon.DATA.PILOT]);
                    M_pilot_rarity max = PilotTable.Get(use.pilot_id, use.rarity);
                    if (data.data[thumb_param_key] >= int.Parse(max.max_level)) {
                        mat1 = FadeMat.YELLOW_INVISIBLE;
                    }
                    break;
                case DrawItem.DATA.BATTLE_TYPE:
                    if (data.data[thumb_param_key] == 1) {
                        mat1 = FadeMat.RED_INVISIBLE;
                    } else if (data.data[thumb_param_key] == 3) {
                        mat1 = FadeMat.GREEN_INVISIBLE;
                    } else if (data.data[thumb_param_key] == 2) {
                        mat1 = FadeMat.CYAN_INVISIBLE;
                    }
                    break;
            }

            // Only LEVEL is checked for the second key, so any other second parameter stays white.
            switch ((DrawItem.DATA)thumb_param_key2) {
                case DrawItem.DATA.LEVEL:
                    T_user_has_pilot use = UserHasPilotManager.Get(data.data[(int)DrawIcon.DATA.PILOT]);
                    M_pilot_rarity max = PilotTable.Get(use.pilot_id, use.rarity);
                    if (data.data[thumb_param_key2] >= int.Parse(max.max_level)) {
                        mat2 = FadeMat.INVISIBLE_YELLOW;
                    }
                    break;
            }

            item.m_IconParams[0].SetRenderEnable(true, false);
            // These materials come from the shared FadeMaterial components, so every row showing
            // the same pair uses the same material.
            item.m_IconParams[0].SetMaterial(m_FadeMaterial[mat1].GetMaterial());
            item.m_IconParams[0].SetText(GetThumbParamText(data, (DrawItem.DATA)thumb_param_key));
            item.m_IconParams[1].SetRenderEnable(true, false);
            item.m_IconParams[1].SetMaterial(m_FadeMaterial[mat2].GetMaterial());
            item.m_IconParams[1].SetText(GetThumbParamText(data, (DrawItem.DATA)thumb_param_key2));
        }
        // A 95x30 plate sits under the texts at the same height as them, 80 units below the icon
        // center.
        item.SetIconParamBG(95f, 30f, new Vector3(0, -80f, 0), m_PlateMat);
    }

    protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index) {
        // Removes the collision under the name DrawItemSet built for this index, then clears the
        // slot. SpriteClear runs only if icon sprites were ever created for it.
        TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
        item.Clear();
        if ( item.m_IconSprites != null ) {
            item.SpriteClear();
        }
    }

    public override void UpdateListItemNumText()
    {
        // When a total is nonzero the text reads count/total, otherwise just the count. Owned mode
        // sets no total and subtracts one for the takeoff cell, so 31 items with takeoff shows
        // "30".
        if ( m_ListNumText != null ) {
            int itemNum = 0;
            int all = 0;

            if (m_IsLibrary) {
                itemNum = 0;
                all = PilotTable.Get().Length;
            } else {
                itemNum = m_ItemMax - (m_EnableTakeoff ? 1 : 0);
                all = 0;
            }
            if (all != 0) {
                m_ListNumText.SetText(itemNum.ToString() + "/" + all.ToString());
            } else {
                m_ListNumText.SetText(itemNum.ToString());
            }
        }
    }

    // 大きさの変更
    protected override void Resize(bool reset_scroll)
    {
        // Re-derives the columns and the item count after a layout or data change, then rebuilds
        // the item manager's grid with them.
        if (m_IsIconList) {
            m_ItemNumOneLine = PILOT_NUM_ONE_LINE;
        } else {
            m_ItemNumOneLine = 1;
        }
        m_ItemMax = m_ItemDataList.Count;
        float scroll_offset = 0.0f;
        // Keeps the view at the same relative place: the old position is taken as the fraction
        // upper / (upper + lower) and applied to the new scrollable range. For example, upper 300
        // and lower 900 give 0.25, and a new height of 2000 with a camera height of 800 gives
        // -0.25 * 1200 = -300. With reset_scroll the offset stays 0.
        if ( !reset_scroll) {
            scroll_offset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
            float upper_scrl = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
            float lower_scrl = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
            float cam_size = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
            float scroll_height = m_ListItemManager.GetCalcScrollHeight(m_ItemMax, m_ItemNumOneLine, GetItemHeight(), m_BlankLine);
            float val = scroll_height - cam_size;
            scroll_offset = upper_scrl / (upper_scrl + lower_scrl) * -val;
        }

        UpdateListOffset();
        m_ListItemManager.ItemResize(m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_offset, m_ViewOfs, m_ViewSize, m_BlankLine);
    }

    public int GetItemNum()
    {
        // Returns the smaller of the data count and the number of window slots, so 40 items with
        // 25 slots gives 25.
        return m_ItemMax < m_ListItemManager.GetItemNumWindow() ? m_ItemMax : m_ListItemManager.GetItemNumWindow();
    }

    /// <summary>
    /// Opens the detail for a pilot from outside the list. Owned mode converts the user's record;
    /// library mode, or an id with no record, takes the item from the list's own entries through
    /// GetDataIdx. As with a long press, the view is built on the next ListUpdate in DETAIL_INIT.
    /// </summary>
    public void SetDetailIn(int user_has_pilot_id,float fade_sec=0.1f,bool play_se = true)
    {
        if (m_StatusViewBase != null) {
            GameObject.Destroy(m_StatusViewBase.gameObject);
            m_StatusViewBase = null;
        }

        T_user_has_pilot dat = UserHasPilotManager.Get(user_has_pilot_id);
        DrawItem data = new DrawItem();
        if ( dat == null || m_IsLibrary) { // ずかん
            data = GetDrawItem(GetDataIdx(user_has_pilot_id, false));
        } else {
            DrawItem.ConvertArgToDrawItem(dat, ref data);
        }

        SetDetailIn(data, true, fade_sec, play_se);

        SetListPhase((int)LIST_PHASE.DETAIL_INIT);
    }
}
