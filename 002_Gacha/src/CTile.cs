/*
 * Builds a flat rectangular mesh centred on the object and cut into a grid of slice_x by slice_y
 * cells, with one vertex and one UV per grid point and two triangles per cell. Init fills the
 * vertex, UV and triangle arrays and uploads them to a new Mesh; the Set methods edit those
 * arrays, and Reflesh uploads them again to the same mesh. Because the class runs in edit mode,
 * Update builds the mesh whenever init is false and re-uploads whenever reflesh is set, so both
 * flags can be toggled from the inspector.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class CTile : MonoBehaviour
{
	public Mesh mesh;
	public Material material;
	public Texture texture;

	/// <summary>
	/// Kept after Init so edits can be uploaded by Reflesh; vertices and uvs are row-major, index =
	/// row * (slice_x + 1) + column, with row 0 at the top.
	/// </summary>
	public Vector3[] vertices;
	public Vector2[] uvs;
	public int[] triangles;
	public bool init;
	public bool reflesh;

	public int width = 100;
	public int height = 100;

	public int slice_x = 3; // x軸分割数
	public int slice_y = 3; // y軸分割数

	public static CTile CreateObject(string objname, int width, int height, int slice_x = 3, int slice_y = 3, 
		Material mat = null, Texture tex = null)
	{
		CTile tile = new GameObject(objname).AddComponent<CTile>();
		if (tile != null) {
			tile.Init(width, height, slice_x, slice_y, mat, tex);
		}
		return tile;
	}

	public static CTile AddComponent(GameObject obj, int width, int height, int slice_x = 3, int slice_y = 3, 
		Material mat = null, Texture tex = null)
	{
		CTile tile = obj.AddComponent<CTile>();
		if (tile != null) {
			tile.Init(width, height, slice_x, slice_y, mat, tex);
		}
		return tile;
	}

	void Awake()
	{
	}
	
	void Start()
	{
		if (!init) {
			Init(width, height, slice_x, slice_y, null, null);
		}
	}

	void Update()
	{
		if (!init) {
			Init(width, height, slice_x, slice_y, material, texture);
		} 

		if (reflesh) {
			Reflesh();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="width">幅</param>
	/// <param name="height">高さ</param>
	/// <param name="slice_x">x軸分割数</param>
	/// <param name="slice_y">y軸分割数</param>
    public void Init(int width, int height, int slice_x = 3, int slice_y = 3, Material mat = null, Texture tex = null)
    {
        MeshRenderer rend = GetComponent<MeshRenderer>();
        MeshFilter mesh_filter = GetComponent<MeshFilter>();

		// 頂点インデックスを配列で作る時に使います
		int vertex_x = slice_x + 1;
		int vertex_y = slice_y + 1;

		if (mat == null) {
			mat = new Material(Shader.Find("Transparent/Diffuse"));
		}
		material = mat;
		texture = tex;

		this.width = width;
		this.height = height;
		this.slice_x = slice_x;
		this.slice_y = slice_y;

        // 位置情報設定(画像サイズ)
        vertices = new Vector3[vertex_x * vertex_y];
        for (int i = 0; i < vertices.Length; i++) {
            // Column i % vertex_x spreads x evenly from -width/2 to +width/2, and row i / vertex_x
            // spreads y from +height/2 down to -height/2; e.g. width 100 with slice_x 3 gives x =
            // -50, -16.67, 16.67, 50.
            float x = Mathf.Lerp(width * -0.5f, width * 0.5f, ((float)(i % vertex_x) / slice_x));
            float y = Mathf.Lerp(height * 0.5f, height * -0.5f, (float)((i / vertex_x) / (float)slice_y));
            vertices[i] = new Vector3(x, y, 0);
        }

        // UV情報設定(0.0〜1.0)
        uvs = new Vector2[vertex_x * vertex_y];
        for (int i = 0; i < uvs.Length; i++) {
            float x = Mathf.Lerp(0, 1, ((float)(i % vertex_x) / slice_x));
            // V runs from 1 on the top row to 0 on the bottom, so the texture spans the whole grid
            // upright.
            float y = Mathf.Lerp(1, 0, ((float)(i / vertex_x) / slice_y));
            uvs[i] = new Vector2(x, y);
        }

        // 三角ポリゴンのインデックスを指定
        triangles = new int[slice_x * slice_y * 3 * 2];
        for (int i = 0; i < slice_x * slice_y; i++) {
            int tile_x = i % slice_x;
            int tile_y = i / slice_x;
            int vertex_num = tile_y * vertex_x + tile_x;
            int index = i * 3 * 2;

            // The cell's corners are top-left, top-right, bottom-left and bottom-right; with
            // vertex_x 4, cell 0 uses vertices 0, 1, 4, 5 and emits triangles (0,1,4) and (5,4,1).
            int i0 = vertex_num;
            int i1 = vertex_num + 1;
            int i2 = vertex_num + vertex_x;
            int i3 = vertex_num + vertex_x + 1;

            triangles[index + 0] = i0;
            triangles[index + 1] = i1;
            triangles[index + 2] = i2;
            triangles[index + 3] = i3;
            triangles[index + 4] = i2;
            triangles[index + 5] = i1;
        }

        mesh = new Mesh();

        // おまじない
        mesh.Clear();
        mesh.name = "tile";
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // 形状メモリ書き出し
        mesh_filter.mesh = mesh;

        // マテリアル書き出し
        rend.material = mat;
		// After the assignment above, the renderer's shared material is mat itself, so the texture
		// is set on mat and is seen by anything else using it.
		rend.sharedMaterial.mainTexture = tex;
		init = true;
	}

	/// <summary>
	/// 再構築
	/// </summary>
	public void Reflesh()
	{
        MeshRenderer rend = GetComponent<MeshRenderer>();
        MeshFilter mesh_filter = GetComponent<MeshFilter>();

       // Requires the mesh created by Init and reuses it, so triangle indices must stay below the
       // vertex count.
       mesh.vertices = vertices;
       mesh.uv = uvs;
       mesh.triangles = triangles;
       mesh.RecalculateNormals();
       mesh.RecalculateBounds();

        // 形状メモリ書き出し
        mesh_filter.mesh = mesh;

        // マテリアル書き出し
        rend.material = material;
		rend.sharedMaterial.mainTexture = texture;

		// Cleared so that Update does not upload again every frame.
		reflesh = false;
	}

	public void SetMaterial(Material mat)
	{
        MeshRenderer rend = GetComponent<MeshRenderer>();
		material = mat;
		rend.sharedMaterial = mat;	
	}

	public void SetTexture(Texture tex)
	{
        MeshRenderer rend = GetComponent<MeshRenderer>();
		texture = tex;
		rend.sharedMaterial.mainTexture = tex;
	}

	public void SetVertices(Vector3[] vertices, bool reflesh = false)
	{
		// Copies only as many elements as both arrays hold: extra input is ignored, and vertices
		// past the input's length keep their values. The array size stays as Init set it.
		System.Array.Copy ( vertices, this.vertices, System.Math.Min(vertices.Length, this.vertices.Length) );

		if (reflesh) {
			Reflesh();
		}
	}

	public void SetUVs(Vector2[] uvs, bool reflesh = false)
	{
		System.Array.Copy ( uvs, this.uvs, System.Math.Min(uvs.Length, this.uvs.Length) );

		if (reflesh) {
			Reflesh();
		}
	}

	public void SetTriangles(int[] triangles, bool reflesh = false)
	{
		// Stores the caller's array itself rather than a copy, so later changes to it show up at
		// the next Reflesh.
		this.triangles = triangles;

		if (reflesh) {
			Reflesh();
		}
	}

	public void SetVertex(int x, int y, Vector3 vertex, bool reflesh = false)
	{
		// Only the flat index is checked, so an x past the row wraps into the next row; with
		// slice_x 3, (5, 0) writes index 5, the point at column 1, row 1. Out-of-range indices are
		// ignored.
		int index = y * (slice_x + 1) + x;
		if (index >= 0 && index < vertices.Length)
			vertices[index] = vertex;

		if (reflesh) {
			Reflesh();
		}
	}

	public void SetUV(int x, int y, Vector2 uv, bool reflesh = false)
	{
		int index = y * (slice_x + 1) + x;
		if (index >= 0 && index < uvs.Length)
			uvs[index] = uv;

		if (reflesh) {
			Reflesh();
		}
	}
	
	public void NormalizeUVs(float min_x, float min_y, float max_x, float max_y, bool reflesh = false)
	{
		for(int i = 0 ; i < uvs.Length ; i ++) {
			int tile_x = i % (slice_x + 1);
			int tile_y = i / (slice_x + 1);
			// Unlike Init, row 0 gets min_y and the bottom row gets max_y; e.g. min 0 and max 1
			// put v = 0 on the top row.
			float x = Mathf.Lerp(min_x, max_x, ((float)tile_x / slice_x));
			float y = Mathf.Lerp(min_y, max_y, ((float)tile_y / slice_y));
			uvs[i] = new Vector2(x, y);
		}
		
		if (reflesh) {
			Reflesh();
		}
	}

}
