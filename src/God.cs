/*
 * Acts as a scene-wide service reached through a lazily cached static lookup. Start finds the
 * actor camera, lightning plane and fade overlay by tag and hides the overlays. The other methods
 * drive them through cancellable jobs, so a new flash or fade replaces one in progress. LoadLevel
 * tears down the managers and fires the registered callbacks, then hands the target level to
 * DataManager and switches to the loader scene.
 */
using UnityEngine;
using System.Collections;

public class God : Entity 
{
	private static God mInstance;
	
	private ActorCamera mActorCamera;
	
	private tk2dSprite mLightning;
	private GameObject mLightningGO;
	
	private tk2dSprite mFade;
	private GameObject mFadeGO;
	
	private long mKaboomId;
	private long mFadeInJob;
	private long mFadeOutJob;
	
	public bool LoadingLevel;
	public System.Action LevelLoadingCallbacks;
	
	public static God Instance
	{
		get
		{
			// When no God exists the cache stays null, so every later access runs the search
			// again.
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(God)) as God;
				if (mInstance == null)
				{
					print("No God was found! Oh the disgrace of an atheist program!!!!");
				}
			}
			return mInstance;
		}
	}
	
	protected override void Start()
	{
		LoadingLevel = false;
		base.Start();	
		
		GameObject actorCameraObject = GameObject.FindGameObjectWithTag("Actor Camera");
		if (actorCameraObject != null)
		{
			mActorCamera = actorCameraObject.GetComponent<ActorCamera>();
		}
		else
		{
			print("ERROR: No actor camera found!");
		}
		
		
		mLightningGO = GameObject.FindGameObjectWithTag("Lightning");
		if (mLightningGO != null)
		{
			mLightning = mLightningGO.GetComponent<tk2dSprite>();
			mLightningGO.active = false;
		}
		else
		{
			print("ERROR: No lightning plane found!");	
		}
		
		mFadeGO = GameObject.FindGameObjectWithTag("Fade");
		if (mFadeGO != null)
		{
			mFade = mFadeGO.GetComponent<tk2dSprite>();
			// The overlay is fully transparent black, so it stays invisible until FadeOut raises
			// its alpha.
			Color c = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			mFade.color = c;
			mFadeGO.active = false;
		}
		else
		{
			print("ERROR: No lightning plane found!");	
		}
	}
	
	public void ShakeCamera(float shakeTime, float shakeDistance)
	{
		if (mActorCamera != null)
		{
			mActorCamera.ShakeCamera(shakeTime, shakeDistance);
		}
	}
	
	public void SetCameraState(ActorCameraState state)
	{
		if (mActorCamera != null)
		{
			mActorCamera.SetCameraState(state);
		}
	}
	
	public void Lightning(int number, float delay)
	{
		// The running flash sequence is cancelled first, so a repeated call restarts the sequence
		// rather than overlapping it.
		StopJob(mKaboomId);
		mKaboomId = StartJob(Kaboom(number, delay), true, true, true);
	}
	
	private IEnumerator Kaboom(int number, float delay)
	{
		int n = 0;
		while (n < number)
		{
			mLightningGO.active = true;
			// Color.white already has alpha 1, so the rising loop is skipped. Each flash starts
			// opaque and fades at 5 per second, taking about 0.2 s.
			Color c = Color.white;
			while (c.a < 1)
			{
				c.a += 10 * Time.deltaTime;
				if (c.a > 1)
				{
					c.a = 1;
				}
				mLightning.color = c;
				yield return null;
			}
			while (c.a > 0)
			{
				c.a -= 5 * Time.deltaTime;
				if (c.a < 0)
				{
					c.a = 0;
				}
				mLightning.color = c;
				yield return null;
			}
			mLightningGO.active = false;
			yield return new WaitForSeconds(delay);
			n++;
		}
	}
	
	public void FadeIn(float timeToTake)
	{
		StopJob(mFadeOutJob);
		mFadeInJob = StartJob(FadeInCo(timeToTake), true, true, true);
	}
	
	private IEnumerator FadeInCo(float timeToTake)
	{
		// This is the rate per second for a full change from 0 to 1, so a timeToTake of 0.5 gives
		// 2. The fade starts from the current alpha, so an interrupted fade-out continues from
		// where it stopped.
		float delta = 1.0f / timeToTake;
		Color initColor = mFade.color;
		mFadeGO.active = true;
		while (initColor.a > 0)
		{
			initColor.a -= delta * Time.deltaTime;
			if (initColor.a < 0)
			{
				initColor.a = 0;
			}
			mFade.color = initColor;
			yield return null;
		}
		mFadeGO.active = false;
	}
	
	public void FadeOut(float timeToTake)
	{
		StopJob(mFadeInJob);
		mFadeOutJob = StartJob(FadeOutCo(timeToTake), true, true, true);
	}
	
	private IEnumerator FadeOutCo(float timeToTake)
	{
		float delta = 1.0f / timeToTake;
		Color initColor = mFade.color;
		mFadeGO.active = true;
		// Unlike FadeInCo, this leaves the overlay active at alpha 1, so the screen stays covered.
		while (initColor.a < 1)
		{
			initColor.a += delta * Time.deltaTime;
			if (initColor.a > 1)
			{
				initColor.a = 1;
			}
			mFade.color = initColor;
			yield return null;
		}
	}
	
	public void LoadLevel(string level)
	{
		LoadingLevel = true;
		UnloadEverything();
		
		if (LevelLoadingCallbacks != null)
		{
			LevelLoadingCallbacks();
		}
		
		StartJob(LoadLevelCo(level), true, true, true);
	}
	
	private IEnumerator LoadLevelCo(string level)
	{
		// Memory is freed in steps with short waits in between. The level name travels through
		// DataManager and is saved, while the scene actually loaded is the fixed loader scene.
		System.GC.Collect();
		yield return new WaitForSeconds(0.1f);
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.1f);
		yield return null;
		
		DataManager.Instance.LevelToLoad = level;
		
		DataManager.Instance.SaveGame();
		
		Application.LoadLevelAsync("levelLoader");
		yield return null;
	}
	
	public void UnloadEverything()
	{
		GameObject playerO = GameObject.FindGameObjectWithTag("Player");
		if (playerO != null)
		{
			playerO.GetComponent<Player>().UnloadAnimations();
		}
		
		if (EnemyManagementSystem.Instance != null)
		{
            EnemyManagementSystem.Instance.UnloadEverything();
		}
		
		if (GameParticleController.Instance != null)
		{
			GameParticleController.Instance.UnloadEverything();
		}
		
		if (SoundSwitch.Instance != null)
		{
            SoundSwitch.Instance.UnloadEverything();
		}
		
        // Unlike the other managers this is called without a null check, so AtlasSwitch must exist
        // when this runs.
        AtlasSwitch.Instance.UnloadEverything();
		
		if (CheckpointManager.Instance != null)
		{
            CheckpointManager.Instance.UnloadEverything();
		}
	}
}
