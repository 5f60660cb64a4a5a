/*
 * When started, scales the object linearly from startSize to 1 over sec seconds, e.g. 3 becomes 2
 * halfway.
 */
using UnityEngine;
using System.Collections;

public class TutorialScaleChange : MonoBehaviour {
	public float startSize = 3.0f;
	public float sec = 0.5f;
	
	IEnumerator Start() {
		float startTime = Time.time;
		Transform trans = transform;
		while(true) {
			float now = Time.time;
			float size = startSize+(1.0f-startSize) * ((now - startTime) / sec);
			trans.localScale = new Vector3(size,size,size);
			if(now >= startTime + sec) {
				break;
			}
			yield return null;
		}
		// Snaps to exactly 1, since the last frame's step can overshoot.
		trans.localScale = Vector3.one;
	}
}
