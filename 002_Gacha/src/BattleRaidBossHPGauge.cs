/*
 * Drives the raid boss HP gauge. Start takes the BattleRobo and BattleRaidRobo components from
 * TargetObj and moves the gauge under the object tagged BattleTimerFrame with a zeroed local pose.
 * LateUpdate sets sprite frames from the HP and stun rates, and starts or stops a looping red
 * alert when HP crosses 20%.
 */
using UnityEngine;

public class BattleRaidBossHPGauge : MonoBehaviour {

	public GameObject TargetObj;
	public SsSprite m_hpSprite;
	public SsSprite hpBaseSprite;
	public SsSprite m_stunSprite;
	public SsSprite m_heikaSprite;
	
	private BattleRobo			m_TargetRobo;
	private BattleRaidRobo		m_TargetRaidRobo;
	private bool isRedAlert = false;
	private bool isOnShake  = false;
	
	void Start () {
		m_TargetRobo		= TargetObj.GetComponent<BattleRobo>();
		m_TargetRaidRobo	= TargetObj.GetComponent<BattleRaidRobo>();
		
		int test = (int)m_TargetRobo.AttackType;
		
		GameObject battleTimerFrame = GameObject.FindGameObjectWithTag("BattleTimerFrame");
		
		if( battleTimerFrame ){
			transform.parent = battleTimerFrame.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}
	
	void LateUpdate()
	{
		//トラ専用
		bool isStun = m_TargetRaidRobo && m_TargetRaidRobo.IsStun();
		
		//ゲージアニメーション
		if(m_hpSprite)
		{
			// A lower HP value gives a later frame. For example, HP_RATE 0.25 with an end frame of
			// 100 gives frame 75.
			m_hpSprite.AnimFrame = m_hpSprite._endAnimeFrame * (1.0f - m_TargetRobo.HP_RATE);
			m_hpSprite.UpdateAlways();
		}
		
		if( m_stunSprite && m_TargetRaidRobo){
			float stunRate = m_TargetRaidRobo.GetStunRate();
			
			if( isStun ){
				// While stunned at a rate of 0.7 or more, the frame is mapped from 130 to 230. For
				// example, a rate of 0.85 gives 130 + 100·0.15/0.3 = 180.
				if( stunRate >= 0.7f ){
					m_stunSprite.AnimFrame	= 130 + (100*(stunRate-0.7f)*(1.0f/0.3f));
					m_stunSprite.Pause();
				}else{
					// While stunned below a rate of 0.7, frames 100–130 are played; Play is called
					// again on each frame in this state.
					m_stunSprite.SetStartEndFrame( 100 , 130 );
					m_stunSprite.PlayCount	= 0;
					m_stunSprite.Play();
				}
			}else{
				// While not stunned, the frame falls from 100 toward 0 as stunRate rises. For
				// example, a rate of 0.4 gives frame 60.
				m_stunSprite.AnimFrame	= 0 + (100 - 100*(stunRate));
				m_stunSprite.Pause();
			}
			m_stunSprite.UpdateAlways();
		}
		
		bool isNeedAlert = m_TargetRobo.HP_RATE < 0.2f;
		
		//正しくない状態なら切り替え
		if((isRedAlert != isNeedAlert) ){
			if(isNeedAlert){
				hpBaseSprite.SetStartEndFrame(10,30);
				hpBaseSprite.ResetAnimationStatus();
				hpBaseSprite.PlayCount = 0;
				hpBaseSprite.Play();
			}else{
				hpBaseSprite.Pause();
				hpBaseSprite.AnimFrame = 0.0f;
			}
			
			isRedAlert = isNeedAlert;
		}
	}
	
	public void OnDamage()
	{
		if( isOnShake ){ return; }
		
		isOnShake = true;
	}
}
