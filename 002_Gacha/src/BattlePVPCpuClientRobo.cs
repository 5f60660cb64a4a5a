/*
 * Mirrors a CPU-controlled PVP robot on a receiving peer. The SetDestinationPVP and
 * SetAttackTarget RPCs only store a destination or target id and raise a flag. Update applies a
 * stored destination to the NavMeshAgent on the next frame. Once the agent has arrived, Update
 * turns the stored target id back into an object and fires at it. After OnPVPEnemyDisconnected
 * sets m_isRunPvpAI, Update returns right after base.Update and incoming damage is no longer
 * capped.
 */
using UnityEngine;


public class BattlePVPCpuClientRobo : BattleEnemyRobo
{
	Vector3 m_LastRecvDestination = new Vector3();
	bool m_UpdateDestinationPVP = false;

	[System.NonSerialized]
	public bool IsTouchable = true;

	int m_AttaclTargetIndex = -1;


	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		
		
		m_kind = CharaKind.PVPEnemy;
	}

	protected override void Update()
	{
		base.Update();

		if (m_isDead) return;
		if (m_isStop) return;
		if (m_stopMoveOnSkill) return;

		//基底クラスのAI処理をスルーさせる
		if (m_isRunPvpAI) return;

		//サーバーと同じ位置に移動してください
		if (NavMeshAgent.enabled == true)
		{
			// A freshly received destination replaces any current path. Without the flag, an
			// arrived agent has its path cleared, so m_onRun below turns false.
			if (m_UpdateDestinationPVP == true)
			{
				NavMeshAgent.ResetPath();
				NavMeshAgent.SetDestination(m_LastRecvDestination);
				m_UpdateDestinationPVP = false;
			}
			else if (IsNavMeshAgentArrived() == true)
			{
				NavMeshAgent.ResetPath();
			}
		}
		NavMeshAgent.speed = RunSpeed;	//※クライアント補間は0.2sec後に走るので必ず補間されて遅延する(クライアント補間の表示が終わったら初めて走り出したように見える)

		//ニュートンの変更
		m_onRun = NavMeshAgent.hasPath;
		if (m_onRun) {
			NavMeshAgent.radius = m_radiusOnMove;
			NavMeshAgent.avoidancePriority = m_navMeshPrio;
		} else {
			NavMeshAgent.radius = Mathf.Lerp(NavMeshAgent.radius, BattlePlayerRobo.RadiusOnWait, RadiusOnMoveFadeSpeed);
			NavMeshAgent.avoidancePriority = BattlePlayerRobo.NavMeshPriority;
		}

		//サーバーと同じ武器IDを狙って攻撃する
		if (m_AttaclTargetIndex >= 0)
		{
			// Shots wait until the agent has arrived, so a target set together with a new
			// destination is attacked only after reaching it.
			if (IsNavMeshAgentArrived() == true)				// 目的地に到着した(移動終了)
			{
				// Passing false swaps lists, because the id was built on the sender's side. For
				// example, 1002 decodes to category Enemy, index 2, which resolves to
				// PlayerList[2] here.
				GameObject attackTarget = BattlePVPPlayerRobo.ChangeTargetIdToObject(m_AttaclTargetIndex, false);
				if (attackTarget)
				{
					m_shotTarget = attackTarget;
					TurnToTarget(attackTarget);
					Shot(attackTarget);
				}
			}
		}
	}


	[RPC]
	protected override void OnDead()
	{
		base.OnDead();
	}

	[RPC]
	public void SetAttackTarget(int index, Vector3 pos)
	{
		// Only a change from no target (-1) to a valid index moves the robot to the sender's
		// position. Switching between two valid targets keeps the current path.
		if (m_AttaclTargetIndex < 0 && (0 <= index))
		{
			m_LastRecvDestination = pos;
			m_UpdateDestinationPVP = true;
		}
		m_AttaclTargetIndex = index;
	}

	[RPC]
	public void SetDestinationPVP(Vector3 dest)
	{
		m_LastRecvDestination = dest;
		m_UpdateDestinationPVP = true;
	}

	/// <summary>
	/// While m_isRunPvpAI is false, a hit that would kill is blunted first. For example, with HP 50
	/// and damage 80, HP becomes 81 before the base call.
	/// </summary>
	protected override void OnDamageAdd(int _damage, bool _damageDispOnDead = false, bool isBackAtack = false,
		                                bool isAdvantage = false, bool isDisadvantage = false)
	{
		// 他の人のロボとのダメージ判定はasync任せで良いんじゃぁないかい？大丈夫です　任せて
		if (m_isRunPvpAI == false && HP <= _damage)
		{
			//確実に死なないようにする　いらないと思うが念の為
			HP = _damage + 1;	
		}

		base.OnDamageAdd(_damage, _damageDispOnDead, isBackAtack, isAdvantage, isDisadvantage);
	}


	/// <summary>
	/// Sets m_isRunPvpAI, which makes Update stop mirroring and lets OnDamageAdd pass lethal damage
	/// through.
	/// </summary>
	void OnPVPEnemyDisconnected()
	{
		m_isRunPvpAI = true;
	}
	public void SetNetworkViewID(NetworkViewID viewID)
	{
		//ビジーモード中にnetworkView.viewIDの再設定（RPC受信）が起こるとネットワークハンドラでNullReferenceExceptionが起こるため回避
		networkView.viewID = viewID;
	}
}
