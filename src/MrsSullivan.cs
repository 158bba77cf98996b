/*
 * Drives a boss enemy in a Unity scene. Coroutine jobs move it between idling, walking toward the
 * player and attacking, and LateUpdate advances the Walk and ControlledWalk states each frame,
 * starting Attack once the player is in reach. A rage timer makes Attack use a jump slam instead
 * of punches, and GetEnraged picks between a rage roar and two summoning sequences that go through
 * the BossEnemyGenerator. Per-weapon hit handlers flash the mesh red and double critical damage.
 * At zero energy they disable colliders, stop all jobs and run DeathAnimation, which ends by
 * dropping collectables. A callback registered in Start keeps the boss health bar in step with
 * energy.
 */
using UnityEngine;
using System.Collections;

public class MrsSullivan : Enemy{  
	/// <summary>
	/// Must be assigned before Start runs, since Start writes its Boss field. Idle and GetEnraged
	/// call IssueEnemies on it at the start of their summoning sequences.
	/// </summary>
	public BossEnemyGenerator EnemyGenerator;
	
	/// <summary>
	/// Job id of the current red flash. Each new flash stops the previous one first, so only one
	/// flash job changes the mesh colour at a time.
	/// </summary>
	long mBlinkRedJobId;
	/// <summary>
	/// Kept so BecomeEnraged can stop a pending Idle job before it starts GetEnraged.
	/// </summary>
	long mIdleJobId;
	
	/// <summary>
	/// The health bar is found by tag in Start, so a scene without a "BossHealthBar" object fails
	/// there.
	/// </summary>
	UIFilledSprite mBossHealthBar;
	/// <summary>
	/// True from the start of a jump slam until 0.5 s after landing. ParticleCollision checks it to
	/// skip the fire-blend hit clip while the boss is down.
	/// </summary>
	bool mIsDown;
	
	protected override void Start()
	{
		base.Start();
		
		// Animation user triggers come back through TriggerFired, which plays the matching sounds
		// and camera shakes.
		ActorBA.RegisterUserTriggerDelegate(TriggerFired);
		
		// Cached for IssueCollectableCo, which releases the camera restriction after the last
		// enemy leaves.
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();	
		
		// Each change to current energy refreshes the health bar fill.
		CurrentEnergyCallbacks += UpdateHealthBar;
		
		mBossHealthBar = GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<UIFilledSprite>();
		mBossHealthBar.fillAmount = 1f;
		
		// Gives the generator a back-reference to this boss before any summoning can happen.
		EnemyGenerator.Boss = this;
	}
	
	/// <summary>
	/// Maps the animation name of each SmoothMoves user trigger to a sound. Walk and run footsteps
	/// also shake the camera, and names not listed do nothing. The "nails", "meat", "rage" and
	/// "death01" names match clips played by Idle, GetEnraged and DeathAnimation.
	/// </summary>
	protected virtual void TriggerFired(SmoothMoves.UserTriggerEvent triggerEvent)
	{
        switch(triggerEvent.animationName)
        {
        case "walk":
			AudioController.Play("HeavyFootstep");
			God.Instance.ShakeCamera( 0.05f, 0.05f );
            break;
		case "run":
			AudioController.Play("HeavyFootstep");
			// Same first shake argument as walking, with a larger second argument for running.
			God.Instance.ShakeCamera( 0.05f, 0.07f );
            break;
		case "nails2":
            AudioController.Play("Filling");
			break;
		case "meat3":
		case "meat5":
			AudioController.Play("SullivanBite");
			break;
		case "meat4":
		case "meat6":
			AudioController.Play("Chew01");
			break;
		case "meat9":
			AudioController.Play("Chew02");
			break;
		case "meat7":
			AudioController.Play("Swallow");
			break;
		case "rage":
		case "death01":
			AudioController.Play("SullivanScream");
			break;
        }	
	}
	
	/// <summary>
	/// Runs after each attack. It picks at random between a plain pause and one of two summoning
	/// sequences, pauses again and sets a fresh destination. It then either leaves the boss in Walk
	/// for LateUpdate's rage check or resumes the agent and walks.
	/// </summary>
	protected override IEnumerator Idle()
	{
		// Clears the jump-slam flag, so ParticleCollision can play its hit clip again.
		mIsDown = false;
		
		// Change enemy state
		mCurrentState = EnemyState.Idle;
		// Cleared so the next Attack takes the punch branch unless BecomeEnraged sets the flag
		// again.
		mGotEnraged = false;
		
		// Blink
		if( BlinkAnim != string.Empty )
		{
			StopJob( mBlinkJobId );
			mBlinkJobId = StartJob( EnemyBlink(), true );
		}
		
		// The int overload excludes the upper bound, so rand is 0 to 5. Values 0 to 3, four
		// chances in six, skip the extra sequence.
		int rand = Random.Range( 0, 6 );
		
		switch( rand )
		{
		// Attack
		case 0:
		case 1:
		case 2:
		case 3:
			break;		
		
		// Attack variation 2
		case 4:
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			EnemyGenerator.IssueEnemies();
			
			// Each clip runs as a job and is awaited, so nails1, nails2 and nails3 play strictly
			// in order.
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails1" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails2" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails3" ) ) );
			break;
		
		// Attack variation 3
		case 5:
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			EnemyGenerator.IssueEnemies();
			
			// Stops the blink job before the meat clips. Idle does not start it again in this
			// branch.
			StopJob( mBlinkJobId );
			
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat1" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat2" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat3" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat4" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat5" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat6" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat7" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat8" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat9" ) ) );
			break;		
		}
		
		PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
		
		yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
		
		// Resets the facing reference so LateUpdate's turn check compares against the current
		// position and not a stale one.
		mLastPos = mTransform.position;
		
		// Go to destination again
		if( mTransform.position.x < mPlayerTransform.position.x )
		{
			// Sets the target on the boss's own side of the player. With mAttackingDistanceVec =
			// (1.5,0,0) and the player at x=5, a boss at x=2 heads for x=3.5 and a boss at x=8
			// heads for x=6.5.
			mNavMeshAgent.SetDestination( mPlayerTransform.position - mAttackingDistanceVec );
		}
		else
		{
			mNavMeshAgent.SetDestination( mPlayerTransform.position + mAttackingDistanceVec );
		}
		
		// If we got some time to become enraged, go for it
		if( this.GetsEnragedAfterSomeTime &&
			Time.time - mLastTimeBecameEnraged > this.TimeToGetEnraged
			&& !mIsGettingEnraged
			)
		{
			// Only switches state here. LateUpdate sees that rage is due on its next Walk update
			// and calls BecomeEnraged, and the agent is not resumed on this path.
			mCurrentState = EnemyState.Walk;	
		}
		else 
		{
			// Waits one frame before resuming the agent and choosing the walk clip.
			yield return null;
			
			// Resume nav agent
			mNavMeshAgent.Resume();
			
			// If player is not close check for walk
			if( !IsPlayerCloseEnoughToAttack() )
			{
				FacePlayer();
				
				mIsWalking = true;
				
				// Both animation systems are stopped so the walk clip starts from a clean state.
				ActorBA.StopAll();
				mAnimation.Stop();
				
				PlayAnimation( WalkAnim, PlayMode.StopAll );
			}
			
			// Set on both paths. If the player is already close, LateUpdate starts Attack on its
			// next update.
			mCurrentState = EnemyState.Walk;		
		}	
	}
	
	/// <summary>
	/// Has two modes chosen by mGotEnraged. The normal mode waits out a knocked-out player, then
	/// closes in or punches. The enraged mode does one of two jump slams and then restarts the rage
	/// timer. Both modes end by starting Idle as a new job.
	/// </summary>
	protected override IEnumerator Attack( bool noPreAttackLoop, float overrideXDistance )
	{		
		// If it's not enraged do normal attack
		if( !mGotEnraged )
		{
			// Captured before waiting, so it records whether the player was already knocked out
			// when the attack began.
			bool waited = mPlayer.IsKO();
			
			// This is player is dead, wait here
			if( mPlayer.IsKO() )
			{
				// Change state
				PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
				mCurrentState = EnemyState.Idle;
				if( mNavMeshAgent.hasPath )
				{
					mNavMeshAgent.Stop();
				}
				mNavMeshAgent.speed = 0;
			}
			while( mPlayer.IsKO() )
			{
				// Polls every 0.2 s until the player recovers.
				yield return new WaitForSeconds( 0.2f );	
			}
			
			// Wait a bit for attacking
			if( waited )
			{
				// Adds a random delay, up to MaxWaitToAttackTime, only after waiting for a
				// knocked-out player.
				yield return new WaitForSeconds( Random.Range( 0, MaxWaitToAttackTime ) );
			}
			
			// Check if we want to move enemy a bit for his attack
			if( !IsPlayerCloseEnoughToAttack() )
			{
				FacePlayer();
				
				mIsWalking = true;	
				mNavMeshAgent.Resume();
				
				ActorBA.StopAll();
				PlayAnimation( WalkAnim, PlayMode.StopAll );
				
				mCurrentState = EnemyState.Walk;
				
				
				yield break;
			}
			
			// Change enemy state
			mCurrentState = EnemyState.Attacking;	
			
			// Stop nav agent
			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			
			// Look at direction of attack
			FacePlayer();
			
			// Play animation start
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "punch01" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "punch02" ) ) );	
			
			AudioController.Play("Melee swoosh 01");
			
			// Check if we hit the player
			if( IsPlayerCloseEnoughToAttack( overrideXDistance ) )
			{
				// The knockback vector's x is the negated boss x scale, so its direction follows
				// the way the boss faces. Its y and z are copied from the player's scale.
				mPlayer.SmashEvent( BiteEnergy, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z) );
			}
			
			// continue animation
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "punch03" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "punch04" ) ) );
			
			// End attack
			// Idle
			mNavMeshAgent.speed = 0;
			// Stored so BecomeEnraged can cancel this Idle if rage fires during it.
			mIdleJobId = StartJob( Idle(), true, true, true );
		}
		else
		{
			// Stop nav agent
			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			
			// Marks the boss as down for the whole leap and landing. It is cleared after the 0.5 s
			// pause, before the dizzy clips.
			mIsDown = true;
			// Gives 0 or 1 with equal chance. The two cases differ only in their clip names.
			int jumpType = Random.Range(0, 2);
			
			switch(jumpType) {
				case 0:
			
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump01_01" ) ) );    
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump01_02" ) ) );
					
					// Shake, splat sound and hit check all happen after the landing clip,
					// jump0x_02, finishes.
					God.Instance.ShakeCamera(0.5f, 0.1f);

					AudioController.Play("SullivanSplat");
					// Check if we hit the player
					if( IsPlayerCloseEnoughToAttack( overrideXDistance ) )
					{
						mPlayer.SmashEvent( BiteEnergy, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z) );
					}
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump01_03" ) ) );
					
					yield return new WaitForSeconds( 0.5f );
					
					mIsDown = false;
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "dizzy" ) ) );
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "dizzyend" ) ) );
				break;
				
				case 1:
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump02_01" ) ) );    
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump02_02" ) ) );
					
					God.Instance.ShakeCamera(0.5f, 0.1f);

					AudioController.Play("SullivanSplat");
					// Check if we hit the player
					if( IsPlayerCloseEnoughToAttack( overrideXDistance ) )
					{
						mPlayer.SmashEvent( BiteEnergy, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z) );
					}
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "jump02_03" ) ) );
					
					yield return new WaitForSeconds( 0.5f );
					
					mIsDown = false;
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "dizzy" ) ) );
					yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "dizzyend" ) ) );
				break;
			}
			
			// After the slam, rage is cleared and its timer restarted, so the next rage needs a
			// full TimeToGetEnraged again.
			mGotEnraged = false;
			
			mLastTimeBecameEnraged = Time.time;
			
			// End attack
			// Idle
			mIdleJobId = StartJob( Idle(), true, true, true );
		}
    }

	/// <summary>
	/// Handles melee hits, and AirHit also comes here. It flashes red, offsets the effect position,
	/// picks blood and particle effects by weapon, critical flag and love mode, and doubles
	/// critical damage before applying it. At zero energy it disables the colliders, stops all jobs
	/// and starts the death animation.
	/// </summary>
	public override void MeleeHit( WeaponDamageInfo info )
	{
		// Ignore if got ko'ed
		if( !AbleToRespond() )
		{
			// Skips hits entirely when AbleToRespond is false.
			return;
		}
		
		Vector3 hitPos = info.Position;
		
		if( Hittable )
		{
			StopJob( mBlinkRedJobId );
			mBlinkRedJobId = StartJob( SingleBlinkRed(), true, true, true );	
			
			// We work with the x positioning of the enemy only. We're hijacking the x position
			hitPos.x += mColliderXSize * mPlayerTransform.localScale.x * -1 + MeleeHitOffset.x;
			hitPos.y += MeleeHitOffset.y;
			hitPos.z += MeleeHitOffset.z;
			
			// Do critical hit
			if( !info.CriticalHit )
			{
				// PositiveLight hits make no blood drops, whether or not the hit is critical.
				if( info.Weapon != WeaponName.PositiveLight )
				{
					StartJob( BloodDrops( info.HitType, info.Weapon == WeaponName.Club, true ), true, true, true );
				}
				
				if( !mPlayer.LoveMode )
				{
					GameParticleController.Instance.MeleeHit( hitPos, mTorsoTransform );
				}
				else
				{
					GameParticleController.Instance.LoveHit( hitPos );	
				}
			}
			else
			{
				if( info.Weapon != WeaponName.PositiveLight )
				{
					StartJob( BloodDrops( info.HitType, info.Weapon == WeaponName.Club, true ), true, true, true );
				}
				
				if( !mPlayer.LoveMode )
				{
					GameParticleController.Instance.CriticalHit( hitPos );	
				}
				else
				{
					GameParticleController.Instance.LoveHit( hitPos );	
				}
				
				// Doubled before Damage is called, so criticals take twice the energy.
				info.Damage *= 2;
			}

			HitSound( info.Weapon );
			
			Damage( info.Damage );
			
			// This enemy is executed
			if( mCurrentEnergy <= 0 ) 
			{
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				
				mCurrentState = EnemyState.KO;	
				
				// KO and Downward hit types count as instant kills, which adds a critical burst
				// and is passed to DeathAnimation.
				bool instantKO = info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward;
				if( instantKO )
				{
					GameParticleController.Instance.CriticalHit( hitPos );
				}

				mCurrentState = EnemyState.KO;
				StopAllJobs();
				mNavMeshAgent.speed = 0;
				if( mNavMeshAgent.hasPath )
				{
					mNavMeshAgent.Stop( true );
				}
				
				// Colors
				ActorBA.SetWholeMeshColor( Color.white );
				
				// Play death animation
				StartJob( DeathAnimation( info.Weapon, instantKO, 0.25f, 0.1f ), true, true, true );
			}
			else
			{
				// KO Animations
				float playerXDelta = GetPlayerXDelta();
				float pushDist = 0;
				if( playerXDelta <= .65f)
				{
					pushDist = 3.6f * ( .65f - playerXDelta) * -1 * mPlayerTransform.localScale.x;
				}
			}
		}
	}


	
	/// <summary>
	/// Handles projectile particle hits. It uses fixed y and z effect offsets, makes blood only
	/// when the boss survives, and always passes true for the instant-KO flag on death.
	/// </summary>
	public override void ParticleCollision( WeaponDamageInfo info )
	{
		// Ignore if got ko'ed
		if( !AbleToRespond() )
		{
			return;	
		}
		
		Vector3 hitPos = info.Position;
		
		if( Hittable )
		{
			StopJob( mBlinkRedJobId );
			mBlinkRedJobId = StartJob( SingleBlinkRed(), true, true, true );	
			
			// We work with the x positioning of the enemy only. We're hijacking the x position
			hitPos.x += mColliderXSize * mPlayerTransform.localScale.x * -1;
			hitPos.y += 0.6f;
			hitPos.z -= .1f;
			
			// Do critical hit
			if( info.CriticalHit )
			{
				GameParticleController.Instance.CriticalHit( hitPos );	
				info.Damage *= 2;
			}

			//Play Hit Sound
			AudioController.Play("Bullet Hit");

			Damage( info.Damage );
			
			// This enemy is executed
			if( mCurrentEnergy <= 0 )
			{
				mNavMeshAgent.speed = 0;
				if( mNavMeshAgent.hasPath )
				{
					mNavMeshAgent.Stop( true );
				}
				
				StopAllJobs();
				
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				
				mCurrentState = EnemyState.KO;		
				
				FacePlayer();
				
				ActorBA.SetWholeMeshColor( Color.white );
				
				// Play death animation
				StartJob( DeathAnimation( info.Weapon, true, 0.2f, 0.05f ), true, true, true );
			}
			else
			{
				// Bloding
				StartJob( BloodDrops( info.HitType, true, true, true ), true, true, true );
				
				// Play animation
				if( !mIsDoingRageBite && !mIsDown )
				{
					// The fire-blend clip is skipped during a rage bite or a jump slam, so it does
					// not interrupt those clips.
					ActorBA.animation.Play( FireblendAnim );
				}
			}
		}
	}
	
	/// <summary>
	/// Each hit refreshes mLastTimeGotBurned. Only the first hit of a burst starts the Chainsaw job
	/// and the endless red blink, because mIsGettingBurned stays set until that job ends. Unlike
	/// MeleeHit, there is no AbleToRespond check.
	/// </summary>
	public override void ChainsawCollision( WeaponDamageInfo info )
	{
		if( Hittable )	
		{
			mLastTimeGotBurned = Time.time;
			
			// Do critical hit
			if( info.CriticalHit )
			{
				GameParticleController.Instance.CriticalHit( info.Position );	
				info.Damage *= 2;
			}
			
			Damage( info.Damage );
			
			StartJob( BloodDrops( info.HitType, true, true ), true, true, true );
			
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				
				StartJob( Chainsaw(), true, true, true );
				
				// Red overlay
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() );
			}
		}
	}
	
	/// <summary>
	/// Plays a hit sound every 0.1 s while chainsaw hits keep coming. It stops once 0.3 s pass
	/// without a hit. For example, with hits at t=1.0 and t=1.2, the check at about t=1.6 sees a
	/// gap of 0.4 s and leaves. After the loop it runs the death path if energy is gone; otherwise
	/// it only clears the tint and the burn flag.
	/// </summary>
	protected override IEnumerator Chainsaw()
	{
		if( mCurrentEnergy > 0 )
		{
			while( mCurrentEnergy > 0 )
			{
				if( Time.time - mLastTimeGotBurned > 0.3f ) 
				{
					// Stop flickering red
					StopJob( mBlinkRedJobId );
					ActorBA.SetWholeMeshColor( Color.white );
					
					break;
				}
				
				AudioController.Play("Bullet Hit");
				
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		// Enemy is dead
		if( mCurrentEnergy <= 0 )
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			// Clearing the flag lets the next continuous hit start a new job.
			mIsGettingBurned = false;
		
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;

			StopAllJobs();

			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			StartJob( DeathAnimation( WeaponName.Chainsaw, true, 0.2f, 0.05f ), true, true, true );
		}
		else
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			mIsGettingBurned = false;
		}
	}
	
	/// <summary>
	/// Same burst handling as ChainsawCollision, but it runs the Bird job.
	/// </summary>
	public virtual void BirdHit( WeaponDamageInfo info )
	{
		if( Hittable )	
		{
			mLastTimeGotBurned = Time.time;
			
			// Do critical hit
			if( info.CriticalHit )
			{
				GameParticleController.Instance.CriticalHit( info.Position );	
				info.Damage *= 2;
			}
			
			Damage( info.Damage );
			
			StartJob( BloodDrops( info.HitType, true, true ), true, true, true );
			
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				
				StartJob( Bird (), true, true, true );
				
				// Red overlay
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() );
			}
		}
	}
	
	/// <summary>
	/// Same as Chainsaw, except it checks every frame, plays no sound and reports Bird as the
	/// killing weapon.
	/// </summary>
	protected override IEnumerator Bird()
	{
		if( mCurrentEnergy > 0 )
		{
			while( mCurrentEnergy > 0 )
			{
				if( Time.time - mLastTimeGotBurned > 0.3f ) 
				{
					// Stop flickering red
					StopJob( mBlinkRedJobId );
					ActorBA.SetWholeMeshColor( Color.white );
					
					break;
				}
				
				yield return null;
			}
		}
		
		// Enemy is dead
		if( mCurrentEnergy <= 0 )
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			mIsGettingBurned = false;
		
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;

			StopAllJobs();

			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			
			StartJob( DeathAnimation( WeaponName.Bird, true, 0.2f, 0.05f ), true, true, true );
		}
		else
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			mIsGettingBurned = false;
		}
	}
	
	/// <summary>
	/// One red flash of about 0.034 s, then back to white. Each hit restarts it, through
	/// mBlinkRedJobId.
	/// </summary>
	IEnumerator SingleBlinkRed()
	{
		Color red = Color.red;
		Color white = Color.white;
		
		ActorBA.SetWholeMeshColor( red );
		yield return new WaitForSeconds( 0.034f );
		
		ActorBA.SetWholeMeshColor( white );
		yield return new WaitForSeconds( 0.034f );	
	}
	
	/// <summary>
	/// Never ends by itself. It must be stopped with StopJob(mBlinkRedJobId), which the burn loops
	/// and DeathAnimation do.
	/// </summary>
	IEnumerator BlinkRed()
	{
		Color red = Color.red;
		Color white = Color.white;
		
		while( true )
		{
			ActorBA.SetWholeMeshColor( red );
			yield return new WaitForSeconds( 0.034f );
			
			ActorBA.SetWholeMeshColor( white );
			yield return new WaitForSeconds( 0.034f );
		}
	}
	
	public override void AirHit( WeaponDamageInfo info )
	{
		MeleeHit( info );
	}

	public override void FlamethrowerCollision ( WeaponDamageInfo info )
	{
		// Flamethrower and plasma damage share one path, with the weapon passed on for the death
		// animation.
		ContinuousShotWeaponDamage( info, WeaponName.Bat );
	}
	
	public virtual void PlasmaHit ( WeaponDamageInfo info )
	{
		ContinuousShotWeaponDamage( info, WeaponName.Bat );
	}
	
	/// <summary>
	/// Same burst handling as ChainsawCollision, but with no blood. The weapon given here is
	/// reported by the death animation.
	/// </summary>
	void ContinuousShotWeaponDamage( WeaponDamageInfo info, WeaponName weaponForDeath )
	{
		if( Hittable )	
		{
			mLastTimeGotBurned = Time.time;
			
			// Do critical hit
			if( info.CriticalHit )
			{
				GameParticleController.Instance.CriticalHit( info.Position );	
				info.Damage *= 2;
			}
			
			Damage( info.Damage );
			
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				
				StartJob( ContinuousShotWeaponDamageCo( weaponForDeath ), true, true, true );
				
				// Red overlay
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() );
			}
		}
	}
	
	/// <summary>
	/// Polls every frame until 0.3 s pass without a hit or energy runs out, then takes the death
	/// path or just clears the tint.
	/// </summary>
	IEnumerator ContinuousShotWeaponDamageCo( WeaponName weaponForDeath )
	{
		if( mCurrentEnergy > 0 )
		{
			while( mCurrentEnergy > 0 )
			{
				if( Time.time - mLastTimeGotBurned > 0.3f ) 
				{
					// Stop flickering red
					StopJob( mBlinkRedJobId );
					ActorBA.SetWholeMeshColor( Color.white );
					
					break;
				}
				
				yield return null;
			}
		}
		
		// Enemy is dead
		if( mCurrentEnergy <= 0 )
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			mIsGettingBurned = false;
		
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;

			StopAllJobs();

			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			StartJob( DeathAnimation( weaponForDeath, true, 0.2f, 0.05f ), true, true, true );
		}
		else
		{
			ActorBA.SetWholeMeshColor( Color.white );
			
			mIsGettingBurned = false;
		}
	}
	
	public override void MissileCollision( WeaponDamageInfo info )
	{
		// Damage falls off with distance from the blast. difDist = clamp(dist/2, 0, 1). With 40
		// damage, dist 1 gives 40 - 20 = 20, and any dist of 2 or more gives 0.
		float dist = Vector3.Magnitude( mTransform.position - info.Position );
		float difDist = Mathf.Clamp( dist / 2, 0, 1 );
		
		float finalDamage = info.Damage - ( info.Damage * difDist );
		// The cast truncates, so 19.9 becomes 19. This is applied before the Hittable check.
		Damage( (int)finalDamage, false );
		
		if( Hittable )
		{
			StartJob( Missile(), true, true, true );
		}
	}
	
	/// <summary>
	/// Acts only if the missile brought energy to zero; otherwise the job does nothing.
	/// </summary>
	protected override IEnumerator Missile()
	{
		// Missile just kills
		if( mCurrentEnergy <= 0 )
		{
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			
			mIsGettingBurned = false;
            StopAllJobs();
			StartJob( DeathAnimation( WeaponName.Bazooka, true, 0, 0 ), true, true, true );

			yield break;
		}
	}
	
	/// <summary>
	/// Runs once per death. It grants the achievement only the first time, reports the death, hides
	/// the boss bar and disables every collider, then plays three death clips with a shake and
	/// splat after the second. It then freezes the bones, flickers the renderer out and drops
	/// collectables.
	/// </summary>
	protected override IEnumerator DeathAnimation( WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist )
	{
		if(!DataManager.Instance.MrsSullivan)
		{
			DataManager.Instance.MrsSullivan = true;
			DataManager.Instance.EarnAchievement("grp.MrsSullivan", 100);
		}
		EnemyManagementSystem.Instance.Died( this );
		
		GameObject healthBar = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		healthBar.animation.Play("BossHealthHide");
		
		ActorBA.StopAll();
		mAnimation.Stop();
		WeaponCollider.enabled = false;
		EnemyCollider.enabled = false;
		// Deactivates the collider's GameObject as well as the component.
		EnemyCollider.gameObject.SetActive(false);
		ShotgunCollider.enabled = false;
		
		yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "death01", PlayMode.StopSameLayer ) ) );  
		yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "death02", PlayMode.StopSameLayer ) ) );
		
		God.Instance.ShakeCamera(0.5f, 0.1f);

		AudioController.Play("SullivanSplat");
		
		yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "death03", PlayMode.StopSameLayer ) ) );
		
		StopJob( mBlinkRedJobId );
		ActorBA.SetWholeMeshColor( Color.white );
		// Disabling the bone animation holds the last death pose during the flicker.
		ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
		
		yield return new WaitForSeconds( 1.5f );
		
		float interval = 0.15f;
		while(interval > 0f)
		{
			mRenderer.enabled = !mRenderer.enabled;
			yield return new WaitForSeconds(interval);
			
			// Time.deltaTime here is one frame's delta, not the waited interval. At 60 fps each
			// toggle cuts the interval by 0.3/60 = 0.005, so it takes about 30 toggles, roughly
			// 2.3 s, to reach zero.
			interval -= (0.15f / 0.5f) * Time.deltaTime;
		}
		mRenderer.enabled = false;
		
		if( mNavMeshAgent.hasPath )
		{
			mNavMeshAgent.Stop( true );
		}
		
		// Collectables drop only after the body has vanished.
		IssueCollectable();
	}
	
	/// <summary>
	/// Drives the walking states each frame. It turns animation motion into agent speed, flips
	/// facing from movement, and in Walk it refreshes the path, starts Attack in reach and starts
	/// rage when due. The motion node is zeroed at the end of every update that is not unloading.
	/// </summary>
	protected override void LateUpdate()
	{
		// Make sure we don't play an animation when the game ends
		if( Unloading )
		{
			return;
		}
		
		switch( mCurrentState )
		{
		case EnemyState.ControlledWalk:
			// Calculate the walk speed and label the animation for it
			Vector3 deltaLocal = mMotion.localPosition - mLastMotionPos;
			// if we're going to RIGHT, dont update, otherwise, ie are walking left, update, but then erase
			if(deltaLocal.x <= 0)
			{
				mLastMotionPos = mMotion.localPosition;
			}
			else
			{
				mLastMotionPos = mMotion.localPosition;
				deltaLocal = Vector3.zero;
			}
			
			// Nav agents works with velocity, so we'll use that
			if( Time.deltaTime != 0f )
			{
				// Converts per-frame motion to speed. For example, dx = -0.05 over 0.02 s gives
				// 2.5. The zero check avoids dividing by zero while paused.
				mNavMeshAgent.speed = Mathf.Abs( deltaLocal.x ) * ( 1 / Time.deltaTime );
			}
			
			// Turn
			if( !mIsSliding ) {
				if( mLastPos.x - mTransform.position.x > 0.01f )
				{
					// Facing is set by the sign of the x scale, and the y scale of 1.414214 is
					// kept. Moving left by more than 0.01 sets 1, and a next agent position more
					// than 0.01 to the right sets -1.
					mTransform.localScale = new Vector3(1, 1.414214f, 1);
				}
				else if( mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f )
				{
					mTransform.localScale = new Vector3(-1, 1.414214f, 1);
				}
			}
			
			// Set the position for our next update
			mLastPos = mTransform.position;
			
			break;
		case EnemyState.Walk:

			// Calculate the walk speed and label the animation for it
			deltaLocal = mMotion.localPosition - mLastMotionPos;
			// if we're going to RIGHT, dont update, otherwise, ie are walking left, update, but then erase
			if(deltaLocal.x <= 0)
			{
				mLastMotionPos = mMotion.localPosition;
			}
			else
			{
				mLastMotionPos = mMotion.localPosition;
				deltaLocal = Vector3.zero;
			}
			
			if( Time.deltaTime != 0f )
			{
				mNavMeshAgent.speed = Mathf.Abs( deltaLocal.x ) * ( 1 / Time.deltaTime );
			}
			
			// Update our destination when it's the time
			if( Time.time - mLastTimeSetPosition > TimeBetweenPathUpdates ) 
			{
				mLastTimeSetPosition = Time.time;
				
				if( mTransform.position.x < mPlayerTransform.position.x )
				{
					mNavMeshAgent.SetDestination( mPlayerTransform.position );
				}
				else
				{
					mNavMeshAgent.SetDestination( mPlayerTransform.position );
				}
			}
			
			// Going to look back
			if( !mIsSliding ) {
				if( mLastPos.x - mTransform.position.x > 0.01f )
				{
					mTransform.localScale = new Vector3(1, 1.414214f, 1);
				}
				else if( mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f )
				{
					mTransform.localScale = new Vector3(-1, 1.414214f, 1);
				}
			}

			// Set the position for our next update
			mLastPos = mTransform.position;
			
			// Could attack !
			if (IsPlayerCloseEnoughToAttack())
			{
				mIsWalking = false;
				
				// Change state to Attacking
				mCurrentState = EnemyState.Attacking;
				// Attack
				mAttackJobId = StartJob( Attack( false, 0 ), true, true, true );
			}
			
			// If it's time to get enraged, do it
			if( GetsEnragedAfterSomeTime &&
				Time.time - mLastTimeBecameEnraged > TimeToGetEnraged
				&& !mIsGettingEnraged
				)
			{
				// Replace color
				ActorBA.SetWholeMeshColor( Color.white );
				
				BecomeEnraged();
			}
			
			break;
		}
		
		// Zeroed after being read, so the next delta starts from the origin.
		mMotion.localPosition = Vector3.zero;
	}	
	
	/// <summary>
	/// Only one rage at a time. It does nothing while already enraged or rage-biting. The Hit state
	/// takes the boss out of LateUpdate's walk logic until GetEnraged sets Walk again.
	/// </summary>
	protected override void BecomeEnraged()
	{
		if( !mGotEnraged && !mIsDoingRageBite )
		{
			// Current state
			mCurrentState = EnemyState.Hit;
			
			// Stop nav agent
			mNavMeshAgent.speed = 0;
			if( mNavMeshAgent.hasPath )
			{
				mNavMeshAgent.Stop( true );
			}
			
			// Enrage enemy
			mGotEnraged = true;
			// Stays true while GetEnraged runs, which blocks LateUpdate from calling this again.
			mIsGettingEnraged = true;
			
			StopJob( mBlinkJobId );
			
			// Look at player and stop attack
			FacePlayer();
			StopJob( mAttackJobId );
			
			StopJob( mIdleJobId );
			StartJob( GetEnraged(), true, true, true );
		}
	}
	
	// Start random attack port
	protected override IEnumerator GetEnraged()
	{
		StopJob( mBlinkJobId );
		
		int rand = Random.Range( 0, 5 );
		
		switch( rand )
		{
		// Rage
		case 0:
		case 1:
		case 2:
			EnemyGenerator.IssueEnemies();
			
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "rage" ) ) );
			
			
			
			mCurrentState = EnemyState.Walk;
			mAnimation.Stop();
			PlayAnimation( WalkInRageAnim, PlayMode.StopSameLayer );
			mNavMeshAgent.Resume();

			// Only the in-progress flag is cleared. The Attack jump branch clears mGotEnraged
			// later.
			mIsGettingEnraged = false;
			
			break;
		// Attack variation 2
		case 3:
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			EnemyGenerator.IssueEnemies();
			
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails1" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails2" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "nails3" ) ) );
			
			mBlinkJobId = StartJob( EnemyBlink(), true, true, true );
			
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			mLastPos = mTransform.position;
			
			// Go to destination again
			if( mTransform.position.x < mPlayerTransform.position.x )
			{
				mNavMeshAgent.SetDestination( mPlayerTransform.position - mAttackingDistanceVec );
			}
			else
			{
				mNavMeshAgent.SetDestination( mPlayerTransform.position + mAttackingDistanceVec );
			}
			
			yield return null;
			
			mIsGettingEnraged = false;
			mGotEnraged = false;
			
			mLastTimeBecameEnraged = Time.time;
			
			// Resume nav agent
			mNavMeshAgent.Resume();
			
			// If player is not close check for walk
			if( !IsPlayerCloseEnoughToAttack() )
			{
				FacePlayer();
				
				mIsWalking = true;
				
				ActorBA.StopAll();
				mAnimation.Stop();
				
				PlayAnimation( WalkAnim, PlayMode.StopAll );
			}

			mCurrentState = EnemyState.Walk;	
			
			break;
		// Attack variation 3
		case 4:
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			EnemyGenerator.IssueEnemies();
			
			StopJob( mBlinkJobId );
			
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat1" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat2" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat3" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat4" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat5" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat6" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat7" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat8" ) ) );
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationAndWait( "meat9" ) ) );
			
			mBlinkJobId = StartJob( EnemyBlink(), true, true, true );
			
			PlayAnimation( IdleAnim, PlayMode.StopSameLayer );
			
			yield return new WaitForSeconds( Random.Range( MinTimeBetweenAttacks, MaxTimeBetweenAttacks ) );
			
			mLastPos = mTransform.position;
			
			// Go to destination again
			if( mTransform.position.x < mPlayerTransform.position.x )
			{
				mNavMeshAgent.SetDestination( mPlayerTransform.position - mAttackingDistanceVec );
			}
			else
			{
				mNavMeshAgent.SetDestination( mPlayerTransform.position + mAttackingDistanceVec );
			}
			
			yield return null;
			
			mIsGettingEnraged = false;
			mGotEnraged = false;
			
			mLastTimeBecameEnraged = Time.time;
			
			// Resume nav agent
			mNavMeshAgent.Resume();
			
			// If player is not close check for walk
			if( !IsPlayerCloseEnoughToAttack() )
			{
				FacePlayer();
				
				mIsWalking = true;
				
				ActorBA.StopAll();
				mAnimation.Stop();
				
				PlayAnimation( WalkAnim, PlayMode.StopAll );
			}

			mCurrentState = EnemyState.Walk;	
			
			break;
		}
	}
	
	protected override void IssueCollectable()
	{
		StartJob( IssueCollectableCo(), true, true, true );	
	}
	
	/// <summary>
	/// Drops 15 collectables around the torso, within ±1.4 in x and ±0.8 in z, 0.05 to 0.1 s apart,
	/// which takes about 0.75 to 1.5 s. It then removes the boss.
	/// </summary>
	IEnumerator IssueCollectableCo()
	{
		float randVal = 0;
		
		for(int i = 0; i < 15; i++)
		{
			randVal = Random.Range(0f, 1f);
			EnemyManagementSystem.Instance.InstantiateValuableCollectable( mTorsoTransform.position + new Vector3( Random.Range( -1.4f, 1.4f ), 0, Random.Range( -0.8f, 0.8f ) ) );
			
			yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
		}
		
		EnemyManagementSystem.Instance.GoneToHeaven( gameObject );

		// When no enemies remain, the camera restriction is lifted and the player's arrow movement
		// starts.
		if(!EnemyManagementSystem.Instance.AreEnemiesOnScreen())
		{
			mCamera.ResetTempRestriction(true);
			mPlayer.StartArrowMovement();
		}
	}
	
	void UpdateHealthBar()
	{
		// Casting both to float stops the fraction from truncating to 0 if they are integers. For
		// example, 300 of 1200 gives a fill of 0.25.
		mBossHealthBar.fillAmount = (float)CurrentEnergy() / (float)Energy;
	}


	
}
