/*
 * Provides the HUD zoom button. While it is held and valid, each Update adds addZoom to the battle
 * camera. Because the step is applied per frame and not scaled by time, the total zoom change
 * depends on how many frames the button is held.
 */
using UnityEngine;

public class BattleZoomButton : BattleButton {

	public GameObject zoomOff;
	public GameObject zoomOn;
	public float addZoom;
	
	private bool isValid = true;	
	
	protected override void Awake() {
		sprite = zoomOff.GetComponent<SsSprite>();
		if(sprite){
			Bounds box = sprite.GetBounds();
			sprite.Pause();
		}
	}
	
	protected override void Start () {
		base.Start();
		// Both images start hidden. ZoomOFF appears only after Update sees a change from invalid
		// back to valid, or after a touch.
		zoomOff.SetActive(false);
		zoomOn.SetActive(false);
	}
	
	protected override void Update () {
		base.Update();
		
		bool myIsValid = true;
		
		if(!BattleManager.Instance.IsInGame() ||
			BattleManager.Instance.IsPause(PauseType.Skill) ||
			BattleManager.Instance.IsPause(PauseType.BattleMenu) ||
			BattleManager.Instance.IsPause(PauseType.Reinforce) ||
			BattleManager.Instance.IsPause(PauseType.Tutorial) 
		  ){
			myIsValid = false;
		}

		if( myIsValid != isValid ){
			isValid = myIsValid;
			if(isValid){
				SetDist(DISP_TYPE.ZoomOFF);
			}else{
				SetDist(DISP_TYPE.DISP_OFF);
			}
		}

		if(isValid && isTouching()){
			// The zoom is applied on every frame that isTouching reports true.
			BattleManager.Instance.BattleCamera.AddZoom(addZoom);
		}
	}
	
	protected override void OnTouch( Vector2 pos ){
		if(!isValid){ return; }
		
		if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
		
		SetDist(DISP_TYPE.ZoomON);
		
		base.OnTouch(pos);
	}
	
	protected override void OnRelease( bool isInButton , Vector2 pos){
		base.OnRelease(isInButton , pos);
		// If the button is invalid, the release leaves both images hidden instead of showing
		// ZoomOFF.
		if(!isValid){ return; }
		
		SetDist(DISP_TYPE.ZoomOFF);
	}
	
	private void SetDist( DISP_TYPE type ){
		bool[] onOff = new bool[ 2 ];
		// DISP_OFF equals 2, which is past the two slots, so both images are hidden.
		if( (int)type < onOff.Length ){
			onOff[ (int)type ] = true;
		}

		zoomOff.SetActive(onOff[ (int)DISP_TYPE.ZoomOFF ] );
		zoomOn.SetActive(onOff[ (int)DISP_TYPE.ZoomON ]);
	}
	
	/// <summary>
	/// 画像を切り替えるためのenum
	/// </summary>
	private enum DISP_TYPE{
		ZoomOFF		= 0 ,
		ZoomON			   ,
		DISP_OFF

	};
	
}
