/*
 * Runs the checks and server calls between picking a gacha and getting its results, as a state
 * machine that advances one step each time Update is called, once per frame, until Update returns
 * true. The constructor picks the first state: a tutorial connects at once, a gacha with id -1
 * shows an error, and otherwise a jewel or ticket confirm dialog opens. After confirmation the
 * flow fetches server time, checks the play count, the period and the balance again, then sends
 * the request and parses the reply into GachaInfoManager. Failures lead to shortage, off-period or
 * storage-full dialogs, and every dialog exit passes through CLOSE, which waits some frames before
 * entering m_NextState. IsShop, IsCancel and IsGoTop then tell which terminal state was reached.
 */
using System;
using UnityEngine;
using LitJson;

/// <summary>
/// ガチャ回す前の注意ダイアログ等の処理
/// </summary>
public class GachaPlayCheckFlow
{
	/// <summary>
	/// Its id, is_ticket, start/end and cost data drive every branch below.
	/// </summary>
	public GachaInfoManager.Info m_Info;

	STATE				m_State;
	/// <summary>
	/// CLOSE enters this state once its frame delay ends, so it is always set together with m_State
	/// = CLOSE.
	/// </summary>
	STATE				m_NextState;
	GameObject			m_Root;
	MenuSceneMain		m_ParentScene;
	/// <summary>
	/// Counts frames spent in CLOSE and is reset to 0 on leaving it.
	/// </summary>
	int					m_Frame;
	
	bool				m_IsTutorial;		//チュートリアルの場合
	bool				m_IsTutorialEnd;	//チュートリアル途中離脱の場合
	/// <summary>
	/// Also decides whether the Escape key counts as cancel in Update.
	/// </summary>
	bool				m_EnableCancel;		//キャンセルボタンを有効にするか

	/// <summary>
	/// The default -1 is passed unchanged to GetGachaCost, GetGachaPlayFlg and ConnectGacha.
	/// </summary>
	int					m_PlayCount;		//回数
	int					m_PlayCost;			//コスト
	/// <summary>
	/// Used only for display and shortage amounts; the balance checks compare m_PlayCost.
	/// </summary>
	int					m_PlayCostView;		//表示用コスト


	/// <summary>
	/// Each dialog stays null until its state creates it, which is why Destroy checks each one.
	/// </summary>
	public GachaJewalConfirm	m_GachaJewalConfirm;
	GachaJewalLack				m_GachaJewalLack;
	GachaTicketConfirm			m_GachaTicketConfirm;
	GachaTicketLack				m_GachaTicketLack;
	GachaHaveMax				m_GachaHaveMax;
	GachaConnectError			m_GachaConnectError;

	GachaOffTime				m_GachaOffTime;

	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="root">ルートになるオブジェクト</param>
	/// <param name="info">ガチャ情報</param>
	public GachaPlayCheckFlow( MenuSceneMain parentscene, GameObject root, GachaInfoManager.Info info, bool is_tutorial = false, bool is_tutorial_end = false, int playcount = -1 )
	{
		// A child object of its own lets Destroy remove everything parented to it with one call.
		m_Root			= new GameObject("GachaPlayFlow");
		m_Root.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
		m_Root.transform.parent = root.transform;
		m_ParentScene	= parentscene;
		m_Info			= info;
		m_IsTutorial	= is_tutorial;
		m_IsTutorialEnd	= is_tutorial_end;
		// Leaving the tutorial midway turns off both the cancel button and Escape.
		m_EnableCancel	= !is_tutorial_end;
		m_PlayCount		= playcount;
		
		m_PlayCost		= m_Info.GetGachaCost( playcount );
		m_PlayCostView	= m_PlayCost;
		if( is_tutorial_end )
		{
			// In this mode the dialogs show 300 whatever GetGachaCost returned.
			m_PlayCostView = 300;
		}
		
		m_GachaJewalConfirm		= null;
		m_GachaJewalLack		= null;
		m_GachaTicketConfirm	= null;
		m_GachaTicketLack		= null;
		m_GachaHaveMax			= null;
		m_GachaConnectError		= null;

		// The tutorial skips every confirmation and the time and balance checks.
		if( m_IsTutorial )
		{
			m_State = STATE.TUTORIAL_CONNECT;
		}
		else if( m_Info.id == -1 )
		{
			//ガチャ情報がないのでエラー
			m_State = STATE.GACHA_ERROR;
			m_ParentScene.GetMenuMessageDialog().PlaySE();
			// Update has no case for GACHA_ERROR and returns false each frame until this dialog's
			// callback sets GO_TOP.
			m_ParentScene.DispMessageDialog( "エラーが発生しました。\nガチャメニューへ戻ります。", MenuMessageDialog.Type.Ok,
											delegate( bool isYes ) {
												m_State = STATE.GO_TOP;
											} );
		}
		else if( !m_Info.is_ticket )
		{
			//ジェム
			m_GachaJewalConfirm = GachaDialogBase.InstantiateDialogObject<GachaJewalConfirm>().GetComponent<GachaJewalConfirm>();
			m_GachaJewalConfirm.Init( m_Root, m_PlayCostView, m_EnableCancel, m_Info.bonus_item );
			m_State = STATE.JWEAL_CONFIRM;
		}
		else
		{
			//チケット
			m_GachaTicketConfirm = MissionDialogBase.InstantiateDialogObject<GachaTicketConfirm>().GetComponent<GachaTicketConfirm>();
			m_GachaTicketConfirm.Init( m_Root, m_PlayCostView );
			m_State = STATE.TICKET_CONFIRM;
		}
	}
	
	public bool Update()
	{
		// When allowed, Escape is turned into a CANCEL selection on whichever dialog is open.
		bool back_key = Input.GetKeyDown( KeyCode.Escape ) && m_EnableCancel;

		switch( m_State )
		{
		case STATE.JWEAL_CONFIRM:		//ジェム消費しますか確認中
		{
			if( back_key ){ m_GachaJewalConfirm.select = GachaDialogBase.SELECT.CANCEL; }

			GachaDialogBase.SELECT select = m_GachaJewalConfirm.select;
			if( !( select == GachaDialogBase.SELECT.NONE ) )
			{
				// Close starts a 0.2 s animation, and the CLOSE state then waits 26 frames before
				// moving on.
				m_GachaJewalConfirm.Close();
				if( select == GachaDialogBase.SELECT.DECIDE )
				{
					// The same result point, "106" with the gacha id, is logged on both the jewel
					// and ticket paths before connecting.
					LogManager.AddLog( LogFormat.ResultsPointId("106", m_Info.id.ToString()) );
					// DECIDE skips the CLOSE delay and goes straight to fetching server time.
					m_State = STATE.CONNECT_TIME;
				}
				else if( select == GachaDialogBase.SELECT.CANCEL )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
		}	break;
		case STATE.JWEAL_LACK_OPEN:		//ジェムが足りない画面準備
			{
				m_GachaJewalLack = MissionDialogBase.InstantiateDialogObject<GachaJewalLack>().GetComponent<GachaJewalLack>();
				// The shortfall is the displayed cost minus the jewels held; for example, cost 300
				// with 120 held shows 180.
				m_GachaJewalLack.Init( m_Root, m_PlayCostView - UserStatusManager.GetJewal() );
				m_State = STATE.JWEAL_LACK;
			}
		break;
		case STATE.JWEAL_LACK:		//ジェムが足りない
		{
			if( back_key ){ m_GachaJewalLack.select = GachaDialogBase.SELECT.CANCEL; }

			GachaDialogBase.SELECT select = m_GachaJewalLack.select;
			if( !(select == GachaDialogBase.SELECT.NONE) )
			{
				if( select == GachaDialogBase.SELECT.DECIDE )
				{
					// SHOP ends the flow without closing this dialog here; the caller's Destroy
					// removes it.
					m_State = STATE.SHOP;
				}
				else if( select == GachaDialogBase.SELECT.CANCEL )
				{
					m_GachaJewalLack.Close();
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
		}	break;
		case STATE.TICKET_CONFIRM:		//チケット消費しますか確認中
		{
			if( back_key ){ m_GachaTicketConfirm.select = GachaDialogBase.SELECT.CANCEL; }

			GachaDialogBase.SELECT select = m_GachaTicketConfirm.select;
			if( !(select == GachaDialogBase.SELECT.NONE) )
			{
				m_GachaTicketConfirm.Close();
				if( select == GachaDialogBase.SELECT.DECIDE )
				{
					LogManager.AddLog( LogFormat.ResultsPointId("106", m_Info.id.ToString()) );
					m_State = STATE.CONNECT_TIME;
				}
				else if( select == GachaDialogBase.SELECT.CANCEL )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
		}	break;
		case STATE.TICKET_LACK_OPEN:	//チケットが足りない画面準備
			{
				m_GachaTicketLack = GachaDialogBase.InstantiateDialogObject<GachaTicketLack>().GetComponent<GachaTicketLack>();
				// Same shortfall rule as for jewels, counted in gacha tickets.
				m_GachaTicketLack.Init( m_Root, m_PlayCostView - UserHasItemManager.GetItemNum( ItemTable.ItemID.GACHA_TICKET ) );
				m_State = STATE.TICKET_LACK;
			}
		break;
		case STATE.CONNECT_TIME:		//時間取得
			
			// The state is set to the wait state before the request, and the wait state has no
			// case, so Update idles until the callback sets PLAYCHECK.
			m_State = STATE.CONNECT_TIME_WAIT;
			new ConnectGetTime( m_ParentScene,
								delegate( ConnectBase connect, ResponseData response )
								{
									m_State = STATE.PLAYCHECK;
								});
			break;
		case STATE.PLAYCHECK:			//再生チェック
			
			//ここでもう１回チェック

			//成立する消費数か
			if( !m_Info.GetGachaPlayFlg(m_PlayCount) )
			{
				m_NextState = STATE.CONNECT_GET_COST;
				m_State = STATE.CLOSE;
			}
			else
			{
				//期間内か
				bool play_check_falud = false;
				// Unusable server time counts as out of period. When end is -1, start is not
				// checked either. For example, with start 100, end 200 and now 250, the check
				// fails.
				if( GameTimer.IsUseableServerTime() )
				{
					long now_time = GameTimer.GetNowTime();
					//無期限じゃなかったら期間内チェック
					if( m_Info.end != -1 )
					{
						if( now_time < m_Info.start || now_time > m_Info.end )
						{
							play_check_falud = true;
						}
					}
				}
				else
				{
					play_check_falud = true;
				}

				if( play_check_falud )
				{
					m_NextState = STATE.OFF_TIME_OPEN;
					m_State = STATE.CLOSE;
				}
				else
				{

					//おｋ
					if( m_Info.is_ticket )
					{
						//チケット
						if( m_PlayCost > UserHasItemManager.GetItemNum( ItemTable.ItemID.GACHA_TICKET ) )
						{
							m_NextState = STATE.TICKET_LACK_OPEN;
							m_State = STATE.CLOSE;
							// break leaves the switch at once, so CONNECT is not reached.
							break;
						}
					}
					else
					{
						//ジェム
						if( m_PlayCost > UserStatusManager.GetJewal() )
						{
							m_NextState = STATE.JWEAL_LACK_OPEN;
							m_State = STATE.CLOSE;
							break;
						}
					}
				
					m_State = STATE.CONNECT;
				}
			}
			break;
		case STATE.CONNECT:				//通信処理
			// Prize data is cleared before each request, then filled again by ParseGachaData from
			// the reply.
			GachaInfoManager.instance.PrizeClear();
			
			m_State = STATE.CONNECT_WAIT;
			// The connecting indicator is turned off first thing in the callback, on every path.
			m_ParentScene.SetActiveConnecting( true );
			new ConnectGacha(	m_ParentScene,
								m_Info.id,
								m_Info.is_ticket,
								m_PlayCount,
								delegate( ConnectBase connect, ResponseData response )
								{
									m_ParentScene.SetActiveConnecting( false );
									if( response.result )
									{
										//結果を処理する
										JsonData data = response.data.ToObject();
										// A reply that succeeds but has no usable data shows an
										// error dialog and ends the flow as cancelled.
										if( data != null && data.GetJsonType() != JsonType.None )
										{
											// When parsing fails, or the reply has no data, an Ok
											// dialog shows response.error and its callback ends
											// the flow as CANCEL.
											if( GachaInfoManager.instance.ParseGachaData( data ) )
											{
												//ステータスメニューを更新する（仕様書に モードマネージャー に記載）
												SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible();

												//回したガチャのIDを保存しておく
												int played_gacha_id = m_Info.id;
												// The gacha list is parsed again from the reply, so
												// the played gacha is looked up by its saved id, and
												// the bonus item and detail data are stored on that
												// entry.
												GachaInfoManager.instance.ParseGachaList( data, false );
												//回したガチャの情報を引く
												GachaInfoManager.Info played_gacha_info = GachaInfoManager.instance.GetInfoFromID( played_gacha_id );
												GachaInfoManager.ParseJsonNowBonusItem( data , played_gacha_info );
												if( played_gacha_info.is_detail )
												{
													GachaInfoManager.DetailInfo detail = GachaInfoManager.DetailInfo.ParseJson( data.GetField("GashaDetailData") );
													played_gacha_info.detail_info = detail;
												}
												// RobotDictionary is optional in the reply and is
												// parsed only when present.
												JsonData robot = data.GetField("RobotDictionary");
												if( robot != null )
												{
													UserHasTrailDictionaryManager.ParseJson( robot );
												}
												
												if( m_IsTutorialEnd )
												{
													AdXTracking.SendAdXEvent( "ADX_EVENT_ID",
																			  "tutorial%20clear",
																			  String.Empty,
																			  String.Empty ) ;
												}

												// BGMをフェードアウトさせる.
												SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade( 0.2f, 0.5f );
												
												m_State = STATE.END;
											}
											else
											{
												m_ParentScene.GetMenuMessageDialog().PlaySE();
												m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
																				delegate( bool isYes ) {
																					m_State = STATE.CANCEL;
																				} );
											}
										}
										else
										{
											m_ParentScene.GetMenuMessageDialog().PlaySE();
											m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
																			delegate( bool isYes ) {
																				m_State = STATE.CANCEL;
																			} );
										}
									}
									else
									{
										m_ParentScene.GetMenuMessageDialog().PlaySE();

										// This error code skips the error text and follows the
										// storage-full path through CLOSE and the cost fetch.
										if( response.error_code == "165_USER_HAS_OVER" ){
											m_NextState = STATE.CONNECT_GET_COST;
											m_State = STATE.CLOSE;
											return;
										}

										// Any other failure offers Retry, which sets CONNECT so
										// the next Update sends the request again.
										m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry,
																		delegate( bool isYes )
																		{
																			m_State = STATE.CONNECT;
																		});
									}
								} );
			break;
		case STATE.TUTORIAL_CONNECT:	//チュートリアル通信処理
			GachaInfoManager.instance.PrizeClear();
			
			m_State = STATE.CONNECT_WAIT;
			m_ParentScene.SetActiveConnecting( true );
			// Handled like CONNECT, but without parsing the list again, without bonus, detail or
			// robot data, and with retry going back to TUTORIAL_CONNECT.
			new ConnectGachaTutorial(	m_ParentScene,
										delegate( ConnectBase connect, ResponseData response )
										{
											m_ParentScene.SetActiveConnecting( false );
											if( response.result )
											{
												//結果を処理する
												JsonData data = response.data.ToObject();
												if( data != null && data.GetJsonType() != JsonType.None )
												{
													if( GachaInfoManager.instance.ParseGachaData( data ) )
													{
														//ステータスメニューを更新する（仕様書に モードマネージャー に記載）
														SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible();

														// BGMをフェードアウトさせる.
														SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade( 0.2f, 0.5f );

														m_State = STATE.END;
													}
													else
													{
														m_ParentScene.GetMenuMessageDialog().PlaySE();
														m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
																						delegate( bool isYes ) {
																							m_State = STATE.CANCEL;
																						} );
													}
												}
												else
												{
													m_ParentScene.GetMenuMessageDialog().PlaySE();
													m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Ok,
																					delegate( bool isYes ) {
																						m_State = STATE.CANCEL;
																					} );
												}
											}
											else
											{
												m_ParentScene.GetMenuMessageDialog().PlaySE();
												m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry,
																				delegate( bool isYes )
																				{
																					m_State = STATE.TUTORIAL_CONNECT;
																				});
											}
										} );
			break;
		case STATE.CONNECT_GET_COST:		//コスト取得

			m_State = STATE.CONNECT_GET_COST_WAIT;
			m_ParentScene.SetActiveConnecting( true );
			// On success the storage-full dialog opens; on failure, Retry sends the fetch again.
			new ConnectGetConsumeData(	m_ParentScene,
										delegate( ConnectBase connect, ResponseData response )
										{
											m_ParentScene.SetActiveConnecting( false );
											if( response.result )
											{
												m_State = STATE.HAVE_MAX_OPEN;
											}
											else
											{
												m_ParentScene.GetMenuMessageDialog().PlaySE();
												m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry,
																				delegate( bool isYes )
																				{
																					m_State = STATE.CONNECT_GET_COST;
																				} );
											}
										});
			break;

		case STATE.HAVE_MAX_OPEN:

			T_consume consume_data = ConsumeData.Get( ConsumeData.ID.STORAGE_ROBOT );
			m_GachaHaveMax = MissionDialogBase.InstantiateDialogObject<GachaHaveMax>().GetComponent<GachaHaveMax>();
			// The jewel amount comes from the STORAGE_ROBOT consume entry, which is parsed as an
			// int.
			m_GachaHaveMax.Init( m_Root, int.Parse( consume_data.consume_jewel ), 1 );
			m_State = STATE.HAVE_MAX;
			break;
        

        case STATE.HAVE_MAX:
			if( !(m_GachaHaveMax.select == GachaDialogBase.SELECT.NONE) )
			{
				m_GachaHaveMax.Close();
				// Only DECIDE moves on, through CLOSE, to CANCEL.
				if( m_GachaHaveMax.select == GachaDialogBase.SELECT.DECIDE )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
			break;

		case STATE.OFF_TIME_OPEN:
			m_GachaOffTime = MissionDialogBase.InstantiateDialogObject<GachaOffTime>().GetComponent<GachaOffTime>();
			m_GachaOffTime.Init( m_Root );
			m_State = STATE.OFF_TIME;
        break;

        case STATE.OFF_TIME:
			if( !(m_GachaOffTime.select == GachaDialogBase.SELECT.NONE) )
			{
				m_GachaOffTime.Close();
				if( m_GachaOffTime.select == GachaDialogBase.SELECT.DECIDE )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
			break;

        case STATE.CONNECT_ERROR:
			if( !(m_GachaConnectError.select == GachaDialogBase.SELECT.NONE) )
			{
				m_GachaConnectError.Close();
				if( m_GachaConnectError.select == GachaDialogBase.SELECT.DECIDE )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
			break;


        // Unlike the jewel shortage, DECIDE here ends as CANCEL rather than SHOP, and Escape is
        // not handled.
        case STATE.TICKET_LACK:		//チケットが足りない
			if( !(m_GachaTicketLack.select == GachaDialogBase.SELECT.NONE) )
			{
				m_GachaTicketLack.Close();
				if( m_GachaTicketLack.select == GachaDialogBase.SELECT.DECIDE )
				{
					m_NextState = STATE.CANCEL;
					m_State = STATE.CLOSE;
				}
			}
			break;
		case STATE.CLOSE:
			m_Frame++;
			// m_Frame goes up once per call and passes 25 on the 26th call, which then enters
			// m_NextState.
			if( m_Frame > 25 )
			{
				m_Frame = 0;
				m_State = m_NextState;
			}
			break;
		// Terminal states stay set and return true on every call, so the Is methods can be queried
		// afterwards.
		case STATE.END:					//終了
		case STATE.SHOP:				//ジェム屋に行く
		case STATE.CANCEL:				//キャンセル
		case STATE.GO_TOP:				//トップに戻って
			return true;
		}
		
		// Wait states, GACHA_ERROR and dialogs still without an answer all return false.
		return false;
	}
	
	/// <summary>
	/// ジェム屋に飛べ
	/// </summary>
	public bool IsShop()
	{
		return (m_State == STATE.SHOP);
	}

	/// <summary>
	/// キャンセル
	/// </summary>
	public bool IsCancel()
	{
		return (m_State == STATE.CANCEL);
	}

	/// <summary>
	/// トップに戻れ
	/// </summary>
	public bool IsGoTop()
	{
		return (m_State == STATE.GO_TOP);
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	public void Destroy()
	{
		// Each created dialog is destroyed first, then the root object and anything still parented
		// to it.
		if( m_GachaJewalConfirm != null ){ m_GachaJewalConfirm.Destroy(); }
		if( m_GachaJewalLack != null ){ m_GachaJewalLack.Destroy(); }
		if( m_GachaTicketConfirm != null ){ m_GachaTicketConfirm.Destroy(); }
		if( m_GachaTicketLack != null ){ m_GachaTicketLack.Destroy(); }
		if( m_GachaHaveMax != null ){ m_GachaHaveMax.Destroy(); }
		if( m_GachaConnectError != null ){ m_GachaConnectError.Destroy(); }

		GameObject.Destroy( m_Root );
		m_Root = null;
	}
	
	enum STATE
	{
		JWEAL_CONFIRM,		//ジェム消費して回していいか確認中
		JWEAL_LACK_OPEN,	//ジェムが足りない画面用意
		JWEAL_LACK,			//ジェムが足りない画面中
		TICKET_CONFIRM,		//チケット消費していいか確認中
		TICKET_LACK_OPEN,	//チケットが足りない画面用意
		TICKET_LACK,		//チケットが足りない画面中
		CONNECT_TIME,		//時間取得
		CONNECT_TIME_WAIT,	//時間取得通信待ち
		PLAYCHECK,			//再生できるかどうか確認する（ジェム消費ガチャで時間が経過して再生できない場合がある）
		CONNECT,			//通信開始
		TUTORIAL_CONNECT,	//通信開始
		CONNECT_WAIT,		//通信し中
		CONNECT_GET_COST,		//コスト取得中
		CONNECT_GET_COST_WAIT,	//コスト取得中
		HAVE_MAX_OPEN,			//もうこれ以上持てません用意
		HAVE_MAX,			//もうこれ以上持てません
		OFF_TIME_OPEN,		//期間外OPEN
		OFF_TIME,			//期間外
		CONNECT_ERROR,		//通信にエラーが発生した
		CLOSE,				//閉まり中
		END,				//引っ張ってきた
		
		SHOP,				//ジェム屋に行け

		CANCEL,				//キャンセルされた

		GACHA_ERROR,		//ガチャ情報がない
		GO_TOP,				//トップに戻って
	}
}
