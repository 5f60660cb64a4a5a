// Stand-in for the Unity engine: UnityEngine.Physics (ray queries against the scene's box and sphere colliders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		// Every enabled collider on an active object whose layer is in layerMask (triggers included, as in Unity 5.1).
		private static List<Collider> QueryColliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			Object[] found = Object.FindObjectsOfType(typeof(Collider));
			if (found == null) return result;
			for (int i = 0; i < found.Length; i++)
			{
				Collider c = found[i] as Collider;
				if (c == null || !c.IsQueryable()) continue;
				int layer = c.gameObject.layer;
				if ((layerMask & (1 << layer)) == 0) continue;
				result.Add(c);
			}
			return result;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			List<Collider> colliders = QueryColliders(layerMask);
			for (int i = 0; i < colliders.Count; i++)
			{
				RaycastHit hit;
				if (colliders[i].Raycast(ray, out hit, best))
				{
					if (!found || hit.distance < best)
					{
						hitInfo = hit;
						best = hit.distance;
						found = true;
					}
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		// All hits along the ray, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			List<Collider> colliders = QueryColliders(layerMask);
			for (int i = 0; i < colliders.Count; i++)
			{
				RaycastHit hit;
				if (colliders[i].Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			}
			// Hits are sorted nearest first in this stub. Unity's RaycastAll returns its hits in
			// no set order.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
