/*
 * Grants critChance only on the first hit or heal an action aims at a given target. Any earlier
 * queue entry with the same target returns 0 instead.
 */
using UnityEngine;

public class PassivePrecision : PassiveSkill
{
    public float critChance = 0.25f;

    public override float GetCritChanceBonus(ActionDamage action)
    {
        // Only entries before the current index are checked, so index 0 always gets the bonus.
        for (int j = 0; j < action.CurrentHit; j++)
        {
            if (action.DamageQueue[j].target == action.DamageQueue[action.CurrentHit].target) return 0f;
        }
        return critChance;
    }

    public override float GetCritChanceBonus(ActionHeal action)
    {
        for (int j = 0; j < action.CurrentHeal; j++)
        {
            if (action.HealQueue[j].target == action.HealQueue[action.CurrentHeal].target) return 0f;
        }
        return critChance;
    }
}
