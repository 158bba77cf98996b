/*
 * Runs the player's damage reactions (a hit from the ground, an airborne knockdown, death) and its
 * looping cosmetic animations as coroutines started through the StartJob and StartJobAsCoroutine
 * helpers. Each damage coroutine saves the stop-shooting clip's position, starts paired base and
 * weapon-layer clips, cancels whatever firing state the current weapon is in, clears the action
 * flags, and then waits on WaitForAnim jobs between stages. Recovery paths clear the hit or KO
 * flags, restart Moving or Idle and resume firing if the button is still held, while death paths
 * call NotifyPlayerDead and then twitch forever. The current weapon is looked up again through
 * AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]] on every use, except in the melee sequence,
 * which reads it once at the start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class Player : Actor {

    //Two methods for starting the Player's death, one for from the ground and one from the air
    System.Collections.IEnumerator Death() {
        // Both KO and dead are set before anything else, so other loops that check these flags,
        // such as PlayerBlink and WeaponIdleRunAnimations, skip their animations from this frame
        // on.
        mIsKO = true;
        mIsDead = true;

        // The stop-shooting clip's current time is read before the StopAll plays below replace it,
        // so the position it had reached is kept in mStopContinuousAnimationTime.
        if (mIsStopShooting) {
            mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
        }

        StopAnimation(Breath);

        // The base clip uses StopAll to clear every layer, then the weapon clip uses StopSameLayer
        // so it plays on top of the base death without stopping it.
        PlayAnimation(BaseDeath01, PlayMode.StopAll);
        PlayAnimation(mWeaponDeath01, PlayMode.StopSameLayer);

        // The firing state is cancelled according to the weapon's mode, and this must happen
        // before the flag reset below, because these branches read mIsFiring and mIsStartShooting.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) {
            if (mIsFiring == true) {
                // For a continuous weapon, the flag passed to StopContinuousShot follows whether
                // the weapon has a stop-shooting duration: 0 gives false and anything else gives
                // true.
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0f) {
                    // With ammo left, the normal stop routine runs; with an empty magazine, only
                    // the optional stop-press worker is called, after mIsFiring is cleared.
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(false);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }

                }else {
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(true);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }
                }
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot) {
            // A single-shot weapon mid-shot is cancelled only through its optional cancel worker;
            // with no worker set, nothing is done here.
            if (mIsFiring == true) {
                if (SingleShotCancelWorker != null) SingleShotCancelWorker();
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease) {
            // A press-and-release weapon is reset if it was either charging (start shooting) or
            // firing.
            if (mIsFiring || mIsStartShooting) {
                ResetPressReleaseWeapon();
            }
        }

        // Every action flag is cleared at once so no input handler or looping coroutine treats the
        // player as acting while the death plays.
        mIsStartShooting = mIsStopShooting = mIsFiring = mIsIdling = mIsMoving = mIsAttacking = false;

        NotifyPlayerDead();

        // The coroutine waits for the first base death clip to finish before it moves to the
        // second stage; the weapon-layer clip is not waited on.
        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseDeath01), true, true));

        // Any resumed non-moving stop-shooting clip from before is stopped here so it does not
        // carry into the second death stage.
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);

        PlayAnimation(BaseDeath02, PlayMode.StopAll);
        PlayAnimation(mWeaponDeath02, PlayMode.StopSameLayer);

        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseDeath02), true, true));
        // After the second stage, the weapon layer holds a looping death pose that each twitch
        // below hands back to.
        PlayAnimation(mWeaponDeathLoop, PlayMode.StopSameLayer);

        // The weapon KO animation job is started with a zero argument here, whereas the knockdown
        // recovery passes 1.
        StartJob(WeaponKODeadAnimations(0f), true, true, true);

        // This loop has no exit, so the coroutine lasts until it is stopped from outside,
        // twitching once every 1 to 3 seconds.
        while (true) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
            PlayAnimation(BaseDeathTwitch, PlayMode.StopSameLayer);
            PlayAnimation(mWeaponDeathTwitch, PlayMode.StopSameLayer);
            
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseDeathTwitch), true, true));
            PlayAnimation(mWeaponDeathLoop, PlayMode.StopSameLayer);


        }
    }

    /// <summary>
    /// When dead is true, the knockdown ends in the death loop instead of the get-up and recovery
    /// sequence.
    /// </summary>
    System.Collections.IEnumerator Smashed(bool dead) {
        mIsKO = true;

        // This is sampled before any clip changes, because the StopAll below would stop the
        // stop-shooting clip and IsPlaying would then report false.
        bool wasPlayingStopShootingAnim = ActorBA.IsPlaying(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);
        
        // The position is saved while the stop-shooting state is active, or when the weapon has a
        // stop duration and its clip was still playing, so the non-moving variant can resume from
        // that point below.
        if (mIsStopShooting == true) {
            mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
            print(ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time);

        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0f && wasPlayingStopShootingAnim) {
            mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
        }
        


        PlayAnimation(BaseFall01, PlayMode.StopAll);
        PlayAnimation(mWeaponFall01, PlayMode.StopSameLayer);

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) {
            if (mIsFiring == true) {
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0f) {
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(false);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }

                }else {
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(true);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }
                }
            }else {
                // When not firing but a timed stop-shooting clip was running, its non-moving
                // variant is started at the saved time. For example, if the stop clip was 0.3 s
                // in, the non-moving clip continues from 0.3 s instead of starting over.
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0f && wasPlayingStopShootingAnim &&
                AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving != string.Empty) {
                    ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;
                    PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);
                }
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot) {
            if (mIsFiring == true) {
                if (SingleShotCancelWorker != null) SingleShotCancelWorker();
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease) {
            if (mIsFiring || mIsStartShooting) {
                ResetPressReleaseWeapon();
            }
        }

        // This flag is set only after the firing cleanup and stays true for the whole airborne arc
        // below; it is cleared once the controller reports grounded.
        mBeingSmashedInAir = true;

        // Unlike a ground hit, a knockdown also clears the jump, air-attack and spin flags, since
        // the player is launched into the air.
        mIsStartShooting = mIsStopShooting = mIsFiring = mIsIdling = mIsAirAttacking = mIsAttacking = mIsSpinning = mIsMoving = mIsJumping = mIsJumpingHigher = false;

        // The launch starts at an upward speed of 6, which gravity reduces each frame until the
        // controller lands.
        mYMovement = 6f;

        while (true) {
            Vector3 totalSpeed = new Vector3();

            // The horizontal step uses the facing scale, so a player facing -1 is carried the
            // other way; ClampMove then limits the step before the CharacterController moves it.
            totalSpeed.x = Speed.x * Time.deltaTime * mTransform.localScale.x;
            totalSpeed.y = mYMovement * Time.deltaTime;
            totalSpeed = ClampMove(totalSpeed, true);
            mController.Move(totalSpeed);


            // On landing, the jump and air-strike flags are reset, and one more frame is yielded
            // before the loop ends, so the first ground animation starts a frame after touchdown.
            if (mController.isGrounded) {
                mIsJumping = false;
                mHasAirStriken = false;
                yield return null;
                break;
            }else {
                // Vertical speed falls by Gravity per second while airborne. For example, with
                // Gravity at 20, the upward speed of 6 reaches zero after 0.3 s and then becomes a
                // fall.
                mYMovement -= Gravity * Time.deltaTime;
            }

            yield return null;
        }

        mBeingSmashedInAir = false;
        // Collisions between the player and enemy layers are switched back on only after landing.
        Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);

        if (dead == false) {
            PlayAnimation(BaseFall02, PlayMode.StopAll);
            PlayAnimation(mWeaponFall02, PlayMode.StopSameLayer);

            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseFall02), true, true));
            
            //Player is on ground now, so loop these 2 animations
            PlayAnimation(mWeaponKoLoop, PlayMode.StopSameLayer);
            // The KO loop holds while the WeaponKODeadAnimations job runs with argument 1, and it
            // is stopped before the get-up plays.
            yield return StartCoroutine(StartJobAsCoroutine(WeaponKODeadAnimations(1f), true, true));
            StopAnimation(mWeaponKoLoop);

            //Player starts to get back up
            PlayAnimation(BaseGetup, PlayMode.StopAll);
            PlayAnimation(mWeaponGetup, PlayMode.StopSameLayer);

            //Wait for getup anim to finish
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseGetup), true, true));
            
            // KO ends only after the get-up clip finishes, so input that checks mIsKO stays
            // blocked for the whole recovery.
            mIsKO = false;

            //Reset flags that check if player is getting hit
            mGettingHit = false;

            // mIsMoving was cleared at the start of the knockdown, so this normally restarts
            // Moving if the direction wheel is held, and Idle if it is not. The job id is kept
            // only for Moving.
            if (mIsDirectionWheelPressed == true && mIsMoving == false) {
                mMovingJobId = StartJob(Moving(), true, true);
            }else {
                if (mIsMoving == false) StartJob(Idle(), true, true);
            }

                // Fire resumes right away if the hit button is still held, but never while a
                // weapon change is being processed; single-shot weapons are not restarted this
                // way.
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) {
                    if (mIsHitButtonPressed == true && mIsFiring == false && mIsProcessingWeaponChangeRequest == false) {
                        ContinuousShotFire();
                    }
                }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease) {
                    if (mIsHitButtonPressed == true && mIsFiring == false && mIsProcessingWeaponChangeRequest == false) {
                        WarmupReleaseWeapon();
                    }
                }

            
        }else {
            // In the dead branch, death is reported as soon as the player lands, before the ground
            // death clip plays.
            NotifyPlayerDead();

            PlayAnimation(BaseFall02Death, PlayMode.StopAll);
            PlayAnimation(mWeaponFall02Death, PlayMode.StopSameLayer);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseFall02Death), true, true));

            PlayAnimation(mWeaponDeathLoop, PlayMode.StopSameLayer);

            // As in Death, this twitch loop never exits on its own.
            while (true) {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
                PlayAnimation(BaseDeathTwitch, PlayMode.StopSameLayer);
                PlayAnimation(mWeaponDeathTwitch, PlayMode.StopSameLayer);

                yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseDeathTwitch), true, true));
                PlayAnimation(mWeaponDeathLoop, PlayMode.StopSameLayer);

            }
        }
    }


    //Hit started from the ground, not in the air
    System.Collections.IEnumerator Hit(bool front) {
        // mIsHit blocks blink and random idle animations until the stagger ends, and it is cleared
        // only after the stop-hit clip finishes.
        mIsHit = true;

        bool wasPlayingStopShootingAnim = ActorBA.IsPlaying(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);
        if (mIsStopShooting == true) {
            mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;

        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0f && wasPlayingStopShootingAnim) {
            mStopContinuousAnimationTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time;
        }


        StopAnimation(Breath);

        // front chooses the Hit2 clip set and any other value chooses Hit1, and the same choice is
        // used again for the waits and the stop-hit clips below.
        if (front == true) {
            PlayAnimation(BaseHit2, PlayMode.StopAll);
            // The weapon hit clip is played without StopSameLayer, unlike the death and fall
            // clips.
            PlayAnimation(mWeaponHit2);
        }else {
            PlayAnimation(BaseHit1, PlayMode.StopAll);
            PlayAnimation(mWeaponHit1);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) {
            if (mIsFiring == true) {
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0f) {
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(false);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }
                }else {
                    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
                        StopContinuousShot(true);
                    }else {
                        if (ContinuousShotStopPressWorker != null) {
                            mIsFiring = false;
                            ContinuousShotStopPressWorker();
                        }
                    }
                }
            }else {
                // This resumes the stop-shooting motion on the non-moving clip at its saved time,
                // so the weapon finishes lowering during the stagger; it is stopped once the hit
                // clip ends.
                if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime > 0f && wasPlayingStopShootingAnim == true &&
                AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving != string.Empty) {
                    ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;
                    PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);
                }
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot) {
            if (mIsFiring == true) {
                if (SingleShotCancelWorker != null) SingleShotCancelWorker();
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease) {
            if (mIsFiring || mIsStartShooting) {
                ResetPressReleaseWeapon();
            }
        }

        // Unlike a knockdown, a ground hit keeps the jump and air-attack flags, since it only
        // starts from the ground.
        mIsStartShooting = mIsStopShooting = mIsFiring = mIsIdling = mIsMoving = mIsAttacking = false;


        if (front == true) {
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseHit2), true, true));
        }else {
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseHit1), true, true));
        }

        // The stop-hit clips use StopAll, so the resumed stop-shooting clip is stopped explicitly
        // first.
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);
        if (front == true) {
            PlayAnimation(BaseStopHit2, PlayMode.StopAll);
            PlayAnimation(mWeaponStopHit2, PlayMode.StopSameLayer);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseStopHit2), true, true));
        }else {
            PlayAnimation(BaseStopHit1, PlayMode.StopAll);
            PlayAnimation(mWeaponStopHit1, PlayMode.StopSameLayer);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseStopHit1), true, true));
        }

        
        mIsHit = false;

        //Reset flags that check if player is getting hit
        mGettingHit = false;

        // The same recovery as after a knockdown: restart movement or idle, then resume fire if
        // the hit button is still held.
        if (mIsDirectionWheelPressed == true && mIsMoving == false) {
            mMovingJobId = StartJob(Moving(), true, true);
        }else {
            if (mIsMoving == false) StartJob(Idle(), true, true);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) {
            if (mIsHitButtonPressed == true && mIsFiring == false && mIsProcessingWeaponChangeRequest == false) {
                ContinuousShotFire();
            }
        }else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease) {
            if (mIsHitButtonPressed == true && mIsFiring == false && mIsProcessingWeaponChangeRequest == false) {
                WarmupReleaseWeapon();
            }
        }
    }

    /// <summary>
    /// Starts the idle-to-run blend and then the looping run clips; the ShootingToIdle clip is
    /// stopped first so it does not blend into the run.
    /// </summary>
    System.Collections.IEnumerator AnimRun() {
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingToIdle);

        // The weapon layer's idle pose is carried over to its run pose at the same clip time. For
        // example, an idle clip 0.7 s in makes the run clip start at 0.7 s, so the weapon does not
        // jump.
        if (ActorBA.IsPlaying(mWeaponInIdle)) {
            float animTime = ActorBA[mWeaponInIdle].time;

            StopAnimation(mWeaponInIdle);
            ActorBA[mWeaponInRun].time = animTime;
            PlayAnimation(mWeaponInRun);
        }

        PlayAnimation(BaseIdleToRun);
        PlayAnimation(mWeaponIdleToRun);
        
        // The run clips start only after the base transition clip finishes; the weapon transition
        // is not waited on separately.
        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseIdleToRun), true, true));
        PlayAnimation(BaseRun);
        PlayAnimation(mWeaponRun);
    }
    /// <summary>
    /// Mirrors AnimRun by moving the weapon layer from its run pose back to its idle pose at the
    /// same clip time, then waiting for the run-to-idle transition.
    /// </summary>
    System.Collections.IEnumerator AnimStopRun() {
        if (ActorBA.IsPlaying(mWeaponInRun)) {
            float animTime = ActorBA[mWeaponInRun].time;

            StopAnimation(mWeaponInRun);
            ActorBA[mWeaponInIdle].time = animTime;
            PlayAnimation(mWeaponInIdle);
        }

        PlayAnimation(BaseRunToIdle);
        PlayAnimation(mWeaponRunToIdle);
        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(BaseRunToIdle), true, true));
    }

    /// <summary>
    /// The player faces by flipping the sign of localScale.x from the wheel's TargetAngle, and
    /// angles inside the dead zones leave the facing unchanged. For example, with a delta of 10,
    /// angles from 10 to 170 set a positive x scale and angles from 190 to 350 set a negative one.
    /// The != checks skip the write when the player already faces that way.
    /// </summary>
    protected void SetPlayerOrientation() {
        //Do direction correction only if passes deadzone
        if ((mDirectionWheelDeadZoneEnabled == true && DragSpin.TargetAngle > mDeadZoneAngleDelta && DragSpin.TargetAngle < (180f - mDeadZoneAngleDelta) && mTransform.localScale.x != 1f) ||
            (mDirectionWheelDeadZoneEnabled == false && DragSpin.TargetAngle > 0.1f && DragSpin.TargetAngle < 179.9f && mTransform.localScale.x != 1f)) {
            // The x magnitude is kept and only its sign is set, and y is set to the fixed value
            // 1.4142135 on both branches.
            mTransform.localScale = new Vector3(Mathf.Abs(mTransform.localScale.x), 1.4142135f, 1);

        }else if ((DragSpin.TargetAngle > (180f + mDeadZoneAngleDelta) && DragSpin.TargetAngle < (360f - mDeadZoneAngleDelta) && mTransform.localScale.x != -1f) ||
                  (mDirectionWheelDeadZoneEnabled == false && DragSpin.TargetAngle > 180.1f && mTransform.localScale.x != -1f)) {
            mTransform.localScale = new Vector3(Mathf.Abs(mTransform.localScale.x) * -1f, 1.4142135f, 1);
        }
    }

    /// <summary>
    /// Plays a melee sequence step by step and sends damage messages for each step that collides.
    /// The weapon and its inventory entry are read once here, so a weapon change during the
    /// sequence does not change which message is sent or which critical check is used.
    /// </summary>
    System.Collections.IEnumerator PlayWeaponAnimations(WeaponAnimation[] weaponAnims) {
        InventoryWeapon iwbu =  DataManager.Instance.GetWeapon(mWeaponBeingUsed);
        WeaponName wbu = mWeaponBeingUsed;
        

        // Every clip is stopped before the sequence so the first step does not blend with what was
        // playing.
        ActorBA.animation.Stop();
        for (int i = 0; i < weaponAnims.Length; ++i) {

            //Test if this anim has a swing sound and play it
            if (weaponAnims[i].SwingSound != string.Empty) {
                AudioController.Play(weaponAnims[i].SwingSound);
            }

            //Test if this anim has a grunt sound and play it
            if (weaponAnims[i].GruntSound != string.Empty) {
                AudioController.Play(weaponAnims[i].GruntSound);
            }

            // An AnimTime of 0 means the step runs for its clip's full length, with an optional
            // hit check; any other value plays the step for exactly that many seconds with no hit
            // check.
            if (weaponAnims[i].AnimTime == 0f) {

                //Play this strike
                PlayAnimation(weaponAnims[i].Anim);
                for (int j = 0; j < weaponAnims[i].ConcurrentAnimations.Length; ++j) {
                    PlayAnimation(weaponAnims[i].ConcurrentAnimations[j]);
                }

                if (weaponAnims[i].CollisionDelay == 0f) {
                    //Check for collision with line of sight.
                    if (weaponAnims[i].Collide == true) {
                        // The ray starts 0.4 units behind the player and points the other way,
                        // with its range extended by 0.4 to make up for it. For example, with a
                        // scale x of -1 it starts at x minus 0.4, points toward +x and reaches x
                        // plus CollisionRange.
                        RaycastHit[] hits = Physics.RaycastAll(new Vector3(mTransform.position.x + (mTransform.localScale.x * 0.4f), mFirearmTip.position.y, mTransform.position.z),
                                                                new Vector3(-mTransform.localScale.x, 0f, 0f), weaponAnims[i].CollisionRange + 0.4f, mHittableLayersMask);
                        // RaycastAll returns every collider along the line in the hittable layers,
                        // so one swing can damage several targets. The critical roll is made
                        // separately for each target.
                        foreach (RaycastHit hitInfo in hits) {
                            if (wbu == WeaponName.Lightsaber) {
                                // The slide force has the same sign as the ray direction, so
                                // targets are pushed away from the player. DontRequireReceiver
                                // lets objects with no handler ignore the message.
                                hitInfo.collider.SendMessageUpwards("LightsaberHit", new WeaponDamageInfo(hitInfo.point, WeaponDamage, iwbu.IsCriticalHit(), weaponAnims[i].HitType, weaponAnims[i].SlideForce * mTransform.localScale.x * -1, wbu), SendMessageOptions.DontRequireReceiver);
                            }else {
                                hitInfo.collider.SendMessageUpwards("MeleeHit", new WeaponDamageInfo(hitInfo.point, WeaponDamage, iwbu.IsCriticalHit(), weaponAnims[i].HitType, weaponAnims[i].SlideForce * mTransform.localScale.x * -1, wbu), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    //Wait until this anim is done playing
                    yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(weaponAnims[i].Anim), true, true));

                }else {
                    //Wait until this anim is reaching the collision delay time
                    yield return new WaitForSeconds(mAnimation[weaponAnims[i].Anim].length / mAnimation[weaponAnims[i].Anim].speed * weaponAnims[i].CollisionDelay);

                    //Check for collision with line of sight.
                    if (weaponAnims[i].Collide == true) {
                        // The hit check is delayed to a fraction of the clip's real duration. For
                        // example, a 1.2 s clip at speed 2 lasts 0.6 s, so a delay of 0.25 checks
                        // at 0.15 s and then waits the remaining 0.45 s.
                        RaycastHit[] hits = Physics.RaycastAll(new Vector3(mTransform.position.x + (mTransform.localScale.x * 0.4f), mFirearmTip.position.y, mTransform.position.z),
                                                                new Vector3(-mTransform.localScale.x, 0f, 0f), weaponAnims[i].CollisionRange + 0.4f, mHittableLayersMask);
                        foreach (RaycastHit hitInfo in hits) {
                            if (wbu == WeaponName.Lightsaber) {
                                hitInfo.collider.SendMessageUpwards("LightsaberHit", new WeaponDamageInfo(hitInfo.point, WeaponDamage, iwbu.IsCriticalHit(), weaponAnims[i].HitType, weaponAnims[i].SlideForce * mTransform.localScale.x * -1, wbu), SendMessageOptions.DontRequireReceiver);
                            }else {
                                hitInfo.collider.SendMessageUpwards("MeleeHit", new WeaponDamageInfo(hitInfo.point, WeaponDamage, iwbu.IsCriticalHit(), weaponAnims[i].HitType, weaponAnims[i].SlideForce * mTransform.localScale.x * -1, wbu), SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }

                    //Wait until this anim is done playing
                    yield return new WaitForSeconds(mAnimation[weaponAnims[i].Anim].length / mAnimation[weaponAnims[i].Anim].speed * (1 - weaponAnims[i].CollisionDelay));
                }


            }else {
                //Play this animation for the specified time then move onto next anim
                PlayAnimation(weaponAnims[i].Anim);
                for (int j = 0; j < weaponAnims[i].ConcurrentAnimations.Length; ++j) {
                    PlayAnimation(weaponAnims[i].ConcurrentAnimations[j]);
                }
                // Timed steps do not wait for their clip to end; the next step starts after
                // AnimTime even if the clip is still playing.
                yield return new WaitForSeconds(weaponAnims[i].AnimTime);
            }
        } //end for

        yield return null;
    }

    //Infinitely blinks the player, random intervals apart
    System.Collections.IEnumerator PlayerBlink() {
        while (true) {

            // A random wait of 0.5 to 2.5 seconds comes before each check, so blinks come at
            // irregular intervals.
            yield return new WaitForSeconds(UnityEngine.Random.Range(.5f, 2.5f));

            // A blink plays only while the player is idle. Firing with an empty magazine still
            // counts as idle, and the Bazooka never blinks.
            if (mIsAttacking == false && mIsAirAttacking == false && (mIsFiring == false || mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo <= 0)
                 && mIsMoving == false && mIsJumping == false && mIsJumpingHigher == false && mIsHit == false && mIsKO == false && mIsDead == false && mIsProcessingWeaponChangeRequest == false &&
                 mWeaponBeingUsed != WeaponName.Bazooka) {

                PlayAnimation(Blink, PlayMode.StopSameLayer);
            }
        }
    }

    //Infinitely plays random idle/run weapon animations, random intervals apart
    System.Collections.IEnumerator WeaponIdleRunAnimations() {

        while (true) {
            //Wait a random amount of seconds between the weapon's min and max interval
            yield return new WaitForSeconds(UnityEngine.Random.Range(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.MinRandomIdleRunInterval, AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.MaxRandomIdleRunInterval));

            //If not attacking
            if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomIdleRunAnimation.Length > 0 &&
                mIsAttacking == false && mIsAirAttacking == false && mIsFiring == false && mIsJumping == false && mIsJumpingHigher == false && mIsHit == false && mIsKO == false && mIsDead == false && mIsProcessingWeaponChangeRequest == false) {
                if (AllWeapons [mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound.Length > 0) {
                    // The integer overload of Random.Range excludes its upper bound, so the index
                    // always falls within the array. The sound is chosen independently of the
                    // animation.
                    int soundNumber = UnityEngine.Random.Range(0, AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound.Length);
                    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomAnimationSound[soundNumber]);
                }

                int animNumber = UnityEngine.Random.Range(0, AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomIdleRunAnimation.Length);
                PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomIdleRunAnimation[animNumber]);

                // The next interval starts only after this animation finishes, so random extras
                // never overlap.
                yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.RandomIdleRunAnimation[animNumber]), true, true));
            }
        }
    }

    void SingleShotFire() {

        // Only the time of an accepted shot is recorded. For example, with a 0.5 s minimum and a
        // shot at 10.0, a press at 10.3 is ignored and a press at 10.6 fires.
        if (Time.time - mLastTimeHitButtonPressed > AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MinTimeBetweenShots) {
            mLastTimeHitButtonPressed = Time.time;
            // The shot coroutine always starts. The weapon's own worker, when set, runs alongside
            // it and its job id is kept; SingleShotKillable is passed as the last StartJob
            // argument.
            StartJob (SingleShotFireCo(), true, true);   

            if (SingleShotWorker != null) {
                if (SingleShotKillable == true) {
                    SingleShotWorkerJobId = StartJob(SingleShotWorker(), true, true, true);
                }else {
                    SingleShotWorkerJobId = StartJob(SingleShotWorker(), true, true, false);
                }
            }else {
                // Without a worker, only the weapon's shooting sound plays here.
                AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
            }
        }
    }

}
