/*
 * On click, plays the named animation forward on each ButtonsToFlyAway object one after another,
 * then plays it backward on ButtonsToFlyIn, spaced by DelayBetweenEachButton. Colliders on the
 * outgoing buttons are disabled at once, and those on the incoming buttons are disabled while they
 * animate and re-enabled at the end, so they cannot be clicked mid-transition.
 */
using UnityEngine;
using System.Collections;

public class SubmenuTransition : MonoBehaviour
{
	
	public string AnimationName = "Button Fly Away";
	
	public float InitialDelay;
	
	public float DelayBetweenEachButton;
	
	
	public GameObject[] ButtonsToFlyAway;
	
	public GameObject[] ButtonsToFlyIn;
	
	public bool Active = true;
	
	void OnEnable ()
	{
		
	}
	
	void OnClick ()
	{
		if(Active)
		{
			SetSubObjectsState(ButtonsToFlyAway,false);
			StartCoroutine(FlyAwayCo());
		}
	}
	
	IEnumerator FlyAwayCo ()
	{
		foreach(GameObject g in ButtonsToFlyAway)
		{
			g.animation.enabled = true;
			g.animation.Stop();
			g.animation[AnimationName].speed = 1.0f;
			g.animation.Rewind(AnimationName);
			g.animation.Play(AnimationName);
			yield return new WaitForSeconds(DelayBetweenEachButton);
		}
		
		yield return new WaitForSeconds(0.1f);
		SetSubObjectsState(ButtonsToFlyIn,false);
		
		foreach(GameObject g in ButtonsToFlyIn)
		{
			g.animation.enabled = true;
			g.animation.Stop();
			// Playing from the clip's end at speed -1 runs the fly-away animation in reverse,
			// making it a fly-in.
			g.animation[AnimationName].speed = -1.0f;
			g.animation[AnimationName].time = g.animation[AnimationName].length;
			g.animation.Play(AnimationName);
			yield return new WaitForSeconds(DelayBetweenEachButton);
		}
		
		SetSubObjectsState(ButtonsToFlyIn,true);
		
	}
	
	public void SetSubObjectsState(GameObject[] gameObjects, bool state)
	{
		foreach(GameObject g in gameObjects)
		{
			Collider col = (Collider)g.GetComponentInChildren(typeof(Collider));
			if(col != null)
			{
				col.enabled = state;
			}
		}
	}
}
