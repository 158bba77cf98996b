/*
 * Configures and runs the pause menu, and Initialize must run before Show. Initialize destroys
 * buttons whose Activate flag is off, places the panel, stacks the remaining buttons, hooks up
 * click handlers and hides the fade panels through the FadeScreen it caches. Resume fades the menu
 * out and then restores audio and in-game controls. Restart also stops audio, returns to the
 * initial checkpoint and invokes RestartCallback. Replay and Quit fade to a loading screen, save,
 * and load either the level's first sublevel or the main menu.
 */
using System;
using UnityEngine;

public class PauseMenuViewController : MonoBehaviour
{
    public GameObject ResumeButton;
    public GameObject RestartButton;
    public GameObject ReplayLevelButton;
    public GameObject QuitButton;

    public GameObject LoadingUIIn;

    public Transform ButtonsPanel;
    public float FourButtonsPanelY = -50.0f;
    public float ThreeButtonsPanelY = 0.0f;
    public float TwoButtonsPanelY = 50.0f;

    public bool ActivateResume = true;
    public bool ActivateRestart = true;
    public bool ActivateReplayLevel = true;
    public bool ActivateQuit = true;

    public InGameGUIViewController InGameGUI;
    /// <summary>
    /// Invoked on each restart press after the checkpoint reset; when null, no extra action runs.
    /// </summary>
    public Action RestartCallback = null;

    /// <summary>
    /// Cached in Initialize; Show and the button handlers use it, so they depend on Initialize
    /// having run.
    /// </summary>
    private FadeScreen mPauseFadeScreen;
    
    public void Initialize()
    {
        int buttonsCount = 0;

        if (ActivateResume)
        {
            buttonsCount++;
        }
        else
        {
            Destroy(ResumeButton);
        }

        if (ActivateRestart)
        {
            buttonsCount++;
        }
        else
        {
            Destroy(RestartButton);
        }

        if (ActivateReplayLevel)
        {
            buttonsCount++;
        }
        else
        {
            Destroy(ReplayLevelButton);
        }

        if (ActivateQuit)
        {
            buttonsCount++;
        }
        else
        {
            Destroy(QuitButton);
        }
        
        // Set Panel Position
        float panelYPos = 0;
        // Sets panel Y by button count: two buttons give 50, three give 0 and four give -50. Any
        // other count logs a warning and leaves the panel at 0.
        switch (buttonsCount)
        {
            case 2:
                panelYPos = 50.0f;
                break;

            case 3:
                panelYPos = 0.0f;
                break;

            case 4:
                panelYPos = -50.0f;
                break;

            default:
                Debug.LogWarning("DeathMenu: Between 2 and 4 buttons should be active.");
            break;
        }
        ButtonsPanel.localPosition = new Vector3(ButtonsPanel.localPosition.x, panelYPos, ButtonsPanel.localPosition.z);

        // Set Buttons Position
        float buttonPosY = 200.0f;
        // Sets the top button's Y by count, and each later active button goes 100 lower in Resume,
        // Restart, Replay, Quit order. For example, three buttons sit at 100, 0 and -100; any
        // other count logs a warning and starts from 200.
        switch (buttonsCount)
        {
            case 2:
                buttonPosY = 0;
                break;

            case 3:
                buttonPosY = 100.0f;
                break;

            case 4:
                buttonPosY = 200.0f;
                break;

            default:
                Debug.LogWarning("DeathMenu: Between 2 and 4 buttons should be active.");
                break;
        }

        if (ActivateResume)
        {
            Vector3 pos = ResumeButton.transform.localPosition;
            pos.y = buttonPosY;
            ResumeButton.transform.localPosition = pos;
            buttonPosY -= 100.0f;
        }

        if (ActivateRestart)
        {
            Vector3 pos = RestartButton.transform.localPosition;
            pos.y = buttonPosY;
            RestartButton.transform.localPosition = pos;
            buttonPosY -= 100.0f;
        }

        if (ActivateReplayLevel)
        {
            Vector3 pos = ReplayLevelButton.transform.localPosition;
            pos.y = buttonPosY;
            ReplayLevelButton.transform.localPosition = pos;
            buttonPosY -= 100.0f;
        }

        if (ActivateQuit)
        {
            Vector3 pos = QuitButton.transform.localPosition;
            pos.y = buttonPosY;
            QuitButton.transform.localPosition = pos;
            buttonPosY -= 100.0f;
        }

        // Add button callbacks
        if (RestartButton != null)
        {
            UIEventListener.Get(RestartButton).onClick += RestartButtonPress;
        }
        if (ReplayLevelButton != null)
        {
            UIEventListener.Get(ReplayLevelButton).onClick += ReplayLevelButtonPress;
        }
        if (ResumeButton != null)
        {
            UIEventListener.Get(ResumeButton).onClick += ResumeButtonPress;
        }
        if (QuitButton != null)
        {
            UIEventListener.Get(QuitButton).onClick += QuitButtonPress;
        }

        // Alpha to 0
        mPauseFadeScreen = gameObject.GetComponent<FadeScreen>();
        // The fade panels start transparent so the menu stays invisible until Show fades it in.
        mPauseFadeScreen.FadePanel.GetComponent<UIPanel>().alpha = 0.0f;
        if (mPauseFadeScreen.ExtraFadePanel != null)
        {
            mPauseFadeScreen.ExtraFadePanel.GetComponent<UIPanel>().alpha = 0.0f;
        }
    }

    public void Show()
    {
        mPauseFadeScreen.FadeIn();
        ActivateButtons(true);
    }

    void ResumeButtonPress(GameObject go)
    {
        // Audio and controls are restored only in AfterFadeOut, once the fade has finished.
        mPauseFadeScreen.FadeOut(false, AfterFadeOut);
        ActivateButtons(false);
    }

    void ReplayLevelButtonPress(GameObject go)
    {
        ActivateButtons(false);
        // These settings are applied before SetActive so they are in place when the loading fade
        // screen becomes active.
        LoadingUIIn.GetComponent<FadeScreen>().TimeIndependent = true;
        LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 3.0f;
        LoadingUIIn.SetActive(true);
		StartCoroutine(SoundSwitch.FadeSoundCo(0.5f));
        StartCoroutine(ReplayLevel());
    }

    void RestartButtonPress(GameObject go)
    {
        mPauseFadeScreen.FadeOut(false, AfterFadeOutRestart);
        // Audio is unpaused before StopAll, and the player returns to the initial checkpoint
        // before RestartCallback runs.
        AudioController.UnpauseAll();
        AudioController.StopAll();
        ActivateButtons(false);
        CheckpointManager.Instance.ReturnToInitialPosition();
        if (RestartCallback != null)
        {
            RestartCallback();
        }
    }

    public void AfterFadeOut()
    {
        AudioController.UnpauseAll();
        GUIManager.Instance.ActivateControls("Ingame GUI", true);
    }

    

    public void AfterFadeOutRestart()
    {
        // Unlike AfterFadeOut, this does not unpause audio, because RestartButtonPress already did
        // so.
        GUIManager.Instance.ActivateControls("Ingame GUI", true);
    }

    /// <summary>
    /// Only Resume and Quit colliders are toggled; a button that was destroyed is skipped.
    /// </summary>
    void ActivateButtons(bool activate)
    {
        if (ResumeButton != null)
        {
            ResumeButton.GetComponent<Collider>().enabled = activate;
        }
        if (QuitButton != null)
        {
            QuitButton.GetComponent<Collider>().enabled = activate;
        }
    }

    void QuitButtonPress(GameObject go)
    {
        ActivateButtons(false);
        LoadingUIIn.GetComponent<FadeScreen>().TimeIndependent = true;
        LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 3.0f;
        LoadingUIIn.SetActive(true);
		StartCoroutine(SoundSwitch.FadeSoundCo(0.5f));
        StartCoroutine(LoadMainMenu());
    }

    System.Collections.IEnumerator LoadMainMenu()
    {
        // Notifies the in-game GUI before the wait and scene load begin.
        InGameGUI.LoadingAboutToBegin();

        int level = DataManager.Instance.LastLevelPlayed;
        int sublevel = DataManager.Instance.LastSubLevelPlayed;

        // Waits 0.6s of real time in a loop because WaitForSeconds uses scaled time and would not
        // elapse while Time.timeScale is 0. The timeScale is restored to 1 before the scaled 0.1s
        // wait below.
        float lastTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - lastTime < 0.6f)
        {
            yield return null;
        }

        Time.timeScale = 1;
        DataManager.Instance.LastSubLevelPlayed = -1;
        DataManager.Instance.SaveGame();

        yield return new WaitForSeconds(0.1f);

        God.Instance.LoadLevel("MainMenu");
    }

    System.Collections.IEnumerator ReplayLevel()
    {
        InGameGUI.LoadingAboutToBegin();

        int level = DataManager.Instance.LastLevelPlayed;

        float lastTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - lastTime < 0.6f)
        {
            yield return null;
        }

        Time.timeScale = 1;
        DataManager.Instance.SaveGame();

        yield return new WaitForSeconds(0.1f);

        CheckpointManager.Instance.ReturnToInitialPosition();
        // Always loads sublevel 0 of the last level, so level 2 gives "level2.0"; the checkpoint
        // is reset just before the load.
        God.Instance.LoadLevel("level" + level + ".0");
    }
}
