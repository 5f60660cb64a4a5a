// Stand-in for the Unity engine: ScriptableObject (data objects not attached to a GameObject).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = EngineHost.FindTypeByName(className);
			return t == null ? null : CreateInstance(t);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			ScriptableObject so = (ScriptableObject)EngineHost.CreateBlank(type);
			EngineHost.CallScriptableObjectMessage(so, "Awake");
			EngineHost.CallScriptableObjectMessage(so, "OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
