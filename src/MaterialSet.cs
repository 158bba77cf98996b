/// <summary>
/// Serializable holder of a placeholder material, four texture name strings, an unload flag and an
/// Android shader flag.
/// </summary>
[System.Serializable]
public class MaterialSet
{
    public UnityEngine.Material dummyMaterial; 
    public string SDTexture;
    public string HDTexture;
    public string HDLowColorTexture;
    public string UHDTexture;
    public bool Unloadable;
    public bool AndroidDontChangeShader;
}
