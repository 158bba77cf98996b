/*
 * Serializable settings classes that describe a death: which animation names to use, which blood
 * squirts and particle effects to spawn, each with a delay, a bone or bone name, an offset, and
 * min/max force and particle counts, plus flags for blood splats, blood effects and a death sound.
 * They hold only data and have no behaviour of their own.
 */
using System;
using UnityEngine;

[Serializable]
public class DeathAnimation
{
    public string[] AnimationNames;
    public DeathBloodEffect[] BloodEffects;
    public DeathParticleEffect[] ParticleEffects;
    public bool DoBloodSplats;
    public bool DoBloodEffects = false;
    public bool DeathSound;
}

[Serializable]
public class DeathBloodEffect
{
    public bool Splat = false;
    public float Delay = 0.0f;
    public Transform Bone = null;
    public string BoneString = null;
    public Vector3 Offset = Vector3.zero;
    public int NumSquirts;
    /// <summary>
    /// Used with NumSquirts to space out the repeated squirts of one blood effect.
    /// </summary>
    public float DelayBetweenSquirts;
    public float SquirtEmissionRate;
    public float SquirtEmissionTime;
    public float MinXForce;
    public float MaxXForce;
    public float MinYForce;
    public float MaxYForce;
    /// <summary>
    /// Min/Max pairs give the ranges for the per-spawn force and particle count.
    /// </summary>
    public int MinParticles;
    public int MaxParticles;
}

[Serializable]
public class DeathParticleEffect
{
    public float Delay = 0.0f;
    /// <summary>
    /// The chance that this particle effect appears at all.
    /// </summary>
    public float AppearancePercentage;
    public Transform Bone = null;
    public string BoneString = null;
    public string CPSTag = null;
    public GameObject CPS = null;
    public Vector3 Offset = Vector3.zero;
    public float MinXForce;
    public float MaxXForce;
    public float MinYForce;
    public float MaxYForce;
    public int MinParticles;
    public int MaxParticles;
}
