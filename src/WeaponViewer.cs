/*
 * Shows a weapon icon by sprite name and a fill bar by fraction, finding each by tag. SetWeapon
 * repeats the lookups if Awake left them unset, while SetSweat relies on Filler already being
 * found.
 */
using UnityEngine;
public class WeaponViewer : MonoBehaviour 
{
    private UIFilledSprite Filler{get; set;}
    private UISprite WeaponIcon{get; set;}

	void Awake () 
    {
        WeaponIcon = GameObject.FindGameObjectWithTag("WeaponIcon").GetComponent<UISprite>();
        Filler = GameObject.FindGameObjectWithTag("Filler").GetComponent<UIFilledSprite>();
	}
	
    public void SetWeapon(string weapon)
    {
        if(WeaponIcon == null)
        {
            WeaponIcon = GameObject.FindGameObjectWithTag("WeaponIcon").GetComponent<UISprite>();
        }
        if(Filler == null)
        {
            Filler = GameObject.FindGameObjectWithTag("Filler").GetComponent<UIFilledSprite>();
        }
        WeaponIcon.spriteName = weapon;
        WeaponIcon.MakePixelPerfect();
    }

    public void SetSweat(float percentage)
    {
        // The fraction is passed straight through unchanged.
        Filler.fillAmount = percentage;
    }
}
