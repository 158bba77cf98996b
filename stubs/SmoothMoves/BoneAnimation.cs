// Stand-in for SmoothMoves' BoneAnimation, UserTriggerEvent and TextureFunctionMonoBehaviour, written from this game's calls; not SmoothMoves' code.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	/// <summary>Receives the user triggers a BoneAnimation fires.</summary>
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	/// <summary>A user trigger: a frame (at 30 frames a second) of a named clip.</summary>
	public class UserTriggerEvent
	{
		public string animationName;
		public int frame;
	}

	/// <summary>Base of scripts that drive bone-animation textures.</summary>
	public class TextureFunctionMonoBehaviour : MonoBehaviour
	{
	}

	/// <summary>
	/// A bone-animated character. It is the object's Animation (so `animation` and this share
	/// clips and states; a clip is made on first use, 1 second long), fires the user triggers
	/// in <see cref="UserTriggers"/> as a playing clip's time crosses them, and keeps the mesh
	/// and bone colours. Its bones are the transforms below it.
	/// </summary>
	public class BoneAnimation : Animation
	{
		const float FramesPerSecond = 30f;
		/// <summary>The triggers the clips carry (the art data; none ships, so a scene or test adds them).</summary>
		public List<UserTriggerEvent> UserTriggers = new List<UserTriggerEvent>();
		public Transform[] mBoneTransforms = new Transform[0];
		public Transform mLocalTransform;
		public BoneAnimation ReferenceBoneAnimation;
		/// <summary>The colour of the whole mesh, and the bone colours shown over it.</summary>
		internal Color mMeshColor = Color.white;
		internal Dictionary<string, Color> mBoneColors = new Dictionary<string, Color>();
		Dictionary<string, Color> mPendingBoneColors = new Dictionary<string, Color>();
		UserTriggerDelegate mTriggerDelegates;

		/// <summary>True once the bones are built (in Awake).</summary>
		public bool HasInitialized { get; private set; }

		void Awake()
		{
			List<Transform> bones = new List<Transform>(GetComponentsInChildren<Transform>(true));
			bones.Remove(transform);
			mBoneTransforms = bones.ToArray();
			HasInitialized = true;
		}

		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate)
		{
			mTriggerDelegates += triggerDelegate;
		}

		public void StopAll()
		{
			Stop();
		}

		/// <summary>The clip's index among this animation's clips, or -1.</summary>
		public int GetAnimationClipIndex(string clipName)
		{
			int i = 0;
			foreach (AnimationState s in this)
			{
				if (s.name == clipName)
				{
					return i;
				}
				i++;
			}
			return -1;
		}

		public bool IsPlaying(int clipIndex)
		{
			int i = 0;
			foreach (AnimationState s in this)
			{
				if (i++ == clipIndex)
				{
					return s.enabled;
				}
			}
			return false;
		}

		/// <summary>Makes clips added to `animation` known by name and index; lookups here read
		/// the clips live, so there is nothing left to do.</summary>
		public void RebuildAnimationDictionary()
		{
		}

		/// <summary>Colours the whole mesh; every bone shows this colour until set again.</summary>
		public void SetWholeMeshColor(Color color)
		{
			mMeshColor = color;
			mBoneColors.Clear();
		}

		/// <summary>Sets a bone's colour, shown from the next UpdateBoneColors.</summary>
		public void SetBoneColor(string boneName, Color color)
		{
			mPendingBoneColors[boneName] = color;
		}

		public void UpdateBoneColors()
		{
			foreach (KeyValuePair<string, Color> p in mPendingBoneColors)
			{
				mBoneColors[p.Key] = p.Value;
			}
			mPendingBoneColors.Clear();
		}

		/// <summary>Advances the clips, then fires each trigger whose time (repeating for a
		/// looping clip) the clip's time passed this frame.</summary>
		internal override void EngineFrame()
		{
			List<AnimationState> playing = new List<AnimationState>();
			List<float> from = new List<float>();
			foreach (AnimationState s in this)
			{
				if (s.enabled)
				{
					playing.Add(s);
					from.Add(s.time);
				}
			}
			base.EngineFrame();
			for (int i = 0; i < playing.Count; i++)
			{
				AnimationState s = playing[i];
				float len = s.length, to = s.enabled ? s.time : len;
				foreach (UserTriggerEvent t in UserTriggers.ToArray())
				{
					float at = t.frame / FramesPerSecond;
					if (t.animationName != s.name || len <= 0f || at >= len)
					{
						continue;
					}
					for (float x = at + len * Mathf.Floor(from[i] / len); x < to; x += len)
					{
						if (x >= from[i] && mTriggerDelegates != null)
						{
							mTriggerDelegates(t);
						}
					}
				}
			}
		}
	}
}
