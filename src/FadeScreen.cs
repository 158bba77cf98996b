/*
 * Fades a full-screen tk2d sprite and one or two NGUI panels in or out, and can narrow a child
 * camera to 16:9. Initialize resets the panel sprites to opaque white and may start a fade. FadeIn
 * and FadeOut set the shared direction flag and restart a single job. TimeIndependent picks that
 * job: FadeCo runs on real time and FadeTimeDependentCo on scaled time. Each job adds a fade
 * component to the panels and moves the sprite alpha toward 0 or TargetAlphaIn. A fade-out then
 * ends the object and runs the stored callback.
 */
using UnityEngine;
using System.Collections;

public class FadeScreen : Entity {
	private bool mFadeOut = false;
	private bool mDestroyOnEnd = false;
	public bool SetTimeScale = false;
	public bool TimeIndependent = true;
	public float FadeOutTimeScale = 1f;
	public float DelayTime = 0f;
	public GameObject FadeSprite;
	public GameObject FadePanel;
	public GameObject ExtraFadePanel;
	public float AlphaSpeed = 0.5f;
	public bool FadeInOnStart = false;
	public bool FadeOutOnStart = false;
	public float TargetAlphaIn = 1f;
	
	/// <summary>
	/// Run at the end of a fade-out. Only the two-argument FadeOut sets it, so the one-argument
	/// overload leaves any earlier callback in place.
	/// </summary>
	private System.Action mAfterFadeOut;
	
	private Camera mCamera;
	
	public bool UseStartInsteadOfEnable = false;
	
	private long mFadeCoJobId;
	private long mFadeTimeDependentCoJobId;
	
	void Awake() {
		base.Awake();
		
		mCamera = GetComponentInChildren<Camera>();
        if (mCamera != null) {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float aspectRatio = screenWidth / screenHeight;
            float fixedAspectRatio = 16f / 9f;
            // Only screens wider than 16:9 are narrowed, with equal bars on each side. For
            // 2560x1080 the aspect is 2.37, the new width is 1920 and 640 is left empty. That is a
            // fraction of 0.25, so rect x is 0.125 and its width is 0.75.
            if (aspectRatio > fixedAspectRatio) {
                float newScreenWidth = screenHeight * fixedAspectRatio;
                float emptyWidth = screenWidth - newScreenWidth;
                float leftHandSideRectWidthPercent = emptyWidth / screenWidth;
                mCamera.rect = new Rect(leftHandSideRectWidthPercent / 2.0f, 0, 1.0f - leftHandSideRectWidthPercent, 1.0f);
            }
        }
	}
	
	/// <summary>
	/// FadePanel has no null check here, unlike ExtraFadePanel. Every UISprite nested under either
	/// panel is set to opaque white before any fade starts.
	/// </summary>
	void Initialize() {
		foreach (Transform child in FadePanel.transform) {
			foreach (UISprite uisprite in child.gameObject.GetComponentsInChildren<UISprite>()) {
				uisprite.color = new Color(1, 1, 1, 1);
			}
		}
		
		if (ExtraFadePanel != null) {
			foreach (Transform child in ExtraFadePanel.transform) {
				foreach (UISprite uisprite in child.gameObject.GetComponentsInChildren<UISprite>()) {
					uisprite.color = new Color(1, 1, 1, 1);
				}
			}
		}
		
		if (FadeInOnStart) {
			FadeIn();
		}
		// If both start flags are set, FadeOut runs second and stops the fade-in job, because both
		// use the same job id field.
		if (FadeOutOnStart) {
			FadeOut(true);
		}
	}
	
	/// <summary>
	/// OnEnable runs on every activation and Start runs only once, so this flag decides whether
	/// Initialize repeats on each enable.
	/// </summary>
	void OnEnable() {
		if (!UseStartInsteadOfEnable) {
			Initialize();
		}
	}
	
	void Start() {
		if (UseStartInsteadOfEnable) {
			Initialize();
		}
	}
	
	public void Cleanup() {
		// Nothing happens on an inactive object. Only the job for the current TimeIndependent mode
		// is stopped, and then both panels and the sprite are made fully transparent.
		if (gameObject.activeSelf) {
			if (TimeIndependent) {
				StopJob(mFadeCoJobId);
			} else {
				StopJob(mFadeTimeDependentCoJobId);
			}
			FadePanel.GetComponent<UIPanel>().alpha = 0f;
			if (ExtraFadePanel != null) {
				ExtraFadePanel.GetComponent<UIPanel>().alpha = 0f;
			}
			FadeSprite.GetComponent<tk2dSprite>().color = new Color(0, 0, 0, 0);
		}
	}
	
	public void FadeOut(bool destroyOnEnd) {
		mFadeOut = true;
		mDestroyOnEnd = destroyOnEnd;
		if (TimeIndependent) {
			StopJob(mFadeCoJobId);
			mFadeCoJobId = StartJob(FadeCo());
		} else {
			StopJob(mFadeTimeDependentCoJobId);
			mFadeTimeDependentCoJobId = StartJob(FadeTimeDependentCo());
		}
	}
	
	public void FadeOut(bool destroyOnEnd, System.Action afterFadeOut) {
		mFadeOut = true;
		mAfterFadeOut = afterFadeOut;
		mDestroyOnEnd = destroyOnEnd;
		if (TimeIndependent) {
			StopJob(mFadeCoJobId);
			mFadeCoJobId = StartJob(FadeCo());
		} else {
			StopJob(mFadeTimeDependentCoJobId);
			mFadeTimeDependentCoJobId = StartJob(FadeTimeDependentCo());
		}
	}
	
	public void FadeIn() {
		mFadeOut = false;
		if (TimeIndependent) {
			StopJob(mFadeCoJobId);
			mFadeCoJobId = StartJob(FadeCo());
		} else {
			StopJob(mFadeTimeDependentCoJobId);
			mFadeTimeDependentCoJobId = StartJob(FadeTimeDependentCo());
		}
	}
	
	/// <summary>
	/// A fade-out waits one frame and then DelayTime seconds of real time, so a zero timeScale does
	/// not stall the delay. A fade-in starts at once.
	/// </summary>
	private IEnumerator FadeCo() {
		if (mFadeOut) {
			yield return null;
			float lastTimeDelay = Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup - lastTimeDelay < DelayTime) {
				yield return null;
			}
		}
		
		float alphaSpeed = AlphaSpeed;
		if (mFadeOut) {
			if (FadePanel != null) {
				// Panel fade speed is AlphaSpeed divided by TargetAlphaIn, times 1.1. With 0.5 and
				// 1 that gives 0.55; with a target of 0.5 it gives 1.1.
				FadePanel.AddComponent<UIFadeOutPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			if (ExtraFadePanel != null) {
				ExtraFadePanel.AddComponent<UIFadeOutPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			alphaSpeed = -alphaSpeed;
		} else {
			if (FadePanel != null) {
				FadePanel.AddComponent<UIFadeInPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			if (ExtraFadePanel != null) {
				ExtraFadePanel.AddComponent<UIFadeInPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			alphaSpeed = Mathf.Abs(alphaSpeed);
		}

		tk2dSprite fadeSprite = FadeSprite.GetComponent<tk2dSprite>();
		Color newColor = fadeSprite.color;

		float lastTime = Time.realtimeSinceStartup;
		while (true) {
			// Alpha moves by the speed times the real seconds since the last frame, starting from
			// the sprite's current alpha. With AlphaSpeed 0.5 and a target of 1, a fade from 0
			// takes about two seconds. The loop ends once alpha passes below 0 or above
			// TargetAlphaIn, and the final clamped colour is written first.
			newColor.a += alphaSpeed * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			if (newColor.a < 0f) {
				newColor.a = 0f;
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				break;
			} else if (newColor.a > TargetAlphaIn) {
				newColor.a = TargetAlphaIn;
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				break;
			} else {
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				yield return null;
			}
		}

		// Only a fade-out finishes the object. The timeScale is set first if asked, then the
		// object is destroyed or deactivated, and the callback runs last.
		if (mFadeOut) {
			if (SetTimeScale) {
				Time.timeScale = FadeOutTimeScale;
			}
			if (mDestroyOnEnd) {
				NGUITools.Destroy(gameObject);
			} else {
				gameObject.SetActive(false);
			}
			
			if (mAfterFadeOut != null) {
				mAfterFadeOut();
			}
		}
	}
	
	/// <summary>
	/// Follows the same steps as FadeCo, but on scaled time. It always waits one frame,
	/// WaitForSeconds supplies the delay and alpha steps by Time.deltaTime, so with timeScale 0 the
	/// fade does not advance.
	/// </summary>
	private IEnumerator FadeTimeDependentCo() {
		yield return null;
		if (mFadeOut) {
			yield return new WaitForSeconds(DelayTime);
		}
		
		float alphaSpeed = AlphaSpeed;
		if (mFadeOut) {
			if (FadePanel != null) {
				FadePanel.AddComponent<UIFadeOutPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			if (ExtraFadePanel != null) {
				ExtraFadePanel.AddComponent<UIFadeOutPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			alphaSpeed = -alphaSpeed;
		} else {
			if (FadePanel != null) {
				FadePanel.AddComponent<UIFadeInPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			if (ExtraFadePanel != null) {
				ExtraFadePanel.AddComponent<UIFadeInPanel>().FadeSpeed = AlphaSpeed * (1f / TargetAlphaIn) * 1.1f;
			}
			alphaSpeed = Mathf.Abs(alphaSpeed);
		}

		tk2dSprite fadeSprite = FadeSprite.GetComponent<tk2dSprite>();
		Color newColor = fadeSprite.color;
		while (true) {
			newColor.a += alphaSpeed * Time.deltaTime;
			if (newColor.a < 0f) {
				newColor.a = 0f;
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				break;
			} else if (newColor.a > TargetAlphaIn) {
				newColor.a = TargetAlphaIn;
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				break;
			} else {
				FadeSprite.GetComponent<tk2dSprite>().color = newColor;
				yield return null;
			}
		}

		if (mFadeOut) {
			if (SetTimeScale) {
				Time.timeScale = FadeOutTimeScale;
			}
			if (mDestroyOnEnd) {
				NGUITools.Destroy(gameObject);
			} else {
				gameObject.SetActive(false);
			}
			
			if (mAfterFadeOut != null) {
				mAfterFadeOut();
			}
		}
	}
}
