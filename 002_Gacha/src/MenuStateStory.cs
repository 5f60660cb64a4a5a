/**
 * @brief
           ストーリーを再生する
 */
using UnityEngine;

public class MenuStateStory : MenuStateBase
{
    /// <summary>
    /// The normal order is LOAD, IN, WAIT, then OUT through StateOut. RELOAD rebuilds the viewer
    /// after a load error and goes back to LOAD. END has no case, so Update does nothing while it
    /// is set.
    /// </summary>
    private enum PHASE
    {
        LOAD = 0,   //読み込み
        IN  = 1,    //再生
        OUT = 2,    //状態遷移
        WAIT = 3,   //ストーリー終了
        RELOAD = 4, //リロード
        END = 99,
    }
    private enum SUB_PHASE
    {
        TOUCH_START = 0,
        TOUCH_MOVE = 1,
        TOUCH_END = 2,
    }

    private GameObject m_Root = null;
    private int m_StoryId;
    private GameObject m_StoryObj;
    private StoryViewer m_StoryViewer;

    public MenuStateStory(MenuSceneMain parent) : base(parent)
    {
    }

    ~MenuStateStory()
    {
    }

    /**
     @brief  初期化
     */
    public override void Init()
    {
        // Everything this state creates hangs under m_Root, so Destroy can remove it all in one
        // call.
        m_Root = new GameObject("State_Story");
        m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);

        //表示ステータス設定
        StatusMenu statusmenu = SingletonMonoBehaviour<StatusMenu>.Instance;
        // The status bar and circle menu are closed and deactivated while the story plays.
        statusmenu.SetUpdateVisible(StatusMenu.VIEW.CLOSE_DONE);
        statusmenu.SetTitleID(StatusMenu.TITLE_ID.BLANK);

        m_ParentScene.SetReturnObjRenderEnable(false);
        CircleMenu.Instance.SetVisible(false);
        CircleMenu.Instance.ChangeActive(CircleMenu.Active.NON_ACTIVE, false);

        //ストーリーID
        m_StoryId = -1;
        // A value of -1 means no story was passed in. A PlayStoryId parameter from the previous
        // state wins; otherwise the static StoryViewer.PlayStoryId is used. For example, with no
        // parameter m_StoryId stays -1 and then takes StoryViewer.PlayStoryId.
        if (m_ParentScene.ContainsTakeStateParam("PlayStoryId"))
        {
            m_StoryId = m_ParentScene.GetTakeIntStateParam("PlayStoryId");
        }
        if (m_StoryId == -1)
        {
            m_StoryId = StoryViewer.PlayStoryId;
        }
        // The loading indicator stays on until LOAD sees the viewer ready without a load error,
        // including across any reloads.
        m_ParentScene.SetActiveLoading(true);

        m_StoryObj = new GameObject("_StoryObj");
        m_StoryObj.transform.parent = m_Root.transform;
        m_StoryViewer = new StoryViewer(m_Root, m_StoryId);

        // The fade is reset here so that LOAD can start a fresh fade-in animation once loading
        // succeeds.
        FadeControl.Instance.ResetFadeSsa();
    }

    /**
     @brief  更新
     */
    public override void Update()
    {
        switch ((PHASE)GetPhase())
        {
        case PHASE.LOAD:
            // Polled every frame. On a load error, the story object and viewer are dropped, and
            // RELOAD builds new ones on the next frame.
            if (m_StoryViewer.IsReady())
            {
                if (m_StoryViewer.IsLoadError())
                {
                    Object.Destroy(m_StoryObj);
                    m_StoryObj = null;
                    m_StoryViewer = null;
                    SetPhase((int)PHASE.RELOAD);
                    break;
                }
                m_ParentScene.SetActiveLoading(false);
                FadeControl.Instance.FadeInAnm();
                SetPhase((int)PHASE.IN);
            }
            break;
        case PHASE.RELOAD:
            // A new story object and viewer are built in a single frame, and LOAD then resumes
            // polling the new viewer.
            m_StoryObj = new GameObject("_StoryObj");
            m_StoryObj.transform.parent = m_Root.transform;
            m_StoryViewer = new StoryViewer(m_StoryObj, m_StoryId);

            SetPhase((int)PHASE.LOAD);
            break;
        case PHASE.IN:
            // Play starts only when the fade-in has ended and the viewer is still ready.
            if (!FadeControl.Instance.IsFade() && m_StoryViewer.IsReady())
            {
                m_StoryViewer.Play();                
                SetPhase((int)PHASE.WAIT);
            }
            break;
        case PHASE.WAIT:
            // When the story ends, the next state is chosen here. With no previous state it is
            // Home; otherwise it is the back state. The exception is a return to GachaTop during
            // the menu tutorial, which first fetches the gacha list.
            if (m_StoryViewer.IsPlayEnd())
            {
                if (m_ParentScene.GetPrevState() != MenuSceneMain.MenuState.None)
                {
                    if (m_ParentScene.GetBackState() == MenuSceneMain.MenuState.GachaTop &&
                        MenuTutorialManager.IsTutorialNow())
                    {
                        // The callback requests GachaTop and passes the tutorial-end gacha ID on.
                        // If parsing the list fails, it skips the tutorial-end gacha and goes Home
                        // instead.
                        new ConnectGachaList(m_ParentScene, true, (connect, response) =>
                        {
                            m_ParentScene.SetActiveConnecting(false);

                            if (response.result)
                            {
                                LitJson.JsonData data = response.data.ToObject();
                                if (data != null && data.GetJsonType() != LitJson.JsonType.None)
                                {
                                    if (GachaInfoManager.instance.ParseGachaList(data))
                                    {
                                        int TutorialGachaID = GachaInfoManager.instance.GetTutorialEndGachaID();
                                        m_ParentScene.SetGiveStateParam("TutorialEndGachaId", TutorialGachaID);
                                        ReqChangeState(MenuSceneMain.MenuState.GachaTop);
                                        StateOut();
                                    }
                                    else
                                    {
                                        MenuTutorialManager.Instance.SkipTutorialEndGacha();
                                        ReqChangeState(MenuSceneMain.MenuState.Home);
                                        StateOut();
                                    }
                                }

                            }
                            else
                            {
                                // On a connection error, closing the dialog sets WAIT again, so
                                // the end-of-story check runs once more.
                                m_ParentScene.GetMenuMessageDialog().PlaySE();
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok,
                                (isYes) =>
                                {
                                    SetPhase((int)PHASE.WAIT);
                                }, 0);
                            }

                        });
                        // END is set right after sending the request, so WAIT does not fire the
                        // request again while the connection is pending.
                        SetPhase((int)PHASE.END);
                        break;
                    }
                    else
                    {
                        ReqChangeState(m_ParentScene.GetBackState());
                    }
                }
                else
                {
                    ReqChangeState(MenuSceneMain.MenuState.Home);
                }
                StateOut();
            }
            else if (CircleMenu.Instance.IsActive())
            {
                m_StoryViewer.Pause();
            }
            else
            {
                m_StoryViewer.Play();
            }
            break;
        case PHASE.OUT:
            // The state finishes only after the fade-out started in StateOut has completed.
            if (!FadeControl.Instance.IsFade())
            {
                this.SetFinishState(true);
                SetPhase((int)PHASE.END);
            }
            break;
        }
    }

    /**
     @brief  出力
     */
    public override void StateOut()
    {
        //BGMのフェードアウト
        SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(0f, 0.5f);
        
        // The BGM and the screen fade out together, and OUT then finishes the state once the fade
        // ends.
        FadeControl.Instance.FadeOutAnm();

        SetPhase((int)PHASE.OUT);
    }

    public override void Destroy()
    {
        // Destroying m_Root also removes m_StoryObj, which was parented to it.
        Object.Destroy(m_Root);
        m_Root = null;
    }
}
