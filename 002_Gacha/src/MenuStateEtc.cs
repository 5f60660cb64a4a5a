/*
 * Builds and runs the "other" menu screen, a vertical scroll list with one banner per enabled
 * category that slides in, waits for a tap, then slides out and asks the parent scene for the
 * chosen state. Init sets up the shared status and circle menus and calls Load, which creates the
 * root objects, a MenuScroll and one Item per category stacked downward. Update runs a phase
 * machine IN → MAIN → OUT → NONE. In MAIN, a touched banner's collision name "banner<index>" is
 * parsed back into a Category to pick the next state. A tap or ProcReturnBtn leaves through
 * StateOut, and Destroy removes everything under m_Root, while the static s_ScrollPosY keeps the
 * scroll offset between visits.
 */
using System;
using UnityEngine;

/// <summary>
/// 
/// メインメニューその他状態クラス
/// </summary>
public class MenuStateEtc : MenuStateBase
{
	/// <summary>
	/// メニュー項目.
	/// </summary>
	private enum Category
	{
		/// <summary>
		/// Order matters: each value is the loop index in Load and the number in the banner
		/// collision name, which Update parses back into a Category.
		/// </summary>
		Notice,				// お知らせ
		PresentBox,			// プレゼント
		CodeInput,			// コード入力
		InviteInput,		// 招待入力
		FriendInvite,       // フレンド招待
		PilotZukan,			// パイロット図鑑
		RoboZukan,			// ロボット図鑑
		Option,				// オプション
		Copyright,			// クレジット
		Help,				// ヘルプ
		/// <summary>
		/// Max is the entry count; Load loops up to it, and ListItemIn and ListItemOut receive it
		/// as the item count.
		/// </summary>
		Max,				// メニュー数最大値.
	}

	/// <summary> 項目の高さ </summary>
	private const int			LIST_ITEM_H = 130;

	/// <summary>
	/// Phases are passed as ints to the base class's SetPhase and GetPhase; NONE is set once the
	/// state has finished.
	/// </summary>
	private enum Phase
	{
		IN,
		MAIN,
		OUT,

		NONE,
	};

	/// <summary> ルートオブジェクト </summary>
	private GameObject	m_Root = null;
	/// <summary> アイテムルートオブジェクト </summary>
	private GameObject	m_ItemRoot = null;
	/// <summary> メニュースクロール </summary>
	private MenuScroll	m_MenuScroll = null;
	/// <summary> スクロール位置 </summary>
	private static float	s_ScrollPosY = 0;
	/// <summary> 選択されたお知らせの添え字 </summary>
	private int			m_TouchCategoryIndex = 0;

	/// <summary>
	/// -1 means no destination was chosen; the OUT phase requests a state change only when this is
	/// not -1.
	/// </summary>
	private int			m_NextState = -1;


	public MenuStateEtc(MenuSceneMain parent) : base(parent) {}
	~MenuStateEtc() {}


	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		// Reset so a reused instance does not keep an earlier destination.
		m_NextState = -1;

		CircleMenu.Instance.SetVisible(true);

		// Returning from Option plays the status menu's open animation; any other previous state
		// shows it already open.
		if(m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.Option)
		{
			StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN);
		}
		else
		{
			StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		}
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.OTHER);
		m_ParentScene.SetReturnObjRenderEnable(true);
		// Must run before ListItemIn, because it creates m_ItemRoot.
		Load();	// 読み込み

		// リストに表示するアイテムをアニメーションでインポートする
		ListItemIn(
			m_ItemRoot,
			(int)Category.Max,
			DIR.LEFT,
			0.014f,
			false,
			false
		);
		m_ParentScene.MenuFadeIn(0.2f, 0);

		m_ParentScene.SetBackState(MenuSceneMain.MenuState.Etc);
	}


	/// <summary>
	/// データのロードと作成
	/// </summary>
	private void	Load()
	{
		m_Root = new GameObject("State_Etc");
		m_Root.transform.localPosition = new Vector3(0, 0, 0);

		m_ItemRoot = new GameObject("ItemRoot");
		m_ItemRoot.transform.parent = m_Root.transform;
		// The first banner sits at y = 310 inside the root, and later banners go downward from
		// there.
		m_ItemRoot.transform.localPosition = new Vector3(-24, 310, 0);

		// スクロールメニュー生成
		int layerScroll = MenuSceneBase.GetLayerScrollMenu();
		GameObject menuscrollObj = MenuSceneBase.InstantiateMenuScroll();
		menuscrollObj.transform.parent = m_Root.transform;
		m_MenuScroll = menuscrollObj.GetComponent<MenuScroll>();
		// Passing s_ScrollPosY reopens the list at the offset saved during the last visit.
		m_MenuScroll.Create(
			layerScroll,
			s_ScrollPosY,
			new Vector2(0, -80),
			new Vector2(640, 890)
		);

		int listH = 0;
		const int menuCategoryH = LIST_ITEM_H;
		float py = 0;

		for(int i = 0 ; i < (int)Category.Max ; i++)
		{
			// Skipped categories take no slot, because py moves only for created items, but idx
			// keeps the enum value. For example, with serial codes off, Notice is at 0, PresentBox
			// at -130 and InviteInput at -260 instead of -390.
			if(i == (int)Category.CodeInput && !OptionDataManager.IsSerialCodeEnable) { continue; }
			if(i == (int)Category.InviteInput && !OptionDataManager.IsInviteCodeEnable) { continue; }
			if(i == (int)Category.FriendInvite && !OptionDataManager.IsInviteCodeEnable) { continue; }

			// 項目の生成.
			new Item(
				m_ItemRoot,
				layerScroll,
				(Category)i,
				i,
				new Vector3(0, py, 0),
				m_MenuScroll
			);
			listH += menuCategoryH;
			py = py - menuCategoryH;
		}

		// One extra item height is added past the created items, so with all ten categories shown
		// the scroll height is 11 × 130 = 1430.
		listH += menuCategoryH;
		m_MenuScroll.SetScrollHeight(m_ItemRoot, listH);
	}


	/// <summary>
	/// 所属シーンからの戻るボタンコール
	/// </summary>
	public override void ProcReturnBtn()
	{
		#region 戻る先をメインメニュー画面に設定し、次の状態に進む.
		m_NextState = (int)MenuSceneMain.MenuState.Home;
		#endregion
		// Only starts the out animation; the state change itself waits for the OUT phase in
		// Update.
		StateOut();	// 状態を終了.
	}



	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	public override void Update()
	{
		switch(GetPhase())
		{
		case (int)Phase.IN:
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)Phase.MAIN);
			}
			break;

		case (int)Phase.MAIN:
			{
				// A true result is treated as a tap on an item. Stripping "banner" from the
				// touched name leaves the index that Item put into the collision name.
				if(true == m_MenuScroll.UpdateScroll())
				{
					string name = m_MenuScroll.GetTouchItemName().Replace("banner", string.Empty);
					int tmp = 0;
					if(int.TryParse(name, out tmp))
					{
						m_TouchCategoryIndex = tmp;
					}
					else
					{
						// A name that is not a number returns at once, so this frame's scroll
						// offset is not saved either.
						return;
					}

					if(m_TouchCategoryIndex != -1)
					{
						Debug.Log("MenuStateEtc : Press " + (Category)m_TouchCategoryIndex);
						switch(m_TouchCategoryIndex)
						{
						// Each category maps to its own menu state and logs its own results point
						// id.
						case (int)Category.Notice:
							m_NextState = (int)MenuSceneMain.MenuState.InfoNotice;
							LogManager.AddLog(LogFormat.ResultsPointId("117"));
							break;
						case (int)Category.PresentBox:
							m_NextState = (int)MenuSceneMain.MenuState.PresentBox;
							LogManager.AddLog(LogFormat.ResultsPointId("118"));
							break;
						case (int)Category.CodeInput:
							m_NextState = (int)MenuSceneMain.MenuState.SerialCodeInput;
							LogManager.AddLog(LogFormat.ResultsPointId("119"));
							break;
						case (int)Category.InviteInput:
							m_NextState = (int)MenuSceneMain.MenuState.InviteCodeInput;
							LogManager.AddLog(LogFormat.ResultsPointId("120"));
							break;
						case (int)Category.FriendInvite:
							m_NextState = (int)MenuSceneMain.MenuState.InviteBonus;
							LogManager.AddLog(LogFormat.ResultsPointId("121"));
							break;
						case (int)Category.PilotZukan:
							m_NextState = (int)MenuSceneMain.MenuState.PilotZukan;
							LogManager.AddLog(LogFormat.ResultsPointId("122"));
							break;
						case (int)Category.RoboZukan:
							m_NextState = (int)MenuSceneMain.MenuState.RoboZukan;
							LogManager.AddLog(LogFormat.ResultsPointId("123"));
							break;
						case (int)Category.Option:
							m_NextState = (int)MenuSceneMain.MenuState.Option;
							LogManager.AddLog(LogFormat.ResultsPointId("124"));
							break;
						case (int)Category.Copyright:
							m_NextState = (int)MenuSceneMain.MenuState.Copyright;
							LogManager.AddLog(LogFormat.ResultsPointId("125"));
							break;
						case (int)Category.Help:
							m_NextState = (int)MenuSceneMain.MenuState.Help;
							LogManager.AddLog(LogFormat.ResultsPointId("126"));
							break;
						// Any index outside the listed categories falls back to Home.
						default:
							m_NextState = (int)MenuSceneMain.MenuState.Home;
							break;
						}
						StateOut();
					}
				}
				// Saved on every MAIN frame that reaches this line, so the next instance of this
				// screen starts at the same offset.
				s_ScrollPosY = m_MenuScroll.GetScrollOffset();
				break;
			}

		case (int)Phase.OUT:
			// Once StateChangeSec has passed, the chosen state is requested if one was set, and
			// the state marks itself finished; NONE matches no case, so later updates do nothing.
			if(GetPhaseSec() > StateChangeSec)
			{
				if(m_NextState != -1)
				{
					Debug.Log("nextState = " + (MenuSceneMain.MenuState)m_NextState);
					ReqChangeState((MenuSceneMain.MenuState)m_NextState);
				}
				SetPhase((int)Phase.NONE);
				SetFinishState(true);
			}
			break;
		}
	}


	/// <summary>
	/// 状態終了コール
	/// </summary>
	public override void StateOut()
	{
		// リストに表示するアイテムをアニメーションでエクスポートする
		ListItemOut(
			m_ItemRoot,
			(int)Category.Max,
			DIR.LEFT,
			0.013f,
			false
		);

		// Entering OUT restarts the phase timer that Update compares against StateChangeSec.
		SetPhase((int)Phase.OUT);
	}


	/// <summary>
	/// 状態破棄
	/// </summary>
	public override void Destroy()
	{
		// Every object made in Load, including the scroll and each Item sprite, is parented under
		// m_Root, so one Destroy removes them all.
		UnityEngine.Object.Destroy(m_Root);
		m_Root = null;
	}


	/// <summary>
	/// OnGUI描画
	/// </summary>
	public override void OnGUI()
	{
	}

	/// <summary>
	/// メニュー項目用クラス
	/// </summary>
	private class Item
	{
		/// <summary> スプライトのルート </summary>
		public GameObject SpriteBase = null;
		/// <summary> カテゴリの名前 </summary>
		public MenuText CategoryText = null;
		/// <summary> 触っているかどうかのフラグ </summary>
		private bool IsTouch = false;
		/// <summary>
		/// Load keeps no reference to an Item; each stays reachable through the touch callbacks it
		/// assigns to its sprite.
		/// </summary>
		private MenuScroll Scroll = null;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Item(GameObject root, int layer, Category category, int idx, Vector3 pos, MenuScroll scroll)
		{
			SpriteBase = MenuSceneBase.InstantiateMenuSsSprite();
			SpriteBase.transform.parent = root.transform;
			SpriteBase.transform.localPosition = pos;
			Scroll = scroll;

			MenuSprite sprite = SpriteBase.GetComponent<MenuSprite>();
			sprite.SetPlayAtStart(false);
			sprite.ChangeAnime("ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa", 1);
			// The label and badges are parented to part 1's transform so they follow that part of
			// the banner animation.
			Transform parts2Transform = sprite.GetSsSprite().GetPart(1).CreateTransform();
			// "banner" + idx is the name Update parses to find the tapped category.
			sprite.CreateCollision("banner" + idx);
			sprite.SetCollisionPosOffset(new Vector2(0, -s_ScrollPosY));

			sprite.m_TouchBeganProc = ItemTouchBeganProc;
			sprite.m_TouchEndedProc = ItemTouchEndedProc;

			Vector2 partsPos = sprite.GetPartResPos("story_waku1");

			CategoryText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			CategoryText.gameObject.transform.parent = parts2Transform;
			CategoryText.gameObject.transform.localPosition = new Vector3(-10, +5, -10);
			CategoryText.ChangeFont("font/Custom/font_typeD");
			CategoryText.SetAnchor(TextAnchor.MiddleCenter);
			CategoryText.SetCharacterSize(10);
			string stringTableKey = string.Empty;
			switch(category)
			{
				// String keys do not follow enum order; FriendInvite uses menu_other_013.
				case Category.Notice:			stringTableKey = "menu_other_002";	break;
				case Category.PresentBox:		stringTableKey = "menu_other_003";	break;
				case Category.CodeInput:		stringTableKey = "menu_other_004";	break;
				case Category.InviteInput:		stringTableKey = "menu_other_006";	break;
				case Category.PilotZukan:		stringTableKey = "menu_other_007";	break;
				case Category.RoboZukan:		stringTableKey = "menu_other_008";	break;
				case Category.FriendInvite:		stringTableKey = "menu_other_013";	break;
				case Category.Option:			stringTableKey = "menu_other_010";	break;
				case Category.Copyright:		stringTableKey = "menu_other_011";	break;
				case Category.Help:				stringTableKey = "menu_other_012";	break;
			}
			CategoryText.SetText(StringTable.Instance.GetText(stringTableKey));

			// A "new" icon is added only to PresentBox or Notice, and only when the user status
			// flags new presents or notices.
			if((UserStatusManager.Get().present_new && category == Category.PresentBox) || (UserStatusManager.Get().notice_new && category == Category.Notice))
			{
				MenuSprite newIconSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				newIconSprite.transform.parent = parts2Transform;
				newIconSprite.transform.localPosition = new Vector3(230.0f, 30f, -10f);
				newIconSprite.ChangeAnime("ssa/Dialog/assets/icon_new_anime_1_ssa", 0);
			}

			// The count badge appears only when present_num is greater than zero.
			if(category == Category.PresentBox && UserStatusManager.Get().present_num > 0)
			{
				int numPresent = UserStatusManager.Get().present_num;
				MenuSprite numBaseSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				numBaseSprite.gameObject.transform.parent = parts2Transform;
				numBaseSprite.gameObject.transform.localPosition = new Vector3(120.0f, 0, -10f);
				numBaseSprite.ChangeAnime("ssa/Dialog/assets/icon_num_bace_anime_1_ssa", 0);
				MenuText numText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				numText.gameObject.transform.parent = numBaseSprite.transform;
				numText.gameObject.transform.localPosition = new Vector3(0.0f, 0, -10f);
				numText.SetAlignment(TextAlignment.Center);
				numText.SetAnchor(TextAnchor.MiddleCenter);
				numText.SetCharacterSize(9);
				numText.SetText(numPresent.ToString());
			}

			// Applied last, after every label and badge is attached beneath SpriteBase.
			MenuSceneBase.SetLayer(SpriteBase, layer, true);
		}


		/// <summary>
		/// アイテム選択開始
		/// </summary>
		private void ItemTouchBeganProc(MenuSpriteBase sprite)
		{
			// Frames 10–13 play only when the scroll reports a fresh Began touch. IsTouch records
			// the press so the release frames play only for a banner that was pressed.
			if(Scroll.GetTouchState() == TouchScreen.TouchState.Began)
			{
				IsTouch = true;
				MenuSprite nowSprite = sprite.GetComponent<MenuSprite>();
				nowSprite.Play(10, 13, false);
			}
		}

		/// <summary>
		/// アイテム選択終了
		/// </summary>
		private void ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			// Clearing IsTouch stops a second end event from replaying frames 14–19.
			if(true == IsTouch)
			{
				IsTouch = false;
				MenuSprite nowSprite = sprite.GetComponent<MenuSprite>();
				nowSprite.Play(14, 19, false);
			}
		}
	}
}
