/*
 * Runs the player character: movement and jump tuning, the energy and XP values stored in
 * DataManager and shown on UI fill bars, per-weapon animation names, a queue of weapon-change
 * requests, and touch handlers for the direction wheel and jump button. Long-running behaviour
 * runs as coroutine jobs started with StartJob, and their ids are kept in fields so StopJob can
 * cancel them later. Weapon switching goes SwitchWeapon, then ProcessWeaponChangeRequest, then
 * ProcessWeaponChangeRequestCo, then SwitchWeaponCo, which calls SetWeaponBeingUsed. That last
 * call loads the mWeapon* animation names that the other animation calls read. Input handlers do
 * nothing while DontAnswerToInput is set or either energy value is at or below zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;
using Object = UnityEngine.Object;

public partial class Player : Actor
{
    public Vector3 Speed = new Vector3(1f, 0f, 1f);

    private Vector3 mOriginalSpeed;

    public float HitButtonPressMaxTime = 0.3f;
    public float CheckForHitsMinInterval = 0.2f;

    private float mDeadZoneAngleDelta = 10f;

    public float Gravity = 18f;
    public float JumpPower = 6f;
    public float SpinJumpPower = 4f;
    public float TimeBeforeSpin = 0.1f;
    public float MinHeight = 0.5890425f, MaxHeight = 2.4f;

    private float mYMovement = -0.16333f;
    private float mPoseTimeDivider;

    public int serialInt;
    public string BaseCakeImpact, BaseVomitImpact;
    public string BaseDeath01, BaseDeath02, BaseDeathTwitch;
    public string BaseFall01, BaseFall02, BaseFall02Death, BaseGetup;
    public string BaseHit1, BaseHit2;
    public string BaseIdle, BaseIdleToRun;
    public string BaseJumpDown, BaseJumpUp;
    public string BaseKo1, BaseKo2;
    public string BaseLand;
    public string BaseRun, BaseRunSlow;
    public string BaseRunToIdle;
    public string BaseSpecialMoveFlareLoop;
    public string BaseSpecialMoveFlareStart;
    public string BaseSpecialMoveStart;
    public string BaseSpecialMoveStop1, BaseSpecialMoveStop2;
    public string BaseSpin;
    public string BaseStartJump;
    public string BaseStopHit1, BaseStopHit2;
    public string Blink, Breath;
    /// <summary>
    /// Names of the current weapon's body animations. SetWeaponBeingUsed overwrites them on every
    /// switch, so code that plays them always gets the currently equipped weapon's clips.
    /// </summary>
    private string mWeaponDeath01;
    private string mWeaponDeath02, mWeaponDeathLoop, mWeaponDeathTwitch, mWeaponFall01, mWeaponFall02,
        mWeaponFall02Death, mWeaponGetup,
        mWeaponHit1, mWeaponHit2, mWeaponIdle, mWeaponIdleToRun, mWeaponJumpDown,
        mWeaponJumpUp;
    private string mWeaponKo1, mWeaponKo2, mWeaponKoLoop, mWeaponLand, mWeaponRun, mWeaponRunSlow, mWeaponRunToIdle, mWeaponStartJump,
        mWeaponStopHit1, mWeaponStopHit2, mWeaponInIdle, mWeaponInRun;
    private HashSet<string> mLoadedAnimations;
    /// <summary>
    /// Indexed through mWeaponNameToIndex rather than by the enum value, so every WeaponName used
    /// at runtime must have an entry in that dictionary.
    /// </summary>
    public Weapon[] AllWeapons;
    public WeaponName[] EquippedWeapons;
    public bool LoveMode; 

    public string BulletCollisionPlaneLeftTag,
                  BulletCollisionPlaneRightTag,
                  BulletCollisionPlaneCenterLeftTag,
                  BulletCollisionPlaneRightLeftTag,
                  BulletCollisionPlaneLeftLeftTag,
                  BulletCollisionPlaneCenterRightTag,
                  BulletCollisionPlaneRightRightTag,
                  BulletCollisionPlaneLeftRightTag;

    public Transform BulletCollisionPlaneLeft, BulletCollisionPlaneRight,
                     BulletCollisionPlaneCenterLeft, BulletCollisionPlaneRightLeft, BulletCollisionPlaneLeftLeft,
                     BulletCollisionPlaneCenterRight, BulletCollisionPlaneRightRight, BulletCollisionPlaneLeftRight;

    public Transform TextTransform;

    private bool mIsMoving;
    private bool mIsIdling;
    private bool mIsAttacking;
    private bool mIsAirAttacking;
    private bool mIsFiring;
    private bool mIsStartShooting;
    private bool mIsJumping;
    private bool mIsJumpingHigher;
    private bool mIsSpinning;
    private bool mIsKO;
    private bool mIsHit;
    private bool mIsDead;
    private bool mBeingSmashedInAir;

    private WeaponName mWeaponBeingUsed;
    public WeaponName WeaponBeingUsed { get { return mWeaponBeingUsed; } }

    private InventoryWeapon mInventoryWeaponBeingUsed;
    /// <summary>
    /// CurrentLevel is treated as 1-based: level 1 reads index 0 of the per-level arrays. A level
    /// of 0 would index -1 and throw. The same holds for WeaponSlide below.
    /// </summary>
    public int WeaponDamage { get { return mInventoryWeaponBeingUsed.DamagePerRound[mInventoryWeaponBeingUsed.CurrentLevel - 1]; } }
    public WeaponType GetWeaponType { get { return mInventoryWeaponBeingUsed.WType; } }
    public float WeaponSlide { get { return mInventoryWeaponBeingUsed.SlidePerRound[mInventoryWeaponBeingUsed.CurrentLevel - 1]; } }

    /// <summary>
    /// A pending switch and the Time.time it was asked for. ProcessWeaponChangeRequestCo uses that
    /// time to skip requests more than 0.5 seconds old.
    /// </summary>
    private class WeaponChangeRequest
    {
        public WeaponName weaponName;
        public float time;

        public WeaponChangeRequest(WeaponName name, float newTime)
        {
            weaponName = name;
            time = newTime;
        }
    }

    /// <summary>
    /// SwitchWeapon appends to this list. The processing coroutine copies it and clears it on each
    /// pass.
    /// </summary>
    private List<WeaponChangeRequest> mWeaponChangeRequestList;

    /// <summary>
    /// True while ProcessWeaponChangeRequestCo runs, so SwitchWeapon does not start a second copy
    /// of it.
    /// </summary>
    private bool mIsProcessingWeaponChangeRequest;

    /// <summary>
    /// Ids returned by StartJob, kept so the matching coroutine can be cancelled with StopJob.
    /// </summary>
    private long mAnimRunJobId;
    private long mAnimStopRunJobId;
    private long mMovingJobId;
    private long mStopMovingJobId;
    private long mPlayerBlinkJobId;

    public Weapon GetWeapon(WeaponName weaponName)
    {
        // The Dictionary indexer throws KeyNotFoundException for a name that has no index entry.
        return AllWeapons[mWeaponNameToIndex[weaponName]];
    }

    private Dictionary<WeaponName, int> mWeaponNameToIndex;

    private bool mIsHitButtonPressed;
    private bool mHitButton;
    private float mLastTimeHitButtonPressed;

    private WeaponShift mWeaponShift;

    public bool WeaponChanged;

    private GameObject mAmmoPanelContainer;
    private GameObject mAmmoIcon;
    private UILabel mAmmoLabel;

    private float mLastTimePuffing;
    private bool mStartedPuffing;
    private Transform mFirearm;

    private Transform mHeadTransform;

    private bool mIsReloading;

    private long mContinuousShotJobId;
    private long mContinuousShotSoundsJobId;
    private long mStopContinuousShotJobId;

    private long mMinigunDamageAndAmmoJobId;
    private long mMachinegunDamageAndAmmoJobId;
    private long mFlamethrowerDamageAndAmmoJobId;
    private long mChainsawDamageAndAmmoJobId;
    private long mEmptyFirearmJobId;

    private AudioObject[] mAudioObject;
    private float mStartWarmupTime;
    private bool mReadyToShoot;
    private long mWarmupReleaseWeaponJobId;
    private long mShootReleaseWeaponJobId;
    private Transform mFirearmTip;
    private bool HitSomething;
    private Vector3 HitPos;

    private int mHittableLayersMask;
    private int mEnemyWeaponLayerMask;
    private int mShotgunHittableLayersMask;
    private int mPlayerLayer;
    private int mEnemyLayer;

    private DataManager mDataManager;
    private int mEnergyRecoveryRate;

    private UIFilledSprite mXPBar;
    private UIFilledSprite mEnergyBar;
    private UIFilledSprite mVariableEnergyBar;

    public float MinEnergy;

    /// <summary>
    /// The setter clamps the stored value to the range MinEnergy to PlayerMaxEnergy, then updates
    /// the bar with the fraction of max; for example, 50 of 100 gives a fill of 0.5. The upper
    /// clamp runs first, so if MinEnergy were above the max, MinEnergy would win.
    /// </summary>
    public float Energy { 
        get 
        { 
            return mDataManager.PlayerEnergy; 
        } 
        set 
        { 
            mDataManager.PlayerEnergy = value;
            if(mDataManager.PlayerEnergy > mDataManager.PlayerMaxEnergy)
            {
                mDataManager.PlayerEnergy = mDataManager.PlayerMaxEnergy;
            }
            if(mDataManager.PlayerEnergy < MinEnergy)
            {
                mDataManager.PlayerEnergy = MinEnergy;
            }
            mEnergyBar.fillAmount = (mDataManager.PlayerEnergy / mDataManager.PlayerMaxEnergy);

        } 
    }

    /// <summary>
    /// Any value above 40 resets XP to 0 and grants one available point, with a sound and
    /// particles. The overshoot is not carried over: 38 plus 5 gives 0, not 3. A value of exactly
    /// 40 does not level up, and one assignment grants at most one point.
    /// </summary>
    public float XP
    {
        get
        {
            return mDataManager.PlayerXP;
        }
        set
        {
            mDataManager.PlayerXP = value;
            if(mDataManager.PlayerXP > 40)
            {
                mDataManager.PlayerXP = 0;
                mDataManager.XPPointsAvailable++;
                AudioController.Play("Level Up", 1, 0.5f);
                GameParticleController.Instance.LevelUp();
            }
            mXPBar.fillAmount = (mDataManager.PlayerXP / 40);
        }
    }

    public Vector3 Position 
    { 
        get { return mTransform.position; }
        set { mTransform.position = value; }
    }

    [HideInInspector]
    public float InitialY;

    /// <summary>
    /// Clamped the same way as Energy but drawn on its own bar. Jumping spends from this value, and
    /// StartEnergyRecovery raises it back toward Energy.
    /// </summary>
    public float VariableEnergy 
    {
        get 
        {
            return mDataManager.PlayerVariableEnergy; 
        }
        set
        {
            mDataManager.PlayerVariableEnergy = value;
            if(mDataManager.PlayerVariableEnergy > mDataManager.PlayerMaxEnergy)
            {
                mDataManager.PlayerVariableEnergy = mDataManager.PlayerMaxEnergy;
            }
            if(mDataManager.PlayerVariableEnergy < MinEnergy)
            {
                mDataManager.PlayerVariableEnergy = MinEnergy;
            }
            mVariableEnergyBar.fillAmount = (mDataManager.PlayerVariableEnergy / mDataManager.PlayerMaxEnergy);
        }
    }

    public bool Unhittable;

    private long mEnergyRecoveryJobId;

    private bool mGettingHit;
    private float mLastTimeCheckForHitsRaycast;

    private RaycastHit mHitInfoCache;

    public bool DontAnswerToInput;
    private float mLastTimeMoved;

    private bool mShowingArrow;
    private Animation mArrowMovementAnim;
    private long mArrowMovementJobId;

    /// <summary>
    /// Multicast delegate. It stays null until a callback is registered, which is why
    /// NotifyPlayerDead checks it first.
    /// </summary>
    private Action mPlayerDeathDelegates;

    private InGameGUIViewController mInGameGUIViewController;
    private bool mDirectionWheelDeadZoneEnabled;

    private float mDeltaHeight;

    private Transform mShadowTransform;
    private Transform mShadowSpriteTransform;
    private float mInitShadowPosY;
    private Vector3 mInitShadowScale;
    private bool mIsDirectionWheelPressed;

    private Transform mMotion;
    private Vector3 mLastMotionPos;
    private Camera mCamera;

    private float mLastTimeAirStroke;
    private bool mStrokeEnemyInLastHit;

    private int mCurrentNumberOfSwings;
    private bool mHasAirStriken;

    public float TimeBetweenEachAirStrike = 0.2f;
    public float MinHeightToAirStrike = 1f;
    private float mLastTimeHit;

    private long mBoingJobId;

    private long mBlinkRedJobId;

    private SingleShotDelegate SingleShotWorker;
    private SingleShotCancelDelegate SingleShotCancelWorker;
    private bool SingleShotKillable = true;
    private long SingleShotWorkerJobId;

    private ContinuousShotDelegate ContinuousShotPressWorker;
    private ContinuousShotDelegate ContinuousShotStopPressWorker;

    private PressReleaseWorkerDelegate PressWorker;

    private PressReleaseWorkerDelegate ReleaseWorker;

    private CancelShotDelegate CancelPressReleaseWorker;

    private long mPressWorkerJobId;

    /// <summary>
    /// Touch id of the finger that last pressed the wheel. Releases and drags from any other touch
    /// are ignored.
    /// </summary>
    private int mDirectionWheelTouchId;

    /// <summary>
    /// Adding the same callback twice makes it run twice. Each unregister call removes one
    /// occurrence.
    /// </summary>
    public void RegisterPlayerDeathCallback(Action callback)
    {
        mPlayerDeathDelegates += callback;
    }

    public void UnregisterPlayerDeathCallback(Action callback)
    {
        mPlayerDeathDelegates -= callback;
    }

    /// <summary>
    /// The arrow is hidden and its loop job stopped first, so the loop cannot show the arrow again
    /// after death. Controls are then disabled before the delayed death menu job starts and
    /// listeners are told.
    /// </summary>
    private void NotifyPlayerDead()
    {
        HideMovementArrow();

        StopJob(mArrowMovementJobId);

        mInGameGUIViewController.ActivateControls(false);

        StartJob(PresentDeathMenu(), true, true, true);

        if (mPlayerDeathDelegates != null)
        {
            mPlayerDeathDelegates();
        }
    }

    /// <summary>
    /// Waits two seconds, then shows the menu only if it is not already active. It uses
    /// DeathMenuViewController if the object has one, otherwise the survival variant. If neither is
    /// present, the object is activated without calling Show.
    /// </summary>
    private IEnumerator PresentDeathMenu()
    {
        yield return new WaitForSeconds(2f);

        if(!mInGameGUIViewController.DeathMenu.activeSelf)
        {
            mInGameGUIViewController.DeathMenu.SetActive(true);
            if(mInGameGUIViewController.DeathMenu.GetComponent<DeathMenuViewController>() != null )
            {
                mInGameGUIViewController.DeathMenu.GetComponent<DeathMenuViewController>().Show();
            }
            else if(mInGameGUIViewController.DeathMenu.GetComponent<DeathMenuSurvivalViewController>() != null)
            {
                mInGameGUIViewController.DeathMenu.GetComponent<DeathMenuSurvivalViewController>().Show();
            }
        }
    }

    /// <summary>
    /// Receives SmoothMoves user trigger events. Only triggers fired from the "base run" animation
    /// have an effect, playing a footstep sound.
    /// </summary>
    private void AnimationTriggerCallback(UserTriggerEvent ute)
    {
        switch(ute.animationName)
        {
            case "base run":
                AudioController.Play("Footstep");
            break;
        }
    }

    /// <summary>
    /// Zero-pads the ammo count to the number of digits in the current level's maximum. For
    /// example, a max of 120 gives format "D3", so 7 rounds shows as "007/120".
    /// </summary>
    private void SetAmmoPanelValue(int ammo)
    {
        string zerosInString = mDataManager.GetWeapon(mWeaponBeingUsed).MaxAmountOfAmmo[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1].ToString();
        mAmmoLabel.text = ammo.ToString("D" + zerosInString.Length) + "/" + zerosInString;
    }

    /// <summary>
    /// Records the weapon both here and in DataManager, then copies all of that weapon's animation
    /// names into the mWeapon* fields. It must run before any of those fields are played for the
    /// new weapon.
    /// </summary>
    private void SetWeaponBeingUsed(WeaponName weapon)
    {
        mWeaponBeingUsed = weapon;

        mInventoryWeaponBeingUsed = DataManager.Instance.GetWeapon(mWeaponBeingUsed);
        DataManager.Instance.WeaponBeingUsed = weapon;

        mWeaponDeath01            = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponDeath01;                        
        mWeaponDeath02            = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponDeath02;                         
        mWeaponDeathLoop          = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponDeathLoop;                       
        mWeaponDeathTwitch        = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponDeathTwitch;                      
        mWeaponFall01             = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponFall01;                           
        mWeaponFall02             = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponFall02;                           
        mWeaponFall02Death        = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponFall02Death;                      
        mWeaponGetup              = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponGetup;                            
        mWeaponHit1               = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponHit1;                             
        mWeaponHit2               = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponHit2;                             
        mWeaponIdle               = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponIdle;                             
        mWeaponIdleToRun          = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponIdleToRun;                        
        mWeaponJumpDown           = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponJumpDown;                         
        mWeaponJumpUp             = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponJumpUp;                           
        mWeaponKo1                = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponKo1;                              
        mWeaponKo2                = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponKo2;                              
        mWeaponKoLoop             = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponKOLoop;                           
        mWeaponLand               = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponLand;                             
        mWeaponRun                = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponRun;                              
        mWeaponRunSlow            = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponRunSlow;                          
        mWeaponRunToIdle          = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponRunToIdle;                        
        mWeaponStartJump          = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponStartJump;                        
        mWeaponStopHit1           = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponStopHit1;                         
        mWeaponStopHit2           = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.WeaponStopHit2;                         
        mWeaponInIdle             = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.IdleWeaponIn;                           
        mWeaponInRun              = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BaseAnimations.RunWeaponIn;                            
    }

    #region Energy Recovery
    
    /// <summary>
    /// Each frame adds rate times frame time; for example, a rate of 20 at 0.02 s per frame adds
    /// 0.4. The value is capped at Energy so the final frame does not overshoot, and the loop ends
    /// once VariableEnergy reaches Energy.
    /// </summary>
    private IEnumerator StartEnergyRecovery()
    {
        while(VariableEnergy < Energy)
        {
            VariableEnergy += mEnergyRecoveryRate * Time.deltaTime;
            if(VariableEnergy > Energy)
            {
                VariableEnergy = Energy;
            }
            yield return null;
        }
    }
    #endregion

    #region Switch Weapon

    /// <summary>
    /// Choosing the weapon already in use cancels every pending request. A repeat of the first
    /// queued weapon replaces the whole queue with one fresh request, and any other weapon is
    /// appended.
    /// </summary>
    public void SwitchWeapon(WeaponName weapon)
    {
        if(weapon == WeaponBeingUsed)
        {
            mWeaponChangeRequestList.Clear();
            WeaponChanged = false;
            return;
        }

        if (mWeaponChangeRequestList.Count == 0)
        {
            mWeaponChangeRequestList.Add(new WeaponChangeRequest(weapon, Time.time));
        }
        else if ( weapon == mWeaponChangeRequestList[0].weaponName )
        {
            mWeaponChangeRequestList.Clear();
            mWeaponChangeRequestList.Add(new WeaponChangeRequest(weapon, Time.time));
        }
        else 
        {
            mWeaponChangeRequestList.Add(new WeaponChangeRequest(weapon, Time.time));
        }

        // Processing starts only when the player is free, no processing is running and no weapon
        // is firing. Otherwise the request stays in the list.
        if (IsIdlingOrRunning() && !mIsProcessingWeaponChangeRequest && !mIsFiring)
        {
            ProcessWeaponChangeRequest();
        }
    }

    /// <summary>
    /// Only action flags are checked, so moving or idling both count as free, but any attack, jump,
    /// hit, KO or death does not.
    /// </summary>
    public bool IsIdlingOrRunning()
    {
        return !(mIsAttacking || mIsAirAttacking || mIsFiring || mIsJumping || mIsJumpingHigher || mIsHit || mIsKO || mIsDead);
    }

    /// <summary>
    /// Returns whether a processing job was started. A continuous-shot weapon's looping shoot
    /// animations are stopped first. Nada means no weapon, so the lookup is skipped for it.
    /// </summary>
    private bool ProcessWeaponChangeRequest()
    {
        if (mWeaponChangeRequestList.Count > 0)
        {
            mIsProcessingWeaponChangeRequest = true;
            if ( mWeaponBeingUsed != WeaponName.Nada )
            {
                WeaponType weaponType = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType;

                if (weaponType == WeaponType.FirearmContinuousShot)
                {
                    StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop);
                    StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
                }
            }

            StartJob(ProcessWeaponChangeRequestCo(), true, true, false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Each outer pass takes a snapshot of the queue and clears it, so requests added while this
    /// coroutine is waiting are handled on the next pass.
    /// </summary>
    private IEnumerator ProcessWeaponChangeRequestCo()
    {
        while (mWeaponChangeRequestList.Count > 0)
        {
            StopJob(mContinuousShotJobId);

            List<WeaponChangeRequest> tmpList = new List<WeaponChangeRequest>(mWeaponChangeRequestList);
            mWeaponChangeRequestList.Clear();

            for (int i = 0; i < tmpList.Count; i++)
            {
                // Stale requests are dropped, but the last one is always applied. For example,
                // with A requested at t=1.0 and B at t=1.2, running at t=1.8 skips A and applies
                // B, while running at t=1.3 applies A and then B.
                if (i == tmpList.Count - 1 || Time.time - tmpList[i].time < 0.5f)
                {
                    // Only the final weapon in the snapshot plays its background and weapon-in
                    // sounds, so skipped-through weapons stay silent.
                    if (i == tmpList.Count - 1)
                    {
                        if (AllWeapons[mWeaponNameToIndex[tmpList[i].weaponName]].BackgroundSound != string.Empty)
                        {
                            AudioController.Play(AllWeapons[mWeaponNameToIndex[tmpList[i].weaponName]].BackgroundSound);
                        }

                        if (AllWeapons[mWeaponNameToIndex[tmpList[i].weaponName]].WeaponInSound != string.Empty)
                        {
                            AudioController.Play(AllWeapons[mWeaponNameToIndex[tmpList[i].weaponName]].WeaponInSound);
                        }
                    }


                    // Restarts the run clip at the time it had reached, so the stride does not
                    // jump back to the start during the switch.
                    if (mIsMoving)
                    {
                        float animTime = ActorBA[mWeaponRun].time;
                        StopAnimation(mWeaponRun);
                        mAnimation[mWeaponRun].time = animTime;
                        mAnimation.Play(mWeaponRun);
                    }
                    else
                    {
                        StopAnimation(mWeaponIdle);
                    }

                    // mWeaponBeingUsed still holds the old weapon here, because SetWeaponBeingUsed
                    // runs later inside SwitchWeaponCo. This clears the old weapon's animations,
                    // the pending stop-shooting job and its background sound.
                    if (mWeaponBeingUsed != WeaponName.Nada)
                    {
                        StopAnimation(mWeaponInIdle);
                        StopAnimation(mWeaponInRun);
                        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShootingNonMoving);

                        StopJob(mStopContinuousShotJobId);

                        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BackgroundSound != string.Empty)
                        {
                            AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].BackgroundSound);
                        }

                        StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.StopShooting);
                    }

                    mLastTimePuffing = Time.time;
                    mStartedPuffing = false;

                    ChooseWeaponDelegate(tmpList[i].weaponName);

                    // Waits for the switch animation to finish before the next request in the
                    // snapshot is applied.
                    yield return StartCoroutine(StartJobAsCoroutine(SwitchWeaponCo(tmpList[i].weaponName), true, true));

                    // If the fire button is still held when the last switch ends, firing resumes
                    // in the new weapon's style: continuous fire or warm-up.
                    if (i == tmpList.Count - 1)
                    {
                        if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
                        {
                            if (mIsHitButtonPressed)
                            {
                                ContinuousShotFire();
                            }
                        }
                        else if (AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
                        {
                            if (mIsHitButtonPressed)
                            {
                                WarmupReleaseWeapon();
                            }
                        }
                    }
                }
            }
        }
        // Cleared only after the queue is empty, which lets SwitchWeapon start processing again.
        mIsProcessingWeaponChangeRequest = false;
        WeaponChanged = false;
        yield return null;
    }

    /// <summary>
    /// Plays the weapon-in clip over the run or idle loop and waits for it to end. The loop is
    /// restarted only if no jump, attack, hit, KO or death began meanwhile and the moving state
    /// still matches. The idle branch resets both idle clips to time 0 so the body and weapon
    /// layers stay in step.
    /// </summary>
    private IEnumerator SwitchWeaponCo(WeaponName weaponName)
    {
        SetWeaponBeingUsed(weaponName);

        AmmoPanelAnimation();

        if (mIsMoving)
        {
            PlayAnimation(mWeaponInRun, PlayMode.StopSameLayer);
            PlayAnimation(mWeaponRun, PlayMode.StopSameLayer);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mWeaponInRun), true, true));
            if (mIsMoving && !mIsJumping && !mIsJumpingHigher && !mIsAttacking && !mIsAirAttacking && !mIsHit && !mIsKO && !mIsDead)
            {
                PlayAnimation(mWeaponRun, PlayMode.StopSameLayer);
            }
        }
        else
        {
            PlayAnimation(mWeaponInIdle, PlayMode.StopSameLayer);
            PlayAnimation(mWeaponIdle, PlayMode.StopSameLayer);
            yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim(mWeaponInIdle), true, true));
            if (!mIsMoving && !mIsJumping && !mIsJumpingHigher && !mIsAttacking && !mIsAirAttacking && !mIsHit && !mIsKO && !mIsDead)
            {
                ActorBA[BaseIdle].time = 0f;
                ActorBA[mWeaponIdle].time = 0f;
                PlayAnimation(BaseIdle, PlayMode.StopSameLayer);
                PlayAnimation(mWeaponIdle, PlayMode.StopSameLayer);
            }
        }

        // Transform.Find returns null if this child path does not exist under the player.
        mFirearmTip = mTransform.Find("Frank/Root/Motion/Everything/Weapon front");
    }

    #endregion

    #region Direction Wheel Handling

    /// <summary>
    /// A press records which touch owns the wheel. A release from a different touch is ignored, so
    /// lifting a second finger does not stop movement.
    /// </summary>
    private void DirectionWheelPressed(GameObject go, bool pressed)
    {
        if(DontAnswerToInput || Energy <= 0 || VariableEnergy <= 0)
        {
            return;
        }

        if (pressed)
        {
            mDirectionWheelTouchId = UICamera.currentTouchID;
        }

        if (!pressed && UICamera.currentTouchID != mDirectionWheelTouchId)
        {
            return;
        }

        mIsDirectionWheelPressed = pressed;

        DirectionWheel(pressed);
    }

    /// <summary>
    /// Drags from the owning touch count as a press, so a drag can also start movement if the
    /// player was not moving.
    /// </summary>
    private void DirectionWheelDragged(GameObject go, Vector2 drag)
    {
        if (DontAnswerToInput || Energy <= 0 || VariableEnergy <= 0)
        {
            return;
        }

        if (UICamera.currentTouchID != mDirectionWheelTouchId)
        {
            return;
        }

        mIsDirectionWheelPressed = true;
        DirectionWheel(true);
    }

    /// <summary>
    /// Only a DragSpin.TargetAngle above 180 resets the idle timer and hides the low-energy arrow.
    /// </summary>
    private void DirectionWheel(bool pressed)
    {
        if (DragSpin.TargetAngle > 180f)
        {
            mLastTimeMoved = Time.time;
            if (mShowingArrow)
            {
                HideMovementArrow();
            }
        }

        // Pending stop jobs are cancelled before Moving starts, so a running stop sequence cannot
        // undo the new movement.
        if (!mIsMoving && !mIsJumping && !mIsAttacking && !mIsHit && !mIsKO && !mIsDead && pressed)
        {
            StopJob(mStopMovingJobId);
            StopJob(mAnimStopRunJobId);
            mMovingJobId = StartJob(Moving(), true, true, true);
        }
        else if (mIsMoving  && !mIsJumping && !mIsAttacking && !mIsHit && !mIsKO && !mIsDead && !pressed)
        {
            // The flag is cleared at once so other checks made before StopMoving runs already see
            // the player as not moving.
            mIsMoving = false;
            StopJob(mMovingJobId);
            StopJob(mAnimRunJobId);
            mStopMovingJobId = StartJob(StopMoving(), true, true, true);
        }
    }

    #endregion

    #region Low Energy Arrow Handling

    public void HideMovementArrow()
    {
        mShowingArrow = false;
        mInGameGUIViewController.ArrowMovement.SetActive(false);
    }

    /// <summary>
    /// Also cancels the checking loop, unlike HideMovementArrow, so the arrow will not reappear by
    /// itself.
    /// </summary>
    public void StopArrowMovement()
    {
        HideMovementArrow();

        StopJob(mArrowMovementJobId);
    }

    /// <summary>
    /// Checks every 3 seconds and shows the arrow after more than 6 seconds without movement, when
    /// no enemies are on screen and input is allowed. For example, with the last move at t=10 and
    /// checks at 13, 16 and 19, it appears at 19, because 16 gives exactly 6.
    /// </summary>
    private IEnumerator ShowMovementArrowCo()
    {
        while (true)
        {
            if (Time.time - mLastTimeMoved > 6f && !mShowingArrow && !EnemyManagementSystem.Instance.AreEnemiesOnScreen() && !DontAnswerToInput)
            {
                mShowingArrow = true;
                mArrowMovementAnim.Rewind();
                mInGameGUIViewController.ArrowMovement.SetActive(true);
            }
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Restarts the count used by ShowMovementArrowCo's more-than-6-seconds test.
    /// </summary>
    public void ResetMovementTimer()
    {
        mLastTimeMoved = Time.time;
    }

    #endregion
        
    #region Jump Logic

    /// <summary>
    /// A first jump needs at least 10% of max energy in VariableEnergy. A press below that does
    /// nothing.
    /// </summary>
    public void JumpButtonPressed(GameObject go, bool pressed)
    {
        if (DontAnswerToInput || Energy <= 0 || VariableEnergy <= 0)
        {
            return;
        }

        if (pressed && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead)
        {
            if (VariableEnergy >= (mDataManager.PlayerMaxEnergy * 0.1f))
            {
                mIsIdling = false;
                mIsJumping = true;
                mIsMoving = false;
                mIsAttacking = false;

                // All running jobs are stopped before the jump job starts, so movement coroutines
                // cannot fight it and the new job is not cancelled.
                StopAllJobs();

                // Lowering Energy to the current spendable value means recovery can only climb
                // back to the pre-jump amount. The cost is then 10% of max times the weapon's
                // per-level multiplier; for example, a max of 100 and a multiplier of 1.5 cost 15.
                Energy = VariableEnergy;

                VariableEnergy -= ((mDataManager.PlayerMaxEnergy * 0.1f) * mInventoryWeaponBeingUsed.EnergySpentJumping[mInventoryWeaponBeingUsed.CurrentLevel - 1]);

                StopJob(mEnergyRecoveryJobId);

                StartJob(Jump(false, JumpPower), true, true, true);
            }
        }
        else if (pressed && mIsJumping && !mIsJumpingHigher && !mIsAirAttacking && !mIsHit && !mIsKO && !mIsDead)
        {
            // A second press during the first jump, but not during an air attack, starts the
            // higher jump after TimeBeforeSpin. This one spends no energy.
            mIsJumpingHigher = true;
            mIsIdling = false;
            mIsMoving = false;
            StartJob(JumpHigher(TimeBeforeSpin), true, true, true);
        }
    }

    #endregion
}
