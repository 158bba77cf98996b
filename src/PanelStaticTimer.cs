/*
 * Keeps the UIPanel's widgets non-static for TimeNotStatic seconds of scaled time after Start,
 * then marks them static.
 */
using UnityEngine;
using System.Collections;

public class PanelStaticTimer : MonoBehaviour {
	public float TimeNotStatic = 0f;
	
    // Use this for initialization
    void Start () {
        StartCoroutine(NotStatic());
    }

    IEnumerator NotStatic() {
        UIPanel panel = GetComponent<UIPanel>();
        panel.widgetsAreStatic = false;

        yield return new WaitForSeconds(TimeNotStatic);

        panel.widgetsAreStatic = true;
    }
}
