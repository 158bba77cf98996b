/*
 * Settings screen that copies five stored DataManager flags into checkboxes each time it is
 * enabled and writes each checkbox back when it is clicked. Click handlers are attached only once,
 * so re-enabling the screen refreshes the checkbox states without adding duplicate handlers.
 * Clicking the music or sound checkbox also changes the audio right away.
 */
using UnityEngine;

public class SettingsViewController : Entity {
	public GameObject BackButton;
	public GameObject MusicCheckbox, SoundCheckbox, IntroCheckbox, CloudCheckbox, WeaponCheckbox;
	
	/// <summary>
	/// Set on the first OnEnable; without it, every enable would add another copy of each handler,
	/// and one click would run it several times.
	/// </summary>
	private bool mHasInitialized;
	
	void OnEnable() {
		if(!mHasInitialized) {
			mHasInitialized = true;			
			UIEventListener.Get(BackButton).onClick += BackButtonClick;
			UIEventListener.Get(MusicCheckbox).onClick += MusicCheckboxClick;
			UIEventListener.Get(SoundCheckbox).onClick += SoundCheckboxClick;
			UIEventListener.Get(IntroCheckbox).onClick += IntroCheckboxClick;
			UIEventListener.Get(CloudCheckbox).onClick += CloudCheckboxClick;
			UIEventListener.Get(WeaponCheckbox).onClick += WeaponCheckboxClick;
		}
		MusicCheckbox.GetComponent<UICheckbox>().isChecked = DataManager.Instance.MusicOn;
		SoundCheckbox.GetComponent<UICheckbox>().isChecked = DataManager.Instance.SoundOn;
		IntroCheckbox.GetComponent<UICheckbox>().isChecked = DataManager.Instance.PlayIntro;
		CloudCheckbox.GetComponent<UICheckbox>().isChecked = DataManager.Instance.CloudSync;
		WeaponCheckbox.GetComponent<UICheckbox>().isChecked = DataManager.Instance.AutoWeapon;
	}
	/// <summary>
	/// The handlers read isChecked instead of toggling the stored value, so the stored flag follows
	/// whatever state the checkbox shows after the click.
	/// </summary>
	private void IntroCheckboxClick (GameObject go) {
		DataManager.Instance.PlayIntro = IntroCheckbox.GetComponent<UICheckbox>().isChecked;
	}
	private void CloudCheckboxClick (GameObject go) {
		DataManager.Instance.CloudSync = CloudCheckbox.GetComponent<UICheckbox>().isChecked;
	}
	private void WeaponCheckboxClick (GameObject go) {
		DataManager.Instance.AutoWeapon = WeaponCheckbox.GetComponent<UICheckbox>().isChecked;
	}
	private void BackButtonClick (GameObject go) {
		GUIManager.Instance.Exchange("Settings GUI", "Main menu", true);
	}
	private void MusicCheckboxClick (GameObject go) {
		if(MusicCheckbox.GetComponent<UICheckbox>().isChecked) {
			// Turning music on starts the track at once; priority 0 is the highest AudioSource
			// priority, so the track is the last to be culled.
			AudioObject ao = AudioController.Play(SoundSwitch.Instance.Music);
			ao.audio.priority = 0;
			DataManager.Instance.MusicOn = true;
		} else {
			AudioController.Stop(SoundSwitch.Instance.Music);
			DataManager.Instance.MusicOn = false;
		}
	}
	private void SoundCheckboxClick (GameObject go) {
		if(SoundCheckbox.GetComponent<UICheckbox>().isChecked) {
			// Sound on means full volume for four categories, and sound off means volume 0; a
			// category that is not found is skipped. Music is not among these categories.
			AudioCategory ac;
			ac = AudioController.GetCategory("GUI");
			if(ac != null) ac.Volume = 1;
			ac = AudioController.GetCategory("Weapons");
			if(ac != null) ac.Volume = 1;
			ac = AudioController.GetCategory("Player");
			if(ac != null) ac.Volume = 1;
			ac = AudioController.GetCategory("Enemies");
			if(ac != null) ac.Volume = 1;
			DataManager.Instance.SoundOn = true;
		} else {
			AudioCategory ac;
			ac = AudioController.GetCategory("GUI");
			if(ac != null) ac.Volume = 0;
			ac = AudioController.GetCategory("Weapons");
			if(ac != null) ac.Volume = 0;
			ac = AudioController.GetCategory("Player");
			if(ac != null) ac.Volume = 0;
			ac = AudioController.GetCategory("Enemies");
			if(ac != null) ac.Volume = 0;
			DataManager.Instance.SoundOn = false;
		}
	}
}
