/*
 * Stops the timer and makes both Continue and Restart on the death menu reset this room. The reset
 * hides the fade, returns the three lights to their first animation frame and hides them, stops
 * the "Ownage" audio, stops the timer and stops the room's checkpoint scene.
 */
using System;
using UnityEngine;

public class CinematicStopTimerVamptasiaRoom1 : CinematicScene
{
	/* Private variables */
	private InGameGUIViewController mInGameGUIViewController;
	
	public GameObject Fade;
	public GameObject PinkLight;
	public GameObject BlueLight;
	public GameObject YellowLight;
	
	/* CinematicScene methods */
	public override void Scene()
	{   
        mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();
		
		mInGameGUIViewController.StopTimer();
		
		DeathMenuViewController deathViewController = mInGameGUIViewController.DeathMenu.GetComponent<DeathMenuViewController>();
		deathViewController.ContinueCallback = new Action(ResetVamptasiaRoomOne);
		deathViewController.RestartCallback = new Action(ResetVamptasiaRoomOne);
	}

	private void ResetVamptasiaRoomOne()
	{
		Fade.SetActive(false);
		
		// Setting time 0 and then calling Sample applies the clip's first frame before Stop, so
		// each light is left in its starting pose when hidden.
		PinkLight.animation["Right light animation"].time = 0;
		PinkLight.animation.Sample();
		PinkLight.animation.Stop();
		PinkLight.SetActive(false);
		BlueLight.animation["Center light animation"].time = 0;
		BlueLight.animation.Sample();
		BlueLight.animation.Stop();
		BlueLight.SetActive(false);
		YellowLight.animation["Left light animation"].time = 0;
		YellowLight.animation.Sample();
		YellowLight.animation.Stop();
		YellowLight.SetActive(false);
		
		AudioController.Stop("Ownage");
		
		mInGameGUIViewController.StopTimer();
		((CinematicCheckpointVamptasiaRoom)UnityEngine.Object.FindObjectOfType(typeof(CinematicCheckpointVamptasiaRoom))).StopScene();
	}
	
	public override void Cleanup()
	{
	}
}
