/*
 * Drives the local player's robot in PVP and keeps other peers in sync. Update broadcasts
 * destination and attack-target changes. Static helpers encode a target GameObject as an int
 * (category × 1000 + list index) and decode it, swapping the player and enemy lists for ids from
 * the other side. Robo skills use a request, accept and reject handshake. OnRoboSkillRequest sends
 * the request out, or accepts it locally when not connected, and the accept and reject RPCs that
 * come back drive RoboSkillManager. The incoming SetAttackTarget and SetDestinationPVP handlers
 * are empty.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public class BattlePVPPlayerRobo : BattlePlayerRobo
{
	private Vector3 m_LastSendDestination = new Vector3();

	private int m_AttaclTargetIndex = -1;

	// Note:自分のターゲットが敵の場合は1000足しされます
	public const int TargetCatOff = 1000;
	/// <summary>
	/// The category is the thousands part of an id: Player gives 0–999, Enemy gives 1000–1999. List
	/// indices must stay below 1000 or they spill into the next category.
	/// </summary>
	public enum TargetCategory
	{
		Player = 0,
		Enemy  = 1,
	}

	protected override void Awake()
	{
		// parent.Awake
		base.Awake();
	}

	protected override void Start()
	{
		// parent.Start
		base.Start();
	}

	protected override void Update(){
		// parent.Update
		base.Update();

		// Only a changed destination is sent, so a stationary robot sends nothing.
		if (NavMeshAgent && NavMeshAgent.destination != m_LastSendDestination)
		{
			RPCWork("SetDestinationPVP", RPCMode.OthersBuffered, NavMeshAgent.destination);
			m_LastSendDestination = NavMeshAgent.destination;	//直後に送ったら中継で読んでくれない可能性を使用
		}

		int attackTargetId = -1;
		// -1 is sent whenever no shot is in progress, which clears the target on the receiver.
		if (m_onShot == true && (m_shotTarget != null)) attackTargetId = ChangeObjectToTargetId(m_shotTarget);
		
		//変更ターゲットに変更を通達する
		if (m_AttaclTargetIndex != attackTargetId)
		{
			//TO_SERVER
			RPCWork("SetAttackTarget", RPCMode.OthersBuffered, attackTargetId, transform.position);
			m_AttaclTargetIndex = attackTargetId;
		}
	}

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

	public static int ChangeObjectToTargetId(GameObject _targetObj)
	{
		// Player list entries win if an object is in both lists. For example, the third entry of
		// EnemyList gives 2 + 1000 = 1002. An object in neither list logs an error and returns -1.
		int targetId = -1;
		if (BattleManager.Instance.PlayerList.Contains(_targetObj))
		{
			targetId = BattleManager.Instance.PlayerList.IndexOf(_targetObj);
			targetId += (int)TargetCategory.Player * TargetCatOff;
		}
		else if (BattleManager.Instance.EnemyList.Contains(_targetObj))
		{
			targetId = BattleManager.Instance.EnemyList.IndexOf(_targetObj);
			targetId += (int)TargetCategory.Enemy * TargetCatOff;
		}
		else	//ターゲットがそもそもPvP上にいないと言う
		{
			Debug.LogError("invalid target : " + _targetObj.GetComponent<BattleChara>().GetType());
		}
		return targetId;
	}
	public static GameObject ChangeTargetIdToObject(int _targetId, bool _isMine)
	{
		GameObject targetObj = null;
		// Division splits the id; 1002 gives category 1, index 2. For -1, C# truncation gives
		// category 0, index -1, which the 0 <= check turns into null.
		int tCatId = _targetId / TargetCatOff;
		int tTargetId = _targetId % TargetCatOff;
		switch((TargetCategory)tCatId)
		{
		case TargetCategory.Player:
			if (0 <= tTargetId)
			{
				// True means the id was encoded on this peer, so the lists are used directly.
				// False means it came from the other peer, so Player looks up EnemyList and Enemy
				// looks up PlayerList.
				if (_isMine)
				{
					if (tTargetId < BattleManager.Instance.PlayerList.Count)
						targetObj = BattleManager.Instance.PlayerList[tTargetId];
				}
				else
				{
					if (tTargetId < BattleManager.Instance.EnemyList.Count)
						targetObj = BattleManager.Instance.EnemyList[tTargetId];
				}
			}
			break;
			
		case TargetCategory.Enemy:
			if (0 <= tTargetId)
			{
				if (_isMine)
				{
					if (tTargetId < BattleManager.Instance.EnemyList.Count)
						targetObj = BattleManager.Instance.EnemyList[tTargetId];
				}
				else
				{
					if (tTargetId < BattleManager.Instance.PlayerList.Count)
						targetObj = BattleManager.Instance.PlayerList[tTargetId];
				}
			}
			break;

		// Categories 2 and above, and negative ones from ids below -999, end up here and return
		// null.
		default:
			Debug.LogError("invalid targetCatId : " + tCatId);
			break;
		}
		return targetObj;
	}
	public static List<GameObject> ChangeTargetIdListToObjectList(int[] _targetIdList, bool _isMine)
	{
		// Ids that resolve to nothing are dropped, so the result can be shorter than the input
		// array.
		List<GameObject> targetObjList = new List<GameObject>();
		foreach(int id in _targetIdList){
			GameObject obj = ChangeTargetIdToObject(id, _isMine);
			if(obj){
				targetObjList.Add(obj);
			}
		}

		return targetObjList;
	}

	bool isSubCall = false;

	[RPC]
	protected override void OnDead()
	{
		// Skips robots that are already dead. isSubCall stops a re-entrant OnDead during
		// base.OnDead from broadcasting a second time.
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

		if(m_onSkill){
			BattleManager.RoboSkillManager.ForceExit(onDeadStopSkill);
		}else{
			onDeadStopSkill();
		}
	}

	[RPC]
	public void SetAttackTarget(int index, Vector3 pos)
	{
	}

	[RPC]
	public void SetDestinationPVP(Vector3 dest)
	{
	}

	[RPC]
	public void OnRoboSkillRequest(int[] _targetIdList, Vector3 _pos, Quaternion _rot) {
		// When connected, only the request is sent, and the outcome returns later as an accept or
		// reject RPC. Offline, it is accepted at once with the same data.
		if(SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() && SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
			networkView.RPC("OnRoboSkillRequest", RPCMode.OthersBuffered, _targetIdList, _pos, _rot);
		}else{
			//ローカルの場合はそのままのつもりで実行（統一性のため一度配列にしている）
			OnRoboSkillAccept(_targetIdList, _pos, _rot);
		}
	}

	/// <summary>
	/// Null or destroyed objects are skipped, but objects outside both lists still add -1, which
	/// the receiver resolves to nothing.
	/// </summary>
	public void OnRoboSkillRequest(List<GameObject> _targetList, Vector3 _pos, Quaternion _rot) {
		List<int> targetIdList = new List<int>();
		foreach(GameObject obj in _targetList){
			if(!obj){
				continue;
			}
			int id = ChangeObjectToTargetId(obj);
			targetIdList.Add(id);
		}
		OnRoboSkillRequest(targetIdList.ToArray(), _pos, _rot);
	}

	[RPC]
	public void OnRoboSkillAccept(int[] _targetIdList, Vector3 _pos, Quaternion _rot) {
		// Ids are decoded with isMine true, and the sent pose is applied before the manager runs
		// the skill.
		List<GameObject> targetObjList = ChangeTargetIdListToObjectList(_targetIdList, true);
		gameObject.transform.position = _pos;
		gameObject.transform.rotation = _rot;
		BattleManager.RoboSkillManager.AcceptPvpSkillExec(targetObjList);
	}

	[RPC]
	public void OnRoboSkillReject() {
		// Rejects the pending request and force-exits the presentation with no follow-up callback.
		BattleManager.RoboSkillManager.RejectPvpSkillExec();
		BattleManager.RoboSkillManager.ForceExit(null);
	}
}
