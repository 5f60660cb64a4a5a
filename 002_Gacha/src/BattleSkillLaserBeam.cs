/*
 * Fires a laser along m_laserVec as a stepped sequence driven by repeated UpdateOnSkillExec calls,
 * with m_stepCnt as the timer shared between steps. After an optional one-second delay and cut-in,
 * both skipped under a chain burst, it starts the robo's SkillShot animation and queues two camera
 * spots. It then spawns the MillionSnipe effect, handing it the targets, damage and a damage
 * multiplier. The skill finishes once that effect object is gone and a further 0.2 seconds have
 * passed.
 */
using UnityEngine;

/// <summary>
/// レーザービーム砲攻撃スキル
/// </summary>
public class BattleSkillLaserBeam : BattleSkillLaserBase
{
	public SkillDamageType	SkillType;	//レーザービーム砲の破壊力種類

	private enum SkillStep{
		Start,			//スキル開始
		Cutin,			//カットイン演出開始
		RoboAnimation,	//ロボアニメーション
		Shot,			//砲撃発射
		ShotAfter,		//砲撃発射後
		End,			//スキル終了
	}

	//巻き込み範囲ダメージ種類
	public enum SkillDamageType { LowDamage, HighDamage }

	private SkillStep	m_stepOnSkillExec;
	private float			m_stepCnt;
	private BattleSkillEffectMillionSnipe	m_skillEffect;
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
			m_stepOnSkillExec = SkillStep.RoboAnimation;	//ロボアニメーション
			break;
		case SkillStep.RoboAnimation:	//ロボアニメーション
			if(m_skillCutIn && m_skillCutIn.IsPlaying()){
				break;
			}
			SoundPlayer.PlayVoice(Robo.PilotId , Sound.VOICE.SKL1);
			Robo.RoboModel.Animator.enabled = true;
			Robo.RoboModel.Animator.speed   = 1.0f;
			Robo.RoboModel.Animator.SetBool("Skill", true);
			Robo.RoboModel.Animator.Play("SkillShot");
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if(ChainBurst == ChainBurstType.Member){
				BattleManager.BattleCamera.ResetCurSpot();
			}
			{
				Vector3 targetPos = Robo.gameObject.transform.position;
				// The second camera spot lies along the beam: robo position plus m_laserVec times
				// SkillHeightScale times 0.6; a unit vector with scale 10 puts it 6 units ahead.
				Vector3 targetPos2 = targetPos + (m_laserVec * SkillHeightScale * 0.6f);
				BattleManager.BattleCamera.AddSpot(targetPos, 30.0f, 0.14f);
				BattleManager.BattleCamera.AddSpot(targetPos2, 30.0f, 0.014f);
			}
			m_stepOnSkillExec = SkillStep.Shot;	//砲撃発射
			break;
		case SkillStep.Shot:	//砲撃発射
			// m_stepCnt was reset to 0 when leaving Start, so this adds a short wait of at least
			// 0.01 seconds before the shot.
			if(m_stepCnt >= 0.01f){
				GameObject go = BattleEffects.Skill("SkillEffectMillionSnipe");
				m_skillEffect = go.GetComponent<BattleSkillEffectMillionSnipe>();
				// HighDamage passes a multiplier of 1.6 and LowDamage passes 1.0; the damage
				// values go to the effect rather than being applied in this class.
				m_skillEffect.Set(Robo.gameObject , m_targetList , SkillDamage, SkillValueAdd, GetShotFirePos(false),
								  m_laserVec, (SkillType == SkillDamageType.HighDamage)? 1.6f : 1.0f);
				// Reset so that ShotAfter's 0.2 second tail counts from zero.
				m_stepCnt = 0.0f;
				m_stepOnSkillExec = SkillStep.ShotAfter;
			}else{
				m_stepCnt += Time.deltaTime;
			}
			break;
		case SkillStep.ShotAfter:
			// Waits for the spawned effect object to be destroyed before the 0.2 seconds start to
			// count.
			if(m_skillEffect){
				break;
			}
			if(m_stepCnt >= 0.2f){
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
