/*
 * Game-over screen for survival mode. Initialize must run before Show: it finds the fade screen,
 * clears its alpha, resolves labels through each container's ResolutionObjectChooser and finds
 * InGameGUI by tag. Show records the score, shows either a new-highscore banner with sparks or the
 * stored highscore, and credits coins for the time left. It then starts a job that counts the
 * timer down while a coin counter ticks up. Restart and Quit both stop those jobs, reset the pitch
 * and clear kills and gold before leaving the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DeathMenuSurvivalViewController : Entity
{
	
	/// <summary>
	/// The restart button.
	/// </summary>
	public GameObject RestartButton;
	
	/// <summary>
	/// The quit button.
	/// </summary>
	public GameObject QuitButton;
	
	/// <summary>
	/// The loading ui in.
	/// </summary>
	public GameObject LoadingUIIn;

	public InGameGUIViewController InGameGUI;

    /// <summary>
    /// The fade screen associated to this pause menu.
    /// </summary>
    FadeScreen mPauseFadeScreen;

	public Action RestartCallback;

	public Transform ButtonsPanel;
    
	public GameObject ScoreLabelContainer;
    public GameObject ScoreContainer;
    public GameObject KillsContainer;
    public GameObject GoldContainer;
    public GameObject TimeCoinsContainer;
    public GameObject HighscoreContainer;
    public GameObject HighscoreLabelContainer;

	public UILabel ScoreLabelLabel;

    public UILabel ScoreLabel;
    public UILabel KillsLabel;
    public UILabel GoldLabel;
    public UILabel TimeCoinsLabel;
    public UILabel HighscoreLabel;

	public GameObject YellowSparksPrefab;
	public GameObject BlueSparksPrefab;
    
	/// <summary>
	/// Ids returned by StartJob, kept so both button handlers can stop the countdown and spark jobs
	/// early.
	/// </summary>
	long mTimeCoinsJobId;
	long mSparksJobId;

	/// <summary>
	/// The most recent "TimeCoin" sound; null until the countdown plays its first coin, so every
	/// pitch reset checks it.
	/// </summary>
	AudioObject mAO;

	public void Show ()
	{
		// A true result is treated as a new highscore, which hides the highscore row because the
		// score line now carries the banner.
		if(DataManager.Instance.SetSurvivalHighscore(DataManager.Instance.LastLevelPlayed,DataManager.Instance.Score))
		{
			HighscoreContainer.SetActive(false);
			HighscoreLabelContainer.SetActive(false);
			ScoreLabelLabel.text = "NEW HIGHSCORE!";
			mSparksJobId = StartJob(Sparks(),true,true,true);
		}
		else 
		{
			ScoreLabelLabel.text = "SCORE";
			HighscoreContainer.SetActive(true);
			HighscoreLabelContainer.SetActive(true);
			// D8 pads to eight digits, so a stored 1234 shows as "00001234".
			HighscoreLabel.text = "" + DataManager.Instance.GetSurvivalHighScore(DataManager.Instance.LastLevelPlayed).ToString("D8");
		}
		
		// The whole time reward is added here, before the animation runs; AddCoinsFromTime only
		// animates the timer and the displayed count.
		DataManager.Instance.NumberOfCoins += InGameGUI.LevelTime/2;
		ScoreLabel.text = "" + DataManager.Instance.Score.ToString("D8");
        KillsLabel.text = "" + DataManager.Instance.Kills.ToString("D6");
		GoldLabel.text = "" + DataManager.Instance.Gold.ToString("D6");
		// Runs alongside the fade-in; the buttons are live at once, so a press can cut the
		// countdown short.
		mTimeCoinsJobId = StartJob(AddCoinsFromTime(),true,true,true);
		
		mPauseFadeScreen.FadeIn();
		ActivateButtons(true);
	}

	System.Collections.IEnumerator AddCoinsFromTime()
	{	
		int timeCoins = 0;
		int everyTen = 0;
		while(true)
		{			
			// Checked before the first decrement so a timer already at zero goes straight to the
			// closing sound.
			if(InGameGUI.LevelTime == 0)
				break;

			InGameGUI.LevelTime--;
			InGameGUI.UpdateTimerLabel();

			if(InGameGUI.LevelTime == 0)
				break;

			// Each loop pass takes two seconds off the timer and shows one coin. With LevelTime 5
			// the passes go 5→3 (coin 1), 3→1 (coin 2), then 1→0 ends the loop.
			yield return new WaitForSeconds(0.0125f);			

			InGameGUI.LevelTime--;
			InGameGUI.UpdateTimerLabel();

			if(InGameGUI.LevelTime == 0)
				break;

			mAO = AudioController.Play("TimeCoin");
			// everyTen reaches 10 on coin 10, so the pitch rises on coins 11, 21, 31 and so on,
			// and stops rising at 24.
			if(everyTen == 10)
			{
				if(mAO.subItem.PitchShift < 24)
					mAO.subItem.PitchShift++;
				everyTen = 0;
			}
			everyTen++;
			timeCoins++;
			TimeCoinsLabel.text = ""+timeCoins.ToString("D4");
			yield return new WaitForSeconds(0.0125f);
		}
	
		// Resets the pitch raised during counting before the closing sound plays.
		if(mAO != null)
			mAO.subItem.PitchShift = 0;
		AudioController.Play("CashRegister");

	}

	System.Collections.IEnumerator Sparks()
	{
		// Unity's integer Random.Range excludes its upper bound, so this gives 8 to 15 bursts,
		// spaced 0.1 s apart.
		int MaxSparks = UnityEngine.Random.Range(8,16);
		for(int iSpark = 0; iSpark < MaxSparks; iSpark++)
		{
			// Each spark lands up to 0.6 units left or right of the score label container and up
			// to 0.4 units below it.
			GameObject.Instantiate(YellowSparksPrefab,
			                       ScoreLabelContainer.transform.position + new Vector3(
				UnityEngine.Random.Range(-0.6f,0.6f),UnityEngine.Random.Range(-0.4f,0f),0),Quaternion.identity);
			// Range(0,2) returns 0 or 1, so roughly half of the bursts also get a blue spark.
			if(UnityEngine.Random.Range(0,2) < 1)
			{
				GameObject.Instantiate(BlueSparksPrefab,
				                       ScoreLabelContainer.transform.position + new Vector3(
					UnityEngine.Random.Range(-0.6f,0.6f),UnityEngine.Random.Range(-0.4f,0f),0),Quaternion.identity);
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void Initialize ()
	{
		if (RestartButton != null) {
			UIEventListener.Get (RestartButton).onClick += RestartButtonPress;
		}

		if (QuitButton != null) {
			UIEventListener.Get (QuitButton).onClick += QuitButtonPress;
		}

        mPauseFadeScreen = gameObject.GetComponent<FadeScreen>();
        // The fade panels start fully transparent so the FadeIn in Show has something to fade up
        // from.
        mPauseFadeScreen.FadePanel.GetComponent<UIPanel>().alpha = 0;
		if (mPauseFadeScreen.ExtraFadePanel != null) {
			mPauseFadeScreen.ExtraFadePanel.GetComponent<UIPanel> ().alpha = 0;
		}

        // Every label whose container is set is replaced by the label under the object the chooser
        // picked; an inspector-assigned label survives only when its container is null.
        if(ScoreContainer != null)
        {
            ScoreLabel = ScoreContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }
        
        if (HighscoreContainer != null)
        {
            HighscoreLabel = HighscoreContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }

        if (ScoreLabelContainer != null)
        {
            ScoreLabelLabel = ScoreLabelContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }

        if (KillsContainer != null)
        {
			KillsLabel = KillsContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }
		
        if (GoldContainer != null)
        {
            GoldLabel = GoldContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }

        if (TimeCoinsContainer != null)
        {
			TimeCoinsLabel = TimeCoinsContainer.GetComponent<ResolutionObjectChooser>().ChosenObject.GetComponentInChildren<UILabel>();
        }
		
        // Needs an object tagged InGameGUIViewController in the scene; Show and AddCoinsFromTime
        // both read its timer.
        InGameGUI = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
    }
	
	/// <summary>
	/// Restart the last checkpoint.
	/// </summary>
	/// <param name="go">Go.</param>
	private void RestartButtonPress (GameObject go)
	{
		// Stops the countdown so it stops changing InGameGUI.LevelTime once play restarts.
		StopJob(mTimeCoinsJobId);
		StopJob(mSparksJobId);

		if(mAO != null)
			mAO.subItem.PitchShift = 0;
		DataManager.Instance.Kills = 0;
		DataManager.Instance.Gold = 0;

		if(DataManager.Instance.MusicOn)
		{
			AudioController.Stop(SoundSwitch.Instance.Music);
		}

		// AfterFadeOut runs when the fade ends, unpausing audio and giving control back to the
		// in-game GUI.
		mPauseFadeScreen.FadeOut(false, AfterFadeOut);
		ActivateButtons(false);
		// Set just before ReturnToInitialPosition so that call sees it.
		CheckpointManager.Instance.DontResetXPAndCoins = true;
		CheckpointManager.Instance.ReturnToInitialPosition ();				
		if (RestartCallback != null) {
			RestartCallback ();
		}
	}

	/// <summary>
	/// After the fade out we need to unpause the game and reactivate
	/// the Ingame GUI.
	/// </summary>
	public void AfterFadeOut ()
	{
		AudioController.UnpauseAll();
		GUIManager.Instance.ActivateControls ("Ingame GUI", true);
	}
	
	
	/// <summary>
	/// Activates the buttons (enables their colliders)
	/// </summary>
	private void ActivateButtons (bool activate)
	{
		if (RestartButton != null) {
			RestartButton.GetComponent<Collider> ().enabled = activate;
		}
		if (QuitButton != null) {
			QuitButton.GetComponent<Collider> ().enabled = activate;
		}
	}
	
	/// <summary>
	/// Once pressed, go to the main menu.
	/// </summary>
	/// <param name="go">Go.</param>
	private void QuitButtonPress (GameObject go)
	{		
		StopJob(mTimeCoinsJobId);
		StopJob(mSparksJobId);

		if(mAO != null)
			mAO.subItem.PitchShift = 0;
		DataManager.Instance.Kills = 0;
		DataManager.Instance.Gold = 0;

		ActivateButtons(false);
		// Time.timeScale is only restored to 1 later, in LoadMainMenu, so the loading overlay
		// fades in unscaled time.
		LoadingUIIn.GetComponent<FadeScreen>().TimeIndependent = true;
		LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 3f;
		LoadingUIIn.SetActive(true);
		StartCoroutine(SoundSwitch.FadeSoundCo(.5f));
		StartCoroutine(LoadMainMenu ());
	}

	IEnumerator LoadMainMenu ()
	{
		InGameGUI.LoadingAboutToBegin();
		int level = DataManager.Instance.LastLevelPlayed;
		int sublevel = DataManager.Instance.LastSubLevelPlayed;
		
		var lastTime = Time.realtimeSinceStartup;
		// Waits 0.6 s of real time; a WaitForSeconds here would use scaled time and could stall
		// while timeScale is 0.
		while (Time.realtimeSinceStartup - lastTime < 0.6f) {
			yield return null;
		}
		
		Time.timeScale = 1f;
		yield return new WaitForSeconds (0.1f);
		// Saves after timeScale is restored and just before the main menu scene is loaded.
		DataManager.Instance.SaveGame ();
		God.Instance.LoadLevel ("MainMenu");
	}
}
