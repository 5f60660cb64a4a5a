/*
 * Shows a scrolling list of item rows (frame, icon, name, owned count, description and a get
 * button), driven by a per-frame phase machine in Update. Init slides the scene root into view,
 * and the IN phase requests the list from the server through ConnectGetList. Once the success
 * callback sets m_ConnectFinish, CONNECT_GETLIST moves to MAIN and CreatePresentList builds one
 * ListItem per qualifying item ID. In MAIN, taps reported by the scroll are turned back into a row
 * index through each button's collision name. Leaving goes through StateOut into END, which waits
 * out the transition before requesting the next state and finishing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuStateUseItem : MenuStateBase
{
    /// <summary>
    /// Update casts GetPhase back to this enum, and SetPhase receives the int value, so the
    /// numbering is what the base class stores.
    /// </summary>
    public enum Phase
    {
        IN,
        CONNECT_GETLIST,
        MAIN,
        RESET_LIST,
        CONNECT,
        CONNECT_ERROR,
        RECIVE_ONE,
        VIEW_DIALOG,
        END,
    }
	/// <summary>
	/// Each row's button collision is named with this prefix plus the row index, and MAIN strips
	/// the prefix and parses the rest as an int, so the two must stay in step.
	/// </summary>
	private const string COL_ITEM = "col_useitem_list_item";
    /// <summary>
    /// Local Y of the scene root while hidden; Init tweens from it to 0 and StateOut tweens back to
    /// it.
    /// </summary>
    private const int TOPICON_CLOSE_YPOS = 250;
    private const int OWNTEXT_CLOSE_XPOS = 300;

	private GameObject		m_Root = null;
    private GameObject      m_ItemRoot  = null;

	private GameObject		m_SceneRoot			= null;
    private MenuScroll      m_MenuScroll = null;

    /// <summary>
    /// None makes END finish without requesting a state change; ProcReturnBtn fills it with the
    /// parent's previous state.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState = MenuSceneMain.MenuState.None;
	
    /// <summary>
    /// Briefly holds the scroll's touch index, then the row index parsed from the tapped collision
    /// name.
    /// </summary>
    private int             m_TouchAreaIndex = 0;
    /// <summary>
    /// Saved on every MAIN frame without a tap and passed to MenuScroll.Create, so a rebuilt list
    /// reopens at the same scroll offset.
    /// </summary>
    private float           m_ScrollPosY = 0.0f;

    /// <summary>
    /// Builds the visuals of one list row under its own GameObject, positioned by the caller.
    /// </summary>
    public class ListItem
    {
        private int m_ItemIdx;
        private int m_ItemNum;
        private int m_ItemID;

        public GameObject m_ItemRoot;
        public GameObject m_ItemIcon;
        public GameObject TextSpriteName = null;

        public ListItem(GameObject root , int layer, int idx , int id, Vector3 pos, MenuSpriteBase.TouchBeganProc beganProc, MenuSpriteBase.TouchEndedProc endProc )
        {
			m_ItemIdx = idx;
            m_ItemID  = id;
            m_ItemRoot		= new GameObject("Item" + idx);
            m_ItemRoot.transform.parent = root.transform;
            m_ItemRoot.transform.localPosition = pos;

            M_item item = ItemTable.Get(m_ItemID);

            // The owned count and icon frame are looked up by the item ID as a string, while the
            // name and text come from the M_item record.
            int itemnum = UserHasItemManager.GetItemNum(m_ItemID.ToString());
            int iconess = ItemTable.GetItemImgFrame(m_ItemID.ToString());

            MenuSprite present_waku = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            present_waku.transform.parent = m_ItemRoot.transform;
            present_waku.transform.localPosition = new Vector3(15.0f, 0.0f, 5f);
            present_waku.ChangeAnime("ssa/Menu/Other/assets/present_waku_anime_1_ssa", 1);
            // A frame of -1 means no icon, so the row is built without one; otherwise the icon
            // sprite is held on that frame rather than played.
            if (iconess != -1)
            {
                MenuSprite icon_item = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
                icon_item.transform.parent = m_ItemRoot.transform;
                icon_item.transform.localPosition = new Vector3(-220f, 0.0f, 0f);
                icon_item.SetPlayAtStart(false);
                icon_item.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
                icon_item.Stop(iconess);
            }

            MenuSprite item_get_button = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
            item_get_button.transform.parent = m_ItemRoot.transform;
            item_get_button.transform.localPosition = new Vector3(220f, -10.0f, 0f);
            item_get_button.SetPlayAtStart(false);
            item_get_button.ChangeAnime("ssa/Menu/Other/assets/button_get_ssa", 1);
            item_get_button.Stop(0);

            // Naming the collision with the row index is how a tap is traced back to this row.
            item_get_button.CreateCollision(COL_ITEM + idx.ToString());
            item_get_button.SetCollisionPosOffset(new Vector2(0f, 0f));
            item_get_button.m_TouchBeganProc = beganProc;
            item_get_button.m_TouchEndedProc = endProc;

            MenuText text_name = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            text_name.transform.parent = m_ItemRoot.transform;
            text_name.transform.localPosition = new Vector3( -150.0f , 30.0f, 0f);
            text_name.SetAnchor(TextAnchor.LowerLeft);
            text_name.SetAlignment(TextAlignment.Left);
            text_name.SetCharacterSize(12f);
            text_name.SetText(ItemTable.GetItemName(item));

            MenuText text_num = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            text_num.transform.parent = m_ItemRoot.transform;
            text_num.transform.localPosition = new Vector3(260.0f, 30.0f, 0f);
            text_num.SetAnchor(TextAnchor.LowerRight);
            text_num.SetAlignment(TextAlignment.Right);
            text_num.SetCharacterSize(12f);
            text_num.SetText(itemnum + " 個");


			string			txt = ItemTable.GetItemText( item );
            
            MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
            text.transform.parent		= m_ItemRoot.transform;
            text.transform.localPosition		= new Vector3( -145 , 17 , -10 );
            text.GetComponent<MenuText>().SetLineSpacing(0.8f);
            text.GetComponent<MenuText>().SetCharacterSize(10f);
            text.GetComponent<MenuText>().SetAnchor(TextAnchor.UpperLeft);
            text.GetComponent<MenuText>().SetAlignment(TextAlignment.Left);
            // The description is wrapped in a white color tag before display.
            text.GetComponent<MenuText>().SetText("<color=white>" + txt + "</color>");

            // Runs after every sprite and text is parented, so the recursive call gives them all
            // the scroll layer.
            MenuSceneBase.SetLayer(m_ItemRoot, layer, true);
        }

        void thumb_TouchBeganProc(MenuSpriteBase sprite)
        {
            sprite.transform.localScale = new Vector3(1.01f, 1.01f, 1f);
        }

        void thumb_TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            sprite.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Ignores touches outside MAIN; otherwise plays frames 10 to 13 once as the pressed look.
    /// </summary>
    private void ReceiveAllTouchBeganProc(MenuSpriteBase sprite)
    {
        if (GetPhase() != (int)Phase.MAIN)
        {
            return;
        }
        MenuSprite mesu = sprite.GetComponent<MenuSprite>();
        mesu.Play(10, 13, false);
    }

    private void ItemTouchBeganProc(MenuSpriteBase sprite)
    {
        if (GetPhase() != (int)Phase.MAIN)
        {
            return;
        }
        MenuSprite mesu = sprite.GetComponent<MenuSprite>();
        mesu.Play(10, 13, false);
    }

    /// <summary>
    /// Release plays frames 14 to 20 once, again only in MAIN.
    /// </summary>
    private void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        if (GetPhase() != (int)Phase.MAIN)
        {
            return;
        }
        MenuSprite mesu = sprite.GetComponent<MenuSprite>();
        mesu.Play(14, 20, false);
    }

	
	


    public List<ListItem> m_ItemList = null;

    /// <summary>
    /// Set only by a successful list response and cleared at the start of each request;
    /// CONNECT_GETLIST polls it.
    /// </summary>
    private bool m_ConnectFinish = false;

    // constructor
	public MenuStateUseItem(MenuSceneMain parent) : base(parent)
	{
	}

	// destructor
	~MenuStateUseItem()
	{
	}

	//--------------------------------------------------------
	// パブリック関数
	//--------------------------------------------------------
	public override void Init()
	{
        m_NextState = MenuSceneMain.MenuState.None;
        m_ItemList = new List<ListItem>();
		
		m_ParentScene.SetReturnObjRenderEnable(true);

		m_Root			= new GameObject("State_PresentBox");
		m_Root.transform.localPosition	= new Vector3(0,0,0);
		
		
		m_SceneRoot		= new GameObject("SceneRoot");
		m_SceneRoot.transform.parent	= m_Root.transform;
		// The scene root starts at the closed height and the tween below moves it to 0 over
		// StateChangeSec.
		m_SceneRoot.transform.localPosition	= new Vector3(0f,TOPICON_CLOSE_YPOS,0);

        ListItemIn( this.m_ItemRoot, 0, DIR.LEFT, 0.014f, false, false, -1);
		iTween.MoveTo(	m_SceneRoot , 
						iTween.Hash(	"y"			, 0,  
										"islocal"	, true , 
										"easeType"	, "easeOutExpo" , 
										"loopType"	, "none" , 
										"time"		, StateChangeSec));

        // Kept off during the slide-in and loading; the first MAIN frame turns it back on.
        CircleMenu.Instance.SetEnable(false);
    }
    
    public override void ProcReturnBtn()
    {
        m_NextState = m_ParentScene.GetPrevState();
        this.StateOut();
    }


	public override void Update()
	{
		switch( (Phase)GetPhase() )
		{
            case Phase.IN:
				{
                    // The request is sent once under IsInitPhase, and the move to CONNECT_GETLIST
                    // waits StateChangeSec so the slide-in completes even if the response arrives
                    // sooner.
                    if (IsInitPhase())
                    {
                        m_ConnectFinish = false;
                        ConnectGetList();
                    }
					if( GetPhaseSec() > StateChangeSec )
					{
                        SetPhase((int)Phase.CONNECT_GETLIST);
					}
				}
				break;
            case Phase.CONNECT_GETLIST:
                if (m_ConnectFinish)
                {
                    // The phase is switched before the list is built, so the next frame runs
                    // MAIN's init step with the scroll in place.
                    SetPhase((int)Phase.MAIN);
                    CreatePresentList();
                }
                break;
            case Phase.MAIN:
                {
                    if (IsInitPhase())
                    {
                        CircleMenu.Instance.SetEnable(true);

                    }

                    // Example: a tapped collision named "col_useitem_list_item3" loses its prefix
                    // to leave "3", so row 3 is selected; the break then skips saving the scroll
                    // offset.
                    if (m_MenuScroll.UpdateScroll(true) == true)
                    {
                        m_TouchAreaIndex = m_MenuScroll.GetTouchItemIdx();
                        if (m_TouchAreaIndex != -1)
                        {
                            string name = m_MenuScroll.GetCollisionIndexName(m_TouchAreaIndex);
                            name = name.Replace(COL_ITEM, string.Empty);
                            m_TouchAreaIndex = int.Parse(name);
                            SetPhase((int)Phase.RECIVE_ONE);
                            break;
                        }
                    }
                    m_ScrollPosY = m_MenuScroll.GetScrollOffset();
                }
                break;
                //一つ受け取る
            case Phase.RECIVE_ONE:
                { 
                    // RECIVE_ONE passes straight on to CONNECT on its first frame.
                    if(IsInitPhase())
                    {
                        SetPhase((int)Phase.CONNECT);
                    }
                }
                break;
            case Phase.CONNECT:
                {
                    if (IsInitPhase())
                    {

                    }
                }
                break;
            // Returns to MAIN and builds the list again, reusing m_ScrollPosY for the scroll
            // position.
            case Phase.RESET_LIST:
                SetPhase((int)Phase.MAIN);
                CreatePresentList();
                break;
            case Phase.VIEW_DIALOG:
                break;
            case Phase.END:
				{
					// Waits for the slide-out before requesting the next state and marking the
					// state finished.
					if( GetPhaseSec() > StateChangeSec )
					{
						{
                            if (m_NextState != MenuSceneMain.MenuState.None)
                            {
                                 
							    ReqChangeState( m_NextState );
                            }
						}

						SetFinishState( true );
					}
				}
				break;
			default:
				break;
		}
	}

	public override void StateOut()
	{
		// Entering END here starts the same StateChangeSec countdown that the slide-out tween
		// uses.
		SetPhase( (int)Phase.END );

        ListItemOut( this.m_ItemRoot, 0, DIR.RIGHT, 0.013f, false, false, false, -1);

		iTween.MoveTo(	m_SceneRoot , 
						iTween.Hash(	"y"			, TOPICON_CLOSE_YPOS,  
										"islocal"	, true , 
										"easeType"	, "easeOutExpo" , 
										"loopType"	, "none" , 
										"time"		, StateChangeSec));
	}

	public override void Destroy()
	{
		// The scene root, scroll and item root are all parented under m_Root, so this one destroy
		// removes them together.
		GameObject.Destroy( m_Root );
		m_Root = null;
	}

    public void CreatePresentList()
    {
        int layer = MenuSceneBase.GetLayerScrollMenu();


		//コリジョンリストに登録
		m_MenuScroll = MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
        m_MenuScroll.transform.parent = m_Root.transform;
        // The saved scroll offset is passed in here, so rebuilding keeps the user's position.
        m_MenuScroll.Create(layer, m_ScrollPosY, new Vector2(0f, -80f), new Vector2(640f, 900f), true, string.Empty, 0f);
     
        m_ItemRoot = new GameObject("ItemRoot");
        m_ItemRoot.transform.parent = m_Root.transform;
        m_ItemRoot.transform.localPosition = new Vector3(-30, 290f, 0);
        m_ItemList.Clear();

        int h = 0;
        int height=165;

        int i = 0;
        int numItem = ParameterM_item.Get().Length;

        TouchCollisionManager col = TouchCollisionManager.Instance;

        // Item IDs start at 3 and skip 4 and 6, while i counts only the rows actually added.
        // Example: with 8 item records, IDs 3, 5 and 7 become rows 0, 1 and 2 at y 0, -165 and
        // -330.
        for (int id = 3; id < numItem; id++)
        {
            if (id == 4)
            {
                continue;
            }

            if (id == 6)
            {
                continue;
            }

            h += height;
            m_ItemList.Add(
                new ListItem(
                    m_ItemRoot,
                    layer,
                    i,
                    id,
                    new Vector3(0, -(i * height), 0),
                    ItemTouchBeganProc,
                    ItemTouchEndedProc)
            );

            // The collision registered by the row's button is looked up by the same name and added
            // to the scroll, which reports taps by index into this list.
            Vector2 vec2 = col.GetPosition(COL_ITEM + i);
            m_MenuScroll.AddCollisionList(COL_ITEM + i, vec2);
            i++;
        }

        // 余白
        h += height / 2;
        m_MenuScroll.SetScrollHeight(m_ItemRoot, h);
    }

    private void DeletePresentList()
    {
        // The scroll's collision list is cleared before the row objects holding those collisions
        // are destroyed.
        m_MenuScroll.ClearCollisionList();
        GameObject.Destroy(m_ItemRoot);
        m_ItemRoot = null;
        GameObject.Destroy(m_MenuScroll.gameObject);
        m_MenuScroll = null;
    }

    #region 通信
    private void ConnectGetList()
    {
        // Cleared again here so a retried request cannot leave an earlier success flag set.
        m_ConnectFinish = false;

        m_ParentScene.SetActiveConnecting(true);
        new ConnectGetPresentList(m_ParentScene, delegate(ConnectBase connect, ResponseData response)
        {
            m_ParentScene.SetActiveConnecting(false);

            // On success only the flag is set; the phase change happens in Update's
            // CONNECT_GETLIST case.
            if (response.result)
            {
                m_ConnectFinish = true;
            }
            else
            {
                // On failure the state waits in CONNECT_ERROR, which Update does not handle, until
                // the dialog is answered.
                SetPhase((int)Phase.CONNECT_ERROR);

                // SE：リロードボタンSE
                m_ParentScene.GetMenuMessageDialog().PlaySE();
                // The retry callback ignores its bool and always re-sends the request, then
                // returns to CONNECT_GETLIST to poll for it.
                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, delegate(bool isYes)
                {
                    ConnectGetList();
                    SetPhase((int)Phase.CONNECT_GETLIST);
                }, 0);
            }
        }
        );
    }
    #endregion
}
