using UnityEngine;

/// <summary>
/// Close button inside the menu; asks the parent object to close.
/// </summary>
public class BattleMenuCancelButton : BattleButtonAnim {

	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();	
	}
	
	protected override void OnTouch( Vector2 pos ){
		base.OnTouch(pos);
	}
	
	protected override void OnReleaseComplete(){
		if(!isPushed){return;}
		// SendMessage requires a Close receiver on the parent.
		transform.parent.gameObject.SendMessage("Close");
	}
}
