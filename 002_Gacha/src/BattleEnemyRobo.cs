/*
 * Runs a battle enemy robot's AI once per frame. Update first picks the active behaviour from
 * AIList in CurrentAIUpdate and advances queued navigation in RunUpdate, then runs a state machine
 * (reinforce appearance, idle, shot, chase, run away, damage, patrol). Targets come from
 * RockonUpdate, which asks GetCheckRockonPlayerList for candidates for the current AI type.
 * Movement is requested by enqueuing points on m_runQueue, which RunUpdate turns into NavMeshAgent
 * destinations and CancelRun discards. OnDamage can push the robot into RunAway or Damage, and
 * OnDead grants rewards and queues the defeat cut-in. The BattlePVPEnemyRobo subclass bypasses
 * most of this logic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// エネミーロボのクラス
// Class of EnemyRobo.
public class BattleEnemyRobo : BattleNormalRobo
{
	// AIの設定値です。
	// Setting value of AI.
	public enum AIType
	{
		Wait,					// 動かない
		ToCamp,					// 拠点を狙う
		ToNearPlayer,			// 近くのプレイヤーを狙う
		ToKinsetu,				// 格闘特化
		ToJyuugeki,				// 銃撃特化
		ToSyahou,				// 射砲特化
		ToHighHP,				// 体力の高いプレイヤーを狙う
		ToLowHP,				// 体力の低いプレイヤーを狙う
		HelpNearEnemy,			// 自分に交戦中で敵を攻撃しているプレイヤーを狙う
		ToNearOnAllDead,		// 味方が全滅したとき、近くのプレイヤーを狙う
		HelpCamp,				// 自分が対峙しているプレイヤーが拠点と交戦したとき、そのプレイヤーを狙う
		DontMove,				// 自発的に動かないが、ダメージを受けると攻撃する
		RunAway,				// ダメージをうけると逃げる
		RunAwayHarf,			// 体力半分以下になったら逃げる
		Patrol,
		PatrolDontMove,
		blank,
	}
	/// <summary>
	/// blank is last in the enum, so this equals the number of real AI types (16). CurrentAIUpdate
	/// also uses blank as the "nothing chosen yet" marker.
	/// </summary>
	public static int AITypeMax = (int)AIType.blank;

	// ConstraintをExcelから設定する配置方法の種類。他処理に伝達しないときに使用。
	// Kind of placement where Constraint is used. Use when not communicated to other processing.
	public enum	ReinforceType
	{
		None,
		AllEnemyDead,
		EnemyDead,
		ItemGet,
		CampDead,
		OnEventPoint,
		GroupEnemyDead,
		blank,
	}
	/// <summary>
	/// Equals 7, the count of values before blank. Start treats any value other than None as a
	/// delayed appearance and parks the robot in ReinforceWait.
	/// </summary>
	public static int ReinforceTypeMax = (int)ReinforceType.blank;
	
	[System.NonSerialized]
	public ReinforceType Reinforce = ReinforceType.None;		// ExcelからセットされるConstraint。基本的にはAll Enemy Deadしか使わない
	[System.NonSerialized]
	public int ReinforceValue = 0;								// Constraintが満たされるまでの余剰値。AllDeadしか使わないので、0のまま

	public enum ReinforceCameraType
	{
		None,				// カメラは反応しない
		Spot,				// 配置後カメラは配置場所に少し移動して、戻ってくる
		Arrow,				// 配置場所に矢印を出す
		SpotAndArrow,		// 上記２つ
		blank,
	}
	/// <summary>
	/// Equals 4. Spot and SpotAndArrow stretch the Reinforce descent in Update from 1 second to 2
	/// seconds.
	/// </summary>
	public static int ReinforceCameraTypeMax = (int)ReinforceCameraType.blank;

	[System.NonSerialized]
	public ReinforceCameraType ReinforceCamera = ReinforceCameraType.None;		// 配置時のカメラの挙動

	[System.NonSerialized]
	public int EnemyId = 0;				// ExcelにセットされるEnemyId
	[System.NonSerialized]
	public int CutinId = 0;
	[System.NonSerialized]
	public int DropItemCatId = 0;
	[System.NonSerialized]
	public int DropItemNum = 0;
	[System.NonSerialized]
	public int DropItemRarity = 0;
	[System.NonSerialized]
	public int PlayerExp = 0;			// 撃破時に加算する経験値。要するに指揮官経験値
	[System.NonSerialized]
	public int PilotExp = 0;			// 撃破時に加算する経験値。要するにオペレータ経験値
	[System.NonSerialized]
	public int Money = 0;				// 撃破時に加算される軍資金量
	
	[System.NonSerialized]
	public bool PauseAfterAppearance = false;
	[System.NonSerialized]
	public float PatrolWaitTime = 0f;	// 巡回 ポイントに到着した後の滞在時間
	[System.NonSerialized]
	public float RevengeTime = 0f;		// ダメージを受けたときに、攻撃したプレイヤーに攻撃を開始するまでの時間

	public enum RestartActionType
	{
		None,					// リスタート時なにもしない
		RunAway,				// リスタート時逃げ出す
		RunAwayLockable,		// リスタート時逃げ出す。ロック可能
		ChangeTarget,			// リスタート時ターゲットをチェンジする
		blank,
	}
	/// <summary>
	/// Equals 4. RestartAction is read only when a rare-raid damage motion finishes in the Damage
	/// state.
	/// </summary>
	public static int RestartActionTypeMax = (int)RestartActionType.blank;

	[System.NonSerialized]
	public RestartActionType RestartAction = RestartActionType.None;

	// 敵の状態
	protected enum RoboState
	{
		/// <summary>
		/// Idle looks for a target. Shot fires or waits to chase. Chase re-paths toward the target.
		/// RunAway and Patrol walk queued points. Reinforce and ReinforceWait run the delayed
		/// appearance. Damage holds the robot until its damage motion ends.
		/// </summary>
		Idle,
		Shot,
		Chase,
		RunAway,
		Reinforce,
		ReinforceWait,
		Damage,
		Patrol,
	}
	
	private const float NavGoalRadius = 0f;			// 未使用 
	/// <summary>
	/// While standing still, the agent's avoidance radius is lerped toward this value. The moving
	/// states use m_radiusOnMove instead.
	/// </summary>
	private const float RadiusOnWait = 2f;			// 動いていないときのメイン敵ロボットの回避値
	/// <summary>
	/// Avoidance priority used while stationary. The moving states use m_navMeshPrio.
	/// </summary>
	private const int NavMeshPriority = 90;

	private const float ChaseTime		= 5f;			// ターゲットを最大なんびょう追いかけするか
	/// <summary>
	/// Compared against m_curTargetCnt in Shot and OnDamage, and against m_chaseCount in Chase,
	/// before a target may be re-evaluated.
	/// </summary>
	private const float TargetLockTime = 5f;			// 同じターゲットを狙い続けてロックを見直すまでの秒数
	
	protected RoboState m_state;						// 敵の状態（内部ステータス）
	
	protected float m_chaseCount = 0f;					// 追跡時間
	protected float m_runCount = 0f;					// 追跡先を更新するタイミングを調整
	protected float m_moveCount = 0f;					// 追跡中の移動時間
	
	/// <summary>
	/// Seconds the Shot state must accumulate with the target out of reach before it switches to
	/// Chase.
	/// </summary>
	private const float ChaseStartTime = 0.42f;		// ターゲットロック開始タイミング
	protected float m_chaseWaitCnt = 0f;

	/// <summary>
	/// Start lifts the robot by this amount. The Reinforce state then lerps it down to m_defPos,
	/// whose y is 0.
	/// </summary>
	private const float ReinforceAppearPosY = 3.3f;	// 配置時出現高さ。この高さの位置に事前配置しておいて出現させる
	
	protected float m_patrolCnt = 0f;
	
	protected bool m_isCancelRun = false;

	/// <summary>
	/// Seconds spent in the Reinforce state. It is reset to 0 when the robot lands.
	/// </summary>
	protected float m_stateWorkCnt = 0f;
	
	[System.NonSerialized]
	public List<AIType>	AIList = new List<AIType>();			// A.I.は複数設定できるようにした。なんらかの理由で使い分けたいんだと思われる。
	[System.NonSerialized]
	public bool IsBoss = true;								// BOSS扱いされる。あんま意味ない
	[System.NonSerialized]
	public int GroupId = -1;								// 同じIDを持つ敵ロボ達がグループとして扱われる。
	[System.NonSerialized]
	public float TargetTimeOutValue = -1f;					// ターゲットに指定時間以上補足されない場合、ブラックリストリストに入る
	[System.NonSerialized]
	public List<int> PatrolPointList = new List<int>();		// 巡回ポイント一覧
	[System.NonSerialized]
	public float SearchRange = -1f;							// 索敵射程。この範囲内にプレイヤが入っていないとターゲット候補に入らない。基本ないよ
	
	private AIType m_curAI = AIType.Wait;					// 行動の中で現在選択されている行動
	
	protected GameObject m_curAttackerToMe = null;
	
	protected GameObject m_prevShotTarget = null;			// 一つ前のターゲット
	/// <summary>
	/// Reset whenever m_shotTarget changes, so it measures continuous time on one target.
	/// </summary>
	protected float m_curTargetCnt = 0f;					// 同じターゲットを攻撃している時間。5秒たつと近接攻撃できるところまで踏み込んでくる

	protected bool m_isRunPvpAI = false;					// PVP AIをプレイヤの代わりに動かすとき。あんまみない
	
	/// <summary>
	/// Set by the rare-raid restart run. On arrival the robot becomes DontMove, and while the flag
	/// is set CurrentAIUpdate is skipped. OnDamage clears it for DontMove.
	/// </summary>
	protected bool m_isStopAfterRunAway = false;			// 逃走後移動を止める
	protected Vector3 m_turnVecAfterRunAway = Vector3.zero;	// 逃走後の旋回用ベクトル
	
	//-------------
	// ダメージイベント
	//-------------
	[System.NonSerialized]
	public int RareRaidHpOnStart = -1;						// レアレイドのHPを変更する
	[System.NonSerialized]
	public int RaidBossId = -1;								// レアレイドのBOSS ID
	[System.NonSerialized]
	public float DamageMotionRate = -1f;					// レアレイドがダメージモーションを再生するHP割合の間隔
	
	protected float m_damageMotionCnt = 0f;
	
	//-------------
	// レアレイドオーラ
	//-------------
	protected GameObject m_rareRaidAuraEffect = null;		// レアレイド時に展開されるオーラ
	
	//-------------
	// 逃げ撃ち
	//-------------
	protected Queue<Vector3> m_runQueue 			= new Queue<Vector3> ();						// ターゲットへの移動
	/// <summary>
	/// Used as a ring: the head is peeked as the next flee target, then moved to the tail.
	/// </summary>
	protected Queue<Vector3> m_runAwayPointQueue 	= new Queue<Vector3>();							// 逃げ先の移動候補
	
	//-------------
	// 巡回
	//-------------
	protected Queue<int> m_patrolPointQueue = new Queue<int>();
	/// <summary>
	/// Holds the patrol destination that was interrupted when a target appeared, so Patrol resumes
	/// there before taking the next patrol point.
	/// </summary>
	protected Queue<Vector3> m_patrolRecoverQueue = new Queue<Vector3>();
	
	//-------------
	// スキルモーションのきっかけ
	//-------------
	protected float m_skillRockonCnt = 0f;
	
	//-------------
	// CharaMove
	//-------------
	protected Vector3 m_curDestination 	= new Vector3 (0f, 0f, 0f);	// メイン敵ロボットの目的地
	/// <summary>
	/// RunUpdate calls SetDestination only when m_curDestination differs from this, which avoids
	/// re-pathing every frame.
	/// </summary>
	protected Vector3 m_prevDestination = new Vector3 (0f, 0f, 0f);	// ひとつ前のメイン敵ロボットの目的地
	/// <summary>
	/// Spawn position with y forced to 0. It is the landing spot for reinforcement and the location
	/// of the appearance effect.
	/// </summary>
	protected Vector3 m_defPos = new Vector3();
	
	//-------------
	// 再配置
	//-------------
	protected Vector3 m_appearPos = new Vector3();										// 配置時の出現位置
	
	//-------------
	// ターゲットtimeout
	//-------------
	protected float m_targetTimeoutCnt = 0f;
	
	//-------------
	// ダメージ状態時間
	//-------------
	protected float m_onDamageCnt = 0f;
	
	// 現在の行動
	public AIType CurrentAI { get { return m_curAI; } }
	
	//=============================
	//MonoBehaviour
	//=============================
	protected override void Start()
	{
		// The base start runs first, so HP and the other inherited state exist before the
		// rare-raid HP override below.
		base.Start();
		
		// The PVP subclass skips every enemy-specific setup below.
		if (this is BattlePVPEnemyRobo) {
			return;
		}
				
		// Start
		if (IsRareRaid) {
			// The override can only lower HP: it applies when 0 <= RareRaidHpOnStart <= HP. For
			// example, HP 1000 with value 600 gives 600, while values of 1500 or -1 leave HP
			// unchanged.
			if( RareRaidHpOnStart <= HP ) {
				if (RareRaidHpOnStart >= 0) {
					HP = RareRaidHpOnStart;
				}
			}
		}
		m_kind = CharaKind.Enemy;
		
		//-------------
		//---Char
		//-------------
		m_navGoalRadius = 0f;
		m_defPos = gameObject.transform.position;
		m_defPos.y = 0;
		
		// The first entry is the initial AI. CurrentAIUpdate re-selects the AI every frame anyway.
		if (AIList.Count > 0) {
			m_curAI = AIList[0];
		} else {
			Debug.LogError("あり得ないはず。。");
			m_curAI = AIType.Wait;
		}
		
		// Flee points are sorted by ID and then rotated by a random offset. For example, IDs 3, 1
		// and 7 with offset 2 are sorted to 1, 3, 7 and enqueued as 7, 1, 3.
		if (AIList.Contains(AIType.RunAway) || AIList.Contains(AIType.RunAwayHarf) || IsRareRaid)
		{
			if (!BattleManager.IsPVPSystem) {
				List<KeyValuePair<BattleEventPoint, int>> _ids = new List<KeyValuePair<BattleEventPoint, int>>();
				foreach (BattleEventPoint _evPoint in BattleManager.Instance.DestPointList) {
					_ids.Add(new KeyValuePair<BattleEventPoint, int>(_evPoint, _evPoint.ID));
				}
				_ids.Sort(CompareKeyValuePare);
				int _randIdx = Random.Range(0, BattleManager.Instance.DestPointList.Count);
				for (int _i = 0; _i < _ids.Count; ++_i) {
					int _addIdx = (_i + _randIdx) % _ids.Count;
					BattleEventPoint _evPoint = _ids[_addIdx].Key;
					m_runAwayPointQueue.Enqueue(_evPoint.gameObject.transform.position);
				}
				if (m_runAwayPointQueue.Count <= 0 && !IsRareRaid) {
					Debug.LogError("敵AIにRunAwayがセットされていますが、対応する移動ポイントがありません。");
				}
			}
		}

		// Copied into a queue so that Patrol can rotate through the IDs by dequeuing and
		// re-enqueuing them.
		foreach(int _patrolID in PatrolPointList) {
			m_patrolPointQueue.Enqueue(_patrolID);
		}
		
		// The agent is disabled before the robot is raised, so the lifted position is not held to
		// the NavMesh. Update re-enables the agent on landing.
		if (Reinforce != ReinforceType.None) {
			NavMeshAgent.enabled = false;
			gameObject.transform.Translate(new Vector3(0f, ReinforceAppearPosY, 0f)); 
			m_appearPos = gameObject.transform.position;
			SetCharaSetActive(false);
			m_isAppearance = true;
			
			m_state = RoboState.ReinforceWait;
		}
		if (IsRareRaid) {
			// Rare-raid bosses play the Final animation wherever Down would be used.
			RoboModel.ChangeOverrideAnim(BattleRoboModel.RoboAnimationType.Down,BattleRoboModel.RoboAnimationType.Final);
		}
	}

	/// <summary>
	/// Orders the pairs by ascending ID so the flee rotation in Start starts from a stable order.
	/// </summary>
	private int CompareKeyValuePare(KeyValuePair<BattleEventPoint, int> x, KeyValuePair<BattleEventPoint, int> y)
	{
		return x.Value.CompareTo(y.Value);
	}
		
	protected override void OnEnable()
	{
		base.OnEnable();
		if (this is BattlePVPEnemyRobo) {
			return;
		}
		
		// OnEnable
		if (m_state == RoboState.ReinforceWait) {
			RoboModel.BlobShadow.SetActive(false);
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (this is BattlePVPEnemyRobo && !m_isRunPvpAI) {//頭脳相手
			return;
		}

		if (m_isDead) {
			return;
		}
		
		if (m_isStop) {
			return;
		}
		
		if (m_stopMoveOnSkill) {
			return;
		}
		
		if (m_onTukamare) {
			return;
		}
		
		// During knockback only path following is skipped. AI selection and the state machine
		// still run.
		if (!m_onKnockBack) {
			RunUpdate();
		}
		
		// Runs before the state switch so that every state reads this frame's m_curAI.
		CurrentAIUpdate();
		
		switch (m_state) {
		// Lasts exactly one frame: it plays the appearance effect and map beacon, then moves on.
		case RoboState.ReinforceWait:
			BattleEffects.Play("Appearance", m_defPos);
			if (MapIcon) {
				MapIcon.PlayBeacon();
			}
			m_state = RoboState.Reinforce;
			break;
		// Each frame moves 16% of the remaining distance, so a 3.3 drop leaves about 2.77 after
		// one frame. After 1 second (2 seconds with a Spot camera) the robot snaps to m_defPos and
		// becomes active.
		case RoboState.Reinforce:
			float _max = 1f;
			if (ReinforceCamera == ReinforceCameraType.Spot || ReinforceCamera == ReinforceCameraType.SpotAndArrow) {
				_max = 2f;
			}
			if (m_stateWorkCnt >= _max) {
				gameObject.transform.position = m_defPos;
				RoboModel.BlobShadow.SetActive(true);
				NavMeshAgent.enabled = true;
				m_isAppearance = false;
				m_state = RoboState.Idle;
				m_stateWorkCnt = 0f;
				// The pause is broadcast once, and the flag is then cleared.
				if (PauseAfterAppearance) {
					gameObject.BroadcastMessage("OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					PauseAfterAppearance = false;
				}
			} else {
				gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, m_defPos, 0.16f);
				m_stateWorkCnt += Time.deltaTime;
			}
			break;
		case RoboState.Idle:
			NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority = NavMeshPriority;
			NavMeshAgent.updateRotation = false;		// m_AI.updateRotation
			RockonUpdate();
			// After a rare-raid run the robot keeps turning toward the reverse of the heading it
			// arrived with.
			if (m_isStopAfterRunAway) {
				TurnToVec(m_turnVecAfterRunAway);
			}
			if (m_shotTarget) {
				m_state = RoboState.Shot;
			} else if (m_curAI == AIType.Patrol || m_curAI == AIType.PatrolDontMove) {
				m_state = RoboState.Patrol;
			}
			break;
		case RoboState.Shot:
			NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority = NavMeshPriority;
			NavMeshAgent.updateRotation = false;		// m_AI.updateRotation
			// While an attack motion plays, Shot keeps firing at the same target and skips
			// re-targeting and the range checks.
			if (IsDuringAttackMotion()) {
				Shot(m_shotTarget);
				break;
			}
			// The robot re-targets when its target is gone or dead, on every frame for HelpCamp,
			// or after 5 seconds on the same target.
			if (m_shotTarget == null 
				|| m_shotTarget.GetComponent<BattleChara>().IsDead()
				|| m_curAI == AIType.HelpCamp
				|| m_curTargetCnt >= TargetLockTime
				) 
			{
				RockonUpdate();
			}
			
			if (m_shotTarget) {
				TurnToTarget(m_shotTarget);
				// The robot fires only when the target is within ShotAngle and also passes the
				// distance, state and wall checks. Facing the target without passing those checks
				// builds up m_chaseWaitCnt.
				if (CheckShotAngle(m_shotTarget, ShotAngle)) {
					if (CheckShotDist(m_shotTarget, ShotRange) && CheckShotState(m_shotTarget, true) && CheckShotWall(m_shotTarget))
					{
						Shot(m_shotTarget);
					} else {
						//追跡情報
						if (!(m_curAI == AIType.DontMove || m_curAI == AIType.PatrolDontMove || m_curAI == AIType.RunAway || m_curAI == AIType.RunAwayHarf)) {
							if (m_chaseWaitCnt >= ChaseStartTime) {
								m_state = RoboState.Chase;
								m_chaseWaitCnt = 0f;
							} else {
								m_chaseWaitCnt += Time.deltaTime;
							}
						}
					}
				}
			} else {
				m_state = RoboState.Idle;
				break;
			}
			break;
		case RoboState.Chase:
			m_onRun = NavMeshAgent.hasPath;
			NavMeshAgent.radius =	  	m_radiusOnMove;
			NavMeshAgent.avoidancePriority = m_navMeshPrio;
			NavMeshAgent.updateRotation = true;		// m_AI.updateRotation
			// The robot re-targets only when it has no target or has chased for longer than
			// TargetLockTime.
			bool _isCalcRockon = !(m_shotTarget && m_chaseCount <= TargetLockTime);
			if (_isCalcRockon) {
				RockonUpdate();
			}
			if (m_shotTarget) {
				// With ShotRange 10 and m_navGoalRadius 0 (set in Start), the robot stops chasing
				// at distance 9, one unit inside firing range.
				float _endRange = ShotRange - m_navGoalRadius - 1f;
				
				m_chaseCount += Time.deltaTime;
				// Every 0.5 seconds the target's current position replaces the run queue.
				// CancelRun(false) keeps the existing path, so the robot does not halt between
				// updates.
				if (m_runCount >= 0.5f) {
					CancelRun(false);
					m_runQueue.Enqueue(m_shotTarget.transform.position);
					m_runCount = 0f;
				} else {
					m_runCount += Time.deltaTime;
				}
				// The m_moveCount condition forces at least 0.5 seconds of chasing before
				// returning to Shot, which prevents flipping between states every frame.
				if (CheckShotDist(m_shotTarget, _endRange) && CheckShotWall(m_shotTarget)
					 && m_moveCount >= 0.5f)
				{
					CancelRun();
					m_state = RoboState.Shot;
				}
			} else if (IsNavMeshAgentArrived() && m_runQueue.Count <= 0) {
				m_state = RoboState.Idle;
			}
			m_moveCount += Time.deltaTime;
			break;
		case RoboState.RunAway:
			m_onRun = NavMeshAgent.hasPath;
			NavMeshAgent.radius = 		m_radiusOnMove;
			NavMeshAgent.avoidancePriority = m_navMeshPrio;
			NavMeshAgent.updateRotation = true;		// m_AI.updateRotation
			
			// Arrival requires that the agent has stopped, no run points are queued and no relay
			// trace is in progress.
			if (IsNavMeshAgentArrived() && m_runQueue.Count <= 0 && m_traceRelayStep == TraceRelayStep.None) {
				// Ends a rare-raid flight: the robot becomes DontMove, drops its target, records
				// the reverse facing for Idle, removes the speed effect and can be locked on
				// again.
				if (m_isStopAfterRunAway) {
					m_dashValue = 1f;
					m_curAI = AIType.DontMove;
					m_shotTarget = null;
					m_turnVecAfterRunAway = -gameObject.transform.forward;
					if (AddSpeedEffect) {
						Spawner.Destroy(AddSpeedEffect);
					}
					IsDisableRockon = false;
				}
				m_state = RoboState.Idle;
			}
			break;
		case RoboState.Damage:
			// ダメージステート
			NavMeshAgent.radius = 		Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority = NavMeshPriority;
			NavMeshAgent.updateRotation = false;		// m_AI.updateRotation
			
			// Fallback limit: after 3 seconds, any animation state that reaches 90% ends the
			// damage wait, even if the state is not Damage.
			float _maxMotionTime = 3f;
			
			if (!RoboModel.Animator.IsInTransition(0)) {
				if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("Damage") || m_damageMotionCnt >= _maxMotionTime) {
					if (RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
					{
						RoboModel.Animator.CrossFade("Idle", 0.2f);
						// The robot flees to the next point in the ring with a speed-up effect
						// bound to it. Plain RunAway also blocks lock-on and clears the forced
						// targets of robots locked onto it. If no flee point exists, control falls
						// through to the checks below.
						if (RestartAction ==  RestartActionType.RunAway || RestartAction == RestartActionType.RunAwayLockable) {
							// 逃げ撃ち
							if (m_runAwayPointQueue.Count > 0) {
								CancelRun();
								m_runQueue.Enqueue(m_runAwayPointQueue.Peek());
								m_runAwayPointQueue.Enqueue(m_runAwayPointQueue.Dequeue());

								GameObject _addSpeedObj = BattleEffects.Skill("SkillEffectSpeedUp");
								BattleSkillEffectSpeedUp _effect = _addSpeedObj.GetComponent<BattleSkillEffectSpeedUp>();
								_effect.Target = gameObject;
								_effect.CenterTrans = CenterTrans;
								_effect.AddScale = 1f;
								BindTarget _bind = _addSpeedObj.GetComponent<BindTarget>();
								if (!_bind) {
									_bind = _addSpeedObj.AddComponent<BindTarget>();
								}
								_bind.Target = gameObject.transform;
								_bind.BindPos = true;
								_bind.BindAngle = true;

								if (AddSpeedEffect) {
									Spawner.Destroy(AddSpeedEffect);
								}
								AddSpeedEffect = _effect.gameObject;

								if (RestartAction == RestartActionType.RunAway) {
									IsDisableRockon = true;
									foreach (BattleRobo _robo in EnemyOnRockToMe) {
										if (_robo) {
											_robo.SetForceShotTarget(null);
										}
									}
								}
								// The dash speed comes from the RareRaidDashSpeed parameter.
								// RunAway resets it to 1 on arrival.
								m_dashValue = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.RareRaidDashSpeed));
								m_isStopAfterRunAway = true;
								m_state = RoboState.RunAway;
								break;
							}
						}
						
						// The blacklist is replaced by the old target alone. The loop then picks
						// uniformly among eligible players: the k-th eligible player replaces the
						// choice with probability 1/k, so the first is always taken and the second
						// with 1/2.
						if (RestartAction == RestartActionType.ChangeTarget) {
							int _listCnt = 1;
							if (m_shotTarget) {
								m_targetBlackList.Clear();
								m_targetBlackList.Add(m_shotTarget);
								m_shotTarget = null;
								m_forceShotTarget = null;
							}
							foreach (GameObject _player in this.BattleManager.PlayerList) {
								if (m_targetBlackList.Contains(_player)) {
									continue;
								}
								if (!CheckShotState(_player, false)) {
									continue;
								}
								if (Random.Range(0, _listCnt) == 0) {
									m_shotTarget = _player;
								}
								_listCnt ++;
							}
						}
						
						m_state = RoboState.Idle;
						break;
					}
				}
			}
			m_damageMotionCnt += Time.deltaTime;
			break;
			
		case RoboState.Patrol:
			m_onRun = NavMeshAgent.hasPath;
			if (m_onRun) {
				NavMeshAgent.radius = 		m_radiusOnMove;
				NavMeshAgent.avoidancePriority = m_navMeshPrio;
				NavMeshAgent.updateRotation = true;		// m_AI.updateRotation
			} else {
				NavMeshAgent.radius = 		Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
				NavMeshAgent.avoidancePriority = NavMeshPriority;
				NavMeshAgent.updateRotation = false;		// m_AI.updateRotation
			}
			
			bool isArrived = (IsNavMeshAgentArrived() && m_runQueue.Count <= 0 && m_traceRelayStep == TraceRelayStep.None);
			// The robot waits PatrolWaitTime seconds at each arrival. An interrupted destination
			// is resumed before the next patrol point is taken.
			if (m_patrolCnt >= PatrolWaitTime) {
				if (isArrived) {
					m_patrolCnt = 0f;
					
					if (m_patrolRecoverQueue.Count > 0) {
						m_runQueue.Enqueue(m_patrolRecoverQueue.Dequeue());
					} else {
						bool _exist = false;
						Vector3 _destPos = Vector3.zero;
						// The ID is re-enqueued straight away, so the points cycle in order. A
						// Dequeue on an empty queue throws, so Patrol needs at least one entry in
						// PatrolPointList.
						int _destPointId = m_patrolPointQueue.Dequeue();
						foreach(BattleEventPoint _evPoint in BattleManager.Instance.DestPointList) {
							if (_evPoint.ID == _destPointId) {
								_destPos = _evPoint.gameObject.transform.position;
								_exist = true;
								break;
							}
						}
						m_patrolPointQueue.Enqueue(_destPointId);
						if (_exist) {
							m_runQueue.Enqueue(_destPos);
						} else {
							// Keeping the counter at the wait time makes the next frame try the
							// following patrol point immediately.
							m_patrolCnt = PatrolWaitTime; //if (m_patrolCnt >= PatrolWaitTime)から先に進めない。Play止まっていると見えるので数値は変えない
						}
					}
				}
			} else {
				if (isArrived) {
					m_patrolCnt += Time.deltaTime;
				}
			}
			
			// Patrol looks for targets every frame. When it finds one, any unreached destination
			// is saved for recovery before switching to Shot.
			RockonUpdate();
			if (m_shotTarget) {
				if (!IsNavMeshAgentArrived()) {
					m_patrolRecoverQueue.Clear();
					m_patrolRecoverQueue.Enqueue(NavMeshAgent.destination);
				}
				CancelRun();
				m_state = RoboState.Shot;
			}
			break;
		}
		
		// ロボットスキル関連
		if (m_cpuSkillEnable) {
			if (m_state == RoboState.Idle || m_state == RoboState.Shot || m_state == RoboState.Chase) {
				if (EnableRoboSkill()) {
					if (ExistTargetOnSkillRange()) {
						CurSkillTarget = m_roboSkillRangeChecker.GetTargetOnRange();
						if (m_skillRockonCnt >= 6f && CurSkillTarget) {
							m_skillRockonCnt = 0f;
							OnRoboSkillStart();
						} else {
							m_skillRockonCnt += Time.deltaTime;
						}
					}
				}
			}
		}
		
		// Resetting the counter outside Chase makes each chase start its minimum 0.5-second
		// movement from zero.
		if (m_state != RoboState.Chase) {
			m_moveCount = 0f;
		}
		
		// ターゲットにtimeOutを設定していたら処理
		if (TargetTimeOutValue >= 0f) {
			// ターゲットと通信中はtimeOutInitialize
			if (m_onShotAfter) {
				m_targetTimeoutCnt = 0f;
			//ターゲットが同じならtimeOutCnt加算
			} else if (m_shotTarget == m_prevShotTarget && m_shotTarget) {
				m_targetTimeoutCnt += Time.deltaTime;
				// timeOutしたらblacklist設定
				if (m_targetTimeoutCnt >= TargetTimeOutValue) {
					if (m_targetBlackList.Contains(m_shotTarget)) {
					} else {
						Debug.LogWarning("BlackList add. cnt : "+  m_targetTimeoutCnt.ToString() + ", time : " + TargetTimeOutValue.ToString());
						// The blacklist only ever holds the last timed-out target, because earlier
						// entries are cleared.
						m_targetBlackList.Clear();
						m_targetBlackList.Add(m_shotTarget);
					}
				}
			}
			// ターゲットが変わったらtimeOutCntリセット
			if (m_shotTarget != m_prevShotTarget) {
				m_targetTimeoutCnt = 0f;
			}
		}
		
		// m_onDamageCntの計算
		if (this.BattleManager.EnemyRoboListOnDamage.Contains(this)) {
			m_onDamageCnt += Time.deltaTime;
		} else {
			m_onDamageCnt -= Time.deltaTime;
			m_onDamageCnt = Mathf.Max(m_onDamageCnt, 0f);
		}
		
		// ターゲット更新
		if (m_shotTarget == m_prevShotTarget) {
			if (m_shotTarget) {
				m_curTargetCnt += Time.deltaTime;
			}
		} else {
			m_curTargetCnt = 0f;
		}
		m_prevShotTarget = m_shotTarget;
	}
	
	protected override void UpdateEffect()
	{
		base.UpdateEffect();
		
		// レイドボスなら常時エフェクト
		if (IsRareRaid) {
			if (!IsDead()) {
				if (!m_rareRaidAuraEffect) {
					m_rareRaidAuraEffect = BattleEffects.Play("RareRaidAura", gameObject.transform.position);
					m_rareRaidAuraEffect.GetComponent<BindTarget>().Target = gameObject.transform;
				}
			} else {
				if (m_rareRaidAuraEffect) {
					BattleEffects.Destroy(m_rareRaidAuraEffect);
					m_rareRaidAuraEffect = null;
				}
			}
		}
	}

	//=============================
	//Private
	//=============================
	private void RunUpdate()
	{
		bool _doAfterArrive = false;
		NavMeshAgent.speed = RunSpeed; //ジョグする値
		
		// A relay trace takes priority over the run queue. StartRelay stores any current goal and
		// clears the path. TraceRelay then takes one relay point per arrival and finally restores
		// the stored goal.
		if (m_traceRelayStep != TraceRelayStep.None) {
			switch(m_traceRelayStep) {
			case TraceRelayStep.StartRelay:
				if (NavMeshAgent.hasPath) {
					m_swipeGoalPrevRelay = NavMeshAgent.destination;
					NavMeshAgent.ResetPath();
					m_isExistGoalPrevRelay = true;
				} else {
					m_isExistGoalPrevRelay = false;
				}
				
				m_traceRelayStep = TraceRelayStep.TraceRelay;
				break;
			case TraceRelayStep.TraceRelay:
				if (IsNavMeshAgentArrived()) {
					if (m_relayPointsQueue.Count > 0) {
						m_curDestination = m_relayPointsQueue.Dequeue();
					} else {
						if(m_isExistGoalPrevRelay) {
							m_curDestination = m_swipeGoalPrevRelay;
						}
						m_traceRelayStep = TraceRelayStep.None;
					}
				}
				break;
			}
		} else if (IsNavMeshAgentArrived() || m_isCancelRun) {
			if(m_runQueue.Count > 0) { 
				m_curDestination = m_runQueue.Dequeue ();
				_doAfterArrive = true;
			}
		}

		// Navmeshの目的地が未到達なら再指示する
		if (m_curDestination != m_prevDestination || (_doAfterArrive && !NavMeshAgent.hasPath && !m_isNavMeshPathPartial)
		) {
			if (!NavMeshAgent.pathPending) {
				NavMeshAgent.SetDestination(m_curDestination);
				m_prevDestination = m_curDestination;
				m_isNavMeshPathPartial = false;
			}
		}
		// The cancel flag lasts for only one RunUpdate.
		m_isCancelRun = false;
	}
	
	private void CurrentAIUpdate()
	{
		// 停止中は更新しない
		if (m_isStopAfterRunAway) {
			// Keeps DontMove locked in after a rare-raid run until OnDamage clears the flag.
			return;
		}
		
		AIType _curAI = AIType.blank;
		// Conditional types win only when their candidate list is non-empty. All other types win
		// unconditionally, so an entry such as ToNearPlayer placed after ToKinsetu takes over when
		// no melee players are alive.
		foreach (AIType _ai in AIList) {
			switch(_ai) {
			case AIType.ToKinsetu:
			case AIType.ToJyuugeki:
			case AIType.ToSyahou:
			case AIType.HelpNearEnemy:
			case AIType.ToNearOnAllDead:
			case AIType.HelpCamp:
				if (GetCheckRockonPlayerList(_ai).Count > 0) {
					_curAI = _ai;
				}
				break;
			case AIType.RunAwayHarf:
				// With MAXHP 1000, HP 499 triggers this and HP 500 does not. In PVP the robot also
				// needs a friendly camp that can heal it.
				if (HP < MAXHP * 0.5f || BattleManager.IsPVPSystem && m_prevOnCampHeal) {
					if (!BattleManager.IsPVPSystem || GetCampForHeal()) {
						_curAI = _ai;
					}
				}
				break;
			default:
				_curAI = _ai;
				break;
			}
			
			if (_curAI != AIType.blank) {
				break;
			}
		}

		if (_curAI != AIType.blank) {
			m_curAI = _curAI;
		} else {
			// If no entry matched, the robot falls back to Wait.
			m_curAI = AIType.Wait;
		}
	}
	
	private void RockonUpdate()
	{
		List<GameObject> _playerList = GetCheckRockonPlayerList(m_curAI);
		// Candidates from the AI type are searched with unlimited range. Without them, all players
		// are searched within SearchRange or the default gun range.
		if (_playerList.Count > 0) {
			m_shotTarget = CheckRockon(m_shotTarget, _playerList, float.MaxValue, true, true, true, true, false);
		} else {
			float _dist = (SearchRange >= 0f) ? SearchRange : float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));
			m_shotTarget = CheckRockon(m_shotTarget, this.BattleManager.PlayerList, _dist, false, false, false, false, false);
		}
	}
	
	private List<GameObject> GetCheckRockonPlayerList(AIType _ai)
	{
		List<GameObject> _list = new List<GameObject>();
		
		switch(_ai) {
		// Wait, DontMove, RunAway, RunAwayHarf, Patrol and PatrolDontMove have no case here and
		// return an empty list.
		case AIType.ToCamp:
			_list.Add(this.BattleManager.PlayerCamp.gameObject);
			break;
		case AIType.ToNearPlayer:
			_list.AddRange(this.BattleManager.PlayerList);
			break;
		case AIType.ToKinsetu:
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattlePlayerRobo _robo = _obj.GetComponent<BattlePlayerRobo>();
				if (_robo.IsDead() == false) {
					if (_robo.AttackType == RoboAttackType.Kinsetu) {
						_list.Add(_obj);
					}
				}
			}
			break;
		case AIType.ToJyuugeki:
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattlePlayerRobo _robo = _obj.GetComponent<BattlePlayerRobo>();
				if (_robo.IsDead() == false) {
					if (_robo.AttackType == RoboAttackType.Jyuugeki) {
						_list.Add(_obj);
					}
				}
			}
			break;
		case AIType.ToSyahou:
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattlePlayerRobo _robo = _obj.GetComponent<BattlePlayerRobo>();
				if (_robo.IsDead() == false) {
					if (_robo.AttackType == RoboAttackType.Syahou) {
						_list.Add(_obj);
					}
				}
			}
			break;
		case AIType.ToHighHP:
			// Picks the single living robot with the most HP. On a tie the earlier robot in the
			// list is kept.
			BattleRobo _isHigh = null;
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattleRobo _robo = _obj.GetComponent<BattleRobo>();
				if (_robo.IsDead() == false) {
					if (_isHigh == null || _robo.HP > _isHigh.HP) {
						_isHigh = _robo;
					}
				}
			}
			if (_isHigh) {
				_list.Add(_isHigh.gameObject);
			}
			break;
		case AIType.ToLowHP:
			BattleRobo _isLow = null;
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattleRobo _robo = _obj.GetComponent<BattleRobo>();
				if (_robo.IsDead() == false) {
					if (_isLow == null || _robo.HP < _isLow.HP) {
						_isLow = _robo;
					}
				}
			}
			if (_isLow) {
				_list.Add(_isLow.gameObject);
			}
			break;
		case AIType.ToNearOnAllDead:
			// Returns all players only when no other enemy robot is alive.
			bool _isExist = false;
			foreach (GameObject _obj in this.BattleManager.EnemyRoboList) {
				BattleRobo _robo = _obj.GetComponent<BattleRobo>();
				if (_robo.IsDead() == false && _robo != this) {
					_isExist = true;
					break;
				}
			}
			if (_isExist == false) {
				_list.AddRange(this.BattleManager.PlayerList);
			}
			break;
		case AIType.HelpNearEnemy:
			// Collects living players that are mid-attack and whose shot target has a BattleRobo
			// component.
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattlePlayerRobo _robo = _obj.GetComponent<BattlePlayerRobo>();
				if (_robo.IsDead() == false && _robo.IsDuringAttack()) {
					GameObject _shotTarget = _robo.GetShotTarget();
					BattleRobo _roboTarget = _shotTarget.GetComponent<BattleRobo>();
					if ( _roboTarget) {
						_list.Add(_obj);
					}
				}
			}
			break;
		case AIType.HelpCamp:
			// Like HelpNearEnemy, but keeps attackers whose shot target has a BattleCamp
			// component.
			foreach (GameObject _obj in this.BattleManager.PlayerRoboList) {
				BattlePlayerRobo _robo = _obj.GetComponent<BattlePlayerRobo>();
				if (_robo.IsDead() == false && _robo.IsDuringAttack()) {
					GameObject _shotTarget = _robo.GetShotTarget();
					BattleCamp _campTarget = _shotTarget.GetComponent<BattleCamp>();
					if ( _campTarget) {
						_list.Add(_obj);
					}
				}
			}
			break;
		}
		
		return _list;
	}
	
	// 逃げの停止
	private void CancelRun(bool _resetPath = true) {
		// Aborts any relay trace and empties the run queue. The m_isCancelRun flag then lets
		// RunUpdate take the next enqueued point immediately.
		if (m_traceRelayStep != TraceRelayStep.None) {
			m_traceRelayStep = TraceRelayStep.None;
			m_relayPointsQueue.Clear();
		}
		// ResetPath is skipped while the agent is disabled, for example while waiting to appear.
		if (_resetPath && NavMeshAgent.enabled) {
			NavMeshAgent.ResetPath();
		}
		m_runQueue.Clear();
		m_isCancelRun = true;
	}
	
	// ターゲットを変更
	private void ChangeTargetTo (BattleChara _target)
	{
		// A dead target is ignored, and the current target stays.
		if (!_target.IsDead()) {
			m_shotTarget = _target.gameObject;
		}
	}
	
	private bool IsCampHealEnable(BattleCamp _camp) {
		// A camp can heal only when it is alive, has heal stock left and this robot is below
		// MAXHP.
		if (_camp && !_camp.IsDead() && _camp.HealStock > 0 && HP < MAXHP) {
			return true;
		}
		return false;
	}

	private BattleCamp GetCampForHeal() {
		// Returns the first qualifying camp in EnemyCampList order, or null if none qualifies.
		foreach(BattleCamp _camp in this.BattleManager.EnemyCampList) {
			if (IsCampHealEnable(_camp)) {
				return _camp;
			}
		}
		return null;
	}

	//=============================
	//Public
	//=============================
	//--------------------
	//--ダメージ
	//--------------------
	public override void OnDamage(GameObject _attacker, float _damage, float _addValue = 1f, bool _isSkill = false, RoboAttackType _attackType = RoboAttackType.blank, float _knockBack = 0.0f, KnockBackType _knockBackType = KnockBackType.Normal)
	{
		// HP is captured before the base applies damage, so the rare-raid threshold checks below
		// can detect a crossing.
		int prevHP = HP;
		if (HP > 0) {
			// The attacker is recorded only while the robot is alive before the hit, and is
			// credited in OnEnemyDead.
			m_curAttackerToMe = _attacker;
		}
		
		base.OnDamage(_attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType);
		
		if (this is BattlePVPEnemyRobo && !m_isRunPvpAI) {
			return;
		}

		// Fleeing AIs react to any hit unless they are already fleeing or in a damage motion. In
		// PVP they run to a heal camp unless already in a heal area. Otherwise they take the next
		// point in the flee ring.
		if (m_curAI == AIType.RunAway || m_curAI == AIType.RunAwayHarf)
		{
			if (m_state != RoboState.RunAway && m_state != RoboState.Damage) {
				if (BattleManager.IsPVPSystem) {
					if (!m_onCampHealArea) {
						BattleCamp _healCamp = GetCampForHeal();
						if (_healCamp) {
							CancelRun();
							m_runQueue.Enqueue(_healCamp.gameObject.transform.position);
							m_state = RoboState.RunAway;
						}
					}
				} else {
					if (m_runAwayPointQueue.Count > 0) {
						CancelRun();
						m_runQueue.Enqueue(m_runAwayPointQueue.Peek());
						m_runAwayPointQueue.Enqueue(m_runAwayPointQueue.Dequeue());
						m_state = RoboState.RunAway;
					}
				}
			}
		} else {
			// 交戦対象なしならTarget決定
			bool _rockon = true;
			// A negative RevengeTime disables retaliation. Otherwise the robot must have spent
			// RevengeTime net seconds on the on-damage list before it turns on the attacker.
			if (RevengeTime < 0f) {
				_rockon = false;
			} else if (m_onDamageCnt < RevengeTime) {
				_rockon = false;
			}
			
			if (_rockon && m_shotTarget == null) {
				m_shotTarget = _attacker;
			}
			
			// ターゲットを長時間狙えていなかったら
			if (_rockon && m_curTargetCnt >= TargetLockTime && m_curAI != AIType.HelpCamp && !m_targetBlackList.Contains(_attacker)) {
				// ロックオン
				m_shotTarget = _attacker;
			}
			
			// 交戦対象ならChaseにリセット
			if (m_shotTarget == _attacker && !m_targetBlackList.Contains(_attacker)) {
				m_chaseCount = 0f;
				m_curTargetCnt = 0f;
			}
			
			if (m_curAI == AIType.DontMove) {
				m_isStopAfterRunAway = false;
			}
		}
		
		if (IsRareRaid && !IsDead() && m_state != RoboState.Damage) {
			float _border = DamageMotionRate;
			if (_border > 0f) {
				// With a rate of 0.25 there are 3 thresholds: 0.75, 0.5 and 0.25. With MAXHP 1000,
				// a hit from 800 to 700 crosses 750 and starts the damage motion. Only the first
				// crossed threshold acts, because of the break.
				int _count = (int)(1f / _border) - 1;
				for (int i = 0; i < _count; i++) {
					float _value = 1f - (_border * (i + 1));
					if (prevHP >= MAXHP * _value && HP < MAXHP * _value) {
						if (AddSpeedEffect) {
							Spawner.Destroy(AddSpeedEffect);
						}
						RoboModel.Animator.Play("Damage", 0, 0);
						
						AddBomb(3, 0.5f, 2f, 0.3f, 0.9f);
						
						CancelRun();
						
						m_damageMotionCnt = 0;
						m_state = RoboState.Damage;
						break;
					}
				}
			}
		}
	}
	
	// 死亡時
	protected override void OnDead()
	{
		base.OnDead();
		
		if (this is BattlePVPEnemyRobo) {
			return;
		}
		
		if (AddSpeedEffect) {
			Spawner.Destroy(AddSpeedEffect);
			AddSpeedEffect = null;
		}
		
		// Rewards are granted immediately. The defeat cut-in is queued on m_funcOnUpdateQueue to
		// run later.
		this.BattleManager.AddPlayerExp(PlayerExp);
		this.BattleManager.AddPilotExp(PilotExp);
		this.BattleManager.AddMoney(Money);
		System.Action _defeatEnd = () => {
			// Rare raids play extra explosions and the raid defeat cut-in. If CutinId is positive,
			// its message plays first and the enemy defeat cut-in starts from its callback.
			if (IsRareRaid) {
				AddBomb(5, 0.3f, 2f, 0.3f, 0.9f);
				m_defeatCutin = PopUpManager.Instance.StartRaidBossDefeat();
			} else if (CutinId > 0) {
				m_defeatMessage = PopUpManager.Instance.GoHomeMessageStart(CutinId, false, () => {
						m_defeatCutin = PopUpManager.Instance.StartEnemyDefeat(EnemyId);
					});
			} else {
				m_defeatCutin = PopUpManager.Instance.StartEnemyDefeat(EnemyId);
			}
		};
		m_funcOnUpdateQueue.Enqueue(_defeatEnd);
		
		this.BattleManager.OnEnemyDead(EnemyId, GroupId, m_curAttackerToMe);
	}
	
	// 死亡時ボン追加
	protected override void OnDeadBomb()
	{
		base.OnDeadBomb();
		
		if (this is BattlePVPEnemyRobo) {
			return;
		}
		
		// Any non-negative category drops an item at the robot's centre. A negative value disables
		// the drop.
		if (DropItemCatId >= 0) {
			this.BattleManager.GetItem(DropItemCatId, DropItemNum, DropItemRarity, CenterTrans.position);
		}
		SoundPlayer.PlaySE(Sound.SE.SE023_BTL_BURST1);
		this.BattleManager.OnEnemyDeadBomb();
	}
	
	// タツカマレ
	public override void OnTukamare(Transform _attachTrans)
	{
		base.OnTukamare(_attachTrans);
		
		// Pending movement is discarded while the robot is grabbed. Update also returns early
		// while m_onTukamare is set.
		CancelRun();
	}
	
	// ロボットスキル発動(プレイヤスキルとごっちゃになるといけないので、OVERRIDE BASEして別途取ってこないように)
	public override void OnRoboSkillStart()
	{
		// The PVP subclass uses the base skill start without the pause and handoff below.
		if (this is BattlePVPEnemyRobo) {
			base.OnRoboSkillStart();
			return;
		}
		
		if (!EnableRoboSkill()) {
			return;
		}
		base.OnRoboSkillStart();
		
		// The battle is paused for SkillForceExit, and the skill manager's ForceExit callback
		// later resumes it and registers this robot's skill, but only if the robot is still alive.
		this.BattleManager.BattleRoot.BroadcastMessage("OnPause", PauseType.SkillForceExit, SendMessageOptions.DontRequireReceiver);
		
		System.Action _end = () => {
			if (IsDead() == false) {
				this.BattleManager.BattleRoot.BroadcastMessage("OnResume", PauseType.SkillForceExit, SendMessageOptions.DontRequireReceiver);
				this.BattleManager.RoboSkillManager.SetRoboSkill(this, RoboSkillId, RoboSkillLevel);
			}
		};
		this.BattleManager.RoboSkillManager.ForceExit(_end);
	}
}
