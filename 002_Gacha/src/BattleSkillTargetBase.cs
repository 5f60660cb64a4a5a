/*
 * Base for skills whose targets are supplied from outside through Target or TargetList instead of
 * being searched in range. UpdateOnSkill first highlights the given targets other than the robo,
 * and enables Yes only when a living target exists. In Wait, it executes on trigger, auto-locks or
 * cancels for non-player robos after 0.1 seconds, and otherwise refreshes Yes and the timeout.
 * Exec runs the subclass's UpdateOnSkillExec until it returns true, and End reports completion.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BattleSkillTargetBase : BattleSkillBase {
	enum SkillStep {	Start,	Wait,	Exec,	End,	}
	SkillStep m_stepOnSkill;
	public GameObject Target {
		get { return m_targetList.Count > 0 ? m_targetList[0] : null; }
		set { if(m_targetList.Count <= 0) m_targetList.Add( value ); else m_targetList[0] = value; }
	}
	/// <summary>
	/// The setter copies into the existing m_targetList rather than replacing it, so Target and
	/// GetTargetList keep seeing the same list.
	/// </summary>
	public List<GameObject> TargetList {
		get { return m_targetList; }
		set {
			m_targetList.Clear();
			foreach(GameObject o in value) { m_targetList.Add( o ); }
		}
	}
	public override bool IsSelectTargetPhase() {
		return m_stepOnSkill == SkillStep.Wait;
	}


	protected override void Start() {
		base.Start();
	}
	protected abstract bool UpdateOnSkillExec();
	protected float m_timeOutCnt;
	protected override bool UpdateOnSkill() {
		if(m_isWait) return false;
		bool _isEnd = false;
		switch(m_stepOnSkill) {
		case SkillStep.Start:
			if(SkillDialog) SkillDialog.SetYesActive( GetTargetOnRange() != null );
			foreach(GameObject o in TargetList) {
				if(o && o != Robo.gameObject) o.GetComponent<BattleChara>().SetLayerOnFilter(true);
			}
			m_stepOnSkill = SkillStep.Wait;
			break;
		case SkillStep.Wait:
			if(IsTrigger() && ( GetTargetList().Count > 0 || Robo is BattlePlayerRobo )) {
				OnAnyButtonPushLocal();
				m_stepOnSkill = SkillStep.Exec;
				if( GetTargetList().Count <= 0 ) Debug.LogError("あり得ない筈。。");
			} else if (!(Robo is BattlePlayerRobo) && m_timeOutCnt >= 0.1f) { 
				// 自動的に現在のターゲットにロックオン
				if (Robo.CurSkillTarget) {
					// The robo's current skill target is appended and false is returned, so the
					// dialog stays open while Wait continues.
					m_targetList.Add(Robo.CurSkillTarget);
					return false; // スキルダイアログを閉じないように
				}
				else {
					Debug.LogError("あり得ない筈。。");
					OnAnyButtonPushLocal();
					// This sets the end flag, so this frame's call returns true and finishes the
					// skill without Exec.
					_isEnd = true;
				}
			} else if(IsCancelButtonPush() || (!(Robo is BattlePlayerRobo) && m_timeOutCnt >= 0.1f)) {
				OnAnyButtonPushLocal();
				_isEnd = true;
			} else {
				if(SkillDialog) SkillDialog.SetYesActive( GetTargetOnRange() != null );
				m_timeOutCnt += Time.deltaTime;
			}
			break;
		case SkillStep.Exec:
			if( UpdateOnSkillExec() ) {
				m_stepOnSkill = SkillStep.End;
			}
			break;
		case SkillStep.End:
			_isEnd = true;
			break;
		}

		return _isEnd;
	}
	/// <summary>
	/// Returns the first living target in list order, or null when every target is dead or the list
	/// is empty.
	/// </summary>
	public override GameObject GetTargetOnRange() {
		List<GameObject> _targetList = new List<GameObject>();
		foreach(GameObject _o in TargetList) {
			if(_o.GetComponent<BattleChara>().IsDead() == false) _targetList.Add( _o );
		}
		if(_targetList.Count > 0) return _targetList[0];
		return null;
	}
	/// <summary>
	/// Targets are given directly, so no distance limit applies.
	/// </summary>
	public override float GetTotalRange() {
		return float.MaxValue;
	}
	public override Quaternion GetRoboForwardToTarget() {
		return Robo.transform.rotation;
	}
	protected override void OnAnyButtonPush() {
		base.OnAnyButtonPush();
		OnAnyButtonPushLocal();
	}
	private void OnAnyButtonPushLocal() {
		AllCharaSetLayerOnFilter(false);
	}
}
