/*
 * Stores a weapon's shop, unlock and per-level stats as serializable data, along with ownership,
 * ammo and level state. IsCriticalHit rolls against the chance for the current level.
 */
using UnityEngine;

[System.Serializable]
public class InventoryWeapon
{
	public WeaponName Name;
	public WeaponType WType;
	
	public string InsufficientStats;
	public string AnotherWeaponNeededToBeMaxedOut;
	public WeaponName PriorWeapon;
	public int RequiredFirepower;
	public int RequiredSpeed;
	public int RequiredStrength;
	
	public float MinTimeBetweenShots;
	public int[] NumShotsBeforeReload;
	public float ReloadIdleTime;
	public float TimeToIdle;
	
	public string NameTextual;
	public string[] Description;
	public int[] Price;
	public int AmmoPrice;
	
	public int[] MaxAmountOfAmmo;
	
	public int[] RoundsPerSecond;
	public int[] DamagePerRound;
	
	public float[] SlidePerRound;
	
	public float[] RangeX;
	public float[] RangeZ;
	
	public float[] CriticalHitChance;
	
	public float[] EnergySpentJumping;
	
	public bool Owned;
	public int CurrentAmmo;
	public int CurrentLevel;
	
	public int mCurrentShotNumber
	{
		get;
		set;
	}
	
	public bool IsCriticalHit()
	{
		if (CriticalHitChance != null)
		{
			float roll = Random.Range(0.0f, 1.0f);
			// CurrentLevel is 1-based here, so level 1 reads index 0. A chance of 0.25 succeeds
			// for rolls up to 0.25, and a null array means no critical hits.
			if (roll <= CriticalHitChance[CurrentLevel - 1])
			{
				return true;
			}
			return false;
		}
		return false;
	}
}
