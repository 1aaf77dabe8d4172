/*
 * Shakes the camera once on Start when ShakeTimings is empty or null. Otherwise Update starts one
 * shake per listed time, counting from the first frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionShake : ActionModifier
{
    public float ShakeStrength = 5;
    public float ShakeDuration = 0.2f;
    public List<float> ShakeTimings;

    protected int shakeCount;
    protected float timer;

    private void Start()
    {
        if (ShakeTimings == null || ShakeTimings.Count == 0)
        {
            GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
        }
    }

    private void Update()
    {
        if (shakeCount < ShakeTimings.Count)
        {
            timer += Time.deltaTime;
            // The timer advances only while shakes remain, so it stops counting after the last
            // one.
            if (timer >= ShakeTimings[shakeCount])
            {
                GameController.Instance.Camera.StartShake(ShakeStrength, ShakeDuration);
                shakeCount++;
            }
        }
    }
}
