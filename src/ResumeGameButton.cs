/// <summary>
/// A click disables the pause menu's controls; FinishedPlayingAnimation then exchanges the pause
/// menu for the in-game GUI.
/// </summary>
public class ResumeGameButton : Entity {
	public void OnClick() {
		GUIManager.Instance.ActivateControls("Pause menu home GUI", false);
	}
	public void FinishedPlayingAnimation() {
		GUIManager.Instance.Exchange("Pause menu home GUI", "Ingame GUI", true);
	}
}
