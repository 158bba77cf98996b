// Stand-in for the Unity engine's Application, written from this game's calls; not Unity's code.
namespace UnityEngine
{
	/// <summary>
	/// Level loading (handed to the host through Engine.SceneLoader), the platform and the data folder.
	/// </summary>
	public static class Application
	{
		/// <summary>This desktop unless a test sets another.</summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		internal static string sLoadedLevelName = "";

		/// <summary>GAME_DATA_DIR, else a folder under the user's home (set by Engine.Reset).</summary>
		public static string persistentDataPath
		{
			get { return Engine.DataPath; }
		}

		public static string loadedLevelName
		{
			get { return sLoadedLevelName; }
		}

		/// <summary>Ends the current scene at the end of the frame and puts in the named one.</summary>
		public static void LoadLevel(string name)
		{
			Engine.QueueLevel(name);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.QueueLevel(name);
		}
	}
}
