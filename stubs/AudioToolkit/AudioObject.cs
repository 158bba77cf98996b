// Stand-in for the AudioToolkit's AudioObject, written from this game's calls; not the toolkit's code.
using UnityEngine;

/// <summary>
/// A sound being played: its AudioSource sounds the picked sub-item's clip after the delay,
/// with its volume kept up to date each frame. When it ends or is stopped it goes
/// back to the pool.
/// </summary>
public class AudioObject : MonoBehaviour
{
	/// <summary>The sub-item sounding (its PitchShift, in semitones, is kept: the engine's AudioSource has no pitch).</summary>
	public AudioSubItem subItem;
	/// <summary>This sound's own volume, before the sub-item, item, category and global ones.</summary>
	public float volume;
	internal AudioItem mItem;
	AudioCategory mCategory;
	float mDelay, mFade, mFadeTime;
	bool mPaused;

	internal void Begin(AudioCategory category, AudioItem item, AudioSubItem sub, float volume, float delay)
	{
		mCategory = category;
		mItem = item;
		subItem = sub;
		this.volume = volume;
		mDelay = delay;
		mFade = mFadeTime = 0f;
		Pause(false);
		audio.clip = sub.Clip;
		audio.loop = item.Loop;
		Apply();
		if (delay <= 0f)
		{
			audio.Play();
		}
	}

	void Apply()
	{
		float fade = mFadeTime > 0f ? mFade / mFadeTime : 1f;
		audio.volume = volume * subItem.Volume * mItem.Volume * mCategory.Volume * AudioController.GetGlobalVolume() * fade;
	}

	/// <summary>Stops now, or fades out over fadeOut seconds and then stops.</summary>
	public void Stop(float fadeOut = 0f)
	{
		if (fadeOut > 0f)
		{
			mFade = mFadeTime = fadeOut;
			return;
		}
		audio.Stop();
		ObjectPoolController.Destroy(gameObject);
	}

	/// <summary>A paused sound's source is disabled, so its time holds.</summary>
	internal void Pause(bool pause)
	{
		mPaused = pause;
		audio.enabled = !pause;
	}

	internal override void EngineFrame()
	{
		if (mPaused)
		{
			return;
		}
		if (mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			if (mDelay <= 0f)
			{
				audio.Play();
			}
			return;
		}
		if (mFadeTime > 0f && (mFade -= Time.deltaTime) <= 0f || !audio.isPlaying)
		{
			Stop();
			return;
		}
		Apply();
	}
}
