/*
 * Drives one textured quad on a child object named "Plane". It picks the quad's texture, mask and
 * shader. It writes the mesh UVs to show the whole texture, an Ssce cell, one glyph of a ten-glyph
 * strip, or a pixel rectangle. It sizes the quad in pixels through localScale. Awake must run
 * first, because every method works on the child and mesh it caches. Each frame, Update keeps the
 * quad's renderer in step with the parent's renderer and the base render flag. While the quad is
 * drawn, Update runs the base collision and fade updates; while it is hidden, Update counts down a
 * delayed-draw timer.
 */
using UnityEngine;

/// <summary>
/// メニュー専用1ポリゴン板
/// </summary>
public class MenuPlane : MenuSpriteBase
{
    GameObject m_ObjPlane;
    Mesh m_Mesh;
    /// <summary>
    /// Seconds left before a hidden plane is shown again. Update decrements it only while the
    /// quad's renderer is off and the value is above zero.
    /// </summary>
    protected float m_DelayDrawSec;

    //SSCE情報
    Ssce m_Ssce;
    string m_cell_name;
    //表示テクスチャ情報
    Texture m_Tex;

    //マスク用テクスチャ
    Texture m_TexMask;
    /// <summary>
    /// Textures go to Resources.UnloadAsset on replacement or destroy only when this is true.
    /// Otherwise the references are just dropped.
    /// </summary>
    bool m_IsUnloadTex;

    //親レンダラー
    Renderer m_ParentRenderer;
    /// <summary>
    /// Set once the parent renderer has been looked up, so a parent without a renderer is not
    /// queried every frame. A later change of parent is not picked up.
    /// </summary>
    bool m_IsInitParentRenderer;


    //指定秒数の間描画させない
    public void DelayDraw(float sec)
    {
        m_DelayDrawSec = sec;
        // Zero shows the plane at once and any other value hides it. A negative value is never
        // counted down by Update.
        if (sec != 0.0f)
        {
            SetRenderEnable(false);
        }
        else
        {
            SetRenderEnable(true);
        }
    }
    
    void Awake()
    {
        // FindChild returns null when no child is named Plane, and the next line then throws, so
        // the prefab must contain that child.
        Transform t = transform.FindChild("Plane");
        m_ObjPlane = t.gameObject;
        // MeshFilter.mesh gives this plane its own mesh instance, so the UV writes below change
        // only this plane and not the shared asset.
        m_Mesh = m_ObjPlane.GetComponent<MeshFilter>().mesh;
    }
    
	// Use this for initialization
	void Start () 
    {
	}

    /// <summary>
    /// 破棄時
    /// </summary>
    void OnDestroy()
    {
        // Releases the texture references before the object goes away. See m_IsUnloadTex for when
        // they are actually unloaded.
        UnLoadTexture();
        RemoveCollision();
    }

    /// <summary>
    /// テクスチャのアンロード
    /// </summary>
    void UnLoadTexture()
    {
        if (m_IsUnloadTex)
        {
            if (m_Tex) { Resources.UnloadAsset(m_Tex); }
            if (m_TexMask) { Resources.UnloadAsset(m_TexMask); }
        }
        // References are cleared even when nothing was unloaded, so every caller starts from no
        // texture and no mask.
        m_Tex = null; 
        m_TexMask = null;
    }

	// Update is called once per frame
	protected virtual void Update () 
    {
        if (m_ObjPlane != null)
        {
            if (transform.parent != null)
            {
                //親
                if (!m_IsInitParentRenderer)
                {
                    m_IsInitParentRenderer = true;
                    m_ParentRenderer = transform.parent.renderer;
                }

                // With no parent renderer this block is skipped, and the quad keeps whatever
                // SetRenderEnable last set. With one, the quad is drawn only when the parent
                // renderer is enabled and the base render flag is set.
                if ( m_ParentRenderer != null )
                {
                    //親がレンダリング中か
                    if (m_ParentRenderer.enabled)
                    {
                        if (m_IsRenderEnable)
                        {
                            m_ObjPlane.renderer.enabled = true;
                        }
                        else
                        {
                            m_ObjPlane.renderer.enabled = false;
                        }
                    }
                    else
                    {
                        m_ObjPlane.renderer.enabled = false;
                    }
                }
            }

            // Collision and fade update only while the quad is drawn, and the delay timer runs
            // only while it is hidden, which is why DelayDraw disables rendering first.
            if (m_ObjPlane.renderer.enabled)
            {
                UpdateCollision();
                UpdateFade();
            }
            else
            {
                if (m_DelayDrawSec > 0.0f)
                {
                    // With DelayDraw(0.5f) at 60 frames per second, this reaches zero after about
                    // 30 hidden frames, then clamps to zero and shows the plane.
                    m_DelayDrawSec -= Time.deltaTime;
                    if (m_DelayDrawSec <= 0.0f)
                    {
                        m_DelayDrawSec = 0.0f;
                        SetRenderEnable(true);
                    }
                }
            }

        }
    }

    /// <summary>
    /// プレートオブジェクトを取得
    /// </summary>
    public GameObject GetObjPlane() { return m_ObjPlane; }

    public override void SetRenderEnable(bool flag)
    {
        base.SetRenderEnable(flag);
        if (m_ObjPlane != null)
        {
            // The renderer changes immediately as well as the flag, so the effect does not wait
            // for the next Update.
            m_ObjPlane.renderer.enabled = flag;
        }
    }

    public void SetSsce(string ssce_name, string data_name)
    {
        if (m_ObjPlane != null)
        {
            // Keeps the returned Ssce and the cell name, which SetNumber needs. Without a plane
            // nothing is stored, and SetNumber then does nothing.
            m_Ssce = SsceManager.Instance.SetUV(m_ObjPlane, m_Mesh, ssce_name, data_name);
            m_cell_name = data_name;
        }
    }
    
    public void SetTexture(Texture tex, Texture mask = null, bool use_alpha = false)
    {
        // The previous texture and mask are released first, so a mask from an earlier call never
        // carries over when none is passed.
        UnLoadTexture();
        m_Tex = tex;
        m_TexMask = mask;

        if (m_ObjPlane != null)
        {
            m_ObjPlane.renderer.material.mainTexture = m_Tex;

            // A mask or use_alpha selects the masked alpha shader. A Texture2D in one of the four
            // RGB-only formats gets the no-alpha shader. Any other texture gets the mixed-alpha
            // shader.
            if (m_TexMask)
            {
                m_ObjPlane.renderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
                m_ObjPlane.renderer.material.SetTexture("_MaskTex", m_TexMask);                
            }
            else
            {
                if (use_alpha)
                {
                    m_ObjPlane.renderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
                }
                else
                {
                    //アルファ確認、防止
                    Texture2D tex_2d = m_Tex as Texture2D;
                    if (tex_2d)
                    {
                        if (tex_2d.format == TextureFormat.RGB24 || 
                            tex_2d.format == TextureFormat.ETC_RGB4 || 
                            tex_2d.format == TextureFormat.PVRTC_RGB4 ||
                            tex_2d.format == TextureFormat.PVRTC_RGB2)
                        {
                            m_ObjPlane.renderer.material.shader = Shader.Find("Ss/NonColorNonAlpha");
                        }
                        else
                        {
                            m_ObjPlane.renderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
                        }
                    }
                    else
                    {
                        m_ObjPlane.renderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
                    }
                }
            }

            // UVs return to the whole texture and the quad takes the texture's pixel size, so a
            // 256x128 texture gives a 256x128 quad. This undoes any earlier cell or rectangle
            // mapping.
            if (tex != null)
            {
                //UVをテクスチャ全体に戻す
                Mesh      mesh = m_Mesh;
                Vector2[] uv_cache = mesh.uv;

                // Vertex order in UV space is 0 bottom-left, 1 bottom-right, 2 top-left, 3
                // top-right, the same order SetNumber and SetUV write.
                uv_cache[ 0 ].x = 0.0f;
                uv_cache[ 0 ].y = 0.0f;
                uv_cache[ 1 ].x = 1.0f;
                uv_cache[ 1 ].y = 0.0f;
                uv_cache[ 2 ].x = 0.0f;
                uv_cache[ 2 ].y = 1.0f;
                uv_cache[ 3 ].x = 1.0f;
                uv_cache[ 3 ].y = 1.0f;

                mesh.uv = uv_cache;

                m_ObjPlane.transform.localScale = new Vector3(tex.width, tex.height, 1.0f);
            }
        }
    }
    /// <summary>
    /// マテリアルを直接設定する
    /// </summary>
    public void SetMaterial(Material mat)
    {
        m_ObjPlane.renderer.material = mat;
        // Only the main texture is recorded, so SetScale and SetUV work against it. The mask field
        // keeps its previous value.
        m_Tex = mat.GetTexture("_MainTex");
    }
    /// <summary>
    /// デフォルトテクスチャをセット
    /// </summary>
    public void SetDefaultTexture()
    {
        Texture tex = Resources.Load( "UI/Menu/UI_menu1" ) as Texture;
        m_ObjPlane.renderer.material.mainTexture = tex;
        // m_Tex stays null, so this default texture is never unloaded here and SetScale does
        // nothing until another texture is set.
        m_Tex = null; 
    }

    /// <summary>
    /// 表示するテクスチャの番号を指定
    /// </summary>
    public void SetNumber(int n)
    {
        if (m_ObjPlane != null && m_Ssce != null )
        {
            //テクスチャの座標のみ変更
            Mesh      mesh = m_Mesh;
            Vector2[] uv_cache = mesh.uv;

            Vector2   tex_size = m_Ssce.GetTexSize();
            Ssce.TexData tex_data = m_Ssce.GetTexData( m_cell_name );

            // The cell holds ten equal glyphs side by side, and n is expected from 0 to 9.
            // Example: on a 256x256 texture with the cell at (0,100) sized (200,30), n = 3 gives
            // width 20 and posx 60. U then runs from 60/256 to 80/256.
            float posx = tex_data.pos.x + (tex_data.size.x / 10 ) * n;
            // The subtraction turns the cell's y, counted from the top edge, into V counted from
            // the bottom. In the example above, posy = 256 - 130 = 126, so V spans 126/256 to
            // 156/256.
            float posy = (tex_size.y - (tex_data.pos.y + tex_data.size.y));
            float width = (tex_data.size.x / 10.0f );
            float height= tex_data.size.y;

            uv_cache[ 0 ].x = posx / tex_size.x;
            uv_cache[ 0 ].y = posy / tex_size.y;
            uv_cache[ 1 ].x = (posx + width ) / tex_size.x;
            uv_cache[ 1 ].y = posy / tex_size.y;
            uv_cache[ 2 ].x = posx / tex_size.x;
            uv_cache[ 2 ].y = (posy + height ) / tex_size.y;
            uv_cache[ 3 ].x = (posx + width ) / tex_size.x;
            uv_cache[ 3 ].y = (posy + height ) / tex_size.y;

            mesh.uv = uv_cache;

            //scaleで幅調整
            m_ObjPlane.transform.localScale = new Vector3( tex_data.size.x / 10, tex_data.size.y, 1.0f);

        }
    }

    /// <summary>
    /// テクスチャの指定位置からの指定サイズ
    /// </summary>
    public void SetUV(Vector2 pos, Vector2 set_uv)
    {
        // Works on the stored m_Tex. pos is the rectangle's top-left pixel and set_uv its pixel
        // size, and the quad is scaled to that size. With m_Tex null, the main texture is cleared
        // and the UVs and scale are left alone.
        Texture tex = m_Tex;
        if (m_ObjPlane != null )
        {
            m_ObjPlane.renderer.material.mainTexture = m_Tex;

            if (m_TexMask)
            {
                m_ObjPlane.renderer.material.shader = Shader.Find("SsMask/NonColorMixAlpha");
                m_ObjPlane.renderer.material.SetTexture("_MaskTex", m_TexMask);
            }
            else
            {
                // Unlike SetTexture, no RGB-only format check is made here, so an unmasked texture
                // always gets the mixed-alpha shader.
                m_ObjPlane.renderer.material.shader = Shader.Find("Ss/NonColorMixAlpha");
            }

            if (tex != null)
            {
                //テクスチャの座標のみ変更
                Mesh      mesh = m_Mesh;
                Vector2[] uv_cache = mesh.uv;

                Vector2   tex_size = new Vector2( tex.width, tex.height );

                float posx = pos.x;
                // For a 512x256 texture, pos (32,16) and size (64,32) give posy 256 - 48 = 208. U
                // spans 0.0625 to 0.1875 and V spans 0.8125 to 0.9375.
                float posy = (tex.height - (pos.y + set_uv.y ));
                float width = set_uv.x;
                float height= set_uv.y;

                uv_cache[ 0 ].x = posx / tex_size.x;
                uv_cache[ 0 ].y = posy / tex_size.y;
                uv_cache[ 1 ].x = (posx + width ) / tex_size.x;
                uv_cache[ 1 ].y = posy / tex_size.y;
                uv_cache[ 2 ].x = posx / tex_size.x;
                uv_cache[ 2 ].y = (posy + height ) / tex_size.y;
                uv_cache[ 3 ].x = (posx + width ) / tex_size.x;
                uv_cache[ 3 ].y = (posy + height ) / tex_size.y;

                mesh.uv = uv_cache;

                //scaleで幅調整
                m_ObjPlane.transform.localScale = new Vector3( set_uv.x, set_uv.y, 1.0f);
            }
        }
    }
    /// <summary>
    /// テクスチャの直接指定Ver
    /// </summary>
    public void SetUV(Texture tex, Vector2 pos, Vector2 set_uv)
    {
        // UnLoadTexture also clears the mask, so this overload always renders without one.
        UnLoadTexture();
        m_Tex = tex;
        SetUV(pos, set_uv);
    }

    public void SetScale(Vector2 ratio)
    {
        if (m_ObjPlane != null && m_Tex != null)
        {
            // ratio scales the texture's pixel size, so (0.5,0.5) on a 128x64 texture gives a
            // 64x32 quad. Nothing happens without a texture.
            m_ObjPlane.transform.localScale = new Vector3(m_Tex.width * ratio.x, m_Tex.height * ratio.y, 1.0f);
        }
    }

    public void SetSize(float x, float y)
    {
        // Uses the same pixel units that SetTexture derives from the texture size.
        m_ObjPlane.transform.localScale = new Vector3(x, y, 1.0f);
    }

    public override void SetVertexColor(Color color)
    {
        if (m_ObjPlane != null)
        {
            SetVertexColor(color, m_ObjPlane.gameObject);
        }
    }


    public void SetShader(Shader shader)
    {
        if (m_ObjPlane == null) return;

        m_ObjPlane.renderer.material.shader = shader;
        m_ObjPlane.renderer.material.mainTexture = m_Tex;
        if (m_TexMask)
        {
            m_ObjPlane.renderer.material.SetTexture("_MaskTex", m_TexMask); 
        }
    }

    /// <summary>
    /// 自分の当たり判定を作成
    /// </summary>
    public void CreateCollision(string collision_name) { CreateCollision(collision_name, new Vector2(0, 0)); }
	public void CreateCollision(string collision_name, Vector2 offset)
	{
		// The rectangle size is the quad's pixel scale times this object's own localScale: a
		// 100x40 quad under a 0.5 scale gives 50x20. Scales of objects further up are not
		// included.
		if(m_ObjPlane != null)
		{
			//サイズを取得
			float width = m_ObjPlane.transform.localScale.x * this.gameObject.transform.localScale.x;
			float height = m_ObjPlane.transform.localScale.y * this.gameObject.transform.localScale.y;

			m_CollisionName = collision_name;
            TouchCollisionManager.Instance.CreateCollisionRect(this.gameObject, collision_name, offset, new Vector2( width, height ));

			m_CollisionInitPos = offset; //代入

		}
	}

	/// <summary>
    /// 自分の当たり判定を作成円
    /// </summary>
	public void CreateCollisionCircle(string collision_name, float radius)
	{
		// The radius is multiplied by this object's y scale only, and the circle always has a zero
		// offset.
		if(m_ObjPlane != null)
		{
			m_CollisionName = collision_name;
	        TouchCollisionManager.Instance.CreateCollisionCircle(this.gameObject, collision_name, new Vector2(0, 0), radius * this.gameObject.transform.localScale.y);

			m_CollisionInitPos = new Vector2(0, 0); //代入

		}
	}

    public void SetMaterialColor(Color col)
    {
        if (m_ObjPlane == null) return;
        m_ObjPlane.renderer.material.color = col;
    }
}
