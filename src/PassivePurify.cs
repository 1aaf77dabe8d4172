/*
 * On each non-preview damage hit, removes a random buff from the target with probability Chance,
 * which is 20% by default.
 */
using UnityEngine;

public class PassivePurify : PassiveSkill
{
    public float Chance = 0.2f;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        if (IsPreview(action.Action)) return;
        if (Random.Range(0f, 1f) < Chance) target.BuffManager.RemoveRandomBuff();
    }
}
