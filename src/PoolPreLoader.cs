/*
 * Preloads a pool for each prefab, one per frame, and waits until every pooled copy's LoaderCheck
 * reports HasLoaded. It then marks the pools available and deactivates the source prefabs. It also
 * registers UnloadEverything with the level-loading callbacks; that method stops and deactivates
 * every pooled and source Actor.
 */
using UnityEngine;
using System.Collections;

public class PoolPreLoader : MonoBehaviour {
	public GameObject[] ObjectsToPreLoad;
	
	private IEnumerator Start() {
		God.Instance.LevelLoadingCallbacks += UnloadEverything;
		
		for(int i = 0; i < ObjectsToPreLoad.Length; i++) {
			ObjectPoolController.Preload(ObjectsToPreLoad[i]);
			yield return null;
		}

        PoolableObject[][] allPooledObjects = new PoolableObject[ObjectsToPreLoad.Length][];

        for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
            allPooledObjects[i] = ObjectPoolController.GetAllPoolableObjectsOfMyKind(ObjectsToPreLoad[i], true);
            yield return null;
        }
		
		bool loadedAll = true;
		// The check repeats, with one frame per prefab, until every copy is loaded. Every pooled
		// object must carry a LoaderCheck, since one without it cannot be read.
		do {
			loadedAll = true;
			for(int i = 0; i < ObjectsToPreLoad.Length; i++) {
		        for (int j = 0; j < allPooledObjects[i].Length; j++) {
			        loadedAll &= allPooledObjects[i][j].GetComponent<LoaderCheck>().HasLoaded;
		        }
				yield return null;
			}
			
			yield return null;
		} while(!loadedAll);
		
        for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
		    ObjectPoolController.SetAsAvailable(ObjectsToPreLoad[i]);
        }
		
		// One frame passes between marking the pools available and deactivating the source
		// prefabs.
		yield return null;

        for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
		    ObjectsToPreLoad[i].SetActive(false);
        }
	}
	
	private void UnloadEverything() {
        PoolableObject[][] allPooledObjects = new PoolableObject[ObjectsToPreLoad.Length][];

        for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
            allPooledObjects[i] = ObjectPoolController.GetAllPoolableObjectsOfMyKind(ObjectsToPreLoad[i], true);
        }
		for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
			for (int j = 0; j < allPooledObjects[i].Length; j++) {
				Actor actor = allPooledObjects[i][j].gameObject.GetComponent<Actor>();
				
				if (actor != null) {
					if (actor.ActorBA != null) {
                        actor.ActorBA.StopAll();
                    }
					// ActorBA is stopped before the object is deactivated and unloaded. Objects
					// without an Actor are skipped.
					actor.gameObject.SetActive(false);
	                actor.UnloadEverything();
				}
			}
		}
		for (int i = 0; i < ObjectsToPreLoad.Length; i++) {
			Actor actor = ObjectsToPreLoad[i].gameObject.GetComponent<Actor>();
			
			if (actor != null) {
				if (actor.ActorBA != null) {
                    actor.ActorBA.StopAll();
                }
				actor.gameObject.SetActive(false);
                actor.UnloadEverything();
			}
		}
	}
}
