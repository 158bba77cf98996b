// Stand-in for the AudioToolkit's AudioController (ClockStone Audio Toolkit), written from this game's calls; not the toolkit's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The scene's one instance of T; made on a new GameObject when the scene has none.</summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance
	{
		get
		{
			T found = (T)Object.FindObjectOfType(typeof(T));
			return found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>();
		}
	}
}

/// <summary>
/// Plays audio items by name. Items sit in categories (set on the scene's controller, or added
/// with AddToCategory); each play picks a sub-item and sounds it on a pooled AudioObject at
/// volume x sub-item x item x category x global volume.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
	/// <summary>Pooled instances of it carry the sounds; made in Awake if the scene sets none.</summary>
	public GameObject AudioObjectPrefab;
	public List<AudioCategory> AudioCategories = new List<AudioCategory>();
	float mGlobalVolume = 1f;

	void Awake()
	{
		if (AudioObjectPrefab == null)
		{
			AudioObjectPrefab = new GameObject("AudioObject", typeof(AudioSource), typeof(AudioObject), typeof(PoolableObject));
			AudioObjectPrefab.SetActive(false);
			AudioObjectPrefab.transform.parent = transform;
		}
	}

	static List<AudioObject> Playing()
	{
		return new List<AudioObject>(Engine.AllObjects<AudioObject>());
	}

	public static AudioObject Play(string audioID)
	{
		return Play(audioID, 1f, 0f);
	}

	/// <summary>Plays the item after delay seconds; null (with a warning) for an unknown name, and
	/// null when the item was played less than its MinTimeBetweenPlayCalls ago.</summary>
	public static AudioObject Play(string audioID, float volume, float delay)
	{
		AudioController ac = Instance;
		foreach (AudioCategory cat in ac.AudioCategories)
		{
			AudioItem item = cat.AudioItems.Find(i => i.Name == audioID);
			if (item == null)
			{
				continue;
			}
			if (Time.time - item.mLastPlayTime < item.MinTimeBetweenPlayCalls)
			{
				return null;
			}
			item.mLastPlayTime = Time.time;
			AudioObject ao = ObjectPoolController.Instantiate(ac.AudioObjectPrefab, ac.transform.position, Quaternion.identity).GetComponent<AudioObject>();
			ao.Begin(cat, item, item.subItems[Random.Range(0, item.subItems.Length)], volume, delay);
			return ao;
		}
		Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
		return null;
	}

	public static void Stop(string audioID)
	{
		Stop(audioID, 0f);
	}

	/// <summary>Stops every playing instance of the item, fading out over fadeOut seconds.</summary>
	public static void Stop(string audioID, float fadeOut)
	{
		Playing().FindAll(ao => ao.mItem.Name == audioID).ForEach(ao => ao.Stop(fadeOut));
	}

	public static void StopAll()
	{
		Playing().ForEach(ao => ao.Stop());
	}

	public static void PauseAll()
	{
		Playing().ForEach(ao => ao.Pause(true));
	}

	public static void UnpauseAll()
	{
		Playing().ForEach(ao => ao.Pause(false));
	}

	public static void SetGlobalVolume(float volume)
	{
		Instance.mGlobalVolume = volume;
	}

	public static float GetGlobalVolume()
	{
		return Instance.mGlobalVolume;
	}

	/// <summary>The category of that name, or null.</summary>
	public static AudioCategory GetCategory(string name)
	{
		return Instance.AudioCategories.Find(c => c.Name == name);
	}

	public static void AddToCategory(AudioCategory category, AudioItem item)
	{
		category.AudioItems.Add(item);
	}

	/// <summary>Removes the item of that name from its category.</summary>
	public static void RemoveAudioItem(string audioID)
	{
		Instance.AudioCategories.ForEach(c => c.AudioItems.RemoveAll(i => i.Name == audioID));
	}

	public static AudioObject[] GetPlayingAudioObjects()
	{
		return Playing().ToArray();
	}

	/// <summary>The music started as music (the toolkit's PlayMusic, which this game never
	/// calls: it plays its music as a plain item), so none.</summary>
	public static AudioObject GetCurrentMusic()
	{
		return null;
	}
}

/// <summary>A named group of items with a volume of its own.</summary>
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public List<AudioItem> AudioItems = new List<AudioItem>();
}

/// <summary>A sound by name: its sub-items (one is picked per play), loop, volume and the
/// shortest time between two plays.</summary>
public class AudioItem
{
	public string Name;
	public bool Loop;
	public float MinTimeBetweenPlayCalls;
	public float Volume = 1f;
	public AudioPickSubItemMode SubItemPickMode = AudioPickSubItemMode.Random;
	public AudioSubItem[] subItems;
	internal float mLastPlayTime = float.NegativeInfinity;
}

/// <summary>One clip of an item, with its volume and a pitch shift in semitones.</summary>
public class AudioSubItem
{
	public AudioClip Clip;
	public float Volume = 1f;
	public float PitchShift;
}

/// <summary>How an item picks the sub-item to play.</summary>
public enum AudioPickSubItemMode
{
	Random
}
