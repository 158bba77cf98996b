/*
 * Builds audio items at Awake from the serialized sound sets, loading each clip from Resources.
 * Each enable starts or stops the music and sets four category volumes to 1 or 0 from DataManager
 * settings. Because Awake forces ForceLR, SwitchSounds always loads the LRAudioFilename clips.
 * FadeSoundCo lowers the global volume over time. UnloadEverything releases playing audio, clips,
 * items and pooled audio objects. Instance finds the scene's SoundSwitch lazily and caches it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Holds one clip path per quality level; AddSound loads one of the two with Resources.Load.
/// </summary>
[System.Serializable]
public class AudioFilename {
    public string HRAudioFilename;
    public string LRAudioFilename;
}

/// <summary>
/// Settings copied into one AudioItem. AudioCat names the category the item joins, and each
/// AudioFilenames entry becomes one sub-item.
/// </summary>
[System.Serializable]
public class SoundSet {
    public string AudioCat;
    public string AudioName;
    public bool Loop;
    public float MinTimeBetweenPlay;
    public AudioFilename[] AudioFilenames;
    public float Volume = 1f;
    public AudioPickSubItemMode Mode = AudioPickSubItemMode.Random;
}

public class SoundSwitch : MonoBehaviour {
    private static SoundSwitch mInstance = null;

    /// <summary>
    /// Searches the scene only while no instance is cached. If none is found, it prints a message
    /// and returns null.
    /// </summary>
    public static SoundSwitch Instance {
        get {
            if (mInstance == null) {
                mInstance = FindObjectOfType(typeof(SoundSwitch)) as SoundSwitch;
                if (mInstance == null) {
                    print("No Sound Switch found.");
                }
            }
            return mInstance;
        }
    }
    public SoundSet[] BackgroundMusic;
    public SoundSet[] Sounds;

    public string Music;
    
    public bool ForceHR = false;
    public bool ForceLR = false;
	
	public bool PlayMusicAtStart = true;
    
    private void OnEnable() {
        print("OnEnable awake");
        print("ForceLR=" + ForceLR);
        // Music plays only when it is on in the settings and PlayMusicAtStart is set; otherwise
        // the named music is stopped. Priority 0 on the returned source is Unity's highest.
        if (DataManager.Instance.MusicOn && PlayMusicAtStart) {
            print ("Music=" + Music);
            AudioObject ao = AudioController.Play(Music);
            print("ao=" + ao);
            ao.audio.priority = 0;
        } else {
            AudioController.Stop(Music);
        }
        // A category missing from AudioController is skipped rather than set.
        if (DataManager.Instance.SoundOn) {
            print ("Sound is on");
            AudioCategory cat = AudioController.GetCategory("GUI");
            if (cat != null) {
                cat.Volume = 1f;
            }
            cat = AudioController.GetCategory("Weapons");
            if (cat != null) {
                cat.Volume = 1f;
            }
            cat = AudioController.GetCategory("Player");
            if (cat != null) {
                cat.Volume = 1f;
            }
            cat = AudioController.GetCategory("Enemies");
            if (cat != null) {
                cat.Volume = 1f;
            }
        } else {
            print ("Sound is off");
            AudioCategory cat = AudioController.GetCategory("GUI");
            if (cat != null) {
                cat.Volume = 0f;
            }
            cat = AudioController.GetCategory("Weapons");
            if (cat != null) {
                cat.Volume = 0f;
            }
            cat = AudioController.GetCategory("Player");
            if (cat != null) {
                cat.Volume = 0f;
            }
            cat = AudioController.GetCategory("Enemies");
            if (cat != null) {
                cat.Volume = 0f;
            }
        }
    }
	
	void Awake() {
		print("Soundswitch awake");
        // This overrides the inspector value before SwitchSounds runs, so DetectSoundResolution
        // returns false and the low-resolution clips load.
        ForceLR = true;
        SwitchSounds();
	}

    private void AddSound(SoundSet soundSet, bool HighResolution) {
        AudioItem audioItem = new AudioItem();
        audioItem.Name = soundSet.AudioName;
        audioItem.Loop = soundSet.Loop;
        audioItem.MinTimeBetweenPlayCalls = soundSet.MinTimeBetweenPlay;
        audioItem.Volume = soundSet.Volume;
        audioItem.SubItemPickMode = soundSet.Mode;
        // Each filename gives one sub-item at volume 1, and the set's Volume applies to the item
        // as a whole.
        audioItem.subItems = new AudioSubItem[soundSet.AudioFilenames.Length];

        for (int i = 0; i < soundSet.AudioFilenames.Length; i++) {
            audioItem.subItems[i] = new AudioSubItem();
            if (HighResolution) {
                audioItem.subItems[i].Clip = (AudioClip)Resources.Load(soundSet.AudioFilenames[i].HRAudioFilename, typeof(AudioClip));
            } else {
                audioItem.subItems[i].Clip = (AudioClip)Resources.Load(soundSet.AudioFilenames[i].LRAudioFilename, typeof(AudioClip));
            }
            audioItem.subItems[i].Volume = 1f;
        }

        AudioController.AddToCategory(AudioController.GetCategory(soundSet.AudioCat), audioItem);
    }

    private bool DetectSoundResolution() {
        //Check if forcing
        if (ForceLR) {
            return false;
        }
        return true;
    }

    private void SwitchSounds() {
        bool HighResolution = DetectSoundResolution();

        // Background music sets are added before the other sounds, each into the category named by
        // its AudioCat.
        for (int i = 0; i < BackgroundMusic.Length; i++) {
            AddSound(BackgroundMusic[i], HighResolution);
        }

        for (int i = 0; i < Sounds.Length; i++) {
            AddSound(Sounds[i], HighResolution);
        }
    }
	
	/// <summary>
	/// Static, so a caller has to start it as a coroutine. Each frame removes deltaTime divided by
	/// timeToFade. From 1 with timeToFade 2, the volume reaches 0 after about two seconds of scaled
	/// time.
	/// </summary>
	public static IEnumerator FadeSoundCo(float timeToFade) {
		float lastTime = Time.realtimeSinceStartup;

        while (AudioController.GetGlobalVolume() > 0f) {
            AudioController.SetGlobalVolume(AudioController.GetGlobalVolume() - (1f / timeToFade) * Time.deltaTime);
            yield return null;
        }
	}
	
	/// <summary>
	/// Playing objects and the current music lose their clips before their AudioObject components
	/// are destroyed. Then, for each set, every item in the set's category has its clips unloaded
	/// and cleared before the set's own item is removed by name. A category shared by several sets
	/// is walked once per set.
	/// </summary>
	public void UnloadEverything() {
        AudioObject[] playingObjs = AudioController.GetPlayingAudioObjects();
        foreach (AudioObject ao in playingObjs) {
            ao.audio.clip = null;
            Destroy(ao);
        }
        AudioObject currentMusic = AudioController.GetCurrentMusic();
        if (currentMusic != null) {
            currentMusic.audio.clip = null;
            Destroy(currentMusic);
        }
        for (int i = 0; i < BackgroundMusic.Length; i++) {
            AudioCategory cat = AudioController.GetCategory(BackgroundMusic[i].AudioCat);
            foreach (AudioItem ai in cat.AudioItems) {
                foreach (AudioSubItem asi in ai.subItems) {
                    Resources.UnloadAsset(asi.Clip);
                    asi.Clip = null;
                }
            }
            AudioController.RemoveAudioItem(BackgroundMusic[i].AudioName);
        }
        
        for (int i = 0; i < Sounds.Length; i++) {
            AudioCategory cat = AudioController.GetCategory(Sounds[i].AudioCat);
            foreach (AudioItem ai in cat.AudioItems) {
                foreach (AudioSubItem asi in ai.subItems) {
                    Resources.UnloadAsset(asi.Clip);
                    asi.Clip = null;
                }
            }
            AudioController.RemoveAudioItem(Sounds[i].AudioName);
        }
        // Lastly, the PoolableObject component on each pooled copy of the AudioObject prefab is
        // destroyed.
        PoolableObject[] poas = ObjectPoolController.GetAllPoolableObjectsOfMyKind(SingletonMonoBehaviour<AudioController>.Instance.AudioObjectPrefab, true);
        foreach (PoolableObject poa in poas) {
            Destroy(poa);
        }
	}
}
