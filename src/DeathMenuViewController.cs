using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Death menu with up to four optional buttons that are stacked and centred according to how many
/// are enabled.
/// </summary>
public class DeathMenuViewController : MonoBehaviour
{

	/// <summary>
	/// The position Y of the buttons panel when it's got three buttons in it.
	/// </summary>
	public float ThreeButtonsPanelY;

	/// <summary>
	/// The position Y of the buttons panel when it's got two buttons in it.
	/// </summary>
	public float TwoButtonsPanelY = 50;
	
	/// <summary>
	/// The position Y of the buttons panel when it's got four buttons in it.
	/// </summary>
	public float FourButtonsPanelY = -50;
	
	
	/// <summary>
	/// The continue button.
	/// </summary>
	public GameObject ContinueButton;

	/// <summary>
	/// Should continue button be disabled
	/// </summary>
	public bool ActivateContinue = true;
    
    /// <summary>
    /// The restart button.
    /// </summary>
    public GameObject RestartButton;

	/// <summary>
	/// Should restart button be disabled
	/// </summary>
	public bool ActivateRestart = true;
	
	/// <summary>
	/// The replay button.
	/// </summary>
	public GameObject ReplayLevelButton;

	/// <summary>
	/// Should replay button be disabled
	/// </summary>
	public bool ActivateReplayLevel = true;
	
	/// <summary>
	/// The quit button.
	/// </summary>
	public GameObject QuitButton;
	
	/// <summary>
	/// Should quit button be disabled
	/// </summary>
	public bool ActivateQuit = true;

	
    /// <summary>
    /// The loading ui in.
    /// </summary>
    public GameObject LoadingUIIn;

	public InGameGUIViewController InGameGUI;

    /// <summary>
    /// The fade screen associated to this pause menu.
    /// </summary>
    FadeScreen mPauseFadeScreen;

	public Action ContinueCallback;

	public Action RestartCallback;

	public Transform ButtonsPanel;
	
	public void Show ()
	{
		mPauseFadeScreen.FadeIn();
		ActivateButtons(true);
	}

	public void Initialize ()
	{
		int numButtons = 0;
		// Disabled buttons are destroyed, so later null checks skip them and they get no click
		// handler.
		if (ActivateContinue == true) {
			numButtons++;
		} else {
			Destroy (ContinueButton);
		}
      
		if (ActivateRestart == true) {
			numButtons++;
		} else {
			Destroy (RestartButton);
		}
		
		if (ActivateReplayLevel == true) {
			numButtons++;
		} else {
			Destroy (ReplayLevelButton);
		}
		
		if (ActivateQuit == true) {
			numButtons++;
		} else {
			Destroy (QuitButton);
		}
		
		// Panel offsets for 2, 3 and 4 buttons are hard-coded and do not read the
		// TwoButtonsPanelY, ThreeButtonsPanelY or FourButtonsPanelY fields.
		float panelY = 0;
		switch (numButtons) {
		case 2:
			panelY = 50;
			break;
		case 3:
			panelY = 0;
			break;
		case 4:
			panelY = -50;
			break;
		default:
			Debug.LogWarning ("DeathMenu: Between 2 and 4 buttons should be active.");
			break;
		}
		
		
		ButtonsPanel.localPosition = new Vector3 (ButtonsPanel.localPosition.x,
		                                          panelY,
		                                          ButtonsPanel.localPosition.z);
		
		// Buttons are spaced 100 apart from the top down. Example: three buttons sit at 100, 0 and
		// -100.
		float y = 200;
		switch (numButtons) {
		case 2:
			y = 0;
			break;
		case 3:
			y = 100;
			break;
		case 4:
			y = 200;
			break;
		default:
			Debug.LogWarning ("DeathMenu: Between 2 and 4 buttons should be active.");
			break;
		}
		
		if (ActivateContinue == true) {
			Vector3 buttonPosition = ContinueButton.transform.localPosition;
			buttonPosition.y = y;
			ContinueButton.transform.localPosition = buttonPosition;
			y -= 100;
		}
		if (ActivateRestart == true) {
			Vector3 buttonPosition = RestartButton.transform.localPosition;
			buttonPosition.y = y;
			RestartButton.transform.localPosition = buttonPosition;
			y -= 100;
		}
		if (ActivateReplayLevel == true) {
			Vector3 buttonPosition = ReplayLevelButton.transform.localPosition;
			buttonPosition.y = y;
			ReplayLevelButton.transform.localPosition = buttonPosition;
			y -= 100;
		}
		if (ActivateQuit == true) {
			Vector3 buttonPosition = QuitButton.transform.localPosition;
			buttonPosition.y = y;
			QuitButton.transform.localPosition = buttonPosition;
			y -= 100;
		}

        if (RestartButton != null)
        {
            UIEventListener.Get(RestartButton).onClick += RestartButtonPress;
        }
		if (ReplayLevelButton != null) {
			UIEventListener.Get (ReplayLevelButton).onClick += ReplayLevelButtonPress;
		}
		if (ContinueButton != null) {
			UIEventListener.Get (ContinueButton).onClick += ContinueButtonPress;
		}
        if (QuitButton != null)
        {
            UIEventListener.Get(QuitButton).onClick += QuitButtonPress;
        }

        mPauseFadeScreen = gameObject.GetComponent<FadeScreen>();
        mPauseFadeScreen.FadePanel.GetComponent<UIPanel>().alpha = 0;
		if (mPauseFadeScreen.ExtraFadePanel != null) {
			mPauseFadeScreen.ExtraFadePanel.GetComponent<UIPanel> ().alpha = 0;
		}
    }
	
	/// <summary>
	/// Continue from the last checkpoint.
	/// </summary>
	/// <param name="go">Go.</param>
	private void ContinueButtonPress (GameObject go)
	{
		// The fade-out calls AfterFadeOut when done, which unpauses audio and re-enables the
		// in-game controls.
		mPauseFadeScreen.FadeOut(false, AfterFadeOut);
		ActivateButtons(false);		
		CheckpointManager.Instance.ReturnToLastCheckpoint ();				
		if (ContinueCallback != null) {
			ContinueCallback ();
		}
	}
	
	/// <summary>
	/// Restart the last checkpoint.
	/// </summary>
	/// <param name="go">Go.</param>
	private void RestartButtonPress (GameObject go)
	{
		if(DataManager.Instance.MusicOn)
		{
			AudioController.Stop(SoundSwitch.Instance.Music);
		}
		mPauseFadeScreen.FadeOut(false, AfterFadeOut);
		ActivateButtons(false);
		CheckpointManager.Instance.ReturnToInitialPosition ();				
		if (RestartCallback != null) {
			RestartCallback ();
		}
	}

	private void ReplayLevelButtonPress (GameObject go)
	{
		ActivateButtons (false);
		LoadingUIIn.GetComponent<FadeScreen>().TimeIndependent = true;
		LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 3f;
		LoadingUIIn.SetActive (true);
		StartCoroutine(SoundSwitch.FadeSoundCo(.5f));
		StartCoroutine (ReplayLevel ());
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
		// The Activate flags are also checked because Destroy only takes effect at the end of the
		// frame.
		if (ContinueButton != null) {
			ContinueButton.GetComponent<Collider> ().enabled = activate && ActivateContinue;
		}
		if (RestartButton != null) {
			RestartButton.GetComponent<Collider> ().enabled = activate && ActivateRestart;
		}
		if (ReplayLevelButton != null) {
			ReplayLevelButton.GetComponent<Collider> ().enabled = activate && ActivateReplayLevel;
		}
		if (QuitButton != null) {
			QuitButton.GetComponent<Collider> ().enabled = activate && ActivateQuit;
		}
	}
	
	/// <summary>
	/// Once pressed, go to the main menu.
	/// </summary>
	/// <param name="go">Go.</param>
	private void QuitButtonPress (GameObject go)
	{
		ActivateButtons(false);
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
		while (Time.realtimeSinceStartup - lastTime < 0.6f) {
			yield return null;
		}
		
		Time.timeScale = 1f;
		yield return new WaitForSeconds (0.1f);
		DataManager.Instance.SaveGame ();
		God.Instance.LoadLevel ("MainMenu");
	}

	/// <summary>
	/// Reloads the first sublevel of the last level by building the scene name from its number,
	/// e.g. level 3 loads "level3.0".
	/// </summary>
	IEnumerator ReplayLevel ()
	{
		InGameGUI.LoadingAboutToBegin();
		int level = DataManager.Instance.LastLevelPlayed;
		
		// Real-time wait for the same paused-game reason as LoadMainMenu.
		var lastTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - lastTime < 0.6f) {
			yield return null;
		}
		
		Time.timeScale = 1f;
		yield return new WaitForSeconds (0.1f);
		DataManager.Instance.SaveGame ();
		God.Instance.LoadLevel("level"+level+".0");
	}
}
