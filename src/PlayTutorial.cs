/*
 * Clicking starts the tutorial, but only if it has not been played yet. LoadTutorial shows the
 * loading fade, fades the sound, and records level 30 sublevel 0 as the last level played. After
 * 1.3 seconds it saves and loads "level30.0".
 */
using UnityEngine;
using System.Collections;

public class PlayTutorial : Entity {
	public GameObject LoadingUIIn;
	protected override void Awake() {
		base.Awake();
		// Removing the submenu transition leaves the click with the tutorial instead of a submenu.
		if(!DataManager.Instance.PlayedTutorial) Destroy(GetComponent<SubmenuTransition>());
	}
	void OnClick() {
		if(!DataManager.Instance.PlayedTutorial) StartJob(LoadTutorial(), true, true, true);
	}
	IEnumerator LoadTutorial() {
		LoadingUIIn.GetComponent<FadeScreen>().AlphaSpeed = 1;
		LoadingUIIn.SetActive(true);
		StartJob(SoundSwitch.FadeSoundCo(1f), true, true, false);
		DataManager.Instance.LastLevelPlayed = 30;
		DataManager.Instance.LastSubLevelPlayed = 0;
		int level = DataManager.Instance.LastLevelPlayed;
		int sublevel = DataManager.Instance.LastSubLevelPlayed;
		yield return new WaitForSeconds(1.3f);
		DataManager.Instance.SaveGame();
		God.Instance.LoadLevel("level" + level+"."+sublevel);
		yield return Nil;
	}
}
