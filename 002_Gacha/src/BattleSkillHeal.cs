/*
 * Runs a single-target HP heal as a state machine polled once per frame through UpdateOnSkillExec.
 * The steps are a pause, an optional cut-in, a camera spot on Target, then the heal and its green
 * effect, and a wait that lasts until the effect object is destroyed plus 0.5 seconds. The heal is
 * always applied at once against the target's MAXHP, with no deferred callback.
 */
using UnityEngine;



//--------------------------------------------
// 指定したキャラをHP回復
//--------------------------------------------
public class BattleSkillHeal : BattleSkillTargetBase {
	public enum HealType {
		HealLow,
		HealHigh,
	}

	enum SkillStep {
		Start,
		Cutin,
		CutinWait,
		Play,
		PlayAfter,
		End,
	}
	
	public HealType SkillType;
	/// <summary>
	/// Percentage of the target's MAXHP to restore, before scaling by SkillValueAdd.
	/// </summary>
	public int HealValue;
	
	SkillStep m_stepOnSkillExec;
	float m_stepCnt;
	
	BattleSkillEffectHeal m_skillEffect;
	SsSprite m_skillCutIn;

	Vector3 m_defCameraPos;

	public float EffectScale = 1.0f;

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
			// With no cut-in, as for chained bursts, this step goes on in the same frame.
			if( m_skillCutIn && m_skillCutIn.IsPlaying() ) {
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL2 );

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member ) {
				BattleManager.BattleCamera.ResetCurSpot();
			}
			Vector3 offset = Target.GetComponent<BattleChara>().CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( offset, 50.0f, 0.18f );
			
			m_stepOnSkillExec = SkillStep.Play;
			break;

		  case SkillStep.Play:
			// The heal waits until the camera spot move has finished.
			if( !BattleManager.BattleCamera.IsSetSpot() ) {
				BattleChara targetChara = Target.GetComponent<BattleChara>();

				// Example: MAXHP 1500, HealValue 20 and SkillValueAdd 1 give RoundToInt(1500 *
				// 0.2) = 300. The HP is restored before the effect is spawned.
				int total = Mathf.RoundToInt( targetChara.MAXHP * (HealValue * SkillValueAdd / 100f) );
				targetChara.OnHeal( total );

				GameObject goEffect = BattleEffects.Skill("SkillEffectHeal");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectHeal>();
				switch( SkillType ) {
				  case HealType.HealLow:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green1_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE072_SKILL_09 );
					break;
				  case HealType.HealHigh:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green2_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE072_SKILL_09 );
					break;
				}
				m_skillEffect.Target = targetChara.gameObject;
				m_skillEffect.CenterTrans = targetChara.CenterTrans;
				
				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;
		  
		  case SkillStep.PlayAfter:
			// Holds until the effect object is destroyed. m_stepCnt is still zero from Start, so
			// the 0.5-second count begins only after that.
			if( m_skillEffect ) {
				break;
			}
			if( m_stepCnt >= 0.5f ) {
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
