/*
 * Runs an endless survival wave that gets harder over time until the player's energy reaches 0.
 * Scene starts SceneCo as a job. After 1.5 seconds SceneCo loads this scene's enemy types and
 * chances into the shared EnemyManagementSystem and starts generation. Then, each frame, it raises
 * difficulty, the rage chances and the on-screen enemy cap. Cleanup stops the job.
 */
using System;
using System.Collections;
using UnityEngine;

public class CinematicSurvival : CinematicScene
{
	/* Private variables */
	private InGameGUIViewController mInGameGUIViewController;
	
	public ManagedEnemyType[] EnemyTypes;
	public int TotalNumEnemies = 10000000;
	public int SimultaneousEnemies = 2;
	public float DifficultyFactor = 1;
	public float ChanceOfCollectable = 0.4f;
	public float ChanceOfAmmoCollectable = 0.3f;
	public float ChanceOfValuableCollectable = 0.3f;
	public float ChanceOfSpawningInRage;
	public float ChanceOfEnragedWhenRepositioned = 0.2f;
	
	private ActorCamera mCamera;
	long mSceneJobId;
	
	/* CinematicScene methods */
	public override void Scene()
	{   
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
        mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		
		mSceneJobId = StartJob(SceneCo(), true, true, true);
	}
	
	IEnumerator SceneCo()
	{   
		yield return new WaitForSeconds(1.5f);
				
		EnemyManagementSystem.Instance.Enemies = EnemyTypes;
		EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = new Action(AllEnemiesDeadCallBack);
		EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
		EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
		EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = ChanceOfSpawningInRage;
		EnemyManagementSystem.Instance.EnemyChanceEnragedWhenRepositioned = ChanceOfEnragedWhenRepositioned;
		
		EnemyManagementSystem.Instance.GenerateEnemies(TotalNumEnemies, SimultaneousEnemies);
		
		EnemyManagementSystem ems = EnemyManagementSystem.Instance;
		float lastTimeIncreaseEnemies = Time.time;
		while (mPlayer.Energy > 0)
		{
			// Adds 1/180 per second, so DifficultyFactor grows by 1 every 180 seconds.
			ems.DifficultyFactor += 0.0055555557f * Time.deltaTime;
			// Both rage chances rise by 0.02/6 per second, about 0.0033, so one starting at 0
			// reaches 1 in 300 seconds. The last step is clamped to exactly 1, and the != 1 check
			// then stops further changes.
			if (ems.EnemyChanceOfSpawnInRage != 1)
			{
				if (ems.EnemyChanceOfSpawnInRage + (0.02f/6f) * Time.deltaTime < 1)
					ems.EnemyChanceOfSpawnInRage += (0.02f/6f) * Time.deltaTime;
				else
					ems.EnemyChanceOfSpawnInRage = 1;
			}
			if (ems.EnemyChanceEnragedWhenRepositioned != 1)
			{
				if (ems.EnemyChanceEnragedWhenRepositioned + (0.02f/6f) * Time.deltaTime < 1)
					ems.EnemyChanceEnragedWhenRepositioned += (0.02f/6f) * Time.deltaTime;
				else
					ems.EnemyChanceEnragedWhenRepositioned = 1;
			}
			// Every 30 seconds the on-screen cap grows by one until it reaches 8; starting from 2,
			// that takes six steps, about 180 seconds.
			if (Time.time - lastTimeIncreaseEnemies > 30 && ems.GetMaxEnemiesOnScreen() < 8)
			{
				ems.SetMaxEnemiesOnScreen(ems.GetMaxEnemiesOnScreen() + 1);
				lastTimeIncreaseEnemies = Time.time;
			}
				
			yield return null;
		}
	}
	
	/// <summary>
	/// Does nothing, but assigning it replaces any callback already set on EnemyManagementSystem.
	/// </summary>
	private void AllEnemiesDeadCallBack()
	{
	}

	public override void Cleanup()
	{
		StopJob(mSceneJobId);
	}
}
