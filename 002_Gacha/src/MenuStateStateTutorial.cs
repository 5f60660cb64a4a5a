/*
 * Runs a state tutorial inside the menu scene, then moves on to the state held in the static
 * NextState. NextState must be set before Init, because Init picks the tutorial mode from it. Init
 * hides the return object, disables the buttons, and passes selectID on only when it resolves to a
 * user robot. Update opens the tutorial on the phase's first frame and polls it until it finishes.
 * It then marks the tutorial complete, deletes the manager instance and re-enables the buttons,
 * and the End phase requests NextState once and finishes.
 */
using UnityEngine;

internal class MenuStateStateTutorial : MenuStateBase
{
    /////////////////////////////////////////
    #region public

    public static MenuSceneMain.MenuState NextState;

    public MenuStateStateTutorial(MenuSceneMain parent) : base (parent)
    {
    }

    public override void Init()
    {
        m_ParentScene.SetReturnObjRenderEnable(false);

        m_Root = new GameObject("State_StateTutorial");

        m_PrevIsStatus = false;

        if (m_ParentScene.ContainsTakeStateParam("selectID"))
        {
            string selectId = m_ParentScene.GetTakeStateParam("selectID");

            T_user_has_robot user_has_robot = UserHasTrailKriegerManager.Get(selectId);
            if (user_has_robot != null)
            {
                m_ParentScene.SetGiveStateParam("selectID", selectId);
                m_PrevIsStatus = true;
            }
        }
        SetPhase((int)Phase.StateTutorial);

        m_TutorialMode = StateTutorialManager.GetTutorialState(NextState);
        m_ParentScene.MenuFadeIn(0.2f);
        SetButtonEnable(false);
    }

    public override void Update()
    {
        int nowPhase = GetPhase();
        switch (nowPhase)
        {
        case (int)Phase.StateTutorial:
            if (IsInitPhase())
            {
                StateTutorialManager.Instance.Open(m_TutorialMode);
            }

            if (StateTutorialManager.Instance.IsFinish())
            {
                StateTutorialManager.SetComplete(m_TutorialMode);
                StateTutorialManager.DeleteInstance();

                SetPhase((int)Phase.End);
                SetButtonEnable(true);
            }
            break;
        case (int)Phase.End:
            // None means no state change is requested, but the state still finishes. The phase
            // then moves to None, which falls to the default branch, so this block runs once.
            if (NextState != MenuSceneMain.MenuState.None)
            {
                ReqChangeState(NextState);
            }
            this.SetFinishState(true);
            SetPhase((int)Phase.None);
            break;
        default:
            break;
        }
    }

    public override void StateOut()
    {
    }

    public override void Destroy()
    {
        Object.Destroy(m_Root);
        m_Root = null;
    }
    #endregion
    /////////////////////////////////////////
    #region private

    public void SetButtonEnable(bool flg)
    {
        CircleMenu.Instance.SetEnable(flg);
        m_ParentScene.SetButtonEnable(flg);
    }

    enum Phase : int
    {
        StateTutorial = 0,
        End,
        None
    }

    GameObject m_Root;
    bool m_PrevIsStatus;

    private StateTutorialManager.State m_TutorialMode;

    #endregion
    /////////////////////////////////////////
}
