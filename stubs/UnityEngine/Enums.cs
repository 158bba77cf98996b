// Stand-in for Unity's enums that this game names (Unity 4), written from this game's calls; not Unity's code.

namespace UnityEngine
{
	/// <summary>Where the game runs; the values are Unity's.</summary>
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
