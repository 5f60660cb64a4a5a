/*
 * Builds and refreshes the chip-equip screen for one base unit. It draws a status panel with the
 * unit's stats and blinking previews of pending chips, a grid of slot icons, and the start and
 * clear buttons. During the result step, the stat rows count up toward their new values. Every
 * icon uses the same touch handlers, which switch the sub-phase or set the parent's next phase.
 * The slot data in m_Parent.m_TrailSlot is shared by all of this, and so is m_SozaiNum, which
 * CreateSozaiChip counts and which ErrorCheck and UpdateBtnState read afterwards.
 */
using System;

internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
	public partial class Phase_EquipChipMain : PhaseBase
	{
		/// <summary>
		/// Reads the unit's chip-adjusted HP, attack and speed as the new count-up targets. It sets
		/// m_ParamTrans to the largest of the three increases. For example, HP 100→130, attack
		/// 50→60 and speed 20→25 give deltas of 30, 10 and 5, so the step is 30. If no stat rose,
		/// the step is zero or negative.
		/// </summary>
		private void UpdateResultParam()
		{
			T_user_has_robot user = m_Parent.m_BaseRoboData;
			// The old targets must be saved before they are overwritten, because the deltas are
			// measured from them.
			int viewHpPrev = m_ViewHpMax;
			int viewAtkPrev = m_ViewAtkMax;
			int viewSpdPrev = m_ViewSpdMax;
			m_ViewHpMax = UserHasTrailKriegerManager.GetLifeWithChip(user);
			m_ViewAtkMax = UserHasTrailKriegerManager.GetAttackWithChip(user);
			m_ViewSpdMax = UserHasTrailKriegerManager.GetSpeedWithChip(user);
			m_ParamTrans = m_ViewHpMax - viewHpPrev;
			if (m_ViewAtkMax - viewAtkPrev > m_ParamTrans)
			{
				m_ParamTrans = m_ViewAtkMax - viewAtkPrev;
			}
			if (m_ViewSpdMax - viewSpdPrev > m_ParamTrans)
			{
				m_ParamTrans = m_ViewSpdMax - viewSpdPrev;
			}
		}

		/// <summary>
		/// Each call raises every shown value that is below its target by m_ParamTrans and clamps
		/// it at the target. With a step of 30, attack going from 50 to 60 overshoots to 80 and is
		/// clamped back to 60. Then it rebuilds all six result rows from the current shown values.
		/// </summary>
		private void UpdateResultText()
		{
			if (m_ViewHp < m_ViewHpMax)
			{
				m_ViewHp += m_ParamTrans;
				if (m_ViewHp >= m_ViewHpMax)
				{
					m_ViewHp = m_ViewHpMax;
				}
			}
			if (m_ViewAtk < m_ViewAtkMax)
			{
				m_ViewAtk += m_ParamTrans;
				if (m_ViewAtk >= m_ViewAtkMax)
				{
					m_ViewAtk = m_ViewAtkMax;
				}
			}
			if (m_ViewSpd < m_ViewSpdMax)
			{
				m_ViewSpd += m_ParamTrans;
				if (m_ViewSpd >= m_ViewSpdMax)
				{
					m_ViewSpd = m_ViewSpdMax;
				}
			}
			// The row order is max level, HP, attack, speed, skill and skill timer. It must match
			// m_ResultText, and the loop below reads one entry per m_ResultText element.
			string[] texts = new string[6];
			// Passing false for change_color_critical means an unchanged value is shown plain. A
			// value that did not drop is coloured as an increase, and a drop is coloured red.
			texts[0] = CreateResultText(m_BaseMaxLevel.ToString(), m_ViewMaxLevelMax.ToString(), false, m_BaseMaxLevel <= m_ViewMaxLevelMax);
			texts[1] = CreateResultText(m_BaseHp.ToString(), ((int)m_ViewHp).ToString(), false, m_BaseHp <= m_ViewHp);
			texts[2] = CreateResultText(m_BaseAtk.ToString(), ((int)m_ViewAtk).ToString(), false, m_BaseAtk <= m_ViewAtk);
			texts[3] = CreateResultText(m_BaseSpd.ToString(), ((int)m_ViewSpd).ToString(), false, m_BaseSpd <= m_ViewSpd);
			// Both sides show the same skill_level. The row is coloured only when the
			// chip-adjusted skill level differs from the base one: blue if it rose, red otherwise.
			texts[4] = CreateResultText("Lv." + m_Parent.m_BaseRoboData.skill_level, "Lv." + m_Parent.m_BaseRoboData.skill_level, m_BaseSkillLevelHide != m_ViewSkillLevelMaxHide, m_BaseSkillLevelHide < m_ViewSkillLevelMaxHide);
			texts[4] = UserHasTrailKriegerManager.GetSkillName(m_Parent.m_BaseRoboData) + texts[4];
			int skillTimer = UserHasTrailKriegerManager.GetSkillTimerWithChip(m_Parent.m_BaseRoboData);
			// The timer row counts as an increase only when the chip-adjusted timer is strictly
			// larger than the base timer captured in CreateBaseRoboData.
			texts[5] = CreateResultText(TrailSkillTable.GetSkillTimerName(m_BaseSkillTimer.ToString()), TrailSkillTable.GetSkillTimerName(skillTimer.ToString()), false, m_BaseSkillTimer < skillTimer);
			for (int i = 0; i < m_ResultText.Length; i++)
			{
				m_ResultText[i].SetText(texts[i]);
			}
		}

		/// <summary>
		/// Only the MAIN sub-phase reacts. The start and clear buttons play their pressed frames,
		/// 10–13. Any other collision records the press time and name and scales the icon's parent
		/// up by 3%.
		/// </summary>
		private void TouchBeganProc_Main(MenuSpriteBase sprite)
		{
			if (m_PhaseSub != SubPhase.MAIN)
			{
				return;
			}
			string collisionName = sprite.GetCollisionName();
			switch (collisionName)
			{
			case COL_START:
			case COL_CLEAR:
			{
				MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
				menuSprite.Play(10, 13);
				break;
			}
			default:
				m_TouchStartTime = UnityEngine.Time.time;
				m_TouchColName = collisionName;
				sprite.transform.parent.localScale = new UnityEngine.Vector3(1.03f, 1.03f, 1f);
				break;
			}
		}

		/// <summary>
		/// The release visuals run before the sub-phase check, so a button or enlarged icon is
		/// restored even if the phase changed mid-touch. Actions fire only in MAIN, and only when
		/// the touch state is Ended.
		/// </summary>
		private void TouchEndedProc_Main(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			m_TouchStartTime = -1f;
			string collisionName = sprite.GetCollisionName();
			switch (collisionName)
			{
			case COL_START:
			case COL_CLEAR:
			{
				MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
				// The release animation, frames 14–19, plays only if the press animation got past
				// frame 13 and the sprite is not already on its last frame.
				if (menuSprite.GetFrame() > 13f && menuSprite.GetFrame() != 19f)
				{
					menuSprite.Play(14, 19);
				}
				break;
			}
			default:
				sprite.transform.parent.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
				break;
			}
			if (m_PhaseSub != SubPhase.MAIN)
			{
				return;
			}
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			UnityEngine.Debug.Log("touch_end " + collisionName);
			switch (collisionName)
			{
			case COL_BASEROBO:
				PhaseOut();
				m_Parent.m_NextPhase = Phase.SelectBaseRobo;
				break;
			case COL_START:
				m_PhaseSub = SubPhase.CONFIRM;
				break;
			case COL_CLEAR:
				// Resets limit-change mode, drops the pending chips and rebuilds the grid, which
				// recounts m_SozaiNum, and then the status panel. ErrorCheck and UpdateBtnState
				// must come after, because both read the new count.
				m_Parent.m_IsLimitChipChange = false;
				m_Parent.ClearSozaiChipData();
				CreateSozaiData();
				CreateBaseRoboData(m_StatusRoot, m_Parent.m_BaseRoboData.trail_id, m_Parent.m_BaseRoboData.user_trail_id, m_Parent.m_BaseRoboData.trail_level, COL_BASEROBO, m_Parent.m_BaseRoboData.skill_level);
				ErrorCheck();
				UpdateBtnState();
				break;
			// Any other collision name is taken as COL_SOZAIROBO followed by a slot index.
			// int.Parse throws if the name has any other form.
			default:
				if (!m_Parent.m_IsLimitChipChange)
				{
					m_Parent.m_SozaiSelectId = int.Parse(collisionName.Replace(COL_SOZAIROBO, string.Empty));
					// An equipped slot holding a chip goes to LIMIT_CHANGE when its chip passes
					// the type check with 8, after storing the slot and its index as limit_temp
					// and limit_idx. Otherwise it goes to TAKEOFF. Empty or pending slots open
					// chip selection.
					if (m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].attachChipId != 0 && m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].slotState == SLOT_STATE.EQUIPED)
					{
						M_custom_tip chipData = ChipTable.Get(m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].attachChipId);
						if (chipData != null && UserHasChipManager.CheckChipType(chipData, 8))
						{
							m_Parent.m_TrailSlot.limit_temp = m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId];
							m_Parent.m_TrailSlot.limit_idx = m_Parent.m_SozaiSelectId;
							m_PhaseSub = SubPhase.LIMIT_CHANGE;
						}
						else
						{
							m_PhaseSub = SubPhase.TAKEOFF;
						}
					}
					else
					{
						PhaseOut();
						m_Parent.m_NextPhase = Phase.SelectSozaiChip;
					}
				}
				else if (m_Parent.m_IsLimitChipChange)
				{
					if (m_LimitChangeCancelDialog == null || !m_LimitChangeCancelDialog.active)
					{
						if (m_Parent.m_SozaiSelectId == int.Parse(collisionName.Replace(COL_SOZAIROBO, string.Empty)))
						{
							PhaseOut();
							m_Parent.m_NextPhase = Phase.SelectSozaiChip;
						}
						else
						{
							if (m_LimitChangeCancelDialog != null)
							{
								m_LimitChangeCancelDialog.Destroy();
								m_LimitChangeCancelDialog = null;
							}
							m_Parent.SetButtonEnable(false);
							m_LimitChangeCancelDialog = new LimitChangeCancelDialog(m_Parent);
						}
					}
				}
				break;
			}
			// The decide sound plays for every ended touch in MAIN, including ones that changed
			// nothing.
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}

		/// <summary>
		/// The result screen's button only reacts while the sub-phase is WAIT.
		/// </summary>
		private void TouchBeganProc_Result(MenuSpriteBase sprite)
		{
			if (m_PhaseSub != SubPhase.WAIT)
			{
				return;
			}
			MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
			menuSprite.Play(10, 13);
		}

		/// <summary>
		/// End goes to the unit menu, and party select passes the active team index as
		/// "SelectParty". Continue destroys the result object and returns to MAIN. Any ended touch
		/// in WAIT then hides the card and black plate, re-enables buttons and clears the pending
		/// chips, but only Continue rebuilds the grid and panel.
		/// </summary>
		private void TouchEndedProc_Result(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if (m_PhaseSub != SubPhase.WAIT)
			{
				return;
			}
			MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
			// The release animation plays before the Ended check, so a cancelled touch still
			// restores the button.
			menuSprite.Play(14, 19);
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			string collisionName = sprite.GetCollisionName();
			if (collisionName == COL_END)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_Parent.m_NextState = MenuSceneMain.MenuState.Unit;
				m_Parent.m_NextPhase = Phase.End;
				PhaseOut();
			}
			else if (collisionName == COL_PARTYSELECT)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_Parent.m_ParentScene.SetGiveStateParam("SelectParty", int.Parse(PartyUnitManager.active_team_index));
				m_Parent.m_NextState = MenuSceneMain.MenuState.Unit_Party;
				m_Parent.m_NextPhase = Phase.End;
				PhaseOut();
			}
			else if (collisionName == COL_CONTINUE)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				UnityEngine.Object.Destroy(m_Result);
				m_Result = null;
				m_PhaseSub = SubPhase.MAIN;
			}
			m_RoboCard.SetVisible(false);
			m_BlackPlate.SetVisible(false);
			m_Parent.SetButtonEnable(true);
			m_Parent.ClearSozaiChipData();
			if (collisionName == COL_CONTINUE)
			{
				CreateSozaiData();
				CreateBaseRoboData(m_StatusRoot, m_Parent.m_BaseRoboData.trail_id, m_Parent.m_BaseRoboData.user_trail_id, m_Parent.m_BaseRoboData.trail_level, COL_BASEROBO, m_Parent.m_BaseRoboData.skill_level);
			}
		}

		/// <summary>
		/// Stores the base values that UpdateResultText compares against, then builds the status
		/// panel. Panel objects are cached in m_StatusObj: 0 icon, 1 name, 2 level, 4 skill, 5
		/// timer, 6–8 stats. A repeat call reuses and reconfigures them, while the exp gauge and
		/// the "Next" text are created anew on every call.
		/// </summary>
		private void CreateBaseRoboData(UnityEngine.GameObject parent, string id, string user_trail_id, string level, string colname, string skillLv)
		{
			M_robot trailData = RobotTable.Get(id);
			M_robot_param paramData = RobotParamTable.Get(id, level);
			T_user_has_robot userData = UserHasTrailKriegerManager.Get(user_trail_id);
			m_BaseTrailData = trailData;
			m_BaseLevel = int.Parse(level);
			m_BaseMaxLevel = UserHasTrailKriegerManager.GetMaxLevel(int.Parse(user_trail_id));
			m_BaseHp = UserHasTrailKriegerManager.GetLifeWithChip(userData);
			m_BaseAtk = UserHasTrailKriegerManager.GetAttackWithChip(userData);
			m_BaseSpd = UserHasTrailKriegerManager.GetSpeedWithChip(userData);
			m_BaseSkillLevel = int.Parse(userData.skill_level);
			m_BaseSkillLevelHide = UserHasTrailKriegerManager.GetSkillLevelWithChip(userData);
			m_BaseSkillTimer = UserHasTrailKriegerManager.GetSkillTimerWithChip(userData);
			if (m_StatusObj[0] == null)
			{
				m_StatusObj[0] = new UnityEngine.GameObject("trail_base_icon");
				m_StatusObj[0].transform.parent = parent.transform;
				m_StatusObj[0].transform.localPosition = new UnityEngine.Vector3(85f, 215f, -100f);
			}
			SetupCardIcon(m_StatusObj[0], int.Parse(id), colname);
			// Sums the effects of the pending chips only, indexed as in ADD_PARAM. These sums
			// drive the blinking preview values below.
			int[] addParam = new int[6];
			for (int slotLimit = m_Parent.m_TrailSlot.slotLimit, i = 0; i < slotLimit; i++)
			{
				// && binds tighter than ||. A slot is skipped when it has no user chip or when its
				// state is neither TEMP nor TEMP_LIMIT.
				if (m_Parent.m_TrailSlot.data[i].userChipId == 0 || m_Parent.m_TrailSlot.data[i].slotState != SLOT_STATE.TEMP && m_Parent.m_TrailSlot.data[i].slotState != SLOT_STATE.TEMP_LIMIT)
				{
					continue;
				}
				M_custom_tip chipData = ChipTable.Get(m_Parent.m_TrailSlot.data[i].attachChipId);
				if (chipData == null)
				{
					// A chip id missing from the table is logged and contributes nothing.
					UnityEngine.Debug.Log("Chip is null !!!! ChipId:" + m_Parent.m_TrailSlot.data[i].attachChipId);
					continue;
				}
				addParam[0] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.LIMIT_BREAK);
				addParam[3] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.LIFE);
				addParam[4] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.ATTACK);
				addParam[5] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.SPEED);
				addParam[1] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.SKILL_LEVEL);
				addParam[2] += UserHasChipManager.GetChipValueInt(chipData, UserHasChipManager.ChipUpValue.SKILL_TIMER);
			}
			if (m_StatusObj[1] == null)
			{
				m_StatusObj[1] = MenuSceneBase.InstantiateMenuText();
			}
			MenuText nameText = m_StatusObj[1].GetComponent<MenuText>();
			nameText.transform.parent = parent.transform;
			nameText.transform.localPosition = new UnityEngine.Vector3(150f, 288f, -100f);
			nameText.SetAnchor(UnityEngine.TextAnchor.MiddleLeft);
			nameText.SetText(StringTable.Instance.GetText(trailData.name_text_id));
			nameText.SetColor(UnityEngine.Color.white);
			nameText.SetCharacterSize(10f);
			m_BaseIsLevelMax = false;
			// At or above the max level, the level text turns yellow, the gauge is full and
			// "Next:0" is shown.
			if (int.Parse(m_Parent.m_BaseRoboData.trail_level) >= UserHasTrailKriegerManager.GetMaxLevel(int.Parse(m_Parent.m_BaseRoboData.user_trail_id)))
			{
				m_BaseIsLevelMax = true;
			}
			if (m_StatusObj[2] == null)
			{
				m_StatusObj[2] = MenuSceneBase.InstantiateMenuTextBlink();
			}
			MenuTextBlink levelText = m_StatusObj[2].GetComponent<MenuTextBlink>();
			levelText.transform.parent = parent.transform;
			levelText.transform.localPosition = new UnityEngine.Vector3(268f, 250f, -100f);
			levelText.SetAnchor(UnityEngine.TextAnchor.MiddleLeft);
			levelText.SetAlignment(UnityEngine.TextAlignment.Center);
			levelText.SetText(level + "/" + UserHasTrailKriegerManager.GetMaxLevel(int.Parse(user_trail_id)));
			levelText.SetColor((!m_BaseIsLevelMax) ? UnityEngine.Color.white : UnityEngine.Color.yellow);
			levelText.SetCharacterSize(10f);
			if (addParam[0] != 0)
			{
				// The preview max level is max_level_default plus the pending limit-break amount,
				// not the current max level plus it.
				levelText.SetTextBlink(level + "/" + (int.Parse(trailData.max_level_default) + addParam[0]));
				levelText.SetBlinkEnable(true);
			}
			else
			{
				levelText.SetBlinkEnable(false);
			}
			M_robot_level expTable = RobotLevelTable.Get(m_BaseTrailData.rarity, m_Parent.m_BaseRoboData.trail_level);
			// The range counts both ends. Start 100 and end 199 give a range of 100, so a total of
			// 150 gives current 50, a gauge frame of 50 and "Next:50".
			float expRange = float.Parse(expTable.total_exp_end) + 1f - float.Parse(expTable.total_exp_start);
			float expCurrent = float.Parse(m_Parent.m_BaseRoboData.total_exp) - float.Parse(expTable.total_exp_start);
			MenuSprite expGauge = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			expGauge.name = "ExpGauge";
			expGauge.transform.parent = parent.transform;
			expGauge.transform.localPosition = new UnityEngine.Vector3(0f, 567f, -6f);
			expGauge.SetPlayAtStart(false);
			expGauge.ChangeAnime("ssa/Menu/Trail/assets/gauge_LV_ssa", 1);
			if (m_BaseIsLevelMax)
			{
				expGauge.Stop(100);
			}
			else
			{
				expGauge.Stop((int)(expCurrent / expRange * 100f));
			}
			MenuText nextText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			nextText.transform.parent = parent.transform;
			nextText.transform.localPosition = new UnityEngine.Vector3(350f, 195f, -10f);
			nextText.SetAnchor(UnityEngine.TextAnchor.MiddleRight);
			nextText.SetColor(UnityEngine.Color.white);
			nextText.SetCharacterSize(8f);
			if (m_BaseIsLevelMax)
			{
				nextText.SetText("Next:0");
			}
			else
			{
				nextText.SetText("Next:" + (expRange - expCurrent).ToString());
			}
			if (m_StatusObj[4] == null)
			{
				m_StatusObj[4] = MenuSceneBase.InstantiateMenuTextBlink();
			}
			if (m_StatusObj[5] == null)
			{
				m_StatusObj[5] = MenuSceneBase.InstantiateMenuTextBlink();
			}
			MenuTextBlink skillText = m_StatusObj[4].GetComponent<MenuTextBlink>();
			skillText.transform.parent = parent.transform;
			skillText.transform.localPosition = new UnityEngine.Vector3(240f, 150f, -100f);
			skillText.SetAnchor(UnityEngine.TextAnchor.MiddleLeft);
			skillText.SetColor(UnityEngine.Color.white);
			skillText.SetCharacterSize(10f);
			MenuTextBlink timerText = m_StatusObj[5].GetComponent<MenuTextBlink>();
			timerText.transform.parent = parent.transform;
			timerText.transform.localPosition = new UnityEngine.Vector3(300f, 116f, -10f);
			timerText.SetAnchor(UnityEngine.TextAnchor.MiddleCenter);
			timerText.SetAlignment(UnityEngine.TextAlignment.Center);
			timerText.SetColor(UnityEngine.Color.white);
			timerText.SetCharacterSize(10f);
			// An empty or "0" skill id shows a fixed no-skill label with an empty timer, and
			// neither blink state is set.
			if (trailData.skill_id == string.Empty || trailData.skill_id == "0")
			{
				skillText.SetText("スキルなし");
				timerText.SetText(string.Empty);
			}
			else
			{
				M_skill skillData = TrailSkillTable.Get(trailData.skill_id);
				string skillName = StringTable.Instance.GetText(skillData.name_text_id);
				skillText.SetText(skillName + "Lv." + userData.skill_level);
				timerText.SetText(TrailSkillTable.GetSkillTimerName(UserHasTrailKriegerManager.GetSkillTimerWithChip(m_Parent.m_BaseRoboData).ToString()));
				if (addParam[1] != 0)
				{
					// The blink text matches the normal text, so only the blinking itself signals
					// a pending skill change.
					skillText.SetTextBlink(skillName + "Lv." + userData.skill_level);
					skillText.SetBlinkEnable(true);
				}
				else
				{
					skillText.SetBlinkEnable(false);
				}
				if (addParam[2] != 0)
				{
					// The blinking timer adds the pending timer change to the current
					// chip-adjusted timer.
					timerText.SetTextBlink(TrailSkillTable.GetSkillTimerName((UserHasTrailKriegerManager.GetSkillTimerWithChip(m_Parent.m_BaseRoboData) + addParam[2]).ToString()));
					timerText.SetBlinkEnable(true);
				}
				else
				{
					timerText.SetBlinkEnable(false);
				}
			}
			// Each stat row is the level-table base plus the equipped chips' bonus. The rows sit
			// at y 252, 218 and 184, and the pending chip bonus is shown as blink text.
			string[] baseParams = new string[3] { paramData.vitality, paramData.attack, paramData.mobility };
			for (int j = 0; j < 3; j++)
			{
				if (m_StatusObj[6 + j] == null)
				{
					m_StatusObj[6 + j] = MenuSceneBase.InstantiateMenuTextBlink();
				}
				MenuTextBlink paramText = m_StatusObj[6 + j].GetComponent<MenuTextBlink>();
				UserHasChipManager.ChipUpValue chipUpValue = ((j == 0) ? UserHasChipManager.ChipUpValue.LIFE : ((j == 1) ? UserHasChipManager.ChipUpValue.ATTACK : UserHasChipManager.ChipUpValue.SPEED));
				int paramValue = int.Parse(baseParams[j]);
				paramValue += (int)UserHasTrailKriegerManager.GetChipUpValue(m_Parent.m_BaseRoboData, chipUpValue);
				string paramString = paramValue.ToString();
				paramText.transform.parent = parent.transform;
				paramText.transform.localPosition = new UnityEngine.Vector3(520f, 252 - 34 * j, -100f);
				paramText.SetAnchor(UnityEngine.TextAnchor.MiddleCenter);
				paramText.SetAlignment(UnityEngine.TextAlignment.Center);
				paramText.SetText(paramString);
				paramText.SetColor(UnityEngine.Color.white);
				paramText.SetCharacterSize(10f);
				int addValue = addParam[3 + j];
				if (addValue != 0)
				{
					paramText.SetTextBlink((int.Parse(paramString) + addValue).ToString());
					paramText.SetBlinkEnable(true);
				}
				else
				{
					paramText.SetBlinkEnable(false);
				}
			}
		}

		/// <summary>
		/// Rebuilds the slot grid from scratch. The old icons' collisions are removed before
		/// Destroy because Unity destroys objects only later in the frame, so they could otherwise
		/// still be touched.
		/// </summary>
		private void CreateSozaiData()
		{
			if (m_SozaiData != null)
			{
				MenuPlane[] planes = m_SozaiData.GetComponentsInChildren<MenuPlane>();
				for (int i = 0; i < planes.Length; i++)
				{
					planes[i].RemoveCollision();
				}
				MenuSprite[] sprites = m_SozaiData.GetComponentsInChildren<MenuSprite>();
				for (int j = 0; j < sprites.Length; j++)
				{
					sprites[j].RemoveCollision();
				}
				UnityEngine.Object.Destroy(m_SozaiData);
				m_SozaiData = null;
			}
			m_SozaiData = new UnityEngine.GameObject("_SozaiData");
			m_SozaiData.transform.parent = m_SozaiChip.transform;
			m_SozaiData.transform.localPosition = new UnityEngine.Vector3(0f, 0f);
			// m_SozaiNum is recounted by CreateSozaiChip for each pending slot.
			m_SozaiNum = 0;
			m_EquipNum = 0;
			int slotLimit = m_Parent.m_TrailSlot.slotLimit;
			UnityEngine.Vector3 ofs = new UnityEngine.Vector3(0f, 14f, 0f);
			for (int k = 0; k < slotLimit; k++)
			{
				CreateSozaiChip(k, ofs, enable_has_num: true);
			}
			// The cost is copied from the parent; ErrorCheck compares the player's money against
			// this copy.
			m_UseMoney = m_Parent.m_UseMoney;
			MenuText moneyText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			moneyText.name = "Money";
			moneyText.transform.parent = m_SozaiData.transform;
			moneyText.transform.localPosition = new UnityEngine.Vector3(185f, -294f, -1f);
			moneyText.SetAnchor(UnityEngine.TextAnchor.MiddleCenter);
			moneyText.SetText(UtilityFunc.ToStringSeparate(m_UseMoney));
		}

		/// <summary>
		/// Draws one slot's icon based on its state. TEMP and TEMP_LIMIT both count toward
		/// m_SozaiNum. Each collision name is COL_SOZAIROBO plus the slot index, which
		/// TouchEndedProc_Main parses back into an index.
		/// </summary>
		private void CreateSozaiChip(int i, UnityEngine.Vector3 ofs, bool enable_has_num)
		{
			UnityEngine.GameObject iconObj = null;
			SLOT_STATE slotState = m_Parent.m_TrailSlot.data[i].slotState;
			UnityEngine.Vector3 localPosition = GetSozaiPos(i) + ofs;
			switch (slotState)
			{
			case SLOT_STATE.NONE:
				iconObj = new UnityEngine.GameObject("Blank_" + i);
				iconObj.transform.parent = m_SozaiData.transform;
				iconObj.transform.localPosition = localPosition;
				SetupBlankIcon(iconObj, COL_SOZAIROBO + i);
				break;
			case SLOT_STATE.EQUIPED:
			{
				iconObj = new UnityEngine.GameObject("EquipedChip_" + i);
				iconObj.transform.parent = m_SozaiData.transform;
				iconObj.transform.localPosition = localPosition;
				SetupChipIcon(iconObj, m_Parent.m_TrailSlot.data[i].attachChipId, COL_SOZAIROBO + i);
				UnityEngine.GameObject frameObj = new UnityEngine.GameObject("EquipedFrame_" + i);
				frameObj.transform.parent = iconObj.transform;
				// The equipped frame's z of -10 puts it in front of the chip icon.
				frameObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -10f);
				SetupEquipedIcon(frameObj);
				break;
			}
			case SLOT_STATE.TEMP:
				iconObj = new UnityEngine.GameObject("SozaiChip_" + i);
				iconObj.transform.parent = m_SozaiData.transform;
				iconObj.transform.localPosition = localPosition;
				SetupChipIcon(iconObj, m_Parent.m_TrailSlot.data[i].attachChipId, COL_SOZAIROBO + i);
				m_SozaiNum++;
				break;
			case SLOT_STATE.TEMP_LIMIT:
				iconObj = new UnityEngine.GameObject("EquipedChip_" + i);
				iconObj.transform.parent = m_SozaiData.transform;
				iconObj.transform.localPosition = localPosition;
				SetupChipIcon(iconObj, m_Parent.m_TrailSlot.data[i].attachChipId, COL_SOZAIROBO + i);
				m_SozaiNum++;
				break;
			default:
				// An unknown slot state is logged and drawn as a blank slot.
				UnityEngine.Debug.Log("CreateSozaiChipData Failed !!!");
				iconObj = new UnityEngine.GameObject("Blank_" + i);
				iconObj.transform.parent = m_SozaiData.transform;
				iconObj.transform.localPosition = localPosition;
				SetupBlankIcon(iconObj, COL_SOZAIROBO + i);
				break;
			}
			// The owned-count label is added only when requested and when the slot actually has a
			// chip id.
			if (!enable_has_num || m_Parent.m_TrailSlot.data[i].attachChipId == 0)
			{
				return;
			}
			MenuText hasNumText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			hasNumText.name = "SozaiChip_txt_" + i;
			hasNumText.transform.parent = iconObj.transform;
			hasNumText.transform.localPosition = new UnityEngine.Vector3(0f, -80f, -1f);
			hasNumText.SetAnchor(UnityEngine.TextAnchor.MiddleCenter);
			int hasNum = UserHasChipManager.GetHasNum(m_Parent.m_TrailSlot.data[i].attachChipId);
			hasNumText.SetCharacterSize(10f);
			hasNumText.SetText(StringTable.Instance.GetText("menu_equip_chip_word_has_num") + hasNum);
		}

		/// <summary>
		/// Lays slots out in rows of three: x is -190, -10 or 170 and y is -40 - 160 × row. For
		/// example, slot 4 sits at (-10, -200).
		/// </summary>
		private UnityEngine.Vector3 GetSozaiPos(int slot_idx, float ofs_z = 0f)
		{
			return new UnityEngine.Vector3((slot_idx % 3 - 1) * 180 + 80 - 90f, slot_idx / 3 * -160 - 40, -100f + ofs_z);
		}

		/// <summary>
		/// Start is disabled on any error, and Clear is disabled when there are no pending chips. A
		/// disabled button is frozen on STATE_WAIT, an enabled one on frame 0.
		/// </summary>
		private void UpdateBtnState()
		{
			if (m_Error)
			{
				m_BtnStart.Stop(STATE_WAIT);
				m_BtnStart.SetCollisionOff(true);
			}
			else
			{
				m_BtnStart.Stop(0);
				m_BtnStart.SetCollisionOff(false);
			}
			if (m_SozaiNum < 1)
			{
				m_BtnClear.Stop(STATE_WAIT);
				m_BtnClear.SetCollisionOff(true);
			}
			else
			{
				m_BtnClear.Stop(0);
				m_BtnClear.SetCollisionOff(false);
			}
		}

		/// <summary>
		/// The money check runs last. With both errors, the fading money message replaces the
		/// no-selection message.
		/// </summary>
		private void ErrorCheck()
		{
			m_Error = false;
			m_Message.SetText(StringTable.Instance.GetText("menu_equip_chip_ok"));
			m_Message.SetColor(UnityEngine.Color.white);
			m_Message.SetFadeEnable(false);
			if (m_SozaiNum < 1)
			{
				m_Message.SetText(StringTable.Instance.GetText("menu_equip_chip_select_error"));
				m_Error = true;
			}
			if (int.Parse(UserStatusManager.Get().money) < m_UseMoney)
			{
				m_Error = true;
				m_Message.SetText(StringTable.Instance.GetText("menu_equip_chip_money_error"));
				m_Message.SetFadeEnable(true);
			}
		}

		/// <summary>
		/// Produces "base → up". An unchanged value that is not flagged stays plain; otherwise it
		/// uses a rich-text colour tag, blue for an increase and red for a decrease. For example,
		/// ("10","12",false,true) gives "10 → &lt;color=#1a66ff&gt;12&lt;/color&gt;".
		/// </summary>
		private string CreateResultText(string baseText, string upText, bool change_color_critical = false, bool up = true)
		{
			string result = baseText;
			result += " → ";
			if (baseText == upText && !change_color_critical)
			{
				result += upText;
			}
			else
			{
				result = ((!up) ? (result + "<color=red>" + upText + "</color>") : (result + "<color=#1a66ff>" + upText + "</color>"));
			}
			return result;
		}

		/// <summary>
		/// Layers a background, the unit image, a rarity and attribute frame, and a raid badge if
		/// the unit has one. Then it wires the main touch handlers to the unit sprite's collision.
		/// </summary>
		private void SetupCardIcon(UnityEngine.GameObject baseObj, int trailId, string colName)
		{
			DrawIcon.CreateIconTrailBG(baseObj);
			MenuSprite icon = DrawIcon.CreateIconTrail(baseObj, trailId);
			M_robot mrobotData = RobotTable.Get(trailId);
			DrawIcon.CreateIconFrameSmallGrade(baseObj, int.Parse(mrobotData.rarity), int.Parse(mrobotData.attr_id));
			T_raid_killer mraidData = RaidAttackerManager.GetMainRaid(trailId);
			if (mraidData != null)
			{
				DrawIcon.CreateIconRaidAttacker(baseObj, false, int.Parse(mraidData.boss_category_id));
			}
			icon.CreateCollision(colName);
			icon.m_TouchBeganProc = TouchBeganProc_Main;
			icon.m_TouchEndedProc = TouchEndedProc_Main;
		}

		/// <summary>
		/// Builds a chip slot icon with a rarity frame and hooks it to the main touch handlers,
		/// like the unit icon.
		/// </summary>
		private void SetupChipIcon(UnityEngine.GameObject baseObj, int chip_id, string colName)
		{
			DrawIcon.CreateIconTrailBG(baseObj);
			MenuSprite icon = DrawIcon.CreateIconChip(baseObj, chip_id);
			M_custom_tip chipData = ChipTable.Get(chip_id);
			DrawIcon.CreateIconFrameNonArmy(baseObj, int.Parse(chipData.rarity));
			icon.CreateCollision(colName);
			icon.m_TouchBeganProc = TouchBeganProc_Main;
			icon.m_TouchEndedProc = TouchEndedProc_Main;
		}

		private void SetupBlankIcon(UnityEngine.GameObject obj, string colName)
		{
			MenuSprite icon = DrawIcon.CreateIconBlank(obj);
			icon.CreateCollision(colName);
			icon.m_TouchBeganProc = TouchBeganProc_Main;
			icon.m_TouchEndedProc = TouchEndedProc_Main;
		}

		private void SetupEquipedIcon(UnityEngine.GameObject obj)
		{
			DrawIcon.CreateIconEquip(obj);
		}

		/// <summary>
		/// A small integer state machine. IsStateInit returns true once per state entry.
		/// SetStateNext with a wait switches at once to wait_state and moves to next after that
		/// many UpdateWait calls; for example, (5, 3, 9) holds state 9 for three calls. Only Init
		/// and SetStateNext reset the init flag, so a check made during the wait state uses it up.
		/// </summary>
		private class SubStateControll
		{
			private int m_State;

			private int m_StateNext;

			private bool m_InitAlready;

			private int m_ChangeWait;

			public SubStateControll()
			{
			}

			public void Init(int state = 1)
			{
				m_State = state;
				m_StateNext = m_State;
				m_InitAlready = false;
				m_ChangeWait = 0;
			}

			public int GetState()
			{
				return m_State;
			}

			public bool IsStateInit()
			{
				if (!m_InitAlready)
				{
					m_InitAlready = true;
					return true;
				}
				return false;
			}

			public void SetStateNext(int next, int wait = 0, int wait_state = 0)
			{
				UnityEngine.Debug.Log("SetStateNext:" + next);
				m_InitAlready = false;
				if (wait == 0)
				{
					m_State = next;
				}
				else
				{
					m_ChangeWait = wait;
					m_State = wait_state;
					m_StateNext = next;
				}
			}

			public void UpdateWait()
			{
				m_ChangeWait--;
				if (m_ChangeWait <= 0)
				{
					m_State = m_StateNext;
				}
			}
		}

		/// <summary>
		/// Names the indices of the addParam array in CreateBaseRoboData. MAX is the count, 6,
		/// which matches that array's size.
		/// </summary>
		private enum ADD_PARAM
		{
			MAX_LEVEL,
			SKILL,
			TIMER,
			LIFE,
			ATTACK,
			SPEED,
			MAX
		}
	}
}
