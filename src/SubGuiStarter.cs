/*
 * On start, switches the GUI to the screen named by GUIToActivate, either every time or only when
 * DataManager's StartMainMenuInMap flag is set. In that case the flag is cleared so the switch
 * happens once.
 */
using UnityEngine;

public class SubGUIStarter : MonoBehaviour 
{
	public string GUIToActivate;
	
	public bool OnlyActivateIfMapFlagSet = true;
	
	void Start () 
	{
		if(!OnlyActivateIfMapFlagSet)
		{
			GUIManager.Instance.DeactivateAll();
			GUIManager.Instance.Activate(GUIToActivate,true);
		}
		else if(DataManager.Instance.StartMainMenuInMap)
		{
			DataManager.Instance.StartMainMenuInMap = false;
			GUIManager.Instance.DeactivateAll();
			GUIManager.Instance.Activate(GUIToActivate,true);
		}
			
		
		
	}
}
