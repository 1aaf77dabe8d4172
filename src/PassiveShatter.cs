/*
 * Adds CritChanceBonus to ally crit chance for each point of the target's Chill strength, so
 * strength 4 gives 0.2.
 */
using UnityEngine;

public class PassiveShatter : PassiveSkill
{
    public float CritChanceBonus = 0.05f;

    public override float GetAllyCritChanceBonus(Monster target, ActionDamage action)
    {
        return CritChanceBonus * target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Chill);
    }
}
