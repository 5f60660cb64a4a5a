/*
 * Drives the pre-battle formation screen and the server handshake that must finish before a battle
 * scene starts. Start picks the movement bounds and the first state: InitSprite places draggable
 * camp and unit icons, or the tutorial cases skip the icons. Update then runs a per-frame state
 * machine through the optional raid check and encounter, the leader voice download, and the
 * battle-start request for missions, raids or PVP. SetBattleSetting turns icon positions into
 * battle coordinates and passes server item data to StageCreater. The result leaves through the
 * public EndType and BackMenuState fields, which Update and the dialog callbacks set.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

//=============================================================================
//		市街戦の編成
//=============================================================================
public class BattleFormation : MonoBehaviour
{
	// 画面の最大移動範囲
	static Rect MoveRect = new Rect(-107, -328, 376, 517);
	/// <summary>
	/// Prefab cloned once for the camp and once for each party unit in InitSprite; it must carry a
	/// MenuCharacter component.
	/// </summary>
	public GameObject IconPrefab;
	
	/// <summary>
	/// Stays NONE while the screen runs; SALLY means go on to battle, BACK means return to the menu
	/// named by BackMenuState.
	/// </summary>
	public END_TYPE EndType = END_TYPE.NONE;
	public MenuSceneMain.MenuState BackMenuState = MenuSceneMain.MenuState.None;
	
	/// <summary>
	/// Divisor that converts the 376x517 formation rect to battle units. Only its x and y are used.
	/// </summary>
	static Vector3 BattlePos = new Vector2(12, 12);
	/// <summary>
	/// Offset between icon space and battle space. In PVP the x part (-81) is already applied to
	/// icon positions in InitSprite, so it is added again only in the non-PVP branches.
	/// </summary>
	static Vector2 CenterOffset = new Vector2(-81, +66);

	private static readonly Rect MoveRectNormal = new Rect(-107, -328, 376, 517);
	/// <summary>
	/// Same size as the normal rect but shifted 81 left, matching the -81 x shift that PVP icons
	/// receive.
	/// </summary>
	private readonly Rect MoveRectPVP = new Rect(-188, -328, 376, 517);
	private readonly Vector3 _windowCenter = new Vector3(-237, 145, 0);
	private readonly Vector3 _windowSize = new Vector3(130, 190, 0);

	/// <summary>
	/// Width of the formation area in battle units. For example, 376 / 12 * 1.0 = 31.33 when
	/// StartAreaScale is "1.0". float.Parse throws if the parameter is not numeric.
	/// </summary>
	public static float GetMoveRectWidthOnBattle()
	{
		float battleScale = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.StartAreaScale));
		
		return MoveRectNormal.width / BattlePos.x * battleScale;
	}
	
	/// <summary>
	/// Height counterpart: 517 / 12 * 1.0 = 43.08 with a scale of 1.0.
	/// </summary>
	public static float GetMoveRectHeightOnBattle()
	{
		float battleScale = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.StartAreaScale));

		return MoveRectNormal.height / BattlePos.y * battleScale;
	}



	//-------------------------------------------------------------------------
	//		ステート
	//-------------------------------------------------------------------------
	private STATE m_State = STATE.DECIDE;

	//-------------------------------------------------------------------------
	//		オブジェクト
	//-------------------------------------------------------------------------
	ColorPlate m_BackBase = null;									// 本拠地BG
	/// <summary>
	/// Created only by InitSprite, so it stays null on the tutorial paths, which never reach
	/// DECIDE.
	/// </summary>
	MenuCharacter m_Camp = null;									// 本拠地オブジェクト
	/// <summary>
	/// Indexed the same way as StageCreater.GetPlayerInfoList and the party list from
	/// PartyUnitManager. SetBattleDeployment and SetBattleSetting rely on those counts agreeing.
	/// </summary>
	MenuCharacter[] m_UnitArray = null;								// ユニットオブジェクト
	/// <summary>
	/// When true, SetBattleSetting writes fixed positions and never reads m_UnitArray or m_Camp.
	/// </summary>
	bool m_IsTutorial = false;
	RaidInfomation.RaidEncountAnim m_Anim = null;
	MenuDialogBtn m_SkipBtn = null;
	RaidInfomation.EncountDialog m_EncountDialog = null;
	bool m_SkipFlg = false;
	bool m_InitFlg = false;

	bool m_GetPVPInfo = false;

	// 日程制限系
	MenuText m_TimeLimitText;
	/// <summary>
	/// Seconds left, counted down and clamped at zero by UpdateTimeLimit.
	/// </summary>
	float m_TimeLimit;

	/// <summary>
	/// Returns true unconditionally.
	/// </summary>
	public bool isDicided()
	{
		return true;
	}


	//-------------------------------------------------------------------------
	//		初期化
	//-------------------------------------------------------------------------
	void Start()
	{
		// MoveRect is static, so it is reassigned here before InitSprite hands it to the icons.
		BackMenuState = MenuSceneMain.MenuState.None;
		MoveRect = (BattleSetting.instance.m_BattleType != BattleSetting.BATTLE_TYPE.PVP) ? MoveRectNormal : MoveRectPVP;


		// チュートリアル出撃なら配置を無視
		if( BattleSetting.instance.m_MissionId == 10000 ) {
			// Mission 10000 goes straight to END, so no icons, voice or server request are used.
			m_State = STATE.END;
		}
		else if( MenuTutorialManager.IsTutorialNow() &&
				(BattleSetting.instance.m_MissionId == 10001 ||
				 BattleSetting.instance.m_MissionId == 10002 )  &&
				 MissionTableBase.GetMissionStatus(BattleSetting.instance.m_MissionId) != MissionTableBase.STATUS.CLEAR) {
			// Tutorial missions 10001 and 10002 that are not yet cleared skip the formation screen
			// and the voice download and go directly to the start request, using fixed positions.
			m_IsTutorial = true;
			m_State = STATE.CONNECT_BTLSTART;
		}
		else {
			m_IsTutorial = false;
			InitSprite();
			m_State = STATE.DECIDE;
		}
	}

	//-------------------------------------------------------------------------
	//		更新
	//-------------------------------------------------------------------------
	void Update()
	{
		// Set on the first frame; no other shown code reads it.
		if( !m_InitFlg ) {
			m_InitFlg = true;
		}

		//PVPの場合、接続がされているか確認する
		if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP && 
			m_State != STATE.PVP_DISCONNECTED && 
			SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() == false )
		{
			// This check runs before the switch on every frame. Switching to PVP_DISCONNECTED
			// right after keeps the dialog from being raised again next frame. Closing the dialog
			// sends the player back to the PVP top menu.
			PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, StringTable.Instance.GetText( "pvp_network_error_01" ), ( bool isYes ) =>
			{
				BackMenuState = MenuSceneMain.MenuState.Pvp_Top;
				EndType = END_TYPE.BACK;
			} );

			//ステートを切断フローに
			m_State = STATE.PVP_DISCONNECTED;

		}

		// States that issue a server request first move to CONNECT_WAIT, which has no case, so the
		// request goes out once. The state machine then idles until the response callback or a
		// dialog callback sets the next state.
		switch( m_State )
		{
		case STATE.DECIDE:
			// Positions are captured before anything else runs. After this, the icon positions are
			// final for the whole start sequence.
			SetBattleDeployment();
			bool isRaidCheck = false;
			// The raid check runs only when no boss data is held and a raid is open, and the next
			// two ifs turn it off for RAID and PVP battle types.
			if (RaidStatusManager.GetBossData() == null && RaidStatusManager.IsRaidOpen()){
				isRaidCheck = true;
			}
			
			//演習ではレイドチェックしないように
			if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
			{
				isRaidCheck = false;
			}
			
			//複数人同時バトルではレイドチェックしないように
			if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP)
			{
				isRaidCheck = false;
			}
			
			if (isRaidCheck ){
				m_State = STATE.CONNECT_RAIDCHECK;
			}else{
				m_State = STATE.LOAD_VOICE_SETUP;
			}
			break;
		case STATE.CONNECT_RAIDCHECK:
			m_State = STATE.CONNECT_WAIT;
			BattleManager.Instance.BattleOnlineIcon.SetActive(true);
			// On success the encounter sequence plays only if a boss has appeared; otherwise the
			// voice download follows. Errors that ConnectErrorFlow does not take over show a
			// dialog, and closing it retries the same request.
			new ConnectSetRaidBattle( this, new ConnectBase.Callback(( ConnectBase connect, ResponseData response ) => {
				BattleManager.Instance.BattleOnlineIcon.SetActive(false);
				if( response.result ) {
					if (RaidStatusManager.IsBossAppear()){
					m_State = STATE.RAID_ENCOUNT_SETUP;
						
					}else{
						m_State = STATE.LOAD_VOICE_SETUP;
					}
				}
				else if( !ConnectErrorFlow( response.error_code ) ) {
					PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, response.error, ( bool isYes ) => {
						m_State = STATE.CONNECT_RAIDCHECK;
					} );
				}
			} ) );
			break;
		case STATE.LOAD_VOICE_SETUP:
			SoundPlayer.Instance.ReleaseDownloadedVoice();
			// Downloads only the voice of the chosen party's leader pilot, after releasing any
			// voice already downloaded.
			SoundPlayer.Instance.DownloadVoice(PartyUnitManager.data.GetLeaderUserPilotId(BattleSetting.instance.m_PartyIdx));
			m_State = STATE.LOAD_VOICE;
			break;
		case STATE.LOAD_VOICE:
			// Polled every frame until the download ends.
			if( !SoundPlayer.Instance.isVoiceDownloading() ) {
				// エラー処理
				if( SoundPlayer.isVoiceDownloadError ) {
					// LOAD_ERROR has no case, so nothing happens until the dialog callback returns
					// to LOAD_VOICE_SETUP and retries the download.
					m_State = STATE.LOAD_ERROR;
					
					// 通信エラー時
					PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, "リソースエラー\n再度通信を行ってください", (bool isYes) => {
						m_State = STATE.LOAD_VOICE_SETUP;
					});
				// シーン遷移
				}else{
					m_State = STATE.CONNECT_BTLSTART;
				}
			}
			break;
		case STATE.CONNECT_BTLSTART:
			m_State = STATE.CONNECT_WAIT;
			BattleManager.Instance.BattleOnlineIcon.SetActive(true);
			switch( BattleSetting.instance.m_BattleType ) {
			case BattleSetting.BATTLE_TYPE.MISSION:
				new ConnectMissionStart(this, BattleSetting.instance.m_MissionId, BattleSetting.instance.m_PartyIdx, new ConnectBase.Callback((ConnectBase connect, ResponseData response) => {
					BattleManager.Instance.BattleOnlineIcon.SetActive(false);
					if (response.result) {
						JsonData json = response.data.ToObject();
						// A successful response with no JSON body is treated like a failure: a
						// dialog is shown and the start request is retried.
						if (json == null || json.GetJsonType() == JsonType.None) {
							PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, response.error, (bool isYes) => {
								m_State = STATE.CONNECT_BTLSTART;
							} );
							return;
						}
						// SetBattleSetting fills StageCreater with items, drops and positions
						// first; the stage save data is then updated and the resume point saved.
						// END is set after that.
						SetBattleSetting(json);
						StageCreater.UpdateSaveData_();
						BattleSave.Save(BattleSetting.RESUME_TYPE.BATTLE_START);
						m_State = STATE.END;
					}else{
						string errorText = response.error;
						// ConnectErrorFlow has already shown its own dialog for these codes, so
						// nothing more is done here.
						if( ConnectErrorFlow( response.error_code ) ) {
						}
						else {
							PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, errorText, (bool isYes) => {
								m_State = STATE.CONNECT_BTLSTART;
							} );
						}
					}
				}));
				break;

			case BattleSetting.BATTLE_TYPE.RAID:
				// The default "normal" is always overwritten by the attack type's string. The item
				// id stays "-1" unless the attack uses an item.
				string atkPower = "normal";
				string useItemId = "-1";
				atkPower = RaidStatusManager.BattleData.GetAtkTypeStr( RaidStatusManager.Battle.m_AtkType );
				if( RaidStatusManager.Battle.m_AtkType == RaidStatusManager.ATK_TYPE.ITEM_ATK) {
					useItemId = RaidStatusManager.Battle.m_UseItem.m_ItemID;
				}

				// The open raid's id is stored before the request is sent.
				RaidStatusManager.Battle.m_RaidEventID = RaidStatusManager.Open.GetOpenRaidID();
				new ConnectRaidBattleStart(this, BattleSetting.instance.m_MissionId, atkPower, BattleSetting.instance.m_PartyIdx, useItemId, new ConnectBase.Callback((ConnectBase connect, ResponseData response) => {
					BattleManager.Instance.BattleOnlineIcon.SetActive(false);
					if (response.result) {
						JsonData json = response.data.ToObject();
						if (json == null || json.GetJsonType() == JsonType.None) {
							PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, response.error, (bool isYes) => {
								m_State = STATE.CONNECT_BTLSTART;
							} );
							return;
						}
						SetBattleSetting(json);

						//ボスデータをパース
						JsonData bossJson = json.GetField("RaidBossStatusData");
						RaidStatusManager.Battle.m_BtlBossData = RaidStatusManager.BossData.ParseJson( bossJson );

						JsonData flags = json.GetField( "RaidBattleFlagData" );
						BattleSetting.instance.m_IsRaidFirstAtk = false;
						if( flags != null) {
							// The flag counts only when its text is exactly "true"; a missing
							// object leaves m_IsRaidFirstAtk false.
							if( flags.GetField("is_first_battle").ToString() == "true" ) {
								BattleSetting.instance.m_IsRaidFirstAtk = true;
							}
						}

						if( BattleSetting.instance.m_IsRaidFirstAtk && !RaidTutorialManager.isInTutorial()) {
							// The raid tutorial prefab is placed beside this object under the same
							// parent, on a first attack outside the raid tutorial.
							GameObject go = Instantiate(Resources.Load( "prefab/Battle/InScene/Menu/RaidTutorial" )) as GameObject;
							go.transform.parent = this.transform.parent;
						}

						//ランキングデータを登録
						JsonData rankingJson = json.GetField("RaidAssistRankingData");
						RaidStatusManager.ParseJsonRankingData( rankingJson );

						//戦場ステージ設定
						StageCreater.StageSubInfo info = new StageCreater.StageSubInfo();
						info.moneyAdd = 1;
						info.raidLevel = RaidStatusManager.Battle.m_RaidBossLv;
						info.raidHpOnStart = RaidStatusManager.Battle.m_BtlBossData.m_Hp;
						// Damage rate defaults to 1. FULL sets it to 4. ITEM_ATK uses the item's
						// m_Param, so "2.5" gives 2.5, while text that float.TryParse rejects
						// leaves 1.
						info.raidDamageRate = 1;
						switch( RaidStatusManager.Battle.m_AtkType ) {
						case RaidStatusManager.ATK_TYPE.FULL:
							info.raidDamageRate = 4;
							break;
						case RaidStatusManager.ATK_TYPE.ITEM_ATK:
							float rate = 1.0f;
							if( float.TryParse(RaidStatusManager.Battle.m_UseItem.m_Param, out rate) ) {
								info.raidDamageRate = rate;
							}
							break;
						}

						StageCreater.SetStageSubInfo( ref info );
						StageCreater.UpdateSaveData_();
						BattleSave.Save( BattleSetting.RESUME_TYPE.BATTLE_START );
						m_State = STATE.END;
					}else{
						string errorText = response.error;
						// A finished event returns home with a localized message that replaces the
						// server text.
						if( response.error_code == "153_RAID_END") {
							errorText = StringTable.Instance.GetText("dialog_event_finish_gohome");
							PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, errorText, ( bool isYes) =>  {
								BackMenuState = MenuSceneMain.MenuState.Home;
								EndType = END_TYPE.BACK;
							});
							
						}else if( response.error_code == "152_RAID_ROOM_DATA_NOT_FOUND") {
							//レイドがいないため進行できない
							errorText += "\n";
							errorText += StringTable.Instance.GetText("return_menu");
							PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, errorText, ( bool isYes) =>  {
								BackMenuState = MenuSceneMain.MenuState.Home;
								EndType = END_TYPE.BACK;
							});
						}else if( response.error_code == "150_RAID_BOSS_CRUSH") {
							//レイド撃沈
							errorText += "\n";
							errorText += StringTable.Instance.GetText("return_menu");
							PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, errorText, ( bool isYes) =>  {
								BackMenuState = MenuSceneMain.MenuState.Raid_Top;
								EndType = END_TYPE.BACK;
							});
						}else if( response.error_code == "151_RAID_BOSS_ESCAPE") {
							//レイド逃げてしまった
							errorText += "\n";
							errorText += StringTable.Instance.GetText("return_menu");
							PopUpManager.Instance.DispMessageDialog(PopUpManager.MessageDialogType.MB_OK, errorText, ( bool isYes) =>  {
								BackMenuState = MenuSceneMain.MenuState.Raid_Top;
								EndType = END_TYPE.BACK;
							});
						}else if( ConnectErrorFlow( response.error_code ) ) {
						}
						else {
							PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, errorText, (bool isYes) => {
								m_State = STATE.CONNECT_BTLSTART;
							} );
						}
					}
				}));
				break;

			case BattleSetting.BATTLE_TYPE.PVP:
				{
					//PVPの時はサーバーとの通信は成功したものとみなす
					SetBattleSetting( new JsonData() );

					//マルチプレイの情報を送る
					List<StageCreater.PlayerRoboInfo> robolist = StageCreater.GetPlayerInfoList();
					// The positions written by SetBattleSetting are serialized and sent to the
					// other players, along with the camp info.
					string robojson = UtilityFunc.SerializeObject<List<StageCreater.PlayerRoboInfo>>(robolist);
	
					StageCreater.CampInfo campInfo = StageCreater.GetPlayerCampInfo();
					string campJson = UtilityFunc.SerializeObject<StageCreater.CampInfo>(campInfo);
					SingletonMonoBehaviour<PVPNetworkManager>.Instance.SendPVPPlayerInfo( robojson, campJson );

					m_State = STATE.PVP_CONNECT_WAIT;
				}
				break;
				default:
				break;
			}
			break;

		case STATE.RAID_ENCOUNT_SETUP:
			m_SkipFlg = false;
			BattleManager.Instance.BattleOnlineIcon.SetActive(false);
			// Requires boss data to be present, which the raid-check response is expected to have
			// provided.
			m_Anim = RaidInfomation.RaidEncountAnim.Create( this.gameObject, RaidStatusManager.GetBossData().m_BossID);
			m_Anim.transform.localPosition = new Vector3(0, 0, -200);

			// The button is created under the animation object, so destroying the animation in
			// RAID_ENCOUNT also removes the button.
			MenuDialogBtn skipBtn = new MenuDialogBtn( "battle_formation_animskip", m_Anim.gameObject, true, true);
			skipBtn.SetText( "スキップ" );
			skipBtn.SetPosition( new Vector3( 220, 480, -40 ) );
			skipBtn.SetDecideCallbackFunc( ( MenuSpriteBase sprite, TouchScreen.TouchState state ) => {
				m_SkipFlg = true;
			} );
			UtilityFunc.SetLayerRecursively(m_Anim.gameObject, LayerMask.NameToLayer("Battle2D"));
			m_State = STATE.RAID_ENCOUNT;
			
			break;

		case STATE.RAID_ENCOUNT:
			// Natural completion and the skip button take the same path: both set m_SkipFlg.
			if (m_Anim.IsFinished()){
				m_SkipFlg = true;
			}
			
			if (m_SkipFlg){
				Destroy(m_Anim.gameObject);
				m_Anim = null;
				m_State = STATE.RAID_DIALOG_SETUP;
				// The instant fade-out followed by a 0.2 s fade-in hides the swap from the
				// animation to the dialog.
				FadeControl.Instance.FadeOut(0);
				FadeControl.Instance.FadeIn(0.2f);
			}
			
			break;

		case STATE.RAID_DIALOG_SETUP:
			// Created once and reused if the dialog is reopened.
			if (m_EncountDialog == null){
				m_EncountDialog = RaidInfomation.EncountDialog.Create(this.gameObject);
				m_EncountDialog.transform.localPosition = new Vector3(0, 0, 300);
				UtilityFunc.SetLayerRecursively(m_EncountDialog.gameObject, LayerMask.NameToLayer("Battle2D"));
			}

			m_EncountDialog.OpenDialogWindow(0.2f);
			FadeControl.Instance.FadeOut(0);
			m_State = STATE.RAID_DIALOG;
			break;

		case STATE.RAID_DIALOG:
			if (m_EncountDialog.IsClose()){
				// Only GoMission continues to the battle. Every other close event fades out the
				// BGM and returns to the raid top.
				switch( m_EncountDialog.GetCloseEvent() ) {
				case RaidInfomation.EncountDialog.CloseEvent.GoMission:
					m_State = STATE.LOAD_VOICE_SETUP;
					break;
				case RaidInfomation.EncountDialog.CloseEvent.GoRaidTop:
				default:
						SoundPlayer.Instance.SetBGMFade( 0.0f, 0.5f );
						BackMenuState = MenuSceneMain.MenuState.Raid_Top;
						EndType = END_TYPE.BACK;
					break;
				}
			}
			break;

		case STATE.PVP_CONNECT_WAIT:
			// 他Playerの部隊情報が反映されるまで入る
			if( SingletonMonoBehaviour<PVPNetworkManager>.Instance.RecieveOtherPlayerInfo == true ) {
				m_State = STATE.END;
			}
			break;

		case STATE.PVP_DISCONNECTED:
			//なにもせずに停止する
			break;

		case STATE.END:
			// This case runs on every frame while the state stays END; EndType SALLY is what
			// signals battle start.
			SoundPlayer.Instance.SetBGMFade( 0.0f, 0.5f );
			SoundPlayer.Instance.ReleaseDownloadedVoice();
			EndType = END_TYPE.SALLY;
			break;
		}
	}


	//-------------------------------------------------------------------------
	//		スプライトの初期化
	//-------------------------------------------------------------------------
	void InitSprite()
	{
		// パーティユニット情報
		List<StageCreater.PlayerRoboInfo> robolist = StageCreater.GetPlayerInfoList();


		// 本拠地
		GameObject campicon = Instantiate(IconPrefab);
		campicon.transform.parent = this.transform;
		// Default camp spot (81, -66) is the negation of CenterOffset. In non-PVP battles it
		// therefore maps to battle position (0, 0) in SetBattleSetting.
		campicon.transform.localPosition = new Vector3(81f, -66, -5.0f);
		if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP ) {
			campicon.transform.localPosition += new Vector3(CenterOffset.x, 0 );
		}
		// Camp can be dragged within MoveRect, but Move is false so it starts fixed.
		campicon.transform.localScale = new Vector3(1.0f, 1.0f, 1);

		m_Camp = campicon.GetComponent<MenuCharacter>();
		m_Camp.InitBase( false );
		m_Camp.SetMove( MenuCharacter.COL_TYPE.BASE, MoveRect );
		m_Camp.Move = false;
		m_Camp.SetLayer( LayerMask.NameToLayer( "Battle2D" ) );


		// ユニット
		Vector2[] posList = new Vector2[]{
			new Vector2(70, 100), // 真ん中上
			new Vector2(-90, 60), // 左上
			new Vector2(230, 60), // 右上
			new Vector2(-90, -120), // 左下
			new Vector2(230, -120), // 右下
		};
		m_UnitArray = new MenuCharacter[robolist.Count];
		// Built from the last index down, each unit at its own depth: z = -130 + (i + 1) * 10, so
		// -120 for unit 0 up to -80 for unit 4.
		for( int i = robolist.Count - 1; i >= 0; i-- ) {
			GameObject icon = Instantiate( IconPrefab );
			icon.transform.parent = this.transform;

			Vector2 runningPos = posList[i];
			// PVP uses the same slot layout shifted 81 to the left, matching MoveRectPVP.
			if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP ) {
				runningPos.x += CenterOffset.x;
			}
			icon.transform.localPosition = new Vector3(runningPos.x, runningPos.y , -130 + (i + 1) * 10);
			icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);

			m_UnitArray[i] = icon.GetComponent<MenuCharacter>();
			m_UnitArray[i].InitTrailKrieger(robolist[i].roboId, i, true, false, false, false, true );
			m_UnitArray[i].SetMove( MenuCharacter.COL_TYPE.TRAIL, MoveRect );
			if(BattleTutorialManager.isInTutorial()) {
				m_UnitArray[i].Move = false;
			}
			UtilityFunc.SetLayerRecursively(m_UnitArray[i].gameObject, LayerMask.NameToLayer( "Battle2D" ) );

		}


	}
	
	/// <summary>
	/// Stores the current icon positions per party in BattleSetting. In PVP the -81 shift is
	/// removed (x - (-81)), so both modes store unshifted positions: a PVP unit at x -11 is stored
	/// as 70.
	/// </summary>
	void SetBattleDeployment()
	{
		if( BattleSetting.instance.m_BattleType != BattleSetting.BATTLE_TYPE.PVP ) {
			// 本拠地
			BattleSetting.instance.m_CampDeployment[BattleSetting.instance.m_PartyIdx] = new Vector2( m_Camp.transform.localPosition.x, m_Camp.transform.localPosition.y );

			// ユニット
			List<PartyUnitData> unitlist = PartyUnitManager.data.Get(BattleSetting.instance.m_PartyIdx);
			// The count comes from the party list, but the index goes into m_UnitArray, so both
			// lists must be the same length.
			for( int i = 0; i < unitlist.Count; i++ ) {
				BattleSetting.instance.m_UnitBattleDeployment[BattleSetting.instance.m_PartyIdx, i] = new Vector2( m_UnitArray[i].transform.localPosition.x, m_UnitArray[i].transform.localPosition.y );
			}
		}
		else {
			// 本拠地
			BattleSetting.instance.m_CampDeployment[BattleSetting.instance.m_PartyIdx] = new Vector2( m_Camp.transform.localPosition.x - CenterOffset.x, m_Camp.transform.localPosition.y );

			// ユニット
			List<PartyUnitData> unitlist = PartyUnitManager.data.Get(BattleSetting.instance.m_PartyIdx);
			for( int i = 0; i < unitlist.Count; i++ ) {
				BattleSetting.instance.m_UnitBattleDeployment[BattleSetting.instance.m_PartyIdx, i] = new Vector2( m_UnitArray[i].transform.localPosition.x - CenterOffset.x, m_UnitArray[i].transform.localPosition.y );
			}
		}

		PartyUnitManager.CreateLog();//ログ出力
	}
	/// <summary>
	/// Converts icon space to battle space. For example, in a non-PVP battle with scale 1,
	/// unitScale = 31.33 / 376 = 1/12; unit 0 at (70, 100) becomes posX (70 - 81) / 12 ≈ -0.92 and
	/// posY (100 + 66) / 12 ≈ 13.83. In PVP the icon is already at x -11, so the result is the
	/// same.
	/// </summary>
	void SetBattleSetting(JsonData json)
	{
		// フィールドアイテム、ドロップ情報変換
		if( json != null ) {
			JsonData itemJson = json.GetField( "FieldItemData" );
			SetFieldItemInfo( itemJson );

			JsonData dropJson = json.GetField( "EnemyDropData" );
			SetDropItemInfo( dropJson );
		}
		
		// パーティユニット情報
		List<StageCreater.PlayerRoboInfo> robolist = StageCreater.GetPlayerInfoList();
		List<PartyUnitData> unitlist = PartyUnitManager.data.Get(BattleSetting.instance.m_PartyIdx);
		float unitScale = GetMoveRectWidthOnBattle() / MoveRect.width;
		float unitScaleHeight = GetMoveRectHeightOnBattle() / MoveRect.height;
		for( int i = 0; i < robolist.Count; i++ ) {
			// バトル上の配置位置
			robolist[i].posX = m_IsTutorial ? 0 : (m_UnitArray[i].transform.localPosition.x + (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP ? 0 : CenterOffset.x)) * unitScale;
			robolist[i].posY = m_IsTutorial ? 5 : (m_UnitArray[i].transform.localPosition.y + CenterOffset.y) * unitScaleHeight;
			robolist[i].angle = 0;

			// チュートリアル中の敵心開始レーンはダミーなので
			if( m_IsTutorial && BattleSetting.instance.m_MissionId == 10002 ) {
				T_user_has_robot thr = UserHasTrailKriegerManager.Get( unitlist[i].m_UserTrailKriegerId );
				M_robot robot = RobotTable.Get( thr.trail_id );
				float[] posYList = { 0, 10, -10 };	// 左から近距離、バランス、遠距離
				int attrId = int.Parse(robot.attr_id) - 1;
				robolist[i].posX = posYList[attrId];
			}
		}
		
		// 本拠地のパーティ情報
		StageCreater.CampInfo campInfo = StageCreater.GetPlayerCampInfo();
		// Tutorial camp positions are fixed at (0, -5); otherwise the camp uses the same scaling
		// as the units.
		campInfo.posX = m_IsTutorial ? 0 : (m_Camp.transform.localPosition.x + (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP ?0 : CenterOffset.x)) * unitScale;
		campInfo.posY =  m_IsTutorial ? -5 : (m_Camp.transform.localPosition.y + CenterOffset.y) * unitScaleHeight;
	}
	
	/// <summary>
	/// Builds the field item list from the server array and skips null or empty entries. An entry
	/// is kept only with a group index of 0 or more and a nonzero category. Money sets TYPE_MONEY
	/// and the amount before ParseFieldItem reads the same entry into rewardInfo.
	/// </summary>
	void SetFieldItemInfo(JsonData item_data)
	{
		const int TYPE_MONEY = 10;

		// フィールドアイテム情報の構造体にセット
		List<StageCreater.ItemBoxToStageInfo> itemList = new List<StageCreater.ItemBoxToStageInfo>();
		if( item_data != null && item_data.GetJsonType() != JsonType.None ) {
			int count = item_data.Count;
			for (int i = 0; i < count; i++) {
				JsonData data = item_data[i];
				if( data == null || data.GetJsonType() == JsonType.None ) {
					continue;
				}
				ResponseItemDataParse.ItemInfo rewardInfo = new ResponseItemDataParse.ItemInfo();
				StageCreater.ItemBoxToStageInfo item = new StageCreater.ItemBoxToStageInfo();

				// 出現場所
				int ret = 0;
				ret = ResponseItemDataParse.ParseJsonParam(data.GetField("group_index"));
				if( ret >= 0 ) {
					// Values below zero leave groupId at its default.
					item.groupId = ret; // 1～が本当だけど管理上0～とする
				}
				// 出現位置
				ret = ResponseItemDataParse.ParseJsonParam(data.GetField("item_box_rank_id"));
				if( ret > 0 ) {
					item.boxType = ret;
				}
	
				// お金
				ret = ResponseItemDataParse.ParseJsonParam(data.GetField("money"));
				if( ret > 0 ) {
					rewardInfo.type = TYPE_MONEY;
					rewardInfo.num = ret;
				}
				// マテリアル、ボックス
				ResponseItemDataParse.ParseFieldItem( data, ref rewardInfo );

				item.catId = 0;
				if( rewardInfo.type != 0 ) {
					item.catId = rewardInfo.type;
					item.num = rewardInfo.num;
					item.rarity = rewardInfo.rarity;
				}


				if( item.groupId >= 0 && item.catId != 0 ) {
					itemList.Add( item );
				}
			}
		}
		// Called even when the input is null or empty, so StageCreater then gets an empty list.
		StageCreater.SetFieldItemInfo( ref itemList );
	}
	/// <summary>
	/// Same pattern for enemy drops, but an entry is kept whenever enemyId is 0 or more, with or
	/// without a reward category. int.Parse throws if a field's text is not an integer.
	/// </summary>
	void SetDropItemInfo(JsonData item_data)
	{
		// ドロップ情報の構造体にセット
		List<StageCreater.DropItemInfo> itemList = new List<StageCreater.DropItemInfo>();
		if( item_data != null && item_data.GetJsonType() != JsonType.None ) {
			int count = item_data.Count;
			for (int i = 0; i < count; i++) {
				JsonData data = item_data[i];
				if( data == null || data.GetJsonType() == JsonType.None ) {
					continue;
				}
				ResponseItemDataParse.ItemInfo rewardInfo = new ResponseItemDataParse.ItemInfo();
				StageCreater.DropItemInfo item = new StageCreater.DropItemInfo();
				
				// 敵タイプ
				JsonData col = data.GetField("enemy_index");
				if( col != null && col.ToString() != null ) {
					item.enemyId = int.Parse(col.ToString());
				}
				// 得られるパイロット経験値
				col = data.GetField("exp");
				if( col != null && col.ToString() != null ) {
					item.playerExp = int.Parse(col.ToString());
				}
				// お金
				col = data.GetField("money");
				if( col != null && col.ToString() != null ) {
					item.money = int.Parse(col.ToString());
				}
				// パイロット経験値
				col = data.GetField("pilot_exp");
				if( col != null && col.ToString() != null ) {
					item.pilotExp = int.Parse(col.ToString());
				}
				// マテリアル、ボックス
				ResponseItemDataParse.ParseFieldItem( data, ref rewardInfo );

				item.catId = 0;
				if( rewardInfo.type != 0 ) {
					item.catId = rewardInfo.type;
					item.num = rewardInfo.num;
					item.rarity = rewardInfo.rarity;
				}

				if( item.enemyId >= 0 ) {
					itemList.Add( item );
				}
			}
		}
		StageCreater.SetDropItemInfo( ref itemList );
	}

	/// <summary>
	/// Counts down by the frame time, clamped at zero, and shows minutes and seconds, so 125.7
	/// seconds shows "02:05".
	/// </summary>
	void UpdateTimeLimit()
	{
		m_TimeLimit = System.Math.Max(0, m_TimeLimit - Time.deltaTime);
		m_TimeLimitText.SetText( string.Format("{0:00}", (((int)m_TimeLimit) / 60)) + ":" + string.Format("{0:00}", (((int)m_TimeLimit) % 60)) );
	}

	/// <summary>
	/// Returns true for maintenance, app revision, invalid application id and expired session
	/// codes, after showing a dialog that sends the player back to the title. The revision case
	/// also opens the store URL. Returns false for all other codes, so the caller shows its own
	/// retry dialog.
	/// </summary>
	private bool ConnectErrorFlow(string errorCode)
	{
		string message = string.Empty;
		if( ResponseData.IsMaintenanceError( errorCode ) || errorCode == "119_APP_REVISION_ERROR" || errorCode == "7_APPLICATION_ID_IS_INVALID" || errorCode == "11_SESSION_EXPIRE") {
			message = ResponseData.GetErrorText( errorCode );
			PopUpManager.Instance.DispMessageDialog( PopUpManager.MessageDialogType.MB_OK, message, ( bool isYes ) => {
				BackMenuState = MenuSceneMain.MenuState.Title;
				EndType = END_TYPE.BACK;
				if( errorCode == "119_APP_REVISION_ERROR") {
					Application.OpenURL(ConnectDefine.STORE_URL);
				}
			} );
			
			return true;
		}
		
		return false;
	}
	

	public enum END_TYPE
	{
		NONE,
		SALLY,	// シーン遷移
		BACK,	// メニューに戻る
	}
	
	//-------------------------------------------------------------------------
	//		ステート
	//-------------------------------------------------------------------------
	private enum STATE
	{
		DECIDE,					// 選択
		LOAD_VOICE_SETUP,
		LOAD_VOICE,
		LOAD_ERROR,
		CONNECT_BTLSTART,
		CONNECT_WAIT,
		CONNECT_RAIDCHECK,
		RAID_ENCOUNT_SETUP,		//遭遇
		RAID_ENCOUNT,
		RAID_DIALOG_SETUP,
		RAID_DIALOG,			//遭遇ダイアログ

		//通信待機
		PVP_CONNECT_WAIT,
		PVP_DISCONNECTED,

		
		END,
	}


}
