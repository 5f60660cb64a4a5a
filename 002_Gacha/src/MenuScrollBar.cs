/*
 * Draws a vertical scroll bar built from a track (BG with the BG_up and BG_down caps) and a
 * movable thumb (Bar with the Bar_up and Bar_down caps), and registers the thumb with
 * TouchCollisionManager as a touch rectangle. Awake binds the child sprites and takes the thumb's
 * starting Y scale as the track height. SetDefaultHeight can then resize the track, and
 * SetBarScale sizes the thumb from the ratio of visible height to list height. Position comes in
 * through UpdateTranslate (a 0–1 fraction) or SetTranslateY (a clamped drag delta), and goes out
 * through GetBarPos; each of these moves re-places the caps through UpdateBarEdge.
 */
using UnityEngine;

public class MenuScrollBar : MenuSpriteBase {
	//バーの縦サイズ
	private const int BAR_EDGE_SIZE = 3;
	private const float BAR_SIZE_W = 1.7f;

	//スクロールバー関連変数
	private GameObject m_Bar;		//スクロールバー
	private GameObject m_BarUp;		//バー上端
	private GameObject m_BarDown;	//バー下端

	/// <summary>
	/// Width starts at BAR_SIZE_W; SetOfsSize and SetBarW overwrite it, and SetScaleX multiplies
	/// the stored width without changing it.
	/// </summary>
	private Vector2 m_BarSize = new Vector2(BAR_SIZE_W, 1);
	/// <summary>
	/// Height of the thumb's middle piece only; each cap extends BAR_EDGE_SIZE beyond it.
	/// </summary>
	private float m_BarScaleY;		//バーのYスケール
	private float m_StartOffsetY;	//一番上にいるときのオフセット
	private float m_LastOffsetY;	//一番下にいるときのオフセット
	private float m_DefaultScaleY;	//スクロールバーの受け皿となる

	public MenuScrollBar() {
	}

	/// <summary>
	/// Awake sets the name to "ScrollBar_Col", so a name set before Awake runs is replaced.
	/// </summary>
	public void SetCollisionName(string name) {
		m_CollisionName = name;
	}

	public void SetOfsSize(Vector2 ofs, Vector2 size) {
		Vector2 CAMERA_RECT_OFFSET = new Vector2 (.0f, -16.0f);

		m_BarSize.x = size.x;
		m_BarSize.y = size.y;

		transform.localScale = new Vector3(m_BarSize.x, m_BarSize.y, 1);
		// With CAMERA_RECT_OFFSET.y at -16, the Y works out to ofs.y + 16 - 15, which is ofs.y +
		// 1.
		transform.localPosition = new Vector3(transform.localPosition.x + ofs.x, ofs.y - CAMERA_RECT_OFFSET.y - 15, transform.localPosition.z);

		CreateCollision();
	}

	public void SetBarW(float xsize) {
		m_BarSize.x = xsize;
		transform.localScale = new Vector3(m_BarSize.x, m_BarSize.y, 1);
		CreateCollision();	//横幅が広くなった場合はCollisionを再生成する必要がある
	}

	/// <summary>
	/// Reads m_DefaultScaleY, so call it after any SetDefaultHeight. Example: track 200, camera_h
	/// 300 and list_h 600 give 100 - 6 = 94 for the middle piece and an offset of (200 - 94) / 2 =
	/// 53. The thumb then starts at 53 - 3 = 50, so its top cap ends at 100, the track's edge.
	/// </summary>
	public void SetBarScale(float camera_h, float list_h) {
		float default_h = m_DefaultScaleY;
		float scroll_h = m_DefaultScaleY * (camera_h / list_h);	//スクロールバーのサイズ

		scroll_h = scroll_h - BAR_EDGE_SIZE * 2;

		m_BarScaleY = scroll_h;
		m_Bar.transform.localScale = new Vector3(m_Bar.transform.localScale.x, scroll_h, 1);

		float default_ofs = (default_h - scroll_h) / 2;

		m_StartOffsetY = default_ofs;
		m_LastOffsetY = -default_ofs;

		UpdateTranslate (new Vector3(.0f, .0f, .0f));

		CreateCollision();
		UpdateBarEdge();
	}

	public void UpdateTranslate(Vector3 camera_pos) {
		// camera_pos.y blends the two ends: 0 puts the thumb at m_StartOffsetY - 3 (the top) and 1
		// puts it at m_LastOffsetY + 3 (the bottom). With the numbers above, this is 50 or -50.
		m_Bar.transform.localPosition = new Vector3(m_Bar.transform.localPosition.x, (m_StartOffsetY-BAR_EDGE_SIZE) * (1.0f - camera_pos.y) + (m_LastOffsetY+BAR_EDGE_SIZE) * camera_pos.y, m_Bar.transform.localPosition.z);
		TouchCollisionManager.Instance.SetPosition(m_CollisionName, m_Bar.transform.localPosition);
		UpdateBarEdge();
	}

	public override void SetRenderEnable(bool flag) {
		GameObject go = transform.FindChild ("BG").gameObject;
		go.renderer.enabled = flag;
		go = transform.FindChild ("BG_up").gameObject;
		go.renderer.enabled = flag;
		go = transform.FindChild ("BG_down").gameObject;
		go.renderer.enabled = flag;
		m_Bar.renderer.enabled = flag;
		m_BarUp.renderer.enabled = flag;
		m_BarDown.renderer.enabled = flag;
	}

	void Awake () {
		GameObject go = transform.FindChild ("BG").gameObject;
		if (go == null) {
			Debug.Log (transform.name + ".FindChild ('BG') Not Found !!");
		} else {
			SsceManager.Instance.SetUV (go, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar_bace2");
			GameObject go_w = transform.FindChild ("BG_up").gameObject;
			SsceManager.Instance.SetUV (go_w, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar_bace1");
			GameObject go_w2 = transform.FindChild ("BG_down").gameObject;
			SsceManager.Instance.SetUV (go_w2, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar_bace3");
		}

		go = transform.FindChild ("Bar").gameObject;
		if ( go == null ) {
			Debug.Log (transform.name + ".FindChild ('Bar') Not Found !!");
		} else {
			m_Bar = go;
			SsceManager.Instance.SetUV (go, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar2");
			m_BarUp = transform.FindChild ("Bar_up").gameObject;
			SsceManager.Instance.SetUV (m_BarUp, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar1");
			m_BarDown = transform.FindChild ("Bar_down").gameObject;
			SsceManager.Instance.SetUV (m_BarDown, "ssa/Menu/Common/cmn_menu_01.ssce", "scroll_bar3");
		}

		// Read after the null checks, so Awake needs a "Bar" child to finish.
		m_DefaultScaleY = m_Bar.transform.localScale.y;

		m_CollisionName = "ScrollBar_Col";
	}

	void OnDestroy() {
		RemoveBarCollision ();
	}

	public void RemoveBarCollision() {
		TouchCollisionManager touch = TouchCollisionManager.Instance;

		if ( touch != null && touch.IsExistCollision(m_CollisionName) ) {
			touch.Remove(m_CollisionName);
		}
	}

	/// <summary>
	/// Takes the full height including both caps. For example, 206 leaves 200 for the track body,
	/// and the caps are placed at ±(200 + 3) / 2 = ±101.5.
	/// </summary>
	public void SetDefaultHeight(float size) {
		size = size - BAR_EDGE_SIZE * 2;
		m_DefaultScaleY = size;

		//背景のサイズを変更する
		GameObject bg = transform.FindChild ("BG").gameObject;
		if (bg != null) {
			Vector3 scale = bg.transform.localScale;
			scale.y = size;
			bg.transform.localScale = scale;

			size = size + BAR_EDGE_SIZE;

			// 上端
			GameObject bg_up = transform.FindChild("BG_up").gameObject;
			Vector3 pos = bg_up.transform.localPosition;
			pos.y = size / 2;
			bg_up.transform.localPosition = pos;

			// 下端
			GameObject bg_down = transform.FindChild("BG_down").gameObject;
			pos = bg_down.transform.localPosition;
			pos.y = -size / 2;
			bg_down.transform.localPosition = pos;
		}
	}

	// タッチイベント用のCollisionを生成
	public void CreateCollision() {
		TouchCollisionManager touch = TouchCollisionManager.Instance;

		Vector3 pos = m_Bar.transform.localPosition;
		Vector3 size = m_Bar.transform.localScale;

		// The hit width is fixed at 40 whatever the scale, and the height is at least 20, so a
		// thin thumb can still be touched.
		size.x = 40;
		if ( size.y < 20 ) {
			size.y = 20;
		}

		if ( touch.IsExistCollision(m_CollisionName) ) {
			touch.SetPosition(m_CollisionName, pos);
			touch.SetSize(m_CollisionName, size);
		} else {
			touch.CreateCollisionRect(gameObject, m_CollisionName, pos, size);
		}
	}

	// バー部分がタッチされたか
	public bool IsTouchStart() {
		TouchCollisionManager touch = TouchCollisionManager.Instance;

		TouchScreen.TouchState state = touch.GetCollisionState(m_CollisionName);

		if ( state == TouchScreen.TouchState.Began ) {	//タッチ開始したとき
			return true;
		}

		return false;
	}

	public float GetBarPositionY() {
		return m_Bar.transform.position.y;
	}

	/// <summary>
	/// Returns the thumb's place as a fraction: 1 at the top and 0 at the bottom, which is the
	/// reverse of UpdateTranslate's input. With track 200 and middle 94: h_bar is 100 and h_bg is
	/// 100, so y 50 gives (50 + 100 - 50) / 100 = 1 and y -50 gives 0.
	/// </summary>
	public float GetBarPos() {
		Vector3 pos_bar = m_Bar.transform.localPosition;

		float h_bar = m_BarScaleY + 6;	//バーのサイズ
		float h_bg = m_DefaultScaleY - h_bar;	//背景サイズ
		float pos_bar_y = pos_bar.y + m_DefaultScaleY/2 - h_bar/2;	//バーのポジション

		// A thumb that fills the track would divide by zero here, so 0 is returned instead.
		if ( h_bg == 0 || pos_bar_y == 0 ) {
			return 0;
		}

		return pos_bar_y / h_bg;
	}

	public void SetTranslateY(float y) {
		m_Bar.transform.Translate(0, y, 0);

		Vector3 pos = m_Bar.transform.localPosition;

		float bar_edge_top = pos.y + m_BarScaleY/2 + BAR_EDGE_SIZE;
		float bar_edge_bottom = pos.y - m_BarScaleY/2 - BAR_EDGE_SIZE;
		// Clamps the thumb so a cap never passes the track edge. With track 200 and middle 94, it
		// snaps back to ±50.
		if ( bar_edge_top > m_DefaultScaleY/2 ) {
			m_Bar.transform.localPosition = new Vector3(pos.x, (m_DefaultScaleY-m_BarScaleY)/2 - BAR_EDGE_SIZE, pos.z);
		} else if ( bar_edge_bottom < -m_DefaultScaleY/2 ) {
			m_Bar.transform.localPosition = new Vector3(pos.x, -(m_DefaultScaleY-m_BarScaleY)/2 + BAR_EDGE_SIZE, pos.z);
		}

		UpdateBarEdge();
	}

	private void UpdateBarEdge() {
		Vector3 pos = m_Bar.transform.localPosition;
		float bar_edge_top = pos.y + m_BarScaleY/2;
		float bar_edge_bottom = pos.y - m_BarScaleY/2;

		m_BarUp.transform.localPosition = new Vector3(pos.x, bar_edge_top + BAR_EDGE_SIZE, pos.z);
		m_BarDown.transform.localPosition = new Vector3(pos.x, bar_edge_bottom - BAR_EDGE_SIZE, pos.z);
	}

	/// <summary>
	/// Changes only the whole object's X scale; the collision is not rebuilt, unlike in SetBarW.
	/// </summary>
	public void SetScaleX(float scale) {
		this.transform.localScale = new Vector3(m_BarSize.x * scale, m_BarSize.y, 1);
	}
}
