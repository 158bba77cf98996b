/*
 * DialogBoxMessage holds one page: its text, the label position, the talker sprite name and the
 * sprite position. DialogBox plays Messages in order. Show resets to page 0, starts a typewriter
 * on the label, fades in the talker and starts a 3-second timer that fades in the tap hint. A
 * click while text is typing completes the page, and the next click advances. A click past the
 * last page, or the skip button, calls LeaveDialogBox, which fades the panel out and fires the
 * exit callbacks once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Serializable so the Messages array can be filled in the Unity inspector.
/// </summary>
[Serializable]
public class DialogBoxMessage
{
	public string Text;
	public Vector3 TextLocalPosition;
	public string TalkerSpriteName;
	public Vector3 TalkerSpriteLocalPos;
}

public class DialogBox : Entity
{
	/// <summary>
	/// Job id of the running TapCounter, stopped and restarted on every page change.
	/// </summary>
	private long mJobId;
	public GameObject MBLabel;
	public UISprite TalkerSprite;
	public string Name;
	public DialogBoxMessage[] Messages;
	public GameObject TapIconPanel;
	public GameObject TapIconContainer;
	public GameObject SkipButton;
	
	/// <summary>
	/// Multicast: tap callbacks fire on each advance to a later page; exit callbacks fire on
	/// leaving and are then cleared.
	/// </summary>
	public System.Action mTapDialogBoxCallbacks;
	public System.Action mExitDialogBoxCallbacks;
	
	private GameObject mGo;
	int mCurrentTextIndex;
	
	private UnityEngine.Collider[] mColliders;
	private UIWidget[] mWidgets;

	long mTalkerFadeInJobId;

	/// <summary>
	/// Set once leaving starts, so clicks during the fade-out are ignored; Show clears it.
	/// </summary>
	bool mEnding;
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// Passing true includes inactive children, so Show can later re-enable colliders and
		// widgets that are currently hidden.
		mColliders = GetComponentsInChildren <UnityEngine.Collider>(true);
		mWidgets = GetComponentsInChildren <UIWidget>(true);
		
		// With no widgets the component disables itself and skips setup, including the skip-button
		// hookup.
		if (mWidgets.Length == 0)
		{
			Debug.LogError("Expected to find widgets to work with", this);
			enabled = false;
			return;
		}
		
		mGo = gameObject;	
		
		mCurrentTextIndex = 0;

		// SkipButton must be assigned before Awake runs.
		UIEventListener.Get (SkipButton).onClick += OnSkip;
	}
	
	public void Show()
	{		
		// Enable ourself
		var t = transform;
		// Re-activates children, colliders and widgets and makes them opaque, undoing the disabled
		// collider and faded panel left by LeaveDialogBox.
		for (int i = 0, imax = t.childCount; i < imax; ++ i)
			NGUITools.SetActive(t.GetChild(i).gameObject, true);
		
		for (int i = 0, imax = mColliders.Length; i < imax; ++i)
			mColliders[i].enabled = true;

		for (int i = 0, imax = mWidgets.Length; i < imax; ++i)
		{
			UIWidget w = mWidgets[i];
			
			if (w != null) w.alpha = 1f;
		}
		
		GetComponent<UIPanel>().alpha = 1f;

		mEnding = false;
		TapIconPanel.GetComponent<UIPanel>().alpha = 0f;

		mCurrentTextIndex = 0;

		TypewriterEffectWithText tew = null;
		
		tew = MBLabel.GetComponent<TypewriterEffectWithText>();

		// Any earlier typewriter is removed so typing restarts on the first page.
		if (tew != null)		
			GameObject.Destroy(tew);

		tew = MBLabel.AddComponent<TypewriterEffectWithText>();
		// Messages needs at least one entry; page 0 is read without a length check.
		tew.text = Messages[0].Text;
		MBLabel.transform.localPosition = Messages[0].TextLocalPosition;
		TalkerSprite.spriteName = Messages[0].TalkerSpriteName;
		TalkerSprite.MakePixelPerfect();
		// The talker starts transparent; FadeInTalkerSprite brings it to full alpha in about one
		// second.
		TalkerSprite.color = new Color(1,1,1,0);

		TalkerSprite.gameObject.transform.localPosition = Messages[0].TalkerSpriteLocalPos;
		mTalkerFadeInJobId = StartJob(FadeInTalkerSprite(),true,true,true);

		mJobId = StartJob(TapCounter(),true,true,true);
	}
	
	private void LeaveDialogBox()
	{
		mEnding = true;
		GetComponent<Collider>().enabled = false;
		StopJob(mJobId);
		if(mExitDialogBoxCallbacks != null)
			mExitDialogBoxCallbacks();
		// Cleared after calling, so exit callbacks fire only once until registered again.
		mExitDialogBoxCallbacks = null;
		
		// Any fade components still on the panel are removed first so the new fade-out does not
		// compete with them.
		UIFadeInPanel fip = mGo.GetComponent<UIFadeInPanel>();
		UIFadeOutPanel fop = mGo.GetComponent<UIFadeOutPanel>();
		
		if(fip != null)
			NGUITools.Destroy(fip);
		
		if(fop != null)
			NGUITools.Destroy(fop);
		
		// Alpha is reset to full so the fade-out always starts from opaque.
		mGo.GetComponent<UIPanel>().alpha = 1f;
		
		UIFadeOutPanel bfop = mGo.AddComponent(typeof(UIFadeOutPanel)) as UIFadeOutPanel;
		bfop.TimeIndependent = false;
		bfop.DestroyGameObject = false;
		bfop.FadeSpeed = 2f;
		bfop.DestroyUIPanelAlpha = true;
		StopJob(mJobId);
		
		// The tap hint is only faded out if it has started to appear.
		if(TapIconPanel.GetComponent<UIPanel>().alpha > 0)
		{			
			UIFadeInPanel tfip = TapIconPanel.GetComponent<UIFadeInPanel>();
			UIFadeOutPanel tfop = TapIconPanel.GetComponent<UIFadeOutPanel>();
			
			if(tfip != null)
				NGUITools.Destroy(tfip);
			
			if(tfop != null)
				NGUITools.Destroy(tfop);
			
			UIFadeOutPanel ipfop = TapIconPanel.AddComponent(typeof(UIFadeOutPanel)) as UIFadeOutPanel;
		}
	}

	public void OnClick()
	{
		// A typewriter still present means the page is typing. With two messages: a click during
		// typing shows page 0 in full, the next click shows page 1, and a click after page 1
		// finishes gives index 2 ≥ 2 and leaves.
		if(mEnding == false)
		{
			TypewriterEffectWithText tew = MBLabel.GetComponent<TypewriterEffectWithText>();
			if(tew != null)
			{
				NGUITools.Destroy(tew);
				MBLabel.GetComponent<UILabel>().text = Messages[mCurrentTextIndex].Text;
				StopJob(mTalkerFadeInJobId);
				TalkerSprite.color = Color.white;
			}
			else
			{
				mCurrentTextIndex++;
				if(mCurrentTextIndex >=Messages.Length)
				{
					LeaveDialogBox();
				}
				else
				{				
					// Tap callbacks run before the new page's content is set.
					if(mTapDialogBoxCallbacks != null)
						mTapDialogBoxCallbacks();
					StopJob(mJobId);
				
					if(TapIconPanel.GetComponent<UIPanel>().alpha > 0)
					{			
						UIFadeInPanel tfip = TapIconPanel.GetComponent<UIFadeInPanel>();
						UIFadeOutPanel tfop = TapIconPanel.GetComponent<UIFadeOutPanel>();
					
						if(tfip != null)
							NGUITools.Destroy(tfip);
					
						if(tfop != null)
							NGUITools.Destroy(tfop);
					
						UIFadeOutPanel ipfop = TapIconPanel.AddComponent(typeof(UIFadeOutPanel)) as UIFadeOutPanel;
					}
				
					// Restarts the 3-second hint timer for the new page.
					mJobId = StartJob(TapCounter(),true,true,true);
					MBLabel.GetComponent<UILabel>().text = string.Empty;
					TypewriterEffectWithText nextTew = MBLabel.AddComponent<TypewriterEffectWithText>();
					nextTew.text = Messages[mCurrentTextIndex].Text;					
					MBLabel.transform.localPosition = Messages[mCurrentTextIndex].TextLocalPosition;
					TalkerSprite.spriteName = Messages[mCurrentTextIndex].TalkerSpriteName;
					TalkerSprite.MakePixelPerfect();
					TalkerSprite.gameObject.transform.localPosition = Messages[mCurrentTextIndex].TalkerSpriteLocalPos;
					// The talker fades in again only when the sprite differs from the previous
					// page's.
					if(TalkerSprite.spriteName.Equals(Messages[mCurrentTextIndex-1].TalkerSpriteName) == false)
					{
						TalkerSprite.color = new Color(1,1,1,0);
						mTalkerFadeInJobId = StartJob(FadeInTalkerSprite(),true,true,true);
					}
				}
			}
		}
	}
	
	private System.Collections.IEnumerator TapCounter()
	{
		// After 3 s with no advance, old fade components are cleared and a fade-in for the tap
		// hint is added.
		yield return new WaitForSeconds(3);
		
		UIFadeInPanel tfip = TapIconPanel.GetComponent<UIFadeInPanel>();
		UIFadeOutPanel tfop = TapIconPanel.GetComponent<UIFadeOutPanel>();
		
		if(tfip != null)
			NGUITools.Destroy(tfip);
		
		if(tfop != null)
			NGUITools.Destroy(tfop);
		
		TapIconPanel.AddComponent(typeof(UIFadeInPanel));
	}

	private System.Collections.IEnumerator FadeInTalkerSprite()
	{
		float alpha = 0;
		
		while (alpha < 1f)
		{	
			// alpha grows by the frame time, so the fade lasts about one second of scaled time; it
			// is clamped at 1 to end exactly opaque.
			alpha += Time.deltaTime;
			
			if(alpha > 1) alpha = 1f;
			
			TalkerSprite.color = new Color(1f,1f,1f,alpha);
			
			yield return null;
		}
	}
	
	private System.Collections.IEnumerator FadeOutTalkerSprite()
	{
		float alpha = 1;
		
		while (alpha > 0f)
		{	
			alpha -= Time.deltaTime;
			
			if(alpha < 0) alpha = 0f;
			
			TalkerSprite.color = new Color(1f,1f,1f,alpha);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Uses += so several callbacks can be registered; all of them run on exit.
	/// </summary>
	public void RegisterExitCallback(System.Action exitCallback)
	{
		mExitDialogBoxCallbacks += exitCallback;
	}
	
	public void RegisterTapCallback(System.Action tapCallback)
	{
		mTapDialogBoxCallbacks += tapCallback;
	}

	public void OnSkip (GameObject go)
	{
		LeaveDialogBox();
	}
}
