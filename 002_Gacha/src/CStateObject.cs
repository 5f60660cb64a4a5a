/*
 * Base for deferred state machines. SetNextState only queues a state. The next UpdateState applies
 * it, saves the previous state in m_stateLast, resets the timer and returns true. Otherwise
 * UpdateState adds dt to the timer. The back state is a separate slot that transitions never
 * touch.
 */
using UnityEngine;

public class CStateObject : MonoBehaviour
{
	public const int STATE_NONE			= -1;

	protected float m_stateTimer = 0;
	protected int m_state = STATE_NONE;
	protected int m_stateLast = STATE_NONE;
	protected int m_stateNext = STATE_NONE;
	protected int m_stateBack = STATE_NONE;
	
	public static CStateObject CreateObject(
		string objname)
	{
		GameObject obj = new GameObject(objname);
		CStateObject stobj = obj.AddComponent<CStateObject>();
		return stobj;
	}
	
	protected void ClearState()
	{
		m_state		 = STATE_NONE;
		m_stateLast	 = STATE_NONE;
		m_stateNext	 = STATE_NONE;
		m_stateBack  = STATE_NONE;
		m_stateTimer = 0;
	}

	protected bool UpdateState(float dt)
	{
		bool chenge_state = false;
		if (m_stateNext != STATE_NONE) {
			m_stateLast = m_state;
			m_state = m_stateNext;
			m_stateNext = STATE_NONE;
			m_stateTimer = 0.0f;
			chenge_state = true;
		}
		else {
			m_stateTimer += dt;
			// This keeps the float small enough to stay precise; after the wrap the timer remains
			// above 900000.
			if(m_stateTimer > 1000000.0f) {
				m_stateTimer -= 100000.0f;
			}
		}
		return chenge_state;
	}
	
	protected void SetNextState(int state)
	{
		m_stateNext = state;
	}
	protected void SetBackState(int state)
	{
		m_stateBack = state;
	}
	protected void ClearBackState()
	{
		m_stateBack = STATE_NONE;
	}
	
	/// <summary>
	/// This is true from the call to UpdateState that applied a change, or from ClearState, until
	/// the next call adds a positive dt.
	/// </summary>
	public bool IsChangeState()
	{
		return (m_stateTimer <= 0.0f);
	}
	
	public int GetState()
	{
		return m_state;
	}
	public int GetLastState()
	{
		return m_stateLast;
	}
	public int GetNextState()
	{
		return m_stateNext;
	}
	public int GetBackState()
	{
		return m_stateBack;
	}
	public float GetStateTimer()
	{
		return m_stateTimer;
	}
}
