using UnityEngine;

/// <summary>
/// Pooled objects set HasLoaded; PoolPreLoader waits for every instance to report it.
/// </summary>
public class LoaderCheck : MonoBehaviour {
	public bool HasLoaded = false;

	// Use this for initialization
	public virtual void Start () {
	
	}
}
