using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overlap test for menu icons that the player drags around (MenuCharacter.SetMove): each icon
/// registers a box once, moves it every frame with UpdatePos, and asks IsHit whether its box at a
/// wanted position overlaps another box, getting the push that separates them. Boxes are centred on
/// their position. A box that was not moved for more than a frame belongs to an icon that is gone
/// or hidden and is ignored.
/// </summary>
public class MenuCollisionManager : MonoBehaviour {
	public enum CollisionType {
		Rectangle,
	}

	private class Collision {
		public CollisionType	type;
		public Vector2			pos;
		public Vector2			size;
		public int				frame;
	}

	private static MenuCollisionManager s_Instance = null;

	private List<Collision> m_List = new List<Collision>();

	public static MenuCollisionManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = (MenuCollisionManager)Object.FindObjectOfType(typeof(MenuCollisionManager));
				if (s_Instance == null) {
					GameObject obj = new GameObject("MenuCollisionManager");
					s_Instance = obj.AddComponent<MenuCollisionManager>();
				}
			}
			return s_Instance;
		}
	}

	void Awake() {
		if (s_Instance == null) {
			s_Instance = this;
		}
	}

	void OnDestroy() {
		if (s_Instance == this) {
			s_Instance = null;
		}
	}

	/// <summary>
	/// Registers a box and returns its index.
	/// </summary>
	public int Create(CollisionType type, Vector2 pos, Vector2 size) {
		Collision col = new Collision();
		col.type = type;
		col.pos = pos;
		col.size = size;
		col.frame = TouchScreen.GetFrameCount();
		m_List.Add(col);
		return m_List.Count - 1;
	}

	public void UpdatePos(int index, Vector3 pos) {
		if (index < 0 || index >= m_List.Count) {
			return;
		}
		m_List[index].pos = new Vector2(pos.x, pos.y);
		m_List[index].frame = TouchScreen.GetFrameCount();
	}

	/// <summary>
	/// Whether box index placed at pos overlaps another live box. overlap gets the shortest push
	/// out of the first such box: along the axis with less penetration, away from the other box's
	/// centre (against the move vector when the centres are equal).
	/// </summary>
	public bool IsHit(int index, Vector2 pos, Vector2 vector, ref Vector2 overlap) {
		if (index < 0 || index >= m_List.Count) {
			return false;
		}
		int frame = TouchScreen.GetFrameCount();
		Collision self = m_List[index];
		for (int i = 0; i < m_List.Count; ++i) {
			if (i == index) {
				continue;
			}
			Collision other = m_List[i];
			if (other.frame < frame - 1) {
				continue;
			}
			float dx = pos.x - other.pos.x;
			float dy = pos.y - other.pos.y;
			float px = (self.size.x + other.size.x) * 0.5f - Mathf.Abs(dx);
			float py = (self.size.y + other.size.y) * 0.5f - Mathf.Abs(dy);
			if (px <= 0.0f || py <= 0.0f) {
				continue;
			}
			if (px < py) {
				float sign = (dx != 0.0f) ? Mathf.Sign(dx) : ((vector.x > 0.0f) ? -1.0f : 1.0f);
				overlap = new Vector2(px * sign, 0.0f);
			} else {
				float sign = (dy != 0.0f) ? Mathf.Sign(dy) : ((vector.y > 0.0f) ? -1.0f : 1.0f);
				overlap = new Vector2(0.0f, py * sign);
			}
			return true;
		}
		return false;
	}
}
