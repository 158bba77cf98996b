/*
 * Enables exactly one of the SD, HD or UHD objects according to AtlasSwitch.CurrentResolution and
 * exposes it as ChosenObject. All three objects must be assigned, because each case touches every
 * one of them.
 */
using UnityEngine;

public class ResolutionObjectChooser : MonoBehaviour {
	public GameObject SDObject;
	public GameObject HDObject;
	public GameObject UHDObject;
	
	private GameObject mChosenObject;
	
	public GameObject ChosenObject {
		get {
			return mChosenObject;
		}
	}
	
	private void Activate() {
		switch(AtlasSwitch.CurrentResolution) {
			case RunningResolution.SD:
				SDObject.SetActiveRecursively(true);
				HDObject.SetActiveRecursively(false);
				UHDObject.SetActiveRecursively(false);
				mChosenObject = SDObject;
				break;
			// HDLC shares the HD object.
			case RunningResolution.HDLC:
			case RunningResolution.HD:
				SDObject.SetActiveRecursively(false);
				HDObject.SetActiveRecursively(true);
				UHDObject.SetActiveRecursively(false);
				mChosenObject = HDObject;
				break;
			case RunningResolution.UHD:
				SDObject.SetActiveRecursively(false);
				HDObject.SetActiveRecursively(false);
				UHDObject.SetActiveRecursively(true);
				mChosenObject = UHDObject;
				break;
			// Any other resolution value falls back to UHD, the same as the UHD case.
			default:
				SDObject.SetActiveRecursively(false);
				HDObject.SetActiveRecursively(false);
				UHDObject.SetActiveRecursively(true);
				mChosenObject = UHDObject;
				break;
		}
	}
	
	/// <summary>
	/// Both Awake and OnEnable call Activate, so it runs twice on first activation and again on
	/// every later enable.
	/// </summary>
	void Awake() {
		Activate();
	}
	
	void OnEnable() {
		Activate();
	}
}
