// Stand-in for Unity's Random (Unity 4), written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>Seedable random numbers; the seed goes back to 0 on each Engine.Reset, so runs repeat.</summary>
	public static class Random
	{
		static System.Random sRandom = new System.Random(0);
		static int sSeed;

		static Random()
		{
			Engine.Resetting += () => seed = 0;
		}

		public static int seed
		{
			get { return sSeed; }
			set { sSeed = value; sRandom = new System.Random(value); }
		}

		/// <summary>In [0, 1].</summary>
		public static float value => (float)sRandom.Next(0x1000001) / 0x1000000;

		/// <summary>min inclusive, max exclusive (min when max &lt;= min).</summary>
		public static int Range(int min, int max) => max <= min ? min : sRandom.Next(min, max);

		/// <summary>Both ends inclusive.</summary>
		public static float Range(float min, float max) => min + (max - min) * value;

		public static int RandomRange(int min, int max) => Range(min, max);
		public static float RandomRange(float min, float max) => Range(min, max);

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
				{
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
