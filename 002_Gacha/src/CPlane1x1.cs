/*
 * Builds a one-unit square mesh, centred on its own origin in the XY plane, and keeps its vertex,
 * triangle and UV arrays as public fields so they can be edited and pushed back. Init creates the
 * mesh and assigns a material. The static factories call it right after adding the component, and
 * Start calls it only when no mesh exists yet. After the arrays change, Reflesh copies them into
 * the mesh, either when called directly or when the reflesh flag is set for Update to check.
 */
using UnityEngine;
using System;

// 1x1サイズのちらプレーンを生成するクラス
[ExecuteInEditMode]
[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]
public class CPlane1x1 : MonoBehaviour
{
    // メッシュ
    public Mesh mesh;

    // メッシュレンダラー
    public MeshRenderer meshRenderer;

    // メッシュフィルター
    public MeshFilter meshFilter;

    // 頂点配列
    public Vector3[] vertices;

    // 三角形配列
    public int[] triangles;

    // テクスチャUV
    public Vector2[] uvs;

    // リフレッシュ
    public bool reflesh;


    // 生成
    public static CPlane1x1 CreateObject( string objname )
    {
        // The default shader is Transparent/Diffuse.
        return CreateObject( objname, "Transparent/Diffuse" );
    }
    public static CPlane1x1 CreateObject( string objname, string shadername )
    {
        return CreateObject( objname, new Material( Shader.Find( shadername ) ) );
    }
    public static CPlane1x1 CreateObject( string objname, Material material )
    {
        var obj = new GameObject( objname );
        var p1x1 = obj.AddComponent<CPlane1x1>();
        if( p1x1 != null )
        {
            p1x1.Init( material );
        }

        return p1x1;
    }
    public static CPlane1x1 AddComponent( GameObject obj, Material material )
    {
        var p1x1 = obj.AddComponent<CPlane1x1>();
        if( p1x1 != null )
        {
            p1x1.Init( material );
        }

        return p1x1;
    }


    // 開始
    void Awake()
    {
    }

    // 開始
    void Start()
    {
        // Covers the component being added without a factory, for example in the editor, since
        // ExecuteInEditMode lets Start run there too.
        if( mesh == null )
        {
            Init( new Material( Shader.Find( "Transparent/Diffuse" ) ) );
        }
    }

    // 更新
    void Update()
    {
        // リフレッシュ
        if( reflesh == true )
        {
            // The flag is reset first so the mesh is rebuilt once per request.
            reflesh = false;

            Reflesh();
        }
    }

    // 初期化
    public void Init( Material material )
    {
        // メッシュのインスタンス
        mesh = new Mesh();
        meshRenderer = ( MeshRenderer )GetComponent( "MeshRenderer" );
        meshFilter = ( MeshFilter )GetComponent( "MeshFilter" );

        mesh.Clear();

        // マテリアル設定
        meshRenderer.material = material;

        // 積固定
        vertices = new Vector3[ 4 ];
        // Vertices are top-left, top-right, bottom-left and bottom-right, spanning -0.5 to 0.5 on
        // x and y.
        vertices[ 0 ] = new Vector3( -0.5f, 0.5f, 0 );
        vertices[ 1 ] = new Vector3( +0.5f, 0.5f, 0 );
        vertices[ 2 ] = new Vector3( -0.5f, -0.5f, 0 );
        vertices[ 3 ] = new Vector3( +0.5f, -0.5f, 0 );

        // 三角形固定
        triangles = new int[ 6 ];
        // Both triangles, (0, 1, 2) and (3, 2, 1), wind clockwise as seen from the -Z side, which
        // Unity renders as the front. The quad therefore faces a camera looking along +Z.
        triangles[ 0 ] = 0;
        triangles[ 1 ] = 1;
        triangles[ 2 ] = 2;
        triangles[ 3 ] = 3;
        triangles[ 4 ] = 2;
        triangles[ 5 ] = 1;

        // UV情報作成
        uvs = new Vector2[ 4 ];

        // The UVs put the texture's top edge on the top vertices, so the image is upright.
        uvs[ 0 ] = new Vector2( 0, 1 );
        uvs[ 1 ] = new Vector2( 1, 1 );
        uvs[ 2 ] = new Vector2( 0, 0 );
        uvs[ 3 ] = new Vector2( 1, 0 );

        // メッシュに情報を入れる
        mesh.name = ( "plane1x1" );
        mesh.vertices = ( vertices );
        mesh.triangles = ( triangles );
        mesh.uv = ( uvs );

        // リフレッシュ
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // メッシュフィルタに入れる
        meshFilter.mesh = ( mesh );
    }

    public void Reflesh()
    {
        // メッシュに情報を入れる
        mesh.vertices = ( vertices );
        mesh.triangles = ( triangles );
        mesh.uv = ( uvs );

        // リフレッシュ
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // メッシュフィルタに入れる
        meshFilter.mesh = ( mesh );
    }

    // テクスチャのセット
    public void SetMaterial( Material mat )
    {
        // sharedMaterial is the material asset itself, not a per-renderer copy.
        meshRenderer.sharedMaterial = mat;
    }

    // テクスチャの取得
    public Material GetMaterial()
    {
        return meshRenderer.sharedMaterial;
    }

    // テクスチャのセット
    public void SetTexture( Texture tex )
    {
        // Changes the shared material, so every renderer using that material shows the new
        // texture.
        meshRenderer.sharedMaterial.mainTexture = tex;
    }

    // テクスチャの取得
    public Texture GetTexture()
    {
        return meshRenderer.sharedMaterial.mainTexture;
    }

    // 頂点配列のセット
    public void SetVertices( Vector3[] vertices, bool reflesh = false )
    {
        // Copies at most four vertices into the existing array, which Init must have created. The
        // mesh is unchanged until Reflesh runs.
        Array.Copy( vertices, this.vertices, Math.Min( vertices.Length, this.vertices.Length ) );

        if( reflesh == true )
        {
            Reflesh();
        }
    }

    // 頂点配列のセット
    public void SetVertices( Rect rect, bool reflesh = false )
    {
        // rect.x and rect.y are the centre, not a corner. For example, Rect(0, 0, 2, 1) gives x
        // from -1 to 1 and y from -0.5 to 0.5, in the same vertex order as Init.
        var LeftDownX = ( rect.x - rect.width / 2 );
        var RightUpX = ( rect.x + rect.width / 2 );
        var LeftUpY = ( rect.y + rect.height / 2 );
        var RightDownY = ( rect.y - rect.height / 2 );

        SetVertices( new Vector3[ ]{
            new Vector3( LeftDownX, LeftUpY, 0 ),
            new Vector3( RightUpX, LeftUpY, 0 ),
            new Vector3( LeftDownX, RightDownY, 0 ),
            new Vector3( RightUpX, RightDownY, 0 )
        }, reflesh );

    }
}
