/*
 * Places TopLeft and BottomRight symmetrically about the local origin, at fractions RangeX and
 * RangeY of half the camera's pixel size. The positions are converted into UIRoot units.
 */
using UnityEngine;
public class ViewportPointCalculator : MonoBehaviour {
    public GameObject TopLeft;
    public GameObject BottomRight;
    public float CenterX;
    public float CenterY;
    public float RangeX;
    public float RangeY;
    private Camera mCamera;
    private UIRoot mRoot;
    // Use this for initialization
    void Start () {
        mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        // Pixels to root units: a manual height of 720 on a 1080-pixel camera gives about 0.667.
        float scale =  mRoot.manualHeight/(float)mCamera.pixelHeight;
        Vector3 TopLeftPos = new Vector3( -RangeX*(mCamera.pixelWidth/2f)*scale, RangeY*(mCamera.pixelHeight/2f)*scale, 0.0f);
        Vector3 BottomRightPos = new Vector3( RangeX*(mCamera.pixelWidth/2f)*scale, -RangeY*(mCamera.pixelHeight/2f)*scale, 0.0f);
        TopLeft.transform.localPosition = TopLeftPos;
        BottomRight.transform.localPosition = BottomRightPos;
    }
}
