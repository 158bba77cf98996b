/// <summary>
/// Serializable holder of a placeholder font, four font name strings and an unload flag.
/// </summary>
[System.Serializable]
public class FontSet
{
    public UIFont dummyFont;
    public string SDFont;
    public string HDFont;
    public string HDLowColorFont;
    public string UHDFont;
    public bool Unloadable;
}
