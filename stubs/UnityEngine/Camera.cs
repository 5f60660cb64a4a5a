// Stand-in for the Unity engine: UnityEngine.Camera and CameraClearFlags (projection between world, viewport and the 640x1136 screen; draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	/// <summary>
	/// Unlike Unity's Camera, this class renders nothing and has no Render call, target texture or
	/// projection matrix members; only the settings and point conversions below are available.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;
		private float m_NearClipPlane = 0.3f;
		private float m_FarClipPlane = 1000f;
		private bool m_Orthographic;
		private float m_OrthographicSize = 5f;
		private float m_Aspect;
		private bool m_AspectSet;
		private float m_Depth;
		private int m_CullingMask = -1;
		private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		private Color m_BackgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		private bool m_Hdr;
		private bool m_UseOcclusionCulling = true;

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		// Unity 4 spelling of orthographic.
		public bool isOrthoGraphic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public bool hdr { get { return m_Hdr; } set { m_Hdr = value; } }
		public bool useOcclusionCulling { get { return m_UseOcclusionCulling; } set { m_UseOcclusionCulling = value; } }

		// Width over height; follows the pixel rectangle until it is set.
		public float aspect
		{
			get
			{
				if (m_AspectSet) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			// Once set, the value stays fixed; Unity's ResetAspect, which puts the camera back to
			// following its pixel rectangle, does not exist in this stub.
			set
			{
				m_Aspect = value;
				m_AspectSet = true;
			}
		}

		// Normalised viewport rectangle on the screen.
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

		public Rect pixelRect
		{
			get
			{
				float w = Screen.width;
				float h = Screen.height;
				float x0 = Mathf.Clamp01(m_Rect.xMin);
				float y0 = Mathf.Clamp01(m_Rect.yMin);
				float x1 = Mathf.Clamp01(m_Rect.xMax);
				float y1 = Mathf.Clamp01(m_Rect.yMax);
				return new Rect(x0 * w, y0 * h, Mathf.Max(0f, x1 - x0) * w, Mathf.Max(0f, y1 - y0) * h);
			}
			set
			{
				float w = Screen.width;
				float h = Screen.height;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				Camera[] cams = allCameras;
				for (int i = 0; i < cams.Length; i++)
				{
					if (cams[i].gameObject.tag == "MainCamera") return cams[i];
				}
				return null;
			}
		}

		// The enabled cameras on active objects.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				Object[] found = Object.FindObjectsOfType(typeof(Camera));
				if (found != null)
				{
					for (int i = 0; i < found.Length; i++)
					{
						Camera c = found[i] as Camera;
						if (c == null || !c.enabled) continue;
						if (c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
						list.Add(c);
					}
				}
				return list.ToArray();
			}
		}


		// ---- conversions ----
		// Camera space here: origin at the camera, +z along transform.forward, x right, y up
		// (the camera's scale is ignored, as in Unity).

		private float TanHalfFov()
		{
			return Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		private Vector3 WorldToCamera(Vector3 p)
		{
			Transform t = transform;
			return Quaternion.Inverse(t.rotation) * (p - t.position);
		}

		private Vector3 CameraToWorld(Vector3 c)
		{
			Transform t = transform;
			return t.position + t.rotation * c;
		}

		// Viewport (0..1 over the camera rect) and z = depth in world units in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = WorldToCamera(position);
			float nx, ny;
			if (m_Orthographic)
			{
				nx = c.x / (m_OrthographicSize * aspect);
				ny = c.y / m_OrthographicSize;
			}
			else
			{
				float z = c.z;
				if (Mathf.Abs(z) < 1E-07f) z = z < 0f ? -1E-07f : 1E-07f;
				float th = TanHalfFov();
				nx = c.x / (z * th * aspect);
				ny = c.y / (z * th);
			}
			return new Vector3(nx * 0.5f + 0.5f, ny * 0.5f + 0.5f, c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float nx = position.x * 2f - 1f;
			float ny = position.y * 2f - 1f;
			float z = position.z;
			Vector3 c;
			if (m_Orthographic)
			{
				c = new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, z);
			}
			else
			{
				float th = TanHalfFov();
				c = new Vector3(nx * z * th * aspect, ny * z * th, z);
			}
			return CameraToWorld(c);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float w = p.width != 0f ? p.width : 1f;
			float h = p.height != 0f ? p.height : 1f;
			return new Vector3((position.x - p.x) / w, (position.y - p.y) / h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// Ray from the near plane through the viewport point (along the view direction for orthographic cameras).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			Transform t = transform;
			if (m_Orthographic) return new Ray(origin, t.rotation * Vector3.forward);
			Vector3 dir = origin - t.position;
			if (dir.sqrMagnitude < 1E-12f) dir = t.rotation * Vector3.forward;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
