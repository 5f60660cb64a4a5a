/*
 * Slows every robo in the circle's m_targetList, staged across repeated UpdateOnSkillExec calls
 * with m_stepCnt as the timer shared between steps. After the optional delay and cut-in, skipped
 * under a chain burst, the camera focuses on the first target, or on the caster when the list is
 * empty. Play then gives each target the same slow amount and duration and binds a gravity effect
 * to it, replacing any earlier one. The skill ends after a fixed 1.5 seconds.
 */
using UnityEngine;

/// <summary>
/// 円状の範囲内にいる対象のスピードを遅くする攻撃スキル
/// </summary>
public class BattleSkillSpeedDownOnArea : BattleSkillCircleBase
{
	public float DownSpeedValue = 1.0f;
	public float DownSpeedTime;
	public float EffectScale = 1.0f;

	private enum SkillStep{
		Start,			//スキル開始
		Cutin,			//カットイン演出開始
		CutinWait,		//カットイン演出待機
		Play,			//スキル演出
		PlayAfter,		//後演出
		End,			//スキル終了
	}

	private SkillStep					m_stepOnSkillExec;
	private float					m_stepCnt;
	private BattleSkillEffectSpeedDown	m_skillEffect;
	private SsSprite				m_skillCutIn;
	private Vector3					m_defCameraPos;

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
			SoundPlayer.PlayVoice(Robo.PilotId , Sound.VOICE.SKL2);
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if(ChainBurst == ChainBurstType.Member){
				BattleManager.BattleCamera.ResetCurSpot();
			}
			{
				// Falls back to the caster's own centre, so the camera still has a spot when
				// nothing is in range.
				Vector3 targetPos = ((m_targetList.Count > 0)?
									 m_targetList[0].GetComponent<BattleChara>().CenterTrans.position : Robo.CenterTrans.position);
				BattleManager.BattleCamera.AddSpot(targetPos , 0.0f, 0.18f);
			}
			m_stepOnSkillExec = SkillStep.Play;	//スキル演出
			break;
		case SkillStep.Play:	//スキル演出
			if(BattleManager.BattleCamera.IsSetSpot()){
				break;
			}
			// Every listed target is processed with no IsDead check; with an empty list no effect
			// spawns, but the sound below still plays.
			foreach(GameObject targ in m_targetList){
				BattleRobo target = targ.GetComponent<BattleRobo>();
				// Each target gets DownSpeedValue * SkillValueAdd; 0.5 and 2 give 1.0.
				target.DownSpeedOnRoboSkill = DownSpeedValue * SkillValueAdd;
				target.DownSpeedTimerOnRoboSkill = DownSpeedTime;
				GameObject go = BattleEffects.Skill("SkillEffectSpeedDown");
				m_skillEffect = go.GetComponent<BattleSkillEffectSpeedDown>();
				m_skillEffect.SpeedDown2dLoop = BattleEffects.Skill("Gravity_anime_1");
				m_skillEffect.Target = target.gameObject;
				m_skillEffect.CenterTrans = target.CenterTrans;
				m_skillEffect.AddScale = EffectScale;
				// Added only when the effect lacks one, so each effect stays on its own target's
				// position.
				BindTarget bind = go.GetComponent<BindTarget>();
				if(!bind){
					bind = go.AddComponent<BindTarget>();
				}
				bind.Target		= target.gameObject.transform;
				bind.BindPos	= true;
				//各自最大のエフェクト数は一つまで(前のエフェクトを消す)
				if(target.DownSpeedEffect){
					Spawner.Destroy(target.DownSpeedEffect);
				}
				target.DownSpeedEffect = m_skillEffect.gameObject;
			}
			SoundPlayer.PlaySE(Sound.SE.SE071_SKILL_08);
			m_stepOnSkillExec = SkillStep.PlayAfter;	//後演出
			break;
		case SkillStep.PlayAfter:	//後演出
			// Counts up from the 0 set when leaving Start and does not wait on the effects.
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
