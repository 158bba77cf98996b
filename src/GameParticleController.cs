/*
 * Spawns, places and times the player's visual effects: weapon trails and ejected shells, blood
 * splats and drops, hit sparks and explosions, the plasma ball, the level-up particles and
 * floating HUD text. Awake looks up the player's weapon bones and parents the persistent
 * per-weapon emitters to them at inspector offsets. The firing methods then choose left or right
 * emitters from the sign of the player's localScale.x. Short-lived effects are taken from
 * ObjectPoolController and handed back by DestroyGo jobs after fixed delays. Looping effects run
 * as jobs whose ids are kept in fields, so the matching Stop methods can cancel them.
 * UnloadEverything destroys the pooled effect instances outright.
 */
using UnityEngine;
using System.Collections;

public class GameParticleController: Entity {
	#region INSTANCE

	static GameParticleController mInstance;

	/// <summary>
	/// Lazy scene lookup. The first access searches the scene with FindObjectOfType and caches the
	/// result. If no controller exists, it prints a message and returns null, and every later
	/// access searches again because the cache is still null.
	/// </summary>
	public static GameParticleController Instance {
		get {
			if(mInstance == null) {
				mInstance = FindObjectOfType(typeof(GameParticleController)) as GameParticleController;
				if(mInstance == null) {
					print("A Game Particle Controller needs to exist in the scene.");
				}
			}
			
			return mInstance;
		}
	}

	#endregion

	#region UNLOAD
	
	/// <summary>
	/// For each pooled effect prefab this class spawns, fetches every poolable instance and
	/// destroys its GameObject with Unity's Destroy rather than ObjectPoolController.Destroy. The
	/// prefabs covered are melee hit, bills, love hit, critical hit, every BloodSplats entry,
	/// shockwave, both bazooka smokes, sparks and explosion. The plasma prefabs are not included.
	/// </summary>
	public void UnloadEverything() {
		PoolableObject[] meleeHitPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.MeleeHitPrefab, true);
		foreach(PoolableObject poolableObject in meleeHitPoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] billsPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.BillsPrefab, true);
		foreach(PoolableObject poolableObject in billsPoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] loveHitPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.LoveHitPrefab, true);
		foreach(PoolableObject poolableObject in loveHitPoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] criticalHitPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.CriticalHitPrefab, true);
		foreach(PoolableObject poolableObject in criticalHitPoolables) {
			Destroy(poolableObject.gameObject);
		}
		// BloodSplats is an array of prefabs, so each entry has its own pool and needs its own
		// query.
		for(int i = 0; i < this.BloodSplats.Length; ++i) {
			PoolableObject[] bloodSplatPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.BloodSplats[i], true);
			foreach(PoolableObject poolableObject in bloodSplatPoolables) {
				Destroy(poolableObject.gameObject);
			}
		}
		PoolableObject[] shockwavePoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.Shockwave, true);
		foreach(PoolableObject poolableObject in shockwavePoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] bazookaRightSmokePoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.BazookaBackRightSmoke, true);
		foreach(PoolableObject poolableObject in bazookaRightSmokePoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] bazookaLeftSmokePoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.BazookaBackLeftSmoke, true);
		foreach(PoolableObject poolableObject in bazookaLeftSmokePoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] sparksPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.SparksPrefab, true);
		foreach(PoolableObject poolableObject in sparksPoolables) {
			Destroy(poolableObject.gameObject);
		}
		PoolableObject[] explosionPoolables = ObjectPoolController.GetAllPoolableObjectsOfMyKind(this.ExplosionPrefab, true);
		foreach(PoolableObject poolableObject in explosionPoolables) {
			Destroy(poolableObject.gameObject);
		}
	}
	
	#endregion
	
	#region POSITION VARIABLES

	/// <summary>
	/// Cached in Awake from the object tagged "Player". Its localScale.x is compared with -1 and +1
	/// throughout the file to decide which side an effect uses.
	/// </summary>
	Transform mPlayerTransform;
	Transform mPlayerTextTransform;
	/// <summary>
	/// Weapon bones found by path under the player. Trails, plasma effects and shockwaves attach to
	/// the front bone, shells and bazooka smoke attach to the back bone, and shotgun trails attach
	/// to the glow bone.
	/// </summary>
	Transform mFirearmTip;
	Transform mFirearmBack;
	Transform mShotgunTip;

	#endregion

	#region SPRITE BLOOD OBJECTS
	
	/// <summary>
	/// Sprite splat prefabs. Splat and Squirt pick one at random, so the array needs at least one
	/// entry.
	/// </summary>
	public GameObject[] BloodSplats;

	#endregion
	
	#region PARTICLE EMITTER BLOOD OBJECT
	
	/// <summary>
	/// A single shared emitter. Blood drops are emitted into it as hand-built particles, and their
	/// colour, size and lifetime are copied from its start settings.
	/// </summary>
	public ParticleSystem BloodDropEmitter;

	#endregion
	
	#region MACHINE GUN OBJECTS

	public GameObject MachinegunTrailEmitterLeft;
	Transform mMachinegunTrailEmitterLeftTransform;
	ParticleSystem mMachineGunTrailPSLeft;	
	public Vector3 MachinegunTrailOffsetLeft;
	public GameObject MachinegunTrailEmitterRight;
	Transform mMachinegunTrailEmitterRightTransform;
	ParticleSystem mMachineGunTrailPSRight;	
	public Vector3 MachinegunTrailOffsetRight;
	public GameObject MachinegunShellEmitterRight;
	Transform mMachineGunShellEmitterRightTransform;
	ParticleSystem mMachineGunShellPSRight;	
	public Vector3 MachineGunShellRightOffset;
	public GameObject MachinegunShellEmitterLeft;
	Transform mMachineGunShellEmitterLeftTransform;
	ParticleSystem mMachineGunShellPSLeft;	
	public Vector3 MachineGunShellLeftOffset;

	#endregion

	#region MINI GUN OBJECTS
	
	public GameObject MinigunTrailEmitterLeft;
	Transform mMinigunTrailEmitterLeftTransform;
	ParticleSystem mMinigunTrailPSLeft;	
	public Vector3 MinigunTrailOffsetLeft;
	public GameObject MinigunTrailEmitterRight;
	Transform mMinigunTrailEmitterRightTransform;
	ParticleSystem mMinigunTrailPSRight;	
	public Vector3 MinigunTrailOffsetRight;
	public GameObject MinigunShellEmitterRight;
	Transform mMinigunShellEmitterRightTransform;
	ParticleSystem mMinigunShellPSRight;	
	public Vector3 MinigunShellRightOffset;
	public GameObject MinigunShellEmitterLeft;
	Transform mMinigunShellEmitterLeftTransform;
	ParticleSystem mMinigunShellPSLeft;	
	public Vector3 MinigunShellLeftOffset;
	
	#endregion

	#region REVOLVER OBJECTS
	
	public GameObject RevolverTrailEmitterLeft;
	Transform mRevolverTrailEmitterLeftTransform;
	ParticleSystem mRevolverTrailPSLeft;	
	public Vector3 RevolverTrailOffsetLeft;
	public GameObject RevolverTrailEmitterRight;
	Transform mRevolverTrailEmitterRightTransform;
	ParticleSystem mRevolverTrailPSRight;	
	public Vector3 RevolverTrailOffsetRight;
	public GameObject RevolverShellEmitterRight;
	Transform mRevolverShellEmitterRightTransform;
	ParticleSystem mRevolverShellPSRight;	
	public Vector3 RevolverShellRightOffset;
	public GameObject RevolverShellEmitterLeft;
	Transform mRevolverShellEmitterLeftTransform;
	ParticleSystem mRevolverShellPSLeft;	
	public Vector3 RevolverShellLeftOffset;
	
	#endregion

	#region PISTOL OBJECTS
	
	public GameObject PistolTrailEmitterLeft;
	Transform mPistolTrailEmitterLeftTransform;
	ParticleSystem mPistolTrailPSLeft;	
	public Vector3 PistolTrailOffsetLeft;
	public GameObject PistolTrailEmitterRight;
	Transform mPistolTrailEmitterRightTransform;
	ParticleSystem mPistolTrailPSRight;	
	public Vector3 PistolTrailOffsetRight;
	public GameObject PistolShellEmitterRight;
	Transform mPistolShellEmitterRightTransform;
	ParticleSystem mPistolShellPSRight;	
	public Vector3 PistolShellRightOffset;
	public GameObject PistolShellEmitterLeft;
	Transform mPistolShellEmitterLeftTransform;
	ParticleSystem mPistolShellPSLeft;	
	public Vector3 PistolShellLeftOffset;
	
	#endregion

	#region SHOT GUN OBJECTS
	
	public GameObject ShotgunTrailsLeftContainer;
	public Vector3 ShotgunTrailsLeftOffset;
	Transform mShotgunTrailsLeftContainerTransform;
	/// <summary>
	/// Assigned in the inspector rather than looked up in Awake. ShotgunBlast emits one particle
	/// from each system in the array that matches the facing.
	/// </summary>
	public ParticleSystem[] ShotgunTrailsPSLeft;
	public GameObject ShotgunTrailsRightContainer;
	public Vector3 ShotgunTrailsRightOffset;
	Transform mShotgunTrailsRightContainerTransform;
	public ParticleSystem[] ShotgunTrailsPSRight;
	public GameObject ShotgunShellEmitterRight;
	Transform mShotgunShellEmitterRightTransform;
	ParticleSystem mShotgunShellPSRight;	
	public Vector3 ShotgunShellRightOffset;
	public GameObject ShotgunShellEmitterLeft;
	Transform mShotgunShellEmitterLeftTransform;
	ParticleSystem mShotgunShellPSLeft;
	public Vector3 ShotgunShellLeftOffset;
	
	#endregion
	
	#region SHOCK WAVE OBJECTS
	
	public GameObject Shockwave;
	public Vector3 ShockwaveOffsetLeft;
	public Vector3 ShockwaveOffsetRight;
	/// <summary>
	/// The most recently spawned bird shockwave instance. BirdShockwaveStopCo reads it to slow down
	/// and release that instance.
	/// </summary>
	GameObject mBirdShockwave;
	/// <summary>
	/// Job id returned by StartJob, so BirdShockwaveStop can cancel a running BirdShockwaveCo. It
	/// starts at -1 before any job has run.
	/// </summary>
	long mShockwaveJobId = -1;
	/// <summary>
	/// True from the moment a shockwave starts until 2.1 s later, or until BirdShockwaveStop runs,
	/// whichever comes first. Other code can read it.
	/// </summary>
	public bool DoingBirdShockWave = false;

	#endregion
	
	#region PLASMA GUN OBJECTS
	
	public GameObject PlasmagunBall;
	public Vector3 PlasmagunBallOffset;
	public GameObject PlasmagunBallAndRay;
	public Vector3 PlasmagunBallAndRayOffset;
	GameObject mPlasmagunBall;
	GameObject mPlasmagunBallAndRay;
	long mGrowBallJobId = -1;
	/// <summary>
	/// Records which plasma variant PlasmagunBallLoop spawned last, so StopBallLoopCo releases the
	/// matching object.
	/// </summary>
	bool mIsRay = false;
	/// <summary>
	/// The emitter GrowBall is currently resizing, together with its original sizes in the two
	/// fields below. StopBallLoopCo uses them to restore the sizes if the grow is cancelled partway
	/// through.
	/// </summary>
	ParticleEmitter mGrowEmitter;
	float mGrowMinSize;
	float mGrowMaxSize;
	
	#endregion
	
	#region BAZOOKA OBJECTS
	
	public GameObject BazookaBackLeftSmoke;
	public Vector3 BazookaBackLeftSmokeOffset;
	public GameObject BazookaBackRightSmoke;
	public Vector3 BazookaBackRightSmokeOffset;

	#endregion
	
	#region MELEE OBJECTS

	public GameObject SparksPrefab;
	public GameObject ExplosionPrefab;
	public Vector3 ExplosionOffset;	
	public GameObject MeleeHitPrefab;
	public GameObject LoveHitPrefab;
	public GameObject CriticalHitPrefab;
	public GameObject BillsPrefab;

	#endregion

	#region LEVEL UP OBJECT
	
	public GameObject LevelUpPS;
	Transform mLevelUpPSTransform;

	#endregion
	
	#region SCREEN TEXT OBJECTS
	public GameObject ScreenTextPrefab;
	public GameObject ScreenTextLevelUpPrefab;
	/// <summary>
	/// Holds only the HUD text created by the latest ShowScreenText or ShowScreenTextLevelUp call.
	/// Each call overwrites it.
	/// </summary>
	HUDText mText;
	/// <summary>
	/// A single money label created once in Start and reused by every ShowPlayerMoney call.
	/// </summary>
	GameObject mPlayerMoneyGO;
	HUDText mPlayerMoneyHUDText;
	#endregion
	
	#region JOB ID

	/// <summary>
	/// Ids of the running trail loops. The Start and Stop methods pass them to StopJob so that at
	/// most one loop per weapon is tracked.
	/// </summary>
	long mMachinegunTrailJobId = -1;
	long mMinigunTrailJobId = -1;
	long mAllDeactivateJobId = -1;
	#endregion

	#region UNITY
	protected override void Awake() {
		base.Awake();

		// Requires a GameObject tagged "Player" with the child paths below. Transform.Find returns
		// null for a missing path, and the position reads that follow would then fail.
		mPlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		mPlayerTextTransform = mPlayerTransform.Find("Text");
		mFirearmTip = mPlayerTransform.Find("Frank/Root/Motion/Everything/Weapon front");
		mShotgunTip = mPlayerTransform.Find("Frank/Root/Motion/Everything/Upper part/Left arm/Weapon/WeaponGlow");
		mFirearmBack = mPlayerTransform.Find("Frank/Root/Motion/Everything/Weapon back");

		// Each emitter is placed in world space at bone position plus offset, then parented.
		// Parenting keeps the world position, so the offset becomes a local position measured
		// while the player has the scale set just before. Flipping the scale later mirrors the
		// emitter with the bone.
		mMachinegunTrailEmitterLeftTransform = MachinegunTrailEmitterLeft.transform;
		mMachinegunTrailEmitterRightTransform = MachinegunTrailEmitterRight.transform;
		mMachineGunShellEmitterLeftTransform = MachinegunShellEmitterLeft.transform;
		mMachineGunShellEmitterRightTransform = MachinegunShellEmitterRight.transform;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// LEFT
		mMachinegunTrailEmitterLeftTransform.position = mFirearmTip.position + MachinegunTrailOffsetLeft;
		// The order of steps matters here. The left trail, left shell and right trail are placed
		// while the scale is -1, and the right shell is placed after switching to +1.
		mMachinegunTrailEmitterLeftTransform.parent = mFirearmTip;
		mMachineGunShellEmitterLeftTransform.position = mFirearmBack.position + MachineGunShellLeftOffset;
		mMachineGunShellEmitterLeftTransform.parent = mFirearmBack;
		// RIGHT
		mMachinegunTrailEmitterRightTransform.position = mFirearmTip.position + MachinegunTrailOffsetRight;
		mMachinegunTrailEmitterRightTransform.parent = mFirearmTip;
		// set right
		mPlayerTransform.localScale = new Vector3(1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mMachineGunShellEmitterRightTransform.position = mFirearmBack.position + MachineGunShellRightOffset;
		mMachineGunShellEmitterRightTransform.parent = mFirearmBack;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// The ParticleSystem references are cached once here so the firing code can call Emit
		// without looking up components each shot.
		mMachineGunTrailPSLeft = MachinegunTrailEmitterLeft.GetComponent<ParticleSystem>();
		mMachineGunTrailPSRight = MachinegunTrailEmitterRight.GetComponent<ParticleSystem>();
		mMachineGunShellPSLeft = MachinegunShellEmitterLeft.GetComponent<ParticleSystem>();
		mMachineGunShellPSRight = MachinegunShellEmitterRight.GetComponent<ParticleSystem>();

		mMinigunTrailEmitterLeftTransform = MinigunTrailEmitterLeft.transform;
		mMinigunTrailEmitterRightTransform = MinigunTrailEmitterRight.transform;
		mMinigunShellEmitterLeftTransform = MinigunShellEmitterLeft.transform;
		mMinigunShellEmitterRightTransform = MinigunShellEmitterRight.transform;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// LEFT
		mMinigunTrailEmitterLeftTransform.position = mFirearmTip.position + MinigunTrailOffsetLeft;
		mMinigunTrailEmitterLeftTransform.parent = mFirearmTip;
		mMinigunShellEmitterLeftTransform.position = mFirearmBack.position + MinigunShellLeftOffset;
		mMinigunShellEmitterLeftTransform.parent = mFirearmBack;
		// RIGHT
		mMinigunTrailEmitterRightTransform.position = mFirearmTip.position + MinigunTrailOffsetRight;
		mMinigunTrailEmitterRightTransform.parent = mFirearmTip;
		// set right
		mPlayerTransform.localScale = new Vector3(1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mMinigunShellEmitterRightTransform.position = mFirearmBack.position + MinigunShellRightOffset;
		mMinigunShellEmitterRightTransform.parent = mFirearmBack;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mMinigunTrailPSLeft = MinigunTrailEmitterLeft.GetComponent<ParticleSystem>();
		mMinigunTrailPSRight = MinigunTrailEmitterRight.GetComponent<ParticleSystem>();
		mMinigunShellPSLeft = MinigunShellEmitterLeft.GetComponent<ParticleSystem>();
		mMinigunShellPSRight = MinigunShellEmitterRight.GetComponent<ParticleSystem>();
		
		mRevolverTrailEmitterLeftTransform = RevolverTrailEmitterLeft.transform;
		mRevolverTrailEmitterRightTransform = RevolverTrailEmitterRight.transform;
		mRevolverShellEmitterLeftTransform = RevolverShellEmitterLeft.transform;
		mRevolverShellEmitterRightTransform = RevolverShellEmitterRight.transform;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// LEFT
		mRevolverTrailEmitterLeftTransform.position = mFirearmTip.position + RevolverTrailOffsetLeft;
		mRevolverTrailEmitterLeftTransform.parent = mFirearmTip;
		mRevolverShellEmitterLeftTransform.position = mFirearmBack.position + RevolverShellLeftOffset;
		mRevolverShellEmitterLeftTransform.parent = mFirearmBack;
		// RIGHT
		mRevolverTrailEmitterRightTransform.position = mFirearmTip.position + RevolverTrailOffsetRight;
		mRevolverTrailEmitterRightTransform.parent = mFirearmTip;
		// set right
		mPlayerTransform.localScale = new Vector3(1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mRevolverShellEmitterRightTransform.position = mFirearmBack.position + RevolverShellRightOffset;
		mRevolverShellEmitterRightTransform.parent = mFirearmBack;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mRevolverTrailPSLeft = RevolverTrailEmitterLeft.GetComponent<ParticleSystem>();
		mRevolverTrailPSRight = RevolverTrailEmitterRight.GetComponent<ParticleSystem>();
		mRevolverShellPSLeft = RevolverShellEmitterLeft.GetComponent<ParticleSystem>();
		mRevolverShellPSRight = RevolverShellEmitterRight.GetComponent<ParticleSystem>();

		mPistolTrailEmitterLeftTransform = PistolTrailEmitterLeft.transform;
		mPistolTrailEmitterRightTransform = PistolTrailEmitterRight.transform;
		mPistolShellEmitterLeftTransform = PistolShellEmitterLeft.transform;
		mPistolShellEmitterRightTransform = PistolShellEmitterRight.transform;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// LEFT
		mPistolTrailEmitterLeftTransform.position = mFirearmTip.position + PistolTrailOffsetLeft;
		mPistolTrailEmitterLeftTransform.parent = mFirearmTip;
		mPistolShellEmitterLeftTransform.position = mFirearmBack.position + PistolShellLeftOffset;
		mPistolShellEmitterLeftTransform.parent = mFirearmBack;
		// RIGHT
		mPistolTrailEmitterRightTransform.position = mFirearmTip.position + PistolTrailOffsetRight;
		mPistolTrailEmitterRightTransform.parent = mFirearmTip;
		// set right
		mPlayerTransform.localScale = new Vector3(1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mPistolShellEmitterRightTransform.position = mFirearmBack.position + PistolShellRightOffset;
		mPistolShellEmitterRightTransform.parent = mFirearmBack;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mPistolTrailPSLeft = PistolTrailEmitterLeft.GetComponent<ParticleSystem>();
		mPistolTrailPSRight = PistolTrailEmitterRight.GetComponent<ParticleSystem>();
		mPistolShellPSLeft = PistolShellEmitterLeft.GetComponent<ParticleSystem>();
		mPistolShellPSRight = PistolShellEmitterRight.GetComponent<ParticleSystem>();

		// The shotgun trail containers attach to the glow bone, not the weapon tip. They are
		// placed with the player's x scale still at -1 from the previous block.
		mShotgunTrailsLeftContainerTransform = ShotgunTrailsLeftContainer.transform;
		mShotgunTrailsRightContainerTransform = ShotgunTrailsRightContainer.transform;
		// LEFT
		mShotgunTrailsLeftContainerTransform.position = mShotgunTip.position + ShotgunTrailsLeftOffset;
		mShotgunTrailsLeftContainerTransform.parent = mShotgunTip;
		// RIGHT
		mShotgunTrailsRightContainerTransform.position = mShotgunTip.position + ShotgunTrailsRightOffset;
		mShotgunTrailsRightContainerTransform.parent = mShotgunTip;

		mShotgunShellEmitterLeftTransform = ShotgunShellEmitterLeft.transform;
		mShotgunShellEmitterRightTransform = ShotgunShellEmitterRight.transform;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		// LEFT
		mShotgunShellEmitterLeftTransform.position = mFirearmBack.position + ShotgunShellLeftOffset;
		mShotgunShellEmitterLeftTransform.parent = mFirearmBack;
		// RIGHT
		// set right
		mPlayerTransform.localScale = new Vector3(1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mShotgunShellEmitterRightTransform.position = mFirearmBack.position + ShotgunShellRightOffset;
		mShotgunShellEmitterRightTransform.parent = mFirearmBack;
		// set right
		mPlayerTransform.localScale = new Vector3(-1, mPlayerTransform.localScale.y,
		                                            mPlayerTransform.localScale.z);
		mShotgunShellPSLeft = ShotgunShellEmitterLeft.GetComponent<ParticleSystem>();
		mShotgunShellPSRight = ShotgunShellEmitterRight.GetComponent<ParticleSystem>();

		// LevelUpPS is a single persistent object. LevelUp reparents and replays it rather than
		// spawning a new instance each time.
		mLevelUpPSTransform = LevelUpPS.transform;
	}

	protected override void Start() {
		base.Start();

		// This runs in Start, so ShowPlayerMoney must not be called before Start has run.
		// HUDRoot.go is the parent for every HUD text in this class.
		mPlayerMoneyGO = NGUITools.AddChild(HUDRoot.go, ScreenTextPrefab);
		mPlayerMoneyHUDText = mPlayerMoneyGO.GetComponentInChildren<HUDText>();
	}
	#endregion
	
	#region SCREEN TEXT

	// o can be a string or label or hud text color label
	public void ShowScreenText(System.Object o, Color c, float time, Transform trans, bool combine = false) {
		// Each call creates a new HUD text object that follows trans. Its ObjectDestroyer is given
		// a TimeToDestroy of 3 s, and the text, colour, time and combine flag are passed on to
		// HUDText.Add.
		GameObject go = NGUITools.AddChild(HUDRoot.go, ScreenTextPrefab);
		mText = go.GetComponentInChildren<HUDText>();
		UIFollowTarget follow = go.AddComponent<UIFollowTarget>();
		follow.target = trans;
		ObjectDestroyer objectDestroyer = go.AddComponent<ObjectDestroyer>();
		objectDestroyer.TimeToDestroy = 3f;
		mText.Add(o, c, time, combine);
	}
	/// <summary>
	/// Reuses the single money label from Start. A UIFollowTarget is added only on the first call,
	/// so the trans passed then stays the target for all later calls.
	/// </summary>
	public void ShowPlayerMoney(System.Object o, Color c, float time, Transform trans) {
		if(mPlayerMoneyGO.GetComponent<UIFollowTarget>() == null) {
			UIFollowTarget follow = mPlayerMoneyGO.AddComponent<UIFollowTarget>();
			follow.target = trans;
		}
		mPlayerMoneyHUDText.Add(o, c, time, false);
	}
	/// <summary>
	/// Same pattern as ShowScreenText, but it uses the level-up prefab and always follows the
	/// player's "Text" child.
	/// </summary>
	public void ShowScreenTextLevelUp() {
		GameObject go = NGUITools.AddChild(HUDRoot.go, ScreenTextLevelUpPrefab);
		mText = go.GetComponentInChildren<HUDText>();
		UIFollowTarget follow = go.AddComponent<UIFollowTarget>();
		follow.target = mPlayerTextTransform;
		ObjectDestroyer objectDestroyer = go.AddComponent<ObjectDestroyer>();
		objectDestroyer.TimeToDestroy = 3f;
		mText.Add("LEVEL UP!", Color.white, 0f, false);
	}

	#endregion

	#region BLOOD

	/// <summary>
	/// When parent is given, pos is a local point that TransformPoint converts to world space;
	/// otherwise pos is already in world space. One random splat sprite plays there and is
	/// parented, then a burst of drops is emitted into BloodDropEmitter.
	/// </summary>
	public void Splat(float minXForce, float maxXForce, float minYForce, float maxYForce, 
	                  int minParticles, int maxParticles,
	                  Vector3 pos, Transform parent, 
	                  bool inCartoonPlane) {
		// spawn first splat first
		Vector3 posHit = Vector3.zero;
		if(parent != null) {
			posHit = parent.TransformPoint(pos);
		}
		else {
			posHit = pos;
		}

		// Integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1 and
		// every splat can be chosen.
		GameObject bloodSplat = ObjectPoolController.Instantiate(BloodSplats[Random.Range(0, BloodSplats.Length)],
		                                                         posHit,
		                                                         Quaternion.identity);

		if(bloodSplat != null) {
			tk2dAnimatedSprite sprite = bloodSplat.GetComponent<tk2dAnimatedSprite>();
			sprite.Play();
			bloodSplat.transform.parent = parent;
			// The splat is released after one play of its current clip, timed as frame count
			// divided by fps. For example, 24 frames at 12 fps gives 2 s.
			StartJob(this.DestroyGo(bloodSplat, 
			                        sprite.CurrentClip.frames.Length / sprite.CurrentClip.fps),
			         true, true, true);
		}

		// Adding 1 makes the integer range include maxParticles. With 3 and 5 the count is 3, 4 or
		// 5.
		int numParticles = Random.Range(minParticles, maxParticles + 1);
		for(int i = 0; i < numParticles; ++i) {
			ParticleSystem.Particle p;
			p = new ParticleSystem.Particle();

			
			p.angularVelocity = 0;
			p.color = BloodDropEmitter.startColor;
			p.lifetime = BloodDropEmitter.startLifetime;
			if(parent != null) {
				p.position = parent.TransformPoint(pos);
			}
			else {
				p.position = pos;
			}
			// Each drop gets its own random seed, so drops emitted at the same moment do not
			// animate identically.
			p.randomSeed = (uint)Random.Range(0, int.MaxValue);
			p.rotation = 0;
			p.size = BloodDropEmitter.startSize;
			p.startLifetime = BloodDropEmitter.startLifetime;
			// X and Y velocities are drawn from the caller's ranges. Z is drawn from a fixed range
			// from -0.3 to 0.65.
			p.velocity =  new Vector3(Random.Range(minXForce, maxXForce),
			                          Random.Range(minYForce, maxYForce),
			                          Random.Range(-0.3f, 0.65f));
				
			BloodDropEmitter.Emit(p);
		}

	}

	/// <summary>
	/// Optionally plays the same initial splat as Splat, then starts SquirtCo to keep emitting
	/// drops in timed bursts for emitTime seconds.
	/// </summary>
	public void Squirt(bool initialSplat, float minXForce, float maxXForce, float minYForce, float maxYForce,
	                   int minParticles, int maxParticles, float emissionRate,
	                   float emitTime, Vector3 pos, Transform parent) {
		// spawn first splat first
		if(initialSplat) {
			Vector3 posHit = Vector3.zero;
			if(parent != null) {
				posHit = parent.TransformPoint(pos);
			}
			else {
				posHit = pos;
			}
			
			GameObject bloodSplat = ObjectPoolController.Instantiate(BloodSplats[Random.Range(0, BloodSplats.Length)],
			                                                         posHit,
			                                                         Quaternion.identity);
			
			if(bloodSplat != null) {
				tk2dAnimatedSprite sprite = bloodSplat.GetComponent<tk2dAnimatedSprite>();
				sprite.Play();
				bloodSplat.transform.parent = parent;
				StartJob(this.DestroyGo(bloodSplat, 
				                        sprite.CurrentClip.frames.Length / sprite.CurrentClip.fps),
				         true, true, true);
			}
		}
		StartJob(SquirtCo(minXForce, maxXForce, minYForce, maxYForce, minParticles, maxParticles, emissionRate, emitTime, pos, parent),
		         true, true, true);
	}

	/// <summary>
	/// Emits a burst, waits 1/emissionRate seconds, and repeats while Time.time is before the end
	/// time. For example, an emissionRate of 20 gives a burst every 0.05 s. An emitTime of zero or
	/// less emits nothing. The position is recomputed on every burst, so drops follow a moving
	/// parent.
	/// </summary>
	IEnumerator SquirtCo(float minXForce, float maxXForce, float minYForce, float maxYForce,
	                     int minParticles, float maxParticles, float emissionRate, 
	                     float emitTime, Vector3 pos, Transform parent) {

		float endTime = Time.time + emitTime;
		float delay = 1 / emissionRate;

		while(Time.time < endTime) {
			// maxParticles is a float here, so the float overload of Random.Range is used and the
			// cast truncates the result. With 2 and 4, a draw of 3.7 gives 3 drops.
			int numParticles = (int)Random.Range(minParticles, maxParticles + 1);
			for(int i = 0; i < numParticles; ++i) {
				ParticleSystem.Particle p;
				p = new ParticleSystem.Particle();
				
				
				p.angularVelocity = 0;
				p.color = BloodDropEmitter.startColor;
				p.lifetime = BloodDropEmitter.startLifetime;
				if(parent != null) {
					p.position = parent.TransformPoint(pos);
				}
				else {
					p.position = pos;
				}
				p.randomSeed = (uint)Random.Range(0, int.MaxValue);
				p.rotation = 0;
				p.size = BloodDropEmitter.startSize;
				p.startLifetime = BloodDropEmitter.startLifetime;
				p.velocity =  new Vector3(Random.Range(minXForce, maxXForce),
				                          Random.Range(minYForce, maxYForce),
				                          Random.Range(-0.3f, 0.65f));
				
				BloodDropEmitter.Emit(p);
			}
			yield return new WaitForSeconds(delay);
		}

		yield return null;
	}
	#endregion

	#region FIRE ARMS

	/// <summary>
	/// Exactly -1 selects the left shell emitter. Any other x scale, including +1, falls through to
	/// the right one. The emitter is activated if needed before emitting a single shell.
	/// </summary>
	public void ShotgunShell() {
		if(mPlayerTransform.localScale.x == -1) {
			if(!ShotgunShellEmitterLeft.activeSelf) {
				ShotgunShellEmitterLeft.SetActive(true);
			}
			mShotgunShellPSLeft.Emit(1);
		}
		else {
			if(!ShotgunShellEmitterRight.activeSelf) {
				ShotgunShellEmitterRight.SetActive(true);
			}
			mShotgunShellPSRight.Emit(1);
		}
	}
	/// <summary>
	/// Resets both containers' world rotation to zero before emitting, so the trails fire level
	/// whatever the bone's current rotation is. With the scale at -1, the right-hand trail systems
	/// fire.
	/// </summary>
	public void ShotgunBlast() {
		mShotgunTrailsLeftContainerTransform.eulerAngles = Vector3.zero;
		mShotgunTrailsRightContainerTransform.eulerAngles = Vector3.zero;
		
		if(mPlayerTransform.localScale.x == -1) {
			for(int i = 0; i < this.ShotgunTrailsPSRight.Length; ++i) {
				if(!ShotgunTrailsPSRight[i].gameObject.activeSelf) {
					ShotgunTrailsPSRight[i].gameObject.SetActive(true);
				}
				ShotgunTrailsPSRight[i].Emit(1);
			}
		}
		else {
			for(int i = 0; i < this.ShotgunTrailsPSLeft.Length; ++i) {
				if(!ShotgunTrailsPSLeft[i].gameObject.activeSelf) {
					ShotgunTrailsPSLeft[i].gameObject.SetActive(true);
				}
				ShotgunTrailsPSLeft[i].Emit(1);
			}
		}
	}
	/// <summary>
	/// Trail and shell come from opposite sides. At -1 the right trail and the left shell emit, and
	/// at any other scale the left trail and the right shell emit. PistolBlast follows the same
	/// pattern.
	/// </summary>
	public void RevolverBlast() {
		if(mPlayerTransform.localScale.x == -1) {
			if(!RevolverTrailEmitterRight.activeSelf) {
				RevolverTrailEmitterRight.SetActive(true);
			}
			mRevolverTrailPSRight.Emit(1);
			if(!RevolverShellEmitterLeft.activeSelf) {
				RevolverShellEmitterLeft.SetActive(true);
			}
			mRevolverShellPSLeft.Emit(1);
		}
		else {
			if(!RevolverTrailEmitterLeft.activeSelf) {
				RevolverTrailEmitterLeft.SetActive(true);
			}
			mRevolverTrailPSLeft.Emit(1);
			if(!RevolverShellEmitterRight.activeSelf) {
				RevolverShellEmitterRight.SetActive(true);
			}
			mRevolverShellPSRight.Emit(1);
		}
	}
	public void PistolBlast() {
		if(mPlayerTransform.localScale.x == -1) {
			if(!PistolTrailEmitterRight.activeSelf) {
				PistolTrailEmitterRight.SetActive(true);
			}
			mPistolTrailPSRight.Emit(1);
			if(!PistolShellEmitterLeft.activeSelf) {
				PistolShellEmitterLeft.SetActive(true);
			}
			mPistolShellPSLeft.Emit(1);
		}
		else {
			if(!PistolTrailEmitterLeft.activeSelf) {
				PistolTrailEmitterLeft.SetActive(true);
			}
			mPistolTrailPSLeft.Emit(1);
			if(!PistolShellEmitterRight.activeSelf) {
				PistolShellEmitterRight.SetActive(true);
			}
			mPistolShellPSRight.Emit(1);
		}
	}

	/// <summary>
	/// Keeps the job id so BirdShockwaveStop can cancel the timeline below.
	/// </summary>
	public void BirdShockwave() {
		mShockwaveJobId = StartJob(BirdShockwaveCo(),
		                           true, true, true);
	}

	/// <summary>
	/// Timeline: spawn on the front bone with the offset chosen by facing, then stop emitting at
	/// 1.2 s, clear DoingBirdShockWave at 2.1 s, and release the instance at 3.2 s. Here +1 selects
	/// ShockwaveOffsetLeft, the reverse of the -1 test used by the firearm methods.
	/// </summary>
	IEnumerator BirdShockwaveCo() {
		this.DoingBirdShockWave = true;
		if(mPlayerTransform.localScale.x == +1) {
			GameObject go = ObjectPoolController.Instantiate(Shockwave,
			                                                 mFirearmTip.position + ShockwaveOffsetLeft,
			                                                 Quaternion.identity);
			if(go != null) {
				go.transform.parent = mFirearmTip;
				mBirdShockwave = go;
				// Simulate(0.5f) advances the system by half a second before Play, so the wave
				// appears already partly spread out on its first frame.
				mBirdShockwave.GetComponent<ParticleSystem>().Simulate(0.5f);
				mBirdShockwave.GetComponent<ParticleSystem>().Play();
			}
		}
		else {
			GameObject go = ObjectPoolController.Instantiate(Shockwave,
			                                                 mFirearmTip.position + ShockwaveOffsetRight,
			                                                 Quaternion.identity);
			if(go != null) {
				go.transform.parent = mFirearmTip;
				mBirdShockwave = go;
				mBirdShockwave.GetComponent<ParticleSystem>().Simulate(0.5f);
				mBirdShockwave.GetComponent<ParticleSystem>().Play();
			}
		}
		God.Instance.ShakeCamera(2.5f, 0.1f);
		// The instance is copied into a local before the waits, so a newer shockwave stored in
		// mBirdShockwave during them is not the one released here.
		GameObject goToDestroy = mBirdShockwave;
		yield return new WaitForSeconds(1.2f);
		goToDestroy.GetComponent<ParticleSystem>().Stop();
		yield return new WaitForSeconds(0.9f);
		this.DoingBirdShockWave = false;
		yield return new WaitForSeconds(1.1f);
		ObjectPoolController.Destroy(goToDestroy);
	}

	/// <summary>
	/// Cancels the timeline job, which means its own flag reset and release never run. That is why
	/// this method clears the flag itself and hands the instance to BirdShockwaveStopCo.
	/// </summary>
	public void BirdShockwaveStop() {
		this.StopJob(mShockwaveJobId);
		this.DoingBirdShockWave = false;
		StartJob(BirdShockwaveStopCo(),
		         true, true, true);
	}

	IEnumerator BirdShockwaveStopCo() {
		if(mBirdShockwave != null) {
			GameObject goToDestroy = mBirdShockwave;
			ParticleSystem shockwave = goToDestroy.GetComponent<ParticleSystem>();
			// Double playback speed makes the remaining particles finish faster after Stop. Speed
			// is reset to 1 before the instance goes back to ObjectPoolController, so a reused
			// instance plays at normal speed.
			shockwave.playbackSpeed = 2.0f;
			shockwave.Stop();
			yield return new WaitForSeconds(2.0f);
			shockwave.playbackSpeed = 1.0f;
			ObjectPoolController.Destroy(goToDestroy);
		}
	}

	/// <summary>
	/// Stops any earlier loop first so two loops never emit at once. The emitters for the current
	/// facing are activated, and the loop job is started.
	/// </summary>
	public void StartMinigunTrail() {
		this.StopJob(mMinigunTrailJobId);
		if(mPlayerTransform.localScale.x == -1) {
			MinigunTrailEmitterRight.SetActive(true);
			MinigunShellEmitterLeft.SetActive(true);
		}
		else {
			MinigunTrailEmitterLeft.SetActive(true);
			MinigunShellEmitterRight.SetActive(true);
		}
		mMinigunTrailJobId = StartJob(MinigunTrailCo(),
		                              true, true, true);
	}

	/// <summary>
	/// Emits one trail particle and one shell every 0.05 s, which is about 20 per second. It checks
	/// the facing on every pass, so turning while firing switches emitters. It runs until
	/// StopMinigunTrail cancels it.
	/// </summary>
	IEnumerator MinigunTrailCo() {
		while(true) {
			if(mPlayerTransform.localScale.x == -1) {
				if(!MinigunTrailEmitterRight.activeSelf) {
					MinigunTrailEmitterRight.SetActive(true);
				}
				mMinigunTrailPSRight.Emit(1);
				if(!MinigunShellEmitterLeft.activeSelf) {
					MinigunShellEmitterLeft.SetActive(true);
				}
				mMinigunShellPSLeft.Emit(1);
			}
			else {
				if(!MinigunTrailEmitterLeft.activeSelf) {
					MinigunTrailEmitterLeft.SetActive(true);
				}
				mMinigunTrailPSLeft.Emit(1);
				if(!MinigunShellEmitterRight.activeSelf) {
					MinigunShellEmitterRight.SetActive(true);
				}
				mMinigunShellPSRight.Emit(1);
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

	/// <summary>
	/// Only cancels the loop job. The emitters stay active, so particles already emitted finish
	/// their lifetime.
	/// </summary>
	public void StopMinigunTrail() {
		this.StopJob(mMinigunTrailJobId);
	}

	public void StartMachinegunTrail() {
		this.StopJob(mMachinegunTrailJobId);
		if(mPlayerTransform.localScale.x == -1) {
			MachinegunTrailEmitterRight.SetActive(true);
			MachinegunShellEmitterLeft.SetActive(true);
		}
		else {
			MachinegunTrailEmitterLeft.SetActive(true);
			MachinegunShellEmitterRight.SetActive(true);
		}
		mMachinegunTrailJobId = StartJob(MachinegunTrailCo(),
		                                 true, true, true);
	}
	
	/// <summary>
	/// Same loop as MinigunTrailCo, but every 0.1 s, which is about 10 shots per second.
	/// </summary>
	IEnumerator MachinegunTrailCo() {
		while(true) {
			if(mPlayerTransform.localScale.x == -1) {
				if(!MachinegunTrailEmitterRight.activeSelf) {
					MachinegunTrailEmitterRight.SetActive(true);
				}
				mMachineGunTrailPSRight.Emit(1);
				if(!MachinegunShellEmitterLeft.activeSelf) {
					MachinegunShellEmitterLeft.SetActive(true);
				}
				mMachineGunShellPSLeft.Emit(1);
			}
			else {
				if(!MachinegunTrailEmitterLeft.activeSelf) {
					MachinegunTrailEmitterLeft.SetActive(true);
				}
				mMachineGunTrailPSLeft.Emit(1);
				if(!MachinegunShellEmitterRight.activeSelf) {
					MachinegunShellEmitterRight.SetActive(true);
				}
				mMachineGunShellPSRight.Emit(1);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void StopMachinegunTrail() {
		this.StopJob(mMachinegunTrailJobId);
	}

	public void BazookaBlast() {
		StartJob(BazookaBlastCo(), true, true, true);
	}

	/// <summary>
	/// Smoke spawns at the back bone, using the right prefab at scale +1 and the left one
	/// otherwise. After 2 s it is unparented before release, so a pooled instance is not left
	/// attached to the weapon.
	/// </summary>
	IEnumerator BazookaBlastCo() {
		GameObject go;
		if(mPlayerTransform.localScale.x == +1) {
			go = ObjectPoolController.Instantiate(BazookaBackRightSmoke,
			                                      mFirearmBack.position + BazookaBackRightSmokeOffset,
			                                      Quaternion.identity);
			if(go != null) {
				go.transform.parent = mFirearmBack;
			}
		}
		else {
			go = ObjectPoolController.Instantiate(BazookaBackLeftSmoke,
			                                      mFirearmBack.position + BazookaBackLeftSmokeOffset,
			                                      Quaternion.identity);
			if(go != null) {
				go.transform.parent = mFirearmBack;
			}
		}
		yield return new WaitForSeconds(2f);
		if(go != null) {
			go.transform.parent = null;
			ObjectPoolController.Destroy(go);
		}
	}
	/// <summary>
	/// ray selects the variant. The ball and ray is configured through PlasmaGunTrail with the
	/// given duration and layer, then shot. The plain ball instead starts GrowBall, whose job id is
	/// kept for the stop method. Both are parented to the front bone after spawning.
	/// </summary>
	public void PlasmagunBallLoop(bool ray, float DurationOfRay=0f, int layer=0) {
		mIsRay = ray;
		if(ray) {
			mPlasmagunBallAndRay = ObjectPoolController.Instantiate(PlasmagunBallAndRay,
			                                                        mFirearmTip.position + PlasmagunBallOffset,
			                                                        Quaternion.identity);
			if(mPlasmagunBallAndRay != null) {
				mPlasmagunBallAndRay.SetActive(true);
				PlasmaGunTrail pgt = mPlasmagunBallAndRay.GetComponent<PlasmaGunTrail>();
				pgt.Duration = DurationOfRay;
				pgt.Layer = layer;
				pgt.Shoot();
				mPlasmagunBallAndRay.transform.parent = mFirearmTip;
			}
		}
		else {
			mPlasmagunBall = ObjectPoolController.Instantiate(PlasmagunBall,
			                                                  mFirearmTip.position + PlasmagunBallOffset,
			                                                  Quaternion.identity);
			if(mPlasmagunBall != null) {
				mPlasmagunBall.SetActive(true);
				mPlasmagunBall.transform.parent = mFirearmTip;
				mGrowBallJobId = StartJob(GrowBall(), true, true, true);
			}
		}
	}
	/// <summary>
	/// Starts the emitter sizes at zero and grows them by three times their original value per
	/// second for a third of a second, so they reach about full size. For example, maxSize 0.6
	/// grows at 1.8 per second and reaches about 0.6. The sizes are then set exactly to the
	/// originals.
	/// </summary>
	IEnumerator GrowBall() {
		// reference
		ParticleEmitter pe = mPlasmagunBall.GetComponent<ParticleEmitter>();
		// remember original
		float minSize = pe.minSize;
		float maxSize = pe.maxSize;
		// Publishes the emitter and its original sizes so StopBallLoopCo can restore them if this
		// job is cancelled partway through.
		mGrowEmitter = pe;
		mGrowMinSize = minSize;
		mGrowMaxSize = maxSize;
		// delta 
		float minSizeDelta = minSize * 3f;
		float maxSizeDelta = maxSize * 3f;
		// last time
		float lastTime = Time.time;
		// setup
		pe.minSize = 0;
		pe.maxSize = 0;
		while((Time.time - lastTime) < (1f/3f)) {
			pe.minSize += minSizeDelta * Time.deltaTime;
			pe.maxSize += maxSizeDelta * Time.deltaTime;
			yield return null;
		}
		pe.minSize = minSize;
		pe.maxSize = maxSize;
		// Clears the shared reference only if it still points to this emitter, not to one that
		// belongs to a later ball.
		if(mGrowEmitter == pe) {
			mGrowEmitter = null;
		}
	}
	public void PlasmagunStopBallLoop() {
		StartJob(StopBallLoopCo(),true, true, false);
	}
	/// <summary>
	/// Cancels the grow job and restores the saved sizes, so a pooled ball is not reused at a
	/// shrunken size. For the plain ball, a PlasmaGunTrail present has its Duration set to 0 and
	/// gets 0.2 s to finish; one more frame then passes before release. The ray variant is released
	/// at once.
	/// </summary>
	IEnumerator StopBallLoopCo() {
		StopJob(mGrowBallJobId);
		if(mGrowEmitter != null) {
			mGrowEmitter.minSize = mGrowMinSize;
			mGrowEmitter.maxSize = mGrowMaxSize;
			mGrowEmitter = null;
		}
		if(!mIsRay) {
			if(mPlasmagunBall != null) {
				PlasmaGunTrail pgt = mPlasmagunBall.GetComponent<PlasmaGunTrail>();
				if(pgt != null) {
					pgt.Duration = 0f;
					yield return new WaitForSeconds(0.2f);
				}
				yield return null;
				ObjectPoolController.Destroy(mPlasmagunBall);
			}
		}
		else {
			if(mPlasmagunBallAndRay != null) {
				ObjectPoolController.Destroy(mPlasmagunBallAndRay);
			}
		}
	}
	#endregion 

	#region MELEE
	/// <summary>
	/// Spawns at a world position and releases after 0.3 s.
	/// </summary>
	public void Sparks(Vector3 pos) {
		GameObject go = ObjectPoolController.Instantiate(SparksPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			StartJob(DestroyGo(go, 0.3f), true, true, true);
		}
	}
	/// <summary>
	/// The pooled object is taken without a position. pos is applied only as a local position under
	/// parent; with a null parent, pos is not used.
	/// </summary>
	public void Sparks(Vector3 pos, Transform parent) {
		GameObject go = ObjectPoolController.Instantiate(SparksPrefab);
		if(go != null) {
			if(parent != null) {
				go.transform.parent = parent;
				go.transform.localPosition = pos;
			}
			StartJob(DestroyGo(go, 0.3f), true, true, true);
		}
	}
	/// <summary>
	/// Shakes the camera, then spawns at pos plus ExplosionOffset, rotated -90 degrees about X. The
	/// instance is released after 3.3 s.
	/// </summary>
	public void Explosion(Vector3 pos) {
		God.Instance.ShakeCamera(1.00f, 0.15f);
		GameObject go = ObjectPoolController.Instantiate(ExplosionPrefab,
		                                                 pos + ExplosionOffset,
		                                                 Quaternion.Euler(new Vector3(-90,0,0)));
		if(go != null) {
			StartJob(DestroyGo(go, 3.3f), true, true, true);
		}
	}
	public void Explosion(Vector3 pos, Transform parent) {
		God.Instance.ShakeCamera(1.00f, 0.15f);
		GameObject go = ObjectPoolController.Instantiate(ExplosionPrefab,
		                                                 pos + ExplosionOffset,
		                                                 Quaternion.Euler(new Vector3(-90,0,0)));
		// With a parent, the local position becomes pos, which replaces the spawn point, and
		// ExplosionOffset is not applied in that case.
		if(go != null) {
			if(parent != null) {
				go.transform.parent = parent;
				go.transform.localPosition = pos;
			}
			StartJob(DestroyGo(go, 3.3f), true, true, true);
		}
	}
	public void MeleeHit(Vector3 pos) {
		GameObject go = ObjectPoolController.Instantiate(MeleeHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			StartJob(DestroyGo(go, 0.3f), true, true, true);
		}
	}
	/// <summary>
	/// Spawned at world pos and then parented. Parenting keeps the world position, so the hit stays
	/// where it was spawned and then moves with the parent.
	/// </summary>
	public void MeleeHit(Vector3 pos, Transform parent) {
		GameObject go = ObjectPoolController.Instantiate(MeleeHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			go.transform.parent = parent;
			StartJob(DestroyGo(go, 0.3f), true, true, true);
		}
	}

	/// <summary>
	/// Triggers one burst on the legacy ParticleEmitter, then releases the object after 1.2 s.
	/// </summary>
	public void Billing(Vector3 pos) {
		GameObject go = ObjectPoolController.Instantiate(BillsPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			go.GetComponent<ParticleEmitter>().Emit();
			StartJob(DestroyGo(go, 1.2f), true, true, true);
		}
	}

	public void LoveHit(Vector3 pos) {
		GameObject go = ObjectPoolController.Instantiate(LoveHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			StartJob(DestroyGo(go, 2f), true, true, true);
		}
	}
	public void LoveHit(Vector3 pos, Transform parent) {
		GameObject go = ObjectPoolController.Instantiate(LoveHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			go.transform.parent = parent;
			StartJob(DestroyGo(go, 2f), true, true, true);
		}
	}
	public void CriticalHit(Vector3 pos) {
		GameObject go = ObjectPoolController.Instantiate(CriticalHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			StartJob(DestroyGo(go, 0.7f), true, true, true);
		}
	}
	public void CriticalHit(Vector3 pos, Transform parent) {
		GameObject go = ObjectPoolController.Instantiate(CriticalHitPrefab,
		                                                 pos,
		                                                 Quaternion.identity);
		if(go != null) {
			go.transform.parent = parent;
			StartJob(DestroyGo(go, 0.7f), true, true, true);
		}
	}
	#endregion
	
	#region LEVELUP
	/// <summary>
	/// Shows the level-up text, then attaches the persistent level-up system to the player and
	/// replays it.
	/// </summary>
	public void LevelUp() {
		this.ShowScreenTextLevelUp();
		mLevelUpPSTransform.parent = mPlayerTransform;
		// The X offset is multiplied by the player's x scale, so it mirrors with facing. At scale
		// -1 it becomes -0.0498.
		mLevelUpPSTransform.localPosition = new Vector3(0.0498f * mPlayerTransform.localScale.x,
		                                                0.5321961f, 
		                                                0);
		LevelUpPS.SetActive(true);
		LevelUpPS.GetComponent<ParticleSystem>().Play();
	}
	#endregion

	#region DESTROY
	
	/// <summary>
	/// Shared delayed release for every pooled effect. Unity's overloaded null check also catches
	/// an object that was already destroyed during the wait, for example by UnloadEverything.
	/// </summary>
	IEnumerator DestroyGo(GameObject go, float time) {
		yield return new WaitForSeconds(time);
		if(go != null) {
			ObjectPoolController.Destroy(go);
		}
	}
	#endregion
}
