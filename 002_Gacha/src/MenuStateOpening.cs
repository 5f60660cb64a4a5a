/*
 * Plays the opening movie full screen, cancelable by input, unless the scene has a "skip" state
 * parameter. Update waits in phase 0 until the menu fade ends, then phase 10 requests Title and
 * finishes the state.
 */
using UnityEngine;

public class MenuStateOpening : MenuStateBase
{
	public MenuStateOpening( MenuSceneMain parent ) : base( parent ) {}	// コンストラクタ

	~MenuStateOpening()
	{
	}
	
	private const string FILE_NAME = "op.mp4";

	//初期化+ステート開始
	public override void Init()
	{
		Debug.Log("Play Opening");

		if ( !m_ParentScene.ContainsTakeStateParam("skip") ) {
			Handheld.PlayFullScreenMovie( FILE_NAME, Color.black, FullScreenMovieControlMode.CancelOnInput );
		}
	}
	
	// スキップ出来るのでアプリを起動させておく
	public override void Update()
	{
		switch( GetPhase() )
		{
		case 0:
			if ( m_ParentScene.IsMenuFade() == false ) {
				SetPhase(10);
			}
			break;
		case 10:
			ReqChangeState( MenuSceneMain.MenuState.Title );
			SetFinishState( true );
			break;
		}
	}

	public override void StateOut()
	{
	}

	public override void Destroy()
	{
	}

	public override void OnGUI()
	{
	}
}
