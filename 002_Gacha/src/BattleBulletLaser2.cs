using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ビームライフルの弾.
/// A hit-scan beam: Shot lays the beam from the muzzle to the goal, deals the damage to the target
/// at once and keeps the beam shown for DispTime seconds, after which the bullet is free again.
/// </summary>
public class BattleBulletLaser2 : BattleBulletBase
{
	//	表示時間
	public float DispTime = 0.1f;

	//	全ての描画用のコンポーネント
	Renderer[] m_renderers;
	//	初期設定された弾のスケール
	Vector3 m_defScale;
	//	表示経過時間
	float m_dispCnt;
	//	スケール
	float m_scale = 1;

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		InitRenderers();
	}

	private void InitRenderers()
	{
		if( m_renderers != null )
		{
			return;
		}
		m_renderers = gameObject.GetComponentsInChildren<Renderer>();
		m_defScale = gameObject.transform.localScale;
		SetDisp( false );
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if( !m_isActive ) return;

		m_dispCnt += Time.deltaTime;
		if( m_dispCnt >= DispTime )
		{
			SetDisp( false );
			m_isActive = false;
		}
	}

	/// <summary>
	/// 撃つ
	/// </summary>
	/// <param name="_attacker">攻撃者</param>
	/// <param name="_target">ターゲットオブジェクト</param>
	/// <param name="_damage">ダメージ値</param>
	/// <param name="_damageAdd">ダメージ上昇値</param>
	/// <param name="_from">発射地点</param>
	/// <param name="_to">攻撃先地点</param>
	/// <param name="_isSkill">必殺かどうか</param>
	/// <param name="_scale">スケール</param>
	public void Shot(
		GameObject _attacker,
		GameObject _target,
		float _damage,
		float _damageAdd,
		Vector3 _from,
		Vector3 _to,
		bool _isSkill,
		float _scale = 1,
		BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank)
	{
		InitRenderers();

		List<GameObject> targetList = new List<GameObject>();
		targetList.Add( _target );
		base.Shot( _attacker, targetList, _target, _from, _to, _damage, _damageAdd, _isSkill, _attackType );
		m_scale = _scale;

		//	発射地点から目標へ伸ばす
		Vector3 vec = _to - _from;
		gameObject.transform.position = _from;
		if( vec.sqrMagnitude > 0.0f )
		{
			gameObject.transform.rotation = Quaternion.LookRotation( vec );
		}
		Vector3 scale = m_defScale * m_scale;
		scale.z = m_defScale.z * vec.magnitude;
		gameObject.transform.localScale = scale;

		if( SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect )
		{
			SetDisp( true );
		}
		m_dispCnt = 0;
		m_isActive = true;

		OnHit();
	}

	/// <summary>
	/// 当たったときの処理
	/// </summary>
	protected override void OnHit()
	{
		base.OnHit();
		foreach( var go in m_targetList )
		{
			Damage( go );
		}

		//	当たったときのエフェクト（攻撃者側へ少し戻す）
		var pos = m_goalPos;
		if( m_mainTarget && m_attacker )
		{
			var posDiff = m_mainTarget.transform.position - m_attacker.transform.position;
			pos -= posDiff.normalized * 1;
		}
		pos.y = Mathf.Max( pos.y, 1 );

		if( m_isSkill )
		{
			var eff = BattleEffects.Play( "bom2_skill", pos, Quaternion.identity );
			if( eff ) eff.transform.localScale = Vector3.one * m_scale;
		}
		else if( m_mainTarget && m_mainTarget.GetComponent<BattleChara>() && m_mainTarget.GetComponent<BattleChara>().IsDead() )
		{
			BattleEffects.Play( "DownTriggerBomb", pos, Quaternion.identity );
		}
		else
		{
			BattleEffects.Play( "bom1", pos, Quaternion.identity );
		}
	}

	/// <summary>
	/// 表示
	/// </summary>
	private void SetDisp( bool _isDisp )
	{
		if( m_renderers == null ) return;
		foreach( Renderer r in m_renderers )
		{
			r.enabled = _isDisp;
		}
	}
}
