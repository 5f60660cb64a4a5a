using UnityEngine;

/// <summary>
/// World position, forward and local rotation of a transform as taken at Store time, so shots
/// can use a fire point's pose of that frame.
/// </summary>
public class StoreTransform
{
	public Vector3 position;
	public Vector3 forward;
	public Quaternion localRotation;

	public StoreTransform()
	{
	}

	public StoreTransform(Transform t)
	{
		Store(t);
	}

	public void Store(Transform t)
	{
		position = t.position;
		forward = t.forward;
		localRotation = t.localRotation;
	}
}
