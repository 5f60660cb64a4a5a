using UnityEngine;

/// <summary>
/// Base of the menu's drawn parts (MenuSprite, MenuPlane, MenuPlaneNumber, MenuScrollBar).
/// It owns one named touch collision in TouchCollisionManager, hands its touch changes to the
/// m_Touch*Proc callbacks, and keeps the render flag, the layer and the alpha fade.
/// The subclasses call UpdateCollision and UpdateFade from their Update only while they are drawn,
/// so a hidden part neither fades nor takes touches.
/// </summary>
public class MenuSpriteBase : MonoBehaviour {
	public delegate void TouchBeganProc(MenuSpriteBase sprite);
	public delegate void TouchMovedProc(MenuSpriteBase sprite);
	public delegate void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state);

	public enum FadeType {
		None,
		FadeIn,
		FadeOut,
	}

	// アニメの読み込み方法 (ChangeAnimeの第2引数に渡される)
	public enum LOAD {
		USE_OWN_RESOUCE = 0,		// 自前のリソースを使う
		USE_IMAGE_REFERENCE = 1,	// 画像参照 (アセットバンドル)
	}

	public TouchBeganProc	m_TouchBeganProc = null;
	public TouchMovedProc	m_TouchMovedProc = null;
	public TouchEndedProc	m_TouchEndedProc = null;

	protected string	m_CollisionName = null;
	protected Vector2	m_CollisionInitPos = new Vector2(0.0f, 0.0f);
	protected Vector2	m_CollisionPosOffset = new Vector2(0.0f, 0.0f);

	protected bool		m_IsRenderEnable = true;

	// アルファフェード
	protected FadeType	m_FadeType = FadeType.None;
	protected float		m_AlphaFadeSec = 0.0f;
	protected float		m_AlphaFadeCnt = 0.0f;
	protected float		m_AlphaFadeDelay = 0.0f;
	protected float		m_Alpha = 1.0f;

	protected Color		m_VertexColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	// タッチの状態 (Beganを受けてからEnded/Noneまで)
	private bool		m_IsTouchBegan = false;
	private int			m_ProcFrame = -1;

	public string GetCollisionName() {
		return m_CollisionName;
	}

	/// <summary>
	/// The state of this part's collision; None while it has none.
	/// </summary>
	public TouchScreen.TouchState GetCollisionState() {
		if (!IsCreatedCollision()) {
			return TouchScreen.TouchState.None;
		}
		return TouchCollisionManager.Instance.GetCollisionState(m_CollisionName);
	}

	public bool IsCreatedCollision() {
		if (m_CollisionName == null) {
			return false;
		}
		TouchCollisionManager mgr = TouchCollisionManager.Instance;
		return mgr != null && mgr.IsExistCollision(m_CollisionName);
	}

	/// <summary>
	/// A created collision on a drawn, active part.
	/// </summary>
	public bool IsCollisionEnable() {
		return IsCreatedCollision() && m_IsRenderEnable && gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Removes the collision only while it still belongs to this part, so a part that is destroyed
	/// after another one took over the same name leaves the new collision alone.
	/// </summary>
	public void RemoveCollision() {
		if (m_CollisionName != null) {
			TouchCollisionManager mgr = TouchCollisionManager.Instance;
			if (mgr != null) {
				TouchCollisionManager.CollisionInfo info = mgr.GetCollisionInfo(m_CollisionName);
				if (info != null && (info.owner == null || info.owner == gameObject)) {
					mgr.Remove(m_CollisionName);
				}
			}
		}
		m_CollisionName = null;
		m_IsTouchBegan = false;
	}

	/// <summary>
	/// Drops the running touch: the collision reports None until the next touch begins.
	/// </summary>
	public void ResetTouchState() {
		m_IsTouchBegan = false;
		if (IsCreatedCollision()) {
			TouchCollisionManager.Instance.GetCollisionInfo(m_CollisionName).state = TouchScreen.TouchState.None;
		}
	}

	/// <summary>
	/// Moves the collision away from its created place, e.g. by the scroll amount of a list whose
	/// camera moves while the items stay.
	/// </summary>
	public void SetCollisionPosOffset(Vector2 ofs) {
		m_CollisionPosOffset = ofs;
		if (IsCreatedCollision()) {
			TouchCollisionManager.Instance.SetPosition(m_CollisionName, m_CollisionInitPos + m_CollisionPosOffset);
		}
	}

	public void SetTouchBeganProc(MenuSpriteBase.TouchBeganProc proc) {
		m_TouchBeganProc = proc;
	}

	public void SetTouchEndedProc(MenuSpriteBase.TouchEndedProc proc) {
		m_TouchEndedProc = proc;
	}

	/// <summary>
	/// Called every frame while the part is drawn: keeps the collision touchable and hands the
	/// collision's state change to the callbacks. Began calls TouchBeganProc, a held touch calls
	/// TouchMovedProc each frame, and the end of a touch that began here calls TouchEndedProc with
	/// Ended (released on the part) or None (the finger left it).
	/// </summary>
	public void UpdateCollision() {
		if (m_CollisionName == null) {
			return;
		}
		TouchCollisionManager mgr = TouchCollisionManager.Instance;
		if (mgr == null) {
			return;
		}
		TouchCollisionManager.CollisionInfo info = mgr.GetCollisionInfo(m_CollisionName);
		if (info == null) {
			return;
		}
		int frame = TouchScreen.GetFrameCount();
		info.SetDrawn(frame);

		// 1フレームに1回だけ
		if (m_ProcFrame == frame) {
			return;
		}
		m_ProcFrame = frame;

		TouchScreen.TouchState state = info.state;
		if (state == TouchScreen.TouchState.Began) {
			m_IsTouchBegan = true;
			if (m_TouchBeganProc != null) {
				m_TouchBeganProc(this);
			}
		} else if (m_IsTouchBegan) {
			if (state == TouchScreen.TouchState.Moved || state == TouchScreen.TouchState.Stationary) {
				if (m_TouchMovedProc != null) {
					m_TouchMovedProc(this);
				}
			} else {
				m_IsTouchBegan = false;
				if (m_TouchEndedProc != null) {
					m_TouchEndedProc(this, state);
				}
			}
		}
	}

	/// <summary>
	/// Runs the alpha fade: the delay counts down first, then the fade counter rises to the fade
	/// time, and ProcFadeColor draws each step.
	/// </summary>
	public void UpdateFade() {
		if (m_FadeType == FadeType.None) {
			return;
		}
		if (m_AlphaFadeDelay > 0.0f) {
			m_AlphaFadeDelay -= Time.deltaTime;
			if (m_AlphaFadeDelay > 0.0f) {
				return;
			}
			m_AlphaFadeDelay = 0.0f;
		}

		m_AlphaFadeCnt += Time.deltaTime;
		bool end = false;
		if (m_AlphaFadeCnt >= m_AlphaFadeSec) {
			m_AlphaFadeCnt = m_AlphaFadeSec;
			end = true;
		}
		if (m_AlphaFadeSec > 0.0f) {
			ProcFadeColor();
		} else {
			// 時間0は即座に最終の色
			float alpha = (m_FadeType == FadeType.FadeIn) ? 1.0f : 0.0f;
			SetVertexColor(new Color(m_VertexColor.r, m_VertexColor.g, m_VertexColor.b, alpha));
		}

		if (end) {
			m_Alpha = (m_FadeType == FadeType.FadeIn) ? 1.0f : 0.0f;
			m_FadeType = FadeType.None;
		}
	}

	// フェード中の色 (継承先で部品ごとに伝搬させる)
	protected virtual void ProcFadeColor() {
		float rate = (m_AlphaFadeSec > 0.0f) ? (m_AlphaFadeCnt / m_AlphaFadeSec) : 1.0f;
		float alpha = 1.0f;
		if (m_FadeType == FadeType.FadeIn) {
			alpha = rate;
		} else if (m_FadeType == FadeType.FadeOut) {
			alpha = 1.0f - rate;
		}
		SetVertexColor(new Color(m_VertexColor.r, m_VertexColor.g, m_VertexColor.b, alpha));
	}

	/// <summary>
	/// Fades in over sec after delay seconds. The part starts transparent at once.
	/// </summary>
	public void SetAlphaFadeIn(float sec, float delay) {
		StartFade(FadeType.FadeIn, sec, delay);
	}

	public void SetAlphaFadeOut(float sec, float delay) {
		StartFade(FadeType.FadeOut, sec, delay);
	}

	private void StartFade(FadeType type, float sec, float delay) {
		m_FadeType = type;
		m_AlphaFadeSec = sec;
		m_AlphaFadeCnt = 0.0f;
		m_AlphaFadeDelay = delay;
		// The start colour is set at once, so a delayed fade in stays transparent while it waits.
		// A zero time ends the fade on the next UpdateFade.
		if (sec > 0.0f) {
			ProcFadeColor();
		}
	}

	public bool IsFade() {
		return m_FadeType != FadeType.None;
	}

	/// <summary>
	/// True while fading out and once faded out (or set to alpha 0), until a fade in starts.
	/// </summary>
	public bool IsFadeOut() {
		if (m_FadeType == FadeType.FadeOut) {
			return true;
		}
		return m_FadeType == FadeType.None && m_Alpha <= 0.0f;
	}

	public virtual void SetAlpha(float alpha) {
		m_Alpha = alpha;
		SetVertexColor(new Color(m_VertexColor.r, m_VertexColor.g, m_VertexColor.b, alpha));
	}

	public bool IsRenderEnable() {
		return m_IsRenderEnable;
	}

	public virtual void SetRenderEnable(bool enable) {
		m_IsRenderEnable = enable;
	}

	public virtual void SetVertexColor(Color color) {
		SetVertexColor(color, gameObject);
	}

	/// <summary>
	/// Keeps the colour for the given drawn object. Nothing is drawn in this build, so the colour
	/// is only kept.
	/// </summary>
	protected void SetVertexColor(Color color, GameObject obj) {
		m_VertexColor = color;
	}

	public void SetLayer(int layer) {
		MenuSceneBase.SetLayer(gameObject, layer, true);
	}

	// アニメのチェンジ (Resources -> アセットバンドルの順に探す)
	protected void ChangeAnime(GameObject obj, string name, int loop) {
		SsAnimation anm = Resources.Load(name) as SsAnimation;
		if (anm == null) {
			anm = SsAssetBundleManager.GetAnimation(name);
		}
		ChangeAnime(obj, anm, loop);
	}

	// アニメのチェンジ (アセットバンドル -> Resourcesの順に探す)
	protected void ChangeAnimeAssetBundle(GameObject obj, string name, int loop) {
		SsAnimation anm = SsAssetBundleManager.GetAnimation(name);
		if (anm == null) {
			anm = Resources.Load(name) as SsAnimation;
		}
		ChangeAnime(obj, anm, loop);
	}

	/// <summary>
	/// loop is the play count: 0 loops for ever, 1 plays once. The animation starts at once only
	/// when the sprite plays at start.
	/// </summary>
	protected void ChangeAnime(GameObject obj, SsAnimation anm, int loop) {
		if (obj == null) {
			return;
		}
		SsSprite ss = obj.GetComponent<SsSprite>();
		if (ss == null) {
			return;
		}
		ss.Animation = anm;
		ss.PlayCount = loop;
		if (ss.PlayAtStart) {
			ss.Play();
		}
	}

	protected SsAnimation GetSsAnimation(GameObject obj) {
		if (obj == null) {
			return null;
		}
		SsSprite ss = obj.GetComponent<SsSprite>();
		if (ss == null) {
			return null;
		}
		return ss.Animation;
	}
}
