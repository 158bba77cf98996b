/*
 * Runs the main menu. A lightning effect loops while its object is enabled. The menu controller
 * wires its buttons once and switches GUI screens by name through GUIManager. It also posts device
 * details to a stats server until one post succeeds. Campaign and survival open the same map
 * screen and differ only in DataManager.Instance.SelectedSurvival.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainMenuLightningControl : Entity
{
	public UISprite LightningSprite;
	public GameObject LightningScreen;
	public string LightningSound;
	
	bool mHasInitialized = false;
	
	/// <summary>
	/// Id of the running Lightning job, kept so that OnDisable can stop it.
	/// </summary>
	long mLightningJobId;
	
	void OnEnable()
	{
		LightningSprite.gameObject.SetActive(false);
		LightningScreen.SetActive(false);
		
		// Each enable starts a fresh job after hiding the sprite and screen, so re-enabling does
		// not resume a flash halfway through.
		mLightningJobId = StartJob(Lightning(), true);
	}
	
	void OnDisable()
	{
		StopJob(mLightningJobId);
	}
	
	/// <summary>
	/// Each cycle waits a random 2 to 5 seconds, plays the sound, and steps the sprite through
	/// three frames 1/30 s apart, flashing the screen on and off between them. It then hides the
	/// sprite. A flash lasts five waits, about 0.17 s.
	/// </summary>
	IEnumerator Lightning()
	{
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(2.0f, 5.0f));
			
			AudioController.Play(LightningSound);
			
			LightningSprite.gameObject.SetActive(true);
			LightningSprite.spriteName = "Lightning00";
			yield return new WaitForSeconds(1.0f / 30.0f);
			LightningScreen.SetActiveRecursively(true);
			yield return new WaitForSeconds(1.0f / 30.0f);
			LightningScreen.SetActiveRecursively(false);
			LightningSprite.spriteName = "Lightning01";
			yield return new WaitForSeconds(1.0f / 30.0f);
			LightningScreen.SetActiveRecursively(true);
			yield return new WaitForSeconds(1.0f / 30.0f);
			LightningScreen.SetActiveRecursively(false);
			LightningSprite.spriteName = "Lightning02";
			yield return new WaitForSeconds(1.0f / 30.0f);
			LightningSprite.gameObject.SetActive(false);
		}
	}
}

public class MainMenuViewController : Entity
{
	public GameObject LeaderboardButton;
	public GameObject AchievementsButton;
	public GameObject CreditsButton;
	public GameObject CampaignButton;
	public GameObject OptionsButton;
	public GameObject SurvivalButton;
	
	bool mHasInitialized = false;
	
	/// <summary>
	/// Posts a form of device details and waits for the reply. Only an error-free reply sets the
	/// registered flag in DataManager. A failure leaves the flag unset, so Start tries again the
	/// next time it runs.
	/// </summary>
	IEnumerator RegisterPlay()
	{
		string url = "http://stats.example/register.php";
		
		WWWForm form = new WWWForm();
		form.AddField("UniqueID", SystemInfo.deviceUniqueIdentifier);
		form.AddField("Language", "Android");
		form.AddField("Jailbroken", "Android");
		form.AddField("Cracked", "Android");

		// The Platform field is added only on Android or iOS. Other platforms send no Platform
		// field.
		if (Application.platform == RuntimePlatform.Android)
		{
			form.AddField("Platform", "Android");
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			form.AddField("Platform", "iOS");
		}

		form.AddField("DeviceModel", SystemInfo.deviceModel);
		form.AddField("OperatingSystem", SystemInfo.operatingSystem);
		form.AddField("ProcessorCount", SystemInfo.processorCount);
		form.AddField("ProcessorType", SystemInfo.processorType);
		form.AddField("MemorySize", SystemInfo.systemMemorySize);
		form.AddField("GraphicsDeviceID", SystemInfo.graphicsDeviceID);
		form.AddField("GraphicsDeviceName", SystemInfo.graphicsDeviceName);
		form.AddField("GraphicsDeviceVendorID", SystemInfo.graphicsDeviceVendorID);
		form.AddField("GraphicsDeviceVendor", SystemInfo.graphicsDeviceVendor);
		form.AddField("GraphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
		form.AddField("GraphicsMemorySize", SystemInfo.graphicsMemorySize);
		form.AddField("GraphicsPixelFillRate", SystemInfo.graphicsPixelFillrate);
		form.AddField("GraphicsShaderLevel", SystemInfo.graphicsShaderLevel);
		form.AddField("GraphicsMaxTextureSize", SystemInfo.maxTextureSize);
		form.AddField("GraphicsNPOTSupport", SystemInfo.npotSupport.ToString());
		form.AddField("RenderTargetCount", SystemInfo.supportedRenderTargetCount);
		form.AddField("Support3DTextures", SystemInfo.supports3DTextures.ToString());
		form.AddField("Accelerometer", SystemInfo.supportsAccelerometer.ToString());
		form.AddField("ComputeShaders", SystemInfo.supportsComputeShaders.ToString());
		form.AddField("Gyroscope", SystemInfo.supportsGyroscope.ToString());
		form.AddField("ImageEffects", SystemInfo.supportsImageEffects.ToString());
		form.AddField("Instancing", SystemInfo.supportsInstancing.ToString());
		form.AddField("LocationService", SystemInfo.supportsLocationService.ToString());
		form.AddField("RenderTextures", SystemInfo.supportsRenderTextures.ToString());
		form.AddField("Shadows", SystemInfo.supportsShadows.ToString());
		form.AddField("VertexPrograms", SystemInfo.supportsVertexPrograms.ToString());
		form.AddField("Vibration", SystemInfo.supportsVibration.ToString());
		
		WWW www = new WWW(url, form);
		
		yield return www;
		
		if (www.error == null)
		{
			DataManager.Instance.RegisteredAtObtenix = true;
			Debug.Log("WWW Ok!: " + www.text);
		}
		else
		{
			Debug.Log("WWW Error: " + www.error);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Start runs as a coroutine and begins registration only while DataManager has no record of a
	/// successful post.
	/// </summary>
	IEnumerator Start()
	{
		if (!DataManager.Instance.RegisteredAtObtenix)
		{
			StartJob(RegisterPlay());
		}
		
		yield return null;
	}

	void HeapStretching(int mb)
	{
		object[] heapDestructor = new object[1024 * mb];
		for (int i = 0; i < 1024 * mb; ++i)
		{
			heapDestructor[i] = new byte[1024];
		}
		heapDestructor = null;
	}

	/// <summary>
	/// mHasInitialized makes the handlers attach only once. Because += adds another delegate on
	/// every call, re-enabling without this guard would run each click handler several times.
	/// </summary>
	void OnEnable()
	{
		if (!mHasInitialized)
		{
			mHasInitialized = true;
			
			UIEventListener.Get(LeaderboardButton).onClick += LeaderboardButtonClick;
			
			UIEventListener.Get(AchievementsButton).onClick += AchievementsButtonClick;
			
			UIEventListener.Get(CreditsButton).onClick += CreditsButtonClick;

			UIEventListener.Get(CampaignButton).onClick += CampaignButtonClick;
			
			UIEventListener.Get(OptionsButton).onClick += OptionsButtonClick;

			UIEventListener.Get(SurvivalButton).onClick += SurvivalButtonClick;
		}
	}
		
	void LeaderboardButtonClick(GameObject go)
	{
		DataManager.Instance.ShowLeaderboards();
	}
	
	void AchievementsButtonClick(GameObject go)
	{
		DataManager.Instance.ShowAchievements();
	}
	
	void CreditsButtonClick(GameObject go)
	{
		GUIManager.Instance.Exchange("Main menu", "Credits", true);
	}

	void CampaignButtonClick(GameObject go)
	{
		// Campaign and survival open the same map screen. The flag set just before the switch
		// tells that screen which mode was chosen.
		DataManager.Instance.SelectedSurvival = false;
		GUIManager.Instance.Exchange("Main menu", "Map GUI", true);
	}

	void SurvivalButtonClick(GameObject go)
	{
		DataManager.Instance.SelectedSurvival = true;
		GUIManager.Instance.Exchange("Main menu", "Map GUI", true);
	}

	void OptionsButtonClick(GameObject go)
	{
		GUIManager.Instance.Exchange("Main menu", "Settings GUI", true);
	}
}
