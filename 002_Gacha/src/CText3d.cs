/*
 * Wraps the TextMesh and MeshRenderer that the RequireComponent attributes put on the same object.
 * The factories create the object and call Init, which fetches both components and applies the
 * text, font and size. Init also assigns the font's material to the renderer so the glyphs draw
 * with it. If Init never ran, Start sets up "Hello World" in the Arial font loaded through
 * Resources. The component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(TextMesh))]
public class CText3d : MonoBehaviour
{
	protected TextMesh m_textMesh;
	protected MeshRenderer m_meshRenderer;

	public static CText3d CreateObject(
		string objname)
	{
		// Resources.Load returns null when no such asset exists, and "as Font" gives null for any
		// other type; Init then leaves the renderer material unchanged.
		Font fnt = Resources.Load("Arial") as Font;
		return CreateObject(objname, "Hello World", fnt, 10);
	}
	
	public static CText3d CreateObject(
		string objname,
		string text)
	{
		Font fnt = Resources.Load("Arial") as Font;
		return CreateObject(objname, text, fnt, 10);
	}
	
	public static CText3d CreateObject(
		string objname,
		string text,
		Font font)
	{
		return CreateObject(objname, text, font, 10);
	}
	
	public static CText3d CreateObject(
		string objname,
		string text,
		Font font,
		int charsize)
	{
		GameObject obj = new GameObject(objname);
		CText3d text3d = obj.AddComponent<CText3d>();
		if (text3d != null) {
			text3d.Init(text, font, charsize);
		}
		
		return text3d;
	}
	
	void Awake ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		if(m_textMesh == null) {
			Font fnt = Resources.Load("Arial") as Font;
			Init("Hello World", fnt, 10);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void Init(string text, Font font, int charsize)
	{
		// RequireComponent adds both components together with this one, so the lookups find them
		// even on a fresh object.
		m_textMesh = GetComponent("TextMesh") as TextMesh;
		m_meshRenderer = GetComponent("MeshRenderer") as MeshRenderer;

		m_textMesh.text = text;
		m_textMesh.font = font;
		// The int size is widened to the float that characterSize uses.
		m_textMesh.characterSize = charsize;

		if (font != null) {
			m_meshRenderer.material = font.material;
		}
	}
	
	public void SetText(string text)
	{
		m_textMesh.text = text;
	}
	
	public void SetFont(Font font)
	{
		m_textMesh.font = font;

		if (font != null) {
			m_meshRenderer.material = font.material;
		} else {
			// Unlike Init, a null font here clears the renderer material.
			m_meshRenderer.material = null;
		}
	}
	
	public void SetCharSize(int charsize)
	{
		m_textMesh.characterSize = charsize;
	}
	
	public void SetAnchor(TextAnchor anchor)
	{
		m_textMesh.anchor = anchor;
	}
	
	public void SetAlignment(TextAlignment alignment)
	{
		m_textMesh.alignment = alignment;
	}
	
	public Bounds GetBounds()
	{
		// These are the renderer's world-space bounds.
		return m_meshRenderer.bounds;
	}
}
