using UnityEngine;

/// <summary>
/// Base of the components that exist once (SoundPlayer, StatusMenu, AssetBundleManager, ...).
/// Instance returns the one in the scene, or creates it on a new GameObject named after the class
/// on first use. Subclasses do their start-up in Init, which runs once from Awake.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_Instance;

	/// <summary>
	/// Set on the object (in the scene) to keep it across scene loads; Awake then calls
	/// DontDestroyOnLoad before Init, and subclasses skip their own call.
	/// </summary>
	public bool _DontDestroyOnLoad = false;

	private bool m_IsInitialized = false;

	public static T Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = (T)FindObjectOfType(typeof(T));
				if (s_Instance == null)
				{
					// AddComponent runs Awake at once, so Init has run before this returns.
					GameObject obj = new GameObject(typeof(T).Name);
					s_Instance = obj.AddComponent<T>();
				}
				else
				{
					// Found in the scene before its own Awake ran: initialise it now.
					(s_Instance as SingletonMonoBehaviour<T>).InitOnce();
				}
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// True while an instance exists; never creates one.
	/// </summary>
	public static bool IsAlive()
	{
		return s_Instance != null;
	}

	/// <summary>
	/// Destroys the instance's GameObject; the next Instance creates a new one.
	/// </summary>
	public static void DestroyInstance()
	{
		if (s_Instance != null)
		{
			Destroy(s_Instance.gameObject);
		}
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this as T;
		}
		else if (s_Instance != this)
		{
			// A second copy (e.g. a scene loaded again while the first one is kept) removes itself.
			Destroy(gameObject);
			return;
		}
		InitOnce();
	}

	private void InitOnce()
	{
		if (m_IsInitialized)
		{
			return;
		}
		m_IsInitialized = true;
		if (_DontDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		Init();
	}

	/// <summary>
	/// Start-up of the singleton (the subclass's Awake).
	/// </summary>
	protected virtual void Init()
	{
	}
}
