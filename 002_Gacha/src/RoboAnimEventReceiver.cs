/*
 * Relays animation events from a robot model to another GameObject. Each handler is called by name
 * from an animation event and rebroadcasts that name with an Anim suffix to SendTarget and all of
 * its children. DontRequireReceiver lets a message pass silently when nothing under the target
 * handles it. SendTarget is assigned from outside this class, and Start only logs an error while
 * it is still null.
 */
using UnityEngine;

public class RoboAnimEventReceiver : MonoBehaviour 
{
	/// <summary>
	/// Root of every relayed message; BroadcastMessage reaches components on it and on all of its
	/// descendants.
	/// </summary>
	public GameObject SendTarget = null;

	
	// Use this for initialization
	void Start () 
	{
		// Only logs. Most handlers below then skip their broadcast while SendTarget stays null.
		if (SendTarget == null)
		{
			Debug.LogError("Please set SendTarget of AnimEventReceiver!");
		}
	}

	void OnLand()
	{
		if (SendTarget != null)
		{
			// For example, an OnLand event on a clip calls OnLandAnim on each script under
			// SendTarget that defines it.
			SendTarget.BroadcastMessage("OnLandAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnLandRelease()
	{
		// Unlike the other handlers, this one is gated on having a parent transform, not on
		// SendTarget being set.
		if (transform.parent != null)
		{
			SendTarget.BroadcastMessage("OnLandReleaseAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnKnife()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnKnifeAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnKnifeEnd()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnKnifeEndAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnKnifeInterval()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnKnifeIntervalAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnKnifeAgain()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnKnifeAgainAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnShot()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnShotAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnShotEnd()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnShotEndAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnLauncher()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnLauncherAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnLauncherEnd()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnLauncherEndAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDustSlowLeft()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnDustSlowLeftAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDustSlowRight()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnDustSlowRightAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDustFastLeft()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnDustFastLeftAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDustFastRight()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnDustFastRightAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnRaidDown()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnRaidDownAnim", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTukamiEnd()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnTukamiEndAnim", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTukamiCombo()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnTukamiComboAnim", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnTukamiComboEnd()
	{
		if (SendTarget != null)
		{
			SendTarget.BroadcastMessage("OnTukamiComboEndAnim", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
}
