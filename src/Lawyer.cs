/*
 * An enemy whose attack is a billing routine instead of a throw: it halts, faces the player, waits
 * out a player knockout, then chains the billing1–billing6 animations while a scream plays.
 * Animation triggers on billing5 frames play typing sounds and, at frame 50, bill the player.
 * Flamethrower, plasma and bird hits start one looping reaction job, guarded by mIsGettingBurned,
 * that lasts while hits keep refreshing mLastTimeGotBurned. The job then either resumes walking or
 * runs the death sequence. The overridden hit handlers stop and clear the scream started by the
 * attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;

public class Lawyer : Thrower 
{
	/// <summary>
	/// Holds the handle from the scream started in Throw, so a hit can cut it off. It is null when
	/// no scream needs stopping.
	/// </summary>
	private AudioObject mScream;
	
	/// <summary>
	/// Fraction passed to mPlayer.Billing when billing5 reaches frame 50.
	/// </summary>
	public float MoneyPercentage = 0.05f;
	
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
		
		// Without this registration, TriggerFired never runs, so the typing sounds and the billing
		// never happen.
		ActorBA.RegisterUserTriggerDelegate(TriggerFired);
	}
	
	protected virtual void TriggerFired(UserTriggerEvent triggerEvent)
	{
		switch(triggerEvent.animationName)
		{
		// Only billing5 frames react; triggers from other animations are ignored.
		case "billing5":
			switch(triggerEvent.frame)
			{
				case 0:
				case 11:
				case 15:
				case 19:
				case 23:
				case 28:
				case 32:
				case 37:
				case 41:
				case 46:
					// Frames 0 and 11 to 46 play one key press. The guard keeps a dead or hit
					// lawyer silent.
					if(mCurrentEnergy > 0 && mCurrentState != EnemyState.Hit)
						AudioController.Play("KeyPress");
					break;
				case 6:
					if(mCurrentEnergy > 0 && mCurrentState != EnemyState.Hit)
					{
						AudioController.Play("KeyPress");
						AudioController.Play("Print");
					}
					break;
				case 50:
					if(mCurrentEnergy > 0 && mCurrentState != EnemyState.Hit)
					{
						AudioController.Play("KeyPress");
						AudioController.Play("CashRegister");
						// Billing happens at most once per play of billing5, and only if the
						// lawyer is alive and not in the Hit state at frame 50.
						mPlayer.Billing(MoneyPercentage);
					}
					break;
			}
			break;
		}
	}
	
	protected override IEnumerator Attack(bool noPreAttackLoop, float overrideXDistance)
	{
		// Both parameters are ignored; the attack is always the full Throw sequence.
		yield return StartCoroutine(StartJobAsCoroutine(Throw(), true, true));
	}
	
	protected override IEnumerator Throw()
	{
		//stop
		mNavMeshAgent.speed = 0f;
		if(mNavMeshAgent.hasPath)
			mNavMeshAgent.Stop(true);
			
		FacePlayer();
		
		// Remembers whether the player was already down, so the random delay below applies only
		// after such a wait.
		bool waited = mPlayer.IsKO();
		
		// play idle
		if(mPlayer.IsKO())
		{
			PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
			mCurrentState = EnemyState.Idle;
		}
		
		// Polls every 0.2 s until the player recovers.
		while(mPlayer.IsKO())
			yield return new WaitForSeconds(0.2f);
			
		//wait delay
		if(waited)
			yield return new WaitForSeconds(Random.Range(0f, MaxWaitToAttackTime));
			
		// attack		
		mCurrentState = EnemyState.Attacking;
		
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("billing1", PlayMode.StopAll), true, true));
		
		PlayAnimation("billing2", PlayMode.StopAll);
		mScream = AudioController.Play("Scream");
		
		// billing2 is started without waiting, so this fixed delay covers its length before
		// billing3.
		yield return new WaitForSeconds(0.8925f);
		
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("billing3", PlayMode.StopAll), true, true));
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("billing4", PlayMode.StopAll), true, true));
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("billing5", PlayMode.StopAll), true, true));
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("billing6", PlayMode.StopAll), true, true));
		
		// A lawyer killed during the sequence does not return to idle.
		if(mCurrentEnergy > 0)
			StartJob(Idle());
	}
	
	/// <summary>
	/// Unlike the other hit handlers, this one stops the scream only when Hittable.
	/// </summary>
	public override void FlamethrowerCollision (WeaponDamageInfo info)
	{
		if(Hittable)
		{	
			if(mScream != null)
			{
				mScream.Stop();
				mScream = null;
			}
						
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
							
			// Each hit refreshes this time, which keeps the Burn loop running for one more second.
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				// A critical hit doubles the damage, e.g. 15 becomes 30.
				info.Damage *= 2;
			}
			
			Damage(info.Damage, true);
			
			// While a burn job is running, further hits only deal damage and extend the timer
			// instead of restarting the job.
			if(!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				
				AudioController.Play("Ignite");
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Burn());
			}
		}
	}

	protected override IEnumerator Burn()
	{	
		if(mCurrentEnergy > 0)
		{		
			// A random start phase keeps several burning enemies out of sync.
			mAnimation[BurnAnim].normalizedTime = Random.Range(0f, 1f);
			PlayAnimation(BurnAnim, PlayMode.StopSameLayer);
					
			bool gotFirstTime = false;
			int firstTime = 0;
			
	        while(true) 
			{				
				if(mCurrentEnergy <= 0)
				{
					if(!gotFirstTime)
					{
						gotFirstTime = true;
						// When energy first reaches zero, the completed loop count is recorded,
						// e.g. normalizedTime 2.4 gives 2. The loop exits once normalizedTime
						// passes 3.0, so the current cycle finishes first.
						firstTime = (int)System.Math.Truncate( mAnimation[BurnAnim].normalizedTime );
					}
					else if(((int)System.Math.Truncate( mAnimation[BurnAnim].normalizedTime )) > firstTime )
						break;
				}
				
				// if more than 1 second has gone by since last hit, end animation
				if(Time.time - mLastTimeGotBurned > 1f)
					break;
				
	            // The loop checks its exit conditions once per frame.
	            yield return null;
	        }
		}
		
		if(mCurrentEnergy <= 0)
		{
			EnemyManagementSystem.Instance.Died(this);
			
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
				
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			PlayAnimations(PreBurnAnim, PlayMode.StopSameLayer);
			
			//Yield KO Animation
			yield return new WaitForSeconds(0.33333334f);
			
			// If the pool returns null, the skeleton and burnout steps are skipped, but cleanup
			// and the collectable below still happen.
			GameObject go = ObjectPoolController.Instantiate(SkeletonPrefab, mTransform.position + SkeletonOffset, Quaternion.identity);
			if(go != null)
			{
				go.transform.localScale = mTransform.localScale;
				go.GetComponent<SkeletonDeath>().Die(FireSkeleton, SkeletonScale);
			
				yield return new WaitForSeconds(0.23333333f);	
				PlayAnimations(BurnoutAnim, PlayMode.StopSameLayer);
				
				yield return new WaitForSeconds(0.36666667f);
				// Freezes the bone animation so the body stops on the last burnout pose while the
				// skeleton plays.
				ActorBA.GetComponent<BoneAnimation>().enabled = false;
				
				yield return new WaitForSeconds(2f);
				ObjectPoolController.Destroy(go);
			}
	
			mIsGettingBurned = false;
			// Here the collectable is issued after the skeleton has been returned to the pool.
			IssueCollectable();
			EnemyManagementSystem.Instance.GoneToHeaven(gameObject);
		}
		else
		{
			// The lawyer survived: it resumes walking on its nav mesh path.
			mCurrentState = EnemyState.Walk;
			mIsGettingBurned = false;
			mAnimation.Stop();
			PlayAnimation(WalkAnim, PlayMode.StopSameLayer);
			mNavMeshAgent.Resume();
		}
	}
	
	public override void PlasmaHit (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
		
		if(Hittable)
		{	
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
							
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			
			Damage(info.Damage, true);
			
			if(!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				
				AudioController.Play("Ignite");
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Plasma());
			}
		}
	}
	
	/// <summary>
	/// Mirrors Burn, but uses the plasma animations and the plasma skeleton.
	/// </summary>
	IEnumerator  Plasma ()
	{	
		if(mCurrentEnergy > 0)
		{		
			mAnimation[PlasmaAnim].normalizedTime = Random.Range(0f, 1f);
			PlayAnimation(PlasmaAnim, PlayMode.StopSameLayer);
					
			bool gotFirstTime = false;
			int firstTime = 0;
			
	        while(true) 
			{				
				if(mCurrentEnergy <= 0)
				{
					if(!gotFirstTime)
					{
						gotFirstTime = true;
						firstTime = (int)System.Math.Truncate( mAnimation[PlasmaAnim].normalizedTime );
					}
					else if(((int)System.Math.Truncate( mAnimation[PlasmaAnim].normalizedTime )) > firstTime )
						break;
				}
				
				// if more than 1 second has gone by since last hit, end animation
				if(Time.time - mLastTimeGotBurned > 1f)
					break;
				
	            yield return null;
	        }
		}
		
		if(mCurrentEnergy <= 0)
		{
			EnemyManagementSystem.Instance.Died(this);
			
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
				
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			PlayAnimations(PrePlasmaAnim, PlayMode.StopSameLayer);
			
			//Yield KO Animation
			yield return new WaitForSeconds(0.33333334f);
			
			GameObject go = ObjectPoolController.Instantiate(SkeletonPrefab, mTransform.position + SkeletonOffset, Quaternion.identity);
			if(go != null)
			{
				go.transform.localScale = mTransform.localScale;
				go.GetComponent<SkeletonDeath>().Die(PlasmaSkeleton, SkeletonScale);
			
				yield return new WaitForSeconds(0.23333333f);	
				PlayAnimations(PlasmaoutAnim, PlayMode.StopSameLayer);
				
				yield return new WaitForSeconds(0.36666667f);
				ActorBA.GetComponent<BoneAnimation>().enabled = false;
				// Unlike Burn, the collectable is issued only when a skeleton was created, and
				// before the 2 s wait.
				IssueCollectable();
				
				yield return new WaitForSeconds(2f);
				ObjectPoolController.Destroy(go);
			}
	
			mIsGettingBurned = false;
			EnemyManagementSystem.Instance.GoneToHeaven(gameObject);
		}
		else
		{
			mCurrentState = EnemyState.Walk;
			mIsGettingBurned = false;
			mAnimation.Stop();
			PlayAnimation(WalkAnim, PlayMode.StopSameLayer);
			mNavMeshAgent.Resume();
		}
	}
	
	public virtual void BirdHit (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
		
		if(Hittable)
		{	
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
							
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}

			Damage(info.Damage, true);
			// Blood drops start on every hittable bird hit, including hits while the Bird job is
			// already running.
			StartJob(BloodDrops(info.HitType, true, true, false));
			
			if(!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Bird());
			}
		}
	}
	
	protected virtual IEnumerator Bird()
	{
		if(mCurrentEnergy > 0)
		{
			AudioController.Play("Scream");

			PlayAnimation(SpecialMoveHitAnim, PlayMode.StopSameLayer);
			
	        // The bird reaction ends 0.3 s after the last hit, a shorter window than the
	        // one-second burn window.
	        while(mCurrentEnergy > 0) 
			{				
				// if more than 0.3 seconds have gone by since last hit, end animation
				if(Time.time - mLastTimeGotBurned > 0.3f)
					break;
				
	            yield return null;
	        }
		}
 
		if(mCurrentEnergy <= 0)
		{
			if(mNavMeshAgent.hasPath)
				mNavMeshAgent.Stop(true);
				
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			mIsGettingBurned = false;
			
			// DeathAnimation carries out the rest of the death. Bird itself makes no
			// EnemyManagementSystem call.
			StartJob(DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f));
		}
		else
		{
			// A survivor plays its hit-restore animation to the end before it walks again.
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(HitRestoreAnim, PlayMode.StopAll), true, true));

			mCurrentState = EnemyState.Walk;
			mIsGettingBurned = false;
			mAnimation.Stop();
			PlayAnimation(WalkAnim, PlayMode.StopSameLayer);
			mNavMeshAgent.Resume();
		}
	}
	
	public override void ChainsawCollision (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
			
		// Stops the scream, then leaves the damage handling to the base class. The next three
		// handlers follow the same pattern.
		base.ChainsawCollision(info);
	}
	
	public override void MeleeHit (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
			
		base.MeleeHit(info);
	}
	
	public override void MissileCollision (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
			
		base.MissileCollision(info);
	}
	
	public override void AirHit (WeaponDamageInfo info)
	{
		if(mScream != null)
		{
			mScream.Stop();
			mScream = null;
		}
			
		base.AirHit(info);
	}
}
