/*
 * Each frame, places the camera at camAnim and aims it at trgAnim, both shifted by the offset from
 * SetCamTarget, while the child Animation moves them.
 */
using UnityEngine;

public class CameraAnimPlayer : MonoBehaviour {

	public Camera targetCam;
	public Transform camAnim;
	public Transform trgAnim;
	public bool autoStart;

	Animation anim;

	Vector3 offset;

	void Start(){
		if (!targetCam) {
			targetCam = Camera.main;
		}
		anim = gameObject.GetComponentInChildren<Animation>();
		
		if (autoStart) {
			anim.Play();
		}
	}

	void Update(){
		targetCam.transform.position = camAnim.position + offset;
		targetCam.transform.LookAt(trgAnim.position + offset);
	}

	public void SetEnd(){
		// Jumps every state to the default clip's end and applies the final pose at once.
		foreach (AnimationState state in anim) {
			state.time = anim.clip.length;
		}

		targetCam.transform.position = camAnim.position + offset;
		targetCam.transform.LookAt(trgAnim.position + offset);
	}

	public bool isPlaying{
		get{
			return anim.isPlaying;
		}
	}

	public void Play() {
		anim.Rewind();
		anim.Play();
	}

	public void SetCamTarget(Vector3 pos){
		this.offset = pos;
	}

}
