/*
 * Runs one robo skill, or a chain burst of several player skills, as a state machine that Update
 * advances one step per frame through m_step. SetRoboSkill records the robo, skill id and level,
 * pauses the battle and sets the step to Init. Update then checks range and moves the camera,
 * opens the player's dialog and builds the skill component through SetSkillComponet from the
 * static tables loaded in Awake. It waits for a yes, no or chain answer; a chain queues each
 * joining player's skill and then runs them in order with extra power. End and EndWait restore the
 * camera, resume the battle, notify the robos, return to Idle and then run callbacks queued by
 * ForceExit; a PvP player's skill waits for AcceptPvpSkillExec before it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// バトルロボスキル管理クラス
/// </summary>
public class BattleRoboSkillManager : MonoBehaviour
{
    /// <summary>
	/// スキルドライバー効果
	/// </summary>
	public enum EffectType
    {
        /// <summary>
        /// Numbering starts at 1 because SetSkillComponet casts the integer parsed from the skill
        /// table's field_effect_id column straight to this enum, so the numbers must match the
        /// table: Attack_1 to Attack_6 are 1 to 6, Defence_1 to Defence_4 are 7 to 10, Heal_1 to
        /// Heal_4 are 11 to 14 and Special_1 to Special_3 are 15 to 17. None (-1) is only the
        /// starting value before a table row is found.
        /// </summary>
        None = -1,
        Attack_1 = 1,
        Attack_2,
        Attack_3,
        Attack_4,
        Attack_5,
        Attack_6,

        Defence_1,
        Defence_2,
        Defence_3,
        Defence_4,

        Heal_1,
        Heal_2,
        Heal_3,
        Heal_4,

        Special_1,
        Special_2,
        Special_3
    }
    /// <summary>
	/// スキルドライバー対象
	/// </summary>
	public enum TargetType
    {
        /// <summary>
        /// Cast from the target_id column of the skill table, so Self is 1 and EnemyAreaB is 9. In
        /// the code shown, SetSkillComponet reads it only for Defence_5, where EnemyAreaB selects
        /// the area speed-down skill instead of the single-target one.
        /// </summary>
        None = -1,
        Self = 1,
        PlayerAreaA,
        PlayerOne,
        PlayerAll,
        PlayerCamp,
        EnemyAreaA,
        EnemyOne,
        EnemyOnRange,
        EnemyAreaB
    }
    /// <summary>
	/// スキルドライバー種類
	/// </summary>
	public enum SkillType
    {
        /// <summary>
        /// Cast from the type_id column, so the numbers are fixed by the table: Attack_1 to
        /// Attack_3 are 1 to 3, Defence_1 to Defence_5 are 4 to 8, Heal_1 to Heal_6 are 9 to 14 and
        /// Special_1 to Special_3 are 15 to 17. A type_id outside these values, or a skill id with
        /// no table row, leaves None, and SetSkillComponet then logs an error and returns null.
        /// </summary>
        None = -1,
        Attack_1 = 1,
        Attack_2,
        Attack_3,
        
        /// <summary>
        /// スキル種類が増える時に「M_skill_list.cs」も増やすように
        /// </summary>
        Defence_1,
        Defence_2,
        Defence_3,
        Defence_4,
        Defence_5,

        Heal_1,
        Heal_2,
        Heal_3,
        Heal_4,
        Heal_5,
        Heal_6,

        Special_1,
        Special_2,
        Special_3
    }

    /// <summary>
	/// スキルドライバーステップ
	/// </summary>
	public enum SkillStep
    {
        /// <summary>
        /// The usual path is Init, Start, PlaySkill, End, EndWait and back to Idle. A chain burst
        /// inserts ChainBurstSetStart, ChainBurstSet, ChainBurstTouchWait, ChainBurstExecStart,
        /// ChainBurstExecWait and ChainBurstExec between PlaySkill and End. AreaOver is entered
        /// from Init when a player robo has no target in range.
        /// </summary>
        Idle = 0,
        Init,
        Start,
        PlaySkill,
        ChainBurstSetStart,
        ChainBurstSet,
        ChainBurstTouchWait,
        ChainBurstExecStart,
        ChainBurstExecWait,
        ChainBurstExec,
        End,
        EndWait,

        AreaOver
    }

    /// <summary>
    /// チェインバースト連鎖する円の大きさ
    /// </summary>
    private const float ChainBurstRadius = 30.0f;

    /// <summary>
    /// チェインバーストを繋ぐ猶予時間
    /// </summary>
    private const float ChainBurstSetTime = 20.0f;

    /// <summary>
    /// カメラズームのズーム値
    /// </summary>
    private const float CameraZoomOnSkill = -100;

    /// <summary>
    /// チェインバーストプレイヤー連携アップの値
    /// </summary>
    public float ChainBurstAddValueOnLeaderSkill;

    /// <summary>
    /// チェインバーストプレイヤー連携アップの値
    /// </summary>
    private float[] chainBurstAddValueBase = new float[] { 1.0f, 1.25f, 1.5f, 1.8f, 2.5f };
    /// <summary>
    /// チェインバーストのときのロボ怒り状態による威力変化値
    /// </summary>
    private float[] ChainBurstAngryValue = new float[] { 1, 1.1f, 1.2f, 1.4f };

    /// <summary>
    /// Power multiplier for the skill at position _chainNum of a chain burst: the base table value,
    /// plus ChainBurstAddValueOnLeaderSkill for every position after the leader.
    /// </summary>
    private float ChainBurstAddValue(int _chainNum)
    {
        // Example with ChainBurstAddValueOnLeaderSkill = 0.1: position 0 gives 1.0 with no bonus,
        // position 2 gives 1.5 + 0.1 = 1.6. chainBurstAddValueBase holds five entries, so
        // _chainNum must stay between 0 and 4.
        return chainBurstAddValueBase[_chainNum] + (_chainNum > 0 ? ChainBurstAddValueOnLeaderSkill : 0);
    }

    /// <summary>
    /// バトルルート
    /// </summary>
    public BattleRoot BattleRoot;

    /// <summary>
    /// バトルマネージャ
    /// </summary>
    public BattleManager BattleManager;

    /// <summary>
    /// スキルオンカメラの位置ずらしオフセット値
    /// </summary>
    Vector3 CameraOffOnSkill = Vector3.back * 30;

    /// <summary>
    /// スキルナビし円
    /// </summary>
    public GameObject SkillNaviCircle;

    /// <summary>
    /// スキルナビレーザー
    /// </summary>
    public GameObject SkillNaviLaser;

    /// <summary>
    /// スキルナビポイント
    /// </summary>
    public GameObject SkillNaviPoint;

    /// <summary>
    /// オンフィルターカメラ
    /// </summary>
    public Camera OnFilterCamera;

    /// <summary>
    /// フィルターカメラ
    /// </summary>
    public Camera FilterCamera;

    /// <summary>
    /// スキルドライバーステップ
    /// </summary>
    SkillStep m_step = SkillStep.Idle;

    /// <summary>
    /// 現在のキャラクター
    /// </summary>
    BattleNormalRobo m_curChara;

    /// <summary>
    /// 現在のスキルドライバーID
    /// </summary>
    int m_curSkillId = -1;

    /// <summary>
    /// 現在のスキルドライバーレベル
    /// </summary>
    int m_curSkillLevel = 1;

    /// <summary>
    /// 現在のスキルドライバー
    /// </summary>
    BattleSkillBase m_curSkill;

    /// <summary>
    /// テンポラリスキルドライバー
    /// </summary>
    BattleSkillBase m_tmpSkill;

    /// <summary>
    /// スキルキャンセルフラグ
    /// </summary>
    bool m_isSkillCancel = false;

    /// <summary>
    /// スキルスキルダイアログ
    /// </summary>
    YesNoSkillDialog m_skillDialog;

    /// <summary>
    /// スキルスキップをしているプレイヤー達
    /// </summary>
    List<BattleNormalRobo> m_playersOnSkillEnableList = new List<BattleNormalRobo> { };

    /// <summary>
    /// デフォカメラポジション
    /// </summary>
    Vector3 m_defCameraPos;

    /// <summary>
    /// 最新タッチプレイヤー
    /// </summary>
    BattlePlayerRobo m_touchPlayerCache = null;

    /// <summary>
    /// エリアオーバーエフェクト
    /// </summary>
    GameObject m_areaOverEffect = null;

    /// <summary>
    /// 権限を貢ぐチェインバースト中フラグ
    /// </summary>
    bool m_onChainBurst = false;

    /// <summary>
    /// チェインバーストキュー
    /// </summary>
    Queue<BattleSkillBase> m_chainBurstQueue = new Queue<BattleSkillBase>();

    /// <summary>
    /// チェインバーストプレイヤーリスト
    /// </summary>
    List<BattleNormalRobo> m_chainBurstPlayerList = new List<BattleNormalRobo>();

    /// <summary>
    /// チェインバーストカウンター
    /// </summary>
    int m_chainBurstCnt;

    /// <summary>
    /// チェインバーストタイマー
    /// </summary>
    ComboTimer m_chainBurstTimer;

    /// <summary>
    /// チェインバーストボタン
    /// </summary>
    BattleButtonAnim m_chainBurstButton;

    /// <summary>
    /// チェインバーストキャラズ
    /// </summary>
    SsSprite m_chainBurstCutin;

    /// <summary>
    /// タッチスキルが発動可能かどうかゲッター
    /// </summary>
    public static bool TouchSkillEnable
    {
        get
        {
            // The getter returns false in every case, so code that checks it never gets touch
            // skills.
            return false;//VSシステム適用分はとりあえず不可に
        }
    }

    /// <summary>
    /// フェイスアイコンのアクティブ監視
    /// </summary>
    bool m_faceIconActive;

    /// <summary>
    /// 強制終了フラグ
    /// </summary>
    bool m_forceExit = false;


    /// <summary>
    /// 外部からキャンセルされた場合のコールバック
    /// </summary>
    Queue<Action> m_funcOnForceExitEndQueue = new Queue<Action>();

    /// <summary>
    /// スキル実行されているか（外部参照用であって実行直後にtrueになるだけでフラグ監視はStepでを推奨）
    /// </summary>
    private bool m_isOnExecSkill;

    /// <summary>
    /// ActivePause中か
    /// </summary>
    private bool m_isDuringActivePause;

    /// <summary>
    /// Raised in PlaySkill when a PvP player's request is sent, and lowered by AcceptPvpSkillExec,
    /// RejectPvpSkillExec or EndWait; the setter is private, so only this class changes it.
    /// </summary>
    public bool IsRequestingPvp { get; private set; }//通信が完了し、実際にスキル発動するまでに時間がかかるため通信中フラグを取っておく（リクエスト成功時にこのフラグが立つ

    /// <summary>
    /// Seconds spent in the AreaOver step; Init resets it to zero and each AreaOver frame adds
    /// Time.deltaTime.
    /// </summary>
    private float m_rangeErrorEffectStartTime;                                  //エフェクタ再生用タイマ
    /// <summary>
    /// AreaOver leaves once the timer passes this value, so the range error effect stays up for
    /// just over 0.4 seconds before the skill is dropped.
    /// </summary>
    private const float SkillRangeErrorEffectTime = 0.4f;                       //エフェクトを出す間隔

    /// <summary>
    /// Pvpスキル実行遅延メソッド
    /// </summary>
    Action<List<GameObject>> m_funcOnSkillExecPvp;

    /// <summary>
    /// スキル実行直前メソッド
    /// </summary>
    Action m_funcOnSkillStart;

    /// <summary>
    /// 指定のターゲット
    /// </summary>
    List<GameObject> m_forceTargetList;


    /// <summary>
    /// スキルデータ読み込み
    /// </summary>
    void Awake()
    {
        // The tables are static, so every manager shares what the latest Awake loaded;
        // SetSkillComponet searches the skill and skill level tables and needs them loaded before
        // it runs.
        s_roboSkillTable = ParameterM_skill.Get();
        s_roboSkillLevelTable = ParameterM_skill_level.Get();
        s_roboSkillTimerTable = ParameterM_skill_timer.Get();
    }

    /// <summary>
    /// 生成
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Each case sets m_step for a later frame, so every transition costs at least one Update;
        // waiting steps such as Start, ChainBurstTouchWait and EndWait simply break until their
        // condition holds.
        switch (m_step)
        {
            case SkillStep.Idle:
                break;

            // Init runs once per SetRoboSkill call, including once for each chain member after the
            // leader.
            case SkillStep.Init:
                //初期化
                m_tmpSkill = m_curChara.GetRoboSkillRangeChecker();

                // A player robo needs a target in range from its range checker to go on;
                // non-player robos skip this check. A player with nothing in range goes to
                // AreaOver.
                if (m_tmpSkill.GetTargetOnRange() != null || (m_curChara is BattlePlayerRobo)==false)
                {
                    // Only the first skill of a sequence saves and locks the camera; a chain
                    // member skips this, so m_defCameraPos keeps the position from before the
                    // chain and End returns there.
                    if (m_onChainBurst == false)
                    {
                        m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;

                        BattleManager.BattleCamera.SetIgnoreMoveArea(true);
                        BattleManager.BattleCamera.Lock(true);
                        BattleManager.BattleCamera.SetZoomLock(true);
                    }

                    // CameraOffOnSkill is 30 units along -Z from the robo; SetSpot moves the
                    // camera there with zoom CameraZoomOnSkill (-100) over 0.2, and Start waits
                    // until IsSetSpot turns false.
                    Vector3 cameraPos = m_curChara.gameObject.transform.position + CameraOffOnSkill;

                    BattleManager.BattleCamera.SetSpot(cameraPos, CameraZoomOnSkill, 0.2f);

                    m_step = SkillStep.Start;
                }
                else
                {
                    Vector3 charaPos = m_curChara.gameObject.transform.position;
                    // GetTotalRange is used as a radius, so the error effect is scaled to twice it
                    // on X and Z; a range of 15 gives a 30 by 30 footprint.
                    float range = m_tmpSkill.GetTotalRange();

                    m_areaOverEffect = BattleEffects.Play("SkillRangeError", charaPos, Quaternion.identity);
                    m_areaOverEffect.transform.localScale = new Vector3(range * 2, 1, range * 2);
                    m_areaOverEffect.layer = m_curChara.gameObject.layer;

                    // Restarts the AreaOver timer for this error.
                    m_rangeErrorEffectStartTime = 0;

                    // Outside a chain nothing else is hidden; inside a chain every floating icon
                    // and camp gauge is hidden while the error shows.
                    if (m_onChainBurst == false)
                    {
                        //キャラだけ
                    }
                    else
                    {
                        //全部
                        SetAllCockpitDisp(false);
                    }

                    m_step = SkillStep.AreaOver;
                }
                break;

            case SkillStep.AreaOver:
                m_rangeErrorEffectStartTime += Time.deltaTime;

                if (m_rangeErrorEffectStartTime > SkillRangeErrorEffectTime)
                {
                    // In a chain, only the member that was out of range is ended, as cancelled;
                    // the remaining candidates get their icons back and the chain keeps waiting
                    // for another touch.
                    if (m_onChainBurst)
                    {
                        m_curChara.OnRoboSkillEnd(true);

                        foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                        {
                            p.CockPit.FloatingIconVisible(true);
                        }

                        m_step = SkillStep.ChainBurstTouchWait;

                        SoundPlayer.PlaySE(Sound.SE.SE077_CB_1);
                    }
                    else
                    {
                        // Outside a chain the request counts as cancelled. It goes straight to
                        // EndWait and skips End; on this path Init neither saved m_defCameraPos
                        // nor locked the camera, yet EndWait still unlocks it and resumes the
                        // battle.
                        m_isSkillCancel = true;

                        m_step = SkillStep.EndWait;
                    }
                }
                break;

            case SkillStep.Start:
                //開始

                if (m_curChara is BattlePlayerRobo)//#プレイヤー
                {
                    // Start can run for several frames while the camera moves, so the dialog is
                    // opened only when there is none or the previous one has closed.
                    if (!m_skillDialog || m_skillDialog.isClose())//#2015-07-30 YesNo.csの設計変更でOpenCloseとAnimation再生が同一ではなくなったためダイアログ取得のために戻り値を保持するように変更
                    {
                        m_skillDialog = PopUpManager.Instance.StartSkillDialog(
                            m_curChara.RoboSkillId,
                            m_curChara.PilotId,
                            m_curChara.PilotRarity,
                            m_curChara.RoboId,
                            m_curChara.RoboSkillLevel,

                            m_onChainBurst
                            );
                    }
                }

	            // Waits for the camera spot set in Init; the dialog check above runs on each
	            // waiting frame but opens the dialog only once.
	            if (BattleManager.BattleCamera.IsSetSpot()) break;

                // Builds the real skill component on this manager's GameObject, since _isChecker
                // is false; SetSkillComponet returns null for unknown types.
                m_curSkill = SetSkillComponet(m_curChara, m_curSkillId, m_curSkillLevel);
                m_curSkill.Robo = m_curChara;
                m_curSkill.BattleManager = BattleManager;

                if (m_curChara is BattlePlayerRobo)
                {
                    //ロボのタイプに合わせてターゲットをフィルター（プレイヤーのみ・NPCは対象外）
                    if (m_onChainBurst == false)
                    {
                        // Only the first skill of a sequence builds the candidate list: the robo
                        // itself, plus each other player robo whose skill is ready and lies within
                        // ChainBurstRadius. Squared distances are compared: 30 squared is 900, so
                        // a robo 29 units away (841) joins and one 31 units away (961) does not.
                        m_playersOnSkillEnableList.Clear();

                        foreach (GameObject obj in BattleManager.PlayerRoboList)
                        {
                            BattlePlayerRobo robo = obj.GetComponent<BattlePlayerRobo>();

                            if (obj == m_curChara.gameObject)
                            {
                                m_playersOnSkillEnableList.Add(robo);
                            }
                            else if (robo.EnableRoboSkill())
                            {
                                Vector3 u = m_curChara.transform.position - obj.transform.position;
                                if (u.sqrMagnitude < ChainBurstRadius * ChainBurstRadius)
                                {
                                    m_playersOnSkillEnableList.Add(robo);
                                }
                            }
                        }

                        // Candidates move to the filter layer that the two filter cameras,
                        // switched on below, render.
                        foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                        {
                            p.SetLayerOnFilter(true);
                        }

                        // The chain option is offered only with at least two candidates, the user
                        // plus one, and never in PvP or in a tutorial that sets NoChainBurst.
                        bool focus = m_playersOnSkillEnableList.Count >= 2;
                        if (BattleTutorialManager.isInTutorial() && BattleTutorialManager.NoChainBurst)
                        {
                            focus = false;
                        }
                        if (BattleManager.IsPVPSystem) focus = false;//PvPの場合はチェインバーストは不使用

                        m_skillDialog.SetOtherActive(focus);

                        //上に浮かせるカメラオン
                        FilterCamera.gameObject.SetActive(true);
                        OnFilterCamera.gameObject.SetActive(true);

                        //スキルキャンセルフラグ初期化
                        m_isSkillCancel = false;
                    }
                    else
                    {
                        // Chain members after the leader get no chain option of their own.
                        m_skillDialog.SetOtherActive(false);
                    }
                }
                else
                {
                    // For a non-player skill the list is emptied, so the player loops in PlaySkill
                    // and the chain steps find nothing to act on.
                    m_playersOnSkillEnableList.Clear();//チェインバースト開始判定用なので必要な処理
                }

                // Hides every floating icon and camp gauge; PlaySkill then shows only the current
                // targets on each frame.
                SetAllCockpitDisp(false);

                m_step = SkillStep.PlaySkill;
                break;

            // Checked every frame while the dialog is open, in this order: yes (or automatic use
            // by a non-player whose skill is not a trigger), no or ForceExit, then the chain
            // option; otherwise the current targets stay shown. The final check ends the sequence
            // once m_curSkill no longer tests true.
            case SkillStep.PlaySkill:

                //ＹＥＳ通常発動
                if ((m_skillDialog && m_skillDialog.isYESImmediate() && m_curSkill.IsSelectTargetPhase() && m_curSkill.GetTargetList().Count > 0) || (!(m_curChara is BattlePlayerRobo) && !m_curSkill.IsTrigger()))
                {
                    //スキル発動決定

                    //当たり対象の元、発動を行った次点に代入される処理
                    Action<List<GameObject>> funcOnSkillExec = (_forceTargetList) =>
                    {
                        // m_funcOnSkillStart is the callback given to SetRoboSkill; it runs before
                        // OnExec.
                        if (m_funcOnSkillStart != null) m_funcOnSkillStart();//モーションの再生など

                        if (m_curChara is BattlePlayerRobo)//#プレイヤーのみ
                        {
                            // For a PvP player this closure runs from AcceptPvpSkillExec, frames
                            // after SetRoboSkill paused the battle, and the skill pause is
                            // broadcast again right before execution.
                            if (BattleManager.IsPVPSystem)
                            {
                                //スキル実行中の移動対応
                                BattleRoot.BroadcastMessage("OnPause", PauseType.Skill, SendMessageOptions.DontRequireReceiver);
                            }
                        }


                        //スキル発動
                        if (_forceTargetList != null)
                        {
                            m_curSkill.SetForceTargetList(_forceTargetList);//フォース実行時はターゲットを上書き
                        }
                        // A non-null force list has already replaced the skill's own targets at
                        // this point.
                        m_curSkill.OnExec();

                        // Outside a chain the skill runs now and the dimming ends; m_isOnExecSkill
                        // becomes true here for single skills, or in ChainBurstExecStart for
                        // chains.
                        if (m_onChainBurst == false)
                        {
                            m_isOnExecSkill = true;

                            foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                            {
                                p.SetLayerOnFilter(false);
                            }
                            //上に浮かせるカメラオフ
                            FilterCamera.gameObject.SetActive(false);
                            OnFilterCamera.gameObject.SetActive(false);
                        }
                        else
                        {
                            // In a chain a confirmed member does not run yet: SetWait(true) holds
                            // it, the camera returns to the leader (entry 0 of
                            // m_chainBurstPlayerList) and ChainBurstSet queues it on the next
                            // frame.
                            m_curSkill.SetWait(true);

                            Vector3 pos = m_chainBurstPlayerList[0].gameObject.transform.position;

                            BattleManager.BattleCamera.SetSpot(pos, CameraZoomOnSkill, 0.2f);

                            m_step = SkillStep.ChainBurstSet;
                        }
                    };

                    // A PvP player's skill does not run here: the closure is stored,
                    // IsRequestingPvp is raised and the request carries targets, position and
                    // facing. The step stays PlaySkill until the closure runs.
                    if (m_curChara is BattlePVPPlayerRobo)
                    {
                        m_funcOnSkillExecPvp = funcOnSkillExec;
                        IsRequestingPvp = true;

                        ((BattlePVPPlayerRobo)m_curChara).OnRoboSkillRequest(m_curSkill.GetTargetList(), m_curChara.gameObject.transform.position, m_curSkill.GetRoboForwardToTarget());
                    }
                    else
                    {
                        // Every other robo runs the closure at once with the force target list
                        // from SetRoboSkill, which may be null.
                        funcOnSkillExec(m_forceTargetList);
                    }

                    // Clears the yes answer and closes the dialog once the skill has been sent or
                    // run.
                    if (m_skillDialog)
                    {
                        m_skillDialog.resetYES();
                        m_skillDialog.Close();
                    }
                }

                //ＮＯ（ターゲットをセットするフェイズなら）
                else if (((m_skillDialog && m_skillDialog.isNOImmediate()) || m_forceExit == true) && m_curSkill.IsSelectTargetPhase())
                {
                    // This branch also serves ForceExit, but only while the skill is in its target
                    // selection phase; at other times the flag waits and EndWait resets it.
                    m_curSkill.OnCancel();

                    if (m_skillDialog)
                    {
                        m_skillDialog.resetNO();
                        m_skillDialog.Close();
                    }

                    //プレイヤー
                    {
                        // A chain member backing out drops only itself: it is ended as cancelled,
                        // the camera returns to the leader and the chain waits for another touch.
                        if (m_onChainBurst)
                        {
                            // バーストスキル連鎖中にキャンセル
                            m_curChara.OnRoboSkillEnd(true);

                            Vector3 leaderPos = m_chainBurstPlayerList[0].gameObject.transform.position;

                            BattleManager.BattleCamera.SetSpot(leaderPos, CameraZoomOnSkill, 0.2f);
                            
                            m_step = SkillStep.ChainBurstTouchWait;
                             SoundPlayer.PlaySE(Sound.SE.SE077_CB_1);
                        }
                        else
                        {
                            {
                                // For a single skill the dimming ends and the cancel is marked;
                                // the step stays PlaySkill, the final check moves it to End once
                                // m_curSkill no longer tests true, and EndWait passes the flag to
                                // OnRoboSkillEnd.
                                foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                                {
                                    p.SetLayerOnFilter(false);
                                }
                                FilterCamera.gameObject.SetActive(false);
                                OnFilterCamera.gameObject.SetActive(false);
                            }

                            m_isSkillCancel = true;
                        }
                    }

                    //スクリプトから強制終了されていた場合は初期化
                    m_forceExit = false;
                }

                //連鎖発動テストの時
                else if (m_skillDialog && m_skillDialog.isOtherImmediate() && (m_curSkill.IsSelectTargetPhase() && m_curSkill.GetTargetList().Count > 0))
                {
                    // The chain option fixes the leader's skill through OnOther and holds it with
                    // SetWait(true); ChainBurstSetStart and ChainBurstSet then make it the first
                    // queued skill.
                    m_curSkill.OnOther();

                    m_curSkill.SetWait(true);

                    if (m_skillDialog)
                    {
                        m_skillDialog.resetOther();
                        m_skillDialog.Close();
                    }

                    // From here SetRoboSkill skips its pause setup and Init skips saving the
                    // camera, until EndWait clears the flag.
                    m_onChainBurst = true;
                    m_step = SkillStep.ChainBurstSetStart;

                    SetAllCockpitDisp(true);

                    //スクリプトから強制終了されていた場合は初期化
                    m_forceExit = false;
                }
                else if (m_curSkill)
                {
                    // While no answer has come, every floating icon and camp gauge except the
                    // current targets is hidden, then the targets are shown.
                    SetAllCockpitDisp(false, m_curSkill.GetTargetList());

                    SetCurSkillTargetCockpitDisp(true);
                }

                // ↑各ボタン中立状態 or ロボのスキル発動処理、 ↓現在のスキルが発動処理を終えた直後のチェック

                //発動終了で戻ってきた場合の処理
                if (!m_curSkill && m_step == SkillStep.PlaySkill)
                {
                    // Runs after the branches above in the same frame, so a skill that finished
                    // during OnExec ends the sequence right away.
                    SetAllCockpitDisp(true);

                    m_step = SkillStep.End;
                }
                break;

            case SkillStep.ChainBurstSetStart:
                //チェインバースト開始
                m_chainBurstTimer = PopUpManager.Instance.StartComboTimer(ChainBurstSetTime);
                m_chainBurstButton = PopUpManager.Instance.DispComboButton();

                //---- チュートリアルでチェインバースト出来ないようにボタンを灰色に ----
                if (BattleTutorialManager.isInTutorial() && BattleTutorialManager.ChainBurstButtonGrayOut)
                {
                    // A tutorial can grey the button out with ChainBurstButtonGrayOut.
                    m_chainBurstButton.SetGrayOut(true);
                }
                //---- ここまで ----

                SoundPlayer.PlaySE(Sound.SE.SE077_CB_1);

                // The queue, player list and counter start empty for each chain; EndWait also
                // clears the player list.
                m_chainBurstQueue.Clear();
                m_chainBurstPlayerList.Clear();

                m_chainBurstCnt = 0;

                Vector3 pos = m_curChara.gameObject.transform.position;

                // Camera moves to the leader's robo for the recruiting phase.
                BattleManager.BattleCamera.SetSpot(pos, CameraZoomOnSkill, 0.2f);

                m_step = SkillStep.ChainBurstSet;
                break;

            case SkillStep.ChainBurstSet:
                // Each member arrives here with its skill held by SetWait(true): the leader from
                // the chain option, later members from the yes closure. Skill and robo are
                // recorded in the same order, so entry 0 of the list is the leader.
                m_chainBurstQueue.Enqueue(m_curSkill);
                m_chainBurstPlayerList.Add(m_curChara);
                m_curChara.SetLayerOnFilter(false);

                // Removing the member shrinks the candidate pool; with none left the timer closes
                // and the chain runs at once, otherwise the remaining candidates are offered.
                m_playersOnSkillEnableList.Remove(m_curChara);

                if (m_playersOnSkillEnableList.Count <= 0)
                {
                    m_chainBurstTimer.Close();

                    m_step = SkillStep.ChainBurstExecStart;
                }
                else
                {
                    m_step = SkillStep.ChainBurstTouchWait;

                    SoundPlayer.PlaySE(Sound.SE.SE077_CB_1);
                }
                break;

            case SkillStep.ChainBurstTouchWait:
                {
                    // Rebuilt every frame: everything except the remaining candidates is hidden,
                    // and each candidate gets its icon, its chain button and the filter layer.
                    List<GameObject> ignoreList = new List<GameObject>();
                    foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                    {
                        ignoreList.Add(p.gameObject);
                    }
                    SetAllCockpitDisp(false, ignoreList);

                    m_chainBurstButton.gameObject.SetActive( true );

                    foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                    {
                        //スキルボタン表示
                        p.CockPit.FloatingIconVisible(true);
                        p.CockPit.SetChainBurstButtonDisp(true);
                    }

                    //---- スキル実行表示と、それ以外を暗くする処理記述 ----
                    foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                    {
                        p.SetLayerOnFilter(true);
                    }
                    //---- ここまで ----

                    foreach (GameObject obj in BattleManager.PlayerRoboList)
                    {
                        BattlePlayerRobo robo = obj.GetComponent<BattlePlayerRobo>();

                        if (!robo.EnableRoboSkill()) continue;

                        //対象コックピット
                        if (robo.CockPit.isSkillButtonTouched())
                        {
                            m_chainBurstButton.gameObject.SetActive( false );

                            foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                            {
                                p.CockPit.SetChainBurstButtonDisp(false);
                            }

                            robo.OnRoboSkillStart();

                            break;
                        }
                    }

                    if (BattleTouch.IsTapTrg() || BattleTouch.IsDragEndTrg())
                    {
                        m_touchPlayerCache = null;
                    }

                    // Timer expiry or the chain button ends recruiting with whatever is queued,
                    // even a single skill.
                    if (m_chainBurstTimer.isTimeOut() || m_chainBurstButton.isPushed == true)
                    {
                        m_chainBurstTimer.Close();
                        m_chainBurstButton.Close();

                        m_step = SkillStep.ChainBurstExecStart;
                    }
                }
                break;

            case SkillStep.ChainBurstExecStart:
                //チュートリアルの為の設定（ターゲットが被らない場合は実行を中断する）
                if (BattleTutorialManager.isInTutorial())
                {
                    // Tutorial only: distinct targets over all queued skills are counted with a
                    // HashSet, so a target shared by two skills counts once, and the tutorial
                    // manager can refuse the chain based on timeout, queue size and that count.
                    HashSet<GameObject> targetHash = new HashSet<GameObject>();
                    foreach (BattleSkillBase cb in m_chainBurstQueue)
                    {
                        List<GameObject> targets = cb.GetTargetList();
                        foreach (GameObject g in targets)
                        {
                            targetHash.Add(g);
                        }
                    }

                    if (!BattleTutorialManager.Instance.CanStartChainBurst(m_chainBurstTimer.isTimeOut(), m_chainBurstQueue.Count, targetHash.Count))
                    {
                        // When refused, the whole chain is dropped without running any queued
                        // skill; since m_onChainBurst stays true, EndWait still ends every queued
                        // player as not cancelled.
                        foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                        {
                            p.SetLayerOnFilter(false);
                        }
                        FilterCamera.gameObject.SetActive(false);
                        OnFilterCamera.gameObject.SetActive(false);

                        m_chainBurstTimer.Close();
                        m_chainBurstButton.Close();

                        foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                        {
                            p.CockPit.SetChainBurstButtonDisp(false);
                        }

                        SetAllCockpitDisp(true);

                        m_step = SkillStep.End;

                        break;
                    }
                }


                //スキル開始　チェインバーストスキル表示
                if(m_chainBurstPlayerList.Count >= 2 )
                {
                    // The cut-in appears only for a chain of two or more skills.
                    m_chainBurstCutin = PopUpManager.Instance.SkillStart(m_chainBurstQueue);
                }
                else
                {
                    // 使用数が一つだった場合はカットイン出さない
                }

                // For chains, m_isOnExecSkill rises here, before the cut-in, rather than at
                // OnExec.
                m_isOnExecSkill = true;
                m_step = SkillStep.ChainBurstExecWait;
                break;
            case SkillStep.ChainBurstExecWait:
                // Waits for the cut-in to finish; when no cut-in is set, the step does not wait.
                if (m_chainBurstCutin && m_chainBurstCutin.IsPlaying()) break;

                // The leader's skill is first in the queue. It is tagged First only in a real
                // chain; a single queued skill is tagged None and gets no boost.
                m_curSkill = m_chainBurstQueue.Dequeue();
                if ( m_chainBurstPlayerList.Count >= 2 )
                {
                    m_curSkill.ChainBurst = BattleSkillBase.ChainBurstType.First;
                }
                else
                {
                    m_curSkill.ChainBurst = BattleSkillBase.ChainBurstType.None;
                }

                //チェインバーストの場合は威力をアップする
                if (m_curSkill.ChainBurst != BattleSkillBase.ChainBurstType.None)
                {
                    // The boost multiplies SkillValueAdd, which already includes the pilot technic
                    // factor. For the leader m_chainBurstCnt is 0, so the factor is 1.0 times the
                    // anger value for the number of dead players; with 2 dead that is 1.0 × 1.2.
                    // ChainBurstAngryValue holds four entries, so the dead count must be 0 to 3.
                    int deadPlayerNum = BattleManager.GetPlayerRoboDeadNum();
                    m_curSkill.SkillValueAdd *= ChainBurstAddValue(m_chainBurstCnt);//リーダーのスキルでブースト
                    m_curSkill.SkillValueAdd *= ChainBurstAngryValue[deadPlayerNum];//怒り度でブースト
                }

                // Releasing the hold lets the skill proceed; m_curChara, the id and the level now
                // follow the running skill.
                m_curSkill.SetWait(false);

                m_curChara = m_curSkill.Robo;
                m_curSkillId = m_curSkill.SkillId;
                m_curSkillLevel = m_curSkill.SkillLevel;

                //かぶせカメラも解除
                foreach (BattlePlayerRobo p in m_playersOnSkillEnableList)
                {
                    // Dimming, timer and button are torn down again here; the timer may already
                    // have closed in ChainBurstSet or ChainBurstTouchWait.
                    p.SetLayerOnFilter(false);
                }
                FilterCamera.gameObject.SetActive(false);
                OnFilterCamera.gameObject.SetActive(false);

                m_chainBurstTimer.Close();
                m_chainBurstButton.Close();

                // コックピット状態処理
                foreach (BattleNormalRobo p in m_playersOnSkillEnableList)
                {
                    p.CockPit.SetChainBurstButtonDisp(false);
                }

                SetAllCockpitDisp(false);
                SetCurSkillTargetCockpitDisp(true);

                // Counts skills started, so the next member gets the next base multiplier.
                m_chainBurstCnt++;
                m_step = SkillStep.ChainBurstExec;
                break;

            case SkillStep.ChainBurstExec:
                //チェインバーストスキル発動中
                if (!m_curSkill)
                {
                    // Once the running skill no longer tests true, the next member starts, tagged
                    // Member and boosted by its position. The second skill uses
                    // ChainBurstAddValue(1) = 1.25 plus the leader bonus, times the anger value.
                    // An empty queue shows the cockpits and ends the sequence.
                    if (m_chainBurstQueue.Count > 0)
                    {
                        int deadPlayerNum = BattleManager.GetPlayerRoboDeadNum();

                        m_curSkill = m_chainBurstQueue.Dequeue();
                        m_curSkill.ChainBurst = BattleSkillBase.ChainBurstType.Member;
                        m_curSkill.SetWait(false);
                        m_curSkill.SkillValueAdd *= ChainBurstAddValue(m_chainBurstCnt);//リーダーのスキルでブースト
                        m_curSkill.SkillValueAdd *= ChainBurstAngryValue[deadPlayerNum];//怒り度でブースト

                        m_curChara = m_curSkill.Robo;
                        m_curSkillId = m_curSkill.SkillId;
                        m_curSkillLevel = m_curSkill.SkillLevel;

                        SetAllCockpitDisp(false);
                        SetCurSkillTargetCockpitDisp(true);

                        m_chainBurstCnt++;
                    }
                    else
                    {
                        SetAllCockpitDisp(true);

                        m_step = SkillStep.End;
                    }
                }
                break;

            case SkillStep.End:
                //終了

                if (BattleManager.IsInGame())
                {
                    // The camera returns to the position saved in Init only while the battle is
                    // still in progress.
                    BattleManager.BattleCamera.SetSpotFromPos(m_defCameraPos, 0.2f);
                }

                m_step = SkillStep.EndWait;
                break;

            case SkillStep.EndWait:
                // Cleanup waits for the camera move to finish. Then the camera is unlocked, the
                // skill pause lifted, the robos told the skill is over, and every field set for
                // this run reset.
                if (!BattleManager.BattleCamera.IsSetSpot())
                {
                    BattleManager.BattleCamera.SetIgnoreMoveArea(false);
                    BattleManager.BattleCamera.UnLock();
                    BattleManager.BattleCamera.SetZoomLock(false);
                    
                    BattleRoot.BroadcastMessage("OnResume", PauseType.Skill, SendMessageOptions.DontRequireReceiver);

                    if (m_onChainBurst)
                    {
                        // Only members queued in ChainBurstSet are in this list, so members who
                        // backed out, already ended as cancelled, are not ended again; the foreach
                        // casts each entry to BattlePlayerRobo.
                        foreach (BattlePlayerRobo p in m_chainBurstPlayerList)
                        {
                            p.OnRoboSkillEnd(false);
                        }

                        m_chainBurstPlayerList.Clear();

                        m_onChainBurst = false;
                    }
                    else
                    {
                        // A single skill passes on the cancel flag set by AreaOver or the no
                        // branch, then clears it for the next run.
                        m_curChara.OnRoboSkillEnd(m_isSkillCancel);
                        m_isSkillCancel = false;
                    }

                    HudLayoutManager.Instance.EnableFaceIconArea(true);

                    m_forceExit = false;

                    m_funcOnSkillExecPvp = null;
                    m_funcOnSkillStart = null;

                    IsRequestingPvp = false;
                    m_isOnExecSkill = false;

                    // The step is Idle before the ForceExit callbacks run, so inside them
                    // IsOnSkill() already returns false.
                    m_step = SkillStep.Idle;

                    while (m_funcOnForceExitEndQueue.Count > 0)
                    {
                        // Queued callbacks run in the order ForceExit received them; null entries
                        // are skipped.
                        Action func = m_funcOnForceExitEndQueue.Dequeue();
                        if (func != null) func();
                    }

                    //スキルコールからの復帰でActivePause中の場合
                    if (m_isDuringActivePause)
                    {
                        //ActivePause再開
                        BattleRoot.BroadcastMessage("OnPause", PauseType.ActivePause, SendMessageOptions.DontRequireReceiver);
                        // ActivePause lifted by SetRoboSkill is restored last, after the skill
                        // pause is gone.
                        m_isDuringActivePause = false;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 全てのコックピットの一時表示設定
    /// </summary>
    /// <param name="_disp"></param>
    void SetAllCockpitDisp(bool _disp, List<GameObject> _ignoreList = null)
    {
        // Floating icons of the cockpits are set through the static BattleCockpit call, then each
        // enemy camp's HP gauge; GameObjects in _ignoreList are skipped, and a null list skips
        // nothing.
        BattleCockpit.SetFloatingIconVisible(_disp, _ignoreList);

        // Camps come from the BattleManager.Instance singleton, not from this component's
        // BattleManager field.
        foreach (BattleCamp camp in global::BattleManager.Instance.EnemyCampList)
        {
            if (_ignoreList != null && _ignoreList.Contains(camp.gameObject))
            {
                //無視リストに登録されていればはじく
                continue;
            }


            // Camps without an HP gauge are passed over.
            if (camp.EnemyCampHpGauge)
            {
                camp.EnemyCampHpGauge.SetDisp(_disp);
            }
        }
    }

    /// <summary>
    /// 対象のターゲットだけを表示
    /// </summary>
    /// <param name="_disp"></param>
    void SetCurSkillTargetCockpitDisp(bool _disp)
    {
        // Does nothing when there is no current skill or it no longer tests true.
        if (!m_curSkill) return;

        // Each target shows its robo cockpit icon when it has a robo with a cockpit, otherwise its
        // camp HP gauge when it is a camp with one; null or destroyed targets are skipped.
        foreach (GameObject _target in m_curSkill.GetTargetList())
        {
            if (_target)
            {
                if (_target.GetComponent<BattleNormalRobo>() && _target.GetComponent<BattleNormalRobo>().CockPit)
                {
                    _target.GetComponent<BattleNormalRobo>().CockPit.FloatingIconVisible(_disp);
                }
                else if (_target.GetComponent<BattleCamp>() && _target.GetComponent<BattleCamp>().EnemyCampHpGauge)
                {
                    _target.GetComponent<BattleCamp>().EnemyCampHpGauge.SetDisp(_disp);
                }
            }
        }
    }

    /// <summary>
    /// Static, so all managers share the tables that Awake fills.
    /// </summary>
    static M_skill[] s_roboSkillTable;
    static M_skill_level[] s_roboSkillLevelTable;
    static M_skill_timer[] s_roboSkillTimerTable;

    /// <summary>
    /// スキルドライバー情報設定
    /// </summary>
    /// <param name="_skillId"></param>
    /// <param name="_skillLevel"></param>
    public BattleSkillBase SetSkillComponet(BattleNormalRobo _robo, int _skillId, int _skillLevel, bool _isChecker = false)
    {
        // The type, target and effect come from the skill row whose id equals the skill id as a
        // string; value1 and value2 come from the level row that matches both id and level. With
        // no matching row they stay None and 0.
        SkillType skillType = SkillType.None;
        TargetType targetType = TargetType.None;
        EffectType effectType = EffectType.None;

        float value1 = 0;
        float value2 = 0;

        // _isChecker puts the new component on the robo's own GameObject, otherwise on this
        // manager's; every call adds a new component.
        GameObject baseSkillSet = _isChecker ? _robo.gameObject : this.gameObject;

        // Linear scan, the first match wins; int.Parse throws if a type column does not hold an
        // integer.
        foreach (M_skill m in BattleRoboSkillManager.s_roboSkillTable)
        {
            if (m.id == _skillId.ToString())
            {
                skillType = (SkillType)(int.Parse(m.type_id));
                targetType = (TargetType)(int.Parse(m.target_id));
                effectType = (EffectType)(int.Parse(m.field_effect_id));

                break;
            }
        }

        // Both the skill id and the level must match; float.Parse throws on text that is not a
        // number.
        foreach (M_skill_level m in BattleRoboSkillManager.s_roboSkillLevelTable)
        {
            if (m.skill_id == _skillId.ToString()
                && m.level == _skillLevel.ToString())
            {
                value1 = float.Parse(m.value1);
                value2 = float.Parse(m.value2);

                break;
            }
        }

        BattleSkillBase skill = null;
        BattleSkillStrongKnife _s_skill_n;
        BattleSkillStrongShot _s_skill_m;
        BattleSkillPowerUp _s_skill_p;
        BattleSkillCrossSlash _s_skill_k;
        BattleSkillLaserBeam _s_skill_j;
        BattleSkillMultiRocket _s_skill_x;
        BattleSkillDefenceUp _s_skill_d;
        // Each case fills the shared fields (id, level, dialog), then the type-specific fields
        // from value1 and value2, and multiplies SkillValueAdd by the pilot's technic. For timed
        // buffs and slows value1 is the duration and value2 the amount; attacks use value1 as a
        // damage factor, heals as an amount.
        switch (skillType)
        {
            case SkillType.Attack_1:
                // Attack_1 chooses by attack style: Kinsetu gets the knife skill, every other
                // style the shot skill.
                switch (_robo.AttackType)
                {
                    case BattleRobo.RoboAttackType.Kinsetu:
                        _s_skill_n = baseSkillSet.AddComponent<BattleSkillStrongKnife>();
                        _s_skill_n.SkillId = _skillId;
                        _s_skill_n.SkillLevel = _skillLevel;
                        _s_skill_n.SkillDialog = m_skillDialog;
                        _s_skill_n.TargetType = BattleSkillPointBase.SkillTargetType.Enemy;
                        _s_skill_n.IgnoreWall = false;
                        _s_skill_n.IncludeCampToTarget = true;
                        // Damage scales the robo's attack value: attack 200 with value1 1.5 gives
                        // 300.
                        _s_skill_n.SkillDamage = _robo.AttackValue * value1;
                        _s_skill_n.SkillValueAdd *= _robo.PilotTechnic;
                        _s_skill_n.SkillRange = _robo.ShotRange;
                        _s_skill_n.Navi = SkillNaviPoint;
                        // Effect Attack_2 gives Triple; every other effect gives Double.
                        if (effectType == EffectType.Attack_2)
                        {
                            _s_skill_n.SkillType = BattleSkillStrongKnife.StrongType.Triple;
                        }
                        else
                        {
                            _s_skill_n.SkillType = BattleSkillStrongKnife.StrongType.Double;
                        }
                        skill = _s_skill_n;
                        break;
                    default:
                        _s_skill_m = baseSkillSet.AddComponent<BattleSkillStrongShot>();
                        _s_skill_m.SkillId = _skillId;
                        _s_skill_m.SkillLevel = _skillLevel;
                        _s_skill_m.SkillDialog = m_skillDialog;
                        _s_skill_m.TargetType = BattleSkillPointBase.SkillTargetType.Enemy;
                        // Of the shot styles, only Syahou ignores walls.
                        _s_skill_m.IgnoreWall = _robo.AttackType == BattleRobo.RoboAttackType.Syahou;
                        _s_skill_m.IncludeCampToTarget = true;
                        _s_skill_m.SkillDamage = _robo.AttackValue * value1;
                        _s_skill_m.SkillValueAdd *= _robo.PilotTechnic;
                        _s_skill_m.SkillRange = _robo.ShotRange;
                        _s_skill_m.Navi = SkillNaviPoint;
                        if (effectType == EffectType.Attack_2)
                        {
                            _s_skill_m.SkillType = BattleSkillStrongShot.StrongType.Triple;
                        }
                        else
                        {
                            _s_skill_m.SkillType = BattleSkillStrongShot.StrongType.Double;
                        }
                        skill = _s_skill_m;
                        break;
                }
                break;

            case SkillType.Attack_2:
                _s_skill_p = baseSkillSet.AddComponent<BattleSkillPowerUp>();
                _s_skill_p.SkillId = _skillId;
                _s_skill_p.SkillLevel = _skillLevel;
                _s_skill_p.SkillDialog = m_skillDialog;
                _s_skill_p.Target = _robo.gameObject;
                // Power up on the caster: value2 is the added damage and value1 its duration.
                _s_skill_p.AddDamageValue = value2;
                _s_skill_p.SkillValueAdd *= _robo.PilotTechnic;
                _s_skill_p.AddDamageTime = value1;

                // Effect Attack_4 enlarges the effect to 1.4 times; any other effect keeps 1.0.
                if (effectType == EffectType.Attack_4)
                {
                    _s_skill_p.EffectScale = 1.4f;
                }
                else
                {
                    _s_skill_p.EffectScale = 1.0f;
                }

                skill = _s_skill_p;
                break;

            // Attack_3 has a skill for each of the three attack styles; any other style logs an
            // error and leaves skill null.
            case SkillType.Attack_3:
                //連打モード
                switch (_robo.AttackType)
                {
                    case BattleRobo.RoboAttackType.Kinsetu:
                        _s_skill_k = baseSkillSet.AddComponent<BattleSkillCrossSlash>();
                        _s_skill_k.SkillId = _skillId;
                        _s_skill_k.SkillLevel = _skillLevel;
                        _s_skill_k.SkillDialog = m_skillDialog;
                        _s_skill_k.Navi = SkillNaviCircle;
                        _s_skill_k.TargetType = BattleSkillCircleBase.SkillTargetType.Enemy;
                        _s_skill_k.IncludeCampToTarget = true;
                        _s_skill_k.SkillDamage = _robo.AttackValue * value1;
                        _s_skill_k.SkillValueAdd *= _robo.PilotTechnic;
                        _s_skill_k.SkillRange = 10.0f;//ShotRange（ShotRangeでは短いとの事で0でなければOKということに・・・）
                        _s_skill_k.SkillRadius = 6.0f;
                        // Effect Attack_6 gives HighDamage and anything else LowDamage; the laser
                        // and rocket cases below use the same rule.
                        if (effectType == EffectType.Attack_6)
                        {
                            _s_skill_k.SkillType = BattleSkillCrossSlash.SkillDamageType.HighDamage;
                        }
                        else
                        {
                            _s_skill_k.SkillType = BattleSkillCrossSlash.SkillDamageType.LowDamage;
                        }
                        skill = _s_skill_k;
                        break;

                    case BattleRobo.RoboAttackType.Jyuugeki:
                        _s_skill_j = baseSkillSet.AddComponent<BattleSkillLaserBeam>();
                        _s_skill_j.SkillId = _skillId;
                        _s_skill_j.SkillLevel = _skillLevel;
                        _s_skill_j.SkillDialog = m_skillDialog;
                        _s_skill_j.Navi = SkillNaviLaser;
                        _s_skill_j.TargetType = BattleSkillLaserBase.SkillTargetType.Enemy;
                        _s_skill_j.IncludeCampToTarget = true;
                        _s_skill_j.SkillDamage = _robo.AttackValue * value1;
                        _s_skill_j.SkillValueAdd *= _robo.PilotTechnic;
                        _s_skill_j.SkillWidthScale = 5.0f;//ShotRangeだと狭いとの事で変更 15->5
                        // Laser length comes from the Jyuugeki attack range rather than the robo's
                        // own ShotRange.
                        _s_skill_j.SkillHeightScale = StageCreater.GetAttackRangeFromType(BattleRobo.RoboAttackType.Jyuugeki);
                        if (effectType == EffectType.Attack_6)
                        {
                            _s_skill_j.SkillType = BattleSkillLaserBeam.SkillDamageType.HighDamage;
                        }
                        else
                        {
                            _s_skill_j.SkillType = BattleSkillLaserBeam.SkillDamageType.LowDamage;
                        }
                        skill = _s_skill_j;
                        break;

                    case BattleRobo.RoboAttackType.Syahou:
                        _s_skill_x = baseSkillSet.AddComponent<BattleSkillMultiRocket>();
                        _s_skill_x.SkillId = _skillId;
                        _s_skill_x.SkillLevel = _skillLevel;
                        _s_skill_x.SkillDialog = m_skillDialog;
                        _s_skill_x.Navi = SkillNaviCircle;
                        _s_skill_x.TargetType = BattleSkillCircleBase.SkillTargetType.Enemy;
                        _s_skill_x.IncludeCampToTarget = true;
                        _s_skill_x.SkillDamage = _robo.AttackValue * value1;
                        _s_skill_x.SkillValueAdd *= _robo.PilotTechnic;
                        // The rocket range takes the value of ChainBurstSetTime, 20.
                        _s_skill_x.SkillRange = ChainBurstSetTime;
                        _s_skill_x.SkillRadius = 10.0f;
                        if (effectType == EffectType.Attack_6)
                        {
                            _s_skill_x.SkillType = BattleSkillMultiRocket.SkillDamageType.HighDamage;
                        }
                        else
                        {
                            _s_skill_x.SkillType = BattleSkillMultiRocket.SkillDamageType.LowDamage;
                        }
                        skill = _s_skill_x;
                        break;    

                    default:
                        Debug.LogError("invalid skillId : " + _skillId + ", skillType : " + skillType);
                        break;
                }
                break;

            case SkillType.Defence_1:
                _s_skill_d = baseSkillSet.AddComponent<BattleSkillDefenceUp>();
                _s_skill_d.SkillId = _skillId;
                _s_skill_d.SkillLevel = _skillLevel;
                _s_skill_d.SkillDialog = m_skillDialog;
                _s_skill_d.Target = _robo.gameObject;

                // Effect Defence_2 gives the high variant, anything else the low one.
                if (effectType == EffectType.Defence_2)
                {
                    _s_skill_d.SkillType = BattleSkillDefenceUp.DefenceUpType.DefenceUpHigh;
                }
                else
                {
                    _s_skill_d.SkillType = BattleSkillDefenceUp.DefenceUpType.DefenceUpLow;
                }

                // value2 is a percentage: 25 becomes 0.25.
                _s_skill_d.AddDefenceValue = value2 / 100.0f;
                _s_skill_d.AddDefenceTime = value1;
                _s_skill_d.SkillValueAdd *= _robo.PilotTechnic;
                skill = _s_skill_d;
                break;

            // Defence_2 to Defence_4 share one NoDamage setup; the inner switch picks the blocked
            // attack style, Kinsetu, Jyuugeki or Syahou in that order. No defence amount is set,
            // only the duration.
            case SkillType.Defence_2:
            case SkillType.Defence_3:
            case SkillType.Defence_4:
                _s_skill_d = baseSkillSet.AddComponent<BattleSkillDefenceUp>();
                _s_skill_d.SkillId = _skillId;
                _s_skill_d.SkillLevel = _skillLevel;
                _s_skill_d.SkillDialog = m_skillDialog;
                _s_skill_d.Target = _robo.gameObject;
                _s_skill_d.SkillType = BattleSkillDefenceUp.DefenceUpType.NoDamage;
                switch (skillType)
                {
                    case SkillType.Defence_2:
                        _s_skill_d.NoDamageType = BattleRobo.RoboAttackType.Kinsetu;
                        break;
                    case SkillType.Defence_3:
                        _s_skill_d.NoDamageType = BattleRobo.RoboAttackType.Jyuugeki;
                        break;
                    case SkillType.Defence_4:
                        _s_skill_d.NoDamageType = BattleRobo.RoboAttackType.Syahou;
                        break;
                }
                _s_skill_d.AddDefenceTime = value1;
                _s_skill_d.SkillValueAdd *= _robo.PilotTechnic;
                skill = _s_skill_d;
                break;

            case SkillType.Defence_5:
                // Defence_5 depends on the target type: EnemyAreaB builds an area slow around the
                // cast point with range 0 and radius 20 (ChainBurstSetTime); any other target
                // builds a single-target slow with the robo's ShotRange that ignores walls.
                if (targetType == TargetType.EnemyAreaB)
                {
                    BattleSkillSpeedDownOnArea _s_skill;

                    _s_skill = baseSkillSet.AddComponent<BattleSkillSpeedDownOnArea>();
                    _s_skill.SkillId = _skillId;
                    _s_skill.SkillLevel = _skillLevel;
                    _s_skill.SkillDialog = m_skillDialog;
                    _s_skill.Navi = SkillNaviCircle;
                    _s_skill.TargetType = BattleSkillCircleBase.SkillTargetType.Enemy;
                    _s_skill.DownSpeedValue = value2;
                    _s_skill.DownSpeedTime = value1;
                    _s_skill.SkillValueAdd *= _robo.PilotTechnic;
                    _s_skill.SkillRange = 0;//0にすればSkillRadiusのみで発動時地点からの球になるyo
                    _s_skill.SkillRadius = ChainBurstSetTime;
                    skill = _s_skill;
                }
                else
                {
                    BattleSkillSpeedDown _s_skill;

                    _s_skill = baseSkillSet.AddComponent<BattleSkillSpeedDown>();
                    _s_skill.SkillId = _skillId;
                    _s_skill.SkillLevel = _skillLevel;
                    _s_skill.SkillDialog = m_skillDialog;
                    _s_skill.TargetType = BattleSkillPointBase.SkillTargetType.Enemy;
                    _s_skill.IgnoreWall = true;
                    _s_skill.DownSpeedValue = value2;
                    _s_skill.DownSpeedTime = value1;
                    _s_skill.SkillValueAdd *= _robo.PilotTechnic;
                    _s_skill.SkillRange = _robo.ShotRange;
                    _s_skill.Navi = SkillNaviPoint;
                    skill = _s_skill;
                }
                break;

            case SkillType.Heal_1:
                BattleSkillHeal _h_skill;
                _h_skill = baseSkillSet.AddComponent<BattleSkillHeal>();
                _h_skill.SkillId = _skillId;
                _h_skill.SkillLevel = _skillLevel;
                _h_skill.SkillDialog = m_skillDialog;
                _h_skill.Target = _robo.gameObject;
                // value1 is truncated to an int: 150.9 becomes 150. Only Heal_1 and Heal_2 effects
                // set SkillType here.
                _h_skill.HealValue = (int)value1;
                _h_skill.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_1:
                        _h_skill.SkillType = BattleSkillHeal.HealType.HealLow;
                        break;
                    case EffectType.Heal_2:
                        _h_skill.SkillType = BattleSkillHeal.HealType.HealHigh;
                        break;
                }
                skill = _h_skill;
                break;

            // Area heal centred on the cast point with range 0 and radius 20 from
            // ChainBurstSetTime.
            case SkillType.Heal_2:
                BattleSkillHealOnArea _h_skill_area;
                _h_skill_area = baseSkillSet.AddComponent<BattleSkillHealOnArea>();
                _h_skill_area.SkillId = _skillId;
                _h_skill_area.SkillLevel = _skillLevel;
                _h_skill_area.SkillDialog = m_skillDialog;
                _h_skill_area.Navi = SkillNaviCircle;
                _h_skill_area.TargetType = BattleSkillCircleBase.SkillTargetType.Player;
                _h_skill_area.HealValue = (int)value1;
                _h_skill_area.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_1:
                        _h_skill_area.SkillType = BattleSkillHealOnArea.HealType.HealLow;
                        break;
                    case EffectType.Heal_2:
                        _h_skill_area.SkillType = BattleSkillHealOnArea.HealType.HealHigh;
                        break;
                }
                _h_skill_area.SkillRange = 0;//0にすればSkillRadiusのみで発動時地点からの球になるyo
                _h_skill_area.SkillRadius = ChainBurstSetTime;

                skill = _h_skill_area;
                break;

            case SkillType.Heal_3:
                BattleSkillCampHeal _h_skill_camp_1;
                _h_skill_camp_1 = baseSkillSet.AddComponent<BattleSkillCampHeal>();
                _h_skill_camp_1.SkillId = _skillId;
                _h_skill_camp_1.SkillLevel = _skillLevel;
                _h_skill_camp_1.SkillDialog = m_skillDialog;
                // Players and NPCs heal their own camp; any other robo heals every enemy camp,
                // added to the component's TargetList.
                if (_robo is BattlePlayerRobo || _robo is BattleNpcRobo)
                {
                    _h_skill_camp_1.Target = BattleManager.PlayerCamp.gameObject;
                }
                else
                {
                    foreach (BattleCamp camp in BattleManager.EnemyCampList)
                    {
                        _h_skill_camp_1.TargetList.Add(camp.gameObject);
                    }
                }
                _h_skill_camp_1.HealValue = (int)value1;
                _h_skill_camp_1.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_3:
                        _h_skill_camp_1.SkillType = BattleSkillCampHeal.HealType.HealLow;
                        break;
                    case EffectType.Heal_4:
                        _h_skill_camp_1.SkillType = BattleSkillCampHeal.HealType.HealHigh;
                        break;
                }
                skill = _h_skill_camp_1;
                break;

            // Same targets as Heal_3, but the effects Heal_3 and Heal_4 select the Charge variants
            // instead of the Heal ones.
            case SkillType.Heal_4:
                BattleSkillCampHeal _h_skill_camp_2;
                _h_skill_camp_2 = baseSkillSet.AddComponent<BattleSkillCampHeal>();
                _h_skill_camp_2.SkillId = _skillId;
                _h_skill_camp_2.SkillLevel = _skillLevel;
                _h_skill_camp_2.SkillDialog = m_skillDialog;
                if (_robo is BattlePlayerRobo || _robo is BattleNpcRobo)
                {
                    _h_skill_camp_2.Target = BattleManager.PlayerCamp.gameObject;
                }
                else
                {
                    foreach (BattleCamp camp in BattleManager.EnemyCampList)
                    {
                        _h_skill_camp_2.TargetList.Add(camp.gameObject);
                    }
                }
                _h_skill_camp_2.HealValue = (int)value1;
                _h_skill_camp_2.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_3:
                        _h_skill_camp_2.SkillType = BattleSkillCampHeal.HealType.ChargeLow;
                        break;
                    case EffectType.Heal_4:
                        _h_skill_camp_2.SkillType = BattleSkillCampHeal.HealType.ChargeHigh;
                        break;
                }
                skill = _h_skill_camp_2;
                break;

            case SkillType.Heal_5:
                BattleSkillHealAll _h_skill_all;
                _h_skill_all = baseSkillSet.AddComponent<BattleSkillHealAll>();
                _h_skill_all.SkillId = _skillId;
                _h_skill_all.SkillLevel = _skillLevel;
                _h_skill_all.SkillDialog = m_skillDialog;
                // Heal_5 targets the whole robo list of the caster's side, player list for players
                // and NPCs, enemy list otherwise.
                if (_robo is BattlePlayerRobo || _robo is BattleNpcRobo)
                {
                    _h_skill_all.TargetList = BattleManager.PlayerRoboList;
                }
                else
                {
                    _h_skill_all.TargetList = BattleManager.EnemyRoboList;
                }
                _h_skill_all.HealValue = (int)value1;
                _h_skill_all.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_1:
                        _h_skill_all.SkillType = BattleSkillHealAll.HealType.HealLow;
                        break;
                    case EffectType.Heal_2:
                        _h_skill_all.SkillType = BattleSkillHealAll.HealType.HealHigh;
                        break;
                }
                skill = _h_skill_all;
                break;

            case SkillType.Heal_6:
                BattleSkillChargeSkillTime _h_skill_budget;
                _h_skill_budget = baseSkillSet.AddComponent<BattleSkillChargeSkillTime>();
                _h_skill_budget.SkillId = _skillId;
                _h_skill_budget.SkillLevel = _skillLevel;
                _h_skill_budget.SkillDialog = m_skillDialog;
                _h_skill_budget.TargetType = BattleSkillPointBase.SkillTargetType.Player;
                _h_skill_budget.IgnoreWall = true;
                // Heal_6 reaches a player at any distance (float.MaxValue range, walls ignored),
                // but IncludeSelfToTarget keeps the caster out.
                _h_skill_budget.SkillRange = float.MaxValue;
                _h_skill_budget.ChargeValue = (int)value1;
                _h_skill_budget.SkillValueAdd *= _robo.PilotTechnic;
                switch (effectType)
                {
                    case EffectType.Heal_1:
                        _h_skill_budget.SkillType = BattleSkillChargeSkillTime.ChargeType.ChargeLow;
                        break;
                    case EffectType.Heal_2:
                        _h_skill_budget.SkillType = BattleSkillChargeSkillTime.ChargeType.ChargeHigh;
                        break;
                }

                _h_skill_budget.IncludeSelfToTarget = false;
                skill = _h_skill_budget;
                break;

            case SkillType.Special_1:
                BattleSkillStopMove _s_skill_stop;
                _s_skill_stop = baseSkillSet.AddComponent<BattleSkillStopMove>();
                _s_skill_stop.SkillId = _skillId;
                _s_skill_stop.SkillLevel = _skillLevel;
                _s_skill_stop.SkillDialog = m_skillDialog;
                _s_skill_stop.Navi = SkillNaviCircle;
                _s_skill_stop.TargetType = BattleSkillCircleBase.SkillTargetType.Enemy;
                _s_skill_stop.StopMoveTime = value1;
                _s_skill_stop.SkillValueAdd *= _robo.PilotTechnic;
                // Stop-move circle centred on the cast point, with the robo's ShotRange as its
                // radius.
                _s_skill_stop.SkillRange = 0;//0にすればSkillRadiusのみで発動時地点からの球になるyo
                _s_skill_stop.SkillRadius = _robo.ShotRange;

                skill = _s_skill_stop;
                break;

            case SkillType.Special_2:
                BattleSkillDeathCarnival _s_skill_carnival;
                _s_skill_carnival = baseSkillSet.AddComponent<BattleSkillDeathCarnival>();
                _s_skill_carnival.SkillId = _skillId;
                _s_skill_carnival.SkillLevel = _skillLevel;
                _s_skill_carnival.SkillDialog = m_skillDialog;
                _s_skill_carnival.Target = _robo.gameObject;
                // value1 is passed through unchanged, with no duration field.
                _s_skill_carnival.DeathCarnivalValue = value1;
                _s_skill_carnival.SkillValueAdd *= _robo.PilotTechnic;
                skill = _s_skill_carnival;
                break;

            case SkillType.Special_3:
                BattleSkillSpeedUp _s_skill_speed;
                _s_skill_speed = baseSkillSet.AddComponent<BattleSkillSpeedUp>();
                _s_skill_speed.SkillId = _skillId;
                _s_skill_speed.SkillLevel = _skillLevel;
                _s_skill_speed.SkillDialog = m_skillDialog;
                _s_skill_speed.Target = _robo.gameObject;
                // Speed up on the caster: value2 is the amount and value1 the duration.
                _s_skill_speed.AddSpeedValue = value2;
                _s_skill_speed.AddSpeedTime = value1;
                _s_skill_speed.SkillValueAdd *= _robo.PilotTechnic;
                skill = _s_skill_speed;
                break;

            default:
                // Unknown types, including None from a missing table row, log an error and the
                // method returns null.
                Debug.LogError("invalid skillId : " + _skillId + ", skillType : " + skillType);
                break;
        }

        return skill;
    }

    public void SetRoboSkill(BattleNormalRobo _robo, int _skillId, int _skillLevel, List<GameObject> _forceTargetList = null, Action _funcOnSkillExec = null)
    {
        // Entry point for every skill; it only records the request and sets Init, and Update does
        // the rest from the next frame.
        m_curChara = _robo;
        m_curSkillId = _skillId;
        m_curSkillLevel = _skillLevel;

        // The first skill of a sequence also resets ForceExit state, stores the force targets and
        // start callback, hides the face icon area and pauses the battle. Chain members skip all
        // this, since the battle is already paused.
        if (m_onChainBurst == false)
        {
            m_forceExit = false;
            m_funcOnForceExitEndQueue.Clear();
            m_forceTargetList = _forceTargetList;
            // A null callback keeps whatever m_funcOnSkillStart already holds; EndWait clears it
            // after each run.
            if (_funcOnSkillExec != null)
            {
                m_funcOnSkillStart = _funcOnSkillExec;
            }
            HudLayoutManager.Instance.EnableFaceIconArea(false);

            // A running ActivePause is lifted and remembered here, and EndWait pauses it again at
            // the end.
            if ((Pauser.CurPauseTypeGrobal & PauseType.ActivePause) == PauseType.ActivePause)
            {
                m_isDuringActivePause = true;

                BattleRoot.BroadcastMessage("OnResume", PauseType.ActivePause, SendMessageOptions.DontRequireReceiver);
            }

            // For PvP players Pauser.IgnorePause is set only around the broadcast and cleared
            // right after it.
            if (m_curChara is BattlePlayerRobo && BattleManager.IsPVPSystem)
            {
                Pauser.IgnorePause = true;
                BattleRoot.BroadcastMessage("OnPause", PauseType.Skill, SendMessageOptions.DontRequireReceiver);
                Pauser.IgnorePause = false;
            }
            else
            {
                BattleRoot.BroadcastMessage("OnPause", PauseType.Skill, SendMessageOptions.DontRequireReceiver);
            }
        }
        m_step = SkillStep.Init;
    }

    /// <summary>
    /// 現在チェインバースト中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsOnChainBurst()
    {
        // True from the chain option in PlaySkill until EndWait finishes.
        return m_onChainBurst;
    }

    /// <summary>
    /// スキル中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsOnSkill()
    {
        // True from SetRoboSkill until EndWait returns to Idle, including the chain and range
        // error steps.
        return !(m_step == SkillStep.Idle);
    }

    /// <summary>
    /// スキル発動準備中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsOnPlayingSkill()
    {
        // True only while PlaySkill waits for an answer, not during Init, Start or the chain
        // steps.
        return m_step == SkillStep.PlaySkill;
    }

    public bool IsOnExecSkill()
    {
        // Raised when a single skill executes or a chain starts executing, and lowered in EndWait.
        return m_isOnExecSkill;
    }

    public SkillStep GetStep()
    {
        return m_step;
    }

    /// <summary>
    /// 現在のスキルを取得
    /// </summary>
    /// <returns></returns>
    public BattleSkillBase GetCurSkill()
    {
        // EndWait does not clear m_curSkill, so after a run this still returns the last skill,
        // which may no longer test true.
        return m_curSkill;
    }

    //外部からスキルを破棄する場合
    public void ForceExit(Action _funcOnSkillEnd = null)
    {
        // During a chain burst the request is ignored and the callback never runs.
        if (m_onChainBurst) return;

        if (m_step == SkillStep.Idle)
        {
            // With no skill running, the callback runs at once.
            if (_funcOnSkillEnd != null) _funcOnSkillEnd();
        }
        else//既にスキルを開始している場合
        {
            if (_funcOnSkillEnd != null)
            {
                // Otherwise the callback waits in the queue until EndWait, and the flag is raised;
                // PlaySkill treats it as a no, and only during target selection.
                m_funcOnForceExitEndQueue.Enqueue(_funcOnSkillEnd);
            }

            m_forceExit = true;
        }
    }

    /// <summary>
    /// Pvpサーバーから返ってきたスキル実行命令を受理
    /// </summary>
    /// <param name="_forceTargetList"></param>
    public void AcceptPvpSkillExec(List<GameObject> _forceTargetList)
    {
        // Runs the stored closure once with the server's target list, which also becomes
        // m_forceTargetList, then drops it; IsRequestingPvp is lowered in either case.
        if (m_funcOnSkillExecPvp != null)
        {
            m_forceTargetList = _forceTargetList;
            m_funcOnSkillExecPvp(m_forceTargetList);
            m_funcOnSkillExecPvp = null;
        }
        else
        {
            Debug.LogError("あり得ない筈。。");
        }

        IsRequestingPvp = false;
    }

    public void RejectPvpSkillExec()//通信エラーで実行できなかった場合はフラグをクリアしておく
    {
        // Drops only the pending closure and the flag; m_step is not changed here.
        m_funcOnSkillExecPvp = null;
        IsRequestingPvp = false;
    }

}
