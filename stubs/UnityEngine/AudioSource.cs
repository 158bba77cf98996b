// Stand-in for the Unity engine's AudioSource and AudioClip, written from this game's calls; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Plays its clip silently: time runs by deltaTime while playing, and a clip that
	/// does not loop stops when its length has passed. One-shots run alongside.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop;
		public int priority = 128;
		bool mPlaying;
		readonly List<float> mShots = new List<float>();

		/// <summary>Whether the clip or a one-shot is sounding.</summary>
		public bool isPlaying => mPlaying || mShots.Count > 0;

		public void Play()
		{
			time = 0f;
			mPlaying = clip != null;
		}

		public void Stop()
		{
			mPlaying = false;
			time = 0f;
			mShots.Clear();
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null)
			{
				mShots.Add(clip.length);
			}
		}

		internal override void EngineFrame()
		{
			float dt = Time.deltaTime;
			Engine.CountDown(mShots, dt);
			if (mPlaying && clip != null)
			{
				time += dt;
				if (time >= clip.length)
				{
					time = loop ? time % clip.length : 0f;
					mPlaying = loop;
				}
			}
			else
			{
				mPlaying = false;
			}
		}
	}

	/// <summary>A blank sound (no samples ship) with a length.</summary>
	public class AudioClip : Object
	{
		public float length = 1f;
	}
}
