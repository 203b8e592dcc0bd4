// Stand-in for UnityEngine.Application, RuntimePlatform and Screen: a desktop player at 1024x768 unless the harness sets others.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static bool isEditor
		{
			get { return false; }
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen;
		public static bool showCursor = true;
	}
}
