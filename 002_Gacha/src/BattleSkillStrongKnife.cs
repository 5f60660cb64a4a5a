/*
 * Runs a strong melee attack on m_curTarget. After the delay and cut-in, it starts the robo's
 * "Skill" animation and points the animation event receiver at this object so that OnKnifeAnim can
 * set m_trg. It also spawns an aura and places camera spots on the robo and then the target. Once
 * m_trg is set, it adds a BattleSkillEffectStrongKnife component configured for Double or Triple.
 * When that component is gone and one more second has passed, it removes the aura, restores the
 * receiver's target and finishes.
 */
using UnityEngine;

// 強攻攻撃 ソード
public class BattleSkillStrongKnife : BattleSkillPointBase
{
    public BattleSkillStrongKnife.StrongType SkillType;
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
	BattleSkillEffectStrongKnife m_skillEffect;
	BattleSkillEffectStrongAura m_auraEffect;
	bool m_trg;

	GameObject m_defAnimEventReceiveTarget;

	SsSprite m_skillCutIn;
	Vector3 m_defCameraPos;

	protected override bool UpdateOnSkillExec()
	{
		switch(m_stepOnSkillExec)
		{
		case SkillStep.Start:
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
			// Unlike the buff skills, the wait for the cut-in happens inside the animation step.
			if(m_skillCutIn && m_skillCutIn.IsPlaying())
			{
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL1 );

			Robo.RoboModel.Animator.enabled = true;
			Robo.RoboModel.Animator.speed = 1.0f;
			Robo.RoboModel.Animator.SetBool("Skill", true);

			RoboAnimEventReceiver event_receiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
			// The previous SendTarget is saved and restored in ShotAfter. Without that restore,
			// the robo's animation events would stay routed to this object after the skill is
			// removed.
			m_defAnimEventReceiveTarget = event_receiver.SendTarget;
			event_receiver.SendTarget = this.gameObject;

            // aura
			GameObject aura = BattleEffects.Skill( "SkillEffectStrongAura" );
            m_auraEffect = aura.GetComponent<BattleSkillEffectStrongAura>();
            m_auraEffect.Target = Robo.gameObject;
            m_auraEffect.CenterTrans = Robo.CenterTrans;
			// Triple scales the aura to 1.4 times RoboScale and Double to 1.0 times; a RoboScale
			// of "2" gives 2.8 or 2.0.
			if( SkillType == BattleSkillStrongKnife.StrongType.Triple )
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
			Vector3 targetPos = m_curTarget.GetComponent<BattleChara>().CenterTrans.position;
			// Two spots are queued, first on the robo and then on the target, the second with a
			// shorter last argument.
			BattleManager.BattleCamera.AddSpot( pos, 50.0f, 0.18f );
			BattleManager.BattleCamera.AddSpot( targetPos, 50.0f, 0.08f );

			m_stepOnSkillExec = SkillStep.Shot;
			break;

		case SkillStep.Shot:
			// m_trg is set only by OnKnifeAnim, so this step waits for the animation event.
			if(m_trg)
			{
				// The effect is added to this same GameObject, and ShotAfter waits for the
				// component to be destroyed.
				m_skillEffect = this.gameObject.AddComponent<BattleSkillEffectStrongKnife>();
				if( SkillType == BattleSkillStrongKnife.StrongType.Triple )
				{
					// The two branches differ only in the multiplier and type passed: 1.4 with
					// Triple, or 1.2 with Double.
					m_skillEffect.Set( Robo,
									   m_curTarget, 
		                               SkillDamage,
		                               SkillValueAdd,
		                               Robo.HitNumOfOneMotion,
									   1.4f,
									   BattleSkillEffectStrongKnife.StrongType.Triple);
				}
				else
				{
					m_skillEffect.Set( Robo,
									   m_curTarget, 
		                               SkillDamage,
		                               SkillValueAdd,
		                               Robo.HitNumOfOneMotion,
									   1.2f,
									   BattleSkillEffectStrongKnife.StrongType.Double);
				}

				m_stepOnSkillExec = SkillStep.ShotAfter;
			}
			break;

		case SkillStep.ShotAfter:
			// The one-second count starts only after the effect component has been removed.
			// m_stepCnt has stayed at zero since the reset in Start.
			if( ! m_skillEffect )
			{
				if(m_stepCnt >= 1.0f)
				{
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
	private void OnKnifeAnim()
	{
		// Events that arrive while the component is disabled or paused through SetWait are
		// ignored, so they cannot fire the attack.
		if( ! enabled ||
			m_isWait )
		{
			return;
		}
		m_trg = true;
	}

    public enum StrongType
    {
        Double,
        Triple,
    }
}
