/*
 * Base for skills that pick one target within SkillRange of the robo. UpdateOnSkill runs a step
 * machine. Start shows the range marker, chooses an initial target and draws lock-on markers.
 * SelectTarget re-tracks the candidates in range each frame and lets the player tap a candidate;
 * it then executes, auto-locks for non-player robos, or cancels. Exec delegates to the subclass's
 * UpdateOnSkillExec until it returns true, and End reports completion. GetTargetOnRange fills
 * m_rockEnableList with the in-range candidates, and that list decides which targets can be tapped
 * and which get sub markers.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class BattleSkillPointBase : BattleSkillBase {
	public enum SkillTargetType {
		Player,
		Enemy,
		Both,
	}
	public SkillTargetType TargetType;
	/// <summary>
	/// Camp objects become candidates only when this is set. With it off, the robo-only lists are
	/// used and touched camps are ignored.
	/// </summary>
	public bool IncludeCampToTarget;
	public bool IncludeSelfToTarget = true;
	public bool IgnoreWall = true;

	public GameObject Navi;
	public float SkillRange;

	enum SkillStep {	Start,	SelectTarget,	Exec,	End,	}
	SkillStep m_stepOnSkill;
	BattleChara m_touchTargetCache;
	/// <summary>
	/// These are the candidates currently in range, filled through the ref overload of
	/// GetCharaOnRange. The current target is kept only while it stays in this list.
	/// </summary>
	List<GameObject> m_rockEnableList = new List<GameObject>();
	public SkillTargetType RealTargetType {
		get {
			SkillTargetType _type = TargetType;
			// For robos that are neither player nor NPC, Enemy and Player are swapped, so each
			// side aims at its own opponents. Both is left unchanged.
			if (! (Robo is BattlePlayerRobo) && ! (Robo is BattleNpcRobo)) {
				switch (TargetType) {
				case SkillTargetType.Enemy: _type = SkillTargetType.Player; break;
				case SkillTargetType.Player: _type = SkillTargetType.Enemy; break;
				}
			}
			return _type;
		}
	}
	public override bool IsSelectTargetPhase() {
		return m_stepOnSkill == SkillStep.SelectTarget;
	}
	/// <summary>
	/// This aliases slot 0 of the shared m_targetList. The getter returns null on an empty list,
	/// and the setter appends when the list is empty.
	/// </summary>
	protected GameObject m_curTarget {
		get { return m_targetList.Count > 0 ? m_targetList[0] : null; }
		set { if(m_targetList.Count <= 0) m_targetList.Add( value ); else m_targetList[0] = value; }
	}


	protected override void Start() {
		base.Start();
		// The range marker's diameter is twice SkillRange on X and Z. For example, a range of 5
		// gives a scale of 10.
		if(Navi) Navi.transform.localScale = new Vector3(SkillRange*2.0f,1,SkillRange*2.0f);
	}
	protected override void OnDestroy() {
		base.OnDestroy();
		if(Navi) Navi.SetActive( false );
	}
	protected abstract bool UpdateOnSkillExec();
	protected float m_timeOutCnt;
	protected override bool UpdateOnSkill() {
		if(m_isWait) return false;
		bool _isEnd = false;
		switch(m_stepOnSkill) {
		case SkillStep.Start:
			if(Navi) {
				Navi.SetActive( true );
				Navi.transform.position = Robo.gameObject.transform.position;
				// The marker is pinned just above the ground plane at the robo's X and Z.
				Navi.transform.position = new Vector3(Navi.transform.position.x, 0.1f, Navi.transform.position.z);
			}
			if(m_curTarget == null) m_curTarget = GetTargetOnRange(false);
			if(SkillDialog) SkillDialog.SetYesActive( m_curTarget != null );
			UpdateRockonDisp();
			
			// 仮想パッドのカメラ基準の向きにしたかったので、PVPの時は変更しない
			if (! BattleManager.IsPVPSystem) {
				SetRoboForwardToTarget();
			}

			m_stepOnSkill = SkillStep.SelectTarget;
			break;
		case SkillStep.SelectTarget:
			// Execution needs the trigger plus either an existing target or a player robo.
			if(IsTrigger() && ( GetTargetList().Count > 0 || Robo is BattlePlayerRobo )) {
				OnAnyButtonPushLocal();
				m_stepOnSkill = SkillStep.Exec;
				if( GetTargetList().Count <= 0 ) Debug.LogError("あり得ない筈。。");
			} else if (!(Robo is BattlePlayerRobo) && m_timeOutCnt >= 0.1f) { 
				// 自動的に現在のターゲットにロックオン
				if (Robo.CurSkillTarget) {
					// The robo's chosen skill target is appended and false is returned, so the
					// dialog stays open for a later frame.
					m_targetList.Add(Robo.CurSkillTarget);
					return false; // スキルダイアログを閉じないように
				}
				else {
					Debug.LogError("あり得ない筈。。");
					OnAnyButtonPushLocal();
					return true;
				}
			} else if(IsCancelButtonPush() || ( !(Robo is BattlePlayerRobo) && m_timeOutCnt >= 0.1f )) {
				OnAnyButtonPushLocal();
				return true;
			}
			// This per-frame tracking is skipped on the frame the trigger moved the step to Exec.
			if( m_stepOnSkill == SkillStep.SelectTarget ) {
				if(Navi) {
					Navi.transform.position = Robo.gameObject.transform.position;
					Navi.transform.position = new Vector3(Navi.transform.position.x, 0.1f, Navi.transform.position.z);
				}
				GameObject o = GetTargetOnRange(false);
				if(m_curTarget) {
					// The current target is kept while it is still a candidate. Otherwise it
					// switches to the target the range search returned, which may be null.
					if( m_rockEnableList.Contains( m_curTarget ) == false ) m_curTarget = o;
				} else {
					m_curTarget = o;
				}
				UpdateRockonDisp();
				// A dead target is dropped, which also disables the dialog's Yes button below.
				if(m_curTarget != null && m_curTarget.GetComponent<BattleChara>().IsDead()) {
					m_curTarget = null;
				}
				if(Robo is BattlePlayerRobo) {
					BattleChara touchTarget = null;
					if(RealTargetType == SkillTargetType.Enemy || RealTargetType == SkillTargetType.Both) {
						touchTarget = BattleManager.GetTouchEnemy(1.0f, false, false);
						if(! IncludeCampToTarget && touchTarget != null && touchTarget.GetType() == typeof(BattleCamp)) touchTarget = null;
					}
					// With Both, the player touch result replaces the enemy one, even when it is
					// null.
					if(RealTargetType == SkillTargetType.Player || RealTargetType == SkillTargetType.Both) {
						touchTarget = BattleManager.GetTouchPlayer(false);
						if(! IncludeSelfToTarget && touchTarget == Robo) touchTarget = null;
					}
					// Only candidates in range are cached, so tapping a character out of range
					// leaves the current target unchanged.
					if(touchTarget != null && m_rockEnableList.Contains(touchTarget.gameObject)) m_touchTargetCache = touchTarget;
					if(BattleTouch.IsTapTrg() && m_touchTargetCache) {
						m_curTarget = m_touchTargetCache.gameObject;
						if ( ! BattleManager.IsPVPSystem && Robo is BattlePlayerRobo) {
							SetRoboForwardToTarget();
						}
					}
					// The cache is cleared on any tap or drag end, so each tap must follow a fresh
					// touch on a candidate.
					if(BattleTouch.IsTapTrg() || BattleTouch.IsDragEndTrg()) m_touchTargetCache = null;
				}
				// The non-player timeout counts only the frames spent selecting.
				m_timeOutCnt += Time.deltaTime;
				if(SkillDialog) SkillDialog.SetYesActive( m_curTarget != null );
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
	public override GameObject GetTargetOnRange() { return GetTargetOnRange(true); }
	/// <summary>
	/// With _checkOnly true, the overload without the list is used, so m_rockEnableList is
	/// untouched. The public override uses this mode.
	/// </summary>
	private GameObject GetTargetOnRange(bool _checkOnly) {
		GameObject ret = null;
		if(RealTargetType == SkillTargetType.Enemy) {
			List<GameObject> _targetList = new List<GameObject>();
			_targetList.AddRange( IncludeCampToTarget ? BattleManager.EnemyList : BattleManager.EnemyRoboList );
			if(! IncludeSelfToTarget) _targetList.Remove(Robo.gameObject);
			if (_checkOnly) {
				ret = Robo.GetCharaOnRange( _targetList, GetTotalRange(), IgnoreWall, false, false, false );
			} else {
				ret = Robo.GetCharaOnRange( _targetList, ref m_rockEnableList, GetTotalRange(), IgnoreWall, false, false, false );
			}
		} else if(RealTargetType == SkillTargetType.Player) {
			List<GameObject> _targetList = new List<GameObject>();
			_targetList.AddRange( IncludeCampToTarget ? BattleManager.PlayerList : BattleManager.PlayerRoboList );
			if(! IncludeSelfToTarget) _targetList.Remove(Robo.gameObject);
			if (_checkOnly) {
				ret = Robo.GetCharaOnRange( _targetList, GetTotalRange(), IgnoreWall, false, false, false );
			} else {
				ret = Robo.GetCharaOnRange( _targetList, ref m_rockEnableList, GetTotalRange(), IgnoreWall, false, false, false );
			}
		} else if(RealTargetType == SkillTargetType.Both) {
			List<GameObject> _targetList = new List<GameObject>();
			// Both always draws from the full lists, including camps and the robo itself, ignoring
			// the two include flags.
			_targetList.AddRange( BattleManager.EnemyList );
			_targetList.AddRange( BattleManager.PlayerList );
			if (_checkOnly) {
				ret = Robo.GetCharaOnRange( _targetList, GetTotalRange(), IgnoreWall, false, false, false );
			} else {
				ret = Robo.GetCharaOnRange( _targetList, ref m_rockEnableList, GetTotalRange(), IgnoreWall, false, false, false );
			}
		}
		return ret;
	}
	public override float GetTotalRange() {
		return SkillRange;
	}
	public override Quaternion GetRoboForwardToTarget() {
		if(m_curTarget != null) {
			Vector3 _vec = m_curTarget.transform.position - Robo.gameObject.transform.position;
			// Only yaw is taken. A target at the same X and Z gives a zero vector, so the robo
			// keeps its current rotation.
			_vec.y = 0;
			_vec.Normalize();
			if(_vec != Vector3.zero) return Quaternion.LookRotation(_vec);
		}
		return Robo.gameObject.transform.rotation;
	}
	protected override void OnAnyButtonPush() {
		base.OnAnyButtonPush();
		OnAnyButtonPushLocal();
	}
	private void OnAnyButtonPushLocal() {
		if(Navi) Navi.SetActive( false );
		DetachRockon();
		AllCharaSetLayerOnFilter(false);
	}
	/// <summary>
	/// Enables or disables the touch colliders of every character on the sides that RealTargetType
	/// covers.
	/// </summary>
	protected void SetEnableTargetCol(bool _enable) {
		if(RealTargetType == SkillTargetType.Player || RealTargetType == SkillTargetType.Both) {
			foreach(GameObject o in BattleManager.PlayerList) {
				BattleChara _chara = o.GetComponent<BattleChara>();
				_chara.TouchCol.GetComponent<Collider>().enabled = _enable;
			}
		}
		if(RealTargetType == SkillTargetType.Enemy || RealTargetType == SkillTargetType.Both) {
			foreach(GameObject o in BattleManager.EnemyList) {
				BattleChara _chara = o.GetComponent<BattleChara>();
				_chara.TouchCol.GetComponent<Collider>().enabled = _enable;
			}
		}
	}
	private void SetRoboForwardToTarget() {
		Robo.gameObject.transform.rotation = GetRoboForwardToTarget();
	}
	/// <summary>
	/// The main marker goes on the current target, and each other living candidate takes the first
	/// free sub marker. The filter layer is set on the current target and cleared on the other
	/// candidates, including dead ones.
	/// </summary>
	private void UpdateRockonDisp() {
		if ( ! (Robo is BattlePlayerRobo) ) return;
		BattlePlayerRobo robo = (BattlePlayerRobo)Robo;
		if(m_curTarget) {
			robo.MainRockon.Attach( robo.gameObject, m_curTarget, true );
			m_curTarget.GetComponent<BattleChara>().SetLayerOnFilter(true);
		} else {
			robo.MainRockon.Detach();
		}
		foreach(BattleRockon _rockon in robo.SubRockonList) { _rockon.Detach(); }
		foreach(GameObject _o in m_rockEnableList) {
			if( _o == m_curTarget ) continue;
			if(! _o.GetComponent<BattleChara>().IsDead()) {
				bool _isSet = false;
				foreach(BattleRockon _rockon in robo.SubRockonList) {
					if(! _rockon.IsAttach()) {
						_rockon.Attach( robo.gameObject, _o, true );
						_isSet = true;
						break;
					}
				}
				if(_isSet == false) Debug.LogError("増やしてください。");
			}
			_o.GetComponent<BattleChara>().SetLayerOnFilter(false);
		}
	}
	private void DetachRockon() {
		if ( ! (Robo is BattlePlayerRobo) ) return;
		BattlePlayerRobo robo = (BattlePlayerRobo)Robo;
		robo.MainRockon.Detach();
		foreach(BattleRockon _rockon in robo.SubRockonList) { _rockon.Detach(); }
	}
}
