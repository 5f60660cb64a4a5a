/*
 * Shows the player's status screen in the menu scene. Init turns on the shared menus and the
 * return button, builds a window of text lines from UserStatusManager, and slides it in from the
 * right. Update waits StateChangeSec in IN before settling in MAIN. The return button calls
 * StateOut, which slides the window out; after StateChangeSec in OUT the state requests Etc and
 * marks itself finished.
 */
using UnityEngine;



public class MenuStateMyStatus : MenuStateBase
{
	/// <summary>
	/// Cast to int for the base class's SetPhase and GetPhase, so the order of these values matters
	/// only through those casts.
	/// </summary>
	private enum Phase
	{
		IN	= 0,
		MAIN	,
		OUT		,
		NONE		,
	}
	/// <summary>
	/// Root of every object Load creates; ListItemIn and ListItemOut animate it, and Destroy
	/// removes it with all its children.
	/// </summary>
	GameObject m_Root;


	public MenuStateMyStatus( MenuSceneMain parent ) : base(parent)
	{
			
	}


	~MenuStateMyStatus()
	{
		
	}


	public override void Init()
	{
		CircleMenu.Instance.SetVisible(true);
		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.OTHER);
		
		m_ParentScene.SetReturnObjRenderEnable(true);
		// Load must run before ListItemIn below, which animates the m_Root that Load creates; back
		// navigation points at Etc, the same state that OUT requests.
		Load();
		m_ParentScene.SetBackState(MenuSceneMain.MenuState.Etc);
		ListItemIn(m_Root, 1, MenuStateBase.DIR.RIGHT,0.014f);
	}


	void Load()
	{
		m_Root = new GameObject("State_MyStatus");
		m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		MenuSprite baseWin = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		baseWin.transform.parent = m_Root.transform;
		baseWin.transform.localPosition = new Vector3(0f, 0f, 0f);
		baseWin.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa",1);
		
		GameObject obj = new GameObject("_Text");
		obj.transform.parent = m_Root.transform;
		// Text lines are children of this holder, so their offsets add to its own: the name line
		// at local y 100 ends up at y 130 under the root, and each following line sits 50 lower.
		obj.transform.localPosition = new Vector3(-200f, 30f, - 10f);
		
		MenuText name = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		name.transform.parent = obj.transform;
		name.transform.localPosition = new Vector3(0f, 100f, 0f);
		name.SetText("名前:"+UserStatusManager.Get().name);
		
		MenuText id = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		id.transform.parent = obj.transform;
		id.transform.localPosition = new Vector3(0f, 50f, 0f);
		id.SetText("招待コード:"+UserStatusManager.Get().disp_user_id);
		
		MenuText level = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		level.transform.parent = obj.transform;
		level.transform.localPosition = new Vector3(0f, 0f, 0f);
		level.SetText("レベル:"+UserStatusManager.Get().level);
		
		MenuText PileNum = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		PileNum.transform.parent = obj.transform;
		PileNum.transform.localPosition = new Vector3(0f, -50f, 0f);
		PileNum.SetText("パイロット所持数");
		
		MenuText MechPileNum = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		MechPileNum.transform.parent = obj.transform;
		MechPileNum.transform.localPosition = new Vector3(0f, -100f, 0f);
		MechPileNum.SetText("機械戦騎所持数");
		
	}

	public override void ProcReturnBtn()
	{
		StateOut();
	}


	public override void Update()
	{

		// MAIN does nothing per frame and is left only when ProcReturnBtn calls StateOut.
		switch(GetPhase())
		{
		case (int)Phase.IN:
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase((int)Phase.MAIN);
			}
			break;

		case (int)Phase.MAIN:
			break;

		case (int)Phase.OUT:
			if( GetPhaseSec() > StateChangeSec )
			{
				// The phase is parked in NONE once the change is requested, so this branch does
				// not request it again on later frames.
				ReqChangeState(MenuSceneMain.MenuState.Etc);
				SetPhase((int)Phase.NONE);
				SetFinishState(true);
			}
			break;

		}
	}


	public override void StateOut()
	{
		ListItemOut(m_Root, 1,  MenuStateBase.DIR.RIGHT,0.013f);
		SetPhase((int)Phase.OUT);
	}


	public override void Destroy()
	{
		// Nulling m_Root drops the reference to the destroyed root.
		GameObject.Destroy(m_Root);
		m_Root = null;
	}


	public override void OnGUI()
	{
	}
}
