/*
 * Stages a boss encounter. On its first run it zooms the camera out, walks the player to a target
 * point, spawns the boss 5 units right of Pos and walks it in. It then shows a dialog and returns
 * control, with the camera held in a window around the player. Scene configures the enemy manager,
 * computes the target and refills the boss health bar before starting SceneCo as a tracked job. On
 * later runs it skips the dialog, waits for the player to pass the target x and spawns the boss at
 * once. Both paths end by calling Initialize on the boss.
 */
using UnityEngine;
using System.Collections;
using System;

public class CinematicMrsSullivan : CinematicScene 
{
	public Vector3 Pos;
	InGameGUIViewController mInGameGUIViewController;
	MrsSullivan mMrsSullivan;

	public ManagedEnemyType[] EnemyTypes;

	public DialogBox DialogBox1;

	bool mPlayerReachedPos;
	bool mMrsSullivanReachedPos;
	bool mDialogBox1End;
	ActorCamera mCamera;

	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;
	
    public float DifficultyFactor = 1.0f;
    public float ChanceOfCollectable = 0.4f;
    public float ChanceOfAmmoCollectable = 0.1f;
    public float ChanceOfValuableCollectable = 0.6f;
    public int TotalNumEnemies = 1;
    public int SimultaneousEnemies = 1;

	long mSceneJobId;

	void Start()
	{
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		
		// DidDialog starts false for each new instance, so the first call to Scene always takes
		// the dialog path.
		DidDialog = false;
	}

	public override void Scene ()
	{
		if (!DidDialog)
		{
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.2f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.35f;
		}
		
		// The flags are cleared so that a replayed scene waits for fresh callbacks.
		mPlayerReachedPos = false;
		mMrsSullivanReachedPos = false;
		mDialogBox1End = false;
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;
		
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = new Action (AllEnemiesDeadCallBack);
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor; // you can change this to change difficult of generating enemies
		EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(TotalNumEnemies, SimultaneousEnemies);
		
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
		
		// The boss health bar is refilled to full before SceneCo starts.
		GameObject healthbar = GameObject.FindGameObjectWithTag("BossHealthBar");
		healthbar.GetComponent<UIFilledSprite>().fillAmount = 1.0f;
		
		mSceneJobId = this.StartJob(this.SceneCo(pos));
	}
	

	void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}
	
	void MrsSullivanReachedPos()
	{
		mMrsSullivanReachedPos = true;
	}
	
	void DialogBox1End()
	{
		mDialogBox1End = true;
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
			// The player must arrive before the boss is spawned; the steps run in sequence.
			mPlayer.MoveTo(pos, PlayerReachedPos);
			
			// wait until player reached his position
			while (!mPlayerReachedPos)	
			{
				yield return null;
			}

			mCamera.FollowPlayerSecondsOfInterpolation = 1.5f;
			mCamera.FollowPlayerXOffset = 1.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 1.3f;
			
			mMrsSullivan = null;
			// Retried once per frame until the manager returns an enemy; the result is cast to
			// MrsSullivan and then walks to 2 units right of Pos.
			while (mMrsSullivan == null)
			{
				mMrsSullivan = (MrsSullivan) EnemyManagementSystem.Instance.PutEnemyOnScreen (0, Pos + new Vector3(5.0f, 0, 0));
				yield return null;
			}
			mInGameGUIViewController.ShowBossHealth();
			
			mMrsSullivan.MoveTo(Pos + new Vector3(2f,0,0), MrsSullivanReachedPos);
			
			// wait until boss reached his position
			while (!mMrsSullivanReachedPos)	
			{
				yield return null;
			}
			
			// set the call backs and show the dialog box
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
			DialogBox1.Show();
			
			// wait until dialog 1 is exit
			while (!mDialogBox1End)	
			{
				yield return null;
			}

			mInGameGUIViewController.RestartTimer ();
			// The camera window is taken from where the player stands after the dialog; for a
			// player at x = 100 it spans 98.4 to 102.0.
			mCamera.SetTempRestriction (mPlayer.Position.x - 1.6f, mPlayer.Position.x + 2.0f);
			
			// change camera state to FollowPlayer
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1.0f;
			
			mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0;


			mPlayer.StopArrowMovement();
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
			yield return new WaitForSeconds (0.5f);
			DidDialog = true;
		}
		else
		{
			// Replay path: no dialog is shown; the boss is spawned once the player reaches the
			// target x from the left.
			while (mPlayer.Position.x < pos.x)
			{
				yield return null;
			}
			
			mMrsSullivan = null;
			while (mMrsSullivan == null)
			{
				mMrsSullivan = (MrsSullivan) EnemyManagementSystem.Instance.PutEnemyOnScreen (0, Pos + new Vector3(5.0f, 0, 0));
				yield return null;
			}
			
			// The same window as the first run, computed from the player's x after the spawn loop
			// finishes.
			mCamera.SetTempRestriction (mPlayer.Position.x - 1.6f, mPlayer.Position.x + 2.0f);
			mInGameGUIViewController.ShowBossHealth();
		}
			
		// Both branches leave mMrsSullivan non-null here, because each spawn loop exits only on a
		// non-null result.
		mMrsSullivan.Initialize();
	}

	void AllEnemiesDeadCallBack ()
	{
	
	}

	public override void Cleanup ()
	{
		// resets messagebox and its text and deactivate it
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		DialogBox1.gameObject.SetActive(false);
		
		// Stops SceneCo wherever it is waiting; the camera and controls below are then set to the
		// values the first-run path ends with.
		this.StopJob(mSceneJobId);
		
		// resets healthbar
		GameObject healthBarContainer = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		// Plays the container's reset animation; the fill amount itself is set back to full by the
		// next Scene.
		healthBarContainer.animation.Play("BossHealthReset");
		
		mPlayer.ResetPlayer();
		mPlayer.FadeIn(10);
		
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
		mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1.0f;
		
		mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
		mCamera.FollowPlayerXOffset = 0.3f;
		mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
		mCamera.FollowPlayerYOffset = 0;

		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;
		
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
	}
}
