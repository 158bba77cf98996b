// Stand-in for Unity's Bounds (Unity 4), written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>An axis-aligned box: centre and size.</summary>
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents => size * 0.5f;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Intersects(Bounds o) => min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;

		/// <summary>Grows the box to hold the point.</summary>
		public void Encapsulate(Vector3 p)
		{
			Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
			center = (lo + hi) * 0.5f;
			size = hi - lo;
		}
	}
}
