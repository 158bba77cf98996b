// Stand-in for the iCloud key-value plugin (JCloud's JCloudData), written from this game's calls; not the plugin's code.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The cloud key-value store: values are held in memory and written to jcloud.json in the data
/// folder on Save (and on DeleteAll).
/// </summary>
public static class JCloudData
{
	static Dictionary<string, string> mValues;

	static JCloudData()
	{
		Engine.Resetting += () => mValues = null;
	}

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "jcloud.json"); }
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
	}

	/// <summary>The stored value, or null when the key is absent.</summary>
	public static string GetString(string key)
	{
		string v;
		return Values.TryGetValue(key, out v) ? v : null;
	}

	public static bool HasKey(string key)
	{
		return Values.ContainsKey(key);
	}

	/// <summary>Empties the store, in memory and in its file.</summary>
	public static void DeleteAll()
	{
		Values.Clear();
		Save();
	}

	/// <summary>Commits the values to the store's file.</summary>
	public static void Save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}
}

/// <summary>Why the cloud data changed elsewhere (named by JCloudDataExternalChange).</summary>
public enum JCloudDataChangeReason
{
}

/// <summary>The type of a changed cloud value (named by JCloudKeyValueChange).</summary>
public enum JCloudDataValueType
{
}
