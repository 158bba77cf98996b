/*
 * Variant of the alpha loop in which each frame has a one-in-two chance, from Random.Range(0, 4) <
 * 2, of ending the current fade early, which gives an irregular flicker. Both pauses wait
 * DelayAtDown.
 */
using UnityEngine;
using System.Collections;

public class SpriteAlphaStutter : SpriteAlphaAnimation {
	protected override IEnumerator Animate() {	
		while(true) {
			Color c = Sprite.color;
			while(c.a > 0) {
				c.a -= AlphaDownRate * Time.deltaTime;
				if(c.a < 0) c.a = 0;
				if(Random.Range(0, 4) < 2) break;
				Sprite.color = c;
				yield return Nil;
			}
			yield return new WaitForSeconds(DelayAtDown);
			while(c.a < 1) {
				c.a += AlphaUpRate * Time.deltaTime;
				if(c.a > 1) c.a = 1;
				if(Random.Range(0, 4) < 2) break;
				Sprite.color = c;
				yield return Nil;
			}
			yield return new WaitForSeconds(DelayAtDown);
		}
	}
}
