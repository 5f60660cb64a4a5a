using UnityEngine;

/// <summary>
/// One pool entry handed to the Spawner: the prefab and how many copies to keep.
/// </summary>
public class ObjectCache
{
	public GameObject prefab;
	public int cacheSize;
}
