/*
 * Draws a plasma beam each frame and damages whatever its ray meets. Shoot resets the beam and the
 * particle sizes and starts WaitAndShrink. After Duration seconds WaitAndShrink sets the stopping
 * flag and shrinks the width and particle sizes; while that flag is set, LateUpdate no longer
 * moves the line. A pooled hit effect follows the contact point and goes back to the pool when the
 * beam clears or this object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class PlasmaGunTrail : MonoBehaviour 
{
	public GameObject HitPropEffect;
	
	public UnityEngine.LineRenderer line;
	private float mCurrentLineWidth;
	
	public float Duration;
	
	public float LineWidth = 2.5f;
	
	public Vector3 OffsetVector = new Vector3(10, 0, 0);
	
	public int Layer;
	
	public ParticleEmitter BallEmitter;
	
	private Transform buffLineTransform;
	private Material buffMaterial;
	
	private Player mPlayer;
	private Transform mPlayerTransform;
	
	private bool mIsPlayingHitEffect;
	private GameObject mHitPropEffect;
	private float lastTimeHit;
	
	private float mMinSize;
	private float mMaxSize;
	private bool mIsStopping;
	
	private void Awake()
	{
		// These are the baseline particle sizes, which each Shoot restores after WaitAndShrink has
		// reduced them.
		mMinSize = BallEmitter.minSize;
		mMaxSize = BallEmitter.maxSize;
		
		OffsetVector.x = 10;
		
		buffLineTransform = line.transform;
		// The shared material is edited directly, so the texture scroll affects every renderer
		// that uses it.
		buffMaterial = line.sharedMaterial;
		
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mPlayerTransform = mPlayer.transform;
	}
		
	public void Shoot() 
	{
		if (mIsPlayingHitEffect && mHitPropEffect != null)
		{
			mHitPropEffect.GetComponent<ParticleSystem>().Stop(true);
			ObjectPoolController.Destroy(mHitPropEffect);
			mHitPropEffect = null;
		}
		mIsPlayingHitEffect = false;
		mIsStopping = false;
		OffsetVector.x = 10;
		
		BallEmitter.minSize = mMinSize;
		BallEmitter.maxSize = mMaxSize;
		
		line.SetWidth(LineWidth, LineWidth);
		
		StartCoroutine(WaitAndShrink());
	}
	
	private void LateUpdate()
	{
		if (!mIsStopping)
		{
			line.SetPosition(0, buffLineTransform.position);
			
			RaycastHit hitInfo;
			// The ray starts 0.4 units to the player's facing side and points against the x scale,
			// so a scale of -1 aims along +x. It only reaches 5 units, while an unobstructed beam
			// is drawn 10 units out.
			bool hitSomething = Physics.Raycast(new Vector3(mPlayerTransform.position.x + mPlayerTransform.localScale.x * 0.4f,
				buffLineTransform.position.y, mPlayerTransform.position.z),
				OffsetVector * -mPlayerTransform.localScale.x, out hitInfo, 5.0f, Layer);
			
			if (!hitSomething)
			{
				line.SetPosition(1, buffLineTransform.position + OffsetVector * -mPlayerTransform.localScale.x);
				if (mIsPlayingHitEffect)
				{
					mIsPlayingHitEffect = false;
					if (mHitPropEffect != null)
					{
						mHitPropEffect.GetComponent<ParticleSystem>().Stop(true);
						ObjectPoolController.Destroy(mHitPropEffect);
					}	
				}
			}
			else
			{
				// Damage is sent at most once every 0.1 s, however many frames the beam touches
				// the target.
				if (Time.time - lastTimeHit > 0.1f)
				{
					lastTimeHit = Time.time;
					hitInfo.collider.gameObject.SendMessageUpwards("PlasmaHit", 
						new WeaponDamageInfo(Vector3.zero, mPlayer.WeaponDamage, WeaponName.Plasmagun),
						SendMessageOptions.DontRequireReceiver);
				}

				Vector3 hitPoint = new Vector3(hitInfo.point.x, buffLineTransform.position.y, buffLineTransform.position.z);
				line.SetPosition(1, hitPoint);
				
				
				if (!mIsPlayingHitEffect)
				{
					mIsPlayingHitEffect = true;
					mHitPropEffect = ObjectPoolController.Instantiate(HitPropEffect, hitPoint, Quaternion.identity);
				}
				else if (mHitPropEffect != null)
				{
					mHitPropEffect.transform.position = hitPoint;
				}
			}
				
			// A random horizontal texture offset each frame makes the beam flicker.
			buffMaterial.mainTextureOffset = new Vector2(Random.value, buffMaterial.mainTextureOffset.y);
		}
	}
	
	private IEnumerator WaitAndShrink()
	{
		float width = LineWidth;
		float lastTime = Time.time;
		while (Time.time - lastTime < Duration)
		{
			yield return null;
		}
		
		float minSize = BallEmitter.minSize;
		float maxSize = BallEmitter.maxSize;
		
		mIsStopping = true;
		// At 50 per second the offset falls from 10 to 0.05 in about 0.2 s. The width of 2.5,
		// falling at 12.5 per second, and the particle sizes, falling at five times their starting
		// size per second, reach zero over about the same span.
		while (OffsetVector.x > 0.05f)
		{
			OffsetVector.x -= 50 * Time.deltaTime;
			if (OffsetVector.x < 0.05f)
			{
				OffsetVector.x = 0.05f;
			}
			
			width -= 12.5f * Time.deltaTime;
			BallEmitter.minSize -= minSize * 5 * Time.deltaTime;
			BallEmitter.maxSize -= maxSize * 5 * Time.deltaTime;
			if (width < 0)
			{
				width = 0;
			}
			mCurrentLineWidth = width;
			line.SetWidth(width, width);
			if (OffsetVector.x < 0)
			{
				OffsetVector.x = 0;
			}
			yield return null;
		}
	}
	
	public void StopHitPropEffect()
	{
		if (mHitPropEffect != null)
		{
			mHitPropEffect.GetComponent<ParticleSystem>().Stop(true);
			// Stops and clears the effect but keeps the pooled object in place.
			mHitPropEffect.GetComponentInChildren<ParticleEmitter>().ClearParticles();
		}
	}
	
	private void OnDestroy()
	{
		if (mHitPropEffect != null)
		{
			ObjectPoolController.Destroy(mHitPropEffect);
		}
	}
}
