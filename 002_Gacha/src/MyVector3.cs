using System;
using UnityEngine;

/// <summary>
/// A Vector3 as plain fields, for the JSON of the battle save data.
/// </summary>
[Serializable]
public class MyVector3
{
	public float x;
	public float y;
	public float z;

	public MyVector3()
	{
	}

	public MyVector3(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public Vector3 ToVector3()
	{
		return new Vector3(x, y, z);
	}
}
