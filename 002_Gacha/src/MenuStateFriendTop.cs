/*
 * Shows the friend top menu as a scrollable list of four banners: list, requests, search and
 * invite. Init prepares the roots and enters IN. IN builds the banners and scroll view and slides
 * them in. UPDATE polls the scroll view and starts the slide-out once an item has been touched.
 * When the slide-out is done, EXIT requests the state that matches the touched index and parks in
 * WAIT. The scroll offset is kept in a static field, so it carries over to the next instance of
 * this menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// フレンド
internal class MenuStateFriendTop : MenuStateBase
{
    /// <summary>
    /// Max is the item count, 4. It is used both for the loop bound and for the item count of the
    /// in and out animations.
    /// </summary>
    private enum FriendMenu       // フレンドメニューの種類
    {
        List,       // フレンドリスト
        RequestList,    // 申請リスト
        Search,     // 検索
        Invite,     // 招待
        Max,
    }

    /// <summary>
    /// CONNECT_FRIEND_PARAM is the first value, but Init goes straight to IN. When this phase is
    /// entered, it only passes on to IN.
    /// </summary>
    private enum PHASE
    {
        CONNECT_FRIEND_PARAM,       // フレンドパラメータ取得通信

        IN,             // シーンイン
        UPDATE,         // シーン更新

        OUT,            // シーンアウト
        EXIT,           // シーン終了
        WAIT,
    }

    private class Item
    {
        public GameObject m_SpriteBase;         // アイテムそのもの
        public MenuSprite m_Sprite;
        public MenuText m_SpriteName;
        public MenuSprite m_NewSprite;

        /// <summary>
        /// Loads the banner and names its collision after the enum name of idx, for example
        /// "Search". The label shows the enum name of item. The collision is offset by
        /// -s_ScrollPosY, which lines it up with a restored scroll position.
        /// </summary>
        public Item(GameObject root, int layer, FriendMenu item, int idx,
                    Vector3 pos, bool is_new = false)
        {
            string collision_name;

            m_SpriteBase = MenuSceneBase.InstantiateMenuSsSprite();
            m_SpriteBase.transform.parent = root.transform;

            string anime_name = "ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa";
            m_Sprite = m_SpriteBase.GetComponent<MenuSprite>();
            m_Sprite.SetPlayAtStart(false);
            m_Sprite.ChangeAnime(anime_name, 1);
            m_Sprite.transform.localPosition = pos;

            // The label and the NEW mark are attached to the transform of sprite part 1, so they
            // follow that part of the banner.
            Transform col_trans = m_Sprite.GetSsSprite().GetPart(1).CreateTransform();

            collision_name = ((FriendMenu)idx).ToString();

            m_Sprite.CreateCollision(collision_name);
            m_Sprite.SetCollisionPosOffset(new Vector2(0.0f, -s_ScrollPosY));

            // テキスト付加
            m_SpriteName = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            m_SpriteName.transform.parent = col_trans.transform;
            m_SpriteName.SetAnchor(TextAnchor.MiddleCenter);
            m_SpriteName.SetAlignment(TextAlignment.Center);
            m_SpriteName.SetCharacterSize(10.0f);
            Vector3 text_pos = new Vector3(-10.0f, 5.0f, -50.0f);

            m_SpriteName.SetText(item.ToString());
            m_SpriteName.transform.localPosition = text_pos;

            // NEWマーク付加
            if (is_new)
            {
                m_NewSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                m_NewSprite.transform.parent = col_trans.transform;
                m_NewSprite.transform.localPosition = new Vector3(220.0f, 26.0f, -60.0f);

                m_NewSprite = DrawIcon.SetIconNew(m_NewSprite);
            }

            MenuSceneBase.SetLayer(m_SpriteBase, layer, true);
        }
    }

    private const float ITEM_OFFSET_H = 130.0f; //　メニュー項目の縦幅

    private GameObject m_ObjRoot;
    private GameObject m_ItemRoot;

    private List<Item> m_ItemList;
    private MenuScroll m_MenuScroll;
    private int m_TouchItemIndex;

    /// <summary>
    /// Static, so the scroll position is remembered after this state is destroyed. It is read when
    /// the scroll view is created and when collisions are offset.
    /// </summary>
    private static float s_ScrollPosY = 0;

    private string m_TouchColliName;

    public MenuStateFriendTop(MenuSceneMain parent) :
        base(parent)
    {
    }

    public override void Init()
    {
        m_ParentScene.SetReturnObjRenderEnable(true);

        // ヘッダー・フッター更新
        SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.FRIEND_TOP);
        SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);

        m_ObjRoot = new GameObject("FriendObjRoot");
        m_ItemRoot = new GameObject("FriendItemRoot");
        m_ItemRoot.transform.parent = m_ObjRoot.transform;
        m_ItemRoot.transform.localPosition = new Vector3(-24.0f, 0.0f);
        m_TouchItemIndex = -1;
        m_TouchColliName = string.Empty;

       CircleMenu.Instance.SetVisible(true);
       SetPhase((int)PHASE.IN);
    }

    /// <summary>
    /// Any earlier item selection is cleared, so EXIT matches no menu case and the Home request
    /// made here stays in force.
    /// </summary>
    public override void ProcReturnBtn()
    {
        m_TouchItemIndex = -1;
        // ホームに戻る
        ReqChangeState(MenuSceneMain.MenuState.Home);
        SetPhase((int)PHASE.OUT);
        StateOut();
    }

    private void InitSprite()
    {
        m_ItemList = new List<Item>();

        int layer_scroll_menu = MenuSceneBase.GetLayerScrollMenu();

        // Items are created before the scroll view because the scroll height comes from the item
        // count.
        int height = 0;

        // 項目を作成
        height = CreateUnitMenuItemList(layer_scroll_menu);
        // スクロールを作成
        CreateScrollObj(layer_scroll_menu);

        // Passes -420 for four items. See CreateUnitMenuItemList.
        m_MenuScroll.SetScrollHeight(m_ItemRoot, -(height));
    }

    private void CreateScrollObj(int layer)
    {
        GameObject scroll_ojb = MenuSceneBase.InstantiateMenuScroll();
        scroll_ojb.transform.parent = m_ObjRoot.transform;
        m_MenuScroll = scroll_ojb.GetComponent<MenuScroll>();
        Vector2 area_pos = new Vector2(0.0f, -80.0f);
        Vector2 area_size = new Vector2(640.0f, 890.0f);
        m_MenuScroll.Create(layer, s_ScrollPosY, area_pos, area_size, true);
        m_MenuScroll.SetCameraDepth(10);
    }

    /// <summary>
    /// Each banner is placed 130 below the one before it, starting at y 300, which gives 300, 170,
    /// 40 and -90. The height adds up to 4 × 130 = 520, and 520 - 100 = 420 is returned.
    /// </summary>
    private int CreateUnitMenuItemList(int layer)
    {
        int height = 0;

        int item_num = (int)FriendMenu.Max;

        int item_offset_h = (int)ITEM_OFFSET_H;
        for (int i = 0; i < item_num; ++i)
        {
            height += item_offset_h; //　ブロックの縦幅
            bool is_new = false;
            // The NEW mark is always added for List and RequestList and never for the other two.
            if (i == (int)FriendMenu.List || i == (int)FriendMenu.RequestList) { is_new = true; }
            Item t_sprite = new Item(m_ItemRoot, layer, (FriendMenu)i, i, new Vector3(0.0f, (i * -ITEM_OFFSET_H) + 300.0f, 0.0f),
                                        is_new);
            t_sprite.m_Sprite.m_TouchBeganProc = this.ItemTouchBeganProc;
            t_sprite.m_Sprite.m_TouchMovedProc = this.ItemTouchMovedProc;
            t_sprite.m_Sprite.m_TouchEndedProc = this.ItemTouchEndedProc;
            m_ItemList.Add(t_sprite);
        }
        return height - 100;
    }

    public override void Destroy()
    {
        // The item root and the scroll object are children of this root, so they are destroyed
        // with it.
        UnityEngine.Object.Destroy(m_ObjRoot);
        m_ObjRoot = null;
    }

    public override void Update()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.CONNECT_FRIEND_PARAM:
                if (IsInitPhase())
                {
                    SetPhase((int)PHASE.IN);
                }
                break;

            case PHASE.IN:
                if (IsInitPhase())
                {
                    InitSprite();
                    // 項目のイン演出
                    ListItemIn(m_ItemRoot, (int)FriendMenu.Max, DIR.LEFT, 0.014f, false);
                }
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.UPDATE);
                }
                break;

            case PHASE.UPDATE:
                // The touched index is read only when UpdateScroll returns true. An index of -1
                // means no item was chosen.
                if (m_MenuScroll.UpdateScroll(true))
                {
                    s_ScrollPosY = m_MenuScroll.GetScrollOffset();
                    m_TouchItemIndex = m_MenuScroll.GetTouchItemIdx();
                    if (m_TouchItemIndex != -1)
                    {
                        StateOut();
                    }
                }
                break;

            case PHASE.OUT:
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.EXIT);
                }
                break;

            case PHASE.EXIT:
                // -1 from the return button matches no case here. In that case the state requested
                // earlier stands.
                switch ((FriendMenu)m_TouchItemIndex)
                {
                    case FriendMenu.List:
                        ReqChangeState(MenuSceneMain.MenuState.FriendList);
                        break;
                    case FriendMenu.RequestList:
                        ReqChangeState(MenuSceneMain.MenuState.FriendRequestList);
                        break;
                    case FriendMenu.Search:
                        ReqChangeState(MenuSceneMain.MenuState.FriendSearch);
                        break;
                    case FriendMenu.Invite:
                        ReqChangeState(MenuSceneMain.MenuState.InviteBonus);
                        break;
                }

                // WAIT has no case, so after this one frame EXIT cannot request the next state a
                // second time.
                SetPhase((int)PHASE.WAIT);
                SetFinishState(true);
                break;

        }
    }

    public override void StateOut()
    {
        // 項目のアウト演出
        ListItemOut(m_ItemRoot, (int)FriendMenu.Max, DIR.LEFT, 0.013f, false);
        SetPhase((int)PHASE.OUT);
    }


    #region Touch

    public void ItemTouchBeganProc(MenuSpriteBase sprite)
    {
        // If the scroll view reports any state other than Began, the finger is treated as dragging
        // and the press is ignored.
        if (m_MenuScroll.GetTouchState() != TouchScreen.TouchState.Began)
        {
            // スクロール動いているので押さなかったものにする
            return;
        }

        ItemTouchBegan(sprite);
    }

    /// <summary>
    /// Returns false outside UPDATE. Otherwise it records the collision name that the Ended handler
    /// must match.
    /// </summary>
    public bool ItemTouchBegan(MenuSpriteBase sprite)
    {
        if (GetPhase() != (int)(PHASE.UPDATE)) return false;

        MenuSprite s = sprite.GetComponent<MenuSprite>();

        m_TouchColliName = s.GetCollisionName();
        s.Play(10, 13, false);         // タッチアニメ開始
        return true;
    }

    private void ItemTouchMovedProc(MenuSpriteBase sprite)
    {
        TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo(0);
        // Once the first touch has moved more than 15 units from its start, the banner's scale is
        // reset to 1.
        if (Vector3.Distance(info.pos, info.start) > 15.0f)
        {
            // 移動開始
            sprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    public void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        MenuSprite s = sprite.GetComponent<MenuSprite>();

        // The release frames play only on the banner that recorded the press. The name is cleared
        // afterwards, so a second release on the same banner does nothing.
        if (m_TouchColliName == s.GetCollisionName())
        {
            s.Play(14, 19, false);         // タッチアニメ終了
            m_TouchColliName = string.Empty;
        }
    }

    #endregion
}
