using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ポーズ制御.
/// Takes the OnPause / OnResume messages that the battle broadcasts with a PauseType. The global
/// CurPauseTypeGrobal collects every pause reason in effect (bit flags, so several nest). A Pauser
/// whose PauseType mask matches a reason freezes the engine-driven parts below it (Animator and
/// NavMeshAgent components, which it switches off and later back on); the scripts pause themselves
/// on the same messages. While IgnorePause is set (the PvP skill pause) the reason is recorded
/// but nothing is frozen.
/// </summary>
public class Pauser : MonoBehaviour
{
	//	全てのポーズ要因
	public static PauseType PauseTypeAll = (PauseType)( -1 );

	//	現在有効なポーズ要因（全体）
	public static PauseType CurPauseTypeGrobal = PauseType.None;

	//	ポーズを受けてもなにも止めない
	public static bool IgnorePause = false;

	//	このPauserが反応するポーズ要因
	public PauseType PauseType = PauseType.Default;

	//	このPauserで現在有効なポーズ要因
	private PauseType m_CurPauseType = PauseType.None;

	//	止めたもの
	private List<Behaviour> m_StopBehaviours = new List<Behaviour>();

	public bool IsPause()
	{
		return m_CurPauseType != PauseType.None;
	}

	public PauseType GetCurPauseType()
	{
		return m_CurPauseType;
	}

	void OnPause( PauseType type )
	{
		CurPauseTypeGrobal |= type;

		if( IgnorePause )
		{
			return;
		}
		if( ( type & PauseType ) == PauseType.None )
		{
			return;
		}

		bool wasPause = IsPause();
		m_CurPauseType |= ( type & PauseType );
		if( !wasPause )
		{
			Freeze();
		}
	}

	void OnResume( PauseType type )
	{
		CurPauseTypeGrobal &= ~type;

		if( ( type & PauseType ) == PauseType.None )
		{
			return;
		}
		if( !IsPause() )
		{
			return;
		}

		m_CurPauseType &= ~type;
		if( !IsPause() )
		{
			Melt();
		}
	}

	void OnDestroy()
	{
		// A destroyed Pauser gives back what it stopped.
		Melt();
	}

	private void Freeze()
	{
		m_StopBehaviours.Clear();
		foreach( Animator animator in GetComponentsInChildren<Animator>() )
		{
			if( animator.enabled )
			{
				animator.enabled = false;
				m_StopBehaviours.Add( animator );
			}
		}
		foreach( NavMeshAgent agent in GetComponentsInChildren<NavMeshAgent>() )
		{
			if( agent.enabled )
			{
				agent.enabled = false;
				m_StopBehaviours.Add( agent );
			}
		}
	}

	private void Melt()
	{
		foreach( Behaviour behaviour in m_StopBehaviours )
		{
			if( behaviour != null )
			{
				behaviour.enabled = true;
			}
		}
		m_StopBehaviours.Clear();
	}
}
