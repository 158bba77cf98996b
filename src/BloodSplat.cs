/*
 * Plays one randomly picked particle system from Splat when the object starts.
 */
using UnityEngine;

public class BloodSplat : MonoBehaviour {

    public ParticleSystem[] Splat;

    private int mRandom;
	// Use this for initialization
	void Start () 
    {
        mRandom = Random.Range(0,Splat.Length);
        Splat[mRandom].Play();
	}
}
