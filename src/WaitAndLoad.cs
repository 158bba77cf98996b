/*
 * After a TimeToWait-second delay from Start, begins asynchronously loading the level named
 * LevelToLoad.
 */
using UnityEngine;
using System.Collections;

public class WaitAndLoad : MonoBehaviour {
	public string LevelToLoad;
	public float TimeToWait = 0.5f;
	
	void Start(){
		StartCoroutine(LoadLevel());
	}
	
	IEnumerator LoadLevel()
	{
		yield return new WaitForSeconds(TimeToWait);
		// The returned load operation isn't kept, so nothing here waits for the load to finish.
		Application.LoadLevelAsync (LevelToLoad);
		yield return null;
	}
}
