using UnityEngine;

/// <summary>
/// Types text into the UILabel on its GameObject, CharsPerSecond characters a second, then
/// removes itself (callers treat its presence as "still typing"). It stops too once something
/// else sets the label's text (a tap that shows the whole line while this is being destroyed).
/// </summary>
public class TypewriterEffectWithText : MonoBehaviour
{
	public string text;
	public float CharsPerSecond = 40f;

	UILabel mLabel;
	float mTime;
	string mTyped;

	void Update()
	{
		if (mLabel == null)
		{
			mLabel = GetComponent<UILabel>();
		}
		else if (mLabel.text != mTyped)
		{
			Destroy(this);
			return;
		}
		mTime += Time.deltaTime;
		int count = Mathf.Min(text.Length, (int)(mTime * CharsPerSecond));
		mLabel.text = mTyped = text.Substring(0, count);
		if (count == text.Length)
		{
			Destroy(this);
		}
	}
}
