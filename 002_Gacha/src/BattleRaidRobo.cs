/*
 * Drives a raid boss robot every frame. Update runs the death, sound, effect, animation, parameter
 * and state updates in that order, and LateUpdate then sets animator speed, braking, turn damping
 * and gun-part aiming. UpdateState is a state machine over RoboState: it picks the active AI from
 * AIList, chooses a target, draws a weighted AttackPattern and plays each AttackSet through a step
 * routine for melee, gun, gatling or launcher attacks. Movement goes through a destination queue
 * that RunUpdate turns into NavMeshAgent paths one leg at a time. OnDamage rescales incoming
 * damage, drains a stun gauge on weak-angle hits and switches to the Stun, Damage or RunAway
 * states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Tuning arrives through the public fields and lists before Start runs. Every attackSetId in
/// AttackPatternList must be a valid index into AttackSetList, because the attack code indexes that
/// list directly.
/// </summary>
public class BattleRaidRobo : BattleRobo
{
    #region [public] 定数

    /// <summary>
    /// When HP falls below this fraction of MAXHP, UpdateRoboAnim eases the animator's Weak float
    /// toward 1. With 0.25 and MAXHP 1000, that starts below 250 HP.
    /// </summary>
    public static float WeakIdleHpRate = 0.25f;
    /// <summary>
    /// Spacing of the HP thresholds used by UpdateScar. (int)(1 / 0.25) - 1 gives 3 thresholds, at
    /// 75%, 50% and 25% of MAXHP.
    /// </summary>
    public static float DamageMotionHpRate = 0.25f;
    /// <summary>
    /// Copied into m_navGoalRadius at Start. The Chase state subtracts it, plus one more unit, from
    /// ShotRange to get its stop distance.
    /// </summary>
    const float NavGoalRadius = 3.0f;
    /// <summary>
    /// Per-frame Lerp factor that eases the agent radius back to RoboModel.Radius while the boss
    /// stands or attacks.
    /// </summary>
    const float RadiusOnMoveFadeSpeed = 0.3f;
    /// <summary>
    /// Seconds on one target after which the Shot state may rerun target selection and OnDamage may
    /// switch to whoever hit the boss.
    /// </summary>
    const float TargetLockTime = 5.0f;
    /// <summary>
    /// Seconds of chasing (m_chaseCount) after which the Chase state reruns target selection.
    /// </summary>
    const float ChaseTime = 5.0f;
    /// <summary>
    /// Seconds the Shot state waits, with the target out of range or blocked, before it switches to
    /// Chase.
    /// </summary>
    const float ChaseStartTime = 0.42f;
    /// <summary>
    /// Avoidance priority while standing or attacking. While moving, the agent uses m_navMeshPrio
    /// instead.
    /// </summary>
    const int NavMeshPriority = 90;

    #endregion

    #region [public] メンバー変数

    /// <summary>
    /// Source of the animator, colliders, transform lists and tuning values. Start reads it without
    /// a null check, so it must be assigned before Start.
    /// </summary>
    [NonSerializedAttribute] public BattleRaidBossModel RoboModel;
    [NonSerializedAttribute] public bool IsBoss = true;
    /// <summary>
    /// Optional starting HP. A non-negative value no greater than HP replaces HP at Start; any
    /// other value leaves HP unchanged.
    /// </summary>
    [NonSerializedAttribute] public int HpOnStart = -1;
    /// <summary>
    /// Passed to RaidAttackerManager to look up the damage and stun ratios of a hitting robot.
    /// </summary>
    [NonSerializedAttribute] public int RaidBossId = -1;
    /// <summary>
    /// Seconds a boss that is not shooting may stay on one target before that target is
    /// blacklisted. A negative value turns the timeout off.
    /// </summary>
    [NonSerializedAttribute] public float TargetTimeOutValue = -1;
    [NonSerializedAttribute] public List<BattleShot> BattleShotList;
    [NonSerializedAttribute] public int EnemyId;
    /// <summary>
    /// Drop settings read by OnDeadBomb. A negative category skips the drop.
    /// </summary>
    [NonSerializedAttribute] public int DropItemCatId;
    [NonSerializedAttribute] public int DropItemNum;
    [NonSerializedAttribute] public int DropItemRarity;
    /// <summary>
    /// Rewards added to the battle totals in OnDead.
    /// </summary>
    [NonSerializedAttribute] public int PlayerExp;
    [NonSerializedAttribute] public int PilotExp;
    [NonSerializedAttribute] public int Money;
    /// <summary>
    /// Capacity of the stun gauge. It grows by StunResist after each stun, so each later stun needs
    /// more weak-angle damage.
    /// </summary>
    [NonSerializedAttribute] public int StunMax;
    [NonSerializedAttribute] public int StunResist;
    /// <summary>
    /// Ordered AI priority list. Each frame CurrentAIUpdate takes the first entry whose condition
    /// holds. Start expects at least one entry.
    /// </summary>
    [NonSerializedAttribute] public List<AIType> AIList = new List<AIType>();
    /// <summary>
    /// Attack definitions, indexed by AttackNode.attackSetId.
    /// </summary>
    public List<AttackSet> AttackSetList = new List<AttackSet>();
    /// <summary>
    /// Candidates for the weighted draw in CurrentAttackUpdate.
    /// </summary>
    public List<AttackPattern> AttackPatternList = new List<AttackPattern>();
    [NonSerializedAttribute]
    public RestartActionType RestartAction;

    #endregion

    #region [public] 列挙型
    /// <summary>
    /// Top-level behaviour state, held in m_state and switched by UpdateState, OnDamage and Stun.
    /// </summary>
    public enum RoboState
    {
        Idle,// 行動検討
        Shot,// 射撃、命中あり
        MissShot,//射撃、命中なし
        Chase,// 追跡
        RunAway,// 逃げる
        Stun,// スタン
        Damage,// ダメージ
        Turn,// 旋回
    }

    /// <summary>
    /// Equals the value of AIType.blank (14), one past the last usable AI type.
    /// </summary>
    public static int AITypeMax = 14;
    /// <summary>
    /// CurrentAIUpdate uses blank to mean that no AI has been chosen yet, so a blank entry in
    /// AIList is skipped.
    /// </summary>
    public enum AIType
    {
        Wait,// ホバー状態
        ToCamp,// カンパ優先で攻撃
        ToNearPlayer,// 最も近いプレイヤーロボ優先で攻撃
        ToKinsetu,// 近接タイプがいればターゲット、なければホバー状態
        ToJyuugeki,// 銃撃タイプがいればターゲット、なければホバー状態
        ToSyahou,// 車砲タイプがいればターゲット、なければホバー状態
        ToHighHP,// HPの多いロボがいればターゲット、なければホバー状態
        ToLowHP,// HPの少ないロボがいればターゲット、なければホバー状態
        HelpNearEnemy,// ロボを攻撃してるプレイヤーロボがいればターゲット、なければホバー状態
        /// <summary>
        /// Yields every player as a candidate, but only when no other enemy robot in the battle is
        /// alive.
        /// </summary>
        ToNearOnAllDead,
        HelpCamp,//カンパを攻撃してるプレイヤーロボがいればターゲット、なければホバー状態
        DontMove,// 追わない
        RunAway,// 安全地帯に移動
        RunAwayHarf,// HPが半分以下だったら、安全地帯に移動
        blank,
    }

    /// <summary>
    /// Equals the value of RestartActionType.blank.
    /// </summary>
    public static int RestartActionTypeMax = 2;
    public enum RestartActionType
    {
        None,
        ChangeTarget,
        blank,
    }

    /// <summary>
    /// One timed hit inside a melee AttackSet. Each entry is checked once per play of the trigger
    /// clip, in ShotKinsetu step 4.
    /// </summary>
    public class HitSet
    {
        /// <summary>
        /// Seconds of m_curAttackCnt, counted from the start of the trigger clip, at which this hit
        /// is tested.
        /// </summary>
        public float triggerTime = 0.1f;
        public int attackNum = 1;
        /// <summary>
        /// Multiplier applied on top of the owning AttackSet's damage.
        /// </summary>
        public float damage = 1.0f;
        public float damageRadius;
        public float knockBack;
        /// <summary>
        /// Name of a child transform searched under the model for the hit centre. A null result
        /// falls back to the model's HitTrans entry.
        /// </summary>
        public string centerTransName;
        /// <summary>
        /// Index into RoboModel.AttackEffect for a ground effect at the hit centre. Values outside
        /// the list play nothing.
        /// </summary>
        public int effectId = -1;
        public int se = -1;

        /// <summary>
        /// Set only through the weaponType setter, which derives it from the weapon type, so the
        /// two cannot drift apart.
        /// </summary>
        public BattleRobo.RoboAttackType attackType
        {
            get;
            private set;
        }

        BattleWeaponModel.WeaponType _weaponType;
        public BattleWeaponModel.WeaponType weaponType
        {
            get { return _weaponType; }
            set
            {
                _weaponType = value;
                attackType = StageCreater.GetAttackTypeFromWeaponType(_weaponType);
            }
        }
    }

    /// <summary>
    /// A visual and sound cue that fires when the elapsed time in the trigger clip crosses
    /// triggerTime.
    /// </summary>
    public class EffectSet
    {
        public float triggerTime;
        public string centerTransName;
        public int effectId = -1;
        public int se = -1;
    }

    /// <summary>
    /// One attack. animNumber n selects the animator states "Attack{n}", "Attack{n}_Trigger",
    /// "Attack{n}_Combo" and "Attack{n}_After", and it picks entry n-1 of the model's HitTrans and
    /// HitEffect lists.
    /// </summary>
    public class AttackSet
    {
        public int animNumber = 1;
        public float triggerTime = 0.1f;
        public int attackNum = 1;
        public float damage = 1.0f;
        public float damageRadius;
        /// <summary>
        /// range, minRange and angle are copied into ShotRange, ShotMinRange and ShotAngle when
        /// this attack's node becomes current.
        /// </summary>
        public float range = 10;
        public float minRange;
        public float angle = 10;
        /// <summary>
        /// Wind-up length in seconds. The wind-up clip's speed is set to clip length /
        /// intervalBefore, with a floor of 0.01, so a 2 s clip with 0.5 plays at speed 4.
        /// </summary>
        public float intervalBefore;
        /// <summary>
        /// Recovery wait in seconds after each repeat or volley.
        /// </summary>
        public float intervalAfter = 0.1f;
        public float animSpeed = 1;
        public float knockBack;
        public BattleChara.KnockBackType knockBackType;
        /// <summary>
        /// Size factor used only by ShotSyahou. It multiplies the per-weapon projectile scale.
        /// </summary>
        public float scale = 1.0f;
        /// <summary>
        /// While this attack's trigger clip plays, IsWeakAttack treats every direction as weak.
        /// </summary>
        public bool isWeakAllAngle;
        /// <summary>
        /// When set, the player camp is removed from the target candidates, and a camp target
        /// cancels the node in the Idle state.
        /// </summary>
        public bool ignoreCamp;
        /// <summary>
        /// Area makes launcher volleys land around the boss itself, and it allows an out-of-range
        /// Miss swing.
        /// </summary>
        public StageCreater.WeaponBullets.TargetType targetType;
        public LoopType loopType;
        public HitType hitType;
        /// <summary>
        /// Cap on normal melee hits per player across the whole attack. -1 means no cap.
        /// </summary>
        public int maxHit = -1;

        /// <summary>
        /// When this list is empty, ShotKinsetu uses the attack's own triggerTime, damageRadius and
        /// knockBack as one single hit.
        /// </summary>
        public List<HitSet> hitSetList = new List<HitSet>();
        public List<EffectSet> effectSetList = new List<EffectSet>();
        /// <summary>
        /// Shot emitters for gun and launcher attacks. Emitter i fires from fire transform i.
        /// </summary>
        public List<BattleShot> battleShotList = new List<BattleShot>();

        /// <summary>
        /// Equals the value of LoopType.blank.
        /// </summary>
        public static int LoopTypeMax = 2;
        public enum LoopType
        {
            None,
            /// <summary>
            /// Loop replays only the trigger clip for each repeat (step 6). None returns to the
            /// wind-up for each repeat (step 5).
            /// </summary>
            Loop,
            blank,
        }

        /// <summary>
        /// Equals the value of HitType.blank.
        /// </summary>
        public static int HitTypeMax = 2;
        public enum HitType
        {
            Normal,
            /// <summary>
            /// Tukami hits only robots, stops at the first grabbed target, and defers the damage to
            /// the combo animation.
            /// </summary>
            Tukami,
            blank,
        }

        public BattleRobo.RoboAttackType attackType
        {
            get;
            private set;
        }

        BattleWeaponModel.WeaponType _weaponType;
        public BattleWeaponModel.WeaponType weaponType
        {
            get { return _weaponType; }
            set
            {
                _weaponType = value;
                attackType = StageCreater.GetAttackTypeFromWeaponType(_weaponType);
            }
        }
    }

    /// <summary>
    /// A weighted sequence of attacks. Once drawn, its nodes run in order before another pattern is
    /// drawn.
    /// </summary>
    public class AttackPattern
    {
        public Condition condition;
        public int conditionValue;
        public List<AttackNode> attackNodeList = new List<AttackNode>();
        /// <summary>
        /// Relative draw weight. With weights 3 and 1, the first pattern is chosen three times out
        /// of four.
        /// </summary>
        public int weight = 1;

        public class AttackNode
        {
            /// <summary>
            /// Index into AttackSetList.
            /// </summary>
            public int attackSetId;
            /// <summary>
            /// What the Idle state does when the target is out of range.
            /// </summary>
            public OutRangeType outRangeType;
        }

        /// <summary>
        /// Equals the value of Condition.blank.
        /// </summary>
        public static int ConditionMax = 3;
        public enum Condition
        {
            Always,// 常時
            /// <summary>
            /// conditionValue is a percentage: 50 enables the pattern once HP is below half of
            /// MAXHP.
            /// </summary>
            HpRate, // HP～%で攻撃する。
            /// <summary>
            /// Right after a stun, only AfterStun patterns are eligible; at all other times they
            /// never are.
            /// </summary>
            AfterStun, // スタン直後
            blank,
        }

        /// <summary>
        /// Equals the value of OutRangeType.blank.
        /// </summary>
        public static int OutRangeTypeMax = 3;
        public enum OutRangeType
        {
            None, // 攻撃は行われない
            Chase, // 追跡して行われる
            Miss, // 空振りを行う
            blank,
        }
    }

    #endregion

    #region [private] メンバー変数

    /// <summary>
    /// Current behaviour state. UpdateSound and UpdateEffect read it to stop the stun cues once it
    /// leaves Stun.
    /// </summary>
    RoboState m_state;
    /// <summary>
    /// Smoothed blend written to the animator's Turn float. m_prevTurnAnmVal limits writes to
    /// frames that are turning or still decaying.
    /// </summary>
    float m_turnAnmVal = 0.0f;
    float m_prevTurnAnmVal = 1.0f;
    // 死亡
    int m_deadStep = 0;
    /// <summary>
    /// Death sequence used by UpdateOnDead. Step 0 waits for death, step 1 counts m_deadCnt up to
    /// DeadBombTime, step 2 waits for the bombs and the cutin, and -1 means done.
    /// </summary>
    float m_deadCnt;
    /// <summary>
    /// Last robot to hit the boss while its HP was above zero. It is reported to
    /// BattleManager.OnEnemyDead as the one that defeated the boss.
    /// </summary>
    GameObject m_curAttackerToMe;

    /// <summary>
    /// Loop sound handles. Every path that stops one also sets it back to null, and a new loop may
    /// only start while the handle is null.
    /// </summary>
    LoopSoundHandle m_gatlingSE = null;
    LoopSoundHandle m_stunSE = null;

    GameObject m_downBiriBiriEffect = null;
    /// <summary>
    /// Created once by Stun and reused afterwards. UpdateEffect hides it when the state leaves
    /// Stun.
    /// </summary>
    GameObject m_stanEffect = null;

    /// <summary>
    /// Active AI, recomputed every frame by CurrentAIUpdate.
    /// </summary>
    AIType m_curAI = AIType.Wait;
    /// <summary>
    /// Seconds the current target has been held. It resets when the target changes or when the
    /// target hits the boss.
    /// </summary>
    float m_curTargetCnt = 0.0f;
    float m_chaseWaitCnt = 0.0f;

    /// <summary>
    /// Agent radius captured at Start and used while moving. The stationary states ease toward
    /// RoboModel.Radius instead.
    /// </summary>
    float m_radiusOnMove = 0.0f;
    /// <summary>
    /// Avoidance priority while moving, computed at Start.
    /// </summary>
    int m_navMeshPrio;

    /// <summary>
    /// Run-away destinations. OnDamage sends the front point and rotates it to the back.
    /// </summary>
    Queue<Vector3> m_runAwayPointQueue = new Queue<Vector3>();

    /// <summary>
    /// Seconds in the current chase. Past ChaseTime, target selection runs again.
    /// </summary>
    float m_chaseCount = 0.0f;
    /// <summary>
    /// Seconds since the last chase re-path. The path is refreshed every 0.5 s.
    /// </summary>
    float m_runCount = 0.0f;
    /// <summary>
    /// Seconds since entering Chase. Arrival is accepted only after 0.5 s, and the counter resets
    /// whenever the state is not Chase.
    /// </summary>
    float m_moveCount = 0.0f;

    /// <summary>
    /// m_curDestination is the goal RunUpdate is heading for, and m_prevDestination is the last
    /// goal sent to the agent. Any difference between them triggers a new path.
    /// </summary>
    Vector3 m_curDestination = new Vector3(0, 0, 0);
    Vector3 m_prevDestination = new Vector3(0, 0, 0);
    /// <summary>
    /// Pending destinations that RunUpdate takes when the agent arrives or after a cancelled run.
    /// </summary>
    Queue<Vector3> m_runQueue = new Queue<Vector3>();

    /// <summary>
    /// Target from the previous frame, compared against the current one to detect a target change.
    /// </summary>
    GameObject m_prevShotTarget;

    /// <summary>
    /// Set by CancelRun so that the next RunUpdate dequeues at once instead of waiting for arrival.
    /// Cleared at the end of RunUpdate.
    /// </summary>
    bool m_isCancelRun = false;

    /// <summary>
    /// Raised by TurnToTarget or the turn check during a frame, and cleared in UpdateRoboAnim.
    /// </summary>
    bool m_onTurn = false;
    /// <summary>
    /// Goal saved when a relay trace starts; it is restored after the last relay point.
    /// </summary>
    Vector3 m_swipeGoalPrevRelay = new Vector3();
    bool m_isExistGoalPrevRelay = false;

    /// <summary>
    /// Defeat cutin. While it plays, IsDuringDead holds back the final death step.
    /// </summary>
    SsSprite m_defeatCutin = null;

    /// <summary>
    /// True from the first step of an attack sequence until it finishes or is reset. While set, a
    /// target change is deferred into m_nextShotTarget.
    /// </summary>
    bool m_shotLock = false;
    GameObject m_nextShotTarget = null;

    /// <summary>
    /// Counts down with weak-angle hits, and the boss is stunned at zero or below. It starts at
    /// StunMax.
    /// </summary>
    float m_stunGauge = 0.0f;
    /// <summary>
    /// Seconds since the last stun damage. UpdateParamater uses it to drive gauge regeneration.
    /// </summary>
    float m_stunDamageCnt = 0.0f;

    #endregion

    #region スタン関連

    /// <summary>
    /// Step of StunStateUpdate. It is -1 outside a stun and set to 0 by Stun.
    /// </summary>
    int m_stunStep = -1;
    float m_stunStateCnt = 0.0f;
    #endregion

    #region ガトリング射撃関連

    /// <summary>
    /// Default local rotations of the aiming parts. X parts only pitch and Y parts only yaw toward
    /// the target.
    /// </summary>
    List<Quaternion> m_defGunLocalRotListX = new List<Quaternion>();
    List<Quaternion> m_defGunLocalRotListY = new List<Quaternion>();
    /// <summary>
    /// World and local rotations from the previous LateUpdate, filled on the first LateUpdate.
    /// </summary>
    List<Quaternion> m_prevGunRotListX = new List<Quaternion>();
    List<Quaternion> m_prevGunRotListY = new List<Quaternion>();
    List<Quaternion> m_prevGunLocalRotListX = new List<Quaternion>();
    List<Quaternion> m_prevGunLocalRotListY = new List<Quaternion>();
    /// <summary>
    /// Set by gun attacks while they aim. LateUpdate aims the parts only when this and m_onShot are
    /// both true and the boss is alive.
    /// </summary>
    bool m_rotShotBody = false;
    /// <summary>
    /// Normalized directions from each aiming part to the target centre, refreshed by ShotJyuugeki
    /// and ShotGatling.
    /// </summary>
    List<Vector3> m_shotBodyVecListX = new List<Vector3>();
    List<Vector3> m_shotBodyVecListY = new List<Vector3>();
    #endregion

    /// <summary>
    /// Rotation at the end of the previous LateUpdate, used to damp turning.
    /// </summary>
    Quaternion m_prevRot;
    /// <summary>
    /// Seconds spent running or turning. After DashStartTime, the speed factor m_dashValue starts
    /// to grow.
    /// </summary>
    float m_dashCnt;

    /// <summary>
    /// Set when a stun ends, so the next Idle draw uses only AfterStun patterns. It is consumed on
    /// that frame.
    /// </summary>
    bool m_isAfterStun = false;
    /// <summary>
    /// Seconds spent in the current damage or stun-intro motion, with a 5 s fallback cap.
    /// </summary>
    float m_damageMotionCnt;
    bool m_isPlayRaidDownSE;
    /// <summary>
    /// Spark effects attached at the 50% threshold and hidden on death.
    /// </summary>
    List<GameObject> m_hibanaEffectList = new List<GameObject>();

    #region 移動関連

    /// <summary>
    /// Point the Turn state faces. m_turnDestination is the latest path goal, and
    /// m_nextStateAfterTurn is the state restored once the boss faces it.
    /// </summary>
    Vector3 m_targetOnTurn;
    Vector3 m_turnDestination = new Vector3(0, 0, 0);

    RoboState m_nextStateAfterTurn;
    #endregion

    #region 攻撃エフェクト関連

    /// <summary>
    /// Seconds spent in the trigger clip, plus the value from the previous frame. An EffectSet
    /// fires when the pair straddles its triggerTime.
    /// </summary>
    float m_attackEffectCnt = 0.0f;
    float m_attackEffectCntPrev = 0.0f;
    #endregion
    /// <summary>
    /// Seconds on the same target while not shooting, compared against TargetTimeOutValue.
    /// </summary>
    float m_targetTimeoutCnt = 0;
    /// <summary>
    /// Raised during an isWeakAllAngle attack's trigger clip and cleared in UpdateParamater.
    /// UpdateParamater runs before UpdateState, so the flag stays true until the next frame's
    /// parameter update.
    /// </summary>
    bool m_onWeakAllAngle = false;

    #region 攻撃関連

    /// <summary>
    /// Nodes of the drawn pattern still waiting to run. m_curAttackNode is the one in progress.
    /// </summary>
    Queue<AttackPattern.AttackNode> m_attackNodeQueue = new Queue<AttackPattern.AttackNode>();
    AttackPattern.AttackNode m_curAttackNode = null;
    /// <summary>
    /// Step of the per-type attack routine. 0 starts it and -1 finishes it.
    /// </summary>
    int m_curAttackStep = 0;
    float m_curAttackCnt = 0.0f;
    /// <summary>
    /// Repeats or shots completed in the current attack.
    /// </summary>
    int m_curAttackShotNum = 0;
    /// <summary>
    /// Random starting direction for area launcher volleys.
    /// </summary>
    int m_curAttackRnd = 0;
    #endregion

    /// <summary>
    /// Flags raised by the animation events OnTukamiEndAnim, OnTukamiComboAnim and
    /// OnTukamiComboEndAnim, and polled by ShotKinsetu.
    /// </summary>
    bool m_tukamiEnd = false;
    bool m_tukamiComboTrigger = false;
    bool m_tukamiComboEnd = false;
    /// <summary>
    /// Grabbed targets and their deferred damage callbacks, kept in matching order.
    /// </summary>
    List<GameObject> m_tukamiTargetList = new List<GameObject>();
    List<Action> m_tukamiHitFuncList = new List<Action>();
    /// <summary>
    /// One flag per HitSet of the current attack, set true once that hit has been tested.
    /// </summary>
    List<bool> m_hitSetTriggerList = new List<bool>();
    /// <summary>
    /// Hit counts per entry of BattleManager.PlayerList, indexed the same way, used for the maxHit
    /// cap.
    /// </summary>
    List<int> m_hitNumToPlayerList = new List<int>();
    /// <summary>
    /// True from a grab until its damage callback runs. It blocks stun drain and scar interrupts in
    /// OnDamage.
    /// </summary>
    bool m_onTukami = false;

    #region [public] メンバー関数
    public RoboState GetState()
    {
        return m_state;
    }

    public AIType CurrentAI
    {
        get { return m_curAI; }
    }

    #endregion

    #region [protected] メンバー関数

    /// <summary>
    /// Sets up the boss after the base class. It caches the fire transforms, applies the starting
    /// HP and scars, takes the collider and animator from the model, configures NavMeshAgent radius
    /// and priority, picks the first AI, and prepares the run-away points and default gun
    /// rotations.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_isEnemy = true;

        // Every fire transform gets a StoreTransform entry so that GetShotFireTrans and
        // GetLauncherFireTrans can find it. Null and duplicate transforms are skipped.
        List<Transform> preLoadTransList = new List<Transform>();
        preLoadTransList.Add(gameObject.transform);
        preLoadTransList.AddRange(GetShotFireOriginalTransList());
        preLoadTransList.AddRange(GetLauncherFireOriginalTransList(BattleWeaponModel.WeaponType.Grenade));
        preLoadTransList.AddRange(GetLauncherFireOriginalTransList(BattleWeaponModel.WeaponType.Cannon));
        preLoadTransList.AddRange(GetLauncherFireOriginalTransList(BattleWeaponModel.WeaponType.Missile));
        preLoadTransList.AddRange(GetLauncherFireOriginalTransList(BattleWeaponModel.WeaponType.Rocket));

        foreach (Transform t in preLoadTransList)
        {
            if (t && !(m_storeTransDict.ContainsKey(t)))
            {
                m_storeTransDict.Add(t, new StoreTransform(t));
            }
        }

        // A starting HP above the current HP is ignored.
        if (HpOnStart > HP)
        {
            // エラー
        }
        else if (HpOnStart >= 0)
        {
            HP = HpOnStart;
        }

        // Passing MAXHP as the previous HP applies every scar threshold the starting HP already
        // sits below. With MAXHP 1000 and HP 600, only the 75% scar appears.
        UpdateScar(MAXHP);

        m_kind = CharaKind.RaidBoss;

        // 移動系
        m_navGoalRadius = NavGoalRadius;
        // The gauge starts full.
        m_stunGauge = StunMax;

        TouchCol = RoboModel.TouchCol;
        CenterTrans = RoboModel.SpineTrans;

        RoboModel.AnimEventReceiver = RoboModel.Animator.gameObject.AddComponent<RoboAnimEventReceiver>();
        RoboModel.AnimEventReceiver.SendTarget = gameObject;
        m_animator = RoboModel.Animator;

        // 移動時のNavMeshAgent関連
        m_radiusOnMove = NavMeshAgent.radius;
        m_navMeshPrio = NavMeshAgent.avoidancePriority;    // 移動時に優先度を上げる
        // Unity treats lower avoidance values as more important. Capping at one below the player
        // priority makes the moving boss outrank players.
        m_navMeshPrio = Mathf.Min(BattlePlayerRobo.NavMeshPriority - 1, m_navMeshPrio);

        // TouchColの管理
        if (TouchCol)
        {
            // Rigidbody(or Physic Material)がないと、衝突応答にならず、
            // Raycastless.DisanceRayCastless でキャラ切り替え時に取得できなくなった
            var body = TouchCol.GetComponent<Rigidbody>();
            if (!body)
            {
                body = TouchCol.AddComponent<Rigidbody>();
            }
            // Kinematic, so the physics engine never moves the boss.
            body.isKinematic = true;

            TouchCol.GetComponent<Collider>().enabled = false;  // 現状最前面用のレイキャストを無効にしている
        }

        // 移動時のアニメーション切り替え
        m_runAnmScale = 1.15f / RoboModel.RunAnim.length;

        // AIList should hold at least one entry. An empty list logs an error and falls back to
        // Wait.
        if (AIList.Count > 0)
        {
            m_curAI = AIList[0];
        }
        else
        {
            Debug.LogError("あり得ないはず。。");
            m_curAI = AIType.Wait;
        }

        // 逃げる場所取得
        if (AIList.Contains(AIType.RunAway) || AIList.Contains(AIType.RunAwayHarf))
        {
            // Points are queued in list order starting at a random offset and wrapping around.
            // With four points and offset 2, the order is 2, 3, 0, 1.
            int index = UnityEngine.Random.Range(0, BattleManager.Instance.EventPointList.Count);
            for (int i = 0; i < BattleManager.Instance.DestPointList.Count; i++)
            {
                int n = (i + index) % BattleManager.Instance.DestPointList.Count;
                var point = BattleManager.Instance.DestPointList[n];
                m_runAwayPointQueue.Enqueue(point.gameObject.transform.position);
            }
            if (m_runAwayPointQueue.Count <= 0)
            {
                Debug.LogError("敵AIにRunAwayがセットされていますが、対応する移動ポイントがありません。");
            }
        }

        // ガトリング射撃関連初期化
        for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
        {
            // One aim vector and one default rotation per aiming part, so these lists stay
            // parallel to the model's lists.
            m_shotBodyVecListX.Add(new Vector3());
            m_defGunLocalRotListX.Add(RoboModel.UniqueShotBodyTransListX[i].localRotation);
        }
        for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
        {
            m_shotBodyVecListY.Add(new Vector3());
            m_defGunLocalRotListY.Add(RoboModel.UniqueShotBodyTransListY[i].localRotation);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// Stops both loop sounds with a 0.5 s fade so they do not outlive the boss.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_gatlingSE != null)
        {
            SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
            m_gatlingSE = null;
        }

        if (m_stunSE != null)
        {
            SoundPlayer.StopLoopSE(m_stunSE, 0.5f);
            m_stunSE = null;
        }
    }

    /// <summary>
    /// Order matters. UpdateRoboAnim clears the per-frame run, turn and shot flags before
    /// UpdateState raises them again, and UpdateParamater clears m_onWeakAllAngle before an attack
    /// can raise it.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (m_isDead)
        {
            UpdateOnDead();
        }
        UpdateSound();
        UpdateEffect();
        UpdateRoboAnim();
        UpdateParamater();
        UpdateState();
        UpdateEnd();
    }

    /// <summary>
    /// Runs after animation. It picks the animator speed, applies braking and turn damping, and
    /// then aims or relaxes the gun parts.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();

        // 移動速度から、走る速度を切り替える
        if (IsDead())
        {
            RoboModel.Animator.speed = 1;
        }
        else if (m_runAnmVal >= 0.01f && !m_onShot)
        {
            // Matches the run clip to the move speed: RunSpeed / StepLength / m_runAnmScale, where
            // m_runAnmScale = 1.15 / RunAnim.length. For example, RunSpeed 6, StepLength 3 and a
            // 1.15 s clip give speed 2.
            RoboModel.Animator.speed = RunSpeed / 1 / RoboModel.StepLength / m_runAnmScale;
        }
        else if(m_onTurn && !m_onShot)
        {
            RoboModel.Animator.speed = RoboModel.TurnAnimSpeed;
        }
        else
        {
            // During attacks the attack routines control animator speed, so it is left alone here.
            if (!m_onShot)
            {
                RoboModel.Animator.speed = 1;
            }
        }

        // 走るアニメーションが終わったら持続フラグ
        if (m_runAnmVal < 0.01f || RoboModel.Animator.IsInTransition(0))
        {
            // Turnの時はブレーキをかけない。
            if (!m_onTurn)
            {
                m_onLandAnim = true;
            }
        }

        // m_onLandValue ramps toward 1 by OnLandBrakingVel per frame while braking, and back
        // toward 0 by OnLandReleaseVel otherwise.
        if (m_onLandAnim)
        {
            m_onLandValue += RoboModel.OnLandBrakingVel;
            m_onLandValue = Mathf.Min(m_onLandValue, 1.0f);
        }
        else
        {
            m_onLandValue -= RoboModel.OnLandReleaseVel;
            m_onLandValue = Mathf.Max(m_onLandValue, 0.0f);
        }

        // ブレーキ処理
        if (!IsDead() && !m_isAppearance && !m_isLeave)
        {
            if (m_runAnmVal >= 0.01f)
            {
                if (!RoboModel.IsBoostMove)
                {
                    // 着地後の慣性でずれていく処理
                    Vector3 pos = m_prevPos - gameObject.transform.position;
                    // Moves the boss back toward last frame's position by m_onLandValue. At 0.5,
                    // half of this frame's movement is undone; at 1, all of it is.
                    gameObject.transform.position += pos * m_onLandValue;
                }
            }
            else
            {
                // During play, once the run blend is gone, the boss is held at last frame's
                // position so it cannot drift.
                if (BattleManager.IsInGame())
                {
                    // 最後はパシッと止める
                    gameObject.transform.position = m_prevPos;
                }
            }

        }

        m_prevPos = gameObject.transform.position;

        // 旋回
        if (m_onTurn)
        {
            Debug.Log("m_onLandValue : " + m_onLandValue.ToString());
            // Pulls rotation back toward last frame's by m_onLandValue, which damps how fast a
            // turn can swing.
            gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, m_prevRot, m_onLandValue);
        }

        m_prevRot = gameObject.transform.rotation;

        // ガトリング射撃
        // 初期化
        if (m_prevGunRotListX.Count <= 0)
        {
            // The previous-rotation lists are filled on the first LateUpdate, after animation has
            // posed the parts.
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
            {
                m_prevGunRotListX.Add(RoboModel.UniqueShotBodyTransListX[i].rotation);
            }
        }
        // 初期化
        if (m_prevGunRotListY.Count <= 0)
        {
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
            {
                m_prevGunRotListY.Add(RoboModel.UniqueShotBodyTransListY[i].rotation);
            }
        }
        // 初期化
        if (m_prevGunLocalRotListX.Count <= 0)
        {
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
            {
                m_prevGunLocalRotListX.Add(RoboModel.UniqueShotBodyTransListX[i].localRotation);
            }
        }
        // 初期化
        if (m_prevGunLocalRotListY.Count <= 0)
        {
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
            {
                m_prevGunLocalRotListY.Add(RoboModel.UniqueShotBodyTransListY[i].localRotation);
            }
        }

        // 回転処理
        if (m_rotShotBody && m_onShot && !IsDead())
        {
            // 角度ブレ処理
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
            {
                // Z軸周りの回転を補正
                Quaternion prevRot = RoboModel.UniqueShotBodyTransListX[i].rotation;
                // While a gun attack aims, each X part takes only the pitch, and each Y part only
                // the yaw, of the look rotation toward the target, keeping its other Euler angles.
                // A Lerp factor of 1 yields the look rotation itself.
                Quaternion nextRot = Quaternion.Lerp(m_prevGunRotListX[i], Quaternion.LookRotation(m_shotBodyVecListX[i]), 1.0f);
                Vector3 eulerWork = new Vector3(nextRot.eulerAngles.x, prevRot.eulerAngles.y, prevRot.eulerAngles.z);
                prevRot.eulerAngles = eulerWork;
                RoboModel.UniqueShotBodyTransListX[i].rotation = prevRot;

                m_prevGunRotListX[i] = RoboModel.UniqueShotBodyTransListX[i].rotation;
                m_prevGunLocalRotListX[i] = RoboModel.UniqueShotBodyTransListX[i].localRotation;

            }

            // 角度ブレ処理
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
            {
                // Z軸周りの回転を補正
                Quaternion prevRot = RoboModel.UniqueShotBodyTransListY[i].rotation;
                Quaternion nextRot = Quaternion.Lerp(m_prevGunRotListY[i], Quaternion.LookRotation(m_shotBodyVecListY[i]), 1.0f);
                Vector3 eulerWork = new Vector3(prevRot.eulerAngles.x, nextRot.eulerAngles.y, prevRot.eulerAngles.z);
                prevRot.eulerAngles = eulerWork;
                RoboModel.UniqueShotBodyTransListY[i].rotation = prevRot;

                m_prevGunRotListY[i] = RoboModel.UniqueShotBodyTransListY[i].rotation;
                m_prevGunLocalRotListY[i] = RoboModel.UniqueShotBodyTransListY[i].localRotation;
            }
        }
        else
        {
            // When not aiming, each part moves toward its default local rotation by 0.2% of the
            // remaining gap per frame, again only on its own axis.
            for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
            {
                if (i >= m_prevGunLocalRotListX.Count)
                {
                    break;
                }

                Quaternion prevRot = RoboModel.UniqueShotBodyTransListX[i].localRotation;
                Quaternion nextRot = Quaternion.Lerp(m_prevGunLocalRotListX[i], m_defGunLocalRotListX[i], 0.002f);
                Vector3 eulerWork = new Vector3(nextRot.eulerAngles.x, prevRot.eulerAngles.y, prevRot.eulerAngles.z);
                prevRot.eulerAngles = eulerWork;
                RoboModel.UniqueShotBodyTransListX[i].localRotation = prevRot;

                m_prevGunRotListX[i] = RoboModel.UniqueShotBodyTransListX[i].rotation;
                m_prevGunLocalRotListX[i] = RoboModel.UniqueShotBodyTransListX[i].localRotation;
            }

            for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
            {
                if (i >= m_prevGunLocalRotListY.Count)
                {
                    break;
                }

                Quaternion prevRot = RoboModel.UniqueShotBodyTransListY[i].localRotation;
                Quaternion nextRot = Quaternion.Lerp(m_prevGunLocalRotListY[i], m_defGunLocalRotListY[i], 0.002f);
                Vector3 eulerWork = new Vector3(prevRot.eulerAngles.x, nextRot.eulerAngles.y, prevRot.eulerAngles.z);
                prevRot.eulerAngles = eulerWork;
                RoboModel.UniqueShotBodyTransListY[i].localRotation = prevRot;

                m_prevGunRotListY[i] = RoboModel.UniqueShotBodyTransListY[i].rotation;
                m_prevGunLocalRotListY[i] = RoboModel.UniqueShotBodyTransListY[i].localRotation;
            }
        }

        UpdateStoreTransform();
    }


    /// <summary>
    /// Step 1 adds the death burst after DeadBombTime. Step 2 waits until the bomb queue is empty
    /// and the defeat cutin has stopped, then runs OnDeadBomb and parks at -1 so the sequence never
    /// repeats.
    /// </summary>
    void UpdateOnDead()
    {
        switch (m_deadStep)
        {
            case 0:// 初期化
                if (m_isDead)
                {
                    m_deadStep++;
                }
                break;
            case 1:// 爆発の作成
                if (m_deadCnt >= RoboModel.DeadBombTime)
                {
                    // 爆発
                    AddBomb(8, 1.0f, 5.0f, 0.5f, 0.9f, true, true);
                    m_deadCnt = 0.0f;
                    m_deadStep++;
                }
                else
                {
                    m_deadCnt += Time.deltaTime;
                }
                break;
            case 2:
                if (m_bombQueue.Count <= 0 && !(IsDuringDead()))
                {
                    // Sound分空くので、ここでも止める
                    if (m_downBiriBiriEffect)
                    {
                        BattleEffects.Destroy(m_downBiriBiriEffect);
                    }

                    OnDeadBomb();

                    m_deadStep = -1;
                }
                break;
        }
    }


    /// <summary>
    /// Writes the animator blends from the previous state update, then clears the per-frame run,
    /// turn and shot flags. The whole method is skipped while the object is inactive or frozen by a
    /// skill, which leaves those flags set.
    /// </summary>
    protected virtual void UpdateRoboAnim()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (m_stopMoveOnSkill)
        {
            return;
        }

        // 斜めむき
        if (HP < MAXHP * WeakIdleHpRate)
        {
            // Below WeakIdleHpRate, the Weak blend rises by 10% of the gap each frame (0, 0.1,
            // 0.19, ...). Above it, the blend snaps to 0.
            float weak = RoboModel.Animator.GetFloat("Weak");
            float nextWeak = Mathf.Lerp(weak, 1, 0.1f);
            RoboModel.Animator.SetFloat("Weak", nextWeak);
        }
        else
        {
            RoboModel.Animator.SetFloat("Weak", 0);
        }

        if (NavMeshAgent)
        {
            float nextRunAnmVal = 0.0f;
            // Run jumps straight to 1 while running and otherwise decays by 20% per frame. It is
            // written only while rising or shrinking.
            if (m_onRun)
            {
                nextRunAnmVal = 1.0f;
            }
            else
            {
                nextRunAnmVal = Mathf.Lerp(m_runAnmVal, 0.0f, 0.2f);
            }

            if (m_onRun || m_prevRunAnmVal > nextRunAnmVal)
            {
                m_runAnmVal = nextRunAnmVal;
                RoboModel.Animator.SetFloat("Run", m_runAnmVal);
            }
            m_prevRunAnmVal = m_runAnmVal;

            // Same rise-and-decay scheme as Run, except that the Turn animator state is also
            // forced while turning.
            float nextTurnAnmVal = 0.0f;
            if (m_onTurn)
            {
                nextTurnAnmVal = 1.0f;
                if (!RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Turn"))
                {
                    RoboModel.Animator.Play("Turn");
                }
            }
            else
            {
                nextTurnAnmVal = Mathf.Lerp(m_turnAnmVal, 0.0f, 0.2f);
            }

            if (m_onTurn || m_prevTurnAnmVal > nextTurnAnmVal)
            {
                m_turnAnmVal = nextTurnAnmVal;
                RoboModel.Animator.SetFloat("Turn", m_turnAnmVal);
            }
            m_prevTurnAnmVal = m_turnAnmVal;
        }

        m_onRun = false;
        m_onTurn = false;

        // 攻撃のフラグを切る
        if (!m_onShot && !m_shotLock)
        {
            // Attack parameters reset only when no attack ran this frame and none is locked in
            // progress.
            RoboModel.ResetAnimatorAttackParam();
        }
        m_onShot = false;
    }

    /// <summary>
    /// Runs before UpdateRoboAnim, so it reads last frame's m_onShot. The gatling loop therefore
    /// stops once a full frame passes without Shot being called. The stun loop stops when the state
    /// leaves Stun or the boss dies.
    /// </summary>
    void UpdateSound()
    {
        // 射撃していないとき
        if (!m_onShot)
        {
            // Gatling
            if (m_gatlingSE != null)
            {
                SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
                m_gatlingSE = null;
            }
        }

        if (m_state != RoboState.Stun || IsDead())
        {
            // Stun
            if (m_stunSE != null)
            {
                SoundPlayer.StopLoopSE(m_stunSE, 0.5f);
                m_stunSE = null;
            }
        }
    }

    protected override void UpdateEffect()
    {
        base.UpdateEffect();
        if (m_stanEffect)
        {
            if (m_stanEffect.activeSelf)
            {
                if (m_state != RoboState.Stun || IsDead())
                {
                    m_stanEffect.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Regenerates the stun gauge outside a stun. After StunHealStartTime seconds without stun
    /// damage, it adds StunHealValue, then sets the counter to StartTime - Interval so the next
    /// heal comes Interval seconds later. With values 3, 10 and 1, the gauge gains 10 at 3 s, 4 s,
    /// 5 s and so on, up to StunMax.
    /// </summary>
    protected override void UpdateParamater()
    {
        base.UpdateParamater();

        if (!IsStun())
        {
            float startTime = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.StunHealStartTime));
            float value = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.StunHealValue));
            float interval = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.StunHealInterval));
            if (m_stunDamageCnt >= startTime)
            {
                m_stunGauge += value;
                m_stunGauge = Mathf.Min(m_stunGauge, StunMax);
                m_stunDamageCnt = startTime - interval;
            }
            else
            {
                m_stunDamageCnt += Time.deltaTime;
            }
        }

        // Cleared here every frame; ShotKinsetu raises it again later in the frame while the
        // attack qualifies.
        m_onWeakAllAngle = false;
    }

    /// <summary>
    /// Main behaviour step. It returns early when the boss is dead, stopped, or frozen by a skill;
    /// while frozen, only a stun keeps running. Otherwise it advances movement and AI choice, runs
    /// the current state, then handles dash speed, turn detection, the target timeout and the
    /// target hold time.
    /// </summary>
    protected virtual void UpdateState()
    {
        if (m_isDead)
        {
            // なにもしない
            return;
        }

        if (m_isStop)
        {
            // Outside active play, a locked attack keeps playing out while the boss is stopped.
            if (!BattleManager.IsInGame() && m_shotTarget && m_shotLock)
            {
                Shot(m_shotTarget);
            }
            return;
        }

        if (m_stopMoveOnSkill)
        {
            if (m_state == RoboState.Stun)
            {
                StunStateUpdate();
            }
            return;
        }

        // RunUpdate and CurrentAIUpdate run before the state switch so that it sees this frame's
        // path and AI.
        RunUpdate();
        CurrentAIUpdate();

        switch (m_state)
        {
            case RoboState.Idle:
                // 移動時のNavMeshAgent関連
                NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, RoboModel.Radius, RadiusOnMoveFadeSpeed);
                // The stationary states ease the agent radius toward the model radius by 30% per
                // frame and use the idle avoidance priority.
                NavMeshAgent.avoidancePriority = NavMeshPriority;

                RockonUpdate();

                // m_isAfterStun applies to a single draw and is cleared right after.
                CurrentAttackUpdate(m_isAfterStun);
                m_isAfterStun = false;
                if (m_curAttackNode != null)
                {
                    // 攻撃前移動後、射線を通して攻撃状態にする
                    var attackSet = AttackSetList[m_curAttackNode.attackSetId];

                    // 建物を無視している場合
                    if (attackSet.ignoreCamp && m_shotTarget && m_shotTarget.GetComponent<BattleCamp>())
                    {
                        // はじく
                        m_curAttackNode = null;
                    }
                    else
                    {
                        // ターゲットいない時、いいとこまで移動してから射線を通す
                        switch (m_curAttackNode.outRangeType)
                        {
                            case AttackPattern.OutRangeType.None:
                                // None attacks only if the target lies between ShotMinRange and
                                // ShotRange, passes CheckShotState and has a clear line. Otherwise
                                // the rest of the pattern is dropped and a new one is drawn later.
                                if (m_shotTarget && CheckShotDist(m_shotTarget, ShotRange) && !CheckShotDist(m_shotTarget, ShotMinRange) && CheckShotState(m_shotTarget, true) && CheckShotWall(m_shotTarget))
                                {
                                    m_state = RoboState.Shot;
                                }
                                else
                                {
                                    ResetCurAttackPattern();
                                }
                                break;
                            // Chase passes straight to the Shot state, which starts a chase itself
                            // when the target is out of range.
                            case AttackPattern.OutRangeType.Chase:
                                // ほぼ必ず当たるのでこれでよし。
                                if (m_shotTarget)
                                {
                                    m_state = RoboState.Shot;
                                }
                                break;
                            case AttackPattern.OutRangeType.Miss:
                                // Only melee or area attacks can swing at nothing. Any other type
                                // drops the pattern.
                                if (attackSet.attackType == BattleRobo.RoboAttackType.Kinsetu || attackSet.targetType == StageCreater.WeaponBullets.TargetType.Area)
                                {
                                    m_state = RoboState.MissShot;
                                }
                                else
                                {
                                    Debug.LogWarning("空振りに対応していません : " + attackSet.attackType.ToString());
                                    ResetCurAttackPattern();
                                }
                                break;
                            default:
                                Debug.LogError("invalid type : " + m_curAttackNode.outRangeType.ToString());
                                break;
                        }
                    }
                }
                break;
            case RoboState.Shot:
                // 攻撃中は動かないように
                NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, RoboModel.Radius, RadiusOnMoveFadeSpeed);
                NavMeshAgent.avoidancePriority = NavMeshPriority;

                // Once an attack sequence has started, it plays to the end without range or angle
                // checks. Otherwise targeting reruns when the target is gone or dead, when the AI
                // does not follow targets, or when the target has been held for TargetLockTime.
                if (m_shotTarget && m_shotLock)
                {
                    if (Shot(m_shotTarget))
                    {
                        m_state = RoboState.Idle;
                    }
                }
                else
                {
                    // ターゲットがいなかったら攻撃しない
                    if (!m_shotTarget || m_shotTarget.GetComponent<BattleChara>().IsDead() || m_curAI == AIType.HelpCamp || m_curAI == AIType.DontMove || m_curAI == AIType.RunAway || m_curAI == AIType.RunAwayHarf || m_curTargetCnt >= TargetLockTime)
                    {
                        // ターゲット優先度関連更新
                        RockonUpdate();
                    }

                    if (m_shotTarget && m_curAttackNode != null)
                    {
                        if (CheckShotDist(m_shotTarget, ShotRange) && CheckShotState(m_shotTarget, true) && CheckShotWall(m_shotTarget))
                        {
                            if (CheckShotDist(m_shotTarget, ShotMinRange))
                            {
                                // 最短距離だったら攻撃前移動フラグを落とす
                                // 今はまあ起こる事はないけど余裕を持たせて定義しておく
                                ResetCurAttackPattern();
                            }
                            else
                            {
                                TurnToTarget(m_shotTarget);
                                // Turns first, and fires only when the target is within the attack
                                // angle, which is never treated as narrower than 10 degrees.
                                if (CheckShotAngle(m_shotTarget, Mathf.Max(ShotAngle, 10)))
                                {
                                    if (Shot(m_shotTarget))
                                    {
                                        m_state = RoboState.Idle;
                                    }
                                }
                            }
                        }
                        else if(m_curAI != AIType.DontMove 
                            && m_curAI != AIType.RunAway 
                            && m_curAI != AIType.RunAwayHarf)
                        {
                            // 少しタメてからチェイスに移行。
                            if (m_chaseWaitCnt >= ChaseStartTime)
                            {
                                // m_chaseWaitCnt accumulates over frames spent out of range. After
                                // 0.42 s the state becomes Chase and the counter restarts.
                                m_state = RoboState.Chase;
                                m_chaseWaitCnt = 0.0f;
                            }
                            else
                            {
                                m_chaseWaitCnt += Time.deltaTime;
                            }
                        }
                    }
                    else
                    {
                        m_state = RoboState.Idle;
                    }

                    // ターゲットがいなくなった時とか、色々
                    if (m_state != RoboState.Shot && m_state != RoboState.Chase && m_state != RoboState.Turn)
                    {
                        // Leaving for any state other than Shot, Chase or Turn drops the pattern,
                        // so leftover nodes do not run in a new situation.
                        ResetCurAttackPattern();
                    }
                }
                break;
            // MissShot fires at the target's position even when out of range. A missing target
            // ends it at once.
            case RoboState.MissShot:
                // 攻撃中は動かないように
                NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, RoboModel.Radius, RadiusOnMoveFadeSpeed);
                NavMeshAgent.avoidancePriority = NavMeshPriority;

                // ターゲットの座標に攻撃
                if (!m_shotTarget || Shot(m_shotTarget))
                {
                    m_state = RoboState.Idle;
                }
                break;
            case RoboState.Stun:
                StunStateUpdate();
                break;
            case RoboState.Damage:
                // Waits until the Damage clip reaches 90%, or until 5 s pass without it, then
                // optionally changes target and crossfades to Idle.
                float DamageMotionMaxTime = 5;   // 最大時間で打ち止め
                // 命中動作中は動かないように
                if (!RoboModel.Animator.IsInTransition(0))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Damage") || m_damageMotionCnt >= DamageMotionMaxTime)
                    {
                        if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                        {
                            // ChangeTarget blacklists the current target, then picks uniformly
                            // among the other players that pass CheckShotState. The k-th eligible
                            // player replaces the pick with chance 1 in k, so with three players
                            // each ends up with 1/3. If nobody is eligible, the target stays null.
                            if (RestartAction == RestartActionType.ChangeTarget)
                            {
                                int randomWork = 1;
                                // ターゲットがたまに変わる
                                if (m_shotTarget)
                                {
                                    m_targetBlackList.Clear();
                                    m_targetBlackList.Add(m_shotTarget);
                                    m_shotTarget = null;
                                    m_forceShotTarget = null;
                                }
                                foreach (GameObject p in BattleManager.PlayerList)
                                {
                                    if (m_targetBlackList.Contains(p))
                                    {
                                        continue;
                                    }
                                    if (!CheckShotState(p, true))
                                    {
                                        continue;
                                    }

                                    if (UnityEngine.Random.Range(0, randomWork) == 0)
                                    {
                                        m_shotTarget = p;
                                    }
                                    randomWork++;
                                }
                            }

                            RoboModel.Animator.CrossFade("Idle", 0.2f);

                            m_state = RoboState.Idle;
                        }
                    }
                }

                m_damageMotionCnt += Time.deltaTime;
                break;
            case RoboState.Chase:
                // m_onRun follows whether the agent has a path. The moving states use the captured
                // move radius and the higher moving priority.
                m_onRun = NavMeshAgent.hasPath;

                // 移動時のNavMeshAgent関連
                NavMeshAgent.radius = m_radiusOnMove;
                NavMeshAgent.avoidancePriority = m_navMeshPrio;    // 移動時に優先度を上げる

                // Target selection reruns when the target is lost or the chase has lasted more
                // than ChaseTime.
                bool isShotTimeOver = (!m_shotTarget || m_chaseCount > ChaseTime);
                if (isShotTimeOver)
                {
                    // ターゲット優先度関連更新
                    RockonUpdate();
                }

                if (m_shotTarget)
                {
                    // For example, ShotRange 10 with goal radius 3 gives a stop distance of 6.
                    float shotDist = ShotRange - m_navGoalRadius - 1.0f; // ターゲットのほうにはみ出るように停止位置を設定しているので余裕を持たせる

                    m_chaseCount += Time.deltaTime;

                    // チェイス処理
                    if (m_runCount >= 0.5f)
                    {
                        // Re-paths every 0.5 s. If the agent finished a partial path to a robot,
                        // it heads for the closest NavMesh edge point from that robot's agent,
                        // flattened to y 0 and used only if that point is below 1 unit high.
                        // Otherwise it heads for the target's position.
                        BattleChara chara = m_shotTarget.GetComponent<BattleChara>();
                        if (IsNavMeshAgentArrived() && m_isNavMeshPathPartial && chara as BattleRobo)
                        {
                            // ロボにくっつくことはやめ、中継点で止まってから攻撃する
                            NavMeshHit navHit;
                            if ((chara as BattleRobo).NavMeshAgent.FindClosestEdge(out navHit) && navHit.position.y < 1.0f)
                            {
                                Vector3 pos = new Vector3(navHit.position.x, 0, navHit.position.z);
                                CancelRun(false);
                                m_runQueue.Enqueue(pos);
                                m_runCount = 0.0f;
                            }
                            else
                            {
                                Debug.LogError("invalid path !! navHit.pos : " + navHit.position.ToString());
                            }
                        }
                        else
                        {
                            CancelRun(false);
                            m_runQueue.Enqueue(m_shotTarget.transform.position);
                            m_runCount = 0.0f;
                        }

                    }
                    else
                    {
                        m_runCount += Time.deltaTime;
                    }

                    // Queue処理中に射線が通ったらキャンセル
                    if (CheckShotDist(m_shotTarget, shotDist) && CheckShotWall(m_shotTarget))
                    {
                        // Arrival needs the target inside the stop distance with a clear line, at
                        // least 0.5 s of chasing, and either a footstep this frame, boost
                        // movement, or the Run clip no longer playing, so the boss does not halt
                        // mid-stride.
                        if (m_moveCount >= 0.5f)
                        {
                            if (m_dustTrigger || RoboModel.IsBoostMove || !RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                            {
                                // 到着
                                CancelRun();
                                m_state = RoboState.Shot;
                            }
                        }
                    }
                }
                else if (IsNavMeshAgentArrived() && m_runQueue.Count <= 0)
                {
                    // With no target, the chase ends once the agent has arrived with nothing
                    // queued and the stride has finished.
                    if (m_dustTrigger || RoboModel.IsBoostMove || !RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Run"))
                    {
                        // ターゲットがいなくなったら、とりあえずホバー状態で様子を見る
                        ResetCurAttackPattern();
                        m_state = RoboState.Idle;
                    }
                }

                m_moveCount += Time.deltaTime;
                break;
            case RoboState.RunAway:
                m_onRun = NavMeshAgent.hasPath;

                NavMeshAgent.radius = m_radiusOnMove;
                NavMeshAgent.avoidancePriority = m_navMeshPrio;    // 移動時に優先度を上げる

                // Run-away returns to Idle once the agent arrives with nothing queued.
                if (IsNavMeshAgentArrived() && m_runQueue.Count <= 0)
                {
                    // 到着
                    m_state = RoboState.Idle;
                }
                break;
            case RoboState.Turn:
                // Turns in place until within 10 degrees of the saved point. It then restores the
                // state saved before the turn, after a footstep or once the Turn clip has ended.
                Vector3 targetPos = m_targetOnTurn;
                Vector3 forward = targetPos - gameObject.transform.position;
                forward.Normalize();

                Quaternion prevRotation = Quaternion.LookRotation(gameObject.transform.forward);
                Quaternion nextRotationRot = Quaternion.LookRotation(forward);
                if (Quaternion.Angle(prevRotation, nextRotationRot) < 10)
                {
                    // アニメーション持続
                    if (m_dustTrigger || !RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Turn"))
                    {
                        m_state = m_nextStateAfterTurn;
                    }
                }
                else
                {
                    TurnToTarget(targetPos);
                }
                break;
            default:
                break;
        }

        // ターン重視
        if (m_onRun || m_onTurn)
        {
            // After DashStartTime seconds of running or turning, m_dashValue grows each frame by
            // AddSpeedVelOnDash thousandths of itself until it reaches AddSpeedOnDash, where it is
            // clamped; a value of 20 means 2% per frame. Before that point it stays at 1.
            if (m_dashCnt >= float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.DashStartTime)))
            {
                if (m_dashValue < float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddSpeedOnDash)))
                {
                    m_dashValue += m_dashValue * (float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddSpeedVelOnDash)) * 0.001f);
                }
                else
                {
                    m_dashValue = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddSpeedOnDash));
                }
            }
            else
            {
                m_dashValue = 1.0f;
                m_dashCnt += Time.deltaTime;
            }
        }

        // ターンアニメーションへの分岐
        // Run中にこれが走ると姿勢がおかしくなる。。
        if (RoboModel.TurnAngle >= 20)
        {
            // Only models with a TurnAngle of at least 20 use turn animations. The agent drives
            // rotation itself only while the Run clip plays with braking or boost.
            if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Run") && (m_onLandAnim || RoboModel.IsBoostMove))
            {
                NavMeshAgent.updateRotation = true;
            }
            else
            {
                NavMeshAgent.updateRotation = false;
            }

            if (m_state == RoboState.Chase)
            {
                // During a chase, if the boss is not running and the next path goal lies TurnAngle
                // or more off its facing, the path is cancelled and the Turn state runs first,
                // then returns to Chase.
                if (!RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Run") 
                    && !RoboModel.Animator.GetNextAnimatorStateInfo(0).IsName("Run")
                    && m_runAnmVal < 0.01f
                    && m_turnDestination != gameObject.transform.position)
                {
                    Vector3 forward = m_turnDestination - gameObject.transform.position;
                    forward.Normalize();

                    Quaternion prevRotation = Quaternion.LookRotation(gameObject.transform.forward);
                    Quaternion nextRotationRot = Quaternion.LookRotation(forward);
                    if (Quaternion.Angle(prevRotation, nextRotationRot) >= RoboModel.TurnAngle)
                    {
                        m_targetOnTurn = m_turnDestination;
                        CancelRun(true);
                        m_onRun = false;
                        m_nextStateAfterTurn = m_state;
                        m_state = RoboState.Turn;
                    }
                }
            }
        }

        // Leaving Chase resets the move timer and the dash.
        if (m_state != RoboState.Chase)
        {
            m_moveCount = 0.0f;
            m_dashCnt = 0.0f;
            m_dashValue = 1.0f;
        }

        // 攻撃のみしかできないターゲットは攻撃し続ける可能性がある。
        // TargetTimeOutValueが０以上なら、攻撃していない時に、同じ対象につきっぱなしだと、一度ブラックリストに載せる
        if (TargetTimeOutValue >= 0)
        {
            // Any shot resets the timeout. It only counts while the same target is held outside
            // Stun and Damage. A camp target restarts the count instead of being blacklisted; any
            // other target replaces the whole blacklist with itself.
            if (m_onShot)
            {
                m_targetTimeoutCnt = 0.0f;
            }
            else if (m_shotTarget != null
                && m_shotTarget == m_prevShotTarget 
                && m_state != RoboState.Stun
                && m_state != RoboState.Damage)
            {
                m_targetTimeoutCnt += Time.deltaTime;
                if (m_targetTimeoutCnt >= TargetTimeOutValue)
                {
                    // カンパはタイムオーバーで外すの禁止。
                    if (m_shotTarget.GetComponent<BattleCamp>())
                    {
                        m_targetTimeoutCnt = 0.0f;
                    }
                    else if (!m_targetBlackList.Contains(m_shotTarget))
                    {
                        // ずっとターゲットを攻撃し続けている
                        Debug.LogWarning("BlackList add. cnt : " + m_targetTimeoutCnt.ToString() + ", time : " + TargetTimeOutValue.ToString()); 
                        m_targetBlackList.Clear();
                        m_targetBlackList.Add(m_shotTarget);
                    }
                }
            }

            // A target change restarts the count.
            if (m_shotTarget != m_prevShotTarget)
            {
                m_targetTimeoutCnt = 0.0f;
            }
        }

        // ターゲット時間をみて切り替えてるので、使ってなかったら初期化
        if (m_shotTarget == m_prevShotTarget)
        {
            // m_curTargetCnt is the value compared with TargetLockTime in the Shot state and in
            // OnDamage.
            if (m_shotTarget)
            {
                m_curTargetCnt += Time.deltaTime;
            }
        }
        else
        {
            m_curTargetCnt = 0;
        }

        m_prevShotTarget = m_shotTarget;
        // m_dustTrigger marks a footstep event. Clearing it here limits it to the next state
        // update after the event.
        m_dustTrigger = false;
    }

    /// <summary>
    /// Step 0 starts the Damage clip. Step 1 waits until it reaches 90%, or 5 s pass, then plays
    /// the stun SE and the Stun clip. Step 2 starts the spark loop after 0.2 s. Throughout, the
    /// gauge refills at StunMax / StunTime per second, so a stun from an empty gauge lasts StunTime
    /// seconds.
    /// </summary>
    void StunStateUpdate()
    {
        switch (m_stunStep)
        {
            case 0:
                // ダウン移行
                RoboModel.Animator.CrossFade("Damage", 0.1f);
                m_damageMotionCnt = 0.0f;
                m_stunStep++;
                break;
            case 1:
                float DamageMotionMaxTime = 5;   // 最大時間で打ち止め

                // ダウン状態へ移行
                // 命中動作中は動かないように
                if (!RoboModel.Animator.IsInTransition(0))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Damage") || m_damageMotionCnt >= DamageMotionMaxTime)
                    {
                        if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                        {
                            SoundPlayer.PlaySE(Sound.SE.SE085_RAID_STUN);

                            RoboModel.Animator.CrossFade("Stun", 0.2f);
                            m_stunStep++;
                        }
                    }
                }

                m_damageMotionCnt += Time.deltaTime;
                break;
            case 2:
                if (m_stunStateCnt >= 0.2f && m_stunSE == null)
                {
                    m_stunSE = SoundPlayer.PlayLoopSE(Sound.SE.SE086_RAID_SPARK);
                }
                m_stunStateCnt += Time.deltaTime;
                break;
        }

        // 時間でステータスを回復
        if (m_stunGauge >= StunMax)
        {
            // On recovery, StunMax grows by StunResist and the gauge refills to the new maximum.
            // For example, with StunMax 100, StunResist 20 and StunTime 10, the gauge refills at
            // 10 per second for 10 s, and the next stun needs 120 gauge damage.
            StunMax += StunResist;

            if (m_stunSE != null)
            {
                SoundPlayer.StopLoopSE(m_stunSE, 0.5f);
                m_stunSE = null;
            }

            RoboModel.Animator.CrossFade("Idle", 0.2f);
            m_stunGauge = StunMax;
            m_stunStateCnt = 0.0f;
            m_stunStep = -1;

            m_isAfterStun = true;
            m_state = RoboState.Idle;
        }
        else
        {
            float gainVal = (StunMax / float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.StunTime)));
            m_stunGauge += gainVal * Time.deltaTime;
        }
    }

    /// <summary>
    /// Stops the current movement. It abandons any relay trace, optionally clears the agent path,
    /// empties the run queue, and flags RunUpdate to take the next queued point at once. Passing
    /// false keeps the old path until a new destination replaces it.
    /// </summary>
    void CancelRun(bool _resetPath = true)
    {
        if (m_traceRelayStep != TraceRelayStep.None)
        {
            m_traceRelayStep = TraceRelayStep.None;
            m_relayPointsQueue.Clear();
        }

        if (_resetPath && NavMeshAgent.enabled)
        {
            NavMeshAgent.ResetPath();
        }
        m_runQueue.Clear();
        m_isCancelRun = true;
    }

    /// <summary>
    /// Starts a stun from outside UpdateState. It empties the gauge, drops the attack pattern and
    /// the path, adds a burst, shows the stun effect under CenterTrans and enters Stun.
    /// StunStateUpdate then runs from step 0.
    /// </summary>
    public void Stun()
    {
        m_stunGauge = 0.0f;
        m_stunStep = 0;

        ResetCurAttackPattern();
        CancelRun(true);

        AddBomb(3, 0.6f, 5.0f, 0.3f, 0.9f, false, true);

        if (!m_stanEffect)
        {
            m_stanEffect = BattleEffects.Play("RaidStun", Vector3.zero, Quaternion.identity);
            m_stanEffect.transform.parent = CenterTrans;
            m_stanEffect.transform.localPosition = Vector3.zero;
            m_stanEffect.transform.localRotation = Quaternion.identity;
        }
        else
        {
            m_stanEffect.SetActive(true);
        }

        m_state = RoboState.Stun;
    }

    public bool IsStun()
    {
        return m_state == RoboState.Stun;
    }

    public float GetStunGauge()
    {
        return m_stunGauge;
    }

    /// <summary>
    /// 0 right after a stun and 1 when the gauge is full.
    /// </summary>
    public float GetStunRate()
    {
        return m_stunGauge / StunMax;
    }

    /// <summary>
    /// Ignores its arguments and always returns CenterTrans.
    /// </summary>
    public Transform GetNearestBrokenTrans(Vector3 _pos, Vector3 _fwd, float _shotAngle)
    {
        return CenterTrans;
    }

    /// <summary>
    /// Looks up the cached StoreTransform for fire transform _index. It logs and returns null when
    /// no entry exists.
    /// </summary>
    public StoreTransform GetShotFireTrans(int _index)
    {
        Transform shotFireTrans = GetShotFireOriginalTrans(_index);

        if (m_storeTransDict.ContainsKey(shotFireTrans))
        {
            return (m_storeTransDict[shotFireTrans]);
        }

        Debug.LogError("shotFireTrans is not found in storeTransDict!");
        return null;
    }

    /// <summary>
    /// Returns null for an index past the end of the list.
    /// </summary>
    public Transform GetShotFireOriginalTrans(int _index)
    {
        return _index < RoboModel.UniqueShotFireTransList.Count ? RoboModel.UniqueShotFireTransList[_index] : null;
    }

    public List<Transform> GetShotFireOriginalTransList()
    {
        return RoboModel.UniqueShotFireTransList;
    }

    public StoreTransform GetLauncherFireTrans(BattleWeaponModel.WeaponType _weaponType, int _index)
    {
        Transform shotFireTrans = GetLauncherFireOriginalTrans(_weaponType, _index);

        if (m_storeTransDict.ContainsKey(shotFireTrans))
        {
            return (m_storeTransDict[shotFireTrans]);
        }

        Debug.LogError("shotFireTrans is not found in storeTransDict!");
        return null;
    }

    /// <summary>
    /// Only Grenade, Cannon, Missile and Rocket have launcher lists. Any other type logs an error
    /// and returns null.
    /// </summary>
    public Transform GetLauncherFireOriginalTrans(BattleWeaponModel.WeaponType _weaponType, int _index)
    {
        switch (_weaponType)
        {
            case BattleWeaponModel.WeaponType.Grenade:
                return _index < RoboModel.UniqueGrenadeFireTransList.Count ? RoboModel.UniqueGrenadeFireTransList[_index] : null;
            case BattleWeaponModel.WeaponType.Cannon:
                return _index < RoboModel.UniqueCanonShotFireTransList.Count ? RoboModel.UniqueCanonShotFireTransList[_index] : null;
            case BattleWeaponModel.WeaponType.Missile:
                return _index < RoboModel.UniqueMissileShotFireTransList.Count ? RoboModel.UniqueMissileShotFireTransList[_index] : null;
            case BattleWeaponModel.WeaponType.Rocket:
                return _index < RoboModel.UniqueRocketShotFireTransList.Count ? RoboModel.UniqueRocketShotFireTransList[_index] : null;
            default:
                Debug.LogError("invalid weapon type : " + _weaponType.ToString());
                return null;
        }
    }

    public List<Transform> GetLauncherFireOriginalTransList(BattleWeaponModel.WeaponType _weaponType)
    {
        switch (_weaponType)
        {
            case BattleWeaponModel.WeaponType.Grenade:
                return RoboModel.UniqueGrenadeFireTransList;
            case BattleWeaponModel.WeaponType.Cannon:
                return RoboModel.UniqueCanonShotFireTransList;
            case BattleWeaponModel.WeaponType.Missile:
                return RoboModel.UniqueMissileShotFireTransList;
            case BattleWeaponModel.WeaponType.Rocket:
                return RoboModel.UniqueRocketShotFireTransList;
            default:
                Debug.LogError("invalid weapon type : " + _weaponType.ToString());
                return null;
        }
    }

    /// <summary>
    /// Feeds destinations to the NavMeshAgent. A relay trace comes first: it saves the current
    /// goal, walks the relay points, then resumes the saved goal. Otherwise the next run-queue
    /// point is taken on arrival or after CancelRun. A new path is computed only when the goal
    /// changes or when a continued move has no path.
    /// </summary>
    void RunUpdate()
    {
        bool isContinue = false;

        NavMeshAgent.speed = RunSpeed;

        if (m_traceRelayStep != TraceRelayStep.None)
        {
            switch (m_traceRelayStep)
            {
                // スワイプ失敗時の中継点到着用
                case TraceRelayStep.StartRelay:
                    // StartRelay saves and clears any active destination so that it can be resumed
                    // after the relays.
                    if (NavMeshAgent.hasPath)
                    {
                        m_swipeGoalPrevRelay = NavMeshAgent.destination;
                        NavMeshAgent.ResetPath();
                        m_isExistGoalPrevRelay = true;
                    }
                    else
                    {
                        m_isExistGoalPrevRelay = false;
                    }
                    m_traceRelayStep = TraceRelayStep.TraceRelay;
                    break;
                // 中継点を辿って目的地まで動かす
                case TraceRelayStep.TraceRelay:
                    if (IsNavMeshAgentArrived())
                    {
                        if (m_relayPointsQueue.Count > 0)
                        {
                            m_curDestination = m_relayPointsQueue.Dequeue();
                        }
                        else
                        {
                            if (m_isExistGoalPrevRelay)
                            {
                                m_curDestination = m_swipeGoalPrevRelay;
                            }
                            m_traceRelayStep = TraceRelayStep.None;
                        }
                    }
                    break;
            }
        }
        else if (IsNavMeshAgentArrived() || m_isCancelRun)
        {
            if (m_runQueue.Count > 0)
            {
                m_curDestination = m_runQueue.Dequeue();
                isContinue = true;
            }
        }

        // 目的地が変わったか、パス形成が失敗しているときだけ移動処理
        if (m_curDestination != m_prevDestination || (isContinue && !NavMeshAgent.hasPath && !m_isNavMeshPathPartial))
        {
            if (!NavMeshAgent.pathPending)
            {
                // Path形成
                NavMeshPath work = new NavMeshPath();
                // Only the first corner after the start is sent to the agent, so a bent route is
                // driven one leg at a time and recomputed when each leg ends. When the path has
                // just a start and a goal, that corner is the goal itself.
                NavMesh.CalculatePath(gameObject.transform.position, m_curDestination, NavMeshAgent.walkableMask, work);

                // カーブしている場合は曲がり角を目的地にする
                Vector3 moveTarget = (work.corners.Length > 1) ? work.corners[1] : m_curDestination;

                // && binds before ||. A new leg is sent when a footstep landed while not turning,
                // or when the run blend has nearly faded; otherwise the request waits for a later
                // frame.
                if (!m_onTurn && m_dustTrigger || m_runAnmVal < 0.1f)
                {
                    m_curDestination = moveTarget;
                    NavMeshAgent.SetDestination(m_curDestination);
                    m_prevDestination = m_curDestination;
                    m_turnDestination = m_curDestination;
                    m_isNavMeshPathPartial = false;

                }
            }
        }

        // The cancel flag lasts for one update.
        m_isCancelRun = false;
    }

    /// <summary>
    /// Picks the first AIList entry whose condition holds. The type-filtered and helper AIs need a
    /// non-empty candidate list, RunAwayHarf needs HP below half, and any other entry except blank
    /// is taken as is. If nothing matches, Wait is used. For example, [ToKinsetu, ToNearPlayer]
    /// uses ToNearPlayer while no living Kinsetu robot exists.
    /// </summary>
    void CurrentAIUpdate()
    {
        AIType exitAI = AIType.blank;
        foreach (AIType ai in AIList)
        {
            switch (ai)
            {
                case AIType.ToKinsetu:
                case AIType.ToJyuugeki:
                case AIType.ToSyahou:
                case AIType.HelpNearEnemy:
                case AIType.ToNearOnAllDead:
                case AIType.HelpCamp:
                    if (GetCheckRockonPlayerList(ai).Count > 0)
                    {
                        exitAI = ai;
                    }
                    break;
                case AIType.RunAwayHarf:
                    if (HP < MAXHP * 0.5f)
                    {
                        exitAI = ai;
                    }
                    break;
                default:
                    exitAI = ai;
                    break;
            }

            if (exitAI != AIType.blank)
            {
                break;
            }
        }

        if (exitAI != AIType.blank)
        {
            m_curAI = exitAI;
        }
        else
        {
            m_curAI = AIType.Wait;
        }
    }

    /// <summary>
    /// When no nodes are queued, it draws one pattern by weight from those whose condition holds.
    /// It then makes the next node current and copies that node's range limits into ShotRange,
    /// ShotMinRange and ShotAngle, restarting the attack routine at step 0.
    /// </summary>
    void CurrentAttackUpdate(bool _isAfterStun)
    {
        if (m_attackNodeQueue.Count <= 0)
        {
            int weightSum = 0;
            List<AttackPattern> attackPatternWorkList = new List<AttackPattern>();
            foreach (var attackPattern in AttackPatternList)
            {
                // 条件による出し分け
                if (CheckEnableAttackCondition(attackPattern.condition, attackPattern.conditionValue, _isAfterStun))
                {
                    attackPatternWorkList.Add(attackPattern);
                    weightSum += attackPattern.weight;
                }
            }

            // 重み付け抽選
            foreach (var attackPattern in attackPatternWorkList)
            {
                // Each candidate is taken with chance weight / remaining sum, and then its weight
                // is removed from the sum. With weights 3 and 1, the first wins when
                // Random.Range(0, 4) < 3; otherwise the sum drops to 1 and the second always wins.
                // With no candidates the queue stays empty.
                if (UnityEngine.Random.Range(0, weightSum) < attackPattern.weight)
                {
                    m_attackNodeQueue.Clear();
                    m_curAttackNode = null;
                    foreach (var node in attackPattern.attackNodeList)
                    {
                        m_attackNodeQueue.Enqueue(node);
                    }
                    break;
                }
                weightSum -= attackPattern.weight;
            }
        }
        if (m_curAttackNode == null && m_attackNodeQueue.Count > 0)
        {
            m_curAttackNode = m_attackNodeQueue.Dequeue();
            ShotRange = AttackSetList[m_curAttackNode.attackSetId].range;
            ShotMinRange = AttackSetList[m_curAttackNode.attackSetId].minRange;
            ShotAngle = AttackSetList[m_curAttackNode.attackSetId].angle;
            m_curAttackStep = 0;
        }
    }

    /// <summary>
    /// Drops the rest of the pattern, unlocks attacking, and applies any target change deferred
    /// during a locked attack.
    /// </summary>
    void ResetCurAttackPattern()
    {
        m_attackNodeQueue.Clear();
        m_curAttackNode = null;
        m_shotLock = false;
        if (m_nextShotTarget)
        {
            m_shotTarget = m_nextShotTarget;
            m_nextShotTarget = null;
        }
    }

    /// <summary>
    /// Right after a stun, only AfterStun matches. At other times AfterStun never matches, Always
    /// and unknown values always match, and HpRate needs HP below conditionValue percent of MAXHP.
    /// </summary>
    bool CheckEnableAttackCondition(AttackPattern.Condition _condition, int _conditionValue, bool _isAfterStun)
    {
        if (_isAfterStun)
        {
            return (_condition == AttackPattern.Condition.AfterStun);
        }

        switch (_condition)
        {
            case AttackPattern.Condition.Always:
                return true;
            case AttackPattern.Condition.HpRate:
                return HP < MAXHP * (_conditionValue / 100f);
            case AttackPattern.Condition.AfterStun:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Re-chooses m_shotTarget with CheckRockon from the current AI's candidates and no distance
    /// limit. For Wait, or when there are no candidates, it falls back to all players within the
    /// RangeJyuugeki common range.
    /// </summary>
    void RockonUpdate()
    {
        if (m_curAI != AIType.Wait)
        {
            var rockonList = GetCheckRockonPlayerList(m_curAI);
            if (rockonList.Count > 0)
            {
                m_shotTarget = CheckRockon(m_shotTarget, rockonList, float.MaxValue, true, true, true, true, false);
            }
            else
            {
                float Distance = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));
                m_shotTarget = CheckRockon(m_shotTarget, BattleManager.PlayerList, Distance, false, false, false, false, false);
            }
        }
        else
        {
            float Distance = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));
            m_shotTarget = CheckRockon(m_shotTarget, BattleManager.PlayerList, Distance, false, false, false, false, false);
        }
    }

    /// <summary>
    /// Builds the target candidates for an AI. The type filters keep living player robots of that
    /// attack type. ToHighHP and ToLowHP keep the single living robot with the highest or lowest
    /// HP, the first found on ties. The help AIs keep player robots that are attacking a robot or
    /// the camp. Wait, DontMove and the run-away AIs yield no candidates. A current attack with
    /// ignoreCamp removes the camp.
    /// </summary>
    List<GameObject> GetCheckRockonPlayerList(AIType _ai)
    {
        List<GameObject> checkRockonList = new List<GameObject>();

        switch (_ai)
        {
            case AIType.ToCamp:
                checkRockonList.Add(this.BattleManager.PlayerCamp.gameObject);
                break;
            case AIType.ToNearPlayer:
                checkRockonList.AddRange(this.BattleManager.PlayerList);
                break;
            case AIType.ToKinsetu:
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattlePlayerRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    if (pRobo.AttackType != RoboAttackType.Kinsetu)
                    {
                        continue;
                    }

                    checkRockonList.Add(player);
                }
                break;
            case AIType.ToJyuugeki:
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattlePlayerRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    if (pRobo.AttackType != RoboAttackType.Jyuugeki)
                    {
                        continue;
                    }

                    checkRockonList.Add(player);
                }
                break;
            case AIType.ToSyahou:
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattlePlayerRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    if (pRobo.AttackType != RoboAttackType.Syahou)
                    {
                        continue;
                    }

                    checkRockonList.Add(player);
                }
                break;
            case AIType.ToHighHP:
                BattleRobo pHightRobo = null;
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattleRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    if (pHightRobo == null || pRobo.HP > pHightRobo.HP)
                    {
                        pHightRobo = pRobo;
                    }
                }
                if (pHightRobo)
                {
                    checkRockonList.Add(pHightRobo.gameObject);
                }
                break;
            case AIType.ToLowHP:
                BattleRobo pLowHpRobo = null;
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattleRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    if (pLowHpRobo == null || pRobo.HP < pLowHpRobo.HP)
                    {
                        pLowHpRobo = pRobo;
                    }
                }
                if (pLowHpRobo)
                {
                    checkRockonList.Add(pLowHpRobo.gameObject);
                }
                break;
            case AIType.ToNearOnAllDead:
                bool isEnemyAlive = false;
                foreach (var enemy in this.BattleManager.EnemyRoboList)
                {
                    BattleRobo e = enemy.GetComponent<BattleRobo>();
                    if (!e.IsDead() && (e != this))
                    {
                        isEnemyAlive = true;
                        break;
                    }
                }
                if (!isEnemyAlive)
                {
                    checkRockonList.AddRange(this.BattleManager.PlayerList);
                }
                break;
            case AIType.HelpNearEnemy:
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattlePlayerRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    // チェック
                    if (!pRobo.IsDuringAttack())
                    {
                        continue;
                    }

                    // ターゲットが、ロボだった時
                    GameObject pTarget = pRobo.GetShotTarget();

                    if (pTarget.GetComponent<BattleRobo>())
                    {
                        checkRockonList.Add(player);
                    }
                }
                break;
            case AIType.HelpCamp:
                foreach (GameObject player in this.BattleManager.PlayerRoboList)
                {
                    var pRobo = player.GetComponent<BattlePlayerRobo>();
                    if (pRobo.IsDead())
                    {
                        continue;
                    }

                    // チェック
                    if (!pRobo.IsDuringAttack())
                    {
                        continue;
                    }

                    // ターゲットが、カンパだった時
                    GameObject pTarget = pRobo.GetShotTarget();

                    if (pTarget.GetComponent<BattleCamp>())
                    {
                        checkRockonList.Add(player);
                    }
                }
                break;
        }

        // 攻撃設定からの優先度
        if (m_curAttackNode != null)
        {
            AttackSet attackSet = AttackSetList[m_curAttackNode.attackSetId];
            if (attackSet.ignoreCamp)
            {
                checkRockonList.Remove(this.BattleManager.PlayerCamp.gameObject);
            }
        }

        return checkRockonList;
    }

    protected void TurnToTarget(GameObject _target)
    {
        TurnToTarget(_target.transform.position);
    }

    /// <summary>
    /// Rotates part of the way toward a point. It is skipped if a turn already ran this frame or
    /// the run blend is above 0.5. The step is MoveSpeedTotal × max(TurnSpeed / 1000, 0.001),
    /// capped at 0.3; TurnSpeed 50 with MoveSpeedTotal 4 gives 0.2 of the remaining angle. A gap of
    /// 10 degrees or more marks the frame as turning.
    /// </summary>
    protected void TurnToTarget(Vector3 _targetPos)
    {
        if (m_onTurn)
        {
            return;
        }

        // 移動速度がある程度ある場合は、そっちに向かせる
        if (m_runAnmVal > 0.5f)
        {
            return;
        }

        float TurnSpeedPer = RoboModel.TurnSpeed * 0.001f;

        float rate = MoveSpeedTotal * Mathf.Max(TurnSpeedPer, 0.001f);

        Vector3 forward = _targetPos - gameObject.transform.position;
        forward.Normalize();

        Quaternion prevRotation = gameObject.transform.rotation;
        Quaternion nextRotationRot = Quaternion.LookRotation(forward);
        if (rate >= 0.3f)
        {
            rate = 0.3f;
        }
        gameObject.transform.rotation = Quaternion.Lerp(prevRotation, nextRotationRot, rate);

        // ターン前後で角度差がある場合は、方向転換中だとみなす。
        if (Quaternion.Angle(prevRotation, nextRotationRot) >= 10.0f)
        {
            m_onTurn = true;
        }
    }

    /// <summary>
    /// Advances the current node's attack by one step through the routine for its type; gatling
    /// guns are split from other Jyuugeki weapons. It also calls OnEnemyAttack on the target. It
    /// returns true when the routine finishes, and then clears the node so the next Idle frame
    /// takes the following node.
    /// </summary>
    protected virtual bool Shot(GameObject _target)
    {
        bool isFinish = false;

        m_onShot = true;

        if (m_curAttackNode != null)
        {
            AttackSet attackSet = AttackSetList[m_curAttackNode.attackSetId];
            switch (attackSet.attackType)
            {
                case RoboAttackType.Kinsetu:
                    isFinish = ShotKinsetu(_target, attackSet);
                    break;
                case RoboAttackType.Jyuugeki:
                    if (attackSet.weaponType == BattleWeaponModel.WeaponType.Gatling)
                    {
                        isFinish = ShotGatling(_target, attackSet);
                    }
                    else
                    {
                        isFinish = ShotJyuugeki(_target, attackSet);
                    }
                    break;
                case RoboAttackType.Syahou:
                    isFinish = ShotSyahou(_target, attackSet);
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.LogError("ありえない筈。。");
        }

        // 攻撃表示
        BattleChara bChara = _target.GetComponent<BattleChara>();
        if (bChara)
        {
            bChara.OnEnemyAttack(gameObject);
        }
        else
        {
            Debug.LogError("あり得ないはず。。");
        }

        if (isFinish)
        {
            m_curAttackNode = null;
        }

        return isFinish;
    }

    /// <summary>
    /// Melee attack, run as a step machine. Step 0 resets counters and locks. Step 1 starts the
    /// wind-up clip, and step 2 stretches it to intervalBefore and waits for its end. Step 3 plays
    /// the trigger clip and clears the hit flags. Step 4 tests hits. Step 5 handles non-looping
    /// repeats and step 6 looping ones, with step 7 finishing a looping attack. Steps 100 and 101
    /// run a grab combo. Step -1 applies any deferred target and reports completion.
    /// </summary>
    bool ShotKinsetu(GameObject _target, AttackSet _curAttackSet)
    {
        int animNo = _curAttackSet.animNumber;

        string anim = "Attack" + animNo;
        string animTrigger = anim + "_Trigger";
        string animCombo = anim + "_Combo";

        string animAfter = anim + "_After";

        switch (m_curAttackStep)
        {
            case 0:
                RoboModel.ResetAnimatorAllParam();

                // One counter per PlayerList entry, so maxHit is tracked across all repeats of
                // this attack.
                m_hitNumToPlayerList.Clear();
                for (int i = 0; i < this.BattleManager.PlayerList.Count; i++)
                {
                    m_hitNumToPlayerList.Add(0);
                }

                m_curAttackCnt = 0.0f;
                m_curAttackShotNum = 0;
                m_attackEffectCnt = 0;
                // Starting the previous value at -1 lets an effect with triggerTime 0 fire on the
                // first trigger frame.
                m_attackEffectCntPrev = -1;
                m_shotLock = true;
                m_curAttackStep++;
                break;
            case 1:
                RoboModel.Animator.SetFloat(anim, 1);
                RoboModel.Animator.CrossFade(anim, 0.2f, 0, 0.0f);

                SoundPlayer.PlaySE(Sound.SE.SE084_RAID_BOOT);

                m_curAttackStep++;
                break;
            case 2:
                // The step advances only once the animator is really in the wind-up state and the
                // clip has reached 99%.
                if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName(anim))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                    {
                        m_curAttackStep++;
                    }
                    else
                    {
                        // トリガー検知
                        int animInfoIndex = BattleRaidBossModel.AttackAnimIndex + ((_curAttackSet.animNumber - 1) * 2 + 1);
                        float length = RoboModel.Animator.IsInTransition(0) ? RoboModel.Animator.GetNextAnimatorStateInfo(0).length : RoboModel.Animator.GetCurrentAnimatorStateInfo(0).length;

                        float inTime = Mathf.Max(_curAttackSet.intervalBefore, 0.01f);

                        // Stretches the wind-up. A 1.5 s clip with intervalBefore 0.5 plays at
                        // speed 3, and an intervalBefore of 0 is treated as 0.01.
                        RoboModel.Animator.speed = length / inTime;
                    }

                }
                break;
            case 3:
                // 射撃
                RoboModel.Animator.SetBool("AttackTrigger", true);
                RoboModel.Animator.Play(animTrigger, 0, 0.0f);

                // ヒットフラグ初期化
                m_hitSetTriggerList.Clear();
                for (int i = 0; i < _curAttackSet.hitSetList.Count; i++)
                {
                    m_hitSetTriggerList.Add(false);
                }

                // 掴み関連
                m_tukamiTargetList.Clear();
                m_tukamiHitFuncList.Clear();
                m_tukamiEnd = false;
                m_tukamiComboTrigger = false;
                m_tukamiComboEnd = false;

                m_curAttackCnt = 0.0f;
                m_curAttackStep++;
                break;
            case 4:
                bool isSuccess = true;
                // Each HitSet is tested until its own triggerTime passes. isSuccess is false on
                // any frame that began with a hit still pending, including the frame that hit
                // fires, so the step advances one frame after the last hit.
                if (_curAttackSet.hitSetList.Count > 0)
                {
                    for (int i = 0; i < _curAttackSet.hitSetList.Count; i++)
                    {
                        if (m_hitSetTriggerList[i])
                        {
                            continue;
                        }

                        HitSet hitSet = _curAttackSet.hitSetList[i];
                        Transform touchTrans = UtilityFunc.FindChildRecursively(RoboModel.gameObject.transform, hitSet.centerTransName);

                        m_hitSetTriggerList[i] = ShotKinsetuWork(_target, _curAttackSet, hitSet.triggerTime, _curAttackSet.damage, hitSet.damage
                            , hitSet.damageRadius, hitSet.knockBack, _curAttackSet.knockBackType, hitSet.attackType, hitSet.weaponType, touchTrans, hitSet.effectId, hitSet.se);

                        isSuccess = false;
                    }
                }
                else
                {
                    isSuccess = ShotKinsetuWork(_target, _curAttackSet, _curAttackSet.triggerTime, _curAttackSet.damage, 1.0f
                            , _curAttackSet.damageRadius, _curAttackSet.knockBack, _curAttackSet.knockBackType, _curAttackSet.attackType, _curAttackSet.weaponType, null);
                }

                // 掴み
                if (_curAttackSet.hitType == AttackSet.HitType.Tukami && m_tukamiEnd)
                {
                    // A grab also ends this step when the grab animation reports its end, even if
                    // hits are still pending.
                    isSuccess = true;
                }

                if (isSuccess)
                {
                    m_curAttackCnt = 0;
                    // A grab that caught something jumps to the combo. Otherwise, looping attacks
                    // go to step 6 and others to step 5.
                    if (_curAttackSet.hitType == AttackSet.HitType.Tukami)
                    {
                        if (m_tukamiTargetList.Count > 0)
                        {
                            // 掴みコンボへ
                            m_curAttackStep = 100;
                        }
                        else
                        {
                            if (_curAttackSet.loopType == AttackSet.LoopType.Loop)
                            {
                                m_curAttackStep += 2;
                            }
                            else
                            {
                                m_curAttackStep++;
                            }
                        }
                    }
                    else
                    {
                        if (_curAttackSet.loopType == AttackSet.LoopType.Loop)
                        {
                            m_curAttackStep += 2;
                        }
                        else
                        {
                            m_curAttackStep++;
                        }
                    }
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }


                break;
            case 5:
                if (RoboModel.Animator.GetBool("AttackTrigger"))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);
                    }
                }

                // After intervalAfter seconds, one repeat is counted. For example, attackNum 3
                // goes back to the wind-up twice and then finishes.
                if (m_curAttackCnt >= _curAttackSet.intervalAfter)
                {
                    m_curAttackCnt = 0;
                    m_curAttackShotNum++;

                    if (m_curAttackShotNum >= _curAttackSet.attackNum)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);

                        m_curAttackStep = -1;
                    }
                    else
                    {
                        m_curAttackStep = 1;
                    }
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                break;
            case 6:
                // At 90% of the clip, looping repeats jump straight back to the trigger clip,
                // skipping the wind-up. The last repeat plays the After clip instead.
                if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                {
                    m_curAttackShotNum++;

                    if (m_curAttackShotNum >= _curAttackSet.attackNum)
                    {
                        RoboModel.Animator.Play(animAfter);
                        m_curAttackStep++;
                    }
                    else
                    {
                        m_curAttackStep = 3;
                    }
                }
                break;
            case 7:
                if (RoboModel.Animator.GetBool("AttackTrigger"))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);
                    }
                }

                if (m_curAttackCnt >= _curAttackSet.intervalAfter)
                {
                    if (!RoboModel.Animator.GetBool("AttackTrigger") || RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);

                        m_curAttackCnt = 0;
                        m_curAttackStep = -1;
                    }
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                break;
            // 掴みコンボ
            case 100:
                // Waits for the grab-end event, then plays the combo clip.
                if (m_tukamiEnd)
                {
                    RoboModel.Animator.Play(animCombo);
                    m_curAttackStep++;
                }
                break;
            case 101:
                // Each combo event applies all the deferred grab damage once. The combo-end event
                // hands over to step 5 for the recovery wait.
                if (m_tukamiComboTrigger)
                {
                    foreach (var hitEvent in m_tukamiHitFuncList)
                    {
                        if (hitEvent != null)
                        {
                            hitEvent();
                        }
                    }
                    m_tukamiComboTrigger = false;
                }

                if (m_tukamiComboEnd)
                {
                    m_curAttackStep = 5;
                }
                break;
            // 共通終了
            case -1:
                if (m_nextShotTarget)
                {
                    m_shotTarget = m_nextShotTarget;
                    m_nextShotTarget = null;
                }
                m_shotLock = false;
                return true;
            default:
                break;
        }

        // エフェクト処理
        if ((RoboModel.Animator.IsInTransition(0) ? RoboModel.Animator.GetNextAnimatorStateInfo(0).IsName(animTrigger) : RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName(animTrigger)))
        {
            // While the trigger clip plays or is being blended to, effects are timed, and looping
            // attacks raise animator speed by 2 per second up to 1.
            if (_curAttackSet.loopType == AttackSet.LoopType.Loop)
            {
                RoboModel.Animator.speed = RoboModel.Animator.speed + Time.deltaTime * 2;
                RoboModel.Animator.speed = Mathf.Min(RoboModel.Animator.speed, 1);
            }
            else
            {
                RoboModel.Animator.speed = 1.0f;
            }

            foreach (EffectSet effectSet in _curAttackSet.effectSetList)
            {
                // Fires each EffectSet on the frame the elapsed trigger time crosses its
                // triggerTime. The timer is reset only at step 0, so each set fires at most once
                // per attack, even across repeats.
                if (m_attackEffectCnt >= effectSet.triggerTime && m_attackEffectCntPrev < effectSet.triggerTime)
                {
                    GameObject effect = null;
                    Transform touchTrans = UtilityFunc.FindChildRecursively(RoboModel.gameObject.transform, effectSet.centerTransName);
                    Vector3 effectPos = touchTrans ? touchTrans.position : gameObject.transform.position;
                    if (!touchTrans)
                    {
                        Debug.LogError("invalid trans : " + effectSet.centerTransName);
                    }

                    // Effect
                    if (effectSet.effectId >= 0 && effectSet.effectId < RoboModel.AttackEffect.Count)
                    {
                        effect = RoboModel.AttackEffect[effectSet.effectId];
                    }
                    else
                    {
                        Debug.LogError("エフェクト未対応 : " + effectSet.effectId.ToString());
                    }

                    if (effect)
                    {
                        effect = BattleEffects.Play(effect, effectPos, Quaternion.identity);
                        var loopScripts = effect.GetComponentsInChildren<SsLoopPlay>();
                        foreach (var loopScript in loopScripts)
                        {
                            // The loop count given to the effect is attackNum - 1, for example 2
                            // for three repeats.
                            loopScript.LoopNum = (_curAttackSet.attackNum - 1);
                        }
                    }

                    if (effectSet.se >= 0)
                    {
                        SoundPlayer.PlaySE((Sound.SE)effectSet.se);
                    }
                }
            }

            m_attackEffectCntPrev = m_attackEffectCnt;
            m_attackEffectCnt += Time.deltaTime;

            // Raised on every frame of the trigger clip; UpdateParamater clears it on the next
            // frame.
            if (_curAttackSet.isWeakAllAngle)
            {
                m_onWeakAllAngle = true;
            }
        }

        return false;
    }

    // ボス固有処理
    bool ShotKinsetuWork(GameObject _target, AttackSet _curAttackSet, float _triggerTime, float _damage, float _addDamage
        , float _damageRadius, float _knockBack, BattleChara.KnockBackType _knockBackType,
        RoboAttackType _attackType, BattleWeaponModel.WeaponType _weaponType, Transform _centerTrans, int _effectId = -1, int _se = -1)
    {
        // Tests one hit once m_curAttackCnt passes _triggerTime, and from then on returns true
        // whether or not anyone was hit. Each PlayerList entry is checked: camps against a widened
        // box, everyone else against a circle in the XZ plane around the hit centre.
        if (m_curAttackCnt >= _triggerTime)
        {
            bool isSe = false;

            for (int i = 0; i < this.BattleManager.PlayerList.Count; i++)
            {
                GameObject player = this.BattleManager.PlayerList[i];
                BattleChara btlChar = player.GetComponent<BattleChara>();

                // Grabs take only robots and stop once one target is held. Normal hits skip
                // players who have reached maxHit.
                if (_curAttackSet.hitType == AttackSet.HitType.Tukami)
                {
                    // すでに掴まれている場合はやめる
                    if (m_tukamiTargetList.Count > 0)
                    {
                        break;
                    }

                    // 溜め＆掴み攻撃中
                    if (!(btlChar as BattleRobo))
                    {
                        // ロボのみ
                        continue;
                    }
                }
                else
                {
                    if (_curAttackSet.maxHit >= 0 && m_hitNumToPlayerList[i] >= _curAttackSet.maxHit)
                    {
                        continue;
                    }
                }

                if (btlChar)
                {
                    bool isCol = false;
                    if (!(btlChar.IsDead()))
                    {
                        // centerTransが指定されていないときは弾いていたので、設定を予想しておく。
                        if (!_centerTrans)
                        {
                            // With no centre given, the model's HitTrans entry for this animation
                            // number is used when it exists.
                            if (_curAttackSet.animNumber - 1 < RoboModel.HitTrans.Count)
                            {
                                _centerTrans = RoboModel.HitTrans[_curAttackSet.animNumber - 1];
                            }
                        }

                        if (_centerTrans)
                        {
                            // 建物
                            if (btlChar as BattleCamp)
                            {
                                BattleCamp btlCamp = btlChar as BattleCamp;

                                var collider = btlCamp.TouchCol.GetComponent<BoxCollider>();

                                // 動的攻撃対象では、攻撃を選択したら即当たり定義とする
                                bool isForce = (_target == player
                                    && m_curAttackNode.outRangeType != AttackPattern.OutRangeType.Miss);
                                // A camp that is the attack's own target is always hit, unless
                                // this is a deliberate miss.
                                if (isForce)
                                {
                                    isCol = true;
                                }
                                else if (collider)
                                {
                                    // 判定範囲をギュッと押し広げて、XZ軸の最小点・最大点でチェック。
                                    // 本来は多角形で判定すべきだけど、建物はほぼ矩形だし、一旦・・
                                    Bounds bounds = collider.bounds;
                                    // For example, camp bounds from x 0 to 10 with damageRadius 2
                                    // accept a hit centre from x -2 to 12. Height is widened to
                                    // ±1000, so only X and Z matter.
                                    Vector3 boundsMax = bounds.max + Vector3.one * _damageRadius;
                                    boundsMax.y = 1000.0f; // ビルよりも高くに飛ぶことがあるので判定を広げておく
                                    Vector3 boundsMin = bounds.min - Vector3.one * _damageRadius;
                                    boundsMin.y = -1000.0f;
                                    bounds.SetMinMax(boundsMin, boundsMax);
                                    if (bounds.Contains(_centerTrans.position))
                                    {
                                        isCol = true;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("想定していません。");
                                }
                            }
                            else
                            {
                                Vector3 centerPos = _centerTrans.position;
                                Vector2 centerPos2D = new Vector2(centerPos.x, centerPos.z);
                                Vector3 playerPos = player.transform.position;
                                Vector2 playerPos2D = new Vector2(playerPos.x, playerPos.z);

                                // Compares squared XZ distance with the squared radius. Radius 3
                                // with offsets 2 and 2 gives 8 ≤ 9, which is a hit.
                                float rad = _damageRadius;

                                if ((playerPos2D.x - centerPos2D.x) * (playerPos2D.x - centerPos2D.x) + (playerPos2D.y - centerPos2D.y) * (playerPos2D.y - centerPos2D.y) <= rad * rad)
                                {
                                    isCol = true;
                                }
                            }
                        }
                        else
                        {
                            // With no centre at all, every living candidate counts as hit.
                            Debug.LogWarning("当たり判定未対応 : " + _curAttackSet.animNumber.ToString());
                            isCol = true;
                        }
                    }

                    // 当たる時
                    if (isCol)
                    {
                        // Damage for both kinds of hit is AttackValue × the attack's damage × the
                        // hit set's multiplier, for example 200 × 1.5 × 0.5 = 150. Normal hits
                        // apply it now; grabs apply it later in the callback.
                        isSe = true;

                        if (_curAttackSet.hitType == AttackSet.HitType.Tukami)
                        {
                            // The grab pins the target now and stores a callback. The callback
                            // later releases the target, deals the damage, plays the hit effect,
                            // shake and SE, and clears m_onTukami.
                            if (!m_tukamiTargetList.Contains(_target))
                            {
                                Action hitCallback = () =>
                                {
                                    // 掴み攻撃の場合
                                    // 組み付き解除
                                    (btlChar as BattleRobo).OnTukamareRelease();

                                    // ダメージ
                                    btlChar.OnDamage(gameObject, AttackValue * _curAttackSet.damage * _addDamage, 1.0f, false, _attackType, _knockBack, _knockBackType);

                                    // 当たります
                                    BattleRaidBossModel.HitEffectInfo hitEffInfo = (_curAttackSet.animNumber <= RoboModel.HitEffect.Count) ? RoboModel.HitEffect[_curAttackSet.animNumber - 1] : default(BattleRaidBossModel.HitEffectInfo);

                                    // エフェクト作成
                                    GameObject effect = null;
                                    Vector3 effectPos = btlChar.gameObject.transform.position;
                                    if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                                    {
                                        effect = hitEffInfo.effect;
                                    }
                                    else
                                    {
                                        Debug.LogWarning("ヒットエフェクト未対応 : " + _curAttackSet.animNumber.ToString());
                                    }

                                    if (effect)
                                    {
                                        effect = BattleEffects.Play(effect, effectPos, Quaternion.identity);
                                        effect.transform.localScale *= hitEffInfo.scale;
                                    }

                                    // 揺れ
                                    if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                                    {
                                        BattleManager.Instance.BattleCamera.Shake(hitEffInfo.shakeStr, hitEffInfo.shakeTime);
                                    }

                                    // SE
                                    if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                                    {
                                        SoundPlayer.PlaySE(hitEffInfo.se);
                                    }

                                    // フラグ
                                    m_onTukami = false;

                                    return;
                                };

                                // 掴みフラグ
                                (btlChar as BattleRobo).OnTukamare(_centerTrans);

                                m_tukamiTargetList.Add(_target);
                                m_tukamiHitFuncList.Add(hitCallback);

                                // 溜め中
                                m_onTukami = true;
                            }
                        }
                        else
                        {
                            // 通常攻撃の場合
                            // ダメージ
                            btlChar.OnDamage(gameObject, AttackValue * _curAttackSet.damage * _addDamage, 1.0f, false, _attackType, _knockBack, _knockBackType);

                            // 当たります
                            BattleRaidBossModel.HitEffectInfo hitEffInfo = (_curAttackSet.animNumber <= RoboModel.HitEffect.Count) ? RoboModel.HitEffect[_curAttackSet.animNumber - 1] : default(BattleRaidBossModel.HitEffectInfo);

                            // エフェクト作成
                            GameObject effect = null;
                            // The hit effect uses entry animNumber - 1, guarded by animNumber ≤
                            // the HitEffect count, and is scaled by that entry's scale.
                            Vector3 effectPos = btlChar.CenterTrans.position;
                            if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                            {
                                effect = hitEffInfo.effect;
                            }
                            else
                            {
                                Debug.LogWarning("ヒットエフェクト未対応 : " + _curAttackSet.animNumber.ToString());
                            }

                            if (effect)
                            {
                                effect = BattleEffects.Play(effect, effectPos, Quaternion.identity);
                                effect.transform.localScale *= hitEffInfo.scale;
                            }
                        }

                        // hit回数
                        m_hitNumToPlayerList[i]++;
                    }
                }
                else
                {
                    Debug.LogError("現状はBattleChara以外攻撃しないはず。。");
                }
            }

            // For normal hits, camera shake and the hit SE play once per trigger no matter how
            // many targets were struck. Grabs play theirs in the callback.
            if (isSe)
            {
                // 掴みはTukamiの場所から出すので割愛
                if (_curAttackSet.hitType != AttackSet.HitType.Tukami)
                {
                    // 揺れ
                    BattleRaidBossModel.HitEffectInfo hitEffInfo = (_curAttackSet.animNumber <= RoboModel.HitEffect.Count) ? RoboModel.HitEffect[_curAttackSet.animNumber - 1] : default(BattleRaidBossModel.HitEffectInfo);
                    if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                    {
                        BattleManager.Instance.BattleCamera.Shake(hitEffInfo.shakeStr, hitEffInfo.shakeTime);
                    }

                    // SE
                    if (_curAttackSet.animNumber <= RoboModel.HitEffect.Count)
                    {
                        SoundPlayer.PlaySE(hitEffInfo.se);
                    }
                }
            }

            // 汎用
            GameObject effectGeneral = null;
            // The hit set's optional effect is placed at the hit centre on the ground plane, at y
            // 0.1.
            if (_effectId >= 0 && _effectId < RoboModel.AttackEffect.Count)
            {
                effectGeneral = RoboModel.AttackEffect[_effectId];
            }

            if (effectGeneral)
            {
                Vector3 effectPos = _centerTrans.position;
                effectPos.y = 0.1f;
                BattleEffects.Play(effectGeneral, effectPos, Quaternion.identity);
            }

            if (_se >= 0 && _se < 88)
            {
                SoundPlayer.PlaySE((Sound.SE)_se);
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// Gun attack. Step 0 resets and locks, and step 1 starts the wind-up. Step 2 stretches the
    /// wind-up to intervalBefore while aiming the gun parts, and starts the trigger clip at 99%.
    /// Step 3 fires every BattleShot after triggerTime. Step 4 loops back to step 3 until attackNum
    /// shots have fired. Step 5 waits intervalAfter, and -1 finishes. A failed CheckShot in step 3
    /// skips straight to step 5.
    /// </summary>
    bool ShotJyuugeki(GameObject _target, AttackSet _curAttackSet)
    {
        int animNo = _curAttackSet.animNumber;

        string anim = "Attack" + animNo;
        string animTrigger = anim + "_Trigger";

        switch (m_curAttackStep)
        {
            case 0:
                RoboModel.ResetAnimatorAllParam();

                m_curAttackCnt = 0;
                m_curAttackShotNum = 0;
                m_shotLock = true;
                m_curAttackStep++;
                break;
            case 1:
                RoboModel.Animator.SetFloat(anim, 1);
                RoboModel.Animator.CrossFade(anim, 0.2f, 0, 0.0f);

                SoundPlayer.PlaySE(Sound.SE.SE084_RAID_BOOT);

                m_curAttackStep++;
                break;
            case 2:
                if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName(anim) && RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                {
                    RoboModel.Animator.speed = 1.0f;

                    // 射撃
                    RoboModel.Animator.SetBool("AttackTrigger", true);
                    RoboModel.Animator.Play(animTrigger);

                    m_curAttackCnt = 0;
                    m_curAttackStep++;
                }
                else
                {
                    // トリガー検知
                    int animInfoIndex = BattleRaidBossModel.AttackAnimIndex + ((_curAttackSet.animNumber - 1) * 2 + 1);
                    float length = RoboModel.Animator.IsInTransition(0) ? RoboModel.Animator.GetNextAnimatorStateInfo(0).length : RoboModel.Animator.GetCurrentAnimatorStateInfo(0).length;

                    float inTime = Mathf.Max(_curAttackSet.intervalBefore, 0.01f);

                    RoboModel.Animator.speed = length / inTime;
                }

                BattleChara targetChara = _target.GetComponent<BattleChara>();
                if (targetChara)
                {
                    for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
                    {
                        Vector3 attackPos = targetChara.CenterTrans.position;
                        Transform trans = RoboModel.UniqueShotBodyTransListX[i];
                        m_shotBodyVecListX[i] = (attackPos - trans.position).normalized;
                    }

                    for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
                    {
                        Vector3 attackPos = targetChara.CenterTrans.position;
                        Transform trans = RoboModel.UniqueShotBodyTransListY[i];
                        m_shotBodyVecListY[i] = (attackPos - trans.position).normalized;
                    }
                }

                m_rotShotBody = true;
                break;
            case 3:
                if (!CheckShot(_target))
                {
                    RoboModel.Animator.SetBool("AttackTrigger", false);
                    RoboModel.Animator.SetFloat(anim, 0);
                    m_curAttackStep = 5;
                }
                else
                {

                    if (m_curAttackCnt >= _curAttackSet.triggerTime)
                    {
                        for (int i = 0; i < _curAttackSet.battleShotList.Count; i++)
                        {
                            BattleChara targetChara2 = _target.GetComponent<BattleChara>();
                            if (targetChara2)
                            {
                                Vector3 attackPos = targetChara2.CenterTrans.position;
                                StoreTransform shotFireTrans = GetShotFireTrans(i);
                                if (shotFireTrans == null)
                                {
                                    Debug.LogError("あり得ない筈。。");
                                }
                                Vector3 shotFireTransPos = shotFireTrans.position;

                                {
                                    // Scatter grows with distance: 2 × distance / 30, clamped to
                                    // 0.2–2 on each axis. At 15 units the spread is ±1, at 60
                                    // units it is capped at ±2, and at 2 units it is raised to
                                    // ±0.2.
                                    float srcPlayerDist = 2.0f;
                                    Vector3 target2PlayerDist = attackPos - shotFireTransPos;
                                    float target2PlayerDistDist = target2PlayerDist.magnitude;
                                    srcPlayerDist *= target2PlayerDistDist / 30.0f;
                                    srcPlayerDist = Mathf.Max(srcPlayerDist, 0.2f);
                                    srcPlayerDist = Mathf.Min(srcPlayerDist, 2.0f);

                                    attackPos.x += UnityEngine.Random.Range(-srcPlayerDist, srcPlayerDist);
                                    attackPos.y += UnityEngine.Random.Range(-srcPlayerDist, srcPlayerDist);
                                    attackPos.z += UnityEngine.Random.Range(-srcPlayerDist, srcPlayerDist);
                                }

                                Vector3 effectPos = shotFireTransPos;
                                int atk = Mathf.RoundToInt(AttackValue * _curAttackSet.damage);
                                float scale = 1.0f;
                                if (_curAttackSet.battleShotList[i].Shot(gameObject, _target, effectPos, attackPos, atk, 1.0f, scale, 0.0f, 1, shotFireTrans, _curAttackSet.attackType, _curAttackSet.weaponType))
                                {
                                    switch (_curAttackSet.weaponType)
                                    {
                                        case BattleWeaponModel.WeaponType.HandGun:
                                        case BattleWeaponModel.WeaponType.Rifle:
                                            SoundPlayer.PlaySE(Sound.SE.SE014_BTL_GUN1);
                                            break;
                                        case BattleWeaponModel.WeaponType.MachineGun:
                                            // The machine gun SE plays on shots 1, 4, 7 and so on
                                            // (count mod 3 == 1).
                                            if (m_curAttackShotNum % 3 == 1)
                                            {
                                                SoundPlayer.PlaySE(Sound.SE.SE015_BTL_GUN2);
                                            }
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                Debug.LogError("現状はBattleChara以外攻撃しないはず。。");
                            }
                        }

                        m_curAttackCnt = 0;
                        m_curAttackShotNum++;
                        m_curAttackStep++;
                    }
                    else
                    {
                        m_curAttackCnt += Time.deltaTime;
                    }

                    // Aim vectors are refreshed on every frame of step 3 so the parts track a
                    // moving target.
                    BattleChara targetChara3 = _target.GetComponent<BattleChara>();
                    if (targetChara3)
                    {
                        for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
                        {
                            Vector3 attackPos = targetChara3.CenterTrans.position;
                            Transform trans = RoboModel.UniqueShotBodyTransListX[i];
                            m_shotBodyVecListX[i] = (attackPos - trans.position).normalized;
                        }

                        for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
                        {
                            Vector3 attackPos = targetChara3.CenterTrans.position;
                            Transform trans = RoboModel.UniqueShotBodyTransListY[i];
                            m_shotBodyVecListY[i] = (attackPos - trans.position).normalized;
                        }
                    }
                    m_rotShotBody = true;
                }
                break;
            case 4:
                if (RoboModel.Animator.GetBool("AttackTrigger"))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);
                    }
                }

                if (m_curAttackShotNum >= _curAttackSet.attackNum)
                {
                    RoboModel.Animator.SetBool("AttackTrigger", false);
                    RoboModel.Animator.SetFloat(anim, 0);
                    m_curAttackStep++;
                }
                else
                {
                    m_curAttackStep = 3;
                }
                break;
            case 5:
                if (m_curAttackCnt >= _curAttackSet.intervalAfter)
                {
                    m_curAttackCnt = 0;
                    m_curAttackStep = -1;
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                // Aiming is released during recovery so that LateUpdate relaxes the parts.
                m_rotShotBody = false;
                break;
            case -1:
                if (m_nextShotTarget)
                {
                    m_shotTarget = m_nextShotTarget;
                    m_nextShotTarget = null;
                }

                m_rotShotBody = false;
                m_shotLock = false;
                return true;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Gatling attack. It uses the same wind-up as the gun attack, but step 3 calls Shot on every
    /// frame, passing triggerTime as its shot-time argument, and reads the fired count from the
    /// machine gun bullet. Reaching attackNum, or a failed CheckShot, resets that count, stops the
    /// loop SE and moves to the recovery wait.
    /// </summary>
    bool ShotGatling(GameObject _target, AttackSet _curAttackSet)
    {
        int animNo = _curAttackSet.animNumber;

        string anim = "Attack" + animNo;
        string animTrigger = anim + "_Trigger";

        switch (m_curAttackStep)
        {
            case 0:
                RoboModel.ResetAnimatorAllParam();

                m_curAttackCnt = 0;
                m_curAttackShotNum = 0;
                m_shotLock = true;
                m_curAttackStep++;
                break;
            case 1:
                RoboModel.Animator.SetFloat(anim, 1);
                RoboModel.Animator.CrossFade(anim, 0.2f, 0, 0.0f);

                SoundPlayer.PlaySE(Sound.SE.SE084_RAID_BOOT);

                m_curAttackStep++;
                break;
            case 2:
                if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName(anim))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                    {
                        RoboModel.Animator.speed = 1.0f;

                        // 射撃
                        RoboModel.Animator.SetBool("AttackTrigger", true);
                        RoboModel.Animator.Play(animTrigger);

                        m_curAttackCnt = 0;
                        m_curAttackStep++;
                    }
                    else
                    {
                        // トリガー検知
                        int animInfoIndex = BattleRaidBossModel.AttackAnimIndex + ((_curAttackSet.animNumber - 1) * 2 + 1);
                        float length = RoboModel.Animator.IsInTransition(0) ? RoboModel.Animator.GetNextAnimatorStateInfo(0).length : RoboModel.Animator.GetCurrentAnimatorStateInfo(0).length;

                        float inTime = Mathf.Max(_curAttackSet.intervalBefore, 0.01f);

                        RoboModel.Animator.speed = length / inTime;
                    }
                }

                BattleChara targetChara = _target.GetComponent<BattleChara>();
                if (targetChara)
                {
                    for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
                    {
                        Vector3 attackPos = targetChara.CenterTrans.position;
                        Transform trans = RoboModel.UniqueShotBodyTransListX[i];
                        m_shotBodyVecListX[i] = (attackPos - trans.position).normalized;
                    }

                    for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
                    {
                        Vector3 attackPos = targetChara.CenterTrans.position;
                        Transform trans = RoboModel.UniqueShotBodyTransListY[i];
                        m_shotBodyVecListY[i] = (attackPos - trans.position).normalized;
                    }
                }

                m_rotShotBody = true;
                break;
            case 3:
                if (!CheckShot(_target))
                {
                    // Resets the machine gun count when the attack is abandoned, so the next
                    // gatling attack starts counting from zero.
                    for (int i = 0; i < _curAttackSet.battleShotList.Count; i++)
                    {
                        // 攻撃リセットが中途半端だからどっかで撃った状態のまま。。
                        var machingun = _curAttackSet.battleShotList[i].Bullets.BulletsList[0] as BattleBulletMachingun;
                        if (machingun)
                        {
                            machingun.ShotNumReset();
                        }
                    }

                    RoboModel.Animator.SetBool("AttackTrigger", false);
                    RoboModel.Animator.SetFloat(anim, 0);

                    if (m_gatlingSE != null)
                    {
                        SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
                        m_gatlingSE = null;
                    }

                    m_curAttackCnt = 0;
                    m_curAttackStep++;
                }
                else
                {

                    for (int i = 0; i < _curAttackSet.battleShotList.Count; i++)
                    {
                        BattleChara targetChara2 = _target.GetComponent<BattleChara>();
                        if (targetChara2)
                        {
                            Vector3 attackPos = targetChara2.CenterTrans.position;
                            StoreTransform shotFireTrans = GetShotFireTrans(i);
                            if (shotFireTrans == null)
                            {
                                Debug.LogError("あり得ない筈。。");
                            }
                            Vector3 shotFireTransPos = shotFireTrans.position;

                            Vector3 effectPos = shotFireTransPos;
                            float shotTime = _curAttackSet.triggerTime;
                            int atk = Mathf.RoundToInt(AttackValue * _curAttackSet.damage);
                            float scale = 1.0f;
                            if (_curAttackSet.battleShotList[i].Shot(gameObject, _target, effectPos, attackPos, atk, 1.0f, scale, shotTime, 1, shotFireTrans, _curAttackSet.attackType, _curAttackSet.weaponType))
                            {
                                // The loop SE starts on the first successful shot. It stops here,
                                // in UpdateSound once shooting ends, or on pause, skill freeze or
                                // destroy.
                                if (m_gatlingSE == null)
                                {
                                    m_gatlingSE = SoundPlayer.PlayLoopSE(Sound.SE.SE016_BTL_GUN3);
                                }
                                var machingun = _curAttackSet.battleShotList[i].Bullets.BulletsList[0] as BattleBulletMachingun;
                                if (machingun)
                                {
                                    m_curAttackShotNum = machingun.GetShotNum();

                                    if (m_curAttackShotNum >= _curAttackSet.attackNum)
                                    {
                                        machingun.ShotNumReset();
                                        RoboModel.Animator.SetBool("AttackTrigger", false);
                                        RoboModel.Animator.SetFloat(anim, 0);

                                        if (m_gatlingSE != null)
                                        {
                                            SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
                                            m_gatlingSE = null;
                                        }

                                        m_curAttackCnt = 0;
                                        m_curAttackStep++;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("あり得ないはず。。");
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("現状はBattleChara以外攻撃しないはず。。");
                        }
                    }

                    BattleChara targetChara3 = _target.GetComponent<BattleChara>();
                    if (targetChara3)
                    {
                        for (int i = 0; i < RoboModel.UniqueShotBodyTransListX.Count; i++)
                        {
                            Vector3 attackPos = targetChara3.CenterTrans.position;
                            Transform trans = RoboModel.UniqueShotBodyTransListX[i];
                            m_shotBodyVecListX[i] = (attackPos - trans.position).normalized;
                        }

                        for (int i = 0; i < RoboModel.UniqueShotBodyTransListY.Count; i++)
                        {
                            Vector3 attackPos = targetChara3.CenterTrans.position;
                            Transform trans = RoboModel.UniqueShotBodyTransListY[i];
                            m_shotBodyVecListY[i] = (attackPos - trans.position).normalized;
                        }
                    }
                    m_rotShotBody = true;
                }
                break;
            case 4:
                if (m_curAttackCnt >= _curAttackSet.intervalAfter)
                {
                    m_curAttackCnt = 0;
                    m_curAttackStep = -1;
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                m_rotShotBody = false;
                break;
            case -1:
                if (m_nextShotTarget)
                {
                    m_shotTarget = m_nextShotTarget;
                    m_nextShotTarget = null;
                }

                m_rotShotBody = false;
                m_shotLock = false;
                return true;
            default:
                break;
        }

        return false;
    }
    /// <summary>
    /// Launcher attack. The wind-up works as for guns. Step 3 fires one volley from every
    /// BattleShot after triggerTime, step 4 repeats volleys until attackNum, step 5 waits
    /// intervalAfter, and -1 finishes.
    /// </summary>
    bool ShotSyahou(GameObject _target, AttackSet _curAttackSet)
    {
        int animNo = _curAttackSet.animNumber;

        string anim = "Attack" + animNo;
        string animTrigger = anim + "_Trigger";

        switch (m_curAttackStep)
        {
            case 0:
                RoboModel.ResetAnimatorAllParam();

                m_curAttackCnt = 0;
                m_curAttackShotNum = 0;
                m_shotLock = true;
                m_curAttackStep++;
                break;
            case 1:
                RoboModel.Animator.SetFloat(anim, 1);
                RoboModel.Animator.CrossFade(anim, 0.2f, 0, 0.0f);

                SoundPlayer.PlaySE(Sound.SE.SE084_RAID_BOOT);

                m_curAttackStep++;
                break;
            case 2:
                if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName(anim))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                    {
                        RoboModel.Animator.speed = 1.0f;

                        // 射撃
                        RoboModel.Animator.SetBool("AttackTrigger", true);
                        RoboModel.Animator.Play(animTrigger);

                        m_curAttackCnt = 0;
                        m_curAttackStep++;
                    }
                    else
                    {
                        // トリガー検知
                        int animInfoIndex = BattleRaidBossModel.AttackAnimIndex + ((_curAttackSet.animNumber - 1) * 2 + 1);
                        float length = RoboModel.Animator.IsInTransition(0) ? RoboModel.Animator.GetNextAnimatorStateInfo(0).length : RoboModel.Animator.GetCurrentAnimatorStateInfo(0).length;

                        float inTime = Mathf.Max(_curAttackSet.intervalBefore, 0.01f);

                        RoboModel.Animator.speed = length / inTime;
                    }

                }
                break;
            case 3:
                if (m_curAttackCnt >= _curAttackSet.triggerTime)
                {
                    int shotNum = 1;
                    for (int i = 0; i < _curAttackSet.battleShotList.Count; i++)
                    {
                        // Projectile scale per weapon, multiplied by the attack's scale. A Missile
                        // with scale 1.5 gives 0.82 × 1.5 = 1.23.
                        float shotMissile = 1.0f;
                        switch (_curAttackSet.weaponType)
                        {
                            case BattleWeaponModel.WeaponType.Cannon:
                                shotMissile = 1.3f;
                                break;
                            case BattleWeaponModel.WeaponType.Rocket:
                                shotMissile = 1.1f;
                                break;
                            case BattleWeaponModel.WeaponType.Missile:
                                shotMissile = 0.82f;
                                break;
                            default:
                                shotMissile = 0.94f;
                                break;
                        }
                        // エディターからサイズだけしか弄れないので対応
                        shotMissile *= _curAttackSet.scale;

                        StoreTransform shotFireTrans = GetLauncherFireTrans(_curAttackSet.weaponType, i);
                        // Falls back to CenterTrans when there is no launcher transform for index
                        // i.
                        Vector3 effectPos = (shotFireTrans != null) ? shotFireTrans.position : CenterTrans.position;

                        int atk = Mathf.RoundToInt(AttackValue * _curAttackSet.damage);
                        // Area volleys land around the boss's own feet rather than the target, and
                        // are aimed at the whole player list.
                        if (_curAttackSet.targetType == StageCreater.WeaponBullets.TargetType.Area)
                        {
                            Vector2[] AreaTargetDirList = new Vector2[8]
                            {
                                new Vector2(0,1),
                                new Vector2(-0.5f,-0.5f),
                                new Vector2(1,0),
                                new Vector2(-0.5f,0.5f),
                                new Vector2(0,-1),
                                new Vector2(0.5f,-0.5f),
                                new Vector2(-1,0),
                                new Vector2(0.5f,0.5f),
                            };

                            // The first volley picks a random direction, and each later volley
                            // takes the next entry, wrapping after 8.
                            if (m_curAttackShotNum <= 0)
                            {
                                m_curAttackRnd = UnityEngine.Random.Range(0, AreaTargetDirList.Length);
                            }

                            // ボスの足元を基点に拡散させる
                            Vector3 shotTargetPos = gameObject.transform.position;

                            // The offset is direction × damageRadius, plus a random jitter of
                            // ±damageRadius / 3 on X and Z. With damageRadius 9 and direction (1,
                            // 0), the point is 9 units along X, give or take 3.
                            int rnd = (m_curAttackRnd + m_curAttackShotNum) % AreaTargetDirList.Length;
                            float dist = _curAttackSet.damageRadius;// 必殺のエリア砲撃から・・
                            shotTargetPos += new Vector3(AreaTargetDirList[rnd].x, 0, AreaTargetDirList[rnd].y) * dist;
                            shotTargetPos += new Vector3(UnityEngine.Random.Range(-dist / 3.0f, dist / 3.0f), 0, UnityEngine.Random.Range(-dist / 3.0f, dist / 3.0f));

                            _curAttackSet.battleShotList[i].Shot(gameObject, BattleManager.PlayerList, effectPos, shotTargetPos, atk, 1.0f, shotMissile, 0.0f, shotNum, shotFireTrans, _curAttackSet.attackType, _curAttackSet.weaponType, null);
                        }
                        else
                        {
                            // Non-area volleys aim at the target's current position.
                            Vector3 shotPos = _target.transform.position;
                            _curAttackSet.battleShotList[i].Shot(gameObject, _target, effectPos, shotPos, atk, 1.0f, shotMissile, 0.0f, shotNum, shotFireTrans, _curAttackSet.attackType, _curAttackSet.weaponType);
                        }
                    }

                    m_curAttackCnt = 0;
                    m_curAttackShotNum += shotNum;
                    m_curAttackStep++;
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                break;
            case 4:
                if (RoboModel.Animator.GetBool("AttackTrigger"))
                {
                    if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
                    {
                        RoboModel.Animator.SetBool("AttackTrigger", false);
                        RoboModel.Animator.SetFloat(anim, 0);
                    }
                }

                if (m_curAttackShotNum >= _curAttackSet.attackNum)
                {
                    RoboModel.Animator.SetBool("AttackTrigger", false);
                    RoboModel.Animator.SetFloat(anim, 0);
                    m_curAttackStep++;
                }
                else
                {
                    m_curAttackStep = 3;
                }
                break;
            case 5:
                if (m_curAttackCnt >= _curAttackSet.intervalAfter)
                {
                    m_curAttackCnt = 0;
                    m_curAttackStep = -1;
                }
                else
                {
                    m_curAttackCnt += Time.deltaTime;
                }
                break;
            case -1:
                if (m_nextShotTarget)
                {
                    m_shotTarget = m_nextShotTarget;
                    m_nextShotTarget = null;
                }

                m_shotLock = false;

                return true;
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Decides whether a hit from _attacker lands on a weak side of a raid boss; OnDamage requires
    /// this before it drains stun. Targets without BattleRaidRobo never qualify, and an
    /// isWeakAllAngle attack in progress makes every hit qualify.
    /// </summary>
    public static bool IsWeakAttack(GameObject _attacker, GameObject _target)
    {
        BattleRaidRobo targetRobo = _target.GetComponent<BattleRaidRobo>();
        if (!targetRobo)
        {
            return false;
        }

        // 弱点アングルによる全方向攻撃
        if (targetRobo.m_onWeakAllAngle)
        {
            return true;
        }

        // 正面・後面が弱点
        float weakAngle = targetRobo.RoboModel.WeakAngle;
        bool isWeakReverse = targetRobo.RoboModel.WeakReverse;
        bool isWeakDouble = targetRobo.RoboModel.WeakDouble;
        Vector3 dir = _attacker.transform.position - _target.transform.position;
        // Reverse mode: the hit is weak when it comes from outside the front cone of WeakAngle,
        // and with WeakDouble the back cone is excluded as well, leaving the sides. With WeakAngle
        // 90, a hit from 30° off forward is not weak, one from 90° is weak, and one from 170° (10°
        // from behind) is weak only without WeakDouble.
        if (isWeakReverse)
        {
            if (!(Vector3.Angle(_target.transform.forward, dir.normalized) < weakAngle / 2.0f))
            {
                if (!isWeakDouble || !(Vector3.Angle(_target.transform.forward, -dir.normalized) < weakAngle / 2.0f))
                {
                    return true;
                }
            }
        }
        else
        {
            // Normal mode: the hit is weak when it comes from inside the front cone. With
            // WeakDouble, the reversed direction must also fall inside that same cone.
            if (Vector3.Angle(_target.transform.forward, dir.normalized) < weakAngle / 2.0f)
            {
                if (!isWeakDouble || Vector3.Angle(_target.transform.forward, -dir.normalized) < weakAngle / 2.0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True while the defeat cutin plays. UpdateOnDead waits on this before its final step.
    /// </summary>
    protected virtual bool IsDuringDead()
    {
        if (m_defeatCutin && m_defeatCutin.IsPlaying())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies every damage stage crossed between _prevHp and the current HP, and reports whether
    /// any was crossed. The thresholds are 75%, 50% and 25% of MAXHP. The first shows scar 0, the
    /// second shows scar 1 and puts sparks on every broken part, and the third adds smoke. A hit
    /// from 80% to 20% crosses all three at once.
    /// </summary>
    bool UpdateScar(int _prevHp)
    {
        bool isSeen = false;

        // HPを小数に変換して閾値に使用したら「1.XX」と余計な値が含まれので差異を見る。
        int Index = (int)(1.0f / DamageMotionHpRate) - 1;
        for (int i = 0; i < Index; i++)
        {
            float DamageMotionHp = (1.0f - DamageMotionHpRate * (i + 1));

            if (_prevHp >= MAXHP * DamageMotionHp && HP < MAXHP * DamageMotionHp)
            {
                isSeen = true;

                switch (i)
                {
                    case 0:
                        // 傷をつける
                        if (i < RoboModel.ScarList.Count)
                        {
                            if (RoboModel.ScarList[i])
                            {
                                RoboModel.ScarList[i].gameObject.SetActive(true);
                            }
                        }
                        break;
                    case 1:
                        // 傷をつける
                        if (i < RoboModel.ScarList.Count)
                        {
                            if (RoboModel.ScarList[i])
                            {
                                RoboModel.ScarList[i].gameObject.SetActive(true);
                            }
                        }

                        // 火花エフェクト設置
                        for (int j = 0; j < RoboModel.BrokenTransList.Count; j++)
                        {
                            var effect = BattleEffects.Play("RaidHibana", Vector3.zero, Quaternion.identity);
                            effect.transform.parent = RoboModel.BrokenTransList[j];
                            effect.transform.localPosition = Vector3.zero;
                            effect.transform.localRotation = Quaternion.identity;

                            // 時間差を作る
                            SsSprite sprite = effect.GetComponentInChildren<SsSprite>();
                            if (sprite)
                            {
                                // Each effect starts at a random frame so the copies do not
                                // animate in step.
                                int endFrame = (int)sprite.EndFrame;
                                int startFrame = (int)(UnityEngine.Random.Range(0.0f, sprite.EndFrame));
                                sprite.SetStartEndFrame(startFrame, endFrame);
                            }

                            m_hibanaEffectList.Add(effect);
                        }
                        break;
                    case 2:
                        // 火をつける
                        for (int j = 0; j < RoboModel.BrokenTransList.Count; j++)
                        {
                            var effect = BattleEffects.Play("RaidKokuen", Vector3.zero, Quaternion.identity);
                            effect.transform.parent = RoboModel.BrokenTransList[j];
                            effect.transform.localPosition = Vector3.zero;
                            effect.transform.localRotation = Quaternion.identity;

                            // エフェクトが多いので時間差で始める
                            SsSprite sprite = effect.GetComponentInChildren<SsSprite>();
                            if (sprite)
                            {
                                int endFrame = (int)sprite.EndFrame;
                                int startFrame = (int)(UnityEngine.Random.Range(0.0f, sprite.EndFrame));
                                sprite.SetStartEndFrame(startFrame, endFrame);
                            }
                        }
                        break;
                }
            }
        }

        return isSeen;
    }

    #endregion

    #region [public] メンバー関数(virtual)

    /// <summary>
    /// The base class handles the hit first. The damage is then recomputed with defence, skill and
    /// leader modifiers, the stun bonus, the per-robot ratio and the stage rate, and passed on
    /// through OnDamageAdd. After that the method updates run-away, targeting, the stun gauge and
    /// the scar reactions.
    /// </summary>
    public override void OnDamage(GameObject _attacker, float _damage, float _addValue = 1.0f
        , bool _isSkill = false, BattleRobo.RoboAttackType _attackType = RoboAttackType.blank, float _knockBack = 0.0f, BattleChara.KnockBackType _knockBackType = BattleChara.KnockBackType.Normal)
    {
        int prevHp = HP;

        if (HP > 0)
        {
            m_curAttackerToMe = _attacker;
        }

        base.OnDamage(_attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType);
        BattleRobo bRobo = _attacker.GetComponent<BattleRobo>();
        // Without an explicit attack type, the hitting robot's own type is used; only
        // BattleNormalRobo sources supply one.
        RoboAttackType attackType = _attackType;
        if (attackType == RoboAttackType.blank)
        {
            if (bRobo as BattleNormalRobo)
            {
                attackType = (bRobo as BattleNormalRobo).AttackType;
            }
            else
            {
                Debug.LogError("あり得ない筈。。");
            }
        }

        float additionalValue = 1.0f;

        // 防御処理
        {
            // The modifiers multiply together. A skill boost of 1.2, an outside boost of 1, a
            // defence skill of 0.1 and leader reductions of 0.1 + 0.05 give 1.2 × 1 × 0.9 × 0.85 =
            // 0.918.
            _damage = CalcBaseDamage(bRobo, _damage, _isSkill, DefenceValue);

            // 火力アップ発動者のロボットのみによるダメージ量増加を表す。
            if (!_isSkill && bRobo)
            {
                additionalValue *= bRobo.AddDamageOnRoboSkill;
            }

            // この攻撃に対しての他による強化を表す。
            additionalValue *= _addValue;

            // 闇陣営からのハイパー停止状態を表す。
            additionalValue *= (1.0f - AddDefenceOnRoboSkill);

            float downDamage = 0.0f;
            downDamage += DownDamageOnLeaderSkill;

            switch (attackType)
            {
                case RoboAttackType.Kinsetu:
                    downDamage += DownDamageKinsetuOnLeaderSkill;
                    break;
                case RoboAttackType.Jyuugeki:
                    downDamage += DownDamageJyuugekiOnLeaderSkill;
                    break;
                case RoboAttackType.Syahou:
                    downDamage += DownDamageSyahouOnLeaderSkill;
                    break;
                default:
                    break;
            }
            additionalValue *= (1.0f - downDamage);
        }

        // スタン状態ボーナス
        if (IsStun())
        {
            additionalValue *= float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.AddDamageOnStun));
        }

        // ダメージ増加を考慮
        _damage *= additionalValue;

        // 最小ダメージ保証
        bool isAtkMin = true;
        // The floor of 1 is applied before the per-robot ratio, the stage rate and the type block,
        // and those can still lower the result.
        if (isAtkMin)
        {
            _damage = Mathf.Max(_damage, 1.0f);
        }
        // ダメージ上限(レアリティを大きく離したときにダメージを調整)
        bool isAtkMax = true;
        isAtkMax = false;
        if (isAtkMax)
        {
            float AttackValueMax = 9999;// サンプル数値
            _damage = Mathf.Min(_damage, AttackValueMax);
        }

        if (bRobo as BattleNormalRobo)
        {
            // Per-robot damage ratio for this boss, looked up from the raid bonus data.
            float addDamageRatio = RaidAttackerManager.GetDamageRatio(RaidBossId, (bRobo as BattleNormalRobo).RoboId, StageCreater.GetRaidTokkouDataList());
            Debug.Log("AddDamageRatio : " + addDamageRatio.ToString());
            _damage *= addDamageRatio;
        }

        // stageによる係数
        _damage *= StageCreater.GetStageSubInfo().raidDamageRate;

        // A skill that blocks one attack type sets damage of that type to zero.
        if (NoDamageTypeOnRoboSkill != RoboAttackType.blank)
        {
            if (attackType == NoDamageTypeOnRoboSkill)
            {
                _damage = 0;
            }
        }

        // ダメージ処理
        if (HP > 0)
        {
            m_curAttackerToMe = _attacker;
        }

        int atk = Mathf.RoundToInt(_damage);

        // ダメージ中にHp回復状態になったロボからダメージが入った場合にダメージ値＆回復値を表示するために呼ぶ。
        OnDamageAdd(atk, _isSkill, false, false, false);

        // Credit to the raid total is capped at the HP the boss had before the hit, so 120 damage
        // at 50 HP counts as 50.
        BattleManager.AddDamageToRaid(Mathf.Min(prevHp, atk), _attacker);

        // Hpが０より大きい場合などある。注意。
        if (!(IsDead()))
        {
            // Run-away AIs answer a hit by heading for the front run-away point and rotating it to
            // the back, so points A, B and C are visited in turn. An ongoing run-away or stun is
            // not interrupted, and nothing happens if there are no points.
            if (m_curAI == AIType.RunAway || m_curAI == AIType.RunAwayHarf)
            {
                if (m_state != RoboState.RunAway && m_state != RoboState.Stun)
                {
                    if (m_runAwayPointQueue.Count > 0)
                    {
                        CancelRun(true);
                        m_runQueue.Enqueue(m_runAwayPointQueue.Peek());
                        m_runAwayPointQueue.Enqueue(m_runAwayPointQueue.Dequeue());

                        ResetCurAttackPattern();

                        m_state = RoboState.RunAway;
                    }
                }
            }
            else
            {
                // ターゲットがいなければ攻撃してきたやつにする。
                if (m_shotTarget == null)
                {
                    m_shotTarget = _attacker;
                }

                // Other AIs adopt the hitting robot when no target is set. They also switch to it
                // once the current target has been held for TargetLockTime seconds, unless the AI
                // is HelpCamp or that robot is blacklisted. During a locked attack, the switch
                // waits in m_nextShotTarget.
                if (m_curTargetCnt >= TargetLockTime && m_curAI != AIType.HelpCamp && !m_targetBlackList.Contains(_attacker))
                {
                    if (m_shotLock)
                    {
                        m_nextShotTarget = _attacker;
                    }
                    else
                    {
                        m_shotTarget = _attacker;
                    }
                }

                // ターゲットを攻撃してきていたら、
                if (m_shotTarget == _attacker && !m_targetBlackList.Contains(_attacker))
                {
                    // Being hit by the current target restarts the chase and hold timers, so the
                    // boss stays on it.
                    m_chaseCount = 0.0f;

                    // ターゲットを攻撃した時間をリセットして、通常通りにターゲットをチェイスする
                    m_curTargetCnt = 0;
                }
            }
        }

        // Weak時のみできる
        if (IsWeakAttack(_attacker, gameObject) && !IsDead() && !m_onTukami && m_state != RoboState.Stun)
        {
            // Stun drains only on weak-angle hits from BattleNormalRobo sources, while the boss is
            // alive, not grabbing and not already stunned. The drain is AddStunValue × that
            // robot's stun ratio, for example 10 × 1.5 = 15, and it restarts the regeneration
            // delay.
            if (bRobo as BattleNormalRobo)
            {
                float RobotRaidValue = (bRobo as BattleNormalRobo).AddStunValue;
                float StunValue = RaidAttackerManager.GetStunRatio(RaidBossId, (bRobo as BattleNormalRobo).RoboId, StageCreater.GetRaidTokkouDataList());
                Debug.Log("AddStunRatio : " + StunValue.ToString());
                RobotRaidValue *= StunValue;

                m_stunGauge -= RobotRaidValue;
                m_stunDamageCnt = 0.0f;

                if (m_stunGauge <= 0)
                {
                    Stun();
                }
            }
        }

        // Crossing a damage stage adds a burst. Unless the boss is already in Damage or Stun, it
        // also interrupts the attack and movement with the Damage motion.
        bool isScared = UpdateScar(prevHp);
        if (isScared && !IsDead() && !m_onTukami)
        {
            AddBomb(3, 0.6f, 5.0f, 0.3f, 0.9f, false, true);

            // 中断して命中動作。
            if (m_state != RoboState.Damage && m_state != RoboState.Stun)
            {
                // 命中動作中移行
                RoboModel.Animator.CrossFade("Damage", 0.1f);

                ResetCurAttackPattern();
                CancelRun(true);
                m_damageMotionCnt = 0.0f;
                m_state = RoboState.Damage;
            }
        }
    }

    /// <summary>
    /// Grants the rewards, plays the Down clip, hides the sparks and slows the field. It then
    /// queues the defeat cutin through m_funcOnUpdateQueue and reports the kill with the last robot
    /// that hit the boss. UpdateOnDead finishes the sequence.
    /// </summary>
    protected override void OnDead()
    {
        base.OnDead();

        BattleManager.AddPlayerExp(PlayerExp);
        BattleManager.AddPilotExp(PilotExp);
        BattleManager.AddMoney(Money);

        RoboModel.Animator.CrossFade("Down", 0.1f);

        foreach (GameObject hibanaEffect in m_hibanaEffectList)
        {
            hibanaEffect.SetActive(false);
        }

        this.BattleManager.BattleFieldEffect.AddSlow(1.0f);

        // 演出準備
        Action OnDeadBombWork = () =>
        {
            m_defeatCutin = PopUpManager.Instance.StartRaidBossDefeat();
            return;
        };
        m_funcOnUpdateQueue.Enqueue(OnDeadBombWork);

        BattleManager.OnEnemyDead(EnemyId, -1, m_curAttackerToMe, false);
    }

    /// <summary>
    /// Final step of the death sequence. It spawns the drop at the centre when DropItemCatId is
    /// non-negative, then notifies the battle.
    /// </summary>
    protected virtual void OnDeadBomb()
    {
        if (DropItemCatId >= 0)
        {
            BattleManager.GetItem(DropItemCatId, DropItemNum, DropItemRarity, CenterTrans.position, false);
        }

        BattleManager.OnEnemyDeadBomb();
    }

    /// <summary>
    /// Immediate death skips the sequence and deactivates the object.
    /// </summary>
    public override void OnQuickDead()
    {
        base.OnQuickDead();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Pausing stops both loop sounds and saves the current destination into m_resumeDestination,
    /// including a run with the agent disabled.
    /// </summary>
    public override void OnPause(PauseType _type)
    {
        base.OnPause(_type);

        if (m_gatlingSE != null)
        {
            SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
            m_gatlingSE = null;
        }

        if (m_stunSE != null)
        {
            SoundPlayer.StopLoopSE(m_stunSE, 0.5f);
            m_stunSE = null;
        }

        if (NavMeshAgent.hasPath || (m_onRun && !NavMeshAgent.enabled))
        {
            m_resumeDestination.Enqueue(NavMeshAgent.destination);
        }
    }

    public override void OnResume(PauseType _type)
    {
        base.OnResume(_type);
    }

    /// <summary>
    /// A skill freeze stops both loop sounds; meanwhile UpdateState keeps only the stun running.
    /// </summary>
    protected override void OnStopMoveOnSkill()
    {
        base.OnStopMoveOnSkill();

        if (m_gatlingSE != null)
        {
            SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
            m_gatlingSE = null;
        }

        if (m_stunSE != null)
        {
            SoundPlayer.StopLoopSE(m_stunSE, 0.5f);
            m_stunSE = null;
        }
    }

    /// <summary>
    /// Animation event handlers that raise the grab flags polled by ShotKinsetu steps 4, 100 and
    /// 101.
    /// </summary>
    protected void OnTukamiEndAnim()
    {
        m_tukamiEnd = true;
    }

    protected void OnTukamiComboAnim()
    {
        m_tukamiComboTrigger = true;
    }

    protected void OnTukamiComboEndAnim()
    {
        m_tukamiComboEnd = true;
    }

    /// <summary>
    /// Footstep events. The slow and fast variants each pick one of two dust effects at random with
    /// equal odds.
    /// </summary>
    protected virtual void OnDustSlowLeftAnim()
    {
        PlayDustSlow(RoboModel.DustTransLeftList);
    }

    protected virtual void OnDustSlowRightAnim()
    {
        PlayDustSlow(RoboModel.DustTransRightList);
    }

    protected virtual void OnDustFastLeftAnim()
    {
        PlayDustFast(RoboModel.DustTransLeftList);
    }

    protected virtual void OnDustFastRightAnim()
    {
        PlayDustFast(RoboModel.DustTransRightList);
    }

    /// <summary>
    /// Spawns dust at each foot transform, at ground height 0.2 and 1 unit behind, facing the
    /// boss's forward, but only while running or turning. The step SE reuses one shared sound
    /// object per SE in s_seDict, recreates it when missing or destroyed, and is skipped for boost
    /// movers. It sets m_dustTrigger, the footstep signal read by the chase, turn and path logic.
    /// </summary>
    void PlayDust(string _effectName, List<Transform> _transList, Sound.SE _se)
    {
        if (!m_onRun && !m_onTurn)
        {
            return;
        }

        foreach (var trans in _transList)
        {
            if (trans)
            {
                Vector3 dustPos = trans.position;
                dustPos.y = 0.2f;
                dustPos += -base.transform.forward * 1.0f;
                Quaternion dustRot = Quaternion.LookRotation(base.transform.forward, base.transform.up);
                BattleEffects.Play(_effectName, dustPos, dustRot);

                if (!RoboModel.IsBoostMove)
                {
                    if (!s_seDict.ContainsKey(_se) || !s_seDict[_se])
                    {
                        s_seDict.Remove(_se);
                        s_seDict.Add(_se, SoundPlayer.InstantinateSoundObject(_se));
                    }
                    SoundSource soundSource = s_seDict[_se].GetComponent<SoundSource>();
                    if (soundSource)
                    {
                        soundSource.Play();
                    }
                }
            }
        }
        m_dustTrigger = true;
    }

    void PlayDustSlow(List<Transform> _transList)
    {
        // たまに変わる演出が必要かなぁと思ってたけど、あった方がいい。

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            PlayDust("raid_walk_anime_1_ssa", _transList, Sound.SE.SE087_RAID_MOVE);
        }
        else
        {
            PlayDust("raid_walk_1_anime_1_ssa", _transList, Sound.SE.SE087_RAID_MOVE);
        }
    }

    void PlayDustFast(List<Transform> _transList)
    {
        // たまに変わる演出が必要かなぁと思ってたけど、あった方がいい。

        if (UnityEngine.Random.Range(0, 100) < 50)
        {
            PlayDust("walk_2_anime_1_ssa", _transList, Sound.SE.SE029_BTL_WALK1);
        }
        else
        {
            PlayDust("walk_3_anime_1_ssa", _transList, Sound.SE.SE029_BTL_WALK1);
        }
    }

    /// <summary>
    /// Plays the down SE at most once per boss.
    /// </summary>
    protected virtual void OnRaidDownAnim()
    {
        if (!m_isPlayRaidDownSE)
        {
            SoundPlayer.PlaySE(Sound.SE.SE088_RAID_DOWN);
            m_isPlayRaidDownSE = true;
        }
    }
    #endregion
}
