/*
 * Sets fixed vertical offsets on the anchor and tablet repositioner during Awake.
 */
using UnityEngine;
public class PlayButtonAndroidRepositioning : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        GetComponent<UIAnchor>().relativeOffset.y = 0.16f;
        GetComponent<TabletRepositioner>().YOffset = 0.145f;
    }
}
