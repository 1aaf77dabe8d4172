/*
 * On each non-preview critical damage hit, gives the caster ManaAmount mana, which is 7 by
 * default.
 */
using UnityEngine;

public class PassiveRecuperate : PassiveSkill
{
    public int ManaAmount = 7;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        if (IsPreview(action.Action)) return;
        if (isCritical) action.Action.Caster.ModifyMana(ManaAmount, true, true);
    }
}
