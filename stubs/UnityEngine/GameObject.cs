// Stand-in for the Unity engine: GameObject (components, active flags, tags, layers, Find, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroyOnLoad;
		internal bool m_InScene;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		// asset: an object that is not in the scene (a loaded prefab): it gets no messages and Find does not see it.
		internal GameObject(string name, bool asset)
		{
			base.SetObjectName(name);
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset)
			{
				EngineHost.RegisterGameObject(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is kept as the tag here, and null or empty becomes "Untagged";
			// Unity throws a UnityException when the tag is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here; Unity rejects a layer outside 0 to 31 with an error.
			set { m_Layer = value; }
		}

		public bool isStatic { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf)
				{
					return false;
				}
				Transform p = m_Transform.m_Parent;
				return (object)p == null || p.m_GameObject.activeInHierarchy;
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after)
			{
				EngineHost.OnHierarchyActiveChanged(this, after);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.GetAllInHierarchy())
			{
				t.m_GameObject.SetActive(state);
			}
		}

		public bool CompareTag(string tag)
		{
			// A plain string compare here; Unity logs an error when the tag asked for is not
			// defined.
			return m_Tag == tag;
		}

		// Unity 4 shortcut (obsolete in Unity 5, still called by the game).
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public NetworkView networkView
		{
			get { return GetComponent<NetworkView>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return EngineHost.AddComponentTo(this, componentType);
		}

		public Component AddComponent(string className)
		{
			Type t = EngineHost.FindTypeByName(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no type named " + className);
				return null;
			}
			return AddComponent(t);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			if (type == null)
			{
				return null;
			}
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.GetType().Name == type && !c.m_Destroyed)
				{
					return c;
				}
			}
			foreach (Component c in m_Components)
			{
				if (c.GetType().FullName == type && !c.m_Destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T && !c.m_Destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return (Component[])CollectComponents(type, false, false, false);
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (Transform t in m_Transform.GetAllInHierarchy())
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			Array a = CollectComponents(type, true, false, false);
			return a.Length > 0 ? (Component)a.GetValue(0) : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Transform t in m_Transform.GetAllInHierarchy())
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in t.m_GameObject.m_Components)
				{
					if (c is T && !c.m_Destroyed)
					{
						list.Add((T)(object)c);
					}
				}
			}
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return (Component[])CollectComponents(type, true, includeInactive, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public Component GetComponentInParent(Type type)
		{
			Array a = CollectComponents(type, false, false, true);
			return a.Length > 0 ? (Component)a.GetValue(0) : null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in t.m_GameObject.m_Components)
				{
					if (c is T && !c.m_Destroyed)
					{
						list.Add((T)(object)c);
					}
				}
			}
			return list.ToArray();
		}

		// The array has the element type asked for (as in Unity), so callers may cast it to T[].
		Array CollectComponents(Type type, bool children, bool includeInactive, bool parents)
		{
			List<Component> list = new List<Component>();
			if (type != null)
			{
				List<Transform> scope = new List<Transform>();
				if (children)
				{
					scope.AddRange(m_Transform.GetAllInHierarchy());
				}
				else if (parents)
				{
					for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					{
						scope.Add(t);
					}
				}
				else
				{
					scope.Add(m_Transform);
				}
				foreach (Transform t in scope)
				{
					if ((children || parents) && !includeInactive && !t.m_GameObject.activeInHierarchy)
					{
						continue;
					}
					foreach (Component c in t.m_GameObject.m_Components)
					{
						if (type.IsInstanceOfType(c) && !c.m_Destroyed)
						{
							list.Add(c);
						}
					}
				}
			}
			Type elementType = type != null && typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			Array result = Array.CreateInstance(elementType, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				result.SetValue(list[i], i);
			}
			return result;
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = EngineHost.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName)
		{
			SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				received |= EngineHost.SendMessageTo(t.m_GameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in m_Transform.GetAllInHierarchy())
			{
				received |= EngineHost.SendMessageTo(t.m_GameObject, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			return EngineHost.FindGameObject(name);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = EngineHost.FindGameObjectsWithTag(tag, true);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.FindGameObjectsWithTag(tag, false);
		}
	}
}
