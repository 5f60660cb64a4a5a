/*
 * Runs the per-frame sub-state machines of the equip-chip main phase. Each Update method switches
 * on its own entry in m_SubState, or on m_ResultState for results, and hands control onward by
 * assigning m_PhaseSub or by calling PhaseOut with a next state or phase on m_Parent. Confirm goes
 * from a one-time warning to a high-rarity check and a final confirm, then to a connect sub-phase.
 * Take-off checks items, storage, asks to confirm, then unattaches on the server and refreshes the
 * slots. Limit change checks level and temporary chips, exec staggers per-slot effect animations,
 * and result sets up displayed stats. All of them share m_Parent's button enable flag and its
 * m_TrailSlot data.
 */
using System;
using UnityEngine;

internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
	public partial class Phase_EquipChipMain : MenuStateTrail_EquipChip.PhaseBase
	{
		/// <summary>
		/// Runs once per frame while the confirm sub-phase is active. Setup sits under IsStateInit;
		/// the polling after it runs on every call. Escape, which Unity also reports for the
		/// Android back button, is read once here and turned into a CANCEL choice on whichever
		/// dialog is open.
		/// </summary>
		private void UpdateConfirm()
		{
			bool key = Input.GetKeyDown(KeyCode.Escape);
			// GetState returns an int, so it is cast back to ConfirmState; values with no case of
			// their own, including FINISH, fall through to default.
			switch ((MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState)this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].GetState())
			{
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.START:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].IsStateInit())
				{
					// Container for the confirm step at z -100 under m_Root; both CANCEL and
					// default destroy it and null the field.
					this.m_Confirm = new GameObject("_Confirm");
					this.m_Confirm.transform.parent = this.m_Root.transform;
					this.m_Confirm.transform.localPosition = new Vector3(0f, 0f, -100f);
					// Menu buttons stay disabled for the whole chain and are re-enabled only in
					// CANCEL or default.
					this.m_Parent.SetButtonEnable(false);
				}
				// START always moves on to NEED_ITEM after one call, whether or not setup ran on
				// this call.
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.NEED_ITEM, 0, 0);
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.NEED_ITEM:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].IsStateInit())
				{
					// Any leftover dialog from an earlier pass is destroyed before a new one may
					// be made.
					if (this.m_ExecNeedItemDialog != null)
					{
						this.m_ExecNeedItemDialog.Destroy();
						this.m_ExecNeedItemDialog = null;
					}
					// GetInt returns 0 when the key is absent, so the warning appears only the
					// first time on this device. The flag is set to 1 and saved as soon as the
					// dialog opens, so it will not appear again even if the player cancels.
					int warningShown = PlayerPrefs.GetInt("equip_chip_warning");
					if (warningShown == 0)
					{
						this.m_ExecNeedItemDialog = new MenuStateTrail_EquipChip.ExecNeedItemDialog(this.m_Parent);
						PlayerPrefs.SetInt("equip_chip_warning", 1);
						PlayerPrefs.Save();
					}
				}
				// With no warning dialog, because it was already shown before, the chain skips
				// straight to HIGH_RARE on the same call.
				if (this.m_ExecNeedItemDialog != null)
				{
					if (key)
					{
						this.m_ExecNeedItemDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
					}
					// NONSELECT means the player has not chosen yet, so the state stays put.
					// DECIDE continues the chain and any other choice cancels.
					if (this.m_ExecNeedItemDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
					{
						if (this.m_ExecNeedItemDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.HIGH_RARE, 20, 0);
						}
						else
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.CANCEL, 20, 0);
						}
						this.m_ExecNeedItemDialog.Close();
					}
				}
				else
				{
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.HIGH_RARE, 0, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.HIGH_RARE:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].IsStateInit())
				{
					// Scans every entry of data, not only up to slotLimit, looking for chips
					// placed in this session (TEMP or TEMP_LIMIT).
					int slotCount = this.m_Parent.m_TrailSlot.data.Length;
					bool hasHighRare = false;
					for (int i = 0; i < slotCount; i++)
					{
						if (this.m_Parent.m_TrailSlot.data[i].slotState == MenuStateTrail_EquipChip.SLOT_STATE.TEMP || this.m_Parent.m_TrailSlot.data[i].slotState == MenuStateTrail_EquipChip.SLOT_STATE.TEMP_LIMIT)
						{
							M_custom_tip chip = ChipTable.Get(this.m_Parent.m_TrailSlot.data[i].attachChipId);
							// rarity is a string parsed on each check, so a non-numeric value
							// throws. Example: "4" or "5" set the flag, "3" does not. A null chip
							// is skipped.
							if (chip != null && int.Parse(chip.rarity) >= 4)
							{
								hasHighRare = true;
							}
						}
					}
					if (this.m_ExecHighRareDialog != null)
					{
						this.m_ExecHighRareDialog.Destroy();
						this.m_ExecHighRareDialog = null;
					}
					if (hasHighRare)
					{
						this.m_ExecHighRareDialog = new MenuStateTrail_EquipChip.ExecHighRareDialog(this.m_Parent);
					}
				}
				// The high-rarity dialog is polled only while it exists and is active; otherwise
				// the chain goes to the normal confirm. DECIDE here jumps straight to FINISH, so
				// the final confirm is shown only when no high-rarity dialog appeared.
				if (this.m_ExecHighRareDialog != null && this.m_ExecHighRareDialog.active)
				{
					if (key)
					{
						this.m_ExecHighRareDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
					}
					if (this.m_ExecHighRareDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
					{
						if (this.m_ExecHighRareDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.FINISH, 20, 0);
						}
						else
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.CANCEL, 20, 0);
						}
						this.m_ExecHighRareDialog.Close();
					}
				}
				else
				{
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.NORMAL_CONFIRM, 0, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.NORMAL_CONFIRM:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].IsStateInit())
				{
					if (this.m_ExecFinalConfirmDialog != null)
					{
						this.m_ExecFinalConfirmDialog.Destroy();
						this.m_ExecFinalConfirmDialog = null;
					}
					// The final confirm dialog is always created, so this state always waits for a
					// choice.
					this.m_ExecFinalConfirmDialog = new MenuStateTrail_EquipChip.ExecFinalConfirmDialog(this.m_Parent);
				}
				if (key)
				{
					this.m_ExecFinalConfirmDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
				}
				if (this.m_ExecFinalConfirmDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
				{
					if (this.m_ExecFinalConfirmDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
					{
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.FINISH, 20, 0);
					}
					else
					{
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].SetStateNext((int)ConfirmState.CANCEL, 20, 0);
					}
					this.m_ExecFinalConfirmDialog.Close();
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.WAIT:
				// WAIT only forwards to UpdateWait each frame.
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Confirm].UpdateWait();
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ConfirmState.CANCEL:
				// Cancelling undoes START: it re-enables buttons, drops the container and returns
				// to the MAIN sub-phase.
				this.m_Parent.SetButtonEnable(true);
				UnityEngine.Object.Destroy(this.m_Confirm);
				this.m_Confirm = null;
				this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.MAIN;
				break;
			default:
				this.m_Parent.SetButtonEnable(true);
				UnityEngine.Object.Destroy(this.m_Confirm);
				this.m_Confirm = null;
				// m_IsLimitChipChange is set true by UpdateLimitChange on a successful limit
				// change check. It chooses an exchange connection instead of a plain attach.
				if (!this.m_Parent.m_IsLimitChipChange)
				{
					this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.CONNECT_ATTACH;
				}
				else
				{
					this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.CONNECT_EXCHANGE;
				}
				break;
			}
		}

		/// <summary>
		/// Runs once per frame while the take-off sub-phase is active. It walks through a series of
		/// dialogs, each of which may cancel or leave the screen, before sending the unattach
		/// request.
		/// </summary>
		private void UpdateTakeoff()
		{
			bool key = Input.GetKeyDown(KeyCode.Escape);
			switch ((MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState)this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].GetState())
			{
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.START:
				// Unlike the confirm START, this state moves on only inside the IsStateInit block.
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					this.m_Parent.SetButtonEnable(false);
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CONFIRM_PARAM_DOWN, 0, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CONFIRM_PARAM_DOWN:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					if (this.m_TakeoffDownParamDialog != null)
					{
						this.m_TakeoffDownParamDialog.Destroy();
						this.m_TakeoffDownParamDialog = null;
					}
					// The chip looked up is the one in the slot at m_SozaiSelectId, and the dialog
					// is built for that chip.
					M_custom_tip chip = ChipTable.Get(this.m_Parent.m_TrailSlot.data[this.m_Parent.m_SozaiSelectId].attachChipId);
					this.m_TakeoffDownParamDialog = new MenuStateTrail_EquipChip.TakeoffDownParamDialog(this.m_Parent, chip);
				}
				if (key)
				{
					this.m_TakeoffDownParamDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
				}
				if (this.m_TakeoffDownParamDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
				{
					if (this.m_TakeoffDownParamDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
					{
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CONFIRM_NO_ITEM, 20, 0);
					}
					else
					{
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CANCEL, 20, 0);
					}
					this.m_TakeoffDownParamDialog.Close();
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CONFIRM_NO_ITEM:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					if (this.m_TakeoffNoItemDialog != null)
					{
						this.m_TakeoffNoItemDialog.Destroy();
						this.m_TakeoffNoItemDialog = null;
					}
					// When the player holds zero CHIP_REMOVE items, a dialog blocks the take-off;
					// otherwise this check passes on the same call.
					if (UserHasItemManager.GetItemNum(ItemTable.ItemID.CHIP_REMOVE) <= 0)
					{
						this.m_TakeoffNoItemDialog = new MenuStateTrail_EquipChip.TakeoffNoItemDialog(this.m_Parent);
					}
				}
				if (this.m_TakeoffNoItemDialog != null)
				{
					if (key)
					{
						this.m_TakeoffNoItemDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
					}
					if (this.m_TakeoffNoItemDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
					{
						if (this.m_TakeoffNoItemDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
						{
							// Accepting the no-item dialog leaves this screen for the Mission menu
							// state rather than continuing the take-off.
							this.m_Parent.SetButtonEnable(true);
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.FINISH, 0, 0);
							this.m_Parent.m_NextState = MenuSceneMain.MenuState.Mission;
							this.m_Parent.m_NextPhase = MenuStateTrail_EquipChip.Phase.End;
							this.PhaseOut();
						}
						else
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CANCEL, 20, 0);
						}
						this.m_TakeoffNoItemDialog.Close();
					}
				}
				else
				{
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CONFIRM_HAVE_MAX, 0, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CONFIRM_HAVE_MAX:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					if (this.m_TakeoffHaveMaxDialog != null)
					{
						this.m_TakeoffHaveMaxDialog.Destroy();
						this.m_TakeoffHaveMaxDialog = null;
					}
					// Reached only with at least one removal item. When stored chips are at or
					// above the storage limit, the dialog offers three ways out, and none of them
					// continues the take-off.
					if (UserHasChipManager.Get().Count >= UserStatusManager.GetChipStorageMax())
					{
						this.m_TakeoffHaveMaxDialog = new MenuStateTrail_EquipChip.HaveMaxDialog(this.m_Parent);
					}
				}
				if (this.m_TakeoffHaveMaxDialog != null)
				{
					// This dialog has no Escape handling, so only one of its own choices ends it.
					if (this.m_TakeoffHaveMaxDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
					{
						if (this.m_TakeoffHaveMaxDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.EQUIPCHIP)
						{
							this.m_Parent.SetButtonEnable(true);
							this.m_Parent.m_NextState = MenuSceneMain.MenuState.Trail_EquipChip;
							this.m_Parent.m_NextPhase = MenuStateTrail_EquipChip.Phase.End;
							this.PhaseOut();
						}
						else if (this.m_TakeoffHaveMaxDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.SELL)
						{
							this.m_Parent.SetButtonEnable(true);
							// Passes "SellMode" to the next scene state before switching to the
							// sell screen.
							this.m_Parent.m_ParentScene.SetGiveStateParam<int>("SellMode", 2);
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CANCEL, 20, 0);
							this.m_Parent.m_NextState = MenuSceneMain.MenuState.Trail_Sell;
							this.m_Parent.m_NextPhase = MenuStateTrail_EquipChip.Phase.End;
							this.PhaseOut();
						}
						else if (this.m_TakeoffHaveMaxDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.ETC)
						{
							this.m_Parent.SetButtonEnable(true);
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CANCEL, 20, 0);
							this.m_Parent.m_NextState = MenuSceneMain.MenuState.ShopMenu;
							this.m_Parent.m_NextPhase = MenuStateTrail_EquipChip.Phase.End;
							this.PhaseOut();
						}
						this.m_TakeoffHaveMaxDialog.Close();
					}
				}
				else
				{
					// Under the storage limit the chain moves on to the last confirmation.
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CONFIRM_LAST, 0, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CONFIRM_LAST:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					if (this.m_TakeoffLastConfirmDialog != null)
					{
						this.m_TakeoffLastConfirmDialog.Destroy();
						this.m_TakeoffLastConfirmDialog = null;
					}
					this.m_TakeoffLastConfirmDialog = new MenuStateTrail_EquipChip.TakeoffLastConfirmDialog(this.m_Parent);
				}
				if (key)
				{
					this.m_TakeoffLastConfirmDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
				}
				if (this.m_TakeoffLastConfirmDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
				{
					if (this.m_TakeoffLastConfirmDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
					{
						// Only DECIDE on the last confirmation leads to the server request.
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CONNECT_UNATTACH, 20, 0);
					}
					else
					{
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.CANCEL, 20, 0);
					}
					this.m_TakeoffLastConfirmDialog.Close();
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CONNECT_UNATTACH:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					// The request is sent once, on entry. The sub-state stays at CONNECT_UNATTACH
					// until the callback moves it, and the connecting indicator is cleared in the
					// callback on both success and failure.
					this.m_Parent.m_ParentScene.SetActiveConnecting(true);
					string attach_user_chip_id = this.m_Parent.m_TrailSlot.data[this.m_Parent.m_SozaiSelectId].attachChipId.ToString();
					// Slot numbers sent to the server are 1-based. Example: m_SozaiSelectId 0 is
					// sent as "1".
					string attach_slot_number = (this.m_Parent.m_SozaiSelectId + 1).ToString();
					new ConnectChipUnattach(this.m_Parent.m_ParentScene, this.m_Parent.m_BaseRoboData.user_trail_id.ToString(), attach_slot_number, delegate(ConnectBase connect, ResponseData response)
					{
						this.m_Parent.m_ParentScene.SetActiveConnecting(false);
						if (response.result)
						{
							Debug.Log("ConnectChipUnattach Complete !");
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.RESULT, 20, 0);
							SoundPlayer.PlaySE(Sound.SE.SE047_MN_CHIP2);
							// The slot is cleared locally first. m_BaseRoboData is then reloaded
							// by user_trail_id before Init and CreateBaseRoboData run, because
							// both read it. Reversing that order would redraw from the old data.
							this.m_Parent.m_TrailSlot.data[this.m_Parent.m_SozaiSelectId].slotState = MenuStateTrail_EquipChip.SLOT_STATE.NONE;
							this.m_Parent.m_TrailSlot.data[this.m_Parent.m_SozaiSelectId].attachChipId = 0;
							this.m_Parent.m_TrailSlot.data[this.m_Parent.m_SozaiSelectId].userChipId = 0;
							this.m_Parent.m_BaseRoboData = UserHasTrailKriegerManager.Get(int.Parse(this.m_Parent.m_BaseRoboData.user_trail_id));
							this.m_Parent.m_TrailSlot.Init(this.m_Parent.m_BaseRoboData, true, false);
							this.CreateSozaiData();
							this.CreateBaseRoboData(this.m_StatusRoot, this.m_Parent.m_BaseRoboData.trail_id, this.m_Parent.m_BaseRoboData.user_trail_id, this.m_Parent.m_BaseRoboData.trail_level, "col_equipchip_baserobo", this.m_Parent.m_BaseRoboData.skill_level);
						}
						else
						{
							this.m_Parent.m_ParentScene.GetMenuMessageDialog().PlaySE();
							// On failure the sub-state stays at CONNECT_UNATTACH until the player
							// dismisses the error. Setup already ran, so no second request is sent
							// meanwhile.
							this.m_Parent.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
							{
								this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.FAILED, 20, 0);
							}, 0);
						}
					});
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.RESULT:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].IsStateInit())
				{
					if (this.m_TakeoffResultDialog != null)
					{
						this.m_TakeoffResultDialog.Destroy();
						this.m_TakeoffResultDialog = null;
					}
					this.m_TakeoffResultDialog = new MenuStateTrail_EquipChip.TakeoffResultDialog(this.m_Parent);
				}
				// Any choice on the result dialog ends the take-off.
				if (this.m_TakeoffResultDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
				{
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.FINISH, 20, 0);
					this.m_TakeoffResultDialog.Close();
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.FAILED:
				// FAILED and CANCEL both go to FINISH, which falls to default. That re-enables
				// buttons and returns to MAIN.
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.FINISH, 0, 0);
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.WAIT:
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].UpdateWait();
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.TakeoffState.CANCEL:
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.TakeOff].SetStateNext((int)TakeoffState.FINISH, 0, 0);
				break;
			default:
				this.m_Parent.SetButtonEnable(true);
				this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.MAIN;
				break;
			}
		}

		/// <summary>
		/// Runs once per frame for the limit-change request. It first asks the player, then checks
		/// that the robot's level is at its maximum and that no TEMP chip sits in the usable slots.
		/// If both hold, it moves on to the material chip selection phase.
		/// </summary>
		private void UpdateLimitChange()
		{
			bool key = Input.GetKeyDown(KeyCode.Escape);
			switch ((MenuStateTrail_EquipChip.Phase_EquipChipMain.LimitChangeState)this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].GetState())
			{
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.LimitChangeState.START:
				// On the entry call the start dialog is only created; polling is in the else
				// branch, so it begins on the next call.
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].IsStateInit())
				{
					this.m_Parent.SetButtonEnable(false);
					if (this.m_LimitChangeStartDialog != null)
					{
						this.m_LimitChangeStartDialog.Destroy();
						this.m_LimitChangeStartDialog = null;
					}
					this.m_LimitChangeStartDialog = new MenuStateTrail_EquipChip.LimitChangeStartDialog(this.m_Parent);
				}
				else
				{
					if (key)
					{
						this.m_LimitChangeStartDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
					}
					if (this.m_LimitChangeStartDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
					{
						// Close is called before select is read, and the branches below still rely
						// on select keeping the player's choice.
						this.m_LimitChangeStartDialog.Close();
						if (this.m_LimitChangeStartDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].SetStateNext((int)LimitChangeState.FIRST_CONFIRM, 20, 0);
						}
						else
						{
							this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].SetStateNext((int)LimitChangeState.FINISH, 20, 0);
						}
					}
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.LimitChangeState.FIRST_CONFIRM:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].IsStateInit())
				{
					bool isMaxLevel = true;
					// trail_level is a string parsed here. Example: level "40" with a maximum of
					// 50 marks the robot as not at its maximum.
					if (int.Parse(this.m_Parent.m_BaseRoboData.trail_level) < UserHasTrailKriegerManager.GetMaxLevel(this.m_Parent.m_BaseRoboData))
					{
						isMaxLevel = false;
					}
					bool noTempChip = true;
					// Only the first slotLimit slots are checked, and only TEMP counts here,
					// unlike the confirm scan that also counts TEMP_LIMIT.
					int slotLimit = this.m_Parent.m_TrailSlot.slotLimit;
					for (int i = 0; i < slotLimit; i++)
					{
						if (this.m_Parent.m_TrailSlot.data[i].slotState == MenuStateTrail_EquipChip.SLOT_STATE.TEMP)
						{
							noTempChip = false;
						}
					}
					if (!isMaxLevel || !noTempChip)
					{
						if (this.m_LimitChangeMissDialog != null)
						{
							this.m_LimitChangeMissDialog.Destroy();
							this.m_LimitChangeMissDialog = null;
						}
						// The miss dialog gets two flags, level not at its maximum and temporary
						// chip present. Example: a robot at its maximum with one TEMP chip passes
						// false, true.
						this.m_LimitChangeMissDialog = new MenuStateTrail_EquipChip.LimitChangeMissDialog(this.m_Parent, !isMaxLevel, !noTempChip);
						this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].SetStateNext((int)LimitChangeState.FAILED_DIALOG, 0, 0);
					}
					else
					{
						// Setting m_IsLimitChipChange makes a later confirm chain use
						// CONNECT_EXCHANGE. selectUserId is reset to a one-element array before
						// the phase switches to SelectSozaiChip.
						this.m_Parent.m_IsLimitChipChange = true;
						this.m_Parent.SetButtonEnable(true);
						this.m_Parent.m_TrailSlot.selectUserId = new int[1];
						this.PhaseOut();
						this.m_Parent.m_NextPhase = MenuStateTrail_EquipChip.Phase.SelectSozaiChip;
					}
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.LimitChangeState.FAILED_DIALOG:
				// FAILED_DIALOG waits for any choice on the miss dialog and has no Escape
				// handling.
				if (this.m_LimitChangeMissDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONSELECT)
				{
					this.m_LimitChangeMissDialog.Close();
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].SetStateNext((int)LimitChangeState.FINISH, 20, 0);
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.LimitChangeState.WAIT:
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.LimitChange].UpdateWait();
				break;
			default:
				this.m_Parent.SetButtonEnable(true);
				this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.MAIN;
				break;
			}
		}

		/// <summary>
		/// Plays one effect sprite per slot in m_ExecSlotIdx. Each sprite starts after the previous
		/// one reaches a set frame, and the chip appears at its slot partway through that slot's
		/// effect.
		/// </summary>
		private void UpdateExec()
		{
			switch ((MenuStateTrail_EquipChip.Phase_EquipChipMain.ExecState)this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].GetState())
			{
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ExecState.START:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].IsStateInit())
				{
					// Container for the effect sprites at z -100; the default branch destroys it.
					this.m_Exec = new GameObject("_Exec");
					this.m_Exec.transform.parent = this.m_Root.transform;
					this.m_Exec.transform.localPosition = new Vector3(0f, 0f, -100f);
					// Lists are rebuilt in step, so m_ExecSprite, m_ExecChange and m_ExecSlotIdx
					// share indices.
					this.m_ExecSprite.Clear();
					this.m_ExecChange.Clear();
					this.m_ExecDelayIdx = 0;
					int count = this.m_ExecSlotIdx.Count;
					for (int i = 0; i < count; i++)
					{
						MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						sprite.transform.parent = this.m_Exec.transform;
						// Each sprite is placed 14 units above the position that GetSozaiPos gives
						// for its slot.
						sprite.transform.localPosition = this.GetSozaiPos(this.m_ExecSlotIdx[i], -800f) + new Vector3(0f, 14f, 0f);
						sprite.SetPlayAtStart(false);
						sprite.ChangeAnime("ssa/Menu/Trail/assets/chip_set_eff_anime_1_ssa", 1);
						sprite.SetRenderEnable(false);
						sprite.Stop(0);
						this.m_ExecSprite.Add(sprite);
						this.m_ExecChange.Add(false);
					}
					// Only the first sprite starts here. m_ExecSlotIdx must hold at least one
					// slot, since index 0 is used directly.
					this.m_ExecSprite[0].Play(0, 53, false);
					this.m_ExecSprite[0].SetRenderEnable(true);
				}
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].SetStateNext((int)ExecState.ANIM, 0, 0);
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ExecState.ANIM:
				if (this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].IsStateInit())
				{
				}
				// Each frame, every sprite that reaches frame 21 creates its chip once;
				// m_ExecChange stops a repeat on later frames.
				for (int j = this.m_ExecSprite.Count, k = 0; k < j; k++)
				{
					if (!this.m_ExecChange[k] && this.m_ExecSprite[k].GetFrame() >= 21f)
					{
						SoundPlayer.PlaySE(Sound.SE.SE046_MN_CHIP1);
						this.m_ExecChange[k] = true;
						this.CreateSozaiChip(this.m_ExecSlotIdx[k], new Vector3(0f, 14f, -885f), false);
					}
				}
				// Stagger: the next sprite starts when the current one reaches frame 14. Example
				// with 3 slots: sprite 0 starts; at its frame 14 sprite 1 starts; at sprite 1's
				// frame 14 sprite 2 starts. Then 2+1 is not below 3, so the state waits for sprite
				// 2 to stop playing, then moves to FINISH.
				if (this.m_ExecDelayIdx + 1 < this.m_ExecSprite.Count)
				{
					if (this.m_ExecSprite[this.m_ExecDelayIdx].GetFrame() >= 14f)
					{
						this.m_ExecDelayIdx++;
						this.m_ExecSprite[this.m_ExecDelayIdx].Play(0, 53, false);
						this.m_ExecSprite[this.m_ExecDelayIdx].SetRenderEnable(true);
					}
				}
				else if (!this.m_ExecSprite[this.m_ExecSprite.Count - 1].IsAnimPlaying())
				{
					this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].SetStateNext((int)ExecState.FINISH, 0, 0);
					this.CreateSozaiData();
				}
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ExecState.SKIP:
				// SKIP shows every sprite stopped at frame 53 and goes straight to FINISH. It does
				// not call CreateSozaiChip or update m_ExecChange.
				for (int l = 0; l < this.m_ExecSprite.Count; l++)
				{
					this.m_ExecSprite[l].Stop(53);
					this.m_ExecSprite[l].SetRenderEnable(true);
				}
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].SetStateNext((int)ExecState.FINISH, 0, 0);
				this.CreateSozaiData();
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ExecState.WAIT:
				this.m_SubState[MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState.Exec].UpdateWait();
				break;
			default:
				// Finishing removes all effect sprites with their container and hands over to the
				// RESULT sub-phase.
				UnityEngine.Object.Destroy(this.m_Exec);
				this.m_Exec = null;
				this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.RESULT;
				break;
			}
		}

		/// <summary>
		/// Unlike the other methods, it tracks progress in m_ResultState, and it refreshes the stat
		/// text on every call, including after FINISH.
		/// </summary>
		private void UpdateResult()
		{
			switch (this.m_ResultState)
			{
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.START:
				// Displayed values start at the base stats; the Max fields start at the same
				// values, cast to int.
				this.m_ViewHp = this.m_BaseHp;
				this.m_ViewAtk = this.m_BaseAtk;
				this.m_ViewSpd = this.m_BaseSpd;
				this.m_ViewMaxLevelMax = UserHasTrailKriegerManager.GetMaxLevel(int.Parse(this.m_Parent.m_BaseRoboData.user_trail_id));
				this.m_ViewHpMax = (int)this.m_ViewHp;
				this.m_ViewAtkMax = (int)this.m_ViewAtk;
				this.m_ViewSpdMax = (int)this.m_ViewSpd;
				this.m_ViewSkillLevelMaxHide = UserHasTrailKriegerManager.GetSkillLevelWithChip(this.m_Parent.m_BaseRoboData);
				this.m_ResultState = MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.UPDATE;
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.UPDATE:
				// UpdateResultParam runs one call after START, then the state finishes.
				this.UpdateResultParam();
				this.m_ResultState = MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.FINISH;
				break;
			case MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.FINISH:
				// FINISH hands control to the WAIT sub-phase.
				this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase.WAIT;
				break;
			}
			// A touch that ends before FINISH calls UpdateResultParam and snaps the displayed
			// values to the Max fields. On the UPDATE call this cannot fire, because the switch
			// has already set FINISH.
			if (this.m_ResultState != MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.FINISH && TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Ended)
			{
				this.UpdateResultParam();
				this.m_ViewHp = this.m_ViewHpMax;
				this.m_ViewAtk = this.m_ViewAtkMax;
				this.m_ViewSpd = this.m_ViewSpdMax;
				this.m_ResultState = MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState.FINISH;
			}
			this.UpdateResultText();
		}
	}
}
