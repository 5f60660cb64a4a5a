// Stand-in for the Unity engine: AssetBundle. No bundle is ever downloaded here: a bundle holds the assets
// put into it by the host (EngineHost.AddAssetBundleAsset), and otherwise falls back to the resource of the
// same name in the resources folder (first in a folder named after the bundle, e.g. STORY_XML/StoryDatainfo),
// so bundle content can ship as plain resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal Object m_MainAsset;
		internal bool m_Unloaded;
		// a name the resources folder lacks loads as a blank placeholder of this type (e.g. AudioClip); null: as null
		internal Type m_BlankType;

		public AssetBundle()
		{
		}

		public Object mainAsset
		{
			get { return m_MainAsset; }
		}

		public bool Contains(string name)
		{
			if (name == null || m_Unloaded)
			{
				return false;
			}
			return m_Assets.ContainsKey(name) || Resources.Exists(InFolder(name)) || Resources.Exists(name);
		}

		public Object Load(string name)
		{
			return Load(name, typeof(Object));
		}

		public Object Load(string name, Type type)
		{
			if (name == null || m_Unloaded)
			{
				return null;
			}
			Object o;
			if (m_Assets.TryGetValue(name, out o) && o && (type == null || type.IsInstanceOfType(o)))
			{
				return o;
			}
			string path = Resources.Exists(InFolder(name)) ? InFolder(name) : name;
			Object r = Resources.Load(path, type ?? typeof(Object));
			if (r == null && m_BlankType != null && (type == null || type.IsAssignableFrom(m_BlankType)))
			{
				r = Resources.Load(name, m_BlankType);
			}
			return r;
		}

		string InFolder(string asset)
		{
			return string.IsNullOrEmpty(name) ? asset : name + "/" + asset;
		}

		public T Load<T>(string name) where T : Object
		{
			return (T)Load(name, typeof(T));
		}

		public Object LoadAsset(string name)
		{
			return Load(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			return Load(name, type);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)Load(name, typeof(T));
		}

		public Object[] LoadAll()
		{
			return LoadAll(typeof(Object));
		}

		public Object[] LoadAll(Type type)
		{
			List<Object> list = new List<Object>();
			if (!m_Unloaded)
			{
				foreach (Object o in m_Assets.Values)
				{
					if (o && type.IsInstanceOfType(o))
					{
						list.Add(o);
					}
				}
			}
			return list.ToArray();
		}

		public Object[] LoadAllAssets()
		{
			return LoadAll(typeof(Object));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Unloaded = true;
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in m_Assets.Values)
				{
					if (o)
					{
						Object.DestroyImmediate(o, true);
					}
				}
			}
			m_Assets.Clear();
		}
	}
}
