using UnityEngine;

/// <summary>
/// 集合地点の目印.
/// HudLayoutManager drops this marker where the player sent the squad with no enemy to lock on.
/// After StartAssemblyCheck it waits until every living player robo has come within
/// AssemblyRadius of it (or TimeOut passes) and then shrinks itself away.
/// </summary>
public class BattleAssemblyPoint : MonoBehaviour
{
	public float AssemblyRadius	= 5.0f;
	public float TimeOut		= 10.0f;
	public float ShrinkSpeed	= 4.0f;

	private bool	m_IsCheck	= false;
	private bool	m_IsEnd		= false;
	private float	m_Timer		= 0.0f;

	public void StartAssemblyCheck()
	{
		m_IsCheck	= true;
		m_IsEnd		= false;
		m_Timer		= 0.0f;
	}

	void Update()
	{
		if( m_IsEnd )
		{
			Vector3 scale = transform.localScale - Vector3.one * ShrinkSpeed * Time.deltaTime;
			if( scale.x <= 0.0f )
			{
				Destroy( gameObject );
				return;
			}
			transform.localScale = scale;
			return;
		}
		if( !m_IsCheck )
		{
			return;
		}

		m_Timer += Time.deltaTime;
		if( m_Timer >= TimeOut || IsAssembled() )
		{
			m_IsCheck	= false;
			m_IsEnd		= true;
			// The marker's own animation would keep growing it; it is switched off for the shrink.
			AnimateRotSize anim = GetComponent<AnimateRotSize>();
			if( anim )
			{
				anim.enabled = false;
			}
		}
	}

	private bool IsAssembled()
	{
		Vector3 pos = transform.position;
		pos.y = 0.0f;
		if( BattleManager.Instance == null ) return true;
		foreach( GameObject player in BattleManager.Instance.PlayerRoboList )
		{
			if( player == null ) continue;
			BattleChara chara = player.GetComponent<BattleChara>();
			if( chara == null || chara.IsDead() ) continue;

			Vector3 p = player.transform.position;
			p.y = 0.0f;
			if( ( p - pos ).sqrMagnitude > AssemblyRadius * AssemblyRadius )
			{
				return false;
			}
		}
		return true;
	}
}
