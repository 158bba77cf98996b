using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Dialogue box that types Text one line per tap, shows a tap hint after 3 s of no input, and fades
/// itself out after the last line.
/// </summary>
public class MessageBox : Entity
{
    public string ViewControllerTag;
    public GameObject MBLabel;            // label message
    public string Name;                  // name of npc uttering the message
    public string[] Text;                // lines of dialog text spoken by npc, one per tap
	public GameObject TapIcon;
    private GameObject mViewController;  // controller gameObject found by tag
    private long mJobId;                 // counting waiting to start the tap icon
    private GameObject mGo;
    private int mCurrentTextIndex;       // Index of the current dialog line

    public GameObject TapIconContainer;
    public Action mTapMessageBoxCallbacks;
    public Action mExitMessageBoxCallbacks;
    private Collider[] mColliders;
    private UIWidget[] mWidgets;
    // Whether we should remove the container because it's time to say bye bye
    private bool mEnding;

    /// <summary>
    /// With no widgets the component disables itself, so Show and OnClick never run on an empty
    /// box.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        mColliders = GetComponentsInChildren<Collider>(true);
        mWidgets = GetComponentsInChildren<UIWidget>(true);

        if (mWidgets.Length == 0)
        {
            Debug.LogError("Expected to find widgets to work with", this);
            enabled = false;
            return;
        }

        mGo = gameObject;
        mCurrentTextIndex = 0;

    }

    /// <summary>
    /// Show this message box.
    /// </summary>
    public void Show()
    {
        // Recursively activate all child objects so that the contents of this game object become visible again
        Transform parent = transform;
        for (int i = 0, imax = parent.childCount; i < imax; ++i)
        {
            NGUITools.SetActive(parent.GetChild(i).gameObject, true);
        }

        // Enable the collider so that the message box becomes clickable again
        for (int i = 0, imax = mColliders.Length; i < imax; ++i)
        {
            mColliders[i].enabled = true;
        }

        // Enable the widgets so that the message box becomes visible again
        for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
        {
            UIWidget w = mWidgets[i];
            if (w != null)
            {
                w.alpha = 1.0f;
            }
        }

        // Enable UIPanel component
        GetComponent<UIPanel>().alpha = 1.0f;

        // The tap hint is hidden and its fades cleared so a re-shown box starts without it;
        // TapCounter brings it back.
        TapIcon.GetComponent<UIPanel>().alpha = 0.0f;
        TapIconContainer.SetActive(false);

        mEnding = false;
        mCurrentTextIndex = 0;

        mViewController = GameObject.FindGameObjectWithTag(ViewControllerTag);

        // Stopping the previous counter first keeps only one hint timer running per box.
        StopJob(mJobId);
        // Kick off the tap icon if the user doesnt press anything in 3 secs
        mJobId = StartJob(TapCounter(), true, true, true);
        mGo = gameObject;

        mCurrentTextIndex = 0;

        // Any leftover typewriter is removed and the label cleared before a new one types Text[0];
        // Text must hold at least one line.
        TypewriterEffectWithText twewt = MBLabel.GetComponent<TypewriterEffectWithText>();

        if (twewt != null)
        {
            Destroy(twewt);
        }

        MBLabel.GetComponent<UILabel>().text = string.Empty;

        UIFadeInPanel fip = TapIcon.GetComponent<UIFadeInPanel>();
        UIFadeOutPanel fop = TapIcon.GetComponent<UIFadeOutPanel>();
        if (fip != null)
        {
            NGUITools.Destroy(fip);
        }
        if (fop != null)
        {
            NGUITools.Destroy(fop);
        }
        TapIcon.GetComponent<UIPanel>().alpha = 0.0f;

        // Add typewriter component to message box label
        TypewriterEffectWithText twe = MBLabel.AddComponent<TypewriterEffectWithText>();
        // Assign text to be displayed in implementing component
        twe.text = Text[0];
    }

    /// <summary>
    /// Invoked when the message box is clicked.
    /// </summary>
    public void OnClick()
    {
        // First tap while a line is typing completes it; the next tap advances. Taps are ignored
        // once the last line has been passed.
        if (!mEnding)
        {
            // If the line is still being typed, stop the typewriter
            TypewriterEffectWithText twe = MBLabel.GetComponent<TypewriterEffectWithText>();
            if (twe != null)
            {
                NGUITools.Destroy(twe);
                // And the typewriter effect to finish typing the line, fill the entire text
                MBLabel.GetComponent<UILabel>().text = Text[mCurrentTextIndex];

            }
            else
            {
                StopJob(mJobId);

                UIFadeInPanel fip = TapIcon.GetComponent<UIFadeInPanel>();
                UIFadeOutPanel fop = TapIcon.GetComponent<UIFadeOutPanel>();
                if (fip != null)
                {
                    NGUITools.Destroy(fip);
                }
                if (fop != null)
                {
                    NGUITools.Destroy(fop);
                }
                UIFadeOutPanel newFop = TapIcon.AddComponent<UIFadeOutPanel>();
                // Each advance restarts the 3 s hint timer and fades out the hint already showing.
                mJobId = StartJob(TapCounter(), true, true, true);

                // Next line of dialog
                mCurrentTextIndex++;

                // If we have another dialog line are we done coz of invalid Index?
                if (mCurrentTextIndex >= Text.Length)
                {
                    // Our Job is Done.
                    mEnding = true;
                    // Disabling the collider blocks further taps during the closing fade.
                    gameObject.GetComponent<Collider>().enabled = false;
                    StopJob(mJobId);

                    // Callback the tap Callback if needed
                    if (mTapMessageBoxCallbacks != null)
                    {
                        // The tap callbacks also fire on the final tap; the exit callbacks fire
                        // once and are then cleared, while tap callbacks stay registered.
                        mTapMessageBoxCallbacks();
                    }
                    // Callback the exist Callback if needed
                    if (mExitMessageBoxCallbacks != null)
                    {
                        mExitMessageBoxCallbacks();
                    }
                    // And now the callback garbage can go.
                    mExitMessageBoxCallbacks = null;

                    UIFadeInPanel fip1 = mGo.GetComponent<UIFadeInPanel>();
                    UIFadeOutPanel fop1 = mGo.GetComponent<UIFadeOutPanel>();
                    if (fip1 != null)
                    {
                        NGUITools.Destroy(fip1);
                    }
                    if (fop1 != null)
                    {
                        NGUITools.Destroy(fop1);
                    }
                    // Alpha is reset to 1 so the fade-out starts from fully visible, at speed 2,
                    // leaving the object in place for a later Show.
                    mGo.GetComponent<UIPanel>().alpha = 1.0f;
                    UIFadeOutPanel fop2 = mGo.AddComponent<UIFadeOutPanel>();
                    fop2.TimeIndependent = false;
                    fop2.DestroyGameObject = false;
                    fop2.FadeSpeed = 2.0f;
                    fop2.DestroyUIPanelAlpha = true;
                }
                else
                {
                    TypewriterEffectWithText twe1 = MBLabel.AddComponent<TypewriterEffectWithText>();
                    twe1.text = Text[mCurrentTextIndex];

                    // Callback the tap Callback if needed
                    if (mTapMessageBoxCallbacks != null)
                    {
                        mTapMessageBoxCallbacks();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the tap hint after 3 s unless the job is stopped first by a tap or a new Show.
    /// </summary>
    IEnumerator TapCounter()
    {
        yield return new WaitForSeconds(3);

        UIFadeInPanel fip = TapIcon.GetComponent<UIFadeInPanel>();
        UIFadeOutPanel fop = TapIcon.GetComponent<UIFadeOutPanel>();
        if (fip != null)
        {
            NGUITools.Destroy(fip);
        }
        if (fop != null)
        {
            NGUITools.Destroy(fop);
        }
        TapIconContainer.SetActive(true);
        TapIcon.AddComponent<UIFadeInPanel>();
    }

    public void RegisterExitCallback(Action exitCallback)
    {
        mExitMessageBoxCallbacks += exitCallback;
    }

    // Change the behaviour AKA callbacks the message box will trigger on a
    // tap.
    public void RegisterTapCallback(Action tapCallback)
    {
        mTapMessageBoxCallbacks += tapCallback;
    }

    /// <summary>
    /// Turn off components and reset.
    /// </summary>
    public void Cleanup()
    {
        TypewriterEffectWithText twew = MBLabel.GetComponent<TypewriterEffectWithText>();

        if (twew != null)
        {
            NGUITools.Destroy(twew);
            MBLabel.GetComponent<UILabel>().text = string.Empty;
        }

        if (mWidgets != null)
        {
            for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
            {
                UIWidget w = mWidgets[i];
                if (w != null)
                {
                    w.alpha = 0.0f;
                }
            }
        }
        
        Transform parent = transform;
        if (mColliders != null)
        {
            for (int i = 0, imax = mColliders.Length; i < imax; ++i)
            {
                mColliders[i].enabled = false;
            }
        }

        if (parent != null)
        {
            for (int i = 0, imax = parent.childCount; i < imax; ++i)
            {
                NGUITools.SetActive(parent.GetChild(i).gameObject, false);
            }
        }

        mEnding = false;

    }
}
