/*
 * Drives a level-select map where each selector opens its level if it is at or below DataManager's
 * MaxLevelUnlocked, and shakes its lock otherwise. The first OnEnable wires the click handlers,
 * caches each selector's child panel and each lock's animation, and sets lock visibility from
 * MaxLevelUnlocked. It then starts SelectAndUnlock, which highlights the newest level and plays
 * its lock-opening sequence. Both SelectAndUnlock and OnClick highlight a level by swapping
 * UIFadeInPanel and UIFadeOutPanel components on the panels, and both write the chosen level to
 * DataManager's LastLevelPlayed fields. ChangeLabel shows the level name, and the back and forward
 * buttons switch to other GUI screens.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapViewController : Entity {
    public GameObject[] LevelSelectors;
    public GameObject[] LevelLocks;
    public GameObject LevelName;
    public GameObject BackButton;
    public GameObject ForwardButton;
    public UISprite MapTitle;
	/// <summary>
	/// Child UIPanel object of each level selector, indexed like LevelSelectors; the fade
	/// components are attached to these rather than to the selectors.
	/// </summary>
	private GameObject[] mPanels;
	private Animation[] mLocksAnimation;
    /// <summary>
    /// -1 matches no selector index, so the first click on any level passes the debounce check in
    /// OnClick.
    /// </summary>
    private int mLastLevelClicked = -1;
	/// <summary>
	/// Time of the last accepted click per level index; it is sized by LevelLocks like
	/// mLocksAnimation, so every selector index must also be a valid lock index.
	/// </summary>
	private float[] mLastTimeClicked;
	
	/// <summary>
	/// Set on the first enable so wiring and lock setup happen once; later enables only refresh the
	/// title sprite.
	/// </summary>
	bool mHasInitialized = false;
    bool mHasUnlocked = false;
	
	void OnEnable() {
		if (!mHasInitialized) {
			mHasInitialized = true;
			mPanels = new GameObject[LevelSelectors.Length];
			for(int i=0;i<LevelSelectors.Length;i++) {
				UIEventListener.Get(LevelSelectors[i]).onClick += OnClick;
				mPanels[i] = LevelSelectors[i].GetComponentInChildren<UIPanel>().gameObject;
			}
			if (DataManager.Instance.MaxLevelUnlocked >= 0) {
				// Levels below MaxLevelUnlocked are already open, so their locks go transparent,
				// while the lock at MaxLevelUnlocked stays visible for SelectAndUnlock to animate
				// open. For example, MaxLevelUnlocked 2 with five locks hides locks 0 and 1 and
				// shows locks 2 to 4.
				for(int i=0; i<DataManager.Instance.MaxLevelUnlocked; i++)
                {
                    LevelLocks[i].GetComponent<UIPanel>().alpha = 0.0f;
                }
                for (int i = DataManager.Instance.MaxLevelUnlocked; i < LevelLocks.Length; i++)
                {
                    LevelLocks[i].SetActive(true);
                    LevelLocks[i].GetComponent<UIPanel>().alpha = 1.0f;
                }
			}
			
			mLocksAnimation = new Animation[LevelLocks.Length];
			for(int i=0;i<LevelLocks.Length;i++) {
				mLocksAnimation[i] = LevelLocks[i].GetComponentInChildren<Animation>();
			}
			
			mLastTimeClicked = new float[LevelLocks.Length];

			ChangeLabel(LevelName, DataManager.Instance.GetLevelName(DataManager.Instance.MaxLevelUnlocked));
			
			UIEventListener.Get(BackButton).onClick += BackButtonClick;
            UIEventListener.Get(ForwardButton).onClick += ForwardButtonClick;

            // Keeps the unlock sequence from being started more than once per instance.
            if (!mHasUnlocked)
            {
                mHasUnlocked = true;
                StartJob(SelectAndUnlock(), true, true, true);
            }
		}
		// Runs on every enable, so the title follows the current SelectedSurvival value;
		// MakePixelPerfect resizes the sprite to the newly assigned image.
		if (DataManager.Instance.SelectedSurvival) {
			MapTitle.spriteName = "Survival title";
			MapTitle.MakePixelPerfect();
		}
		else {
			MapTitle.spriteName = "Campaign title";
			MapTitle.MakePixelPerfect();
		}
    }

    /// <summary>
    /// Fades out every other visible panel and makes MaxLevelUnlocked the level to play from its
    /// start, then fades its panel in. After 0.2s it plays the lock-open animation and sound, and
    /// after another 0.5s it fades the lock out. MaxLevelUnlocked must be a valid index into
    /// mPanels, mLocksAnimation and LevelLocks.
    /// </summary>
    IEnumerator SelectAndUnlock()
    {
        // Clean up
        for (int i = 0; i < mPanels.Length; i++)
        {
            if (i != DataManager.Instance.MaxLevelUnlocked && mPanels[i].GetComponent<UIPanel>().alpha > 0.0f)
            {
                UIFadeOutPanel fop = mPanels[i].GetComponent<UIFadeOutPanel>();
                if (fop == null)
                {
                    mPanels[i].AddComponent<UIFadeOutPanel>();
                }

                // Remove UIFadeInPanel if it's on the panel
                UIFadeInPanel fip = mPanels[i].GetComponent<UIFadeInPanel>();
                // A panel still fading in loses that effect so only the fade-out acts on it.
                if (fip != null)
                {
                    NGUITools.Destroy(fip);
                }
            }
        }

        // Preselects the newly unlocked level from its first sublevel and checkpoint, the same
        // state OnClick sets for a chosen level.
        DataManager.Instance.LastLevelPlayed = DataManager.Instance.MaxLevelUnlocked;
        DataManager.Instance.LastSubLevelPlayed = 0;
        DataManager.Instance.LastCheckPoint = 0;

		// Now incorporate the newly unlocked level
        UIFadeOutPanel fop2 = mPanels[DataManager.Instance.MaxLevelUnlocked].GetComponent<UIFadeOutPanel>();
        if (fop2 != null)
        {
            NGUITools.Destroy(fop2);
        }
        UIFadeInPanel fip2 = mPanels[DataManager.Instance.MaxLevelUnlocked].GetComponent<UIFadeInPanel>();
        if (fip2 == null)
        {
            mPanels[DataManager.Instance.MaxLevelUnlocked].AddComponent<UIFadeInPanel>();
        }

		yield return new WaitForSeconds(0.2f);

		mLocksAnimation[DataManager.Instance.MaxLevelUnlocked].Play("Lock open");
		
		AudioController.Play("Lock open");
		
		yield return new WaitForSeconds(0.5f);
		
		UIFadeInPanel fipLock = LevelLocks[DataManager.Instance.MaxLevelUnlocked].GetComponent<UIFadeInPanel>();
		if (fipLock != null)
		{
		    NGUITools.Destroy(fipLock);
		}
		UIFadeOutPanel fopLock = LevelLocks[DataManager.Instance.MaxLevelUnlocked].GetComponent<UIFadeOutPanel>();
		if (fopLock == null)
		{
		    LevelLocks[DataManager.Instance.MaxLevelUnlocked].AddComponent<UIFadeOutPanel>();
		}
    }

    public void OnClick(GameObject go)
    {
        // A GameObject that matches no selector falls through with index 0.
        int index = 0;
        for (int i = 0; i < LevelSelectors.Length; i++)
        {
            if (go == LevelSelectors[i])
            {
                index = i;
                break;
            }
        }
        // A repeat click on the same level within 0.5s is ignored, while a click on a different
        // level is always accepted. For example, level 1 clicked at 10.0 and again at 10.3 ignores
        // the second click; a click at 10.6 is handled.
        if (index != mLastLevelClicked || Time.time - mLastTimeClicked[index] > 0.5f) {
            mLastLevelClicked = index;
            mLastTimeClicked[index] = Time.time;
			
			// Levels up to and including MaxLevelUnlocked are selectable; higher ones only shake
			// their lock.
			if (index <= DataManager.Instance.MaxLevelUnlocked)
			{
				DataManager.Instance.LastLevelPlayed = index;
				DataManager.Instance.LastSubLevelPlayed = 0;
                DataManager.Instance.LastCheckPoint = 0;
				
				// Change label
				ChangeLabel(LevelName, DataManager.Instance.GetLevelName(index));
				
				AudioController.Play("Button Tap");
				
				// Fade children so that they disappear
				for (int i = 0; i < LevelSelectors.Length; i++)
				{
					if (LevelSelectors[i] != go)
					{
						// Only panels that are still visible are faded out; panels that are
						// already transparent are left alone.
						if (mPanels[i].GetComponent<UIPanel>().alpha > 0.0f) {
							UIFadeInPanel fipp = mPanels[i].GetComponent<UIFadeInPanel>();
							if (fipp != null)
							{
							    NGUITools.Destroy(fipp);
							}
							UIFadeOutPanel fopp = mPanels[i].GetComponent<UIFadeOutPanel>();
							if (fopp == null)
							{
							    mPanels[i].AddComponent<UIFadeOutPanel>();
							}
						}
					} else
					{
						// Remove UIFadeOutPanel if it's on the panel
						UIFadeOutPanel fopp = mPanels[i].GetComponent<UIFadeOutPanel>();
						if (fopp != null)
						{
						    NGUITools.Destroy(fopp);
						}
						UIFadeInPanel fipp = mPanels[i].GetComponent<UIFadeInPanel>();
						if (fipp == null)
						{
						    mPanels[i].AddComponent<UIFadeInPanel>();
						}
					}
				}
			} else
			{
				mLocksAnimation[index].Play("Lock shake");
				AudioController.Play("Lock shake");
			}
        }
    }
	
	/// <summary>
	/// Compares the wrapped form of the new text with the label's current text, so an unchanged
	/// name does not restart anything. With typewritter set, an effect that is already typing the
	/// same text is kept, and otherwise it is replaced by a new one. Without typewritter, any
	/// effect is removed and the text is set at once.
	/// </summary>
	void ChangeLabel(GameObject go, string newLabel, bool typewritter = true) {
		UILabel label = go.GetComponent<UILabel>();
		string wrappedLevelName = label.font.WrapText(newLabel, label.lineWidth / label.cachedTransform.localScale.x, label.maxLineCount, false, UIFont.SymbolStyle.None);
		if (!wrappedLevelName.Equals(label.text)) {
			if (typewritter) {
				TypewriterEffectWithText twe = go.GetComponent<TypewriterEffectWithText>();
				if (twe != null)
				{
				    if (!newLabel.Equals(twe.text))
				    {
				        NGUITools.Destroy(twe);
				        twe = go.AddComponent<TypewriterEffectWithText>();
				        twe.text = newLabel;
				    }
				} else
				{
				    twe = go.AddComponent<TypewriterEffectWithText>();
					twe.text = newLabel;
				}
			} else
			{
				TypewriterEffectWithText twe = go.GetComponent<TypewriterEffectWithText>();
				if (twe != null)
				{
				    NGUITools.Destroy(twe);
				}
				label.text = newLabel;
			}
		}
	}

	void BackButtonClick(GameObject go)
    {
        GUIManager.Instance.Exchange("Map GUI", "Main menu", true);
    }

    void ForwardButtonClick(GameObject go)
    {
        GUIManager.Instance.Exchange("Map GUI", "Warehouse home GUI", true);
    }
}
