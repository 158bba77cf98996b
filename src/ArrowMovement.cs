using UnityEngine;

/// <summary>
/// Plays the arrow sound whenever the arrow animation starts a cycle.
/// </summary>
public class ArrowMovement : MonoBehaviour {
	private string mArrowMovement = "ArrowMovement";
	// Use this for initialization
	void Start () {

        // The event is added to the shared clip at runtime, only once for all instances.
        foreach (AnimationEvent existing in animation["ArrowMovement"].clip.events)
            if (existing.functionName == "Sound") return;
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
