using UnityEngine;

/// <summary>
/// 追従.
/// Keeps this object on Target: BindPos copies the position, BindAngle the rotation. With
/// CenterTrans set (a grabbed robot), the object is placed so that CenterTrans, not its own origin,
/// sits on Target. Nothing moves while Target is unset or destroyed.
/// </summary>
public class BindTarget : MonoBehaviour
{
	public Transform	Target;
	public bool			BindPos		= true;
	public bool			BindAngle	= false;
	public Transform	CenterTrans;

	void Start()
	{
		UpdateBind();
	}

	void LateUpdate()
	{
		UpdateBind();
	}

	private void UpdateBind()
	{
		if( Target == null )
		{
			return;
		}
		if( BindAngle )
		{
			transform.rotation = Target.rotation;
		}
		if( BindPos )
		{
			Vector3 pos = Target.position;
			if( CenterTrans != null )
			{
				pos -= ( CenterTrans.position - transform.position );
			}
			transform.position = pos;
		}
	}
}
