using UnityEngine;

/// <summary>
/// SsSpriteを指定回数繰り返す.
/// On an effect child: when its sprite animation ends it is played again from the start, LoopNum
/// more times (set by the owner each time the pooled effect is spawned).
/// </summary>
public class SsLoopPlay : MonoBehaviour
{
	public int LoopNum = 0;

	private SsSprite m_Sprite;
	private int m_PlayCount = 0;

	void Awake()
	{
		m_Sprite = GetComponent<SsSprite>();
	}

	void OnStartBattleEffect()
	{
		m_PlayCount = 0;
	}

	void OnEnable()
	{
		m_PlayCount = 0;
	}

	void Update()
	{
		if( m_Sprite == null ) return;
		if( m_Sprite.IsPlaying() ) return;
		if( m_PlayCount >= LoopNum ) return;

		m_PlayCount++;
		m_Sprite.ResetAnimationStatus();
		m_Sprite.Play();
	}
}
