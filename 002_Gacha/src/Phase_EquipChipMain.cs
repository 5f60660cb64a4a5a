/*
 * Runs the chip-equip screen for one base robo as a per-frame sub-phase state machine. Init builds
 * every display object under one root (base robo status, material chip frame, message and buttons,
 * a dimming plate), slides the groups in and starts in IN. Update moves through main input,
 * confirm, server attach or exchange requests, local apply, result and wait screens, and status
 * views; the network callbacks switch to EXEC on success or to MAIN after an error dialog.
 * PhaseOut slides everything out and starts OUT, which ends in END, where the parent's next phase
 * is chosen and m_IsFinish is set. The parent's m_TrailSlot, m_BaseRoboData and
 * m_IsLimitChipChange are the state shared with the rest of the menu.
 */
using UnityEngine;

internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
	public partial class Phase_EquipChipMain : PhaseBase
	{
		/// <summary>
		/// 初期化処理
		/// </summary>
		public override void Init(MenuStateTrail_EquipChip parent)
		{
			// -1 means the slide-in has not started; it is set to real time once the groups begin
			// sliding in, and IN and OUT measure their waits from it.
			m_StartTime = -1;

			m_UseMoney = 0;
			m_Error = false;

			// MAIN treats -1 as no press in progress; any other value is the press start time used
			// for the one-second long-press test.
			m_TouchStartTime = -1;

			m_Parent = parent;
			// Every object this phase creates hangs under this root, so Destroy removes them all
			// with one call.
			m_Root = new GameObject("Phase_ChipSetMain");
			m_Root.transform.parent = parent.m_Root.transform;
			m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
			// The card gets the base robo's trail id and is made visible in RESULT.
			m_RoboCard = CardRobo.Create( m_Root, "_CardRobo", 0, 246, 640 );

			// The plate sits at z -980 with 0.8 alpha and starts hidden; EXEC shows it and
			// SetBlackOut fades it in or out.
			m_BlackPlate = ColorPlate.Create(m_Root, "ColorPlate");
			m_BlackPlate.SetPosition(new Vector3(0, 0, -980.0f));
			m_BlackPlate.SetSize(649, 1146);
			m_BlackPlate.SetColor(new Color(0, 0, 0, 0.8f));
			m_BlackPlate.SetVisible(false);

			m_BaseIsLevelMax = false;
			// Both strings are parsed as ints, so a non-numeric value throws here; for example a
			// trail_level of 50 against a max level of 50 sets the flag.
			if (int.Parse(m_Parent.m_BaseRoboData.trail_level) >= UserHasTrailKriegerManager.GetMaxLevel(int.Parse(m_Parent.m_BaseRoboData.user_trail_id)))
			{
				m_BaseIsLevelMax = true;
			}

			m_BaseRobo = new GameObject("_BaseRobo");
			m_BaseRobo.transform.parent = m_Root.transform;
			m_BaseRobo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			MenuSprite baceAnime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			baceAnime.name = "Base";
			baceAnime.transform.parent = m_BaseRobo.transform;
			baceAnime.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			baceAnime.ChangeAnime("ssa/Menu/Trail/assets/bace_TK_anime_1_ssa", 1);

			// ベースロボのステータス
			m_StatusRoot = new GameObject("_Status");
			m_StatusRoot.transform.parent = m_BaseRobo.transform;
			// The nine-entry array is allocated before CreateBaseRoboData runs under m_StatusRoot.
			m_StatusObj = new GameObject[9];
			CreateBaseRoboData(m_StatusRoot, m_Parent.m_BaseRoboData.trail_id, m_Parent.m_BaseRoboData.user_trail_id, m_Parent.m_BaseRoboData.trail_level, COL_BASEROBO, m_Parent.m_BaseRoboData.skill_level);
			// The status group is shifted 320 units left only after its contents are built.
			m_StatusRoot.transform.localPosition = new Vector3(-320.0f, 0.0f, 0.0f);

			// 素材チップのデータ
			m_SozaiChip = new GameObject("_SozaiChip");
			m_SozaiChip.transform.parent = m_Root.transform;
			m_SozaiChip.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			MenuSprite sozaiFrameAnime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sozaiFrameAnime.name = "SozaiFrame";
			sozaiFrameAnime.transform.parent = m_SozaiChip.transform;
			sozaiFrameAnime.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			sozaiFrameAnime.ChangeAnime("ssa/Menu/Trail/assets/customchip_waku_anime_1_ssa", 1);

			// CreateSozaiData runs again in MAIN when a limit-change cancel is decided, to rebuild
			// this data.
			CreateSozaiData();

			// その他
			m_OtherObj = new GameObject("_Other");
			m_OtherObj.transform.parent = m_Root.transform;
			m_OtherObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

			// メッセージ枠
			MenuSprite messageFrameAnime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			messageFrameAnime.name = "MessageFrame";
			messageFrameAnime.transform.parent = m_OtherObj.transform;
			messageFrameAnime.transform.localPosition = new Vector3(0.0f, -355.0f, -5.0f);
			// Not auto-played and stopped at frame 0 below, so the frame shows as a still image.
			messageFrameAnime.SetPlayAtStart(false);
			messageFrameAnime.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);
			// 停止
			messageFrameAnime.Stop(0);

			// 装着開始ボタン
			m_BtnStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnStart.name = "Start";
			m_BtnStart.transform.parent = m_OtherObj.transform;
			m_BtnStart.transform.localPosition = new Vector3(110, -425.0f, -5.0f);
			m_BtnStart.SetPlayAtStart(false);
			m_BtnStart.ChangeAnime("ssa/Dialog/assets/cmn_button_souchaku_ssa", 1);
			// Both buttons share the same touch handlers; their collision names COL_START and
			// COL_CLEAR tell them apart.
			m_BtnStart.CreateCollision( COL_START, "cmn_button" );
			m_BtnStart.m_TouchBeganProc = TouchBeganProc_Main;
			m_BtnStart.m_TouchEndedProc = TouchEndedProc_Main;

			// 取外しボタン
			m_BtnClear = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_BtnClear.name = "Sozai";
			m_BtnClear.transform.parent = m_OtherObj.transform;
			m_BtnClear.transform.localPosition = new Vector3(-110, -425.0f, -5.0f);
			m_BtnClear.SetPlayAtStart(false);
			m_BtnClear.ChangeAnime("ssa/Dialog/assets/cmn_button_sozai_clear_ssa", 1);
			m_BtnClear.CreateCollision( COL_CLEAR, "cmn_button" );
			m_BtnClear.m_TouchBeganProc = TouchBeganProc_Main;
			m_BtnClear.m_TouchEndedProc = TouchEndedProc_Main;

			// 点滅文字
			m_Message = MenuSceneBase.InstantiateMenuTextFade().GetComponent<MenuTextFade>();
			m_Message.transform.parent = m_OtherObj.transform;
			m_Message.transform.localPosition = new Vector3(0.0f, -355.0f, -100.0f);
			m_Message.SetAnchor(TextAnchor.MiddleCenter);
			m_Message.SetAlignment(TextAlignment.Center);
			// The text fades between red and dark red in a loop, every 0.5 seconds.
			m_Message.SetFadeColor(0, Color.red);
			m_Message.SetFadeColor(1, GameDefine.COLOR_DARK_RED);
			m_Message.SetLoopType(MenuTextFade.Loop.Loop);
			m_Message.SetInterval(0.5f);

			// The same ErrorCheck and UpdateBtnState pair runs on every first frame of MAIN, so
			// the message and buttons are refreshed after any other sub-phase.
			ErrorCheck();

			UpdateBtnState();

			// Base robo and the other group slide in from the left, the chip group from the right.
			m_Parent.ListItemIn(m_BaseRobo, 1, DIR.LEFT, 0.0f, false);
			m_Parent.ListItemIn(m_SozaiChip, 1, DIR.RIGHT, 0.0f, false);
			m_Parent.ListItemIn(m_OtherObj, 1, DIR.LEFT, 0.0f, false);

			// Taken after the slide-ins start, so IN's 0.3 second wait counts from that moment.
			m_StartTime = Time.realtimeSinceStartup;

			m_PhaseSub = SubPhase.IN;
		}

		/// <summary>
		/// フェーズ内の更新処理
		/// </summary>
		public override void Update()
		{
			// isFirst is true only on the first frame after m_PhaseSub changes, so blocks guarded
			// by it run once per entry; a change made inside a case is seen on the next frame,
			// because m_PhaseSubOld is updated before the switch.
			bool isFirst = false;
			if ( m_PhaseSub != m_PhaseSubOld ) {
				Debug.Log("EquipChipMain PhaseSub:" + m_PhaseSub);
				isFirst = true;
			}
			m_PhaseSubOld = m_PhaseSub;

			switch( m_PhaseSub ) {
			case SubPhase.IN:
				// Real time ignores Time.timeScale, so the 0.3 second wait holds even if the game
				// is paused.
				if ((Time.realtimeSinceStartup - m_StartTime) > 0.3f) {
					m_PhaseSub = SubPhase.MAIN;
				}
				break;

			case SubPhase.CONFIRM:
				if( isFirst ) {
					// Each sub-state controller is created on first use, cached in the dictionary
					// and re-initialised on every entry.
					if( m_SubState.ContainsKey( SubState.Confirm ) == false ) {
						m_SubState[SubState.Confirm] = new SubStateControll();
					}
					m_SubState[SubState.Confirm].Init();
				}

				UpdateConfirm();
				break;

			case SubPhase.CONNECT_ATTACH:
				if( isFirst ) {
					// The connecting indicator stays on until the server callback turns it off.
					m_Parent.m_ParentScene.SetActiveConnecting( true );

					// m_ExecSlotIdx holds the slot indices included in this request.
					m_ExecSlotIdx.Clear();
					int maxSlot = m_Parent.m_TrailSlot.slotLimit;
					string slotNumArray = string.Empty;
					string userChipIdArray = string.Empty;
					// Only TEMP slots with a non-zero chip are sent; e.g. slots 0 and 2 holding
					// chips 501 and 733 give "501,733" in the first string, "1,3" (1-based slot
					// numbers) in the second, and m_ExecSlotIdx {0,2}.
					for (int i = 0;i < maxSlot;++i) {
						if( m_Parent.m_TrailSlot.data[i].slotState == SLOT_STATE.TEMP &&
							m_Parent.m_TrailSlot.data[i].userChipId != 0 ) {

							if ( slotNumArray != string.Empty ) {
								slotNumArray += ",";
							}
							slotNumArray += m_Parent.m_TrailSlot.data[i].userChipId.ToString();

							if( userChipIdArray != string.Empty ) {
								userChipIdArray += ",";
							}
							userChipIdArray += ( i + 1 ).ToString();

							m_ExecSlotIdx.Add( i );
						}
					}

					// On success the state goes to EXEC; on failure it waits in CONNECT_ERROR
					// until the error dialog's OK returns it to MAIN.
					new ConnectChipAttach(m_Parent.m_ParentScene, m_Parent.m_BaseRoboData.user_trail_id.ToString(), slotNumArray, userChipIdArray, delegate(ConnectBase connect, ResponseData response) {
						m_Parent.m_ParentScene.SetActiveConnecting( false );
						if ( response.result == true ) {
							Debug.Log("ConnectChipAttach Complete !");
							m_PhaseSub = SubPhase.EXEC;
						}
						else {
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_Parent.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes) {
								m_PhaseSub = SubPhase.MAIN;
							});
						}

					});
				}
				break;

			case SubPhase.CONNECT_EXCHANGE:
				if( isFirst ) {
					m_Parent.m_ParentScene.SetActiveConnecting( true );

					m_ExecSlotIdx.Clear();
					int maxSlot = m_Parent.m_TrailSlot.slotLimit;
					string slotNumArray = string.Empty;
					string userChipIdArray = string.Empty;
					for (int i = 0;i < maxSlot;++i) {
						// Only the first TEMP_LIMIT slot with a non-zero chip is taken, as single
						// values; if none match, both strings stay empty.
						if( m_Parent.m_TrailSlot.data[i].slotState == SLOT_STATE.TEMP_LIMIT &&
							m_Parent.m_TrailSlot.data[i].userChipId != 0 ) {

							slotNumArray = m_Parent.m_TrailSlot.data[i].userChipId.ToString();
							userChipIdArray = ( i + 1 ).ToString();

							m_ExecSlotIdx.Add( i );
							break;
						}
					}

					// Same callback handling as the attach request: EXEC on success, error dialog
					// then MAIN on failure.
					new ConnectChipExchange(m_Parent.m_ParentScene, m_Parent.m_BaseRoboData.user_trail_id.ToString(), slotNumArray, userChipIdArray, delegate(ConnectBase connect, ResponseData response) {
						m_Parent.m_ParentScene.SetActiveConnecting( false );
						if ( response.result == true ) {
							Debug.Log("ConnectChipExchange Complete !");
							m_PhaseSub = SubPhase.EXEC;
						}
						else {
							m_PhaseSub = SubPhase.CONNECT_ERROR;
							m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							m_Parent.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes) {
								m_PhaseSub = SubPhase.MAIN;
							});
						}

					});
				}
				break;

			// Nothing happens here; the error dialog callback set up by the request moves the
			// state back to MAIN.
			case SubPhase.CONNECT_ERROR:
				break;

			case SubPhase.EXEC:
				if( isFirst ) {
					// Parent buttons are disabled and the dimming plate is shown for the exec
					// sequence.
					m_Parent.SetButtonEnable( false );
					m_BlackPlate.SetVisible( true );

					if( m_SubState.ContainsKey( SubState.Exec ) == false ) {
						m_SubState[SubState.Exec] = new SubStateControll();
					}
					m_SubState[SubState.Exec].Init();

					Debug.Log("EquipChip");

					// EquipChip runs on the slots first, then the base robo record is read again
					// from the manager by user_trail_id and the slots are rebuilt from it.
					m_Parent.m_TrailSlot.EquipChip();
					m_Parent.m_BaseRoboData = UserHasTrailKriegerManager.Get( int.Parse( m_Parent.m_BaseRoboData.user_trail_id ) );
					m_Parent.m_TrailSlot.Init( m_Parent.m_BaseRoboData, true );

					// The server has accepted the change, so the pending limit-change state is
					// cleared.
					m_Parent.m_IsLimitChipChange = false;
					m_Parent.ClearLimitChangeChip();
				}

				UpdateExec();
				break;

			case SubPhase.TAKEOFF:
				if( isFirst ) {
					if( m_SubState.ContainsKey( SubState.TakeOff ) == false ) {
						m_SubState[SubState.TakeOff] = new SubStateControll();
					}
					m_SubState[SubState.TakeOff].Init();
				}

				UpdateTakeoff();
				break;

			case SubPhase.LIMIT_CHANGE:
				if( isFirst ) {
					if( m_SubState.ContainsKey( SubState.LimitChange ) == false ) {
						m_SubState[SubState.LimitChange] = new SubStateControll();
					}
					m_SubState[SubState.LimitChange].Init();
				}

				UpdateLimitChange();
				break;

			case SubPhase.RESULT:
				if( isFirst ) {
					// The result group is placed at z -990, apart from the plate at -980, and
					// built once per entry.
					SetBlackOut( true );

					m_Result = new GameObject("_Result");
					m_Result.transform.parent = m_Root.transform;
					m_Result.transform.localPosition = new Vector3(0.0f, 0.0f, -990.0f);

					m_RoboCard.SetID( int.Parse( m_Parent.m_BaseRoboData.trail_id ) );
					m_RoboCard.SetVisible( true );

					MenuSprite baceAnime = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					baceAnime.name = "Base";
					baceAnime.transform.parent = m_Result.transform;
					baceAnime.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
					baceAnime.ChangeAnime("ssa/Menu/Trail/assets/result_chip_anime_1_ssa", 1);

					// Each text line is 34 units below the last, starting at y -705; e.g. index 2
					// lands at -773.
					for( int i = 0; i < m_ResultText.Length; ++i ) {
						m_ResultText[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
						m_ResultText[i].transform.parent = baceAnime.transform;
						m_ResultText[i].transform.localPosition = new Vector3(155.0f, -(float)(705 + i * 34), -1.0f);
						m_ResultText[i].SetAnchor(TextAnchor.MiddleLeft);
					}

					// UpdateResult starts from ResultState.START each time RESULT is entered.
					m_ResultState = ResultState.START;
				}

				UpdateResult();
				break;

			case SubPhase.WAIT:
				// The frame, message and three buttons are built once per entry and parented to
				// m_Result, so they share its visibility.
				if ( isFirst ) {
					MenuSprite waitTextFrame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					waitTextFrame.name = "Frame";
					waitTextFrame.transform.parent = m_Result.transform;
					waitTextFrame.transform.localPosition = new Vector3(0, -390.0f, 0);
					waitTextFrame.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);

					// 確認ダイアログ本文
					MenuText tevarText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					tevarText.transform.parent = waitTextFrame.transform;
					tevarText.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
					tevarText.SetAnchor(TextAnchor.MiddleCenter);
					tevarText.SetText(StringTable.Instance.GetText( "menu_equipchip_continue" ));

					// 終了ボタン
					MenuSprite btnBack = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					btnBack.transform.parent = m_Result.transform;
					btnBack.transform.localPosition = new Vector3(-190.0f, -458, 0);
					btnBack.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
					btnBack.SetPlayAtStart(false);
					btnBack.ChangeAnime("ssa/Dialog/assets/cmn_button_exit_ssa", 1);
					btnBack.Stop(0);
					btnBack.CreateCollision(COL_END, "cmn_button");
					btnBack.m_TouchBeganProc = TouchBeganProc_Result;
					btnBack.m_TouchEndedProc = TouchEndedProc_Result;

					// 編成ボタン
					MenuSprite btnParty = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					btnParty.transform.parent = m_Result.transform;
					btnParty.transform.localPosition = new Vector3(0.0f, -458, 0);
					btnParty.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
					btnParty.SetPlayAtStart(false);
					btnParty.ChangeAnime("ssa/Dialog/assets/cmn_button_s_hensei_ssa", 1);
					btnParty.Stop(0);
					btnParty.CreateCollision(COL_PARTYSELECT);
					btnParty.m_TouchBeganProc = TouchBeganProc_Result;
					btnParty.m_TouchEndedProc = TouchEndedProc_Result;

					// 続けるボタン
					MenuSprite btnContinue = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					btnContinue.transform.parent = m_Result.transform;
					btnContinue.transform.localPosition = new Vector3(190.0f, -458, 0);
					btnContinue.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
					btnContinue.SetPlayAtStart(false);
					btnContinue.ChangeAnime("ssa/Dialog/assets/cmn_button_continue_ssa", 1);
					btnContinue.Stop(0);
					btnContinue.CreateCollision(COL_CONTINUE, "cmn_button");
					btnContinue.m_TouchBeganProc = TouchBeganProc_Result;
					btnContinue.m_TouchEndedProc = TouchEndedProc_Result;

					// タッチコリジョンの調整
					TouchCollisionManager.Instance.SetSize(COL_END, new Vector2(180.0f, 70.0f));
					TouchCollisionManager.Instance.SetSize(COL_PARTYSELECT, new Vector2(180.0f, 70.0f));
					TouchCollisionManager.Instance.SetSize(COL_CONTINUE, new Vector2(180.0f, 70.0f));

				}
				break;

			case SubPhase.MAIN:
				if( isFirst ) {
					CircleMenu.Instance.SetEnable(true);
					ErrorCheck();
					UpdateBtnState();
				}
				// A press held for more than one second opens a status view.
				if( m_TouchStartTime != -1.0f ) {
					if( ( Time.time - m_TouchStartTime ) > 1.0f ) {
						// The text after COL_SOZAIROBO is the slot index, e.g. COL_SOZAIROBO + "3"
						// gives 3; an out-of-range or empty slot breaks out of the switch without
						// clearing the press, so the check repeats next frame and the limit-change
						// check below is skipped for that frame.
						if( m_TouchColName.IndexOf( COL_SOZAIROBO ) != -1 ) {
							int i = int.Parse( m_TouchColName.Replace( COL_SOZAIROBO, string.Empty ) );
							if( i >= m_Parent.m_TrailSlot.data.Length || m_Parent.m_TrailSlot.data[i].attachChipId == 0 ) {
								break;
							}
						}

						// Cleared so the long press fires only once.
						m_TouchStartTime = -1.0f;

						m_Parent.SetButtonEnable( false );

						SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

						// The base robo opens the full status view after a black fade-out; any
						// other collision goes to the chip detail dialog.
						if ( m_TouchColName == COL_BASEROBO ) {
							m_PhaseSub = SubPhase.STATUS_INIT;

							m_Parent.m_ParentScene.SetMenuFadeColor( MenuSceneMain.MenuFadeColor.Black );
							m_Parent.m_ParentScene.FullFadeOut();
						}
						else {
							Debug.Log("chip_status");
							m_PhaseSub = SubPhase.CHIP_STATUS;
							break;
						}
					}
				}

				// While a limit change is pending, a made choice in the cancel dialog is acted on:
				// DECIDE drops the change and rebuilds the material data and base status; any
				// choice closes the dialog and re-enables the buttons.
				if( m_Parent.m_IsLimitChipChange == true ) {
					if( m_LimitChangeCancelDialog != null && m_LimitChangeCancelDialog.active == true ) {
						if( m_LimitChangeCancelDialog.select != LimitChangeCancelDialog.SELECT.NONE ) {
							if( m_LimitChangeCancelDialog.select == LimitChangeCancelDialog.SELECT.DECIDE ) {
								m_Parent.m_IsLimitChipChange = false;

								m_Parent.ClearSozaiChipData();
								CreateSozaiData();

								CreateBaseRoboData( m_StatusRoot, m_Parent.m_BaseRoboData.trail_id, m_Parent.m_BaseRoboData.user_trail_id, m_Parent.m_BaseRoboData.trail_level, COL_BASEROBO, m_Parent.m_BaseRoboData.skill_level );
							}
							m_LimitChangeCancelDialog.Close();
							m_Parent.SetButtonEnable( true );
						}
					}
				}

				break;

			case SubPhase.CHIP_STATUS:
				if (isFirst)
				{
					// The detail dialog is created once and reused on later entries.
					if( m_ChipDetailDialog == null ) {
						m_ChipDetailDialog = MenuDetailDialog.CreateDetailDialog( m_Root );
					}
					int idx = int.Parse( m_TouchColName.Replace( COL_SOZAIROBO, string.Empty ) );
					// Closing the dialog re-enables the parent buttons and returns to MAIN.
					m_ChipDetailDialog.SetDialogFinishProc( delegate() {
						m_Parent.SetButtonEnable( true );
						m_PhaseSub = SubPhase.MAIN;
					} );
					m_ChipDetailDialog.SetIn( MenuDetailDialog.DetailItem.Chip, m_Parent.m_TrailSlot.data[idx].attachChipId, false );
				}
				break;

			case SubPhase.STATUS_INIT:
				// Waits until the fade-out started in MAIN has finished before building the view.
				if (m_Parent.m_ParentScene.IsMenuFade())
				{
					break;
				}
				if( m_RoboData == null ) {
					m_RoboData = StatusViewRobo.Create( m_Parent.m_ParentScene, m_Root, "RoboStatus", true );
				}
				// The "1" defaults are replaced in both branches except level, which stays "1" for
				// a chip.
				string id = "1";
				string level = "1";
				string user_trail_id = "1";
				if ( m_TouchColName == COL_BASEROBO ) {
					id = m_Parent.m_BaseRoboData.trail_id;
					level = m_Parent.m_BaseRoboData.trail_level;
					user_trail_id = m_Parent.m_BaseRoboData.user_trail_id;
					// The left button is enabled only when the base robo is shown.
					m_RoboData.SetLeftBtnEnable( true );
				}
				else {
					int i = int.Parse( m_TouchColName.Replace( COL_SOZAIROBO, string.Empty ) );
					id = m_Parent.m_TrailSlot.data[i].attachChipId.ToString();
					user_trail_id = m_Parent.m_TrailSlot.data[i].userChipId.ToString();
					m_RoboData.SetLeftBtnEnable( false );
				}
				m_RoboData.SetView( id, level, user_trail_id );
				m_RoboData.In();
				// The four groups are hidden while the status view is up; STATUS shows them again
				// when it finishes.
				m_BaseRobo.SetActive( false );
				m_SozaiChip.SetActive( false );
				m_SozaiData.SetActive( false );
				m_OtherObj.SetActive( false );
				m_PhaseSub = SubPhase.STATUS;
				break;

			case SubPhase.STATUS:
				// When the status view reports finished, buttons are re-enabled, the screen fades
				// back in and the groups reappear.
				if( m_RoboData.IsFinished() == true ) {
					m_Parent.SetButtonEnable( true );
					m_PhaseSub = SubPhase.MAIN;

					m_Parent.m_ParentScene.FullFadeIn();

					m_BaseRobo.SetActive( true );
					m_SozaiChip.SetActive( true );
					m_SozaiData.SetActive( true );
					m_OtherObj.SetActive( true );
				}
				break;

			case SubPhase.OUT:
				// OUT waits FADE_SEC from the time PhaseOut recorded.
				if ((Time.realtimeSinceStartup - m_StartTime) > FADE_SEC)
				{
					m_PhaseSub = SubPhase.END;
				}
				break;

			case SubPhase.END:
				// With no next phase chosen, ChipSetMain is the default; going to SelectBaseRobo
				// with a limit change pending rebuilds the slots from the base robo data first.
				if ( m_Parent.m_NextPhase == Phase.None ) {
					m_Parent.m_NextPhase = Phase.ChipSetMain;
				}
				else if ( m_Parent.m_NextPhase == Phase.SelectBaseRobo ) {
					if ( m_Parent.m_IsLimitChipChange == true ) {
						m_Parent.m_TrailSlot.Init( m_Parent.m_BaseRoboData, true );
					}
				}
				m_IsFinish = true;
				break;
			}
		}

		/// <summary>
		/// フェーズ外へ出る時
		/// </summary>
		public override void PhaseOut()
		{
			// The groups slide out in the same directions they came in, and the result screen is
			// hidden if it was built.
			m_BlackPlate.SetVisible( false );

			m_Parent.ListItemOut(m_BaseRobo, 1, DIR.LEFT, 0.0f, false);
			m_Parent.ListItemOut(m_SozaiChip, 1, DIR.RIGHT, 0.0f, false);
			m_Parent.ListItemOut(m_OtherObj, 1, DIR.LEFT, 0.0f, false);

			if( m_Result != null ) {
				m_Result.SetActive( false );
			}

			m_StartTime = Time.realtimeSinceStartup;

			m_PhaseSub = SubPhase.OUT;
		}

		/// <summary>
		/// 破棄時
		/// </summary>
		public override void Destroy()
		{
			// Destroying the root takes every child object with it.
			GameObject.Destroy(m_Root);
			m_Root = null;
		}

		/// <summary>
		/// 暗くする
		/// </summary>
		public override void SetBlackOut( bool black ) {
			// Turning on makes the plate visible and fades its alpha to 0.8 over 0.2 seconds;
			// turning off fades it to 0 but leaves it visible.
			if( black == true ) {
				m_BlackPlate.SetVisible( true );
				iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash( "alpha", 0.8f, "time", 0.2f ) );
			}
			else {
				iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash( "alpha", 0.0f, "time", 0.2f ) );
			}
		}
	}
}
