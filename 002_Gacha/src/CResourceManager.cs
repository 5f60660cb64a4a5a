using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Cache of the resources loaded through Resources, and parent of the resource sets
/// (CResourceSet). A path may carry a file extension (e.g. ".ssce"); it is dropped for
/// Resources.Load. Failed loads are not cached.
/// </summary>
public class CResourceManager : MonoBehaviour {
	private static CResourceManager instance = null;

	private static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

	public static CResourceManager Instance {
		get {
			if (instance == null) {
				instance = (CResourceManager)Object.FindObjectOfType(typeof(CResourceManager));
				if (instance == null) {
					GameObject obj = new GameObject("CResourceManager");
					instance = obj.AddComponent<CResourceManager>();
				}
			}
			return instance;
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public static Object Load(string path) {
		if (string.IsNullOrEmpty(path)) {
			return null;
		}
		Object obj;
		if (s_Cache.TryGetValue(path, out obj) && obj != null) {
			return obj;
		}
		string load_path = path;
		string ext = Path.GetExtension(path);
		if (!string.IsNullOrEmpty(ext)) {
			load_path = path.Substring(0, path.Length - ext.Length);
		}
		obj = Resources.Load(load_path);
		if (obj != null) {
			s_Cache[path] = obj;
		}
		return obj;
	}

	public static void Clear() {
		s_Cache.Clear();
	}
}
