/*
 * Pairs a weapon name with a time value, both set at construction.
 */
using UnityEngine;

public class WeaponChangeRequest 
{
	public WeaponName weaponName;
	public float time;
	
	public WeaponChangeRequest(WeaponName wn, float t)
	{
		weaponName = wn;
		time = t;
	}
}
