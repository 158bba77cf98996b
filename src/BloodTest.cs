/*
 * Forever, every 22 seconds, asks the shared particle controller to squirt at a fixed offset above
 * the Player-tagged object.
 */
using UnityEngine;
using System.Collections;

public class BloodTest : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () 
    {
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;
        while(true)
        {
            GameParticleController.Instance.Squirt(true, 1f, 2f, 2f, 4f, 1, 1, 100, 20f, new Vector3(0,1.5f,0), player);
            yield return new WaitForSeconds(22f);
        }
	}
}
