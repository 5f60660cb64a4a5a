// Stand-in for the Unity engine: UnityEngine.Collider, BoxCollider and SphereCollider (ray tests and world bounds, no simulation).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;
		private bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		// World-space axis-aligned box around the collider.
		public Bounds bounds { get { return GetWorldBounds(); } }

		// Casts the ray against this collider only (even when it is disabled, as Unity does).
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!IntersectRay(ray, out distance, out normal)) return false;
			if (distance > maxDistance) return false;
			hitInfo = new RaycastHit(ray.GetPoint(distance), normal, distance, this);
			return true;
		}

		internal virtual Bounds GetWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// Entry distance along the (normalised) ray; a ray starting inside the collider does not hit it.
		internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}

		internal static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		// World position of a point given in the collider's local space, with the world scale and rotation
		// (the box is taken as rotated and scaled, not sheared).
		internal Vector3 LocalToWorld(Vector3 local, out Vector3 lossyScale, out Quaternion rotation)
		{
			Transform t = transform;
			lossyScale = t.lossyScale;
			rotation = t.rotation;
			return t.TransformPoint(local);
		}

		// Is the collider taking part in queries: enabled and its object active in the scene.
		internal bool IsQueryable()
		{
			return m_Enabled && gameObject != null && gameObject.activeInHierarchy;
		}
	}

	public sealed class BoxCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		private void GetWorldBox(out Vector3 worldCenter, out Vector3 halfExtents, out Quaternion rotation)
		{
			Vector3 lossy;
			worldCenter = LocalToWorld(m_Center, out lossy, out rotation);
			halfExtents = Abs(Vector3.Scale(m_Size, lossy)) * 0.5f;
		}

		internal override Bounds GetWorldBounds()
		{
			Vector3 c, h;
			Quaternion r;
			GetWorldBox(out c, out h, out r);
			Vector3 ax = Abs(r * new Vector3(h.x, 0f, 0f));
			Vector3 ay = Abs(r * new Vector3(0f, h.y, 0f));
			Vector3 az = Abs(r * new Vector3(0f, 0f, h.z));
			return new Bounds(c, (ax + ay + az) * 2f);
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c, h;
			Quaternion r;
			GetWorldBox(out c, out h, out r);
			Quaternion inv = Quaternion.Inverse(r);
			Vector3 o = inv * (ray.origin - c);
			Vector3 d = inv * ray.direction;
			float tmin = float.NegativeInfinity;
			float tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i];
				float t2 = (h[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tt = t1;
					t1 = t2;
					t2 = tt;
					s = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = r * n;
			distance = tmin;
			return true;
		}
	}

	public sealed class SphereCollider : Collider
	{
		private Vector3 m_Center = Vector3.zero;
		private float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		private void GetWorldSphere(out Vector3 worldCenter, out float worldRadius)
		{
			Vector3 lossy;
			Quaternion r;
			worldCenter = LocalToWorld(m_Center, out lossy, out r);
			Vector3 a = Abs(lossy);
			worldRadius = Mathf.Abs(m_Radius) * Mathf.Max(a.x, Mathf.Max(a.y, a.z));
		}

		internal override Bounds GetWorldBounds()
		{
			Vector3 c;
			float rad;
			GetWorldSphere(out c, out rad);
			return new Bounds(c, Vector3.one * (rad * 2f));
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 c;
			float rad;
			GetWorldSphere(out c, out rad);
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = Vector3.Dot(oc, oc) - rad * rad;
			if (cc <= 0f) return false; // starts inside
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}
}
