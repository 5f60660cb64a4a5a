/*
 * Runs a menu screen that shows collection entries in a scrollable list, opens details for fully
 * unlocked entries and re-sorts the list through a sort dialog. Init builds the help text, list,
 * sort dialog and sort button, and Update then drives a phase machine each frame. In waits for the
 * entry animation, Update and Detail follow the list's detail view, Sort polls the dialog, and Out
 * then Exit leave the screen. The sort button moves the screen into Sort, and StateOut or the
 * return button move it into Out. m_NextState decides whether Exit asks for another state.
 */
using System;
using UnityEngine;
using LitJson;

/*/////////////////////////////////////////////////////////////////////////////
 戦型ずかんリスト
/*///////////////////////////////////////////////////////////////////////////
class MenuStateRoboZukan : MenuStateBase
{
	/// <summary>
	/// Wait is a phase in which Update does nothing.
	/// </summary>
	enum Phase {
		In,
		Update,
		Detail,
		Sort,
		Out,
		Exit,
		Wait
	};

	GameObject m_ObjRoot;
	GameObject m_ItemRoot;
	/// <summary>
	/// Stays None unless the return button sets it, and Exit requests a state change only when it
	/// is not None.
	/// </summary>
	MenuSceneMain.MenuState	m_NextState;
	MenuListTrailKrieger m_MenuListTrail;
	SortDialog m_SortDialog;
	MenuListButton m_MenuListBtn;
	ShortHelp m_Help;

	public MenuStateRoboZukan(MenuSceneMain parent) : base(parent) {}

	public override void Init()
	{
		m_ParentScene.SetReturnObjRenderEnable(true);
		m_ObjRoot = new GameObject("RoboZukanObjRoot");
		m_ItemRoot = new GameObject("RoboZukanItemRoot");
		// The item root is parented under the object root, so destroying m_ObjRoot in Destroy also
		// removes it.
		m_ItemRoot.transform.parent = m_ObjRoot.transform;

		//テキスト
		m_Help = ShortHelp.Create(m_ObjRoot);
		m_Help.SetYPos(312);
		m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_018"));
		// Kept hidden until the In phase has lasted StateChangeSec, and Update shows it then.
		m_Help.SetVisible(false);

		SetPhase((int)Phase.In);

		//----------------------
		// 初期化
		m_NextState		= MenuSceneMain.MenuState.None;

		m_MenuListTrail = new MenuListTrailKrieger(m_ParentScene);
		// SelectableProc decides for each item whether it is selectable or greyed out, and
		// SelectItemCallback handles a selection.
		m_MenuListTrail.m_IsSelectableProc = SelectableProc;
		m_MenuListTrail.Init(0, new Vector2(60, 0), new Vector2(0, -125), new Vector2(639, 800), SelectItemCallback, GameDefine.SORT_RULE.LIBRARY, false, true, true);
		m_MenuListTrail.SetListPhase(MenuListBase.ListPhase.Normal);

		// The delay for each item is 0.014 divided by the item count, for example 0.002 with 7
		// items.
		ListItemIn(m_MenuListTrail.GetItemRoot(),
							m_MenuListTrail.GetItemNum(), 
							MenuStateBase.DIR.LEFT,
							0.014f/m_MenuListTrail.GetItemNum(), 
							false,
							false);

		m_SortDialog = new SortDialog();
		m_SortDialog.Init(SortDialog.SORT_VIEW.TRAIL_ZUKAN, GameDefine.SORT_RULE.LIBRARY, false);

		m_MenuListBtn = new MenuListButton();
		m_MenuListBtn.Init(m_ItemRoot, m_ParentScene, false, false, true, true);
		m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, new MenuSpriteBase.TouchBeganProc(ListSortBeganProc));
		m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, new MenuSpriteBase.TouchEndedProc(ListSortEndedProc));

		// The button starts with the LIBRARY rule's label, which matches the rule the list and
		// dialog were initialised with.
		m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(GameDefine.SORT_RULE.LIBRARY));

		TextBlinkTimer.Init();
	}

	public override void Update()
	{
		TextBlinkTimer.UpdateTimer();

		switch((Phase)GetPhase())
		{
			case Phase.In:
				if(GetPhaseSec() > StateChangeSec)
				{
					m_Help.SetVisible(true);
					SetPhase((int)Phase.Update);
				}
				break;
			case Phase.Update:
				// The list is updated in both Update and Detail, and the phase only mirrors
				// whether the list shows a detail view, pausing the help scroll while it does.
				m_MenuListTrail.ListUpdate();
				if(m_MenuListTrail.IsViewDetail() == true)
				{
					m_Help.SetScrollPause(true);
					SetPhase((int)Phase.Detail);
				}
				break;
			case Phase.Detail:
				m_MenuListTrail.ListUpdate();
				if(m_MenuListTrail.IsViewDetail() == false)
				{
					m_Help.SetScrollPause(false);
					SetPhase((int)Phase.Update);
				}
				break;
			case Phase.Sort:
				// Input is disabled once on entering Sort and is re-enabled only when the dialog
				// reports OK.
				if(IsInitPhase() == true)
				{
					m_ParentScene.SetButtonEnable(false);
					CircleMenu.Instance.SetEnable(false);
				}

				// A chosen rule is applied and then reset to NONE, so the same choice is not
				// re-applied next frame. OK is checked only on frames with no pending rule.
				GameDefine.SORT_RULE selectRule = m_SortDialog.GetSelectSort();
				if(selectRule != GameDefine.SORT_RULE.NONE)
				{
					//ソート
					m_MenuListTrail.DataListSort(selectRule);
					m_MenuListTrail.UpdateDrawItemList(true);
					m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(selectRule));
					m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
				}
				else if(m_SortDialog.GetOK() == true)
				{
					m_ParentScene.SetButtonEnable(true);
					CircleMenu.Instance.SetEnable(true);
					m_SortDialog.SetOut();
					SetPhase((int)Phase.Update);
				}
				break;
			case Phase.Out:
				// Runs once on entering Out, hiding the help and sliding items out with a delay
				// for each item of 0.013 divided by the item count.
				if(IsInitPhase() == true)
				{
					m_Help.SetVisible(false);
					ListItemOut(	m_MenuListTrail.GetItemRoot(),
													m_MenuListTrail.GetItemNum(),
													MenuStateBase.DIR.LEFT,
													0.013f/m_MenuListTrail.GetItemNum(),
													false, false, false);
				}

				// Exit follows after StateChangeSec, so the slide-out has time to play.
				if(GetPhaseSec() > StateChangeSec)
					SetPhase((int)Phase.Exit);

				break;
			case Phase.Exit:
				// When the screen is left through StateOut alone, m_NextState is still None and
				// the state only finishes.
				if(m_NextState != MenuSceneMain.MenuState.None)
					ReqChangeState(m_NextState);

				SetFinishState(true);
				break;
			case Phase.Wait:
				break;
		}
	}

	public override void StateOut()
	{
		SetPhase((int)Phase.Out);
	}

	public override void Destroy()
	{
		// Destroying the root removes the objects parented under it, and the list, sort dialog and
		// button are torn down through their own Destroy calls.
		GameObject.Destroy(m_ObjRoot);
		m_ObjRoot = null;

		if(m_MenuListTrail != null)
			m_MenuListTrail.Destroy();

		if(m_SortDialog != null)
			m_SortDialog.Destroy();

		if(m_MenuListBtn != null)
			m_MenuListBtn.Destroy();
	}

	void SelectItemCallback(DrawItem item)
	{
		// Only entries whose state is FULL open the detail view for their ID and log a result
		// point. Other states, or a missing state key, do nothing.
		if(item.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE)) {
			switch((DrawItem.ZUKAN_STATE)item.data[(int)DrawItem.DATA.ZUKAN_STATE])
			{
			 case DrawItem.ZUKAN_STATE.FULL :
				m_MenuListTrail.SetDetailInZukan(item.data[(int)DrawItem.DATA.TRAILKRIEGER_ID], 0.1f);
				LogManager.AddLog(LogFormat.ResultsPointId("138"));
				break;
			 default :
				break;
			}
		}
	}

	void ListSortBeganProc(MenuSpriteBase sprite)
	{
		m_MenuListBtn.m_Btn[1].Play(10, 15);
	}

	void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// Every release resets the animation of the button at index 1. The dialog opens only for a
		// completed touch during Update, so touches in In, Detail, Sort or Out are ignored.
		m_MenuListBtn.m_Btn[1].Play(0, 5);

		if(GetPhase() == (int)Phase.Update)
		{
			if(state == TouchScreen.TouchState.Ended)
			{
				m_SortDialog.SetIn(true);
				SetPhase((int)Phase.Sort);
			}
		}
	}

	DrawItem.SELECTABLE SelectableProc(DrawItem item)
	{
		// FULL entries are selectable and HALF entries are greyed out. Any other state, or a
		// missing state key, falls through to selectable.
		if(item.data.ContainsKey((int)DrawItem.DATA.ZUKAN_STATE))
		{
			switch((DrawItem.ZUKAN_STATE)item.data[(int)DrawItem.DATA.ZUKAN_STATE])
			{
				case DrawItem.ZUKAN_STATE.FULL:
					return DrawItem.SELECTABLE.CAN;
				case DrawItem.ZUKAN_STATE.HALF:
					return DrawItem.SELECTABLE.GRAY_OUT;
			}
		}
		return DrawItem.SELECTABLE.CAN;
	}

	/// <summary>
	/// GUI描画
	/// </summary>
	public override void OnGUI()
	{
	}
	
	public override void ProcReturnBtn()
	{
		//前のステートへ戻る
		SetPhase((int)Phase.Out);
		// Setting Etc makes Exit request that state after the slide-out ends.
		m_NextState = MenuSceneMain.MenuState.Etc;
	}
}
