using UnityEngine;

/// <summary>
/// Tweens tweenTarget's color on hover and press, and hides the target whenever its alpha reaches
/// zero.
/// </summary>
public class UIFadeButton : MonoBehaviour
{


	/// <summary>
	/// Game object tweened by the button. Can be the same object this script is attached to.
	/// </summary>

	public GameObject tweenTarget;

	/// <summary>
	/// Color applied to the target on hover.
	/// </summary>

	public Color hover = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// Color applied to the target on press.
	/// </summary>

	public Color pressed = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// How long it takes to tween the color.
	/// </summary>

	public float duration = 0.2f;
	
	/// <summary>
	/// Method to call when the tween finishes.
	/// </summary>

	public string callWhenFinished;

	/// <summary>
	/// The default color.
	/// </summary>

	Color mColor;

	/// <summary>
	/// Whether we've already cached the color.
	/// </summary>

	bool mInitDone = false;

	/// <summary>
	/// Cached copy of the widget.
	/// </summary>

	UIWidget mWidget;
	
	public UIStaticPanelControl staticPanelControl;
	
	/// <summary>
	/// Starting a tween adds this token to NumberChangingWidgets and drops it to 0, so overlapping
	/// tweens count this button only once. FinishedTweenColor hands the token back.
	/// </summary>
	int mToken = 1;
	public int mTouchId;
	private bool mIsPressed;

	void OnEnable ()
	{
		
	}
	
	
	private void PixelPerfect()
	{
		foreach (Transform t in transform)
		{
			UISprite sprite = t.GetComponent<UISprite>();
			if(sprite != null)
			{
				sprite.MakePixelPerfect();
			}
			bool wasActive = t.gameObject.activeSelf;
			t.gameObject.SetActive(false);
			t.gameObject.SetActive(wasActive);
		}
	}
	void Start()
	{

		// The overlay stays hidden until a hover or press shows it.
		if (tweenTarget != null) tweenTarget.SetActive(false);
		
		PixelPerfect();


	}
	

	
	/// <summary>
	/// The button is returned to its default color before enabled changes, so it isn't left in the
	/// hover color.
	/// </summary>
	public void SetState(bool enable)
	{
		OnHover(false);
		enabled = enable;
	}

	/// <summary>
	/// Cache the default colors.
	/// </summary>

	void Init ()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();

		if (mWidget != null)
		{
			mColor = mWidget.color;
		}
		else
		{
			Renderer ren = tweenTarget.renderer;

			if (ren != null)
			{
				mColor = ren.material.color;
			}
			else
			{
				Light lt = tweenTarget.light;

				if (lt != null)
				{
					mColor = lt.color;
				}
				else
				{
					Debug.LogWarning(NGUITools.GetHierarchy(gameObject) + " has nothing for UIButtonColor to color", this);
					// With no widget, renderer or light there is nothing to tween, so the
					// component turns itself off.
					enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Event function triggered by the Press() event.
	/// </summary>

	public void Press(bool pressed) { OnPress(pressed); }

	/// <summary>
	/// Tween the button's color.
	/// </summary>

	void OnPress (bool isPressed)
	{
		if (isPressed)
		{
			mTouchId = UICamera.currentTouchID;	
		}
		// A release from a touch other than the one that pressed is ignored, so a second finger
		// can't end the press.
		if(!isPressed && UICamera.currentTouchID != mTouchId)
		{
			return;
		}
		mIsPressed = isPressed;
		
		if (!mInitDone) Init();

		if (isPressed)
		{
			tweenTarget.SetActive(true);
			// Alpha is nudged off zero, because Update hides the target whenever alpha is exactly
			// 0 and would hide it again straight away.
			if (mWidget != null && mWidget.color.a == 0)
			{
				Color col = mWidget.color;
				col.a = 0.001f;
				
				mWidget.color = col; 	
			}
						
		}

		if (enabled)
		{
			TweenColor tc = TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mColor);
			
			if (callWhenFinished != string.Empty)
			{
				tc.eventReceiver = this.gameObject;
				tc.callWhenFinished = callWhenFinished;
			}		
			if(staticPanelControl != null && mToken > 0)
			{
				staticPanelControl.NumberChangingWidgets+=mToken;
				mToken--;
			}
		}
	}
	
	/// <summary>
	/// Tween the button's color.
	/// </summary>

	void OnHover (bool isOver)
	{
				
		if (!mInitDone) Init();
		

		if (isOver && enabled)
		{
			tweenTarget.SetActive(true);
			if (mWidget != null && mWidget.color.a == 0)
			{
				Color col = mWidget.color;
				col.a = 0.001f;
				
				mWidget.color = col; 	
			}
						
		}
		
		if (enabled)
		{
			TweenColor tc = TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
			
			if (callWhenFinished != string.Empty)
			{
				tc.eventReceiver = this.gameObject;
				tc.callWhenFinished = callWhenFinished;
			}	
			
			if(staticPanelControl != null && mToken > 0)
			{
				staticPanelControl.NumberChangingWidgets+=mToken;
				mToken--;
			}
		}

	}

void FinishedTweenColor()
	{
		if(staticPanelControl != null)
		{
			mToken++;
			staticPanelControl.NumberChangingWidgets-=mToken;
		}
	}
	
	void Update()
	{
		if(mWidget != null)
		{
			// Deactivates the target once a fade-out has reached zero alpha.
			if(mWidget.color.a == 0 && tweenTarget.activeSelf == true)
			{
				tweenTarget.SetActive(false);
			}
		}
	}
}
