/*
 * Runs a skill that puts a death-carnival state on the casting robot itself, as a per-frame state
 * machine. The steps are a pause, an optional cut-in, a camera spot on Robo, then the state and a
 * looping effect bound to the robot, and finally a fixed 1.5-second wait before returning true.
 * Player and NPC casters use the player-side dead-robot count, and all other casters use the
 * enemy-side count. That count goes both to SetDeathCarnival and to the effect's SpiritsNum.
 */
using UnityEngine;



//--------------------------------------------
// 指定したキャラにデスカーニバルを付与する
//--------------------------------------------
public class BattleSkillDeathCarnival : BattleSkillTargetBase {
	enum SkillStep {
		Start,
		Cutin,
		CutinWait,
		Play,
		PlayAfter,
		End,
	}

	/// <summary>
	/// Base value passed to SetDeathCarnival after it is multiplied by SkillValueAdd.
	/// </summary>
	public float DeathCarnivalValue;
	
	SkillStep m_stepOnSkillExec;
	float m_stepCnt;
	
	BattleSkillEffectDeathCarnival m_skillEffect;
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
			if( m_skillCutIn && m_skillCutIn.IsPlaying() ) {
				break;
			}
			SoundPlayer.PlayVoice( Robo.PilotId, Sound.VOICE.SKL3 );

			m_defCameraPos = BattleManager.BattleCamera.gameObject.transform.position;
			if( ChainBurst == ChainBurstType.Member ) {
				BattleManager.BattleCamera.ResetCurSpot();
			}
			Vector3 offset = Robo.CenterTrans.position;
			BattleManager.BattleCamera.AddSpot( offset, 50.0f, 0.18f );
			
			m_stepOnSkillExec = SkillStep.Play;
			break;

		  case SkillStep.Play:
			// Nothing is applied until the camera spot move has finished.
			if( !BattleManager.BattleCamera.IsSetSpot() ) {
				int invaderNum;
				if( Robo is BattlePlayerRobo ||
					Robo is BattleNpcRobo )
				{
					invaderNum = BattleManager.GetPlayerRoboDeadNum();
				}
				else
				{
					invaderNum = BattleManager.GetEnemyRoboDeadNum();
				}
				Robo.SetDeathCarnival( DeathCarnivalValue * SkillValueAdd, invaderNum );

				GameObject goEffect = BattleEffects.Skill("SkillEffectDeathCarnival");
				m_skillEffect = goEffect.GetComponent<BattleSkillEffectDeathCarnival>();
				m_skillEffect.Target = Robo.gameObject;
				m_skillEffect.CenterTrans = Robo.CenterTrans;
				m_skillEffect.AddScale = EffectScale;
				m_skillEffect.SpiritsNum = invaderNum;

				// A BindTarget is added if the effect object lacks one, so that the effect follows
				// the robot's position.
				BindTarget bind = goEffect.GetComponent<BindTarget>();
				if( !bind ) {
					bind = goEffect.AddComponent<BindTarget>();
				}
				bind.Target = Robo.gameObject.transform;
				bind.BindPos = true;

				// Any earlier death-carnival effect on this robot is destroyed first, so
				// Robo.DeathCarnivalEffect points only at the newest one.
				if( Robo.DeathCarnivalEffect ) {
					Spawner.Destroy( Robo.DeathCarnivalEffect );
				}
				Robo.DeathCarnivalEffect = m_skillEffect.gameObject;

				SoundPlayer.PlaySE( Sound.SE.SE075_SKILL_12 );
				m_stepOnSkillExec = SkillStep.PlayAfter;
			}
			break;
		  
		  case SkillStep.PlayAfter:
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
