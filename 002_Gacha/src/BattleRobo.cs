/*
 * Holds the battle state of one robot on top of BattleChara: kind and attack type, move speed with
 * skill, leader-skill and pinch modifiers, timed skill buffs with their effect objects, lock-on
 * targeting, NavMesh movement helpers, knockback, being held by a BindTarget, and queued explosion
 * effects. UpdateParamater and UpdateEffect are protected helpers that count timers down by
 * Time.deltaTime, and UpdateEnd drains actions queued during the frame, such as the movement stop
 * from StopMoveOnSkill. Target searches funnel from GetCharaOnRange and the protected CheckRockon
 * overloads into one private CheckRockon, which filters candidates through CheckShotDist,
 * CheckShotAngle, CheckShotState and CheckShotWall and keeps the nearest. Assigning m_shotTarget
 * notifies the chosen robot through OnEnemyRock. The robot stays idle (m_isStop) from Start until
 * OnBattleStartDirect or OnContinueDirect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//------------------------------------------------------------------------------
//	BattleRobo
//	1人のロボの状態.
//------------------------------------------------------------------------------
public class BattleRobo : BattleChara
{
	//	定義
	public enum CharaKind{
		Player = 0,		//	味方ロボ
		Enemy,			//	敵ロボ
		Npc,			//	キャンプ
		RaidBoss,		//	レイドノルマ
		PVPPlayer,		//	角またはロボ(味方)
		PVPEnemy,		//	角またはロボ(敵)
		/// <summary>
		/// blank means no kind; m_kind starts as blank until a subclass assigns it.
		/// </summary>
		blank
	}
	//	攻撃タイプ
	public enum RoboAttackType{
		Kinsetu = 0,
		Jyuugeki,
		Syahou,
		blank
	}
	/// <summary>
	/// Counts the real attack types (3), because blank follows Kinsetu, Jyuugeki and Syahou; a type
	/// added before blank raises it.
	/// </summary>
	public static int	AttackTypeMax	= (int)RoboAttackType.blank;


	//-----------------------------------
	//キャラクター情報
	//-----------------------------------
	//プレイヤー
	public BattleRoboOption	RoboOption;
	/// <summary>
	/// These proxies read RoboOption on every access, so RoboOption must be assigned before Start,
	/// which reads CockPit and NavMeshAgent.
	/// </summary>
	public BattleCockpit	CockPit{ get{ return RoboOption.CockPit; } }
	public GameObject		CharaSet{ get{ return RoboOption.CharaSet; } }
	public MiniMapIcon		MapIcon{ get{ return RoboOption.MapIcon; } }
	public NavMeshAgent		NavMeshAgent{ get{ return RoboOption.NavMeshAgent; } }

	//-----------------------------------
	//バトルフラグ
	//-----------------------------------
	//状態
	public CharaKind	Kind{ get{ return m_kind; } }
	protected CharaKind			m_kind			= CharaKind.blank;

	//攻撃タイプ
	[System.NonSerialized]
	public RoboAttackType		AttackType;
	[System.NonSerialized]
	public int					AttackValue;
	[System.NonSerialized]
	public int					DefenceValue;
	[System.NonSerialized]
	public float				MoveSpeed;
	/// <summary>
	/// Additive modifiers are applied first, then the dash multiplier, then the scale to agent
	/// speed, with a floor of 1. Example: MoveSpeed 100, AddSpeedOnRoboSkill 20,
	/// DownSpeedOnRoboSkill 10, no leader or pinch bonus, dash 1.0 gives 110 / 30 * 0.6 = 2.2;
	/// MoveSpeed 30 alone gives 0.6, which is raised to 1.
	/// </summary>
	public float				MoveSpeedTotal{ get {
			float speed = MoveSpeed;
			speed += AddSpeedOnRoboSkill;
			speed += AddSpeedOnLeaderSkill;
			speed	-= DownSpeedOnRoboSkill;
			speed	+= AddSpeedOnPinch;
			speed	*= m_dashValue;
			speed	/= 30;
			speed	*= 0.6f;
			return Mathf.Max(1,speed);
		} }
	/// <summary>
	/// Returns the same value as MoveSpeedTotal.
	/// </summary>
	public float				RunSpeed		{ get{
			return MoveSpeedTotal;
		} }

	//	ターゲット
	[System.NonSerialized]
	public float				ShotRange;
	[System.NonSerialized]
	public float				ShotMinRange;
	[System.NonSerialized]
	public float				ShotAngle;
	[System.NonSerialized]
	public float				SearchAngle;
	/// <summary>
	/// Set while the robot is held by OnTukamare; CheckShotState rejects any BattleRobo with this
	/// flag.
	/// </summary>
	public bool					IsDisableRockon		{ get; protected set; }

	/// <summary>
	/// Each robo-skill buff is a value, a timer and an effect object. UpdateParamater restores the
	/// neutral value once the timer runs out or the robot dies or leaves. The damage value is a
	/// multiplier, so its neutral value is 1.0; the other values are reset to 0.
	/// </summary>
	[System.NonSerialized]public float	AddDamageOnRoboSkill	= 1.0f;
	[System.NonSerialized]public float	AddDamageTimerOnRoboSkill;
	[System.NonSerialized]public GameObject AddDamageEffect;
	[System.NonSerialized]public float	AddDefenceOnRoboSkill;
	[System.NonSerialized]public float	AddDefenceTimerOnRoboSkill;
	[System.NonSerialized]public GameObject AddDefenceEffect;
	/// <summary>
	/// blank means no attack type is ignored; it is cleared together with the defence buff.
	/// </summary>
	[System.NonSerialized]public RoboAttackType NoDamageTypeOnRoboSkill	= RoboAttackType.blank;
	[System.NonSerialized]public float	AddSpeedOnRoboSkill;
	[System.NonSerialized]public float	AddSpeedTimerOnRoboSkill;
	[System.NonSerialized]public GameObject AddSpeedEffect;
	[System.NonSerialized]public float	DownSpeedOnRoboSkill;
	[System.NonSerialized]public float	DownSpeedTimerOnRoboSkill;
	[System.NonSerialized]public GameObject DownSpeedEffect;
	/// <summary>
	/// Written only by the action queued in StopMoveOnSkill and cleared by ResumeMoveOnSkill.
	/// </summary>
	protected bool				m_stopMoveOnSkill;
	protected float				m_stopMoveTimerOnSkill;
	protected GameObject		m_stopMoveEffect;

	//	デスキャーニバル発動
	protected bool				m_onDeathCarnival;
	/// <summary>
	/// Set by SetDeathCarnival; no method in this class turns m_onDeathCarnival off again.
	/// </summary>
	protected float				m_deathCarnivalValue;
	public float				DeathCarnivalValue	{ get{ return m_deathCarnivalValue; } }
	protected int				m_deathCarnivalSpiritNum;
	public int					DeathCarnivalSpiritNum	{ get{ return m_deathCarnivalSpiritNum; } }
	/// <summary>
	/// UpdateEffect destroys this effect once the robot is dead or leaving.
	/// </summary>
	[System.NonSerialized]public GameObject	DeathCarnivalEffect;
	public bool					OnDeathCarnival		{ get { return m_onDeathCarnival; } }

	//リーダースキルによる補正
	[System.NonSerialized]public float	AddDamageOnLeaderSkill;
	[System.NonSerialized]public float	DownDamageOnLeaderSkill;
	[System.NonSerialized]public float	DownDamageKinsetuOnLeaderSkill;
	[System.NonSerialized]public float	DownDamageJyuugekiOnLeaderSkill;
	[System.NonSerialized]public float	DownDamageSyahouOnLeaderSkill;
	[System.NonSerialized]public float	AddSpeedOnLeaderSkill;
	/// <summary>
	/// Every RegeneHpTimeOnLeaderSkill seconds the robot heals MAXHP * RegeneHpValueOnLeaderSkill,
	/// rounded; for example MAXHP 5000 and value 0.02 heal 100.
	/// </summary>
	[System.NonSerialized]public float	RegeneHpValueOnLeaderSkill;
	[System.NonSerialized]public float	RegeneHpTimeOnLeaderSkill;
	/// <summary>
	/// These fields remember the amounts applied by AddStatusOnStartTime, so ResetStatusOnStartTime
	/// can take the same amounts back after m_addStatusTimeOnStartTime seconds.
	/// </summary>
	private float					m_addAttackOnStartTime;
	private float					m_addHpOnStartTime;
	private float					m_addSpeedOnStartTime;
	private float					m_addStatusTimeOnStartTime;
	private float					m_addStatusCntOnStartTime;

	/// <summary>
	/// Applies the bonuses at once and stores them for the later reset. The HP amount is truncated
	/// to int, so 150.9 adds 150.
	/// </summary>
	public void AddStatusOnStartTime(float _time, float _addAttack, float _addHp, float _addSpeed){
		m_addStatusTimeOnStartTime = _time;
		m_addAttackOnStartTime = _addAttack;
		m_addHpOnStartTime = _addHp;
		m_addSpeedOnStartTime = _addSpeed;
		AddDamageOnLeaderSkill += _addAttack;
		HP += (int)_addHp;
		AddSpeedOnLeaderSkill += _addSpeed;
	}
	/// <summary>
	/// Subtracts the stored attack and speed amounts, lowers m_MaxHP by the stored HP amount, then
	/// clamps HP so it never exceeds the new maximum.
	/// </summary>
	private void ResetStatusOnStartTime(){
		AddDamageOnLeaderSkill	-= m_addAttackOnStartTime;
		m_MaxHP					-= (int)m_addHpOnStartTime;
		HP						= Mathf.Min(HP, m_MaxHP);
		AddSpeedOnLeaderSkill	-= m_addSpeedOnStartTime;
	}

	private float				m_addDamageOnPinch;		//ピンチ状態になると発動
	public float				AddDamageOnPinch	{
		// The bonus counts only below 20% of MAXHP; with MAXHP 1000, HP 199 gets it and HP 200
		// does not.
		get{ if(HP < (MAXHP * 0.2f) ) return m_addDamageOnPinch; return 0; }
		set{ m_addDamageOnPinch = value; }
	}
	private float				m_addSpeedOnPinch;
	public float				AddSpeedOnPinch		{
		get{ if(HP < (MAXHP * 0.2f) ) return m_addSpeedOnPinch; return 0; }
		set{ m_addSpeedOnPinch = value; }
	}
	/// <summary>
	/// Accumulates time toward the next regeneration tick and is reset to 0 after each heal.
	/// </summary>
	private float				m_regeneHpCntOnLeaderSkill;

	//経路移動
	protected enum TraceRelayStep{	// 中継点への到達状態
		/// <summary>
		/// None means no relay route is active. OnCampPush reroutes only in this state and sets
		/// StartRelay after it queues relay points.
		/// </summary>
		None,
		StartRelay,
		TraceRelay
	}
	protected TraceRelayStep	m_traceRelayStep;				// 中継点への移動状態

	//攻撃対象
	protected Queue<Vector3>	m_relayPointsQueue	= new Queue<Vector3>();	//障害物に当たった時の中継点リスト
	protected GameObject		_m_shotTarget;
	/// <summary>
	/// Every non-null assignment calls OnEnemyRock on the target's BattleRobo, even when the same
	/// object is assigned again; assigning null clears the target without any notice.
	/// </summary>
	protected GameObject		m_shotTarget{
		get{ return _m_shotTarget; }
		set{
			if(value != null){
				BattleRobo r = value.GetComponent<BattleRobo>();
				if(r){
					r.OnEnemyRock(this);
				}
			}
			_m_shotTarget = value;
		}
	}
	/// <summary>
	/// When set, it replaces the nearest-target result of a non-check CheckRockon until it drops
	/// out of the lock-on list or is cleared by knockback, by SetForceShotTarget(null) or by
	/// another robot being held.
	/// </summary>
	protected GameObject		m_forceShotTarget;				//ターゲット強制指定中

	protected bool				m_onRun;
	protected bool				m_onShot;
	protected Animator			m_animator;
	protected float				m_navGoalRadius;
	protected float				m_runAnmScale;
	protected float				m_runAnmVal;
	protected float				m_prevRunAnmVal;
	/// <summary>
	/// LateUpdate dequeues one entry per frame once no path is pending. IsNavMeshAgentArrived
	/// reports false while entries remain.
	/// </summary>
	protected Queue<Vector3>	m_resumeDestination		= new Queue<Vector3>();
	/// <summary>
	/// Set by LateUpdate when the agent's path is partial; no code in this class sets it back to
	/// false.
	/// </summary>
	protected bool				m_isNavMeshPathPartial;
	/// <summary>
	/// Refilled by UpdateRockEnableList and by non-check calls to the protected CheckRockon.
	/// </summary>
	protected List<GameObject>	m_rockEnableList		= new List<GameObject>();
	/// <summary>
	/// Actions run in first-in, first-out order in UpdateEnd.
	/// </summary>
	protected Queue<System.Action> m_funcOnUpdateQueue	= new Queue<System.Action>();
	protected bool				m_onLandAnim;
	protected float				m_onLandValue;
	protected Vector3			m_prevPos;
	protected bool				m_isAppearance;
	protected bool				m_isLeave;
	/// <summary>
	/// Throttles full target searches to one every 0.3 seconds for non-check calls.
	/// </summary>
	protected float				m_shotCheckInterval;
	/// <summary>
	/// Multiplier used in MoveSpeedTotal; 1.0 leaves the speed unchanged.
	/// </summary>
	protected float				m_dashValue	= 1.0f;

	//ノックバック
	protected bool				m_onKnockBack;
	protected Vector3			m_knockBackVec;
	protected Vector3			m_knockBackDst;
	protected float				m_knockBackVel;
	/// <summary>
	/// CheckRockon skips these objects unless one of them is already the current target.
	/// </summary>
	protected List<GameObject>	m_targetBlackList		= new List<GameObject>();

	//カメラ移動
	protected Dictionary<Transform, StoreTransform>	m_storeTransDict		= new Dictionary<Transform, StoreTransform>();

	//吊られ
	protected bool				m_onTukamare;
	/// <summary>
	/// Created on the first hold and reused by later ones; OnTukamareRelease destroys it.
	/// </summary>
	protected BindTarget		m_tukamareBind;
	/// <summary>
	/// Position and rotation from the moment of the hold, restored on release.
	/// </summary>
	protected Vector3			m_tukamarePos;
	protected Quaternion		m_tukamareRot;

	//爆発
	protected bool				m_dustTrigger;
	/// <summary>
	/// Filled by AddBomb and drained one entry at a time by UpdateEffect.
	/// </summary>
	protected Queue<BombInfo>	m_bombQueue				= new Queue<BombInfo>();
	protected float				m_bombCnt;
	/// <summary>
	/// pos is an offset from CenterTrans, not a world position; isDeadBomb selects the effect and
	/// its size factor.
	/// </summary>
	public class BombInfo{
		public Vector3	pos;
		public float	scale;
		public float	shakeStr;
		public float	shakeTime;
		public bool		isDeadBomb;
		public BombInfo( Vector3 _pos, float _scale, float _shakeStr, float _shakeTime, bool _isDeadBomb ){
			pos		= _pos;
			scale	= _scale;
			shakeStr= _shakeStr;
			shakeTime = _shakeTime;
			isDeadBomb = _isDeadBomb;
		}
	}

	// SE
	protected static Dictionary<Sound.SE,GameObject> s_seDict = new Dictionary<Sound.SE, GameObject>();


	//--------------------------
	//	初期化.
	//--------------------------
	protected override void Start()
	{
		// base.Start runs first, so BattleManager is expected to be available when the cockpit is
		// given its cameras.
		base.Start();

		if( CockPit ){
			CockPit.BattleCamera = this.BattleManager.BattleCamera;
			CockPit.Camera2D	= this.BattleManager.Camera2D;
			CockPit.gameObject.SetActive(true);
		}

		// OnCampPush moves the robot back to m_prevPos when knockback pushes it inside a camp.
		m_prevPos	= gameObject.transform.position;
		NavMeshAgent.enabled = true;
		// Keeps the robot idle until OnBattleStartDirect or OnContinueDirect clears the flag.
		m_isStop	= true;
	}

	//--------------------------
	//	更新.
	//--------------------------
	protected override void Update()
	{
		base.Update();
	}

	protected override void LateUpdate()
	{
		// Runs after base.LateUpdate. A queued destination is dequeued even when the agent already
		// has a path, and in that case it is dropped without being applied.
		base.LateUpdate();
		// NavmeshPathの再設定
		if( m_resumeDestination.Count > 0 && NavMeshAgent && NavMeshAgent.enabled && !NavMeshAgent.pathPending ){
			Vector3 dest = m_resumeDestination.Dequeue();
			if( !NavMeshAgent.hasPath ){
				NavMeshAgent.SetDestination( dest );
			}
		}

		// 一部分が制限を超えていればPartialのフラグをONにしておく
		if( !m_isNavMeshPathPartial && NavMeshAgent && NavMeshAgent.path != null ){
			// Waits until pathPending is false, so the status checked is that of a finished path
			// calculation.
			if( !NavMeshAgent.pathPending && NavMeshAgent.path.status == NavMeshPathStatus.PathPartial ){
				m_isNavMeshPathPartial = true;
			}
		}
	}

	//--------------------------
	//	エフェクト監視
	//--------------------------
	protected virtual void UpdateEffect()
	{
		if(DeathCarnivalEffect){
			if(IsDead() || m_isLeave){
				Spawner.Destroy(DeathCarnivalEffect);
				DeathCarnivalEffect = null;
			}
		}

		//爆発
		if( m_bombQueue.Count > 0 ){
			// The threshold is drawn again every frame between 0.16 and 0.28 seconds, so bombs go
			// off at uneven intervals. The entry dequeued when one or zero remain counts as the
			// final blast.
			if(m_bombCnt >= 0.22f + Random.Range(-0.06f, 0.06f)){
				bool isEnd = m_bombQueue.Count <= 1;
				BombInfo bombInfo = m_bombQueue.Dequeue();

				Vector3 pos = CenterTrans.position + bombInfo.pos;
				GameObject obj = BattleEffects.Play( (bombInfo.isDeadBomb) ? "DownBomb" : "bom2_skill", pos, Quaternion.identity );
				SoundPlayer.PlaySE( Sound.SE.SE025_BTL_BURST3 );

				// Entries that are not death bombs are drawn three times larger.
				obj.transform.localScale = Vector3.one * bombInfo.scale * ( (!bombInfo.isDeadBomb) ? 3.0f : 1.0f );

				// The final blast gets slow level 2 and 1.5 times the shake time and 1.2 times the
				// shake strength. Earlier shakes are capped at 0.132 s; with shakeTime 0.5 and
				// strength 1, a middle blast shakes 0.132 s at 1, the final one 0.75 s at 1.2.
				this.BattleManager.BattleFieldEffect.AddSlow( (isEnd) ? 2 : 1 );
				float time = bombInfo.shakeTime * (isEnd ? 1.5f : 1.0f);
				if(!isEnd){
					time = Mathf.Min(time, 0.22f * 0.6f);
				}
				float str = bombInfo.shakeStr * (isEnd ? 1.2f : 1.0f);
				this.BattleManager.BattleCamera.Shake(str, time);

				m_bombCnt = 0.0f;
			}
			else{
				m_bombCnt += Time.deltaTime;
			}
		}
	}

	//--------------------------
	//	パラメータ更新.
	//--------------------------
	protected virtual void UpdateParamater()
	{
		// A timer counts only while positive, so 0 means inactive. Death or leaving ends a buff
		// early only while its timer is still running.
		if(AddDamageTimerOnRoboSkill > 0){
			AddDamageTimerOnRoboSkill -= Time.deltaTime;
			if(AddDamageTimerOnRoboSkill <= 0 || IsDead() || m_isLeave){
				AddDamageOnRoboSkill = 1.0f;
				AddDamageTimerOnRoboSkill = 0;
				if(AddDamageEffect){
					Spawner.Destroy(AddDamageEffect);
					AddDamageEffect = null;
				}
			}
		}
		if(AddDefenceTimerOnRoboSkill > 0){
			AddDefenceTimerOnRoboSkill -= Time.deltaTime;
			if(AddDefenceTimerOnRoboSkill <= 0 || IsDead() || m_isLeave){
				AddDefenceOnRoboSkill = 0.0f;
				AddDefenceTimerOnRoboSkill = 0;
				NoDamageTypeOnRoboSkill	= RoboAttackType.blank;
				if(AddDefenceEffect){
					Spawner.Destroy(AddDefenceEffect);
					AddDefenceEffect = null;
				}
			}
		}
		if(AddSpeedTimerOnRoboSkill > 0){
			AddSpeedTimerOnRoboSkill -= Time.deltaTime;
			if(AddSpeedTimerOnRoboSkill <= 0 || IsDead() || m_isLeave){
				AddSpeedOnRoboSkill = 0.0f;
				AddSpeedTimerOnRoboSkill = 0;
				if(AddSpeedEffect){
					Spawner.Destroy(AddSpeedEffect);
					AddSpeedEffect = null;
				}
			}
		}
		if(DownSpeedTimerOnRoboSkill > 0){
			DownSpeedTimerOnRoboSkill -= Time.deltaTime;
			if(DownSpeedTimerOnRoboSkill <= 0 || IsDead() || m_isLeave){
				DownSpeedOnRoboSkill = 0.0f;
				DownSpeedTimerOnRoboSkill = 0;
				if(DownSpeedEffect){
					Spawner.Destroy(DownSpeedEffect);
					DownSpeedEffect = null;
				}
			}
		}
		// The movement stop ends after its timer or on death or leaving, which enables the
		// NavMeshAgent and Animator again.
		if(m_stopMoveOnSkill && m_stopMoveTimerOnSkill > 0){
			m_stopMoveTimerOnSkill -= Time.deltaTime;
			if(m_stopMoveTimerOnSkill <= 0 || IsDead() || m_isLeave){
				ResumeMoveOnSkill();
			}
		}

		// The counter stops once it reaches the duration, so ResetStatusOnStartTime runs only once
		// per duration.
		if(m_addStatusTimeOnStartTime > 0 && m_addStatusCntOnStartTime < m_addStatusTimeOnStartTime){
			m_addStatusCntOnStartTime += Time.deltaTime;
			if(m_addStatusCntOnStartTime >= m_addStatusTimeOnStartTime){
				ResetStatusOnStartTime();
			}
		}

		if(RegeneHpTimeOnLeaderSkill > 0 && m_regeneHpCntOnLeaderSkill < RegeneHpTimeOnLeaderSkill){
			m_regeneHpCntOnLeaderSkill += Time.deltaTime;
			if(m_regeneHpCntOnLeaderSkill >= RegeneHpTimeOnLeaderSkill){
				// Heals a share of MAXHP, not of current HP, and the counter restarts from 0 after
				// every tick.
				int _healValue = Mathf.RoundToInt( MAXHP * RegeneHpValueOnLeaderSkill );
				OnHeal(_healValue);
				m_regeneHpCntOnLeaderSkill = 0.0f;
			}
		}
	}


	protected void UpdateEnd(){
		// Actions queued while the queue is being drained also run in this same loop.
		while(m_funcOnUpdateQueue.Count > 0){
			System.Action action = m_funcOnUpdateQueue.Dequeue();
			action();
		}
	}

	//--------------------------
	//	カメラ移動
	//--------------------------
	public void UpdateStoreTransform(){
		// Skips destroyed transforms but leaves them in the dictionary.
		foreach(Transform storeTrans in m_storeTransDict.Keys){
			if(storeTrans){
				m_storeTransDict[storeTrans].Store(storeTrans);
			}
		}
	}

	//--------------------------
	//配置時使用、モデルのフラグのみ制御
	//--------------------------
	public void SetCharaSetActive(bool _isActive){
		// Toggles only the model. CheckShotState rejects a BattleNormalRobo whose CharaSet is
		// inactive.
		CharaSet.SetActive(_isActive);
	}
	public bool IsCharaSetActive(){
		return CharaSet.activeSelf;
	}

	//--------------------------
	//	ゲッター
	//--------------------------
	public bool IsDuringAttack(){
		// Reports m_onShot, the shooting flag.
		return m_onShot;
	}
	public bool IsAppearance(){
		return m_isAppearance;
	}
	public bool IsLeave(){
		return m_isLeave;
	}
	public GameObject GetShotTarget(){
		return m_shotTarget;
	}

	//--------------------------
	//	ターゲットをロックオン
	//--------------------------
	public void SetForceShotTarget(GameObject _shotTarget){
		// Passing null clears only the forced target and keeps the current m_shotTarget. A
		// non-null target is also assigned to m_shotTarget, which fires OnEnemyRock.
		m_forceShotTarget = _shotTarget;
		if(_shotTarget){
			m_shotTarget = _shotTarget;
		}
	}

	//--------------------------
	//	スキルの移動停止タイマーを設定.
	//--------------------------
	public void StopMoveOnSkill( float _stopTime, GameObject _effect ){
		// The stop is deferred into m_funcOnUpdateQueue and takes effect when UpdateEnd drains the
		// queue. The timer is kept at least 0.001, so a stop time of 0 still lasts until
		// UpdateParamater counts it down. A new stop destroys the previous stop effect.
		System.Action action = ()=>{
			m_stopMoveOnSkill = true;
			m_stopMoveTimerOnSkill = Mathf.Max(_stopTime, 0.001f);
			if(m_stopMoveEffect){
				Spawner.Destroy(m_stopMoveEffect);
			}
			m_stopMoveEffect = _effect;

			if(NavMeshAgent){
				// Disabling both the agent and the animator freezes movement and pose until
				// ResumeMoveOnSkill.
				NavMeshAgent.enabled = false;
			}
			if(m_animator){
				m_animator.enabled = false;
			}
			OnStopMoveOnSkill();
		};
		m_funcOnUpdateQueue.Enqueue(action);
	}
	private void ResumeMoveOnSkill(){
		m_stopMoveOnSkill = false;
		m_stopMoveTimerOnSkill = 0;
		if(m_stopMoveEffect){
			Spawner.Destroy(m_stopMoveEffect);
			m_stopMoveEffect = null;
		}
		if(NavMeshAgent){
			NavMeshAgent.enabled = true;
		}
		if(m_animator){
			m_animator.enabled = true;
		}
	}

	//--------------------------
	//	デスキャーニバル発動
	//--------------------------
	public void SetDeathCarnival( float _value, int _dethNum ){
		// Only sets the state; the value and spirit count are read through the public getters.
		m_onDeathCarnival			= true;
		m_deathCarnivalValue		= _value;
		m_deathCarnivalSpiritNum	= _dethNum;
	}


	public bool isOnRun(){
		return m_onRun;
	}


	//--------------------------
	//	敵リストからロックオン対象を抽出
	//--------------------------
	public GameObject GetCharaOnRange( List<GameObject> _charaList, ref List<GameObject> _rockEnableList, float _range, bool _isIgnoreWall=false, bool _isIgnoreDist=false, bool _isIgnoreAngle=false, bool _isIgnoreCurTarget=false ){
		// Passes _isCheckOnly true, so the search skips the 0.3 s throttle, ignores the forced
		// target, and fills the caller's list.
		return CheckRockon( m_shotTarget, _charaList, ref _rockEnableList, _range, _isIgnoreWall, _isIgnoreDist, _isIgnoreAngle, _isIgnoreCurTarget, true );
	}
	public GameObject GetCharaOnRange( List<GameObject> _charaList, float _range, bool _isIgnoreWall=false, bool _isIgnoreDist=false, bool _isIgnoreAngle=false, bool _isIgnoreCurTarget=false ){
		// Exists only to satisfy the ref parameter; it is discarded after the call.
		List<GameObject> rockEnableList = new List<GameObject>();	//dummy
		return CheckRockon( m_shotTarget, _charaList, ref rockEnableList, _range, _isIgnoreWall, _isIgnoreDist, _isIgnoreAngle, _isIgnoreCurTarget, true );
	}
	protected GameObject CheckRockon( GameObject _curTarget, List<GameObject> _enemyList, float _range, bool _isIgnoreWall=false, bool _isIgnoreDist=false, bool _isIgnoreAngle=false, bool _isIgnoreCurTarget=false, bool _isCheckOnly=false ){
		// A check-only call passes a null list. No list is then filled and the keep-current-target
		// step is skipped, so the nearest candidate wins.
		List<GameObject> rockEnableList = (_isCheckOnly) ? null : m_rockEnableList;
		return CheckRockon( _curTarget, _enemyList, ref rockEnableList, _range, _isIgnoreWall, _isIgnoreDist, _isIgnoreAngle, _isIgnoreCurTarget, _isCheckOnly );
	}
	protected void UpdateRockEnableList( GameObject _curTarget, List<GameObject> _enemyList, float _range ){
		// A check-only refresh of m_rockEnableList; the returned target is discarded.
		CheckRockon( _curTarget, _enemyList, ref m_rockEnableList, _range, false, false, false, false, true );
	}
	private GameObject CheckRockon( GameObject _curTarget, List<GameObject> _enemyList, ref List<GameObject> _rockEnableList, float _range, bool _isIgnoreWall=false, bool _isIgnoreDist=false, bool _isIgnoreAngle=false, bool _isIgnoreCurTarget=false, bool _isCheckOnly=false ){
		// Shared search behind every lock-on call; it returns the forced target, the kept current
		// target or the nearest valid enemy, or null if none passes.
		GameObject closestEnemy = null;
		float closestDistance = float.MaxValue;

		//チェック用以外に飛ばす
		if(!_isCheckOnly){
			// Between full searches a non-check call returns _curTarget unchanged without testing
			// it; at 60 frames per second a full search runs about every 18 frames.
			if(m_shotCheckInterval > 0){
				m_shotCheckInterval -= Time.deltaTime;
				return _curTarget;
			}
			else{
				m_shotCheckInterval = 0.3f;
			}
		}

		//ロックオン可能リスト初期化
		if(_rockEnableList != null){
			// When the member list is passed by ref, this clears m_rockEnableList itself.
			_rockEnableList.Clear();
		}

		//敵リストの全キャラからチェック
		foreach(GameObject enemy in _enemyList){
			// The current target is exempt from the blacklist and angle tests but still has to
			// pass the distance, state and wall tests.
			bool isActiveTarget = (enemy == _curTarget);	//すでにターゲット済みか

			//除外リストのチェック
			if(m_targetBlackList.Contains(enemy) && !isActiveTarget){
				continue;
			}

			//射程チェック
			if(!CheckShotDist(enemy, _range) && !_isIgnoreDist){
				continue;
			}

			//照準角度チェック
			if(!CheckShotAngle(enemy, SearchAngle) && !isActiveTarget && !_isIgnoreAngle){
				continue;
			}

			//キャラの状態チェック
			if(!CheckShotState(enemy, false) ){
				// Passes false for _isShotCheck, so robots still in their appearance animation can
				// be lock-on candidates.
				continue;
			}

			//障害物チェック
			if(!_isIgnoreWall){
				if(!CheckShotWall(enemy) ){
					continue;
				}
			}

			//------------------
			//クリアしたキャラはロックオン可能
			//------------------
			if(_rockEnableList != null){
				_rockEnableList.Add(enemy);
			}

			//------------------
			//距離順で最短距離のキャラが照準対象
			//------------------
			Vector3 distVec = enemy.transform.position - gameObject.transform.position;
			float distance = distVec.sqrMagnitude;
			if(closestEnemy && distance > closestDistance ) {	//※magnitudeだと重いので
				continue;
			}
			closestEnemy = enemy;
			closestDistance = distance;
		}

		//----------------------------
		//ロックオン済みかつ照準可能なら今のターゲットから替えない
		//----------------------------
		if( _rockEnableList != null && _rockEnableList.Contains(_curTarget) && !_isIgnoreCurTarget ){
			// Keeps the current target while it stays lockable, even if a closer enemy appears,
			// unless _isIgnoreCurTarget is set.
			closestEnemy = _curTarget;
		}

		//自動ロックオン解除
		if(!_isCheckOnly && m_forceShotTarget && _rockEnableList != null && !_rockEnableList.Contains(m_forceShotTarget)){
			// The forced target is released once it fails the lock-on tests.
			m_forceShotTarget = null;
		}

		// Check-only calls never return the forced target.
		return (!_isCheckOnly && m_forceShotTarget != null) ? m_forceShotTarget : closestEnemy;
	}
	//射程と射角の判定
	protected bool CheckShot( GameObject _target ){
		//射程判定
		if(!CheckShotDist(_target, ShotRange) ){
			return false;
		}

		//最小射程判定
		if(CheckShotDist(_target, ShotMinRange) ){
			// Reached when the target lies within ShotMinRange, which makes it too close. With
			// ShotRange 20 and ShotMinRange 5, a target at 3 fails and one at 10 passes.
			return false;
		}

		//射角判定
		if(!CheckShotAngle(_target, ShotAngle) ){
			return false;
		}

		//キャラの状態判定
		if(!CheckShotState(_target, true) ){
			return false;
		}

		//障害物判定
		if(!CheckShotWall(_target) ){
			return false;
		}

		return true;
	}
	//敵との射程距離判定
	protected bool CheckShotDist( GameObject _target, float _range ){
		// Uses the full 3D distance, so height differences count.
		Vector3 distVec = _target.transform.position - gameObject.transform.position;
		float distance = distVec.sqrMagnitude;	//平方根が重いので比較だけの部分はsqrMagnitude
		BattleCamp camp = _target.GetComponent<BattleCamp>();
		if(camp){
			// Large targets widen the range by their size; range 10 against a camp with ColWidth 6
			// becomes 13, compared with the squared distance against 169.
			_range += camp.ColWidth/2.0f;
		}
		//	ロボットレイド
		BattleRaidRobo bReid = _target.GetComponent<BattleRaidRobo>();
		if(bReid){
			_range += bReid.RoboModel.Radius;
		}
		if(distance > _range*_range) {
			return false;
		}
		return true;
	}
	//射角の判定
	protected bool CheckShotAngle( GameObject _target, float _angle ){
		Vector3 distVec = _target.transform.position - gameObject.transform.position;
		// Vector3.Angle is unsigned (0 to 180), so _angle is a half-cone; SearchAngle 45 accepts
		// targets within 45 degrees on either side of forward, tilt included.
		float targetAngle = Vector3.Angle(gameObject.transform.forward, distVec);
		if(targetAngle > _angle ){
			return false;
		}
		return true;
	}
	//ターゲットの生存判定
	protected bool CheckShotState( GameObject _target, bool _isShotCheck ){
		// A target without BattleChara passes every state test because bc is null.
		BattleChara bc = _target.GetComponent<BattleChara>();

		//生存判定
		if(bc && bc.IsDead()){
			return false;
		}

		//他味方キャラの出現演出中
		if(_isShotCheck && bc && bc is BattleNormalRobo && (bc as BattleNormalRobo).IsAppearance()){
			return false;
		}
		//床から出現前
		if(bc && bc is BattleNormalRobo && (bc as BattleNormalRobo).IsLeave()){
			return false;
		}
		//CharaSetのついた間接ノードを非表示
		if(bc && bc is BattleNormalRobo && !(bc as BattleNormalRobo).IsCharaSetActive()){
			return false;
		}

		//NPCロボの場合、ロックオン不可設定
		if(bc && bc is BattleRobo && (bc as BattleRobo).IsDisableRockon){
			return false;
		}

		return true;
	}
	//射線の遮蔽物チェック
	protected bool CheckShotWall( GameObject _target ){
		//陸砲なら無条件
		if(AttackType == RoboAttackType.Syahou){
			// Syahou attackers skip the wall raycast entirely.
			return true;
		}

		Vector3 distVec = _target.transform.position- gameObject.transform.position;
		float targetDistance = distVec.magnitude;
		// 自分の位置を中心に壁判定用のRayを飛ばす
		Vector3 myPos = gameObject.transform.position;
		// The ray starts 1 unit above the origin but is aimed along the unraised direction to the
		// target, runs exactly the target distance, and hits only the BattleWall layer.
		myPos.y += 1.0f;
		RaycastHit hit;
		int targetMask = 1 << LayerMask.NameToLayer("BattleWall");	// 「BattleWall」レイヤーのコライダだけとのヒット判定を取る。
		Ray checkRay = new Ray(myPos, distVec.normalized);				// 目標までのレイを作製
		if (Physics.Raycast(checkRay, out hit, targetDistance, targetMask)) {	// 壁のみとのヒットチェック
			return false; 
		}
		return true;
	}

	//--------------------------
	//	NavMeshAgentが指定の場所に到着していたらTrue
	//--------------------------
	protected bool IsNavMeshAgentArrived(){
		if(!NavMeshAgent.pathPending)
		{
			// Counts as arrived when the path is computed and either no path exists or the
			// remaining distance is within m_navGoalRadius, but only if no destinations are queued
			// for LateUpdate.
			if (!NavMeshAgent.hasPath || NavMeshAgent.remainingDistance < m_navGoalRadius){
				if(m_resumeDestination.Count <= 0){
					return true;
				}
			}
		}
		return false;
	}

	//--------------------------
	//	NavMeshAgentに目的地がセットされていたらTrue
	//--------------------------
	protected bool IsNavMeshAgentSet(){
		// True only when a path exists and the remaining distance is at least m_navGoalRadius.
		if(NavMeshAgent.hasPath && NavMeshAgent.remainingDistance >= m_navGoalRadius){
			return true;
		}
		return false;
	}

	//--------------------------
	//	不利有利チェック
	//--------------------------
	protected bool IsAdvantage( RoboAttackType _attacker, RoboAttackType _target )
	{
		switch (_attacker)
		{
		// The types beat each other in a cycle: Kinsetu beats Syahou, Syahou beats Jyuugeki,
		// Jyuugeki beats Kinsetu. IsDisadvantage is the reverse, and two equal types give false
		// from both. blank or any other value logs an error.
		case RoboAttackType.Kinsetu:  return (_target == RoboAttackType.Syahou);
		case RoboAttackType.Jyuugeki: return (_target == RoboAttackType.Kinsetu);
		case RoboAttackType.Syahou:   return (_target == RoboAttackType.Jyuugeki);
		}
		Debug.LogError("invalid type : "+_attacker.ToString());
		return false;
	}
	protected bool IsDisadvantage( RoboAttackType _attacker, RoboAttackType _target )
	{
		switch (_attacker)
		{
		case RoboAttackType.Kinsetu:  return (_target == RoboAttackType.Jyuugeki);
		case RoboAttackType.Jyuugeki: return (_target == RoboAttackType.Syahou);
		case RoboAttackType.Syahou:   return (_target == RoboAttackType.Kinsetu);
		}
		Debug.LogError("invalid type : "+_attacker.ToString());
		return false;
	}


	//--------------------------
	//ダメージ
	//--------------------------
	public override void OnDamage(GameObject _attacker,	float _damage,
		/* optional */float _addValue = 1.0f, bool _isSkill = false, RoboAttackType _attackType = RoboAttackType.blank, float _knockBack=0, KnockBackType _knockBackType=KnockBackType.Normal )
	{
		//基本処理
		base.OnDamage( _attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType );

		//コックピットの処理
		if(CockPit){
			CockPit.OnDamage();
		}

		//ノックバック
		if(_knockBack > 0){
			// The push direction is flattened to the ground plane and points away from _attacker,
			// so _attacker must be non-null whenever _knockBack is positive.
			Vector3 vec = gameObject.transform.position - _attacker.transform.position;
			vec.y = 0;
			OnKnockBack( vec , _knockBack, _knockBackType);
		}
	}

	//--------------------------
	//死亡
	//--------------------------
	protected override void OnDead()
	{
		base.OnDead();

		// OnDead hides the map icon and cockpit but leaves the robot object active, unlike
		// OnQuickDead.
		if(MapIcon != null){
			MapIcon.gameObject.SetActive(false);
		}
		if(CockPit){
			CockPit.gameObject.SetActive(false);
		}
	}

	//--------------------------
	//即死亡
	//--------------------------
	public override void OnQuickDead()
	{
		base.OnQuickDead ();

		if(CockPit){
			CockPit.gameObject.SetActive(false);
		}
		// Deactivates the whole robot, cockpit included.
		gameObject.SetActive(false);
	}

	//--------------------------
	//	ゲームクリア直接通知
	//--------------------------
	public override void OnGameClear()
	{
		base.OnGameClear ();

		//実働しているなら稼働をストップし、バトル参加フラグをオフ
		if(gameObject.activeSelf && NavMeshAgent && NavMeshAgent.enabled){
			NavMeshAgent.ResetPath();
		}
		m_isStop = true;
	}

	//--------------------------
	//	ゲームオーバー直接通知
	//--------------------------
	public override void OnGameOver()
	{
		base.OnGameOver ();

		//実働しているなら稼働をストップし、バトル参加フラグをオフ
		if(gameObject.activeSelf && NavMeshAgent && NavMeshAgent.enabled){
			NavMeshAgent.ResetPath();
		}
		m_isStop = true;
	}

	//--------------------------
	//	バトル開始直接通知
	//--------------------------
	public override void OnBattleStartDirect ()
	{
		// Clears m_isStop after the base notice, letting the robot act.
		base.OnBattleStartDirect();

		//稼働フラグをオン
		m_isStop = false;
	}

	//--------------------------
	//	コンティニュー直接通知
	//--------------------------
	public override void OnContinueDirect ()
	{
		base.OnContinueDirect();

		//稼働フラグをオン
		m_isStop = false;
	}

	//--------------------------
	//	スキル発動時の移動停止直接通知
	//--------------------------
	protected virtual void OnStopMoveOnSkill ()
	{
	}

	//--------------------------
	//	Navmeshからキャンプ上に押し上げられた場合の直接通知.
	//--------------------------
	public void OnCampPush( Vector2 _boxCenter, List<Vector2> _boxPoints, Bounds _boxBounds ){
		// Pathfindingで求められた目的候補地の
		// xz平面を投影したものと、_boxが交差しているかチェックする
		
		// 吹っ飛び中の場合はキャンプ内に押し出されたらそこに戻す
		if(m_onKnockBack && _boxBounds.Contains( gameObject.transform.position ))
		{
			// During knockback, landing inside the camp bounds moves the robot back to m_prevPos.
			gameObject.transform.position = m_prevPos;
		}else if( NavMeshAgent.hasPath && m_relayPointsQueue.Count <= 0 && m_traceRelayStep == TraceRelayStep.None )
		{
			//レイド中のボスは継続
			if(this is BattleRaidRobo)return;
			
			// Stops at a destination inside the camp unless the robot is a BattleEnemyRobo aiming
			// at a camp, or a forced target is set.
			if(_boxBounds.Contains( NavMeshAgent.destination )){
				if( !(this is BattleEnemyRobo) || !m_shotTarget || !m_shotTarget.GetComponent<BattleCamp>()){
					if( !m_forceShotTarget ){
						Debug.Log("set dest in camp.");
						// 目的地がキャンプ内ならば止める
						NavMeshAgent.ResetPath();
						return;
					}
				}
			}
			
			List<Vector2> insideCampPointList = new List<Vector2>();
			Vector3 vNowPos = gameObject.transform.position;
			Vector2 nowPos2d = new Vector2( vNowPos.x, vNowPos.z ); // conv 3D to 2D (XZ plane)
			Vector3 vDest = NavMeshAgent.destination;
			// Takes the first path corner after the start that lies outside the box as the far end
			// of the travel segment, and falls back to the destination if all corners are inside.
			for(int i=1;i<NavMeshAgent.path.corners.Length;i++){
				if(!_boxBounds.Contains(NavMeshAgent.path.corners[i])){
					vDest = NavMeshAgent.path.corners[i];
					break;
				}
			}
			Vector2 target2d = new Vector2( vDest.x, vDest.z ); // conv 3D to 2D (XZ plane)
			// A strict segment-crossing test with cross products: a box point is kept when the
			// segment from it to the box center and the travel segment from the current position
			// cross. A zero product, where the segments only touch, does not count.
			System.Func<Vector2,bool> judgeIntersect = (Vector2 _point)=>{
				//_point と _boxCenterの線分と、_pointとnowPosの線分が交差しているか
				Vector2 center = _boxCenter - _point;
				Vector2 now = nowPos2d - _point;
				Vector2 target = target2d - _point;
				if(Vector2Cross(center,target) * Vector2Cross(center,now) >= 0) return false;
				//target と nowPosの線分と、nowPosと_boxCenterの線分が交差しているか
				center = target2d - nowPos2d;
				now = _boxCenter - nowPos2d;
				target = _point - nowPos2d;
				if(Vector2Cross(center,target) * Vector2Cross(center,now) >= 0) return false;
				return true;
			};
			foreach(Vector2 point in _boxPoints){
				if(judgeIntersect(point)){
					insideCampPointList.Add(point);
				}
			}
			// insideCampPointListをnowPosから近い順に並び替え
			List<KeyValuePair<Vector2, float>> distanceList = new List<KeyValuePair<Vector2, float>>();
			foreach( Vector2 point in insideCampPointList ){
				 float distance = ( point - nowPos2d ).sqrMagnitude;
				distanceList.Add( new KeyValuePair<Vector2, float>( point, distance ) );
			}
			// Sorts ascending by squared distance, so the nearest corner becomes the first relay
			// point.
			distanceList.Sort( CompareKeyValuePare );
			// 中継点があるかチェック
			foreach( KeyValuePair<Vector2, float> keyValue in distanceList ){
				Vector2 dist = keyValue.Key - nowPos2d;
				// Corners within m_navGoalRadius are skipped because the robot already counts as
				// at them.
				if( dist.sqrMagnitude >= m_navGoalRadius * m_navGoalRadius ){
					m_relayPointsQueue.Enqueue( new Vector3( keyValue.Key.x, 0.0f, keyValue.Key.y ) );
				}
			}
			if( m_relayPointsQueue.Count > 0 ){
				// The relay route starts only when at least one point was queued; otherwise the
				// state stays None.
				m_traceRelayStep = TraceRelayStep.StartRelay;
			}
		}
	}
	private float Vector2Cross(Vector2 p1, Vector2 p2)
	{
		// The z part of the 3D cross product; its sign shows which side p2 lies on. (1,0) with
		// (0,1) gives 1, the reverse gives -1.
		return (p1.x * p2.y) - (p1.y * p2.x);
	}
	private int CompareKeyValuePare( KeyValuePair<Vector2, float> x, KeyValuePair<Vector2, float> y ){
		// Orders ascending by the float value, the squared distance.
		return ( x.Value ).CompareTo( y.Value );
	}

	//--------------------------
	//	ノックバック直接通知
	//--------------------------
	public virtual void OnKnockBack( Vector3 _vec, float _dist, KnockBackType _knockBackType)
	{
		//止められそうな壁であらかじめ止める
		NavMeshPath path = new NavMeshPath();
		// The landing point is moved back to the first corner of a NavMesh path when the path has
		// more than one corner, so a wall or bend stops the push early.
		m_knockBackDst = gameObject.transform.position + (_vec.normalized * _dist);
		if( NavMeshAgent.CalculatePath( m_knockBackDst, path ) && path.corners.Length > 1 )
		{
			m_knockBackDst = path.corners[1];			//最終目的地がよろめき値以内にあるか、端なら途中で止める
		}

		//ノックバック情報セット
		m_knockBackVec = _vec;
		// Speed per update is 2% of the distance, capped at 1; a push of 30 gives 0.6, a push of
		// 80 would give 1.6 and is cut to 1.0.
		m_knockBackVel = _dist * 0.02f;
		m_knockBackVel = Mathf.Min(m_knockBackVel, 1.0f);

		//大ノックバック(荷電)の場合はロックオン解除
		if(_knockBackType == KnockBackType.Normal){
			m_forceShotTarget = null;
			m_shotTarget = null;
		}

		//ノックバックオン
		m_onKnockBack = true;
	}

	//--------------------------
	//	ノックバック終了通知
	//--------------------------
	protected virtual void OnKnockBackEnd()
	{
		//ノックバック終了
		m_onKnockBack = false;
	}

	//--------------------------
	//	吊られ直接通知
	//--------------------------
	public virtual void OnTukamare(Transform _attachTrans)
	{
		m_onTukamare = true;
		// Makes the robot unlockable, stops its agent, and takes it off the forced target of every
		// robot in EnemyOnRockToMe.
		IsDisableRockon = true;
		NavMeshAgent.enabled = false;

		foreach(BattleRobo robo in EnemyOnRockToMe){
			if(robo){
				robo.SetForceShotTarget(null);
			}
		}

		m_tukamarePos = gameObject.transform.position;
		m_tukamareRot = gameObject.transform.rotation;

		// A BindTarget from an earlier hold is reused, so repeated holds add no extra components.
		if(!m_tukamareBind){
			m_tukamareBind	= gameObject.AddComponent<BindTarget>();
		}
		m_tukamareBind.Target			= _attachTrans;
		m_tukamareBind.BindPos			= true;
		m_tukamareBind.BindAngle		= true;
		m_tukamareBind.CenterTrans		= CenterTrans;
	}

	//--------------------------
	//	吊られ解除通知.
	//--------------------------
	public virtual void OnTukamareRelease()
	{
		m_onTukamare = false;
		IsDisableRockon = false;
		NavMeshAgent.enabled = true;

		if(m_tukamareBind){
			Destroy(m_tukamareBind);
		}
		m_tukamareBind = null;

		// The robot goes back to the pose saved by OnTukamare, wherever the BindTarget moved it.
		gameObject.transform.position = m_tukamarePos;
		gameObject.transform.rotation = m_tukamareRot;
	}

	//--------------------------
	//	爆発予約
	//--------------------------
	protected void AddBomb( int _bombNum,float _scale,float _space,float _shakeStr,float _shakeTime,bool _isDeadBomb = false, bool _resetQueue = true ){
		//爆発予定のキューをクリア
		if(_resetQueue){
			// By default a new burst replaces any explosions still waiting in the queue.
			m_bombQueue.Clear();
		}

		//X座標を散らばらせる
		List<Vector3> poss = new List<Vector3>();
		float base_width = _space;
		for(int i = 0; i < _bombNum; ++i){
			Vector3 pos = Vector3.zero;
			// Spreads offsets evenly from -_space to +_space, plus up to 1 unit of random jitter;
			// 3 bombs with space 10 sit near -10, 0 and 10.
			pos.x += -base_width + base_width*2/(_bombNum-1)*i;
			pos.x += Random.Range(-1.0f, 1.0f);

			poss.Add(pos);
		}

		//Z座標の前後ばらつきを抽出
		int ctPoss = poss.Count;
		float mint_width = _space;
		mint_width *= 1 - 2*Random.Range(0, 1);

		//残ったリストからランダム抽出
		for(int i = ctPoss - 1; i >= 0; --i){
			// Takes a random remaining entry and removes it afterward, so each position is queued
			// exactly once.
			int j = Random.Range(0, i);
			Vector3 tmp = poss[j];
			// Odd i adds +mint_width and even i adds -mint_width along z, plus up to 3 units of
			// jitter.
			tmp.z += mint_width*(1-2*((i+1)%2));
			tmp.z += Random.Range(-3.0f, 3.0f);

			//	サイズは今だとアレなのでScaleだけ規定値開始
			float scaleMul = (i <= 0) ? 1.0f : Random.Range(0.5f, 0.9f);

			m_bombQueue.Enqueue(new BombInfo(tmp, _scale * scaleMul, _shakeStr *scaleMul, _shakeTime, _isDeadBomb));
			poss.RemoveAt(j);
		}
	}

	//--------------------------
	//	着地アニメ通知用
	//--------------------------
	protected virtual void OnLandAnim()
	{
		// Raised by the landing animation hook and lowered again by OnLandReleaseAnim.
		m_onLandAnim = true;
	}
	
	protected virtual void OnLandReleaseAnim()
	{
		m_onLandAnim = false;
	}
}
