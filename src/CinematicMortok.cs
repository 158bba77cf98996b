/*
 * Stages a boss encounter. On its first run it zooms the camera out, fades in a music loop, walks
 * the player to a target point, then spawns the boss to the right and walks it in. It shows a
 * dialog, swaps to the level music and returns control to the player. Scene configures the enemy
 * manager, computes the target and refills the boss health bar before starting SceneCo as a
 * tracked job. On later runs it skips the dialog, waits for the player to pass the target x and
 * spawns the boss directly. Both paths end by fixing the camera bounds and calling Initialize on
 * the boss.
 */
using UnityEngine;
using System.Collections;
using System;

public class CinematicMortok : CinematicScene 
{
	public Vector3 Pos;
	InGameGUIViewController mInGameGUIViewController;
	Mortok mMortok;

	public ManagedEnemyType[] EnemyTypes;

	public DialogBox DialogBox1;

	bool mPlayerReachedPos;
	bool mFinanceBossReachedPos;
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

	AudioObject mMusicLoop;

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

	IEnumerator FadeInMusicLoop()
	{
		// Volume rises by deltaTime/5 per frame, so going from 0 to 1 takes about five seconds; at
		// 60 fps that is about 0.0033 per frame.
		while (mMusicLoop.volume < 1)
		{
			mMusicLoop.volume += Time.deltaTime / 5.0f;
			yield return null;
		}
	}

	IEnumerator FadeOutMusicLoop()
	{
		while (mMusicLoop.volume > 0)
		{
			// From full volume this takes about three seconds before the loop is stopped; the job
			// id is not kept, so Cleanup's StopJob does not end this fade.
			mMusicLoop.volume -= Time.deltaTime / 3.0f;
			yield return null;
		}
		
		mMusicLoop.Stop ();
	}

	public override void Scene ()
	{
		if (!DidDialog)
		{
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.2f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.35f;
			
			// The loop is started silent and faded in by a separate job, only when music is on;
			// otherwise mMusicLoop stays null, which Cleanup checks.
			if (DataManager.Instance.MusicOn)
			{
				mMusicLoop =  AudioController.Play("Mortok Music Loop");
				mMusicLoop.volume = 0;
				StartJob (FadeInMusicLoop());
			}
		}
		
		// The flags are cleared so that a replayed scene waits for fresh callbacks.
		mPlayerReachedPos = false;
		mFinanceBossReachedPos = false;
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
		
		// reset healthbar
		GameObject healthbar = GameObject.FindGameObjectWithTag("BossHealthBar");
		healthbar.GetComponent<UIFilledSprite>().fillAmount = 1.0f;
		
		mSceneJobId = this.StartJob(this.SceneCo(pos));
	}
	

	void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}
	
	void FinanceBossReachedPos()
	{
		mFinanceBossReachedPos = true;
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
			// Here the player must arrive before the boss is spawned; the two steps run in
			// sequence, not side by side.
			mPlayer.MoveTo(pos, PlayerReachedPos);
			
			// wait until player reached his position
			while (!mPlayerReachedPos)	
			{
				yield return null;
			}
			
			mCamera.FollowPlayerSecondsOfInterpolation = 1.5f;
			mCamera.FollowPlayerXOffset = 1.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 1.3f;

			mMortok = null;
			// Retried once per frame until the manager returns an enemy 6.2 units right of Pos;
			// the result is cast to Mortok.
			while (mMortok == null)
			{
				mMortok = (Mortok) EnemyManagementSystem.Instance.PutEnemyOnScreen (0, Pos + new Vector3(6.2f, 0, 0));
				yield return null;
			}
			// The health bar appears as soon as the boss exists, before it walks to 2 units right
			// of Pos.
			mInGameGUIViewController.ShowBossHealth();
			
			mMortok.SetMortokV1();
			mMortok.MoveTo(Pos + new Vector3(2f,0,0), FinanceBossReachedPos);
			
			// wait until boss reached his position
			while (!mFinanceBossReachedPos)	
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

			if (DataManager.Instance.MusicOn)
			{
				// The fade-out runs alongside the newly started level music, so both play for
				// about three seconds.
				StartJob (FadeOutMusicLoop());
				AudioController.Play(SoundSwitch.Instance.Music);
			}
			
			mInGameGUIViewController.RestartTimer ();
			mPlayer.DontAnswerToInput = false;
			
			// change camera state to FollowPlayer
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1.0f;
			
			mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0;

			// Movement is stopped and controls are re-enabled before the half-second pause, and
			// DidDialog is set only after that pause.
			mPlayer.StopArrowMovement();
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
			yield return new WaitForSeconds (0.5f);
			DidDialog = true;
		}
		else
		{
			while (mPlayer.Position.x < pos.x)
			{
				yield return null;
			}
			
			mInGameGUIViewController.RestartTimer ();
			
			if (DataManager.Instance.MusicOn)
			{
				AudioController.Play(SoundSwitch.Instance.Music);
			}
			
			mMortok = null;
			// Replay path: the boss is spawned right after the crossing, and SetMortokV1 is
			// applied only once a non-null enemy comes back.
			while (mMortok == null)
			{
				mMortok = (Mortok) EnemyManagementSystem.Instance.PutEnemyOnScreen (0, Pos + new Vector3(6.2f, 0, 0));
				if (mMortok != null)
				{
					mMortok.SetMortokV1();
				}
				yield return null;
			}
			mInGameGUIViewController.ShowBossHealth();
		}
			
		// Both branches leave mMortok non-null here, because each spawn loop exits only on a
		// non-null result.
		mCamera.SetTempRestriction (10044.77f, 10050.38f);

		mMortok.Initialize();
	}

	void AllEnemiesDeadCallBack ()
	{
	
	}

	public override void Cleanup ()
	{
		// resets messagebox and its text and deactivate it
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		DialogBox1.gameObject.SetActive(false);
		
		this.StopJob(mSceneJobId);

		// mMortok can still be null if Cleanup runs before the spawn loop succeeds.
		if (mMortok != null)
		{
			mMortok.InactivateAllBoneAnimations();
			mMortok.StopDroneSound();
		}
		
		if (mMusicLoop != null)
		{
			mMusicLoop.Stop ();
		}
		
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
