/*
 * Plays a sound once on Start when SfxTimings is empty or null. Otherwise Update plays it at each
 * listed time, raising the pitch by PitchIncrease per play.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionSFX : ActionModifier
{
    public AudioClip SFX;
    public float Volume = 1f;
    public float Pitch = 1f;
    public float PitchIncrease;

    public List<float> SfxTimings;
    protected int currentSFX;
    protected float timer;

    private void Start()
    {
        if (SfxTimings == null || SfxTimings.Count == 0)
        {
            GameController.Instance.SFX.PlaySFX(SFX, Volume);
        }
    }

    private void Update()
    {
        if (currentSFX < SfxTimings.Count && SFX != null)
        {
            timer += Time.deltaTime;
            if (timer > SfxTimings[currentSFX])
            {
                // Pitch 1 with PitchIncrease 0.1 plays the third sound at 1.2.
                GameController.Instance.SFX.PlaySFX(SFX, Volume, Pitch + currentSFX * PitchIncrease);
                currentSFX++;
            }
        }
    }
}
