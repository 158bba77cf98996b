/// <summary>
/// Serializable holder of a placeholder atlas, four atlas name strings and an unload flag.
/// </summary>
[System.Serializable]
public class AtlasSet
{
    public UIAtlas dummyAtlas;
    public string SDAtlas;
    public string HDAtlas;
    public string HDLowColorAtlas;
    public string UHDAtlas;
    public bool Unloadable;
}
