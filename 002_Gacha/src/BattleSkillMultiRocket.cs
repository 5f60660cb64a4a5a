/*
 * Launches a volley of missiles at the circle area's targets, stepped through repeated
 * UpdateOnSkillExec calls with m_stepCnt as the shared timer. During RoboAnimation it saves the
 * robo's RoboAnimEventReceiver SendTarget and points it at this object. OnLauncherAnim sets m_trg,
 * and the Shot step waits on that flag before spawning the BloodyBomb effect aimed at
 * m_circleSetPos. ShotAfter waits for the effect to vanish and then 0.7 seconds more. It restores
 * the saved SendTarget before End returns true.
 */
using UnityEngine;

/// <summary>
/// 全体ロケット攻撃スキル
/// </summary>
public class BattleSkillMultiRocket : BattleSkillCircleBase
{
	public SkillDamageType	SkillType;	//破壊力種類
	public float				SkillDamage;	//ダメージ率

	private enum SkillStep{
		Start,			//スキル開始
		Cutin,			//カットイン演出開始
		RoboAnimation,	//ロボアニメーション
		Shot,			//砲撃発射
		ShotAfter,		//砲撃発射後
		End,			//スキル終了
	}

	public enum SkillDamageType { LowDamage, HighDamage }

	private SkillStep	m_stepOnSkillExec;
	private float			m_stepCnt;
	private BattleSkillEffectBloodyBomb	m_skillEffect;
	private SsSprite		m_skillCutIn;
	private Vector3			m_defCameraPos;
	/// <summary>
	/// SendTarget the receiver held before this skill took it over; written back in ShotAfter.
	/// </summary>
	private GameObject		m_defAnimEventReceiveTarget;
	/// <summary>
	/// Set by OnLauncherAnim; the Shot step does nothing until it is true.
	/// </summary>
	private bool			m_trg;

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
			//ロボのアニメーション終了通知を受け取れるようにする
			RoboAnimEventReceiver receiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
			// Saved before overwriting, so the earlier recipient can be restored after the shot.
			m_defAnimEventReceiveTarget = receiver.SendTarget;
			receiver.SendTarget = this.gameObject;
			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if(ChainBurst == ChainBurstType.Member){
				BattleManager.BattleCamera.ResetCurSpot();
			}
			{
				Vector3 targetPos = Robo.gameObject.transform.position;
				BattleManager.BattleCamera.AddSpot(targetPos, 30.0f, 0.12f);
			}
			m_stepOnSkillExec = SkillStep.Shot;	//砲撃発射
			break;
		case SkillStep.Shot:	//砲撃発射
			// This step has no time limit; it waits for as long as OnLauncherAnim has not run.
			if(m_trg){
				GameObject go = BattleEffects.Skill("SkillEffectBloodyBomb");
				m_skillEffect = go.GetComponent<BattleSkillEffectBloodyBomb>();
				Sound.SE missileSe = Sound.SE.SE067_SKILL_04;
				// HighDamage gives an anchor length of 1.4 and 6 missiles; LowDamage gives 1.1 and
				// 4.
				float anchorLength = (SkillType == SkillDamageType.HighDamage)? 1.4f : 1.1f;
				int missileCount = (SkillType == SkillDamageType.HighDamage)? 6 : 4;
				m_skillEffect.Set(Robo.gameObject, m_targetList, Robo.GetShotFireOriginalTrans(false).position,
								  m_circleSetPos, Robo.GetShotFireOriginalTrans(false).forward, SkillDamage, SkillValueAdd,
								  anchorLength, missileCount, missileSe);
				Vector3 targetPos = m_circleSetPos;
				// Replaces the spot centred on the robo with one on the circle's centre.
				BattleManager.BattleCamera.ResetCurSpot();
				BattleManager.BattleCamera.AddSpot(targetPos, 20.0f, 0.07f);
				m_stepOnSkillExec = SkillStep.ShotAfter;
			}
			break;
		case SkillStep.ShotAfter:
			if(m_skillEffect){
				break;
			}
			if(m_stepCnt >= 0.7f){
				// Cleared before End, so End's non-negative check returns true on its first call.
				m_stepCnt = 0.0f;
				//ロボアニメーション終了通知を戻す
				RoboAnimEventReceiver restoreReceiver = Robo.RoboModel.gameObject.GetComponentInChildren<RoboAnimEventReceiver>();
				restoreReceiver.SendTarget = m_defAnimEventReceiveTarget;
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

	/// <summary>
	/// ロボのランチャー射撃アニメーション秒数指定
	/// </summary>
	private void OnLauncherAnim()
	{
		// Does nothing while the component is disabled or m_isWait is set, which leaves m_trg
		// unchanged.
		if(enabled == false || m_isWait){
			return;
		}
		//ランチャーエフェクト作成
		if(Robo.WeaponType != BattleWeaponModel.WeaponType.Missile){
			Transform firePos = Robo.GetShotFireOriginalTrans(false);
			Quaternion rotate = Quaternion.LookRotation(firePos.forward);
			BattleEffects.Play("LauncherFire" , firePos.position , rotate);
		}
		m_trg = true;
	}
}
