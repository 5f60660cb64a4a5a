// Stand-in for the Unity engine's Mesh and MeshFilter: geometry arrays kept in memory, no drawing.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[] m_UV = new Vector2[0];
		private Vector2[] m_UV2 = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private Color32[] m_Colors32 = new Color32[0];
		private int[] m_Triangles = new int[0];
		private Bounds m_Bounds;

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])m_Tangents.Clone(); }
			set { m_Tangents = value != null ? (Vector4[])value.Clone() : new Vector4[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_UV2.Clone(); }
			set { m_UV2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
		}

		public Color32[] colors32
		{
			get { return (Color32[])m_Colors32.Clone(); }
			set { m_Colors32 = value != null ? (Color32[])value.Clone() : new Color32[0]; }
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			// The array is stored as given, with no check that its indices refer to existing
			// vertices and no update of bounds. Unity rejects out-of-range indices with an error
			// and recalculates bounds when triangles are assigned.
			set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public int vertexCount
		{
			get { return m_Vertices.Length; }
		}

		public int subMeshCount { get; set; } = 1;

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Colors32 = new Color32[0];
			m_Triangles = new int[0];
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void MarkDynamic()
		{
		}

		/// <summary>
		/// The body is empty here, so vertex and triangle order never change, unlike Unity, which
		/// may reorder them.
		/// </summary>
		public void Optimize()
		{
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				Vector3 v = m_Vertices[i];
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Face normals of the triangles, summed per vertex and normalised.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				if (a >= n.Length || b >= n.Length || c >= n.Length)
				{
					continue;
				}
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			m_Normals = n;
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			// The submesh argument is ignored here, and GetTriangles ignores it too, so every
			// submesh shares one triangle list. Unity keeps a separate list per submesh.
			this.triangles = triangles;
		}

		public int[] GetTriangles(int submesh)
		{
			return triangles;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.m_Vertices = (Vector3[])m_Vertices.Clone();
			m.m_Normals = (Vector3[])m_Normals.Clone();
			m.m_Tangents = (Vector4[])m_Tangents.Clone();
			m.m_UV = (Vector2[])m_UV.Clone();
			m.m_UV2 = (Vector2[])m_UV2.Clone();
			m.m_Colors = (Color[])m_Colors.Clone();
			m.m_Colors32 = (Color32[])m_Colors32.Clone();
			m.m_Triangles = (int[])m_Triangles.Clone();
			m.m_Bounds = m_Bounds;
			m.subMeshCount = subMeshCount;
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Instanced = false;
			}
		}

		// As Unity: the first read makes this filter's own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Instanced = true;
				}
				else if (!m_Instanced)
				{
					Mesh copy = m_Mesh.Copy();
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_Instanced = true;
			}
		}
	}
}
