/// <summary>
/// Shows a full-screen web view opened on the URL that ConnectDefine builds for
/// "get/gasha/probability", and returns to GachaTop when it closes. Init makes the root, opens the
/// web view and fades in; Update waits StateChangeSec in IN, polls the web view in WAIT, and after
/// StateOut's fade waits StateChangeSec in OUT before finishing.
/// </summary>
public class MenuStateGachaDetail : MenuStateBase
{
	private enum PHASE
	{
		IN = 0,
		OUT,
		WAIT,
		END = 99
	};

	private UnityEngine.GameObject	m_Root = null;

	MenuWebViewWindow m_WebView;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MenuStateGachaDetail(MenuSceneMain parent) : base(parent)
	{
		CircleMenu.Instance.SetVisible(true);
		// The circle menu stays visible but is disabled on this screen.
		CircleMenu.Instance.SetEnable(false);
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~MenuStateGachaDetail()
	{
	}
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		m_Root = new UnityEngine.GameObject("State_GachaDetail");
		m_Root.transform.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, 0.0f);

		StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.CLOSE_DONE);
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.GACHA);

		m_ParentScene.SetReturnObjRenderEnable(false);

		InitSprite();

		m_ParentScene.MenuFadeIn(0.2f, 0.0f);
		SetPhase((int)PHASE.IN);
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		switch ((PHASE)GetPhase())
		{
			case PHASE.IN:
				if (GetPhaseSec() > StateChangeSec)
				{
					SetPhase((int)PHASE.WAIT);
				}
				break;
			case PHASE.WAIT:
				// m_WebView is made by InitSprite during Init, so Init must run before Update
				// reaches WAIT.
				if (m_WebView.IsClose())
				{
					ReqChangeState(MenuSceneMain.MenuState.GachaTop);
					StateOut();
				}
				break;
			case PHASE.OUT:
				if (GetPhaseSec() > StateChangeSec)
				{
					SetFinishState(true);
					SetPhase((int)PHASE.END);
				}
				break;
		}
	}

	/// <summary>
	/// ステートアウト
	/// </summary>
	public override void StateOut()
	{
		m_ParentScene.MenuFadeOut(0.2f, 0.0f);

		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(m_Root);
		m_Root = null;
	}

	/// <summary>
	/// スプライト初期化
	/// </summary>
	private void InitSprite()
	{
		m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);
		m_WebView.name = "GachaDetail_Webview";
		m_WebView.SetUrl(ConnectDefine.GetURLWebView("get/gasha/probability"));
		m_WebView.Open();
	}
}
