/*
 * On tablets only, replaces the anchor's relative offset with the inspector's X and Y values at
 * startup.
 */
using UnityEngine;

public class TabletRepositioner : MonoBehaviour {

	public UIAnchor WidgetAnchor;
	public float XOffset;
	public float YOffset;

	// Use this for initialization
	void Start () {
		if (AtlasSwitch.IsTablet == true) 
		{
			WidgetAnchor.relativeOffset.x = XOffset;
			WidgetAnchor.relativeOffset.y = YOffset;
		}
	}
}
