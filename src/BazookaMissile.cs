/*
 * Launches a missile and detects its first hit with per-frame raycasts. Blast stores the layer
 * mask, depth and facing, shows the missile and starts BlastCo. BlastCo sweeps a ray from the
 * missile's previous position to its current one for at most one second. A hit makes an explosion,
 * damages colliders within two units and hides the missile.
 */
using UnityEngine;
using System.Collections;

public class BazookaMissile : Entity 
{
	public GameObject Missile;
	public ParticleSystem Smoke;
	
	public float SmokeAndJetDelay;
	
	public GameObject Jet;
	
	private int mLayer;
	private float mZPos;
	private float mDir;
	
	private Player mPlayer;
	private Transform mPlayerTransform;
	
	protected override void Awake()
	{
		base.Awake();
		
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mPlayerTransform = mPlayer.transform;
	}
	
	public void Blast(int layer, int damage, float zPos, float dir)
	{
		mLayer = layer;
		mZPos = zPos;
		mDir = dir;
		Missile.SetActive(true);
		Smoke.transform.parent = Missile.transform;
		StartJob(BlastCo(damage), true, true, false);
	}
	
	private IEnumerator BlastCo(int damage)
	{
		Missile.animation.Play("Missile shoot");
		
		if (SmokeAndJetDelay > 0.0f)
		{
			yield return new WaitForSeconds(SmokeAndJetDelay);
		}
		
		Jet.SetActive(true);
		
		Smoke.Play();
		
		Transform missileTrans = Missile.transform;
		
		Vector3 missileInitPos = missileTrans.position;
		
		// The sign of the player's x scale picks the side, so a scale of -1 puts the start 0.4
		// units to the player's left.
		missileInitPos.x = mPlayerTransform.position.x + mPlayerTransform.localScale.x * 0.4f;
		missileInitPos.z = mZPos;
		
		float lastTime = Time.time;
		bool hitSomething = false;
		while (Time.time - lastTime < 1.0f)
		{
			Vector3 missileRayCastPos = missileTrans.position;
			missileRayCastPos.z = mZPos;
			
			Vector3 delta = missileRayCastPos - missileInitPos;
			
			// Before the missile has moved, mDir/100 gives the ray a nonzero direction.
			if (delta.x == 0)
			{
				delta.x = mDir / 100.0f;
			}
			
			RaycastHit hitInfo;
			
			// Example: a start x of 1 with the missile at 1.5 gives a ray length of 0.92, and the
			// start then advances to 1.5.
			hitSomething = Physics.Raycast(missileInitPos, delta, out hitInfo, Mathf.Abs(delta.x) + 0.42f, mLayer);
			
			missileInitPos += delta;
			
			if (hitSomething)
			{
				GameParticleController.Instance.Explosion(hitInfo.point);
				AudioController.Play("Explosion");
				
				Collider[] cols = Physics.OverlapSphere(hitInfo.point, 2.0f, mLayer);
				
				foreach (Collider col in cols)
				{
					col.SendMessageUpwards("MissileCollision", new WeaponDamageInfo(hitInfo.point, damage, WeaponName.Bazooka),
						SendMessageOptions.DontRequireReceiver);
				}
				
				Smoke.transform.parent = transform;
				
				Missile.SetActive(false);
				break;
			}
			
			yield return null;
		}
		
		Smoke.Stop();
		
		Jet.SetActive(false);
	}
}
