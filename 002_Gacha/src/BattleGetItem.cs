using UnityEngine;

/// <summary>
/// アイテム取得演出（2D側）.
/// Played from BattleEffects.ItemGet: the item icon appears on the HUD over the point where the
/// item was picked up (InitPos, a world position), rises by RiseHeight and goes back to the pool
/// after LifeTime seconds. BattleManager waits at the end of a battle until none is active.
/// </summary>
public class BattleGetItem : MonoBehaviour
{
	public int		ItemId;
	public Vector3	InitPos;

	public float	LifeTime	= 1.0f;
	public float	RiseHeight	= 60.0f;

	private float	m_Timer;
	private Camera	m_HudCam;

	void OnEnable()
	{
		m_Timer = 0.0f;
	}

	void Update()
	{
		m_Timer += Time.deltaTime;
		if( m_Timer >= LifeTime )
		{
			BattleEffects.Destroy( gameObject );
			return;
		}
		UpdatePos();
	}

	/// <summary>
	/// InitPos（ワールド座標）をHUD上の位置に変換して置く
	/// </summary>
	public void UpdatePos()
	{
		Camera cam3d = Camera.main;
		if( m_HudCam == null )
		{
			GameObject go = GameObject.FindGameObjectWithTag( "2dCamera" );
			if( go != null )
			{
				m_HudCam = go.GetComponent<Camera>();
			}
		}
		if( cam3d == null || m_HudCam == null )
		{
			return;
		}

		Vector3 screenPos = cam3d.WorldToScreenPoint( InitPos );
		Vector3 hudPos = m_HudCam.ScreenToWorldPoint( screenPos );
		float rate = ( LifeTime > 0.0f ) ? Mathf.Clamp01( m_Timer / LifeTime ) : 1.0f;
		hudPos.y += RiseHeight * rate;
		hudPos.z = transform.position.z;
		transform.position = hudPos;
	}
}
