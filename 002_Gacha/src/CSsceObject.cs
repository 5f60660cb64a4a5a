/*
 * Shows one cell of an Ssce texture atlas on a CPlane1x1 quad. Init adds the plane with the given
 * material and texture, and selects cell 0 when an Ssce is supplied. UpdateCellMap looks up the
 * named cell's pixel rectangle, sizes the quad to it in pixels and turns the rectangle into UVs.
 * The component runs in edit mode, so while m_reflesh is set, Update keeps reapplying m_cellName.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CSsceObject : MonoBehaviour
{
	public CPlane1x1 m_plane;

	public Ssce m_ssce;
	public string m_cellName;
	public bool m_reflesh;
	
	public static CSsceObject CreateObject(
		string objname,
		Ssce ssce)
	{
		// Both overloads forward to the full factory and leave the unused arguments null.
		return CreateObject(objname, null, null, ssce);
	}
	
	public static CSsceObject CreateObject(
		string objname,
		Material mat,
		Ssce ssce)
	{
		return CreateObject(objname, mat, null, ssce);
	}
	
	public static CSsceObject CreateObject(
		string objname,
		Material mat = null,
		Texture tex = null,
		Ssce ssce = null)
	{
		GameObject obj = new GameObject(objname);
		CSsceObject plane = obj.AddComponent<CSsceObject>();
		if (plane != null) {
			plane.Init(mat, tex, ssce);
		}
		
		return plane;
	}
	
	public static CSsceObject AddComponent(
		GameObject obj,
		Material mat = null,
		Texture tex = null,
		Ssce ssce = null)
	{
		CSsceObject plane = obj.AddComponent<CSsceObject>();
		if (plane != null) {
			plane.Init(mat, tex, ssce);
		}
		
		return plane;
	}
	
	void Awake ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		// A component added without the factory gets its plane here, with a default
		// Transparent/Diffuse material and no atlas.
		if(m_plane == null) {
			Init(null, null, null);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// m_reflesh is never cleared here, so the cell is reapplied every frame while it stays
		// true.
		if (m_reflesh == true) {
			UpdateCellMap(m_cellName);
		}
	}
	
	protected void UpdateCellMap(string name)
	{
		if (m_ssce == null) return;
		if (name == null) return;
		Ssce.TexData data = m_ssce.GetTexData(name);
		Vector2 ssce_size = m_ssce.GetTexSize();

		if (data != null) {
			float x = data.pos.x / ssce_size.x;
			// This flips y between the atlas rectangle, measured from the top, and UVs, measured
			// from the bottom. Example: a texture 256 high with a cell at pos.y 0 and size.y 64
			// gives y = 0.75, with the top UV at 1.0.
			float y = (float)(ssce_size.y - (data.pos.y + data.size.y)) / ssce_size.y;
			float width = data.size.x / ssce_size.x;
			float height = data.size.y / ssce_size.y;
			
			// The quad is centred on the origin and sized in pixels, so a 64x32 cell gives a 64x32
			// quad.
			m_plane.vertices[0] = new Vector3(-data.size.x * 0.5f, data.size.y * 0.5f, 0.0f);
			m_plane.vertices[1] = new Vector3(data.size.x * 0.5f, data.size.y * 0.5f, 0.0f);
			m_plane.vertices[2] = new Vector3(-data.size.x * 0.5f, -data.size.y * 0.5f, 0.0f);
			m_plane.vertices[3] = new Vector3(data.size.x * 0.5f, -data.size.y * 0.5f, 0.0f);
			
			m_plane.uvs[0].x = x;
			m_plane.uvs[0].y = y + height;
			m_plane.uvs[1].x = x + width;
			m_plane.uvs[1].y = y + height;
			m_plane.uvs[2].x = x;
			m_plane.uvs[2].y = y;
			m_plane.uvs[3].x = x + width;
			m_plane.uvs[3].y = y;
			
			m_plane.Reflesh();
			// m_cellName changes only when the lookup found data; an unknown name leaves the
			// previous cell shown.
			m_cellName = name;
		}
	}
	
	public void Init(Material mat, Texture tex, Ssce ssce)
	{
		if (mat == null) {
			mat = new Material(Shader.Find("Transparent/Diffuse"));
		}
		
		m_ssce = ssce;
		m_plane = CPlane1x1.AddComponent(gameObject, mat);
		m_plane.SetTexture(tex);
		
		if (m_ssce != null) {
			SetCell(0);
		}
	}
	
	public void SetSsce(Ssce ssce)
	{
		m_ssce = ssce;
	}
	
	public void SetMaterial(Material mat)
	{
		m_plane.SetMaterial(mat);
	}
	
	public Material GetMaterial()
	{
		return m_plane.GetMaterial();
	}
	
	public void SetColor(Color color)
	{
		m_plane.GetMaterial().color = color;
	}
	
	public void SetTexture(Texture tex)
	{
		m_plane.SetTexture(tex);
	}
	
	public void SetCell(string name)
	{
		// A repeated name is skipped; setting m_reflesh forces a reapply.
		if (name != m_cellName) {
			UpdateCellMap(name);
		}
	}
	
	public void SetCell(int index)
	{
		if (m_ssce != null) {
			UpdateCellMap(m_ssce.GetTexDataName(index));
		}
	}
	
	public int GetCellNum()
	{
		return m_ssce.GetTexDataNum();
	}
}
