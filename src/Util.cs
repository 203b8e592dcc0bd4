using UnityEngine;

/// <summary>
/// Small helpers: the game clock in milliseconds and rect overlap.
/// </summary>
public static class Util
{
	// Milliseconds since the program started, from the engine clock, so runs repeat exactly.
	public static long GetSystemTime()
	{
		return (long)(Time.realtimeSinceStartup * 1000);
	}

	// True when the rects (x, y, width, height) overlap with a positive area; touching edges don't count.
	public static bool RectsIntersect(Rect a, Rect b)
	{
		return a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;
	}
}
