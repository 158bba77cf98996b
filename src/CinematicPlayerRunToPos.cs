/*
 * Takes control of the player at the end of a level, runs them to a target point, fades the music,
 * shows a loading screen and then loads the next level. Scene picks the target, makes the player
 * unhittable and starts SceneCo as a job. SceneCo drives the run, awards timing achievements, can
 * save campaign progress and finally calls LoadLevel. SceneCo and Cleanup share mGoingToLoad: once
 * it is set, Cleanup only stops the jobs.
 */
using System.Collections;
using UnityEngine;

public class CinematicPlayerRunToPos : CinematicScene
{
	public Vector3 Pos;
	public Vector3 IncPos;
	public bool UseIncPos;
	public bool UseX = true;
	public bool UseY = true;
	public bool UseZ = true;
	public GameObject LoadingUIIn;
	public string LevelToLoad;
	public float TimeToLoad = 3.5f;
	public bool FadeOutPlayerWhenArriving;
	public bool WaitTillNearDestinationToFadeMusic = true;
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
		mPlayer.MakePlayerUnhittable();
		Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, true);
		
		Vector3 pos;
		// With UseIncPos the offset's sign follows the player's x scale: IncPos (3,0,0) with scale
		// x 1 targets 3 units lower on x than the player, and scale x -1 targets 3 higher.
		// Otherwise each axis takes Pos only when its flag is set.
		if (!UseIncPos)
		{
			if (UseX) pos.x = Pos.x; else pos.x = mPlayer.Position.x;
			if (UseY) pos.y = Pos.y; else pos.y = mPlayer.Position.y;
			if (UseZ) pos.z = Pos.z; else pos.z = mPlayer.Position.z;
		}
		else
			pos = mPlayer.Position + IncPos*mPlayer.transform.localScale.x*-1;
        
        if (DontMoveCamera)
			mActorCameraGO.GetComponent<ActorCamera>().enabled = false;
		
		mSceneJobId = StartJob(SceneCo(pos), true, true, true);	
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
		
		// JustInTime is granted once, when LevelTime is strictly between 0 and 10. Overtime needs
		// LevelTime to be exactly 0. Neither is granted when LastLevelPlayed is 2.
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
			if (WaitTillNearDestinationToFadeMusic)
				yield return StartCoroutine(StartJobAsCoroutine(WaitUntilDistance(pos, 2), true, true));
			// The fade lasts TimeToLoad+2 seconds, 5.5 with the default 3.5, so it keeps running
			// into the 2.5-second loading screen.
			mFadeSoundJobId = StartJob(SoundSwitch.FadeSoundCo(TimeToLoad+2), true, true, true);
			yield return new WaitForSeconds(TimeToLoad);
		}
		else
		{	
			mPlayer.MoveTo(pos, ArrivedCallback);
			if (WaitTillNearDestinationToFadeMusic)
				yield return StartCoroutine(StartJobAsCoroutine(WaitUntilDistance(pos, 2), true, true));
			float lastTime = Time.time;
			mFadeSoundJobId = StartJob(SoundSwitch.FadeSoundCo(TimeToLoad+2), true, true, true);
			while (!mArrivedAtPosition)
				yield return null;
			// Pads the wait so that at least TimeToLoad seconds pass after lastTime. Arrival 1.2 s
			// after lastTime with TimeToLoad 3.5 waits 2.3 s more, and arrival after 4 s waits
			// nothing.
			if (Time.time < (lastTime + TimeToLoad))
				yield return new WaitForSeconds((lastTime + TimeToLoad)-Time.time);
		}
		
		mInGameGUIViewController.LoadingAboutToBegin();
		mGoingToLoad = true;
		yield return null;
		LoadingUIIn.SetActive(true);
		yield return new WaitForSeconds(2.5f);
		
		if (GoToMapScreen)
		{
			// MaxLevelUnlocked rises by one only when the finished level is the highest unlocked,
			// so replaying an earlier level unlocks nothing. The save runs before LoadLevel.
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
		StopJob(mSceneJobId);
		StopJob(mFadeSoundJobId);
		// Restores hittability, collisions, global volume, controls and input only when loading
		// has not begun.
		if (!mGoingToLoad)
		{
			mPlayer.MakePlayerHittable();
			Physics.IgnoreLayerCollision(mPlayerLayer, mEnemyLayer, false);
        	AudioController.SetGlobalVolume(1f);
			mPlayer.ResetPlayer();
			mPlayer.FadeIn(10);
			mInGameGUIViewController.ActivateControls(true);
			mPlayer.DontAnswerToInput = false;
		}
	}
}
