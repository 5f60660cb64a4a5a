using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レーザービーム砲の弾.
/// A wide beam fired from a point along a direction. For ShotTime seconds it hits, every
/// interval, each target of its list that stands within the beam (its width on the ground plane,
/// in front of the muzzle); the bonus damage is split over the ticks. Active from Shot until the
/// beam ends.
/// </summary>
public class BattleBulletLaserBeam : MonoBehaviour
{
	//	照射時間
	public float ShotTime = 1.0f;

	private GameObject			m_attacker;
	private List<GameObject>	m_targetList = new List<GameObject>();
	private float				m_damage;
	private float				m_damageAdd;
	private Vector3				m_fromPos;
	private Vector3				m_toVec;
	private float				m_width;
	private float				m_interval;
	private float				m_shotCnt;
	private float				m_damageCnt;
	private bool				m_isActive;
	private Renderer[]			m_renderers;

	void Awake()
	{
		m_renderers = gameObject.GetComponentsInChildren<Renderer>();
		SetDisp( false );
	}

	public bool IsActive()
	{
		return m_isActive;
	}

	/// <summary>
	/// 撃つ
	/// </summary>
	/// <param name="_toVec">照射方向</param>
	/// <param name="_width">照射幅</param>
	/// <param name="_interval">ダメージ間隔</param>
	public void Shot( GameObject _attacker, List<GameObject> _targetList, float _damage, float _damageAdd, Vector3 _from, Vector3 _toVec, float _width, float _interval )
	{
		m_attacker = _attacker;
		m_targetList.Clear();
		foreach( GameObject target in _targetList )
		{
			if( target != null )
			{
				m_targetList.Add( target );
			}
		}
		m_damage	= _damage;
		m_fromPos	= _from;
		m_toVec		= _toVec;
		m_width		= _width;
		m_interval	= Mathf.Max( _interval, 0.01f );

		int tickNum = Mathf.Max( 1, Mathf.CeilToInt( ShotTime / m_interval ) );
		m_damageAdd = _damageAdd / tickNum;

		gameObject.transform.position = _from;
		if( _toVec.sqrMagnitude > 0.0f )
		{
			gameObject.transform.rotation = Quaternion.LookRotation( _toVec );
		}

		if( SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect )
		{
			SetDisp( true );
		}

		m_shotCnt	= 0.0f;
		m_damageCnt	= 0.0f;		//	最初のフレームで1回目が当たる
		m_isActive	= true;
	}

	void Update()
	{
		if( !m_isActive ) return;

		m_damageCnt -= Time.deltaTime;
		if( m_damageCnt <= 0.0f )
		{
			OnHit();
			m_damageCnt += m_interval;
		}

		m_shotCnt += Time.deltaTime;
		if( m_shotCnt >= ShotTime )
		{
			SetDisp( false );
			m_isActive = false;
		}
	}

	private void OnHit()
	{
		Vector3 dir = new Vector3( m_toVec.x, 0.0f, m_toVec.z );
		if( dir.sqrMagnitude <= 0.0f ) return;
		dir.Normalize();
		Vector3 from = new Vector3( m_fromPos.x, 0.0f, m_fromPos.z );

		foreach( GameObject target in m_targetList )
		{
			if( target == null ) continue;
			BattleChara chara = target.GetComponent<BattleChara>();
			if( chara == null || chara.IsDead() ) continue;

			Vector3 pos = new Vector3( target.transform.position.x, 0.0f, target.transform.position.z );
			Vector3 diff = pos - from;
			float along = Vector3.Dot( diff, dir );
			if( along < 0.0f ) continue;
			float side = ( diff - dir * along ).magnitude;
			if( side > m_width ) continue;

			chara.OnDamage( m_attacker, m_damage, m_damageAdd, true );
			BattleEffects.Play( "bom2_skill", chara.CenterTrans ? chara.CenterTrans.position : target.transform.position, Quaternion.identity );
		}
	}

	private void SetDisp( bool _isDisp )
	{
		if( m_renderers == null ) return;
		foreach( Renderer r in m_renderers )
		{
			r.enabled = _isDisp;
		}
	}
}
