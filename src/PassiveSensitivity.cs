/*
 * Scales an ally's damage hit by 1 + DamageBonus times the target's Weakness strength, so strength
 * 3 gives 1.3.
 */
using UnityEngine;

public class PassiveSensitivity : PassiveSkill
{
    public float DamageBonus = 0.1f;

    public override void OnAllyActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        damage *= (1f + (DamageBonus * target.BuffManager.GetDebuffStrength(BuffManager.DebuffType.Weakness)));
    }
}
