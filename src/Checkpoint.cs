/*
 * Runs a trigger zone that starts an enemy encounter or cinematic scene when the player enters.
 * The first entry fires registered callbacks and turns detection off. For a blocking checkpoint,
 * the camera is locked to the zone until EnemyManagementSystem reports all enemies dead. For a
 * non-blocking one, spawns are counted through callbacks, and CheckDistance stops emission and
 * re-arms the trigger once the player walks away; re-entry then emits only the enemies still owed.
 */
using System;
using System.Collections;
using UnityEngine;

public class Checkpoint : Entity
{
	public int TotalNumEnemies;

	public int SimultaneousEnemies;

	public float DifficultyFactor = 1f;

	public bool EnemyRepositionInsteadOfSuicide = true;

	public bool EnemyRepositionSuicideImmediatelyIfNotVisible;

	public float EnemyChanceEnragedWhenRepositioned;

	public float EnemyChanceOfSpawnInRage;

	public float BackDeltaX;

	public float FrontDeltaX;

	public float DistanceToStopEnemyEmission = 3f;

	private float mCameraMinX;

	private float mCameraMaxX;

	public ManagedEnemyType[] EnemyTypes;

	public EnemyEmissionPlace EnemyEmissionSpot;

	public bool NonBlocking;

	public bool DeactivateControlsInCinematicScene = true;

	public float TimeBetweenEachEnemySpawn = 0.01f;

	public float ChanceOfCollectable = 0.3f;

	public float ChanceOfAmmoCollectable = 0.1f;

	public float ChanceOfValuableCollectable = 0.5f;

	private ActorCamera mCamera;

	private Player mPlayer;

	private InGameGUIViewController mInGameGUIViewController;

	public CinematicScene mCinematicScene;

	/// <summary>
	/// Multicast delegate built by RegisterCheckpointCallback and UnregisterCheckpointCallback; it
	/// is invoked on entry before any other work.
	/// </summary>
	private CheckpointManager.CheckpointCallback mCrossedCheckpointCallbacks;

	private long mCheckDistanceJobId;

	/// <summary>
	/// Counters for non-blocking checkpoints; ResetEnemyCounters zeroes them so the full count is
	/// emitted again.
	/// </summary>
	private int EmittedEnemies;

	private int DeadEnemies;

	public bool DetectCollisions;

	[HideInInspector]
	public Vector3 Position;

	[HideInInspector]
	public bool CurrentlyBeingEnforced;

	public void ResetEnemyCounters()
	{
		EmittedEnemies = 0;
		DeadEnemies = 0;
	}

	private void Start()
	{
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		float x = base.transform.position.x;
		// Camera lock range used while this checkpoint blocks, measured from its own x.
		mCameraMinX = x - BackDeltaX;
		mCameraMaxX = x + FrontDeltaX;
		DetectCollisions = true;
		Position = base.transform.position;
		// Sets a floor of 0.1 s between spawns, so the 0.01 default becomes 0.1.
		if (TimeBetweenEachEnemySpawn < 0.1f)
		{
			TimeBetweenEachEnemySpawn = 0.1f;
		}
	}

	public void OnTriggerEnter(Collider collider)
	{
		// Only a collider with a Player component counts, and only while DetectCollisions is true.
		if (DetectCollisions && !(collider.gameObject.GetComponent<Player>() == null))
		{
			if (mCrossedCheckpointCallbacks != null)
			{
				mCrossedCheckpointCallbacks(this);
			}
			DetectCollisions = false;
			// An empty checkpoint, with no enemies and no scene, only fires the callbacks and
			// disables itself.
			if (TotalNumEnemies != 0 || !(mCinematicScene == null))
			{
				EnemyManagementSystem.Instance.StopGeneratingEnemies();
				if (!NonBlocking)
				{
					mCamera.SetTempRestriction(mCameraMinX, mCameraMaxX);
					CurrentlyBeingEnforced = true;
				}
				// Copies this checkpoint's spawn settings into the shared EnemyManagementSystem
				// singleton, replacing whatever the previous checkpoint set.
				if (TotalNumEnemies > 0)
				{
					EnemyManagementSystem.Instance.Enemies = EnemyTypes;
					EnemyManagementSystem.Instance.AllEnemiesDeadCallBack = AllEnemiesDeadCallBack;
					EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
					EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
					EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
					EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
					EnemyManagementSystem.Instance.EnemyEmissionSpot = EnemyEmissionSpot;
					EnemyManagementSystem.Instance.EnemyRepositionInsteadOfSuicide = EnemyRepositionInsteadOfSuicide;
					EnemyManagementSystem.Instance.EnemyRepositionSuicideImmediatelyIfNotVisible = EnemyRepositionSuicideImmediatelyIfNotVisible;
					EnemyManagementSystem.Instance.EnemyChanceEnragedWhenRepositioned = EnemyChanceEnragedWhenRepositioned;
					EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = EnemyChanceOfSpawnInRage;
					EnemyManagementSystem.Instance.LoopPause = TimeBetweenEachEnemySpawn;
					if (NonBlocking)
					{
						EnemyManagementSystem.Instance.EmittedEnemyCallback = EmittedEnemyCallback;
						EnemyManagementSystem.Instance.DeadEnemyCallback = DeadEnemyCallback;
						EnemyManagementSystem.Instance.EnemyRemovedCallback = EnemyRemovedCallback;
						mCheckDistanceJobId = StartJob(CheckDistance(), true, true, true);
						// Emits only the enemies not yet emitted. Example: 10 total with 4 emitted
						// before the player left gives 6.
						EnemyManagementSystem.Instance.GenerateEnemies(TotalNumEnemies - EmittedEnemies, SimultaneousEnemies);
					}
					else
					{
						EnemyManagementSystem.Instance.EmittedEnemyCallback = null;
						EnemyManagementSystem.Instance.DeadEnemyCallback = null;
						EnemyManagementSystem.Instance.GenerateEnemies(TotalNumEnemies, SimultaneousEnemies);
					}
				}
				// Runs the scene only while the player has energy left; the scene reuses the same
				// spawn settings but not the all-dead callback.
				if (mCinematicScene != null && mPlayer.VariableEnergy > 0f)
				{
					EnemyManagementSystem.Instance.Enemies = EnemyTypes;
					EnemyManagementSystem.Instance.DifficultyFactor = DifficultyFactor;
					EnemyManagementSystem.Instance.ChanceOfCollectable = ChanceOfCollectable;
					EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = ChanceOfAmmoCollectable;
					EnemyManagementSystem.Instance.ChanceOfValuableCollectable = ChanceOfValuableCollectable;
					EnemyManagementSystem.Instance.EnemyEmissionSpot = EnemyEmissionSpot;
					EnemyManagementSystem.Instance.EnemyRepositionInsteadOfSuicide = EnemyRepositionInsteadOfSuicide;
					EnemyManagementSystem.Instance.EnemyRepositionSuicideImmediatelyIfNotVisible = EnemyRepositionSuicideImmediatelyIfNotVisible;
					EnemyManagementSystem.Instance.EnemyChanceEnragedWhenRepositioned = EnemyChanceEnragedWhenRepositioned;
					EnemyManagementSystem.Instance.EnemyChanceOfSpawnInRage = EnemyChanceOfSpawnInRage;
					EnemyManagementSystem.Instance.LoopPause = TimeBetweenEachEnemySpawn;
					if (!mCinematicScene.DidDialog)
					{
						mInGameGUIViewController.StopTimer();
						mPlayer.HideMovementArrow();
						if (DeactivateControlsInCinematicScene)
						{
							mInGameGUIViewController.ActivateControls(false);
							mPlayer.DontAnswerToInput = true;
						}
					}
					mCinematicScene.Scene();
				}
			}
		}
	}

	private void AllEnemiesDeadCallBack()
	{
		mCamera.ResetTempRestriction();
		CurrentlyBeingEnforced = false;
	}

	private void DeadEnemyCallback()
	{
		DeadEnemies++;
		// Also lowers the running total kept by CheckpointManager.
		CheckpointManager.Instance.TotalEnemiesCurrentValue--;
		if (TotalNumEnemies == 0)
		{
			StopJob(mCheckDistanceJobId);
		}
	}

	private void EmittedEnemyCallback()
	{
		EmittedEnemies++;
		// Once every enemy has been emitted, there is no emission left to stop, so the distance
		// check ends.
		if (TotalNumEnemies == EmittedEnemies)
		{
			StopJob(mCheckDistanceJobId);
		}
	}

	private void EnemyRemovedCallback()
	{
		// An enemy removed without dying is taken off the emitted count, so re-entry emits it
		// again.
		EmittedEnemies--;
	}

	public void StartDistanceCheck()
	{
		StopJob(mCheckDistanceJobId);
		mCheckDistanceJobId = StartJob(CheckDistance(), true, true, true);
	}

	private IEnumerator CheckDistance()
	{
		// Distance is measured from where the checkpoint stood when the check started, sampled
		// every 0.5 s.
		Vector3 pos = base.transform.position;
		while (true)
		{
			if (Vector3.Distance(pos, mPlayer.Position) > DistanceToStopEnemyEmission)
			{
				EnemyManagementSystem.Instance.StopGeneratingEnemies();
				DetectCollisions = true;
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void StopTriggerCheckDistance()
	{
		StopJob(mCheckDistanceJobId);
		DetectCollisions = true;
	}

	public void RegisterCheckpointCallback(CheckpointManager.CheckpointCallback callback)
	{
		mCrossedCheckpointCallbacks = (CheckpointManager.CheckpointCallback)Delegate.Combine(mCrossedCheckpointCallbacks, callback);
	}

	public void UnregisterCheckpointCallback(CheckpointManager.CheckpointCallback callback)
	{
		mCrossedCheckpointCallbacks = (CheckpointManager.CheckpointCallback)Delegate.Remove(mCrossedCheckpointCallbacks, callback);
	}
}
