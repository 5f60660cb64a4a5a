// Stand-in for the Unity engine: UnityEngine.Object (identity, names, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		string m_Name = "";

		public Object()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		internal void EnsureInstanceID()
		{
			if (m_InstanceID == 0)
			{
				m_InstanceID = ++s_NextInstanceID;
			}
			if (m_Name == null)
			{
				m_Name = "";
			}
		}

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName()
		{
			return m_Name;
		}

		internal virtual void SetObjectName(string value)
		{
			m_Name = value ?? "";
		}

		internal object CloneShallow()
		{
			return MemberwiseClone();
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if (obj == null && other != null)
			{
				return false;
			}
			return CompareBaseObjects(this, obj);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A destroyed object compares equal to null, as in Unity.
		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null;
			bool rhsNull = (object)rhs == null;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (rhsNull)
			{
				return lhs.m_Destroyed;
			}
			if (lhsNull)
			{
				return rhs.m_Destroyed;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static implicit operator bool(Object exists)
		{
			return !CompareBaseObjects(exists, null);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return EngineHost.CloneObject(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineHost.CloneObject(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineHost.CloneObject(original, null, null);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so any object is destroyed at once. Unity
		/// refuses to destroy an asset unless the argument is true, and logs an error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			EngineHost.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if ((object)target == null)
			{
				return;
			}
			GameObject go = target as GameObject;
			if ((object)go == null)
			{
				Component c = target as Component;
				if ((object)c != null)
				{
					go = c.gameObject;
				}
			}
			// The flag is set on whatever GameObject was found, even one with a parent. Unity
			// applies DontDestroyOnLoad only to root GameObjects and gives a warning for any
			// other.
			if ((object)go != null)
			{
				go.m_DontDestroyOnLoad = true;
			}
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = EngineHost.FindObjects(type, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindObjects(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])EngineHost.FindObjects(typeof(T), false);
		}
	}
}
