/*
 * Drives a scrollable list of the user's trail plans, shown either as a five-per-row icon grid or
 * as one wide row per plan. Each row lists the parts a plan needs, how many of each the user owns,
 * and its cost, and it enables a develop button only when both parts and money suffice. Init
 * builds shared text and fade materials, fills m_ItemDataList from UserHasTrailPlanManager, then
 * hands DrawItemSet, DrawItemUpdate and DrawItemClear to a MenuListItemManager, which calls them
 * as pooled rows scroll in and out. ListUpdate runs a phase loop: scrolling, a long press that
 * opens a robot status view, and a return to scrolling once that view finishes. A non-zero base
 * trail narrows the list to plans convertible from that robot and switches the rows to show
 * conversion costs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class MenuListTrailPlan : MenuListBase
{
	/// <summary>
	/// Row heights and widths for the two layouts. The name and param heights match the y offsets
	/// of -78 and -110 used for the icon texts in UpdateDrawItemThumbText.
	/// </summary>
	public const float TRAILPLAN_ICON_HEIGHT = 200f;

	public const float TRAILPLAN_ICON_WIDTH = 120f;

	public const float TRAILPLAN_ICON_NAME_HEIGHT = 78f;

	public const float TRAILPLAN_ICON_PARAM_HEIGHT = 110f;

	public const float TRAILPLAN_INFO_HEIGHT = 240f;

	public const int TRAILPLAN_INFO_LINE_NUM = 6;

	private const int TRAILPLAN_NUM_ONE_LINE = 5;

	private const int TRAILPLAN_LINE_NUM = 7;

	/// <summary>
	/// When set, the count text shows "owned/total" and icon params use ZUKAN_ID in place of
	/// BATTLE_TYPE as the preferred key.
	/// </summary>
	private bool m_IsLibrary;

	/// <summary>
	/// Robot id used as the conversion source. Zero means plain develop mode, with no convert
	/// filtering and a four-part row layout.
	/// </summary>
	private int m_BaseTrail;

	/// <summary>
	/// Black at 60% alpha on the GUI text shader, used as the plate behind the icon params via
	/// SetIconParamBG.
	/// </summary>
	private Material m_PlateMat;

	/// <summary>
	/// One material per FontColor, cloned in Init and shared by every row's texts.
	/// </summary>
	private Dictionary<FontColor, Material> m_FontMaterial;

	/// <summary>
	/// Cross-fading materials used when an icon shows two alternating params. Each entry fades one
	/// colour between opaque and invisible.
	/// </summary>
	private Dictionary<FadeMat, FadeMaterial> m_FadeMaterial;

	public MenuListTrailPlan(MenuSceneMain parent)
		: base(parent)
	{
	}

	protected override ListItem GetListItem()
	{
		return ListItem.Plan;
	}

	/// <summary>
	/// Info rows are 240 tall and icon cells 200. Resize and the position maths in DrawItemSet both
	/// depend on this switch.
	/// </summary>
	protected override float GetItemHeight()
	{
		return (!m_IsIconList) ? 240f : 200f;
	}

	protected override float GetItemWidth()
	{
		return 120f;
	}

	/// <summary>
	/// Must be called before ListUpdate or any draw callback, because it creates the materials,
	/// data list and item manager they read. m_ItemMax is first taken from the raw plan count, then
	/// replaced by the filtered count in InitDataList before the manager is sized.
	/// </summary>
	public void Init(float scroll_y, Vector2 ofs_list, Vector2 ofs, Vector2 size, SelectCallback proc = null, GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.GET, bool enable_takeoff = false, bool isLibrary = false, bool icon_list = true, int baseTrail = 0)
	{
		m_ItemMax = UserHasTrailPlanManager.Length();
		m_EnableTakeoff = enable_takeoff;
		m_IsLibrary = isLibrary;
		m_IsIconList = icon_list;
		m_BaseTrail = baseTrail;
		// Five icons per line in grid mode and one per line in info mode. Resize repeats this
		// choice.
		if (m_IsIconList)
		{
			m_ItemNumOneLine = 5;
		}
		else
		{
			m_ItemNumOneLine = 1;
		}
		m_ViewOfs = ofs;
		m_ViewSize = size;
		m_ListOfs = ofs_list;
		UpdateListOffset();
		// The plate material is created once per Init call.
		m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
		m_PlateMat.color = new Color(0f, 0f, 0f, 0.6f);
		m_FontMaterial = new Dictionary<FontColor, Material>();
		// Each font material is copied from the "Text" child of a freshly built menu text prefab,
		// which is destroyed straight away. This means every colour starts from the same base
		// material and differs only in its tint.
		foreach (FontColor value in Enum.GetValues(typeof(FontColor)))
		{
			GameObject gameObject = MenuSceneBase.InstantiateMenuText();
			m_FontMaterial[value] = new Material(gameObject.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
			UnityEngine.Object.Destroy(gameObject);
			switch (value)
			{
			case FontColor.White:
				m_FontMaterial[value].color = new Color(1f, 1f, 1f);
				break;
			case FontColor.Black:
				m_FontMaterial[value].color = new Color(0f, 0f, 0f);
				break;
			case FontColor.Yellow:
				m_FontMaterial[value].color = new Color(1f, 1f, 0.1f);
				break;
			case FontColor.Red:
				m_FontMaterial[value].color = new Color(1f, 0f, 0.1f);
				break;
			case FontColor.Cyan:
				m_FontMaterial[value].color = new Color(0.1f, 0.95f, 1f);
				break;
			case FontColor.Green:
				m_FontMaterial[value].color = new Color(0f, 1f, 0.3f);
				break;
			case FontColor.LightGreen:
				m_FontMaterial[value].color = new Color(0.2f, 1f, 0.4f);
				break;
			}
		}
		// All fade components sit on one object under m_ObjRoot, so they share the list root's
		// lifetime.
		GameObject fadeRoot = new GameObject();
		fadeRoot.transform.parent = base.m_ObjRoot.transform;
		m_FadeMaterial = new Dictionary<FadeMat, FadeMaterial>();
		foreach (FadeMat fadeMat in Enum.GetValues(typeof(FadeMat)))
		{
			m_FadeMaterial[fadeMat] = fadeRoot.AddComponent<FadeMaterial>();
			switch (fadeMat)
			{
			case FadeMat.WHITE_INVISIBLE:
				m_FadeMaterial[fadeMat].Init(new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 0f));
				break;
			case FadeMat.INVISIBLE_WHITE:
				m_FadeMaterial[fadeMat].Init(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f));
				break;
			case FadeMat.RED_INVISIBLE:
				m_FadeMaterial[fadeMat].Init(new Color(1f, 0f, 0.1f, 1f), new Color(1f, 0f, 0.1f, 0f));
				break;
			case FadeMat.INVISIBLE_RED:
				m_FadeMaterial[fadeMat].Init(new Color(1f, 0f, 0.1f, 0f), new Color(1f, 0f, 0.1f, 1f));
				break;
			case FadeMat.CYAN_INVISIBLE:
				m_FadeMaterial[fadeMat].Init(new Color(0.1f, 0.95f, 1f, 1f), new Color(0.1f, 0.95f, 1f, 0f));
				break;
			case FadeMat.INVISIBLE_CYAN:
				m_FadeMaterial[fadeMat].Init(new Color(0.1f, 0.95f, 1f, 0f), new Color(0.1f, 0.95f, 1f, 1f));
				break;
			case FadeMat.GREEN_INVISIBLE:
				m_FadeMaterial[fadeMat].Init(new Color(0f, 1f, 0.3f, 1f), new Color(0f, 1f, 0.3f, 0f));
				break;
			case FadeMat.INVISIBLE_GREEN:
				m_FadeMaterial[fadeMat].Init(new Color(0f, 1f, 0.3f, 0f), new Color(0f, 1f, 0.3f, 1f));
				break;
			}
		}
		m_ItemDataList = new List<DrawItem>();
		// InitDataList needs m_ItemDataList to exist, and it must run before the manager is
		// created so that m_ItemMax holds the filtered count.
		InitDataList(rule);
		m_ListItemManager = new MenuListItemManager();
		m_ListItemManager.Init(m_ItemName, m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y, ofs, size, DrawItemUpdate, DrawItemSet, DrawItemClear, enable_takeoff);
		// A null proc leaves any callback already stored in place.
		if (proc != null)
		{
			m_CallbackProc = proc;
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Called each frame by the owner. Phases follow LIST_PHASE: SCROLL (1) handles taps and long
	/// presses, DETAIL_INIT (4) builds the status view, and DETAIL (5) waits for the view to close
	/// and then returns to SCROLL.
	/// </summary>
	public void ListUpdate()
	{
		switch ((LIST_PHASE)base.m_Phase)
		{
		case LIST_PHASE.SCROLL:
		{
			// A true result is treated as a completed tap. The touched row index is resolved from
			// the collision name, and -1 means nothing was hit.
			if (m_ListItemManager.UpdateScroll())
			{
				int touchItemIdx = GetTouchItemIdx();
				if (touchItemIdx != -1 && m_CallbackProc != null)
				{
					m_CallbackProc(m_ItemDataList[touchItemIdx]);
				}
			}
			else if (m_ListItemManager.GetMenuScroll().IsLongPress())
			{
				int longPressIdx = GetTouchItemIdx();
				if (longPressIdx != -1)
				{
					// Any status view still alive from an earlier long press is destroyed before a
					// new one is requested.
					if (m_StatusViewBase != null)
					{
						UnityEngine.Object.Destroy(m_StatusViewBase.gameObject);
						m_StatusViewBase = null;
					}
					SetDetailIn(m_ItemDataList[longPressIdx], true);
					SetListPhase(4);
				}
			}
			break;
		}
		case LIST_PHASE.DETAIL_INIT:
			// The view is built only once the parent's menu fade ends, so this phase repeats each
			// frame until then.
			if (m_Parent.IsMenuFade())
			{
				break;
			}
			StatusViewRobo statusViewRobo = StatusViewRobo.Create(m_Parent, base.m_ObjRoot, "RoboStatus");
			bool is_krieger = false;
			// is_krieger is false here, so the id key is looked up for plan data. The else branch
			// passes that id on as the trail id, with level "1" and user trail id "-1".
			int dataTypeEachIdKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)m_StatusViewItem.data[(int)DrawItem.DATA.DATA_TYPE], is_krieger);
			string trail_id = "1";
			string trail_level = "1";
			string user_trail_id = "-1";
			if (is_krieger)
			{
				T_user_has_robot userRobot = UserHasTrailKriegerManager.Get(m_StatusViewItem.data[dataTypeEachIdKey]);
				if (userRobot == null)
				{
					userRobot = UserHasTrailKriegerManager.Get(1);
				}
				trail_id = userRobot.trail_id;
				trail_level = userRobot.trail_level;
				user_trail_id = userRobot.user_trail_id;
			}
			else
			{
				trail_id = m_StatusViewItem.data[dataTypeEachIdKey].ToString();
			}
			statusViewRobo.SetBtnPersonalEnable(m_EnableStatusPersonalBtn);
			statusViewRobo.SetLeftBtnEnable(m_EnableDetailDialogFavorite);
			statusViewRobo.SetView(trail_id, trail_level, user_trail_id);
			statusViewRobo.In();
			m_StatusViewBase = statusViewRobo;
			SetListPhase(5);
			break;
		case LIST_PHASE.DETAIL:
			// Closing the detail refreshes every visible row, since ownership or favourite state
			// may have changed while it was open.
			if (m_StatusViewBase.IsFinished())
			{
				SetDetailOut(true);
				m_ListItemManager.UpdateDrawItem();
				SetListPhase(1);
			}
			break;
		}
	}

	/// <summary>
	/// Only stores the phase. No enter or exit work runs here, so callers do any setup themselves,
	/// as the long-press branch does with SetDetailIn.
	/// </summary>
	public override void SetListPhase(int phase)
	{
		base.m_Phase = phase;
	}

	/// <summary>
	/// Rebuilds the list from scratch and then sorts it. m_ItemMax then equals the number of
	/// entries that survived filtering, not the raw plan count.
	/// </summary>
	protected override void InitDataList(GameDefine.SORT_RULE sort)
	{
		m_ItemDataList.Clear();
		List<T_user_has_robot_plan> user_has_trailplan_data = UserHasTrailPlanManager.Get();
		CreateTrailPlanDataList();
		DataListSort(sort);
		m_ItemMax = m_ItemDataList.Count;
		if (m_ListNumEnable)
		{
			UpdateListItemNumText();
		}
	}

	/// <summary>
	/// With enbale_box_space true (the default, and the only form used here), each plan passes
	/// through the base-trail convert filter, then the invisibility callback, and then gets its
	/// selectable and sort-priority slots filled. With false, the only rule applied is that plans
	/// whose create_at is "0" are skipped.
	/// </summary>
	private void CreateTrailPlanDataList(bool enbale_box_space = true)
	{
		List<T_user_has_robot_plan> user_has_trailplan_data = UserHasTrailPlanManager.Get();
		if (user_has_trailplan_data == null)
		{
			return;
		}
		int count = UserHasTrailPlanManager.Length();
		List<M_robot_convert> convert_list = null;
		// The convert list is fetched once, before the loop, for the base robot.
		if (m_BaseTrail != 0)
		{
			convert_list = RobotConvertTable.GetConvertList(m_BaseTrail.ToString());
		}
		m_ItemDataList.Clear();
		if (enbale_box_space)
		{
			for (int i = 0; i < count; i++)
			{
				DrawItem item = new DrawItem();
				DrawItem.ConvertArgToDrawItem(user_has_trailplan_data[i], ref item);
				if (m_BaseTrail != 0)
				{
					// In base-trail mode an empty or missing convert list drops every plan. For
					// example, a base robot with no conversions yields an empty list.
					if (convert_list == null || convert_list.Count == 0)
					{
						continue;
					}
					// A plan is kept only if its robot_id appears as a conversion target of the
					// base robot. The lambda reads i during Find, so it sees the current
					// iteration.
					M_robot_convert convert = convert_list.Find((M_robot_convert p) => p.robot_id == user_has_trailplan_data[i].robot_id);
					if (convert == null)
					{
						continue;
					}
				}
				if (m_IsInvisibleProc != null && m_IsInvisibleProc(item))
				{
					continue;
				}
				if (m_IsSelectableProc != null)
				{
					// The selectable and sort-priority slots are written before the add, so that
					// DataListSort and UpdateItemSelectable can read them.
					item.data[(int)DrawItem.DATA.SELECTABLE] = (int)m_IsSelectableProc(item);
				}
				if (m_SortPriorityProc != null)
				{
					item.data[(int)DrawItem.DATA.SORT_PRIORITY] = m_SortPriorityProc(item);
				}
				m_ItemDataList.Add(item);
			}
		}
		else if (count > 0)
		{
			foreach (T_user_has_robot_plan plan in user_has_trailplan_data)
			{
				if (plan.create_at != "0")
				{
					DrawItem item = new DrawItem();
					DrawItem.ConvertArgToDrawItem(plan, ref item);
					m_ItemDataList.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Runs on every refresh of a visible row. It rewrites the thumbnail texts and then reapplies
	/// the selectable state for the data entry.
	/// </summary>
	protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
	{
		UpdateDrawItemThumbText(item, request_data_index);
		UpdateItemSelectable(item, m_ItemDataList[request_data_index]);
	}

	/// <summary>
	/// Fills a pooled DrawObj for one data index. Child objects are built lazily the first time and
	/// reused afterwards, so every branch must set or hide each part it controls, or values from a
	/// previous entry stay on screen.
	/// </summary>
	protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		Vector3 localPosition = Vector3.zero;
		bool is_layer_update = false;
		bool is_create_root = false;
		bool is_parts_enough = false;
		bool is_enough = false;
		DrawItem drawItem = m_ItemDataList[request_data_index];
		bool is_takeoff = false;
		// Takeoff entries carry no plan, so they skip the parts and money checks and the detail
		// rows.
		if (drawItem.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.TAKEOFF)
		{
			is_takeoff = true;
		}
		if (!is_takeoff)
		{
			// With a base trail set, the parts check is for converting from that base rather than
			// for a fresh develop. In both cases the key is the robot id stored in data[(int)DrawItem.DATA.TRAILPLAN_ID].
			is_parts_enough = ((m_BaseTrail == 0) ? UserHasTrailPlanManager.IsDevelopPartsEnough(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID].ToString()) : UserHasTrailPlanManager.IsChangePartsEnough(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID].ToString(), m_BaseTrail.ToString()));
			// produce_money is stored as a string and parsed here. For example, money 5000 against
			// "3000" sets is_enough, while 2999 does not.
			if (UserStatusManager.GetUserMoney() >= int.Parse(UserHasTrailPlanManager.GetRobot(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID]).produce_money))
			{
				is_enough = true;
			}
		}
		// A new root forces a layer update, and it is the only time the touch handlers get
		// attached at the end of this method.
		if (item.m_Root == null)
		{
			is_create_root = true;
			is_layer_update = true;
			item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Root.transform.parent = m_ListItemManager.GetItemRoot().transform;
			item.m_Root.transform.localPosition = Vector3.zero;
		}
		if (item.m_Obj == null)
		{
			item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Obj.transform.parent = item.m_Root.transform;
			item.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
		}
		else
		{
			item.m_Obj.SetActive(true);
		}
		// The info background, develop button, 8 sprites and 15 texts are created hidden. The
		// layout code below decides which ones show for the current mode.
		if (item.m_InfoBG == null)
		{
			GameObject bgObj = MenuSceneBase.InstantiateMenuSsSprite();
			bgObj.transform.parent = item.m_Obj.transform;
			item.m_InfoBG = bgObj.GetComponent<MenuSprite>();
			item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/sekkeizu_bace_ssa");
			item.m_InfoBG.transform.localPosition = new Vector3(-64f, 114f, 20f);
			item.m_InfoBG.SetRenderEnable(false);
		}
		if (item.m_InfoBtn == null)
		{
			GameObject btnObj = MenuSceneBase.InstantiateMenuSsSprite();
			btnObj.transform.parent = item.m_Obj.transform;
			item.m_InfoBtn = btnObj.GetComponent<MenuSprite>();
			item.m_InfoBtn.SetPlayAtStart(false);
			item.m_InfoBtn.ChangeAnime("ssa/Menu/List/assets/button_kaihatu_anime_1_ssa");
			// The button's collision name is built from GetItemBtnColName plus the data index.
			// GetTouchBtnIdx parses that name back into the index.
			item.m_InfoBtn.transform.localPosition = new Vector3(450f, 84f, 0f);
			item.m_InfoBtn.SetRenderEnable(false);
			item.SetInfoBtnBeganProc(DevelopBtnBeganProc);
			item.SetInfoBtnEndedProc(DevelopBtnEndedProc);
		}
		if (item.m_InfoSprites == null)
		{
			item.m_InfoSprites = new Dictionary<int, MenuSprite>();
			// Eight sprites, one frame and one icon for each of up to four part rows, laid out as
			// PARAM_SPRITE.
			int sprite_num = 8;
			for (int i = 0; i < sprite_num; i++)
			{
				GameObject spriteObj = MenuSceneBase.InstantiateMenuSsSprite();
				spriteObj.transform.parent = item.m_Obj.transform;
				item.m_InfoSprites[i] = spriteObj.GetComponent<MenuSprite>();
			}
		}
		if (item.m_InfoParams == null)
		{
			item.m_InfoParams = new Dictionary<int, MenuText>();
			// Fifteen texts laid out as PARAM. The owned counts (3, 6, 9, 12) and the money (13)
			// are right-anchored so their digits line up. The state text (14) is centred, and all
			// others are left-aligned.
			int param_num = 15;
			for (int i = 0; i < param_num; i++)
			{
				GameObject textObj = MenuSceneBase.InstantiateMenuText();
				MenuSceneBase.SetLayer(textObj.gameObject, m_Layer);
				textObj.transform.parent = item.m_Obj.transform;
				item.m_InfoParams[i] = textObj.GetComponent<MenuText>();
				item.m_InfoParams[i].SetAlignment(TextAlignment.Center);
				item.m_InfoParams[i].SetShadow(false);
				item.m_InfoParams[i].gameObject.SetActive(false);
				if (i == 13 || i == 3 || i == 6 || i == 9 || i == 12)
				{
					item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleRight);
				}
				else if (i == 14)
				{
					item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleCenter);
				}
				else
				{
					item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleLeft);
				}
			}
		}
		if (init)
		{
			item.SetSpriteNew();
			item.m_RootSprite.Play();
			item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
		}
		if (!m_IsIconList)
		{
			item.m_InfoBG.SetRenderEnable(true);
			// Both checks must pass. An enabled button loops frames 0 to 9, and a disabled one
			// holds frame 20.
			if (is_parts_enough && is_enough)
			{
				item.m_InfoBtnEnable = true;
				item.m_InfoBtn.Play(0, 9);
			}
			else
			{
				item.m_InfoBtnEnable = false;
				item.m_InfoBtn.Stop(20);
			}
			item.m_InfoBtn.SetRenderEnable(true);
			item.m_InfoBtn.CreateCollision(GetItemBtnColName() + request_data_index.ToString());
		}
		else
		{
			item.m_InfoBG.SetRenderEnable(false);
			item.m_InfoBtn.SetRenderEnable(false);
		}
		// Icon mode hides every detail text and part row. Takeoff rows in info mode keep only the
		// background.
		if (m_IsIconList || is_takeoff)
		{
			for (int i = 0; i < 15; i++)
			{
				item.m_InfoParams[i].transform.gameObject.SetActive(false);
			}
			if (m_IsIconList)
			{
				item.m_InfoBG.SetRenderEnable(false);
				SetDetailParamVisible(item, 0, false);
				SetDetailParamVisible(item, 1, false);
				SetDetailParamVisible(item, 2, false);
				SetDetailParamVisible(item, 3, false);
			}
			else
			{
				item.m_InfoBG.SetRenderEnable(true);
			}
		}
		else if (!m_IsIconList)
		{
			// Looked up with the current m_BaseTrail even in develop mode. It is only read when
			// m_BaseTrail is non-zero.
			M_robot_convert convert = RobotConvertTable.Get(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID].ToString(), m_BaseTrail.ToString());
			M_robot robot = RobotTable.Get(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID]);
			item.m_InfoParams[0].SetText(StringTable.Instance.GetText(robot.name_text_id));
			item.m_InfoParams[0].transform.localPosition = new Vector3(-52f, 84f, -20f);
			item.m_InfoParams[0].transform.transform.gameObject.SetActive(true);
			Color color = new Color(1f, 1f, 1f);
			if (!is_enough)
			{
				color = new Color(1f, 0f, 0f);
			}
			item.m_InfoParams[13].SetColor(color);
			item.m_InfoParams[13].SetText(robot.produce_money);
			item.m_InfoParams[13].transform.localPosition = new Vector3(176f, -94f, -20f);
			item.m_InfoParams[13].transform.transform.gameObject.SetActive(true);
			string text = string.Empty;
			Color state_color = new Color(1f, 1f, 1f);
			FontColor font_id = FontColor.White;
			// The money error wins over the parts error. When both are short, the state reads as
			// the money error in red.
			if (!is_enough)
			{
				text = StringTable.Instance.GetText("menu_develop_money_error");
				state_color = new Color(1f, 0f, 0f);
				font_id = FontColor.Red;
			}
			else if (!is_parts_enough)
			{
				text = StringTable.Instance.GetText("menu_develop_parts_error");
				state_color = new Color(1f, 0f, 0f);
				font_id = FontColor.Red;
			}
			else
			{
				text = StringTable.Instance.GetText("menu_develop_ok");
			}
			item.m_InfoParams[14].SetText(text);
			item.m_InfoParams[14].SetMaterial(m_FontMaterial[font_id]);
			item.m_InfoParams[14].transform.localPosition = new Vector3(356f, -94f, -20f);
			item.m_InfoParams[14].transform.transform.gameObject.SetActive(true);
			// Conversion layout. Row 0 shows the base robot with how many the user owns, and row 1
			// shows the attached part with an icon chosen from its type string. Any unknown type
			// falls back to the TK icon.
			if (m_BaseTrail != 0)
			{
				M_robot baseRobot = RobotTable.Get(m_BaseTrail);
				if (convert != null && robot != null)
				{
					M_robot_parts parts_single = RobotPartsTable.Get(convert.attach_robot_parts_id);
					PARTS_ICON type;
					switch (parts_single.type)
					{
					case "head":
						type = PARTS_ICON.HEAD;
						break;
					case "body":
						type = PARTS_ICON.BODY;
						break;
					case "leg":
						type = PARTS_ICON.LEG;
						break;
					case "arm":
						type = PARTS_ICON.ARM;
						break;
					default:
						type = PARTS_ICON.TK;
						break;
					}
					SetDetailParam(item, 0, PARTS_ICON.TK, StringTable.Instance.GetText(baseRobot.name_text_id), UserHasTrailKriegerManager.GetTrailOwnNum(baseRobot.id).ToString());
					SetDetailParam(item, 1, type, StringTable.Instance.GetText(parts_single.name_text_id), UserHasPartsManager.GetPartsOwnNum(parts_single.id).ToString());
				}
				else
				{
					Debug.Log("Convert data is null !!!!");
				}
			}
			else if (robot != null)
			{
				// Develop layout. Rows 0 to 3 show the head, body, arm and leg parts, and j
				// doubles as the PARTS_ICON frame in that same order. A part id of "-1" or a
				// missing part hides its row.
				for (int j = 0; j < 4; j++)
				{
					string parts_id = string.Empty;
					int parts_no = j + 1;
					switch (parts_no)
					{
					case 1:
						parts_id = robot.parts_head_id;
						break;
					case 2:
						parts_id = robot.parts_body_id;
						break;
					case 3:
						parts_id = robot.parts_arm_id;
						break;
					case 4:
						parts_id = robot.parts_leg_id;
						break;
					}
					M_robot_parts parts = RobotPartsTable.Get(parts_id);
					if (parts_id != "-1" && parts != null)
					{
						SetDetailParam(item, j, (PARTS_ICON)j, StringTable.Instance.GetText(parts.name_text_id), UserHasPartsManager.GetPartsOwnNum(parts.id).ToString());
					}
					else
					{
						SetDetailParamVisible(item, j, false);
					}
				}
			}
		}
		// Grid placement. For example, index 7 gives x = (7 % 5) * 120 = 240 and y = -(7 / 5) *
		// 200 = -200, before m_Ofs is added.
		if (m_IsIconList)
		{
			localPosition.x = (request_data_index % 5) * GetItemWidth();
			localPosition.y = -(request_data_index / 5) * GetItemHeight();
			localPosition.x += m_Ofs.x;
			localPosition.y += m_Ofs.y;
		}
		else
		{
			localPosition.x = 0f;
			// Info placement stacks rows downward. For example, index 3 gives y = -720.
			localPosition.y = -request_data_index * GetItemHeight();
			localPosition.x += m_Ofs.x;
			localPosition.y += m_Ofs.y;
		}
		item.m_Root.transform.localPosition = localPosition;
		if (is_takeoff)
		{
			if (item.SetIconTakeoff())
			{
				is_layer_update = true;
			}
		}
		else
		{
			if (item.SetIconTrailPlan(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID], m_IsIconList))
			{
				is_layer_update = true;
			}
			// Plans tied to a main raid get a raid-attacker badge keyed by the boss category.
			T_raid_killer mainRaid = RaidAttackerManager.GetMainRaid(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID]);
			if (mainRaid != null && item.SetSpriteRaidAttacker(true, int.Parse(mainRaid.boss_category_id)))
			{
				is_layer_update = true;
			}
		}
		item.m_IconRoot.CreateCollision(GetItemColName() + request_data_index.ToString());
		string name = GetItemColName() + request_data_index.ToString();
		Vector3 offset = Vector3.zero;
		if (!m_IsIconList)
		{
			offset.x = MenuListBase.INFO_COL_OFFSET_X;
		}
		// In info mode the touch area is shifted by INFO_COL_OFFSET_X and resized to
		// INFO_COL_WIDTH by the row height plus INFO_COL_HEIGHT_SHORT.
		item.m_IconRoot.CreateCollision(name, offset);
		if (!m_IsIconList)
		{
			TouchCollisionManager.Instance.SetSize(name, new Vector2(MenuListBase.INFO_COL_WIDTH, GetItemHeight() + MenuListBase.INFO_COL_HEIGHT_SHORT));
		}
		DrawItemUpdate(item, request_data_index);
		// The layer is applied after all children exist, so newly created sprites render on the
		// list's layer.
		if (is_layer_update)
		{
			MenuSceneBase.SetLayer(item.m_Root, m_Layer);
		}
		if (is_create_root)
		{
			item.m_IconRoot.m_TouchBeganProc = ItemTouchBeganProc;
			item.m_IconRoot.m_TouchMovedProc = ItemTouchMovedProc;
			item.m_IconRoot.m_TouchEndedProc = ItemTouchEndedProc;
		}
	}

	/// <summary>
	/// Row idx uses texts idx*3+1 (name), +2 (the "所持:" label) and +3 (count), plus sprites idx*2
	/// (frame) and idx*2+1 (icon). For example, idx 2 uses texts 7, 8 and 9 and sprites 4 and 5, at
	/// y = 42 - 68 = -26.
	/// </summary>
	private void SetDetailParam(MenuListItemManager.DrawObj item, int idx, PARTS_ICON icon, string parts_name, string num)
	{
		int key = idx * 3 + 1;
		item.m_InfoParams[key].SetCharacterSize(10f);
		item.m_InfoParams[key].SetText(parts_name);
		item.m_InfoParams[key].transform.localPosition = new Vector3(94f, 42f - 34f * idx, -20f);
		item.m_InfoParams[key].SetRenderEnable(true, false);
		item.m_InfoParams[key].transform.transform.gameObject.SetActive(true);
		// Long part names are squeezed horizontally. A name of 18 or more characters gets size 9.8
		// and x scale 0.8, and one of 16 or 17 characters gets x scale 0.9.
		if (parts_name.Length > 17)
		{
			item.m_InfoParams[key].SetCharacterSize(9.8f);
			item.m_InfoParams[key].transform.localScale = new Vector3(0.8f, 1f, 1f);
		}
		else if (parts_name.Length > 15)
		{
			item.m_InfoParams[key].transform.localScale = new Vector3(0.9f, 1f, 1f);
		}
		item.m_InfoParams[(key + 1)].SetText("所持:");
		item.m_InfoParams[(key + 1)].transform.localPosition = new Vector3(434f, 42f - 34f * idx, -20f);
		item.m_InfoParams[(key + 1)].SetRenderEnable(true, false);
		item.m_InfoParams[(key + 1)].transform.transform.gameObject.SetActive(true);
		// An owned count of exactly "0" is drawn in red.
		if (num == "0")
		{
			item.m_InfoParams[(key + 2)].SetMaterial(m_FontMaterial[FontColor.Red]);
		}
		else
		{
			item.m_InfoParams[(key + 2)].SetMaterial(m_FontMaterial[FontColor.White]);
		}
		item.m_InfoParams[(key + 2)].SetText(num);
		item.m_InfoParams[(key + 2)].transform.localPosition = new Vector3(534f, 42f - 34f * idx, -20f);
		item.m_InfoParams[(key + 2)].SetRenderEnable(true, false);
		item.m_InfoParams[(key + 2)].transform.transform.gameObject.SetActive(true);
		item.m_InfoSprites[idx * 2].ChangeAnime("ssa/Menu/List/assets/sekkeizu_waku_anime_1_ssa");
		item.m_InfoSprites[idx * 2].transform.localPosition = new Vector3(258f, 42f - 34f * idx, -15f);
		item.m_InfoSprites[idx * 2].SetRenderEnable(true);
		item.m_InfoSprites[idx * 2 + 1].SetPlayAtStart(false);
		item.m_InfoSprites[idx * 2 + 1].ChangeAnime("ssa/Menu/List/assets/sekkeizu_icon_anime_1_ssa");
		// The icon sprite is held on the frame given by the PARTS_ICON value, not played.
		item.m_InfoSprites[idx * 2 + 1].Stop((int)icon);
		item.m_InfoSprites[idx * 2 + 1].transform.localPosition = new Vector3(70f, 42f - 34f * idx, -15f);
		item.m_InfoSprites[idx * 2 + 1].SetRenderEnable(true);
	}

	/// <summary>
	/// Uses the same index layout as SetDetailParam. The three texts follow visible, while both
	/// sprites are switched off in either case. ContainsKey guards allow calls on rows whose
	/// entries were never created.
	/// </summary>
	private void SetDetailParamVisible(MenuListItemManager.DrawObj item, int idx, bool visible)
	{
		int key = idx * 3 + 1;
		if (item.m_InfoParams.ContainsKey(key))
		{
			item.m_InfoParams[key].SetRenderEnable(visible, false);
		}
		if (item.m_InfoParams.ContainsKey(key + 1))
		{
			item.m_InfoParams[key + 1].SetRenderEnable(visible, false);
		}
		if (item.m_InfoParams.ContainsKey(key + 2))
		{
			item.m_InfoParams[key + 2].SetRenderEnable(visible, false);
		}
		if (item.m_InfoSprites.ContainsKey(idx * 2))
		{
			item.m_InfoSprites[idx * 2].SetRenderEnable(false);
		}
		if (item.m_InfoSprites.ContainsKey(idx * 2 + 1))
		{
			item.m_InfoSprites[idx * 2 + 1].SetRenderEnable(false);
		}
	}

	/// <summary>
	/// Lazily builds the icon name text and two param texts. In info mode it hides them, and in
	/// icon mode it fills them for the entry.
	/// </summary>
	private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index)
	{
		if (item.m_IconName == null)
		{
			GameObject nameObj = MenuSceneBase.InstantiateMenuText();
			MenuSceneBase.SetLayer(nameObj.gameObject, m_Layer);
			nameObj.transform.parent = item.m_Obj.transform;
			nameObj.transform.localPosition = new Vector3(0f, -78f, -50f);
			item.m_IconName = nameObj.GetComponent<MenuText>();
			item.m_IconName.SetAnchor(TextAnchor.MiddleCenter);
			item.m_IconName.SetAlignment(TextAlignment.Center);
			item.m_IconName.SetShadow(false);
		}
		if (item.m_IconParams == null)
		{
			item.m_IconParams = new Dictionary<int, MenuText>();
			for (int i = 0; i < 2; i++)
			{
				GameObject paramObj = MenuSceneBase.InstantiateMenuText();
				MenuSceneBase.SetLayer(paramObj.gameObject, m_Layer);
				paramObj.transform.parent = item.m_Obj.transform;
				paramObj.transform.localPosition = new Vector3(0f, -110f, -50f);
				item.m_IconParams[i] = paramObj.GetComponent<MenuText>();
				item.m_IconParams[i].SetCharacterSize(10f);
				item.m_IconParams[i].SetAnchor(TextAnchor.MiddleCenter);
				item.m_IconParams[i].SetAlignment(TextAlignment.Center);
				item.m_IconParams[i].SetShadow(false);
				item.m_IconParams[i].SetRenderEnable(false, false);
			}
		}
		if (!m_IsIconList)
		{
			item.m_IconName.SetRenderEnable(false, false);
			item.m_IconParams[0].SetRenderEnable(false, false);
			item.m_IconParams[1].SetRenderEnable(false, false);
			if (item.m_IconParamBG != null)
			{
				item.m_IconParamBG.SetVisible(false);
			}
		}
		else
		{
			DrawItem drawItem = m_ItemDataList[request_data_index];
			if (drawItem.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.DRAW_TRAILPLAN || drawItem.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.USER_HAS_TRAILPLAN)
			{
				M_robot robot = RobotTable.Get(drawItem.data[(int)DrawItem.DATA.TRAILPLAN_ID]);
				string text = StringTable.Instance.GetText(robot.weapon_main_name_id);
				item.m_IconName.SetText(text);
				// Names of six or more characters drop from size 8 to 7.
				if (text.Length >= 6)
				{
					item.m_IconName.SetCharacterSize(7f);
				}
				else
				{
					item.m_IconName.SetCharacterSize(8f);
				}
				// attr_id 1 is drawn in red, 2 in cyan and 3 in green. Any other value leaves the
				// material unchanged.
				switch (int.Parse(robot.attr_id))
				{
				case 1:
					item.m_IconName.SetMaterial(m_FontMaterial[FontColor.Red]);
					break;
				case 3:
					item.m_IconName.SetMaterial(m_FontMaterial[FontColor.Green]);
					break;
				case 2:
					item.m_IconName.SetMaterial(m_FontMaterial[FontColor.Cyan]);
					break;
				}
				item.m_IconName.SetRenderEnable(true, false);
			}
			int[] param_keys = new int[2];
			// A second key of -1 means a single param is shown. Otherwise the two params alternate
			// through opposite fade materials, one fading out while the other fades in.
			GetDrawItemThumbParamKey((DrawItem.DATA_TYPE)drawItem.data[(int)DrawItem.DATA.DATA_TYPE], out param_keys[0], out param_keys[1], m_IsLibrary ? DrawItem.DATA.ZUKAN_ID : DrawItem.DATA.BATTLE_TYPE, m_IsLibrary);
			bool is_single = param_keys[1] == -1;
			// Only a BATTLE_TYPE key is tinted, using the same 1, 2 and 3 colour mapping as the
			// name. Every other key stays white.
			if (is_single)
			{
				FontColor material = FontColor.White;
				switch ((DrawItem.DATA)param_keys[0])
				{
				case DrawItem.DATA.BATTLE_TYPE:
					if (drawItem.data[param_keys[0]] == 1)
					{
						material = FontColor.Red;
					}
					else if (drawItem.data[param_keys[0]] == 3)
					{
						material = FontColor.Green;
					}
					else if (drawItem.data[param_keys[0]] == 2)
					{
						material = FontColor.Cyan;
					}
					break;
				}
				item.m_IconParams[0].SetRenderEnable(true, false);
				item.m_IconParams[0].SetMaterial(m_FontMaterial[material]);
				item.m_IconParams[0].SetText(GetThumbParamText(drawItem, (DrawItem.DATA)param_keys[0]));
				item.m_IconParams[1].SetRenderEnable(false, false);
			}
			else
			{
				FadeMat mat = FadeMat.WHITE_INVISIBLE;
				FadeMat mat2 = FadeMat.INVISIBLE_WHITE;
				switch ((DrawItem.DATA)param_keys[0])
				{
				case DrawItem.DATA.BATTLE_TYPE:
					if (drawItem.data[param_keys[0]] == 1)
					{
						mat = FadeMat.RED_INVISIBLE;
					}
					else if (drawItem.data[param_keys[0]] == 3)
					{
						mat = FadeMat.GREEN_INVISIBLE;
					}
					else if (drawItem.data[param_keys[0]] == 2)
					{
						mat = FadeMat.CYAN_INVISIBLE;
					}
					break;
				}
				switch ((DrawItem.DATA)param_keys[1])
				{
				case DrawItem.DATA.BATTLE_TYPE:
					if (drawItem.data[param_keys[1]] == 1)
					{
						mat2 = FadeMat.INVISIBLE_RED;
					}
					else if (drawItem.data[param_keys[1]] == 3)
					{
						mat2 = FadeMat.INVISIBLE_GREEN;
					}
					else if (drawItem.data[param_keys[1]] == 2)
					{
						mat2 = FadeMat.INVISIBLE_CYAN;
					}
					break;
				}
				item.m_IconParams[0].SetRenderEnable(true, false);
				item.m_IconParams[0].SetMaterial(m_FadeMaterial[mat].GetMaterial());
				item.m_IconParams[0].SetText(GetThumbParamText(drawItem, (DrawItem.DATA)param_keys[0]));
				item.m_IconParams[1].SetRenderEnable(true, false);
				item.m_IconParams[1].SetMaterial(m_FadeMaterial[mat2].GetMaterial());
				item.m_IconParams[1].SetText(GetThumbParamText(drawItem, (DrawItem.DATA)param_keys[1]));
			}
			// The dark plate sits behind both params at the same -110 offset as the texts.
			item.SetIconParamBG(95f, 30f, new Vector3(0f, -110f, 0f), m_PlateMat);
		}
	}

	/// <summary>
	/// Releases a row leaving view. It removes the item's touch collision by name, and it also
	/// removes the button collision when the info parts were ever built.
	/// </summary>
	protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index)
	{
		TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
		item.Clear();
		if (item.m_InfoParams != null)
		{
			item.SpriteClear();
		}
		if (item.m_InfoBtn != null)
		{
			item.m_InfoBtn.RemoveCollision();
		}
	}

	/// <summary>
	/// In library mode the text reads "0/N", where N is the number of owned plans. Otherwise it
	/// shows m_ItemMax alone, because sum stays 0. For example, 8 filtered items show "8".
	/// </summary>
	public override void UpdateListItemNumText()
	{
		if (m_ListNumText != null)
		{
			int current = 0;
			int sum = 0;
			if (m_IsLibrary)
			{
				current = 0;
				sum = UserHasTrailPlanManager.Get().Count;
			}
			else
			{
				current = m_ItemMax;
				sum = 0;
			}
			if (sum != 0)
			{
				m_ListNumText.SetText(current.ToString() + '/' + sum.ToString());
			}
			else
			{
				m_ListNumText.SetText(current.ToString());
			}
		}
	}

	/// <summary>
	/// The pressed animation plays on frames 10 to 15, and only for an enabled button.
	/// </summary>
	private void DevelopBtnBeganProc(MenuListItemManager.DrawObj obj)
	{
		if (obj.m_InfoBtnEnable)
		{
			obj.m_InfoBtn.Play(10, 15);
		}
	}

	/// <summary>
	/// A release counts only when the touch ended normally while the list is in phase 1 (SCROLL).
	/// It then plays frames 15 to 19 and passes the row's data to m_CallbackProc. Any other release
	/// returns the button to its idle loop of 0 to 9.
	/// </summary>
	private void DevelopBtnEndedProc(MenuListItemManager.DrawObj obj, TouchScreen.TouchState state)
	{
		if (obj.m_InfoBtnEnable)
		{
			if (state == TouchScreen.TouchState.Ended && m_Phase == 1)
			{
				obj.m_InfoBtn.Play(15, 19);
				int touchBtnIdx = GetTouchBtnIdx();
				if (touchBtnIdx != -1)
				{
					m_CallbackProc(m_ItemDataList[touchBtnIdx]);
				}
			}
			else
			{
				obj.m_InfoBtn.Play(0, 9);
			}
		}
	}

	/// <summary>
	/// Strips the button prefix from the touched collision name and parses the rest. For example,
	/// prefix+"12" returns 12, and a name without the prefix returns -1.
	/// </summary>
	private int GetTouchBtnIdx()
	{
		string touchItemName = m_ListItemManager.GetMenuScroll().GetTouchItemName();
		int result = -1;
		if (touchItemName != string.Empty)
		{
			int name_pos = touchItemName.IndexOf(GetItemBtnColName());
			if (name_pos != -1)
			{
				result = int.Parse(touchItemName.Replace(GetItemBtnColName(), string.Empty));
			}
		}
		return result;
	}

	/// <summary>
	/// Only flips the flag and scales the sprite. Row layout changes only when Resize runs.
	/// </summary>
	private void ListSwitchTouchBeganProc(MenuSpriteBase sprite)
	{
		m_IsIconList = !m_IsIconList;
		sprite.transform.localScale = new Vector3(1f, 1.05f, 1f);
	}

	private void ListSwitchTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		sprite.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Rebuilds the layout for the current mode. m_ItemMax ends as the filtered data count,
	/// overriding the raw count read first.
	/// </summary>
	protected override void Resize(bool reset_scroll)
	{
		m_ItemMax = UserHasTrailPlanManager.Length();
		if (m_IsIconList)
		{
			m_ItemNumOneLine = 5;
		}
		else
		{
			m_ItemNumOneLine = 1;
		}
		m_ItemMax = m_ItemDataList.Count;
		float scrollOffset = 0f;
		if (!reset_scroll)
		{
			scrollOffset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float scrollUpperOffset = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float scrollLowerOffset = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float listCameraSizeH = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			float calcScrollHeight = m_ListItemManager.GetCalcScrollHeight(m_ItemMax, m_ItemNumOneLine, GetItemHeight());
			float scrollRange = calcScrollHeight - listCameraSizeH;
			// Keeps the same relative scroll position under the new geometry. For example, an
			// upper offset of 100 and a lower offset of 300 with a scroll height of 2000 and a
			// camera height of 800 give 100/400 * -1200 = -300.
			scrollOffset = scrollUpperOffset / (scrollUpperOffset + scrollLowerOffset) * -scrollRange;
		}
		UpdateListOffset();
		m_ListItemManager.ItemResize(m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scrollOffset, m_ViewOfs, m_ViewSize);
	}

	/// <summary>
	/// The smaller of the item count and the number of rows that fit in the window.
	/// </summary>
	public int GetItemNum()
	{
		return (m_ItemMax >= m_ListItemManager.GetItemNumWindow()) ? m_ListItemManager.GetItemNumWindow() : m_ItemMax;
	}

	public void SetListSwitch(bool is_icon_list)
	{
	}

	public bool GetListSwitch()
	{
		return m_IsIconList;
	}

	/// <summary>
	/// Each pair fades one colour in opposite directions, so a param using X_INVISIBLE and one
	/// using INVISIBLE_X cross-fade together.
	/// </summary>
	private enum FadeMat
	{
		WHITE_INVISIBLE = 0,
		INVISIBLE_WHITE = 1,
		RED_INVISIBLE = 2,
		INVISIBLE_RED = 3,
		CYAN_INVISIBLE = 4,
		INVISIBLE_CYAN = 5,
		GREEN_INVISIBLE = 6,
		INVISIBLE_GREEN = 7
	}

	private enum FontColor
	{
		White = 0,
		Black = 1,
		Yellow = 2,
		Red = 3,
		Cyan = 4,
		Green = 5,
		LightGreen = 6
	}

	/// <summary>
	/// These values match the integers passed to SetListPhase and compared against m_Phase.
	/// </summary>
	public enum LIST_PHASE
	{
		NONE = 0,
		SCROLL = 1,
		SORT_SETTING = 2,
		SORT = 3,
		DETAIL_INIT = 4,
		DETAIL = 5
	}

	/// <summary>
	/// Index layout of m_InfoParams: the name, then a name, label and count triple for each of four
	/// part rows, then money and state text.
	/// </summary>
	private enum PARAM
	{
		NAME = 0,
		PARTS1_NAME = 1,
		PARTS1_HAS = 2,
		PARTS1_NUM = 3,
		PARTS2 = 4,
		PARTS2_HAS = 5,
		PARTS2_NUM = 6,
		PARTS3 = 7,
		PARTS3_HAS = 8,
		PARTS3_NUM = 9,
		PARTS4 = 10,
		PARTS4_HAS = 11,
		PARTS4_NUM = 12,
		MONEY = 13,
		STATE_TEXT = 14,
		MAX = 15
	}

	/// <summary>
	/// Index layout of m_InfoSprites: a frame and an icon for each of the four part rows.
	/// </summary>
	private enum PARAM_SPRITE
	{
		PARTS_BG1 = 0,
		PARTS_ICON1 = 1,
		PARTS_BG2 = 2,
		PARTS_ICON2 = 3,
		PARTS_BG3 = 4,
		PARTS_ICON3 = 5,
		PARTS_BG4 = 6,
		PARTS_ICON4 = 7,
		MAX = 8
	}

	/// <summary>
	/// Frame numbers in the parts icon animation. HEAD to LEG follow the develop row order, and TK
	/// marks a whole robot or an unknown part type.
	/// </summary>
	private enum PARTS_ICON
	{
		HEAD = 0,
		BODY = 1,
		ARM = 2,
		LEG = 3,
		TK = 4
	}
}
