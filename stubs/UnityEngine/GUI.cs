// Stand-in for Unity's immediate-mode GUI, GUIText and Handheld (Unity 4), written from this game's calls; not Unity's code.

namespace UnityEngine
{
	/// <summary>Immediate-mode drawing. Nothing is drawn here (no screen); the tint is kept until Engine.Reset.</summary>
	public static class GUI
	{
		public static Color color = Color.white;

		static GUI()
		{
			Engine.Resetting += () => color = Color.white;
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
		}
	}

	/// <summary>How DrawTexture fits an image into its rect.</summary>
	public enum ScaleMode
	{
		ScaleToFit = 2
	}

	/// <summary>A text element on screen.</summary>
	public class GUIText : Behaviour
	{
	}

	/// <summary>Handheld device features.</summary>
	public static class Handheld
	{
		/// <summary>No movie player here: returns at once, as if the movie had ended.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return true;
		}
	}

	/// <summary>How a movie can be controlled while it plays.</summary>
	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2,
		Hidden = 3
	}
}
