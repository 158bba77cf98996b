/*
 * Resolves the player's firearm shots against the scene and drives the weapons that fire while the
 * button is held. A horizontal ray goes in the facing direction (the negative of localScale.x), up
 * to the range of the weapon's current level. It starts at the firearm tip, or near the body for
 * weapons flagged AlwaysRaycastFromOrigin. CheckForHits sends a collision message to the nearest
 * collider it hits, and CheckForAllHits sends one to every collider it hits. Each PressedFire
 * method starts ContinuousShotFirearmDamageAndAmmo, which checks hits and spends one round per
 * tick, and its StopPressingFire partner stops that job by its saved ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Actor
{
    /// <summary>
    /// Finds the nearest hittable collider on the shot line, moves the two bullet collision planes
    /// around it and sends the weapon-specific message. A fresh raycast runs at most once per
    /// CheckForHitsMinInterval seconds unless the cache is empty. Between casts the cached hit is
    /// reused, so a fast-firing weapon keeps striking the same collider at the same point.
    /// </summary>
    private void CheckForHits()
    {
        RaycastHit hitInfo;

        // The cache is refreshed when the interval has passed or when the cached hit has no
        // transform, so the else branch only ever sees a cached hit that has one.
        if(Time.time - mLastTimeCheckForHitsRaycast > CheckForHitsMinInterval || mHitInfoCache.transform == null)
        {
            if(!AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].AlwaysRaycastFromOrigin)
            {
                // Normal cast: it uses the tip's x and y but the player's own z, and reaches
                // RangeX for the current level. Levels are 1-based, hence the index CurrentLevel -
                // 1.
                HitSomething = Physics.Raycast(new Vector3(mFirearmTip.position.x, mFirearmTip.position.y, mTransform.position.z),
                                               new Vector3(-mTransform.localScale.x, 0f, 0f),
                                               out hitInfo,
                                               mDataManager.GetWeapon(mWeaponBeingUsed).RangeX[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1],
                                               mHittableLayersMask);

            }
            else
            {
                // Origin cast: it starts 0.4 units behind the body's x, opposite the firing
                // direction. The range is lengthened by the body-to-tip horizontal distance, so
                // targets between the body and the tip are reached too.
                HitSomething = Physics.Raycast(new Vector3(mTransform.position.x + mTransform.localScale.x * 0.4f, mFirearmTip.position.y, mTransform.position.z),
                                               new Vector3(-mTransform.localScale.x, 0f, 0f),
                                               out hitInfo,
                                               mDataManager.GetWeapon(mWeaponBeingUsed).RangeX[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1] + Mathf.Abs(mTransform.position.x - mFirearmTip.position.x),
                                               mHittableLayersMask);
            }
            // Stored even on a miss, in which case its transform is null and the next call
            // raycasts again.
            mHitInfoCache = hitInfo;
            mLastTimeCheckForHitsRaycast = Time.time;
        }
        else
        {
            hitInfo = mHitInfoCache;
            if(hitInfo.transform != null)
            {
                HitSomething = true;
            }
        }

        if(HitSomething == true)
        {
            // Both planes sit 0.3 units either side of the hit, keeping their own y and z: a hit
            // at x = 12 puts them at 11.7 and 12.3.
            HitPos = hitInfo.point;

            BulletCollisionPlaneLeft.position = new Vector3(HitPos.x - .3f, BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
            BulletCollisionPlaneRight.position = new Vector3(HitPos.x + .3f, BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);

            // For origin casts, a hit behind the tip is pulled onto the tip's x. Facing with
            // positive scale, the shot travels toward -x, so a hit at x = 3 with the tip at x = 2
            // becomes x = 2.
            if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].AlwaysRaycastFromOrigin)
            {
                if(mTransform.localScale.x > 0f)
                {
                    if(HitPos.x > mFirearmTip.position.x)
                        HitPos.x = mFirearmTip.position.x;
                }
                else
                {
                    if(HitPos.x < mFirearmTip.position.x)
                        HitPos.x = mFirearmTip.position.x;
                }
            }

            // Message names match receiver methods such as those on Prop. SendMessageUpwards
            // reaches the collider's object and its parents, and DontRequireReceiver lets objects
            // with no handler ignore it.
            switch(mWeaponBeingUsed)
            {
                case WeaponName.Chainsaw:
                    hitInfo.collider.SendMessageUpwards("ChainsawCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                    break;
                case WeaponName.Flamethrower:
                    hitInfo.collider.SendMessageUpwards("FlamethrowerCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                    break;
                case WeaponName.Machinegun:
                case WeaponName.Minigun:
                case WeaponName.Pistol:
                case WeaponName.Revolver:
                    // Bullet weapons deliver their hit after a travel delay of distance divided by
                    // a speed: 10 for Machinegun and Pistol, 14 for Minigun and Revolver. A hit
                    // 5.3 units away gives distance 5.0 and a delay of 0.5 s or about 0.36 s.
                    float distance = 0f;

                    if(!AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].AlwaysRaycastFromOrigin)
                    {
                        // The 0.3 subtracted equals the collision planes' offset from the hit
                        // point.
                        distance = Mathf.Abs(mFirearmTip.position.x - HitPos.x) - 0.3f;
                    }
                    else
                    {
                        // Origin-cast weapons measure from the body, where their ray began.
                        distance = Mathf.Abs(mTransform.position.x - HitPos.x) - 0.3f;
                    }

                    // The critical-hit roll is made now, when the job is created, not when the
                    // delayed message arrives.
                    if(mWeaponBeingUsed == WeaponName.Machinegun || mWeaponBeingUsed == WeaponName.Pistol)
                        StartJob(DelayedMessage(hitInfo.collider, distance / 10f, "ParticleCollision",
                                 new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed)),
                                 true, true, false);
                    else
                        StartJob(DelayedMessage(hitInfo.collider, distance / 14f, "ParticleCollision",
                                 new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed)),
                                 true, true, false);

                    break;
                // Every other weapon, Plasmagun included, gets WeaponCollision at once.
                default:
                    hitInfo.collider.SendMessageUpwards("WeaponCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }
        else
        {
            // On a miss, both planes are moved 50000 units out along the facing direction, for
            // example to x = -50000 when localScale.x is 1.
            BulletCollisionPlaneLeft.transform.position = new Vector3(50000f * -mTransform.localScale.x,
                                                                      BulletCollisionPlaneLeft.position.y,
                                                                      BulletCollisionPlaneLeft.position.z);

            BulletCollisionPlaneRight.transform.position = new Vector3(50000f * -mTransform.localScale.x,
                                                                      BulletCollisionPlaneRight.position.y,
                                                                      BulletCollisionPlaneRight.position.z);
        }
    }

    /// <summary>
    /// Waits the given seconds, then sends the message upward from comp without requiring a
    /// receiver. CheckForHits uses it to model bullet travel time.
    /// </summary>
    private IEnumerator DelayedMessage(Component comp, float time, string message, object value)
    {
        yield return new WaitForSeconds(time);

        comp.SendMessageUpwards(message, value, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Piercing version of the hit check. It casts along the same line as CheckForHits, has no
    /// cache, and messages every collider hit, in the order RaycastAll returns them.
    /// </summary>
    private void CheckForAllHits()
    {
        RaycastHit[] hits;

        if(!AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].AlwaysRaycastFromOrigin)
        {
            hits = Physics.RaycastAll(new Vector3(mFirearmTip.position.x, mFirearmTip.position.y, mTransform.position.z),
                                      new Vector3(-mTransform.localScale.x, 0f, 0f),
                                      mDataManager.GetWeapon(mWeaponBeingUsed).RangeX[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1],
                                      mHittableLayersMask);
        }
        else
        {
            hits = Physics.RaycastAll(new Vector3(mTransform.position.x + mTransform.localScale.x * 0.4f, mFirearmTip.position.y, mTransform.position.z),
                                      new Vector3(-mTransform.localScale.x, 0f, 0f),
                                      mDataManager.GetWeapon(mWeaponBeingUsed).RangeX[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1] + Mathf.Abs(mTransform.position.x - mFirearmTip.position.x),
                                      mHittableLayersMask);
        }

        if(hits.Length > 0)
        {
            // The chainsaw drags while it touches anything: Speed drops to a fifth of
            // mOriginalSpeed (5 becomes 1). It is restored when a tick hits nothing, or by
            // ChainsawStopPressingFire.
            if(mWeaponBeingUsed == WeaponName.Chainsaw)
            {
                Speed = mOriginalSpeed / 5f;
            }

            for(int i = 0; i < hits.Length; i++)
            {
                // HitPos is overwritten for each hit, so after the loop it holds the last one
                // processed.
                HitPos = hits[i].point;

                if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].AlwaysRaycastFromOrigin)
                {
                    if(mTransform.localScale.x > 0f)
                    {
                        if(HitPos.x > mFirearmTip.position.x)
                            HitPos.x = mFirearmTip.position.x;
                    }
                    else
                    {
                        if(HitPos.x < mFirearmTip.position.x)
                            HitPos.x = mFirearmTip.position.x;
                    }
                }

                // There is no delayed bullet path here: Plasmagun and other weapons fall through
                // to WeaponCollision.
                switch(mWeaponBeingUsed)
                {
                    case WeaponName.Chainsaw:
                        hits[i].collider.SendMessageUpwards("ChainsawCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                        break;
                    case WeaponName.Flamethrower:
                        hits[i].collider.SendMessageUpwards("FlamethrowerCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                        break;
                    default:
                        hits[i].collider.SendMessageUpwards("WeaponCollision", new WeaponDamageInfo(HitPos, WeaponDamage, mInventoryWeaponBeingUsed.IsCriticalHit(), mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);
                        break;
                }
            }
        }
        else if(mWeaponBeingUsed == WeaponName.Chainsaw)
        {
            Speed = mOriginalSpeed;
        }
    }

    /// <summary>
    /// Signatures for the shot handlers: plain press, release and cancel actions, a cancel taking
    /// whether it happens mid-shot, and coroutine-returning workers.
    /// </summary>
    private delegate void SingleShotCancelDelegate();
    private delegate void CancelShotDelegate(bool midshotCancel);
    private delegate void ContinuousShotDelegate();
    private delegate void PressReleaseShotDelegate();
    private delegate IEnumerator SingleShotDelegate();
    private delegate IEnumerator PressReleaseWorkerDelegate();

    /// <summary>
    /// Repeating fire loop shared by the continuous weapons. It reads the weapon data once and
    /// ticks every 1 / RoundsPerSecond seconds for the current level; 8 rounds per second gives
    /// 0.125 s. Each tick checks hits and then spends one round through the data manager. The first
    /// tick runs as soon as the job starts.
    /// </summary>
    private IEnumerator ContinuousShotFirearmDamageAndAmmo()
    {
        DataManager dm = mDataManager;
        InventoryWeapon iw = mDataManager.GetWeapon(mWeaponBeingUsed);

        float delay = 1f / iw.RoundsPerSecond[iw.CurrentLevel - 1];

        while(iw.CurrentAmmo > 0)
        {
            // Flamethrower, Plasmagun and Chainsaw pass through every target in range; the rest
            // hit only the nearest.
            if(mWeaponBeingUsed == WeaponName.Flamethrower || mWeaponBeingUsed == WeaponName.Plasmagun || mWeaponBeingUsed == WeaponName.Chainsaw)
            {
                CheckForAllHits();
            }
            else
            {
                CheckForHits();
            }

            dm.SetWeaponAmmo(mWeaponBeingUsed, iw.CurrentAmmo - 1, true);

            // Once the last round is spent, fire input is released, the empty-firearm job starts
            // and the continuous shot is stopped before the loop exits.
            if(iw.CurrentAmmo <= 0)
            {
                mHitButton = false;
                mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
                StopContinuousShot(false);
                break;
            }

            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// With ammo, this runs an immediate hit check, starts the trail and starts the loop, saving
    /// the job ID that MinigunStopPressingFire needs. Without ammo and with AutoWeapon on, it
    /// switches to the strongest weapon with ammo. If that lookup returns Nada or Bowl, or if
    /// AutoWeapon is off, the empty-firearm job runs instead.
    /// </summary>
    private void MinigunPressedFire()
    {
        if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
        {
            CheckForHits();
            GameParticleController.Instance.StartMinigunTrail();
            mMinigunDamageAndAmmoJobId = StartJob(ContinuousShotFirearmDamageAndAmmo());
        }
        else
        {
            if(DataManager.Instance.AutoWeapon)
            {
                WeaponName wn = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
                if(wn != WeaponName.Nada && wn != WeaponName.Bowl)
                {
                    // The dry-fire sound is looked up from the current weapon before SwitchWeapon
                    // and mWeaponShift are given the new one.
                    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
                    SwitchWeapon(wn);
                    mWeaponShift.SetWeapon(wn);
                }
                else
                {
                    mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
                }
            }
            else
            {
                mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
            }
        }
    }

    /// <summary>
    /// Stops the trail and the loop by its saved ID; ResetPlayer calls this even when no minigun
    /// loop is running.
    /// </summary>
    private void MinigunStopPressingFire()
    {
        GameParticleController.Instance.StopMinigunTrail();
        StopJob(mMinigunDamageAndAmmoJobId);
    }

    /// <summary>
    /// Same flow as MinigunPressedFire, with the machinegun trail and job ID.
    /// </summary>
    private void MachinegunPressedFire()
    {
        if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
        {
            CheckForHits();
            GameParticleController.Instance.StartMachinegunTrail();
            mMachinegunDamageAndAmmoJobId = StartJob(ContinuousShotFirearmDamageAndAmmo());
        }
        else
        {
            if(DataManager.Instance.AutoWeapon)
            {
                WeaponName wn = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
                if(wn != WeaponName.Nada && wn != WeaponName.Bowl)
                {
                    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
                    SwitchWeapon(wn);
                    mWeaponShift.SetWeapon(wn);
                }
                else
                {
                    mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
                }
            }
            else
            {
                mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
            }
        }
    }

    private void MachinegunStopPressingFire()
    {
        GameParticleController.Instance.StopMachinegunTrail();
        StopJob(mMachinegunDamageAndAmmoJobId);
    }

    /// <summary>
    /// Same flow, but with no trail and no up-front hit check; the loop's first tick does the first
    /// check.
    /// </summary>
    private void FlamethrowerPressedFire()
    {
        if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
        {
            mFlamethrowerDamageAndAmmoJobId = StartJob(ContinuousShotFirearmDamageAndAmmo());
        }
        else
        {
            if(DataManager.Instance.AutoWeapon)
            {
                WeaponName wn = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
                if(wn != WeaponName.Nada && wn != WeaponName.Bowl)
                {
                    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
                    SwitchWeapon(wn);
                    mWeaponShift.SetWeapon(wn);
                }
                else
                {
                    mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
                }
            }
            else
            {
                mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
            }
        }
    }

    private void FlamethrowerStopPressingFire()
    {
        StopJob(mFlamethrowerDamageAndAmmoJobId);
    }

    /// <summary>
    /// Same flow as the flamethrower; the loop's CheckForAllHits applies the chainsaw slowdown.
    /// </summary>
    private void ChainsawPressedFire()
    {
        if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
        {
            mChainsawDamageAndAmmoJobId = StartJob(ContinuousShotFirearmDamageAndAmmo());
        }
        else
        {
            if(DataManager.Instance.AutoWeapon)
            {
                WeaponName wn = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
                if(wn != WeaponName.Nada && wn != WeaponName.Bowl)
                {
                    AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
                    SwitchWeapon(wn);
                    mWeaponShift.SetWeapon(wn);
                }
                else
                {
                    mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
                }
            }
            else
            {
                mEmptyFirearmJobId = StartJob(EmptyContinuousShotFirearm());
            }
        }
    }

    /// <summary>
    /// Speed is restored first, because the loop may have left it at a fifth when fire was released
    /// during contact.
    /// </summary>
    private void ChainsawStopPressingFire()
    {
        Speed = mOriginalSpeed;
        StopJob(mChainsawDamageAndAmmoJobId);
    }

    private IEnumerator PlasmagunPress()
    {
        // The ball loop begins only after the weapon's StartShootingTime has passed.
        yield return new WaitForSeconds(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StartShootingTime);
        GameParticleController.Instance.PlasmagunBallLoop(false, 0f, 0);
    }

    private IEnumerator PlasmagunRelease()
    {
        // On release, the charging loop is stopped and replaced by one started with true,
        // 2.3999999 and the hittable mask. PlasmagunFinishPress stops that one 2.6 s later.
        GameParticleController.Instance.PlasmagunStopBallLoop();
        GameParticleController.Instance.PlasmagunBallLoop(true, 2.3999999f, mHittableLayersMask);

        yield return new WaitForSeconds(2.6f);

        PlasmagunFinishPress();
    }

    private void PlasmagunCancelPress(bool midshotCancel)
    {
        // Only a mid-shot cancel plays the cancel sound; ResetPlayer passes false to stop the loop
        // without it.
        if(midshotCancel)
            AudioController.Play("Plasmagun shot cancel");
        GameParticleController.Instance.PlasmagunStopBallLoop();
    }

    private void PlasmagunFinishPress()
    {
        GameParticleController.Instance.PlasmagunStopBallLoop();
    }

    /// <summary>
    /// Plays numConcorrentSounds copies of one sound, the i-th with i * interval as its third
    /// argument; three copies at 0.5 give 0, 0.5 and 1.0. The handles are kept for StopSound, and
    /// any previous handle array is replaced without being stopped.
    /// </summary>
    private void StartSound(string soundName, int numConcorrentSounds, float interval)
    {
        mAudioObject = new AudioObject[numConcorrentSounds];
        for(int i = 0; i < numConcorrentSounds; i++)
        {
            mAudioObject[i] = AudioController.Play(soundName, 1f, (i * interval));
        }
    }

    /// <summary>
    /// Ends a StartSound group. Copies after the first that have played less than minTime seconds
    /// are stopped. Looping is turned off on every copy still held, so the others end after their
    /// current pass. The handles are then dropped, so a second call does nothing.
    /// </summary>
    private void StopSound(float minTime)
    {
        if(mAudioObject != null)
        {
            for(int i = 0; i < mAudioObject.Length; i++)
            {
                if(mAudioObject[i] != null)
                {
                    if(i > 0 && mAudioObject[i].audio.time < minTime)
                    {
                        mAudioObject[i].Stop();
                    }
                    mAudioObject[i].audio.loop = false;
                    mAudioObject[i] = null;
                }
            }
            mAudioObject = null;
        }
    }

    public bool CanBeAttacked()
    {
        // Not attackable while being hit, in either kind of jump, knocked out or dead.
        if(mGettingHit || mIsJumping || mIsJumpingHigher || mIsKO || mIsDead)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool IsJumping()
    {
        return mIsJumping || mIsJumpingHigher;
    }

    public void Billing(float moneyPercentage)
    {
        // The cut is truncated toward zero. 250 coins at 0.1 costs 25, but 5 coins at 0.1 gives
        // 0.5, which becomes 0 and skips both the effects and the deduction.
        int coins = (int)(mDataManager.NumberOfCoins * moneyPercentage);
        if(coins > 0)
        {
            GameParticleController.Instance.Billing(mTransform.position + new Vector3(0f, 1.2f, -0.3f));
            GameParticleController.Instance.ShowPlayerMoney(-coins, Color.red, 0f, TextTransform);
            mDataManager.NumberOfCoins -= coins;
        }
    }

    /// <summary>
    /// Returns the player to idle: stops movement, animation and all jobs, and clears the state
    /// flags. It also restores hittability and player-enemy collisions and removes any
    /// NavMeshAgent.
    /// </summary>
    public void ResetPlayer()
    {
        StopArrowMovement();
        ActorBA.StopAll();
        ActorBA.animation.Stop();
        StopAllJobs();

        mIsDead = false;
        mIsKO = false;
        mGettingHit = false;
        mIsFiring = false;
        mIsStartShooting = mIsStopShooting = mIsFiring = mIsIdling = mIsMoving = mIsAttacking = false;

        MakePlayerHittable();
        
        Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);

        NavMeshAgent nma = GetComponent<NavMeshAgent>();

        if(nma != null)
        {
            Destroy(nma);
        }

        // Stopped and then played again, so the weapon's background sound starts over.
        if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BackgroundSound != string.Empty)
        {
            AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BackgroundSound);
            AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BackgroundSound);
        }

        // StopAllJobs has already ended the loops; these calls also stop the trail and plasma
        // effects the loops started.
        MachinegunStopPressingFire();
        MinigunStopPressingFire();
        PlasmagunCancelPress(false);
        FlamethrowerStopPressingFire();
        BirdShotCancel();
        SetPlayerToNormalColor();

        // Idle is started after StopAllJobs, so it is not cancelled with the rest.
        StartJob(Idle());
    }

    private void UnloadEverything()
    {
        // Stops every job, then the named jobs again by ID.
        StopAllJobs();

        StopArrowMovement();

        StopJob(mPlayerBlinkJobId);
        StopJob(mBlinkRedJobId);
        StopJob(mBoingJobId);
        StopJob(mArrowMovementJobId);
        StopJob(mEnergyRecoveryJobId);
        StopJob(SingleShotWorkerJobId);

        // The skinned renderer's shared mesh is destroyed and the reference cleared, so the
        // renderer is not left pointing at a destroyed mesh.
        Destroy(ActorBA.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        ActorBA.GetComponent<SkinnedMeshRenderer>().sharedMesh = null;
    }
}
