/*
 * Runs an item shop menu state. It fetches the article list from the server, loads each article's
 * banner texture, and builds a scrollable list of buy buttons followed by two link banners and a
 * security note. The user then confirms and buys an item. Update is a phase machine: network and
 * dialog callbacks call SetPhase to move it on. Init must run first, because Load creates the
 * root, web view and confirm window that later phases use, and CreateObj builds the list during
 * LOAD. m_ShopList and m_BuyTarget carry data from the fetch through selection to the purchase
 * request, and m_NextState is consumed when OUT ends.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Linq;
using System.IO;

public class MenuStateItemShop : MenuStateBase {

	//*************************************************
// consts
//*************************************************

	const string COL_DIALOG_MONEY = "col_shopmenu_dialog_money";
	const string COL_DIALOG_TICKET = "col_shopmenu_dialog_ticket";
	const string COL_DIALOG_CANCEL = "col_shopmenu_dialog_cancel";
	/// <summary>
	/// TouchEndedProc_Confirm compares only against COL_DIALOG_YES and treats any other name from
	/// the confirm window as the no button.
	/// </summary>
	const string COL_DIALOG_YES	= "col_shopmenu_dialog_yes";
	const string COL_DIALOG_NO	= "col_shopmenu_dialog_no";
	/// アイテム
  const string COL_LISTITEM = "col_itemshop_listitem";
  /// <summary>
  /// COL_LISTITEM above is a prefix: each buy button's collision name is the prefix plus its list
  /// index, so index 3 gives "col_itemshop_listitem3", and MAIN strips the prefix to get back 3.
  /// TouchEndedProc maps the two link names to web view URLs, while COLNAME_ANSIN is a rect on the
  /// security-note text that MAIN polls directly.
  /// </summary>
  const string COLNAME_TOKUTEI = "col_itemshop_tokutei";
  const string COLNAME_KESSAI = "col_itemshop_kessai";
  const string COLNAME_ANSIN = "col_itemshop_ansin";

 //*************************************************
 // Memvers
 //*************************************************
	enum Phase
	{
		/// <summary>
		/// The list fetch, texture load and fade-in run in that order before the interactive MAIN
		/// phase. The purchase runs through confirm, connect and complete. OUT ends the state, and
		/// NONE leaves later frames idle.
		/// </summary>
		CONNECT_GETLIST,		///< ショップリスト取得
		LOAD,							///< データ読み込み
    IN,		  	        ///< 遷移開始
		OUT,			          ///< おわる前処理
		MAIN,				        ///< 操作
		CONNECT_ERROR,			/// 通信エラー
    DATETIME_ERROR,     ///< 日時情報エラー(ちょっと使ってない）
    CONFIRM_BUYITEM,    ///< 購入確認
    CONNECT_BUYITEM,    ///< 購入通信
    BUYITEM_COMPLETE,   ///< 購入完了

    /// <summary>
    /// Entered from TouchEndedProc after a link opens the web view; it goes back to MAIN once the
    /// web view reports it is closed.
    /// </summary>
    WEBVIEW,          //ウェブビュー
		
		NONE,
	}
		
	/// <summary>
	/// Parent of every object this state creates, so Destroy removes the whole tree through this
	/// one object.
	/// </summary>
	GameObject m_Root = null;
  /// <summary>
  /// Holds the list entries and the links; CreateObj rebuilds it, and ListItemIn/ListItemOut
  /// animate it.
  /// </summary>
  GameObject m_ItemRoot = null;
	/// <summary>
	/// Routes scrolling and touches for the list. It only exists after CreateObj, so MAIN depends
	/// on LOAD having completed.
	/// </summary>
	MenuScroll	m_MenuScroll = null;
  MenuWebViewWindow m_WebView = null;
  MenuText m_TxtAnsinMes = null;
  MenuText m_TxtAnsinLink = null;

	/// <summary>
	/// Parsed articles, sorted by m_Order. A buy button's index suffix is an index into this list,
	/// so the list and the buttons are rebuilt together whenever CONNECT_GETLIST runs again.
	/// </summary>
	List< ShopItem > m_ShopList = new List< ShopItem >() ;
	/// <summary>
	/// One ListItem per m_ShopList entry, in the same order.
	/// </summary>
	List< ListItem > m_ItemList = new List< ListItem >() ;
	
	ShortHelp m_ShortHelp = null ;
	string m_ShortHelpStr = string.Empty;

	/// <summary>
	/// -1 means OUT finishes without requesting a state change; any other value is passed to
	/// ReqChangeState.
	/// </summary>
	int m_NextState = -1;	///< 次のステート
	Phase m_NextPhase = Phase.IN;
		
	//購入確認
	MenuSprite m_ConfirmWindow = null;
	MenuText m_ConfirmText = null;
	
	// アイテムボタンが押された順
	int m_TouchItemIndex = -1;
	
	//操作の有効無効
	bool m_MenuItemEnable = false;

  //選択したアイテムの情報
  ShopItem m_BuyTarget = null;

  int m_ItemCost = 0;

//*************************************************
// functions
//*************************************************


/**
 * コンストラクタ
 * @param parent 親となる MonoBehaviour
 */
	public MenuStateItemShop(MenuSceneMain parent)
	:base(parent)
	{
	}
	
	
/**
 * デストラクタ
 */
	~MenuStateItemShop ()
	{
	}
	


	/// <summary>
	/// Points the shared circle menu and status bar at the shop and builds the persistent objects.
	/// It starts with the list fetch and clears m_NextState, so OUT changes state only if something
	/// later sets it.
	/// </summary>
	public override void Init()
	{
		CircleMenu.Instance.SetCategory( CircleMenu.Category.SHOP );
		SingletonMonoBehaviour< StatusMenu >.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		SingletonMonoBehaviour< StatusMenu >.Instance.SetTitleID(StatusMenu.TITLE_ID.SHOP);
		
		m_ParentScene.SetReturnObjRenderEnable( true );
		
		Load();
		
		m_NextState = -1;
		SetPhase( (int)Phase.CONNECT_GETLIST );
	}
	
	
	/// <summary>
	/// Creates the root, web view, short help and confirm window, with the window left hidden. The
	/// item list itself waits for CreateObj, once the data and textures are loaded.
	/// </summary>
	void Load()
	{
		m_Root = new GameObject("State_ShopMenu");
		m_Root.transform.localPosition = new Vector3( 0.0f,0.0f,0.0f );

    m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);
    m_WebView.gameObject.name = "ShopObject_Webview";

		m_ShortHelpStr = string.Empty;
		m_ShortHelp = ShortHelp.Create(m_Root);
		m_ShortHelp.SetYPos(340.0f);
		m_ShortHelp.SetVisible( true );
		
		
// 決定ウィンドウ作成
		m_ConfirmWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_ConfirmWindow.transform.parent = m_Root.transform ;
		m_ConfirmWindow.transform.localPosition = new Vector3( 0.0f, 0.0f,  -50.0f );
		m_ConfirmWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa", 1);
		
		m_ConfirmText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_ConfirmText.transform.parent = m_ConfirmWindow.transform ;
		m_ConfirmText.transform.localPosition = new Vector3(  0.0f, 50.0f, -5.0f );
		m_ConfirmText.SetAlignment( TextAlignment.Center );
		m_ConfirmText.SetAnchor( TextAnchor.MiddleCenter );

		// Both dialog buttons share TouchEndedProc_Confirm, which tells them apart by collision
		// name.
		MenuDialogBtn btnYes = new MenuDialogBtn("yes_btn", m_ConfirmWindow.gameObject, true, false);
		btnYes.SetPosition( new Vector3( -130.0f,-150.0f, -10.0f ) );
		btnYes.CreateCollision(COL_DIALOG_YES,"");
		btnYes.SetDecideCallbackFunc(TouchEndedProc_Confirm);
		btnYes.SetText("はい");

		MenuDialogBtn btnNo = new MenuDialogBtn("no_btn", m_ConfirmWindow.gameObject, true, false);
		btnNo.SetPosition( new Vector3(  130.0f,-150.0f, -10.0f ) );
		btnNo.CreateCollision(COL_DIALOG_NO,"");
		btnNo.SetDecideCallbackFunc(TouchEndedProc_Confirm);
		btnNo.SetText("いいえ");
	

		// Stays hidden until OpenConfirmWindow; MAIN deactivates it again after its closing tween.
		m_ConfirmWindow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Ignored outside MAIN, so the return button cannot interrupt loading, a dialog or a purchase;
	/// in MAIN it leaves to ShopMenu.
	/// </summary>
	public override void ProcReturnBtn()
	{
		if( GetPhase() != (int)Phase.MAIN )
		{
			return;
		}
		m_NextState = (int)MenuSceneMain.MenuState.ShopMenu ;
		StateOut();
	}
	
	
	/// <summary>
	/// Each case does its one-time setup inside IsInitPhase and then polls below it on later
	/// frames.
	/// </summary>
	public override void Update()
	{
		switch( GetPhase() )
		{
		// Purchase errors for an invalid article or a short balance also come back here, which is
		// why a still-open confirm window is shrunk first.
		case (int)Phase.CONNECT_GETLIST:
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable( false );
				CircleMenu.Instance.SetEnable( false );
				
				if( m_ConfirmWindow.gameObject.activeSelf )
				{
					iTween.ScaleTo(m_ConfirmWindow.gameObject, iTween.Hash("y", 0.0f, "easeType", "linear", "loopType", "none", "time", 0.1f ));
				}

				// 日時チェック
				m_ParentScene.SetActiveConnecting(true);
				// The callback runs when the request finishes. The list is cleared first, so a
				// refetch replaces the old entries rather than appending to them.
				new ConnectGetArticleList(m_ParentScene, (ConnectBase connect, ResponseData response ) => {
					m_ParentScene.SetActiveConnecting(false);
					m_ShopList.Clear();
					if(response.result)
					{
						JsonData rootDt = response.data.ToObject() ;
						// Entries that ParseJson rejects come back as null and are skipped, so
						// m_ShopList can be shorter than the JSON array, or empty.
						if(rootDt != null && (rootDt.GetJsonType() != JsonType.None))
						{
							JsonData dt = rootDt.GetField("ArticleListData");
							if(dt != null && (dt.GetJsonType() == JsonType.Array))
							{
								for (int i = 0 ; i < dt.Count ; ++i)
								{
									ShopItem item = ShopItem.ParseJson(dt[i]) ;
									if(item != null)
									{
										m_ShopList.Add(item);
									}
								}
							}
						}
						
						if(m_ShopList.Count > 1)
						{
							// Sorts in ascending m_Order, so orders 3, 1, 2 become 1, 2, 3.
							// List.Sort is not stable, so entries with equal orders may end up in
							// any order.
							m_ShopList.Sort( ( ShopItem a, ShopItem b ) => {
								return a.m_Order - b.m_Order;
							});
						}
						
						SetPhase((int)Phase.LOAD);
					}
					else
					{
						// The failure dialog's only exit leaves the state for ShopMenu.
						SetPhase((int)Phase.CONNECT_ERROR);
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,
						(bool isYes) => {
							m_NextState = (int)MenuSceneMain.MenuState.ShopMenu ;
							StateOut();
						} );
					}
				} );
			}
			break;
		case (int)Phase.LOAD:
			if(IsInitPhase())
			{
				m_ParentScene.SetButtonEnable( false );
				CircleMenu.Instance.SetEnable( false );
				// Starts every texture load; LoadCheck then polls each frame until all items
				// report loaded.
				LoadStart();
			}
			// With an empty list LoadCheck is true at once, and the list is built with only the
			// links and the security note.
			if(LoadCheck())
			{
				bool bConnectError = false;
				// A single failed texture aborts the whole shop with a resource error, instead of
				// showing that entry with the fallback frame.
				for(int i = 0; i < m_ShopList.Count; i++)
				{
					if(m_ShopList[i].IsError())
					{
						bConnectError = true;
						break;
					}
				}

				if(bConnectError)
				{
					SetPhase((int)Phase.CONNECT_ERROR);
					m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok,
					(bool isYes) => {
						m_NextState = (int)MenuSceneMain.MenuState.ShopMenu ;
						StateOut();
					} );
				}
				else
				{
					// ショートメッセージ取得
					m_ShortHelpStr = ShortMessageManager.GetMessage("shop_aritcle");
					m_ShortHelp.SetText(m_ShortHelpStr);

					// Must run before IN and MAIN, because MAIN reads m_MenuScroll.
					CreateObj();
					
					ListItemIn(m_ItemRoot, 0, DIR.LEFT, 0.014f , false, false);
					
					SetPhase((int)Phase.IN);
				}
			}
			break;
		case (int)Phase.IN:
			if(IsInitPhase())
			{
				m_ParentScene.MenuFadeIn(0.2f,0.0f);
			}
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)Phase.MAIN);
			}
			break;
		case (int)Phase.MAIN:
			if(IsInitPhase())
			{
				// Reset each time MAIN is entered, including returns from dialogs, the confirm
				// window and the web view.
				m_TouchItemIndex = -1 ;
				m_ParentScene.SetButtonEnable( true );
				CircleMenu.Instance.SetEnable( true );
				m_MenuItemEnable = true;

				if( m_ConfirmWindow.gameObject.activeSelf )
				{
					iTween.ScaleTo(m_ConfirmWindow.gameObject, iTween.Hash("y", 0.0f, "easeType", "linear", "loopType", "none", "time", 0.1f ));
				}
			}
			
			// Gives the 0.1 s shrink tween started above time to finish before the window is
			// deactivated.
			if( m_ConfirmWindow.gameObject.activeSelf && GetPhaseSec() > 0.1f )
			{
				m_ConfirmWindow.gameObject.SetActive(false);
			}

      //安心への取り組み
      if (TouchCollisionManager.Instance.GetCollisionState(COLNAME_ANSIN) == TouchScreen.TouchState.Began)
      {
        // Leaves for Option and records ItemShop as the back state, so Option can return here.
        SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
        m_ParentScene.SetBackState(MenuSceneMain.MenuState.ItemShop);
        m_NextState = (int)MenuSceneMain.MenuState.Option;
        StateOut();
      }
      else
			if(m_MenuScroll.UpdateScroll())
			{
				// アイテムボタンを検出
				m_TouchItemIndex = m_MenuScroll.GetTouchItemIdx();
				if(m_TouchItemIndex != -1)
				{
					//お店のアイテムが触れたか調べる
					string name = m_MenuScroll.GetCollisionIndexName(m_TouchItemIndex);
					// GetTouchItemIdx indexes the scroll's collision list, not the shop list, so
					// the shop index is recovered from the name: "col_itemshop_listitem2" gives 2.
					// Link names in the same collision list fail this prefix test and are ignored
					// here.
					if(name.IndexOf(COL_LISTITEM) != -1)
					{
						name = name.Replace(COL_LISTITEM,string.Empty);
						m_TouchItemIndex = int.Parse(name);
            // Guards against an index beyond the current list; such a touch is ignored.
            if (m_TouchItemIndex < m_ShopList.Count)
            {

              m_BuyTarget = m_ShopList[m_TouchItemIndex];

              //購入開始
              SetPhase((int)Phase.CONFIRM_BUYITEM);
              SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
            }
					}
				}
			}
			break;
    case (int)Phase.WEBVIEW:
      if (IsInitPhase())
      {
        m_ParentScene.SetButtonEnable(false);
        CircleMenu.Instance.SetEnable(false);
      }
      if (m_WebView.IsClose())
      {
        SetPhase((int)Phase.MAIN);
      }
      break;
		// The cube price takes precedence: if m_UseCube is above 0, only the jewel balance is
		// checked and the coin price is ignored; otherwise the money balance is checked against
		// m_UseCoin.
		case (int)Phase.CONFIRM_BUYITEM:
			if(IsInitPhase())
			{
				// 購入確認
				m_ParentScene.SetButtonEnable( false );
				CircleMenu.Instance.SetEnable( false );
				{
					// アイテム不足チェック
					int have = 0;
					string item_name = string.Empty;
					int use = 0;
					
					if(m_BuyTarget.m_UseCube > 0)
					{
						// int.Parse throws if the stored balance string is not integer text.
						have = int.Parse(UserStatusManager.Get().jewel);
						item_name = StringTable.Instance.GetText("billing_item");
						use = m_BuyTarget.m_UseCube;
					}
					else
					{
						have = int.Parse(UserStatusManager.Get().money);
						item_name = StringTable.Instance.GetText("money");
						use = m_BuyTarget.m_UseCoin;
					}
				
					//アイテムが足りない場合
					if(use > have)
					{
						string show_text = StringTable.Instance.GetText("menu_buyitem_cost_error");
						show_text = string.Format(show_text, item_name);
						m_ParentScene.MessageDialogUseBG();

            // A jewel shortage offers a yes/no choice, where yes leaves for the Shop state and OUT
            // then sets ShopMenu as the back state; a coin shortage only offers OK and returns to
            // MAIN.
            if (m_BuyTarget.m_UseCube > 0)
            {
              show_text += "\n";
              show_text += StringTable.Instance.GetText("menu_lack_cube_confirm");
              m_ParentScene.DispMessageDialog(show_text, MenuMessageDialog.Type.YesNo, (bool isYes) =>
                  {
                    if( isYes )
                    {
                      m_NextState = (int)MenuSceneMain.MenuState.Shop;
                      StateOut();
                    }
                    else
                    {
                      m_ParentScene.SetButtonEnable(true);
                      CircleMenu.Instance.SetEnable(true);
                      SetPhase((int)Phase.MAIN);
                    }
                  });
            }
            else
            {
              m_ParentScene.DispMessageDialog(show_text, MenuMessageDialog.Type.Ok, (bool isYes) =>
                  {
                    m_ParentScene.SetButtonEnable(true);
                    CircleMenu.Instance.SetEnable(true);
                    SetPhase((int)Phase.MAIN);
                  });
            }
						// This break leaves the whole switch, so the confirm window is skipped.
						// The phase stays CONFIRM_BUYITEM until the dialog callback moves it.
						break;
					}
				}

				// Confrim表示
				SetDialogText();
				OpenConfirmWindow();
			}
			break;
		case (int)Phase.CONNECT_BUYITEM:
			if(IsInitPhase())
			{
				m_ParentScene.SetActiveConnecting(true);
				// Sends only the selected article's ID; m_BuyTarget stays set for the completion
				// and error paths.
				new ConnectBuyArticle(m_ParentScene, m_BuyTarget.m_ID, delegate ( ConnectBase connect, ResponseData response ) {
					m_ParentScene.SetActiveConnecting(false);
					if(response.result)
					{
						SetPhase((int)Phase.BUYITEM_COMPLETE);
	
					}
					else
					{
						// The phase becomes CONNECT_ERROR at once, so MAIN input and the return
						// button stay inactive while the dialog shows.
						SetPhase((int)Phase.CONNECT_ERROR);
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.MessageDialogUseBG();
						// These three codes lead to a full refetch and rebuild of the list after
						// the dialog. Any other error offers a retry that sets CONNECT_BUYITEM
						// again and resends the same article.
						if(response.error_code == "164_ARTICLE_ID_INVALID" || response.error_code == "162_SHORT_OF_JEWEL" || response.error_code == "163_SHORT_OF_MONEY")
						{
							m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,
							delegate(bool isYes) {
								SetPhase((int)Phase.CONNECT_GETLIST);
							} );
						}
						else
						{
							m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry,
							delegate(bool isYes) {
								SetPhase((int)Phase.CONNECT_BUYITEM);
							} );
						}
					}
				} );
			}
			break;
		case (int)Phase.BUYITEM_COMPLETE:
			if(IsInitPhase())
			{
				// Controls are re-enabled only when the user dismisses this dialog; then
				// CheckDateUpdate runs and the phase goes back to MAIN.
				string connect_message = StringTable.Instance.GetText("menu_buyitem_comp_common");
				m_ParentScene.MessageDialogUseBG();
				m_ParentScene.DispMessageDialog(connect_message, MenuMessageDialog.Type.Ok,
					(bool isYes) => {
						m_ParentScene.SetButtonEnable(true);
						CircleMenu.Instance.SetEnable(true);
						m_MenuItemEnable = true;
            m_ParentScene.CheckDateUpdate();
						SetPhase((int)Phase.MAIN);
					} );
			}
			break;
		case (int)Phase.OUT:
			// Waits StateChangeSec so the ListItemOut animation can play. It then requests the
			// next state if one was set and marks this state finished, and NONE keeps later frames
			// idle.
			if(GetPhaseSec() > StateChangeSec)
			{
				if(m_NextState != -1)
				{
          if(m_NextState == (int)MenuSceneMain.MenuState.Shop)
          {
            //購入ショップに戻るため、ステートを変えて購入メニューへ
            m_ParentScene.SetBackState(MenuSceneMain.MenuState.ShopMenu);
          }
					ReqChangeState( (MenuSceneMain.MenuState)m_NextState );
				}
				SetPhase((int)Phase.NONE);
				SetFinishState( true );
			}
			break;
		}
	}
	
	/// <summary>
	/// Every exit path calls this: the return button, the error dialogs, the security link and the
	/// jewel shortage yes. It animates the list out and enters OUT, which applies m_NextState.
	/// </summary>
	public override void StateOut()
	{
		ListItemOut(m_ItemRoot, 0, DIR.LEFT, 0.013f , false, false);
		SetPhase((int)Phase.OUT);
	}
	
	/// <summary>
	/// Destroying m_Root removes the web view, confirm window, list and links with it.
	/// </summary>
	public override void Destroy()
	{
		GameObject.Destroy(m_Root);
		m_Root = null;
	}

//confirm window関連
	void TouchEndedProc_Confirm(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// Counts only a completed touch on a confirm button, and only during the confirm phase, so
		// a tap after the window starts closing does nothing.
		if(state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		
		if(GetPhase() != (int)Phase.CONFIRM_BUYITEM)
		{	
			return;
		}
		
		string col_name = sprite.GetCollisionName();
		// Any other button, that is the no button, returns to MAIN, which also shrinks and hides
		// the window.
		if(	col_name == COL_DIALOG_YES )
		{
			SetPhase((int)Phase.CONNECT_BUYITEM);
		}
		else
		{
			SetPhase((int)Phase.MAIN);
		}
	}
	
	/// <summary>
	/// Plays the press animation on a link banner, only in MAIN.
	/// </summary>
	void TouchBeganProc(MenuSpriteBase sprite)
	{
		if( GetPhase() != (int)Phase.MAIN )
		{
			return ;
		}
		MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
		menu_sprite.Play( (int)GameDefine.ShopButtonAnim.TOUCH_S, (int)GameDefine.ShopButtonAnim.TOUCH_E, false );
	}
	
	void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if( GetPhase() != (int)Phase.MAIN )
		{
			return ;
		}

		MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
		// The release animation plays for every touch end, while the link acts only when the state
		// is Ended.
		menu_sprite.Play( (int)GameDefine.ShopButtonAnim.RELEASE_S, (int)GameDefine.ShopButtonAnim.RELEASE_E, false );
		
		if(state != TouchScreen.TouchState.Ended)
		{
			return ;
		}

    //アイテム購入への汎用リンクが引っかかってたらウェブビューで開く
    string col_name = sprite.GetCollisionName();
    // Unknown collision names return here without a sound or phase change.
    switch (col_name)
    {
      case COLNAME_KESSAI:
        m_WebView.SetUrl(ConnectDefine.GetURLFundSet());
        break;
      case COLNAME_TOKUTEI:
        m_WebView.SetUrl(ConnectDefine.GetURLTradeLaw());
        break;
      default:
        return;
    }
    SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
    m_WebView.Open();
    SetPhase((int)Phase.WEBVIEW);
	}

	/// <summary>
	/// Builds the two-part confirm message. For example, a coin price of 500 with money "1200"
	/// fills the first template with cost "500" plus the money label and the item name. The second
	/// template then gets the label, 1200 and 700, each passed through ToStringSeparate.
	/// </summary>
	void SetDialogText()
	{
		int type = 0;
		string icon_tex_name = string.Empty;
		string show_text = string.Empty;
		
		//アイテム
		if(GetPhase() == (int)Phase.CONFIRM_BUYITEM)
		{
      //金額の表示を整理
      string cost = string.Empty;
      int use = 0;
      int have = 0;
      string item_name = string.Empty;
      if(m_BuyTarget.m_UseCube > 0)
      {
        item_name = StringTable.Instance.GetText("billing_item");
  			have = int.Parse(UserStatusManager.Get().jewel);
  			use = m_BuyTarget.m_UseCube;
        // The cube cost is written as label then formatted quantity, while the coin cost is
        // written as number then label.
        cost = item_name + StringTable.Instance.GetFormat("item_quantity", new object[]{use});
      }
      else
      {
				item_name = StringTable.Instance.GetText("money");
				have = int.Parse(UserStatusManager.Get().money);
				use = m_BuyTarget.m_UseCoin;
        cost = use + item_name;
      }
       
			show_text = StringTable.Instance.GetText("menu_buyitem_confirm_no_num");
			show_text = string.Format(show_text, cost, m_BuyTarget.m_ItemName);
			show_text += "\n\n";
			show_text += StringTable.Instance.GetText("menu_add_storage_confirm_item");
			// This second Format runs over the whole joined text, after the first part has already
			// been filled in.
			show_text = string.Format(show_text, item_name, UtilityFunc.ToStringSeparate(have), UtilityFunc.ToStringSeparate(have-use));
			
		}
		if(m_ConfirmText != null)
		{
			m_ConfirmText.SetText(show_text);
		}
	}
	
	/// <summary>
	/// The window starts at zero height and grows to full height in 0.2 s; the shrink tweens in
	/// CONNECT_GETLIST and MAIN reverse this.
	/// </summary>
	void OpenConfirmWindow()
	{
		m_ConfirmWindow.gameObject.SetActive(true);
		m_ConfirmWindow.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		iTween.ScaleTo(m_ConfirmWindow.gameObject, iTween.Hash("y", 1.0f, "easeType", "easeOutCubic", "loopType", "none", "time", 0.2f ));
		
		SoundPlayer.PlaySE(Sound.SE.SE004_SYS_WINDOW);
	}
	
	/// <summary>
	/// Destroys any previous list root and scroll first, so reaching LOAD again after a refetch
	/// rebuilds the list instead of stacking a second one.
	/// </summary>
	void CreateObj()
	{
		int layer = MenuSceneBase.GetLayerScrollMenu();

		if(m_ItemRoot != null)
		{
			GameObject.DestroyImmediate(m_ItemRoot);
			m_ItemRoot = null;
		}
		
		if(m_MenuScroll != null)
		{
			m_MenuScroll.Destroy();
			GameObject.DestroyImmediate(m_MenuScroll.gameObject);
			m_MenuScroll = null;
		}
		
		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_Root.transform;
		m_ItemRoot.transform.localPosition = new Vector3(0,220.0f ,0);
		
		GameObject scroll_obj = MenuSceneBase.InstantiateMenuScroll() ;
		scroll_obj.transform.parent = m_Root.transform ;
		m_MenuScroll = scroll_obj.GetComponent< MenuScroll >(); 
		// MenuScroll初期化 
		m_MenuScroll.Create(
			layer,					// レイヤー SRC
			0.0f,							// 尺
			new Vector2(0.0f, -115.0f),					// Minn.Max x
			new Vector2(640.0f, 830.0f),					// 0 , -(Height)
			true
		);
		
		int item_num = m_ShopList.Count ;
		m_ItemList.Clear();
		//アイテムを追加
		int yy = 0;
		int item_height = 160;
		for(int i = 0 ; i < item_num ; ++i)
		{
			yy += item_height;
			// Entry i sits at y = -160 * i, so item 0 is at the top and each later item is one row
			// lower.
			m_ItemList.Add( new ListItem( this, m_ItemRoot, layer, m_ShopList[i], i, new Vector3( 0.0f, -( i * item_height ), 0.0f ) ) );
		}
		
		//リンクを追加
		GameObject commandRoot = new GameObject("_Other");
		commandRoot.transform.parent = m_ItemRoot.transform;
		// The links start directly below the last item, at the height accumulated so far.
		commandRoot.transform.localPosition = new Vector3( 0.0f, -yy ,0 );
		
		string[]  link_id = new string[]{COLNAME_TOKUTEI, COLNAME_KESSAI};
    string[] link_text = new string[] { "rule_tokutei", "rule_kessai" };
		for(int i = 0 ; i < link_id.Length ; ++i)
		{
			yy += 50;
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.transform.parent = commandRoot.transform ;
			sprite.transform.localPosition = new Vector3( 0.0f, 0.0f - (50 * i) ,0.0f );
			sprite.SetPlayAtStart(false);
			sprite.ChangeAnime("ssa/Menu/Other/assets/sub_banner2_anime_1_ssa",1);
			sprite.Stop( 0 );
			// Each banner's collision uses the link ID, which is the name that TouchEndedProc
			// switches on.
			sprite.CreateCollision( link_id[ i ], "other_banner3" );
			sprite.m_TouchBeganProc = TouchBeganProc;
			sprite.m_TouchEndedProc = TouchEndedProc;
      
			// The label is parented to part 1 of the banner sprite, so it moves with that part.
			Transform part_transform = sprite.GetSsSprite().GetPart( 1 ).CreateTransform();;
			MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.transform.parent = part_transform ;
			text.transform.localPosition = new Vector3( 180.0f, 0.0f, -5.0f );
			text.SetAlignment( TextAlignment.Right );
			text.SetAnchor( TextAnchor.MiddleRight );
			text.SetCharacterSize( 7 );
			text.ChangeFont( "font/Custom/font_typeC" );
			text.SetText(StringTable.Instance.GetText(link_text[i]));
		}
    
    {
      //安心セキュリティメッセージ追加
      yy += 360;
      MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
      sprite.transform.parent = commandRoot.transform ;
      // The security box sits 270 below the link block, and its heading sprite sits at -185 just
      // above it.
      sprite.transform.localPosition = new Vector3( 0.0f, 0.0f -270 ,0.0f );
      sprite.ChangeAnime("ssa/Menu/Other/assets/txt_box_M_ssa",1);
			
      MenuSprite sprite2 = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
      sprite2.transform.parent = commandRoot.transform ;
      sprite2.transform.localPosition = new Vector3( 0.0f, -185.0f ,-2.0f );
      sprite2.ChangeAnime("ssa/Menu/Other/assets/midashi_anshin_anime_1_ssa",1);

      {
        //説明部
        m_TxtAnsinMes = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        m_TxtAnsinMes.transform.parent = sprite.transform ;
        m_TxtAnsinMes.transform.localPosition = new Vector3( 0.0f, 0.0f, -5.0f );
        m_TxtAnsinMes.SetAlignment( TextAlignment.Left );
        m_TxtAnsinMes.SetAnchor( TextAnchor.MiddleCenter );
        m_TxtAnsinMes.SetText(StringTable.Instance.GetText("menu_shop_anshin_mes"));

        //リンク部分
        m_TxtAnsinLink = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        m_TxtAnsinLink.transform.parent = sprite.transform ;
        m_TxtAnsinLink.transform.localPosition = new Vector3( 135.0f, -80.0f, -5.0f );
        m_TxtAnsinLink.SetAlignment( TextAlignment.Center );
        m_TxtAnsinLink.SetAnchor( TextAnchor.MiddleCenter );
        m_TxtAnsinLink.SetColor(Color.cyan);
        m_TxtAnsinLink.SetText(StringTable.Instance.GetText("menu_shop_go_option"));
      }
    }
    
		// Puts the links and the security note on the scroll layer, as SetLayer does for each
		// ListItem.
		UtilityFunc.SetLayerRecursively(commandRoot,layer);
		yy += item_height;

    m_MenuScroll.SetScrollHeight( m_ItemRoot, yy );
    if (m_MenuScroll.IsScrollEnable())
    {
      m_ItemRoot.transform.localPosition = new Vector3(-10.0f, 220.0f, 0);
    }

// コリジョン登録
		for( int i = 0 ; i < item_num ; ++i)
		{
			// Registers each buy button's collision with the scroll, using its current position,
			// so the scroll can move and hit-test it.
			Vector2 position = TouchCollisionManager.Instance.GetPosition( COL_LISTITEM + i );
			m_MenuScroll.AddCollisionList( COL_LISTITEM + i, position);
		}
		
    // The count of 2 matches the two entries in link_id.
    for (int i = 0; i < 2; ++i)
		{
			Vector2 position = TouchCollisionManager.Instance.GetPosition( link_id[ i ] );
			m_MenuScroll.AddCollisionList( link_id[ i ], position);
		}

    // The rect on the link text is what MAIN polls as COLNAME_ANSIN; it has no sprite callback.
    TouchCollisionManager.Instance.CreateCollisionRect(m_TxtAnsinLink.gameObject, COLNAME_ANSIN, new Vector2(0,0),new Vector2(150,40));
    m_MenuScroll.AddCollisionList( COLNAME_ANSIN, TouchCollisionManager.Instance.GetPosition( COLNAME_ANSIN ) );
	}
	
	/// <summary>
	/// An empty list starts no loads.
	/// </summary>
	void LoadStart()
	{
		for(int i = 0; i < m_ShopList.Count; i++)
		{
      m_ShopList[i].Load();
		}
	}
	
	/// <summary>
	/// True only when every item reports loaded. A failed load also counts as loaded, so this check
	/// always ends, and the error flags are examined afterwards.
	/// </summary>
	bool LoadCheck()
	{
		for(int i = 0; i < m_ShopList.Count; i++)
		{
      if (!m_ShopList[i].IsLoaded())
      {
        return false;
      }
		}
    return true;
	}

  //1アイテム分の情報
  class ShopItem
  {
    /// <summary>
    /// m_Item holds the reward entries and m_OmakeItem the bonus entries; both keep only entries
    /// whose type is not NULL.
    /// </summary>
    public List<MenuCommon.RewardData> m_Item;
    public List<MenuCommon.RewardData> m_OmakeItem;
    public string m_ID;
    public int m_Order;
    public int m_UseCoin;
    public int m_UseCube;
    public string m_TexName;
    public Texture m_Tex;
    public string m_ItemName;
    bool m_IsLoaded;
    bool m_IsError;

    public ShopItem()
    {
      m_IsLoaded = false;
      m_IsError = false;
    }

    /// <summary>
    /// Reads each field as a string and falls back to a default when the field is missing. It
    /// accepts an entry only if article_id is present and at least one valid reward exists;
    /// otherwise it returns null and the caller skips the entry.
    /// </summary>
    public static ShopItem ParseJson(JsonData obj)
    {
      const string RWNAME_ARTICLEID = "article_id";
      const string RWNAME_JEWELCOST = "consume_jewel";
      const string RWNAME_COINCOST = "consume_money";
      const string RWNAME_TEXIDNAME = "banner_image_id";
      const string RWNAME_SHOPITEMNAME = "article_name";
      const string RWNAME_SORT = "list_order";
      const string RWNAME_REWARDS = "reward_data";
      const string RWNAME_BONUS = "bonus_data";

      string id = "-1";
      string ubc = "0";
      string ubm = "0";
      string tex = "-1";
      string order = "1";
      string item_name = string.Empty;
      List<MenuCommon.RewardData> items = new List<MenuCommon.RewardData>();
      List<MenuCommon.RewardData> omake = new List<MenuCommon.RewardData>();

      {
        //アイテムIDを取得
        JsonData param = obj.GetField(RWNAME_ARTICLEID);
        if (param != null)
        {
          id = param.ToString();
        }
      }

      {//JEWEL
        JsonData param = obj.GetField(RWNAME_JEWELCOST);
        if (param != null)
        {
          ubc = param.ToString();
        }
      }

      {//COIN
        JsonData param = obj.GetField(RWNAME_COINCOST);
        if (param != null)
        {
          ubm = param.ToString();
        }
      }

      {//テクスチャ
        JsonData param = obj.GetField(RWNAME_TEXIDNAME);
        if (param != null)
        {
          tex = param.ToString();
        }
      }

      {//アイテムネーム
        JsonData param = obj.GetField(RWNAME_SHOPITEMNAME);
        if (param != null)
        {
          item_name = param.ToString();
        }
      }

      {//オーダー
        JsonData param = obj.GetField(RWNAME_SORT);
        if (param != null)
        {
          order = param.ToString();
        }
      }

      {//報酬
        JsonData param = obj.GetField(RWNAME_REWARDS);
        if (param!=null && param.GetJsonType() == JsonType.Array && param.Count>0)
        {
          for (int ii = 0 ; ii < param.Count ; ++ii)
          {
            MenuCommon.RewardData data = MenuCommon.RewardData.ParseJson(param[ii]) ;
            if (data.itemType != GameDefine.ItemType.NULL )
            {
              items.Add(data);
            }
          }
        }
      }

      {//ボーナス
        JsonData param = obj.GetField(RWNAME_BONUS);
        if (param!=null && param.GetJsonType() == JsonType.Array && param.Count>0)
        {
          for (int ii = 0 ; ii < param.Count ; ++ii)
          {
            MenuCommon.RewardData data = MenuCommon.RewardData.ParseJson(param[ii]) ;
            if (data.itemType != GameDefine.ItemType.NULL )
            {
              omake.Add(data);
            }
          }
        }
      }

      if (id != "-1" && items.Count>0)
      {
        ShopItem result = new ShopItem();
        result.m_ID = id;
        result.m_Item = items;
        result.m_OmakeItem = omake;
        // int.Parse throws if list_order or either cost field is not integer text; a missing field
        // uses its default of "1" or "0".
        result.m_Order = int.Parse(order);
        result.m_Tex = null;
        result.m_TexName = tex;
        result.m_ItemName = item_name;
        result.m_UseCoin = int.Parse(ubm);
        result.m_UseCube = int.Parse(ubc);
        return result;
      }

      return null;
    }

    /// <summary>
    /// m_TexName "-1" means no banner: the item counts as loaded at once with m_Tex null, and
    /// ListItem then draws the fallback frame. Otherwise the callback sets loaded, and a null
    /// resource also sets the error flag.
    /// </summary>
    public void Load()
    {
      m_IsLoaded = false;
      m_IsError = false;
      if (m_TexName != "-1")
      {
        AssetBundleManager.LoadResource(m_TexName,
                (UnityEngine.Object res) =>
                {
                  m_IsLoaded = true;
                  if (res == null)
                  {
                    m_IsError = true;
                  }
                  else
                  {
                    // A resource that is not a Texture2D leaves m_Tex null without setting the
                    // error flag, so that item shows the fallback frame.
                    m_Tex = res as UnityEngine.Texture2D;
                  }
                }, AssetBundleManager.TYPE.AD_HOC);
      }
      else
      {
        m_IsLoaded = true;
      }
    }

    public bool IsLoaded()
    {
      return m_IsLoaded;
    }

    public bool IsError()
    {
      return m_IsError;
    }
  }
  //1アイテム
  class ListItem
  {
    /// <summary>
    /// Used only to read the owning state's phase in the touch callbacks.
    /// </summary>
    MenuStateItemShop Parent;
		int m_Index;
		int m_ID ;
		
    GameObject m_ItemObj = null;
    ShopItem m_ItemData = null;
		
    /// <summary>
    /// Builds one row: a texture plane when the banner loaded, otherwise the fallback frame, plus a
    /// buy button whose collision name ends in idx.
    /// </summary>
    public ListItem(MenuStateItemShop parent, GameObject root, int layer, ShopItem item, int idx, Vector3 pos)
		{
      Parent = parent;
      m_ItemData = item;
      m_ItemObj = new GameObject("item_" + (idx + 1));;
      m_ItemObj.transform.parent = root.transform;
      m_ItemObj.transform.localPosition = pos;

// /// サムネイル
      if( item.m_Tex != null )
      {
			  MenuPlane plane = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
			  plane.transform.parent = m_ItemObj.transform ;
        plane.transform.localPosition = new Vector3(00.0f, 0.0f, 5.0f);
        plane.SetTexture(item.m_Tex, null, false);
  			plane.SetSize(512.0f, 128.0f);
        plane.SetScale(new Vector2(1.25f, 1.25f));
      }
      else
      {
        MenuSprite banner = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        banner.transform.parent = m_ItemObj.transform;
        banner.transform.localPosition = new Vector3(00.0f, 0.0f, 5.0f);
        banner.ChangeAnime("ssa/Menu/Other/assets/shop_waku_anime_1_ssa", 1);
      }
// ///　購入ボタン
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.transform.parent = m_ItemObj.transform;
      sprite.transform.localPosition = new Vector3(180.0f, -32.0f, 0.0f);
			sprite.SetPlayAtStart(false);
			sprite.ChangeAnime("ssa/Menu/Other/assets/button_buy_ssa",1);
			sprite.Stop(0);
			// The idx suffix is how MAIN maps a touch back to m_ShopList[idx].
			sprite.CreateCollision(COL_LISTITEM + idx.ToString(), "other_button" );
			sprite.m_TouchBeganProc = ItemTouchBeganProc;
			sprite.m_TouchEndedProc = ItemTouchEndedProc;

			MenuSceneBase.SetLayer( m_ItemObj ,layer ,true);
		}
		

		/// <summary>
		/// These callbacks only animate the button; MAIN starts the purchase by polling the scroll.
		/// </summary>
		void ItemTouchBeganProc(MenuSpriteBase sprite)
		{
			if( Parent.GetPhase() != (int)Phase.MAIN )
			{
				return;
			}
			MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
			menu_sprite.Play( (int)GameDefine.ShopButtonAnim.TOUCH_S, (int)GameDefine.ShopButtonAnim.TOUCH_E, false );
		}
		
		/// <summary>
		/// The release animation plays only in MAIN, so a button released in any other phase keeps
		/// its pressed frame.
		/// </summary>
		void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if( Parent.GetPhase() != (int)Phase.MAIN )
			{
				return ;
			}
			MenuSprite menu_sprite = sprite.GetComponent<MenuSprite>();
			menu_sprite.Play( (int)GameDefine.ShopButtonAnim.RELEASE_S, (int)GameDefine.ShopButtonAnim.RELEASE_E, false );
		}
	}
}
