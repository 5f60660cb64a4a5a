/*
 * Opens the options panel from the battle menu. Releasing the button instantiates optionPrefab and
 * disables every Behaviour on the sibling objects. Update restores them once the options object
 * has been destroyed.
 */
using UnityEngine;

public class BattleMenuOptionButton : BattleButtonAnim {
	public GameObject optionPrefab;
	private GameObject option = null;
	
	private bool isOptionOpened;
				
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();	
		
		// A destroyed option compares equal to null, which marks the panel as closed.
		if(isOptionOpened && !option){
			isOptionOpened = false;
			EnableBrother(true);
		}
	}
	
	protected override void OnTouch( Vector2 pos ){
		if(isOptionOpened){ return; }
		base.OnTouch(pos);
	}
	
	protected override void OnReleaseComplete(){
		if(!isPushed){return;}
		if(isOptionOpened){ return; }
		
		if(optionPrefab){
			isOptionOpened = true;
			option = Instantiate(optionPrefab);
		}
		
		EnableBrother(false);
	}
	
	/// <summary>
	/// Skips this button's own object and switches every Behaviour on each other child of the same
	/// parent.
	/// </summary>
	void EnableBrother( bool enable ){
		for( int i = 0 ; i < transform.parent.childCount; ++i ){
			GameObject otherObj = transform.parent.GetChild(i).gameObject;
			
			if(otherObj == gameObject){ continue; }
			
			Behaviour[] comps = otherObj.GetComponents<Behaviour>();
			foreach( Behaviour comp in comps ){
				comp.enabled = enable;
			}
			
		}	
	}
}
