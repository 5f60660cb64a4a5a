/*
 * Runs the battle-menu HUD button. Releasing it inside its area broadcasts OnPause(BattleMenu)
 * under BattleRoot and instantiates the menu prefab. Update then polls for that instance being
 * destroyed and starts ResumeFromMenu, which broadcasts OnResume. Two flags keep touches blocked
 * from opening the menu until the resume has finished. The button shows its INVALID look outside
 * the game, in raid battles and in PVP.
 */
using UnityEngine;
using System.Collections;

public class BattleMenuButton : BattleButton {
	public GameObject OnAnimeObj;
	public GameObject OnButtonTarget;
	public GameObject OnButtonTargetPrefab;

	public GameObject InvalidAnimeObj;
	
	private GameObject BattleRoot;
	
	
	private bool isValid = true;
	
	/// <summary>
	/// isMenu tracks whether a menu instance is still expected to exist. isMenuPaused stays true
	/// from OpenMenu until two frames after OnResume, and OnTouch is refused during that time.
	/// </summary>
	private bool isMenu;
	private bool isMenuPaused;
	private GameObject Menu;

	private ANIM_TYPE m_CurrentAim = ANIM_TYPE.OFF;
	
	protected override void Start () {
		base.Start();
		BattleRoot = GameObject.Find("BattleRoot");
		isStatic = false;
	}
	
	protected override void Update () {
		base.Update();
		
		// A destroyed Menu compares equal to null, so this check fires once after the menu closes
		// itself.
		if(isMenu && !Menu){
			isMenu = false;
			StartCoroutine(ResumeFromMenu());
		}
		
		if(!BattleManager.Instance.IsInGame() || BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID || BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP)
		{//ゲーム外・レイド戦・PVP戦も無効
			// The isValid flag means the animation is switched only on a transition, not on every
			// frame.
			if(isValid){
				isValid = false;
				ChangeButtonAnim(ANIM_TYPE.INVALID);
			}
		}else{
			if(!isValid){
				isValid = true;
				ChangeButtonAnim(ANIM_TYPE.OFF);
			}
		}
	}
	
	IEnumerator ResumeFromMenu(){
		// The resume is broadcast 0.1 s after the close is detected. The two empty yields keep
		// isMenuPaused set for two more frames, so a touch in that window cannot reopen the menu.
		yield return new WaitForSeconds(0.1f);
		BattleRoot.BroadcastMessage("OnResume" , PauseType.BattleMenu , SendMessageOptions.DontRequireReceiver );
		yield return null;
		yield return null;
		isMenuPaused = false;
	}
	
	protected override void OnTouch( Vector2 pos ){
		
		if(!isValid){ return; }
		if(Menu){return;}
		if(isMenuPaused){return;}
		if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
		ChangeButtonAnim(ANIM_TYPE.ON);
		base.OnTouch(pos);
	}
	
	protected override void OnRelease( bool isInButton , Vector2 pos){
		base.OnRelease(isInButton , pos);
		
		// The pressed look is cleared on every release. The menu opens only if the release lands
		// inside the button while the game is running and no robot skill is active.
		ChangeButtonAnim(ANIM_TYPE.OFF);
		
		if(!isInButton){ return; }
		if(!BattleManager.Instance.IsInGame()){ return; }
		if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
		OpenMenu(false);
	}
	
	public void OpenMenu( bool noAnim = false ){
		if(Menu){return;}
		BattleRoot.BroadcastMessage("OnPause" , PauseType.BattleMenu , SendMessageOptions.DontRequireReceiver);
		isMenuPaused = true;
		if(OnButtonTargetPrefab){
			Menu = Instantiate(OnButtonTargetPrefab);
		}
		// The opener sets fadeTime right after Instantiate, so Battlemenu's Start already sees it.
		// A value of 0 makes the menu appear and vanish with no fade.
		Menu.GetComponent<Battlemenu>().fadeTime = noAnim ? 0 : 0.2f;
		if(!noAnim){SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);}
		isMenu = true;
	}

	/// <summary>
	/// アプリケーションの中断
	/// </summary>
	/// <param name="pauseStatus"></param>
	private void OnApplicationPause(bool pauseStatus)
	{
		// pauseStatus is true when the application is suspended. The menu then opens with no fade
		// and no sound.
		if(pauseStatus){
			//applicationWillResignActive or onPause
			if(!isValid){ return; }
			if(BattleManager.Instance.RoboSkillManager.IsOnSkill()){ return; }
			OpenMenu(true);
		}else{
			Debug.Log("applicationDidBecomeActive or onResume");
		}
	}
	
	//anim用のメソッド
	/// <summary>
	/// ボタンのアニメーション関係の処理
	/// </summary>
	private void ChangeButtonAnim(ANIM_TYPE type)
	{
		//ガード
		if((type == ANIM_TYPE.ON) && (OnAnimeObj == null)){ return; }
		// If the object needed for the requested look is missing, the method returns before
		// m_CurrentAim changes, so the button keeps its previous look.
		if((type == ANIM_TYPE.INVALID) && (InvalidAnimeObj == null)){ return; }
		
		//状態が同じなら中断
		if(m_CurrentAim == type){ return; }
		m_CurrentAim = type;
		
		switch(type)
		{
		case ANIM_TYPE.OFF:
			if(OnAnimeObj){OnAnimeObj.SetActive(false);}
			if(InvalidAnimeObj){InvalidAnimeObj.SetActive(false);}
			// The button's own renderer is shown only in the OFF state. The ON and INVALID looks
			// replace it with their own objects.
			renderer.enabled = true;

			break;
			
		case ANIM_TYPE.ON:
			if(OnAnimeObj){OnAnimeObj.SetActive(true);}
			if(InvalidAnimeObj){InvalidAnimeObj.SetActive(false);}
			renderer.enabled = false;
			break;
			
		case ANIM_TYPE.INVALID:
			if(OnAnimeObj){OnAnimeObj.SetActive(false);}
			if(InvalidAnimeObj){InvalidAnimeObj.SetActive(true);}
			renderer.enabled = false;
			break;
		}
	}
	
	private enum ANIM_TYPE
	{
		OFF = 0,
		ON,
		INVALID,
	}
}
