/*
 * Runs a strong ranged attack on m_curTarget. Its lead-in matches the melee version (delay,
 * cut-in, animation, receiver redirect, aura), with a single camera spot on the robo. When
 * OnShotAnim or OnLauncherAnim sets m_trg, it works out the fire origin and aim point. It then
 * picks motion and fire timings from the attack type, the weapon type and Double or Triple, and
 * passes them to a BattleSkillEffectStrongShot on this object. After that effect is gone and 0.7 s
 * have passed, it cleans up and finishes.
 */
using UnityEngine;

// 強攻攻撃 射撃
public class BattleSkillStrongShot : BattleSkillPointBase
{
    public BattleSkillStrongShot.StrongType SkillType;
	public float SkillDamage;

	enum SkillStep
	{
		Start,
		Cutin,
		RoboAnimation,
		Shot,
		ShotAfter,
		End,
	}

	SkillStep m_stepOnSkillExec = SkillStep.Start;
	float m_stepCnt;
	BattleSkillEffectStrongShot m_skillEffect;
	BattleSkillEffectStrongAura m_auraEffect;
	SsSprite m_skillCutIn;
	Vector3 m_defCameraPos;

	GameObject m_defAnimEventReceiveTarget;
	bool m_trg;

	protected override bool UpdateOnSkillExec()
	{
		switch(m_stepOnSkillExec)
		{
        case	SkillStep.Start:
			if(m_stepCnt >= 1.0f || ChainBurst != ChainBurstType.None)
			{
				m_stepCnt = 0.0f;
				m_stepOnSkillExec = SkillStep.Cutin;
			}
			else
			{
				m_stepCnt += Time.deltaTime;
			}
			break;

		case SkillStep.Cutin:
			if(ChainBurst == ChainBurstType.None)
			{
				m_skillCutIn = PopUpManager.Instance.SkillStart( this );
			}
			m_stepOnSkillExec = SkillStep.RoboAnimation;
			break;

		case SkillStep.RoboAnimation:
			if(m_skillCutIn && m_skillCutIn.IsPlaying())
			{
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL1 );

			Robo.RoboModel.Animator.enabled = true;
			Robo.RoboModel.Animator.speed = 1.0f;
			Robo.RoboModel.Animator.SetBool("Skill", true);

			RoboAnimEventReceiver event_receiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
			m_defAnimEventReceiveTarget = event_receiver.SendTarget;
			event_receiver.SendTarget = this.gameObject;

            // aura
			GameObject aura = BattleEffects.Skill( "SkillEffectStrongAura" );
            m_auraEffect = aura.GetComponent<BattleSkillEffectStrongAura>();
            m_auraEffect.Target = Robo.gameObject;
            m_auraEffect.CenterTrans = Robo.CenterTrans;
			if( SkillType == BattleSkillStrongShot.StrongType.Triple )
			{
				m_auraEffect.AddScale = float.Parse( BattleCommonParam.Get( BattleCommonParam.ParamType.RoboScale ) ) * 1.4f;
			}
			else
			{
				m_auraEffect.AddScale = float.Parse( BattleCommonParam.Get( BattleCommonParam.ParamType.RoboScale ) ) * 1.0f;
			}

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member )
			{
				BattleManager.BattleCamera.ResetCurSpot();
			}

			Vector3 pos = Robo.CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( pos, 30.0f, 0.12f );

			m_stepOnSkillExec = SkillStep.Shot;
			break;

		case SkillStep.Shot:
			if(m_trg)
			{
				// The effect component is added first and configured through Set once all its
				// values are computed.
				m_skillEffect = this.gameObject.AddComponent<BattleSkillEffectStrongShot>();

		        Vector3 fromPos = Robo.GetShotFireOriginalTrans( false ).position;

		        Vector3 toPos = m_curTarget.transform.position;

				// The target's root position is raised to the fire origin's height, so the shot
				// flies level.
				toPos.y = Robo.GetShotFireOriginalTrans( false ).position.y;

				BattleRaidRobo raidRobo = m_curTarget.GetComponent<BattleRaidRobo>();
				// Raid robos that have a center transform are aimed at that center, including its
				// height, instead of the levelled point.
				if( raidRobo && raidRobo.CenterTrans )
				{
					toPos = raidRobo.CenterTrans.position;
				}

				// ロケットパターン
				float moveDist = 0.0f;
				float moveTime = 0.0f;

				float fireTime = 0.0f;
				float moveDistRate = 1.0f;
		
		        if( Robo.AttackType == BattleRobo.RoboAttackType.Jyuugeki )
				{
					// Jyuugeki uses fixed values; Triple moves farther than Double (2.0 against
					// 1.4) with a rate of 1.8 against 1.0.
					if( SkillType == BattleSkillStrongShot.StrongType.Triple )
					{
						moveTime = 0.1f;
						moveDist = 2.0f;
						fireTime = 1.0f;
						moveDistRate = 1.8f;
					}
					else
					{
						moveTime = 0.1f;
						moveDist = 1.4f;
						fireTime = 1.0f;
						moveDistRate = 1.0f;
					}
				}
				else if( Robo.AttackType == BattleRobo.RoboAttackType.Syahou )
				{
					if( SkillType == BattleSkillStrongShot.StrongType.Triple )
					{
						switch( Robo.WeaponType )
						{
						case	BattleWeaponModel.WeaponType.Cannon:
							{
								int bulletNum = 3; // 撃つ本数
								// Worked example for the Triple cannon: 90/60 × 3 × 1.0 = 4.5
								// distance, and 4.5/3 − 0.01 = 1.49 time.
								moveDist = (90.0f / 60.0f * bulletNum) * 1.0f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.6f;
							}
							break;

						case	BattleWeaponModel.WeaponType.Rocket:
							{
								int bulletNum = 6; // 撃つ本数
								moveDist = (75.0f / 60.0f * bulletNum) * 0.666f;
								// moveDist/bulletNum reduces to base/60 × factor, so moveTime does
								// not depend on the bullet count. For a rocket it is 1.25 × 0.666
								// − 0.01 = 0.8225.
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.4f;
							}
							break;

						case	BattleWeaponModel.WeaponType.Missile:
							{
								int bulletNum = 24; // 撃つ本数
								// Missile: 1 × 24 × 0.25 = 6 distance and 0.25 − 0.01 = 0.24 time.
								moveDist = (60.0f / 60.0f * bulletNum) * 0.25f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.12f;
							}
							break;

						default:
							{
								int bulletNum = 9; // 撃つ本数
								// Any other weapon: 9 × 0.61 = 5.49 distance and 0.61 − 0.01 = 0.6
								// time.
								moveDist = (60.0f / 60.0f * bulletNum) * 0.61f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.24f;
							}
							break;
						}
					}
					else
					{
						// Double uses two thirds of the Triple bullet counts (2, 4, 16, 6). This
						// cuts moveDist by a third but leaves moveTime unchanged; a Double cannon
						// gets 3.0 distance and 1.49 time.
						switch( Robo.WeaponType )
						{
						case	BattleWeaponModel.WeaponType.Cannon:
							{
								int bulletNum = 2; // 撃つ本数
								moveDist = (90.0f / 60.0f * bulletNum) * 1.0f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.45f;
							}
							break;

						case	BattleWeaponModel.WeaponType.Rocket:
							{
								int bulletNum = 4; // 撃つ本数
								moveDist = (75.0f / 60.0f * bulletNum) * 0.666f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.25f;
							}
							break;

						case	BattleWeaponModel.WeaponType.Missile:
							{
								int bulletNum = 16; // 撃つ本数
								moveDist = (60.0f / 60.0f * bulletNum) * 0.25f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 0.97f;
							}
							break;

						default:
							{
								int bulletNum = 6; // 撃つ本数
								moveDist = (60.0f / 60.0f * bulletNum) * 0.61f;
								moveTime = (moveDist / bulletNum) - 0.01f;
								fireTime = 4.0f;
								moveDistRate = 1.09f;
							}
							break;
						}
					}
				}
				else
				{
					// The error is only logged, and execution continues with the default values.
					Debug.LogError( "invalid type : " + Robo.AttackType );
				}

		        m_skillEffect.Set( Robo,
							   m_curTarget,
							   fromPos,
							   toPos,
							   SkillDamage,
		                       SkillValueAdd,
							   moveTime,
							   moveDist,
							   fireTime,
							   moveDistRate );

				// カメラ演出
				Vector3 target_pos = m_curTarget.GetComponent<BattleChara>().CenterTrans.position;
				// Clears the robo spot set earlier and refocuses the camera on the target as the
				// shot fires.
				BattleManager.BattleCamera.ResetCurSpot();
				BattleManager.BattleCamera.AddSpot( target_pos, 20.0f, 0.07f );

				m_stepOnSkillExec = SkillStep.ShotAfter;
			}
			break;

		case SkillStep.ShotAfter:
			if( ! m_skillEffect )
			{
				if(m_stepCnt >= 0.7f)
				{
					// The counter is reset here, so End returns true on its first frame.
					m_stepCnt = 0.0f;

					Destroy( m_auraEffect.gameObject );
					RoboAnimEventReceiver f_event_receiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
					f_event_receiver.SendTarget = m_defAnimEventReceiveTarget;

					m_stepOnSkillExec = SkillStep.End;
				}
				else
				{
					m_stepCnt += Time.deltaTime;
				}
			}
			break;

		case	SkillStep.End:
			if(m_stepCnt >= 0.0f)
			{
				return true;
			}
			m_stepCnt += Time.deltaTime;
			break;
		}

		return false;
	}

	// アニメーター
	private void OnShotAnim()
	{
		// Events that arrive while the component is disabled or paused through SetWait are
		// ignored.
		if( ! enabled ||
			m_isWait )
		{
			return;
		}
		m_trg = true;
	}

	// アニメーター
	private void OnLauncherAnim()
	{
		if( ! enabled ||
			m_isWait )
		{
			return;
		}

		// Weapons other than missiles also play a launcher flash at the fire origin, facing its
		// forward direction; missiles only set the trigger.
		if( Robo.WeaponType != BattleWeaponModel.WeaponType.Missile )
		{
	        Transform origTrans = Robo.GetShotFireOriginalTrans( false );
	        Quaternion fireRotation = Quaternion.LookRotation( origTrans.forward );
	        BattleEffects.Play( "LauncherFire", origTrans.position, fireRotation );
		}
		m_trg = true;
	}

    public enum StrongType
    {
        Double,
        Triple,
    }
}
