/*
 * Stores player options in OptionsSaveGameData and applies them to the screen and audio sources.
 * Start creates fresh data and asks SaveGameManager to load stored options; if that returns false,
 * it fills defaults from the current screen and system language and saves them. InitSettings then
 * applies volumes and resolution. Volume, resolution and screen mode setters apply the value and
 * record it in OptionsData; language and combat speed are only stored and read back through
 * getters.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    /// <summary>
    /// Returns the OptionsManager referenced by GameController, so it needs GameController.Instance
    /// to be set.
    /// </summary>
    public static OptionsManager Instance { get { return GameController.Instance.OptionsManager; } }
    public OptionsSaveGameData OptionsData;

    private void Start()
    {
        OptionsData = new OptionsSaveGameData();

        if (!SaveGameManager.Instance.LoadOptions())
        {
            InitDefaults();
            SaveGameManager.Instance.SaveOptions();
        }

        InitSettings();
    }

    public float GetCombatSpeedMultiplicator()
    {
        // Maps CombatSpeed 0 to 3 onto 1, 1.25, 1.5 and 2; any other stored value falls back to 1.
        switch (OptionsData.CombatSpeed)
        {
            case 0:
                return 1f;
            case 1:
                return 1.25f;
            case 2:
                return 1.5f;
            case 3:
                return 2f;
            default:
                return 1f;
        }
    }

    public ELanguage GetLanguage()
    {
        return (ELanguage)OptionsData.Language;
    }

    public void SetLanguage(ELanguage language)
    {
        OptionsData.Language = (int)language;
    }


    public void ChangeCombatSpeed(int direction)
    {
        // Cycles through 0 to 3 with wraparound: 3 plus 1 gives 0, and 0 minus 1 gives 3.
        OptionsData.CombatSpeed += direction;
        if (OptionsData.CombatSpeed > 3)
            OptionsData.CombatSpeed = 0;
        else if (OptionsData.CombatSpeed < 0)
            OptionsData.CombatSpeed = 3;
    }

    public void SetVolumeBGM(float value)
    {
        // Clamps to 0 to 1, then rounds to hundredths: 0.456 gives 0.46, and -0.2 gives 0.
        value = Mathf.RoundToInt(100 * Mathf.Clamp01(value)) / 100f;
        OptionsData.VolumeBGM = value;
        // Both sources returned by GetAudioSource(true) and GetAudioSource(false) get the same
        // music volume.
        AudioController.Instance.GetAudioSource(true).volume = value;
        AudioController.Instance.GetAudioSource(false).volume = value;
    }

    public void SetVolumeSFX(float value)
    {
        value = Mathf.RoundToInt(100 * Mathf.Clamp01(value)) / 100f;
        OptionsData.VolumeSFX = value;
        SFXController.Instance.Source.volume = value;
    }

    public void SetResolution(Resolution resolution)
    {
        // Only acts when the size differs from the current screen, so the stored width and height
        // change only then; UpdateSecondCam runs after a 0.05 timer so it sees the resized screen.
        if (Screen.width != resolution.width || Screen.height != resolution.height)
        {
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);

            OptionsData.ResolutionHeight = resolution.height;
            OptionsData.ResolutionWidth = resolution.width;

            Timer.StartTimer(gameObject, .05f, GameController.Instance.Camera.GetComponent<PixelCamera2D>().UpdateSecondCam);
        }
    }

    public void SetScreenMode(EScreenMode mode)
    {
        switch (mode)
        {
            case EScreenMode.Windowed:
                Screen.fullScreenMode = FullScreenMode.Windowed;
                break;
            case EScreenMode.FullScreen:
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
            case EScreenMode.FullBorderless:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
        }

        OptionsData.ScreenMode = (int)mode;
    }

    /// <summary>
    /// Any mode other than Windowed or ExclusiveFullScreen is reported as FullBorderless.
    /// </summary>
    public EScreenMode GetCurrentScreenMode()
    {
        if(Screen.fullScreenMode == FullScreenMode.Windowed)
            return EScreenMode.Windowed;
        else if (Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
            return EScreenMode.FullScreen;

        return EScreenMode.FullBorderless;
    }

    public void InitSettings()
    {
        //Apply Sound
        SetVolumeSFX(OptionsData.VolumeSFX);
        SetVolumeBGM(OptionsData.VolumeBGM);

        // The stored resolution is applied only if Screen.resolutions has an exact width and
        // height match; otherwise the screen keeps its size.
        foreach (Resolution resolution in Screen.resolutions)
        {
            if (resolution.width == OptionsData.ResolutionWidth && resolution.height == OptionsData.ResolutionHeight)
            {
                SetResolution(resolution);
                break;
            }
        }
    }

    public void InitDefaults()
    {
        OptionsData.CombatSpeed = 0;

        OptionsData.VolumeBGM = .4f;
        OptionsData.VolumeSFX = .75f;

        OptionsData.ResolutionWidth = Screen.currentResolution.width;
        OptionsData.ResolutionHeight = Screen.currentResolution.height;

        OptionsData.ScreenMode = (int)GetCurrentScreenMode();

        // All three Chinese variants map to Cht, and any language not listed falls back to En.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                OptionsData.Language = (int)ELanguage.Fr;
                break;
            case SystemLanguage.Spanish:
                OptionsData.Language = (int)ELanguage.Es;
                break;
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.Chinese:
                OptionsData.Language = (int)ELanguage.Cht;
                break;
            case SystemLanguage.Russian:
                OptionsData.Language = (int)ELanguage.Ru;
                break;
            case SystemLanguage.Italian:
                OptionsData.Language = (int)ELanguage.It;
                break;
            case SystemLanguage.German:
                OptionsData.Language = (int)ELanguage.De;
                break;
            default:
                OptionsData.Language = (int)ELanguage.En;
                break;
        }
    }
}
