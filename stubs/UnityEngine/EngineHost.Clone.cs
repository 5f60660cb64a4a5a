// Stand-in for the Unity engine: EngineHost's Instantiate (clones a hierarchy and its serialized field values,
// with references inside the cloned hierarchy pointed at the clones).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}

		internal static Object CloneObject(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_Destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original as GameObject;
			Component srcComponent = original as Component;
			if ((object)srcGo == null && (object)srcComponent != null)
			{
				srcGo = srcComponent.m_GameObject;
			}
			if ((object)srcGo != null)
			{
				return CloneHierarchy(srcGo, srcComponent, position, rotation);
			}
			return CloneAsset(original);
		}

		static Object CloneHierarchy(GameObject srcGo, Component srcComponent, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneNode(srcGo, null, map, pairs);
			root.SetObjectName(srcGo.name + "(Clone)");

			// The clone is a root object placed where the original is in the world.
			Transform src = srcGo.m_Transform;
			root.m_Transform.m_LocalPosition = src.position;
			root.m_Transform.m_LocalRotation = src.rotation;
			root.m_Transform.m_LocalScale = src.lossyScale;
			if (position.HasValue)
			{
				root.m_Transform.m_LocalPosition = position.Value;
			}
			if (rotation.HasValue)
			{
				root.m_Transform.m_LocalRotation = rotation.Value;
			}

			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
			}

			List<Transform> all = root.m_Transform.GetAllInHierarchy();
			foreach (Transform t in all)
			{
				t.m_GameObject.m_IsAsset = false;
				RegisterGameObject(t.m_GameObject);
				foreach (Component c in t.m_GameObject.m_Components)
				{
					RegisterComponent(c);
				}
			}
			if (root.activeInHierarchy)
			{
				foreach (GameObject g in AffectedByActivation(root))
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						if (!g.m_Destroyed && g.activeInHierarchy)
						{
							ActivateComponent(c);
						}
					}
				}
			}
			if ((object)srcComponent != null)
			{
				object mapped;
				return map.TryGetValue(srcComponent, out mapped) ? (Object)mapped : null;
			}
			return root;
		}

		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			Transform t = go.m_Transform;
			t.m_LocalPosition = src.m_Transform.m_LocalPosition;
			t.m_LocalRotation = src.m_Transform.m_LocalRotation;
			t.m_LocalScale = src.m_Transform.m_LocalScale;
			map[src.m_Transform] = t;
			if ((object)parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed || c is Transform)
				{
					continue;
				}
				Component copy = CreateComponentInstance(c.GetType());
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				Behaviour b = c as Behaviour;
				if ((object)b != null)
				{
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (!child.m_Destroyed)
				{
					CloneNode(child.m_GameObject, t, map, pairs);
				}
			}
			return go;
		}

		static Object CloneAsset(Object original)
		{
			Type type = original.GetType();
			Object copy;
			if (type.Assembly == typeof(Object).Assembly)
			{
				copy = (Object)original.CloneShallow();
				copy.m_InstanceID = 0;
				copy.m_Destroyed = false;
				copy.EnsureInstanceID();
				CopyCollectionsInPlace(copy);
			}
			else
			{
				copy = (Object)CreateBlank(type);
				CopyFields(original, copy, new Dictionary<object, object>(new RefComparer()));
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// An engine object copied member by member gets its own lists, arrays and dictionaries.
		static void CopyCollectionsInPlace(object obj)
		{
			for (Type t = obj.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(obj);
					if (v is Array || v is IList || v is IDictionary)
					{
						f.SetValue(obj, CopyValue(v, f.FieldType, null, 0, true));
					}
				}
			}
		}

		// Copies what Unity would serialize: for game types the public and [SerializeField] fields of
		// serializable types; for engine types (this assembly) every field.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engine && !IsSerializedField(f))
					{
						continue;
					}
					object v = f.GetValue(src);
					try
					{
						f.SetValue(dst, CopyValue(v, f.FieldType, map, 0, engine));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializableType(f.FieldType, 0);
		}

		static bool IsSystemType(Type t)
		{
			string ns = t.Namespace ?? "";
			return t.Assembly == typeof(object).Assembly || ns == "System" || ns.StartsWith("System.");
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (depth > 7)
			{
				return false;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				Type e = t.GetElementType();
				return t.GetArrayRank() == 1 && !e.IsArray && !IsGenericList(e) && IsSerializableType(e, depth + 1);
			}
			if (IsGenericList(t))
			{
				Type e = t.GetGenericArguments()[0];
				return !e.IsArray && !IsGenericList(e) && IsSerializableType(e, depth + 1);
			}
			if (t.Assembly == typeof(Object).Assembly)
			{
				return t.IsValueType || t.IsSerializable;
			}
			if (IsSystemType(t) || t.IsAbstract || t.IsInterface || t.IsGenericType || t.IsPointer)
			{
				return false;
			}
			if (typeof(Delegate).IsAssignableFrom(t))
			{
				return false;
			}
			return t.IsSerializable;
		}

		static bool IsGenericList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth, bool engine)
		{
			if (value == null)
			{
				if (engine || depth > 7)
				{
					return null;
				}
				// Unity's serializer never leaves these null.
				if (declared == typeof(string))
				{
					return "";
				}
				if (declared.IsArray)
				{
					return Array.CreateInstance(declared.GetElementType(), 0);
				}
				if (IsGenericList(declared))
				{
					return Activator.CreateInstance(declared);
				}
				if (!typeof(Object).IsAssignableFrom(declared) && !declared.IsValueType && IsSerializableType(declared, depth))
				{
					return CreateBlank(declared);
				}
				return null;
			}
			Object uo = value as Object;
			if ((object)uo != null)
			{
				object mapped;
				if (map != null && map.TryGetValue(uo, out mapped))
				{
					return mapped;
				}
				return uo;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
			{
				return value;
			}
			if (t.IsValueType)
			{
				return value;
			}
			Array arr = value as Array;
			if (arr != null)
			{
				if (arr.Rank != 1)
				{
					return arr.Clone();
				}
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1, engine), i);
				}
				return copy;
			}
			if (IsGenericList(t))
			{
				Type et = t.GetGenericArguments()[0];
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object o in src)
				{
					copy.Add(CopyValue(o, et, map, depth + 1, engine));
				}
				return copy;
			}
			if (engine)
			{
				IDictionary dict = value as IDictionary;
				if (dict != null && t.GetConstructor(Type.EmptyTypes) != null)
				{
					IDictionary copy = (IDictionary)Activator.CreateInstance(t);
					foreach (DictionaryEntry e in dict)
					{
						copy[e.Key] = e.Value;
					}
					return copy;
				}
				return value;
			}
			if (depth > 7 || !IsSerializableType(t, depth))
			{
				return null;
			}
			object inst = CreateBlank(t);
			CopyFields(value, inst, map);
			return inst;
		}
	}
}
