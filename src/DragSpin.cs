using UnityEngine;

/// <summary>
/// Attach this script to the touch wheel to get it to respond to drag events.
/// </summary>

public class DragSpin : MonoBehaviour
{
	/// <summary>
	/// Static so other scripts can read the steering angle; Awake resets it so a new scene starts
	/// centred.
	/// </summary>
	static public float TargetAngle = 0;

	/// <summary>
	/// The speed at which the wheel turns towards the target angle.
	/// </summary>
	public float LerpSpeed = 3f;
	
	/// <summary>
	/// A reference to the wheel game object.
	/// </summary>
	public Transform Target;	
	
	/// <summary>
	/// The wheel's transform.
	/// </summary>
	Transform mTrans;
	
	
	/// <summary>
	/// Contains the wheel's screen position (from SetWheelScreenPos)
	/// </summary>
	Vector2 mWheelScreenPos;

	bool mKeyboardJoystickPress = false;

	bool mGlowing = false;

	bool mSetScreenPos = false;

	Camera mInGameGUICamera;
	
	public static UICamera.MouseOrTouch mLastTouch;
	
	public int mLastTouchId = 0;
	static bool mIsPressed;
	
	public static bool IsPressed()
	{
		return mIsPressed;
	}

	void Awake()
	{
		TargetAngle = 0;
		mInGameGUICamera = GameObject.FindGameObjectWithTag("Ingame GUI Camera").GetComponent<Camera>();
	}

	void Start ()
	{		
		mTrans = transform;		
		SetWheelScreenPos();
	}
	
	void SetWheelScreenPos ()
	{
		if (Target != null) {
			Vector3 screenPos = mInGameGUICamera.WorldToScreenPoint (Target.position);
			mWheelScreenPos.x = screenPos.x;
			mWheelScreenPos.y = screenPos.y;	
		} else {
			Vector3 screenPos = mInGameGUICamera.WorldToScreenPoint (mTrans.position);
			mWheelScreenPos.x = screenPos.x;
			mWheelScreenPos.y = screenPos.y;	
		}
	}


	/// <summary>
	/// Returns a angle between [0-360) from a directional vector
	/// This works for both 2d and 3d cases
	/// </summary>
	/// <param name="dir">may be a direction or can be one position relative to another</param>
	/// <returns>a angle in degrees(not in radians)</returns>	
	float AngleFromVector(Vector3 dir)
	{		
		// Atan2 gives degrees from the +X axis; subtracting 90 measures from +Y, wrapped into 0 to
		// 360. Example: straight up (0,1) gives 0, left (-1,0) gives 90.
		float angleRelXpositivAxis = 360.0f/ (2.0f * Mathf.PI);
		angleRelXpositivAxis = 360.0f/ (2.0f * Mathf.PI)* Mathf.Atan2(dir.y,dir.x);
		
		float angleRelYpositivAxis = angleRelXpositivAxis - 90f;		 
		if(angleRelYpositivAxis < 0) 
			angleRelYpositivAxis =  360f + angleRelYpositivAxis;
		
		return angleRelYpositivAxis;
	}

	/// <summary>
	/// Dragging callback is called for the object selected via dragging.
	/// </summary>
	/// <param name='pressed'>True if pressed, false if releases.</param> 
	void OnPress (bool pressed)
	{
		if(pressed == true)
		{
			mLastTouchId = UICamera.currentTouchID;
		}
		
		// A release from another finger is ignored so a second touch cannot end the steering
		// touch.
		if ((pressed == false) &&
		    (UICamera.currentTouchID != mLastTouchId)) {
			return;
		}	
		
		mIsPressed = pressed;		
		mLastTouch  = UICamera.currentTouch;

		if(pressed)
		{
			// The wheel's screen position is recomputed on the first press because it may change
			// after Start as the GUI is laid out.
			if(mSetScreenPos == false)
			{
				mSetScreenPos = true;
				SetWheelScreenPos();
			}

			if (mKeyboardJoystickPress == false) 
			{
				Vector3 target = UICamera.lastTouchPosition - mWheelScreenPos;
	
				TargetAngle = AngleFromVector(target);
			}
		}	
	}
	
	/// <summary>
	/// Dragging callback is called for the currently dragged object while dragging.
	/// </summary>

	void OnDrag ()
	{
		if (UICamera.currentTouchID != mLastTouchId) {
			return;
		}
		
		mLastTouch  = UICamera.currentTouch;
		
		if(mSetScreenPos == false)
		{
			mSetScreenPos = true;
			SetWheelScreenPos();
		}

		Vector3 target = UICamera.lastTouchPosition - mWheelScreenPos;
	
		TargetAngle = AngleFromVector(target);
	
		
	}

	void Update ()
	{
		// LerpAngle takes the shortest way around, so turning from 350 to 10 passes through 0
		// instead of back through 180.
		float interpolatedAngle = Mathf.LerpAngle ((Target != null ? Target : mTrans).eulerAngles.z,TargetAngle, Time.deltaTime * LerpSpeed);
		if (Target != null) {			
			Target.localRotation = Quaternion.Euler (0f, 0f, interpolatedAngle);
		} else {
			mTrans.localRotation = Quaternion.Euler (0f, 0f, interpolatedAngle);
		}
	}
}
