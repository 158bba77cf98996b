using UnityEngine;
using System.Collections;

/// <summary>
/// Sets the background to black and shows the logo, then fades the logo out.
/// If the intro is requested it plays the intro movie and shows the loading panel before loading the designated target level,
/// otherwise it loads the main menu. The logo is unloaded using Resources.UnloadAsset before the level load starts.
/// NOTICE: You must have the first level of your game set in your game build settings scene list and you should not add these splash screens to it!
/// </summary>
public class SplashScreen : MonoBehaviour 
{
	/// <summary>
	/// The logo to use.  Remember to set the import settings properly or the texture may be oversized or not compressed for mobile devices.
	/// </summary>
	public Texture2D splashLogo;
	public bool forceLR32;
	public bool forceHR32;
	public bool forceLR43;
	public bool forceHR43;
	public bool forceNULL;
	/// <summary>
	/// The name of the level to load.
	/// </summary>
	public string levelToLoad = string.Empty;
	/// <summary>
	/// Controls how quickly we fade in/out.
	/// </summary>
	public float fadeSpeed = 0.5f;
	public GameObject LoadingPanel;
	
	/// <summary>
	/// Holds the actual alpha of the texture.  It is set to Clamped01 when drawing, this way we avoid some odd rendering behaviors.
	/// </summary>
	private float alpha = 1;

	/// <summary>
	/// Position and size of the rect we draw into for our logo.
	/// </summary>
	private Rect splashLogoPos;
	
	/// <summary>
	/// We set up our camera properties first.
	/// </summary>
	private void Awake() 
	{
		Application.targetFrameRate = 60;
		camera.backgroundColor = new Color(0, 0, 0, 1);
	}
	
	/// <summary>
	/// Initializes the splash screen by loading the logo and starting the coroutine for fading and loading.
	/// </summary>
	private void Start() 
	{
		if (DataManager.Instance.StartMainMenuInMap)
		{
			DataManager.Instance.StartMainMenuInMap = false;
		}

		DataManager.Instance.SaveGame();

		Resolution mainResolution = Screen.currentResolution;
		
		if (forceNULL)
		{
			splashLogo = null;
		}
		else
		{		
			splashLogo = (Texture2D)Resources.Load("Materials/Boot/gw-logo-android", typeof(Texture2D));;
				
		}
		
		splashLogoPos.x = 0;
		splashLogoPos.y = 0;
		splashLogoPos.width = Screen.width;
		splashLogoPos.height = Screen.height;
		
		if (DataManager.Instance.PlayIntro)
		{
			StartCoroutine(FadeMovieAndLoad());
		}
		else
		{
			StartCoroutine(FadeAndLoad());
		}
	}
	
	/// <summary>
	/// We draw our splash logo over the whole screen and fade it out using a tween-ish coroutine.
	/// </summary>
	private void OnGUI() 
	{
		if (splashLogo != null)
		{
			// Alpha can drop below zero during the last fade step, so it is clamped here before it
			// is used as a colour.
			if (alpha < 0)
			{
				alpha = 0;
			}
			
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Mathf.Clamp01(alpha));
			//draw the logo over the whole screen
			GUI.DrawTexture(splashLogoPos, splashLogo, ScaleMode.ScaleToFit);
		}
	}
	
	/// <summary>
	/// Fades out our logo and the background, plays the intro movie, shows the loading panel, then loads the target level.
	/// </summary>
	private IEnumerator FadeMovieAndLoad()
	{

		//we do a simple tween-ish fade out
		while (alpha > 0)
		{
			// Alpha falls by fadeSpeed per second, so with the default 0.5 the logo takes about
			// two seconds to fade from 1 to 0.
			alpha -= fadeSpeed * Time.deltaTime;
			yield return null;
		}

		Camera cam = camera;
		Color bgc = cam.backgroundColor;

		// The camera starts black from Awake, so red is already 0 and this loop is skipped unless
		// the background is changed in between.
		while (cam.backgroundColor.r > 0)
		{
			bgc.r -= fadeSpeed * Time.deltaTime;
			bgc.g -= fadeSpeed * Time.deltaTime;
			bgc.b -= fadeSpeed * Time.deltaTime;
			// Only red is checked, which holds because all three channels start equal and drop by
			// the same step each frame.
			if (bgc.r < 0)
				bgc.r = bgc.g = bgc.b = 0;
			cam.backgroundColor = bgc;

			yield return null;
		}

		// The movie runs in full screen and can be cancelled by any touch; the loading panel is
		// only added after this call returns.
		Handheld.PlayFullScreenMovie("intro.m4v", new Color(0,0,0), FullScreenMovieControlMode.CancelOnInput);

		UIFadeInPanel fi = LoadingPanel.AddComponent<UIFadeInPanel>();
		fi.FadeSpeed = 2f;

		// The intro flag is cleared and saved so the movie plays only on the first launch that
		// requests it.
		DataManager.Instance.PlayIntro = false;
		DataManager.Instance.SaveGame();
		

		yield return new WaitForSeconds(0.5f);
		
		// The logo is unloaded before the level load, and the reference is cleared so OnGUI stops
		// drawing a texture that has been freed.
		Resources.UnloadAsset(splashLogo);
		splashLogo = null;

		yield return new WaitForSeconds(0.1f);
		
		//and then proceed with the level load
		Application.LoadLevelAsync(levelToLoad);
		yield return null;
	}

	private IEnumerator FadeAndLoad()
	{
		
		//we do a simple tween-ish fade out
		while (alpha > 0)
		{
			alpha -= fadeSpeed * Time.deltaTime;
			yield return null;
		}
		
		Camera cam = camera;
		Color bgc = cam.backgroundColor;
		
		while (cam.backgroundColor.r > 0)
		{
			bgc.r -= fadeSpeed * Time.deltaTime;
			bgc.g -= fadeSpeed * Time.deltaTime;
			bgc.b -= fadeSpeed * Time.deltaTime;
			if (bgc.r < 0)
				bgc.r = bgc.g = bgc.b = 0;
			cam.backgroundColor = bgc;
			
			yield return null;
		}
		
		Resources.UnloadAsset(splashLogo);
		splashLogo = null;
		
		//and then proceed with the level load
		Application.LoadLevelAsync("MainMenu");
		yield return null;
	}
}
