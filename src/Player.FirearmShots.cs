/*
 * Runs the player's firearm attacks in three styles. Single shots count up to a reload. Continuous
 * fire has start, loop and stop phases. Press-and-release weapons warm up and fire only if
 * released late enough. Each phase is a coroutine started with StartJob, and its id is kept in a
 * field so a later phase can stop it; StopContinuousShot, for example, stops the firing and sound
 * jobs before it starts the stop job. The flags mIsFiring, mIsStartShooting, mIsStopShooting and
 * mIsReloading mark the running phase, and several phase ends call ProcessWeaponChangeRequest. The
 * cake and vomit hit handlers at the end take energy and start KO.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Actor {
  /// <summary>
  /// Time value written into the stop-shooting animation states by StopContinuousShotFireCo: into
  /// the non-moving stop clip on every stop, and into StopShooting when a stop arrives while an
  /// earlier stop is still running.
  /// </summary>
  float mStopContinuousAnimationTime;

  /// <summary>
  /// True while StopContinuousShotFireCo is in its stop sequence. A second stop request that
  /// arrives while it is true skips the stop sounds and only rewinds the clips.
  /// ContinuousShotFireCo clears it so the next stop counts as a fresh one.
  /// </summary>
  bool mIsStopShooting;

  /// <summary>
  /// Fires one shot of a single-shot weapon. A shot plays Shoot and raises mCurrentShotNumber while
  /// the counter is below NumShotsBeforeReload - 1; otherwise the counter goes back to 0 and
  /// ShootReload plays. With NumShotsBeforeReload = 3, counters 0 and 1 fire (becoming 1 and 2) and
  /// the call at counter 2 reloads, so every third call reloads. The coroutine waits out the clip
  /// before clearing mIsFiring.
  /// </summary>
  IEnumerator SingleShotFireCo() {
    mIsFiring = true;

    // Copies the per-level reload count into the shared weapon entry. Level 1 reads element 0, so
    // CurrentLevel must be between 1 and the array length.
    if (mInventoryWeaponBeingUsed.NumShotsBeforeReload != null) {
      AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].NumShotsBeforeReload = mInventoryWeaponBeingUsed.NumShotsBeforeReload[mInventoryWeaponBeingUsed.CurrentLevel - 1];
    }

    // The moving branch stops Breath first and resets the puff timers afterwards. Apart from that,
    // and the order in which Shoot and ShootFlame are stopped, it matches the standing branch.
    if (mIsMoving) {
      StopAnimation(Breath);

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber < AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].NumShotsBeforeReload - 1) {
        mIsReloading = false;

        AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber++;

        // Each clip is passed to StopAnimation before PlayAnimation, so a shot fired while the
        // previous one is still playing stops that clip before starting it again.
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot);
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot, PlayMode.StopSameLayer);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame, PlayMode.StopSameLayer);

        // A ShootTime of 0 means waiting for the Shoot animation itself through WaitForAnim. Any
        // other value is a fixed wait in seconds.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootTime == 0.0f) {
          yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot), true, true));
        } else {
          yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootTime);
        }
      } else {
        mIsReloading = true;

        AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber = 0;

        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame);
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload, PlayMode.StopSameLayer);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame, PlayMode.StopSameLayer);

        // Same rule for reloading: a ShootReloadTime of 0 waits for the ShootReload clip,
        // otherwise it waits that many seconds.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReloadTime == 0.0f) {
          yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload), true, true));
        } else {
          yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReloadTime);
        }
      }

      // Restarts the puff timing from the moment the moving shot finished, with puffing marked as
      // not started.
      mLastTimePuffing = Time.time;
      mStartedPuffing = false;
    } else {
      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber < AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].NumShotsBeforeReload - 1) {
        mIsReloading = false;

        AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber++;

        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame);
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot, PlayMode.StopSameLayer);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame, PlayMode.StopSameLayer);

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootTime == 0.0f) {
          yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot), true, true));
        } else {
          yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootTime);
        }
      } else {
        mIsReloading = true;

        AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber = 0;

        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame);
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload, PlayMode.StopSameLayer);
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootFlame, PlayMode.StopSameLayer);

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReloadTime == 0.0f) {
          yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReload), true, true));
        } else {
          yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootReloadTime);
        }
      }
    }

    // mIsFiring is cleared only after the wait, so the whole shot or reload counts as firing. A
    // weapon change request is handled only when one is not already being processed.
    mIsFiring = false;

    if (!mIsProcessingWeaponChangeRequest) {
      ProcessWeaponChangeRequest();
    }
  }

  /// <summary>
  /// Throttles presses of a continuous weapon by MinTimeBetweenShots. With 0.5 and a last press at
  /// 10.0, a call at 10.3 does nothing, and a call at 10.6 proceeds and stores 10.6. The timestamp
  /// and ContinuousShotPressWorker update even with zero ammo; only the firing job needs ammo.
  /// </summary>
  void ContinuousShotFire() {
    if (Time.time - mLastTimeHitButtonPressed > (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].MinTimeBetweenShots)) {
      mLastTimeHitButtonPressed = Time.time;

      if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
        mIsFiring = true;

        // Cancels a pending stop sequence so a new burst does not run alongside the stop
        // coroutine. This is also why the stop job's id is stored.
        StopJob(mStopContinuousShotJobId);

        mContinuousShotJobId = StartJob(ContinuousShotFireCo(), true, true, true);
      }

      if (ContinuousShotPressWorker != null) {
        ContinuousShotPressWorker();
      }
    }
  }

  /// <summary>
  /// Starts a continuous burst. It stops any stop clips, starts the start sound, plays
  /// StartShooting and waits for it, then starts the loop sound and Shoot. The coroutine ends after
  /// that and leaves the loop running until StopContinuousShot.
  /// </summary>
  IEnumerator ContinuousShotFireCo() {
    mIsStopShooting = false;

    if (mIsMoving) {
      StopAnimation(Breath);

      StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);
      StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);

      mIsStartShooting = true;

      // With no DelayBeforeLoop, the start sound plays now and the loop sound plays after the
      // StartShooting wait below. With a delay, ContinuousShotSounds plays both at once and passes
      // the delay to the loop sound.
      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DelayBeforeLoop == 0.0f) {
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound, 0.1f);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
        }
      } else {
        mContinuousShotSoundsJobId = StartJob(ContinuousShotSounds(), true, true, true);
      }

      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.PositioningAnimation, PlayMode.StopSameLayer);

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting != "") {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting, PlayMode.StopSameLayer);

        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting), true, true));
      }

      mIsStartShooting = false;

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DelayBeforeLoop == 0.0f) {
        // NumberOfShotsInLoop 0 plays ShootingSound directly through AudioController. Otherwise
        // ShotSoundMinTime goes to StopSound and the shot count and interval go to StartSound.
        // StopContinuousShotFireCo stops the sound the same two ways.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop == 0) {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
        } else {
          StopSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShotSoundMinTime);
          StartSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound,
                     AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop,
                     AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IntervalBetweenShots);
        }
      }

      // mIsMoving is read again after the StartShooting wait, since the player may have started or
      // stopped moving during it.
      if (!mIsMoving) {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop, PlayMode.StopSameLayer);
      } else {
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
      }

      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot, PlayMode.StopSameLayer);

      mLastTimePuffing = Time.time;
      mStartedPuffing = false;
    } else {
      // The standing branch starts IdleShootingBaseLoop before the start sequence. Unlike the
      // moving branch, it does not stop Breath or reset the puff timers.
      mIsStartShooting = true;

      StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);
      StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);

      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop, PlayMode.StopSameLayer);
      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.PositioningAnimation, PlayMode.StopSameLayer);

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DelayBeforeLoop == 0.0f) {
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound, 0.1f);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
        }
      } else {
        mContinuousShotSoundsJobId = StartJob(ContinuousShotSounds(), true, true, true);
      }

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting != "") {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting, PlayMode.StopSameLayer);

        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting), true, true));
      }

      mIsStartShooting = false;

      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DelayBeforeLoop == 0.0f) {
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop == 0) {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
        } else {
          StopSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShotSoundMinTime);
          StartSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound,
                     AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop,
                     AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IntervalBetweenShots);
        }
      }

      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot, PlayMode.StopSameLayer);
    }

    // One more frame, then the coroutine ends; Shoot and the loop sound keep playing until they
    // are stopped elsewhere.
    yield return null;
  }

  /// <summary>
  /// Used only when DelayBeforeLoop is non-zero. It plays the start sound and hands ShootingSound
  /// to AudioController.Play with volume 1.0 and DelayBeforeLoop as the last argument, so both are
  /// queued in one step.
  /// </summary>
  IEnumerator ContinuousShotSounds() {
    AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound);
    if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound != "") {
      AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
      AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
    }

    AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound, 1.0f, AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DelayBeforeLoop);

    yield return null;
  }

  /// <summary>
  /// Stops the firing and delayed-sound jobs before the stop job starts, so no start-phase code
  /// runs after the stop sequence begins. nonMoving selects the StopShootingNonMoving clip instead
  /// of StopShooting.
  /// </summary>
  void StopContinuousShot(bool nonMoving = false) {
    StopJob(mContinuousShotJobId);
    StopJob(mContinuousShotSoundsJobId);

    mStopContinuousShotJobId = StartJob(StopContinuousShotFireCo(nonMoving), true, true, true);

    if (ContinuousShotStopPressWorker != null) {
      ContinuousShotStopPressWorker();
    }
  }

  /// <summary>
  /// Ends a continuous burst. A first stop stops the start and loop sounds, plays the stop sound
  /// and a stop clip, and waits. A stop that arrives while one is running only rewinds the clips.
  /// Afterwards it either re-fires if the button is still held or moves toward idle. mIsFiring
  /// stays true for the whole sequence.
  /// </summary>
  IEnumerator StopContinuousShotFireCo(bool nonMoving) {
    mIsStartShooting = false;
    mIsFiring = true;

    // Stays 0 when nonMoving is true, so later Time.time - StopShootingStarted is large and the
    // computed wait comes out negative, which skips the wait.
    float StopShootingStarted = 0.0f;

    if (mIsMoving) {
      if( AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving!="" )
        ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;

      // A repeated stop request skips the sounds, which already played, and sets the stop clips to
      // mStopContinuousAnimationTime.
      if (mIsStopShooting) {
        ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time = mStopContinuousAnimationTime;
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving != "")
          ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;
      } else {
        mIsStopShooting = true;

        // The start sound is stopped only when the weapon sets StopStartSoundWhenStopping, so by
        // default it can play on over the stop.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopStartSoundWhenStopping && AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound, 0.05f);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop == 0) {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound, 0.1f);
        } else {
          StopSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShotSoundMinTime);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound != "") {
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound);
        }
      }

      if (!nonMoving) {
        StopShootingStarted = Time.time;
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting, PlayMode.StopSameLayer);
      } else {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving, PlayMode.StopSameLayer);
      }

      // A StopShootingTime of 0 waits for the StopShooting clip; in this moving branch the wait is
      // skipped when that clip name is empty. Otherwise it waits a fixed number of seconds.
      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0.0f) {
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting != "") {
          yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting), true, true));
        }
      } else {
        yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime);
      }

      // If ContinuousShotFire restarts during the wait, this job is stopped before reaching here,
      // and ContinuousShotFireCo clears the flag instead.
      mIsStopShooting = false;
    } else {
      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving != "")
        ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving].time = mStopContinuousAnimationTime;

      if (mIsStopShooting) {
        ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].time = mStopContinuousAnimationTime;
      } else {
        mIsStopShooting = true;

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopStartSoundWhenStopping && AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound != "") {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound, 0.05f);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.NumberOfShotsInLoop == 0) {
          AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound, 0.1f);
        } else {
          StopSound(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShotSoundMinTime);
        }

        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound != "") {
          AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingSound);
        }
      }

      // Standing: the idle shooting base loop is kept under the stop clip and stopped once the
      // wait ends.
      PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop, PlayMode.StopSameLayer);

      if (!nonMoving) {
        StopShootingStarted = Time.time;
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting, PlayMode.StopSameLayer);
      } else {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving, PlayMode.StopSameLayer);
      }

      // Unlike the moving branch, this wait does not check for an empty StopShooting name.
      if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime == 0.0f) {
        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting), true, true));
      } else {
        yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime);
      }

      StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop);

      mIsStopShooting = false;
    }

    // The follow-up below runs only when the player is not jumping, hit, KO or dead.
    mIsFiring = false;

    if (!mIsJumping &&
        !mIsJumpingHigher &&
        !mIsHit &&
        !mIsKO &&
        !mIsDead) {

      // The flag is read again after ProcessWeaponChangeRequest. If it is set by then, the refire
      // and idle steps are skipped.
      if (!mIsProcessingWeaponChangeRequest) {
        ProcessWeaponChangeRequest();
      }

      if (!mIsProcessingWeaponChangeRequest) {
        // If a continuous weapon is still held, a new burst starts at once and this coroutine
        // exits. ContinuousShotFire still applies its MinTimeBetweenShots throttle.
        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot &&
            mHitButton) {
          ContinuousShotFire();

          yield break;
        } else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingToIdle != "") {
          if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting != "") {
            // Waits out the rest of the stop clip, less StopShootingTime that was already waited.
            // With length 1.2, a start at 5.0, now 5.5 and StopShootingTime 0.3, it waits 1.2 -
            // 0.5 - 0.3 = 0.4 s.
            float waitTime = ActorBA[AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting].length - (Time.time - StopShootingStarted) - AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingTime;

            if (waitTime > 0.0f) {
              yield return new WaitForSeconds(waitTime);
            }
          }

          // ShootingToIdle plays only when standing; a moving player keeps whatever the stop clip
          // left.
          if (!mIsMoving) {
            if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop != "") {
              StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop);
            }

            PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingToIdle, PlayMode.StopSameLayer);
          }
        }
      }
    }
  }

  /// <summary>
  /// Press handler for warm-up weapons. With ammo, it starts the warm-up and press-worker jobs and
  /// takes one round at press time, so a press later cancelled by an early release has still used
  /// it. Without ammo, it plays the dry sound and, if AutoWeapon is on, switches to
  /// GetMostPowerfulWeaponWithAmmo unless that returns Nada or Bowl.
  /// </summary>
  void WarmupReleaseWeapon() {
    if (mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0) {
      mWarmupReleaseWeaponJobId = StartJob(WarmupReleaseWeaponCo(), true, true, true);
      mPressWorkerJobId = StartJob(PressWorker(), true, true, true);

      mDataManager.SetWeaponAmmo(mWeaponBeingUsed, mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo - 1, true);
    } else { //DRY SHOOT
      AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
      
      if (DataManager.Instance.AutoWeapon) {
          WeaponName weaponToSwitch = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();

          if (weaponToSwitch != WeaponName.Nada && weaponToSwitch != WeaponName.Bowl) {
              SwitchWeapon(weaponToSwitch);
              mWeaponShift.SetWeapon(weaponToSwitch);
          }
      }
    }
  }

  /// <summary>
  /// Records the warm-up start time, which ShootReleaseWeapon reads. After StartShootingTime it
  /// moves to the ready sound and clip.
  /// </summary>
  IEnumerator WarmupReleaseWeaponCo() {
    mIsFiring = true;
    mIsStartShooting = false;

    mStartWarmupTime = Time.time;

    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound);
    PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting, PlayMode.StopSameLayer);

    yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingTime);

    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReadyToShootSound);
    PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReadyToShoot, PlayMode.StopSameLayer);

    yield return null;
  }

  /// <summary>
  /// Release handler. The shot fires only if the press lasted more than StartShootingTime + 0.3 s.
  /// With StartShootingTime 1.0 and warm-up at 20.0, a release at 21.2 (1.2 s) resets the weapon
  /// and one at 21.4 fires. Both flags are set before the check, so ResetPressReleaseWeapon clears
  /// them on the early path.
  /// </summary>
  void ShootReleaseWeapon() {
    mIsStartShooting = true;
    mIsFiring = true;

    if (Time.time - mStartWarmupTime > AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingTime + 0.3f) {
      AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReadyToShootSound, 0.1f);
      AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);

      mShootReleaseWeaponJobId = StartJob(ShootReleaseWeaponCo(), true, true, true);

      // The ReleaseWorker job id is not stored, so nothing here can stop it.
      StartJob(ReleaseWorker(), true, true, true);
    } else {
      ResetPressReleaseWeapon();
    }
  }

  /// <summary>
  /// Cancels a press-and-release attack. It clears the flags, stops the warm-up job, stops the
  /// three sounds with a 0.1 argument and the three clips, then plays a transition clip unless the
  /// player is jumping, hit, KO or dead. The press worker is stopped only when
  /// CancelPressReleaseWorker is assigned, which is then called with true.
  /// </summary>
  void ResetPressReleaseWeapon() {
    mIsFiring = false;
    mIsStartShooting = false;

    StopJob(mWarmupReleaseWeaponJobId);

    AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingSound, 0.1f);
    AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReadyToShootSound, 0.1f);
    AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound, 0.1f);

    StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShooting);
    StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReadyToShoot);
    StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot);

    if (!mIsJumping &&
        !mIsJumpingHigher &&
        !mIsHit &&
        !mIsKO &&
        !mIsDead) {
      if (!mIsMoving) {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingToIdle, PlayMode.StopSameLayer);
      } else {
        PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting, PlayMode.StopSameLayer);
      }
    }

    if (CancelPressReleaseWorker != null) {
      StopJob(mPressWorkerJobId);

      CancelPressReleaseWorker(true);
    }

    if (!mIsProcessingWeaponChangeRequest) {
      ProcessWeaponChangeRequest();
    }
  }

  /// <summary>
  /// Plays Shoot, then keeps the firing flags set for a fixed 2.6 s before the weapon can act
  /// again.
  /// </summary>
  IEnumerator ShootReleaseWeaponCo() {
    PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot, PlayMode.StopSameLayer);

    yield return new WaitForSeconds(2.6f);

    mIsFiring = false;
    mIsStartShooting = false;

    if (!mIsJumping &&
        !mIsJumpingHigher &&
        !mIsHit &&
        !mIsKO &&
        !mIsDead) {

      if (!mIsProcessingWeaponChangeRequest) {
        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.Shoot);

        // A true return from ProcessWeaponChangeRequest ends the coroutine before any refire or
        // idle transition.
        if (ProcessWeaponChangeRequest()) {
          yield break;
        }
      }

      if (!mIsProcessingWeaponChangeRequest) {
        // A still-held button starts another warm-up, which takes ammo or dry-fires as in
        // WarmupReleaseWeapon.
        if (mHitButton) {
          WarmupReleaseWeapon();

          yield break;
        } else if (!mIsMoving) {
          if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop != "") {
            StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop);
          }
          PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingToIdle, PlayMode.StopSameLayer);

        } else {
          PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting, PlayMode.StopSameLayer);
        }
      }
    }
  }

  /// <summary>
  /// Ignored while already getting hit, jumping, KO or Unhittable; mIsDead is not checked here. The
  /// energy subtraction goes to VariableEnergy and is copied to Energy. StopAllJobs runs after the
  /// recovery job is stopped, so any firing coroutine is cancelled before KO starts with
  /// BaseCakeImpact.
  /// </summary>
  public void CakeKOEvent(int energy) {
    if (!mGettingHit &&
        !mIsJumping &&
        !mIsJumpingHigher &&
        !mIsKO &&
        !Unhittable) {

      mGettingHit = true;

      StopJob(mEnergyRecoveryJobId);

      VariableEnergy -= energy;
      Energy = VariableEnergy;

      StopAllJobs();

      AudioController.Play("Splot");
      StartJob(KO(BaseCakeImpact), true, true, true);
    }
  }

  /// <summary>
  /// Same gate and steps as CakeKOEvent, with the same sound, but KO starts with BaseVomitImpact.
  /// </summary>
  public void VomitKOEvent(int energy) {
    if (!mGettingHit &&
        !mIsJumping &&
        !mIsJumpingHigher &&
        !mIsKO &&
        !Unhittable) {

      mGettingHit = true;

      StopJob(mEnergyRecoveryJobId);

      VariableEnergy -= energy;
      Energy = VariableEnergy;

      StopAllJobs();

      AudioController.Play("Splot");
      StartJob(KO(BaseVomitImpact), true, true, true);
    }
  }
}
