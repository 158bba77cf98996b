/*
 * Switches between GUI root objects listed in GUIs, found by GameObject name through mGUI, which
 * Awake builds. A GUI whose Entity implements IGUI and says it cannot be disabled stays active;
 * only its colliders and cameras are toggled. Every other GUI has its whole GameObject switched on
 * or off. Exchange runs a screen fade through God: fade out, swap the GUIs, wait until the new GUI
 * is ready, then fade back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Responsible for switching between GUIs
/// </summary>
public class GUIManager : Entity 
{
    public GameObject[] GUIs;
    Dictionary<string, int> mGUI;

    static GUIManager mInstance;
    /// <summary>
    /// Searches the scene on first access. If no GUIManager exists, it prints a message and returns
    /// null, and each later access searches again.
    /// </summary>
    public static GUIManager Instance
    {
        get 
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(GUIManager)) as GUIManager;
                if (mInstance == null)
                {
                    print("No GUI Manager found!");
                }
            }

            return GUIManager.mInstance;
        }
    }



    protected override void Awake()
    {
        base.Awake();

        mGUI = new Dictionary<string, int>();
        for (int i = 0; i < GUIs.Length; i++)
        {
            if (GUIs[i] != null)
            {
                // Dictionary.Add throws on a duplicate name, so GUI names must be unique. Null
                // entries are skipped, and lookups by an unknown name throw KeyNotFoundException.
                mGUI.Add(GUIs[i].name, i);
            }
        }
        // Starting at 1 leaves only the first GUI active.
        for (int i = 1; i < GUIs.Length; i++)
        {
            Activate(GUIs[i].name, false);
        }
    }


    public void ActivateControls(string guiName, bool activate)
    {
        // Inactive children are included so that their colliders are toggled too.
        Collider[] cols = GUIs[mGUI[guiName]].GetComponentsInChildren<Collider>(true);

        foreach (Collider c in cols)
        {
            c.enabled = activate;
        }
    }


    public void ActivateCameras(string guiName, bool activate)
    {
        Camera[] cams = GUIs[mGUI[guiName]].GetComponentsInChildren<Camera>(true);

        foreach (Camera cam in cams)
        {
            cam.enabled = activate;
        }
    }


    public void Exchange(string oldGUI, string newGUI, bool activateControls = true)
    {
        if (activateControls)
        {
            ActivateControls(oldGUI, false);
        }

        // Input stays off on the old GUI during the transition and on the new one until its
        // fade-in ends.
        StartJob(ExchangeCo(oldGUI, newGUI, activateControls), true, true, true);
    }


    IEnumerator ExchangeCo(string oldGui, string newGui, bool activateControls)
    {
        if (activateControls)
        {
            ActivateControls(oldGui, false);
        }
        God.Instance.FadeOut(0.2f);
        // The wait matches the 0.2 s fade, so the swap happens while the screen is dark.
        yield return new WaitForSeconds(0.2f);
        Activate(oldGui, false);
        Activate(newGui, true);

        // Two frames pass before the new GUI's Entity is queried.
        yield return null;
        yield return null;

        Entity entity = GUIs[mGUI[newGui]].GetComponent<Entity>();
        IGUI gr = entity as IGUI;

        if (gr != null)
        {
            // Polls once per frame, and OnEnableCallback runs only after IsReady returns true.
            while (!gr.IsReady())
            {
                yield return null;
            }

            gr.OnEnableCallback();
            God.Instance.FadeIn(0.2f);
            yield return new WaitForSeconds(.2f);
        }
        else
        {
            God.Instance.FadeIn(0.2f);
            yield return new WaitForSeconds(.2f);
        }

        if (activateControls)
        {
            ActivateControls(newGui, true);
        }
    }

    /// <summary>
    /// Applies the same rule as Activate to every entry by index.
    /// </summary>
    public void ActivateAll()
    {
        for (int i = 0; i < GUIs.Length; i++)
        {
            Entity entity = GUIs[i].GetComponent<Entity>();
            IGUI gr = entity as IGUI;

            if (null != gr)
            {
                if (!gr.CanBeDisabled())
                {
                    ActivateControls(GUIs[i].name, true);
                    ActivateCameras(GUIs[i].name, true);
                }
                else
                {
                    GUIs[i].gameObject.SetActive(true);
                }
            }
            else
            {
                GUIs[i].gameObject.SetActive(true);
            }
        }
    }


    public void DeactivateAll()
    {
        for (int i = 0; i < GUIs.Length; i++)
        {
            Entity entity = GUIs[i].GetComponent<Entity>();
            IGUI gr = entity as IGUI;

            if (null != gr)
            {
                if (!gr.CanBeDisabled())
                {
                    ActivateControls(GUIs[i].name, false);
                    ActivateCameras(GUIs[i].name, false);
                }
                else
                {
                    GUIs[i].gameObject.SetActive(false);
                }
            }
            else
            {
                GUIs[i].gameObject.SetActive(false);
            }
        }
    }

    public void Activate(string GUI, bool active)
    {
        Entity entity = GUIs[mGUI[GUI]].GetComponent<Entity>();
        IGUI gr = entity as IGUI;

        if (null != gr)
        {
            if (!gr.CanBeDisabled())
            {
                ActivateControls(GUIs[mGUI[GUI]].name, active);
                ActivateCameras(GUIs[mGUI[GUI]].name, active);
            }
            else
            {
                GUIs[mGUI[GUI]].gameObject.SetActive(active);
            }
        }
        else
        {
            GUIs[mGUI[GUI]].gameObject.SetActive(active);
        }
    }


    public void DestroyAll()
    {
        for (int i = 0; i < GUIs.Length; i++)
        {
            GameObject temp = GUIs[i];
            // Each entry is set to null before Destroy, which Unity carries out at the end of the
            // frame.
            GUIs[i] = null;
            Destroy(temp);
        }
    }


}
