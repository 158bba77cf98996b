/*
 * Drives a boss enemy that idles, walks toward the player, attacks, and loses energy only while it
 * is repairing a destructible ATM prop. When the ATM reports its destruction, the boss waits until
 * it is walking or idle, walks to a spot beside the ATM, plays a repair animation twice and resets
 * the prop; each damage handler here calls Damage only while mFixingATM is set during that repair.
 * LateUpdate moves the boss each frame in the Walk and ControlledWalk states, starting Attack when
 * the player is in range and BecomeEnraged on a timer. Idle and GetEnraged call EnemyGenerator to
 * release helper enemies, and coroutines started with StartJob keep their ids in fields so later
 * steps can stop them. When energy reaches zero, every handler disables the colliders, stops all
 * jobs and runs the death sequence, which ends by scattering collectables.
 */
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

public class FinanceBoss : Enemy
{
  public BossEnemyGenerator EnemyGenerator;
  
  /// <summary>
  /// Parent of the three credit card objects; ThrowCreditCards moves it to the right hand and
  /// mirrors it so all three cards travel the way the boss faces.
  /// </summary>
  public GameObject CreditCardsContainer;
  public GameObject CreditCard00;
  public GameObject CreditCard01;
  public GameObject CreditCard02;

	public ParticleSystem CigarSmoke;
	
  public Prop ATM;
  /// <summary>
  /// Spot the boss walks to before repairing, taken in Start from the ATM's position minus 0.6 on x
  /// and 0.4 on z, so the boss stands to the ATM's left and faces +x toward it.
  /// </summary>
  Vector3 ATMPos;
  
  public Transform mRightHand;
  public Transform mHead;
  
  /// <summary>
  /// Job ids returned by StartJob, kept so BlinkRed and Idle can be stopped later, for example by
  /// BecomeEnraged or when a continuous hit ends.
  /// </summary>
  long mBlinkRedJobId;
  long mIdleJobId;
  
  //For the boss's health
  UIFilledSprite mBossHealthBar;
  /// <summary>
  /// True only between the start and end of FixATMCo; every damage handler below checks it before
  /// calling Damage, so outside the repair hits show effects but leave energy unchanged.
  /// </summary>
  bool mFixingATM = false;
  
  /// <summary>
  /// Single-bit mask for the player's layer, for example layer 8 gives 256, so the raycasts and
  /// overlap tests only ever report the player.
  /// </summary>
  int mPlayerLayerMask;
  
  protected override void Start()
  {
    base.Start();
    // The user trigger delegate lets TriggerFired land the graph3 hit at a keyed moment of the
    // animation rather than at a fixed delay.
    ActorBA.RegisterUserTriggerDelegate(TriggerFired); 
    
    mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();	
    // Every change to current energy refreshes the boss health bar; the bar starts full at the
    // next lines.
    CurrentEnergyCallbacks += UpdateHealthBar;
    
    mBossHealthBar = GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<UIFilledSprite>();
    mBossHealthBar.fillAmount = 1f;
    
    mPlayerLayerMask = 1 << mPlayer.gameObject.layer;
    
    // Both bones are looked up by their full hierarchy path, so renaming any node in the bone
    // animation rig leaves these fields null and breaks the credit card and smoke placement.
    mRightHand = mTransform.Find("FinanceBoss bone animation/Root/motion/body/upperbody/torso/right arm/right hand");
    mHead = mTransform.Find("FinanceBoss bone animation/Root/motion/body/upperbody/head");

    ATM.RegisterDestructionCallback(ATMDestroyed);
    // Needs ATM to be assigned before Start runs; the boss registers itself with the generator so
    // the generator can refer back to it.
    ATMPos = ATM.gameObject.transform.position - new Vector3(0.6f, 0f, 0.4f);
    EnemyGenerator.Boss = this;
  }
  
  public void ATMDestroyed()
  {
    StartJob(ATMDestroyedCo());
  }
  
  IEnumerator ATMDestroyedCo()
  {
    // Waits out any attack, enrage or hit sequence, so the repair walk only begins from Walk or
    // Idle and never cuts an animation chain short.
    while (mCurrentState != EnemyState.Walk && mCurrentState != EnemyState.Idle)
    {
      yield return null;
    }
    
    StopJob(mIdleJobId);
    // ControlledWalk keeps LateUpdate from retargeting the player or starting attacks during the
    // walk; FixATM is passed to MoveTo as its callback.
    mCurrentState = EnemyState.ControlledWalk;
    MoveTo(new Vector3(ATMPos.x, mTransform.position.y, ATMPos.z), FixATM);
  }
  
  void FixATM()
  {
    StopJob(mBlinkJobId);
    StartJob(FixATMCo());
  }
  
  IEnumerator FixATMCo()
  {
    mFixingATM = true;
    
    // Scale x of -1 makes the boss face +x, toward the ATM, because this class always treats
    // (-localScale.x, 0, 0) as forward.
    mTransform.localScale = new Vector3(-1f, mTransform.localScale.y, mTransform.localScale.z);
    AudioController.Play("MB");
    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("mb", PlayMode.StopAll)));
    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("mb", PlayMode.StopAll)));
    
    // Clearing mFixingATM ends the window in which hits reduce energy, and the Idle job restarts
    // the normal attack cycle with its id saved for BecomeEnraged.
    ATM.ResetProp();
    mFixingATM = false;
    mIdleJobId = StartJob(Idle());
  }
  
  protected virtual void TriggerFired(UserTriggerEvent triggerEvent)
  {
    switch (triggerEvent.animationName)
    {
    case "graph3":
      AudioController.Play("Electric Explosion");
      God.Instance.ShakeCamera(0.1f, 0.1f);
      
      // Checks a 0.7 radius sphere 4.52 units in front of the boss at the moment the graph3
      // trigger fires; with BiteEnergy 10 a hit smashes the player for 15, pushed in the facing
      // direction.
      Collider[] hitColliders = Physics.OverlapSphere(mTransform.position + new Vector3(4.52f * -mTransform.localScale.x, 0f, 0f), 0.7f, mPlayerLayerMask);
      if (hitColliders.Length > 0)
      {
        mPlayer.SmashEvent((int)(BiteEnergy * 1.5f), new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
      }
      break;
    }
  }
  
  protected override IEnumerator Idle()
  {
    // Clearing mGotEnraged here is what lets BecomeEnraged run again after a rage branch that does
    // not clear it itself.
    mCurrentState = EnemyState.Idle;
    
    mGotEnraged = false;
    
    if (BlinkAnim != string.Empty)
    {  
      StopJob(mBlinkJobId);
      mBlinkJobId = StartJob(EnemyBlink(), true, true, false);
    }
    
    // Every idle cycle releases more helper enemies, so a longer fight brings more of them.
    EnemyGenerator.IssueEnemies();
    
    PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
    yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
    
    mLastPos = mTransform.position;
    if (mTransform.position.x < mPlayerTransform.position.x)
    {	
      // The walk target stops short of the player by mAttackingDistanceVec on the side the boss
      // already occupies, so it approaches without crossing over.
      Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
      mNavMeshAgent.SetDestination(destination);
    }
    else
    {	
      Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
      mNavMeshAgent.SetDestination(destination);
    }
    
    // When the enrage timer has run out the coroutine ends in Walk without resuming the agent, so
    // the next LateUpdate calls BecomeEnraged.
    if (GetsEnragedAfterSomeTime && Time.time - mLastTimeBecameEnraged > TimeToGetEnraged && !mIsGettingEnraged)
    {
      mCurrentState = EnemyState.Walk;
      yield break;
    }
    
    yield return null;
    
    mNavMeshAgent.Resume();
    
    if (!IsPlayerCloseEnoughToAttack(0f))
    {
      FacePlayer();
      mIsWalking = true;
      ActorBA.StopAll();
      mAnimation.Stop();
      PlayAnimation(WalkAnim, PlayMode.StopAll);
    }
    
    mCurrentState = EnemyState.Walk;
  }
  
  protected override IEnumerator Attack(bool noPreAttackLoop, float overrideXDistance)
  {
    // Recorded before the wait loop so the extra random delay only applies when the player was
    // knocked out at entry.
    bool waited = mPlayer.IsKO();
    if (mPlayer.IsKO())
    {
      PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
      mCurrentState = EnemyState.Idle;
      
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop();
      }
      mNavMeshAgent.speed = 0f;
    }
    
    // Polls every 0.2 seconds with the agent stopped and speed 0 until the player recovers, then
    // waits a further 0 to MaxWaitToAttackTime seconds so the boss does not strike the instant the
    // player stands.
    while (mPlayer.IsKO())
    {
      yield return new WaitForSeconds(0.2f);
    }
    if (waited)
    {
      yield return new WaitForSeconds(Random.Range(0f, MaxWaitToAttackTime));
    }
  
  
    // If the player moved away during the wait, the boss goes back to Walk and LateUpdate starts a
    // new Attack once in range.
    if (!IsPlayerCloseEnoughToAttack(0f))
    {
      FacePlayer();
      mIsWalking = true;
      mNavMeshAgent.Resume();
      ActorBA.StopAll();
      PlayAnimation(WalkAnim, PlayMode.StopAll);
      mCurrentState = EnemyState.Walk;
      yield break;
    }


    // The argument 1.2 selects the close pair (punch or smoke); otherwise the ranged pair (graph
    // or credit cards) runs. The integer Random.Range(0, 2) below yields 0 or 1 with equal odds.
    if (IsPlayerCloseEnoughToAttack(1.2f))
    {
      mCurrentState = EnemyState.Attacking;
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      FacePlayer();

      int r = UnityEngine.Random.Range(0, 2);
      switch (r)
      {
      case 0:
        //PUNCH
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("punch1", PlayMode.StopAll)));
        AudioController.Play("Melee swoosh 01");
        
        //Damage
        if (IsPlayerCloseEnoughToAttack(1.3f))
        {
          AudioController.Play("PunchHit");
          GameParticleController.Instance.MeleeHit(mPlayer.Position + new Vector3(0f, 1.5f, 0f));
          mPlayer.SmashEvent((int)(BiteEnergy * 1.5f), new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
        }

        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("punch2", PlayMode.StopAll)));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("punch3", PlayMode.StopAll)));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("punch4", PlayMode.StopAll)));
        break;
      case 1:
        //SMOKE
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("smoke1", PlayMode.StopAll)));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("smoke2", PlayMode.StopAll)));
				AudioController.Play("Smoke");
        // A player within range 1 takes the hit at once; otherwise a slow sweep moves forward at
        // speed 1 for up to 2 seconds or 2 units and deals a plain Hit1Event instead of a smash.
        if (IsPlayerCloseEnoughToAttack(1f))
        {
          mPlayer.Hit1Event(BiteEnergy);
        }
        else
        {
          StartJob(ThrowCollision(0f, 2f, 1f, 2f, BiteEnergy, Vector3.zero, true, true));
        }
        PlayAnimation("smoke3", PlayMode.StopAll);
				// The smoke emitter is placed 0.9 units in front of the head, mirrored by scale x,
				// and turned about y so it blows in the facing direction.
				CigarSmoke.gameObject.transform.position = mHead.position + new Vector3(0.9f * -mTransform.localScale.x, -0.22f, 0f);
				CigarSmoke.gameObject.transform.localEulerAngles = new Vector3(0f, 270f * mTransform.localScale.x, 0f);
				CigarSmoke.Play();
        yield return StartCoroutine(StartJobAsCoroutine(WaitForAnim("smoke3")));
        
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("smoke4", PlayMode.StopAll)));
        break;
      }
      
      mNavMeshAgent.speed = 0f;
      mIdleJobId = StartJob(Idle());  
    }
    else
    {
      mCurrentState = EnemyState.Attacking;
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      FacePlayer();
      
      int r = UnityEngine.Random.Range(0, 2);
      switch (r)
      {
      case 0:
        //GRAPH
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("graph1", PlayMode.StopAll)));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("graph2", PlayMode.StopAll)));
        AudioController.Play("Ponzi");

        // graph3 starts part way through its clip; besides the trigger in TriggerFired, a sweep
        // starting 0.9 seconds later grows 3.875 units per second up to 4.52 units for double
        // BiteEnergy.
        mAnimation["graph3"].normalizedTime = 0.09803922f;
        PlayAnimation("graph3", PlayMode.StopAll);
        StartJob(ThrowCollision(0.9f, 1.1666666f, 3.875f, 4.52f, BiteEnergy * 2f, Vector3.zero, false, false));
        yield return new WaitForSeconds(3.0666666f);
         
        mIdleJobId = StartJob(Idle());
        // The early exit skips the Idle start after the switch, so only one Idle job runs after
        // this branch.
        yield break;
      case 1:
        //CREDIT CARDS
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("creditcard1", PlayMode.StopAll)));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("creditcard2", PlayMode.StopAll)));
        PlayAnimation("creditcard3", PlayMode.StopAll);
        ThrowCreditCards(new Vector3(-0.88f, 0f, 0f));
        AudioController.Play("Melee swoosh 01");
        yield return StartCoroutine(WaitForAnim("creditcard3"));
        yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("creditcard4", PlayMode.StopAll)));
        break;
      }

      mIdleJobId = StartJob(Idle());
    }
  }
  
  void ThrowCreditCards(Vector3 offset)
  {
    // The offset x is mirrored by scale x, so -0.88 puts the container 0.88 units ahead of the
    // right hand whichever way the boss faces.
    CreditCardsContainer.transform.position = mRightHand.position + new Vector3(offset.x * mTransform.localScale.x, offset.y, offset.z);
    CreditCardsContainer.transform.localScale = new Vector3(-mTransform.localScale.x, CreditCardsContainer.transform.localScale.y, CreditCardsContainer.transform.localScale.z);
    CreditCard00.animation.Play("CCard01");
    CreditCard01.animation.Play("CCard01");
    CreditCard02.animation.Play("CCard01");
    
    Vector3 worldDir = new Vector3(mTransform.localScale.x * -1f, 0f, 0f);
    // A player within 2 units ahead is hit at once for BiteEnergy; otherwise the cards become a
    // sweep whose origin starts 1.88 units ahead and moves forward at 8.768 units per second for
    // up to 1 second, dealing 1.5 times BiteEnergy.
    bool hit = Physics.Raycast(mTransform.position, worldDir, 2f, mPlayerLayerMask);
    if (hit && !mPlayer.Unhittable)
    {
      mPlayer.SmashEvent(BiteEnergy, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
    }
    else
    {
      StartJob(ThrowCollision(0f, 1f, 8.768f, 8.768f, BiteEnergy * 1.5f, new Vector3(-1.88f, 0f, 0f), true));
    }
  }
  
  /// <summary>
  /// Sweeps a ray forward from the boss: the ray's length starts at 0.01 and grows by speed times
  /// deltaTime each frame, and with moveOrigin the start point advances by the same amount. At
  /// speed 8.768 and 0.02 second frames both grow about 0.175 per frame. The loop ends on a hit,
  /// when range passes maxRange, or after time seconds. Energy is truncated, so 10.5 deals 10.
  /// </summary>
  IEnumerator ThrowCollision(float delay, float time, float speed, float maxRange, float energy, Vector3 Offset, bool moveOrigin = false, bool justHit = false)
  {
    yield return new WaitForSeconds(delay);
    float range = 0.01f;
    float startTime = Time.time;
    // Direction and offset are fixed from the facing at the moment the sweep starts, so turning
    // mid-sweep does not bend it.
    Vector3 dir = new Vector3(mTransform.localScale.x * -1f, 0f, 0f);
    Vector3 dirOffset = new Vector3(Offset.x * mTransform.localScale.x, Offset.y, Offset.z);
    while (Time.time - startTime < time)
    {
      bool hit = Physics.Raycast(mTransform.position + dirOffset, dir, range, mPlayerLayerMask);
      range += speed * Time.deltaTime;
      if (moveOrigin) dirOffset.x += speed * Time.deltaTime * -mTransform.localScale.x;
      
      yield return null;
      // The hit found before the yield is acted on a frame later, and Unhittable is checked at
      // that later moment, so a player who became unhittable in between takes nothing.
      if (hit && !mPlayer.Unhittable)
      {
        if (!justHit)
          mPlayer.SmashEvent((int)energy, new Vector3(-mTransform.localScale.x, mPlayerTransform.localScale.y, mPlayerTransform.localScale.z));
        else
          mPlayer.Hit1Event((int)energy);
        break;
      }
      if (range > maxRange)
      {
        break;
      }
    }
  }
  
  public override void MeleeHit(WeaponDamageInfo info)
  {
    if (!AbleToRespond())
    {
      return;
    }
    
    Vector3 particleLoc = info.Position;
    if (Hittable)
    {
      // Each melee hit flashes red once and places the particles at the collider's edge on the
      // side facing the player, plus MeleeHitOffset.
      mBlinkRedJobId = StartJob(SingleBlinkRed());
      
      particleLoc.x += mColliderXSize * mPlayerTransform.localScale.x * -1f + MeleeHitOffset.x;
      particleLoc.y += MeleeHitOffset.y;
      particleLoc.z += MeleeHitOffset.z;
      if (!info.CriticalHit)
      {
        if (info.Weapon != WeaponName.Unarmed)
        {
          StartJob(BloodDrops(info.HitType, info.Weapon == WeaponName.Club));
        }
        if (!mPlayer.LoveMode)
        {
          GameParticleController.Instance.MeleeHit(particleLoc, mTorsoTransform);
        }
        else
        {
          GameParticleController.Instance.LoveHit(particleLoc, null);
        }
      }
      else
      {
        if (info.Weapon != WeaponName.Unarmed)
        {
          StartJob(BloodDrops(info.HitType, info.Weapon == WeaponName.Club));
        }
        if (!mPlayer.LoveMode)
        {
          GameParticleController.Instance.CriticalHit(particleLoc, null);
        }
        else
        {
          GameParticleController.Instance.LoveHit(particleLoc, null);
        }
        // A critical hit doubles the damage after the effects are chosen; for example 12 becomes
        // 24, but it only reaches energy while the ATM is being repaired.
        info.Damage = info.Damage * 2;
      }
      
      HitSound(info.Weapon);

      if (mFixingATM)
      {
        Damage(info.Damage);
      }

      if (mCurrentEnergy <= 0)
      {
        // Colliders are disabled and the state set to KO before StopAllJobs so nothing in progress
        // can register another hit on the way down.
        WeaponCollider.enabled = false;
        this.EnemyCollider.enabled = false;
        ShotgunCollider.enabled = false;
        mCurrentState = EnemyState.KO;
        
        // KO and Downward hit types count as a knockout move, adding a critical burst and the
        // harder death camera shake values.
        bool KOMove = info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward;
        if (KOMove)
        {
          GameParticleController.Instance.CriticalHit(particleLoc, null);
        }
        
        mCurrentState = EnemyState.KO;
        StopAllJobs();
        mNavMeshAgent.speed = 0f;
        if (mNavMeshAgent.hasPath)
        {
          mNavMeshAgent.Stop(true);
        }
        ActorBA.SetWholeMeshColor(Color.white);
        StartJob(DeathAnimation(info.Weapon, KOMove, 0.25f, 0.1f));
      }
      else
      {
        float deltaX = GetPlayerXDelta();
        float newX = 0f;
        if (deltaX <= 0.65f)
        {
          newX = 3.6f * (0.65f - deltaX) * mPlayerTransform.localScale.x * -1f;
        }
      }
    }
  }
  public override void ParticleCollision(WeaponDamageInfo info)
  {
    if (!AbleToRespond())
    {
      return;
    }
    
    Vector3 particleLoc = info.Position;
    
    if (Hittable)
    {
      mBlinkRedJobId = StartJob(SingleBlinkRed());

      // Bullet particles appear offset toward the player, 0.6 up and 0.1 toward the camera side on
      // z; unlike melee, criticals here add no blood.
      particleLoc.x += mColliderXSize * mPlayerTransform.localScale.x * -1f;
      particleLoc.y += 0.6f;
      particleLoc.z -= 0.1f;
      if (info.CriticalHit)
      {
        GameParticleController.Instance.CriticalHit(particleLoc);
        info.Damage = info.Damage * 2;
      }
      AudioController.Play("Bullet Hit");
      
      if (mFixingATM)
      {
        Damage(info.Damage);
      }
      
      if (mCurrentEnergy <= 0)
      {
        mNavMeshAgent.speed = 0f;
        if (mNavMeshAgent.hasPath)
        {
          mNavMeshAgent.Stop(true);
        }
        StopAllJobs();
        
        WeaponCollider.enabled = false;
        this.EnemyCollider.enabled = false;
        ShotgunCollider.enabled = false;
        mCurrentState = EnemyState.KO;
        FacePlayer();
        ActorBA.SetWholeMeshColor(Color.white);
        StartJob(DeathAnimation(info.Weapon, true, 0.2f, 0.05f));
      }
      else
      {
        StartJob(BloodDrops(info.HitType, true, true, true));
        
        if (!mIsDoingRageBite)
        {
          // The fire blend reaction is skipped during a rage bite so it does not override that
          // animation.
          ActorBA.animation.Play(FireblendAnim);
        }
      }
    }
  }
  
  public override void ChainsawCollision(WeaponDamageInfo info)
  {
    if (Hittable)
    {
      // Each chainsaw contact refreshes the burn timestamp; only the first contact starts the
      // Chainsaw monitor and the looping BlinkRed, because mIsGettingBurned stays set until that
      // monitor ends.
      mLastTimeGotBurned = Time.time;
      if (info.CriticalHit)
      {
        GameParticleController.Instance.CriticalHit(info.Position);
        info.Damage = info.Damage * 2;
      }
      
      if (mFixingATM)
      {
        Damage(info.Damage);
      }
      
      StartJob(BloodDrops(info.HitType, true));
      
      if (!mIsGettingBurned)
      {
        mIsGettingBurned = true;
        StartJob(Chainsaw());
        StopJob(mBlinkRedJobId);
        mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
      }
    }
  }
  
  protected override IEnumerator Chainsaw()
  {
    if (mCurrentEnergy > 0)
    {
      // Keeps the monitor alive while contacts arrive within 0.3 seconds of each other, playing a
      // hit sound every 0.1 seconds; a gap of 0.35 seconds stops the red blinking and ends it.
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
      // Both exits clear mIsGettingBurned so the next contact can start a fresh monitor.
      ActorBA.SetWholeMeshColor(Color.white);
      
      mIsGettingBurned = false;
      
      WeaponCollider.enabled = false;
      this.EnemyCollider.enabled = false;
      ShotgunCollider.enabled = false;
      mCurrentState = EnemyState.KO;
      
      StopAllJobs();
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      
      StartJob(DeathAnimation(WeaponName.Chainsaw, true, 0.2f, 0.05f));
    }
    else
    {
      ActorBA.SetWholeMeshColor(Color.white);
      
      mIsGettingBurned = false;
    }
  }
  
  public virtual void BirdHit(WeaponDamageInfo info)
  {
    if (Hittable)
    {
      mLastTimeGotBurned = Time.time;
      if (info.CriticalHit)
      {
        GameParticleController.Instance.CriticalHit(info.Position);
        info.Damage = info.Damage * 2;
      }
      
      if (mFixingATM)
      {
        Damage(info.Damage);
      }
      
      StartJob(BloodDrops(info.HitType, true));
      
      // Bird hits share the burn timestamp and flag with the chainsaw, so while one monitor runs
      // the other weapon's hits only refresh its timer.
      if (!mIsGettingBurned)
      {
        mIsGettingBurned = true;
        StartJob(Bird());
        StopJob(mBlinkRedJobId);
        mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
      }
      
    }
  }
  
  protected override IEnumerator Bird()
  {
    if (mCurrentEnergy > 0)
    {
      while (mCurrentEnergy > 0)
      {
        // Same 0.3 second timeout as Chainsaw, checked every frame without a sound.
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
      this.EnemyCollider.enabled = false;
      ShotgunCollider.enabled = false;
      mCurrentState = EnemyState.KO;
      
      StopAllJobs();
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      
      StartJob(DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f));
    }
    else
    {
      ActorBA.SetWholeMeshColor(Color.white);
      
      mIsGettingBurned = false;
    }
  }
  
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
  /// Loops with no exit of its own; every start of it is stored in mBlinkRedJobId so the monitors
  /// and DeathAnimation can stop it. One red and white cycle takes 0.068 seconds.
  /// </summary>
  IEnumerator BlinkRed()
  {
    Color red = Color.red;
    Color white = Color.white;
    
    while (true)
    {
      ActorBA.SetWholeMeshColor(red);
      yield return new WaitForSeconds(0.034f);
      ActorBA.SetWholeMeshColor(white);
      yield return new WaitForSeconds(0.034f);
    }
  }
  public override void AirHit(WeaponDamageInfo info)
  {
    MeleeHit(info);
  }
  
  public override void FlamethrowerCollision(WeaponDamageInfo info)
  {
    // Flamethrower and plasma damage both use the continuous monitor and report WeaponName.Bat as
    // the weapon for the death animation.
    ContinuousShotWeaponDamage(info, WeaponName.Bat);
  }
  
  public virtual void PlasmaHit(WeaponDamageInfo info)
  {
    ContinuousShotWeaponDamage(info, WeaponName.Bat);
  }
  
  void ContinuousShotWeaponDamage(WeaponDamageInfo info, WeaponName weaponForDeath)
  {
    if (Hittable)
    {
      mLastTimeGotBurned = Time.time;
      if (info.CriticalHit)
      {
        GameParticleController.Instance.CriticalHit(info.Position);
        info.Damage = info.Damage * 2;
      }
      
      if (mFixingATM)
      {
        Damage(info.Damage);
      }
      
      // The same single-monitor rule as ChainsawCollision: later hits only refresh
      // mLastTimeGotBurned while the first monitor runs.
      if (!mIsGettingBurned)
      {
        mIsGettingBurned = true;
        StartJob(ContinuousShotWeaponDamageCo(weaponForDeath));
        StopJob(mBlinkRedJobId);
        mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
      }
    }
  }
  
  IEnumerator ContinuousShotWeaponDamageCo(WeaponName weaponForDeath)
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
      this.EnemyCollider.enabled = false;
      ShotgunCollider.enabled = false;
      mCurrentState = EnemyState.KO;
      
      StopAllJobs();
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      
      StartJob(DeathAnimation(weaponForDeath, true, 0.2f, 0.05f));
    }
    else
    {
      ActorBA.SetWholeMeshColor(Color.white);
      mIsGettingBurned = false;
    }
  }
  
  public override void MissileCollision(WeaponDamageInfo info)
  {
    // The damage falloff is 0 at the blast centre and full at 2 units or more; at 1 unit it
    // keeps half of info.Damage.
    float distToExplosion = Vector3.Magnitude(mTransform.position - info.Position);
    // At 3 units or more the ratio clamps to 1 and the damage is 0; the cast to int below
    // truncates, so 7.5 becomes 7.
    float distProportional = Mathf.Clamp(distToExplosion / 2f, 0f, 1f);
    float damage = info.Damage - info.Damage * distProportional;
    
    if (mFixingATM)
    {
      Damage((int)damage);
    }
    
    if (Hittable)
    {
      // The Missile job only acts if energy is already zero; otherwise it ends at once with no hit
      // reaction.
      StartJob(Missile());
    }
  }
  
  protected override IEnumerator Missile()
  {
    if (mCurrentEnergy <= 0)
    {
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      WeaponCollider.enabled = false;
      this.EnemyCollider.enabled = false;
      ShotgunCollider.enabled = false;
      mCurrentState = EnemyState.KO;
      mIsGettingBurned = false;
      
      StopAllJobs();
      
      StartJob(DeathAnimation(WeaponName.Bazooka, true, 0f, 0f));  
    }
    else
    {
      yield break;
    }
  }
  
  protected override IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
  {
    // The MVA flag makes the achievement granted once across fights rather than on every death.
    if (!DataManager.Instance.MVA)
    {
      DataManager.Instance.MVA = true;
      DataManager.Instance.EarnAchievement("grp.MVA", 100);
    }
    
    EnemyManagementSystem.Instance.Died(this);
    
    GameObject healthBar = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
    healthBar.animation.Play("BossHealthHide");
    
    int rand = 0;
    
    float distToPlayer = Vector3.Distance(mTransform.position, mPlayerTransform.position);
    bool higherImpact = false;
    ActorBA.StopAll();
    mAnimation.Stop();
    WeaponCollider.enabled = false;
    this.EnemyCollider.enabled = false;
    // The collider's whole GameObject is deactivated as well, so nothing can touch the body during
    // the death animations.
    this.EnemyCollider.gameObject.SetActive(false);
    ShotgunCollider.enabled = false;
    
    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("death1", PlayMode.StopSameLayer)));
    God.Instance.ShakeCamera(0.5f, 0.1f);
		AudioController.Play("SullivanSplat");
    yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("death2", PlayMode.StopSameLayer)));
    
    StopJob(mBlinkRedJobId);
    ActorBA.SetWholeMeshColor(Color.white);
    // The bone animation component is switched off after death2, before the 1.5 second pause and
    // the flicker.
    ActorBA.GetComponent<BoneAnimation>().enabled = false;
    yield return new WaitForSeconds(1.5f);
    
    //POOF
    float interval = 0.15f;
    // Toggles the renderer with a shrinking gap: starting at 0.15 seconds, each toggle subtracts
    // 0.3 times deltaTime, so at 60 frames per second about 0.005 comes off each time and the
    // flicker speeds up over roughly 30 toggles.
    while (interval > 0f)
    {
      mRenderer.enabled = !mRenderer.enabled;
      yield return new WaitForSeconds(interval);
      interval -= 0.3f * Time.deltaTime;
    }
    
    mRenderer.enabled = false;
    
    if (mNavMeshAgent.hasPath)
    {
      mNavMeshAgent.Stop(true);
    }
    
    IssueCollectable();
  }
  
  protected override void LateUpdate()
  {
    if (!Unloading)
    {
      switch (mCurrentState)
      {
      case EnemyState.ControlledWalk:
        
        //Calculate a new speed for the enemy
        Vector3 motionPosition = mMotion.localPosition - mLastMotionPos;
        // Only non-positive x movement of the motion transform counts; positive movement is
        // zeroed. Speed is that distance over deltaTime, so -0.05 in a 0.02 second frame gives
        // 2.5; when deltaTime is 0, for example while paused, the old speed is kept.
        if (motionPosition.x <= 0f)
        {
          mLastMotionPos = mMotion.localPosition;
        }
        else
        {
          mLastMotionPos = mMotion.localPosition;
          motionPosition = Vector3.zero;
        }
        if (Time.deltaTime != 0f)
        {
          mNavMeshAgent.speed = Mathf.Abs(motionPosition.x) * (1f / Time.deltaTime);
        }
        
        
        if (!mIsSliding)
        {
          // Moving left by more than 0.01 sets scale x to 1 (facing -x) and moving right sets -1,
          // so the sprite faces its travel direction; while sliding, the facing is left alone.
          if (mLastPos.x - mTransform.position.x > 0.01f)
          {
            mTransform.localScale = new Vector3(1f, 1.414214f, 1f);
          }
          else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
          {
            mTransform.localScale = new Vector3(-1f, 1.414214f, 1f);
          }
        }
        mLastPos = mTransform.position;
        break;
      case EnemyState.Walk:
        
        //Calculate a new speed for the enemy
        Vector3 motionPosition2 = mMotion.localPosition - mLastMotionPos;
        if (motionPosition2.x <= 0f)
        {
          mLastMotionPos = mMotion.localPosition;
        }
        else
        {
          mLastMotionPos = mMotion.localPosition;
          motionPosition2 = Vector3.zero;
        }
        if (Time.deltaTime != 0f)
        {
          mNavMeshAgent.speed = Mathf.Abs(motionPosition2.x) * (1f / Time.deltaTime);
        }
        
        // Retargeting the player is throttled to once per TimeBetweenPathUpdates seconds.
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
            mTransform.localScale = new Vector3(1f, 1.414214f, 1f);
          }
          else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
          {
            mTransform.localScale = new Vector3(-1f, 1.414214f, 1f);
          }
        }
        mLastPos = mTransform.position;
        
        
        
        // Switching to Attacking at once stops this case from starting a second Attack next frame,
        // and the saved id lets BecomeEnraged stop it.
        if (IsPlayerCloseEnoughToAttack(0f))
        {
          mIsWalking = false;
          mCurrentState = EnemyState.Attacking;
          mAttackJobId = StartJob(Attack(false, 0f));
        }
        
        if (GetsEnragedAfterSomeTime && Time.time - mLastTimeBecameEnraged > TimeToGetEnraged && !mIsGettingEnraged)
        {
          BecomeEnraged();
        }
        break;
      }
      
      // The motion transform is zeroed every frame while not unloading, after its movement has
      // been read above.
      mMotion.localPosition = Vector3.zero;
    }
  }
  
  protected override void BecomeEnraged()
  {
    // mGotEnraged blocks repeats until Idle or a nails or meat branch clears it; the state Hit
    // keeps LateUpdate out of the Walk case during the sequence.
    if (!mGotEnraged && !mIsDoingRageBite)
    {
      mCurrentState = EnemyState.Hit;
      
      mNavMeshAgent.speed = 0f;
      if (mNavMeshAgent.hasPath)
      {
        mNavMeshAgent.Stop(true);
      }
      
      mGotEnraged = true;
      mIsGettingEnraged = true;
      
      StopJob(mBlinkJobId);
      FacePlayer();
      
      StopJob(mAttackJobId);
      StopJob(mIdleJobId);
      
      StartJob(GetEnraged());
    }
  }
  
  protected override IEnumerator GetEnraged()
  {
    StopJob(mBlinkJobId);
    
    // Integer range 0 to 4: values 0 to 2 (three in five) roar and walk in rage, 3 runs the nails
    // chain and 4 runs the meat chain.
    int rand = UnityEngine.Random.Range(0, 5);
    switch (rand)
    {
    case 0:
    case 1:
    case 2:
    
    
      EnemyGenerator.IssueEnemies();
    
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("rage", PlayMode.StopAll)));
      
      // The rage branch leaves mGotEnraged set and does not restart the enrage timer; only the
      // nails and meat branches do both below.
      mCurrentState = EnemyState.Walk;
      
      mAnimation.Stop();
      PlayAnimation(WalkInRageAnim, PlayMode.StopSameLayer);
      
      mNavMeshAgent.Resume();
      mIsGettingEnraged = false;
      
      break;
        
    case 3:
      
      PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
      yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
      
      EnemyGenerator.IssueEnemies();
      
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("nails1", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("nails2", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("nails3", PlayMode.StopAll)));
      
      mBlinkJobId = StartJob(EnemyBlink());

      PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
      yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
      
      mLastPos = mTransform.position;
      if (mTransform.position.x < mPlayerTransform.position.x)
      {	
        Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
        mNavMeshAgent.SetDestination(destination);
      }
      else
      {	
        Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
        mNavMeshAgent.SetDestination(destination);
      }

      // One frame passes after setting the destination before resuming the agent, matching the
      // order used in Idle.
      yield return null;

      mIsGettingEnraged = false;
      mGotEnraged = false;
      // Restarting the enrage timer here is what keeps LateUpdate from calling BecomeEnraged again
      // right away.
      mLastTimeBecameEnraged = Time.time;
        
      mNavMeshAgent.Resume();
        
      if (!IsPlayerCloseEnoughToAttack(0f))
      {
        FacePlayer();
        mIsWalking = true;
        ActorBA.StopAll();
        mAnimation.Stop();
        PlayAnimation(WalkAnim, PlayMode.StopAll);
      }
    
      mCurrentState = EnemyState.Walk;
      break;
        
    case 4:
      PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
      yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
    
      EnemyGenerator.IssueEnemies();
    
      StopJob(mBlinkJobId);
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat1", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat2", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat3", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat4", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat5", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat6", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat7", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat8", PlayMode.StopAll)));
      yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait("meat9", PlayMode.StopAll)));
      mBlinkJobId = StartJob(EnemyBlink());

      PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
      yield return new WaitForSeconds(Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
      
      mLastPos = mTransform.position;
      if (mTransform.position.x < mPlayerTransform.position.x)
      {	
        Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
        mNavMeshAgent.SetDestination(destination);
      }
      else
      {	
        Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
        mNavMeshAgent.SetDestination(destination);
      }

      yield return null;

      mIsGettingEnraged = false;
      mGotEnraged = false;
      mLastTimeBecameEnraged = Time.time;
        
      mNavMeshAgent.Resume();
        
      if (!IsPlayerCloseEnoughToAttack(0f))
      {
        FacePlayer();
        mIsWalking = true;
        ActorBA.StopAll();
        mAnimation.Stop();
        PlayAnimation(WalkAnim, PlayMode.StopAll);
      }
    
      mCurrentState = EnemyState.Walk;
      break;
    }
  }
  
  protected override void IssueCollectable()
  {
    StartJob(IssueCollectableCo());
  }
  
  IEnumerator IssueCollectableCo()
  {
    float randVal = 0f;
    // Spawns 15 collectables around the torso, spread from -1.4 to 1.4 on x and -1.5 to 0.8 on z,
    // 0.05 to 0.1 seconds apart, so the shower lasts about 0.75 to 1.5 seconds.
    for (int i = 0; i < 15; i++)
    {
      randVal = UnityEngine.Random.Range(0f, 1f);
      EnemyManagementSystem.Instance.InstantiateValuableCollectable(mTorsoTransform.position + new Vector3(UnityEngine.Random.Range(-1.4f, 1.4f), 0f, UnityEngine.Random.Range(-1.5f, 0.8f)));
      yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.1f));
    }
    
    EnemyManagementSystem.Instance.GoneToHeaven(gameObject);
    // The camera restriction is lifted and the arrow shown only if no other enemy, such as a
    // remaining helper, is still on screen.
    if (!EnemyManagementSystem.Instance.AreEnemiesOnScreen())
    {
      mCamera.ResetTempRestriction(true);
      mPlayer.StartArrowMovement();
    }
  }
  
  void UpdateHealthBar()
  {
    // The float cast keeps the division fractional, so 45 of 60 energy fills the bar to 0.75.
    mBossHealthBar.fillAmount = (float)CurrentEnergy() / Energy;
  }
}
