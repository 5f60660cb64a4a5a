/*
 * Plays the raid boss encounter animation with a skip button and leaves for PVP matching start
 * once the animation ends or skip is pressed. Load builds the animation for the current boss under
 * a new root and hides the circle and status menus. Update polls the animation and the skip flag
 * in WAIT, and StateOut moves to OUT, which requests m_NextState and finishes on the following
 * frame.
 */
using UnityEngine;

public class MenuStateRaid_Encount : MenuStateBase {
	private const string COLNAME_SKIPBTN = "raid_encount_skipbtn";

	private enum Phase{
		WAIT = 0,
		ERROR,
		OUT,
		END,
	}

	private GameObject m_Root;
	private RaidInfomation.RaidEncountAnim m_Anim = null;
	private bool m_SkipFlg;
	private int m_NextState;

	public MenuStateRaid_Encount(MenuSceneMain parent) : base(parent) {
	}

	~MenuStateRaid_Encount(){

	}

	public override void Init(){
		m_NextState = -1;
		m_SkipFlg = false;
		m_ParentScene.SetReturnObjRenderEnable( false );
		Load();
		m_ParentScene.MenuFadeIn( 0.2f, 0 );
	}

	private void Load(){
		RaidStatusManager.BossData boss_data = RaidStatusManager.GetBossData();
		
		m_Root = new GameObject("State_RaidEncount");
		m_Root.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
		m_Anim = RaidInfomation.RaidEncountAnim.Create(m_Root,RaidStatusManager.GetBossData().m_BossID);
		m_Anim.transform.localPosition = new Vector3( 0, 0, -200);
	
		MenuDialogBtn button = new MenuDialogBtn(
				"battle_formation_animskip",
				m_Anim.gameObject,
			true,
			true
		);
		button.SetText( "スキップ" );
		button.SetPosition( new Vector3( 220.0f, 480.0f, -40.0f ) );
		button.SetDecideCallbackFunc(
				delegate( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
					// Any callback from the button sets the flag, and WAIT acts on it in Update.
					m_SkipFlg = true;
				}
			);

		// HomeButton×
		CircleMenu.Instance.SetVisible( false );


		StatusMenu.Instance.SetUpdateVisible( StatusMenu.VIEW.INVISIBLE );
	}

	/// <summary>
	/// Setting Title before StateOut keeps StateOut from replacing it with matching start.
	/// </summary>
	public override void ProcReturnBtn(){
		m_NextState = (int)MenuSceneMain.MenuState.Title;
		StateOut();
	}


	public override void Update(){
		switch (GetPhase()) {
		case (int)Phase.WAIT:
			if( m_Anim.IsFinished() ){
				m_SkipFlg = true;
			}
			// StateOut runs on the frame the flag is seen; OUT then finishes on the next frame
			// with no slide-out delay.
			if( m_SkipFlg ){
				StateOut();
			}
			break;
		case (int)Phase.OUT:
			if( m_NextState != -1 ){
				ReqChangeState((MenuSceneMain.MenuState)m_NextState);
			}
			SetFinishState( true );
			SetPhase( (int)Phase.END );
			break;
		default:
			break;
		}
	}

	public override void StateOut() {
		// The next state is PVP matching start unless the return button has already chosen Title.
		if( m_NextState == -1 ){
			m_NextState = (int)MenuSceneMain.MenuState.Pvp_Matching_Start;
		}
		SetPhase((int)Phase.OUT);
	}

	public override void Destroy() {
		// The animation object is destroyed before the root that holds it.
		if( null != m_Anim ){
			GameObject.Destroy( m_Anim.gameObject );
			m_Anim = null;
		}
		GameObject.Destroy( m_Root );
		m_Root = null;
	}

}
