/*
 * Gives the caster's robo a timed damage bonus, staged across repeated UpdateOnSkillExec calls
 * with m_stepCnt as the timer between steps. After the optional delay and cut-in (skipped under a
 * chain burst) and a camera focus on the robo, the Play step writes the bonus and its duration
 * onto the robo. It also attaches a PowerUp effect that follows the robo. The robo keeps at most
 * one such effect, and the skill ends after a fixed 1.5 seconds without waiting on the effect.
 */
using UnityEngine;

/// <summary>
/// パワーアップスキル
/// </summary>
public class BattleSkillPowerUp : BattleSkillTargetBase
{
	public float AddDamageValue = 1.0f;
	public float AddDamageTime;
	public float EffectScale = 1.0f;

	private enum SkillStep{
		Start,		//スキル開始
		Cutin,		//カットイン演出開始
		CutinWait,	//カットイン演出待機
		Play,		//スキル演出
		PlayAfter,	//後演出
		End,		//スキル終了
	}

	private SkillStep	m_stepOnSkillExec;
	private float			m_stepCnt;
	private BattleSkillEffectPowerUp	m_skillEffect;
	private SsSprite		m_skillCutIn;
	private Vector3			m_defCameraPos;

	protected override bool UpdateOnSkillExec()
	{
		switch(m_stepOnSkillExec)
		{
		case SkillStep.Start:	//スキル開始
			if(m_stepCnt >= 1.0f || (ChainBurst != ChainBurstType.OFF)){
				m_stepCnt = 0.0f;
				m_stepOnSkillExec = SkillStep.Cutin;	//カットイン演出開始
			}else{
				m_stepCnt += Time.deltaTime;
			}
			break;
		case SkillStep.Cutin:	//カットイン演出開始
			if(ChainBurst == ChainBurstType.OFF){
				m_skillCutIn = PopUpManager.Instance.SkillStart(this);
			}
			m_stepOnSkillExec = SkillStep.CutinWait;	//カットイン演出待機
			break;
		case SkillStep.CutinWait:	//カットイン演出待機
			if(m_skillCutIn && m_skillCutIn.IsPlaying()){
				break;
			}
			SoundPlayer.PlayVoice(Robo.PilotId , Sound.VOICE.SKL1);
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if(ChainBurst == ChainBurstType.Member){
				BattleManager.BattleCamera.ResetCurSpot();
			}
			{
				Vector3 targetPos = Robo.CenterTrans.position;
				BattleManager.BattleCamera.AddSpot(targetPos, 50.0f, 0.18f);
			}
			m_stepOnSkillExec = SkillStep.Play;	//スキル演出
			break;
		case SkillStep.Play:	//スキル演出
			if(BattleManager.BattleCamera.IsSetSpot()){
				break;
			}
			// The bonus is scaled by SkillValueAdd: AddDamageValue 1.2 with SkillValueAdd 1.5
			// stores 1.8.
			Robo.AddDamageOnRoboSkill = AddDamageValue * SkillValueAdd;
			Robo.AddDamageTimerOnRoboSkill = AddDamageTime;
			{
				GameObject go = BattleEffects.Skill("SkillEffectPowerUp");
				m_skillEffect = go.GetComponent<BattleSkillEffectPowerUp>();
				m_skillEffect.Target = Robo.gameObject;
				m_skillEffect.CenterTrans = Robo.CenterTrans;
				// Effect size is the shared RoboScale parameter times EffectScale; float.Parse
				// throws if that parameter is not a number.
				m_skillEffect.AddScale = float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RoboScale)) * EffectScale;
				// BindTarget is added only when the effect lacks one, so either way the effect
				// tracks the robo's position.
				BindTarget bind = go.GetComponent<BindTarget>();
				if(!bind){
					bind = go.AddComponent<BindTarget>();
				}
				bind.Target		= Robo.gameObject.transform;
				bind.BindPos	= true;
			}
			//各自最大のエフェクト数は一つまで(前のエフェクトを消す)
			if(Robo.AddDamageEffect){
				Spawner.Destroy(Robo.AddDamageEffect);
			}
			Robo.AddDamageEffect = m_skillEffect.gameObject;
			SoundPlayer.PlaySE(Sound.SE.SE065_SKILL_02);
			m_stepOnSkillExec = SkillStep.PlayAfter;	//後演出
			break;
		case SkillStep.PlayAfter:	//後演出
			// m_stepCnt is 0 on arrival because Start reset it, so this is a flat 1.5 second wait.
			if(m_stepCnt >= 1.5f){
				m_stepOnSkillExec = SkillStep.End;
			}else{
				m_stepCnt += Time.deltaTime;
			}
			break;
		case SkillStep.End:	//スキル終了
			if(m_stepCnt >= 0.0f){
				return true;
			}else{
				m_stepCnt += Time.deltaTime;
			}
			break;
		}
		return false;
	}
}
