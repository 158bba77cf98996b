/*
 * Holds the clip names, sound names and timings for a firearm's start, shooting, stopping and
 * reloading as inspector-editable data. It has no behaviour of its own, so the code that reads it
 * decides what each value means.
 */
using UnityEngine;

[System.Serializable]
public class FirearmAnimations
{
	public string PositioningAnimation;
	public string IdleShootingBaseLoop;
	
	public string AdditionalRunBaseLoop;
	
	public string ShootingToIdle;
	
	/// <summary>
	/// The defaults are 1 and 3, and nothing here checks that a Min value does not exceed its Max.
	/// </summary>
	public float MinRandomIdleRunInterval = 1.0f;
	public float MaxRandomIdleRunInterval = 3.0f;
	public string[] RandomIdleRunAnimation;
	
	public float MinRandomKODeadInterval = 0.5f;
	public float MaxRandomKODeadInterval = 1.0f;
	public string[] RandomKODeadAnimation;
	public string[] RandomAnimationSound;
	
	public string StartShooting;
	public string StartShootingSound;
	public float StartShootingTime;
	
	public string ReadyToShoot;
	public string ReadyToShootSound;
	
	public string Shoot;
	public string ShootFlame;
	public float ShootTime;
	public string ShootingSound;
	public string DryShootingSound;
	
	public float DelayBeforeLoop;
	public float IntervalBetweenShots;
	public int NumberOfShotsInLoop;
	
	public float ShotSoundMinTime;
	
	public string StopShooting;
	public string StopShootingNonMoving;
	public float StopShootingTime;
	public string StopShootingSound;
	public bool StopStartSoundWhenStopping;
	
	public string ShootReload;
	public float ShootReloadTime;
	public string ReloadSound;
	
	public string ShootingObjectTag;
	public GameObject ShootingObject;
	public Vector3 ShootingObjectOffset;
}
