using UnityEngine;

/// <summary>
/// Whole-screen fade of the menus and the battle (one object that survives scene loads). The fade
/// is a colour whose alpha runs between 0 (clear) and the maximum alpha (covered) over the given
/// seconds; a time of 0 applies at once. IsFade is true while it runs, IsFadeOut once a fade out has
/// finished (the screen stays covered), IsFadeOutNow while a fade out runs. The "Anm" fades are the
/// animated menu transitions and last ANM_SEC. Nothing is drawn in this build.
/// </summary>
public class FadeControl : MonoBehaviour {
	private enum FADE {
		NONE,
		IN,
		OUT,
	}

	// アニメ付きフェードの時間
	public const float ANM_SEC = 0.5f;

	private static FadeControl instance = null;

	private Color	m_FadeColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);	// 次のフェードの色
	private Color	m_Color = new Color(0.0f, 0.0f, 0.0f, 1.0f);		// 今の色 (alphaはm_Alpha)
	private Color	m_ColorFrom;
	private Color	m_ColorTo;
	private float	m_Alpha = 0.0f;
	private float	m_AlphaFrom = 0.0f;
	private float	m_AlphaTo = 0.0f;
	private float	m_AlphaMax = 1.0f;
	private float	m_Sec = 0.0f;
	private float	m_Time = 0.0f;
	private bool	m_IsFade = false;
	private FADE	m_Dir = FADE.NONE;

	public static FadeControl Instance {
		get {
			if (instance == null) {
				instance = (FadeControl)Object.FindObjectOfType(typeof(FadeControl));
				if (instance == null) {
					GameObject obj = new GameObject("FadeControl");
					instance = obj.AddComponent<FadeControl>();
				}
			}
			return instance;
		}
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	void Update() {
		if (!m_IsFade) {
			return;
		}
		m_Time += Time.deltaTime;
		if (m_Time >= m_Sec) {
			EndFade();
		} else {
			float rate = m_Time / m_Sec;
			m_Alpha = Mathf.Lerp(m_AlphaFrom, m_AlphaTo, rate);
			m_Color = Color.Lerp(m_ColorFrom, m_ColorTo, rate);
		}
	}

	private void StartFade(FADE dir, float alpha_to, Color color_from, Color color_to, float sec) {
		m_Dir = dir;
		m_AlphaFrom = m_Alpha;
		m_AlphaTo = alpha_to;
		m_ColorFrom = color_from;
		m_ColorTo = color_to;
		m_Sec = sec;
		m_Time = 0.0f;
		m_IsFade = true;
		if (sec <= 0.0f) {
			EndFade();
		}
	}

	private void EndFade() {
		m_Alpha = m_AlphaTo;
		m_Color = m_ColorTo;
		m_Time = m_Sec;
		m_IsFade = false;
	}

	public void FadeOut(float sec) {
		StartFade(FADE.OUT, m_AlphaMax, m_FadeColor, m_FadeColor, sec);
	}

	public void FadeIn(float sec) {
		StartFade(FADE.IN, 0.0f, m_Color, m_Color, sec);
	}

	/// <summary>
	/// Fades from one colour to another (alpha included) over sec.
	/// </summary>
	public void Fade(float sec, Color from, Color to) {
		m_Alpha = from.a;
		m_Color = from;
		m_FadeColor = new Color(to.r, to.g, to.b, 1.0f);
		StartFade((to.a >= from.a) ? FADE.OUT : FADE.IN, to.a, from, to, sec);
	}

	// アニメ付きのフェードアウト
	public void FadeOutAnm() {
		FadeOut(ANM_SEC);
	}

	// アニメ付きのフェードイン
	public void FadeInAnm() {
		FadeIn(ANM_SEC);
	}

	/// <summary>
	/// Stops the transition animation (none is drawn in this build); the fade's alpha stays where it is.
	/// </summary>
	public void ResetFadeSsa() {
	}

	/// <summary>
	/// The next fade out is the transition into a battle (flag true) or a plain one (false); with
	/// nothing drawn in this build both fade alike.
	/// </summary>
	public void ChagenToBattleFade(bool flag = true) {
	}

	public bool IsFade() {
		return m_IsFade;
	}

	public bool IsFadeOut() {
		return !m_IsFade && m_Dir == FADE.OUT;
	}

	public bool IsFadeOutNow() {
		return m_IsFade && m_Dir == FADE.OUT;
	}

	/// <summary>
	/// Alpha that a fade out reaches, e.g. 0.75 to darken the battle under a menu.
	/// </summary>
	public void SetFadeAlphaMax(float alpha) {
		m_AlphaMax = alpha;
	}

	public void SetFadeColor(Color color) {
		SetFadeColor(color, true);
	}

	/// <summary>
	/// Colour of the next fades. update_now also recolours the current fade (its alpha kept);
	/// false leaves what is on screen until the next fade starts.
	/// </summary>
	public void SetFadeColor(Color color, bool update_now) {
		m_FadeColor = new Color(color.r, color.g, color.b, 1.0f);
		if (update_now) {
			m_Color = m_FadeColor;
			m_ColorFrom = m_FadeColor;
			m_ColorTo = m_FadeColor;
		}
	}

	/// <summary>
	/// Depth of the fade plane (smaller is nearer the camera), e.g. -900 for menu fades.
	/// </summary>
	public void SetPriority(float z) {
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, pos.y, z);
	}
}
