/*
 * Runs a stationary base that takes damage, refills allied units from a limited heal stock and
 * plays a staggered chain of explosions when destroyed. Start captures its geometry once: enlarged
 * push bounds, the touch collider's ground footprint as a centre plus four rotated corners, and
 * the heal circle. Each LateUpdate hands that footprint to every robot inside the push bounds.
 * While alive, and while EnemyOnAttackToMe is unset, it also drains stock into allies inside the
 * circle. OnDamage scales and clamps hits, and OnDead fills a position queue that Update plays out
 * bomb by bomb, the last one calling OnDeadBomb.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleCamp : BattleChara
{
    private const float healInterval = 1.0f;    // 加算間隔
    /// <summary>
    /// Factor applied to the temporary BoxCollider added in Start; only that collider's world
    /// bounds survive, as m_pushBounds.
    /// </summary>
    private const float pushColScale = 1.4f;
    private const float healColScale = 1.5f;

	[HideInInspector]
	public GameObject		CircleEffect;
    [HideInInspector]
    public GameObject       DestroyModel;
	public string			MapPrefabName;
	[HideInInspector]
	public int				CampId;
	/// <summary>
	/// Current heal pool; Start copies this value into m_maxHealStock, so the value set before
	/// Start becomes the cap.
	/// </summary>
	public int				HealStock;
	/// <summary>
	/// Copy of HealStock taken in Awake, before Start or any healing can change it.
	/// </summary>
	public int				BaseHealStock;

    [HideInInspector]
    public RoboHPGauge     EnemyCampHpGauge;

    /// <summary>
    /// Indexed by IsEnemy: 0 for the player camp icon, 1 for the enemy camp icon.
    /// </summary>
    readonly string[] campPrefab =
    {
        "prefab/Battle/InScene/HUD/minimapIconPlayerCamp",
        "prefab/Battle/InScene/HUD/minimapIconEnemyCamp",
    };
    
    /// <summary>
    /// Centre of the touch collider on the ground plane: x holds world x, y holds world z.
    /// </summary>
    Vector2                 m_boxCenter = new Vector2();
    /// <summary>
    /// Four footprint corners in the order front-left, front-right, back-left, back-right, filled
    /// once in Start.
    /// </summary>
    List<Vector2>           m_boxPoints = new List<Vector2>();
	BoxCollider				m_touchCol;
	Bounds					m_pushBounds;
    SphereCollider           m_healCol;
    Bounds                  m_boxBounds;
    /// <summary>
    /// Explosion positions queued by OnDead and consumed one at a time by Update.
    /// </summary>
    Queue<Vector3>          m_bombQueue = new Queue<Vector3>();
    /// <summary>
    /// Seconds accumulated since the last queued explosion played.
    /// </summary>
    float                   m_bombCnt;
    int                     m_maxHealStock;
    /// <summary>
    /// Last attacker recorded while HP was above 0; OnDead passes it to BattleManager.OnEnemyDead.
    /// </summary>
    GameObject              m_curAttackerToMe;
    GameObject              m_minimapIcon;

    public float HealStockRate
    {
        // Float division, so 300 of a 1000 cap gives 0.3; the cap is only set once Start has run.
        get { return (float)HealStock / m_maxHealStock; }
    }
    [HideInInspector]
    public bool             IsEnemy
    {
        get { return m_isEnemy; }
        private set { m_isEnemy = value; }
    }
    public int MaxHealStock
    {
        get { return m_maxHealStock; }
    }
    [HideInInspector]
    public float ColWidth
    {
        get;
        private set;
    }

	/// <summary>
	/// GetComponentInChildren also searches this object, so the first BoxCollider found becomes the
	/// touch collider; ColWidth is its world-space x extent.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		BaseHealStock = HealStock;		
		m_touchCol = gameObject.GetComponentInChildren<BoxCollider>();
		TouchCol = m_touchCol.gameObject;
        ColWidth = m_touchCol.bounds.size.x;
        CenterTrans = gameObject.transform;
	}

	protected override void Start()
	{
		base.Start();
		IsEnemy = (gameObject.tag == "MapEnemyCamp");
		// Fixes the cap at the starting stock; OnChargeStock never fills above it.
		m_maxHealStock = HealStock;
		
		//-----------------------
		// 衝突判定セットアップ
		//-----------------------
		// RigidBody追加
		Rigidbody rb = TouchCol.GetComponent<Rigidbody>();

		if(!rb) 
		{	// Bodyが見つからない場合は追加
			rb = TouchCol.AddComponent<Rigidbody>();
		}
		// The touch collider stays kinematic and disabled; later code only reads its center and
		// size.
		rb.isKinematic = true;		// キネマティック処理
		m_touchCol.enabled = false;	// 衝突判定消す

		// 押し出し
		BoxCollider boxCol = gameObject.AddComponent<BoxCollider>();
		// The collider is added, scaled, read for its bounds and destroyed in the same call, so it
		// never takes part in physics.
		boxCol.size *= pushColScale;
		m_pushBounds = boxCol.bounds;
		Destroy(boxCol);

        // 回復
        if(!IsEnemy || BattleManager.IsPVPSystem)
        {
		    // The heal circle is only looked up for the player camp or in PvP; LateUpdate's heal
		    // branch uses the same condition, so m_healCol is only read when it was looked up
		    // here.
		    m_healCol = CircleEffect.GetComponent<SphereCollider>();
            if(m_healCol)
            {
                // Disabled because IsHitCircle does its own circle test from the collider's center
                // and radius.
                m_healCol.enabled = false;
            }
        }

        // The collider's local center offset is added straight to the root's world position.
        m_boxCenter.x = gameObject.transform.position.x + m_touchCol.center.x;
        m_boxCenter.y = gameObject.transform.position.z + m_touchCol.center.z;
        var size = new Vector2();
        // Half extents: a 4 by 6 footprint gives 2 by 3, and the 1.3 widening below makes it 2.6
        // by 3.9.
        size.x = m_touchCol.size.x / 2.0f;
        size.y = m_touchCol.size.z / 2.0f;

        size *= 1.3f;   // コストが被らないように判定を広げておく

        // Forward and right are projected onto the ground plane, so each corner is rotated with
        // the camp's yaw.
        var front = new Vector2();
        front.x = gameObject.transform.forward.x;
        front.y = gameObject.transform.forward.z;
        var right = new Vector2();
        right.x = gameObject.transform.right.x;
        right.y = gameObject.transform.right.z;

        var pos0 = new Vector2(m_boxCenter.x, m_boxCenter.y);
        pos0 += -right * size.x;
        pos0 += front * size.y;
        var pos1 = new Vector2(m_boxCenter.x, m_boxCenter.y);
        pos1 +=  right * size.x;
        pos1 +=  front * size.y;
        var pos2 = new Vector2(m_boxCenter.x, m_boxCenter.y);
        pos2 += -right * size.x;
        pos2 += -front * size.y;
        var pos3 = new Vector2(m_boxCenter.x, m_boxCenter.y);
        pos3 +=  right * size.x;
        pos3 += -front * size.y;

        m_boxPoints.Add(pos0);
        m_boxPoints.Add(pos1);
        m_boxPoints.Add(pos2);
        m_boxPoints.Add(pos3);

        // Axis-aligned box at the root position with the collider's local size, passed to robots
        // with the corners.
        m_boxBounds = new Bounds(gameObject.transform.position, m_touchCol.size);

        // The icon is parented at zero offset so it follows the camp on the minimap.
        m_minimapIcon = Instantiate(Resources.Load(campPrefab[IsEnemy ? 1 : 0])) as GameObject;
        m_minimapIcon.transform.parent = gameObject.transform;
        m_minimapIcon.transform.localPosition = Vector3.zero;
        m_minimapIcon.transform.localRotation = Quaternion.identity;
	}

	protected override void Update()
	{
		base.Update();
		
        // The heal circle effect is hidden once the camp is dead.
        if(CircleEffect)
        {
            CircleEffect.SetActive(!IsDead());
        }

        if(m_bombQueue.Count > 0)
        {
            // Random.Range on floats includes both ends, so each wait is between 0.10 and 0.22
            // seconds before the next explosion.
            if(m_bombCnt >= 0.16f + UnityEngine.Random.Range(-0.06f, 0.06f))
            {
                // The final queued explosion plays at full size with a longer slow and a stronger
                // shake, then triggers OnDeadBomb.
                bool lastOne = (m_bombQueue.Count <= 1);
                var pos = m_bombQueue.Dequeue();
                var burst = BattleEffects.Play("DownBomb", pos, Quaternion.identity);
                SoundPlayer.PlaySE(Sound.SE.SE025_BTL_BURST3);

                float size = lastOne ? 1.0f : UnityEngine.Random.Range(0.4f, 0.9f);
                burst.transform.localScale = Vector3.one * size;
                BattleManager.BattleFieldEffect.AddSlow(lastOne ? 2f : 1f);

                float time = (lastOne ? 1.6f : 1.2f);
                float scale = (lastOne ? 0.6f : 0.4f);
				BattleManager.BattleCamera.Shake(scale, time);	// カメラ振動

                if(lastOne)
                {
                    OnDeadBomb();
                }
            
                // Resetting after each explosion makes every queued entry wait its own random
                // interval.
                m_bombCnt = 0;
            }
            else
            {
                m_bombCnt += Time.deltaTime;
            }
        }
    }

	protected override void LateUpdate()
    {
		base.LateUpdate();

        // m_isStop is set by OnGameClear, OnGameOver and OnBattleEnd, which ends both pushing and
        // healing.
        if(m_isStop)
            return;

        // 衝突判定送り
        foreach(var chara in BattleManager.PlayerRoboList)
        {
            // Pushing runs before the m_isDead check below, so a destroyed camp still pushes
            // robots out.
            SendMessageToCharaOnMyCol(chara);
        }
        foreach(var chara in BattleManager.EnemyRoboList)
        {
            SendMessageToCharaOnMyCol(chara);
        }

		if(m_isDead)
			return;

        // 回復処理
        if (!IsEnemy || BattleManager.IsPVPSystem)
        {
            // base.LateUpdate above has already reset EnemyOnAttackToMe, so this test sees null
            // unless something sets it again before this line.
            if (!EnemyOnAttackToMe)
            {
                // Each camp heals its own side: the enemy camp heals EnemyRoboList, which only
                // happens in PvP.
                if(IsEnemy)
                {
                    foreach (var cahara in BattleManager.EnemyRoboList)
                    {
                        SendMessageOnHeal(cahara);
                    }
                }
                else
                {
                    foreach (var cahara in BattleManager.PlayerRoboList)
                    {
                        SendMessageOnHeal(cahara);
                    }
                }
            }
        }
	}
    
    /// <summary>
    /// Tests the full 3D position against the axis-aligned push bounds; the BattleRobo component is
    /// used without a null check, so each listed object must have one.
    /// </summary>
    void SendMessageToCharaOnMyCol(GameObject _chara)
    {
        if (m_pushBounds.Contains(_chara.transform.position))
        {
            BattleRobo robo = _chara.GetComponent<BattleRobo>();
            robo.OnCampPush(m_boxCenter, m_boxPoints, m_boxBounds);
        }
    }

    /// <summary>
    /// Runs every LateUpdate for each ally in the circle, so stock drains frame by frame.
    /// </summary>
    void SendMessageOnHeal(GameObject _chara)
    {
        var pos = new Vector2();
        pos.x = _chara.transform.position.x;
        pos.y = _chara.transform.position.z;

        if (IsHitCircle(pos))
        {
            if(HealStock > 0)
            {
                BattleRobo robo = _chara.GetComponent<BattleRobo>();
                if(robo is BattleNormalRobo)
                {
                    // With a cap of 1000 each call offers 50; with 30 left it offers 30. A cap
                    // below 20 gives 0 here, and the whole remaining stock is offered instead.
                    int healValue = m_maxHealStock / 20;  // ストックの5%(MaxHPが5000として)
                    healValue = Mathf.Min(healValue, HealStock);
        
                    if(healValue <= 0)
                    {
                        healValue = HealStock;
                    }

                    int realHealVal = (robo as BattleNormalRobo).OnCampHeal(healValue, 1.0f);
                    // Only the amount the robot actually accepted leaves the stock.
                    HealStock -= realHealVal;
                    // BattleManager.OnCampHeal is notified on every offer, even when nothing was
                    // accepted.
                    BattleManager.OnCampHeal(this);
        
                    if(realHealVal > 0)
                    {
                        SoundPlayer.PlaySE(Sound.SE.SE034_BTL_HEAL);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Inclusive test on the ground plane: with the centre at (0,0) and radius 3, the point (3,0)
    /// gives 9 &lt;= 9 and counts as inside.
    /// </summary>
    bool IsHitCircle(Vector2 _p)
    {
        var circlePos3D = m_healCol.gameObject.transform.position + m_healCol.center;
        var c = new Vector2(circlePos3D.x, circlePos3D.z);
        float r = m_healCol.radius;
        
        return( (_p.x - c.x) * (_p.x - c.x) + (_p.y - c.y) * (_p.y - c.y) <= r*r );
    }

    public override void OnDamage(GameObject _attacker, float _damage, float _addValue=1.0f, bool _isSkill = false, BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank, float _knockBack = 0.0f, BattleChara.KnockBackType _knockBackType = KnockBackType.Normal)
    {
		int curHP = HP;
		if(HP > 0)
		{
			// Remembered before the base call so OnDead, which can run inside OnDamageAdd below,
			// reports this attacker.
			m_curAttackerToMe = _attacker;
		}

        // The base call only records which attackers have started hitting; HP itself is lowered by
        // OnDamageAdd.
        base.OnDamage(_attacker, _damage, _addValue, _isSkill, _attackType, _knockBack, _knockBackType);

		BattleRobo robo = _attacker.GetComponent<BattleRobo>();
		// Camps apply no defence, so the defence value is 0.
		_damage = CalcBaseDamage(robo, _damage, _isSkill, 0);
		_damage *= _addValue;

        if(BattleManager.IsPVPSystem)
        {
			_damage *= float.Parse( PVPCommonParam.Get(PVPCommonParam.ParamType.DamageRate) );
        }

        // Clamped to 1..9999 after every multiplier, so any hit removes at least 1 HP.
        _damage = Mathf.Max(_damage, DamageCapMin);
        _damage = Mathf.Min(_damage, DamageCapMax);

        if(BattleTutorialManager.isInTutorial())
        {
            if(!IsEnemy)
            {
                // In the tutorial the player camp stops at 1 HP: HP 50 and damage 80 becomes
                // damage 49.
                if(HP - Mathf.RoundToInt(_damage) <= 0)
                {
                    _damage = HP - 1;
                }
            }
        }

        OnDamageAdd(Mathf.RoundToInt(_damage), _isSkill);

        BattleManager.OnCampDamage(this);

		// With MAXHP 1000 the thresholds are 0, 100 ... 900. A hit from 350 to 250 crosses 300 and
		// plays one blast, and the break limits it to one blast per hit even if several thresholds
		// are crossed.
		for(int i=0; i<10; i++)
		{
			int threshold = MAXHP / 10 * i;
			if(curHP >= threshold &&
			   HP < threshold)
			{
				Vector3 effPos = gameObject.transform.position;
				effPos.y = 2.0f;
				BattleEffects.Play("CampBomb", effPos, Quaternion.identity );
				BattleManager.BattleCamera.Shake(0.4f, 1.2f);
				break;
			}
		}
    }

    protected override void OnDead()
    {
        base.OnDead();

        // The live mesh is hidden and replaced with the destroyed model, parented in place.
        gameObject.GetComponent<MeshRenderer>().enabled = false;

		GameObject destModel = Instantiate(DestroyModel);
		destModel.transform.parent = gameObject.transform;
		destModel.transform.localPosition = Vector3.zero;
		destModel.transform.localRotation = Quaternion.identity;

        // キャンプ壊れ時の爆発（いい感じにランダムでやりくり）
        List<Vector3> bombGenPosList = new List<Vector3>();
        
        // Four x positions spread evenly across the camp: offsets -5, -1.67, 1.67 and 5, each
        // jittered by up to 1.
        int splits = 4;
        float width = 5.0f;
        for(int index = 0; index < splits; ++index)
        {
            var pos = gameObject.transform.position;
            pos.x -= width;
            pos.x += (width * 2.0f) / (splits - 1) * index;
            pos.x += UnityEngine.Random.Range(-1.0f, 1.0f);
            pos.y = 2.0f;
            bombGenPosList.Add(pos);
        }

        int maxCount = bombGenPosList.Count;
        float zGap = 5.0f;  // 端同士での距離:zGap * 2
        // The integer Range(0, 2) returns 0 or 1, so zGap becomes +5 or -5 at random.
        zGap *= 1 - 2 * UnityEngine.Random.Range(0, 2);
        for(int index = maxCount - 1; index >= 0; --index)
        {
            // The integer Range excludes its max, so r falls in 0..index-1; at index 0, Range(0,
            // 0) returns 0.
            int r = UnityEngine.Random.Range(0, index);
            var pos = bombGenPosList[r];
            // Alternates sides as index counts down: index 3 adds +zGap, index 2 adds -zGap, and
            // so on, then jitters by up to 3.
            pos.z += zGap * (1 - 2 * ((index + 1) % 2));
            pos.z += UnityEngine.Random.Range(-3.0f, 3.0f);
            m_bombQueue.Enqueue(pos);
            bombGenPosList.RemoveAt(r);
        }

        if(IsEnemy)
        {
            // Only the enemy camp reports its destruction, passing the attacker remembered in
            // OnDamage.
            BattleManager.OnEnemyDead(CampId, -1, m_curAttackerToMe, true);
        }

        m_minimapIcon.SetActive(false);
    }

    /// <summary>
    /// Called by Update when the final queued explosion plays.
    /// </summary>
    protected void OnDeadBomb()
    {
        BattleManager.OnEnemyDeadBomb();
    }

    /// <summary>
    /// Same wreck visuals as OnDead, but with no explosion queue and no kill report.
    /// </summary>
    public override void OnQuickDead()
    {
        base.OnQuickDead();

        gameObject.GetComponent<MeshRenderer>().enabled = false;

		GameObject destModel = Instantiate(DestroyModel);
		destModel.transform.parent = gameObject.transform;
		destModel.transform.localPosition = Vector3.zero;
		destModel.transform.localRotation = Quaternion.identity;

        m_minimapIcon.SetActive(false);
    }

    public override void OnGameClear()
    {
        base.OnGameClear();
        // Makes LateUpdate skip pushing and healing from now on.
        m_isStop = true;
    }

    public override void OnGameOver()
    {
        base.OnGameOver();
        m_isStop = true;
    }

    void OnBattleEnd()
    {
        m_isStop = true;
    }
    
    /// <summary>
    /// Clamped to the room below the cap: cap 1000, stock 900 and value 250 add 100. A negative
    /// value passes the clamp and lowers the stock with no effect shown.
    /// </summary>
    public void OnChargeStock(int _value)
    {
        int theoryAdd = m_maxHealStock - HealStock;
        _value = Mathf.Min(theoryAdd, _value);
        HealStock += _value;

        if (_value > 0)
        {
            Vector3 effectPos = CenterTrans.position;
            effectPos.y = Mathf.Max(effectPos.y, 0.1f);

            BattleEffects.CampCure(effectPos, _value);
        }
    }

    public override void OnPause(global::PauseType type)
    {
        base.OnPause(type);
    }
}
