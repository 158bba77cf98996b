/*
 * Runs the hero's scripted walk to a point, normal and spin jumps, ground melee combos, air
 * strikes and knockdowns as coroutines. Each is started through StartJob or StartJobAsCoroutine,
 * so StopAllJobs can cut one short when another takes over. They share state flags (mIsMoving,
 * mIsJumping, mIsAttacking, mIsAirAttacking, mIsKO, mIsFiring, mHitButton) and the vertical speed
 * mYMovement. Facing is set by flipping localScale.x: -1 faces +x and 1 faces -x. Most sequences
 * end by handing off to Moving() when the direction wheel is held, or to Idle(). Weapon data is
 * looked up again on each use through AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;
using System.Collections.Generic;

public partial class Player : Actor
{
	/// <summary>
	/// Starts a walk to pos that ends with reachedDestinationCallback. Any shot in progress is
	/// dropped by clearing all three firing flags before the walk begins.
	/// </summary>
	public void MoveTo(Vector3 pos, System.Action reachedDestinationCallback)
	{
		mIsFiring = false;
		mIsStartShooting = false;
		mIsStopShooting = false;
		// The hero faces the target before moving: a target at larger x gives scale -1, a smaller
		// x gives 1, and an equal x keeps the current facing.
		if(pos.x > mTransform.position.x)
        {
			mTransform.localScale = new Vector3(-1,mTransform.localScale.y,mTransform.localScale.z);
        }
        else if(pos.x<mTransform.position.x)
        {
			mTransform.localScale = new Vector3(1,mTransform.localScale.y,mTransform.localScale.z);
        }
		
        StopJob(mPlayerBlinkJobId);
        StopJob(mBlinkRedJobId);
		
        // Every running job is stopped, including a jump, an attack or an earlier MoveToCo, so
        // only the new walk drives the hero.
        StopAllJobs();
		
        // The run animations are switched on only when not already moving, so a second MoveTo
        // during a walk does not restart the run loop.
        if(!mIsMoving)
        {
			ActorBA.Stop(BaseRunToIdle);
			ActorBA.Stop(mWeaponRunToIdle);
			ActorBA.Stop(BaseIdle);
			ActorBA.Stop(mWeaponIdle);
			ActorBA.Stop(Blink);

			PlayAnimation(BaseRun, PlayMode.StopSameLayer);
			PlayAnimation(mWeaponRun, PlayMode.StopSameLayer);
			mIsMoving = true;
        }
        
		StartJob(MoveToCo(pos, reachedDestinationCallback),true,true,true);
	}
	
	protected IEnumerator MoveToCo(Vector3 pos, System.Action reachedDestinationCallback)
	{
		// A NavMeshAgent is added for each walk (or one left by a retargeted walk is reused) and destroyed on arrival, so path following
		// only takes effect during a MoveTo. The very high acceleration gives instant top speed,
		// and an angular speed of 0 stops the agent from rotating the hero, since facing comes
		// from the scale instead.
		var agent = gameObject.GetComponent<UnityEngine.NavMeshAgent>();
		if(agent == null)
			agent = gameObject.AddComponent<UnityEngine.NavMeshAgent>();
		agent.speed = 1.5f;
      	agent.acceleration = 4000;
    	agent.angularSpeed = 0;
    	agent.baseOffset = -0.13f;
		agent.enabled = true;
		agent.SetDestination(pos);
      	agent.obstacleAvoidanceType = UnityEngine.ObstacleAvoidanceType.NoObstacleAvoidance;

      	// Gives the agent one frame to start on its path before remainingDistance is read.
      	yield return null;

      	var lastX = Position.x;
      	// Walks until within 0.1 units of the target. Facing follows the x change between frames:
      	// for example, x going from 2.0 to 1.9 sets scale 1, and an unchanged x keeps the scale.
      	while(agent.remainingDistance > 0.1f)
      	{
      		if (Position.x < lastX)
      		{
      			mTransform.localScale = new Vector3(1,mTransform.localScale.y,mTransform.localScale.z);
      		}
      		else if (Position.x > lastX)
      		{
      			mTransform.localScale = new Vector3(-1,mTransform.localScale.y,mTransform.localScale.z);
      		}
      		lastX = Position.x;

        	yield return null;
      	}
		
		// On arrival, clearing the wheel and moving flags lets later code choose idle instead of
		// running.
		mIsDirectionWheelPressed = false;
		mIsMoving = false;
        
        mIsFiring = mIsStopShooting = false;
        
        StopJob(mMovingJobId);
        StopJob(mAnimRunJobId);
        
        // StopMoving plays the stop-run animation and then starts Idle, while the rest of this
        // method carries on in the same frame.
        StartJob( StopMoving(),true,true,true);
      	
    	// Unity applies Destroy at the end of the frame, so the agent is still attached when the
    	// callback below runs.
    	Destroy(agent);
		if(reachedDestinationCallback != null)
		{
			reachedDestinationCallback();
		}
      	
        // Turns player–enemy collisions back on, since Jump and KO switch them off.
        UnityEngine.Physics.IgnoreLayerCollision(mPlayerLayer,mEnemyLayer,false);
	}
	
	/// <summary>
	/// Waits for the stop-run animation job, keeping its id in mAnimStopRunJobId, and only then
	/// starts Idle.
	/// </summary>
	private IEnumerator StopMoving()
	{
		StopAnimation(Breath);
		yield return StartCoroutine(StartJobAsCoroutine(AnimStopRun(), out mAnimStopRunJobId, true, true));
		StartJob(Idle(), true,true,true);
	}
	
	
	/// <summary>
	/// This job waits for the given time and after that time has passed, it starts the spin jump
	/// </summary>
	IEnumerator JumpHigher(float time){

		yield return new WaitForSeconds(time);
		
		// This stops the Jump job that is already running, and Jump(true) then takes over in
		// mid-air with the current mYMovement.
		StopAllJobs();
		mIsSpinning = true;
		StartJob(Jump(true,SpinJumpPower),true,true,true);

	}
	
	/// <summary>
	/// With JumpHigher false this is a normal jump from the ground: takeoff animation, shot
	/// cancelling and an initial speed of power. With JumpHigher true it skips takeoff, and the
	/// boost applies only while still rising.
	/// </summary>
	IEnumerator Jump(bool JumpHigher, float power)
	{
		bool reachedAppex = false;
		// The firing flags are captured before being cleared, so the weapon branches below know
		// whether a shot was under way.
		bool wasFiring = mIsFiring;
		bool wasStartShooting =  mIsStartShooting;
		
		mIsStartShooting = mIsFiring = false;
		
		//Prevent from enemies-level players to collide
         UnityEngine.Physics.IgnoreLayerCollision(mPlayerLayer,mEnemyLayer,true);
		
		StopAnimation(Breath);

		if(JumpHigher == false)
		{		
			if(mIsStopShooting)
			{
				// Stores where the stop-shooting animation has got to in
				// mStopContinuousAnimationTime.
				mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
			}
			PlayAnimation(BaseStartJump, PlayMode.StopAll);
			PlayAnimation(mWeaponStartJump, PlayMode.StopSameLayer);
			AudioController.Play("Takeoff");

			// AdditionalRunBaseLoop is an optional extra loop played through mAnimation, and it is
			// skipped when the name is empty.
			if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop != string.Empty)
				mAnimation.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
			
			// Each firearm type cancels its shot differently. A continuous weapon with ammo calls
			// StopContinuousShot(true) and an empty one calls the stop-press worker. A single-shot
			// weapon calls the cancel worker, and a press-and-release weapon resets.
			if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
			{
				if(wasFiring)
				{
					if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
					{
						StopContinuousShot(true);
                    }
                    else
                    {
                        if(ContinuousShotStopPressWorker != null)
                        {
                            mIsFiring = false;
							ContinuousShotStopPressWorker();
                        }
                    }
				}
			}
			else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot)
			{
				if(wasFiring)
				{
					if(SingleShotCancelWorker != null)
					{
						SingleShotCancelWorker();
					}
				}
			}
			else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
			{
				if(wasFiring || wasStartShooting)
				{
					ResetPressReleaseWeapon();
				}
			}
			
			// No vertical movement happens until the start-jump animation has finished.
			yield return StartCoroutine (StartJobAsCoroutine(WaitForAnim (BaseStartJump)));
			
			PlayAnimation(BaseJumpUp, PlayMode.StopSameLayer);
			PlayAnimation(mWeaponJumpUp, PlayMode.StopSameLayer);
			
			// mYMovement is the vertical speed in units per second. It is applied as mYMovement *
			// deltaTime each frame and reduced by gravity.
			mYMovement = power;
		}
		else
		{
			// If the hero is already falling, the spin request does nothing: there is no spin
			// animation or boost, and the fall continues.
			if(mYMovement > 0)
			{
				StopAnimation(mWeaponJumpUp);
				PlayAnimation(BaseSpin, PlayMode.StopAll);
				AudioController.Play("Swirl");
				mYMovement = power;
			}
		}
		
		// Makes sure the jump-down animations are started only once per jump.
		bool playedJumpDownAnim = false;
		while(true)
		{
			//Orientation
			SetPlayerOrientation();

			//Movement
			Vector3 totalSpeed = new Vector3();
			// The wheel angle sets the ground-plane step. Angle 0 gives x = 0 and z = +Speed.z*dt,
			// while angle 90 gives sin = 1, so x = -Speed.x*dt and z = 0.
			if(mIsDirectionWheelPressed)
			{
				if(mIsAirAttacking == false)
				{
					totalSpeed.x = (Speed.x * Time.deltaTime * -Mathf.Sin(DragSpin.TargetAngle * Mathf.Deg2Rad));
					totalSpeed.z = (Speed.z * Time.deltaTime * Mathf.Cos(DragSpin.TargetAngle * Mathf.Deg2Rad));
				}
				else
				{
					// Dividing the horizontal step by its own absolute value leaves only its sign
					// (+1 or -1), and the next line scales it back to full speed. While air
					// attacking, the hero drifts at a fixed horizontal speed whatever the wheel
					// angle, with no depth movement. When the sine is zero there is no horizontal
					// drift.
					float airStep = Speed.x * Time.deltaTime * -Mathf.Sin(DragSpin.TargetAngle * Mathf.Deg2Rad);
					totalSpeed.x = airStep != 0 ? airStep / Mathf.Abs(airStep) : 0;
					totalSpeed.x *= (Speed.x * Time.deltaTime);
				}
			}
			
			// Once an air attack has started after the apex, the vertical step is zero, so the
			// hero hangs in the air until the attack ends.
			if(!mIsAirAttacking || !reachedAppex)
			{
				totalSpeed.y = (mYMovement * Time.deltaTime);
			}
			
			totalSpeed = ClampMove(totalSpeed,false);
			mController.Move(totalSpeed);
			
			// Landing ends the flight loop. It clears the jump and air-strike flags, starts energy
			// recovery and waits one frame before the landing animation.
			if(mController.isGrounded)
			{
				mIsJumping = false;
				mHasAirStriken = false;
				mEnergyRecoveryJobId = StartJob(StartEnergyRecovery(),true,true,false);
				yield return null;
				break;
			}
			
			// A normal jump, or any fall, loses Gravity per second. A spin jump still rising loses
			// only half that: with Gravity 20, mYMovement drops by 10 per second instead of 20, so
			// the spin climbs higher. Neither applies while air attacking past the apex.
			if(JumpHigher == false || mYMovement<0)
			{
				if(!mIsAirAttacking || !reachedAppex)
				     mYMovement -= Gravity * Time.deltaTime;
			}
			else if (JumpHigher == true && mYMovement > 0)
			{
				if(!mIsAirAttacking || !reachedAppex)
					mYMovement -= Gravity/2 * Time.deltaTime;
			}
			
			// The first falling frame marks the apex. The jump-down animation waits until no air
			// attack or air strike is active, and because playedJumpDownAnim stays false until
			// then, this check repeats on each falling frame.
			if(mYMovement < 0 && 
				playedJumpDownAnim == false)
			{
				reachedAppex = true;
				if(mIsAirAttacking == false &&
					mHasAirStriken == false)
				{
					mIsSpinning = false;
					playedJumpDownAnim = true;
					PlayAnimation(BaseJumpDown, PlayMode.StopSameLayer);
					PlayAnimation(mWeaponJumpDown, PlayMode.StopSameLayer);
					
					if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop != string.Empty)
						mAnimation.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
				}
			}
			
			yield return null;
		}
		
		PlayAnimation(BaseLand,PlayMode.StopSameLayer);
		PlayAnimation(mWeaponLand,PlayMode.StopSameLayer);
		AudioController.Play("Land");
		
		// Enemy collisions stay off until the landing animation has finished.
		yield return StartCoroutine (StartJobAsCoroutine(WaitForAnim (BaseLand)));
		
		//Enable collision between enemies and level 2 player once the player has reached the ground
		UnityEngine.Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);
		
		
		mIsJumping = false;
		mIsJumpingHigher = false;
		
		// Control returns to Moving when the wheel is held, otherwise to Idle. Nothing starts if
		// something else has already set mIsMoving.
		if(mIsDirectionWheelPressed && !mIsMoving)
        {
            mMovingJobId = StartJob(Moving(),true,true,true);
        }
        else if(!mIsMoving)
        {
            StartJob(Idle(),true,true,true);
        }
		
		// A shot that was cancelled at takeoff starts again on landing if the hit button is still
		// held and no weapon change is being processed.
		if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
		{
			if(mIsHitButtonPressed && !mIsFiring && !mIsProcessingWeaponChangeRequest)
			{
				print("Calling continuous shot from jump");
				ContinuousShotFire();
			}
		}
		else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
		{
			if(mIsHitButtonPressed && !mIsFiring && !mIsProcessingWeaponChangeRequest)
			{
				WarmupReleaseWeapon ();
			}
		}
	}
	/// <summary>
	/// AttackInit takes care of the melee movements in case just one hit button press 
	/// </summary>
	IEnumerator AttackInit()
	{
		// Plays the first swing, MeleeSwings[0]. The pose window is PoseTime / mPoseTimeDivider:
		// for example, 0.6 / 2 gives 0.3 s to press again for a combo.
		mIsAttacking = true;
		mHitButton = false;
		float strikePoseTime = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[0]. PoseTime / mPoseTimeDivider;

		StopAnimation(Breath);
		
		// The loop body normally runs once. It repeats only through the continue below, which
		// replays swing 0 after a change of direction.
		while(true)
		{
			mLastMotionPos = Vector3.zero;
			// The wheel angle is recorded before the swing, so a crossing of 180 degrees can later
			// be read as turning to the other side.
			float lastMovementDirection = DragSpin.TargetAngle;
	
			yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[0].Anim_PreSwing),true,true));
			
			yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[0].Anim_Swing),true,true));
			float lastTime = Time.time;
			
			while(true)
			{
				// Waits for a new press or the end of the pose window. While paused, lastTime
				// moves forward each frame, so the window does not run out during a pause.
				if(mHitButton || Time.time - lastTime >= strikePoseTime)
				{
					break;
				}
				if (IsPaused)
				{
					lastTime += Time.deltaTime;
				}
				yield return null;
			}

			// A press within the window combos into swing 1, but only if the weapon has more than
			// one swing.
			if(mHitButton == true 
				&& AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings.Length > 1)
			{
				mHitButton = false;

				// Direction counts as reversed when the angle crosses 180, for example from 90 to
				// 270. Staying exactly at 180 does not count.
				if(lastMovementDirection <= 180 && DragSpin.TargetAngle > 180 	||
					lastMovementDirection >= 180 && DragSpin.TargetAngle < 180)
				{
					// After a reversal with no weapon change pending, the hero waits out the rest
					// of the pose, turns and replays swing 0. If a change is pending, the attack
					// ends instead. If the list is null, the combo goes on to AttackRe(1).
					if(mWeaponChangeRequestList != null)
					{
						if(mWeaponChangeRequestList.Count == 0)
						{
							if(Time.time - lastTime < strikePoseTime)
							{
								yield return new WaitForSeconds(strikePoseTime - (Time.time - lastTime));
							}
							
							SetPlayerOrientation();
							
							continue;
							
						}
						else
						{
							SetPlayerOrientation();
							yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[0].Anim_StopStriking),true,true));
							mIsAttacking = false;
							
							if(mIsDirectionWheelPressed && !mIsMoving)
							{
					            mMovingJobId = StartJob(Moving(),true,true,true);
					        }
					        else if(!mIsMoving)
					        {
					            StartJob(Idle(),true,true,true);
					        }
				
							yield break;
						}
					}
				}
		
				StartJob(AttackRe(1),true,true,true);
			}
			else
			{
				// With no press, or a weapon with a single swing, the stop animation plays and
				// control returns to moving or idle.
				yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[0].Anim_StopStriking),true,true));	
				mIsAttacking = false;
				
				if(mIsDirectionWheelPressed && !mIsMoving)
				{
		            mMovingJobId = StartJob(Moving(),true,true,true);
		        }
		        else if(!mIsMoving)
		        {
		            StartJob(Idle(),true,true,true);
		        }
			}
			break;
		}
	}
	/// <summary>
	/// AttackRe control the melee attacks in case of combo attacks
	/// </summary>
	IEnumerator AttackRe(int position)
	{
		// position is an index into MeleeSwings. A press during the pose chains to position + 1,
		// and the last swing never chains forward.
		mIsAttacking = true;
		mHitButton = false;
		float strikePoseTime = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].PoseTime / mPoseTimeDivider;
		
		float lastMovementDirection = DragSpin.TargetAngle;

		yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_PreSwing),true,true));
		
		yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_Swing),true,true));
		
		float lastTime = Time.time;
		
		// Before the last swing, the pose animation runs as a separate job unless a press has
		// already arrived, and the wait ends early on a press. On the last swing the press flag is
		// cleared and the full pose time is always waited.
		if(position < (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings.Length - 1))
		{
			if(!mHitButton)
			{
				StartJob(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_Pose),true,true,true);
			}
			
			while(true)
			{
				if(mHitButton || Time.time - lastTime >= strikePoseTime)
				{
					break;
				}
				if (IsPaused)
				{
					lastTime += Time.deltaTime;
				}
				yield return null;
			}
		}
		else
		{
			mHitButton = false;
			StartJob(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_Pose),true,true,true);
			
			while(true)
			{
				if(Time.time - lastTime >= strikePoseTime)
				{
					break;
				}
				if (IsPaused)
				{
					lastTime += Time.deltaTime;
				}
				yield return null;
			}
		}
		
		// Only a press during a non-last swing continues the combo. Otherwise the else branch at
		// the end stops striking.
		if(mHitButton == true && position < (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings.Length - 1))
		{
			mHitButton = false;
			if(lastMovementDirection <= 180 && DragSpin.TargetAngle > 180 	||
				lastMovementDirection >= 180 && DragSpin.TargetAngle < 180)
			{
				// A reversal is honoured only if the hit button was pressed less than
				// HitButtonPressMaxTime ago; otherwise striking stops.
				if(Time.time - mLastTimeHitButtonPressed < HitButtonPressMaxTime)
				{
					if(mWeaponChangeRequestList != null)
					{
						if(mWeaponChangeRequestList.Count == 0)
						{
							if(Time.time - lastTime < strikePoseTime)
							{								
								StartJob(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_Pose),true,true,true);
								yield return new WaitForSeconds(strikePoseTime - (Time.time - lastTime));
							}
							
							SetPlayerOrientation();
							
							// After a reversal the combo restarts from swing 0 through AttackInit,
							// facing the new side.
							StartJob(AttackInit(),true,true,true);
						}
						else
						{
							SetPlayerOrientation();
							
							yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_StopStriking),true,true));
							mIsAttacking = false;
							if(mIsDirectionWheelPressed && !mIsMoving)
							{
					            mMovingJobId = StartJob(Moving(),true,true,true);
					        }
					        else if(!mIsMoving)
					        {
					            StartJob(Idle(),true,true,true);
					        }
						}
					}
				}
				else
				{
					yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_StopStriking),true,true));
					mIsAttacking = false;
					
					if(mIsDirectionWheelPressed && !mIsMoving)
					{
			            mMovingJobId = StartJob(Moving(),true,true,true);
			        }
			        else if(!mIsMoving)
			        {
			            StartJob(Idle(),true,true,true);
			        }
				}
			}
			else if((position + 1) < AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings.Length)
			{
				// With no reversal, the next swing in the combo follows.
				StartJob(AttackRe(position + 1),true,true,true);
			}
			else
			{
				StartJob(AttackInit(),true,true,true);
			}
		}
		else
		{
			// The stop-striking animation plays and control returns to moving or idle.
			yield return StartCoroutine (StartJobAsCoroutine(PlayWeaponAnimations(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeSwings[position].Anim_StopStriking)));
			mIsAttacking = false;
			if(mIsDirectionWheelPressed && !mIsMoving)
			{
	            mMovingJobId = StartJob(Moving(),true,true,true);
	        }
	        else if(!mIsMoving)
	        {
	            StartJob(Idle(),true,true,true);
	        }
		}
	}
	
	
	/// <summary>
	/// AirAttack handles the player's air strikes
	/// </summary>
	IEnumerator AirAttack()
	{
		// Only one air attack is allowed per jump, and it must start while the hero is still
		// rising.
		if(mHasAirStriken == false && mYMovement > 0)
		{
			mIsAirAttacking = true;
			while(true)
			{
				// Waits until the hero has climbed to MinHeightToAirStrike. If the fall begins
				// first, the attack is abandoned.
				while(mTransform.position.y < MinHeightToAirStrike)
				{
					if(mYMovement < 0)
						break;
					yield return null;
				}
				if(mTransform.position.y < MinHeightToAirStrike)
					break;
				
				// Swinging stops once mCurrentNumberOfSwings reaches the weapon's limit and the
				// last swing missed. A swing that hits allows more swings, up to a hard cap of 8.
				if(!(mCurrentNumberOfSwings >= AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MaxSwingsWhileInAirWithoutHittingEnemy 
					&& mStrokeEnemyInLastHit == false))
				{
					if(mCurrentNumberOfSwings < 8)
					{
						// Each swing needs its own press, checked one frame after the last swing.
						// Without a press the attack ends and the normal jump resumes.
						if (mHitButton)
						{
							mHitButton = false;
							mHasAirStriken = true;
							
							// Swings alternate by count: 0 and 2 use set 01, while 1 and 3 use set
							// 02.
							if(mCurrentNumberOfSwings%2 == 0)
							{
								PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing01_1, PlayMode.StopAll);
								
								yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing01_1),true,true));
								
								// The int overload of Random.Range excludes its upper bound, so
								// any index into the sound list can be picked.
								int rand = Random.Range(0,AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.Swing01Sound.Length);
								string swingSound = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.Swing01Sound[rand];
								AudioController.Play(swingSound);	
								
								PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing01_2, PlayMode.StopSameLayer);
								// The hit test runs once, as the second half of the swing starts,
								// and its result sets whether another swing is allowed.
								mStrokeEnemyInLastHit = AirHit(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.AirSwing01Range);
								
								yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing01_2),true,true));
							}
							else
							{
								PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing02_1, PlayMode.StopAll);
								
								yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing02_1),true,true));
								
								int rand = Random.Range(0,AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.Swing02Sound.Length);
								string swingSound = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.Swing02Sound[rand];
								AudioController.Play(swingSound);
								
								PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing02_2, PlayMode.StopSameLayer);
								mStrokeEnemyInLastHit = AirHit(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.AirSwing02Range);
								
								yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MeleeAttackAnimations.MeleeWeaponAirSwing02_2),true,true));
							}
							
							mCurrentNumberOfSwings++;
						}
						else
						{
							mIsAirAttacking = false;
							break;
						}
						yield return null;
						continue;
					}
				}
				
				mIsAirAttacking = false;
				break;
			}
			// Resetting the count lets the next jump start with a full set of air swings.
			mCurrentNumberOfSwings = 0;
			mIsAirAttacking = false;
		}
	}
	
	/// <summary>
	/// Casts one horizontal ray in the facing direction and sends every collider it hits an
	/// "AirHit" message, which also goes to their parents. Returns true if anything was hit.
	/// </summary>
	bool AirHit(float range)
	{
		// Facing +x (scale -1), the ray starts 0.2 units toward -x from the hero and points along
		// +x for range units. It hits only mEnemyWeaponLayerMask.
		RaycastHit[] hits = Physics.RaycastAll(
			new Vector3(mTransform.position.x + mTransform.localScale.x * 0.2f, mTransform.position.y, mTransform.position.z),
			new Vector3(-mTransform.localScale.x, 0 , 0),
			range,
			mEnemyWeaponLayerMask);
		
		if(hits.Length > 0)
		{
			foreach(RaycastHit hit in hits)
			{
				// The knockback argument is 2 * -scale.x, which is +2 when facing +x, pushing the
				// target away from the hero.
				hit.collider.SendMessageUpwards("AirHit",new WeaponDamageInfo(hit.point, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), MeleeHitType.AirHit, 2 * mTransform.localScale.x * -1,mWeaponBeingUsed),SendMessageOptions.DontRequireReceiver);
			}
		}
		
		return hits.Length > 0;
	}
	
	/// <summary>
	/// Plays random idle animations and sounds, each after a random wait, for time seconds. A time
	/// of 0 means it never stops by itself.
	/// </summary>
	IEnumerator WeaponKODeadAnimations(float time)
	{
		if(time == 0)
		{
			time = float.MaxValue;
		}
		float lastTime = Time.time;
		// The limit is checked only at the top of each pass, so a pass that starts before the
		// limit finishes its wait and animation.
		while(Time.time - lastTime < time)
		{
			yield return new WaitForSeconds(Random.Range(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.MinRandomKODeadInterval,AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.MaxRandomKODeadInterval));

			if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomKODeadAnimation.Length > 0)
			{
				if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound.Length > 0)
				{
					int soundNumber = Random.Range(0,AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound.Length);
					AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound[soundNumber]);
				}
				int animNumber = Random.Range(0,AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomKODeadAnimation.Length);
				PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomKODeadAnimation[animNumber], PlayMode.StopSameLayer);
				yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomKODeadAnimation[animNumber])));
			}
		}
	}
	
	/// <summary>
	/// Runs a knockdown: impact, lying down, random animations and getting up. It ends early when
	/// energy is gone.
	/// </summary>
	IEnumerator KO(string baseImpactAnim)
	{

		mIsKO = true;
		UnityEngine.Physics.IgnoreLayerCollision(mPlayerLayer,mEnemyLayer,true);
		
		// This is read before PlayAnimation with StopAll, which would stop the stop-shooting
		// animation.
		bool wasPlayingStopShootingAnim = ActorBA.IsPlaying(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);
		
		// Saves the stop-shooting playhead, so the non-moving version below can carry on from the
		// same point.
		if(mIsStopShooting)
		{
			mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
			print(ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time);
		}
		else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0  &&
					wasPlayingStopShootingAnim)
		{
			mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
		}
		
		StopAnimation(Breath);
		
		PlayAnimation(baseImpactAnim, PlayMode.StopAll);
		PlayAnimation(mWeaponKo1, PlayMode.StopSameLayer);
		
			// While firing, a continuous weapon calls StopContinuousShot(false) when
			// StopShootingTime is 0, otherwise StopContinuousShot(true), or the stop-press worker
			// when out of ammo. If it was not firing but the stop-shooting animation was playing,
			// the non-moving version continues from the saved time.
			if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
			{
				if(mIsFiring)
				{
					if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0)
					{
						if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
						{
							StopContinuousShot(false);
                        }
                        else
                        {
                            if(ContinuousShotStopPressWorker != null)
                            {
                                mIsFiring = false;
								ContinuousShotStopPressWorker();
                            }
                        }
					}
					else if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
					{
						StopContinuousShot(true);
                    }
                    else
                    {
                        if(ContinuousShotStopPressWorker != null)
                        {
                            mIsFiring = false;
							ContinuousShotStopPressWorker();
                        }
                    }
				}
				else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0  && 
						wasPlayingStopShootingAnim == true &&
						AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving != string.Empty
						)
				{
					ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;
					PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving, PlayMode.StopSameLayer);
				}
			}
			else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot)
			{
				if(mIsFiring && SingleShotCancelWorker != null)
				{
					SingleShotCancelWorker();
				}
			}
			else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
			{
				if(mIsFiring || mIsStartShooting)
				{
					ResetPressReleaseWeapon();
				}
			}
            // Clears every action flag, so no other state acts as if it is still running during
            // the knockdown.
            mIsStartShooting = mIsStopShooting = mIsFiring = mIsIdling = mIsMoving = mIsAttacking = false;

		yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(baseImpactAnim)));

		StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);

		PlayAnimation(BaseKo2, PlayMode.StopAll);
		PlayAnimation(mWeaponKo2, PlayMode.StopSameLayer);
		
		// On death the player is notified and the coroutine ends. It does not wait for Ko2, and
		// mIsKO and the ignored collisions are left as they are.
		if(Energy <= 0 || VariableEnergy <= 0)
		{
			mIsDead = true;
			NotifyPlayerDead();
			yield break;
		}
		
		yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseKo2)));

		PlayAnimation(mWeaponKoLoop, PlayMode.StopSameLayer);
		
		// The hero stays down for one second of random KO animations before getting up.
		yield return StartCoroutine(StartJobAsCoroutine(WeaponKODeadAnimations(1f)));
		
		
		PlayAnimation(BaseGetup, PlayMode.StopAll);
		PlayAnimation(mWeaponGetup, PlayMode.StopSameLayer);
		
		yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseGetup)));
		
		// The KO and hit flags are cleared only after the get-up animation has finished.
		mIsKO = false;
		
		mGettingHit = false;
		
		//Enable collision between enemies and level 2 player once the player has reached the ground
		UnityEngine.Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);
		
		if(mIsDirectionWheelPressed && !mIsMoving)
		{
            mMovingJobId = StartJob(Moving(),true,true,true);
        }
        else if(!mIsMoving)
        {
            StartJob(Idle(),true,true,true);
        }
		
		
		// Firing starts again after getting up if the hit button is still held, as it does after
		// landing from a jump.
		if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
		{
			if(mIsHitButtonPressed && !mIsFiring && !mIsProcessingWeaponChangeRequest)
			{
				ContinuousShotFire();
			}
		}
		else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
		{
			if(mIsHitButtonPressed && !mIsFiring && !mIsProcessingWeaponChangeRequest)
			{
				WarmupReleaseWeapon();
			}
		}
		
	}
}
