/*
 * Builds a flat, colored, see-through plate under a given parent and on that parent's layer; Awake
 * gives it a mesh and a black Transparent/Diffuse material, then hides it, so callers must call
 * SetVisible(true) to show it. The color is cached so that SetAlpha changes only the alpha.
 */
using UnityEngine;

public class ColorPlate : MonoBehaviour {
    private MeshRenderer m_MeshRenderer;
    private Color m_Color;
    
    public static ColorPlate Create(GameObject parent, string name = "ColorPlate")
    {
        // Awake runs inside AddComponent, so the renderer and material exist before Create
        // returns.
        ColorPlate go = (new GameObject(name)).AddComponent<ColorPlate>();
        go.gameObject.transform.parent = parent.transform;
        go.gameObject.layer = parent.layer;
        return go;
    }
    
    // Use this for initialization
    void Awake() {
        gameObject.AddComponent<MeshFilter>().mesh = Resources.Load("other/plane1x1") as Mesh;
        m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        m_MeshRenderer.material = new Material(Shader.Find("Transparent/Diffuse"));
        m_MeshRenderer.material.SetTexture("_MainTex", null);
        m_MeshRenderer.material.SetColor("_Color", Color.black);
        m_Color = Color.black;
        gameObject.SetActive(false);
    }

    public void SetColor(Color col)
    {
        m_Color = col;
        m_MeshRenderer.material.SetColor("_Color", m_Color);
    }
    public void SetAlpha(float alpha)
    {
        // Reuses the cached RGB from the last SetColor, even after SetMatrial swaps the material.
        m_Color.a = alpha;
        m_MeshRenderer.material.SetColor("_Color", m_Color);
    }
    public void SetMatrial(Material mat)
    {
        m_MeshRenderer.material = mat;
    }
    public void SetSize(float width, float height) {
        // Only x and y scale the loaded mesh; z stays 1.
        gameObject.transform.localScale = new Vector3(width, height, 1);
    }
    public void SetPosition(Vector3 pos) {
        gameObject.transform.localPosition = pos;
    }
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }

}
