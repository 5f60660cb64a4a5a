/*
 * Measures battle time in real seconds, leaving out time spent paused, and saves and restores it
 * through BattleSave. Pause and Resume add each stopped span to m_stopTime, which GetCurTime
 * subtracts.
 */
using UnityEngine;

public class BattleTime
{
	public class SaveData
	{
		public float CurTime;
	}
	
	private	float			m_startTime;
	private	float			m_stopTime;
	private	float			m_stopStartTime;
	private	bool			m_isPause;

	public SaveData saveData = null;
	
	public void SetStartTime()
	{
		m_startTime = Time.realtimeSinceStartup;
		m_stopTime = 0.0f;
		
		if ( m_isPause )
		{
			m_stopStartTime = Time.realtimeSinceStartup;
		}
		else
		{
			m_stopStartTime = 0.0f;
		}
	}
	
	public float GetCurTime()
	{
		// A pause still in progress is not subtracted: with a start of 10, 2 s already stopped and
		// a current time of 20, this gives 8.
		return (Time.realtimeSinceStartup - m_startTime - m_stopTime);
	}
	
	public bool IsPause()
	{
		return m_isPause;
	}

	public void Pause()
	{
		if ( m_isPause == false )
		{
			m_isPause = true;
			m_stopStartTime = Time.realtimeSinceStartup;
		}
	}

	public void Resume()
	{
		if ( m_isPause == true )
		{
			m_isPause = false;
			m_stopTime += Time.realtimeSinceStartup - m_stopStartTime;
		}
	}

	public void UpdateSaveData()
	{
		if ( saveData == null )
		{
			saveData = new SaveData();
		}

		saveData.CurTime = GetCurTime();

		if ( m_isPause )
		{
			// Removes the pause in progress: paused at 15, now 18, start 10 gives 8 − 3 = 5.
			saveData.CurTime -= Time.realtimeSinceStartup - m_stopStartTime;
		}

		BattleSave.s_BattleSaveData.BattleTimeSaveData = saveData;
	}

	public void RestoreSaveData()
	{
		saveData = BattleSave.s_BattleSaveData.BattleTimeSaveData;

		// Moves the start back so that GetCurTime immediately returns the saved value.
		m_startTime = Time.realtimeSinceStartup - saveData.CurTime;
		m_stopTime = 0.0f;

		if ( m_isPause )
		{
			m_stopStartTime = Time.realtimeSinceStartup;
		}
	}
}
