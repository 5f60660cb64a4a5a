using UnityEngine;

public class MenuStateCopyright : MenuStateBase
{
    private enum ePhase
    {
        InWait,
        InAnm,
        Main,
        Wait,
        Exit,
        Home,
        Max
    }
    //ゲームオブジェクト
    private GameObject m_Root;
    //表示用WebViewウィンドウ
    private MenuWebViewWindow m_WebView;

    //戻るボタンを押したか
    private bool m_IsBackBtn;

    //コンストラクタ
    public MenuStateCopyright(MenuSceneMain parent)
        : base(parent)
    {
        return;
    }

    //デストラクタ
    ~MenuStateCopyright(){}

    /// <summary>
    /// Hides the base int-based GetPhase with an enum version; SetPhase below does the reverse
    /// cast.
    /// </summary>
    private new ePhase GetPhase()
    {
        return (ePhase)base.GetPhase();
    }

    private void SetPhase(ePhase phase)
    {
        base.SetPhase((int)phase);
    }

    public override void Init()
    {
        CircleMenu.Instance.SetVisible( false );

        SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN_DONE);

        m_Root = new GameObject("State_Copyright");
        m_Root.transform.localPosition = new Vector3(0, 0, 0);
        Load();
    }
    private void Load()
    {
        m_WebView = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU );
        m_WebView.SetUrl(ConnectDefine.GetURLWebView("static/copyright"));


        //戻るボタンを非表示
        m_ParentScene.SetReturnObjRenderEnable(false);
    }
    /// <summary>
    /// The return button does nothing here, and it is hidden in Load; the only way out is closing
    /// the web view.
    /// </summary>
    public override void ProcReturnBtn()
    {
        return;
    }

    public override void Update()
    {
        switch( GetPhase() )
        {
        //フェードがかかりだすのを待つフレーム
        case ePhase.InWait:
            // If the screen is not faded out, the state moves on at once; otherwise it waits
            // StateChangeSec first.
            if( FadeControl.Instance.IsFadeOut() )
            {
                if( GetPhaseSec() > StateChangeSec )
                {//オーバーフローしたら
                    SetPhase( ePhase.InAnm );
                }
            }else{
                SetPhase( ePhase.InAnm );
            }
            break;

        case ePhase.InAnm:
            if( IsInitPhase() )
            {   //消えてなかったら
                m_ParentScene.SetActiveConnecting( false );
                if( FadeControl.Instance.IsFadeOut() )
                {
                    FadeControl.Instance.FadeInAnm();
                }
            }else{
                // The web view opens only once the fade-in is over.
                if( !FadeControl.Instance.IsFade() )
                {//フェードが消えたら
                    m_WebView.Open();
                    //フェーズをメインに進める
                    SetPhase( ePhase.Main );
                }
            }
            break;
        case ePhase.Main:
            //WebView閉じる
            if( m_WebView.IsClose() )
            {
                StateOut();
            }
            break;
        case ePhase.Wait:
            break;
        case ePhase.Exit:
            {
                MenuSceneMain.MenuState state = m_ParentScene.GetPrevState();
                //前の画面が設定ではなかったらホームへ.
                if ((state != MenuSceneMain.MenuState.Etc))
                    state = MenuSceneMain.MenuState.Home;

                //戻り先ステートを指定
                m_ParentScene.SetReturnState(state);
                //ステート終了
                ReqChangeState(state);
                //フェーズ変更
                SetPhase(ePhase.Wait);
                // Wait does nothing, so the Exit branch runs exactly once.
                SetFinishState(true);

                // Restores the circle menu hidden in Init.
                CircleMenu.Instance.SetVisible( true );
            }
            break;
        }
    }

    public override void StateOut()
    {
        SetPhase( ePhase.Exit );
        return;
    }

    public override void Destroy()
    {
        GameObject.Destroy(m_Root);
        m_Root = null;
        return;
    }
}
