// Stand-in for 2D Toolkit's tk2dSprite and tk2dAnimatedSprite, written from this game's calls; not 2D Toolkit's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite: its tint colour and which sprite of its collection it shows. No art ships, so the
/// collection is built by name as names are asked for; id 0 is the sprite it starts with.
/// </summary>
public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public int spriteId;
	List<string> mNames = new List<string>();

	/// <summary>The id of the named sprite in this sprite's collection (from 1).</summary>
	public int GetSpriteIdByName(string name)
	{
		if (!mNames.Contains(name))
		{
			mNames.Add(name);
		}
		return mNames.IndexOf(name) + 1;
	}
}

/// <summary>
/// A sprite that plays a clip. No art ships and nothing reads the frame shown, so playing makes
/// the clip current and no more.
/// </summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	/// <summary>The clip Play starts.</summary>
	public tk2dSpriteAnimationClip DefaultClip = new tk2dSpriteAnimationClip();
	tk2dSpriteAnimationClip mClip;

	/// <summary>The clip playing or last played.</summary>
	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return mClip; }
	}

	public void Play()
	{
		mClip = DefaultClip;
	}
}

/// <summary>A sprite clip: the sprite id of each frame and the frames per second.</summary>
public class tk2dSpriteAnimationClip
{
	public int[] frames = new int[0];
	public float fps = 30f;
}
