/*
 * Handles how the player reacts to hits, smashes and death, with the effects that go with them:
 * blood splats, red blinking, squash-and-stretch, fades and per-frame motion. It also holds the
 * per-weapon fire routines. Hit and smash events take energy from VariableEnergy, copy it into
 * Energy and stop the recovery job. They then start a death, smashed or Boing coroutine through
 * StartJob and keep the job ids in fields, so a later hit can stop the earlier animation first.
 * ChooseWeaponDelegate binds the fire coroutines and cancel methods to delegate fields, which
 * firing code calls through. LateUpdate turns each frame's offset on mMotion into clamped
 * character-controller movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Player : Actor
{
	
	/// <summary>
	/// Energy is synced from VariableEnergy, then every running job is stopped, so no Boing, blink
	/// or recovery job keeps running beside Death.
	/// </summary>
	public void DeathEvent()
	{
		StopJob(mEnergyRecoveryJobId);
		
		Energy = VariableEnergy;
		
		StopAllJobs();
		
		StartJob( Death(), true, true, true);
	}
	
	/// <summary>
	/// Linear scan of the equipped weapons; an empty array returns false.
	/// </summary>
	bool IsLightsaberEquipped()
	{
		for (int i = 0; i < this.EquippedWeapons.Length; i ++) 
		{
			if (this.EquippedWeapons[i] == WeaponName.Lightsaber) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The airborne, KO and dead guard only applies while the lightsaber is equipped; otherwise a
	/// smash lands even mid-jump or while KO.
	/// </summary>
	public void SmashEvent(float energy, Vector3 scale)
	{
		if(Unhittable)
		{
			return;
		}
		
		if(IsLightsaberEquipped())
		{
			if(mIsJumping || mIsJumpingHigher || mIsKO || mIsDead || Unhittable)
			{
				return;
			}
		}
		
		mInGameGUIViewController.HideMultiplier();
		
		// The sign of localScale.x is read elsewhere as facing (ClampMove, shot directions, blood
		// spray), so the passed scale also sets which way the player faces.
		this.mTransform.localScale = scale;
		
		VariableEnergy -= energy;
		
		Energy = VariableEnergy;
		
		AudioController.Play("Grunt");
		
		StartJob(BloodPouring(), true, true, true);
		
		mLastTimeHit = Time.time;
		
		StopJob(mEnergyRecoveryJobId);
		
		StopAllJobs();
		
		// A remaining energy above zero plays the survivable smash; for example, 10 energy minus a
		// 10-energy smash leaves 0 and passes true.
		if(Energy > 0)
		{
			StartJob(Smashed(false), true, true, true);
		}
		else
		{
			StartJob(Smashed(true), true, true, true);
		}
	}
	
	/// <summary>
	/// Takes no energy; it only syncs Energy and forces the fatal smashed path unless the player is
	/// unhittable.
	/// </summary>
	public void SmashDeathEvent()
	{
		if(Unhittable)
		{
			return;
		}
		
		StopJob(mEnergyRecoveryJobId);
		
		Energy = VariableEnergy;
		
		StopAllJobs();
		
		StartJob(Smashed(true), true, true, true);	
	}
	
	/// <summary>
	/// Two squirts from the head 0.05 s apart. The second is jittered by up to 0.1 in x and y. The
	/// two x-range bounds are multiplied by -localScale.x, so they swap when facing flips: scale 1
	/// gives 1.5 to -1.5, and scale -1 gives -1.5 to 1.5.
	/// </summary>
	IEnumerator BloodPouring()
	{
		AudioController.Play("Squirt");
		
		var minusZ = new Vector3(0.0f, 0.1f, -0.1f);
		
		GameParticleController.Instance.Splat(-1.5f * -mTransform.localScale.x, 1.5f * -mTransform.localScale.x, 1.0f, 4.0f, 6, 12, minusZ, mHeadTransform, true);
		
		yield return new WaitForSeconds(0.05f);
		
		AudioController.Play("Squirt");
		
		var randVec = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0.0f);
		
		GameParticleController.Instance.Splat(-1.5f * -mTransform.localScale.x, 1.5f * -mTransform.localScale.x, 1.0f, 4.0f, 6, 12, randVec + minusZ, mHeadTransform, true);
	}
	
	/// <summary>
	/// Also false for one second after the last hit: hit at t=10.0, false at 10.6, true at 11.0. It
	/// does not look at mIsDead or Unhittable.
	/// </summary>
	public bool IsHittable()
	{
		return !mGettingHit && !mIsJumping && !mIsJumpingHigher && !mIsKO && ((Time.time - mLastTimeHit) >= 1.0f);
	}
	
	public bool IsKO()
	{
		return mIsKO;
	}
	
	public void MakePlayerUnhittable()
	{
	    Unhittable = true;
	}
	
	public void MakePlayerHittable()
	{
		Unhittable = false;
	}
	
	/// <summary>
	/// The guard holds for any weapon, unlike SmashEvent, and reaching zero energy routes into
	/// DeathEvent instead of a smashed animation.
	/// </summary>
	public void Hit1Event(float energy)
	{
		if(mIsJumping || mIsJumpingHigher || mIsKO || mIsDead || Unhittable)
		{
			return;
		}
		
		mInGameGUIViewController.HideMultiplier();
		
		VariableEnergy -= energy;
		
		Energy = VariableEnergy;
		
		AudioController.Play("Grunt");
		
		StartJob(BloodPouring(), true, true, true);
		
		mLastTimeHit = Time.time;
		
		StopJob(mEnergyRecoveryJobId);
		
		if(Energy <= 0.0f || VariableEnergy <=0.0f)
		{
			DeathEvent();
		}
		else
		{
			// The old Boing and its blink are stopped before a new Boing starts. A Boing stopped
			// mid-run never reaches its own StopJob(mBlinkRedJobId), so the blink must be stopped
			// here.
			StopJob(mBoingJobId);
			StopJob(mBlinkRedJobId);
			mBoingJobId = StartJob( Boing(), true, true, false);
		}
	}
	
	/// <summary>
	/// Loops forever, swapping red and white every 0.034 s. It ends only through StopJob and may
	/// leave the mesh red, so callers reset it to white.
	/// </summary>
	IEnumerator BlinkRed()
	{
		var red = Color.red;
		var white = Color.white;
		
		while(true)
		{
			ActorBA.SetWholeMeshColor( red );
			
			yield return new WaitForSeconds( 0.034f );
			
			ActorBA.SetWholeMeshColor( white );
			
			yield return new WaitForSeconds( 0.034f );
		}
	}
	
	/// <summary>
	/// Five cycles of squash, then stretch, on ActorBA's transform. x moves between 0.9 and 1.1 at
	/// 3.5 per second while y moves the other way at 1.5 per second, clamped to 1.1 and 0.9. Each
	/// 0.2 swing in x takes about 0.057 s, so the whole bounce runs roughly 0.6 s plus frame
	/// rounding.
	/// </summary>
	IEnumerator Boing(bool DecreaseSpeed = true)
	{
		var trans = ActorBA.transform;
		
		var currentScale = trans.localScale;
		
		if(DecreaseSpeed)
		{
			// Half the original speed, so a Boing that replaces a stopped one does not halve it
			// again. Restoring from mOriginalSpeed, not doubling back, keeps a stopped Boing from
			// leaving speed skewed on the next run.
			Speed = mOriginalSpeed / 2.0f;
		}
		
		// The id is stored so Hit1Event and Hit2Event can stop this blink if they replace this
		// Boing.
		mBlinkRedJobId = StartJob(BlinkRed(), true, true, false);
		
		for(int i = 0; i < 5; i++)
		{
			var decreaseXScale = new Vector3(-3.5f, 1.5f, 0);
			
			while(trans.localScale.x > 0.9f)
			{
				currentScale += decreaseXScale * Time.deltaTime;
				
				if(currentScale.x < 0.9f)
				{
					currentScale.x = 0.9f;		
				}
				
				if(currentScale.y > 1.1f)
				{
					currentScale.y = 1.1f;			
				}
				
				trans.localScale = currentScale;
				
				yield return null;
			}
			
			var increaseXScale = new Vector3(3.5f, -1.5f, 0);
			
			while(trans.localScale.x < 1.1f)
			{
				currentScale += increaseXScale * Time.deltaTime;
				
				if(currentScale.x > 1.1f)
				{
					currentScale.x = 1.1f;				
				}
				
				if(currentScale.y < 0.9f)
				{
					currentScale.y = 0.9f;				
				}
				
				trans.localScale = currentScale;
				
				yield return null;
			}
		}
		
		// Ends at unit scale but keeps the sign of x, so the mirrored side of the mesh is not
		// flipped.
		if(trans.localScale.x < 0)
		{
			trans.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			trans.localScale = new Vector3(1, 1, 1);
		}
		
		// Only reached when the bounce completes. A Boing stopped early leaves colour and Speed
		// for its replacement to restore.
		StopJob(mBlinkRedJobId);
		
		ActorBA.SetWholeMeshColor( Color.white );
		
		Speed = mOriginalSpeed;
		
		yield return null;
	}
	
	public void FadeOut(float speed)
	{
		StartJob(FadeOutCo(speed), true, true, true);
	}
	
	/// <summary>
	/// Alpha drops from 1 by speed per second and is clamped at 0; a speed of 2 fades out in about
	/// 0.5 s. A speed of zero or less never ends the loop.
	/// </summary>
	IEnumerator FadeOutCo(float speed)
	{
		var c = Color.white;
		
		while(c.a > 0)
		{
			c.a -= speed * Time.deltaTime;
			
			if(c.a < 0)
			{
				c.a = 0;
			}
			
			ActorBA.SetWholeMeshColor( c );
			
			yield return null;
		}
	}
	
	public void FadeIn(float speed)
	{
		StartJob(FadeInCo(speed), true, true, true);
	}
	
	/// <summary>
	/// The mirror of FadeOutCo: alpha climbs from 0 by speed per second, clamped at 1.
	/// </summary>
	IEnumerator FadeInCo(float speed)
	{
		var c = Color.white;
		c.a = 0;
		
		while(c.a < 1)
		{
			c.a += speed * Time.deltaTime;
			
			if(c.a > 1)
			{
				c.a = 1;
			}
			
			ActorBA.SetWholeMeshColor( c );
			
			yield return null;
		}
	}
	
	public void SetPlayerToNormalColor()
	{
		ActorBA.SetWholeMeshColor( Color.white );
	}
	
	/// <summary>
	/// Unlike Hit1Event, this ignores Unhittable and does not hide the multiplier or spill blood.
	/// It runs Boing(false), so Speed stays unchanged.
	/// </summary>
	public void Hit2Event(int energy)
	{
		if(mIsJumping || mIsJumpingHigher || mIsKO || mIsDead)
		{
			return;
		}
		
		VariableEnergy -= energy;
		
		Energy = VariableEnergy;
		
		AudioController.Play("Grunt");
		
		mLastTimeHit = Time.time;
		
		StopJob(mEnergyRecoveryJobId);
		
		if(Energy <= 0.0f || VariableEnergy <= 0.0f)
		{
			DeathEvent();
		}
		else
		{
			StopJob(mBoingJobId);
			
			StopJob(mBlinkRedJobId);
			
			mBoingJobId = StartJob( Boing(false), true, true, false);
		}
	}
	
	/// <summary>
	/// Runs after animation each frame, so it sees the offset the animation put on mMotion this
	/// frame.
	/// </summary>
	void LateUpdate()
	{
		var shadowPos = mShadowTransform.position;
		// The shadow is pinned to its starting height, so it stays on the ground while the body
		// jumps.
		shadowPos.y = mInitShadowPosY;
		mShadowTransform.position = shadowPos;
		
		if(mIsJumping || mIsJumpingHigher ||  mBeingSmashedInAir)
		{
			// The shadow shrinks as the body rises. With MaxHeight 5 and mDeltaHeight 5, y=0 gives
			// 8/8 of the initial scale and y=4 gives 4/8.
			mShadowSpriteTransform.localScale = ((MaxHeight + 3) - mTransform.position.y) / (mDeltaHeight + 3) * mInitShadowScale;
		}		
		
		var delta = mMotion.localPosition - mLastMotionPos;
		
		if(!mIsJumping && !mIsJumpingHigher)
		{
			// When grounded, the vertical delta is replaced by a constant -0.1, which keeps the
			// controller pressed downward.
			delta.y = -0.1f;
		}
		
		// Only a negative local x offset moves the player sideways. Multiplying by localScale.x
		// turns it into world direction: -0.2 at scale -1 moves +0.2. Otherwise only the vertical
		// part is applied.
		if(delta.x < 0)
		{
			mLastMotionPos = mMotion.localPosition;
			
			delta = ClampMove(new Vector3(delta.x * mTransform.localScale.x, delta.y, delta.z), false);
			
			mController.Move(delta);
		}
		else
		{
			delta.x = delta.z = 0;
			
			mController.Move(delta);
		}
		
		// Reset so the animation's offset does not build up across frames.
		mMotion.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Stops horizontal movement near the viewport edges (x below 0.1 or above 0.9). When not
	/// smashed, it blocks only when facing outward: scale exactly 1 at the left edge, exactly -1 at
	/// the right. Being smashed blocks at either edge whatever the facing.
	/// </summary>
	Vector3 ClampMove(Vector3 moveDelta, bool beingSmashed = false)
	{
		var playerPosOnScreen = mCamera.WorldToViewportPoint(mTransform.position);
		
		if(!beingSmashed)
		{
			if(playerPosOnScreen.x < 0.1f)
			{
				if(mTransform.localScale.x == 1.0f)
				{
					return new Vector3(0, moveDelta.y, moveDelta.z);
				}
			}
			
			if(playerPosOnScreen.x > 0.9f)
			{
				if(mTransform.localScale.x == -1.0f)
				{
					return new Vector3(0, moveDelta.y, moveDelta.z);
				}
			}
			
			return moveDelta;
		}
		else
		{		
			if(playerPosOnScreen.x < 0.1f)
			{
				return new Vector3(0, moveDelta.y, moveDelta.z);
			}
			
			if(playerPosOnScreen.x > 0.9f)
			{
				return new Vector3(0, moveDelta.y, moveDelta.z);
			}
			
			return moveDelta;
		}
	}
	
	/// <summary>
	/// Fills one of three delegate groups: single shot (worker, cancel, killable flag), continuous
	/// (press and stop-press) or press-release (Plasmagun). Fields of the other groups keep their
	/// earlier values, and weapons not listed leave every field unchanged.
	/// </summary>
	void ChooseWeaponDelegate(WeaponName weapon)
	{
		switch(weapon)
		{
			case WeaponName.Shotgun:
				SingleShotWorker = this.ShotgunShot;
				
				SingleShotCancelWorker = null;
				
				SingleShotKillable = true;
				
				break;
			case WeaponName.Revolver:
				SingleShotWorker = this.RevolverShot;
				
				SingleShotCancelWorker = this.RevolverShotCancel;
				
				SingleShotKillable = true;
				break;
			case WeaponName.Pistol:
				SingleShotWorker = this.PistolShot;
				
				SingleShotCancelWorker = null;
				
				SingleShotKillable = true;
				break;
			case WeaponName.Bazooka:
				SingleShotWorker = this.BazookaShot;
				
				SingleShotCancelWorker = null;
				
				SingleShotKillable = false;
				break;
			case WeaponName.Bird:
				SingleShotWorker = this.BirdShot;
				
				SingleShotCancelWorker = this.BirdShotCancel;
				
				SingleShotKillable = false;
				break;
			case WeaponName.Bowl:
				SingleShotWorker = this.BowlShot;
				
				SingleShotCancelWorker = this.BowlShotCancel;
				
				SingleShotKillable = false;
				break;
			
			case WeaponName.Minigun:
				ContinuousShotPressWorker = this.MinigunPressedFire;
				
				ContinuousShotStopPressWorker = this.MinigunStopPressingFire;
				break;
			case WeaponName.Machinegun:
				ContinuousShotPressWorker = this.MachinegunPressedFire;
				
				ContinuousShotStopPressWorker = this.MachinegunStopPressingFire;
				break;
			case WeaponName.Flamethrower:
				
				ContinuousShotPressWorker = this.FlamethrowerPressedFire;
				
				ContinuousShotStopPressWorker = this.FlamethrowerStopPressingFire;
				
				break;
			case WeaponName.Chainsaw:
				
				ContinuousShotPressWorker = this.ChainsawPressedFire;
				
				ContinuousShotStopPressWorker = this.ChainsawStopPressingFire;
				
				break;
			
			case WeaponName.Plasmagun:
				PressWorker = this.PlasmagunPress;
				
				ReleaseWorker = this.PlasmagunRelease;
				
				CancelPressReleaseWorker = this.PlasmagunCancelPress;
				
				break;
		}	
		
	}
	
	/// <summary>
	/// Integer division. Damage 10 at distance 3 gives 3, at 2 gives 5, at 1 gives 10. Exactly 2.5
	/// still halves, and exactly 1.3 stays full.
	/// </summary>
	int RecalculateDamage(int Damage, float dist)
	{
		if(dist > 2.5f)
		{
			return Damage / 3;
		}
		else if(dist > 1.3f)
		{
			return Damage / 2;
		}
		else
		{
			return Damage;
		}
	}
	
	/// <summary>
	/// Walks up the parent chain and returns true if this transform or any ancestor carries a Prop.
	/// </summary>
	bool GetPropComponent(Transform trans)
	{
		var prop = trans.gameObject.GetComponent<Prop>();
		
		if(prop == null)
		{
			if(trans.parent != null)
			{
				return GetPropComponent(trans.parent);
			}
			else
			{
				return false;
			}
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Sorts the hits with RaycastHitComparer, places the given pair of collision planes 0.5 either
	/// side of one hit, and sends ParticleCollision to at most three hits. Positive xVel uses the
	/// front of the array and negative xVel uses the back. With five hits and negative xVel,
	/// indices 4, 3 and 2 receive, and the planes centre on hitInfo[2].
	/// </summary>
	void SendShotgunMessages(RaycastHit[] hitInfo, float xVel, Transform bulletCollisionPlaneLeft, Transform bulletCollisionPlaneRight)
	{
		
		if(hitInfo.Length > 0)
		{
			var comparer = new RaycastHitComparer();
		
			System.Array.Sort(hitInfo, comparer); 
			
			var shotGun = DataManager.Instance.GetWeapon( WeaponName.Shotgun );
			
			// CurrentLevel counts from 1, so the per-level arrays are indexed at level minus one.
			int damage = shotGun.DamagePerRound[shotGun.CurrentLevel - 1];
			
			float shotIntervalSpeed = shotGun.SlidePerRound[shotGun.CurrentLevel - 1];
			
			var deltaX = 0.5f;
			
			if(xVel > 0.0f)
			{
				if(hitInfo.Length > 3)
				{	
					bulletCollisionPlaneLeft.position = new Vector3(hitInfo[2].point.x - deltaX, BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
			
					bulletCollisionPlaneRight.position = new Vector3(hitInfo[2].point.x + deltaX, BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);
						
					for(int i = 0; i < 3; i++)
					{
						// Each message carries the plane-centre hit point as its impact position,
						// but the damage uses that receiver's own distance from the player.
						hitInfo[i].collider.SendMessageUpwards("ParticleCollision", new WeaponDamageInfo(hitInfo[2].point, RecalculateDamage(damage, Mathf.Abs(mTransform.position.x - hitInfo[i].point.x)), shotIntervalSpeed, shotGun.IsCriticalHit(), WeaponName.Nada), SendMessageOptions.DontRequireReceiver);
						
						if(GetPropComponent(hitInfo[0].transform))
						{
							break;
						}
					}	
				}
				else
				{
					bulletCollisionPlaneLeft.position = new Vector3(hitInfo[hitInfo.Length - 1].point.x - deltaX, BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
			
					bulletCollisionPlaneRight.position = new Vector3(hitInfo[hitInfo.Length - 1].point.x + deltaX, BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);
					
					for(int i = 0; i < hitInfo.Length; i++)
					{
						var dist = Mathf.Abs(mTransform.position.x - hitInfo[i].point.x);
						
						RecalculateDamage(damage, dist);

						
						hitInfo[i].collider.SendMessageUpwards("ParticleCollision", new WeaponDamageInfo(hitInfo[hitInfo.Length-1].point, RecalculateDamage(damage, dist), shotIntervalSpeed, shotGun.IsCriticalHit(), WeaponName.Nada), SendMessageOptions.DontRequireReceiver);
						
						if(GetPropComponent(hitInfo[0].transform))
						{
							break;
						}
					}
				}
			}
			else
			{
				if(hitInfo.Length > 3)
				{
					bulletCollisionPlaneLeft.position = new Vector3(hitInfo[hitInfo.Length-3].point.x - deltaX, BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
			
					bulletCollisionPlaneRight.position = new Vector3(hitInfo[hitInfo.Length-3].point.x + deltaX, BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);
					
					for(int i = hitInfo.Length - 1; i > hitInfo.Length - 4; i--)
					{
						var dist = Mathf.Abs(mTransform.position.x - hitInfo[i].point.x);
						
						hitInfo[i].collider.SendMessageUpwards("ParticleCollision", new WeaponDamageInfo(hitInfo[hitInfo.Length-3].point, RecalculateDamage(damage, dist), shotIntervalSpeed, shotGun.IsCriticalHit(), WeaponName.Nada), SendMessageOptions.DontRequireReceiver);
						
						if(GetPropComponent(hitInfo[hitInfo.Length - 1].transform))
						{
							break;
						}
					}	
				}
				else
				{
					bulletCollisionPlaneLeft.position = new Vector3(hitInfo[0].point.x - deltaX, BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
			
					bulletCollisionPlaneRight.position = new Vector3(hitInfo[0].point.x + deltaX, BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);
					
					for(int i = hitInfo.Length - 1; i >= 0; i--)
					{
						var dist = Mathf.Abs(mTransform.position.x - hitInfo[i].point.x);
						
						hitInfo[i].collider.SendMessageUpwards("ParticleCollision", new WeaponDamageInfo(hitInfo[0].point, RecalculateDamage(damage, dist), shotIntervalSpeed, shotGun.IsCriticalHit(), WeaponName.Nada), SendMessageOptions.DontRequireReceiver);
						
						if(GetPropComponent(hitInfo[hitInfo.Length - 1].transform))
						{
							break;
						}
					}
				}
			}
		}
		else
		{
			// With no hits, both planes go 50000 units along the facing direction.
			bulletCollisionPlaneLeft.position = new Vector3(this.mTransform.localScale.x *(-50000), BulletCollisionPlaneLeft.position.y, BulletCollisionPlaneLeft.position.z);
			
			bulletCollisionPlaneRight.position = new Vector3(this.mTransform.localScale.x *(-50000), BulletCollisionPlaneRight.position.y, BulletCollisionPlaneRight.position.z);
		}
	}
	
	/// <summary>
	/// Casts three rays from firearm-tip height, offset 0.4 along the body's local x: one straight
	/// ahead and two at plus and minus 10 degrees in the x-z plane. The range adds the body-to-tip
	/// horizontal distance, so the weapon's RangeX counts from the tip.
	/// </summary>
	IEnumerator ShotgunShot()
	{
			
		AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
			
		Vector3 frontDir = new Vector3(this.mTransform.localScale.x * (-1.0f), 0.0f, 0.0f);
		
		Vector3 rightDir = new Vector3(Mathf.Cos(-10 * Mathf.Deg2Rad) * -mTransform.localScale.x, 0.0f, Mathf.Sin(-10 * Mathf.Deg2Rad) * -mTransform.localScale.x);
		
		Vector3 leftDir = new Vector3(Mathf.Cos(10 * Mathf.Deg2Rad) * -mTransform.localScale.x, 0.0f, Mathf.Sin(10 * Mathf.Deg2Rad) * -mTransform.localScale.x);
		
		var hitInfoFront = Physics.RaycastAll(new Vector3(mTransform.position.x + mTransform.localScale.x * 0.4f, mFirearmTip.position.y, mTransform.position.z), frontDir, mDataManager.GetWeapon( mWeaponBeingUsed ).RangeX[mDataManager.GetWeapon( mWeaponBeingUsed ).CurrentLevel - 1] + Mathf.Abs(mTransform.position.x - mFirearmTip.position.x), mShotgunHittableLayersMask);
		
		var hitInfoLeft = Physics.RaycastAll(new Vector3(mTransform.position.x + mTransform.localScale.x * 0.4f, mFirearmTip.position.y, mTransform.position.z), leftDir, mDataManager.GetWeapon( mWeaponBeingUsed ).RangeX[mDataManager.GetWeapon( mWeaponBeingUsed ).CurrentLevel - 1] + Mathf.Abs(mTransform.position.x - mFirearmTip.position.x), mShotgunHittableLayersMask);
		
		var hitInfoRight = Physics.RaycastAll(new Vector3(mTransform.position.x + mTransform.localScale.x * 0.4f, mFirearmTip.position.y, mTransform.position.z), rightDir, mDataManager.GetWeapon( mWeaponBeingUsed ).RangeX[mDataManager.GetWeapon( mWeaponBeingUsed ).CurrentLevel - 1] + Mathf.Abs(mTransform.position.x - mFirearmTip.position.x), mShotgunHittableLayersMask);
	
		// Each ray's x component tells SendShotgunMessages which end of its sorted hits to use.
		SendShotgunMessages(hitInfoFront, frontDir.x, BulletCollisionPlaneCenterLeft, BulletCollisionPlaneCenterRight);
		
		SendShotgunMessages(hitInfoLeft, leftDir.x, BulletCollisionPlaneLeftLeft, BulletCollisionPlaneLeftRight);
		
		SendShotgunMessages(hitInfoRight, rightDir.x, BulletCollisionPlaneRightLeft, BulletCollisionPlaneRightRight);
		
		GameParticleController.Instance.ShotgunBlast();
		
		// When the magazine is empty, shells drop after 0.6 s, one per round at 0.1 s intervals,
		// then the reload sound plays. For 5 rounds that is about 1.1 s.
		if(AllWeapons[mWeaponNameToIndex[WeaponName.Shotgun]].mCurrentShotNumber == 0)
		{		
			yield return new WaitForSeconds(0.6f);
			
			var shotgun = DataManager.Instance.GetWeapon( WeaponName.Shotgun );
			
			for(int i = 0; i < shotgun.NumShotsBeforeReload[shotgun.CurrentLevel - 1]; i++)
			{
				GameParticleController.Instance.ShotgunShell();
				
				yield return new WaitForSeconds(0.1f);
			}
			
			AudioController.Play(AllWeapons[mWeaponNameToIndex[WeaponName.Shotgun]].FireArmAnimations.ReloadSound);
		}

		yield return null;
	}

	IEnumerator RevolverShot()
	{
		AudioController.Play("Revolver arm");
		
		// RevolverShotCancel can stop the job during this 4/30 s wait, in which case CheckForHits
		// never runs.
		yield return new WaitForSeconds(4.0f/30.0f); //this is correct: 4 frames.
		
		AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
		
		CheckForHits();
		
		GameParticleController.Instance.RevolverBlast();
		
		yield return null;
	}
	
	/// <summary>
	/// Stops whatever job SingleShotWorkerJobId names, which is expected to be the running revolver
	/// shot.
	/// </summary>
	void RevolverShotCancel()
	{
		StopJob(SingleShotWorkerJobId);
	}
	
	IEnumerator PistolShot()
	{
		AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
		
		CheckForHits();
		
		GameParticleController.Instance.PistolBlast();
	
		yield return null;
	}
	
	IEnumerator BazookaShot()
	{
		// The offset's x is mirrored by facing, so the missile spawns on the same side of the tip
		// either way.
		var offset = AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingObjectOffset;
		offset.x *= -mTransform.localScale.x;
		
		GameObject go;
		if(mTransform.localScale.x < 0)
		{
			go = ObjectPoolController.Instantiate(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingObject, mFirearmTip.position + offset, Quaternion.identity);
		}
		else
		{
			go = ObjectPoolController.Instantiate(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingObject, mFirearmTip.position + offset, Quaternion.identity);
		}
		
		if(go != null)
		{
			var goTransform = go.transform;
			goTransform.localScale = new Vector3(-mTransform.localScale.x, goTransform.localScale.y, goTransform.localScale.z);
			
			// Parented to the firearm for 0.07 s so it follows the gun through the muzzle blast.
			// Then it is freed and its z rotation is zeroed.
			goTransform.parent = mFirearm;
		
			go.SetActive(true);
			
			var bm = go.GetComponent<BazookaMissile>();
			
			AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
			
			// Direction -localScale.x matches the shotgun's forward ray.
			bm.Blast(mHittableLayersMask, WeaponDamage, mTransform.position.z, mTransform.localScale.x * -1);
			
			yield return new WaitForSeconds(0.03f);
			
			GameParticleController.Instance.BazookaBlast();
			
			yield return new WaitForSeconds(0.04f);
			
			goTransform.parent = null;
			
			goTransform.eulerAngles = new Vector3(goTransform.eulerAngles.x, goTransform.eulerAngles.y, 0.0f);
		
			if(goTransform.localScale.x > 0)
			{
				bm.Smoke.transform.localScale = new Vector3(-1, 0 , 0);
			}
			else
			{
				bm.Smoke.transform.localScale = new Vector3(1, 0 , 0);
			}
			
		}

		yield return new WaitForSeconds(0.93f);
		
		// Plays the reload sound only if the player is still firing the bazooka and its shot count
		// is zero.
		if (mWeaponBeingUsed == WeaponName.Bazooka && mIsFiring && AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].mCurrentShotNumber == 0) {
			AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ReloadSound);
		}
		
		yield return new WaitForSeconds(1.2f);
		
		if(go != null)
		{
			// The pooled missile goes back to the pool about 2.2 s after launch.
			ObjectPoolController.Destroy(go);
		}
	}
	
	/// <summary>
	/// After 0.1 s it pulses for about 2.1 s, once every 0.1 s, which gives roughly 21 pulses. Each
	/// pulse sends BirdHit to every hittable collider within 2 units, so a target that stays close
	/// is hit on every pulse.
	/// </summary>
	IEnumerator BirdShot()
	{
		yield return new WaitForSeconds(0.1f);
		
		AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound);
		
		GameParticleController.Instance.BirdShockwave();
		
		var lastTime = Time.time;
		
		while(Time.time - lastTime < 2.1f)
		{
			var cols = Physics.OverlapSphere(mTransform.position, 2.0f, mHittableLayersMask);		
			
			foreach(Collider col in cols)
			{
				col.SendMessageUpwards("BirdHit", new WeaponDamageInfo(col.gameObject.transform.position, WeaponDamage, false, mWeaponBeingUsed), SendMessageOptions.DontRequireReceiver);			
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
		
		yield return null;
	}
	
	/// <summary>
	/// The sound (with a 0.1 fade) and the shockwave are stopped only if the shockwave is flagged
	/// active, and the flag is cleared here.
	/// </summary>
	void BirdShotCancel()
	{
		StopJob(SingleShotWorkerJobId);
		
		if(GameParticleController.Instance.DoingBirdShockWave)
		{
			AudioController.Stop(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.ShootingSound, 0.1f);
			
			GameParticleController.Instance.BirdShockwaveStop();	
			
			GameParticleController.Instance.DoingBirdShockWave = false;
		}
	}
	
	/// <summary>
	/// Restores a third of DamagePerRound three times: at 0.3 s, about 1.13 s and about 2.27 s.
	/// DamagePerRound 30 gives +10 each time. Cancelling partway keeps only the portions already
	/// added.
	/// </summary>
	IEnumerator BowlShot()
	{
		var bowl = DataManager.Instance.GetWeapon( WeaponName.Bowl );
		
		yield return new WaitForSeconds(18.0f / 60.0f); // 60hz
		
		AudioController.Play("Bowl chew01");
		
		VariableEnergy += bowl.DamagePerRound[bowl.CurrentLevel - 1] / 3.0f;
		
		Energy = VariableEnergy;
		
		yield return new WaitForSeconds((68.0f-18.0f) / 60.0f); // 60hz
		
		AudioController.Play("Bowl chew02");
		
		VariableEnergy += bowl.DamagePerRound[bowl.CurrentLevel - 1] / 3.0f;
		
		Energy = VariableEnergy;
		
		yield return new WaitForSeconds(68.0f / 60.0f); // 60hz
		
		AudioController.Play("Bowl burp");
		
		VariableEnergy += bowl.DamagePerRound[bowl.CurrentLevel - 1] / 3.0f;
		
		Energy = VariableEnergy;
		
	}
	
	void BowlShotCancel()
	{
		StopJob(SingleShotWorkerJobId);
	}
	
	/// <summary>
	/// Plays the dry-fire sound every 0.3 s for as long as it runs. With AutoWeapon on, each tick
	/// asks for the most powerful weapon with ammo. It switches to that weapon and ends the loop
	/// unless the answer is Nada or Bowl. mIsFiring is set here and left true.
	/// </summary>
	IEnumerator EmptyContinuousShotFirearm()
	{
		mIsFiring = true;
		
		while(true)
		{
			AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
			
			if(DataManager.Instance.AutoWeapon)
			{
				var weapon = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
				
				if(weapon != WeaponName.Nada && weapon != WeaponName.Bowl)
				{
					SwitchWeapon(weapon);
					
					mWeaponShift.SetWeapon(weapon);
					
					break;
				}
			}
			
			yield return new WaitForSeconds(0.3f);
		}
	}
    
  }
