/*
 * Pillarboxes its camera to 16:9 on wider screens. Example: at 2560x1080 the used width is 1920,
 * so the rect starts at 0.125 with width 0.75.
 */
using UnityEngine;

public class CameraAspectRatioRestricter : MonoBehaviour
{
  public CameraAspectRatioRestricter()
  {
  }
	
  void Start ()
  {
    Camera thisCamera = GetComponent<Camera>();
    if (thisCamera != null)
    {
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / (float)Screen.height;
        if (windowaspect > targetaspect)
        {
            float screenWidth = Screen.height * targetaspect;
            float unusedPixels = (Screen.width - screenWidth);
            float deadzone = unusedPixels / Screen.width;
            thisCamera.rect = new Rect(deadzone / 2, 0, 1 - deadzone, 1);  
        }
    }
  }
}
