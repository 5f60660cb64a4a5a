/*
 * Drives a status screen for one card, built as a Unity component that subclasses extend. Awake
 * builds the shared parts under one parent: backdrop, close and left buttons, experience gauge and
 * level texts. It also registers a touch rectangle over the card area. In() starts at LOADING,
 * which polls the subclass LoadCheck, fades in and settles in WAIT; GachaIn() instead ramps the
 * parts from alpha 0 through GACHA_START and GACHA_IN. In WAIT and NO_CONTROL, Update first
 * applies any state queued in m_ChangeState, then routes card taps and Escape to TouchFrameOut or
 * Out. OUT waits for the fade, sets the finished flag and deactivates the object.
 */
using UnityEngine;

public abstract class StatusViewBase : MonoBehaviour
{
	protected const float FADE_TIME = 0.07f;
	protected const int YPOS_TOP = 248;
	protected const int CARD_SIZE = 640;
	protected const float LOADING_WAIT_SEC = 0.2f;
	
	/// <summary>
	/// m_State is read by Update every frame. m_ChangeState holds a requested state that Update
	/// applies on its next pass through WAIT or NO_CONTROL; NONE means nothing is queued.
	/// </summary>
	protected State m_State;
	protected State m_ChangeState;
	protected bool m_IsFinish;
	protected bool m_Visible;
	protected bool m_EnableLeftBtn;
	
	protected string			m_ID;
	protected string			m_OwnID;
	protected MenuSceneMain	m_SceneMain;

	protected GameObject 		m_CommonObj;
	protected MenuSprite 		m_Base;
	protected MenuSprite		m_BtnRight;
	protected MenuSprite		m_BtnLeft;
	protected MenuSprite		m_ExpGauge;
	protected MenuSprite		m_ExpGaugeBase;
	
	protected MenuText		m_TextLv;
	protected MenuText		m_TextNextLv;
	
	protected bool m_IsFrameTouch;
	protected string m_ColFrameOutName;
	/// <summary>
	/// Level text position while the experience gauge is shown; SetEnableExpGauge moves the text 20
	/// lower (y -100 becomes -120) when the gauge is hidden.
	/// </summary>
	static protected Vector3 LEVEL_TEXT_POS = new Vector3 ( 210,	-100,		-10	);
	
	/// <summary>
	/// Fade counter used only by the GachaIn ramp: it runs from 0 to 1 in steps of 0.15.
	/// </summary>
	protected	float m_AlphaCnt;
	/// <summary>
	/// Set by GachaIn; while true, a left-button release does not reach TouchLeftButton.
	/// </summary>
	protected bool m_GachaFlag;
	protected bool m_ButtonEnable;
	protected bool m_BtnPersonalEnable;
	protected bool m_FrameOutEnable;
	protected MenuSceneMain.MenuState	m_NextState;
	protected float	m_LoadingTime;	//一定以上時間がかかったらローディング出す
	
	
	
	/// <summary>
	/// IsInFinished compares states by declaration order, so every member after GACHA_IN counts as
	/// "entry finished"; reordering members changes that result.
	/// </summary>
	public enum State{
		LOADING,
		IN,
		GACHA_START,
		GACHA_IN,
		WAIT,
		OUT,
		ERROR,
		NO_CONTROL, 	//操作不可（フレームアウト時）
		ZOOM, 		//ズーム中（フレームアウト中に画像タッチ時）
		NONE,
	}
	
	
	/// <summary>
	/// Each prefix is joined to the GameObject name, so several views get distinct collision names;
	/// TouchEndedProc finds the right button by searching for its prefix.
	/// </summary>
	static protected string	COL_RIGHTBTN = "col_status_right_";
	static protected string	COL_LEFTBTN = "col_status_left_";
	static protected string COL_FRAMEOUT = "col_status_frameout_";
	
	protected void Awake () {
		m_ChangeState = State.NONE;
		m_State = State.NONE;
		m_ButtonEnable = true;
		
		// Holding the shared parts under one parent lets SetVisible show or hide them with a
		// single SetActive.
		m_CommonObj = new GameObject ("_CommonObj");
		m_CommonObj.transform.parent = gameObject.transform;
		m_CommonObj.transform.localPosition = new Vector3 ( 0, 0, 0 );
		
		//-Base
		m_Base = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_Base.name = "ste_bace_anime_1_ssa";
		m_Base.transform.parent = m_CommonObj.transform;
		m_Base.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
		m_Base.ChangeAnime ( "ssa/Menu/status/assets/ste_bace_anime_1_ssa", 1 );
		m_Base.Stop(0);
		
		//-右ボタン
		m_BtnRight = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BtnRight.name = "button_close_ssa";
		m_BtnRight.transform.parent = m_CommonObj.transform;
		m_BtnRight.transform.localPosition = new Vector3 ( 250,	-520,		-10	);
		// Play-at-start is off and the sprite is stopped on frame 0, so the button stays still
		// until a touch plays its press frames.
		m_BtnRight.SetPlayAtStart(false);
		m_BtnRight.ChangeAnime ( "ssa/Menu/status/assets/button_close_ssa", 1 );
		m_BtnRight.Stop(0);
		m_BtnRight.CreateCollision(COL_RIGHTBTN+gameObject.name);
		// Both buttons share one pair of handlers; TouchEndedProc tells them apart by collision
		// name.
		m_BtnRight.m_TouchBeganProc =	TouchBeganProc;
		m_BtnRight.m_TouchEndedProc =	TouchEndedProc;
		
		//-左ボタン
		m_BtnLeft = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BtnLeft.name = "button_favo_ssa";
		m_BtnLeft.transform.parent = m_CommonObj.transform;
		m_BtnLeft.transform.localPosition = new Vector3 ( -250,	-520,		-10	);
		m_BtnLeft.SetPlayAtStart(false);
		m_BtnLeft.ChangeAnime ( "ssa/Menu/status/assets/button_favo_ssa", 1 );
		m_BtnLeft.Stop(0);
		m_BtnLeft.CreateCollision(COL_LEFTBTN+gameObject.name);
		m_BtnLeft.m_TouchBeganProc =	TouchBeganProc;
		m_BtnLeft.m_TouchEndedProc =	TouchEndedProc;
		
		//-ステータス共通物
		Vector3 pos = GameDefine.SCREEN_ORIGIN_POS;
		// Gauge parts sit 10 z-units from the backdrop, and the bar sits one more unit past its
		// base, so each layer gets its own depth.
		pos.z -= 10;
		
		m_ExpGaugeBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_ExpGaugeBase.name = "gauge_LV_bace_anime_1_ssa";
		m_ExpGaugeBase.transform.parent = m_CommonObj.transform;
		m_ExpGaugeBase.transform.localPosition = pos;
		m_ExpGaugeBase.ChangeAnime ( "ssa/Menu/status/assets/gauge_LV_bace_anime_1_ssa", 1 );
		
		pos.z--;
		m_ExpGauge = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_ExpGauge.name = "gauge_LV_anime_1_ssa";
		m_ExpGauge.transform.parent = m_CommonObj.transform;
		m_ExpGauge.transform.localPosition = pos;
		m_ExpGauge.SetPlayAtStart(false);
		m_ExpGauge.ChangeAnime ( "ssa/Menu/status/assets/gauge_LV_anime_1_ssa", 1 );
		m_ExpGauge.Stop(0);
		
		
		m_TextLv = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_TextLv.name = "Text_Lv";
		m_TextLv.transform.parent = m_CommonObj.transform;
		m_TextLv.SetCharacterSize ( 10f );
		m_TextLv.SetAlignment ( TextAlignment.Center );
		m_TextLv.SetAnchor ( TextAnchor.MiddleCenter );
		m_TextLv.transform.localPosition = LEVEL_TEXT_POS;
		
		
		m_TextNextLv = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_TextNextLv.name = "Text_NextLv";
		m_TextNextLv.transform.parent = m_CommonObj.transform;
		m_TextNextLv.SetCharacterSize ( 10f );
		m_TextNextLv.SetAlignment ( TextAlignment.Left );
		m_TextNextLv.SetAnchor ( TextAnchor.MiddleLeft );
		m_TextNextLv.transform.localPosition = new Vector3 ( 120,	-140,		-10	);
		
		// Shared parts start hidden until the subclass SetVisible(true) activates them.
		m_CommonObj.SetActive (false);
		
		//カード内タッチ不可領域取得
		m_ColFrameOutName = COL_FRAMEOUT + gameObject.name;
		// The rectangle covers the 640x640 card area at (0, YPOS_TOP); it is keyed by a per-object
		// name and removed again in OnDestroy.
		CreateFrameOutCollision ( new Vector2 (0, YPOS_TOP), new Vector2 ( CARD_SIZE, CARD_SIZE ) );
	}

	protected void CreateFrameOutCollision ( Vector2 pos, Vector2 size )
	{
		TouchCollisionManager.Instance.CreateCollisionRect ( gameObject, m_ColFrameOutName, pos, size );
	}
	
	/// <summary>
	/// Resets the per-showing flags so a reused view starts clean. Both In and GachaIn call it;
	/// m_State is set by those callers, not here.
	/// </summary>
	protected void Init () {
		m_IsFrameTouch = false;
		m_IsFinish = false;
		m_NextState = MenuSceneMain.MenuState.None;
		m_LoadingTime = 0;
	}
	
	protected virtual void Update () {
		if (m_State == State.NONE) {
			return;
		}

		switch ( m_State ) {
		case State.LOADING:
			
			// LoadCheck is polled every frame; only a true result moves on to IN and starts the
			// fade-in.
			if ( LoadCheck() ) {
				m_State = State.IN;
				m_SceneMain.FullFadeIn ( FADE_TIME );
			}
			
			break;
		
		case State.IN:
			// IN holds until the fade started above ends.
			if (m_SceneMain.IsMenuFade()) {
				break;
			}
			m_State = State.WAIT;
			break;
			
		case State.GACHA_START:
			// GACHA_START lasts one frame before the alpha ramp begins.
			m_State = State.GACHA_IN;
			break;
			
		case State.GACHA_IN:
			// Alpha reaches 0.9 after six frames and 1.05 on the seventh; it is clamped to 1.0 on
			// that frame and the state moves to WAIT.
			m_AlphaCnt += 0.15f;
			if (m_AlphaCnt > 1.0f) {
				m_AlphaCnt = 1.0f;
				m_State = State.WAIT;
			}
			
			// Rendering is re-enabled every ramp frame because GachaIn turned it off.
			SetBaseRenderEnable(true);
			SetRenderEnable(true);
			
			SetAlpha(m_AlphaCnt);
			SetBaseAlpha(m_AlphaCnt);
			break;
			
		case State.WAIT:
		case State.NO_CONTROL:
			
			// A queued change is applied before any touch handling, so on the frame it lands, card
			// taps and Escape are ignored.
			if (m_ChangeState != State.NONE) {
				m_State = m_ChangeState;
				m_ChangeState = State.NONE;
			} else {
				//フレームアウト可能な時のみ動く処理
				if (m_FrameOutEnable) {
					//タッチされたらフラグを立て、フレーム画像の切り替え
					TouchScreen.TouchState touch = TouchCollisionManager.Instance.GetCollisionState( m_ColFrameOutName );
					// A tap needs Began and then Ended on the card rectangle. If the state drops
					// to None in between, the touch is cancelled without calling TouchFrameOut.
					if (m_IsFrameTouch == false) {
						if (touch == TouchScreen.TouchState.Began) {
							m_IsFrameTouch = true;
						}
					} else {
						if (touch == TouchScreen.TouchState.Ended) {
							m_IsFrameTouch = false;
						
							TouchFrameOut();
						} else if (touch == TouchScreen.TouchState.None) {
							m_IsFrameTouch = false;
						}
					}
				}
				
				// Escape is checked even when frame-out is disabled: in WAIT it closes the view,
				// and in NO_CONTROL it toggles the frame back through TouchFrameOut.
				if (Input.GetKeyDown(KeyCode.Escape)) {
					if (m_State == State.WAIT) {
						Out();
					} else {	//NO_CONTROL
						TouchFrameOut();
					}
				}
				
			}
			
			break;
		
		case State.ZOOM:
			break;
			
		case State.OUT:
			// OUT waits for the fade-out begun by Out() before finishing.
			if (m_SceneMain.IsMenuFade()) {
				break;
			}
			
			m_IsFinish = true;
			
			SetVisible(false);
			// Once deactivated, the object receives no Update calls until In or GachaIn activates
			// it again.
			gameObject.SetActive(false);
			m_State = State.NONE;
			break;
		}
	}
	void OnDestroy()
	{
		// Removal is skipped when the manager instance is null.
		if (TouchCollisionManager.Instance != null ) {
			TouchCollisionManager.Instance.Remove( m_ColFrameOutName );
		}
	}
	
	/// <summary>
	/// Normal entry. It resets flags, shows the view and returns both buttons to frame 0 before
	/// loading starts.
	/// </summary>
	public void In () {
		Init();
		
		gameObject.SetActive(true);
		SetVisible(true);
		
		m_State = State.LOADING;
		m_BtnRight.Stop(0);
		m_BtnLeft.Stop(0);
	}
	/// <summary>
	/// Gacha entry. It hides the card objects, swaps the left button animation and disables
	/// rendering with base alpha 0. Update then fades everything in without a loading phase.
	/// </summary>
	public void GachaIn () {
		Init();
		
		gameObject.SetActive(true);
		SetVisible(true);
		SetVisibleObj(false);
		
		//ボタン切り替え
		m_BtnRight.ChangeAnime ( "ssa/Menu/status/assets/button_close_ssa", 1 );
		m_BtnLeft.ChangeAnime ( "ssa/Menu/status/assets/button_onemore_ssa", 1 );
		
		m_State = State.GACHA_START;
		SetBaseRenderEnable(false);
		SetRenderEnable(false);
		
		m_GachaFlag = true;
		m_AlphaCnt = 0f;
		
		SetBaseAlpha ( m_AlphaCnt );
			
		m_BtnRight.Stop(0);
		m_BtnLeft.Stop(0);
	}
	public bool IsInFinished () {
		// True for any state declared after GACHA_IN, including WAIT, OUT, ERROR, NO_CONTROL, ZOOM
		// and NONE.
		return ((m_State > State.GACHA_IN) == true);
	}
	
	/// <summary>
	/// Callers poll IsFinished to learn when the fade-out has completed.
	/// </summary>
	public void Out () {
		m_State = State.OUT;
		m_SceneMain.FullFadeOut( FADE_TIME );
	}
	public bool IsFinished () {
		return (m_IsFinish);
	}
	
	public string GetFrameColName()
	{
		return m_ColFrameOutName;
	}

	public abstract void SetVisible ( bool flg );
	
	public abstract void SetVisibleObj ( bool flg );

	protected abstract bool LoadCheck ();
	
	/// <summary>
	/// Passing false also moves the level text down by 20 and deactivates the left button; passing
	/// true does not reactivate that button.
	/// </summary>
	protected void SetEnableExpGauge ( bool flg ) {
		m_ExpGauge.gameObject.SetActive ( flg );
		m_ExpGaugeBase.gameObject.SetActive ( flg );
		m_TextNextLv.gameObject.SetActive( flg );
		
		if ( flg ) {
			m_TextLv.transform.localPosition = LEVEL_TEXT_POS;
		} else {
			Vector3 v = LEVEL_TEXT_POS;
			v.y -= 20;
			m_TextLv.transform.localPosition = v;
			
			m_BtnLeft.gameObject.SetActive(false);
		}
	}
	
	//左ボタンをタッチ
	protected abstract void TouchLeftButton ();
	//フレーム外の画像タッチ
	protected abstract void TouchFrameOut ();
	
	/// <summary>
	/// Touches count only while buttons are enabled and the state is WAIT; this handler plays press
	/// frames 10 to 13.
	/// </summary>
	void TouchBeganProc ( MenuSpriteBase sprite ) {
		if (m_ButtonEnable == false) {
			return;
		}
		
		if ( m_State != State.WAIT ){
			return;
		}

		MenuSprite button = sprite.GetComponent<MenuSprite>();
		button.Play(10,13, false );
	}

	void TouchEndedProc ( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		if (m_ButtonEnable == false) {
			return;
		}
		
		if ( m_State != State.WAIT ){
			return;
		}
		
		MenuSprite button = sprite.GetComponent<MenuSprite>();
		
		// The release frames play even when the touch did not end normally; only an Ended state
		// goes on to trigger an action.
		button.Play ( 14, 19, false );
		
		if ( state != TouchScreen.TouchState.Ended )
		{
			return;
		}
		
		string name = sprite.GetCollisionName();
		
		// This is a substring match on the collision name; any other collision reaching here is
		// treated as the left button.
		if ( name.IndexOf(COL_RIGHTBTN) != -1 ) {
			SoundPlayer.PlaySE ( Sound.SE.SE003_SYS_CANCEL );
			Out ();
		} else if ( !m_GachaFlag ) {
			TouchLeftButton();
		}
	}
	/// <summary>
	/// Stores the flag only; the button's active state changes only when force is true.
	/// </summary>
	public void SetLeftBtnEnable ( bool flg, bool force = false ) {
		m_EnableLeftBtn = flg;
		if (force == true) {
			m_BtnLeft.gameObject.SetActive ( m_EnableLeftBtn );
		}
	}
	
	public string GetLeftColName () {
		return m_BtnLeft.GetCollisionName ();
	}
	
	public virtual void SetLargeCardTouch() {
		
	}
	
	public virtual void SetNormalCardTouch() {
		
	}
	
	public void SetButtonEnable ( bool enable ) {
		m_ButtonEnable = enable;
	}
	/// <summary>
	/// Covers the shared parts only, and the left button is not included; the subclass
	/// SetRenderEnable handles its own parts.
	/// </summary>
	public void SetBaseRenderEnable ( bool enable ) {
		m_Base.SetRenderEnable ( enable );
		m_BtnRight.SetRenderEnable ( enable );
		m_ExpGauge.SetRenderEnable ( enable );
		m_ExpGaugeBase.SetRenderEnable ( enable );
		m_TextLv.SetRenderEnable ( enable, false );
		m_TextNextLv.SetRenderEnable( enable, false );
	}
	public void SetBaseAlpha ( float alpha ) {
		m_Base.SetAlpha ( alpha );
		m_BtnRight.SetAlpha ( alpha );
		m_ExpGauge.SetAlpha ( alpha );
		m_ExpGaugeBase.SetAlpha ( alpha );
		m_TextLv.SetAlpha ( alpha );
		m_TextNextLv.SetAlpha ( alpha );
	}
	
	public abstract void SetRenderEnable ( bool enable );
	
	public abstract void SetAlpha ( float alpha );

	public abstract void SetBtnPersonalEnable ( bool flg );
	
	public void SetFrameOutEnable ( bool enable ) {
		m_FrameOutEnable = enable;
	}
	
	public MenuSceneMain.MenuState GetNextState () {
		return m_NextState;
	}
	
	public string GetID()
	{
		return m_ID;
	}
	public string GetOwnID()
	{
		return m_OwnID;
	}
}
