/*
 * Holds, sorts and decorates a scrolling list of menu entries, each a DrawItem whose data
 * dictionary is keyed by DrawItem.DATA values. A subclass supplies the list kind through
 * GetListItem and fills in the overridable hooks such as Resize, the DrawItem set/update/clear
 * trio and UpdateListItemNumText; m_ListItemManager is never assigned in this class and must exist
 * before any method that forwards to it. DataListSort strips any takeoff entry, orders the rest by
 * a key chosen from the sort rule, optionally re-sorts by SORT_PRIORITY, puts one takeoff entry
 * back at index 0 and stamps DRAW_INDEX. UpdateDrawItemList then refreshes SELECTABLE values and
 * redraws through the manager, and UpdateItemSelectable sets each drawn object's icons from those
 * values. The touch handlers enlarge the pressed entry and, on a long hold or an enabled short
 * tap, open a shared detail dialog between SetDetailIn and SetDetailOut, while Destroy removes the
 * list root, the count display and the manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// メニューリスト のBaseクラス
/// </summary>
internal abstract class MenuListBase
{
	/// <summary>
	/// Sort priorities a SortPriorityProc returns: 1 first, 3 last.
	/// </summary>
	public enum ENABLE_TO_BATTLE_PRIORITY
	{
		LOW = 3,
	}

	// List phases for SetListPhase: 1 is SCROLL in every subclass's LIST_PHASE (the list takes
	// touches and scrolls).
	public static class ListPhase
	{
		public const int Normal = 1;
	}
	public static class PHASE
	{
		public const int SELECT = 1;
	}
	public static class Phase
	{
		public const int SCROLL_ONLY = 1;
	}

	/// <summary>
	/// Chosen once in the constructor, this value picks the touch collision names, the id keys used
	/// by GetDataIdx, the detail dialog type and the vertical margin in UpdateListOffset; its enum
	/// name also becomes the root object's name.
	/// </summary>
	public enum ListItem
	{
		Pilot,
		Trail,
		Plan,
		Parts,
		Chip,
		Dogtag,
		InviteBonus,
	}

	// コールバック宣言
	public delegate void	SelectCallback(DrawItem item);

	// アイテム非表示コールバック宣言
	public delegate bool IsInvisibleProc(DrawItem item);

	// 選択可能コールバック宣言
	public delegate DrawItem.SELECTABLE IsSelectableProc(DrawItem item);
	protected SelectCallback	m_CallbackProc;
	/// <summary>
	/// When set, UpdateDrawItemList calls it for every entry and stores the result under
	/// SELECTABLE, which UpdateItemSelectable then reads to pick icons and gray-out.
	/// </summary>
	public IsSelectableProc		m_IsSelectableProc;
	public IsInvisibleProc		m_IsInvisibleProc;

	// Sortリング用優先度取得プロシージャ宣言
	public delegate int SortPriorityProc(DrawItem item);
	/// <summary>
	/// Stored by SetSortPriorityProc, which also switches on the extra SORT_PRIORITY pass at the
	/// end of DataListSort.
	/// </summary>
	protected SortPriorityProc	m_SortPriorityProc;

	// リストアイテム
	protected ListItem			m_ListItem;

	// 描画アイテム管理クラス
	protected MenuListItemManager		m_ListItemManager;

	// データリスト
	protected List<DrawItem>			m_ItemDataList;

	// 描画レイヤー
	protected int					m_Layer;

	// スクリーンに対するリストの描画原点
	protected Vector2				m_ViewOfs;
	/// <summary>
	/// Full view size; UpdateListOffset subtracts half its width and adds half its height, so
	/// m_ViewOfs is treated as the view's centre.
	/// </summary>
	protected Vector2				m_ViewSize;

	// リストの原点座標
	protected Vector2				m_ListOfs;
	
	// アイテム1個の幅
	protected Vector2				m_ItemSize;

	// リストの描画原点
	protected Vector2				m_Ofs;
	
	// アイテム間に挟む空白
	protected int					m_BlankLine;

	// 外部破棄される前提なので注意
	protected GameObject			m_ObjRoot;
	/// <summary>
	/// Scene owner used to gate touches through GetButtonEnable, to switch its buttons off and on
	/// around the detail view, and to run the full-screen fades.
	/// </summary>
	protected MenuSceneMain			m_Parent;

	// 画面フェーズ
	protected int					m_Phase;
	
	// リスト表示形式の切り替え
	protected bool					m_IsIconList;
	
	// リストアイテム名
	protected string				m_ItemName;

	// ソートルール
	protected GameDefine.SORT_RULE	m_LastSort;

	// 出撃アイコン追加
	protected bool					m_EnableTakeoff;

	// 優先度表示可能か
	protected bool					m_EnableSortPriority;

    // カウント情報
    protected int					m_ItemNumOneLine;	// 1行当たりのアイテム数
	protected int					m_ItemMax;			// アイテム最大数

	/// <summary>
	/// When true, UpdateDrawItemList also refreshes the count text after each redraw.
	/// </summary>
	protected bool					m_ListNumEnable;	// ゲットリスト数表示可能
	/// <summary>
	/// Created lazily by CreateListItemNumObj and parented to m_ObjRoot when that exists; Destroy
	/// removes it on its own as well.
	/// </summary>
	private GameObject				m_ListNumRoot;
	/// <summary>
	/// Frame sprite for the count display, created once on the first SetItemNumSpriteEnable call.
	/// </summary>
	private MenuSprite				m_ListNumSprite;
	protected MenuText				m_ListNumText;

	// 詳細情報
	protected bool					m_ViewDetail;		// 詳細表示中か
	/// <summary>
	/// Enables the long-press path: ItemTouchBeganProc only starts the hold timer while this is
	/// true.
	/// </summary>
	protected bool					m_EnableDetail;		// タッチイベント詳細有効か
	/// <summary>
	/// Enables the short-tap path in ItemTouchEndedProc; it stays false unless
	/// SetShortTouchDetailEnable turns it on.
	/// </summary>
	private	  bool					m_EnableShortTouchDetail;
	/// <summary>
	/// Passed to the detail dialog only for Chip lists; every other list kind opens it with false.
	/// </summary>
	protected bool					m_EnableDetailDialogFavorite;
	/// <summary>
	/// Created on the first detail request under m_ObjRoot and reused for later requests.
	/// </summary>
	public MenuDetailDialog			m_MenuDetailDialog;
	/// <summary>
	/// Time of the current press, or -1 when no long press is pending; moving too far, the touch
	/// ending and the dialog opening all reset it to -1.
	/// </summary>
	protected float					m_TouchStartTime;	// タップタイムカウンタ
	protected string				m_TouchColName;

	protected StatusViewBase		m_StatusViewBase;	// ステータス
	/// <summary>
	/// Entry last passed to SetDetailIn; SetDetailOut leaves it unchanged.
	/// </summary>
	protected DrawItem				m_StatusViewItem;
	protected bool					m_EnableStatusPersonalBtn;

	// ソート基準
	public static float				INFO_COL_OFFSET_X	= 246f;
	public static float				INFO_COL_WIDTH		= 600f;
	public static float				INFO_COL_HEIGHT_SHORT	= -20;	// アイテム名列の高さが一段
	/// <summary>
	/// Pilot that trail lists combine with for the unit-stat sorts; ids "0" and "-1" count as no
	/// pilot.
	/// </summary>
	protected T_user_has_pilot		m_SortBasePilot;
	/// <summary>
	/// Trail that pilot lists combine with for the unit-stat and GET_EXP sorts and for the
	/// CALC_VALUE text; ids "0" and "-1" count as no trail.
	/// </summary>
	protected T_user_has_robot		m_SortBaseTrail;

	// ソートビュー
	private SortDialog.SORT_VIEW	m_SortView;

	/// <summary>
	/// アイテムによるList初期化
	/// </summary>
	protected abstract ListItem GetListItem();

	/// <summary>
	/// サイズ取得
	/// </summary>
	protected abstract float GetItemWidth();
	protected abstract float GetItemHeight();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuListBase(MenuSceneMain parent)
	{
		// GetListItem below is a virtual call made from the base constructor, so the subclass
		// override runs before the subclass constructor body and must not depend on state that
		// body sets.
		m_Parent = parent;

		// リストアイテムから名前を取り出す
		m_ListItem = GetListItem();
		// For example, ListItem.Chip gives the name "Chip", so the root object is called
		// "ChipListRoot" and Remove's log says "ChipList".
		m_ItemName = m_ListItem.ToString();

		// Every count display object and the detail dialog hang under this root, so destroying it
		// removes them with it.
		m_ObjRoot = new GameObject(m_ItemName + "ListRoot");
		m_Layer = MenuSceneBase.GetLayerScrollMenu2();

		// Defaults: no detail view open, long-press detail on, favorite toggle offered in the chip
		// dialog; short-tap detail and the icon layout start false.
		m_ViewDetail			= false;
		m_EnableDetail			= true;
		m_EnableDetailDialogFavorite	= true;

		// Kept off until SetStatusPersonalBtnEnable turns it on.
		m_EnableStatusPersonalBtn = false;
	}
	/// <summary>
	/// 詳細ビュー つまみ情報プロパティ
	/// </summary>
	public void SetSortPriorityProc(SortPriorityProc proc)
	{
		// Nothing in this class turns m_EnableSortPriority off again, so once set every later
		// DataListSort adds the priority pass.
		m_SortPriorityProc	= proc;
		m_EnableSortPriority = true;
	}
	/// <summary>
	/// Pilot and trail bases are kept separately: the pilot base affects trail lists and the trail
	/// base affects pilot lists in DataListSort and GetThumbParamText.
	/// </summary>
	public void SetSortBase(T_user_has_pilot user_pilot)
	{
		m_SortBasePilot = user_pilot;
	}
	public void SetSortBase(T_user_has_robot user_robo)
	{
		m_SortBaseTrail = user_robo;
	}

	/// <summary>
	/// 状態遷移時のフェーズ構成
	/// </summary>
	public virtual void SetListPhase(int phase)
	{
		// Base version only stores the phase; subclasses override it to react to phase changes.
		m_Phase = phase;
	}

	/// <summary>
	/// 描画アイテムが必要であれば初期化
	/// </summary>
	public void InitListItem()
	{
		// Forwards to the manager without a null check, so m_ListItemManager must already be
		// assigned.
		m_ListItemManager.InitItem();
	}

	/// <summary>
	/// 詳細表示中か
	/// </summary>
	public bool IsViewDetail()
	{
		// True between SetDetailIn and SetDetailOut; both touch paths refuse to open a second
		// detail view while it is set.
		return m_ViewDetail;
	}
	/// <summary>
	/// データ削除
	/// </summary>
	public void Remove(int find_data, int data_idx)
	{
		// Finds the first entry whose data[data_idx] equals find_data; entries without that key
		// are skipped by Get.
		int idx = Get(find_data, data_idx);
		if(idx == -1){
			// On no match the list is left unchanged and only a log line is written.
			Debug.Log("Remove Failed " + m_ItemName + "List" + " find_data:" + find_data + " data_idx:" + (DrawItem.DATA)data_idx);
			return;
		}
		
		// Only the data list changes here; the drawn objects and the count text catch up on the
		// next UpdateDrawItemList.
		m_ItemDataList.RemoveAt(idx);
	}

	/// <summary>
	/// リスト形式の切り替えボタン表示管理
	/// </summary>
	public void ListSwitch(bool reset_scroll = false)
	{
		// The base Resize is empty, so the layout change itself happens in the subclass override;
		// UpdateListOffset also reads this flag for its top margin.
		m_IsIconList = !m_IsIconList;
		Resize(reset_scroll);	// サイズ再計算
	}
	
	/// <summary>
	/// リスト表示をアイコンかリストか
	/// </summary>
	public bool GetIsIconList()
	{
		return m_IsIconList;
	}

	/// <summary>
	/// データ数取得
	/// </summary>
	public int GetDataNum()
	{
		// Returns 0 when no list exists yet; when a takeoff entry has been inserted it is included
		// in the count.
		if(m_ItemDataList != null){
			return m_ItemDataList.Count;
		}
		
		return 0;
	}
	/// <summary>
	/// アイテム取得
	/// </summary>
	public DrawItem GetDrawItem(int idx)
	{
		// Only the upper bound is checked, so callers pass an index of zero or more; a null list
		// or an index past the end gives null.
		if(m_ItemDataList == null || m_ItemDataList.Count <= idx){
			return null;
		}
		
		return m_ItemDataList[idx];
	}

	/// <summary>
	/// データID(indexの順番)を積極してインデックス取得
	/// </summary>
	public int GetDataIdx(int id, bool is_user_id = false)
	{
		// Without a data list nothing can match, so -1 is returned.
		if(m_ItemDataList == null){
			return -1;
		}

		// 指定された積極する順番のID
		int targetId = -1;

		// Only Pilot, Trail and Plan lists are supported; is_user_id chooses between the
		// user-owned data type and the drawn data type for that kind.
		switch(m_ListItem){
		case ListItem.Pilot:
			targetId = is_user_id ? (int)DrawItem.DATA_TYPE.USER_HAS_PILOT : (int)DrawItem.DATA_TYPE.DRAW_PILOT;
			break;
		case ListItem.Trail:
			targetId = is_user_id ? (int)DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER : (int)DrawItem.DATA_TYPE.DRAW_TRAILKRIEGER;
			break;
		case ListItem.Plan:
			targetId = is_user_id ? (int)DrawItem.DATA_TYPE.USER_HAS_TRAILPLAN : (int)DrawItem.DATA_TYPE.DRAW_TRAILPLAN;
			break;
		// Parts, Chip, Dogtag and InviteBonus lists always get -1.
		default: 
			return -1;
		}

		// 指定したDataIdのキー取得
		int targetDataIdKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)targetId, is_user_id);

		// Linear scan returning the first matching index, so with duplicate ids the earlier entry
		// wins.
		for(int i = 0; i < m_ItemDataList.Count; i++){
			DrawItem	item = m_ItemDataList[i];

			// Entries lacking the key, such as a takeoff entry with only DATA_TYPE set, are
			// skipped instead of throwing.
			if(item.data.ContainsKey(targetDataIdKey) && item.data[targetDataIdKey] == id){
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// カウント情報のOnOffと位置調整（全部Set）
	/// </summary>
	public void SetItemNumEnable(bool enable)
	{
		// Sprite and text are switched together; either can also be switched alone with the two
		// methods below.
		SetItemNumSpriteEnable(enable);
		SetItemNumTextEnable(enable);
	}
	public void SetItemNumSpriteEnable(bool enable)
	{
		// Makes sure the count root and text exist before the sprite is attached to the root.
		CreateListItemNumObj();
		if(m_ListNumSprite == null){
			// Created once, placed 5 units in front of the count root, and set not to play on
			// start before its animation is assigned.
			GameObject	sprite_obj = MenuSceneBase.InstantiateMenuSsSprite();
			sprite_obj.transform.parent = m_ListNumRoot.transform;
			sprite_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

			m_ListNumSprite = sprite_obj.GetComponent<MenuSprite>();
			m_ListNumSprite.SetPlayAtStart(false);
			m_ListNumSprite.ChangeAnime("ssa/Menu/List/assets/shoji_waku_anime_1_ssa", 1);
		}
		// Later calls only change visibility, reusing the existing sprite.
		m_ListNumSprite.SetRenderEnable(enable);
	}
	public void SetItemNumTextEnable(bool enable)
	{
		CreateListItemNumObj();
		// Also makes UpdateDrawItemList refresh the text on each redraw while enabled.
		m_ListNumEnable = enable;
		m_ListNumText.SetRenderEnable(enable, false);
		if(enable){
			// The base UpdateListItemNumText is empty, so the text content comes from the subclass
			// override.
			UpdateListItemNumText();
		}
	}
	public void SetItemNumPos(Vector3 pos)
	{
		// Offset from the screen origin with z -100, the same base CreateListItemNumObj uses, so a
		// pos of zero restores the default placement.
		CreateListItemNumObj();
		m_ListNumRoot.transform.localPosition = pos + new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, -100.0f);
	}
	protected void CreateListItemNumObj()
	{
		// Lazily builds the count root; without m_ObjRoot it stays at the scene root with its
		// default position and layer.
		if(m_ListNumRoot == null){
			m_ListNumRoot = new GameObject("ListItemNum");
			if(m_ObjRoot != null){
				m_ListNumRoot.transform.parent = m_ObjRoot.transform;
				m_ListNumRoot.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, -100.0f);
				m_ListNumRoot.layer = LayerMask.NameToLayer("UI");
			}
		}
		
		// The text is created once at a fixed local position under the count root and stays hidden
		// until SetItemNumTextEnable(true).
		if(m_ListNumText == null){
			GameObject	text_obj = MenuSceneBase.InstantiateMenuText();
			text_obj.transform.parent = m_ListNumRoot.transform;
			text_obj.transform.localPosition = new Vector3(555, -1100, -10);

			m_ListNumText = text_obj.GetComponent<MenuText>();
			m_ListNumText.SetAnchor(TextAnchor.MiddleCenter);
			m_ListNumText.SetRenderEnable(false, false);
		}
	}

	/// <summary>
	/// アイテム描画原点取得
	/// </summary>
	public GameObject GetItemRoot()
	{
		// Forwards to the manager without a null check.
		return m_ListItemManager.GetItemRoot();
	}

	/// <summary>
	/// スクロール取得
	/// </summary>
	public MenuScroll GetMenuScroll()
	{
		return m_ListItemManager.GetMenuScroll();
	}

	/// <summary>
	/// ListManager
	/// </summary>
	public MenuListItemManager GetListItemManager()
	{
		return m_ListItemManager;
	}

	/// <summary>
	/// ソート
	/// </summary>
	public GameDefine.SORT_RULE GetLastSort()
	{
		// Last rule passed to DataListSort, or the enum's default value before any sort;
		// GetDrawItemThumbParamKey reads it to choose thumbnail values.
		return m_LastSort;
	}

	/// <summary>
	/// リソース破棄
	/// </summary>
	public void Destroy()
	{
		// The manager is destroyed first, then the root objects; Unity's Object.Destroy takes
		// effect at the end of the frame.
		if(m_ListItemManager != null){
			m_ListItemManager.Destroy();
		}
		
		// 親グループ削除
		if(m_ObjRoot != null){
			Object.Destroy(m_ObjRoot);
			m_ObjRoot = null;	// 外部で破棄される可能性があるので
		}
		// The count root is destroyed separately because it was created unparented when m_ObjRoot
		// was missing at the time.
		if(m_ListNumRoot != null){
			Object.Destroy(m_ListNumRoot);
			m_ListNumRoot = null;
		}

		// リソースキャッシュ破棄
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// タッチ終了イベント有効化
	/// </summary>
	public void SetTouchEndedSE(bool enable)
	{
		// Forwards the touch sound flag to the manager, or only logs if no manager exists yet.
		if(m_ListItemManager != null){
			m_ListItemManager.SetTouchSEEnable(enable);
		}
		else{
			Debug.Log("SetTocuhEndedSe Failed !!!!!");		
		}
	}


	/// <summary>
	/// データリスト加工（StateStart時などに呼び出し添え字:rule）
	/// </summary>
	protected virtual void InitDataList(GameDefine.SORT_RULE sort)
	{

	}

	/// <summary>
	/// スクロール範囲再定義
	/// </summary>
	protected virtual void Resize(bool reset_scroll)
	{
		
	}

	/// <summary>
	/// 描画指定アイテム内容更新
	/// </summary>
	protected virtual void DrawItemUpdate(MenuListItemManager.DrawObj item, int request_data_index)
	{
		
	}

	/// <summary>
	/// 描画指定アイテム内容設定
	/// </summary>
	protected virtual void DrawItemSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		
	}

	/// <summary>
	/// 描画指定アイテムクリア
	/// </summary>
	protected virtual void DrawItemClear(MenuListItemManager.DrawObj item, int request_data_index)
	{

	}

	/// <summary>
	/// カウント情報更新
	/// </summary>
	public virtual void UpdateListItemNumText()
	{

	}




	/// <summary>
	/// 詳細ビューへ遷移
	/// </summary>
	protected void SetDetailIn(DrawItem item, bool full_screen, float fade_sec = 0.1f, bool play_se = true)
	{
		// The decide sound plays by default; pass play_se false when the caller plays its own
		// sound.
		if(play_se){
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
		}

		// Setting the flag first blocks the other touch path from opening a second view.
		m_ViewDetail   = true;
		m_StatusViewItem = item;

		// Turning the parent's buttons off makes ItemTouchBeganProc ignore new presses and
		// ItemTouchMovedProc undo any enlarged entry until SetDetailOut.
		CircleMenu.Instance.SetEnable(false);
		m_Parent.SetButtonEnable(false);
		
		// 暗転
		if(full_screen){
			// Only the full-screen form fades to black, over fade_sec seconds.
			m_Parent.SetMenuFadeColor(MenuSceneMain.MenuFadeColor.Black);
			m_Parent.FullFadeOut(fade_sec, 0f);
		}
	}
	protected void SetDetailOut(bool full_screen)
	{
		// Undoes SetDetailIn; call it with the same full_screen value so a fade-out is matched by
		// a fade-in.
		m_ViewDetail   = false;

		CircleMenu.Instance.SetEnable(true);
		m_Parent.SetButtonEnable(true);
		
		// 明転
		if(full_screen){
			// The fade-in always lasts 0.1 seconds, whatever fade_sec SetDetailIn used.
			m_Parent.FullFadeIn(0.1f, 0f);
		}
	}

	/// <summary>
	/// ステータスビュー取得
	/// </summary>
	public StatusViewBase GetStatusView()
	{
		return m_StatusViewBase;
	}

	/// <summary>
	/// ステータス個別ボタン設定
	/// </summary>
	public void SetStatusPersonalBtnEnable(bool flg)
	{
		m_EnableStatusPersonalBtn = flg;
	}

	/// <summary>
	/// 保護ボタン設定（詳細）
	/// </summary>
	public void SetStatusProtectBtnEnable(bool flg)
	{
		// Only Chip lists pass this flag on to the detail dialog.
		m_EnableDetailDialogFavorite = flg;
	}
	/// <summary>
	/// パーツ詳細をタップで開くか
	/// </summary>
	public void SetShortTouchDetailEnable(bool flg)
	{
		// Enables opening the detail dialog on a short tap in ItemTouchEndedProc for Parts, Chip
		// and Dogtag lists.
		m_EnableShortTouchDetail = flg;
	}
	/// <summary>
	/// タップされたネームオブジェクト名からリスト添え字取得
	/// </summary>
	protected int GetTouchItemIdx()
	{
		// The touched collision name is this list's thumb name plus the entry's index in
		// m_ItemDataList.
		string touchMenuName = m_ListItemManager.GetMenuScroll().GetTouchItemName();
		// -1 means the touched collision belongs to something else, such as a button.
		int idx = touchMenuName.IndexOf(GetItemColName());
		int resIdx = -1;
		if(idx != -1){
			// Removing the thumb name must leave only digits or int.Parse throws; for example
			// "chip_thumb12" gives 12.
			resIdx = int.Parse(touchMenuName.Replace(GetItemColName(), string.Empty));
		}
			
		return resIdx;
	}

	/// <summary>
	/// タッチ判定コリジョンネーム
	/// </summary>
	protected string GetItemColName()
	{
		// One thumb collision name per list kind; the detail touch paths match the touched name
		// against it.
		switch(m_ListItem){
		case ListItem.Pilot:		return "pilot_thumb";
		case ListItem.Trail:		return "trailkrieger_thumb";
		case ListItem.Plan:			return "trailplan_thumb";
		case ListItem.Parts:		return "parts_thumb";
		case ListItem.Chip:			return "chip_thumb";
		case ListItem.Dogtag:		return "dogtag_thumb";
		case ListItem.InviteBonus:	return "invite_bonus_thumb";
		}
		// Returned for a list kind with no entry above, so GetTouchItemIdx finds no match and
		// returns -1.
		return "col_name_nothing!!!!";
	}
	protected string GetItemBtnColName()
	{
		// Button collision names follow the same pattern as the thumb names, with "_btn" in place
		// of "_thumb".
		switch(m_ListItem){
		case ListItem.Pilot:		return "pilot_btn";
		case ListItem.Trail:		return "trailkrieger_btn";
		case ListItem.Plan:			return "trailplan_btn";
		case ListItem.Parts:		return "parts_btn";
		case ListItem.Chip:			return "chip_btn";
		case ListItem.Dogtag:		return "dogtag_btn";
		case ListItem.InviteBonus:	return "invite_bonus_btn";
		}
		return "col_name_nothing!!!!";
	}

	/// <summary>
	/// アイテムのSpriteセットアップ（選択可能フラグにより）
	/// </summary>
	protected void UpdateItemSelectable(MenuListItemManager.DrawObj obj, DrawItem item)
	{
		// Looks up the user-owned record for the entry's data type to derive the protected and new
		// flags, applies them to the drawn object, writes them back into item.data, then sets the
		// selection icons from SELECTABLE.
		bool isProtected = false;
		bool isNew = false;

		// Every entry must hold DATA_TYPE; types not listed, such as a takeoff entry, leave both
		// flags false.
		switch((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE]){
		case DrawItem.DATA_TYPE.USER_HAS_PILOT:
			// A pilot record can only give the new flag; only trail and chip records can be
			// protected.
			T_user_has_pilot user_pilot = UserHasPilotManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID]);
			if(user_pilot != null && user_pilot.is_new){
				isNew = true;
			}
			break;
		case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
			T_user_has_robot user_robo = UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]);
			// is_protected is a string, and bool.Parse accepts only true/false in any letter case
			// and throws on anything else.
			if(user_robo != null && bool.Parse(user_robo.is_protected)){
				isProtected = true;
			}
			if(user_robo != null && user_robo.is_new){
				isNew = true;
			}
			break;
		case DrawItem.DATA_TYPE.USER_HAS_TRAILPLAN:
			T_user_has_robot_plan user_plan = UserHasTrailPlanManager.Get(item.data[(int)DrawItem.DATA.USER_TRAILPLAN_ID]);
			if(user_plan != null && user_plan.is_new){
				isNew = true;
			}
			break;
		case DrawItem.DATA_TYPE.USER_HAS_PARTS:
			T_user_has_robot_parts user_parts = UserHasPartsManager.Get(item.data[(int)DrawItem.DATA.USER_PARTS_ID]);
			if(user_parts != null && user_parts.is_new){
				isNew = true;
			}
			break;
		case DrawItem.DATA_TYPE.USER_HAS_CHIP:
			T_user_has_custom_tip user_chip = UserHasChipManager.Get(item.data[(int)DrawItem.DATA.USER_CHIP_ID]);
			if(user_chip != null && bool.Parse(user_chip.is_protected)){
				isProtected = true;
			}
			if(user_chip != null && user_chip.is_new){
				isNew = true;
			}
			break;
		case DrawItem.DATA_TYPE.DRAW_DOGTAG:
		case DrawItem.DATA_TYPE.USER_HAS_DOGTAG:
			// Dogtags are looked up by a string id, so the stored number is converted first.
			UserHasDogtagData user_dogtag = UserHasDogtagManager.Get(item.data[(int)DrawItem.DATA.USER_DOGTAG_ID].ToString());
			if(user_dogtag != null && user_dogtag.is_new){
				isNew = true;
			}
			break;
		}
		
		
		// 装備禁止アイコン
		if(isProtected){
			// Protected entries also get IS_FAVORITE 1, which the FAVORITE sort reads.
			obj.SetSpriteProtected();
			// The icon flags are written back into item.data, so the FAVORITE sort uses
			// IS_FAVORITE as set on the last draw.
			item.data[(int)DrawItem.DATA.IS_FAVORITE] = 1;
		}
		// Both the icon and IS_FAVORITE are cleared for every entry that is not protected, so
		// stale values from an earlier draw do not remain.
		if(isProtected == false){
			obj.SetSpriteActive(DrawIcon.TYPE.PROTECTED, false);
			item.data[(int)DrawItem.DATA.IS_FAVORITE] = 0;
		}
		
		// NEWアイコン
		if(isNew){
			// The root sprite is used as the NEW mark and is null-checked because not every drawn
			// object has one.
			if(obj.m_RootSprite != null){
				obj.m_RootSprite.SetRenderEnable(true);
			}
			item.data[(int)DrawItem.DATA.IS_NEW] = 1;
		}
		else{
			if(obj.m_RootSprite != null){
				obj.m_RootSprite.SetRenderEnable(false);
			}
			item.data[(int)DrawItem.DATA.IS_NEW] = 0;
		}
		
		// 個々のアイコン
		bool isProc = false;
		// Every selectable state other than CAN hides all the other icons. Entries with no
		// SELECTABLE key, or with CAN, get the full reset below.
		if(item.data.ContainsKey((int)DrawItem.DATA.SELECTABLE)){
			// Filled in by UpdateDrawItemList when m_IsSelectableProc is set; without it the key
			// may be absent and the reset below runs.
			int select_enable = item.data[(int)DrawItem.DATA.SELECTABLE];
			// CAN is left to the reset below, which clears gray-out and hides every selection
			// icon.
			if(select_enable != (int)DrawItem.SELECTABLE.CAN){
				isProc = true;
				switch((DrawItem.SELECTABLE)select_enable){
				// Plain gray-out shows no selection icon at all; all six are hidden.
				case DrawItem.SELECTABLE.GRAY_OUT:
					obj.SetGrayOut(m_ListItem, true);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
					obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					break;
				// Each plain state and its _GRAY_OUT twin share one branch, and gray-out is on
				// only for the twin; each branch shows its own icon and hides the others, and no
				// branch ever shows NOT_SELECT.
				case DrawItem.SELECTABLE.ALREADY_PARTY_LEADER:			case DrawItem.SELECTABLE.ALREADY_PARTY_LEADER_GRAY_OUT:
					obj.SetGrayOut(m_ListItem, (select_enable == (int)DrawItem.SELECTABLE.ALREADY_PARTY_LEADER_GRAY_OUT));
					obj.SetSpriteSelectPartyLeader();
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
					obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					break;
				// Unlike the leader branch, this one keeps PARTY_LEADER hidden and shows the party
				// icon instead.
				case DrawItem.SELECTABLE.ALREADY_PARTY:					case DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT:
					obj.SetGrayOut(m_ListItem, (select_enable == (int)DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT));
					obj.SetSpriteSelectParty();
					obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
					obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					break;
				// Both this pair and the ALREADY_SELECT pair show the same SELECTED icon with the
				// same hides.
				case DrawItem.SELECTABLE.ALREADY_SELECT_BASE:			case DrawItem.SELECTABLE.ALREADY_SELECT_BASE_GRAY_OUT:
					obj.SetGrayOut(m_ListItem, (select_enable == (int)DrawItem.SELECTABLE.ALREADY_SELECT_BASE_GRAY_OUT));
					obj.SetSpriteSelected();
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
					obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					break;
				case DrawItem.SELECTABLE.ALREADY_SELECT:				case DrawItem.SELECTABLE.ALREADY_SELECT_GRAY_OUT:
					obj.SetGrayOut(m_ListItem, (select_enable == (int)DrawItem.SELECTABLE.ALREADY_SELECT_GRAY_OUT));
					obj.SetSpriteSelected();
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
					obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					break;
					
				default:
					// Numbered states are ranges: the offset from the range start goes to Stop, so
					// ALREADY_SELECT_NUMBER+2 calls Stop(2).
					if(select_enable >= (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER && select_enable <= (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_END){
						obj.SetGrayOut(m_ListItem, false);
						obj.SetSpriteSelectNumber();
						// The SELECT_NUMBER entry must exist in m_IconSprites, because the
						// dictionary is indexed directly.
						obj.m_IconSprites[DrawIcon.TYPE.SELECT_NUMBER].Stop(select_enable - (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER);	// 1始まりノンドロップダウン配列添え字
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
						obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					}
					else if(select_enable >= (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_GRAY_OUT && select_enable <= (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_END_GRAY_OUT){
						// Same as the range above but grayed out, with the offset taken from the
						// gray range's own start.
						obj.SetGrayOut(m_ListItem, true);
						obj.SetSpriteSelectNumber();
						obj.m_IconSprites[DrawIcon.TYPE.SELECT_NUMBER].Stop(select_enable - (int)DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER_GRAY_OUT);	// 1始まりノンドロップダウン配列添え字
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
						obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
					}
					else if(select_enable >= (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER && select_enable <= (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER_END){
						// Only the matching party member icon stays on; every other selection icon
						// is hidden.
						obj.SetGrayOut(m_ListItem, false);
						// Party member ranges are turned into a party number that starts at 1. For
						// example, ALREADY_PARTY_MEMBER+2 gives party 3.
						obj.SetSpriteSelectPartyMember(select_enable - (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER + 1);	// 1始まりのPartyNumber
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
						obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					}
					else if(select_enable >= (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER_GRAY_OUT && select_enable <= (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER_END_GRAY_OUT){
						// Grayed twin of the member range: ALREADY_PARTY_MEMBER_GRAY_OUT+0 gives
						// party 1.
						obj.SetGrayOut(m_ListItem, true);
						obj.SetSpriteSelectPartyMember(select_enable - (int)DrawItem.SELECTABLE.ALREADY_PARTY_MEMBER_GRAY_OUT + 1);	// 1始まりのPartyNumber
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
						obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
						obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
						obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
					}
					// A non-CAN value outside every case and range changes no sprite, because
					// isProc is already true and the reset below is skipped.
					break;
				}
			}
		}

		// Reached for CAN or a missing SELECTABLE key; removes gray-out and every selection icon
		// left from an earlier draw.
		if(isProc == false){
			obj.SetGrayOut(m_ListItem, false);
			obj.SetSpriteActive(DrawIcon.TYPE.PARTY, false);
			obj.SetSpriteActive(DrawIcon.TYPE.SELECTED,	false);
			obj.SetSpriteActive(DrawIcon.TYPE.NOT_SELECT, false);
			obj.SetSpriteActive(DrawIcon.TYPE.PARTY_MEMBER, false);
			obj.SetSpriteActive(DrawIcon.TYPE.PARTY_LEADER, false);
			obj.SetSpriteActive(DrawIcon.TYPE.SELECT_NUMBER, false);
		}
	}

	/// <summary>
	/// ソートによる描画物再設定（全Inavlidate）データサイズが変わる場合はResize（スクロール再計算）呼び出しオプションあり
	/// </summary>
	public void UpdateDrawItemList(bool resize_data = false, bool scroll_init = false)
	{
		// データリストのサイズが変わる可能性がある場合
		if(resize_data){
			// Resize comes first so the scroll range matches a list whose length changed;
			// scroll_init is passed on to reset the scroll position.
			Resize(scroll_init);	// 添え字スクロールを先頭に戻す
		}

		// 選択可能デリゲートチェック
		if(m_IsSelectableProc != null){
			// When the proc is set, m_ItemDataList must exist; every entry, a takeoff entry
			// included, gets a new SELECTABLE value.
			int itemsNum = m_ItemDataList.Count;
		
			for(int i = 0; i<itemsNum; ++i){
				// Runs before UpdateDrawItem so the redraw reads fresh SELECTABLE values.
				m_ItemDataList[i].data[(int)DrawItem.DATA.SELECTABLE] = (int)m_IsSelectableProc(m_ItemDataList[i]);
			}
		}

		// 現在の描画位置からすべてのアイテム描画物を再設定
		m_ListItemManager.UpdateDrawItem();
		// The count text is refreshed only while enabled, after the redraw.
		if(m_ListNumEnable){
			UpdateListItemNumText();
		}
	}


	/// <summary>
	/// スクロールリスト描画オフセット調整
	/// </summary>
	protected void UpdateListOffset()
	{
		// Left edge: list origin plus view centre minus half the view width; for example ListOfs
		// 0, ViewOfs 0, ViewSize 600 gives -300.
		m_Ofs.x = m_ListOfs.x + m_ViewOfs.x - m_ViewSize.x/2;
		// The y value is built in two steps: list origin, then view top minus a margin.
		m_Ofs.y = m_ListOfs.y;
		// Margin is 70 in icon layout, else 120 for Plan lists and 100 for others; with ViewOfs.y
		// 0, ViewSize.y 800 and a Pilot list, y = 0 + 400 - 100 = 300.
		m_Ofs.y += (m_ViewOfs.y + m_ViewSize.y/2) - (m_IsIconList ? 70 : ((m_ListItem == ListItem.Plan ? 120 : 100)));	// アイコンリストの場合はExtTag内容が欠けない為
	}


	/// <summary>
	/// データリストの出撃アイコンを除外アルゴリズム
	/// </summary>
	protected void DataListSortableProc()
	{
		// An empty or missing list is left as it is.
		if(m_ItemDataList == null || m_ItemDataList.Count == 0){
			return;
		}

		// A new list is built and assigned, so lists taken earlier from m_ItemDataList keep their
		// old contents.
		List<DrawItem> newItemList = new List<DrawItem>();		// ソートされた新しいアイテムリスト
		foreach(var val in m_ItemDataList){
			
			// Every entry must hold DATA_TYPE or the dictionary lookup throws.
			DrawItem.DATA_TYPE type = (DrawItem.DATA_TYPE)val.data[(int)DrawItem.DATA.DATA_TYPE];

			// ソート後に追加されるもの
			if(type == DrawItem.DATA_TYPE.TAKEOFF){
				// Takeoff entries are kept out of the sort; InsertOtherData adds a single fresh
				// one back at index 0 afterwards.
				continue;
			}

			// リスト追加
			newItemList.Add(val);
		}

		// An all-takeoff list only logs here; the empty list is still stored, and DataListSort
		// then takes its empty path.
		if(newItemList.Count == 0){
			Debug.Log("Sortable data is nothing !!!");
		}

		// Replacing the list also drops takeoff entries when no sort follows.
		m_ItemDataList = newItemList;
	}

	/// <summary>
	/// データリストソートアルゴリズム プッシュするソートルールと昇順・降順マスターデータ数を超えて扱えない 取得個数超えて扱わないと例外になる（輸送機探し场）
	/// プッシュするソートの処理をフィルターすること★★
	/// </summary>
	public void DataListSort(GameDefine.SORT_RULE sort)
	{
		// ソート条件記憶
		m_LastSort = sort;

		// 特殊な並び順アイテムリストを除外
		DataListSortableProc();

		// リストが空の状態で下ルートの処理は不要
		if(m_ItemDataList == null || m_ItemDataList.Count <= 0){
			// On an empty list a takeoff entry may still be inserted and m_LastSort is already
			// updated, but no DRAW_INDEX is written.
			InsertOtherData();
			return;
		}

		// The first remaining entry's type stands for the whole list when a rule needs a
		// type-specific key.
		int firstDataId = m_ItemDataList[0].data[(int)DrawItem.DATA.DATA_TYPE];
		// Defaults are key 0 in ascending order; each case below sets its own key and direction.
		int	targetKey		= 0;
		bool isDesc			= false;

		// ソートルールに応じて比較Keyを決定
		switch(sort){
		// LIBRARY sorts ascending by picture-book number for Pilot, Trail and Plan lists, and by
		// the first entry's id key for the others.
		case GameDefine.SORT_RULE.LIBRARY:
			if(m_ListItem == ListItem.Pilot || m_ListItem == ListItem.Trail || m_ListItem == ListItem.Plan){
				targetKey	= (int)DrawItem.DATA.ZUKAN_ID;
			}
			else{
				targetKey	= DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)firstDataId, false);	// Zukan
			}
			
			break;
		// Value rules sort descending so the largest value comes first; the type rules, ROBO_TYPE,
		// PARTS_TYPE, CHIP_TYPE and AIUEO stay ascending.
		case GameDefine.SORT_RULE.GET:				targetKey	= (int)DrawItem.DATA.GET_ORDER;		isDesc = true;	break;
		case GameDefine.SORT_RULE.LEVEL:			targetKey	= (int)DrawItem.DATA.LEVEL;			isDesc = true;	break;
		case GameDefine.SORT_RULE.RARITY:			targetKey	= (int)DrawItem.DATA.RARITY;		isDesc = true;	break;
		case GameDefine.SORT_RULE.LIFE:				targetKey	= (int)DrawItem.DATA.LIFE;			isDesc = true;	break;	// 数値が入ってるはず
		case GameDefine.SORT_RULE.ATACK:			targetKey	= (int)DrawItem.DATA.ATTACK;		isDesc = true;	break;
		case GameDefine.SORT_RULE.SPEED:			targetKey	= (int)DrawItem.DATA.SPEED;			isDesc = true;	break;
		case GameDefine.SORT_RULE.TECHNIC:			targetKey	= (int)DrawItem.DATA.TECHNIC;		isDesc = true;	break;
		case GameDefine.SORT_RULE.SLOT_NUM:			targetKey	= (int)DrawItem.DATA.SLOT_NUM;		isDesc = true;	break;
		// All three type rules share BATTLE_TYPE; DataListSortByKey orders them differently based
		// on the rule.
		case GameDefine.SORT_RULE.TYPE_COMBAT:		targetKey	= (int)DrawItem.DATA.BATTLE_TYPE;	break;	// 値比較が必要
		case GameDefine.SORT_RULE.TYPE_CANNON:		targetKey	= (int)DrawItem.DATA.BATTLE_TYPE;	break;
		case GameDefine.SORT_RULE.TYPE_SHOT:		targetKey	= (int)DrawItem.DATA.BATTLE_TYPE;	break;
		// Reads IS_FAVORITE as written by UpdateItemSelectable on the last draw, so entries never
		// drawn keep whatever value they were built with.
		case GameDefine.SORT_RULE.FAVORITE:			targetKey	= (int)DrawItem.DATA.IS_FAVORITE;		isDesc = true;	break;
		case GameDefine.SORT_RULE.PRICE:			targetKey	= (int)DrawItem.DATA.SELL_PRICE;	isDesc = true;	break;
		case GameDefine.SORT_RULE.ROBO_TYPE:		targetKey	= (int)DrawItem.DATA.ROBO_TYPE;		break;
		case GameDefine.SORT_RULE.PARTS_TYPE:		targetKey	= (int)DrawItem.DATA.PARTS_TYPE;	break;
		case GameDefine.SORT_RULE.CHIP_TYPE:		targetKey	= (int)DrawItem.DATA.CHIP_TYPE;		break;	// 値比較が必要
		case GameDefine.SORT_RULE.ALL_UP:			targetKey	= (int)DrawItem.DATA.ALL_UP;		isDesc = true;	break;
		case GameDefine.SORT_RULE.SKILL_UP:			targetKey	= (int)DrawItem.DATA.SKILL_UP;		isDesc = true;	break;
		case GameDefine.SORT_RULE.WEAK_GARD:		targetKey	= (int)DrawItem.DATA.WEAK_GARD;		isDesc = true;	break;
		case GameDefine.SORT_RULE.LIMIT_BREAK:		targetKey	= (int)DrawItem.DATA.LIMIT_BREAK;	isDesc = true;	break;
		case GameDefine.SORT_RULE.OTHER_CHIP:		targetKey	= (int)DrawItem.DATA.OTHER_CHIP;	isDesc = true;	break;
		// AIUEO sorts ascending by NAME_ID.
		case GameDefine.SORT_RULE.AIUEO:			targetKey	= (int)DrawItem.DATA.NAME_ID;			break;
		// The unit rules first compute CALC_VALUE for every entry, then sort descending by it; the
		// branch depends on the first entry's type.
		case GameDefine.SORT_RULE.UNIT_LIFE:
			targetKey = (int)DrawItem.DATA.CALC_VALUE;	isDesc = true;	
			// A list whose first entry is neither a user pilot nor a user trail gets no CALC_VALUE
			// here, and the sort only runs if that key already exists on the first entry.
			switch((DrawItem.DATA_TYPE)m_ItemDataList[0].data[(int)DrawItem.DATA.DATA_TYPE]){
			case DrawItem.DATA_TYPE.USER_HAS_PILOT:
				// With a trail base, each pilot's value is computed by ParamCalc together with
				// that trail's user_trail_id.
				if(m_SortBaseTrail != null && m_SortBaseTrail.trail_id != "0" && m_SortBaseTrail.trail_id != "-1"){
					int user_trail_id = int.Parse(m_SortBaseTrail.user_trail_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitLife(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID], user_trail_id);
					}
				}
				else{
					// Without a trail base the pilot's own value is scaled by 10000 through
					// decimal; for example 1.2345 becomes 12345, and GetThumbParamText divides by
					// 10000 again to show it.
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = (int)((decimal)UserHasPilotManager.GetParam(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID]).life * 10000);
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
				// With a pilot base, each trail's value is computed by ParamCalc together with
				// that pilot's pilot_id.
				if(m_SortBasePilot != null && m_SortBasePilot.pilot_id != "0" && m_SortBasePilot.pilot_id != "-1"){
					int user_pilot_id = int.Parse(m_SortBasePilot.pilot_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitLife(user_pilot_id, item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]);
					}
				}
				else{
					// Without a pilot base, the trail's own value including chips is used.
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = UserHasTrailKriegerManager.GetLifeWithChip(UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]));
					}
				}
				break;
			}
			break;
		case GameDefine.SORT_RULE.UNIT_ATTACK:
			targetKey = (int)DrawItem.DATA.CALC_VALUE;	isDesc = true;	
			switch((DrawItem.DATA_TYPE)m_ItemDataList[0].data[(int)DrawItem.DATA.DATA_TYPE]){
			case DrawItem.DATA_TYPE.USER_HAS_PILOT:
				if(m_SortBaseTrail != null && m_SortBaseTrail.trail_id != "0" && m_SortBaseTrail.trail_id != "-1"){
					int user_trail_id = int.Parse(m_SortBaseTrail.user_trail_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitAttack(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID], user_trail_id);
					}
				}
				else{
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = (int)((decimal)UserHasPilotManager.GetParam(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID]).attack * 10000);
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
				if(m_SortBasePilot != null && m_SortBasePilot.pilot_id != "0" && m_SortBasePilot.pilot_id != "-1"){
					int user_pilot_id = int.Parse(m_SortBasePilot.pilot_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitAttack(user_pilot_id, item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]);
					}
				}
				else{
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = UserHasTrailKriegerManager.GetAttackWithChip(UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]));
					}
				}
				break;
			}
			break;
		case GameDefine.SORT_RULE.UNIT_SPEED:			
			targetKey = (int)DrawItem.DATA.CALC_VALUE;		isDesc = true;	
			switch((DrawItem.DATA_TYPE)m_ItemDataList[0].data[(int)DrawItem.DATA.DATA_TYPE]){
			case DrawItem.DATA_TYPE.USER_HAS_PILOT:
				if(m_SortBaseTrail != null && m_SortBaseTrail.trail_id != "0" && m_SortBaseTrail.trail_id != "-1"){
					int user_trail_id = int.Parse(m_SortBaseTrail.user_trail_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitSpeed(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID], user_trail_id);
					}
				}
				else{
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = (int)((decimal)UserHasPilotManager.GetParam(item.data[(int)DrawItem.DATA.USER_HAS_PILOT_ID]).speed * 10000);
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
				if(m_SortBasePilot != null && m_SortBasePilot.pilot_id != "0" && m_SortBasePilot.pilot_id != "-1"){
					int user_pilot_id = int.Parse(m_SortBasePilot.pilot_id);
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = ParamCalc.GetUnitSpeed(user_pilot_id, item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]);
					}
				}
				else{
					foreach(var item in m_ItemDataList){
						item.data[targetKey] = UserHasTrailKriegerManager.GetSpeedWithChip(UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID]));
					}
				}
				break;
			}
			break;
		// GET_EXP fills EXP_COMBINE from the trail base's master data combined with each entry's
		// trail record, rounded to an int.
		case GameDefine.SORT_RULE.GET_EXP:
			targetKey	= (int)DrawItem.DATA.EXP_COMBINE;	isDesc = true;
			// Without a valid trail base the values already in EXP_COMBINE are sorted as they are.
			if(m_SortBaseTrail != null && m_SortBaseTrail.trail_id != "0" && m_SortBaseTrail.trail_id != "-1"){
				M_robot def = RobotTable.Get(m_SortBaseTrail.trail_id);
				foreach(var item in m_ItemDataList){
					item.data[targetKey] = Mathf.RoundToInt(UserHasTrailKriegerManager.GetConbineParam(def, UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID])).exp);
				}
			}
		
			break;
		// Any rule not listed, NONE included, logs and falls back to GET_ORDER in ascending order.
		default:
			Debug.Log("未実装ソート！！！");
			targetKey = (int)DrawItem.DATA.GET_ORDER;
			break;
		}

		// The main sort replaces m_ItemDataList with a newly ordered list.
		DataListSortByKey(sort, targetKey, isDesc);

		// ★アイテムの優先度付加
		if(m_EnableSortPriority){
			// LINQ ordering is stable, so this second ascending pass groups entries by priority
			// while keeping the rule order within each group; for example priorities 3,1,1 after a
			// level sort put the two priority-1 entries first, still in level order.
			DataListSortByKey(GameDefine.SORT_RULE.NONE, (int)DrawItem.DATA.SORT_PRIORITY, false);
		}

		// インサート用データを先頭に
		InsertOtherData();

		// ソート順を登録
		int idx = 0;
		// DRAW_INDEX records the final position, including the takeoff entry, so it matches the
		// index into m_ItemDataList.
		foreach(var item in m_ItemDataList){
			item.data[(int)DrawItem.DATA.DRAW_INDEX] = idx;
			idx++;
		}
	}

	/// <summary>
	/// Key指定ソートロジック
	/// </summary>
	protected void DataListSortByKey(GameDefine.SORT_RULE sort, int key, bool desc)
	{
		// Only the first entry is checked for the key, so every entry must hold it; the caller
		// must also pass a non-empty list, since index 0 is read.
		if(m_ItemDataList[0].data.ContainsKey(key) == false){	// 判定(Keyから値を取得しているので存在しないKeyを指定するとErrorになりスクリーンダンプする)
			Debug.Log("Failed Sort !!!! key:" + ((DrawItem.DATA)key) + " is not contains");
			return;
		}

		// CombatTypeは0始まりのソートキーではなく3種なので配置を考慮
		if(sort == GameDefine.SORT_RULE.TYPE_COMBAT || sort == GameDefine.SORT_RULE.TYPE_SHOT || sort == GameDefine.SORT_RULE.TYPE_CANNON){
			// Entries with BATTLE_TYPE 0 are taken out before ordering and appended after it,
			// keeping their relative order.
			var blankItemList = m_ItemDataList.FindAll(p => p.data[key] == 0);
			m_ItemDataList.RemoveAll(p => p.data[key] == 0);
			switch(sort){
			// Each rule rotates the values 1 to 3 with modulo 3 and sorts descending: TYPE_COMBAT
			// maps 1,2,3 to 2,0,1 giving the order 1,3,2.
			case GameDefine.SORT_RULE.TYPE_COMBAT:	m_ItemDataList = (m_ItemDataList.OrderByDescending(p => (p.data[key] + 1) % 3)).ToList<DrawItem>();	break;
			// TYPE_SHOT maps 1,2,3 to 1,2,0, giving the order 2,1,3.
			case GameDefine.SORT_RULE.TYPE_SHOT:		m_ItemDataList = (m_ItemDataList.OrderByDescending(p => p.data[key] % 3)).ToList<DrawItem>();			break;
			// TYPE_CANNON maps 1,2,3 to 0,1,2, giving the order 3,2,1.
			case GameDefine.SORT_RULE.TYPE_CANNON:	m_ItemDataList = (m_ItemDataList.OrderByDescending(p => (p.data[key] + 2) % 3)).ToList<DrawItem>();	break;
			}
			
			// 空アイテムは一番後ろに
			m_ItemDataList = m_ItemDataList.Concat(blankItemList).ToList<DrawItem>();
		}
		else{
			// Plain numeric order on the key; ties keep their previous order because OrderBy is
			// stable.
			if(!desc){
				m_ItemDataList = (m_ItemDataList.OrderBy(p => p.data[key])).ToList<DrawItem>();
			}
			else{
				m_ItemDataList = (m_ItemDataList.OrderByDescending(p => p.data[key])).ToList<DrawItem>();
			}
		}
	}
	/// <summary>
	/// ソート終端にデータ挿入
	/// </summary>
	protected void InsertOtherData()
	{
		// Index0に出撃アイテム
		if(m_EnableTakeoff){
			// Runs after all sorting so the takeoff entry always ends up at index 0.
			DrawItem takeOff = new DrawItem();
			// Only DATA_TYPE is set, so lookups that check ContainsKey, such as Get and
			// GetDataIdx, skip this entry.
			takeOff.data[(int)DrawItem.DATA.DATA_TYPE] = (int)DrawItem.DATA_TYPE.TAKEOFF;
			m_ItemDataList.Insert(0, takeOff);
		}
	}


	/// <summary>
	/// ソートランクに従って描画アイテムパラメータを決定
	/// </summary>
	protected int GetIconParamKey(GameDefine.SORT_RULE rule, DrawItem.DATA_TYPE type)
	{
		// Maps a sort rule to the data key whose value an icon shows; rules not listed fall back
		// to the entry type's id key.
		switch(rule){
		case GameDefine.SORT_RULE.LEVEL:		return (int)DrawItem.DATA.LEVEL;
		case GameDefine.SORT_RULE.LIFE:			return (int)DrawItem.DATA.LIFE;
		case GameDefine.SORT_RULE.ATACK:		return (int)DrawItem.DATA.ATTACK;
		case GameDefine.SORT_RULE.SPEED:		return (int)DrawItem.DATA.SPEED;
		case GameDefine.SORT_RULE.UNIT_LIFE:	return (int)DrawItem.DATA.CALC_VALUE;
		case GameDefine.SORT_RULE.UNIT_ATTACK:	return (int)DrawItem.DATA.CALC_VALUE;
		case GameDefine.SORT_RULE.UNIT_SPEED:	return (int)DrawItem.DATA.CALC_VALUE;
		case GameDefine.SORT_RULE.PRICE:		return (int)DrawItem.DATA.CALC_VALUE;
		// The id key is the master id, because is_user_id is false.
		default:								return GetDrawItemIdKey(type, false);
		}
	}
	protected int GetDrawItemIdKey(DrawItem.DATA_TYPE type, bool is_user_id)
	{
		// Types not listed, dogtags and plans among them, give key 0.
		int key = 0;
		switch(type){
		// For user pilots both choices give USER_HAS_PILOT_ID.
		case DrawItem.DATA_TYPE.USER_HAS_PILOT:			key = is_user_id ? (int)DrawItem.DATA.USER_HAS_PILOT_ID		: (int)DrawItem.DATA.USER_HAS_PILOT_ID;		break;
		case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:	key = is_user_id ? (int)DrawItem.DATA.USER_HAS_TRAILKRIEGER_ID : (int)DrawItem.DATA.TRAILKRIEGER_ID;	break;
		case DrawItem.DATA_TYPE.USER_HAS_PARTS:			key = is_user_id ? (int)DrawItem.DATA.USER_PARTS_ID 	: (int)DrawItem.DATA.PARTS_ID;		break;
		case DrawItem.DATA_TYPE.USER_HAS_CHIP:			key = is_user_id ? (int)DrawItem.DATA.USER_CHIP_ID 		: (int)DrawItem.DATA.CHIP_ID;		break;
		}
		
		return key;
	}

	/// <summary>
	/// 添え字対象のデータを求める
	/// </summary>
	protected int Get(int find_data, int data_idx)
	{
		// Linear search used by Remove; the first match wins and -1 means none.
		int cnt = m_ItemDataList.Count;
		for(int i=0; i<cnt; ++i){
			
			// Entries without the key are skipped instead of throwing.
			if(m_ItemDataList[i].data.ContainsKey(data_idx)){
				if(m_ItemDataList[i].data[data_idx] == find_data)	return i;
			}
		}
		
		return -1;
	}



	/// <summary>
	/// アイテムタッチベガンイベント
	/// </summary>
	protected void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		// メニューボタン無効時処理しない
		if(!m_Parent.GetButtonEnable()){
			// Ignored while the parent's buttons are off, for example while a detail view is open.
			return;
		}
		// Acts only on the first frame of a press, not on repeated Began callbacks.
		if(m_ListItemManager.GetMenuScroll().GetTouchState() != TouchScreen.TouchState.Began){
			return;
		}
		
		// The pressed entry is enlarged by 1.2 in icon layout or 1.05 in list layout; the change
		// is made on the sprite's parent so the whole entry grows.
		float scale= m_IsIconList ? 1.2f : 1.05f;
		// ItemTouchEndedProc and the moved path put the scale back to 1.
		sprite.transform.parent.transform.localScale = new Vector3(scale, scale, 1.0f);	// 描画親オブジェクト制御
		
		
		// 再配置
		string colName = sprite.GetCollisionName();
		// The collision info is fetched by the sprite's collision name.
		TouchCollisionManager.CollisionInfo col = TouchCollisionManager.Instance.GetCollisionInfo(colName);
		Vector3 pos = col.primitive.transform.localPosition;
		// The collision's local y is divided by the same factor; for example y 120 becomes 100 at
		// scale 1.2.
		pos.y *= 1.0f/scale;
		col.primitive.transform.localPosition = pos;
		
		Vector3 locPos = sprite.transform.parent.transform.localPosition;
		// Pushes the entry to z -50 while pressed; ItemTouchEndedProc puts it back at 0.
		locPos.z = -50.0f;
		sprite.transform.parent.transform.localPosition = locPos;

		
		if(m_EnableDetail){
			// Starts the long-press timer that ItemTouchMovedProc checks, but only when long-press
			// detail is enabled.
			m_TouchStartTime	= Time.time;
			m_TouchColName		= colName;		// クリック中にリストの原点が移動する可能性があるからColNameでもつ
		}
	}
	
	/// <summary>
	/// アイテムタッチムーブイベント
	/// </summary>
	protected void ItemTouchMovedProc(MenuSpriteBase sprite)
	{
		
		// Distances are measured on touch 0 only, from where that touch started.
		TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo(0);
		// 指が大きく動いた場合は詳細表示解除
		bool isRelease = false;
		// More than 30 units of travel turns the press into a drag: the hold timer is cancelled
		// and the entry shrinks back.
		if(Vector3.Distance(info.pos, info.start) > 30.0f){
			isRelease = true;
			// -1 keeps the long-press check below from firing for the rest of this touch.
			m_TouchStartTime = -1;
			sprite.transform.parent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			// ★ライブラリ時のスクロール中にリスナーがくっついてしまった時用の暫定処理
			GetMenuScroll().UpdateCollision();
		}
		// メニューボタン無効時はスケールを戻す
		if(!m_Parent.GetButtonEnable()){
			// When the buttons are off, the enlarged entry is shrunk back here, since no detail
			// may open.
			sprite.transform.parent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// ★ライブラリ時のスクロール中にリスナーがくっついてしまった時用の暫定処理
			GetMenuScroll().UpdateCollision();
		}
		
		// The long-press check below runs only on Moved callbacks.
		if(m_ListItemManager.GetMenuScroll().GetTouchState() != TouchScreen.TouchState.Moved){
			return;
		}
		
		// Opens the detail view once the press has lasted more than 1 second without a drag; for
		// example a press at 5.0 seconds and a Moved callback at 6.2 with under 30 units of travel
		// opens it.
		if(m_EnableDetail
		   && !m_ViewDetail
		   && m_TouchStartTime != -1
		   && (Time.time - m_TouchStartTime) > 1.0f
		   && !isRelease){
			// ロングプロセス詳細表示 類似のメニュースタイルが増えるようならもうちょいクラス化する
			m_TouchStartTime = -1;
			// Only Parts, Chip and Dogtag lists have a detail dialog; other lists just cancel the
			// timer.
			if(m_ListItem == ListItem.Parts || m_ListItem == ListItem.Chip || m_ListItem == ListItem.Dogtag){
				if(m_MenuDetailDialog == null){
					// The dialog is created once under the list root and reused by both touch
					// paths.
					m_MenuDetailDialog = MenuDetailDialog.CreateDetailDialog(m_ObjRoot);
				}
				
				MenuDetailDialog.DetailItem detailType = MenuDetailDialog.DetailItem.None;
				switch(m_ListItem){
				case ListItem.Parts:	detailType = MenuDetailDialog.DetailItem.Parts;			break;
				case ListItem.Chip:		detailType = MenuDetailDialog.DetailItem.Chip;			break;
				case ListItem.Dogtag:	detailType = MenuDetailDialog.DetailItem.Dogtag;		break;
				}

				// 詳細表示
				int itemIdx = GetTouchItemIdx();
				// -1 means the touched collision is not one of this list's thumbs, so nothing
				// opens.
				if(itemIdx != -1){
					// ダイアログにCloseプロセスを登録
					m_MenuDetailDialog.SetDialogFinishProc(
						() => {
							// Closing the dialog leaves the detail view and redraws, so icon
							// changes made in the dialog appear in the list.
							SetDetailOut(false);
							m_ListItemManager.UpdateDrawItem();
						});

					// ダイアログにお気に入り登録プロセスを登録
					if(m_ListItem == ListItem.Chip){
						// Chip lists also redraw when the favorite toggle ends, since protection
						// changes the icons UpdateItemSelectable shows.
						m_MenuDetailDialog.SetFavEndedProc(() => { m_ListItemManager.UpdateDrawItem(); });
					}
					
					// 詳細表示
					DrawItem item = m_ItemDataList[itemIdx];
					// Opens without a full-screen fade and with the decide sound.
					SetDetailIn(item, false);

					// ダイアログに詳細データオープン
					int dataTypeKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], (m_ListItem != ListItem.Dogtag));	// ドッグタグのみ図鑑ID
					// Sends the id read through the chosen key, plus whether the chip favorite
					// toggle is offered.
					m_MenuDetailDialog.SetHasIn(detailType, item.data[dataTypeKey], (m_EnableDetailDialogFavorite && m_ListItem == ListItem.Chip));	// Chipのみ開き方が違う
				}
			}
		}
	}
	
	/// <summary>
	/// アイテムタッチエンディングイベント
	/// </summary>
	protected void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// 追加用に係数を元に戻す
		sprite.transform.parent.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Every end of touch shrinks the entry back and refreshes the scroll's collisions, whether
		// or not it counts as a tap.
		GetMenuScroll().UpdateCollision();
		
		// 再配置戻す
		Vector3 dstPos = sprite.transform.parent.transform.localPosition;
		dstPos.z = 0.0f;
		sprite.transform.parent.transform.localPosition = dstPos;
		
		
		// Any pending long press is cancelled.
		m_TouchStartTime = -1;
		// The tap check below runs only when the scroll reports Ended.
		if(m_ListItemManager.GetMenuScroll().GetTouchState() != TouchScreen.TouchState.Ended){
			return;
		}
		
		// Distance is measured on touch 0 from its start point, as in the moved handler.
		TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo(0);
		bool isRelease = false;
		// The tap limit of 15 units is stricter than the 30-unit drag limit in ItemTouchMovedProc.
		if(Vector3.Distance(info.pos, info.start) > 15){	// 20だとたまにスライド中のリストがロードされるので15
			isRelease = true;
		}

		// Requires short-tap detail to be enabled, no open detail view, no drag, and an Ended
		// state passed in by the caller as well as reported by the scroll.
		if(m_EnableShortTouchDetail && !m_ViewDetail && !isRelease && state == TouchScreen.TouchState.Ended){
			// ショートプロセス詳細表示 類似のメニュースタイルが増えるようならもうちょいクラス化する
			if(m_ListItem == ListItem.Parts || m_ListItem == ListItem.Chip || m_ListItem == ListItem.Dogtag){
				// Same lazy dialog as the long-press path.
				if(m_MenuDetailDialog == null){
					m_MenuDetailDialog = MenuDetailDialog.CreateDetailDialog(m_ObjRoot);
				}
				
				MenuDetailDialog.DetailItem detailType = MenuDetailDialog.DetailItem.None;
				switch(m_ListItem){
				case ListItem.Parts:	detailType = MenuDetailDialog.DetailItem.Parts;			break;
				case ListItem.Chip:		detailType = MenuDetailDialog.DetailItem.Chip;			break;
				case ListItem.Dogtag:	detailType = MenuDetailDialog.DetailItem.Dogtag;		break;
				}

				// 詳細表示
				int itemIdx = GetTouchItemIdx();
				// A touch outside this list's thumbs gives -1 and opens nothing.
				if(itemIdx != -1){
					// ダイアログにCloseプロセスを登録
					m_MenuDetailDialog.SetDialogFinishProc(
						() => {
							// Closing leaves the detail view and redraws the entries, as in the
							// long-press path.
							SetDetailOut(false);
							m_ListItemManager.UpdateDrawItem();
						});

					// ダイアログにお気に入り登録プロセスを登録
					if(m_ListItem == ListItem.Chip){
						m_MenuDetailDialog.SetFavEndedProc(() => { m_ListItemManager.UpdateDrawItem(); });
					}
										
					// 詳細表示
					DrawItem item = m_ItemDataList[itemIdx];
					// Opens without a full-screen fade, with the decide sound.
					SetDetailIn(item, false);
					
					// ダイアログに詳細データオープン
					int dataTypeKey = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], true);
					// The tap path always reads the user id key, even for Dogtag lists, unlike the
					// long-press path.
					m_MenuDetailDialog.SetHasIn(detailType, item.data[dataTypeKey], (m_EnableDetailDialogFavorite && m_ListItem == ListItem.Chip));	// Chipのみ開き方が違う
				}
			}
		}
	}
	
	
	/// <summary>
	/// 格闘攻撃 格闘防御 近距離攻撃 次距離防御 などの値取得
	/// </summary>
	protected void GetDrawItemThumbParamKey(DrawItem.DATA_TYPE type, out int out_param_key, out int out_param_key2, DrawItem.DATA default_key = DrawItem.DATA.LEVEL, bool is_library = false)	// defaultはまだ利用未想定
	{
		// Picks up to two data keys for a thumbnail from the last sort rule; -1 means no second
		// value. For example LIFE with the default key gives LIFE then LEVEL.
		switch(m_LastSort){
		case GameDefine.SORT_RULE.GET:
		case GameDefine.SORT_RULE.LEVEL:		
		case GameDefine.SORT_RULE.RARITY:		
		case GameDefine.SORT_RULE.FAVORITE:		
			// Rules whose value is not worth showing display only default_key.
			out_param_key	= (int)default_key;
			out_param_key2	= -1;	
			break;
			
		case GameDefine.SORT_RULE.TYPE_COMBAT:
		case GameDefine.SORT_RULE.TYPE_SHOT:
		case GameDefine.SORT_RULE.TYPE_CANNON:	
			// Type rules show the battle type, and Pilot and Trail lists outside the picture book
			// also show the level.
			out_param_key	= (int)DrawItem.DATA.BATTLE_TYPE;	
			out_param_key2	= -1;	

			// ライブラリ以外はBaseのLvも追加
			if(!is_library){
				// パイロット・プレハブ
				if(m_ListItem == ListItem.Pilot || m_ListItem == ListItem.Trail){
					out_param_key2	= (int)DrawItem.DATA.LEVEL;
				}
			}
			break;	
		case GameDefine.SORT_RULE.LIFE:			
			// Stat rules show the sorted stat first and default_key second.
			out_param_key	= (int)DrawItem.DATA.LIFE;
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.ATACK:		
			out_param_key	= (int)DrawItem.DATA.ATTACK;		
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.SPEED:		
			out_param_key	= (int)DrawItem.DATA.SPEED;		
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.TECHNIC:		
			out_param_key	= (int)DrawItem.DATA.TECHNIC;		
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.SLOT_NUM:		
			out_param_key	= (int)DrawItem.DATA.SLOT_NUM;	
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.LIBRARY:		
			// パーツは図鑑番号がないので持ってる数を表示
			if(m_ListItem == ListItem.Parts){
				// Parts lists show only default_key in library order.
				out_param_key	= (int)default_key;
				out_param_key2	= -1;	
			}
			else if(m_ListItem == ListItem.Pilot || m_ListItem == ListItem.Trail || m_ListItem == ListItem.Plan){
				// Pilot, Trail and Plan lists show their picture-book number with default_key.
				out_param_key	= (int)DrawItem.DATA.ZUKAN_ID;
				out_param_key2	= (int)default_key;	
			}
			else{
				// Other lists show the id key of the given type.
				out_param_key	= DrawItem.GetDataTypeEachIdKey(type, false);		// Zukan
				out_param_key2	= (int)default_key;		
			}
			break;
		case GameDefine.SORT_RULE.UNIT_LIFE:	
		case GameDefine.SORT_RULE.UNIT_ATTACK:
		case GameDefine.SORT_RULE.UNIT_SPEED:	
			// Unit rules show the computed CALC_VALUE alone.
			out_param_key	= (int)DrawItem.DATA.CALC_VALUE;	
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.PRICE:		
			out_param_key	= (int)DrawItem.DATA.SELL_PRICE;	
			out_param_key2	= -1;	
			break;

		case GameDefine.SORT_RULE.GET_EXP:		
			out_param_key	= (int)DrawItem.DATA.EXP_COMBINE;
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.AIUEO:		
			// AIUEO sorts by NAME_ID but shows ZUKAN_ID.
			out_param_key	= (int)DrawItem.DATA.ZUKAN_ID;
			out_param_key2	= -1;
			break;
		case GameDefine.SORT_RULE.CHIP_TYPE:	
			out_param_key	= (int)DrawItem.DATA.CHIP_TYPE;		
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.ALL_UP:		
			out_param_key	= (int)DrawItem.DATA.ALL_UP;		
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.SKILL_UP:		
			out_param_key	= (int)DrawItem.DATA.SKILL_UP;		
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.WEAK_GARD:	
			out_param_key	= (int)DrawItem.DATA.WEAK_GARD;	
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.LIMIT_BREAK:	
			out_param_key	= (int)DrawItem.DATA.LIMIT_BREAK;	
			out_param_key2	= (int)default_key;	
			break;
		case GameDefine.SORT_RULE.OTHER_CHIP:	
			out_param_key	= (int)DrawItem.DATA.OTHER_CHIP;	
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.ROBO_TYPE:	
			out_param_key	= (int)DrawItem.DATA.ROBO_TYPE;		
			out_param_key2	= -1;	
			break;
		case GameDefine.SORT_RULE.PARTS_TYPE:	
			out_param_key	= (int)DrawItem.DATA.PARTS_TYPE;	
			out_param_key2	= -1;	
			break;
		default:
			// NONE and rules not listed above land here; InviteBonus lists show the invite count.
			if(m_ListItem == ListItem.InviteBonus){
				out_param_key	= (int)DrawItem.DATA.INVITE_NUM;
				out_param_key2	= -1;
			}
			else{
				// Key 0 is returned for other lists after a log line.
				Debug.Log("ThumbParamKey is Default");
				out_param_key	= 0;
				out_param_key2	= -1;	
			}
			break;
		}
		
		// 図鑑は戦闘タイプ表示  技パーツには勘定スキルアイコン
		if(is_library){
			// In picture-book mode the type rules keep BATTLE_TYPE as the main key.
			if(m_LastSort == GameDefine.SORT_RULE.TYPE_COMBAT || m_LastSort == GameDefine.SORT_RULE.TYPE_SHOT || m_LastSort == GameDefine.SORT_RULE.TYPE_CANNON){
				out_param_key	= (int)DrawItem.DATA.BATTLE_TYPE;
			}
			
			// Picture-book thumbnails never show a second value.
			out_param_key2	= -1;
		}

		// 表示キーと2つめの表示キーが同じな場合は除去
		if(out_param_key == out_param_key2){
			// With default_key equal to the sorted stat, such as LIFE sort with LIFE default, the
			// duplicate second value is dropped.
			out_param_key2 = -1;
		}
	}
	protected string GetHeaderText(DrawItem.DATA data)
	{
		// Always empty, whatever key is passed.
		return string.Empty;
	}
	protected string GetThumbParamText(DrawItem item, DrawItem.DATA data_key)
	{
		// The entry must hold data_key, since the value is read without a ContainsKey check.
		int	iconNumber	= item.data[(int)data_key];
		string	text	= string.Empty;
		bool	enable	= true;
		
		// Builds display text per key; enable false returns an empty string, and empty text while
		// enabled falls back to the plain number.
		switch(data_key){
		// idx
		case DrawItem.DATA.PILOT_ID:
		case DrawItem.DATA.TRAILKRIEGER_ID:
		case DrawItem.DATA.TRAILPLAN_ID:
		case DrawItem.DATA.ZUKAN_ID:
			// Ids are zero-padded to three digits after the label; for example 7 gives the label
			// followed by "007".
			text = StringTable.Instance.GetText("icon_thumb_id") + iconNumber.ToString("000");
			break;
		// パイロット
		case DrawItem.DATA.LEVEL:
			// For example 25 gives "Lv.25".
			text = "Lv." + iconNumber.ToString();
			break;
		case DrawItem.DATA.BATTLE_TYPE:
			// Type 0 means no type, so nothing is shown.
			if(iconNumber == 0){
				enable = false;
			}
			else{
				// The type number is appended to the string key, for example 2 gives
				// "attr_name_02".
				text = StringTable.Instance.GetText("attr_name_0" + iconNumber.ToString());
			}
			break;
		case DrawItem.DATA.LIFE:
		case DrawItem.DATA.ATTACK:
		case DrawItem.DATA.SPEED:
		case DrawItem.DATA.TECHNIC:
			// Pilot stats are stored times 10000, so 12345 is shown through GetParcentTxt as
			// 1.2345; other list kinds show the plain number.
			if(m_ListItem == ListItem.Pilot)	text = PilotTable.GetParcentTxt((double)((decimal)iconNumber / 10000));
			else if(m_ListItem == ListItem.Chip){
				// テクニックのチップは表示なし
				if(iconNumber == 0 || item.data[(int)DrawItem.DATA.ALL_UP] != 0){
					// Chip stats are hidden when zero or when the chip raises all stats.
					enable = false;
				}
			}
			break;
		case DrawItem.DATA.SLOT_NUM:
			// Shows used slots over total slots, for example "2/4".
			text = item.data[(int)DrawItem.DATA.EQUIP_NUM].ToString() + "/" + iconNumber.ToString();
			break;
		
		// パーツ
		case DrawItem.DATA.ROBO_TYPE:
		case DrawItem.DATA.PARTS_TYPE:
			// Both keys show the parts type looked up from the entry's PARTS_ID.
			int partsTypeId = RobotPartsTable.GetPartsType(RobotPartsTable.Get(item.data[(int)DrawItem.DATA.PARTS_ID]));
			text = StringTable.Instance.GetText("icon_thumb_parts_0" + partsTypeId.ToString());
			break;

		// チップ
		case DrawItem.DATA.CHIP_ID:
			M_custom_tip chip = ChipTable.Get(iconNumber);
			// Chip labels use the chip's type id zero-padded to two digits in the string key.
			text = StringTable.Instance.GetText("icon_thumb_chip_type_" + int.Parse(chip.type_id).ToString("00"));
			break;
		case DrawItem.DATA.LIMIT_BREAK:		// 限界突破
			// Zero hides the value; for example 3 gives "Lv.+3".
			if(iconNumber != 0){
				text = "Lv.+" + iconNumber.ToString();
			}
			else{
				enable = false;
			}
			break;
		case DrawItem.DATA.CHIP_TYPE:
		case DrawItem.DATA.ALL_UP:							
		case DrawItem.DATA.SKILL_UP:						
		case DrawItem.DATA.WEAK_GARD:						
		case DrawItem.DATA.OTHER_CHIP:
			M_custom_tip custom_tip = ChipTable.Get(item.data[(int)DrawItem.DATA.CHIP_ID]);
			text = StringTable.Instance.GetText("icon_thumb_chip_type_" + int.Parse(custom_tip.type_id).ToString("00"));
			
			break;
		
		case DrawItem.DATA.VALUE:							
			// The held count is capped at 999 for display.
			iconNumber = Mathf.Min(999, iconNumber);
			text = StringTable.Instance.GetText("icon_thumb_have_num") + iconNumber.ToString();
			break;
		case DrawItem.DATA.CALC_VALUE:	
			// Only a pilot list without a trail base shows CALC_VALUE as a percentage; every other
			// case falls back to the plain number.
			if(m_ListItem == ListItem.Pilot){
				if(m_SortBaseTrail == null || m_SortBaseTrail.trail_id == "0" || m_SortBaseTrail.trail_id == "-1"){
					text = PilotTable.GetParcentTxt((double)((decimal)iconNumber / 10000));
				}
			}
			break;
		case DrawItem.DATA.SELL_PRICE:						
			// Prices are formatted by UtilityFunc.ToStringSeparate.
			text = UtilityFunc.ToStringSeparate(iconNumber);
			break;
			
		case DrawItem.DATA.INVITE_NUM:
			// For example 5 gives "5人".
			text = iconNumber + "人";
			break;
		default:
			break;
		}
		
	
		// Keys not handled above show the plain number.
		if(enable){
			if(text == string.Empty){
				text = iconNumber.ToString();
			}
			return text;
		}
		
		return string.Empty;
	}
}
