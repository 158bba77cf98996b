/*
 * On click, pauses audio, freezes time, disables in-game controls and shows the pause menu.
 */
using UnityEngine;

public class PauseButton: MonoBehaviour 
{
    public GameObject PauseMenu;

    public void OnClick()
    {
        AudioController.PauseAll();

        Time.timeScale = 0;

        GUIManager.Instance.ActivateControls("Ingame GUI", false);

        PauseMenu.SetActive(true);
    }
}
