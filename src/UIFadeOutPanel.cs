/*
 * Fades the required UIPanel from alpha 1 down to zero at FadeSpeed per second, then removes this
 * component and can also destroy or deactivate its object. TimeIndependent chooses the timing:
 * real time or scaled frame time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Panel Fade Out")]
[RequireComponent(typeof(UIPanel))]
public class UIFadeOutPanel : MonoBehaviour
{
	public bool TimeIndependent = true;
	public float FadeSpeed = 3.0f;
	public bool DestroyGameObject = false;
	public bool InactivateGameObject = false;
	public bool DestroyUIPanelAlpha = false;

	private UIPanel mPanel;
	private float lastTime;	

	void Awake ()
	{
	}

	void Start()
	{
		mPanel = GetComponent<UIPanel>();
		mPanel.alpha = 1f;
		lastTime = Time.realtimeSinceStartup;
		if(TimeIndependent)
		{
			StartCoroutine(ManualUpdate());
		}
		else
		{
			StartCoroutine(ManualUpdateTimeDependent());
		}
	}

	IEnumerator ManualUpdate()
	{
		while(true)
		{
			// Real seconds since the previous step keep the fade running even when the time scale
			// is zero. At FadeSpeed 3, a full fade takes about a third of a second.
			mPanel.alpha -= FadeSpeed * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;

			if(mPanel.alpha <= 0)
			{
				NGUITools.Destroy(this);
				if(DestroyGameObject)
				{
					NGUITools.Destroy(this.gameObject);
				}
				if(InactivateGameObject)
				{
					this.gameObject.SetActive(false);
				}
			}

			yield return null;
		}
	}

	IEnumerator ManualUpdateTimeDependent()
	{
		while(true)
		{
			// Scaled frame time, so this fade stalls while the time scale is zero.
			mPanel.alpha -= FadeSpeed * Time.deltaTime;

			if(mPanel.alpha <= 0)
			{
				NGUITools.Destroy(this);
				if(DestroyGameObject)
				{
					NGUITools.Destroy(this.gameObject);
				}
				if(InactivateGameObject)
				{
					this.gameObject.SetActive(false);
				}
			}

			yield return null;
		}
	}
}
