/*
 * Caches parsed cell sheets by path in a lazily created singleton, and uses a named cell to set a
 * quad's four UVs and scale the object to the cell's pixel size.
 */
using System.Collections.Generic;
using UnityEngine;

public class SsceManager
{
	protected static SsceManager instance;

	private Dictionary<string, Ssce> m_SsceList = new Dictionary<string, Ssce>();
	

	private SsceManager(){}
	
	public static SsceManager Instance
	{
		get 
		{
			if(instance == null)
			{
				instance = new SsceManager();
				if(instance == null) Debug.LogError("Instance Error");
			}
			return instance;
		}
	}

	private void Load(string path)
	{
		if (!m_SsceList.ContainsKey(path)) {
			m_SsceList.Add(path, new Ssce(path));
		}
		return;
	}
	
	public Ssce GetSsce(string path) 
	{
		Load(path);
		// Load runs first so the key is present; each path is parsed only once.
		return m_SsceList[path];
	}

	public Ssce SetUV(GameObject obj, string ssce_path, string cell)
	{
		MeshFilter filter = obj.GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		return SetUV(obj, mesh, ssce_path, cell);
	}
	
	public Ssce SetUV(GameObject obj, Mesh mesh, string ssce_path, string cell)
	{
		Ssce ssce = GetSsce(ssce_path);
		Vector2[] uvs = mesh.uv;
		
		Vector2 srcNum = ssce.GetTexSize();
		Ssce.TexData data = ssce.GetTexData(cell);		
		
		float x = data.pos.x;
		// Cell positions count from the top and UVs from the bottom, so y is flipped: in a
		// 256-pixel-high sheet, a 32-high cell at y 0 gives v from 224/256 = 0.875 to 1.
		float y = srcNum.y - (data.pos.y + data.size.y);
		float width  = data.size.x;
		float height = data.size.y;
		
		//0-3
		uvs[0].x = x / srcNum.x;
		uvs[0].y = y / srcNum.y;
		uvs[1].x = (x + width) / srcNum.x;
		uvs[1].y = y / srcNum.y;
		uvs[2].x = x / srcNum.x;
		uvs[2].y = (y + height) / srcNum.y;
		uvs[3].x = (x + width) / srcNum.x;
		uvs[3].y = (y + height) / srcNum.y;
		mesh.uv = uvs;
		
		obj.gameObject.transform.localScale = new Vector3(width, height, 1);
		
		return ssce;
	}
}
