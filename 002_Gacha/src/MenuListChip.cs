/*
 * Builds and drives a scrollable list of chips. It shows either every entry of the chip table
 * (library mode) or the player's owned chips, as a five-wide icon grid or as one detail card per
 * row. Init sets up shared materials, fills m_ItemDataList through InitDataList, then hands the
 * item count and the DrawItemUpdate, DrawItemSet and DrawItemClear callbacks to a
 * MenuListItemManager. DrawItemSet lazily builds each row's sprites and texts, places them by data
 * index and registers a touch collision named from the list's prefix plus that index. ListUpdate,
 * called every frame, parses a touched collision name back into that index and passes the matching
 * DrawItem to the select callback, switching to the detail-info phase while m_ViewDetail is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// チップのリストを作成する
/// </summary>
internal class MenuListChip : MenuListBase
{
	//--------------------------------------------------------------------
	// enum
	//--------------------------------------------------------------------

	/// <summary>
	/// リストのフェーズ管理
	/// </summary>
	public enum LIST_PHASE
	{
		NONE,
		SCROLL,
		SORT_SETTING,
		SORT,
		CHIP_INFO,
		/// <summary>
		/// IN and END reuse the values of SCROLL and NONE, so a phase set through either alias
		/// reaches the same switch case as its target.
		/// </summary>
		IN = SCROLL,	// shown: the list scrolls
		END = NONE,	// hidden: the list is idle
	}

	/// <summary>
	/// Keys of each row's m_InfoParams text dictionary; loops run from 0 up to MAX, and each label
	/// comes before its value so the shared slot counter advances only after both are placed.
	/// </summary>
	enum PARAM
	{
		NAME,
		TEXT,
		LIFE_LABEL,
		LIFE,
		ATTACK_LABEL,
		ATTACK,
		SPEED_LABEL,
		SPEED,
	
		MAX
	}

	/// <summary>
	/// Each member gets its own tinted copy of the menu text material in Init, looked up by these
	/// keys when drawing.
	/// </summary>
	enum FontColor
	{
		White,
		Yellow,
		Red,
		Cyan,
		Green,
		Blue,
	}

	/// <summary>
	/// Each member becomes a FadeMaterial that fades one color between full and zero alpha, in the
	/// direction the name reads.
	/// </summary>
	enum FadeMat
	{
		WHITE_INVISIBLE,
		INVISIBLE_WHITE,
		YELLOW_INVISIBLE,
		INVISIBLE_YELLOW,
		RED_INVISIBLE,
		CYAN_INVISIBLE,
		GREEN_INVISIBLE,
	}

	//--------------------------------------------------------------------
	// 定数
	//--------------------------------------------------------------------
	/// <summary>
	/// 1チップのアイコンの大きさ
	/// </summary>
	public const float CHIP_ICON_HEIGHT = 170f;
	public const float CHIP_ICON_WIDTH = 120f;

	/// <summary>
	/// The caption plate under an icon uses this minus 50, so it is 30 units high.
	/// </summary>
	public const float CHIP_ICON_PARAM_HEIGHT = 80f;

	public const float CHIP_INFO_HEIGHT = 190f;
	public const int CHIP_INFO_LINE_NUM = 7;

	/// <summary>
	/// 1列のチップ数
	/// </summary>
	const int CHIP_NUM_ONE_LINE = 5;
	
	/// <summary>
	/// 列の数
	/// </summary>
	const int CHIP_LINE_NUM = 8;


	//--------------------------------------------------------------------
	// メンバー変数
	//--------------------------------------------------------------------
	bool m_IsLibrary = false;

	/// <summary>
	/// Translucent black (alpha 0.6) material for the plate drawn behind icon captions.
	/// </summary>
	Material m_PlateMat;
	Dictionary<FontColor, Material> m_FontMaterial;

	Dictionary<FadeMat, FadeMaterial> m_FadeMaterial;



	
	//--------------------------------------------------------------------
	// メンバー関数
	//--------------------------------------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuListChip(MenuSceneMain parent) : base(parent)
	{
		
	}

	protected override ListItem GetListItem()
	{
		return ListItem.Chip;
	}

	/// <summary>
	/// 一つのアイテムの高さを取得(スクロール計算用)
	/// </summary>
	protected override float GetItemHeight()
	{
		// Row pitch used for both scrolling and placement: 170 per grid row in icon mode, 190 per
		// card in detail mode.
		return m_IsIconList ? CHIP_ICON_HEIGHT : CHIP_INFO_HEIGHT;
	}

	protected override float GetItemWidth()
	{
		return CHIP_ICON_WIDTH;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(
		float scroll_y,
		Vector2 ofs_list,
		Vector2 ofs,
		Vector2 size,
		SelectCallback proc = null,
		GameDefine.SORT_RULE	rule = GameDefine.SORT_RULE.GET,
		bool isLibrary = false,
		bool icon_list = true)
	{
		// Provisional count only; InitDataList below replaces it with the length of the built
		// list, which in owned mode omits empty boxes and callback-hidden items.
		m_ItemMax = isLibrary? ChipTable.Get().Length : UserHasChipManager.Length();
		m_IsLibrary = isLibrary;

		m_IsIconList = icon_list;


		// Icon mode packs five chips per row; detail mode gives each chip its own row.
		if(m_IsIconList)
			m_ItemNumOneLine = CHIP_NUM_ONE_LINE;
		else
			m_ItemNumOneLine = 1;

		m_ViewOfs = ofs;
		m_ViewSize = size;


		m_ListOfs = ofs_list;
		// Must follow the assignment of m_ListOfs so the offset is derived from the new value.
		UpdateListOffset();


		// 情報表示の背景のマテリアル
		m_PlateMat = new Material(Shader.Find("GUI/Text Shader"));
		m_PlateMat.color = new Color(0.0f,0.0f,0.0f,0.6f);


		// フォントのマテリアル
		m_FontMaterial = new Dictionary<FontColor, Material>();
		// A menu text object is created only to copy its renderer's material and is then
		// destroyed, so each color gets an independent material that can be tinted without
		// touching the source.
		foreach (FontColor c in Enum.GetValues(typeof(FontColor)))
		{
			GameObject font_obj = MenuSceneBase.InstantiateMenuText();

			m_FontMaterial[c] = new Material(font_obj.transform.Find("Text").GetComponent<MeshRenderer>().material);
			UnityEngine.Object.Destroy(font_obj);

			switch(c)
			{
			case FontColor.White:
				m_FontMaterial[c].color = new Color(1,1,1);
				break;
			case FontColor.Yellow:
				m_FontMaterial[c].color = new Color(1,1,0.1f);
				break;
			case FontColor.Red:
				m_FontMaterial[c].color = new Color(1,0,0.1f);
				break;
			case FontColor.Cyan:
				m_FontMaterial[c].color = new Color(0.1f,0.95f,1);
				break;
			case FontColor.Green:
				m_FontMaterial[c].color = new Color(0.0f,1,0.3f);
				break;
			case FontColor.Blue:
				m_FontMaterial[c].color = new Color(0.1f,0.4f,1);
				break;
			}
		}

		// フェードのマテリアル
		GameObject fade_obj = new GameObject();
		// All FadeMaterial components sit on one child of m_ObjRoot, one component per FadeMat
		// member.
		fade_obj.transform.parent = m_ObjRoot.transform;
		m_FadeMaterial = new Dictionary<FadeMat, FadeMaterial>();
		foreach (FadeMat mat in Enum.GetValues(typeof(FadeMat)))
		{
			m_FadeMaterial[mat] = fade_obj.AddComponent<FadeMaterial>();

			switch(mat)
			{
			case FadeMat.WHITE_INVISIBLE:
				m_FadeMaterial[mat].Init(new Color(1,1,1,1), new Color(1,1,1,0));
				break;
			case FadeMat.INVISIBLE_WHITE:
				m_FadeMaterial[mat].Init(new Color(1,1,1,0), new Color(1,1,1,1));
				break;
			case FadeMat.YELLOW_INVISIBLE:
				m_FadeMaterial[mat].Init(new Color(1,1,0.1f,1), new Color(1,1,0.1f,0));
				break;
			case FadeMat.INVISIBLE_YELLOW:
				m_FadeMaterial[mat].Init(new Color(1,1,0.1f,0), new Color(1,1,0.1f,1));
				break;
			case FadeMat.RED_INVISIBLE:
				m_FadeMaterial[mat].Init(new Color(1,0,0.1f,1), new Color(1,0,0.1f,0));
				break;
			case FadeMat.CYAN_INVISIBLE:
				m_FadeMaterial[mat].Init(new Color(0.1f,0.95f,1,1), new Color(0.1f,0.95f,1,0));
				break;
			case FadeMat.GREEN_INVISIBLE:
				m_FadeMaterial[mat].Init(new Color(0.0f,1,0.3f,1), new Color(0.0f,1,0.3f,0));
				break;
			}
		}

		// リストを作る
		m_ItemDataList = new List<DrawItem>();
		// Materials are built before this and before the manager's Init because the draw callbacks
		// handed to the manager read m_FontMaterial, m_FadeMaterial and m_PlateMat.
		InitDataList(rule);
		
		//スクロールの作成
		m_ListItemManager = new MenuListItemManager();
		
		// Receives m_ItemMax after InitDataList has set it to the real list length, along with the
		// width and height for the current mode.
		m_ListItemManager.Init(m_ItemName, m_ItemNumOneLine,new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y, ofs, size,
		                       DrawItemUpdate,	DrawItemSet, DrawItemClear, false);

		
		//コールバック登録
		if(proc != null)
			m_CallbackProc = proc;
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// チップリストを更新する(毎フレーム呼び出し)
	/// </summary>
	public void ListUpdate()
	{
		// m_Phase is stored as an int by SetListPhase and cast back here; SORT_SETTING and SORT do
		// nothing in this method.
		switch((LIST_PHASE)m_Phase)
		{
		case LIST_PHASE.NONE:
			
			break;
			
			
		case LIST_PHASE.SCROLL:
			// リストのスクロール処理
			if(m_ListItemManager.UpdateScroll())
			{
				// This block runs only when UpdateScroll returns true; the touched collision name
				// is then read from the scroll.
				string str = m_ListItemManager.GetMenuScroll().GetTouchItemName();
				
				// Names lacking this list's prefix give -1 and are ignored.
				int str_find = str.IndexOf(GetItemColName());
				
				//項目がタッチされた
				if(str_find != -1)
				{
					// DrawItemSet names collisions as prefix plus data index, so removing the
					// prefix from prefix-then-12 leaves 12, which indexes m_ItemDataList directly.
					int item_num = int.Parse(str.Replace(GetItemColName(), string.Empty));
					
					// コールバック呼び出し
					m_CallbackProc.Invoke(m_ItemDataList[item_num]);
				}
			}
			//ViewDetailのリクエストがあったら、INFO表示リクエスト
			if(m_ViewDetail)
			{
				// While m_ViewDetail stays set the list sits in CHIP_INFO and skips touch
				// handling.
				SetListPhase((int)LIST_PHASE.CHIP_INFO);
			}

			break;
			
			
		case LIST_PHASE.SORT_SETTING:
			
			break;
			
		case LIST_PHASE.SORT:
			
			break;
		
		case LIST_PHASE.CHIP_INFO:
			
			if(!m_ViewDetail)
			{
				// On the frame the detail view closes, one scroll update runs with its result
				// discarded before returning to SCROLL.
				m_ListItemManager.UpdateScroll();
				
				SetListPhase((int)LIST_PHASE.SCROLL);

			}

			break;
		}
	}


	/// <summary>
	/// リストのフェーズを変える
	/// </summary>
	/// <param name="phase">次のフェーズ情報</param>
	public override void SetListPhase(int phase)
	{
		LIST_PHASE phase_index = (LIST_PHASE)phase;

		// The phase is stored before the switch, so every value, including CHIP_INFO which has no
		// case here, takes effect in ListUpdate.
		m_Phase = phase;

		switch(phase_index)
		{
		case LIST_PHASE.NONE:
			
			break;
			
			
		case LIST_PHASE.SCROLL:
			
			break;
			
			
		case LIST_PHASE.SORT_SETTING:
			
			break;
			
		case LIST_PHASE.SORT:
			
			break;
			
		}
	}



	
	/// <summary>
	/// チップリストを作成する
	/// </summary>
	protected override void InitDataList(GameDefine.SORT_RULE sort)
	{
		m_ItemDataList.Clear();
		
		M_custom_tip[] chip_data = ChipTable.Get();
		
		
		if(m_IsLibrary)
		{
			for ( int i=0; i < chip_data.Length; i++ )
			{
				DrawItem item_data = new DrawItem();
				
				// Library entries come straight from the table with an extra argument of 1,
				// without the invisible, selectable or sort-priority callbacks used for owned
				// chips.
				DrawItem.ConvertArgToDrawItem(chip_data[i], ref item_data , 1);
				
				// The catalogue entry with id "0" gets data slot 38 (IS_BLANK) set to 1. No
				// other entry is given that value here.
				if(chip_data[i].id == "0")
				{
					item_data.data[(int)DrawItem.DATA.IS_BLANK] = 1;
				}
				
				m_ItemDataList.Add(item_data);
			}
		}
		
		else
			CreateChipDataList();
		
		// Sorting runs after either branch, and m_ItemMax is then taken from the sorted list so
		// the count matches what is drawn.
		DataListSort(sort);
		
		
		m_ItemMax = m_ItemDataList.Count;
		
		
		// The count text is refreshed only when the list number display is enabled.
		if(m_ListNumEnable)
			UpdateListItemNumText();
		
	}

	/// <summary>
	/// Fills m_ItemDataList from the player's chip boxes. A null box list returns early, leaving
	/// the list empty since InitDataList already cleared it. With the flag set, boxes holding -1
	/// are skipped, m_IsInvisibleProc may drop items, and m_IsSelectableProc and m_SortPriorityProc
	/// write into each item's data; without it only empty boxes are skipped.
	/// </summary>
	void CreateChipDataList(bool enbale_box_space = true)
	{
		List<T_user_has_custom_tip>  t_user_has_custom_tip = UserHasChipManager.Get();

		if(t_user_has_custom_tip == null)
			return;

		// The loop bound comes from Length(), not from the list's Count, so the loop relies on the
		// two agreeing.
		int max = UserHasChipManager.Length();

		m_ItemDataList.Clear();

		//空にして固定した個数を描画
		if(enbale_box_space)
		{
			for (int i = 0; i < max; i++)
			{
				// チップを入れる箱が空だった時(空 = -1)は、作らない
				if (t_user_has_custom_tip[i].custom_tip_id == "-1")
				{
					continue;
				}
				
				DrawItem item_data = new DrawItem();
				DrawItem.ConvertArgToDrawItem(t_user_has_custom_tip[i], ref item_data);
				
				
				// An item for which the invisibility callback returns true is left out of the list
				// and so out of m_ItemMax.
				if(m_IsInvisibleProc != null)
					if(m_IsInvisibleProc(item_data))
						continue;
				
				
				
				if(m_IsSelectableProc != null)
					item_data.data[(int)DrawItem.DATA.SELECTABLE] = (int)m_IsSelectableProc(item_data);
				
				
				// ソート優先度コールバック
				if(m_SortPriorityProc !=null)
					item_data.data[(int)DrawItem.DATA.SORT_PRIORITY] = m_SortPriorityProc(item_data);
				
				
				m_ItemDataList.Add(item_data);
			}
		}
		//使っている分だけチップを描画
		else if( max > 0 )
		{
			foreach(T_user_has_custom_tip user_chip in t_user_has_custom_tip)
			{
				if(user_chip.custom_tip_id != "-1")
				{
					DrawItem item_data = new DrawItem();
					DrawItem.ConvertArgToDrawItem(user_chip, ref item_data);

					m_ItemDataList.Add(item_data);
				}
			}
		}
	}


	/// <summary>
	/// ドローアイテムを更新
	/// </summary>
	protected override void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
	{
		//サムネイル情報更新
		UpdateDrawItemThumbText(item, request_data_index);

		//管理領域選択側で選択可能ステータスを取得してアイコンに反映
		UpdateItemSelectable(item, m_ItemDataList[request_data_index]);
	}

	/// <summary>
	/// ドローアイテムを作成
	/// </summary>
	protected override void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		Vector3 pos = Vector3.zero;
		
		bool changeLayer = false;
		bool first_create = false;

		DrawItem draw_item = m_ItemDataList[request_data_index];
		M_custom_tip tip = null;

		// The table row is found by the CHIP_ID stored in the data; the detail branch reads name,
		// description and stat values from it.
		tip = ChipTable.Get(draw_item.data[(int)DrawItem.DATA.CHIP_ID]);

		//初期化
		if (item.m_Root == null)
		{
			// A new root needs the layer applied and the touch handlers registered at the end of
			// this method.
			first_create = true;
			changeLayer = true;
			item.m_Root = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Root.transform.parent = m_ListItemManager.GetItemRoot().transform;
			item.m_Root.transform.localPosition = Vector3.zero;
		}
		
		if(item.m_Obj == null)
		{
			item.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
			item.m_Obj.transform.parent = item.m_Root.transform;
			item.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
		}
		else
		{
			item.m_Obj.SetActive(true);
		}
		
		
		if(item.m_InfoBG == null)
		{
			GameObject bg = MenuSceneBase.InstantiateMenuSsSprite();
			
			bg.transform.parent = item.m_Obj.transform;
			item.m_InfoBG = bg.GetComponent<MenuSprite>();

			item.m_InfoBG.ChangeAnime("ssa/Menu/List/assets/list_waku_card_ssa",1);
			// The card frame sits at a fixed offset within the row and stays hidden until detail
			// mode enables it.
			item.m_InfoBG.transform.localPosition = new Vector3(-58,99,20);

			item.m_InfoBG.SetRenderEnable(false);
		}
		
		
		if(item.m_InfoParams == null)
		{
			item.m_InfoParams = new Dictionary<int, MenuText>();
			
			// One text per PARAM key: the description anchors upper-left, the three numbers anchor
			// middle-right so their right edges line up, and the name and labels anchor
			// middle-left; all but the name are set to size 10, and each starts inactive.
			for(int i = (int)PARAM.MAX,key =0;key < i;key++)
			{
				GameObject text_obj = MenuSceneBase.InstantiateMenuText();
				MenuSceneBase.SetLayer(text_obj, m_Layer, true);
				text_obj.transform.parent = item.m_Obj.transform;
				
				item.m_InfoParams[key] = text_obj.GetComponent<MenuText>();
				
				if(key == (int)PARAM.TEXT)
				{
					item.m_InfoParams[key].SetAnchor(TextAnchor.UpperLeft);
				}
				else if(key == (int)PARAM.LIFE ||
				        key == (int)PARAM.ATTACK ||
				        key == (int)PARAM.SPEED)
				{
					item.m_InfoParams[key].SetAnchor(TextAnchor.MiddleRight);
				}
				else
				{
					item.m_InfoParams[key].SetAnchor(TextAnchor.MiddleLeft);
				}
				
				
				if(key != (int)PARAM.NAME)
					item.m_InfoParams[key].SetCharacterSize(10);
				
				item.m_InfoParams[key].SetAlignment(TextAlignment.Left);
				item.m_InfoParams[key].SetShadow(false);
				
				text_obj.SetActive(false);
			}
		}

		//新規マーク
		if(init)
		{
			item.SetSpriteNew();
			item.m_RootSprite.Play(0, -1, true);
			item.m_RootSprite.SetLocalPos(DrawIcon.LOCAL_POS_NEW);
		}
		

		// Icon mode hides every detail text and the card frame, so a reused DrawObj shows none of
		// them.
		if(m_IsIconList)
		{
			for(int i = (int)PARAM.MAX,key =0;key < i;key++)
			{
				item.m_InfoParams[key].transform.gameObject.SetActive(false);
			}
			item.m_InfoBG.SetRenderEnable(false);
		}
		//詳細情報描画
		else if(!m_IsIconList)
		{
			item.m_InfoBG.SetRenderEnable(true);

			//パラメータ情報表示

			int count = 0;
			// count starts at 0, or at 2 for chips of the CONSTANT_ON type, which moves their
			// first stat onto the second row.
			int life = UserHasChipManager.GetChipValueInt(tip, UserHasChipManager.ChipUpValue.LIFE);
			int attack = UserHasChipManager.GetChipValueInt(tip, UserHasChipManager.ChipUpValue.ATTACK);
			int speed = UserHasChipManager.GetChipValueInt(tip, UserHasChipManager.ChipUpValue.SPEED);
 
			// 常時発動タイプは二行目始まり
			if(UserHasChipManager.CheckChipType(tip, M_custom_tip.CHIP_TYPE_FLAG.CONSTANT_ON))
				count += 2;
	

			// Stats fill a two-column grid by slot count: a label goes at x = 56 + (count%2)*220,
			// y = 15 - (count/2+1)*28, with its value 168 further right. Count 0 puts the label at
			// (56,-13) and the value at (224,-13); count 1 moves to (276,-13); count 2 drops to
			// (56,-41). Zero-valued stats are hidden and take no slot.
			for(int i = (int)PARAM.MAX,key =0;key < i;key++)
			{
				Vector3 param_pos = Vector3.zero;
				// Color resets to white for each key, so only the number texts turn red (negative)
				// or blue (positive).
				FontColor color = FontColor.White;
				
				item.m_InfoParams[key].transform.gameObject.SetActive(true);
				item.m_InfoParams[key].SetRenderEnable (true, false);
				
				switch((PARAM)key)
				{
				case PARAM.NAME:
					item.m_InfoParams[key].SetText(StringTable.Instance.GetText(tip.name_text_id));
					param_pos = new Vector3(-44f,73,-8);
					break;
				case PARAM.TEXT:
					item.m_InfoParams[key].SetText(StringTable.Instance.GetText(tip.detail_text_id));
					param_pos = new Vector3(56f,33f,-8);
					break;
				case PARAM.LIFE_LABEL:
					if(life != 0)
					{
						item.m_InfoParams[key].SetText(StringTable.Instance.GetText("icon_list_thumb_param_life"));
						param_pos = new Vector3(56 + (count%2 * 220),15 - ((count/2+1) * 28),-8);
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				case PARAM.LIFE:
					if(life != 0)
					{
						item.m_InfoParams[key].SetText((life < 0?"-":"+") + life.ToString());
						param_pos = new Vector3(56 + (count%2 * 220) + 168,15 - ((count/2+1) * 28),-8);
						color = life < 0 ? FontColor.Red : FontColor.Blue;
						// The counter advances at the value, after its label was placed, so a
						// label and its value share one slot.
						++count;
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				case PARAM.ATTACK_LABEL:
					if(attack != 0)
					{
						item.m_InfoParams[key].SetText(StringTable.Instance.GetText("icon_list_thumb_param_atk"));
						param_pos = new Vector3(56 + (count%2 * 220),15 - ((count/2+1) * 28),-8);
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				case PARAM.ATTACK:
					if(attack != 0)
					{
						item.m_InfoParams[key].SetText((attack < 0?"-":"+") + attack.ToString());
						param_pos = new Vector3(56 + (count%2 * 220) + 168,15 - ((count/2+1) * 28),-8);
						color = attack < 0 ? FontColor.Red : FontColor.Blue;
						++count;
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				case PARAM.SPEED_LABEL:
					if(speed != 0)
					{
						item.m_InfoParams[key].SetText(StringTable.Instance.GetText("icon_list_thumb_param_spd"));
						param_pos = new Vector3(56 + (count%2 * 220),15 - ((count/2+1) * 28),-8);
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				case PARAM.SPEED:
					if(speed != 0)
					{
						item.m_InfoParams[key].SetText((speed < 0?"-":"+") + speed.ToString());
						param_pos = new Vector3(56 + (count%2 * 220) + 168,15 - ((count/2+1) * 28),-8);
						color = speed < 0 ? FontColor.Red : FontColor.Blue;
						
						++count;
					}
					else
						item.m_InfoParams[key].SetRenderEnable(false, false);
					break;
				}

				// Material and position are applied for every key; hidden keys keep the zero
				// position.
				item.m_InfoParams[key].SetMaterial(m_FontMaterial[color]);
				item.m_InfoParams[key].transform.localPosition = param_pos;
			}
		}
		
		
		//ここからアイコン周りの描画
		if(m_IsIconList)
		{
			// Grid placement: index 7 gives column 7%5 = 2 and row 7/5 = 1, so x = 2*120 = 240 and
			// y = -1*170 = -170, both then shifted by m_Ofs.
			pos.x = ((request_data_index % CHIP_NUM_ONE_LINE) * GetItemWidth());
			pos.y = -(request_data_index / CHIP_NUM_ONE_LINE) * GetItemHeight();
			
			pos.x += m_Ofs.x;
			pos.y += m_Ofs.y;
			
			item.m_Obj.transform.localPosition = Vector3.zero;
		}
		else
		{
			pos.x = 0;
			// Detail rows stack one per index: index 3 sits at y = -3*190 = -570 before m_Ofs is
			// added.
			pos.y = -request_data_index * GetItemHeight();
			
			pos.x += m_Ofs.x;
			pos.y += m_Ofs.y;
			
			item.m_Obj.transform.localPosition = new Vector3(0,-5f,0);//詳細一覧に表示させる
		}
		
		item.m_Root.transform.localPosition = pos;
		
		// アイコンシステム呼び出し
		if(item.SetIconChip(draw_item.data[(int)DrawItem.DATA.CHIP_ID]))
		{
			// A true result from SetIconChip also triggers the layer pass below.
			changeLayer = true;
		}
		
		//タッチコリジョンを登録
		string	col_name = GetItemColName() + request_data_index.ToString();
		Vector3 pivot = 		Vector3.zero;


		if(!m_IsIconList)
		{
			pivot.x = MenuListBase.INFO_COL_OFFSET_X;
		}

		item.m_IconRoot.CreateCollision(col_name, pivot);



		if(!m_IsIconList)
		{
			// In detail mode the collision is offset by INFO_COL_OFFSET_X and sized INFO_COL_WIDTH
			// wide and 190 plus INFO_COL_HEIGHT_SHORT high.
			TouchCollisionManager.Instance.SetSize(col_name, new Vector2(INFO_COL_WIDTH, GetItemHeight() + INFO_COL_HEIGHT_SHORT));
		}
		
		
		//インフォーメーションの描画
		DrawItemUpdate(item, request_data_index);
		
		
		//レイヤー調整
		if(changeLayer)
		{
			// The layer is set over the whole root hierarchy, covering the children created during
			// this call.
			MenuSceneBase.SetLayer(item.m_Root, m_Layer, true);
		}
		
		
		// 初めての生成だったとき、タッチ処理を登録
		if(first_create)
		{
			// Handlers are assigned only for a freshly created root, so a reused DrawObj is not
			// registered twice.
			item.m_IconRoot.m_TouchBeganProc	= ItemTouchBeganProc;
			item.m_IconRoot.m_TouchMovedProc	= ItemTouchMovedProc;
			item.m_IconRoot.m_TouchEndedProc	= ItemTouchEndedProc;
		}
	}
	
	/// <summary>
	/// Fills the one or two caption texts under an icon. GetDrawItemThumbParamKey supplies two data
	/// keys, and a second key of -1 means a single caption. Two non-empty captions are crossfaded
	/// in place, otherwise one is shown in a color chosen by its key.
	/// </summary>
	private void UpdateDrawItemThumbText(MenuListItemManager.DrawObj item, int request_data_index)
	{
		//初期化
		if(item.m_IconParams == null)
		{
			item.m_IconParams = new Dictionary<int, MenuText>();
			
			// Both caption texts share one position, so when two are shown they overlap and are
			// told apart only by their opposite fade materials.
			for(int i = 0,key =0;key < 2;key++)
			{
				GameObject text_obj = MenuSceneBase.InstantiateMenuText();
				MenuSceneBase.SetLayer(text_obj, m_Layer, true);
				text_obj.transform.parent = item.m_Obj.transform;
				text_obj.transform.localPosition = new Vector3(0f,-80,-50);
				
				item.m_IconParams[key] = text_obj.GetComponent<MenuText>();
				item.m_IconParams[key].SetCharacterSize(10);
				item.m_IconParams[key].SetAnchor(TextAnchor.MiddleCenter);
				item.m_IconParams[key].SetAlignment(TextAlignment.Center);
				item.m_IconParams[key].SetShadow(false);
				
				item.m_IconParams[key].SetRenderEnable(false, false);
			}
		}
		//詳細情報(各アイコン配置位置の右に表示)の場合はスキップ
		if(!m_IsIconList)
		{
			item.m_IconParams[0].SetRenderEnable(false, false);
			item.m_IconParams[1].SetRenderEnable(false, false);
			
			if(item.m_IconParamBG != null)
				item.m_IconParamBG.SetVisible(false);
			
			return;
		}
		
		
		
		DrawItem draw_item = m_ItemDataList[request_data_index];
		
		int[] get_param_key = new int[2];
		GetDrawItemThumbParamKey(DrawItem.DATA_TYPE.USER_HAS_CHIP, out get_param_key[0], out get_param_key[1], DrawItem.DATA.CHIP_ID);
		
		//単体
		bool single_view = (get_param_key[1] == -1);
		
		if(single_view)
		{
			FontColor color = FontColor.White;
			
			switch((DrawItem.DATA)get_param_key[0])
			{
			case DrawItem.DATA.LEVEL:
				// For a LEVEL key the text turns yellow once the value reaches the max_level of
				// the pilot's rarity row; int.Parse throws if that field is not an integer string.
				T_user_has_pilot t_user_has_pilot = UserHasPilotManager.Get(draw_item.data[(int)DrawItem.DATA.PILOT_ID]);
				
				M_pilot_rarity m_pilot_rarity = PilotTable.Get(t_user_has_pilot.pilot_id,t_user_has_pilot.rarity);
				
				if(draw_item.data[get_param_key[0]] >= int.Parse(m_pilot_rarity.max_level))
				{
					color = FontColor.Yellow;
				}
				break;
			case DrawItem.DATA.BATTLE_TYPE:
				// Battle type values 1, 2 and 3 map to red, cyan and green; any other value stays
				// white.
				if(draw_item.data[get_param_key[0]] == 1)
				{
					color = FontColor.Red;
				}
				else if(draw_item.data[get_param_key[0]] == 3)//サポート
				{
					color = FontColor.Green;
				}
				else if(draw_item.data[get_param_key[0]] == 2)
				{
					color = FontColor.Cyan;
				}
				break;
			}

			item.m_IconParams[0].SetRenderEnable(true,false);
			item.m_IconParams[0].SetMaterial(m_FontMaterial[color]);
			item.m_IconParams[0].SetText(GetThumbParamText(draw_item, (DrawItem.DATA)get_param_key[0]));
			item.m_IconParams[1].SetRenderEnable(false,false);
		}
		//両方表示
		else
		{
			string param_text_l = GetThumbParamText(draw_item, (DrawItem.DATA)get_param_key[0]);
			string param_text_r = GetThumbParamText(draw_item, (DrawItem.DATA)get_param_key[1]);
			
			// Crossfading needs both texts: the left fades from white to invisible while the right
			// fades in on the same spot.
			bool fade_enable = (param_text_l != string.Empty && param_text_r != string.Empty);
			
			if(fade_enable)
			{
				FadeMat mat_l = FadeMat.WHITE_INVISIBLE;
				FadeMat mat_r = FadeMat.INVISIBLE_WHITE;
				
				item.m_IconParams[0].SetRenderEnable(true, false);
				item.m_IconParams[0].SetMaterial(m_FadeMaterial[mat_l].GetMaterial());
				item.m_IconParams[0].SetText(param_text_l);
				
				item.m_IconParams[1].SetRenderEnable(true, false);
				item.m_IconParams[1].SetMaterial(m_FadeMaterial[mat_r].GetMaterial());
				item.m_IconParams[1].SetText(param_text_r);
			}
			else
			{
				FontColor color = FontColor.White;

				item.m_IconParams[0].SetRenderEnable(true, false);
				item.m_IconParams[0].SetMaterial(m_FontMaterial[color]);
				// With at most one non-empty text, that one is shown in plain white in the first
				// slot.
				item.m_IconParams[0].SetText((param_text_l == string.Empty)? param_text_r: param_text_l);
				item.m_IconParams[1].SetRenderEnable(false, false);
			}
		}
		
		
		// The plate is 105 wide and 80 - 50 = 30 high at the captions' x and y, drawn with the
		// translucent black plate material.
		item.SetIconParamBG(105f,
		                    MenuListChip.CHIP_ICON_PARAM_HEIGHT - 50,
		                    new Vector3(0,-80,0),
		                    m_PlateMat);
	}
	
	protected override void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index)
	{
		//タッチコリジョンを開放
		TouchCollisionManager.Instance.Remove(GetItemColName() + request_data_index.ToString());
		
		item.Clear();
		
		// Sprites are cleared only once the dictionary exists, which DrawItemSet creates together
		// with m_Obj.
		if(item.m_IconSprites != null)
			item.SpriteClear();
	}

	public override void UpdateListItemNumText()
	{
		if(m_ListNumText != null)
		{
			int count = 0;
			int max = 0;

			// Library mode shows 0 over the chip table size; owned mode shows the list length over
			// the storage maximum, for example 42/100.
			if(m_IsLibrary)
			{
				count = 0;
				max = ChipTable.Get().Length;
			}
			else
			{
				count = m_ItemMax;
				max = UserStatusManager.GetChipStorageMax();
			}

			m_ListNumText.SetText(count.ToString() + "/" + max.ToString());

		}
	}

	/// <summary>
	/// リストを再構築
	/// </summary>
	/// <param name="reset_scroll">リストのスクロール位置を保持(前置保存が必要)</param>
	protected override void Resize(bool reset_scroll)
	{
		if(m_IsIconList)
			m_ItemNumOneLine = CHIP_NUM_ONE_LINE;
		else
			m_ItemNumOneLine = 1;

		m_ItemMax = m_ItemDataList.Count;
		
		float scroll_y = 0;
		
		// To keep the position, the old scrolled fraction upper/(upper+lower) is applied to the
		// new range. Upper 100 and lower 300 give 0.25; with content height minus view height of
		// 800, scroll_y = 0.25 * -800 = -200.
		if(!reset_scroll)//スクロールを保持
		{
			scroll_y = m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float scroll_upper = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float scroll_lower = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float scroll_h = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			float max_y = m_ListItemManager.GetCalcScrollHeight(m_ItemMax,m_ItemNumOneLine,GetItemHeight()) - scroll_h;
			scroll_y = scroll_upper / (scroll_upper + scroll_lower) * (-max_y);
		}
		
		
		UpdateListOffset();
		
		m_ListItemManager.ItemResize(m_ItemNumOneLine, new Vector2(GetItemWidth(), GetItemHeight()), m_ItemMax, scroll_y,
		                             m_ViewOfs, m_ViewSize);
	}

	public int GetItemNum()
	{
		// Returns the smaller of the item count and the number of items the manager's window
		// holds.
		return (m_ItemMax < m_ListItemManager.GetItemNumWindow()) ? m_ItemMax : m_ListItemManager.GetItemNumWindow();
	}

	public void SetListSwitch(bool is_icon_list)
	{

	}

	public bool GetListSwitch()
	{
		// True while the list draws as an icon grid, false in detail mode.
		return m_IsIconList;
	}
}
