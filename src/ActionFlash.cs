/*
 * Flashes the screen overlay once per entry of Timings, with times measured from this component's
 * first Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionFlash : ActionModifier
{
    public Color Color = Color.gray;
    public float Duration = 0.1f;
    public float StayDuration;
    public List<float> Timings;

    protected float dTimeAcc;
    protected int flashCounter;

    void Start()
    {
    }

    void Update()
    {
        if (flashCounter >= Timings.Count)
        {
            return;
        }
        dTimeAcc += Time.deltaTime;

        // Only the next timing is checked, so Timings must be ascending and at most one flash
        // fires per frame.
        if (dTimeAcc > Timings[flashCounter])
        {
            OverlayController.Instance.StartFlash(Color, Duration, StayDuration);
            flashCounter++;
        }
    }
}
