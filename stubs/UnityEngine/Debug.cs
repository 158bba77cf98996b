// Stand-in for the Unity engine's Debug, written from this game's calls; not Unity's code.
namespace UnityEngine
{
	/// <summary>Logging through Engine.Log.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message, Object context = null)
		{
			Engine.Log("Warning: " + message);
		}

		public static void LogError(object message, Object context = null)
		{
			Engine.Log("Error: " + message);
		}
	}
}
