/*
 * Stops the timer and points the death menu's Continue and Restart at one reset for this room. The
 * reset hides the fade, returns each of the three lights to its first animation frame and
 * deactivates it, and stops the "Tiki" audio. It also restores drop chances, stops the timer again
 * and stops the room's checkpoint scene.
 */
using System;
using UnityEngine;

public class CinematicStopTimerVamptasiaRoom2 : CinematicScene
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
		deathViewController.ContinueCallback = new Action(ResetVamptasiaRoomTwo);
		deathViewController.RestartCallback = new Action(ResetVamptasiaRoomTwo);
	}

	private void ResetVamptasiaRoomTwo()
	{
		Fade.SetActive(false);
		
		// Time 0 followed by Sample applies the first frame before Stop, so each hidden light
		// keeps its starting pose.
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
		
		AudioController.Stop("Tiki");
		// All three drop chances on the shared EnemyManagementSystem go back to 0.30, overwriting
		// whatever is currently set.
		EnemyManagementSystem.Instance.ChanceOfCollectable = 0.30f;
		EnemyManagementSystem.Instance.ChanceOfAmmoCollectable = 0.30f;
		EnemyManagementSystem.Instance.ChanceOfValuableCollectable = 0.30f;
		
		mInGameGUIViewController.StopTimer();
		((CinematicCheckpointVamptasiaRoom2)UnityEngine.Object.FindObjectOfType(typeof(CinematicCheckpointVamptasiaRoom2))).StopScene();
	}
	
	public override void Cleanup()
	{
	}
}
