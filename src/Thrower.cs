/*
 * Drives a ranged enemy that walks toward the player on a nav mesh and then either bites, when
 * close in both x and z, or runs a throw sequence. LateUpdate turns the x motion of mMotion into
 * nav-mesh speed. It also picks a destination beside the player and starts Attack or Throw as jobs
 * once the player is in range. Throw either fires the ThrowLeft/ThrowRight particle objects and
 * sweeps a growing ray for a hit, or spawns a pooled animated object and raycasts from one of its
 * children. Most hit overrides stop both throw particle systems before handing off to Enemy.
 */
using UnityEngine;
using System.Collections;
using SmoothMoves;

public class Thrower : Enemy
{
	/// <summary>
	/// Horizontal reach that chooses a bite over a throw; it is also passed to Attack as its
	/// distance.
	/// </summary>
	public float BiteXDistance = 1.0f;
	/// <summary>
	/// Depth tolerance for a bite; both the x and the z test must pass.
	/// </summary>
	[HideInInspector] public float BiteZDistance = 0.2f;
	/// <summary>
	/// When false, the Walk state never starts a throw and only bites once inside the bite box.
	/// </summary>
	[HideInInspector] public bool ThrowIfCloser = true;
	/// <summary>
	/// Consulted only in the throw-enabled branch; the fallback branch bites without checking it.
	/// </summary>
	[HideInInspector] public bool BiteIfCloser = true;
	
	/// <summary>
	/// Pre-throw repeats in the non-loop path; zero goes straight to the throw.
	/// </summary>
	public int NumPreThrows;
	public float DelayBetweenPreThrows;
	public string PreThrowSound;
	public string PreThrowAnim;
	public string PreThrowLoopAnim;
	/// <summary>
	/// Chooses between the particle throw path (false) and the spawned-object path (true).
	/// </summary>
	public bool PreThrowLoop;
	public float PreThrowLoopDuration;
	public string ThrowAnim;
	public string ThrowSound;
	public string EndOfThrowSound;
	public float EndOfThrowSoundDelay;
	
	/// <summary>
	/// Only GameObject activates the ThrowLeft/ThrowRight objects; the ray sweep runs either way.
	/// </summary>
	public ThrowObjectType ThrowType;
	/// <summary>
	/// Used when facing scale x is +1, which the Walk state sets while moving toward lower x.
	/// </summary>
	public GameObject ThrowLeft;
	/// <summary>
	/// Used when facing scale x is -1; in the loop path it is instead the prefab that
	/// ObjectPoolController instantiates.
	/// </summary>
	public GameObject ThrowRight;
	
	/// <summary>
	/// Used only when ThrowRight is unassigned; the first object with this tag is taken.
	/// </summary>
	public string ThrowRightTag;
	protected Transform mThrowLeftTransform;
	protected Transform mThrowRightTransform;
	protected ParticleSystem mThrowLeftPS;
	protected ParticleSystem mThrowRightPS;
	
	/// <summary>
	/// Suffix appended to ActorBA's name to find the child transform that throws start from.
	/// </summary>
	public string ThrowObjectParent;
	protected Transform mThrowObjectParent;
	public Vector3 ThrowObjectOffset;
	public string ThrowObjectThrowAnim;
	public string ThrowObjectImpactAnim;
	/// <summary>
	/// Name of the child of the spawned object whose position is the origin of the collision ray.
	/// </summary>
	public string ThrowObjectToCheckCollision;
	protected Transform mThrowObjectToCheckCollision;
	
	/// <summary>
	/// Units per second that the sweep ray grows in ThrowCollision.
	/// </summary>
	public float ThrowSpeed;
	public float ThrowRange;
	public float DelayToThrow;
	
	/// <summary>
	/// Single-bit mask for the player's layer, taken once in Awake.
	/// </summary>
	protected int mPlayerLayerMask;
	public ThrowObject ObjectToThrow;
	
	/// <summary>
	/// Set while the player is out of attack range and Walk chases the player directly; while set,
	/// the timed side-of-player destination step is skipped.
	/// </summary>
	protected bool mSetCloserDestination;

	protected override void Awake()
	{
        base.Awake();

        // The lookup path depends on the name of ActorBA's object plus ThrowObjectParent.
        mThrowObjectParent = mTransform.Find(ActorBA.name + ThrowObjectParent);
		if (ThrowLeft != null)
		{
			mThrowLeftTransform = ThrowLeft.transform;
		}
		if (ThrowRight == null)
		{
			ThrowRight = GameObject.FindGameObjectWithTag(ThrowRightTag);
		}
		if (ThrowRight != null)
		{
			mThrowRightTransform = ThrowRight.transform;
			mThrowRightPS = ThrowRight.GetComponent<ParticleSystem>();
		}
		if (ThrowLeft != null)
		{
			mThrowLeftPS = ThrowLeft.GetComponent<ParticleSystem>();
		}
		
		// Shifts 1 by the layer index, e.g. layer 8 gives 256.
		mPlayerLayerMask = 1 << mPlayer.gameObject.layer;
	}
	
	public override void ParticleCollision(WeaponDamageInfo info)
	{
		// Ignores the hit entirely while the enemy can't respond; a non-hittable enemy gets no
		// damage, sound or effect either.
		if (!AbleToRespond())
		{
			return;
		}
		
		Vector3 position = info.Position;
		if (Hittable)
		{
			// Moves the effect point one collider width against the player's facing, e.g. player
			// scale x 1 and mColliderXSize 0.5 give x - 0.5.
			position.x += mColliderXSize * mPlayerTransform.localScale.x * -1.0f;
			position.y += 0.6f;
			position.z -= 0.1f;
			
			if (info.CriticalHit) 
			{
				GameParticleController.Instance.CriticalHit(position, null);
				// Damage is doubled before Damage is called, so the critical bonus counts toward
				// the KO check.
				info.Damage *= 2;
			}
				
			AudioController.Play("Bullet Hit");
			Damage(info.Damage, true);
			// On death it halts the agent, cancels jobs and disables all three colliders so no
			// further hit registers. It then sets KO before the death animation starts.
			if (mCurrentEnergy <= 0)
			{
				mNavMeshAgent.speed = 0.0f;
				if (mNavMeshAgent.hasPath)
				{
					mNavMeshAgent.Stop(true);
				}
				
				StopAllJobs();
				
				WeaponCollider.enabled = false;
				EnemyCollider.enabled = false;
				ShotgunCollider.enabled = false;
				mCurrentState = EnemyState.KO;
				
				StopJob(mBlinkJobId);
				FacePlayer();
				
				StartJob(DeathAnimation(info.Weapon, true, 0.2f, 0.05f));
			}
			else
			{
				StartJob(BloodDrops(info.HitType));

				// A rage bite is not interrupted; the flinch slide only runs when not enraging and
				// the agent has a path.
				if (!mIsDoingRageBite)
				{
					if (!mIsGettingEnraged)
					{
						StopJob(mSlideNaveMeshJobId);
						if (mNavMeshAgent.hasPath)
						{
							mNavMeshAgent.Resume();
							// Slide force takes the sign opposite to the player's facing, e.g.
							// SlideForce 2 with player scale 1 gives -2.
							mSlideNaveMeshJobId = StartJob(SlideNavMesh(info.SlideForce * -mPlayerTransform.localScale.x));
						}
					}
                    ActorBA.animation.Play(FireblendAnim);
				}
			}
		}
	}
	
	protected override void LateUpdate()
	{
		// Only three states are handled; every frame ends by zeroing mMotion.
		switch (mCurrentState)
		{
			case EnemyState.ControlledWalk:
				// Positive x steps are zeroed, so only zero or negative steps become speed.
				Vector3 motionAbsDelta = mMotion.localPosition - mLastMotionPos;
				
				if (motionAbsDelta.x <= 0.0f)
				{
					mLastMotionPos = mMotion.localPosition;
				}
				else
				{
					mLastMotionPos = mMotion.localPosition;
					motionAbsDelta = Vector3.zero;
				}
				
				// Guards the division when deltaTime is zero, keeping the previous speed.
				if (Time.deltaTime != 0.0f)
				{
					// Speed is the x step per second, e.g. a step of -0.05 over 0.02 s gives 2.5.
					mNavMeshAgent.speed = Mathf.Abs(motionAbsDelta.x) * (1.0f / Time.deltaTime);
				}
				
				if (!mIsSliding)
				{
					// A drop in x of more than 0.01 faces scale +1; a rise toward the agent's
					// nextPosition faces -1, and smaller changes keep the current facing.
					if (mLastPos.x - mTransform.position.x > 0.01f)
					{
						mTransform.localScale = new Vector3(1.0f, 1.414214f, 1.0f);
					}
					else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
					{
						mTransform.localScale = new Vector3(-1.0f, 1.414214f, 1.0f);
					}							
				}
				mLastPos = mTransform.position;
			break;
			case EnemyState.Walk:
				
				Vector3 motionDelta = mMotion.localPosition - mLastMotionPos;
				
				if (motionDelta.x <= 0.0f)
				{
					mLastMotionPos = mMotion.localPosition;
				}
				else
				{
					mLastMotionPos = mMotion.localPosition;
					motionDelta = Vector3.zero;
				}
				
				if (Time.deltaTime != 0.0f)
				{
					mNavMeshAgent.speed = Mathf.Abs(motionDelta.x) * (1.0f / Time.deltaTime);
				}

				// The flank destination is refreshed on a timer or when the agent has nearly
				// arrived.
				if (Time.time - mLastTimeSetPosition > TimeBetweenPathUpdates ||
					mNavMeshAgent.remainingDistance <= 0.1f)
				{
					if (!mSetCloserDestination) 
					{
						mLastTimeSetPosition = Time.time;
	
						// With the player to the right, the enemy aims for a spot on the player's
						// left unless a "Clipped" collider lies within AttackingXDistance on that
						// side. In that case it takes the opposite side, and every target is
						// passed through CheckpointManager first.
						if (mTransform.position.x < mPlayerTransform.position.x)
						{
							//left
							bool rayHit = Physics.Raycast(mPlayerTransform.position, Vector3.left, AttackingXDistance, 1 << LayerMask.NameToLayer("Clipped"));
							if (!rayHit)
							{
								Vector3 dest = mPlayerTransform.position - mAttackingDistanceVec;
								// Added for wall squeezing issue .. if wall has narrow width, enemy go in, but can't get out 
								dest = CheckpointManager.Instance.GetInCheckpointDestination(dest);
								mNavMeshAgent.SetDestination(dest);
							}
							else
							{
								Vector3 dest = mPlayerTransform.position + mAttackingDistanceVec;;
								// Added for wall squeezing issue .. if wall has narrow width, enemy go in, but can't get out 
								dest = CheckpointManager.Instance.GetInCheckpointDestination(dest);
								mNavMeshAgent.SetDestination(dest);
							}
						}
						else
						{
							//right
							bool rayHit = Physics.Raycast(mPlayerTransform.position, Vector3.right, AttackingXDistance, 1 << LayerMask.NameToLayer("Clipped"));
							if (!rayHit)
							{
								Vector3 dest = mPlayerTransform.position + mAttackingDistanceVec;;
								// Added for wall squeezing issue .. if wall has narrow width, enemy go in, but can't get out 
								dest = CheckpointManager.Instance.GetInCheckpointDestination(dest);
								mNavMeshAgent.SetDestination(dest);
							}
							else
							{
								Vector3 dest = mPlayerTransform.position - mAttackingDistanceVec;;
								// Added for wall squeezing issue .. if wall has narrow width, enemy go in, but can't get out 
								dest = CheckpointManager.Instance.GetInCheckpointDestination(dest);
								mNavMeshAgent.SetDestination(dest);
							}
						}
					}
				}
			
				
				if (!mIsSliding)
				{
					if (mLastPos.x - mTransform.position.x > 0.01f)
					{
						mTransform.localScale = new Vector3(1.0f, 1.414214f, 1.0f);
					}
					else if (mLastPos.x - mNavMeshAgent.nextPosition.x < -0.01f)
					{
						mTransform.localScale = new Vector3(-1.0f, 1.414214f, 1.0f);
					}							
				}
				mLastPos = mTransform.position;
				
				// The first branch needs the enemy inside a checkpoint. In it, the bite box
				// decides between Attack and Throw.
				if (IsPlayerCloseEnoughToAttack(0.0f) && ThrowIfCloser && CheckpointManager.Instance.IsInsideCheckpoint(mTransform.position))
				{
					mIsWalking = false;
					mCurrentState = EnemyState.Attacking;
					if (Mathf.Abs(mTransform.position.x - mPlayerTransform.position.x) <= BiteXDistance && Mathf.Abs(mTransform.position.z - mPlayerTransform.position.z) <= BiteZDistance && BiteIfCloser)
					{
						mAttackJobId = StartJob(Attack(false, BiteXDistance));
					}
					else
					{
						mAttackJobId = StartJob(Throw());
					}
					
					mSetCloserDestination = false;
				}
				else if (IsPlayerCloseEnoughToAttack(0.0f))
				{
					if (Mathf.Abs(mTransform.position.x - mPlayerTransform.position.x) <= BiteXDistance && Mathf.Abs(mTransform.position.z - mPlayerTransform.position.z) <= BiteZDistance)
					{
						mIsWalking = false;
						mCurrentState = EnemyState.Attacking;
						mAttackJobId = StartJob(Attack(false, BiteXDistance));
						mSetCloserDestination = false;
					}
				}
				else
				{
					// Out of range: it faces the player, starts the walk animation if it isn't
					// playing and paths straight to the player.
					mSetCloserDestination = true;
					if (!ActorBA.IsPlaying(ActorBA.GetAnimationClipIndex(WalkAnim)))
					{
						FacePlayer();

						mIsWalking = true;
						ActorBA.StopAll();
						mAnimation.Stop();
						PlayAnimation(WalkAnim, PlayMode.StopAll);
					}
				
					Vector3 playerPos = mPlayerTransform.position;
					mNavMeshAgent.SetDestination(playerPos);
				}
				break;
			case EnemyState.AirHit:

				Vector3 shadowPos = mShadowTransform.position;
				shadowPos.y = mShadowInitPosY;
				mShadowTransform.position = shadowPos;
				// The shadow stays at its initial y and shrinks with height, e.g. initial y 0 and
				// height 2 give half the initial scale, and height 4 gives zero.
				mShadowTransform.localScale = (4.0f + mShadowInitPosY - mTransform.position.y) / 4.0f * mInitShadowScale;
				break;
			default:
				break;
		}
		
		// Zeroing here makes the next frame's delta measure only that frame's motion.
		mMotion.localPosition = Vector3.zero;
	}
	
	protected virtual IEnumerator Throw()
	{	
		mNavMeshAgent.speed = 0.0f;
		if (mNavMeshAgent.hasPath)
		{
			mNavMeshAgent.Stop(true);
		}

		FacePlayer();
		
		// While the player can't be attacked, it shows idle and polls every 0.2 s, then returns to
		// Attacking.
		if (!mPlayer.CanBeAttacked())
		{
			PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
			mCurrentState = EnemyState.Idle;
		}
		
		while (!mPlayer.CanBeAttacked())
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		mCurrentState = EnemyState.Attacking;
		StopJob(mBlinkJobId);

		if (!PreThrowLoop)
		{
			for (int i = 0; i < NumPreThrows; i++)
			{
				AudioController.Play(PreThrowSound);
				yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait(PreThrowAnim, PlayMode.StopAll)));
				PlayAnimation(IdleAnim, PlayMode.StopSameLayer);
				yield return new WaitForSeconds(DelayBetweenPreThrows);
			}

			// Both throw transforms are reparented here, so ThrowLeft and ThrowRight must both be
			// set in this path.
			Transform parent = mThrowObjectParent;
			mThrowRightTransform.parent = parent;
			mThrowLeftTransform.parent = parent;
			
			if (ThrowType == ThrowObjectType.GameObject)
			{
				// ActivateThrowObject and ThrowCollision wait the same DelayToThrow, so the visual
				// effect and the hit test start together; the sweep lasts at most 1.3 s.
				StartJob(ActivateThrowObject(DelayToThrow));
			}
			
			StartJob(ThrowCollision(DelayToThrow, 1.3f, ThrowSpeed, ThrowRange));
		}
		else
		{
			AudioController.Play(PreThrowSound);
			yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait(PreThrowAnim, PlayMode.StopAll)));
			PlayAnimation(PreThrowLoopAnim, PlayMode.StopSameLayer);
			yield return new WaitForSeconds(PreThrowLoopDuration);
			PlayAnimation(ThrowAnim, PlayMode.StopSameLayer);
			yield return new WaitForSeconds(DelayToThrow);
			
			// The spawned object starts at the throw parent plus ThrowObjectOffset, is destroyed
			// after 5 s and copies the enemy's facing scale.
			GameObject go = ObjectPoolController.Instantiate(ThrowRight, mThrowObjectParent.position + ThrowObjectOffset, Quaternion.identity);
			go.GetComponent<ThrowObjectDestroyer>().Initialize(5.0f);
			go.transform.localScale = mTransform.localScale;
			BoneAnimation ba = go.GetComponent<BoneAnimation>();
			ba.Play(ThrowObjectThrowAnim);
			ba.SetWholeMeshColor(Color.white);
			mThrowObjectToCheckCollision = go.transform.Find(ThrowObjectToCheckCollision);
			
			// The collision check from the spawned child lasts 0.17 s.
			StartJob(ThrowCollisionWithObject(go, mThrowObjectToCheckCollision, 0.17f));
		}
		
		// Both paths end here by playing ThrowAnim with StopAll and waiting for it; in the loop
		// path this restarts the animation started earlier. Idle follows.
		AudioController.Play(ThrowSound);
		yield return StartCoroutine(StartJobAsCoroutine(PlayAnimationAndWait(ThrowAnim, PlayMode.StopAll)));
		
		StartJob(Idle());
	}
	
	private IEnumerator ActivateThrowObject(float delay)
	{
		yield return new WaitForSeconds(delay);
		// Exactly -1 picks the right-side object; any other scale uses the left one.
		if (mTransform.localScale.x == -1.0f)
		{
			mThrowRightTransform.position = mThrowObjectParent.position;
			ThrowRight.SetActive(true);
			mThrowRightPS.Play();
		}
		else
		{
			mThrowLeftTransform.position = mThrowObjectParent.position;
			ThrowLeft.SetActive(true);
			mThrowLeftPS.Play();
		}
		yield return null;
	}
	
	private IEnumerator ThrowCollision(float delay, float time, float speed, float maxRange)
	{
		yield return new WaitForSeconds(delay);
		
		// The ray starts at 0.01 and grows by speed times deltaTime each frame. For example, speed
		// 10 at 0.02 s adds 0.2 per frame and passes a range of 3 in about 15 frames, well inside
		// 1.3 s.
		float range = 0.01f;
		float startTime = Time.time;
		Vector3 dir = new Vector3(mTransform.localScale.x * -1.0f, 0.0f, 0.0f);
		
		while (Time.time - startTime < time)
		{
			bool hit = Physics.Raycast(mTransform.position, dir, range, mPlayerLayerMask);
			range += speed * Time.deltaTime;
			
			// The hit is sampled before the yield, but the player's state is checked after it, one
			// frame later.
			yield return null;

			if (hit && mPlayer.CanBeAttacked() && !mPlayer.Unhittable)
			{
				switch (ObjectToThrow)
				{
					case ThrowObject.Vomit:
						// Damage is BiteEnergy times the difficulty factor, truncated, e.g. 10 ×
						// 0.75 gives 7. Breaking right after means one throw applies at most one
						// KO event.
						mPlayer.VomitKOEvent((int)(BiteEnergy * EnemyManagementSystem.Instance.DifficultyFactor));
						break;
					case ThrowObject.Cake:
						mPlayer.CakeKOEvent((int)(BiteEnergy * EnemyManagementSystem.Instance.DifficultyFactor));
						break;
				}

				break;
			}
			
			if (range > maxRange) 
			{
				break;
			}
		}
	}
	
	private IEnumerator ThrowCollisionWithObject(GameObject throwObject, Transform collisionObject, float time)
	{
		float startTime = Time.time;
		Vector3 dir = new Vector3(-mTransform.localScale.x, 0.0f, 0.0f);
		
		GameObject go = null;
		bool hit = false;
		
		while (Time.time - startTime < time)
		{
			RaycastHit hitInfo;

			// A fixed 1.0-unit ray is cast from the collision child in the facing direction.
			hit = Physics.Raycast(collisionObject.position, dir, out hitInfo, 1.0f, mPlayerLayerMask);
			
			yield return null;
	
			if (hit && mPlayer.CanBeAttacked() && !mPlayer.Unhittable)
			{
				// On a hit, the flying object is replaced by a fresh instance at the hit x,
				// keeping the flying object's y and z. The new instance lasts 2 s and plays the
				// impact animation.
				go = ObjectPoolController.Instantiate(ThrowRight, 
					new Vector3(hitInfo.point.x, throwObject.transform.position.y, throwObject.transform.position.z), 
					Quaternion.identity);
				go.GetComponent<ThrowObjectDestroyer>().Initialize(2.0f);
				ObjectPoolController.Destroy(throwObject);

				BoneAnimation ba = go.GetComponent<BoneAnimation>();
				ba.SetWholeMeshColor(Color.white);
				go.transform.localScale = mTransform.localScale;
				ba.Play(ThrowObjectImpactAnim);

				switch (ObjectToThrow)
				{
					case ThrowObject.Vomit:
						mPlayer.VomitKOEvent((int)(BiteEnergy * EnemyManagementSystem.Instance.DifficultyFactor));
						break;
					case ThrowObject.Cake:
						mPlayer.CakeKOEvent((int)(BiteEnergy * EnemyManagementSystem.Instance.DifficultyFactor));
						break;
				}
				
				break;
			}
		}
		
		if (!hit || mPlayer.Unhittable)
		{
			// The delay is measured from the throw's start, e.g. EndOfThrowSoundDelay 0.5 minus
			// 0.17 plays the sound 0.33 s later.
			AudioController.Play(EndOfThrowSound, 1.0f, EndOfThrowSoundDelay - time);
		}
		
		yield return new WaitForSeconds(0.5f);
	}
	
	public override void MeleeHit(WeaponDamageInfo info)
	{
		// Stopping both particle systems ends an interrupted throw's effect; the other hit
		// overrides below repeat this before their base call.
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		base.MeleeHit(info);
	}
	
	public override void FlamethrowerCollision(WeaponDamageInfo info)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		base.FlamethrowerCollision(info);
	}
	
	public override void ChainsawCollision(WeaponDamageInfo info)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		base.ChainsawCollision(info);
	}
	
	public override void BirdHit(WeaponDamageInfo info)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		base.BirdHit(info);
	}
	
	public override void AirHit(WeaponDamageInfo info)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		base.AirHit(info);
	}
	
	public override void PlasmaHit(WeaponDamageInfo info)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
	
		base.PlasmaHit(info);
	}
	
	protected override IEnumerator DeathAnimation(WeaponName weapon, bool KOMove, float camShakeTime, float camShakeDist)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		// The base death animation runs as a job, and this waits for it to finish.
		yield return StartCoroutine(StartJobAsCoroutine(base.DeathAnimation(weapon, KOMove, camShakeTime, camShakeDist)));
	}
	
	protected override IEnumerator HitAnimation(MeleeHitType hitType, float slideForce)
	{
		if (mThrowLeftPS != null)
		{
			mThrowLeftPS.Stop();
		}
		if (mThrowRightPS != null)
		{
			mThrowRightPS.Stop();
		}
		
		yield return StartCoroutine(StartJobAsCoroutine(base.HitAnimation(hitType, slideForce)));
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		// A reused enemy starts with the side-of-player destination step enabled; LiteInitialize
		// does the same.
		mSetCloserDestination = false;
	}
	
	public override void LiteInitialize()
	{
		base.LiteInitialize();
		
		mSetCloserDestination = false;
	}
}
