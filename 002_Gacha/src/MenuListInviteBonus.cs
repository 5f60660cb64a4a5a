/*
 * Shows the invite-bonus entries as a fixed five-per-row icon grid. Init counts the entries,
 * builds tinted and fading text materials, fills m_ItemDataList from InviteBonusDataManager
 * through InitDataList, and then gives MenuListItemManager the DrawItemUpdate, DrawItemSet and
 * DrawItemClear callbacks that bind visible cells to list entries. Each cell shows a large or
 * small cube sprite chosen from its invite count, with one or two text lines beneath it.
 * ListUpdate polls scrolling, forwards taps to the select callback and leaves the ITEM_INFO phase
 * once the detail view closes.
 */
using UnityEngine;
using System.Collections.Generic;

//! 友達紹介ボーナス一覧
internal class MenuListInviteBonus : MenuListBase {

	// blank_line of MenuListItemManager.Init: no blank line before the bonus list.
	enum LIST_ORDER {
		INVITEBOUNUS = 0,
	}

	// The item kind stored under DrawItem.DATA.DATA_TYPE for a bonus panel.
	enum PanelParts {
		INVITE_BONUS = (int)DrawItem.DATA_TYPE.INVITE_BONUS,
	}

	/// <summary>
	/// Every cell is 120 wide and 190 tall, and the text under the icon sits 65 below its centre.
	/// </summary>
	public const	float	ITEM_ICON_HEIGHT	= 190.0f;	//アイコン表示時の要素の高さ
	public const	float	ITEM_ICON_WIDTH		= 120.0f;	//アイコン表示時の要素の幅
	public const	float	ITEM_ICON_PARAM_HEIGHT	= 65.0f;

	private const	int		ITEM_NUM_ONE_LINE	= 5;	//!< 一行の表示数
	private const	int		ITEM_LINE_NUM		= 7;	//!< 一ページの行数

	private Material m_PlateMat;

	private Dictionary<FontColor, Material> m_FontMaterial;		//!< カラーフォントマテリアル
	private Dictionary<FadeMat, FadeMaterial> m_FadeMaterial;	//!< フェードマテリアル

	/// <summary>
	/// フェードマテリアルの種類。
	/// </summary>
	private enum FadeMat {
		/// <summary>
		/// Each value names the start and end colours given to its FadeMaterial in Init:
		/// X_INVISIBLE fades alpha from 1 to 0, and INVISIBLE_X fades it from 0 to 1.
		/// </summary>
		WHITE_INVISIBLE,
		INVISIBLE_WHITE,
		YELLOW_INVISIBLE,
		INVISIBLE_YELLOW,
		RED_INVISIBLE,
		CYAN_INVISIBLE,
		GREEN_INVISIBLE,
	}

	/// <summary>
	/// 使用するフォントカラー。
	/// </summary>
	private enum FontColor {
		White,
		Black,
		Yellow,
		Red,
		Cyan,
		Green,
	}

	public MenuListInviteBonus(MenuSceneMain parent) : base(parent) {
	}

	//リスト状態。
	public enum LIST_PHASE {
		NONE		= 0,	//何もしていない
		SCROLL		= 1,	//一覧表示状態。
		ITEM_INFO	= 2,	//アイテム詳細画面状態。
	}

	/// <summary>
	/// リストアイテムタイプを取得。
	/// ListBaseで使用するよう。
	/// </summary>
	/// <returns></returns>
	protected override ListItem GetListItem() {
		return ListItem.InviteBonus;
	}

	/// <summary>
	/// 要素の高さを取得。
	/// </summary>
	/// <returns></returns>
	protected override float GetItemHeight() {
		//アイコン表示限定。
		return ITEM_ICON_HEIGHT;
	}

	/// <summary>
	/// 要素の幅を取得。
	/// </summary>
	/// <returns></returns>
	protected override float GetItemWidth() {
		return ITEM_ICON_WIDTH;
	}

	/// <summary>
	/// リスト初期化。
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="scroll_y">Scroll_y.</param>
	/// <param name="proc">Proc.</param>
	/// <param name="rule">Sort_rule.</param>
	public void Init(MenuSceneMain parent, float scroll_y, Vector2 ofs_list, Vector2 ofs, Vector2 size, SelectCallback proc = null, GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.GET) {

		//紹介ボーナスデータ数。
		m_ItemMax	= InviteBonusDataManager.Get().Length;

		//一行の箱数。
		m_ItemNumOneLine = ITEM_NUM_ONE_LINE;

		//リストのオフセットなどを取得。
		m_ViewOfs	= ofs;
		m_ViewSize	= size;
		m_ListOfs	= ofs_list;
		UpdateListOffset();

		m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
		m_PlateMat.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);

		//マテリアル初期化
		m_FontMaterial = new Dictionary<FontColor, Material>();
		// Each tint is copied from the Text child's MeshRenderer material of a temporary MenuText,
		// which is destroyed right away, so every colour starts from the stock text material.
		foreach (FontColor sc in System.Enum.GetValues(typeof(FontColor))) {
			var font	= MenuSceneBase.InstantiateMenuText();
			m_FontMaterial[sc] = new Material(font.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
			Object.Destroy(font);
			switch(sc) {
			case FontColor.White:
				m_FontMaterial[sc].color = new Color(1.0f, 1.0f, 1.0f);
				break;
			case FontColor.Black:
				m_FontMaterial[sc].color = new Color(0.0f, 0.0f, 0.0f);
				break;
			case FontColor.Yellow:
				m_FontMaterial[sc].color = new Color(1.0f, 1.0f, 0.1f);
				break;
			case FontColor.Red:
				m_FontMaterial[sc].color = new Color(1.0f, 0.0f, 0.1f);
				break;
			case FontColor.Cyan:
				m_FontMaterial[sc].color = new Color(0.1f, 0.95f, 1.0f);
				break;
			case FontColor.Green:
				m_FontMaterial[sc].color = new Color(0.0f, 1.0f, 0.3f);
				break;
			}
		}

		//フェードマテリアル初期化
		var fade_if_src	= new GameObject();
		// All fade components sit on one helper object parented under m_ObjRoot, so destroying the
		// list root also destroys them.
		fade_if_src.transform.parent		= m_ObjRoot.transform;
		m_FadeMaterial	= new Dictionary<FadeMat, FadeMaterial>();
		foreach (FadeMat fm in System.Enum.GetValues(typeof(FadeMat))) {
			m_FadeMaterial[fm] = fade_if_src.AddComponent<FadeMaterial>();
			switch(fm) {
			case FadeMat.WHITE_INVISIBLE:
				m_FadeMaterial[fm].Init(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f));
				break;
			case FadeMat.INVISIBLE_WHITE:
				m_FadeMaterial[fm].Init(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f));
				break;
			case FadeMat.YELLOW_INVISIBLE:
				m_FadeMaterial[fm].Init(new Color(1.0f, 1.0f, 0.1f, 1.0f), new Color(1.0f, 1.0f, 0.1f, 0.0f));
				break;
			case FadeMat.INVISIBLE_YELLOW:
				m_FadeMaterial[fm].Init(new Color(1.0f, 1.0f, 0.1f, 0.0f), new Color(1.0f, 1.0f, 0.1f, 1.0f));
				break;
			case FadeMat.RED_INVISIBLE:
				m_FadeMaterial[fm].Init(new Color(1.0f, 0.0f, 0.1f, 1.0f), new Color(1.0f, 0.0f, 0.1f, 0.0f));
				break;
			case FadeMat.CYAN_INVISIBLE:
				m_FadeMaterial[fm].Init(new Color(0.1f, 0.95f, 1.0f, 1.0f), new Color(0.1f, 0.95f, 1.0f, 0.0f));
				break;
			case FadeMat.GREEN_INVISIBLE:
				m_FadeMaterial[fm].Init(new Color(0.0f, 1.0f, 0.3f, 1.0f), new Color(0.0f, 1.0f, 0.3f, 0.0f));
				break;
			}
		}

		m_ItemDataList = new System.Collections.Generic.List<DrawItem>();
		//リスト初期化。
		InitDataList(rule);

		m_ListItemManager = new MenuListItemManager();
		// Uses the list count left by InitDataList and passes false plus LIST_ORDER.INVITEBOUNUS
		// as the two extra options.
		m_ListItemManager.Init(m_ItemName, m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y, ofs, size, DrawItemUpdate, DrawItemSet, DrawItemClear, false, (int)LIST_ORDER.INVITEBOUNUS);

		// A null proc leaves any callback already set in place.
		if (proc != null) {
			m_CallbackProc = proc;
		}
	}


	void Update () {
	}

	/// <summary>
	/// 更新。
	/// </summary>
	public void ListUpdate() {
		switch ((LIST_PHASE)m_Phase) {
		case LIST_PHASE.NONE:
			break;
		case LIST_PHASE.SCROLL:
			//紹介ボーナス一覧。
			if (m_ListItemManager.UpdateScroll()) {
				// A result of -1 means no item was touched when the scroll update finished.
				int idx = GetTouchItemIdx();
				if (idx != -1 && m_CallbackProc != null) {
					m_CallbackProc(m_ItemDataList[idx]);
				}
			}
			if (m_ViewDetail) {
			}
			break;
		case LIST_PHASE.ITEM_INFO:
			//戻るボタンで一覧に戻る
			if (!m_ViewDetail) {
				// When the detail view closes, the list gets one scroll update in this frame and
				// goes back to SCROLL.
				m_ListItemManager.UpdateScroll();
				SetListPhase((int)LIST_PHASE.SCROLL);
			}
			break;
		}
	}

	/// <summary>
	/// リストのフェーズ変更。
	/// </summary>
	/// <param name="phase">Phase.</param>
	public override void SetListPhase(int phase) {
		m_Phase = phase;
	}

	/// <summary>
	/// 一覧データ作成
	/// </summary>
	/// <param name="sort">ソートルール</param>
	protected override void InitDataList(GameDefine.SORT_RULE sort) {
		//データ初期化。
		m_ItemDataList.Clear();

		//全項目を回す
		T_invite_bonus[]	entries = InviteBonusDataManager.Get();
		// Each entry becomes a DrawItem that carries only its type and its parsed invite_count;
		// that count also serves as the lookup key in DrawItemSet.
		int					entry_num		= entries.Length;
		for (int i = 0; i < entry_num; i++) {
			// 描画アイテム作成
			var item = new DrawItem();

			item.data[(int)DrawItem.DATA.DATA_TYPE] = (int)PanelParts.INVITE_BONUS;
            item.data[(int)DrawItem.DATA.INVITE_NUM]	= int.Parse(entries[i].invite_count);

			if (m_IsInvisibleProc != null && m_IsInvisibleProc(item)) {
				continue;
			} 

			if (m_IsSelectableProc != null) {
				// Any result other than CAN is stored as GRAY_OUT; without a callback, every entry
				// is stored as CAN.
				item.data[(int)DrawItem.DATA.IS_SELECTABLE] = (m_IsSelectableProc(item) != DrawItem.SELECTABLE.CAN) ? (int)DrawItem.SELECTABLE.GRAY_OUT : (int)DrawItem.SELECTABLE.CAN;
			} else {
				item.data[(int)DrawItem.DATA.IS_SELECTABLE] = (int)DrawItem.SELECTABLE.CAN;
			}
			if (m_SortPriorityProc != null) {
				// Without a priority callback, every entry gets the same default priority of 2.
				item.data[(int)DrawItem.DATA.SORT_PRIORITY] = m_SortPriorityProc(item);
			} else {
                item.data[(int)DrawItem.DATA.SORT_PRIORITY] = 2;
			}

			m_ItemDataList.Add(item);
		}

		//表示分を更新。
		m_ItemMax = m_ItemDataList.Count;
	}

	/// <summary>
	/// ドローアイテムを更新。
	/// </summary>
	/// <param name="item"></param>
	/// <param name="request_data_index"></param>
	protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index) {
		// DrawItemSet also ends by calling this method, so a freshly bound cell gets its text and
		// selectable state right away.
		UpdateDrawItemThumbText(item, request_data_index);
		//使用不可アイテム状態の更新。
		UpdateItemSelectable(item, m_ItemDataList[request_data_index]);
	}

	/// <summary>
	/// ドローアイテムをセット。
	/// リストの見えているところにしかセットしない。
	/// </summary>
	/// <param name="item"></param>
	/// <param name="request_data_index">Request_data_index.</param>
	protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init) {
		//アイテム位置
		Vector3		pos	= Vector3.zero;
		//ゲームオブジェクト変更フラグ。
		bool		layer_change	= false;
		//ヒットエリア変更フラグ。
		bool		is_create_col	= false;

		DrawItem item_data = m_ItemDataList[request_data_index];
		T_invite_bonus invite = null;
		// The entry is fetched again by its invite count as a string key, so a count of 10 is
		// looked up as "10".
		invite = InviteBonusDataManager.Get(item_data.data[(int)DrawItem.DATA.INVITE_NUM].ToString());
		int invite_bonus_num = int.Parse(invite.invite_count);

		if (item.m_Root == null) {
			is_create_col	= true;
			layer_change	= true;

			//土台部分初期化
			item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Root.transform.parent		= m_ListItemManager.GetItemRoot().transform;
			item.m_Root.transform.localPosition	= Vector3.zero;
		}

		//当たり判定部分。
		if (item.m_Obj == null) {	//当たり判定Renderは描画しない。
			// The hit-area object is built once per draw object; on reuse it is only reactivated.
			item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Obj.transform.parent = item.m_Root.transform;

			item.m_IconSprites = new System.Collections.Generic.Dictionary<DrawIcon.TYPE, MenuSprite>();
		} else {
			item.m_Obj.SetActive(true);
		}

		if (init) {
		}
		//アイコン一覧は一列で5
		pos.x	= (request_data_index % ITEM_NUM_ONE_LINE) * GetItemWidth();
		// Index 12 gives column 2, row 2, so x = 240 and y = -380 before m_Ofs is added.
		pos.y	= - (request_data_index / ITEM_NUM_ONE_LINE) * GetItemHeight();
		pos.x	+= m_Ofs.x;
		pos.y	+= m_Ofs.y;
		item.m_Obj.transform.localPosition = Vector3.zero;

		item.m_Root.transform.localPosition	= pos;

		//友達紹介数毎に指定の数が差し込まれる
		bool is_five_multiple = (invite_bonus_num % ITEM_NUM_ONE_LINE == 0);
		// Invite counts divisible by five, such as 5, 10 or 15, get CUBE_MANY, and others such as
		// 7 get CUBE_FEW; ITEM_NUM_ONE_LINE serves as the divisor.
		if (is_five_multiple) {
			if (item.SetSpriteInviteBonus(InviteBonusDataManager.INVITE_BONUS.CUBE_MANY) == true) {
				layer_change	= true;
			}
		} else {
			if (item.SetSpriteInviteBonus(InviteBonusDataManager.INVITE_BONUS.CUBE_FEW) == true) {
				layer_change	= true;
			}
		}

		//ヒットエリア。
		string col_name	= GetItemColName() + request_data_index.ToString();	//当たり判定名
		Vector3 ofs		= Vector3.zero;
		// The collision uses a zero offset and no size override, unlike the dogtag info rows.
		item.m_IconRoot.CreateCollision(col_name, ofs);

		DrawItemUpdate(item, request_data_index);

		if (layer_change == true) {
			MenuSceneBase.SetLayer(item.m_Root, m_Layer);
		}

		if (is_create_col) {
            // Handlers are attached only when the root was first created, so reuse never adds them
            // twice.
            item.m_IconRoot.m_TouchBeganProc = ItemTouchBeganProc;
            item.m_IconRoot.m_TouchMovedProc = ItemTouchMovedProc;
            item.m_IconRoot.m_TouchEndedProc = ItemTouchEndedProc;
		}
	}

	/// <summary>
	/// サムネ下のテキストを更新。
	/// </summary>
	private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index) {
		//サムネ下にテキストを出す
		if (item.m_IconParams == null) {
			// Two text slots are made once per draw object, both hidden until the code below
			// chooses which ones to show.
			item.m_IconParams = new Dictionary<int, MenuText>();
			for (int i = 0, param_max = 2; i < param_max; i++) {
				GameObject txt = MenuSceneBase.InstantiateMenuText();
				MenuSceneBase.SetLayer(txt, m_Layer);
				txt.transform.parent = item.m_Obj.transform;
				txt.transform.localPosition = new Vector3(0.0f, - ITEM_ICON_PARAM_HEIGHT, -50.0f);
				item.m_IconParams[i] = txt.GetComponent<MenuText>();
				item.m_IconParams[i].SetCharacterSize(10.0f);
				item.m_IconParams[i].SetAnchor(TextAnchor.UpperCenter);
				item.m_IconParams[i].SetAlignment(TextAlignment.Center);
				item.m_IconParams[i].SetShadow(false);
				item.m_IconParams[i].SetRenderEnable(false);
			}
		}

		DrawItem item_data = m_ItemDataList[request_data_index];

		int[] keys = new int[2];
		// keys[1] equal to -1 means the type has one thumbnail field; any other value means two
		// fields shown with fade materials.
		GetDrawItemThumbParamKey(DrawItem.DATA_TYPE.INVITE_BONUS, out keys[0], out keys[1], DrawItem.DATA.INVITE_NUM);
		bool is_param2 = (keys[1] != -1);
		if (!is_param2) {
			FontColor c = FontColor.White;
			// The colour follows screen position, not invite count: indexes 4 and 9, the fifth
			// cell of each row, turn yellow.
			int check_five_multiple = request_data_index + 1;
			if (check_five_multiple % ITEM_NUM_ONE_LINE == 0) {
				c = FontColor.Yellow;
			}
			item.m_IconParams[0].SetRenderEnable(true);
			item.m_IconParams[0].SetMaterial(m_FontMaterial[c]);
			item.m_IconParams[0].SetText(GetThumbParamText(item_data, (DrawItem.DATA)keys[0]));
			item.m_IconParams[1].SetRenderEnable(false);
		} else {
			// The two lines use mirrored fades: the first starts opaque white and ends
			// transparent, and the second does the reverse.
			FadeMat f1	= FadeMat.WHITE_INVISIBLE;
			FadeMat f2	= FadeMat.INVISIBLE_WHITE;

			item.m_IconParams[0].SetRenderEnable(true);
			item.m_IconParams[0].SetMaterial(m_FadeMaterial[f1].GetMaterial());
			item.m_IconParams[0].SetText(GetThumbParamText(item_data, (DrawItem.DATA)keys[0]));
			item.m_IconParams[1].SetRenderEnable(true);
			item.m_IconParams[1].SetMaterial(m_FadeMaterial[f2].GetMaterial());
			item.m_IconParams[1].SetText(GetThumbParamText(item_data, (DrawItem.DATA)keys[1]));
		}
	}

	/// <summary>
	/// ドローアイテムのクリア。
	/// </summary>
	/// <param name="item"></param>
	/// <param name="request_data_index"></param>
	protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index) {
		//コリジョンも削除。
		TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
		
		// The collision has already been removed under the same name DrawItemSet created.
		item.Clear();
		if (item.m_IconSprites != null) {
			item.SpriteClear();
		}
	}


	/// <summary>
	/// リストのリサイズ。
	/// カメラやスクロールのサイズが変わった場合のリサイズ。
	/// </summary>
	protected override void Resize(bool reset_scroll) {
		// Overwritten by the list count below, so ItemResize receives m_ItemDataList.Count.
		m_ItemMax	= InviteBonusDataManager.Get().Length;

		//一行の箱数。
		m_ItemNumOneLine = ITEM_NUM_ONE_LINE;
		m_ItemMax = m_ItemDataList.Count;

		//スクロール量を保持する。
		float		scroll_ofs 	= m_ListItemManager.GetMenuScroll().GetScrollOffset();
		// The current offset is kept unchanged unless reset_scroll is set, unlike the proportional
		// recalculation in the dogtag list.
		if (reset_scroll) {
			scroll_ofs		= 0;
		}

		UpdateListOffset();

		m_ListItemManager.ItemResize(m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_ofs, m_ViewOfs, m_ViewSize);

	}

	//表示箱数を取得。
	public int GetItemNum() {
		// Returns the smaller of the entry count and the number of cells the window holds.
		return (m_ItemMax < m_ListItemManager.GetItemNumWindow()) ? m_ItemMax : m_ListItemManager.GetItemNumWindow();
	}

	public void SetListSwitch(bool is_icon_list) {
	}

	public bool GetListSwitch() {
		return m_IsIconList;
	}
}
