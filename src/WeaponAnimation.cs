/*
 * Plain data record for one weapon animation's timing, collision, hit type, slide force and
 * sounds, with no logic.
 */
using UnityEngine;

/// <summary>
/// Lets Unity serialize these public fields, so they can be edited in the inspector.
/// </summary>
[System.Serializable]
public class WeaponAnimation
{
    public string Anim;
    public float AnimTime;
    public bool Collide;
    public float CollisionRange;
    public float CollisionDelay;
    public MeleeHitType HitType;
    public float SlideForce;
    public string SwingSound;
    public string GruntSound;
    public string[] ConcurrentAnimations;
}
