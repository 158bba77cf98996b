/*
 * Runs a timed checkpoint sequence. Scene halts arrow movement and starts SceneCo as a job.
 * SceneCo switches on three lights one second apart, then loads the spawn settings from the
 * required Checkpoint and steps them through timed waves, ending early once player energy is zero
 * or below. Cleanup stops the job, rewinds and hides the lights, and resets the collectable
 * chances and the timer. Start must run first because Scene and Cleanup use the references it
 * caches.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Unity adds a Checkpoint when this component is added, so GetComponent in Start finds one.
/// </summary>
[RequireComponent(typeof(Checkpoint))]
public class CinematicCheckpointVamptasiaRoom2 : CinematicScene 
{
	private Checkpoint 			mCheckpoint;
	public GameObject 			Fade;
	public GameObject			PinkLight;
	public GameObject			BlueLight;
	public GameObject			YellowLight;

	private InGameGUIViewController mInGameGUIViewController;
	/// <summary>
	/// Kept so that StopScene, and Cleanup through it, can stop the running SceneCo job.
	/// </summary>
	private long mSceneJobId;

	private void Start()
	{
		mCheckpoint = GetComponent<Checkpoint>();

		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		// mPlayer is inherited from CinematicScene.
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
	}

	public override void Scene()
	{
		mPlayer.StopArrowMovement();
		mSceneJobId = StartJob(SceneCo(), true, true, true);
	}

	private IEnumerator SceneCo()
	{
		mInGameGUIViewController.RestartTimer();

		//Play tiki sound
		if(DataManager.Instance.MusicOn)
		{
			AudioController.Play("Tiki");
		}

		yield return (new WaitForSeconds(1.5f));
		AudioController.Play("Switch Breaker 01");
		//Picar PinkLight
		PinkLight.SetActive(true);
		PinkLight.animation.Play();
		yield return (new WaitForSeconds(1.0f));
		AudioController.Play("Switch Breaker 02");
		//Picar BlueLight
		BlueLight.SetActive(true);
		BlueLight.animation.Play();
		yield return (new WaitForSeconds(1.0f));
		AudioController.Play("Switch Breaker 02");
		//Picar YellowLight
		YellowLight.SetActive(true);
		YellowLight.animation.Play();

		// Spawn settings come from the required Checkpoint. Setting the callback to null drops any
		// callback another scene left on the shared instance.
		EnemyManagementSystem.Instance.Enemies 						= mCheckpoint.EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack 		= null;
		EnemyManagementSystem.Instance.DifficultyFactor 			= mCheckpoint.DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable 			= mCheckpoint.ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable 		= mCheckpoint.ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable	= mCheckpoint.ChanceOfValuableCollectable;

		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage	= 0.25f;
		EnemyManagementSystem.Instance.GenerateEnemies(30000, 4);

		// Counting from the yellow light, the settings change at 0, 30, 60, 82.5, 92.5 and 97.5
		// seconds. An early exit leaves the last settings in place.
		yield return (new WaitForSeconds(30.0f));
		if(mPlayer.Energy <= 0)	yield break;

		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.3f;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, 5);

		yield return (new WaitForSeconds(30.0f));
		if(mPlayer.Energy <= 0)	yield break;

		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.45f;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, 5);

		yield return (new WaitForSeconds(22.5f));
		if(mPlayer.Energy <= 0)	yield break;

		// This is the final stretch. Cleanup later sets all three chances to 0.3.
		EnemyManagementSystem.Instance.ChanceOfCollectable			= 0.8f;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable 		= 0.3f;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable	= 0;
		
		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.3f;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, 3);

		yield return (new WaitForSeconds(10.0f));
		if(mPlayer.Energy <= 0)	yield break;

		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.2f;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(30000, 1);

		yield return (new WaitForSeconds(5.0f));
		if(mPlayer.Energy <= 0)	yield break;

		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = 0.0f;
		EnemyManagementSystem.Instance.SetNumberOfEnemies(0, 0);
	}

	public void StopScene()
	{
		StopJob(mSceneJobId);
	}

	public override void Cleanup()
	{
		StopScene();
		Fade.SetActive(false);

		// Setting time to 0 and calling Sample applies the first frame before Stop, so each light
		// is hidden in its start pose. The clip names must match each light's Animation.
		PinkLight.animation["Right light animation"].time = 0.0f;
		PinkLight.animation.Sample();
		PinkLight.animation.Stop();
		PinkLight.SetActive(false);

		BlueLight.animation["Center light animation"].time = 0.0f;
		BlueLight.animation.Sample();
		BlueLight.animation.Stop();
		BlueLight.SetActive(false);

		YellowLight.animation["Left light animation"].time = 0.0f;
		YellowLight.animation.Sample();
		YellowLight.animation.Stop();
		YellowLight.SetActive(false);

		// Uses the same MusicOn condition that SceneCo used to play the sound.
		if(DataManager.Instance.MusicOn)
		{
			AudioController.Stop("Tiki");
		}
		
		EnemyManagementSystem.Instance.ChanceOfCollectable			= 0.3f;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable 		= 0.3f;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable	= 0.3f;

		mInGameGUIViewController.StopTimer();
	}
}
