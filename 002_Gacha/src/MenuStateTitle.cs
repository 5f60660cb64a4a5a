/*
 * Drives the title screen. It builds the background, logo, version text and two buttons, waits for
 * a touch, then runs the startup connections before handing off to the chosen next state. Update
 * is a phase machine: FADE_IN leads to MAIN or to a maintenance web view. A button touch in MAIN
 * sets m_NextState and calls StateOut, which fades out and enters FADE_OUT. The data-transfer
 * button goes straight to GO_NEXT, while the start button first runs CONNECT, CONNECT2 and
 * CONNECT3 in order. Each of these can retry, and the last two can divert to MAINTENANCE. GO_NEXT
 * requests m_NextState and finishes the state.
 */
using UnityEngine;
using System;

/**
 @brief タイトル状態
 */
public class MenuStateTitle : MenuStateBase
{
    /// <summary>
    /// NONE has no case in Update; it holds the state idle while the quit dialog is open and after
    /// GO_NEXT. CONNECT_ERROR has no case either, so only the retry dialog's callback moves on from
    /// it.
    /// </summary>
    private enum Phase
    {
        FADE_IN = 0,//遷移
        MAIN,       //メイン

        FADE_OUT,   //フェードアウト
        SUPPORT,    //メンテ・アップデート
        CONNECT,    //接続1
        CONNECT2,   //接続2

        CONNECT3,   //接続3
        CONNECT_ERROR,  //接続エラー

        GO_NEXT,    //遷移

        MAINTENANCE,    // メンテナンス

        NONE,
    }

    private GameObject m_Root = null;
    /// <summary>
    /// Set only by a button touch. StateOut and FADE_OUT both read it, so it must be set before
    /// StateOut is called.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState;
    private const string COL_HIKITSUGI = "col_hikitsugi_btn";
    private const string COL_START = "col_gamestart_btn";
    private bool change_flg = false;
    private float opening_timer = 0;

    /// <summary>
    /// How long FADE_IN waits, measured by GetPhaseSec, before leaving that phase.
    /// </summary>
    private const float FADE_IN_SEC = 0.5f;

    private MenuSprite m_TitleAnimBg;
    private MenuSprite m_TitleAnim;

    private GameObject objVersion = null;
    /// <summary>
    /// Set from the Maintenance state parameter in Init, and cleared as soon as FADE_IN acts on it.
    /// Because of that, returning to FADE_IN after the maintenance view closes leads to MAIN
    /// instead of looping.
    /// </summary>
    private bool m_IsMaintenance = false;
    /// <summary>
    /// Created the first time MAINTENANCE runs, and reused if maintenance is shown again, either
    /// from a connection error or after FADE_IN.
    /// </summary>
    private MenuWebViewWindow m_Webview = null;

    public MenuStateTitle(MenuSceneMain parent) : base(parent)
    {
    }

    ~MenuStateTitle()
    {

    }

    /**
     @brief  初期化
     */
    public override void Init()
    {
        m_IsMaintenance = false;
        // Only the exact string "true" enables maintenance mode. A missing key or any other value
        // leaves it off.
        if (m_ParentScene.ContainsTakeStateParam("Maintenance") &&
            m_ParentScene.GetTakeStateParam("Maintenance") == "true")
        {
            m_IsMaintenance = true;
        }

        m_ParentScene.SetReturnObjRenderEnable(false);
        CircleMenu.Instance.SetVisible(false);
        //表示ステータス設定
        StatusMenu statusmenu = SingletonMonoBehaviour<StatusMenu>.Instance;
        statusmenu.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);

        m_ParentScene.SetActiveConnecting(false);
        TipsManager.Instance.SetVisible(false);

        m_ParentScene.SetRenderEnableBG(true);

        // Load builds all the title objects under m_Root before the first Update runs.
        Load();

        opening_timer = Time.time;
    }

    /**
     @brief  ロード
     */
    private void Load()
    {
        m_Root = new GameObject("State_Title");
        m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

        //背景演出用
        m_TitleAnimBg = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_TitleAnimBg.name = "title_BG";
        m_TitleAnimBg.transform.parent = m_Root.transform;
        m_TitleAnimBg.transform.localPosition = new Vector3(0f, 0f, 0f);
        m_TitleAnimBg.ChangeAnime("ssa/Title/assets/bg_fade_anime_1_ssa", 1);

        //タイトル演出用
        m_TitleAnim = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        m_TitleAnim.name = "title";
        m_TitleAnim.transform.parent = m_Root.transform;
        m_TitleAnim.transform.localPosition = new Vector3(0f, 0f, 5f);
        m_TitleAnim.ChangeAnime("ssa/Title/assets/title_logo_ssa", 1);

        {
            string appver = "1.4.4";

            objVersion = MenuSceneBase.InstantiateMenuText();
            objVersion.transform.parent = m_Root.transform;
            objVersion.transform.localPosition = new Vector3(315f, -475f, 0f);
            
            objVersion.GetComponent<MenuText>().SetText("Ver" + appver);
            objVersion.GetComponent<MenuText>().SetColor(Color.white);
            objVersion.GetComponent<MenuText>().SetCharacterSize(12f);
            objVersion.GetComponent<MenuText>().SetAnchor(TextAnchor.UpperRight);
        }

        //データ引き継ぎ
        MenuDialogBtn btnHikitsugi = new MenuDialogBtn("hikitsugiBtn", m_Root);
        // Both buttons share BtnTouchEndedProc, which tells them apart by collision name.
        btnHikitsugi.SetDecideCallbackFunc(BtnTouchEndedProc);
        btnHikitsugi.SetPosition(new Vector3(-180f, -450f, -10f));
        btnHikitsugi.CreateCollision(COL_HIKITSUGI);
        btnHikitsugi.SetText("データ引き継ぎ");

        //ゲームスタート
        MenuSprite btnStart = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
        btnStart.name = "start_btn";
        btnStart.transform.parent = m_Root.transform;
        btnStart.transform.localPosition = new Vector3(0f, 0f, 5f);
        btnStart.ChangeAnime("ssa/Title/assets/start_anime_1_ssa");
        // The start collision is offset by 210 on y, and then resized to 639 by 795.2, so a large
        // area acts as the start button.
        btnStart.CreateCollision(COL_START, new Vector2(0f, 210f));
        btnStart.m_TouchEndedProc = BtnTouchEndedProc;
        TouchCollisionManager.Instance.SetSize(COL_START, new Vector2(639f, 795.2f));

    }

    private void BtnTouchBeganProc(MenuSpriteBase sprite)
    {

    }

    /**
     @brief  ボタンのタッチ終了処理
     */
    private void BtnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
    {
        // Touches are ignored outside MAIN. A second touch during fade-out or a connection
        // therefore cannot change m_NextState or call StateOut again.
        if (GetPhase() != (int)Phase.MAIN)
        {
            return;
        }

        // Only the end of a touch counts; began or moved states fall out here.
        if (state != TouchScreen.TouchState.Ended)
        {
            return;
        }

        switch (sprite.GetCollisionName())
        {
        case COL_HIKITSUGI:
            // ModelChange skips all three connection phases; FADE_OUT sends it straight to
            // GO_NEXT.
            m_NextState = MenuSceneMain.MenuState.ModelChange;
            StateOut();
            LogManager.AddLog(LogFormat.ResultsPointId("32", ""));
            break;
        case COL_START:
            // ResourceDownload is requested only after CONNECT, CONNECT2 and CONNECT3 have all
            // succeeded.
            m_NextState = MenuSceneMain.MenuState.ResourceDownload;
            SoundPlayer.PlaySE(Sound.SE.SE001_SYS_START);
            StateOut();
            LogManager.AddLog(LogFormat.ResultsPointId("31", ""));
            break;

        }
    }

    /**
     @brief  更新
     */
    public override void Update()
    {
        int nowPhase = GetPhase();
        switch (nowPhase)
        {
        //フェードイン
        case (int)Phase.FADE_IN:
            // The camera background is cleared and a full fade-in started only on the phase's
            // first frame.
            if (IsInitPhase())
            {
                CCameraControl.Instance.SetBackGroundColor("Main Camera", new Color(0f, 0f, 0f, 0f));
                m_ParentScene.FullFadeIn(0.1f);
            }

            // Once the phase has run for FADE_IN_SEC (0.5), the maintenance flag decides between
            // MAINTENANCE and MAIN.
            if (GetPhaseSec() >= FADE_IN_SEC)
            {
                //メンテナンスならメンテナンス画面へ
                if (m_IsMaintenance)
                {
                    m_IsMaintenance = false;
                    SetPhase((int)Phase.MAINTENANCE);
                }
                else
                {
                    SetPhase((int)Phase.MAIN);
                }
            }
            break;
        //メイン
        case (int)Phase.MAIN:
            //ゲーム終了
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                SetPhase((int)Phase.NONE);
                m_ParentScene.DispMessageDialog("ゲームを終了しますか？", MenuMessageDialog.Type.YesNo, (isYes) =>
                {
                    if (isYes)
                    {
                        Application.Quit();
                    }
                    else
                    {
                        SetPhase((int)Phase.MAIN);
                    }
                });
            }
            break;
        //フェードアウト
        case (int)Phase.FADE_OUT:
            // Waits for both the fade to end and StateChangeSec to pass in this phase. ModelChange
            // then goes to GO_NEXT and every other target goes to CONNECT.
            if (!FadeControl.Instance.IsFade() && GetPhaseSec() > StateChangeSec)
            {
                if (m_NextState == MenuSceneMain.MenuState.ModelChange)
                {
                    SetPhase((int)Phase.GO_NEXT);
                }
                else
                {
                    SetPhase((int)Phase.CONNECT);
                }
            }
            break;
        //接続：現状サポートチェックのみ
        case (int)Phase.CONNECT:
            // Each connection phase sends its request only on its first frame. On success the
            // callback moves to the next phase. On failure it enters CONNECT_ERROR and shows a
            // retry dialog, whose callback sets the same phase again to resend the request.
            if (IsInitPhase())
            {
                m_ParentScene.SetActiveConnecting(true);
                new ConnectGetConnection(m_ParentScene, (connect, response) =>
                {
                    m_ParentScene.SetActiveConnecting(false);
                    if (response.result)
                    {
                        SetPhase((int)Phase.CONNECT2);
                    }
                    else
                    {
                        SetPhase((int)Phase.CONNECT_ERROR);
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (isYes) =>
                        {
                            SetPhase((int)Phase.CONNECT);
                        }, 0);
                    }
                });
            }
            break;
        //接続2：マスターデータ取得
        case (int)Phase.CONNECT2:
            if (IsInitPhase())
            {
                m_ParentScene.SetActiveConnecting(true);
                // On success this goes to CONNECT3. A maintenance error code diverts to
                // MAINTENANCE, and any other failure offers a retry.
                new ConnectGetProductData(m_ParentScene, (connect, response) =>
                {
                    m_ParentScene.SetActiveConnecting(false);
                    if (response.result)
                    {
                        if (PlayerPrefs.GetString("uuid", string.Empty) == string.Empty)
                        {
                            PlayerPrefs.SetInt("mision_10007_clear", 0); //データ引き継ぎがオフの状態なら、ミッションクリア操作を解除
                            PlayerPrefs.Save();
                        }

                        // The connecting indicator is turned back on before CONNECT3, so it stays
                        // visible between the two requests.
                        m_ParentScene.SetActiveConnecting(true);
                        SetPhase((int)Phase.CONNECT3);
                    }
                    else if (ResponseData.IsMaintenanceError(response.error_code))
                    {
                        // メンテナンスエラー
                        SetPhase((int)Phase.MAINTENANCE);
                    }
                    else
                    {
                        SetPhase((int)Phase.CONNECT_ERROR);
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (isYes) =>
                        {
                            SetPhase((int)Phase.CONNECT2);
                        }, 0);
                    }
                });
            }
            break;
        //接続3：パスワード取得
        case (int)Phase.CONNECT3:
            if (IsInitPhase())
            {
                m_ParentScene.SetActiveConnecting(true);

                bool isNeedUpdatePassword = false;

                // uuid、かつパスワードが設定されていなかったら
                if (PlayerPrefs.GetString("uuid", string.Empty) == string.Empty &&
                    !ExternalDataHolder.ContainsKey("uuid_password"))
                {
                    isNeedUpdatePassword = true;
                }

                // With a stored uuid or an existing uuid_password, no request is sent. The break
                // leaves the switch and the phase goes straight to GO_NEXT, with the connecting
                // indicator still on.
                if (isNeedUpdatePassword == false)
                {
                    SetPhase((int)Phase.GO_NEXT);
                    break;
                }

                new ConnectGetPassword(m_ParentScene, (connect, response) =>
                {
                    m_ParentScene.SetActiveConnecting(false);

                    if (response.result)
                    {
                        // The indicator stays on through the hand-off to the next state.
                        m_ParentScene.SetActiveConnecting(true);
                        SetPhase((int)Phase.GO_NEXT);
                    }
                    else if (ResponseData.IsMaintenanceError(response.error_code))
                    {
                        // メンテナンスエラー
                        SetPhase((int)Phase.MAINTENANCE);
                    }
                    else
                    {
                        SetPhase((int)Phase.CONNECT_ERROR);
                        m_ParentScene.GetMenuMessageDialog().PlaySE();
                        m_ParentScene.MessageDialogUseBG();
                        m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (isYes) =>
                        {
                            SetPhase((int)Phase.CONNECT3);
                        }, 0);
                    }
                });
            }
            break;
        //メンテナンス処理
        case (int)Phase.MAINTENANCE:
            if (IsInitPhase())
            {
                // The web view is placed on the Top layer and moved to z -65 once, at creation.
                if (m_Webview == null)
                {
                    m_Webview = MenuWebViewWindow.CreateObject(m_Root, null, MenuWebViewWindow.TYPE.FULLMENU);
                    MenuSceneBase.SetLayer(m_Webview.gameObject,LayerMask.NameToLayer("Top"), true);
                    m_Webview.transform.localPosition = new Vector3(0, 0, -65.0f);
                }

                // A local-clock timestamp, escaped for use in a query string, is appended to the
                // maintenance page URL, so the URL changes from one open to the next.
                m_Webview.SetUrl(ConnectDefine.GetURL() + "maintenance/index.html?timestamp=" + Uri.EscapeDataString(GameTimer.GetNowTimeLocal().ToString()));
                m_Webview.Open();
            }
            else
            {
                // After the user closes the view, the title fades in again. m_IsMaintenance is
                // already false by then, so FADE_IN continues to MAIN.
                if (m_Webview.IsClose())
                {
                    SetPhase((int)Phase.FADE_IN);
                }
            }
            break;
        //遷移
        case (int)Phase.GO_NEXT:
            // The phase is set to NONE first, so the hand-off runs only once.
            SetPhase((int)Phase.NONE);
            ReqChangeState(m_NextState);
            this.SetFinishState(true);
            break;
        }
    }

    /**
    @brief  出力
    */
    public override void StateOut()
    {
        // ModelChange uses a plain 0.3 fade, while the start path uses the animated fade. In both
        // cases FADE_OUT waits on IsFade before moving on.
        if (m_NextState == MenuSceneMain.MenuState.ModelChange)
        {
            //簡単なフェードアウト
            FadeControl.Instance.FadeOut(0.3f);
        }
        else
        {
            FadeControl.Instance.FadeOutAnm();
        }
        SetPhase((int)Phase.FADE_OUT);
    }

    public override void Destroy()
    {
        // Destroying m_Root removes the background, logo, version text and start button that were
        // parented to it.
        UnityEngine.Object.Destroy(m_Root);
        m_Root = null;
    }
}
