/*
 * Runs a defence buff on the casting robot as a per-frame state machine. The steps are a pause, an
 * optional cut-in, a camera spot on the caster, then the buff and a looping effect bound to the
 * robot, and finally a fixed 1.5-second wait before returning true. DefenceUpLow and DefenceUpHigh
 * write AddDefenceValue to the robot, while NoDamage writes NoDamageType instead. All three types
 * set the same buff timer.
 */
using UnityEngine;



//--------------------------------------------
// 指定したキャラの防御力を上げる
//--------------------------------------------
public class BattleSkillDefenceUp : BattleSkillTargetBase {
	public enum DefenceUpType {
		DefenceUpLow,
		DefenceUpHigh,
		NoDamage,
	}

	enum SkillStep {
		Start,
		Cutin,
		CutinWait,
		Play,
		PlayAfter,
		End,
	}

	public DefenceUpType SkillType;
	/// <summary>
	/// Buff duration before scaling by SkillValueAdd.
	/// </summary>
	public float AddDefenceTime;
	/// <summary>
	/// Written to the robot only by the two DefenceUp types.
	/// </summary>
	public float AddDefenceValue = 1f;
	
	SkillStep m_stepOnSkillExec;
	float m_stepCnt;
	
	BattleSkillEffectDefenceUp m_skillEffect;
	SsSprite m_skillCutIn;

	Vector3 m_defCameraPos;

	public float EffectScale = 1.0f;
	/// <summary>
	/// Used only by the NoDamage type, and blank by default.
	/// </summary>
	public BattleRobo.RoboAttackType NoDamageType = BattleRobo.RoboAttackType.blank;

	protected override bool UpdateOnSkillExec() {
		
		switch( m_stepOnSkillExec ) {
		  case SkillStep.Start:
			// Chained bursts skip the one-second pause and reset m_stepCnt for the later wait.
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
			m_stepOnSkillExec = SkillStep.CutinWait;
			break;

		  case SkillStep.CutinWait:
			if( m_skillCutIn && m_skillCutIn.IsPlaying() ) {
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL2 );
			
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member ) {
				BattleManager.BattleCamera.ResetCurSpot();
			}
			Vector3 offset = Robo.CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( offset, 50.0f, 0.18f );

			m_stepOnSkillExec = SkillStep.Play;
			break;

		  case SkillStep.Play:
			if( !BattleManager.BattleCamera.IsSetSpot() ) {
				// NoDamage leaves AddDefenceOnRoboSkill untouched, and the other two types leave
				// NoDamageTypeOnRoboSkill untouched.
				if( SkillType == DefenceUpType.NoDamage )
				{
					Robo.NoDamageTypeOnRoboSkill = NoDamageType;
				}
				else
				{
					Robo.AddDefenceOnRoboSkill = AddDefenceValue;
				}
				// Example: AddDefenceTime 10 with SkillValueAdd 1 gives a timer of 10.
				Robo.AddDefenceTimerOnRoboSkill = AddDefenceTime * SkillValueAdd;

				GameObject goEffect = BattleEffects.Skill("SkillEffectDefenceUp");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectDefenceUp>();
				switch( SkillType ) {
				  case DefenceUpType.DefenceUpLow:
					m_skillEffect.DefenceUp2dLoop = BattleEffects.Skill("fire_blue1_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE069_SKILL_06 );
					break;
				  case DefenceUpType.DefenceUpHigh:
					m_skillEffect.DefenceUp2dLoop = BattleEffects.Skill("fire_blue2_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE069_SKILL_06 );
					break;
				  // NoDamage is the only type that spawns a 3D loop as well as a 2D one, and it
				  // plays its own sound effect.
				  case DefenceUpType.NoDamage:
					m_skillEffect.DefenceUp3dLoop = BattleEffects.Skill("SkillEffectNoDamage");
					m_skillEffect.DefenceUp2dLoop = BattleEffects.Skill("skil_Defence_muteki_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE070_SKILL_07 );
					break;
				}
				m_skillEffect.Target = Robo.gameObject;
				m_skillEffect.CenterTrans = Robo.CenterTrans;
				m_skillEffect.AddScale = EffectScale;

				// A BindTarget is added if the effect object lacks one, so that the effect follows
				// the robot's position.
				BindTarget bind = goEffect.GetComponent<BindTarget>();
				if( !bind ) {
					bind = goEffect.AddComponent<BindTarget>();
				}
				bind.Target = Robo.gameObject.transform;
				bind.BindPos = true;

				// Any earlier defence effect on this robot is destroyed before the new one is
				// stored, so Robo.AddDefenceEffect refers only to the latest effect.
				if( Robo.AddDefenceEffect ) {
					Spawner.Destroy( Robo.AddDefenceEffect );
				}
				Robo.AddDefenceEffect = m_skillEffect.gameObject;
				
				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;
		  
		  case SkillStep.PlayAfter:
			if( m_stepCnt >= 1.5f ) {
				m_stepOnSkillExec = SkillStep.End;
			}
			else {
				m_stepCnt += Time.deltaTime;
			}
			break;
		  
		  case SkillStep.End:
			// m_stepCnt never goes negative, so End returns true on its first frame.
			if( m_stepCnt >= 0f ) {
				return true;
			}
			m_stepCnt += Time.deltaTime;
			break;
		}
		return false;
	}
}
