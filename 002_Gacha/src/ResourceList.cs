/*
 * Component holding a public array of Unity objects, assignable in the inspector.
 */
using UnityEngine;

public class ResourceList: MonoBehaviour
{
	public Object[] list;
}
