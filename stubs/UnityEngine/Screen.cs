// Stand-in for Unity's Screen and Resolution (Unity 4), written from this game's calls; not Unity's code.

namespace UnityEngine
{
	/// <summary>The screen. A desktop window by default (again on each Engine.Reset); the host or a test may set any value.</summary>
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 96f;

		static Screen()
		{
			Engine.Resetting += () =>
			{
				width = 1024;
				height = 768;
				dpi = 96f;
			};
		}

		/// <summary>The display mode: the screen's size at 60 Hz.</summary>
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
	}

	/// <summary>A display mode.</summary>
	public struct Resolution
	{
		public int width, height, refreshRate;
	}
}
