/*
 * Abstract MonoBehaviour base for battle skills. Update runs a three-step machine, Start → OnSkill
 * → End, calling the subclass's UpdateOnSkill every frame until it returns true, then removes the
 * component. It holds a target list that a subclass fills or a caller replaces through
 * SetForceTargetList. OnExec, OnCancel and OnOther set button flags that callers poll; OnExec and
 * OnOther also mark the skill as triggered and notify the robo. AllCharaSetLayerOnFilter switches
 * the filter layer on every live character in the manager's player, enemy and NPC lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// スキル基底
public abstract class BattleSkillBase : MonoBehaviour
{
	public BattleNormalRobo Robo;
	public BattleManager BattleManager;
	public int SkillId = 0;
	public int SkillLevel = 0;

	protected List<GameObject> m_targetList = new List<GameObject>();

	public List<GameObject> GetTargetList()
	{
		return m_targetList;
	}

	public void SetForceTargetList( List<GameObject> _targetList )
	{
		// The caller's list reference is stored as is, not copied, so later edits to it by the
		// caller show up here. The flag records that the targets came from outside.
		m_targetList = _targetList;
		m_isForceTarget = true;
	}

	public bool ContainsTarget( GameObject _target )
	{
		return m_targetList.Contains( _target );
	}

	public float SkillValueAdd = 1.0f;

	public void SetWait( bool _wait )
	{
		m_isWait = _wait;
	}
	public bool IsWait()
	{
		return m_isWait;
	}

	public YesNoSkillDialog SkillDialog;
	public ChainBurstType ChainBurst = ChainBurstType.None;
	public enum ChainBurstType
	{
	    None,
		First,
		Member,
		/// <summary>
		/// Both aliases share the value of None, so a check against None also matches NotChain and
		/// OFF.
		/// </summary>
		NotChain = None,	// the skill subclasses' names for None
		OFF = None,
	}

	public abstract bool IsSelectTargetPhase();

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
		switch(m_step)
		{
		// Start lasts exactly one frame before the skill body begins.
		case BaseStep.Start :
			m_step = BaseStep.OnSkill;
			break;

		case BaseStep.OnSkill :
			if( UpdateOnSkill() )
			{
				m_step = BaseStep.End;
			}
			break;

		case BaseStep.End :
			// Only this component is destroyed, not its GameObject, and Unity carries out the
			// destroy after the current update.
			Destroy( this );
			break;
		}
	}

	protected abstract bool UpdateOnSkill();

	public abstract GameObject GetTargetOnRange();
	public abstract float GetTotalRange();
	public abstract Quaternion GetRoboForwardToTarget();

	protected virtual void OnDestroy()
	{
	}

	protected void AllCharaSetLayerOnFilter( bool _set )
	{
		// プレイヤー
		foreach( GameObject playerCharaObj in BattleManager.PlayerList )
		{
			// Unity's bool check skips entries that are null or already destroyed. The
			// GetComponent result is not checked, so every live entry must carry a BattleChara.
			if( playerCharaObj )
			{
				BattleChara playerChara = playerCharaObj.GetComponent<BattleChara>();
				playerChara.SetLayerOnFilter( _set );
			}
		}

		// エネミー
		foreach( GameObject enemyCharaObj in BattleManager.EnemyList )
		{
			if( enemyCharaObj )
			{
				BattleChara enemyChara = enemyCharaObj.GetComponent<BattleChara>();
				enemyChara.SetLayerOnFilter( _set );
			}
		}

		// NPC
		foreach( GameObject npcCharaObj in BattleManager.NpcRoboList )
		{
			if( npcCharaObj )
			{
				BattleChara npcChara = npcCharaObj.GetComponent<BattleChara>();
				npcChara.SetLayerOnFilter( _set );
			}
		}
	}

	public bool IsExecButtonPush()
	{
		return isExec;
	}

	public bool IsCancelButtonPush()
	{
		return isCancel;
	}

	public bool IsOtherButtonPush()
	{
		return isOther;
	}

	public bool IsTrigger()
	{
		return isTrigger;
	}

	public virtual void OnExec()
	{
		isExec = true;

		// OnAnyButtonPush runs before OnTriggerSkill, so an override sees isExec already true but
		// isTrigger still false.
		OnAnyButtonPush();
		OnTriggerSkill();
	}

	public virtual void OnCancel()
	{
		isCancel = true;

		// Cancel does not trigger the skill: IsTrigger stays false and the robo is not notified.
		OnAnyButtonPush();
	}

	public virtual void OnOther()
	{
		isOther = true;

		OnAnyButtonPush();
		OnTriggerSkill();
	}

	protected virtual void OnAnyButtonPush()
	{
	}

	private void OnTriggerSkill()
	{
		isTrigger = true;

		// Robo must be assigned before OnExec or OnOther is called.
		Robo.OnRoboSkillTrigger();
	}

	private enum BaseStep
	{
		Start,
		OnSkill,
		End,
	}

	private BaseStep m_step = BaseStep.Start;

	protected bool m_isForceTarget = false;
	protected bool m_isWait = false;

	private bool isExec = false;
	private bool isCancel = false;
	private bool isOther = false;
	private bool isTrigger = false;
}
