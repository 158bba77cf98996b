/*
 * Fades a thrown object out after a delay, resets its animations and returns it to the object
 * pool. Initialize stops any earlier fade job, so calling it again restarts the timer.
 */
using UnityEngine;
using System.Collections;

public class ThrowObjectDestroyer : Actor
{
	private long mDestroyJobId = 0L;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public void Initialize(float destroyTime)
	{
		ActorBA.SetWholeMeshColor( Color.white );
		StopJob(mDestroyJobId);
		mDestroyJobId = StartJob(DestroyCo(destroyTime),true,true,true);
	}
	
	IEnumerator DestroyCo(float time) {
		yield return new WaitForSeconds(time);
		float alpha = 1f;
		Color c = Color.white;
		// Alpha falls by deltaTime each frame, so the fade takes about one second.
		while (alpha > 0) {
			alpha -= Time.deltaTime;
			c.a = alpha;
			ActorBA.SetWholeMeshColor(c);
			yield return null;
		}
		ActorBA.Stop();
		ActorBA.Rewind("impact");
		ActorBA.Rewind("throw");
		ActorBA.Play("reset");
		ObjectPoolController.Destroy(gameObject);
	}
}
