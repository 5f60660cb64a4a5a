// Stand-in for the Unity engine: Input. The host feeds touches and keys through EngineHost (SetTouch,
// ClearTouches, SetKey, PressKey); the mouse is the first touch, as on a phone.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_ReleaseAfterFrame = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;

		internal static void ResetState()
		{
			s_Touches.Clear();
			s_KeysHeld.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_ReleaseAfterFrame.Clear();
			s_MousePosition = new Vector3(0f, 0f, 0f);
			multiTouchEnabled = true;
		}

		// After a frame: Began/Moved touches become Stationary, Ended/Canceled ones go away; key edges clear.
		internal static void EndFrame()
		{
			for (int i = s_Touches.Count - 1; i >= 0; i--)
			{
				Touch t = s_Touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					s_Touches.RemoveAt(i);
				}
				else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
				{
					t.phase = TouchPhase.Stationary;
					t.deltaPosition = new Vector2(0f, 0f);
					s_Touches[i] = t;
				}
			}
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			foreach (KeyCode k in s_ReleaseAfterFrame)
			{
				if (s_KeysHeld.Remove(k))
				{
					s_KeysUp.Add(k);
				}
			}
			s_ReleaseAfterFrame.Clear();
		}

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>
		/// Fixed answers here, whatever the machine; Unity reports whether the device has touch
		/// input and a mouse.
		/// </summary>
		public static bool touchSupported
		{
			get { return true; }
		}

		public static bool mousePresent
		{
			get { return false; }
		}

		public static int touchCount
		{
			get { return s_Touches.Count; }
		}

		public static Touch[] touches
		{
			get { return s_Touches.ToArray(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Count)
			{
				throw new UnityException("Index out of bounds.");
			}
			return s_Touches[index];
		}

		public static Vector3 mousePosition
		{
			get
			{
				if (s_Touches.Count > 0)
				{
					Vector2 p = s_Touches[0].position;
					return new Vector3(p.x, p.y, 0f);
				}
				return s_MousePosition;
			}
		}

		public static bool GetMouseButton(int button)
		{
			if (button != 0 || s_Touches.Count == 0)
			{
				return false;
			}
			return s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && s_Touches.Count > 0 && s_Touches[0].phase == TouchPhase.Began;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && s_Touches.Count > 0 && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled);
		}

		public static bool GetKey(KeyCode key)
		{
			return s_KeysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_KeysUp.Contains(key);
		}

		public static bool anyKey
		{
			get { return s_KeysHeld.Count > 0 || s_Touches.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return s_KeysDown.Count > 0 || GetMouseButtonDown(0); }
		}

		/// <summary>
		/// Always 0, and any name is accepted; Unity reads the axis from the Input Manager and
		/// throws an ArgumentException for a name that is not set up.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static bool GetButtonDown(string buttonName)
		{
			return false;
		}
	}
}
