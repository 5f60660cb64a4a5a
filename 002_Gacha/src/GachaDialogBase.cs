/*
 * Builds a modal dialog out of sprite parts and records which button the user picked. Create puts
 * a window sprite sized by SIZE, a decide button and an optional cancel button under the given
 * root, adds a full-screen color plate, and resets select. Open moves the window and plate to the
 * "Top" layer and animates them in. Close animates them out and lets iTween call Destroy when it
 * finishes. Callers poll select each frame, and Create must run before SetPos, Open or Close
 * because those use dialog and back.
 */
using UnityEngine;

/// <summary>
/// ガチャで使われるダイアログベース
/// </summary>
public class GachaDialogBase : MonoBehaviour
{
	/// <summary>
	/// YES_NO puts decide at x -120 and cancel at x 120; OK_ONLY centres decide and creates no
	/// cancel button.
	/// </summary>
	public enum TYPE
	{
		YES_NO,
		OK_ONLY,
	}
	/// <summary>
	/// Each size picks a window animation and the buttons' y offset from the window centre: S -65,
	/// M -140, M2 -185, L -320.
	/// </summary>
	public enum SIZE
	{
		S,
		M,
		M2,
		L,
	}
	/// <summary>
	/// Create sets NONE; the touch handlers write DECIDE or CANCEL, and callers treat anything but
	/// NONE as answered.
	/// </summary>
	public enum SELECT
	{
		NONE,			//未選択
		DECIDE,			//決定
		CANCEL,			//撤回
	}

	//共通スプライト
	public MenuSprite		dialog;
	public MenuSprite		decide;
	public MenuSprite		cancel;
	public ColorPlate		back;
	
	//選択結果
	public SELECT			select;
	/// <summary>
	/// When false, the cancel button is held at frame 20, its touches are ignored and it can never
	/// set CANCEL.
	/// </summary>
	public bool				cancel_enable;			//キャンセル選択できるか
	
	/// <summary>
	/// No parent is set here; Create later moves the object under root, and the caller fetches the
	/// component with GetComponent.
	/// </summary>
	public static GameObject InstantiateDialogObject<SubClass>()
	{
		var go = new GameObject("DialogRoot");
		go.AddComponent( typeof(SubClass) );
		return go;
	}
	
	/// <summary>
	/// Returns the window sprite's object, not this component's object.
	/// </summary>
	public GameObject Create( GameObject root, SIZE size, TYPE type = TYPE.YES_NO, bool enable_cancel = true )
	{
		transform.parent = root.transform;
		
		cancel_enable = enable_cancel;
		
		float base_y = 0.0f;	//下から何ドット離れた位置にボタン置くか
		
		//管理
		dialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		switch( size )
		{
		case SIZE.S:	base_y = -65.0f;	dialog.ChangeAnime( "ssa/Dialog/assets/dialog_win_S_ssa",	0 );	break;
		case SIZE.M:	base_y = -140.0f;	dialog.ChangeAnime( "ssa/Dialog/assets/dialog_win_M_ssa",	0 );	break;
		case SIZE.M2:	base_y = -185.0f;	dialog.ChangeAnime( "ssa/Dialog/assets/dialog_win_M2_ssa",	0 );	break;
		case SIZE.L:	base_y = -320.0f;	dialog.ChangeAnime( "ssa/Dialog/assets/dialog_win_L_ssa",	0 );	break;
		}
		dialog.transform.parent = this.transform;
		// z -800 keeps the window one unit apart from the plate at -799, so the two never share a
		// depth.
		dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, -800.0f );

		//決定ボタン
		decide = null;
		decide = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		decide.transform.parent = dialog.transform;
		switch( type )
		{
		case TYPE.YES_NO:	decide.ChangeAnime( "ssa/Dialog/assets/cmn_button_yes_ssa", 0 );	decide.transform.localPosition = new Vector3( -120.0f, base_y, -1.0f );	break;
		case TYPE.OK_ONLY:	decide.ChangeAnime( "ssa/Dialog/assets/cmn_button_ok_ssa", 0 );		decide.transform.localPosition = new Vector3(    0.0f, base_y, -1.0f );	break;
		}
		decide.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
		// ItemTouchBeganProc compares against these collision names to tell the cancel button
		// apart.
		decide.CreateCollision( "SelectDecide", new Vector2( 0.0f, 0.0f ) );
		decide.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.ItemTouchBeganProc );
		decide.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.DecideTouchEndedProc );
		// Frames 0–9 play on creation; pressing plays 10–13 and releasing plays 13–19.
		decide.Play( 0, 9 );

		//キャンセル　TYPEがYES_NOの時だけ作る
		cancel = null;
		if( type == TYPE.YES_NO )
		{
			cancel = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// The Play or Stop call below then sets the button's starting state explicitly.
			cancel.SetPlayAtStart( false );
			cancel.ChangeAnime( "ssa/Dialog/assets/cmn_button_no_ssa", 0 );
			cancel.transform.parent = dialog.transform;
			cancel.transform.localPosition = new Vector3( 120.0f, base_y, -1.0f );
			cancel.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
			cancel.CreateCollision( "SelectCancel", new Vector2( 0.0f, 0.0f ) );
			cancel.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc( this.ItemTouchBeganProc );
			cancel.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc( this.CancelTouchEndedProc );
			if( enable_cancel == true ){ cancel.Play( 0, 9 ); }
			else{ cancel.Stop( 20 ); }
		}


		//背景生成
		Rect g_rect = new Rect( 0.0f, 0.0f, 639.0f, 1136.0f );
		back = ColorPlate.Create( root, "ColorPlate" );
		back.SetPosition( new Vector3( g_rect.x, g_rect.y, -799.0f )); 	// Z is a fixed value.
		back.SetSize( g_rect.width, g_rect.height );
		back.SetVisible( true );

		select = SELECT.NONE;

		return dialog.gameObject;
	}
	
	/// <summary>
	/// Moves the window and the plate together in x and y while each keeps its own z, so their
	/// depth order is kept.
	/// </summary>
	public void SetPos( Vector2 pos )
	{
		dialog.gameObject.transform.localPosition = new Vector3( pos.x, pos.y, dialog.gameObject.transform.localPosition.z );
		back.SetPosition( new Vector3( pos.x, pos.y, back.gameObject.transform.localPosition.z )); 	// Z is a fixed value.
	}
	

	//開く
	public void Open()
	{
		MenuSceneBase.SetLayer( dialog.gameObject, LayerMask.NameToLayer("Top"), true );
		MenuSceneBase.SetLayer( back.gameObject, LayerMask.NameToLayer("Top"), true );
		
		// Over 0.2 s the window grows from zero scale and the plate fades from transparent black
		// to alpha 0.7.
		dialog.gameObject.transform.localScale = new Vector3( 0.0f, 0.0f, 1.0f );
		iTween.ScaleTo( dialog.gameObject, iTween.Hash( "x", 1.0f, "y", 1.0f, "easeType", "easeOutCubic", "time", 0.2f ) );

		back.SetColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
		iTween.FadeTo( back.gameObject, iTween.Hash( "alpha", 0.7f, "time", 0.2f ) );
		
		SoundPlayer.PlaySE( Sound.SE.SE004_SYS_WINDOW );
	}
	
	//閉じ中
	public void Close()
	{
		// iTween calls Destroy on this object after the 0.2 s shrink, and the plate fades out in
		// parallel.
		iTween.ScaleTo( dialog.gameObject, iTween.Hash( "x", 0.0f, "y", 0.0f, "easeType", "easeInCubic", "time", 0.2f, "oncomplete", "Destroy", "oncompletetarget", this.gameObject ) );
		iTween.FadeTo( back.gameObject, iTween.Hash( "alpha", 0.0f, "time", 0.2f ) );
	}
	
	//破棄
	public void Destroy()
	{
		// Collisions come off before the objects are destroyed; dialog is set to null so a second
		// call skips the object destruction.
		if( decide != null ){ decide.RemoveCollision(); }
		if( cancel != null ){ cancel.RemoveCollision(); }
		if( dialog != null )
		{
			dialog.gameObject.SetActive( false );
			GameObject.Destroy( dialog.gameObject );
			GameObject.Destroy( back.gameObject );
			dialog = null;
		}
		GameObject.Destroy( this.gameObject );
	}
	
	//決定かキャンセルボタンが触れられた後はアニメーションを止めたい
	void ItemTouchBeganProc( MenuSpriteBase sprite )
	{
		MenuSprite item_sprite = (MenuSprite)sprite;
		if( cancel_enable == false && sprite.GetCollisionName() == "SelectCancel" ){ return; }
		item_sprite.Play( 10, 13 );
	}
	/// <summary>
	/// Plays the same press frames as a real touch without one; always returns true.
	/// </summary>
	public bool DecideTouchBegan()
	{
		decide.Play( 10, 13 );
		return true;
	}

	/// <summary>
	/// Release frames play for any end state, but only TouchState.Ended commits DECIDE and plays
	/// the sound.
	/// </summary>
	void DecideTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		MenuSprite item_sprite = (MenuSprite)sprite;
		item_sprite.Play( 13, 19 );
		if( state == TouchScreen.TouchState.Ended )
		{
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			select = SELECT.DECIDE;
		}
	}
	/// <summary>
	/// Commits DECIDE without a touch; always returns true.
	/// </summary>
	public bool DecideTouchEnded()
	{
		decide.Play( 13, 19 );
		SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
		select = SELECT.DECIDE;
		return true;
	}
	void CancelTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if( cancel_enable == false ){ return; }
		MenuSprite item_sprite = (MenuSprite)sprite;
		item_sprite.Play( 13, 19 );
		if( state == TouchScreen.TouchState.Ended )
		{
			SoundPlayer.PlaySE( Sound.SE.SE003_SYS_CANCEL );
			select = SELECT.CANCEL;
		}
	}

}
