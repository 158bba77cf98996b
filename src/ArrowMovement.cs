using UnityEngine;

/// <summary>
/// Plays the arrow sound whenever the arrow animation starts a cycle.
/// </summary>
public class ArrowMovement : MonoBehaviour {
	private string mArrowMovement = "ArrowMovement";
	// Use this for initialization
	void Start () {

        // The event is added to the shared clip at runtime, so each instance started adds another
        // event.
        AnimationEvent ev = new AnimationEvent();
        ev.functionName = "Sound";
        ev.time = 0;
        animation["ArrowMovement"].clip.AddEvent(ev);
	}
	
    void Sound()
    {
        AudioController.Play(mArrowMovement);
    }

}
