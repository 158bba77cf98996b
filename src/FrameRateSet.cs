/*
 * Asks for 60 frames per second and sets the material's _ClipSharpness vector at startup.
 */
using UnityEngine;

public class FrameRateSet : MonoBehaviour {

	public Material mat;

	void Awake()
	{
		Application.targetFrameRate = 60;
	}

	// Use this for initialization
	void Start () {
		mat.SetVector( "_ClipSharpness", new Vector2( 2.3f, 5.3f ) );
	}
}
