/*
 * Tracks which colliders currently touch this object, one list fed by collision events and one by
 * trigger events, so other code can poll the lists. An Enter event adds a collider once, Exit
 * removes it, and Clear empties both lists at any time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ロボ武器(箱/球)自体で当たり判定が取れないので、コライダーが接触しているか実行時にチェックする
/// </summary>
public class ColliderEventReceiver : MonoBehaviour
{
	public List<Collider> ColOnCollisionList { get; private set; }
	public List<Collider> ColOnTriggerList { get; private set; }
	
	void Awake()
	{
		// Unity sends collision and trigger messages only when a Rigidbody takes part, so one is
		// added when missing. An existing Rigidbody is left unchanged.
		if (gameObject.GetComponent<Rigidbody>() == null)
		{
			Rigidbody rig = gameObject.AddComponent<Rigidbody>();
			rig.isKinematic = true; // 物理演算の影響を一切受けなくする
		}
		ColOnCollisionList = new List<Collider>();
		ColOnTriggerList = new List<Collider>();
	}
	
	public void Clear()
	{
		ColOnCollisionList.Clear();
		ColOnTriggerList.Clear();
	}
	
	void OnCollisionEnter(Collision _col)
	{
		if (ColOnCollisionList.Contains(_col.collider) == false)
		{
			ColOnCollisionList.Add(_col.collider);
			Debug.Log("ColliderEventReceiver : OnCollisionEnter : " + _col.collider.name);
		}
	}
	
	void OnCollisionExit(Collision _col)
	{
		if (ColOnCollisionList.Contains(_col.collider))
		{
			ColOnCollisionList.Remove(_col.collider);
			Debug.Log("ColliderEventReceiver : OnCollisionExit : " + _col.collider.name);
		}
	}
	
	void OnCollisionStay(Collision _col)
	{
	}
	
	
	
	void OnTriggerEnter(Collider _col)
	{
		if (ColOnTriggerList.Contains(_col) == false)
		{
			ColOnTriggerList.Add(_col);
			Debug.Log("ColliderEventReceiver : OnTriggerEnter : " + _col.name);
		}
	}
	
	void OnTriggerExit(Collider _col)
	{
		if (ColOnTriggerList.Contains(_col))
		{
			ColOnTriggerList.Remove(_col);
			Debug.Log("ColliderEventReceiver : OnTriggerExit : " + _col.name);
		}
	}
	
	void OnTriggerStay(Collider _col)
	{
	}
}
