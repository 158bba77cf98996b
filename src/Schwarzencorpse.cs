/*
 * Drives one heavy enemy type's reactions. It plays sounds and camera shake on animation triggers,
 * runs a timed attack coroutine, and routes each weapon hit to damage, a red flash and death
 * handling. Every hit path calls Damage and then checks mCurrentEnergy. At zero or below it
 * disables the three colliders, sets the KO state, stops all jobs and the nav agent, and starts
 * DeathAnimation. Chainsaw, bird and continuous-shot hits share mIsGettingBurned and
 * mLastTimeGotBurned, so a new watcher coroutine starts only while the flag is clear.
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;

public class Schwarzencorpse : Enemy
{		
	/// <summary>
	/// Id of the latest red-flash job, either the single blink or the looping one. It is
	/// overwritten on each hit and passed to StopJob when a continuous hit starts, when a watcher
	/// ends, at death, and on unload.
	/// </summary>
	private long mBlinkRedJobId;
	
	#region Start
	/// <summary>
	/// Inherited.
	/// </summary>
	protected override void	Start ()
	{
		base.Start();
	
		// Registers TriggerFired so user triggers from this actor's bone animation reach the sound
		// and shake switch below.
		ActorBA.RegisterUserTriggerDelegate( new UserTriggerDelegate( TriggerFired ) );
	}
	#endregion
	
	#region TriggerFired
	/// <summary>
	/// Triggers the fired.
	/// </summary>
	/// <param name='triggerEvent'>
	/// Trigger event.
	/// </param>
	protected virtual void TriggerFired( UserTriggerEvent triggerEvent )
	{
		// Dispatches on the animation name, and for the two multi-stage attacks also on the
		// trigger's frame. Frames that are not listed do nothing.
		switch( triggerEvent.animationName )
		{
			case "walk": 
				AudioController.Play( "HeavyFootstep" ); 
				God.Instance.ShakeCamera( 0.05f, 0.05f );
			break;
			
			case "attack00":
				switch(triggerEvent.frame)
				{
				case 5:
					AudioController.Play( "Rip00" );
					break;
				case 12:
					AudioController.Play( "Rip01" );
					break;
				case 22:
					AudioController.Play( "Rip02" );
					break;
				}
				break;
			
			case "attack02":
				AudioController.Play( "HeavyBash" ); 
				God.Instance.ShakeCamera( 0.05f, 0.05f );
				break;
			
			case "attack03":
				switch(triggerEvent.frame)
				{
					case 0:
						AudioController.Play( "Rip01" ); 
						break;
					case 10:
						AudioController.Play( "Rip00" ); 
						break;
				}
				break;
			
			
			// The fall and the two death animations reuse the footstep sound and the same 0.05
			// camera shake.
			case "falldown02":
			case "death02":
			case "death03":
				AudioController.Play( "HeavyFootstep" ); 
				God.Instance.ShakeCamera( 0.05f, 0.05f );
				break;
			
		}		
	}
	#endregion	
	
	#region Attack
	/// <summary>
	/// Attack.
	/// </summary>
	/// <param name='overrideXDistance'>
	/// Override x distance.
	/// </param>
	protected override IEnumerator Attack( bool noPreAttackLoop, float overrideXDistance )
	{	
		// Records whether the player was down on entry. That flag alone decides the random extra
		// delay after the wait.
		bool waited = mPlayer.IsKO();
		// While the player is KO, the enemy stands idle with its nav agent halted at zero speed.
		// It then polls every 0.2 s until the player recovers.
		if (mPlayer.IsKO()) {
			PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
			mCurrentState = EnemyState.Idle;
			if (mNavMeshAgent.hasPath) mNavMeshAgent.Stop();
			mNavMeshAgent.speed = 0f;
		}
		while (mPlayer.IsKO()) {
			yield return new WaitForSeconds(0.2f);
		}
		if (waited) {
			// After waiting out a KO, adds a random delay between 0 and MaxWaitToAttackTime before
			// the distance check.
			yield return new WaitForSeconds(Random.Range(0f, MaxWaitToAttackTime));	
		}
		
		// Out of range: the enemy turns, resumes walking, and ends the coroutine without
		// attacking.
		if (!IsPlayerCloseEnoughToAttack(0))
		{
			FacePlayer();
			mIsWalking = true;
			mNavMeshAgent.Resume();	
			ActorBA.StopAll();
			PlayAnimation( WalkAnim , PlayMode.StopAll );
			mCurrentState = EnemyState.Walk;
			yield break;	
		}
		
		// In range: the state becomes Attacking and the agent is frozen before the wind-up
		// animations start.
		mCurrentState = EnemyState.Attacking;
		mNavMeshAgent.speed = 0F;
		
		if( mNavMeshAgent.hasPath == true)
		{
			mNavMeshAgent.Stop(true);	
		}
		
		FacePlayer();
		PlayAnimations(PreAttackAnim,PlayMode.StopAll);
		
		// Waits out the combined length of the pre-attack animations by polling Time.time each
		// frame. It then holds the loop animation for PreAttackLoopTime seconds.
		float animTime = GetAnimationsTime ( PreAttackAnim );
		float lastTime = Time.time;
		
		while( Time.time-lastTime  < animTime  )
		{
			yield return null;	
		}
		
		PlayAnimation(PreAttackLoopAnim,PlayMode.StopAll);
		
		lastTime = Time.time;
		while( Time.time-lastTime < PreAttackLoopTime )
		{
			yield return null;
		}	
	
		
			
		// Range is checked again after the wind-up, using overrideXDistance, so a player who moved
		// away during it takes no hit.
		if( IsPlayerCloseEnoughToAttack( overrideXDistance ) )
		{
			// Damage is scaled by half the difficulty excess: with mDifficultyFactor 1 it is
			// BiteEnergy, and with 2 it is 1.5 × BiteEnergy. The push vector uses this enemy's
			// negated x scale together with the player's y and z scale.
			mPlayer.SmashEvent( BiteEnergy * (1f + ((mDifficultyFactor - 1f) / 2f) ), new Vector3(-mTransform.localScale.x,mPlayerTransform.localScale.y,mPlayerTransform.localScale.z) );	
		}

		// Blocks until the attack animations finish, then returns to idle through a new job.
		yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationsAndWait(AttackAnim,PlayMode.StopAll) , true , true ) );	
		
		mNavMeshAgent.speed = 0F;
		StartJob( Idle() , true , true, true );
	}		
	#endregion
	
	#region MeleeHit
	/// <summary>
	/// Melees the hit.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public override void MeleeHit(WeaponDamageInfo info)
	{
		// Returns before any facing or damage change when AbleToRespond reports false.
		if( AbleToRespond() == false ) { return; }
		
		// Sets the x scale to the negation of the player's x scale. The y scale is fixed at
		// 1.414214.
		mTransform.localScale = new Vector3(mPlayerTransform.localScale.x*-1, 1.414214f, 1.0f);
		
		Vector3 pos = info.Position;
		if( Hittable == true )
		{
			mBlinkRedJobId = StartJob( SingleBlinkRed() , true , true , true );
			
			// The effect position is moved by the collider width against the player's facing, plus
			// MeleeHitOffset. For example, player scale x 1, collider size 0.5 and offset x 0.1
			// give pos.x − 0.4.
			pos.x += mColliderXSize*mPlayerTransform.localScale.x*-1+MeleeHitOffset.x;
			pos.y += MeleeHitOffset.y;
			pos.z += MeleeHitOffset.z;
			
			if (!info.CriticalHit) {
				
				// Plasmagun hits leave no blood drops. In LoveMode the love effect replaces the
				// melee particles.
				if (info.Weapon != WeaponName.Plasmagun) {
					StartJob( BloodDrops( info.HitType , info.Weapon == WeaponName.Club , true , false ) , true , true , true );	
				}
				
				if (!mPlayer.LoveMode) {
					GameParticleController.Instance.MeleeHit( pos , mTorsoTransform );	
				} else {
					GameParticleController.Instance.LoveHit( pos );	
				}
			}
			else
			{
				if (info.Weapon != WeaponName.Plasmagun) {
					StartJob( BloodDrops( info.HitType , info.Weapon == WeaponName.Club , true , false ) , true , true , true );	
				}
				
				if (!mPlayer.LoveMode) {
					GameParticleController.Instance.CriticalHit( pos );	
				} else {
					GameParticleController.Instance.LoveHit( pos );	
				}
				// Critical hits double the damage after the effects and before Damage is applied,
				// so 15 becomes 30.
				info.Damage *= 2;
			}
			
			HitSound(info.Weapon);
			Damage( info.Damage , true );
			
			// Energy at or below zero after Damage starts the death sequence, with the colliders
			// switched off first.
			if( mCurrentEnergy <= 0 )
			{
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				mCurrentState = EnemyState.KO;
				
				// KO and Downward hit types count as an execution. An execution adds critical
				// particles and is passed to DeathAnimation as its KOMove flag.
				bool executed = info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward;
				if( executed )
				{
					GameParticleController.Instance.CriticalHit( pos );
				}
				
				
				mCurrentState = EnemyState.KO;
				StopAllJobs();
				
				mNavMeshAgent.speed = 0F;
				if( mNavMeshAgent.hasPath == true)
				{
					mNavMeshAgent.Stop(true);	
				}
				
				
				
				// Resets the tint to white, since StopAllJobs may have stopped a blink job while
				// the mesh was red.
				ActorBA.SetWholeMeshColor( Color.white );
				
				// DeathAnimation uses the 0.25 shake time and 0.1 distance only when the chosen
				// death shakes the camera.
				StartJob(	this.DeathAnimation(info.Weapon, executed, .25f, .1f) , true , true , true );
			}
			else
			{
				// For a surviving enemy, power grows as the player gets closer. With xDelta 0.15
				// and player scale x 1 it is 3.6 × 0.5 × −1 = −1.8; at 0.65 or more it is zero.
				float xDelta = GetPlayerXDelta();
				
				float power = 0;
				if( xDelta <= 0.65f )
				{
					power = 3.6f*(0.65f-xDelta)*(mPlayerTransform.localScale.x*-1);
				}
				else
				{
					power = 0;	
				}
			}				
		}
	}
	#endregion
	
	#region ParticleHit
	/// <summary>
	/// Handles bullet-style hits like MeleeHit, but with a fixed effect offset, particles only on
	/// critical hits, and true always passed as KOMove.
	/// </summary>
	public override void ParticleCollision( WeaponDamageInfo info )
	{
		if( AbleToRespond() == false ) { return; }
		
		Vector3 pos = info.Position;
		if( Hittable == true )
		{
			mBlinkRedJobId = StartJob( SingleBlinkRed() , true , true , true );
			
			pos.x += mColliderXSize*mPlayerTransform.localScale.x*-1;
			pos.y += 0.6f;
			pos.z += -0.1f;
			
			if (info.CriticalHit) {
				GameParticleController.Instance.CriticalHit( pos );
				info.Damage *= 2;
			}
			AudioController.Play("Bullet Hit");
			Damage( info.Damage , true );
			
			
			if( mCurrentEnergy <= 0 )
			{	
				mNavMeshAgent.speed = 0F;
				if( mNavMeshAgent.hasPath == true)
				{
					mNavMeshAgent.Stop(true);	
				}
				
				
				
				StopAllJobs();
				
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				mCurrentState = EnemyState.KO;
				
				// Turns to the player before dying, whereas the melee path sets its facing at
				// entry.
				FacePlayer();
				
				
				ActorBA.SetWholeMeshColor( Color.white );
				
				StartJob(	this.DeathAnimation(info.Weapon, true, 0.2f, 0.05f) , true , true , true );
			
				
			}
			else
			{
				StartJob( BloodDrops( info.HitType , true , true , true ) , true , true , true );
				
				// A surviving enemy plays FireblendAnim directly on the Unity animation component,
				// unless mIsDoingRageBite is set.
				if (!mIsDoingRageBite) ActorBA.animation.Play(FireblendAnim);
			}
			
			
				
		}
	}
	
	
	#endregion
	#region ChainsawCollision
	/// <summary>
	/// Chainsaw event that controls getting chainsawed
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public override void ChainsawCollision(WeaponDamageInfo info)
	{
		// Each contact refreshes mLastTimeGotBurned. The first contact of a burst also starts the
		// Chainsaw watcher.
		if (Hittable == true)
		{
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit) {
				GameParticleController.Instance.CriticalHit( info.Position );
				info.Damage *= 2;
			}
			
			Damage( info.Damage , true );
			StartJob( BloodDrops( info.HitType , true , true , false ) , true , true , true );
			if (!mIsGettingBurned) {
				mIsGettingBurned = true;
				StartJob( Chainsaw() , true , true , true );	
				// The old blink is stopped before the looping BlinkRed starts, so only one flash
				// job writes colours.
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() , true , true , false );
			}
			
		}
	}
	
	
	/// <summary>
	/// Controller for getting chainsawed
	/// </summary>
	protected override IEnumerator Chainsaw()
	{	
		// Plays a hit sound every 0.1 s while energy remains. Once 0.3 s pass with no new contact,
		// it stops the blink and leaves the loop.
		if (mCurrentEnergy > 0) {
			
			PlayAnimation(SpecialMoveHitAnim, PlayMode.StopSameLayer);
			
			while(mCurrentEnergy > 0) {
				if (Time.time - mLastTimeGotBurned > 0.3f) {
					StopJob(mBlinkRedJobId);
					break;
				}
				AudioController.Play( "Bullet Hit" );
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		// If energy ran out, the usual death steps run with Chainsaw as the killing weapon.
		// Otherwise the flag is cleared, so the next contact starts a new watcher.
		if (mCurrentEnergy <= 0) {
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			
			mNavMeshAgent.speed = 0F;
			if( mNavMeshAgent.hasPath == true)
			{
				mNavMeshAgent.Stop(true);	
			}
			
			StartJob(this.DeathAnimation(WeaponName.Chainsaw, true, 0.2f, 0.05f) , true , true , true );
		}
		else {
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}
	}
	#endregion	
	
	#region BirdHit
	/// <summary>
	///  public function for when this zombie is hit by the bird
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public virtual void BirdHit(WeaponDamageInfo info)
	{
		// Follows the same flow as ChainsawCollision, with Bird as the watcher coroutine.
		if (Hittable == true)
		{
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit) {
				GameParticleController.Instance.CriticalHit( info.Position );
				info.Damage *= 2;
			}
			
			Damage( info.Damage , true );
			StartJob( BloodDrops( info.HitType , true , true , false ) , true , true , true );
			if (!mIsGettingBurned) {
				mIsGettingBurned = true;
				StartJob( Bird() , true , true , true );	
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() , true , true , false );
			}
			
		}
	}
	
	
	/// <summary>
	/// Gets destroyed by the bird
	/// </summary>
	protected override IEnumerator Bird ()
	{
		if (mCurrentEnergy > 0) {
			
			PlayAnimation(SpecialMoveHitAnim, PlayMode.StopSameLayer);
			
			
			// Polls every frame rather than every 0.1 s, and plays no sound.
			while(mCurrentEnergy > 0) {
				if (Time.time - mLastTimeGotBurned > 0.3f) {
					StopJob(mBlinkRedJobId);
					break;
				}
				yield return null;
			}
		}
		
		if (mCurrentEnergy <= 0) {
			
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			mNavMeshAgent.speed = 0F;
			if( mNavMeshAgent.hasPath == true)
			{
				mNavMeshAgent.Stop(true);	
			}
		
			StartJob(this.DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f) , true , true , true );
		}		
		else {
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}
	}
	#endregion
	#region BlinkRed
	/// <summary>
	/// Shows one red flash of 0.034 s, then white, about 0.068 s in total.
	/// </summary>
	private IEnumerator SingleBlinkRed()
	{
		Color red = Color.red;
		Color white = Color.white;
		ActorBA.SetWholeMeshColor(red);
		yield return new WaitForSeconds(0.034f);
		ActorBA.SetWholeMeshColor(white);
		yield return new WaitForSeconds(0.034f);
	}
	/// <summary>
	/// Blinks the red.
	/// </summary>
	private IEnumerator BlinkRed()
	{
		Color red = Color.red;
		Color white = Color.white;
		// Never ends on its own. It runs until StopJob is called with mBlinkRedJobId, and the
		// watchers then set the colour back to white.
		while (true) {
			ActorBA.SetWholeMeshColor(red);
			yield return new WaitForSeconds(0.034f);
			ActorBA.SetWholeMeshColor(white);
			yield return new WaitForSeconds(0.034f);
		}
	}
	#endregion
	#region AirHit
	/// <summary>
	/// Hit while aerial
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public override void AirHit( WeaponDamageInfo info )
	{
		// Aerial hits are handled exactly as melee hits.
		MeleeHit( info );
	}
	#endregion
	#region FlameCollision
	/// <summary>
	/// << Flamethrower event >>
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public override void FlamethrowerCollision(WeaponDamageInfo info)
	{
		// Flamethrower and plasma share the continuous path. Both report Bat as the killing
		// weapon, so DeathAnimation takes its blown-away branch.
		ContinuousShotWeaponDamage(info, WeaponName.Bat);
	}
	
	
	/// <summary>
	/// << Gets destroyed by plasma >>
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public virtual void PlasmaHit( WeaponDamageInfo info )
	{
		ContinuousShotWeaponDamage( info , WeaponName.Bat );
		
	}
	#endregion
	
	#region ContinuousShotWeaponDamage
	/// <summary>
	/// Works like ChainsawCollision but without blood drops. weaponForDeath is carried into the
	/// watcher and from there into DeathAnimation.
	/// </summary>
	private void ContinuousShotWeaponDamage(WeaponDamageInfo info, WeaponName weaponForDeath)
	{
		if (Hittable == true)
		{
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit) {
				GameParticleController.Instance.CriticalHit( info.Position );
				info.Damage *= 2;
			}
			
			Damage( info.Damage , true );
			if (!mIsGettingBurned) {
				mIsGettingBurned = true;
				StartJob( ContinuousShotWeaponDamageCo(weaponForDeath) , true , true , true );
				StopJob( mBlinkRedJobId );
				mBlinkRedJobId = StartJob( BlinkRed() , true , true , false );
			}
			
		}
	}
	
	
	private IEnumerator ContinuousShotWeaponDamageCo(WeaponName weaponForDeath)
	{
		if (mCurrentEnergy > 0) {
			
			// Waits frame by frame until energy is gone or 0.3 s pass without contact. No hit
			// animation or sound is played.
			while(mCurrentEnergy > 0) {
				if (Time.time - mLastTimeGotBurned > 0.3f) {
					StopJob(mBlinkRedJobId);
					break;
				}
				yield return null;
			}
		}
		
		if (mCurrentEnergy <= 0) {
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			mNavMeshAgent.speed = 0F;
			if( mNavMeshAgent.hasPath == true)
			{
				mNavMeshAgent.Stop(true);	
			}
			StartJob(this.DeathAnimation(weaponForDeath, true, 0.2f, 0.05f) , true , true , true );
		}		
		else {
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}
	}
	#endregion
	#region MissileCollision

	/// <summary>
	/// Missile hit; damage falls off with the distance to the impact.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	public override void MissileCollision (WeaponDamageInfo info)
	{
		// Damage falls linearly to zero at 2 units. Distance 0.5 gives falloff 0.25 and keeps 75%
		// of info.Damage; 2 or more keeps none.
		float distance = Vector3.Magnitude(mTransform.position - info.Position);
		
		float falloff = Mathf.Clamp(distance / 2, 0, 1);
		
		float damage = info.Damage - (info.Damage * (falloff));
		
		// Damage is applied before the Hittable check, with false as the second argument, unlike
		// the other hit paths.
		Damage( (int)damage , false );
		
		if (Hittable == true)
		{
			StartJob( Missile() , true , true , true );
		}
	}
	
	
	protected override IEnumerator Missile()
	{
		// Acts only when energy is already gone. The 0 shake values mean the forced KO death below
		// shakes the camera by nothing.
		if (mCurrentEnergy <= 0)
		{
			if( mNavMeshAgent.hasPath == true)
			{
				mNavMeshAgent.Stop(true);	
			}
			
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			
			mIsGettingBurned = false;
			StopAllJobs();
			
			StartJob(this.DeathAnimation(WeaponName.Bazooka, true, 0, 0) , true , true , true );
			yield break;
		}
	}
	#endregion
	#region Death
	/// <summary>
	/// Death animation
	/// </summary>
	/// <param name='weapon'>
	/// Weapon that killed this enemy.
	/// </param>
	/// <param name='KOMove'>
	/// if true will be the big KO move, else it will be regular death.
	/// </param>
	protected override IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
	{
		// Notifies the manager first. It then picks one death entry, plays it to the end, flickers
		// the renderer out, issues a collectable and hands the object back.
		EnemyManagementSystem.Instance.Died( this );
		
		int rand = 0;
		
		float distToPlayer = Vector3.Distance(mTransform.position, mPlayerTransform.position);
		
		bool higherImpact = false;
		
		ActorBA.StopAll();
		mAnimation.Stop();
		WeaponCollider.enabled = false;
		EnemyCollider.enabled = false;
		ShotgunCollider.enabled = false;
		
		
		// Plasmagun and Club always pick a random KODeaths entry and skip the per-entry sound,
		// splat and effect flags.
		if (weapon == WeaponName.Plasmagun || weapon == WeaponName.Club)
		{
			HitSound( weapon );
			AudioController.Play( "Hiss" );
			if (KOMove == true) {
				God.Instance.ShakeCamera( camShakeTime, camShakeDist );			
			}
			Hittable = false;
			mIsKO = true;
			
			rand = Random.Range(0, KODeaths.Length);
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationsAndWait( KODeaths[rand].AnimationNames , PlayMode.StopAll ) , true , true ) );
		}
		else
		{
			// Bazooka and Bird force KOMove and pick high or low impact 50/50. rand stays 0, so
			// the offset subtraction below makes it negative whenever KODeaths is not empty, and
			// it is redrawn in the chosen list.
			if (weapon == WeaponName.Bazooka || weapon == WeaponName.Bird)
			{
				int askTheRand = Random.Range(0,2);
				if (askTheRand < 1) {
					KOMove = true;
					higherImpact = true;
				}
				else if (askTheRand < 2) {
					KOMove = true;
					higherImpact = false;
				}
			}
				
			
			else if (weapon == WeaponName.Chainsaw)
			{
				// Chainsaw splits one in three each between high impact, low impact, and a chopped
				// death, the last by relabelling the weapon as Katana.
				int askTheRand = Random.Range(0,3);
				if (askTheRand < 1) {
					KOMove = true;
					higherImpact = true;
				}
				else if (askTheRand < 2) {
					KOMove = true;
					higherImpact = false;
				}
				else {
					weapon = WeaponName.Katana;
					KOMove = true;
					rand = Random.Range( 0, KODeaths.Length + ChoppedDeaths.Length );
				}
			}
			else if (weapon == WeaponName.Axe || weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword)
			{
				// Bladed weapons draw across KODeaths plus ChoppedDeaths one time in three, and
				// otherwise only from the ChoppedDeaths part of that range. KOMove keeps the
				// caller's value, so false lets a low index select KODeaths.
				if (Random.Range(0, 3) < 1) {
					rand = Random.Range( 0, KODeaths.Length + ChoppedDeaths.Length );
				} else {
					rand = Random.Range( KODeaths.Length, KODeaths.Length + ChoppedDeaths.Length );
				}
			}
				
			//Blown Away
			else
			{
				// Other weapons: within 1.6 units high impact is twice as likely. Farther away low
				// impact is twice as likely, and that case also clears KOMove so a low index can
				// select KODeaths.
				if (distToPlayer < 1.6f) {
					if( Random.Range(0,3) < 2 ) {
						rand = Random.Range( 0, KODeaths.Length + HigherImpactBlownDeaths.Length );
						higherImpact = true;
					} else {
						rand = Random.Range( 0, KODeaths.Length + LowerImpactBlownDeaths.Length );
						higherImpact = false;
					}
				}
				else {
					if( Random.Range(0,3) < 2 ) {
						KOMove = false;
						rand = Random.Range( 0, KODeaths.Length + LowerImpactBlownDeaths.Length );
						higherImpact = false;
					} else {
						rand = Random.Range( 0, KODeaths.Length + HigherImpactBlownDeaths.Length );
						higherImpact = true;
					}
				}
			}
			
			DeathAnimation[] deaths;
			// Indices below KODeaths.Length select KODeaths only when KOMove is false. Otherwise
			// the KODeaths offset is subtracted: with KODeaths 3 and ChoppedDeaths 4, rand 5 gives
			// ChoppedDeaths[2].
			if (rand < KODeaths.Length && KOMove == false ) {
				deaths = KODeaths;
			} else {
				if (weapon == WeaponName.Axe || weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword) {
					deaths = ChoppedDeaths;
					rand -= KODeaths.Length;
				} else {
					if (higherImpact == true) {
						deaths = HigherImpactBlownDeaths;

					} else {
						deaths = LowerImpactBlownDeaths;
					}
					
					rand -= KODeaths.Length;
				}
				
				// A negative index means the draw fell in the KODeaths part while KOMove was true,
				// so a fresh index is drawn in the chosen list.
				if (rand < 0) {
					if (weapon == WeaponName.Axe || weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword) {
						rand = Random.Range(0, ChoppedDeaths.Length);
					} else if (higherImpact == true) {
						rand = Random.Range(0, HigherImpactBlownDeaths.Length);
					} else {
						rand = Random.Range(0, LowerImpactBlownDeaths.Length);
					}
				}
				
				// Only deaths taken from the chopped or blown lists with KOMove set shake the
				// camera.
				if (KOMove) {
					God.Instance.ShakeCamera( camShakeTime, camShakeDist );			
				}
			}
			
			
			Hittable = false;
			mIsKO = true;
			
			// Clamps the index into the bounds of the chosen list.
			if (rand < 0) {
				rand = 0;	
			}
			else if (rand > deaths.Length - 1) {
				rand = deaths.Length - 1;	
			}
			// Sound, blood splats and effects come from the flags on the chosen entry.
			if (deaths[rand].DeathSound) {
				DeathSound( weapon );
			}
			if (deaths[rand].DoBloodSplats) {
				DeathBloodSplats();
			}
			if (deaths[rand].DoBloodEffects) {
				PlayBloodEffects( deaths[rand].BloodEffects );
				PlayParticleEffects( deaths[rand].ParticleEffects );
			}
			
			yield return StartCoroutine( StartJobAsCoroutine( PlayAnimationsAndWait( deaths[rand].AnimationNames , PlayMode.StopAll ) , true , true ) );
		}
		
		// After the animation, stops the blink, restores white and disables the BoneAnimation
		// component.
		StopJob( mBlinkRedJobId );
		ActorBA.SetWholeMeshColor( Color.white );
		ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
		
		// After 1.5 s the renderer toggles with a shrinking interval. It starts at 0.15 s and
		// loses 0.3 × deltaTime per toggle, so at 60 fps it drops 0.005 each time and lasts about
		// 30 toggles.
		yield return new WaitForSeconds(1.5f);
		float interval = 0.15f;
		while (interval > 0)
		{
			mRenderer.enabled = !mRenderer.enabled;
			yield return new WaitForSeconds(interval);	
			interval -= 0.3f * Time.deltaTime; 	
		}
		
		mRenderer.enabled = false;
		
		if( mNavMeshAgent.hasPath == true)
	    {
	        mNavMeshAgent.Stop(true);	
	    }

		// The collectable is issued and GoneToHeaven is called only after the flicker ends.
		IssueCollectable();
		
		EnemyManagementSystem.Instance.GoneToHeaven( gameObject );
	}
	#endregion
	/// <summary>
	/// Stops the blink job before the base teardown.
	/// </summary>
	public override void UnloadEverything()
	{
		StopJob( mBlinkRedJobId );
		
		base.UnloadEverything();
	}
}
