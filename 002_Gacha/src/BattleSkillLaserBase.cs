/*
 * Runs a drag-aimed laser skill as a per-frame step machine that aims a direction rather than
 * placing a point. The Start step shows the navi at the robo's fire origin on the floor, points it
 * toward a forced or searched target or along the robo's forward, and enables target touch
 * colliders. The MoveNavi step re-pins the navi to the fire origin each frame, turns it toward a
 * dragged floor point for a player robo, and rebuilds the target list from the navi's collider
 * contacts. On confirm, the derived UpdateOnSkillExec runs until it reports done. Confirm and
 * cancel both hide the navi, disable the colliders and clear highlighting.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 範囲スキルのベースクラス
/// ※攻撃範囲をプレーヤーからドラッグして指定するスキル。
/// </summary>
public abstract class BattleSkillLaserBase : BattleSkillBase
{
    /// <summary>
    /// The configured side. RealTargetType swaps it for robos that are neither player robos nor NPC
    /// robos.
    /// </summary>
    public SkillTargetType TargetType;          // ターゲットタイプ.
	/// <summary>
	/// When false, enemy-side camps are left out of the initial search and of laser hits.
	/// Player-side laser hits are not filtered by it.
	/// </summary>
	public bool            IncludeCampToTarget;	// キャンプもターゲットに含む？

	public GameObject Navi;         // ナビ.
	public float      SkillDamage;
	/// <summary>
	/// Start scales the navi's X by this value.
	/// </summary>
	public float      SkillWidthScale;       // 横スケール.
	/// <summary>
	/// Start scales the navi's Z by this value, and GetTotalRange uses it as the search range.
	/// </summary>
	public float      SkillHeightScale;     //  縦スケール.

	// スキルの為の内部状態.
	private SkillStep m_stepOnSkill;
    /// <summary>
    /// Fetched and cleared in the Start step; IsHitLaser reads its contact lists.
    /// </summary>
    private ColliderEventReceiver m_colReceiver;
    /// <summary>
    /// Set from the navi's forward on confirm, the same direction used to pick the targets.
    /// </summary>
    protected Vector3 m_laserVec;		// 攻撃方向.
	/// <summary>
	/// Seconds spent aiming. Once it reaches 0.1, a non-player robo stops waiting for input.
	/// </summary>
	protected float   m_timeOutCnt;

	/// <summary>
	/// Skill terget type.
	/// ※ロボ以外のターゲット(キャンプなど)を考慮したタイプ
	/// </summary>
	public enum SkillTargetType
	{
		Player,
		Enemy,
		Both,
	}

	/// <summary>
	/// スキルとしての初期フェイズ.
	/// </summary>
	private enum SkillStep
	{
		Start,		// 開始.
		MoveNavi,	// ナビを動かす.
		Exec,		// スキル実行(派生クラス).
		End,
	}

	/// <summary>
	/// スキル実行処理(派生クラス).
	/// </summary>
	protected abstract bool UpdateOnSkillExec();
	
	/// <summary>
	/// 実際のターゲットタイプ.
	/// </summary>
	public SkillTargetType RealTargetType
	{
		get
		{
			SkillTargetType result = TargetType;
			// Enemy and Player swap for a robo that is neither BattlePlayerRobo nor BattleNpcRobo;
			// Both is unchanged.
			if (!(this.Robo is BattlePlayerRobo) &&
				!(this.Robo is BattleNpcRobo))
			{
				switch (TargetType)
				{
				case SkillTargetType.Enemy:
					result = SkillTargetType.Player;
					break;
				case SkillTargetType.Player:
					result = SkillTargetType.Enemy;
					break;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// ターゲット選択フェイズ(ドラッグ中)かどうか.
	/// </summary>
	public override bool IsSelectTargetPhase()
	{
		return m_stepOnSkill == SkillStep.MoveNavi;
	}

	/// <summary>
	/// 開始時
	/// </summary>
	protected override void Start()
	{
        // After the base setup, the navi's X scale becomes the width and its Z scale the length,
        // with Y staying at 1.
        base.Start();

		// ナビのスケールを決める.
		Navi.transform.localScale = new Vector3( this.SkillWidthScale, 1, this.SkillHeightScale );
	}

	/// <summary>
	/// 消滅時.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The implicit bool check skips a navi that is unassigned or already destroyed.
		if (Navi)
		{
			Navi.SetActive( false );
		}
	}

	/// <summary>
	/// スキル状態毎処理.
	/// </summary>
	protected override bool UpdateOnSkill()
	{
		// While the base marks a wait, the step is frozen and the skill reports not finished.
		if (m_isWait)
		{
			return false;
		}
		switch (m_stepOnSkill)
		{
		case SkillStep.Start:
			{
				// スキル範囲をだす.
				Navi.SetActive( true );

				// Clearing drops contacts left from an earlier activation.
				m_colReceiver = Navi.GetComponentInChildren<ColliderEventReceiver>();
				m_colReceiver.Clear();

				// ターゲリング(ナビ初期位置)設定.
				GameObject target;
				// A forced target list gives the aim point from its first entry. Otherwise
				// GetTargetOnRange searches within SkillHeightScale.
				if (m_isForceTarget && m_targetList.Count > 0)
				{
					target = m_targetList[ 0 ];
				}
				else
				{
					target = GetTargetOnRange();
				}

				// ナビ初期方向決定.
				if (target)
				{
					// The aim uses the full vector to the target, height included.
					Vector3 vec = target.transform.position - this.Robo.gameObject.transform.position;
                    Navi.transform.rotation = Quaternion.LookRotation(vec.normalized);
				}
				else
				{
					Navi.transform.rotation = Quaternion.LookRotation( Robo.gameObject.transform.forward );
				}
				// The navi is placed at the robo's fire origin with its height replaced by 0.1.
				Navi.transform.position = GetShotFirePos(true);

				// Outside PvP, the robo takes the navi's rotation right away.
				if (!BattleManager.IsPVPSystem)
				{
					// プレーヤーはターゲットの方を向く.
					SetRoboForwardToNavi();
				}

				// Target touch colliders are switched on so the navi's receiver can register them;
				// OnAnyButtonPushLocal switches them off again.
				SetEnableTargetCol( true );	// コリジョンを有効にする.

				// Without a forced target, the list starts empty and CheckCharacterOnLaser refills
				// it from the laser's contacts.
				if (!m_isForceTarget)
				{
					// ターゲット情報が強制設定でない場合は一旦クリア.
					m_targetList.Clear();
				}
				m_stepOnSkill = SkillStep.MoveNavi;

			}
			break;
		case SkillStep.MoveNavi:
			{
				// ナビの移動.
              if (IsTrigger() &&
				  (this.GetTargetList().Count > 0 ||
				   this.Robo is BattlePlayerRobo))
				{
					// A trigger confirms when the laser covers a target, or at any time for a
					// player robo. An empty list still proceeds to Exec and only logs an error.
					OnAnyButtonPushLocal();

					m_laserVec = Navi.transform.forward;
					m_stepOnSkill = SkillStep.Exec;
					if (this.GetTargetList().Count <= 0)
					{
						Debug.LogError( "あり得ない筈。。" );
					}
				}
				else
                    // プレーヤーはキーで倒せるので継続して攻撃判定する.
                if (!(this.Robo is BattlePlayerRobo) &&
                     m_timeOutCnt >= 0.1f)
                {
                    // After 0.1 seconds, a non-player robo adds its CurSkillTarget and the call
                    // reports not finished. If it has no CurSkillTarget, the navi is hidden and
                    // the skill ends.
                    if (this.Robo.CurSkillTarget)
                    {
                        this.m_targetList.Add(this.Robo.CurSkillTarget);
                        return false;
                    }
                    else
                    {
                        Debug.LogError("あり得ない筈。。");
                        OnAnyButtonPushLocal();
                        return true;
                    }
                }
                else
                    if (IsCancelButtonPush() ||
                        !(this.Robo is BattlePlayerRobo) &&
                        m_timeOutCnt >= 0.1f)
                {
					// Cancel hides the navi and ends the skill without reaching Exec.
					OnAnyButtonPushLocal();
					return true;
				}
				if (m_stepOnSkill == SkillStep.MoveNavi)
				{
                        // The fire origin moves with the robo, so the laser's start is re-pinned
                        // each frame while its rotation is kept.
                        Navi.transform.position = GetShotFirePos(true);

                    // プレーヤーの場合ドラッグ位置の方向にナビを向ける.
                    if(this.Robo is BattlePlayerRobo && 
						BattleTouch.IsDrag())
						{
						
						// Only a dragging player robo can aim. The touch point is cast from the
						// main camera onto BattleFloor up to 1000 units, and hits at or above y
						// 0.2 are ignored.
						Vector3 sp = (Vector3)BattleTouch.GetTouchPos();

						Ray     ray = UnityEngine.Camera.main.ScreenPointToRay( sp );
						RaycastHit hit;
						System.Single dist = 1000;
						int layer = 1 << LayerMask.NameToLayer( "BattleFloor" );
						bool bHit = false;
						if(Physics.Raycast( ray, out hit, dist, layer))
						{
							// 床がヒットしたか？
							if (hit.point.y < 0.2f && hit.collider.gameObject.layer == LayerMask.NameToLayer( "BattleFloor" ))
							{
								bHit = true;
							}
						}

						if (bHit)
						{
							// 方向設定.
							Vector3 forward = hit.point - this.Robo.transform.position;
							// Aiming is on XZ, from the robo to the hit point. A point right under
							// the robo gives a zero vector and leaves the rotation as it was.
							forward.y = 0;
							forward.Normalize();
							if (forward != Vector3.zero)
							{
								Quaternion rot = Quaternion.LookRotation( forward );
								Navi.transform.rotation = rot;

								if (!BattleManager.IsPVPSystem&&
									this.Robo is BattlePlayerRobo)
								{
									SetRoboForwardToNavi();
								}
							}
						}
					}

					// Time accumulates only while aiming.
					m_timeOutCnt += Time.deltaTime;

					// ナビ(レーザー)内のプレイヤー・エネミーをチェックする.
					CheckCharacterOnLaser();
				}
			}
			break;
		case SkillStep.Exec:
			// The derived class runs the laser. Once it returns true, the next call reaches End
			// and reports the skill finished.
			if (UpdateOnSkillExec())
			{
				m_stepOnSkill = SkillStep.End;
			}
			break;
		case SkillStep.End:
			return true;	// 終了！.
		}
		return false;
	}


	/// <summary>
	/// 範囲内にいるターゲット(基本NPC)を取得する.
	/// </summary>
	public override GameObject GetTargetOnRange()
	{
		GameObject result = null;

		// 敵側のターゲットを探す.
		if (this.RealTargetType == SkillTargetType.Enemy)
		{
			// Both merges the full Enemy and Player lists, camps included.
			var list = (IncludeCampToTarget) ? BattleManager.EnemyList : BattleManager.EnemyRoboList;
			result = this.Robo.GetCharaOnRange(
				list,
				GetTotalRange(),	// ターゲットレンジ取得.
				true);
		}
		else
		if (this.RealTargetType == SkillTargetType.Player)
		{
			var list = (IncludeCampToTarget) ? BattleManager.PlayerList : BattleManager.PlayerRoboList;
			result = Robo.GetCharaOnRange(
				list,
				GetTotalRange(),	// ターゲットレンジ取得.
				true);
		}
		else
		if (this.RealTargetType == SkillTargetType.Both)
		{
			var ary = new List<GameObject>();
			ary.AddRange( BattleManager.EnemyList );
			ary.AddRange( BattleManager.PlayerList );

			result = this.Robo.GetCharaOnRange(
				ary,
				GetTotalRange(),	// ターゲットレンジ取得.
				true);
		}

		return result;
	}

	/// <summary>
	/// ターゲット地点までの全体距離を取得.
	/// ※ターゲットがロボならロボ中央。キャンプならキャンプ中央までの距離.
	/// </summary>
	public override float GetTotalRange()
	{
		// The search reach equals the navi's Z scale. For example, a SkillHeightScale of 8
		// searches up to 8 units away.
		return SkillHeightScale;
	}

	/// <summary>
	/// ターゲットに対してロボを向かせるためのQuaternion値を取得.
	/// </summary>
	/// <returns>The robo forward to target.</returns>
	public override Quaternion GetRoboForwardToTarget()
	{
		// The robo takes the navi's full rotation, so SetRoboForwardToNavi makes it face along the
		// laser.
		return this.Navi.transform.rotation;
	}

	/// <summary>
	/// キャンセルか攻撃が押された.
	/// </summary>
	protected override void OnAnyButtonPush()
	{
        base.OnAnyButtonPush();

		OnAnyButtonPushLocal();
	}
	/// <summary>
	/// キャンセルか攻撃が押された.
	/// </summary>
	private void OnAnyButtonPushLocal()
	{
		// Teardown shared by confirm, cancel, and the base button path. It hides the navi,
		// disables the target touch colliders, and clears the filter layer on all characters.
		Navi.SetActive( false );

        SetEnableTargetCol( false );	// コリジョンを無効にする.

		AllCharaSetLayerOnFilter( false );
    }

    /// <summary>
    /// プレーヤーロボをターゲットの方向に向ける.(次のフレームまで待つようになってしまう為)
    /// </summary>
    private void SetRoboForwardToNavi()
	{
		Robo.gameObject.transform.rotation = GetRoboForwardToTarget();
	}

	/// <summary>
	/// ターゲットのコリジョンを有効にする.
	/// </summary>
	protected void SetEnableTargetCol( bool _enable )
	{
		// Every entry on the chosen side must have a BattleChara with a TouchCol that has a
		// Collider.
		if (this.RealTargetType == SkillTargetType.Player ||
            this.RealTargetType == SkillTargetType.Both)
		{
			foreach( GameObject chara in this.BattleManager.PlayerList )
			{
				BattleChara bchara = chara.GetComponent<BattleChara>();
				bchara.TouchCol.GetComponent<Collider>().enabled = _enable;
			}
		}
		if (this.RealTargetType == SkillTargetType.Enemy ||
            this.RealTargetType == SkillTargetType.Both)
		{
			foreach (GameObject chara in this.BattleManager.EnemyList)
			{
				BattleChara bchara = chara.GetComponent<BattleChara>();
				bchara.TouchCol.GetComponent<Collider>().enabled = _enable;
			}
		}
	}

	/// <summary>
	/// ナビ内のプレイヤー・エネミーをチェックする.
	/// </summary>
	private void CheckCharacterOnLaser()
	{
		if (this.RealTargetType == SkillTargetType.Player ||
            this.RealTargetType == SkillTargetType.Both)
		{
			// Player-side hits come from all of PlayerList, with no camp filter, unlike the enemy
			// side.
			foreach (GameObject chara in this.BattleManager.PlayerList)
			{
				BattleChara bchara = chara.GetComponent<BattleChara>();
				// Dead characters and characters outside the laser are dropped. Each add or remove
				// toggles SetLayerOnFilter, so the highlight tracks m_targetList, and the Contains
				// checks keep each character in the list at most once.
				if (IsHitLaser( bchara.TouchCol.GetComponent<Collider>() ) &&
					!bchara.IsDead())
				{
					if (!m_targetList.Contains( chara ))
					{
						bchara.SetLayerOnFilter( true );
						m_targetList.Add( chara );
					}
				}
				else
				{
					if (m_targetList.Contains( chara ))
					{
						bchara.SetLayerOnFilter( false );
						m_targetList.Remove( chara );
					}
				}
			}
		}
		if (this.RealTargetType == SkillTargetType.Enemy ||
            this.RealTargetType == SkillTargetType.Both)
		{
			foreach (GameObject chara in this.BattleManager.EnemyList)
			{
				BattleChara bchara = chara.GetComponent<BattleChara>();

                // Enemy-side camps are skipped unless IncludeCampToTarget is set; the test matches
                // the exact BattleCamp type.
                if (!this.IncludeCampToTarget &&
					bchara.GetType() == typeof(global::BattleCamp))
				{
					continue;	// キャンプはターゲット外.
				}
				if (IsHitLaser(bchara.TouchCol.GetComponent<Collider>()) &&
					!bchara.IsDead())
				{
					if (!m_targetList.Contains(chara))
					{
						bchara.SetLayerOnFilter(true);
						m_targetList.Add(chara);
					}
				}
				else
				{
					if (m_targetList.Contains(chara))
					{
						bchara.SetLayerOnFilter(false);
						m_targetList.Remove(chara);
					}
				}
			}
		}
		// The dialog's Yes button is enabled only while the laser covers at least one target.
		if (this.SkillDialog)
		{
			this.SkillDialog.SetYesActive( m_targetList.Count > 0 );
		}
	}

	/// <summary>
	/// レーザーとColliderがヒットしているかどうか.
	/// </summary>
	private bool IsHitLaser( Collider _col )
	{
		// Trigger contacts and collision contacts both count as hits. m_colReceiver is set only
		// once the Start step has run.
		return m_colReceiver.ColOnTriggerList.Contains( _col ) ||
			   m_colReceiver.ColOnCollisionList.Contains( _col );
	}

	/// <summary>
	/// 射撃開始位置取得.
	/// </summary>
	protected Vector3 GetShotFirePos( bool _onFloor = false )
	{
        // Takes the fire origin's position. With _onFloor, the height is replaced, so (2, 1.5, 3)
        // becomes (2, 0.1, 3).
        Vector3 result = this.Robo.GetShotFireOriginalTrans(false).position;
		if (_onFloor)
		{
			result.y = 0.1f;
		}

		return result;
	}

}
