// Stand-in for the Unity engine: Transform, the position/rotation/scale hierarchy of GameObjects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				if ((object)m_Parent == null)
				{
					return m_LocalScale;
				}
				return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
			}
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return (object)m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent != null && parent.m_Destroyed)
			{
				parent = null;
			}
			if (ReferenceEquals(parent, m_Parent))
			{
				return;
			}
			for (Transform p = parent; (object)p != null; p = p.m_Parent)
			{
				if (ReferenceEquals(p, this))
				{
					Debug.LogError("SetParent: a transform cannot become a child of itself or of its own child (" + name + ")");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool activeBefore = m_GameObject.activeInHierarchy;

			if ((object)m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if ((object)parent != null)
			{
				parent.m_Children.Add(this);
			}

			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				if ((object)parent == null)
				{
					m_LocalScale = worldScale;
				}
				else
				{
					Vector3 ps = parent.lossyScale;
					m_LocalScale = new Vector3(
						ps.x == 0f ? worldScale.x : worldScale.x / ps.x,
						ps.y == 0f ? worldScale.y : worldScale.y / ps.y,
						ps.z == 0f ? worldScale.z : worldScale.z / ps.z);
				}
			}

			bool activeAfter = m_GameObject.activeInHierarchy;
			if (activeBefore != activeAfter)
			{
				EngineHost.OnHierarchyActiveChanged(m_GameObject, activeAfter);
			}
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		public int GetSiblingIndex()
		{
			return (object)m_Parent == null ? EngineHost.RootSiblingIndex(this) : m_Parent.m_Children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, so SetAsFirstSibling and SetAsLastSibling
			// also do nothing on roots in this stub; Unity instead reorders a root object among
			// the root objects of its scene.
			if ((object)m_Parent == null)
			{
				return;
			}
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			if (index < 0)
			{
				index = 0;
			}
			if (index > list.Count)
			{
				index = list.Count;
			}
			list.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			Transform[] children = m_Children.ToArray();
			foreach (Transform c in children)
			{
				c.SetParent(null, true);
			}
		}

		// Finds a child by name, or by a path of names separated by '/'.
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			string[] parts = name.Split('/');
			foreach (string part in parts)
			{
				if (part.Length == 0)
				{
					continue;
				}
				if (part == "..")
				{
					current = current.m_Parent;
					if ((object)current == null)
					{
						return null;
					}
					continue;
				}
				Transform next = null;
				foreach (Transform c in current.m_Children)
				{
					if (!c.m_Destroyed && c.m_GameObject.name == part)
					{
						next = c;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, parent))
				{
					return true;
				}
			}
			return false;
		}

		// Unity's enumerator walks the children by index, so children moved away while iterating are skipped.
		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		sealed class Enumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;

			internal Enumerator(Transform outer)
			{
				m_Outer = outer;
			}

			public object Current
			{
				get { return m_Outer.GetChild(m_Index); }
			}

			public bool MoveNext()
			{
				int count = m_Outer.childCount;
				return ++m_Index < count;
			}

			public void Reset()
			{
				m_Index = -1;
			}
		}

		// This transform and every transform below it, parents before children.
		internal List<Transform> GetAllInHierarchy()
		{
			List<Transform> list = new List<Transform>();
			CollectHierarchy(this, list);
			return list;
		}

		static void CollectHierarchy(Transform t, List<Transform> list)
		{
			list.Add(t);
			for (int i = 0; i < t.m_Children.Count; i++)
			{
				CollectHierarchy(t.m_Children[i], list);
			}
		}

		// ---- space conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = position;
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				v = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, v) + t.m_LocalPosition;
			}
			return v;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			List<Transform> chain = new List<Transform>();
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				chain.Add(t);
			}
			Vector3 v = position;
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				Transform t = chain[i];
				v = Quaternion.Inverse(t.m_LocalRotation) * (v - t.m_LocalPosition);
				v = DivideScale(v, t.m_LocalScale);
			}
			return v;
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = vector;
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				v = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, v);
			}
			return v;
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			List<Transform> chain = new List<Transform>();
			for (Transform t = this; (object)t != null; t = t.m_Parent)
			{
				chain.Add(t);
			}
			Vector3 v = vector;
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				v = DivideScale(Quaternion.Inverse(chain[i].m_LocalRotation) * v, chain[i].m_LocalScale);
			}
			return v;
		}

		static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		// ---- movement ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World)
			{
				position = position + translation;
			}
			else
			{
				position = position + TransformDirection(translation);
			}
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if ((object)relativeTo != null)
			{
				position = position + relativeTo.TransformDirection(translation);
			}
			else
			{
				position = position + translation;
			}
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
			{
				m_LocalRotation = m_LocalRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			if ((object)target != null)
			{
				LookAt(target.position, Vector3.up);
			}
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			if ((object)target != null)
			{
				LookAt(target.position, worldUp);
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-12f)
			{
				return;
			}
			rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}
}
