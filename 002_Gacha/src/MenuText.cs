using System.Globalization;
using UnityEngine;

/// <summary>
/// Text of the menus: the component on "prefab/menu/MenuText Prefab" (and the Blink / Fade
/// prefabs). It keeps the text and its settings and passes them to a TextMesh on the same object;
/// the TextMesh (and a MeshRenderer) are added when the object has none, so AddComponent works too.
/// Like MenuSprite it follows its parent's renderer: it is drawn only while the parent renderer
/// (if any) is enabled and its own render flag is set, unless SetRenderEnable(x, false) stops that.
/// </summary>
public class MenuText : MonoBehaviour {
	// 文字幅の目安 (キャラクターサイズ1あたりの全角文字の幅)
	private const float CHAR_WIDTH_RATE = 2.4f;

	protected TextMesh	m_TextMesh = null;
	protected Renderer	m_Renderer = null;

	protected string	m_Text = string.Empty;
	protected Color		m_Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	protected bool		m_IsShadow = false;
	protected Vector3	m_ShadowPos = new Vector3(1.0f, -1.0f, 1.0f);

	protected bool		m_IsRenderEnable = true;
	protected bool		m_IsRenderObserver = true;	// 親のRendererに従うか
	private Renderer	m_ParentRenderer = null;
	private bool		m_IsInitParentRenderer = false;

	protected virtual void Awake() {
		InitTextMesh();
	}

	private void InitTextMesh() {
		if (m_TextMesh != null) {
			return;
		}
		m_TextMesh = gameObject.GetComponent<TextMesh>();
		if (m_TextMesh == null) {
			m_TextMesh = gameObject.AddComponent<TextMesh>();
		} else if (m_TextMesh.text != null && m_Text == string.Empty) {
			// プレハブに入っている文字列を引き継ぐ
			m_Text = m_TextMesh.text;
		}
		m_Renderer = gameObject.GetComponent<Renderer>();
		if (m_Renderer == null) {
			m_Renderer = gameObject.AddComponent<MeshRenderer>();
		}
	}

	protected TextMesh GetTextMesh() {
		InitTextMesh();
		return m_TextMesh;
	}

	protected virtual void Update() {
		if (transform.parent != null) {
			if (!m_IsInitParentRenderer) {
				m_IsInitParentRenderer = true;
				m_ParentRenderer = transform.parent.GetComponent<Renderer>();
			}
		}
		UpdateRender();
	}

	private void UpdateRender() {
		InitTextMesh();
		bool enable = m_IsRenderEnable;
		if (m_IsRenderObserver && m_ParentRenderer != null && !m_ParentRenderer.enabled) {
			enable = false;
		}
		m_Renderer.enabled = enable;
	}

	public virtual void SetText(string str) {
		if (str == null) {
			str = string.Empty;
		}
		m_Text = str;
		SetDisplayText(str);
	}

	/// <summary>
	/// The text on screen; MenuTextBlink shows another text for a while without changing GetText.
	/// </summary>
	protected void SetDisplayText(string str) {
		GetTextMesh().text = str;
	}

	public string GetText() {
		return m_Text;
	}

	/// <summary>
	/// escapeComma true puts thousands separators in, e.g. 1234567 as "1,234,567".
	/// </summary>
	public void SetNumber(int num, bool escapeComma) {
		if (escapeComma) {
			SetText(num.ToString("#,0", CultureInfo.InvariantCulture));
		} else {
			SetText(num.ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Loads the font from the font bundle, or from Resources (e.g. "font/Custom/font_typeA").
	/// An unknown font keeps the current one.
	/// </summary>
	public void ChangeFont(string font_name) {
		Font font = FontManager.GetFont(font_name);
		if (font == null) {
			font = Resources.Load(font_name) as Font;
		}
		if (font == null) {
			return;
		}
		GetTextMesh().font = font;
		if (font.material != null) {
			m_Renderer.material = font.material;
		}
	}

	public void SetMaterial(Material mat) {
		InitTextMesh();
		m_Renderer.material = mat;
	}

	public void SetAnchor(TextAnchor anchor) {
		GetTextMesh().anchor = anchor;
	}

	public void SetAlignment(TextAlignment alignment) {
		GetTextMesh().alignment = alignment;
	}

	public void SetCharacterSize(float size) {
		GetTextMesh().characterSize = size;
	}

	public void SetLineSpacing(float spacing) {
		GetTextMesh().lineSpacing = spacing;
	}

	public void SetColor(Color color) {
		m_Color = color;
		GetTextMesh().color = color;
	}

	public Color GetColor() {
		return m_Color;
	}

	public void SetAlpha(float alpha) {
		SetColor(new Color(m_Color.r, m_Color.g, m_Color.b, alpha));
	}

	public void SetShadow(bool flag) {
		m_IsShadow = flag;
	}

	public void SetShadowPos(Vector3 pos) {
		m_ShadowPos = pos;
	}

	public void SetLayer(int layer) {
		MenuSceneBase.SetLayer(gameObject, layer, true);
	}

	public void SetRenderEnable(bool enable) {
		m_IsRenderEnable = enable;
		UpdateRender();
	}

	/// <summary>
	/// is_render_observer false makes the text ignore its parent's renderer from now on.
	/// </summary>
	public void SetRenderEnable(bool isEnable, bool is_render_observer) {
		m_IsRenderObserver = is_render_observer;
		SetRenderEnable(isEnable);
	}

	public bool IsRenderEnable() {
		return m_IsRenderEnable;
	}

	/// <summary>
	/// Width of the shown text in menu units (its longest line), estimated from the character
	/// size: a full-width character counts CHAR_WIDTH_RATE times the size, a half-width one half of
	/// that. Nothing is drawn in this build, so there are no glyph bounds to measure.
	/// </summary>
	public float GetWidth() {
		TextMesh mesh = GetTextMesh();
		string text = mesh.text;
		if (string.IsNullOrEmpty(text)) {
			return 0.0f;
		}
		float full = mesh.characterSize * CHAR_WIDTH_RATE;
		float max = 0.0f;
		float line = 0.0f;
		foreach (char c in text) {
			if (c == '\n') {
				if (line > max) { max = line; }
				line = 0.0f;
				continue;
			}
			line += (c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F)) ? full * 0.5f : full;
		}
		if (line > max) { max = line; }
		return max * transform.localScale.x;
	}
}
