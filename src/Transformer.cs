using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
					
/// <summary>
/// Boss enemy built on Enemy. Attacks alternate between a spinning-arms chase and a fly-and-smash,
/// helpers are spawned from EnemyGenerator, and the look switches from the "_t1" animation set to
/// "_t2" once energy drops to half.
/// </summary>
public class Transformer : Enemy
{
	public float WalkSpeed = 1f; 	// Debug walk speed 
	public float FlightSpeed = 1f; 	// Debug flight speed

	public BossEnemyGenerator EnemyGenerator;

	public ParticleSystem TakeoffRight;
	public ParticleSystem TakeoffLeft;
	public ParticleSystem Land;

	private long mBlinkRedJobId;

	private UIFilledSprite mBossHealthBar;
	private int mPlayerLayerMask; 

	// The current animation being played, will be either:
	// idle, rotating_loop, stop_rotating, or takeoff, flying_loop, smash
	private string mCurrentAnimation; 
	
	// The current animation state of the robot. 
	// This is how we know which variant of the above animations to play. 
	// States have a "_t1" or "_t2" appended.
	// For example: if the mCurrentAnimation is "idle" and the mCurrentAnimationState is "t1" then we should play "idle_t1". 
	private string mCurrentAnimationState; 

	// How much energy the transformer starts with
	private int mInitialEnergy; 

	protected override void Awake() 
	{
		base.Awake();
		
		// Hardcoded way to grab the child transform
		mTorsoTransform = mTransform.Find(ActorBA.name + "/Root/motion/body/fridge");
		mHeadTransform = mTransform.Find(ActorBA.name + "/Root/motion/body/radio");
	}
	
	protected override void Start() 
	{
		base.Start();

		ActorBA.RegisterUserTriggerDelegate(TriggerFired);

		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>(); 

		CurrentEnergyCallbacks += UpdateHealthBar; 

		mBossHealthBar = GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<UIFilledSprite>(); 
		mBossHealthBar.fillAmount = 1f; 
		
		mPlayerLayerMask = 1 << mPlayer.gameObject.layer;

		EnemyGenerator.Boss = this; 
	}

	// For now, this really just handles the SoundAction triggers for the robot. 
	protected virtual void TriggerFired(SmoothMoves.UserTriggerEvent triggerEvent) {
		switch (triggerEvent.animationName) {
		case "join": 
			switch (triggerEvent.frame) {
			case 5: 		// Hand finger twitch
			case 9: 		// Hand finger twitch
			case 10: 		// Hand finger twitch
			case 53: 		// Hand finger twitch
			case 56: 		// Hand finger twitch
			case 23: 		// Legs servos
			case 29:
			case 36: 		// Legs servos
			case 42:
			case 49: 		// Legs servos
			case 63: 		// Legs servos
			case 77: 		// Legs servos
			case 83:
			case 86: 		// Tail finger twitch
			case 90: 		// Legs servos
			case 98: 		// Tail finger twitch
			case 104: 		// Legs servos
			case 109:		// Hand finger twitch
			case 111:		// Hand finger twitch
			case 115: 		// Legs servos
				AudioController.Play("Servo");
				break; 

			case 16: 		// Joint servos
				AudioController.Play("Toc");
				break; 

			case 27: 		// Eye movement
			case 44: 		// Eye movement
			case 101: 		// Eye movement
				AudioController.Play("LargerToc"); 
				break; 
			}
			break; 
		

		case "start_rotating_t1":
		case "start_rotating_t2":
			AudioController.Play("Servo"); 
			break; 

		case "stop_rotating_t1":
		case "stop_rotating_t2":
			AudioController.Play("Servo");
			break; 
		}
	}

	//--------------------------------------------------------------
	// Transformer's idle animation: one foot tapping the other
	public void PlayIdleAnim()
	{
		PlayAnimation("idle_t1");
	}

	//--------------------------------------------------------------
	// Transformer's idle animation before joining: Just bobbing up and down
	public void PlayPreJoinIdleAnim(){
		PlayAnimation("idle prejoin");
	}
	
	public IEnumerator JoinAnimation(){
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("join")));
	}
	
	
	//--------------------------------------------------------------
	// Transformer's idle animation
	protected override IEnumerator Idle(){
		mCurrentState = EnemyState.Idle; 
		mGotEnraged = false;
		// Range(0,3) returns 0, 1 or 2, so helpers are issued on two rolls in three.
		int rand = UnityEngine.Random.Range(0,3);
		if(rand >= 1) EnemyGenerator.IssueEnemies();
		
		// Start idling
		mCurrentAnimation = IdleAnim;
		// mCurrentAnimation holds the base name without its suffix so that TransitionT1toT2 can
		// look up the matching t2 clip.
		PlayAnimation(IdleAnim + "_" + mCurrentAnimationState);

		yield return new WaitForSeconds(UnityEngine.Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));

		//.. then it finds a destination to move it's navmesh agent, so it can approach the player for melee hit attacking
		mLastPos = mTransform.position;
		if(mTransform.position.x < mPlayerTransform.position.x){
			Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
			mNavMeshAgent.SetDestination(destination);	
		}else{
			Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
			mNavMeshAgent.SetDestination(destination);
		}
		
		// Range(0,2) returns 0 or 1, giving an even split between the two attacks.
		int r = UnityEngine.Random.Range(0, 2);
		
		// then after some seconds we launch one of the attacks
		//....... Fly Attack .......
		if(r == 0){
			StartJob(FlyAttack(), true, true, true);
			
		}
		//....... Moving Arms Attack ........
		else {
			StartJob(MovingArmsAttack(), true, true, true);
		}
	}
	
	//--------------------------------------------------------------
	// A melee attack: it moves it's arms very fast and he tracks the player, chasing him/her for as long as he can
	private IEnumerator MovingArmsAttack(){
		FacePlayer();
		
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("start_rotating_" + mCurrentAnimationState)));

		mCurrentAnimation = "rotating_loop"; 
		PlayAnimation("rotating_loop_" + mCurrentAnimationState); 

		AudioObject ao00 = AudioController.Play("TransformerWhoosh");

		AudioObject ao01 = AudioController.Play("TransformerWhoosh", 1f, 0.125f);
		
		float TimeChasing = 0f;
		
		mNavMeshAgent.speed = WalkSpeed;
		mNavMeshAgent.Resume();
		
		
		mLastPos = mTransform.position;
		while(true){
			if(Time.time - mLastTimeSetPosition > TimeBetweenPathUpdates){
				mLastTimeSetPosition = Time.time;
				
				// Updates where the enemy should move at this point in time, keeping a minimum distance from it's enemy
				if(mTransform.position.x < mPlayerTransform.position.x){
					mNavMeshAgent.SetDestination(mPlayerTransform.position);
				}
				else{
					mNavMeshAgent.SetDestination(mPlayerTransform.position);
				}
			}
			
			if(!mIsSliding){			
				//Rotates according to the move direction
				if(mLastPos.x - mTransform.position.x > 0.01f){
					// The X sign mirrors the sprite. Y is scaled by about the square root of 2
					// every time the facing is set, so any change to this scale must be copied to
					// every assignment in both attack loops.
					mTransform.localScale = new Vector3(1f, 1.414214f, 1f);
				}
				else if(mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f){
					mTransform.localScale = new Vector3(-1f, 1.414214f, 1f);
				}
			}
			mLastPos = mTransform.position;
			
			//If it is close enough to the player, it hits him and finishes this attack loop
			if(IsPlayerCloseEnoughToAttack()){
				// X points opposite to the boss's facing, while Y and Z take the player's own
				// scale.
				Vector3 dir = new Vector3(mTransform.localScale.x * -1f, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z);
				mPlayer.SmashEvent(BiteEnergy, dir);
				mNavMeshAgent.Stop();
				mNavMeshAgent.speed = 0f;
				// Whoosh sounds stop only after this one-second pause, so they keep playing over
				// the hit.
				yield return new WaitForSeconds(1f);
				AudioController.Stop("TransformerWhoosh");
				
				break;
			}
			
			TimeChasing += Time.deltaTime;
			
			//It also gives up chasing the player after some time
			if(TimeChasing >= 5f){				
				AudioController.Stop("TransformerWhoosh");
				mNavMeshAgent.Stop();
				mNavMeshAgent.speed = 0f;
				break;
			}
			yield return null;
		}
	
		//The loop finished, so let's play the stop rotating animation, and then it goes back to idle
		mCurrentAnimation = "stop_rotating";
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("stop_rotating_" + mCurrentAnimationState)));

		StartJob(Idle(), true, true, true);
	}

	//--------------------------------------------------------------
	// This melee attack consists on it flying above the player, and then it falls to the ground for smashing him
	private IEnumerator FlyAttack(){
		FacePlayer();
		
		AudioController.Play("FlightTakeoff");
		AudioController.Play("FlightLoop", 1f, 1.271f);
		TakeoffLeft.Play();
		TakeoffRight.Play();

		//Deactivates the colliders so it can't receive damages while flying
		WeaponCollider.enabled = false;
		ShotgunCollider.enabled = false;
		EnemyCollider.enabled = false;
		
		//Plays the takeoff animation
		mCurrentAnimation = "takeoff";
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("takeoff_" + mCurrentAnimationState)));
		
		//When it has reached max height, plays the flying animation, and then chases the player while flying over it
		mCurrentAnimation = "flying_loop"; 
		PlayAnimation("flying_loop_" + mCurrentAnimationState); 

		float TimeChasing = 0f;
		
		mNavMeshAgent.speed = FlightSpeed;
		mNavMeshAgent.Resume();
		
		mLastPos = mTransform.position;
		while(true){
			if(mTransform.position.x < mPlayerTransform.position.x){
				mNavMeshAgent.SetDestination(mPlayerTransform.position);
			}
			else{
				mNavMeshAgent.SetDestination(mPlayerTransform.position);
			}
			
			if(!mIsSliding){
				//Rotates according to the move direction
				if(mLastPos.x - mTransform.position.x > 0.01f){
					mTransform.localScale = new Vector3(1f, 1.414214f, 1f);
				}
				else if(mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f){
					mTransform.localScale = new Vector3(-1f, 1.414214f, 1f);
				}
			}
			mLastPos = mTransform.position;
			
			//If it is close enough to the player, it stops
			if(IsPlayerCloseEnoughToAttack(0.8f)){
				AudioController.Stop("FlightLoop");
				mNavMeshAgent.Stop();
				mNavMeshAgent.speed = 0f;
				break;
			}
			
			
			TimeChasing += Time.deltaTime;
			//It also gives up chasing the player after some time
			if(TimeChasing >= 5f){
				AudioController.Stop("FlightLoop");
				mNavMeshAgent.Stop();
				mNavMeshAgent.speed = 0f;
				break;
			}
			yield return null;
		}
		
		AudioController.Play("FlightLand");

		//It fell above the player, so let's play the smash animation, and deal damages
		mCurrentAnimation = "smash";
		PlayAnimation("smash_" + mCurrentAnimationState);
		// The smash impact happens this far into the clip; the later wait of 0.633 seconds covers
		// the rest of it before going back to idle.
		yield return new WaitForSeconds(0.46666667f);

		AudioController.Play("CrashLand");

		Land.Play();

		God.Instance.ShakeCamera(.1f, .1f);
		
		//If the player is within range, we Deal the damages			
		if(IsPlayerCloseEnoughToAttack(1f)){
			Vector3 dir = new Vector3(mTransform.localScale.x * -1f, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z);
			mPlayer.SmashEvent(BiteEnergy, dir);
			mNavMeshAgent.Stop();
			mNavMeshAgent.speed = 0f;
		}
		
		//Reactivates the colliders after landing, so it can take and give damades again
		WeaponCollider.enabled = true;
		ShotgunCollider.enabled = true;
		EnemyCollider.enabled = true;
		
		yield return new WaitForSeconds(0.6333333f);
		
		// This Idle call uses StartJob's default flags, unlike the other Idle restarts, which pass
		// three true values.
		StartJob(Idle());
	}

	//--------------------------------------------------------------
	// Handles the transition to T2 
	private void TransitionT1toT2() {		
		StartJob(SomeExplosions(), true, true, true);
		// The t2 clip picks up at the same normalized time the t1 clip had reached, so the pose
		// carries on without a jump. This depends on mCurrentAnimation naming a clip that exists
		// in both _t1 and _t2 variants.
		float normedTime = ActorBA[mCurrentAnimation + "_" + "t1"].normalizedTime;
		ActorBA.Stop(mCurrentAnimation + "_" + "t1");
		ActorBA[mCurrentAnimation + "_" + "t2"].normalizedTime = normedTime;

		mCurrentAnimationState = "t2";
		ActorBA.Play(mCurrentAnimation + "_t2");

		
	}	


	//--------------------------------------------------------------
	// Handles the explosion particles that randomly occur as the robot is transitioning
	private IEnumerator SomeExplosions()
	{
		int MaxExplosions = UnityEngine.Random.Range(1, 4);
		for(int i = 0; i < MaxExplosions; i++) {
			Explosion();
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
		}
	}

	//--------------------------------------------------------------
	public override void MeleeHit(WeaponDamageInfo info){
		if(!AbleToRespond())
		{
			return;
		}
			
		Vector3 position = info.Position;
		if (Hittable)
		{
			mBlinkRedJobId = StartJob(SingleBlinkRed());

			// The effect position is pushed along X by the collider width on the side facing the
			// player, then shifted by MeleeHitOffset.
			position.x += mColliderXSize * mPlayerTransform.localScale.x * -1f + MeleeHitOffset.x;
			position.y += MeleeHitOffset.y;
			position.z += MeleeHitOffset.z;
			
			if(!info.CriticalHit){
				if(!mPlayer.LoveMode){
					GameParticleController.Instance.MeleeHit(position, mTorsoTransform);
				} else{
					GameParticleController.Instance.LoveHit(position);
				}
			}
			else{
				if(!mPlayer.LoveMode) {
					GameParticleController.Instance.CriticalHit(position);
				} else{
					GameParticleController.Instance.LoveHit(position);
				}
				// Doubling is applied to info.Damage itself, so the caller's damage info holds the
				// doubled value once this returns.
				info.Damage *= 2;
			}
			
			// Only a roll of 1 out of 0 to 3 gives sparks, which is one hit in four.
			int rand = UnityEngine.Random.Range(0,4);
			switch(rand)
			{
			case 1:
				Sparks();
				break;	
			}

			AudioController.Play("Props Melee Hit");
			
			Damage(info.Damage);
			// At zero or below, the colliders are disabled and the state is set to KO before any
			// jobs are stopped, so no further hits get through.
			if(mCurrentEnergy <= 0){
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				mCurrentState = EnemyState.KO;
				
				bool specialMove = info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward;
				
				if(specialMove)
					GameParticleController.Instance.CriticalHit(position);
				
				mCurrentState = EnemyState.KO;
				StopAllJobs();
				mNavMeshAgent.speed = 0f;
				if(mNavMeshAgent.hasPath){
					mNavMeshAgent.Stop(true);
				}
				
				ActorBA.SetWholeMeshColor(Color.white);
				StartJob(DeathAnimation(info.Weapon, specialMove, 0.25f, 0.1f));
				return;
			}
			else{
				float PlayerXDelta = GetPlayerXDelta();
				float distToMove = 0f;
				if(PlayerXDelta <= 0.65F){
					distToMove = (0.65f - PlayerXDelta)*3.6f * mPlayerTransform.localScale.x * -1f;
				}
			}
		}
	}
	
	//--------------------------------------------------------------
	public override void ParticleCollision(WeaponDamageInfo info){
		if(!AbleToRespond())
		{
			return;
		}
			
		Vector3 position = info.Position;
		if (Hittable)
		{
			mBlinkRedJobId = StartJob(SingleBlinkRed());

			position.x += mColliderXSize * mPlayerTransform.localScale.x * -1f;
			position.y += 0.6f;
			position.z -= 0.1f;
			if(info.CriticalHit){
				GameParticleController.Instance.CriticalHit(position);
				info.Damage *= 2;
			}
			
			HitEffect();
			
			Damage(info.Damage);
			if(mCurrentEnergy <= 0){
				mNavMeshAgent.speed = 0f;
				if(mNavMeshAgent.hasPath){
					mNavMeshAgent.Stop(true);
				}
				StopAllJobs();
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				mCurrentState = EnemyState.KO;

				FacePlayer();

				ActorBA.SetWholeMeshColor(Color.white);
				StartJob(DeathAnimation(info.Weapon, true, 0.2f, 0.05f));
				return;
			}

			if(!mIsDoingRageBite){
				((Component) ActorBA).animation.Play(FireblendAnim);
			}

		}
	}

	//--------------------------------------------------------------
	public override void ChainsawCollision(WeaponDamageInfo info){
		// Burn-style weapons skip the AbleToRespond check. Each hit updates mLastTimeGotBurned,
		// and only the first hit starts the damage coroutine and the looping red blink.
		if (Hittable)
		{
			mLastTimeGotBurned = Time.time;
			if(info.CriticalHit){
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			
			Damage(info.Damage);
			Sparks();
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				StartJob(Chainsaw());
				StopJob(mBlinkRedJobId);
				mBlinkRedJobId = StartJob(BlinkRed(), true, true, false); 
			}
		}
	}
	
	//--------------------------------------------------------------
	protected override IEnumerator Chainsaw()
	{
		if(mCurrentEnergy > 0){
			//notice that it's not one hit but a series of hits
			while(mCurrentEnergy > 0){
				// A gap of more than 0.3 seconds with no new hit ends the burst. While hits keep
				// coming, the prop-hit sound repeats every 0.1 seconds.
				if(Time.time - mLastTimeGotBurned > 0.3f){
					StopJob(mBlinkRedJobId);
					break;
				}
                AudioController.Play("Chainsaw Prop Hit");
				yield return new WaitForSeconds(0.1f);
			}
		}
		// This check is reached either when energy runs out during the burst or after the timeout
		// break, so it decides between death and recovery.
		if(mCurrentEnergy <= 0){
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			mNavMeshAgent.speed = 0f;
			if(mNavMeshAgent.hasPath){
				mNavMeshAgent.Stop(true);
			}
			StartJob(DeathAnimation(WeaponName.Chainsaw, true, 0.2f, 0.05f));
		}
		else{
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}

	}
	
	//--------------------------------------------------------------
	public virtual void BirdHit(WeaponDamageInfo info){
		if (Hittable)
		{
			mLastTimeGotBurned = Time.time;
			if(info.CriticalHit){
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			int rand = UnityEngine.Random.Range(0,4);
			switch(rand)
			{
			case 1:
				Sparks();
				break;	
			}
			Damage(info.Damage);
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				StartJob(Bird());
				StopJob(mBlinkRedJobId);
				mBlinkRedJobId = StartJob(BlinkRed(), true, true, false); 
			}
		}
	}
	
	//--------------------------------------------------------------
	protected override IEnumerator Bird()
	{
		if(mCurrentEnergy > 0){
			//notice that it's not one hit but a series of hits
			while(mCurrentEnergy > 0){
				if(Time.time - mLastTimeGotBurned > 0.3f){
					StopJob(mBlinkRedJobId);
					break;
				}
				yield return null;
			}
		}
		if(mCurrentEnergy <= 0){
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			mNavMeshAgent.speed = 0f;
			if(mNavMeshAgent.hasPath){
				mNavMeshAgent.Stop(true);
			}
			StartJob(DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f));
		}
		else{
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}
	}
	
	//--------------------------------------------------------------
	private IEnumerator SingleBlinkRed(){
		Color red = Color.red;
		Color white = Color.white;
		ActorBA.SetWholeMeshColor(red);
		yield return new WaitForSeconds(0.034F);
		ActorBA.SetWholeMeshColor(white);
		yield return new WaitForSeconds(0.034F);
	}
	
	private IEnumerator BlinkRed(){
		Color red = Color.red;
		Color white = Color.white;
		while(true){
			ActorBA.SetWholeMeshColor(red);
			yield return new WaitForSeconds(0.034F);
			ActorBA.SetWholeMeshColor(white);
			yield return new WaitForSeconds(0.034F);
		}
	}
	
	//--------------------------------------------------------------
	public override void AirHit(WeaponDamageInfo info){
		MeleeHit(info);
	}
	
	//--------------------------------------------------------------
	public override void FlamethrowerCollision(WeaponDamageInfo info){
		ContinuousShotWeaponDamage(info, WeaponName.Bat);
	}
	
	//--------------------------------------------------------------
	public virtual void PlasmaHit(WeaponDamageInfo info){
		ContinuousShotWeaponDamage(info, WeaponName.Bat);
	}
	
	//--------------------------------------------------------------
	private void ContinuousShotWeaponDamage(WeaponDamageInfo info, WeaponName weaponForDeath){
		if (Hittable)
		{
			mLastTimeGotBurned = Time.time;
			if(info.CriticalHit){
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			
			Damage(info.Damage);
			if(!mIsGettingBurned)
			{
				mIsGettingBurned = true;
				StartJob(ContinuousShotWeaponDamageCo(weaponForDeath));
				StopJob(mBlinkRedJobId);
				mBlinkRedJobId = StartJob(BlinkRed(), true, true, false); 
			}
		}
	}
	
	private IEnumerator ContinuousShotWeaponDamageCo(WeaponName weaponForDeath){
		if(mCurrentEnergy > 0){
			//notice that it's not one hit but a series of hits
			while(mCurrentEnergy > 0){
				if(Time.time - mLastTimeGotBurned > 0.3f){
					StopJob(mBlinkRedJobId);
					break;
				}
					
				yield return null;
			}
		}
		if(mCurrentEnergy <= 0){
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopAllJobs();
			mNavMeshAgent.speed = 0f;
			if(mNavMeshAgent.hasPath){
				mNavMeshAgent.Stop(true);
			}
			StartJob(DeathAnimation(weaponForDeath, true, 0.2f, 0.05f));
		}
		else{
			ActorBA.SetWholeMeshColor(Color.white);
			mIsGettingBurned = false;
		}	
	}
	
	//--------------------------------------------------------------
	public override void MissileCollision(WeaponDamageInfo info)
	{
		// Damage shrinks with distance from the detonation. It is applied before the Hittable
		// check, so a missile damages the boss even while it is not hittable.
		float distToDetonation = Vector3.Magnitude(mTransform.position - info.Position);
		float interpolation = Mathf.Clamp(distToDetonation/2F, 0F, 1f);
		float damageDealt = info.Damage - info.Damage*interpolation;
		
		Damage((int)damageDealt);
		
		if(!Hittable) return;

		StartJob(Missile());
	}
	
	//--------------------------------------------------------------
	protected override IEnumerator Missile(){
		// The coroutine does something only when the missile hit has already brought energy to
		// zero. Otherwise it ends straight away.
		if(mCurrentEnergy <= 0) {
			if(mNavMeshAgent.hasPath){
				mNavMeshAgent.Stop(true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			mIsGettingBurned = false;

			StopAllJobs();
			StartJob(DeathAnimation(WeaponName.Bazooka, true, 0, 0));
			yield break;
		}
	}
	
	//--------------------------------------------------------------
	protected override IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
	{
		// The flag makes the achievement fire only once, however many times the boss is defeated.
		if(!DataManager.Instance.PuttingTrashOut){
			DataManager.Instance.PuttingTrashOut = true;
			DataManager.Instance.EarnAchievement("grp.PuttingTrashOut", 100d);
		}

		AudioController.Stop("TransformerWhoosh");
		AudioController.Stop("FlightLoop");

		EnemyManagementSystem.Instance.Died(this);
		
		GameObject healthBar = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		healthBar.animation.Play("BossHealthHide");

		int rand = 0;
		var distToPlayer = Vector3.Distance(mTransform.position, mPlayerTransform.position);
		bool higherImpact = false;
		ActorBA.StopAll();
		mAnimation.Stop();
		WeaponCollider.enabled = false;
		EnemyCollider.enabled = false;
		EnemyCollider.gameObject.SetActive(false);
		ShotgunCollider.enabled = false;
		
		StopJob(mBlinkRedJobId);

		ActorBA.SetWholeMeshColor(Color.white);
		PlayAnimation("death");

		// Death explosions
		yield return new WaitForSeconds(0.46666667f); // Wait for some time before all the explosions occur
		StartJob(SomeExplosions());

		// Shakes the camera
		God.Instance.ShakeCamera(.5f, .1f);
		
		yield return new WaitForSeconds(3.5f);
		
		ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
		
		float interval = 0.15f;
		// The renderer toggles on and off, and each wait grows shorter by 0.3 times the frame
		// delta. Starting from 0.15, the flicker speeds up until the interval drops to zero or
		// below.
		while(interval > 0){
			mRenderer.enabled = !mRenderer.enabled;
			yield return new WaitForSeconds(interval);
			
			interval -= 0.3f*Time.deltaTime;
		}
		// The renderer is forced off at the end, because the toggle loop could stop on either
		// state.
		mRenderer.enabled = false;

		if(mNavMeshAgent.hasPath){
			mNavMeshAgent.Stop(true);
		}

		IssueCollectable();
	}
	
	/// <summary>
	/// Left empty, which replaces the base LateUpdate with a method that does nothing.
	/// </summary>
	protected override void LateUpdate() { }

	protected override void IssueCollectable() { StartJob(IssueCollectableCo(), true, true, true); }

	private IEnumerator IssueCollectableCo()
	{
		float randVal = 0; 
		
		// Fifteen valuables are dropped around the torso, spaced 0.05 to 0.1 seconds apart.
		// randVal is assigned here but never read.
		for(int i = 0; i < 15; i++) {
			randVal = UnityEngine.Random.Range(0f, 1f);
			EnemyManagementSystem.Instance.InstantiateValuableCollectable(mTorsoTransform.position + new Vector3(UnityEngine.Random.Range(-1.4f, 1.4f), 0f, UnityEngine.Random.Range(-1.5f, 0.8f)));
			yield return new WaitForSeconds(UnityEngine.Random.Range(.05f, 0.1f));
		}

        //If this is the last enemy, restablish camera and player restrictions

		EnemyManagementSystem.Instance.GoneToHeaven(gameObject);
		if(!EnemyManagementSystem.Instance.AreEnemiesOnScreen())
		{
			mCamera.ResetTempRestriction();
			mPlayer.StartArrowMovement();
		}

		
	}
	
	//--------------------------------------------------------------
	// Updates the health bar, and transitions to T2 if in T1 and below half health
	private void UpdateHealthBar() {
		mBossHealthBar.fillAmount = (float) CurrentEnergy() / Energy;

		// Integer division rounds down, so an initial energy of 101 gives a threshold of 50. The
		// state check makes the switch to t2 happen once only, even though this callback runs on
		// every energy change.
		if(CurrentEnergy() <= mInitialEnergy / 2 && mCurrentAnimationState != "t2") {
			TransitionT1toT2();
		}
	}
	
	private void Sparks(){
		int rand = UnityEngine.Random.Range(0,4);
		float finalPosX = 0f;
		float finalPosY = 0f;
		Transform finalTransform = null;
		// Rolls of 0, 1 and 2 put the effect on the torso, and a roll of 3 puts it on the head,
		// which is three hits in four on the torso.
		if(rand < 3){
			finalPosX = UnityEngine.Random.Range(TorsoRandomMinX, TorsoRandomMaxX);
			finalPosY = UnityEngine.Random.Range(TorsoRandomMinY, TorsoRandomMaxY);
			finalTransform = mTorsoTransform;
		}
		else{
			finalPosX = UnityEngine.Random.Range(HeadRandomMinX, HeadRandomMaxX);
			finalPosY = UnityEngine.Random.Range(HeadRandomMinY, HeadRandomMaxY);
			finalTransform = mHeadTransform;
		}
		GameParticleController.Instance.Sparks(new Vector3(finalPosX, finalPosY, 0) + BloodOffset, finalTransform);
	}
	
	private void Explosion(){
		int rand = UnityEngine.Random.Range(0,4);
		float finalPosX = 0f;
		float finalPosY = 0f;
		Transform finalTransform = null;
		if(rand < 3){
			finalPosX = UnityEngine.Random.Range(TorsoRandomMinX, TorsoRandomMaxX);
			finalPosY = UnityEngine.Random.Range(TorsoRandomMinY, TorsoRandomMaxY);
			finalTransform = mTorsoTransform;
		}
		else{
			finalPosX = UnityEngine.Random.Range(HeadRandomMinX, HeadRandomMaxX);
			finalPosY = UnityEngine.Random.Range(HeadRandomMinY, HeadRandomMaxY);
			finalTransform = mHeadTransform;
		}
		AudioController.Play("Explosion");
		GameParticleController.Instance.Explosion(new Vector3(finalPosX, finalPosY, 0) + BloodOffset, finalTransform);
	}

	private void HitEffect(){
		// This is an even split between a plain bullet-hit sound and a ricochet with sparks.
		int rand = UnityEngine.Random.Range(0,2);
		switch(rand)
		{
		case 0:
			AudioController.Play("BulletHit");
			break;
		case 1:
			AudioController.Play("Ricochet");
			Sparks();
			break;	
		}
	}
	
	//--------------------------------------------------------------
	// Boss-specific parameters & resetting 
	//--------------------------------------------------------------
	public override void Initialize() {
		// Temporarily hold the energy so we don't override it 
		int tempEnergy = mCurrentEnergy;
		base.Initialize();
		mCurrentEnergy = tempEnergy;

		mNavMeshAgent.Stop();
		mNavMeshAgent.speed = 0f;
		// Every animation name below is built as name + "_" + mCurrentAnimationState, so this
		// value has to be set before MovingArmsAttack starts.
		mCurrentAnimationState = "t1";
		// mInitialEnergy must be captured after the energy is restored, because UpdateHealthBar
		// measures the half-health switch against it.
		mInitialEnergy = CurrentEnergy();
		mCurrentState = EnemyState.Walk; 
		StartJob(MovingArmsAttack());		
	}
	
	//----------------
	
	public void DeactivateColliders(){
		WeaponCollider.enabled = false; // Deactivates the weapon collider
		ShotgunCollider.enabled = false; // And the shotgun collider
		EnemyCollider.enabled = false; // And the enemy's contact collider
	}
	public void ActivateColliders(){
		WeaponCollider.enabled = true; // Activates the weapon collider
		ShotgunCollider.enabled = true; // And the shotgun collider
		EnemyCollider.enabled = true; // And the enemy's contact collider
	}
}
