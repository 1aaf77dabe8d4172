/*
 * On each non-preview damage hit, shields the caster by an amount chosen by ProcType. With Mana it
 * is Shield times MaxMana, scaled by the shield multiplier, so MaxMana 30 with a multiplier of 1
 * gives 15.
 */
using UnityEngine;

public class PassiveShieldProcs : PassiveSkill
{
    public ShieldProcType ProcType;
    public float Shield = 0.5f;

    public override void OnActionDamageHit(ActionDamage action, Monster target, ref float damage, bool isCritical)
    {
        if (IsPreview(action.Action)) return;
        // A ProcType without a case leaves this at zero, and zero is still passed to AddShield.
        float shieldAmount = 0;
        switch (this.ProcType)
        {
            case ShieldProcType.Mana:
                shieldAmount = action.Action.Caster.MaxMana * Shield * action.Action.Caster.CurrentStats.GetShieldMultiplicator(action.Action.Caster);
                break;
        }
        action.Action.Caster.AddShield(action.Action.Caster, Mathf.RoundToInt(shieldAmount));
    }

    public enum ShieldProcType
    {
        Mana
    }
}
