// Stand-in for UnityEngine.Mathf and UnityEngine.Random (seeded, so runs repeat; Engine.Reset reseeds).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
	}

	public static class Random
	{
		const int SEED = 12345;
		/// <summary>
		/// Unity seeds its generator differently on each run, while this fixed seed does not
		/// change.
		/// </summary>
		static System.Random s_random = new System.Random(SEED);

		internal static void Reset()
		{
			s_random = new System.Random(SEED);
		}

		// The upper bound is excluded.
		public static int Range(int min, int max)
		{
			return max > min ? min + s_random.Next(max - min) : min;
		}
	}
}
