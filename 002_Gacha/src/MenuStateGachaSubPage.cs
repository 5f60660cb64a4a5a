/*
 * Fetches one gacha's detail from the server, lays out its prize robots by rarity in a scrolling
 * list, and offers draw, reset and bonus-view buttons. Update runs a Phase state machine.
 * CONNECT_GETDATA fills m_ItemList, m_BonusRankNum, m_BonusList, m_DetailInfo and m_Button from
 * the response. LOAD requests banner and button textures and counts their callbacks, then
 * CreateItemList and CreateObj build the view, and IN settles into WAIT. The touch handlers act
 * only in WAIT and move on to PLAYCHECK, DIALOG/CONNECT_RESET, VIEW_OMAKE or STATUS_INIT.
 * m_ViewGachaID has to be set before Init, because the fetch, the reset and the draw setup all
 * read it.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MenuStateGachaSubPage : MenuStateBase
{
	/// <summary>
	/// TouchEndedProc compares a pressed sprite's collision name against these values to tell which
	/// button was hit; any other name falls through to opening the bonus view.
	/// </summary>
	private const string COL_GACHA			= "col_gacha_subpage_gacha_btn";
	private const string COL_GACHA_MULTI	= "col_gacha_subpage_gacha_multi_btn";
	private const string COL_RESET			= "col_gacha_subpage_reset_btn";
	private const string COL_OMAKE			= "col_gacha_subpage_omake_btn";

	// アイコン
	private const string COL_TOUCHICON		= "col_gacha_subpage_icon";

	// 画像高さ
	private const int SIZE_H_RAINBOW		= 252;
	/// <summary>
	/// Row heights used by CreateItemList: rarities "6", "5" and "4" use SIZE_H_RAINBOW (252), "3"
	/// uses 148, "2" uses 98, and anything else uses 102.
	/// </summary>
	private const int SIZE_H_GOLD			= 148;
	private const int SIZE_H_SILVER			= 98;
	private const int SIZE_H_NORMAL			= 102;

	/// <summary>
	/// Static, so the calling state sets it before this state starts; Init, the detail fetch, the
	/// reset request and SetCurrentInfo all use it.
	/// </summary>
	public static int m_ViewGachaID;

	// 以下、ゲーム固有のメンバー変数
	private GameObject m_Root;
	/// <summary>
	/// Parent of the robot list, the buttons and the count window; it is hidden while the bonus
	/// view is shown and reactivated on entering WAIT.
	/// </summary>
	private GameObject m_Main;

	/// <summary>
	/// Built lazily by CreateBonusItemList and destroyed on every refetch, so the bonus view is
	/// rebuilt from the newest data.
	/// </summary>
	private GameObject m_Omake;
	private GameObject m_OmakeList;
	/// <summary>
	/// Parented to m_Root rather than to m_Omake, so the refetch destroys it separately from
	/// m_Omake.
	/// </summary>
	private MenuScroll m_OmakeListScroll;

	/// <summary>
	/// Created once in CreateItemList; the WAIT and STATUS phases and the icon touch handlers use
	/// it without a null check, so they rely on LOAD having finished first.
	/// </summary>
	private MenuScroll			m_RobotListScroll;
	private MenuWebViewWindow	m_WebView;
	private MenuSprite			m_Window;
	private MenuSprite			m_CountWindow;
	private MenuText			m_CountText;

	/// <summary>
	/// Taken from GachaInfoManager in Init; this state writes detail_info, cost and the current
	/// bonus items back into it.
	/// </summary>
	private GachaInfoManager.Info	m_Info;
	/// <summary>
	/// Recreated for each draw press and polled every frame in PLAYCHECK until it reports that it
	/// has finished.
	/// </summary>
	private GachaPlayCheckFlow		m_GachaPlayCheckFlow;

	/// <summary>
	/// Parsed from the touched icon's collision name; it equals the item's m_Index, which is also
	/// its position in m_ItemList.
	/// </summary>
	private int				m_SelectListIdx;

	private StatusViewRobo	m_StatusRobo;

	// 見れないアイコン追加
	GameObject	m_ListItemObj;
	/// <summary>
	/// Total content height of the robot list, accumulated row by row in CreateItemList and passed
	/// to the scroll.
	/// </summary>
	int			m_ListItemHeight;

	// ロード用フラグ
	int			m_IsLoaded;
	/// <summary>
	/// m_LoadDataNum counts texture requests issued and m_IsLoaded counts callbacks received;
	/// LoadCheck waits until they are equal. m_IsResourceError stays set if any callback returns
	/// null.
	/// </summary>
	bool		m_IsResourceError;
	int			m_LoadDataNum;

	/// <summary>
	/// Number of accepted robots for each rarity string; CreateItemList uses it to skip empty
	/// rarities and to decide when a one-per-row rarity moves to the next row.
	/// </summary>
	Dictionary<string , int>	m_BonusRankNum = new Dictionary<string, int>();

	/// <summary>
	/// m_ItemList holds the prize robots in response order, m_BonusList holds bonus items grouped
	/// by bonus_count, and m_Button holds one ButtonObject per entry of m_DetailInfo.button, in the
	/// same order.
	/// </summary>
	List<GachaItem>		m_ItemList	= new List<GachaItem>();
	List<BonusListItem>	m_BonusList	= new List<BonusListItem>();
	List<ButtonObject>	m_Button	= new List<ButtonObject>();

	/// <summary>
	/// Which draw button was pressed; cast to int, it indexes m_DetailInfo.button for the cost and
	/// the play count.
	/// </summary>
	private GachaInfoManager.DetailInfo.ButtonType	m_PressBtn;
	private GachaInfoManager.DetailInfo				m_DetailInfo;

	public MenuStateGachaSubPage( MenuSceneMain parent ):base( parent )
	{
	}
	~MenuStateGachaSubPage()
	{
	}

	/// <summary>
	/// Creates the root objects and the status view, looks up the base info, then hands over to
	/// Update by entering CONNECT_GETDATA.
	/// </summary>
	public override void Init()
	{
		m_Root = new GameObject( "State_GachaSubPage" );
		m_Root.transform.localPosition = new Vector3( 0, 0, 0 );

		m_Main = new GameObject( "_Main" );
		m_Main.transform.parent = m_Root.transform;
		m_Main.transform.localPosition = new Vector3( 0, 0, 0 );

		// The circle menu is shown but stays disabled until SetButtonEnable(true) runs on entering
		// WAIT.
		CircleMenu.Instance.SetVisible( true );
		CircleMenu.Instance.SetEnable( false );

		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.GACHA );

		// The return button stays hidden until CreateObj turns it on, once the data and textures
		// are in place.
		m_ParentScene.SetReturnObjRenderEnable( false );

		// ロボステータス
		m_StatusRobo = StatusViewRobo.Create( m_ParentScene, m_Main, "StatusRobo", true );

		// 基礎情報
		m_Info = GachaInfoManager.instance.GetInfoFromID( m_ViewGachaID );

		// フェードイン
		m_ParentScene.MenuFadeIn( 0.2f );

		// The first Update after this issues the detail request.
		SetPhase( (int)Phase.CONNECT_GETDATA );
	}

	// 戻るボタンを押した時の処理
	public override void ProcReturnBtn()
	{
		// In the bonus view, back returns to WAIT, which shows the robot list again, instead of
		// leaving the state.
		if( GetPhase() == (int)Phase.VIEW_OMAKE )	SetPhase( (int)Phase.WAIT );
		else
		{
			ReqChangeState( MenuSceneMain.MenuState.GachaTop );
			StateOut();
		}
	}

	public override void Update()
	{
		switch( (Phase)GetPhase() )
		{
			case Phase.CONNECT_GETDATA:
			// The reset flow re-enters this phase, so the old list, the bonus view and its scroll
			// are torn down before the new request goes out.
			if( IsInitPhase() )
			{
				// ボタン無効
				SetButtonEnable( false );

				// ガチャデータ削除
				DeleteItemList();

				// Destroying m_Omake also takes m_OmakeList, its child; only the reference needs
				// clearing.
				if( m_Omake != null )
				{
					UnityEngine.Object.Destroy( m_Omake );
					m_Omake = null;
					m_OmakeList = null;
				}

				if( m_OmakeListScroll != null )
				{
					UnityEngine.Object.Destroy( m_OmakeListScroll.gameObject );
					m_OmakeListScroll = null;
				}

				// 通信表示ON
				m_ParentScene.SetActiveConnecting( true );

				// The response arrives later through this delegate; the phase stays
				// CONNECT_GETDATA until it sets LOAD or shows a dialog.
				new ConnectGetGachaDetail( m_ParentScene, m_ViewGachaID,
				delegate( ConnectBase connect, ResponseData response )
				{
					// 成功
					if( response.result )
					{
						JsonData re = response.data.ToObject();
						if( re != null && re.GetJsonType() != JsonType.None )
						{
							// ロボ情報
							JsonData robotList = re.GetField( "GashaRobotListData" );
							if( robotList != null )
							{
								// Each robot entry starts from defaults; an entry missing robot_id
								// or robot_level stays at "-1" and is dropped before it is counted
								// or added.
								for( int i = 0, iMax = robotList.Count ; i < iMax ; i++ )
								{
									JsonData param = null;
									string	setRobotID		= "-1";
									string	setLevel		= "-1";
									string	setCustomChip	= "-1";		// LV.1～3
									// A missing prize_rarity falls back to "1", which
									// CreateItemList places in the last, scaled-down block.
									string	setItemRarity	= "1";
									bool	isOwned			= false;
									string	imgID			= "-1";		// バナー用

									param = robotList[i].GetField( "robot_id" );
									if( param != null )			setRobotID		= param.ToString();		// ロボットID

									param = robotList[i].GetField( "robot_level" );
									if( param != null )			setLevel		= param.ToString();		// レベル

									param = robotList[i].GetField( "robot_custom_tip_slot" );
									if( param != null )			setCustomChip	= param.ToString();		// チップスロット数

									param = robotList[i].GetField( "prize_rarity" );
									if( param != null )			setItemRarity	= param.ToString();		// おまけ基準

									param = robotList[i].GetField( "is_prize" );
									// bool.Parse accepts only "true" or "false" text, ignoring
									// case, and throws a FormatException for anything else.
									if( param != null )			isOwned			= bool.Parse( param.ToString() );		// 所持

									param = robotList[i].GetField( "image_id" );
									if( param != null )			imgID			= param.ToString();		// 画像

									if( setRobotID == "-1" ||
										setLevel == "-1" )		continue;

									// Example: three accepted robots with prize_rarity "3" leave
									// m_BonusRankNum["3"] at 3.
									if( m_BonusRankNum.ContainsKey( setItemRarity ) == true )	m_BonusRankNum[ setItemRarity ]++;
									else														m_BonusRankNum.Add( setItemRarity, 1 );

									// The index is the list count before the add, so m_Index
									// matches the item's position; the icon collision names
									// COL_TOUCHICON + m_Index map back to it.
									GachaItem addItem = new GachaItem( m_ItemList.Count, setRobotID, setLevel, setCustomChip, setItemRarity, isOwned, imgID );

									m_ItemList.Add( addItem );
								}
							}

							// おまけデータ
							JsonData bonusList = re.GetField( "GashaSpecialRewardListData" );
							if( bonusList != null )
							{
								// Bonus entries are grouped by bonus_count. An entry with a count
								// already seen is appended to that group; otherwise a new group
								// takes its count and subject. Example: counts 10, 10, 30 give two
								// groups, and the first holds two items.
								for( int i = 0, iMax = bonusList.Count ; i < iMax ; i++ )
								{
									GachaInfoManager.BonusItem addBonus = new GachaInfoManager.BonusItem();
									GachaInfoManager.ParseJsonBonusItem( bonusList[i], addBonus );

									if( addBonus != null )
									{
										bool flg = false;
										for( int j = 0 ; j < m_BonusList.Count ; j++ )
										{
											if( m_BonusList[j].m_BonusCount == addBonus.bonus_count )
											{
												flg = true;
												m_BonusList[j].m_ItemList.Add( addBonus );
											}
										}

										if( flg == false )
										{
											BonusListItem add = new BonusListItem();
											add.m_BonusCount = addBonus.bonus_count;
											add.m_Subject = addBonus.subject;
											add.m_ItemList.Add( addBonus );

											m_BonusList.Add( add );
										}
									}
								}
							}

							// Cleared first so that the check below also catches an empty payload,
							// a missing GashaDetailData field or a failed parse.
							m_DetailInfo = null;
							JsonData detailData = re.GetField( "GashaDetailData" );
							if( detailData != null )
							{
								m_DetailInfo = GachaInfoManager.DetailInfo.ParseJson( detailData );;
							}

							// 現在のおまけ
							GachaInfoManager.ParseJsonNowBonusItem( re, m_Info );

							// LOAD is set here, while the buttons are rebuilt further down in the
							// same callback, before LoadStart reads m_Button.
							SetPhase( (int)Phase.LOAD );
						}

						// Without detail info there are no buttons to build, so the only way on is
						// the error dialog, which returns to the gacha top.
						if( m_DetailInfo == null )
						{
							// 失敗時はアナウンスを表示する
							m_ParentScene.MessageDialogUseBG();
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.DispMessageDialog( "エラーが発生しました。\nガチャメニューへ戻ります。",
															MenuMessageDialog.Type.Ok,
															delegate( bool isYes )
															{
																ReqChangeState( MenuSceneMain.MenuState.GachaTop );
																StateOut();
															} );

						}
						else
						{
							// ガチャリストに詳細データ登録
							m_Info.detail_info = m_DetailInfo;

							// The old buttons' objects are destroyed before the new set is built;
							// CreateObj expects m_Button[i] to match m_DetailInfo.button[i].
							for( int i = 0 ; i < m_Button.Count ; i++ )
							{
								m_Button[i].Destroy();
								m_Button[i] = null;
							}

							m_Button.Clear();

							for( int i = 0 ; i < m_DetailInfo.button.Count ; i++ )
							{
								ButtonObject newButton = new ButtonObject();
								newButton.Init( m_DetailInfo.button[i] );
								m_Button.Add( newButton );
							}
						}
					}
					else
					{
						// 通信表示OFF
						m_ParentScene.SetActiveConnecting( false );

						// 失敗時はアナウンスを表示する
						string disp = response.error;
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						// The error text comes from the response; pressing OK leaves for the gacha
						// top.
						m_ParentScene.DispMessageDialog( disp,
														MenuMessageDialog.Type.Ok,
														delegate( bool isYes )
														{
															ReqChangeState( MenuSceneMain.MenuState.GachaTop );
															StateOut();
														} );
					}
				} );
			}
			break;

			// リスト作成
			case Phase.LOAD:
			// On entry the texture requests start; every later frame polls LoadCheck, and once it
			// succeeds the list and buttons are built and the state moves to IN.
			if( IsInitPhase() )
			{
				SetButtonEnable( false );

				LoadStart();
			}
			else
			{
				if( LoadCheck() == true )
				{
					CreateItemList();
					CreateObj();

					SetPhase( (int)Phase.IN );
				}
			}
			break;

			// 登場
			case Phase.IN:
			// IN only waits StateChangeSec seconds of phase time before enabling input.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase( (int)Phase.WAIT );
			}
			break;

			// ボタンウエイト
			case Phase.WAIT:
			{
				// WAIT is re-entered after the bonus view, the status view, a cancelled draw check
				// and a declined reset, so its entry restores the main view each time.
				if( IsInitPhase() )
				{
					SetButtonEnable( true );

					m_Main	.SetActive( true );

					foreach( ButtonObject button in m_Button )
					{
						// ButtonObject.SetActive acts only on buttons whose info.isPlay is set;
						// the rest stay hidden as CreateObj left them.
						button.SetActive( true );
					}

					if( m_Omake != null )
					{
						m_Omake.SetActive( false );
					}

					m_RobotListScroll.gameObject.SetActive( true );

					if( m_OmakeListScroll != null )
					{
						m_OmakeListScroll.gameObject.SetActive( false );
					}
				}

				// The robot list scroll updates every frame while waiting; the bonus scroll is
				// updated only in VIEW_OMAKE.
				m_RobotListScroll.UpdateScroll( false );
			}
			break;

			// 回すか回さないか
			case Phase.PLAYCHECK:
			{
				if( IsInitPhase() )
				{
					SetButtonEnable( false );
				}

				// The flow reports done with one of three outcomes: the shop, a cancel back to
				// WAIT, or a draw, where SetCurrentInfo stores the gacha id and the pressed
				// button's play count before moving to the Gacha state.
				if( m_GachaPlayCheckFlow.Update() == true )
				{
					if( m_GachaPlayCheckFlow.IsShop() == true )
					{
						// ショップへ
						m_ParentScene.SetBackState( MenuSceneMain.MenuState.GachaTop );
						// The back state is set to GachaTop before going to the shop.
						ReqChangeState( MenuSceneMain.MenuState.Shop );
						m_ParentScene.MenuFadeOut( 0.2f );

						SetPhase( (int)Phase.OUT );
					}
					else if( m_GachaPlayCheckFlow.IsCancel() == true )
					{
						SetPhase( (int)Phase.WAIT );
					}
					else
					{
						// 設定完了後演出に行く
						GachaInfoManager.instance.SetCurrentInfo( m_ViewGachaID,
																m_DetailInfo.button[(int)m_PressBtn].playCount );

						ReqChangeState( MenuSceneMain.MenuState.Gacha );
						m_ParentScene.MenuFadeOut( 0.2f );

						SetPhase( (int)Phase.OUT );
					}
				}
			}
			break;

			// リセット
			case Phase.CONNECT_RESET:
			if( IsInitPhase() )
			{
				// 通信表示ON
				m_ParentScene.SetActiveConnecting( true );

				// A successful reset shows a notice whose OK runs CONNECT_GETDATA again to reload
				// the list; a failure shows a Retry dialog that re-enters CONNECT_RESET and sends
				// the request again.
				new ConnectGachaReset( m_ParentScene, m_ViewGachaID,
				delegate( ConnectBase connect, ResponseData response )
				{
					// 通信表示OFF
					m_ParentScene.SetActiveConnecting( false );

					// 成功
					if( response.result )
					{
						// OKダイアログを出して遷移
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "menu_gacha_reset_complete" ),
														MenuMessageDialog.Type.Ok,
														delegate( bool isYes )
														{
															SetPhase( (int)Phase.CONNECT_GETDATA );
														} );
					}
					else
					{
						// 失敗時はアナウンスを表示する
						string disp = response.error;
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog( disp,
														MenuMessageDialog.Type.Retry,
														delegate( bool isYes )
														{
															// The dialog result is ignored, so closing it always
															// resends the reset.
															SetPhase( (int)Phase.CONNECT_RESET );
														} );
					}
				} );
			}
			break;

			// ロボ詳細データ作成
			case Phase.STATUS_INIT:
			if( IsInitPhase() )
			{
				SetButtonEnable( false );
			}

			// Waits for the fade started in TouchEndedProc_Icon, then opens the status view for
			// the selected robot.
			if( m_ParentScene.IsMenuFade() == true )	break;

			// Uses the robot id and level of the touched item; the third argument is passed as
			// "-1".
			m_StatusRobo.SetView( m_ItemList[m_SelectListIdx].m_RobotID, m_ItemList[m_SelectListIdx].m_Level, "-1" );
			m_StatusRobo.In();

			SetPhase( (int)Phase.STATUS );

			break;

			// 詳細表示時
			case Phase.STATUS:
			{
				// When the status view closes, the state returns to WAIT, the screen fades back in
				// and the robot scroll resets.
				if( m_StatusRobo.IsFinished() == true )
				{
					SetPhase( (int)Phase.WAIT );

					m_ParentScene.FullFadeIn( 0.1f );

					m_RobotListScroll.ResetScroll( false );
				}
			}
			break;

			// ボタンウエイト
			case Phase.DIALOG:
			{
				// DIALOG only disables input; the dialog callbacks decide the next phase.
				if( IsInitPhase() )
				{
					SetButtonEnable( false );
				}
			}
			break;

			// おまけ表示時
			case Phase.VIEW_OMAKE:
			// On entry the bonus list is built (only the first time after each fetch) and the
			// robot list and main root are swapped out for the bonus scroll and root.
			if( IsInitPhase() )
			{
				CreateBonusItemList();

				m_RobotListScroll.gameObject.SetActive( false );
				m_OmakeListScroll.gameObject.SetActive( true );

				m_Main .SetActive( false );
				m_Omake.SetActive( true );
			}
			// Called every frame in this phase; the bonus scroll and list exist because the entry
			// step built them.
			m_OmakeListScroll.UpdateScroll( true );
			break;

			// 退場
			case Phase.OUT:
			// After StateChangeSec seconds of fade-out the state reports it has finished and parks
			// in END.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetFinishState( true );
				
				SetPhase( (int)Phase.END );
			}
			break;
		}
	}
	
	/// <summary>
	/// Callers request the next state with ReqChangeState before calling this; it only fades out
	/// and enters OUT.
	/// </summary>
	public override void StateOut()
	{
		// アウト
		m_ParentScene.MenuFadeOut( 0.2f );

		SetPhase( (int)Phase.OUT );
	}

	/// <summary>
	/// m_Main, m_Omake and both scrolls are parented under m_Root, so destroying it removes the
	/// whole hierarchy.
	/// </summary>
	public override void Destroy()
	{
		UnityEngine.Object.Destroy( m_Root );
		m_Root = null;
	}

	/// <summary>
	/// Sets up one on-screen button per detail-info entry and the play-count window. A button's
	/// position in m_DetailInfo.button decides its type, label and place, and its MenuDialogBtn is
	/// created only once per ButtonObject.
	/// </summary>
	void CreateObj()
	{
		m_ParentScene.SetReturnObjRenderEnable( true );

		// ボタン
		for( int i = 0 ; i < m_DetailInfo.button.Count ; i++ )
		{
			ButtonObject	button		= m_Button[i];
			GachaInfoManager.ButtonInfo info = m_Button[i].info;

			string setText	= string.Empty;
			string collision= string.Empty;
			Vector3 setPos	= new Vector3( 0, 0, 0 );

			// The loop index is cast to ButtonType, so the server's button order must follow the
			// enum. An index outside the four cases keeps an empty collision name and label and
			// sits at the origin.
			switch( (GachaInfoManager.DetailInfo.ButtonType)i )
			{
				case GachaInfoManager.DetailInfo.ButtonType.GACHA_SINGLE:
				collision	= COL_GACHA;
				setText		= "ガチャを引く";
				setPos		= new Vector3( 150, -400, -50 );
				break;

				case GachaInfoManager.DetailInfo.ButtonType.GACHA_MULTI:
				collision	= COL_GACHA_MULTI;
				setText		= "ガチャを引く";
				setPos		= new Vector3( 150, -255, -50 );
				break;

				case GachaInfoManager.DetailInfo.ButtonType.RESET:
				collision	= COL_RESET;
				setText		= "リセット";
				setPos		= new Vector3( -150, -425, -50 );
				break;

				case GachaInfoManager.DetailInfo.ButtonType.OMAKE:
				collision	= COL_OMAKE;
				setText		= "おまけ";
				setPos		= new Vector3( -150, -330, -50 );
				break;
			}

			// ボタン
			if( button.btnBase == null )
			{
				// m_Button is rebuilt on each fetch, so after a reset these buttons are created
				// again.
				button.btnBase = new MenuDialogBtn( collision, m_Main );
				button.btnBase.SetText( setText );
				button.btnBase.SetPosition( setPos );
				button.btnBase.SetCollisionSize( info.size );
				button.btnBase.SetDecideCallbackFunc( TouchEndedProc );
			}

			// A background plane is added only when LoadStart delivered this button's texture.
			if( button.tex != null )
			{
				// ボタン背景
				if( button.plane == null )
				{
					button.plane = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
					// The plane is parented to part 1 of the button's sprite so it follows the
					// button; z of -1 puts it in front of that part.
					Transform ssParts = button.btnBase.Ssa.GetSsSprite().GetPart( 1 ).CreateTransform();
					button.plane.transform.parent = ssParts;
					button.plane.transform.localPosition = new Vector3( 0, 0, -1 );
				}

				button.plane.SetTexture( button.tex, button.texMask );
				button.plane.SetSize( 512, 512 );
			}

			// Buttons with isPlay false are created but hidden.
			if( info.isPlay == true )	button.btnBase.SetActive( true );
			else						button.btnBase.SetActive( false );
		}

		// The count window and its text are built once and reused across refetches; only the text
		// changes.
		if( m_CountWindow == null )
		{
			m_CountWindow = MenuSceneBase.InstantiateMenuSsSprite( m_Main ).GetComponent<MenuSprite>();
			m_CountWindow.transform.localPosition = new Vector3( -150, -230, 0 );
			
			m_CountWindow.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_count_base_ssa", 1 );
		}

		if( m_CountText == null )
		{
			Vector3 pos = new Vector3( 0, 0, -5 );
			// GetNullPos overwrites only x and y from the named point in the sprite, so z stays at
			// -5.
			m_CountWindow.GetNullPos( "pos_txt", ref pos.x, ref pos.y );

			m_CountText = MenuSceneBase.InstantiateMenuText( m_CountWindow.gameObject ).GetComponent<MenuText>();
			m_CountText.transform.localPosition = pos;
			m_CountText.SetAlignment( TextAlignment.Center );
			m_CountText.SetAnchor( TextAnchor.MiddleCenter );
		}

		m_CountText.SetText( m_DetailInfo.gachaCountText );

		// The window is hidden when the count text is empty or "-1", and shown otherwise.
		if( m_DetailInfo.gachaCountText == string.Empty ||
			m_DetailInfo.gachaCountText == "-1" )
		{
			m_CountWindow.gameObject.SetActive( false );
		}
		else
		{
			m_CountWindow.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Places one icon per robot in m_ListItemObj, in blocks from rarity "6" down to "1" and in
	/// m_ItemList order within a block. Rarities "2" to "6" go one per row; rarity "1" fills rows
	/// using m_DetailInfo.listIconLayout. heightPos tracks the top of the current row (moving down
	/// as a negative y), and m_ListItemHeight adds up the same distances for the scroll.
	/// </summary>
	void CreateItemList()
	{
		if( m_ListItemObj == null )
		{
			m_ListItemObj = new GameObject( "ListItemObj" );
			m_ListItemObj.transform.parent = m_Main.transform;
		}

		m_ListItemObj.transform.localPosition = new Vector3( 0, 0, 0 );

		if( m_Window == null )
		{
			m_Window = MenuSceneBase.InstantiateMenuSsSprite( m_Main ).GetComponent<MenuSprite>();
			m_Window.transform.localPosition = new Vector3( 0, 105, 0 );
			
			m_Window.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_event_flame_contents_ssa", 1 );

			m_Window.SetLayer( LayerMask.NameToLayer( "BG" ) );
		}

		// 描画
		int itemMax = m_ItemList.Count;

		// Number of icons already placed for each rarity; it picks the row break and the column.
		Dictionary<string, int> gachaIdxList = new Dictionary<string, int>();

		gachaIdxList.Clear();
		// Top-to-bottom block order. An item whose rarity string is not in this array never gets
		// an icon.
		string[] rarityPriority = { "6", "5", "4", "3", "2", "1" };

		m_ListItemHeight = 0;
		int				height	= 0;
		float heightPos			= 0f;
		for( int k = 0 ; k < rarityPriority.Length ; k++ )
		{
			// Row index within the current block, used to index listIconLayout; it starts again at
			// 0 for each rarity.
			int heightType = 0;

			// A rarity with no robots takes no space and adds no gap.
			if( m_BonusRankNum.ContainsKey( rarityPriority[k] ) == false )	continue;

			int rankNum = m_BonusRankNum[rarityPriority[k]];

			if( gachaIdxList.ContainsKey( rarityPriority[k] ) == false )	{ gachaIdxList.Add( rarityPriority[k], 0 ); }

			float setScl = 1f;

			// ハズレなのでサイズ小さめに弄る
			if( k == rarityPriority.Length - 1 )
			{
				// Only the last priority, "1", is drawn at 0.8 scale.
				setScl = 0.8f;
			}

			// Horizontal spacing between columns: 118 at scale 1, and (int)94.4 = 94 at 0.8.
			int add = (int)( 118f * setScl );

			// Every block of a rarity uses one fixed row height from the SIZE_H_ constants.
			switch( rarityPriority[k] )
			{
				case "6":
				height = SIZE_H_RAINBOW;
				break;

				case "5":
				height = SIZE_H_RAINBOW;
				break;

				case "4":
				height = SIZE_H_RAINBOW;
				break;

				case "3":
				height = SIZE_H_GOLD;
				break;

				case "2":
				height = SIZE_H_SILVER;
				break;

				default:
				height = SIZE_H_NORMAL;
				break;
			}

			for( int i = 0 ; i < itemMax ; i++ )
			{
				string itemRarity = m_ItemList[i].m_BonusRank;
				if( rarityPriority[k] != itemRarity )	continue;

				// CreateIcon returns null for an empty or "-1" robot id; such an item is skipped
				// without advancing its rarity's placement count.
				GameObject setObj = m_ItemList[i].CreateIcon( m_ListItemObj, new MenuSpriteBase.TouchBeganProc( TouchBeganProc_Icon ), new MenuSpriteBase.TouchEndedProc( TouchEndedProc_Icon ) );

				if( setObj == null )	continue;

				int setX = 0;

				switch( rarityPriority[k] )
				{
					// ※ランク１～６まで。不正値ならTOPへ戻されちゃう
					case "6":
					// Rarities "2" to "6" are centred at x 0, and y is the row top minus half the
					// row height.
					case "5":
					case "4":
					case "3":
					case "2":
					// 画像サイズがでかいので一行一つのみ
					setObj.transform.localPosition = new Vector3( setX, heightPos - height/2, -10 );
					setObj.transform.localScale = new Vector3( setScl, setScl, 1 );

					// 最後は、列数が0になった時点でプラスしてあるから無しでOK
					if( gachaIdxList[itemRarity] + 1 < m_BonusRankNum[itemRarity] )
					{
						// The position drops one row only between items of the same rarity; after
						// the last one, the gap step at the end of the rarity loop moves on.
						// Example with three rarity "3" items starting at heightPos 0: the centres
						// are -74, -222 and -370, and after the block heightPos is -296 - 153 =
						// -449.
						heightPos += -height;
						m_ListItemHeight += height;
					}
					break;
	
					// Rarity "1": checkSetPos is the placed count minus the capacities of the rows
					// already filled. Once it reaches the current row's capacity, the position
					// drops a row and heightType advances. Example with listIconLayout {3, 3}:
					// items 0–2 fill row 0, and item 3 gives 3 >= 3 and starts row 1.
					default:
					// 列チェック
					int checkSetPos = gachaIdxList[itemRarity];
					for( int j = 0 ; j < heightType ; j++ )
					{
						checkSetPos -= m_DetailInfo.listIconLayout[j];
					}
					if( checkSetPos >= m_DetailInfo.listIconLayout[heightType] )
					{
						heightPos += -height;
						m_ListItemHeight += height;

						heightType++;
					}

					// Number of icons in the current row, read from listIconLayout.
					int setLayout = m_DetailInfo.listIconLayout[heightType];

					// Centres the row: an odd count n starts at -add*(n/2) and an even count at
					// -add*(n/2)+add/2. Example with add 94: n=3 gives -94, 0, 94; n=4 gives -141,
					// -47, 47, 141.
					if( setLayout == 1 )		setX = 0;
					else if( setLayout%2 == 1 )	setX = -add * ( setLayout / 2 );
					else						setX = -add * ( setLayout / 2 ) + add / 2;

					// The column is the placed count modulo the row size.
					setX += add * ( gachaIdxList[itemRarity] % setLayout );

					setObj.transform.localPosition = new Vector3( setX, heightPos - height/2, -10 );
					setObj.transform.localScale = new Vector3( setScl, setScl, 1 );

					break;
				}

				// Counted after placement, so the row-break checks above see how many icons came
				// before this one.
				gachaIdxList[itemRarity]++;

				// 描画の奥に押し込む
				if( m_ItemList[i].m_TypeBanner == false )
				{
					// Character icons get a touch area of 90×110 times the scale (72×88 at 0.8);
					// banner icons keep the size set by CreateCollision.
					TouchCollisionManager.Instance.SetSize( COL_TOUCHICON + m_ItemList[i].m_Index, new Vector2( 90f * setScl, 110f * setScl ) );
				}

				// The collision primitive is reparented under the icon so it moves with the
				// scrolling content.
				TouchCollisionManager.CollisionInfo info = TouchCollisionManager.Instance.GetCollisionInfo( COL_TOUCHICON + m_ItemList[i].m_Index );
				if( info != null )
				{
					info.primitive.transform.parent = setObj.transform;
				}
			}

			// Each rarity block ends with a 5-unit gap, counted in both the position and the total
			// height.
			heightPos += -( height + 5 );
			m_ListItemHeight += ( height + 5 );
		}

		// 最後の間隔調整
		m_ListItemHeight += 5;

		// 人数に応じてスクロールを追加
		// レイヤー
		int layer = MenuSceneBase.GetLayerScrollMenu();

		// The scroll is created and sized only on the first build and reused after refetches.
		if( m_RobotListScroll == null )
		{
			m_RobotListScroll = MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
			m_RobotListScroll.transform.parent = m_Root.transform;
			m_RobotListScroll.Create(	layer,
										0f,
										new Vector2( 0, 102 ),
										new Vector2( 620, 460 ), true );

			m_RobotListScroll.SetScrollHeight( m_ListItemObj, m_ListItemHeight );

			Vector3 setPos = m_RobotListScroll.GetScrollBarPos();
			setPos.x -= 18;
			m_RobotListScroll.SetScrollBarPos( setPos );
			m_RobotListScroll.GetScollBar().SetBarW( 1.3f );
		}

		// Runs after the icons are created so that all of them are moved onto the scroll layer.
		UtilityFunc.SetLayerRecursively( m_ListItemObj, layer );

		// The content sits 5 units further left when scrolling is enabled, and at x 0 otherwise.
		if( m_RobotListScroll.IsScrollEnable() == true )
		{
			m_ListItemObj.transform.localPosition = new Vector3( -5, 330, 0 );
		}
		else
		{
			m_ListItemObj.transform.localPosition = new Vector3( 0, 330, 0 );

		}
	}

	/// <summary>
	/// Built the first time the bonus view opens after each data fetch; later opens reuse it.
	/// </summary>
	void CreateBonusItemList()
	{
		if( m_Omake != null )	return;

		m_Omake = new GameObject( "_Omake" );
		m_Omake.transform.parent = m_Root.transform;
		m_Omake.transform.localPosition = new Vector3( 0, 0, 0 );

		m_OmakeList = new GameObject( "_OmakeList" );
		m_OmakeList.transform.parent = m_Omake.transform;
		m_OmakeList.transform.localPosition = new Vector3( 0, 0, 0 );

		int layer = MenuSceneBase.GetLayerScrollMenu();

		// スクロールバーを設置する場合は、このレイヤー内に設置する
		m_OmakeListScroll = MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
		// Parented to m_Root like the robot scroll; the refetch destroys it explicitly.
		m_OmakeListScroll.transform.parent = m_Root.transform;
		m_OmakeListScroll.Create(	layer,
									0f,
									new Vector2(0f, -25f),
									new Vector2(620, 710), true );
		
		Vector3 setPos = m_OmakeListScroll.GetScrollBarPos();
		setPos.x -= 20;
		m_OmakeListScroll.SetScrollBarPos( setPos );

		m_OmakeListScroll.GetScollBar().SetBarW( 1.4f );

		// 描画
		int 			height	= 0;

		GameObject		updateRoot		= m_OmakeList;
		int				listMax			= m_BonusList.Count;

		// Bonus groups are stacked from y 40 downward in steps of 145.
		float			itemY			= 40;
		float			itemYStep		= 145f;

		MenuSprite backImage = MenuSceneBase.InstantiateMenuSsSprite( m_Omake ).GetComponent<MenuSprite>();
		backImage.transform.localPosition = new Vector3( 0, -25, 100 );
		backImage.SetPlayAtStart( false );

		backImage.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_event_flame_bonus_ssa", 1 );

		backImage.SetLayer( LayerMask.NameToLayer( "BG" ) );


		MenuSprite infoText = MenuSceneBase.InstantiateMenuSsSprite( updateRoot ).GetComponent<MenuSprite>();
		infoText.transform.localPosition = new Vector3( 0, 230, 0 );
		infoText.SetPlayAtStart( false );

		infoText.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_bonus_now_ssa", 1 );


		// The scroll height starts at 210 for the header and adds 145 per group; three groups give
		// 210 + 435 = 645.
		height += 210;

		for( int i = 0 ; i < listMax ; i++ )
		{
			MenuSprite setFlame = MenuSceneBase.InstantiateMenuSsSprite( updateRoot ).GetComponent<MenuSprite>();
			setFlame.transform.localPosition = new Vector3( 0, itemY, 0 );
			setFlame.SetPlayAtStart( false );

			// A group whose bonus_count is below gachaCount uses the "get" frame; an equal count
			// still uses the plain frame.
			if( m_DetailInfo.gachaCount > m_BonusList[i].m_BonusCount )
			{
				setFlame.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_bonus_list_get_ssa", 1 );
			}
			else
			{
				setFlame.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_bonus_list_ssa", 1 );
			}

			// フォント
			Vector2 nowPos = new Vector2( 0, 0 );
			// The group subject text is placed at a named point in the frame.
			setFlame.GetNullPos( "MENU_GACHA_Ptxt2", ref nowPos.x, ref nowPos.y );

			MenuText text = MenuSceneBase.InstantiateMenuText( setFlame.gameObject ).GetComponent<MenuText>();
			text.transform.localPosition = new Vector3( nowPos.x, nowPos.y, -5 );
			text.SetAlignment( TextAlignment.Center );
			text.SetAnchor( TextAnchor.MiddleCenter );
			text.ChangeFont( "font/Custom/font_typeC" );
			text.SetCharacterSize( 10 );
			text.SetText( m_BonusList[i].m_Subject );

			// Small left shifts applied to the icon set and the name text relative to their named
			// points.
			float backPosX = 5;
			float textPosX = 10;

			// アイテムアイコン。横再配置とあわせるとなんともこう
			setFlame.GetNullPos( "pos_icon", ref nowPos.x, ref nowPos.y );

			// Icons and combined names come from the same item list, so the two stay matched.
			GameObject setIconSet = CreateBonusIconSet( setFlame.gameObject, m_BonusList[i].m_ItemList );
			setIconSet.transform.localPosition = new Vector3( nowPos.x - backPosX, nowPos.y, -20 );

			// テキスト
			string itemName = CreateBonusItemNameSet( m_BonusList[i].m_ItemList );

			setFlame.GetNullPos( "pos_font_LC", ref nowPos.x, ref nowPos.y );

			// Created without a parent and then attached to the frame through transform.parent.
			MenuText itemNameText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			itemNameText.transform.parent = setFlame.transform;
			itemNameText.transform.localPosition = new Vector3( nowPos.x - textPosX, nowPos.y, -20 );
			itemNameText.SetAnchor( TextAnchor.MiddleLeft );
			itemNameText.SetAlignment( TextAlignment.Left );
			itemNameText.SetLineSpacing( 0.8f );
			itemNameText.SetCharacterSize( 9 );
			itemNameText.SetText( itemName );

			itemY -= itemYStep;

			height += (int)itemYStep;
		}

		// Created under the header either way. The current bonus items come from
		// m_Info.bonus_item, filled by ParseJsonNowBonusItem during the fetch.
		MenuText setNewGacha = MenuSceneBase.InstantiateMenuText( infoText.gameObject ).GetComponent<MenuText>();
		// なしの場合は、アイテム表示から外す
		if( m_Info.bonus_item.Count > 0 )
		{
			Vector2 nowPos = new Vector2( 0, 0 );
			infoText.GetNullPos( "pos_icon", ref nowPos.x, ref nowPos.y );

			GameObject setIconSet = CreateBonusIconSet( infoText.gameObject, m_Info.bonus_item );
			setIconSet.transform.localPosition = new Vector3( nowPos.x, nowPos.y, -20 );

			// テキスト
			string itemName = CreateBonusItemNameSet( m_Info.bonus_item );

			infoText.GetNullPos( "pos_font_LC", ref nowPos.x, ref nowPos.y );

			setNewGacha.transform.localPosition = new Vector3( nowPos.x, nowPos.y, -20 );
			setNewGacha.SetAnchor( TextAnchor.MiddleLeft );
			setNewGacha.SetAlignment( TextAlignment.Left );
			setNewGacha.SetLineSpacing( 0.8f );
			setNewGacha.SetCharacterSize( 10 );
			setNewGacha.SetText( itemName );
		}
		else
		{
			setNewGacha.transform.localPosition = new Vector3( 0, -25, -5 );
			setNewGacha.SetAlignment( TextAlignment.Center );
			setNewGacha.SetAnchor( TextAnchor.MiddleCenter );
			setNewGacha.SetText( "なし" );
		}


		// Run after every child exists so the whole bonus list is on the scroll layer.
		UtilityFunc.SetLayerRecursively( m_OmakeList, layer );

		// The height was accumulated above as 210 plus 145 per group.
		m_OmakeListScroll.SetScrollHeight( m_OmakeList, height );

		if( m_OmakeListScroll.IsScrollEnable() == true )
		{
			m_OmakeList.transform.localPosition = new Vector3( -10, 0, 0 );
		}
		else
		{
			m_OmakeList.transform.localPosition = new Vector3( 0, 0, 0 );

		}
	}

	// ボーナスアイテム名をリスト化して返す
	static public string CreateBonusItemNameSet( List<GachaInfoManager.BonusItem> itemList )
	{
		// Quantities are summed per name with int.Parse, which throws on non-numeric num text.
		// Example: "X" with num "1" and "X" with num "2" become one line, "X ×3". Lines are joined
		// with newlines, and an empty list returns an empty string.
		int itemMax = itemList.Count;
		Dictionary<string, int> setItem = new Dictionary<string, int>();

		// 個数集計
		for( int i = 0 ; i < itemMax ; i++ )
		{
			GachaInfoManager.BonusItem checkItem = itemList[i];

			if( setItem.ContainsKey( checkItem.name ) == true )
			{
				setItem[checkItem.name] += int.Parse( checkItem.num );
			}
			else
			{
				setItem.Add( checkItem.name, int.Parse( checkItem.num ) );
			}
		}

		// キー作る
		string keyText = string.Empty;
		// Adds a newline before every entry except the first, so the text has no trailing newline.
		bool beginFlg = true;

		foreach( KeyValuePair<string, int> pair in setItem )
		{
			if( beginFlg == false )	keyText += "\n";

			// 「チップ」「ロボット」などは表記を変える
			if( pair.Key == StringTable.Instance.GetText( "money" ) )
			{
				// The money entry is written as the amount followed directly by the name; every
				// other entry is written as name ×amount.
				keyText += pair.Value + pair.Key;
			}
			else
			{
				keyText += pair.Key + " ×" + pair.Value;
			}

			beginFlg = false;
		}

		return keyText;
	}

	/// <summary>
	/// Creates an IconSet under the parent and spreads one icon per bonus item across about 100
	/// units, centred on x 0. Example: 3 items give step 33 and x -33, 0, 33; 2 items give step 50
	/// and x -25, 25. Each icon is 20 further in z than the one before, starting at -100. With no
	/// items the loop does not run and the set is empty.
	/// </summary>
	static public GameObject CreateBonusIconSet( GameObject parent, List<GachaInfoManager.BonusItem> bonusList )
	{
		GameObject setItem = new GameObject( "IconSet" );
		setItem.transform.parent = parent.transform;
		setItem.transform.localPosition = new Vector3( 0, 0, 0 );
	
		int itemMax = bonusList.Count;
		int step = (int)( 100f / itemMax );
		int setX = 0;

		// 中央割り
		if( itemMax == 0 )	setX = 0;
		else if( itemMax % 2 != 0 )	setX = -step * ( itemMax / 2 );
		else						setX = -step * ( itemMax / 2 ) + step / 2;

		for( int i = 0 ; i < itemMax ; i++ )
		{
			// 各種アイテム作成
			GameObject adIcon = CreateBonusIcon( setItem, bonusList[i] );

			if( adIcon != null )
			{
				// A null icon still advances setX, so the remaining icons keep their slots.
				adIcon.transform.localPosition = new Vector3( setX, 0, -100 + ( i * 20 ) );
			}
			setX += step;
		}

		return setItem;
	}

	/// <summary>
	/// Cube, money and other items become a frame of the shared item icon animation; every other
	/// type becomes a MenuCharacter chosen by item type. Null is returned only when no frame is
	/// found for the first group.
	/// </summary>
	static public GameObject CreateBonusIcon( GameObject parent, GachaInfoManager.BonusItem bonusItem )
	{
		if( bonusItem.item_type == GameDefine.ItemType.CUBE		||
			bonusItem.item_type == GameDefine.ItemType.MONEY	||
			bonusItem.item_type == GameDefine.ItemType.OTHER )
		{
			// アイテムはSSで判別
			int	itemFrame = -1;

			if( bonusItem.item_type == GameDefine.ItemType.CUBE )
			{
				itemFrame = MenuCharacter.GetItemIconFrame( (int)GameDefine.ItemType.CUBE, "-1" );
			}
			else if( bonusItem.item_type == GameDefine.ItemType.MONEY )
			{
				itemFrame = MenuCharacter.GetItemIconFrame( (int)GameDefine.ItemType.MONEY, "-1" );
			}
			else
			{
				itemFrame = ItemTable.GetItemImgFrame( bonusItem.id );
			}

			// A frame of -1 means no icon is created, and the method returns null.
			if( itemFrame != -1 )
			{
				// おまけのアイコンを作成
				MenuSprite itemIcon = MenuSceneBase.InstantiateMenuSsSprite( ).GetComponent<MenuSprite>();
				itemIcon.transform.parent = parent.transform;
				itemIcon.transform.localPosition = new Vector3( 0, 0, 0 );
				itemIcon.SetPlayAtStart( false );

				itemIcon.ChangeAnimeAssetBundle( "ssa/Menu/List/assets/icon_item_anime_1_ssa", (int)MenuSprite.LOAD.USE_IMAGE_REFERENCE );

				itemIcon.Stop( itemFrame );

				itemIcon.transform.localScale = new Vector3( 0.9f, 0.9f, 1 );

				return itemIcon.gameObject;
			}
		}
		else
		{
			// Character icons are scaled to 0.8 and shown at display level 0.
			MenuCharacter setIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();

			int dispLevel = 0;

			// id and rarity are parsed with int.Parse, so non-numeric text throws; rarity is used
			// only for pilots.
			int itemId = int.Parse( bonusItem.id );
			int itemRarity = int.Parse( bonusItem.rarity );

			switch( bonusItem.item_type )
			{
				case GameDefine.ItemType.PILOT:
				setIcon.InitPilot( itemId, itemRarity, dispLevel, false );
				break;

				case GameDefine.ItemType.ROBOPLAN:
				setIcon.InitTrailPlan_DetailTrail( itemId, dispLevel, false );	// 枠付きのデータ読み込んじゃうから引数に気をつけて！
				break;

				case GameDefine.ItemType.ROBO:
				setIcon.InitTrailKrieger( itemId, dispLevel, false );
				break;

				case GameDefine.ItemType.ROBOPARTS:
				setIcon.InitTrailKriegerParts( itemId, dispLevel, false );
				break;

				case GameDefine.ItemType.CUSTOMCHIP:
				setIcon.InitCustomChip( itemId, dispLevel, false );
				break;

				case GameDefine.ItemType.DOGTAG:
				setIcon.InitDogTag( itemId, dispLevel, false );
				break;
			}

			setIcon.transform.parent = parent.transform;
			setIcon.transform.localPosition = new Vector3( 0, 0, 0 );
			setIcon.transform.localScale = new Vector3( 0.8f, 0.8f, 1 );

			return setIcon.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Destroys the icon objects of items that were built, then empties the robot list, the rarity
	/// counts and the bonus groups before a refetch fills them again.
	/// </summary>
	void DeleteItemList()
	{
		int itemMax = m_ItemList.Count;

		for( int i = 0 ; i < itemMax ; i++ )
		{
			if( m_ItemList[i].m_Item != null )
			{
				m_ItemList[i].Delete();
				m_ItemList[i] = null;
			}
		}

		m_ItemList.Clear();

		m_BonusRankNum.Clear();

		itemMax = m_BonusList.Count;

		for( int i = 0 ; i < itemMax ; i++ )
		{
			if( m_BonusList[i] != null )
			{
				m_BonusList[i] = null;
			}
		}

		m_BonusList.Clear();
	}

	// ボタン操作設定
	void SetButtonEnable( bool flg )
	{
		// Toggles the detail buttons, the parent scene's buttons and the circle menu together.
		for( int i = 0 ; i < m_Button.Count ; i++ )
		{
			if( m_Button != null )
			{
				m_Button[i].SetEnable( flg );
			}
		}
		// Runs even when m_Button is empty, so the scene-level input still follows the flag.
		m_ParentScene.SetButtonEnable( flg );
		CircleMenu.Instance.SetEnable( flg );
	}

	#region リストの作成(予備)
	/// <summary>
	/// Issues two asset requests (image and mask) for each banner item and for each button with an
	/// image name other than "-1". The counter rises before each request, so LoadCheck cannot see
	/// the loads as complete before every request is out. Example: two banners and one textured
	/// button give m_LoadDataNum 6. With no requests, LoadCheck passes at once.
	/// </summary>
	void		LoadStart()
	{
		m_IsLoaded = 0;
		m_LoadDataNum = 0;
		m_IsResourceError = false;
	
		m_ParentScene.SetActiveLoading( true );

		// ロード開始
		foreach( GachaItem item in m_ItemList )
		{
			// Items without a banner image are drawn as character icons and need no texture.
			if( item.m_TypeBanner == false )																	continue;

			m_LoadDataNum++;
			// Each result is matched by asset name to every item that uses that image, so items
			// sharing a banner all receive it.
			AssetBundleManager.LoadResource( item.m_ImageName, delegate( UnityEngine.Object res )
			{
				m_IsLoaded++;
				if( res == null )	m_IsResourceError = true;
				else
				{
					string key = res.name;

					foreach( GachaItem target in m_ItemList )
					{
						// The same match by name is done for the mask through GetMaskFileName.
						if( target.m_ImageName == key )			target.m_ImageTex = res as Texture2D;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC );

			m_LoadDataNum++;
			AssetBundleManager.LoadResource( TextureImportDatabase.GetMaskFileName( item.m_ImageName ), delegate( UnityEngine.Object res )
			{
				m_IsLoaded++;
				if( res == null )	m_IsResourceError = true;
				else
				{
					string key = res.name;

					foreach( GachaItem target in m_ItemList )
					{
						if( TextureImportDatabase.GetMaskFileName( target.m_ImageName ) == key )	target.m_ImageTexMask = res as Texture2D;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC );
		}

		// リザルト
		foreach( ButtonObject button in m_Button )
		{
			// An imgName of "-1" means the button has no background texture.
			if( button.info.imgName == "-1" )														continue;

			m_LoadDataNum++;
			AssetBundleManager.LoadResource( button.info.imgName, delegate( UnityEngine.Object res )
			{
				m_IsLoaded++;
				if( res == null )	m_IsResourceError = true;
				else
				{
					foreach( ButtonObject target in m_Button )
					{
						if( res.name == target.info.imgName )			target.tex = res as Texture2D;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC );

			m_LoadDataNum++;
			AssetBundleManager.LoadResource( TextureImportDatabase.GetMaskFileName( button.info.imgName ), delegate( UnityEngine.Object res )
			{
				m_IsLoaded++;
				if( res == null )	m_IsResourceError = true;
				else
				{
					foreach( ButtonObject target in m_Button )
					{
						if( res.name == TextureImportDatabase.GetMaskFileName( target.info.imgName ) )	target.texMask = res as Texture2D;
					}
				}
			}, AssetBundleManager.TYPE.AD_HOC );
		}
	}

	// 画像データがすべて読み込まれているか
	bool		LoadCheck()
	{
		// Returns true only when every callback has arrived without an error. On an error it
		// enters DIALOG, and the Retry button goes back to LOAD, where LoadStart resets the
		// counters and requests everything again.
		if( m_IsLoaded < m_LoadDataNum )	return false;

		// ロード非表示
		m_ParentScene.SetActiveLoading( false );
			
		// リソースエラー時はダイアログを出して読み込みをやり直す
		if( m_IsResourceError == true )
		{
			// Returns false after showing the dialog, so the LOAD phase does not build the list.
			SetPhase( (int)Phase.DIALOG );
			m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "dialog_text_resource_error" ),
											MenuMessageDialog.Type.Retry,
											delegate( bool isYes )
											{
												SetPhase( (int)Phase.LOAD );
											} );
		}
		else
		{
			return true;
		}

		return false;
	}
	#endregion リストの作成(予備)

	// ボタン押下時の処理
	void TouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		// Button presses are ignored outside WAIT and for any touch state other than Ended.
		if( GetPhase() != (int)Phase.WAIT )	return;

		string colName = sprite.GetCollisionName();

		if( state != TouchScreen.TouchState.Ended )	return;

		// The two draw buttons set m_PressBtn, reset asks for confirmation, and any other
		// collision name opens the bonus view.
		if( colName == COL_GACHA || colName == COL_GACHA_MULTI )
		{
			if( colName == COL_GACHA_MULTI )	m_PressBtn = GachaInfoManager.DetailInfo.ButtonType.GACHA_MULTI;
			else								m_PressBtn = GachaInfoManager.DetailInfo.ButtonType.GACHA_SINGLE;

			// The cost stored in the shared info is taken from the pressed button's consumeCube.
			m_Info.cost = m_DetailInfo.button[(int)m_PressBtn].consumeCube;

			// The previous check flow is destroyed before a new one is created, so only one exists
			// at a time.
			if( m_GachaPlayCheckFlow != null )
			{
				m_GachaPlayCheckFlow.Destroy();
				m_GachaPlayCheckFlow = null;
			}

			m_GachaPlayCheckFlow = new GachaPlayCheckFlow( m_ParentScene, m_Main, m_Info, false, false, m_DetailInfo.button[(int)m_PressBtn].playCount );

			SetPhase( (int)Phase.PLAYCHECK );
		}
		else if( colName == COL_RESET )
		{
			// リセット確認
			SetPhase( (int)Phase.DIALOG );
			m_ParentScene.MessageDialogUseBG();
			m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "menu_gacha_reset_confirm" ),
											MenuMessageDialog.Type.YesNo,
											delegate( bool isYes )
											{
												if( isYes == true )	SetPhase( (int)Phase.CONNECT_RESET );
												else				SetPhase( (int)Phase.WAIT );
											} );
		}
		else
		{
			// おまけ表示
			SetPhase( (int)Phase.VIEW_OMAKE );
		}
	}

	// アイコンを押した時
	void TouchBeganProc_Icon( MenuSpriteBase sprite )
	{
		// The icon is enlarged only when the touch lies inside the scroll area, so icons scrolled
		// out of view do not react.
		if( GetPhase() != (int)Phase.WAIT )	return;

		Vector2 touchPos = TouchScreen.Instance.GetTouchPos( 0 );
		// Touch index 0 is the only touch checked.
		if( m_RobotListScroll.IsPosInScrollArea( touchPos ) == false )	return;

		sprite.transform.localScale = new Vector3( 1.1f, 1.1f, 1 );
	}

	// アイコンを離した時
	void TouchEndedProc_Icon( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		// Returns early outside WAIT; otherwise the scale is reset before the state check, so any
		// release undoes the enlargement.
		if( GetPhase() != (int)Phase.WAIT )	return;

		// Restores the 1.1 scale set in TouchBeganProc_Icon.
		sprite.transform.localScale = new Vector3( 1, 1, 1 );

		if( state != TouchScreen.TouchState.Ended )	return;

		Vector2 touchPos = TouchScreen.Instance.GetTouchPos( 0 );
		if( m_RobotListScroll.IsPosInScrollArea( touchPos ) == false )	return;

		string colName = sprite.GetCollisionName();
		// The collision name is COL_TOUCHICON plus m_Index, so removing the prefix leaves the
		// index; a name with the prefix and 7 gives 7.
		m_SelectListIdx = int.Parse( colName.Replace( COL_TOUCHICON, string.Empty ) );

		// 詳細表示へ
		m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
		m_ParentScene.FullFadeOut( 0.1f );

		SetPhase( (int)Phase.STATUS_INIT );

		SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
	}

	/// <summary>
	/// Pairs one ButtonInfo from the detail data with its loaded textures, its background plane and
	/// its MenuDialogBtn; the textures are filled by LoadStart and the objects by CreateObj.
	/// </summary>
	public class ButtonObject
	{
		public GachaInfoManager.ButtonInfo info;
		public Texture tex = null;
		public Texture texMask = null;
		public MenuPlane plane;

		public MenuDialogBtn btnBase;

		public ButtonObject()
		{
			info = null;
			tex = null;
			texMask = null;
		}

		public void Init( GachaInfoManager.ButtonInfo i )
		{
			info = i;
			tex = null;
			texMask = null;
		}

		public void SetEnable( bool flg )
		{
			if( btnBase == null )	return;
			btnBase.SetEnable( flg );
		}

		/// <summary>
		/// Shows or hides the button only when isPlay is set; otherwise it stays as CreateObj left
		/// it.
		/// </summary>
		public void SetActive( bool flg )
		{
			if( btnBase == null )	return;
			if( info.isPlay == true )	btnBase.SetActive( flg );
		}

		/// <summary>
		/// Destroys the plane and the button object and drops the texture references; info is kept.
		/// </summary>
		public void Destroy()
		{
			tex = null;
			texMask = null;

			if( plane != null )
			{
				GameObject.Destroy( plane.gameObject );
				plane = null;
			}

			if( btnBase != null )
			{
				GameObject.Destroy( btnBase.Obj );
				btnBase = null;
			}
		}
	}

	// 当選アイテムクラス
	private class GachaItem
	{
		/// <summary>
		/// Root object of the built icon; DeleteItemList only calls Delete for items where this is
		/// set.
		/// </summary>
		public GameObject	m_Item;

		public string		m_RobotID;
		public string		m_Level;
		public string		m_ChipSlot;

		public string		m_BonusRank;

		public bool			m_IsOwn;

		public int			m_Index;
				
		// テクスチャ
		public string			m_ImageName;
		public Texture			m_ImageTex;
		public Texture			m_ImageTexMask;

		/// <summary>
		/// A banner needs an image name other than "-1" or empty; without both of its textures,
		/// CreateIcon still draws a character icon.
		/// </summary>
		public bool				m_TypeBanner;

		GameObject				m_Parent;
		MenuCharacter			m_Icon = null;
		MenuPlane				m_BannerImg = null;

		public GachaItem( int idx, string robo, string level, string slot, string itemRarity, bool own, string image )
		{
			m_RobotID = robo;
			m_Level = level;
			m_ChipSlot = slot;
			m_BonusRank = itemRarity;
			m_IsOwn = own;
			m_Index = idx;

			m_ImageName = image;

			m_TypeBanner = false;
			// The banner flag depends only on the image name, not on whether the textures have
			// loaded.
			if( m_ImageName != "-1" && m_ImageName != string.Empty )	m_TypeBanner = true;
		}

		/// <summary>
		/// Builds the icon under a new "Icon_" object and gives it the COL_TOUCHICON + m_Index
		/// collision and the touch callbacks. An owned item gets a looping marker animation as
		/// well.
		/// </summary>
		public GameObject CreateIcon( GameObject parent, MenuSpriteBase.TouchBeganProc start, MenuSpriteBase.TouchEndedProc end )
		{
			if( m_RobotID == string.Empty || m_RobotID == "-1" )	return null;

			m_Parent = parent;

			m_Item = new GameObject( "Icon_" + m_Index );
			m_Item.transform.parent = m_Parent.transform;
			m_Item.transform.localPosition = new Vector3( 0, 0, 0 );

			// Draws a banner only when both the texture and the mask have loaded; otherwise it
			// falls back to a character icon.
			if( m_TypeBanner == true && m_ImageTex != null && m_ImageTexMask != null )
			{
				m_BannerImg = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
				m_BannerImg.transform.parent = m_Item.transform;
				m_BannerImg.transform.localPosition = new Vector3( 0, 0, 0 );

				m_BannerImg.SetTexture( m_ImageTex, m_ImageTexMask );

				int setBackX = 0;

				// Banner size by rank: "2" is 524×98, "3" is 524×148, and any other rank is
				// 528×252. The owned marker sits at x -200 for rank "2" and at +200 for all
				// others.
				if( m_BonusRank == "2" )
				{
					setBackX = -200;
					m_BannerImg.SetSize( 524, 98 );
				}
				else if( m_BonusRank == "3" )
				{
					setBackX = 200;
					m_BannerImg.SetSize( 524, 148 );
				}
				else
				{
					setBackX = 200;
					m_BannerImg.SetSize( 528, 252 );
				}

				// This collision name is what TouchEndedProc_Icon parses back into
				// m_SelectListIdx.
				m_BannerImg.CreateCollision( COL_TOUCHICON + m_Index );
				m_BannerImg.m_TouchBeganProc = start;
				m_BannerImg.m_TouchEndedProc = end;

				// Owned banners get the marker animation looping from frame 10 to 50.
				if( m_IsOwn == true )
				{
					MenuSprite Anime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					Anime.transform.parent = m_BannerImg.transform;
					Anime.transform.localPosition = new Vector3( setBackX, 0, -5 );

					Anime.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_get_default_ssa", (int)MenuSprite.LOAD.USE_OWN_RESOUCE );
					Anime.Play( 10, 50, true );
				}
			}
			else
			{
				// キャラ
				m_Icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				m_Icon.transform.parent = m_Item.transform;
				m_Icon.transform.localPosition = new Vector3( 0, 0, 0 );
				m_Icon.InitTrailKrieger( int.Parse( m_RobotID ), m_Index, false );
				m_Icon.CreateCollision( COL_TOUCHICON + m_Index );
				m_Icon.m_TouchBeganProc = start;
				m_Icon.m_TouchEndedProc = end;

				if( m_IsOwn == true )
				{
					MenuSprite Anime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					Anime.transform.parent = m_Icon.transform;
					Anime.transform.localPosition = new Vector3( 0, 0, -5 );

					Anime.ChangeAnime( "ssa/Menu/Gacha/assets/menu_gacha_get_default_ssa", (int)MenuSprite.LOAD.USE_OWN_RESOUCE );
					Anime.Play( 10, 50, true );
				}
			}

			return m_Item;
		}

		/// <summary>
		/// Destroys the icon, the banner and the root object, then drops the texture reference; the
		/// mask texture reference is left as is.
		/// </summary>
		public void Delete()
		{
			if( m_Icon != null )
			{
				GameObject.Destroy( m_Icon.gameObject );
				m_Icon = null;
			}

			if( m_BannerImg != null )
			{
				GameObject.Destroy( m_BannerImg.gameObject );
				m_BannerImg = null;
			}

			if( m_Item != null )
			{
				GameObject.Destroy( m_Item );
				m_Item = null;
			}

			m_ImageTex = null;
		}
	}

	/// <summary>
	/// One group of bonus items that share a bonus_count; m_Subject is taken from the first item
	/// added to the group.
	/// </summary>
	private class BonusListItem
	{
		// ボーナスレート
		public int m_BonusCount;
		public string m_Subject;

		public List<GachaInfoManager.BonusItem> m_ItemList = new List<GachaInfoManager.BonusItem>();

		public BonusListItem()
		{
		}
	}

	/// <summary>
	/// Phases are stored as ints through SetPhase and GetPhase; Update's switch decides what each
	/// one does every frame.
	/// </summary>
	enum Phase
	{
		CONNECT_GETDATA = 0,
		LOAD,
		IN,
		OUT,
		CONNECT_RESET,
		PLAYCHECK,
		ROBO_DETAIL,
		WAIT,
		DIALOG,
		STATUS_INIT,
		STATUS,

		VIEW_OMAKE,

		/// <summary>
		/// Set after OUT once the state has reported itself finished; Update has no case for it.
		/// </summary>
		END = 99,
	}
}
