/// <summary>
/// Read and written as Settings.xml by XmlSerializer, so the fields must stay public.
/// </summary>
[System.Serializable]
public class OptionsSaveGameData
{
    // Gameplay
    public int CombatSpeed;

    // Audio
    public float VolumeBGM;
    public float VolumeSFX;

    // Video
    public int ScreenMode;
    public int ResolutionWidth;
    public int ResolutionHeight;
    public int ResolutionRefreshRate;

    // Controls
    // not needed, because Rewired provides an save mechanism

    // Language
    public int Language;
}
