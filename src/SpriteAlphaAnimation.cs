/*
 * Loops a sprite's alpha down to 0 and back up to 1, pausing at each end. The loop runs as a job
 * that starts on enable and stops on disable or through StopAnimate, which also restores full
 * opacity.
 */
using UnityEngine;
using System.Collections;

public class SpriteAlphaAnimation : Entity {
	public tk2dSprite Sprite;
	public float AlphaUpRate;
	public float AlphaDownRate;
	public float DelayAtDown;
	public float DelayAtUp;
	
	long mAnimateJobId;
	void OnEnable() {
		if(Sprite.renderer.isVisible) {
        	// Stopping the previous job first keeps a re-enable from leaving two loops writing the
        	// alpha.
        	StopJob(mAnimateJobId);
        	mAnimateJobId = StartJob(Animate(), true, true, true);
		}
	}
	void OnDisable() {
		if(!Sprite.renderer.isVisible) {
			StopJob(mAnimateJobId);
		}
	}
	protected virtual IEnumerator Animate() {	
		while(true) {
			Color c = Sprite.color;
			while(c.a > 0) {
				// With AlphaDownRate 2, a full fade from alpha 1 takes about half a second.
				c.a -= AlphaDownRate * Time.deltaTime;
				if(c.a < 0) c.a = 0;
				Sprite.color = c;
				yield return Nil;
			}
			yield return new WaitForSeconds(DelayAtDown);
			while(c.a < 1) {
				c.a += AlphaUpRate * Time.deltaTime;
				if(c.a > 1) c.a = 1;
				Sprite.color = c;
				yield return Nil;
			}
			yield return new WaitForSeconds(DelayAtUp);
		}
	}
	public void StopAnimate() {
		StopJob(mAnimateJobId);
		Sprite.color = new Color(Sprite.color.r, Sprite.color.g, Sprite.color.b, 1);
	}
}
