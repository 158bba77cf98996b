// Stand-in for the Unity engine's legacy Animation, AnimationState, AnimationClip and AnimationEvent, written from this game's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Plays named clips: each playing state's time advances by deltaTime * speed every frame,
	/// by its wrap mode, and the clip's events are sent to the GameObject as their time is
	/// crossed. The clips carry no curves (no art ships), so nothing is posed. A clip named
	/// that the object does not hold is made on first use (the default clip if it has that
	/// name, else blank and 1 second long).
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly List<AnimationState> mStates = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = mStates.Find(x => x.name == name);
				if (s == null)
				{
					AddClip(clip != null && clip.name == name ? clip : new AnimationClip { name = name }, name);
					s = mStates[mStates.Count - 1];
				}
				return s;
			}
		}

		public IEnumerator GetEnumerator() => mStates.GetEnumerator();

		public void AddClip(AnimationClip clip, string newName)
		{
			mStates.RemoveAll(s => s.name == newName);
			mStates.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}

		public bool Play() => clip != null && Play(clip.name);

		/// <summary>Starts the state from its current time (a stopped state is at 0) and stops the others of its layer, or all.</summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in mStates)
			{
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
				{
					Stop(s);
				}
			}
			state.enabled = true;
			return true;
		}

		public bool IsPlaying(string name) => mStates.Exists(s => s.name == name && s.enabled);

		public void Stop() => mStates.ForEach(Stop);

		public void Stop(string name) => Stop(this[name]);

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.time = 0f;
		}

		public void Rewind() => mStates.ForEach(s => s.time = 0f);

		public void Rewind(string name) => this[name].time = 0f;

		/// <summary>Would pose the object at the states' times; the clips have no curves to apply.</summary>
		public void Sample()
		{
		}

		void Start()
		{
			if (playAutomatically && clip != null)
			{
				Play();
			}
		}

		internal override void EngineFrame()
		{
			foreach (AnimationState s in mStates.ToArray())
			{
				if (!s.enabled)
				{
					continue;
				}
				float from = s.time, len = s.length;
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				bool loops = mode == WrapMode.Loop;
				bool ends = mode == WrapMode.Default && (s.time >= len || s.time <= 0f && s.speed < 0f);
				if (ends)
				{
					s.time = s.speed < 0f ? 0f : len;
				}
				if (s.clip != null && len > 0f)
				{
					float lo = Math.Min(from, s.time), hi = Math.Max(from, s.time);
					foreach (AnimationEvent e in s.clip.events)
					{
						for (int k = loops ? (int)Math.Floor(lo / len) : 0; k <= (loops ? (int)Math.Floor(hi / len) : 0); k++)
						{
							float t = e.time + k * len;
							if (t >= lo && (t < hi || ends && t == hi))
							{
								gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
							}
						}
					}
				}
				if (ends)
				{
					Stop(s);
				}
			}
		}
	}

	/// <summary>
	/// A clip's playback in an Animation. time is not wrapped: a looping state's
	/// normalizedTime counts the cycles played.
	/// </summary>
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f;
		public int layer;
		public WrapMode wrapMode;

		/// <summary>Whether it is playing.</summary>
		public bool enabled;

		public float length => clip != null ? clip.length : 0f;

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	/// <summary>A blank clip (no curves) with a length and events.</summary>
	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

		public AnimationEvent[] events => mEvents.ToArray();

		public void AddEvent(AnimationEvent evt)
		{
			mEvents.Add(evt);
		}
	}

	/// <summary>A message sent to the animated GameObject when the clip's time reaches time.</summary>
	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	/// <summary>What a state does at its clip's end: Default stops, Loop starts again, ClampForever plays on past it.</summary>
	public enum WrapMode
	{
		Default = 0,
		Loop = 2,
		ClampForever = 8
	}

	/// <summary>Which other states Play stops.</summary>
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}
}
