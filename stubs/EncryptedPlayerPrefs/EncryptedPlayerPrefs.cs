// Stand-in for the encrypted preferences script (EncryptedPlayerPrefs, EncryptedPlayerPrefsCloud), written from this game's calls; not the script's code.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Checked preferences kept locally in PlayerPrefs. The game sets <see cref="keys"/> first.
/// </summary>
public static class EncryptedPlayerPrefs
{
	public static string[] keys;
	static readonly CheckedPrefs mPrefs = new CheckedPrefs(() => keys, PlayerPrefs.HasKey, k => PlayerPrefs.GetString(k), PlayerPrefs.SetString);

	public static bool HasKey(string key)
	{
		return mPrefs.Has(key);
	}

	public static void SetInt(string key, int value)
	{
		mPrefs.Set(key, value);
	}

	public static int GetInt(string key)
	{
		return mPrefs.Get(key, 0);
	}

	public static void SetFloat(string key, float value)
	{
		mPrefs.Set(key, value);
	}

	public static float GetFloat(string key)
	{
		return mPrefs.Get(key, 0f);
	}

	public static void SetString(string key, string value)
	{
		mPrefs.Set(key, value);
	}

	public static string GetString(string key)
	{
		return mPrefs.Get(key, "");
	}
}

/// <summary>
/// Checked preferences kept in the cloud store (JCloudData). The game sets <see cref="keys"/> first.
/// </summary>
public static class EncryptedPlayerPrefsCloud
{
	public static string[] keys;
	static readonly CheckedPrefs mPrefs = new CheckedPrefs(() => keys, JCloudData.HasKey, JCloudData.GetString, JCloudData.SetString);

	public static bool HasKey(string key)
	{
		return mPrefs.Has(key);
	}

	public static void SetInt(string key, int value)
	{
		mPrefs.Set(key, value);
	}

	public static int GetInt(string key)
	{
		return mPrefs.Get(key, 0);
	}

	public static void SetFloat(string key, float value)
	{
		mPrefs.Set(key, value);
	}

	public static float GetFloat(string key)
	{
		return mPrefs.Get(key, 0f);
	}

	public static void SetString(string key, string value)
	{
		mPrefs.Set(key, value);
	}

	public static string GetString(string key)
	{
		return mPrefs.Get(key, "");
	}
}

/// <summary>
/// Stores each value as text with a check beside it, under "~" + key: an MD5 of the key, the
/// value and the keys. A value whose check is missing or does not match reads as the default.
/// </summary>
sealed class CheckedPrefs
{
	readonly Func<string[]> mKeys;
	readonly Func<string, bool> mHas;
	readonly Func<string, string> mGet;
	readonly Action<string, string> mSet;

	public CheckedPrefs(Func<string[]> keys, Func<string, bool> has, Func<string, string> get, Action<string, string> set)
	{
		mKeys = keys;
		mHas = has;
		mGet = get;
		mSet = set;
	}

	string Check(string key, string value)
	{
		string all = key + "\n" + value + "\n" + string.Join("\n", mKeys() ?? new string[0]);
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(all)));
	}

	public bool Has(string key)
	{
		return mHas(key);
	}

	public void Set(string key, IConvertible value)
	{
		string text = value == null ? "" : value.ToString(CultureInfo.InvariantCulture);
		mSet(key, text);
		mSet("~" + key, Check(key, text));
	}

	/// <summary>The saved value, or defaultValue if it is missing or fails its check.</summary>
	public T Get<T>(string key, T defaultValue) where T : IConvertible
	{
		if (!mHas(key) || !mHas("~" + key))
		{
			return defaultValue;
		}
		string text = mGet(key);
		return mGet("~" + key) == Check(key, text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
	}
}
