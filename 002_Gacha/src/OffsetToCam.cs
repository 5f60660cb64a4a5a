using UnityEngine;

/// <summary>
/// カメラ方向へのオフセット.
/// Draws a skill-effect part pulled offset units from its authored place toward the main camera,
/// so a flat sprite is not cut by the model it overlays. The authored local position is kept and
/// the pull is applied again every frame (a skill effect scales offset up with itself).
/// </summary>
public class OffsetToCam : MonoBehaviour
{
	public float offset = 0.0f;

	private Vector3 m_BaseLocalPos;

	void Awake()
	{
		m_BaseLocalPos = transform.localPosition;
	}

	void LateUpdate()
	{
		transform.localPosition = m_BaseLocalPos;

		Camera cam = Camera.main;
		if( cam == null || offset == 0.0f )
		{
			return;
		}
		Vector3 toCam = cam.transform.position - transform.position;
		if( toCam.sqrMagnitude <= 0.0f )
		{
			return;
		}
		transform.position = transform.position + toCam.normalized * offset;
	}
}
