/*
 * Controls a computer-driven allied robot through a per-frame state machine: it drops in as a
 * reinforcement, picks targets, shoots, chases, and leaves after reaching a random kill quota.
 * Each Update first re-chooses the active AI from AIList in CurrentAIUpdate and advances queued
 * navigation in RunUpdate, then steps the current RoboState. RockonUpdate and
 * GetCheckRockonEnemyList turn the active AI into a candidate target list. While chasing, the
 * target's position is pushed into m_runQueue every half second, and RunUpdate hands it to the
 * NavMeshAgent. m_stateWorkCnt is one timer shared by the reinforce and leave phases, and it is
 * reset on each of their transitions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleNpcRobo : BattleNormalRobo
{
	/// <summary>
	/// In this class only whether this is None matters: any other value makes Start lift and hide
	/// the robot and begin in ReinforceWait.
	/// </summary>
	[NonSerialized]
	public ReinforceType	Reinforce	= ReinforceType.None;
	[NonSerialized]
	public int				ReinforceValue	= 0;
	/// <summary>
	/// Spot and SpotAndArrow stretch the Reinforce descent to 2 seconds; every other value gives 1
	/// second.
	/// </summary>
	[NonSerialized]
	public ReinforceCameraType ReinforceCamera = ReinforceCameraType.None;
	[NonSerialized]
	public int				NpcId	= 0;
	/// <summary>
	/// Passed to GoHomeMessageStart when the kill quota is met in OnBeatEnemy.
	/// </summary>
	[NonSerialized]
	public int				CutinId = 0;
	[NonSerialized]
	public bool				PauseAfterAppearance = false;	// 援軍到着演出直後でポーズ状態にする
	//==========================================================
	// Const Value.
	//==========================================================
	private const float NavGoalRadius			= 0.0f;
	/// <summary>
	/// Agent radius that Idle and Shot ease toward each frame; Chase switches to m_radiusOnMove
	/// instead.
	/// </summary>
	private const float RadiusOnWait = 2f;

	/// <summary>
	/// Seconds a chased target stays locked before RockonUpdate may retarget; damage from that
	/// target resets the count in OnDamage.
	/// </summary>
	private const float ChaseTime = 5.0f;
	/// <summary>
	/// Seconds a facing but unhittable target must persist in Shot before the robot switches to
	/// Chase.
	/// </summary>
	private const float ChaseStartTime = 0.42f;
	/// <summary>
	/// Start raises the robot by this amount, and Leave lerps y up to this absolute height.
	/// </summary>
	protected const float ReinforceAppearPosY = 3.3f;	// 出撃箇所

	/// <summary>
	/// Avoidance priority used in Idle and Shot; Chase uses m_navMeshPrio instead.
	/// </summary>
	private const int NavMeshPriority = 90;


	//==========================================================
	// State.
	//==========================================================
	enum RoboState
	{
		Idle,
		Shot,
		Chase,
		/// <summary>
		/// Set only in Start for reinforcements; the first Update plays the appearance effect and
		/// moves on to Reinforce in that same frame.
		/// </summary>
		ReinforceWait,
		Reinforce,
		/// <summary>
		/// Entered from OnBeatEnemy; it waits 2 seconds, then Leave lifts the robot and hides it.
		/// </summary>
		LeaveWait,
		Leave
	};

	//==========================================================
	// AI.
	//==========================================================
	public enum AIType
	{
		Wait,
		ToNearCamp,
		ToNearEnemy,
		ToKinsetu,
		ToJyuugeki,
		ToSyahou,
		ToHighHP,
		ToLowHP,
		HelpNearPlayer,
		ToNearOnAllDead,
		HelpCamp,
		DontMove,
		/// <summary>
		/// Sentinel rather than a behaviour: the Max counts use it, and CurrentAIUpdate uses it to
		/// mean "no AI chosen yet".
		/// </summary>
		blank
	}

	public static int	AITypeMax		= (int)AIType.blank;
	[NonSerialized]
	public	List<AIType>	AIList			= new List<AIType>();		// AIリスト


	// 出現タイプ
	public enum	ReinforceType
	{
		None,
		PlayerDead,
		OnTime,
		blank,
	}

	public static int	ReinforceTypeMax		= (int)ReinforceType.blank;

	// 出現カメラタイプ
	public enum ReinforceCameraType
	{
		None,			// なし
		Spot,			// 出現場所を見る
		Arrow,			// 出現矢印だけ表示
		SpotAndArrow,	// 出現場所を見る＋出現矢印を表示
		blank,
	}

	public static int	ReinforceCameraTypeMax	= (int)ReinforceCameraType.blank;

	//==========================================================
	// Members.
	//==========================================================
	private		RoboState	m_state;
	/// <summary>
	/// Time spent chasing the current target; once it passes ChaseTime the lock drops and
	/// RockonUpdate may pick a new target.
	/// </summary>
	private		float		m_chaseCount	= 0.0f;
	/// <summary>
	/// Timer for re-queuing the target's position in Chase; it wraps every 0.5 seconds.
	/// </summary>
	private		float		m_runCount		= 0.0f;
	/// <summary>
	/// Time spent in the current Chase; the end of Update resets it in every other state, so each
	/// chase lasts at least 0.5 seconds before returning to Shot.
	/// </summary>
	private		float		m_moveCount		= 0.0f;
	private		float		m_chaseWaitCnt	= 0.0f;
	/// <summary>
	/// Set by CancelRun so the next RunUpdate dequeues a destination even before the agent arrives;
	/// cleared at the end of every RunUpdate.
	/// </summary>
	private		bool		m_isCancelRun	= false;
	/// <summary>
	/// Shared phase timer for Reinforce, LeaveWait and Leave; reset whenever one of those phases
	/// ends.
	/// </summary>
	private		float		m_stateWorkCnt	= 0.0f;
	private		AIType		m_curAI			= AIType.Wait;
	/// <summary>
	/// Destinations waiting to be given to the NavMeshAgent by RunUpdate, one per arrival or
	/// cancel.
	/// </summary>
	private		Queue<Vector3>	m_runQueue		= new Queue<Vector3>();

	private		Vector3		m_curDestination	= new Vector3(0,0,0);
	/// <summary>
	/// RunUpdate calls SetDestination only when this differs from m_curDestination, or when a new
	/// move must restart a lost path.
	/// </summary>
	private		Vector3		m_prevDestination	= new Vector3(0,0,0);

	/// <summary>
	/// Spawn point flattened to y = 0; a reinforcement descends to it and snaps onto it when it
	/// lands.
	/// </summary>
	private		Vector3		m_defPos		= new Vector3();
	private		Vector3		m_appearPos		= new Vector3();
	/// <summary>
	/// Ground point where Leave starts its upward lerp.
	/// </summary>
	private		Vector3		m_leavePos		= new Vector3();

	/// <summary>
	/// Kill quota rolled in Start; OnBeatEnemy starts the leave sequence once m_beatEnemyCnt
	/// reaches it.
	/// </summary>
	private		int			m_beatEnemyNum	= 0;
	private		int			m_beatEnemyCnt	= 0;

	// 制限時間付きスキル
	private float m_skillRockonCnt = 0.0f;

	public AIType CurrentAI{ get { return m_curAI; } }
	public int BeatEnemyCnt
	{
		get{ return m_beatEnemyCnt;}
		set{ m_beatEnemyCnt = value;}

	}


	//==========================================================
	// Initilize.
	//==========================================================
	protected override void Start()
	{
		base.Start();
		m_kind				= CharaKind.Npc;
		m_navGoalRadius		= NavGoalRadius;

		// Only the ground position is kept, so the lift applied later for reinforcements does not
		// carry into the landing point.
		m_defPos				= this.gameObject.transform.position;
		m_defPos.y				= 0;
		if ( AIList.Count > 0)	// 通常のNPCはリストを１つだけ持っている
		{
			m_curAI			= AIList[0];	// 専用リストの先頭
		}
		else
		{
			// With an empty AIList the robot falls back to Wait, which only targets enemies within
			// the common gun range.
			Debug.LogError("あり得ないはず。。");
			m_curAI		= AIType.Wait;
		}
		// 援軍の場合
		if ( Reinforce != ReinforceType.None )
		{
			// The agent is disabled first so the robot can be moved off the navmesh to its raised
			// appearance height.
			NavMeshAgent.enabled	= false;
			gameObject.transform.Translate(0, ReinforceAppearPosY, 0);
			m_appearPos			= this.gameObject.transform.position;
			SetCharaSetActive(false);
			m_isAppearance		= true;
			m_state				= RoboState.ReinforceWait;
		}

		// Cumulative roll over 0–99: below 10 gives quota 1, 10–49 gives 2, 50–89 gives 3. For
		// example, a roll of 37 fails 37 < 10, passes 37 < 50, so i = 1 and the quota is 2. Rolls
		// of 90–99 match no entry, so the quota stays 0 and the first kill already meets it.
		int[]	percent	= new int[] { 10, 40, 40,};	// 確率
		int	workPercent	= 0;
		int	randTable	= UnityEngine.Random.Range(0, 100);

		for (int i = 0; i < percent.Length; i++)
		{
			int	p	= percent[i];
			workPercent	+= p;
			if (randTable < workPercent)
			{
				m_beatEnemyNum	= i + 1;
				break;
			}
		}

	}

	protected override void OnEnable()
	{
		base.OnEnable ();
		// 出現演出
		if ( m_state == RoboState.ReinforceWait )
		{
			// The shadow stays hidden while the robot waits in the air; Reinforce turns it back on
			// when the robot lands.
			RoboModel.BlobShadow.SetActive ( false );
		}
	}

	//==========================================================
	// Update.
	//==========================================================
	protected override void Update()
	{
		base.Update();
		// These early returns freeze the whole state machine, including its timers and the skill
		// trigger.
		if ( m_isDead ) return;
		if ( m_isStop ) return;
		// スキルによる移動停止中は移動処理に入らない
		if (m_stopMoveOnSkill) return;
		if(m_onTukamare) return;

		// ノックバック中は移動処理しない
		if (!m_onKnockBack)
		{
			// Queued movement is not advanced during knockback, but AI selection and the state
			// logic below still run.
			RunUpdate();
		}

		// Runs before the switch so any RockonUpdate below uses this frame's AI.
		CurrentAIUpdate();

		switch(m_state)
		{
		case RoboState.ReinforceWait:
			// The effect plays at the landing point on the ground, not at the raised position.
			BattleEffects.Play ( "Appearance", m_defPos );

			if ( MapIcon )
			{
				MapIcon.PlayBeacon();
			}
			m_state					= RoboState.Reinforce;
			break;
		case RoboState.Reinforce:
			float	duration;
			if ( ReinforceCamera == ReinforceCameraType.Spot || ReinforceCamera == ReinforceCameraType.SpotAndArrow )
			{
				duration	= 2.0f;
			}
			else
			{
				duration	= 1.0f;
			}

			// When the duration is up, the robot snaps to the ground point, the agent and shadow
			// come back, and control passes to Idle.
			if ( duration <= m_stateWorkCnt )
			{
				this.gameObject.transform.position	= m_defPos;
				RoboModel.BlobShadow.SetActive ( true );
				NavMeshAgent.enabled	= true;
				m_isAppearance			= false;
				m_state					= RoboState.Idle;
				m_stateWorkCnt			= 0.0f;

				// 出撃時ポーズ
				if ( PauseAfterAppearance )
				{
					this.gameObject.BroadcastMessage ( "OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver );
					PauseAfterAppearance = false;
				}
			}
			else
			{
				// Moves 16% of the remaining distance each frame, so the approach slows down and
				// depends on frame rate. For example, starting 3.3 above the ground leaves 2.772
				// after one frame. The snap above finishes the descent.
				this.gameObject.transform.position	= Vector3.Lerp(this.gameObject.transform.position, m_defPos, 0.16f );
				m_stateWorkCnt	+= Time.deltaTime;
			}
			break;
		case RoboState.LeaveWait:
			// Waits 2 seconds before leaving.
			if ( m_stateWorkCnt >= 2f )
			{
				BattleEffects.Play("Leave", this.gameObject.transform.position );
				// Position is captured before the agent is disabled so Leave can lerp upward from
				// it.
				m_leavePos			= this.gameObject.transform.position;
				NavMeshAgent.enabled	= false;
				m_stateWorkCnt			= 0.0f;
				m_state					= RoboState.Leave;
			}
			else
			{
				m_stateWorkCnt	+= Time.deltaTime;
			}
			break;
		case RoboState.Leave:
			// After 0.2 seconds the robot is hidden; the state stays Leave, so this branch repeats
			// every later frame.
			if ( m_stateWorkCnt >= 0.2f )
			{
				SetCharaSetActive(false);
			}
			else
			{
				Vector3	endPos	= m_leavePos;
				endPos.y			= ReinforceAppearPosY;
				// t = elapsed / 0.2, so at 0.1 seconds the robot is halfway between its ground y
				// and ReinforceAppearPosY.
				this.gameObject.transform.position	= Vector3.Lerp(m_leavePos, endPos, m_stateWorkCnt / 0.2f);
				m_stateWorkCnt	+= Time.deltaTime;
			}
			break;
		case RoboState.Idle:
			NavMeshAgent.radius		= Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority	= NavMeshPriority;
			RockonUpdate();
			if (m_shotTarget)
			{
				m_state	= RoboState.Shot;
			}
			break;
		case RoboState.Shot:
			NavMeshAgent.radius		= Mathf.Lerp(NavMeshAgent.radius, RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority	= NavMeshPriority;
			// During an attack motion, Shot keeps being called on the same target and no
			// retargeting happens.
			if (IsDuringAttackMotion())
			{
				Shot(m_shotTarget);
			}
			else
			{
				// 射撃対象がない場合か、移動しないとき、他のAIを検索する
				if (!m_shotTarget ||
					m_shotTarget.GetComponent<BattleChara>().IsDead() ||
					m_curAI == AIType.HelpCamp ||
					m_curAI == AIType.DontMove)
				{
					RockonUpdate();
				}

				if(m_shotTarget)
				{
					TurnToTarget(m_shotTarget);
					// When the robot is not yet facing the target it only turns; range and wall
					// checks wait until the angle passes.
					if (CheckShotAngle(m_shotTarget, ShotAngle))
					{
						if (CheckShotDist(m_shotTarget, ShotRange) &&
							CheckShotState(m_shotTarget, true) &&
							CheckShotWall(m_shotTarget))
						{
							Shot(m_shotTarget);
						}
						else if(m_curAI != AIType.DontMove)
						{
							if(m_chaseWaitCnt >= ChaseStartTime)
							{
								m_state	= RoboState.Chase;
								m_chaseWaitCnt = 0.0f;
							}
							else
							{
								m_chaseWaitCnt += Time.deltaTime;
							}
						}
					}
				}
				else
				{
					m_state	= RoboState.Idle;
				}
			}
			break;
		case RoboState.Chase:
			// The run flag follows whether the agent currently has a path.
			m_onRun = NavMeshAgent.hasPath;
			NavMeshAgent.radius		= m_radiusOnMove;
			NavMeshAgent.avoidancePriority	= m_navMeshPrio;

			// The target stays locked only while it exists and the chase is within ChaseTime;
			// otherwise RockonUpdate picks again every frame.
			bool lockOnEnemy = m_shotTarget && m_chaseCount <= ChaseTime;

			if(!lockOnEnemy)
			{
				RockonUpdate();
			}

			if (m_shotTarget)
			{
				// A goal one unit inside ShotRange, so on returning to Shot the range check passes
				// with margin. For example, ShotRange 10 with goal radius 0 gives 9.
				float	goalRange	= ShotRange - m_navGoalRadius - 1.0f;

				m_chaseCount += Time.deltaTime;

				if (m_runCount >= 0.5f)
				{
					// Clears the queue without resetting the path, so the agent keeps moving until
					// the fresh target position is dequeued.
					CancelRun(false);
					m_runQueue.Enqueue(m_shotTarget.transform.position);
					m_runCount = 0.0f;
				}
				else
				{
					m_runCount += Time.deltaTime;
				}

				// The m_moveCount guard makes each chase last at least 0.5 seconds, which stops
				// rapid flipping between Shot and Chase at the range edge.
				if (CheckShotDist(m_shotTarget, goalRange) &&
					CheckShotWall(m_shotTarget) &&
					m_moveCount >= 0.5f)
				{
					// The path is reset so the robot stops where it is before it shoots.
					CancelRun(true);
					m_state	= RoboState.Shot;
				}
			}
			else
			{
				// With no target, the robot finishes its current path and any queued points before
				// going idle.
				if (IsNavMeshAgentArrived() && m_runQueue.Count <= 0)
				{
					m_state	= RoboState.Idle;
				}
			}
			m_moveCount += Time.deltaTime;
			break;
		default:
			break;
		}

		// CPUロボスキル
		// シーン遷移中、またはスキル中は発動しない
		if (m_cpuSkillEnable)
		{
			// The skill is considered only in combat states, not during appearance or leaving.
			if (m_state == RoboState.Idle ||
				m_state == RoboState.Shot ||
				m_state == RoboState.Chase)
			{
				if (EnableRoboSkill() &&
					ExistTargetOnSkillRange())
				{
					// 攻撃対象取得
					CurSkillTarget = m_roboSkillRangeChecker.GetTargetOnRange();

					// A target must be found over more than 0.1 seconds of accumulated checks
					// before the skill fires; the counter then restarts.
					if (m_skillRockonCnt >= 0.1f &&
						CurSkillTarget)
					{
						m_skillRockonCnt = 0.0f;
						OnRoboSkillStart();

					}
					else
					{
						m_skillRockonCnt += Time.deltaTime;
					}
				}
			}
		}

		// 接近カウンタリセット
		if(m_state != RoboState.Chase)
		{
			// Ends the chase minimum-duration window whenever the robot is outside Chase.
			m_moveCount = 0.0f;
		}
	}

	//==========================================================
	// Run Update.
	//==========================================================
	private void RunUpdate()
	{
		bool	startNewMove	= false;
		NavMeshAgent.speed	= RunSpeed;

		// Relay tracing takes precedence over m_runQueue: queued runs are not dequeued until the
		// relay finishes.
		if (m_traceRelayStep != TraceRelayStep.None)
		{
			switch (m_traceRelayStep)
			{
				case TraceRelayStep.StartRelay:
					// The current destination is saved and the path cleared, so that after the
					// relay points are walked the robot can resume toward it.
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
								// The saved destination is restored only if there was a path when
								// the relay started.
								m_curDestination = m_swipeGoalPrevRelay;
							}
							m_traceRelayStep = TraceRelayStep.None;
						}
					}
					break;
			}
		}
		else
		{
			// A cancel lets the next queued point replace the current one at once instead of
			// waiting for arrival.
			if (IsNavMeshAgentArrived() || m_isCancelRun)
			{
				if (m_runQueue.Count > 0)
				{
					m_curDestination	= m_runQueue.Dequeue();
					startNewMove	= true;
				}
			}
		}

		// Besides a changed destination, a new move whose path was lost (and not marked partial)
		// re-issues the same point.
		if(m_curDestination != m_prevDestination ||
			(startNewMove && !NavMeshAgent.hasPath && !m_isNavMeshPathPartial))
		{
			// While a path is still being computed, m_prevDestination is left unchanged so the
			// request is retried next frame.
			if (!NavMeshAgent.pathPending)
			{
				NavMeshAgent.SetDestination(m_curDestination);
				m_prevDestination	= m_curDestination;

				m_isNavMeshPathPartial	= false;
			}
		}
		m_isCancelRun	= false;
	}

	//==========================================================
	// Current AI Update.
	//==========================================================
	private void CurrentAIUpdate()
	{
		AIType	workAI	= AIType.blank;

		foreach (AIType ai in AIList)
		{
			// 対象の射程内に敵がいるかチェック
			switch (ai)
			{
				case AIType.ToKinsetu:
				case AIType.ToJyuugeki:
				case AIType.ToSyahou:
				case AIType.HelpNearPlayer:
				case AIType.ToNearOnAllDead:
				case AIType.HelpCamp:
					// These AIs apply only when their candidate list is non-empty. Every other
					// value is accepted at once. For example, [ToKinsetu, ToNearEnemy] with no
					// living melee enemies gives ToNearEnemy.
					if (GetCheckRockonEnemyList(ai).Count > 0)
					{
						workAI	= ai;
					}
					break;
				default:
					workAI	= ai;
					break;
			}

			if (workAI != AIType.blank)
			{
				break;
			}
		}

		if (workAI != AIType.blank)
		{
			m_curAI = workAI;
		}
		else
		{
			// An empty list, or one whose entries all failed their conditions, leaves the robot on
			// Wait.
			m_curAI = AIType.Wait;
		}
	}

	//==========================================================
	// Rockon Update.
	//==========================================================
	private void RockonUpdate()
	{
		if(m_curAI != AIType.Wait)
		{
			List<GameObject> checkEnemyList = GetCheckRockonEnemyList(m_curAI);

			if (checkEnemyList.Count > 0)
			{
				m_shotTarget = CheckRockon(m_shotTarget, checkEnemyList, float.MaxValue, true, true, true, true, false);
			}
			else
			{
				// When the AI's own list is empty, it falls back to any enemy within the common
				// gun range read from BattleCommonParam.
				float	rangeShot	= float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));
				m_shotTarget = CheckRockon(m_shotTarget, BattleManager.EnemyList, rangeShot, false, false, false, false, false);
			}
		}
		else
		{
			float	rangeShot	= float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RangeJyuugeki));
			m_shotTarget = CheckRockon(m_shotTarget, BattleManager.EnemyList, rangeShot, false, false, false, false, false);
		}
	}

	//==========================================================
	// Get Check Rockon Enemy List.
	//==========================================================
	private List<GameObject> GetCheckRockonEnemyList(AIType _ai)
	{
		// A new list is built on every call; an empty result means the AI currently has nothing to
		// act on.
		List<GameObject>	checkEnemyList	= new List<GameObject>();

		switch (_ai)
		{
		// もっとも近い砦
		case AIType.ToNearCamp:
			foreach (BattleCamp camp in BattleManager.EnemyCampList)
			{
				checkEnemyList.Add(camp.gameObject);
			}
			break;

		// もっとも近い敵ロボ
		case AIType.ToNearEnemy:
			checkEnemyList.AddRange(BattleManager.EnemyList);
			break;

		// 剣タイプ優先ロボ
		case AIType.ToKinsetu:
			foreach (GameObject robo in BattleManager.EnemyRoboList)
			{
				BattleNormalRobo	bomb	= robo.GetComponent<BattleNormalRobo>();
				if (bomb && !bomb.IsDead())
				{
					if (bomb.AttackType == RoboAttackType.Kinsetu)
					{
						checkEnemyList.Add(robo);
					}
				}
			}
			break;

		// 銃タイプ優先ロボ
		case AIType.ToJyuugeki:
			foreach (GameObject robo in BattleManager.EnemyRoboList)
			{
				BattleNormalRobo	bomb	= robo.GetComponent<BattleNormalRobo>();
				if (bomb && !bomb.IsDead())
				{
					if (bomb.AttackType == RoboAttackType.Jyuugeki)
					{
						checkEnemyList.Add(robo);
					}
				}
			}
			break;

		// 爆撃タイプ優先ロボ
		case AIType.ToSyahou:
			foreach (GameObject robo in BattleManager.EnemyRoboList)
			{
				BattleNormalRobo	bomb	= robo.GetComponent<BattleNormalRobo>();
				if (bomb && !bomb.IsDead())
				{
					if (bomb.AttackType == RoboAttackType.Syahou)
					{
						checkEnemyList.Add(robo);
					}
				}
			}
			break;

		// 最もHPが多いロボ
		case AIType.ToHighHP:
			{
				BattleRobo	robo	= null;
				foreach (GameObject child in BattleManager.EnemyRoboList)
				{
					BattleRobo	obj	= child.GetComponent<BattleRobo>();
					if (!obj.IsDead())
					{
						// Strict comparison keeps the first robot found when HP values tie; the
						// same holds for ToLowHP.
						if ( !robo || obj.HP > robo.HP )
						{
							robo	= obj;
						}
					}
				}
				if(robo)
				{
					checkEnemyList.Add(robo.gameObject);
				}
			}
			break;

		// 最もHPが少ないロボ
		case AIType.ToLowHP:
			{
				BattleRobo	robo	= null;
				foreach (GameObject child in BattleManager.EnemyRoboList)
				{
					BattleRobo	obj	= child.GetComponent<BattleRobo>();
					if (!obj.IsDead())
					{
						if ( !robo || obj.HP < robo.HP )
						{
							robo	= obj;
						}
					}
				}
				if(robo)
				{
					checkEnemyList.Add(robo.gameObject);
				}
			}
			break;

		// 敵ロボが全滅したら砦に移動
		case AIType.ToNearOnAllDead:
			bool	isAliveMate = false;
			foreach (GameObject child in BattleManager.EnemyRoboList)
			{
				BattleRobo	robo	= child.GetComponent<BattleRobo>();
				if (!robo.IsDead())
				{
					// Any living robot in the enemy list other than this one counts as alive; only
					// when none remains do all enemies become candidates.
					if (robo != this)
					{
						isAliveMate	= true;
						break;
					}
				}
			}
			if(!isAliveMate)
			{
				checkEnemyList.AddRange(BattleManager.EnemyList);
			}
			break;

		// プレイヤー攻撃対象を攻撃する
		case AIType.HelpNearPlayer:
			foreach (GameObject robo in BattleManager.EnemyRoboList)
			{
				BattleNormalRobo	bomb	= robo.GetComponent<BattleNormalRobo>();
				if (bomb && !bomb.IsDead())
				{
					// Collects enemies that are attacking a target carrying a BattleRobo
					// component; HelpCamp below does the same for BattleCamp targets.
					if ( bomb.IsDuringAttack() )
					{
						GameObject	target	= bomb.GetShotTarget();
						if ( target.GetComponent<BattleRobo>() )
						{
							checkEnemyList.Add(robo);
						}
					}
				}
			}
			break;

		// 砦攻撃対象を攻撃する
		case AIType.HelpCamp:
			foreach (GameObject robo in BattleManager.EnemyRoboList)
			{
				BattleNormalRobo	bomb	= robo.GetComponent<BattleNormalRobo>();
				if (bomb && !bomb.IsDead())
				{
					if ( bomb.IsDuringAttack() )
					{
						GameObject	target	= bomb.GetShotTarget();
						if ( target.GetComponent<BattleCamp>() )
						{
							checkEnemyList.Add(robo);
						}
					}
				}
			}
			break;
		}

		return checkEnemyList;
	}

	//==========================================================
	// Cancel Run Destination.
	//==========================================================
	private void CancelRun(bool _resetPath = true)
	{
		// An active relay is aborted and its points are dropped along with the run queue.
		if(m_traceRelayStep != TraceRelayStep.None)
		{
			m_traceRelayStep = TraceRelayStep.None;
			m_relayPointsQueue.Clear();
		}

		// The path is reset only if asked and the agent is enabled, so calls during appearance or
		// leaving leave the agent alone.
		if((_resetPath) && NavMeshAgent.enabled)
		{
			NavMeshAgent.ResetPath();
		}
		m_runQueue.Clear();
		m_isCancelRun	= true;
	}

	private void	ChangeTargetTo(BattleChara _target)
	{
		if (!_target.IsDead())
		{
			m_shotTarget	= _target.gameObject;
		}
	}

	//==========================================================
	// On Damage.
	//==========================================================
	public override void OnDamage(GameObject _attacker, float _damage, float	_addValue = 1.0f, bool _isSkill = false, BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank, float _knockBack = 0.0f, BattleChara.KnockBackType _knockBackType = BattleChara.KnockBackType.Normal)
	{
		// An attacker is adopted only when the robot has no target, so it never switches away from
		// a target it already has.
		if(m_shotTarget == null)
		{
			m_shotTarget	= _attacker;
		}

		// Being hit by the current target extends the chase lock by restarting the ChaseTime
		// count.
		if(m_shotTarget == _attacker)
		{
			m_chaseCount = 0.0f;
		}

		return;
	}

	//==========================================================
	// On Dead.
	//==========================================================
	protected override void OnDead()
	{
		base.OnDead();
	}

	protected override void OnDeadBomb()
	{
		base.OnDeadBomb();

		// The burst sound plays after the base death handling.
		SoundPlayer.PlaySE(Sound.SE.SE023_BTL_BURST1);
	}

	//==========================================================
	// On Beat Enemy.
	//==========================================================
	public void	OnBeatEnemy()
	{
		m_beatEnemyCnt++;
		// The count can pass the quota, for example when the quota is 0, so a greater-or-equal
		// check is used.
		if ( m_beatEnemyCnt >= m_beatEnemyNum )
		{
			m_isLeave	= true;
			PopUpManager.Instance.GoHomeMessageStart ( CutinId, true, null );
			m_stateWorkCnt			= 0.0f;
			// The timer is reset so LeaveWait measures its full 2 seconds from this kill.
			m_state			= RoboState.LeaveWait;	// 撤退
		}
	}

	//==========================================================
	// On Tukamare.
	//==========================================================
	public override void OnTukamare(Transform _attachTrans)
	{
		base.OnTukamare(_attachTrans);
		// Queued and relay movement are dropped when the robot is grabbed; Update returns early
		// while m_onTukamare is set.
		CancelRun(true);
	}

	//==========================================================
	// On Robo Skill Start.
	//==========================================================
	public override void OnRoboSkillStart()
	{
		// The guard is repeated because this method is public and can be called outside the Update
		// trigger.
		if (!EnableRoboSkill()) return;

		base.OnRoboSkillStart();

		// 他のロボスキルが発動中の場合は、
		// ロボスキルマネージャーを先に停止させる
		BattleManager.BattleRoot.BroadcastMessage("OnPause",
												   PauseType.SkillForceExit,
												   SendMessageOptions.DontRequireReceiver);

		// Runs after the skill manager's forced exit: it resumes the battle and starts this
		// robot's skill, but only if the robot survived the wait.
		Action	callback	= delegate
		{
			if (!IsDead())
			{
				// バトル通常進行に戻す
				BattleManager.BattleRoot.BroadcastMessage("OnResume",
														   PauseType.SkillForceExit,
														   SendMessageOptions.DontRequireReceiver);

				// スキル発動
				BattleManager.RoboSkillManager.SetRoboSkill(this,
															 RoboSkillId,
															 RoboSkillLevel);
			}
		};

		// ロボスキル即時終了
		BattleManager.RoboSkillManager.ForceExit(
						callback);
	}


}
