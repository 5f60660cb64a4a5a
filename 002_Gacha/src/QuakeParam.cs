/*
 * Produces a decaying sine offset, one value per call: each Update returns the sine of an
 * advancing angle times a power that shrinks by a fixed step, for a set number of frames.
 */
using UnityEngine;

public class QuakeParam
{
	public enum DIR
	{
		WIDTH,
		HEIGHT,
	};

	int m_Frame;
	float m_Cycle;
	float m_Power;
	float m_Radius;
	float m_DecPower;

	public QuakeParam(int frame, float cycle, float power, float dec_power=0)
	{
		m_Frame = frame;
		m_Cycle = cycle;
		m_Power = power;
		m_Radius = 0;
		m_DecPower = dec_power;
	}

	public DIR Dir
	{
		get;
		set;
	}

	public void SetDecPower(float dec_power)
	{
		m_DecPower = dec_power;
	}

	//移動量
	public float Update()
	{
		float rm = 0;
		// A frame count of -1 never counts down, so the motion runs until replaced and IsEnd stays
		// false.
		if (m_Frame > 0 || m_Frame == -1) {
			//地震
			rm = Mathf.Sin(m_Radius) * m_Power;
			m_Radius += m_Cycle;
			m_Power -= m_DecPower;
			if( m_Power < 0 ) {
				m_Power = 0;
			}
			if( m_Frame > 0 ) {
				m_Frame--;
			}
		} else {
			//何もなし
			rm = 0;
		}
		return rm;
	}
	
	///終了
	public bool IsEnd()
	{
		return m_Frame == 0;
	}

}
