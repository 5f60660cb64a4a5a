/*
 * Shows the player's pending friend requests as two scrolling lists, received and sent, with a
 * pair of buttons to switch between them. Init builds the background and the switch buttons and
 * fetches only the list shown first. Update then runs a phase machine: a fetch phase parses the
 * server JSON into FriendRequestData, then moves to whatever m_NextPhase holds. That is IN for a
 * fresh list, or INIT_LIST to rebuild after a reject, agree or cancel dialog. MenuListItemManager
 * calls the ViewSet/ViewClear callbacks to bind a small pool of FriendView slots, reused by data
 * index modulo the window size. Button callbacks recover the chosen data index from the collision
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using LitJson;

/// <summary>
/// Friendリストステート(リクエスト一覧)
///  ScrollMenuとMenuListItemManagerの自動ResizeとUpdateに対応
/// </summary>
internal class MenuStateFriendRequestList : MenuStateBase
{
	/// <summary>
	/// Row collision names are these prefixes with the data index appended, e.g. "ListReject3" for
	/// the reject button of row 3. TouchListBtnEndedProc strips the prefix again to get the index
	/// back, so the three button prefixes must stay distinct.
	/// </summary>
	private const string COL_FRIEND_VIEW = "Frd"; // アイコンのTCH名
	/// <summary>
	/// TouchListSwitchEndedProc tells the two switch buttons apart only by comparing the collision
	/// name against this value.
	/// </summary>
	private const string COL_SWITCH_RECEIVE = "SwtRcv";
	private const string COL_SWITCH_SEND = "SwtSnd";
	private const string COL_REJECT = "ListReject";
	private const string COL_AGREE = "ListAgree";
	private const string COL_CANCEL = "ListCancel";

	/// <summary>
	/// Phase values are cast to int for SetPhase/GetPhase. Each fetch phase ends by jumping to
	/// m_NextPhase rather than to a fixed successor.
	/// </summary>
	enum PHASE
	{
		CONNECT_GET_RECEIVE_LIST, // リクエスト受信中ユーザを取得

		CONNECT_GET_SEND_LIST, // リクエスト送信中ユーザを取得

		IN, // スクロールメニュー登場

		/// <summary>
		/// Reached after a fetch that follows an action dialog; rebuilds the current list while
		/// keeping its scroll position.
		/// </summary>
		INIT_LIST, // スクロールメニューのアイテム初期化

		UPDATE, // 全体

		DETAIL, // 詳細表示中

		/// <summary>
		/// Plays the out animation of the shown list, then fetches the other list and flips
		/// m_IsReceiveView.
		/// </summary>
		SWITCH, // 送受信切り替え

		REQUEST_REJECT, // リクエスト拒否

		REQUEST_AGREE, // リクエスト承認

		REQUEST_CANCEL, // リクエストキャンセル

		OUT, // スクロールメニュー退場

		EXIT,
	}

	// 自ユーザが擁立しているフレンド申請のデータ
	private class FriendRequestData
	{
		/// <summary>
		/// Every field keeps its default (0 or null) when its JSON key is absent, so a row can show
		/// "Lv.0" or an empty name.
		/// </summary>
		public int m_Level;
		public string m_Name;
		public int m_VsLevel;
		public int m_VsPoint;
		public int m_Win;
		public int m_Lose;
		public int m_TrailId;
		/// <summary>
		/// Unix time in seconds; the row binders subtract it from the current Unix time to build
		/// the "last play" text.
		/// </summary>
		public long m_LastLogin;

		/// <summary>
		/// Rebuilds data from the array under "FriendListData", in array order. The position of
		/// each entry in the list becomes the data index used for views, collision names and
		/// m_SelectItemIdx.
		/// </summary>
		public static void ParseFriendDataList( JsonData json, ref List<FriendRequestData> data )
		{
			JsonData friend_json = json.GetField( "FriendListData" );
			if ( friend_json == null ||
				friend_json.GetJsonType() == JsonType.None ) {
				// When the array is missing, the list is left as it was. Both fetch phases clear
				// their list before the request, so in practice it stays empty.
				return;
			}
			data.Clear();
			// Pre-sizes the list to the raw array length; skipped entries can leave it shorter
			// than that.
			data.Capacity = friend_json.Count;
			for ( int index = 0, count = friend_json.Count; index < count; index++ ) {
				JsonData user = friend_json[index];

				if ( user == null ||
					user.GetJsonType() == JsonType.None ) {
					// Null or None entries are dropped without a placeholder. Later entries shift
					// down, so data indexes are dense but may differ from JSON positions.
					continue;
				}

				JsonData field;
				FriendRequestData new_data = new FriendRequestData();

				// レベル
				field = user.GetField( "level" );
				// int.Parse throws FormatException for any text that is not a plain integer (for
				// example "1.5"), which aborts the rest of the parse.
				if ( field != null && field.ToString() != null ) {
					new_data.m_Level = int.Parse( field.ToString() );
				}

				// 名前
				field = user.GetField( "name" );
				if ( field != null && field.ToString() != null ) {
					new_data.m_Name = field.ToString();
				}

				// VSレベル
				field = user.GetField( "vs_level" );
				if ( field != null && field.ToString() != null ) {
					new_data.m_VsLevel = int.Parse( field.ToString() );
				}

				// VSポイント
				field = user.GetField( "vs_point" );
				if ( field != null && field.ToString() != null ) {
					new_data.m_VsPoint = int.Parse( field.ToString() );
				}

				// 勝数
				field = user.GetField( "win" );
				if ( field != null && field.ToString() != null ) {
					new_data.m_Win = int.Parse( field.ToString() );
				}

				// 負数
				field = user.GetField( "lose" );
				if ( field != null && field.ToString() != null ) {
					new_data.m_Lose = int.Parse( field.ToString() );
				}

				// トレイルバイク
				field = user.GetField( "robo_id" );
				if ( field != null && field.ToString() != null ) {
					// The "robo_id" value is later handed to the icon as its robot id in the
					// user-status record.
					new_data.m_TrailId = int.Parse( field.ToString() );
				}

				// 最終ログイン時間
				field = user.GetField( "login" );
				if ( field != null && field.ToString() != null ) {
					// Parsed as long because it holds Unix seconds.
					new_data.m_LastLogin = long.Parse( field.ToString() );
				}

				// Only fully parsed entries reach the list; an exception above leaves the entries
				// added so far.
				data.Add( new_data );
			}
		}
	}

	// スクロールメニュー単一のフレンドビュー管理
	private class FriendView
	{
		/// <summary>
		/// NUM is the count of real members and sizes the creation loops in the row binders.
		/// </summary>
		public enum SPRITE
		{
			// 画像要素
			BG = 0,   // 背景
			LINE,     // 線
			NUM,
		}
		/// <summary>
		/// Each TEXT value indexes TEXT_POS, TEXT_SIZE and TEXT_ANCHOR. Those three tables must
		/// keep exactly this order and hold NUM (7) entries each.
		/// </summary>
		public enum TEXT
		{
			// テキスト要素
			LEVEL = 0,      // レベル
			LAST_LOGIN,     // 最終プレイ
			USER_NAME,      // 名前
			VS_LEVEL,       // 対人レベル
			VS_POINT,       // 対人pt
			WIN_NUM,        // 勝ち数
			LOSE_NUM,       // 敗け数
			NUM,
		}
		/// <summary>
		/// Positions are local to the row's base sprite; the z of -5 places text in front of it.
		/// </summary>
		public static readonly ReadOnlyCollection<Vector3> TEXT_POS = Array.AsReadOnly( new Vector3[] {
				new Vector3( -180.0f, 68.0f, -5.0f ),  // [ LEVEL		 ]:「レベル」
				new Vector3(  266.0f, 68.0f, -5.0f ),  // [ LAST_LOGIN  ]:「最終ログイン時間」
				new Vector3( -184.0f, 30.0f, -5.0f ),  // [ USER_NAME	 ]:「ユーザー名」
				new Vector3(  -46.0f,-12.0f, -5.0f ),  // [ VS_LEVEL	 ]:「対人レベル」
				new Vector3(  180.0f,-12.0f, -5.0f ),  // [ VS_POINT	 ]:「対人ポイント」
				new Vector3(    0.0f,-52.0f, -5.0f ),  // [ WIN_NUM	 ]:「勝利数」
				new Vector3(  140.0f,-52.0f, -5.0f ),  // [ LOSE_NUM	 ]:「敗北数」
		} );
		public static readonly ReadOnlyCollection<float> TEXT_SIZE = Array.AsReadOnly( new float[] {
			10.0f,  // [ LEVEL		 ]:「レベル」
			10.0f,  // [ LAST_LOGIN  ]:「最終ログイン時間」
			10.0f,  // [ USER_NAME	 ]:「ユーザー名」
			10.0f,  // [ VS_LEVEL	 ]:「対人レベル」
			10.0f,  // [ VS_POINT	 ]:「対人ポイント」
			10.0f,  // [ WIN_NUM	 ]:「勝利数」
			10.0f,  // [ LOSE_NUM	 ]:「敗北数」
		} );
		public static readonly ReadOnlyCollection<TextAnchor> TEXT_ANCHOR = Array.AsReadOnly( new TextAnchor[] {
			TextAnchor.MiddleLeft,   // [ LEVEL		   ]:「レベル」
			TextAnchor.MiddleRight,  // [ LAST_LOGIN     ]:「最終ログイン時間」
			TextAnchor.MiddleLeft,   // [ USER_NAME	   ]:「ユーザー名」
			TextAnchor.MiddleCenter, // [ VS_LEVEL	   ]:「対人レベル」
			TextAnchor.MiddleCenter, // [ VS_POINT	   ]:「対人ポイント」
			TextAnchor.MiddleCenter, // [ WIN_NUM	   ]:「勝利数」
			TextAnchor.MiddleCenter, // [ LOSE_NUM	   ]:「敗北数」
		} );
		/// <summary>
		/// Received rows create both entries. Sent rows create only CANCEL, which there acts as the
		/// cancel-request button. In received rows CANCEL is the reject button.
		/// </summary>
		public enum TOUCH_SPRITE
		{
			CANCEL = 0, // 却下ボタン
			AGREE, // 承認ボタン

			NUM,
		}
		public const string COL_NAME = "ScrBnsCol";// スクロールメニュー

		/// <summary>
		/// Root of one pooled row. FriendView.Destroy keeps it, so it survives clears and is only
		/// repositioned and renamed on the next bind.
		/// </summary>
		public GameObject m_RootObj;
		/// <summary>
		/// MenuSprite component on m_RootObj that ReceiveViewSet turns into the "new" marker.
		/// Destroy only hides it.
		/// </summary>
		public MenuSprite m_RootSprite;
		public MenuSprite m_BaseSprite;
		public MenuCharacter m_TrailIcon;
		/// <summary>
		/// Keyed by button type. The UPDATE phase walks its values to move or cancel each button
		/// collision.
		/// </summary>
		public Dictionary<TOUCH_SPRITE, MenuSprite> m_TchSprite;
		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;
		public Dictionary<TEXT, MenuText> m_CmnText;

		/// <summary>
		/// Resets a pool slot rather than freeing it whole. The base sprite's GameObject goes,
		/// taking the buttons, common sprites and texts parented under it. The dictionaries are
		/// nulled so the next ViewSet call recreates them. m_RootObj and m_TrailIcon stay alive.
		/// </summary>
		public void Destroy()
		{
			if ( m_RootSprite != null ) {
				m_RootSprite.SetRenderEnable( false );
			}
			if ( m_BaseSprite != null ) {
				UnityEngine.Object.Destroy( m_BaseSprite.gameObject );
				m_BaseSprite = null;
			}
			if ( m_TchSprite != null ) {
				foreach ( MenuSprite val in m_TchSprite.Values ) {
					if ( val == null ) {
						continue;
					}
					// The button's touch collision is unregistered before the sprite goes, so no
					// entry under that name outlives it.
					if ( val.IsCreatedCollision() ) {
						val.RemoveCollision();
					}
					UnityEngine.Object.Destroy( val );
				}
				m_TchSprite.Clear();
				m_TchSprite = null;
			}
			if ( m_CmnSprite != null ) {
				foreach ( MenuSprite val in m_CmnSprite.Values ) {
					UnityEngine.Object.Destroy( val );
				}
				m_CmnSprite.Clear();
				m_CmnSprite = null;
			}
			if ( m_CmnText != null ) {
				// Texts are not destroyed one by one; they are children of the base sprite's
				// GameObject destroyed above.
				m_CmnText.Clear();
				m_CmnText = null;
			}
		}
	}

	// スクロール背景
	private GameObject m_RootObj;
	private MenuSprite m_BgSprite;

	// フレンド一覧 - 受信
	private bool m_IsReceiveView; // true=受信リクエスト画面 false=送信リクエスト画面
	private MenuListItemManager m_ReceiveListItemManager; // スクロールメニュー管理
	/// <summary>
	/// Pool of row views. It is sized once from the view height and is shorter than the data when
	/// there are many requests; a data index maps to slot index mod window.
	/// </summary>
	private List<FriendView> m_ReceiveViewList;

	// フレンド一覧 - 送信
	private MenuListItemManager m_SendListItemManager; // スクロールメニュー管理
	private List<FriendView> m_SendViewList;

	// スクロールメニューオフセット
	private readonly Vector2 SCROLL_OFFSET = new Vector2( 0.0f, -75.0f );
	// スクロールビューXY
	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2( 639.0f, 790.0f );
	// 一つ当たりの高さ
	private const float FRIEND_VIEW_HEIGHT = 200.0f;

	// リクエスト一覧 - 受信
	private List<FriendRequestData> m_ReceiveDataList;

	// リクエスト一覧 - 送信
	private List<FriendRequestData> m_SendDataList;

	// 参照しているデータ番号
	private int m_SelectItemIdx;

	// スクロール
	private bool m_TouchScrollNow;
	private float m_TouchScrollStartPos;

	/// <summary>
	/// Phase entered when a fetch succeeds: IN on entry and after switching, INIT_LIST after an
	/// action dialog.
	/// </summary>
	private PHASE m_NextPhase;
	private MenuSceneMain.MenuState m_BackState; // 戻るボタン時の遷移先

	// 送受信リスト切り替えボタン
	private MenuSprite m_ListSwitchReceive;
	private MenuSprite m_ListSwitchSend;

	// リクエスト拒否フロー
	FriendList.RequestRejectFlow m_RequestRejectFlow;

	// リクエスト承諾フロー
	FriendList.RequestAgreeFlow m_RequestAgreeFlow;

	// リクエストキャンセルフロー
	FriendList.RequestCancelFlow m_RequestCancelFlow;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="parent">親クラス</param>
	public MenuStateFriendRequestList( MenuSceneMain parent ) : base( parent )
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(
	)
	{
		// Holds the background, the switch buttons and the action dialogs, so Destroy can remove
		// them with one call.
		m_RootObj = new GameObject( "FriendList_Root" );
		m_ReceiveDataList = new List<FriendRequestData>();
		m_SendDataList = new List<FriendRequestData>();

		// 戻るボタン時の遷移先
		if ( m_ParentScene.ContainsTakeStateParam( "BackState" ) ) {
			// The parameter must be a MenuState member name; Enum.Parse throws ArgumentException
			// otherwise.
			m_BackState = ( MenuSceneMain.MenuState )Enum.Parse( typeof( MenuSceneMain.MenuState ), m_ParentScene.GetTakeStateParam( "BackState" ) );
		} else {
			m_BackState = MenuSceneMain.MenuState.FriendTop;
		}

		// リクエスト受信と送信のどちらを最初に参照するか
		if ( m_ParentScene.ContainsTakeStateParam( "ViewSendRequest" ) ) {
			// Only the presence of the key matters; its value is not read.
			m_IsReceiveView = false; // 送信リストから表示
		} else {
			m_IsReceiveView = true; // 受信リストから表示
		}
		m_ParentScene.SetReturnObjRenderEnable( true ); // 戻るボタン表示

		// ボタン無効化
		m_ParentScene.SetButtonEnable( false );

		// 画面固有初期化
		SoundPlayer.PlayBGM( Sound.BGM.BGM_013, true );  // フレンド一覧画面はBGM_013。

		// サークルメニューを表示する
		CircleMenu.Instance.SetVisible( true );
		CircleMenu.Instance.SetEnable( true );

		// ステータス画面
		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		StatusMenu.Instance.SetTitleID( StatusMenu.TITLE_ID.FRIEND_REQUEST_LIST );

		// 背景
		m_BgSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BgSprite.transform.parent = m_RootObj.transform;
		m_BgSprite.transform.localPosition = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, 0.0f );
		m_BgSprite.SetPlayAtStart( false );
		m_BgSprite.ChangeAnime( "ssa/Menu/PVP/assets/ranking_bace_anime_1_ssa", 1 );
		m_BgSprite.SetLayer( LayerMask.NameToLayer( "BG" ) ); // BGカメラ固定

		// 送受信切替ボタン
		m_ListSwitchReceive = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_ListSwitchReceive.name = "ListSwitch_Receive";
		m_ListSwitchReceive.transform.parent = m_RootObj.transform;
		m_ListSwitchReceive.transform.localPosition = new Vector3( -70.0f, 354.0f, -10.0f );
		m_ListSwitchReceive.SetPlayAtStart( false );
		m_ListSwitchReceive.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_pilot_ssa", 1 ); // 受信
		// Frame 13 is the end of the 10–13 "grow" range and marks the selected button; 9 is the
		// resting frame. The list shown first starts highlighted.
		m_ListSwitchReceive.Stop( m_IsReceiveView ? 13 : 9 );
		// Collision names here are the fixed switch constants, which TouchListSwitchEndedProc
		// compares against.
		m_ListSwitchReceive.CreateCollision( COL_SWITCH_RECEIVE );
		m_ListSwitchReceive.m_TouchBeganProc = TouchListSwitchBeganProc;
		m_ListSwitchReceive.m_TouchEndedProc = TouchListSwitchEndedProc;

		m_ListSwitchSend = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_ListSwitchSend.name = "ListSwitch_Send";
		m_ListSwitchSend.transform.parent = m_RootObj.transform;
		m_ListSwitchSend.transform.localPosition = new Vector3( 70.0f, 354.0f, -10.0f );
		m_ListSwitchSend.SetPlayAtStart( false );
		m_ListSwitchSend.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_TK_ssa", 1 ); // 送信
		m_ListSwitchSend.Stop( !m_IsReceiveView ? 13 : 9 );
		m_ListSwitchSend.CreateCollision( COL_SWITCH_SEND );
		m_ListSwitchSend.m_TouchBeganProc = TouchListSwitchBeganProc;
		m_ListSwitchSend.m_TouchEndedProc = TouchListSwitchEndedProc;

		// 初期化終了
		m_NextPhase = PHASE.IN;

		// 初期表示リスト受信か送信のみ取得している
		SetPhase( m_IsReceiveView ? ( int )PHASE.CONNECT_GET_RECEIVE_LIST : ( int )PHASE.CONNECT_GET_SEND_LIST );
	}

	/// <summary>
	/// 削除
	/// </summary>
	public override void Destroy()
	{
		if ( m_RootObj != null ) {
			UnityEngine.Object.Destroy( m_RootObj );
			m_RootObj = null;
		}

		// 受信リスト
		if ( m_ReceiveListItemManager != null ) {
			m_ReceiveListItemManager.Destroy();
			m_ReceiveListItemManager = null;
		}
		if ( m_ReceiveViewList != null ) {
			foreach ( FriendView val in m_ReceiveViewList ) {
				val.Destroy();
			}
			m_ReceiveViewList.Clear();
			m_ReceiveViewList = null;
		}

		// 送信リスト
		if ( m_SendListItemManager != null ) {
			m_SendListItemManager.Destroy();
			m_SendListItemManager = null;
		}
		if ( m_SendViewList != null ) {
			foreach ( FriendView val in m_SendViewList ) {
				val.Destroy();
			}
			m_SendViewList.Clear();
			m_SendViewList = null;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		switch ( ( PHASE )GetPhase() ) {
		case PHASE.CONNECT_GET_RECEIVE_LIST:
			// IsInitPhase gates the request so it is sent once per entry into the phase.
			if ( IsInitPhase() ) {
				// Cleared before the request so a response without "FriendListData" leaves an
				// empty list instead of stale rows.
				m_ReceiveDataList.Clear();
				SetBtnEnable( false );

				// DL中をON
				m_ParentScene.SetActiveConnecting( true );

				// The callback runs when the response arrives. It reads m_NextPhase at that
				// moment, so whatever phase set that field decides what follows.
				new ConnectGetFriendRequestReceive( m_ParentScene, delegate( ConnectBase connect, ResponseData response )
				{
					// DL中をOFF
					m_ParentScene.SetActiveConnecting( false );

					if ( response.result == true ) {
						JsonData json = JsonDataExtensions.ToObject( response.data );
						// A result of true with empty or invalid JSON still continues to
						// m_NextPhase with an empty list.
						if ( json != null && json.GetJsonType() != JsonType.None ) {
							FriendRequestData.ParseFriendDataList( json, ref m_ReceiveDataList );
						}

						SetPhase( ( int )m_NextPhase ); // 指定   ⇒   スクロールビュー初期化
					} else {
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(
							response.error, // EXCEPTION_MSG_CONECT_FAILED
							MenuMessageDialog.Type.Ok,
							delegate( bool isYes )
							{
								// Re-entering the same phase resends the request; m_NextPhase is
								// untouched, so the retry still leads to the intended phase.
								SetPhase( ( int )( PHASE.CONNECT_GET_RECEIVE_LIST ) ); // 通信再度最初から
							}
						);
					}
				}
				);
			}
			break;

		case PHASE.CONNECT_GET_SEND_LIST:
			if ( IsInitPhase() ) {
				m_SendDataList.Clear();
				SetBtnEnable( false );

				// DL中をON
				m_ParentScene.SetActiveConnecting( true );

				new ConnectGetFriendRequestSend( m_ParentScene, delegate( ConnectBase connect, ResponseData response )
				{
					// DL中をOFF
					m_ParentScene.SetActiveConnecting( false );

					if ( response.result == true ) {
						JsonData json = JsonDataExtensions.ToObject( response.data );
						if ( json != null && json.GetJsonType() != JsonType.None ) {
							FriendRequestData.ParseFriendDataList( json, ref m_SendDataList );
						}

						SetPhase( ( int )m_NextPhase ); // 指定   ⇒   スクロールビュー初期化
					} else {
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(
							response.error, // EXCEPTION_MSG_CONECT_FAILED
							MenuMessageDialog.Type.Ok,
							delegate( bool isYes )
							{
								SetPhase( ( int )PHASE.CONNECT_GET_SEND_LIST ); // 通信再度最初から
							}
						);
					}
				}
				);
			}
			break;

		case PHASE.IN:
			if ( IsInitPhase() ) {

				// 初期化
				if ( ( m_IsReceiveView == true && m_ReceiveDataList != null && m_ReceiveDataList.Count > 0 ) ||
					( m_IsReceiveView == false && m_SendDataList != null && m_SendDataList.Count > 0 ) ) {

					// reset_scroll true starts the list at the top even when a manager already
					// exists from an earlier visit.
					CreateFriendList( true );

					if ( m_IsReceiveView == true ) {
						// Re-activates the scroll object, which SWITCH deactivates when leaving
						// this list.
						m_ReceiveListItemManager.GetMenuScroll().gameObject.SetActive( true );
						ListItemIn(
							m_ReceiveListItemManager.GetItemRoot(),	// GameObject
							0,										// 並び順
							DIR.LEFT,								// 方向
							0.014f,									//  1ｱｲﾃﾑの登場時間
							false,									// ｽｸﾛｰﾙ同期をとる
							false,                                  // 非同期アニメ
							-1.0f );									//  1ｱｲﾃﾑの待機時間
					} else {
						m_SendListItemManager.GetMenuScroll().gameObject.SetActive( true );
						ListItemIn(
							m_SendListItemManager.GetItemRoot(),	// GameObject
							0,										// 並び順
							DIR.LEFT,								// 方向
							0.014f,									//  1ｱｲﾃﾑの登場時間
							false,									// ｽｸﾛｰﾙ同期をとる
							false,                                  // 非同期アニメ
							-1.0f );									//  1ｱｲﾃﾑの待機時間
					}
				}
			}

			// 開始演出時間経過
			if ( GetPhaseSec() > StateChangeSec ) {
				SetPhase( ( int )PHASE.UPDATE );
			}
			break;

		case PHASE.INIT_LIST:
			if ( IsInitPhase() ) {
				// An emptied list with an existing manager is resized to zero so its old views are
				// cleared.
				if ( ( m_IsReceiveView == true && m_ReceiveDataList != null && ( m_ReceiveDataList.Count > 0 || m_ReceiveListItemManager != null ) ) ||
					( m_IsReceiveView == false && m_SendDataList != null && ( m_SendDataList.Count > 0 || m_SendListItemManager != null ) ) ) {

					// Rebuilds without resetting scroll, so after an action the list stays at a
					// proportional position (see CreateFriendList).
					CreateFriendList();
				}

				// 主にフレンド申請キャンセル/拒否/承諾後に初期化
				SetPhase( ( int )PHASE.UPDATE );
			}
			break;

		case PHASE.UPDATE:
			if ( IsInitPhase() ) {
				// Re-enables input once per entry into UPDATE, after loading, switching, detail
				// view or an action.
				SetBtnEnable( true );
			}

			// Each frame the scroll offset is pushed into every visible collision so touch areas
			// follow the scrolled rows.
			if ( m_IsReceiveView == true ) {
				//---------------------------------------------
				//  スクロールとあたり判定を同期
				//	タイルとタイトルバーは共通ステータスバーで対応
				//---------------------------------------------
				if ( m_ReceiveListItemManager == null ) {
					break;
				}

				// スクロール更新
				m_ReceiveListItemManager.UpdateScroll();

				// Yスクロール
				Vector2 pos = new Vector2( 0.0f, -m_ReceiveListItemManager.GetMenuScroll().GetScrollOffset() );
                TouchCollisionManager tcm = TouchCollisionManager.Instance;
				// A drag cancels a pending button press. With a start offset of 100 and a current
				// offset of 135, |100 + (-135)| = 35 ≥ 30, so every row collision is set to None
				// instead of being moved.
				bool use_cancel_touch = ( m_TouchScrollNow && Math.Abs( m_TouchScrollStartPos + pos.y ) >= 30.0f );
				foreach ( FriendView item in m_ReceiveViewList ) {
                    // フレンド詳細
                    if ( item.m_TrailIcon != null ) {
                        string col_name = item.m_TrailIcon.GetCollisionName();
                        if ( col_name != null ) {
                            if ( use_cancel_touch == false ) {
                                // The offset is divided by the icon's local Y scale; with scale
                                // 0.8 a pos.y of -100 becomes -125.
                                float ofs_pos_y = pos.y * ( 1.0f / item.m_TrailIcon.transform.localScale.y );
                                tcm.SetPosition( col_name, new Vector2( pos.x, ofs_pos_y ) );
                            } else {
                                tcm.GetCollisionInfo( col_name ).state = TouchScreen.TouchState.None;
                            }
                        }
                    }

					// 自作タッチスプライト
					if ( item.m_TchSprite == null ) {
						continue;
					}
					foreach ( MenuSprite sprite in item.m_TchSprite.Values ) {
						if ( sprite.IsCreatedCollision() == false ) {
							continue;
						}
						string col_name = sprite.GetCollisionName();
						if ( col_name != null ) {
							if ( use_cancel_touch == false ) {
								// Row buttons are scaled 0.8, so their offset is stretched the
								// same way as above.
								float ofs_pos_y = pos.y * ( 1.0f / sprite.transform.localScale.y );
                                tcm.SetPosition( col_name, new Vector2( pos.x, ofs_pos_y ) );
							} else {
								tcm.GetCollisionInfo( col_name ).state = TouchScreen.TouchState.None;
							}
						}
					}
				}
			} else {
				//---------------------------------------------
				//  スクロールとあたり判定を同期
				//	タイルとタイトルバーは共通ステータスバーで対応
				//---------------------------------------------
				if ( m_SendListItemManager == null ) {
					// The sent list mirrors the received-list branch above, using the sent manager
					// and pool.
					break;
				}

				// スクロール更新
				m_SendListItemManager.UpdateScroll();

				// Yスクロール
				Vector2 pos = new Vector2( 0.0f, -m_SendListItemManager.GetMenuScroll().GetScrollOffset() );
				TouchCollisionManager tcm = TouchCollisionManager.Instance;
				bool use_cancel_touch = ( m_TouchScrollNow && Math.Abs( m_TouchScrollStartPos + pos.y ) >= 30.0f );
				foreach ( FriendView item in m_SendViewList ) {
					// フレンド詳細
					if ( item.m_TrailIcon != null ) {
						string col_name = item.m_TrailIcon.GetCollisionName();
						if ( col_name != null ) {
							if ( use_cancel_touch == false ) {
								float ofs_pos_y = pos.y * ( 1.0f / item.m_TrailIcon.transform.localScale.y );
								tcm.SetPosition( col_name, new Vector2( pos.x, ofs_pos_y ) );
							} else {
								tcm.GetCollisionInfo( col_name ).state = TouchScreen.TouchState.None;
							}
						}
					}

					// 自作タッチスプライト
					if ( item.m_TchSprite == null ) {
						continue;
					}
					foreach ( MenuSprite sprite in item.m_TchSprite.Values ) {
						if ( sprite.IsCreatedCollision() == false ) {
							continue;
						}
						string col_name = sprite.GetCollisionName();
						if ( col_name != null ) {
							if ( use_cancel_touch == false ) {
								float ofs_pos_y = pos.y * ( 1.0f / sprite.transform.localScale.y );
								tcm.SetPosition( col_name, new Vector2( pos.x, ofs_pos_y ) );
							} else {
								tcm.GetCollisionInfo( col_name ).state = TouchScreen.TouchState.None;
							}
						}
					}
				}
			}


			// 詳細表示中
			if ( GetDetailNow( true ) == true ) {
				SetBtnEnable( false );
				SetDetailEnable( false, false );
				SetPhase( ( int )PHASE.DETAIL );
			}
			break;

		case PHASE.DETAIL:
			// When no icon shows detail any more, input and detail taps are restored and the list
			// runs again.
			if ( GetDetailNow( true ) == false ) {
				SetBtnEnable( true );
				SetDetailEnable( true, false );
				SetPhase( ( int )PHASE.UPDATE );
			}
			break;

		case PHASE.SWITCH:
			// Only the shown list animates out; a list that was never built has no manager and is
			// skipped.
			if ( IsInitPhase() ) {
				if ( m_IsReceiveView == true ) { // 受信リスト(⇒送信リスト)
					if ( m_ReceiveListItemManager != null ) {
						ListItemOut(
							m_ReceiveListItemManager.GetItemRoot(), // GameObject
							0,                                      // 並び順
							DIR.LEFT,                               // 方向
							0.013f,                                 //  1ｱｲﾃﾑの退場時間
							false,                                  // ｽｸﾛｰﾙ同期をとる
							false,                                  // 非同期アニメ
							false,                                  // 内側からアウトかどうか
							-1.0f );                                  //  1ｱｲﾃﾑの待機時間
					}
				} else {                                    // 送信リスト(⇒受信リスト)
					if ( m_SendListItemManager != null ) {
						ListItemOut(
							m_SendListItemManager.GetItemRoot(), // GameObject
							0,                                   // 並び順
							DIR.LEFT,                            // 方向
							0.013f,                              //  1ｱｲﾃﾑの退場時間
							false,                               // ｽｸﾛｰﾙ同期をとる
							false,                               // 非同期アニメ
							false,                               // 内側からアウトかどうか
							-1.0f );								 //  1ｱｲﾃﾑの待機時間
					}
				}
			}

			// After 0.175 s the out animation is assumed done. The old list's scroll is hidden,
			// the other list is fetched, and the flag flips so IN builds the newly chosen list.
			if ( GetPhaseSec() > 0.175f ) {
				if ( m_IsReceiveView == true ) {
					if ( m_ReceiveListItemManager != null ) {
						m_ReceiveListItemManager.GetMenuScroll().gameObject.SetActive( false );
					}
					SetPhase( ( int )PHASE.CONNECT_GET_SEND_LIST );
				} else {
					if ( m_SendListItemManager != null ) {
						m_SendListItemManager.GetMenuScroll().gameObject.SetActive( false );
					}
					SetPhase( ( int )PHASE.CONNECT_GET_RECEIVE_LIST );
				}
				m_NextPhase = PHASE.IN;

				// 状態反転
				m_IsReceiveView = !m_IsReceiveView;
			}
			break;

		case PHASE.REQUEST_REJECT:
			if ( IsInitPhase() ) {
				SetBtnEnable( false );

				// m_SelectItemIdx was parsed from the tapped collision name and indexes the
				// received data. Reject and agree exist only on received rows.
				FriendRequestData select_data = m_ReceiveDataList[ m_SelectItemIdx ];

				// The dialog flow is created once; its Update runs in the same frame as creation.
				if ( m_RequestRejectFlow == null ) {
					m_RequestRejectFlow = new FriendList.RequestRejectFlow( m_RootObj );
					m_RequestRejectFlow.Init( string.Empty, select_data.m_Name );
					// 処理を呼び出している元の描画予定地点より手前に描画されないように位置調整
					m_RequestRejectFlow.SetPosition( new Vector3( 0.0f, 0.0f, -600.0f ) );
				}
			}

			// When the flow reports done, the received list is refetched and then rebuilt in
			// INIT_LIST with its scroll kept. The flow object is freed and its field nulled so the
			// next tap creates a fresh one.
			if ( m_RequestRejectFlow.Update() == true ) {
				SetBtnEnable( true );
				m_NextPhase = PHASE.INIT_LIST;
				SetPhase( ( int )PHASE.CONNECT_GET_RECEIVE_LIST );
				m_RequestRejectFlow.Destroy();
				m_RequestRejectFlow = null;
			}
			break;

		case PHASE.REQUEST_AGREE:
			if ( IsInitPhase() ) {
				SetBtnEnable( false );

				FriendRequestData select_data = m_ReceiveDataList[ m_SelectItemIdx ];

				if ( m_RequestAgreeFlow == null ) {
					m_RequestAgreeFlow = new FriendList.RequestAgreeFlow( m_RootObj );
					m_RequestAgreeFlow.Init( string.Empty, select_data.m_Name );
					// 処理を呼び出している元の描画予定地点より手前に描画されないように位置調整
					m_RequestAgreeFlow.SetPosition( new Vector3( 0.0f, 0.0f, -600.0f ) );
				}
			}

			if ( m_RequestAgreeFlow.Update() == true ) {
				SetBtnEnable( true );
				m_NextPhase = PHASE.INIT_LIST;
				SetPhase( ( int )PHASE.CONNECT_GET_RECEIVE_LIST );
				m_RequestAgreeFlow.Destroy();
				m_RequestAgreeFlow = null;
			}
			break;

		case PHASE.REQUEST_CANCEL:
			if ( IsInitPhase() ) {
				SetBtnEnable( false );

				// Cancel buttons exist only on sent rows, so the index points into the sent data.
				FriendRequestData select_data = m_SendDataList[ m_SelectItemIdx ];

				if ( m_RequestCancelFlow == null ) {
					m_RequestCancelFlow = new FriendList.RequestCancelFlow( m_RootObj );
					m_RequestCancelFlow.Init(
						string.Empty,
						select_data.m_Name );
					// 処理を呼び出している元の描画予定地点より手前に描画されないように位置調整
					m_RequestCancelFlow.SetPosition(
						new Vector3( 0.0f, 0.0f, -600.0f ) );
				}
			}

			if ( m_RequestCancelFlow.Update() == true ) {
				SetBtnEnable( true );
				m_NextPhase = PHASE.INIT_LIST;
				// After a cancel, the sent list is refetched and rebuilt the same way.
				SetPhase( ( int )PHASE.CONNECT_GET_SEND_LIST );
				m_RequestCancelFlow.Destroy();
				m_RequestCancelFlow = null;
			}
			break;

		case PHASE.OUT:
			// 終了演出時間経過
			if ( GetPhaseSec() > StateChangeSec ) {
				SetPhase( ( int )PHASE.EXIT );
			}
			break;

		case PHASE.EXIT:
			if ( IsInitPhase() ) {
				// SetFinishState is called once, gated by IsInitPhase.
				SetFinishState( true );
			}
			break;
		}
	}

	// 終了演出開始
	public override void StateOut()
	{
		// Plays the out animation of whichever list is shown; with no manager the state still
		// moves to OUT.
		if ( m_IsReceiveView == true ) {
			if ( m_ReceiveListItemManager != null ) {
				ListItemOut(
					m_ReceiveListItemManager.GetItemRoot(), // GameObject
					0,                                      // 並び順
					DIR.LEFT,                               // 方向
					0.013f,                                 //  1ｱｲﾃﾑの退場時間
					false,                                  // ｽｸﾛｰﾙ同期をとる
					false,                                  // 非同期アニメ
					false,                                  // 内側からアウトかどうか
					-1.0f );                                  //  1ｱｲﾃﾑの待機時間
			}
		} else {                                    // 送信リスト(⇒受信リスト)
			if ( m_SendListItemManager != null ) {
				ListItemOut(
					m_SendListItemManager.GetItemRoot(), // GameObject
					0,                                   // 並び順
					DIR.LEFT,                            // 方向
					0.013f,                              //  1ｱｲﾃﾑの退場時間
					false,                               // ｽｸﾛｰﾙ同期をとる
					false,                               // 非同期アニメ
					false,                               // 内側からアウトかどうか
					-1.0f );								 //  1ｱｲﾃﾑの待機時間
			}
		}

		SetPhase( ( int )PHASE.OUT );
	}

	/// <summary>
	/// 戻るボタンでの遷移
	/// </summary>
	public override void ProcReturnBtn()
	{
		// The target state is requested first, then the list animates out.
		ReqChangeState( m_BackState );
		StateOut();
	}

	/// <summary>
	/// ボタンの有効化/無効化
	/// </summary>
	/// <param name="enable"></param>
	public void SetBtnEnable( bool enable )
	{
		// Scene buttons and the circle menu are always toggled together.
		m_ParentScene.SetButtonEnable( enable );
		CircleMenu.Instance.SetEnable( enable );
	}

	/// <summary>
	/// 詳細表示中かどうか
	/// </summary>
	/// <param name="fade_is_detail">フェードをかけていたら詳細要素にする</param>
	/// <returns>true=詳細表示中</returns>
	private bool GetDetailNow( bool fade_is_detail )
	{
		// Checks only the shown list. It returns true when any row's icon reports an open detail
		// view or detail dialog; fade_is_detail is passed through to IsDetailView.
		if ( m_IsReceiveView == true ) {
			if ( m_ReceiveViewList == null || m_ReceiveViewList.Count <= 0 ) {
				return false;
			}
			for ( int index = 0; index < m_ReceiveViewList.Count; index++ ) {
				if ( m_ReceiveViewList[ index ].m_TrailIcon == null ) {
					continue;
				}
				if ( m_ReceiveViewList[ index ].m_TrailIcon.IsDetailView( fade_is_detail ) == true ||
					m_ReceiveViewList[ index ].m_TrailIcon.IsDetailDialogView() == true ) {
					return true;
				}
			}
		} else { // 送信
			if ( m_SendViewList == null || m_SendViewList.Count <= 0 ) {
				return false;
			}
			for ( int index = 0; index < m_SendViewList.Count; index++ ) {
				if ( m_SendViewList[ index ].m_TrailIcon == null ) {
					continue;
				}
				if ( m_SendViewList[ index ].m_TrailIcon.IsDetailView( fade_is_detail ) == true ||
					m_SendViewList[ index ].m_TrailIcon.IsDetailDialogView() == true ) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 詳細表示の有効化/無効化
	/// </summary>
	private void SetDetailEnable( bool enable, bool select_list = false, bool receive_list = true )
	{
		// With select_list false, which is how this file calls it, the shown list is used;
		// otherwise receive_list chooses the list. Icons whose detail view or dialog is open are
		// skipped, so the open one is not switched off under itself.
		if ( select_list == true ? receive_list : m_IsReceiveView ) {
			if ( m_ReceiveViewList == null || m_ReceiveViewList.Count <= 0 ) {
				return;
			}
			for ( int index = 0; index < m_ReceiveViewList.Count; index++ ) {
				if ( m_ReceiveViewList[ index ].m_TrailIcon == null ) {
					continue;
				}
				if ( m_ReceiveViewList[ index ].m_TrailIcon.IsDetailView( true ) == false &&
					m_ReceiveViewList[ index ].m_TrailIcon.IsDetailDialogView() == false ) {
					m_ReceiveViewList[ index ].m_TrailIcon.Detail = ( enable );
				}
			}
		} else { // 送信
			if ( m_SendViewList == null || m_SendViewList.Count <= 0 ) {
				return;
			}
			for ( int index = 0; index < m_SendViewList.Count; index++ ) {
				if ( m_SendViewList[ index ].m_TrailIcon == null ) {
					continue;
				}
				if ( m_SendViewList[ index ].m_TrailIcon.IsDetailView( true ) == false &&
					m_SendViewList[ index ].m_TrailIcon.IsDetailDialogView() == false ) {
					m_SendViewList[ index ].m_TrailIcon.Detail = ( enable );
				}
			}
		}
	}

	//=======================================================================================
	//     送受信切り替え
	//=======================================================================================
	/// <summary>
	/// 送受信切り替えボタンタッチ開始時コールバック
	/// </summary>
	/// <param name="sprite">タッチしていたスプライト</param>
	private void TouchListSwitchBeganProc( MenuSpriteBase sprite )
	{
		// スクロール中なら
		if ( GetPhase() != ( int )PHASE.UPDATE ) {
			return;
		}

		MenuSprite select = ( MenuSprite )sprite;
		// Frames 10 up to but not including 14 are the grown state; the same test is repeated
		// wherever a button's state is needed.
		bool active = ( select.GetFrame() >= 10.0f && select.GetFrame() < 14.0f );
		SetListSwitchAnim( select, true, active );
	}

	/// <summary>
	/// 送受信切り替えボタンタッチ終了時コールバック
	/// </summary>
	/// <param name="sprite">タッチしていたスプライト</param>
	/// <param name="state">タッチステート</param>
	private void TouchListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		MenuSprite select = ( MenuSprite )sprite;
		bool active = ( select.GetFrame() >= 10.0f && select.GetFrame() < 14.0f );

		// 自身を表すCollisionかどうか
		bool is_receive = ( sprite.GetCollisionName() == COL_SWITCH_RECEIVE );

		if ( state == TouchScreen.TouchState.Ended ) {
			// Only a tap on the other list's button switches. Tapping the button of the list
			// already shown does nothing on release.
			if ( GetPhase() == ( int )PHASE.UPDATE && is_receive != m_IsReceiveView ) {
				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
				SetPhase( ( int )PHASE.SWITCH );

				// スイッチのアニメーション遷移
				{
					// 選択した
					SetListSwitchAnim( select, true, active );

					// 未選択
					MenuSprite not_select_switch = ( m_IsReceiveView ? m_ListSwitchReceive : m_ListSwitchSend );
					bool not_select_active = ( not_select_switch.GetFrame() >= 10.0f && not_select_switch.GetFrame() < 14.0f );
					SetListSwitchAnim( not_select_switch, false, not_select_active );
				}
			}
		} else {
			// A touch that ends any other way reverts the pressed button unless it belongs to the
			// shown list, which stays highlighted.
			if ( is_receive != m_IsReceiveView ) {
				SetListSwitchAnim( select, false, active );
			}
		}
	}

	// 送受信リスト切り替えボタンアニメ設定
	private void SetListSwitchAnim( MenuSprite sprite, bool to_active, bool now_active )
	{
		// Four cases: to active and already active, nothing; to active from rest, grow (10–13); to
		// rest from active, shrink (14–19); to rest from rest, hold frame 9.
		if ( to_active ) {
            if ( !now_active ) {
				sprite.Play( 10, 13, false );
            }
        } else {
            if ( now_active ) {
				sprite.Play( 14, 19, false );
            } else {
				sprite.Stop( 9 );
            }
        }
    }

	//=======================================================================================
	//     各アイテム生成
	//=======================================================================================
	/// <summary>
	/// フレンドリスト生成
	/// </summary>
	private void CreateFriendList( bool reset_scroll = false )
	{
		// カレントスクロールオフセットを取得してみて、色々計算
		float current_scroll_offset = 0.0f;
		// The count and manager come from the shown list; the pool branch below also picks by the
		// flag.
		int list_item_num = ( m_IsReceiveView ? m_ReceiveDataList.Count : m_SendDataList.Count );
		MenuListItemManager list_item_manager = ( m_IsReceiveView ? m_ReceiveListItemManager : m_SendListItemManager );
		// Keeps the relative scroll position. Suppose upper 300, lower 100, GetCalcScrollHeight
		// 1000 and camera height 790: max scroll is 210 and the offset becomes 300/400 × -210 =
		// -157.5.
		if ( reset_scroll == false && list_item_manager != null ) { // 存在するリストならスクロールを前の状態のまま
			current_scroll_offset = list_item_manager.GetMenuScroll().GetScrollOffset();
			float upper_offset = list_item_manager.GetMenuScroll().GetScrollUpperOffset();
			float lower_offset = list_item_manager.GetMenuScroll().GetScrollLowerOffset();
			float view_smenu_h = list_item_manager.GetMenuScroll().GetListCameraSizeH();
			float max_y_scroll_h = list_item_manager.GetCalcScrollHeight(
				list_item_num,
				1,
				FRIEND_VIEW_HEIGHT,
				1 ) - view_smenu_h;
			current_scroll_offset = ( upper_offset / ( upper_offset + lower_offset ) * -max_y_scroll_h );
		}

		// 表示ビューワークを初期化
		if ( m_IsReceiveView == true && m_ReceiveViewList == null ) {
			m_ReceiveViewList = new List<FriendView>();
			int view_num = MenuListItemManager.GetCalcViewItemNum( 1, FRIEND_VIEW_HEIGHT, SCROLL_VIEW_SIZE.y );
			for ( int index = 0; index < view_num; ++index ) {
				m_ReceiveViewList.Add( new FriendView() );
			}
		} else if ( m_IsReceiveView == false && m_SendViewList == null ) {
			m_SendViewList = new List<FriendView>();
			int view_num = MenuListItemManager.GetCalcViewItemNum( 1, FRIEND_VIEW_HEIGHT, SCROLL_VIEW_SIZE.y );
			for ( int index = 0; index < view_num; ++index ) {
				m_SendViewList.Add( new FriendView() );
			}
		}

		// スクロールメニュー管理生成
		if ( list_item_manager == null ) {
			list_item_manager = new MenuListItemManager();
			if ( m_IsReceiveView == true ) {
				m_ReceiveListItemManager = list_item_manager;
			} else {
				m_SendListItemManager = list_item_manager;
			}
			list_item_manager.SetNotUseDrawObj( true ); // DrawObjを移動スクロールさせないで多重スクロールとして扱う
			list_item_manager.SetTouchSEEnable( false ); // フリック中のSEはもう少し頭叩かないと気持ちよくない
			list_item_manager.Init(
				"Friend" + ( m_IsReceiveView ? "Receive" : "Send" ),	// スクロールメニューラベル(NULL可)
				1,											// 横幅方向アイテム数
				new Vector2( 0.0f, FRIEND_VIEW_HEIGHT ),	// アイテム縦幅横幅
				list_item_num,								// item総アイテム数
				current_scroll_offset,									// スクロール調整値
				SCROLL_OFFSET,								// ステータスバーのオフセット値とか
				SCROLL_VIEW_SIZE,							// ビューサイズ
				null,										// 更新する場合のLabel
								m_IsReceiveView ?
					new MenuListItemManager.DrawItemSet( ReceiveViewSet ) :
					new MenuListItemManager.DrawItemSet( SendViewSet ),
								m_IsReceiveView ?
					new MenuListItemManager.DrawItemClear( ReceiveViewClear ) :
					new MenuListItemManager.DrawItemClear( SendViewClear ),
				false,										// 縦配置方式
				1
			);
		} else {
			// リサイズ
			Debug.Log( "Resize" );
			// Every pool slot is cleared first by calling the clear callback for indexes 0 to
			// view_num-1 with no DrawObj. The next bind therefore recreates buttons, sprites and
			// texts from scratch.
			int view_num = MenuListItemManager.GetCalcViewItemNum( 1, FRIEND_VIEW_HEIGHT, SCROLL_VIEW_SIZE.y );
			MenuListItemManager.DrawItemClear clear_proc = ( m_IsReceiveView ? new MenuListItemManager.DrawItemClear( ReceiveViewClear ) : new MenuListItemManager.DrawItemClear( SendViewClear ) );
			for ( int index = 0; index < view_num; ++index ) {
				clear_proc( null, index );
			}
			list_item_manager.ItemResize(
				1, // 横幅方向アイテム数
				new Vector2( 0.0f, FRIEND_VIEW_HEIGHT ), // アイテム縦幅横幅
				list_item_num, // item総アイテム数
				current_scroll_offset, // スクロール調整値
				SCROLL_OFFSET, // ステータスバーのオフセット値とか
				SCROLL_VIEW_SIZE, // ビューサイズ
				1 );
		}
	}

	// 受信リストセット
	private void ReceiveViewSet( MenuListItemManager.DrawObj item, int request_data_index, bool init )
	{
		// Binds data row request_data_index into pool slot index mod window. Parts missing after a
		// clear are created lazily, and then everything is refilled from the data.
		FriendRequestData data = m_ReceiveDataList[ request_data_index ];
		int view_idx = GetChangeDataIdxToObjIdx( request_data_index, true );
		FriendView view = m_ReceiveViewList[ view_idx ];

		//---------------
		//   初期化
		//   クリアで移動させてしまった汎用Spriteを中心に座標移動と再表示をさせる
		//---------------
		// オブジェクトの親ノード
		if ( view.m_RootObj == null ) {
			// Created only on the slot's first use; later binds reuse it because
			// FriendView.Destroy keeps it.
			view.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			view.m_RootObj.transform.parent = m_ReceiveListItemManager.GetItemRoot().transform;
		}
		view.m_RootObj.name = "FriendView_" + request_data_index;
		// The row's Y comes from its data index, not its slot, so a reused slot jumps to its new
		// row.
		view.m_RootObj.transform.localPosition = new Vector3(
			0.0f,
			GetHeightOffset( request_data_index ),
			-5.0f );
		if ( view.m_BaseSprite == null ) {
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = "Base";
			sprite.transform.parent = view.m_RootObj.transform;
			sprite.transform.localPosition = Vector3.zero;
			view.m_BaseSprite = sprite;
		}

		// トレイル
		if ( view.m_TrailIcon == null ) {
			view.m_TrailIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			view.m_TrailIcon.transform.parent = view.m_RootObj.transform;
			view.m_TrailIcon.transform.localPosition = new Vector3(
				-250.0f,
				10.0f,
				-5.0f );
		}
		// Renamed on every bind because the same slot shows different rows over time.
		view.m_TrailIcon.name = "TraiIcon" + request_data_index;

		// タッチスプライトバッファを初期化
		if ( view.m_TchSprite == null ) {
			view.m_TchSprite = new Dictionary<FriendView.TOUCH_SPRITE, MenuSprite>();
			for ( int index = 0, count = ( int )FriendView.TOUCH_SPRITE.NUM; index < count; index++ ) {
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// Object names are button type plus data index, e.g. "AGREE4"; touch routing uses
				// collision names instead.
				sprite.name = ( ( FriendView.TOUCH_SPRITE )index ).ToString() + request_data_index;
				sprite.transform.parent = view.m_BaseSprite.transform;
				sprite.transform.localPosition = Vector3.zero;
				sprite.SetRenderEnable( false );
				sprite.m_TouchBeganProc = TouchListBtnBeganProc;
				sprite.m_TouchEndedProc = TouchListBtnEndedProc;
				view.m_TchSprite[ ( FriendView.TOUCH_SPRITE )index ] = sprite;
			}
		}

		// 汎用エフェクトバッファを初期化
		if ( view.m_CmnSprite == null ) {
			view.m_CmnSprite = new Dictionary<FriendView.SPRITE, MenuSprite>();
			for ( int index = 0, count = ( int )FriendView.SPRITE.NUM; index < count; index++ ) {
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				sprite.name = ( ( FriendView.SPRITE )index ).ToString() + request_data_index;
				sprite.transform.parent = view.m_BaseSprite.transform;
				sprite.transform.localPosition = Vector3.zero;
				sprite.SetRenderEnable( false );
				view.m_CmnSprite[ ( FriendView.SPRITE )index ] = sprite;
			}
		}

		// 汎用テキストバッファを初期化
		if ( view.m_CmnText == null ) {
			view.m_CmnText = new Dictionary<FriendView.TEXT, MenuText>();
			for ( int index = 0, count = ( int )FriendView.TEXT.NUM; index < count; index++ ) {
				MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				text.transform.parent = view.m_BaseSprite.transform;
				text.transform.localPosition = Vector3.zero;
				text.SetRenderEnable( false, false );
				view.m_CmnText[ ( FriendView.TEXT )index ] = text;
			}
		}

		// 初回時のみ
		if ( init == true ) {
			// 汎用SSアイコン
			if ( view.m_RootSprite == null ) {
				// The marker sprite is taken from the root object once and passed through
				// DrawIcon.SetIconNew.
				view.m_RootSprite = view.m_RootObj.GetComponent<MenuSprite>();
				view.m_RootSprite = DrawIcon.SetIconNew( view.m_RootSprite );
			}
			view.m_RootSprite.Play( 0, -1, true );
			view.m_RootSprite.SetLocalPos( view.m_TrailIcon.transform.localPosition + DrawIcon.LOCAL_POS_NEW );
		}
		// Runs on every bind to undo the hide done by FriendView.Destroy.
		view.m_RootSprite.SetRenderEnable( true );

		//---------------
		//   汎用SS
		//---------------
		// 背景
		MenuSprite bg_sprite = view.m_CmnSprite[ FriendView.SPRITE.BG ];
		bg_sprite.SetPlayAtStart( false );
		bg_sprite.transform.localPosition = new Vector3( 16.0f, -10.0f, 0.0f );
		bg_sprite.ChangeAnime(
			"ssa/Menu/PVP/assets/ranking_ste_anime_1_ssa",
			1 );
		bg_sprite.SetRenderEnable( true );

		//---------------
		//   描画&アニメ開始
		//---------------
		T_other_user_status set_data = new T_other_user_status();
		// Numeric stats are converted to strings for the user-status record.
		set_data.m_IsProtected = "false";
		set_data.m_RoboId = data.m_TrailId.ToString();
		set_data.m_Name = data.m_Name;
		set_data.m_Level = data.m_Level.ToString();
		set_data.m_VsLevel = data.m_VsLevel.ToString();
		set_data.m_VsPoint = data.m_VsPoint.ToString();
		set_data.m_Win = data.m_Win.ToString();
		set_data.m_Lose = data.m_Lose.ToString();
		set_data.m_SumLife = "12345";
		set_data.m_SumAttack = "45678";
		set_data.m_SumSpeed = "67890";
		view.m_TrailIcon.InitUser( set_data, true, true, request_data_index );
		view.m_TrailIcon.SetDetail( m_ParentScene, view.m_RootObj, true, -1, 1, -1 );
		// Detail taps start enabled; SetDetailEnable turns them off while another icon shows
		// detail.
		view.m_TrailIcon.Detail = true;

		// 却下
		MenuSprite refuse_sprite = view.m_TchSprite[ FriendView.TOUCH_SPRITE.CANCEL ];
		// Reject sits at X 20 and agree at X 200, both shrunk to 0.8.
		refuse_sprite.transform.localPosition = new Vector3(
			20.0f,
			70.0f,
			-15.0f );
		refuse_sprite.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
		refuse_sprite.SetPlayAtStart( false );
		refuse_sprite.ChangeAnime( "ssa/Dialog/assets/cmn_button_no_ssa", 1 );
		// The index in the collision name is how TouchListBtnEndedProc learns which request to
		// reject.
		refuse_sprite.CreateCollision( COL_REJECT + request_data_index );
		refuse_sprite.SetRenderEnable( true );
        {
            // clickable range narrowing の対策。
            Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(COL_REJECT + request_data_index).size;
            // Shrinks the touch box to match the 0.8 sprite scale; a 100×60 box becomes 80×48.
            TouchCollisionManager.Instance.SetSize(COL_REJECT + request_data_index, new Vector2(size.x * 0.8f, size.y * 0.8f));
        }

        // 承認
        MenuSprite accept_sprite = view.m_TchSprite[ FriendView.TOUCH_SPRITE.AGREE ];
		accept_sprite.transform.localPosition = new Vector3(
			FRIEND_VIEW_HEIGHT,
			70.0f,
			-15.0f );
		accept_sprite.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
		accept_sprite.SetPlayAtStart( false );
		accept_sprite.ChangeAnime( "ssa/Dialog/assets/cmn_button_yes_ssa", 1 );
		accept_sprite.CreateCollision(COL_AGREE + request_data_index );
		accept_sprite.SetRenderEnable( true );
        {
            Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(COL_AGREE + request_data_index).size;
            TouchCollisionManager.Instance.SetSize(COL_AGREE + request_data_index, new Vector2(size.x * 0.8f, size.y * 0.8f));
        }

        // 線
        MenuSprite line_sprite = view.m_CmnSprite[ FriendView.SPRITE.LINE ];
		// The separator animation is assigned only while the sprite has none, which is true right
		// after each slot rebuild.
		if ( line_sprite.GetAnimName() == null ) {
			line_sprite.transform.localPosition = new Vector3(
				0.0f,
				-92.0f,
				-5.0f );
			line_sprite.SetPlayAtStart( false );
			line_sprite.ChangeAnime( "ssa/Menu/PVP/assets/ranking_line_anime_1_ssa", 0 );
		}
		// The separator is hidden under the last row; with 5 requests, index 4 is not below 4.
		line_sprite.SetRenderEnable( ( request_data_index < m_ReceiveDataList.Count - 1 ) );

		//---------------
		// 各種テキスト設定
		//---------------
		string buffer = String.Empty;

		// レベル
		buffer = "Lv." + data.m_Level.ToString();
		SetText( request_data_index, FriendView.TEXT.LEVEL, buffer );

		// 最終ログイン
		long diff_sec = UtilityFunc.ConvertDateTimeToUnix( DateTime.Now ) - data.m_LastLogin;
		if ( diff_sec >= 60 * 60 * 24 ) {
			buffer = ( diff_sec / ( 60 * 60 * 24 ) ).ToString() + "日前";
		} else if ( diff_sec >= 60 * 60 ) {
			buffer = ( diff_sec / ( 60 * 60 ) ).ToString() + "時間前";
		} else {
			buffer = Mathf.Max( 0.0f, diff_sec / 60 ).ToString() + "分前";
		}
		// The label is added after the number so one prefix serves all three units.
		buffer = buffer.Insert( 0, "最終プレイ: " );
		SetText( request_data_index, FriendView.TEXT.LAST_LOGIN, buffer );

		// ユーザー名
		buffer = data.m_Name;
		SetText( request_data_index, FriendView.TEXT.USER_NAME, buffer );

		// 対戦用プレイヤーレベル
		buffer = data.m_VsLevel.ToString();
		SetText( request_data_index, FriendView.TEXT.VS_LEVEL, buffer );

		// 対人戦ポイント
		buffer = data.m_VsPoint.ToString();
		SetText( request_data_index, FriendView.TEXT.VS_POINT, buffer );

		// 勝ち数
		buffer = data.m_Win.ToString() + "勝";
		SetText( request_data_index, FriendView.TEXT.WIN_NUM, buffer );

		// 負け数
		buffer = data.m_Lose.ToString() + "敗";
		SetText( request_data_index, FriendView.TEXT.LOSE_NUM, buffer );

		// レイヤー切り替え
		MenuSceneBase.SetLayer( view.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true );
	}

	// 受信リストクリア
	void ReceiveViewClear( MenuListItemManager.DrawObj item, int request_data_index )
	{
		// Called by the manager when a row leaves the window and by the resize path. It
		// unregisters the row's COL_FRIEND_VIEW collision and resets the slot, keeping its root
		// and icon.
		TouchCollisionManager.Instance.Remove( COL_FRIEND_VIEW + request_data_index );

		int view_idx = GetChangeDataIdxToObjIdx( request_data_index, true );
		FriendView view = m_ReceiveViewList[ view_idx ];
		view.Destroy();
	}

	// 送信リストセット
	private void SendViewSet( MenuListItemManager.DrawObj item, int request_data_index, bool init )
	{
		// Same as ReceiveViewSet except that rows carry only a cancel button and never get the
		// "new" marker; init is not read.
		FriendRequestData data = m_SendDataList[ request_data_index ];
		int view_idx = GetChangeDataIdxToObjIdx( request_data_index, false );
		FriendView view = m_SendViewList[ view_idx ];

		//---------------
		//   初期化
		//   クリアで移動させてしまった汎用Spriteを中心に座標移動と再表示をさせる
		//---------------
		// オブジェクトの親ノード
		if ( view.m_RootObj == null ) {
			view.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			view.m_RootObj.transform.parent = m_SendListItemManager.GetItemRoot().transform;
		}
		view.m_RootObj.name = "FriendView_" + request_data_index;
		view.m_RootObj.transform.localPosition = new Vector3(
			0.0f,
			GetHeightOffset( request_data_index ),
			-5.0f );
		if ( view.m_BaseSprite == null ) {
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = "Base";
			sprite.transform.parent = view.m_RootObj.transform;
			sprite.transform.localPosition = Vector3.zero;
			view.m_BaseSprite = sprite;
		}

		// トレイル
		if ( view.m_TrailIcon == null ) {
			view.m_TrailIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			view.m_TrailIcon.transform.parent = view.m_RootObj.transform;
			view.m_TrailIcon.transform.localPosition = new Vector3(
				-250.0f,
				10.0f,
				-5.0f );
		}
		view.m_TrailIcon.name = "TraiIcon" + request_data_index;

		// タッチスプライトバッファを初期化(送信リストはキャンセルボタンのみ)
		if ( view.m_TchSprite == null ) {
			view.m_TchSprite = new Dictionary<FriendView.TOUCH_SPRITE, MenuSprite>();
			FriendView.TOUCH_SPRITE touch_type = FriendView.TOUCH_SPRITE.CANCEL;
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = touch_type.ToString() + request_data_index;
			sprite.transform.parent = view.m_BaseSprite.transform;
			sprite.transform.localPosition = Vector3.zero;
			sprite.SetRenderEnable( false );
			sprite.m_TouchBeganProc = TouchListBtnBeganProc;
			sprite.m_TouchEndedProc = TouchListBtnEndedProc;
			view.m_TchSprite[ touch_type ] = sprite;
		}

		// 汎用エフェクトバッファを初期化
		if ( view.m_CmnSprite == null ) {
			view.m_CmnSprite = new Dictionary<FriendView.SPRITE, MenuSprite>();
			int count = ( int )FriendView.SPRITE.NUM;
			for ( int index = 0; index < count; index++ ) {
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				sprite.name = ( ( FriendView.SPRITE )index ).ToString() + request_data_index;
				sprite.transform.parent = view.m_BaseSprite.transform;
				sprite.transform.localPosition = Vector3.zero;
				sprite.SetRenderEnable( false );
				view.m_CmnSprite[ ( FriendView.SPRITE )index ] = sprite;
			}
		}

		// 汎用テキストバッファを初期化
		if ( view.m_CmnText == null ) {
			view.m_CmnText = new Dictionary<FriendView.TEXT, MenuText>();
			int count = ( int )FriendView.TEXT.NUM;
			for ( int index = 0; index < count; index++ ) {
				MenuText text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				text.transform.parent = view.m_BaseSprite.transform;
				text.transform.localPosition = Vector3.zero;
				text.SetRenderEnable( false, false );
				view.m_CmnText[ ( FriendView.TEXT )index ] = text;
			}
		}

		//---------------
		//   汎用SS
		//---------------
		// 背景
		MenuSprite bg_sprite = view.m_CmnSprite[ FriendView.SPRITE.BG ];
		bg_sprite.SetPlayAtStart( false );
		bg_sprite.transform.localPosition = new Vector3( 16.0f, -10.0f, 0.0f );
		bg_sprite.ChangeAnime(
			"ssa/Menu/PVP/assets/ranking_ste_anime_1_ssa",
			1 );
		bg_sprite.SetRenderEnable( true );

		//---------------
		//   描画&アニメ開始
		//---------------
		T_other_user_status set_data = new T_other_user_status();
		set_data.m_IsProtected = "false";
		set_data.m_RoboId = data.m_TrailId.ToString();
		set_data.m_Name = data.m_Name;
		set_data.m_Level = data.m_Level.ToString();
		set_data.m_VsLevel = data.m_VsLevel.ToString();
		set_data.m_VsPoint = data.m_VsPoint.ToString();
		set_data.m_Win = data.m_Win.ToString();
		set_data.m_Lose = data.m_Lose.ToString();
		set_data.m_SumLife = "12345";
		set_data.m_SumAttack = "45678";
		set_data.m_SumSpeed = "67890";
		view.m_TrailIcon.InitUser( set_data, true, true, request_data_index );
		view.m_TrailIcon.SetDetail( m_ParentScene, view.m_RootObj, true, -1, 1, -1 );
		view.m_TrailIcon.Detail = true;

		// キャンセル
		MenuSprite cancel_sprite = view.m_TchSprite[ FriendView.TOUCH_SPRITE.CANCEL ];
		// The cancel button takes the X of 200 that agree uses in received rows, at the same 0.8
		// scale.
		cancel_sprite.transform.localPosition = new Vector3(
			FRIEND_VIEW_HEIGHT,
			70.0f,
			-15.0f );
		cancel_sprite.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
		cancel_sprite.SetPlayAtStart( false );
		cancel_sprite.ChangeAnime( "ssa/Dialog/assets/cmn_button_no_ssa", 1 );
		// "ListCancel" plus the index routes a release to REQUEST_CANCEL.
		cancel_sprite.CreateCollision( COL_CANCEL + request_data_index );
		cancel_sprite.SetRenderEnable( true );
        {
            Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(COL_CANCEL + request_data_index).size;
            TouchCollisionManager.Instance.SetSize(COL_CANCEL + request_data_index, new Vector2(size.x * 0.8f, size.y * 0.8f));
        }
        // 線
        MenuSprite line_sprite = view.m_CmnSprite[ FriendView.SPRITE.LINE ];
		if ( line_sprite.GetAnimName() == null ) {
			line_sprite.transform.localPosition = new Vector3(
				0.0f,
				-92.0f,
				-5.0f );
			line_sprite.SetPlayAtStart( false );
			line_sprite.ChangeAnime( "ssa/Menu/PVP/assets/ranking_line_anime_1_ssa", 0 );
		}
		// Hidden under the last sent row, by the same rule as the received list.
		line_sprite.SetRenderEnable( ( request_data_index < m_SendDataList.Count - 1 ) );

		//---------------
		// 各種テキスト設定
		//---------------
		string buffer = string.Empty;

		// レベル
		buffer = "Lv." + data.m_Level.ToString();
		SetText( request_data_index, FriendView.TEXT.LEVEL, buffer );

		// 最終ログイン
		long diff_sec = UtilityFunc.ConvertDateTimeToUnix( DateTime.Now ) - data.m_LastLogin;
		if ( diff_sec >= 60 * 60 * 24 ) {
			buffer = ( diff_sec / ( 60 * 60 * 24 ) ).ToString() + "日前";
		} else if ( diff_sec >= 60 * 60 ) {
			buffer = ( diff_sec / ( 60 * 60 ) ).ToString() + "時間前";
		} else {
			buffer = Mathf.Max( 0.0f, diff_sec / 60 ).ToString() + "分前";
		}
		buffer = buffer.Insert( 0, "最終プレイ: " );
		SetText( request_data_index, FriendView.TEXT.LAST_LOGIN, buffer );

		// ユーザー名
		buffer = data.m_Name;
		SetText( request_data_index, FriendView.TEXT.USER_NAME, buffer );

		// 対戦用プレイヤーレベル
		buffer = data.m_VsLevel.ToString();
		SetText( request_data_index, FriendView.TEXT.VS_LEVEL, buffer );

		// 対人戦ポイント
		buffer = data.m_VsPoint.ToString();
		SetText( request_data_index, FriendView.TEXT.VS_POINT, buffer );

		// 勝ち数
		buffer = data.m_Win.ToString() + "勝";
		SetText( request_data_index, FriendView.TEXT.WIN_NUM, buffer );

		// 負け数
		buffer = data.m_Lose.ToString() + "敗";
		SetText( request_data_index, FriendView.TEXT.LOSE_NUM, buffer );

		// レイヤー切り替え
		MenuSceneBase.SetLayer( view.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true );
	}

	// 送信リストクリア
	private void SendViewClear( MenuListItemManager.DrawObj item, int request_data_index )
	{
		TouchCollisionManager.Instance.Remove( COL_FRIEND_VIEW + request_data_index );

		int view_idx = GetChangeDataIdxToObjIdx( request_data_index, false );
		FriendView view = m_SendViewList[ view_idx ];
		view.Destroy();
	}

	/// <summary>
	/// リスト系ボタンコールバック
	/// </summary>
	/// <param name="sprite">タッチスプライトタッチ開始時</param>
	private void TouchListBtnBeganProc( MenuSpriteBase sprite )
	{
		// Ignored outside UPDATE, which also excludes switching and action dialogs.
		if ( GetPhase() != ( int )PHASE.UPDATE ) {
			return;
		}

		// 送受信切り替え中は触らせない
		if ( ( m_IsReceiveView ? m_ReceiveListItemManager.GetMenuScroll() : m_SendListItemManager.GetMenuScroll() ).GetTouchState() != TouchScreen.TouchState.Began ) {
			return;
		}

		MenuSprite select = ( MenuSprite )sprite;
		select.Play( 10, 13, false ); // 大きくなる
		m_TouchScrollNow = true;
		// Records the scroll offset at press time; UPDATE measures drag distance from it.
		m_TouchScrollStartPos = ( m_IsReceiveView ? m_ReceiveListItemManager : m_SendListItemManager ).GetMenuScroll().GetScrollOffset();
	}

	/// <summary>
	/// リスト系ボタンコールバック
	/// </summary>
	/// <param name="sprite">タッチしていたスプライト</param>
	/// <param name="state">タッチステート</param>
	private void TouchListBtnEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		// Cleared first so drag cancelling stops for any release, even one returning early.
		m_TouchScrollNow = false;

		MenuSprite select = ( MenuSprite )sprite;
		// Acts only on a button that grew in TouchListBtnBeganProc (frames 10–14); otherwise the
		// press was never accepted.
		if ( select.GetFrame() < 10.0f ||
			select.GetFrame() > 14.0f ) {
			return;
		}
		select.Play( 14, 19, false ); // 小さくなる

		MenuScroll scroll = ( m_IsReceiveView ? m_ReceiveListItemManager : m_SendListItemManager ).GetMenuScroll();

		// スクロール中と送受信切り替え中は触らせない
		if ( GetPhase() == ( int )PHASE.UPDATE && state == TouchScreen.TouchState.Ended && scroll.GetTouchState() == TouchScreen.TouchState.Ended ) {
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

			int data_index;

			// 拒否
			string index_str = sprite.GetCollisionName();
			// Tries each prefix in turn. For "ListAgree7", removing "ListReject" leaves
			// "ListAgree7", which fails to parse; removing "ListAgree" leaves "7", so agree on row
			// 7 is chosen.
			if ( int.TryParse(
				index_str.Replace( COL_REJECT, String.Empty ),
				out data_index ) ) {
				m_SelectItemIdx = data_index;
				SetPhase( ( int )PHASE.REQUEST_REJECT );
			} //承認
			else if ( int.TryParse(
				index_str.Replace( COL_AGREE, String.Empty ),
				out data_index ) ) {
				m_SelectItemIdx = data_index;
				SetPhase( ( int )PHASE.REQUEST_AGREE );
			} // キャンセル
			else if ( int.TryParse(
				index_str.Replace( COL_CANCEL, String.Empty ),
				out data_index ) ) {
				m_SelectItemIdx = data_index;
				SetPhase( ( int )PHASE.REQUEST_CANCEL );
			}
		} else {
			m_SelectItemIdx = -1;
		}
	}

	// データ内部インデックスからViewWork内部インデックスに変更
	private int GetChangeDataIdxToObjIdx( int data_idx, bool is_receive_view )
	{
		if ( is_receive_view == true ) {
			// Example: with a window of 5, data index 7 uses slot 2. The pool list needs at least
			// GetItemNumWindow entries, and the matching manager must already exist.
			return ( data_idx % m_ReceiveListItemManager.GetItemNumWindow() );
		}
		return ( data_idx % m_SendListItemManager.GetItemNumWindow() );
	}

	// 描画高さ位置指定
	private float GetHeightOffset( int request_data_index )
	{
		float pos_y = 0.0f;
		// With the constants: 220 − 200 × index, so row 0 sits at 220, row 1 at 20 and row 3 at
		// −380.
		pos_y = -( request_data_index * FRIEND_VIEW_HEIGHT );
		pos_y += SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y / 2.0f;
		pos_y -= 100.0f; // 開始時のアイテムの高さ位置調整
		return pos_y;
	}

	// テキスト作成
	private MenuText SetText( int request_data_index, FriendView.TEXT text_type, string set_text )
	{
		// テキスト作成
		if ( m_IsReceiveView ) {
			// The pool is chosen by m_IsReceiveView, so rows must be bound while the flag names
			// the list being bound.
			return SetText( m_ReceiveViewList[ GetChangeDataIdxToObjIdx( request_data_index, m_IsReceiveView ) ].m_CmnText[ text_type ], request_data_index, text_type, set_text, Vector3.zero );
        } else {
			return SetText( m_SendViewList[ GetChangeDataIdxToObjIdx( request_data_index, m_IsReceiveView ) ].m_CmnText[ text_type ], request_data_index, text_type, set_text, Vector3.zero );
        }
    }
	// テキスト作成
	private MenuText SetText( MenuText text, int request_data_index, FriendView.TEXT text_type, string set_text, Vector3 ofs )
	{
		// Position, size and anchor all come from the TEXT tables by type; the offset from the
		// overload above is always zero.
		text.name = text_type.ToString() + request_data_index;
		text.SetText( set_text );
		text.transform.localPosition = FriendView.TEXT_POS[ ( int )text_type ] + ofs;
		text.SetCharacterSize( FriendView.TEXT_SIZE[ ( int )text_type ] );
		text.SetAnchor( FriendView.TEXT_ANCHOR[ ( int )text_type ] );
		text.SetRenderEnable( true, false );

		return text;
	}
}
