/*
 * Runs the raid report list screen as a phase machine driven by Update. It fetches the report list
 * from the server, shows it in a pooled scrolling list, and lets the player open one report,
 * delete all reports or claim all rewards. Opening a report sends a receive request when the
 * report is marked new and a plain get otherwise, then shows the text in a ReportBody scroll view.
 * If the response carried rewards, they are shown one type group at a time through a BonusDialog
 * before the body becomes interactive. Touch and server callbacks mostly record m_ReportViewIdx or
 * m_NextPhase and call SetPhase, and each phase does its one-time setup under IsInitPhase.
 * m_ReportDataList is re-parsed from each successful response that carries JSON, so the list
 * rebuilt afterwards follows the server's data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LitJson;
using UnityEngine;

internal class MenuStateRaid_ReportList : MenuStateBase
{
	/// <summary>
	/// Phases are switched by integer, for example SetPhase(4) is UPDATE and SetPhase(11) is
	/// REPORT_VIEW. Reordering or inserting members silently retargets every numeric SetPhase and
	/// GetPhase comparison in this class.
	/// </summary>
	private enum PHASE
	{
		/// <summary>
		/// Phase 0, entered from Init and used as the retry target when the list request fails.
		/// </summary>
		CONNECT_GET_LIST,
		ZERO_REPORT,
		IN,
		INIT_LIST,
		UPDATE,
		UPDATE_OUT,
		CONNECT_GET_REPORT,
		CONNECT_RECEIVE_REPORT,
		REPORT_VIEW_START,
		BONUS_VIEW,
		BONUS_VIEW_END,
		REPORT_VIEW,
		REPORT_VIEW_END,
		DELETE_CONFIRM,
		CONNECT_READ_DELETE,
		DELETE_RESULT,
		CONNECT_GET_ALL_BONUS,
		/// <summary>
		/// Update has no case for this phase, so the state idles here until a message dialog
		/// callback picks the next phase.
		/// </summary>
		ERROR,
		OUT,
		EXIT
	}

	/// <summary>
	/// Visual parts of one list row. A fixed pool of these is reused for different data indexes as
	/// the list scrolls (see GetChangeDataIdxToObjIdx).
	/// </summary>
	private class ViewReport
	{
		public enum SPRITE
		{
			REPORT_ICON,
			NUM
		}

		public enum TEXT
		{
			TITLE,
			GET_TIME_STR,
			GET_TIME_DAY,
			GET_TIME_TIME,
			NUM
		}

		public const string COL_NAME = "ScrBnsCol";

		/// <summary>
		/// Kept across Clear so the pooled row can be reused. Its own MenuSprite component becomes
		/// the New badge in ReportViewSet.
		/// </summary>
		public GameObject m_RootObj;

		public MenuSprite m_NewSprite;

		public MenuSprite m_BaseSprite;

		public MenuSprite m_BtnSprite;

		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;

		public Dictionary<TEXT, MenuText> m_CmnText;

		/// <summary>
		/// Releases a pooled row's per-report parts while keeping m_RootObj. The icon sprite and
		/// the four texts are parented under m_BaseSprite, so destroying the base sprite removes
		/// them too, and the dictionaries only need to be dropped.
		/// </summary>
		public void Clear()
		{
			if (m_BaseSprite != null)
			{
				UnityEngine.Object.Destroy(m_BaseSprite.gameObject);
				m_BaseSprite = null;
			}
			if (m_NewSprite != null)
			{
				// The New badge lives on the kept root object, so it is only hidden here and not
				// destroyed.
				m_NewSprite.SetRenderEnable(enable: false);
			}
			if (m_BtnSprite != null)
			{
				UnityEngine.Object.Destroy(m_BtnSprite.gameObject);
				m_BtnSprite = null;
			}
			if (m_CmnSprite != null)
			{
				m_CmnSprite.Clear();
				m_CmnSprite = null;
			}
			if (m_CmnText != null)
			{
				m_CmnText.Clear();
				m_CmnText = null;
			}
		}
	}

	/// <summary>
	/// Modal reward popup for one group of items. The parent creates it in BONUS_VIEW, calls Update
	/// every frame until it returns true, then calls Destroy. A new instance is created for each
	/// group.
	/// </summary>
	private class BonusDialog
	{
		/// <summary>
		/// Values index m_Sprite and RES_PATH alike: 0 window, 1 animated heading, 2 line, 3 OK
		/// button.
		/// </summary>
		private enum SPRITE
		{
			WINDOW,
			FONT,
			LINE,
			OK,
			NUM
		}

		/// <summary>
		/// Popup steps. NEW_CHECK and DETAIL_CLOSE both wait 20 frames, WAIT polls the icons for an
		/// open detail view, and OUT and END run the closing animation.
		/// </summary>
		private enum STEP
		{
			IN,
			NEW_CHECK,
			WAIT,
			DETAIL,
			DETAIL_DIALOG,
			DETAIL_CLOSE,
			OUT,
			END
		}

		/// <summary>
		/// Name of the screen-wide touch rect that lets a tap skip the opening animation. It is
		/// created in the constructor and removed in Destroy.
		/// </summary>
		private const string COL_SKIP_AREA = "BnsSkp";

		private const int MOVE_X = 120;

		private const int CLOSE_FRAME = 20;

		private readonly ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[4]
		{
			"ssa/Dialog/assets/dialog_win_M_ssa",
			"ssa/Menu/Result/assets/btl_result_1st_font_raid2_ssa",
			"ssa/Dialog/assets/BTL_result_1st_line_ssa",
			"ssa/Dialog/assets/cmn_button_ok_ssa"
		});

		private MenuStateRaid_ReportList m_Parent;

		private GameObject m_Root;

		private GameObject m_DialogRoot;

		private MenuSprite[] m_Sprite;

		private List<MenuCharacter> m_IconList;

		private List<bool> m_NewList;

		private MenuText m_Text;

		private MenuText m_SubText;

		private MenuText m_PartsText;

		private MenuText m_Num;

		private STEP m_State;

		private ColorPlate m_Back;

		private STEP m_DetailState;

		private int m_Frame;

		/// <summary>
		/// Cursor over m_IconList that NEW_CHECK uses to pick the icon whose detail view is
		/// started.
		/// </summary>
		private int m_NewIndex;

		/// <summary>
		/// Both OK-button touch handlers ignore input while this is true.
		/// </summary>
		private bool m_NewViewMode;

		/// <summary>
		/// Makes sure the icon scale-in tween and its sound start only once during the IN step.
		/// </summary>
		private bool m_IconIn;

		/// <summary>
		/// Type of the first reward entry. Type 9 makes the IN step refresh the status menu once
		/// the heading animation ends.
		/// </summary>
		private int m_IconType;

		private int m_ItemNum;

		/// <summary>
		/// Precondition: info must hold at least one entry, because the text setup reads info[0].
		/// The parent only constructs a popup for a non-empty group. The root sits at z -600 under
		/// the given root and starts sliding in from the right at the end of the constructor.
		/// </summary>
		public BonusDialog(MenuStateRaid_ReportList parent, GameObject root, List<ResponseItemDataParse.ItemInfo> info)
		{
			m_Parent = parent;
			m_Frame = 0;
			m_Root = new GameObject(GetType().Name + "_Root");
			m_Root.transform.parent = root.transform;
			m_Root.transform.localPosition = new Vector3(0f, 0f, -600f);
			m_DialogRoot = new GameObject("Dialog_Root");
			m_DialogRoot.transform.parent = m_Root.transform;
			m_DialogRoot.transform.localPosition = Vector3.zero;
			m_Sprite = new MenuSprite[4];
			for (int i = 0; i < 4; i++)
			{
				// All four sprites share the dialog root, so scaling m_DialogRoot in WAIT shrinks
				// the whole popup together.
				m_Sprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite[i].ChangeAnime(RES_PATH[i], 0);
				m_Sprite[i].transform.parent = m_DialogRoot.transform;
			}
			m_Sprite[0].transform.localPosition = new Vector3(0f, 0f, 0f);
			m_Sprite[1].transform.localPosition = new Vector3(0f, 0f, -1f);
			// Holds the heading at frame 0 so the IN step can detect frame 0 and start the full
			// 0-40 playback itself.
			m_Sprite[1].Play(0, 0, false);
			m_Sprite[2].transform.localPosition = new Vector3(0f, 0f, -1f);
			// The OK button is the only input that closes the popup. Its handlers run only in the
			// WAIT step.
			m_Sprite[3].CreateCollision(m_DialogRoot.name + "_Decide");
			m_Sprite[3].m_TouchBeganProc = StartTouchBeganProc;
			m_Sprite[3].m_TouchEndedProc = DecideStartTouchEndedProc;
			m_Sprite[3].transform.localPosition = new Vector3(0f, -150f, 0f);
			m_Sprite[3].transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			m_Sprite[3].Play(0, 9);
			int startX = 0;
			if (info.Count % 2 == 0)
			{
				// This centres icons spaced 120 apart. Odd counts use -120*(n/2), so 3 icons sit
				// at -120, 0 and 120. Even counts use -120*(n/2)+60, so 2 icons sit at -60 and 60,
				// and 4 icons give -180, -60, 60, 180.
				startX = (int)Math.Floor((double)(info.Count / 2)) * -120 + 60;
			}
			else
			{
				startX = (int)Math.Floor((double)(info.Count / 2)) * -120;
			}
			// Vertical lift applied to icon positions. Types 2 and 4 set it to 10 units up.
			Vector3 iconOffset = Vector3.zero;
			m_NewIndex = 0;
			m_NewList = new List<bool>();
			m_IconList = new List<MenuCharacter>();
			for (int j = 0; j < info.Count; j++)
			{
				// One MenuCharacter per entry. The type decides which init call builds its look. A
				// type with no case leaves the character uninitialised, but it is still positioned
				// and counted.
				MenuCharacter menuCharacter = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				switch (info[j].type)
				{
				case 1:
					menuCharacter.InitPilot(info[j].id, info[j].rarity, j, true);
					break;
				case 2:
					menuCharacter.InitTrailPlan_DetailTrail(info[j].id, j, true);
					iconOffset = new Vector3(0f, 10f, 0f);
					break;
				case 3:
					menuCharacter.InitTrailKrieger(info[j].id, j, true);
					break;
				case 4:
					menuCharacter.InitTrailKriegerParts(info[j].id, j, true);
					iconOffset = new Vector3(0f, 10f, 0f);
					break;
				case 5:
					menuCharacter.InitCustomChip(info[j].id, j, true);
					break;
				case 6:
					menuCharacter.InitDogTag(info[j].id, j, true);
					break;
				case 9:
					menuCharacter.InitResultItem(info[j].type, info[j].id, info[j].rarity);
					// Type 9 icons get a quantity label near their lower left corner. Only the
					// label created last stays referenced by m_Num.
					m_Num = MenuSceneBase.InstantiateMenuText(menuCharacter.gameObject).GetComponent<MenuText>();
					m_Num.transform.localPosition = new Vector3(-43f, -40f, -2f);
					m_Num.SetAnchor(TextAnchor.MiddleLeft);
					m_Num.ChangeFont("font/Custom/font_typeC");
					m_Num.SetCharacterSize(9f);
					m_Num.SetNumber(info[j].num, escapeComma: false);
					break;
				case 7:
				case 8:
				case 13:
				case 14:
				case 999:
					menuCharacter.InitResultItem(info[j].type, info[j].id, info[j].rarity, "GetItemCol" + j);
					break;
				// Type 15 creates no icon look. Instead it adds a hidden score line that is filled
				// in by the text switch below and shown once the heading finishes.
				case 15:
					m_SubText = MenuSceneBase.InstantiateMenuText(m_DialogRoot).GetComponent<MenuText>();
					m_SubText.transform.localPosition = new Vector3(0f, -52f, -1f);
					m_SubText.SetAnchor(TextAnchor.MiddleCenter);
					m_SubText.SetAlignment(TextAlignment.Center);
					m_SubText.SetRenderEnable(enable: false);
					break;
				case 10:
					menuCharacter.InitResultItem(info[j].type, info[j].id, info[j].rarity);
					break;
				}
				menuCharacter.transform.parent = m_DialogRoot.transform;
				// Example with 3 icons: startX is -120, so j = 0, 1 and 2 land at x -120, 0 and
				// 120, plus any iconOffset.
				menuCharacter.transform.localPosition = new Vector3(startX + 120f * j + iconOffset.x, iconOffset.y, -1f);
				// Icons start at zero scale and the IN step tweens them to 1 when the heading
				// reaches frame 26.
				menuCharacter.transform.localScale = new Vector3(0f, 0f, 1f);
				menuCharacter.SetDetailDialogParentObj(m_Root);
				// A level of 0 or below is passed as 1.
				menuCharacter.SetDetail(m_Parent.m_ParentScene, root, true, -1, (info[j].level > 0) ? info[j].level : 1, info[j].slot);
				// Detail stays off until NEW_CHECK turns it on, so icons can't open detail views
				// while the popup animates in.
				menuCharacter.Detail = false;
				m_NewList.Add(info[j].new_get);
				m_IconList.Add(menuCharacter);
			}
			m_Text = MenuSceneBase.InstantiateMenuText(m_DialogRoot).GetComponent<MenuText>();
			m_Text.transform.localPosition = new Vector3(0f, -85f, -1f);
			// The total quantity across the group drives both the generic names and the number
			// shown in the message.
			int totalNum = 0;
			for (int k = 0; k < info.Count; k++)
			{
				totalNum += info[k].num;
			}
			// The name and the type-specific text all come from the first entry, so a group is
			// treated as a single item type.
			string itemName = GameData.GetItemName(info[0].type, info[0].id);
			string numText = string.Empty;
			string unitText = string.Empty;
			m_IconType = info[0].type;
			switch (info[0].type)
			{
			case 1:
				// With more than one unit the specific name is replaced by a generic one. For
				// example, two pilots show the generic pilot name instead of the first pilot's
				// name.
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("pilot_generic");
				}
				break;
			case 3:
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("robo_generic");
				}
				break;
			case 2:
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("menu_detail_plan");
					break;
				}
				// A single plan moves the main message down to y -97 and adds a hidden label above
				// it at y -70.
				m_Text.transform.localPosition = new Vector3(0f, -97f, -1f);
				m_PartsText = MenuSceneBase.InstantiateMenuText(m_DialogRoot).GetComponent<MenuText>();
				m_PartsText.SetText(StringTable.Instance.GetText("menu_detail_plan"));
				m_PartsText.transform.localPosition = new Vector3(0f, -70f, -1f);
				m_PartsText.SetAnchor(TextAnchor.MiddleCenter);
				m_PartsText.SetRenderEnable(enable: false);
				break;
			case 4:
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("parts_generic");
				}
				else
				{
					// A single part works the same way as a single plan, but the extra label shows
					// the part's category read from RobotPartsTable.
					m_Text.transform.localPosition = new Vector3(0f, -97f, -1f);
					M_robot_parts m_robot_parts = RobotPartsTable.Get(info[0].id);
					m_PartsText = MenuSceneBase.InstantiateMenuText(m_DialogRoot).GetComponent<MenuText>();
					m_PartsText.SetText(RobotPartsTable.GetPartsCategoryName(m_robot_parts));
					m_PartsText.transform.localPosition = new Vector3(0f, -70f, -1f);
					m_PartsText.SetAnchor(TextAnchor.MiddleCenter);
					m_PartsText.SetRenderEnable(enable: false);
				}
				break;
			case 5:
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("chip_generic");
				}
				break;
			case 7:
			case 14:
				numText = totalNum.ToString();
				unitText = "枚";
				break;
			case 6:
				if (totalNum > 1)
				{
					itemName = StringTable.Instance.GetText("evol_generic");
					numText = totalNum.ToString();
					unitText = "個";
				}
				break;
			case 8:
			case 9:
			case 13:
			case 999:
				m_ItemNum = totalNum;
				numText = totalNum.ToString();
				unitText = "個";
				break;
			case 15:
				numText = totalNum.ToString();
				unitText = string.Empty;
				m_Text.transform.localPosition = new Vector3(0f, 10f, -1f);
				// Shows the score before and after this reward. Example: current score 500 and
				// total 120 give "380 → 500", with the new value coloured.
				m_SubText.SetText("所持スコア\n" + (RaidStatusManager.Player.m_RaidScore - totalNum) + " → <color=#ffef10>" + RaidStatusManager.Player.m_RaidScore + "</color>");
				break;
			case 10:
				numText = totalNum.ToString();
				unitText = string.Empty;
				break;
			}
			// The message is built from a string-table format with the name, number and unit. It
			// stays hidden until the heading animation reaches frame 40.
			m_Text.SetText(StringTable.Instance.GetFormat("menu_result_first_mess", itemName, numText, unitText));
			m_Text.SetAlignment(TextAlignment.Center);
			m_Text.SetAnchor(TextAnchor.MiddleCenter);
			m_Text.SetRenderEnable(enable: false);
			// Full-screen dimming plate (639 by 1136) at z -599, next to the dialog root's -600.
			// It starts fully transparent and SetBlackBack tweens it to half alpha over 0.2 s.
			Rect rect = new Rect(0f, 0f, 639f, 1136f);
			m_Back = ColorPlate.Create(root, "ColorPlate");
			m_Back.SetPosition(new Vector3(rect.x, rect.y, -599f));
			m_Back.SetSize(rect.width, rect.height);
			m_Back.SetColor(new Color(0f, 0f, 0f, 0f));
			m_Back.SetVisible(visible: true);
			SetBlackBack(visible: true);
			// The skip area is a 600 by 400 rect at the default position. The IN step reads its
			// touch state by name.
			TouchCollisionManager.Instance.CreateCollisionRect("BnsSkp", default(Vector2), new Vector2(600f, 400f));
			m_Parent.ListItemIn(m_Root, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, false, 0.1f);
			m_State = STEP.IN;
		}

		/// <summary>
		/// Tears down the popup's objects and the named skip rect. The skip rect is removed here
		/// because the next popup registers one with the same name.
		/// </summary>
		public void Destroy()
		{
			m_Back.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(m_Back.gameObject);
			m_Back = null;
			UnityEngine.Object.Destroy(m_Root);
			m_Root = null;
			TouchCollisionManager.Instance.Remove("BnsSkp");
		}

		/// <summary>
		/// Advances the popup by one frame. It returns true only in END once the parent's fade has
		/// finished, which tells the parent to call Destroy.
		/// </summary>
		public bool Update()
		{
			bool result = false;
			switch (m_State)
			{
			case STEP.IN:
				// Nothing advances while the parent's slide-in is still running.
				if (!m_Parent.IsFade())
				{
					float frame = m_Sprite[1].GetFrame();
					if (frame == 0f)
					{
						// Frame 0 means the held first frame, so the full 0-40 heading animation
						// is started here.
						m_Sprite[1].Play(0, 40);
					}
					else if (frame >= 26f && !m_IconIn)
					{
						// Example: if the player taps skip before frame 26, the heading jumps to
						// 40. The next frame still lands here because m_IconIn is false, so the
						// sound plays and a tween to the already-set scale of 1 runs once.
						m_IconIn = true;
						SoundPlayer.PlaySE(Sound.SE.SE010_BTL_ITEM);
						for (int i = 0; i < m_IconList.Count; i++)
						{
							iTween.ScaleTo(m_IconList[i].gameObject, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f, "delay", 0.1f));
						}
					}
					else if (frame > 0f && frame < 40f)
					{
						// A tap on the skip area during the animation removes running scale
						// tweens, snaps the icons to full size and stops the heading at frame 40.
						if (TouchCollisionManager.Instance.GetCollisionState("BnsSkp") == TouchScreen.TouchState.Began)
						{
							for (int j = 0; j < m_IconList.Count; j++)
							{
								iTween tween = m_IconList[j].gameObject.GetComponent<iTween>();
								if (tween != null)
								{
									UnityEngine.Object.Destroy(tween);
								}
								m_IconList[j].gameObject.transform.localScale = Vector3.one;
								m_Sprite[1].Stop(40);
							}
						}
					}
					else if (frame >= 40f)
					{
						// A type-9 reward changes what the status menu displays, so it is
						// refreshed once here.
						if (m_IconType == 9)
						{
							SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible();
						}
						m_Text.SetRenderEnable(enable: true);
						if (m_SubText != null)
						{
							m_SubText.SetRenderEnable(enable: true);
						}
						if (m_PartsText != null)
						{
							m_PartsText.SetRenderEnable(enable: true);
						}
						for (int k = 0; k < m_IconList.Count; k++)
						{
							// m_NewList is filled in the same order as m_IconList, so index k
							// matches between the two.
							if (m_NewList[k])
							{
								m_IconList[k].SetNew();
							}
						}
						m_Frame = 0;
						m_State = STEP.NEW_CHECK;
					}
				}
				break;
			// Waits 20 frames, then either starts the next icon's detail view or shows the OK
			// button and enables the detail view on each icon, and moves to WAIT.
			case STEP.NEW_CHECK:
				m_Frame++;
				if (m_Frame > 20)
				{
					m_Frame = 0;
					m_NewViewMode = false;
					for (int l = m_NewIndex; l < m_IconList.Count; l++)
					{
						m_NewIndex = l;
					}
					if (m_NewViewMode && m_NewIndex < m_IconList.Count)
					{
						m_Sprite[3].Play(20, 29);
						m_IconList[m_NewIndex].StartDetailView();
						m_NewIndex++;
					}
					else
					{
						m_Sprite[3].Play(0, 9);
						// From here on, tapping an icon can open its detail view, which WAIT
						// detects through IsDetailView.
						for (int m = 0; m < m_IconList.Count; m++)
						{
							m_IconList[m].Detail = true;
						}
					}
					m_State = STEP.WAIT;
				}
				break;
			// Polls the icons for an open detail view. A full detail view hides the popup's own
			// sprites, texts and dimming, and a detail dialog shrinks the popup to zero scale.
			case STEP.WAIT:
			{
				STEP nextStep = IsDetailView();
				if (nextStep != STEP.WAIT)
				{
					if (nextStep == STEP.DETAIL)
					{
						for (int spriteIdx = 0; spriteIdx < 4; spriteIdx++)
						{
							m_Sprite[spriteIdx].SetRenderEnable(enable: false);
						}
						if (m_PartsText != null)
						{
							m_PartsText.SetRenderEnable(enable: false);
						}
						m_Text.SetRenderEnable(enable: false);
						m_Back.SetVisible(visible: false);
					}
					else if (nextStep == STEP.DETAIL_DIALOG)
					{
						iTween.ScaleTo(m_DialogRoot, iTween.Hash("x", 0f, "y", 0f, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.1f, "delay", 0f));
					}
					m_State = nextStep;
				}
				break;
			}
			// Once no icon's view is open, restores everything the WAIT step hid and waits out
			// DETAIL_CLOSE.
			case STEP.DETAIL:
			{
				STEP nextStep = IsDetailView();
				if (nextStep == STEP.WAIT)
				{
					for (int spriteIdx = 0; spriteIdx < 4; spriteIdx++)
					{
						m_Sprite[spriteIdx].SetRenderEnable(enable: true);
					}
					if (m_PartsText != null)
					{
						m_PartsText.SetRenderEnable(enable: true);
					}
					m_Text.SetRenderEnable(enable: true);
					m_Back.SetVisible(visible: true);
					m_State = STEP.DETAIL_CLOSE;
				}
				break;
			}
			// Once the icon's detail dialog closes, the popup scales back to full size over 0.1 s.
			case STEP.DETAIL_DIALOG:
			{
				STEP nextStep = IsDetailView();
				if (nextStep == STEP.WAIT)
				{
					m_State = STEP.DETAIL_CLOSE;
					iTween.ScaleTo(m_DialogRoot, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "easeType", "easeOutExpo", "loopType", "none", "time", 0.1f, "delay", 0f));
				}
				break;
			}
			// After 20 frames it goes to NEW_CHECK, which waits another 20, so input returns about
			// 40 frames after a detail view closes.
			case STEP.DETAIL_CLOSE:
				m_Frame++;
				if (m_Frame > 20)
				{
					m_Frame = 0;
					m_State = STEP.NEW_CHECK;
				}
				break;
			// Waits for the closing heading frames 50-59 started by the OK button. Then it fades
			// the dimming out and slides the root out to the left.
			case STEP.OUT:
				if (!m_Sprite[1].IsAnimPlaying())
				{
					iTween.FadeTo(m_Back.gameObject, iTween.Hash("alpha", 0f, "time", 0.2f));
					m_Parent.ListItemOut(m_Root, 0, MenuStateBase.DIR.LEFT, 0.013f, false, false, false, 0.1f);
					m_State = STEP.END;
				}
				break;
			case STEP.END:
				if (!m_Parent.IsFade())
				{
					result = true;
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// The first icon with an open detail view or detail dialog decides the result. While one
		/// is open, every other icon is hidden; when none are open, all icons are shown again.
		/// </summary>
		private STEP IsDetailView()
		{
			STEP result = STEP.WAIT;
			for (int i = 0; i < m_IconList.Count; i++)
			{
				if (m_IconList[i].IsDetailView(false))
				{
					result = STEP.DETAIL;
					break;
				}
				if (m_IconList[i].IsDetailDialogView())
				{
					result = STEP.DETAIL_DIALOG;
					break;
				}
			}
			if (result != STEP.WAIT)
			{
				for (int j = 0; j < m_IconList.Count; j++)
				{
					if (!m_IconList[j].IsDetailView(false) && !m_IconList[j].IsDetailDialogView())
					{
						m_IconList[j].SetRenderEnable(false);
					}
				}
			}
			else
			{
				for (int k = 0; k < m_IconList.Count; k++)
				{
					m_IconList[k].SetRenderEnable(true);
				}
			}
			return result;
		}

		/// <summary>
		/// Shows the pressed frames 10-13 on the OK button, but only while waiting for input.
		/// </summary>
		private void StartTouchBeganProc(MenuSpriteBase sprite)
		{
			if (!m_NewViewMode && m_State == STEP.WAIT)
			{
				MenuSprite menuSprite = (MenuSprite)sprite;
				menuSprite.Play(10, 13);
			}
		}

		private void DecideStartTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if (!m_NewViewMode && m_State == STEP.WAIT)
			{
				MenuSprite menuSprite = (MenuSprite)sprite;
				menuSprite.Play(13, 19);
				// Only a touch that ends as Ended closes the popup. Other end states just play the
				// release frames 13-19.
				if (state == TouchScreen.TouchState.Ended && m_State == STEP.WAIT)
				{
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
					m_Sprite[1].Play(50, 59);
					m_State = STEP.OUT;
				}
			}
		}

		/// <summary>
		/// Fades the dimming plate between transparent and half-black over 0.2 s.
		/// </summary>
		private void SetBlackBack(bool visible)
		{
			if (visible)
			{
				iTween.ColorTo(m_Back.gameObject, new Color(0f, 0f, 0f, 0.5f), 0.2f);
			}
			else
			{
				iTween.ColorTo(m_Back.gameObject, new Color(0f, 0f, 0f, 0f), 0.2f);
			}
		}
	}

	/// <summary>
	/// Scrollable view of one opened report. CreateReportBody builds it, the parent calls Update
	/// each frame while it is shown and calls Destroy when it slides out.
	/// </summary>
	private class ReportBody
	{
		public enum TEXT
		{
			TITLE,
			DAY,
			TIME,
			BODY,
			NUM
		}

		/// <summary>
		/// Offset of the scroll window from screen centre. The body text and the scroll bar are
		/// placed relative to its y of -27.
		/// </summary>
		private static readonly Vector2 SCROLL_OFS = new Vector2(0f, -27f);

		private const float SCROLL_HEIGHT = 554f;

		/// <summary>
		/// Height of one body text line, used to size the scroll content.
		/// </summary>
		private const float ONE_LINE_HEIGHT = 32.672f;

		public GameObject m_RootObj;

		public MenuSprite m_BaseSprite;

		public MenuSprite m_IconSprite;

		public Dictionary<TEXT, MenuText> m_CmnText;

		public MenuScroll m_MenuScroll;

		/// <summary>
		/// The time argument is expected in Unix seconds with the UTC offset already added by the
		/// caller. The title, date and time texts and the backgrounds use the BG layer, while the
		/// body text uses the scroll-menu layer so that only it moves with the scroll.
		/// </summary>
		public static ReportBody CreateReportBody(GameObject root, string title, long time, string body)
		{
			ReportBody reportBody = new ReportBody();
			reportBody.m_RootObj = new GameObject("Report_" + title);
			reportBody.m_RootObj.transform.parent = root.transform;
			int layer = LayerMask.NameToLayer("BG");
			reportBody.m_IconSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			reportBody.m_IconSprite.name = "Icon";
			reportBody.m_IconSprite.transform.parent = reportBody.m_RootObj.transform;
			reportBody.m_IconSprite.transform.localPosition = new Vector3(-196f, 287f, -5f);
			reportBody.m_IconSprite.transform.localScale = Vector3.one;
			reportBody.m_IconSprite.SetPlayAtStart(isPlay: false);
			reportBody.m_IconSprite.ChangeAnime("ssa/Menu/Raid/assets/icon_mail_anime_1_ssa");
			reportBody.m_IconSprite.Stop(0);
			reportBody.m_BaseSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			reportBody.m_BaseSprite.name = "Bg";
			reportBody.m_BaseSprite.transform.parent = reportBody.m_RootObj.transform;
			reportBody.m_BaseSprite.transform.localPosition = Vector3.zero;
			reportBody.m_BaseSprite.SetPlayAtStart(isPlay: false);
			reportBody.m_BaseSprite.ChangeAnime("ssa/Dialog/assets/RAID_report_anime_1_ssa");
			reportBody.m_BaseSprite.SetLayer(layer);
			reportBody.m_CmnText = new Dictionary<TEXT, MenuText>();
			string set_text = title;
			reportBody.m_CmnText[TEXT.TITLE] = CreateText(reportBody.m_RootObj, set_text, new Vector3(-162f, 312f, -5f));
			reportBody.m_CmnText[TEXT.TITLE].name = "Title";
			reportBody.m_CmnText[TEXT.TITLE].SetLayer(layer);
			string dateText = string.Empty;
			DateTime dateTime = UtilityFunc.ConvertUnixTimeToDateTime(time);
			dateText = $"{dateTime.Year}/{dateTime.Month}/{dateTime.Day}";
			reportBody.m_CmnText[TEXT.DAY] = CreateText(reportBody.m_RootObj, dateText, new Vector3(-162f, 282f, -5f), 8f);
			reportBody.m_CmnText[TEXT.DAY].name = "Day";
			reportBody.m_CmnText[TEXT.DAY].SetLayer(layer);
			// Minutes are zero-padded and hours are not. For example, 9 h 5 min shows as 9:05.
			dateText = dateTime.Hour + ":" + $"{dateTime.Minute:00}";
			reportBody.m_CmnText[TEXT.TIME] = CreateText(reportBody.m_RootObj, dateText, new Vector3(-40f, 282f, -5f), 8f);
			reportBody.m_CmnText[TEXT.TIME].name = "Time";
			reportBody.m_CmnText[TEXT.TIME].SetLayer(layer);
			// The body's top edge is at y 277 - 27 - 16.336 = 233.664. The last term is half of
			// one 32.672 line height.
			reportBody.m_CmnText[TEXT.BODY] = CreateText(reportBody.m_RootObj, body, new Vector3(-254f, 277f + SCROLL_OFS.y - 16.336f, -5f));
			reportBody.m_CmnText[TEXT.BODY].name = "Body";
			reportBody.m_CmnText[TEXT.BODY].SetLayer(MenuSceneBase.GetLayerScrollMenu());
			// The first pass counts the characters removed with "\r\n" pairs, and the second
			// counts the remaining "\n". Example: "a\nb\nc" has no CRLF and two LF, so lineCount
			// is 2.
			string bodyWithoutCrLf = body.Replace("\r\n", string.Empty);
			int lineCount = body.Length - bodyWithoutCrLf.Length;
			lineCount += bodyWithoutCrLf.Length - bodyWithoutCrLf.Replace("\n", string.Empty).Length;
			// The scroll object is not parented under m_RootObj, so Destroy removes it separately.
			reportBody.m_MenuScroll = MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
			reportBody.m_MenuScroll.name = "reportBody_menuScroll";
			reportBody.m_MenuScroll.transform.localPosition = Vector3.zero;
			reportBody.m_MenuScroll.Create(MenuSceneBase.GetLayerScrollMenu(), 0f, SCROLL_OFS, new Vector2(639f, 554f), false, "Scroll_ReportBody", 0f);
			reportBody.m_MenuScroll.SetCameraDepth(15);
			reportBody.m_MenuScroll.SetScrollBarParent(reportBody.m_RootObj);
			// The content height is one line more than the counted breaks. Example: lineCount 2
			// gives 3 * 32.672 = 98.016, compared with the 554-high window.
			reportBody.m_MenuScroll.SetScrollHeight(reportBody.m_RootObj, (lineCount + 1) * 32.672f);
			reportBody.m_MenuScroll.SetScrollBarOfsSize(Vector2.zero, new Vector2(1.7f, 0.95f));
			reportBody.m_MenuScroll.SetScrollBarPos(new Vector3(250f, SCROLL_OFS.y, -5f));
			return reportBody;
		}

		/// <summary>
		/// Creates a visible text under root. Its defaults are a size of 10 and an upper-left
		/// anchor.
		/// </summary>
		private static MenuText CreateText(GameObject root, string set_text, Vector3 pos, float char_size = 10f, TextAnchor anchor = TextAnchor.UpperLeft)
		{
			MenuText menuText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			menuText.transform.parent = root.transform;
			menuText.SetText(set_text);
			menuText.transform.localPosition = pos;
			menuText.SetCharacterSize(char_size);
			menuText.SetAnchor(anchor);
			menuText.SetRenderEnable(enable: true);
			return menuText;
		}

		/// <summary>
		/// Scrolling only responds while the parent keeps calling this in REPORT_VIEW.
		/// </summary>
		public void Update()
		{
			if (m_MenuScroll != null)
			{
				m_MenuScroll.UpdateScroll(true);
			}
		}

		/// <summary>
		/// The root and the scroll object are separate hierarchies, so both are destroyed.
		/// </summary>
		public void Destroy()
		{
			if (m_RootObj != null)
			{
				UnityEngine.Object.Destroy(m_RootObj);
				m_RootObj = null;
			}
			if (m_MenuScroll != null)
			{
				UnityEngine.Object.Destroy(m_MenuScroll.gameObject);
				m_MenuScroll = null;
			}
		}
	}

	/// <summary>
	/// Same as the number of entries in BONUS_ORDER.
	/// </summary>
	private const int RESULT_ITEM_MAX = 13;

	/// <summary>
	/// Order in which reward types are shown, one popup per type that has items. Type 999 is not
	/// listed here and is handled afterwards, one item id at a time.
	/// </summary>
	private readonly ReadOnlyCollection<int> BONUS_ORDER = Array.AsReadOnly(new int[13]
	{
		15, 9, 10, 1, 2, 3, 4, 5, 6, 7,
		8, 14, 13
	});

	/// <summary>
	/// Position and size of the report list's scroll window. GetHeightOffset and CreateRaidReport
	/// use both.
	/// </summary>
	private readonly Vector2 SCROLL_OFFSET = new Vector2(0f, -75f);

	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2(639f, 790f);

	/// <summary>
	/// Prefix of each row button's collision name. The five digits after it are the row's data
	/// index, which GetTouchBtnIdx parses back.
	/// </summary>
	private const string COL_REPORT_VIEW = "RptView_Col_";

	private const string COL_DELETE_BTN = "DltBtn";

	private const string COL_GET_BTN = "GetBtn";

	/// <summary>
	/// Height of one list row, passed to the list manager as the item size.
	/// </summary>
	private const float SCORE_BONUS_HEIGHT = 155f;

	/// <summary>
	/// Titles of this length or longer are cut to 18 characters plus a suffix from the string
	/// table.
	/// </summary>
	private const int TITLE_LENGTH = 19;

	private GameObject m_RootObj;

	private MenuListItemManager m_ListItemManager;

	/// <summary>
	/// Reports as parsed from the latest server response. It is shared by every phase, and row data
	/// indexes point into it.
	/// </summary>
	private List<RaidStatusManager.ReportData> m_ReportDataList;

	private RaidStatusManager.ReportDetailData m_ReportDetailData;

	/// <summary>
	/// Rewards parsed from a receive response. REPORT_VIEW_START checks whether it holds any
	/// entries to decide whether to show popups.
	/// </summary>
	private List<ResponseItemDataParse.ItemInfo> m_ReportRewardList;

	/// <summary>
	/// Pool of row visuals sized by how many 155-high rows fit in the 790-high window. It is
	/// created once and reused by every rebuild.
	/// </summary>
	private List<ViewReport> m_ViewReport;

	private BonusDialog m_BonusDialog;

	private ReportBody m_ReportBody;

	private GameObject m_ListNumObj;

	private MenuSprite m_ListNumSprite;

	private MenuText m_ListNumText;

	private GameObject m_BtnRoot;

	private MenuSprite m_DeleteBtnSprite;

	private MenuSprite m_GetBtnSprite;

	private GameObject m_BlackPlateObj;

	private ColorPlate m_BlackPlate;

	/// <summary>
	/// Phase to run after CONNECT_GET_LIST succeeds or after UPDATE_OUT finishes. Init sets it to
	/// IN, and a row tap sets it to one of the two report requests.
	/// </summary>
	private PHASE m_NextPhase;

	/// <summary>
	/// Data index of the report the player opened, used for the report request.
	/// </summary>
	private int m_ReportViewIdx;

	/// <summary>
	/// Cursors for GetNextViewItemList, reset to 0 before the first popup of a report. They track
	/// the position in BONUS_ORDER and then in ItemTable.
	/// </summary>
	private int m_BonusItemType;

	private int m_BonusItemIDIdx;

	public MenuStateRaid_ReportList(MenuSceneMain parent)
		: base(parent)
	{
	}

	/// <summary>
	/// Builds the list counter frame, the delete-all and claim-all buttons (hidden) and the
	/// transparent black plate, then starts at CONNECT_GET_LIST with IN queued as the following
	/// phase.
	/// </summary>
	public override void Init()
	{
		m_RootObj = new GameObject(GetType().Name + "_Root");
		m_ParentScene.SetReturnObjRenderEnable(true);
		m_ParentScene.SetButtonEnable(enable: false);
		SoundPlayer.PlayBGM(Sound.BGM.BGM_013);
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(enable: false);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.RAID_REPORT_LIST);
		m_ListNumObj = MenuSceneBase.InstantiateMenuSsSprite();
		m_ListNumObj.transform.parent = m_RootObj.transform;
		m_ListNumObj.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, -5f);
		m_ListNumSprite = m_ListNumObj.GetComponent<MenuSprite>();
		m_ListNumSprite.SetPlayAtStart(isPlay: false);
		m_ListNumSprite.ChangeAnime("ssa/Menu/List/assets/shoji_waku_anime_1_ssa");
		m_ListNumText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_ListNumText.transform.parent = m_ListNumObj.transform;
		// The text is a child of the frame object placed at the screen origin, so the origin is
		// subtracted to land at screen position (235, -532).
		m_ListNumText.transform.localPosition = new Vector3(235f - GameDefine.SCREEN_ORIGIN_POS.x, -532f - GameDefine.SCREEN_ORIGIN_POS.y, -10f);
		m_ListNumText.SetAnchor(TextAnchor.MiddleCenter);
		m_ListNumObj.SetActive(value: false);
		m_BtnRoot = new GameObject("BtnRoot");
		m_BtnRoot.transform.parent = m_RootObj.transform;
		m_BtnRoot.transform.localPosition = Vector3.zero;
		m_DeleteBtnSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_DeleteBtnSprite.name = "DeleteBtn";
		m_DeleteBtnSprite.transform.parent = m_BtnRoot.transform;
		m_DeleteBtnSprite.transform.localPosition = new Vector3(-200f, 360f, -5f);
		m_DeleteBtnSprite.SetPlayAtStart(isPlay: false);
		m_DeleteBtnSprite.ChangeAnime("ssa/Dialog/assets/cmn_button_all_del_ssa");
		// Frame 19 is the buttons' idle frame. The touch handlers treat frame 14 or later as
		// released.
		m_DeleteBtnSprite.Stop(19);
		m_DeleteBtnSprite.CreateCollision("DltBtn");
		m_DeleteBtnSprite.m_TouchBeganProc = TouchUIButtonBeganProc;
		m_DeleteBtnSprite.m_TouchEndedProc = TouchUIButtonEndedProc;
		m_DeleteBtnSprite.SetRenderEnable(enable: false);
		m_GetBtnSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_GetBtnSprite.name = "GetBtn";
		m_GetBtnSprite.transform.parent = m_BtnRoot.transform;
		m_GetBtnSprite.transform.localPosition = new Vector3(24f, 360f, -5f);
		m_GetBtnSprite.SetPlayAtStart(isPlay: false);
		m_GetBtnSprite.ChangeAnime("ssa/Dialog/assets/cmn_button_uketori_ssa");
		m_GetBtnSprite.Stop(19);
		m_GetBtnSprite.CreateCollision("GetBtn");
		m_GetBtnSprite.m_TouchBeganProc = TouchUIButtonBeganProc;
		m_GetBtnSprite.m_TouchEndedProc = TouchUIButtonEndedProc;
		m_GetBtnSprite.SetRenderEnable(enable: false);
		// The black plate has its own root outside m_RootObj, so Destroy removes it separately.
		m_BlackPlateObj = new GameObject("BlackPlate");
		m_BlackPlate = ColorPlate.Create(m_BlackPlateObj, "ColorPlate");
		m_BlackPlate.SetPosition(new Vector3(0f, 0f, -500f));
		m_BlackPlate.SetSize(649f, 1146f);
		m_BlackPlate.SetColor(new Color(0f, 0f, 0f, 0f));
		m_BlackPlate.SetVisible(visible: true);
		SetBlackPlateEnable(enable: false);
		m_NextPhase = PHASE.IN;
		SetPhase(0);
	}

	/// <summary>
	/// Runs the current phase. Most phases do their setup once under IsInitPhase and then wait for
	/// a timer, a server callback or a dialog callback to call SetPhase.
	/// </summary>
	public override void Update()
	{
		switch ((PHASE)GetPhase())
		{
		default:
			return;
		case PHASE.CONNECT_GET_LIST:
			if (!IsInitPhase())
			{
				return;
			}
			if (m_ReportDataList == null)
			{
				m_ReportDataList = new List<RaidStatusManager.ReportData>();
			}
			m_ReportDataList.Clear();
			SetBtnEnable(enable: false);
			m_ParentScene.SetActiveConnecting(active: true);
			// Report id 0 requests the whole list rather than one report. Buttons stay disabled
			// and the connecting indicator stays on until the callback runs.
			new ConnectRaidReportGet(m_ParentScene, 0, delegate(ConnectBase connect, ResponseData response)
			{
				m_ParentScene.SetActiveConnecting(active: false);
				if (response.result)
				{
					JsonData jsonData = response.data.ToObject();
					if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
					{
						// The list was cleared before the request, so an empty or missing JSON
						// body leaves it empty, and IN then moves to ZERO_REPORT.
						RaidStatusManager.ReportData.ParseReportDataList(jsonData, ref m_ReportDataList);
					}
					SetPhase((int)m_NextPhase);
				}
				else
				{
					// On failure the state parks in ERROR. For the raid-end error code the player
					// is sent home; any other error shows the server's message and retries the
					// list request.
					SetPhase(17);
					if (response.error_code == "153_RAID_END")
					{
						string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, delegate
						{
							ReqChangeState(MenuSceneMain.MenuState.Home);
							StateOut();
						});
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate
						{
							SetPhase(0);
						});
					}
				}
			});
			return;
		// Shows the no-reports message once and returns to the raid top menu when the player
		// confirms.
		case PHASE.ZERO_REPORT:
			if (!IsInitPhase())
			{
				return;
			}
			SetBtnEnable(enable: false);
			m_ParentScene.MessageDialogUseBG();
			m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_report_zero_list"), MenuMessageDialog.Type.Ok, delegate
			{
				ReqChangeState(MenuSceneMain.MenuState.Raid_Top);
				StateOut();
			});
			return;
		// Builds the list from the fetched data, slides the buttons and the visible rows in from
		// the left, and moves to UPDATE after StateChangeSec. REPORT_VIEW_END also comes back
		// here, so closing a report rebuilds the list with its scroll position kept.
		case PHASE.IN:
			if (IsInitPhase())
			{
				if (m_ReportDataList.Count <= 0)
				{
					SetPhase(1);
					break;
				}
				CreateRaidReport();
				m_ListItemManager.GetItemRoot().SetActive(value: true);
				m_ListItemManager.GetMenuScroll().gameObject.SetActive(value: true);
				m_ListNumObj.SetActive(value: true);
				UpdateListItemNum();
				ResetUIBtn();
				// The per-item delay is split across the visible rows. Example: 5 visible rows
				// give 0.014 / 5 = 0.0028 s each.
				ListItemIn(m_BtnRoot, 4, MenuStateBase.DIR.LEFT, 0.004666667f);
				ListItemIn(m_ListItemManager.GetItemRoot(), GetViewNum(), MenuStateBase.DIR.LEFT, 0.014f / GetViewNum());
			}
			if (GetPhaseSec() > StateChangeSec)
			{
				SetPhase(4);
			}
			return;
		// Rebuilds the list without animation. An empty list goes to ZERO_REPORT.
		case PHASE.INIT_LIST:
			if (IsInitPhase())
			{
				if (m_ReportDataList.Count <= 0)
				{
					SetPhase(1);
				}
				else
				{
					CreateRaidReport();
					SetPhase(4);
				}
			}
			return;
		// The interactive list. Row taps and the two buttons only act while GetPhase is 4.
		// Arriving here with an empty list, for example after deleting every report, goes to
		// ZERO_REPORT.
		case PHASE.UPDATE:
			if (IsInitPhase())
			{
				if (m_ReportDataList.Count <= 0)
				{
					SetPhase(1);
					break;
				}
				SetBtnEnable(enable: true);
			}
			m_ListItemManager.UpdateScroll();
			return;
		// Slides the buttons and rows out. Once the slide time has passed, the scroll is hidden
		// and m_NextPhase runs, which after a row tap is the chosen report request.
		case PHASE.UPDATE_OUT:
			if (IsInitPhase())
			{
				SetBtnEnable(enable: false);
				ListItemOut(m_BtnRoot, 4, MenuStateBase.DIR.LEFT, 0.013f);
				ListItemOut(m_ListItemManager.GetItemRoot(), m_ListItemManager.GetItemNumWindow(), MenuStateBase.DIR.LEFT, 0.014f / GetViewNum());
			}
			if (GetPhaseSec() > StateChangeSec)
			{
				m_ListItemManager.GetMenuScroll().gameObject.SetActive(value: false);
				SetPhase((int)m_NextPhase);
			}
			return;
		// Requests one report's detail without receiving its rewards, so m_ReportRewardList stays
		// empty and REPORT_VIEW_START goes straight to REPORT_VIEW.
		case PHASE.CONNECT_GET_REPORT:
			if (!IsInitPhase())
			{
				return;
			}
			Debug.Log("ReportDetail");
			if (m_ReportDetailData == null)
			{
				m_ReportDetailData = new RaidStatusManager.ReportDetailData();
			}
			m_ReportDetailData.Init();
			if (m_ReportRewardList == null)
			{
				m_ReportRewardList = new List<ResponseItemDataParse.ItemInfo>();
			}
			m_ReportRewardList.Clear();
			SetBtnEnable(enable: false);
			m_ParentScene.SetActiveConnecting(active: true);
			new ConnectRaidReportGet(m_ParentScene, m_ReportDataList[m_ReportViewIdx].m_ReportId, delegate(ConnectBase connect, ResponseData response)
			{
				m_ParentScene.SetActiveConnecting(active: false);
				if (response.result)
				{
					JsonData jsonData = response.data.ToObject();
					if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
					{
						RaidStatusManager.ReportDetailData.ParseReportDetailData(jsonData, ref m_ReportDetailData);
						// The same response also refreshes the list, so flags such as m_IsNew
						// follow the server when the list is rebuilt.
						RaidStatusManager.ReportData.ParseReportDataList(jsonData, ref m_ReportDataList);
					}
					SetPhase(8);
				}
				else
				{
					SetPhase(17);
					if (response.error_code == "153_RAID_END")
					{
						string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, delegate
						{
							ReqChangeState(MenuSceneMain.MenuState.Home);
							StateOut();
						});
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate
						{
							// Retries the same detail request.
							SetPhase(6);
						});
					}
				}
			});
			return;
		// Used for reports marked new. Besides the detail, it parses any rewards under
		// ReceiveRaidRewardData into m_ReportRewardList so they can be shown in popups.
		case PHASE.CONNECT_RECEIVE_REPORT:
			if (!IsInitPhase())
			{
				return;
			}
			Debug.Log("ReportReceive");
			if (m_ReportDetailData == null)
			{
				m_ReportDetailData = new RaidStatusManager.ReportDetailData();
			}
			m_ReportDetailData.Init();
			if (m_ReportRewardList == null)
			{
				m_ReportRewardList = new List<ResponseItemDataParse.ItemInfo>();
			}
			m_ReportRewardList.Clear();
			SetBtnEnable(enable: false);
			m_ParentScene.SetActiveConnecting(active: true);
			new ConnectRaidReportReceive(m_ParentScene, m_ReportDataList[m_ReportViewIdx].m_ReportId, delegate(ConnectBase connect, ResponseData response)
			{
				m_ParentScene.SetActiveConnecting(active: false);
				if (response.result)
				{
					JsonData jsonData = response.data.ToObject();
					if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
					{
						RaidStatusManager.ReportDetailData.ParseReportDetailData(jsonData, ref m_ReportDetailData);
						RaidStatusManager.ReportData.ParseReportDataList(jsonData, ref m_ReportDataList);
						JsonData field = jsonData.GetField("ReceiveRaidRewardData");
						if (field != null && field.GetJsonType() != JsonType.None)
						{
							ResponseItemDataParse.ParseItemData(field, ref m_ReportRewardList, true, true);
						}
					}
					SetPhase(8);
				}
				else
				{
					SetPhase(17);
					if (response.error_code == "153_RAID_END")
					{
						string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
						m_ParentScene.MessageDialogUseBG();
						m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, delegate
						{
							ReqChangeState(MenuSceneMain.MenuState.Home);
							StateOut();
						});
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate
						{
							// Retries the same receive request.
							SetPhase(7);
						});
					}
				}
			});
			return;
		// The report time gets the UTC offset added here before ReportBody converts it. Once the
		// slide time has passed, the list rows are hidden, and the reward cursors are reset only
		// when there are rewards to show.
		case PHASE.REPORT_VIEW_START:
			if (IsInitPhase())
			{
				m_ReportBody = ReportBody.CreateReportBody(m_RootObj, m_ReportDetailData.m_Title, m_ReportDetailData.m_ReportAt + UtilityFunc.GetUtcOffset(), m_ReportDetailData.m_Body);
				ListItemIn(m_ReportBody.m_RootObj, 3, MenuStateBase.DIR.LEFT, 0f);
			}
			if (GetPhaseSec() > StateChangeSec)
			{
				m_ListItemManager.GetItemRoot().SetActive(value: false);
				PHASE next_phase = PHASE.REPORT_VIEW;
				if (m_ReportRewardList.Count > 0)
				{
					next_phase = PHASE.BONUS_VIEW;
					m_BonusItemType = 0;
					m_BonusItemIDIdx = 0;
				}
				SetPhase((int)next_phase);
			}
			return;
		// Each entry into this phase picks the next non-empty reward group. When none is left it
		// moves on to REPORT_VIEW, otherwise it drives one popup until it finishes.
		case PHASE.BONUS_VIEW:
			if (IsInitPhase())
			{
				List<ResponseItemDataParse.ItemInfo> nextViewItemList = GetNextViewItemList();
				if (nextViewItemList == null || nextViewItemList.Count == 0)
				{
					Debug.Log("Report Bonus Dialog Finished...");
					SetPhase(11);
					break;
				}
				m_BonusDialog = new BonusDialog(this, m_RootObj, nextViewItemList);
			}
			// On the first frame the popup has just been created above. Update returns true only
			// after its closing animation and the parent's fade have finished.
			if (m_BonusDialog.Update())
			{
				m_BonusDialog.Destroy();
				m_BonusDialog = null;
				SetPhase(10);
			}
			return;
		// Pauses for StateChangeSec between popups, then re-enters BONUS_VIEW so that its init
		// step picks the next group.
		case PHASE.BONUS_VIEW_END:
			if (GetPhaseSec() > StateChangeSec)
			{
				SetPhase(9);
			}
			return;
		// The opened report is interactive here. The return button moves to REPORT_VIEW_END
		// through ProcReturnBtn.
		case PHASE.REPORT_VIEW:
			if (IsInitPhase())
			{
				SetBtnEnable(enable: true);
			}
			m_ReportBody.Update();
			return;
		case PHASE.REPORT_VIEW_END:
			if (IsInitPhase())
			{
				SetBtnEnable(enable: false);
				ListItemOut(m_ReportBody.m_RootObj, 3, MenuStateBase.DIR.LEFT, 0f);
			}
			if (GetPhaseSec() > StateChangeSec)
			{
				m_ReportBody.Destroy();
				// Returns to IN, which rebuilds the list with the refreshed data and slides it
				// back in.
				SetPhase(2);
			}
			return;
		// Dims the screen and asks for confirmation. Yes sends the delete request; No undims and
		// returns to UPDATE.
		case PHASE.DELETE_CONFIRM:
			if (IsInitPhase())
			{
				SetBtnEnable(enable: false);
				SetBlackPlateEnable(enable: true);
				m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_report_all_delete_confirm"), MenuMessageDialog.Type.YesNo, delegate(bool isYes)
				{
					if (isYes)
					{
						SetPhase(14);
					}
					else
					{
						SetBtnEnable(enable: true);
						SetBlackPlateEnable(enable: false);
						SetPhase(4);
					}
				});
			}
			return;
		case PHASE.CONNECT_READ_DELETE:
			if (IsInitPhase())
			{
				m_ParentScene.SetActiveConnecting(active: true);
				// Id 0 is passed together with the delete-all confirmation. On success the list is
				// re-parsed from the response.
				new ConnectRaidReportDelete(m_ParentScene, 0, delegate(ConnectBase connect, ResponseData response)
				{
					m_ParentScene.SetActiveConnecting(active: false);
					if (response.result)
					{
						JsonData jsonData = response.data.ToObject();
						if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
						{
							RaidStatusManager.ReportData.ParseReportDataList(jsonData, ref m_ReportDataList);
						}
						SetPhase(15);
					}
					else
					{
						SetPhase(17);
						if (response.error_code == "153_RAID_END")
						{
							string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
							m_ParentScene.MessageDialogUseBG();
							m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, delegate
							{
								ReqChangeState(MenuSceneMain.MenuState.Home);
								StateOut();
							});
						}
						else
						{
							// Offers a retry that repeats this delete request.
							m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("connect_error_common"), MenuMessageDialog.Type.Retry, delegate
							{
								SetPhase(14);
							});
						}
					}
				});
			}
			return;
		// After the result message, the list is rebuilt scrolled to the top. UPDATE then goes to
		// ZERO_REPORT if the list is now empty.
		case PHASE.DELETE_RESULT:
			if (IsInitPhase())
			{
				m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_report_all_delete_result"), MenuMessageDialog.Type.Ok, delegate
				{
					CreateRaidReport(reset_scroll: true);
					UpdateListItemNum();
					SetBtnEnable(enable: true);
					SetBlackPlateEnable(enable: false);
					SetPhase(4);
				});
			}
			return;
		// Claim-all: a receive request with id 0. The refreshed list is rebuilt from the top after
		// the result message.
		case PHASE.CONNECT_GET_ALL_BONUS:
			if (IsInitPhase())
			{
				SetBlackPlateEnable(enable: true);
				m_ParentScene.SetActiveConnecting(active: true);
				new ConnectRaidReportReceive(m_ParentScene, 0, delegate(ConnectBase connect, ResponseData response)
				{
					m_ParentScene.SetActiveConnecting(active: false);
					if (response.result)
					{
						JsonData jsonData = response.data.ToObject();
						if (jsonData != null && jsonData.GetJsonType() != JsonType.None)
						{
							RaidStatusManager.ReportData.ParseReportDataList(jsonData, ref m_ReportDataList);
						}
						m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_raid_report_all_get_result"), MenuMessageDialog.Type.Ok, delegate
						{
							CreateRaidReport(reset_scroll: true);
							SetBtnEnable(enable: true);
							SetBlackPlateEnable(enable: false);
							SetPhase(4);
						});
					}
					else
					{
						SetPhase(17);
						if (response.error_code == "153_RAID_END")
						{
							string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
							m_ParentScene.MessageDialogUseBG();
							m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, delegate
							{
								ReqChangeState(MenuSceneMain.MenuState.Home);
								StateOut();
							});
						}
						else
						{
							m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("connect_error_common"), MenuMessageDialog.Type.Retry, delegate
							{
								// Retries the claim-all request.
								SetPhase(16);
							});
						}
					}
				});
			}
			return;
		// Waits for the slide-out started by StateOut and then finishes the state through EXIT.
		case PHASE.OUT:
			if (GetPhaseSec() > StateChangeSec)
			{
				SetPhase(19);
			}
			return;
		case PHASE.EXIT:
			if (IsInitPhase())
			{
				SetFinishState(true);
			}
			return;
		}
	}

	/// <summary>
	/// Slides out whichever of the buttons and list have been built, then waits in OUT. Callers set
	/// the destination state with ReqChangeState before calling this.
	/// </summary>
	public override void StateOut()
	{
		if (m_BtnRoot != null)
		{
			ListItemOut(m_BtnRoot, 4, MenuStateBase.DIR.LEFT, 0.004666667f);
		}
		if (m_ListItemManager != null && m_ListItemManager.GetItemRoot() != null)
		{
			ListItemOut(m_ListItemManager.GetItemRoot(), GetViewNum(), MenuStateBase.DIR.LEFT, 0.014f / GetViewNum());
		}
		SetPhase(18);
	}

	/// <summary>
	/// The return button only acts in two phases: in the list it leaves for the raid top, and in an
	/// opened report it closes the report. It is ignored everywhere else, including during popups
	/// and requests.
	/// </summary>
	public override void ProcReturnBtn()
	{
		if (GetPhase() == 4)
		{
			ReqChangeState(MenuSceneMain.MenuState.Raid_Top);
			StateOut();
		}
		else if (GetPhase() == 11)
		{
			SetPhase(12);
		}
	}

	/// <summary>
	/// Destroying m_RootObj takes its children with it: the counter, the buttons, the report body
	/// root and any popup root. The list manager, the black plate and the report body's scroll
	/// object sit outside it and are released here on their own.
	/// </summary>
	public override void Destroy()
	{
		if (m_RootObj != null)
		{
			UnityEngine.Object.Destroy(m_RootObj);
			m_RootObj = null;
		}
		if (m_ListItemManager != null)
		{
			m_ListItemManager.Destroy();
		}
		if (m_BlackPlateObj != null)
		{
			UnityEngine.Object.Destroy(m_BlackPlateObj);
			m_BlackPlateObj = null;
		}
		if (m_ReportBody != null)
		{
			m_ReportBody.Destroy();
			m_ReportBody = null;
		}
	}

	/// <summary>
	/// Turns the scene's buttons and the circle menu on or off together.
	/// </summary>
	public void SetBtnEnable(bool enable)
	{
		m_ParentScene.SetButtonEnable(enable);
		CircleMenu.Instance.SetEnable(enable);
	}

	/// <summary>
	/// Fades the shared dimming plate to half-black or to transparent over 0.2 s.
	/// </summary>
	private void SetBlackPlateEnable(bool enable)
	{
		if (enable)
		{
			iTween.ColorTo(m_BlackPlate.gameObject, new Color(0f, 0f, 0f, 0.5f), 0.2f);
		}
		else
		{
			iTween.ColorTo(m_BlackPlate.gameObject, new Color(0f, 0f, 0f, 0f), 0.2f);
		}
	}

	/// <summary>
	/// Puts the buttons back at their fixed positions before the slide-in, because a previous
	/// slide-out moves them.
	/// </summary>
	private void ResetUIBtn(bool enable = true)
	{
		m_BtnRoot.transform.localPosition = Vector3.zero;
		m_DeleteBtnSprite.transform.localPosition = new Vector3(-200f, 360f, -5f);
		m_DeleteBtnSprite.SetRenderEnable(enable);
		m_GetBtnSprite.transform.localPosition = new Vector3(24f, 360f, -5f);
		m_GetBtnSprite.SetRenderEnable(enable);
	}

	/// <summary>
	/// Number of rows actually on screen, which is the smaller of the report count and the list
	/// manager's window count.
	/// </summary>
	public int GetViewNum()
	{
		if (m_ReportDataList.Count >= m_ListItemManager.GetItemNumWindow())
		{
			return m_ListItemManager.GetItemNumWindow();
		}
		return m_ReportDataList.Count;
	}

	/// <summary>
	/// Maps a data index to its pooled row. Example: with a window of 7, data index 9 uses row 2.
	/// </summary>
	private int GetChangeDataIdxToObjIdx(int data_idx)
	{
		return data_idx % m_ListItemManager.GetItemNumWindow();
	}

	/// <summary>
	/// Creates the list manager on first use. Later calls clear every pooled row and resize it for
	/// the current report count. reset_scroll starts from the top; otherwise the current scroll
	/// position is kept as a ratio.
	/// </summary>
	private void CreateRaidReport(bool reset_scroll = false)
	{
		float scrollOffset = 0f;
		int count = m_ReportDataList.Count;
		if (!reset_scroll && m_ListItemManager != null)
		{
			scrollOffset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float scrollUpperOffset = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float scrollLowerOffset = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float listCameraSizeH = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			// Scrollable distance, equal to the content height for the current count minus the
			// visible camera height.
			float scrollRange = m_ListItemManager.GetCalcScrollHeight(count, 1, 155f) - listCameraSizeH;
			// The old position is kept as a fraction. Example: an upper offset of 200, a lower
			// offset of 600 and a range of 1000 give 200 / 800 * -1000 = -250.
			scrollOffset = scrollUpperOffset / (scrollUpperOffset + scrollLowerOffset) * (0f - scrollRange);
		}
		if (m_ViewReport == null)
		{
			m_ViewReport = new List<ViewReport>();
			int viewItemNum = MenuListItemManager.GetCalcViewItemNum(1, 155f, SCROLL_VIEW_SIZE.y);
			for (int i = 0; i < viewItemNum; i++)
			{
				m_ViewReport.Add(new ViewReport());
			}
		}
		// ReportViewSet and ReportViewClear are handed to the list manager, which calls them as
		// rows come into and leave view.
		if (m_ListItemManager == null)
		{
			m_ListItemManager = new MenuListItemManager();
			m_ListItemManager.SetNotUseDrawObj(true);
			m_ListItemManager.SetTouchSEEnable(enable: false);
			m_ListItemManager.Init("Report", 1, new Vector2(0f, 155f), count, scrollOffset, SCROLL_OFFSET, SCROLL_VIEW_SIZE, null, ReportViewSet, ReportViewClear);
		}
		else
		{
			Debug.Log("Resize");
			int viewItemNum = MenuListItemManager.GetCalcViewItemNum(1, 155f, SCROLL_VIEW_SIZE.y);
			for (int j = 0; j < viewItemNum; j++)
			{
				ReportViewClear(null, j);
			}
			m_ListItemManager.ItemResize(1, new Vector2(0f, 155f), count, scrollOffset, SCROLL_OFFSET, SCROLL_VIEW_SIZE);
		}
	}

	/// <summary>
	/// Fills the pooled row for one data index. Missing parts are created lazily, and the art
	/// switches between new and read variants according to m_IsNew.
	/// </summary>
	private void ReportViewSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		RaidStatusManager.ReportData reportData = m_ReportDataList[request_data_index];
		int objIdx = GetChangeDataIdxToObjIdx(request_data_index);
		ViewReport viewReport = m_ViewReport[objIdx];
		if (viewReport.m_RootObj == null)
		{
			viewReport.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			viewReport.m_RootObj.transform.parent = m_ListItemManager.GetItemRoot().transform;
		}
		viewReport.m_RootObj.name = "ViewRaid_" + request_data_index;
		viewReport.m_RootObj.transform.localPosition = new Vector3(-14f, GetHeightOffset(request_data_index), 0f);
		if (viewReport.m_BaseSprite == null)
		{
			MenuSprite newBaseSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			newBaseSprite.transform.parent = viewReport.m_RootObj.transform;
			newBaseSprite.transform.localPosition = Vector3.zero;
			viewReport.m_BaseSprite = newBaseSprite;
		}
		if (viewReport.m_BtnSprite == null)
		{
			MenuSprite newBtnSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			newBtnSprite.transform.parent = viewReport.m_RootObj.transform;
			newBtnSprite.transform.localPosition = Vector3.zero;
			viewReport.m_BtnSprite = newBtnSprite;
		}
		if (viewReport.m_CmnSprite == null)
		{
			viewReport.m_CmnSprite = new Dictionary<ViewReport.SPRITE, MenuSprite>();
			int spriteNum = 1;
			for (int i = 0; i < spriteNum; i++)
			{
				MenuSprite cmnSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				cmnSprite.transform.parent = viewReport.m_BaseSprite.transform;
				cmnSprite.transform.localPosition = Vector3.zero;
				cmnSprite.SetRenderEnable(enable: false);
				viewReport.m_CmnSprite[(ViewReport.SPRITE)i] = cmnSprite;
			}
		}
		if (viewReport.m_CmnText == null)
		{
			viewReport.m_CmnText = new Dictionary<ViewReport.TEXT, MenuText>();
			int textNum = 4;
			for (int j = 0; j < textNum; j++)
			{
				MenuText cmnText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				cmnText.transform.parent = viewReport.m_BaseSprite.transform;
				cmnText.transform.localPosition = Vector3.zero;
				cmnText.SetRenderEnable(false, false);
				viewReport.m_CmnText[(ViewReport.TEXT)j] = cmnText;
			}
		}
		// The New badge is set up only when the manager passes init. Its visibility is then
		// updated on every call from m_IsNew.
		if (init)
		{
			if (viewReport.m_NewSprite == null)
			{
				viewReport.m_NewSprite = viewReport.m_RootObj.GetComponent<MenuSprite>();
				viewReport.m_NewSprite = DrawIcon.SetIconNew(viewReport.m_NewSprite);
			}
			viewReport.m_NewSprite.Play(0, -1, true);
			viewReport.m_NewSprite.SetLocalPos(new Vector3(-204f, 48f, -10f));
		}
		viewReport.m_NewSprite.SetRenderEnable(reportData.m_IsNew);
		MenuSprite baseSprite = viewReport.m_BaseSprite;
		baseSprite.name = "Bg" + request_data_index;
		baseSprite.SetPlayAtStart(isPlay: false);
		baseSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
		if (reportData.m_IsNew)
		{
			baseSprite.ChangeAnime("ssa/Menu/Raid/assets/list_menu_anime_1_ssa");
		}
		else
		{
			baseSprite.ChangeAnime("ssa/Menu/Raid/assets/list_menu_anime_3_ssa");
		}
		baseSprite.SetRenderEnable(enable: true);
		MenuSprite btnSprite = viewReport.m_BtnSprite;
		btnSprite.name = "OpenBtn" + request_data_index;
		btnSprite.SetPlayAtStart(isPlay: false);
		btnSprite.transform.localPosition = new Vector3(202f, -20f, -5f);
		if (reportData.m_IsNew)
		{
			btnSprite.ChangeAnime("ssa/Menu/Raid/assets/button_report_anime_1_ssa");
		}
		else
		{
			btnSprite.ChangeAnime("ssa/Menu/Raid/assets/button_report_anime_2_ssa");
		}
		btnSprite.Stop(19);
		// The data index is written as five digits so GetTouchBtnIdx can parse it back. The
		// timestamp makes each registration's name distinct from earlier ones. Example: index 12
		// gives "RptView_Col_00012_" followed by the time.
		btnSprite.CreateCollision("RptView_Col_" + request_data_index.ToString("00000") + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff"));
		btnSprite.m_TouchBeganProc = TouchViewRaidBegan;
		btnSprite.m_TouchEndedProc = TouchViewRaidEnded;
		btnSprite.SetRenderEnable(enable: true);
		MenuSprite menuSprite = viewReport.m_CmnSprite[ViewReport.SPRITE.REPORT_ICON];
		menuSprite.name = ViewReport.SPRITE.REPORT_ICON.ToString() + request_data_index;
		menuSprite.transform.localPosition = new Vector3(0f, 0f, -5f);
		menuSprite.SetRenderEnable(enable: true);
		menuSprite.SetPlayAtStart(isPlay: false);
		if (reportData.m_IsNew)
		{
			menuSprite.ChangeAnime("ssa/Menu/Raid/assets/raid_report_anime_1_ssa");
		}
		else
		{
			menuSprite.ChangeAnime("ssa/Menu/Raid/assets/raid_report_anime_2_ssa");
		}
		string set_text = string.Empty;
		set_text = reportData.m_Title;
		// Example: a 25-character title shows its first 18 characters followed by the string-table
		// suffix.
		if (set_text.Length >= 19)
		{
			set_text = set_text.Substring(0, 18) + StringTable.Instance.GetText("menu_raid_report_title_over");
		}
		SetText(request_data_index, ViewReport.TEXT.TITLE, set_text, new Vector3(-174f, 44f, -5f), 10f, TextAnchor.MiddleLeft);
		set_text = StringTable.Instance.GetText("menu_raid_report_get_time_header");
		SetText(request_data_index, ViewReport.TEXT.GET_TIME_STR, set_text, new Vector3(-168f, 0f, -5f), 9f, TextAnchor.MiddleLeft);
		// The received time is shifted by the UTC offset before it is converted, and then shown as
		// day and time texts.
		DateTime dateTime = UtilityFunc.ConvertUnixTimeToDateTime(reportData.m_GetTime + UtilityFunc.GetUtcOffset());
		set_text = $"{dateTime.Year}/{dateTime.Month}/{dateTime.Day}";
		SetText(request_data_index, ViewReport.TEXT.GET_TIME_DAY, set_text, new Vector3(-22f, 0f, -5f), 9f, TextAnchor.MiddleCenter);
		set_text = dateTime.Hour + ":" + $"{dateTime.Minute:00}";
		SetText(request_data_index, ViewReport.TEXT.GET_TIME_TIME, set_text, new Vector3(70f, 0f, -5f), 9f, TextAnchor.MiddleCenter);
		// Moves the whole row onto the second scroll-menu layer so it renders in the list's scroll
		// view.
		MenuSceneBase.SetLayer(viewReport.m_RootObj, MenuSceneBase.GetLayerScrollMenu2());
	}

	/// <summary>
	/// Called by the list manager when a row leaves view, and by CreateRaidReport for every pooled
	/// row before a resize.
	/// </summary>
	private void ReportViewClear(MenuListItemManager.DrawObj item, int request_data_index)
	{
		TouchCollisionManager.Instance.Remove("RptView_Col_" + request_data_index);
		m_ViewReport[GetChangeDataIdxToObjIdx(request_data_index)].Clear();
	}

	/// <summary>
	/// Updates one of the pooled row's texts for this data index and makes it visible.
	/// </summary>
	private MenuText SetText(int request_data_index, ViewReport.TEXT text_type, string set_text, Vector3 pos, float char_size = 10f, TextAnchor anchor = TextAnchor.MiddleCenter)
	{
		MenuText menuText = m_ViewReport[GetChangeDataIdxToObjIdx(request_data_index)].m_CmnText[text_type];
		menuText.name = text_type.ToString() + request_data_index;
		menuText.SetText(set_text);
		menuText.transform.localPosition = pos;
		menuText.SetCharacterSize(char_size);
		menuText.SetAnchor(anchor);
		menuText.SetRenderEnable(true, false);
		return menuText;
	}

	/// <summary>
	/// Row centre y for a data index: -index * 155 - 75 + 790 / 2 - 77.5, which is 242.5 - index *
	/// 155. Example: index 0 gives 242.5 and index 2 gives -67.5.
	/// </summary>
	private float GetHeightOffset(int request_data_index)
	{
		float offset = 0f;
		offset = -request_data_index * 155f;
		offset += SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y / 2f;
		return offset - 77.5f;
	}

	/// <summary>
	/// Presses a row button only while the list scroll reports a fresh touch and the list is in
	/// UPDATE. The pressed frames 10-13 play only if the button is at rest (frame 14 or later).
	/// </summary>
	private void TouchViewRaidBegan(MenuSpriteBase sprite)
	{
		if (m_ListItemManager.GetMenuScroll().GetTouchState() != TouchScreen.TouchState.Began)
		{
			return;
		}
		int phase = GetPhase();
		if (phase == 4)
		{
			MenuSprite menuSprite = (MenuSprite)sprite;
			if (menuSprite.GetFrame() >= 14f)
			{
				menuSprite.Play(10, 13);
			}
		}
	}

	/// <summary>
	/// Always plays the release frames if the button looks pressed. Only an Ended touch while in
	/// UPDATE opens the report, found through the touched collision name.
	/// </summary>
	private void TouchViewRaidEnded(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = (MenuSprite)sprite;
		if (menuSprite.GetFrame() < 14f)
		{
			menuSprite.Play(14, 19);
		}
		if (state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		int phase = GetPhase();
		if (phase != 4)
		{
			return;
		}
		int touchBtnIdx = GetTouchBtnIdx();
		if (touchBtnIdx != -1)
		{
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			m_ReportViewIdx = touchBtnIdx;
			// New reports go through the receive request, which also grants their rewards; read
			// reports are only fetched.
			if (m_ReportDataList[m_ReportViewIdx].m_IsNew)
			{
				m_NextPhase = PHASE.CONNECT_RECEIVE_REPORT;
			}
			else
			{
				m_NextPhase = PHASE.CONNECT_GET_REPORT;
			}
			SetPhase(5);
		}
	}

	/// <summary>
	/// Returns the data index encoded in the touched collision name, or -1 when nothing with the
	/// row prefix was touched.
	/// </summary>
	private int GetTouchBtnIdx()
	{
		string touchItemName = m_ListItemManager.GetMenuScroll().GetTouchItemName();
		int result = -1;
		if (touchItemName != string.Empty)
		{
			int colIdx = touchItemName.IndexOf("RptView_Col_");
			if (colIdx != -1)
			{
				// Reads the five digits right after the prefix. For example, "RptView_Col_00012_…"
				// gives 12.
				result = int.Parse(touchItemName.Substring("RptView_Col_".Length, 5));
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the next non-empty reward group and advances the cursors so the next call continues
	/// after it. Example: rewards of types 9 and 4 give type 9 first, leaving the cursor at 2, then
	/// type 4, leaving it at 7. After that, type-999 rewards are returned one item id at a time in
	/// ItemTable order. An empty or null result means all rewards have been shown.
	/// </summary>
	private List<ResponseItemDataParse.ItemInfo> GetNextViewItemList()
	{
		List<ResponseItemDataParse.ItemInfo> list = new List<ResponseItemDataParse.ItemInfo>();
		while ((list == null || list.Count == 0) && m_BonusItemType < BONUS_ORDER.Count)
		{
			list = ResponseItemDataParse.GetItemTypeList(m_ReportRewardList, BONUS_ORDER[m_BonusItemType]);
			m_BonusItemType++;
		}
		if (list == null || list.Count == 0)
		{
			M_item[] items = ItemTable.Get();
			while ((list == null || list.Count == 0) && m_BonusItemIDIdx < items.Length)
			{
				list = ResponseItemDataParse.GetItemTypeList(m_ReportRewardList, 999, items[m_BonusItemIDIdx].id);
				m_BonusItemIDIdx++;
			}
		}
		return list;
	}

	/// <summary>
	/// Shows the report count in the counter frame through a string-table format. A null or empty
	/// list shows 0.
	/// </summary>
	private void UpdateListItemNum()
	{
		if (m_ListNumText != null)
		{
			m_ListNumObj.SetActive(value: true);
			if (m_ReportDataList != null && m_ReportDataList.Count > 0)
			{
				m_ListNumText.SetText(string.Format(StringTable.Instance.GetText("menu_raid_report_list_max"), m_ReportDataList.Count));
			}
			else
			{
				m_ListNumText.SetText(string.Format(StringTable.Instance.GetText("menu_raid_report_list_max"), 0));
			}
		}
	}

	/// <summary>
	/// Presses the delete-all or claim-all button, only in UPDATE and only from its rest frames.
	/// </summary>
	private void TouchUIButtonBeganProc(MenuSpriteBase sprite)
	{
		if (GetPhase() != 4)
		{
			return;
		}
		MenuSprite menuSprite = (MenuSprite)sprite;
		string collisionName = sprite.GetCollisionName();
		switch (collisionName)
		{
		case "DltBtn":
		case "GetBtn":
			if (menuSprite.GetFrame() >= 14f)
			{
				menuSprite.Play(10, 13);
			}
			break;
		}
	}

	/// <summary>
	/// Always releases the button visually. An Ended touch while in UPDATE starts the delete
	/// confirmation or the claim-all request, according to the button's collision name.
	/// </summary>
	private void TouchUIButtonEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = (MenuSprite)sprite;
		if (menuSprite.GetFrame() < 14f)
		{
			menuSprite.Play(14, 19);
		}
		if (state != TouchScreen.TouchState.Ended)
		{
			return;
		}
		int phase = GetPhase();
		if (phase == 4)
		{
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			string collisionName = sprite.GetCollisionName();
			switch (collisionName)
			{
			case "DltBtn":
				SetPhase(13);
				break;
			case "GetBtn":
				SetPhase(16);
				break;
			}
		}
	}
}
