/*
 * Builds and runs a scrollable menu list of trail krieger units, showing either the player's owned
 * units or, in library mode, every master entry with a dictionary number, as a five-per-row icon
 * grid or a one-per-row info panel. Init creates the shared text materials, fills m_ItemDataList
 * through InitDataList, and then gives the item count and the three callbacks DrawItemUpdate,
 * DrawItemSet and DrawItemClear to a MenuListItemManager, which calls them by data index.
 * ListUpdate steps a phase machine: in SCROLL a tap goes to the callback, and a long press moves
 * to DETAIL_INIT. DETAIL_INIT builds a status view once the menu fade is over, and DETAIL holds
 * until that view finishes and then returns to SCROLL. The m_IsIconList and m_IsLibrary flags and
 * the shared materials decide layout, text and colour in every draw callback.
 */
using UnityEngine;
using System.Collections.Generic;

// トレイルクリーガーリスト
internal class MenuListTrailKrieger : MenuListBase
{
    /* ステータス */
    // アイコン一覧
    public const float TRAILKRIEGER_ICON_HEIGHT = 200.0f;
    /// <summary>
    /// Column width for both layouts, because GetItemWidth returns it in info mode too; with five
    /// per row the grid is 600 units wide.
    /// </summary>
    public const float TRAILKRIEGER_ICON_WIDTH = 120.0f;
    /// <summary>
    /// Equals the -78 y offset given as a literal to the name label in UpdateDrawItemThumbText.
    /// </summary>
    public const float TRAILKRIEGER_ICON_NAME_HEIGHT = 78f;
    /// <summary>
    /// Equals the -110 y offset given as a literal to the parameter labels and their plate.
    /// </summary>
    public const float TRAILKRIEGER_ICON_PARAM_HEIGHT = 110f;
    // 情報一覧
    public const float TRAILKRIEGER_INFO_HEIGHT = 190.0f;
    /// <summary>
    /// Declared but not read by the methods here; the info row count in use is the private
    /// TRAILKRIEGER_LINE_NUM.
    /// </summary>
    public const int TRAILKRIEGER_INFO_LINE_NUM = 7;

    // アイコンアイテムパラメータ
    private enum INFO_PARAM
    {
        /// <summary>
        /// Used as indexes into each draw object's m_InfoParams, and MAX is the count of labels
        /// created; a value label follows its _LABEL entry so the two are set up as a pair.
        /// </summary>
        LEVEL,
        NAME,
        LIFE_LABEL,LIFE,
        ATTACK_LABEL,ATTACK,
        SPEED_LABEL,SPEED,
        SLOT_LABEL,SLOT,
        SKILL_NAME,
        SKILL_TIMER,

        MAX
    }

    // 一覧
    /** ステータス **/
    // １行に配置する数（アイコン一覧時にのみ有効）
    private const int TRAILKRIEGER_NUM_ONE_LINE = 5;
    // 表示行数
    private const int TRAILKRIEGER_LINE_NUM = 7;


    /// <summary>
    /// IN and END are aliases, so a phase set to IN runs the SCROLL case of ListUpdate and END runs
    /// the NONE case.
    /// </summary>
    public enum LIST_PHASE
    {
        NONE = 0,   // なにもしない状態
        SCROLL,     // スクロール中
        SORT_SETTING,   // ソート設定中
        SORT,           // ソート表示中
        DETAIL_INIT,    // 詳細表示開始
        DETAIL,         // 詳細表示
        IN = SCROLL,    // 表示: スクロール
        END = NONE,     // 非表示: なにもしない
    }

    // ライブラリ表示か
    private bool m_IsLibrary = false;

    // マテリアル
    private enum FontColor
    {
        /// <summary>
        /// Keys into m_Mat; Max is only the loop bound in Init, so a new colour must come before it
        /// and also needs a case in Init's switch.
        /// </summary>
        White,
        Gray,
        Black,
        Yellow,
        Red,
        Cyan,
        Green,
        LightGreen,
        Max
    }

    /// <summary>
    /// One material per FontColor, copied from the menu text prefab and shared by every label that
    /// uses that colour, so changing one (as AddMaterial does) recolours every label that uses it.
    /// </summary>
    private Dictionary<FontColor, Material> m_Mat;

    // 背景板マテリアル
    private Material m_PlateMat;

    // マテリアル
    private enum FadeMat
    {
        /// <summary>
        /// Each X_INVISIBLE fades a colour from opaque to transparent and each INVISIBLE_X fades it
        /// back in. The two-line thumbnail gives the upper text an X_INVISIBLE and the lower text
        /// an INVISIBLE_X, so the two fade in opposite directions.
        /// </summary>
        WHITE_INVISIBLE,
        INVISIBLE_WHITE,
        YELLOW_INVISIBLE,
        INVISIBLE_YELLOW,
        RED_INVISIBLE,
        CYAN_INVISIBLE,
        GREEN_INVISIBLE
    }

    /// <summary>
    /// All FadeMaterial components sit on one GameObject created under m_ObjRoot, one component per
    /// FadeMat value.
    /// </summary>
    private Dictionary<FadeMat, FadeMaterial> m_FadeMaterial;

    /// <summary>
    /// Only the base constructor runs; Init must be called before any list operation, because it
    /// creates the materials, data list and item manager that the other methods use.
    /// </summary>
    public MenuListTrailKrieger(MenuSceneMain parent) : base(parent)
    {
    }

    /// <summary>
    /// Tells the base class which list kind this is; the value is fixed.
    /// </summary>
    protected override MenuListBase.ListItem GetListItem()
    {
		return ListItem.Trail;
    }

    /// <summary>
    /// Icon cells are 200 high and info rows 190, so after changing m_IsIconList the list must be
    /// resized before the new height takes effect.
    /// </summary>
    protected override float GetItemHeight()
    {
        return m_IsIconList ? TRAILKRIEGER_ICON_HEIGHT : TRAILKRIEGER_INFO_HEIGHT;
    }

    protected override float GetItemWidth()
    {
        return TRAILKRIEGER_ICON_WIDTH;
    }

    /// <summary>
    /// Order matters: the materials and m_ItemDataList must exist before InitDataList, and
    /// InitDataList sets the final m_ItemMax that m_ListItemManager.Init receives. The first
    /// m_ItemMax below is an estimate that InitDataList replaces with the real list count.
    /// m_ObjRoot from the base class must already exist, because the fade object is parented to it.
    /// </summary>
    public void Init(float scroll_y, Vector2 ofs_list, Vector2 ofs, Vector2 size,
        SelectCallback proc = null,
        GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.GET,
        bool enable_takeoff = false, bool isLibrary = false,
        bool icon_list = true, int blank_line = 0)
    {
        // データリスト作成
        m_ItemMax = (isLibrary) ? RobotTable.Get().Length : UserHasTrailKriegerManager.Length();
        // 選択対象外アイテム有無
        m_EnableTakeoff = enable_takeoff;
        // ライブラリか
        m_IsLibrary = isLibrary;
        // アイコンリスト表示するか
        m_IsIconList = icon_list;
        // Icon mode packs five items per row, and info mode puts one item on each row.
        if (m_IsIconList)
        {
            m_ItemNumOneLine = TRAILKRIEGER_NUM_ONE_LINE;
        }
        else
        {
            m_ItemNumOneLine = 1;
        }

        // 表示基準
        m_ViewOfs = ofs;
        // 表示サイズ
        m_ViewSize = size;
        // リスト基準
        m_ListOfs = ofs_list;
        // Run after m_ListOfs is set, because the list offset is derived from the fields assigned
        // just above.
        UpdateListOffset();
        // 空行数
        m_BlankLine = blank_line;

        // 背景板マテリアル作成
        m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
        // Black at 60 percent alpha; this is the plate drawn behind thumbnail parameter text.
        m_PlateMat.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);

        // 文字色マテリアル作成
        m_Mat = new Dictionary<FontColor, Material>();
        // For each colour a menu text prefab is instantiated only to copy its text material and is
        // then destroyed, so every FontColor starts from the same shader and settings.
        for (int i = 0; i < (int)FontColor.Max; ++i)
        {
            // テキストオブジェクトからマテリアルを取得
            GameObject menu_text = MenuSceneBase.InstantiateMenuText();
            // new Material copies the renderer's material before the instance is destroyed on the
            // next line, so the copy outlives the prefab instance.
            m_Mat[(FontColor)i] = new Material(menu_text.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
            // GameObject.Destroy is deferred to the end of the frame, which also keeps the copy on
            // the line above valid.
            GameObject.Destroy(menu_text);

            switch ((FontColor)i)
            {
                // 明るい白
            case FontColor.White:
                m_Mat[(FontColor)i].color = new Color(1.0f, 1.0f, 1.0f);
                break;
                // 暗い白
            case FontColor.Gray:
                m_Mat[(FontColor)i].color = new Color(0.7f, 0.7f, 0.7f);
                break;
                // 黒
            case FontColor.Black:
                m_Mat[(FontColor)i].color = new Color(0.0f, 0.0f, 0.0f);
                break;
                // 黄色
            case FontColor.Yellow:
                m_Mat[(FontColor)i].color = new Color(1.0f, 1.0f, 0.1f);
                break;
                // 赤
            case FontColor.Red:
                m_Mat[(FontColor)i].color = new Color(1.0f, 0.0f, 0.1f);
                break;
                // 青
            case FontColor.Cyan:
                m_Mat[(FontColor)i].color = new Color(0.1f, 0.95f, 1.0f);
                break;
                // 緑
            case FontColor.Green:
                m_Mat[(FontColor)i].color = new Color(0.0f, 1.0f, 0.3f);
                break;
                //　黄緑
            case FontColor.LightGreen:
                m_Mat[(FontColor)i].color = new Color(0.2f, 1.0f, 0.4f);
                break;
            }
        }

        // テキスト色フェードコンポーネント
        GameObject go = new GameObject();
        // Parenting to m_ObjRoot means the fade components are destroyed with the list root.
        go.transform.parent = m_ObjRoot.transform;
        m_FadeMaterial = new Dictionary<FadeMat, FadeMaterial>();
        // Enum.GetValues visits every FadeMat value, so each one gets its own component and
        // dictionary entry before any draw callback reads m_FadeMaterial.
        foreach (FadeMat mat in System.Enum.GetValues(typeof(FadeMat)))
        {
            // Several FadeMaterial components of the same type are added to one GameObject; the
            // dictionary is the only way to tell them apart.
            m_FadeMaterial[mat] = go.AddComponent<FadeMaterial>();
            switch (mat)
            {
                case FadeMat.WHITE_INVISIBLE:
                    m_FadeMaterial[mat].Init(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f));
                    break;
                case FadeMat.INVISIBLE_WHITE:
                    m_FadeMaterial[mat].Init(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f));
                    break;
                case FadeMat.YELLOW_INVISIBLE:
                    m_FadeMaterial[mat].Init(new Color(1.0f, 1.0f, 0.1f, 1.0f), new Color(1.0f, 1.0f, 0.1f, 0.0f));
                    break;
                case FadeMat.INVISIBLE_YELLOW:
                    m_FadeMaterial[mat].Init(new Color(1.0f, 1.0f, 0.1f, 0.0f), new Color(1.0f, 1.0f, 0.1f, 1.0f));
                    break;
                case FadeMat.RED_INVISIBLE:
                    m_FadeMaterial[mat].Init(new Color(1.0f, 0.0f, 0.1f, 1.0f), new Color(1.0f, 0.0f, 0.1f, 0.0f));
                    break;
                case FadeMat.CYAN_INVISIBLE:
                    m_FadeMaterial[mat].Init(new Color(0.1f, 0.95f, 1.0f, 1.0f), new Color(0.1f, 0.95f, 1.0f, 0.0f));
                    break;
                case FadeMat.GREEN_INVISIBLE:
                    m_FadeMaterial[mat].Init(new Color(0.0f, 1.0f, 0.3f, 1.0f), new Color(0.0f, 1.0f, 0.3f, 0.0f));
                    break;
            }
        }

        // 描画アイテム作成と初期化
        m_ItemDataList = new List<DrawItem>();
        // Fills and sorts m_ItemDataList and resets m_ItemMax to its count, for example 31 owned
        // units give 31.
        InitDataList(rule);

        // 一覧作成
        m_ListItemManager = new MenuListItemManager();
        // The manager receives the three draw callbacks and calls them with indexes into
        // m_ItemDataList, so the data list must not shrink while items are drawn.
        m_ListItemManager.Init(
            m_ItemName,
            m_ItemNumOneLine,
            new Vector2(GetItemWidth(), GetItemHeight()),
            m_ItemMax, scroll_y, ofs, size,
            DrawItemUpdate,
            DrawItemSet,
            DrawItemClear,
            enable_takeoff,
            m_BlankLine
        );
        // A null proc leaves the current m_CallbackProc unchanged rather than clearing it.
        if (proc != null)
        {
            m_CallbackProc = proc;
        }
    }

    private void Update()
    {
    }

    // リスト更新
    public void ListUpdate()
    {
        // m_Phase is stored as an int so that the base SetListPhase signature can be used; it is
        // cast back to LIST_PHASE here.
        switch ((LIST_PHASE)m_Phase)
        {
            // 動作なし
            case LIST_PHASE.NONE:
                break;
            // スクロール中
            case LIST_PHASE.SCROLL:
                // A true result from UpdateScroll is handled as a tap. A long press is checked
                // only when there was no tap in this call.
                if (m_ListItemManager.UpdateScroll())
                {
                    // アイテムアイコンタッチ
                    int idx = GetTouchItemIdx();
                    // GetTouchItemIdx gives -1 when no item is under the touch, and the callback
                    // receives the DrawItem itself, not its index.
                    if (idx != -1 && m_CallbackProc != null)
                    {
                        m_CallbackProc(m_ItemDataList[idx]);
                    }
                }
                else if (m_ListItemManager.GetMenuScroll().IsLongPress())
                {
                    // A long press opens details only for a real entry: not the takeoff entry and
                    // marked IS_BLANK 0. In library mode the entry must also have ZUKAN_STATE
                    // FULL; a missing IS_BLANK or ZUKAN_STATE key blocks it.
                    int idx = GetTouchItemIdx();
					// ダイアログ出すのは入手済みかつマジックナンバー以外
					if ( idx != -1 && m_ItemDataList [idx].data [ (int)DrawItem.DATA.DATA_TYPE ] != (int)DrawItem.DATA_TYPE.TAKEOFF && m_ItemDataList[idx].data.ContainsKey((int)DrawItem.DATA.IS_BLANK) && m_ItemDataList[idx].data[(int)DrawItem.DATA.IS_BLANK] == 0)
					{
						// ライブラリならFULLのみ
						if( m_IsLibrary == false || (m_IsLibrary == true && m_ItemDataList[idx].data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE) && m_ItemDataList[idx].data[(int)DrawItem.DATA.ZUKAN_STATE] == (int)DrawItem.ZUKAN_STATE.FULL))
						{
							// ステータスウィンドウが存在したら消す
	                        if (m_StatusViewBase != null)
	                        {
	                            // Any status view already open is destroyed first so that only one
	                            // exists when DETAIL_INIT creates the next.
	                            GameObject.Destroy(m_StatusViewBase.gameObject);
	                            m_StatusViewBase = null;
	                        }

	                        // This only records the item; the view itself is built in the
	                        // DETAIL_INIT case of a later ListUpdate call.
	                        SetDetailIn(m_ItemDataList[idx], true, 0.1f, true);

	                        // From here on, scrolling and taps are not processed until the detail
	                        // view finishes and the phase goes back to SCROLL.
	                        SetListPhase((int)LIST_PHASE.DETAIL_INIT);
						}
					}
				}
                break;
            // ソート設定中
            case LIST_PHASE.SORT_SETTING:
                break;
            // ソート表示中
            case LIST_PHASE.SORT:
                break;
            // 情報ウィンドウ準備
            case LIST_PHASE.DETAIL_INIT:
                {
                    // メニュータッチ有効ではない場合 それ以外の処理をしないようにする
                    if (m_Parent.IsMenuFade())
                    {
                        // The phase stays DETAIL_INIT, so the view is built on the first call
                        // after the menu fade has ended.
                        break;
                    }

                    // ロボット詳細
                    StatusViewRobo view = StatusViewRobo.Create(m_Parent, m_ObjRoot, "RoboStatus", true);

                    // Owned lists read level and user id from the owned record; library lists only
                    // know the master id and show the defaults below.
                    bool isHasBox = !m_IsLibrary;
                    // The key picked depends on both the data type and isHasBox, so owned entries
                    // and master entries store their id under different DATA slots.
                    int idKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)m_StatusViewItem.data[(int)DrawItem.DATA.DATA_TYPE], isHasBox);
                    // Defaults for library mode: level "1" and user id "-1", with only trail_id
                    // overwritten.
                    string trail_id = "1";
                    string trail_level = "1";
                    string trail_user_id = "-1";

                    // 所持データからリスト表示に必要なデータを取得する
                    if (isHasBox)
                    {
                        // The record is looked up by the item's key. If no record matches, the
                        // record fetched by key 1 is used instead.
                        T_user_has_robot user_has_trail = UserHasTrailKriegerManager.Get(m_StatusViewItem.data[idKey]);
                        if (user_has_trail == null)
                        {
                            user_has_trail = UserHasTrailKriegerManager.Get(1);
                        }
                        {
                            trail_id = user_has_trail.trail_id;
                            trail_level = user_has_trail.trail_level;
                            trail_user_id = user_has_trail.user_trail_id;
                        }
                    }
                    else
                    {
                        // In library mode the id key holds the master robot id, turned into the
                        // string that SetView expects.
                        trail_id = m_StatusViewItem.data[idKey].ToString();
                    }

                    // Both button switches come from base class flags read here; the favourite
                    // button is also passed a second argument of false.
                    view.SetBtnPersonalEnable(m_EnableStatusPersonalBtn);
                    view.SetLeftBtnEnable(m_EnableDetailDialogFavorite, false);

                    // SetView gets all three values as strings: master id, level and user trail
                    // id.
                    view.SetView(trail_id, trail_level, trail_user_id);
                    // Frame-out is switched on only in library mode.
                    view.SetFrameOutEnable(m_IsLibrary);
                    view.In();

                    m_StatusViewBase = view;

                    // The view is stored in m_StatusViewBase so that the DETAIL case can poll it
                    // and a later long press can destroy it.
                    SetListPhase((int)LIST_PHASE.DETAIL);
                }
                break;
            case LIST_PHASE.DETAIL:
                // Polled each call; the list stays in DETAIL until the view reports that it is
                // finished.
                if (m_StatusViewBase.IsFinished())
                {
                    // The detail view is closed first, then visible items are redrawn so changes
                    // made in the view show, and only then do taps work again.
                    SetDetailOut(true);
                    // Refreshes the visible rows through the DrawItemUpdate callback, which
                    // rebuilds name, parameter and selectable state.
                    m_ListItemManager.UpdateDrawItem();
                    SetListPhase((int)LIST_PHASE.SCROLL);
                }
                break;
        }
    }

    /// <summary>
    /// Sets the phase without any checks; the next ListUpdate call acts on the new value.
    /// </summary>
    public override void SetListPhase(int phase)
    {
        m_Phase = phase;
    }

    // データリスト作成
    protected override void InitDataList(GameDefine.SORT_RULE sort)
    {
        // The list is rebuilt from scratch on each call, so any re-sort or reload gives fresh
        // DrawItems.
        m_ItemDataList.Clear();

        // マスターデータ取得
        M_robot[] robot_master = RobotTable.Get();
        // robot_param_master is fetched but not read in this method.
        M_robot_param[] robot_param_master = RobotParamTable.Get();

        // Library mode lists master entries and marks which ones the player has, while the other
        // mode lists only owned records.
        if (m_IsLibrary)
        {
            // 図鑑番号のあるトレイルのみ
            foreach (M_robot robot in robot_master)
            {
                // 表示しないトレイルか
                if (int.Parse(robot.dictionary_number) <= 0)
                {
                    // int.Parse throws on a dictionary_number that is not an integer; zero or
                    // negative numbers keep the entry out of the library.
                    continue;
                }

                // 図鑑データ検索
                T_user_has_robot_dictionary dictionary = UserHasTrailDictionaryManager.Get(robot.id);

                // リストに出す情報をセット
                DrawItem item = new DrawItem();
                // マスターからのconvert
                DrawItem.ConvertArgToDrawItem(robot, ref item, 1);

                // No dictionary record means never obtained: IS_MISSING 1, and ZUKAN_STATE is left
                // as the conversion set it.
                if (dictionary != null)
                {
                    // 入手済み
                    item.data[(int)DrawItem.DATA.IS_MISSING] = 0;
                    // 入手状態
                    if (dictionary.status == "full")
                    {
                        // ZUKAN_STATE maps status "full" to 2, "half" to 1 and anything else to 0;
                        // only 2 reveals the name and allows the detail view.
                        item.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawItem.ZUKAN_STATE.FULL;
                    }
                    else if (dictionary.status == "half")
                    {
                        item.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawItem.ZUKAN_STATE.HALF;
                    }
                    else
                    {
                        item.data[(int)DrawItem.DATA.ZUKAN_STATE] = (int)DrawItem.ZUKAN_STATE.CLOSE;
                    }
                }
                else
                {
                    // 未入手
                    item.data[(int)DrawItem.DATA.IS_MISSING] = 1;
                }

                // The selectable callback is optional; when it is absent IS_SELECTABLE keeps
                // whatever the conversion wrote.
                if (m_IsSelectableProc != null)
                {
                    item.data[(int)DrawItem.DATA.IS_SELECTABLE] = (int)m_IsSelectableProc(item);
                }

                // リストに追加
                m_ItemDataList.Add(item);
            }
        }
        else
        {
            // Owned mode is delegated to the helper, which uses its default of true and so applies
            // the invisibility, selectable and priority callbacks.
            CreateTrailKriegerDataList();
        }

        // ソート
        DataListSort(sort);
        // m_ItemMax follows the actual list after filtering, so the counter text and layout use
        // the count left after hidden entries are skipped.
        m_ItemMax = m_ItemDataList.Count;

        // リスト数
        if (m_ListNumEnable)
        {
            UpdateListItemNumText();
        }
    }

    /// <summary>
    /// With enbale_box_space true, each owned record is converted and run through the optional
    /// invisibility, selectability and sort priority callbacks. With false, records whose trail_id
    /// parses to 0 are skipped and no callbacks are applied.
    /// </summary>
    private void CreateTrailKriegerDataList(bool enbale_box_space = true)
    {
        // トレイルクリーガーを取得してリストに出す情報をセット

        // ソート用パラメータを計算
        List<T_user_has_robot> trail_array = UserHasTrailKriegerManager.Get();
        // The loop bound comes from Length() rather than the list's Count, so the two are expected
        // to agree.
        int trail_array_num = UserHasTrailKriegerManager.Length();

        m_ItemDataList.Clear();
        // The call in this file passes no argument, so the true branch runs.
        if (enbale_box_space)
        {
            for (int i = 0; i < trail_array_num; ++i)
            {
                DrawItem item = new DrawItem();
                DrawItem.ConvertArgToDrawItem(trail_array[i], ref item);

                // Items the invisibility callback rejects are dropped before they are counted, so
                // they never take a slot or an index.
                if (m_IsInvisibleProc != null && m_IsInvisibleProc(item))
                {
                    continue;
                }

                // The callback's result is cast to int before it is stored in the item's data.
                if (m_IsSelectableProc != null)
                {
                    item.data[(int)DrawItem.DATA.IS_SELECTABLE] = (int)m_IsSelectableProc(item);
                }

                // SORT_PRIORITY is set before DataListSort runs in InitDataList, so the priority
                // callback can change the order.
                if (m_SortPriorityProc != null)
                {
                    item.data[(int)DrawItem.DATA.SORT_PRIORITY] = m_SortPriorityProc(item);
                }

                m_ItemDataList.Add(item);
            }
        }
        else
        {
            foreach (T_user_has_robot process in trail_array)
            {
                // int.Parse throws on a trail_id that is not an integer.
                if (int.Parse(process.trail_id) == 0)
                {
                    continue;
                }

                DrawItem item = new DrawItem();
                DrawItem.ConvertArgToDrawItem(process, ref item);
                m_ItemDataList.Add(item);
            }
        }
    }

    /// <summary>
    /// Called by the item manager to refresh an existing draw object, and by DrawItemSet at its
    /// end, so text and selectable state are always rebuilt after positioning.
    /// </summary>
    protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
    {
        // 名前とパラメータをセットする
        UpdateDrawItemThumbText(item, request_data_index);

        // The selectable state is updated after the text, from the same DrawItem.
        UpdateItemSelectable(item, m_ItemDataList[request_data_index]);
    }
    // 選択状態オブジェクトセット
    protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
    {
        // Draw objects are pooled by the item manager, so every child is created only when null
        // and then reused. is_create_root_obj asks for a layer pass over new sprites, and
        // is_create_text asks for the touch handlers to be attached.
        Vector3 ofs = Vector3.zero;
        bool is_create_root_obj = false;
        bool is_create_text = false;

        // アイテムデータ
        DrawItem item_data = m_ItemDataList[request_data_index];

        M_robot robot_data = null;
        M_robot_param param_data = null;

        // テイクオフ用無しデータならマジックナンバー12を入れておく
        // アイコンリストのみ
        bool is_takeoff = false;
        // The takeoff entry gets no info text and a takeoff icon instead of a unit icon.
        if (item_data.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.TAKEOFF)
        {
            is_takeoff = true;
        }

		// 未入手なら空欄表示
		bool is_blank = false;
		// Only library entries are marked IS_MISSING, so owned lists never take the blank icon
		// branch.
		if (item_data.data.ContainsKey((int)DrawItem.DATA.IS_MISSING) && item_data.data[(int)DrawItem.DATA.IS_MISSING] == 1)
		{
			is_blank = true;
		}

        // 項目データ登録
        if (item.m_Root == null)
        {
            // Both flags are raised only when the root is created, so touch handlers are attached
            // once for each pooled root and not again when it is reused.
            is_create_root_obj = true;
            is_create_text = true;
            item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
            item.m_Root.transform.parent = m_ListItemManager.GetItemRoot().transform;
            item.m_Root.transform.localPosition = Vector3.zero;
        }

        // m_IconSprites is created together with m_Obj; DrawItemClear checks it before calling
        // SpriteClear.
        if (item.m_Obj == null)
        {
            item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
            item.m_Obj.transform.parent = item.m_Root.transform;
            item.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
        }
        else
        {
            item.m_Obj.SetActive(true);
        }

        // s = info bg
        if (item.m_InfoBG == null)
        {
            // The card frame is created hidden and is switched on later only in info mode.
            GameObject ssObj = MenuSceneBase.InstantiateMenuSsSprite();
            ssObj.transform.parent = item.m_Obj.transform;
            item.m_InfoBG = ssObj.GetComponent<MenuSprite>();
            // The second argument is passed to ChangeAnime together with the frame asset path.
            item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/list_waku_card_ssa", 1);
            item.m_InfoBG.transform.localPosition = new Vector3(-58.0f, 99.0f, 20.0f);
            item.m_InfoBG.SetRenderEnable(false);
        }
        // e = info bg

        if (item.m_InfoParams == null)
        {
            // One MenuText is created for each INFO_PARAM value, so the indexes match the enum
            // from 0 to MAX-1.
            item.m_InfoParams = new Dictionary<int, MenuText>();
            // MAX here is 12, the count of labels.
            int n = (int)INFO_PARAM.MAX;
            for (int i = 0; i < n; ++i)
            {
                GameObject textObj = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(textObj, m_Layer, true);
                textObj.transform.parent = item.m_Obj.transform;
                item.m_InfoParams[i] = textObj.GetComponent<MenuText>();
                // Value labels are right-anchored so that numbers line up on the right; labels and
                // names are left-anchored.
                if (i == (int)INFO_PARAM.LIFE
                    || i == (int)INFO_PARAM.ATTACK
                    || i == (int)INFO_PARAM.SPEED
                    || i == (int)INFO_PARAM.SLOT
                )
                {
                    item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleRight);
                }
                else
                {
                    item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleLeft);
                }
                item.m_InfoParams[i].SetAlignment(TextAlignment.Center);
                item.m_InfoParams[i].SetShadow(false);
                item.m_InfoParams[i].transform.gameObject.SetActive(false);
                // Every label starts hidden and inactive; only the info-mode branch below turns
                // them on.
                item.m_InfoParams[i].SetRenderEnable(false, false);
            }

        }

        // init marks a newly requested entry; it gets the "new" sprite, played and placed at
        // DrawIcon.LOCAL_POS_NEW.
        if (init)
        {
            item.SetSpriteNew();
            item.m_RootSprite.Play(0, -1, true);
            item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
        }

        // The card frame is drawn only as the background of an info row.
        if (m_IsIconList == false)
        {
            item.m_InfoBG.SetRenderEnable(true);
        }
        else
        {
            item.m_InfoBG.SetRenderEnable(false);
        }

        // magic number
        // アイコンリストだったら操作できなくする
        if (m_IsIconList || is_takeoff == true)
        {
            // Icon mode and the takeoff entry deactivate every info label, so a pooled object used
            // in info mode earlier does not show stale text.
            int n = (int)INFO_PARAM.MAX;
            for (int i = 0; i < n; ++i)
            {
                item.m_InfoParams[i].transform.gameObject.SetActive(false);
            }
        }
        else if (m_IsIconList == false)
        {
            // 武器情報
            robot_data = RobotTable.Get(item_data.data[(int)DrawItem.DATA.ROBOT_ID]);
            // パラメータ情報
            param_data = RobotParamTable.Get(item_data.data[(int)DrawItem.DATA.ROBOT_ID].ToString(),item_data.data[(int)DrawItem.DATA.LEVEL].ToString());

            // 武器情報からスキル内容を取得
            T_user_has_robot user_has_trail = null;
            // A KEY of 0 means no owned record, as for library items, so user_has_trail stays
            // null.
            if (item_data.data[(int)DrawItem.DATA.KEY] != 0)
            {
                user_has_trail = UserHasTrailKriegerManager.Get(item_data.data[(int)DrawItem.DATA.KEY]);
            }
            // The skill level comes from the DrawItem, not from the owned record.
            int skill_level = item_data.data[(int)DrawItem.DATA.ACTIVE_SKILL_LEVEL];
            // robot_data must not be null here; a ROBOT_ID missing from RobotTable makes this line
            // and the label cases throw.
            M_skill skill = TrailSkillTable.Get(robot_data.skill_id);
            M_skill_timer skill_timer = null;
            // Three cases. With no skill, skill_timer stays null. With a skill but no owned
            // record, the timer is looked up from the skill id and level. With both, the timer
            // comes from the owned record through GetSkillTimerWithChip.
            if (skill == null || user_has_trail == null)
            {
                if (skill != null)
                {
                    skill_timer = TrailSkillTable.GetSkillTimer(skill.id, skill_level.ToString());
                }
            }
            else
            {
                // スキルチップはスキルタイマー切り替え型
                skill_timer = TrailSkillTable.GetSkillTimer(UserHasTrailKriegerManager.GetSkillTimerWithChip(user_has_trail));
            }

            // 一覧項目描画
            int n = (int)INFO_PARAM.MAX;
            for (int i = 0; i < n; ++i)
            {
                Vector3 info_ofs = Vector3.zero;
                FontColor font_color = FontColor.White;
                bool shadow = false;
                bool active = true;

                // スロット項目透過
                if (i == (int)INFO_PARAM.SLOT_LABEL || i == (int)INFO_PARAM.SLOT)
                {
                    // Slot labels are made active but not rendered, so they take no visible space
                    // in this row layout.
                    active = false;
                }

                // The second argument of SetRenderEnable is false here, and SetActive(true)
                // follows it.
                item.m_InfoParams[i].SetRenderEnable(active, false);
                item.m_InfoParams[i].transform.gameObject.SetActive(true);
                switch ((INFO_PARAM)i)
                {
                    case INFO_PARAM.LEVEL:
                        {
                            // レベル
                            int level = item_data.data[(int)DrawItem.DATA.LEVEL];
                            // The master's default cap is used unless an owned record exists, in
                            // which case the manager gives that unit's own cap.
                            int max_level = int.Parse(robot_data.max_level_default);
                            if (user_has_trail != null)
                            {
                                // user_trail_id is parsed with int.Parse and throws if it is not
                                // an integer.
                                max_level = UserHasTrailKriegerManager.GetMaxLevel(int.Parse(user_has_trail.user_trail_id));
                            }
                            item.m_InfoParams[i].SetText("Lv." + level.ToString() + " / " + max_level.ToString());
                            info_ofs = new Vector3(56.0f, 43.0f, -20.0f);
                            // At or over the cap the level is yellow with a shadow. For example
                            // "Lv.50 / 50" is yellow and "Lv.49 / 50" is black.
                            if (level >= max_level)
                            {
                                font_color = FontColor.Yellow;
                                shadow = true;
                            }
                            else
                            {
                                font_color = FontColor.Black;
                            }
                        }
                        break;
                    case INFO_PARAM.NAME:
                        {
                            // 名前
                            item.m_InfoParams[i].SetText(StringTable.Instance.GetText(robot_data.name_text_id));
                            info_ofs = new Vector3(-44.0f, 73.0f, -20.0f);
                        }
                        break;
                    case INFO_PARAM.LIFE_LABEL:
                        {
                            item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_life"));
                            info_ofs = new Vector3(56.0f, 15.0f, -20.0f);
                        }
                        break;

                    case INFO_PARAM.LIFE:
                        {
                            // 体力
                            item.m_InfoParams[i].SetText(param_data.vitality);
                            info_ofs = new Vector3(224.0f, 15.0f, -20.0f);
                            font_color = FontColor.LightGreen;
                        }
                        break;
                    case INFO_PARAM.ATTACK_LABEL:
                        {
                            item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_atk"));
                            info_ofs = new Vector3(290.0f, 15.0f, -20.0f);
                        }
                        break;
                    case INFO_PARAM.ATTACK:
                        {
                            // 攻撃力
                            item.m_InfoParams[i].SetText(param_data.attack);
                            info_ofs = new Vector3(458.0f, 15.0f, -20.0f);
                            font_color = FontColor.LightGreen;
                        }
                        break;
                    case INFO_PARAM.SPEED_LABEL:
                        {
                            item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_spd"));
                            info_ofs = new Vector3(56.0f, -13.0f, -20.0f);
                        }
                        break;
                    case INFO_PARAM.SPEED:
                        {
                            // 移動スピード
                            item.m_InfoParams[i].SetText(param_data.mobility);
                            info_ofs = new Vector3(224.0f, -13.0f, -20.0f);
                            font_color = FontColor.LightGreen;
                        }
                        break;
                    case INFO_PARAM.SKILL_NAME:
                        {
                            // スキル名
                            if (skill != null)
                            {
                                // The skill name text and the level come from separate sources:
                                // the name from the skill's text id, the level from
                                // ACTIVE_SKILL_LEVEL.
                                item.m_InfoParams[i].SetText(StringTable.Instance.GetText(skill.name_text_id) + "Lv." + skill_level.ToString());
                            }
                            else
                            {
                                // This fixed text is shown directly when there is no skill,
                                // without a StringTable lookup.
                                item.m_InfoParams[i].SetText("スキルなし");
                            }
                            info_ofs = new Vector3(56.0f, -41.0f, -20.0f);
                            font_color = FontColor.Yellow;
                        }
                        break;
                    case INFO_PARAM.SKILL_TIMER:
                        {
                            // スキルタイマー
                            if (skill_timer != null)
                            {
                                // The timer label prefix is joined to the timer's own name text;
                                // with no timer the label is empty but still active.
                                item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_list_thumb_param_timer") + StringTable.Instance.GetText(skill_timer.name_text_id));
                            }
                            else
                            {
                                item.m_InfoParams[i].SetText(string.Empty);
                            }
                            info_ofs = new Vector3(56.0f, -69.0f, -20.0f);
                            font_color = FontColor.Yellow;
                        }
                        break;
                }
                // The shadow and material are applied after the switch, so cases without a
                // font_color of their own are drawn White without a shadow.
                item.m_InfoParams[i].SetShadow(shadow);
                item.m_InfoParams[i].SetShadowPos(new Vector3(1.5f, -1.0f, 0.5f));
                // SLOT_LABEL and SLOT have no case, so they keep a zero offset and white material,
                // hidden by their render flag.
                item.m_InfoParams[i].SetMaterial(m_Mat[font_color]);
                item.m_InfoParams[i].transform.localPosition = info_ofs;
            }
        }

        if (m_IsIconList)
        {
            // アイコンの場合複数項目なので位置設定必要
            ofs.x = (request_data_index % TRAILKRIEGER_NUM_ONE_LINE) * GetItemWidth();
            // Grid position from the index: column index % 5 and row index / 5. For example index
            // 7 gives x = 2 × 120 = 240 and y = -(1 × 200) = -200, then m_Ofs is added.
            ofs.y = -(request_data_index / TRAILKRIEGER_NUM_ONE_LINE) * GetItemHeight();
            ofs.x += m_Ofs.x;
            ofs.y += m_Ofs.y;

            item.m_Obj.transform.localPosition = Vector3.zero;
        }
        else
        {
            ofs.x = 0;
            // In info mode each row sits one row height lower: index 3 gives y = -570 before m_Ofs
            // is added.
            ofs.y = -request_data_index * GetItemHeight();
            ofs.x += m_Ofs.x;
            ofs.y += m_Ofs.y;

            // The info row body is moved 5 units lower inside its root.
            item.m_Obj.transform.localPosition = new Vector3(0.0f, -5.0f, 0.0f);
        }

        // The root, not m_Obj, carries the list position, so children keep their own local
        // offsets.
        item.m_Root.transform.localPosition = ofs;

        // Icon choice: takeoff first, then the blank icon for missing library entries, otherwise
        // the unit icon plus a raid attacker mark when GetMainRaid returns a record.
        if (is_takeoff)
        {
            if (item.SetIconTakeoff())
            {
                is_create_root_obj = true;
            };
        }
		else if (is_blank)
		{
			if (item.SetIconBlankTrail())
			{
				is_create_root_obj = true;
			};
		}
        else
        {
            // アイコン描画
            if (item.SetIconTrail(item_data.data[(int)DrawItem.DATA.ROBOT_ID], m_IsIconList))
            {
                is_create_root_obj = true;
            }
            // boss_category_id is parsed with int.Parse before it is passed to the sprite.
            T_raid_killer raidData = RaidAttackerManager.GetMainRaid(item_data.data[(int)DrawItem.DATA.ROBOT_ID], null);
            if (raidData != null)
            {
                if (item.SetSpriteRaidAttacker(false, int.Parse(raidData.boss_category_id)))
                {
                    is_create_root_obj = true;
                }
            }
        }

        // タッチテータ生成
        string touch_name = GetItemColName() + request_data_index.ToString();
        // The collision name is the column name plus the data index; DrawItemClear removes it by
        // the same name, so the two must be built the same way.
        Vector3 touch_ofs = Vector3.zero;
        if (m_IsIconList == false)
        {
            touch_ofs.x = INFO_COL_OFFSET_X;
        }
        // In info mode the touch area is moved by INFO_COL_OFFSET_X and resized to INFO_COL_WIDTH
        // by item height plus INFO_COL_HEIGHT_SHORT; icon mode keeps the default size.
        item.m_IconRoot.CreateCollision(touch_name, touch_ofs);
        if (m_IsIconList == false)
        {
            TouchCollisionManager.Instance.SetSize(touch_name, new Vector2(INFO_COL_WIDTH, GetItemHeight() + INFO_COL_HEIGHT_SHORT));
        }

        // Text and selectable state are built only after the icon and touch area exist.
        DrawItemUpdate(item, request_data_index);

        // オブジェクトのレイヤー設定
        if (is_create_root_obj)
        {
            // New sprites take the list's layer; reused objects keep the layer they already have.
            MenuSceneBase.SetLayer(item.m_Root, m_Layer, true);
        }

        if (is_create_text)
        {
            // Handlers are set only on a newly created root, so they are attached once per pooled
            // object.
            item.m_IconRoot.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(ItemTouchBeganProc);
            item.m_IconRoot.m_TouchMovedProc = new MenuSpriteBase.TouchMovedProc(ItemTouchMovedProc);
            item.m_IconRoot.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(ItemTouchEndedProc);
        }
    }


    /// <summary>
    /// Builds the icon-mode name and up to two parameter lines under the icon. Text, colour and
    /// plate depend on takeoff, missing, library state and the parameter keys chosen by
    /// GetDrawItemThumbParamKey.
    /// </summary>
    private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index)
    {
        // The name label is created once and reused; its position matches
        // TRAILKRIEGER_ICON_NAME_HEIGHT.
        if (item.m_IconName == null)
        {
            GameObject newLabel = MenuSceneBase.InstantiateMenuText();
            MenuSceneBase.SetLayer(newLabel, m_Layer, true);
            newLabel.transform.parent = item.m_Obj.transform;
            item.m_IconName = newLabel.GetComponent<MenuText>();
            item.m_IconName.transform.localPosition = new Vector3(0.0f, -78.0f, -50.0f);
            item.m_IconName.SetAnchor(TextAnchor.MiddleCenter);
            item.m_IconName.SetAlignment(TextAlignment.Center);
            item.m_IconName.SetShadow(false);
        }
        // Two parameter labels are created at the same position, one for each line of a two-line
        // display.
        if (item.m_IconParams == null)
        {
            item.m_IconParams = new Dictionary<int, MenuText>();
            for (int i = 0; i < 2; ++i)
            {
                GameObject newLabelObj = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(newLabelObj, m_Layer, true);
                newLabelObj.transform.parent = item.m_Obj.transform;
                newLabelObj.transform.localPosition = new Vector3(0.0f, -110.0f, -50.0f);
                item.m_IconParams[i] = newLabelObj.GetComponent<MenuText>();
                item.m_IconParams[i].SetCharacterSize(10.0f);
                item.m_IconParams[i].SetAnchor(TextAnchor.MiddleCenter);
                item.m_IconParams[i].SetAlignment(TextAlignment.Center);
                item.m_IconParams[i].SetShadow(false);
                item.m_IconParams[i].SetRenderEnable(false, false);
            }
        }

        // データ取得
        DrawItem item_data = m_ItemDataList[request_data_index];

        // テイクオフ用データかアイコンリスト以外なら表示しない
        if (item_data.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.TAKEOFF || m_IsIconList == false)
        {
            // The takeoff entry and info mode show no thumbnail text or plate; they return before
            // any table lookup.
            item.m_IconName.SetRenderEnable(false, false);
            item.m_IconParams[0].SetRenderEnable(false, false);
            item.m_IconParams[1].SetRenderEnable(false, false);

            if (item.m_IconParamBG != null)
            {
                item.m_IconParamBG.SetVisible(false);
            }
            // This early return keeps the plate hidden, because SetIconParamBG at the end is not
            // reached.
            return;
        }


        bool is_missing = false;
        // 未入手かどうか
        if (item_data.data.ContainsKey((int)DrawItem.DATA.IS_MISSING) && item_data.data[(int)DrawItem.DATA.IS_MISSING] == 1)
        {
            is_missing = true;
        }

        // 未入手か図鑑で完全入手でなければ名前を伏せる
        if ( is_missing  || (m_IsLibrary && item_data.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE) && item_data.data[(int)DrawItem.DATA.ZUKAN_STATE] != (int)DrawItem.ZUKAN_STATE.FULL))
        {
            // Missing entries and library entries that are not FULL show "???" in gray at size 10.
            item.m_IconName.SetText("???");
            item.m_IconName.SetMaterial(m_Mat[FontColor.Gray]);
            item.m_IconName.SetCharacterSize(10.0f);
        }
        else
        {
            M_robot robotData = RobotTable.Get(item_data.data[(int)DrawItem.DATA.ROBOT_ID]);

            // トレイル名
            string robotName = StringTable.Instance.GetText(robotData.weapon_main_name_id);
            item.m_IconName.SetText(robotName);
            // Longer names get a smaller font: a 6-character name uses 7, and a 5-character name
            // uses 8.
            if (robotName.Length >= 6)
            {
                item.m_IconName.SetCharacterSize(7.0f); // 7フォント
            }
            else
            {
                item.m_IconName.SetCharacterSize(8.0f); // 8フォント
            }
            // Attribute 1 gives red, 2 cyan and 3 green; any other value leaves the name's
            // material as it was.
            switch (int.Parse(robotData.attr_id))
            {
                case 1:
                    item.m_IconName.SetMaterial(m_Mat[FontColor.Red]);
                    break;
                case 3:
                    item.m_IconName.SetMaterial(m_Mat[FontColor.Green]);
                    break;
                case 2:
                    item.m_IconName.SetMaterial(m_Mat[FontColor.Cyan]);
                    break;
                default:
                    break;
            }
        }
        item.m_IconName.SetRenderEnable(true,false);

        int[] upDownTextKey = new int[2];// 上下の行
        // The library shows the dictionary number and the owned list shows the level; a second key
        // of -1 means there is only one line.
        GetDrawItemThumbParamKey(DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER, out upDownTextKey[0], out upDownTextKey[1], m_IsLibrary ? DrawItem.DATA.DICTIONARY_NUMBER : DrawItem.DATA.LEVEL, m_IsLibrary);
        // Selects the two-line branch, which uses the fade materials instead of fixed colours.
        bool is_double_text = (upDownTextKey [1] != -1);

        // 図鑑データの場合白黒テキスト描画(取得済み、未取得はtxt別)
        if (is_missing || (m_IsLibrary && item_data.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE) && item_data.data[(int)DrawItem.DATA.ZUKAN_STATE] != (int)DrawItem.ZUKAN_STATE.FULL))
        {
            // Hidden or partly known library entries show one white line with the dictionary text,
            // taken from ZUKAN_ID.
            item.m_IconParams[0].SetRenderEnable(true, false);
            item.m_IconParams[1].SetRenderEnable(false, false);
            item.m_IconParams[0].SetMaterial(m_Mat[FontColor.White]);

            // 入手状態を表示する
            item.m_IconParams[0].SetText( GetThumbParamText(item_data,DrawItem.DATA.ZUKAN_ID));
            // The plate is drawn here because this branch returns before the shared SetIconParamBG
            // call at the end.
            item.SetIconParamBG(95.0f, 30.0f, new Vector3(0.0f, -110.0f, 0.0f), m_PlateMat);
            return;
        }
        else if (is_double_text == false)       // １行テキスト
        {
            FontColor itemColor = FontColor.White;
            // Colour only changes for level (yellow at cap), battle type (1 red, 3 green, 2 cyan)
            // and slots; other keys stay white.
            switch ((DrawItem.DATA)upDownTextKey[0])
            {
                case DrawItem.DATA.LEVEL:
                        {
                            T_user_has_robot UserHasRobot = UserHasTrailKriegerManager.Get(item_data.data[(int)DrawItem.DATA.KEY]);
                            int MaxLevel =  UserHasTrailKriegerManager.GetMaxLevel(UserHasRobot);
                            if (item_data.data[upDownTextKey[0]] >= MaxLevel)
                            {
                                itemColor = FontColor.Yellow;
                            }
                        }
                        break;
                case DrawItem.DATA.BATTLE_TYPE:
                        if (item_data.data[upDownTextKey[0]] == 1)
                        {
                            itemColor = FontColor.Red;
                        }
                        else if (item_data.data[upDownTextKey[0]] == 3)
                        {
                            itemColor = FontColor.Green;
                        }
                        else if (item_data.data[upDownTextKey[0]] == 2)
                        {
                            itemColor = FontColor.Cyan;
                        }
                    break;
                // The slot count turns yellow only when it is nonzero and equal to the equipped
                // count: 3 of 3 is yellow, and 0 with 0 equipped stays white.
                case DrawItem.DATA.SLOT_NUM:
                        // スロットが全部埋まっていたら黄色文字
                        if (item_data.data[upDownTextKey[0]] != 0 && item_data.data[upDownTextKey[0]] == item_data.data[(int)DrawItem.DATA.EQUIP_NUM])
                        {
                            itemColor = FontColor.Yellow;
                        }
                    break;
                default:
                    break;
            }

            item.m_IconParams[0].SetRenderEnable(true,false);
            item.m_IconParams[0].SetMaterial(m_Mat[itemColor]);
            item.m_IconParams[0].SetText(GetThumbParamText(item_data,(DrawItem.DATA)upDownTextKey[0]));
            item.m_IconParams[1].SetRenderEnable(false, false);
        }
        else        // ２行テキスト
        {
            // The upper line starts from the white opaque-to-transparent fade and the lower line
            // from the reverse, changed only by the rules below.
            FadeMat upColor = FadeMat.WHITE_INVISIBLE;
            FadeMat downColor = FadeMat.INVISIBLE_WHITE;
            switch ((DrawItem.DATA)upDownTextKey[0])
            {
                case DrawItem.DATA.LEVEL:
                        {
                            T_user_has_robot UserHasRobot = UserHasTrailKriegerManager.Get(item_data.data[(int)DrawItem.DATA.KEY]);
                            int MaxLevel =  UserHasTrailKriegerManager.GetMaxLevel(UserHasRobot);
                            if (item_data.data[upDownTextKey[0]] >= MaxLevel)
                            {
                                upColor = FadeMat.YELLOW_INVISIBLE;
                            }
                        }
                        break;
                case DrawItem.DATA.BATTLE_TYPE:
                        if (item_data.data[upDownTextKey[0]] == 1)
                        {
                            upColor = FadeMat.RED_INVISIBLE;
                        }
                        else if (item_data.data[upDownTextKey[0]] == 3)
                        {
                            upColor = FadeMat.GREEN_INVISIBLE;
                        }
                        else if (item_data.data[upDownTextKey[0]] == 2)
                        {
                            upColor = FadeMat.CYAN_INVISIBLE;
                        }
                    break;
                case DrawItem.DATA.SLOT_NUM:
                        // スロットが全部埋まっていたら黄色文字
                        if (item_data.data[upDownTextKey[0]] != 0 && item_data.data[upDownTextKey[0]] == item_data.data[(int)DrawItem.DATA.EQUIP_NUM])
                        {
                            upColor = FadeMat.YELLOW_INVISIBLE;
                        }
                    break;
                default:
                    break;
            }
            // The lower line changes colour only for level, to the yellow fade-in when at cap.
            switch ((DrawItem.DATA)upDownTextKey[1])
            {
                case DrawItem.DATA.LEVEL:
                        {
                            T_user_has_robot UserHasRobot = UserHasTrailKriegerManager.Get(item_data.data[(int)DrawItem.DATA.KEY]);
                            int MaxLevel =  UserHasTrailKriegerManager.GetMaxLevel(UserHasRobot);
                            if (item_data.data[upDownTextKey[1]] >= MaxLevel)
                            {
                                downColor = FadeMat.INVISIBLE_YELLOW;
                            }
                        }
                        break;
                default:
                    break;
            }

            item.m_IconParams[0].SetRenderEnable(true,false);
            // The material is taken from the shared FadeMaterial component, so every thumbnail
            // with the same key uses the same fading material.
            item.m_IconParams[0].SetMaterial(m_FadeMaterial[upColor].GetMaterial());
            item.m_IconParams[0].SetText(GetThumbParamText(item_data,(DrawItem.DATA)upDownTextKey[0]));
            item.m_IconParams[1].SetRenderEnable(true,false);
            item.m_IconParams[1].SetMaterial(m_FadeMaterial[downColor].GetMaterial());
            item.m_IconParams[1].SetText(GetThumbParamText(item_data,(DrawItem.DATA)upDownTextKey[1]));
        }

        item.SetIconParamBG(95.0f, 30.0f, new Vector3(0.0f, -110.0f, 0.0f), m_PlateMat);
    }

    /// <summary>
    /// The touch collision is removed before the draw object is cleared, using the same name
    /// DrawItemSet created.
    /// </summary>
    protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index)
    {
        // タッチ停止して削除
        TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
        // SpriteClear runs only when m_IconSprites exists; DrawItemSet creates that dictionary
        // together with m_Obj.
        item.Clear();
        if(item.m_IconSprites != null)
        {
        item.SpriteClear();
        }
    }

    // 一覧内のアイテム数テキスト更新
    public override void UpdateListItemNumText()
    {
        if (m_ListNumText != null)
        {
            int itemNum = 0;
            int max = 0;
            if (m_IsLibrary)
            {
                itemNum = 0;
                max = RobotTable.Get().Length;
            }
            else
            {
                // Counts owned units against storage capacity, leaving out the takeoff entry when
                // one is enabled: 31 items with takeoff give "30/" plus the cap.
                itemNum = m_ItemMax - (m_EnableTakeoff ? 1 : 0);
                max = UserStatusManager.GetTrailStorageMax();
            }

            m_ListNumText.SetText(itemNum.ToString() + "/" + max.ToString());
        }
    }

    /// <summary>
    /// Flips m_IsIconList and enlarges the button slightly; ListSwitchTouchEndedProc restores the
    /// scale.
    /// </summary>
    private void ListSwitchTouchBeganProc(MenuSpriteBase sprite)
    {
		m_IsIconList = !m_IsIconList;
        sprite.transform.localScale = new Vector3(1.0f, 1.05f, 1.0f);
    }

    private void ListSwitchTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        sprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// Recomputes row width, item count and scroll offset after a layout or data change. Unless
    /// reset_scroll is set, it keeps the same relative scroll position.
    /// </summary>
    protected override void Resize(bool reset_scroll)
    {
        if (m_IsIconList)
        {
            m_ItemNumOneLine = TRAILKRIEGER_NUM_ONE_LINE;
        }
        else
        {
            m_ItemNumOneLine = 1;
        }
        m_ItemMax = m_ItemDataList.Count;
        float scroll_item_num_offset = 0.0f;
        if (!reset_scroll)
        {
            scroll_item_num_offset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
            float upper_offset = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
            float lower_offset = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
            float camera_size_h = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
            float scroll_height = m_ListItemManager.GetCalcScrollHeight(m_ItemMax, m_ItemNumOneLine, GetItemHeight(), m_BlankLine)
                - camera_size_h;
            // The upper share of the overflow is kept as a fraction of the new scrollable height.
            // For example upper 100, lower 300 and scroll_height 800 give 100 / 400 × -800 = -200.
            scroll_item_num_offset = upper_offset / (upper_offset + lower_offset) * -scroll_height;
        }
        // The list offset is recomputed before ItemResize so that the manager receives the current
        // values.
        UpdateListOffset();
        m_ListItemManager.ItemResize(
            m_ItemNumOneLine,
            new Vector2(GetItemWidth(), GetItemHeight()),
            m_ItemMax, scroll_item_num_offset,
            m_ViewOfs, m_ViewSize,
            m_BlankLine
        );
    }

    /// <summary>
    /// Returns the smaller of the data count and the window capacity, for example 3 items in a
    /// 35-slot window give 3.
    /// </summary>
    public int GetItemNum()
    {
        return m_ItemMax < m_ListItemManager.GetItemNumWindow() ? m_ItemMax : m_ListItemManager.GetItemNumWindow();
    }

    public void SetListSwitch(bool is_icon_list)
    {
    }

    /// <summary>
    /// Returns the current mode: true for the icon grid, false for the info rows.
    /// </summary>
    public bool GetListSwitch()
    {
        return m_IsIconList;
    }

    // リスト画面中に詳細画面を開く(既に開いている場合は強制変更)
    public void SetDetailIn(int user_has_trail_id, float fade_sec = 0.1f, bool play_se =true)
    {
        // ステータスウィンドウが存在したら消す
        if (m_StatusViewBase != null)
        {
            GameObject.Destroy(m_StatusViewBase.gameObject);
            m_StatusViewBase = null;
        }
        // リストで出すためのパラメータを取得
        T_user_has_robot user_has_robot = UserHasTrailKriegerManager.Get(user_has_trail_id);
        // The owned record is converted exactly as in the owned list, so the detail view gets the
        // same DrawItem data as from a long press.
        DrawItem item = new DrawItem();
        DrawItem.ConvertArgToDrawItem(user_has_robot, ref item);

        // As with a long press, this only queues the detail view; ListUpdate must then run the
        // DETAIL_INIT case to build it.
        SetDetailIn(item, true, fade_sec, play_se);
        SetListPhase((int)LIST_PHASE.DETAIL_INIT);
    }

    // リスト画面中に詳細画面を開く(既に開いている場合は強制変更)
    public void SetDetailInZukan(int trail_id, float fade_sec = 0.1f, bool play_se = true)
    {
        // ステータスウィンドウが存在したら消す
        if (m_StatusViewBase != null)
        {
            GameObject.Destroy(m_StatusViewBase.gameObject);
            m_StatusViewBase = null;
        }
        // リストで出すためのパラメータを取得
        M_robot m_robo = RobotTable.Get(trail_id);
        DrawItem item = new DrawItem();
        // The argument 1 matches the conversion used when the library list is built, so this item
        // looks the same as a long-pressed library entry.
        DrawItem.ConvertArgToDrawItem(m_robo, ref item, 1);

        // The phase change sends the next ListUpdate call into DETAIL_INIT, where the library path
        // reads the master id from the item.
        SetDetailIn(item, true, fade_sec, play_se);
        SetListPhase((int)LIST_PHASE.DETAIL_INIT);
    }

    // 文字色マテリアルの色設定
    private void AddMaterial(FontColor font, Color color)
    {
        // Recolours the shared material, which changes every label that uses this FontColor, not
        // one item.
        m_Mat[font].color = color;
    }
}
