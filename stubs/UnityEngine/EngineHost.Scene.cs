// Stand-in for the Unity engine: EngineHost's scene (live objects, components, messages, destroys, finds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<Component> s_Scripts = new List<Component>();
		static readonly List<Component> s_StartQueue = new List<Component>();

		// ---- messages found by name, cached per type ----

		internal sealed class MessageTable
		{
			public MethodInfo Awake;
			public MethodInfo OnEnable;
			public MethodInfo Start;
			public MethodInfo Update;
			public MethodInfo LateUpdate;
			public MethodInfo FixedUpdate;
			public MethodInfo OnGUI;
			public MethodInfo OnDisable;
			public MethodInfo OnDestroy;

			public bool HasFrameMessage
			{
				get { return Update != null || LateUpdate != null || FixedUpdate != null || OnGUI != null; }
			}
		}

		static readonly Dictionary<Type, MessageTable> s_Messages = new Dictionary<Type, MessageTable>();

		internal static MessageTable GetMessages(Type type)
		{
			MessageTable mt;
			if (!s_Messages.TryGetValue(type, out mt))
			{
				mt = new MessageTable();
				mt.Awake = FindMessage(type, "Awake");
				mt.OnEnable = FindMessage(type, "OnEnable");
				mt.Start = FindMessage(type, "Start");
				mt.Update = FindMessage(type, "Update");
				mt.LateUpdate = FindMessage(type, "LateUpdate");
				mt.FixedUpdate = FindMessage(type, "FixedUpdate");
				mt.OnGUI = FindMessage(type, "OnGUI");
				mt.OnDisable = FindMessage(type, "OnDisable");
				mt.OnDestroy = FindMessage(type, "OnDestroy");
				s_Messages[type] = mt;
			}
			return mt;
		}

		static MethodInfo FindMessage(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
					{
						return m;
					}
				}
			}
			return null;
		}

		static object Call(Component c, MethodInfo m)
		{
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, c);
			}
			catch (Exception e)
			{
				Debug.LogException(e, c);
			}
			return null;
		}

		static bool IsEnabled(Component c)
		{
			Behaviour b = c as Behaviour;
			return (object)b == null || b.m_Enabled;
		}

		// A script found by its name through SendMessage, StartCoroutine(string) and Invoke.
		static readonly Dictionary<string, MethodInfo[]> s_MethodCache = new Dictionary<string, MethodInfo[]>();

		internal static MethodInfo FindMethod(Type type, string name, object value, bool forCoroutine)
		{
			string key = type.AssemblyQualifiedName + "|" + name;
			MethodInfo[] found;
			if (!s_MethodCache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				s_MethodCache[key] = found;
			}
			MethodInfo fallback = null;
			foreach (MethodInfo m in found)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value == null)
				{
					if (ps.Length == 0)
					{
						return m;
					}
					if (fallback == null)
					{
						fallback = m;
					}
				}
				else if (ps.Length == 1 && (ps[0].ParameterType.IsInstanceOfType(value) || ps[0].ParameterType == typeof(object)))
				{
					return m;
				}
				else if (ps.Length == 1 && IsConvertible(value, ps[0].ParameterType))
				{
					fallback = m;
				}
				else if (ps.Length == 0 && fallback == null)
				{
					fallback = m;
				}
			}
			return fallback;
		}

		static bool IsConvertible(object value, Type target)
		{
			return value is IConvertible && (target.IsPrimitive || target.IsEnum);
		}

		static object[] MakeArgs(MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 0)
			{
				return null;
			}
			Type pt = ps[0].ParameterType;
			if (value == null)
			{
				return new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
			}
			if (!pt.IsInstanceOfType(value))
			{
				try
				{
					value = pt.IsEnum ? Enum.ToObject(pt, value) : Convert.ChangeType(value, pt);
				}
				catch (Exception)
				{
				}
			}
			return new object[] { value };
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if ((object)go == null || go.m_Destroyed || !go.activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour))
				{
					continue;
				}
				MethodInfo m = FindMethod(c.GetType(), methodName, value, false);
				if (m == null)
				{
					continue;
				}
				received = true;
				try
				{
					object result = m.Invoke(c, MakeArgs(m, value));
					IEnumerator routine = result as IEnumerator;
					if (routine != null)
					{
						((MonoBehaviour)c).StartCoroutine(routine);
					}
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e, c);
				}
				catch (Exception e)
				{
					Debug.LogException(e, c);
				}
			}
			return received;
		}

		internal static void CallScriptableObjectMessage(ScriptableObject so, string name)
		{
			for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					try
					{
						m.Invoke(so, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e, so);
					}
					return;
				}
			}
		}

		// ---- objects and components ----

		internal static void RegisterGameObject(GameObject go)
		{
			go.m_InScene = true;
			s_GameObjects.Add(go);
		}

		static void RegisterComponent(Component c)
		{
			if (GetMessages(c.GetType()).HasFrameMessage)
			{
				int order = ExecutionOrder(c);
				int i = s_Scripts.Count;
				while (i > 0 && ExecutionOrder(s_Scripts[i - 1]) > order)
				{
					i--;
				}
				s_Scripts.Insert(i, c);
			}
		}

		static readonly Dictionary<Type, int> s_ExecutionOrder = new Dictionary<Type, int>();

		/// <summary>
		/// Unity's Script Execution Order (a project setting): the frame messages of a type with a higher
		/// order come after those of the default order 0.
		/// </summary>
		public static void SetExecutionOrder(Type type, int order)
		{
			s_ExecutionOrder[type] = order;
		}

		static int ExecutionOrder(Component c)
		{
			int order;
			return s_ExecutionOrder.TryGetValue(c.GetType(), out order) ? order : 0;
		}

		internal static Component CreateComponentInstance(Type type)
		{
			return (Component)CreateBlank(type);
		}

		internal static Component AddComponentTo(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + (type == null ? "null" : type.Name) + " is not a component type that can be added");
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.m_Transform;
			}
			if (go.m_Destroyed)
			{
				return null;
			}
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent rc = (RequireComponent)a;
				foreach (Type required in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (required != null && required != type && (object)go.GetComponent(required) == null && !required.IsAbstract)
					{
						AddComponentTo(go, required);
					}
				}
			}
			Component c = CreateComponentInstance(type);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (go.m_InScene)
			{
				RegisterComponent(c);
				if (go.activeInHierarchy)
				{
					ActivateComponent(c);
				}
			}
			return c;
		}

		static void QueueStart(Component c)
		{
			if (!c.m_Started && !c.m_StartQueued)
			{
				c.m_StartQueued = true;
				s_StartQueue.Add(c);
			}
		}

		// Awake (once), then OnEnable when enabled, then Start before the first Update.
		static void ActivateComponent(Component c)
		{
			if (c.m_Destroyed || !c.m_GameObject.m_InScene)
			{
				return;
			}
			MessageTable mt = GetMessages(c.GetType());
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Call(c, mt.Awake);
				if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (IsEnabled(c) && !c.m_EnableCalled)
			{
				c.m_EnableCalled = true;
				Call(c, mt.OnEnable);
				if (c.m_Destroyed)
				{
					return;
				}
			}
			if (IsEnabled(c))
			{
				QueueStart(c);
			}
		}

		static void DeactivateComponent(Component c, bool stopCoroutines)
		{
			if (c.m_Destroyed)
			{
				return;
			}
			if (c.m_EnableCalled)
			{
				c.m_EnableCalled = false;
				Call(c, GetMessages(c.GetType()).OnDisable);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (stopCoroutines && (object)mb != null)
			{
				StopCoroutines(mb, null, null, null);
			}
		}

		internal static void OnBehaviourEnabledChanged(Behaviour b)
		{
			GameObject go = b.m_GameObject;
			if ((object)go == null || b.m_Destroyed || !go.m_InScene || !go.activeInHierarchy)
			{
				return;
			}
			if (b.m_Enabled)
			{
				ActivateComponent(b);
			}
			else
			{
				DeactivateComponent(b, false);
			}
		}

		// The objects under go (go included) whose activeInHierarchy follows go's: subtrees switched off
		// by their own activeSelf are left out.
		static List<GameObject> AffectedByActivation(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			CollectAffected(go.m_Transform, list, true);
			return list;
		}

		static void CollectAffected(Transform t, List<GameObject> list, bool isRoot)
		{
			if (!isRoot && !t.m_GameObject.m_ActiveSelf)
			{
				return;
			}
			list.Add(t.m_GameObject);
			for (int i = 0; i < t.m_Children.Count; i++)
			{
				CollectAffected(t.m_Children[i], list, false);
			}
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (!go.m_InScene || go.m_Destroyed)
			{
				return;
			}
			foreach (GameObject g in AffectedByActivation(go))
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					if (nowActive)
					{
						if (g.activeInHierarchy)
						{
							ActivateComponent(c);
						}
					}
					else
					{
						DeactivateComponent(c, true);
					}
				}
			}
		}

		// ---- finding ----

		public static GameObject[] GetRootObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_GameObjects)
			{
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
				{
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		public static GameObject[] GetAllGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_GameObjects)
			{
				if (!go.m_Destroyed)
				{
					list.Add(go);
				}
			}
			return list.ToArray();
		}

		internal static int RootSiblingIndex(Transform t)
		{
			int index = 0;
			foreach (GameObject go in s_GameObjects)
			{
				if (go.m_Destroyed || (object)go.m_Transform.m_Parent != null)
				{
					continue;
				}
				if (ReferenceEquals(go.m_Transform, t))
				{
					return index;
				}
				index++;
			}
			return 0;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (!go.m_Destroyed && go.name == name && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			bool fromRoot = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? "" : path.Substring(slash + 1);
			foreach (GameObject go in s_GameObjects)
			{
				if (go.m_Destroyed || go.name != first)
				{
					continue;
				}
				if (fromRoot && (object)go.m_Transform.m_Parent != null)
				{
					continue;
				}
				Transform t = rest.Length == 0 ? go.m_Transform : go.m_Transform.Find(rest);
				if ((object)t != null && t.m_GameObject.activeInHierarchy)
				{
					return t.m_GameObject;
				}
			}
			return null;
		}

		internal static GameObject[] FindGameObjectsWithTag(string tag, bool firstOnly)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_GameObjects)
			{
				if (!go.m_Destroyed && go.CompareTag(tag) && go.activeInHierarchy)
				{
					list.Add(go);
					if (firstOnly)
					{
						break;
					}
				}
			}
			return list.ToArray();
		}

		// Active scene objects of the type; the array has that element type, as in Unity.
		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> list = new List<Object>();
			if (type != null)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (go.m_Destroyed || !go.activeInHierarchy)
					{
						continue;
					}
					if (type.IsInstanceOfType(go))
					{
						list.Add(go);
					}
					else
					{
						foreach (Component c in go.m_Components)
						{
							if (!c.m_Destroyed && type.IsInstanceOfType(c))
							{
								list.Add(c);
							}
						}
					}
					if (firstOnly && list.Count > 0)
					{
						break;
					}
				}
			}
			Type elementType = type != null && typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array result = Array.CreateInstance(elementType, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				result.SetValue(list[i], i);
			}
			return (Object[])result;
		}

		// ---- frame phases ----

		static void RunStarts()
		{
			for (int pass = 0; pass < 8 && s_StartQueue.Count > 0; pass++)
			{
				Component[] queue = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (Component c in queue)
				{
					c.m_StartQueued = false;
					if (c.m_Destroyed || c.m_Started || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy)
					{
						continue;
					}
					c.m_Started = true;
					MessageTable mt = GetMessages(c.GetType());
					object result = Call(c, mt.Start);
					IEnumerator routine = result as IEnumerator;
					MonoBehaviour mb = c as MonoBehaviour;
					if (routine != null && (object)mb != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					{
						StartCoroutineFor(mb, routine, "Start");
					}
				}
			}
		}

		// which: 0 Update, 1 LateUpdate, 2 FixedUpdate, 3 OnGUI (once a frame: GUI draws nothing here).
		static void RunUpdateMessage(int which)
		{
			foreach (Component c in s_Scripts.ToArray())
			{
				if (c.m_Destroyed || !c.m_Started)
				{
					continue;
				}
				MessageTable mt = GetMessages(c.GetType());
				MethodInfo m = which == 0 ? mt.Update : which == 1 ? mt.LateUpdate : which == 2 ? mt.FixedUpdate : mt.OnGUI;
				if (m == null || !IsEnabled(c) || !c.m_GameObject.activeInHierarchy)
				{
					continue;
				}
				Call(c, m);
			}
		}

		static void Compact()
		{
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Scripts.RemoveAll(c => c.m_Destroyed);
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		// ---- destroy ----

		struct DestroyEntry
		{
			public Object Target;
			public float Due;
		}

		static readonly List<DestroyEntry> s_DestroyQueue = new List<DestroyEntry>();

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			DestroyEntry e;
			e.Target = obj;
			e.Due = delay > 0f ? Time.s_Time + delay : float.NegativeInfinity;
			s_DestroyQueue.Add(e);
		}

		static void RunDestroys()
		{
			if (s_DestroyQueue.Count == 0)
			{
				return;
			}
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].Due <= Time.s_Time)
				{
					due.Add(s_DestroyQueue[i].Target);
					s_DestroyQueue.RemoveAt(i);
					i--;
				}
			}
			foreach (Object o in due)
			{
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				DestroyComponent(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			GameObject go = c.m_GameObject;
			bool live = (object)go != null && go.m_InScene;
			if (live && c.m_EnableCalled)
			{
				c.m_EnableCalled = false;
				Call(c, GetMessages(c.GetType()).OnDisable);
			}
			if (live && c.m_Awoken)
			{
				Call(c, GetMessages(c.GetType()).OnDestroy);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				StopCoroutines(mb, null, null, null);
				CancelInvokes(mb, null);
			}
			c.m_Destroyed = true;
			if ((object)go != null)
			{
				go.m_Components.Remove(c);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = go.m_Transform.GetAllInHierarchy();
			if (go.m_InScene)
			{
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						if (!c.m_Destroyed && c.m_EnableCalled)
						{
							c.m_EnableCalled = false;
							Call(c, GetMessages(c.GetType()).OnDisable);
						}
					}
				}
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						if (!c.m_Destroyed && c.m_Awoken)
						{
							c.m_Awoken = false;
							Call(c, GetMessages(c.GetType()).OnDestroy);
						}
					}
				}
			}
			// Objects made children during OnDestroy go too.
			all = go.m_Transform.GetAllInHierarchy();
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_GameObject.m_Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						StopCoroutines(mb, null, null, null);
						CancelInvokes(mb, null);
					}
					c.m_Destroyed = true;
				}
				t.m_GameObject.m_Destroyed = true;
			}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null)
			{
				parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
		}
	}
}
