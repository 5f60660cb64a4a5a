/*
 * Runs the gacha reveal screen as one menu state. MenuStateGacha steps through phases from Update:
 * load, wait for a steady frame rate, fade in, run the reveal, choose the next menu state, then
 * fade out. Gacha.ShowWork does the loading and the reveal itself; it is polled each frame, first
 * through IsLoaded and then through Update(skip), which returns true once the reveal has ended. A
 * skip press is stored in a flag and passed to ShowWork.Update on the next WAIT frame. After the
 * reveal, GetEndType and the tutorial parameters decide which menu state is requested next.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuStateGacha : MenuStateBase
{
    /// <summary>
    /// Update has no case for LOAD_ERROR or END, so the state does nothing in those phases.
    /// LOAD_ERROR is left only when the retry dialog's callback calls StateOut.
    /// </summary>
    private enum PHASE
    {
        LOAD = 0,
        LOAD_ERROR,
        LOAD_WAIT,
        IN,
        OUT,
        WAIT,
        DECIDE,
        END = 99
    }

    public enum TYPE
    {
        NORMAL = 0,
        EVENT,
        SERIES,
    }

    const string COL_SKIP = "col_gacha_anim_skip";

    /// <summary>
    /// Frame time limit for LOAD_WAIT. A frame shorter than this counts as fast; 0.03 s is about 33
    /// fps.
    /// </summary>
    const float SAFE_DELTATIME = 0.03f;
    /// <summary>
    /// LOAD_WAIT ends after more than this many fast frames in a row, or after LOAD_WAIT_FRAME
    /// frames in total, whichever comes first.
    /// </summary>
    const int SAFE_FRAME = 10;
    const int LOAD_WAIT_FRAME = 60;

    public const int FADEOUT_FRAME = 1;
    public const float FADE_SEC = 0.15f;

    GameObject m_Root;

    Gacha.ShowWork m_ShowWork;

    /// <summary>
    /// m_Frame counts fast frames in a row in LOAD_WAIT, and m_LoadFrame counts every frame in that
    /// phase, so a slow device still leaves the phase.
    /// </summary>
    int m_Frame;
    int m_LoadFrame;
    public MenuDialogBtn m_SkipBtn;
    bool m_PressSkip;

    /// <summary>
    /// The circle menu is hidden and disabled here, at construction. It is shown and enabled again
    /// only when the OUT phase ends.
    /// </summary>
    public MenuStateGacha(MenuSceneMain parent)
        : base(parent)
    {
        CircleMenu.Instance.SetVisible(false);
        CircleMenu.Instance.SetEnable(false);
    }

    ~MenuStateGacha()
    {
    }

    /// <summary>
    /// InitSprite creates the ShowWork under m_Root, so m_Root must exist before it is called. Both
    /// frame counters start at zero for LOAD_WAIT.
    /// </summary>
    public override void Init()
    {
        m_Root = new GameObject("State_Gacha");
        m_Root.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);
        m_ParentScene.SetReturnObjRenderEnable(false);
        InitSprite();
        m_ParentScene.SetRenderEnableBG(false);

        m_Frame = 0;
        m_LoadFrame = 0;
    }

    public override void Update()
    {
        switch ((PHASE)GetPhase())
        {
            case PHASE.LOAD:

                // Here ShowWork.IsLoaded is polled once per frame. Each call can create at most
                // one card, so the load takes several frames, and a card resource error is seen
                // here on a later frame.
                if (m_ShowWork.IsResourceError())
                {
                    // The dialog callback ignores its argument. It requests a new Gacha state and
                    // moves this state to OUT, so the next run reloads everything.
                    m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_resource_error"), MenuMessageDialog.Type.Retry,  (bool isYes) =>
                        {
						// リトライなら解放してもう1回
						ReqChangeState(MenuSceneMain.MenuState.Gacha);
						StateOut();
                        }, 0);

                    SetPhase((int)PHASE.LOAD_ERROR);
                }
                else
                {
                    if (m_ShowWork.IsLoaded())
                    {
                        SetPhase((int)PHASE.LOAD_WAIT);
                    }
                }

                break;

            case PHASE.LOAD_WAIT:
                // Worked case: if every frame takes 0.05 s, m_Frame stays at 0 and the phase ends
                // when m_LoadFrame reaches 61. If frames take 0.016 s, it ends when m_Frame
                // reaches 11.
                m_LoadFrame++;
                if (Time.deltaTime < SAFE_DELTATIME)
                {
                    m_Frame++;
                }
                else
                {
                    m_Frame = 0;
                }

                //フレームレートの関係で60fpsに達しないときは、何も動かないように待つ
                if (m_Frame > SAFE_FRAME || m_LoadFrame > LOAD_WAIT_FRAME)
                {
                    m_Frame = 0;
                    m_ParentScene.SetActiveLoading(false);
                    // The loading indicator is hidden and the menu fade-in starts in the same
                    // frame, and then IN waits StateChangeSec before the reveal runs.
                    m_ParentScene.MenuFadeIn(0.2f, 0.0f);
                    SetPhase((int)PHASE.IN);
                }

                break;

            case PHASE.IN:
                if (GetPhaseSec() > StateChangeSec)
                {
                    SetPhase((int)PHASE.WAIT);
                }
                break;


            case PHASE.WAIT:
                // ShowWork.Update returns true only when its END state is reached. m_PressSkip is
                // cleared after every call, so one skip press is used on one frame only.
                if (null != m_ShowWork && m_ShowWork.Update(m_PressSkip) == true)
                {
                    SetPhase((int)PHASE.DECIDE);
                }

                m_PressSkip = false;
                break;
            case PHASE.DECIDE:

				//チュートリアルならホームに戻る(ガチャメニューの時はTutorialEndGacha)
				if( m_ParentScene.ContainsTakeStateParam("Tutorial") &&  m_ParentScene.GetTakeStateParam("Tutorial") == "true"
				 ||m_ParentScene.ContainsTakeStateParam("TutorialEndGacha") &&  m_ParentScene.GetTakeStateParam("TutorialEndGacha") == "true")
				{
					m_ParentScene.SetGiveStateParam("Tutorial", "true" );
					ReqChangeState(MenuSceneMain.MenuState.Home ) ;
				}
				else
				{
					//もう1回 or Closeしたらトップに戻る
					switch(m_ShowWork.GetEndType())
					{
					case Gacha.END_TYPE.SHOP:
						ReqChangeState(MenuSceneMain.MenuState.Shop ) ;
						break ;
					
					case Gacha.END_TYPE.ONE_MORE:
						ReqChangeState(MenuSceneMain.MenuState.Gacha ) ;
						break ;

					case Gacha.END_TYPE.CLOSE:
						// A gacha that has a detail page reopens that page by setting its id on
						// MenuStateGachaSubPage before the change is requested. Other gachas go
						// back to GachaTop.
						GachaInfoManager.Info gachaInfo = GachaInfoManager.instance.GetCurrentInfo();
						if (gachaInfo.is_detail)
						{
							MenuStateGachaSubPage.m_ViewGachaID = gachaInfo.id;
							ReqChangeState(MenuSceneMain.MenuState.GachaSubPage);
						}
						else
						{
							ReqChangeState(MenuSceneMain.MenuState.GachaTop );
						}
						break ;

					case Gacha.END_TYPE.GET_LIST:
						ReqChangeState(MenuSceneMain.MenuState.GachaList ) ;
						break ;

					case Gacha.END_TYPE.GO_TOP:
						ReqChangeState(MenuSceneMain.MenuState.GachaTop ) ;
						break ;
					}

				}

                // Every branch of DECIDE ends in OUT, so DECIDE runs for a single frame.
                StateOut();

                break;

            case PHASE.OUT:
                // Undoes what the constructor and Init hid, and then marks the state finished so
                // the parent scene can change to the requested state.
                if (GetPhaseSec() > StateChangeSec)
                {
                    CircleMenu.Instance.SetEnable(true);
                    CircleMenu.Instance.SetVisible(true);
                    m_ParentScene.SetRenderEnableBG(true);

                    SetFinishState(true);
                    SetPhase((int)PHASE.END);
                }

                break;
        }
    }

    public override void StateOut()
    {
        SetPhase((int)PHASE.OUT);
    }

    /// <summary>
    /// Destroying m_Root also destroys the ShowWork root and the skip button objects, because they
    /// were parented under it.
    /// </summary>
    public override void Destroy()
    {
        Object.Destroy(m_Root);
        m_Root = null;
    }

    /// <summary>
    /// The prize list is copied to the show list first, so every later rarity and prize lookup
    /// reads the show copy, starting at index 0. The run is continuous when more than one prize is
    /// shown.
    /// </summary>
    void InitSprite()
    {
        GachaInfoManager.instance.CopyPrizeToShowPrize();
        GachaInfoManager.instance.SetCurrentShowPrizeIndex(0);

		int     startRarity;

		startRarity = GachaInfoManager.instance.GetShowCurrentPrizeRarity();

        m_ShowWork = new Gacha.ShowWork(m_ParentScene, this, m_Root, startRarity, (GachaInfoManager.instance.ShowPrizeLength() > 1 ? true : false));
        m_ShowWork.StartLoad();

		/////////////////////
		// ボタン
		bool IsSkipButton = !(m_ParentScene.ContainsTakeStateParam("Tutorial") &&  m_ParentScene.GetTakeStateParam("Tutorial") == "true");

		if( IsSkipButton )
		{
	        m_SkipBtn = new MenuDialogBtn("Btn_Skip", m_Root, true, true);
	        m_SkipBtn.SetPosition(new Vector3(220.0f, 516.0f, -40.0f));
	        m_SkipBtn.SetText("スキップ");

	        // Presses outside WAIT are dropped, so a skip cannot reach ShowWork while it is
	        // loading or fading in.
	        m_SkipBtn.SetDecideCallbackFunc(delegate(MenuSpriteBase sprite, TouchScreen.TouchState state)
	        {
	            if (GetPhase() != (int)PHASE.WAIT)
	                return;

	            m_PressSkip = true;

	        });

	        // The button starts hidden. ShowWork shows it in NEXT_CARD_GET and hides it again when
	        // a skip is taken.
	        m_SkipBtn.SetVisible(false);
        }
		else
		{
  	      m_SkipBtn = null;
		}
    }

    /// <summary>
    /// The new sound object is parented under obj, so it is removed when obj is destroyed.
    /// </summary>
    public static GameObject CreateSE(Sound.SE seID, GameObject obj)
    {
        GameObject objSE = SoundPlayer.InstantinateSoundObject(seID);
        objSE.transform.parent = obj.transform;
        return objSE;
    }
}

namespace Gacha
{
    /// <summary>
    /// Loads and plays the reveal for the prize list held by GachaInfoManager. During loading it
    /// creates one CardProduction per prize, and during the reveal it plays the start-up show and
    /// then a normal or rare show per card. In a continuous run, a small icon of each card already
    /// shown is left along the top row.
    /// </summary>
    public class ShowWork
    {
        enum STATE
        {
            START_UP,
            START_UP_WAIT,
            NORMAL_CARD_GET,
            NORMAL_CARD_GET_WAIT,
            RARE_CARD_GET,
            RARE_CARD_GET_WAIT,
            CARD_GET_CONTINUOUS,
            FADE_OUT,
            FADE_OUT_END,
            NEXT_CARD_GET,
            WAIT,
            END
        }

        GameObject m_Root;
        MenuSceneMain m_ParentScene;
        MenuStateGacha m_ParentState;
        ShowResources m_ShowRes;

        CardProduction[] m_Card;

        StartUpShow m_StartUpShow;
        NormalCardGetShow m_NormalCardGetShow;
        RareCardGetShow m_RareCardGetShow;

        STATE m_State;

        protected bool m_IsContinuous;
        protected bool m_IsResourceError;
        protected int m_StartRarity;
        /// <summary>
        /// Holds the card being created while loading and the card being shown during the reveal.
        /// IsLoaded sets it back to 0 between the two, and its final value decides GetEndType.
        /// </summary>
        protected int m_PrizeIndex;
        /// <summary>
        /// A value from 0 to 99 that the start-up show and the normal show receive, and that
        /// NEXT_CARD_GET uses to choose the rare show. It is rolled again for each following card.
        /// </summary>
        protected int m_Rand;

        /// <summary>
        /// Parent of the icons of cards already shown, so FADE_OUT_END can remove them all with one
        /// Destroy.
        /// </summary>
        GameObject m_PrizeObjRoot;

        public ShowWork(MenuSceneMain scene, MenuStateGacha state, GameObject root, int rarity, bool continuous)
        {
            m_ParentScene = scene;
            m_ParentState = state;
            m_Root = new GameObject("ShowWork");
            m_Root.transform.parent = root.transform;
            m_Root.transform.localPosition = new Vector3(-319.0f, 568.0f, 0.0f);

            m_PrizeObjRoot = new GameObject("PrizeObjRoot");
            m_PrizeObjRoot.transform.parent = m_Root.transform;
            m_PrizeObjRoot.transform.localPosition = Vector3.zero;

            m_PrizeIndex = 0;
            m_StartRarity = rarity;
            m_IsContinuous = continuous;
            m_IsResourceError = false;
            m_State = STATE.START_UP;
            // Random.Range with int bounds excludes the upper bound, so the value is 0 to 99.
            m_Rand = Random.Range(0, 100);

            m_StartUpShow = null;
            m_NormalCardGetShow = null;
            m_RareCardGetShow = null;
        }

        /// <summary>
        /// The loading indicator turned on here is turned off by MenuStateGacha when it leaves
        /// LOAD_WAIT.
        /// </summary>
        public void StartLoad()
        {
            m_ShowRes = new ShowResources(m_ParentScene, m_Root, m_StartRarity, m_IsContinuous);
            m_ParentScene.SetActiveLoading(true);
        }

        public bool IsLoaded()
        {
            if (m_ShowRes.IsLoaded() == false)
                return false;

            // The array is sized once, from the show list length, on the first call after
            // ShowResources has loaded.
            if (null == m_Card)
                m_Card = new CardProduction[GachaInfoManager.instance.ShowPrizeLength()];

            // Checks only the cards created so far, stopping at the first empty slot. A new card
            // is created below only after every earlier card has loaded.
            for (int ii = 0; ii < GachaInfoManager.instance.ShowPrizeLength(); ii++)
            {
                if (null == m_Card[ii])
                    break;

                if (m_Card[ii].IsResourceError())
                {
                    m_IsResourceError = true;
                    return false;
                }

                if (m_Card[ii].IsLoaded() == false)
                    return false;
            }

            if (m_PrizeIndex < GachaInfoManager.instance.ShowPrizeLength())
            {
                GachaInfoManager.instance.SetCurrentShowPrizeIndex(m_PrizeIndex);

                Vector2 NullPos = new Vector2(0, 0);
                // The card's screen position is the "null_card" point of the rarity animation for
                // this prize's rarity, moved by the ShowWork root's offset.
                m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, int.Parse(RobotTable.Get(GachaInfoManager.instance.GetCurrentShowPrize().id).rarity), 0).GetNullPos("null_card", ref NullPos.x, ref NullPos.y);
                NullPos += (Vector2)m_Root.transform.localPosition;
                m_Card[m_PrizeIndex] = new CardProduction(m_Root, m_ParentScene, NullPos);
                m_PrizeIndex++;

                // Worked case: with 10 prizes, the calls that create cards 0 to 9 return false,
                // and the earliest true is the next call after card 9 has loaded.
                return false;
            }
            else
            {
                // The show index and m_PrizeIndex are reset here so that the reveal starts at the
                // first prize.
                GachaInfoManager.instance.SetCurrentShowPrizeIndex(0);
                m_PrizeIndex = 0;
                return true;
            }
        }

        public bool IsResourceError()
        {
            return m_IsResourceError;
        }

        public bool Update(bool skip)
        {
            // A skip is ignored once the final fade has started or the reveal has ended. This test
            // checks PrizeLength, the prize list, and not the show list.
            if (true == skip && m_State != STATE.FADE_OUT_END && m_State != STATE.END)
            {
                if (m_ParentState.m_SkipBtn != null)
                {
                    m_ParentState.m_SkipBtn.SetVisible(false);
                }
                if (GachaInfoManager.instance.PrizeLength() > 1)	//10連は飛ばす(最後以外)
                {
                    // For multiple prizes, the reveal jumps to the end: the index is set to the
                    // last prize, so GetEndType later returns GET_LIST, and the black fade leads
                    // to FADE_OUT_END.
                    m_PrizeIndex = GachaInfoManager.instance.PrizeLength() - 1;
                    FadeControl.Instance.SetFadeColor(Color.black, false);
                    FadeControl.Instance.FadeOut(MenuStateGacha.FADE_SEC);
                    m_State = STATE.FADE_OUT_END;
                }
                else
                {
                    // For a single prize, the current show is asked to jump to its detail view,
                    // and the state machine keeps running.
                    if (m_NormalCardGetShow != null)
                    {
                        m_NormalCardGetShow.SetStateDetail();
                    }
                    if (m_RareCardGetShow != null)
                    {
                        m_RareCardGetShow.SetStateDetail();
                    }
                }
                return false;
            }

            switch (m_State)
            {
                case STATE.START_UP:
                    if (m_StartUpShow == null)
                    {
                        // The show is built for the first prize's rarity, which is taken when the
                        // state is created.
                        m_StartUpShow = new StartUpShow(m_ShowRes, m_StartRarity, m_Rand);
                        m_State = STATE.START_UP_WAIT;
                    }
                    break;
                case STATE.START_UP_WAIT:
                    if (m_StartUpShow != null && m_StartUpShow.Update() == true)
                    {
                        m_StartUpShow = null;
                        // Goes to NEXT_CARD_GET, not to a card state, so the first card is chosen
                        // by rarity and the random roll in the same way as every later card.
                        m_State = STATE.NEXT_CARD_GET;
                    }
                    break;

                case STATE.NORMAL_CARD_GET:
                    if (m_NormalCardGetShow == null)
                    {
						bool IsGachaDetail = !(m_ParentScene.ContainsTakeStateParam("Tutorial") &&  m_ParentScene.GetTakeStateParam("Tutorial") == "true");
						bool IsGetAnim     =  !(0 == m_PrizeIndex); //0番目は表示ない
						m_NormalCardGetShow = new NormalCardGetShow(m_ShowRes, m_StartRarity, m_Card[m_PrizeIndex], m_IsContinuous, m_Rand, IsGachaDetail , IsGetAnim);
                        m_State = STATE.NORMAL_CARD_GET_WAIT;
                    }
                    break;
                case STATE.NORMAL_CARD_GET_WAIT:
                    if (m_NormalCardGetShow != null && m_NormalCardGetShow.Update() == true)
                    {
                        // In a continuous run, the finished show is kept on screen through the
                        // fade and destroyed in FADE_OUT or FADE_OUT_END.
                        if (m_IsContinuous)
                        {
                            m_State = STATE.CARD_GET_CONTINUOUS;
                        }
                        else
                        {
                            m_NormalCardGetShow.Destroy();
                            m_NormalCardGetShow = null;
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.RARE_CARD_GET:
                    if (m_RareCardGetShow == null)
                    {
						bool IsGachaDetail = !(m_ParentScene.ContainsTakeStateParam("Tutorial") &&  m_ParentScene.GetTakeStateParam("Tutorial") == "true");
						bool IsGetAnim     =  !(0 == m_PrizeIndex); //0番目は表示ない
                        m_RareCardGetShow = new RareCardGetShow(m_ShowRes, m_StartRarity, m_Card[m_PrizeIndex], m_IsContinuous , IsGachaDetail , IsGetAnim);
                        m_State = STATE.RARE_CARD_GET_WAIT;
                    }
                    break;
                case STATE.RARE_CARD_GET_WAIT:
                    if (m_RareCardGetShow != null && m_RareCardGetShow.Update() == true)
                    {
                        if (m_IsContinuous)
                        {
                            m_State = STATE.CARD_GET_CONTINUOUS;
                        }
                        else
                        {
                            m_RareCardGetShow.Destroy();
                            m_RareCardGetShow = null;
                            m_State = STATE.END;
                        }
                    }
                    break;

                case STATE.CARD_GET_CONTINUOUS:
                    // A white fade leads to the next card. After the last card, a black fade ends
                    // the reveal. Example: with 10 prizes, index 8 fades to white and index 9
                    // fades to black.
                    if (m_PrizeIndex + 1 < GachaInfoManager.instance.ShowPrizeLength())
                    {
                        FadeControl.Instance.SetFadeColor(Color.white, false);
                        FadeControl.Instance.FadeOut(MenuStateGacha.FADE_SEC);
                        m_State = STATE.FADE_OUT;
                    }
                    else
                    {
                        FadeControl.Instance.SetFadeColor(Color.black, false);
                        FadeControl.Instance.FadeOut(MenuStateGacha.FADE_SEC);
                        m_State = STATE.FADE_OUT_END;
                    }

                    break;
                case STATE.FADE_OUT:
                    // Waits until the fade ends before it destroys the old show, so the swap
                    // cannot be seen.
                    if (FadeControl.Instance.IsFade() == false)
                    {
                        if (m_NormalCardGetShow != null)
                        {
                            m_NormalCardGetShow.Destroy();
                            m_NormalCardGetShow = null;
                        }

                        if (m_RareCardGetShow != null)
                        {
                            m_RareCardGetShow.Destroy();
                            m_RareCardGetShow = null;
                        }

                        MenuListItemManager.DrawObj obj = new MenuListItemManager.DrawObj();
                        obj.m_Root = new GameObject("PrizeIconRoot" + m_PrizeIndex);
                        obj.m_Root.transform.parent = m_PrizeObjRoot.transform;
                        obj.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
                        obj.m_Obj.transform.parent = obj.m_Root.transform;
                        // The icon is placed by index from left to right, 60 units apart. Example:
                        // index 3 gives x = -270 + 180 = -90.
                        obj.m_Obj.transform.localPosition = new Vector3(-270.0f + m_PrizeIndex * 60.0f, 430.0f, -10.0f);
                        obj.m_Obj.transform.localScale = new Vector3(0.55f, 0.55f, 1.0f);
                        obj.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();

                        // The current show prize is still the card just revealed, because
                        // NEXT_CARD_GET sets the index only after the increment below.
                        obj.SetIconTrail(GachaInfoManager.instance.GetCurrentShowPrize().id, false);

						T_raid_killer t = RaidAttackerManager.GetMainRaid(GachaInfoManager.instance.GetCurrentShowPrize().id, null);
						if (t != null)
						{
							obj.SetSpriteRaidAttacker(false, int.Parse(t.boss_category_id));
						}

                        m_ShowRes.SetEnableSprite(5, true);

                        m_PrizeIndex++;

                        m_Rand = Random.Range(0, 100);
                        m_State = STATE.NEXT_CARD_GET;
                    }
                    break;
                case STATE.NEXT_CARD_GET:
                    if (m_ParentState.m_SkipBtn != null)
                    {
                        m_ParentState.m_SkipBtn.SetVisible(true);
                    }
                    GachaInfoManager.instance.SetCurrentShowPrizeIndex(m_PrizeIndex);
                    m_StartRarity = GachaInfoManager.instance.GetShowCurrentPrizeRarity();
                    // Only rarity 6 can use the rare show, and only when the roll is 95 to 99,
                    // which is 5 of the 100 possible values.
                    if (m_StartRarity == 6 && m_Rand >= 95)
                    {
                        m_State = STATE.RARE_CARD_GET;
                    }
                    else
                    {
                        m_State = STATE.NORMAL_CARD_GET;
                    }
                    break;

                case STATE.FADE_OUT_END:
                    if (FadeControl.Instance.IsFade() == false)
                    {
                        if (m_NormalCardGetShow != null)
                        {
                            m_NormalCardGetShow.Destroy();
                            m_NormalCardGetShow = null;
                        }

                        if (m_RareCardGetShow != null)
                        {
                            m_RareCardGetShow.Destroy();
                            m_RareCardGetShow = null;
                        }

                        // The null check lets the icons be destroyed, and sprite 5 disabled, only
                        // once.
                        if (m_PrizeObjRoot != null)
                        {
                            Object.Destroy(m_PrizeObjRoot);
                            m_PrizeObjRoot = null;
                            m_ShowRes.SetEnableSprite(5, false);
                        }

                        m_State = STATE.END;
                    }
                    break;
                case STATE.END:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The order of checks matters. Any run that ends with a non-zero index gives GET_LIST. A
        /// run that ends at index 0 uses the choice made on card 0, checking one more, then shop,
        /// then go top, and CLOSE otherwise.
        /// </summary>
        public END_TYPE GetEndType()
        {
            if (m_PrizeIndex != 0)
                return END_TYPE.GET_LIST;

            if (m_Card[m_PrizeIndex] != null)
            {
                if (m_Card[m_PrizeIndex].IsOneMore())
                    return END_TYPE.ONE_MORE;

                if (m_Card[m_PrizeIndex].IsShop())
                    return END_TYPE.SHOP;

                if (m_Card[m_PrizeIndex].IsGoTop())
                    return END_TYPE.GO_TOP;

                return END_TYPE.CLOSE;
            }


            // Reached when card 0 was never created. MenuStateGacha requests no state change for
            // this value.
            return END_TYPE.NONE;
        }

        public void Destroy()
        {

        }
    }
}
