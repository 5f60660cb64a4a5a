/*
 * Holds serialized arrays of asset references, and on Start moves itself under the
 * CResourceManager instance and asks the manager to load each path listed in m_files.
 */
using UnityEngine;

public class CResourceSet : MonoBehaviour
{
	[SerializeField]
	public Texture[] m_textures;
	[SerializeField]
	public Material[] m_materials;
	[SerializeField]
	public GameObject[] m_models;
	[SerializeField]
	public GameObject[] m_prefabs;
	[SerializeField]
	public SsAnimation[] m_animations;
	[SerializeField]
	public string[] m_files;

	protected static CResourceSet CreateObject(string objname)
	{
		GameObject obj = new GameObject(objname);
		CResourceSet resset = obj.AddComponent<CResourceSet>();
		return resset;
	}
	
	// Use this for initialization
	void Start ()
	{
		transform.parent = CResourceManager.Instance.transform;
		
		// Objects made through CreateObject have no m_files assigned, so the null check skips
		// loading for them.
		if (m_files != null) {
			foreach (string file in m_files) {
				CResourceManager.Load(file);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
