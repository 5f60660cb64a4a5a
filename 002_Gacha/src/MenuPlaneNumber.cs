/*
 * Displays an integer as a right-to-left row of MenuPlane digit quads that share one texture and
 * one set of Ssce data. Init must be called first. It creates one child plane per slot and places
 * the slots leftwards; every fourth slot becomes a comma when a comma cell is given. SetNumber
 * then picks each digit's glyph and hides unused leading slots. Update copies the parent
 * renderer's state to every child each frame.
 */
using UnityEngine;

/// <summary>
/// メニュー用 数値クラス
/// </summary>
public class MenuPlaneNumber : MenuSpriteBase
{
    const int COMMA_INTERVAL = 4;

    MenuPlane[] m_PlaneArray;
    int m_Digit;
    bool m_IsFillZero = false;
    bool m_IsCommaUse = false;
    Renderer m_ParentRenderer;
    bool     m_IsInitParentRenderer;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(Texture tex, string ssce, string cell, int digit, int width, string comma_cell = null, int comma_width = 0, int comma_offset = 0)
    {
        m_PlaneArray = new MenuPlane[digit];
        m_Digit = digit;
        int pos_x = 0;
        for (int i = 0; i < digit; ++i)
        {
            // Slot 0 is the ones digit at the right. With width 20, comma_width 8 and comma_offset
            // 10, slots 0 to 2 sit at -20, -40 and -60, the comma at -68, and slot 4 at -90.
            if (comma_cell != null && ((i + 1) % COMMA_INTERVAL) == 0)
            {
                SetMenuPlane(ref m_PlaneArray[i], tex, ssce, comma_cell, pos_x - comma_width);
                pos_x -= comma_offset;
                m_IsCommaUse = true;
            }
            else
            {
                pos_x -= width;
                SetMenuPlane(ref m_PlaneArray[i], tex, ssce, cell, pos_x);
            }
        }
    }

    /// <summary>
    /// 静的フラグを設定
    /// </summary>
    public void SetIsStatic(bool flag)
    {
        for( int i = 0; i < m_Digit; i++ )
        {
            m_PlaneArray[i].gameObject.isStatic = flag;
            m_PlaneArray[i].GetObjPlane().isStatic = flag;
        }
    }

    /// <summary>
    /// 空白のケタにゼロを設定
    /// </summary>
    public void SetFillZero(bool flag)
    {
        m_IsFillZero = flag;
    }

    /// <summary>
    /// 表示する数値を指定
    /// </summary>
    public void SetNumber(int n)
    {
        int strlen = n.ToString().Length;
        int tex_index = 0;
        for (int i = 0; i < m_Digit; ++i)
        {
            bool is_visible = true;
            // Leading slots are hidden only when neither zero filling nor commas are on. With
            // commas, every slot stays visible and unused digits show 0. strlen also counts a
            // minus sign.
            if (m_IsFillZero == false && m_IsCommaUse == false && i >= strlen)
            {
                m_PlaneArray[i].gameObject.SetActive(false);
                is_visible = false;
            }

            if (is_visible)
            {
                // tex_index counts digit slots only and skips commas, so 12345 in six slots shows
                // 5, 4, 3, comma, 2, 1 from right to left.
                if (!m_IsCommaUse || ((i + 1) % COMMA_INTERVAL) != 0)
                {
                    int spnum = n % 10;
                    if (i != 0)
                    {
                        spnum = (n / (int)Mathf.Pow(10, tex_index)) % 10;
                    }
                    m_PlaneArray[i].SetNumber(spnum);
                    ++tex_index;
                }
                m_PlaneArray[i].gameObject.SetActive(true);
            }
        }
    }

	// Use this for initialization
	void Awake () 
    {
	}

	void Start()
    {
    }

	void Update()
    {
        if (transform.parent != null)
        {
            if (!m_IsInitParentRenderer)
            {
                //親
                m_IsInitParentRenderer = true;
                m_ParentRenderer = transform.parent.renderer;
            }

            if (m_ParentRenderer != null)
            {
                for (int i = 0; i < m_Digit; ++i)
                {
                    // Runs every frame, so digits follow the parent renderer's enabled state. A
                    // parent without a renderer leaves them untouched.
                    m_PlaneArray[i].GetObjPlane().transform.renderer.enabled = m_ParentRenderer.enabled;
                }
            }
        }
    }

    void SetMenuPlane(ref MenuPlane plane, Texture tex, string ssce, string cell, int pos_x)
    {
        GameObject plane_obj = MenuSceneBase.InstantiateMenuPlane();
        plane_obj.transform.parent = transform;
        plane_obj.transform.localPosition = new Vector3(pos_x, 0, 0);
        plane_obj.transform.localScale = new Vector3(1, 1, 1);

        plane = plane_obj.GetComponent<MenuPlane>();
        // SetTexture resets UVs to the whole texture and the scale to its pixel size, so it comes
        // before SetSsce. In the reverse order it would overwrite any UVs SetSsce wrote.
        plane.SetTexture(tex);
        plane.SetSsce(ssce, cell);
    }
}
