// Stand-in for NGUI's UICamera, UIDraggableCamera and UIDragCamera (NGUI 2.x), written from this game's calls; not NGUI's code.
using UnityEngine;

/// <summary>
/// A GUI camera. The touch being handled is told through its static members, which the host or
/// a test sets before it sends a message (OnPress, OnClick, OnDrag) to a widget's object.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>A mouse button or finger: the object it pressed.</summary>
	public class MouseOrTouch
	{
		public GameObject pressed;
	}

	/// <summary>Layers whose objects get this camera's events.</summary>
	public LayerMask eventReceiverMask = -1;

	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition;

	static UICamera()
	{
		Engine.Resetting += () =>
		{
			currentTouchID = -1;
			currentTouch = null;
			lastHit = new RaycastHit();
			lastTouchPosition = Vector2.zero;
		};
	}
}

/// <summary>
/// A camera moved sideways by drags (UIDragCamera) and scrolls.
/// </summary>
public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>Moves the view along with the drag's horizontal part.</summary>
	internal void Drag(Vector2 delta)
	{
		Scroll(delta.x);
	}

	public void Scroll(float delta)
	{
		transform.localPosition -= new Vector3(delta, 0f, 0f);
	}
}

/// <summary>
/// Passes the drags on its object to draggableCamera.
/// </summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	void OnDrag(Vector2 delta)
	{
		if (draggableCamera != null) draggableCamera.Drag(delta);
	}
}
