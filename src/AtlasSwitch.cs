/*
 * Chooses one texture-quality tier per device at startup and points every configured atlas, font
 * and material at the assets for that tier, loaded by path from Resources. Awake detects the tier,
 * stores it in the static CurrentResolution, and passes it to the three Switch methods, which each
 * walk their own array and branch on the same enum. It also fills the static IsTablet, Is43,
 * IsPowerful and ScreenSize values. UnloadEverything sends the same three methods the UNLOAD tier,
 * which clears textures instead of loading them.
 */
using UnityEngine;

public enum RunningResolution { NULL, HDLC, HD, SD, UHD, UNLOAD };

public class AtlasSwitch : MonoBehaviour
{
  /// <summary>
  /// Upper limit in inches for ScreenSize on a measured device; the tablet test itself uses the
  /// uncapped size.
  /// </summary>
  public const float MaxScreenSize = 11f;
  public Material EmptyMaterial;
  public AtlasSet[] Atlases;
  public FontSet[] Fonts;
  public MaterialSet[] Materials;

  private static AtlasSwitch mInstance;
  [HideInInspector]
  public static bool IsTablet = false; //Screen diagonal size > 8 inches
  public static bool Is43 = false; //aspect ratio
  public static RunningResolution CurrentResolution;
  public static bool IsPowerful = false;

  public bool ForceSD;
  public bool ForceHD;
  public bool ForceHDLowColor;
  public bool ForceUHD;
  public bool ForceIsTablet;
  public bool ForceIs43;
  public bool ForceIsPowerful;
  public bool ForceNull;
  public float ForcedScreenSize;

  /// <summary>
  /// Screen diagonal in inches, set in Awake from the forced value or from IsTabletDevice; it stays
  /// 0 until then.
  /// </summary>
  public static float ScreenSize = 0f;

  /// <summary>
  /// Finds the scene's AtlasSwitch on first use and caches it; if none exists it prints a message
  /// and returns null, and the search runs again on the next access.
  /// </summary>
  public static AtlasSwitch Instance
  {
    get
    {
      if( mInstance == null )
      {
        mInstance = FindObjectOfType(typeof(AtlasSwitch)) as AtlasSwitch;
        if( mInstance == null )
          print("No Atlas Switch found.");
      }
      return mInstance;
    }
  }
	
  void OnEnable()
  {
    
  }

  /// <summary>
  /// The tier is detected and the assets are switched before the device-shape flags are set.
  /// Because ForceHDLowColor is set to true first, DetectResolution returns HDLC here unless
  /// ForceNull is set, in which case it returns NULL.
  /// </summary>
  void Awake()
  {
    ForceHDLowColor = true; //Always force HDLowColor
    Application.targetFrameRate = 60;
    CurrentResolution = DetectResolution();
    SwitchAtlases(CurrentResolution);
    SwitchFonts(CurrentResolution);
    SwitchMaterials(CurrentResolution);
    // A forced tablet uses ForcedScreenSize, or 10 inches when that is 0; IsTabletDevice is then
    // skipped, so the measured size is never used.
    if( ForceIsTablet )
    {
      IsTablet = true;
      if (ForcedScreenSize == 0)
        ScreenSize = 10;
      else
        ScreenSize = ForcedScreenSize;
    }
    else
      IsTablet = IsTabletDevice();

    if( ForceIs43 )
      Is43 = true;
    else
      Is43 = Is43AspectRatio();

    if( ForceIsPowerful )
      IsPowerful = true;
  }

  //Take current width and memory size, and decide what texture to load for this device
  RunningResolution DetectResolution()
  {
    // ForceNull is checked before anything else, so it overrides every other Force flag and the
    // screen width.
    Resolution res = Screen.currentResolution;
    if (ForceNull)
      return RunningResolution.NULL;

    // Narrow screens, or either forced low flag, take the low-color tier; for example, a width of
    // 480 returns HDLC.
    if (res.width <= 500 || //Old Phones have resolution of 480
      ForceSD || ForceHDLowColor)
    {
        return RunningResolution.HDLC;
    }
    else if (res.width > 1600 || ForceUHD)
    {
      // Wide screens get UHD only when the maximum texture size is at least 4096; otherwise they
      // fall back to HD.
      if (ParamsGetter.maxTextureSize >= 4096)
        return RunningResolution.UHD;
      else
        return RunningResolution.HD;
    }
    else
    {
      // For widths 501 to 1600, a system memory size above 300 gives HD, and 300 or less gives
      // HDLC.
      if (SystemInfo.systemMemorySize > 300)
        return RunningResolution.HD;
      else
      {
          return RunningResolution.HDLC;
      }
    }
  }

  bool IsTabletDevice()
  {
    // Example: at 2048x1536 and 264 dpi the sides are about 7.76 and 5.82 inches, so the diagonal
    // is about 9.7 and the device counts as a tablet. A dpi of 0 makes the sides infinite, which
    // returns true with ScreenSize capped to 11.
    float widthInInches = Screen.width / Screen.dpi;
    float heightInInches = Screen.height / Screen.dpi;
    float screenSizeInInches = Mathf.Sqrt(widthInInches * widthInInches + heightInInches * heightInInches);
    ScreenSize = screenSizeInInches;
    // Only the stored ScreenSize is capped; the comparison below still uses the raw diagonal.
    if (ScreenSize > MaxScreenSize)
      ScreenSize = MaxScreenSize;
    
    if (screenSizeInInches > 8)
      return true;
    else
      return false;
  }

  bool Is43AspectRatio()
  {
    // Example: 1024/768 is about 1.33, so the result is true; 1920/1080 is about 1.78, so it is
    // false. In portrait the ratio is below 1, so the result is also true.
    float ratio = (float)Screen.width / (float)Screen.height;
    if (ratio < 1.4)
      return true;
    else
      return false;
  }

  /// <summary>
  /// For each entry, loads a UIAtlas and a Texture from the same Resources path for the tier. The
  /// texture becomes the main texture of the replacement atlas's material, and the replacement is
  /// set on the dummy atlas.
  /// </summary>
  void SwitchAtlases(RunningResolution runningResolution)
  {
    for (int i = 0; i < Atlases.Length; i++)
    {
      // NULL only detaches the replacement atlas and leaves its textures untouched.
      if( runningResolution == RunningResolution.NULL )
        Atlases[i].dummyAtlas.replacement = null;
      else if( runningResolution == RunningResolution.UNLOAD )
      {
        // In UNLOAD the texture is released with Resources.UnloadAsset and the material's
        // reference cleared, but only for entries whose Unloadable flag is false.
        if (!Atlases[i].Unloadable && Atlases[i].dummyAtlas != null )
        {
          Resources.UnloadAsset(Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture);
          Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture = null;
        }
      }
      else if (runningResolution == RunningResolution.SD)
      {
        Atlases[i].dummyAtlas.replacement = (UIAtlas)Resources.Load(Atlases[i].SDAtlas, typeof(UIAtlas));
        Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture = (Texture)Resources.Load(Atlases[i].SDAtlas, typeof(Texture));
      }
      else if (runningResolution == RunningResolution.UHD)
      {
        Atlases[i].dummyAtlas.replacement = (UIAtlas)Resources.Load(Atlases[i].UHDAtlas, typeof(UIAtlas));
        Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture = (Texture)Resources.Load(Atlases[i].UHDAtlas, typeof(Texture));
      }
      else if (runningResolution == RunningResolution.HDLC)
      {
        Atlases[i].dummyAtlas.replacement = (UIAtlas)Resources.Load(Atlases[i].HDLowColorAtlas, typeof(UIAtlas));
        Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture = (Texture)Resources.Load(Atlases[i].HDLowColorAtlas, typeof(Texture));
      }
      else //HD
      {
        Atlases[i].dummyAtlas.replacement = (UIAtlas)Resources.Load(Atlases[i].HDAtlas, typeof(UIAtlas));
        Atlases[i].dummyAtlas.replacement.spriteMaterial.mainTexture = (Texture)Resources.Load(Atlases[i].HDAtlas, typeof(Texture));
      }
    }
  }
  /// <summary>
  /// Fonts follow the same tiers as atlases but only swap the replacement UIFont; no texture is
  /// assigned here.
  /// </summary>
  void SwitchFonts(RunningResolution runningResolution)
  {
    for (int i = 0; i < Fonts.Length; i++)
    {
      if( runningResolution == RunningResolution.NULL )
          Fonts[i].dummyFont.replacement = null;
      else if( runningResolution == RunningResolution.UNLOAD )
      {
        // Besides clearing the replacement, UNLOAD also sets the entry's dummyFont reference to
        // null.
        if( !Fonts[i].Unloadable && Fonts[i].dummyFont != null )
        {
          Fonts[i].dummyFont.replacement = null;
          Fonts[i].dummyFont = null;
        }
      }
      else if (runningResolution == RunningResolution.SD)
      {
        Fonts[i].dummyFont.replacement = (UIFont)Resources.Load(Fonts[i].SDFont, typeof(UIFont));
      }
      else if (runningResolution == RunningResolution.UHD)
      {
        Fonts[i].dummyFont.replacement = (UIFont)Resources.Load(Fonts[i].UHDFont, typeof(UIFont));
      }
      else if (runningResolution == RunningResolution.HDLC)
      {
        Fonts[i].dummyFont.replacement = (UIFont)Resources.Load(Fonts[i].HDLowColorFont, typeof(UIFont));
      }
      else //HD
      {
        Fonts[i].dummyFont.replacement = (UIFont)Resources.Load(Fonts[i].HDFont, typeof(UIFont));
      }
    }
  }

  /// <summary>
  /// For each material, first reads a marker from its name, then assigns the tier's texture. When
  /// the shader may change, a texture named with the tier path plus " mask" picks the masked shader
  /// and sets _Mask; without that mask texture the material gets the tk2d BlendVertexColor shader
  /// instead.
  /// </summary>
  void SwitchMaterials(RunningResolution runningResolution)
  {
    for (int i = 0; i < Materials.Length; i++)
    {
      // Takes the text after the last space in the material name; for example, "Ground opaque"
      // yields "opaque", which sets AndroidDontChangeShader so the shader is never replaced.
      // Nothing here sets the flag back to false.
      int spacePos = (Materials[i].dummyMaterial.name).LastIndexOf(" ");
      if (spacePos != -1 && spacePos + 1 < Materials[i].dummyMaterial.name.Length)
      {
        string TextureType = Materials[i].dummyMaterial.name.Substring(spacePos + 1, Materials[i].dummyMaterial.name.Length - spacePos - 1);
        if (TextureType.Equals("opaque"))
          Materials[i].AndroidDontChangeShader = true;
      }
      // NULL removes the main texture and any _Mask texture without unloading them or changing the
      // shader.
      if (runningResolution == RunningResolution.NULL)
      {
        Materials[i].dummyMaterial.mainTexture = null;
        if (Materials[i].dummyMaterial.HasProperty("_Mask") &&
          Materials[i].dummyMaterial.GetTexture("_Mask") != null)
          Materials[i].dummyMaterial.SetTexture("_Mask", null);
      }
      else if (runningResolution == RunningResolution.UNLOAD)
      {
        // Both the main texture and the _Mask texture are released and cleared, again only for
        // entries whose Unloadable flag is false.
        if (!Materials[i].Unloadable)
        {
          if( Materials[i].dummyMaterial != null )
          {
            Resources.UnloadAsset(Materials[i].dummyMaterial.mainTexture);
            Materials[i].dummyMaterial.mainTexture = null;
          }
          if (Materials[i].dummyMaterial.HasProperty("_Mask") &&
            Materials[i].dummyMaterial.GetTexture("_Mask") != null)
          {
            Resources.UnloadAsset(Materials[i].dummyMaterial.GetTexture("_Mask"));
            Materials[i].dummyMaterial.SetTexture("_Mask", null);
          }
        }
      }
      else if (runningResolution == RunningResolution.SD)
      {
        {
          // The mask lookup, and so the shader choice, is skipped for materials marked by the name
          // check; their main texture is still swapped below.
          if (!Materials[i].AndroidDontChangeShader)
          {
            Texture maskTexture = (Texture)Resources.Load(Materials[i].SDTexture + " mask", typeof(Texture));
            if (maskTexture != null)
            {
              Materials[i].dummyMaterial.shader = Shader.Find("==/Alpha Green");
              Materials[i].dummyMaterial.SetTexture("_Mask", maskTexture);
            }
            else
            {
              Materials[i].dummyMaterial.shader = Shader.Find("tk2d/BlendVertexColor");
            }
          }
        }
        Materials[i].dummyMaterial.mainTexture = (Texture)Resources.Load(Materials[i].SDTexture, typeof(Texture));
      }
      else if (runningResolution == RunningResolution.UHD)
      {
        {
          if (!Materials[i].AndroidDontChangeShader)
          {
            Texture maskTexture = (Texture)Resources.Load(Materials[i].UHDTexture + " mask", typeof(Texture));
            if (maskTexture != null)
            {
              Materials[i].dummyMaterial.shader = Shader.Find("==/Alpha Green");
              Materials[i].dummyMaterial.SetTexture("_Mask", maskTexture);
            }
            else
            {
              Materials[i].dummyMaterial.shader = Shader.Find("tk2d/BlendVertexColor");
            }
          }
        }
        Materials[i].dummyMaterial.mainTexture = (Texture)Resources.Load(Materials[i].UHDTexture, typeof(Texture));
      }
      else if (runningResolution == RunningResolution.HDLC)
      {
        {
          if (!Materials[i].AndroidDontChangeShader)
          {
            Texture maskTexture = (Texture)Resources.Load(Materials[i].HDLowColorTexture + " mask", typeof(Texture));
            if (maskTexture != null)
            {
              Materials[i].dummyMaterial.shader = Shader.Find("==/Alpha Green");
              Materials[i].dummyMaterial.SetTexture("_Mask", maskTexture);
            }
            else
            {
              Materials[i].dummyMaterial.shader = Shader.Find("tk2d/BlendVertexColor");
            }
          }
        }
        Materials[i].dummyMaterial.mainTexture = (Texture)Resources.Load(Materials[i].HDLowColorTexture, typeof(Texture));
      }
      else //HD
      {
        {
          if (!Materials[i].AndroidDontChangeShader)
          {
            Texture maskTexture = (Texture)Resources.Load(Materials[i].HDTexture + " mask", typeof(Texture));
            if (maskTexture != null)
            {
              Materials[i].dummyMaterial.shader = Shader.Find("==/Alpha Green");
              Materials[i].dummyMaterial.SetTexture("_Mask", maskTexture);
            }
            else
            {
              Materials[i].dummyMaterial.shader = Shader.Find("tk2d/BlendVertexColor");
            }
          }
        }
				
        Materials[i].dummyMaterial.mainTexture = (Texture)Resources.Load(Materials[i].HDTexture, typeof(Texture));
      }
    }
  }

  /// <summary>
  /// Stores UNLOAD as the static CurrentResolution, so any code that reads it afterwards sees the
  /// unloaded state rather than the previous tier.
  /// </summary>
  public void UnloadEverything()
  {
    CurrentResolution = RunningResolution.UNLOAD;
    SwitchAtlases(CurrentResolution);
    SwitchFonts(CurrentResolution);
    SwitchMaterials(CurrentResolution);
  }
}
