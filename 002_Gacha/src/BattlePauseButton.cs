/*
 * Drives the HUD pause toggle. Four sprite objects show the play and pause icons, each in a
 * released and a pressed state. A release inside the button broadcasts OnResume or OnPause with
 * ActivePause through BattleRoot.Instance. Update hides all four icons while the button is
 * unusable.
 */
using UnityEngine;

public class BattlePauseButton : BattleButton {

	public GameObject playOff;
	public GameObject playOn;
	public GameObject pauseOff;
	public GameObject pauseOn;
	private bool isValid = true;	
	
	protected override void Awake() {
		// Replaces the base Awake and takes the touch sprite from pauseOff, with its animation
		// paused.
		sprite = pauseOff.GetComponent<SsSprite>();
		if(sprite){
			Bounds box = sprite.GetBounds();
			sprite.Pause();
		}
	}
	
	protected override void Start () {
		base.Start();
		playOff.SetActive(false);
		playOn.SetActive(false);
		pauseOff.SetActive(true);
		pauseOn.SetActive(false);
	}
	
	protected override void Update () {
		base.Update();
		
		bool myIsValid = true;
		
		// ActivePause is not in this list, so the button stays usable while active-paused and can
		// resume the game.
		if(BattleManager.IsPVPSystem || !BattleManager.Instance.IsInGame() ||
			BattleManager.Instance.IsPause(PauseType.Skill) ||
			BattleManager.Instance.IsPause(PauseType.BattleMenu)||
			BattleManager.Instance.IsPause(PauseType.Reinforce) ||
			BattleManager.Instance.IsPause(PauseType.Tutorial) 
		  ){
			myIsValid = false;
		}

		if( myIsValid != isValid ){
			isValid = myIsValid;
			if(isValid){
				SetDist(DISP_TYPE.PauseOFF);
			}else{
				SetDist(DISP_TYPE.DISP_OFF);
			}
		}	
	}
	
	protected override void OnTouch( Vector2 pos ){
		if(!isValid){ return; }
		
		if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
		
		// Tests the ActivePause bit in the global pause flags. When it is set, the game is
		// currently paused and this press will resume it.
		bool isActive = (Pauser.CurPauseTypeGrobal & PauseType.ActivePause ) == PauseType.ActivePause;
		
		if( isActive ){
			SetDist(DISP_TYPE.PlayON);			
		}else{
			SetDist(DISP_TYPE.PauseON);
		}
		
		base.OnTouch(pos);
	}
	
	protected override void OnRelease( bool isInButton , Vector2 pos){
		base.OnRelease(isInButton , pos);

		if(!BattleManager.Instance.IsInGame()){ return; }		
		if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
		bool isActive = (Pauser.CurPauseTypeGrobal & PauseType.ActivePause ) == PauseType.ActivePause;

		// While paused, the release shows the pause icon and broadcasts OnResume. While running,
		// it shows the play icon and broadcasts OnPause.
		if( isActive ){
			SetDist(DISP_TYPE.PauseOFF);			
		}else{
			SetDist(DISP_TYPE.PlayOFF);
		}
		
		if(!isInButton){ return; }
		
		
		if( isActive ){
			BattleRoot.Instance.BroadcastMessage("OnResume" , PauseType.ActivePause , SendMessageOptions.DontRequireReceiver );
		}else{
			BattleRoot.Instance.BroadcastMessage("OnPause" , PauseType.ActivePause , SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void SetDist( DISP_TYPE type ){
		bool[] onOff = new bool[ 4 ];
		// DISP_OFF equals 4, which is past the four slots, so every entry stays false and all four
		// icons are hidden.
		if( (int)type < onOff.Length ){
			onOff[ (int)type ] = true;
		}
		playOff.SetActive(onOff[ (int)DISP_TYPE.PlayOFF ] );
		playOn.SetActive(onOff[ (int)DISP_TYPE.PlayON ]);
		pauseOff.SetActive(onOff[ (int)DISP_TYPE.PauseOFF ] );
		pauseOn.SetActive(onOff[ (int)DISP_TYPE.PauseON ]);
	}
	
	/// <summary>
	/// 画像を切り替えるためのenum
	/// </summary>
	private enum DISP_TYPE{
		PlayOFF		= 0 ,
		PlayON			   ,
		PauseOFF		   ,
		PauseON			   ,
		DISP_OFF		   ,
	};
}
