// Stand-in for the Unity engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer): state only, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_SharedMaterials = new Material[0];
		private bool[] m_Instanced = new bool[0];

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isVisible
		{
			// Here this only mirrors enabled. Unity reports whether any camera actually sees the
			// renderer.
			get { return m_Enabled; }
		}

		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }
		public int lightmapIndex { get; set; } = -1;

		// The world bounds: no geometry is measured, so a point at the object's position.
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0)
				{
					m_SharedMaterials = new Material[1];
					m_Instanced = new bool[1];
				}
				m_SharedMaterials[0] = value;
				m_Instanced[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Instanced = new bool[m_SharedMaterials.Length];
			}
		}

		// As Unity: the first read makes this renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0)
				{
					return null;
				}
				return InstanceAt(0);
			}
			set
			{
				sharedMaterial = value;
				if (m_Instanced.Length > 0)
				{
					m_Instanced[0] = true;
				}
			}
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_SharedMaterials.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = InstanceAt(i);
				}
				return result;
			}
			set
			{
				sharedMaterials = value;
				for (int i = 0; i < m_Instanced.Length; i++)
				{
					m_Instanced[i] = true;
				}
			}
		}

		private Material InstanceAt(int i)
		{
			if (!m_Instanced[i] && m_SharedMaterials[i] != null)
			{
				Material copy = new Material(m_SharedMaterials[i]);
				copy.name = m_SharedMaterials[i].name + " (Instance)";
				m_SharedMaterials[i] = copy;
			}
			m_Instanced[i] = true;
			return m_SharedMaterials[i];
		}

		private MaterialPropertyBlock m_PropertyBlock;

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_PropertyBlock = properties;
		}

		/// <summary>
		/// SetPropertyBlock keeps a reference to the caller's block, so later changes to that block
		/// show up here. Unity copies the values when SetPropertyBlock is called.
		/// </summary>
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			if (dest != null && m_PropertyBlock != null)
			{
				dest.CopyFrom(m_PropertyBlock);
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public enum BlendWeights
	{
		OneBone = 1,
		TwoBones = 2,
		FourBones = 4
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public BlendWeights quality { get; set; } = BlendWeights.FourBones;
		public bool updateWhenOffscreen { get; set; }
		public Bounds localBounds { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		private readonly List<Vector3> m_Positions = new List<Vector3>();

		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public int positionCount
		{
			get { return m_Positions.Count; }
			set { SetVertexCount(value); }
		}

		public void SetVertexCount(int count)
		{
			while (m_Positions.Count < count)
			{
				m_Positions.Add(Vector3.zero);
			}
			if (m_Positions.Count > count)
			{
				m_Positions.RemoveRange(count, m_Positions.Count - count);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			// An index past the end grows the list with zero points. Unity does not resize the
			// line for SetPosition.
			if (index >= m_Positions.Count)
			{
				SetVertexCount(index + 1);
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return m_Positions[index];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool autodestruct { get; set; }
		public float minVertexDistance { get; set; } = 0.1f;

		/// <summary>
		/// The body is empty because this stub records no trail points. Unity's Clear removes every
		/// point of the trail.
		/// </summary>
		public void Clear()
		{
		}
	}
}
