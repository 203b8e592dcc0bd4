// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase: keys, the left mouse button and touches, fed by the harness.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		A = 97,
		C = 99,
		D = 100,
		P = 112,
		S = 115,
		W = 119,
		X = 120,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightControl = 305,
		LeftControl = 306,
		JoystickButton0 = 330,
		JoystickButton3 = 333
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		internal static bool s_mouseHeld, s_mouseDown, s_mouseUp;
		internal static Vector3 s_mousePosition, s_lastMousePosition;

		static readonly Dictionary<string, KeyCode> s_names = new Dictionary<string, KeyCode>
		{
			{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow },
			{ "space", KeyCode.Space }, { "joystick button 0", KeyCode.JoystickButton0 }, { "joystick button 3", KeyCode.JoystickButton3 }
		};

		internal static void Reset()
		{
			s_down.Clear();
			s_up.Clear();
			s_mouseHeld = s_mouseDown = s_mouseUp = false;
			s_mousePosition = s_lastMousePosition = new Vector3();
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
			s_mouseDown = s_mouseUp = false;
			s_lastMousePosition = s_mousePosition;
		}

		static KeyCode Named(string name)
		{
			KeyCode k;
			// A name not in the table reads as KeyCode.None, so that key is never down or up.
			// Unity throws for an unknown key name.
			return s_names.TryGetValue(name, out k) ? k : KeyCode.None;
		}

		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Named(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Named(name)); }

		// Only the left button (0) is fed.
		public static bool GetMouseButton(int button) { return button == 0 && s_mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_mouseUp; }

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		// On Android finger 0 follows the left button; elsewhere there are no touches.
		public static Touch[] touches
		{
			get
			{
				if (Application.platform != RuntimePlatform.Android || !(s_mouseHeld || s_mouseDown || s_mouseUp))
				{
					return new Touch[0];
				}
				Touch t = new Touch();
				t.position = s_mousePosition;
				if (s_mouseDown)
				{
					t.phase = TouchPhase.Began;
				}
				else if (s_mouseUp)
				{
					t.phase = TouchPhase.Ended;
				}
				else
				{
					t.phase = s_mousePosition == s_lastMousePosition ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				return new Touch[] { t };
			}
		}
	}
}
