/*
 * Provides the battle menu's retire button. A release disables and hides all children of its
 * parent, including itself. Mission id 10000 then retires at once; any other mission polls a
 * YES/NO dialog every frame.
 */
using UnityEngine;
using System.Collections;

public class BattleMenuRetireButton : BattleButtonAnim {
	// Use this for initialization
	protected override void Start () {
		base.Start();
		
		// The button is grayed out during the tutorial, except on mission 10000 when PlayerPrefs
		// holds a non-empty "uuid" string.
		if(BattleTutorialManager.isInTutorial() && !((BattleSetting.instance.m_MissionId == 10000) && (PlayerPrefs.GetString("uuid") != string.Empty))){
			SetGrayOut(true);
		}
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();	
	}
	
	
	protected override void OnReleaseComplete(){
		if(!isPushed){return;}
		StartCoroutine(UpdateRetireDialog());
	}
	
	IEnumerator UpdateRetireDialog()
	{
		EnableBrother(false);
		
		if (BattleSetting.instance.m_MissionId == 10000)
		{
			//リタイア確認ダイアログを出さないで、リタイアシーケンスに行く・・・
			BattleManager.Instance.RetireBattle();
			
			yield break;
		}
		else
		{
			YesNoDialog dialog = PopUpManager.Instance.StartRetireDialog();

			while(true){
				// Choosing NO brings the buttons back. Choosing YES retires and leaves them
				// disabled. The dialog is closed in both cases.
				if(dialog.isNO()){
					EnableBrother(true);
					break;
				}else if(dialog.isYES()){
					BattleManager.Instance.RetireBattle();
					break;
				}
				yield return null;
			}

			dialog.Close();
		}
			
	}

	/// <summary>
	/// Unlike the option button's version, this one does not skip its own object, and it also
	/// switches Renderers so the buttons disappear from view.
	/// </summary>
	void EnableBrother( bool enable ){
		for( int i = 0 ; i < transform.parent.childCount; ++i ){
			GameObject otherObj = transform.parent.GetChild(i).gameObject;

			Behaviour[] comps = otherObj.GetComponents<Behaviour>();
			foreach( Behaviour comp in comps ){
				comp.enabled = enable;
			}
			
			Renderer[] allDesc	= otherObj.GetComponents<Renderer>();
			foreach( Renderer renderer in allDesc ){ renderer.enabled = enable; }
		}	
	}
}
