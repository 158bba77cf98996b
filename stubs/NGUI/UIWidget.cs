// Stand-in for NGUI's UIWidget, UISprite, UIFilledSprite and UILabel (NGUI 2.x), written from this game's calls; not NGUI's code.
using UnityEngine;

/// <summary>
/// Base of the drawn widgets: keeps its colour and alpha.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	/// <summary>The colour's alpha.</summary>
	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>Puts the widget on whole pixels (whole local units).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
	}
}

/// <summary>
/// A sprite from an atlas, by name.
/// </summary>
public class UISprite : UIWidget
{
	public string spriteName;
}

/// <summary>
/// A sprite drawn only up to a fraction (bars).
/// </summary>
public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	/// <summary>The drawn fraction, kept within 0..1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// A text in a font; lineWidth (0: no limit) and maxLineCount (0: no limit) bound the wrapping.
/// </summary>
public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth;
	public int maxLineCount;
}
