// Stands in for the engine's rendering parts: Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh, Material, Shader,
// Texture, Texture2D, RenderTexture and Light. Nothing is drawn; each keeps and gives back what was set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal Material[] m_Materials = new Material[0];
		bool m_Enabled = true;
		bool m_InstancedMaterials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool castShadows = true;
		public bool receiveShadows = true;
		public bool useLightProbes;
		public int lightmapIndex = -1;
		/// <summary>
		/// Visible here means only enabled and active in the hierarchy; no camera is checked,
		/// whereas Unity reports whether any camera sees the renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && m_GameObject.activeInHierarchy; } }

		// A box at the object's place with its scale as size.
		public Bounds bounds
		{
			// Unity bounds the drawn mesh in world space; this box ignores the mesh and rotation,
			// so a renderer scaled (2, 1, 1) gets a 2 by 1 by 1 box centred on its position.
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_InstancedMaterials = false; }
		}

		// The first read makes this renderer its own copies of its materials, as the engine does.
		public Material material
		{
			get { InstanceMaterials(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { InstanceMaterials(); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_InstancedMaterials = true; }
		}

		void InstanceMaterials()
		{
			if (m_InstancedMaterials) return;
			m_InstancedMaterials = true;
			if (m_Materials.Length == 0) m_Materials = new Material[] { new Material(Shader.Find("Diffuse")) };
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] == null) continue;
				Material m = new Material(m_Materials[i]);
				m.m_Name = m_Materials[i].m_Name + " (Instance)";
				m_Materials[i] = m;
			}
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			m_InstancedMaterials = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		public bool updateWhenOffscreen;
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_SharedMesh;
		bool m_Instanced;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; m_Instanced = false; } }

		// The first read makes this filter its own copy of the mesh.
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null) { m_SharedMesh = new Mesh(); m_Instanced = true; }
				else if (!m_Instanced)
				{
					m_SharedMesh = (Mesh)Object.Instantiate(m_SharedMesh);
					m_Instanced = true;
				}
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; m_Instanced = true; }
		}

		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			base.CopyFrom(source, map);
			m_Instanced = false;
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv1 = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public int vertexCount { get { return m_Vertices.Length; } }

		/// <summary>
		/// Worked out from the vertices on every read, so setting vertices is enough to change it,
		/// without the RecalculateBounds call that Unity needs.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
				foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
				return b;
			}
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			uv = new Vector2[0];
			uv1 = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
		public void RecalculateBounds() { }
		/// <summary>
		/// Does nothing, so normals stay as last assigned, unlike Unity, which rebuilds them from
		/// the triangles.
		/// </summary>
		public void RecalculateNormals() { }
		public void Optimize() { }
		public void MarkDynamic() { }
	}

	public struct BoneWeight
	{
		public float weight0;
		public float weight1;
		public float weight2;
		public float weight3;
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
	}

	// Kept only as a plain 4x4 holder (Mesh.bindposes).
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }
	}

	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		Shader() { }

		// Every shader the game names is there, as a blank one of that name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			// Unlike Unity, which gives null for a shader it does not know, any non-null name
			// yields a blank shader, kept per name so later finds return the same one.
			if (!s_Shaders.TryGetValue(name, out s) || !s)
			{
				s = new Shader();
				s.m_Name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader) { m_Shader = shader; m_Name = ""; }
		public Material(Material source)
		{
			m_Name = source.m_Name;
			m_Shader = source.m_Shader;
			renderQueue = source.renderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}
		internal Material() : this((Shader)null) { }

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public int renderQueue = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : (propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return m_Vectors.TryGetValue(propertyName, out v) ? v : (Vector4)GetColor(propertyName); }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }

		// Shaders are not known here: a property is there once set, and every shader has _Color and _MainTex.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName)
				|| m_Vectors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			Material copy = new Material(mat);
			m_Colors = copy.m_Colors; m_Floats = copy.m_Floats; m_Vectors = copy.m_Vectors;
			m_Textures = copy.m_Textures; m_Offsets = copy.m_Offsets; m_Scales = copy.m_Scales;
		}
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;
		public int anisoLevel = 1;
		public float mipMapBias;
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		/// <summary>
		/// The mipmap argument is ignored; no mip levels exist here.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_Width = width; m_Height = height; this.format = format; }

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Reads nothing, unlike Unity, which copies screen pixels into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		/// <summary>
		/// Every read gives clear and SetPixel stores nothing, whereas Unity keeps the texture's
		/// pixel data.
		/// </summary>
		public Color GetPixel(int x, int y) { return Color.clear; }
		public void SetPixel(int x, int y, Color color) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; return true; }
	}

	public sealed class RenderTexture : Texture
	{
		static RenderTexture s_Active;
		bool m_Created;

		public int depth;

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }

		public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
		public bool IsCreated() { return m_Created; }
		public void DiscardContents() { }
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public int cullingMask = -1;
	}
}
