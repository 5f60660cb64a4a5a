/*
 * Draws a character's HP gauge in the 2D camera's space, following the character's screen position
 * every frame. Its renderers start hidden and are shown through SetDisp, for example from
 * OnBattleStart. Nothing is drawn or positioned until SetChara has supplied a character.
 */
using UnityEngine;
using System.Collections;

public class RoboHPGauge : MonoBehaviour
{
	public SsSprite HPGauge;
	
	public float offsetHeight = 0.0f;

	private Camera CameraMain = null;
	private Camera Camera2D = null;
	private Transform myTrans = null;
	
	private BattleChara chara = null;
	
	public void SetChara(BattleChara _chara)
	{
		chara = _chara;
	}
	
	// Use this for initialization
	void Start () {
		CameraMain = Camera.main;
		Camera2D = GameObject.FindGameObjectWithTag("2dCamera").GetComponent<Camera>();
		myTrans = transform;
		
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers) {
			renderer.enabled = false;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(!chara) {
			return;
		}
		// The gauge frame is the missing HP percent: HP_RATE 0.75 gives frame 25.
		HPGauge.AnimFrame = 100.0f-(chara.HP_RATE*100.0f);
		
		float sc_Z = myTrans.position.z;
		
		// Projects the point offsetHeight above the character to the screen with the main camera,
		// then back into world space through the 2D camera, keeping the gauge's own depth.
		Vector3 my_scW = CameraMain.WorldToScreenPoint(chara.transform.position + new Vector3(0.0f,offsetHeight,0.0f));

		Vector3 calc_posW = Camera2D.ScreenToWorldPoint(my_scW);
		calc_posW.z = sc_Z;
		myTrans.position = calc_posW;
		// Deactivates the gauge in the same frame the character is found dead.
		if(chara.IsDead()) {
			gameObject.SetActive(false);
		}
	}
	
	IEnumerator DelayDead()
	{
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActive(false);
	}
	
		// バトル開始時に呼ばれるメソッド
	void OnBattleStart()
	{
		SetDisp(true);
	}

	public void SetDisp(bool _disp)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers) {
			renderer.enabled = _disp;
		}
	}
}
