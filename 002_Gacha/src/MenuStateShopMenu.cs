/*
 * Runs the shop menu as a phase-driven state. Update switches on the current Phase, and the block
 * under IsInitPhase sets each phase up; network callbacks and dialog callbacks choose the next
 * phase. The flow fetches the banner list from the server, loads any banner textures through
 * CategoryItem, builds the scroll list in CreateObj, and then waits in MAIN for a banner tap. A
 * tap either leaves for another menu state through m_NextState and StateOut, or starts the
 * storage-extension flow, which shares one confirm window, built in Load, with the item-purchase
 * phases.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Init must run before Update, because Load creates m_Root and the confirm window, and the phases
/// read or toggle them from the first Update.
/// </summary>
public class MenuStateShopMenu : MenuStateBase {
	// Member

    // Select Box
    private enum BoxType
    {
        /// <summary>
        /// Set when the AddRoboBox banner is tapped. It selects StorageType.ROBOT for the request
        /// and robot_storage_count for the counts shown.
        /// </summary>
        TRAIL,  //!< ロボボックス
        /// <summary>
        /// Selects StorageType.CHIP in ADD_BOX_CONNECT and custom_tip_storage_count in the dialogs.
        /// </summary>
        CHIP,   //!< 改造パーツボックス
  
        MAX,
    }
  
    // Select Category
    private enum Category
    {
        /// <summary>
        /// The numeric value matters. It indexes the ShopListData array, and it is appended to the
        /// banner collision name ("banner0", "banner1", ...), which MAIN parses back with int.Parse
        /// to pick the action.
        /// </summary>
        BuyCube,    //!< CUBEを購入する
        AddRoboBox, //!< ロボ保存箱・MOD保存箱を購入する
        ItemShop,   //!< ⛜アイテムを購入する

        /// <summary>
        /// Used as the banner count. The list build loops from 0 to Max, so it creates one
        /// CategoryItem per category above.
        /// </summary>
        Max,
    }
  
    /// <summary>
    /// Holds one banner in the list. Load optionally fetches a texture, and Create then builds
    /// either an image banner or a text banner depending on whether that texture arrived.
    /// </summary>
    private class CategoryItem
    {
        /// <summary>
        /// Becomes true once the load callback fires, even if the load failed, so LoadCheck stops
        /// waiting. m_IsError tells the two outcomes apart.
        /// </summary>
        private bool m_IsLoaded;
        private bool m_IsError;
        private MenuStateShopMenu m_Parent;

        /// <summary>
        /// Becomes true only when a press began while the menu was enabled, so the release
        /// animation plays only after the press animation played.
        /// </summary>
        private bool m_Touch;
      
        /// <summary>
        /// A value of "-1" means the category has no banner image. Load then finishes at once, and
        /// Create falls back to the text label.
        /// </summary>
        private string m_TexName;
        private Category m_Category;
      
        public  GameObject  SpriteBase;
        public  MenuText    CategoryText;
        public  MenuPlane   Banner;
        /// <summary>
        /// Stays null until a load succeeds. Create reads it to choose between the image layout and
        /// the text layout.
        /// </summary>
        public  Texture     Tex;
      
        /// <summary>
        /// Only stores its arguments. Nothing is loaded or instantiated until Load and then Create
        /// are called.
        /// </summary>
        public  CategoryItem(MenuStateShopMenu parent, Category category, string texname)
        {
            m_Parent = parent;
            m_Touch = false;
            m_Category = category;
            m_TexName = texname;
        }
      
        /// <summary>
        /// Call this only after Load has finished, because has_banner is fixed from Tex when Create
        /// runs and is not updated afterwards.
        /// </summary>
        public  void Create(GameObject root, int layer, Vector3 pos)
        {
            // Both branches below depend on this flag: it picks the animation, the collision
            // shape, and whether a texture plane or a text label is attached.
            bool has_banner = (Tex != null);
          
            SpriteBase = MenuSceneBase.InstantiateMenuSsSprite();
            SpriteBase.transform.parent = root.transform;
            SpriteBase.transform.localPosition = pos;
            MenuSprite ss = SpriteBase.GetComponent<MenuSprite>();
            ss.SetPlayAtStart(false);
            if (has_banner) {
                ss.ChangeAnime("ssa/Menu/Common/assets/list_menu_banner_NULL_anime_1_ssa");
                // An image banner gets a fixed 512x100 collision rect, while a text banner uses
                // the animation's own collision. Either way the name is "banner" plus the category
                // number, e.g. "banner1" for AddRoboBox.
                ss.CreateCollisionRect("banner" + (int)m_Category, new Rect(0f, 0f, 512f, 100f));
            } else {
                ss.ChangeAnime("ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa");
                ss.CreateCollision("banner" + (int)m_Category);
            }
            // Both handlers only animate the sprite. Selecting the banner is detected separately
            // by MenuScroll in MAIN.
            ss.m_TouchBeganProc = ItemTouchBeganProc;
            ss.m_TouchEndedProc = ItemTouchEndedProc;
          
            // Children hang under part 1 of the sprite, so the banner image or text moves with
            // that part's animation.
            Transform anchor = ss.GetSsSprite().GetPart(1).CreateTransform();
            if (has_banner) {
                MenuPlane banner = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
                banner.transform.parent = anchor.transform;
                // The -5 z offset places the texture plane in front of the banner sprite.
                banner.transform.localPosition = new Vector3(0f, 0f, -5f);
                banner.SetTexture(Tex, null, false);
                // A 512x128 plane scaled by 1.25 ends up as 640x160.
                banner.SetSize(512f, 128f);
                banner.SetScale(new Vector2(1.25f, 1.25f));
            } else {
                Vector2 pos_anchor = ss.GetPartResPos("story_waku1");
                CategoryText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
                CategoryText.gameObject.transform.parent = anchor;
                CategoryText.gameObject.transform.localPosition = new Vector3(-10f, 5f, -100f);
                CategoryText.ChangeFont("font/Custom/font_typeD");
                CategoryText.SetAnchor(TextAnchor.MiddleCenter);
                CategoryText.SetCharacterSize(10f);
                string text = string.Empty;
                // Each category maps to its own string-table key. The text keeps the empty string
                // set above if no case matches.
                switch (m_Category)
                {
                    case Category.BuyCube:
                        text = StringTable.Instance.GetText("menu_shop_001");
                        break;
                    case Category.AddRoboBox:
                        text = StringTable.Instance.GetText("menu_shop_002");
                        break;
                    case Category.ItemShop:
                        text = StringTable.Instance.GetText("menu_shop_005");
                        break;
                }
                CategoryText.SetText(text);
            }
            MenuSceneBase.SetLayer(SpriteBase, layer, true);
        }
      
        private void ItemTouchBeganProc(MenuSpriteBase sprite)
        {
            // Presses are ignored until MAIN sets m_MenuItemEnable, and while the confirm phases
            // have cleared it.
            if (m_Parent.m_MenuItemEnable) {
                m_Touch = true;
                MenuSprite ss = sprite.GetComponent<MenuSprite>();
                // Frames 10–13 are the pressed animation, and frames 14–19 in the release handler
                // are the return animation.
                ss.Play(10, 13, false);
            }
        }
      
        private void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            // Without this check, a release whose press was ignored would still play the release
            // animation.
            if (m_Touch) {
                m_Touch = false;
                MenuSprite ss = sprite.GetComponent<MenuSprite>();
                ss.Play(14, 19, false);
            }
        }
      
        // Load
        public  void Load()
        {
            // Both flags are reset so LoadCheck polls a fresh result each time LoadStart runs.
            m_IsLoaded = false;
            m_IsError = false;
            if (m_TexName != "-1") {
                // The texture arrives through this callback, possibly on a later frame, so the
                // LOAD phase keeps polling IsLoaded.
                AssetBundleManager.LoadResource(
                    m_TexName,
                    (Object res) => {
                        m_IsLoaded = true;
                        // A null result still counts as loaded, so LOAD ends, then finds the error
                        // and shows the resource-error dialog.
                        if (res == null) {
                            m_IsError = true;
                        } else {
                            // The "as" cast gives null for any non-Texture2D result, so Tex stays
                            // null and Create builds a text banner for that category.
                            Tex = res as Texture2D;
                        }
                    },
                    AssetBundleManager.TYPE.AD_HOC);
            } else {
                // No image was requested, so the item counts as loaded straight away with no
                // error.
                m_IsLoaded = true;
            }
        }
      
        public  bool    IsLoaded()  { return m_IsLoaded; }
        public  bool    IsError()   { return m_IsError;  }
    }
    
    /// <summary>
    /// Cleared and refilled on every banner-list response, so it holds at most one item per
    /// category.
    /// </summary>
    private List<CategoryItem>  m_ItemList = new List<CategoryItem>();

    private const   string                  COL_DIALOG_MONEY   = "col_shopmenu_dialog_money";
    private const   string                  COL_DIALOG_TICKET  = "col_shopmenu_dialog_ticket";
    private const   string                  COL_DIALOG_CANCEL  = "col_shopmenu_dialog_cancel";
    /// <summary>
    /// TouchEndedProc_Confirm compares collision names against this one. Any other name, such as
    /// the No button, returns to MAIN.
    /// </summary>
    private const   string                  COL_DIALOG_YES     = "col_shopmenu_dialog_yes";
    private const   string                  COL_DIALOG_NO      = "col_shopmenu_dialog_no";

    private GameObject                      m_Root;

    private GameObject                      m_ItemRoot;
    private MenuScroll                      m_MenuScroll;
    /// <summary>
    /// A value of -1 means OUT finishes this state without requesting a change to another state.
    /// </summary>
    private int                             m_NextState;
    /// <summary>
    /// The phase to enter once the consume-data request succeeds. MAIN sets it right after
    /// SetPhase, before the request is sent in the next phase.
    /// </summary>
    private Phase                           m_NextPhase;

    private MenuSprite                      m_ConfirmWindow;
    private MenuSprite                      m_UseItem;
    private MenuText                        m_ConfirmText;
    /// <summary>
    /// Holds the price data for the current purchase. Its consume_jewel is shown in the dialog and
    /// sent with the storage request.
    /// </summary>
    private T_consume                       m_ConsumeData;

    private int                             m_ItemID;

    /// <summary>
    /// Cleared while a confirm flow is open, so banner presses do not animate then.
    /// </summary>
    private bool                            m_MenuItemEnable = false;

    private BoxType                         m_SelectBoxType;
    /// <summary>
    /// True when the user held at least one storage ticket at consume-data time. The purchase then
    /// costs one ticket instead of jewels.
    /// </summary>
    private bool                            m_UseBoxTicket;
    private string                          m_BoxName;
    /// <summary>
    /// The cost in tickets when m_UseBoxTicket is set, otherwise in jewels. Both the balance check
    /// and the "after" figure in the dialog subtract it.
    /// </summary>
    private int                             m_ItemCost;
  
	// Function
	public MenuStateShopMenu( MenuSceneMain parent ) : base( parent ) {}
	~MenuStateShopMenu() {}

	/// <summary>
	/// Ends by entering CONNECT_GETLIST, so the next Update sends the banner-list request. The
	/// banners themselves are created later, in LOAD.
	/// </summary>
	public override void Init() {
    
        CircleMenu.Instance.SetCategory(CircleMenu.Category.SHOP);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.SHOP );
		
		m_ParentScene.SetReturnObjRenderEnable( true );
		
		Load();
		
		// 選択肢のイン
		ListItemIn( m_ItemRoot, 3, DIR.LEFT, 0.014f, false, false, -1f );
        m_ParentScene.MenuFadeIn(0.2f, 0f);

		// No destination is chosen yet. If OUT is reached with -1, no state change is requested.
		m_NextState = -1;
		SetPhase( (int)Phase.CONNECT_GETLIST );
        

    }

    /// <summary>
    /// Builds the state's root object and the shared confirm window, with its item icon, text and
    /// Yes/No buttons. The window starts hidden, and OpenConfirmWindow shows it.
    /// </summary>
    private void Load()
    {
        m_Root = new GameObject("State_ShopMenu");
        m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
      
        m_ConfirmWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_ConfirmWindow.transform.parent = m_Root.transform;
        m_ConfirmWindow.transform.localPosition = new Vector3( 0f, 0f, -50f );
        m_ConfirmWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_M3_ssa");

        m_UseItem = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        // Parenting the icon and text to the window makes them scale with it in the open and close
        // tweens.
        m_UseItem.transform.parent = m_ConfirmWindow.transform;
        m_UseItem.transform.localPosition = new Vector3(0f, 240f, -5f);
        m_UseItem.SetPlayAtStart(false);
        m_UseItem.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa");
      
        m_ConfirmText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        m_ConfirmText.transform.parent = m_ConfirmWindow.transform;
        m_ConfirmText.transform.localPosition = new Vector3( 0f, 0f, -5f );
        m_ConfirmText.SetAlignment(TextAlignment.Center);
        m_ConfirmText.SetAnchor(TextAnchor.MiddleCenter);

        MenuDialogBtn yes = new MenuDialogBtn("yes_btn", m_ConfirmWindow.gameObject, true, false);
        yes.SetPosition(new Vector3(-130f, -220f, -10f));
        yes.CreateCollision(COL_DIALOG_YES);
        // Yes and No share one handler, which tells them apart by collision name.
        yes.SetDecideCallbackFunc(TouchEndedProc_Confirm);
        yes.SetText("はい");
      
        MenuDialogBtn no = new MenuDialogBtn("no_btn", m_ConfirmWindow.gameObject, true, false);
        no.SetPosition(new Vector3(130f, -220f, -10f));
        no.CreateCollision(COL_DIALOG_NO);
        no.SetDecideCallbackFunc(TouchEndedProc_Confirm);
        no.SetText("いいえ");
        
        m_ConfirmWindow.gameObject.SetActive(false);
    }
  
    // 戻るボタン
    public override void ProcReturnBtn() {
        // Sets the next state to ShopMenu and plays the out animation. The state actually changes
        // in the OUT phase.
        m_NextState = (int)MenuSceneMain.MenuState.ShopMenu;
        StateOut();
    }
  
	// 開放中処理
	public override void Update() {
        switch (GetPhase())
        {
            case (int)Phase.CONNECT_GETLIST:
                if (IsInitPhase()) {
                    m_ParentScene.SetButtonEnable(false);
                    CircleMenu.Instance.SetEnable(false);

                    // If the phase is entered with the confirm window still showing, it is
                    // collapsed vertically over 0.1 s.
                    if (m_ConfirmWindow.gameObject.activeSelf)
                    {
                        iTween.ScaleTo(m_ConfirmWindow.gameObject, iTween.Hash("y", 0f, "easeType", "linear", "loopType", "none", "time", 0.1f));
                    }

                    m_ParentScene.SetActiveConnecting(true);
                    new ConnectGetShopList(m_ParentScene, delegate(ConnectBase connect, ResponseData response)
                    {
                        m_ParentScene.SetActiveConnecting(false);

                        // Cleared before refilling, so a repeated fetch does not add duplicate
                        // banners.
                        m_ItemList.Clear();
                        if (response.result)
                        {
                            JsonData json = response.data.ToObject();
                            if ((json != null) && (json.GetJsonType() != JsonType.None))
                            {
                                JsonData shop_list_data = json.GetField("ShopListData");
                                if ((shop_list_data != null) && (shop_list_data.GetJsonType() == JsonType.Array))
                                {
                                    // Builds exactly Max items, whatever the array length. Extra
                                    // server entries are ignored, and missing ones get "-1". For
                                    // example, with 2 entries, BuyCube and AddRoboBox get image
                                    // ids and ItemShop gets a text banner.
                                    for (int i = 0; i < (int)Category.Max; i++)
                                    {
                                        if (i < shop_list_data.Count)
                                        {
                                            string texname = shop_list_data[i].GetField("banner_image_id").ToString();
                                            m_ItemList.Add(new CategoryItem(this, (Category)i, texname));
                                        }
                                        else
                                        {
                                            m_ItemList.Add(new CategoryItem(this, (Category)i, "-1"));
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing or non-array ShopListData gives every category a
                                    // text banner.
                                    for (int i = 0; i < (int)Category.Max; i++)
                                    {
                                        m_ItemList.Add(new CategoryItem(this, (Category)i, "-1"));
                                    }
                                }
                            }
                            // Entered on any successful response. If the JSON was empty, the list
                            // stays empty, LoadCheck is true at once, and CreateObj builds no
                            // banners.
                            SetPhase((int)Phase.LOAD);
                        }
                        else
                        {
                            // A failed list request shows the server error, and OK leaves the
                            // state toward ShopMenu.
                            SetPhase((int)Phase.CONNECT_ERROR);
                            m_ParentScene.GetMenuMessageDialog().PlaySE() ;
                            m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
                              {
                                  m_NextState = (int)MenuSceneMain.MenuState.ShopMenu;
                                  StateOut();
                              });
                        }
                    });
                }
                break;
            case (int)Phase.LOAD:
                if (IsInitPhase()) {
                    m_ParentScene.SetButtonEnable(false);
                    CircleMenu.Instance.SetEnable(false);

                    // LoadStart runs once on entry. LoadCheck is then polled every frame until all
                    // items report loaded.
                    LoadStart();
                }
                if (LoadCheck()) {
                    bool load_error = false;
                    // A single failed texture is enough to abort the whole list with the
                    // resource-error dialog.
                    for (int i = 0; i < m_ItemList.Count; i++) {
                        if (m_ItemList[i].IsError()) {
                            load_error = true;
                            break;
                        }
                    }
                    if (load_error) {
                        SetPhase((int)Phase.CONNECT_ERROR);
                        m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok, delegate(bool isYes) {
                            m_NextState = (int)MenuSceneMain.MenuState.ShopMenu;
                            StateOut();
                        });
                    } else {
                        // CreateObj replaces m_ItemRoot, so the in-animation has to target the new
                        // root it creates.
                        CreateObj();
                        ListItemIn( m_ItemRoot, 0, DIR.LEFT, 0.014f, false, false, -1f );
                        SetPhase((int)Phase.IN);
                    }
                }
                break;
            case (int)Phase.IN:
                // Waits StateChangeSec for the in-animation before accepting input.
                if (GetPhaseSec() > StateChangeSec) {
                    SetPhase((int)Phase.MAIN);
                }
                break;
            case (int)Phase.MAIN:
                if (IsInitPhase()) {
                    // Input is re-enabled on each entry to MAIN, which is also where the confirm
                    // and error flows return.
                    m_ParentScene.SetButtonEnable(true);
                    CircleMenu.Instance.SetEnable(true);

                    m_MenuItemEnable = true;

                    if (m_ConfirmWindow.gameObject.activeSelf) {
                        iTween.ScaleTo( m_ConfirmWindow.gameObject, iTween.Hash( 
                            "y", 0f, "easeType", "linear", "loopType", "none", "time", 0.1f ) );
                    }
                }
                
                // The collapse tween started above lasts 0.1 s, so the window is hidden once 0.1 s
                // of the phase has passed.
                if (m_ConfirmWindow.gameObject.activeSelf) {
                    if (GetPhaseSec() > 0.1f) {
                        m_ConfirmWindow.gameObject.SetActive(false);
                    }
                }
              
                if (m_MenuScroll.UpdateScroll(true)) {
                    string name = m_MenuScroll.GetTouchItemName();
                    // Turns the collision name back into the category number, e.g. "banner2"
                    // becomes 2, which is ItemShop.
                    int id = int.Parse(name.Replace("banner", string.Empty));

                    switch (id)
                    {
                        case (int)Category.BuyCube:
                            m_NextState = (int)MenuSceneMain.MenuState.Shop;
                            StateOut();

                            LogManager.AddLog(LogFormat.ResultsPointId("109"));
                            break;
                        case (int)Category.ItemShop:
                            m_NextState = (int)MenuSceneMain.MenuState.ItemShop;
                            StateOut();
                            break;

                        case (int)Category.AddRoboBox:
                            {
                                // The consume data is requested first. Its callback then moves to
                                // m_NextPhase, which is ADD_BOX_CONFIRM here.
                                SetPhase((int)Phase.CONNECT_GET_CONSUME);
                                m_NextPhase = Phase.ADD_BOX_CONFIRM;

                                if (id == (int)Category.AddRoboBox)
                                {
                                    // Records the box type and display name that the confirm
                                    // dialog and the storage request use later.
                                    m_SelectBoxType = BoxType.TRAIL;
                                    m_BoxName = StringTable.Instance.GetText("robo_storage");
                                    LogManager.AddLog(LogFormat.ResultsPointId("110"));
                                }
                                else
                                {
                                    m_SelectBoxType = BoxType.CHIP;
                                    m_BoxName = StringTable.Instance.GetText("chip_storage");
                                }
                            }
                            break;
                    }
                }
                break;
            case (int)Phase.CONNECT_GET_CONSUME:
                if (IsInitPhase()) {
                    m_ParentScene.SetActiveConnecting(true);
                    new ConnectGetConsumeData(m_ParentScene, delegate (ConnectBase connect, ResponseData response) {
                        m_ParentScene.SetActiveConnecting(false);
                      
                        if (response.result) {
                            // The phase is set first, but the fields below are filled in the same
                            // callback, before the new phase's setup runs on a later Update.
                            SetPhase((int)m_NextPhase);

                            if (m_NextPhase == Phase.ADD_BOX_CONFIRM)
                            {
                                if (m_SelectBoxType == BoxType.TRAIL)
                                {
                                    m_ConsumeData = ConsumeData.Get(ConsumeData.ID.STORAGE_ROBOT);
                                }
                                else
                                {
                                    m_ConsumeData = ConsumeData.Get(ConsumeData.ID.STORAGE_CHIP);
                                }

                                int ticket_num = UserHasItemManager.GetItemNum(ItemTable.ItemID.STORAGE_TICKET);
                                // A ticket takes priority over jewels: holding any ticket makes
                                // the cost one ticket, otherwise the cost comes from the consume
                                // data.
                                if (ticket_num > 0)
                                {
                                    m_UseBoxTicket = true;
                                    m_ItemCost = 1;
                                }
                                else
                                {
                                    m_UseBoxTicket = false;
                                    m_ItemCost = ConsumeData.GetConsumeNum(m_ConsumeData);
                                }
                            }
                            else if (m_NextPhase == Phase.CONFIRM_BUYITEM)
                            {
                                m_ConsumeData = new T_consume("6", "item", "100", "100", "-1", "-1");
                                m_ItemID = 3;
                            }
                        }
                        else {
                            SetPhase((int)Phase.CONNECT_ERROR);
                            m_ParentScene.GetMenuMessageDialog().PlaySE() ;
                            // Unlike the list error, a consume-data error returns to MAIN rather
                            // than leaving the state.
                            m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes) {
                                SetPhase((int)Phase.MAIN);
                            });
                            return;
                        }
                    });
                }
                break;
            case (int)Phase.ADD_BOX_CONFIRM:
                if (IsInitPhase()) {
                    m_ParentScene.SetButtonEnable(false);
                    CircleMenu.Instance.SetEnable(false);
                    m_MenuItemEnable = false;

                    // The dialog text is set before the checks. Only the final else shows the
                    // window, and the other branches open a message dialog instead.
                    SetBoxDialogText();
                    int current_jewel = int.Parse(UserStatusManager.Get().jewel);
                    int ticket_num = UserHasItemManager.GetItemNum(ItemTable.ItemID.STORAGE_TICKET);
                    int have = 0;
                    // Both box types share a cap of 500 boxes.
                    int max = 500;
                    switch (m_SelectBoxType)
                    {
                        case BoxType.TRAIL:
                            have = int.Parse(UserStatusManager.Get().robot_storage_count);
                            max = 500;
                            break;
                        case BoxType.CHIP:
                            have = int.Parse(UserStatusManager.Get().custom_tip_storage_count);
                            max = 500;
                            break;
                    }

                    // The jewel check applies only to jewel purchases. For example, with 30 jewels
                    // and a cost of 50, 30-50 is below 0, so the lack dialog appears, and Yes goes
                    // to the Shop state.
                    if ((current_jewel - m_ItemCost) < 0 && !m_UseBoxTicket)
                    {
                        string text = StringTable.Instance.GetText("menu_add_storage_lack_cube");
                        text += "\n";
                        text += StringTable.Instance.GetText("menu_lack_cube_confirm");
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.YesNo,
                        delegate(bool isYes)
                        {
                            if (isYes)
                            {
                                m_NextState = (int)MenuSceneMain.MenuState.Shop;
                                StateOut();
                            }
                            else
                            {
                                SetPhase((int)Phase.MAIN);
                            }
                        });
                    }
                    else if ((ticket_num - m_ItemCost) < 0 && m_UseBoxTicket)
                    {
                        string text = StringTable.Instance.GetText("dialog_text_add_storage_no_ticket");
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialogMideum(text, MenuMessageDialog.Type.YesNo,
                        delegate(bool isYes)
                        {
                            if (isYes)
                            {
                                m_NextState = (int)MenuSceneMain.MenuState.ItemShop;
                                StateOut();
                            }
                            else
                            {
                                SetPhase((int)Phase.MAIN);
                            }
                        });
                    }
                    else if (have >= max)
                    {
                        string text = StringTable.Instance.GetText("dialog_text_add_storage_over");
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok,
                        delegate(bool isYes)
                        {
                            SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
                            SetPhase((int)Phase.MAIN);
                        });
                    }
                    else
                    {
                        OpenConfirmWindow();
                    }
                }
                break;
            case (int)Phase.ADD_BOX_CONNECT:
                if (IsInitPhase())
                {
                    // Defaults to ROBOT and switches to CHIP only for BoxType.CHIP.
                    ConnectExtendStorage.StorageType type = ConnectExtendStorage.StorageType.ROBOT;
                    if (m_SelectBoxType == BoxType.CHIP)
                    {
                        type = ConnectExtendStorage.StorageType.CHIP;
                    }

                    m_ParentScene.SetActiveConnecting(true);
                    new ConnectExtendStorage(m_ParentScene, type, m_UseBoxTicket, m_ConsumeData.consume_jewel,
                    delegate(ConnectBase connect, ResponseData response)
                    {
                        m_ParentScene.SetActiveConnecting(false);
                        if (response.result)
                        {
                            Debug.Log("ConnectExtendStorageRobot Complete !");
                            SetPhase((int)Phase.ADD_BOX_COMPLETE);
                        }
                        else
                        {
                            SetPhase((int)Phase.ADD_BOX_ERROR);
                            m_ParentScene.GetMenuMessageDialog().PlaySE() ;
                            // For this error code, OK returns to MAIN. Any other error offers
                            // Retry, which re-enters ADD_BOX_CONNECT and sends the request again.
                            if (response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT")
                            {
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
                                {
                                    SetPhase((int)Phase.MAIN);
                                });
                            }
                            else
                            {
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, delegate(bool isYes)
                                {
                                    SetPhase((int)Phase.ADD_BOX_CONNECT);
                                });
                            }
                        }
                    });
                }
                break;
            case (int)Phase.ADD_BOX_COMPLETE:
                if (IsInitPhase()) {
                    SoundPlayer.PlaySE(Sound.SE.SE049_MN_GARAGE);
                    int storage_count = 0;

                    switch (m_SelectBoxType) {
                        case BoxType.TRAIL:
                            // The count is read from UserStatusManager at completion time and
                            // inserted into the completion message.
                            storage_count = int.Parse(UserStatusManager.Get().robot_storage_count);
                            break;
                        case BoxType.CHIP:
                            storage_count = int.Parse(UserStatusManager.Get().custom_tip_storage_count);
                            break;
                    }

                    m_ParentScene.UpdateUITop(true);
                    string text = string.Format(StringTable.Instance.GetText("menu_add_storage_complete"), storage_count);
                    m_ParentScene.MessageDialogUseBG();
                    m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok,
                    delegate(bool isYes)
                    {
                        // CheckDateUpdate runs only after the user closes the completion dialog,
                        // just before returning to MAIN.
                        m_ParentScene.CheckDateUpdate();
                        SetPhase((int)Phase.MAIN);
                    });
                }
                break;
            // Checks run in this order: the item cap, then jewel shortage, then the confirm
            // window. Each failure shows a dialog and breaks out of the switch, so
            // OpenConfirmWindow is skipped.
            case (int)Phase.CONFIRM_BUYITEM:
                if (IsInitPhase()) {
                    m_ParentScene.SetButtonEnable(false);
                    CircleMenu.Instance.SetEnable(false);
                    m_MenuItemEnable = false;

                    int item_num = UserHasItemManager.GetItemNum(m_ItemID.ToString());
                    string name = ItemTable.GetItemName(m_ItemID.ToString());

                    // check
                    int have_jewel = int.Parse(UserStatusManager.Get().jewel);
                    string jewel_name = StringTable.Instance.GetText("billing_item");
                    int item_consume = ConsumeData.GetConsumeNum(m_ConsumeData);
                    
                    // ⛜の限界値暫定対応
                    // item_id = 3 は⛜
                    if (m_ItemID == 3 && UserHasItemManager.GetItemNum((ItemTable.ItemID)m_ItemID) >= 9999)
                    {
                        m_ParentScene.MessageDialogUseBG();
                        string text = string.Format(StringTable.Instance.GetText("dialog_text_item_max"), StringTable.Instance.GetText("item_name_003"), (string.Format(StringTable.Instance.GetText("item_quantity"), 9999)));
                        m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok , delegate(bool isYes) {
                            m_ParentScene.SetButtonEnable(true);
                            CircleMenu.Instance.SetEnable(true);
                            m_MenuItemEnable = true;
                            SetPhase((int)Phase.MAIN);
                        });
                        break;
                    }
                    else
                    if (item_consume > have_jewel) {
                        string text = StringTable.Instance.GetText("menu_buyitem_lack_cube");
                        text = string.Format(text, name);
                        text += "\n";
                        text += StringTable.Instance.GetText("menu_lack_cube_confirm");
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.YesNo,
                        delegate(bool isYes)
                        {
                            if (isYes)
                            {
                                m_NextState = (int)MenuSceneMain.MenuState.Shop;
                                StateOut();
                            }
                            else
                            {
                                m_ParentScene.SetButtonEnable(true);
                                CircleMenu.Instance.SetEnable(true);
                                m_MenuItemEnable = true;
                                SetPhase((int)Phase.MAIN);
                            }
                        });
                        break;
                    }
                    // Clearing the flag makes the Yes handler run ConsumeData.CheckEnable on
                    // m_ConsumeData before buying.
                    m_UseBoxTicket = false;
                    SetBoxDialogText();

                    OpenConfirmWindow();
                }
                break;
            case (int)Phase.CONNECT_BUYITEM:
                if (IsInitPhase()) {
                    m_ParentScene.SetActiveConnecting(true);
                    // Requests a quantity of 1, matching the have_num shown in the confirm text.
                    new ConnectBuyItem(m_ParentScene, m_ItemID.ToString(), 1,
                    delegate(ConnectBase connect, ResponseData response)
                    {
                        m_ParentScene.SetActiveConnecting(false);
                        if (response.result)
                        {
                            SetPhase((int)Phase.BUYITEM_COMPLETE);
                        }
                        else
                        {
                            SetPhase((int)Phase.CONNECT_ERROR);
                            m_ParentScene.GetMenuMessageDialog().PlaySE() ;
                            m_ParentScene.MessageDialogUseBG();
                            m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, delegate(bool isYes)
                            {
                                // Retry re-enters CONNECT_BUYITEM, which sends the purchase again.
                                SetPhase((int)Phase.CONNECT_BUYITEM);
                            });
                        }
                    });
                }
                break;
            case (int)Phase.BUYITEM_COMPLETE:
                if (IsInitPhase()) {
                    string text = StringTable.Instance.GetText("menu_buyitem_complete");
                    text = string.Format(text, ItemTable.GetItemName(m_ItemID.ToString()));
                    m_ParentScene.MessageDialogUseBG();
                    m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok,
                    delegate(bool isYes)
                    {
                        // Input is restored only after the user closes the completion dialog.
                        m_ParentScene.SetButtonEnable(true);
                        CircleMenu.Instance.SetEnable(true);
                        m_MenuItemEnable = true;

                        m_ParentScene.CheckDateUpdate();
                        SetPhase((int)Phase.MAIN);
                    });
                }
                break;

            case (int)Phase.OUT:
                if ( GetPhaseSec() > StateChangeSec ) {
                    // Only a set destination is requested. Choosing Shop also makes ShopMenu its
                    // back state.
                    if (m_NextState != -1) {
                        if ((MenuSceneMain.MenuState)m_NextState == MenuSceneMain.MenuState.Shop) {
                            // The crystal shop returns to the shop menu when it is closed.
                            m_ParentScene.SetBackState( MenuSceneMain.MenuState.ShopMenu );
                        }

                        ReqChangeState( (MenuSceneMain.MenuState)m_NextState );
                    }
                    
                    // NONE stops this switch from acting again, and SetFinishState marks the state
                    // as finished.
                    SetPhase( (int)Phase.NONE );
                    SetFinishState( true );
                }
                break;
        }
	}
  
	/// <summary>
	/// Plays the list out-animation and enters OUT. The state change waits there for
	/// StateChangeSec.
	/// </summary>
	public override void StateOut() {
		ListItemOut( m_ItemRoot, 3, DIR.LEFT, 0.013f, false, false, false );
		SetPhase( (int)Phase.OUT );
	}

	public override void Destroy() {
        // The item root, the scroll and the confirm window are all children of m_Root, so
        // destroying it removes them all.
        GameObject.Destroy(m_Root);
        m_Root = null;
	}
  
    /// <summary>
    /// Handles both dialog buttons. Touches that have not ended, or that arrive outside the two
    /// confirm phases, are ignored, so taps during a connection cannot start a second request.
    /// </summary>
    private void TouchEndedProc_Confirm(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        if (state != TouchScreen.TouchState.Ended)
        {
            return;
        }
      
      
        if (GetPhase() != (int)Phase.ADD_BOX_CONFIRM && GetPhase() != (int)Phase.CONFIRM_BUYITEM)
        {
            return;
        }

        string collision_name = sprite.GetCollisionName();
        if (collision_name == COL_DIALOG_YES)
        {
            // Ticket purchases skip the check. A jewel purchase whose consume data fails
            // CheckEnable shows the error dialog and returns to MAIN without sending anything.
            if (!m_UseBoxTicket && !ConsumeData.CheckEnable(m_ConsumeData))
            {
                SetPhase((int)Phase.DATETIME_ERROR);
                m_ParentScene.MessageDialogUseBG();
                m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("connect_error_code_147"), MenuMessageDialog.Type.Ok, delegate(bool isYes)
                  {
                      SetPhase((int)Phase.MAIN);
                  });
            }
            else
            {
                // The current phase decides which request Yes sends: the item purchase or the
                // storage extension.
                if (GetPhase() == (int)Phase.CONFIRM_BUYITEM)
                {
                    LogManager.AddLog(LogFormat.ResultsPointId("115"));
                    SetPhase((int)Phase.CONNECT_BUYITEM);
                }
                else
                {
                    LogManager.AddLog(LogFormat.ResultsPointId("114"));
                    SetPhase((int)Phase.ADD_BOX_CONNECT);
                }
            }
        }
        else
        {
            // No, or any other collision, returns to MAIN, which collapses and hides the window.
            SetPhase((int)Phase.MAIN);
        }
    }

    /// <summary>
    /// Builds the confirm text by appending one string-table template at a time and formatting the
    /// whole accumulated string with that template's arguments. The text produced by earlier steps
    /// must therefore contain no braces.
    /// </summary>
    private void SetBoxDialogText()
    {
        int have = 0;
        string name = string.Empty;

        string text = string.Empty;
        // The branch depends on the phase. Item purchase shows the item and jewel changes, and
        // storage shows the box and payment changes.
        if (GetPhase() == (int)Phase.CONFIRM_BUYITEM)
        {
            // check
            int have_jewel = int.Parse(UserStatusManager.Get().jewel);
            string jewel_name = StringTable.Instance.GetText("billing_item");
            int item_consume = ConsumeData.GetConsumeNum(m_ConsumeData);
            
            // One item per purchase. The item line shows the current count and the count plus one,
            // e.g. 5 → 6.
            int have_num = 1;
            have = UserHasItemManager.GetItemNum(m_ItemID.ToString());
            name = ItemTable.GetItemName(m_ItemID.ToString());
            int frame = ItemTable.GetItemImgFrame(m_ItemID.ToString());
            // A frame of -1 leaves the icon on whatever frame it already shows.
            if (frame != -1)
            {
                m_UseItem.Stop(frame);
            }

            text = StringTable.Instance.GetText("menu_buyitem_confirm");
            text = string.Format(text, m_ConsumeData.consume_jewel, ItemTable.GetItemName(m_ItemID.ToString()), have_num);
            text += "\n\n";
            text += StringTable.Instance.GetText("menu_add_storage_confirm_item");
            text = string.Format(text, name, UtilityFunc.ToStringSeparate(have), UtilityFunc.ToStringSeparate(have + have_num)); 
            text += "\n\n";
            text += StringTable.Instance.GetText("menu_add_storage_confirm_item");
            // Shows the jewel balance before and after, e.g. 300 with a cost of 100 shows 300 →
            // 200.
            text = string.Format(text, jewel_name, UtilityFunc.ToStringSeparate(have_jewel), UtilityFunc.ToStringSeparate(have_jewel - item_consume)); 
        }
        else
        {
            int storage_count = 0;
            string box_name = m_BoxName;
            int item_cost = m_ItemCost;
            string item_amount = string.Empty;

            text = StringTable.Instance.GetText("menu_add_storage_confirm");

            // The payment line and icon follow the payment mode chosen in CONNECT_GET_CONSUME.
            if (m_UseBoxTicket)
            {
                have = UserHasItemManager.GetItemNum(ItemTable.ItemID.STORAGE_TICKET);
                name = StringTable.Instance.GetText("item_name_005");
                item_amount = string.Format(StringTable.Instance.GetText("item_sheets"), 1);
                int frame = ItemTable.GetItemImgFrame(ItemTable.ItemID.STORAGE_TICKET);
                if ( frame != -1 ) {
                    m_UseItem.Stop( frame );
                }
            }
            else
            {
                have = int.Parse(UserStatusManager.Get().jewel);
                name = StringTable.Instance.GetText("billing_item");
                item_amount = string.Format(StringTable.Instance.GetText("item_quantity"), m_ConsumeData.consume_jewel);
                int frame = MenuCharacter.GetItemIconFrame(9);
                m_UseItem.Stop(frame);
            }

            switch (m_SelectBoxType)
            {
                case BoxType.TRAIL:
                    storage_count = int.Parse(UserStatusManager.Get().robot_storage_count);
                    break;
                case BoxType.CHIP:
                    storage_count = int.Parse(UserStatusManager.Get().custom_tip_storage_count);
                    break;
            }

            text = string.Format(text, name + item_amount, box_name);
            text += "\n\n" + StringTable.Instance.GetText("menu_add_storage_confirm_box");
            // Each purchase is shown adding 5 boxes, e.g. 100 → 105.
            text = string.Format(text, storage_count, storage_count + 5); 
            text += "\n\n" + StringTable.Instance.GetText("menu_add_storage_confirm_item"); ;
            // The after-figure subtracts m_ItemCost, e.g. 3 tickets → 2, or 300 jewels with a cost
            // of 50 → 250.
            text = string.Format(text, name, UtilityFunc.ToStringSeparate(have), UtilityFunc.ToStringSeparate(have - item_cost)); 
        }
        if (m_ConfirmText != null)
        {
            m_ConfirmText.SetText(text);
        }
    }
    
    /// <summary>
    /// Starts the window flattened (y scale 0) and tweens it to full height over 0.2 s. MAIN
    /// reverses this with a 0.1 s collapse.
    /// </summary>
    private void OpenConfirmWindow()
    {
        m_ConfirmWindow.gameObject.SetActive(true);
        m_ConfirmWindow.transform.localScale = new Vector3( 1f, 0f, 1f );
        
        iTween.ScaleTo( m_ConfirmWindow.gameObject, iTween.Hash( 
            "y", 1f, "easeType", "easeOutCubic", "loopType", "none", "time", 0.2f ) );
        SoundPlayer.PlaySE(Sound.SE.SE004_SYS_WINDOW);
    }
    
    /////////////////////////////////////////
    // Setup
    private void CreateObj()
    {
        int layer_scroll = MenuSceneBase.GetLayerScrollMenu();

        // Destroys any previous item root and scroll first, so rebuilding does not stack
        // duplicates.
        if (m_ItemRoot != null) {
            GameObject.DestroyImmediate(m_ItemRoot);
            m_ItemRoot = null;
        }
        if (m_MenuScroll != null) {
            m_MenuScroll.Destroy();
            GameObject.DestroyImmediate(m_MenuScroll.gameObject);
            m_MenuScroll = null;
        }

        m_ItemRoot = new GameObject("ItemRoot");
        m_ItemRoot.transform.parent = m_Root.transform;
        m_ItemRoot.transform.localPosition = new Vector3( 0f, 290f, 0f );
        GameObject menu_scroll_obj = MenuSceneBase.InstantiateMenuScroll();
        menu_scroll_obj.transform.parent = m_Root.transform;
        m_MenuScroll = menu_scroll_obj.GetComponent<MenuScroll>();
        m_MenuScroll.Create( layer_scroll, 0f, new Vector2( 0f, -70f ), new Vector2( 640f, 900f ), false, string.Empty );

        int itemNum = m_ItemList.Count;
        int itemCount = 0;
        int spaceY = 130;

        TouchCollisionManager tcm = TouchCollisionManager.Instance;
        // Places banners 130 units apart, at y = 0, -130, -260 and so on.
        for (int i = 0; i < itemNum; i++) {
            itemCount += spaceY;

            m_ItemList[i].Create(m_ItemRoot, layer_scroll, new Vector3( 0f, -i * spaceY, 0f ));
        }

        // The scroll height is (count + 1) × 130. With 3 banners that gives 520.
        itemCount += spaceY;
        m_MenuScroll.SetScrollHeight( m_ItemRoot, itemCount );
    }

    /// <summary>
    /// Starts every item's load at once. Items with "-1" finish immediately, and the others finish
    /// in their callbacks.
    /// </summary>
    private void LoadStart() {
        for (int i = 0; i < m_ItemList.Count; i++) {
            m_ItemList[i].Load();
        }
    }

    /// <summary>
    /// Returns true only when every item has loaded or failed. An empty list counts as loaded.
    /// </summary>
    private	bool	LoadCheck() {
        for (int i = 0; i < m_ItemList.Count; i++) {
            if (!m_ItemList[i].IsLoaded()) {
                return false;
            }
        }
        return true;
    }
    
    /////////////////////////////////////////
    private enum Phase {
		/// <summary>
		/// CONNECT_GETLIST is explicitly 0, and the phases are passed to SetPhase and compared as
		/// ints.
		/// </summary>
		CONNECT_GETLIST = 0,
		LOAD,
		IN,
		OUT,
		MAIN,

        CONNECT_GET_CONSUME,
		CONNECT_ERROR,
        DATETIME_ERROR,
        ADD_BOX_CONFIRM,
        ADD_BOX_CONNECT,
        ADD_BOX_COMPLETE,
        ADD_BOX_ERROR,
        CONFIRM_BUYITEM,
        CONNECT_BUYITEM,
        BUYITEM_COMPLETE,
        ERROR,

		/// <summary>
		/// Set at the end of OUT, so no case in Update matches and the finished state does nothing
		/// more.
		/// </summary>
		NONE,
	};
}
