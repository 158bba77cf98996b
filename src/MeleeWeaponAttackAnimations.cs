/*
 * Holds, as serializable data, the clip names, sound names and ranges for two air swings, a smash
 * with its get-up, and front and back stop strikes.
 */
using UnityEngine;

[System.Serializable]
public class MeleeWeaponAttackAnimations
{
	public string MeleeWeaponAirSwing01_1;
	public string MeleeWeaponAirSwing01_2;
	public float AirSwing01Range;
	public string[] Swing01Sound;
	
	public string MeleeWeaponAirSwing02_1;
	public string MeleeWeaponAirSwing02_2;
	public float AirSwing02Range;
	public string[] Swing02Sound;

	public string MeleeWeaponSmash;
	public string[] SmashSound;

	public string MeleeSmashGetup;
	
	public string StopStrikeFront;
	public string StopStrikeBack;
}
