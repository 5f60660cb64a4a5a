using UnityEngine;

/// <summary>
/// 直進する弾.
/// Shot fires the bullet from where its owner placed it (local position) straight along its local
/// forward at Speed; it is shown while flying and goes inactive after LifeTime seconds. The owner
/// (a skill effect) reuses it once IsActive is false.
/// </summary>
public class MoveTo : MonoBehaviour
{
	public float Speed		= 200.0f;
	public float LifeTime	= 0.2f;

	private bool	m_IsActive	= false;
	private float	m_Timer		= 0.0f;
	private Renderer[] m_Renderers;

	void Awake()
	{
		m_Renderers = GetComponentsInChildren<Renderer>();
		SetDisp( false );
	}

	public bool IsActive()
	{
		return m_IsActive;
	}

	public void Shot()
	{
		m_IsActive	= true;
		m_Timer		= 0.0f;
		if( !gameObject.activeSelf )
		{
			gameObject.SetActive( true );
		}
		SetDisp( true );
	}

	void Update()
	{
		if( !m_IsActive ) return;

		transform.localPosition += Vector3.forward * Speed * Time.deltaTime;

		m_Timer += Time.deltaTime;
		if( m_Timer >= LifeTime )
		{
			m_IsActive = false;
			SetDisp( false );
		}
	}

	private void SetDisp( bool flg )
	{
		if( m_Renderers == null ) return;
		foreach( Renderer r in m_Renderers )
		{
			if( r ) r.enabled = flg;
		}
	}
}
