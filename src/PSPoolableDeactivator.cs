/*
 * Checks every second after enabling whether the particle system and its children have finished,
 * then hands the object to ObjectPoolController.Destroy. Objects whose parent carries a
 * PoolPreLoader are skipped.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class PSPoolableDeactivator : MonoBehaviour {
	void OnEnable() {
		PoolPreLoader poolPreLoader = null;
		GameObject parentObject = null;
		if(gameObject.transform.parent != null) {
			parentObject = gameObject.transform.parent.gameObject;
		}
		
		if(parentObject != null) {
			poolPreLoader = parentObject.GetComponent<PoolPreLoader>();
		}
		if(poolPreLoader == null) {
			StopCoroutine("CheckIfAlive");
        	StartCoroutine("CheckIfAlive");
		}
    }
	
	private IEnumerator CheckIfAlive() {
		while (true) {
			yield return new WaitForSeconds(1f);
			if (!particleSystem.IsAlive(true)) {
				ObjectPoolController.Destroy(gameObject);
				break;
			}
		}
	}
}
