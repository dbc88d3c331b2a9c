// Stands in for the engine's remaining parts: ParticleSystem, GUIElement, GUITexture, GUILayer, GUIStyle, GUI and Gizmos. Nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;

		public bool playOnAwake = true;
		public bool loop = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float duration = 5f;
		public float startDelay;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public float playbackSpeed = 1f;

		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		/// <summary>
		/// Always 0 in this stub, whereas Unity reports how many particles are currently alive.
		/// </summary>
		public int particleCount { get { return 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Paused = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Paused = false;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
		}
		public void Pause() { m_Playing = false; m_Paused = true; }
		/// <summary>
		/// withChildren is ignored here, so child systems are not paused; in Unity, true also
		/// pauses the children.
		/// </summary>
		public void Pause(bool withChildren) { Pause(); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		/// <summary>
		/// Emits nothing in this stub, while Unity emits count particles at once.
		/// </summary>
		public void Emit(int count) { }
		public bool IsAlive() { return m_Playing; }
	}

	public class GUIElement : Behaviour
	{
		/// <summary>
		/// Always false here; Unity tests the point against the element's screen rectangle.
		/// </summary>
		public bool HitTest(Vector3 screenPosition) { return false; }
		public bool HitTest(Vector3 screenPosition, Camera camera) { return false; }
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public sealed class GUILayer : Behaviour
	{
		public GUIElement HitTest(Vector3 screenPosition) { return null; }
	}

	public sealed class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public sealed class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public bool wordWrap;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name;
			normal = other.normal;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
		}
	}

	public class GUI
	{
		static bool s_Enabled = true;
		static string s_NextControlName;
		static string s_Focused = "";
		static Color s_Color = Color.white;

		public static bool enabled { get { return s_Enabled; } set { s_Enabled = value; } }
		public static Color color { get { return s_Color; } set { s_Color = value; } }

		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }

		// A press inside a named field focuses it (elsewhere, unfocuses); the focused field takes what is
		// typed this frame, backspace taking a character off.
		public static string TextField(Rect position, string text) { return TextField(position, text, null); }
		/// <summary>
		/// maxLength is ignored in this stub, so the text can grow past it; Unity caps the length
		/// at maxLength.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, null); }
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			string name = s_NextControlName;
			s_NextControlName = null;
			if (Input.GetMouseButtonDown(0))
			{
				Vector3 mouse = Input.mousePosition;
				bool inside = position.Contains(new Vector2(mouse.x, Screen.height - mouse.y));
				if (inside && name != null) s_Focused = name;
				else if (!inside && s_Focused == name) s_Focused = "";
			}
			if (name == null || s_Focused != name) return text;
			if (Input.GetKeyDown(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
			return text + Input.inputString;
		}
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextField(position, text, style); }

		public static void SetNextControlName(string name) { s_NextControlName = name; }
		public static string GetNameOfFocusedControl() { return s_Focused; }
		public static void FocusControl(string name) { s_Focused = name ?? ""; }
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}

	public sealed class Gizmos
	{
		static Color s_Color = Color.white;

		public static Color color { get { return s_Color; } set { s_Color = value; } }

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
