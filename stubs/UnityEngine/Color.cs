// Stand-in for UnityEngine.Color: r, g, b, a fields, the named colours used, exact equality.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color(1.0f, 0.0f, 0.0f, 1.0f); } }
		public static Color green { get { return new Color(0.0f, 1.0f, 0.0f, 1.0f); } }
		public static Color blue { get { return new Color(0.0f, 0.0f, 1.0f, 1.0f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1.0f); } }
		public static Color white { get { return new Color(1.0f, 1.0f, 1.0f, 1.0f); } }

		/// <summary>
		/// Equality here is exact, while Unity's == also counts colours that differ by a tiny
		/// amount as equal.
		/// </summary>
		public static bool operator ==(Color x, Color y)
		{
			return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
		}

		public static bool operator !=(Color x, Color y)
		{
			return !(x == y);
		}
	}
}
