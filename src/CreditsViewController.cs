/*
 * Runs a one-time setup of the credits screen on its first enable. It moves ARDust under the
 * Root/Everything/LLeg/Foot transform inside PriviNex and hooks click handlers onto four UI
 * objects. The back button swaps the Credits view for the Main menu view.
 */
using UnityEngine;

public class CreditsViewController : Entity
{
	public GameObject PriviNex;

	public GameObject ARDust;

	public GameObject BackButton;

	public GameObject ARHead;

	public GameObject AGHead;

	public GameObject GWLogo;

	/// <summary>
	/// Keeps a later re-enable from adding each click handler a second time, which would make one
	/// click call Exchange twice.
	/// </summary>
	bool mHasInitialized = false;

	void OnEnable ()
	{
		if (!mHasInitialized) {
			mHasInitialized = true;

			Transform rs = PriviNex.transform.Find ("Root/Everything/LLeg/Foot");
			ARDust.transform.parent = rs;
				
			UIEventListener.Get (BackButton).onClick += BackButtonClick;
			UIEventListener.Get (ARHead).onClick += ARHeadClick;
			UIEventListener.Get (AGHead).onClick += AGHeadClick;
			UIEventListener.Get (GWLogo).onClick += GWLogoClick;

		}
	}

	void BackButtonClick (GameObject go)
	{
		GUIManager.Instance.Exchange ("Credits", "Main menu", true);
	}
	void ARHeadClick (GameObject go)
	{
	}
	void AGHeadClick (GameObject go)
	{
	}
	void GWLogoClick (GameObject go)
	{
	}

	
}
