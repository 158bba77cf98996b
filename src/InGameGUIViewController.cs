/*
 * Drives the in-game HUD. It finds tagged UI objects, shows or hides them by the public Show
 * flags, and keeps the score, distance, timer, multiplier and enemy-count labels current through
 * repeating jobs. Awake caches containers and pillarboxes the camera, and Start must run after it.
 * Start wires the labels, the pause button, the player death callback and both menus, then
 * launches the score ticker and, when ShowTimer is set, the timer job. Pausing stops time and
 * opens the pause menu, while ActivateControls switches the touch controls off and releases them.
 * The multiplier display shares EnemyMultiplier with EnemyManagementSystem and sets it back to 1
 * when the display times out or is hidden.
 */
using System;
using System.Collections;
using UnityEngine;

public class InGameGUIViewController : Entity
{
	public GameObject PauseMenu;
	public GameObject DeathMenu;
	public GameObject ArrowMovement;
	public UICamera MainCamera;

	/// <summary>
	/// Score currently shown on the label. It trails DataManager.Instance.Score and is stepped
	/// toward it by UpdateScoreAndDistanceLabel.
	/// </summary>
	int mTempScore;
	GameObject mScoreContainer;
	UILabel mScoreLabel;
	GameObject mVampsNumberContainer;
	UILabel mVampsNumberLabel;

	public int LevelTime;
	public bool CountTimeUpwards;
	public CinematicScene CinematicForOutOfTime;
	GameObject mTimerContainer;
	GameObject mFlagContainer;
	UILabel mFlagLabel;
	GameObject mVampsContainer;
	UILabel mTimerLabel;
	GameObject mPauseButton;
	Player mPlayer;
	GameObject mArrowMovement;
	GameObject mMultiplierContainer;
	UILabel mMultiplierLabel;
	float mMultiplierTimeOutTime;
	/// <summary>
	/// Id of the running ShowMultiplier or WaitAndHideMultiplier job, so a new hit can stop it
	/// before starting another.
	/// </summary>
	long mMultiplierJobId;
	/// <summary>
	/// True from the start of ShowMultiplier until a multiplier display ends. It decides whether
	/// AddToMultiplier replays the intro animation.
	/// </summary>
	bool mIsShowingMultiplier = false;
	/// <summary>
	/// Set when the application goes to the background, so that only a resume which follows a
	/// recorded pause opens the pause menu.
	/// </summary>
	bool mPaused = false;

	Collider mAttackButtonCollider;
	Collider mJumpButtonCollider;
	Collider mDirectionWheelCollider;

	long mTimerJobId;
	/// <summary>
	/// Set by LoadingAboutToBegin and never cleared in this class. While set, it blocks both the
	/// pause button and the resume pause.
	/// </summary>
	bool mLoadingCantStop = false;

	GameObject mFPSLabel;
	GameObject mPauseSymbol;

	GameObject[] mDialogBoxes;

	public bool ShowTimer = false;
	public bool TimerTicksWhenTimeIsRunningOut = true;
	public bool ShowPause = false;
	public bool ShowFlag = false;
	/// <summary>
	/// World x of the level end. The flag label shows the remaining x distance multiplied by
	/// YardsPerX.
	/// </summary>
	public float EndX;
	public float YardsPerX = 2.5f;
	public bool ShowVamps = false;
	public bool ShowFPS = false;
	public bool ShowMovementArrow = true;

	public void LoadingAboutToBegin()
	{
		mLoadingCantStop = true;
	}

	protected override void Awake()
	{
		base.Awake();

		if (MainCamera != null)
		{
			float w = Screen.width;
			float h = Screen.height;
			
			// A screen wider than 16:9 is pillarboxed. For 2400x1080, desiredW is 1920, diffW is
			// 480 and percentW is 0.2, so the viewport starts at x 0.1 with width 0.8, centred.
			if (w / h > 16.0f / 9.0f)
			{
				float desiredW = h * (16.0f / 9.0f);
				float diffW = w - desiredW;
				float percentW = diffW / w;
				MainCamera.camera.rect = new Rect(percentW / 2, 0.0f, 1.0f - percentW, 1.0f);
			}
		}
		
		mScoreContainer = GameObject.FindGameObjectWithTag("ScoreContainer");
		// Both this field and mVampsContainer below hold the object tagged VampsContainer: one is
		// toggled by ShowVamps and the other supplies the count label.
		mVampsNumberContainer = GameObject.FindGameObjectWithTag("VampsContainer");
		mTimerContainer = GameObject.FindGameObjectWithTag("TimerContainer");
		mVampsContainer = GameObject.FindGameObjectWithTag("VampsContainer");
		mFlagContainer = GameObject.FindGameObjectWithTag("FlagContainer");
		mFPSLabel = GameObject.FindGameObjectWithTag("FPS Label");
		mPauseSymbol = GameObject.FindGameObjectWithTag("PauseSymbol");
	}

	protected override void Start()
	{
		base.Start();

		if (mTimerContainer != null)
		{
			mTimerContainer.SetActive(ShowTimer);
		}

		if (mVampsContainer != null)
		{
			mVampsContainer.SetActive(ShowVamps);
		}

		if (mFlagContainer != null)
		{
			mFlagContainer.SetActive(ShowFlag);
		}

		if (mFPSLabel != null)
		{
			mFPSLabel.SetActive(ShowFPS);
		}

		if (mPauseSymbol != null)
		{
			mPauseSymbol.SetActive(ShowPause);
		}

		// Every dialog box tagged in the scene starts hidden.
		mDialogBoxes = GameObject.FindGameObjectsWithTag("DialogBox");

		foreach (GameObject box in mDialogBoxes)
		{
			box.SetActive(false);
		}

		mMultiplierContainer = GameObject.FindGameObjectWithTag("MultiplierContainer");
		mPauseButton = GameObject.FindGameObjectWithTag("PauseButton");
		mArrowMovement = GameObject.FindGameObjectWithTag("ArrowMovement");
		if (mArrowMovement != null)
		{
			mArrowMovement.SetActive(false);
		}

		GameObject attackButton = GameObject.FindGameObjectWithTag("AttackButton");

		if (attackButton != null)
		{
			mAttackButtonCollider = attackButton.GetComponent<Collider>();
		}

		GameObject jumpButton = GameObject.FindGameObjectWithTag("JumpButton");

		if (jumpButton != null)
		{
			mJumpButtonCollider = jumpButton.GetComponent<Collider>();
		}

		GameObject directionWheel = GameObject.FindGameObjectWithTag("DirectionWheel");

		if (directionWheel != null)
		{
			mDirectionWheelCollider = directionWheel.GetComponent<Collider>();
		}

		UIEventListener.Get(mPauseButton).onClick += PauseButtonOnClick;

		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		// PlayerDead stops the timer when the player dies.
		mPlayer.RegisterPlayerDeathCallback(PlayerDead);

		PauseMenu = GameObject.FindGameObjectWithTag("PauseMenu");
		DeathMenu = GameObject.FindGameObjectWithTag("DeathMenu");

		// The death menu carries either the campaign or the survival controller. Whichever one is
		// found is initialised and given a back-reference to this HUD.
		if (DeathMenu.GetComponent<DeathMenuViewController>() != null)
		{
			DeathMenu.GetComponent<DeathMenuViewController>().Initialize();
			DeathMenu.GetComponent<DeathMenuViewController>().InGameGUI = this;
		}
		else if (DeathMenu.GetComponent<DeathMenuSurvivalViewController>() != null)
		{
			DeathMenu.GetComponent<DeathMenuSurvivalViewController>().Initialize();
			DeathMenu.GetComponent<DeathMenuSurvivalViewController>().InGameGUI = this;
		}

		PauseMenu.GetComponent<PauseMenuViewController>().Initialize();
		PauseMenu.GetComponent<PauseMenuViewController>().InGameGUI = this;

		if (PauseMenu != null)
		{
			PauseMenu.SetActive(false);
		}

		if (DeathMenu != null)
		{
			DeathMenu.SetActive(false);
		}

		ArrowMovement.SetActive(false);

		// A level name ending in "0" starts from a score of zero. Any other level keeps the score
		// carried in DataManager.
		if (DataManager.Instance.LevelToLoad.EndsWith("0"))
		{
			DataManager.Instance.Score = 0;
		}

		// Starting the displayed score at the stored value means the ticker only animates points
		// earned from here on.
		mTempScore = DataManager.Instance.Score;

		if (mScoreContainer != null)
		{
			mScoreLabel = mScoreContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
		}

		if (mFlagContainer != null && ShowFlag)
		{
			mFlagLabel = mFlagContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
		}

		if (mVampsNumberContainer != null && ShowVamps)
		{
			mVampsNumberLabel = mVampsNumberContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
			mVampsNumberLabel.text = CheckpointManager.Instance.TotalEnemiesCurrentValue.ToString("D3");
		}

		if (mMultiplierContainer != null)
		{
			mMultiplierLabel = mMultiplierContainer.GetComponent<ResolutionObjectChooser>().GetComponentInChildren<UILabel>();
		}

		if (mScoreLabel != null)
		{
			// D8 pads the score to eight digits, so 1234 shows as 00001234.
			mScoreLabel.text = mTempScore.ToString("D8");
		}

		StartJob(UpdateScoreAndDistanceLabel(), true);

		if (mTimerContainer != null)
		{
			mTimerLabel = mTimerContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
		}

		string timeString = GetTimerString();

		// The label is filled before the job starts because the job waits a full second before its
		// first update.
		if (ShowTimer)
		{
			mTimerLabel.text = timeString;
			mTimerJobId = StartJob(UpdateTimer());
		}

		CheckpointManager.Instance.RegisterVampsNumberCallback(UpdateVampsNumber);
	}

	public void SetTimerText(string text)
	{
		mTimerLabel.text = text;
	}

	string GetTimerString()
	{
		int seconds = (LevelTime % 60);
		return (LevelTime / 60).ToString() + ":" + seconds.ToString("D2");
	}

	public void AddScore(int score)
	{
		// Points are scaled by the live enemy multiplier before they are stored, so 50 points at
		// x3 add 150. The label catches up later through the ticker.
		DataManager.Instance.Score += score * EnemyManagementSystem.Instance.EnemyMultiplier;
	}

	/// <summary>
	/// Every 0.1 s this steps mTempScore toward the real score by the largest power of ten not
	/// exceeding the gap, with steps capped at 10,000,000. A gap of 345 goes to 245, 145 and 45,
	/// then falls by tens to 5 and by ones to 0. Large gains roll quickly and small ones count one
	/// by one. A drop in the score snaps the label straight down.
	/// </summary>
	IEnumerator UpdateScoreAndDistanceLabel()
	{
		while (true)
		{
			if (mTempScore < DataManager.Instance.Score)
			{
				if (DataManager.Instance.Score - mTempScore < 10)
				{
					mTempScore++;
				}
				else if (DataManager.Instance.Score - mTempScore < 100)
				{
					mTempScore += 10;
				}
				else if (DataManager.Instance.Score - mTempScore < 1000)
				{
					mTempScore += 100;
				}
				else if (DataManager.Instance.Score - mTempScore < 10000)
				{
					mTempScore += 1000;
				}
				else if (DataManager.Instance.Score - mTempScore < 100000)
				{
					mTempScore += 10000;
				}
				else if (DataManager.Instance.Score - mTempScore < 1000000)
				{
					mTempScore += 100000;
				}
				else if (DataManager.Instance.Score - mTempScore < 10000000)
				{
					mTempScore += 1000000;
				}
				else
				{
					mTempScore += 10000000;
				}

				mScoreLabel.text = mTempScore.ToString("D8");
			}
			else if (mTempScore > DataManager.Instance.Score)
			{
				mTempScore = DataManager.Instance.Score;

				mScoreLabel.text = mTempScore.ToString("D8");
			}

			if (ShowFlag)
			{
				// With EndX 100, player x 60 and YardsPerX 2.5, the remaining distance is 40 * 2.5
				// = 100 yards.
				float yardsToGo = (EndX - mPlayer.Position.x) * YardsPerX;

				// Past EndX the distance would turn negative, so it is held at zero.
				if (yardsToGo < 0.0f)
				{
					yardsToGo = 0.0f;
				}

				if (mFlagLabel != null)
				{
					// The (int) cast truncates and D4 pads, so 87.5 yards shows as 0087 yd.
					mFlagLabel.text = ((int)yardsToGo).ToString("D4") + " yd.";
				}
			}
	
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Counts LevelTime down, or up when CountTimeUpwards is set, one step per second of scaled
	/// time. Because of this, the timer halts while Time.timeScale is zero.
	/// </summary>
	IEnumerator UpdateTimer()
	{
		while (true)
		{
			if (!CountTimeUpwards)
			{
				if (LevelTime > 0)
				{
					yield return new WaitForSeconds(1.0f);
					LevelTime--;
					mTimerLabel.text = GetTimerString();
					// Each of the last ten seconds, from 10 down to 0, plays the ticking sound
					// when ticking is enabled.
					if (LevelTime <= 10 && TimerTicksWhenTimeIsRunningOut)
						AudioController.Play("ClockTicking");
				}
				else
				{
					// With no out-of-time cinematic, LevelTime keeps falling below zero in 0.25 s
					// steps to drive a blink. At 0 and at every multiple of 4 the label shows
					// 0:00, TimeOut plays and Hit2Event(10) is called, which happens once per
					// second. The values -2, -6 and so on show 0:00, and odd values blank the
					// label.
					if (CinematicForOutOfTime == null)
					{
						yield return new WaitForSeconds(0.25f);
						if (Mathf.Abs(LevelTime % 4) == 0)
						{
							mTimerLabel.text = "0:00";
							AudioController.Play("TimeOut");
							mPlayer.Hit2Event(10);
						}
						else if (Mathf.Abs(LevelTime % 2) == 0)
							mTimerLabel.text = "0:00";
						else
							mTimerLabel.text = string.Empty;
						
						LevelTime--;
					}
					else
					{
						// The cinematic plays only if the player still has energy. In either case
						// the loop ends, so this job finishes.
						if (mPlayer.Energy > 0)
						{
							ActivateControls(false);
							mPlayer.DontAnswerToInput = true;
							
							// The current scene is recorded as the previous one before it is
							// replaced, so that value is kept.
							CheckpointManager.Instance.PreviousCinematicScene = 
								CheckpointManager.Instance.CurrentCinematicScene;
							CheckpointManager.Instance.CurrentCinematicScene = CinematicForOutOfTime;
							
							CinematicForOutOfTime.Scene();
						}
						break;		
					}
				}
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
				LevelTime++;
				mTimerLabel.text = GetTimerString();
			}
		}
	}

	public void UpdateTimerLabel()
	{
		mTimerLabel.text = GetTimerString();
	}

	/// <summary>
	/// Raises the shared multiplier by one and caps it at 999, which keeps it within three digits.
	/// </summary>
	public void AddToMultiplier()
	{
		EnemyManagementSystem.Instance.EnemyMultiplier++;

		if (EnemyManagementSystem.Instance.EnemyMultiplier > 999)
		{
			EnemyManagementSystem.Instance.EnemyMultiplier = 999;
		}
		
		DataManager.Instance.CheckMultiplierAchievements(EnemyManagementSystem.Instance.EnemyMultiplier);
		
		int multiplier = EnemyManagementSystem.Instance.EnemyMultiplier;
		
		// The intro animation is chosen by digit count, so it is replayed when nothing is showing
		// or when the value has just reached 10 or 100 and gained a digit. In other cases only the
		// label changes.
		if (!mIsShowingMultiplier || multiplier == 10 || multiplier == 100)
		{
			StopJob(mMultiplierJobId);
			
			mMultiplierLabel.text = "x" + multiplier;
			
			mMultiplierJobId = StartJob(ShowMultiplier());
		}
		else
		{
			// Restarting the hide job restarts the timeout, so each hit extends how long the
			// multiplier stays on screen.
			StopJob(mMultiplierJobId);

			mMultiplierJobId = StartJob(WaitAndHideMultiplier());
			
			mMultiplierLabel.text = "x" + multiplier;
		}
	}
	
	/// <summary>
	/// Shows the multiplier for a 0.5 s intro plus GetMultiplierTimeOut(), then blinks it. Each
	/// toggle waits interval seconds, starting at 0.11, and interval then shrinks by 0.3 times that
	/// frame's deltaTime. The blinks speed up until interval reaches zero.
	/// </summary>
	IEnumerator ShowMultiplier()
	{
		mIsShowingMultiplier = true;

		mMultiplierLabel.enabled = true;
		mMultiplierContainer.animation.Play("Multiplier" + EnemyManagementSystem.Instance.EnemyMultiplier.ToString().Length + "DigitIn");
		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(EnemyManagementSystem.Instance.GetMultiplierTimeOut());

		float interval = 0.11f;
		while (interval > 0.0f)
		{
			mMultiplierLabel.enabled = !mMultiplierLabel.enabled;
			
			yield return new WaitForSeconds(interval); 
			
			interval -= 0.3f * Time.deltaTime;
		}

		mMultiplierLabel.enabled = false;
		// The out animation is picked from the digit count before the multiplier is reset to 1.
		// Resetting first would always select the one-digit animation.
		mMultiplierContainer.animation.Play("Multiplier" + EnemyManagementSystem.Instance.EnemyMultiplier.ToString().Length + "DigitOut");
		EnemyManagementSystem.Instance.EnemyMultiplier = 1;
		mIsShowingMultiplier = false;
	}

	/// <summary>
	/// Applies the same timeout and blink as ShowMultiplier but skips the intro animation. It is
	/// used when a hit arrives while the multiplier is already shown.
	/// </summary>
	IEnumerator WaitAndHideMultiplier()
	{
		mMultiplierLabel.enabled = true;

		yield return new WaitForSeconds(EnemyManagementSystem.Instance.GetMultiplierTimeOut());

		float interval = 0.11f;
		while (interval > 0.0f)
		{
			mMultiplierLabel.enabled = !mMultiplierLabel.enabled;

			yield return new WaitForSeconds(interval); 

			interval -= 0.3f * Time.deltaTime;
		}

		mMultiplierLabel.enabled = false;
		mMultiplierContainer.animation.Play("Multiplier" + EnemyManagementSystem.Instance.EnemyMultiplier.ToString().Length + "DigitOut");
		EnemyManagementSystem.Instance.EnemyMultiplier = 1;
		mIsShowingMultiplier = false;
	}

	/// <summary>
	/// Ends any shown multiplier at once. A multiplier of 1 means nothing is shown, so that case is
	/// left alone.
	/// </summary>
	public void HideMultiplier()
	{
		if (EnemyManagementSystem.Instance.EnemyMultiplier != 1)
		{
			StopJob(mMultiplierJobId);
			mMultiplierLabel.enabled = false;
			mMultiplierContainer.animation.Play("Multiplier" + EnemyManagementSystem.Instance.EnemyMultiplier.ToString().Length + "DigitOut");
			EnemyManagementSystem.Instance.EnemyMultiplier = 1;
			mIsShowingMultiplier = false;
		}
	}

	public void UpdateVampsNumber()
	{
		if (mVampsNumberLabel != null)
		{
			mVampsNumberLabel.text = CheckpointManager.Instance.TotalEnemiesCurrentValue.ToString("D3");
		}
	}

	/// <summary>
	/// Unity calls this with true when the app goes to the background and with false when it
	/// returns. On return, the pause menu opens only if a pause was recorded, and only under the
	/// same conditions as the pause button.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			mPaused = true;
		}
		else if (mPaused)
		{
			if (mPlayer.Energy > 0.0f && 
			    !mLoadingCantStop &&
			    GameObject.FindGameObjectWithTag("Loading UI Out") == null)
			{
				PauseButtonOnClick(gameObject);
			}

			mPaused = false;
		}
	}


	/// <summary>
	/// Pauses only while the player has energy, no load has begun and no object tagged Loading UI
	/// Out exists. Setting Time.timeScale to zero also stalls every WaitForSeconds job here,
	/// including the timer and multiplier jobs.
	/// </summary>
	public void PauseButtonOnClick(GameObject go)
	{
		if (mPlayer.Energy > 0.0f && 
		    !mLoadingCantStop &&
		    GameObject.FindGameObjectWithTag("Loading UI Out") == null)
		{
			AudioController.PauseAll();
			
			Time.timeScale = 0.0f;
			
			GUIManager.Instance.ActivateControls("Ingame GUI", false);
			
			PauseMenu.SetActive(true);
			
			PauseMenu.GetComponent<PauseMenuViewController>().Show();
		}
	}

	/// <summary>
	/// Enables or disables the colliders of the jump button, attack button and direction wheel,
	/// skipping any control that was not found. Without its collider, a control stops receiving
	/// touches.
	/// </summary>
	public void ActivateControls(bool activate)
	{
		if (mJumpButtonCollider != null)
		{
			mJumpButtonCollider.enabled = activate;
		}

		if (mAttackButtonCollider != null)
		{
			mAttackButtonCollider.enabled = activate;
		}

		if (mDirectionWheelCollider != null)
		{
			mDirectionWheelCollider.enabled = activate;
		}

		// On deactivation, any drag held by DragSpin is cleared and each control is sent
		// OnPress(false), so a finger held down at that moment counts as released.
		if (!activate)
		{
			if (DragSpin.mLastTouch != null)
			{
				DragSpin.mLastTouch.pressed = null;
				DragSpin.mLastTouch = null;
			}

			if (mDirectionWheelCollider != null)
			{
				mDirectionWheelCollider.gameObject.SendMessage("OnPress", false);
			}

			if (mJumpButtonCollider != null)
			{
				mJumpButtonCollider.gameObject.SendMessage("OnPress", false);
			}

			if (mAttackButtonCollider != null)
			{
				mAttackButtonCollider.gameObject.SendMessage("OnPress", false);
			}
		}
	}

	void PlayerDead()
	{
		if (ShowTimer)
		{
			StopTimer();
		}
	}

	public void StopTimer()
	{
		// If the timer stops mid-blink with the label blank, the label is set back to 0:00.
		if (mTimerLabel.text == string.Empty)
		{
			mTimerLabel.text = "0:00";
		}

		StopJob(mTimerJobId);
	}

	/// <summary>
	/// Refreshes the label from LevelTime and stops the old job before starting a new one, so only
	/// one job changes LevelTime.
	/// </summary>
	public void RestartTimer()
	{
		if (ShowTimer)
		{
			mTimerLabel.text = GetTimerString();
			
			StopJob(mTimerJobId);
			mTimerJobId = StartJob(UpdateTimer());
		}
	}

	public void ShowBossHealth()
	{
		// The container is looked up by tag on each call, so it must exist whenever these methods
		// are called.
		GameObject healthContainer = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		healthContainer.animation.Play("BossHealthShow");
	}
	
	public void HideBossHealth()
	{
		GameObject healthContainer = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		healthContainer.animation.Play("BossHealthHide");
	}
}
