/*
 * Runs the speed-up skill as a step machine advanced once per frame. It pauses for one second,
 * which chain bursts skip, then shows a cut-in and waits for it. Next it focuses the camera on the
 * robo, gives the robo a speed bonus and timer, and attaches an effect that follows the robo.
 * After a further 1.5 s it returns true to end the skill.
 */
using UnityEngine;

// 速度アップ
public class BattleSkillSpeedUp : BattleSkillTargetBase
{
	public float AddSpeedValue = 1.0f;
	public float AddSpeedTime;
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
	BattleSkillEffectSpeedUp m_skillEffect;
	SsSprite m_skillCutIn;
	Vector3 m_defCameraPos;

	protected override bool UpdateOnSkillExec()
	{
		switch(m_stepOnSkillExec)
		{
		case	SkillStep.Start:
			// In a chain burst the delay ends at once. The counter is reset here so that PlayAfter
			// later counts from zero.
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
				// In a chain burst no cut-in is created, so m_skillCutIn stays null and CutinWait
				// passes on its first frame.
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

			Vector3 pos = Robo.CenterTrans.position;
			// Focuses the camera on the robo's center before the effect plays.
			BattleManager.BattleCamera.AddSpot( pos, 50.0f, 0.18f );

			m_stepOnSkillExec = SkillStep.Play;
			break;

		case	SkillStep.Play:
			// The buff waits until the camera reports that no spot is set.
			if(BattleManager.BattleCamera.IsSetSpot() == false)
			{
				// The bonus is scaled by SkillValueAdd; for example, AddSpeedValue 1.0 with
				// SkillValueAdd 1.5 gives 1.5.
				Robo.AddSpeedOnRoboSkill = AddSpeedValue * SkillValueAdd;
				Robo.AddSpeedTimerOnRoboSkill = AddSpeedTime;

				// skill effect
				GameObject effect = BattleEffects.Skill( "SkillEffectSpeedUp" );
				m_skillEffect = effect.GetComponent<BattleSkillEffectSpeedUp>();
				m_skillEffect.Target = Robo.gameObject;
				m_skillEffect.CenterTrans = Robo.CenterTrans;
				m_skillEffect.AddScale = EffectScale;
				BindTarget bindTarget = effect.GetComponent<BindTarget>();
				if( ! bindTarget )
				{
					bindTarget = effect.AddComponent<BindTarget>();
				}
				bindTarget.Target = Robo.gameObject.transform;
				bindTarget.BindPos = true;
				bindTarget.BindAngle = true;

				// A robo keeps only one speed effect: any earlier one is destroyed and replaced,
				// so recasting does not stack visuals.
				if( Robo.AddSpeedEffect )
				{
					Spawner.Destroy( Robo.AddSpeedEffect );
				}
				Robo.AddSpeedEffect = m_skillEffect.gameObject;

				SoundPlayer.PlaySE( Sound.SE.SE076_SKILL_13 );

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
			// m_stepCnt is already at least 1.5 when End is reached, so this returns true on the
			// first End frame.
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
