/*
 * Implements the friend-list menu screen, from the server request through to the scrolling list.
 * Init sets the follow-up phase to IN and starts in CONNECT_GET_LIST. The fetched JSON is parsed
 * into FriendData records, sorted, and displayed through a MenuListItemManager. That manager draws
 * only a window of rows, and its FriendViewSet and FriendViewClear callbacks fill and empty a
 * small pool of FriendView slots chosen by data index modulo the window size. Update then moves
 * between UPDATE, DETAIL (a friend's detail popup is open) and SORT (the sort dialog is open).
 * StateOut runs OUT and then EXIT.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

internal class MenuStateFriendList : MenuStateBase
{
	/// <summary>
	/// The numeric values are relied on directly: Update, StateOut and the touch handlers call
	/// SetPhase with literal integers, such as SetPhase(2) for UPDATE. Renumbering these members
	/// would send the state to the wrong phase.
	/// </summary>
	private enum PHASE
	{
		CONNECT_GET_LIST = 0,
		IN = 1,
		UPDATE = 2,
		DETAIL = 3,
		SORT = 4,
		OUT = 5,
		EXIT = 6,
	}

	/// <summary>
	/// One reusable on-screen row. Its objects are created lazily by FriendViewSet and torn down by
	/// Destroy when the list manager recycles the slot for another data index.
	/// </summary>
	private class FriendView
	{
		public enum SPRITE
		{
			BG = 0,
			FAVORITE = 1,
			LINE = 2,
			NUM = 3,
		}

		public enum TEXT
		{
			LEVEL = 0,
			LAST_LOGIN = 1,
			USER_NAME = 2,
			VS_LEVEL = 3,
			VS_POINT = 4,
			WIN_NUM = 5,
			LOSE_NUM = 6,
			NUM = 7,
		}

		public const string COL_NAME = "ScrBnsCol";

		/// <summary>
		/// Indexed by (int)TEXT, so the seven entries must stay in the same order as the TEXT
		/// members before NUM. TEXT_SIZE and TEXT_ANCHOR follow the same rule.
		/// </summary>
		public static readonly System.Collections.ObjectModel.ReadOnlyCollection<Vector3> TEXT_POS = System.Array.AsReadOnly(new Vector3[7]
		{
			new Vector3(-180f, 68f, -5f),
			new Vector3(266f, 68f, -5f),
			new Vector3(-184f, 30f, -5f),
			new Vector3(-46f, -12f, -5f),
			new Vector3(180f, -12f, -5f),
			new Vector3(0f, -52f, -5f),
			new Vector3(140f, -52f, -5f)
		});

		public static readonly System.Collections.ObjectModel.ReadOnlyCollection<float> TEXT_SIZE = System.Array.AsReadOnly(new float[7] { 10f, 10f, 10f, 10f, 10f, 10f, 10f });

		public static readonly System.Collections.ObjectModel.ReadOnlyCollection<TextAnchor> TEXT_ANCHOR = System.Array.AsReadOnly(new TextAnchor[7]
		{
			TextAnchor.MiddleLeft,
			TextAnchor.MiddleRight,
			TextAnchor.MiddleLeft,
			TextAnchor.MiddleCenter,
			TextAnchor.MiddleCenter,
			TextAnchor.MiddleCenter,
			TextAnchor.MiddleCenter
		});

		public GameObject m_RootObj;

		public MenuSprite m_BaseSprite;

		public MenuCharacter m_TrailIcon;

		public Dictionary<SPRITE, MenuSprite> m_CmnSprite;

		public Dictionary<TEXT, MenuText> m_CmnText;

		/// <summary>
		/// Destroys the base sprite, which parents the common sprites and texts, together with the
		/// favorite sprite. m_RootObj and m_TrailIcon are left in place, so the next FriendViewSet
		/// on this slot reuses them and recreates only the rest.
		/// </summary>
		public void Destroy()
		{
			if (m_BaseSprite != null)
			{
				Object.Destroy(m_BaseSprite.gameObject);
				m_BaseSprite = null;
			}
			if (m_CmnSprite != null)
			{
				MenuSprite favorite;
				// FriendViewSet reparents the favorite sprite under the trail icon, so destroying
				// the base sprite does not remove it. It needs its own Destroy call.
				if (m_CmnSprite.TryGetValue(SPRITE.FAVORITE, out favorite) && favorite != null)
				{
					Object.Destroy(favorite.gameObject);
				}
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

	private class FriendData
	{
		public int m_Level;

		public string m_Name;

		public int m_VsLevel;

		public int m_VsPoint;

		public int m_Win;

		public int m_Lose;

		public int m_TrailId;

		public bool m_Favorite;

		public long m_LastLogin;

		public long m_FriendAt;

		/// <summary>
		/// Reads the "FriendListData" array. If that field is missing or has no JSON type, the
		/// caller's list is left exactly as it was. Otherwise the list is cleared and rebuilt, and
		/// null entries are skipped. A key that is absent leaves its field at the default (0, false
		/// or null). Values go through ToString and int, long or bool Parse, so a non-numeric level
		/// or a fav value other than true or false throws.
		/// </summary>
		public static void ParseFriendDataList(JsonData json, ref List<FriendData> data)
		{
			JsonData field = json.GetField("FriendListData");
			if (field == null || field.GetJsonType() == JsonType.None)
			{
				return;
			}
			data.Clear();
			// Sized for every entry; skipped null entries only leave unused capacity.
			data.Capacity = field.Count;
			int count = field.Count;
			for (int i = 0; i < count; i++)
			{
				JsonData friendJson = field[i];
				if (friendJson == null || friendJson.GetJsonType() == JsonType.None)
				{
					continue;
				}
				JsonData jsonData;
				FriendData friendData = new FriendData();
				jsonData = friendJson.GetField("level");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_Level = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("name");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_Name = jsonData.ToString();
				}
				jsonData = friendJson.GetField("vs_level");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_VsLevel = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("vs_point");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_VsPoint = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("win");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_Win = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("lose");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_Lose = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("robo_id");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_TrailId = int.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("fav");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_Favorite = bool.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("login");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_LastLogin = long.Parse(jsonData.ToString());
				}
				jsonData = friendJson.GetField("friend_at");
				if (jsonData != null && jsonData.ToString() != null)
				{
					friendData.m_FriendAt = long.Parse(jsonData.ToString());
				}
				data.Add(friendData);
			}
		}
	}

	/// <summary>
	/// FriendViewClear removes touch collisions named with this prefix followed by the data index.
	/// </summary>
	private const string COL_FRIEND_VIEW = "Frd";

	/// <summary>
	/// Used by GetHeightOffset and the list manager. Together with the view height 790 it places
	/// the first row at y = -75 + 395 - 100 = 220.
	/// </summary>
	private readonly Vector2 SCROLL_OFFSET = new Vector2(0f, -75f);

	private readonly Vector2 SCROLL_VIEW_SIZE = new Vector2(639f, 790f);

	/// <summary>
	/// The value 200 is also written out as a literal in CreateFriendList and GetHeightOffset, so
	/// all of them must change together.
	/// </summary>
	private const float FRIEND_VIEW_HEIGHT = 200f;

	private GameObject m_RootObj;

	private MenuSprite m_BgSprite;

	private MenuListItemManager m_ListItemManager;

	/// <summary>
	/// The pool holds as many slots as fit in the visible window, not one slot per friend.
	/// </summary>
	private List<FriendView> m_FriendViewList;

	private List<FriendData> m_FriendDataList;

	/// <summary>
	/// The phase entered after a successful fetch. Init sets it to IN.
	/// </summary>
	private PHASE m_NextPhase = PHASE.CONNECT_GET_LIST;

	private MenuSceneMain.MenuState m_BackState;

	private MenuListButton m_SortBtn;

	private SortDialog m_SortDialog;

	public MenuStateFriendList(MenuSceneMain parent)
		: base(parent)
	{
	}

	/// <summary>
	/// The optional "BackState" take-param is parsed by enum name, so a name that is not a
	/// MenuState member makes Enum.Parse throw. Without the param the back button returns to
	/// FriendTop.
	/// </summary>
	public override void Init()
	{
		m_RootObj = new GameObject("FriendList_Root");
		m_FriendDataList = new List<FriendData>();
		if (m_ParentScene.ContainsTakeStateParam("BackState"))
		{
			m_BackState = (MenuSceneMain.MenuState)System.Enum.Parse(typeof(MenuSceneMain.MenuState), m_ParentScene.GetTakeStateParam("BackState"));
		}
		else
		{
			m_BackState = MenuSceneMain.MenuState.FriendTop;
		}
		m_ParentScene.SetReturnObjRenderEnable(true);
		m_ParentScene.SetButtonEnable(false);
		SoundPlayer.PlayBGM(Sound.BGM.BGM_013, true);
		CircleMenu.Instance.SetVisible(true);
		CircleMenu.Instance.SetEnable(true);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.FRIEND_LIST);
		// The same default rule labels the sort button and is applied in the IN phase, so the
		// first list shown matches the button text.
		GameDefine.SORT_RULE sortRuleDefault = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.FRIEND);
		m_SortDialog = new SortDialog();
		m_SortDialog.Init(SortDialog.SORT_VIEW.FRIEND, sortRuleDefault, true);
		m_SortBtn = new MenuListButton();
		m_SortBtn.Init(m_RootObj, m_ParentScene, false, false, true, true);
		m_SortBtn.SetPosOfs(new Vector3(-74f, 0f));
		m_SortBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, TouchSortBeganProc);
		m_SortBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, TouchSortEndedProc);
		m_SortBtn.SetSortText(m_SortDialog.GetSortText(sortRuleDefault));
		m_BgSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BgSprite.transform.parent = m_RootObj.transform;
		m_BgSprite.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, 0f);
		m_BgSprite.SetPlayAtStart(isPlay: false);
		m_BgSprite.ChangeAnime("ssa/Menu/PVP/assets/ranking_bace_anime_1_ssa", 1);
		m_BgSprite.SetLayer(LayerMask.NameToLayer("BG"));
		// The list cannot be built yet because it has no data. The state starts in phase 0
		// (CONNECT_GET_LIST), and the response callback moves it on to IN.
		m_NextPhase = PHASE.IN;
		SetPhase(0);
	}

	public override void Destroy()
	{
		if (m_RootObj != null)
		{
			Object.Destroy(m_RootObj);
			m_RootObj = null;
		}
		if (m_ListItemManager != null)
		{
			m_ListItemManager.Destroy();
			m_ListItemManager = null;
		}
		if (m_FriendViewList != null)
		{
			foreach (FriendView friendView in m_FriendViewList)
			{
				friendView.Destroy();
			}
			m_FriendViewList.Clear();
			m_FriendViewList = null;
		}
		if (m_SortDialog != null)
		{
			m_SortDialog.Destroy();
			m_SortDialog = null;
		}
		if (m_SortBtn != null)
		{
			m_SortBtn.Destroy();
			m_SortBtn = null;
		}
	}

	public override void Update()
	{
		switch ((PHASE)GetPhase())
		{
		case PHASE.IN:
			// The list manager is created only when at least one friend was fetched. With an empty
			// result it stays null, and UPDATE returns early every frame.
			if (IsInitPhase() && m_FriendDataList != null && 0 < m_FriendDataList.Count)
			{
				FriendDataSort(SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.FRIEND));
				CreateFriendList(true);
				ListItemIn(m_ListItemManager.GetItemRoot(), 0, DIR.LEFT, 0.014f, false, false);
			}
			// The phase moves to UPDATE whether or not a list was built.
			if (GetPhaseSec() > StateChangeSec)
			{
				SetPhase(2);
			}
			break;
		case PHASE.UPDATE:
			if (IsInitPhase())
			{
				SetBtnEnable(enable: true);
			}
			// No list manager exists when the friend list came back empty.
			if (m_ListItemManager == null)
			{
				return;
			}
			m_ListItemManager.UpdateScroll();
			// The scroll offset is negated and then divided by each icon's own y scale, so that
			// the icon's touch collision follows the scrolled row. For example, an offset of 100
			// on an icon scaled 0.5 gives y = -100 × 2 = -200.
			Vector2 vector = new Vector2(0f, 0f - m_ListItemManager.GetMenuScroll().GetScrollOffset());
			TouchCollisionManager instance = TouchCollisionManager.Instance;
			foreach (FriendView item in m_FriendViewList)
			{
				if (!(item.m_TrailIcon == null))
				{
					string colName = item.m_TrailIcon.GetCollisionName();
					if (colName != null)
					{
						float y = vector.y * (1f / item.m_TrailIcon.transform.localScale.y);
						instance.SetPosition(colName, new Vector2(vector.x, y));
					}
				}
			}
			// When any icon opens its detail view or dialog, the menu buttons and the other icons'
			// detail are disabled until the view closes again.
			if (GetDetailNow())
			{
				SetBtnEnable(enable: false);
				SetDetailEnable(enable: false);
				SetPhase(3);
			}
			break;
		case PHASE.DETAIL:
			if (!GetDetailNow())
			{
				SetBtnEnable(enable: true);
				SetDetailEnable(enable: true);
				SetPhase(2);
			}
			break;
		case PHASE.SORT:
			if (IsInitPhase())
			{
				m_ParentScene.SetButtonEnable(enable: false);
				CircleMenu.Instance.SetEnable(enable: false);
			}
			GameDefine.SORT_RULE selectSort = m_SortDialog.GetSelectSort();
			// A selection is applied at once while the dialog stays open: the rows are rebuilt,
			// keeping the scroll position proportionally. The selection is then reset to NONE so
			// the same choice is applied only once.
			if (selectSort != 0)
			{
				FriendDataSort(selectSort);
				CreateFriendList();
				m_SortBtn.SetSortText(m_SortDialog.GetSortText(selectSort));
				m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
			}
			else if (m_SortDialog.GetOK())
			{
				m_ParentScene.SetButtonEnable(enable: true);
				CircleMenu.Instance.SetEnable(enable: true);
				m_SortDialog.SetOut();
				SetPhase(2);
			}
			break;
		case PHASE.OUT:
			if (GetPhaseSec() > StateChangeSec)
			{
				SetPhase(6);
			}
			break;
		case PHASE.EXIT:
			if (IsInitPhase())
			{
				SetFinishState(true);
			}
			break;
		case PHASE.CONNECT_GET_LIST:
			if (IsInitPhase())
			{
				// Clears earlier data and locks the buttons while the request is in flight.
				m_FriendDataList.Clear();
				SetBtnEnable(enable: false);
				m_ParentScene.SetActiveConnecting(active: true);
				new ConnectGetFriendList(m_ParentScene, delegate(ConnectBase connect, ResponseData response)
				{
					m_ParentScene.SetActiveConnecting(active: false);
					if (response.result)
					{
						JsonData json = response.data.ToObject();
						if (json != null && json.GetJsonType() != JsonType.None)
						{
							FriendData.ParseFriendDataList(json, ref m_FriendDataList);
						}
						// On success the state always goes to m_NextPhase, even when the JSON was
						// empty and the list stayed cleared.
						SetPhase((int)m_NextPhase);
					}
					else
					{
						m_ParentScene.GetMenuMessageDialog().PlaySE();
						// On failure the error is shown. After the OK dialog closes, the state is
						// set back to CONNECT_GET_LIST.
						m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
						{
							SetPhase(0);
						});
					}
				});
			}
			break;
		}
	}

	/// <summary>
	/// Starts the slide-out if a list exists. OUT then waits StateChangeSec before EXIT finishes
	/// the state.
	/// </summary>
	public override void StateOut()
	{
		if (m_ListItemManager != null)
		{
			ListItemOut(m_ListItemManager.GetItemRoot(), 0, DIR.LEFT, 0.013f, false);
		}
		SetPhase(5);
	}

	public override void ProcReturnBtn()
	{
		// The target state is requested before the slide-out starts.
		ReqChangeState(m_BackState);
		StateOut();
	}

	public void SetBtnEnable(bool enable)
	{
		m_ParentScene.SetButtonEnable(enable);
		CircleMenu.Instance.SetEnable(enable);
	}

	/// <summary>
	/// Returns true when any slot's icon shows its detail view or detail dialog. fade_is_detail is
	/// passed straight to IsDetailView.
	/// </summary>
	private bool GetDetailNow(bool fade_is_detail = true)
	{
		if (m_FriendViewList == null || m_FriendViewList.Count <= 0)
		{
			return false;
		}
		for (int i = 0; i < m_FriendViewList.Count; i++)
		{
			if (!(m_FriendViewList[i].m_TrailIcon == null) && (m_FriendViewList[i].m_TrailIcon.IsDetailView(fade_is_detail) || m_FriendViewList[i].m_TrailIcon.IsDetailDialogView()))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Icons that are currently showing detail are skipped, so the open popup keeps its setting
	/// while the others are toggled.
	/// </summary>
	private void SetDetailEnable(bool enable)
	{
		if (m_FriendViewList != null && m_FriendViewList.Count > 0)
		{
			for (int i = 0; i < m_FriendViewList.Count; i++)
			{
				if (!(m_FriendViewList[i].m_TrailIcon == null) && !m_FriendViewList[i].m_TrailIcon.IsDetailView() && !m_FriendViewList[i].m_TrailIcon.IsDetailDialogView())
				{
					m_FriendViewList[i].m_TrailIcon.Detail = enable;
				}
			}
		}
	}

	private void TouchSortBeganProc(MenuSpriteBase sprite)
	{
		m_SortBtn.m_Btn[1].Play(10, 15);
	}

	private void TouchSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		m_SortBtn.m_Btn[1].Play(0, 5);
		// The sort dialog opens only from UPDATE, and only for a touch whose state is Ended.
		// During DETAIL or SORT the press animation plays, but nothing else happens.
		if (GetPhase() == 2 && state == TouchScreen.TouchState.Ended)
		{
			m_SortDialog.SetIn(true);
			SetPhase(4);
		}
	}

	/// <summary>
	/// Sorts are descending and produce a new list. OrderByDescending is stable, so ties keep their
	/// previous order. Any other rule leaves the order unchanged.
	/// </summary>
	private void FriendDataSort(GameDefine.SORT_RULE rule)
	{
		if (m_FriendDataList != null && 0 < m_FriendDataList.Count)
		{
			switch (rule)
			{
			case GameDefine.SORT_RULE.LEVEL:
				m_FriendDataList = m_FriendDataList.OrderByDescending((FriendData p) => p.m_Level).ToList();
				break;
			case GameDefine.SORT_RULE.FRIEND_ORDER:
				m_FriendDataList = m_FriendDataList.OrderByDescending((FriendData p) => p.m_FriendAt).ToList();
				break;
			case GameDefine.SORT_RULE.LAST_PLAY:
				m_FriendDataList = m_FriendDataList.OrderByDescending((FriendData p) => p.m_LastLogin).ToList();
				break;
			}
		}
	}

	/// <summary>
	/// With reset_scroll false and an existing manager, the old scroll position is kept as a
	/// proportion of the new scroll range. For example, upper 300 and lower 100 give 0.75. If the
	/// content height came to 2000 with a camera height of 790, the range is 1210 and the offset is
	/// 0.75 × -1210 = -907.5.
	/// </summary>
	private void CreateFriendList(bool reset_scroll = false)
	{
		float scrollOffset = 0f;
		int count = m_FriendDataList.Count;
		if (!reset_scroll && m_ListItemManager != null)
		{
			scrollOffset = m_ListItemManager.GetMenuScroll().GetScrollOffset();
			float scrollUpperOffset = m_ListItemManager.GetMenuScroll().GetScrollUpperOffset();
			float scrollLowerOffset = m_ListItemManager.GetMenuScroll().GetScrollLowerOffset();
			float listCameraSizeH = m_ListItemManager.GetMenuScroll().GetListCameraSizeH();
			float scrollRange = m_ListItemManager.GetCalcScrollHeight(count, 1, 200f, 1) - listCameraSizeH;
			scrollOffset = scrollUpperOffset / (scrollUpperOffset + scrollLowerOffset) * (0f - scrollRange);
		}
		if (m_FriendViewList == null)
		{
			// The pool is created once, sized to the number of rows visible in the 790-unit view.
			m_FriendViewList = new List<FriendView>();
			int calcViewItemNum = MenuListItemManager.GetCalcViewItemNum(1, 200f, SCROLL_VIEW_SIZE.y);
			for (int i = 0; i < calcViewItemNum; i++)
			{
				m_FriendViewList.Add(new FriendView());
			}
		}
		if (m_ListItemManager == null)
		{
			m_ListItemManager = new MenuListItemManager();
			m_ListItemManager.SetNotUseDrawObj(true);
			m_ListItemManager.SetTouchSEEnable(enable: false);
			m_ListItemManager.Init("Friend", 1, new Vector2(0f, 200f), count, scrollOffset, SCROLL_OFFSET, SCROLL_VIEW_SIZE, null, FriendViewSet, FriendViewClear);
		}
		else
		{
			Debug.Log("Resize");
			int calcViewItemNum = MenuListItemManager.GetCalcViewItemNum(1, 200f, SCROLL_VIEW_SIZE.y);
			for (int j = 0; j < calcViewItemNum; j++)
			{
				// Index j maps to slot j, because j is below the window size. Each slot is
				// destroyed and the collision "Frd" + j is removed before the resize rebinds the
				// rows.
				FriendViewClear(null, j);
			}
			m_ListItemManager.ItemResize(1, new Vector2(0f, 200f), count, scrollOffset, SCROLL_OFFSET, SCROLL_VIEW_SIZE);
		}
	}

	/// <summary>
	/// Callback from the list manager that binds data index request_data_index to its pooled slot.
	/// Missing objects are created, then every visible part is refreshed from the FriendData.
	/// </summary>
	private void FriendViewSet(MenuListItemManager.DrawObj item, int request_data_index, bool init)
	{
		FriendData friendData = m_FriendDataList[request_data_index];
		int changeDataIdxToObjIdx = GetChangeDataIdxToObjIdx(request_data_index);
		FriendView friendView = m_FriendViewList[changeDataIdxToObjIdx];
		if (friendView.m_RootObj == null)
		{
			friendView.m_RootObj = MenuSceneBase.InstantiateMenuSsSprite();
			friendView.m_RootObj.transform.parent = m_ListItemManager.GetItemRoot().transform;
		}
		friendView.m_RootObj.name = "FriendView_" + request_data_index;
		// The y position comes from GetHeightOffset, so each row sits 200 units below the previous
		// one.
		friendView.m_RootObj.transform.localPosition = new Vector3(0f, GetHeightOffset(request_data_index), -5f);
		if (friendView.m_BaseSprite == null)
		{
			MenuSprite baseSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			baseSprite.name = "Base";
			baseSprite.transform.parent = friendView.m_RootObj.transform;
			baseSprite.transform.localPosition = Vector3.zero;
			friendView.m_BaseSprite = baseSprite;
		}
		if (friendView.m_TrailIcon == null)
		{
			friendView.m_TrailIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
			friendView.m_TrailIcon.transform.parent = friendView.m_RootObj.transform;
			friendView.m_TrailIcon.transform.localPosition = new Vector3(-250f, 10f, -5f);
		}
		friendView.m_TrailIcon.name = "TraiIcon" + request_data_index;
		if (friendView.m_CmnSprite == null)
		{
			friendView.m_CmnSprite = new Dictionary<FriendView.SPRITE, MenuSprite>();
			// Three sprites, one for each SPRITE member before NUM.
			int spriteCount = 3;
			for (int i = 0; i < spriteCount; i++)
			{
				MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				sprite.name = ((FriendView.SPRITE)i).ToString() + request_data_index;
				sprite.transform.parent = friendView.m_BaseSprite.transform;
				sprite.transform.localPosition = Vector3.zero;
				sprite.SetRenderEnable(enable: false);
				friendView.m_CmnSprite[(FriendView.SPRITE)i] = sprite;
			}
		}
		if (friendView.m_CmnText == null)
		{
			friendView.m_CmnText = new Dictionary<FriendView.TEXT, MenuText>();
			// Seven texts, one for each TEXT member before NUM, matching the TEXT_POS table.
			int textCount = 7;
			for (int j = 0; j < textCount; j++)
			{
				MenuText menuText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				menuText.transform.parent = friendView.m_BaseSprite.transform;
				menuText.transform.localPosition = Vector3.zero;
				menuText.SetRenderEnable(isEnable: false, is_render_observer: false);
				friendView.m_CmnText[(FriendView.TEXT)j] = menuText;
			}
		}
		MenuSprite bgSprite = friendView.m_CmnSprite[FriendView.SPRITE.BG];
		bgSprite.SetPlayAtStart(isPlay: false);
		bgSprite.transform.localPosition = new Vector3(16f, -10f, 0f);
		bgSprite.ChangeAnime("ssa/Menu/PVP/assets/ranking_ste_anime_1_ssa", 1);
		bgSprite.SetRenderEnable(enable: true);
		T_other_user_status t_other_user_status = new T_other_user_status();
		// The favorite flag is passed to the icon as the string "true" or "false" in
		// m_IsProtected.
		t_other_user_status.m_IsProtected = (friendData.m_Favorite ? "true" : "false");
		t_other_user_status.m_RoboId = friendData.m_TrailId.ToString();
		t_other_user_status.m_Name = friendData.m_Name;
		t_other_user_status.m_Level = friendData.m_Level.ToString();
		t_other_user_status.m_VsLevel = friendData.m_VsLevel.ToString();
		t_other_user_status.m_VsPoint = friendData.m_VsPoint.ToString();
		t_other_user_status.m_Win = friendData.m_Win.ToString();
		t_other_user_status.m_Lose = friendData.m_Lose.ToString();
		t_other_user_status.m_SumLife = "12345";
		t_other_user_status.m_SumAttack = "45678";
		t_other_user_status.m_SumSpeed = "67890";
		friendView.m_TrailIcon.InitUser(t_other_user_status, true, true, request_data_index);
		friendView.m_TrailIcon.SetDetail(m_ParentScene, friendView.m_RootObj, true);
		friendView.m_TrailIcon.Detail = true;
		MenuSprite favoriteSprite = friendView.m_CmnSprite[FriendView.SPRITE.FAVORITE];
		// Moved under the trail icon so the favorite mark sits on the character. This is why
		// FriendView.Destroy handles this sprite separately.
		favoriteSprite.transform.parent = friendView.m_TrailIcon.transform;
		favoriteSprite.transform.localPosition = new Vector3(0f, 10f, -10f);
		favoriteSprite = DrawIcon.SetIconProtected(favoriteSprite);
		favoriteSprite.SetRenderEnable(friendData.m_Favorite);
		MenuSprite lineSprite = friendView.m_CmnSprite[FriendView.SPRITE.LINE];
		// The line animation is assigned only while the sprite has no animation name, so a reused
		// slot keeps the one it already has.
		if (lineSprite.GetAnimName() == null)
		{
			lineSprite.transform.localPosition = new Vector3(0f, -92f, -5f);
			lineSprite.SetPlayAtStart(isPlay: false);
			lineSprite.ChangeAnime("ssa/Menu/PVP/assets/ranking_line_anime_1_ssa", 0);
		}
		// The separator is hidden on the last row. With 5 friends, only index 4 hides it.
		lineSprite.SetRenderEnable(request_data_index < m_FriendDataList.Count - 1);
		string str = string.Empty;
		str = "Lv." + friendData.m_Level;
		SetText(request_data_index, FriendView.TEXT.LEVEL, str);
		// Elapsed seconds since the last login, shown using integer division. 90000 gives 1 day,
		// 7300 gives 2 hours, 150 gives 2 minutes. A login time in the future makes the value
		// negative, and it is clamped to 0 minutes.
		long elapsedSec = UtilityFunc.ConvertDateTimeToUnix(System.DateTime.Now) - friendData.m_LastLogin;
		if (elapsedSec >= 86400)
		{
			str = elapsedSec / 86400 + "日前";
		}
		else if (elapsedSec >= 3600)
		{
			str = elapsedSec / 3600 + "時間前";
		}
		else
		{
			str = Mathf.Max(0f, elapsedSec / 60) + "分前";
		}
		// The label prefix is prepended after the unit is chosen.
		str = str.Insert(0, "最終プレイ: ");
		SetText(request_data_index, FriendView.TEXT.LAST_LOGIN, str);
		str = friendData.m_Name;
		SetText(request_data_index, FriendView.TEXT.USER_NAME, str);
		str = friendData.m_VsLevel.ToString();
		SetText(request_data_index, FriendView.TEXT.VS_LEVEL, str);
		str = friendData.m_VsPoint.ToString();
		SetText(request_data_index, FriendView.TEXT.VS_POINT, str);
		str = friendData.m_Win + "勝";
		SetText(request_data_index, FriendView.TEXT.WIN_NUM, str);
		str = friendData.m_Lose + "敗";
		SetText(request_data_index, FriendView.TEXT.LOSE_NUM, str);
		// Applied to the whole row after all of its children exist, so newly created parts also
		// land on the scroll-menu layer.
		MenuSceneBase.SetLayer(friendView.m_RootObj, MenuSceneBase.GetLayerScrollMenu2(), true);
	}

	private void FriendViewClear(MenuListItemManager.DrawObj item, int request_data_index)
	{
		// Removes the touch collision keyed by the data index, then destroys the parts of the slot
		// that index maps to.
		TouchCollisionManager.Instance.Remove("Frd" + request_data_index);
		m_FriendViewList[GetChangeDataIdxToObjIdx(request_data_index)].Destroy();
	}

	/// <summary>
	/// Maps a data index to a pool slot by modulo. With a window of 5, data index 7 uses slot 2.
	/// The list manager must already exist.
	/// </summary>
	private int GetChangeDataIdxToObjIdx(int data_idx)
	{
		return data_idx % m_ListItemManager.GetItemNumWindow();
	}

	/// <summary>
	/// Computes -200i + (-75 + 395) - 100 = 220 - 200i. Index 0 gives 220 and index 2 gives -180.
	/// </summary>
	private float GetHeightOffset(int request_data_index)
	{
		float result = 0f;
		result = -(float)request_data_index * 200f;
		result += SCROLL_OFFSET.y + SCROLL_VIEW_SIZE.y / 2f;
		result -= 100f;
		return result;
	}

	/// <summary>
	/// Finds the text object in the slot for this data index and fills it.
	/// </summary>
	private MenuText SetText(int request_data_index, FriendView.TEXT text_type, string set_text)
	{
		return SetText(m_FriendViewList[GetChangeDataIdxToObjIdx(request_data_index)].m_CmnText[text_type], request_data_index, text_type, set_text, Vector3.zero);
	}

	/// <summary>
	/// Renames the text by type and index, then applies that type's position from the tables plus
	/// ofs, along with its size and anchor, and makes it visible.
	/// </summary>
	private MenuText SetText(MenuText text, int request_data_index, FriendView.TEXT text_type, string set_text, Vector3 ofs)
	{
		text.name = text_type.ToString() + request_data_index;
		text.SetText(set_text);
		text.transform.localPosition = FriendView.TEXT_POS[(int)text_type] + ofs;
		text.SetCharacterSize(FriendView.TEXT_SIZE[(int)text_type]);
		text.SetAnchor(FriendView.TEXT_ANCHOR[(int)text_type]);
		text.SetRenderEnable(isEnable: true, is_render_observer: false);
		return text;
	}
}
