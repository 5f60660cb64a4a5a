/*
 * Runs a base-camp heal skill as a state machine that is polled once per frame through
 * UpdateOnSkillExec. It advances m_stepOnSkillExec through an opening pause, an optional cut-in, a
 * camera spot on the target camp, the heal with its effect, and a short wait, then returns true
 * once the skill is done. Heal modes restore a share of the camp's MAXHP at once. Charge modes add
 * a share of MaxHealStock later, through a callback handed to the spawned effect.
 */
using UnityEngine;



//--------------------------------------------
// 指定したキャラをHP回復(基地)
//--------------------------------------------
public class BattleSkillCampHeal : BattleSkillTargetBase {
	public enum HealType {
		HealLow,
		HealHigh,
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
	
	public HealType SkillType;
	/// <summary>
	/// Percentage of MAXHP (Heal modes) or of MaxHealStock (Charge modes) to restore, before
	/// scaling by SkillValueAdd.
	/// </summary>
	public int HealValue;
	
	SkillStep m_stepOnSkillExec;
	/// <summary>
	/// Seconds spent in the current timed step. Cutin, CutinWait and Play never touch it, so after
	/// Start resets it the PlayAfter wait counts up from zero.
	/// </summary>
	float m_stepCnt;
	
	BattleSkillEffectCampHeal m_skillEffect;
	SsSprite m_skillCutIn;

	Vector3 m_defCameraPos;

	public float EffectScale = 1.0f;

	protected override bool UpdateOnSkillExec() {
		
		switch( m_stepOnSkillExec ) {
		  case SkillStep.Start:
			// A chained burst skips the one-second opening pause and moves straight to the cut-in.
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
			// When no cut-in was started, as for chained bursts, m_skillCutIn is null and this
			// step goes on in the same frame.
			if( m_skillCutIn && m_skillCutIn.IsPlaying() ) {
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL2 );

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member ) {
				BattleManager.BattleCamera.ResetCurSpot();
			}
			Vector3 offset = Target.GetComponent<BattleChara>().CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( offset, 20.0f, 0.18f );
			
			m_stepOnSkillExec = SkillStep.Play;
			break;

		  case SkillStep.Play:
			// Waits until the camera has finished its spot move before anything is applied.
			if( !BattleManager.BattleCamera.IsSetSpot() ) {
				BattleCamp targetCamp = Target.GetComponent<BattleCamp>();

				GameObject goEffect = BattleEffects.Skill("SkillEffectCampHeal");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectCampHeal>();
				switch( SkillType ) {
				  case HealType.HealLow:
				  case HealType.ChargeLow:
					m_skillEffect.Heal2d = BattleEffects.Skill("base_kaifuku_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE072_SKILL_09 );
					break;
				  case HealType.HealHigh:
				  case HealType.ChargeHigh:
					m_skillEffect.Heal2d = BattleEffects.Skill("base_kaifuku2_anime_1");
					SoundPlayer.PlaySE( Sound.SE.SE072_SKILL_09 );
					break;
				}
				m_skillEffect.Target = targetCamp.gameObject;
				m_skillEffect.CenterTrans = targetCamp.CenterTrans;
				if( SkillType == HealType.ChargeLow ||
					SkillType == HealType.ChargeHigh )
				{
					// In Charge modes the stock is added only when the effect invokes FuncOnHeal.
					// HealValue and SkillValueAdd are read at that moment, not when the delegate
					// is built.
					System.Action func = delegate {
						int total = Mathf.RoundToInt( targetCamp.MaxHealStock * (HealValue * SkillValueAdd / 100f) );
						targetCamp.OnChargeStock( total );
					};
					m_skillEffect.FuncOnHeal = func;
				}
				else
				{
					// Example: MAXHP 2000, HealValue 30 and SkillValueAdd 1 give RoundToInt(2000 *
					// 0.3) = 600 HP.
					int total = Mathf.RoundToInt( targetCamp.MAXHP * (HealValue * SkillValueAdd / 100f) );
					targetCamp.OnHeal( total );
				}
				
				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;
		  
		  case SkillStep.PlayAfter:
			// Holds here until the effect object is destroyed, then waits 0.3 seconds more.
			if( m_skillEffect ) {
				break;
			}
			if( m_stepCnt >= 0.3f ) {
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
