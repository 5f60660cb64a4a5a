/*
 * Shows robot parts as a scrolling menu list, either every row of the parts catalogue (library
 * mode) or the parts the user owns, and either as an icon grid five to a row or as one info card
 * per row. Init builds the shared text and fade materials, fills m_ItemDataList through
 * InitDataList, and then hands the item count and three callbacks to a MenuListItemManager. The
 * manager calls DrawItemSet, DrawItemUpdate and DrawItemClear with indices into m_ItemDataList as
 * items are laid out and released, so that list and m_ItemMax must stay in step. ListUpdate is the
 * per-frame driver: it moves between the scroll phase and a parts-info phase and passes the
 * touched item to the selection callback.
 */
using System.Collections.Generic;

/// <summary>
/// Menu list for robot parts. Layout, touch and sorting helpers come from MenuListBase, and this
/// class supplies the parts data and the per-item drawing.
/// </summary>
internal class MenuListParts
    : MenuListBase
{
    public MenuListParts(MenuSceneMain parent)
        : base(parent)
    {
    }

    /// <summary>
    /// Tells the base class which kind of list this is, so shared base code can branch on it.
    /// </summary>
    protected override MenuListBase.ListItem GetListItem()
    {
        return MenuListBase.ListItem.Parts;
    }

    /// <summary>
    /// Row pitch of the list: 170 for icon cells and 190 for info cards. DrawItemSet and the
    /// scroll-height calculation in Resize both use it, so changing it moves items and the scroll
    /// range together.
    /// </summary>
    protected override float GetItemHeight()
    {
        return (m_IsIconList ? MenuListParts.PARTS_ICON_HEIGHT : MenuListParts.PARTS_INFO_HEIGHT);
    }

    /// <summary>
    /// The cell width is 120 in both modes. Only the icon grid uses it for placement, because info
    /// mode always puts column 0 at x = 0.
    /// </summary>
    protected override float GetItemWidth()
    {
        return MenuListParts.PARTS_ICON_WIDTH;
    }

    /// <summary>
    /// Sets up the list and must run before ListUpdate. It uses m_ObjRoot at the fade-material
    /// step, so that root has to exist already. When proc is null, any callback already stored is
    /// left as it is.
    /// </summary>
    public void Init(MenuSceneMain parent, float scroll_y, UnityEngine.Vector2 ofs_list, UnityEngine.Vector2 ofs, UnityEngine.Vector2 size, MenuListBase.SelectCallback proc = null, GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.GET, bool isLibrary = false, bool icon_list = true)
    {
        // A first count only. InitDataList replaces it with the real size of m_ItemDataList before
        // the manager is created.
        this.m_ItemMax = (isLibrary ? RobotPartsTable.Get().Length : UserHasPartsManager.Length());
        this.m_IsLibrary = isLibrary;
        this.m_IsIconList = icon_list;
        // The icon grid puts PARTS_NUM_ONE_LINE (5) items on a row, and the info layout puts one
        // per row.
        if (this.m_IsIconList)
        {
            this.m_ItemNumOneLine = MenuListParts.PARTS_NUM_ONE_LINE;
        }
        else
        {
            this.m_ItemNumOneLine = 1;
        }

        this.m_ViewOfs = ofs;
        this.m_ViewSize = size;
        this.m_ListOfs = ofs_list;
        this.UpdateListOffset();
        // Translucent black (alpha 0.6) plate material, passed to SetIconParamBG to sit behind the
        // thumbnail text.
        this.m_PlateMat = new UnityEngine.Material(UnityEngine.Shader.Find("GUI/Text Shader"));
        this.m_PlateMat.color = new UnityEngine.Color(0f, 0f, 0f, 0.6f);
        this.m_FontMaterial = new Dictionary<MenuListParts.FontColor, UnityEngine.Material>();
        // Builds one material per FontColor value. Each one copies the material of a freshly made
        // menu-text prefab, and the prefab is then destroyed. Because every colour has its own
        // Material copy, setting one colour does not tint the others.
        foreach (object fontColorValue in System.Enum.GetValues(typeof(MenuListParts.FontColor)))
        {
            MenuListParts.FontColor fontColor = (MenuListParts.FontColor)fontColorValue;
            UnityEngine.GameObject gameObject = MenuSceneBase.InstantiateMenuText();
            this.m_FontMaterial[fontColor] = new UnityEngine.Material(gameObject.transform.FindChild("Text").GetComponent<UnityEngine.MeshRenderer>().material);
            UnityEngine.Object.Destroy(gameObject);
            switch (fontColor)
            {
                case MenuListParts.FontColor.White:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(1f, 1f, 1f);
                    break;
                case MenuListParts.FontColor.Black:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(0f, 0f, 0f);
                    break;
                case MenuListParts.FontColor.Yellow:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(1f, 1f, 0.1f);
                    break;
                case MenuListParts.FontColor.Red:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(1f, 0f, 0.1f);
                    break;
                case MenuListParts.FontColor.Cyan:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(0.1f, 0.95f, 1f);
                    break;
                case MenuListParts.FontColor.Green:
                    this.m_FontMaterial[fontColor].color = new UnityEngine.Color(0f, 1f, 0.3f);
                    break;
            }
        }

        // A single GameObject under the list root holds one FadeMaterial component for each
        // FadeMat value. Being parented to m_ObjRoot, it is destroyed along with the root.
        UnityEngine.GameObject objFadeMat = new UnityEngine.GameObject();
        objFadeMat.transform.parent = this.m_ObjRoot.transform;
        this.m_FadeMaterial = new Dictionary<MenuListParts.FadeMat, FadeMaterial>();
        foreach (object fadeMatValue in System.Enum.GetValues(typeof(MenuListParts.FadeMat)))
        {
            MenuListParts.FadeMat fadeMat = (MenuListParts.FadeMat)fadeMatValue;
            this.m_FadeMaterial[fadeMat] = objFadeMat.AddComponent<FadeMaterial>();
            // Each fade runs between one colour at full alpha and the same colour at alpha 0, in
            // the direction its name gives. For example, RED_INVISIBLE starts at opaque (1, 0,
            // 0.1) and ends at alpha 0.
            switch (fadeMat)
            {
                case MenuListParts.FadeMat.WHITE_INVISIBLE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(1f, 1f, 1f), new UnityEngine.Color(1f, 1f, 1f, 0f));
                    break;
                case MenuListParts.FadeMat.INVISIBLE_WHITE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(1f, 1f, 1f, 0f), new UnityEngine.Color(1f, 1f, 1f));
                    break;
                case MenuListParts.FadeMat.YELLOW_INVISIBLE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(1f, 1f, 0.1f), new UnityEngine.Color(1f, 1f, 0.1f, 0f));
                    break;
                case MenuListParts.FadeMat.INVISIBLE_YELLOW:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(1f, 1f, 0.1f, 0f), new UnityEngine.Color(1f, 1f, 0.1f));
                    break;
                case MenuListParts.FadeMat.RED_INVISIBLE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(1f, 0f, 0.1f), new UnityEngine.Color(1f, 0f, 0.1f, 0f));
                    break;
                case MenuListParts.FadeMat.CYAN_INVISIBLE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(0.1f, 0.95f, 1f), new UnityEngine.Color(0.1f, 0.95f, 1f, 0f));
                    break;
                case MenuListParts.FadeMat.GREEN_INVISIBLE:
                    this.m_FadeMaterial[fadeMat].Init(new UnityEngine.Color(0f, 1f, 0.3f), new UnityEngine.Color(0f, 1f, 0.3f, 0f));
                    break;
            }

        }
        // The list is created before InitDataList, which clears and fills it and then sets
        // m_ItemMax from its final count.
        this.m_ItemDataList = new List<DrawItem>();
        this.InitDataList(rule);
        this.m_ListItemManager = new MenuListItemManager();
        // The manager receives the final item count and the three draw callbacks. From here on it
        // decides when each visible slot is set, updated or cleared.
        this.m_ListItemManager.Init(this.m_ItemName, this.m_ItemNumOneLine, new UnityEngine.Vector2(this.GetItemWidth(), this.GetItemHeight()), this.m_ItemMax, scroll_y, ofs, size, new MenuListItemManager.DrawItemUpdate(this.DrawItemUpdate), new MenuListItemManager.DrawItemSet(this.DrawItemSet), new MenuListItemManager.DrawItemClear(this.DrawItemClear), false, 0);
        // The callback is stored only when one is given, so a null proc keeps any earlier
        // callback.
        if (proc != null)
        {
            this.m_CallbackProc = proc;
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Call once per frame. m_Phase is an int, cast here to LIST_PHASE; phases other than SCROLL
    /// and PARTS_INFO do nothing.
    /// </summary>
    public void ListUpdate()
    {
        switch ((MenuListParts.LIST_PHASE)m_Phase)
        {
            case MenuListParts.LIST_PHASE.NONE:
                break;
            case MenuListParts.LIST_PHASE.SCROLL:
                // When UpdateScroll returns true, the touched item is looked up. A result of -1
                // means no item was touched, and otherwise the callback gets the DrawItem at that
                // index of m_ItemDataList.
                if (this.m_ListItemManager.UpdateScroll())
                {
                    int touchItemIdx = this.GetTouchItemIdx();
                    if (touchItemIdx != -1 && this.m_CallbackProc != null)
                    {
                        this.m_CallbackProc(this.m_ItemDataList[touchItemIdx]);
                    }
                }
                // While m_ViewDetail is set, the list moves to phase 4 (PARTS_INFO), and the
                // scroll is no longer updated from this method.
                if (this.m_ViewDetail)
                {
                    this.SetListPhase(4);
                }
                break;
            case MenuListParts.LIST_PHASE.SORT_SETTING:
                break;
            case MenuListParts.LIST_PHASE.SORT:
                break;
            case MenuListParts.LIST_PHASE.PARTS_INFO:
                // Once the detail view closes, the scroll is updated once and the phase goes back
                // to 1 (SCROLL).
                if (!this.m_ViewDetail)
                {
                    this.m_ListItemManager.UpdateScroll();
                    this.SetListPhase(1);
                }
                break;
        }
    }

    /// <summary>
    /// Stores the raw int. The values follow LIST_PHASE order: 0 NONE, 1 SCROLL, 2 SORT_SETTING, 3
    /// SORT, 4 PARTS_INFO.
    /// </summary>
    public override void SetListPhase(int phase)
    {
        this.m_Phase = phase;
    }

    /// <summary>
    /// Rebuilds m_ItemDataList from scratch, then sorts it and resets m_ItemMax. In owned mode the
    /// invisible filter can drop items, so m_ItemMax can end up smaller than the number of parts
    /// owned.
    /// </summary>
    protected override void InitDataList(GameDefine.SORT_RULE sort)
    {
        this.m_ItemDataList.Clear();
        M_robot_parts[] allParts = RobotPartsTable.Get();
        if (this.m_IsLibrary)
        {
            // Library mode adds every catalogue row, and none of them is filtered out.
            foreach (M_robot_parts m_robot_parts in allParts)
            {
                DrawItem drawItem = new DrawItem();
                DrawItem.ConvertArgToDrawItem(m_robot_parts, ref drawItem, 1);
                // The row whose id is "0" is still added but flagged IS_BLANK = 1, so the library
                // count includes it.
                if (m_robot_parts.id == "0")
                {
                    drawItem.data[(int)DrawItem.DATA.IS_BLANK] = 1;
                }

                this.m_ItemDataList.Add(drawItem);
            }
        }
        else
        {
            this.CreatePartsDataList(true);
        }

        // Sorting runs after every item is built, so any SORT_PRIORITY and SELECTABLE values set
        // during building are already in place.
        base.DataListSort(sort);
        this.m_ItemMax = this.m_ItemDataList.Count;
        // The count label is refreshed only when enabled, and it reads the m_ItemMax just set
        // above.
        if (this.m_ListNumEnable)
        {
            this.UpdateListItemNumText();
        }
    }

    /// <summary>
    /// Fills m_ItemDataList from the owned parts. If the manager returns null it returns at once,
    /// and since InitDataList has already cleared the list, the list stays empty.
    /// </summary>
    private void CreatePartsDataList(bool enbale_box_space = true)
    {
        List<T_user_has_robot_parts> ownedParts = UserHasPartsManager.Get();
        if (ownedParts == null)
        {
            return;
        }

        int ownedCount = UserHasPartsManager.Length();
        this.m_ItemDataList.Clear();
        if (enbale_box_space)
        {
            // The loop runs up to UserHasPartsManager.Length(), not the list's own Count. Items
            // rejected by m_IsInvisibleProc are skipped, and each optional proc that is set writes
            // its result into the item's data array.
            for (int i = 0; i < ownedCount; i++)
            {
                DrawItem drawItem = new DrawItem();
                DrawItem.ConvertArgToDrawItem(ownedParts[i], ref drawItem);
                if (this.m_IsInvisibleProc != null && this.m_IsInvisibleProc(drawItem))
                {
                    continue;
                }

                if (this.m_IsSelectableProc != null)
                {
                    drawItem.data[(int)DrawItem.DATA.SELECTABLE] = (int)this.m_IsSelectableProc(drawItem);
                }

                if (this.m_SortPriorityProc != null)
                {
                    drawItem.data[(int)DrawItem.DATA.SORT_PRIORITY] = this.m_SortPriorityProc(drawItem);
                }

                this.m_ItemDataList.Add(drawItem);
            }
        }
        else if (ownedCount > 0)
        {
            // This branch applies none of the procs. It only leaves out entries whose
            // robot_parts_id is "-1".
            foreach (T_user_has_robot_parts t_user_has_robot_parts in ownedParts)
            {
                if (t_user_has_robot_parts.robot_parts_id != "-1")
                {
                    DrawItem drawItem = new DrawItem();
                    DrawItem.ConvertArgToDrawItem(t_user_has_robot_parts, ref drawItem);
                    this.m_ItemDataList.Add(drawItem);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the parts of a slot that change without rebuilding it: the thumbnail text and the
    /// selectable state of the DrawItem at request_data_index.
    /// </summary>
    protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
    {
        this.UpdateDrawItemThumbText(item, request_data_index);
        base.UpdateItemSelectable(item, this.m_ItemDataList[request_data_index]);
    }

    /// <summary>
    /// Lays out one slot for the DrawItem at request_data_index. Child objects are created only
    /// when missing, so a DrawObj that has been used before keeps its objects and just gets new
    /// content and positions. needsLayer and needsTouchProcs start out true only when the root
    /// itself is new.
    /// </summary>
    protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
    {
        UnityEngine.Vector3 localPosition = UnityEngine.Vector3.zero;
        bool needsLayer = false;
        bool needsTouchProcs = false;
        DrawItem drawItem = this.m_ItemDataList[request_data_index];
        M_robot_parts mPartsData = null;
        // The numeric parts id in the DrawItem is turned into a string to find the catalogue row.
        // Info mode uses that row for the category and name texts.
        mPartsData = RobotPartsTable.Get(drawItem.data[(int)DrawItem.DATA.PARTS_ID].ToString());
        if (item.m_Root == null)
        {
            needsLayer = true;
            needsTouchProcs = true;
            item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
            item.m_Root.transform.parent = this.m_ListItemManager.GetItemRoot().transform;
            item.m_Root.transform.localPosition = UnityEngine.Vector3.zero;
        }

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

        // The card frame starts hidden, and only the info layout below turns it on.
        if (item.m_InfoBG == null)
        {
            UnityEngine.GameObject gameObject = MenuSceneBase.InstantiateMenuSsSprite();
            gameObject.transform.parent = item.m_Obj.transform;
            item.m_InfoBG = gameObject.GetComponent<MenuSprite>();
            item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/list_waku_card_ssa", 1);
            item.m_InfoBG.transform.localPosition = new UnityEngine.Vector3(-58, 99f, 20);
            item.m_InfoBG.SetRenderEnable(false);
        }

        if (item.m_InfoParams == null)
        {
            item.m_InfoParams = new Dictionary<int, MenuText>();
            // Creates PARAM.MAX (4) info texts, matching the four-step loops below. Each starts
            // inactive.
            for (int i = 0; i < (int)MenuListParts.PARAM.MAX; i++)
            {
                UnityEngine.GameObject gameObject = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(gameObject, this.m_Layer, true);
                gameObject.transform.parent = item.m_Obj.transform;
                item.m_InfoParams[i] = gameObject.GetComponent<MenuText>();
                item.m_InfoParams[i].SetAnchor(UnityEngine.TextAnchor.MiddleLeft);
                item.m_InfoParams[i].SetAlignment(UnityEngine.TextAlignment.Left);
                item.m_InfoParams[i].SetShadow(false);
                item.m_InfoParams[i].gameObject.SetActive(false);
            }
        }

        // For a freshly initialised item, the "new" marker sprite is shown, played from frame 0
        // and placed at DrawIcon.LOCAL_POS_NEW.
        if (init)
        {
            item.SetSpriteNew();
            item.m_RootSprite.Play(0, -1, true);
            item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
        }

        // Icon mode hides all four info texts and the frame. Because slots are reused, this has to
        // run every time the slot is set.
        if (this.m_IsIconList)
        {
            for (int j = 0; j < 4; j++)
            {
                item.m_InfoParams[j].transform.gameObject.SetActive(false);
            }

            item.m_InfoBG.SetRenderEnable(false);
        }
        else if (!this.m_IsIconList)
        {
            item.m_InfoBG.SetRenderEnable(true);
            // Info layout: text 0 shows the category, 1 the part name, 2 the attribute label, and
            // 3 the attribute value coloured by battle type.
            for (int k = 0; k < 4; k++)
            {
                UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;
                item.m_InfoParams[k].transform.gameObject.SetActive(true);
                switch (k)
                {
                    case 0:
                        item.m_InfoParams[k].SetText(RobotPartsTable.GetPartsCategoryName(mPartsData));
                        pos = new UnityEngine.Vector3(-44, 73f, -10f);
                        break;
                    case 1:
                        item.m_InfoParams[k].SetText(RobotPartsTable.GetPartsName(mPartsData));
                        pos = new UnityEngine.Vector3(56, 15f, -10f);
                        break;
                    case 2:
                        item.m_InfoParams[k].SetText(StringTable.Instance.GetText("icon_list_thumb_param_attr"));
                        pos = new UnityEngine.Vector3(56, -15f, -10f);
                        break;
                    case 3:
                        // Battle types 1, 2 and 3 are shown in red, cyan and green. The string key
                        // is "attr_name_0" followed by the number, so type 2 gives "attr_name_02"
                        // in cyan.
                        switch (drawItem.data[(int)DrawItem.DATA.BATTLE_TYPE])
                        {
                            case 1:
                                item.m_InfoParams[k].SetText(StringTable.Instance.GetText("attr_name_0" + drawItem.data[(int)DrawItem.DATA.BATTLE_TYPE]));
                                item.m_InfoParams[k].SetMaterial(this.m_FontMaterial[MenuListParts.FontColor.Red]);
                                break;
                            case 2:
                                item.m_InfoParams[k].SetText(StringTable.Instance.GetText("attr_name_0" + drawItem.data[(int)DrawItem.DATA.BATTLE_TYPE]));
                                item.m_InfoParams[k].SetMaterial(this.m_FontMaterial[MenuListParts.FontColor.Cyan]);
                                break;
                            case 3:
                                item.m_InfoParams[k].SetText(StringTable.Instance.GetText("attr_name_0" + drawItem.data[(int)DrawItem.DATA.BATTLE_TYPE]));
                                item.m_InfoParams[k].SetMaterial(this.m_FontMaterial[MenuListParts.FontColor.Green]);
                                break;
                            default:
                                // Any other battle type blanks both the label (text 2) and the
                                // value, so no label is left without a value.
                                item.m_InfoParams[2].SetText(string.Empty);
                                item.m_InfoParams[k].SetText(string.Empty);
                                break;
                        }

                        pos = new UnityEngine.Vector3(126, -15f, -10f);
                        break;
                }

                item.m_InfoParams[k].transform.localPosition = pos;
            }
        }

        // Set draw position
        if (this.m_IsIconList)
        {
            // Grid position from the index. For index 7: x = (7 % 5) * 120 = 240 and y = -(7 / 5)
            // * 170 = -170, and then m_Ofs is added.
            localPosition.x = (request_data_index % MenuListParts.PARTS_NUM_ONE_LINE) * this.GetItemWidth();
            localPosition.y = -(float)(request_data_index / MenuListParts.PARTS_NUM_ONE_LINE) * this.GetItemHeight();
            localPosition.x += m_Ofs.x;
            localPosition.y += m_Ofs.y;
            item.m_Obj.transform.localPosition = UnityEngine.Vector3.zero;
        }
        else
        {
            localPosition.x = 0f;
            // One card per row. For index 3: y = -3 * 190 = -570, with x fixed at m_Ofs.x.
            localPosition.y = (float)(-(float)request_data_index) * this.GetItemHeight();
            localPosition.x += m_Ofs.x;
            localPosition.y += m_Ofs.y;
            // m_Obj sits 5 units lower in info mode and at zero in icon mode. It is set on every
            // call because a slot may have been laid out in the other mode before.
            item.m_Obj.transform.localPosition = new UnityEngine.Vector3(0, -5f, 0);
        }

        item.m_Root.transform.localPosition = localPosition;

        // Set icon info
        if (item.SetIconParts(drawItem.data[(int)DrawItem.DATA.PARTS_ID]))
        {
            needsLayer = true;
        }

        // Make touch collider
        string key = this.GetItemColName() + request_data_index.ToString();
        UnityEngine.Vector3 colPos = UnityEngine.Vector3.zero;
        // In info mode the collider is moved by INFO_COL_OFFSET_X and widened to INFO_COL_WIDTH.
        // Its height is INFO_COL_HEIGHT_SHORT plus the 190 row pitch, so that it covers the card.
        if (!this.m_IsIconList)
        {
            colPos.x = MenuListParts.INFO_COL_OFFSET_X;
        }

        item.m_IconRoot.CreateCollision(key, colPos);
        if (!this.m_IsIconList)
        {
            TouchCollisionManager.Instance.SetSize(key, new UnityEngine.Vector2(MenuListParts.INFO_COL_WIDTH, MenuListParts.INFO_COL_HEIGHT_SHORT + this.GetItemHeight()));
        }

        // Set draw params
        this.DrawItemUpdate(item, request_data_index);

        // Finalize object setting
        if (needsLayer)
        {
            // The layer is set recursively on the whole root once all children exist, which also
            // covers the icon sprites added above.
            MenuSceneBase.SetLayer(item.m_Root, this.m_Layer, true);
        }

        if (needsTouchProcs)
        {
            // Set collision proc
            item.m_IconRoot.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(this.ItemTouchBeganProc);
            item.m_IconRoot.m_TouchMovedProc = new MenuSpriteBase.TouchMovedProc(this.ItemTouchMovedProc);
            item.m_IconRoot.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(this.ItemTouchEndedProc);
        }
    }

    /// <summary>
    /// Keeps the two small texts under the icon up to date. They are created once per slot at (0,
    /// -80, -50) with size 10 and start hidden. Info mode hides them and their plate.
    /// </summary>
    private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index)
    {
        if (item.m_IconParams == null)
        {
            item.m_IconParams = new Dictionary<int, MenuText>();
            for (int i = 0; i < 2; i++)
            {
                UnityEngine.GameObject gameObject = MenuSceneBase.InstantiateMenuText();
                MenuSceneBase.SetLayer(gameObject, this.m_Layer, true);
                gameObject.transform.parent = item.m_Obj.transform;
                gameObject.transform.localPosition = new UnityEngine.Vector3(0f, -80f, -50f);
                item.m_IconParams[i] = gameObject.GetComponent<MenuText>();
                item.m_IconParams[i].SetCharacterSize(10f);
                item.m_IconParams[i].SetAnchor(UnityEngine.TextAnchor.MiddleCenter);
                item.m_IconParams[i].SetAlignment(UnityEngine.TextAlignment.Center);
                item.m_IconParams[i].SetShadow(false);
                item.m_IconParams[i].SetRenderEnable(false, false);
            }
        }

        if (!this.m_IsIconList)
        {
            item.m_IconParams[0].SetRenderEnable(false, false);
            item.m_IconParams[1].SetRenderEnable(false, false);
            if (item.m_IconParamBG != null)
            {
                item.m_IconParamBG.SetVisible(false);
            }
        }
        else
        {
            DrawItem drawItem = this.m_ItemDataList[request_data_index];
            int[] paramKeys = new int[2];
            // This fills paramKeys[0] and paramKeys[1] with the DrawItem.DATA indices to show on the
            // thumbnail.
            this.GetDrawItemThumbParamKey(DrawItem.DATA_TYPE.USER_HAS_PARTS, out paramKeys[0], out paramKeys[1], DrawItem.DATA.PARTS_TYPE, false);
            // A second key of -1 means only one value is shown. In that case it uses a fixed font
            // material, and the second text stays hidden.
            bool hasSecondParam = paramKeys[1] != -1;
            if (!hasSecondParam)
            {
                MenuListParts.FontColor color = MenuListParts.FontColor.White;
                // The colour changes only when the key is BATTLE_TYPE: 1 red, 3 green, 2 cyan. Any
                // other key or value stays white.
                switch ((DrawItem.DATA)paramKeys[0])
                {
                    case DrawItem.DATA.BATTLE_TYPE:
                        if (drawItem.data[paramKeys[0]] == 1)
                        {
                            color = MenuListParts.FontColor.Red;
                        }
                        else if (drawItem.data[paramKeys[0]] == 3)
                        {
                            color = MenuListParts.FontColor.Green;
                        }
                        else if (drawItem.data[paramKeys[0]] == 2)
                        {
                            color = MenuListParts.FontColor.Cyan;
                        }

                        break;
                }

                item.m_IconParams[0].SetRenderEnable(true, false);
                item.m_IconParams[0].SetMaterial(this.m_FontMaterial[color]);
                item.m_IconParams[0].SetText(this.GetThumbParamText(drawItem, (DrawItem.DATA)paramKeys[0]));
                item.m_IconParams[1].SetRenderEnable(false, false);
            }
            else
            {
                // With two values, each text takes a fade material instead. The defaults are white
                // going out for the first and white coming in for the second. A battle-type value
                // swaps in its colour's X_INVISIBLE fade, which runs in the going-out direction.
                MenuListParts.FadeMat fadeMat = MenuListParts.FadeMat.WHITE_INVISIBLE;
                MenuListParts.FadeMat fadeMat2 = MenuListParts.FadeMat.INVISIBLE_WHITE;
                switch ((DrawItem.DATA)paramKeys[0])
                {
                    case DrawItem.DATA.BATTLE_TYPE:
                        if (drawItem.data[paramKeys[0]] == 1)
                        {
                            fadeMat = MenuListParts.FadeMat.RED_INVISIBLE;
                        }
                        else if (drawItem.data[paramKeys[0]] == 3)
                        {
                            fadeMat = MenuListParts.FadeMat.GREEN_INVISIBLE;
                        }
                        else if (drawItem.data[paramKeys[0]] == 2)
                        {
                            fadeMat = MenuListParts.FadeMat.CYAN_INVISIBLE;
                        }

                        break;
                }

                switch ((DrawItem.DATA)paramKeys[1])
                {
                    case DrawItem.DATA.BATTLE_TYPE:
                        if (drawItem.data[paramKeys[1]] == 1)
                        {
                            fadeMat2 = MenuListParts.FadeMat.RED_INVISIBLE;
                        }
                        else if (drawItem.data[paramKeys[1]] == 3)
                        {
                            fadeMat2 = MenuListParts.FadeMat.GREEN_INVISIBLE;
                        }
                        else if (drawItem.data[paramKeys[1]] == 2)
                        {
                            fadeMat2 = MenuListParts.FadeMat.CYAN_INVISIBLE;
                        }

                        break;
                }

                item.m_IconParams[0].SetRenderEnable(true, false);
                item.m_IconParams[0].SetMaterial(this.m_FadeMaterial[fadeMat].GetMaterial());
                item.m_IconParams[0].SetText(this.GetThumbParamText(drawItem, (DrawItem.DATA)paramKeys[0]));
                item.m_IconParams[1].SetRenderEnable(true, false);
                item.m_IconParams[1].SetMaterial(this.m_FadeMaterial[fadeMat2].GetMaterial());
                item.m_IconParams[1].SetText(this.GetThumbParamText(drawItem, (DrawItem.DATA)paramKeys[1]));
            }
            // A plate of 95 by 30 is placed at y = -80 behind the texts, using the translucent
            // black m_PlateMat.
            item.SetIconParamBG(95f, 30f, new UnityEngine.Vector3(0f, -80f, 0f), this.m_PlateMat);
        }
    }

    /// <summary>
    /// Frees a slot the manager has released. The collider is removed under the same key
    /// DrawItemSet made, and icon sprites are cleared only if their dictionary was ever created,
    /// which happens when m_Obj is created.
    /// </summary>
    protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index)
    {
        TouchCollisionManager.Instance.Remove(this.GetItemColName() + request_data_index);
        item.Clear();
        if (item.m_IconSprites != null)
        {
            item.SpriteClear();
        }
    }

    /// <summary>
    /// Writes "current/sum". In library mode current stays 0, so the label reads "0/N" for N
    /// catalogue rows. In owned mode it reads the listed count over the storage limit, for example
    /// "42/100".
    /// </summary>
    public override void UpdateListItemNumText()
    {
        if (this.m_ListNumText != null)
        {
            int current = 0;
            int sum = 0;
            if (this.m_IsLibrary)
            {
                sum = RobotPartsTable.Get().Length;
            }
            else
            {
                current = this.m_ItemMax;
                sum = UserStatusManager.GetPartsStorageMax();
            }

            m_ListNumText.SetText(current + "/" + sum);
        }
    }

    /// <summary>
    /// Re-fits the manager to the current list and mode. When reset_scroll is true, v stays 0 and
    /// the list returns to its start.
    /// </summary>
    protected override void Resize(bool reset_scroll)
    {
        this.m_ItemMax = ((!this.m_IsLibrary) ? UserHasPartsManager.Length() : RobotPartsTable.Get().Length);
        if (this.m_IsIconList)
        {
            this.m_ItemNumOneLine = MenuListParts.PARTS_NUM_ONE_LINE;
        }
        else
        {
            this.m_ItemNumOneLine = 1;
        }

        // The final item count comes from m_ItemDataList, so it agrees with the indices the draw
        // callbacks receive.
        this.m_ItemMax = this.m_ItemDataList.Count;
        float v = 0f;
        if (!reset_scroll)
        {
            v = this.m_ListItemManager.GetMenuScroll().GetScrollOffset();
            float scrollUpperOffset = this.m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
            float scrollLowerOffset = this.m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
            float listCameraSizeH = this.m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
            // The scrollable range is the content height for m_ItemMax items at the current pitch
            // and items per row, minus the visible camera height.
            float scrollRange = this.m_ListItemManager.GetCalcScrollHeight(this.m_ItemMax, this.m_ItemNumOneLine, this.GetItemHeight(), 0) - listCameraSizeH;
            // Keeps the scroll at the same proportion of the new scrollable range. Upper / (upper
            // + lower) is the fraction already scrolled, and scrollRange is the content height minus the
            // camera height. For example, upper 300 and lower 100 over a range of 800 gives 0.75 *
            // -800 = -600. Note that v read from GetScrollOffset above is overwritten here.
            v = scrollUpperOffset / (scrollUpperOffset + scrollLowerOffset) * -scrollRange;
        }

        this.UpdateListOffset();
        this.m_ListItemManager.ItemResize(this.m_ItemNumOneLine, new UnityEngine.Vector2(this.GetItemWidth(), this.GetItemHeight()), this.m_ItemMax, v, this.m_ViewOfs, this.m_ViewSize, 0);
    }

    /// <summary>
    /// The number of items shown is the smaller of the list size and the manager's window capacity.
    /// For example, 3 items in a 20-item window gives 3.
    /// </summary>
    public int GetItemNum()
    {
        return (this.m_ItemMax >= this.m_ListItemManager.GetItemNumWindow()) ? this.m_ListItemManager.GetItemNumWindow() : this.m_ItemMax;
    }

    public void SetListSwitch(bool is_icon_list)
    {
    }

    /// <summary>
    /// Reports the layout chosen when Init was called.
    /// </summary>
    public bool GetListSwitch()
    {
        return this.m_IsIconList;
    }

    /// <summary>
    /// Height of one icon-grid cell, which is also the row pitch in icon mode.
    /// </summary>
    public const float PARTS_ICON_HEIGHT = 170f;

    public const float PARTS_ICON_WIDTH = 120f;

    public const float PARTS_ICON_PARAM_HEIGHT = 80f;

    /// <summary>
    /// Height of one info card, which is also the row pitch in info mode.
    /// </summary>
    public const float PARTS_INFO_HEIGHT = 190f;

    public const int PARTS_INFO_LINE_NUM = 7;

    /// <summary>
    /// Icon cells per grid row, used for items per row and for the column and row maths in
    /// DrawItemSet.
    /// </summary>
    private const int PARTS_NUM_ONE_LINE = 5;

    private const int PARTS_LINE_NUM = 8;

    /// <summary>
    /// True when the list shows the whole catalogue, false when it shows the user's owned parts. It
    /// picks the data source, the item count and the count text.
    /// </summary>
    private bool m_IsLibrary;

    private UnityEngine.Material m_PlateMat;

    /// <summary>
    /// One text material per FontColor, filled in Init and looked up by colour when text is drawn.
    /// </summary>
    private Dictionary<MenuListParts.FontColor, UnityEngine.Material> m_FontMaterial;

    /// <summary>
    /// FadeMaterial components keyed by FadeMat, all held on one child object of the list root.
    /// </summary>
    private Dictionary<MenuListParts.FadeMat, FadeMaterial> m_FadeMaterial;

    /// <summary>
    /// Phases kept as an int in m_Phase. IN and END are other names for SCROLL and NONE.
    /// </summary>
    public enum LIST_PHASE
    {
        NONE,
        SCROLL,
        SORT_SETTING,
        SORT,
        PARTS_INFO,
        IN = SCROLL,    // shown: the list scrolls
        END = NONE,     // hidden: the list is idle
    }

    /// <summary>
    /// Each name gives the start and end colour of its fade, for example INVISIBLE_WHITE goes from
    /// alpha 0 to opaque white.
    /// </summary>
    private enum FadeMat
    {
        WHITE_INVISIBLE,
        INVISIBLE_WHITE,
        YELLOW_INVISIBLE,
        INVISIBLE_YELLOW,
        RED_INVISIBLE,
        CYAN_INVISIBLE,
        GREEN_INVISIBLE
    }

    /// <summary>
    /// Indices into the four info texts of a slot, with MAX giving how many are created.
    /// </summary>
    private enum PARAM
    {
        NAME,
        TEXT,
        BATTLE_TYPE,
        TYPE_TEXT,
        MAX
    }

    /// <summary>
    /// Keys of m_FontMaterial. Init tints each one to its named colour.
    /// </summary>
    private enum FontColor
    {
        White,
        Black,
        Yellow,
        Red,
        Cyan,
        Green
    }
}
