using UnityEngine;

/// <summary>
/// Builds and owns the quad for one GUI object's image, on the object's own GameObject: the
/// object's texture, or its texture pack's entry, over its rect, turned by imagerot and tinted
/// by the corner colours.
/// </summary>
public class GUIObjectImageData
{
	private const string SHADER_NAME = "Custom/VertexColorUnlit";

	/// <summary>
	/// Corners in the order top-left, top-right, bottom-left, bottom-right, as the text quads.
	/// </summary>
	private static readonly int[] s_triangles = new int[] { 0, 1, 2, 1, 3, 2 };

	private GUIObject		_parentGuiObject;
	private MeshFilter		_meshFilter;
	private MeshRenderer	_meshRenderer;
	private Material		_material;
	private bool			_materialIsUnique;
	private bool			_active = true;

	internal GUIObjectImageData(GUIObject parentObj)
	{
		_parentGuiObject = parentObj;
	}

	/// <summary>
	/// Builds the quad; once built, only a forced call builds it again.
	/// </summary>
	public bool Initialise(bool force)
	{
		if(_meshFilter != null && !force)
		{
			return true;
		}

		GameObject gameObject = _parentGuiObject.gameObject;
		if(_meshFilter == null)
		{
			_meshFilter = gameObject.AddComponent<MeshFilter>();
			_meshRenderer = gameObject.AddComponent<MeshRenderer>();
			_meshRenderer.castShadows = false;
			_meshRenderer.receiveShadows = false;
		}

		GUIEd_Object monoObject = _parentGuiObject.monoObject;
		Texture texture = _parentGuiObject.imageAsset;
		Rect uv = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
		TexturePack texturePack = _parentGuiObject.texturePackAsset;
		if(texture == null && texturePack != null)
		{
			texture = texturePack.texture;
			// A pack entry is in texture pixels, top-left origin; UVs have v up.
			string[] names = texturePack.GetNames();
			if(texture != null && names != null && monoObject.texturePackIndex >= 0 && monoObject.texturePackIndex < names.Length)
			{
				Rect entry = texturePack.GetRect(names[monoObject.texturePackIndex]);
				uv = new Rect(entry.x / texture.width, 1.0f - (entry.y + entry.height) / texture.height, entry.width / texture.width, entry.height / texture.height);
			}
		}

		Rect rect = _parentGuiObject.GetLocalSpaceRect();
		Vector3 centre = new Vector3(rect.x + rect.width * 0.5f, rect.y - rect.height * 0.5f, _parentGuiObject.inverseDepth);
		Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, monoObject.imagerot);
		float halfWidth = rect.width * 0.5f;
		float halfHeight = rect.height * 0.5f;

		Mesh mesh = new Mesh();
		mesh.name = _parentGuiObject.getName();
		mesh.vertices = new Vector3[]
		{
			centre + rotation * new Vector3(-halfWidth, halfHeight, 0.0f),
			centre + rotation * new Vector3(halfWidth, halfHeight, 0.0f),
			centre + rotation * new Vector3(-halfWidth, -halfHeight, 0.0f),
			centre + rotation * new Vector3(halfWidth, -halfHeight, 0.0f)
		};
		mesh.uv = new Vector2[]
		{
			new Vector2(uv.xMin, uv.yMax),
			new Vector2(uv.xMax, uv.yMax),
			new Vector2(uv.xMin, uv.yMin),
			new Vector2(uv.xMax, uv.yMin)
		};
		mesh.colors = new Color[] { monoObject.topLeft, monoObject.topRight, monoObject.bottomLeft, monoObject.bottomRight };
		mesh.triangles = s_triangles;
		_meshFilter.mesh = mesh;

		// A faded image keeps its own material and only changes texture.
		if(_materialIsUnique)
		{
			_material.mainTexture = texture;
		}
		else if(texture != null)
		{
			_material = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(texture.name, texture, SHADER_NAME);
			_meshRenderer.sharedMaterial = _material;
		}
		active = _active;
		return texture != null;
	}

	/// <summary>
	/// Shows the quad. An image without a texture stays hidden.
	/// </summary>
	internal bool active
	{
		get { return _active; }
		set
		{
			_active = value;
			if(_meshRenderer != null)
			{
				_meshRenderer.enabled = value && _material != null;
			}
		}
	}

	/// <summary>
	/// The image's alpha. Setting it gives the image its own material first, so fading one image
	/// does not fade every image that shares the texture.
	/// </summary>
	public float alphaInShader
	{
		get
		{
			if(_material == null || !_material.HasProperty("_Color"))
			{
				return 1.0f;
			}
			return _material.color.a;
		}
		set
		{
			if(_material == null)
			{
				return;
			}
			if(!_materialIsUnique)
			{
				// Reading renderer.material clones the shared material, as for text.
				_material = _meshRenderer.material;
				_meshRenderer.sharedMaterial = _material;
				_materialIsUnique = true;
			}
			if(_material.HasProperty("_Color"))
			{
				Color color = _material.color;
				color.a = value;
				_material.color = color;
			}
		}
	}
}
