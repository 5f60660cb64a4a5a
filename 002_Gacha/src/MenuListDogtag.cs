/*
 * Builds and drives a scrolling dogtag list that shows either a five-per-row icon grid or a
 * one-per-row info layout. Init fixes the layout mode and library flag, fills m_ItemDataList from
 * the dogtag master table through InitDataList, and then gives a MenuListItemManager the count
 * plus the DrawItemUpdate, DrawItemSet and DrawItemClear callbacks. The manager calls these
 * callbacks for rows as they enter, refresh or leave the view. ListUpdate, called by the owner,
 * polls scrolling, reports touched items through the select callback and moves between the list
 * and detail phases. Every draw callback indexes m_ItemDataList, so that list must exist before
 * the manager is created.
 */
using UnityEngine;

/// <summary>
/// ドックタグ一覧。
/// </summary>
internal class MenuListDogtag : MenuListBase {

	public const	float	DOGTAG_ICON_HEIGHT	= 170.0f;	//!< アイコン表示時の要素の高さ
	public const	float	DOGTAG_ICON_WIDTH	= 120.0f;	//!< アイコン表示時の要素の幅
	/// <summary>
	/// Vertical distance below the icon centre where the held-count text and its backing plate are
	/// placed.
	/// </summary>
	public const	float	DOGTAG_ICON_PARAM_HEIGHT	= 80.0f;
	public const	float	DOGTAG_INFO_HEIGHT	= 190.0f;	//!< 情報表示時の要素の高さ

	/// <summary>
	/// Also used directly in the DrawItemSet grid math, so it must agree with m_ItemNumOneLine in
	/// icon mode.
	/// </summary>
	private const	int		DOGTAG_NUM_ONE_LINE	= 5;	//!< アイコン表示時の一行の表示数
	
	private bool m_IsLibrary; //ライブラリの表示かどうか。

	/// <summary>
	/// Black text-shader material at 60% opacity, created in Init and shared by every icon's count
	/// plate.
	/// </summary>
	private Material m_PlateMat;

	//リスト状態。
	public enum LIST_PHASE {
		/// <summary>
		/// Stored as an int in m_Phase; in ListUpdate only SCROLL and DOGTAG_INFO do anything, and
		/// the other phases fall through.
		/// </summary>
		NONE			= 0,	//何もしていない
		SCROLL			= 1,	//一覧表示状態。
		SORT_SETTING	= 2,	//ソート設定状態。
		SORT			= 3,	//ソート状態。
		DOGTAG_INFO		= 4,	//ドックタグ情報状態。
	}

	/// <summary>
	/// 情報表示のパラメータ。
	/// </summary>
	private enum PARAM {
		/// <summary>
		/// Indexes the two info-layout text fields; MAX is the count used to create them and to
		/// loop over them.
		/// </summary>
		NAME,
		VALUE,
		MAX,
	}

	public MenuListDogtag(MenuSceneMain parent) : base(parent) {
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	/// <param name="scroll_y"></param>
	/// <param name="isLibrary">ライブラリからの表示かどうか</param>
	/// <param name="icon_list">アイコン表示か情報表示か</param>
	/// <param name="proc"></param>
	/// <param name="rule"></param>
	public void Init(float scroll_y, Vector2 ofs_list, Vector2 ofs, Vector2 size, SelectCallback proc = null, GameDefine.SORT_RULE rule = GameDefine.SORT_RULE.LIBRARY, bool isLibrary = false, bool icon_list = true) {

        // Provisional count only: InitDataList replaces it with the built list's length before
        // MenuListItemManager.Init receives it.
        m_ItemMax = (isLibrary) ? DogtagTable.Get().Length : UserHasDogtagManager.Length();
		m_IsLibrary = isLibrary;

		//リストスクロール状態初期化。
		//ドックタグ一覧はアイコン一覧と情報一覧の切り替えができる。
		//リスト切替状態を取得する。
		m_IsIconList = icon_list;

		//一行の箱数。
		if (m_IsIconList) {
			//アイコン一覧は一列で5
			m_ItemNumOneLine = DOGTAG_NUM_ONE_LINE;
		} else {
			//情報一覧は一列で1
			m_ItemNumOneLine = 1;
		}

		// The layout values are assigned before UpdateListOffset runs, and the same ofs and size
		// are passed on to the item manager below.
		m_ViewOfs	= ofs;
		m_ViewSize	= size;
		m_ListOfs	= ofs_list;
		UpdateListOffset();

		m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
		m_PlateMat.color = new Color(0.0f, 0.0f, 0.0f, 0.6f);

        m_ItemDataList = new System.Collections.Generic.List<DrawItem>();
		//リスト初期化。
		InitDataList(rule);

		m_ListItemManager = new MenuListItemManager();
		// Cell size follows the layout mode: 120 by 170 per icon cell, or 120 by 190 per info row.
		m_ListItemManager.Init(m_ItemName, m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y, ofs, size, DrawItemUpdate, DrawItemSet, DrawItemClear);
		// A null proc leaves any callback already set in place.
		if (proc != null) {
			m_CallbackProc = proc;
		}
	}


	private void Update() {
	}

	/// <summary>
	/// 更新。
	/// </summary>
	public void ListUpdate() {
		switch ((LIST_PHASE)m_Phase) {
			case LIST_PHASE.NONE:
				break;
			case LIST_PHASE.SCROLL:
				//ドックタグ一覧。
				if (m_ListItemManager.UpdateScroll()) {
					// A result of -1 means the scroll update finished without a touch on any item.
					int idx = GetTouchItemIdx();
					if (idx != -1 && m_CallbackProc != null) {
						m_CallbackProc(m_ItemDataList[idx]);
					}
				}
				//ドックタグ情報状態へ遷移
				if (m_ViewDetail) {
					// m_ViewDetail is raised outside this method; once it is set, taps are no
					// longer forwarded until the phase returns to SCROLL.
					SetListPhase((int)LIST_PHASE.DOGTAG_INFO);
				}
				break;
			case LIST_PHASE.SORT_SETTING:
				break;
			case LIST_PHASE.SORT:
				break;
			case LIST_PHASE.DOGTAG_INFO:
				//戻るボタンで一覧に戻る
				if (!m_ViewDetail) {
					// When the detail view closes, the list gets one scroll update in this frame
					// and then goes back to SCROLL.
					m_ListItemManager.UpdateScroll();
					SetListPhase((int)LIST_PHASE.SCROLL);
				}
				break;
			default:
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

	protected override MenuListBase.ListItem GetListItem() {
		return MenuListBase.ListItem.Dogtag;
	}

	protected override float GetItemHeight() {
		if (m_IsIconList) {
			return DOGTAG_ICON_HEIGHT;
		} else {
			return DOGTAG_INFO_HEIGHT;
		}
	}

	protected override float GetItemWidth() {
		return DOGTAG_ICON_WIDTH;
	}


	/// <summary>
	/// Rebuilds m_ItemDataList from scratch, sorts it with the given rule, resets m_ItemMax to its
	/// length and refreshes the count text when that display is enabled.
	/// </summary>
	protected override void InitDataList(GameDefine.SORT_RULE sort) {
		m_ItemDataList.Clear();

		//共通処理
		M_dog_tag[] dogtag = DogtagTable.Get();
		if (m_IsLibrary) {
			//liraryなら全てのドックタグを表示する
			foreach (var p in dogtag) {
                DrawItem	item = new DrawItem();
                DrawItem.ConvertArgToDrawItem(p, ref item);
				// A master row with a null id is still added, flagged as unknown instead of being
				// skipped.
				if (p.id == null) {
					//お預かりドックタグ
					item.data[(int)DrawItem.DATA.IS_UNKNOWN] = 1;
				}
				m_ItemDataList.Add(item);
			}
		} else {
			//持ってるドックタグを表示する
			CreateDogtagDataList(true);
		}

		DataListSort(sort);

		// The count comes from the built list, so entries dropped by the invisible callback are
		// not counted.
		m_ItemMax = m_ItemDataList.Count;

		if (m_ListNumEnable) {
			UpdateListItemNumText();
		}
	}

	/// <summary>
	/// Fills m_ItemDataList from the dogtag master table. With enbale_box_space true, each row is
	/// converted, rows the invisible callback rejects are dropped, and the selectable callback,
	/// when set, stores 1 for anything not CAN and 0 otherwise. With it false, only rows whose id
	/// parses to a positive integer are added, and no callbacks are consulted.
	/// </summary>
	void CreateDogtagDataList(bool enbale_box_space = true) {
		M_dog_tag[] dogtag = DogtagTable.Get();
        int dogtag_count = dogtag.Length;
		m_ItemDataList.Clear();

		if (enbale_box_space) {
			for (int i = 0; i < dogtag_count; i++) {
                DrawItem	item = new DrawItem();

                DrawItem.ConvertArgToDrawItem(dogtag[i], ref item);
				if(m_IsInvisibleProc!=null&& m_IsInvisibleProc(item))
				{
                    continue;
				}

				if (m_IsSelectableProc != null) {
					item.data[(int)DrawItem.DATA.IS_SELECTABLE] = (m_IsSelectableProc(item) != DrawItem.SELECTABLE.CAN) ? 1 : 0;
				}
                
                m_ItemDataList.Add(item);
			}
		} else {
			if (dogtag_count > 0) {
				//持ち数が0ならIDが0でもよくなる。
				foreach (var p in dogtag) {
					if (int.Parse(p.id) > 0) {
                        DrawItem	item = new DrawItem();
                        DrawItem.ConvertArgToDrawItem(p, ref item);
                        m_ItemDataList.Add(item);
					}
				}
			}
		}
	}

	/// <summary>
	/// ドローアイテムを更新。
	/// </summary>
	/// <param name="item"></param>
	/// <param name="request_data_index"></param>
	protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index) {
		// Refreshes the count text and then the selectable state for the row now bound to this
		// draw object; DrawItemSet also ends by calling it.
		UpdateDrawItemThumbText(item, request_data_index);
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
		//コリジョン作成フラグ。
		bool	is_create_col	= false;

        DrawItem item_data = m_ItemDataList[request_data_index];

        // The master row is only read in the info layout, for its name text id.
        M_dog_tag dogtag = null;
        // The master row is looked up by the DOGTAG_ID value as a string key.
        dogtag = DogtagTable.Get(item_data.data[(int)DrawItem.DATA.DOGTAG_ID].ToString());
		
		// Draw objects are reused across rows, so the root is built only once; that first build
		// also enables the layer pass and the touch handler hookup below.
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
			item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Obj.transform.parent = item.m_Root.transform;

			item.m_IconSprites = new System.Collections.Generic.Dictionary<DrawIcon.TYPE, MenuSprite>();
        }
		else {
			item.m_Obj.SetActive(true);
		}

		//情報表示の背景
        if (item.m_InfoBG == null)
        {
            // The info background and the two info texts are created once per draw object and
            // afterwards only shown or hidden, so switching layouts does not rebuild them.
            var bg = MenuSceneBase.InstantiateMenuSsSprite();
            bg.transform.parent = item.m_Obj.transform;
            item.m_InfoBG = bg.GetComponent<MenuSprite>();
            item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/list_waku_card_ssa", 1);
            item.m_InfoBG.transform.localPosition = new Vector3(-58, 99, 20);
            item.m_InfoBG.SetRenderEnable(false);
        }

        if (item.m_InfoParams == null)
        {
            item.m_InfoParams = new System.Collections.Generic.Dictionary<int, MenuText>();

            for (int i = 0, enum_max = (int)PARAM.MAX; i < enum_max; i++)
            {
                var txt_param = MenuSceneBase.InstantiateMenuText();
                // Info texts get their layer at creation, while the root's layer is applied only
                // when layer_change is true.
                MenuSceneBase.SetLayer(txt_param, m_Layer, true);
                txt_param.transform.parent = item.m_Obj.transform;
                item.m_InfoParams[i] = txt_param.GetComponent<MenuText>();
                item.m_InfoParams[i].SetAnchor(TextAnchor.MiddleLeft);
                item.m_InfoParams[i].SetAlignment(TextAlignment.Left);
                item.m_InfoParams[i].SetShadow(false);
                item.m_InfoParams[i].gameObject.SetActive(false);
            }
        }

        if (init)
        {
            // On a fresh bind the new-marker sprite is set up, played and placed at its fixed
            // local position.
            item.SetSpriteNew();
            item.m_RootSprite.Play(0, -1, true);
            item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
        }

        // The icon layout hides every info text and the info background, because the draw object
        // may have been shown as an info row before.
        if (m_IsIconList)
        {
            for (int i = 0, enum_max = (int)PARAM.MAX; i < enum_max; i++)
            {
                item.m_InfoParams[i].transform.gameObject.SetActive(false);
            }
            item.m_InfoBG.SetRenderEnable(false);
        }
        else if (!m_IsIconList)
        {
            item.m_InfoBG.SetRenderEnable(true);
            for (int i = 0, enum_max = (int)PARAM.MAX; i < enum_max; i++)
            {
                Vector3 par_pos = Vector3.zero;

                item.m_InfoParams[i].transform.gameObject.SetActive(true);

                switch ((PARAM)i)
                {
                    case PARAM.NAME:
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText(dogtag.name_text_id));
                        par_pos = new Vector3(-44.0f, 73.0f, -20.0f);
                        break;

                    case PARAM.VALUE:
                        // The held count is capped at 999 for display, so 1250 shows as 999.
                        int have_num = Mathf.Min(999, item_data.data[(int)DrawItem.DATA.NUM]);
                        item.m_InfoParams[i].SetText(StringTable.Instance.GetText("icon_thumb_have_num") + Mathf.Min(999, have_num).ToString());
                        par_pos = new Vector3(56.0f, 15.0f, -20.0f);
                        break;
                }
                item.m_InfoParams[i].transform.localPosition = par_pos;
            }
        }

		//どこから表示するか。
		if (m_IsIconList) {
			// Grid placement with five per row: index 7 lands in column 2, row 1, giving x = 240
			// and y = -170 before m_Ofs is added.
			pos.x	= (request_data_index % DOGTAG_NUM_ONE_LINE) * GetItemWidth();
			pos.y	= - (request_data_index / DOGTAG_NUM_ONE_LINE) * GetItemHeight();
			pos.x	+= m_Ofs.x;
			pos.y	+= m_Ofs.y;

			item.m_Obj.transform.localPosition = Vector3.zero;
		} else {
			pos.x	= 0.0f;
			// Info rows stack vertically: index 3 sits at y = -570 (3 × 190) before m_Ofs is
			// added.
			pos.y	= - (request_data_index) * GetItemHeight();
			pos.x	+= m_Ofs.x;
			pos.y	+= m_Ofs.y;

			item.m_Obj.transform.localPosition = new Vector3(0, -5.0f, 0);
		}
		item.m_Root.transform.localPosition = pos;
		
		// A true result forces the layer pass below.
		if (item.SetIconDogtag(item_data.data[(int)DrawItem.DATA.DOGTAG_ID]) == true) {
			layer_change	= true;
		}

		//ヒットエリア。
		string col_name	= GetItemColName() + request_data_index.ToString();	//当たり判定名
		// The collision name joins the item name with the data index; DrawItemClear removes by the
		// same string, so both must be built the same way.
		Vector3 ofs		= Vector3.zero;
		if(!m_IsIconList) {
			// Info rows shift the hit area by INFO_COL_OFFSET_X and then resize it to
			// INFO_COL_WIDTH by the row height plus INFO_COL_HEIGHT_SHORT.
			ofs.x += INFO_COL_OFFSET_X;
		}
		item.m_IconRoot.CreateCollision(col_name, ofs);
		if (!m_IsIconList) {
			TouchCollisionManager.Instance.SetSize(col_name, new Vector2(INFO_COL_WIDTH, GetItemHeight()+INFO_COL_HEIGHT_SHORT));	//メッセージボックス側では当たり判定エリアを少し短くしたい。
		}

		DrawItemUpdate(item, request_data_index);

		if (layer_change == true) {
			MenuSceneBase.SetLayer(item.m_Root, m_Layer);
		}

		if (is_create_col) {
            // Touch handlers are attached only when the root was first built, so a reused draw
            // object keeps a single set.
            item.m_IconRoot.m_TouchBeganProc = ItemTouchBeganProc;
            item.m_IconRoot.m_TouchMovedProc = ItemTouchMovedProc;
            item.m_IconRoot.m_TouchEndedProc = ItemTouchEndedProc;
		}
	}

    private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index)
    {
        //サムネ下にテキストを出す
        if (item.m_IconParam == null)
        {
            // The blinking count text is created once per draw object. In the info layout its
            // text, blink and plate are turned off and the method returns early; in the icon
            // layout it shows the held label plus the capped count over a plate.
            var txt = MenuSceneBase.InstantiateMenuTextBlink();
            MenuSceneBase.SetLayer(txt, m_Layer);
            txt.transform.parent = item.m_Obj.transform;
            txt.transform.localPosition = new Vector3(0.0f, -DOGTAG_ICON_PARAM_HEIGHT, -50);
            item.m_IconParam = txt.GetComponent<MenuTextBlink>();
            item.m_IconParam.transform.localScale = new Vector3(0.95f, 1.0f);
            item.m_IconParam.SetAnchor(TextAnchor.UpperCenter);
            item.m_IconParam.SetAlignment(TextAlignment.Center);
            item.m_IconParam.SetShadow(false);
        }

        if (!m_IsIconList)
        {
            item.m_IconParam.SetBlinkEnable(false);
            item.m_IconParam.SetRenderEnable(false);
            if (item.m_IconParamBG != null)
            {
                item.m_IconParamBG.SetVisible(false);
            }
            return;
        }

        var data = m_ItemDataList[request_data_index];
        var have_num = Mathf.Min(999, data.data[(int)DrawItem.DATA.NUM]);
        item.m_IconParam.SetText(StringTable.Instance.GetText("icon_thumb_have_num") + Mathf.Min(999, have_num).ToString());
        item.m_IconParam.SetRenderEnable(true);

        // The plate is 95 wide (cell width minus 25) and 30 tall, placed at the same height as the
        // count text.
        item.SetIconParamBG(DOGTAG_ICON_WIDTH-25.0f, 30.0f, new Vector3(0.0f, -DOGTAG_ICON_PARAM_HEIGHT, 0.0f), m_PlateMat);
    }

	/// <summary>
	/// ドローアイテムのクリア。
	/// </summary>
	/// <param name="item"></param>
	/// <param name="request_data_index"></param>
	protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index) {
		//コリジョンも削除。
		TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
		
		// The collision has already been removed by name; the sprite dictionary is cleared only
		// when DrawItemSet has created it.
		item.Clear();
		if (item.m_IconSprites != null) {
			item.SpriteClear();
		}
	}


	/// <summary>
	/// アイテム数テキストを更新。
	/// </summary>
	public override void UpdateListItemNumText() {
		// Text reads have/sum. In library mode the denominator is the master table size; otherwise
		// it is the built list count over a fixed 500.
		if (m_ListNumText != null) {
			int have_num = 0;
			int sum = 0;

			if(m_IsLibrary) {
				have_num = 0;
				sum	= DogtagTable.Get().Length;
			} else {
				have_num = m_ItemMax;
                sum = 500;
			}
			
			m_ListNumText.SetText(have_num.ToString() + "/" + sum.ToString());
		}
	}

	/// <summary>
	/// リストのリサイズ。
	/// カメラやスクロールのサイズが変わった場合のリサイズ。
	/// </summary>
	protected override void Resize(bool reset_scroll) {
		// This first count is replaced by the list length a few lines later, so ItemResize always
		// receives m_ItemDataList.Count.
		m_ItemMax	= (m_IsLibrary) ? PilotTable.Get().Length : UserHasPilotManager.Length();

		//一行の箱数。
		if (m_IsIconList) {
			//アイコン一覧は一列で5
			m_ItemNumOneLine = DOGTAG_NUM_ONE_LINE;
		} else {
			//情報一覧は一列で1
			m_ItemNumOneLine = 1;
		}
		m_ItemMax = m_ItemDataList.Count;

		//スクロール量を保持する。
		float		scroll_ofs 	= 0.0f;
		if (!reset_scroll) {
			scroll_ofs		= m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float	ofs_h	= m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float	ofs_l	= m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float	cam_h	= m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			float	scr_max	= m_ListItemManager.GetCalcScrollHeight(m_ItemMax, m_ItemNumOneLine, GetItemHeight()) - cam_h;
			// Keeps the relative scroll position: with an upper offset of 100, a lower offset of
			// 300 and scr_max 800, scroll_ofs = 100 / 400 × -800 = -200.
			scroll_ofs		= ofs_h / (ofs_h + ofs_l) * (-scr_max);
		}

		UpdateListOffset();

		m_ListItemManager.ItemResize(m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_ofs, m_ViewOfs, m_ViewSize);
	}

	//表示箱数を取得。
	public int GetItemNum() {
		// Returns the smaller of the item count and the window capacity; for example, 12 items in
		// a 20-cell window gives 12.
		return (m_ItemMax < m_ListItemManager.GetItemNumWindow()) ? m_ItemMax : m_ListItemManager.GetItemNumWindow();
	}
}
