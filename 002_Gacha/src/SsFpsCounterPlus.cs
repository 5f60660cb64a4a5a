using UnityEngine;

/// <summary>
/// FPS表示（デバッグ用）.
/// Counts frames over UpdateInterval seconds and shows the rate in the top-left corner with a font
/// size that follows the screen height; BattleDebug lays its own text below it.
/// </summary>
public class SsFpsCounterPlus : MonoBehaviour
{
	public float UpdateInterval	= 0.5f;
	public int	 BaseFontSize	= 24;		//	高さ960での文字サイズ
	public bool  IsDisp			= true;

	private float	m_Accum		= 0.0f;
	private int		m_Frames	= 0;
	private float	m_TimeLeft	= 0.0f;
	private float	m_Fps		= 0.0f;

	public int GetFontSize()
	{
		return Mathf.Max( 1, (int)( BaseFontSize * Screen.height / 960.0f ) );
	}

	void Start()
	{
		m_TimeLeft = UpdateInterval;
	}

	void Update()
	{
		m_TimeLeft -= Time.deltaTime;
		m_Accum += ( Time.deltaTime > 0.0f ) ? 1.0f / Time.deltaTime : 0.0f;
		m_Frames++;

		if( m_TimeLeft <= 0.0f )
		{
			m_Fps = ( m_Frames > 0 ) ? m_Accum / m_Frames : 0.0f;
			m_TimeLeft = UpdateInterval;
			m_Accum = 0.0f;
			m_Frames = 0;
		}
	}

	void OnGUI()
	{
		if( !IsDisp ) return;
		GUI.Label( new Rect( 2, 2, Screen.width, GetFontSize() + 4 ), string.Format( "{0:F1} FPS", m_Fps ) );
	}
}
