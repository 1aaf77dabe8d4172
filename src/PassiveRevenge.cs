/*
 * Each time the owner is hit, it gains one Charge stack. GetOverlaySpecialBuff returns a Charge
 * special buff for display.
 */
using UnityEngine;

public class PassiveRevenge : PassiveSkill
{
    public PassiveRevenge()
    {
    }

    public override SpecialBuff GetOverlaySpecialBuff(BuffManager buffManager)
    {
        return BuffManager.CreateSpecialBuff(BuffManager.ESpecialBuff.Charge);
    }

    public override void OnBeingHit(ActionDamage action, Monster target, Monster attacker, ref float damage)
    {
        target.BuffManager.AddSpecialBuff(BuffManager.ESpecialBuff.Charge, 1, true);
    }
}
