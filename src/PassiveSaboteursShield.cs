/*
 * Each time the owner debuffs an enemy outside a preview, it shields itself for Percent of its
 * Defense, scaled by its shield multiplier. With Defense 40 and a multiplier of 1, that is 20.
 */
using UnityEngine;

public class PassiveSaboteursShield : PassiveSkill
{
    public float Percent = 0.5f;

    public override void OnApplyDebuffToEnemy(Monster applier, BaseAction action, Monster target, BuffManager.DebuffType debuffType)
    {
        // A null action is checked first, so IsPreview is never called on null.
        if (action == null || !IsPreview(action))
        {
            var shieldAmount = Mathf.RoundToInt(applier.GetStat(EStat.Defense) * Percent * applier.CurrentStats.GetShieldMultiplicator(applier));
            applier.AddShield(applier, shieldAmount);
        }
    }
}
