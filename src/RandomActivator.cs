/*
 * Energize switches off every object in each container, then turns one back on, picked uniformly
 * at random.
 */
using UnityEngine;

public class RandomActivator : MonoBehaviour {
    public RAContainer[] Containers;

    public void Energize() {
        foreach(RAContainer rac in Containers) {
            int randomIndex = Random.Range(0, rac.GOs.Length);
            foreach (GameObject go in rac.GOs) {
                go.SetActive(false);
            }
            // Integer Random.Range excludes its maximum, so the index runs from 0 to Length-1.
            // Each container needs at least one object.
            rac.GOs[randomIndex].SetActive(true);
        }
    }
}

[System.Serializable]
public class RAContainer {
    public GameObject[] GOs;
}
