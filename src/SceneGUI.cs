/*
 * Turns GUI input on or off for a set of cameras by setting each camera's event mask to its named
 * layer, or to no layers.
 */
using UnityEngine;

public class SceneGUI : MonoBehaviour {
	public SceneGUICamera[] Cameras;
	
	public void ActivateControls(bool activate) {
		for(int i = 0; i < Cameras.Length; i++) {
			if(activate)
				Cameras[i].Camera.eventReceiverMask = 1 << LayerMask.NameToLayer(Cameras[i].Layer);
			else
				Cameras[i].Camera.eventReceiverMask = 0;
		}
	}
}

[System.Serializable]
public class SceneGUICamera {
	public UICamera Camera;
	public string Layer;
}
