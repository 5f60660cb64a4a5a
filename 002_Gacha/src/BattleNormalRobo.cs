/*
 * Drives one battle robot each frame: Start caches transforms, the animator, nav-mesh priority,
 * attack animation speed and skill-charge timing, and Update then runs the death sequence, sound,
 * effects, animation blending and skill charge in that order. An attack is asked for by calling
 * Shot with a target on every frame it should go on; Shot raises m_onShot and stores a hit action
 * that animation-event callbacks fire as they move m_oneLoopAttackStep from Idle to Attack,
 * AttackAfter, sometimes Interval, and back to Idle. Per-frame flags such as m_onShot, m_onRun and
 * m_onCampHeal are copied into their prev fields and cleared by the update methods, so they stay
 * on only while they are raised again each frame. OnDamage applies the damage formula, and
 * UpdateOnDead steps a counter to end a death with an explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleNormalRobo : BattleRobo
{
	[NonSerialized] public BattleRoboModel RoboModel;
	[NonSerialized] public BattleShot BattleShot;
	[NonSerialized] public BattleShot BattleShotSub;
	[NonSerialized] public GameObject BulletsOriginal;
	[NonSerialized] public float AttackInterval;
	/// <summary>
	/// Base hit count per motion; the HitNumOfOneMotion getter doubles it for double guns or
	/// launchers, and its setter writes only this base value.
	/// </summary>
	private int hitNumOfOneMotionBase = 0;
	[NonSerialized] public float AttackMotionTime;
	[NonSerialized] public int AttackMotionNumOfOneShot;
	[NonSerialized] public int AttackNumOfOneMotion;
	[NonSerialized] public float AddStunValue;
	[NonSerialized] public bool IsRaidTokkou;
	[NonSerialized] public bool IsMainTokkou;

	/// <summary>
	/// Number of motions done in the current burst; it wraps to 0 once it reaches
	/// AttackMotionNumOfOneShot, and it decides whether the next motion waits for AttackInterval.
	/// </summary>
	private int m_attackCntOnOneShot;
	private int m_attackCntOnOneMotion;
	private int m_hitCntOnOneMotion;
	/// <summary>
	/// Animator speed used while the attack blend is on; Start computes it per attack type and
	/// never lets it go below 1.
	/// </summary>
	private float m_attackAnmSpeed;
	/// <summary>
	/// Time left in the current attack motion; Shot counts it down and will not start a new motion
	/// until it reaches 0.
	/// </summary>
	private float m_attackMotionCnt;

	[NonSerialized] public int PilotId;
	[NonSerialized] public int PilotRarity;
	[NonSerialized] public int RoboId;
	[NonSerialized] public float PilotTechnic = 1.0f;

	[NonSerialized] public int RoboSkillId;
	[NonSerialized] public int RoboSkillLevel;
	[NonSerialized] public float RoboSkillTime;

	[NonSerialized] public bool IsLeader;
	[NonSerialized] public int LeaderSkillId;
	[NonSerialized] public int LeaderSkillLevel;
	[NonSerialized] public float WeakAdjust;
	[NonSerialized] public bool IsSkillChargeOnStart;

	[NonSerialized] public BattleWeaponModel.WeaponType WeaponType;

	protected Renderer[] m_rendererList;
	protected bool m_prevOnRun;
	protected bool m_prevOnShot;
	protected bool m_onBackAttack;
	protected bool m_onWeakAttack;
	protected bool m_onShotAfter;
	protected bool m_onCampHeal;
	protected bool m_onCampHealArea;
	protected bool m_onCampHealAreaTrigger;
	protected bool m_prevOnCampHeal;
	protected bool m_onSkill;
	protected float m_campHealCnt;
	/// <summary>
	/// Negative means no damage voice has played yet, so the first one is never held back by the
	/// 3-second gap in OnDamage.
	/// </summary>
	protected float m_prevDamageVoiceTime = -1.0f;

	protected Quaternion m_defGunLocalRot;
	protected float m_attackIntervalCnt;
	/// <summary>
	/// Hit action built by Shot and run later by the knife, shot or launcher animation events, so
	/// the hit lands on the frame the animation reaches its strike.
	/// </summary>
	protected Action m_onOneLoopAttackTrig;
	protected OneLoopAttackStep m_oneLoopAttackStep;
	protected OneLoopAttackStep m_prevOneLoopAttackStep;
	protected float m_atkAnmVal;
	protected float m_radiusOnMove;
	protected int m_navMeshPrio;
	protected int m_deadStep;
	protected float m_deadCnt;
	protected float m_deadFlashTime;
	protected bool m_isDeadFlash;

	/// <summary>
	/// Stays -1 unless the robot has a skill; EnableRoboSkill checks RoboSkillId before comparing
	/// against this value.
	/// </summary>
	protected float m_skillChargeTime = -1.0f;
	protected float m_skillChargeCnt;
	protected GameObject m_skillChargeTriggerEffect;

	protected GameObject m_healEffect;
	protected GameObject m_skillChargeEffect;
	protected GameObject m_downBiriBiriEffect;
	protected GameObject m_downBombEffect;

	protected bool m_isGatlingRunMotion;
	protected GameObject m_boostRunEffect;

	protected LoopSoundHandle m_gatlingSE = null;

	protected SsSprite m_defeatCutin;
	protected FaceMessageWindow m_defeatMessage;
	protected GameObject m_shotSeTarget;

	protected enum OneLoopAttackStep : int
	{
		Idle,
		Attack,
		AttackAfter,
		Interval,
	}

	protected BattleSkillBase m_roboSkillRangeChecker;
	/// <summary>
	/// Skill range tests run once per 0.1 s instead of every frame; Start staggers the first test
	/// by the robot's list index.
	/// </summary>
	private const float RoboSkillRangeCheckInterval = 0.1f;
	protected const float RadiusOnMoveFadeSpeed = 0.3f;
	protected float m_roboSkillRangeCheckCnt;
	protected bool m_existTargetOnSkillRange;
	protected Vector3 m_swipeGoalPrevRelay = Vector3.zero;
	protected bool m_isExistGoalPrevRelay;

	protected float m_pushPosCnt;
	protected Vector3 m_prevPushPos;

	/// <summary>
	/// Seconds for a whole burst, e.g. motion time 0.5 with 3 motions and interval 1.0 gives 0.5 *
	/// 3 + 1.0 = 2.5.
	/// </summary>
	public float OneShotTime { get { return AttackMotionTime * AttackMotionNumOfOneShot + AttackInterval; } }
	/// <summary>
	/// Hits in a whole burst, e.g. 3 motions with 2 attacks each and 2 hits each give 12.
	/// </summary>
	public int HitNumOnOneShot { get { return AttackMotionNumOfOneShot * AttackNumOfOneMotion * HitNumOfOneMotion; } }
	/// <summary>
	/// A double gun (Jyuugeki) or double launcher (Syahou) doubles the base count, e.g. base 3
	/// becomes 6; other attack types return the base unchanged.
	/// </summary>
	public int HitNumOfOneMotion
	{
		get
		{
			switch(AttackType)
			{
			case RoboAttackType.Jyuugeki:
				return hitNumOfOneMotionBase * (RoboModel.IsDoubleGun ? 2 : 1);

			case RoboAttackType.Syahou:
				return hitNumOfOneMotionBase * (RoboModel.IsDoubleLauncher ? 2 : 1);

			default:
				return hitNumOfOneMotionBase;
			}
		}
		set { hitNumOfOneMotionBase = value; }
	}
	/// <summary>
	/// False when RoboModel is missing, so callers need no null check of their own.
	/// </summary>
	public bool IsRareRaid { get { return RoboModel ? RoboModel.IsRaidBoss : false; } }
	/// <summary>
	/// Fraction of skill charge done, e.g. 4 of 10 seconds gives 0.4. A zero charge time gives
	/// infinity and a negative result (such as with the -1 default) both come back as 1.
	/// </summary>
	public float SkillChargeRate
	{
		get
		{
			float rate = m_skillChargeCnt / m_skillChargeTime;
			if(float.IsInfinity(rate) || rate < 0)
				rate = 1.0f;
			return rate;
		}
	}
	public GameObject CurSkillTarget { get; protected set; }
	public bool GetOnCampHeal() { return m_onCampHeal; }

	protected bool m_cpuSkillEnable;

	/// <summary>
	/// True while a skill is running and this component is disabled; every animation-event callback
	/// returns at once in this state.
	/// </summary>
	protected bool m_onSkillPause { get { return m_onSkill && !enabled; } }

	protected override void Awake()
	{
		base.Awake();
		// Exact type test, so only a BattleEnemyRobo instance itself counts as an enemy here, not
		// a further subclass of it.
		m_isEnemy = GetType() == typeof(BattleEnemyRobo);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
			m_gatlingSE = null;
		}
		if(m_healEffect) {
			BattleEffects.Destroy(m_healEffect);
		}
		if(m_skillChargeEffect) {
			BattleEffects.Destroy(m_skillChargeEffect);
		}
		if(m_downBiriBiriEffect) {
			BattleEffects.Destroy(m_downBiriBiriEffect);
		}
	}

	protected override void Start()
	{
		base.Start();

		// Robots that are not the player's may use skills in PVP or when they have a skill id;
		// this flag then stands in for the player check in later skill code.
		if(!(this is BattlePlayerRobo)) {
			if(global::BattleManager.IsPVPSystem || RoboSkillId > 0) {
				m_cpuSkillEnable = true;
			}
		}

		// Records a StoreTransform for the root, gun body and both fire points so GetShotBodyTrans
		// and GetShotFireTrans can find them; null entries are skipped, and duplicates are skipped
		// because the fire point can fall back to the body transform.
		var deleteStores = new Transform[] {
			gameObject.transform,
			GetShotBodyOriginalTrans(),
			GetShotFireOriginalTrans(false),
			GetShotFireOriginalTrans(true),
		};
		foreach(var t in deleteStores) {
			if(t) {
				if(!m_storeTransDict.ContainsKey(t)) {
					m_storeTransDict.Add(t, new StoreTransform(t));
				}
			}
		}

		// Index in the player list, the enemy list, or the reinforcement list shifted past all
		// enemies, e.g. with 4 enemies the second reinforcement gets 4 + 1 = 5. It offsets nav
		// priority and the first skill range test.
		int index = 0;
		if(BattleManager.PlayerRoboList.Contains(gameObject)) {
			index = BattleManager.PlayerRoboList.IndexOf(gameObject);
		} else if(BattleManager.EnemyRoboList.Contains(gameObject)) {
			index = BattleManager.EnemyRoboList.IndexOf(gameObject);
		} else if(BattleManager.ReinforceEnemyList.Contains(gameObject)) {
			index = BattleManager.EnemyRoboList.Count + BattleManager.ReinforceEnemyList.IndexOf(gameObject);
		}

		TouchCol = RoboModel.TouchCol;
		CenterTrans = RoboModel.SpineTrans;
		// Animation events on the model's animator are forwarded to this object through the
		// receiver, which is how the OnKnifeAnim, OnShotAnim and similar callbacks below are
		// reached.
		RoboModel.AnimEventReceiver = RoboModel.Animator.gameObject.AddComponent<RoboAnimEventReceiver>();
		RoboModel.AnimEventReceiver.SendTarget = gameObject;
		m_animator = RoboModel.Animator;
		m_rendererList = gameObject.GetComponentsInChildren<Renderer>();
		if(AttackType == RoboAttackType.Jyuugeki) {
			m_defGunLocalRot = GetShotBodyTrans().localRotation;
		}
		m_radiusOnMove = NavMeshAgent.radius;
		// Priority grows with the list index but is capped one below
		// BattlePlayerRobo.NavMeshPriority, e.g. base 50 and index 3 give 53, cut to 51 if that
		// constant is 52.
		m_navMeshPrio = NavMeshAgent.avoidancePriority + index;
		m_navMeshPrio = Mathf.Min(BattlePlayerRobo.NavMeshPriority - 1, m_navMeshPrio);

		// The touch collider gets a kinematic rigidbody, added when missing, and its collider
		// starts disabled.
		if(TouchCol)
		{
			Rigidbody rigidbody = TouchCol.GetComponent<Rigidbody>();
			if(!rigidbody) {
				rigidbody = TouchCol.AddComponent<Rigidbody>();
			}
			rigidbody.isKinematic = true;
			TouchCol.GetComponent<Collider>().enabled = false;
		}

		// All animator layers start at weight zero.
		for(int i = 0; i < RoboModel.Animator.layerCount; ++i) {
			RoboModel.Animator.SetLayerWeight(i, 0.0f);
		}

		// The gatling run motion set by InitAnimatorController brakes and releases faster and uses
		// a longer step, so InitAnimatorController has to run before Start for this to apply.
		if(m_isGatlingRunMotion) {
			RoboModel.OnLandBrakingVel = 0.42f;
			RoboModel.OnLandReleaseVel = 0.26f;
			RoboModel.StepLength = 16;
		}
		// Scale used by LateUpdate to match the run clip to the movement speed; a clip of 1.15 s
		// gives exactly 1.
		m_runAnmScale = 1.15f / RoboModel.RunAnim.length;
		// Starting the interval counter full lets the first attack begin without waiting.
		m_attackIntervalCnt = AttackInterval;

		switch(AttackType)
		{
		case RoboAttackType.Kinsetu:
			// Speeds the melee clip so the attacks in one motion fit the motion time, e.g. 1.5 /
			// 0.5 / 2 = 1.5.
			m_attackAnmSpeed = 1.5f / AttackMotionTime / AttackNumOfOneMotion;
			break;

		case RoboAttackType.Jyuugeki:
			if(WeaponType == BattleWeaponModel.WeaponType.Gatling) {
				m_attackAnmSpeed = 1.0f;
			} else {
				// A single gun motion of 0.25 s gives 0.5 / 0.25 = 2; gatling and missile weapons
				// keep speed 1.
				m_attackAnmSpeed = 0.5f / AttackMotionTime;
			}
			break;

		case RoboAttackType.Syahou:
			if(WeaponType == BattleWeaponModel.WeaponType.Missile) {
				m_attackAnmSpeed = 1.0f;
			} else {
				m_attackAnmSpeed = 1.0f / AttackMotionTime;
			}
			break;

		default:
			Debug.LogError("invalid attackType : " + AttackType);
			break;
		}
		// Long motion times would give a value below 1, so the attack clip is never slowed below
		// normal speed.
		if(m_attackAnmSpeed < 1.0f) {
			m_attackAnmSpeed = 1.0f;
		}

		if(RoboSkillId > 0) {
			m_skillChargeTime = RoboSkillTime;
		}
		// Leaving 0.01 s to go lets UpdateParamater complete the charge by counting up, which is
		// the only place the charge-trigger effect is played; setting the count straight to full
		// would skip that effect.
		if(IsSkillChargeOnStart) {
			m_skillChargeCnt = m_skillChargeTime - 0.01f;
		}

		// Boost models get a run effect parented to the robot and hidden until UpdateEffect sees
		// the robot running.
		if(RoboModel.gameObject.name.Contains("_BOOST")) {
			m_boostRunEffect = BattleEffects.Play("ef_ganbasu_bst", Vector3.zero, Quaternion.identity);
			m_boostRunEffect.transform.parent = gameObject.transform;
			m_boostRunEffect.transform.localPosition = Vector3.zero;
			m_boostRunEffect.transform.localRotation = Quaternion.identity;
			m_boostRunEffect.SetActive(false);
		}

		// A skill component used only for range tests is made for players and for CPU robots
		// allowed to use skills; it is disabled so it does not update itself, and UpdateParamater
		// queries it. With index 3 its first test comes after 0.3 s.
		if(RoboSkillId > 0) {
			if(!m_isEnemy || m_cpuSkillEnable) {
				m_roboSkillRangeChecker = BattleManager.RoboSkillManager.SetSkillComponet(this, RoboSkillId, RoboSkillLevel, true);
				m_roboSkillRangeChecker.Robo = this;
				m_roboSkillRangeChecker.BattleManager = BattleManager;
				m_roboSkillRangeChecker.enabled = false;
				m_roboSkillRangeCheckCnt = index * RoboSkillRangeCheckInterval;
				m_existTargetOnSkillRange = false;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Refreshes the heal, skill-charge and boost effects at once when the robot is re-enabled,
		// without waiting for the next Update.
		UpdateEffect();
	}

	protected override void Update()
	{
		// Order matters: UpdateSound and UpdateEffect read m_onShot and m_onRun before
		// UpdateRoboAnim clears them, and UpdateParamater then reads the m_prevOnShot that
		// UpdateRoboAnim has just set.
		base.Update();

		if(m_isDead) {
			UpdateOnDead();
		}

		UpdateSound();
		UpdateEffect();
		UpdateRoboAnim();
		UpdateParamater();
		UpdateEnd();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		{
			// Counts as running only while the run blend is above 0.01 and no shot is in progress.
			bool onRun = m_runAnmVal >= 0.01f && !m_onShot;
			bool onAttack = false;

			if(IsDead()) {
				RoboModel.Animator.speed = 1.0f;
			} else if(!m_onSkill && IsOnSkillAnim()) {
				// A skill clip still playing after the skill ended runs at five times speed when
				// the robot moves, and at normal speed when it stands.
				RoboModel.Animator.speed = onRun ? 5.0f : 1.0f;
			} else if(onRun) {
				if(NavMeshAgent) {
					// Matches stride to ground speed, e.g. agent speed 8, StepLength 16 and a
					// scale of 1 give 8 / 16 / 1 = 0.5.
					RoboModel.Animator.speed = NavMeshAgent.speed / (1.0f * RoboModel.StepLength) / m_runAnmScale;
				} else {
					RoboModel.Animator.speed = RunSpeed / (1.0f * RoboModel.StepLength) / m_runAnmScale;
				}
			} else {
				if(m_atkAnmVal >= 0.01f) {
					RoboModel.Animator.speed = m_attackAnmSpeed;
				} else {
					RoboModel.Animator.speed = 1.0f;
				}

				// The weapon's animator copies the robot's speed only in this branch; while
				// running it keeps whatever speed it had before.
				if(RoboModel.WeaponModel && RoboModel.WeaponModel.Animator) {
					RoboModel.WeaponModel.Animator.speed = RoboModel.Animator.speed;
				}
			}

			// Landing is forced when the run blend has faded or a skill clip plays; m_onLandValue
			// then climbs by the braking rate each frame, e.g. 0.42 reaches the cap of 1 on the
			// third frame, and falls by the release rate otherwise.
			if(m_runAnmVal < 0.01f) {
				m_onLandAnim = true;
			}
			if(IsOnSkillAnim()) {
				m_onLandAnim = true;
			}

			if(m_onLandAnim) {
				m_onLandValue += RoboModel.OnLandBrakingVel;
				m_onLandValue = Mathf.Min(m_onLandValue, 1.0f);
			} else {
				m_onLandValue -= RoboModel.OnLandReleaseVel;
				m_onLandValue = Mathf.Max(m_onLandValue, 0.0f);
			}

			// While running, without boost or knockback, this frame's movement is cancelled by the
			// fraction m_onLandValue: at 1 the robot stays put and at 0.5 it moves half as far.
			// While standing in game the position is pinned to the previous frame's.
			if(!IsDead()) {
				if(!m_isAppearance && !m_isLeave) {
					if(m_runAnmVal >= 0.01f) {
						if(!RoboModel.IsBoostMove && !m_onKnockBack) {
							Vector3 diff = m_prevPos - gameObject.transform.position;
							gameObject.transform.position += diff * m_onLandValue;
						}
					} else {
						if(BattleManager.IsInGame() && !m_onKnockBack) {
							gameObject.transform.position = m_prevPos;
						}
					}
				}
			}
			// Stored after the correction above, so the next frame measures movement from where
			// the robot was finally left.
			m_prevPos = gameObject.transform.position;

			if(!onAttack) {
				m_pushPosCnt = 0.0f;
			}
		}

		{
			// Rocket weapons swing the body halfway to straight ahead each frame while shooting,
			// and drift 5% per frame toward a 20-degree yaw otherwise.
			if(WeaponType == BattleWeaponModel.WeaponType.Rocket && RoboModel.WeaponModel) {
				if(m_onShot) {
					GetShotBodyOriginalTrans().localRotation =
						Quaternion.Lerp(
						GetShotBodyTrans().localRotation,
						Quaternion.identity,
						0.5f
					);
				} else if(!m_onShot) {
					GetShotBodyOriginalTrans().localRotation =
						Quaternion.Lerp(
						GetShotBodyTrans().localRotation,
						Quaternion.AngleAxis(-20.0f, Vector3.up),
						0.05f
					);
				}
			}
		}

		// OnCampHeal raises the trigger during the frame; copying it here and clearing it makes
		// the area flag true for one frame after each call.
		m_onCampHealArea = m_onCampHealAreaTrigger;
		m_onCampHealAreaTrigger = false;

		UpdateStoreTransform();
	}

	private void UpdateOnDead()
	{
		// Death runs as steps: 0 waits for the dead flag, 1 plans a short coast, 2 waits for
		// arrival, 3 waits out the cut-in and explodes, and 10 replaces 3 for raid bosses. The
		// final -1 is what IsCompletelyDead tests.
		switch(m_deadStep) {
		case 0:
			if(m_isDead) {
				++m_deadStep;
			}
			break;

		case 1:
			if(!NavMeshAgent.pathPending) {
				if(NavMeshAgent && NavMeshAgent.enabled) {
					// Coast distance shrinks with landing, e.g. speed 6 with m_onLandValue 0.2
					// gives 6 * 0.8 * 0.5 = 2.4 units straight ahead.
					float distance = NavMeshAgent.velocity.magnitude * (1.0f - m_onLandValue) * 0.5f;
					Vector3 destination = gameObject.transform.position + gameObject.transform.forward * distance;
					NavMeshPath path = new NavMeshPath();
					NavMeshAgent.CalculatePath(destination, path);
					NavMeshAgent.ResetPath();
					// Corner 0 is the current position, so corner 1 is the first point toward the
					// coast goal; a one-corner path leaves the agent with no destination.
					if(path.corners.Length >= 2) {
						NavMeshAgent.SetDestination(path.corners[1]);
					}
					// A zero radius stops the dying robot from pushing others aside, and the goal
					// radius is 10% of the coast, e.g. 0.24 for 2.4.
					NavMeshAgent.radius = 0.0f;
					m_navGoalRadius = distance * 0.1f;
				}
				++m_deadStep;
			}
			break;

		case 2:
			// Arrival resets the timer, so the 2-second wait of step 3 counts from the stop; after
			// 3 seconds without arrival the path is dropped and the counter stops growing.
			if(IsNavMeshAgentArrived()) {
				NavMeshAgent.enabled = false;
				m_deadCnt = 0.0f;
				if(IsRareRaid) {
					m_deadStep = 10;
				} else {
					++m_deadStep;
				}
			} else if(m_deadCnt >= 3.0f) {
				NavMeshAgent.ResetPath();
			} else {
				m_deadCnt += Time.deltaTime;
			}
			break;

		case 3:
			// The explosion waits both 2 seconds and for any defeat cut-in or message
			// (IsDuringDead) to finish, then hides the robot, slows the field and shakes the
			// camera.
			if(m_deadCnt >= 2.0f && !IsDuringDead()) {
				if(m_downBiriBiriEffect) {
					BattleEffects.Destroy(m_downBiriBiriEffect);
				}
				BattleEffects.Play("DownBomb", CenterTrans.position, Quaternion.identity);
				gameObject.SetActive(false);
				BattleManager.BattleFieldEffect.AddSlow(2);
				BattleManager.BattleCamera.Shake(1.2f, 0.4f);

				OnDeadBomb();

				m_deadStep = -1;
			} else {
				m_deadCnt += Time.deltaTime;
			}
			break;

		case 10:		//for RareRaid
			// Raid bosses explode when the layer-0 clip has played through once, or after 10
			// seconds at most.
			if(RoboModel.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f || m_deadCnt >= 10.0f) {
				if(m_downBiriBiriEffect) {
					BattleEffects.Destroy(m_downBiriBiriEffect);
				}
				BattleEffects.Play("DownBomb", CenterTrans.position, Quaternion.identity);
				gameObject.SetActive(false);
				BattleManager.BattleFieldEffect.AddSlow(2);
				BattleManager.BattleCamera.Shake(1.2f, 0.4f);

				OnDeadBomb();

				m_deadStep = -1;
			} else {
				m_deadCnt += Time.deltaTime;
			}
			break;
		}
	}

	private void UpdateRoboAnim()
	{
		// These early returns also skip clearing m_onRun and m_onShot, so both keep their last
		// values while the robot is inactive or halted by a skill.
		if(!gameObject.activeSelf)
			return;
		if(m_stopMoveOnSkill)
			return;

		if(IsRareRaid) {
			// Below the weak HP rate the Weak blend moves 10% of the way to 1 each frame, e.g. 0,
			// 0.1, 0.19, 0.271; above it the blend drops to 0 at once.
			if(HP < MAXHP * BattleRaidRobo.WeakIdleHpRate) {
				float weakValue = RoboModel.Animator.GetFloat("Weak");
				float next = Mathf.Lerp(weakValue, 1.0f, 0.1f);
				RoboModel.Animator.SetFloat("Weak", next);
			} else {
				RoboModel.Animator.SetFloat("Weak", 0.0f);
			}
		}

		if(NavMeshAgent) {
			float runAnmVal = 0.0f;

			// The run blend jumps to 1 while running and otherwise decays by 30% per frame, e.g.
			// 1, 0.7, 0.49.
			if(m_onRun) {
				if(!m_prevOnRun && RoboModel.IsBoostMove) {
					SoundPlayer.PlaySE(Sound.SE.SE031_BTL_WALK3);
				}
				runAnmVal = 1.0f;
			} else {
				runAnmVal = Mathf.Lerp(m_runAnmVal, 0.0f, 0.3f);
			}

			// Rising values are written only while running, so outside running the blend can only
			// fall.
			if(m_onRun || m_prevRunAnmVal > runAnmVal) {
				m_runAnmVal = runAnmVal;
				RoboModel.Animator.SetFloat("Run", m_runAnmVal);
				if(RoboModel.WeaponModel && RoboModel.WeaponModel.Animator) {
					RoboModel.WeaponModel.Animator.SetFloat("Run", m_runAnmVal);
				}
			}
			m_prevRunAnmVal = m_runAnmVal;
		}
		m_prevOnRun = m_onRun;
		m_onRun = false;
		if(!IsDead()) {
			string attackTypeName = string.Empty;
			switch(AttackType) {
			case RoboAttackType.Kinsetu:
				attackTypeName = "Knife";
				break;

			case RoboAttackType.Jyuugeki:
				attackTypeName = "Shot";
				break;

			case RoboAttackType.Syahou:
				attackTypeName = "Launcher";
				break;

			default:
				Debug.LogError("invalid attackType : " + AttackType);
				break;
			}
			RoboModel.Animator.SetInteger("AttackType", (int)AttackType);

			// Stopping the shot aborts any attack step, so an unfinished motion does not fire its
			// stored hit later.
			if(!m_onShot) {
				m_oneLoopAttackStep = OneLoopAttackStep.Idle;
			}

			if(m_onShot) {
				m_atkAnmVal = Mathf.Lerp(m_atkAnmVal, 1.0f, 0.3f);
			} else {
				m_atkAnmVal = Mathf.Lerp(m_atkAnmVal, 0.0f, 0.3f);
			}
			// Gatling follows the smooth attack blend; other weapons cross-fade into the attack
			// state on the frame the step leaves Idle, over 0.03 for guns and 0.2 for the rest.
			if(WeaponType == BattleWeaponModel.WeaponType.Gatling) {
				RoboModel.Animator.SetFloat("Attack", m_atkAnmVal);
			} else if(m_oneLoopAttackStep != OneLoopAttackStep.Idle || m_prevOneLoopAttackStep == OneLoopAttackStep.Idle) {
				if(m_oneLoopAttackStep != OneLoopAttackStep.Idle && m_prevOneLoopAttackStep == OneLoopAttackStep.Idle) {
					if(AttackType == RoboAttackType.Jyuugeki) {
						RoboModel.Animator.CrossFade(attackTypeName, 0.03f, 0, 0.0f);
					} else {
						RoboModel.Animator.CrossFade(attackTypeName, 0.2f, 0, 0.0f);
					}
				} else if(m_oneLoopAttackStep == OneLoopAttackStep.Idle) {
					// On the first frame of a shot while still Idle, guns and rockets with a
					// weapon model blend in early, with a transition of AttackInterval * 0.3 *
					// speed, e.g. 1 * 0.3 * 2 = 0.6.
					if(m_onShot) {
						if(!m_prevOnShot) {
							if(AttackType == RoboAttackType.Jyuugeki || WeaponType == BattleWeaponModel.WeaponType.Rocket) {
								if(RoboModel.WeaponModel) {
									float blendValue = AttackInterval * 0.3f * m_attackAnmSpeed;
									RoboModel.Animator.SetFloat("Attack", 1.0f);
									RoboModel.Animator.CrossFade(attackTypeName, blendValue, 0, 0.0f);
								}
							}
						}
					} else {
						RoboModel.Animator.SetFloat("Attack", 0.0f);
					}
				} else {
					RoboModel.Animator.SetFloat("Attack", 1.0f);
				}
			}

			if(RoboModel.WeaponModel && RoboModel.WeaponModel.Animator) {
				if(WeaponType == BattleWeaponModel.WeaponType.Gatling || m_oneLoopAttackStep != OneLoopAttackStep.Idle) {
					RoboModel.WeaponModel.Animator.SetFloat("Attack", m_atkAnmVal);
				} else if(m_oneLoopAttackStep != OneLoopAttackStep.Idle || m_prevOneLoopAttackStep == OneLoopAttackStep.Idle) {
					RoboModel.WeaponModel.Animator.SetFloat("Attack", 0.0f);
				}
			}

			// Any attack blend forces the run blend to zero, so the attack pose is never mixed
			// with running.
			if(RoboModel.Animator.GetFloat("Attack") >= 0.01f) {
				RoboModel.Animator.SetFloat("Run", 0.0f);
				if(RoboModel.WeaponModel && RoboModel.WeaponModel.Animator) {
					RoboModel.WeaponModel.Animator.SetFloat("Run", 0.0f);
				}
			}

			// Runs only on the frame shooting stops.
			if(!m_onShot && m_prevOnShot) {
				OnAttackEnd();
			}
		}
		// m_onShot is cleared every frame, so Shot has to be called again each frame for the
		// attack to continue.
		m_prevOnShot = m_onShot;
		m_prevOneLoopAttackStep = m_oneLoopAttackStep;
		m_onShot = false;
	}

	private void UpdateSound()
	{
		// The gatling loop fades out over 0.5 s on the first frame no shot is requested.
		if(!m_onShot && m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0.5f);
			m_gatlingSE = null;
		}
	}

	protected override void UpdateEffect()
	{
		base.UpdateEffect();

		// OnCampHeal raises m_onCampHeal each frame; clearing it here means the heal effect is
		// destroyed on the first frame it is not raised again.
		m_prevOnCampHeal = m_onCampHeal;
		if(m_onCampHeal) {
			if(!m_healEffect) {
				m_healEffect = BattleEffects.Play("CampCharge", gameObject.transform.position, Quaternion.identity);
				m_healEffect.GetComponent<BindTarget>().Target = gameObject.transform;
			}
			m_onCampHeal = false;
		} else if(m_healEffect) {
			BattleEffects.Destroy(m_healEffect);
			m_healEffect = null;
		}

		// The charge effect shows while the skill is ready and the robot is free, and it is only
		// remade while the trigger effect is not active.
		if(EnableRoboSkill() && !m_onSkillPause && !m_isLeave && !m_isAppearance && !m_onTukamare) {
			if(!m_isEnemy || m_cpuSkillEnable) {
				if(!OnDeathCarnival) {
					if(!m_skillChargeEffect || !m_skillChargeEffect.activeSelf) {
						if(!m_skillChargeTriggerEffect || !m_skillChargeTriggerEffect.activeSelf) {
							m_skillChargeEffect = BattleEffects.Play("SkillCharge", gameObject.transform.position, Quaternion.identity);
							m_skillChargeEffect.GetComponent<BindTarget>().Target = gameObject.transform;
						}
					}
				}
			}
		} else if(m_skillChargeEffect) {
			BattleEffects.Destroy(m_skillChargeEffect);
			m_skillChargeEffect = null;
		}

		// Shows the boost effect exactly while the robot is running.
		if(m_boostRunEffect && (m_boostRunEffect.activeSelf != m_onRun)) {
			m_boostRunEffect.SetActive(m_onRun);
		}
	}

	protected override void UpdateParamater()
	{
		base.UpdateParamater();

		if(m_roboSkillRangeChecker && EnableRoboSkill()) {
			// The skill range test reads a nearby target from the checker at most once per
			// interval and keeps the answer for ExistTargetOnSkillRange.
			if(m_roboSkillRangeCheckCnt <= 0.0f) {
				m_existTargetOnSkillRange = m_roboSkillRangeChecker.GetTargetOnRange() != null;
				m_roboSkillRangeCheckCnt = RoboSkillRangeCheckInterval;
			} else {
				m_roboSkillRangeCheckCnt -= Time.deltaTime;
			}
		}

		if(!m_isLeave && !m_isAppearance) {
			// Charge counts up only in game and outside entry, exit and death carnival, and the
			// trigger effect plays only on the frame it crosses full, e.g. 9.99 + 0.016 passes 10.
			if(m_skillChargeCnt < m_skillChargeTime) {
				if(RoboSkillId > 0) {
					if(!OnDeathCarnival) {
						if(BattleManager && BattleManager.IsInGame()) {
							m_skillChargeCnt += Time.deltaTime;
							if(m_skillChargeCnt >= m_skillChargeTime) {
								if(!m_isEnemy || m_cpuSkillEnable) {
									m_skillChargeTriggerEffect = BattleEffects.Play("SkillChargeTrigger", CenterTrans.position, Quaternion.identity);
									m_skillChargeTriggerEffect.GetComponent<BindTarget>().Target = CenterTrans;
								}
							}
						}
					}
				}
			}
		}

		// Back and weak attack flags last until this reset and are raised again by Shot.
		m_onBackAttack = false;
		m_onWeakAttack = false;
		// The follow-through flag ends after a frame that had no shot.
		if(m_onShotAfter && !m_prevOnShot) {
			m_onShotAfter = false;
		}
	}

	public void InitAnimatorController()
	{
		// When the run clip is the entry at that index of AnimationList, the gatling run tuning is
		// switched on; Start and PlayDustFast read the flag later.
		RoboModel.InitAnimatorController(WeaponType, RoboModel.WeaponModel != null ? true : false);
		if(RoboModel.RunAnim == RoboModel.AnimationList[16]) {
			m_isGatlingRunMotion = true;
		}
	}

	public bool IsDuringAttackMotion()
	{
		// True from the moment Shot schedules a hit until the end event returns the step to Idle.
		return !(m_oneLoopAttackStep == OneLoopAttackStep.Idle);
	}

	public bool IsDuringBackAttack()
	{
		return m_onBackAttack;
	}

	public bool IsDuringWeakAttack()
	{
		return m_onWeakAttack;
	}

	public bool IsCompletelyDead()
	{
		return m_deadStep == -1;
	}

	public StoreTransform GetShotBodyTrans()
	{
		// Looks up the entry Start stored; it is null, with an error logged, before Start or when
		// the robot has no gun body.
		var shotBodyTrans = GetShotBodyOriginalTrans();
		if(shotBodyTrans && m_storeTransDict.ContainsKey(shotBodyTrans)) {
			return m_storeTransDict[shotBodyTrans];
		}
		Debug.LogError("shotFireTrans is not found in storeTransDict!");
		return null;
	}

	public Transform GetShotBodyOriginalTrans()
	{
		// Weapon models give the body; without one only guns can fall back to a unique gun
		// transform, and launchers return null.
		if(RoboModel.WeaponModel) {
			return RoboModel.WeaponModel.ShotBodyTrans;
		}

		switch(AttackType)
		{
		case RoboAttackType.Kinsetu:
			Debug.LogError("現状、近接は全て武器持ちの筈。。");
			break;

		case RoboAttackType.Jyuugeki:
			if(RoboModel.UniqueGunTrans) {
				return RoboModel.UniqueGunTrans;
			}
			Debug.LogError("あり得ないはず。。");
			break;

		case RoboAttackType.Syahou:
			break;

		default:
			Debug.LogError("invalid type : " + AttackType);
			break;
		}

		return null;
	}

	public StoreTransform GetShotFireTrans(bool _isSub)
	{
		var shotFireTrans = GetShotFireOriginalTrans(_isSub);
		if(shotFireTrans && m_storeTransDict.ContainsKey(shotFireTrans)) {
			return m_storeTransDict[shotFireTrans];
		}
		Debug.LogError("shotFireTrans is not found in storeTransDict!");
		return null;
	}

	public Transform GetShotFireOriginalTrans(bool _isSub)
	{
		// The sub fire point exists only with a sub weapon or a unique sub transform; with
		// neither, the body transform stands in for the fire point.
		if(RoboModel.WeaponModel) {
			if(_isSub) {
				return RoboModel.WeaponModelSub ? RoboModel.WeaponModelSub.ShotFireTrans : null;
			} else {
			return RoboModel.WeaponModel.ShotFireTrans;
			}
		}
		if(RoboModel.UniqueShotFireTrans) {
			return _isSub ? RoboModel.UniqueShotFireTransSub : RoboModel.UniqueShotFireTrans;
		}

		return GetShotBodyOriginalTrans();
	}

	public bool IsOnSkill()
	{
		return m_onSkill;
	}

	public bool IsOnSkillPause()
	{
		return m_onSkillPause;
	}

	public bool IsOnSkillAnim()
	{
		if(!RoboModel)
			return false;
		if(!RoboModel.Animator)
			return false;
		// Checks only layer 0, by state name.
		if(RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("SkillKnife") ||
			RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("SkillShot") ||
			RoboModel.Animator.GetCurrentAnimatorStateInfo(0).IsName("SkillLauncher"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ready means alive, outside death carnival, owning a skill, not in the Tukamare state, and
	/// with the charge count at or above the charge time.
	/// </summary>
	public bool EnableRoboSkill()
	{
		if(IsDead())
			return false;
		if(OnDeathCarnival)
			return false;
		if(RoboSkillId <= 0)
			return false;
		if(m_onTukamare)
			return false;

		return m_skillChargeCnt >= m_skillChargeTime;
	}

	public bool ExistTargetOnSkillRange()
	{
		return m_existTargetOnSkillRange;
	}

	public BattleSkillBase GetRoboSkillRangeChecker()
	{
		return m_roboSkillRangeChecker;
	}

	public void AddSkillTimer(float _add)
	{
		// The argument is a fraction of the full time, e.g. 0.25 of 8 s adds 2 s, and the result
		// is not clamped.
		m_skillChargeCnt += RoboSkillTime * _add;
	}

	protected void TurnToTarget(GameObject _target)
	{
		TurnToVec(_target.transform.position - gameObject.transform.position);
	}

	protected void TurnToVec(Vector3 _vec)
	{
		// No turning while the run blend is above half.
		if(m_runAnmVal > 0.5f)
			return;

		// The turn rate is a slerp fraction per call, e.g. MoveSpeedTotal 20 gives 0.2; it is
		// capped at 0.3 and gaps under 1 degree are left alone.
		float radPerSec = MoveSpeedTotal * 0.01f;	//仮：車輪の接地を考慮
		Vector3 unitVecOrg = gameObject.transform.forward;
		Vector3 unitVecGoal = _vec.normalized;

		if(Vector3.Angle(unitVecOrg, unitVecGoal) < 1.0f)	//仮
			return;

		if(radPerSec >= 0.3f) {
			radPerSec = 0.3f;
		}
		Vector3 newVec = Vector3.Slerp(unitVecOrg, unitVecGoal, radPerSec);
		gameObject.transform.rotation = Quaternion.LookRotation(newVec);
	}

	/// <summary>
	/// Called every frame the robot keeps attacking _target; on the first frame it resets the burst
	/// counters and plays an attack voice chosen by type advantage, once per new target.
	/// </summary>
	protected void Shot(GameObject _target)
	{
		m_onShot = true;
		// The damage is read now, so the stored hit action deals this value even if AttackValue
		// changes before the animation event fires.
		int damage = AttackValue;

		if(!m_prevOnShot) {
			ShotIntervalReset();

			if(_target != m_shotSeTarget) {
				var target = _target.GetComponent<BattleNormalRobo>();
				if(target) {
					if(IsAdvantage(AttackType, target.AttackType)) {
						SoundPlayer.PlayVoice(PilotId, Sound.VOICE.ATK3);
					} else if(IsDisadvantage(AttackType, target.AttackType)) {
						SoundPlayer.PlayVoice(PilotId, Sound.VOICE.ATK1);
					} else {
						SoundPlayer.PlayVoice(PilotId, Sound.VOICE.ATK2);
					}
				} else {
					SoundPlayer.PlayVoice(PilotId, Sound.VOICE.ATK2);
				}
				m_shotSeTarget = _target;
			}
		}

		switch(AttackType)
		{
		case RoboAttackType.Kinsetu:
		{
			// A melee robot waiting between strikes drops back to Idle when CheckShot fails for
			// its current target.
			if(m_oneLoopAttackStep == OneLoopAttackStep.Interval && !CheckShot(_m_shotTarget)) {
				m_oneLoopAttackStep = OneLoopAttackStep.Idle;
				m_attackMotionCnt = 0;
				RoboModel.Animator.SetFloat("Attack", 0);
				RoboModel.Animator.Play("Idle");
			} else if(m_attackMotionCnt > 0.0f) {
				m_attackMotionCnt -= Time.deltaTime;
			} else {
				if(m_oneLoopAttackStep == OneLoopAttackStep.Idle) {
					// Motions inside a burst start without waiting; the first and the one after a
					// full burst wait AttackInterval. With 3 motions per burst, counts 1 and 2
					// wait 0 and count 3 waits the interval before wrapping to 1.
					float thisInterval = m_attackCntOnOneShot > 0 && m_attackCntOnOneShot < AttackMotionNumOfOneShot ? 0.0f : AttackInterval;
					if(m_attackIntervalCnt >= thisInterval) {
						m_onOneLoopAttackTrig = () =>
						{
							// Each call of this action is one hit; OnKnifeAnim resets the count
							// per motion, so only the first hit plays the impact effect and the
							// weapon sound.
							++m_hitCntOnOneMotion;

							if(!IsDead()) {
								var target = _target.GetComponent<BattleChara>();
								if(target) {
									target.OnDamage(gameObject, damage);
								} else {
									Debug.LogError("現状はBattleChara以外攻撃しないはず。。");
								}

								if(m_hitCntOnOneMotion <= 1) {
									Vector3 hitPos = _target.transform.position;
									// Hits land at the target's position raised to the fire
									// height, or at the raid boss's nearest broken part when one
									// is found.
									hitPos.y = GetShotFireTrans(false).position.y;

									var raidTarget = _target.GetComponent<BattleRaidRobo>();
									if(raidTarget) {
										var trans = raidTarget.GetNearestBrokenTrans(gameObject.transform.position, gameObject.transform.forward, -1.0f);
										if(trans) {
											hitPos = trans.position;
										}
									}

									if(RoboModel.WeaponModel && RoboModel.WeaponModel.KnifeEffect) {
										BattleEffects.Play(RoboModel.WeaponModel.KnifeEffect, hitPos, Quaternion.identity);
									} else {
										BattleEffects.Play(RoboModel.KnifeEffect, hitPos, Quaternion.identity);
									}

									//近接SE
									switch(WeaponType)
									{
									case BattleWeaponModel.WeaponType.Knife:
									case BattleWeaponModel.WeaponType.Blade:
										SoundPlayer.PlaySE(Sound.SE.SE011_BTL_NEAR1);
										break;

									case BattleWeaponModel.WeaponType.Sword:
										SoundPlayer.PlaySE(Sound.SE.SE012_BTL_NEAR2);
										break;

									case BattleWeaponModel.WeaponType.Mace:
										SoundPlayer.PlaySE(Sound.SE.SE013_BTL_NEAR3);
										break;
									}
								} else {
									switch(WeaponType) {
									case BattleWeaponModel.WeaponType.Knife:
									case BattleWeaponModel.WeaponType.Blade:
										SoundPlayer.PlaySE(Sound.SE.SE011_BTL_NEAR1);
										break;
									}
								}
							}
						};
						m_oneLoopAttackStep = OneLoopAttackStep.Attack;
						if(m_attackCntOnOneShot >= AttackMotionNumOfOneShot) {
							m_attackCntOnOneShot = 0;
						}
						++m_attackCntOnOneShot;
						m_attackCntOnOneMotion = 0;
						m_attackIntervalCnt = 0.0f;
						m_attackMotionCnt = AttackMotionTime;
					} else {
						m_attackIntervalCnt += Time.deltaTime;
					}
				}
			}
		}
		break;

		case RoboAttackType.Syahou:
		{
			if(m_attackMotionCnt > 0.0f) {
				m_attackMotionCnt -= Time.deltaTime;
			} else {
				if(m_oneLoopAttackStep == OneLoopAttackStep.Idle) {
					float thisInterval = m_attackCntOnOneShot > 0 && m_attackCntOnOneShot < AttackMotionNumOfOneShot ? 0.0f : AttackInterval;
					if(m_attackIntervalCnt >= thisInterval) {

						// Missiles fire the whole burst in one motion: the counter jumps by
						// shotNum and the motion lasts that many times longer, e.g. 4 missiles at
						// 0.5 s take 2 s and finish the burst.
						int shotNum = WeaponType == BattleWeaponModel.WeaponType.Missile ?  AttackMotionNumOfOneShot : 1;

						m_onOneLoopAttackTrig = () =>
						{
							if(!IsDead()) {
								bool isDoubleShot = RoboModel.IsDoubleLauncher;

								Vector3 originPos = GetShotFireTrans(false).position;
								Vector3 originPos2 = isDoubleShot ? GetShotFireTrans(true).position : Vector3.zero;
								Vector3 targetPos = _target.transform.position;
								// Arc height passed to BattleShot.Shot per weapon.
								float shotHeight;
								switch(WeaponType) {
								case BattleWeaponModel.WeaponType.Cannon:
									shotHeight = 1.3f;
									break;
								case BattleWeaponModel.WeaponType.Rocket:
									shotHeight = 1.1f;
									break;
								case BattleWeaponModel.WeaponType.Missile:
									shotHeight = 0.82f;
									break;
								default:
									shotHeight = 0.94f;
									break;
								}
								var raidTarget = _target.GetComponent<BattleRaidRobo>();
								if(raidTarget) {
									var trans = raidTarget.GetNearestBrokenTrans(gameObject.transform.position, gameObject.transform.forward, ShotAngle);
									if(trans) {
										targetPos = trans.position;
									}
								}

								if(BattleShot.Shot(
									gameObject, _target,
									originPos, targetPos,
									damage, 1.0f, shotHeight,
									AttackMotionTime, shotNum,
									null, RoboAttackType.blank, BattleWeaponModel.WeaponType.blank
								)) {
									// The follow-through flag is set only when the main shot call
									// returns true.
									m_onShotAfter = true;
								}
								if(BattleShotSub) {
									BattleShotSub.Shot(
										gameObject, _target,
										originPos2, targetPos,
										damage, 1.0f, shotHeight,
										AttackMotionTime, shotNum,
										null, RoboAttackType.blank, BattleWeaponModel.WeaponType.blank
									);
								}
							}
						};
						m_oneLoopAttackStep = OneLoopAttackStep.Attack;
						if(m_attackCntOnOneShot >= AttackMotionNumOfOneShot) {
							m_attackCntOnOneShot = 0;
						}
						m_attackCntOnOneShot += shotNum;
						m_attackIntervalCnt = 0.0f;
						m_attackMotionCnt = AttackMotionTime * shotNum;
					} else {
						m_attackIntervalCnt += Time.deltaTime;
					}
				}
			}
		}
		break;

		case RoboAttackType.Jyuugeki:
		{
			if(m_attackMotionCnt > 0.0f) {
				m_attackMotionCnt -= Time.deltaTime;
			} else {
				bool isLoop = false;
				// Gatling fires straight from this method every time the attack blend is full;
				// OnShotAnim ignores gatling, so no animation event is used.
				if(WeaponType == BattleWeaponModel.WeaponType.Gatling) {
					isLoop = true;
				}

				Action shotFunc = () =>
				{
					Vector3 originPos = GetShotFireTrans(false).position;
					Vector3 targetPos = _target.transform.position;
					targetPos.y = GetShotFireTrans(false).position.y;	//銃はちょっと上を狙う
					bool isDoubleShot = RoboModel.IsDoubleGun;
					Vector3 originPos2 = isDoubleShot ? GetShotFireTrans(true).position : Vector3.zero;
					Vector3 targetPos2 = targetPos;

					var raidTarget = _target.GetComponent<BattleRaidRobo>();
					if(raidTarget) {
						var trans = raidTarget.GetNearestBrokenTrans(gameObject.transform.position, gameObject.transform.forward, ShotAngle);
						if(trans) {
							targetPos = trans.position;
							targetPos2 = trans.position;
						}
					}
					// Spread grows with distance / 30 and is clamped to 0.2..2, e.g. 15 units
					// gives 1.0, 2 units gives 0.2 and 90 units gives 2, added on each axis.
					if(BattleShot.Bullets.EnableRndShot) {
						float dotsPer1Sec = 2.0f;
						Vector3 dif = targetPos - GetShotFireTrans(false).position;
						float rate = dif.magnitude / 30.0f;
						dotsPer1Sec *= rate;
						dotsPer1Sec = Mathf.Max(dotsPer1Sec, 0.2f);
						dotsPer1Sec = Mathf.Min(dotsPer1Sec, 2.0f);

						targetPos.x += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
						targetPos.y += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
						targetPos.z += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
						if(isDoubleShot) {
							dif = targetPos2 - GetShotFireTrans(true).position;
							rate = dif.magnitude / 30.0f;
							dotsPer1Sec *= rate;
							dotsPer1Sec = Mathf.Max(dotsPer1Sec, 0.2f);
							dotsPer1Sec = Mathf.Min(dotsPer1Sec, 2.0f);
							targetPos2.x += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
							targetPos2.y += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
							targetPos2.z += UnityEngine.Random.Range(-dotsPer1Sec, dotsPer1Sec);
						}
					}

					// Gatling passes its motion time to the shot call; single shots pass 0.
					float motionSpeed = isLoop ? AttackMotionTime : 0.0f;
					float shotHeight = 1.0f;

					if(BattleShot.Shot(
						gameObject, _target,
						originPos, targetPos,
						damage, 1.0f, shotHeight,
						motionSpeed, 1,
						null, RoboAttackType.blank, BattleWeaponModel.WeaponType.blank
					)) {
						m_onShotAfter = true;

						switch(WeaponType)
						{
						case BattleWeaponModel.WeaponType.HandGun:
						case BattleWeaponModel.WeaponType.Rifle:
							SoundPlayer.PlaySE(Sound.SE.SE014_BTL_GUN1);
							break;

						case BattleWeaponModel.WeaponType.MachineGun:
							// Machine guns sound on burst counts 1, 4, 7 and so on.
							if(m_attackCntOnOneShot % 3 == 1) {
								SoundPlayer.PlaySE(Sound.SE.SE015_BTL_GUN2);
							}
							break;

						case BattleWeaponModel.WeaponType.Gatling:
							// The loop sound starts once and is stopped by UpdateSound, OnPause,
							// OnStopMoveOnSkill or OnDestroy.
							if(m_gatlingSE == null) {
								m_gatlingSE = SoundPlayer.PlayLoopSE(Sound.SE.SE016_BTL_GUN3);
							}
							break;
						}
					}

					if(BattleShotSub) {
						BattleShotSub.Shot(
							gameObject, _target,
							originPos2, targetPos2,
							damage, 1.0f, shotHeight,
							motionSpeed, 1,
							null, RoboAttackType.blank, BattleWeaponModel.WeaponType.blank
						);
					}
				};

				if(isLoop) {
					float thisInterval = m_attackCntOnOneShot > 0 && m_attackCntOnOneShot < AttackMotionNumOfOneShot ? 0.0f : AttackInterval;
					if(m_attackIntervalCnt >= thisInterval) {
						if(m_atkAnmVal >= 0.99f) {
							shotFunc();

							// The motion counter stays at 0 for gatling, so the interval test runs
							// again on the next frame.
							if(m_attackCntOnOneShot >= AttackMotionNumOfOneShot) {
								m_attackCntOnOneShot = 0;
							}
							++m_attackCntOnOneShot;
							m_attackIntervalCnt = 0.0f;
							m_attackMotionCnt = 0.0f;
						}
					} else {
						m_attackIntervalCnt += Time.deltaTime;
					}
				} else if(m_oneLoopAttackStep == OneLoopAttackStep.Idle) {
					float thisInterval = m_attackCntOnOneShot > 0 && m_attackCntOnOneShot < AttackMotionNumOfOneShot ? 0.0f : AttackInterval;
					if(m_attackIntervalCnt >= thisInterval) {
						// Non-gatling guns keep the shot for OnShotAnim, so the bullet leaves on
						// the animation's fire frame.
						m_onOneLoopAttackTrig = shotFunc;
						m_oneLoopAttackStep = OneLoopAttackStep.Attack;
						if(m_attackCntOnOneShot >= AttackMotionNumOfOneShot) {
							m_attackCntOnOneShot = 0;
						}
						++m_attackCntOnOneShot;
						m_attackIntervalCnt = 0.0f;
						m_attackMotionCnt = AttackMotionTime;
					} else {
						m_attackIntervalCnt += Time.deltaTime;
					}
				}
			}
		}
		break;
		}

		{
			// The target is told about the attacker on every call, whatever the attack phase.
			var target = _target.GetComponent<BattleChara>();
			if(target) {
				target.OnEnemyAttack(gameObject);
			} else {
				Debug.LogError("あり得ないはず。。");
			}
		}

		if(IsBackAttack(gameObject, _target)) {
			m_onBackAttack = true;
		}
		if(BattleRaidRobo.IsWeakAttack(gameObject, _target)) {
			m_onWeakAttack = true;
		}
	}

	private void ShotIntervalReset()
	{
		m_attackCntOnOneShot = 0;
		m_attackIntervalCnt = 0.0f;
		m_attackMotionCnt = 0.0f;
	}

	protected bool IsBackAttack(GameObject _attacker, GameObject _target)
	{
		// Camps and raid bosses never take back attacks.
		if(_target.GetComponent<BattleCamp>())
			return false;
		if(_target.GetComponent<BattleRaidRobo>())
			return false;

		Vector3 diff = _target.transform.position - _attacker.transform.position;
		// True when the target faces away from the attacker, with the facing within about 80
		// degrees of the line from attacker to target.
		if(Vector3.Dot(_target.transform.forward, diff.normalized) > 0.16666669f) {
			return true;
		}
		return false;
	}

	protected virtual void OnDustSlowLeftAnim()
	{
		PlayDustSlow(RoboModel.DustTransLeft);
	}

	protected virtual void OnDustSlowRightAnim()
	{
		PlayDustSlow(RoboModel.DustTransRight);
	}

	protected virtual void OnDustFastLeftAnim()
	{
		PlayDustFast(RoboModel.DustTransLeft);
	}

	protected virtual void OnDustFastRightAnim()
	{
		PlayDustFast(RoboModel.DustTransRight);
	}

	private void PlayDust(string _effectName, Transform _trans, Sound.SE _se)
	{
		// Dust plays only while running, 3 units behind the foot at height 0.1, facing the robot's
		// forward.
		if(_trans && m_onRun) {
			Vector3 pos = _trans.position;
			pos += -base.transform.forward * 3.0f;
			pos.y = 0.1f;
			Quaternion rot = Quaternion.LookRotation(base.transform.forward, base.transform.up);
			BattleEffects.Play(_effectName, pos, rot);

			if(!RoboModel.IsBoostMove) {
				// BattleRobo.Awake() で作ると順番が段違いになってしまうため対応
				if(!s_seDict.ContainsKey(_se) || !s_seDict[_se]) {
					s_seDict.Remove(_se);
					s_seDict.Add(_se, SoundPlayer.InstantinateSoundObject(_se));
				}

				var se = s_seDict[_se].GetComponent<SoundSource>();
				if(se) {
					se.Play();
				}
			}
		}
	}

	private void PlayDustSlow(Transform _trans)
	{
		// Picks one of two dust effects at even odds.
		if(UnityEngine.Random.Range(0, 100) < 50) {
			PlayDust("walk_anime_1_ssa", _trans, Sound.SE.SE030_BTL_WALK2);
		} else {
			PlayDust("walk_1_anime_1_ssa", _trans, Sound.SE.SE030_BTL_WALK2);
		}
	}

	private void PlayDustFast(Transform _trans)
	{
		// The gatling run motion without boost always uses the slow dust.
		if(m_isGatlingRunMotion && !RoboModel.IsBoostMove) {
			PlayDustSlow(_trans);
		} else if(UnityEngine.Random.Range(0, 100) < 50) {
			PlayDust("walk_2_anime_1_ssa", _trans, Sound.SE.SE029_BTL_WALK1);
		} else {
			PlayDust("walk_3_anime_1_ssa", _trans, Sound.SE.SE029_BTL_WALK1);
		}
	}

	protected virtual void OnKnifeAnim()
	{
		if(m_onSkillPause)
			return;

		// Starts the stored hit HitNumOfOneMotion times, 0.1 s apart, e.g. 3 hits at 0, 0.1 and
		// 0.2 s after the event.
		if(m_oneLoopAttackStep == OneLoopAttackStep.Attack) {
			if(m_onOneLoopAttackTrig != null) {
				m_hitCntOnOneMotion = 0;
				++m_attackCntOnOneMotion;
				StartCoroutine(AttackTriggerMultiple(m_onOneLoopAttackTrig, HitNumOfOneMotion));
			} else {
				Debug.LogError("あり得ない筈。。");
			}
			m_oneLoopAttackStep = OneLoopAttackStep.AttackAfter;
			m_onShotAfter = true;
		}
	}

	IEnumerator AttackTriggerMultiple(Action _func, int _num)
	{
		// Each pass waits 0.1 s, so the last hit lands (_num - 1) * 0.1 s after the first.
		for(int i = 0; i < _num; ++i)
		{
			_func();
			yield return new WaitForSeconds(0.1f);
		}
	}

	protected virtual void OnKnifeEndAnim()
	{
		if(m_onSkillPause)
			return;

		// Returns to Idle so the next Shot call can start a new motion.
		if(m_oneLoopAttackStep == OneLoopAttackStep.AttackAfter) {
			m_oneLoopAttackStep = OneLoopAttackStep.Idle;
		}
	}

	protected virtual void OnKnifeIntervalAnim()
	{
		if(m_onSkillPause)
			return;

		// Interval keeps the motion alive; Shot may still cancel it when the target is no longer
		// valid.
		if(m_oneLoopAttackStep == OneLoopAttackStep.AttackAfter) {
			m_oneLoopAttackStep = OneLoopAttackStep.Interval;
		}
	}

	protected virtual void OnKnifeAgainAnim()
	{
		if(m_onSkillPause)
			return;

		// Going back to Attack lets the next OnKnifeAnim run the same stored hit again within one
		// motion.
		if(m_oneLoopAttackStep == OneLoopAttackStep.Interval) {
			m_oneLoopAttackStep = OneLoopAttackStep.Attack;
		}
	}

	protected virtual void OnLauncherAnim()
	{
		if(m_onSkillPause)
			return;

		if(m_oneLoopAttackStep == OneLoopAttackStep.Attack) {
			// Muzzle flashes for every launcher except missiles, with a second flash at the sub
			// fire point on double launchers.
			if(WeaponType != BattleWeaponModel.WeaponType.Missile) {
				var shotFireTrans = GetShotFireTrans(false);
				Quaternion rot = Quaternion.LookRotation(shotFireTrans.forward);
				BattleEffects.Play("LauncherFire", shotFireTrans.position, rot);
				if(RoboModel.IsDoubleLauncher) {
					shotFireTrans = GetShotFireTrans(true);
					rot = Quaternion.LookRotation(shotFireTrans.forward);
					BattleEffects.Play("LauncherFire", shotFireTrans.position, rot);
				}
			}

			if(m_onOneLoopAttackTrig != null) {
				m_onOneLoopAttackTrig();
			} else {
				Debug.LogError("あり得ない筈。。");
			}
			m_oneLoopAttackStep = OneLoopAttackStep.AttackAfter;
		}
	}

	protected virtual void OnLauncherEndAnim()
	{
		if(m_onSkillPause)
			return;

		if(m_oneLoopAttackStep == OneLoopAttackStep.AttackAfter) {
			m_oneLoopAttackStep = OneLoopAttackStep.Idle;
		}
	}

	protected virtual void OnShotAnim()
	{
		if(m_onSkillPause)
			return;

		// Gatling shots are fired directly by Shot, so this event is ignored for them.
		if(WeaponType == BattleWeaponModel.WeaponType.Gatling) {
			return;
		}

		if(m_oneLoopAttackStep == OneLoopAttackStep.Attack) {
			if(m_onOneLoopAttackTrig != null) {
				m_onOneLoopAttackTrig();
			} else {
				Debug.LogError("あり得ない筈。。");
			}
			m_oneLoopAttackStep = OneLoopAttackStep.AttackAfter;
		}
	}

	protected virtual void OnShotEndAnim()
	{
		if(m_onSkillPause)
			return;

		// Gatling never leaves Idle through these events, so there is nothing to end.
		if(WeaponType == BattleWeaponModel.WeaponType.Gatling) {
			return;
		}

		if(m_oneLoopAttackStep == OneLoopAttackStep.AttackAfter) {
			m_oneLoopAttackStep = OneLoopAttackStep.Idle;
		}
	}

	protected void OnAttackEnd()
	{
	}

	protected virtual bool IsDuringDead()
	{
		// UpdateOnDead holds the explosion while either of these is still showing.
		if(m_defeatCutin && m_defeatCutin.IsPlaying())
			return true;
		if(m_defeatMessage && !m_defeatMessage.IsEnd())
			return true;
		return false;
	}

	override public void OnDamage(GameObject _attacker, float _damage, float _addValue = 1.0f, bool _isSkill = false, RoboAttackType _attackType = RoboAttackType.blank, float _knockBack = 0.0f, KnockBackType _knockBackType = KnockBackType.Normal)
	{
		base.OnDamage(_attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType);

		var attacker = _attacker.GetComponent<BattleRobo>();
		var attackType = _attackType;
		// A blank attack type is taken from the attacker when it is a BattleNormalRobo.
		if(attackType == RoboAttackType.blank) {
			if(attacker && (attacker is BattleNormalRobo)) {
				attackType = ((BattleNormalRobo)attacker).AttackType;
			} else {
				Debug.LogError("あり得ない筈。。");
			}
		}

		float factorTotal = 1.0f;
		_damage = CalcBaseDamage(attacker, _damage, _isSkill, DefenceValue);

		bool isAdvantage = false, isDisadvantage = false;
		if(!IsRareRaid) {	//for RareRaid
			isAdvantage = IsAdvantage(attackType, AttackType);
			isDisadvantage = IsDisadvantage(attackType, AttackType);
			// Advantage multiplies by WeakDamageAdd minus WeakAdjust, e.g. 1.5 - 0.2 = 1.3;
			// disadvantage uses WeakDamageSub. Both are parsed from strings on every hit, and raid
			// bosses skip this step.
			float weakAdd = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.WeakDamageAdd)) - WeakAdjust;
			float weakSub = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.WeakDamageSub));
			if(isAdvantage) {
				factorTotal *= weakAdd;
			} else if(isDisadvantage) {
				factorTotal *= weakSub;
			} else {
				//none
			}
		} else {
			//not isAdvantage, not isDisadvantage action
		}

		//背面攻撃
		bool onBackAttack = false;
		// Back attacks raise damage only for non-skill hits.
		if(!_isSkill && IsBackAttack(_attacker, gameObject)) {
			float backAttackAdd = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.BackAttackDamageAdd));
			factorTotal *= backAttackAdd;
			onBackAttack = true;
		}

		if(!_isSkill && attacker) {
			factorTotal *= attacker.AddDamageOnRoboSkill;				//攻撃ロボスキル補正
		}
		factorTotal *= _addValue;										//特殊倍率補正
		// Defender skill defence reduces by its fraction, e.g. 0.2 gives a factor of 0.8.
		factorTotal *= 1.0f - AddDefenceOnRoboSkill;					//防御者ロボスキル補正

		float downDamage = 0.0f;
		{//リーダースキル
			// The general and type-specific leader reductions add up, e.g. 0.1 + 0.05 gives a
			// factor of 0.85.
			downDamage += DownDamageOnLeaderSkill;
			switch(attackType)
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
			}
		}
		factorTotal *= 1.0f - downDamage;								//防御者リーダースキル補正

		_damage *= factorTotal;

		if(global::BattleManager.IsPVPSystem) {
			_damage *= float.Parse(PVPCommonParam.Get(PVPCommonParam.ParamType.DamageRate));
		}

		// Damage is kept between 1 and 9999, and raid bosses have no upper limit; the raid ratios,
		// immunity and tutorial steps below run after this clamp.
		bool isMinDamage = true;
		bool isMaxDamage = true;
		if(IsRareRaid) {
			isMaxDamage = false;
		}
		if(isMinDamage) {
			_damage = Mathf.Max(_damage, 1.0f);
		}
		if(isMaxDamage) {
			_damage = Mathf.Min(_damage, 9999.0f);
		}

		// Raid bosses scale damage by a ratio looked up from the boss id and the attacker's robo
		// id.
		if(IsRareRaid && (attacker is BattleNormalRobo)) {
			if(this is BattleEnemyRobo) {
				float ratio = RaidAttackerManager.GetDamageRatio((this as BattleEnemyRobo).RaidBossId, (attacker as BattleNormalRobo).RoboId, StageCreater.GetRaidTokkouDataList());
				Debug.Log("AddDamageRatio : " + ratio);
				_damage *= ratio;
			} else {
				Debug.LogError("invalid type : " + GetType());
			}
		}

		if(IsRareRaid) {
			_damage *= StageCreater.GetStageSubInfo().raidDamageRate;
		}

		// A skill-granted immunity to one attack type makes matching hits deal zero.
		if(NoDamageTypeOnRoboSkill != RoboAttackType.blank &&
			attackType == NoDamageTypeOnRoboSkill
		) {
			_damage = 0.0f;
		}

		//--------------チュートリアル適用--------------//
		if(BattleTutorialManager.isInTutorial()) {
			if(_isSkill)
				_damage *= BattleTutorialManager.skillGain;

			// In the tutorial player robots never fall below 1 HP, e.g. 50 HP hit for 80 takes 49.
			// Enemies are kept alive the same way unless a skill or chain burst lands, when those
			// tutorial flags are set.
			if(!m_isEnemy && (HP - Mathf.RoundToInt(_damage) <= 0))
				_damage = HP - 1;
			
			if(m_isEnemy && BattleTutorialManager.NoDestroyWithoutSkill) {
				if(attacker is BattleNormalRobo) {
					if((HP - Mathf.RoundToInt(_damage) <= 0) && (! ((BattleNormalRobo)attacker).IsOnSkill()))
						_damage = HP - 1;
				} else {
					Debug.LogError("invalid type : " + attacker.GetType());
				}	
			}	
			
			if(m_isEnemy && BattleTutorialManager.NoDestroyWithoutCB)
				if(HP - Mathf.RoundToInt(_damage) <= 0 && ! BattleManager.RoboSkillManager.IsOnChainBurst() )
					_damage = HP - 1;
		}

		// Raid credit is capped at the HP left before the hit, e.g. 30 HP hit for 100 credits 30.
		int damageInt = Mathf.RoundToInt(_damage);
		int prevHp = HP;
		OnDamageAdd(damageInt, _isSkill, onBackAttack, isAdvantage, isDisadvantage);

		if(IsRareRaid) {
			BattleManager.AddDamageToRaid(Mathf.Min(prevHp, damageInt), _attacker);
		}

		//ダメージ音声
		bool isAddOnDamageList = false;
		if(this is BattleEnemyRobo) {
			if(!BattleManager.EnemyRoboListOnDamage.Contains(this)) {
				BattleManager.EnemyRoboListOnDamage.Add(this);
				isAddOnDamageList = true;
			}
		} else if(this is BattlePlayerRobo) {
			if(!BattleManager.PlayerRoboListOnDamage.Contains(this)) {
				BattleManager.PlayerRoboListOnDamage.Add(this);
				isAddOnDamageList = true;
			}
		}
		// A damage voice plays only when this robot is newly added to the damaged list, not while
		// it is shooting, and at most once every 3 seconds.
		if(isAddOnDamageList && !m_onShot && !IsDead()) {
			if(m_prevDamageVoiceTime < 0.0f || Time.time - m_prevDamageVoiceTime >= 3.0f) {
				if(IsAdvantage(attackType, AttackType)) {
					SoundPlayer.PlayVoice(PilotId, Sound.VOICE.DMG3);
				} else if(IsDisadvantage(attackType, AttackType)) {
					SoundPlayer.PlayVoice(PilotId, Sound.VOICE.DMG1);
				} else {
					SoundPlayer.PlayVoice(PilotId, Sound.VOICE.DMG2);
				}
				m_prevDamageVoiceTime = Time.time;
			}
		}
	}

	protected override void OnDead()
	{
		base.OnDead();

		// Starts the down pose, an effect bound to the body centre and a field slow; UpdateOnDead
		// carries the death on from here.
		RoboModel.Animator.Play("Down");
		m_downBiriBiriEffect = BattleEffects.Play("DownBiriBiri", CenterTrans.position, Quaternion.identity);
		m_downBiriBiriEffect.GetComponent<BindTarget>().Target = CenterTrans;
		BattleManager.BattleFieldEffect.AddSlow(1);

		SoundPlayer.PlayVoice(PilotId, Sound.VOICE.OUT);
	}

	protected virtual void OnDeadBomb()
	{
	}

	public int OnCampHeal(int _healValue, float _interval)
	{
		bool isHeal = false;
		// Called each frame the robot is in a camp; it heals only while idle and hurt, once every
		// _interval seconds, e.g. every second with 1.0. It returns OnHeal's value on a healing
		// frame and 0 otherwise.
		if(!IsDead()
			&& !m_onRun
			&& !m_onShot
			&& !m_onKnockBack
			&& !m_onTukamare
			&& HP < m_MaxHP
		) {
			if(m_campHealCnt >= _interval) {
				_healValue = OnHeal(_healValue);
				m_campHealCnt = 0.0f;
				isHeal = true;
			} else {
				m_campHealCnt += Time.deltaTime;
			}
			m_onCampHeal = true;
		}
		// Set even when no healing is allowed, so LateUpdate still reports the robot as inside the
		// area.
		m_onCampHealAreaTrigger = true;

		return isHeal ? _healValue : 0;
	}

	public virtual void OnRoboSkillStart()
	{
		m_onSkill = true;
	}

	public virtual void OnRoboSkillTrigger()
	{
		// Using the skill empties the charge, so UpdateParamater starts counting up again from
		// zero.
		m_skillChargeCnt = 0.0f;
		if(m_skillChargeEffect) {
			BattleEffects.Destroy(m_skillChargeEffect);
		}
	}

	public virtual void OnRoboSkillEnd(bool isCancel)
	{
		RoboModel.Animator.SetBool("Skill", false);
		// Any attack motion in progress is dropped when the skill ends.
		m_oneLoopAttackStep = OneLoopAttackStep.Idle;
		m_onSkill = false;
	}
		
	//ポーズ関連
	public override void OnPause(PauseType _type)
	{
		// The gatling loop stops at once, and a saved destination lets the robot resume its path
		// after the pause.
		base.OnPause(_type);

		if(m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0.0f);
			m_gatlingSE = null;
		}

		if(!Pauser.IgnorePause) {
			if(NavMeshAgent.hasPath ||
				(m_onRun && !NavMeshAgent.enabled))
			{
				m_resumeDestination.Enqueue(NavMeshAgent.destination);
			}
		}

		// A skill pause refreshes the range test at once instead of waiting for the next interval.
		if((_type == PauseType.Skill) && m_roboSkillRangeChecker && EnableRoboSkill()) {
			m_existTargetOnSkillRange = m_roboSkillRangeChecker.GetTargetOnRange() != null;
		}
	}

	public override void OnResume(PauseType _type)
	{
		base.OnResume(_type);
	}

	protected override void OnStopMoveOnSkill()
	{
		base.OnStopMoveOnSkill();

		if(m_gatlingSE != null) {
			SoundPlayer.StopLoopSE(m_gatlingSE, 0.0f);
			m_gatlingSE = null;
		}
	}

	public override void OnRevival()
	{
		base.OnRevival();

		// The charge is set 0.01 s short in a queued action, so counting up completes it and plays
		// the trigger effect as at start.
		BattleEffects.Play("Appearance", gameObject.transform.position, Quaternion.identity);
		Action func = () => {
			m_skillChargeCnt = m_skillChargeTime - 0.01f;
		};
		m_funcOnUpdateQueue.Enqueue(func);
	}

	public void OnChargeSkillTime(float _value)
	{
		// Charge gained here is capped at full and ignored during death carnival.
		if(!OnDeathCarnival) {
			m_skillChargeCnt += _value;
			m_skillChargeCnt = Mathf.Min(m_skillChargeCnt, m_skillChargeTime);
		}
	}

	public override void OnTukamare(Transform _attachTrans)
	{
		base.OnTukamare(_attachTrans);

		// Clearing both flags stops running and shooting for the duration of the grab.
		m_onRun = false;
		m_onShot = false;
		if(RoboModel.BlobShadow) {
			RoboModel.BlobShadow.SetActive(false);
		}
	}

	public override void OnTukamareRelease()
	{
		base.OnTukamareRelease();

		if(RoboModel.BlobShadow) {
			RoboModel.BlobShadow.SetActive(true);
		}
		// Resetting the previous position stops LateUpdate from pulling the robot back to where it
		// was before the grab.
		m_prevPos = gameObject.transform.position;
	}

	public void ForceSkillChargeZero()
	{
		m_skillChargeCnt = 0.0f;
	}

	public void ForceSkillChargeMax()
	{
		m_skillChargeCnt = m_skillChargeTime;
	}

	public void ForceSkillChargeRate(float rate)
	{
		// The rate is clamped, e.g. 1.5 fills the charge and -0.2 empties it.
		rate = Mathf.Clamp01(rate);
		m_skillChargeCnt = m_skillChargeTime * rate;
	}

	//ロボフォーム時の演出用のワープ
	public virtual void Warp(Vector3 pos)
	{
		// The previous position is updated with the warp, so LateUpdate does not snap the robot
		// back to its old spot.
		if(NavMeshAgent && NavMeshAgent.enabled) {
			NavMeshAgent.ResetPath();
			bool result = NavMeshAgent.Warp(pos);
			m_prevPos = pos;
		}
	}
}
