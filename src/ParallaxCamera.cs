/*
 * Moves a parallax-layer camera to follow another camera found by tag, scaling x about XOffset by
 * SpeedX. When SpeedY is positive, it also scales y and z and copies the orthographic size;
 * otherwise it keeps its own y and z. It pillarboxes wide screens the same way as ActorCamera.
 */
using UnityEngine;

public class ParallaxCamera : MonoBehaviour
{
	public string CameraToFollowTag;

	public Camera CameraToFollow;

	public float SpeedX = 1.3f;

	public float SpeedY = 1.3f;

	public float XOffset = 10000f;

	private Transform camToFollowTransform;

	private Transform camTransform;

	private Vector3 newPos;

	private void Start()
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
		{
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			if (screenWidth / screenHeight > 16f / 9f)
			{
				float width = screenHeight * 16f / 9f;
				float unusedWidth = screenWidth - width;
				float unusedFraction = unusedWidth / screenWidth;
				cam.rect = new Rect(unusedFraction / 2f, 0f, 1f - unusedFraction, 1f);
			}
		}
		CameraToFollow = GameObject.FindGameObjectWithTag(CameraToFollowTag).camera;
		camToFollowTransform = CameraToFollow.transform;
		camTransform = base.transform;
	}

	private void Update()
	{
		newPos = camToFollowTransform.position;
		// Example: XOffset 10000, SpeedX 1.3, followed x 10010 gives 10000 + 10 × 1.3 = 10013.
		newPos.x = XOffset + (newPos.x - XOffset) * SpeedX;
		if (SpeedY > 0f)
		{
			newPos.y *= SpeedY;
			newPos.z *= SpeedY;
		}
		else
		{
			newPos.y = camTransform.position.y;
			newPos.z = camTransform.position.z;
		}
		camTransform.position = newPos;
		if (SpeedY > 0f)
		{
			base.camera.orthographicSize = CameraToFollow.orthographicSize;
		}
	}
}
