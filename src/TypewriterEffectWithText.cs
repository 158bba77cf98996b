using UnityEngine;

/// <summary>
/// Types text into the UILabel on its GameObject, CharsPerSecond characters a second, then
/// removes itself (callers treat its presence as "still typing").
/// </summary>
public class TypewriterEffectWithText : MonoBehaviour
{
	public string text;
	public float CharsPerSecond = 40f;

	UILabel mLabel;
	float mTime;

	void Update()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<UILabel>();
		}
		mTime += Time.deltaTime;
		int count = Mathf.Min(text.Length, (int)(mTime * CharsPerSecond));
		mLabel.text = text.Substring(0, count);
		if (count == text.Length)
		{
			Destroy(this);
		}
	}
}
