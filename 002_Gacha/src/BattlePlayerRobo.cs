/*
 * Drives a player-controlled battle robot each frame through a state machine (Idle, Run, Shot,
 * Chase, KnockBack) that picks targets, fires, chases a locked target and slides along a
 * knockback. Movement is fed by queues: SwipeMoveUpdate takes the next goal from relay points,
 * then chase samples, then swipe points, and passes it to the NavMeshAgent only when the goal
 * changes. Touch-driven calls such as RockOn, EnqueueSwipePos and SetActivePlayer fill those
 * queues and the forced target, and pass the same order on to other robots in the battle manager's
 * multi-move group. CancelSwipeMove is the shared reset that empties the queues and ends the
 * trail. Start must run before Update, since it fills m_allRockonList and adds the renderer
 * receiver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class BattlePlayerRobo : BattleNormalRobo
{
	/// <summary>
	/// Only KnockBack is entered from outside Update, through OnKnockBack; every other change of
	/// state happens in Update's switch.
	/// </summary>
	public enum RoboState
	{
		Idle = 0,
		Run = 1,
		Shot = 2,
		Chase = 3,
		KnockBack,
	}

	/// <summary>
	/// Marks the current shot target. Start puts it first in m_allRockonList, and UpdateRockonDisp
	/// does nothing while it is unset.
	/// </summary>
	[NonSerialized]
	public BattleRockon MainRockon;

	/// <summary>
	/// Pool of extra markers, one per additional lockable target. It must be non-null by Start,
	/// which iterates it.
	/// </summary>
	[NonSerialized]
	public List<BattleRockon> SubRockonList;

	[NonSerialized]
	public bool IsTouchable = true;

	/// <summary>
	/// Swipe waypoints in the order they were drawn, taken one at a time on arrival.
	/// IsWaitGroupMembar compares its count across group members.
	/// </summary>
	private Queue<Vector3> m_swipeQueue = new Queue<Vector3>();

	/// <summary>
	/// Positions of the chased target, sampled during Chase. SwipeMoveUpdate takes them before
	/// swipe points.
	/// </summary>
	protected Queue<Vector3> m_chaseQueue = new Queue<Vector3>();

	/// <summary>
	/// Seeded with the spawn position in Start, so the first SwipeMoveUpdate targets where the
	/// robot already stands.
	/// </summary>
	private Vector3 m_swipeCurGoal = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// Last goal passed to SetDestination, so the same goal is not re-sent every frame.
	/// </summary>
	private Vector3 m_prevDestination = new Vector3(0f, 0f, 0f);

	private BattlePlayerRobo.RoboState m_state;

	private bool m_isActivePlayer;

	/// <summary>
	/// Value before the latest SetActivePlayer. OnActivePlayer uses it to treat a tap on an
	/// already-active robot as a skill trigger.
	/// </summary>
	private bool m_prevActivePlayer;

	/// <summary>
	/// Main plus sub markers, for detaching them all at once and for SetPlayerActive.
	/// </summary>
	private List<BattleRockon> m_allRockonList = new List<BattleRockon>();

	/// <summary>
	/// Targets that hold a sub marker this frame, rebuilt on every UpdateRockonDisp call;
	/// IsEnableTapRockon reads it.
	/// </summary>
	private List<GameObject> m_subRockonList = new List<GameObject>();

	private int m_layerPrevPause;

	private bool m_isSpotOnPause;

	public static float NavGoalRadius = 3f;

	public static float RadiusOnWait = 2f;

	/// <summary>
	/// Avoidance priority while Idle or Shot. A waiting group member in Run uses one less, which
	/// Unity treats as more important.
	/// </summary>
	public static int NavMeshPriority = 90;

	/// <summary>
	/// Other group members captured at this robot's last synced enqueue. A re-sync or OnDead
	/// removes this robot from the others' lists.
	/// </summary>
	private List<BattlePlayerRobo> m_localMultiMoveGroup = new List<BattlePlayerRobo>();

	private RendererEventReceiver m_rendererEventReceiver;

	/// <summary>
	/// Scratch queue swapped with m_swipeQueue by GetLastSwipeDest.
	/// </summary>
	private Queue<Vector3> w_swipeQueue = new Queue<Vector3>();

	/// <summary>
	/// Seconds since the last chase sample.
	/// </summary>
	private float m_runCount;

	/// <summary>
	/// Seconds spent in Chase. It is reset whenever a frame ends outside Chase.
	/// </summary>
	private float m_moveCount;

	public MoveTrail2 MoveTrail
	{
		get
		{
			// The cast throws InvalidCastException if RoboOption is not a BattlePlayerRoboOption.
			return ((BattlePlayerRoboOption)RoboOption).MoveTrail;
		}
	}

	public BattleFaceIcon FaceIcon
	{
		get
		{
			return ((BattlePlayerRoboOption)RoboOption).FaceIcon;
		}
	}

	public BattlePlayerRobo.RoboState GetState()
	{
		return this.m_state;
	}

	protected override void Start()
	{
		base.Start();
		this.m_kind = BattleRobo.CharaKind.Player;
		this.m_navGoalRadius = BattlePlayerRobo.NavGoalRadius;
		this.m_swipeCurGoal = base.gameObject.transform.position;
		this.m_allRockonList.Add(this.MainRockon);
		foreach (BattleRockon rockon in this.SubRockonList)
		{
			this.m_allRockonList.Add(rockon);
		}
		this.m_rendererEventReceiver = this.RoboModel.BlobShadow.AddComponent<RendererEventReceiver>();
		// Idle and Shot keep rotation manual and face the target with TurnToTarget; Run and Chase
		// switch it back on.
		this.NavMeshAgent.updateRotation = false;
	}

	protected override void Update()
	{
		base.Update();

		// Dead, stopped, skill-frozen or grabbed robots skip movement, the state machine, marker
		// display and the m_moveCount reset.
		if (this.m_isDead)
		{
			return;
		}
		if (this.m_isStop)
		{
			return;
		}
		if (this.m_stopMoveOnSkill)
		{
			return;
		}
		if (this.m_onTukamare)
		{
			return;
		}
		// Read before SwipeMoveUpdate dequeues, so Chase still sees a swipe that was pending at
		// frame start even if this frame consumed it.
		bool swipePending = this.m_swipeQueue.Count > 0 || this.MoveTrail.IsAttach();
		if (!this.m_onKnockBack)
		{
			// During knockback no new goals are taken; the KnockBack case moves the transform
			// directly.
			this.SwipeMoveUpdate();
		}
		// A member ahead of its group eases toward speed 10 instead of RunSpeed. Each frame closes
		// 10% of the gap, e.g. 20 → 19 → 18.1.
		if (this.IsWaitGroupMembar())
		{
			this.NavMeshAgent.speed = Mathf.Lerp(this.NavMeshAgent.speed, 10f, 0.1f);
		}
		else
		{
			this.NavMeshAgent.speed = Mathf.Lerp(this.NavMeshAgent.speed, this.RunSpeed, 0.1f);
		}

		switch (this.m_state)
		{
		case BattlePlayerRobo.RoboState.Idle:
			this.NavMeshAgent.radius = Mathf.Lerp(this.NavMeshAgent.radius, BattlePlayerRobo.RadiusOnWait, RadiusOnMoveFadeSpeed);
			this.NavMeshAgent.avoidancePriority = BattlePlayerRobo.NavMeshPriority;
			this.NavMeshAgent.updateRotation = false;
			if (this.m_forceShotTarget)
			{
				GameObject gameObject;
				// With a forced target, Idle only tests whether it can be shot and picks Shot or
				// Chase; m_shotTarget is not overwritten here.
				gameObject = this.CheckRockon(this.m_shotTarget, this.BattleManager.EnemyList, this.ShotRange, false, false, false, false, true);
				if (gameObject)
				{
					this.m_state = RoboState.Shot;
				}
				else
				{
					this.m_state = RoboState.Chase;
				}
			}
			else
			{
				this.m_shotTarget = this.CheckRockon(this.m_shotTarget, this.BattleManager.EnemyList, this.ShotRange, false, false, false, false, false);
				if (this.m_shotTarget)
				{
					this.m_state = RoboState.Shot;
				}
				// Checked after the Shot choice, so a set nav path wins and movement takes
				// priority over shooting.
				if (this.IsNavMeshAgentSet())
				{
					this.m_state = RoboState.Run;
				}
			}
			break;

		case BattlePlayerRobo.RoboState.Run:
			this.m_onRun = this.NavMeshAgent.hasPath;
			this.NavMeshAgent.radius = this.m_radiusOnMove;
			this.NavMeshAgent.avoidancePriority = ((!this.IsWaitGroupMembar()) ? this.m_navMeshPrio : (BattlePlayerRobo.NavMeshPriority - 1));
			this.NavMeshAgent.updateRotation = true;
			// Going to Idle here does not stop the rest of this case from running in the same
			// frame.
			if (this.IsNavMeshAgentArrived() && this.m_swipeQueue.Count <= 0)
			{
				this.m_state = RoboState.Idle;
			}
			if (this.m_forceShotTarget)
			{
				if (this.CheckShotState(this.m_forceShotTarget, false))
				{
					if (!this.MoveTrail.IsAttach())
					{
						// Stops slightly inside shot range, e.g. ShotRange 20 and goal radius 3
						// give 16.
						float stopDist = this.ShotRange - this.m_navGoalRadius - 1f;
						if (this.CheckShotDist(this.m_forceShotTarget, stopDist) && this.CheckShotWall(this.m_forceShotTarget))
						{
							// Once the forced target is close and CheckShotWall passes, the swipe
							// route and path are dropped so the shooting states can take over.
							this.CancelSwipeMove(true);
						}
					}
				}
				else
				{
					// A target that no longer passes CheckShotState ends the forced lock.
					this.m_forceShotTarget = null;
				}
			}
			// Clears the trail's lock-on display once no forced target remains.
			if (this.MoveTrail.IsRockon() && !this.m_forceShotTarget)
			{
				this.MoveTrail.OnRockonExit();
			}
			break;

		case BattlePlayerRobo.RoboState.Shot:
			this.NavMeshAgent.radius = Mathf.Lerp(this.NavMeshAgent.radius, BattlePlayerRobo.RadiusOnWait, RadiusOnMoveFadeSpeed);
			this.NavMeshAgent.avoidancePriority = BattlePlayerRobo.NavMeshPriority;
			this.NavMeshAgent.updateRotation = false;
			if (this.IsDuringAttackMotion())
			{
				// While an attack motion plays, the robot keeps firing at the same target without
				// picking a new one.
				this.Shot(this.m_shotTarget);
			}
			else
			{
				if (this.m_forceShotTarget)
				{
					if (!this.CheckShotState(this.m_forceShotTarget, false))
					{
						this.m_forceShotTarget = null;
					}
					// A forced lock keeps m_shotTarget and only refreshes the lockable list that
					// the sub markers use.
					this.UpdateRockEnableList(this.m_shotTarget, this.BattleManager.EnemyList, this.ShotRange);
				}
				else
				{
					this.m_shotTarget = this.CheckRockon(this.m_shotTarget, this.BattleManager.EnemyList, this.ShotRange, false, false, false, false, false);
				}
				if (this.m_shotTarget)
				{
					this.TurnToTarget(this.m_shotTarget);
					if (this.CheckShot(this.m_shotTarget))
					{
						this.Shot(this.m_shotTarget);
					}
					else if (this.m_forceShotTarget && this.CheckShotAngle(this.m_shotTarget, this.ShotAngle))
					{
						// Drops old samples so the chase starts from the target's current
						// position.
						this.ClearChaseQueue();
						this.m_state = RoboState.Chase;
					}
				}
				else
				{
					this.m_state = RoboState.Idle;
				}
			}
			if (this.IsNavMeshAgentSet())
			{
				this.m_state = RoboState.Run;
			}
			break;

		case BattlePlayerRobo.RoboState.Chase:
			this.m_onRun = this.NavMeshAgent.hasPath;
			this.NavMeshAgent.radius = this.m_radiusOnMove;
			this.NavMeshAgent.avoidancePriority = this.m_navMeshPrio;
			this.NavMeshAgent.updateRotation = true;
			if (this.m_shotTarget)
			{
				// A partial path to a forced target means it cannot be reached, so both targets
				// are dropped.
				if (this.m_forceShotTarget && this.m_isNavMeshPathPartial && this.NavMeshAgent.hasPath)
				{
					this.m_forceShotTarget = null;
					this.m_shotTarget = null;
				}
				else
				{
					float stopDist = this.ShotRange - this.m_navGoalRadius - 1f;
					// About every 0.1 s, CancelSwipeMove(false) empties the queues but keeps the
					// current path, then the target's position is queued. At most one chase sample
					// is therefore pending.
					if (this.m_runCount >= 0.1f)
					{
						this.CancelSwipeMove(false);
						this.EnqueueChasePos(this.m_shotTarget.transform.position);
						this.m_runCount = 0f;
					}
					else
					{
						this.m_runCount += Time.deltaTime;
					}
					// Requires 0.5 s in Chase before stopping to shoot, so Chase isn't left the
					// moment it starts.
					if (this.CheckShotDist(this.m_shotTarget, stopDist) && this.CheckShotWall(this.m_shotTarget) && this.m_moveCount >= 0.5f)
					{
						this.CancelSwipeMove(true);
						this.m_state = RoboState.Shot;
					}
				}
			}
			else if (this.IsNavMeshAgentArrived() && this.m_chaseQueue.Count <= 0)
			{
				this.m_state = RoboState.Idle;
			}
			// A swipe pending at frame start overrides chasing.
			if (swipePending)
			{
				this.m_state = RoboState.Run;
			}
			if (this.m_state != RoboState.Chase)
			{
				this.ClearChaseQueue();
			}
			this.m_moveCount += Time.deltaTime;
			break;

		case BattlePlayerRobo.RoboState.KnockBack:
			this.NavMeshAgent.radius = this.m_radiusOnMove;
			this.NavMeshAgent.avoidancePriority = this.m_navMeshPrio;
			this.NavMeshAgent.updateRotation = false;
			// Moves a fixed amount per frame, not scaled by deltaTime, and speed drops 2% per
			// frame. A speed of 1 falls below 0.1 after 114 frames.
			this.gameObject.transform.position += this.m_knockBackVec.normalized * this.m_knockBackVel;
			this.m_knockBackVel *= 0.98f;
			Vector3 to = this.m_knockBackDst - this.gameObject.transform.position;
			// A negative dot product means the robot has moved past the destination along the
			// knockback direction.
			bool passedDst = Vector3.Dot(this.m_knockBackVec, to) < 0f;
			bool stopped = this.m_knockBackVel < 0.1f;
			if (passedDst || stopped)
			{
				// OnKnockBackEnd is deferred through m_funcOnUpdateQueue rather than called inside
				// this switch.
				Action func = delegate
				{
					this.OnKnockBackEnd();
				};
				this.m_funcOnUpdateQueue.Enqueue(func);
				this.m_state = RoboState.Idle;
			}
			break;
		}
		this.UpdateRockonDisp();
		// Anything but Chase resets the timer, so each chase waits its own 0.5 s.
		if (this.m_state != BattlePlayerRobo.RoboState.Chase)
		{
			this.m_moveCount = 0f;
		}
	}

	/// <summary>
	/// Runs only for the active player outside a skill. Sub markers show only in Shot, and in
	/// OnDouble mode only when two or more targets can be locked.
	/// </summary>
	public void UpdateRockonDisp()
	{
		if (!this.MainRockon)
		{
			return;
		}
		if (!this.IsActivePlayer())
		{
			return;
		}
		if (this.m_onSkill)
		{
			return;
		}
		bool showSub = true;
		this.m_subRockonList.Clear();
		if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonDisp == BattleConfig.RockonDispType.OnDouble)
		{
			if (this.m_rockEnableList.Count < 2)
			{
				showSub = false;
			}
		}
		if (this.m_state != BattlePlayerRobo.RoboState.Shot)
		{
			showSub = false;
		}
		if (this.m_shotTarget && !this.m_shotTarget.GetComponent<BattleChara>().IsDead())
		{
			// The main marker shows only alongside sub markers or for a forced lock. In OnDouble
			// mode, a single auto-picked target gets no marker.
			if (showSub || this.m_forceShotTarget)
			{
				this.MainRockon.Attach(base.gameObject, this.m_shotTarget, false);
			}
			else
			{
				this.MainRockon.Detach();
			}
		}
		else
		{
			this.MainRockon.Detach();
		}
		// Every sub marker is detached and then handed out again each frame.
		foreach (BattleRockon rockon in this.SubRockonList)
		{
			rockon.Detach();
		}
		if (showSub)
		{
			foreach (GameObject target in this.m_rockEnableList)
			{
				// The main target already has the main marker.
				if (!(target == this.m_shotTarget))
				{
					bool attached = false;
					foreach (BattleRockon rockon in this.SubRockonList)
					{
						if (!rockon.IsAttach())
						{
							rockon.Attach(base.gameObject, target, false);
							attached = true;
							this.m_subRockonList.Add(target);
							break;
						}
					}
					if (!attached)
					{
						// Every sub marker is already attached, so this target gets no marker and
						// IsEnableTapRockon is false for it.
						Debug.LogError("増やしてください。");
					}
				}
			}
		}
	}

	public void SetActivePlayer(bool isActivePlayer)
	{
		// The old value is saved before it is overwritten so OnActivePlayer can read it.
		this.m_prevActivePlayer = this.m_isActivePlayer;
		this.m_isActivePlayer = isActivePlayer;
		this.OnActivePlayer(this.m_isActivePlayer);
	}

	public bool IsActivePlayer()
	{
		return this.m_isActivePlayer;
	}

	public bool OnCameraRenderer()
	{
		// Reads the receiver added in Start, so it can't be used before Start.
		return this.m_rendererEventReceiver.onCameraRenderer;
	}

	public bool IsSpotOnPause()
	{
		return this.m_isSpotOnPause;
	}

	public bool IsEnableTapRockon(GameObject _target)
	{
		// True only for targets holding a sub marker this frame; the main target is not included.
		return this.m_subRockonList.Contains(_target);
	}

	public void RockOn(GameObject _target, bool _isSub = false)
	{
		// A null target clears the forced lock.
		this.SetForceShotTarget(_target);
		if (this.MoveTrail && this.MoveTrail.IsAttach())
		{
			// While a trail is being drawn, the lock only updates the trail, and the drawn route
			// is kept.
			if (_target)
			{
				this.MoveTrail.OnRockonEnter(_target.transform.position);
			}
			else
			{
				this.MoveTrail.OnRockonExit();
			}
		}
		else if (!_isSub && _target)
		{
			this.CancelSwipeMove(true);
			if (this.BattleManager.GetMultiMoveGroup().Contains(this))
			{
				foreach (BattlePlayerRobo member in this.BattleManager.GetMultiMoveGroup())
				{
					if (!(member == this))
					{
						member.CancelSwipeMove(true);
					}
				}
			}
		}
		// Only the primary call fans out; members get _isSub true, so they neither recurse nor
		// cancel the group again.
		if (!_isSub && this.BattleManager.IsOnMultiSelect())
		{
			foreach (BattlePlayerRobo member in this.BattleManager.GetMultiMoveGroup())
			{
				if (!(member == this))
				{
					member.RockOn(_target, true);
				}
			}
			this.BattleManager.EndMultiSelectAddWait();
		}
	}

	/// <summary>
	/// Returns the last queued swipe point, or the current goal when the queue is empty. It drains
	/// into the scratch queue and swaps, so [A,B,C] returns C and the queue keeps A,B,C.
	/// </summary>
	public Vector3 GetLastSwipeDest()
	{
		Vector3 result = this.m_swipeCurGoal;
		this.w_swipeQueue.Clear();
		while (this.m_swipeQueue.Count > 0)
		{
			result = this.m_swipeQueue.Dequeue();
			this.w_swipeQueue.Enqueue(result);
		}
		Queue<Vector3> swipeQueue = this.m_swipeQueue;
		this.m_swipeQueue = this.w_swipeQueue;
		this.w_swipeQueue = swipeQueue;
		return result;
	}

	public bool IsCompleteAllMove()
	{
		// True only with no queued swipe, no relay tracing, no pending or active path, and the
		// state neither Run nor Chase.
		return this.m_swipeQueue.Count <= 0 && this.m_traceRelayStep == BattleRobo.TraceRelayStep.None && !this.NavMeshAgent.pathPending && !this.NavMeshAgent.hasPath && this.m_state != BattlePlayerRobo.RoboState.Run && this.m_state != BattlePlayerRobo.RoboState.Chase;
	}

	public override void OnDamage(GameObject _attacker, float _damage, [Optional] [DefaultParameterValue(1f)] float _addValue, [Optional] [DefaultParameterValue(false)] bool _isSkill, [Optional] [DefaultParameterValue(BattleRobo.RoboAttackType.blank)] BattleRobo.RoboAttackType _attackType, float _knockBack = 0f, BattleChara.KnockBackType _knockBackType = BattleChara.KnockBackType.Normal)
	{
		base.OnDamage(_attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType);
	}

	protected override void OnDead()
	{
		base.OnDead();
		this.MoveTrail.Goal();
		this.SetActivePlayer(false);
		this.CockPit.SetNaviActive(false);
		this.CockPit.OnDead();
		foreach (BattleRockon rockon in this.m_allRockonList)
		{
			rockon.Detach();
		}
		this.BattleManager.RemovePlayerOnMultiMoveGroup(this);
		// Removes this robot from the other members' lists as well as the manager's group.
		foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
		{
			member.m_localMultiMoveGroup.Remove(this);
		}
		this.m_localMultiMoveGroup.Clear();
		// IndexOf gives -1 if this robot is not in PlayerRoboList.
		this.m_defeatCutin = PopUpManager.Instance.StartUnitEvacuation(global::BattleManager.Instance.PlayerRoboList.IndexOf(base.gameObject));
		// A skill that is running is forced to end.
		if (this.m_onSkill)
		{
			this.BattleManager.RoboSkillManager.ForceExit(null);
		}
		this.BattleManager.OnPlayerRoboDead();
	}

	protected override void OnDeadBomb()
	{
		base.OnDeadBomb();
		SoundPlayer.PlaySE(Sound.SE.SE024_BTL_BURST2);
		this.BattleManager.OnPlayerRoboDeadBomb();
	}

	public override void OnGameClear()
	{
		base.OnGameClear();
		this.MoveTrail.Goal();
		this.CockPit.OnGameEnd();
		// Same marker and trail cleanup as on death, but group membership is left alone.
		foreach (BattleRockon rockon in this.m_allRockonList)
		{
			rockon.Detach();
		}
	}

	public override void OnGameOver()
	{
		base.OnGameOver();
		this.MoveTrail.Goal();
		this.CockPit.OnGameEnd();
		foreach (BattleRockon rockon in this.m_allRockonList)
		{
			rockon.Detach();
		}
	}

	public override void OnPause(PauseType _type)
	{
		base.OnPause(_type);
	}

	public override void OnResume(PauseType _type)
	{
		base.OnResume(_type);
	}

	/// <summary>
	/// Skipped entirely during a skill, including the marker and cockpit updates.
	/// </summary>
	private void OnActivePlayer(bool isActive)
	{
		if (this.m_onSkill)
		{
			return;
		}
		if (isActive)
		{
			if (BattleTouch.IsDragTrg())
			{
				this.CancelSwipeMove(true);
				// float.Parse throws if the swipe-time parameter is not a valid number.
				this.MoveTrail.Attach(this, float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.SwipeTime)));
				if (this.BattleManager.GetMultiMoveGroup().Contains(this))
				{
					foreach (BattlePlayerRobo member in this.BattleManager.GetMultiMoveGroup())
					{
						if (!(member == this))
						{
							member.CancelSwipeMove(true);
						}
					}
				}
			}
			else if (this.m_prevActivePlayer || this.BattleManager.GetMultiMoveGroup().Contains(this))
			{
				if (BattleTouch.IsTapTrg())
				{
					this.CancelSwipeMove(true);
					if (this.BattleManager.GetMultiMoveGroup().Contains(this))
					{
						foreach (BattlePlayerRobo member in this.BattleManager.GetMultiMoveGroup())
						{
							if (!(member == this))
							{
								member.CancelSwipeMove(true);
							}
						}
					}
					if (this.EnableRoboSkill() && BattleRoboSkillManager.TouchSkillEnable)
					{
						this.OnRoboSkillStart();
					}
				}
			}
		}
		foreach (BattleRockon rockon in this.m_allRockonList)
		{
			rockon.SetPlayerActive(isActive);
		}
		// Deactivating during multi-select leaves the navi as it was.
		if (isActive || !this.BattleManager.IsOnMultiSelect())
		{
			this.CockPit.SetNaviActive(isActive);
		}
		// Outside pause, SwipeMoveUpdate sets trail visibility each frame.
		if (global::BattleManager.Instance.IsPause())
		{
			this.MoveTrail.SetDisp(isActive);
		}
	}

	public override void OnRoboSkillStart()
	{
		// The guard comes before base, so nothing starts when the skill is unavailable.
		if (!this.EnableRoboSkill())
		{
			return;
		}
		base.OnRoboSkillStart();
		this.BattleManager.RoboSkillManager.SetRoboSkill(this, this.RoboSkillId, this.RoboSkillLevel, null, null);
	}

	public override void OnRoboSkillEnd(bool isCancel)
	{
		base.OnRoboSkillEnd(isCancel);
	}

	public override void OnKnockBack(Vector3 _vec, float _dist, BattleChara.KnockBackType _knockBackType)
	{
		// None is ignored. Otherwise the robot stops moving and the KnockBack case takes over from
		// the next Update.
		if (_knockBackType == BattleChara.KnockBackType.None)
		{
			return;
		}
		base.OnKnockBack(_vec, _dist, _knockBackType);
		this.CancelSwipeMove(true);
		this.m_state = RoboState.KnockBack;
	}

	public override void OnTukamare(Transform _attachTrans)
	{
		base.OnTukamare(_attachTrans);
		// Update returns early while grabbed, so only the pending movement needs clearing.
		this.CancelSwipeMove(true);
	}

	/// <summary>
	/// Order of goal sources: relay tracing first, then chase samples, then swipe points. With none
	/// left and no trail being drawn, the move finishes.
	/// </summary>
	private void SwipeMoveUpdate()
	{
		bool goalDequeued = false;
		if (this.m_traceRelayStep != BattleRobo.TraceRelayStep.None)
		{
			switch (this.m_traceRelayStep)
			{
			case BattleRobo.TraceRelayStep.StartRelay:
				// Waits until no path is being computed, so hasPath reflects the real route.
				if (!this.NavMeshAgent.pathPending)
				{
					if (this.NavMeshAgent.hasPath)
					{
						// Read the destination before ResetPath and keep it, so relay tracing can
						// return to the interrupted goal once the relay points run out.
						this.m_swipeGoalPrevRelay = this.NavMeshAgent.destination;
						this.NavMeshAgent.ResetPath();
						this.m_isExistGoalPrevRelay = true;
					}
					else
					{
						this.m_isExistGoalPrevRelay = false;
					}
					this.m_traceRelayStep = BattleRobo.TraceRelayStep.TraceRelay;
				}
				break;

			case BattleRobo.TraceRelayStep.TraceRelay:
				if (this.IsNavMeshAgentArrived())
				{
					if (this.m_relayPointsQueue.Count > 0)
					{
						this.m_swipeCurGoal = this.m_relayPointsQueue.Dequeue();
						goalDequeued = true;
					}
					else
					{
						if (this.m_isExistGoalPrevRelay)
						{
							this.m_swipeCurGoal = this.m_swipeGoalPrevRelay;
						}
						// The restored goal is not flagged as dequeued; the goal-change check
						// below still sends it when it differs.
						this.m_traceRelayStep = BattleRobo.TraceRelayStep.None;
					}
				}
				break;
			}
		}
		else if (this.IsNavMeshAgentArrived())
		{
			if (this.m_chaseQueue.Count > 0)
			{
				this.m_swipeCurGoal = this.m_chaseQueue.Dequeue();
				goalDequeued = true;
			}
			else if (this.m_swipeQueue.Count > 0)
			{
				this.m_swipeCurGoal = this.m_swipeQueue.Dequeue();
				this.MoveTrail.OnDequeueRelayPoint();
				goalDequeued = true;
			}
			else if (!this.MoveTrail.IsAttach())
			{
				this.MoveTrail.Goal();
				this.FaceIcon.Goal();
				this.NavMeshAgent.ResetPath();
			}
		}
		// Re-sends a dequeued point even if it equals the previous goal, e.g. two swipes to one
		// spot, unless the last path was partial.
		if (this.m_swipeCurGoal != this.m_prevDestination || (goalDequeued && !this.m_isNavMeshPathPartial))
		{
			this.NavMeshAgent.SetDestination(this.m_swipeCurGoal);
			this.m_prevDestination = this.m_swipeCurGoal;
			this.m_isNavMeshPathPartial = false;
		}
		this.MoveTrail.SetDisp(this.IsActivePlayer());
	}

	protected void CancelSwipeMove(bool _resetPath = true)
	{
		if (this.m_traceRelayStep != BattleRobo.TraceRelayStep.None)
		{
			this.m_traceRelayStep = BattleRobo.TraceRelayStep.None;
			this.m_relayPointsQueue.Clear();
		}
		if (_resetPath)
		{
			// With the agent disabled, the stored resume destination is cleared instead.
			if (this.NavMeshAgent.enabled)
			{
				this.NavMeshAgent.ResetPath();
			}
			else
			{
				this.m_resumeDestination.Clear();
			}
		}
		// With _resetPath false, only the queues, relay, trail and face icon are reset, and the
		// current path continues.
		this.MoveTrail.Goal();
		this.m_swipeQueue.Clear();
		this.m_chaseQueue.Clear();
		this.FaceIcon.ResetTarget();
	}

	public void SetMoveDestination(Vector3 pos)
	{
		Vector3[] posList = new Vector3[]
		{
			pos
		};
		this.SetMoveDestinationList(posList);
	}

	protected void SetMoveDestinationList(Vector3[] posList)
	{
		// RockOn(null) clears any lock first, and also the group's locks during multi-select.
		this.RockOn(null, false);
		this.CancelSwipeMove(true);
		foreach (Vector3 pos in posList)
		{
			this.EnqueueSwipePos(pos);
		}
	}

	public void EnqueueSwipePos(Vector3 pos)
	{
		if (this.BattleManager.IsOnMultiSelect())
		{
			// During multi-select this robot takes the point and re-syncs its group, and members
			// are spread on a circle of radius 5 from 90°. With 3 robots the step is 120°, so the
			// members get +(0,0,5) and (−4.33,0,−2.5).
			this.EnqueueSwipePosSync(pos);
			float radius = 5f;
			float stepAngle = 0.017453292f * (360f / this.BattleManager.PlayerRoboList.Count);
			float angle = 1.57079637f;
			foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
			{
				Vector3 memberPos = new Vector3(pos.x + radius * Mathf.Cos(angle), pos.y, pos.z + radius * Mathf.Sin(angle));
				angle += stepAngle;
				member.EnqueueSwipePosSync(memberPos);
			}
			this.BattleManager.EndMultiSelectAddWait();
		}
		else
		{
			this.m_swipeQueue.Enqueue(pos);
		}
	}

	/// <summary>
	/// Re-snapshots the manager's group, leaving this robot out, after removing itself from the old
	/// members' lists.
	/// </summary>
	public void EnqueueSwipePosSync(Vector3 pos)
	{
		this.m_swipeQueue.Enqueue(pos);
		foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
		{
			member.m_localMultiMoveGroup.Remove(this);
		}
		this.m_localMultiMoveGroup.Clear();
		foreach (BattlePlayerRobo member in this.BattleManager.GetMultiMoveGroup())
		{
			if (!(member == this))
			{
				this.m_localMultiMoveGroup.Add(member);
			}
		}
	}

	public void EnqueueChasePos(Vector3 pos)
	{
		this.m_chaseQueue.Enqueue(pos);
	}

	public void ClearChaseQueue()
	{
		this.m_chaseQueue.Clear();
	}

	public Vector3 GetMoveDestination()
	{
		if (this.NavMeshAgent.enabled)
		{
			return this.NavMeshAgent.destination;
		}
		// Vector3.zero also comes back for a real destination at the origin.
		return Vector3.zero;
	}

	public override void Warp(Vector3 pos)
	{
		base.Warp(pos);
		this.SetForceShotTarget(null);
		this.CancelSwipeMove(true);
	}

	public override void SetLayerOnFilter(bool _set)
	{
		base.SetLayerOnFilter(_set);
		// Passes the same two layers in opposite order, depending on _set.
		if (_set)
		{
			this.ChangeLayersChildren(this.MoveTrail.transform, LayerMask.NameToLayer("BattleOnFilter"), LayerMask.NameToLayer("Default"));
		}
		else
		{
			this.ChangeLayersChildren(this.MoveTrail.transform, LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("BattleOnFilter"));
		}
	}

	/// <summary>
	/// True means this robot is ahead and should wait. Any member with fewer queued points gives
	/// false, and any with more gives true. With equal counts, it is true when the farthest member
	/// has over 10 more remaining distance, e.g. 18 versus 5.
	/// </summary>
	private bool IsWaitGroupMembar()
	{
		foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
		{
			if (!(this == member))
			{
				if (member.m_swipeQueue.Count < this.m_swipeQueue.Count)
				{
					return false;
				}
			}
		}
		foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
		{
			if (!(this == member))
			{
				if (member.m_swipeQueue.Count > this.m_swipeQueue.Count)
				{
					return true;
				}
			}
		}
		float maxRemaining = 0f;
		foreach (BattlePlayerRobo member in this.m_localMultiMoveGroup)
		{
			if (member.NavMeshAgent.remainingDistance > maxRemaining)
			{
				maxRemaining = member.NavMeshAgent.remainingDistance;
			}
		}
		return maxRemaining - this.NavMeshAgent.remainingDistance > 10f;
	}
}
