using UnityEngine;

public class TabletResizer : MonoBehaviour {

	public float Scale;

	// Use this for initialization
	void Start () {
		if (AtlasSwitch.IsTablet == true) 
		{
			//Work out another scaling constant based on screen size
			transform.localScale = new Vector3((Scale / ( 1 - ((AtlasSwitch.ScreenSize/AtlasSwitch.MaxScreenSize) * 0.02f))), Scale / (1 - ((AtlasSwitch.ScreenSize/AtlasSwitch.MaxScreenSize) * 0.02f)), Scale / (1 - ((AtlasSwitch.ScreenSize/AtlasSwitch.MaxScreenSize) * 0.02f)));
		}
	}
}
