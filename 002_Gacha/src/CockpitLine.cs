/*
 * Draws a line between two points as a four-vertex quad mesh, textured from one of two atlas
 * entries. The UV table is static, built once and shared by all instances. Awake picks a UV set by
 * isEnemy, so the flag must be set before Awake runs. SetPos then rewrites only the vertex
 * positions.
 */
using UnityEngine;

public class CockpitLine : MonoBehaviour {
	Mesh lineMesh;
	Vector3[] vertices;
	int[] triangles;
	public bool isEnemy;
	static Vector2[][] uvs;
	float width = 10.0f;

	public static void InitializeLineUV() {
		if (uvs != null) {
			return;
		}
		Ssce ssce = new Ssce("font/BTL_MAIN.ssce");
		Ssce.TexData td0 = ssce.GetTexData("BTL_MAIN_unitline0");
		Ssce.TexData td1 = ssce.GetTexData("BTL_MAIN_unitline1");
		// Each set covers the left half of the entry's width, divides pixel positions by 1024 and
		// flips V.
		uvs = new Vector2[2][] {
			new Vector2[4] { new Vector2(td0.pos.x / 1024f, 1.0f -td0.pos.y / 1024f), new Vector2((td0.pos.x + td0.size.x / 2.0f) / 1024f, 1.0f -td0.pos.y / 1024f), new Vector2(td0.pos.x / 1024f, 1.0f -(td0.pos.y + td0.size.y) / 1024f), new Vector2((td0.pos.x + td0.size.x / 2.0f) / 1024f, 1.0f -(td0.pos.y + td0.size.y) / 1024f) },
			new Vector2[4] { new Vector2(td1.pos.x / 1024f, 1.0f -td1.pos.y / 1024f), new Vector2((td1.pos.x + td1.size.x / 2.0f) / 1024f, 1.0f -td1.pos.y / 1024f), new Vector2(td1.pos.x / 1024f, 1.0f -(td1.pos.y + td1.size.y) / 1024f), new Vector2((td1.pos.x + td1.size.x / 2.0f) / 1024f,1.0f - (td1.pos.y + td1.size.y) / 1024f) }
		};
	}

	void Awake() {
		InitializeLineUV();

		lineMesh = new Mesh();
		lineMesh.MarkDynamic();
		MeshFilter mf = GetComponent<MeshFilter>();
		mf.sharedMesh = lineMesh;
		mf.sharedMesh.name = "lineMesh";
		vertices = new Vector3[4];
		triangles = new int[6] { 0, 1, 2, 2, 1, 3 };
		lineMesh.vertices = vertices;
		lineMesh.uv = uvs[isEnemy ? 1 : 0];
		lineMesh.triangles = triangles;
	
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void SetPos(Vector3 start, Vector3 end) {
		start.z = 0;
		end.z = 0;
		// The cross product gives a perpendicular in the XY plane. For example, start (0,0) and
		// end (100,0) give r (0,-100,0), scaled to (0,-10,0), so the quad is 20 units thick. Equal
		// points give a zero r and a collapsed quad.
		var r = Vector3.Cross(end - start, Vector3.forward);
		r = r.normalized * width;
		vertices = lineMesh.vertices;
		vertices[0] = start + r;
		vertices[1] = end + r;
		vertices[2] = start - r;
		vertices[3] = end - r;

		lineMesh.vertices = vertices;
		lineMesh.RecalculateBounds();
		lineMesh.RecalculateNormals();
		
	}
}
