// Stands in for the engine's Input: the keys, mouse and text that the host feeds in, with this frame's presses and releases.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		internal static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;
		internal static string s_PendingString = "";
		static string s_InputString = "";
		static Touch[] s_Touches = new Touch[0];
		static Dictionary<string, KeyCode> s_Names;

		internal static void Clear()
		{
			s_Held.Clear();
			s_Previous.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_MousePosition = Vector3.zero;
			s_PendingString = "";
			s_InputString = "";
		}

		// The edges of this frame: what went down or up since the last frame began.
		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode k in s_Held) if (!s_Previous.Contains(k)) s_Down.Add(k);
			foreach (KeyCode k in s_Previous) if (!s_Held.Contains(k)) s_Up.Add(k);
			s_Previous = new HashSet<KeyCode>(s_Held);
			// Shift is not read here, so letters come out lower case and only a-z, 0-9 and space
			// type anything. The engine's inputString holds the characters the system typed,
			// capitals and punctuation included.
			s_InputString = s_PendingString;
			// A character key (a-z, 0-9, space) going down types its character; KeyCode holds it as its value.
			foreach (KeyCode k in s_Down) if ((k >= KeyCode.A && k <= KeyCode.Z) || (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) || k == KeyCode.Space) s_InputString += (char)k;
			s_PendingString = "";
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static string inputString { get { return s_InputString; } }
		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		/// <summary>
		/// This is always empty in this stub, so touchCount is 0 and GetTouch throws. The engine
		/// lists the touches on the screen.
		/// </summary>
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKey(string name) { return s_Held.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return s_Down.Contains(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return s_Up.Contains(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }

		// The engine's key names: "a", "1", "up", "space", "left shift", "[1]", "mouse 0", "f1", ...
		internal static KeyCode KeyFromName(string name)
		{
			if (s_Names == null)
			{
				Dictionary<string, KeyCode> n = new Dictionary<string, KeyCode>();
				for (KeyCode k = KeyCode.A; k <= KeyCode.Z; k++) n[((char)('a' + (k - KeyCode.A))).ToString()] = k;
				for (int i = 0; i <= 9; i++)
				{
					n[i.ToString()] = KeyCode.Alpha0 + i;
					n["[" + i + "]"] = KeyCode.Keypad0 + i;
				}
				for (int i = 1; i <= 15; i++) n["f" + i] = KeyCode.F1 + (i - 1);
				for (int i = 0; i <= 6; i++) n["mouse " + i] = KeyCode.Mouse0 + i;
				n["up"] = KeyCode.UpArrow; n["down"] = KeyCode.DownArrow; n["left"] = KeyCode.LeftArrow; n["right"] = KeyCode.RightArrow;
				n["space"] = KeyCode.Space; n["return"] = KeyCode.Return; n["enter"] = KeyCode.KeypadEnter; n["escape"] = KeyCode.Escape;
				n["backspace"] = KeyCode.Backspace; n["tab"] = KeyCode.Tab; n["delete"] = KeyCode.Delete; n["insert"] = KeyCode.Insert;
				n["home"] = KeyCode.Home; n["end"] = KeyCode.End; n["page up"] = KeyCode.PageUp; n["page down"] = KeyCode.PageDown;
				n["left shift"] = KeyCode.LeftShift; n["right shift"] = KeyCode.RightShift;
				n["left ctrl"] = KeyCode.LeftControl; n["right ctrl"] = KeyCode.RightControl;
				n["left alt"] = KeyCode.LeftAlt; n["right alt"] = KeyCode.RightAlt;
				n["left cmd"] = KeyCode.LeftCommand; n["right cmd"] = KeyCode.RightCommand;
				n["caps lock"] = KeyCode.CapsLock; n["numlock"] = KeyCode.Numlock; n["scroll lock"] = KeyCode.ScrollLock;
				n["pause"] = KeyCode.Pause; n["clear"] = KeyCode.Clear; n["help"] = KeyCode.Help; n["print"] = KeyCode.Print; n["menu"] = KeyCode.Menu;
				n["[.]"] = KeyCode.KeypadPeriod; n["[/]"] = KeyCode.KeypadDivide; n["[*]"] = KeyCode.KeypadMultiply;
				n["[-]"] = KeyCode.KeypadMinus; n["[+]"] = KeyCode.KeypadPlus; n["equals"] = KeyCode.KeypadEquals;
				n["-"] = KeyCode.Minus; n["="] = KeyCode.Equals; n["["] = KeyCode.LeftBracket; n["]"] = KeyCode.RightBracket;
				n[";"] = KeyCode.Semicolon; n["'"] = KeyCode.Quote; n[","] = KeyCode.Comma; n["."] = KeyCode.Period;
				n["/"] = KeyCode.Slash; n["\\"] = KeyCode.Backslash; n["`"] = KeyCode.BackQuote;
				s_Names = n;
			}
			KeyCode key;
			if (name != null && s_Names.TryGetValue(name, out key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	// Never filled here (no touch screen), so its fields keep their defaults.
#pragma warning disable 0649
	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position;
		internal Vector2 m_PositionDelta;
		internal float m_TimeDelta;
		internal int m_TapCount;
		internal TouchPhase m_Phase;

		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_PositionDelta; } }
		public float deltaTime { get { return m_TimeDelta; } }
		public int tapCount { get { return m_TapCount; } }
		public TouchPhase phase { get { return m_Phase; } }
	}
#pragma warning restore 0649

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
