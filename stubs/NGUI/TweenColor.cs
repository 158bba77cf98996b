// Stand-in for NGUI's TweenColor (NGUI 2.x), written from this game's calls; not NGUI's code.
using UnityEngine;

/// <summary>
/// Fades its object's widget colour to a target over real time (pauses do not stop it); when done it
/// turns itself off and sends callWhenFinished to eventReceiver.
/// </summary>
public class TweenColor : MonoBehaviour
{
	public GameObject eventReceiver;
	public string callWhenFinished;
	Color mFrom;
	Color mTo;
	float mDuration;
	float mStart;

	internal override void EngineFrame()
	{
		float f = mDuration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - mStart) / mDuration) : 1f;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(mFrom, mTo, f);
		if (f < 1f) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
		{
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Starts (or restarts) the object's tween from its widget's colour to color.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tc = go.GetComponent<TweenColor>();
		if (tc == null) tc = go.AddComponent<TweenColor>();
		UIWidget w = go.GetComponent<UIWidget>();
		tc.mFrom = w != null ? w.color : color;
		tc.mTo = color;
		tc.mDuration = duration;
		tc.mStart = Time.realtimeSinceStartup;
		tc.enabled = true;
		return tc;
	}
}
