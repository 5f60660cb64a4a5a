using UnityEngine;

/// <summary>
/// エフェクト内のSsSprite一括制御.
/// An effect made of several sprite animations plays them together; BattleEffects rewinds and
/// plays them each time the pooled effect is spawned again.
/// </summary>
public class SpritesControler : MonoBehaviour
{
	private SsSprite[] m_Sprites;

	private SsSprite[] GetSprites()
	{
		if( m_Sprites == null )
		{
			m_Sprites = GetComponentsInChildren<SsSprite>();
		}
		return m_Sprites;
	}

	public void Play()
	{
		foreach( SsSprite sprite in GetSprites() )
		{
			if( sprite )
			{
				sprite.Play();
			}
		}
	}

	public void ResetAnimationStatus()
	{
		foreach( SsSprite sprite in GetSprites() )
		{
			if( sprite )
			{
				sprite.ResetAnimationStatus();
			}
		}
	}

	public bool IsPlaying()
	{
		foreach( SsSprite sprite in GetSprites() )
		{
			if( sprite && sprite.IsPlaying() )
			{
				return true;
			}
		}
		return false;
	}
}
