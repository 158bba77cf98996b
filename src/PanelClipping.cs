using UnityEngine;

/// <summary>
/// Initializes the UIPanel's clipping region as a pixel-perfect rectangle.
/// </summary>

public class PanelClipping : MonoBehaviour
{
	public float CenterX, CenterY, RangeX, RangeY;
	
	private Camera mCamera;
    private UIPanel mPanel;
    private UIRoot mRoot;
	
	void Start() 
	{
		mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        mPanel = GetComponent<UIPanel>();
		
        // Calculate the pixel size for the clipping region
        float pixelSize = mRoot.manualHeight / (float)mCamera.pixelHeight;
        mPanel.clipRange = new Vector4(CenterX, CenterY, RangeX * mCamera.pixelWidth * pixelSize, RangeY * mCamera.pixelHeight * pixelSize);
	}
}
