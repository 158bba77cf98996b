/*
 * Runs a pooled melee enemy. It chases the player over a NavMesh, bites when the player is in
 * range, and reacts to each weapon with its own hit, burn, launch or knockdown sequence. When
 * killed, it plays a randomized death and hands itself back to EnemyManagementSystem. Control runs
 * through mCurrentState: LateUpdate steers the Walk and ControlledWalk states each frame and
 * starts the Attack job once the player is in range. Every collision entry point halts the agent,
 * sets Hit, AirHit or KO, and starts a coroutine job that ends in Idle, Walk or a death path.
 * Coroutines run as jobs, and their ids are kept so that the blink, attack, suicide, air-hit and
 * slide loops can be stopped on their own. Initialize or LiteInitialize must run after Awake,
 * because they use the agent, renderer and colliders that Awake caches.
 */
using System;
using System.Collections;
using UnityEngine;

public class Enemy : Actor
{
	/// <summary>
	/// Filled in Start from GetHashCode.
	/// </summary>
	public int Hash;

	public float AgentSpeed = 1f;

	/// <summary>
	/// Horizontal reach of a bite, widened by AdditionalXDistance while enraged. Awake also derives
	/// mAttackingDistanceVec from it at 90%.
	/// </summary>
	public float AttackingXDistance = 1f;

	/// <summary>
	/// Depth reach of a bite, widened by AdditionalZDistance while enraged.
	/// </summary>
	public float AttackingZDistance = 0.2f;

	public float AdditionalXDistance = 0.7f;

	public float AdditionalZDistance = 0.3f;

	/// <summary>
	/// RageBite stops chasing once the enemy has travelled more than this many units, even if the
	/// player is still out of reach.
	/// </summary>
	public float RageJumpMaxDistance = 2f;

	/// <summary>
	/// Seconds the pre-attack loop plays before the bite is resolved in Attack.
	/// </summary>
	public float PreAttackLoopTime = 0.2f;

	/// <summary>
	/// Seconds the enemy lies down in KOAnimation before its get-up animation.
	/// </summary>
	public float KOTime = 2f;

	/// <summary>
	/// In the Walk state the agent is re-targeted at the player no more often than this many
	/// seconds.
	/// </summary>
	public float TimeBetweenPathUpdates = 1f;

	/// <summary>
	/// With MaxTimeBetweenAttacks, this bounds the random pause that Idle takes before walking
	/// again.
	/// </summary>
	public float MinTimeBetweenAttacks = 0.5f;

	public float MaxTimeBetweenAttacks = 1.5f;

	/// <summary>
	/// Upper bound of the extra random delay in Attack, used only when the enemy first had to wait
	/// for the player to become attackable.
	/// </summary>
	public float MaxWaitToAttackTime = 1f;

	/// <summary>
	/// Seconds GetEnraged holds the pre-attack loop before switching to the rage walk.
	/// </summary>
	public float StoppedEnragedTime = 1.5f;

	/// <summary>
	/// With GetsEnragedAfterSomeTime set, walking longer than this since mLastTimeBecameEnraged
	/// makes LateUpdate call BecomeEnraged.
	/// </summary>
	public float TimeToGetEnraged = 5f;

	/// <summary>
	/// Set only in Initialize. BecomeEnraged does not reset it, so once the delay has passed,
	/// BecomeEnraged is tried on every Walk frame and only its own flags gate it.
	/// </summary>
	protected float mLastTimeBecameEnraged;

	/// <summary>
	/// Base energy, scaled by mDifficultyFactor and truncated when an Initialize runs. For example,
	/// 50 with a factor of 1.3 gives 65.
	/// </summary>
	public int Energy = 50;

	/// <summary>
	/// Divides every slide force. MeleeHit divides it once and HitAnimation divides it again before
	/// Slide runs.
	/// </summary>
	public float Mass = 1f;

	protected int mCurrentEnergy;

	/// <summary>
	/// Invoked after every energy change made by Damage.
	/// </summary>
	public Action CurrentEnergyCallbacks;

	/// <summary>
	/// The damage a bite deals is BiteEnergy * (1 + (factor - 1) / 2), truncated. For example, 10
	/// at a factor of 1.4 deals 12.
	/// </summary>
	public int BiteEnergy = 10;

	protected int mPoints;

	/// <summary>
	/// First roll in IssueCollectable: a drop happens only when a uniform 0..1 roll falls below
	/// this value.
	/// </summary>
	public float ChanceOfCollectable = 0.3f;

	public float ChanceOfAmmoCollectable = 0.3f;

	/// <summary>
	/// Second roll in IssueCollectable: below this value gives a valuable drop, below it plus
	/// ChanceOfAmmoCollectable gives ammo, and anything higher gives food. The defaults split
	/// 60/30/10.
	/// </summary>
	public float ChanceOfValuableCollectable = 0.6f;

	/// <summary>
	/// Checked once per second by CheckIfIShouldKillMyself against the straight-line distance to
	/// the player.
	/// </summary>
	public float DistanceToSuicide = 5f;

	/// <summary>
	/// Chooses whether a far or unseen enemy is repositioned or removed by EnemyManagementSystem.
	/// </summary>
	public bool RepositionInsteadOfSuicide = true;

	/// <summary>
	/// WeaponCollider and ShotgunCollider are toggled by the Hittable setter; EnemyCollider is
	/// always toggled separately.
	/// </summary>
	public BoxCollider WeaponCollider;

	public Collider EnemyCollider;

	public BoxCollider ShotgunCollider;

	/// <summary>
	/// Added to the melee hit effect position after it has been pulled toward the player's side.
	/// </summary>
	public Vector3 MeleeHitOffset;

	/// <summary>
	/// The torso and head Min/Max pairs bound the random local offsets at which blood splats spawn
	/// on those bones.
	/// </summary>
	public float TorsoRandomMinX;

	public float TorsoRandomMaxX;

	public float TorsoRandomMinY;

	public float TorsoRandomMaxY;

	public float HeadRandomMinX;

	public float HeadRandomMaxX;

	public float HeadRandomMinY;

	public float HeadRandomMaxY;

	/// <summary>
	/// Used by Invisible: when set, an enemy that leaves view is repositioned or removed at once
	/// instead of waiting for the distance check.
	/// </summary>
	public bool RepositionOrSuicideImmediatelyIfNotVisible;

	public bool GetsEnragedAfterSomeTime;

	/// <summary>
	/// Probability, from 0 to 1, that ResumeEnemyPursuit starts the enemy in the rage walk.
	/// </summary>
	public float ChanceOfEnragedWhenRepositioned;

	public bool OverrideEMSChanceOfRepositionRage;

	/// <summary>
	/// Probability, from 0 to 1, that Initialize starts the enemy in the rage walk.
	/// </summary>
	public float ChanceOfSpawnInRage;

	public bool OverrideEMSChanceOfSpawnInRage;

	public ActorCamera mCamera;

	/// <summary>
	/// Start sets this to half the camera viewport's width in world x units, measured between the
	/// screen's left and right edges at screen y and z of zero.
	/// </summary>
	private float mHalfAScreenXInWorldCoordinates;

	public string[] AirHit1Anim;

	public string[] AirHit2Anim;

	/// <summary>
	/// Its parity picks AirHit2Anim for even counts and AirHit1Anim for odd counts on repeated air
	/// hits. It resets to zero when the enemy lands.
	/// </summary>
	private int mAirHitNumber;

	public string[] AttackAnim;

	public string BlinkAnim;

	public string BurnAnim;

	public string[] BurnoutAnim;

	public string[] DefendAnim;

	public string[] DownwardAnim;

	public string[] Fall01Anim;

	public string[] Fall02Anim;

	public string FireblendAnim;

	public string[] GetupAnim;

	/// <summary>
	/// When positive, the enemy is shifted by this amount along x, times its facing sign, before
	/// GetupAnim plays. Getup2Offset does the same for Getup2Anim.
	/// </summary>
	public float Getup1Offset;

	public string[] Getup2Anim;

	public float Getup2Offset;

	public string[] HitRestoreAnim;

	public string IdleAnim;

	public string[] KOAnim;

	public string[] KO2Anim;

	public string[] LeftwardAnim;

	public string PlasmaAnim;

	public string[] PlasmaoutAnim;

	public string[] PreAttackAnim;

	public string PreAttackLoopAnim;

	public string[] PreBurnAnim;

	public string[] PrePlasmaAnim;

	public string[] RageBiteAnim;

	public string[] RageJumpAnim;

	public string RageJumpLoopAnim;

	public string[] RightwardAnim;

	public string[] RiseAnim;

	public string SpecialMoveHitAnim;

	public string[] StopDefendAnim;

	public string WalkAnim;

	public string WalkInRageAnim;

	/// <summary>
	/// The four death arrays are chosen among in DeathAnimation. Awake resolves their
	/// particle-effect prefabs once.
	/// </summary>
	public DeathAnimation[] KODeaths;

	public DeathAnimation[] ChoppedDeaths;

	public DeathAnimation[] HigherImpactBlownDeaths;

	public DeathAnimation[] LowerImpactBlownDeaths;

	public string SkeletonTag;

	/// <summary>
	/// Replaced in Awake by the scene object carrying SkeletonTag. Burn and Plasma clone it from
	/// the object pool.
	/// </summary>
	public GameObject SkeletonPrefab;

	public SkeletonType PlasmaSkeleton = SkeletonType.Plasma;

	public float SkeletonScale = 1f;

	public SkeletonType FireSkeleton;

	public Vector3 SkeletonOffset;

	public Vector3 BloodOffset;

	/// <summary>
	/// Half of WeaponCollider.extents.x. Hit effects are moved by this amount toward the player's
	/// side.
	/// </summary>
	protected float mColliderXSize;

	protected Transform mTorsoTransform;

	protected Transform mHeadTransform;

	protected Transform mShadowTransform;

	/// <summary>
	/// The shadow's starting world height and scale. The AirHit branch of LateUpdate uses them to
	/// pin and shrink the shadow while the body is airborne.
	/// </summary>
	protected float mShadowInitPosY;

	protected Vector3 mInitShadowScale;

	protected GameObject mPlayerGO;

	protected Transform mPlayerTransform;

	protected Player mPlayer;

	protected UnityEngine.NavMeshAgent mNavMeshAgent;

	/// <summary>
	/// The agent targets a point this far beside the player on the enemy's side, so the enemy
	/// arrives inside the bite range.
	/// </summary>
	protected Vector3 mAttackingDistanceVec;

	protected Rigidbody mRigidBody;

	protected Renderer mRenderer;

	protected Transform mMotion;

	/// <summary>
	/// Local position of the motion bone as last read. LateUpdate derives the agent's speed from
	/// its change and then zeroes the bone every frame.
	/// </summary>
	protected Vector3 mLastMotionPos;

	/// <summary>
	/// Position at the previous LateUpdate. Comparing against it decides which way the enemy faces
	/// while walking.
	/// </summary>
	protected Vector3 mLastPos;

	protected float mLastTimeSetPosition;

	public EnemyState mCurrentState;

	public float SideOffset;

	public float LowerZOffset;

	public float UpperZOffset;

	/// <summary>
	/// Ground height recorded in Start. AirHitCo lands the enemy back on it.
	/// </summary>
	protected float mInitialY;

	protected bool mIsWalking;

	protected bool mIsBeingAirHit;

	protected bool mIsKO;

	protected bool mAwoke;

	protected bool mIsSliding;

	protected bool mIsGettingEnraged;

	protected bool mGotEnraged;

	protected bool mIsDoingRageBite;

	protected bool mIsGettingBurned;

	/// <summary>
	/// Refreshed by flame, chainsaw, plasma and bird hits. Their coroutines end once no hit has
	/// arrived for 1 s (flame, plasma) or 0.3 s (chainsaw, bird).
	/// </summary>
	protected float mLastTimeGotBurned;

	/// <summary>
	/// Set by SetDifficultyFactor. It takes effect on energy only at the next Initialize or
	/// LiteInitialize.
	/// </summary>
	protected float mDifficultyFactor = 1f;

	/// <summary>
	/// Backing field of Hittable. Writing it directly, as the initializers do, leaves the colliders
	/// untouched.
	/// </summary>
	protected bool mHittable;

	public Action EnemyDeadCallback;

	public Action EnemyRemovedCallback;

	protected float mInitialWalkAnimSpeed;

	protected float mInitialWalkInRageAnimSpeed;

	/// <summary>
	/// Ids returned by StartJob. A stored id lets one loop be stopped without StopAllJobs; StartJob
	/// calls whose id is not stored can only be ended by StopAllJobs.
	/// </summary>
	protected long mAirHitJobId;

	protected long mBlinkJobId;

	protected long mSlideNaveMeshJobId;

	protected long mAttackJobId;

	protected long mSuicideJobId;

	/// <summary>
	/// Limits FireblendAnim restarts from bullet hits to one every 0.05 s.
	/// </summary>
	protected float mLastTimePlayedFireblend;

	public int Points => mPoints;

	/// <summary>
	/// The setter also switches WeaponCollider and ShotgunCollider, but not EnemyCollider.
	/// </summary>
	protected bool Hittable
	{
		get
		{
			return mHittable;
		}
		set
		{
			mHittable = value;
			WeaponCollider.enabled = value;
			ShotgunCollider.enabled = value;
		}
	}

	public Vector3 Position
	{
		get
		{
			return mTransform.position;
		}
		// Goes through Rigidbody.MovePosition, so the move is applied on the next physics step and
		// the getter can still return the old position until then.
		set
		{
			mRigidBody.MovePosition(value);
		}
	}

	/// <summary>
	/// Caches scene and child references. The scene needs objects tagged "Player" (with a Player
	/// component) and "Actor Camera", and the bone paths below must exist under ActorBA.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		mPlayerGO = GameObject.FindGameObjectWithTag("Player");
		mPlayerTransform = mPlayerGO.transform;
		mPlayer = mPlayerGO.GetComponent<Player>();
		mTransform = base.transform;
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		mMotion = mTransform.Find(ActorBA.name + "/Root/motion");
		mLastMotionPos = mMotion.localPosition;
		mLastPos = mTransform.position;
		mLastTimeSetPosition = Time.time;
		mCurrentState = EnemyState.Idle;
		// With AttackingXDistance 1, the approach target sits 0.9 units from the player, so
		// arrival lands inside the 1-unit bite range.
		mAttackingDistanceVec = new Vector3(AttackingXDistance * 0.9f, 0f, 0f);
		// Reads WeaponCollider before any other use of it.
		mColliderXSize = WeaponCollider.extents.x / 2f;
		mShadowTransform = mTransform.Find(ActorBA.name + "/Root/motion/shadow");
		mTorsoTransform = mTransform.Find(ActorBA.name + "/Root/motion/body/upperbody/torso");
		mHeadTransform = mTransform.Find(ActorBA.name + "/Root/motion/body/upperbody/head");
		mRigidBody = base.rigidbody;
		mRenderer = ActorBA.GetComponent<Renderer>();
		mNavMeshAgent = GetComponent<UnityEngine.NavMeshAgent>();
		// The agent uses Unity's low-quality obstacle avoidance.
		mNavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		mAwoke = true;
		// Each death's particle prefab is looked up by tag once here, so PlayParticleEffect can
		// clone it later without a search.
		for (int i = 0; i < KODeaths.Length; i++)
		{
			InitializeParticleEffects(KODeaths[i].ParticleEffects);
		}
		for (int j = 0; j < ChoppedDeaths.Length; j++)
		{
			InitializeParticleEffects(ChoppedDeaths[j].ParticleEffects);
		}
		for (int k = 0; k < HigherImpactBlownDeaths.Length; k++)
		{
			InitializeParticleEffects(HigherImpactBlownDeaths[k].ParticleEffects);
		}
		for (int l = 0; l < LowerImpactBlownDeaths.Length; l++)
		{
			InitializeParticleEffects(LowerImpactBlownDeaths[l].ParticleEffects);
		}
		SkeletonPrefab = GameObject.FindGameObjectWithTag(SkeletonTag);
	}

	/// <summary>
	/// Records ground height, shadow baseline and points after the base start.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		mInitialY = mTransform.position.y;
		mShadowInitPosY = mShadowTransform.position.y;
		mInitShadowScale = mShadowTransform.localScale;
		// Integer division by 10 of whatever energy is held at this point. For example, 57 gives 5
		// points.
		mPoints = mCurrentEnergy / 10;
		// Maps the viewport's right edge (x = 1) to screen pixels, then measures both screen edges
		// in world x and halves the gap.
		float rightEdgeScreenX = mCamera.camera.ViewportToScreenPoint(new Vector3(1f, 0f, 0f)).x;
		mHalfAScreenXInWorldCoordinates = (mCamera.camera.ScreenToWorldPoint(new Vector3(rightEdgeScreenX, 0f, 0f)).x - mCamera.camera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).x) / 2f;
		Hash = GetHashCode();
	}

	/// <summary>
	/// A full reset runs only from Idle, ControlledWalk or KO. From any other state, the call only
	/// restarts the suicide check and sets Hittable.
	/// </summary>
	public virtual void Initialize()
	{
		if (mCurrentState == EnemyState.Idle || mCurrentState == EnemyState.ControlledWalk || mCurrentState == EnemyState.KO)
		{
			ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = true;
			mRenderer.enabled = true;
			// GoneToHeaven turned the agent off before the pool took the enemy back.
			mNavMeshAgent.enabled = true;
			mNavMeshAgent.Resume();
			WeaponCollider.enabled = true;
			EnemyCollider.enabled = true;
			ShotgunCollider.enabled = true;
			mNavMeshAgent.speed = AgentSpeed;
			// The target is on the enemy's own side of the player. For example, enemy at x 2 and
			// player at x 5 gives a destination of x 4.1.
			if (mTransform.position.x < mPlayerTransform.position.x)
			{
				Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
				// A Thrower's destination is passed through CheckpointManager before the agent
				// receives it.
				if (this is Thrower)
				{
					destination = CheckpointManager.Instance.GetInCheckpointDestination(destination);
				}
				mNavMeshAgent.SetDestination(destination);
			}
			else
			{
				Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
				if (this is Thrower)
				{
					destination = CheckpointManager.Instance.GetInCheckpointDestination(destination);
				}
				mNavMeshAgent.SetDestination(destination);
			}
			mLastPos = mTransform.position;
			mIsBeingAirHit = false;
			mIsKO = false;
			mIsWalking = true;
			mHittable = true;
			mIsSliding = false;
			mIsGettingEnraged = false;
			mGotEnraged = false;
			mIsDoingRageBite = false;
			// Energy is refilled from Energy and the current difficulty factor each time the enemy
			// is reused.
			mCurrentEnergy = (int)(Energy * mDifficultyFactor);
			mCurrentState = EnemyState.Walk;
			FacePlayer();
			// A rage spawn skips blinking. A normal spawn restarts the blink loop only when
			// BlinkAnim is not empty.
			if (UnityEngine.Random.Range(0f, 1f) < ChanceOfSpawnInRage)
			{
				StopJob(mBlinkJobId);
				AudioController.Play("Hiss");
				PlayAnimation(WalkInRageAnim);
				mGotEnraged = true;
			}
			else
			{
				if (BlinkAnim != string.Empty)
				{
					StopJob(mBlinkJobId);
					mBlinkJobId = StartJob(EnemyBlink(), true, true, false);
				}
				PlayAnimation(WalkAnim);
			}
			mCurrentState = EnemyState.Walk;
			// Starts the timer that LateUpdate compares with TimeToGetEnraged.
			mLastTimeBecameEnraged = Time.time;
		}
		// The one-second distance check is restarted on every call, whatever the state.
		StopJob(mSuicideJobId);
		mSuicideJobId = StartJob(CheckIfIShouldKillMyself(), true, true, false);
		Hittable = true;
	}

	/// <summary>
	/// Prepares the enemy for scripted movement. It enters ControlledWalk without a destination,
	/// rage roll or suicide check, so motion comes from MoveTo.
	/// </summary>
	public virtual void LiteInitialize()
	{
		ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = true;
		mRenderer.enabled = true;
		mNavMeshAgent.enabled = true;
		mNavMeshAgent.Resume();
		WeaponCollider.enabled = true;
		EnemyCollider.enabled = true;
		ShotgunCollider.enabled = true;
		mLastPos = mTransform.position;
		mIsBeingAirHit = false;
		mIsKO = false;
		mIsWalking = true;
		mHittable = true;
		mIsSliding = false;
		mIsGettingEnraged = false;
		mGotEnraged = false;
		mIsDoingRageBite = false;
		mCurrentEnergy = (int)(Energy * mDifficultyFactor);
		mCurrentState = EnemyState.ControlledWalk;
		PlayAnimation(WalkAnim);
		FacePlayer();
		if (BlinkAnim != string.Empty)
		{
			StopJob(mBlinkJobId);
			mBlinkJobId = StartJob(EnemyBlink(), true, true, false);
		}
		Hittable = true;
	}

	/// <summary>
	/// Polls once per second while energy is positive. Only a Walk or WalkInRage enemy farther than
	/// DistanceToSuicide is handed to EnemyManagementSystem. Setting KO first keeps the next polls
	/// from acting again until the state returns to walking.
	/// </summary>
	protected IEnumerator CheckIfIShouldKillMyself()
	{
		while (mCurrentEnergy > 0)
		{
			yield return new WaitForSeconds(1f);
			if (!(Vector3.Distance(mTransform.position, mPlayerTransform.position) > DistanceToSuicide))
			{
				continue;
			}
			if (mCurrentState == EnemyState.Walk || mCurrentState == EnemyState.WalkInRage)
			{
				if (RepositionInsteadOfSuicide)
				{
					mCurrentState = EnemyState.KO;
					EnemyManagementSystem.Instance.Reposition(this);
				}
				else
				{
					mCurrentState = EnemyState.KO;
					EnemyManagementSystem.Instance.RemoveEnemy(this);
				}
			}
		}
	}

	/// <summary>
	/// Replays BlinkAnim after random pauses of 0.5 to 2.5 s, but only while Idle or Walking. It
	/// runs until its job is stopped.
	/// </summary>
	protected virtual IEnumerator EnemyBlink()
	{
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2.5f));
			if (mCurrentState == EnemyState.Idle || mCurrentState == EnemyState.Walk)
			{
				PlayAnimation(BlinkAnim);
			}
		}
	}

	/// <summary>
	/// Returns false while the enemy lies knocked out or is in the air, so melee and bullet
	/// reactions are ignored then.
	/// </summary>
	protected bool AbleToRespond()
	{
		if (mIsKO || mCurrentState == EnemyState.AirHit)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Box test on x and z gaps. Normally the enemy is in range within 1 on x and 0.2 on z, or 1.7
	/// and 0.5 when enraged with the defaults. A non-zero override replaces only the x limit, and
	/// the z limit still gets the rage extra.
	/// </summary>
	protected virtual bool IsPlayerCloseEnoughToAttack(float overrideXDistance = 0f)
	{
		float extraXDistance = 0f;
		float extraZDistance = 0f;
		if (mGotEnraged)
		{
			extraXDistance = AdditionalXDistance;
			extraZDistance = AdditionalZDistance;
		}
		if (overrideXDistance == 0f)
		{
			if (Mathf.Abs(mTransform.position.x - mPlayerTransform.position.x) <= AttackingXDistance + extraXDistance && Mathf.Abs(mTransform.position.z - mPlayerTransform.position.z) <= AttackingZDistance + extraZDistance)
			{
				return true;
			}
			return false;
		}
		if (Mathf.Abs(mTransform.position.x - mPlayerTransform.position.x) <= overrideXDistance && Mathf.Abs(mTransform.position.z - mPlayerTransform.position.z) <= AttackingZDistance + extraZDistance)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A negative x scale faces the enemy toward a player on its right. The y scale is always reset
	/// to 1.414214.
	/// </summary>
	protected void FacePlayer()
	{
		if (mTransform.position.x < mPlayerTransform.position.x)
		{
			mTransform.localScale = new Vector3(-1f, 1.414214f, 1f);
		}
		else
		{
			mTransform.localScale = new Vector3(1f, 1.414214f, 1f);
		}
	}

	/// <summary>
	/// Phases: wait while the player can neither be attacked nor is jumping, then re-check range.
	/// Then either bite after the pre-attack animations or, when enraged and a rage loop animation
	/// exists, launch RageBite.
	/// </summary>
	protected virtual IEnumerator Attack(bool noPreAttackLoop, float overrideXDistance)
	{
		// Captured before the wait so the random delay below applies only when a wait actually
		// happened.
		bool waited = !mPlayer.CanBeAttacked() && !mPlayer.IsJumping();
		if (!mPlayer.CanBeAttacked() && !mPlayer.IsJumping())
		{
			PlayAnimation(IdleAnim);
			mCurrentState = EnemyState.Idle;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop();
			}
			mNavMeshAgent.speed = 0f;
		}
		// Polls every 0.2 s until the player is attackable again or jumps.
		while (!mPlayer.CanBeAttacked() && !mPlayer.IsJumping())
		{
			yield return new WaitForSeconds(0.2f);
		}
		if (waited)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, MaxWaitToAttackTime));
		}
		// If the player moved away meanwhile, the enemy returns to Walk, and LateUpdate starts a
		// new Attack once it is in range again.
		if (!IsPlayerCloseEnoughToAttack(0f))
		{
			FacePlayer();
			mIsWalking = true;
			mNavMeshAgent.Resume();
			PlayAnimation(WalkAnim);
			mCurrentState = EnemyState.Walk;
		}
		else
		{
			mCurrentState = EnemyState.Attacking;
			StopJob(mBlinkJobId);
			if (!mGotEnraged || string.IsNullOrEmpty(RageJumpLoopAnim))
			{
				mNavMeshAgent.speed = 0f;
				if (mNavMeshAgent.hasPath)
				{
					mNavMeshAgent.Stop(stopUpdates: true);
				}
				FacePlayer();
				AudioController.Play("Hiss");
				PlayAnimations(PreAttackAnim, PlayMode.StopAll);
				// Both timed waits compare Time.time against a start time frame by frame, so they
				// last at least the animation length and at least PreAttackLoopTime.
				float animTime = GetAnimationsTime(PreAttackAnim);
				float lastTime = Time.time;
				while (Time.time - lastTime < animTime)
				{
					yield return null;
				}
				PlayAnimation(PreAttackLoopAnim, PlayMode.StopAll);
				lastTime = Time.time;
				while (Time.time - lastTime < PreAttackLoopTime)
				{
					yield return null;
				}
				// Range is tested again after the wind-up, so a player who stepped away only hears
				// a snap and takes no damage.
				if (IsPlayerCloseEnoughToAttack(overrideXDistance))
				{
					if (mPlayer.IsHittable())
					{
						AudioController.Play("Bite");
					}
					else
					{
						AudioController.Play("Snap");
					}
					// Damage grows with half the difficulty excess. For example, a factor of 2
					// turns BiteEnergy 10 into 15.
					mPlayer.Hit1Event((int)(BiteEnergy * (1f + (mDifficultyFactor - 1f) / 2f)));
				}
				else
				{
					AudioController.Play("Snap");
				}
				yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(AttackAnim, PlayMode.StopAll)));
				mNavMeshAgent.speed = 0f;
				// After the attack animation, the enemy idles and then resumes its approach.
				StartJob(Idle());
				yield break;
			}
			// Rage path: a fixed agent speed of 7 drives the leap while RageBite steers it toward
			// the player.
			mNavMeshAgent.speed = 7f;
			FacePlayer();
			AudioController.Play("Hiss");
			if (!IsPlayerCloseEnoughToAttack(0f))
			{
				PlayAnimations(RageJumpAnim, PlayMode.StopAll);
			}
			StartJob(RageBite());
			// If the player is still out of reach after the jump animation, the loop animation
			// plays. RageBite stops this job when it resolves.
			yield return StartCoroutine(StartJobAsCoroutine(WaitForAnims(RageJumpAnim)));
			if (!IsPlayerCloseEnoughToAttack(0f))
			{
				PlayAnimation(RageJumpLoopAnim, PlayMode.StopAll);
			}
		}
	}

	/// <summary>
	/// Spends the rage at once by clearing mGotEnraged. Re-targets the player every frame until in
	/// range or until the summed per-frame travel exceeds RageJumpMaxDistance. Then resolves the
	/// bite and idles.
	/// </summary>
	private IEnumerator RageBite()
	{
		mIsDoingRageBite = true;
		mGotEnraged = false;
		float distanceTraveled = 0f;
		Vector3 lastPos = mTransform.position;
		while (!IsPlayerCloseEnoughToAttack(0f))
		{
			mNavMeshAgent.SetDestination(mPlayerTransform.position);
			yield return null;
			distanceTraveled += Vector3.Distance(mTransform.position, lastPos);
			lastPos = mTransform.position;
			if (distanceTraveled > RageJumpMaxDistance)
			{
				break;
			}
		}
		mAnimation.Stop();
		// Ends the Attack coroutine that launched this leap, in case it is still waiting on its
		// animations.
		StopJob(mAttackJobId);
		if (IsPlayerCloseEnoughToAttack(0f))
		{
			if (mPlayer.IsHittable())
			{
				AudioController.Play("Bite");
			}
			else
			{
				AudioController.Play("Snap");
			}
			mPlayer.Hit1Event((int)(BiteEnergy * (1f + (mDifficultyFactor - 1f) / 2f)));
		}
		else
		{
			AudioController.Play("Snap");
		}
		mNavMeshAgent.speed = 0f;
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(RageBiteAnim, PlayMode.StopAll)));
		mIsDoingRageBite = false;
		StartJob(Idle());
	}

	/// <summary>
	/// Clears rage and restarts blinking, pauses for a random time between MinTimeBetweenAttacks
	/// and MaxTimeBetweenAttacks, then re-targets beside the player and sets Walk.
	/// </summary>
	protected virtual IEnumerator Idle()
	{
		mCurrentState = EnemyState.Idle;
		mGotEnraged = false;
		if (BlinkAnim != string.Empty)
		{
			StopJob(mBlinkJobId);
			mBlinkJobId = StartJob(EnemyBlink(), true, true, false);
		}
		PlayAnimation(IdleAnim);
		yield return new WaitForSeconds(UnityEngine.Random.Range(MinTimeBetweenAttacks, MaxTimeBetweenAttacks));
		mLastPos = mTransform.position;
		if (mTransform.position.x < mPlayerTransform.position.x)
		{
			Vector3 destination = mPlayerTransform.position - mAttackingDistanceVec;
			if (this is Thrower)
			{
				destination = CheckpointManager.Instance.GetInCheckpointDestination(destination);
			}
			mNavMeshAgent.SetDestination(destination);
		}
		else
		{
			Vector3 destination = mPlayerTransform.position + mAttackingDistanceVec;
			if (this is Thrower)
			{
				destination = CheckpointManager.Instance.GetInCheckpointDestination(destination);
			}
			mNavMeshAgent.SetDestination(destination);
		}
		// Resume runs one frame after SetDestination.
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
		// Walk is set even when the player is already in range, so the next LateUpdate starts a
		// new Attack immediately.
		mCurrentState = EnemyState.Walk;
	}

	/// <summary>
	/// The caller has already set mGotEnraged, halted the agent and set Hit. This plays the
	/// wind-up, holds the loop for StoppedEnragedTime, then walks in rage. Speed comes back from
	/// LateUpdate's motion-based speed.
	/// </summary>
	protected virtual IEnumerator GetEnraged()
	{
		AudioController.Play("Hiss");
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(PreAttackAnim, PlayMode.StopAll)));
		PlayAnimation(PreAttackLoopAnim);
		yield return new WaitForSeconds(StoppedEnragedTime);
		mIsGettingEnraged = false;
		mCurrentState = EnemyState.Walk;
		mAnimation.Stop();
		PlayAnimation(WalkInRageAnim);
		mNavMeshAgent.Resume();
	}

	/// <summary>
	/// Clears knockout, rage and slide flags, re-enables the colliders, and rolls
	/// ChanceOfEnragedWhenRepositioned to choose the rage walk or a blinking normal walk before
	/// restarting the chase.
	/// </summary>
	public void ResumeEnemyPursuit()
	{
		StopJob(mBlinkJobId);
		StopAllJobs();
		mIsKO = false;
		mGotEnraged = false;
		mIsSliding = false;
		Hittable = true;
		WeaponCollider.enabled = true;
		EnemyCollider.enabled = true;
		ShotgunCollider.enabled = true;
		mAnimation.Stop();
		if (UnityEngine.Random.Range(0f, 1f) < ChanceOfEnragedWhenRepositioned)
		{
			AudioController.Play("Hiss");
			PlayAnimation(WalkInRageAnim);
			mGotEnraged = true;
		}
		else
		{
			mBlinkJobId = StartJob(EnemyBlink());
			PlayAnimation(WalkAnim);
		}
		StartJob(ResumeEnemyPursuitCo());
	}

	/// <summary>
	/// Disabling the agent for one frame drops its old path. The new target is the player's own
	/// position, and Walk plus Resume follow one frame after that.
	/// </summary>
	private IEnumerator ResumeEnemyPursuitCo()
	{
		mNavMeshAgent.ResetPath();
		mNavMeshAgent.enabled = false;
		yield return null;
		mNavMeshAgent.enabled = true;
		Vector3 destination = mPlayerTransform.position;
		if (this is Thrower)
		{
			destination = CheckpointManager.Instance.GetInCheckpointDestination(destination);
		}
		mNavMeshAgent.SetDestination(destination);
		yield return null;
		mCurrentState = EnemyState.Walk;
		mNavMeshAgent.Resume();
	}

	/// <summary>
	/// Bullet impact. The first hit on a calm enemy starts GetEnraged. Damage, critical doubling,
	/// death or a short slide and fire blend follow only while the enemy is hittable.
	/// </summary>
	public virtual void ParticleCollision(WeaponDamageInfo info)
	{
		if (!AbleToRespond())
		{
			return;
		}
		if (!mGotEnraged && !mIsDoingRageBite)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mGotEnraged = true;
			mIsGettingEnraged = true;
			StopJob(mBlinkJobId);
			FacePlayer();
			StopAllJobs();
			StartJob(GetEnraged());
		}
		Vector3 position = info.Position;
		if (!Hittable)
		{
			return;
		}
		// Moves the effect toward the shooter's side of the collider, then raises it 0.6 and pulls
		// it 0.1 toward the camera on z.
		position.x += mColliderXSize * mPlayerTransform.localScale.x * -1f;
		position.y += 0.6f;
		position.z -= 0.1f;
		if (info.CriticalHit)
		{
			GameParticleController.Instance.CriticalHit(position);
			info.Damage *= 2;
		}
		AudioController.Play("Bullet Hit");
		Damage(info.Damage);
		if (mCurrentEnergy <= 0)
		{
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			StopAllJobs();
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			StopJob(mBlinkJobId);
			FacePlayer();
			StopAllJobs();
			// Bullet deaths always request a camera shake of 0.2 s and 0.05 units.
			StartJob(this.DeathAnimation(info.Weapon, true, 0.2f, 0.05f));
		}
		else
		{
			// Bullet wounds spawn half the normal initial blood and no follow-up splats.
			StartJob(BloodDrops(info.HitType, noExtraBlood: true, inCartoonPlane: true, halfTheInitialBlood: true));
			if (!mIsDoingRageBite)
			{
				// On the hit that starts the rage, mIsGettingEnraged is already true, so that hit
				// never slides the enemy.
				if (!mIsGettingEnraged && mCurrentState != EnemyState.Attacking)
				{
					StopJob(mSlideNaveMeshJobId);
					if (mNavMeshAgent.hasPath)
					{
						mNavMeshAgent.Resume();
						// The slide goes away from the player's facing. Its force is SlideForce /
						// Mass, and it only runs while the agent has a path.
						mSlideNaveMeshJobId = StartJob(SlideNavMesh(info.SlideForce / Mass * (0f - mPlayerTransform.localScale.x)));
					}
				}
				if (Time.time - mLastTimePlayedFireblend >= 0.05f)
				{
					mLastTimePlayedFireblend = Time.time;
					ActorBA.animation.Play(FireblendAnim);
				}
			}
		}
	}

	/// <summary>
	/// Only damage, sparks and a ricochet sound. The state, animation and agent are left as they
	/// are.
	/// </summary>
	public virtual void WeaponCollision(WeaponDamageInfo info)
	{
		if (Hittable)
		{
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			Damage(info.Damage);
			GameParticleController.Instance.Sparks(info.Position);
			AudioController.Play("Ricochet");
		}
	}

	/// <summary>
	/// Every flame hit halts the agent, damages and refreshes mLastTimeGotBurned. Only the first
	/// one starts Burn, and later hits just keep it running.
	/// </summary>
	public virtual void FlamethrowerCollision(WeaponDamageInfo info)
	{
		if (Hittable)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			Damage(info.Damage);
			if (!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				AudioController.Play("Ignite");
				AudioController.Play("Hiss");
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Burn());
			}
		}
	}

	/// <summary>
	/// Plays the burn loop from a random phase until 1 s passes with no new flame, or, if the enemy
	/// died, until the current loop finishes. A dead enemy becomes a fire skeleton; a survivor
	/// walks on in rage.
	/// </summary>
	protected virtual IEnumerator Burn()
	{
		if (mCurrentEnergy > 0)
		{
			mAnimation[BurnAnim].normalizedTime = UnityEngine.Random.Range(0f, 1f);
			PlayAnimation(BurnAnim);
			bool gotFirstTime = false;
			int firstTime = 0;
			while (true)
			{
				// After death, the burn is allowed to finish its current cycle. For example,
				// normalizedTime 2.4 gives firstTime 2, and the loop exits once it passes 3.0.
				if (mCurrentEnergy <= 0)
				{
					if (!gotFirstTime)
					{
						gotFirstTime = true;
						firstTime = (int)Math.Truncate(mAnimation[BurnAnim].normalizedTime);
					}
					else if ((int)Math.Truncate(mAnimation[BurnAnim].normalizedTime) > firstTime)
					{
						break;
					}
				}
				if (Time.time - mLastTimeGotBurned > 1f)
				{
					break;
				}
				yield return null;
			}
		}
		if (mCurrentEnergy <= 0)
		{
			EnemyManagementSystem.Instance.Died(this);
			StopJob(mAttackJobId);
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			PlayAnimations(PreBurnAnim);
			yield return new WaitForSeconds(0.33333334f);
			// The skeleton is cloned from the pool at the body's position plus SkeletonOffset and
			// mirrored like the body. The waits that follow pace the burnout animation against it.
			GameObject go = ObjectPoolController.Instantiate(SkeletonPrefab, mTransform.position + SkeletonOffset, Quaternion.identity);
			if (go != null)
			{
				go.transform.localScale = mTransform.localScale;
				go.GetComponent<SkeletonDeath>().Die(FireSkeleton, SkeletonScale);
				yield return new WaitForSeconds(0.23333333f);
				PlayAnimations(BurnoutAnim);
				yield return new WaitForSeconds(0.36666667f);
				ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
				yield return new WaitForSeconds(2f);
				ObjectPoolController.Destroy(go);
			}
			mIsGettingBurned = false;
			IssueCollectable();
			StopJob(mSuicideJobId);
			// Died is reported at the start of the death branch, and GoneToHeaven only at the end,
			// after the drop.
			EnemyManagementSystem.Instance.GoneToHeaven(base.gameObject);
			yield break;
		}
		mCurrentState = EnemyState.Walk;
		mIsGettingBurned = false;
		mAnimation.Stop();
		mGotEnraged = true;
		AudioController.Play("Hiss");
		PlayAnimation(WalkInRageAnim);
		mNavMeshAgent.Resume();
	}

	public virtual void ChainsawCollision(WeaponDamageInfo info)
	{
		if (Hittable)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			Damage(info.Damage);
			StartJob(BloodDrops(info.HitType, noExtraBlood: true, inCartoonPlane: true));
			if (!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				AudioController.Play("Hiss");
				mIsGettingBurned = true;
				mAnimation.Stop();
				ActorBA.StopAll();
				StartJob(Chainsaw());
			}
		}
	}

	/// <summary>
	/// Plays SpecialMoveHitAnim and repeats a hit sound every 0.1 s while chainsaw hits keep
	/// arriving within 0.3 s. Death goes through DeathAnimation; a survivor recovers to a normal,
	/// non-rage walk.
	/// </summary>
	protected virtual IEnumerator Chainsaw()
	{
		if (mCurrentEnergy > 0)
		{
			PlayAnimation(SpecialMoveHitAnim, PlayMode.StopAll);
			while (mCurrentEnergy > 0)
			{
				if (Time.time - mLastTimeGotBurned > 0.3f)
				{
					break;
				}
				AudioController.Play("Bullet Hit");
				yield return new WaitForSeconds(0.1f);
			}
		}
		if (mCurrentEnergy <= 0)
		{
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			mIsGettingBurned = false;
			StopAllJobs();
			StartJob(this.DeathAnimation(WeaponName.Chainsaw, true, 0.2f, 0.05f));
		}
		else
		{
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(HitRestoreAnim, PlayMode.StopAll)));
			mCurrentState = EnemyState.Walk;
			mIsGettingBurned = false;
			mAnimation.Stop();
			PlayAnimation(WalkAnim);
			mNavMeshAgent.Resume();
		}
	}

	/// <summary>
	/// Same flow as FlamethrowerCollision, but the coroutine started is Plasma.
	/// </summary>
	public virtual void PlasmaHit(WeaponDamageInfo info)
	{
		if (Hittable)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			Damage(info.Damage);
			if (!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				AudioController.Play("Ignite");
				AudioController.Play("Hiss");
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Plasma());
			}
		}
	}

	/// <summary>
	/// Mirrors Burn with the plasma animations and skeleton type. Here IssueCollectable runs inside
	/// the skeleton branch, so no drop happens if the pool returns no skeleton.
	/// </summary>
	private IEnumerator Plasma()
	{
		if (mCurrentEnergy > 0)
		{
			mAnimation[PlasmaAnim].normalizedTime = UnityEngine.Random.Range(0f, 1f);
			PlayAnimation(PlasmaAnim);
			bool gotFirstTime = false;
			int firstTime = 0;
			while (true)
			{
				if (mCurrentEnergy <= 0)
				{
					if (!gotFirstTime)
					{
						gotFirstTime = true;
						firstTime = (int)Math.Truncate(mAnimation[PlasmaAnim].normalizedTime);
					}
					else if ((int)Math.Truncate(mAnimation[PlasmaAnim].normalizedTime) > firstTime)
					{
						break;
					}
				}
				if (Time.time - mLastTimeGotBurned > 1f)
				{
					break;
				}
				yield return null;
			}
		}
		if (mCurrentEnergy <= 0)
		{
			EnemyManagementSystem.Instance.Died(this);
			StopJob(mAttackJobId);
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			PlayAnimations(PrePlasmaAnim);
			yield return new WaitForSeconds(0.33333334f);
			GameObject go = ObjectPoolController.Instantiate(SkeletonPrefab, mTransform.position + SkeletonOffset, Quaternion.identity);
			if (go != null)
			{
				go.transform.localScale = mTransform.localScale;
				go.GetComponent<SkeletonDeath>().Die(PlasmaSkeleton, SkeletonScale);
				yield return new WaitForSeconds(0.23333333f);
				PlayAnimations(PlasmaoutAnim);
				yield return new WaitForSeconds(0.36666667f);
				ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
				IssueCollectable();
				yield return new WaitForSeconds(2f);
				ObjectPoolController.Destroy(go);
			}
			mIsGettingBurned = false;
			StopJob(mSuicideJobId);
			EnemyManagementSystem.Instance.GoneToHeaven(base.gameObject);
			yield break;
		}
		mCurrentState = EnemyState.Walk;
		mIsGettingBurned = false;
		mAnimation.Stop();
		mGotEnraged = true;
		AudioController.Play("Hiss");
		PlayAnimation(WalkInRageAnim);
		mNavMeshAgent.Resume();
	}

	/// <summary>
	/// Same flow as ChainsawCollision, with blood drops and the Bird coroutine.
	/// </summary>
	public virtual void BirdHit(WeaponDamageInfo info)
	{
		if (Hittable)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mLastTimeGotBurned = Time.time;
			if (info.CriticalHit)
			{
				GameParticleController.Instance.CriticalHit(info.Position);
				info.Damage *= 2;
			}
			Damage(info.Damage);
			StartJob(BloodDrops(info.HitType, noExtraBlood: true, inCartoonPlane: true));
			if (!mIsGettingBurned)
			{
				StopJob(mBlinkJobId);
				StopAllJobs();
				AudioController.Play("Hiss");
				mIsGettingBurned = true;
				mAnimation.Stop();
				StartJob(Bird());
			}
		}
	}

	/// <summary>
	/// Holds SpecialMoveHitAnim frame by frame, without sounds, while bird hits keep arriving
	/// within 0.3 s, then dies or recovers to a normal walk.
	/// </summary>
	protected virtual IEnumerator Bird()
	{
		if (mCurrentEnergy > 0)
		{
			PlayAnimation(SpecialMoveHitAnim);
			while (mCurrentEnergy > 0)
			{
				if (Time.time - mLastTimeGotBurned > 0.3f)
				{
					break;
				}
				yield return null;
			}
		}
		if (mCurrentEnergy <= 0)
		{
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			mIsGettingBurned = false;
			StopAllJobs();
			StartJob(this.DeathAnimation(WeaponName.Bird, true, 0.2f, 0.05f));
		}
		else
		{
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(HitRestoreAnim, PlayMode.StopAll)));
			mCurrentState = EnemyState.Walk;
			mIsGettingBurned = false;
			mAnimation.Stop();
			PlayAnimation(WalkAnim);
			mNavMeshAgent.Resume();
		}
	}

	/// <summary>
	/// Returns the x gap to the player only when the player's x scale is exactly 1 with the enemy
	/// on its left, or exactly -1 with the enemy on its right. Every other case returns 0.
	/// </summary>
	protected float GetPlayerXDelta()
	{
		float result = 0f;
		if (mTransform.position.x < mPlayerTransform.position.x)
		{
			if (mPlayerTransform.localScale.x == 1.0)
			{
				result = mPlayerTransform.position.x - mTransform.position.x;
			}
			else
			{
				result = 0f;
			}
		}
		else if (mPlayerTransform.localScale.x == -1.0)
		{
			result = mTransform.position.x - mPlayerTransform.position.x;
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	/// <summary>
	/// Melee strike. Ignored while knocked out or airborne. Otherwise it halts the enemy and turns
	/// it to face the player, then spawns effects and applies damage. The enemy either dies or
	/// plays a hit reaction with a slide.
	/// </summary>
	public virtual void MeleeHit(WeaponDamageInfo info)
	{
		if (!AbleToRespond())
		{
			return;
		}
		StopJob(mBlinkJobId);
		// The state, facing and agent stop are applied before the Hittable check, so a
		// non-hittable enemy is still halted.
		mCurrentState = EnemyState.Hit;
		mTransform.localScale = new Vector3(mPlayerTransform.localScale.x * -1f, 1.414214f, 1f);
		StopAllJobs();
		mNavMeshAgent.speed = 0f;
		if (mNavMeshAgent.hasPath)
		{
			mNavMeshAgent.Stop(stopUpdates: true);
		}
		Vector3 position = info.Position;
		if (!Hittable)
		{
			return;
		}
		// Same shift toward the player's side as bullets, plus the per-enemy MeleeHitOffset.
		position.x += mColliderXSize * mPlayerTransform.localScale.x * -1f + MeleeHitOffset.x;
		position.y += MeleeHitOffset.y;
		position.z += MeleeHitOffset.z;
		if (!info.CriticalHit)
		{
			if (info.Weapon != WeaponName.None)
			{
				// A club hit skips the follow-up splats.
				StartJob(BloodDrops(info.HitType, info.Weapon == WeaponName.Club, inCartoonPlane: true));
			}
			if (!mPlayer.LoveMode)
			{
				GameParticleController.Instance.MeleeHit(position, mTorsoTransform);
			}
			else
			{
				GameParticleController.Instance.LoveHit(position);
			}
		}
		else
		{
			if (info.Weapon != WeaponName.None)
			{
				StartJob(BloodDrops(info.HitType, info.Weapon == WeaponName.Club, inCartoonPlane: true));
			}
			if (!mPlayer.LoveMode)
			{
				GameParticleController.Instance.CriticalHit(position);
			}
			else
			{
				GameParticleController.Instance.LoveHit(position);
			}
			info.Damage *= 2;
		}
		HitSound(info.Weapon);
		Damage(info.Damage);
		if (mCurrentEnergy <= 0)
		{
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			// KO and Downward finishing blows get the critical effect and a 0.25 s, 0.1-unit
			// camera shake.
			bool criticalCamShake = info.HitType == MeleeHitType.KO || info.HitType == MeleeHitType.Downward;
			if (criticalCamShake)
			{
				GameParticleController.Instance.CriticalHit(position);
			}
			StopAllJobs();
			StartJob(this.DeathAnimation(info.Weapon, criticalCamShake, 0.25f, 0.1f));
		}
		else
		{
			float playerXDelta = GetPlayerXDelta();
			float extraSlide = 0f;
			// Close hits are pushed farther. A gap of 0.25 adds 3.6 * 0.4 = 1.44 units of slide
			// force against the player's facing, and a gap of 0 adds up to 2.34.
			if (playerXDelta <= 0.65f)
			{
				extraSlide = 3.6f * (0.65f - playerXDelta) * mPlayerTransform.localScale.x * -1f;
			}
			// HitAnimation divides by Mass again. For example, SlideForce 4 with Mass 2 and no
			// extra ends up as a slide speed of 1.
			StartJob(HitAnimation(info.HitType, info.SlideForce / Mass + extraSlide));
		}
	}

	/// <summary>
	/// Three times in four the blood spawns on the torso, otherwise on the head, at a random local
	/// offset. Unless noExtraBlood is set, a hit type that has follow-ups adds two more splats 0.05
	/// to 0.1 s apart.
	/// </summary>
	protected IEnumerator BloodDrops(MeleeHitType hitType, bool noExtraBlood = true, bool inCartoonPlane = true, bool halfTheInitialBlood = false)
	{
		int randVal = UnityEngine.Random.Range(0, 4);
		float randX = 0f;
		float randY = 0f;
		Transform parent = null;
		if (randVal < 3)
		{
			randX = UnityEngine.Random.Range(TorsoRandomMinX, TorsoRandomMaxX);
			randY = UnityEngine.Random.Range(TorsoRandomMinY, TorsoRandomMaxY);
			parent = mTorsoTransform;
		}
		else
		{
			randX = UnityEngine.Random.Range(HeadRandomMinX, HeadRandomMaxX);
			randY = UnityEngine.Random.Range(HeadRandomMinY, HeadRandomMaxY);
			parent = mHeadTransform;
		}
		// The initial splat uses 6 to 12 particles, or 3 to 6 when halfTheInitialBlood is set. Its
		// direction is based on the negated x scale of the player.
		if (!halfTheInitialBlood)
		{
			GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 6, 12, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
		}
		else
		{
			GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 3, 6, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
		}
		if (!noExtraBlood)
		{
			switch (hitType)
			{
			case MeleeHitType.Downward:
			{
				yield return new WaitForSeconds(0.1f);
				float dirX = UnityEngine.Random.Range(-0.05f, 0.05f);
				float dirY = -0.05f;
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 4, 10, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				yield return new WaitForSeconds(0.1f);
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 2, 6, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				break;
			}
			case MeleeHitType.Leftward:
			case MeleeHitType.Rightward:
			{
				yield return new WaitForSeconds(0.1f);
				float dirX = UnityEngine.Random.Range(-0.05f, 0.05f);
				float dirY = UnityEngine.Random.Range(-0.05f, 0.05f);
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 4, 10, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				yield return new WaitForSeconds(0.1f);
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 2, 6, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				break;
			}
			case MeleeHitType.KO:
			{
				yield return new WaitForSeconds(0.05f);
				float dirX = UnityEngine.Random.Range(-0.05f, 0.05f);
				float dirY = UnityEngine.Random.Range(-0.05f, 0.05f);
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 4, 10, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				yield return new WaitForSeconds(0.05f);
				// For a KO, the second splat first undoes the previous drift and then applies a
				// freshly rolled one.
				randX -= dirX;
				randY -= dirY;
				dirX = UnityEngine.Random.Range(-0.05f, 0.05f);
				dirY = UnityEngine.Random.Range(-0.05f, 0.05f);
				randX += dirX;
				randY += dirY;
				GameParticleController.Instance.Splat(-1f * -mPlayerTransform.localScale.x, 3f * -mPlayerTransform.localScale.x, 2f, 4f, 2, 6, new Vector3(randX, randY, 0f) + BloodOffset, parent, inCartoonPlane);
				break;
			}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Leftward, Rightward and Downward pick their own animation, and any other non-KO type falls
	/// back to Leftward. Non-KO hits slide during the animation and then play HitRestoreAnim. KO
	/// hits run KOAnimation. Both paths finish in Idle.
	/// </summary>
	protected virtual IEnumerator HitAnimation(MeleeHitType hitType, float slideForce)
	{
		string[] animName;
		switch (hitType)
		{
		case MeleeHitType.Leftward:
			animName = LeftwardAnim;
			break;
		case MeleeHitType.Rightward:
			animName = RightwardAnim;
			break;
		case MeleeHitType.Downward:
			animName = DownwardAnim;
			break;
		default:
			animName = LeftwardAnim;
			break;
		}
		if (hitType != MeleeHitType.KO)
		{
			PlayAnimations(animName, PlayMode.StopAll);
			StartJob(Slide(slideForce / Mass));
			yield return StartCoroutine(StartJobAsCoroutine(WaitForAnims(animName)));
			PlayAnimations(HitRestoreAnim, PlayMode.StopAll);
			yield return StartCoroutine(StartJobAsCoroutine(WaitForAnims(HitRestoreAnim)));
		}
		else
		{
			yield return StartCoroutine(StartJobAsCoroutine(KOAnimation()));
		}
		mLastPos = mTransform.position;
		StartJob(Idle());
	}

	/// <summary>
	/// Pushes the agent along x and decelerates at 8 units per second squared until the speed falls
	/// to 0.01. For example, x = 2 lasts about 0.25 s and covers about 0.25 units. It does nothing
	/// when x is 0.
	/// </summary>
	protected IEnumerator SlideNavMesh(float x)
	{
		// While this is set, LateUpdate does not flip the facing, so a slide cannot turn the enemy
		// around.
		mIsSliding = true;
		float friction = 8f;
		float endSpeed = 0.01f;
		if (x < 0f)
		{
			friction = 0f - friction;
			endSpeed = 0f - endSpeed;
		}
		Vector3 speed = new Vector3(x, 0f, 0f);
		float sum = 0f;
		if (x > 0f)
		{
			while (speed.x > endSpeed)
			{
				sum += speed.x * Time.deltaTime;
				mNavMeshAgent.Move(speed * Time.deltaTime);
				speed.x -= friction * Time.deltaTime;
				yield return null;
			}
		}
		else if (x < 0f)
		{
			while (speed.x < endSpeed)
			{
				sum += speed.x * Time.deltaTime;
				mNavMeshAgent.Move(speed * Time.deltaTime);
				speed.x -= friction * Time.deltaTime;
				yield return null;
			}
		}
		mIsSliding = false;
	}

	/// <summary>
	/// Same deceleration as SlideNavMesh, but it moves the rigidbody instead of the agent and does
	/// not set mIsSliding.
	/// </summary>
	private IEnumerator Slide(float x)
	{
		float friction = 8f;
		float endSpeed = 0.01f;
		if (x < 0f)
		{
			friction = 0f - friction;
			endSpeed = 0f - endSpeed;
		}
		Vector3 speed = new Vector3(x, 0f, 0f);
		float sum = 0f;
		if (x > 0f)
		{
			while (speed.x > endSpeed)
			{
				sum += speed.x * Time.deltaTime;
				mRigidBody.MovePosition(mRigidBody.position + speed * Time.deltaTime);
				speed.x -= friction * Time.deltaTime;
				yield return null;
			}
		}
		else if (x < 0f)
		{
			while (speed.x < endSpeed)
			{
				sum += speed.x * Time.deltaTime;
				mRigidBody.MovePosition(mRigidBody.position + speed * Time.deltaTime);
				speed.x -= friction * Time.deltaTime;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Picks one of two knockdown variants at even odds. Each disables all three colliders, lies
	/// down for KOTime, shifts by the matching get-up offset, gets up and re-enables the colliders.
	/// </summary>
	private IEnumerator KOAnimation()
	{
		int rand = UnityEngine.Random.Range(0, 2);
		WeaponCollider.enabled = false;
		EnemyCollider.enabled = false;
		ShotgunCollider.enabled = false;
		switch (rand)
		{
		case 0:
		{
			Hittable = false;
			mIsKO = true;
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(KO2Anim, PlayMode.StopAll)));
			yield return new WaitForSeconds(KOTime);
			if (Getup2Offset > 0f)
			{
				// The offset is multiplied by the x scale, so its direction follows the facing.
				mTransform.position = mTransform.position + new Vector3(Getup2Offset, 0f, 0f) * mTransform.localScale.x;
			}
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(Getup2Anim, PlayMode.StopAll)));
			mIsKO = false;
			Hittable = true;
			// Re-enabled explicitly because the Hittable setter leaves EnemyCollider alone.
			WeaponCollider.enabled = true;
			EnemyCollider.enabled = true;
			ShotgunCollider.enabled = true;
			break;
		}
		case 1:
		{
			Hittable = false;
			mIsKO = true;
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(KOAnim, PlayMode.StopAll)));
			yield return new WaitForSeconds(KOTime);
			if (Getup1Offset > 0f)
			{
				mTransform.position = mTransform.position + new Vector3(Getup1Offset, 0f, 0f) * mTransform.localScale.x;
			}
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(GetupAnim, PlayMode.StopAll)));
			mIsKO = false;
			Hittable = true;
			WeaponCollider.enabled = true;
			EnemyCollider.enabled = true;
			ShotgunCollider.enabled = true;
			break;
		}
		}
	}

	/// <summary>
	/// Reports the death at once and then picks a death animation. Unarmed and club kills use
	/// KODeaths. Other weapons roll an index over a combined range, where values below
	/// KODeaths.Length pick KODeaths only when KOMove is false, and anything else is shifted into
	/// the chopped, higher-impact or lower-impact array. The enemy then flickers out, drops a
	/// collectable and is returned.
	/// </summary>
	protected virtual IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
	{
		EnemyManagementSystem.Instance.Died(this);
		StopJob(mAttackJobId);
		int rand = 0;
		float distToPlayer = Vector3.Distance(mTransform.position, mPlayerTransform.position);
		bool higherImpact = false;
		ActorBA.StopAll();
		mAnimation.Stop();
		WeaponCollider.enabled = false;
		EnemyCollider.enabled = false;
		ShotgunCollider.enabled = false;
		if (weapon == WeaponName.None || weapon == WeaponName.Club)
		{
			HitSound(weapon);
			AudioController.Play("Hiss");
			if (KOMove)
			{
				God.Instance.ShakeCamera(camShakeTime, camShakeDist);
			}
			Hittable = false;
			mIsKO = true;
			rand = UnityEngine.Random.Range(0, KODeaths.Length);
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(KODeaths[rand].AnimationNames, PlayMode.StopAll)));
		}
		else
		{
			if (weapon == WeaponName.Bazooka || weapon == WeaponName.Bird)
			{
				// Bazooka and bird deaths always set KOMove, so they never use KODeaths. Their
				// index stays 0 and is rerolled below once it is shifted negative.
				int impactRoll = UnityEngine.Random.Range(0, 2);
				if (impactRoll < 1)
				{
					KOMove = true;
					higherImpact = true;
				}
				else if (impactRoll < 2)
				{
					KOMove = true;
					higherImpact = false;
				}
			}
			else if (weapon == WeaponName.Chainsaw)
			{
				// Chainsaw kills split three ways: a higher blow-off, a lower blow-off, or a
				// switch to the blade rules with a chopped death.
				int impactRoll = UnityEngine.Random.Range(0, 3);
				if (impactRoll < 1)
				{
					KOMove = true;
					higherImpact = true;
				}
				else if (impactRoll < 2)
				{
					KOMove = true;
					higherImpact = false;
				}
				else
				{
					weapon = WeaponName.Katana;
					KOMove = true;
					rand = UnityEngine.Random.Range(0, KODeaths.Length + ChoppedDeaths.Length);
				}
			}
			else if (weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword || weapon == WeaponName.Axe)
			{
				// With a blade, one roll in three draws from the combined KO and chopped range,
				// and two in three from the chopped indices only.
				if (UnityEngine.Random.Range(0, 3) < 1)
				{
					rand = UnityEngine.Random.Range(0, KODeaths.Length + ChoppedDeaths.Length);
				}
				else
				{
					rand = UnityEngine.Random.Range(KODeaths.Length, KODeaths.Length + ChoppedDeaths.Length);
				}
			}
			else if (distToPlayer < 1.6f)
			{
				if (UnityEngine.Random.Range(0, 3) < 2)
				{
					rand = UnityEngine.Random.Range(0, KODeaths.Length + HigherImpactBlownDeaths.Length);
					higherImpact = true;
				}
				else
				{
					rand = UnityEngine.Random.Range(0, KODeaths.Length + LowerImpactBlownDeaths.Length);
					higherImpact = false;
				}
			}
			else if (UnityEngine.Random.Range(0, 3) < 2)
			{
				KOMove = false;
				rand = UnityEngine.Random.Range(0, KODeaths.Length + LowerImpactBlownDeaths.Length);
				higherImpact = false;
			}
			else
			{
				rand = UnityEngine.Random.Range(0, KODeaths.Length + HigherImpactBlownDeaths.Length);
				higherImpact = true;
			}
			DeathAnimation[] deaths;
			// For example, with 2 KO deaths and 3 chopped deaths, a katana index of 1 with KOMove
			// false plays KODeaths[1]. With KOMove true it becomes -1 and is rerolled from 0 to 2.
			if (rand < KODeaths.Length && !KOMove)
			{
				deaths = KODeaths;
			}
			else
			{
				if (weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword || weapon == WeaponName.Axe)
				{
					deaths = ChoppedDeaths;
					rand -= KODeaths.Length;
				}
				else if (higherImpact)
				{
					deaths = HigherImpactBlownDeaths;
					rand -= KODeaths.Length;
				}
				else
				{
					deaths = LowerImpactBlownDeaths;
					rand -= KODeaths.Length;
				}
				if (rand < 0)
				{
					if (weapon == WeaponName.Katana || weapon == WeaponName.Lightsaber || weapon == WeaponName.Sword || weapon == WeaponName.Axe)
					{
						rand = UnityEngine.Random.Range(0, ChoppedDeaths.Length);
					}
					else if (higherImpact)
					{
						rand = UnityEngine.Random.Range(0, HigherImpactBlownDeaths.Length);
					}
					else
					{
						rand = UnityEngine.Random.Range(0, LowerImpactBlownDeaths.Length);
					}
				}
				if (KOMove)
				{
					God.Instance.ShakeCamera(camShakeTime, camShakeDist);
				}
			}
			Hittable = false;
			mIsKO = true;
			// Clamps the index into the chosen array, covering a roll that went past its end.
			if (rand < 0)
			{
				rand = 0;
			}
			else if (rand > deaths.Length - 1)
			{
				rand = deaths.Length - 1;
			}
			// Each chosen death's flags decide whether the sound, the splats and the squirt and
			// particle effects play.
			if (deaths[rand].DeathSound)
			{
				DeathSound(weapon);
			}
			if (deaths[rand].DoBloodSplats)
			{
				DeathBloodSplats();
			}
			if (deaths[rand].DoBloodEffects)
			{
				PlayBloodEffects(deaths[rand].BloodEffects);
				PlayParticleEffects(deaths[rand].ParticleEffects);
			}
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(deaths[rand].AnimationNames, PlayMode.StopAll)));
		}
		ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
		// Blinks the body out. The interval starts at 0.12 s and shrinks by 0.3 * deltaTime per
		// toggle, so at 60 fps it takes about 24 toggles over roughly 1.5 s.
		float interval = 0.12f;
		while (interval > 0f)
		{
			mRenderer.enabled = !mRenderer.enabled;
			yield return new WaitForSeconds(interval);
			interval -= 0.3f * Time.deltaTime;
		}
		mRenderer.enabled = false;
		if (mNavMeshAgent.hasPath)
		{
			mNavMeshAgent.Stop(stopUpdates: true);
		}
		IssueCollectable();
		StopJob(mSuicideJobId);
		// The suicide check is stopped before the enemy is returned, so it cannot reposition a
		// dead enemy.
		EnemyManagementSystem.Instance.GoneToHeaven(base.gameObject);
	}

	/// <summary>
	/// Four splats at random torso offsets, sprayed away from the player's facing with different
	/// spreads and particle counts.
	/// </summary>
	protected void DeathBloodSplats()
	{
		float randX = UnityEngine.Random.RandomRange(TorsoRandomMinX, TorsoRandomMaxX);
		float randY = UnityEngine.Random.RandomRange(TorsoRandomMinY, TorsoRandomMaxY);
		GameParticleController.Instance.Splat(1f * -mPlayerTransform.localScale.x, 4f * -mPlayerTransform.localScale.x, 2f, 1f, 0, 6, new Vector3(randX, randY, 0f), mTorsoTransform, true);
		randX = UnityEngine.Random.RandomRange(TorsoRandomMinX, TorsoRandomMaxX);
		randY = UnityEngine.Random.RandomRange(TorsoRandomMinY, TorsoRandomMaxY);
		GameParticleController.Instance.Splat(1f * -mPlayerTransform.localScale.x, 4f * -mPlayerTransform.localScale.x, 1f, 5f, 2, 6, new Vector3(randX, randY, 0f), mTorsoTransform, true);
		randX = UnityEngine.Random.RandomRange(TorsoRandomMinX, TorsoRandomMaxX);
		randY = UnityEngine.Random.RandomRange(TorsoRandomMinY, TorsoRandomMaxY);
		GameParticleController.Instance.Splat(1f * -mPlayerTransform.localScale.x, 4f * -mPlayerTransform.localScale.x, 1f, 5f, 0, 6, new Vector3(randX, randY, 0f), mTorsoTransform, true);
		randX = UnityEngine.Random.RandomRange(TorsoRandomMinX, TorsoRandomMaxX);
		randY = UnityEngine.Random.RandomRange(TorsoRandomMinY, TorsoRandomMaxY);
		GameParticleController.Instance.Splat(1f * -mPlayerTransform.localScale.x, 4f * -mPlayerTransform.localScale.x, 1f, 5f, 2, 6, new Vector3(randX, randY, 0f), mTorsoTransform, true);
	}

	protected void PlayBloodEffects(DeathBloodEffect[] effects)
	{
		for (int i = 0; i < effects.Length; i++)
		{
			StartJob(PlayBloodEffect(effects[i]));
		}
	}

	/// <summary>
	/// Finds the effect's bone by path on first use and stores it in the effect. It then waits
	/// Delay and fires NumSquirts squirts, DelayBetweenSquirts apart, with x forces mirrored by the
	/// enemy's facing.
	/// </summary>
	private IEnumerator PlayBloodEffect(DeathBloodEffect effect)
	{
		if (effect.Bone == null)
		{
			effect.Bone = mTransform.Find(ActorBA.name + "/" + effect.BoneString);
		}
		yield return new WaitForSeconds(effect.Delay);
		for (int j = 0; j < effect.NumSquirts; j++)
		{
			GameParticleController.Instance.Squirt(effect.Splat, effect.MinXForce * mTransform.localScale.x, effect.MaxXForce * mTransform.localScale.x, effect.MinYForce, effect.MaxYForce, effect.MinParticles, effect.MaxParticles, effect.SquirtEmissionRate, effect.SquirtEmissionTime, new Vector3(effect.Offset.x, effect.Offset.y, effect.Offset.z), effect.Bone);
			AudioController.Play("Squirt");
			yield return new WaitForSeconds(effect.DelayBetweenSquirts);
		}
	}

	/// <summary>
	/// Stores the tagged prefab of each effect in its CPS field. Called from Awake for every death
	/// array.
	/// </summary>
	protected void InitializeParticleEffects(DeathParticleEffect[] effects)
	{
		for (int i = 0; i < effects.Length; i++)
		{
			effects[i].CPS = GameObject.FindGameObjectWithTag(effects[i].CPSTag);
		}
	}

	protected void PlayParticleEffects(DeathParticleEffect[] effects)
	{
		for (int i = 0; i < effects.Length; i++)
		{
			// AppearancePercentage is a 0 to 1 probability rolled separately for each effect.
			if (UnityEngine.Random.Range(0f, 1f) < effects[i].AppearancePercentage)
			{
				StartJob(PlayParticleEffect(effects[i]));
			}
		}
	}

	/// <summary>
	/// Clones the effect prefab at the bone after Delay, emits hand-built particles with random
	/// velocities mirrored by facing, and returns the clone to the pool after 4.5 s.
	/// </summary>
	private IEnumerator PlayParticleEffect(DeathParticleEffect effect)
	{
		if (effect.Bone == null)
		{
			effect.Bone = mTransform.Find(ActorBA.name + "/" + effect.BoneString);
		}
		yield return new WaitForSeconds(effect.Delay);
		GameObject go = ObjectPoolController.Instantiate(effect.CPS, effect.Bone.position, Quaternion.Euler(new Vector3(270f, 180f, 180f)));
		if (go != null)
		{
			go.transform.localPosition += effect.Offset;
			ParticleSystem ps = go.GetComponent<ParticleSystem>();
			// The bound is rerolled on every check, so the emitted count always lies between
			// MinParticles and MaxParticles inclusive.
			for (int j = 0; j < UnityEngine.Random.Range(effect.MinParticles, effect.MaxParticles + 1); j++)
			{
				ParticleSystem.Particle p = default(ParticleSystem.Particle);
				p.angularVelocity = 0f;
				p.color = ps.startColor;
				p.lifetime = ps.startLifetime;
				p.position = effect.Bone.position;
				p.randomSeed = (uint)UnityEngine.Random.Range(0, int.MaxValue);
				p.rotation = 0f;
				p.size = ps.startSize;
				p.startLifetime = ps.startLifetime;
				p.velocity = new Vector3(UnityEngine.Random.Range(effect.MinXForce * mTransform.localScale.x, effect.MaxXForce * mTransform.localScale.x), UnityEngine.Random.Range(effect.MinYForce, effect.MaxYForce), UnityEngine.Random.Range(-0.3f, 0.65f));
				ps.Emit(p);
			}
			yield return new WaitForSeconds(4.5f);
			ObjectPoolController.Destroy(go);
		}
	}

	public virtual void LightsaberHit(WeaponDamageInfo info)
	{
		MeleeHit(info);
	}

	/// <summary>
	/// Always halts the enemy, even when it is not hittable. Damage falls off linearly to zero at a
	/// distance of 2: for example, 20 damage at distance 1 becomes 10. The reaction runs only if
	/// the enemy is hittable.
	/// </summary>
	public virtual void MissileCollision(WeaponDamageInfo info)
	{
		StopJob(mBlinkJobId);
		mCurrentState = EnemyState.Hit;
		mAnimation.Stop();
		StopAllJobs();
		mNavMeshAgent.speed = 0f;
		if (mNavMeshAgent.hasPath)
		{
			mNavMeshAgent.Stop(stopUpdates: true);
		}
		float distance = Vector3.Magnitude(mTransform.position - info.Position);
		float falloff = Mathf.Clamp(distance / 2f, 0f, 1f);
		float damage = info.Damage - info.Damage * falloff;
		Damage((int)damage, destructionSmoke: false);
		if (Hittable)
		{
			StartJob(Missile());
		}
	}

	/// <summary>
	/// A dead enemy gets a bazooka death with zero camera shake. A survivor plays a hit reaction of
	/// a random type cast from 0 to 3, with no slide.
	/// </summary>
	protected virtual IEnumerator Missile()
	{
		if (mCurrentEnergy <= 0)
		{
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			WeaponCollider.enabled = false;
			EnemyCollider.enabled = false;
			ShotgunCollider.enabled = false;
			mCurrentState = EnemyState.KO;
			mIsGettingBurned = false;
			StopAllJobs();
			StartJob(this.DeathAnimation(WeaponName.Bazooka, true, 0f, 0f));
			yield break;
		}
		MeleeHitType hitType = (MeleeHitType)UnityEngine.Random.Range(0, 4);
		StartJob(HitAnimation(hitType, 0f));
	}

	/// <summary>
	/// Launches or re-juggles the enemy. It is ignored once knocked out. It deals half damage with
	/// integer division, so 15 becomes 7. The first hit starts the rise, and later hits restart the
	/// arc with a weaker push and alternating animations.
	/// </summary>
	public virtual void AirHit(WeaponDamageInfo info)
	{
		if (mIsKO)
		{
			return;
		}
		EnemyCollider.enabled = false;
		HitSound(info.Weapon);
		Damage(info.Damage / 2);
		if (info.Weapon != WeaponName.None)
		{
			StartJob(BloodDrops(info.HitType, info.Weapon == WeaponName.Club, inCartoonPlane: false));
		}
		if (!mPlayer.LoveMode)
		{
			GameParticleController.Instance.MeleeHit(mTorsoTransform.position + new Vector3(0f, 0f, -0.1f), mTorsoTransform);
		}
		else
		{
			GameParticleController.Instance.LoveHit(mTorsoTransform.position + new Vector3(0f, 0f, -0.1f));
		}
		if (mCurrentState != EnemyState.AirHit)
		{
			mTransform.localScale = new Vector3(mPlayerTransform.localScale.x * -1f, 1.414214f, 1f);
			StopAllJobs();
			mCurrentState = EnemyState.AirHit;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mNavMeshAgent.speed = 0f;
			PlayAnimations(RiseAnim, PlayMode.StopAll);
			float playerXDelta = GetPlayerXDelta();
			float extraXPower = 0f;
			// Close launches get extra horizontal push: 0.5 * (0.65 - gap), opposite the player's
			// facing.
			if (playerXDelta <= 0.65f)
			{
				extraXPower = 0.5f * (0.65f - playerXDelta) * mPlayerTransform.localScale.x * -1f;
			}
			// The horizontal speed copies the player's x speed, mirrored by the player's facing.
			mAirHitJobId = StartJob(AirHitCo(mPlayer.Speed.x * mPlayerTransform.localScale.x * -1f + extraXPower, 6.5f));
		}
		else
		{
			StopJob(mAirHitJobId);
			if (mAirHitNumber % 2 == 0)
			{
				PlayAnimations(AirHit2Anim, PlayMode.StopAll);
			}
			else
			{
				PlayAnimations(AirHit1Anim, PlayMode.StopAll);
			}
			mAirHitNumber++;
			mAirHitJobId = StartJob(AirHitCo(mPlayer.Speed.x * 0.8f * mPlayerTransform.localScale.x * -1f, 4.5f));
		}
	}

	/// <summary>
	/// Moves the enemy along an arc each frame with gravity of 30 units per second squared, capped
	/// at a height of -0.15, until it drops back to mInitialY. A launch at 6.5 would rise about 0.7
	/// units if the cap did not apply. After landing, it falls, then either dies with a blink-out
	/// or gets up and idles.
	/// </summary>
	private IEnumerator AirHitCo(float xPower, float yPower)
	{
		float maxY = -0.15f;
		while (true)
		{
			Vector3 newPos = mTransform.position + new Vector3(xPower * Time.deltaTime, yPower * Time.deltaTime, 0f);
			if (newPos.y < mInitialY)
			{
				newPos.y = mInitialY;
				mTransform.position = newPos;
				break;
			}
			if (newPos.y > maxY)
			{
				newPos.y = maxY;
			}
			mTransform.position = newPos;
			yPower -= 30f * Time.deltaTime;
			yield return null;
		}
		mIsKO = true;
		mCurrentState = EnemyState.KO;
		mAirHitNumber = 0;
		WeaponCollider.enabled = false;
		ShotgunCollider.enabled = false;
		Hittable = false;
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(Fall01Anim, PlayMode.StopAll)));
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(Fall02Anim, PlayMode.StopAll)));
		if (mCurrentEnergy <= 0)
		{
			EnemyManagementSystem.Instance.Died(this);
			ActorBA.GetComponent<SmoothMoves.BoneAnimation>().enabled = false;
			yield return new WaitForSeconds(1.5f);
			// Same blink-out as DeathAnimation, but starting at 0.15 s and after a 1.5 s pause on
			// the ground.
			float interval = 0.15f;
			while (interval > 0f)
			{
				mRenderer.enabled = !mRenderer.enabled;
				yield return new WaitForSeconds(interval);
				interval -= 0.3f * Time.deltaTime;
			}
			mRenderer.enabled = false;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			IssueCollectable();
			StopJob(mSuicideJobId);
			EnemyManagementSystem.Instance.GoneToHeaven(base.gameObject);
			yield break;
		}
		yield return new WaitForSeconds(2f);
		if (Getup1Offset > 0f)
		{
			mTransform.position = mTransform.position + new Vector3(Getup1Offset, 0f, 0f) * mTransform.localScale.x;
		}
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationsAndWait(GetupAnim, PlayMode.StopAll)));
		mIsKO = false;
		Hittable = true;
		mLastPos = mTransform.position;
		StartJob(Idle());
	}

	/// <summary>
	/// Damage is skipped only when energy is exactly zero. Energy can go negative, and the
	/// callbacks fire after each subtraction.
	/// </summary>
	protected void Damage(int damage, bool destructionSmoke = true)
	{
		if (mCurrentEnergy != 0)
		{
			mCurrentEnergy -= damage;
			if (CurrentEnergyCallbacks != null)
			{
				CurrentEnergyCallbacks();
			}
		}
	}

	/// <summary>
	/// Plays the same sound for every weapon.
	/// </summary>
	protected void DeathSound(WeaponName weapon)
	{
		AudioController.Play("Exploding");
	}

	/// <summary>
	/// Weapons without a case, including None, Chainsaw and Flamethrower, make no hit sound.
	/// </summary>
	protected void HitSound(WeaponName weapon)
	{
		switch (weapon)
		{
		case WeaponName.Axe:
			AudioController.Play("Axe Enemy Hit");
			break;
		case WeaponName.Bat:
			AudioController.Play("Bat Enemy Hit");
			break;
		case WeaponName.Chainsaw:
			break;
		case WeaponName.Club:
			AudioController.Play("Club Enemy Hit");
			break;
		case WeaponName.Flamethrower:
			break;
		case WeaponName.Katana:
			AudioController.Play("Katana Enemy Hit");
			break;
		case WeaponName.Lightsaber:
			AudioController.Play("Lightsaber Clash");
			break;
		case WeaponName.Sword:
			AudioController.Play("Sword Enemy Hit");
			break;
		}
	}

	/// <summary>
	/// For example, with the defaults: 30% of deaths drop something, and a second roll of 0.75
	/// falls between 0.6 and 0.9, which gives ammo.
	/// </summary>
	protected virtual void IssueCollectable()
	{
		if (UnityEngine.Random.Range(0f, 1f) >= ChanceOfCollectable)
		{
			return;
		}
		float rand = UnityEngine.Random.Range(0f, 1f);
		if (rand < ChanceOfValuableCollectable)
		{
			EnemyManagementSystem.Instance.InstantiateValuableCollectable(mTorsoTransform.position);
		}
		else if (rand < ChanceOfValuableCollectable + ChanceOfAmmoCollectable)
		{
			EnemyManagementSystem.Instance.InstantiateAmmoCollectable(mTorsoTransform.position);
		}
		else
		{
			EnemyManagementSystem.Instance.InstantiateFoodCollectable(mTorsoTransform.position);
		}
	}

	/// <summary>
	/// Same halt-and-GetEnraged sequence as the first bullet hit. It does nothing while already
	/// enraged or mid rage bite.
	/// </summary>
	protected virtual void BecomeEnraged()
	{
		if (!mGotEnraged && !mIsDoingRageBite)
		{
			mCurrentState = EnemyState.Hit;
			mNavMeshAgent.speed = 0f;
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop(stopUpdates: true);
			}
			mGotEnraged = true;
			mIsGettingEnraged = true;
			StopJob(mBlinkJobId);
			FacePlayer();
			StopAllJobs();
			StartJob(GetEnraged());
		}
	}

	/// <summary>
	/// Runs the per-state frame logic and then zeroes the motion bone, so the agent alone moves the
	/// enemy. It is skipped entirely while the actor is unloading.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (Unloading)
		{
			return;
		}
		switch (mCurrentState)
		{
		case EnemyState.ControlledWalk:
		{
			Vector3 motionDelta = mMotion.localPosition - mLastMotionPos;
			// Only a non-positive x change of the motion bone counts. A positive change sets the
			// speed to zero for that frame.
			if (motionDelta.x <= 0f)
			{
				mLastMotionPos = mMotion.localPosition;
			}
			else
			{
				mLastMotionPos = mMotion.localPosition;
				motionDelta = Vector3.zero;
			}
			if (Time.deltaTime != 0f)
			{
				// Agent speed equals the bone's travel per second. For example, 0.05 units in a
				// 0.02 s frame gives 2.5.
				mNavMeshAgent.speed = Mathf.Abs(motionDelta.x) * (1f / Time.deltaTime);
			}
			if (!mIsSliding)
			{
				// Turning to face left is judged from actual movement. Turning to face right is
				// judged from the agent's next position, both with a 0.01-unit dead zone.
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
		}
		case EnemyState.Walk:
		{
			Vector3 motionDelta = mMotion.localPosition - mLastMotionPos;
			if (motionDelta.x <= 0f)
			{
				mLastMotionPos = mMotion.localPosition;
			}
			else
			{
				mLastMotionPos = mMotion.localPosition;
				motionDelta = Vector3.zero;
			}
			if (Time.deltaTime != 0f)
			{
				mNavMeshAgent.speed = Mathf.Abs(motionDelta.x) * (1f / Time.deltaTime);
			}
			// The periodic target is the player's position itself, not the offset point used by
			// Initialize and Idle.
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
			// Entering range switches the state to Attacking at once, so no second Attack job
			// starts on later frames.
			if (IsPlayerCloseEnoughToAttack(0f))
			{
				mIsWalking = false;
				mCurrentState = EnemyState.Attacking;
				mAttackJobId = StartJob(Attack(noPreAttackLoop: false, 0f));
			}
			if (GetsEnragedAfterSomeTime && Time.time - mLastTimeBecameEnraged > TimeToGetEnraged && !mIsGettingEnraged)
			{
				BecomeEnraged();
			}
			break;
		}
		case EnemyState.AirHit:
		{
			Vector3 position = mShadowTransform.position;
			position.y = mShadowInitPosY;
			mShadowTransform.position = position;
			// The shadow stays at ground height and shrinks as the body rises. For example, 1 unit
			// above a shadow at height 0 gives 3/4 of the start scale.
			mShadowTransform.localScale = (4f + mShadowInitPosY - mTransform.position.y) / 4f * mInitShadowScale;
			break;
		}
		}
		mMotion.localPosition = Vector3.zero;
	}

	private void OnDestroy()
	{
		StopJob(mBlinkJobId);
	}

	/// <summary>
	/// Stops the agent's path and places the transform directly, without the rigidbody.
	/// </summary>
	public void SetPosition(Vector3 pos)
	{
		if (mNavMeshAgent.hasPath)
		{
			mNavMeshAgent.Stop(stopUpdates: true);
		}
		mTransform.position = pos;
	}

	/// <summary>
	/// Faces the target along x, restarts blinking and the walk animation, and drives the agent to
	/// pos. The callback fires when the enemy arrives.
	/// </summary>
	public void MoveTo(Vector3 pos, Action reachedDestinationCallback = null)
	{
		if (pos.x > mTransform.position.x)
		{
			mTransform.localScale = new Vector3(-1f, mTransform.localScale.y, mTransform.localScale.z);
		}
		else if (pos.x < mTransform.position.x)
		{
			mTransform.localScale = new Vector3(1f, mTransform.localScale.y, mTransform.localScale.z);
		}
		StopAllJobs();
		StopJob(mBlinkJobId);
		mBlinkJobId = StartJob(EnemyBlink());
		PlayAnimation(WalkAnim);
		StartJob(MoveToCo(pos, reachedDestinationCallback));
	}

	/// <summary>
	/// Configures the agent and walks in ControlledWalk, so LateUpdate sets its speed from the
	/// animation. Once within 0.1 units of pos it idles and runs the callback.
	/// </summary>
	protected virtual IEnumerator MoveToCo(Vector3 pos, Action reachedDestinationCallback)
	{
		UnityEngine.NavMeshAgent nma = base.gameObject.GetComponent<UnityEngine.NavMeshAgent>();
		nma.acceleration = 4000f;
		nma.angularSpeed = 0f;
		nma.baseOffset = -0.13f;
		nma.enabled = true;
		nma.SetDestination(pos);
		mCurrentState = EnemyState.ControlledWalk;
		yield return null;
		nma.Resume();
		while (nma.remainingDistance > 0.1f)
		{
			yield return null;
		}
		mCurrentState = EnemyState.Idle;
		PlayAnimation(IdleAnim);
		if (reachedDestinationCallback != null)
		{
			reachedDestinationCallback();
		}
	}

	public void Visible()
	{
	}

	/// <summary>
	/// Acts only for a live, enabled enemy outside level loading. It stops the agent and clears the
	/// knockout and air flags, and with RepositionOrSuicideImmediatelyIfNotVisible set it
	/// repositions or removes the enemy right away.
	/// </summary>
	public void Invisible()
	{
		EnemyManagementSystem instance = EnemyManagementSystem.Instance;
		if (instance != null && !God.Instance.LoadingLevel && mCurrentEnergy > 0 && base.enabled)
		{
			if (mNavMeshAgent.hasPath)
			{
				mNavMeshAgent.Stop();
			}
			mIsKO = mIsBeingAirHit = false;
			if (RepositionOrSuicideImmediatelyIfNotVisible)
			{
				if (RepositionInsteadOfSuicide)
				{
					mCurrentState = EnemyState.KO;
					instance.Reposition(this);
				}
				else
				{
					mCurrentState = EnemyState.KO;
					instance.RemoveEnemy(this);
				}
			}
		}
	}

	/// <summary>
	/// Stores the factor used for energy and bite damage. Walk animations speed up by a tenth of
	/// the excess above 1 (a factor of 2 gives 1.1), and factors below 1 leave them at normal
	/// speed.
	/// </summary>
	public void SetDifficultyFactor(float diff)
	{
		mDifficultyFactor = diff;
		if (diff >= 1f)
		{
			ActorBA[WalkAnim].speed = 1f + (diff - 1f) / 10f;
			if (WalkInRageAnim != string.Empty)
			{
				ActorBA[WalkInRageAnim].speed = 1f + (diff - 1f) / 10f;
			}
		}
		else
		{
			ActorBA[WalkAnim].speed = 1f;
			if (WalkInRageAnim != string.Empty)
			{
				ActorBA[WalkInRageAnim].speed = 1f;
			}
		}
	}

	private void OnDisable()
	{
		StopJob(mAttackJobId);
	}

	/// <summary>
	/// Stops the blink and suicide loops before the base unload.
	/// </summary>
	public override void UnloadEverything()
	{
		StopJob(mBlinkJobId);
		StopJob(mSuicideJobId);
		base.UnloadEverything();
	}

	/// <summary>
	/// Can be negative after an overkill, since Damage does not clamp.
	/// </summary>
	public int CurrentEnergy()
	{
		return mCurrentEnergy;
	}
}
