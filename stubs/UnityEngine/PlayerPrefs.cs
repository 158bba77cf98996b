// Stand-in for the Unity engine's PlayerPrefs, written from this game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Preferences kept in playerprefs.json in the data folder; written at the end of a frame that
	/// changed them, and on Save.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly FileStore sStore = new FileStore("playerprefs.json");
		static bool sDirty;

		static Dictionary<string, string> Values
		{
			get { return sStore.Values; }
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			sDirty = true;
		}

		/// <summary>The saved string, or "" when there is none.</summary>
		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : "";
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
			sDirty = true;
		}

		public static void Save()
		{
			sStore.Save();
			sDirty = false;
		}

		internal static void SaveIfChanged()
		{
			if (sDirty)
			{
				Save();
			}
		}
	}
}
