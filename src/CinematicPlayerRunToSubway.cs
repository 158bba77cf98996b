/*
 * Ends a level by stopping a subway train beside the player, running the player to the nearest
 * door waypoint and then loading the next level. Scene moves the train's parent next to the player
 * and asks the train to stop. The TrainStopped callback then takes control of the player and
 * starts SceneCo. SceneCo matches CinematicPlayerRunToPos's run, except that it always waits near
 * the door before fading the music. Cleanup stops both jobs, restores the player only when no load
 * has begun, and cleans up the subway either way.
 */
using System.Collections;
using UnityEngine;

public class CinematicPlayerRunToSubway : CinematicScene
{
	public SubwayWithDoors Subway;
	public GameObject LoadingUIIn;
	public string LevelToLoad;
	public float TimeToLoad = 3.5f;
	public bool FadeOutPlayerWhenArriving;
	public bool GoToMapScreen;
	public bool DontMoveCamera;
	
	/* Private variables */
	bool mArrivedAtPosition;
	private InGameGUIViewController mInGameGUIViewController;
	private GameObject mActorCameraGO;
	private int mPlayerLayer;
	private int mEnemyLayer;
	long mSceneJobId;
	long mFadeSoundJobId;
	bool mGoingToLoad;
	
	/* Unity methods */	
	void Start ()
	{
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		mActorCameraGO = GameObject.FindGameObjectWithTag("Actor Camera");
        mEnemyLayer = LayerMask.NameToLayer("Enemies");
        mPlayerLayer = mPlayer.gameObject.layer;
	}
	
	/* CinematicScene methods */
	public override void Scene()
	{
		mGoingToLoad = false;
		mPlayer.StopArrowMovement();

        Transform t = Subway.transform.parent.transform;
		// Only x changes: a player at x 40 puts the train's parent at x 33, keeping its y and z.
		t.position = new Vector3(mPlayer.Position.x-7, t.position.y, t.position.z);
        // Control is not taken here; TrainStopped does that once the train reports it has stopped.
        Subway.StopTrain(TrainStopped);
	}
	
	Vector3 GetClosestSubwayDoor()
	{
		// Chooses by x distance alone, then uses the player's y and the level's maximum z. The
		// strict < keeps the first of equally near waypoints, and when there are no waypoints the
		// result is Vector3.zero.
		GameObject[] doorWaypoints = GameObject.FindGameObjectsWithTag("SubwayDoorWaypoint");
		Vector3 waypointToGo = Vector3.zero;
		float closestDistanceOnX = float.MaxValue;
		foreach (GameObject doorWaypoint in doorWaypoints)
		{
			float distance = Mathf.Abs(mPlayer.Position.x - doorWaypoint.transform.position.x);
			if (distance < closestDistanceOnX)
			{
				closestDistanceOnX = distance;
				waypointToGo = new Vector3(doorWaypoint.transform.position.x, mPlayer.Position.y, 
					EnemyManagementSystem.Instance.LevelMaxZ);
			}
		}
		return waypointToGo;
	}
	
	void TrainStopped()
	{
		Vector3 closestDoor = GetClosestSubwayDoor();
		
		if (DontMoveCamera)
			mActorCameraGO.GetComponent<ActorCamera>().enabled = false;
		
		// Controls, input, hittability and enemy collisions are switched off together; Cleanup
		// switches them back only when no load is pending.
		mInGameGUIViewController.ActivateControls(false);
		mPlayer.DontAnswerToInput = true;
		mPlayer.MakePlayerUnhittable();
		Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, true);
		
		mSceneJobId = StartJob(SceneCo(closestDoor), true, true, true);	
	}
	
	IEnumerator WaitUntilDistance(Vector3 pos, float distance)
	{
		while (Vector3.Distance(mPlayer.Position, pos) > distance)
			yield return new WaitForSeconds(0.1f);
	}
	
	IEnumerator SceneCo(Vector3 pos)
	{	
		while (!mPlayer.CanBeAttacked())
            yield return null;
		
		if (mInGameGUIViewController.LevelTime > 0 && mInGameGUIViewController.LevelTime < 10 && 
			!DataManager.Instance.JustInTime && DataManager.Instance.LastLevelPlayed != 2)
		{
			DataManager.Instance.JustInTime = true;
			DataManager.Instance.EarnAchievement("grp.JustInTime", 100);
		}
		if (mInGameGUIViewController.LevelTime == 0 && !DataManager.Instance.Overtime && DataManager.Instance.LastLevelPlayed != 2)
		{
			DataManager.Instance.Overtime = true;
			DataManager.Instance.EarnAchievement("grp.Overtime", 100);
		}
		
		if (!FadeOutPlayerWhenArriving)
		{
			mPlayer.MoveTo(pos, null);
			// There is no flag here: the music fade always waits until the player is within 2
			// units of the door.
			yield return StartCoroutine(StartJobAsCoroutine(WaitUntilDistance(pos, 2), true, true));
			mFadeSoundJobId = StartJob(SoundSwitch.FadeSoundCo(TimeToLoad+2), true, true, true);

			yield return new WaitForSeconds(TimeToLoad);
		}
		else
		{	
			mPlayer.MoveTo(pos, ArrivedCallback);
			yield return StartCoroutine(StartJobAsCoroutine(WaitUntilDistance(pos, 2), true, true));
			// Loading needs both the arrival callback and at least TimeToLoad seconds after this
			// mark. Arriving 1 s later with TimeToLoad 3.5 adds 2.5 s.
			float lastTime = Time.time;
			mFadeSoundJobId = StartJob(SoundSwitch.FadeSoundCo(TimeToLoad+2), true, true, true);
			while (!mArrivedAtPosition)
				yield return null;
			if (Time.time < (lastTime + TimeToLoad))
				yield return new WaitForSeconds((lastTime + TimeToLoad)-Time.time);
		}
		
		mInGameGUIViewController.LoadingAboutToBegin();
		// Set before the loading UI appears, so a Cleanup from here on leaves the player disabled.
		mGoingToLoad = true;
		yield return null;
		LoadingUIIn.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		
		if (GoToMapScreen)
		{
			DataManager.Instance.SetCampaignHighscore(DataManager.Instance.LastLevelPlayed, DataManager.Instance.Score);
			//Unlock next level
			if (DataManager.Instance.LastLevelPlayed == DataManager.Instance.MaxLevelUnlocked)
				DataManager.Instance.MaxLevelUnlocked++;
			
			DataManager.Instance.StartMainMenuInMap = true;
			DataManager.Instance.SaveGame();
		}
		
		God.Instance.LoadLevel(LevelToLoad);
	}
	
	void ArrivedCallback()
	{
		mPlayer.FadeOut(2f);
		mArrivedAtPosition = true;
	}

	public override void Cleanup()
	{
		// Cleared so that a later run of this scene waits for a fresh arrival callback.
		mArrivedAtPosition = false;
		StopJob(mSceneJobId);
		StopJob(mFadeSoundJobId);
		
		if (!mGoingToLoad)
		{
			mPlayer.MakePlayerHittable();
			Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);
        	AudioController.SetGlobalVolume(1f);
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
			mPlayer.FadeIn(10);
		}
		
		// Runs whether or not loading began.
		Subway.Cleanup();
	}
}
