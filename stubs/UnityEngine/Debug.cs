// Stand-in for UnityEngine.Debug, GUI and GUIStyle: Log prints to standard output; GUI.Button reads the mouse, draws nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class GUIStyle
	{
		static GUIStyle s_none = new GUIStyle();

		public static GUIStyle none
		{
			get { return s_none; }
		}
	}

	public static class GUI
	{
		// True when the left button was released this frame inside the rect (origin top-left, pixels).
		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			Vector3 m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(m.x, Screen.height - m.y);
		}
	}
}
