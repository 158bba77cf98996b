/*
 * Plays one randomly chosen explosion particle system and keeps the object at an origin plus
 * offset while the player's x scale equals the blast direction. Once that system stops, it returns
 * the object to the object pool.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    public ParticleSystem[] ExplosionParticleSystem;

    private int mChosenIndex;
    private Transform mOrigin;
    private float mDir;
    private Transform mTransform;
    private Vector3 mOffset;

    private Transform mPlayerTransform;
	// Use this for initialization
	void Start () 
    {
        mTransform = transform;
        mPlayerTransform = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
    public void Blast(Transform origin, Vector3 offset, float dir)
    {
        mOrigin = origin;
        mDir = dir;
        mOffset = offset;
        mChosenIndex = Random.Range(0,ExplosionParticleSystem.Length);
        // A direction of -1 turns the particles by pi radians. Any other value gives a tilt of -3
        // degrees, converted to radians.
        if(dir == -1)
        {
            ExplosionParticleSystem[mChosenIndex].startRotation = Mathf.PI;
        }
        else
        {
            ExplosionParticleSystem[mChosenIndex].startRotation = -3f*Mathf.PI/180f;
        }
        ExplosionParticleSystem[mChosenIndex].Play();

    }
    void LateUpdate()
    {
        // When the player's x scale differs from mDir, the blast stays wherever it was last
        // placed.
        if (mPlayerTransform.localScale.x == mDir)
        {
            mTransform.position = mOrigin.position + mOffset;
        }

        if(!ExplosionParticleSystem[mChosenIndex].isPlaying)
        {
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
