// Stand-in for the Unity engine's Material, MaterialPropertyBlock and Shader: properties kept in dictionaries, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_Shader;
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			if (source == null)
			{
				return;
			}
			name = source.name;
			m_Shader = source.m_Shader;
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
			shaderKeywords = source.shaderKeywords != null ? (string[])source.shaderKeywords.Clone() : new string[0];
		}

		// Not in Unity: a material from a shader name, for loaders that describe materials as text.
		public Material(string contents)
		{
			m_Shader = Shader.Find(contents);
			name = contents;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];
		/// <summary>
		/// Fixed at 1 here; Unity gives the number of passes in the material's shader.
		/// </summary>
		public int passCount { get { return 1; } }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color)
		{
			m_Colors[propertyName] = color;
		}

		// A colour never set reads as white for _Color (Unity's default) and black otherwise.
		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c))
			{
				return c;
			}
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v))
			{
				return new Color(v.x, v.y, v.z, v.w);
			}
			return propertyName == "_Color" || propertyName == "_TintColor" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetInt(string propertyName, int value)
		{
			SetFloat(propertyName, value);
		}

		public int GetInt(string propertyName)
		{
			return (int)GetFloat(propertyName);
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Vectors[propertyName] = vector;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v))
			{
				return v;
			}
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c))
			{
				return new Vector4(c.r, c.g, c.b, c.a);
			}
			return new Vector4(0f, 0f, 0f, 0f);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_Textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			m_Offsets[propertyName] = offset;
		}

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
		}

		public void SetTextureScale(string propertyName, Vector2 scale)
		{
			m_Scales[propertyName] = scale;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}

		public bool HasProperty(string propertyName)
		{
			if (m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName))
			{
				return true;
			}
			// The common properties every stand-in shader is taken to have.
			return propertyName == "_Color" || propertyName == "_MainTex" || propertyName == "_TintColor";
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
			{
				return;
			}
			foreach (KeyValuePair<string, Color> p in mat.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, float> p in mat.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in mat.m_Vectors) m_Vectors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in mat.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in mat.m_Offsets) m_Offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in mat.m_Scales) m_Scales[p.Key] = p.Value;
		}

		/// <summary>
		/// Empty here, so shaderKeywords never changes; Unity's EnableKeyword adds the keyword to
		/// the material's set and DisableKeyword removes it.
		/// </summary>
		public void EnableKeyword(string keyword)
		{
		}

		public void DisableKeyword(string keyword)
		{
		}
	}

	public sealed class MaterialPropertyBlock
	{
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

		public bool isEmpty
		{
			get { return m_Values.Count == 0; }
		}

		public void Clear()
		{
			m_Values.Clear();
		}

		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }

		public Color GetColor(string name) { object v; return m_Values.TryGetValue(name, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
		public float GetFloat(string name) { object v; return m_Values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public Vector4 GetVector(string name) { object v; return m_Values.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : new Vector4(0f, 0f, 0f, 0f); }
		public Texture GetTexture(string name) { object v; return m_Values.TryGetValue(name, out v) ? v as Texture : null; }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_Values.Clear();
			foreach (KeyValuePair<string, object> p in other.m_Values)
			{
				m_Values[p.Key] = p.Value;
			}
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;

		/// <summary>
		/// Fixed true here; Unity reports whether the shader can run on the current graphics
		/// hardware.
		/// </summary>
		public bool isSupported
		{
			get { return true; }
		}

		// Every name is found: the stand-in has no shader files, so one Shader object stands for each name asked for.
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			lock (s_Shaders)
			{
				Shader s;
				if (!s_Shaders.TryGetValue(name, out s))
				{
					s = new Shader();
					s.name = name;
					s_Shaders[name] = s;
				}
				return s;
			}
		}

		public static void WarmupAllShaders()
		{
		}

		public static int PropertyToID(string name)
		{
			lock (s_PropertyIds)
			{
				int id;
				if (!s_PropertyIds.TryGetValue(name, out id))
				{
					id = s_PropertyIds.Count + 1;
					s_PropertyIds[name] = id;
				}
				return id;
			}
		}

		/// <summary>
		/// The three SetGlobal calls store nothing here, so no material ever reads the value; Unity
		/// keeps a global value that shaders and the Shader.GetGlobal calls see.
		/// </summary>
		public static void SetGlobalColor(string propertyName, Color color)
		{
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
		}

		public static void SetGlobalTexture(string propertyName, Texture tex)
		{
		}
	}
}
