/*
 * Returns the negative ManaReduction as the mana modifier for every action.
 */
using UnityEngine;

public class PassiveRelentless : PassiveSkill
{
    public float ManaReduction = 0.2f;

    public override float GetManaModifier(BaseAction action)
    {
        return -ManaReduction;
    }
}
