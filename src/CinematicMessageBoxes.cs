/*
 * Shows a list of message boxes one after another after a delay, with the timer stopped and player
 * input blocked, and then restores both and can start the level music. Scene launches SceneCo as a
 * job, and MessageBoxEnd is the exit callback registered on each box. Cleanup stops the job,
 * cleans up and hides every box, and restores input and the timer.
 */
using UnityEngine;
using System.Collections;

public class CinematicMessageBoxes : CinematicScene 
{
	public float Delay = 1.0f;
	InGameGUIViewController mInGameGUIViewController;
	public GameObject[] MessageBoxes;
	bool mMessageBoxEnd;
	public bool StartMusicAfterMessageBoxes;

	long mSceneCoJobId;

	public override void Scene ()
	{
		mMessageBoxEnd = false;
		mSceneCoJobId = this.StartJob (this.SceneCo());
	}

	void MessageBoxEnd()
	{
		mMessageBoxEnd = true;
	}

	IEnumerator SceneCo()
	{
		mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
		mInGameGUIViewController = GameObject.FindGameObjectWithTag("InGameGUIViewController").GetComponent<InGameGUIViewController>();

		// deactivate input, timer
		mInGameGUIViewController.StopTimer();
		mPlayer.DontAnswerToInput = true;

		yield return new WaitForSeconds(Delay);

		for (int i = 0; i < MessageBoxes.Length; i++)
		{
			MessageBoxes[i].gameObject.SetActive (true);
			MessageBoxes[i].GetComponent<MessageBox>().Show ();
			MessageBoxes[i].GetComponent<MessageBox>().RegisterExitCallback (MessageBoxEnd);
			
			while (!mMessageBoxEnd) yield return null;
			// The flag is cleared after each exit so that the next box waits for its own callback.
			mMessageBoxEnd = false;
		}
		
		// activate input, timer

		mInGameGUIViewController.RestartTimer ();
		mPlayer.DontAnswerToInput = false;
		mInGameGUIViewController.ActivateControls(true);
		
		// The music starts only when this field is set and the saved music setting is on.
		if (StartMusicAfterMessageBoxes && DataManager.Instance.MusicOn)
		{
			AudioController.Play(SoundSwitch.Instance.Music);
		}
	}

	public override void Cleanup ()
	{
		this.StopJob (mSceneCoJobId);

		for (int i = 0; i < MessageBoxes.Length; i++)
		{
			MessageBoxes[i].GetComponent<MessageBox>().Cleanup();
			MessageBoxes[i].gameObject.SetActive(false);
		}

		// activate input, timer
		mInGameGUIViewController.RestartTimer ();
		mPlayer.DontAnswerToInput = false;
		mInGameGUIViewController.ActivateControls(true);
	}
}
