using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// オブジェクトプール.
/// BattleEffects registers one ObjectCache per effect prefab and calls Initialize, which makes
/// cacheSize inactive copies of each under this object. Spawn hands out an inactive copy (or, when
/// the pool is used up or the prefab has no pool, a new instance), and Destroy puts a pooled copy
/// back by deactivating it; objects that are not from a pool are really destroyed. The static
/// Destroy(GameObject) hides Object.Destroy on purpose, so callers write Spawner.Destroy(go).
/// </summary>
public class Spawner : MonoBehaviour
{
	private static Spawner s_Instance = null;

	private List<ObjectCache> m_Caches = new List<ObjectCache>();

	//	プレハブ → 作成済みの複製
	private Dictionary<GameObject, List<GameObject>> m_Pool = new Dictionary<GameObject, List<GameObject>>();

	//	貸し出し中・待機中の複製 → 元のプレハブ
	private Dictionary<GameObject, GameObject> m_PooledObjects = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// The Spawner of the scene; one is made on first use when the scene has none.
	/// </summary>
	public static Spawner Instance()
	{
		if( s_Instance == null )
		{
			s_Instance = FindObjectOfType( typeof(Spawner) ) as Spawner;
			if( s_Instance == null )
			{
				GameObject obj = new GameObject( "Spawner" );
				s_Instance = obj.AddComponent<Spawner>();
			}
		}
		return s_Instance;
	}

	void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = this;
		}
	}

	void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
		}
	}

	public List<ObjectCache> GetCaches()
	{
		return m_Caches;
	}

	/// <summary>
	/// 登録されたキャッシュを作成する. Caches already built keep their copies, so calling it again
	/// only fills the new entries (or grows an entry whose cacheSize was raised).
	/// </summary>
	public void Initialize()
	{
		foreach( ObjectCache cache in m_Caches )
		{
			if( cache == null || cache.prefab == null )
			{
				continue;
			}
			List<GameObject> list;
			if( !m_Pool.TryGetValue( cache.prefab, out list ) )
			{
				list = new List<GameObject>();
				m_Pool.Add( cache.prefab, list );
			}
			while( list.Count < cache.cacheSize )
			{
				GameObject obj = Instantiate( cache.prefab );
				obj.name = cache.prefab.name;
				obj.transform.parent = transform;
				obj.SetActive( false );
				list.Add( obj );
				m_PooledObjects[obj] = cache.prefab;
			}
		}
	}

	/// <summary>
	/// 生成（プールに空きがあれば再利用）
	/// </summary>
	public static GameObject Spawn( GameObject prefab, Vector3 position, Quaternion rotation )
	{
		if( prefab == null )
		{
			return null;
		}
		Spawner spawner = Instance();
		List<GameObject> list;
		if( spawner.m_Pool.TryGetValue( prefab, out list ) )
		{
			// Copies destroyed from outside are dropped from the pool.
			list.RemoveAll( o => o == null );
			foreach( GameObject obj in list )
			{
				if( !obj.activeSelf )
				{
					obj.transform.position = position;
					obj.transform.rotation = rotation;
					obj.SetActive( true );
					return obj;
				}
			}
		}
		return Instantiate( prefab, position, rotation ) as GameObject;
	}

	/// <summary>
	/// 破棄（プールの物は非アクティブにして返す）
	/// </summary>
	public static void Destroy( GameObject obj )
	{
		if( obj == null )
		{
			return;
		}
		Spawner spawner = s_Instance;
		if( spawner != null && spawner.m_PooledObjects.ContainsKey( obj ) )
		{
			// Effects may have been hung under another object; they go back under the Spawner.
			obj.transform.parent = spawner.transform;
			obj.SetActive( false );
			return;
		}
		Object.Destroy( obj );
	}
}
