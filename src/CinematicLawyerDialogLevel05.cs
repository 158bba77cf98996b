/*
 * Runs a scripted lawyer encounter. On its first run it zooms the camera out and walks the player
 * to a target point while a lawyer enemy spawns to the right and walks in. It then shows a dialog
 * box and a message box, hands control back to the player and releases the enemies. Scene
 * configures the enemy manager, computes the target and starts SceneCo as a job whose id Cleanup
 * uses to stop it. The reached and end flags are set by callbacks passed to the movement and UI
 * calls, and SceneCo polls them once per frame. On later runs, with DidDialog set, it skips the
 * dialog and waits for the player to cross the target x.
 */
using UnityEngine;
using System.Collections;
using System;

public class CinematicLawyerDialogLevel05 : CinematicScene 
{
	public Vector3 Pos;
	InGameGUIViewController mInGameGUIViewController;

	public ManagedEnemyType[] EnemyTypes;

	public DialogBox DialogBox1;
	public MessageBox MessageBox1;

	bool mPlayerReachedPos;
	bool mLawyerReachedPos;
	bool mDialogBox1End;
	bool mDialogBox2End;
	bool mMessageBox1End;
	bool mLastEnemyReachedPos;
	ActorCamera mCamera;
	
	ActorCameraState mCameraState;
	
	/// <summary>
	/// Per-axis switches: an axis that is on takes its value from Pos, and an axis that is off
	/// keeps the player's current coordinate.
	/// </summary>
	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;
	
    /// <summary>
    /// These are copied into EnemyManagementSystem each time Scene runs, so changes take effect on
    /// the next run.
    /// </summary>
    public float DifficultyFactor = 1.0f;
    public float ChanceOfCollectable = 0.4f;
    public float ChanceOfAmmoCollectable = 0.1f;
    public float ChanceOfValuableCollectable = 0.6f;
    public int TotalNumEnemies = 20;
    public int SimultaneousEnemies = 4;

	long mSceneJobId;
	/// <summary>
	/// Counts taps on DialogBox1 during one showing; it is reset in Scene and again just before the
	/// dialog is shown.
	/// </summary>
	int mDialogBoxTaps = 0;

	void Start()
	{
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
	}
	

	public override void Scene ()
	{
		if (!DidDialog)
		{
			mCameraState = mCamera.GetCameraState();
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.5f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.15f;
		}
		
		// All progress flags are cleared so that a replayed scene waits afresh instead of passing
		// straight through on values left from the previous run.
		mDialogBoxTaps = 0;
		mPlayerReachedPos = false;
		mLawyerReachedPos = false;
		mDialogBox1End = false;
		mDialogBox2End = false;
		mMessageBox1End = false;
		mLastEnemyReachedPos = false;
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;

		// This replaces whatever callback the manager held, so the camera restriction set in
		// SceneCo is released when this wave is cleared.
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = new Action (AllEnemiesDeadCallBack);
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor; // you can change this to change difficult of generating enemies
		EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(TotalNumEnemies, SimultaneousEnemies);
		
		// Example: with Pos (10,2,0), UseY false and the player at (3,5,0), the target becomes
		// (10,5,0).
		Vector3 pos = new Vector3(); 
		if (UseX)
		{
			pos.x = Pos.x;
		}
		else
		{
			pos.x = mPlayer.Position.x;
		}
		if (UseY)
		{
			pos.y = Pos.y;
		}
		else
		{
			pos.y = mPlayer.Position.y;
		}
		if (UseZ)
		{
			pos.z = Pos.z;
		}
		else
		{
			pos.z = mPlayer.Position.z;
		}
		
		mSceneJobId = this.StartJob(this.SceneCo(pos));
	}
	

	void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}
	
	void ThrowerReachedPos()
	{
		mLawyerReachedPos = true;
	}
	
	void DialogBox1End()
	{
		mDialogBox1End = true;
	}
	

	void DialogBox1Tapped()
	{
		mDialogBoxTaps++;

		// The equality check fires the sound and billing once per showing, on the twelfth tap;
		// taps 13 and beyond do nothing more.
		if (mDialogBoxTaps == 12)
		{
			AudioController.Play ("CashRegister"); 
			mPlayer.Billing(0.02f);
		}
	}
	
	void MessageBox1End()
	{
		mMessageBox1End = true;
	}
	
	void LastVampReachedPos()
	{
		mLastEnemyReachedPos = true;
	}

	IEnumerator SceneCo(Vector3 pos)
	{
		if (!DidDialog)
		{
			// wait for player to get save below A
			while (!mPlayer.CanBeAttacked())
			{
				yield return null;
			}

			// The player's walk and the lawyer's spawn and walk run at the same time, and the loop
			// below waits for both reached callbacks.
			mPlayer.MoveTo(pos, PlayerReachedPos);
			Enemy lawyer = null;
			
			// PutEnemyOnScreen can return null, so it is retried once per frame until an enemy
			// appears 5 units right of Pos; that enemy then walks to 1.4 units right of Pos.
			while (lawyer == null)
			{
				lawyer = EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(5.0f,0,0));
				yield return null;
			}
			lawyer.MoveTo(Pos + new Vector3(1.4f,0,0), ThrowerReachedPos);
				
			mCamera.FollowPlayerSecondsOfInterpolation = 1.5f;
			mCamera.FollowPlayerXOffset = 0.8f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.8f;
			
			while (!mPlayerReachedPos || !mLawyerReachedPos)
			{
				yield return null;
			}
			
			
			mDialogBoxTaps = 0;
			// Handlers registered on an earlier run are dropped here, so they are not called again
			// alongside the new ones.
			DialogBox1.mExitDialogBoxCallbacks = null;
			DialogBox1.mTapDialogBoxCallbacks = null;
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
            DialogBox1.RegisterTapCallback(DialogBox1Tapped);
			DialogBox1.Show();
			
			// wait until dialog 1 is exit
			while (!mDialogBox1End)	
			{
				yield return null;
			}
			
			MessageBox1.mExitMessageBoxCallbacks = null;
			MessageBox1.gameObject.SetActive(true);
			MessageBox1.RegisterExitCallback(MessageBox1End);
			MessageBox1.Show();
			
			// wait until messagebox is exit
			while (!mMessageBox1End)	
			{
				yield return null;
			}
			
			mInGameGUIViewController.RestartTimer();
			
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
			
			// Bounds the camera with fixed limits until AllEnemiesDeadCallBack resets them; the
			// replay branch sets the same limits.
			mCamera.SetTempRestriction (9998f, 10001f);
			
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1.0f;
			
			mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0;
			
			// DidDialog becomes true only after this pause, so if Cleanup stops the job before
			// then, the dialog plays again on the next run.
			yield return new WaitForSeconds (1.0f);
			DidDialog = true;
		}
		else
		{
			// Replay path: no dialog is shown, and the encounter starts once the player reaches
			// the target x from the left.
			while (mPlayer.Position.x < pos.x)
			{
				yield return null;
			}
			
			mCamera.SetTempRestriction (9998f, 10001f);
		}
			
		
		// Both branches reach this point, so enemies already on screen become active only after
		// the dialog or the crossing.
		EnemyManagementSystem.Instance.ActivateOnScreenEnemies();
	}

	void AllEnemiesDeadCallBack ()
	{
		mCamera.ResetTempRestriction(true);
	}

	public override void Cleanup ()
	{
		// resets messagebox and its text and deactivate it
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		DialogBox1.gameObject.SetActive(false);
		MessageBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		MessageBox1.gameObject.SetActive(false);
		
		// Stops SceneCo wherever it is waiting; the controls and camera settings below are then
		// set to the same values SceneCo ends with.
		this.StopJob(mSceneJobId);

		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;
		
		mPlayer.ResetPlayer();
		mPlayer.FadeIn(10);
		
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
		mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1.0f;
		
		mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
		mCamera.FollowPlayerXOffset = 0.3f;
		mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
		mCamera.FollowPlayerYOffset = 0;
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}
}
