/*
 * Fades the attached UIPanel in from alpha 0 on Start. Each frame it adds mFadeSpeed times the
 * real seconds elapsed, so the fade ignores Time.timeScale. It removes itself once alpha reaches
 * 1; the default speed of 3 takes about a third of a second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Panel that fades in
/// </summary>
[RequireComponent(typeof(UIPanel))]
[AddComponentMenu("NGUI/Interaction/Panel Fade In")]
public class UIFadeInPanel : MonoBehaviour
{
	private UIPanel mPanel;
	
	private float lastTime;
	
	void Awake ()
	{
		
	}
	
	void Start ()
	{
		mPanel = GetComponent<UIPanel>();
		mPanel.alpha = 0.0f;
		lastTime = Time.realtimeSinceStartup;	
		StartCoroutine(ManualUpdate());
	}
	
	private float mFadeSpeed = 3.0f;
	
	/// <summary>
	/// How fast the panel should fade
	/// </summary>
	public float FadeSpeed
	{
		
	set
		{
			mFadeSpeed = value;
		}
	}
	
	IEnumerator ManualUpdate ()
	{
		while (true)
		{
			
			mPanel.alpha = mPanel.alpha + mFadeSpeed * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			if(mPanel.alpha >= 1.0f)
			{
				NGUITools.Destroy(this);
			}
			yield return null;
				
		}
		
	}
}
