/*
 * Handles the player's attack input, one-time scene setup, animation loading and the idle and
 * moving coroutines. Awake runs first and builds mWeaponNameToIndex, which every later weapon
 * lookup into AllWeapons depends on. Awake also caches UI, transforms and layer masks and hooks
 * the touch controls to the handlers here. Start then filters the equipped weapons, loads and
 * speeds up their clips, picks the starting weapon and starts the Idle job. The shared flags
 * (mIsAttacking, mIsJumping, mIsFiring, mIsProcessingWeaponChangeRequest and so on) gate which
 * action each input or job may start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Actor 
{
		#region Events

		/// <summary>
		/// Subscribed to the attack button in Awake; pressed is true on touch down and false on
		/// release, and the response is chosen by the WType of the weapon currently in use.
		/// </summary>
		private void AttackButtonPressed(GameObject go, bool pressed)
		{
				// When input is blocked, energy is used up or the weapon has just changed, only a
				// press is swallowed here; a press during a weapon change is still recorded in
				// mIsHitButtonPressed. A release falls through to the switch, so continuous or
				// press-and-release fire is still stopped.
				if(DontAnswerToInput || Energy <= 0 || VariableEnergy <= 0 || WeaponChanged)
				{
						if(pressed)
						{
								if(WeaponChanged)
								{
										mIsHitButtonPressed = true;
								}
								return;
						}
				}

				// Throws KeyNotFoundException if mWeaponBeingUsed has no entry, so the current
				// weapon must appear in AllWeapons.
				switch(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType)
				{
					case WeaponType.Melee:
						if(pressed)
						{
								mIsHitButtonPressed = true;
								mHitButton = true;
								mLastTimeHitButtonPressed = Time.time;
								// A ground attack starts only when the player is in no other
								// action state; movement and idle flags are cleared and all
								// running jobs stopped before turning the player and starting
								// AttackInit.
								if(!mIsAttacking && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
								{
										mIsMoving = false;
										mIsIdling = false;
										StopAllJobs();
										SetPlayerOrientation();
										StartJob(AttackInit(),true,true,true);
								}
								else if(!mIsAttacking && mIsJumping && !mIsJumpingHigher && !mIsAirAttacking && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
								{
										// An air attack is allowed only during a normal jump, not
										// a higher jump, and only once per jump while
										// mIsAirAttacking is set.
										StartJob(AirAttack(),true,true,true);
								}
						}
						else
						{
								mIsHitButtonPressed = false;
						}
						break;
					case WeaponType.FirearmSingleShot:
						if(pressed)
						{
								mIsHitButtonPressed = true;
								if(!mIsFiring && !mIsAttacking && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
								{
										// One press fires one shot and then stores the ammo count
										// minus one, so 3 rounds become 2.
										if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
										{
												SingleShotFire();
												mDataManager.SetWeaponAmmo(mWeaponBeingUsed, mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo - 1, true);
										}
										else
										{
												// With an empty magazine the dry-fire sound plays,
												// and with AutoWeapon enabled the player switches to
												// the strongest weapon that still has ammo. Nada and
												// Bowl results are ignored, so the player keeps the
												// empty weapon. The weapon shift widget is updated
												// to match.
												AudioController.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.DryShootingSound);
												if(DataManager.Instance.AutoWeapon)
												{
														WeaponName bestWeapon = DataManager.Instance.GetMostPowerfulWeaponWithAmmo();
														if(bestWeapon != WeaponName.Nada && bestWeapon != WeaponName.Bowl)
														{
																SwitchWeapon(bestWeapon);
																mWeaponShift.SetWeapon(bestWeapon);
														}
												}
										}
								}
						}
						else
						{
								mIsHitButtonPressed = false;
						}
						break;
					case WeaponType.FirearmContinuousShot:
						if(pressed)
						{
								// Holding the button keeps firing; ContinuousShotFire is started
								// only when not already firing.
								mHitButton = true;
								mIsHitButtonPressed = true;
								if(!mIsAttacking && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest && !mIsFiring)
								{
										ContinuousShotFire();
								}
						}
						else
						{
								// On release the held flags are cleared and the empty-firearm job
								// is stopped before deciding how to end the burst.
								mHitButton = false;
								mIsHitButtonPressed = false;
								StopJob(mEmptyFirearmJobId);
								if(mIsFiring && !mIsStopShooting && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
								{
										// With ammo left the burst ends through
										// StopContinuousShot(false). With none, the stop-press
										// worker is invoked instead, and any queued weapon change
										// is processed only if the player is not jumping, hit,
										// KO'd or dead.
										if(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo > 0)
										{
												StopContinuousShot(false);
										}
										else if(ContinuousShotStopPressWorker != null)
										{
												mIsFiring = false;
												ContinuousShotStopPressWorker.Invoke();
												if(!mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
												{
														ProcessWeaponChangeRequest();
												}
										}
								}
								else if(!mIsProcessingWeaponChangeRequest && !mIsStopShooting)
								{
										// When not firing, the flag is still cleared so a
										// half-started burst does not leave mIsFiring set, unless
										// a weapon change or stop sequence owns it.
										mIsFiring = false;
								}
						}
						break;
					case WeaponType.FirearmPressAndRelease:
						if(pressed)
						{
								// Press-and-release weapons warm up on press; the warmup cannot
								// restart while a start-shooting phase is running.
								mHitButton = true;
								mIsHitButtonPressed = true;
								if(!mIsAttacking && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest && !mIsFiring && !mIsStartShooting)
								{
										WarmupReleaseWeapon();
								}
						}
						else
						{
								mHitButton = false;
								mIsHitButtonPressed = false;
								// The shot leaves only on release, and only after the warmup has
								// finished (mIsStartShooting cleared) and the weapon is in the
								// firing state.
								if(mIsFiring && !mIsStartShooting && !mIsStopShooting && !mIsJumping && !mIsJumpingHigher && !mIsHit && !mIsKO && !mIsDead && !mIsProcessingWeaponChangeRequest)
								{
										ShootReleaseWeapon();
								}
						}
						break;
				}
		}

		/// <summary>
		/// Runs before Start and must complete first, because Start, LoadAnims and every weapon
		/// lookup rely on the dictionary and the references cached here.
		/// </summary>
		protected override void Awake() 
		{
				base.Awake();
		
				// Maps each WeaponName to its slot in AllWeapons; a duplicate name makes
				// Dictionary.Add throw ArgumentException.
				mWeaponNameToIndex = new Dictionary<WeaponName, int>();
				for(int i = 0 ; i < AllWeapons.Length ; i++)
				{
					mWeaponNameToIndex.Add(AllWeapons[i].Name, i);
				}

				ActorBA.RegisterUserTriggerDelegate(AnimationTriggerCallback);

				// Each bullet collision plane tag must exist in the scene, since
				// FindGameObjectWithTag returns null when nothing matches and .transform would
				// then throw.
				BulletCollisionPlaneLeft = GameObject.FindGameObjectWithTag(BulletCollisionPlaneLeftTag).transform;
				BulletCollisionPlaneRight = GameObject.FindGameObjectWithTag(BulletCollisionPlaneRightTag).transform;
				BulletCollisionPlaneCenterLeft = GameObject.FindGameObjectWithTag(BulletCollisionPlaneCenterLeftTag).transform;
				BulletCollisionPlaneRightLeft = GameObject.FindGameObjectWithTag(BulletCollisionPlaneRightLeftTag).transform;
				BulletCollisionPlaneLeftLeft = GameObject.FindGameObjectWithTag(BulletCollisionPlaneLeftLeftTag).transform;
				BulletCollisionPlaneCenterRight = GameObject.FindGameObjectWithTag(BulletCollisionPlaneCenterRightTag).transform;
				BulletCollisionPlaneRightRight = GameObject.FindGameObjectWithTag(BulletCollisionPlaneRightRightTag).transform;
				BulletCollisionPlaneLeftRight = GameObject.FindGameObjectWithTag(BulletCollisionPlaneLeftRightTag).transform;
				
				// The touch controls are optional; handlers are attached only when their tagged
				// objects exist.
				GameObject directionWheel = GameObject.FindGameObjectWithTag("DirectionWheel");
				if (directionWheel != null) 
				{
						UIEventListener.Get(directionWheel).onPress += DirectionWheelPressed;
						UIEventListener.Get(directionWheel).onDrag += DirectionWheelDragged;
				}

				GameObject jumpButton = GameObject.FindGameObjectWithTag("JumpButton");
				if(jumpButton != null)
				{
					UIEventListener.Get(jumpButton).onPress += JumpButtonPressed;
				}
				
				GameObject attackButton = GameObject.FindGameObjectWithTag("AttackButton");
				if (attackButton != null) 
				{
						UIEventListener.Get(attackButton).onPress += AttackButtonPressed;
				}
				
				// The shadow's starting height and sprite scale are kept as the baseline for later
				// adjustments.
				mShadowTransform = mTransform.Find("Frank/Root/Motion/Shadow");
				mShadowSpriteTransform = mTransform.Find("Frank/Root/Motion/Shadow/Shadow_Sprite");
				mInitShadowPosY = mShadowTransform.position.y;
				mInitShadowScale = mShadowSpriteTransform.localScale;
				
				// For example MaxHeight 5 and MinHeight 1 give a height range of 4.
				mDeltaHeight = MaxHeight - MinHeight;

				mMotion = mTransform.Find("Frank/Root/Motion");
				mLastMotionPos = Vector3.zero;
				
				GameObject weaponSwitchButton = GameObject.FindGameObjectWithTag("WeaponShiftButton");
				if(weaponSwitchButton != null)
				{
					// Stays null when no WeaponShiftButton is tagged in the scene.
					mWeaponShift = weaponSwitchButton.GetComponent<WeaponShift>();
				}
				
				mAmmoPanelContainer = GameObject.FindGameObjectWithTag("AmmoPanel");
				mAmmoIcon = GameObject.FindGameObjectWithTag("AmmoSprite");
				
				mAnimation = ActorBA.animation;
			
				mFirearm = mTransform.Find("Frank/Root/Motion/Everything/Upper part/Left arm/Weapon");
				mFirearmTip = mTransform.Find("Frank/Root/Motion/Everything/Weapon front");
				
				mHeadTransform = mTransform.Find("Frank/Root/Motion/Everything/Upper part/Head");
				
				mDataManager = DataManager.Instance;
				
				// Keeps the ammo label in step with ammo changes reported by the data manager.
				mDataManager.AmmoLevelListener += SetAmmoPanelValue;
				
				// Shift binds tighter than |, so each layer index becomes its own bit; if Props
				// were layer 8 and EnemyWeaponCollider layer 9, the mask would be 256 | 512 = 768.
				mHittableLayersMask 			= 1 << LayerMask.NameToLayer("Props") | 1 << LayerMask.NameToLayer("EnemyWeaponCollider");
				mShotgunHittableLayersMask 		= 1 << LayerMask.NameToLayer("Props") | 1 << LayerMask.NameToLayer("EnemyShotgunCollider");
				mEnemyLayer						= LayerMask.NameToLayer("Enemies");
				mEnemyWeaponLayerMask			= 1 << LayerMask.NameToLayer("EnemyWeaponCollider");
				mPlayerLayer 					= gameObject.layer;
				
				mXPBar				=	GameObject.FindGameObjectWithTag("XPBar").GetComponent<UIFilledSprite>();
				mEnergyBar			=	GameObject.FindGameObjectWithTag("EnergyBar").GetComponent<UIFilledSprite>();
				mVariableEnergyBar	=	GameObject.FindGameObjectWithTag("TempEnergyBar").GetComponent<UIFilledSprite>();

				// The weighted sum is truncated to an int; stamina 2, speed 3 and strength 1 give
				// 1 + 1.0 + 0.3 + 0.1 = 2.4, stored as 2.
				mEnergyRecoveryRate = (int) (1f + mDataManager.PlayerStaminaLevel * 0.5f 
											 + mDataManager.PlayerSpeedLevel 	 * 0.1f 
											 + mDataManager.PlayerStrengthLevel * 0.1f);

				// The bars show current energy as a fraction of the maximum.
				mEnergyBar.fillAmount = mDataManager.PlayerEnergy/mDataManager.PlayerMaxEnergy;
				mVariableEnergyBar.fillAmount = mDataManager.PlayerVariableEnergy/mDataManager.PlayerMaxEnergy;
		
				XP = mDataManager.PlayerXP;
				
				// Each speed level adds 1% to Speed, so level 5 multiplies it by 1.05;
				// mPoseTimeDivider and SetAnimSpeed use the same 1.05 factor.
				Speed							+= Speed * mDataManager.PlayerSpeedLevel * 0.1f / 10f;
				mOriginalSpeed 					= Speed;
				mPoseTimeDivider 				= 1f + mDataManager.PlayerSpeedLevel * 0.1f / 10f;

				mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<Camera>();
				mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
				
				// The starting height is recorded after all setup, from the transform's position
				// at that moment.
				InitialY = mTransform.position.y;
		}
		
		/// <summary>
		/// Firearms show the ammo icon and panel, with the panel animation chosen by the digit
		/// count of the weapon's maximum ammo at its current level. For example, a maximum of 120
		/// plays "WeaponSlot3Digits". CurrentLevel is 1-based, hence the -1. Melee weapons hide
		/// both objects.
		/// </summary>
		private void AmmoPanelAnimation()
		{
			if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType != WeaponType.Melee)
			{
				mAmmoIcon.SetActive(true);
				mAmmoPanelContainer.SetActive(true);
				int maxAmount = mDataManager.GetWeapon(mWeaponBeingUsed).MaxAmountOfAmmo[mDataManager.GetWeapon(mWeaponBeingUsed).CurrentLevel - 1];
				mAmmoPanelContainer.animation.Play("WeaponSlot" + maxAmount.ToString().Length + "Digits");
			
				SetAmmoPanelValue(mDataManager.GetWeapon(mWeaponBeingUsed).CurrentAmmo);
			}
			else
			{
				if(mAmmoPanelContainer != null)
				{
					mAmmoPanelContainer.SetActive(false);
				}
				mAmmoIcon.SetActive(false);
			}
		}
		
		/// <summary>
		/// Each name, including null or empty, is recorded in mLoadedAnimations before the empty
		/// check, so it is handled only once. Real clips are loaded from Resources under "Frank
		/// anims/" and added to the animation under their own name. mLoadedAnimations is created in
		/// Start, so this must not run earlier.
		/// </summary>
		protected void LoadAnimation(string s)
		{
			if(mLoadedAnimations.Contains(s))
				return;
			
			mLoadedAnimations.Add(s);
			
			if(s != null && s != string.Empty)
			{
				AnimationClip clip = (AnimationClip) Resources.Load("Frank anims/" + s, typeof(AnimationClip));
				ActorBA.animation.AddClip(clip, s);
			}
		}
		
		/// <summary>
		/// Loads the base clips, then every clip referenced by each equipped weapon; names shared
		/// between weapons are skipped by LoadAnimation's set.
		/// </summary>
		protected void LoadAnims()
		{
			LoadAnimation(BaseCakeImpact);
			LoadAnimation(BaseVomitImpact);
			LoadAnimation(BaseDeath01);
			LoadAnimation(BaseDeath02);
			LoadAnimation(BaseDeathTwitch);
			LoadAnimation(BaseFall01);
			LoadAnimation(BaseFall02);
			LoadAnimation(BaseFall02Death);
			LoadAnimation(BaseGetup);
			LoadAnimation(BaseHit1);
			LoadAnimation(BaseHit2);
			LoadAnimation(BaseIdle);
			LoadAnimation(BaseIdleToRun);
			LoadAnimation(BaseJumpDown);
			LoadAnimation(BaseJumpUp);
			LoadAnimation(BaseKo1);
			LoadAnimation(BaseKo2);
			LoadAnimation(BaseLand);
			LoadAnimation(BaseRun);
			LoadAnimation(BaseRunSlow);
			LoadAnimation(BaseRunToIdle);
			LoadAnimation(BaseSpin);
			LoadAnimation(BaseStartJump);
			LoadAnimation(BaseStopHit1);
			LoadAnimation(BaseStopHit2);
			LoadAnimation(Blink);
			LoadAnimation(Breath);
			
			foreach(WeaponName w in EquippedWeapons)
			{
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.IdleWeaponIn);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.RunWeaponIn);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponDeath01);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponDeath02);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponDeathLoop);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponDeathTwitch);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponFall01);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponFall02);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponFall02Death);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponGetup);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponHit1);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponHit2);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponIdle);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponIdleToRun);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponJumpDown);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponJumpUp);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponKo1);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponKo2);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponKOLoop);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponLand);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponRun);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponRunSlow);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponRunToIdle);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponStartJump);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponStopHit1);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponStopHit2);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponStopStrikeBack);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponStopStrikeFront);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.AdditionalRunBaseLoop);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.IdleShootingBaseLoop);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.PositioningAnimation);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.ReadyToShoot);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.Shoot);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.ShootFlame);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.ShootingToIdle);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.ShootReload);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.StartShooting);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.StopShooting);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.StopShootingNonMoving);
				
				foreach(string s in AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.RandomIdleRunAnimation)
				{
					LoadAnimation(s);
				}
					
				foreach(string s in AllWeapons[mWeaponNameToIndex[w]].FireArmAnimations.RandomKODeadAnimation)
				{
					LoadAnimation(s);
				}
				
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing01_1);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing01_2);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing02_1);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing02_2);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.StopStrikeBack);
				LoadAnimation(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.StopStrikeFront);
				
				foreach(MeleeWeaponSwing m in AllWeapons[mWeaponNameToIndex[w]].MeleeSwings)
				{
					foreach(WeaponAnimation anim in m.Anim_Pose)
					{
						LoadAnimation(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							LoadAnimation(s);
						}
					}
					foreach(WeaponAnimation anim in m.Anim_PreSwing)
					{
						LoadAnimation(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							LoadAnimation(s);
						}
					}
					foreach(WeaponAnimation anim in m.Anim_StopStriking)
					{
						LoadAnimation(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							LoadAnimation(s);
						}
					}
					foreach(WeaponAnimation anim in m.Anim_Swing)
					{
						LoadAnimation(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							LoadAnimation(s);
						}
					}
				}
				
	
			}
		}
		
		/// <summary>
		/// Multiplies the named state's current speed by the speed-level factor rather than setting
		/// it, so a second call compounds it: 1.05 becomes 1.1025. Only the empty string is
		/// skipped, and the clip must already have been added by LoadAnims.
		/// </summary>
		public void SetAnimSpeed(string s)
		{
			if(s != string.Empty)
			{
				ActorBA.animation[s].speed = 
					ActorBA.animation[s].speed * (1f + mDataManager.PlayerSpeedLevel * 0.1f / 10f);
			}
		}
		
		/// <summary>
		/// Speeds up only movement, getup, landing and swing clips; stop-striking and shooting
		/// clips keep their speed. Nothing is de-duplicated here, so a clip name reached through
		/// two equipped weapons, or listed twice, is scaled once per occurrence.
		/// </summary>
		protected void SetAnimationSpeed()
		{
			SetAnimSpeed(BaseGetup);
			SetAnimSpeed(BaseIdleToRun);
			SetAnimSpeed(BaseRun);
			SetAnimSpeed(BaseRunToIdle);
			SetAnimSpeed(BaseStartJump);
			
			foreach(WeaponName w in EquippedWeapons)
			{
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.IdleWeaponIn);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.RunWeaponIn);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponGetup);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponIdleToRun);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponLand);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].BaseAnimations.WeaponRun);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing01_1);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing01_2);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing02_1);
				SetAnimSpeed(AllWeapons[mWeaponNameToIndex[w]].MeleeAttackAnimations.MeleeWeaponAirSwing02_2);
				
				foreach(MeleeWeaponSwing m in AllWeapons[mWeaponNameToIndex[w]].MeleeSwings)
				{
					foreach(WeaponAnimation anim in m.Anim_Pose)
					{
						SetAnimSpeed(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							SetAnimSpeed(s);
						}
					}
					foreach(WeaponAnimation anim in m.Anim_PreSwing)
					{
						SetAnimSpeed(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							SetAnimSpeed(s);
						}
					}
					foreach(WeaponAnimation anim in m.Anim_Swing)
					{
						SetAnimSpeed(anim.Anim);
						foreach(string s in anim.ConcurrentAnimations)
						{
							SetAnimSpeed(s);
						}
					}
				}
			}
		}
		
		#region Actor implmentation
		/// <summary>
		/// Order matters here: equipped weapons must be filtered before LoadAnims reads them, and
		/// clips must be loaded and the animation dictionary rebuilt before SetAnimationSpeed
		/// indexes them by name.
		/// </summary>
		protected override void Start() 
		{
				base.Start();
				
				mWeaponChangeRequestList = new List<WeaponChangeRequest>();
			
				mLoadedAnimations = new HashSet<string>();
			
				List<WeaponName> equippedWeaponsList = new List<WeaponName>();
				// Nada marks an empty slot and is dropped, so EquippedWeapons holds only real
				// weapons.
				for(int i = 0 ; i < DataManager.Instance.EquippedWeapons.Length ; i++)
				{
					if(DataManager.Instance.EquippedWeapons[i] != WeaponName.Nada)
					{
						equippedWeaponsList.Add(DataManager.Instance.EquippedWeapons[i]);
					}	
				}
				EquippedWeapons = equippedWeaponsList.ToArray();
				LoadAnims();
				ActorBA.RebuildAnimationDictionary();
				
				SetAnimationSpeed();
				
				if(mAmmoPanelContainer != null)
				{
					// The ammo label is taken from the resolution-specific object chosen under the
					// ammo panel.
					mAmmoLabel = mAmmoPanelContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
				}
				AmmoPanelAnimation();
				
				// mWeaponBeingUsed is reset before switching; SwitchWeapon runs after the ammo
				// panel was first shown.
				mWeaponBeingUsed = WeaponName.Nada;
				// The saved weapon is reused only if it is still equipped; otherwise the middle
				// slot is chosen, e.g. 5 weapons give index 2 and 4 weapons also give index 2.
				if(Array.Exists<WeaponName>(EquippedWeapons, delegate(WeaponName element) { return element.Equals(DataManager.Instance.WeaponBeingUsed); } )) 
				{
					SwitchWeapon(DataManager.Instance.WeaponBeingUsed);
				}
				else
				{
					SwitchWeapon(EquippedWeapons[EquippedWeapons.Length / 2]);
				}
				
				StartJob(Idle(),true,true,true);
				StartJob(WeaponIdleRunAnimations(),true,true,false);
				
				// If either energy value is zero or below, both are reset to 10 so the player
				// never starts exhausted.
				if(Energy <= 0 || VariableEnergy <= 0)
				{
						Energy = 10f;
						VariableEnergy = 10f;
				}

				// Recovery runs only while the variable energy is below the energy value.
				if(VariableEnergy < Energy)
				{
						StartJob(StartEnergyRecovery(),true,true,true);
				}
				
				mLastTimeMoved = Time.time;
				mArrowMovementAnim = mInGameGUIViewController.ArrowMovement.animation;
				if(mInGameGUIViewController.ShowMovementArrow)
				{
					StartArrowMovement();
				}
				
				// Bazooka must be present in AllWeapons, and its shooting object is looked up by
				// the tag stored in its firearm settings.
				AllWeapons[mWeaponNameToIndex[WeaponName.Bazooka]].FireArmAnimations.ShootingObject = GameObject.FindGameObjectWithTag(AllWeapons[mWeaponNameToIndex[WeaponName.Bazooka]].FireArmAnimations.ShootingObjectTag);
			
				// Passing false turns player-enemy collisions back on in case they were ignored.
				Physics.IgnoreLayerCollision(mPlayerLayer,mEnemyLayer,false);
				
				// UnloadEverything is registered to run when a level loads.
				God.Instance.LevelLoadingCallbacks += UnloadEverything;
		}
		#endregion
		
		/// <summary>
		/// Resets the idle timer and keeps the job id so the arrow job can be stopped later.
		/// </summary>
		public void StartArrowMovement()
		{
				mLastTimeMoved = Time.time;
				mArrowMovementJobId = StartJob(ShowMovementArrowCo(),true,true,false);
			
		}
	
    public bool IsMoving() 
		{
				return mIsMoving;
		}
	
		/// <summary>
		/// True only while attacking with the Katana or the Lightsaber.
		/// </summary>
		public bool IsMeleeMovingAttacking() 
		{
				return (mIsAttacking && mWeaponBeingUsed == WeaponName.Katana) || (mIsAttacking && mWeaponBeingUsed == WeaponName.Lightsaber);
		}
		
		/// <summary>
		/// Runs for a single frame. It restarts the blink job, first stopping any previous one so
		/// only one runs. It sets the state flags for standing still and plays the base and weapon
		/// idle poses. A firing continuous or press-and-release weapon also gets its idle shooting
		/// loop.
		/// </summary>
		private IEnumerator Idle() 
		{
				StopJob(mPlayerBlinkJobId);
				mPlayerBlinkJobId = StartJob(PlayerBlink(),true,true,false);
				
				if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
				{
					// The extra run loop of a continuous weapon is stopped so it does not keep
					// playing while standing.
					StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
				}
				
				mIsMoving = false;
				mIsIdling = true;
		
				mIsAttacking = false;
				mIsAirAttacking = false;
				
				mIsJumping = mIsJumpingHigher = false;
				
				if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmSingleShot || AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.Melee)
				{
						PlayAnimation(BaseIdle,PlayMode.StopSameLayer);
						PlayAnimation(mWeaponIdle,PlayMode.StopSameLayer);
				}
				else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot)
				{
						if(mIsFiring)
						{
								PlayAnimation(BaseIdle,PlayMode.StopSameLayer);
								PlayAnimation(mWeaponIdle,PlayMode.StopSameLayer);
								
								PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop,PlayMode.StopSameLayer);
						}	
						else
						{
								PlayAnimation(BaseIdle,PlayMode.StopSameLayer);
								PlayAnimation(mWeaponIdle,PlayMode.StopSameLayer);
						}
				}
				else if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmPressAndRelease)
				{
						if(mIsFiring)
						{
							PlayAnimation(BaseIdle,PlayMode.StopSameLayer);
							PlayAnimation(mWeaponIdle,PlayMode.StopSameLayer);
							
							PlayAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop,PlayMode.StopSameLayer);
						}
						else
						{
								PlayAnimation(BaseIdle,PlayMode.StopSameLayer);
								PlayAnimation(mWeaponIdle,PlayMode.StopSameLayer);
						}
				}
				
				// Queued weapon changes are applied only when not firing and not already
				// processing one.
				if(!mIsProcessingWeaponChangeRequest && !mIsFiring)
				{
					ProcessWeaponChangeRequest();
				}
		
				yield return null;
		}
	
		/// <summary>
		/// Never finishes by itself; it runs every frame until stopped through StopJob or
		/// StopAllJobs.
		/// </summary>
		private IEnumerator Moving() 
		{
				if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].WType == WeaponType.FirearmContinuousShot) 
				{
						StopAnimation(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.IdleShootingBaseLoop);
						
						if(!mIsFiring) 
						{
								// When not firing, the continuous weapon's extra run loop is
								// played, but only if one is defined.
								if(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop != string.Empty)
								{
										mAnimation.Play(AllWeapons[mWeaponNameToIndex[mWeaponBeingUsed]].FireArmAnimations.AdditionalRunBaseLoop);
								}
						}
				}
				
				mAnimRunJobId = StartJob(AnimRun(),true,true,true);
				
				mIsIdling = false;
				mIsMoving = true;
				
				mLastTimePuffing = Time.time;
				mStartedPuffing = false;
				
				if(!mIsProcessingWeaponChangeRequest && !mIsFiring) 
				{
						ProcessWeaponChangeRequest();
				}
		
				while(true) 
				{
						SetPlayerOrientation();
								
						Vector3 totalSpeed = new Vector3();
						// Direction comes from DragSpin.TargetAngle: 0 degrees moves only along +z
						// by Speed.z times the frame time, and 90 degrees moves only along -x. The
						// constant -0.1 on y keeps pressing the controller down.
						totalSpeed.x = Speed.x * Time.deltaTime * -Mathf.Sin(DragSpin.TargetAngle * Mathf.Deg2Rad);
						totalSpeed.y = -0.1f;
						totalSpeed.z = Speed.z * Time.deltaTime * Mathf.Cos(DragSpin.TargetAngle * Mathf.Deg2Rad);
						totalSpeed = ClampMove(totalSpeed, false);
			
						mController.Move(totalSpeed);
						
						// Breath plays once after more than 2 seconds of moving without firing and
						// without the Bowl. Once started, or while firing or holding the Bowl, the
						// timer keeps resetting. It cannot replay until Moving restarts and clears
						// mStartedPuffing.
						if(!mStartedPuffing && mWeaponBeingUsed != WeaponName.Bowl && !mIsFiring)
						{
							if((Time.time - mLastTimePuffing) > 2f)
							{
								mStartedPuffing = true;
								PlayAnimation(Breath,PlayMode.StopSameLayer);
							}	
						}
						else
						{
							mLastTimePuffing = Time.time;
						}
						
						// Only a positive x step counts as moving here; with positive Speed.x that
						// needs a negative sine, e.g. 270 degrees, while moving at 90 degrees does
						// not reset mLastTimeMoved or hide the arrow.
						if(totalSpeed.x > 0)
						{
							mLastTimeMoved = Time.time;
							if(mShowingArrow)
							{
								HideMovementArrow();
							}
						}
						
						yield return null;
				}
		}

		#endregion
}
