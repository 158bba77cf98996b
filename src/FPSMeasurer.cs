/*
 * Counts the frames drawn since the last update and writes that count to the tagged label once
 * more than a second has passed. Without the label, nothing is counted.
 */
using UnityEngine;

internal class FPSMeasurer : MonoBehaviour
{
	private int mNumOfFrames = 0;
	private float mLastTime = 0f;
	private UILabel fpsLabel;
	  
  public FPSMeasurer()
  { 
  }

	void Start()
	{
		GameObject fpsGO = GameObject.FindGameObjectWithTag( "FPS Label" );
		if( fpsGO != null )
		  fpsLabel = fpsGO.GetComponent<UILabel>();
		mLastTime = Time.time;
	}
	
  void Update()
	{
		if (fpsLabel != null)
		{
			mNumOfFrames++;
			if (Time.time - mLastTime > 1.0f)
			{
				fpsLabel.text = mNumOfFrames.ToString();
				mLastTime = Time.time;
				mNumOfFrames = 0;
			}
		}
	}
}
