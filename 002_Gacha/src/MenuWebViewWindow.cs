/*
 * Shows a web page inside a menu layer that slides or snaps into view, driven by a small state
 * machine in Update. CreateObject stores the type and callback, then Init builds the backdrop
 * plate, close button, web view and an offline message, and leaves the object inactive in NONE.
 * Open moves to IN, which animates entry and goes to IN_WAIT; once MOVE_SEC has passed, the page
 * opens or the offline text is shown, and the state rests in WAIT. Close, the close button or
 * Escape lead to OUT and OUT_WAIT, which close the view, animate the exit and deactivate the
 * object again.
 */
using UnityEngine;
using System.Collections;

//==============================================================
//WEBブラウザ
// ※注意 アドレスは 例 "http://localhost/"じゃないとだめ
// ping http://localhost/ とかで疎通とれるURLを指定する必要がある
//==============================================================
public class MenuWebViewWindow : MonoBehaviour
{
	const string COLNAME_CLOSEBTN = "WebViewWindow_CloseBtn";
	const float MOVE_SEC	= 0.25f;
	const float ZPOS		= -900f;

	private System.Action<string> m_CallbackFunc;

	private GameObject m_Root;
	private MenuSprite m_Window;
	private MenuSprite m_CloseBtn;

	private WebView		m_WebView;

	enum STATE
	{
		NONE = 0,
		IN,
		IN_WAIT,
		OUT,
		OUT_WAIT,
		WAIT
	};
	private STATE m_State	= STATE.NONE;

	public enum TYPE
	{
		WINDOW,
		FULLMENU,

		NUM,
	}
	private TYPE m_Type;

	private float m_StartTime;

	GameObject	m_TextNotReachable;

	//ローカルページロード?
	private bool m_IsLocalLoad = false;

	private ColorPlate m_BG;

	//生成
	public static MenuWebViewWindow CreateObject(GameObject parent , System.Action<string> func = null , TYPE t = TYPE.FULLMENU ) {
		// Type and callback have to be stored before Init, because Init reads both to choose the
		// layout and to hand the callback to the web view.
		MenuWebViewWindow og = new GameObject("WebViewWindow").AddComponent<MenuWebViewWindow>();
		if (og != null) {
			og.m_Type = t;
			og.m_CallbackFunc = func;
			og.Init(parent);
		}

		return og;
	}

	//初期化
	public void Init( GameObject parent ){
		if( parent!=null ){ transform.parent = parent.transform; }
		transform.localPosition = new Vector3( 0f , 0f , 0f );

		Rect rc = new Rect();

		m_Root = new GameObject("DialogRoot");
		m_Root.transform.parent = transform;
		m_Root.transform.localPosition = new Vector3( 0f , 0f , ZPOS );

	
		// The backdrop hangs off this object rather than m_Root, so it stays in place while the
		// root slides.
		m_BG = ColorPlate.Create(this.gameObject, "_BG");
		m_BG.SetPosition(new Vector3(0.0f, 0.0f, -890.0f));
		m_BG.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.5f));
		m_BG.SetSize(639.0f, 1236.0f);
		m_BG.SetVisible(false);
	

		m_CloseBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_CloseBtn.transform.parent = m_Root.transform;
		m_CloseBtn.SetPlayAtStart(false);
		m_CloseBtn.ChangeAnime("ssa/Dialog/assets/button_close_ssa",1);
		m_CloseBtn.Stop(0);
		m_CloseBtn.CreateCollision(COLNAME_CLOSEBTN);
		TouchCollisionManager.Instance.SetSize( COLNAME_CLOSEBTN , new Vector2(80f, 80f) );
		m_CloseBtn.m_TouchBeganProc = TouchBeganProc;
		m_CloseBtn.m_TouchEndedProc = TouchEndedProc;

		// WINDOW and any other value get the framed dialog sprite; FULLMENU has no frame sprite,
		// turns the backdrop opaque grey and shows it at once, and uses a larger web view rect.
		switch(m_Type){
		case TYPE.WINDOW:
		default:
			m_CloseBtn.transform.localPosition = new Vector3(260f,405f,-5f);
			
			m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Window.transform.parent = m_Root.transform;
			m_Window.transform.localPosition = new Vector3(0f,0f,0f);
			m_Window.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa",1);	
			
			rc.x		= (34f);
			rc.y		= (192f );
			rc.width	= (568f );
			rc.height	= (755f );
			break;
		case TYPE.FULLMENU:
			//ふるさーいずのとき
			m_CloseBtn.transform.localPosition = new Vector3(280f,528f,-5f);

			m_BG.SetColor(new Color(0.2f, 0.2f, 0.2f, 1.0f));
			m_BG.SetSize(958.5f, 1236.0f);			

			m_BG.SetVisible(true);
			
			rc.x		= (0);
			rc.y		= ( 80);
			rc.width	= (640);
			rc.height	= (1056);
			break;
		}

		//WEBビューの生成
		m_WebView = WebView.CreateWebViewObject(rc , m_CallbackFunc);
		m_WebView.name = "_WebViewObject";	
		m_WebView.transform.parent = m_Root.transform;
		
		//接続できないときのテキスト
		GameObject og = MenuSceneBase.InstantiateMenuText();
		og.transform.parent = m_Root.transform;
		og.transform.localPosition = new Vector3(0f,0f,-10f);
		MenuText	t = og.GetComponent<MenuText>();
		t.SetAnchor( TextAnchor.MiddleCenter );
		t.SetAlignment( TextAlignment.Center );
		t.SetText( StringTable.Instance.GetText("dialog_alert_web_error") );
		og.SetActive(false);

		m_TextNotReachable = og;
		
		SetState( STATE.NONE );
		// Init leaves the object inactive in NONE, and nothing shows until Open is called.
		gameObject.SetActive(false);
	}

	//開く
	public void Open(){
		// The root starts at x 639 so WINDOW can slide in to 0; FULLMENU snaps to 0 on the next
		// Update.
		m_Root.transform.localPosition = new Vector3(639,0f,ZPOS);

		gameObject.SetActive(true);
		SetState( STATE.IN );
	}
	//閉じる	[半透明から呼ばれる]
	public void Close(){
		// Any state but NONE, including the entry states, goes to OUT.
		if( m_State != STATE.NONE )
		{
			SetState( STATE.OUT );
		}
	}

	//状態変更
	private void SetState( STATE n ){ 
		m_State = n;
	}
	private STATE GetState() {return m_State;}

	//更新
	void Update(){
		switch(m_State){
		case STATE.IN:
			switch(m_Type){
			case TYPE.FULLMENU:
				m_Root.transform.localPosition = new Vector3(0,0,ZPOS);
				// Backdating the start by MOVE_SEC makes IN_WAIT's timer check pass on the next
				// frame, so the page opens without waiting for a slide.
				m_StartTime = Time.realtimeSinceStartup - MOVE_SEC;
				m_BG.SetVisible(true);
				break;
			case TYPE.WINDOW:
			default:
				m_BG.SetVisible(true);
				m_BG.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
				iTween.ColorTo(m_BG.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.5f), MOVE_SEC);
				iTween.MoveTo( m_Root ,iTween.Hash("x",0, "islocal",true,"easeType","easeOutExpo", "loopType","none" , "time" , MOVE_SEC ));	
				m_StartTime = Time.realtimeSinceStartup;
				SetState( STATE.IN_WAIT );
				break;
			}
			SetState( STATE.IN_WAIT );
			break;
		case STATE.IN_WAIT:
			//リンク先にアクセスを試みる
			//なんか動いてからのほうがいい
			if( Time.realtimeSinceStartup - m_StartTime >= MOVE_SEC)
			{
				// When offline, the web view is not opened at all and the error text appears one
				// second later instead; local pages skip this check.
				if( !m_IsLocalLoad )
				{
					//ネット接続してない場合はテキスト
					if( Application.internetReachability == NetworkReachability.NotReachable )
					{
						StartCoroutine( ProcWaitTextNotReachableActive( 1.0f ));
					}else{
						m_WebView.OpenView();
					}
				}
				//ローカルロードならおｋ
				else{
					m_WebView.OpenView();
				}
				SetState( STATE.WAIT );
			}
			break;
		case STATE.OUT:
			switch(m_Type)
			{
			case TYPE.FULLMENU:
				m_WebView.CloseView();
				// This uses the same backdating as on entry, so OUT_WAIT finishes on the next
				// frame.
				m_StartTime = Time.realtimeSinceStartup - MOVE_SEC;
				break;
			case TYPE.WINDOW:
			default:
				m_WebView.CloseView();
				iTween.ColorTo(m_BG.gameObject, new Color(0.0f, 0.0f, 0.0f, 0.0f), MOVE_SEC);
				iTween.MoveTo( m_Root ,iTween.Hash("x",639, "islocal",true,"easeType","easeOutExpo", "loopType","none" , "time" , MOVE_SEC ));	
				m_StartTime = Time.realtimeSinceStartup;
				break;
			}
			

			SetState( STATE.OUT_WAIT );

			break;
		case STATE.OUT_WAIT:
			//閉じる演出が終わったら消す
			if( Time.realtimeSinceStartup - m_StartTime >= MOVE_SEC)
			{		
				m_BG.SetVisible(false);
				SetState( STATE.NONE );
				gameObject.SetActive(false);
			}
			break;
		case STATE.WAIT:
			// Escape only closes once the page is up; during the slides it is ignored.
			if( Input.GetKeyDown(KeyCode.Escape)){ Close();}
			break;
		case STATE.NONE:
			break;
		}
	}

	//削除
	public void DeleteWindow() {
		// OnDestroy also calls this, so RemoveObject is called on the web view however this object
		// gets destroyed.
		m_WebView.RemoveObject();
		Destroy(this.gameObject);
	}

	//削除
	public void OnDestroy(){
		DeleteWindow ();
	}

	//URLの設定
	public void SetUrl( string url ){
		// Whichever of SetUrl or SetLocalUrl was called last decides whether IN_WAIT checks
		// reachability before opening.
		m_IsLocalLoad = false;
		m_WebView.SetUrl(url);
	}
	//ローカルURLの設定
	public void SetLocalUrl( string url ){
		m_IsLocalLoad = true;
		m_WebView.SetLocalUrl(url);
	}

	//見つからないURLのテキスト	一瞬だったらださいので1秒後に表示
	private IEnumerator ProcWaitTextNotReachableActive( float wait_sec  ){
		// This uses scaled Time.time, unlike the slides, which use realtimeSinceStartup.
		float _time = Time.time;
		while( true )
		{
			if( (Time.time - _time) < wait_sec ){
				yield return null;
			}else{
				break;
			}
		}
		m_TextNotReachable.SetActive(true);
		yield return null;
	}

	//閉じる
	//半透明から呼ばれる
	public bool IsClose(){
		// True before the first Open and after the exit has finished, but not during any slide.
		return m_State == STATE.NONE;
	}

	//==================
	//閉じるボタンのタッチ以外は消える
	private void TouchBeganProc( MenuSpriteBase sprite ) {
		MenuSprite body = sprite.gameObject.GetComponent<MenuSprite>();
		// Frames 10 to 13 of the close button animation play on press, and frames 14 to 19 play on
		// release.
		body.Play(10, 13, false);
	}
	private void TouchEndedProc( MenuSpriteBase sprite , TouchScreen.TouchState state ) {

		MenuSprite	body		= sprite.gameObject.GetComponent<MenuSprite>();
		body.Play(14, 19, false);

		// The release frames play for every end state, but only Ended plays the cancel sound and
		// closes.
		if ( state != TouchScreen.TouchState.Ended ) {
			return;
		}

		//SE再生
		SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

		//全部上で閉じる
		Close();
	}
}
