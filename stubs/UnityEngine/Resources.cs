// Stand-in for the Unity engine's Resources, written from this game's calls; not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// No art ships: Load gives a blank placeholder of the asked type, named after the path.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject holder = new GameObject(name, true);
				return holder.AddComponent(systemTypeInstance);
			}
			Object asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
			asset.name = name;
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { mDone = true };
		}
	}
}
