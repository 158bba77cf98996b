// Stand-in for the Unity engine's Time, written from this game's calls; not Unity's code.
namespace UnityEngine
{
	/// <summary>
	/// Fixed-step time: every frame advances by Engine.FrameStep seconds times timeScale.
	/// </summary>
	public static class Time
	{
		internal static double sTime;
		internal static double sRealTime;
		internal static int sFrameCount;

		public static float timeScale = 1f;

		public static float time
		{
			get { return (float)sTime; }
		}

		public static float deltaTime
		{
			get { return Engine.FrameStep * timeScale; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)sRealTime; }
		}
	}
}
