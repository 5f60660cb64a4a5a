/*
 * Builds and runs an in-game shop screen. The screen lists billing items, loads their banner
 * textures and drives purchase and restore requests through BillingManager. Create adds the
 * component, and Awake runs Init, which builds the dialog, the connecting animation, the web view
 * and the texture key list. An outside caller then calls LoadStart, polls IsStandBy and calls
 * Setup to show the list. Update is a per-frame state machine over Phase. Touch handlers, dialog
 * callbacks and billing callbacks only assign m_Phase; Update reacts on the next frame and uses
 * m_PhaseOld to run entry actions once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShopObject : MonoBehaviour {

	/// <summary>
	/// Update treats a phase as newly entered when m_Phase differs from m_PhaseOld. Phases without
	/// a case in Update simply hold until a callback or an outside call changes m_Phase.
	/// </summary>
	private enum Phase {
		LOAD_WAIT = 0,		// ロード待ち
		LOAD,				// ロード中
		LOAD_ERROR,			// ロードエラー
		WAIT,				// TOPで操作待ち
		MAIN,				// 購入リスト説明処理
		CONFIRM,			// 確認ダイアログ
		DATE_CHECK,			// 購入期限チェック
		WEBVIEW,			// 購入関連のWebViewから戻ってくるのを待つ処理
		BILLING,			// リクエストリプライ待ち
		BUY_CANCEL,			// キャンセル時の処理
		BUY_SUCCESS,		// 購入完了時の処理
		BUY_ERROR,			// 購入時にエラーが起きたとき
		RESTORE_ERROR,		// リストア時にエラーが起きたとき
		INIT_AND_RESTORE,	// 初期化してリストア
		FINISH_REQUEST,		// リクエスト完了(MainMenuUIが使用)
		NONE,
	}

	/// <summary>
	/// Both touch handler pairs ignore input unless this is true and the phase is MAIN.
	/// </summary>
	private bool m_Enable;
	private Phase m_Phase;
	/// <summary>
	/// Phase seen by the previous Update. It starts as NONE so that the first phase counts as a
	/// change.
	/// </summary>
	private Phase m_PhaseOld;

	/// <summary>
	/// Created only in Load, so it is null until textures have loaded without error; Setup needs
	/// it.
	/// </summary>
	private GameObject m_ShopRoot = null;
	/// <summary>
	/// Holds the dialog, web view and connecting animation. It is never parented to this object, so
	/// OnDestroy must destroy it explicitly.
	/// </summary>
	private GameObject m_OtherRoot = null;

	// リソースリスト
	private Dictionary<string, Texture> m_TexList = new Dictionary<string, Texture>();
	/// <summary>
	/// Counts finished texture callbacks, failed ones included, so LoadCheck can compare it with
	/// m_TexList.Count.
	/// </summary>
	private int m_IsLoaded = 0;
	private bool m_IsError = false;

	private MenuWebViewWindow m_WebView;
	private MenuMessageDialog m_Dialog;
	private MenuSprite m_AnmConnecting;

	/// <summary>
	/// Copied from m_TouchIdx when a buy request starts; BUY_SUCCESS uses it for the quantity
	/// shown.
	/// </summary>
	private int m_SelectIdx = 0;
	/// <summary>
	/// Item index parsed from the tapped buy button's collision name.
	/// </summary>
	private int m_TouchIdx = 0;
	private string m_StrError;
	/// <summary>
	/// Empty means no failure callback has fired for the current request; the restore completion
	/// callback relies on this.
	/// </summary>
	private string m_StrErrorCode;
	private int m_ErrorCount = 0;
	
	private string m_BillingItemName;
	private int m_ObjectHeight;
	/// <summary>
	/// Frames spent in BILLING while the billing status is BUYCONSUME or CONSUME. It is reset when
	/// each request starts and when MAIN is entered.
	/// </summary>
	private int m_FrameCount;
	/// <summary>
	/// Null or empty means no purchase or restore has been reported for the current request.
	/// </summary>
	private string m_CompleteProductID;

	//-------------------------------------------------------------------
	
	private const string COLNAME_BUY = "shop_col_buy";

	/// <summary>
	/// Banner collision names; TouchEndedProc maps each of these to a web view URL.
	/// </summary>
	private const string COLNAME_KIYAKU = "shop_col_kiyaku";
	private const string COLNAME_TOKUTEI = "shop_col_tokutei";
	private const string COLNAME_KESSAI = "shop_col_kessai";


	// クリッピング範囲
	private float m_ClipTop;
	/// <summary>
	/// With m_ClipTop, this is the visible band in world y before the scroll offset is added; Init
	/// defaults it to ±568.
	/// </summary>
	private float m_ClipBottom;

	private float m_ScrollOffset;

	//-------------------------------------------------------------------

	public static ShopObject Create(GameObject root)
	{
		GameObject gameObj = new GameObject("ShopObject");
		// AddComponent runs Awake, and therefore Init, at once, before the parent and position
		// below are set.
		ShopObject shopObj = gameObj.AddComponent<ShopObject>();
		shopObj.gameObject.transform.parent = root.transform;
		shopObj.gameObject.transform.localPosition = new Vector3(0,0,0);

		return shopObj;
	}
	
	void Awake(){
		Init();
	}

	//-------------------------------------------------------------------

	private void Init(){
		m_ClipTop = 568f;
		m_ClipBottom = -568f;

		m_ObjectHeight = 0;

		m_ScrollOffset = 0f;

		// ルート
		m_OtherRoot = new GameObject("ShopObject_OtherRoot");
		// Not parented, so this root sits at scene level, 10 units in front on z.
		m_OtherRoot.transform.localPosition = new Vector3(0f, 0f, -10f);

		// 通信中アニメ
		m_AnmConnecting = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_AnmConnecting.transform.parent = m_OtherRoot.transform;
		m_AnmConnecting.transform.localPosition = new Vector3(0f, 0f, -500f);
		m_AnmConnecting.ChangeAnime("ssa/Fade/assets/ANM_ONLINE_ONLINE_ssa", 0);
		// Shown only while a load or billing request is in progress.
		m_AnmConnecting.gameObject.SetActive(false);

		// 共通ウィンドウ
		m_Dialog = MenuSceneBase.InstantiateMessageDialog(m_OtherRoot,
			"MenuMassageDialog").GetComponent<MenuMessageDialog>();
		m_Dialog.SetObjName("ShopObject_MsgDialog");

		// WebView
		m_WebView = MenuWebViewWindow.CreateObject(m_OtherRoot, null, MenuWebViewWindow.TYPE.FULLMENU);
		m_WebView.gameObject.name = "ShopObject_Webview";

		// Keys are item image names, and each value stays null until LoadStart fills it. Null and
		// "-1" mean the item has no image. Image names must be unique, because Dictionary.Add
		// throws on a repeated key.
		m_TexList.Clear();
		int listLen = BillingItemData.GetListLength();
		for (int i = 0; i < listLen; i++) {
			string imageName = BillingItemData.Get(i).imageName;
			if ((imageName != null) && (imageName != "-1")) {
				m_TexList.Add(imageName, null);
			}
		}

		// LOAD_WAIT has no case in Update, so nothing happens until LoadStart is called.
		m_Enable = true;
		m_Phase = Phase.LOAD_WAIT;
		m_PhaseOld = Phase.NONE;
	}

	//-------------------------------------------------------------------

	private void Load(){

		// Builds the whole list once, after every texture callback has returned without error.
		// m_TexList must hold the loaded textures by now.
		m_BillingItemName = StringTable.Instance.GetText("billing_item");

		m_ShopRoot = new GameObject("ShopRoot");
		m_ShopRoot.transform.parent = gameObject.transform;
		m_ShopRoot.transform.localPosition = new Vector3(0,0,0);

		TouchCollisionManager instance = TouchCollisionManager.Instance;

		// 購入系アイテムの処理
		int biHeight = 0;
		const int BI_ITEM_HEIGHT = 160;
		int listLen = BillingItemData.GetListLength();
		for(int i=0; i<listLen; ++i){
			string imageName = BillingItemData.Get(i).imageName;
			bool asset = false;

			// Each row takes 160 units, and row i sits at y = -160*i; the third row (i=2) is at
			// -320.
			biHeight += BI_ITEM_HEIGHT;

			// 親
			GameObject itemRoot = new GameObject("item_"+(i+1));
			itemRoot.transform.parent = m_ShopRoot.transform;
			itemRoot.transform.localPosition = new Vector3(-10, i*(-BI_ITEM_HEIGHT), 0);

			// アイテム画像
			if(m_TexList.ContainsKey(imageName)){
				// An item with its own image becomes one 512x128 plane scaled 1.25, which is
				// 640x160 and fills the row height. Other items get a frame sprite plus an icon,
				// name, quantity and price.
				asset = true;
				MenuPlane item = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
				item.transform.parent = itemRoot.transform;
				item.transform.localPosition = new Vector3(0,0,5);
				item.SetTexture(m_TexList[imageName], null, false);
				item.SetSize(512, 128);
				item.SetScale(new Vector2(1.25f, 1.25f));
			}else{
				MenuSprite waku = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				waku.transform.parent = itemRoot.transform;
				waku.transform.localPosition = new Vector3(0,0,5);
				waku.ChangeAnime("ssa/Menu/Other/assets/shop_waku_anime_1_ssa", 1);
			}

			// 決定ボタン
			MenuSprite buyButton = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			buyButton.transform.parent = itemRoot.transform;
			if(asset){
				// The buy button's position depends on which of the two row layouts was chosen.
				buyButton.transform.localPosition = new Vector3(180, -32, 0);
			}else{
				buyButton.transform.localPosition = new Vector3(205, 0, 0);
			}
			buyButton.SetPlayAtStart(false);
			buyButton.ChangeAnime("ssa/Menu/Other/assets/button_buy_ssa", 1);
			buyButton.Stop(0);
			// The collision name carries the item index after the prefix, for example index 3
			// gives COLNAME_BUY followed by "3". ItemTouchEndedProc relies on this to recover the
			// index.
			buyButton.CreateCollision(COLNAME_BUY+i.ToString(), "other_button");
			buyButton.m_TouchBeganProc = ItemTouchBeganProc;
			buyButton.m_TouchEndedProc = ItemTouchEndedProc;

			// フラットアイテムがない場合
			if(!asset){

				int iconFrame = MenuCharacter.GetItemIconFrame(9, "-1");

				// アイテムアイコン
				MenuSprite icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				icon.transform.parent = itemRoot.transform;
				icon.transform.localPosition = new Vector3(-220f, 0f, 0f);
				icon.SetPlayAtStart(false);
				icon.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
				icon.Stop(iconFrame);

				int itemNum = BillingItemData.GetNum(i);
				int itemPrice = BillingItemData.GetPrice(i);

				// 名称
				MenuText txtName = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				txtName.transform.parent = itemRoot.transform;
				txtName.transform.localPosition = new Vector3(-160f, 28f, 0f);
				txtName.SetAnchor(TextAnchor.MiddleLeft);
				txtName.SetAlignment(TextAlignment.Left);
				txtName.SetCharacterSize(7.5f);
				txtName.ChangeFont("font/Custom/font_typeC");
				txtName.SetText(m_BillingItemName);

				// 個数
				string strNum = string.Format(StringTable.Instance.GetText("item_quantity"), UtilityFunc.ToStringSeparate(itemNum));
				MenuText txtNum = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				txtNum.transform.parent = itemRoot.transform;
				txtNum.transform.localPosition = new Vector3(125f + 0, 28f, 0f);
				txtNum.SetAnchor(TextAnchor.MiddleRight);
				txtNum.SetAlignment(TextAlignment.Right);
				txtNum.SetCharacterSize(7.5f);
				txtNum.ChangeFont("font/Custom/font_typeC");
				txtNum.SetText(strNum);

				// 値段
				MenuText txtPrice = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				txtPrice.transform.parent = itemRoot.transform;
				txtPrice.transform.localPosition = new Vector3(95f, -26f, 0f);
				txtPrice.SetAnchor(TextAnchor.MiddleRight);
				txtPrice.SetAlignment(TextAlignment.Right);
				txtPrice.SetCharacterSize(10.0f);
				// The price is shown with digit separators and the yen suffix.
				txtPrice.SetText(UtilityFunc.ToStringSeparate(itemPrice) + "円");

			}


		}

		// Content height so far is item rows only; each legal banner below adds 50. With 5 items
		// the total becomes 800 + 2*50 = 900.
		m_ObjectHeight = biHeight;

		GameObject other = new GameObject("_Other");
		other.transform.parent = m_ShopRoot.transform;
		// Places the banners directly under the last item row.
		other.transform.localPosition = new Vector3(0, -m_ObjectHeight, 0);

		// colNames and lanNames are parallel arrays: entry i pairs a banner's collision name with
		// its text key.
		string[] colNames = new string[]{
			COLNAME_TOKUTEI, 
			COLNAME_KESSAI, 
		};

		// テキストの切り替え
		string[] lanNames = new string[]{
			"rule_tokutei",
			"rule_kessai",
		};

		for(int i=0;i<colNames.Length;i++){
			m_ObjectHeight += 50;
			
			// 表記バナー
			MenuSprite bannerB = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			bannerB.transform.parent = other.transform;
			bannerB.transform.localPosition = new Vector3(0f, -50*i, 0f);
			bannerB.SetPlayAtStart(false);
			bannerB.ChangeAnime("ssa/Menu/Other/assets/sub_banner2_anime_1_ssa", 1);
			bannerB.Stop(0);
			bannerB.CreateCollision(colNames[i], "other_banner3");
			bannerB.m_TouchBeganProc = TouchBeganProc;
			bannerB.m_TouchEndedProc = TouchEndedProc;
			
			// The text is parented to sprite part 1's transform so that it follows that part of
			// the banner.
			Transform partTrans = bannerB.GetSsSprite().GetPart(1).CreateTransform();
			
			// 表記バナーのテキスト
			MenuText buyText2 = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			buyText2.transform.parent = partTrans;
			buyText2.transform.localPosition = new Vector3(180f, 0f, -5f);
			buyText2.SetAlignment(TextAlignment.Right);
			buyText2.SetAnchor(TextAnchor.MiddleRight);
			buyText2.SetCharacterSize(7.0f);
			buyText2.ChangeFont("font/Custom/font_typeC");
			buyText2.SetText(StringTable.Instance.GetText(lanNames[i]));
		}
	}

	//-------------------------------------------------------------------

	private void BillingInitAndRestore() {
		// Rebinds billing from scratch and sends a restore once initialization reports completion.
		// INIT_AND_RESTORE has no case in Update, so the phase only moves on through the restore
		// callbacks.
		m_Phase = Phase.INIT_AND_RESTORE;

		GoogleIAB.unbindService();
		BillingManager.Init ();
		BillingManager.SetCallbackFuncOnActionComplete (() => {
			SendRestoreRequest ();
		});
	}

	//-------------------------------------------------------------------

	void Update() {

		// Because m_PhaseOld is updated before the switch, a phase assigned during this frame is
		// seen as a change on the next frame.
		bool isPhaseChanged = false;
		if(m_Phase != m_PhaseOld) {
			isPhaseChanged = true;
		}
		m_PhaseOld = m_Phase;

		switch(m_Phase) {
		// Waits until every texture callback has returned. On any failure it shows a dialog, and
		// OK restarts LoadStart; otherwise it builds the list, hidden, and waits in WAIT for
		// Setup.
		case Phase.LOAD:
			if(LoadCheck()) {
				if (m_IsError) {
					m_Phase = Phase.LOAD_ERROR;
					m_AnmConnecting.gameObject.SetActive(false);
					m_Dialog.Disp(string.Empty, StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Ok, (isYes) =>
						{
							m_AnmConnecting.gameObject.SetActive(true);
							LoadStart();
						});
				} else {
					Load();
					m_ShopRoot.SetActive(false);
					m_Phase = Phase.WAIT;
				}
			}
			break;
		case Phase.MAIN:
			// Entering MAIN ends any request: the counter is reset, the animation hidden and
			// CircleMenu re-enabled, since each request disables it.
			if(isPhaseChanged) {
				m_FrameCount = 0;
				m_AnmConnecting.gameObject.SetActive(false);
				CircleMenu.Instance.SetEnable(true);
			}
			break;

		case Phase.DATE_CHECK:
			// Runs once on entry. It checks the tapped item's availability against the current
			// game time before any billing call is made.
			if(isPhaseChanged) {
				if(BillingItemData.CheckItemEnable(m_TouchIdx, UtilityFunc.ConvertUnixTimeToDateTime(GameTimer.GetNowTime()))) {
					SendBuyRequest(m_TouchIdx);
				} else {
					// 期間外の場合、ダイアログを出してリクエスト完了に移行する
					m_Dialog.UseBG();
					m_Dialog.Disp(string.Empty, StringTable.Instance.GetText("menu_billing_campaign_end"), MenuMessageDialog.Type.Ok, (isYes) => {
						m_Phase = Phase.FINISH_REQUEST;
					});
				}
			}
			break;
		case Phase.WEBVIEW:
			if(m_WebView.IsClose()) {
				m_Phase = Phase.MAIN;
			}
			break;
		// In the restore path m_SelectIdx is not changed, so the quantity shown is the one from
		// the last buy request, or index 0 if none was made.
		case Phase.BUY_SUCCESS:
			if(isPhaseChanged) {
				string strSuccess = string.Format(StringTable.Instance.GetText("menu_shop_buy_success"), BillingItemData.GetNum(m_SelectIdx));
				SoundPlayer.PlaySE(Sound.SE.SE061_MN_BUY);

				BattleSetting.instance.m_BuyNothing = false;

				m_Dialog.UseBG();
				m_Dialog.Disp(string.Empty, strSuccess, MenuMessageDialog.Type.Ok, (isYes) => {
					m_Phase = Phase.MAIN;
				});
			}
			break;
		case Phase.BILLING:
			// GooglePlayで課金キャンセルをするとOnPurchaseFailedしないので、
			// 一定のフレーム以上待っても返信がない場合はBillingManager.IsEnableRestoreFlag()でチェック。
			// TRUEならリストア、FALSEならキャンセル扱いで終了する。
			// 購入時のステータスがBUYCONSUMEかCONSUMEのときのみ処理される
			if(BillingManager.GetAction() == BillingManager.ACTION.BUY_CONSUME) {
				if ((BillingManager.GetStatus() == BillingManager.STATUS.BUYCONSUME) ||
					(BillingManager.GetStatus() == BillingManager.STATUS.CONSUME)) {
					m_FrameCount++;
					// For example, at 60 frames per second the 150-frame limit is 2.5 seconds.
					if (m_FrameCount > 150) {
						if(BillingManager.IsEnableRestoreFlag()) {
							BillingInitAndRestore();
						} else {
							m_Phase = Phase.BUY_CANCEL;
							m_Dialog.Disp(string.Empty, StringTable.Instance.GetText("menu_shop_buy_cancel"), MenuMessageDialog.Type.Ok, (isOk)=> {
								m_Phase = Phase.MAIN;
							});
						}
					}
				}
			}
			break;
		case Phase.BUY_CANCEL:
			if(isPhaseChanged) {
				m_Dialog.UseBG();
				m_Dialog.Disp(string.Empty, StringTable.Instance.GetText("menu_shop_buy_cancel"), MenuMessageDialog.Type.Ok, (isRetry) => {
					m_Phase = Phase.MAIN;
				});
			}
			break;
		case Phase.BUY_ERROR:
			if(isPhaseChanged) {
				m_Dialog.UseBG();
				// The retry button sends a restore request rather than repeating the purchase.
				m_Dialog.Disp(string.Empty, m_StrError, MenuMessageDialog.Type.Retry, (isRetry) => {
					SendRestoreRequest();
				});
			}
			break;
		default:
			break;
		}
	}
	
	//-------------------------------------------------------------------
	
	void OnDestroy(){
		// m_ShopRoot is a child of this object, but m_OtherRoot is not, so both are destroyed
		// here.
		GameObject.Destroy(m_OtherRoot);
		GameObject.Destroy(m_ShopRoot);
		m_ShopRoot = null;
		m_OtherRoot = null;
	}
	
	//-------------------------------------------------------------------

	public void SetEnable(bool flg){
		m_Enable = flg;
	}

	public int GetObjectHeight(){
		return m_ObjectHeight;
	}

	//-------------------------------------------------------------------

	public string[] GetBuyCollisionList() {
		// Returns one buy collision name per item in index order, then the three banner names,
		// matching the names the touch handlers check.
		List<string> colList = new List<string>();
		int listLen = BillingItemData.GetListLength();
		for(int i = 0; i < listLen; ++i) {
			colList.Add(COLNAME_BUY+i.ToString());
		}

		colList.Add(COLNAME_KIYAKU);
		colList.Add(COLNAME_TOKUTEI);
		colList.Add(COLNAME_KESSAI);
		
		return colList.ToArray();
	}

	public bool IsWait() {
		// True only while idle in MAIN, that is, when no dialog, request or web view is in
		// progress.
		return (m_Phase == Phase.MAIN);
	}

	public bool IsFinishRequest() {
		return (m_Phase == Phase.FINISH_REQUEST);
	}

	//-------------------------------------------------------------------

	private void SendBuyRequest(int idx) {
		// Resets per-request state and enters BILLING, and registers the callbacks before the
		// purchase is sent. Update passes m_TouchIdx as idx.
		m_CompleteProductID = null;
		m_FrameCount = 0;
		m_SelectIdx = idx;
		m_Phase = Phase.BILLING;
		m_StrErrorCode = string.Empty;
		m_AnmConnecting.gameObject.SetActive(true);

		CircleMenu.Instance.SetEnable(false);

		// On success the purchase string is stored and BUY_SUCCESS is entered; Update shows the
		// result dialog next frame.
		BillingManager.SetCallbackFuncOnSuccess( (string purchase) => {
			m_AnmConnecting.gameObject.SetActive(false);
			m_CompleteProductID = purchase;
			m_Phase = Phase.BUY_SUCCESS;
		});

		// 失敗
		BillingManager.SetCallbackFuncOnFailed( (BillingManager.ERROR_CODE code, string error) => {
			// A CANCEL code goes to BUY_CANCEL and any other code to BUY_ERROR. The code string is
			// kept, which marks the request as failed.
			m_AnmConnecting.gameObject.SetActive(false);
			m_StrErrorCode = code.ToString();
			m_StrError = error;
			if (code == BillingManager.ERROR_CODE.CANCEL) {
				m_Phase = Phase.BUY_CANCEL;
			} else {
				m_Phase = Phase.BUY_ERROR;
			}
		});

		BillingConnectInfo info = new BillingConnectInfo();
		info.buyProductId = BillingItemData.GetProductId(m_TouchIdx);
		BillingManager.SendPurchaseRequest (info);
	}

	//-------------------------------------------------------------------

	private void SendRestoreRequest(){
		// Same reset as a buy request, but the outcome is decided by the action-complete callback
		// using whatever the restore callback recorded.
		m_CompleteProductID = null;
		m_FrameCount = 0;
		m_Phase = Phase.BILLING;
		m_StrErrorCode = string.Empty;
		m_AnmConnecting.gameObject.SetActive(true);

		CircleMenu.Instance.SetEnable(false);

		BillingManager.SetCallbackFuncOnRestore( (string purchase ) =>{
			m_CompleteProductID = purchase;
		});
		BillingManager.SetCallbackFuncOnActionComplete( () => {
			// 購入失敗時はここで処理する
			if(m_CompleteProductID == null || m_CompleteProductID == string.Empty) {
				// Nothing was restored. It returns to MAIN only if no failure has been reported,
				// so a BUY_ERROR or BUY_CANCEL already set by the failure callback is kept.
				if((m_StrErrorCode == string.Empty) && 
					(m_Phase != Phase.BUY_ERROR) &&
					(m_Phase != Phase.BUY_CANCEL)) {
					m_Phase = Phase.MAIN;
				}
			} else {
				// Anything restored is reported as a successful purchase.
				m_Phase = Phase.BUY_SUCCESS;
			}
			m_AnmConnecting.gameObject.SetActive(false);
		});

		// 失敗
		BillingManager.SetCallbackFuncOnFailed( (BillingManager.ERROR_CODE code, string error) => {
			m_AnmConnecting.gameObject.SetActive(false);
			m_StrErrorCode = code.ToString();
			m_StrError = error;
			if (code == BillingManager.ERROR_CODE.CANCEL) {
				m_Phase = Phase.BUY_CANCEL;
			} else {
				m_Phase = Phase.BUY_ERROR;
			}
		});
		
		BillingManager.SendRestoreRequest();
	}

	//-------------------------------------------------------------------
	
	private void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		// Touches are ignored outside MAIN, so dialogs and requests block the list.
		if(m_Phase != Phase.MAIN || !m_Enable)
		{		// ガードお願いします
			return;
		}
		
		MenuSprite icon = sprite.GetComponent<MenuSprite>();
		icon.Play(10, 13, false);
	}
	
	private void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if(m_Phase != Phase.MAIN || !m_Enable)
		{		// ガードお願いします
			return;
		}
		
		MenuSprite icon = sprite.GetComponent<MenuSprite>();
		icon.Play(14, 19, false);
		
		// The release animation above plays even for cancelled touches; only a touch that ends
		// normally inside the visible band acts.
		if(state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		if(IsOverClipRange(sprite.gameObject.transform.position))
		{
			return;
		}

		string colName = sprite.GetCollisionName();
		// The index comes from the text after the prefix, for example "shop_col_buy3" gives 3.
		// CONFIRM blocks further taps while the dialog is open.
		if(colName.IndexOf(COLNAME_BUY) != -1) {
			m_Phase = Phase.CONFIRM;
			m_TouchIdx = int.Parse(colName.Replace(COLNAME_BUY, string.Empty));
			
			string message = BillingItemData.Get(m_TouchIdx).dialogText;
			// An empty dialogText falls back to built-in text that shows the item quantity.
			if (message == string.Empty) {
				message = string.Format("ナノキューブ{0}個を購入します。\nよろしいですか？", UtilityFunc.ToStringSeparate(BillingItemData.GetNum (m_TouchIdx)));
			}
            m_Dialog.UseBG();
            // Messages with more than four lines use the medium dialog; a message with 5 parts
            // after splitting on '\n' goes there.
            if (message.Split('\n').Length > 4)
            {
                m_Dialog.DispMideum(string.Empty, message, MenuMessageDialog.Type.YesNo, (bool isYes) =>
                {
                    if (isYes)
                    {
                        m_Phase = Phase.DATE_CHECK;
                    }
                    else
                    {
                        m_Phase = Phase.MAIN;
                    }
                });
            }
            else
            {
                m_Dialog.Disp(string.Empty, message, MenuMessageDialog.Type.YesNo, (bool isYes) =>
                {
                    if (isYes)
                    {
                        m_Phase = Phase.DATE_CHECK;
                    }
                    else
                    {
                        m_Phase = Phase.MAIN;
                    }
                });
            }

			LogManager.AddLog(LogFormat.ResultsPointId("113", string.Empty));
        }
	}

	private void TouchBeganProc(MenuSpriteBase sprite)
	{
		if(m_Phase != Phase.MAIN || !m_Enable)
		{		// ガードお願いします
			return;
		}
		
		MenuSprite icon = sprite.GetComponent<MenuSprite>();
		icon.Play(10, 13, false);
	}
	
	private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if(m_Phase != Phase.MAIN || !m_Enable)
		{		// ガードお願いします
			return;
		}
		
		MenuSprite icon = sprite.GetComponent<MenuSprite>();
		icon.Play(14, 19, false);
		
		if(state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		if(IsOverClipRange(sprite.gameObject.transform.position))
		{
			return;
		}
		
		string colName = sprite.GetCollisionName();
		
		// Each legal-notice banner opens the web view at its own URL; any other name returns
		// without opening it.
		if(colName == COLNAME_KIYAKU)
		{
			// 利用規約
			m_WebView.SetUrl(ConnectDefine.GetURLWebView("static/purchasekiyaku"));
		}
		else if(colName == COLNAME_KESSAI)
		{
			// 資金決済法に基づく表記
			m_WebView.SetUrl(ConnectDefine.GetURLFundSet());
		}
		else if(colName == COLNAME_TOKUTEI)
		{
			// 特定商取引法に基づく表記
			m_WebView.SetUrl(ConnectDefine.GetURLTradeLaw());
		}
		else
		{
			return;
		}
		m_WebView.Open();
		// WEBVIEW holds until Update sees the web view closed, then returns to MAIN.
		m_Phase = Phase.WEBVIEW;
	}

	/// <summary>
	/// スクロールバーの当たり判定用の座標をセット
	/// </summary>
	public void SetClipPos(float top, float btm) {
		// Both values are world y limits; IsOverClipRange shifts them by the current scroll
		// offset.
		m_ClipTop = top;
		m_ClipBottom = btm;
	}

	/// <summary>
	/// スクロール量を渡してあげる必要があります
	/// </summary>
	/// <param name="offset"></param>
	public void UpdateScrollOffset(float offset) {
		m_ScrollOffset = offset;
	}

	/// <summary>
	/// スクロール座標を渡せば範囲外ならば　TRUE　を返す
	/// </summary>
	/// <returns><c>true</c>, if over clip range, <c>false</c> otherwise.</returns>
	bool IsOverClipRange(Vector3 pos) {
		// Both bounds are exclusive and move with the scroll. With top 568, bottom -568 and offset
		// 200, only y strictly between -368 and 768 counts as visible.
		if(pos.y >= m_ClipTop + m_ScrollOffset) {
			return true;
		}
		if(pos.y <= m_ClipBottom + m_ScrollOffset) {
			return true;
		}
		return false;
	}

	public void LoadStart() {
		// Counters are reset so that a retry after a load error starts over. Every key is
		// requested, and each callback counts toward completion even on failure.
		m_IsLoaded = 0;
		m_IsError = false;

		m_Phase = Phase.LOAD;

		foreach (KeyValuePair<string, Texture> kv in m_TexList) {
			AssetBundleManager.LoadResource(kv.Key, (res) => {
				m_IsLoaded++;
				if (res == null) {
					m_IsError = true;
					return;
				}
				// The texture is stored under the resource's own name, which must match the
				// requested key or the slot stays null.
				string listName = res.name;
				if (m_TexList.ContainsKey(listName))
				{
					m_TexList[listName] = res as Texture2D;
				}
			}, AssetBundleManager.TYPE.AD_HOC);
		}
	}


	bool LoadCheck() {
		// With no images to load, the count is 0 and this returns true at once.
		if(m_IsLoaded < m_TexList.Count)
			return false;
		return true;
	}

	public bool IsStandBy() {
		if(!LoadCheck())
			return false;
		// The shop is ready only after loading has finished and the phase has moved past the load
		// states, which normally means WAIT.
		if(m_Phase == Phase.LOAD_ERROR || m_Phase == Phase.LOAD || m_Phase == Phase.LOAD_WAIT)
			return false;
		return true;
	}

	public void Setup() {
		// Load must already have run, so that m_ShopRoot exists; call this only after IsStandBy
		// returns true.
		m_Phase = Phase.MAIN;
		m_ShopRoot.SetActive(true);
	}

}
