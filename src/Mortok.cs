/*
 * Runs a two-form boss enemy, with each form on its own bone-animation rig, and turns the first
 * form into the second through a scripted transformation when the first energy bar runs out.
 * Behaviour runs as chained jobs. Each Idle or Idlev2 pass waits, then starts an attack, a run,
 * the viagra move or a walk. During a walk, LateUpdate turns root motion into agent speed and
 * starts the next action once the player is in range, and every attack or cough job ends by
 * starting a new Idle pass. Each weapon handler halves damage until the second form, blinks the
 * mesh red and, once energy reaches zero, stops all jobs and starts DeathAnimation. That call
 * either transforms the boss with refilled energy or, in the second form, plays the end movie,
 * saves progress and loads the main menu.
 */
using System.Collections;
using UnityEngine;
using SmoothMoves;

public class Mortok : Enemy 
{
    /// <summary>
    /// Rig for the first form; Awake and InactivateAllBoneAnimations also point ActorBA back at it.
    /// </summary>
    public BoneAnimation		Mortokv1;
    /// <summary>
    /// Rig that is visible only while the transformation animations play, between the two forms.
    /// </summary>
    public BoneAnimation		MortokTransformation;
    /// <summary>
    /// Rig for the second form, made active by SetMortokV2.
    /// </summary>
    public BoneAnimation		Mortokv2;

    /// <summary>
    /// Hides the inherited member with the same name; a new run may start only when more than this
    /// many seconds have passed since mLastTimeRan.
    /// </summary>
    new const float				TimeBetweenRuns = 5;
    /// <summary>
    /// Seconds that must pass since mLastTimeCoughed before LateUpdate lets the first form cough
    /// again.
    /// </summary>
    const float					MinTimeBetweenCoughs = 20;

    /// <summary>
    /// Receives this boss in Start; every Idle and Idlev2 pass asks it to issue enemies.
    /// </summary>
    public BossEnemyGenerator	EnemyGenerator;
    /// <summary>
    /// Body collider of the second form; the transformation enables it at the same step that
    /// disables EnemyCollider.
    /// </summary>
    public Collider				EnemyCollider2;
    /// <summary>
    /// Weapon collider of the second form; SetMortokV1 disables it and it comes back on only after
    /// the transformation finishes.
    /// </summary>
    public Collider				WeaponCollider2;
    /// <summary>
    /// Shotgun collider of the second form, switched on and off together with WeaponCollider2.
    /// </summary>
    public Collider				ShotgunCollider2;

    /// <summary>
    /// Id of the latest red-blink job, single or looping, so a looping blink can replace it and
    /// death or unloading can stop it.
    /// </summary>
    long 						mBlinkRedJobId;

    /// <summary>
    /// Boss health bar found by tag in Start; UpdateHealthBar sets its fill from the energy ratio.
    /// </summary>
    UIFilledSprite				mBossHealthBar;

    /// <summary>
    /// False in the first form, so every hit handler passes on only half the damage; set true once
    /// the second form begins.
    /// </summary>
    bool						mIsMoreVulnerable;
    /// <summary>
    /// Mask with only the player's layer bit set, e.g. layer 9 gives 1 &lt;&lt; 9 = 512.
    /// </summary>
    int							mPlayerLayerMask;
    /// <summary>
    /// Time.time when the last run started; compared with TimeBetweenRuns in Idle and LateUpdate.
    /// </summary>
    float						mLastTimeRan;
    /// <summary>
    /// Time.time of the last cough; SetMortokV1 also resets it, so a fresh first form cannot cough
    /// at once.
    /// </summary>
    float						mLastTimeCoughed;

    /// <summary>
    /// Drone handle returned by AudioController.Play in SetMortokV1; DoViagra fades it out and the
    /// viagra animation triggers fade it back in.
    /// </summary>
    AudioObject					mDroneSound;

    /// <summary>
    /// Whether the first form has done its viagra move since SetMortokV1; until then, coming into
    /// range starts DoViagra instead of an attack.
    /// </summary>
    bool						mDidViagra;

    /// <summary>
    /// Switches EnemyBlink, LateUpdate and DeathAnimation over to second-form behaviour.
    /// </summary>
    bool						mIsMortokv2;

    /// <summary>
    /// Set on the second-form death so the ending sequence is started only once.
    /// </summary>
    bool						mDidDeath;

    /// <summary>
    /// Its controls are turned off when the end movie starts.
    /// </summary>
    public InGameGUIViewController InGameGUI;
    /// <summary>
    /// Fade-screen object activated, in real time, just before the end movie.
    /// </summary>
    public GameObject			LoadingUIIn;

	/// <summary>
	/// Hides all three rigs and both body colliders and stops the blink job; ActorBA points back at
	/// the first rig even though that rig is hidden.
	/// </summary>
	public void InactivateAllBoneAnimations()
	{
		ActorBA = Mortokv1;
		Mortokv1.gameObject.SetActive(false);
		Mortokv2.gameObject.SetActive(false);
        MortokTransformation.gameObject.SetActive(false);
		EnemyCollider.enabled = false;
		EnemyCollider2.enabled = false;
        StopJob(mBlinkJobId);
	}

    public void StopDroneSound()
    {
        // The handle is only set once SetMortokV1 has run, so it is null before then.
        if(mDroneSound != null)
        {
            mDroneSound.Stop();
        }
    }

    /// <summary>
    /// Looks up the shadow, torso, head and motion bones under the active rig by path. The same
    /// path strings serve both forms, so this must run after every change of ActorBA.
    /// </summary>
    void SetCachedTransforms()
    {
        mShadowTransform = mTransform.Find(ActorBA.name + "/Root/motion/shadow");
        mTorsoTransform = mTransform.Find(ActorBA.name + "/Root/motion/Body rotation/body/upperbody/torso");
        mHeadTransform = mTransform.Find(ActorBA.name + "/Root/motion/Body rotation/body/upperbody/head");
        mMotion = mTransform.Find(ActorBA.name + "/Root/motion");
        // Baseline for LateUpdate's root-motion delta; resetting it here stops the first delta
        // after a rig change from being measured against the old rig's bone.
        mLastMotionPos = mMotion.localPosition;
    }

    /// <summary>
    /// Puts the boss back into its first form: 5000 energy, halved damage, second-form colliders
    /// off, viagra not yet done, drone sound playing and bones re-cached for the first rig.
    /// </summary>
    public void SetMortokV1()
    {
        mIsMoreVulnerable = false;
        AttackingXDistance = 2.2f;
        Energy = 5000;
        mCurrentEnergy = 5000;
        // The delegate is null when nothing has subscribed yet; once Start has run, this call
        // refreshes the health bar to full.
        if(CurrentEnergyCallbacks != null)
        {
            CurrentEnergyCallbacks();
        }
        MeleeHitOffset = new Vector3(0, 0, -0.2f);
        BloodOffset = new Vector3(0, 0.2f, -0.2f);
        EnemyCollider2.enabled = false;
        WeaponCollider2.enabled = false;
        ShotgunCollider2.enabled = false;
        mIsMortokv2 = false;
        mDidViagra = false;
        // Starts the cough timer now, so no cough can come within MinTimeBetweenCoughs of this
        // reset.
        mLastTimeCoughed = Time.time;
        ActorBA = Mortokv1;
        Mortokv1.gameObject.SetActive(true);
        Mortokv2.gameObject.SetActive(false);
        MortokTransformation.gameObject.SetActive(false);
        FireblendAnim = "fireblend_v1";
        mDroneSound = AudioController.Play("Mortok Drone");
        // Must come after the ActorBA assignment above, because the bone paths are built from
        // ActorBA's name.
        SetCachedTransforms();
    }

    /// <summary>
    /// Shows only the transformation rig; cached transforms are not refreshed, so they keep the
    /// first rig's bones until SetMortokV2 runs.
    /// </summary>
    void SetMortokTransition()
    {
        ActorBA = MortokTransformation;
        Mortokv1.gameObject.SetActive(false);
        Mortokv2.gameObject.SetActive(false);
        MortokTransformation.gameObject.SetActive(true);
    }

    /// <summary>
    /// Switches to the second form with a longer reach and different hit and blood offsets. Energy
    /// and vulnerability are not set here: ReplenishEnergy and DeathAnimation handle them around
    /// this call.
    /// </summary>
    void SetMortokV2()
    {
        AttackingXDistance = 2.5f;
        MeleeHitOffset = new Vector3(0, 0.5f, -0.2f);
        BloodOffset = new Vector3(0, 0, -0.2f);
        mIsMortokv2 = true;
        ActorBA = Mortokv2;
        Mortokv1.gameObject.SetActive(false);
        Mortokv2.gameObject.SetActive(true);
        MortokTransformation.gameObject.SetActive(false);
        FireblendAnim = "fireblend_v2";
        SetCachedTransforms();
    }

    /// <summary>
    /// Lowers the volume by one unit per second of frame time, clamped at 0, so a volume of 0.7
    /// fades out in about 0.7 s; it needs mDroneSound to be set.
    /// </summary>
    IEnumerator FadeOutDroneSound()
    {
        while (mDroneSound.volume > 0)
        {
			mDroneSound.volume -= Time.deltaTime;
			if(mDroneSound.volume < 0)
			{
				mDroneSound.volume = 0;
			}
			yield return null;
        }
    }

    /// <summary>
    /// Raises the volume by one unit per second up to a ceiling of 0.7, e.g. from silence it takes
    /// about 0.7 s.
    /// </summary>
    IEnumerator FadeInDroneSound()
    {
        while (mDroneSound.volume < 0.7f)
        {
            mDroneSound.volume += Time.deltaTime;
            if(mDroneSound.volume > 0.7f)
            {
                mDroneSound.volume = 0.7f;
            }
            yield return null;
        }
    }

    override protected void Awake()
    {
        // Set before base.Awake, so the base setup runs with ActorBA already on the first rig.
        ActorBA = Mortokv1;
        base.Awake ();
    }

    override protected void Start()
    {
        base.Start ();
        // Only the two form rigs report animation triggers; the transformation rig is not
        // registered, so its animations make no trigger sounds.
        Mortokv1.RegisterUserTriggerDelegate(TriggerFired);
        Mortokv2.RegisterUserTriggerDelegate(TriggerFired);
        // GetComponent on a tag lookup that finds nothing throws a NullReferenceException, so the
        // scene needs objects tagged Actor Camera and BossHealthBar.
        mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
        // From here on, every energy-callback invocation also redraws the boss health bar.
        CurrentEnergyCallbacks += UpdateHealthBar;
        mBossHealthBar = GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<UIFilledSprite>();
        mBossHealthBar.fillAmount = 1;
        mPlayerLayerMask = 1 << mPlayer.gameObject.layer;
        EnemyGenerator.Boss = this;
    }

    /// <summary>
    /// Picks sounds and camera shakes from the animation that fired the trigger and, for cough5_v1,
    /// from the frame number; any other name or frame does nothing.
    /// </summary>
    protected virtual void TriggerFired(UserTriggerEvent triggerEvent)
    {
        switch(triggerEvent.animationName)
        {
        case "cough1_1v1":
        {
            AudioController.Play("Cough Small");
        }
            break;
        case "viagra_v1":
        case "viagraslow_v1":
        {
            // Pairs with the fade-out that DoViagra starts, bringing the drone back to 0.7 while
            // the viagra animation plays.
            StartJob(FadeInDroneSound(), true, true, true);
        }
            break;
        case "cough5_v1":
        {
            // Only frames 5 and 17 react, giving a small cough and then a large cough with a
            // camera shake.
            switch(triggerEvent.frame)
            {
            case 5:
                {
                    AudioController.Play("Cough Small");
                }
                break;
            case 17:
            {
                AudioController.Play("Cough Large");
                God.Instance.ShakeCamera(0.1f, 0.1f);
            }
            break;
            }
        }
        break;
        case "walk":
        {
            AudioController.Play("HeavyFootstep");
            God.Instance.ShakeCamera(0.07f, 0.07f);
        }
        break;
        }
    }

    /// <summary>
    /// Walks the boss to pos under scripted control. It waits until the agent is within 0.1 of the
    /// target, plays walk-to-idle, goes Idle and calls the callback if one was given. While this
    /// runs, LateUpdate's ControlledWalk case sets agent speed from root motion.
    /// </summary>
    override protected IEnumerator MoveToCo(Vector3 pos, System.Action reachedDestinationCallback)
    {
        NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
        // Very high acceleration and zero turning speed; facing is handled only by LateUpdate
        // flipping localScale.x.
        agent.acceleration = 4000;
        agent.angularSpeed = 0;
        agent.baseOffset = -0.13f;
        agent.enabled = true;
        agent.SetDestination(pos);
        mCurrentState = EnemyState.ControlledWalk;
        yield return null;
        // Resume comes one frame after SetDestination, the same order that Idle and RunToPlayer
        // use.
        agent.Resume();
        // If the agent never gets within 0.1 of the target, this loop never exits and the callback
        // is never called.
        while (agent.remainingDistance > 0.1f)
        {
            yield return null;
        }
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("walktoidle_v1", PlayMode.StopAll), true, true));
        mCurrentState = EnemyState.Idle;
        PlayAnimation(IdleAnim);
        if(reachedDestinationCallback != null)
        {
            reachedDestinationCallback();
        }
    }

    /// <summary>
    /// Waits 0.5 to 2.5 s at a time, then blinks only when the boss is in its second form and idle
    /// or walking. In the first form the loop just keeps waiting, and it runs until its job is
    /// stopped.
    /// </summary>
    override protected IEnumerator EnemyBlink()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 2.5f));
            if(mCurrentState == EnemyState.Idle || 
               mCurrentState == EnemyState.Walk)
            {
                if(mIsMortokv2)
                {
                    PlayAnimation("blink_v2");
                }
            }
        }
    }



    /// <summary>
    /// One decision pass of the first form: idle, issue enemies, wait a random attack interval,
    /// then choose. In attack range it attacks, or does the viagra move the first time. Within 5
    /// units and off the run cooldown it runs. Otherwise it walks toward the player and leaves the
    /// next choice to LateUpdate.
    /// </summary>
    override protected IEnumerator Idle()
    {
        mCurrentState = EnemyState.Idle;
		mGotEnraged = false;
		EnemyGenerator.IssueEnemies();
        PlayAnimation(IdleAnim);
        yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
        // Baseline for the facing comparisons in LateUpdate.
        mLastPos = mTransform.position;
        if(IsPlayerCloseEnoughToAttack())
        {
            if(mDidViagra)
            {
                StartJob(Attack(), true, true, true);
            } 
            else
            {
                StartJob(DoViagra(), true, true, true);
            }
        }
        else if(IsPlayerCloseEnoughToAttack(5) && Time.time - mLastTimeRan > TimeBetweenRuns)
        {
            // Reached only when the player is within 5 but not in attack range and the cooldown is
            // over, e.g. a run at 12 s blocks another until after 17 s.
            mLastTimeRan = Time.time;
            StartJob(RunToPlayer(), true, true, true);
        }
        else
        {
            FacePlayer();
            mIsWalking = true;
            // Stops both the bone rig and the legacy animation before the transition into walking.
            ActorBA.StopAll();
            mAnimation.Stop();
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("idleToWalk_v1", PlayMode.StopAll), true, true));
            PlayAnimation(WalkAnim, PlayMode.StopAll);
            // Subtracts the attacking offset when the boss is left of the player and adds it
            // otherwise, so the target stays on the boss's side of the player.
            if(mTransform.position.x < mPlayerTransform.position.x)
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position - mAttackingDistanceVec);
            }
            else
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position + mAttackingDistanceVec);
            }

            yield return null;
            // Resume comes one frame after SetDestination.
            mNavMeshAgent.Resume();
            // From this state on, LateUpdate drives the agent's speed and starts the next attack,
            // run or cough.
            mCurrentState = EnemyState.Walk;
        }
    }

    /// <summary>
    /// Decision pass of the second form. It restarts the blink loop and waits 2.5 times the normal
    /// attack interval, e.g. 1 to 2 s becomes 2.5 to 5 s. It then either attacks or walks straight
    /// in, with no run, cough or viagra move.
    /// </summary>
    protected IEnumerator Idlev2()
    {
        mCurrentState = EnemyState.Idle;
        mGotEnraged = false;
        // Stopping the previous id before starting a new loop keeps repeated passes from stacking
        // blink loops.
        StopJob(mBlinkJobId);
        mBlinkJobId = StartJob(EnemyBlink(), true, true, false);
        EnemyGenerator.IssueEnemies();
        PlayAnimation("idle_v2");
        yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks * 2.5f, MaxTimeBetweenAttacks * 2.5f));
        mLastPos = mTransform.position;
        if(IsPlayerCloseEnoughToAttack())
        {
            StartJob(AttackV2(), true, true, true);
        } 
        else
        {
            FacePlayer();
            mIsWalking = true;
            ActorBA.StopAll();
            mAnimation.Stop();
            // Walks without a transition animation, unlike the first form's idleToWalk_v1.
            PlayAnimation("walk", PlayMode.StopAll);
            if(mTransform.position.x < mPlayerTransform.position.x)
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position - mAttackingDistanceVec);
            }
            else
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position + mAttackingDistanceVec);
            }
            
            yield return null;
            mNavMeshAgent.Resume();
            mCurrentState = EnemyState.Walk;
        }
    }

    /// <summary>
    /// Charge: hold still through walk-to-run, fix a target beside the player, run at speed 30
    /// until within 0.1, then play run-to-idle. After that it attacks, or does the viagra move, if
    /// the player is in range, and otherwise goes back to walking. The target is set once, so a
    /// player who moves during the run is not followed.
    /// </summary>
    IEnumerator RunToPlayer()
    {
        FacePlayer();
        // Zero speed keeps the agent in place while the transition animation plays.
        mNavMeshAgent.speed = 0;
        yield return StartCoroutine(PlayAnimationAndWait("walkToRun_v1", PlayMode.StopAll));
        AudioController.Play("Melee swoosh 08");
        PlayAnimation("runLoop_v1", PlayMode.StopAll);
        Vector3 position = Vector3.zero;
        if(mPlayer.Position.x > mTransform.position.x)
        {
            position = mPlayerTransform.position - mAttackingDistanceVec;
        }
        else
        {
            position = mPlayerTransform.position + mAttackingDistanceVec;
        }
        mNavMeshAgent.SetDestination(position);
        yield return null;
        // The run speed is applied only after the destination is set and a frame has passed.
        mNavMeshAgent.speed = 30;
        mNavMeshAgent.Resume();
        while(mNavMeshAgent.remainingDistance > 0.1f)
        {
            yield return null;
        }
        // Stops before run-to-idle so the boss does not slide on while the stopping animation
        // plays.
        mNavMeshAgent.speed = 0;
        yield return StartCoroutine(PlayAnimationAndWait("runToIdle_v1", PlayMode.StopAll));
        if(IsPlayerCloseEnoughToAttack())
        {
            // After the viagra move is done, a run ends in an attack; before that, it ends in the
            // viagra move.
            if(mDidViagra)
            {
                mIsWalking = false;
                mCurrentState = EnemyState.Attacking;
                mAttackJobId = StartJob(Attack(true), true, true, true);
            }
            else if(IsPlayerCloseEnoughToAttack())
            {
                mCurrentState = EnemyState.Attacking;
                StartJob(DoViagra(), true, true, true);
            }
        }
        else
        {
            // When out of range, it recovers into the same walk setup that Idle uses.
            yield return StartCoroutine(PlayAnimationAndWait("runToWalk_v1", PlayMode.StopAll));
            FacePlayer();
            mIsWalking = true;
            ActorBA.StopAll();
            mAnimation.Stop();
            PlayAnimation(WalkAnim, PlayMode.StopAll);
            if(mTransform.position.x < mPlayerTransform.position.x)
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position - mAttackingDistanceVec);
            }
            else
            {
                mNavMeshAgent.SetDestination(mPlayerTransform.position + mAttackingDistanceVec);
            }

            yield return null;
            mNavMeshAgent.Resume();
            mCurrentState = EnemyState.Walk;
        }
    }

    /// <summary>
    /// Cough routine: stop, walk-to-idle, small cough, back to idle, half a second of rest, large
    /// cough, back to idle, then a new Idle pass. The cough sounds come from TriggerFired for
    /// cough1_1v1 and cough5_v1.
    /// </summary>
    IEnumerator Cough()
    {
        mNavMeshAgent.speed = 0;
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("walktoidle_v1", PlayMode.StopAll), true, true));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("cough1_1v1", PlayMode.StopAll), true, true));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("cough1toIdle_v1", PlayMode.StopAll), true, true));
		PlayAnimation("idle_v1", PlayMode.StopAll);
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("cough5_v1", PlayMode.StopAll), true, true));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("cough5toIdle_v1", PlayMode.StopAll), true, true));
        // Starting Idle here keeps the behaviour chain going once the cough ends.
        StartJob(Idle(), true, true, true);
    }

    /// <summary>
    /// First-form attack. If the player is knocked out, it idles and polls every 0.2 s until the
    /// player recovers, then waits a random 0 to MaxWaitToAttackTime. It then stops, faces the
    /// player and plays one of three combos, and each strike damages only if the player is still in
    /// range at that moment.
    /// </summary>
    protected IEnumerator Attack(bool fromRun = false, bool fromWalk = false)
    {
        // Captured before the wait loop, so the extra random delay applies only when the player
        // was already down at the start.
        bool waited = mPlayer.IsKO();
        if(mPlayer.IsKO())
        {
            PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
            mCurrentState = EnemyState.Idle;
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop();
            }
            mNavMeshAgent.speed = 0;
        }
        while(mPlayer.IsKO())
        {
            yield return new WaitForSeconds(0.2f);
        }
        if (waited)
        {
            yield return new WaitForSeconds(Random.Range(0, MaxWaitToAttackTime));
        }
        mCurrentState = EnemyState.Attacking;
        mNavMeshAgent.speed = 0;
        if(mNavMeshAgent.hasPath)
        {
            mNavMeshAgent.Stop(true);
        }
        FacePlayer();
        // The integer Random.Range excludes its upper bound, so r is 0, 1 or 2, one combo each.
        int r = Random.Range(0, 3);
        switch(r)
        {
        case 0:
            {
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack1_1v1", PlayMode.StopAll), true, true));
                AudioController.Play("Mortok Swoosh");
                if (IsPlayerCloseEnoughToAttack())
                {
                    // Damage is BiteEnergy times the difficulty factor; the vector carries the
                    // boss's negated x scale with the player's own y and z scales.
                    mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                }
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack1_2_v1", PlayMode.StopAll), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack1_3_v1", PlayMode.StopAll), true, true));
            }
            break;
        // This combo strikes twice, and range is checked again before each strike.
        case 1:
            {
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_1_v1", PlayMode.StopAll), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_2_v1", PlayMode.StopAll), true, true));
                AudioController.Play("Mortok Swoosh");
                if (IsPlayerCloseEnoughToAttack())
                {
                    mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                }
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_3_v1", PlayMode.StopAll), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_4_v1", PlayMode.StopAll), true, true));
                AudioController.Play("Mortok Swoosh");
                if (IsPlayerCloseEnoughToAttack())
                {
                    mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                }
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_5_v1", PlayMode.StopAll), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_6_v1", PlayMode.StopAll), true, true));
            }
            break;
        case 2:
            {
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_1_v1", PlayMode.StopAll), true, true));
                AudioController.Play("Mortok Swoosh");
                if (IsPlayerCloseEnoughToAttack())
                {
                    mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                }
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_2_v1", PlayMode.StopAll), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_3_v1", PlayMode.StopAll), true, true));
            }
            break;
        }
        // Every first-form attack ends by starting a new Idle pass.
        StartJob(Idle(), true, true, true);
    }

    /// <summary>
    /// Second-form attack with the same knocked-out wait. Within 1.65 it draws 0 to 6, where 3 to 6
    /// all mean a bite, so a bite comes 4 times in 7. Farther away it picks only among the three
    /// swing combos.
    /// </summary>
    protected IEnumerator AttackV2(bool fromRun = false, bool fromWalk = false)
    {
        bool waited = mPlayer.IsKO();
        if(mPlayer.IsKO())
        {
            PlayAnimation("idle_v2", PlayMode.StopSameLayer);
            mCurrentState = EnemyState.Idle;
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop();
            }
            mNavMeshAgent.speed = 0;
        }
        while(mPlayer.IsKO())
        {
            yield return new WaitForSeconds(0.2f);
        }
        if (waited)
        {
            yield return new WaitForSeconds(Random.Range(0, MaxWaitToAttackTime));
        }
        mCurrentState = EnemyState.Attacking;
        mNavMeshAgent.speed = 0;
        if(mNavMeshAgent.hasPath)
        {
            mNavMeshAgent.Stop(true);
        }
        FacePlayer();

        // A tighter range than the default check; only this close is the bite offered.
        if(IsPlayerCloseEnoughToAttack(1.65f))
        {
            int r = Random.Range(0, 7);
            switch(r)
            {
                case 0:
                {
                    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_1_v2", PlayMode.StopAll), true, true));
                    AudioController.Play("Mortok Swoosh");
                    if (IsPlayerCloseEnoughToAttack())
                    {
                        mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                    }
                    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_2_v2", PlayMode.StopAll), true, true));
                    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_3_v2", PlayMode.StopAll), true, true));
                }
                break;
                case 1:
                {
                    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_1_v2", PlayMode.StopAll), true, true));
                    AudioController.Play("Mortok Swoosh");
                    if (IsPlayerCloseEnoughToAttack())
                    {
                        mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                    }
                    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_2_v2", PlayMode.StopAll), true, true));
                }
                break;
                case 2:
                    {
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_1_v2", PlayMode.StopAll), true, true));
                        AudioController.Play("Mortok Swoosh");
                        if (IsPlayerCloseEnoughToAttack())
                        {
                            mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                        }
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_2_v2", PlayMode.StopAll), true, true));
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_3_v2", PlayMode.StopAll), true, true));
                }
                break;
                case 3:
                case 4:
                case 5:
                case 6:
                    {
                        // The hiss plays before the bite; the bite lands only if the player is
                        // still within 1.65 after the first bite animation.
                        AudioController.Play("Hiss");
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("bite1_1_v2", PlayMode.StopAll), true, true));
                        if (IsPlayerCloseEnoughToAttack(1.65f))
                        {
                            // The sound depends on whether the player is hittable, but Hit1Event
                            // is called either way while the player is in range.
                            if(mPlayer.IsHittable())
                            {
                                AudioController.Play("Bite");
                            }
                            else
                            {
                                AudioController.Play("Snap");
                            }
                            // The int cast truncates, e.g. a damage of 37.5 becomes 37.
                            mPlayer.Hit1Event((int)(BiteEnergy * mDifficultyFactor));
                        }
                        else
                        {
                            // A miss out of range still gets the snap sound.
                            AudioController.Play("Snap");
                        }
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("bite1_2_v2", PlayMode.StopAll), true, true));
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("bite1_3_v2", PlayMode.StopAll), true, true));
                    }
                break;
            }
        }
        else
        {
            // Beyond 1.65 only the three swing combos are possible.
            int r = Random.Range(0, 3);
            switch(r)
            {
                case 0:
                    {
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_1_v2", PlayMode.StopAll), true, true));
                        AudioController.Play("Mortok Swoosh");
                        if (IsPlayerCloseEnoughToAttack())
                        {
                            mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                        }
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_2_v2", PlayMode.StopAll), true, true));
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack2_3_v2", PlayMode.StopAll), true, true));
                    }
                    break;
                case 1:
                    {
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_1_v2", PlayMode.StopAll), true, true));
                        AudioController.Play("Mortok Swoosh");
                        if (IsPlayerCloseEnoughToAttack())
                        {
                            mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                        }
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack3_2_v2", PlayMode.StopAll), true, true));
                    }
                    break;
                case 2:
                    {
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_1_v2", PlayMode.StopAll), true, true));
                        AudioController.Play("Mortok Swoosh");
                        if (IsPlayerCloseEnoughToAttack())
                        {
                            mPlayer.SmashEvent(BiteEnergy * mDifficultyFactor, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
                        }
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_2_v2", PlayMode.StopAll), true, true));
                        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("attack4_3_v2", PlayMode.StopAll), true, true));
                    }
                    break;
            }
        }
        // Every second-form attack ends by starting a new Idlev2 pass.
        StartJob(Idlev2(), true, true, true);
    }

    /// <summary>
    /// Melee hit: ignored unless the boss can respond and is hittable. It flashes red once, places
    /// the effects, doubles critical damage, halves damage in the first form, and on zero energy
    /// switches to KO and starts DeathAnimation.
    /// </summary>
    public override void MeleeHit(WeaponDamageInfo info)
    {
        if(!AbleToRespond())
        {
            return;
        }
        Vector3 position = info.Position;
        if(Hittable)
        {
            mBlinkRedJobId = StartJob(SingleBlinkRed(), true, true, true);
            // The player's x scale picks the side, e.g. a player scale of -1, a collider size of
            // 0.5 and an x offset of 0 move the effect 0.5 along +x.
            position.x += mColliderXSize * mPlayerTransform.localScale.x * - 1 + MeleeHitOffset.x;
            position.y += MeleeHitOffset.y;
            position.z += MeleeHitOffset.z;
            if (!info.CriticalHit)
            {
                // Bats give no blood drops; the club is flagged to BloodDrops separately.
                if(info.Weapon != WeaponName.Bat)
                {
                    StartJob(BloodDrops(info.HitType, (info.Weapon == WeaponName.Club), true, false), true, true, true);
                }
				// LoveMode swaps the bloody hit particles for love-hit particles.
				if(mPlayer.LoveMode == false)
				{
					GameParticleController.Instance.MeleeHit(position, mTorsoTransform);
				} 
				else
				{
					GameParticleController.Instance.LoveHit(position, null);
				}
            }
            else
            {
                if(info.Weapon != WeaponName.Bat)
                {
                    StartJob(BloodDrops(info.HitType, (info.Weapon == WeaponName.Club), true, false), true, true, true);
                }
                if(mPlayer.LoveMode == false)
                {
                    GameParticleController.Instance.CriticalHit(position);
                }
                else
                {
                    GameParticleController.Instance.LoveHit(position, null);
                }
                // Doubled before the vulnerability halving, so a critical hit in the first form
                // nets the base damage, e.g. 40 becomes 80 and then 40.
                info.Damage *= 2;
            }
            HitSound(info.Weapon);
            if(mIsMoreVulnerable)
            {
                Damage(info.Damage, true);
            }
            else
            {
                Damage(info.Damage / 2, true);
            }
            if(mCurrentEnergy <= 0)
            {
                WeaponCollider.enabled = false;
                ShotgunCollider.enabled = false;
                mCurrentState = EnemyState.KO;
                // KO and Downward hits count as critical for the death animation and get extra
                // critical particles.
                bool critical = (info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward);
                if(critical)
                {
                    GameParticleController.Instance.CriticalHit(position);
                }
                mCurrentState = EnemyState.KO;
                // Stopping all jobs ends the running attack or idle chain, which would otherwise
                // start Idle again during the transformation.
                StopAllJobs();
                mNavMeshAgent.speed = 0;
                if(mNavMeshAgent.hasPath)
                {
                    mNavMeshAgent.Stop(true);
                }
                // Resets the colour because the single red blink may have been stopped while the
                // mesh was red.
                ActorBA.SetWholeMeshColor(Color.white);
                StartJob(DeathAnimation(info.Weapon, critical, 0.25f, 0.1f), true, true, true);
            }
        }
    }

    /// <summary>
    /// Bullet-type hit: uses a fixed 0.6 upward and 0.1 backward effect offset and always the
    /// Bullet Hit sound. While the boss survives, it also drops blood and plays the current form's
    /// fireblend animation unless a rage bite is in progress.
    /// </summary>
    public override void ParticleCollision(WeaponDamageInfo info)
    {
        if(!AbleToRespond())
        {
            return;
        }
        Vector3 position = info.Position;
        if(Hittable)
        {
            mBlinkRedJobId = StartJob(SingleBlinkRed(), true, true, true);
            position.x += mColliderXSize * mPlayerTransform.localScale.x * -1;
            position.y += 0.6f;
            position.z -= 0.1f;
            if (info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(position);
                info.Damage *= 2;
            }
            AudioController.Play("Bullet Hit");
            if(mIsMoreVulnerable)
            {
                Damage(info.Damage, true);
            }
            else
            {
                Damage(info.Damage / 2, true);
            }
            if(mCurrentEnergy <= 0)
            {
                mNavMeshAgent.speed = 0;
                if(mNavMeshAgent.hasPath)
                {
                    mNavMeshAgent.Stop(true);
                }
                StopAllJobs();
                WeaponCollider.enabled = false;
                ShotgunCollider.enabled = false;
                mCurrentState = EnemyState.KO;
                // Turns to face the player before the death animation starts.
                FacePlayer();
                ActorBA.SetWholeMeshColor(Color.white);
                StartJob(DeathAnimation(info.Weapon, true, 0.2f, 0.05f), true, true, true);
            }
            else
            {
                StartJob(BloodDrops(info.HitType, true, true, true), true, true, true);
                if(!mIsDoingRageBite)
                {
                    // FireblendAnim is set per form by SetMortokV1 and SetMortokV2.
                    ActorBA.animation.Play(FireblendAnim);
                }
            }
        }
    }

    /// <summary>
    /// Chainsaw contact: every hit refreshes mLastTimeGotBurned and deals damage. Only the first
    /// hit of a contact starts the Chainsaw job and the looping red blink, because mIsGettingBurned
    /// stays true until that job ends.
    /// </summary>
    public override void ChainsawCollision(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            mLastTimeGotBurned = Time.time;
            if (info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }
            if(mIsMoreVulnerable)
            {
                Damage(info.Damage, true);
            }
            else
            {
                Damage(info.Damage / 2, true);
            }
            StartJob(BloodDrops(info.HitType, true, true, false), true, true, true);
            if (!mIsGettingBurned)
            {
                mIsGettingBurned = true;
                StartJob(Chainsaw(), true, true, true);
                StopJob(mBlinkRedJobId);
                mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
            }
        }
    }

    /// <summary>
    /// Plays a hit sound every 0.1 s while contact lasts. Contact counts as over when no hit has
    /// come for more than 0.3 s, e.g. a last hit at 10.0 s ends it at the first check after 10.3 s.
    /// It then either starts death or clears the flag so the next contact starts a new job.
    /// </summary>
    override protected IEnumerator Chainsaw()
    {
        if (mCurrentEnergy > 0)
        {
            while (mCurrentEnergy > 0)
            {
                if (Time.time - mLastTimeGotBurned > 0.3f)
                {
                    StopJob(mBlinkRedJobId);
                    break;
                }
                AudioController.Play("Bullet Hit");
                yield return new WaitForSeconds(0.1f);
            }
        }
        if (mCurrentEnergy <= 0)
        {
            // White is set first because the looping blink may be left on red.
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
            WeaponCollider.enabled = false;
            ShotgunCollider.enabled = false;
            mCurrentState = EnemyState.KO;
            StopAllJobs();
            mNavMeshAgent.speed = 0;
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop(true);
            }
            StartJob(DeathAnimation(WeaponName.Chainsaw, true, 0.2f, 0.05f), true, true, true);
        }
        else
        {
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
        }
    }

    /// <summary>
    /// Same pattern as ChainsawCollision for the bird weapon, with Bird as the contact job.
    /// </summary>
    virtual public void BirdHit(WeaponDamageInfo info)
    {
        if(Hittable)
        {
            mLastTimeGotBurned = Time.time;
            if (info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }
            if(mIsMoreVulnerable)
            {
                Damage(info.Damage, true);
            }
            else
            {
                Damage(info.Damage / 2, true);
            }
            StartJob(BloodDrops(info.HitType, true, true, false), true, true, true);
            if (!mIsGettingBurned)
            {
                mIsGettingBurned = true;
                StartJob(Bird(), true, true, true);
                StopJob(mBlinkRedJobId);
                mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
            }
        }
    }

    /// <summary>
    /// Like Chainsaw but with no repeating sound: it checks every frame for the 0.3 s gap.
    /// </summary>
    override protected IEnumerator Bird()
    {
        if (mCurrentEnergy > 0)
        {
            while (mCurrentEnergy > 0)
            {
                if (Time.time - mLastTimeGotBurned > 0.3f)
                {
                    StopJob(mBlinkRedJobId);
                    break;
                }
                yield return null;
            }
        }
        if (mCurrentEnergy <= 0)
        {
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
            WeaponCollider.enabled = false;
            ShotgunCollider.enabled = false;
            mCurrentState = EnemyState.KO;
            StopAllJobs();
            mNavMeshAgent.speed = 0;
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop(true);
            }
            StartJob(DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f), true, true, true);
        }
        else
        {
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
        }
    }

    /// <summary>
    /// One red flash lasting 0.034 s, then 0.034 s in white.
    /// </summary>
    IEnumerator SingleBlinkRed()
    {
        Color red = Color.red;
        Color white = Color.white;
        ActorBA.SetWholeMeshColor(red);
        yield return new WaitForSeconds(0.034f);
        ActorBA.SetWholeMeshColor(white);
        yield return new WaitForSeconds(0.034f);
    }

    /// <summary>
    /// Flashes red and white every 0.034 s until its job is stopped through mBlinkRedJobId, which
    /// the contact coroutines do after the 0.3 s gap.
    /// </summary>
    IEnumerator BlinkRed()
    {
        Color red = Color.red;
        Color white = Color.white;
        while(true)
        {
            ActorBA.SetWholeMeshColor(red);
            yield return new WaitForSeconds(0.034f);
            ActorBA.SetWholeMeshColor(white);
            yield return new WaitForSeconds(0.034f);
        }
    }

    override public void AirHit(WeaponDamageInfo info)
    {
        // Air hits go through the melee handler unchanged.
        MeleeHit(info);
    }

    public override void FlamethrowerCollision(WeaponDamageInfo info)
    {
        // Flamethrower and plasma share the continuous handler; a death they cause is reported as
        // WeaponName.Bat.
        ContinuousShotWeaponDamage(info, WeaponName.Bat);
    }

    virtual public void PlasmaHit(WeaponDamageInfo info)
    {
        ContinuousShotWeaponDamage(info, WeaponName.Bat);
    }

    /// <summary>
    /// Continuous-contact damage like ChainsawCollision but with no blood drops; weaponForDeath is
    /// passed on to the coroutine for the death call.
    /// </summary>
    private void ContinuousShotWeaponDamage(WeaponDamageInfo info, WeaponName weaponForDeath)
    {
        if(Hittable)
        {
            mLastTimeGotBurned = Time.time;
            if (info.CriticalHit)
            {
                GameParticleController.Instance.CriticalHit(info.Position);
                info.Damage *= 2;
            }
            if(mIsMoreVulnerable)
            {
                Damage(info.Damage, true);
            }
            else
            {
                Damage(info.Damage / 2, true);
            }
            if (!mIsGettingBurned)
            {
                mIsGettingBurned = true;
                StartJob(ContinuousShotWeaponDamageCo(weaponForDeath), true, true, true);
                StopJob(mBlinkRedJobId);
                mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
            }
        }
    }

    /// <summary>
    /// Waits until no hit has arrived for more than 0.3 s or energy reaches zero, then starts death
    /// with weaponForDeath or resets the colour and flag.
    /// </summary>
    private IEnumerator ContinuousShotWeaponDamageCo(WeaponName weaponForDeath)
    {
        if (mCurrentEnergy > 0)
        {
            while (mCurrentEnergy > 0)
            {
                if (Time.time - mLastTimeGotBurned > 0.3f)
                {
                    StopJob(mBlinkRedJobId);
                    break;
                }
                yield return null;
            }
        }
        if (mCurrentEnergy <= 0)
        {
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
            WeaponCollider.enabled = false;
            ShotgunCollider.enabled = false;
            mCurrentState = EnemyState.KO;
            StopAllJobs();
            mNavMeshAgent.speed = 0;
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop(true);
            }
            StartJob(DeathAnimation(weaponForDeath, true, 0.2f, 0.05f), true, true, true);
        }
        else
        {
            ActorBA.SetWholeMeshColor(Color.white);
            mIsGettingBurned = false;
        }
    }

    /// <summary>
    /// Damage is applied before the Hittable check, so a missile always deals damage; the job only
    /// handles death.
    /// </summary>
    public override void MissileCollision(WeaponDamageInfo info)
    {
        if(mIsMoreVulnerable)
        {
            Damage(info.Damage, true);
        }
        else
        {
            Damage(info.Damage / 2, true);
        }
        if(Hittable)
        {
            StartJob(Missile(), true, true, true);
        }
    }

    /// <summary>
    /// Does nothing while energy remains; at zero it stops the agent, sets KO and starts
    /// DeathAnimation with no camera shake.
    /// </summary>
    override protected IEnumerator Missile()
    {
        if(mCurrentEnergy <= 0)
        {
            if(mNavMeshAgent.hasPath)
            {
                mNavMeshAgent.Stop(true);
            }
            WeaponCollider.enabled = false;
            ShotgunCollider.enabled = false;
            mCurrentState = EnemyState.KO;
            mIsGettingBurned = false;
            StopAllJobs();
            StartJob(DeathAnimation(WeaponName.Bazooka, true, 0, 0), true, true, true);
        }
        yield break;
    }

    /// <summary>
    /// Raises the maximum to 30000 and fills it at 30000 per second of frame time, so a refill from
    /// 0 takes about a second. At 60 fps each frame adds (int)(30000 / 60) = 500, and the callbacks
    /// redraw the bar against the new maximum.
    /// </summary>
    IEnumerator ReplenishEnergy()
    {
        Energy = 30000;
        while(mCurrentEnergy < Energy)
        {
            mCurrentEnergy += (int)(30000 * Time.deltaTime);
            if(mCurrentEnergy > Energy)
            {
                // Clamping keeps the last frame from overshooting, e.g. 29800 + 500 stops at
                // 30000.
                mCurrentEnergy = Energy;
            }
            if(CurrentEnergyCallbacks != null)
            {
                CurrentEnergyCallbacks();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Called whenever energy reaches zero. In the first form it stops effects, plays the
    /// transformation while swapping colliders and refilling energy, then starts the second form's
    /// idle loop without setting mDidDeath. In the second form it starts the ending once.
    /// </summary>
    override protected IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
    {
        if(!mDidDeath)
        {
            if (!mIsMortokv2)
            {
                ActorBA.StopAll();
                WeaponCollider.enabled = false;
                ShotgunCollider.enabled = false;
                StopJob(mBlinkRedJobId);
                ActorBA.SetWholeMeshColor(Color.white);
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("idleToWalk_v1", PlayMode.StopSameLayer), true, true));
                yield return  null;
                yield return  null;
                // From here ActorBA is the transformation rig, so the animations below play on it.
                SetMortokTransition();
                ActorBA.SetWholeMeshColor(Color.white);
                AudioController.Play("Mortok Scream", 1f, 0.5f);
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation1_v1_to_v2", PlayMode.StopSameLayer), true, true));
                ActorBA.SetWholeMeshColor(Color.white);
                // From this step, body hits register on EnemyCollider2 instead of EnemyCollider.
                EnemyCollider.enabled = false;
                EnemyCollider2.enabled = true;
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation2_v1_to_v2", PlayMode.StopSameLayer), true, true));
                // The energy refill runs as its own job alongside the remaining transformation
                // animations.
                StartJob(ReplenishEnergy(), true, true, true);
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation3_v1_to_v2", PlayMode.StopSameLayer), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation4_v1_to_v2", PlayMode.StopSameLayer), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation5_v1_to_v2", PlayMode.StopSameLayer), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation6_v1_to_v2", PlayMode.StopSameLayer), true, true));
                yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("transformation7_v1_to_v2", PlayMode.StopSameLayer), true, true));
                SetMortokV2();
                ActorBA.SetWholeMeshColor(Color.white);
                // The second form's weapon and shotgun colliders turn on only once the
                // transformation is over.
                WeaponCollider2.enabled = true;
                ShotgunCollider2.enabled = true;
                // Set after SetMortokV2, because SetMortokV2 does not change vulnerability.
                mIsMoreVulnerable = true;
                StartJob(Idlev2(), true, true, true);
            }
            else
            {
                // Set before stopping jobs, so any later zero-energy call does nothing.
                mDidDeath = true;
                StopAllJobs();
                StartJob(StopEverythingAndPlayEndMovie(), true, false, false);
            }
        }
    }

    /// <summary>
    /// Runs each frame after animation. In ControlledWalk and Walk it turns the motion bone's x
    /// movement into agent speed and flips facing by scale. In Walk it also refreshes the path and
    /// picks the next action. Resetting the motion bone to zero at the end keeps the rig on the
    /// transform, so movement comes only from the agent.
    /// </summary>
    override protected void LateUpdate()
    {
        if (!Unloading)
        {
            switch(mCurrentState)
            {
            case EnemyState.ControlledWalk:
                // Only movement toward negative x counts; a positive delta is zeroed. E.g. a delta
                // of -0.05 in a 0.02 s frame gives a speed of 0.05 × 50 = 2.5.
                Vector3 delta = mMotion.localPosition - mLastMotionPos;
                if (delta.x <= 0)
                {
                    mLastMotionPos = mMotion.localPosition;
                }
                else
                {
                    mLastMotionPos = mMotion.localPosition;
                    delta = Vector3.zero;
                }
                // deltaTime is zero while time is frozen, and the guard avoids dividing by it.
                if (Time.deltaTime != 0f)
                {
                    mNavMeshAgent.speed = Mathf.Abs(delta.x) * (1f / Time.deltaTime);
                }
                if (!mIsSliding)
                {
                    // A move of more than 0.01 toward -x sets x scale to 1, and an agent's next
                    // position more than 0.01 toward +x sets it to -1; smaller moves leave the
                    // facing as it is.
                    if (mLastPos.x - mTransform.position.x > 0.01f)
                    {
                        mTransform.localScale = new Vector3(1, 1.41421356f, 1);
                    }
                    else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
                    {
                        mTransform.localScale = new Vector3(-1, 1.41421356f, 1);
                    }
                }
                mLastPos = mTransform.position;
                break;
            case EnemyState.Walk:
                Vector3 delta2 = mMotion.localPosition - mLastMotionPos;
                if (delta2.x <= 0)
                {
                    mLastMotionPos = mMotion.localPosition;
                }
                else
                {
                    mLastMotionPos = mMotion.localPosition;
                    delta2 = Vector3.zero;
                }
                if (Time.deltaTime != 0f)
                {
                    mNavMeshAgent.speed = Mathf.Abs(delta2.x) * (1f / Time.deltaTime);
                }
                // The path is refreshed at most once per TimeBetweenPathUpdates, and both branches
                // target the player's own position.
                if (Time.time - mLastTimeSetPosition > TimeBetweenPathUpdates)
                {
                    mLastTimeSetPosition = Time.time;
                    if (mTransform.position.x < mPlayerTransform.position.x)
                    {
                        mNavMeshAgent.SetDestination(mPlayerTransform.position);
                    }
                    else
                    {
                        mNavMeshAgent.SetDestination(mPlayerTransform.position);
                    }
                }
                if (!mIsSliding)
                {
                    if (mLastPos.x - mTransform.position.x > 0.01f)
                    {
                        mTransform.localScale = new Vector3(1, 1.41421356f, 1);
                    }
                    else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
                    {
                        mTransform.localScale = new Vector3(-1, 1.41421356f, 1);
                    }
                    
                }
                mLastPos = mTransform.position;
                // In the first form, walking can turn into an attack, the viagra move, a run or a
                // cough, checked in that order.
                if(!mIsMortokv2)
                {
                    if (IsPlayerCloseEnoughToAttack())
                    {
                        if (mDidViagra)
                        {
                            mIsWalking = false;
                            mCurrentState = EnemyState.Attacking;
                            // After the first viagra move, each attack chance has a 10% chance to
                            // repeat it instead.
                            if(Random.Range(0f, 1f) < 0.1f)
                            {
                                StartJob(DoViagra(), true, true, true);
                            }
                            else
                            {
                                mAttackJobId = StartJob(Attack(false, true), true, true, true);
                            }
                        }
                        else
                        {
                            mCurrentState = EnemyState.Attacking;
                            StartJob(DoViagra(), true, true, true);
                        }
                    }
                    else if (IsPlayerCloseEnoughToAttack(5) && Time.time - mLastTimeRan > TimeBetweenRuns)
                    {
                        mLastTimeRan = Time.time;
                        mIsWalking = false;
                        mCurrentState = EnemyState.Attacking;
                        mAttackJobId = StartJob(RunToPlayer(), true, true, true);
                    }
                    else if(Time.time - mLastTimeCoughed > MinTimeBetweenCoughs)
                    {
                        // Reached only when the player is out of run reach or the run is on
                        // cooldown, and more than MinTimeBetweenCoughs have passed since the last
                        // cough.
                        mIsWalking = false;
                        mCurrentState = EnemyState.Attacking;
                        mLastTimeCoughed = Time.time;
                        StartJob(Cough(), true, true, true);
                    }
                }
                else
                {
                    // The second form only attacks from a walk; it never runs or coughs.
                    if(IsPlayerCloseEnoughToAttack())
                    {
                        mIsWalking = false;
                        mCurrentState = EnemyState.Attacking;
                        mAttackJobId = StartJob(AttackV2(false, true), true, true, true);
                    }
                }

                break;
            }
            // Runs in every state, so the motion bone's offset never builds up on the visible rig.
            mMotion.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Stops, marks the viagra move done, fades the drone out, plays viagra_v1, idles for half a
    /// second and starts a new Idle pass; a trigger from the animation fades the drone back in.
    /// </summary>
    IEnumerator DoViagra()
    {
        ActorBA.StopAll();
        mNavMeshAgent.speed = 0;
        mDidViagra = true;
        StartJob(FadeOutDroneSound(), true, true, true);
        yield return StartCoroutine(PlayAnimationAndWait("viagra_v1", PlayMode.StopAll));
		PlayAnimation("idle_v1", PlayMode.StopAll);
        yield return new WaitForSeconds(0.5f);
        StartJob(Idle(), true, true, true);
    }

    override protected void IssueCollectable()
    {
        StartJob(IssueCollectableCo(), true, true, true);
    }

    IEnumerator IssueCollectableCo()
    {
        // Spawns 15 collectables around the torso, 0.05 to 0.1 s apart, so spawning takes about
        // 0.75 to 1.5 s.
        for (int i = 0; i < 15; i++)
        {
            EnemyManagementSystem.Instance.InstantiateValuableCollectable(mTorsoTransform.position + new Vector3(Random.Range(-1.4f, 1.4f), 0, Random.Range(-1.5f, 0.8f)));
            yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
        }
        EnemyManagementSystem.Instance.GoneToHeaven(gameObject);
        // Camera and player movement are released only when no other enemy is still on screen.
        if(!EnemyManagementSystem.Instance.AreEnemiesOnScreen())
        {
            mCamera.ResetTempRestriction(true);
            mPlayer.StartArrowMovement();
        }
    }

    void UpdateHealthBar()
    {
        // Casting both sides to float keeps the ratio fractional, e.g. 2500 of 5000 gives a
        // half-filled bar.
        mBossHealthBar.fillAmount = ((float)CurrentEnergy() / (float)Energy);
    }

    public override void Initialize()
    {
        // The full reset runs only from Idle, ControlledWalk or KO; in any other state only
        // Hittable is set.
        if (mCurrentState == EnemyState.Idle || mCurrentState == EnemyState.ControlledWalk || mCurrentState == EnemyState.KO)
        {
            ActorBA.GetComponent<BoneAnimation>().enabled = true;
            mRenderer.enabled = true;
            mNavMeshAgent.Resume();
            WeaponCollider.enabled = true;
            EnemyCollider.enabled = true;
            ShotgunCollider.enabled = true;
            mNavMeshAgent.speed = 0;
            mLastPos = mTransform.position;
            mIsBeingAirHit = false;
            mIsKO = false;
            mIsWalking = true;
            mHittable = true;
            mIsSliding = false;
            mIsGettingEnraged = false;
            mGotEnraged = false;
            mIsDoingRageBite = false;
            mCurrentState = EnemyState.Idle;
            FacePlayer();
            // Restarts with the first form's Idle pass.
            StartJob(Idle());
        }
        Hittable = true;
    }

    /// <summary>
    /// Ending sequence: freezes game time, disables controls and input, and fades the screen in
    /// real time. After 0.6 real seconds it mutes audio, plays the end movie, restores time, saves
    /// progress, grants the achievement the first time and loads the main menu.
    /// </summary>
    IEnumerator StopEverythingAndPlayEndMovie()
    {
        Time.timeScale = 0;
        InGameGUI.ActivateControls(false);
        mPlayer.DontAnswerToInput = true;
        // The fade has to be time-independent, because timeScale is 0 here.
        LoadingUIIn.GetComponent<FadeScreen>().TimeIndependent = true;
        LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 5;
        LoadingUIIn.SetActive(true);
        StartCoroutine(SoundSwitch.FadeSoundCo(0.25f));
        InGameGUI.LoadingAboutToBegin();

        float lastTime = Time.realtimeSinceStartup;
        // Scaled time does not advance at timeScale 0, so this wait uses the real-time clock.
        while (Time.realtimeSinceStartup - lastTime < 0.6f)
        {
            yield return null;
        }

        AudioController.SetGlobalVolume(0);

        Handheld.PlayFullScreenMovie("end.m4v", new Color(0f, 0f, 0f), FullScreenMovieControlMode.Hidden);

        // Restored before the WaitForSeconds below, which uses scaled time and would never finish
        // at a time scale of 0.
        Time.timeScale = 1;

        DataManager.Instance.LastSubLevelPlayed = -1;
        DataManager.Instance.SaveGame();
        // The flag makes the achievement be granted only on the first completion.
        if(!DataManager.Instance.SavedTheWorld)
        {
            DataManager.Instance.SavedTheWorld = true;
            DataManager.Instance.EarnAchievement("grp.SavedTheWorld", 100);
        }

        yield return new WaitForSeconds(0.1f);

        God.Instance.LoadLevel("MainMenu");
    }

    public override void UnloadEverything()
    {
        // Stops any red blink before the base unload runs.
        StopJob(mBlinkRedJobId);
        base.UnloadEverything();
    }
}
