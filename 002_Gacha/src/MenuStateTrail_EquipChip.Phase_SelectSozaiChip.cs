/*
 * Handles the sub-phase in which the player picks material chips to attach to a trail robot, and
 * declares the fields of the main equip phase. Picking a list item runs SelectListItem, which
 * writes the user chip id into the parent's m_TrailSlot.selectUserId, records it in selectIdx and
 * switches to the SELECT_DIALOG sub-phase. From there, repeated calls to UpdateSelectDialog step a
 * state machine through three checks: blocking conditions, wasted bonuses, and a confirmation for
 * one chip type. A rejected chip is cleared from its slot, and FINISH refreshes the list, the
 * texts and the buttons before returning to SELECT. Touch callbacks act only in the SELECT
 * sub-phase, and UpdateText rebuilds the parent's m_UseMoney from all current selections.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フェーズ(トレイル)：装着チップ;サブフェーズ：素材チップ選択.
/// </summary>
internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
  public partial class Phase_SelectSozaiChip : MenuStateTrail_EquipChip.PhaseBase
  {
    /// <summary>
    /// Sort order and icon-list mode are saved only when the list holds at least one item, so an
    /// empty list leaves the stored settings as they were; the list, the root object, the sort
    /// dialog and the list buttons are then torn down, and m_Root is nulled so it is not reused.
    /// </summary>
    public override void Destroy()
    {
      if (this.m_MenuListChip.GetDataNum() > 0)
      {
        GameData.SetLastSort(this.m_MenuListChip.GetLastSort());
        GameData.SetLastIsIconList(this.m_MenuListChip.GetIsIconList());
      }
      this.m_MenuListChip.Destroy();
      Object.Destroy(this.m_Root);
      this.m_Root = null;
      this.m_SortDialog.Destroy();
      this.m_MenuListBtn.Destroy();
    }

    /// <summary>
    /// Showing the plate fades it to alpha 0.8 over 0.2 seconds; hiding only fades it back to 0 and
    /// never calls SetVisible(false), so the plate stays active at zero alpha.
    /// </summary>
    public override void SetBlackOut(bool black)
    {
      if (black)
      {
        this.m_BlackPlate.SetVisible(true);
        iTween.FadeTo(this.m_BlackPlate.gameObject, iTween.Hash("alpha", 0.8f, "time", 0.2f));
      }
      else
        iTween.FadeTo(this.m_BlackPlate.gameObject, iTween.Hash("alpha", 0f, "time", 0.2f));
    }

    /// <summary>
    /// Each state does its setup once, on the first call after entry, through
    /// IsSelectDialogStateInit; it then polls its dialog on later calls. A transition with a
    /// nonzero wait passes through WAIT first. Escape is read once per call and counts as CANCEL
    /// only on the maximum and takeoff dialogs.
    /// </summary>
    private void UpdateSelectDialog()
    {
      bool keyDown = Input.GetKeyDown(KeyCode.Escape);
      switch (this.m_SelectDialogState)
      {
        // START has no work of its own and hands over at once to CHECK_EQUIP.
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.START:
          if (this.IsSelectDialogStateInit())
          {
            this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_EQUIP, 0);
            break;
          }
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_EQUIP:
          if (this.IsSelectDialogStateInit())
          {
            // A dialog left over from an earlier pass is destroyed before the checks run again.
            if (this.m_ChipSelectNotSelectDialog != null)
            {
              this.m_ChipSelectNotSelectDialog.Destroy();
              this.m_ChipSelectNotSelectDialog = null;
            }
            // blockedConditionIds collects the condition ids that block this chip, attachedTypeIds
            // the type ids of chips already attached, and selectedTypeIds the type ids of the other
            // chips picked in this session.
            List<int> blockedConditionIds = new List<int>();
            List<int> attachedTypeIds = new List<int>();
            List<int> selectedTypeIds = new List<int>();
            // Only slots with a nonzero attachChipId count. A TEMP_LIMIT slot contributes the
            // limit_temp chip rather than its own id, and a warning is logged if this happens
            // outside limit-chip change mode, though the chip still counts. Slots in any other
            // state add nothing.
            foreach (MenuStateTrail_EquipChip.SlotData data in this.m_Parent.m_TrailSlot.data)
            {
              if (data.attachChipId != 0)
              {
                M_custom_tip attachedChip = null;
                if (data.slotState == MenuStateTrail_EquipChip.SLOT_STATE.TEMP_LIMIT)
                {
                  attachedChip = ChipTable.Get(this.m_Parent.m_TrailSlot.limit_temp.attachChipId);
                  if (!this.m_Parent.m_IsLimitChipChange)
                    Debug.LogWarning("ERROR: 通常のチップ選択に換装途中のレベル限界突破チップが紛れています !!!!!");
                }
                else if (data.slotState == MenuStateTrail_EquipChip.SLOT_STATE.EQUIPED)
                  attachedChip = ChipTable.Get(data.attachChipId);
                if (attachedChip != null)
                  attachedTypeIds.Add(int.Parse(attachedChip.type_id));
              }
            }
            // The entry at selectIdx is skipped because that is the chip under test, so it is
            // never compared with itself.
            for (int index = 0; index < this.m_Parent.m_TrailSlot.selectUserId.Length; ++index)
            {
              if (this.m_Parent.m_TrailSlot.selectUserId[index] != 0 && index != this.m_Parent.m_TrailSlot.selectIdx)
              {
                M_custom_tip chip = ChipTable.Get(UserHasChipManager.Get(this.m_Parent.m_TrailSlot.selectUserId[index]).custom_tip_id);
                selectedTypeIds.Add(int.Parse(chip.type_id));
              }
            }
            M_custom_tip check_chip = ChipTable.Get(UserHasChipManager.Get(this.m_Parent.m_TrailSlot.selectUserId[this.m_Parent.m_TrailSlot.selectIdx]).custom_tip_id);
            M_robot robot = RobotTable.Get(this.m_Parent.m_BaseRoboData.trail_id);
            int conditionId = 0;
            // Each of the three condition fields that parses as an int is dispatched to its check;
            // blank or non-numeric fields are skipped, and ids outside 1 to 6 never block.
            // Example: fields "1", "" and "5" run checks 1 and 5, and if the chip's type is
            // already attached, only 1 is added.
            string[] conditions = new string[3]{ check_chip.attached_condition_id1, check_chip.attached_condition_id2, check_chip.attached_condition_id3 };
            foreach (string conditionText in conditions)
            {
              if (int.TryParse(conditionText, out conditionId))
              {
                bool isBlocked = false;
                switch (conditionId)
                {
                  case 1:
                    isBlocked = this.CheckConditionEquipSameType(int.Parse(check_chip.type_id), attachedTypeIds);
                    break;
                  case 2:
                    isBlocked = this.CheckConditionMaximumSkillTimer(this.m_Parent.m_BaseRoboData, robot);
                    break;
                  case 3:
                    isBlocked = this.CheckConditionNotLimitTrailLevel(this.m_Parent.m_BaseRoboData);
                    break;
                  case 4:
                    isBlocked = this.CheckConditionMaximumTrailLevel(this.m_Parent.m_BaseRoboData, robot);
                    break;
                  case 5:
                    isBlocked = this.CheckConditionSelectSameType(int.Parse(check_chip.type_id), selectedTypeIds);
                    break;
                  case 6:
                    isBlocked = this.CheckCounditionSelectLimit(int.Parse(check_chip.type_id), selectedTypeIds);
                    break;
                }
                if (isBlocked)
                  blockedConditionIds.Add(conditionId);
              }
            }
            // The dialog is created only when at least one condition blocks, and it receives every
            // blocked id.
            if (blockedConditionIds.Count > 0)
              this.m_ChipSelectNotSelectDialog = new MenuStateTrail_EquipChip.ChipSelectNotSelectDialog(this.m_Parent, blockedConditionIds);
          }
          // This dialog has a single outcome: any choice closes it and goes to FAILED after 10
          // waits, so a blocked chip is never kept. Escape is not mapped here.
          if (this.m_ChipSelectNotSelectDialog != null)
          {
            this.m_ChipSelectNotSelectDialog.UpdateScroll();
            if (this.m_ChipSelectNotSelectDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONE)
            {
              this.m_ChipSelectNotSelectDialog.Close();
              this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FAILED, 10);
              break;
            }
            break;
          }
          if (this.m_ChipSelectNotSelectDialog == null)
          {
            // With nothing blocking, the next check starts without a wait.
            this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_MAXIMUM, 0);
            break;
          }
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_MAXIMUM:
          if (this.IsSelectDialogStateInit())
          {
            if (this.m_ChipSelectNotMaximumDialog != null)
            {
              this.m_ChipSelectNotMaximumDialog.Destroy();
              this.m_ChipSelectNotMaximumDialog = null;
            }
            // All three waste checks run, and any one of them being true shows a single warning
            // dialog.
            M_custom_tip check_chip = ChipTable.Get(UserHasChipManager.Get(this.m_Parent.m_TrailSlot.selectUserId[this.m_Parent.m_TrailSlot.selectIdx]).custom_tip_id);
            bool isWasted = false;
            if (this.CheckWithoutWasteLevel(this.m_Parent.m_BaseRoboData, check_chip))
              isWasted = true;
            if (this.CheckWithoutWasteSkillLevel(this.m_Parent.m_BaseRoboData, check_chip))
              isWasted = true;
            if (this.CheckWithoutWasteSkillTimer(this.m_Parent.m_BaseRoboData, check_chip))
              isWasted = true;
            if (isWasted)
              this.m_ChipSelectNotMaximumDialog = new MenuStateTrail_EquipChip.ChipSelectNotMaximumDialog(this.m_Parent);
          }
          // DECIDE continues to CHECK_TAKEOFF, while CANCEL or Escape goes to FAILED, both after
          // 10 waits.
          if (this.m_ChipSelectNotMaximumDialog != null)
          {
            if (keyDown)
              this.m_ChipSelectNotMaximumDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
            if (this.m_ChipSelectNotMaximumDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONE)
            {
              this.m_ChipSelectNotMaximumDialog.Close();
              if (this.m_ChipSelectNotMaximumDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
                this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_TAKEOFF, 10);
              else
                this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FAILED, 10);
            }
          }
          else if (this.m_ChipSelectNotMaximumDialog == null)
          {
            // With no warning, the flow moves on to the takeoff check immediately.
            this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_TAKEOFF, 0);
            break;
          }
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.CHECK_TAKEOFF:
          if (this.IsSelectDialogStateInit())
          {
            if (this.m_ChipSelectNotTakeoffDialog != null)
            {
              this.m_ChipSelectNotTakeoffDialog.Destroy();
              this.m_ChipSelectNotTakeoffDialog = null;
            }
            M_custom_tip chip = ChipTable.Get(UserHasChipManager.Get(this.m_Parent.m_TrailSlot.selectUserId[this.m_Parent.m_TrailSlot.selectIdx]).custom_tip_id);
            // Only chips for which CheckChipType(chip, 8) holds need this confirmation; any other
            // chip finishes directly.
            if (UserHasChipManager.CheckChipType(chip, 8))
              this.m_ChipSelectNotTakeoffDialog = new MenuStateTrail_EquipChip.ChipSelectNotTakeoffDialog(this.m_Parent);
          }
          if (this.m_ChipSelectNotTakeoffDialog != null)
          {
            if (keyDown)
              this.m_ChipSelectNotTakeoffDialog.select = MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.CANCEL;
            // Same pattern as the maximum dialog: DECIDE keeps the chip and finishes, while CANCEL
            // or Escape goes to FAILED.
            if (this.m_ChipSelectNotTakeoffDialog.select != MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.NONE)
            {
              this.m_ChipSelectNotTakeoffDialog.Close();
              if (this.m_ChipSelectNotTakeoffDialog.select == MenuStateTrail_EquipChip.EquipChipDialogBase.SELECT.DECIDE)
                this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FINISH, 10);
              else
                this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FAILED, 10);
            }
          }
          else if (this.m_ChipSelectNotTakeoffDialog == null)
          {
            this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FINISH, 0);
            break;
          }
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.WAIT:
          // Counts down once per call and switches to the stored state when the count reaches zero
          // or below. Example: a wait of 10 enters the next state on the tenth call. Because
          // SetSelectDialogStateNext has already cleared the init flag, the target state's setup
          // runs on arrival.
          --this.m_SelectDialogWait;
          if (this.m_SelectDialogWait <= 0)
          {
            this.m_SelectDialogState = this.m_SelectDialogStateNext;
            break;
          }
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FAILED:
          // Clears the rejected chip from its selection index before the usual refresh in FINISH.
          this.m_Parent.m_TrailSlot.selectUserId[this.m_Parent.m_TrailSlot.selectIdx] = 0;
          this.SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FINISH, 0);
          break;
        case MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.FINISH:
          // Redraws the list, the counters, the clear button and the slot parameters, re-enables
          // the parent's buttons and hands control back to the SELECT sub-phase.
          this.m_MenuListChip.UpdateDrawItemList(false, false);
          this.UpdateText();
          this.UpdateClearBtn();
          this.m_ChipParam.SetSlot(this.m_Parent.m_TrailSlot);
          this.m_Parent.SetButtonEnable(true);
          this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT;
          break;
      }
    }

    private bool CheckConditionEquipSameType(int check_type, List<int> equip_type)
    {
      // True when a chip of the same type id is already attached to the robot.
      return equip_type.Contains(check_type);
    }

    /// <summary>
    /// True when the timer id for the robot's current skill level is already at or above
    /// GameDefine.TRAIL_SKILL_TIMER_LEVEL_MAX.
    /// </summary>
    private bool CheckConditionMaximumSkillTimer(T_user_has_robot user_robo, M_robot robo)
    {
      // Looks up the skill-level row for the robot's skill id at the user's current skill level.
      M_skill_level skillLevel = TrailSkillTable.GetSkillLevel(robo.skill_id, user_robo.skill_level);
      return int.Parse(skillLevel.skill_timer_id) >= GameDefine.TRAIL_SKILL_TIMER_LEVEL_MAX;
    }

    private bool CheckConditionNotLimitTrailLevel(T_user_has_robot user_robo)
    {
      // Blocks while the robot's trail_level is still below the maximum level that GetMaxLevel
      // reports for it.
      int maxLevel = UserHasTrailKriegerManager.GetMaxLevel(user_robo);
      return int.Parse(user_robo.trail_level) < maxLevel;
    }

    private bool CheckConditionMaximumTrailLevel(T_user_has_robot user_robo, M_robot robo)
    {
      // Blocks once GetMaxLevel has reached the robot's max_level_limit.
      return UserHasTrailKriegerManager.GetMaxLevel(user_robo) >= int.Parse(robo.max_level_limit);
    }

    private bool CheckConditionSelectSameType(int check_type, List<int> select_type)
    {
      // True when another chip selected in this session has the same type id.
      return select_type.Contains(check_type);
    }

    private bool CheckCounditionSelectLimit(int check_type, List<int> select_type)
    {
      // Applies the same containment test as CheckConditionSelectSameType, against the same list.
      return select_type.Contains(check_type);
    }

    private bool CheckWithoutWasteLevel(T_user_has_robot user_robo, M_custom_tip check_chip)
    {
      // Warns when the current maximum level plus this chip's LIMIT_BREAK value would pass the
      // trail's max_level_limit. Example: 60 + 10 = 70 > 65 warns.
      M_robot trail = RobotTable.Get(int.Parse(user_robo.trail_id));
      return UserHasTrailKriegerManager.GetMaxLevel(user_robo) + UserHasChipManager.GetChipValueInt(check_chip, UserHasChipManager.ChipUpValue.LIMIT_BREAK) > int.Parse(trail.max_level_limit);
    }

    private bool CheckWithoutWasteSkillLevel(T_user_has_robot user_robo, M_custom_tip check_chip)
    {
      // Skill level with chips plus this chip's skill-level bonus is compared against the skill-level cap
      // GameDefine.TRAIL_SKILL_SKILL_LEVEL_MAX (13). Example: 11 + 3 = 14 > 13 warns.
      return UserHasTrailKriegerManager.GetSkillLevelWithChip(user_robo) + UserHasChipManager.GetChipValueInt(check_chip, UserHasChipManager.ChipUpValue.SKILL_LEVEL) > GameDefine.TRAIL_SKILL_SKILL_LEVEL_MAX;
    }

    private bool CheckWithoutWasteSkillTimer(T_user_has_robot user_robo, M_custom_tip check_chip)
    {
      // Same test for the skill timer, with GameDefine.TRAIL_SKILL_TIMER_LEVEL_MAX as the cap.
      return UserHasTrailKriegerManager.GetSkillTimerWithChip(user_robo) + UserHasChipManager.GetChipValueInt(check_chip, UserHasChipManager.ChipUpValue.SKILL_TIMER) > GameDefine.TRAIL_SKILL_TIMER_LEVEL_MAX;
    }

    /// <summary>
    /// One-shot latch that returns true on the first call after each state change and false
    /// afterwards.
    /// </summary>
    private bool IsSelectDialogStateInit()
    {
      if (!this.m_SelectDialogStateInit)
      {
        this.m_SelectDialogStateInit = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Clearing the init flag lets the target state's setup run. With a wait of 0 the state changes
    /// directly, and its body runs on the next call because this call's switch has already been
    /// chosen. Otherwise WAIT holds the target in m_SelectDialogStateNext.
    /// </summary>
    private void SetSelectDialogStateNext(MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState next, int wait = 0)
    {
      this.m_SelectDialogStateInit = false;
      if (wait == 0)
      {
        this.m_SelectDialogState = next;
      }
      else
      {
        this.m_SelectDialogWait = wait;
        this.m_SelectDialogState = MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SelectDialogState.WAIT;
        this.m_SelectDialogStateNext = next;
      }
    }

    public void UpdateText()
    {
      // In normal mode the count reads selected over free slots, that is slotLimit minus equipped:
      // 2 selected, limit 5 and 1 equipped gives "2/4". In limit-chip change mode the denominator
      // is fixed at 1.
      int selectNum = this.m_Parent.m_TrailSlot.GetSelectNum();
      if (!this.m_Parent.m_IsLimitChipChange)
        this.m_TextParam[0] = selectNum.ToString() + "/" + (this.m_Parent.m_TrailSlot.slotLimit - this.m_Parent.m_TrailSlot.GetEquipNum());
      else
        this.m_TextParam[0] = selectNum.ToString() + "/" + 1;
      // The cost is rebuilt from zero on each call by summing attach_money over every nonzero
      // selection; ids missing from ChipTable add nothing.
      this.m_Parent.m_UseMoney = 0;
      int length = this.m_Parent.m_TrailSlot.selectUserId.Length;
      for (int index = 0; index < length; ++index)
      {
        if (this.m_Parent.m_TrailSlot.selectUserId[index] != 0)
        {
          M_custom_tip selectedChip = ChipTable.Get(UserHasChipManager.Get(this.m_Parent.m_TrailSlot.selectUserId[index]).custom_tip_id);
          if (selectedChip != null)
            this.m_Parent.m_UseMoney += int.Parse(selectedChip.attach_money);
        }
      }
      this.m_TextParam[1] = UtilityFunc.ToStringSeparate(this.m_Parent.m_UseMoney);
      MenuText[] menuTextArray = new MenuText[2]
      {
        this.m_TxtSelectNum,
        this.m_TxtUseMoney
      };
      // Each text is its localized label from StringTable followed by the matching m_TextParam
      // value, with the money shown in separated digits.
      for (int index = 0; index < 2; ++index)
        menuTextArray[index].SetText(StringTable.Instance.GetText(this.TextStrLabel[index]) + this.m_TextParam[index]);
    }

    private void UpdateClearBtn()
    {
      // Frame 9 is shown while something is selected and frame 20 otherwise; TouchEndedProc also
      // stops the button on 20 after a clear.
      if (this.m_Parent.m_TrailSlot.GetSelectNum() != 0)
        this.m_ClearBtn.Stop(9);
      else
        this.m_ClearBtn.Stop(20);
    }

    private void ListSwitchBeganProc(MenuSpriteBase sprite)
    {
      this.m_MenuListBtn.m_Btn[2].Play(10, 15, false);
    }

    private void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
      // The release animation always plays, but the list only switches views on a real Ended touch
      // in the SELECT sub-phase.
      this.m_MenuListBtn.m_Btn[2].Play(0, 5, false);
      if (this.m_PhaseSub != MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT || state != TouchScreen.TouchState.Ended)
        return;
      this.m_MenuListBtn.SetSwitchAnim();
      this.m_MenuListChip.ListSwitch(false);
    }

    private void ListSortBeganProc(MenuSpriteBase sprite)
    {
      this.m_MenuListBtn.m_Btn[1].Play(10, 15, false);
    }

    private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
      // On a real release in SELECT, parent buttons are disabled and the sort dialog opens under
      // the SORT sub-phase.
      this.m_MenuListBtn.m_Btn[1].Play(0, 5, false);
      if (this.m_PhaseSub != MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT || state != TouchScreen.TouchState.Ended)
        return;
      this.m_Parent.SetButtonEnable(false);
      this.m_SortDialog.SetIn(true);
      this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SORT;
    }

    private void TouchBeganProc(MenuSpriteBase sprite)
    {
      if (this.m_PhaseSub != MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT)
        return;
      MenuSprite button = sprite.GetComponent<MenuSprite>();
      // The clear button gives no press feedback when nothing is selected.
      if (button.GetCollisionName() == "col_selectsozai_clear" && this.m_Parent.m_TrailSlot.GetSelectNum() <= 0)
        return;
      button.Play(10, 15, false);
    }

    private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
      if (this.m_PhaseSub != MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT)
        return;
      MenuSprite button = sprite.GetComponent<MenuSprite>();
      if (button.GetCollisionName() == "col_selectsozai_clear" && this.m_Parent.m_TrailSlot.GetSelectNum() <= 0)
        return;
      button.Play(-1, 19, false);
      if (state != TouchScreen.TouchState.Ended)
        return;
      // Any collision other than the OK button is treated as clear, which acts only when
      // selections exist; it wipes them through ClearSozaiChipData and refreshes the texts, the
      // slot display and the list.
      switch (sprite.GetCollisionName())
      {
        case "col_selectsozai_ok":
          SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
          this.PhaseOut();
          break;
        default:
          if (this.m_Parent.m_TrailSlot.GetSelectNum() <= 0)
            break;
          SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
          this.m_Parent.ClearSozaiChipData();
          this.UpdateText();
          button.Stop(20);
          this.m_ChipParam.SetSlot(this.m_Parent.m_TrailSlot);
          this.m_MenuListChip.UpdateDrawItemList(false, false);
          break;
      }
    }

    private DrawItem.SELECTABLE IsSelectableProc(DrawItem item)
    {
      // The selection check comes first, so a selected chip shows its order even if it is
      // protected. Example: selection index 2 yields ALREADY_SELECT_NUMBER + 2. Any is_protected
      // value other than "false" grays the chip out.
      int userChipId = item.data[(int)DrawItem.DATA.USER_CHIP_ID];
      int selectIdx = this.m_Parent.m_TrailSlot.GetSelectIdx(userChipId);
      if (selectIdx != -1)
        return (DrawItem.SELECTABLE) ((int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER + selectIdx);
      T_user_has_custom_tip chip = UserHasChipManager.Get(userChipId);
      if (chip != null && chip.is_protected != "false")
        return DrawItem.SELECTABLE.GRAY_OUT;
      return DrawItem.SELECTABLE.CAN;
    }

    private bool IsInvisibleProc(DrawItem item)
    {
      // Hides chips that fail CheckChipType(chip, 8), and those whose value1 does not exceed
      // value1 of the limit_temp chip. Example: with a limit value of 20, a chip at 25 stays
      // visible and one at 20 is hidden.
      int userChipId = item.data[(int)DrawItem.DATA.USER_CHIP_ID];
      T_user_has_custom_tip userChip = UserHasChipManager.Get(userChipId);
      M_custom_tip chip = ChipTable.Get(userChip.custom_tip_id);
      M_custom_tip limitTempChip = ChipTable.Get(this.m_Parent.m_TrailSlot.limit_temp.attachChipId);
      return !UserHasChipManager.CheckChipType(chip, 8) || int.Parse(chip.value1) <= int.Parse(limitTempChip.value1);
    }

    private void SelectItemCallback(DrawItem item)
    {
      T_user_has_custom_tip itemData = new T_user_has_custom_tip();
      DrawItem.ConvertDrawItemToArg(item, ref itemData);
      int selectable = item.data[(int)DrawItem.DATA.SELECTABLE];
      // Only CAN items and already-selected items within the ALREADY_SELECT_NUMBER range go on;
      // gray-out and other states are ignored.
      if (selectable != (int)DrawItem.SELECTABLE.CAN && (selectable < (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER || selectable > (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_END))
        return;
      this.SelectListItem(itemData);
      this.m_MenuListChip.UpdateDrawItemList(false, false);
      this.UpdateText();
      this.UpdateClearBtn();
    }

    private void SelectListItem(T_user_has_custom_tip itemData)
    {
      // Picking a selected chip again deselects it.
      int userChipId = int.Parse(itemData.user_has_custom_tip_id);
      int selectIdx = this.m_Parent.m_TrailSlot.GetSelectIdx(userChipId);
      if (!this.m_Parent.m_IsLimitChipChange)
      {
        if (selectIdx != -1)
        {
          this.m_Parent.m_TrailSlot.selectUserId[selectIdx] = 0;
          this.m_ChipParam.SetSlot(this.m_Parent.m_TrailSlot);
        }
        else
        {
          // In normal mode a new chip takes the lowest free index, and the pick is ignored when
          // GetSelectIdxMin returns -1 because no index is free. selectIdx is set so the dialog
          // checks this chip, and buttons stay disabled until FINISH.
          int selectIdxMin = this.m_Parent.m_TrailSlot.GetSelectIdxMin();
          if (selectIdxMin == -1)
            return;
          this.m_Parent.m_TrailSlot.selectUserId[selectIdxMin] = int.Parse(itemData.user_has_custom_tip_id);
          this.m_Parent.m_TrailSlot.selectIdx = selectIdxMin;
          this.m_Parent.SetButtonEnable(false);
          this.m_PhaseSub = MenuStateTrail_EquipChip.Phase_SelectSozaiChip.SubPhase.SELECT_DIALOG;
        }
      }
      else if (selectIdx != -1)
      {
        this.m_Parent.m_TrailSlot.selectUserId[selectIdx] = 0;
        this.m_ChipParam.SetSlot(this.m_Parent.m_TrailSlot);
      }
      else
      {
        // In limit-chip change mode a new pick always overwrites index 0 and skips the dialog
        // checks, so only one chip is held.
        this.m_Parent.m_TrailSlot.selectUserId[0] = int.Parse(itemData.user_has_custom_tip_id);
        this.m_ChipParam.SetSlot(this.m_Parent.m_TrailSlot);
      }
    }

    /// <summary>
    /// CHECK_EQUIP, CHECK_MAXIMUM and CHECK_TAKEOFF run in that order; WAIT delays any transition,
    /// and FAILED always leads on to FINISH.
    /// </summary>
    private enum SelectDialogState
    {
      START,
      CHECK_EQUIP,
      CHECK_MAXIMUM,
      CHECK_TAKEOFF,
      WAIT,
      FAILED,
      FINISH,
    }

    private enum SubPhase
    {
      IN,
      LIST_ZERO,
      SELECT,
      DETAIL,
      SELECT_DIALOG,
      SORT,
      OUT,
      END,
      NONE,
    }

    private enum Text
    {
      SEL_NUM,
      MONEY,
    }
  }

    /// <summary>
    /// フェーズ：機竜に装着；チップを機竜に装着する.
    /// </summary>
    public partial class Phase_EquipChipMain : MenuStateTrail_EquipChip.PhaseBase
    {
        /// <summary>
        /// Maps each SubState to its controller; it starts empty and is filled elsewhere.
        /// </summary>
        private Dictionary<MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState, MenuStateTrail_EquipChip.Phase_EquipChipMain.SubStateControll> m_SubState = new Dictionary<MenuStateTrail_EquipChip.Phase_EquipChipMain.SubState, MenuStateTrail_EquipChip.Phase_EquipChipMain.SubStateControll>();
        private List<int> m_ExecSlotIdx = new List<int>();
        private List<MenuSprite> m_ExecSprite = new List<MenuSprite>();
        private List<bool> m_ExecChange = new List<bool>();
        /// <summary>
        /// Holds six result text slots, each null until assigned.
        /// </summary>
        private MenuText[] m_ResultText = new MenuText[6];
        private UnityEngine.GameObject m_BaseRobo;
        private UnityEngine.GameObject m_SozaiChip;
        private UnityEngine.GameObject m_OtherObj;
        private UnityEngine.GameObject m_Confirm;
        private UnityEngine.GameObject m_Exec;
        private UnityEngine.GameObject m_Result;
        private UnityEngine.GameObject m_SozaiData;
        private MenuSprite m_BtnStart;
        private MenuSprite m_BtnClear;
        private MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase m_PhaseSub;
        private MenuStateTrail_EquipChip.Phase_EquipChipMain.SubPhase m_PhaseSubOld;
        private ColorPlate m_BlackPlate;
        private CardRobo m_RoboCard;
        private float m_StartTime;
        private bool m_Error;
        private MenuTextFade m_Message;
        private int m_UseMoney;
        private int m_EquipNum;
        private int m_SozaiNum;
        private int m_BaseLevel;
        private int m_BaseMaxLevel;
        private int m_BaseHp;
        private int m_BaseAtk;
        private int m_BaseSpd;
        private int m_BaseSkillLevel;
        private int m_BaseSkillLevelHide;
        private int m_BaseSkillTimer;
        private bool m_BaseIsLevelMax;
        private UnityEngine.GameObject m_StatusRoot;
        private UnityEngine.GameObject[] m_StatusObj;
        private float m_TouchStartTime;
        private StatusViewRobo m_RoboData;
        private string m_TouchColName;
        private int m_ExecDelayIdx;
        private MenuSprite m_ExpGauge;
        private MenuStateTrail_EquipChip.Phase_EquipChipMain.ResultState m_ResultState;
        private float m_ViewHp;
        private float m_ViewAtk;
        private float m_ViewSpd;
        private int m_ViewMaxLevelMax;
        private int m_ViewHpMax;
        private int m_ViewAtkMax;
        private int m_ViewSpdMax;
        private int m_ViewSkillLevelMaxHide;
        private float m_ParamTrans;
        private M_robot m_BaseTrailData;
        private MenuStateTrail_EquipChip.LimitChangeStartDialog m_LimitChangeStartDialog;
        private MenuStateTrail_EquipChip.LimitChangeMissDialog m_LimitChangeMissDialog;
        private MenuStateTrail_EquipChip.LimitChangeCancelDialog m_LimitChangeCancelDialog;
        private MenuStateTrail_EquipChip.ExecHighRareDialog m_ExecHighRareDialog;
        private MenuStateTrail_EquipChip.ExecNeedItemDialog m_ExecNeedItemDialog;
        private MenuStateTrail_EquipChip.ExecFinalConfirmDialog m_ExecFinalConfirmDialog;
        private MenuStateTrail_EquipChip.TakeoffDownParamDialog m_TakeoffDownParamDialog;
        private MenuStateTrail_EquipChip.TakeoffNoItemDialog m_TakeoffNoItemDialog;
        private MenuStateTrail_EquipChip.HaveMaxDialog m_TakeoffHaveMaxDialog;
        private MenuStateTrail_EquipChip.TakeoffLastConfirmDialog m_TakeoffLastConfirmDialog;
        private MenuStateTrail_EquipChip.TakeoffResultDialog m_TakeoffResultDialog;
        private MenuDetailDialog m_ChipDetailDialog;
        private const int DOGTAG_MAX = 5;
        private const string COL_BASEROBO = "col_equipchip_baserobo";
        private const string COL_SOZAIROBO = "col_equipchip_sozaichip";
        private const string COL_START = "col_equipchip_start";
        private const string COL_CLEAR = "col_equipchip_clear";
        private const string COL_END = "col_equipchip_end";
        private const string COL_PARTYSELECT = "col_equipchip_partyselect";
        private const string COL_CONTINUE = "col_equipchip_continue";
        private const float FADE_SEC = 0.25f;
        private const int STATE_WAIT = 20;
    }
}
