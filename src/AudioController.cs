/*
 * Cross-fades background music between two AudioSources by driving the mixer parameters "Volume1"
 * and "Volume2". PlayBGM flips isPrimaryPlaying and loads the new clip on the source that is now
 * current. Update then ramps that source's parameter up and the other one down over
 * crossFadeDuration. Clips paired in ConnectedAudios hand over at the same sample position with a
 * two-second equal-power fade. StartCombat pauses the level track and cross-fades to combat or
 * boss music; EndCombat unpauses the paused source and flips back, relying on StartCombat having
 * made it the non-current one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Two clips whose timelines match; switching between them in either order keeps the playback
    /// position.
    /// </summary>
    [System.Serializable]
    public struct ConnectedAudioClips
    {
        public AudioClip Clip1;
        public AudioClip Clip2;
    }

    /// <summary>
    /// Linear ramps decibels directly; EqualPower ramps amplitude and converts it to decibels.
    /// </summary>
    public enum CrossFadeType
    {
        Linear,
        EqualPower,
    }

    public AudioClip Intro;
    public AudioClip MainTheme;

    [SerializeField]
    private AudioClip combat;

    [SerializeField]
    private AudioClip boss;

    /// <summary>
    /// In seconds; the combat clip jumps back to the end of its intro once it passes intro plus
    /// loop length.
    /// </summary>
    [SerializeField]
    private float combatIntroDuration;

    [SerializeField]
    private float combatLoopDuration;

    [SerializeField]
    private AudioSource audioSourcePrimary;
    
    [SerializeField]
    private AudioSource audioSourceSecondary;

    [SerializeField]
    private AudioMixerSnapshot primaryPlaying;

    [SerializeField]
    private AudioMixerSnapshot secondaryPlaying;

    [SerializeField]
    private AudioMixer mixer;

    public List<ConnectedAudioClips> ConnectedAudios;

    /// <summary>
    /// Last level track requested; combat music does not change it, so a repeated request for the
    /// same track is ignored.
    /// </summary>
    public AudioClip CurrentLevelBGM { get; protected set; }

    /// <summary>
    /// Selects which source, and which volume parameter, counts as current; Update fades that one
    /// in and the other out.
    /// </summary>
    protected bool isPrimaryPlaying = false;
    protected bool isCrossFading = false;
    protected float crossFadeTimer = 0;
    protected float crossFadeDuration;
    protected CrossFadeType crossFadeType;

    public static AudioController Instance
    {
        get { return GameController.Instance.Audio; }
    }

    public void PlayLevelBGM(AudioClip bgm, float transitionTime = 0.5f)
    {
        if (CurrentLevelBGM != bgm)
        {
            CurrentLevelBGM = bgm;
            PlayBGM(bgm, transitionTime);
        }
    }

    public AudioSource GetAudioSource(bool primary)
    {
        return primary ? audioSourcePrimary : audioSourceSecondary;
    }

    private AudioMixerSnapshot GetMixerSnapshot(bool primary)
    {
        return primary ? primaryPlaying : secondaryPlaying;
    }

    private string GetVolumeParameter(bool primary)
    {
        return primary ? "Volume1" : "Volume2";
    }

    protected void PlayBGM(AudioClip bgm, float transitionTime)
    {
        // Returns before touching any state, so no source swap or fade happens.
        if (GameController.DisableAudio)
        {
            return;
        }

        crossFadeDuration = transitionTime;
        crossFadeTimer = 0;
        int playbackTime = 0;
        isCrossFading = true;
        crossFadeType = CrossFadeType.Linear;

        AudioSource currentAudio = GetAudioSource(isPrimaryPlaying);
        foreach (ConnectedAudioClips connectedClip in ConnectedAudios)
        {
            // Example: with the pair (A, B), the current source playing A and bgm set to B, the
            // new source starts at A's sample position.
            if ((currentAudio.clip == connectedClip.Clip1 && bgm == connectedClip.Clip2) || (currentAudio.clip == connectedClip.Clip2 && bgm == connectedClip.Clip1))
            {
                playbackTime = currentAudio.timeSamples;
                // Overrides transitionTime for connected clips.
                crossFadeDuration = 2;
                crossFadeType = CrossFadeType.EqualPower;
                break;
            }
        }

        // The flip must follow the read of currentAudio, which is the source being faded out.
        isPrimaryPlaying = !isPrimaryPlaying;

        AudioSource newAudio = GetAudioSource(isPrimaryPlaying);
        newAudio.Stop();
        newAudio.clip = bgm;
        // Set before Play so playback starts at that sample; zero starts from the beginning.
        newAudio.timeSamples = playbackTime;
        newAudio.Play();
    }

    public void StopBGM()
    {
        AudioSource currentAudio = GetAudioSource(isPrimaryPlaying);
        currentAudio.Stop();
    }

    public void StartCombat()
    {
        if (CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.Champion ||
            CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.ChampionChallenge ||
            CombatController.Instance.CurrentEncounter.EncounterType == EEncounterType.InfinityArena)
        {
            // Pause keeps the level track's position; PlayBGM then flips isPrimaryPlaying, which
            // leaves the paused source as the non-current one.
            if (GetAudioSource(isPrimaryPlaying).clip != boss)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(boss, 0.1f);
            }
        }
        else
        {
            if (GetAudioSource(isPrimaryPlaying).clip != combat)
            {
                GetAudioSource(isPrimaryPlaying).Pause();
                PlayBGM(combat, 0.1f);
            }
        }
    }

    public void CombatVictory()
    {

    }

    public void EndCombat()
    {
        // Fades back over one second; the combat source keeps playing while its parameter drops to
        // -80 dB.
        GetAudioSource(!isPrimaryPlaying).UnPause();
        isCrossFading = true;
        crossFadeTimer = 0;
        crossFadeDuration = 1;
        crossFadeType = CrossFadeType.Linear;
        isPrimaryPlaying = !isPrimaryPlaying;
    }

	void Start()
    {
        
    }
	
	void Update()
    {
        if (isCrossFading)
        {
            crossFadeTimer += Time.deltaTime;
            // Example: with a 0.5 s fade, after 0.25 s t is 0.5 and the linear branch sets both
            // parameters to -40 dB.
            float t = Mathf.Clamp01(crossFadeTimer / crossFadeDuration);

            if (crossFadeType == CrossFadeType.Linear)
            {
                mixer.SetFloat(GetVolumeParameter(!isPrimaryPlaying), Mathf.Lerp(0, -80, t));
                mixer.SetFloat(GetVolumeParameter(isPrimaryPlaying), Mathf.Lerp(-80, 0, t));
            }
            else if (crossFadeType == CrossFadeType.EqualPower)
            {
                // Amplitude runs from 1 to 0.0001, which is 0 dB to -80 dB; the floor keeps Log10
                // away from zero. At t = 0.5 both parameters are near -6 dB.
                mixer.SetFloat(GetVolumeParameter(!isPrimaryPlaying), 20 * Mathf.Log10(Mathf.Lerp(1f, 0.0001f, t)));
                mixer.SetFloat(GetVolumeParameter(isPrimaryPlaying), 20 * Mathf.Log10(Mathf.Lerp(0.0001f, 1f, t)));
            }

            // Checked after the volumes are written, so the last frame applies t = 1 before fading
            // stops.
            if (crossFadeTimer > crossFadeDuration)
            {
                isCrossFading = false;
            }
        }

        // Loop combat audio
        if (GetAudioSource(isPrimaryPlaying).clip == combat && GetAudioSource(isPrimaryPlaying).isPlaying 
            && GetAudioSource(isPrimaryPlaying).timeSamples > (combatIntroDuration + combatLoopDuration) * GetAudioSource(isPrimaryPlaying).clip.frequency)
        {
            // Example: with a 10 s intro, a 30 s loop and a 44100 Hz clip, passing sample
            // 1,764,000 jumps back 1,323,000 samples, to about the 10 s mark.
            GetAudioSource(isPrimaryPlaying).timeSamples -= Mathf.RoundToInt(combatLoopDuration * GetAudioSource(isPrimaryPlaying).clip.frequency);
        }
    }
}
