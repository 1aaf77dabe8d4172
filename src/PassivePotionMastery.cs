/*
 * Sets the potion multiplier to 1 + IncreaseValue, which is 1.2 by default.
 */
using UnityEngine;

public class PassivePotionMastery : PassiveSkill
{
    public float IncreaseValue = 0.2f;

    public override float GetPotionMultiplier()
    {
        return 1f + IncreaseValue;
    }
}
