/*
 * Runs a boss encounter: the player walks to a spot and a Transformer enemy is spawned beside it.
 * The enemy plays its join animation and is then initialized. Scene configures the camera and the
 * shared EnemyManagementSystem, builds the target point and starts SceneCo as a job. The first run
 * also shows a dialog box and reworks the camera, then sets DidDialog. Later runs skip the dialog
 * and wait for the player to pass the point on x. Cleanup stops audio and the job and restores the
 * camera, player and controls.
 */
using System;
using System.Collections;
using UnityEngine;

public class CinematicTransformer : CinematicScene
{
	/* Private variables */
	private InGameGUIViewController mInGameGUIViewController;
	private Transformer mTransformer;
	
	public Vector3 Pos;
	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;
	public ManagedEnemyType[] EnemyTypes;
	public int TotalNumEnemies = 1;
	public int SimultaneousEnemies = 1;
	public float DifficultyFactor = 1;
	public float ChanceOfCollectable = 0.4f;
	public float ChanceOfAmmoCollectable = 0.1f;
	public float ChanceOfValuableCollectable = 0.6f;
	public DialogBox DialogBox1;
	private bool mPlayerReachedPos;
	private bool mDialogBox1End;
	private ActorCamera mCamera;
	long mSceneJobId;
	
	/* Unity methods */	
	void Start ()
	{
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
        mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		// DidDialog is reset only here and Cleanup leaves it set, so after the first full run
		// every later call to Scene takes the short path.
		DidDialog = false;
	}
	
	/* CinematicScene methods */
	public override void Scene()
	{   
		if (!DidDialog)
		{
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 0.5f;
			mCamera.SetCameraState(ActorCameraState.ZoomOutFollowingPlayer);
			mCamera.FollowPlayerYOffset = -0.35f;
		}
		mPlayerReachedPos = false;
		mDialogBox1End = false;
		
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = new Action(AllEnemiesDeadCallBack);
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(TotalNumEnemies, SimultaneousEnemies);
		// Each axis uses Pos when its flag is set and the player's current value otherwise.
		Vector3 pos;
		if (UseX) pos.x = Pos.x; else pos.x = mPlayer.Position.x;
		if (UseY) pos.y = Pos.y; else pos.y = mPlayer.Position.y;
		if (UseZ) pos.z = Pos.z; else pos.z = mPlayer.Position.z;
		GameObject.FindGameObjectWithTag("BossHealthBar").GetComponent<UIFilledSprite>().fillAmount = 1;
		mSceneJobId = StartJob(SceneCo(pos), true, true, true);		
	}
	
	void PlayerReachedPos()
	{
		mPlayerReachedPos = true;
	}
	
	void DialogBox1End()
	{
		mDialogBox1End = true;
	}

	IEnumerator SceneCo(Vector3 pos)
	{
		//Cinematic part 1
		if (!DidDialog)
		{
			while (!mPlayer.CanBeAttacked())
             	yield return null;
			
			mPlayer.MoveTo(pos, PlayerReachedPos);
			mTransformer = null;
			// Spawning is retried each frame until PutEnemyOnScreen returns an enemy. It places
			// the enemy at Pos plus 2.8 on x, not at the per-axis target pos.
			while (mTransformer == null)
			{
				//Put transformer invisible behind the player
				mTransformer = (Transformer)EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(2.8f, 0, 0));
				yield return null;
			}
			mTransformer.PlayPreJoinIdleAnim();

			// MoveTo calls PlayerReachedPos on arrival, which ends this wait.
			while (!mPlayerReachedPos)
				yield return null;
			
			mCamera.FollowPlayerSecondsOfInterpolation = 1.5f;
			mCamera.FollowPlayerXOffset = 1.7f;
			mCamera.ZoomOutFollowPlayerXOffset = 1.7f;
			mInGameGUIViewController.ShowBossHealth();
			DialogBox1.gameObject.SetActive(true);
			DialogBox1.RegisterExitCallback(DialogBox1End);
			DialogBox1.Show();
			while (!mDialogBox1End)
				yield return null;
			
			// After the dialog the camera gets the same settings that Cleanup later applies, plus
			// a temporary restriction to the fixed range 10217.07 to 10220.
			mCamera.SetTempRestriction(10217.07f, 10220);
			mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1;
			mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
			mCamera.FollowPlayerXOffset = 0.3f;
			mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
			mCamera.FollowPlayerYOffset = 0;
			mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
			
			
			mInGameGUIViewController.RestartTimer();
			mPlayer.DontAnswerToInput = false;
			mPlayer.StopArrowMovement();
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
			
			DidDialog = true;
		}
		else
		{
			mTransformer = null;
			while (mTransformer == null)
			{
				//Put transformer invisible behind the player
				mTransformer = (Transformer)EnemyManagementSystem.Instance.PutEnemyOnScreen(0, Pos + new Vector3(2.8f, 0, 0));
				yield return null;
			}
			mTransformer.DeactivateColliders();
			mTransformer.PlayPreJoinIdleAnim();
			// Waits until the player's x is at least the target's; a player already past it does
			// not wait at all.
			while (mPlayer.Position.x < pos.x)
				yield return null;
			
			mCamera.SetTempRestriction(10217.07f, 10220);
			mInGameGUIViewController.ShowBossHealth();
		}
		
		//Cinematic part 2
		mTransformer.ActivateColliders();
		// Colliders, which the replay path switched off, are switched on before JoinAnimation
		// runs. Initialize is called only after that animation finishes.
		yield return StartCoroutine(StartJobAsCoroutine(mTransformer.JoinAnimation(), true, true));
		mTransformer.Initialize();
	}
	
	private void AllEnemiesDeadCallBack()
	{
	}

	public override void Cleanup()
	{
		AudioController.Stop("TransformerWhoosh");
		AudioController.Stop("FlightLoop");
	
		DialogBox1.MBLabel.GetComponent<UILabel>().text = string.Empty;
		DialogBox1.gameObject.SetActive(false);
		
		StopJob(mSceneJobId);
		GameObject healthBarContainer = GameObject.FindGameObjectWithTag("BossHealthBarContainer");
		healthBarContainer.animation.Play("BossHealthReset");
		mPlayer.ResetPlayer();
		mPlayer.FadeIn(10);
		// These camera values match the ones SceneCo sets after the dialog, returning the camera
		// to following the player.
		mCamera.OrthographicSizeSecondsOfInterpolationDivider = 1;
		mCamera.FollowPlayerSecondsOfInterpolation = 0.35f;
		mCamera.FollowPlayerXOffset = 0.3f;
		mCamera.ZoomOutFollowPlayerXOffset = 0.3f;
		mCamera.FollowPlayerYOffset = 0;
		mCamera.SetCameraState(ActorCameraState.FollowingPlayer);
		mInGameGUIViewController.ActivateControls(true);
		mPlayer.DontAnswerToInput = false;
	}
}
