// Stand-in for the Unity engine's PlayerPrefs, written from this game's calls; not Unity's code.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Preferences kept in playerprefs.json in the data folder; written at the end of a frame that
	/// changed them, and on Save.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;
		static bool sDirty;

		static PlayerPrefs()
		{
			Engine.Resetting += () => sValues = null;
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return sValues;
			}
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
			if (sValues != null)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(sValues));
			}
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
