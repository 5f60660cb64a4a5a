/*
 * Runs the auto-battle menu state as a phase machine. Init picks the first network step. Each
 * frame Update hands off to UpdateMission or UpdateRaid, whose switch on Phase moves through
 * server requests, a timed sound sequence, a win or lose animation and a final menu-state change.
 * Server and dialog callbacks only call SetPhase, so the work for the new phase happens in the
 * switch on a later frame. A mission loss stores the server response under a PlayerPrefs key and
 * writes a battle save, so the CONTINUE phase can rebuild rewards and the success rate even after
 * a resume. The nested AutoBtlContinueDialog shows that prompt and reports yes or no through a
 * callback, and StateOut ends every path by moving to END.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class MenuStateAutoBattle : MenuStateBase
{
    /// <summary>
    /// PlayerPrefs key for the raw response of a lost mission auto-battle. The loss branch writes
    /// it, CONTINUE reads it to rebuild rewards and the rate, and it is deleted on a win or a
    /// confirmed retreat.
    /// </summary>
    private const string SAVEKEY_AUTOBTL_GETITEM = "autobtl_save_getitem_jsonparam";

    /// <summary>
    /// Parent of the objects this state creates. Destroy removes it, which takes the black plate,
    /// the auto icon, the outcome animation and the dialogs parented under it.
    /// </summary>
    private GameObject m_Root;
    /// <summary>
    /// Menu state requested in END. None there means Home.
    /// </summary>
    private MenuSceneMain.MenuState m_NextState;
    /// <summary>
    /// Phase entered after a successful consume-data request: CONTINUE on resume or after a
    /// continue attempt, CONNECT_RAIDCHECK when a raid boss check is needed, otherwise
    /// CONNECT_AUTOBTL.
    /// </summary>
    private MenuStateAutoBattle.Phase m_ConsumeNextPhase;
    /// <summary>
    /// Becomes true once the player accepts a continue. It is sent with the next auto-battle
    /// request and keeps stamina from being deducted a second time for the same mission.
    /// </summary>
    private bool m_IsContinue;
    /// <summary>
    /// Taken from whether battle save data exists. When true, Init sends the flow to the continue
    /// prompt right after costs are fetched.
    /// </summary>
    private bool m_IsResume;
    /// <summary>
    /// Reward items shown in the continue dialog. This same list instance is handed to
    /// AutoBtlContinueDialog.Create, so ParseItemData must fill it before the dialog is built.
    /// </summary>
    private List<ResponseItemDataParse.ItemInfo> m_GetItemList = new List<ResponseItemDataParse.ItemInfo>();
    /// <summary>
    /// Continue cost, refetched in every CONNECT_CONSUME. Its jewel amount goes with each
    /// auto-battle request and into the dialog text.
    /// </summary>
    private T_consume m_ContinueCost;
    private string m_AutoBtlWinRate;
    /// <summary>
    /// Exp and money totals filled by ParseItemData and shown in the dialog's three summary rows.
    /// </summary>
    private MenuStateResult.ResultInfo m_GetParamInfo;

    // 継続ダイアログ
    private AutoBtlContinueDialog m_ContinueDialog;
    
    // 演出
    private MenuSprite m_Anm;
    /// <summary>
    /// Opaque black plate, 1236 by 1236, created in Init under m_Root.
    /// </summary>
    private ColorPlate m_BackBase;
    /// <summary>
    /// Seconds spent in the current UpdateSEPlayer step. It goes back to zero at every step change.
    /// </summary>
    private float m_SETimer;
    /// <summary>
    /// Step index 0 to 11 of UpdateSEPlayer. It is reset only when CONNECT_AUTOBTL sets up, so the
    /// sequence keeps advancing through the connect phase and into the wait phase.
    /// </summary>
    private int m_SEState;

    /// <summary>
    /// Auto icon built by Load and left inactive.
    /// </summary>
    private GameObject m_AutoBtlIcon;

    /// <summary>
    /// Ends the outcome animation or the raid encounter animation. UpdateAnimSkip, the encounter's
    /// skip button and the encounter's own finish all set it. CreateAnm and RAID_ENCOUNT_SETUP
    /// clear it.
    /// </summary>
    private bool m_SkipFlg;
    /// <summary>
    /// Set when a touch ends during UpdateSEPlayer. The wait phases clear it on entry, so taps made
    /// while still connecting don't cut the sound sequence short.
    /// </summary>
    private bool m_SESkipFlg;
    

    /// <summary>
    /// Boss encounter animation. It lives only between RAID_ENCOUNT_SETUP and the end of
    /// RAID_ENCOUNT, then is destroyed and nulled.
    /// </summary>
    private RaidInfomation.RaidEncountAnim m_EncountAnim;

    private MenuDialogBtn m_SkipBtn;
    /// <summary>
    /// Boss encounter dialog. It is built once and reused whenever RAID_DIALOG_SETUP runs again.
    /// </summary>
    private RaidInfomation.EncountDialog m_EncountDialog;

    /// <summary>
    /// ERROR has no case in either switch. The machine idles there while a message dialog is shown,
    /// and that dialog's callback picks the next phase.
    /// </summary>
    private enum Phase
    {
        CONNECT_CONSUME = 0,
        CONNECT_AUTOBTL,
        ATK_WAIT_WIN,
        ATK_WAIT_LOSE,
        ANM_SUCCESS,
        ANM_FAILED,
        ERROR,
        WAIT_FADE_TO_CONTINUE,
        WAIT_FADE_TO_RESULT,
        CONTINUE,
        LOSE_CONFIRM,
        LOSE_TIPS,
        GO_SHOP,
        GO_RESULT,
        CONNECT_RAIDCHECK,
        RAID_ENCOUNT_SETUP,
        RAID_ENCOUNT,
        RAID_DIALOG_SETUP,
        RAID_DIALOG,
        END
    }

    public MenuStateAutoBattle( MenuSceneMain parent)
        : base( parent)
    {
    }

    ~MenuStateAutoBattle()
    {
    }


    // ============================================================================
    //!	フェーズ取得
    // ============================================================================
    private Phase GetPhase()
    {
        // The base class keeps the phase as an int, so this cast and the one in SetPhase both
        // depend on the enum values being the ones stored.
        return (Phase)base.GetPhase();
    }

    // ============================================================================
    //!	フェーズ設定
    // ============================================================================
    private void SetPhase(Phase phase)
    {
        base.SetPhase((int)phase);
    }

    // ============================================================================
    //!	初期化処理
    // ============================================================================
    public override void Init()
    {
        // Reset so that END falls back to Home unless a later phase picks a target.
        m_NextState = MenuSceneMain.MenuState.None;

        // A battle save exists after a mission loss (BattleSave.Save in CONNECT_AUTOBTL). It is
        // deleted on a win or a confirmed retreat, so its presence means an unfinished lost
        // battle.
        m_IsResume = BattleSave.IsEnableBattleSaveData();

        // 自分以外のボタン等は触らせない
        m_Root = new GameObject("State_AutoBattle");
        m_Root.transform.localPosition = new Vector3(0, 0, 0);

        // コンティニューフラグ
        m_IsContinue = false;

        // SEスキップフラグ
        m_SESkipFlg = false;

        // Load parents its icon under m_Root, so it must run after m_Root is created above.
        Load();

        // ミッションに必要コスト自体は前の画面で取得済なのでメニューステート
        // 開始時は必ず接続を挟む
        SetPhase(Phase.CONNECT_CONSUME);

        // Every start goes through CONNECT_CONSUME first. Only the phase after it differs.
        if (m_IsResume == true)
        {
            m_ConsumeNextPhase = Phase.CONTINUE;
        }
        else
        {
            // A raid boss check is wanted only when no boss data is held yet and a raid is open.
            bool isRaidBossAtk = false;
            if (RaidStatusManager.GetBossData() == null)
            {
                // レイドボス討伐開始時
                if (RaidStatusManager.IsRaidOpen() == true)
                {
                    isRaidBossAtk = true;
                }
            }
            // RAID and PVP battles never take the boss check, whatever the raid status. For RAID
            // the choice doesn't matter anyway, because UpdateRaid skips straight from
            // CONNECT_CONSUME to CONNECT_AUTOBTL.
            if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
            {
                isRaidBossAtk = false;   // レイドは通常耐久戦の為こちらはない
            }
            // PvP
            if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP)
            {
                isRaidBossAtk = false;   // PvPは通常分岐の為こちらはない
            }
            if (isRaidBossAtk == true)
            {
                m_ConsumeNextPhase = Phase.CONNECT_RAIDCHECK;
            }
            else
            {
                m_ConsumeNextPhase = Phase.CONNECT_AUTOBTL;
            }
        }

        // Zero durations make the fade-in immediate, so the black plate below is the first thing
        // shown.
        m_ParentScene.MenuFadeIn(0.0f, 0.0f);

        // バトル開始演出
        Rect rect = new Rect(0, 0, 1236, 1236);
        // Full-size black backdrop under m_Root, placed at z -200.
        m_BackBase = ColorPlate.Create(m_Root, "ColorPlate");
        m_BackBase.SetPosition(new Vector3(rect.x, rect.y, -200.0f));
        m_BackBase.SetSize(rect.width, rect.height);
        m_BackBase.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
        m_BackBase.SetVisible(true);

        // BGMパラメータを変更
        SoundPlayer.StopBGM();
        // メニューのボタンを出さない
        CircleMenu.Instance.SetVisible(false);
        
    }

    // ============================================================================
    //!	ローディング
    // ============================================================================
    private void Load()
    {
        // 戻るボタン無効
        m_ParentScene.SetReturnObjRenderEnable(false);

        // 倍速表示アイコン
        MenuSprite ms = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
        // Parented under m_Root so Destroy removes it together with the rest of the state.
        ms.transform.parent = m_Root.transform;
        ms.transform.localPosition = new Vector3(0, 0, -980.0f);
        ms.ChangeAnime("ssa/Fade/assets/ANM_AUTO_loop_ssa");
        m_AutoBtlIcon = ms.gameObject;
        // Moved to the Top layer like every other object this state draws.
        UtilityFunc.SetLayerRecursively(m_AutoBtlIcon, LayerMask.NameToLayer("Top"));
        m_AutoBtlIcon.SetActive(false);
    }

    // ============================================================================
    //!	
    // ============================================================================
    private void SetAutoBtlIconPlaying(bool flg)
    {
    }

    // ============================================================================
    //!	戻るボタンの動作
    // ============================================================================
    public override void ProcReturnBtn()
    {
    }

    // ============================================================================
    //!	更新処理
    // ============================================================================
    public override void Update()
    {
        // The two update paths share one Phase enum, but RAID uses its own network request, has no
        // continue flow and ends on Raid_Result.
        if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
        {
            UpdateRaid();
        }
        else
        {
            UpdateMission();
        }
    }

    private void UpdateMission()
    {
        // Every callback below only changes the phase, and the switch acts on the new phase the
        // next time this method runs.
        switch (GetPhase())
        {
            // Refetches costs so the continue price shown and sent is current. It also serves as
            // the retry point after a jewel-amount mismatch.
            case Phase.CONNECT_CONSUME:
                // コンティニュー時に参照するコストを最新で取り直す
                if (IsInitPhase() == true)
                {
                    m_ParentScene.SetActiveConnecting(true);

                    // On success the cost is stored and the flow moves to whatever Init or the
                    // continue flow chose. On failure a retry dialog brings the flow back here.
                    new ConnectGetConsumeData(m_ParentScene, (ConnectBase connect, ResponseData response) =>
                    {
                        m_ParentScene.SetActiveConnecting(false);
                        
                        if (response.result == true)
                        {
                            // コスト取得
                            m_ContinueCost = ConsumeData.Get(ConsumeData.ID.MISSION_CONTINUE);
    
                            // 次の処理へ
                            SetPhase(m_ConsumeNextPhase);
                        }
                        else
                        {
                            SetPhase(Phase.ERROR);
                            m_ParentScene.GetMenuMessageDialog().PlaySE();
                            m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                            {
                                SetPhase(Phase.CONNECT_CONSUME);
                            });
                        }
                    });
                }
                break;

            // 戦闘開始通信
            case Phase.CONNECT_AUTOBTL:
                {
                    // Resets the sound sequence to step 0 so each battle, including each continue,
                    // plays it from the start.
                    if (IsInitPhase() == true)
                    {
                        m_SETimer = 0.0f;
                        m_SEState = 0;

                        m_ParentScene.MenuFadeIn(0.0f, 0.0f);

                        // コンティニューダイアログ表示中に抜けてくるので閉じる
                        if (m_ContinueDialog)
                            m_ContinueDialog.CloseDialogWindow(0.15f);

                        // The connecting indicator stays on through the whole success path. It is
                        // switched off only when the wait phase finishes, or in the
                        // request-failure branch.
                        m_ParentScene.SetActiveConnecting(true);

                        // The party index is sent 1-based here, while the raid request sends it
                        // unchanged. The continue flag and the jewel cost go with every request.
                        new ConnectAutoBattle(m_ParentScene, BattleSetting.instance.m_MissionId, (BattleSetting.instance.m_PartyIdx + 1), m_IsContinue, m_ContinueCost.consume_jewel, ((ConnectBase connect, ResponseData response) =>
                        {
                            if (response.result == true)
                            {
                                JsonData json = JsonDataExtensions.ToObject(response.data);

                                if (json != null && json.GetJsonType() != JsonType.None)
                                {
                                    bool ret = false;
                                    JsonData JsonAutoBtlWin = JsonDataExtensions.GetField(json, "MissionBattleSkipSuccessRateData");

                                    if (JsonAutoBtlWin != null)
                                    {
                                        // "is_success" arrives as text, so bool.Parse needs "true"
                                        // or "false" in either case. Without the success-rate
                                        // block, ret stays false and the battle counts as lost.
                                        m_AutoBtlWinRate = JsonDataExtensions.GetField(JsonAutoBtlWin, "rate").ToString();
                                        ret = bool.Parse(JsonDataExtensions.GetField(JsonAutoBtlWin, "is_success").ToString());
                                    }

                                    // Stamina is charged on the client only for the first attempt.
                                    // A continue is paid in jewels instead.
                                    if (m_IsContinue == false)
                                    {
                                        Debug.Log("EN before = " + UserStatusManager.GetUserStamina());
                                        UserStatusManager.UseUserStamina(BattleSetting.instance.m_MissionCost);
                                        Debug.Log("EN after  = " + UserStatusManager.GetUserStamina());
                                        StatusMenu.Instance.SetUpdateVisible();
                                    }

                                    // On a win, the loss data kept for continuing is dropped and
                                    // result save data is built from the same response before the
                                    // win wait starts.
                                    if (ret == true)
                                    {
                                        if (PlayerPrefs.HasKey(SAVEKEY_AUTOBTL_GETITEM))
                                        {
                                            PlayerPrefs.DeleteKey(SAVEKEY_AUTOBTL_GETITEM);
                                            PlayerPrefs.Save();
                                        }
                                        BattleSave.Delete();
                                        MenuStateResult.CreateResultSaveData(response.data);
                                        SetPhase(Phase.ATK_WAIT_WIN);
                                    }
                                    else
                                    {
                                        // On a loss, the user status is updated from the server.
                                        // The response is kept so CONTINUE, even after a resume,
                                        // can show rewards and the success rate, and BATTLE_START
                                        // is saved as the resume point.
                                        JsonData JsonUser = JsonDataExtensions.GetField(json, "UserStatusData");
                                        if (JsonUser != null)
                                            UserStatusManager.ParseJson(JsonUser);
                                        
                                        PlayerPrefs.SetString(SAVEKEY_AUTOBTL_GETITEM, response.data);
                                        PlayerPrefs.Save();
                                        
                                        BattleSave.Save(BattleSetting.RESUME_TYPE.BATTLE_START);
                                        SetPhase(Phase.ATK_WAIT_LOSE);
                                    }
                                }
                                else
                                {
                                    // A successful response that yields no usable JSON is handled
                                    // like a retryable error for the same request.
                                    SetPhase(Phase.ERROR);
                                    m_ParentScene.GetMenuMessageDialog().PlaySE();
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_AUTOBTL);
                                    });
                                }
                            }
                            else
                            {
                                m_ParentScene.SetActiveConnecting(false);
                                SetPhase(Phase.ERROR);
                                m_ParentScene.GetMenuMessageDialog().PlaySE();

                                // リトライ出来ない通信エラー
                                if (response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT")
                                {
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_CONSUME);
                                    });
                                }
                                else
                                {
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_AUTOBTL);
                                    });
                                }
                            }
                        }));
                    }
                    // Runs every frame while waiting for the server, so the sound sequence starts
                    // before the response arrives.
                    UpdateSEPlayer();
                }
                break;

            // ネット待ち
            case Phase.ATK_WAIT_WIN:
            // One case serves both outcomes. The outcome phase is picked from which of the two is
            // current once the sequence ends.
            case Phase.ATK_WAIT_LOSE:
                if (IsInitPhase() == true)
                {
                    m_SESkipFlg = false;
                    SetAutoBtlIconPlaying(true);
                }

                // Ends after about 4.3 s of steps (0.5 + 0.9 + 0.6 + 0.5 + 0.8 + 1.0, plus one
                // frame per sound step), or on the first finished touch after the wait phase
                // began. If the sequence already reached step 11 while connecting, it ends on the
                // first frame here.
                if (UpdateSEPlayer() == true)
                {
                    m_ParentScene.SetActiveConnecting(false);
                    SetAutoBtlIconPlaying(false);

                    if (GetPhase() == Phase.ATK_WAIT_WIN)
                        SetPhase(Phase.ANM_SUCCESS);
                    else
                        SetPhase(Phase.ANM_FAILED);
                }
                break;

            case Phase.ANM_SUCCESS:
                if (IsInitPhase() == true)
                {
                    CreateWinAnm();
                }
                else
                {
                    // The first frame only builds the animation. Skip checks start on later
                    // frames.
                    UpdateAnimSkip();

                    if (m_SkipFlg == true)
                    {
                        // A skip jumps the win animation to frame 50 if it is earlier, so the
                        // result pose shows during the 0.75 s fade-out. For example, a skip at
                        // frame 30 jumps to 50, while at frame 70 nothing changes.
                        if (m_Anm.GetFrame() < 50.0f)
                            m_Anm.Play(50);

                        SetPhase(Phase.WAIT_FADE_TO_RESULT);
                        m_ParentScene.MenuFadeOut(0.75f, 0.0f);
                        SoundPlayer.Instance.SetBGMFade(0.0f, 0.75f);
                    }
                }
                break;

            case Phase.WAIT_FADE_TO_RESULT:
                // Returning, not breaking, keeps the animation alive until the fade-out completes.
                if (m_ParentScene.IsMenuFade() == true)
                    return;

                // The field is not nulled. Unity's == treats a destroyed object as null, so
                // CreateAnm still builds a new sprite next time.
                GameObject.Destroy(m_Anm.gameObject);
                SetPhase(Phase.GO_RESULT);
                break;

            case Phase.ANM_FAILED:
                if (IsInitPhase() == true)
                {
                    CreateLoseAnm();
                }
                else
                {
                    UpdateAnimSkip();

                    if (m_SkipFlg == true)
                    {
                        // Same skip handling as the win case, with frame 25 as the minimum shown
                        // before the fade-out.
                        if (m_Anm.GetFrame() < 25.0f)
                            m_Anm.Play(25);

                        SetPhase(Phase.WAIT_FADE_TO_CONTINUE);
                        m_ParentScene.MenuFadeOut(0.75f, 0.0f);
                        SoundPlayer.Instance.SetBGMFade(0.0f, 0.75f);
                    }
                }
                break;

            case Phase.WAIT_FADE_TO_CONTINUE:
                if (m_ParentScene.IsMenuFade() == true)
                    return;

                GameObject.Destroy(m_Anm.gameObject);

                // コンティニューダイアログ表示はフェード画像は表示させない
                m_ParentScene.MenuFadeIn(0.0f, 0.0f);

                SetPhase(Phase.CONTINUE);
                break;

            // コンティニュー確認
            case Phase.CONTINUE:
                // Rebuilds the dialog content from the saved loss response, whether it was just
                // written or left over from an earlier session.
                if (IsInitPhase() == true)
                {
                    // "-1" is the no-rate marker. OpenDialogWindow shows it as "??".
                    string skipRate = "-1";

                    string json = string.Empty;
                    if (PlayerPrefs.HasKey(SAVEKEY_AUTOBTL_GETITEM))
                        json = PlayerPrefs.GetString(SAVEKEY_AUTOBTL_GETITEM, string.Empty);

                    JsonData jsonData = JsonDataExtensions.ToObject(json);
                    JsonData p0 = null;

                    JsonData jsonAutoBtlWin = null;
                    if (jsonData != null)
                    {
                        p0 = JsonDataExtensions.GetField(jsonData, "MissionFinishRewardData");
                        jsonAutoBtlWin = JsonDataExtensions.GetField(jsonData, "MissionBattleSkipSuccessRateData");
                    }

                    if (jsonAutoBtlWin != null)
                    {
                        // The rate arrives as a fraction in a string and is shown as a percentage.
                        // For example, "0.5" parses to 0.5 and becomes "50". Text that fails to
                        // parse is passed on unchanged.
                        skipRate = JsonDataExtensions.GetField(jsonAutoBtlWin, "rate").ToString();
                        if (skipRate != "-1")
                        {
                            // 文字列型で送られてくる
                            float floatNum = -1;
                            
                            if (float.TryParse(skipRate, out floatNum) == true)
                            {
                                skipRate = (floatNum * 100.0f).ToString();
                            }
                        }
                    }


                    // The dialog and its reward icons are built only the first time. Later visits
                    // reopen the same dialog, so its rewards are not refreshed.
                    if (m_ContinueDialog == null)
                    {
                        ParseItemData(p0);
                        m_ContinueDialog = AutoBtlContinueDialog.Create(m_GetParamInfo, m_GetItemList, m_Root);
                    }
                    // Turns the buttons back on directly. When coming back from LOSE_CONFIRM or
                    // GO_SHOP, the dialog is still in Wait, so OpenDialogWindow skips its opening
                    // animation and the buttons would otherwise stay disabled.
                    m_ContinueDialog.SetEnable(true);
                    m_ContinueDialog.OpenDialogWindow(m_ContinueCost.consume_jewel, skipRate, 0.2f);
                    
                    // コンティニュー選択時
                    m_ContinueDialog.SetFunc((bool isYes) => {
                        if (isYes == true)
                        {
                            // CheckEnable gates the continue. If it fails, a fixed jewel-mismatch
                            // message is shown and the cost is refetched before coming back here.
                            if (ConsumeData.CheckEnable(m_ContinueCost) == true)
                            {
                                m_ContinueDialog.SetEnable(false);
                                
                                // 足りなければショップ
                                var total = ConsumeData.GetConsumeNum(m_ContinueCost);
                                // Too few jewels leads to the shop prompt. Otherwise the continue
                                // is recorded and a new battle request is sent with the continue
                                // flag set.
                                if (total > UserStatusManager.GetJewal())
                                {
                                    SetPhase(Phase.GO_SHOP);
                                }
                                else
                                {
                                    m_IsContinue = true;

                                    // If this continue loses again, the next cost refetch also
                                    // comes back to CONTINUE.
                                    m_ConsumeNextPhase = Phase.CONTINUE;
                                    SetPhase(Phase.CONNECT_AUTOBTL);
                                }
                            }
                            else
                            {
                                // 数量不足演出
                                m_ContinueDialog.SetEnable(false);
                                // After the player acknowledges the message, the flow refetches
                                // the cost and returns to this prompt.
                                m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("connect_error_code_147"), MenuMessageDialog.Type.Ok, (bool isYes2) => {

                                    m_ConsumeNextPhase = Phase.CONTINUE;
                                    SetPhase(Phase.CONNECT_CONSUME);

                                });
                            }
                        }
                        else
                        {
                            // コンティニューしない場合は敗北を宣言する
                            SetPhase(Phase.LOSE_CONFIRM);
                        }
                    });
                }
                break;

            case Phase.LOSE_CONFIRM:
                if (IsInitPhase() == true)
                {
                    // Disables the continue buttons while the yes/no retreat message is up. The
                    // dialog stays open in case the player backs out.
                    m_ContinueDialog.SetEnable(false);
                    m_ParentScene.MessageDialogUseBG();
                    m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("BTL_RETIRE_02"), MenuMessageDialog.Type.YesNo, (bool isYes) => {

                        // Confirming the retreat deletes both the saved loss response and the
                        // battle save, so the next entry to this state won't resume. Declining
                        // goes back to CONTINUE.
                        if (isYes == true)
                        {
                            if (PlayerPrefs.HasKey(SAVEKEY_AUTOBTL_GETITEM))
                            {
                                PlayerPrefs.DeleteKey(SAVEKEY_AUTOBTL_GETITEM);
                                PlayerPrefs.Save();
                            }
                            BattleSave.Delete();

                            m_ContinueDialog.CloseDialogWindow(0.15f);

                            SetPhase(Phase.LOSE_TIPS);
                        }
                        else
                        {
                            SetPhase(Phase.CONTINUE);
                        }
                    });
                }
                break;
        
            case Phase.LOSE_TIPS:
                if (IsInitPhase() == true)
                {
                
                    TipsManager.Instance.OpenLoseDialog();
                }
                else
                {
                    // Leaves for the mission menu only after the tips dialog closes.
                    if (TipsManager.Instance.IsOpenLoseDialog() == false)
                    {
                        m_NextState = MenuSceneMain.MenuState.Mission;
                        StateOut();
                    }
                }
                break;
        
            case Phase.GO_SHOP:
                if (IsInitPhase() == true)
                {
                    string text = StringTable.Instance.GetText("dialog_text_cube_less");

                    m_ContinueDialog.SetEnable(false);
                    m_ParentScene.MessageDialogUseBG();
                    // Yes leaves for the shop. No returns to CONTINUE, where the buttons are
                    // re-enabled.
                    m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.YesNo, (bool isYes) => {
                        if (isYes == true)
                        {
                            m_NextState = MenuSceneMain.MenuState.Shop;
                            StateOut();
                        }
                        else
                        {
                            SetPhase(Phase.CONTINUE);
                        }
                    });
                }
                break;

            // リザルトへ行く
            case Phase.GO_RESULT:
                // Waits until any running fade finishes before changing state.
                if (m_ParentScene.IsMenuFade() == true)
                    break;

                m_NextState = MenuSceneMain.MenuState.Result;
                StateOut();
                break;

            // 遭遇チェック
            case Phase.CONNECT_RAIDCHECK:
                if (IsInitPhase() == true)
                {
                    m_ParentScene.SetActiveConnecting(true);

                    // Asks the server about the raid before the mission battle. If a boss appears,
                    // the encounter runs first, and otherwise the normal battle request follows.
                    new ConnectSetRaidBattle(m_ParentScene, (connect, response) =>
                    {
                        m_ParentScene.SetActiveConnecting(false);

                        if (response.result == true)
                        {
                            // ボス出現中はフェーズを無視して別の処理
                            if (RaidStatusManager.IsBossAppear() == true)
                            {
                                SetPhase(Phase.RAID_ENCOUNT_SETUP);
                                return;
                            }

                            SetPhase(Phase.CONNECT_AUTOBTL);
                        }
                        else
                        {
                        // 通信エラー
                            m_ParentScene.MessageDialogUseBG();
                            m_ParentScene.GetMenuMessageDialog().PlaySE();
                            // Raid errors leave the state instead of retrying: codes 150 and 151
                            // go to Raid_Top, 152 and 153 go to Home. Any other code retries this
                            // check.
                            if (response.error_code == "150_RAID_BOSS_CRUSH" ||
                                response.error_code == "151_RAID_BOSS_ESCAPE"
                            )
                            {
                                m_ParentScene.DispMessageDialog(response.error + "\n" + StringTable.Instance.GetText("return_menu"), MenuMessageDialog.Type.Retry, (bool isYes) => {
                                    m_NextState = MenuSceneMain.MenuState.Raid_Top;
                                    StateOut();
                                });
                            }
                            else if (response.error_code == "152_RAID_ROOM_DATA_NOT_FOUND")
                            {
                                m_ParentScene.DispMessageDialog(response.error + "\n" + StringTable.Instance.GetText("return_menu"), MenuMessageDialog.Type.Ok, (bool isYes) => {
                                    m_NextState = MenuSceneMain.MenuState.Home;
                                    StateOut();
                                });
                            }
                            else if (response.error_code == "153_RAID_END")
                            {
                                    // レイド終了メッセージ
                                string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
                                m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, (bool isYes) => {
                                    m_NextState = MenuSceneMain.MenuState.Home;
                                    StateOut();
                                });
                            }
                            else
                            {
                                m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                {
                                    SetPhase(Phase.CONNECT_RAIDCHECK);
                                });
                            }
                        }
                    });
                }
                break;
            
            // ボス遭遇演出
            case Phase.RAID_ENCOUNT_SETUP:
                {
                    // This case has no IsInitPhase guard because it moves to RAID_ENCOUNT before
                    // returning, so its body runs only once per encounter.
                    m_SkipFlg = false;
                    m_ParentScene.SetActiveConnecting(false);

                    // Built with the boss ID from the data the raid check just refreshed.
                    m_EncountAnim = RaidInfomation.RaidEncountAnim.Create(m_Root, RaidStatusManager.GetBossData().m_BossID);
                    m_EncountAnim.transform.localPosition = new Vector3(0, 0, -950);
                    // The skip button is created on the encounter's own GameObject, so destroying
                    // the animation in RAID_ENCOUNT removes the button as well.
                    MenuDialogBtn btn = new MenuDialogBtn("battle_formation_animskip", m_EncountAnim.gameObject, true, true);
                    btn.SetText("スキップ");
                    btn.SetPosition(new Vector3(220, 480, -40));
                    btn.SetDecideCallbackFunc(delegate(MenuSpriteBase sprite, TouchScreen.TouchState state) {
                        m_SkipFlg = true;
                    });
                    UtilityFunc.SetLayerRecursively(m_EncountAnim.gameObject, LayerMask.NameToLayer("Top"));

                    m_ParentScene.MenuFadeIn(0.0f, 0.0f);
                    SetPhase(Phase.RAID_ENCOUNT);
                } 
                break;
            
            case Phase.RAID_ENCOUNT:
                {
                    // A finished animation is treated like a skip, so there is a single exit path.
                    if (m_EncountAnim.IsFinished() == true)
                    {
                        m_SkipFlg = true;
                    }

                    if (m_SkipFlg == true)
                    {
                        GameObject.Destroy(m_EncountAnim.gameObject);
                        m_EncountAnim = null;

                        SetPhase(Phase.RAID_DIALOG_SETUP);
                        // Zero-duration fade-out right as the dialog opens.
                        m_ParentScene.MenuFadeOut(0.0f, 0.0f);
                    }
                } 
                break;
            
            // ボス遭遇ダイアログ
            case Phase.RAID_DIALOG_SETUP:
                {
                    if (m_EncountDialog == null)
                    {
                        m_EncountDialog = RaidInfomation.EncountDialog.Create(m_Root);
                        m_EncountDialog.transform.localPosition = new Vector3(0, 0, -400);
                        UtilityFunc.SetLayerRecursively(m_EncountDialog.gameObject, LayerMask.NameToLayer("Top"));
                    }

                    m_EncountDialog.OpenDialogWindow(0.2f);
                    SetPhase(Phase.RAID_DIALOG);
                }
                break;
            
            case Phase.RAID_DIALOG:
                {
                    // Stays in this phase until the dialog reports it is fully closed.
                    if (m_EncountDialog.IsClose() == false)
                        break;

                    switch (m_EncountDialog.GetCloseEvent())
                    {
                        case RaidInfomation.EncountDialog.CloseEvent.GoRaidTop:
                            // BGM
                            SoundPlayer.Instance.SetBGMFade(0.0f, 0.5f);

                            m_NextState = MenuSceneMain.MenuState.Raid_Top;
                            StateOut();
                            break;
                        // Any close event other than GoRaidTop continues into the normal mission
                        // auto-battle.
                        case RaidInfomation.EncountDialog.CloseEvent.GoMission:
                        default:
                            // ミッション
                            SetPhase(Phase.CONNECT_AUTOBTL);
                            break;
                    }
                }
                break;
            
            // 終了処理
            case Phase.END:
                // A path that reached END without choosing a target lands on Home.
                if (m_NextState == MenuSceneMain.MenuState.None)
                {
                    m_NextState = MenuSceneMain.MenuState.Home;
                }
                ReqChangeState(m_NextState);
                SetFinishState(true);
                break;
        }
    }

    private void UpdateRaid()
    {
        switch (GetPhase())
        {
            // お手軽ルートは本来、消費確認を行うので
            // フェーズに突っ込んでもよかったが、流用するのが面倒なのでそのスルー
            case Phase.CONNECT_CONSUME:
                // Skips the cost fetch, because the raid flow has no continue and needs no
                // continue cost. This also makes the mismatch error's return to CONNECT_CONSUME
                // land straight back here.
                SetPhase(Phase.CONNECT_AUTOBTL);
                break;
            // 戦闘開始通信
            case Phase.CONNECT_AUTOBTL:
                {
                    if (IsInitPhase() == true)
                    {
                        m_SETimer = 0.0f;
                        m_SEState = 0;

                        m_ParentScene.MenuFadeIn(0.0f, 0.0f);

                        m_ParentScene.SetActiveConnecting(true);
                        // Request type from the attack type. ASSIST becomes "assist" only when the
                        // battle type is also ASSIST, and otherwise stays "normal". FULL becomes
                        // "strong". ITEM_ATK becomes "special" and also sends the item's ID. Any
                        // other attack type sends "normal" with item "-1".
                        string btlType = "normal";

                        string itemId = "-1";
                        switch (RaidStatusManager.Battle.m_AtkType)
                        {
                            case RaidStatusManager.ATK_TYPE.ASSIST:
                                if (RaidStatusManager.Battle.m_BtlType == RaidStatusManager.BTL_TYPE.ASSIST)
                                {
                                    btlType = "assist";
                                }
                                break;
                            case RaidStatusManager.ATK_TYPE.NORMAL:
                                btlType = "normal";
                                break;
                            case RaidStatusManager.ATK_TYPE.FULL:
                                btlType = "strong";
                                break;
                            case RaidStatusManager.ATK_TYPE.ITEM_ATK:
                                btlType = "special";
                                itemId = RaidStatusManager.Battle.m_UseItem.m_ItemID;
                                break;
                        }

                        // Unlike the mission request, the party index is sent as stored and no
                        // continue data is passed.
                        new ConnectAutoBattleRaid(m_ParentScene, BattleSetting.instance.m_MissionId, btlType, (BattleSetting.instance.m_PartyIdx), itemId, ((ConnectBase connect, ResponseData response) =>
                        {
                            if (response.result == true)
                            {
                                JsonData json = JsonDataExtensions.ToObject(response.data);

                                if (json != null && json.GetJsonType() != JsonType.None)
                                {
                                    JsonData jsonRank = JsonDataExtensions.GetField(json, "RaidAssistRankingData");
                                    // Ranking and damage data are parsed before the damage value
                                    // below is read from RaidStatusManager.
                                    RaidStatusManager.ParseJsonRankingData(jsonRank);

                                    JsonData jsonDamage = JsonDataExtensions.GetField(json, "RaidBattleSkipDamageData");
                                    // DamageToRaidBossだとモンスターに対するダメージ値になるので
                                    // 普通のダメージを計算して、アニメーションパラメパラメータ処理に上書きコピーして扱う。
                                    RaidStatusManager.ParseJsonDamageData(jsonDamage);
                                    int damage = RaidStatusManager.Battle.m_AutoBtlDamage.m_Damage;
                                    // Clears the damage list and puts the whole auto-battle damage
                                    // in slot 0, so whatever reads that list sees a single hit.
                                    for (int i = 0; i < BattleManager.DamageToRaidList.Length; i++)
                                    {
                                        BattleManager.DamageToRaidList[i] = 0;
                                    }
                                    BattleManager.DamageToRaidList[0] = damage;

                                    JsonData jsonRaidBossStatus = JsonDataExtensions.GetField(json, "RaidBossStatusData");
                                    RaidStatusManager.Battle.m_BtlBossData = RaidStatusManager.BossData.ParseJson(jsonRaidBossStatus);
                                    // The server sends HP after the hit, so the damage is added
                                    // back to get the starting value for the animation. For
                                    // example, 700 HP left after 300 damage is stored as 1000.
                                    RaidStatusManager.Battle.m_BtlBossData.m_Hp += damage; // ダメージを减らす前の状態にする

                                    bool isKill = RaidStatusManager.Battle.m_AutoBtlDamage.m_IsKill;

                                    // The raw response is kept on RaidStatusManager for later use.
                                    RaidStatusManager.Battle.m_AutoBtlResponse = response.data;

                                    // スタミナを消費
                                    Debug.Log("EN before = " + UserStatusManager.GetUserStamina());
                                    // Stamina is charged on every raid attack, since there is no
                                    // continue here.
                                    UserStatusManager.UseUserStamina(BattleSetting.instance.m_MissionCost);
                                    Debug.Log("EN after  = " + UserStatusManager.GetUserStamina());
                                    StatusMenu.Instance.SetUpdateVisible();

                                    // 敗北コンティニューとか撤退とかないので、データは作らない。All For Victory!
                                    if (isKill == true)
                                    {
                                        SetPhase(Phase.ATK_WAIT_WIN);
                                    }
                                    else
                                    {
                                        SetPhase(Phase.ATK_WAIT_LOSE);
                                    }
                                }
                                else
                                {
                                    SetPhase(Phase.ERROR);
                                    m_ParentScene.GetMenuMessageDialog().PlaySE();
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_AUTOBTL);
                                    });
                                }
                            }
                            else
                            {
                                m_ParentScene.SetActiveConnecting(false);
                                SetPhase(Phase.ERROR);
                                m_ParentScene.GetMenuMessageDialog().PlaySE();

                                // リトライ出来ない通信エラー
                                if (response.error_code == "147_CONSUME_JEWEL_IS_DIFFERENT")
                                {
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_CONSUME);
                                    });
                                }
                                else if (response.error_code == "150_RAID_BOSS_CRUSH" ||
                                    response.error_code == "151_RAID_BOSS_ESCAPE"
                                )
                                {
                                    m_ParentScene.DispMessageDialog(response.error + "\n" + StringTable.Instance.GetText("return_menu"), MenuMessageDialog.Type.Retry, (bool isYes) => {
                                        m_NextState = MenuSceneMain.MenuState.Raid_Top;
                                        StateOut();
                                    });
                                }
                                else if (response.error_code == "152_RAID_ROOM_DATA_NOT_FOUND")
                                {
                                    m_ParentScene.DispMessageDialog(response.error + "\n" + StringTable.Instance.GetText("return_menu"), MenuMessageDialog.Type.Ok, (bool isYes) => {
                                        m_NextState = MenuSceneMain.MenuState.Home;
                                        StateOut();
                                    });
                                }
                                else if (response.error_code == "153_RAID_END")
                                {
                                    // レイド終了メッセージ
                                    string text = StringTable.Instance.GetText("dialog_event_finish_gohome");
                                    m_ParentScene.DispMessageDialog(text, MenuMessageDialog.Type.Ok, (bool isYes) => {
                                        m_NextState = MenuSceneMain.MenuState.Home;
                                        StateOut();
                                    });
                                }
                                else
                                {
                                    m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, (bool isYes) =>
                                    {
                                        SetPhase(Phase.CONNECT_AUTOBTL);
                                    });
                                }
                            }
                        }));
                    }
                    // Plays the sound sequence while the request is pending, as in the mission
                    // path.
                    UpdateSEPlayer();
                }
                break;

            // ネット待ち
            case Phase.ATK_WAIT_WIN:
            case Phase.ATK_WAIT_LOSE:
                if (IsInitPhase() == true)
                {
                    m_SESkipFlg = false;
                    SetAutoBtlIconPlaying(true);
                }

                if (UpdateSEPlayer() == true)
                {
                    m_ParentScene.SetActiveConnecting(false);
                    SetAutoBtlIconPlaying(false);

                    if (GetPhase() == Phase.ATK_WAIT_WIN)
                        SetPhase(Phase.ANM_SUCCESS);
                    else
                        SetPhase(Phase.ANM_FAILED);
                }
                break;

            case Phase.ANM_SUCCESS:
                if (IsInitPhase() == true)
                {
                    CreateWinAnm();
                }
                else
                {
                    // Skip rules are the same as in the mission win case.
                    UpdateAnimSkip();

                    if (m_SkipFlg == true)
                    {
                        if (m_Anm.GetFrame() < 50.0f)
                            m_Anm.Play(50);

                        SetPhase(Phase.WAIT_FADE_TO_RESULT);
                        m_ParentScene.MenuFadeOut(0.75f, 0.0f);
                        SoundPlayer.Instance.SetBGMFade(0.0f, 0.75f);
                    }
                }
                break;

            case Phase.WAIT_FADE_TO_RESULT:
                if (m_ParentScene.IsMenuFade() == true)
                    return;

                GameObject.Destroy(m_Anm.gameObject);
                SetPhase(Phase.GO_RESULT);
                break;

            case Phase.ANM_FAILED:
                if (IsInitPhase() == true)
                {
                    CreateLoseAnm();
                }
                else
                {
                    UpdateAnimSkip();

                    if (m_SkipFlg == true)
                    {
                        if (m_Anm.GetFrame() < 25.0f)
                            m_Anm.Play(25);

                        // Unlike the mission path, a raid loss also fades to the result screen
                        // instead of the continue prompt.
                        SetPhase(Phase.WAIT_FADE_TO_RESULT);
                        m_ParentScene.MenuFadeOut(0.75f, 0.0f);
                        SoundPlayer.Instance.SetBGMFade(0.0f, 0.75f);
                    }
                }
                break;

            // コンティニュー確認
            case Phase.CONTINUE:
                // The continue-related phases do nothing in a raid. No raid path enters them.
                break;
            // 負け会話演出
            case Phase.LOSE_CONFIRM:
                break;
            case Phase.LOSE_TIPS:
                break;
            case Phase.GO_SHOP:
                break;


            // リザルトへ行く
            case Phase.GO_RESULT:
                // Switches state without checking the fade, because WAIT_FADE_TO_RESULT has
                // already waited for it.
                m_NextState = MenuSceneMain.MenuState.Raid_Result;
                StateOut();
                break;
            // 終了処理
            case Phase.END:
                if (m_NextState == MenuSceneMain.MenuState.None)
                {
                    m_NextState = MenuSceneMain.MenuState.Home;
                }
                ReqChangeState(m_NextState);
                SetFinishState(true);
                break;
        }
    }


    // ============================================================================
    //!	状態の終了をリクエスト
    // ============================================================================
    public override void StateOut()
    {
        // Stops music before END so the outgoing jingle doesn't carry into the next menu.
        SoundPlayer.StopBGM();
        SetPhase(Phase.END);
    }

    // ============================================================================
    //!	Destory
    // ============================================================================
    public override void Destroy()
    {
        // The continue dialog is a child of m_Root. It is destroyed explicitly here and the field
        // cleared before the root goes.
        if (m_ContinueDialog != null)
        {
            GameObject.Destroy(m_ContinueDialog.gameObject);
            m_ContinueDialog = null;
        }

        GameObject.Destroy(m_Root);
        m_Root = null;
    }


    // ============================================================================
    //!	
    // ============================================================================
    private void CreateAnm()
    {
        // Cleared even when the sprite is reused, so the next animation never starts out skipped.
        m_SkipFlg = false;
        // Reuses a live sprite. Once WAIT_FADE_* destroys it, Unity's null check fails here and a
        // new one is made.
        if (m_Anm != null)
            return;

        m_Anm = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
        m_Anm.transform.parent = m_Root.transform;
        // Placed at z -800 under m_Root and moved to the Top layer.
        m_Anm.transform.localPosition = new Vector3(0, 0, -800.0f);
        UtilityFunc.SetLayerRecursively(m_Anm.gameObject, LayerMask.NameToLayer("Top"));
    }

    private void CreateWinAnm()
    {
        CreateAnm();

        // RAID battles use their own win animation. Both start at frame 0 with the win jingle.
        if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
        {
            m_Anm.ChangeAnime("ssa/Battle/Ss2D/ANM_OUTCOME/assets/anm_outcome_win_raid_ssa", 1);
        }
        else
        {
            m_Anm.ChangeAnime("ssa/Battle/Ss2D/ANM_OUTCOME/assets/anm_outcome_win_anime_1_ssa", 1);
        }
        m_Anm.Play(0);
        SoundPlayer.PlayBGM(Sound.BGM.BGM_BTL_JINGLE_WIN, true);
    }
    private void CreateLoseAnm()
    {
        CreateAnm();
        // A RAID loss shows the withdrawal animation instead of the lose one. Both start at frame
        // 0 with the lose jingle.
        if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
        {
            m_Anm.ChangeAnime("ssa/Battle/Ss2D/ANM_OUTCOME/assets/anm_outcome_withdrawal_anime_1_ssa", 1);
        }
        else
        {
            m_Anm.ChangeAnime("ssa/Battle/Ss2D/ANM_OUTCOME/assets/anm_outcome_lose_anime_1_ssa", 1);
        }
        m_Anm.Play(0);
        SoundPlayer.PlayBGM(Sound.BGM.BGM_BTL_JINGLE_LOSE, true);
    }


    // ============================================================================
    //!	
    // ============================================================================
    private void UpdateAnimSkip()
    {
        // For the first 25 frames of the outcome animation nothing counts as a skip, not even a
        // touch. After that, the animation stopping or a finished touch sets the skip flag.
        if (m_Anm != null)
        {
            if (m_Anm.GetFrame() < 25.0f)
                return;

            if (m_Anm.IsAnimPlaying() == false)
                m_SkipFlg = true;
        }

        // Only touch slot 0 is checked. With no animation sprite, a finished touch alone sets the
        // skip flag.
        if (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Ended)
            m_SkipFlg = true;
    }

    // ============================================================================
    //!	
    // ============================================================================
    private bool UpdateSEPlayer()
    {
        // Called once per frame from the connect and wait phases. Wait steps advance on time, and
        // sound steps fire once and move on in the same frame.
        m_SETimer += Time.deltaTime;

        switch (m_SEState)
        {
            // Even steps wait for their threshold (0.5, 0.9, 0.6, 0.5, 0.8, 1.0 s). Odd steps play
            // one sound each.
            case 0:
                if (m_SETimer > 0.5f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;

            case 1:
                // 大砲
                SoundPlayer.PlaySE(Sound.SE.SE018_BTL_CANNON2);
                m_SETimer = 0.0f;
                ++m_SEState;
                break;

            case 2:
                if (m_SETimer > 0.9f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;

            case 3:
                // ヒット
                SoundPlayer.PlaySE(Sound.SE.SE021_BTL_HIT1);
                m_SETimer = 0.0f;
                ++m_SEState;
                break;

            case 4:
                if (m_SETimer > 0.6f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;

            case 5:
                // 爆発
                SoundPlayer.PlaySE(Sound.SE.SE022_BTL_HIT2);
                m_SETimer = 0.0f;
                ++m_SEState;

                break;

            case 6:
                if (m_SETimer > 0.5f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;

            case 7:
                // ヒット
                SoundPlayer.PlaySE(Sound.SE.SE021_BTL_HIT1);
                m_SETimer = 0.0f;
                ++m_SEState;
                break;

            case 8:
                if (m_SETimer > 0.8f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;
            case 9:

                // GO
                SoundPlayer.PlaySE(Sound.SE.SE019_BTL_CANNON3);
                m_SETimer = 0.0f;
                ++m_SEState;
                break;
            case 10:
                if (m_SETimer > 1.0f)
                {
                    m_SETimer = 0.0f;
                    ++m_SEState;
                }
                break;
            case 11:
                // Step 11 means the sequence has finished. It returns true before the touch check
                // below.
                return (true);
        }

        // A finished touch ends the wait early through m_SESkipFlg. That flag stays set until a
        // wait phase clears it.
        if (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Ended)
            m_SESkipFlg = true;

        return (m_SESkipFlg);
    }

    public override void OnGUI()
    {
    }


    private void ParseItemData(JsonData json)
    {
        // A missing or empty reward block leaves the list and totals as they were. The dialog then
        // shows an empty grid, or zero totals if m_GetParamInfo was also never created.
        if (json == null)
            return;

        if (json.GetJsonType() == JsonType.None)
            return;

        if (m_GetParamInfo == null)
            m_GetParamInfo = new MenuStateResult.ResultInfo();
        if (m_GetItemList == null)
            m_GetItemList = new List<ResponseItemDataParse.ItemInfo>();
        // Cleared before filling because the same list instance is shared with the dialog.
        m_GetItemList.Clear();

        MenuStateResult.ParseItemData(json, m_GetParamInfo, m_GetItemList);

        int itemLen = m_GetItemList.Count;
        for (int i = 0; i < itemLen; i++)
        {
            // Turns rarity into a 0-based frame index for the rarity overlay. Types 2 to 6 take
            // the 1-based rarity from their item table, so "3" becomes 2. Type 1 just drops the
            // parsed value by one, and other types are left as parsed.
            switch (m_GetItemList[i].type)
            {
                case 1: // プレイヤー exp
                    --m_GetItemList[i].rarity; // イメージ画像とフレーム定位置が違うので・・・
                    break;
                case 2: // ロボット
                case 3: // モビルスーツ
                    // int.Parse throws if the table's rarity text is not a number.
                    m_GetItemList[i].rarity = int.Parse(RobotTable.Get(m_GetItemList[i].id).rarity) - 1;
                    break;
                case 4: // ロボパーツ
                    m_GetItemList[i].rarity = int.Parse(RobotPartsTable.Get(m_GetItemList[i].id).rarity) - 1;
                    break;
                case 5: // チップス
                    m_GetItemList[i].rarity = int.Parse(ChipTable.Get(m_GetItemList[i].id).rarity) - 1;
                    break;
                case 6: // ドックタグ
                    // The tag table is looked up by the ID's string form.
                    m_GetItemList[i].rarity = int.Parse(DogtagTable.Get(m_GetItemList[i].id.ToString()).rarity) - 1;
                    break;
            }
        }
    }

    /// <summary>
    /// Continue prompt: a window with cost text, a success-rate line with an arrow, reward totals
    /// and an item grid, and yes/no buttons. Its own Update drives Open to Wait to Close to None,
    /// and the buttons are enabled only in Wait.
    /// </summary>
    public class AutoBtlContinueDialog : MonoBehaviour
    {
        public delegate void BtnCallback(bool isYes);

        /// <summary>
        /// The button collision names double as the yes/no test in TouchEndedProc_Dialog. Only the
        /// left name means yes.
        /// </summary>
        private const string COLNAME_DIALOG_BTN_L = "autobtl_continuebtn_yes";
        private const string COLNAME_DIALOG_BTN_R = "autobtl_continuebtn_no";

        /// <summary>
        /// The rate text and its arrow cursor start here. OpenDialogWindow then moves the cursor to
        /// the right of the text.
        /// </summary>
        private static readonly Vector3 CONTINUE_RATE_TEXT_POSITION = new Vector3(0, -140, -10);

        /// <summary>
        /// Labels for the three summary rows, matched by index with player_exp, pilot_exp and
        /// player_money in SetupIcon. Both must stay three long, because the loop there is
        /// hard-coded to 3.
        /// </summary>
        private static readonly string[] ITEM_TEXT = {
            "BTL_MENU_01"
            ,"BTL_MENU_02"
            ,"BTL_MENU_03"
        };

        private enum State
        {
            None =0,
            Open,
            Wait,
            Close
        }

        private State m_State = State.None;
        private GameObject m_ConfirmWnd;
        private MenuSprite m_GetItemWindow;

        private MenuDialogBtn m_ConfirmBtnL;
        private MenuDialogBtn m_ConfirmBtnR;
        private MenuText m_Text;

        private MenuStateResult.ResultInfo m_GetParamInfo;

        /// <summary>
        /// Duration of the current scale animation. Update waits this long before moving from Open
        /// or Close to the next state.
        /// </summary>
        private float m_ChangeSec = 0.0f;
        private float m_Timer = 0.0f;

        private MenuText m_WinRate;
        private MenuSprite m_RateCursor;

        protected BtnCallback m_CallbackProc;

        private List<ResponseItemDataParse.ItemInfo> m_GetItemList = new List<ResponseItemDataParse.ItemInfo>();

        /// <summary>
        /// Keeps references to the caller's list and info, not copies, then builds the whole window
        /// hidden. The caller must fill them before calling.
        /// </summary>
        public static AutoBtlContinueDialog Create(MenuStateResult.ResultInfo info, List<ResponseItemDataParse.ItemInfo> list, GameObject root)
        {
            GameObject go = new GameObject("AutoBtlContinueDialog");
            AutoBtlContinueDialog dialog = go.AddComponent<AutoBtlContinueDialog>();
            dialog.transform.parent = root.transform;
            dialog.transform.localPosition = new Vector3(0, 0, 0);

            dialog.m_GetItemList = list;
            dialog.m_GetParamInfo = info;
            
            dialog.Init();

            return (dialog);
        }

        private void Init()
        {
            CreateDialogWindow();
        }
        
        private void CreateDialogWindow()
        {
            // Builds only once. Every later open reuses these objects and only updates the texts.
            if (m_ConfirmWnd == null)
            {
                m_ConfirmWnd = new GameObject("DialogRoot");
                m_ConfirmWnd.transform.parent = this.gameObject.transform;
                m_ConfirmWnd.transform.localPosition = new Vector3(0, 0, 0);

                GameObject root = m_ConfirmWnd.gameObject;

                MenuSprite node = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
                node.name = "_Dialog";
                node.transform.parent = m_ConfirmWnd.transform;
                // The window frame sits 300 units up inside DialogRoot, and its texts are placed
                // relative to it.
                node.transform.localPosition = new Vector3(0, 300, 0);
                node.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa", 1);

                MenuText text = (MenuSceneBase.InstantiateMenuText(node.gameObject)).GetComponent<MenuText>();
                text.transform.localPosition = new Vector3(0, 140, -10);
                text.SetAlignment(TextAlignment.Center);
                text.SetAnchor(TextAnchor.MiddleCenter);
                text.SetCharacterSize(14.0f);
                text.SetText(StringTable.Instance.GetText("BTL_CONTINUE_01"));

                m_Text = (MenuSceneBase.InstantiateMenuText(node.gameObject)).GetComponent<MenuText>();
                m_Text.transform.localPosition = new Vector3(0, 20, -10);
                m_Text.SetAlignment(TextAlignment.Center);
                m_Text.SetAnchor(TextAnchor.MiddleCenter);
                m_Text.SetLineSpacing(0.9f);
                // Left empty here. OpenDialogWindow fills it with the cost and jewel text.
                m_Text.SetText(string.Empty);

                MenuText wetext = (MenuSceneBase.InstantiateMenuText(node.gameObject)).GetComponent<MenuText>();
                wetext.transform.localPosition = new Vector3(0, -100, -10);
                wetext.SetAlignment(TextAlignment.Center);
                wetext.SetAnchor(TextAnchor.MiddleCenter);
                wetext.SetCharacterSize(10.0f);
                wetext.SetText("コンティニュー後の勝率");
                
                m_RateCursor = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
                m_RateCursor.name = "_RateCursor";
                m_RateCursor.transform.parent = node.transform;
                m_RateCursor.transform.localPosition = CONTINUE_RATE_TEXT_POSITION;
                m_RateCursor.ChangeAnime("ssa/Dialog/assets/shouritu_arrow_anime_1_ssa");
                
                m_WinRate = (MenuSceneBase.InstantiateMenuText(node.gameObject)).GetComponent<MenuText>();
                m_WinRate.transform.localPosition = CONTINUE_RATE_TEXT_POSITION;
                m_WinRate.SetAlignment(TextAlignment.Center);
                m_WinRate.SetAnchor(TextAnchor.MiddleCenter);
                m_WinRate.SetCharacterSize(12.0f);
                m_WinRate.SetText(string.Empty);
                
                // Needs m_ConfirmWnd and m_GetParamInfo to be set, both of which are done before
                // this point.
                SetupIcon();

                m_ConfirmBtnL = new MenuDialogBtn("DialogBtnL", root, true, false);
                m_ConfirmBtnL.CreateCollision(COLNAME_DIALOG_BTN_L);
                // Both buttons share one handler, which tells them apart by collision name.
                m_ConfirmBtnL.SetDecideCallbackFunc(TouchEndedProc_Dialog);
                m_ConfirmBtnL.SetText("はい");

                m_ConfirmBtnR = new MenuDialogBtn("DialogBtnR", root, true, false);
                m_ConfirmBtnR.CreateCollision(COLNAME_DIALOG_BTN_R);
                m_ConfirmBtnR.SetDecideCallbackFunc(TouchEndedProc_Dialog);
                m_ConfirmBtnR.SetText("いいえ");

                m_ConfirmBtnL.SetPosition(new Vector3(-100, -460, -5));
                m_ConfirmBtnR.SetPosition(new Vector3(100, -460, -5));

                m_ConfirmWnd.transform.localScale = new Vector3(1, 1, 1);
                // Starts hidden. OpenDialogWindow shows it.
                m_ConfirmWnd.gameObject.SetActive(false);
            }
        }
        
        private void Update()
        {
            switch (m_State)
            {
                // After the opening scale time has passed, Wait is entered and the buttons are
                // enabled, so nothing can be pressed while the window is still growing.
                case State.Open:
                    m_Timer += Time.deltaTime;
                    if (m_Timer > m_ChangeSec)
                    {
                        // 動きが止まってからでないとタッチできないように
                        SetState(State.Wait);
                    }

                    break;

                case State.Close:
                    m_Timer += Time.deltaTime;
                    if (m_Timer > m_ChangeSec)
                    {
                        // Hidden only after the shrink time has passed, and then the state becomes
                        // None so IsClose reports true.
                        m_ConfirmWnd.gameObject.SetActive(false);
                        SetState(State.None);
                    }
                    break;
            }
        }

        public void SetFunc(BtnCallback func)
        {
            m_CallbackProc = func;
        }

        // アイコンのセットアップ
        public void SetupIcon()
        {
            // Built once. Calling it again does nothing, even if the reward list has changed.
            if (m_GetItemWindow != null)
                return;

            m_GetItemWindow = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
            m_GetItemWindow.name = "_GetItem";

            m_GetItemWindow.transform.parent = m_ConfirmWnd.transform;
            m_GetItemWindow.transform.localPosition = new Vector3(0f, -170, 0f);
            m_GetItemWindow.ChangeAnime("ssa/Dialog/assets/BTL_menu_anime_1_ssa", 1);

            int i = 0;

            // Same order as ITEM_TEXT, so each value sits beside its label.
            int[] num = { m_GetParamInfo.player_exp, m_GetParamInfo.pilot_exp, m_GetParamInfo.player_money };

            for (i = 0; i < 3; i++)
            {
                MenuText t = MenuSceneBase.InstantiateMenuText(m_GetItemWindow.gameObject).GetComponent<MenuText>();
                // Rows are 55 units apart, at y 210, 155 and 100. Labels are left-aligned at x
                // -220 and values right-aligned at x 220.
                t.transform.localPosition = new Vector3(-220, 210 - (i * 55), -5);
                t.SetAlignment(TextAlignment.Left);
                t.SetAnchor(TextAnchor.MiddleLeft);
                t.ChangeFont("font/Custom/font_typeD");
                t.SetCharacterSize(9.0f);
                t.SetText(StringTable.Instance.GetText(ITEM_TEXT[i]));

                t = (MenuSceneBase.InstantiateMenuText(m_GetItemWindow.gameObject)).GetComponent<MenuText>();
                t.transform.localPosition = new Vector3(220, 210 - (i * 55), -5);
                t.SetAlignment(TextAlignment.Right);
                t.SetAnchor(TextAnchor.MiddleRight);
                t.ChangeFont("font/Custom/font_typeD");
                t.SetCharacterSize(9.0f);
                t.SetText(num[i].ToString());
            }

            i = 0;

            foreach (ResponseItemDataParse.ItemInfo item in m_GetItemList)
            {
                int uvIndex = -1;
                // The rarity overlay frame comes from ParseItemData's adjusted rarity. Types with
                // no rarity set this to -1 below, and no overlay is made for them.
                int rarityUVIndex = item.rarity;
                switch (item.type)
                {
                    case 1: // プレイヤー exp
                        uvIndex = 0;
                        break;
                    case 3: // モビルスーツ
                        uvIndex = 1;
                        break;
                    case 4: // ロボパーツ
                        uvIndex = 2;
                        break;
                    case 6: // ドックタグ
                        uvIndex = 3;
                        break;
                    case 2: // ロボット
                        uvIndex = 4;
                        break;
                    case 14: // キューブ
                        uvIndex = 5;
                        rarityUVIndex = -1;
                        break;
                    case 9: // フレンド
                        uvIndex = 6;
                        rarityUVIndex = -1;
                        break;
                    case 8: // アバター
                        uvIndex = 7;
                        rarityUVIndex = -1;
                        break;
                    case 5: // チップ
                        uvIndex = 8;
                        break;
                    case 13: // ステッカー
                        uvIndex = 9;
                        rarityUVIndex = -1;
                        break;
                    // getquestdataもあるがそれはなんでもいい（クエストID）
                }

                // Five columns 100 apart and rows 110 apart. For example, item 7 gives x = -200 +
                // 2*100 = 0 and y = -40 - 1*110 = -150.
                float x = -200 + (((i % 5) * 100));
                float y = -40 - ((i/5) * 110);

                MenuSprite ms = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
                ms.transform.parent = m_GetItemWindow.transform;
                ms.transform.localPosition = new Vector3(x, y, -10);
                ms.SetPlayAtStart(false);
                ms.ChangeAnime("ssa/Dialog/assets/item_anime_1_ssa", 1);
                // Stops on the frame for the item type, so each icon shows a fixed image instead
                // of playing.
                ms.Stop(uvIndex);

                if (rarityUVIndex != -1)
                {
                    MenuSprite sk = (MenuSceneBase.InstantiateMenuSsSprite()).GetComponent<MenuSprite>();
                    sk.transform.parent = ms.transform;
                    sk.transform.localPosition = new Vector3(0, 0, -10);
                    sk.SetPlayAtStart(false);
                    sk.ChangeAnime("ssa/Dialog/assets/item_rarity_anime_1_ssa", 1);
                    sk.Stop(rarityUVIndex);
                }
                i++;

            }
        }
        
        /// <summary>
        /// Does nothing before the window has been built. Otherwise it refreshes texts every call,
        /// but only replays the opening animation when not already in Wait.
        /// </summary>
        public void OpenDialogWindow(string cost, string rate, float time = 0.2f)
        {
            
            if (m_ConfirmWnd == null)
            {
                return;
            }
            m_ConfirmWnd.gameObject.SetActive(true);
            m_ConfirmWnd.transform.localScale = new Vector3(1, 1, 1);

            m_ConfirmBtnL.SetActive(true);
            m_ConfirmBtnR.SetActive(true);
            
            string text = StringTable.Instance.GetText("BTL_CONTINUE_02");
            // Formats twice. The cost goes into BTL_CONTINUE_02, then BTL_CONTINUE_03 is appended
            // and the whole string is formatted again with the jewel count. So the first part must
            // contain no format items after its first substitution.
            text = string.Format(text, cost);
            text = text + "\n\n" + StringTable.Instance.GetText("BTL_CONTINUE_03");
            text = string.Format(text, UserStatusManager.GetJewal());
            m_Text.SetText(text);
            
            if (rate == "-1")
            {
                rate = "??";
            }

            m_WinRate.SetText(string.Format(StringTable.Instance.GetText("menu_autobtl_win_rate"), rate));

            float width = m_WinRate.GetWidth();
            // Places the arrow 30 units past the right end of the centered text. For example, a
            // 200-wide text puts it at x = 130.
            m_RateCursor.transform.localPosition = new Vector3((width * 0.5f) + 30.0f, -140, -5);

            UtilityFunc.SetLayerRecursively(this.gameObject, LayerMask.NameToLayer("Top"));

            // 入場アニメーションセット 拡張スケール * インスタンスパラメータ適用
            m_ConfirmWnd.transform.localPosition = new Vector3(0, 0, -960);

            // An open window in Wait keeps its size and enabled buttons. Any other state restarts
            // from zero scale and goes back to Open, which disables the buttons until the
            // animation time is up.
            if (m_State != State.Wait)
            {
                m_ConfirmWnd.transform.localScale = new Vector3(0, 0, 1);
                iTween.ScaleTo(m_ConfirmWnd.gameObject, iTween.Hash("x", 1f, "y", 1f, "easeType", "easeOutCubic", "loopType", "none", "time", time, "delay", 0));

                m_ChangeSec = time;
                m_Timer = 0.0f;
                SetState(State.Open);
            }
        }

        /// <summary>
        /// Does nothing before the window has been built. It forces the window active so the shrink
        /// animation is visible, and enters Close, which disables the buttons at once.
        /// </summary>
        public void CloseDialogWindow(float time = 0.15f)
        {
            if (m_ConfirmWnd == null)
            {
                return;
            }
            m_ConfirmWnd.gameObject.SetActive(true);
            iTween.ScaleTo(m_ConfirmWnd.gameObject, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutCubic", "loopType", "none", "time", time, "delay", 0));

            m_ChangeSec = time;
            m_Timer = 0.0f;
            SetState(State.Close);
        }

        public bool IsClose()
        {
            // Also true before the first open, since the initial state is None.
            return (m_State == State.None);
        }
        
        private void TouchEndedProc_Dialog(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            // Only finished touches count. The left button's collision name means yes, and
            // anything else means no.
            if (state != TouchScreen.TouchState.Ended)
            {
                return;
            }

            string name = sprite.GetCollisionName();

            // With no callback set, button presses are ignored.
            if (m_CallbackProc != null)
            {
                m_CallbackProc(name == COLNAME_DIALOG_BTN_L);
            }
        }

        private void SetState(State st)
        {
            m_State = st;

            switch (m_State)
            {
                // Wait is the only state that enables the buttons. Every other state disables
                // them.
                case State.Wait:
                    SetEnable(true);
                    break;
                default:
                    SetEnable(false);
                    break;
            }
        }

        /// <summary>
        /// The parent state also calls this directly to lock the buttons while its own message
        /// dialogs are shown.
        /// </summary>
        public void SetEnable(bool flg)
        {
            m_ConfirmBtnL.SetEnable(flg);
            m_ConfirmBtnR.SetEnable(flg);
        }
    }
}
