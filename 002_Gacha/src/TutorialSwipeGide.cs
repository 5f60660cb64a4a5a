/*
 * Shows a swipe hint between two world points. The points are projected into the 2D camera's
 * space; after an optional delay, a circle marks the end, an arrow spans a shortened path, and a
 * finger sprite tweens along it. Each tween's completion calls RepeatFingerAnim, which waits 0.5
 * seconds and starts the tween again, so the loop runs until Disable stops the coroutines and the
 * tween and hides all three sprites.
 */
using UnityEngine;
using System.Collections;

public class TutorialSwipeGide : MonoBehaviour {
	const float startSpace = 40.0f;
	const float endSpace = 50.0f;
    public TutorialArrow arrow;
	public SsSprite circle;
	public SsSprite finger;
	
	Vector3 swipeStart;
	Vector3 swipeEnd;
	
	Camera _cam2d = null;
	/// <summary>
	/// Finds the camera tagged 2dCamera on first use and caches it for later calls.
	/// </summary>
	Camera cam2d {
		get {
			if(!_cam2d) {
            	_cam2d = GameObject.FindGameObjectWithTag("2dCamera").GetComponent<Camera>();
			}
			return _cam2d;
		}
	}
	
	void Start () {
		Disable(0.0f);
	}

	bool _isEnable = false;
	public bool isEnable {
		get { return _isEnable; }
		set { _isEnable = value; }
	}

	void Update () {
	}
	
	public void SetWorldPos(Vector3 start,Vector3 end,float delay = 0.0f ) {
	
		Vector3 posStart = Camera.main.WorldToScreenPoint(start);
		posStart = cam2d.ScreenToWorldPoint(posStart);

		Vector3 posEnd = Camera.main.WorldToScreenPoint(end);
		posEnd = cam2d.ScreenToWorldPoint(posEnd);

		isEnable = true;
    	StartCoroutine(SetPos(posStart,posEnd,delay));
    }
	
	IEnumerator SetPos(Vector3 start,Vector3 end,float delay) {
		yield return new WaitForSeconds(delay);
        start.z = transform.position.z;
        end.z = transform.position.z;
		circle.transform.position = new Vector3(end.x,end.y,circle.transform.position.z);
		circle.renderer.enabled = true;

		// Trims 40 units from the start and 50 from the end; the arrow and the finger both use
		// these trimmed points.
		swipeStart = start + (end-start).normalized * startSpace;
		swipeEnd = end + (start-end).normalized * endSpace;
        arrow.SetPos(swipeStart,swipeEnd);	// 始点と終点を動かさない
		arrow.renderer.enabled = true;
		
		if(finger.gameObject) {
			iTween.Stop(finger.gameObject);
		}
		finger.renderer.enabled = true;
		MoveFinger();
	}

	public void Disable(float delay = 0.0f) {
		isEnable = false;
		// Stopping coroutines first cancels any pending delayed SetPos or finger restart before
		// everything is hidden.
		StopAllCoroutines();
    	StartCoroutine(DisableCoroutine(delay));
	}
	
	IEnumerator DisableCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		iTween.Stop(finger.gameObject);
		arrow.renderer.enabled = false;
		finger.renderer.enabled = false;
		circle.renderer.enabled = false;
	}
	
	public void RepeatFingerAnim() 
	{
		StartCoroutine(WaitAndMoveFinger());
	}
	
	IEnumerator WaitAndMoveFinger()
	{
		yield return new WaitForSeconds(0.5f);
		MoveFinger();
	}
	
	void MoveFinger()
	{
		finger.transform.position = swipeStart;
		iTween.MoveTo(finger.gameObject,iTween.Hash("x",swipeEnd.x
													,"y",swipeEnd.y
													,"easeType","easeOutQuad"
													,"time",1.5f	// ゆっくり移動る
													,"oncomplete","RepeatFingerAnim"
													,"oncompletetarget",gameObject));
	}
}
