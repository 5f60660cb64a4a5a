/*
 * Heals every living character in TargetList by a percentage of each one's maximum HP, spread as a
 * sequence of steps over repeated UpdateOnSkillExec calls. m_stepOnSkillExec moves forward through
 * delay, cut-in, camera focus, heal and wait-out, and m_stepCnt is the timer the steps share. The
 * method returns true only once End is reached and false on every other call. A chain burst
 * (ChainBurst not OFF) skips both the opening one-second delay and the cut-in popup.
 */
using UnityEngine;

/// <summary>
/// 味方全員を回復する全体攻撃スキル
/// </summary>
public class BattleSkillHealAll : BattleSkillTargetBase
{
	public HealType	SkillType;	//回復スキル種
	public float	EffectScale = 1.0f;
	public int		HealValue;	//回復スキル値

	private enum SkillStep{
		Start,		//スキル開始
		Cutin,		//カットイン演出開始
		CutinWait,	//カットイン演出待機
		Play,		//スキル演出
		PlayAfter,	//後演出
		End,		//スキル終了
	}

	public enum HealType { HealLow, HealHigh, }

	/// <summary>
	/// Current step; starts at Start as the enum's default value and only ever moves forward.
	/// </summary>
	private SkillStep	m_stepOnSkillExec;
	/// <summary>
	/// Seconds added up from Time.deltaTime; reset to 0 when leaving Start and reused as the
	/// PlayAfter timer.
	/// </summary>
	private float			m_stepCnt;
	private BattleSkillEffectHeal	m_skillEffect;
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
			// Under a chain burst m_skillCutIn stays null, so this falls straight through;
			// otherwise it waits until the popup stops playing.
			if(m_skillCutIn && m_skillCutIn.IsPlaying()){
				break;
			}
			SoundPlayer.PlayVoice(Robo.PilotId , Sound.VOICE.SKL2);
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if(ChainBurst == ChainBurstType.Member){
				BattleManager.BattleCamera.ResetCurSpot();
			}
			{
				Vector3 targetPos = Robo.CenterTrans.position;
				BattleManager.BattleCamera.AddSpot(targetPos, 0.0f, 0.18f);
			}
			m_stepOnSkillExec = SkillStep.Play;	//スキル演出
			break;
		case SkillStep.Play:	//スキル演出
			// Holds the heal back until the camera spot added in CutinWait is no longer set.
			if(BattleManager.BattleCamera.IsSetSpot()){
				break;
			}
			foreach(GameObject robo in TargetList){
				BattleChara battleChara = robo.GetComponent<BattleChara>();
				if(battleChara.IsDead()){
					continue;
				}
				// Heal is a percentage of max HP: with MAXHP 1000, HealValue 30 and SkillValueAdd
				// 1, 1000 * (30 / 100) rounds to 300.
				int setHeal = Mathf.RoundToInt(battleChara.MAXHP * ((HealValue * SkillValueAdd) / 100.0f));
				battleChara.OnHeal(setHeal);
				GameObject go = BattleEffects.Skill("SkillEffectHeal");
				// Overwritten for each target, so only the last spawned effect is kept for
				// PlayAfter to wait on.
				m_skillEffect = go.GetComponent<BattleSkillEffectHeal>();
				switch(SkillType){
				case HealType.HealLow:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green1_anime_1");
					break;
				case HealType.HealHigh:
					m_skillEffect.Heal2d = BattleEffects.Skill("fire_green2_anime_1");
					break;
				}
				m_skillEffect.Target = battleChara.gameObject;
				m_skillEffect.CenterTrans = battleChara.CenterTrans;
			}
			SoundPlayer.PlaySE(Sound.SE.SE072_SKILL_09);
			m_stepOnSkillExec = SkillStep.PlayAfter;	//後演出
			break;
		case SkillStep.PlayAfter:	//後演出
			// Waits until the last heal effect object is gone; if no living target was healed the
			// field is null and the wait is skipped.
			if(m_skillEffect){
				break;
			}
			if(m_stepCnt >= 0.5f){
				m_stepOnSkillExec = SkillStep.End;
			}else{
				m_stepCnt += Time.deltaTime;
			}
			break;
		case SkillStep.End:	//スキル終了
			// m_stepCnt is already at least 0.5 on arrival, so this returns true on the first
			// call.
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
