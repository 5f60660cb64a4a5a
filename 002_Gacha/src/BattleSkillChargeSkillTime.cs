/*
 * Runs a skill that adds skill time to another robot, as a state machine polled once per frame
 * through UpdateOnSkillExec. The steps are an opening pause, an optional cut-in, a camera spot on
 * m_curTarget, the charge with its green effect, and then a fixed 1.5-second wait before returning
 * true. The skill time is charged only when the target's BattleRobo is a BattleNormalRobo; any
 * other result is logged as an error instead.
 */
using UnityEngine;



//--------------------------------------------
// 指定したキャラをチャージ
//--------------------------------------------
public class BattleSkillChargeSkillTime : BattleSkillPointBase {
	public enum ChargeType {
		ChargeLow,
		ChargeHigh,
	}

	enum SkillStep {
		Start,
		Cutin,
		CutinWait,
		Play,
		PlayAfter,
		End,
	}
	
	public ChargeType SkillType;
	/// <summary>
	/// Percentage of the target's RoboSkillTime to add, before scaling by SkillValueAdd.
	/// </summary>
	public int ChargeValue;
	
	SkillStep m_stepOnSkillExec;
	float m_stepCnt;
	
	BattleSkillEffectHeal m_skillEffect;
	SsSprite m_skillCutIn;

	Vector3 m_defCameraPos;

	public float EffectScale = 1.0f;

	protected override bool UpdateOnSkillExec() {
		
		switch( m_stepOnSkillExec ) {
		  case SkillStep.Start:
			// Chained bursts skip the one-second pause. m_stepCnt is reset so the later PlayAfter
			// timer starts from zero.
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
			Vector3 offset = m_curTarget.GetComponent<BattleChara>().CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( offset, 50.0f, 0.18f );
			
			m_stepOnSkillExec = SkillStep.Play;
			break;

		  case SkillStep.Play:
			// The charge waits until the camera spot move has finished.
			if( !BattleManager.BattleCamera.IsSetSpot() ) {
				BattleRobo targetRobo = m_curTarget.GetComponent<BattleRobo>();
				// Example: RoboSkillTime 20, ChargeValue 25 and SkillValueAdd 1 give RoundToInt(20
				// * 0.25) = 5.
				if( targetRobo is BattleNormalRobo ) {
					int total = Mathf.RoundToInt( ((BattleNormalRobo)targetRobo).RoboSkillTime * (ChargeValue * SkillValueAdd / 100f) );
					((BattleNormalRobo)targetRobo).OnChargeSkillTime( total );
				}
				else {
					Debug.LogError( "あり得ないはず。。" );
				}

				GameObject goEffect = BattleEffects.Skill("SkillEffectHeal");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectHeal>();
				switch( SkillType ) {
				  case ChargeType.ChargeLow:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green1_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE073_SKILL_10 );
					break;
				  case ChargeType.ChargeHigh:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green2_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE073_SKILL_10 );
					break;
				}
				m_skillEffect.Target = targetRobo.gameObject;
				m_skillEffect.CenterTrans = targetRobo.CenterTrans;
				
				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;
		  
		  case SkillStep.PlayAfter:
			// This wait is a plain 1.5 seconds. Unlike the heal skills, it does not wait for the
			// effect object to be destroyed.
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
