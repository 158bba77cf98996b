// Stand-in for NGUI's UICheckbox (NGUI 2.x), written from this game's calls; not NGUI's code.
using UnityEngine;

/// <summary>
/// A checkbox: a click toggles isChecked (before the scripts after it on the object hear the click).
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
