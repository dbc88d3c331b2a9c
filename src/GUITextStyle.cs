/*
 * Holds one GUIEd_TextStyle and the materials that draw text in it. ConfigureShaders derives edge,
 * outline and glow vectors from the style and writes them, with the outline and glow colours, into
 * every listed material, dropping null entries as it goes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITextStyle
{
	private GUIEd_TextStyle	_textStyle;
	private BetterList<Material> _materials = new BetterList<Material>(16);

	public GUITextStyle(GUIEd_TextStyle textStyle)
	{
		_textStyle = textStyle;
	}

	public string getName()
	{
		return _textStyle.name;
	}

	/// <summary>
	/// Materials are matched by name, so a new instance with the same name replaces the old one and
	/// moves to the end. The loop breaks right after removing.
	/// </summary>
	public void AddMaterial(Material material)
	{
		//antialias modification will require us to remove the material from the list and re-add to the end.
		int i = 0;
		foreach(Material mat in _materials)
		{
			if(mat.name == material.name)
			{
				_materials.RemoveAt(i);
				break;
			}
			i++;
		}

		_materials.Add(material);
	}

	public void RemoveMaterial(Material material)
	{
		_materials.Remove(material);
	}
	
	/// <summary>
	/// Example: edge 0.5, aascale 0.1 gives (0.5, 0.4, 0, 0).
	/// </summary>
	private Vector4	Edge
	{
		get
		{
			float edge		= _textStyle.edge;
			float edgex		= edge - _textStyle.aascale;
			return new Vector4(edge, edgex, 0.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// Example: outline 5, outlinesize 2, aascale 0.1 gives thick 0.5, size 1.2, bias 1.2, outx
	/// 1.1.
	/// </summary>
	private Vector4	Outline
	{
		get
		{	
			float	thick	= _textStyle.outline * 0.1f;
			float	size	= 1.0f + _textStyle.outlinesize * 0.1f;
			float	bias	= size;
			float	outx	= bias - _textStyle.aascale;
			return new Vector4(thick, size, bias, outx);
		}
	}

	private Color OutlineColor
	{
		get { return _textStyle.outlineColor; }
	}
			
	/// <summary>
	/// Turns pixel offsets into texture fractions with y negated: glowx 2 and glowy 2 on a 256x256
	/// texture give 0.0078125 and -0.0078125. Without a texture the divisors are 1 and -1.
	/// </summary>
	private Vector4	Glow(Texture texture)
	{
		float	x		= _textStyle.glowx / (texture == null ? 1.0f : texture.width);
		float	y		= _textStyle.glowy / (texture == null ? -1.0f : -texture.height);
		float	start	= _textStyle.glowstart;
		float	end		= _textStyle.glowend;
		return new Vector4(x, y, start, end);
	}

	private Color GlowColor
	{
		get { return _textStyle.glowColor; }
	}
	
	public void ConfigureShaders()
	{
		if(_materials == null || _materials.Count == 0)
		{
			return;
		}

		int mCount = _materials.Count;
		int offset = 0;

		// Runs once per original entry; offset advances only past kept materials. For [A, null,
		// B], A is configured, the null is removed so B shifts into slot 1, then B is configured.
		for(; mCount > 0; mCount--)
		{
			Material mat = _materials[offset];
			if(mat != null)
			{
				///change settings
				ConfigureShader(mat);
				offset++;
			}
			else
			{
				_materials.RemoveAt(offset);
			}
		}
	}

	private void ConfigureShader(Material material)
	{
		Texture		texture		= material.GetTexture("_MainTex");
		Vector4		edge		= Edge;
		Vector4		outline		= Outline;
		Vector4		glow		= Glow(texture);
		Color		outColor	= OutlineColor;
		Color		glowColor	= GlowColor;
				
		material.SetVector("_Edge", edge);
		material.SetVector("_Outline", outline);
		material.SetVector("_Glow", glow);
		material.SetColor("_OutlineColor", outColor);
		material.SetColor("_GlowColor", glowColor);
	}
}
