/*
 * Marks a battle map point; Event-type points report their ID to the battle manager while any
 * player robot is within Radius.
 */
using UnityEngine;

public class BattleEventPoint : MonoBehaviour
{
	public enum PointType
	{
		Point,
		Event,

		blank
	}
	public PointType Type;
	public int ID;
	public float Radius;

	public static int PointTypeMax = (int)PointType.blank;

	void Update()
	{
		if (Type == PointType.Event) {
			foreach (var player in BattleManager.Instance.PlayerRoboList) {
				Vector3 v = player.transform.position - this.gameObject.transform.position;
				// Height is dropped, so the distance is measured on the XZ plane.
				Vector2 v2 = new Vector2 (v.x, v.z);
				if (v2.sqrMagnitude < Radius * Radius) {
					BattleManager.Instance.OnEventPoint (ID);
					break;
				}
			}
		}
	}
}
