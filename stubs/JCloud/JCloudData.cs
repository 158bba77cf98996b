// Stand-in for the iCloud key-value plugin (JCloud's JCloudData), written from this game's calls; not the plugin's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cloud key-value store: values are held in memory and written to jcloud.json in the data
/// folder on Save (and on DeleteAll).
/// </summary>
public static class JCloudData
{
	static readonly FileStore mStore = new FileStore("jcloud.json");

	static Dictionary<string, string> Values
	{
		get { return mStore.Values; }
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
		mStore.Save();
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
