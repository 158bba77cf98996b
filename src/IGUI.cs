/// <summary>
/// A GUI that GUIManager switches to: it waits for IsReady, then calls OnEnableCallback. One whose
/// CanBeDisabled is false stays active and has only its controls and cameras toggled.
/// </summary>
public interface IGUI
{
	bool IsReady();
	void OnEnableCallback();
	bool CanBeDisabled();
}
