/*
 * Destroys its own GameObject TimeToDestroy seconds of scaled time after Start.
 */
using UnityEngine;
using System.Collections;

public class ObjectDestroyer : MonoBehaviour {
    public float TimeToDestroy = 2f;

    IEnumerator Start() {
        yield return new WaitForSeconds(TimeToDestroy);
        Destroy(gameObject);
    }
}
