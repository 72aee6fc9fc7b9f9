// Stands in for the Unity engine: Input. The host and tests set the live state (touches, mouse,
// keys, axes, acceleration); each frame samples it, so ...Down/...Up answer for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Declares touch types, a partial KeyCode list and a static Input whose setters write live
	/// state; Touch keeps only id, position and phase, without the deltas and tap count of Unity's
	/// Touch.
	/// </summary>
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public sealed class Input
	{
		static readonly bool[] s_mouseLive = new bool[3], s_mouseNow = new bool[3], s_mousePrev = new bool[3];
		static readonly HashSet<KeyCode> s_keysLive = new HashSet<KeyCode>(), s_keysNow = new HashSet<KeyCode>(), s_keysPrev = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Touch[] s_touches = new Touch[0];
		static string s_typedLive = "", s_typedNow = "";

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } set { s_touches = value ?? new Touch[0]; } }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length) throw new UnityException("Index out of bounds.");
			return s_touches[index];
		}

		/// <summary>Sets the live state of a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool down) { s_mouseLive[button] = down; }
		/// <summary>Types text: inputString answers it for the next frame.</summary>
		public static void Type(string text) { s_typedLive += text; }
		public static string inputString { get { return s_typedNow; } }
		/// <summary>Sets the live state of a key.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) s_keysLive.Add(key); else s_keysLive.Remove(key); }
		/// <summary>Sets the value an axis answers.</summary>
		public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

		public static bool GetMouseButton(int button) { return s_mouseNow[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouseNow[button] && !s_mousePrev[button]; }
		public static bool GetMouseButtonUp(int button) { return !s_mouseNow[button] && s_mousePrev[button]; }
		public static bool GetKey(KeyCode key) { return s_keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keysNow.Contains(key) && !s_keysPrev.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		/// <summary>
		/// Only these names and single letters or digits map to a key; other names Unity accepts,
		/// such as "left ctrl", throw here.
		/// </summary>
		static KeyCode KeyFromName(string name)
		{
			switch (name)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": case "enter": return KeyCode.Return;
				case "backspace": return KeyCode.Backspace;
				case "tab": return KeyCode.Tab;
				case "delete": return KeyCode.Delete;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "menu": return KeyCode.Menu;
			}
			if (name != null && name.Length == 1 && char.IsLetterOrDigit(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		public static bool anyKey { get { return s_keysNow.Count > 0 || s_mouseNow[0] || s_mouseNow[1] || s_mouseNow[2]; } }
		/// <summary>
		/// An unset axis answers 0 here, where Unity throws for an axis not set up; set values come
		/// back at once, unsmoothed.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { s_mousePrev[i] = s_mouseNow[i]; s_mouseNow[i] = s_mouseLive[i]; }
			s_keysPrev.Clear(); s_keysPrev.UnionWith(s_keysNow);
			s_keysNow.Clear(); s_keysNow.UnionWith(s_keysLive);
			s_typedNow = s_typedLive; s_typedLive = "";
		}

		internal static void ResetState()
		{
			Array.Clear(s_mouseLive); Array.Clear(s_mouseNow); Array.Clear(s_mousePrev);
			s_keysLive.Clear(); s_keysNow.Clear(); s_keysPrev.Clear(); s_axes.Clear();
			s_typedLive = ""; s_typedNow = "";
			s_touches = new Touch[0]; mousePosition = Vector3.zero; acceleration = new Vector3(0, 0, -1); multiTouchEnabled = true;
		}
	}
}
