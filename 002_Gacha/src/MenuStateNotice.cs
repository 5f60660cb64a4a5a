/*
 * Shows the notice page in a full-menu web view. Init clears the new-notice flag, hides the circle
 * menu, sets the header and builds the web view with the stored uuid added to the URL. Update
 * waits for any fade-out, fades in, then opens the view. When the view closes it picks the next
 * state: one a page link asked for, else Home when entered as InfoNotice, else the previous state.
 * WebViewCallBack maps links and closes the view.
 */
using UnityEngine;

public class MenuStateNotice : MenuStateBase
{
	// フェーズ終了
	enum ePhase{
		InWait=0,
		InAnm,
		Main,
		Wait,
		Exit,

		Home,

		Max,
	};

	public MenuStateNotice( MenuSceneMain parent ) : base( parent ) {}	// コンストラクタ

	~MenuStateNotice()
	{
	}

	/// <summary>
	/// Typed wrappers over the base class's integer phase.
	/// </summary>
	private ePhase GetPhase()
	{
		return (ePhase)base.GetPhase(); 
	}

	private void SetPhase( ePhase phase )
	{
		base.SetPhase( (int)phase ); 
	}


	// 遷移先
	private GameObject m_Root											= null;
	private MenuWebViewWindow m_WebView;
	/// <summary>
	/// Stays None unless WebViewCallBack maps a page link to a state.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;							// 次の遷移先
	private bool m_IsBackBtn;

	//初期化+ステート開始
	public override void Init()
	{
		m_NextState = MenuSceneMain.MenuState.None;

		//ニュース後フラグを落としておく.
		UserStatusManager.Get ().notice_new = false;

		//円メニュー消す
		CircleMenu.Instance.SetVisible (false);

		if (m_ParentScene.GetState () == MenuSceneMain.MenuState.InfoNotice) {
			SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible (StatusMenu.VIEW.OPEN);
		} else {
			SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible (StatusMenu.VIEW.OPEN_DONE);
		}
		
		m_Root = new GameObject("State_Notice");
		m_Root.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );

		Load ();
	}

	private void Load(){
		//WebView作成
		m_WebView = MenuWebViewWindow.CreateObject (m_Root, WebViewCallBack, MenuWebViewWindow.TYPE.FULLMENU);
		m_WebView.SetUrl(ConnectDefine.GetURLWebView("notice/index")+ "&uuid=" + PlayerPrefs.GetString("uuid"));

		m_ParentScene.SetReturnObjRenderEnable (false);
	}

	public override void ProcReturnBtn()
	{
		//戻るボタン処理削除
	}

	public override void Update()
	{
		switch( GetPhase() )
		{
			case ePhase.InWait:
				
				// ボタンArms読み込み中もロードするため、フェード中はスキップ
				if(FadeControl.Instance.IsFadeOut())
				{
					if( GetPhaseSec() > StateChangeSec ){
						SetPhase(ePhase.InAnm);
					}
				}
				else{
					SetPhase(ePhase.InAnm);
				}
				break;

			case ePhase.InAnm:
				if( IsInitPhase() )
				{
					TipsManager.Instance.SetVisible(false);
					m_ParentScene.SetActiveConnecting (false);
					if(FadeControl.Instance.IsFadeOut())
					{
						FadeControl.Instance.FadeInAnm();
					}
				}
				else if(FadeControl.Instance.IsFade() == false)
				{
					// The web view opens only after the fade has fully ended.
					m_WebView.Open();
					SetPhase(ePhase.Main);
				}

				break;

			// メイン
			case ePhase.Main:
				if (m_WebView.IsClose ()) {
					StateOut ();
				}
				break;

			// アウト演出
			case ePhase.Wait:



				break;

			case ePhase.Exit:		// トップメニューに戻る
			{
				// Example: entered as InfoNotice with no link chosen, the next state is Home; a
				// link mapped to a state overrides both cases.
				MenuSceneMain.MenuState state = m_ParentScene.GetPrevState ();

				if (m_NextState != MenuSceneMain.MenuState.None) {
					state = m_NextState;
				}
				else if (m_ParentScene.GetState () == MenuSceneMain.MenuState.InfoNotice) {
					state = MenuSceneMain.MenuState.Home;
				}

				m_ParentScene.SetReturnState (state);
				ReqChangeState( state );

				// Wait does nothing, so the finished state idles there.
				SetPhase( ePhase.Wait );
				SetFinishState( true );
				CircleMenu.Instance.SetVisible (true);
			}
				break;
		}
	}
	
	public override void StateOut()
	{
		SetPhase( ePhase.Exit );
	}

	public override void Destroy()
	{
		UnityEngine.Object.Destroy (m_Root);
		m_Root = null;
	}


	// ---------------------------------------

	public void WebViewCallBack ( string str ){
		Debug.Log ("get " + str);

		MenuSceneMain.MenuState state = MenuSceneMain.GetWebviewNextState(str, m_ParentScene);
		// Links that map to no state are ignored and the web view stays open.
		if(state == MenuSceneMain.MenuState.None){
			return;
		}

		m_NextState = state;

		m_WebView.Close ();
	}

	
}
