/*
 * Runs a circular area skill that the player places by dragging, as a step machine called once per
 * frame. The Start step shows the circle navi, sets it on a forced or searched target, and
 * switches target touch colliders on. The MoveNavi step keeps the circle at a fixed offset from
 * the robo, lets a dragging player robo move it by casting the touch onto the floor, and rebuilds
 * the target list from the navi's collider contacts. The Exec step hands control to the derived
 * class until it reports done. CalcNaviPosition clamps every placement around m_basePos, so
 * m_basePos must be current before each call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 範囲スキルのベースクラス
/// ※攻撃範囲をプレーヤーからドラッグして指定するスキル。
/// </summary>
public abstract class BattleSkillCircleBase : BattleSkillBase
{
    /// <summary>
    /// The configured side; every use reads it through RealTargetType, which can swap it depending
    /// on the robo's type.
    /// </summary>
    public SkillTargetType TargetType;			// ターゲットタイプ.
	/// <summary>
	/// When false, enemy-side camps are left out of the initial search list and skipped when
	/// collecting circle hits.
	/// </summary>
	public bool            IncludeCampToTarget;	// キャンプもターゲットに含む？

	public GameObject Navi;			// ナビ.
	/// <summary>
	/// This is also the clamp radius in CalcNaviPosition. At zero or below, dragging is disabled,
	/// there is no minimum-distance push-out, and the circle sits on the robo.
	/// </summary>
	public float      SkillRange;	// ロボからスキル初期位置までの画面構成を考慮しない距離.
	/// <summary>
	/// Start sets the navi's X and Z scale to twice this value. CalcNaviPosition keeps the circle
	/// at least this far from the robo.
	/// </summary>
	public float      SkillRadius;	// スキル半径(サークルの半径).

	// スキルの為の内部状態.
	private SkillStep m_stepOnSkill;
	/// <summary>
	/// The robo position flattened to y 0.1. CalcNaviPosition clamps against it, and it is
	/// refreshed every MoveNavi frame.
	/// </summary>
	private Vector3   m_basePos;
	/// <summary>
	/// A child of the navi that records the colliders touching the circle. The Start step fetches
	/// and clears it, and IsHitCircle reads it.
	/// </summary>
	private ColliderEventReceiver m_colReceiver;
    /// <summary>
    /// The circle follows the robo: each MoveNavi frame places the navi at m_basePos plus this
    /// value, and only a floor hit from a drag changes it.
    /// </summary>
    private Vector3   m_naviOff;		// ナビペアレント(ロボ)からのオフセット距離.
	protected Vector3 m_circleSetPos;	// サークル位置.
	/// <summary>
	/// Seconds spent in MoveNavi. Once it reaches 0.1, a non-player robo stops waiting for input.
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
			// A robo that is neither BattlePlayerRobo nor BattleNpcRobo sees the sides mirrored:
			// Enemy becomes Player and Player becomes Enemy, while Both stays Both.
			SkillTargetType result = TargetType;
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
        // After the base setup, the navi's X and Z scale is set to the circle's diameter (a radius
        // of 2 gives 4), with Y left at 1.
        base.Start();

		// ナビのスケールを決める.
		Navi.transform.localScale = new Vector3(this.SkillRadius * 2.0f, 1.0f, this.SkillRadius * 2.0f );
	}
	/// <summary>
	/// 消滅時.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unity's implicit bool check skips a navi that is unassigned or already destroyed.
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
		// While the base marks a wait, the current step is frozen and the skill reports not
		// finished.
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

				// Clearing drops contacts left from an earlier activation, so the first MoveNavi
				// frame sees only current overlaps.
				m_colReceiver = Navi.GetComponentInChildren<ColliderEventReceiver>();
				m_colReceiver.Clear();

				// ターゲリング(ナビ初期位置)設定.
				GameObject target;
				// A forced target list supplies the initial spot from its first entry. Otherwise
				// GetTargetOnRange searches within SkillRange + SkillRadius.
				if (m_isForceTarget && m_targetList.Count > 0)
				{
					target = m_targetList[ 0 ];
				}
				else
				{
					target = GetTargetOnRange();
				}

				// キャンセル基礎位置.
				m_basePos      = this.Robo.gameObject.transform.position;
				// m_basePos must be set before the CalcNaviPosition call below, because that call
				// clamps against it. Fixing y at 0.1 keeps the circle just above the floor and
				// makes the distance effectively an XZ distance.
				m_basePos.y    = 0.1f;

				// サークル初期位置決定.
				if (target)
				{
					Navi.transform.position = target.transform.position;
				}
				else
				{
					Navi.transform.position = this.Robo.gameObject.transform.position;
				}

				// The navi is flattened to the same height as m_basePos before clamping, so the
				// height difference adds nothing to the squared distance.
				Navi.transform.position = new Vector3(
					Navi.transform.position.x,
					0.1f,
					Navi.transform.position.z);

				Navi.transform.position = CalcNaviPosition( Navi.transform.position );
				// The offset is recorded after clamping, so later frames keep the circle at this
				// spot relative to the robo.
				m_naviOff         = Navi.transform.position - this.Robo.gameObject.transform.position;
				m_circleSetPos = Navi.transform.position;	// サークル設置決定.

				// In PvP, the robo is not turned toward the circle in this step.
				if (!BattleManager.IsPVPSystem)
				{
					// プレーヤーはターゲットの方を向く.
					SetRoboForwardToNavi();
				}

				// Target touch colliders are switched on so the navi's receiver can register them.
				// OnAnyButtonPushLocal switches them off again.
				SetEnableTargetCol( true );	// コリジョンを有効にする.

				// Without a forced target, the list starts empty and CheckCharacterOnCircle
				// refills it from what the circle actually touches.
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
                if (
					IsTrigger() &&
					(this.GetTargetList().Count > 0 ||
					 this.Robo is BattlePlayerRobo))
				{
					// A trigger confirms only when something is in the circle, except for a player
					// robo, which may confirm with an empty list. That case still moves on to Exec
					// and only logs an error.
					OnAnyButtonPushLocal();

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
                    // After 0.1 seconds in this step, a non-player robo adds its CurSkillTarget
                    // and the call reports not finished. If it has no CurSkillTarget, the navi is
                    // hidden and the skill ends.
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
					// Each frame the circle follows the robo: the stored offset is re-applied to
					// the robo's current flattened position.
					m_basePos = this.Robo.gameObject.transform.position;
						
					m_basePos.y    = 0.1f;

					Navi.transform.position = m_basePos + m_naviOff;
					m_circleSetPos = Navi.transform.position;	// サークル設置決定.

					// プレーヤーの場合左右でナビが動く(スキル位置からスキルレンジ分動く事が出来る)
					if (this.Robo is BattlePlayerRobo &&
						this.SkillRange > 0 &&
						BattleTouch.IsDrag())
					{
						
						// Only a dragging player robo with a positive SkillRange can move the
						// circle. The touch point is cast from the main camera onto the
						// BattleFloor layer, up to 1000 units.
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

						// A hit counts only if it lies on BattleFloor below y 0.2. Without a hit,
						// the circle keeps its offset position for this frame.
						if (bHit)
						{
							// The hit point is clamped first. The offset is then updated so the
							// circle stays at this spot relative to the robo on later frames.
							Vector3 moveTo = new Vector3( hit.point.x, 0.1f, hit.point.z );
							Navi.transform.position = CalcNaviPosition( moveTo );
							// いろいろ座標情報を更新.
							m_naviOff       = Navi.transform.position - this.Robo.gameObject.transform.position;
							m_circleSetPos = Navi.transform.position;	// サークル設置決定.

							if (!BattleManager.IsPVPSystem&&
								this.Robo is BattlePlayerRobo)
							{
								SetRoboForwardToNavi();
							}
						}
					}
					// Time accumulates only while the target is being selected.
					m_timeOutCnt += Time.deltaTime;

					// ナビ内のプレイヤー・エネミーをチェックする.
					CheckCharacterOnCircle();
				}
			}
			break;
		case SkillStep.Exec:
			// The derived class runs the effect. Once it returns true, the next call reaches End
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

		// ターゲットレンジ取得.
		float range = GetTotalRange();

		// 敵側のターゲットを探す.
		if (this.RealTargetType == SkillTargetType.Enemy)
		{
			// Both always merges the full Enemy and Player lists, camps included, whatever
			// IncludeCampToTarget says.
			var list = (this.IncludeCampToTarget) ? BattleManager.EnemyList : BattleManager.EnemyRoboList;
			result = this.Robo.GetCharaOnRange(
				list,
				range,
				true);
		}
		else
		if (this.RealTargetType == SkillTargetType.Player)
		{
			var list = (this.IncludeCampToTarget) ? BattleManager.PlayerList : BattleManager.PlayerRoboList;
			result = this.Robo.GetCharaOnRange(
				list,
				range,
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
				range,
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
		// The search reach: the circle's center can go SkillRange out, plus its radius. For
		// example, 5 + 2 gives 7.
		return this.SkillRange + this.SkillRadius;
	}

	/// <summary>
	/// ターゲットに対してロボを向かせるためのQuaternion値を取得.
	/// </summary>
	/// <returns>The robo forward to target.</returns>
	public override Quaternion GetRoboForwardToTarget()
	{
		// The direction is taken on XZ only. If the navi sits right on the robo's position, the
		// normalized vector is zero and the robo keeps its current rotation.
		Vector3 vec = Navi.transform.position - this.Robo.gameObject.transform.position;
		vec.y = 0;	// 高低差は考慮しない.
		vec.Normalize();
		if (vec != Vector3.zero)
		{
			return Quaternion.LookRotation( vec );
		}
		return this.Robo.gameObject.transform.rotation;
	}

	/// <summary>
	/// キャンセルか攻撃が押された.
	/// </summary>
	protected override void OnAnyButtonPush()
	{
        // The base handling runs first; the local teardown then hides the navi and resets the
        // colliders and highlighting.
        base.OnAnyButtonPush();

		OnAnyButtonPushLocal();
	}
	/// <summary>
	/// キャンセルか攻撃が押された.
	/// </summary>
	private void OnAnyButtonPushLocal()
	{
		// Teardown shared by confirm, cancel, and the base button path. It hides the navi,
		// disables the target touch colliders, and turns off the filter layer on all characters.
		Navi.SetActive( false );

		SetEnableTargetCol( false );	// コリジョンを無効にする.

        AllCharaSetLayerOnFilter(false);
	}

	/// <summary>
	/// ナビ位置制限判定.
	/// </summary>
	private Vector3 CalcNaviPosition( Vector3 _moveTo )
	{
		Vector3 result;

		// Clamps a floor point into a ring around m_basePos. With SkillRange 5 and SkillRadius 2,
		// an offset of (6, 8) lies beyond 5 and becomes (3, 4), 5 units along the same direction.
		// An offset of (1, 0) lies inside the range but closer than 2, so it is pushed out to (2,
		// 0).
		float sqrLen = (_moveTo - m_basePos).sqrMagnitude;
		if (sqrLen < SkillRange * SkillRange)
		{
			result = _moveTo;
		}
		else
		{
			Vector3 vec = _moveTo - m_basePos;
			vec.y = 0;	// XZで運動.
			result = m_basePos + vec.normalized * SkillRange;
		}

		// The push-out applies only with a positive SkillRange. If the point is exactly on
		// m_basePos, the robo's forward gives the direction.
		if (sqrLen < SkillRadius * SkillRadius &&
			this.SkillRange > 0)
		{
			// サークル半径より近い位置.
			// ※バウンディングサークル同士のジレンマへの対応.

			Vector3 vec = _moveTo - m_basePos;
			vec.y = 0;	// XZで運動.
			if (vec.normalized == Vector3.zero)
			{
				vec = Robo.gameObject.transform.forward;
			}
			result = m_basePos + vec.normalized * SkillRadius;
		}

		return result;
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
		// The player side covers every PlayerList entry and the enemy side every EnemyList entry,
		// camps included. Each entry needs a BattleChara with a TouchCol that has a Collider.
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
	private void CheckCharacterOnCircle()
	{
		if (this.RealTargetType == SkillTargetType.Player ||
            this.RealTargetType == SkillTargetType.Both)
		{
			// Player-side hits are taken from PlayerRoboList only, so player camps never enter the
			// list here.
			foreach (GameObject chara in this.BattleManager.PlayerRoboList)
			{
				BattleChara bchara = chara.GetComponent<BattleChara>();
				// Dead characters and characters outside the circle are dropped. Adding or
				// removing a character toggles SetLayerOnFilter, so the highlight matches
				// m_targetList, and the Contains checks keep each character in the list at most
				// once.
				if (IsHitCircle( bchara.TouchCol.GetComponent<Collider>() ) &&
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

				// Enemy-side camps are skipped unless IncludeCampToTarget is set. The test matches
				// the exact BattleCamp type.
				if (!this.IncludeCampToTarget &&
					bchara.GetType() == typeof(global::BattleCamp))
				{
					continue;	// キャンプはターゲット外.
				}
				if (IsHitCircle(bchara.TouchCol.GetComponent<Collider>()) &&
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
		// The dialog's Yes button is enabled only while at least one target is inside the circle.
		if (this.SkillDialog)
		{
			this.SkillDialog.SetYesActive( m_targetList.Count > 0 );
		}
	}

	/// <summary>
	/// サークルとColliderがヒットしているかどうか.
	/// </summary>
	private bool IsHitCircle( Collider _col )
	{
		// Trigger contacts and collision contacts both count as inside. m_colReceiver is set only
		// once the Start step has run.
		return m_colReceiver.ColOnTriggerList.Contains( _col ) ||
			   m_colReceiver.ColOnCollisionList.Contains( _col );
	}

}
