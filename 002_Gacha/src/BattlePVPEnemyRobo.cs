/*
 * Mirrors the opposing peer's robot locally. Like the CPU client mirror, it takes destination and
 * attack target ids over RPC and replays them in Update, and its AI list is cut down to three
 * types. It also arbitrates robo skills. OnRoboSkillRequest accepts or rejects a request.
 * OnRoboSkillAccept force-exits the current skill presentation, then places the robot at the sent
 * pose, starts the skill and, through the skill callback, echoes the acceptance to other peers. On
 * death it also starts the enemy defeat popup.
 */
using UnityEngine;
using System.Collections.Generic;



[RequireComponent(typeof(NetworkView))]
public class BattlePVPEnemyRobo : BattleEnemyRobo
{
	Vector3 m_LastRecvDestination = new Vector3();
	bool m_UpdateDestinationPVP = false;

	[System.NonSerialized]
	public bool IsTouchable = true;

	int m_AttaclTargetIndex = -1;

/// <summary>
	/// PVPバトルにおけるCPUのAIタイプリスト拡張
	/// </summary>
	public static List<BattleEnemyRobo.AIType> GetPVPAIList()
	{
		// Builds a new list on every call. Start assigns it to AIList before base.Start runs.
		List<BattleEnemyRobo.AIType> list = new List<BattleEnemyRobo.AIType>();
		list.Add(BattleEnemyRobo.AIType.HelpCamp);
		list.Add(BattleEnemyRobo.AIType.RunAwayHarf);
		list.Add(BattleEnemyRobo.AIType.ToNearPlayer);
		return list;
	}

	// Use this for initialization
	protected override void Start () {
		//AIの制限を設ける
		AIList = GetPVPAIList();

		// parent.Start
		base.Start ();

		m_kind = CharaKind.PVPEnemy;
		// Uses the same goal radius as player robots rather than the enemy default.
		m_navGoalRadius = BattlePlayerRobo.NavGoalRadius;
	}
	
	// Update is called once per frame
	protected override void Update () {
		// parent.Update
		base.Update ();

		if (m_isDead) return;
		if (m_isStop) return;
		if (m_stopMoveOnSkill) return;

		//基底クラスのAI処理をスルーさせる
		if (m_isRunPvpAI) return;

		//サーバーと同じ位置に移動してください
		if (NavMeshAgent.enabled == true)
		{
			// A received destination replaces the current path; otherwise an arrived agent has its
			// path cleared so m_onRun turns false.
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
			// Attacks only after arriving, so a target change that also set a destination waits
			// for the move.
			if (IsNavMeshAgentArrived() == true)				// 目的地に到着した(移動終了)
			{
				// False swaps lists because the id was encoded on the sender's side. For example,
				// 1002 resolves to PlayerList[2] here.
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


	private void RPCWork(string _name, RPCMode _mode, params object[] _args) {
		if(SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() && SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
			networkView.RPC(_name, _mode, _args);
		}
	}

	[RPC]
	protected override void OnDead()
	{
		// parent.OnDead
		base.OnDead();

		m_defeatCutin = PopUpManager.Instance.StartEnemyDefeat(EnemyId);
	}

	[RPC]
	public void SetAttackTarget(int index, Vector3 pos)
	{
		//攻撃ターゲットが
		//　存在しない状態（-1）を-1以外に設定した場合は目的地を設定してあげなければならない
		//　ただ、攻撃してくる＆待機中に攻撃相手の方向に向かせればモーションが繋がってほしい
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

	[RPC]
	public void OnRoboSkillRequest(int[] _targetIdList, Vector3 _pos, Quaternion _rot){
		// Rejects when this peer is the server and already has a PVP skill request pending, or
		// when this robot is dead. Otherwise it accepts.
		bool isAccept = true;
		if(BattleManager.RoboSkillManager.IsRequestingPvp && UnityEngine.Network.isServer){
			isAccept = false;
		}else if(IsDead()){
			isAccept = false;
		}

		if(isAccept){
			OnRoboSkillAccept(_targetIdList, _pos, _rot);
		}else{
			OnRoboSkillReject();
		}
	}

	[RPC]
	public void OnRoboSkillAccept(int[] _targetIdList, Vector3 _pos, Quaternion _rot) {

		// Runs when the skill presentation reaches this robot, and re-broadcasts the same ids and
		// pose to the other peers.
		System.Action funcOnEnemySkillExec = () => {	// ロボットへの演出完了コールバック
			if(SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() && SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
				RPCWork("OnRoboSkillAccept", RPCMode.OthersBuffered, _targetIdList, _pos, _rot);
			}
		};
		
		// Checks death again because it runs after ForceExit. Ids are resolved from the sender's
		// side, and the pose is applied before the skill starts.
		System.Action exec = () => {
			if(IsDead()){
				return;
			}
			List<GameObject> targetObjList = BattlePVPPlayerRobo.ChangeTargetIdListToObjectList(_targetIdList, false);
			gameObject.transform.position = _pos;
			gameObject.transform.rotation = _rot;
			StartRoboSkillBase();
			BattleManager.RoboSkillManager.SetRoboSkill(this, RoboSkillId, RoboSkillLevel, targetObjList, funcOnEnemySkillExec);
		};
		
		//演出管理にリクエスト中ならば拒否を送る
		if (BattleManager.RoboSkillManager.IsRequestingPvp){
			BattleManager.RoboSkillManager.RejectPvpSkillExec();
		}
		//演出管理を止める　※受諾判定は先に終る必要がある
		BattleManager.RoboSkillManager.ForceExit(exec);
	}

	[RPC]
	public void OnRoboSkillReject() {
		// Forwards the rejection to other peers; without a connection nothing happens.
		if(SingletonMonoBehaviour<PVPNetworkManager>.IsAlive() && SingletonMonoBehaviour<PVPNetworkManager>.Instance.isConnected() ){
			RPCWork("OnRoboSkillReject", RPCMode.OthersBuffered);
		}
	}

	/// <summary>
	/// While m_isRunPvpAI is false, a lethal hit is blunted first. For example, with HP 30 and
	/// damage 30, HP becomes 31 before the base call.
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

	protected override void OnDeadBomb(){
		base.OnDeadBomb();
		// Adds a burst sound on top of the base death explosion.
		SoundPlayer.PlaySE(Sound.SE.SE023_BTL_BURST1);
	}

	public override void OnRoboSkillStart ()
	{
		// Registers the skill with no targets or callback. The accept path uses StartRoboSkillBase
		// instead, so SetRoboSkill is not called twice.
		if(!EnableRoboSkill()){ return; }
		base.OnRoboSkillStart ();
		BattleManager.RoboSkillManager.SetRoboSkill(this, RoboSkillId, RoboSkillLevel, null, null);
	}

	private void StartRoboSkillBase()
	{
		// Runs only the base skill start; the caller registers the skill with its own target list.
		if(!EnableRoboSkill()){ return; }
		base.OnRoboSkillStart ();
	}

	void OnPVPEnemyDisconnected()
	{
		// From here on, Update stops mirroring and lethal damage is no longer capped.
		m_isRunPvpAI = true;
	}
	public void SetNetworkViewID(NetworkViewID viewID)
	{
		//ビジーモード中にnetworkView.viewIDの再設定（RPC受信）が起こるとネットワークハンドラでNullReferenceExceptionが起こるため回避
		networkView.viewID = viewID;
	}
}
