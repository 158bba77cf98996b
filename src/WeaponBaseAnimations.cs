/*
 * Holds, as serializable data, the clip names for weapon-carrying states: deaths, falls, get-ups,
 * hits, idle and run with their transitions, jumps, knock-outs, landing, stop reactions, smash and
 * weapon-in variants. Only the names are stored, and the code that reads them decides how they are
 * played.
 */
using UnityEngine;

[System.Serializable]
public class WeaponBaseAnimations
{
	public string WeaponDeath01;
	public string WeaponDeath02;
	public string WeaponDeathLoop;
	public string WeaponDeathTwitch;
	
	public string WeaponFall01;
	public string WeaponFall02;
	public string WeaponFall02Death;
	
	public string WeaponGetup;
	
	public string WeaponHit1;
	public string WeaponHit2;
	
	public string WeaponIdle;
	public string WeaponIdleToRun;
	
	public string WeaponRun;
	public string WeaponRunSlow;
	public string WeaponRunToIdle;
	
	public string WeaponJumpDown;
	public string WeaponJumpUp;
	
	public string WeaponKo1;
	public string WeaponKo2;
	public string WeaponKOLoop;
	
	public string WeaponLand;
		
	public string WeaponStartJump;
	
	public string WeaponStopHit1;
	public string WeaponStopHit2;
	public string WeaponStopStrikeBack;
	public string WeaponStopStrikeFront;
	
	public string WeaponSmash;
	public string WeaponSmashGetup;
	
	public string IdleWeaponIn;
	public string RunWeaponIn;
}
