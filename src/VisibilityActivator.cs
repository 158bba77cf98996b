/*
 * Turns the listed components on when this object's renderer becomes visible to any camera, and
 * off again when it leaves every camera's view.
 */
using UnityEngine;

public class VisibilityActivator : MonoBehaviour
{
    public Component[] ObjectsToActivate;

    bool mQuitting = false;

    void OnBecameVisible()
    {
        if (!mQuitting)
        {
            // A null entry fails both casts and is skipped.
            foreach (Component c in ObjectsToActivate)
            {
                // Only MonoBehaviours and MeshRenderers are toggled; any other component type in
                // the array is left as it is.
                MonoBehaviour mono = c as MonoBehaviour;
                if (mono != null)
                {
                    mono.enabled = true;
                }
                else
                {
                    MeshRenderer mesh = c as MeshRenderer;
                    if (mesh != null)
                    {
                        mesh.enabled = true;
                    }
                }
            }
        }
    }

    void OnBecameInvisible()
    {
        if (!mQuitting)
        {
            foreach (Component c in ObjectsToActivate)
            {
                MonoBehaviour mono = c as MonoBehaviour;
                if (mono != null)
                {
                    // A disabled MonoBehaviour gets no Update calls until the object is seen
                    // again.
                    mono.enabled = false;
                }
                else
                {
                    MeshRenderer mesh = c as MeshRenderer;
                    if (mesh != null)
                    {
                        mesh.enabled = false;
                    }
                }
            }
        }
    }
}
