/*
 * Once enabled, checks every second whether the particle system and its children have finished,
 * then destroys or deactivates the object according to DestroyInsteadOfDeactivate.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class PSDeactivator : MonoBehaviour {
	public bool DestroyInsteadOfDeactivate = false;
	
	void OnEnable() {
		PoolPreLoader poolPreLoader = null;
		GameObject parentObject = null;
		if(gameObject.transform.parent != null) {
			parentObject = gameObject.transform.parent.gameObject;
		}
		
		if(parentObject != null) {
			poolPreLoader = parentObject.GetComponent<PoolPreLoader>();
		}
		// Objects whose parent carries a PoolPreLoader get no check.
		if(poolPreLoader == null) {
			StopCoroutine("CheckIfAlive");
        	StartCoroutine("CheckIfAlive");
		}
    }
	
	private IEnumerator CheckIfAlive() {
		while (true) {
			yield return new WaitForSeconds(1f);
			if (!particleSystem.IsAlive(true)) {
				if (DestroyInsteadOfDeactivate) {
					Destroy(gameObject);
				} else {
					gameObject.SetActive(false);
				}
				break;
			}
		}
	}
}
