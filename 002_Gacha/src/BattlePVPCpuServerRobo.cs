/*
 * Runs a CPU PVP robot with the base enemy logic and broadcasts its state to other peers. Each
 * Update sends SetDestinationPVP when the NavMeshAgent destination changes, and SetAttackTarget
 * when the encoded shot target changes. Both are buffered RPCs, sent through RPCWork only while
 * the PVP network manager is alive and connected. The incoming RPC handlers here are empty, and
 * OnDead also broadcasts the death.
 */
using UnityEngine;


public class BattlePVPCpuServerRobo : BattleEnemyRobo
{
	Vector3 m_LastSendDestination = new Vector3();

	int m_AttaclTargetIndex = -1;


	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		
		
		m_kind = CharaKind.PVPEnemy;
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update ();

		// Comparing against the last sent value means only changes go out, not one RPC per frame.
		if (NavMeshAgent && NavMeshAgent.destination != m_LastSendDestination)
		{
			RPCWork("SetDestinationPVP", RPCMode.OthersBuffered, NavMeshAgent.destination);
			m_LastSendDestination = NavMeshAgent.destination;
		}

		int attackTargetId = -1;
		// The target id stays -1 unless a shot is in progress with a target. A change to -1 is
		// also broadcast.
		if (m_onShot == true && (m_shotTarget != null)) attackTargetId = BattlePVPPlayerRobo.ChangeObjectToTargetId(m_shotTarget);
		if (m_AttaclTargetIndex != attackTargetId)
		{
			RPCWork("SetAttackTarget", RPCMode.OthersBuffered, attackTargetId, transform.position);
			m_AttaclTargetIndex = attackTargetId;
		}
	}


	/// <summary>
	/// When not connected, the call is dropped silently and nothing is queued.
	/// </summary>
	private void RPCWork(string _name, RPCMode _mode, params object[] _args) {
		if(SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() && SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
			networkView.RPC(_name, _mode, _args);
		}
	}

	public void SetNetworkViewID(NetworkViewID viewID)
	{
		//ビジーモード中にnetworkView.viewIDの再設定（RPC受信）が起こるとネットワークハンドラでNullReferenceExceptionが起こるため回避
		networkView.viewID = viewID;
	}

	bool isSubCall = false;

	[RPC]
	protected override void OnDead()
	{
		// Already-dead robots are skipped. While isSubCall is set, a re-entrant OnDead during
		// base.OnDead runs the base logic without broadcasting again.
		System.Action onDeadStopSkill = () => {
			if(IsDead()){
				return;
			}
			if(!isSubCall){
				RPCWork("OnDead", RPCMode.OthersBuffered);
				isSubCall = true;
				base.OnDead();
				isSubCall = false;
			}else{
				base.OnDead();
			}
		};

		// During a robo skill, the death logic is handed to RoboSkillManager.ForceExit instead of
		// running at once.
		if(m_onSkill){
			BattleManager.RoboSkillManager.ForceExit(onDeadStopSkill);
		}else{
			onDeadStopSkill();
		}
	}

	[RPC]
	public virtual void SetAttackTarget(int index, Vector3 pos)
	{
	}

	[RPC]
	public virtual void SetDestinationPVP(Vector3 dest)
	{
	}
}
