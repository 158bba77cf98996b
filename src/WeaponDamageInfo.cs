/*
 * Carries one hit's damage details as the argument of messages such as MissileCollision and
 * PlasmaHit. Each constructor sets a different subset of the properties, and the rest keep their
 * defaults.
 */
using UnityEngine;

public class WeaponDamageInfo 
{
	public Vector3 Position
	{
		get;
		set;
	}
	
	public int Damage
	{
		get;
		set;
	}
	
	public bool CriticalHit
	{
		get;
		set;
	}
	
	public MeleeHitType HitType
	{
		get;
		set;
	}
	
	public float SlideForce
	{
		get;
		set;
	}
	
	public WeaponName Weapon
	{
		get;
		set;
	}
	
	/// <summary>
	/// Properties left unset keep their defaults: Position is zero, CriticalHit is false,
	/// SlideForce is 0 and HitType is the enum's zero value.
	/// </summary>
	public WeaponDamageInfo(int dam, WeaponName weapon)
	{
		Damage = dam;
		Weapon = weapon;
	}
	
	public WeaponDamageInfo(int dam, MeleeHitType hitType, float slideForce, WeaponName weapon)
	{
		Damage = dam;
		HitType = hitType;
		SlideForce = slideForce;
		Weapon = weapon;
	}
	
	public WeaponDamageInfo(Vector3 pos, int dam, WeaponName weapon)
	{
		Position = pos;
		Damage = dam;
		Weapon = weapon;
	}
	
	public WeaponDamageInfo(Vector3 pos, int dam, MeleeHitType hitType, float slideForce, WeaponName weapon)
	{
		Position = pos;
		Damage = dam;
		HitType = hitType;
		SlideForce = slideForce;
		Weapon = weapon;
	}
	
	public WeaponDamageInfo(Vector3 pos, int dam, bool criticalHit, WeaponName weapon)
	{
		Position = pos;
		Damage = dam;
		CriticalHit = criticalHit;
		Weapon = weapon;
	}
	
	/// <summary>
	/// Like the position, damage and critical-hit constructor, this one also sets SlideForce, while
	/// HitType keeps its default.
	/// </summary>
	public WeaponDamageInfo(Vector3 pos, int dam, float slide, bool criticalHit, WeaponName weapon)
	{
		Position = pos;
		Damage = dam;
		CriticalHit = criticalHit;
		Weapon = weapon;
		SlideForce = slide;
	}
	
	public WeaponDamageInfo(Vector3 pos, int dam, bool criticalHit, MeleeHitType hitType, float slideForce, WeaponName weapon)
	{
		Position = pos;
		Damage = dam;
		CriticalHit = criticalHit;
		HitType = hitType;
		SlideForce = slideForce;
		Weapon = weapon;
	}
}
