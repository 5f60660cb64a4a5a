/*
 * Plays the icon sprite over a battle character, then destroys the icon after five animation
 * lengths, or sooner once the character dies.
 */
using UnityEngine;
using System.Collections;

public class ReinforceIcon : BattleFrameOutIcon
{
	public SsSprite iconSprite;
	public BattleChara targetChara;

	public void Play(BattleChara _target)
	{
		target = _target.gameObject.transform;
		targetChara = _target;
		StartCoroutine(PlayAnim());
	}
	
	IEnumerator PlayAnim()
	{
		iconSprite.ResetAnimationStatus();
		iconSprite.Play();
		
		// Treats the clip as 30 frames per second, e.g. EndFrame 60 gives 2 seconds per wait.
		float sec = (float)iconSprite.EndFrame / 30.0f;
		
		for(int i = 0; i < 5; ++i) {
			if(targetChara.IsDead()) {
				break;
			}
			yield return new WaitForSeconds(sec);
		}
		
		Destroy(gameObject);
	}
}
