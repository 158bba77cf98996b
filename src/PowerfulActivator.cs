/*
 * Deactivates its GameObject on Awake unless AtlasSwitch.IsPowerful is set.
 */
using UnityEngine;

public class PowerfulActivator : MonoBehaviour {
	void Awake() {
		if (!AtlasSwitch.IsPowerful) {
			gameObject.SetActive(false);
		}
	}
}
