/*
 * Base component for battle units and camps: it holds HP, death and stop flags and per-frame
 * attacker tracking, and supplies the shared damage and heal paths. Damage is split into steps.
 * OnDamage records the first attacker from each side with an effect, CalcBaseDamage turns a raw
 * attack into a number, and OnDamageAdd applies it to HP, calls OnDead once and shows the popup.
 * Start copies HP into the maximum, and LateUpdate clears EnemyOnAttackToMe every frame, so
 * subclass code that runs after base.LateUpdate sees it cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleChara : MonoBehaviour
{
    /// <summary>
    /// Clamp bounds that subclasses apply to final damage before OnDamageAdd.
    /// </summary>
    protected const int DamageCapMin = 1;
    protected const int DamageCapMax = 9999;

    [HideInInspector]
    public BattleManager BattleManager;

    [NonSerialized]
    public int      HP;
    [NonSerialized]
    public int      BaseHP; // HPの上限

    /// <summary>
    /// Counts the real knockback types before the blank marker, which is 3.
    /// </summary>
    public static int KnockBackTypeMax = (int)KnockBackType.blank;

    protected bool m_isDead;
    /// <summary>
    /// Set by subclasses when play stops; BattleCamp skips its LateUpdate work while it is set.
    /// </summary>
    protected bool m_isStop;
    /// <summary>
    /// Captured from HP in Start; HP_RATE, OnHeal and MAXHP all rely on it.
    /// </summary>
    protected int m_MaxHP;

    protected bool m_isEnemy;   // 敵か

    // 赤枠表示用
    [NonSerialized]
    public List<BattleRobo> EnemyOnRockToMe = new List<BattleRobo>();

    public enum KnockBackType
    {
        Normal = 0,
        Lockable = 1,
        None = 2,
        blank,
    };

    public GameObject TouchCol
    {
        get;
        protected set;
    }

    public Transform CenterTrans
    {
        get;
        protected set;
    }

    public float DeadTime
    {
        get;
        set;
    }

    /// <summary>
    /// Set by OnEnemyAttack and reset to null in every LateUpdate, so it only holds a value within
    /// a frame.
    /// </summary>
    public GameObject EnemyOnAttackToMe
    {
        get;
        private set;
    }
    
    public int MAXHP
    {
        get { return m_MaxHP; }
    }

    /// <summary>
    /// HP 250 of 1000 gives 0.25.
    /// </summary>
    public float HP_RATE {
        get { return ((float) HP) / m_MaxHP; }
    }

    protected virtual void Awake()
    {
        DeadTime = 0;
    }
    protected virtual void OnDestroy()
    {
    }

    protected virtual void Start()
    {
        // HP must already hold its full value when Start runs, because it becomes the maximum
        // here.
        m_MaxHP = HP;
    }
    protected virtual void OnEnable()
    {
    }

    protected virtual void Update()
    {
        if(IsDead())
        {
            // Counts seconds since death.
            DeadTime += Time.deltaTime;
        }
    }

    protected virtual void LateUpdate()
    {
        EnemyOnAttackToMe = null;
    }

    public bool IsDead()
    {
        return m_isDead;
    }

    /// <summary>
    /// Only objects currently on the opposite layer are moved, so children on any other layer keep
    /// theirs.
    /// </summary>
    public virtual void SetLayerOnFilter(bool _set)
    {
        if(_set)
        {// フィルタ演出中
            ChangeLayersChildren(gameObject.transform, LayerMask.NameToLayer("BattleOnFilter"), LayerMask.NameToLayer("Default"));
        }
        else
        {// 非フィルタ
            ChangeLayersChildren(gameObject.transform, LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("BattleOnFilter"));
        }
    }
    
    /// <summary>
    /// Walks parent links up to the top of the hierarchy.
    /// </summary>
    protected GameObject GetGameRoot()
    {
        GameObject obj = gameObject;
        
        while(obj.transform.parent)
        {
            obj = obj.transform.parent.gameObject;
        }
        
        return obj;
    }
    
    /// <summary>
    /// Recurses through every descendant; a negative mask changes every object, otherwise only
    /// those on the mask layer.
    /// </summary>
    protected void ChangeLayersChildren(Transform _trans, int _layer, int _mask = -1)
    {
        if(_mask < 0 || _trans.gameObject.layer == _mask)
        {
            _trans.gameObject.layer = _layer;
        }
    

        foreach(Transform child in _trans)
        {
            ChangeLayersChildren(child, _layer, _mask);
        }
    }

    /// <summary>
    /// Order: carnival multiplier, flat bonuses, defence, the side adjust divisor, then per-shot
    /// spread. Example: 100 damage, no bonuses, adjust 2, OneShotTime 1.5 and HitNumOnOneShot 3
    /// gives 100/2 = 50, then 50*1.5/3 = 25.
    /// </summary>
    protected float CalcBaseDamage(BattleRobo _robo, float _damage, bool _isSkill, float _defenceValue)
    {
        float atRate = 1.0f;
        int atTime = 1;

        // Without an attacking robo the divisor stays 1; player robos use the player-to-enemy
        // value, all other robo types the enemy-to-player one.
        int adjust = 1;
        if(_robo)
        {
            if(_robo.GetType() == typeof(BattlePlayerRobo))
            {
                adjust = int.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.DamageAdjustPtoE));
            }
            else
            {
                adjust = int.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.DamageAdjustEtoP));
            }
        }
        
        //-------------------------
        // ダメージ量・減算適用
        //-------------------------
        // 【付加】攻撃付加
        if(_robo && _robo.OnDeathCarnival)
        {
            // A spirit count of 5 and a value of 0.2 multiply damage by 1.7.
            _damage *= (1f + (_robo.DeathCarnivalSpiritNum / 10f) + _robo.DeathCarnivalValue);
        }
        // 【付加】リーダースキル攻撃力up
        if (_robo)
        {
            _damage += _robo.AddDamageOnLeaderSkill;
            _damage += _robo.AddDamageOnPinch;
        }
        // 【付加】射撃机鎖計算
        if(_robo && _robo is BattleNormalRobo && !_isSkill)
        {
            atRate = (_robo as BattleNormalRobo).OneShotTime;
            atTime = (_robo as BattleNormalRobo).HitNumOnOneShot;
        }
				
        // Defence comes off before the adjust divisor.
        _damage = (_damage - _defenceValue) / adjust;
				
        // 射撃机鎖
        _damage = (_damage * atRate) / atTime;

        return _damage;
    }

    public virtual void OnDamage(GameObject _attacker, float _damage, float _addValue = 1, bool _isSkill = false, BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank, float _knockBack = 0.0f, BattleChara.KnockBackType _knockBackType = KnockBackType.Normal)
    {
		// Skill hits and hits on a dead target are not tracked.
		if(!_isSkill && !IsDead())
		{
			var attacker = _attacker.GetComponent<BattleRobo>();
			if(attacker is BattleEnemyRobo ||
			   attacker is BattleRaidRobo)
			{
				if(!BattleManager.EnemyRoboListOnAttack.Contains(attacker))
				{
					// The effect and shake play only when that side's list is empty, so only its
					// first attacker triggers them; each attacker is added once.
					if(BattleManager.EnemyRoboListOnAttack.Count <= 0)
					{
						Vector3 effPos = gameObject.transform.position;
						BattleEffects.Play("KaisenBomb", effPos, Quaternion.identity);

						BattleManager.BattleCamera.Shake(0.6f, 0.8f);	// カメラ振動
					}
	
					BattleManager.EnemyRoboListOnAttack.Add(attacker);
				}
			}
			else if(attacker is BattlePlayerRobo)
			{
				if(!BattleManager.PlayerRoboListOnAttack.Contains(attacker))
				{
					if(BattleManager.PlayerRoboListOnAttack.Count <= 0)
					{
						Vector3 effPos = gameObject.transform.position;
						BattleEffects.Play("KaisenBomb", effPos, Quaternion.identity);

						BattleManager.BattleCamera.Shake(0.6f, 0.8f);	// カメラ振動
					}
	
					BattleManager.PlayerRoboListOnAttack.Add(attacker);
				}
			}
		}
    }    

    protected virtual void OnDamageAdd(
        int _damage, 
        bool _damageDispOnDead = false,
        bool isBackAtack = false, 
        bool isAdvantage = false, 
        bool isDisadvantage = false)
    {
        // Popup visibility depends on whether HP was positive before this hit.
        var beforeHP = HP;
        HP -= _damage;
        if(HP <= 0)
        {
            // Outside the in-game state a lethal hit leaves HP at 1; otherwise OnDead runs once
            // and HP floors at 0. In game, HP 30 and damage 50 calls OnDead and sets HP to 0.
            if(beforeHP > 0 && !BattleManager.IsInGame())
            {// ゲーム中の1/Fでなく演出中かつHPが1以上あったら0にしない
                HP = 1;
            }
            else
            {
                if(!m_isDead)
                { // 死亡直後の1フレーム演算処理
                    OnDead();
                }
                HP = 0;
            }
        }

        if(beforeHP > 0 || _damageDispOnDead)
        {// 死亡直前のみ表示（又は死亡しても表示したいもの）
            // ダメージエフェクト
            Vector3 effectPos = CenterTrans.position;
            effectPos.y = Mathf.Max(effectPos.y, 0.1f);
            // Advantage enlarges the popup to 1.5, disadvantage shrinks it to 0.75.
            float adScale = isAdvantage ? 1.5f : isDisadvantage ? 0.75f : 1.0f;

            BattleEffects.Damage(effectPos, _damage, adScale, isBackAtack, !m_isEnemy);
        }
    }

    /// <summary>
    /// Heals only up to the missing HP and returns the amount applied: HP 800 of 1000 with 300
    /// offered heals and returns 200.
    /// </summary>
    public virtual int OnHeal(int _value)
    {
        int theoryAdd = m_MaxHP - HP;
        _value = Mathf.Min(theoryAdd, _value);
        HP += _value;

        if (_value > 0)
        {
            Vector3 effectPos = CenterTrans.position;
            effectPos.y = Mathf.Max(effectPos.y, 0.1f);

            BattleEffects.Cure(effectPos, _value);
        }

        return _value;
    }
    
    public virtual void OnEnemyAttack(GameObject _attacker)
    {
        EnemyOnAttackToMe = _attacker;
    }

    /// <summary>
    /// EnemyOnRockToMe holds each robo at most once; nothing here removes entries.
    /// </summary>
    public virtual void OnEnemyRock(BattleRobo _attacker)
    {
        if (!EnemyOnRockToMe.Contains(_attacker))
        {
            EnemyOnRockToMe.Add(_attacker);
        }
    }

    protected virtual void OnDead()
    {
        m_isDead = true;
        // 各クラスに実装して下さい
    }

    public virtual void OnQuickDead()
    {
        m_isDead = true;
        // 各クラスに実装して下さい
    }

    public virtual void OnGameClear()
    {
        // 各クラスに実装して下さい
    }
    
    public virtual void OnGameOver()
    {
        // 各クラスに実装して下さい
    }

    public virtual void OnBattleStartDirect()
    {
        // 各クラスに実装して下さい
    }
    
    public virtual void OnContinueDirect()
    {
        // 各クラスに実装して下さい
    }

    public virtual void OnPause(PauseType type)
    {

    }
    
    public virtual void OnResume(PauseType type)
    {

    }

    public virtual void OnRevival()
    {
        // 各クラスに実装して下さい
    }

}
