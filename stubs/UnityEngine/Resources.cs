// Stands in for the engine's Resources and TextAsset: text files from the Resources folder, the host's prefabs, and blank art placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		internal static string s_Folder = "Resources";
		static Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		internal static void Clear() { s_Loaded.Clear(); }

		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			Type type = systemTypeInstance;
			if (type == null || type == typeof(Object))
			{
				// A blank .mat file stands for a material asset, which untyped loads are cast to.
				string file = Find(path);
				if (file != null && Path.GetExtension(file) == ".mat") return Placeholder(path, typeof(Material));
				Object found = file != null ? LoadText(path, file) : null;
				if (found != null) return found;
				GameObject prefab;
				if (World.s_Prefabs.TryGetValue(path, out prefab) && prefab) return prefab;
				// Unlike Unity, which gives null for a path with nothing behind it, an untyped
				// load that finds no text file or prefab returns a blank 1x1 texture.
				return Placeholder(path, typeof(Texture2D));
			}
			if (type == typeof(TextAsset)) return LoadText(path);
			if (type == typeof(GameObject))
			{
				GameObject prefab;
				return World.s_Prefabs.TryGetValue(path, out prefab) && prefab ? prefab : null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab;
				return World.s_Prefabs.TryGetValue(path, out prefab) && prefab ? prefab.GetComponent(type) : null;
			}
			// These art types come back as blank placeholders whether or not anything exists at
			// the path, where Unity would give null.
			if (type == typeof(Texture) || type == typeof(Texture2D) || type == typeof(AudioClip) || type == typeof(Material)
				|| type == typeof(Mesh) || type == typeof(AnimationClip) || type == typeof(Shader) || type == typeof(RenderTexture))
				return Placeholder(path, type == typeof(Texture) ? typeof(Texture2D) : type);
			return null;
		}

		// The file, when the caller has found it already, saves a second walk of the folders.
		static TextAsset LoadText(string path, string file = null)
		{
			Object cached;
			string key = "TextAsset:" + path;
			if (s_Loaded.TryGetValue(key, out cached) && cached) return (TextAsset)cached;
			file = file ?? Find(path);
			if (file != null)
			{
				TextAsset t = new TextAsset();
				t.m_Bytes = File.ReadAllBytes(file);
				t.m_Name = Path.GetFileNameWithoutExtension(file);
				s_Loaded[key] = t;
				return t;
			}
			return null;
		}

		// Paths are matched without regard to case, as on the engine's own platforms.
		static string Find(string path)
		{
			string dir = s_Folder;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], false);
			if (dir == null || !Directory.Exists(dir)) return null;
			return Match(Directory.GetFiles(dir), parts[parts.Length - 1], true);
		}

		static string Match(string[] entries, string name, bool stem)
		{
			Array.Sort(entries, StringComparer.Ordinal);
			string nearly = null;
			foreach (string e in entries)
			{
				string n = stem ? Path.GetFileNameWithoutExtension(e) : Path.GetFileName(e);
				if (n == name) return e;
				if (nearly == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) nearly = e;
			}
			return nearly;
		}

		// Art is not shipped: each asked-for asset is a blank one named after its path.
		static Object Placeholder(string path, Type type)
		{
			Object cached;
			string key = type.Name + ":" + path;
			if (s_Loaded.TryGetValue(key, out cached) && cached) return cached;
			Object o;
			if (type == typeof(Texture2D)) o = new Texture2D(1, 1);
			else if (type == typeof(RenderTexture)) o = new RenderTexture(1, 1, 0);
			else if (type == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			else if (type == typeof(Shader)) o = Shader.Find(path);
			else o = (Object)Activator.CreateInstance(type, true);
			o.m_Name = path;
			s_Loaded[key] = o;
			return o;
		}

		/// <summary>
		/// Frees nothing; the operation it returns already reports done with progress 1.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public string text
		{
			get
			{
				string s = System.Text.Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}
}
