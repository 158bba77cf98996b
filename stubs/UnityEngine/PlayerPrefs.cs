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
		static Dictionary<string, JsonElement> mValues;
		static bool mDirty;

		static PlayerPrefs()
		{
			Engine.Resetting += () => mValues = null;
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (mValues == null)
				{
					mValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return mValues;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			mDirty = true;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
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
