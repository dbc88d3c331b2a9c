/*
 * Parses map lines of the form name = x y w h into rects, scaling from originalSize to the real
 * texture size.
 */
using UnityEngine;
using System.Collections.Generic;

public class TexturePack : MonoBehaviour
{
	public Texture2D			texture;
	public TextAsset			map;
	public Vector2				originalSize;
	private Dictionary<string, Rect> _rects;
	private string[]			_names;

	public bool Init()
	{
		if(texture == null || map == null)
		{
			return false;
		}

		// Zero dimensions are rejected because CalculateRects divides by them.
		if(originalSize.x == 0.0f || originalSize.y == 0.0f)
		{
			Debug.LogWarning(name + " doesn't have original size set");
			return false;
		}
		
		return (CalculateRects() > 0);
	}

	private int CalculateRects()
	{
		// Splitting on both '\r' and '\n' turns each CRLF into an extra empty entry.
		string[]	lines = map.text.Split(new char[]{'\n', '\r'});
		int			count = lines.Length;
		if(count == 0)
		{
			return 0;
		}
		
		_rects			= new Dictionary<string, Rect>(count);
		// Example: originalSize 2048 and texture width 1024 give sx 0.5, so x=100 becomes 50.
		float		sx = texture.width / originalSize.x;
		float		sy = texture.height / originalSize.y;

		foreach(string line in lines)
		{
			// Blank lines are skipped without lowering count.
			if(line.Length == 0)
			{
				continue;
			}
			
			string[]	kv	= line.Split(new char[]{'='});
			if(kv.Length != 2)
			{
				Debug.LogError("Texture Pack Parse Error: " + texture.name);
				count--;
				continue;
			}
			string		k	= kv[0].Trim();
			string		v	= kv[1].Trim();
			
			string[]	vs	= v.Split(new char[]{' '});
			float		x;
			float		y;
			float		w;
			float		h;
			if(vs.Length < 4 ||
				!float.TryParse(vs[0], out x) ||
				!float.TryParse(vs[1], out y) ||
				!float.TryParse(vs[2], out w) ||
				!float.TryParse(vs[3], out h))
			{
				count--;
				continue;
			}
			
			Rect rect = new Rect(sx * x, sy * y, sx * w, sy * h);
			// Dictionary.Add throws on a repeated name, so names must be unique.
			_rects.Add(k, rect);
		}
		
		_names = new string[_rects.Count];
		int off = 0;
		foreach(KeyValuePair<string, Rect> kv in _rects)
		{
			_names[off++] = kv.Key;
		}
		
		return count;
	}

	public string[]	GetNames()
	{
		return _names;
	}

	public bool HasRect(string name)
	{
		return _rects.ContainsKey(name);
	}

	/// <summary>
	/// Throws for an unknown name; check HasRect first. Init must have succeeded.
	/// </summary>
	public Rect GetRect(string name)
	{
		return _rects[name];
	}
}
