/*
 * Runs the present box menu state: it fetches the present list from the server, builds one
 * scrollable row per present, and lets the player receive a single present or all of them. Update
 * drives a phase machine (IN, CONNECT_GETLIST, MAIN, RECIVE_ONE or RECIVE_ALL, CONNECT,
 * VIEW_GETMESSAGE, VIEW_DIALOG, RESET_LIST), and network and dialog callbacks move it from one
 * phase to the next. m_PointerDic maps a row index to the PresentListItem built from
 * PresentDataManager. m_TouchAreaIndex selects one row, or all rows when it is -1, for the receive
 * request. After a receive, a row whose present no longer exists in PresentDataManager counts as
 * received and any other row as failed, and the list is then torn down and rebuilt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// プレゼントBOXステート.
/// </summary>
public class MenuStatePresentBox : MenuStateBase
{
	/// <summary>
	/// フェーズ.
	/// </summary>
	public enum Phase
	{
		IN = 0,					// イン.
		/// <summary>
		/// Waits for the list fetch that IN starts, and is entered only after the intro time has
		/// passed.
		/// </summary>
		CONNECT_GETLIST,
		MAIN,					// メインループ.

		RESET_LIST,
		CONNECT,				// 通信.
		/// <summary>
		/// Has no case in Update, so the state idles here until the retry dialog's callback sets a
		/// new phase.
		/// </summary>
		CONNECT_ERROR,			// 通信エラー.

		VIEW_GETMESSAGE,		// 受け取りメッセージ.
		RECIVE_ONE,
		RECIVE_ALL,
		/// <summary>
		/// Idle phase while the result dialog is open; the dialog's OK callback moves on to
		/// RESET_LIST.
		/// </summary>
		VIEW_DIALOG,
		/// <summary>
		/// Entered when the fetched list is empty; its dialog leaves the state through the return
		/// path.
		/// </summary>
		NO_PRESENT,
		END,					// 終了.
	}

	/// <summary>
	/// One row of the list. The constructor reads present idx from PresentDataManager, picks its
	/// item type, and builds the row's sprites and texts under root. It keeps the type, id and
	/// quantity for the receive result.
	/// </summary>
	public class PresentListItem
	{
		public string presentID ;
		public GameDefine.ItemType m_ItemType;
		public int m_Param = 0;
		public string m_ItemID ;
		private int m_ItemIdx;
		public GameObject m_ItemRoot;
		public GameObject m_ItemIcon;
		public GameObject TextSpriteName;
		public GameObject TextSpriteDate;
		public GameObject TextSpriteReason;

		// Use this for initialization
		public PresentListItem(GameObject root, int layer, int idx, Vector3 pos, MenuSpriteBase.TouchBeganProc beganProc, MenuSpriteBase.TouchEndedProc endProc) {
			m_ItemIdx = idx;
			T_present data = PresentDataManager.Get(idx);
			presentID = data.present_id ;

			// アイテムタイプ
			GameDefine.ItemType itemType = GameDefine.ItemType.MONEY;
			// The type comes from the first field that is set, in this order: jewel, money, pilot,
			// robot, design robot, parts, chip, dog tag, item. MONEY stays as the default when
			// none match. For example, jewel "0" with money "500" gives MONEY, and jewel "30"
			// gives CUBE whatever else is set.
			if(data.jewel != "0"){
				itemType = GameDefine.ItemType.CUBE;
			}else if(data.money != "0"){
				itemType = GameDefine.ItemType.MONEY;
			}else if(data.pilot_id != "-1"){
				itemType = GameDefine.ItemType.PILOT;
			}else if(data.robot_id != "-1"){
				itemType = GameDefine.ItemType.ROBO;
			}else if(data.design_robot_id != "-1" && data.design_robot_id != string.Empty){
				itemType = GameDefine.ItemType.ROBOPLAN;
			}else if(data.robot_parts_id != "-1"){
				itemType = GameDefine.ItemType.ROBOPARTS;
			}else if(data.custom_tip_id != "-1" ){
				itemType = GameDefine.ItemType.CUSTOMCHIP;
			}else if(data.dog_tag_id != "-1"){
				itemType = GameDefine.ItemType.DOGTAG;
			}else if(data.item_id != "-1"){
				itemType = GameDefine.ItemType.OTHER;
			}

			m_ItemType = itemType;

			// ルートオブジェクト
			m_ItemRoot = new GameObject( "Item" + idx );
			m_ItemRoot.transform.parent = root.transform;
			// pos comes from CreatePresentList, which spaces the rows 159 apart downward.
			m_ItemRoot.transform.localPosition = pos;

			// ラベル
			MenuSprite spriteLabel = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			Transform labelTransform = spriteLabel.transform;
			labelTransform.parent = m_ItemRoot.transform;
			labelTransform.localPosition = new Vector3(15f, 0f, 5f);
			spriteLabel.ChangeAnime("ssa/Menu/Other/assets/present_waku_anime_1_ssa", 1 );

			// 一つだけ受け取るラベル.
			MenuSprite spriteOne = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			spriteOne.transform.parent = m_ItemRoot.transform;
			spriteOne.transform.localPosition = new Vector3(220f, -10f, 0f);
			// The get button rests on frame 0 until touched; the owning state's handlers play its
			// press and release frames.
			spriteOne.SetPlayAtStart(false);
			spriteOne.ChangeAnime("ssa/Menu/Other/assets/button_get_ssa", 1 );
			spriteOne.Stop(0);

			// タッチ用
			spriteOne.CreateCollision( COL_ITEMGET + idx.ToString() );
			spriteOne.SetCollisionPosOffset (new Vector2(0f, 0f));
			// The handlers come from the owning state, so the button only animates while the state
			// is in MAIN.
			spriteOne.m_TouchBeganProc = beganProc;
			spriteOne.m_TouchEndedProc = endProc;

			// アイテムアイコン
			string itemName = "test";
			m_ItemIcon = new GameObject("ItemIcon");
			m_ItemIcon.transform.parent = m_ItemRoot.transform;
			m_ItemIcon.transform.localPosition = new Vector3(-220, 0f, 0f);
			// Each branch sets m_ItemID, the display name and m_Param, the quantity that is later
			// summed in the receive result.
			switch(itemType){
			case GameDefine.ItemType.ROBO:
			case GameDefine.ItemType.ROBOPLAN:
				DrawIcon.CreateIconTrailBG(m_ItemIcon, false);
				M_robot robotData;
				// A robot plan looks up the robot table by its design id and adds a plan-type
				// badge from the robot's attribute; a robot uses robot_id directly.
				if(itemType == GameDefine.ItemType.ROBOPLAN){
					m_ItemID = data.design_robot_id;
					robotData = RobotTable.Get(m_ItemID);
					DrawIcon.CreateIconPlanType(m_ItemIcon, int.Parse(robotData.attr_id), false);
				}else{
					m_ItemID = data.robot_id;
					robotData = RobotTable.Get(m_ItemID);
				}
	            MenuSprite thumbnail = DrawIcon.CreateIconTrail(m_ItemIcon, int.Parse(m_ItemID));

				DrawIcon.CreateIconFrameSmallGrade(m_ItemIcon, int.Parse(robotData.rarity), int.Parse(robotData.attr_id), false,false);

				// For both robot kinds the raid badge is looked up by robot_id, and it is drawn
				// only when a main raid entry exists.
				T_raid_killer killer = RaidAttackerManager.GetMainRaid(int.Parse(data.robot_id));
				if (killer != null)
				{
					DrawIcon.CreateIconRaidAttacker(m_ItemIcon, false, int.Parse(killer.boss_category_id));
				}

				itemName = StringTable.Instance.GetText(robotData.name_text_id);
				// A quantity suffix is added only when the quantity is above 1, so 3 robots read
				// as the name followed by × 3, while a single robot shows the bare name.
				if(int.Parse (data.robot_quantity) > 1){
					itemName = itemName + "× " + data.robot_quantity;
				}
				m_Param = int.Parse (data.robot_quantity);
				break;

			case GameDefine.ItemType.PILOT:
				m_ItemID = data.pilot_id;
				string pilotID = data.pilot_id;
				string rarityID = data.pilot_rarity;

				DrawIcon.CreateIconPilotBG(m_ItemIcon, false);
				MenuSprite pilotThumb = DrawIcon.CreateIconPilot(m_ItemIcon, int.Parse(pilotID), int.Parse(rarityID));

				M_pilot_rarity data_pilot = PilotTable.Get(pilotID, rarityID);
				DrawIcon.CreateIconFrameLargeGrade(m_ItemIcon, int.Parse(rarityID), int.Parse(data_pilot.attr_id), false);

				itemName = StringTable.Instance.GetText(data_pilot.name_text_id);
				// Pilot presents carry no quantity field, so each one counts as 1.
				m_Param = 1 ;
				break;

			case GameDefine.ItemType.ROBOPARTS:
				m_ItemID = data.robot_parts_id;
				string partsId = data.robot_parts_id;
				M_robot_parts dataParts = RobotPartsTable.Get(partsId);

				DrawIcon.CreateIconTrailBG(m_ItemIcon, true);
				DrawIcon.CreateIconParts(m_ItemIcon, int.Parse(partsId));
				DrawIcon.CreateIconPartsType(m_ItemIcon, RobotPartsTable.GetPartsType(dataParts), RobotPartsTable.GetArmyType(dataParts), false);

				DrawIcon.CreateIconFrameSmallGrade(m_ItemIcon, int.Parse(dataParts.rarity), int.Parse(dataParts.attr_id), false,false);

				itemName = StringTable.Instance.GetText(dataParts.name_text_id);
				if(int.Parse(data.robot_parts_quantity) > 1){
					itemName = itemName + "× " + data.robot_parts_quantity;
				}
				m_Param = int.Parse (data.robot_parts_quantity);
				break;

			case GameDefine.ItemType.CUSTOMCHIP:
				m_ItemID = data.custom_tip_id;
				DrawIcon.CreateIconChip(m_ItemIcon, int.Parse(data.custom_tip_id));
				M_custom_tip dataChip = ChipTable.Get(data.custom_tip_id);
				DrawIcon.CreateIconFrameNonArmy(m_ItemIcon, int.Parse(dataChip.rarity), false);

				itemName = StringTable.Instance.GetText(dataChip.name_text_id);
				if(int.Parse(data.custom_tip_quantity) > 1){
					itemName = itemName + "× " + data.custom_tip_quantity;
				}
				m_Param = int.Parse (data.custom_tip_quantity);
				break;

			case GameDefine.ItemType.DOGTAG:
				m_ItemID = data.dog_tag_id;
				DrawIcon.CreateIconDogtag(m_ItemIcon, int.Parse(data.dog_tag_id));
				M_dog_tag dataDog = DogtagTable.Get(data.dog_tag_id);
				DrawIcon.CreateIconFrameSmallGrade(m_ItemIcon, int.Parse(dataDog.rarity), int.Parse(dataDog.attr_id), false,false);

				itemName = StringTable.Instance.GetText(dataDog.name_text_id);
				if(int.Parse(data.dog_tag_quantity) > 1){
					itemName = itemName + "× " + data.dog_tag_quantity;
				}
				m_Param = int.Parse (data.dog_tag_quantity);
				break;

			// マネー類はここにまとめる
			default:
				// CUBE, MONEY and OTHER share one item-icon sprite whose frame is chosen below; -1
				// means no frame was found.
				int itemIconImageId = -1;
				MenuSprite itemIcon = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				Transform itemIconTransform = itemIcon.transform;
				itemIconTransform.parent = m_ItemIcon.transform;
				itemIconTransform.localPosition = new Vector3(0f, 0f, 0f);
				itemIcon.SetPlayAtStart(false);
				itemIcon.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1 );

				switch(itemType){
				case GameDefine.ItemType.CUBE:
					// CUBE and MONEY have no item id, so m_ItemID is "-1" and the frame comes from
					// the fixed icon kinds 9 and 10.
					m_ItemID = "-1";
					itemIconImageId = MenuCharacter.GetItemIconFrame( 9, "-1" );
					itemName = StringTable.Instance.GetText("billing_item") + " " + string.Format(StringTable.Instance.GetText("item_quantity"),UtilityFunc.ToStringSeparate(data.jewel));
					m_Param = int.Parse (data.jewel);
					break;
				case GameDefine.ItemType.MONEY:
					m_ItemID = "-1";
					itemIconImageId = MenuCharacter.GetItemIconFrame( 10, "-1" );
					itemName = UtilityFunc.ToStringSeparate(data.money)  + StringTable.Instance.GetText("money");
					m_Param = int.Parse (data.money);
					break;
				case GameDefine.ItemType.OTHER:
					m_ItemID = data.item_id;
					M_item itemData = ItemTable.Get(data.item_id);
					// When the item is missing from ItemTable, the frame id stays -1 and the icon
					// is hidden below.
					if(itemData == null){
						break;
					}
		        	itemIconImageId = ItemTable.GetItemImgFrame(itemData) ;
		        	itemName = ItemTable.GetItemName(itemData) + string.Format(StringTable.Instance.GetText("item_quantity"), data.item_quantity);
					m_Param = int.Parse (data.item_quantity);
					break;
				}

				// フレーム
				if( itemIconImageId != -1 ){
					itemIcon.Stop( itemIconImageId );
				}else{
					itemIcon.gameObject.SetActive(false);
				}

				break;
			}

			// アイテム名テキスト
	        MenuText itemNameText = MenuSceneMain.InstantiateMenuText().GetComponent<MenuText>();
	        itemNameText.transform.parent = m_ItemRoot.transform;
	        itemNameText.transform.localPosition = new Vector3(-155f, 30f, 0.0f);
	        itemNameText.SetAnchor( TextAnchor.LowerLeft );
	        itemNameText.SetAlignment( TextAlignment.Left );
			itemNameText.SetCharacterSize( 11.5f );
	        itemNameText.SetText( itemName );

			// 受け取り日時
			string datetimeText = string.Empty ;
			// present_at is parsed as Unix seconds and shifted by the UTC offset before being
			// formatted as year/month/day hour:minute.
			datetimeText = UtilityFunc.ConvertUnixTimeToString( int.Parse(data.present_at) + UtilityFunc.GetUtcOffset() , "yyyy/MM/dd HH:mm");
			TextSpriteDate = MenuSceneMain.InstantiateMenuText();
			TextSpriteDate.transform.parent = m_ItemRoot.transform;
			TextSpriteDate.transform.localPosition = new Vector3(115, -50, -15);
			TextSpriteDate.GetComponent<MenuText>().SetColor(new Color(0.7f,0.7f,0.7f,1.0f));
			TextSpriteDate.GetComponent<MenuText>().SetCharacterSize (9);
			TextSpriteDate.GetComponent<MenuText>().SetAnchor(TextAnchor.MiddleRight);
			TextSpriteDate.GetComponent<MenuText>().SetAlignment(TextAlignment.Right);
			TextSpriteDate.GetComponent<MenuText>().SetText(datetimeText);

			// 受け取り理由
			string reasonText = ConnectBase.ReplaceUTF16( data.subject ) ;
			TextSpriteReason = MenuSceneMain.InstantiateMenuText();
			TextSpriteReason.transform.parent = m_ItemRoot.transform;
			TextSpriteReason.transform.localPosition = new Vector3(-145, 15, -10);
			TextSpriteReason.GetComponent<MenuText>().SetLineSpacing(0.7f);
			TextSpriteReason.GetComponent<MenuText>().SetCharacterSize (11);
			TextSpriteReason.GetComponent<MenuText>().SetAnchor(TextAnchor.UpperLeft);
			TextSpriteReason.GetComponent<MenuText>().SetAlignment(TextAlignment.Left);
			TextSpriteReason.GetComponent<MenuText>().SetText( "<color=white>" + reasonText + "</color>");

			// The layer is applied last and recursively from the row root, so every child created
			// above gets the scroll menu layer.
			MenuSceneMain.SetLayer(m_ItemRoot, layer, true );
		}

	    private void thumb_TouchBeganProc(MenuSpriteBase sprite)
	    {
	        sprite.transform.localScale = new Vector3(1.01f,1.01f,1.0f);
	    }

	    private void thumb_TouchEndedProc(MenuSpriteBase sprite,TouchScreen.TouchState state)
	    {
	        sprite.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
	    }
	}

    /// <summary>
    /// One received or failed present: item type, item id and quantity, copied from a row so that
    /// the result can be shown after the rows are destroyed.
    /// </summary>
    private struct ReciveData
    {
		public ReciveData(GameDefine.ItemType t, string i, int p)
        {
			Type = t;
			Id = i;
			Param = p;
        }
		public GameDefine.ItemType Type;
		public string Id;
		public int Param ;
    }

	// 定数		
	private const string COL_ITEMGET = "col_presentbox_item";	// コリジョン名.
	/// <summary>
	/// Off-screen positions: the scene root sits at y 250 and the owned-count frame at x 300; Init
	/// tweens both to 0, and StateOut tweens them back.
	/// </summary>
	private const int TOPICON_CLOSE_YPOS = 250;
	private const int OWNTEXT_CLOSE_XPOS = 300;
	private GameObject				m_Root ;				// ルートオブジェクト.
	private GameObject				m_ItemRoot ;			// ルートオブジェクト.
	private GameObject				m_SceneRoot ;			// ルートオブジェクト.
	private MenuScroll				m_MenuScroll ;
	private MenuSceneMain.MenuState m_NextState ;			// 次のステート.
	/// <summary>
	/// Holds the row index of the present to receive, or -1 to receive all; CONNECT and its
	/// response handler read it.
	/// </summary>
	private int						m_TouchAreaIndex;

	/// <summary>
	/// Saved on every MAIN frame so that a rebuilt list reopens at the same scroll position.
	/// </summary>
	private float					m_ScrollPosY;
	/// <summary>
	/// Number of rows built by CreatePresentList; the receive-all loop walks exactly this many keys
	/// of m_PointerDic.
	/// </summary>
	private int						m_PresentNum;
	private GameObject				m_OwnTextObj;
	private MenuText				m_OwnNum;
	/// <summary>
	/// Maps a row index to its row; it is cleared and refilled on each rebuild.
	/// </summary>
	public Dictionary<int, PresentListItem> m_PointerDic;

	/// <summary>
	/// Filled by the receive response, read by VIEW_GETMESSAGE, and cleared again on entering MAIN.
	/// </summary>
	private List<ReciveData> m_SuccessItem = new List<ReciveData>();
	private List<ReciveData> m_FailedItem = new List<ReciveData>();

	public MenuStatePresentBox(MenuSceneMain parent) : base(parent) {
	}

	/// <summary>
	/// リソース破棄.
	/// </summary>
	~MenuStatePresentBox() {
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Init() {
		// None means that no state change is requested when END finishes.
		m_NextState = MenuSceneMain.MenuState.None ;

		//プレゼント数字を見たら消す
		UserStatusManager.Get().present_new = false;

		m_PointerDic = new Dictionary<int, PresentListItem>();

        //戻るボタン
        m_ParentScene.SetReturnObjRenderEnable(true);

		// ルートオブジェクトを作る.
		m_Root = new GameObject( "State_PresentBox" );
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f );

		// シーン
		m_SceneRoot = new GameObject( "SceneRoot" );
		m_SceneRoot.transform.parent = m_Root.transform;
		// The scene starts at its off-screen height and slides to 0 over StateChangeSec, while the
		// owned-count frame slides in from the right.
		m_SceneRoot.transform.localPosition = new Vector3(0f, TOPICON_CLOSE_YPOS, 0f );
		CreateScene( m_SceneRoot, new Vector3(0f, 0f, 0f));

		// アイテム
		ListItemIn( m_ItemRoot, 0, MenuStateBase.DIR.LEFT );
		iTween.MoveTo( m_SceneRoot, iTween.Hash("y",0, "islocal",true,"easeType","easeOutExpo","loopType","none","time",MenuStateBase.StateChangeSec) );
		iTween.MoveTo( m_OwnTextObj, iTween.Hash("x",0, "islocal",true,"easeType","easeOutExpo","loopType","none","time",MenuStateBase.StateChangeSec) );

		// The circle menu stays disabled until the first frame of MAIN.
		CircleMenu.Instance.SetEnable (false);
	}

	/// <summary>
	/// 戻るボタンを押したときの処理.
	/// </summary>
	public override void ProcReturnBtn() {
		// The return target is the previous state; StateOut plays the exit animation and END
		// performs the change.
		m_NextState = m_ParentScene.GetPrevState();
		StateOut();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update() {
		switch((Phase)GetPhase())
		{
			case Phase.IN:
				// The list request starts on the first IN frame, in parallel with the intro tween.
				// The phase only advances after StateChangeSec, so the list is never built before
				// the slide-in ends.
				if( IsInitPhase() == true ) {
					m_ConnectFinish = false;
					ConnectGetList();
				}
				if( GetPhaseSec() > StateChangeSec ) {
					SetPhase( (int)Phase.CONNECT_GETLIST );
				}
				break;
			case Phase.CONNECT_GETLIST:
				if(m_ConnectFinish)
				{
					// MAIN is set before the list is built so that an empty list's NO_PRESENT, set
					// inside CreatePresentList, wins.
					SetPhase((int)Phase.MAIN);
					CreatePresentList();
				}
				break;
			case Phase.MAIN:
				if( IsInitPhase() == true ){
					m_SuccessItem.Clear();
					m_FailedItem.Clear();
					CircleMenu.Instance.SetEnable (true);
				}

				// A tapped row comes back as a collision index in the scroll; its collision name
				// minus COL_ITEMGET is the m_PointerDic key.
				if(m_MenuScroll.UpdateScroll(true)){
					m_TouchAreaIndex = m_MenuScroll.GetTouchItemIdx();
					if(m_TouchAreaIndex !=-1){
						string areaID = m_MenuScroll.GetCollisionIndexName( m_TouchAreaIndex ) ;
						areaID = areaID.Replace(COL_ITEMGET,string.Empty);
						m_TouchAreaIndex = int.Parse(areaID);
						//一つだけ受け取るフェーズに遷移する
						SetPhase( (int)Phase.RECIVE_ONE );
						break;
					}
				}
				m_ScrollPosY = m_MenuScroll.GetScrollOffset();

				break;
			case Phase.NO_PRESENT:
				if( IsInitPhase() == true )
				{
					//ボタンを押せないようにする
					m_ParentScene.SetButtonEnable(false);
					CircleMenu.Instance.SetEnable (false);
					m_ParentScene.MessageDialogUseBG();
					// The OK callback re-enables the buttons and leaves through ProcReturnBtn,
					// since there is nothing to receive.
					m_ParentScene.DispMessageDialog( StringTable.Instance.GetText("menu_present_no_list"), MenuMessageDialog.Type.Ok, (bool isYes) => {
						m_ParentScene.SetButtonEnable(true);
						ProcReturnBtn();
						}
						);
				}
				break;
			case Phase.RECIVE_ONE:
				if( IsInitPhase() == true ) {
					// Receive one and receive all log different ids. RECIVE_ONE keeps the row
					// index that MAIN set.
					LogManager.AddLog(LogFormat.ResultsPointId("48",string.Empty));
					SetPhase((int)Phase.CONNECT);
				}

				break;

			case Phase.RECIVE_ALL:
				if( IsInitPhase() == true ) {
					// -1 tells CONNECT to send an empty present id and tells the response handler
					// to check every row.
					m_TouchAreaIndex = -1 ;
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
					LogManager.AddLog(LogFormat.ResultsPointId("47",string.Empty));
					SetPhase((int)Phase.CONNECT);
				}

				break;
			case Phase.VIEW_GETMESSAGE:
				if( IsInitPhase() == true ) {
					// The count is read again after the receive and the old rows are removed;
					// RESET_LIST rebuilds them once the dialog closes.
					m_PresentNum = PresentDataManager.Length();
					DeletePresentList();
					m_ParentScene.UpdateUITop(true);
					string message = string.Empty;
					if (m_SuccessItem.Count > 0) {
						SoundPlayer.PlaySE(Sound.SE.SE062_MN_GIFT);
						// Quantities are summed per display label, so money presents of 500 and
						// 300 give one line, money × 800. OTHER items are keyed by their own name
						// and stay separate, and an empty label is skipped.
						Dictionary<string, int> dic = new Dictionary<string, int>();
						for (int idx = 0; idx < m_SuccessItem.Count; idx++) {
							string raw = string.Empty;
							ReciveData data = m_SuccessItem[idx];
							switch (data.Type) {
							case GameDefine.ItemType.CUBE:
								raw = StringTable.Instance.GetText ("billing_item");
								break;
							case GameDefine.ItemType.MONEY:
								raw = StringTable.Instance.GetText ("money");
								break;
							case GameDefine.ItemType.DOGTAG:
								raw = StringTable.Instance.GetText ("evol_item");
								break;
							case GameDefine.ItemType.CUSTOMCHIP:
								raw = StringTable.Instance.GetText ("chip_generic");
								break;
							case GameDefine.ItemType.ROBOPARTS:
								raw = StringTable.Instance.GetText ("parts_generic_simple");
								break;
							case GameDefine.ItemType.PILOT:
								raw = StringTable.Instance.GetText ("pilot_generic");
								break;
							case GameDefine.ItemType.ROBO:
								raw = StringTable.Instance.GetText ("robo_generic");
								break;
							case GameDefine.ItemType.ROBOPLAN:
								raw = StringTable.Instance.GetText ("menu_detail_plan");
								break;
							case GameDefine.ItemType.OTHER:
								ReciveData o_data = m_SuccessItem[idx];
								raw = ItemTable.GetItemName(o_data.Id);
								break;
							}
							if(raw == string.Empty) continue;

							if (dic.ContainsKey(raw) == true) {
								dic[raw] += m_SuccessItem[idx].Param;
							}
							else {
								dic.Add(raw, m_SuccessItem[idx].Param);
							}
						}

						// The message is the completion text, a blank line, then one line per
						// label; currency lines use digit separators.
						message = StringTable.Instance.GetText("menu_present_get_complete");
						message += "\n";
						foreach (var pair in dic) {
							if (pair.Key == StringTable.Instance.GetText ("billing_item") || pair.Key == StringTable.Instance.GetText ("money")) {
								message += ("\n" + pair.Key + " × " + UtilityFunc.ToStringSeparate(pair.Value));
							} else {
								message += ("\n" + pair.Key + " × " + pair.Value);
							}
						}
					}

					// If some presents succeeded, a failure adds a general note. If none did, the
					// error template is filled with a category: the generic label for a single
					// failed chip, part or robot, and otherwise a fixed literal.
					if (m_FailedItem.Count > 0) {
						if (m_SuccessItem.Count > 0) {
							message += "\n\n";
							message += StringTable.Instance.GetText ("menu_present_get_error_all");
						} else {
							string s = StringTable.Instance.GetText ("menu_present_get_error");
							string raw = string.Empty;
							if (m_FailedItem.Count > 1) {
								raw = "所持枠";
							} else {
								switch (m_FailedItem [0].Type) {
								case GameDefine.ItemType.CUSTOMCHIP:
									raw = StringTable.Instance.GetText ("chip_generic");
										break;
								case GameDefine.ItemType.ROBOPARTS:
									raw = StringTable.Instance.GetText ("parts_generic_simple");
										break;
								case GameDefine.ItemType.ROBO:
									raw = StringTable.Instance.GetText ("robo_generic");
										break;
								default:
									raw = "所持枠";
									break;
								}
							}
							s = string.Format (s, raw);
							message += s;
						}
					}

					m_ParentScene.MessageDialogUseBG();
					// 大きいダイアログだよー
					if( (message.Split ('\n').Length) > 8 ){
						m_ParentScene.DispMessageDialogLarge( message, MenuMessageDialog.Type.Ok, (bool isYes) => { SetPhase( (int)Phase.RESET_LIST ); }
						);
					}else 
					// 中くらいだよー
					if( (message.Split ('\n').Length) > 3 ){
						m_ParentScene.DispMessageDialogMideum( message, MenuMessageDialog.Type.Ok, (bool isYes) => { SetPhase( (int)Phase.RESET_LIST ); }
						);
					}else{
						m_ParentScene.DispMessageDialog( message, MenuMessageDialog.Type.Ok, (bool isYes) => { SetPhase( (int)Phase.RESET_LIST ); }
						);
					}

					// VIEW_DIALOG waits here, and each dialog's OK callback sets RESET_LIST.
					SetPhase((int)Phase.VIEW_DIALOG);
				}
				break;


			case Phase.CONNECT:

				if(IsInitPhase()==true)
				{
					string presentID = string.Empty;
					// An empty present id is sent for receive all.
					if(m_TouchAreaIndex != -1){
						presentID = m_PointerDic[m_TouchAreaIndex].presentID;
					}

					//通信中表示
					m_ParentScene.SetActiveConnecting(true);
					// On success, each affected row is judged by whether its present still exists
					// in PresentDataManager after the call. A present that is gone counts as
					// received, and one that is still there counts as failed.
					new ConnectReceivePresent(m_ParentScene, presentID, delegate(ConnectBase connect, ResponseData response){
						m_ParentScene.SetActiveConnecting(false);
						//受け取りに成功
						if(response.result){
							Debug.Log( "ConnectReceivePresent Complete !" );
							if(m_TouchAreaIndex != -1){
								GameDefine.ItemType itemType = m_PointerDic[m_TouchAreaIndex].m_ItemType;
								int itemNum =  m_PointerDic[m_TouchAreaIndex].m_Param;
								string itemID = m_PointerDic[m_TouchAreaIndex].m_ItemID;
								if (PresentDataManager.IsPresentExist (m_PointerDic [m_TouchAreaIndex].presentID) == false) {
									m_SuccessItem.Add (new ReciveData (itemType, itemID, itemNum));
								} else {
									m_FailedItem.Add (new ReciveData (itemType, itemID, itemNum));
								}
							}else{
								for (int i = 0; i < m_PresentNum; ++i) {

									GameDefine.ItemType itemType = m_PointerDic[i].m_ItemType;
									int itemNum =  m_PointerDic[i].m_Param;
									string itemID = m_PointerDic[i].m_ItemID;

									if (PresentDataManager.IsPresentExist (m_PointerDic [i].presentID) == false) {
										m_SuccessItem.Add (new ReciveData (itemType, itemID, itemNum));
									} else {
										m_FailedItem.Add (new ReciveData (itemType, itemID, itemNum));
									}
								}
							}
							SetPhase((int)Phase.VIEW_GETMESSAGE);
						}
						//通信エラー
						else{
							// Retry sets CONNECT again, and its first frame sends the same request
							// with the unchanged m_TouchAreaIndex.
							SetPhase((int)Phase.CONNECT_ERROR);
							//通信エラーダイアログ再表示メッセージ表示.
							m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry, 
								(bool isYes) => {SetPhase((int)Phase.CONNECT);} ); 
						}
					});
				}

			break;
			case Phase.RESET_LIST:
				// Rebuilds the rows and scroll destroyed in VIEW_GETMESSAGE, again setting MAIN
				// first so that an empty result goes to NO_PRESENT.
				SetPhase((int)Phase.MAIN);
				CreatePresentList();
				break;
			case Phase.VIEW_DIALOG :
				
				break;
			case Phase.END:
				// Waits for the exit tween from StateOut before requesting the next state and
				// finishing.
				if( GetPhaseSec() > StateChangeSec ) {
					if( m_NextState != MenuSceneMain.MenuState.None ){
						ReqChangeState( m_NextState );
					}
					SetFinishState(true);
				}
				break;
		}
	}

	/// <summary>
	/// ステートを出て行く時の準備.
	/// </summary>
	public override void StateOut() {
		SetPhase( (int)Phase.END );
		// The rows slide out to the right while END counts down StateChangeSec.
		ListItemOut( m_ItemRoot, 0, MenuStateBase.DIR.RIGHT );

		iTween.MoveTo( m_SceneRoot, iTween.Hash("y",TOPICON_CLOSE_YPOS, "islocal",true,"easeType","easeOutExpo","loopType","none","time",MenuStateBase.StateChangeSec) );
		iTween.MoveTo( m_OwnTextObj, iTween.Hash("x",OWNTEXT_CLOSE_XPOS, "islocal",true,"easeType","easeOutExpo","loopType","none","time",MenuStateBase.StateChangeSec) );
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	public override void Destroy() {
		// Destroying m_Root also removes the scene, the owned-count frame, the scroll and the rows
		// parented under it.
		UnityEngine.Object.Destroy( m_Root );
		m_Root = null;
	}

	/// <summary>
	/// アイテムリスト生成.
	/// </summary>
	public void CreatePresentList()
	{
		int layer = MenuSceneMain.GetLayerScrollMenu();

		//スクロールを作る
		m_MenuScroll = MenuSceneMain.InstantiateMenuScroll().GetComponent<MenuScroll>() ;
		m_MenuScroll.transform.parent = m_Root.transform;
		// The scroll is created at the saved m_ScrollPosY so that a rebuild keeps the player's
		// position.
		m_MenuScroll.Create( layer, m_ScrollPosY, new Vector2(0,-125),new Vector2(640, 700),true,string.Empty, 0.0f);

		//スクロール内に表示するオブジェクトを作る
		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_Root.transform;
		m_ItemRoot.transform.localPosition = new Vector3(-30,150,0);


		m_PointerDic.Clear();
		m_PresentNum = PresentDataManager.Length();
		if(m_PresentNum > 0){

			int addScrollHeight = 0;
			int itemHeight = 159;
			TouchCollisionManager tcmInstance = TouchCollisionManager.Instance;
			for(int idx=0; idx<m_PresentNum;idx++){
				addScrollHeight += itemHeight;
				// After each row is created, its collision position is read back and registered
				// with the scroll, so a tap maps to that row's index.
				m_PointerDic[idx] = new PresentListItem(m_ItemRoot,layer,idx, new Vector3(0, -idx * itemHeight,0),new MenuSpriteBase.TouchBeganProc(ItemTouchBeganProc), new MenuSpriteBase.TouchEndedProc(ItemTouchEndedProc) );
				Vector2 pos = tcmInstance.GetPosition( COL_ITEMGET + idx.ToString() );
				m_MenuScroll.AddCollisionList( COL_ITEMGET + idx.ToString(), pos );
			}
			// The height is the number of rows times 159 plus half a row (79 in integer division);
			// 3 presents give 477 + 79 = 556.
			addScrollHeight += itemHeight / 2;
			//スクロールの長さを設定
			m_MenuScroll.SetScrollHeight(m_ItemRoot, addScrollHeight);
		}
		else {
			SetPhase((int)Phase.NO_PRESENT);
		}

		if( m_OwnNum != null ) {
			// Shows the present count over a fixed 100, e.g. 12/100.
			m_OwnNum.SetText( m_PresentNum + "/" + 100 );
		}
	}

	/// <summary>
	/// プレゼントリストを削除.
	/// </summary>
	private void DeletePresentList()
	{
		// The collision list is cleared before the objects it refers to are destroyed.
		m_MenuScroll.ClearCollisionList();
		UnityEngine.Object.Destroy( m_ItemRoot ) ;
		m_ItemRoot = null ;

		UnityEngine.Object.Destroy (m_MenuScroll.gameObject);
		m_MenuScroll = null;
	}

	/// <summary>
	/// krieger持ちすぎてない？
	/// </summary>
	private bool IsOverTrailMax(int getNum){
		int trailNum = UserHasTrailKriegerManager.Length();
		int trailMax = int.Parse(UserStatusManager.Get().robot_storage_count);
		// Returns true when the owned count plus getNum reaches or passes the storage count; 95
		// owned plus 5 with a storage count of 100 gives true.
		if(trailNum + getNum >= trailMax){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Set by the list response callback and polled in CONNECT_GETLIST.
	/// </summary>
	private bool m_ConnectFinish ;
	private void ConnectGetList()
	{
		m_ConnectFinish = false;
		//通信中表示
		m_ParentScene.SetActiveConnecting(true);
		new ConnectGetPresentList(m_ParentScene, delegate(ConnectBase connect, ResponseData response){
			m_ParentScene.SetActiveConnecting(false);
			if(response.result){
				m_ConnectFinish = true;
			}else{
				// On failure, the retry dialog restarts the request and returns to CONNECT_GETLIST
				// to wait on the flag again.
				SetPhase((int)Phase.CONNECT_ERROR);
				//通信エラーダイアログ再表示メッセージ表示.
				m_ParentScene.GetMenuMessageDialog().PlaySE();
				m_ParentScene.DispMessageDialog( response.error, MenuMessageDialog.Type.Retry, 
					(bool isYes) => {ConnectGetList(); SetPhase((int)MenuStatePresentBox.Phase.CONNECT_GETLIST);} ); 
			}
			});
	}


	//アイテムリストにタッチしたときの処理
	private void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		// The press frames 10 to 13 and the release frames 14 to 20 play only in MAIN, so rows do
		// not react while connecting or while a dialog is open.
		if(  GetPhase() != (int)Phase.MAIN ){ return ;}
		MenuSprite baseSprite = sprite.GetComponent<MenuSprite>() ;
		baseSprite.Play(10,13,false);

	}
	//アイテムリストのタッチが終わったときの処理
	private void ItemTouchEndedProc(MenuSpriteBase sprite,TouchScreen.TouchState state)
	{

		if(  GetPhase() != (int)Phase.MAIN ){ return ;}
		MenuSprite baseSprite = sprite.GetComponent<MenuSprite>() ;
		baseSprite.Play(14,20,false);
	}

	/// <summary>
	/// シーンの生成.
	/// </summary>
	private void CreateScene(GameObject root, Vector3 pos) {
		// ラベル
		MenuSprite sprite = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>() ;
		sprite.transform.parent = root.transform;
		sprite.transform.localPosition = new Vector3(0,260,1);
		sprite.ChangeAnime("ssa/Menu/Other/assets/present_alert_anime_1_ssa", 1 );

		//受け取りボタン
		MenuSprite buttonSprite = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>() ;
		buttonSprite.transform.parent = root.transform;
		buttonSprite.transform.localPosition = new Vector3(0f,325,-2  );
		buttonSprite.SetPlayAtStart(false);
		buttonSprite.ChangeAnime("ssa/Menu/Other/assets/banner_normal_ssa", 1 );
		buttonSprite.Stop(0);
		// The receive-all button sits outside the scroll, so it is driven by its own touch procs
		// rather than by MAIN's scroll check.
		buttonSprite.CreateCollision( "ReceiveAll" );
		buttonSprite.m_TouchBeganProc = ReceiveAllTouchBeganProc;
		buttonSprite.m_TouchEndedProc = ReceiveAllTouchEndedProc;

		// テキスト
		Transform reciveAllTransformTextSpriteParent = buttonSprite.GetSsSprite().GetPart(1).CreateTransform();
		GameObject reciveAllTextSprite = MenuSceneMain.InstantiateMenuText();
		reciveAllTextSprite.transform.parent = reciveAllTransformTextSpriteParent;
		reciveAllTextSprite.transform.localPosition = new Vector3(0f, 0f, -5f );
		reciveAllTextSprite.GetComponent<MenuText>().SetCharacterSize(11);
		reciveAllTextSprite.GetComponent<MenuText>().ChangeFont("font/Custom/font_typeD");
		reciveAllTextSprite.GetComponent<MenuText>().SetAnchor( TextAnchor.MiddleCenter );
		reciveAllTextSprite.GetComponent<MenuText>().SetAlignment( TextAlignment.Center );
		reciveAllTextSprite.GetComponent<MenuText>().SetText( StringTable.Instance.GetText("menu_shop_get_all") );

		// フレーム.
		m_OwnTextObj = new GameObject( "OwnTextObj" );
		m_OwnTextObj.transform.parent = m_Root.transform;
		m_OwnTextObj.transform.localPosition = new Vector3( OWNTEXT_CLOSE_XPOS, 0f, 0f );

		// スプライト.
		MenuSprite ownFrame = MenuSceneMain.InstantiateMenuSsSprite().GetComponent<MenuSprite>() ;
		ownFrame.transform.parent = m_OwnTextObj.transform;
		ownFrame.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
		ownFrame.ChangeAnime ("ssa/Menu/List/assets/shoji_waku_anime_1_ssa", 1);
		m_OwnNum = MenuSceneMain.InstantiateMenuText( ownFrame.gameObject ).GetComponent<MenuText>();
		m_OwnNum.transform.localPosition = new Vector3(560f, -1100f, -5f);
		m_OwnNum.SetAnchor(TextAnchor.MiddleCenter);
		// Until CreatePresentList runs, this shows whatever m_PresentNum holds, which is 0 on a
		// new instance.
		m_OwnNum.SetText( m_PresentNum + "/" + 100 );

	}

	//プレゼント受け取りボタンにタッチしたときの処理
	private void ReceiveAllTouchBeganProc(MenuSpriteBase sprite)
	{
		if(  GetPhase() != (int)Phase.MAIN ){ return ;}
		MenuSprite baseSprite = sprite.GetComponent<MenuSprite>() ;
		baseSprite.Play(10,13,false);

	}
	//プレゼント受け取りボタンのタッチが終わったときの処理
	private void ReceiveAllTouchEndedProc(MenuSpriteBase sprite,TouchScreen.TouchState state)
	{
		if(  GetPhase() != (int)Phase.MAIN ){ return ;}
		MenuSprite baseSprite = sprite.GetComponent<MenuSprite>() ;
		baseSprite.Play(14,19,false);
		// Receive all starts only on a completed touch and only when at least one present is
		// listed.
		if(state == TouchScreen.TouchState.Ended && 0 < m_PresentNum){
			SetPhase((int)Phase.RECIVE_ALL );
		}
	}

}
