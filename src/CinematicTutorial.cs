/*
 * Runs the in-game tutorial as one coroutine. It stops the game timer, shows a series of message
 * boxes, pulses one HUD control at a time and waits for the player to act before each next step.
 * Scene finds the player, camera and tagged HUD objects, resets all state and starts SceneCo;
 * Cleanup stops that coroutine and every pulse job, hides the boxes and sets the camera back to
 * following the player. Callbacks set flags that SceneCo polls each frame: message box taps, the
 * enemy manager reporting all enemies dead, and the mailbox prop reporting its destruction.
 */
using System.Collections;
using UnityEngine;

public class CinematicTutorial : CinematicScene {

	public Vector3 Pos;

	private InGameGUIViewController mInGameGUIViewController;

	/// <summary>
	/// These enemy types, the difficulty factor, the drop chances and the enemy counts below are
	/// copied into EnemyManagementSystem just before the tutorial spawns its enemies.
	/// </summary>
	public ManagedEnemyType[] EnemyTypes;
	
	public MessageBox TutMessageBox;
	public MessageBox TutMessageBox2;
	public MessageBox TutMessageBoxVamp;

	public MessageBox TutMessageBox3;
	
	public MessageBox TutMessageBoxMailbox;
	
	/// <summary>
	/// Set by MessageBoxTapCallback and polled by SceneCo; each wait loop clears it once it fires,
	/// so the next wait needs a new tap.
	/// </summary>
	private bool mMessageBoxTapped = false;
	private bool mMessageBoxEnd = false;

	public Prop MailBox;
	/// <summary>
	/// Set by MailboxCallback once the mailbox prop reports its destruction; SceneCo waits on it
	/// before the final message.
	/// </summary>
	private bool mMailboxDestroyed = false;
	
	/// <summary>
	/// Each HUD control has a job id, kept so SceneCo, the input handlers and Cleanup can stop its
	/// pulse coroutine, and a flag that tells the input handlers a pulse is running.
	/// </summary>
	private GameObject mDirectionWheel;
	private long mDirectionWheelBoingJobId;
	private bool mDirectionWheelDoingBoing = false;
	
	private GameObject mWeaponSlider;
	private long mWeaponSliderBoingJobId;
	private bool mWeaponSliderDoingBoing = false;
	
	private GameObject mAmmoIndicator;
	private long mAmmoIndicatorBoingJobId;
	private bool mAmmoIndicatorDoingBoing = false;
	
	private GameObject mAttackButton;
	private long mAttackButtonBoingJobId;
	private bool mAttackButtonDoingBoing = false;
	
	private GameObject mJumpButton;
	private long mJumpButtonBoingJobId;
	private bool mJumpButtonDoingBoing = false;
	
	private GameObject mPauseButton;
	private long mPauseButtonBoingJobId;
	private bool mPauseButtonDoingBoing = false;

	private GameObject mHealthXPIndicator;
	private long mHealthXPBoingJobId;
	private bool mHealthXPDoingBoing = false;

	private GameObject mTimerIndicator;
	private long mTimerBoingJobId;
	private bool mTimerDoingBoing = false;
	
	private GameObject mScoreIndicator;
	private long mScoreBoingJobId;
	private bool mScoreDoingBoing = false;
	
	private bool mEnemyKilled = false;
	
	private ActorCamera mCamera;

	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;	

	public float DifficultyFactor = 1.0f;
	public float ChanceOfCollectable = 0.4f;
	public float ChanceOfAmmoCollectable = 0.1f;
	public float ChanceOfValuableCollectable = 0.6f;
	
	public int TotalNumEnemies = 1;
	public int SimultaneousEnemies = 1;
	
	private long mSceneJobId;
	
	/// <summary>
	/// On the first press while the wheel pulses, this stops the pulse and eases the wheel back to
	/// normal size; clearing the flag first makes later presses do nothing.
	/// </summary>
	private	void DirectionWheelPressed(GameObject go, bool pressed) {
		if (mDirectionWheelDoingBoing) {
			mDirectionWheelDoingBoing = false;
			StopJob(mDirectionWheelBoingJobId);
			StartJob(StopBoing(mDirectionWheel),true,true);
		}
	}
	
	/// <summary>
	/// A drag ends the highlight just as a press does, so the player can use either input.
	/// </summary>
	private	void DirectionWheelDragged(GameObject go, Vector2 drag) {
		if (mDirectionWheelDoingBoing) {
			mDirectionWheelDoingBoing = false;
			StopJob(mDirectionWheelBoingJobId);
			StartJob(StopBoing(mDirectionWheel),true,true);
		}
	}

	private	void WeaponSliderPressed(GameObject go, bool pressed) {
		if (mWeaponSliderDoingBoing) {
			mWeaponSliderDoingBoing = false;
			StopJob(mWeaponSliderBoingJobId);
			StartJob(StopBoing(mWeaponSlider),true,true);
		}
	}
	
	private	void WeaponSliderDragged(GameObject go, Vector2 drag) {
		if (mWeaponSliderDoingBoing) {
			mWeaponSliderDoingBoing = false;
			StopJob(mWeaponSliderBoingJobId);
			StartJob(StopBoing(mWeaponSlider),true,true);
		}
	}
	
	private	void AttackButtonPressed(GameObject go, bool pressed) {
		if (mAttackButtonDoingBoing) {
			mAttackButtonDoingBoing = false;
			StopJob(mAttackButtonBoingJobId);
			StartJob(StopBoing(mAttackButton),true,true);
		}
	}
	
	private	void JumpButtonPressed(GameObject go, bool pressed) {
		if (mJumpButtonDoingBoing) {
			mJumpButtonDoingBoing = false;
			StopJob(mJumpButtonBoingJobId);
			StartJob(StopBoing(mJumpButton),true,true);
		}
	}

	
	/// <summary>
	/// Resets every flag so a scene that has already run starts fresh, finds the tagged objects,
	/// and hooks input handlers only onto the controls that were found before starting SceneCo.
	/// </summary>
	public override void Scene() {
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		// Sets the player's minimum energy to a tenth of the maximum, e.g. 10 when PlayerMaxEnergy
		// is 100.
		mPlayer.MinEnergy = DataManager.Instance.PlayerMaxEnergy*0.1f;
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		
		mMessageBoxEnd = false;
		mMessageBoxTapped = false;
		
		mDirectionWheelDoingBoing = false;
		mWeaponSliderDoingBoing = false;
		mAmmoIndicatorDoingBoing = false;
		mAttackButtonDoingBoing = false;
		mJumpButtonDoingBoing = false;
		mPauseButtonDoingBoing = false;
		mHealthXPDoingBoing = false;
		mTimerDoingBoing = false;
		mScoreDoingBoing = false;
		mEnemyKilled = false;
		
		mMailboxDestroyed = false;
		
		mDirectionWheel = GameObject.FindGameObjectWithTag("DirectionWheel");
		if (mDirectionWheel != null) {
			UIEventListener.Get(mDirectionWheel).onPress += DirectionWheelPressed;
			UIEventListener.Get(mDirectionWheel).onDrag += DirectionWheelDragged;
		}
	
		mWeaponSlider = GameObject.FindGameObjectWithTag("WeaponShiftButton");
		if (mWeaponSlider != null) {
			UIEventListener.Get(mWeaponSlider).onPress += WeaponSliderPressed;
			UIEventListener.Get(mWeaponSlider).onDrag += WeaponSliderDragged;
		}
		
		mAmmoIndicator = GameObject.FindGameObjectWithTag("AmmoPanel");
		
		mAttackButton = GameObject.FindGameObjectWithTag("AttackButton");
		if (mAttackButton != null) {
			UIEventListener.Get(mAttackButton).onPress += AttackButtonPressed;
		}
		
		mJumpButton = GameObject.FindGameObjectWithTag("JumpButton");
		if (mJumpButton != null) {
			UIEventListener.Get(mJumpButton).onPress += JumpButtonPressed;
		}
		
		mHealthXPIndicator = GameObject.FindGameObjectWithTag("HealthAndXP");
		
		mTimerIndicator = GameObject.FindGameObjectWithTag("TimerContainer");
		mScoreIndicator = GameObject.FindGameObjectWithTag("ScoreContainer");
		
		// The mailbox's colliders stay off until SceneCo reaches the mailbox step, so the player
		// cannot destroy it early.
		Collider[] cols = MailBox.gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider col in cols) {
			col.enabled = false;
		}
		
		// The job id is kept so Cleanup can stop the tutorial part way through.
		mSceneJobId = StartJob(SceneCo(),true,true);
	}
	
	private void MessageBoxEndCallback() {
		mMessageBoxEnd = true;
	}
	
	private void MessageBoxTapCallback() {
		mMessageBoxTapped = true;
	}
	
	private void MailboxCallback() {
		mMailboxDestroyed = true;
	}
	
	
	private IEnumerator SceneCo() {
		
		// Input is ignored for the first 0.3 seconds, and the game timer stops for the whole
		// tutorial.
		mPlayer.DontAnswerToInput = true;
		mInGameGUIViewController.StopTimer();
		
		yield return new WaitForSeconds(0.3f);
		
		mPlayer.DontAnswerToInput = false;
		
		// Limits the camera to the range 10015 to 10016.24 for the opening steps; the mailbox step
		// widens this range.
		mCamera.SetTempRestriction(10015,10016.24f);
		
		yield return new WaitForSeconds(2);
		
		mPlayer.StopArrowMovement();
		
		TutMessageBox.gameObject.SetActive(true);
		TutMessageBox.Show();
		
		// Both callbacks are registered, but SceneCo only waits on the tap flag, so each tap moves
		// the tutorial one step forward.
		TutMessageBox.RegisterTapCallback(MessageBoxEndCallback);
		TutMessageBox.RegisterTapCallback(MessageBoxTapCallback);
		
		while (!mMessageBoxTapped)
			yield return null;

		mMessageBoxTapped = false;
		
		// After the first tap the wheel pulses until the next tap and then shrinks back. The
		// weapon slider, attack button, jump button and timer follow in turn, one per tap.
		mDirectionWheelDoingBoing = true;
		mDirectionWheelBoingJobId = StartJob(StartBoing(mDirectionWheel));
	
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		StopJob(mDirectionWheelBoingJobId);
		StartJob(StopBoing(mDirectionWheel));

		
		mWeaponSliderDoingBoing = true;
		mWeaponSliderBoingJobId = StartJob(StartBoing(mWeaponSlider));
	
		
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;

		StopJob(mWeaponSliderBoingJobId);
		StartJob(StopBoing(mWeaponSlider));
		

		mAttackButtonDoingBoing = true;
		mAttackButtonBoingJobId = StartJob(StartBoing(mAttackButton));
	
		
		while (!mMessageBoxTapped)
			yield return null;
		
		
		mMessageBoxTapped = false;
		
		StopJob(mAttackButtonBoingJobId);
		StartJob(StopBoing(mAttackButton));
		

		
		mJumpButtonDoingBoing = true;
		mJumpButtonBoingJobId = StartJob(StartBoing(mJumpButton));
	
		
		while (!mMessageBoxTapped)
			yield return null;
		
		
		mMessageBoxTapped = false;

		// The jump button keeps pulsing through two taps before it stops.
		while (!mMessageBoxTapped)
			yield return null;
		
		
		mMessageBoxTapped = false;
		
		StopJob(mJumpButtonBoingJobId);
		StartJob(StopBoing(mJumpButton));
		

		mTimerDoingBoing = true;
		mTimerBoingJobId = StartJob(StartBoing(mTimerIndicator));
	
		
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		
		StopJob(mTimerBoingJobId);
		StartJob(StopBoing(mTimerIndicator));
		

		
		// One more tap, with nothing highlighted, comes before the enemies spawn.
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		
		
		
		// Every setting is assigned before GenerateEnemies is called; the callback passed here
		// sets mEnemyKilled.
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = AllEnemiesDeadCallBack;
		
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.GenerateEnemies(TotalNumEnemies,SimultaneousEnemies);
		
		float startTime = Time.time;
		
		TutMessageBoxVamp.RegisterTapCallback(MessageBoxEndCallback);
		TutMessageBoxVamp.RegisterTapCallback(MessageBoxTapCallback);
		
		// Every 12 seconds without a kill, the hint box appears and the coroutine waits for a tap
		// before it restarts the clock. Example: enemies spawn at 5 s, so the hint shows just
		// after 17 s; if it is tapped at 20 s, the next hint comes after 32 s.
		while (!mEnemyKilled) {
			if (Time.time-startTime > 12 && TutMessageBoxVamp!=null) {
				TutMessageBoxVamp.gameObject.SetActive(true);
				TutMessageBoxVamp.Show();
				while (!mMessageBoxTapped)
					yield return null;
				mMessageBoxTapped = false;
				startTime = Time.time;
			}
			yield return null;
		}
		mEnemyKilled = false;
		
		// Clears a tap left over from the hint box, so TutMessageBox2's first wait needs a fresh
		// tap.
		mMessageBoxTapped = false;

		TutMessageBox2.gameObject.SetActive(true);
		TutMessageBox2.Show();
		
		TutMessageBox2.RegisterTapCallback(MessageBoxEndCallback);
		TutMessageBox2.RegisterTapCallback(MessageBoxTapCallback);
		
		// The score indicator keeps pulsing through two taps.
		mScoreDoingBoing = true;
		mScoreBoingJobId = StartJob(StartBoing(mScoreIndicator),true,true);
	
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		
		StopJob(mScoreBoingJobId);
		StartJob(StopBoing(mScoreIndicator),true,true);
		
		
		// Only from this point can the mailbox be hit, and its destruction reported.
		MailBox.RegisterDestructionCallback(MailboxCallback);
		
		Collider[] cols = MailBox.gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider col in cols) {
			col.enabled = true;
		}
		
		// If the player destroys the mailbox before this tap, mMailboxDestroyed is already true
		// and the loop below ends at once.
		while (!mMessageBoxTapped)
			yield return null;

		
		mMessageBoxTapped = false;
		
		// Widens the camera range to 10015.08 to 10019.11 for the mailbox step.
		mCamera.SetTempRestriction(10015.08f,10019.11f);
		
		startTime = Time.time;
		
		TutMessageBoxMailbox.RegisterTapCallback(MessageBoxEndCallback);
		TutMessageBoxMailbox.RegisterTapCallback(MessageBoxTapCallback);
		
		// Uses the same 12-second hint cycle as the enemy step, this time with
		// TutMessageBoxMailbox.
		while (!mMailboxDestroyed) {
			if (Time.time-startTime > 12 && TutMessageBoxMailbox!=null) {
				TutMessageBoxMailbox.gameObject.SetActive(true);
				TutMessageBoxMailbox.Show();
				while (!mMessageBoxTapped)
					yield return null;
				mMessageBoxTapped = false;
				startTime = Time.time;
			}
			yield return null;
		}
		mMailboxDestroyed = false;

		
		// PlayedTutorial is stored before the last box is shown, so it stays set even if the scene
		// is cleaned up while that box is still open.
		DataManager.Instance.PlayedTutorial = true;
		TutMessageBox3.gameObject.SetActive(true);
		TutMessageBox3.Show();
		
		TutMessageBox3.RegisterTapCallback(MessageBoxEndCallback);
		TutMessageBox3.RegisterTapCallback(MessageBoxTapCallback);
		
		while (!mMessageBoxTapped)
			yield return null;
		
		mMessageBoxTapped = false;
		
		
		
	}

	
	/// <summary>
	/// Called by EnemyManagementSystem through the callback set in SceneCo; it ends the enemy wait
	/// loop.
	/// </summary>
	private void AllEnemiesDeadCallBack() {
		mEnemyKilled = true;
	}
	
	
	/// <summary>
	/// Pulses a control forever until its job is stopped. Starting at scale 1, it grows uniformly
	/// at 1 unit per second to 1.15 (about 0.15 s), clamps there, shrinks at 0.3 per second back to
	/// 1 (0.5 s) and then rests 0.5 s. Only the x component is checked against the limits.
	/// </summary>
	private IEnumerator StartBoing(GameObject go) {
		
		Transform goTrans = go.transform;
		Vector3 scale = goTrans.localScale;
		
		while (true) {
			while (scale.x < 1.15f) {
				scale += new Vector3(1,1,1)*Time.deltaTime;
				if (scale.x > 1.15f)
					scale = new Vector3(1.15f,1.15f,1.15f);
				goTrans.localScale = scale;
				yield return null;
			}
			while (scale.x > 1) {
				scale -= new Vector3(0.3f,0.3f,0.3f)*Time.deltaTime;
				if (scale.x < 1)
					scale = new Vector3(1,1,1);
				goTrans.localScale = scale;
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Eases a control back to scale 1 at 0.5 units per second, so from 1.15 this takes 0.3 s. It
	/// ends at once if x is already 1 or less.
	/// </summary>
	private IEnumerator StopBoing(GameObject go) {
		
		Transform goTrans = go.transform;
		Vector3 scale = goTrans.localScale;
		
		
		while (scale.x > 1) {
			scale -= new Vector3(0.5f,0.5f,0.5f)*Time.deltaTime;
			if (scale.x < 1)
				scale = new Vector3(1,1,1);
			goTrans.localScale = scale;
			yield return null;
		}
		
	}
	
	/// <summary>
	/// Stops the tutorial coroutine first so it cannot start new jobs, then stops the pulse jobs,
	/// hides and cleans up each message box and clears every flag, as Scene does.
	/// </summary>
	public override void Cleanup() {
		StopJob(mSceneJobId);

		StopJob(mAmmoIndicatorBoingJobId);
		StopJob(mAttackButtonBoingJobId);
		StopJob(mDirectionWheelBoingJobId);
		StopJob(mHealthXPBoingJobId);
		StopJob(mJumpButtonBoingJobId);
		StopJob(mPauseButtonBoingJobId);
		StopJob(mScoreBoingJobId);
		StopJob(mTimerBoingJobId);
		StopJob(mWeaponSliderBoingJobId);
		
		TutMessageBox.Cleanup();
		TutMessageBox.gameObject.SetActive(false);
		TutMessageBox2.Cleanup();
		TutMessageBox2.gameObject.SetActive(false);
		TutMessageBox3.Cleanup();
		TutMessageBox3.gameObject.SetActive(false);
		TutMessageBoxVamp.Cleanup();
		TutMessageBoxVamp.gameObject.SetActive(false);
		TutMessageBoxMailbox.Cleanup();
		TutMessageBoxMailbox.gameObject.SetActive(false);
		
		mMessageBoxEnd = false;
		mMessageBoxTapped = false;
		
		mDirectionWheelDoingBoing = false;
		mWeaponSliderDoingBoing = false;
		mAmmoIndicatorDoingBoing = false;
		mAttackButtonDoingBoing = false;
		mJumpButtonDoingBoing = false;
		mPauseButtonDoingBoing = false;
		mHealthXPDoingBoing = false;
		mTimerDoingBoing = false;
		mScoreDoingBoing = false;
		mEnemyKilled = false;
		
		mMailboxDestroyed = false;
		
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}
}
