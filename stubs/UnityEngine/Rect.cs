// Stand-in for Unity's Rect (Unity 4), written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>A rectangle: corner (x, y), width and height.</summary>
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public static bool operator ==(Rect p, Rect q) => p.Equals(q);
		public static bool operator !=(Rect p, Rect q) => !p.Equals(q);
		public override bool Equals(object o) => o is Rect q && x == q.x && y == q.y && width == q.width && height == q.height;
		public override int GetHashCode() => HashCode.Combine(x, y, width, height);
		public override string ToString() => string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}
}
