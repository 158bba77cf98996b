// Stand-in for the native device-parameters plugin (ParamsGetter), written from this game's calls; not the plugin's code.
using UnityEngine;

/// <summary>
/// Device values the native plugin reports, read from the engine stand-in's SystemInfo.
/// </summary>
public static class ParamsGetter
{
	/// <summary>The largest texture side the device supports, in pixels.</summary>
	public static int maxTextureSize
	{
		get { return SystemInfo.maxTextureSize; }
	}
}
