// Stand-in for UnityEngine.Rect: x, y, width, height and the min/max edges with Unity's setter rules.
namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		// Setting a min edge keeps the max edge; setting a max edge keeps the min edge.
		public float xMin
		{
			get { return x; }
			set { float xMax = x + width; x = value; width = xMax - value; }
		}

		public float yMin
		{
			get { return y; }
			set { float yMax = y + height; y = value; height = yMax - value; }
		}

		public float xMax
		{
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax
		{
			get { return y + height; }
			set { height = value - y; }
		}

		internal bool Contains(float px, float py)
		{
			return px >= x && px < x + width && py >= y && py < y + height;
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !(a == b);
		}
	}
}
