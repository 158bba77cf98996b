/*
 * Keeps two snapshots of player and game state, one taken when the level starts and one when a
 * qualifying checkpoint is crossed, and restores either on request. Awake gathers the player, GUI
 * controller, camera and every Checkpoint-tagged object. Start registers CheckpointCrossedCallback
 * on each checkpoint and calls it once with null to record the start snapshot.
 * ReturnToLastCheckpoint and ReturnToInitialPosition reset the checkpoints, switch off their
 * collision detection, and run a coroutine that restores a snapshot and turns detection back on
 * after a short delay. A remaining-enemy counter can start an end cinematic, and helper methods
 * clamp x positions to the band allowed by the last checkpoint and the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CheckpointManager : Entity 
{
	/// <summary>
	/// Filled lazily by the Instance getter.
	/// </summary>
	private static CheckpointManager mInstance; 
	public delegate void CheckpointCallback(Checkpoint checkpoint);
    public Checkpoint[] Checkpoints;
	public CinematicScene CurrentCinematicScene;
	public CinematicScene PreviousCinematicScene;
	/// <summary>
	/// When set, this scene is played at the end of Start and again at the end of
	/// ReturnToInitialPositionCo.
	/// </summary>
	public CinematicScene VirtualCheckpointCinematicScene;
	/// <summary>
	/// Played by the TotalEnemiesCurrentValue setter when the counter reaches zero while the player
	/// still accepts input and has VariableEnergy above zero.
	/// </summary>
	public CinematicScene EndOfNonBlockingLevelCinematicScene;
    public bool DeactivateControlsAtEndScene = true;
    /// <summary>
    /// When true, ReturnToInitialPositionCo leaves XP, available XP points and coins as they are.
    /// </summary>
    public bool DontResetXPAndCoins;
	
	private Player mPlayer;
    private InGameGUIViewController mInGameGUIViewController;
    /// <summary>
    /// Start-of-level snapshot, written by CheckpointCrossedCallback(null) and restored by
    /// ReturnToInitialPositionCo.
    /// </summary>
    private Vector3 mPlayerInitialPos;
	private Vector3 mPlayerInitialScale;
	private int mInitialScore;
	private float mInitialPlayerVariableEnergy;
	private float mInitialPlayerEnergy;
	private float mInitialPlayerXP;
	private int mInitialXPAvailablePoints;
	private int mInitialPlayerCoins;
	private int mInitialTime;
	private Dictionary<WeaponName, int> mInitialWeaponToAmmoDic;
	private float mInitialCamMinX;

    /// <summary>
    /// Snapshot of the last qualifying crossing, restored by ReturnToLastCheckpointCo; until a
    /// checkpoint qualifies it holds the start-of-level values.
    /// </summary>
    private Checkpoint mLastCrossedCheckpoint;
    private Vector3 mPlayerLastPos;
    private Vector3 mPlayerLastScale;
	private int mLastScore;
	private float mLastPlayerVariableEnergy;
	private float mLastPlayerEnergy;
	private float mLastPlayerXP;
	private int mLastXPAvailablePoints;
	private int mLastPlayerCoins;
	private int mLastTime;
	private Dictionary<WeaponName, int> mLastWeaponToAmmoDic;

	private ActorCamera mCamera;

	/// <summary>
	/// When true, ReturnToInitialPositionCo does not replay the music.
	/// </summary>
	public bool DontRestartMusic;
	/// <summary>
	/// When true, crossings never overwrite the last-checkpoint snapshot, so ReturnToLastCheckpoint
	/// falls back to the start values and position.
	/// </summary>
	public bool AlwaysContinueFromBeginning;
	
	
	/// <summary>
	/// Sum of TotalNumEnemies over all checkpoints, rebuilt in Awake and ResetCheckpoints.
	/// </summary>
	private int mTotalNumberOfEnemies;

	/// <summary>
	/// Value the counter is set back to in Awake and ResetCheckpoints.
	/// </summary>
	public int TotalEnemiesTarget = 0;
	/// <summary>
	/// Half the visible screen width in world units, computed in Start; the clamp methods pair it
	/// with a 0.6 margin.
	/// </summary>
	private float mHalfAScreenXInWorldCoordinates;
	/// <summary>
	/// Negative values are stored as 0; for example, setting -2 stores 0.
	/// </summary>
	public int TotalEnemiesCurrentValue 
	{
		get { return mTotalEnemiesCurrentValue; }
		set { 
			mTotalEnemiesCurrentValue = value; 
			if(mTotalEnemiesCurrentValue < 0) mTotalEnemiesCurrentValue = 0;
			// Once controls are deactivated, DontAnswerToInput is true, so later assignments of
			// zero skip this block and the end scene is not started twice. With
			// DeactivateControlsAtEndScene false, it can start again.
			if(EndOfNonBlockingLevelCinematicScene != null && mTotalEnemiesCurrentValue == 0 && !mPlayer.DontAnswerToInput)
			{
				mTotalEnemiesCurrentValue = 0;
				if(mPlayer.VariableEnergy > 0)
				{
					mInGameGUIViewController.StopTimer();
					if(DeactivateControlsAtEndScene) 
					{
						mPlayer.DontAnswerToInput = true;
						mInGameGUIViewController.ActivateControls(false);
					}
                    mPlayer.HideMovementArrow();
                    CurrentCinematicScene = EndOfNonBlockingLevelCinematicScene;
					EndOfNonBlockingLevelCinematicScene.Scene();
				}
			}
            // Listeners run on every assignment, even when the value is unchanged, including the
            // resets in Awake and ResetCheckpoints.
            if (VampsNumberListeners != null) {
                VampsNumberListeners();
            }
		}
	}
    private System.Action VampsNumberListeners = null;
    private int mTotalEnemiesCurrentValue;

    /// <summary>
    /// Callbacks are combined with +=; nothing in this class removes them.
    /// </summary>
    public void RegisterVampsNumberCallback(System.Action callback) {
        VampsNumberListeners += callback;
    }

	/// <summary>
	/// Searches the scene only while no instance is cached; if none is found it prints a message,
	/// returns null and searches again on the next access.
	/// </summary>
	public static CheckpointManager Instance {
		get {
			// instance reference not yet set
			if (mInstance == null) {
				
				// find instance
				mInstance = FindObjectOfType(typeof(CheckpointManager)) as CheckpointManager;
				
				// instance not in scene
				if (mInstance == null) {
					print("No Checkpoint manager found");
				}
			}
			
			// return instance reference
			return mInstance;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// mPlayer must be found before the counter is set below, because the setter reads it.
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mPlayerLastScale = mPlayer.transform.localScale;
        mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
        GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
        Checkpoints = new Checkpoint[checkpoints.Length];
        for (int i = 0; i < checkpoints.Length; ++i) {
            Checkpoints[i] = checkpoints[i].GetComponent<Checkpoint>();
			mTotalNumberOfEnemies += Checkpoints[i].TotalNumEnemies;
        }
		// With the default target of 0 and an end scene assigned, this assignment can already
		// reach the end-scene branch if the player accepts input and has energy.
		TotalEnemiesCurrentValue = TotalEnemiesTarget;
		mCamera = GameObject.FindGameObjectWithTag("Actor Camera").GetComponent<ActorCamera>();
    }

    /// <summary>
    /// Runs after every Awake, so the player, GUI controller and camera are available for the first
    /// snapshot.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < Checkpoints.Length; ++i) {
            Checkpoints[i].RegisterCheckpointCallback(CheckpointCrossedCallback);
        }
        // The null argument takes the start-of-level branch, which fills both the initial and last
        // snapshots.
        CheckpointCrossedCallback(null);

		if(VirtualCheckpointCinematicScene != null)
		{
			CurrentCinematicScene = VirtualCheckpointCinematicScene;
			VirtualCheckpointCinematicScene.Scene();
		}

        // Converts the viewport's right edge and the screen's left edge to world x and halves the
        // gap; for a view spanning world x -5 to 5, the result is 5.
        float middleRightX = mCamera.camera.ViewportToScreenPoint(new Vector3(1,0,0)).x;
        mHalfAScreenXInWorldCoordinates = (mCamera.camera.ScreenToWorldPoint(new Vector3(middleRightX,0,0)).x - mCamera.camera.ScreenToWorldPoint(new Vector3(0,0,0)).x) / 2.0f;
    }
	
    /// <summary>
    /// ResetCheckpoints turns detection on, so it is switched off afterwards so that moving the
    /// player does not trigger crossings; the coroutine turns it back on.
    /// </summary>
    public void ReturnToLastCheckpoint()
    {
		mCamera.ResetTempRestriction(false);
        ResetCheckpoints();
        for (int i = 0; i < Checkpoints.Length; ++i) {
            Checkpoints[i].DetectCollisions = false;
        }
        StartJob(ReturnToLastCheckpointCo(), true, true, true);
    }

    private IEnumerator ReturnToLastCheckpointCo()
    {
        EnemyManagementSystem.Instance.RemoveAllEnemies();
		mPlayer.ResetPlayer();
		mPlayer.StartArrowMovement();
        // Offsets the respawn 0.5 units toward the saved facing. For example, a last x of 20 with
        // scale.x 1 gives 20.5, otherwise 19.5, and y comes from InitialY. Without a crossed
        // checkpoint, the exact start position is used.
        if (mLastCrossedCheckpoint != null) {
			if(mPlayerLastScale.x == 1f)
			{
				mPlayer.Position = new Vector3(mPlayerLastPos.x + 0.5f, mPlayer.InitialY, mPlayerLastPos.z);
			}
			else
			{
				mPlayer.Position = new Vector3(mPlayerLastPos.x - 0.5f, mPlayer.InitialY, mPlayerLastPos.z);
			}
		}
		else
		{
			mPlayer.Position = mPlayerLastPos;
		}
		// Scale x is always set to -1, whatever scale was saved.
		mPlayer.transform.localScale = new Vector3(-1, mPlayer.transform.localScale.y, mPlayer.transform.localScale.z);
		
        DataManager.Instance.Score = mLastScore;
		mPlayer.VariableEnergy = mLastPlayerVariableEnergy;
		mPlayer.Energy = mLastPlayerEnergy;
		mPlayer.XP = mLastPlayerXP;
		DataManager.Instance.XPPointsAvailable = mLastXPAvailablePoints;
        DataManager.Instance.NumberOfCoins = mLastPlayerCoins;
		mInGameGUIViewController.LevelTime = mLastTime;
        // After a real checkpoint the level time is at least 15; a saved time of 8 is restored as
        // 15. The start snapshot gets no floor.
        if(mLastCrossedCheckpoint != null && mInGameGUIViewController.LevelTime < 15)
        {
            mInGameGUIViewController.LevelTime = 15;
        }
        mInGameGUIViewController.RestartTimer();

		DataManager.Instance.SetAmmoLevel(mLastWeaponToAmmoDic);

        yield return new WaitForSeconds(.1f);

        // Non-blocking checkpoints are always re-armed. Blocking ones are re-armed only at or
        // ahead of the saved x; with a saved x of 20, a checkpoint at 12 stays off and one at 20
        // or 35 is re-armed.
        for (int i = 0; i < Checkpoints.Length; ++i) {
            if (Checkpoints[i].NonBlocking)
			{
				Checkpoints[i].DetectCollisions = true;
				continue;
			}
            if (Checkpoints[i].transform.position.x < mPlayerLastPos.x) {
                continue;
            }
			Checkpoints[i].DetectCollisions = true;
        }
        // The last crossed checkpoint is re-armed even when it lies behind the player, and it is
        // no longer enforced, so it can be crossed again.
        if (mLastCrossedCheckpoint != null) {
            mLastCrossedCheckpoint.DetectCollisions = true;
			mLastCrossedCheckpoint.CurrentlyBeingEnforced = false;
        }
        yield return null;
    }

    /// <summary>
    /// A checkpoint qualifies for a snapshot only if it has enemies or a cinematic scene; a plain
    /// non-blocking one instead starts its distance check.
    /// </summary>
    private void CheckpointCrossedCallback(Checkpoint checkpoint) {
        // When a different checkpoint is crossed, a non-blocking previous one stops its distance
        // check.
        if(mLastCrossedCheckpoint != null && checkpoint != mLastCrossedCheckpoint && mLastCrossedCheckpoint.NonBlocking)
            mLastCrossedCheckpoint.StopTriggerCheckDistance();
		if (checkpoint != null) {
			if (checkpoint.TotalNumEnemies > 0 || checkpoint.mCinematicScene != null) {
				if (!AlwaysContinueFromBeginning) {
					mLastCrossedCheckpoint = checkpoint;
					mPlayerLastPos = mPlayer.Position;
					mPlayerLastScale = mPlayer.transform.localScale;
					mLastScore = DataManager.Instance.Score;
					mLastPlayerVariableEnergy = mPlayer.VariableEnergy;
					mLastPlayerEnergy = mPlayer.Energy;
					mLastPlayerXP = mPlayer.XP;
					mLastXPAvailablePoints = DataManager.Instance.XPPointsAvailable;
					mLastPlayerCoins = DataManager.Instance.NumberOfCoins;
					mLastTime = mInGameGUIViewController.LevelTime;
					mLastWeaponToAmmoDic = DataManager.Instance.GetWeaponToAmmoDictionary();
				}
			} else if (checkpoint.NonBlocking)
				checkpoint.StartDistanceCheck();

			// Overwritten for every non-null crossing, even with a null scene.
			CurrentCinematicScene = checkpoint.mCinematicScene;

		} else {
			// Sets both snapshots, so returning to the last checkpoint before any crossing
			// restores the start state.
			mLastCrossedCheckpoint = checkpoint;
			mPlayerLastPos = mPlayer.Position;
			mPlayerLastScale = mPlayer.transform.localScale;
			mLastScore = DataManager.Instance.Score;
			mLastPlayerXP = mPlayer.XP;
			mLastXPAvailablePoints = DataManager.Instance.XPPointsAvailable;
			mLastPlayerCoins = DataManager.Instance.NumberOfCoins;
			mLastTime = mInGameGUIViewController.LevelTime;

			mPlayerInitialPos = mPlayer.Position;
			mPlayerInitialScale = mPlayer.transform.localScale;
			mInitialScore = DataManager.Instance.Score;
			mInitialPlayerXP = mPlayer.XP;
			mInitialXPAvailablePoints = DataManager.Instance.XPPointsAvailable;
			mInitialPlayerCoins = DataManager.Instance.NumberOfCoins;
			mInitialTime = mInGameGUIViewController.LevelTime;
			mInitialCamMinX = mCamera.CameraMinX;

			// When the level name ends in "0", energy is refilled to max in both DataManager and
			// the player. Each equipped weapon other than Nada that has a MaxAmountOfAmmo table
			// gets that table's entry for its level; level 1 reads element 0.
			if (DataManager.Instance.LevelToLoad.EndsWith("0"))
			{
				DataManager.Instance.PlayerEnergy = DataManager.Instance.PlayerVariableEnergy = DataManager.Instance.PlayerMaxEnergy;
				
				foreach(WeaponName wep in DataManager.Instance.EquippedWeapons)
				{
					if(wep != WeaponName.Nada && DataManager.Instance.GetWeapon(wep).MaxAmountOfAmmo != null)
						DataManager.Instance.GetWeapon(wep).CurrentAmmo = DataManager.Instance.GetWeapon(wep).MaxAmountOfAmmo[DataManager.Instance.GetWeapon(wep).CurrentLevel-1];
				}
				
				mPlayer.VariableEnergy = mPlayer.Energy = DataManager.Instance.PlayerEnergy = DataManager.Instance.PlayerMaxEnergy;
				DataManager.Instance.PlayerVariableEnergy = DataManager.Instance.PlayerMaxEnergy;
				mLastPlayerVariableEnergy = mLastPlayerEnergy = mInitialPlayerVariableEnergy = mInitialPlayerEnergy = DataManager.Instance.PlayerMaxEnergy;
				// Read after the refill, so both snapshots hold full ammo.
				mLastWeaponToAmmoDic = mInitialWeaponToAmmoDic = DataManager.Instance.GetWeaponToAmmoDictionary();
			}
			else
			{
				mLastWeaponToAmmoDic = mInitialWeaponToAmmoDic = DataManager.Instance.GetWeaponToAmmoDictionary();
				mLastPlayerVariableEnergy = mPlayer.VariableEnergy;
				mLastPlayerEnergy = mPlayer.Energy;
                mInitialPlayerVariableEnergy = mPlayer.VariableEnergy;
                mInitialPlayerEnergy = mPlayer.Energy;
			}
		}
    }
	
	/// <summary>
	/// Re-arms every checkpoint, clears its enforcement and enemy counters, cleans up its cinematic
	/// scene, and rebuilds the enemy total. The closing counter assignment runs the setter, so
	/// listeners fire and the end scene may start.
	/// </summary>
	public void ResetCheckpoints()
	{
		mTotalNumberOfEnemies = 0;
		for (int i = 0; i < Checkpoints.Length; ++i) 
		{
			Checkpoints[i].ResetEnemyCounters();
			Checkpoints[i].DetectCollisions = true;
			Checkpoints[i].CurrentlyBeingEnforced = false;
			mTotalNumberOfEnemies += Checkpoints[i].TotalNumEnemies;
            if (Checkpoints[i].mCinematicScene != null) {
                Checkpoints[i].mCinematicScene.Cleanup();
            }
        }
		TotalEnemiesCurrentValue = TotalEnemiesTarget;
	}

    public Checkpoint GetLastCrossedCheckpoint() {
        return mLastCrossedCheckpoint;
    }
	
	/// <summary>
	/// Does more than ReturnToLastCheckpoint: it also removes collectables and resets every
	/// Prop-tagged object.
	/// </summary>
	public void ReturnToInitialPosition()
	{
		mCamera.ResetTempRestriction(false);
		ResetCheckpoints();
        EnemyManagementSystem.Instance.RemoveAllCollectables();
        GameObject[] props = GameObject.FindGameObjectsWithTag("Prop");
        foreach (GameObject prop in props) {
            prop.GetComponent<Prop>().ResetProp();
        }
        for (int i = 0; i < Checkpoints.Length; ++i) {
            Checkpoints[i].DetectCollisions = false;
        }
        StartJob(ReturnToInitialPositionCo(), true, true, true);
	}

    private IEnumerator ReturnToInitialPositionCo()
    {
		mPlayer.StartArrowMovement();
		
		// Both scenes are cleaned up and cleared before state is restored, so a cinematic in
		// progress does not keep running over the restart.
		if (PreviousCinematicScene != null) {
			PreviousCinematicScene.Cleanup();
		}
		if (CurrentCinematicScene != null) {
			CurrentCinematicScene.Cleanup();
		}
		PreviousCinematicScene = CurrentCinematicScene = null;
		
		
		EnemyManagementSystem.Instance.RemoveAllEnemies();
		mPlayer.ResetPlayer();
		mPlayer.Position = mPlayerInitialPos;
		mPlayer.transform.localScale = new Vector3(-1, mPlayer.transform.localScale.y, mPlayer.transform.localScale.z);
		
        DataManager.Instance.Score = mInitialScore;
		mPlayer.VariableEnergy = mInitialPlayerVariableEnergy;
		mPlayer.Energy = mInitialPlayerEnergy;
		// Energy floor: if either restored value is 0 or less, both become 10.
		if(mPlayer.Energy <= 0 || mPlayer.VariableEnergy <= 0)
		{
			mPlayer.Energy = 10;
			mPlayer.VariableEnergy = 10;
		}
		if(!DontResetXPAndCoins)
		{
			mPlayer.XP = mInitialPlayerXP;
			DataManager.Instance.XPPointsAvailable = mInitialXPAvailablePoints;
			DataManager.Instance.NumberOfCoins = mInitialPlayerCoins;
		}
        // The level time is restored here without the 15-unit floor that the last-checkpoint
        // return applies.
        mInGameGUIViewController.LevelTime = mInitialTime;
        mInGameGUIViewController.RestartTimer();
		
		DataManager.Instance.SetAmmoLevel(mInitialWeaponToAmmoDic);

		// Restores the camera limit saved in the start snapshot or set later by
		// SetCameraInitialMinX.
		mCamera.CameraMinX = mInitialCamMinX;

        yield return new WaitForSeconds(.1f);

        // Unlike the last-checkpoint return, every checkpoint is re-armed here.
        for (int i = 0; i < Checkpoints.Length; ++i) {
            Checkpoints[i].DetectCollisions = true;
			Checkpoints[i].CurrentlyBeingEnforced = false;
        }

		if(VirtualCheckpointCinematicScene != null)
		{
			CurrentCinematicScene = VirtualCheckpointCinematicScene;
			VirtualCheckpointCinematicScene.Scene();
		}

		if (!DontRestartMusic) 
		{
			yield return null;			// needed to wait a little bit
			if(DataManager.Instance.MusicOn) {
				AudioController.Play (SoundSwitch.Instance.Music);
			}
		}
		yield return null;
    }
	
	/// <summary>
	/// Start's null callback overwrites this value, so only calls made after Start take effect.
	/// </summary>
	public void SetPlayerInitialPosition(Vector3 pos)
	{
		mPlayerInitialPos = pos;
	}
	
	public void SetCameraInitialMinX(float x)
	{
		mInitialCamMinX = x;
	}
	
	/// <summary>
	/// While enforced, the value is the checkpoint x minus BackDeltaX minus half a screen plus 0.6;
	/// with x 50, BackDeltaX 4 and a half-screen of 5, that is 41.6. Otherwise it is the camera's
	/// own minimum.
	/// </summary>
	public float GetCurrentCheckpointMinX()
	{
		if(mLastCrossedCheckpoint != null)
		{
			if(mLastCrossedCheckpoint.CurrentlyBeingEnforced)
			{
				return mLastCrossedCheckpoint.transform.position.x - mLastCrossedCheckpoint.BackDeltaX - mHalfAScreenXInWorldCoordinates + 0.6f;
			}
			else
			{
				return mCamera.CameraMinX;
			}
		}
		return mCamera.CameraMinX;
	}
	
	/// <summary>
	/// This mirrors the minimum on the right side; with x 50, FrontDeltaX 4 and a half-screen of 5,
	/// it gives 58.4.
	/// </summary>
	public float GetCurrentCheckpointMaxX()
	{
		if(mLastCrossedCheckpoint != null)
		{
			if(mLastCrossedCheckpoint.CurrentlyBeingEnforced)
			{
				return mLastCrossedCheckpoint.transform.position.x + mLastCrossedCheckpoint.FrontDeltaX + mHalfAScreenXInWorldCoordinates - 0.6f;
			}
			else
			{
				return mCamera.CameraMaxX;
			}
		}
		return mCamera.CameraMaxX;
	}
	
	/// <summary>
	/// Only x is clamped. Each bound is the checkpoint edge while the camera extends past it,
	/// otherwise the camera limit, widened by half a screen less 0.6. For example, with no
	/// checkpoint, a camera min of 10 and a half-screen of 5, an x of 3 becomes 5.6.
	/// </summary>
	public Vector3 GetInCheckpointDestination(Vector3 pos)
	{
		Vector3 destination = pos;
		Checkpoint lastCheckpoint = CheckpointManager.Instance.GetLastCrossedCheckpoint();
		if(lastCheckpoint != null) { // if there is a checkpoint
			if(mCamera.CurrentMinX() < lastCheckpoint.Position.x - lastCheckpoint.BackDeltaX) // camera is still going over the last checkpoint (dettached)
			{
				if(destination.x < lastCheckpoint.Position.x - lastCheckpoint.BackDeltaX - mHalfAScreenXInWorldCoordinates + 0.6f) 
					destination.x = (lastCheckpoint.Position.x - lastCheckpoint.BackDeltaX - mHalfAScreenXInWorldCoordinates + 0.6f);
			}
			else
			{
				if(destination.x < mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f) 
					destination.x = (mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f);
			}
			if(mCamera.CurrentMaxX() > lastCheckpoint.Position.x + lastCheckpoint.FrontDeltaX) // camera is still going over the last checkpoint (dettached)
			{
				if(destination.x > lastCheckpoint.Position.x + lastCheckpoint.FrontDeltaX + mHalfAScreenXInWorldCoordinates - 0.6f) destination.x = lastCheckpoint.Position.x + lastCheckpoint.FrontDeltaX + mHalfAScreenXInWorldCoordinates - 0.6f;
			}
			else
			{
				if(destination.x > mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f) 
					destination.x = mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f;
			}
		}
		else
		{
			if(destination.x < mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f) 
				destination.x = mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f;
			else if(destination.x > mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f) 
				destination.x = mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f;
		}
		return destination;
	}
	
	/// <summary>
	/// Uses the same bounds as GetInCheckpointDestination but reports instead of clamping; a value
	/// exactly on a bound counts as inside.
	/// </summary>
	public bool IsInsideCheckpoint(Vector3 pos)
	{
		Vector3 destination = pos;
		Checkpoint lastCheckpoint = CheckpointManager.Instance.GetLastCrossedCheckpoint();
		if(lastCheckpoint != null) { // if there is a checkpoint
			if(mCamera.CurrentMinX() < lastCheckpoint.Position.x - lastCheckpoint.BackDeltaX) // camera is still going over the last checkpoint (dettached)
			{
				if(destination.x < lastCheckpoint.Position.x - lastCheckpoint.BackDeltaX - mHalfAScreenXInWorldCoordinates + 0.6f) 
					return false;
			}
			else
			{
				if(destination.x < mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f) 
					return false;
			}
			if(mCamera.CurrentMaxX() > lastCheckpoint.Position.x + lastCheckpoint.FrontDeltaX) // camera is still going over the last checkpoint (dettached)
			{
				if(destination.x > lastCheckpoint.Position.x + lastCheckpoint.FrontDeltaX + mHalfAScreenXInWorldCoordinates - 0.6f)
					return false;
			}
			else
			{
				if(destination.x > mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f) 
					return false;
			}
		}
		else
		{
			if(destination.x < mCamera.CurrentMinX() - mHalfAScreenXInWorldCoordinates + 0.6f) 
				return false;
			if(destination.x > mCamera.CurrentMaxX() + mHalfAScreenXInWorldCoordinates - 0.6f) 
				return false;
		}
		return true;
	}

	
	/// <summary>
	/// Cleans up both cinematic scenes, then clears each checkpoint's EnemyTypes entries and nulls
	/// the array itself.
	/// </summary>
	public void UnloadEverything()
	{
		if (PreviousCinematicScene != null) {
			PreviousCinematicScene.Cleanup();
		}
		if (CurrentCinematicScene != null) {
			CurrentCinematicScene.Cleanup();
		}
		for (int i = 0; i < Checkpoints.Length; ++i) 
		{
			for(int j = 0; j < Checkpoints[i].EnemyTypes.Length; j++)
			{
				Checkpoints[i].EnemyTypes[j] = null;
			}
			Checkpoints[i].EnemyTypes = null;
		}
	}
}
