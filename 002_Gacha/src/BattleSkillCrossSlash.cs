/*
 * Runs an area slash skill as a per-frame state machine. After a pause and an optional cut-in, it
 * starts the robot's Skill animation, points the model's RoboAnimEventReceiver at this object, and
 * aims the camera at m_circleSetPos. OnKnifeAnim raises m_trg, which the Shot step polls before
 * spawning the damaging effect over m_targetList and slowing the field for 2 seconds. Once the
 * effect object is gone and 0.4 seconds more have passed, the receiver's earlier SendTarget is
 * restored and the method returns true.
 */
using UnityEngine;



//--------------------------------------------
// 全体攻撃
//--------------------------------------------
public class BattleSkillCrossSlash : BattleSkillCircleBase {
	public enum SkillDamageType {
		LowDamage,
		HighDamage,
	}

	enum SkillStep {
		Start,
		Cutin,
		RoboAnimation,
		Shot,
		ShotAfter,
		End,
	}
	
	public SkillDamageType SkillType;
	public float SkillDamage;
	
	SkillStep m_stepOnSkillExec;
	float m_stepCnt;
	
	BattleSkillEffectBullFang m_skillEffect;
	/// <summary>
	/// Raised by OnKnifeAnim. Shot waits on it, so the skill cannot leave Shot until that call
	/// arrives.
	/// </summary>
	bool m_trg = false;
	GameObject m_defAnimEventReceiveTarget;
	SsSprite m_skillCutIn;

	Vector3 m_defCameraPos;

	protected override bool UpdateOnSkillExec() {
		
		switch( m_stepOnSkillExec ) {
		  case SkillStep.Start:
			if( m_stepCnt >= 1.0f || ChainBurst != ChainBurstType.NotChain ) {
				m_stepCnt = 0;
				m_stepOnSkillExec = SkillStep.Cutin;
			}
			else {
				m_stepCnt += Time.deltaTime;
			}
			break;
		  
		  case SkillStep.Cutin:
			if( ChainBurst == ChainBurstType.NotChain ) {
				m_skillCutIn = PopUpManager.Instance.SkillStart(this);
			}
			m_stepOnSkillExec = SkillStep.RoboAnimation;
			break;

		  case SkillStep.RoboAnimation:
			if( m_skillCutIn && m_skillCutIn.IsPlaying() ) {
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL1 );
			
			Robo.RoboModel.Animator.enabled = true;
			Robo.RoboModel.Animator.speed = 1;
			Robo.RoboModel.Animator.SetBool("Skill", true);
			RoboAnimEventReceiver rare = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
			// The previous SendTarget is kept here so that ShotAfter can put it back before End.
			m_defAnimEventReceiveTarget = rare.SendTarget;
			rare.SendTarget = gameObject;

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member ) {
				BattleManager.BattleCamera.ResetCurSpot();
			}
			BattleManager.BattleCamera.AddSpot( m_circleSetPos, 40.0f, 0.08f );

			m_stepOnSkillExec = SkillStep.Shot;
			break;

		  case SkillStep.Shot:
			if( m_trg ) {
				GameObject goEffect = BattleEffects.Skill("SkillEffectBullFang");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectBullFang>();
				// HighDamage passes 0.11, 0.6 and 2.0 for the three tuning arguments, and
				// LowDamage passes 0.12, 0.4 and 1.4.
				m_skillEffect.Set( Robo.gameObject, m_targetList, SkillDamage, SkillValueAdd,
						SkillType == SkillDamageType.HighDamage ? 0.11f : 0.12f,
						SkillType == SkillDamageType.HighDamage ? 0.6f : 0.4f,
						m_circleSetPos,
						SkillType == SkillDamageType.HighDamage ? 2.0f : 1.4f );
				BattleManager.BattleFieldEffect.AddSlow( 2.0f );

				m_stepOnSkillExec = SkillStep.ShotAfter;
			}
			break;
		  
		  case SkillStep.ShotAfter:
			// Restoring the receiver waits until the effect object is destroyed and then 0.4
			// seconds more.
			if( !m_skillEffect ) {
				if( m_stepCnt >= 0.4f ) {
					RoboAnimEventReceiver restoreReceiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
					restoreReceiver.SendTarget = m_defAnimEventReceiveTarget;
					m_stepOnSkillExec = SkillStep.End;
				}
				else {
					m_stepCnt += Time.deltaTime;
				}
			}
			break;
		  
		  case SkillStep.End:
			if( m_stepCnt >= 0f ) {
				return true;
			}
			m_stepCnt += Time.deltaTime;
			break;
		}
		return false;
	}

	void OnKnifeAnim() {
		// Calls made while the component is disabled or while m_isWait is set leave m_trg
		// unchanged.
		if( !enabled || m_isWait ) {
			return;
		}
		m_trg = true;
	}
}
