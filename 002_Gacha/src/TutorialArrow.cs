using UnityEngine;

[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class TutorialArrow : MonoBehaviour
{
	/// <summary>
	/// AHEIGHT1 is the pixel height of the arrowhead within the texture, and AHEIGHT2 is the height
	/// of the tail section.
	/// </summary>
	private const int AHEIGHT1 = 79;
	private const int AHEIGHT2 = 0;
	private Mesh lineMesh;
	private Vector3[] vertices;
	private int[] triangles;
	/// <summary>
	/// The UVs and texture data are static and are loaded once for every arrow; SetPos depends on
	/// at having been loaded.
	/// </summary>
	private static Vector2[] uvs;
	private static Ssce.TexData at;
	private float width = 50.0f;			// 矢印の太さ
	private float widthGain = 0.2f;			// 距離が伸ばしたときに矢印を太らせる量 1で1:1
	private float widthTh = 200.0f;			// これ以下では太らせない
	
	public static void InitializeLineUV()
	{
		if(uvs != null) {
			return;
		}
			
		Ssce CommandSsCe = new Ssce("ssa/Menu/Tutorial/MENU_TUTORIAL.ssce");
		at = CommandSsCe.GetTexData("menu_tut_arrow2");
		Vector2 texSize = CommandSsCe.GetTexSize();
		// V is flipped because texture positions count down from the top. The LC2/RC2 and LB/RB
		// pairs share a row because AHEIGHT2 is 0.
		uvs = new Vector2[]{
			new Vector2(at.pos.x / texSize.x, 1f - at.pos.y / texSize.y),	// LT
			new Vector2((at.pos.x + at.size.x) / texSize.x, 1f - at.pos.y / texSize.y),	// RT
 	       	new Vector2(at.pos.x / texSize.x, 1f - (at.pos.y+AHEIGHT1) / texSize.y),	// LC
			new Vector2((at.pos.x + at.size.x) / texSize.x, 1f - (at.pos.y+AHEIGHT1) / texSize.y),	// RC
 	       	new Vector2(at.pos.x / texSize.x, 1f - (at.pos.y + at.size.y) / texSize.y),	// LC2
			new Vector2((at.pos.x + at.size.x) / texSize.x, 1f - (at.pos.y + at.size.y) / texSize.y),	// RC2
 	        new Vector2(at.pos.x / texSize.x, 1f - (at.pos.y + at.size.y) / texSize.y),	// LB
	        new Vector2((at.pos.x + at.size.x) / texSize.x, 1f - (at.pos.y + at.size.y) / texSize.y)};	// RB

	}

	void Awake () {
		TutorialArrow.InitializeLineUV();
		lineMesh = new Mesh();
		
		//assign the mesh to the filter
		lineMesh.MarkDynamic();				// 矢印形状を変えるので、dynamicに宣言しておく
		MeshFilter meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		meshFilter.sharedMesh = lineMesh;
        meshFilter.sharedMesh.name = "lineMesh";
        
		//obtain reference to the vertex array
		vertices = new Vector3[8];
		//initialize the triangle line(s) - each line is made up of two triangles, each triangle would have three points in the vertex array
		triangles = new int[18] {0, 1, 2, 2, 1, 3,   2, 3, 4,   4, 3, 5,  4, 5, 6,   6, 5, 7};
		
		lineMesh.vertices = vertices;
		lineMesh.uv = uvs;
		lineMesh.triangles = triangles; // Triangles are needed for line to be rendered
		
	}
		
	void Start () {
	}
		
	void Update () {
	}

	public void SetPos(Vector3 start,Vector3 end)
	{
		start.z = 0;
		end.z = 0;
		
		// The width grows only past a length of 200, so a length of 300 gives 50 + 100 * 0.2 = 70.
		float widthMul = width + Mathf.Max(0.0f,(start-end).magnitude - widthTh)*widthGain;	// 太さを補正
		// The cross product with forward gives the sideways direction in the XY plane. Start and
		// end must differ, or the normalized vectors are zero.
		Vector3 dir = Vector3.Cross(end - start, Vector3.forward); 
        dir = (dir.normalized * widthMul) / 2;

		// The head length keeps the texture's aspect ratio, which is AHEIGHT1 scaled by the width
		// relative to the texture width.
		Vector3	endC = end + (start - end).normalized * widthMul * AHEIGHT1 / at.size.x;
		Vector3	startC = start + (end - start).normalized * widthMul * AHEIGHT2 / at.size.x;
        
       	vertices = lineMesh.vertices;
		vertices[0] = end + dir;	// LT
		vertices[1] = end - dir;	// RT
		vertices[2] = endC + dir;	// LC
		vertices[3] = endC - dir;	// RC
		vertices[4] = startC + dir;	// LC2
		vertices[5] = startC - dir;	// RC2
		vertices[6] = start + dir;	// LB
		vertices[7] = start - dir;	// RB
		lineMesh.vertices = vertices;

        lineMesh.RecalculateBounds();
		lineMesh.RecalculateNormals();
	}
}
