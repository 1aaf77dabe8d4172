/*
 * A serializable pair of Min and Max bounds that can interpolate between them or draw a random
 * value between them.
 */
using UnityEngine;
using System;

[Serializable]
public class FloatRange
{
    public float Min;
    public float Max;

    public FloatRange(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float Lerp(float percent)
    {
        // Mathf.Lerp clamps percent to 0..1, so values outside that range return Min or Max.
        return Mathf.Lerp(Min, Max, percent);
    }

    public float Random()
    {
        return UnityEngine.Random.Range(Min, Max);
    }
}
