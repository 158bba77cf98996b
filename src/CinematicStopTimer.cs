/*
 * Stops the in-game timer, can replace its text, and hands control back to the player; Cleanup
 * does nothing.
 */
using UnityEngine;

public class CinematicStopTimer : CinematicScene
{
	/* Private variables */
	private InGameGUIViewController mInGameGUIViewController;
	
	public string TimerText;
	
	/* CinematicScene methods */
	public override void Scene()
	{   
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		
		mInGameGUIViewController.StopTimer();
	
		// Only an exactly empty TimerText leaves the timer's label unchanged.
		if (TimerText != string.Empty)
			mInGameGUIViewController.SetTimerText(TimerText);
			
		mPlayer.DontAnswerToInput = false;
		mInGameGUIViewController.ActivateControls(true);
	}

	public override void Cleanup()
	{
	}
}
