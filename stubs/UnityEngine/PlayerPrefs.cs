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
		static Dictionary<string, string> mValues;
		static bool mDirty;

		static PlayerPrefs()
		{
			Engine.Resetting += () => mValues = null;
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (mValues == null)
				{
					mValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return mValues;
			}
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			mDirty = true;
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
			mDirty = true;
		}

		public static void Save()
		{
			if (mValues != null)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonSerializer.Serialize(mValues));
			}
			mDirty = false;
		}

		internal static void SaveIfChanged()
		{
			if (mDirty)
			{
				Save();
			}
		}
	}
}
