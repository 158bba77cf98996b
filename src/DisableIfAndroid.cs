/*
 * Deactivates its GameObject during Awake when running on Android.
 */
using UnityEngine;

public class DisableIfAndroid : MonoBehaviour
{
    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
            gameObject.SetActive(false);
    }
}
