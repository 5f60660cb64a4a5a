// Stand-in for the Unity engine: Resources, read from the folder given to EngineHost.Init.
// A path is looked up as <folder>/<path>.<ext>:
//   .prefab                          JSON description of a GameObject tree (see EngineHost.Prefab.cs)
//   .txt .bytes .xml .json .csv ...  TextAsset
//   .asset                           JSON {"type":"TypeName","fields":{...}}: a ScriptableObject (or other Object)
//   art (.png .mat .wav .ttf .anim .controller .shader .fbx ...)   a blank placeholder of the matching type
// A typed load of an art type (Texture, Material, Mesh, Font, AudioClip, AnimationClip, Shader,
// RuntimeAnimatorController, or a type given to EngineHost.RegisterArtType) with no file gives a blank
// placeholder named after the path; an untyped load of a path with no file gives null, like Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] s_PrefabExts = { ".prefab" };
		static readonly string[] s_TextExts = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml", ".tsv" };
		static readonly string[] s_AssetExts = { ".asset" };
		static readonly string[] s_TextureExts = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".exr", ".tif", ".tiff" };
		static readonly string[] s_MaterialExts = { ".mat" };
		static readonly string[] s_AudioExts = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
		static readonly string[] s_FontExts = { ".ttf", ".otf", ".fontsettings" };
		static readonly string[] s_AnimExts = { ".anim" };
		static readonly string[] s_ControllerExts = { ".controller", ".overrideController" };
		static readonly string[] s_ShaderExts = { ".shader" };
		static readonly string[] s_ModelExts = { ".fbx", ".obj", ".dae", ".blend", ".3ds" };

		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		internal static readonly Dictionary<string, Object> s_FileCache = new Dictionary<string, Object>();
		static Dictionary<string, string> s_Index;
		static readonly List<Type> s_ArtTypes = new List<Type>();

		internal static void ClearCache(bool destroyAssets)
		{
			if (destroyAssets)
			{
				foreach (Object o in s_Cache.Values)
				{
					if ((object)o != null)
					{
						DestroyAsset(o);
					}
				}
			}
			if (destroyAssets)
			{
				foreach (Object o in s_FileCache.Values)
				{
					if ((object)o != null)
					{
						DestroyAsset(o);
					}
				}
			}
			s_Cache.Clear();
			s_FileCache.Clear();
			s_Index = null;
		}

		static void DestroyAsset(Object o)
		{
			o.m_Destroyed = true;
			GameObject go = o as GameObject;
			if ((object)go != null)
			{
				foreach (Transform t in go.m_Transform.GetAllInHierarchy())
				{
					t.m_GameObject.m_Destroyed = true;
					foreach (Component c in t.m_GameObject.m_Components)
					{
						c.m_Destroyed = true;
					}
				}
			}
		}

		internal static void RegisterArtType(Type type)
		{
			if (type != null && !s_ArtTypes.Contains(type))
			{
				s_ArtTypes.Add(type);
			}
		}

		internal static bool IsArtType(Type type)
		{
			Type[] builtIn = { typeof(Texture), typeof(Material), typeof(Mesh), typeof(Font), typeof(AudioClip), typeof(AnimationClip), typeof(Shader), typeof(RuntimeAnimatorController) };
			foreach (Type b in builtIn)
			{
				if (b.IsAssignableFrom(type))
				{
					return true;
				}
			}
			foreach (Type b in s_ArtTypes)
			{
				if (b.IsAssignableFrom(type))
				{
					return true;
				}
			}
			return false;
		}

		// ---- public API ----

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			if (systemTypeInstance == null)
			{
				systemTypeInstance = typeof(Object);
			}
			path = NormalizePath(path);
			string key = path.ToLowerInvariant() + "|" + systemTypeInstance.FullName;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached)
			{
				return cached;
			}
			Object result = null;
			try
			{
				result = LoadUncached(path, systemTypeInstance);
			}
			catch (Exception e)
			{
				Debug.LogException(new UnityException("Resources.Load(\"" + path + "\") failed: " + e.Message, e));
			}
			if ((object)result != null)
			{
				s_Cache[key] = result;
			}
			return result;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(EngineHost.ResourcesPath, NormalizePath(path ?? ""));
			if (Directory.Exists(dir))
			{
				List<string> names = new List<string>();
				foreach (string file in Directory.GetFiles(dir))
				{
					string rel = Path.GetRelativePath(EngineHost.ResourcesPath, file);
					string noExt = Path.ChangeExtension(rel, null).Replace('\\', '/');
					if (!names.Contains(noExt) && !file.EndsWith(".meta"))
					{
						names.Add(noExt);
					}
				}
				names.Sort(StringComparer.Ordinal);
				foreach (string n in names)
				{
					Object o = Load(n, systemTypeInstance);
					if ((object)o != null)
					{
						list.Add(o);
					}
				}
			}
			Type elementType = typeof(Object).IsAssignableFrom(systemTypeInstance) ? systemTypeInstance : typeof(Object);
			Array result = Array.CreateInstance(elementType, list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				result.SetValue(list[i], i);
			}
			return (Object[])result;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return (T[])LoadAll(path, typeof(T));
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload == null)
			{
				return;
			}
			// This only forgets cache entries, so the next Load builds a new object (prefabs still
			// come from s_FileCache); Unity frees the asset's memory.
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_Cache)
			{
				if (ReferenceEquals(kv.Value, assetToUnload))
				{
					keys.Add(kv.Key);
				}
			}
			foreach (string k in keys)
			{
				s_Cache.Remove(k);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing; Unity unloads assets that nothing references any more.
			return new AsyncOperation();
		}

		// ---- lookup ----

		internal static bool Exists(string path)
		{
			return FindAnyFile(NormalizePath(path)) != null;
		}

		static string NormalizePath(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		// The file for path + one of the extensions, matched exactly first and then ignoring case.
		static string FindFile(string path, string[] exts)
		{
			string root = EngineHost.ResourcesPath;
			if (string.IsNullOrEmpty(root))
			{
				return null;
			}
			foreach (string ext in exts)
			{
				string full = Path.Combine(root, path + ext);
				if (File.Exists(full))
				{
					return full;
				}
			}
			Dictionary<string, string> index = GetIndex();
			foreach (string ext in exts)
			{
				string found;
				if (index.TryGetValue((path + ext).ToLowerInvariant(), out found))
				{
					return found;
				}
			}
			return null;
		}

		static string FindAnyFile(string path)
		{
			foreach (string[] exts in new string[][] { s_PrefabExts, s_AssetExts, s_TextExts, s_TextureExts, s_MaterialExts, s_AudioExts, s_FontExts, s_AnimExts, s_ControllerExts, s_ShaderExts, s_ModelExts })
			{
				string f = FindFile(path, exts);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		static Dictionary<string, string> GetIndex()
		{
			if (s_Index == null)
			{
				s_Index = new Dictionary<string, string>();
				string root = EngineHost.ResourcesPath;
				if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
				{
					foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(root, file).Replace('\\', '/').ToLowerInvariant();
						if (!s_Index.ContainsKey(rel))
						{
							s_Index[rel] = file;
						}
					}
				}
			}
			return s_Index;
		}

		static string LastName(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash < 0 ? path : path.Substring(slash + 1);
		}

		static Object LoadUncached(string path, Type type)
		{
			string name = LastName(path);
			string file;

			// GameObjects and components come from prefabs (or models).
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = LoadPrefab(path, name);
				if ((object)go == null)
				{
					return null;
				}
				return type == typeof(GameObject) ? go : go.GetComponent(type);
			}
			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				file = FindFile(path, s_TextExts);
				return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
			}
			if (type == typeof(Object))
			{
				GameObject go = LoadPrefab(path, name);
				if ((object)go != null)
				{
					return go;
				}
				file = FindFile(path, s_AssetExts);
				if (file != null)
				{
					return EngineHost.ReadAssetFile(file, name, type);
				}
				file = FindFile(path, s_TextExts);
				if (file != null)
				{
					return new TextAsset(name, File.ReadAllBytes(file));
				}
				Type art = ArtTypeOfFile(path);
				return art == null ? null : Blank(art, name);
			}
			// Another type: an .asset file of that type, else a placeholder for art types.
			file = FindFile(path, s_AssetExts);
			if (file != null)
			{
				Object o = EngineHost.ReadAssetFile(file, name, type);
				if ((object)o != null && type.IsInstanceOfType(o))
				{
					return o;
				}
			}
			if (IsArtType(type))
			{
				Type art = ArtTypeOfFile(path);
				if (art != null && type.IsAssignableFrom(art))
				{
					return Blank(art, name);
				}
				return Blank(type, name);
			}
			return null;
		}

		static GameObject LoadPrefab(string path, string name)
		{
			string file = FindFile(path, s_PrefabExts);
			if (file != null)
			{
				Object cached;
				if (s_FileCache.TryGetValue(file, out cached) && cached)
				{
					return (GameObject)cached;
				}
				GameObject go = EngineHost.ReadPrefabFile(file, name);
				if ((object)go != null)
				{
					s_FileCache[file] = go;
				}
				return go;
			}
			file = FindFile(path, s_ModelExts);
			if (file != null)
			{
				// A model file gives an empty GameObject of that name; Unity gives the imported
				// model with its meshes.
				return new GameObject(name, true);
			}
			return null;
		}

		static Type ArtTypeOfFile(string path)
		{
			if (FindFile(path, s_TextureExts) != null)
			{
				return typeof(Texture2D);
			}
			if (FindFile(path, s_MaterialExts) != null)
			{
				return typeof(Material);
			}
			if (FindFile(path, s_AudioExts) != null)
			{
				return typeof(AudioClip);
			}
			if (FindFile(path, s_FontExts) != null)
			{
				return typeof(Font);
			}
			if (FindFile(path, s_AnimExts) != null)
			{
				return typeof(AnimationClip);
			}
			if (FindFile(path, s_ControllerExts) != null)
			{
				return typeof(RuntimeAnimatorController);
			}
			if (FindFile(path, s_ShaderExts) != null)
			{
				return typeof(Shader);
			}
			return null;
		}

		static Object Blank(Type type, string name)
		{
			Object o = EngineHost.CreateBlank(type) as Object;
			if ((object)o != null)
			{
				o.name = name;
			}
			return o;
		}
	}
}
