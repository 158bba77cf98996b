/*
 * Holds the animation arrays for each phase of a melee swing and a pose time that defaults to 0.1.
 */
using UnityEngine;

[System.Serializable]
public class MeleeWeaponSwing 
{
	public WeaponAnimation[] Anim_PreSwing;
	
	public WeaponAnimation[] Anim_Swing;
	
	public WeaponAnimation[] Anim_StopStriking;
	
	public WeaponAnimation[] Anim_Pose;
	public float PoseTime = 0.1f;
}
