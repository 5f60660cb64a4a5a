/*
 * Runs the stop-move skill with the same lead-in as the other skills: a delay, then a cut-in, then
 * a camera spot. The spot goes on the first target, or on the robo if there are no targets. For
 * each target it works out a stop time, spawns an effect bound to that target, plays a sound and
 * tells the target to stop. It ends 1.5 s after the effects start.
 */
using UnityEngine;

// 行動停止
public class BattleSkillStopMove : BattleSkillCircleBase
{
    public float StopMoveTime;
    public float EffectScale = 1.0f;

	enum SkillStep
	{
		Start,
		Cutin,
		CutinWait,
		Play,
		PlayAfter,
		End,
	}

	SkillStep m_stepOnSkillExec = SkillStep.Start;
	float m_stepCnt;
	BattleSkillEffectStopMove m_skillEffect;
	SsSprite m_skillCutIn;
	Vector3 m_defCameraPos;

	protected override bool UpdateOnSkillExec()
	{
		switch(m_stepOnSkillExec)
		{
		case	SkillStep.Start:
			if(m_stepCnt >= 1.0f || ChainBurst != ChainBurstType.None)
			{
				m_stepCnt = 0.0f;
				m_stepOnSkillExec = SkillStep.Cutin;
			}
			else
			{
				m_stepCnt += Time.deltaTime;
			}
			break;

		case SkillStep.Cutin:
			if(ChainBurst == ChainBurstType.None)
			{
				m_skillCutIn = PopUpManager.Instance.SkillStart( this );
			}
			m_stepOnSkillExec = SkillStep.CutinWait;
			break;

		case SkillStep.CutinWait:
			if(m_skillCutIn && m_skillCutIn.IsPlaying())
			{
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL3 );

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member )
			{
				BattleManager.BattleCamera.ResetCurSpot();
			}

			Vector3 pos = Vector3.zero;
			// With an empty target list the camera falls back to the robo itself, and the Play
			// loop below does nothing.
			if( m_targetList.Count > 0 )
			{
				pos = m_targetList[0].GetComponent<BattleChara>().CenterTrans.position;
			}
			else
			{
				pos = Robo.CenterTrans.position;
			}
			BattleManager.BattleCamera.AddSpot( pos, 0.0f, 0.18f );

			m_stepOnSkillExec = SkillStep.Play;
			break;

		case	SkillStep.Play:
			if(BattleManager.BattleCamera.IsSetSpot() == false)
			{
				// 効果演出
				float stopTime = StopMoveTime * SkillValueAdd;
				foreach( GameObject target in m_targetList )
				{
					// A per-target copy keeps the raid rate from compounding. With stopTime 6 and
					// a rate of 0.5, a raid target gets 3 while the next normal target still gets
					// 6.
					float targetStopTime = stopTime;

					// The GetComponent result is not checked, so every target must carry a
					// BattleRobo.
					BattleRobo targetChara = target.GetComponent<BattleRobo>();
					if( targetChara is BattleRaidRobo ||
					    ( targetChara is BattleEnemyRobo && ( targetChara as BattleEnemyRobo ).IsRareRaid ) )
					{
						// The rate is stored as text. float.Parse throws on malformed text and
						// uses the current culture's number format.
						float rate = float.Parse( RaidCommonParam.Get( RaidCommonParam.ParamType.BindCircleTimeRate ) );
						targetStopTime *= rate;
					}

		            GameObject effect = BattleEffects.Skill( "SkillEffectStopMove" );

		            // m_skillEffect is overwritten on each pass, so after the loop it refers only
		            // to the last target's effect.
		            m_skillEffect = effect.GetComponent<BattleSkillEffectStopMove>();
		            m_skillEffect.Target = targetChara.gameObject;
		            m_skillEffect.CenterTrans = targetChara.CenterTrans;
		            m_skillEffect.AddScale = EffectScale;
					m_skillEffect.StopTime = targetStopTime;

					BindTarget bindTarget = effect.GetComponent<BindTarget>();
					if( ! bindTarget )
					{
						bindTarget = effect.AddComponent<BindTarget>();
					}
					bindTarget.Target = targetChara.gameObject.transform;
					bindTarget.BindPos = true;
					bindTarget.BindAngle = true;

					// The sound effect plays once per target.
					SoundPlayer.PlaySE( Sound.SE.SE074_SKILL_11 );

					// The target receives both the duration and the effect object that goes with
					// it.
					targetChara.StopMoveOnSkill( targetStopTime, m_skillEffect.gameObject );
				}

				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;

		case	SkillStep.PlayAfter:
			if(m_stepCnt >= 1.5f)
			{
				m_stepOnSkillExec = SkillStep.End;
			}
			else
			{
				m_stepCnt += Time.deltaTime;
			}
			break;

		case	SkillStep.End:
			if(m_stepCnt >= 0.0f)
			{
				return true;
			}
			m_stepCnt += Time.deltaTime;
			break;
		}

		return false;
	}

}
