using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 弾の基底.
/// Holds what every bullet shares: the attacker, the target list and main target, the start and
/// goal points, the damage, and whether it is a skill shot. Shot fills these; the subclasses move
/// the bullet and call OnHit, which deals the damage through Damage. A bullet is active from Shot
/// until its subclass clears m_isActive. While paused the component is switched off, so its Update
/// stops; a skill bullet keeps flying through the skill pause.
/// </summary>
public class BattleBulletBase : MonoBehaviour
{
	protected GameObject		m_attacker;
	protected List<GameObject>	m_targetList = new List<GameObject>();
	protected GameObject		m_mainTarget;
	protected Vector3			m_startPos;
	protected Vector3			m_goalPos;
	protected float				m_damage;
	protected float				m_damageAdd;
	protected bool				m_isSkill;
	protected BattleRobo.RoboAttackType m_attackType = BattleRobo.RoboAttackType.blank;
	protected bool				m_isActive;

	//	ポーズ要因
	private PauseType			m_pauseType = PauseType.None;

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// 撃つ（共通情報の設定）
	/// </summary>
	protected void Shot(
		GameObject _attacker,
		List<GameObject> _targetList,
		GameObject _mainTarget,
		Vector3 _from,
		Vector3 _to,
		float _damage,
		float _damageAdd,
		bool _isSkill,
		BattleRobo.RoboAttackType _attackType)
	{
		m_attacker = _attacker;
		// The caller's list is copied, so a caller reusing its list does not change the targets in
		// flight.
		m_targetList = new List<GameObject>();
		if( _targetList != null )
		{
			foreach( GameObject target in _targetList )
			{
				if( target != null )
				{
					m_targetList.Add( target );
				}
			}
		}
		m_mainTarget	= _mainTarget;
		m_startPos		= _from;
		m_goalPos		= _to;
		m_damage		= _damage;
		m_damageAdd		= _damageAdd;
		m_isSkill		= _isSkill;
		m_attackType	= _attackType;
	}

	/// <summary>
	/// 当たったときの処理（共通部分なし. 派生先でDamageを呼ぶ）
	/// </summary>
	protected virtual void OnHit()
	{
	}

	/// <summary>
	/// 飛んでいる最中か
	/// </summary>
	public virtual bool IsActive()
	{
		return m_isActive;
	}

	/// <summary>
	/// 対象にダメージを与える. Targets already destroyed, inactive or dead are skipped.
	/// </summary>
	protected void Damage( GameObject _target )
	{
		if( _target == null || !_target.activeInHierarchy )
		{
			return;
		}
		BattleChara chara = _target.GetComponent<BattleChara>();
		if( chara == null || chara.IsDead() )
		{
			return;
		}
		chara.OnDamage( m_attacker, m_damage, m_damageAdd, m_isSkill, m_attackType );
	}

	public void OnPause( PauseType _type )
	{
		// Skill bullets fly on through the skill pause, which is there for their own skill.
		if( m_isSkill && _type == PauseType.Skill )
		{
			return;
		}
		m_pauseType |= _type;
		enabled = false;
	}

	public void OnResume( PauseType _type )
	{
		if( m_pauseType == PauseType.None )
		{
			return;
		}
		m_pauseType &= ~_type;
		if( m_pauseType == PauseType.None )
		{
			enabled = true;
		}
	}
}
