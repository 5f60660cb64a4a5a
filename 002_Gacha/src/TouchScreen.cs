using UnityEngine;

/// <summary>
/// Touch input of the menus and the battle buttons. Once per frame it reads UnityEngine.Input
/// (touches, or the left mouse button when there are none), turns each finger into a TouchState
/// and a position in menu coordinates, then lets TouchCollisionManager update its collisions.
/// Menu coordinates are the menu camera's world: the screen centre is (0, 0), y points up and the
/// screen is 1136 units high (640 x 1136 design pixels), so the bottom centre is (0, -568).
/// A touch is Began on its first frame, Moved on every later frame it is held (still or not),
/// Ended on the frame it is released and None afterwards; positions keep their last value.
/// The input is read once per frame, by Update or by the first query of the frame, whichever
/// comes first, so the order of the objects' Update does not matter.
/// </summary>
public class TouchScreen : MonoBehaviour {
	public enum TouchState {
		None,
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public class TouchInfo {
		public Vector2		pos;		// 現在位置
		public Vector2		start;		// タッチ開始位置
		public Vector2		last;		// 前フレームの位置
		public TouchState	state = TouchState.None;
	}

	public const int	TOUCH_MAX = 5;
	public const float	SCREEN_W = 640.0f;
	public const float	SCREEN_H = 1136.0f;

	private static TouchScreen instance = null;
	private int m_UpdatedFrame = -1;

	private TouchInfo[]	m_Info = new TouchInfo[TOUCH_MAX];
	private bool[]		m_ReleasePending = new bool[TOUCH_MAX];

	public static TouchScreen Instance {
		get {
			if (instance == null) {
				instance = (TouchScreen)Object.FindObjectOfType(typeof(TouchScreen));
				if (instance == null) {
					GameObject obj = new GameObject("TouchScreen");
					instance = obj.AddComponent<TouchScreen>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// The engine's frame number, used to tell which frame a collision was last drawn in.
	/// </summary>
	public static int GetFrameCount() {
		return Time.frameCount;
	}

	void Awake() {
		if (instance != null && instance != this) {
			// シーンに2つ目が置かれた場合は古いものを使う
			Destroy(gameObject);
			return;
		}
		instance = this;
		InitInfo();
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	private void InitInfo() {
		for (int i = 0; i < TOUCH_MAX; ++i) {
			if (m_Info[i] == null) {
				m_Info[i] = new TouchInfo();
			}
		}
	}

	void Update() {
		Refresh();
	}

	/// <summary>
	/// Reads the input and updates the collisions, once per frame.
	/// </summary>
	public void Refresh() {
		if (m_UpdatedFrame == Time.frameCount) {
			return;
		}
		m_UpdatedFrame = Time.frameCount;
		UpdateTouch();

		TouchCollisionManager mgr = TouchCollisionManager.Instance;
		if (mgr != null) {
			mgr.UpdateCollisionState(this);
		}
	}

	/// <summary>
	/// Reads this frame's input into the touch slots.
	/// </summary>
	private void UpdateTouch() {
		InitInfo();

		int touch_count = Input.touchCount;
		for (int i = 0; i < TOUCH_MAX; ++i) {
			bool present = false;
			bool down = false;
			bool canceled = false;
			Vector2 screen_pos = new Vector2(0.0f, 0.0f);

			if (touch_count > 0) {
				if (i < touch_count) {
					Touch touch = Input.GetTouch(i);
					present = true;
					screen_pos = touch.position;
					down = (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled);
					canceled = (touch.phase == TouchPhase.Canceled);
				}
			} else if (i == 0) {
				// タッチがない時はマウスの左ボタン
				if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
					present = true;
					screen_pos = Input.mousePosition;
					down = Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0);
				}
			}

			UpdateSlot(i, present, down, canceled, screen_pos);
		}
	}

	private void UpdateSlot(int i, bool present, bool down, bool canceled, Vector2 screen_pos) {
		TouchInfo info = m_Info[i];
		TouchState prev = info.state;
		bool touching = (prev == TouchState.Began || prev == TouchState.Moved || prev == TouchState.Stationary);

		// 前フレームで押して離したタッチはここで離す
		if (m_ReleasePending[i]) {
			m_ReleasePending[i] = false;
			if (touching && !down) {
				info.state = TouchState.Ended;
				info.last = info.pos;
				return;
			}
		}

		if (down) {
			Vector2 pos = ScreenToMenuPos(screen_pos);
			if (touching) {
				info.state = TouchState.Moved;
				info.last = info.pos;
				info.pos = pos;
			} else {
				info.state = TouchState.Began;
				info.start = pos;
				info.last = pos;
				info.pos = pos;
			}
		} else if (present && !touching) {
			// 押して離したのが同じフレーム: 今回Began、次のフレームでEnded
			Vector2 pos = ScreenToMenuPos(screen_pos);
			info.state = TouchState.Began;
			info.start = pos;
			info.last = pos;
			info.pos = pos;
			m_ReleasePending[i] = true;
		} else if (touching) {
			info.state = canceled ? TouchState.Canceled : TouchState.Ended;
			info.last = info.pos;
			if (present) {
				info.pos = ScreenToMenuPos(screen_pos);
			}
		} else {
			info.state = TouchState.None;
		}
	}

	/// <summary>
	/// Number of touches that are not None (a touch released this frame still counts).
	/// </summary>
	public int GetTouchCount() {
		Refresh();
		int count = 0;
		for (int i = 0; i < TOUCH_MAX; ++i) {
			if (m_Info[i] != null && m_Info[i].state != TouchState.None) {
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// The touch's info, or null while that touch is None.
	/// </summary>
	public TouchInfo GetTouchInfo(int index) {
		Refresh();
		if (index < 0 || index >= TOUCH_MAX || m_Info[index] == null) {
			return null;
		}
		if (m_Info[index].state == TouchState.None) {
			return null;
		}
		return m_Info[index];
	}

	/// <summary>
	/// Position in menu coordinates; after a release it keeps the last position.
	/// </summary>
	public Vector2 GetTouchPos(int index) {
		Refresh();
		if (index < 0 || index >= TOUCH_MAX || m_Info[index] == null) {
			return new Vector2(0.0f, 0.0f);
		}
		return m_Info[index].pos;
	}

	public TouchState GetTouchState(int index) {
		Refresh();
		if (index < 0 || index >= TOUCH_MAX || m_Info[index] == null) {
			return TouchState.None;
		}
		return m_Info[index].state;
	}

	/// <summary>
	/// Screen pixels (origin bottom left) to menu coordinates.
	/// </summary>
	public static Vector2 ScreenToMenuPos(Vector2 screen_pos) {
		float scale = SCREEN_H / Screen.height;
		return new Vector2((screen_pos.x - Screen.width * 0.5f) * scale, (screen_pos.y - Screen.height * 0.5f) * scale);
	}

	/// <summary>
	/// Menu coordinates to screen pixels; the host uses it to tap on a collision.
	/// </summary>
	public static Vector2 MenuPosToScreenPos(Vector2 menu_pos) {
		float scale = Screen.height / SCREEN_H;
		return new Vector2(menu_pos.x * scale + Screen.width * 0.5f, menu_pos.y * scale + Screen.height * 0.5f);
	}
}
