using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named touch areas of the menus. Each area is a small GameObject (the "primitive"): created under
/// the object it belongs to, at a local position, so it follows that object; an area created
/// without an object sits under this manager, whose place is the menu's origin. Position and hit
/// test are in menu coordinates (see TouchScreen): a rectangle is centred on the primitive with the
/// given size, a circle has the given radius; neither is scaled by the parents.
/// Every frame, when TouchScreen reads the input (before any state is read), each area gets the state of the first touch:
/// Began when the touch begins inside it, Moved while that touch stays held inside, Ended when it is
/// released inside, and None otherwise. An area that the touch left (or that was reset to None)
/// stays None until the next touch begins. Several areas under one point all get the state.
/// </summary>
public class TouchCollisionManager : MonoBehaviour {
	public enum CollisionType {
		Rectangle,
		Circle,
	}

	public class CollisionInfo {
		public string			name;
		public CollisionType	type = CollisionType.Rectangle;
		public GameObject		primitive;	// 当たり判定の位置を持つオブジェクト
		public GameObject		owner;		// 作成時の親オブジェクト (無ければnull)
		public Vector2			size;
		public float			radius;
		public TouchScreen.TouchState state = TouchScreen.TouchState.None;

		// MenuSpriteBase.UpdateCollisionで描画中のフレームを受け取る
		private bool	m_IsDrawObserve = false;
		private int		m_DrawFrame = -1;

		public void SetDrawn(int frame) {
			m_IsDrawObserve = true;
			m_DrawFrame = frame;
		}

		/// <summary>
		/// An area whose part reports its drawn frames is touchable only while it is drawn (this
		/// or the last frame); every area needs an active primitive.
		/// </summary>
		public bool IsTouchable(int frame) {
			if (primitive == null || !primitive.activeInHierarchy) {
				return false;
			}
			if (m_IsDrawObserve && m_DrawFrame < frame - 1) {
				return false;
			}
			return true;
		}

		public Vector2 GetPosition() {
			if (primitive == null) {
				return new Vector2(0.0f, 0.0f);
			}
			return primitive.transform.position;
		}

		public bool IsHit(Vector2 pos) {
			Vector2 center = GetPosition();
			if (type == CollisionType.Circle) {
				return (pos - center).sqrMagnitude <= radius * radius;
			}
			return Mathf.Abs(pos.x - center.x) <= size.x * 0.5f && Mathf.Abs(pos.y - center.y) <= size.y * 0.5f;
		}
	}

	private static TouchCollisionManager instance = null;

	private Dictionary<string, CollisionInfo> m_CollisionDict = new Dictionary<string, CollisionInfo>();
	private List<string> m_WorkKeys = new List<string>();
	private bool m_IsUpdating = false;

	public static TouchCollisionManager Instance {
		get {
			if (instance == null) {
				instance = (TouchCollisionManager)Object.FindObjectOfType(typeof(TouchCollisionManager));
				if (instance == null) {
					GameObject obj = new GameObject("TouchCollisionManager");
					instance = obj.AddComponent<TouchCollisionManager>();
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
		transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	// このフレームの入力をまだ読んでいなければ読む
	private void RefreshTouch() {
		if (!m_IsUpdating) {
			TouchScreen.Instance.Refresh();
		}
	}

	// 矩形の当たり判定 (親なし: 位置はメニュー座標)
	public void CreateCollisionRect(string name, Vector2 pos, Vector2 size) {
		Create(null, name, CollisionType.Rectangle, pos, size, 0.0f);
	}

	// 矩形の当たり判定 (位置は親のローカル座標)
	public void CreateCollisionRect(GameObject parent, string name, Vector2 pos, Vector2 size) {
		Create(parent, name, CollisionType.Rectangle, pos, size, 0.0f);
	}

	public void CreateCollisionCircle(GameObject parent, string name, Vector2 pos, float radius) {
		Create(parent, name, CollisionType.Circle, pos, new Vector2(radius * 2.0f, radius * 2.0f), radius);
	}

	/// <summary>
	/// For a circle the radius is half the size's width.
	/// </summary>
	public void CreateCollision(GameObject parent, string name, CollisionType type, Vector2 pos, Vector2 size) {
		Create(parent, name, type, pos, size, size.x * 0.5f);
	}

	/// <summary>
	/// A name that exists already is replaced.
	/// </summary>
	private void Create(GameObject parent, string name, CollisionType type, Vector2 pos, Vector2 size, float radius) {
		if (name == null) {
			return;
		}
		Remove(name);

		GameObject primitive = new GameObject("TouchCollision_" + name);
		if (parent != null) {
			primitive.transform.parent = parent.transform;
			primitive.layer = parent.layer;
		} else {
			primitive.transform.parent = transform;
		}
		primitive.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
		primitive.transform.localRotation = Quaternion.identity;
		primitive.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		CollisionInfo info = new CollisionInfo();
		info.name = name;
		info.type = type;
		info.primitive = primitive;
		info.owner = parent;
		info.size = size;
		info.radius = radius;
		info.state = TouchScreen.TouchState.None;
		m_CollisionDict[name] = info;
	}

	public bool IsExistCollision(string name) {
		if (name == null) {
			return false;
		}
		return m_CollisionDict.ContainsKey(name);
	}

	public CollisionInfo GetCollisionInfo(string name) {
		RefreshTouch();
		CollisionInfo info = null;
		if (name != null) {
			m_CollisionDict.TryGetValue(name, out info);
		}
		return info;
	}

	public TouchScreen.TouchState GetCollisionState(string name) {
		RefreshTouch();
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null) {
			return TouchScreen.TouchState.None;
		}
		return info.state;
	}

	/// <summary>
	/// Position in menu coordinates.
	/// </summary>
	public Vector2 GetPosition(string name) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null) {
			return new Vector2(0.0f, 0.0f);
		}
		return info.GetPosition();
	}

	public Vector2 GetSize(string name) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null) {
			return new Vector2(0.0f, 0.0f);
		}
		return info.size;
	}

	/// <summary>
	/// Local position under the area's parent; z is kept.
	/// </summary>
	public void SetPosition(string name, Vector2 pos) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null || info.primitive == null) {
			return;
		}
		Vector3 local = info.primitive.transform.localPosition;
		info.primitive.transform.localPosition = new Vector3(pos.x, pos.y, local.z);
	}

	/// <summary>
	/// Position in menu coordinates; z is kept.
	/// </summary>
	public void SetGlobalPosition(string name, Vector2 pos) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null || info.primitive == null) {
			return;
		}
		Vector3 world = info.primitive.transform.position;
		info.primitive.transform.position = new Vector3(pos.x, pos.y, world.z);
	}

	public void SetSize(string name, Vector2 size) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null) {
			return;
		}
		info.size = size;
		if (info.type == CollisionType.Circle) {
			info.radius = size.x * 0.5f;
		}
	}

	public void Remove(string name) {
		CollisionInfo info = GetCollisionInfo(name);
		if (info == null) {
			return;
		}
		m_CollisionDict.Remove(name);
		if (info.primitive != null) {
			Destroy(info.primitive);
			info.primitive = null;
		}
	}

	public void RemoveAll() {
		m_WorkKeys.Clear();
		m_WorkKeys.AddRange(m_CollisionDict.Keys);
		foreach (string key in m_WorkKeys) {
			Remove(key);
		}
	}

	/// <summary>
	/// Names of all areas, in creation order of the dictionary.
	/// </summary>
	public List<string> GetCollisionNameList() {
		return new List<string>(m_CollisionDict.Keys);
	}

	/// <summary>
	/// Called by TouchScreen once a frame after it read the input. Areas whose primitive was
	/// destroyed with its parent are dropped.
	/// </summary>
	public void UpdateCollisionState(TouchScreen touch) {
		TouchScreen.TouchState touch_state = touch.GetTouchState(0);
		Vector2 pos = touch.GetTouchPos(0);
		int frame = TouchScreen.GetFrameCount();
		m_IsUpdating = true;

		m_WorkKeys.Clear();
		m_WorkKeys.AddRange(m_CollisionDict.Keys);
		foreach (string key in m_WorkKeys) {
			CollisionInfo info = m_CollisionDict[key];
			if (info.primitive == null) {
				m_CollisionDict.Remove(key);
				continue;
			}

			bool hit = info.IsTouchable(frame) && info.IsHit(pos);
			bool touching = (info.state != TouchScreen.TouchState.None &&
							 info.state != TouchScreen.TouchState.Ended &&
							 info.state != TouchScreen.TouchState.Canceled);
			switch (touch_state) {
			case TouchScreen.TouchState.Began:
				info.state = hit ? TouchScreen.TouchState.Began : TouchScreen.TouchState.None;
				break;
			case TouchScreen.TouchState.Moved:
			case TouchScreen.TouchState.Stationary:
				info.state = (touching && hit) ? TouchScreen.TouchState.Moved : TouchScreen.TouchState.None;
				break;
			case TouchScreen.TouchState.Ended:
			case TouchScreen.TouchState.Canceled:
				info.state = (touching && hit) ? touch_state : TouchScreen.TouchState.None;
				break;
			default:
				info.state = TouchScreen.TouchState.None;
				break;
			}
		}
		m_IsUpdating = false;
	}
}
